/*
 * Serializable pair of a string key and an AudioClip, so Unity can store both together in
 * serialized fields.
 */
using System;
using UnityEngine;


[Serializable]
public class BtnAudio
{
    public string key;
    public AudioClip clip;
}
