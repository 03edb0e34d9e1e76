/*
 * Wraps a serializable list of letter and clip pairs so Unity edits it as one field.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 字母发音表，拼读环节在预制体上配置
/// </summary>
[Serializable]
public class LettersAudio
{
    public List<LetterAudioData> letterAudioDatas;
}
