/*
 * Shows one step of a topic as a card with an icon, a frame, glows, lock and complete marks, a
 * star progress bar and a title. SetStep picks the title and sprites from the first step data. It
 * then chooses Complete, Unlock or Lock from the step type, whether earlier steps are unlocked and
 * the step's progress. SetState sets the matching marks, title color and animation. A click, when
 * handling is on and the network is up, checks free or paid access and, if progress allows,
 * broadcasts StepClick with the first step data.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityFramework;

public class MainStepItem : StepItem
{
    public Image frameImg;
    public Image glowFrameImg01;
    public Image glowFrameImg02;
    public Image iconImg;
    public Image completeImg;
    public Image lockImg;
    public Slider progressSlider;
    public Text titleTxt;
    public AnimClip currentAnim;

    public override void Init()
    {
        base.Init();
    }

    public override void SetStep(LessonStepChoose lessonStepChoose, params TopicStepData[] datas)
    {
        base.SetStep(lessonStepChoose, datas);
        // For these three types, the title and sprites come from the word card type rather than
        // the step type.
        if (datas[0].Type == ETOPICSTEP_TYPE.SpellWithMe
            || datas[0].Type == ETOPICSTEP_TYPE.ReStudy
            || datas[0].Type == ETOPICSTEP_TYPE.PracticeStep)
        {
            titleTxt.text = LessonStepChoose.GetStepTitle(datas[0].GetWordCardType());
            SpriteRess = LessonStepChoose.GetTypeRess(datas[0].GetWordCardType());
        }
        else
        {
            titleTxt.text = LessonStepChoose.GetStepTitle(datas[0].Type);
            SpriteRess = LessonStepChoose.GetTypeRess(datas[0].Type);
        }

        // An Expand step always shows as Complete, whatever the state of earlier steps.
        if (StepDatas[0].Type == ETOPICSTEP_TYPE.Expand)
        {
            SetState(ItemState.Complete);
        }
        else if (lessonStepChoose.IsAllStepBeforeUnlock(this))
        {
            if (IsPassed())
            {
                SetState(ItemState.Complete);
            }
            else
            {
                progressSlider.gameObject.SetActive(false);
                completeImg.gameObject.SetActive(false);
                // When earlier steps are unlocked, an unpassed step is Unlock if HasPentendingStep
                // returns true and Lock otherwise.
                if (HasPentendingStep())
                {
                    SetState(ItemState.Unlock);
                }
                else
                {
                    SetState(ItemState.Lock);
                }
            }
        }
        else
        {
            progressSlider.gameObject.SetActive(false);
            completeImg.gameObject.SetActive(false);
            SetState(ItemState.Lock);
        }

        // SpriteRess must hold at least four entries: index 0 is the icon, 2 is the frame and 3 is
        // used for both glow frames.
        iconImg.sprite = SpriteRess[0];
        frameImg.sprite = SpriteRess[2];
        glowFrameImg01.sprite = SpriteRess[3];
        glowFrameImg02.sprite = SpriteRess[3];
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void SetState(ItemState state)
    {
        base.SetState(state);
        switch (state)
        {
            case ItemState.Complete:
                {
                    // Expand steps never show the complete mark or the bar. Classroom and
                    // FunAnimation steps hide only the bar.
                    if (StepDatas[0].Type != ETOPICSTEP_TYPE.Expand)
                    {
                        completeImg.gameObject.SetActive(true);
                    }
                    else
                    {
                        completeImg.gameObject.SetActive(false);
                    }
                    if (StepDatas[0].Type == ETOPICSTEP_TYPE.Expand || StepDatas[0].Type == ETOPICSTEP_TYPE.Classroom || StepDatas[0].Type == ETOPICSTEP_TYPE.FunAnimation)
                    {
                        progressSlider.gameObject.SetActive(false);
                    }
                    else
                    {
                        progressSlider.gameObject.SetActive(true);
                        // The star count out of five fills the bar; for example, 3 stars gives a
                        // value of 0.6.
                        progressSlider.value = GetStarNum(StepDatas) / 5f;
                        progressSlider.transform.Find("Bar/Star").gameObject.SetActive(true);
                    }
                    lockImg.gameObject.SetActive(false);
                    titleTxt.color = LessonStepChoose.GetTitleColor(0);
                    currentAnim.Play("Initial");
                    break;
                }
            case ItemState.Unlock:
                {
                    lockImg.gameObject.SetActive(false);
                    titleTxt.color = LessonStepChoose.GetTitleColor(1);
                    if (StepDatas[0].Type != ETOPICSTEP_TYPE.Expand)
                    {
                        currentAnim.Play("Activate");
                        // An unlocked step shows an empty bar with its star hidden when
                        // IsShowEmptyStarBar allows it.
                        if (IsShowEmptyStarBar())
                        {
                            progressSlider.gameObject.SetActive(true);
                            progressSlider.value = 0;
                            progressSlider.transform.Find("Bar/Star").gameObject.SetActive(false);
                        }
                    }
                    break;
                }
            case ItemState.Lock:
                {
                    if (StepDatas[0].Type != ETOPICSTEP_TYPE.Expand)
                    {
                        lockImg.gameObject.SetActive(true);
                        titleTxt.color = LessonStepChoose.GetTitleColor(0);
                        currentAnim.Play("Initial");
                    }
                    break;
                }
        }
    }

    protected override void OnClick()
    {
        base.OnClick();
        // The flag is read after base.OnClick, so the base click always runs even when handling is
        // off.
        if (!_handleAble) return;

        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        // Free topics skip the payment request and go straight to the progress check.
        if (StepDatas[0].BelongTopic.IsFree()) //免费课关
            CheckStepFreeEnter();
        else //入口关
            CheckStepEnter();
    }


    #region 步骤判定逻辑

    private void CheckStepFreeEnter()
    {
        if (CheckStepProgress())
            BroadcastManager.Broadcast<string, object, object>(EngineEvent.COMMON_CUSTOM_EVENT, "StepClick", StepDatas[0], null);
    }

    private void CheckStepEnter()
    {
        // The result arrives in a callback. Entry is allowed if the course is paid, or unpaid but
        // within the experience period; any other code goes to the payment handler.
        ProxyPlayer.Instance.CheckSectionPayed(StepDatas[0].BelongCourseId, (code, isInExperienceDate) =>
        {
            if (code == GetUserInfoResultCode.AlreadyPayed || (code == GetUserInfoResultCode.NotPayed && isInExperienceDate))
            {
                if (CheckStepProgress())
                    BroadcastManager.Broadcast<string, object, object>(EngineEvent.COMMON_CUSTOM_EVENT, "StepClick", StepDatas[0], null);
            }
            else
                PayUIControler.Instance.DealPermissionCheckFail(code, EPAYMENTENTERWAY.BuyLessonChoose_Upgrade, StepDatas[0].BelongCourseId);
        });
    }

    #endregion
}
