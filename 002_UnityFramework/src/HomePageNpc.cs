/*
 * Repeats an idle timer on one AnimClip. It loops defaultAnim, waits a random time drawn from
 * range, then plays untimeAnim once. When that clip completes, it starts over through
 * ResetDelayTime. SetRange can change the range at any time, and the new bounds are used from the
 * next wait.
 */
using System;
using UnityEngine;
using UnityFramework;

/// <summary>
/// 读秒组件，主要用于鸵鸟动画控制
/// </summary>
[RequireComponent(typeof(AnimClip))]
public class HomePageNpc : MonoBehaviour
{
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
    /// <summary>
    /// 动画组件
    /// </summary>
    private AnimClip anim;

    /// <summary>
    /// 初始函数
    /// </summary>
    void Start()
    {
        this.anim = base.GetComponent<AnimClip>();

        ResetDelayTime();
    }

    /// <summary>
    /// 设置区间
    /// </summary>
    public void SetRange(float min, float max)
    {
        // Rejects negative minimums and empty or reversed ranges, e.g. (3, 3), without any
        // message.
        if (min >= 0 && max > min)
        {
            range.min = min;
            range.max = max;
        }
    }

    /// <summary>
    /// 重新获取时间
    /// </summary>
    void ResetDelayTime()
    {
        if(defaultAnim != "")
        {
            anim.Play(defaultAnim, true);
        }

        float f = UnityEngine.Random.Range(range.min, range.max);
        Util.Delay(this.transform, f, () =>
        {
            // Passing ResetDelayTime as the completion callback is what makes the cycle repeat.
            this.anim.Play(this.untimeAnim, this.ResetDelayTime);
        });
    }

    /// <summary>
    /// 对象销毁后执行该方法
    /// </summary>
    void OnDestroy()
    {
        StopAllCoroutines();
    }
}
