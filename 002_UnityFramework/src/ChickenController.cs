/*
 * Runs an endless, randomly timed appearance cycle for an object placed around the transform abc.
 * Each cycle first parks it as the first child of abc's parent. It then waits a random time from
 * range and moves it next to abc. Spine and AnimClip animations follow, and nested delays later
 * reparent it under chickenParent. The next cycle starts only from the completion callback of the
 * AnimClip "Move" clip, so that callback keeps the loop alive.
 */
using System;
using UnityEngine;
using UnityFramework;

public class ChickenController : MonoBehaviour
{
    public Transform abc;
    public Transform chickenParent;
    private SpineAnimation spineAnim;
    private AnimClip animClip;
    [Serializable]
    public struct TimeRange
    {
        public float min;
        public float max;
    }
    private int siblingIndex;
    public TimeRange range;

    void Start()
    {
        // Aligns chickenParent with abc's parent; these are the two parents the chicken moves
        // between during a cycle.
        chickenParent.position = abc.parent.position;
        spineAnim = GetComponent<SpineAnimation>();
        animClip = GetComponent<AnimClip>();

        this.siblingIndex = this.transform.GetSiblingIndex();

        ResetDelayTime();
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    void ResetDelayTime()
    {
        HideSelf();

        // A fresh wait is drawn on every cycle, so edits to range apply from the next cycle.
        float f = UnityEngine.Random.Range(range.min, range.max);
        Util.Delay(this.transform, f, () =>
        {
            //依附在ABC上层，播放动画

            SetUnderABC();
            this.spineAnim.Play("Access", false, false);
            this.animClip.Play("Idle", () =>
            {
                // Once the AnimClip "Idle" completes, two timelines start 0.15 s later. One is the
                // "Move" clip, whose completion resets to "Initial" and restarts the cycle. The
                // other is a chain of fixed delays (1.5 s, then 3.16 s, then 2.33 s) that switches
                // the Spine animation and reparents the chicken.
                Util.Delay(this.transform, 0.15f, () =>
                {
                    this.animClip.Play("Move", () =>
                    {
                        this.animClip.Play("Initial");
                        ResetDelayTime();
                    });
                    Util.Delay(this.transform, 1.5f, () =>
                    {
                        this.spineAnim.Play("Move", true, false);
                        Util.Delay(this.transform, 3.16f, () =>
                        {
                            // Reached 1.5 + 3.16 = 4.66 s after the 0.15 s wait; from here the
                            // chicken is a child of chickenParent until the next HideSelf.
                            SetIslandTop();
                            this.spineAnim.Play("Idle", true, false);
                            Util.Delay(this.transform, 2.33f, () =>
                            {
                                this.spineAnim.Play("Move", true, false);
                            });
                        });
                    });
                });

            });
        });
    }

    public void SetIslandTop()
    {
        this.transform.SetParent(this.chickenParent);
    }

    public void SetUnderABC()
    {
        this.transform.SetParent(this.abc.parent);

        // In the else branch the chicken is placed one index below abc: with abc at index 3 it is
        // set to index 2.
        if (transform.parent != abc.parent)
            this.transform.SetSiblingIndex(abc.GetSiblingIndex());
        else
            this.transform.SetSiblingIndex(abc.GetSiblingIndex() - 1);
    }

    public void HideSelf()
    {
        this.transform.SetParent(this.abc.parent);
        // While waiting, it sits ahead of every other child of abc's parent.
        this.transform.SetAsFirstSibling();
    }
}
