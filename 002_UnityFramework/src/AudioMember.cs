using System;
using UnityEngine;

/// <summary>
/// One clip in a serialized audio list.
/// </summary>
[Serializable]
public class AudioMember
{
    public AudioClip clip;
}
