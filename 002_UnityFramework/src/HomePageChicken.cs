/*
 * Loops a two-part idle routine on one object: the first AnimClip component drives an animator
 * clip and the second a Spine clip. Each cycle shows defaultAnim and the Spine "Access" once, then
 * waits a random time from range. It then plays "Idle" and then untimeAnim, whose completion calls
 * ResetDelayTime to start the next cycle.
 */
using System;
using UnityEngine;
using UnityFramework;

/// <summary>
/// 读秒动作，主要用于鸵鸟
/// </summary>
public class HomePageChicken : MonoBehaviour {
    /// <summary>
    /// 默认动作
    /// </summary>
    public string defaultAnim;
    /// <summary>
    /// 读秒时播放的动作
    /// </summary>
    public string untimeAnim;
    [Serializable]
    public struct TimeRange
    {
        public float min;
        public float max;
    }
    /// <summary>
    /// 读秒的区间
    /// </summary>
    public TimeRange range;

    private AnimClip animtorClip;
    private AnimClip spineClip;

    /// <summary>
    /// 初始函数
    /// </summary>
	void Start () {
        // Relies on component order: the object needs at least two AnimClip components, and the
        // first is the animator one.
        this.animtorClip = this.GetComponents<AnimClip>()[0];
        this.spineClip = this.GetComponents<AnimClip>()[1];

        ResetDelayTime();
	}

    /// <summary>
    /// 设置区间
    /// </summary>
    public void SetRange(float min, float max)
    {
        // Invalid ranges are ignored silently: (2, 1), (-1, 3) and (1, 1) all leave range
        // unchanged.
        if (min >= 0 && max > min)
        {
            range.min = min;
            range.max = max;
        }
    }

    /// <summary>
    /// 重新获取时间
    /// </summary>
    public void ResetDelayTime()
    {
        // An empty defaultAnim skips the reset pose and the Spine "Access" clip.
        if(defaultAnim != "")
        {
            this.animtorClip.Play(this.defaultAnim);

            spineClip.Play("Access", false);
        }

        float f = UnityEngine.Random.Range(range.min, range.max);
        Util.Delay(this.transform, f, () =>
        {
            animtorClip.Play("Idle", () =>
            {
                this.animtorClip.Play(this.untimeAnim, this.ResetDelayTime);
                this.spineClip.Play("Move",true);
                // While untimeAnim plays, the Spine clip loops "Move", switches to "Idle" 4.66 s
                // later, and goes back to looping "Move" when that "Idle" finishes.
                Util.Delay(this.transform, 4.66f, () =>
                {
                    this.spineClip.Play("Idle", () =>
                    {
                        this.spineClip.Play("Move", true);
                    });
                });
            });
        });
    }

    /// <summary>
    /// gameObject销毁后执行
    /// </summary>
    void OnDestroy()
    {
        StopAllCoroutines();
    }
}
