/*
 * Base card for one topic in the lesson chooser; StateSprite pairs from the inspector fill its
 * state-to-sprite table. Awake calls the virtual Init, which hooks the into button and the
 * UI_HANDLEABLE and game view broadcasts; SetTopicData then stores the data and computes the
 * state. Experience topics become Complete or Unlock from their own pass status. Other topics go
 * through SetStatePayed when the user is logged in and either owns the course locally or is in the
 * experience period, and through SetStateUnlogin otherwise. Helpers here check lock order, daily
 * play limits, login and local purchase for subclasses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using UnityFramework;


/// <summary>
/// Inspector pair linking one ItemState to the sprite shown for it.
/// </summary>
[Serializable]
public class StateSprite
{
    public ItemState state;
    public Sprite sprite;
}


public class TopicItem : MonoBehaviour
{

    #region refenernce

    public Button intoBtn;

    /// <summary>
    /// Position of the card in the list; SetStateUnlogin and subclasses treat positions 0 and 1
    /// specially.
    /// </summary>
    public int listIndex;

    [SerializeField]
    public StateSprite[] stateSprites;

    protected TopicData _topicData;

    /// <summary>
    /// 课程的类型
    /// </summary>
    protected STEP_TYPE _topicType;

    protected RectTransform _itemRect;
    /// <summary>
    /// Built in Init from stateSprites; lookups in subclasses need Init to have run first.
    /// </summary>
    protected Dictionary<ItemState, Sprite> _state2Sprite;

    protected LessonChooseRes _lessonChooseRes;

    public RectTransform itemRect
    {
        get => _itemRect;
        set => _itemRect = value;
    }

    /// <summary>
    /// False until a subclass or a UI_HANDLEABLE broadcast turns it on, so clicks are ignored by
    /// default.
    /// </summary>
    protected bool _handleAble = false;

    protected ItemState CurTopicState;

    #endregion

    #region Mono

    /// <summary>
    /// Init is virtual, so a subclass override runs here, before any SetTopicData call.
    /// </summary>
    protected virtual void Awake()
    {
        Init();
    }

    protected virtual void Init()
    {
        _itemRect = GetComponent<RectTransform>();

        intoBtn.onClick.AddListener(OnClick);
        _state2Sprite = new Dictionary<ItemState, Sprite>();
        for (int i = 0; i < stateSprites.Length; i++)
        {
            // When stateSprites lists the same state twice, the first entry wins and later ones
            // are skipped.
            if (!_state2Sprite.ContainsKey(stateSprites[i].state))
            {
                _state2Sprite.Add(stateSprites[i].state, stateSprites[i].sprite);
            }
        }
        BroadcastManager.AddListener<bool>(Constants.UI_HANDLEABLE, SetHandleAble);
        BroadcastManager.AddListener<string, object, object>(EGameEvent.eGameEvent_Game_View, GetCustomEvent);
    }
    /// <summary>
    /// 销毁通用组件
    /// </summary>
    private void OnDestroy()
    {
        // Removes exactly the listeners added in Init.
        BroadcastManager.RemoveListener<bool>(Constants.UI_HANDLEABLE, SetHandleAble);
        BroadcastManager.RemoveListener<string, object, object>(EGameEvent.eGameEvent_Game_View, GetCustomEvent);
        _state2Sprite = null;

        intoBtn.onClick.RemoveListener(OnClick);
        _itemRect = null;
    }

    /// <summary>
    /// 使用的是同一个prefab
    /// </summary>
    /// <param name="lessonChooseRes"></param>
    /// <param name="data"></param>
    public virtual void SetTopicData(LessonChooseRes lessonChooseRes, TopicData data)
    {
        _topicData = data;
        _lessonChooseRes = lessonChooseRes;

        // The step type is cached because UpdateState and subclass click handling branch on it.
        _topicType = _topicData.StepType;

        // Runs the state logic at once, so the topic data must be fully loaded before this call.
        UpdateState();
    }

    /// <summary>
    /// 用于新手引导自定义当前Item状态
    /// </summary>
    public virtual void ShowReviewReport()
    { }

    /// <summary>
    /// 更新Item状态
    /// </summary>
    private void UpdateState() {
        //如果是体验课程  比较简单
        if (_topicType == STEP_TYPE.Experience)
        {
            // Experience topics are never locked: they are Complete once passed and Unlock
            // otherwise.
            if(_topicData.HadPassed())
            {
                SetState(ItemState.Complete);
            }
            else
            {
                SetState(ItemState.Unlock);
            }
        }
        else
        {
            // A logged-out user, or one without a local purchase and outside the experience
            // period, falls through to SetStateUnlogin.
            if (ProxyPlayer.Instance.IsLogin)
            {
                if (CheckIfBuyedLocal()||ProxyPlayer.Instance.IsInExperienceDate())
                {
                    SetStatePayed();
                    return;
                }
            }
            SetStateUnlogin();

        }
    }

    /// <summary>
    /// 设置状态  并更换图片
    /// </summary>
    /// <param name="state"></param>
    protected virtual void  SetState(ItemState state){
        // Subclasses override this to change visuals but must call it so that CurTopicState stays
        // current for CheckTopicProgress.
        CurTopicState = state;
    }

    /// <summary>
    /// 可点击性
    /// </summary>
    /// <param name="handleAble"></param>
    protected void SetHandleAble(bool handleAble)
    {
        _handleAble = handleAble;
    }

    #endregion

    #region Event

    protected virtual void OnClick(){

    }

    protected virtual void GetCustomEvent(string eventName, object param1, object param2)
    {
        
    }

    #endregion

    #region Check&Deal
    /// <summary>
    /// 登录提示弹窗
    /// </summary>
    protected void DealUserUnlogin()
    {
        // The PlayerPrefs flag persists, so the login alert appears only once; every later call
        // goes to the payment failure handler as NotPayed.
        if (PlayerPrefs.HasKey("LessonChoose_Unlogin"))
        {
            PayUIControler.Instance.DealPermissionCheckFail(GetUserInfoResultCode.NotPayed, EPAYMENTENTERWAY.BuyLessonChoose_Upgrade, _topicData.GetBelongCoursesData().Id);
            return;
        }

        PlayerPrefs.SetInt("LessonChoose_Unlogin", 1);
        AlertBtnInfo ok = new AlertBtnInfo("登录", () =>
        {
            GotoLogin();
        }, true);
        Alert.Show("登录提示", "为了学习进度保存和多设备共享\n请先登录哦", new List<AlertBtnInfo>() { Alert.CANCEL, ok }, null, TextAnchor.UpperCenter, null, true);
    }
    private void GotoLogin()
    {
        // The login page opens only when the network check passes.
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        LoginManager.Instance.OpenLoginPage();

        UmengHandle.Instance.Event(UmengEvent.Login_open, "登录提示弹窗_课程页");
    }

    /// <summary>
    /// 是否已经购买
    /// </summary>
    /// <returns></returns>
    protected bool CheckIfBuyedLocal()
    {
        bool ret = false;
        // Main courses and other courses are checked against different product codes in the local
        // account's PayProduct.
        if (_topicData.GetBelongCoursesData().CoursesType == ECOURSES_TYPE.Main)
        {
            ret = ProxyPlayer.Instance.UserAccountInfo.GameInfo.PayProduct.Contains("A");

        }
        else
        {
            ret = ProxyPlayer.Instance.UserAccountInfo.GameInfo.PayProduct.Contains("B");
        }

        Debug.Log(string.Format("本地验证购买状态={0}", ret));
        return ret;
    }

    /// <summary>
    /// 检测课程是否可以进入
    /// </summary>
    /// <returns></returns>
    protected bool CheckTopicProgress()
    {
        // Returns false at the first failing check, after showing its message; the lock is checked
        // before the daily play limit.
        if (CurTopicState == ItemState.Lock)
        {
            Toast.Show("学完前面的课程才可以进入哦");
            BroadcastManager.Broadcast(EGameEvent.eGameEvent_Game_View, "PlaySound", "audio/stepselect", "Step_LearnIntoTip");
            return false;
        }

        if (!GameRest.Instance.PlayTimesPermissions())
        {
            Alert.Show("你已经完成今天的学习了\n明天再来吧", "", new List<AlertBtnInfo>() { new AlertBtnInfo("知道了", () =>
            {

            }, true) }, null, TextAnchor.UpperCenter, null, true);
            BroadcastManager.Broadcast(EGameEvent.eGameEvent_Game_View, "PlaySound", "audio/parent", "Parent_StudyOver");
            return false;
        }
        return true;
    }

    #endregion

    #region getter&setter
    /// <summary>
    /// 课程是否已通过
    /// </summary>
    /// <returns></returns>
    protected bool HadPassed()
    {
        // Topics after the topic holding the course's current step count as not passed, whatever
        // their own record says.
        TopicData curTopicData = _topicData.GetBelongCoursesData().GetCurrentStep().BelongTopic;
        if (_topicData.Index > curTopicData.Index)
        {
            return false;
        }
        return _topicData.HadPassed();

    }

    /// <summary>
    /// 课程是否解锁
    /// </summary>
    /// <returns></returns>
    protected bool IsUnlock()
    {
        // Walks the topics in order. Any locked topic before this one makes the result false,
        // reaching this one returns its own Unlock(), and not finding it returns false.
        TopicData[] topicDatas = _topicData.GetBelongCoursesData().Topics;

        foreach (var topic in topicDatas)
        {
            if (topic == _topicData)
            {
                Debug.Log(string.Format("该课程{0}解锁={1}", topic.Id, topic.Unlock()));
                return topic.Unlock();
            }

            if(!topic.Unlock())
            {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// 课程是否是当前课程 用于判断 该课程是否是当前课程
    /// </summary>
    /// <returns></returns>
    protected bool IsCurrent()
    {
        // Free topics never count as current, and no topic does when the course has no current
        // topic.
        if (_topicData.IsFree())
        {
            return false;
        }
        if(_topicData.GetBelongCoursesData().GetCurrentTopic() == null)
        {
            return false;
        }

        return _topicData.GetBelongCoursesData().GetCurrentTopic().Id.Equals(_topicData.Id);
    }

    /// <summary>
    /// 是否有一个课程体验完成
    /// </summary>
    /// <returns></returns>
    protected bool IsAnyTopicFreeComplete()
    {
        string coursesId = "C1";
        // Picks the course id by course type, then reports whether any topic in that course has
        // been passed.
        if (_topicData.GetBelongCoursesData().CoursesType == ECOURSES_TYPE.Main)
        {
            coursesId = "C1";
        }
        else
        {
            coursesId = "C2";
        }

        var topics = ProxyLesson.Instance.GetCoursesById(coursesId).Topics;
        foreach (var eachTopic in topics)
        {
            if(eachTopic.HadPassed())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 格式化Title 匹配课程Title前一部分(截至</color>)
    /// </summary>
    /// <param name="wholeTitle"></param>
    /// <returns></returns>
    protected string GetMainTitle(string wholeTitle)
    {
        string mainTitle = string.Empty;
        // The tag search ignores case. For "<color=red>U1</color>rest", endIndex is 13 and the
        // substring takes 13 + 8 = 21 characters, giving "<color=red>U1</color>".
        int endIndex = wholeTitle.IndexOf("</color>",StringComparison.OrdinalIgnoreCase);
        int endKeywordlen = "</color>".Length;
        // A missing tag (-1) and a tag at the very start (0) both leave the result empty.
        if (endIndex > 0)
        {
            mainTitle = wholeTitle.Substring(0, endIndex+endKeywordlen);
        }

        return mainTitle;

    }
    #endregion


    private void SetStateUnlogin()
    {
        // For a logged-out or unpaid user, the item at listIndex 1 unlocks once any topic of the
        // matching course has been passed; every other position is Developing or Lock.
        if (listIndex == 1)
        {
            if (IsAnyTopicFreeComplete())
            {
                SetState(ItemState.Unlock);
            }
            else
            {
                SetState(ItemState.Lock);
            }
        }
        else
        {
            if (_topicData.Developing)
            {
                SetState(ItemState.Developing);
            }
            else
            {
                SetState(ItemState.Lock);
            }
        }
    }

    private void SetStatePayed()
    {
        Debug.Log(_topicData.Id + "已购买");
        // Developing takes priority over any lock state.
        if (_topicData.Developing)
        {
            SetState(ItemState.Developing);
        }
        else
        {
            // Unlocked topics are Complete unless current, and locked topics are Lock unless
            // current; a current topic is always Unlock, so it is never shown locked.
            if (IsUnlock())
            {
                if (IsCurrent())
                {
                    SetState(ItemState.Unlock);
                }
                else
                {
                    SetState(ItemState.Complete);
                }
            }
            else
            {
                if (IsCurrent())
                {
                    SetState(ItemState.Unlock);
                }
                else
                {
                    SetState(ItemState.Lock);
                }
            }
        }
    }
}
