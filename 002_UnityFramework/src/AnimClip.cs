/*
 * Wraps either a Spine SkeletonGraphic or a Unity Animator behind one set of Play calls, so
 * callers start animations by name without knowing which system the object uses. Every Play
 * overload prefers the SkeletonGraphic when one is set and falls back to the Animator. Spine plays
 * on track 0 of its AnimationState. Animator states are driven by a Bool parameter of the same
 * name, which is set and then cleared a frame or two later. Completion callbacks come either from
 * the Spine Complete event or from coroutines that wait out a length. Timed waits go through
 * WaitSecond, which scales by playSpeed, so Pause and Resume also hold and release pending delays
 * and callbacks.
 */
using System;
using System.Collections;
using Spine.Unity;
using UnityEngine;

[ExecuteInEditMode]
public class AnimClip : MonoBehaviour
{
    /// <summary>
    /// Either 1 or 0. WaitSecond multiplies frame time by it, so at 0 every WaitSecond wait in this
    /// class stops counting until Resume.
    /// </summary>
    private int playSpeed = 1;
    //是否是单一模式，true奥利给即可
    public bool singleAnimClip = false;
    //骨骼动画和动画系统选择一个挂载
    public SkeletonGraphic skeletonGraphic;
    public Animator animator;

    //动画完成时的回调，注意没有回调方法的话，需要进行判空处理
    Action Callback;

    /// <summary>
    /// With ExecuteInEditMode this also runs in the editor. In single mode at most one component is
    /// fetched: SkeletonGraphic is tried first, and Animator only when none exists. A lone Animator
    /// assigned in the inspector is kept as is. Outside single mode both fields are overwritten
    /// with whatever sits on this GameObject.
    /// </summary>
    void Awake()
    {
        //如果是单一动画模式
        if (singleAnimClip)
        {
            //如果骨骼动画属性为空，动画系统属性也为空，则自动获取组件
            if (skeletonGraphic == null)
            {
                if (animator == null)
                {
                    skeletonGraphic = GetComponent<SkeletonGraphic>();
                    if (skeletonGraphic == null)
                    {
                        animator = GetComponent<Animator>();
                    }
                }
            }
            //如果骨骼动画属性不为空，动画系统属性也不为空，则报错
            else
            {
                if (animator != null)
                {
                    Debug.LogError("在单一动画模式下，挂载了两种动画组件！");
                    return;
                }
            }
        }
        else
        {
            skeletonGraphic = GetComponent<SkeletonGraphic>();
            animator = GetComponent<Animator>();
        }
    }

    // 当动画结束时触发
    Spine.AnimationState.TrackEntryDelegate spineCompleteDelegate;
    /// <summary>
    /// Fires the stored Callback, then unsubscribes itself, so a later completion on the same
    /// AnimationState does not call it again.
    /// </summary>
    void OnCompleteDelegate(Spine.TrackEntry entry)
    {
        Callback?.Invoke();
        skeletonGraphic.AnimationState.Complete -= OnCompleteDelegate;
    }

    /// <summary>
    /// 暂停动画
    /// </summary>
    public void Pause()
    {
        // Animator speed 0 and Spine freeze halt the visuals. playSpeed 0 also halts WaitSecond,
        // so IPlay callbacks and delayed plays wait until Resume.
        playSpeed = 0;
        if (animator)
        {
            animator.speed = playSpeed;
        }

        if (skeletonGraphic != null)
        {
            skeletonGraphic.freeze = true;
        }
    }

    /// <summary>
    /// 恢复动画
    /// </summary>
    public void Resume()
    {
        playSpeed = 1;
        if (animator)
        {
            animator.speed = playSpeed;
        }

        if (skeletonGraphic != null)
        {
            skeletonGraphic.freeze = false;
        }
    }

    /// <summary>
    /// 只播放一次动画，不会卡帧
    /// </summary>
    /// <param name="name"></param>
    public void Play(string name)
    {
        // Spine plays once on track 0, replacing what runs there. Any OnCompleteDelegate left by
        // an earlier Play(name, action) is removed first, so that callback does not fire when this
        // new animation completes.
        if (skeletonGraphic)
        {
            skeletonGraphic.AnimationState.Complete -= OnCompleteDelegate;
            skeletonGraphic.AnimationState.SetAnimation(0, name, false);
        }
        else
        {
            if (animator)
            {
                // The Animator path uses the Bool as a one-shot. IPlay clears it again after one
                // or two frames, so the state is entered but the Bool does not stay raised.
                animator.SetBool(name, true);
                StartCoroutine(IPlay(name));
            }
        }
    }

    /// <summary>
    /// Same as Play(name), except that the Spine animation loops when loop is true; the Animator
    /// path ignores loop.
    /// </summary>
    public void Play(string name, bool loop)
    {
        if (skeletonGraphic)
        {
            skeletonGraphic.AnimationState.Complete -= OnCompleteDelegate;
            skeletonGraphic.AnimationState.SetAnimation(0, name, loop);
        }
        else
        {
            if (animator)
            {
                animator.SetBool(name, true);
                StartCoroutine(IPlay(name));
            }
        }
    }

