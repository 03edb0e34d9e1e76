/*
 * Base class for randomly timed actions: Start calls DefaultState, waits a random time from range,
 * then calls DelayToDo. Both are empty virtual hooks, and the cycle runs once unless a subclass
 * calls ResetDelayTime again.
 */
using System;
using UnityEngine;
using UnityFramework;
/// <summary>
/// 定时任务
/// </summary>
public class RandomTimeActuator : MonoBehaviour
{
    [Serializable]
    public struct TimeRange
    {
        public float min;
        public float max;
    }
    /// <summary>
    /// 时间区间
    /// </summary>
    public TimeRange range;


    /// <summary>
    /// 初始函数
    /// </summary>
    void Start()
    {
        ResetDelayTime();
    }

    /// <summary>
    /// 设置时间区间
    /// </summary>
    public void SetRange(float min, float max)
    {
        // A rejected range is reported with an error log, and the old range is kept.
        if (min >= 0 && max > min)
        {
            range.min = min;
            range.max = max;
        }
        else
        {
            Debug.LogError("区间设置不合理！");
        }
    }


    /// <summary>
    /// 重置时间
    /// </summary>
    protected void ResetDelayTime()
    {

        DefaultState();
        // Range is read on each call, so SetRange affects the next wait.
        float f = UnityEngine.Random.Range(range.min, range.max);
        Util.Delay(this.transform, f, this.DelayToDo);
    }

    /// <summary>
    /// 默认状态
    /// </summary>
    public virtual void DefaultState()
    {

    }
    public virtual void DelayToDo()
    {
    }

    /// <summary>
    /// 里面执行销毁，要停止所有的协程
    /// </summary>
    void OnDestroy()
    {
        StopAllCoroutines();
    }
}
