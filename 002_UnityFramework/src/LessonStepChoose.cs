/*
 * A Unity screen that shows the steps of one topic (unit) of a course as a horizontally scrolling
 * list and lets the user move to neighbouring topics, open the learning report, claim the gift
 * box, or start a step. GetIntentHandle reads the intent extras, runs Init once (style table,
 * broadcast listeners, button handlers), then SetViewStyle rebuilds the pooled StepItem list for
 * _curTopicListIndex, and ScrollToCurrent or ScrollToStep positions the scroll view. StepItem
 * instances receive this screen through SetStep and can call its public queries for titles,
 * sprites, colours and unlock order. Input is gated by _handelAble, which this screen's own
 * BHandlePressAble listener updates, so most handlers broadcast false before async work and true
 * once it finishes or fails. SetViewStyle must not run before Init, because Init creates the lists
 * and dictionaries it clears and fills.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// Step selection page for one topic; the topic being shown is always
/// _topicDatas[_curTopicListIndex], and every style lookup goes through _topicItemTypeArray at that
/// index.
/// </summary>
public class LessonStepChoose : UIBase
{
    /// <summary>
    /// Chosen in GetIntentHandle from the incoming topic's StepType: the value 0 maps to Normal and
    /// any other value maps to Free. Free topics skip the login/payment check for reports and
    /// next-topic navigation, and keep their gift state in a local record.
    /// </summary>
    public enum CourseAttribute
    {
        Normal=0,       //普通课程
        Free = 1,       //免费体验课
    }

    [Header("步骤块")]
    public GameObject stepItemPfb;
    [Header("滚动块")]
    public GameObject scrollContent;
    [Header("返回按钮")]
    public Button returnBtn;
    [Header("标题图片")]
    public Image topicTitleImg;
    [Header("标题")]
    public Text topicTitleTxt;
    [Header("背景图片")]
    public Image bgImg;
    [Header("返回按钮对象")]
    public GameObject backBtnObj;
    [Header("进入按钮对象")]
    public GameObject nextBtnObj;
    [Header("报告对象")]
    public GameObject reportObj;
    [Header("礼物对象")]
    public GameObject giftBoxObj;

    //本单元资源列表
    public StepTypeRes[] topicStepRess;//环节资源
    /// <summary>
    /// Title and icon per word-card group type, used by the WordCardType overloads for merged group
    /// steps.
    /// </summary>
    public StepGroupTypeRes[] stepGroupTypeRess;//分组字母卡组类型资源
    /// <summary>
    /// Indexed by style number from _topicItemTypeArray; Free topics use the topic index itself as
    /// the style, so this array needs at least as many entries as there are topics.
    /// </summary>
    public UIElementRes[] uiElementReses;//UI元素列表
    /// <summary>
    /// Hint gesture that ScrollToStep reparents onto the target step item; it is hidden again on
    /// the next step click or after the delay.
    /// </summary>
    public GameObject guideGesture;
    //当前课程列表（用于区分主课程和专题的列表）
    private ECOURSES_TYPE _curEcoursesType;
    //本课程的属性
    private CourseAttribute _parentTopicType = CourseAttribute.Normal;
    //步骤组件列表
    private List<StepItem> _stepItemList;
    //当前课程列表
    private CoursesData _coursesData;
    //当前UI元素
    private UIElementRes _curUIElement;
    //当前课程的单元列表
    private TopicData[] _topicDatas;
    //当前单元
    private int _curTopicListIndex;
    //每个课程的单元列表的显示样式(Item的类型)
    private int[] _topicItemTypeArray;

    //普通学习对应的分类计数器
    Dictionary<WordCardType, List<TopicStepData>> _wordType2StepList;
    /// <summary>
    /// Holds the merged SayWithMe steps of the current topic under a single key; it is cleared and
    /// rebuilt on every SetViewStyle call.
    /// </summary>
    Dictionary<ETOPICSTEP_TYPE, List<TopicStepData>> _stepType2StepList;
    //标题区背景的原始尺寸
    private float titleBgOriginalSizeX;
    //趣味动画的个数
    int _funAnimationCount;
    /// <summary>
    /// Number of FunAnimation icons handed out so far; it is reset in SetViewStyle, advanced by
    /// GetTypeRess, and read by GetStepTitle to choose between StoryA and StoryB.
    /// </summary>
    int _getFunAnimationTime;
    /// <summary>
    /// Cached result of HadPassed for the shown topic, refreshed by SetViewStyle and read by the
    /// gift box click.
    /// </summary>
    private bool _allStepPassed;
    private Button _backBtn;
    private Button _nextBtn;
    /// <summary>
    /// Width of the GameController's RectTransform, used as the viewport width when converting an
    /// item's x position into a normalized scroll value.
    /// </summary>
    private float _screenWidth;
    /// <summary>
    /// Makes Init idempotent so listeners and button handlers are registered only once even if
    /// GetIntentHandle runs again.
    /// </summary>
    private bool _isInited;
    
    /// <summary>
    /// Entry point when the screen is opened. The order matters: extras fill the type, topic list,
    /// index and flags first, Init needs them to build the style table, SetViewStyle needs Init's
    /// containers, and scrolling needs the items laid out by the forced rebuild.
    /// </summary>
    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);

        if (intent.ExistExtra("type"))
        {
            // The "type" extra is parsed by name with Enum.Parse, so its string must exactly match
            // an ECOURSES_TYPE member.
            _curEcoursesType = (ECOURSES_TYPE)System.Enum.Parse(typeof(ECOURSES_TYPE), intent.GetExtra("type").ToString());
        }
        if (intent.ExistExtra("topicData"))
        {
            TopicData curTopicData = intent.GetExtra("topicData") as TopicData;
            // The topic list comes from the course the passed topic belongs to; without a
            // "topicData" extra _topicDatas stays null and Init fails.
            _topicDatas = curTopicData.GetBelongCoursesData().Topics;
            //获取当前单元的索引
            for (int i = 0; i < _topicDatas.Length; i++)
            {
                // If no Id matches, _curTopicListIndex keeps its previous value (0 on first open).
                if (curTopicData.Id.Equals(_topicDatas[i].Id))
                {
                    _curTopicListIndex = i;
                    break;
                }
            }

            if(curTopicData.StepType == 0)
            {
                _parentTopicType = CourseAttribute.Normal;
            }
            else
            {
                _parentTopicType = CourseAttribute.Free;
            }
        }
        if (intent.ExistExtra("showReport"))
        {
            _showReport = intent.GetExtra<bool>("showReport");
        }
        if (intent.ExistExtra("showGuide"))
        {
            _showGuide = intent.GetExtra<bool>("showGuide");
        }

        // The style is read for the current index right after Init has filled _topicItemTypeArray.
        Init();
        //设置显示风格
        SetViewStyle(_topicItemTypeArray[_curTopicListIndex]);
        //进入单元选择之间播放背景音乐
        PlayBGM();
        //强制刷新内容
        LayoutRebuilder.ForceRebuildLayoutImmediate(scrollContent.GetComponent<RectTransform>());

        if (intent.ExistExtra("stepId"))
        {
            string stepId = intent.GetExtra("stepId").ToString();
            Debug.Log(stepId);
            //滚动到指定step
            ScrollToStep(stepId);
            //记录临时章节记录
            if (_topicDatas[_curTopicListIndex].HadPassed())
            {
                LocalLearningRecord.Instance.SetTopicRecord(_topicDatas[_curTopicListIndex].Id, stepId);
            }
        }
        else
        {
            //滚动到当前步骤
            ScrollToCurrent();
        }

        // Free topics may show the experience dialog; the early return skips the rest of the
        // handler when that dialog is shown.
        if (_parentTopicType == CourseAttribute.Free)
        {
            if(intent.ExistExtra("showPayDialog") && intent.GetExtra<bool>("showPayDialog") == true)
            {
                switch (_curEcoursesType)
                {
                    case ECOURSES_TYPE.Main:
                        {
                            // Main courses require the All or ClassA permission; any other
                            // permission shows the experience ad instead.
                            if (ProxyPlayer.Instance.ProductPermission != UserProductPermissionType.All &&
                                ProxyPlayer.Instance.ProductPermission != UserProductPermissionType.ClassA)
                            {
                                ADVSystem.ShowExperienceAdv();
                                return;
                            }
                            break;
                        }
                    case ECOURSES_TYPE.Spell:
                        {
                            // Spell courses require the All or ClassB permission.
                            if (ProxyPlayer.Instance.ProductPermission != UserProductPermissionType.All &&
                               ProxyPlayer.Instance.ProductPermission != UserProductPermissionType.ClassB)
                            {
                                ADVSystem.ShowExperienceAdv();
                                return;
                            }
                            break;
                        }
                }
            }
        }
        else
        {
            //检查称号升级事件
            if (ProxyPlayer.Instance.UserAccountInfo.GameInfo.TitleUpgradeInfos.Count > 0)
            {
                UIIntent ui = new UIIntent(EUITYPE.TitleUpgrade);
                ui.LoadDoneCallback = (UIBase uibase) => { };
                ui.PutExtra("callback", new Callback<bool, int>(OnTitleUpgradeCallback));
                UIManager.Instance.OpenUI(ui);
            }
        }
    }

    public override void OnResume()
    {
        // Coming back from another screen re-enables input directly, without broadcasting.
        _handelAble = true;
    }

    public override void OnStop()
    {
        base.OnStop();
        // Stops the last sound started through PlaySound so it does not keep playing behind
        // another screen.
        StopCurSound();
    }

    public override void OnPause()
    {
        base.OnPause();
        StopCurSound();
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    private void Init()
    {
        if (_isInited)
        {
            return;
        }

        // Any course type other than Main or Spell leaves _coursesData unset, and OnReturnClick
        // reads it for Free topics.
        if (_curEcoursesType == ECOURSES_TYPE.Main)
        {
            _coursesData = ProxyLesson.Instance.GetCoursesById("A");
        }
        else if(_curEcoursesType == ECOURSES_TYPE.Spell)
        {
            _coursesData = ProxyLesson.Instance.GetCoursesById("B");
        }

        _stepItemList = new List<StepItem>();

        // Free topics get one style per topic index, e.g. 3 topics give [0,1,2].
        if (_parentTopicType == CourseAttribute.Free)
        {
            _topicItemTypeArray = new int[_topicDatas.Length];
            for (int i = 0; i < _topicItemTypeArray.Length; i++)
            {
                _topicItemTypeArray[i] = i;
            }
        }
        else if (_parentTopicType == CourseAttribute.Normal)
        {
            _topicItemTypeArray = new int[_topicDatas.Length];
            int typeIndex = 0;

            // Main courses keep one style across a run of adventure/experience topics and advance
            // it (wrapping at 5) at each review topic, which always uses style 5. Example: [Adv,
            // Adv, Review, Adv] gives [0,0,5,1]. Topics of any other StepType keep the default 0.
            if (_curEcoursesType == ECOURSES_TYPE.Main)
            {
                for (int i = 0; i < _topicItemTypeArray.Length; i++)
                {
                    if (_topicDatas[i].StepType == STEP_TYPE.Adventure || _topicDatas[i].StepType == STEP_TYPE.Experience)
                    {
                        _topicItemTypeArray[i] = typeIndex;
                    }
                    else if(_topicDatas[i].StepType == STEP_TYPE.Review)
                    {
                        typeIndex = (typeIndex + 1) % 5;
                        _topicItemTypeArray[i] = 5;
                    }
                }
            }
            else if (_curEcoursesType == ECOURSES_TYPE.Spell)
            {
                // Spell courses advance the style after every adventure/experience topic, wrapping
                // from 4 back to 0, while review topics use style 5. Example: [Adv, Adv, Review,
                // Adv] gives [0,1,5,2].
                for (int i = 0; i < _topicItemTypeArray.Length; i++)
                {
                    if (_topicDatas[i].StepType == STEP_TYPE.Adventure || _topicDatas[i].StepType == STEP_TYPE.Experience)
                    {
                        _topicItemTypeArray[i] = typeIndex;
                        typeIndex = (typeIndex + 1) % 5;
                    }
                    else if (_topicDatas[i].StepType == STEP_TYPE.Review)
                    {
                        _topicItemTypeArray[i] = 5;
                    }
                }
            }
        }
        
        // These listeners are removed in OnDestroy with the same delegates; BHandlePressAble
        // drives _handelAble, and the login and archive events refresh the list.
        BroadcastManager.AddListener<bool>((ushort)Defines.BHandlePressAble, SetHandleable);
        BroadcastManager.AddListener<string, object, object>((ushort)Defines.BCustomEvent, GetCustomEvent);
        BroadcastManager.AddListener<bool>((ushort)Defines.BLoginDoneCallback, OnLoginDoneCallback);
        BroadcastManager.AddListener<bool>((ushort)Defines.BUpdateArchive, OnUpdateArchive);

        // The title background's design width, kept as the minimum width when SetViewStyle
        // stretches it to fit a long title.
        titleBgOriginalSizeX = topicTitleImg.GetComponent<RectTransform>().sizeDelta.x;
        _wordType2StepList = new Dictionary<WordCardType, List<TopicStepData>>();
        _stepType2StepList = new Dictionary<ETOPICSTEP_TYPE, List<TopicStepData>>();

        _backBtn = backBtnObj.GetComponentInChildren<Button>();
        _backBtn.onClick.AddListener(OnBackClick);
        _nextBtn = nextBtnObj.GetComponentInChildren<Button>();
        _nextBtn.onClick.AddListener(OnNextClick);
        returnBtn.onClick.AddListener(OnReturnClick);
        reportObj.GetComponentInChildren<Button>().onClick.AddListener(OnReportClick);
        giftBoxObj.GetComponentInChildren<Button>().onClick.AddListener(OnGiftBoxClick);
        this._screenWidth = GameController.Instance.transform.GetComponent<RectTransform>().sizeDelta.x;

        // Set only after every registration, so the guard at the top skips all of it on later
        // calls.
        _isInited = true;
        Debug.Log("课程环节选择页初始化完成");
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Listener removal must match Init's registrations; the learning record prefs are saved
        // here so records set during the visit persist.
        StopAllCoroutines();
        BroadcastManager.RemoveListener<bool>((ushort)Defines.BHandlePressAble, SetHandleable);
        BroadcastManager.RemoveListener<string, object, object>((ushort)Defines.BCustomEvent, GetCustomEvent);
        BroadcastManager.RemoveListener<bool>((ushort)Defines.BLoginDoneCallback, OnLoginDoneCallback);
        BroadcastManager.RemoveListener<bool>((ushort)Defines.BUpdateArchive, OnUpdateArchive);
        LocalLearningRecord.Instance.SaveLearnRecordPrefs();
    }

    /// <summary>
    /// 刷新下列表
    /// </summary>
    private void RefreshList()
    {
        // Rebuilds the current topic with its own style, e.g. after the archive update changes
        // pass or bonus state.
        SetViewStyle(_topicItemTypeArray[_curTopicListIndex]);
    }

    /// <summary>
    /// 开始播放背景音乐
    /// </summary>
    void PlayBGM()
    {
        // Runs when the bundle load finishes; a null item is ignored, and only LOAD_DONE stores
        // the clip in ProxyPlayer.curBGM and plays it.
        Callback<AssetItem> callback = delegate (AssetItem assetItem)
        {
            if (assetItem == null) return;
            if (assetItem.AssetStage == EASSETSTAGE.LOAD_DONE)
            {
                ProxyPlayer.Instance.curBGM = assetItem.AssetObjectDic["BGM_Level1"] as AudioClip;
                AudioManager.Instance.PlayMusic(ProxyPlayer.Instance.curBGM);
                AudioManager.Instance.PlayMusic();
            }
            else
            {
                Debug.LogError("背景音乐加载失败 " + assetItem.AssetBundleName);
            }
        };
        // SetHotUpdate and SetFinishCallBack return the item, so the chain builds the request
        // before Load starts it.
        AssetItem item = new AssetItem("audio/bgm", "BGM_Level1").SetHotUpdate(true).SetFinishCallBack(callback);
        ResourcesManager.Instance.Load(item);
    }

    /// <summary>
    /// 根据类型风格显示样式
    /// </summary>
    /// <param name="typeIndex"></param>
    private void SetViewStyle(int typeIndex)
    {
        // Counts FunAnimation steps first, because GetStepTitle and GetTypeRess switch to numbered
        // titles and icons only when there is more than one.
        _funAnimationCount = 0;
        foreach (var step in _topicDatas[_curTopicListIndex].StepDatas)
        {
            if(step.Type == ETOPICSTEP_TYPE.FunAnimation)
            {
                _funAnimationCount++;
            }
        }
        _getFunAnimationTime = 0;

        // Picks the UI element set for the style; typeIndex must be a valid index into
        // uiElementReses.
        _curUIElement = uiElementReses[typeIndex];
        //下一个按钮
        if (_curTopicListIndex >= _topicDatas.Length - 1)
        {
            //最后一个则隐藏
            nextBtnObj.SetActive(false);
        }
        else
        {
            nextBtnObj.SetActive(true);
            _nextBtn.GetComponent<Image>().sprite = _curUIElement.nextSprite;
            _nextBtn.GetComponent<Image>().SetNativeSize();
        }
        //返回按钮
        if (_curTopicListIndex == 0)
        {
            backBtnObj.SetActive(false);
        }
        else
        {
            backBtnObj.SetActive(true);
            _backBtn.GetComponent<Image>().sprite = _curUIElement.backSprite;
            _backBtn.GetComponent<Image>().SetNativeSize();
        }
        //报告图标
        var iconSp = uiElementReses[_topicItemTypeArray[_curTopicListIndex]].reportSprite;
        if (iconSp != null)
        {
            reportObj.transform.Find("Report/icon").GetComponent<Image>().sprite = iconSp;
        }
        //报告背景
        var reportBgSp = uiElementReses[_topicItemTypeArray[_curTopicListIndex]].stepBase;
        if (reportBgSp != null)
        {
            reportObj.transform.Find("base").GetComponent<Image>().sprite = reportBgSp;
            reportObj.transform.Find("base").GetComponent<Image>().SetNativeSize();
        }
        //设置背景
        bgImg.sprite = _curUIElement.bgSprite;
        //标题
        TopicData data = _topicDatas[_curTopicListIndex];
        topicTitleImg.sprite = _curUIElement.topicTitleSprite;
        // The title arrives wrapped in tags and is stripped by GetOriginalText.
        topicTitleTxt.text = GetOriginalText(data.Title);//标题数据是带HTML标签的文本
        // Forces layout so the text's sizeDelta reflects the new title before its width is
        // measured.
        LayoutRebuilder.ForceRebuildLayoutImmediate(topicTitleTxt.GetComponent<RectTransform>());
        // The background gets 50 units of padding but never shrinks below its design width:
        // original 400 and text 420 give 470, while text 300 keeps 400.
        float offetX = topicTitleTxt.GetComponent<RectTransform>().sizeDelta.x + 50;
        if (offetX > titleBgOriginalSizeX)
        {
            topicTitleImg.GetComponent<RectTransform>().sizeDelta = new Vector2(offetX, topicTitleImg.GetComponent<RectTransform>().sizeDelta.y);
        }
        else
        {
            topicTitleImg.GetComponent<RectTransform>().sizeDelta = new Vector2(titleBgOriginalSizeX, topicTitleImg.GetComponent<RectTransform>().sizeDelta.y);
        }

        //重置各计数器
        if (_wordType2StepList.Keys.Count > 0)
        {
            foreach (var type in _wordType2StepList.Keys)
            {
                _wordType2StepList[type].Clear();
            }
            _wordType2StepList.Clear();
        }
        if (_stepType2StepList.Keys.Count > 0)
        {
            foreach (var type in _stepType2StepList.Keys)
            {
                _stepType2StepList[type].Clear();
            }
            _stepType2StepList.Clear();
        }
        //环节列表
        foreach (var item in _stepItemList)
        {
            item.gameObject.SetActive(false);
        }

        //生成步骤
        int count = 0;
        for (int i = 0; i < data.StepDatas.Length; i++)
        {
            TopicStepData step = data.StepDatas[i];
            //卡组类型步骤，合并
            if (IsGroupType(step))
            {
                WordCardType cardType = step.GetWordCardType();
                if (_wordType2StepList.ContainsKey(cardType))
                    continue;

                _wordType2StepList.Add(cardType, new List<TopicStepData>());
                _wordType2StepList[cardType].Add(step);
                // Collects every later step of the same card type, even if they are not adjacent.
                // Example: [Spell(X), Sing, Spell(X)] yields items Spell(X,X) and Sing.
                for (int j = i + 1; j < data.StepDatas.Length; j++)
                {
                    if (IsGroupType(data.StepDatas[j])
                        && data.StepDatas[j].GetWordCardType() == cardType)
                    {
                        _wordType2StepList[cardType].Add(data.StepDatas[j]);
                    }
                }
                count++;
                var stepItem0 = GetStepItem();   
                stepItem0.transform.SetSiblingIndex(count);
                stepItem0.SetStep(this, _wordType2StepList[cardType].ToArray());
            }
            //SayWithMe类型步骤，合并
            else if (step.Type == ETOPICSTEP_TYPE.SayWithMe)
            {
                if(!_stepType2StepList.ContainsKey(step.Type))
                {
                    _stepType2StepList.Add(step.Type, new List<TopicStepData>());
                    _stepType2StepList[step.Type].Add(step);
                    for (int j = i + 1; j < data.StepDatas.Length; j++)
                    {
                        if (data.StepDatas[j].Type == ETOPICSTEP_TYPE.SayWithMe)
                        {
                            _stepType2StepList[step.Type].Add(data.StepDatas[j]);
                        }
                    }
                    StepItem stepItem1 = GetStepItem();
                    count++;
                    stepItem1.transform.SetSiblingIndex(count);
                    stepItem1.SetStep(this, _stepType2StepList[step.Type].ToArray());
                }
            }
            //普通类型步骤
            else
            {
                StepItem stepItem2 = GetStepItem();
                count++;
                stepItem2.transform.SetSiblingIndex(count);
                stepItem2.SetStep(this, new TopicStepData[] { step });
            }

            // The report object is moved right after each ReviewStep item; with several review
            // steps it ends up after the last one.
            if(data.StepDatas[i].Type == ETOPICSTEP_TYPE.ReviewStep)
            {
                count++;
                reportObj.transform.SetSiblingIndex(count);
            }
        }

        _allStepPassed = data.HadPassed();
        // Gift box states: Close until the topic is passed, then Activate until the bonus is
        // taken, then Open. Free topics read the local record and Normal topics read the topic
        // data.
        if (_allStepPassed)
        {
            if (_parentTopicType == CourseAttribute.Free)
            {
                if (HaveGetBonusLocal())
                {
                    SetGiftState("Open");
                }
                else
                {
                    SetGiftState("Activate");
                }
            }
            else
            {
                if (data.HaveGetBonus())
                {
                    SetGiftState("Open");
                }
                else
                {
                    SetGiftState("Activate");
                }
            }
        }
        else
        {
            SetGiftState("Close");
        }

        // The report animation plays Activate only when the intent asked for it; navigation
        // handlers clear _showReport before redrawing.
        if (_showReport)
        {
            reportObj.GetComponentInChildren<AnimClip>().Play("Activate");
        }
        else
        {
            reportObj.GetComponentInChildren<AnimClip>().Play("Initial");
        }
        // Rebuilding re-enables input directly.
        _handelAble = true;
    }



    /// <summary>
    /// 滚动到当前步骤
    /// </summary>
    private void ScrollToCurrent()
    {
        //先停止任何滚动行为
        scrollContent.GetComponentInParent<ScrollRect>().StopMovement();
        //从已完成的步骤列表中第一个未完成的步骤
        int containerIndex = -1;
        // Looks for the first visible item that is not passed, skipping Expand items, which are
        // not part of the learning order.
        for (int i = 0; i < _stepItemList.Count; i++)
        {
            if (_stepItemList[i].gameObject.activeSelf && !_stepItemList[i].IsPassed() &&
                _stepItemList[i].GetStepDatas()[0].Type != ETOPICSTEP_TYPE.Expand)
            {
                containerIndex = i;
                break;
            }
        }
        //此时所有步骤都已解锁
        if (containerIndex == -1)
        {
            // When every item is passed, the stored record for this topic is used, but only if it
            // names a step of this topic; otherwise the list scrolls fully to the end (1).
            string stepID = LocalLearningRecord.Instance.GetTopicRecord(_topicDatas[_curTopicListIndex].Id);
            bool findFlag = false;
            foreach (var item in _topicDatas[_curTopicListIndex].StepDatas)
            {
                if (item.Id.Equals(stepID))
                {
                    findFlag = true;
                    break;
                }
            }
            if (string.IsNullOrEmpty(stepID) || !findFlag)
            {
                scrollContent.GetComponentInParent<ScrollRect>().horizontalNormalizedPosition = 1;
                return;
            }
            else
            {
                ScrollToStep(stepID);
                return;
            }
        }

        // Centers the target when possible. Example: screen 1000, content 3000, item x 1500 gives
        // (1500 - 500) / (3000 - 1000) = 0.5; an item left of x 500 gives 0. The value is not
        // clamped here.
        float targetPos = _stepItemList[containerIndex].GetComponent<RectTransform>().anchoredPosition.x;
        float normalizedPos;

        if (targetPos < _screenWidth / 2)
        {
            normalizedPos = 0;
        }
        else
        {
            normalizedPos = (targetPos - _screenWidth / 2) / (scrollContent.GetComponent<RectTransform>().sizeDelta.x - _screenWidth);
        }
        scrollContent.GetComponentInParent<ScrollRect>().horizontalNormalizedPosition = normalizedPos;
    }

    /// <summary>
    /// 滚动到指定step
    /// </summary>
    /// <param name="stepId"></param>
    private void ScrollToStep(string stepId)
    {
        // Finds the first visible item whose merged step data contains stepId; the inner break
        // only leaves the foreach, so the outer check stops the for loop.
        int index = -1;
        for (int i = 0; i < _stepItemList.Count; i++)
        {
            if (_stepItemList[i].gameObject.activeSelf)
            {
                foreach (TopicStepData data in _stepItemList[i].GetStepDatas())
                {
                    if (data.Id == stepId)
                    {
                        index = i;
                        break;
                    }
                }
                if (index != -1)
                    break;
            }
        }
        // An unknown stepId falls back to the first pooled item.
        index = index < 0 ? 0 : index;

        float targetPos = _stepItemList[index].GetComponent<RectTransform>().anchoredPosition.x;
        float normalizedPos;

        if (targetPos < _screenWidth / 2)
        {
            normalizedPos = 0;
        }
        else
        {
            normalizedPos = (targetPos - _screenWidth / 2) / (scrollContent.GetComponent<RectTransform>().sizeDelta.x - _screenWidth);
        }
        scrollContent.GetComponentInParent<ScrollRect>().horizontalNormalizedPosition = normalizedPos;

        // The guide gesture is shown once per intent: it follows the target item by becoming its
        // child, is hidden after Util.Delay runs with 5, and the flag is cleared so later scrolls
        // do not show it again.
        if (_showGuide)
        {
            guideGesture.SetActive(true);
            guideGesture.transform.position = _stepItemList[index].transform.position;
            guideGesture.transform.SetParent(_stepItemList[index].transform);
            Util.Delay(transform, 5, () =>
            {
                if (guideGesture != null && guideGesture.activeSelf)
                {
                    guideGesture.SetActive(false);
                }
            }
            );
            _showGuide = false;
        }
    }

    /// <summary>
    /// Looks up a step type's title from topicStepRess, or an empty string if the type is not
    /// listed. With more than one fun animation, the title is StoryA until GetTypeRess has served
    /// the first FunAnimation icon, and StoryB afterwards.
    /// </summary>
    public string GetStepTitle(ETOPICSTEP_TYPE type)
    {
        string title = string.Empty;
        for (int i = 0; i < topicStepRess.Length; i++)
        {
            if (topicStepRess[i].stepType == type)
            {
                title = topicStepRess[i].title;
                break;
            }
        }
        if (type == ETOPICSTEP_TYPE.FunAnimation && _funAnimationCount > 1)
        {
            if(_getFunAnimationTime == 0)
            {
                title = "StoryA";
            }
            else
            {
                title = "StoryB";
            }
        }
        return title;
    }

    /// <summary>
    /// Title for a merged card-group item, or an empty string if the group type has no entry.
    /// </summary>
    public string GetStepTitle(WordCardType type)
    {
        string title = string.Empty;
        for (int i = 0; i < stepGroupTypeRess.Length; i++)
        {
            if (stepGroupTypeRess[i].stepGroupType == type)
            {
                title = stepGroupTypeRess[i].title;
                break;
            }
        }
        return title;
    }

    /// <summary>
    /// Returns [icon, step base, frame 1, frame 2]. The icon stays null if the type is not listed,
    /// and the other three come from the current topic's style.
    /// </summary>
    public Sprite[] GetTypeRess(ETOPICSTEP_TYPE type)
    {
        Sprite[] sprites = new Sprite[4];
        for (int i = 0; i < topicStepRess.Length; i++)
        {
            if (topicStepRess[i].stepType == type)
            {
                if(type == ETOPICSTEP_TYPE.FunAnimation)
                {
                    // Each FunAnimation request takes the next icon when there are several fun
                    // animations, so the number of requests per rebuild must not exceed the
                    // iconSprite length; with a single one, index 0 is reused.
                    sprites[0] = topicStepRess[i].iconSprite[_getFunAnimationTime];
                    if(_funAnimationCount > 1)
                    {
                        _getFunAnimationTime++;
                    }
                }
                else
                {
                    sprites[0] = topicStepRess[i].iconSprite[0];
                }
                break;
            }
        }

        int curItemType = _topicItemTypeArray[_curTopicListIndex];
        sprites[1] = uiElementReses[curItemType].stepBase;
        sprites[2] = uiElementReses[curItemType].stepFrame1;
        sprites[3] = uiElementReses[curItemType].stepFrame2;
        return sprites;
    }

    /// <summary>
    /// Same four-slot layout as the step-type overload, with the icon taken from stepGroupTypeRess.
    /// </summary>
    public Sprite[] GetTypeRess(WordCardType type)
    {
        Sprite[] sprites = new Sprite[4];
        for (int i = 0; i < stepGroupTypeRess.Length; i++)
        {
            if (stepGroupTypeRess[i].stepGroupType == type)
            {
                sprites[0] = stepGroupTypeRess[i].iconSprite;
                break;
            }
        }

        int curItemType = _topicItemTypeArray[_curTopicListIndex];
        sprites[1] = uiElementReses[curItemType].stepBase;
        sprites[2] = uiElementReses[curItemType].stepFrame1;
        sprites[3] = uiElementReses[curItemType].stepFrame2;
        return sprites;
    }

    /// <summary>
    /// Index 0 and 1 select the style's two title colours; any other index logs and returns white.
    /// </summary>
    public Color GetTitleColor(int colorIndex)
    {
        int curItemType = _topicItemTypeArray[_curTopicListIndex];
        if (colorIndex == 0)
        {
            return uiElementReses[curItemType].titleColor1;
        }
        else if (colorIndex == 1)
        {
            return uiElementReses[curItemType].titleColor2;
        }
        Debug.Log("没有找到对应的颜色");
        return Color.white;
    }

    /// <summary>
    /// 当前步骤之前的步骤是否都已经通过
    /// </summary>
    /// <param name="stepItemInput"></param>
    /// <returns></returns>
    public bool IsAllStepBeforeUnlock(StepItem stepItemInput)
    {
        // Compares sibling order, so it relies on SetViewStyle's SetSiblingIndex calls; only
        // visible items before this one count, and the report object is not a StepItem, so it is
        // ignored.
        int index = stepItemInput.transform.GetSiblingIndex();
        foreach (var item in _stepItemList)
        {
            if (item.gameObject.activeSelf && item.transform.GetSiblingIndex() < index && !item.IsPassed())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 判断是否为该单元的第一个步骤
    /// </summary>
    /// <returns></returns>
    public bool IsFirstStep(StepItem stepItemInput)
    {
        // Compares references: true when the item's first merged step is the topic's first step
        // object.
        TopicStepData[] stepDatas = _topicDatas[_curTopicListIndex].StepDatas;

        return stepItemInput.GetStepDatas()[0] == stepDatas[0];
    }

    /// <summary>
    /// Listener for BHandlePressAble; every broadcast of that event flips this screen's input gate.
    /// </summary>
    private void SetHandleable(bool handleAble)
    {
        _handelAble = handleAble;
    }

    public override void OnBackPressed()
    {
        // The system back action behaves exactly like the return button, including the input gate.
        OnReturnClick();
    }

    private void OnReportClick()
    {
        // Requires input enabled and a network connection before locking input. Free topics skip
        // the payment check, and TryOpenReport unlocks input on every path it takes.
        if (!_handelAble) return;
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        BroadcastManager.Broadcast(Defines.BHandlePressAble, false);

        if (_parentTopicType == CourseAttribute.Free)
        {
            TryOpenReport();
        }
        else
        {
            CheckLoginState(TryOpenReport);
        }
    }

    private void OnGiftBoxClick()
    {
        // Free topics handle the gift locally (toast if taken, else a local bonus and box screen);
        // Normal topics go through CheckTopicBonusCondition.
        if (!_handelAble) return;
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        if(_parentTopicType == CourseAttribute.Free)
        {
            if(_allStepPassed)
            {
                if(HaveGetBonusLocal())
                {
                    Toast.Show("已经领取过了哦");
                }
                else
                {
                    if (_curEcoursesType == ECOURSES_TYPE.Main)
                    {
                        UmengHandle.Instance.Event(UmengEvent.ztcourse_gift, _topicDatas[_curTopicListIndex].Id);
                    }
                    else
                    {
                        UmengHandle.Instance.Event(UmengEvent.zrcourse_gift, _topicDatas[_curTopicListIndex].Id);
                    }
                    ShowVirtualBonusGet();
                }
            }
            else
            {
                Toast.Show("完成该课程的所有内容才会有礼物哦");
                PlaySound("audio/stepselect", "Step_Gift");
            }
        }
        else
        {
            CheckTopicBonusCondition(_topicDatas[_curTopicListIndex]);
        }
    }

    private void OnBackClick()
    {
        if (!_handelAble)
            return;
        BroadcastManager.Broadcast(Defines.BHandlePressAble, false);
        //上一单元为复习单元时，直接进入该单元
        if (_topicDatas[_curTopicListIndex - 1].StepType == STEP_TYPE.Review)
        {
            if (!CmdNetStageWarring.CheckNetStage())
            {
                CmdNetStageWarring.ShowNoneNetWorkToast();
                BroadcastManager.Broadcast(Defines.BHandlePressAble, true);
            }
            else
            {
                CheckLoginState(() =>
                {
                    //启动上一单元
                    GameController.Instance.BeginStep(_topicDatas[_curTopicListIndex - 1], _topicDatas[_curTopicListIndex - 1].StepDatas[0]);
                    // Input stays locked because this screen closes right after starting the step.
                    BroadcastManager.Broadcast(Defines.BHandlePressAble, false);
                    UIManager.Instance.CloseUI(this);
                });
            }
        }
        else
        {
            // A non-review previous topic is simply redrawn in place with its own style and scroll
            // position.
            _curTopicListIndex--;
            _showReport = false;
            SetViewStyle(_topicItemTypeArray[_curTopicListIndex]);
            ScrollToCurrent();

            BroadcastManager.Broadcast(Defines.BHandlePressAble, true);
        }
    }

    private void OnNextClick()
    {
        if (!_handelAble)
            return;
        if (_curEcoursesType == ECOURSES_TYPE.Main)
        {
            UmengHandle.Instance.Event(UmengEvent.zttopicstep_return, "next");
        }
        else
        {
            UmengHandle.Instance.Event(UmengEvent.zrtopicstep_return, "next");
        }
        BroadcastManager.Broadcast(Defines.BHandlePressAble, false);

        if(_parentTopicType == CourseAttribute.Free)
        {
            // Free topics can always move forward; the next button is hidden on the last topic, so
            // the index stays in range.
            _curTopicListIndex++;
            _showReport = false;
            SetViewStyle(_topicItemTypeArray[_curTopicListIndex]);
            ScrollToCurrent();
            BroadcastManager.Broadcast(Defines.BHandlePressAble, true);
        }
        else
        {
            // The next topic is also reachable when it is the course's current topic
            // (GetCurrentTopic), even if Unlock() returns false; a null current topic counts as
            // false.
            bool la_bool = _topicDatas[_curTopicListIndex].GetBelongCoursesData().GetCurrentTopic() == null ?
        false : _topicDatas[_curTopicListIndex + 1].Id.Equals(_topicDatas[_curTopicListIndex].GetBelongCoursesData().GetCurrentTopic().Id);
            bool closeFlag = _topicDatas[_curTopicListIndex + 1].Unlock() || la_bool;
            bool developFlag = _topicDatas[_curTopicListIndex + 1].Developing;
            // Developing is checked before review, so a topic still being developed shows the
            // toast even if it is unlocked.
            if (closeFlag || developFlag)
            {
                //此时课程是开发中的课程
                if (developFlag)
                {
                    Toast.Show("课程开发中,敬请期待哦");
                    BroadcastManager.Broadcast(Defines.BCustomEvent, "PlaySound", "audio/stepselect", "Step_Developing");
                    BroadcastManager.Broadcast(Defines.BHandlePressAble, true);
                }
                //进入下一单元
                else if (_topicDatas[_curTopicListIndex + 1].StepType == STEP_TYPE.Review)
                {
                    if (!CmdNetStageWarring.CheckNetStage())
                    {
                        CmdNetStageWarring.ShowNoneNetWorkToast();
                        BroadcastManager.Broadcast(Defines.BHandlePressAble, true);
                    }
                    else
                    {
                        CheckLoginState(() =>
                        {
                            //下一个单元为复习单元，直接启动该单元
                            GameController.Instance.BeginStep(_topicDatas[_curTopicListIndex + 1], _topicDatas[_curTopicListIndex + 1].StepDatas[0]);

                            UIManager.Instance.CloseUI(this);
                        });
                    }
                }
                else
                {
                    _curTopicListIndex++;
                    _showReport = false;
                    SetViewStyle(_topicItemTypeArray[_curTopicListIndex]);
                    ScrollToCurrent();
                    BroadcastManager.Broadcast(Defines.BHandlePressAble, true);
                }
            }
            else
            {
                // A locked next topic plays its tip through the same BCustomEvent broadcast this
                // screen handles in GetCustomEvent.
                Toast.Show("学完前面的课程才可以进入哦");
                BroadcastManager.Broadcast(Defines.BCustomEvent, "PlaySound", "audio/stepselect", "Step_LearnIntoTip");
                BroadcastManager.Broadcast(Defines.BHandlePressAble, true);
            }
        }
    }

    private void OnReturnClick()
    {
        if (!_handelAble)
            return;
        BroadcastManager.Broadcast(Defines.BHandlePressAble, false);
        UIIntent ui;
        // Normal topics return to the lesson list and Free topics to the experience list for the
        // same course type; only the experience list also gets CourseType.
        if(_parentTopicType == CourseAttribute.Normal)
        {
            if (_curEcoursesType == ECOURSES_TYPE.Main)
            {
                ui = new UIIntent(EUITYPE.TopicLessonChoose);
            }
            else
            {
                ui = new UIIntent(EUITYPE.SpellLessonChoose);
            }
        }
        else
        {
            if (_curEcoursesType == ECOURSES_TYPE.Main)
            {
                ui = new UIIntent(EUITYPE.TopicExperienceChoose);
            }
            else
            {
                ui = new UIIntent(EUITYPE.SpellExperienceChoose);
            }
            ui.PutExtra("CourseType", _coursesData.CoursesType.ToString());
        }
        if (_curEcoursesType == ECOURSES_TYPE.Main)
        {
            UmengHandle.Instance.Event(UmengEvent.zttopicstep_return, "返回");
        }
        else
        {
            UmengHandle.Instance.Event(UmengEvent.zrtopicstep_return, "返回");
        }

        // This screen is closed only once the target screen has finished loading.
        ui.LoadDoneCallback = delegate (UIBase uiBase)
        {
            UIManager.Instance.CloseUI(this);
        };
        UIManager.Instance.OpenUI(ui);
    }

    private void GetCustomEvent(string eventName, object param1, object param2)
    {
        // StepClick carries the TopicStepData in param1. Expand steps open the first resource name
        // in a modal web view and keep this screen; other steps start the step and close it.
        if (eventName.Equals("StepClick"))
        {
            if (guideGesture.activeSelf)
            {
                guideGesture.SetActive(false);
            }
            TopicStepData data = (TopicStepData)param1;
            if (data.Type == ETOPICSTEP_TYPE.Expand)
            {
                string url = data.ResourceNames[0];
                DeviceEventHandle.Instance.CallFunction("ShowWebView", url, "", (int)BrowserMode.Modal);
            }
            else
            {
                _handelAble = false;
                GameController.Instance.BeginStep(_topicDatas[_curTopicListIndex], data);
                // The course record is always updated, and the per-topic step record only for
                // topics already passed, which ScrollToCurrent uses to resume.
                LocalLearningRecord.Instance.SetCourseRecord(data.BelongCourseId, data.BelongTopicId);
                if (_topicDatas[_curTopicListIndex].HadPassed())
                {
                    LocalLearningRecord.Instance.SetTopicRecord(_topicDatas[_curTopicListIndex].Id, data.Id);
                }
                //关闭界面
                UIManager.Instance.CloseUI(this);
            }
        }
        if (eventName.Equals("PlaySound"))
        {
            PlaySound((string)param1, (string)param2);
        }
        if (eventName.Equals("StopCurSound"))
        {
            StopCurSound();
        }
        // param2 must be the boxed coin amount gained; the topic is marked as bonus taken, the
        // coin animation shows, and the box switches to Open.
        if (eventName.Equals("GetTopicBonusSuccess"))
        {
            int oldCoin = (int)param2;
            _topicDatas[_curTopicListIndex].GetBonus();
            ShowBalloonUI(oldCoin);
            SetGiftState("Open");
        }
    }

    private void OnLoginDoneCallback(bool isSuccess)
    {
        if (isSuccess)
        {
            // After a successful login a loading indicator waits until OnUpdateArchive reports the
            // archive sync.
            _waitUpdateArchive = LoadingManager.Instance.Show(LoadingType.SIMPLE);
        }
    }

    private void OnUpdateArchive(bool result)
    {
        // The indicator is completed whatever the result, and the list is redrawn only on success
        // so pass and bonus states reflect the new archive.
        _waitUpdateArchive?.Complete();
        if (result)
        {
            RefreshList();
        }
    }

    /// <summary>
    /// 获取step(对象池)
    /// </summary>
    /// <returns></returns>
    private StepItem GetStepItem()
    {
        // Reuses the first inactive pooled item; only a newly created one gets Init, and reused
        // ones are simply reactivated.
        StepItem stepI = null;
        for (int i = 0; i < _stepItemList.Count; i++)
        {
            if (!_stepItemList[i].gameObject.activeSelf)
            {
                stepI = _stepItemList[i];
                break;
            }
        }

        if (stepI == null)
        {
            stepI = GameObject.Instantiate(stepItemPfb, scrollContent.transform).GetComponent<StepItem>();
            _stepItemList.Add(stepI);

            stepI.Init();
        }
        else
        {
            stepI.gameObject.SetActive(true);
        }
        return stepI;
    }

    /// <summary>
    /// These four step types merge by WordCardType in SetViewStyle.
    /// </summary>
    private bool IsGroupType(TopicStepData data)
    {
        if (data.Type == ETOPICSTEP_TYPE.SpellWithMe
            || data.Type == ETOPICSTEP_TYPE.ReStudy
            || data.Type == ETOPICSTEP_TYPE.PracticeStep
            || data.Type == ETOPICSTEP_TYPE.PlayWithMe)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 将带HTML标签的text转化为真正的text
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    private string GetOriginalText(string text)
    {
        // Expects a tag before the text and at least two '>' in total. Example: "<b>Hello</b>
        // World" splits into "<b", "Hello</b", " World", giving "Hello World"; any text after a
        // third '>' is dropped.
        string[] strArray = text.Split('>');

        return strArray[1].Split('<')[0] + strArray[2];
    }

    string _curSoundName;
    bool _showReport;
    bool _showGuide;
    ProgressableCommandBase _waitUpdateArchive;
    void StopCurSound()
    {
        // Only the most recent name is stopped, because PlaySound overwrites it on each call.
        if (!string.IsNullOrEmpty(_curSoundName))
        {
            AudioManager.Instance.StopSound(_curSoundName);
        }
    }

    void PlaySound(string assetName, string soundName, bool overlay = false, Callback<AudioClip> callBack = null)
    {
        _curSoundName = soundName;
        AudioManager.Instance.PlaySound(assetName, soundName, overlay);
    }

    /// <summary>
    /// Logged-out players read the local record and logged-in players read the topic data.
    /// </summary>
    private bool HaveGetBonus()
    {
        if (!ProxyPlayer.Instance.IsLogin)
        {
            return ProxyLesson.Instance.HaveUnloginTopicBonusGet(_topicDatas[_curTopicListIndex].Id);
        }
        else
        {
            return _topicDatas[_curTopicListIndex].HaveGetBonus();
        }
    }

    /// <summary>
    /// Always reads the local record that ShowVirtualBonusGet writes for Free topics, whatever the
    /// login state.
    /// </summary>
    private bool HaveGetBonusLocal()
    {
        return ProxyLesson.Instance.HaveUnloginTopicBonusGet(_topicDatas[_curTopicListIndex].Id);
    }

    private void SetGiftState(string state)
    {
        // Exactly one of the three children is shown; an unknown state string changes nothing.
        switch (state)
        {
            case "Open":
                giftBoxObj.transform.Find("Open").gameObject.SetActive(true);
                giftBoxObj.transform.Find("Gift_Activate").gameObject.SetActive(false);
                giftBoxObj.transform.Find("NonActivate").gameObject.SetActive(false);
                return;
            case "Activate":
                giftBoxObj.transform.Find("Open").gameObject.SetActive(false);
                giftBoxObj.transform.Find("Gift_Activate").gameObject.SetActive(true);
                giftBoxObj.transform.Find("NonActivate").gameObject.SetActive(false);
                return;
            case "Close":
                giftBoxObj.transform.Find("Open").gameObject.SetActive(false);
                giftBoxObj.transform.Find("Gift_Activate").gameObject.SetActive(false);
                giftBoxObj.transform.Find("NonActivate").gameObject.SetActive(true);
                return;
        }
    }

    private void TryOpenReport()
    {
        // Only passed topics open the report: a loading indicator is shown, and once the report
        // screen has loaded, the Activate animation is reset, input is unlocked, and the indicator
        // is completed.
        if (_topicDatas[_curTopicListIndex].HadPassed())
        {
            if (_curEcoursesType == ECOURSES_TYPE.Main)
            {
                UmengHandle.Instance.Event(UmengEvent.ztcourse_report, _topicDatas[_curTopicListIndex].Id);
            }
            else
            {
                UmengHandle.Instance.Event(UmengEvent.zrcourse_report, _topicDatas[_curTopicListIndex].Id);
            }
            ProgressableCommandBase loadingCommand = LoadingManager.Instance.Show(LoadingType.SIMPLE);
            UIIntent ui = new UIIntent(EUITYPE.LearnReport);
            //单元课程数据
            ui.PutExtra("topicData", _topicDatas[_curTopicListIndex]);
            ui.LoadDoneCallback = delegate (UIBase uibase)
            {
                //关闭报告显示
                _showReport = false;
                reportObj.GetComponentInChildren<AnimClip>().Play("Initial");
                BroadcastManager.Broadcast(Defines.BHandlePressAble, true);
                loadingCommand.Complete();
            };
            UIManager.Instance.OpenUI(ui);
        }
        else
        {
            Toast.Show("完成该课程的所有内容才会有报告哦");
            PlaySound("audio/stepselect", "Step_Report");
            BroadcastManager.Broadcast(Defines.BHandlePressAble, true);
        }
    }

    /// <summary>
    /// 检查课程领取奖励条件是否满足
    /// </summary>
    private void CheckTopicBonusCondition(TopicData data)
    {
        // Normal-topic gift flow: if the topic is passed and the bonus not yet taken, logged-in
        // players go through the payment check and then request the bonus from ProxyLesson.
        // Success arrives later as the GetTopicBonusSuccess event; when not logged in, nothing
        // follows.
        if(data.HadPassed())
        {
            if(HaveGetBonus())
            {
                Toast.Show("已经领取过了哦");
            }
            else
            {
                if (ProxyPlayer.Instance.IsLogin)
                {
                    BroadcastManager.Broadcast(Defines.BHandlePressAble, false);
                    CheckLoginState(() => {
                        if (_curEcoursesType == ECOURSES_TYPE.Main)
                        {
                            UmengHandle.Instance.Event(UmengEvent.ztcourse_gift, data.Id);
                        }
                        else
                        {
                            UmengHandle.Instance.Event(UmengEvent.zrcourse_gift, data.Id);
                        }

                        ProxyLesson.Instance.GetTopicBonus(data.Id);
                        BroadcastManager.Broadcast(Defines.BHandlePressAble, true);
                    });
                }
            }
        }
        else
        {
            Toast.Show("完成该课程的所有内容才会有礼物哦");
            PlaySound("audio/stepselect", "Step_Gift");
        }
    }

    private void ShowVirtualBonusGet()
    {
        BroadcastManager.Broadcast(Defines.BHandlePressAble, false);
        // Records the local bonus before opening the box screen, so HaveGetBonusLocal already
        // reports true on the next click.
        ProxyLesson.Instance.GetUnloginTopicBonus(_topicDatas[_curTopicListIndex].Id);

        UIIntent ui = new UIIntent(EUITYPE.LessonBoxGet);
        ui.LoadDoneCallback = delegate (UIBase uibase)
        {
            SetGiftState("Open");
            BroadcastManager.Broadcast(Defines.BHandlePressAble, true);
        };
        // The local reward animates the count from 0 to 20.
        int from = 0;
        int to = 20;
        ui.PutExtra("from", from);
        ui.PutExtra("to", to);
        UIManager.Instance.OpenUI(ui);
    }

    private void ShowBalloonUI(int getCoin)
    {
        UIIntent ui = new UIIntent(EUITYPE.LessonBoxGet);
        // The account total already includes the reward, so the start value is total minus gained:
        // total 120 and gained 20 animate 100 to 120.
        int newCoin = ProxyPlayer.Instance.UserAccountInfo.GameInfo.CoinTotal;
        int oldCoin = newCoin - getCoin;
        ui.PutExtra("from", oldCoin);
        ui.PutExtra("to", newCoin);
        UIManager.Instance.OpenUI(ui);
    }

    /// <summary>
    /// 称号升级红利领取界面的回调
    /// </summary>
    /// <param name="isBigLevelBonus"></param>
    /// <param name="levelId"></param>
    private void OnTitleUpgradeCallback(bool isBigLevelBonus, int levelId)
    {
        // Only the big-level bonus opens anything; the loading indicator is completed on both the
        // failure path and once TitleBonus has loaded.
        if (isBigLevelBonus)
        {
            if (!CmdNetStageWarring.CheckNetStage())
            {
                CmdNetStageWarring.ShowNoneNetWorkToast();
                return;
            }
            var loadingCommand = LoadingManager.Instance.Show(LoadingType.SIMPLE);
            //请求红利信息
            ProxyTask.Instance.GetLevelBonusInfo(result=> {
                if (!result)
                {
                    loadingCommand.Complete();
                    Toast.Show("请求超时");
                    return;
                }
                UIManager.Instance.CloseUI(EUITYPE.TitleUpgrade);
                UIIntent ui = new UIIntent(EUITYPE.TitleBonus);
                //信息
                ui.PutExtra("levelId", levelId);
                ui.LoadDoneCallback = delegate (UIBase uibase)
                {
                    loadingCommand.Complete();
                };
                UIManager.Instance.OpenUI(ui);
            });
        }
    }

    /// <summary>
    /// 检查课程权限，通过后再执行下一步
    /// </summary>
    /// <param name="nextStep"></param>
    private void CheckLoginState(Callback nextStep)
    {
        // Runs nextStep when the course is paid, or not paid but inside the experience period;
        // otherwise the payment failure handler runs and input is re-enabled.
        ProxyPlayer.Instance.CheckSectionPayed(_topicDatas[_curTopicListIndex].GetBelongCoursesData().Id, (code, isInExperienceDate) => {
            if (code == GetUserInfoResultCode.AlreadyPayed ||
                (code == GetUserInfoResultCode.NotPayed && isInExperienceDate))
            {
                nextStep();
            }
            else
            {
                PayUIControler.Instance.DealPermissionCheckFail(code, EPAYMENTENTERWAY.BuyLessonChoose_Upgrade, _topicDatas[_curTopicListIndex].GetBelongCoursesData().Id);
                BroadcastManager.Broadcast(Defines.BHandlePressAble, true);
            }
        });
    }


    /// <summary>
    /// Yields one frame per count and then invokes the callback; a count of 0 or less invokes it on
    /// the coroutine's first step without waiting.
    /// </summary>
    IEnumerator DelayToWaitXFrame(int frameCount, Callback callback)
    {
        while (frameCount > 0)
        {
            yield return null;
            frameCount--;
        }

        callback?.Invoke();
    }
}
