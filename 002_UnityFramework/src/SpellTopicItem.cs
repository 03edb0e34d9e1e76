/*
 * Topic card used in the spelling lesson chooser, built on TopicItem, which runs Init from Awake
 * and computes the state in SetTopicData. It fills in the card sprite, main title and subtitle,
 * maps each ItemState to a state sprite and an animator trigger, and can show a review report
 * button. Card clicks and report clicks both pass the handle-able flag and a network check. Paid
 * topics then go through the login prompt and an asynchronous ProxyPlayer payment check before
 * "TopicClick" or "ReviewReportClick" is broadcast on the game view channel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using UnityFramework;

public class SpellTopicItem : TopicItem
{
    #region refenerceProperty

    /// <summary>
    /// Optional; when it is unassigned the card has no report button and Init uses a looser hit
    /// test.
    /// </summary>
    public Button reportBtn;

    public Image cardImg;

    public Image stateImg;

    public Text topicIndexTxt;

    public Text topicTitleTxt;

    #endregion

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// base.Init must run first, since it builds _state2Sprite and hooks intoBtn to OnClick.
    /// </summary>
    protected override void Init()
    {
        base.Init();

        if (reportBtn != null)
        {
            reportBtn.onClick.AddListener(OnReportClick);
            // A threshold of 1.0 makes only fully opaque pixels of the button image clickable,
            // while 0.1 accepts nearly any visible pixel.
            intoBtn.GetComponent<Image>().alphaHitTestMinimumThreshold = 1.0f;
        }

        else
        {
            intoBtn.GetComponent<Image>().alphaHitTestMinimumThreshold = 0.1f;
        }

        // TopicItem starts with _handleAble false; this card becomes clickable as soon as it
        // initializes.
        _handleAble = true;
    }

    public override void SetTopicData(LessonChooseRes lessonChooseRes, TopicData data)
    {
        // base.SetTopicData has already run UpdateState and SetState before the card art and texts
        // below are filled.
        base.SetTopicData(lessonChooseRes, data);
        if(cardImg != null)
        {
            cardImg.sprite = _lessonChooseRes.GetCardSprite(_topicData.Id);
        }

        if (topicIndexTxt != null)
        {
            // Keeps only the title up to and including the first closing color tag; the result is
            // an empty string when that tag is missing.
            topicIndexTxt.text = GetMainTitle(_topicData.Title);
        }

        if (topicTitleTxt != null)
        {
            topicTitleTxt.text = _topicData.SubTitle;
        }
    }

    protected override void GetCustomEvent(string eventName, object param1, object param2)
    {
        base.GetCustomEvent(eventName, param1, param2);
        // After the base handler has seen them, other event names are ignored here.
        if(eventName.Equals("HideItemHighLight"))
        {
            transform.GetComponent<Animator>().SetTrigger("Idle");
        }
    }

    public override void ShowReviewReport()
    {
        base.ShowReviewReport();
        // For a passed topic, the report button animation is activated when there is no topic at
        // position listIndex in the course or when that topic is not yet passed. For example, with
        // five topics and listIndex 5 it always activates.
        if (_topicData.HadPassed())
        {
            if (listIndex >= _topicData.GetBelongCoursesData().Topics.Length)
            {
                reportBtn.GetComponent<Animator>().SetBool("Activate",true);
            }
            else
            {
                if (!(
                    _topicData
                    .GetBelongCoursesData()
                    .Topics[listIndex]
                    .HadPassed()))
                {
                    reportBtn.GetComponent<Animator>().SetBool("Activate", true);
                }
            }
        }
    }
    #region implement abstract

    protected override void SetState(ItemState state)
    {
        base.SetState(state);
        // A state mapped to a null sprite hides the state image. A state with no entry is only
        // logged and the sprite is cleared, leaving the image's active flag as it was.
        if (_state2Sprite.ContainsKey(state))
        {
            if(_state2Sprite[state]==null)
            {
                stateImg.gameObject.SetActive(false);
               
            }
            else
            {
                stateImg.gameObject.SetActive(true);
                stateImg.sprite = _state2Sprite[state];
                stateImg.SetNativeSize();
            }
        }
        else
        {
            Debug.LogFormat("没有对应{0}的图片", state);
            stateImg.sprite = null;
        }

        if (state == ItemState.Unlock)
        {
            // Experience topics return before any animator trigger, so Unlock leaves their
            // animator as it was.
            if (_topicType == STEP_TYPE.Experience)
            {
                return;
            }
            transform.GetComponent<Animator>().SetTrigger("UnFinished");
        }
        else if (state == ItemState.Complete)
        {
            transform.GetComponent<Animator>().SetTrigger("Idle");
        }
        else
        {
            // Complete and every other state share the Idle trigger.
            transform.GetComponent<Animator>().SetTrigger("Idle");
        }
    }

    protected override void OnClick()
    {
        base.OnClick();
        if (!_handleAble)
            return;

        if(!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        // Developing topics answer every click with a toast and a sound and never broadcast an
        // entry.
        if (CurTopicState==ItemState.Developing)
        {
            Toast.Show("课程开发中,敬请期待哦");
            BroadcastManager.Broadcast(EGameEvent.eGameEvent_Game_View, "PlaySound", "audio/stepselect", "Step_Developing");
            return;
        }

        // Experience topics and the item at listIndex 0 are broadcast straight away, with no
        // login, payment or lock checks; only the rest reach CheckTopicEnter.
        if (_topicType == STEP_TYPE.Experience)
        {
            BroadcastManager.Broadcast(EGameEvent.eGameEvent_Game_View, "TopicClick",listIndex,null);
            UmengHandle.Instance.Event(UmengEvent.zrfreecourse_topic, _topicData.Id);
        }
        else if (listIndex == 0)
        {
            BroadcastManager.Broadcast(EGameEvent.eGameEvent_Game_View, "TopicClick", listIndex, null);
            UmengHandle.Instance.Event(UmengEvent.zrcourse_free,null);
        }
        else
        {
            UmengHandle.Instance.Event(UmengEvent.zrcourse_topic, _topicData.Id);

            CheckTopicEnter();
        }
    }

    private void OnReportClick()
    {
        if (!_handleAble)
            return;
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        // DealUserUnlogin shows the login prompt only the first time; after that it goes straight
        // to the payment failure handler.
        if (!ProxyPlayer.Instance.IsLogin)
        {
            DealUserUnlogin();
            return;
        }
        ProxyPlayer.Instance.CheckSectionPayed(_topicData.GetBelongCoursesData().Id, (code, isInExperienceDate) =>
        {
            if (code == GetUserInfoResultCode.AlreadyPayed
            || (code == GetUserInfoResultCode.NotPayed && isInExperienceDate == true))
            {

                // After the report opens, an active report animation is switched back to its
                // initial state, so the highlight shows once.
                if (_topicData.HadPassed())
                {
                    BroadcastManager.Broadcast(EGameEvent.eGameEvent_Game_View, "ReviewReportClick", _topicData, null);

                    if (reportBtn.GetComponent<Animator>().GetBool("Activate"))
                    {
                        reportBtn.GetComponent<Animator>().SetBool("Activate",false);
                        reportBtn.GetComponent<Animator>().SetBool("Initial", true);
                    }


                }
                else
                {
                    Toast.Show("完成该课程的所有内容才会有报告哦");
                    BroadcastManager.Broadcast(EGameEvent.eGameEvent_Game_View, "PlaySound", "audio/stepselect", "Step_Report");
                }
            }
            else
            {
                PayUIControler.Instance.DealPermissionCheckFail(code, EPAYMENTENTERWAY.BuyLessonChoose_Upgrade, _topicData.GetBelongCoursesData().Id);
            }
        });

    }

    private void CheckTopicEnter()
    {
        if (!ProxyPlayer.Instance.IsLogin)
        {
            DealUserUnlogin();
            return;
        }
        ProxyPlayer.Instance.CheckSectionPayed(_topicData.GetBelongCoursesData().Id, (code,isInExperienceDate) =>
        {
            if(code == GetUserInfoResultCode.AlreadyPayed
            || (code== GetUserInfoResultCode.NotPayed && isInExperienceDate == true))
            {
                // CheckTopicProgress still blocks locked topics and an exhausted daily play
                // allowance, even for paid users.
                if (CheckTopicProgress())
                {
                    BroadcastManager.Broadcast(EGameEvent.eGameEvent_Game_View, "TopicClick", listIndex, null);
                }
            }
            else
            {
                PayUIControler.Instance.DealPermissionCheckFail(code, EPAYMENTENTERWAY.BuyLessonChoose_Upgrade, _topicData.GetBelongCoursesData().Id);
            }
           
            
        });
    }
    #endregion
}