    /// <summary>
    /// 播放一次动画，不会卡帧
    /// </summary>
    /// <param name="name"></param>
    /// <param name="loop"></param>
    /// <param name="hasExitTime"></param>
    public void Play(string name, bool loop, bool hasExitTime)
    {
        if (skeletonGraphic)
        {
            // Without exit time the skeleton is reset to its setup pose and all tracks are
            // cleared. The new animation then starts from a clean pose instead of mixing out of
            // the previous one.
            if (!hasExitTime)
            {
                skeletonGraphic.Skeleton.SetToSetupPose();
                skeletonGraphic.AnimationState.ClearTracks();
            }
            skeletonGraphic.AnimationState.Complete -= OnCompleteDelegate;
            skeletonGraphic.AnimationState.SetAnimation(0, name, loop);
        }
        else
        {
            if (animator)
            {
                animator.SetBool(name, true);
                StartCoroutine(IPlay(name));
            }
        }
    }

    /// <summary>
    /// 也是只播放一轮，播放完毕执行回调
    /// </summary>
    /// <param name="name"></param>
    public void Play(string name, Action action)
    {
        // Stored before branching, because both paths read Callback later: the Spine Complete
        // handler and the IPlay coroutine.
        Callback = action;
        if (skeletonGraphic)
        {

            // Removing before adding keeps exactly one subscription, even when Play is called
            // again before the previous animation completes.
            skeletonGraphic.AnimationState.Complete -= OnCompleteDelegate;
            skeletonGraphic.AnimationState.SetAnimation(0, name, false);
            skeletonGraphic.AnimationState.Complete += OnCompleteDelegate;
        }
        else
        {
            if (animator)
            {
                animator.SetBool(name, true);
                StartCoroutine(IPlay(name));
            }
        }
    }

    public void Play(string name, Action action, bool hasExitTime)
    {
        Callback = action;
        if (skeletonGraphic)
        {
            if (!hasExitTime)
            {
                skeletonGraphic.Skeleton.SetToSetupPose();
                skeletonGraphic.AnimationState.ClearTracks();
            }
            skeletonGraphic.AnimationState.Complete -= OnCompleteDelegate;
            skeletonGraphic.AnimationState.SetAnimation(0, name, false);
            skeletonGraphic.AnimationState.Complete += OnCompleteDelegate;
        }
        else
        {
            if (animator)
            {
                animator.SetBool(name, true);
                StartCoroutine(IPlay(name));
            }
        }
    }

