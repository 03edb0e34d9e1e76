/*
 * Shows one topic card in a course list, with card art, index text, title, a state icon and a
 * report button. SetTopicData fills these from the topic, and SetState picks the state sprite from
 * _state2Sprite and fires an animator trigger. A click passes network, developing-state,
 * experience and first-item checks before the login and payment checks that gate the TopicClick
 * broadcast. The report button checks network, login and payment, then either broadcasts
 * ReviewReportClick for a passed topic or shows a toast.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class MainTopicItem : TopicItem
{
    public Button reportBtn;
    public Image cardImg;
    public Image stateImg;

    public Text topicIndexTxt;
    public Text topicTitleTxt;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Init()
    {
        base.Init();
        // If a "Bubble" child exists, its Button also calls OnClick.
        var btnBgObj = intoBtn.transform.Find("Bubble");
        if (btnBgObj)
        {
            var btnBg = btnBgObj.GetComponent<Button>();
            btnBg.onClick.AddListener(OnClick);
        }

        //设置报告按钮的可点击区域
        if (reportBtn != null)
        {
            intoBtn.GetComponent<Image>().alphaHitTestMinimumThreshold = 0f; //修改图片的透明度难以碰撞检测，强制设置成0
            reportBtn.onClick.AddListener(OnReportClick);
        }
        // OnClick and OnReportClick return early until this flag is set.
        _handleAble = true;
    }

    public override void SetTopicData(LessonChooseRes lessonChooseRes, TopicData data)
    {
        base.SetTopicData(lessonChooseRes, data);
        // Each reference is null-checked, so the card image and both labels are optional on a
        // prefab.
        if (cardImg != null)
        {
            cardImg.sprite = _lessonChooseRes.GetCardSprite(_topicData.Id);
        }
        if (topicIndexTxt != null)
        {
            topicIndexTxt.text = GetMainTitle(_topicData.Title);
        }
        if (topicTitleTxt != null)
        {
            topicTitleTxt.text = _topicData.SubTitle;
        }
    }

    public override void ShowReviewReport()
    {
        base.ShowReviewReport();
        if (_topicData.HadPassed())
        {
            // For a passed topic, the report button gets Activate when listIndex is at or past the
            // end of the course's topics, or when the topic at listIndex is not yet passed.
            if (listIndex >= _topicData.GetBelongCoursesData().Topics.Length)
                reportBtn.GetComponent<Animator>().SetBool("Activate", true);
            else if (!(_topicData.GetBelongCoursesData().Topics[listIndex].HadPassed()))
                reportBtn.GetComponent<Animator>().SetBool("Activate", true);
        }
    }

    protected override void GetCustomEvent(string eventName, object param1, object param2)
    {
        base.GetCustomEvent(eventName, param1, param2);
        if (eventName.Equals("HideItemHighLight"))
        {
            transform.GetComponent<Animator>().SetTrigger("Idle");
        }
    }

    protected override void SetState(ItemState state)
    {
        base.SetState(state);
        // A state missing from _state2Sprite only logs and clears the sprite. A state mapped to
        // null hides the icon.
        if (_state2Sprite.ContainsKey(state))
        {
            if (_state2Sprite[state] == null)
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
            // Experience topics return before any trigger, so an unlocked one keeps its current
            // animation.
            if (_topicType == STEP_TYPE.Experience)
                return;
            transform.GetComponent<Animator>().SetTrigger("UnFinished");
        }
        else if (state == ItemState.Complete)
        {
            transform.GetComponent<Animator>().SetTrigger("Idle");
        }
        else
        {
            transform.GetComponent<Animator>().SetTrigger("Idle");
        }
    }


    protected override void OnClick()
    {
        base.OnClick();
        if (!_handleAble) return;

        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        // Order matters here. A developing topic shows a toast and plays a sound. Experience
        // topics and the item at listIndex 0 broadcast TopicClick straight away. Only the
        // remaining topics go to the login and payment checks.
        if (this.CurTopicState == ItemState.Developing)
        {
            Toast.Show("课程开发中,敬请期待哦");
            BroadcastManager.Broadcast<string, object, object>(EngineEvent.COMMON_CUSTOM_EVENT, "PlaySound", "audio/stepselect", "Step_Developing");
            return;
        }

        if(this._topicType == STEP_TYPE.Experience)
        {
            BroadcastManager.Broadcast<string, object, object>(EngineEvent.COMMON_CUSTOM_EVENT, "TopicClick", listIndex);
            UmengHandle.Instance.Event(UmengEvent.ztfreecourse_topic, _topicData.Id);
            return;
        }

        if (listIndex == 0)
        {
            BroadcastManager.Broadcast<string, object, object>(EngineEvent.COMMON_CUSTOM_EVENT, "TopicClick", listIndex);
            UmengHandle.Instance.Event(UmengEvent.ztcourse_free);
            return;
        }

        UmengHandle.Instance.Event(UmengEvent.ztcourse_topic, _topicData.Id);
        CheckTopicEnter();
    }

    void OnReportClick()
    {
        if (!_handleAble) return;

        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        // The report needs a logged-in user. Without one, DealUserUnlogin is called and no payment
        // request is made.
        if (!ProxyPlayer.Instance.IsLogin)
        {
            DealUserUnlogin();
            return;
        }
        //打开报告页面
        ProxyPlayer.Instance.CheckSectionPayed(_topicData.GetBelongCoursesData().Id, (code, isInExperienceDate) =>
        {
            if (code == GetUserInfoResultCode.AlreadyPayed || (code == GetUserInfoResultCode.NotPayed && isInExperienceDate))
            {
                if (_topicData.HadPassed())
                {
                    BroadcastManager.Broadcast<string, object, object>(EngineEvent.COMMON_CUSTOM_EVENT, "ReviewReportClick", _topicData);
                    // Once the report is opened, Activate is cleared and Initial set, so the
                    // highlight from ShowReviewReport stops.
                    if (reportBtn.GetComponent<Animator>().GetBool("Activate"))
                    {
                        reportBtn.GetComponent<Animator>().SetBool("Activate", false);
                        reportBtn.GetComponent<Animator>().SetBool("Initial", true);
                    }
                }
                else
                {
                    Toast.Show("完成该课程的所有内容才会有报告哦");
                    BroadcastManager.Broadcast<string, object, object>(EngineEvent.COMMON_CUSTOM_EVENT, "PlaySound", "audio/stepselect", "Step_Report");
                }
            }
            else
                PayUIControler.Instance.DealPermissionCheckFail(code, EPAYMENTENTERWAY.BuyLessonChoose_Upgrade, _topicData.GetBelongCoursesData().Id);
        });
    }
    #region topic进入判断逻辑
    private void CheckTopicEnter()
    {
        if (!ProxyPlayer.Instance.IsLogin)
        {
            DealUserUnlogin();
            return;
        }

        ProxyPlayer.Instance.CheckSectionPayed(_topicData.GetBelongCoursesData().Id, (code, isInExperienceDate) =>
        {
            // Access means paid, or unpaid within the experience period. TopicClick is broadcast
            // only if CheckTopicProgress also passes.
            if (code == GetUserInfoResultCode.AlreadyPayed || (code == GetUserInfoResultCode.NotPayed && isInExperienceDate))
            {
                if (CheckTopicProgress())
                    BroadcastManager.Broadcast<string, object, object>(EngineEvent.COMMON_CUSTOM_EVENT, "TopicClick", listIndex);
            }
            else
                PayUIControler.Instance.DealPermissionCheckFail(code, EPAYMENTENTERWAY.BuyLessonChoose_Upgrade, _topicData.GetBelongCoursesData().Id);
        });
    }
    #endregion
}
