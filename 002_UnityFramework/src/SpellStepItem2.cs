/*
 * Drives one step button in the step chooser for spelling lessons. SetStep picks the title and the
 * four-sprite set from the first step's type, or from its word-card type for spell, restudy and
 * practice steps. It then decides Lock, Unlock or Complete, and the SetState override repaints the
 * frame, lock icon, completion badge, title color and star bar from that decision. A click checks
 * the shared handle-able flag and the network. Free topics then enter directly; for the others
 * ProxyPlayer is asked whether the course is paid before "StepClick" is broadcast.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class SpellStepItem2 : StepItem
{
    public Image frameImg;
    public Image iconImg;
    public Image baseImg;
    public Image completeImg;
    public Image lockImg;

    public Slider progressSlider;

    public Text titleTxt;

    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// base.SetStep has to run first because it stores StepDatas and LessonStepChoose, which every
    /// later line and SetState read. SpriteRess must also be filled before any SetState call, since
    /// each state indexes into it.
    /// </summary>
    public override void SetStep(LessonStepChoose lessonStepChoose,  params TopicStepData[] datas)
    {
        base.SetStep(lessonStepChoose,datas);

        // Only the first entry of datas decides the title and sprites, even when the item groups
        // several steps.
        if (datas[0].Type == ETOPICSTEP_TYPE.SpellWithMe
            || datas[0].Type == ETOPICSTEP_TYPE.ReStudy
            || datas[0].Type == ETOPICSTEP_TYPE.PracticeStep)
        {
            titleTxt.text = LessonStepChoose.GetStepTitle(datas[0].GetWordCardType());
            // SpriteRess is used by position: 0 is the icon, 1 the base, 2 the frame for complete
            // and locked items, and 3 the frame for unlocked items and completed Expand items.
            SpriteRess = LessonStepChoose.GetTypeRess(datas[0].GetWordCardType());
        }
        else
        {

            titleTxt.text = LessonStepChoose.GetStepTitle(datas[0].Type);
            SpriteRess = LessonStepChoose.GetTypeRess(datas[0].Type);
        }
        // Expand steps are shown as complete whatever their progress or lock order.
        if (StepDatas[0].Type == ETOPICSTEP_TYPE.Expand)
        {
            SetState(ItemState.Complete);
        }
        else if (lessonStepChoose.IsAllStepBeforeUnlock(this))
        {
            // IsPassed needs every grouped step passed, so a partly finished group falls through
            // to the unlock/lock choice.
            if (IsPassed())
            {
                SetState(ItemState.Complete);
            }
            else
            {
                // Hidden here because SetState(Unlock) re-shows the bar only for types that use
                // stars, and SetState(Lock) never touches it.
                progressSlider.gameObject.SetActive(false);
                completeImg.gameObject.SetActive(false);
                if(HasPentendingStep())
                    SetState(ItemState.Unlock);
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

        // Runs after SetState, so the icon and base are set whichever state was chosen.
        iconImg.sprite = SpriteRess[0];
        baseImg.sprite = SpriteRess[1];
        baseImg.SetNativeSize();
    }

    protected override  void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// base.SetState stores CurStepState first, and CheckStepProgress later reads it to block
    /// locked steps.
    /// </summary>
    protected override void SetState(ItemState state)
    {
        base.SetState(state);

        switch (state)
        {
            case ItemState.Complete:
                lockImg.gameObject.SetActive(false);

                // Completed Expand items use the unlocked-style frame and title color, with no
                // completion badge.
                if (StepDatas[0].Type != ETOPICSTEP_TYPE.Expand)
                {
                    completeImg.gameObject.SetActive(true);

                    frameImg.sprite = SpriteRess[2];
                    titleTxt.color = LessonStepChoose.GetTitleColor(0);
                }
                else
                {
                    completeImg.gameObject.SetActive(false);

                    frameImg.sprite = SpriteRess[3];
                    titleTxt.color = LessonStepChoose.GetTitleColor(1);
                }

                // These three types carry no star score, so no bar is shown for them.
                if(StepDatas[0].Type == ETOPICSTEP_TYPE.Expand
                    || StepDatas[0].Type == ETOPICSTEP_TYPE.Classroom
                    || StepDatas[0].Type == ETOPICSTEP_TYPE.FunAnimation)
                {
                    progressSlider.gameObject.SetActive(false);
                }
                else
                {
                    progressSlider.gameObject.SetActive(true);
                    // Maps the 0–5 star count onto the slider; for example, 3 stars gives 0.6.
                    progressSlider.value = GetStarNum(StepDatas) / 5.0f;
                    progressSlider.transform.Find("Bar/Star").gameObject.SetActive(true);
                }
                break;
            case ItemState.Unlock:
                frameImg.sprite = SpriteRess[3];

                lockImg.gameObject.SetActive(false);
                titleTxt.color = LessonStepChoose.GetTitleColor(1);
                if (StepDatas[0].Type != ETOPICSTEP_TYPE.Expand)
                {
                    // The activation animation and the empty star bar are skipped for Expand
                    // steps.
                    transform.Find("BG").GetComponent<AnimClip>().Play("Activate");
                    if (IsShowEmptyStarBar())
                    {
                        progressSlider.gameObject.SetActive(true);
                        progressSlider.value = 0;
                        progressSlider.transform.Find("Bar/Star").gameObject.SetActive(false);
                    }
                }
                break;
            case ItemState.Lock:
                if (StepDatas[0].Type != ETOPICSTEP_TYPE.Expand)
                {
                    frameImg.sprite = SpriteRess[2];

                    lockImg.gameObject.SetActive(true);
                    titleTxt.color = LessonStepChoose.GetTitleColor(0);
                }
                break;
        }
    }

    protected override void OnClick()
    {
        base.OnClick();

        // The flag is toggled by the UI_HANDLEABLE broadcast that StepItem.Init subscribes to.
        if (!_handleAble)
            return;

        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        // Free topics skip the payment query and only go through the progress checks.
        if (StepDatas[0].BelongTopic.IsFree())
        {
            CheckStepFreeEnter();
        }
        else
        {
            CheckStepEnter();
        }
    }

    private void CheckStepFreeEnter()
    {
        if (CheckStepProgress())
        {
            BroadcastManager.Broadcast(EGameEvent.eGameEvent_Game_View, "StepClick", StepDatas[0],null);
        }
    }

    /// <summary>
    /// The entry decision happens in the asynchronous callback, not when this method returns.
    /// </summary>
    private void CheckStepEnter()
    {
        ProxyPlayer.Instance.CheckSectionPayed(StepDatas[0].BelongCourseId, (code,isInExperienceDate) =>
        {
            
            // Entry is allowed when the course is paid, or when it is unpaid while the user is
            // still in the experience period. Any other code goes to the payment failure handler
            // with the course id.
            if(code == GetUserInfoResultCode.AlreadyPayed
            || (code== GetUserInfoResultCode.NotPayed  && isInExperienceDate == true))
            {
                if (CheckStepProgress())
                {
                    BroadcastManager.Broadcast(EGameEvent.eGameEvent_Game_View, "StepClick", StepDatas[0], null);
                }
            }
            else
            {
                PayUIControler.Instance.DealPermissionCheckFail(code, EPAYMENTENTERWAY.BuyLessonChoose_Upgrade,StepDatas[0].BelongCourseId);
            }
        });
    }
}
