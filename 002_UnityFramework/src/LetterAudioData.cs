/*
 * A letter string paired with its audio clip, serialized so Unity stores it inside whatever holds
 * it.
 */
using System;
using UnityEngine;

/// <summary>
/// 一个字母和它的发音
/// </summary>
[Serializable]
public class LetterAudioData
{
    public string letter;
    public AudioClip letterAudioClip;
}