    /// <summary>
    /// The Bool is set before the first yield. After one end-of-frame the layer-0 state is checked;
    /// if it has not reached the named state yet, one more frame is given before the Bool is
    /// cleared. The callback then waits the length of whatever state layer 0 is in at that moment,
    /// scaled by playSpeed.
    /// </summary>
    IEnumerator IPlay(string name)
    {
        yield return new WaitForEndOfFrame();
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName(name))
        {
            yield return new WaitForEndOfFrame();
        }
        animator.SetBool(name, false);
        if (Callback != null)
        {
            yield return WaitSecond(animator.GetCurrentAnimatorStateInfo(0).length);
            // Checked again because another Play may have replaced or cleared Callback during the
            // wait. Cleared before the call, so that a Play(name, action) made by the callback
            // keeps its own.
            if (Callback != null)
            {
                Action callback = Callback;
                Callback = null;
                callback();
            }
        }
    }

    /// <summary>
    /// 播放一次动画，动画在delay时间之后才开始播放
    /// </summary>
    /// <param name="name"></param>
    /// <param name="delay"></param>
    public void Play(string name, float delay)
    {
        // The delay counts through WaitSecond, so a Pause during it extends it. No callback is
        // involved.
        StartCoroutine(IPlay2(name, delay));
    }

    IEnumerator IPlay2(string name, float delay)
    {
        yield return WaitSecond(delay);
        if (skeletonGraphic)
        {
            skeletonGraphic.AnimationState.Complete -= OnCompleteDelegate;
            skeletonGraphic.AnimationState.SetAnimation(0, name, false);
        }
        else
        {
            if (animator)
            {
                animator.SetBool(name, true);
                // Raised for one end-of-frame and then cleared, the same one-shot use of the Bool
                // as in IPlay.
                yield return new WaitForEndOfFrame();
                animator.SetBool(name, false);
            }
        }
    }

    /// <summary>
    /// 播放一次动画，动画在delay时间之后才开始播放
    /// </summary>
    /// <param name="name"></param>
    /// <param name="delay"></param>
    public void Play(string name, bool loop, float delay)
    {
        StartCoroutine(IPlay3(name, loop, delay));
    }

    IEnumerator IPlay3(string name, bool loop, float delay)
    {
        yield return WaitSecond(delay);
        if (skeletonGraphic)
        {
            skeletonGraphic.AnimationState.Complete -= OnCompleteDelegate;
            skeletonGraphic.AnimationState.SetAnimation(0, name, loop);
        }
        else
        {
            if (animator)
            {
                animator.SetBool(name, true);
                yield return new WaitForEndOfFrame();
                animator.SetBool(name, false);
            }
        }
    }

    /// <summary>
    /// 播放一次动画，动画在duration时间之后结束播放
    /// </summary>
    /// <param name="name"></param>
    /// <param name="duration"></param>
    public void Play(string name, float duration, Action action)
    {
        StartCoroutine(IPlay4(name, duration, action));
    }

    /// <summary>
    /// On Spine, the animation loops for duration seconds, then is set again without looping so it
    /// plays one more cycle; action runs right after that set, not when the cycle ends. On the
    /// Animator, the Bool is pulsed for one frame and action runs after duration.
    /// </summary>
    IEnumerator IPlay4(string name, float duration, Action action)
    {
        if (skeletonGraphic)
        {
            skeletonGraphic.AnimationState.SetAnimation(0, name, true);
            yield return WaitSecond(duration);
            skeletonGraphic.AnimationState.SetAnimation(0, name, false);
        }
        else
        {
            animator.SetBool(name, true);
            yield return new WaitForEndOfFrame();
            animator.SetBool(name, false);
            yield return WaitSecond(duration);
        }
        action?.Invoke();
    }

    /// <summary>
    /// 循环播放
    /// 持续时间是根据动画片段的时间实时获取的
    /// </summary>
    /// <param name="name"></param>
    /// <param name="loops"></param>
    public void PlayRepeat(string name, int loops, Action action)
    {
        // Zero or negative counts are treated as a single play.
        if (loops <= 0)
        {
            loops = 1;
        }
        float duration = 0;
        if (skeletonGraphic)
        {
            Callback = action;
            // The lambda captures loops, so each Complete event counts down the same variable. It
            // is kept in spineCompleteDelegate so it can remove itself. With loops 3, the first
            // two completions bring the count to 2 and then 1. The third brings it to 0, which
            // plays the animation once more without looping, calls Callback and unsubscribes.
            spineCompleteDelegate = entry =>
            {
                if (--loops <= 0)
                {
                    skeletonGraphic.AnimationState.SetAnimation(0, name, false);
                    Callback?.Invoke();
                    skeletonGraphic.AnimationState.Complete -= spineCompleteDelegate;
                }
            };
            skeletonGraphic.AnimationState.Complete += spineCompleteDelegate;
            skeletonGraphic.AnimationState.SetAnimation(0, name, true);
            // The Spine path ends here and never reaches IPlay5.
            return;
        }
        if (animator)
        {
            //判断这个bool是否存在，如果不存在就不能通过这种方式进行播放
            bool b = false;
            bool c = false;
            // Only a Bool parameter with exactly this name counts. It is set to true here, before
            // the clip lookup.
            foreach (AnimatorControllerParameter parameter in animator.parameters)
            {
                if (parameter.type == AnimatorControllerParameterType.Bool)
                {
                    if (parameter.name == name)
                    {
                        animator.SetBool(name, true);
                        c = true;
                        break;
                    }
                }
            }
            if (c)
            {
                //获得这个动画的时间
                AnimationClip[] animationClips = animator.runtimeAnimatorController.animationClips;
                foreach (AnimationClip ani in animationClips)
                {
                    //遍历所有的动画，找到它
                    if (ani.name == name)
                    {
                        //获取动画的持续时间
                        //并且获得这个动画的hashName接下来使用
                        name = animator.GetLayerName(0) + "." + ani.name;
                        // Just above, name becomes the full state path on layer 0; for example,
                        // layer Base Layer and clip Jump give Base Layer.Jump. This relies on the
                        // state being named like its clip. The clip length in seconds becomes the
                        // wait per loop.
                        duration = ani.length;
                        b = true;
                        break;
                    }
                }
            }
            else
            {
                // Without a matching Bool parameter or clip the call returns and action is never
                // invoked.
                return;
            }

            if (!b)
            {
                return;
            }
        }
        StartCoroutine(IPlay5(name, loops, duration, action));
    }

    /// <summary>
    /// Each pass waits one clip length, scaled by playSpeed, then restarts the state on layer 0 at
    /// normalized time 0. With loops 2 and a 1.5 s clip, restarts happen at 1.5 s and 3 s, after
    /// which action runs.
    /// </summary>
    IEnumerator IPlay5(string stateHashName, int loops, float duration, Action action)
    {
        int loopNum = 0;
        while (loopNum < loops)
        {
            //执行循环
            if (animator)
            {
                yield return WaitSecond(duration);
                animator.Play(stateHashName, 0, 0);
                loopNum++;
            }
        }
        if (animator)
        {
            animator.SetBool(name, false);
        }

        //回调执行
        action?.Invoke();
    }

    /// <summary>
    /// Counts down per frame rather than using WaitForSeconds, so playSpeed can scale it. A time of
    /// 0 or less finishes without yielding; with playSpeed 0 the loop yields every frame without
    /// progress.
    /// </summary>
    IEnumerator WaitSecond(float time)
    {
        while (time > 0)
        {
            time -= Time.deltaTime * playSpeed;
            yield return null;
        }
    }
}
