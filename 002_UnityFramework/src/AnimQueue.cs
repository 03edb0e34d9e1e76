/*
 * Plays a serialized list of AnimationData entries on AnimClip targets, each in its own coroutine
 * so they run in parallel, timed by startTime plus delay. A separate IEnd coroutine waits the
 * queue's duration, calls the optional action, then stops every coroutine on this component,
 * cutting off any entry still waiting or running. Waits use WaitForSeconds, so they follow scaled
 * time and ignore AnimClip's pause.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class AnimQueue : MonoBehaviour
{
    public float duration;
    [SerializeField]
    public List<AnimationData> Queue;

    public void Play()
    {
        for (int i = 0; i < Queue.Count; i++)
        {
            StartCoroutine(Play(Queue[i]));
        }
        StartCoroutine(IEnd(null));
    }

    public void Play(Action action)
    {
        for (int i = 0; i < Queue.Count; i++)
        {
            StartCoroutine(Play(Queue[i]));
        }
        StartCoroutine(IEnd(action));
    }

    IEnumerator IEnd(Action action)
    {
        // A zero duration is only reported; the wait below still runs.
        if (duration == 0)
        {
            Debug.LogError(gameObject.name + " 动画队列的持续时间不能等于0，必须大于等于从动画队列开始播放的时间到最后一个动画结束的时间");
        }
        yield return new WaitForSeconds(duration);
        action?.Invoke();
        StopAllCoroutines();
        yield return null;
    }

    public IEnumerator Play(AnimationData anim)
    {
        yield return new WaitForSeconds(anim.startTime);
        yield return new WaitForSeconds(anim.delay);
        if (anim.clip)
        {
            if (anim.clip.skeletonGraphic)
            {
                // A non-looping entry loops for anim.duration seconds and is then set once more
                // without looping. If idleAnim is given, it is set looping on the same track right
                // after and takes over at once.
                if (anim.loop)
                {
                    anim.clip.skeletonGraphic.AnimationState.SetAnimation(0, anim.playAnim, anim.loop);
                }
                else
                {
                    anim.clip.skeletonGraphic.AnimationState.SetAnimation(0, anim.playAnim, true);
                    yield return new WaitForSeconds(anim.duration);
                    anim.clip.skeletonGraphic.AnimationState.SetAnimation(0, anim.playAnim, false);
                    if (!string.IsNullOrEmpty(anim.idleAnim))
                    {
                        anim.clip.skeletonGraphic.AnimationState.SetAnimation(0, anim.idleAnim, true);
                    }
                }
            }
            else if (anim.clip.animator)
            {
                //播放动画
                anim.clip.animator.SetBool(anim.playAnim, true);
                // IPlay clears the Bool after one end-of-frame and raises the idle Bool after
                // anim.duration; nothing here clears the idle Bool.
                StartCoroutine(IPlay(anim));
            }
        }
        else
        {
            Debug.LogError("动画丢失");
        }
    }

    IEnumerator IPlay(AnimationData anim)
    {
        yield return new WaitForEndOfFrame();
        anim.clip.animator.SetBool(anim.playAnim, false);
        yield return new WaitForSeconds(anim.duration);
        if (!string.IsNullOrEmpty(anim.idleAnim))
        {
            anim.clip.animator.SetBool(anim.idleAnim, true);
        }
    }
}
