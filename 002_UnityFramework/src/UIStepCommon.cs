/*
 * Shared bottom bar for learning steps, with exit, next and optional guide buttons and a progress
 * label. Hosting screens set the type fields and subscribe to ExitStepAction and NextStepAction.
 * Clicks and broadcast events lead into OnExitStep, OnNextStep and OnGuide, which share the
 * handleAble flag. Exit usually shows a confirm alert that is given a callback setting
 * Time.timeScale to 0; both of the alert's choices set it back to 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIStepCommon : MonoBehaviour
{
    [SerializeField] private Button ExitStepBtn;
    [SerializeField] private Button NextStepBtn;
    [SerializeField] private Button GuideBtn;
    [SerializeField] private GameObject Progress;
    [SerializeField] private Text ProgressTxt;

    /// <summary>
    /// Invoked after the user confirms leaving, or at once for Classroom and FunAnimation steps.
    /// </summary>
    public Action ExitStepAction;
    public Action NextStepAction;
    /// <summary>
    /// Invoked from the exit alert's cancel path.
    /// </summary>
    public Action CancelExitStepAction;
    /// <summary>
    /// OnGuide passes true and a callback. The receiver must invoke that callback, or handleAble
    /// stays false and exit, next and guide all stop responding.
    /// </summary>
    public Action<bool, Action> ShowGuideAction;
    public ETOPICSTEP_TYPE ETOPICSTEP_TYPE;
    public STEP_TYPE STEP_TYPE;
    public WordCardType WordCardType;
    /// <summary>
    /// Gates SetNextActive(true): the next button only appears once this is true, so set it before
    /// calling that method.
    /// </summary>
    public bool hadPassed = false;
    public String stepid;

    private void Awake()
    {
        // Hosting screens broadcast this event from the back key to reach the same exit handler as
        // ExitStepBtn.
        BroadcastManager.AddListener(AppEvent.OpenStudyCloseAlert, OnExitStep);
        BroadcastManager.AddListener<int, int>(AppEvent.SetProgress, SetProgressTxt);
        BroadcastManager.AddListener<bool>(AppEvent.StepCommonActive, StepCommonActive);
        // ExitStepBtn has no null check here or in OnDestroy, so it must be assigned; the next and
        // guide buttons are optional.
        ExitStepBtn.onClick.AddListener(OnExitStep);
        if (NextStepBtn)
        {
            NextStepBtn.onClick.AddListener(OnNextStep);
        }

        if (GuideBtn)
        {
            GuideBtn.onClick.AddListener(OnGuide);
            GuideBtn.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        BroadcastManager.RemoveListener(AppEvent.OpenStudyCloseAlert, OnExitStep);
        BroadcastManager.RemoveListener<int, int>(AppEvent.SetProgress, SetProgressTxt);
        BroadcastManager.RemoveListener<bool>(AppEvent.StepCommonActive, StepCommonActive);
        ExitStepBtn.onClick.RemoveListener(OnExitStep);
        if (NextStepBtn)
        {
            NextStepBtn.onClick.RemoveListener(OnNextStep);
        }

        if (GuideBtn)
        {
            GuideBtn.onClick.RemoveListener(OnGuide);
        }
    }

    private void StepCommonActive(bool bo)
    {
        if (ExitStepBtn)
        {
            ExitStepBtn.gameObject.SetActive(bo);
        }

        if (NextStepBtn)
        {
            NextStepBtn.gameObject.SetActive(bo);
        }
    }

    public void ExitStepActive(bool bo)
    {
        if (ExitStepBtn)
        {
            ExitStepBtn.gameObject.SetActive(bo);
        }
    }

    public void SetNextActive(bool bo)
    {
        //课堂和动画关卡不需要显示下一课
        if (ETOPICSTEP_TYPE == ETOPICSTEP_TYPE.Classroom || ETOPICSTEP_TYPE == ETOPICSTEP_TYPE.FunAnimation ||
            STEP_TYPE == STEP_TYPE.Review)
        {
            if (NextStepBtn)
            {
                NextStepBtn.gameObject.SetActive(false);
            }

            return;
        }


        // A request to show is ignored while hadPassed is false, which leaves the button as it
        // was; a request to hide always goes through.
        if (bo)
        {
            if (!hadPassed)
            {
                return;
            }
        }

        if (NextStepBtn)
        {
            NextStepBtn.gameObject.SetActive(bo);
        }
    }

    public void SetGuideActive(bool bo)
    {
        if (GuideBtn)
        {
            GuideBtn.gameObject.SetActive(bo);
        }
    }

    public void SetProgressActive(bool bo)
    {
        if (Progress)
        {
            Progress.SetActive(bo);
        }
    }

    public void SetProgressTxt(int cur, int total)
    {
        if (ProgressTxt)
        {
            // Clamps the current value to the total: cur 5 with total 3 shows 3/3, with the
            // current number and the rest in different rich-text colors.
            if (cur > total)
            {
                cur = total;
            }

            ProgressTxt.text = "<color=#FF6D4A>" + cur + "</color><color=#cecece>/" + total + "</color>";
        }
    }

    /// <summary>
    /// The first of OnExitStep, OnNextStep or OnGuide to run clears this flag, and the others then
    /// return early. Only the exit cancel path and the guide callback set it back to true, so after
    /// a confirmed exit or a next press no button acts.
    /// </summary>
    public bool handleAble = true;

    void OnExitStep()
    {
        if (!handleAble) return;
        handleAble = false;
        //埋点
        if (ETOPICSTEP_TYPE == ETOPICSTEP_TYPE.Classroom || ETOPICSTEP_TYPE == ETOPICSTEP_TYPE.FunAnimation)
        {
            UmengHandle.Instance.Event(UmengEvent.play_return);
            ExitStepAction?.Invoke();
            return;
        }

        UmengEventType(UmengEvent.game_return);

        // Sound pauses while the alert is open. Confirm stops and then continues it, and cancel
        // continues it.
        AudioManager.Instance.PauseSound();
        if (this.ETOPICSTEP_TYPE == ETOPICSTEP_TYPE.SayWithMe)
        {
            // SayWithMe hides its buttons behind the alert, and cancelCallback shows them again.
            SetNextActive(false);
            SetGuideActive(false);
            ExitStepActive(false);
        }

        Alert.Show("确认退出吗？\n本次将没有学习记录和学习报告","", new List<AlertBtnInfo>()
        {
            new AlertBtnInfo("确定", () =>
            {
                // Restores the time scale that the last lambda passed to Alert.Show sets to 0.
                // handleAble stays false after confirming.
                Time.timeScale = 1;
                ExitStepAction?.Invoke();
                AudioManager.Instance.StopSound();
                AudioManager.Instance.ContinueSound();
                UmengEventType(UmengEvent.game_outwindow_ok);
                UmengHandle.Instance.FailLevel(stepid);
            }, true),
            new AlertBtnInfo("取消", cancelCallback, true)
        }, cancelCallback, TextAnchor.UpperCenter, () => { Time.timeScale = 0; }, true);
        

        // Local function used both by the cancel button and as a separate Alert.Show argument. It
        // undoes the exit preparation and re-enables handling.
        void cancelCallback()
        {
            Time.timeScale = 1;
            handleAble = true;
            CancelExitStepAction?.Invoke();
            AudioManager.Instance.ContinueSound();
            if (this.ETOPICSTEP_TYPE == ETOPICSTEP_TYPE.SayWithMe)
            {
                // The next button comes back only for Normal or Experience steps, and then only
                // when hadPassed is true.
                if (this.STEP_TYPE == STEP_TYPE.Normal || this.STEP_TYPE == STEP_TYPE.Experience)
                {
                    SetNextActive(hadPassed);
                }

                SetGuideActive(true);
                ExitStepActive(true);
            }

            UmengEventType(UmengEvent.game_outwindow_cancel);
        }
    }

    void OnNextStep()
    {
        if (!handleAble) return;
        // The event and FailLevel are recorded before the gate closes, and NextStepAction runs
        // before StopSound.
        UmengEventType(UmengEvent.game_next);
        UmengHandle.Instance.FailLevel(stepid);
        handleAble = false;

        NextStepAction?.Invoke();

        AudioManager.Instance.StopSound();
    }


    void OnGuide()
    {
        if (!handleAble) return;
        handleAble = false;
        // The callback reopens the gate when the guide ends. If ShowGuideAction is null, no
        // callback runs and handleAble stays false.
        ShowGuideAction?.Invoke(true, () => { handleAble = true; });
        UmengHandle.Instance.Event(UmengEvent.game_speaking_guide);
    }

    void UmengEventType(UmengEvent umengEvent)
    {
        // WordCardType picks the label that SpellWithMe, ReStudy and PracticeStep insert into
        // their event text for events other than game_next.
        string str = string.Empty;
        switch (this.WordCardType)
        {
            case WordCardType.WordCard:
                str = "单词";
                break;
            case WordCardType.Sentence:
                str = "句子";
                break;
            case WordCardType.Letter:
                str = "字母";
                break;
        }

        // Each listed step type sends the event with its own label; types not listed here, such as
        // Classroom, send nothing. For example, SpellWithMe with a Sentence card sends game_return
        // with the sentence label, while game_next always uses one fixed combined label.
        switch (this.ETOPICSTEP_TYPE)
        {
            case ETOPICSTEP_TYPE.PlayWithMe:
                UmengHandle.Instance.Event(umengEvent,"跟我玩");
                break;
            case ETOPICSTEP_TYPE.SayWithMe:
                UmengHandle.Instance.Event(umengEvent,"跟我说");
                break;
            case ETOPICSTEP_TYPE.WriteWithMe:
                UmengHandle.Instance.Event(umengEvent,"跟我写");
                break;
            case ETOPICSTEP_TYPE.SpellWithMe:
                if (umengEvent == UmengEvent.game_next)
                {
                    UmengHandle.Instance.Event(umengEvent,"拼写练习（单词、句子）");
                }
                else
                {
                    UmengHandle.Instance.Event(umengEvent,$"拼写练习({str})");
                }
                break;
            case ETOPICSTEP_TYPE.ReStudy:
                if (umengEvent == UmengEvent.game_next)
                {
                    UmengHandle.Instance.Event(umengEvent,"磨耳朵（字母、单词、句子）");
                }
                else
                {
                    UmengHandle.Instance.Event(umengEvent,$"磨耳朵({str})");
                }
                break;
            case ETOPICSTEP_TYPE.PracticeStep:
                if (umengEvent == UmengEvent.game_next)
                {
                    UmengHandle.Instance.Event(umengEvent,"听读练习（字母、单词、句子）");
                }
                else
                {
                    UmengHandle.Instance.Event(umengEvent,$"听读练习({str})");
                }
                break;
            case ETOPICSTEP_TYPE.ReviewStep:
                UmengHandle.Instance.Event(umengEvent,"复习课");
                break;
        }
    }
}
