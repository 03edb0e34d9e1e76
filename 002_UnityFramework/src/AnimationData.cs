using System;

/// <summary>
/// One entry of an AnimQueue: which clip plays which animation, when, for how long, and what it
/// falls back to.
/// </summary>
[Serializable]
public class AnimationData
{
    public AnimClip clip;
    public string playAnim;
    public string idleAnim;
    public bool loop;
    public float startTime;
    public float delay;
    public float duration;
}
