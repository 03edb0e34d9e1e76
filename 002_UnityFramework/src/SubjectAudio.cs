using System;
using UnityEngine;

/// <summary>
/// Question prompt clips of one step, kept on the step's subject-audio asset: one entry per part
/// that uses them, found by its ID, with one clip per question in order.
/// </summary>
public class SubjectAudio : MonoBehaviour
{
    [Serializable]
    public class SubjectAudioInfo
    {
        public string subjectAudioID;
        public AudioClip[] audioClips;
    }

    public SubjectAudioInfo[] SubjectAudioData;
}
