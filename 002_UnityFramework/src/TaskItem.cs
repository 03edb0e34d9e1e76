/*
 * Drives one row of a scrolling task list. SetTaskItemData stores a TaskItemData and redraws the
 * description, icon, coin reward and a button state chosen by Status. The go button branches on
 * the task Type to log an analytics event and open the matching screen, while the claim button
 * requests the reward for that Type. Each lesson-opening path checks the network first and shows
 * an upgrade alert when the step is unknown or its topic is still developing. Once a new screen
 * has loaded, the row broadcasts a close request for the task panel. Button listeners are added in
 * Start and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityFramework;

public class TaskItem : UIWarpContentItem
{
    //task图标 有阴影的
    [SerializeField]
    private Image _icon;

    //描述
    [SerializeField]
    private Text _descLabel;

    //金币图标
    [SerializeField]
    private Image _coinIcon;

    //金币数量
    [SerializeField]
    private Text _coinLabel;

    //跳转按钮
    [SerializeField]
    private Button _goBtn;

    //领取按钮
    [SerializeField]
    private Button _finishBtn;

    //已经完成样子的图标
    [SerializeField]
    private Image _haveFinishedIcon;

    //背景图片挂载
    [SerializeField]
    private Image _Image;

    /// <summary>
    /// UpdateView reads these entries at index Type minus one, so element 0 is the sprite for Type
    /// 1 and the array needs a slot for every Type value this row is given.
    /// </summary>
    [Tooltip("任务类型:\n1-完成主题课\n2-完成自然拼读\n3-复习上一次学习内容\n4-低分再练\n5-阅读绘本\n6-单词城堡学习5个单词")]
    //任务精灵
    [SerializeField]
    private Sprite[] _taskSprites;

    /// <summary>
    /// Assigned only through SetTaskItemData; the redraw and both click handlers read it, so it
    /// must be set before a button is pressed.
    /// </summary>
    private TaskItemData _data;

    /// <summary>
    /// Loading indicator shown by OpenWordCastle and completed in GetThemeList; it is kept in a
    /// field because the theme-list reply arrives later through a broadcast.
    /// </summary>
    private ProgressableCommandBase _wordCastleCommand;

    private void Start()
    {
        InitView();
        AddEvents();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }

    private void InitView()
    {
        //适配3：2的屏幕尺寸
        if(UIRoot.UIRootSize.x/ UIRoot.UIRootSize.y < 1.65f)
        {
            // Only narrower screens shrink the text: a 3:2 root gives 1.5, which is below 1.65, so
            // the size becomes 30, while a 16:9 root at about 1.78 keeps the prefab's size.
            _descLabel.fontSize = 30;
        }
    }

    private void UpdateView()
    {
        _descLabel.text = _data.Desc;
        // Type 0, or a Type past the end of the array, throws IndexOutOfRangeException here.
        _icon.sprite = _taskSprites[_data.Type - 1];
        _coinLabel.text = "X "+ _data.Coin;

        // Status shows exactly one of three widgets: 0 the go button, 1 the claim button, and any
        // other value, such as 2 or -1, the finished icon.
        if (_data.Status == 0)
        {
            _goBtn.gameObject.SetActive(true);
            _haveFinishedIcon.gameObject.SetActive(false);
            _finishBtn.gameObject.SetActive(false);
        }
        else if (_data.Status == 1)
        {
            _goBtn.gameObject.SetActive(false);
            _haveFinishedIcon.gameObject.SetActive(false);
            _finishBtn.gameObject.SetActive(true);
        }
        else
        {
            _goBtn.gameObject.SetActive(false);
            _haveFinishedIcon.gameObject.SetActive(true);
            _finishBtn.gameObject.SetActive(false);
        }
    }

    private void AddEvents()
    {
        _goBtn.onClick.AddListener(OnGoBtnClick);
        _finishBtn.onClick.AddListener(OnFinishBtnClick);
    }

    private void RemoveEvents()
    {
        _goBtn.onClick.RemoveListener(OnGoBtnClick);
        _finishBtn.onClick.RemoveListener(OnFinishBtnClick);
    }

    private void OnGoBtnClick()
    {
        int type = _data.Type;
        // Each case logs a task_start event labelled with the task kind before opening its screen;
        // a Type outside 1 to 8 does nothing.
        switch (type)
        {
            case 1:
                UmengHandle.Instance.Event(UmengEvent.task_start, "新课程学习-主题课");
                OpenMainLesson();
                break;
            case 2:
                UmengHandle.Instance.Event(UmengEvent.task_start, "新课程学习-自然拼读");
                OpenSpellLesson();
                break;
            case 3:
                UmengHandle.Instance.Event(UmengEvent.task_start, "复习巩固");
                OpenLastLearning();
                break;
            case 4:
                UmengHandle.Instance.Event(UmengEvent.task_start, "低分再练");
                OpenLowScore();
                break;
            case 5:
                UmengHandle.Instance.Event(UmengEvent.task_start, "拓展任务-绘本");
                OpenPicBook();
                break;
            case 6:
                UmengHandle.Instance.Event(UmengEvent.task_start, "拓展任务-单词");
                OpenWordCastle();
                break;
            case 7:
                UmengHandle.Instance.Event(UmengEvent.task_start, "拓展任务-游戏");
                //学习乐园 游戏
                UIIntent intent_one = new UIIntent(EUITYPE.LearningParadise);
                intent_one.PutExtra("intoGame", true);
                intent_one.LoadDoneCallback = (UIBase baseUI) =>
                {
                    Debug.Log("前往学习乐园");
                    // The close request is sent from the load callback, after the new screen has
                    // loaded, not straight after OpenUI.
                    this.CloseUITask();
                };
                UIManager.Instance.OpenUI(intent_one);

                break;
            case 8:
                UmengHandle.Instance.Event(UmengEvent.task_start, "拓展任务-动画城");
                //学习乐园 动画城
                UIIntent intent_two = new UIIntent(EUITYPE.LearningParadise);
                intent_two.PutExtra("intoLearn", true);
                intent_two.LoadDoneCallback = (UIBase baseUI) =>
                {
                    Debug.Log("前往学习乐园");
                    this.CloseUITask();
                };
                UIManager.Instance.OpenUI(intent_two);

                break;

        }
    }

    private void OnFinishBtnClick()
    {
        // When offline, neither the reward request nor the analytics event is sent.
        if(!CmdNetStageWarring.CheckNetStage()) {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        // Sends the Type as a string, for example Type 3 sends "3"; this handler does not change
        // Status or redraw the row.
        ProxyTask.Instance.GetTaskReward(_data.Type.ToString());
        switch (_data.Type) {
            case 1:
                UmengHandle.Instance.Event(UmengEvent.task_get, "新课程学习-主题课");
                break;
            case 2:
                UmengHandle.Instance.Event(UmengEvent.task_get, "新课程学习-自然拼读");
                break;
            case 3:
                UmengHandle.Instance.Event(UmengEvent.task_get, "复习巩固");
                break;
            case 4:
                UmengHandle.Instance.Event(UmengEvent.task_get, "低分再练");
                break;
            case 5:
                UmengHandle.Instance.Event(UmengEvent.task_get, "拓展任务-绘本");
                break;
            case 6:
                UmengHandle.Instance.Event(UmengEvent.task_get, "拓展任务-单词");
                break;
            case 7:
                UmengHandle.Instance.Event(UmengEvent.task_get, "拓展任务-游戏");
                break;
            case 8:
                UmengHandle.Instance.Event(UmengEvent.task_get, "拓展任务-动画城");
                break;
        }
    }

    public void SetTaskItemData(TaskItemData data)
    {
        _data = data;
        UpdateView();
    }

    public void SetScrollRect(ScrollRect rect)
    {
        // Each of the three objects must carry a FocusItemForScroller component; otherwise
        // GetComponent returns null and this line throws NullReferenceException.
        _goBtn.GetComponent<FocusItemForScroller>().SetBelongScrollRect(rect);
        _finishBtn.GetComponent<FocusItemForScroller>().SetBelongScrollRect(rect);
        _haveFinishedIcon.GetComponent<FocusItemForScroller>().SetBelongScrollRect(rect);
    }

    #region OpenUI
    private void OpenMainLesson()
    {

        if(!CmdNetStageWarring.CheckNetStage()) {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        if (ProxyLesson.Instance.ContainsStepID(_data.StepId))
        {
            // Because of the ?? true, a missing step or a step without a topic counts the same as
            // a developing topic, so all three cases lead to the upgrade alert instead of the
            // lesson.
            if (ProxyLesson.Instance.GetStepById(_data.StepId)?.BelongTopic?.Developing ?? true)
            {
                GoUpdate();
            } else
            {
                UIIntent intent = new UIIntent(EUITYPE.TopicLessonChoose);
                Debug.Log($"courseId = {_data.CourseId} | topicId = {_data.Topic} | stepId = {_data.StepId}");
                intent.PutExtra("type", ECOURSES_TYPE.Main);
                intent.PutExtra("courseId", _data.CourseId);
                intent.PutExtra("topicId", _data.Topic);
                intent.PutExtra("stepId", _data.StepId);
                intent.PutExtra("showGuide", true);
                intent.LoadDoneCallback = (UIBase uibase) =>
                {
                    this.CloseUITask();
                };
                UIManager.Instance.OpenUI(intent);
            }
            
        }
        else
        {
            GoUpdate();
        }

    }

    private void OpenSpellLesson()
    {

        if(!CmdNetStageWarring.CheckNetStage()) {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        if (ProxyLesson.Instance.ContainsStepID(_data.StepId))
        {
            if (ProxyLesson.Instance.GetStepById(_data.StepId)?.BelongTopic?.Developing ?? true)
            {
                GoUpdate();
            } else
            {
                // Same checks as OpenMainLesson, but this opens the spelling chooser with
                // ECOURSES_TYPE.Spell.
                UIIntent intent = new UIIntent(EUITYPE.SpellLessonChoose);
                intent.PutExtra("type", ECOURSES_TYPE.Spell);
                intent.PutExtra("courseId", _data.CourseId);
                intent.PutExtra("topicId", _data.Topic);
                intent.PutExtra("stepId", _data.StepId);
                intent.PutExtra("showGuide", true);
                intent.LoadDoneCallback = (UIBase uibase) =>
                {
                    this.CloseUITask();
                };
                UIManager.Instance.OpenUI(intent);
            }
        }
        else
        {
            GoUpdate();
        }
    }

    /// <summary>
    /// 复习上一次学习内容
    /// </summary>
    private void OpenLastLearning()
    {

        if(!CmdNetStageWarring.CheckNetStage()) {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        UIIntent intent = null;
        if (ProxyLesson.Instance.ContainsStepID(_data.StepId))
        {
            if (ProxyLesson.Instance.GetStepById(_data.StepId)?.BelongTopic?.Developing ?? true)
            {
                GoUpdate();
            } else
            {
                // The course id alone picks the chooser: any id containing a capital A, such as
                // "A1", opens the topic lesson chooser and every other id opens the spelling
                // chooser; a null CourseId throws here.
                if (_data.CourseId.Contains("A"))
                {
                    intent = new UIIntent(EUITYPE.TopicLessonChoose);
                    intent.PutExtra("type", ECOURSES_TYPE.Main);
                }
                else
                {
                    intent = new UIIntent(EUITYPE.SpellLessonChoose);
                    intent.PutExtra("type", ECOURSES_TYPE.Spell);
                }
                intent.PutExtra("courseId", _data.CourseId);
                intent.PutExtra("topicId", _data.Topic);
                intent.PutExtra("stepId", _data.StepId);
                intent.PutExtra("showGuide", true);
                intent.LoadDoneCallback = (UIBase uibase) =>
                {
                    this.CloseUITask();
                };
                UIManager.Instance.OpenUI(intent);
            }
        }
        else
        {
            GoUpdate();
        }

    }

    /// <summary>
    /// Same routing as OpenLastLearning, including the course id test; only the analytics label in
    /// OnGoBtnClick differs.
    /// </summary>
    private void OpenLowScore()
    {

        if(!CmdNetStageWarring.CheckNetStage()) {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        UIIntent intent = null;
        if (ProxyLesson.Instance.ContainsStepID(_data.StepId))
        {
            if (ProxyLesson.Instance.GetStepById(_data.StepId)?.BelongTopic?.Developing ?? true)
            {
                GoUpdate();
            }
            else
            {
                if (_data.CourseId.Contains("A"))
                {
                    intent = new UIIntent(EUITYPE.TopicLessonChoose);
                    intent.PutExtra("type", ECOURSES_TYPE.Main);
                }
                else
                {
                    intent = new UIIntent(EUITYPE.SpellLessonChoose);
                    intent.PutExtra("type", ECOURSES_TYPE.Spell);
                }
                intent.PutExtra("courseId", _data.CourseId);
                intent.PutExtra("topicId", _data.Topic);
                intent.PutExtra("stepId", _data.StepId);
                intent.PutExtra("showGuide", true);

                intent.LoadDoneCallback = (UIBase uibase) =>
                {
                    this.CloseUITask();
                };
                UIManager.Instance.OpenUI(intent);
            }
        }
        else
        {
            GoUpdate();
        }
    }

    private void OpenWordCastle()
    {

        if(!CmdNetStageWarring.CheckNetStage()) {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        _wordCastleCommand = LoadingManager.Instance.Show(LoadingType.SIMPLE);
        // The listener is registered before the request goes out, so the reply on broadcast 1300
        // can reach this row.
        BroadcastManager.AddListener<bool>(1300, GetThemeList);
        ProxyWordCastle.Instance.GetThemeList();
    }

    private void GetThemeList(bool isSuccess)
    {
        // Unsubscribes first, so only one reply is handled for each OpenWordCastle call.
        BroadcastManager.RemoveListener<bool>(1300, GetThemeList);
        if (isSuccess)
        {
            UIManager.Instance.OpenUI(EUITYPE.WordCastle, (ui)=>
            {
                // On success the indicator stays up until the WordCastle screen has loaded, and
                // then the task panel is asked to close; on failure it is completed with no
                // message.
                if(_wordCastleCommand != null)
                {
                    _wordCastleCommand.Complete();
                    _wordCastleCommand = null;
                }
                this.CloseUITask();
            });
        }
        else
        {
            if (_wordCastleCommand != null)
            {
                _wordCastleCommand.Complete();
                _wordCastleCommand = null;
            }
        }
    }

    private void OpenPicBook()
    {
        if(!CmdNetStageWarring.CheckNetStage()) {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        // Held in a local that both callbacks capture. It is completed after the picture book
        // screen loads, or straight after the timeout toast when preloading fails.
        ProgressableCommandBase progressHandle = LoadingManager.Instance.Show(LoadingType.SIMPLE);
        ProxyPictureBook.Instance.PreLoad((result) =>
        {
            if(result)
            {
                UIManager.Instance.OpenUI(EUITYPE.PictureBookChoose, (uibase) =>
                {
                    this.CloseUITask();
                    progressHandle.Complete();
                });
            }
            else
            {
                Toast.Show("请求超时");
                progressHandle.Complete();
            }
        });
    }

    private void GoUpdate()
    {
        // The alert has a single button, whose action opens the version-update URL from
        // ProxyNetData in a device web view.
        AlertBtnInfo btnInfo = new AlertBtnInfo("去升级", () =>
        {
            string floder = ProxyNetData.Instance.verUpInfo.URL;
            DeviceEventHandle.Instance.CallFunction("ShowWebView", floder,"新版本更新", 0);
        }, true);
        List<AlertBtnInfo> btns = new List<AlertBtnInfo>();
        btns.Add(btnInfo);

        Alert.Show("快把应用升级到最新版\n解锁更多有趣任务吧！", null, btns);
    }

    private void CloseUITask()
    {
        // Only broadcasts message id 1308 with the Close_UITask key; nothing is closed here
        // directly.
        BroadcastManager.Broadcast<string, object, object>(1308, "Close_UITask", null, null);
    }
    #endregion
}
