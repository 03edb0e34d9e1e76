/*
 * Drives a horizontally scrolling lesson map for one course, where only the items near the
 * viewport exist and off-screen ones are kept in pools by prefab type. On entry GetIntentHandle
 * loads the course's topics, and InitList computes a prefab type per slot and the total content
 * width from prefab sizes. DealIntentPassIn then either scrolls to a topic or forwards straight to
 * a step screen. While scrolling, DrawItemLeft and DrawItemRight add neighbours and ListRecycle
 * returns distant items to their pools. Slot 0 is the experience item, slots 1..N are the topics
 * and slot N+1 is a single developing plate, while taps, sounds and login prompts arrive as
 * broadcast events handled by GetCustomEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using ZXing.QrCode.Internal;

public class LessonTopicChoose : UIBase
{
    /// <summary>
    /// Chooses between the Main and Spell variants throughout: the course ("A" or "B"), the
    /// permission that grants access, the PlayerPrefs key for the first visit, the guide images and
    /// the step-chooser screens.
    /// </summary>
    public ECOURSES_TYPE courseType = ECOURSES_TYPE.Main;
    public ScrollRect bgScrollRect;
    public ScrollRect lessonScrollRect;
    public Button backBtn;
    public GameObject scrollToCurrentBtnGo;

    public GameObject experienceClassPfb;
    public GameObject reviewClassPfb;
    public GameObject developingPlatePfb;
    /// <summary>
    /// Normal topic variants, indexed by type code minus one; the type codes 1..5 produced by
    /// InitList select an entry here.
    /// </summary>
    public GameObject[] normalClassPfb;
    public LessonChooseRes lessonChooseRes;
    public GameObject guideRoot;

    /// <summary>
    /// Prefab type code per list slot, with length topic count + 1. Slot 0 is the experience item
    /// (code 0), and slot i is topic i-1 with code 1..5 for normal or experience topics and 6 for
    /// review. Code 7, the developing plate, is never stored here; it is requested only for slot
    /// N+1.
    /// </summary>
    private int[] _topicTypeIndexs;
    private CoursesData _coursesData;
    private TopicData[] _topicDatas;
    private GameObject _developingPlateObj;
    private GameObject _experienceClassObj;
    /// <summary>
    /// Items currently instantiated around the viewport, ordered left to right, so index 0 is the
    /// leftmost item and the last entry is the rightmost; the developing plate is never added.
    /// </summary>
    private List<TopicItem> _topicItemInViewList;
    /// <summary>
    /// Pools of hidden items keyed by type code. The experience item and the plate are singletons
    /// held in their own fields and are not pooled.
    /// </summary>
    private Dictionary<int, Queue<GameObject>> _typeIndex2Queue;
    private Dictionary<string, Sprite> _topicId2Sprite;
    private RectTransform _lessonContentRect;
    /// <summary>
    /// Full content width in pixels: the experience prefab plus each topic's prefab plus the
    /// developing plate prefab, all taken from prefab sizes rather than from instances.
    /// </summary>
    private float _lessonContentWidth;
    private float _screenWidth;
    /// <summary>
    /// Previous normalized horizontal position, compared with the new one in OnContentScroll to
    /// tell which side needs new items.
    /// </summary>
    private float _lastScrollX;
    /// <summary>
    /// Normalized scroll range inside which the current topic is at least partly on screen; outside
    /// it the jump-back button is shown. Computed once in InitList.
    /// </summary>
    private float _showCurrentLeftCut;
    private float _showCurrentRightCut;
    /// <summary>
    /// Cached id of the topic to centre on. Null means it is not computed yet, and an empty string
    /// means the experience item. GetLocationTopicId fills it only when it is null, so RefreshList
    /// resets it to force a recompute.
    /// </summary>
    private string _currentLocation;
    /// <summary>
    /// When true, review topics drawn from now on show their report; it is cleared once the report
    /// screen has loaded.
    /// </summary>
    private bool _showReport;
    private UIIntent _intentPassInto;
    private bool _isPayForLesson;
    private bool _isFirstInto;
    /// <summary>
    /// Suppresses RefreshList from archive and user-info broadcasts while the page is being built,
    /// and again once a topic tap starts leaving the page.
    /// </summary>
    private bool _noRefreshList;
    /// <summary>
    /// Transform of the item for the scrolled-to topic, set by ScrollToTopic and reparented by the
    /// first-visit guide.
    /// </summary>
    private Transform _currentObject;
    /// <summary>
    /// Loading indicator opened after a successful login, completed when the archive update arrives
    /// or the page is destroyed.
    /// </summary>
    private ProgressableCommandBase _waitUpdateArchive;
    /// <summary>
    /// Cache of RectTransform lookups, also used on the prefab assets themselves to read their
    /// widths.
    /// </summary>
    private Dictionary<GameObject, RectTransform> _go2RectTransfrom;
    /// <summary>
    /// Name of the last sound started through PlaySound, stopped when the page pauses or stops.
    /// </summary>
    private string _curSoundName;

    /// <summary>
    /// The calls below must run in this order. Init loads the data and listeners that InitList
    /// needs, and InitList builds the type table and content width before DealIntentPassIn scrolls.
    /// The guide runs last because it reparents the item chosen by that scroll.
    /// </summary>
    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        Debug.Log("进入课程选择页");
        Init();
        // Broadcast 1306 is routed to SetHandleable; sending false blocks button and tap handling
        // while the page is assembled, and the matching true broadcast below unblocks it.
        BroadcastManager.Broadcast<bool>(1306, false);
        InitList();
        DealIntentPassIn(intent);
        PlayBGM();
        if (_isFirstInto)
        {
            ShowFirstIntoGuide();
        }
        BroadcastManager.Broadcast<bool>(1306, true);
        // From here on, archive and user-info broadcasts may trigger RefreshList; Init set the
        // flag so that setup could not be interrupted by a rebuild.
        _noRefreshList = false;
    }

    /// <summary>
    /// Coroutine that sets _isPayForLesson from the product permission using the same rule as Init,
    /// then runs the callback. isDone is set before the wait loop, so the loop never yields and the
    /// whole body finishes on the first step.
    /// </summary>
    private IEnumerator CheckPay(Callback callback)
    {
        bool isDone = false;

        if (courseType == ECOURSES_TYPE.Main)
        {
            if (ProxyPlayer.Instance.ProductPermission == UserProductPermissionType.All ||
                ProxyPlayer.Instance.ProductPermission == UserProductPermissionType.ClassA)
            {
                _isPayForLesson = true;
            }
        }
        else
        {
            if (ProxyPlayer.Instance.ProductPermission == UserProductPermissionType.All ||
                ProxyPlayer.Instance.ProductPermission == UserProductPermissionType.ClassB)
            {
                _isPayForLesson = true;
            }
        }

        isDone = true;

        while (!isDone)
        {
            yield return null;
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Reports whether this is the first visit for the current course type, using a separate
    /// PlayerPrefs counter for Main and for Spell. A missing key is created as 1 and yields true,
    /// so only the first call returns true unless the stored value is later set to 0 or below.
    /// </summary>
    private bool IsFirstInto()
    {
        bool result;

        if (courseType == ECOURSES_TYPE.Main)
        {
            if (PlayerPrefs.HasKey("topic_into_count"))
            {
                if (PlayerPrefs.GetInt("topic_into_count") > 0)
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
            else
            {
                PlayerPrefs.SetInt("topic_into_count", 1);
                result = true;
            }
        }
        else
        {
            if (PlayerPrefs.HasKey("spell_into_count"))
            {
                if (PlayerPrefs.GetInt("spell_into_count") > 0)
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
            else
            {
                PlayerPrefs.SetInt("spell_into_count", 1);
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Plays a two-step guide once the guide audio bundle loads. The first image (topic or spell
    /// variant) appears with the first clip, and tapping it swaps to the "Second" image with the
    /// second clip, moves the current topic item under that image and places the gesture on the
    /// item's "Main" child.
    /// </summary>
    private void ShowFirstIntoGuide()
    {
        // This class's own GetCustomEvent has no branch for this event name, so the call does
        // nothing here.
        BroadcastManager.Broadcast<string, object, object>(1308, "HideItemHighLight", null, null);

        // Both closures capture these. The load callback fills them before adding the button
        // listener, so the click handler only ever runs after they are set.
        Transform firstType = null;
        AudioClip[] guideAudios = new AudioClip[2];

        UnityEngine.Events.UnityAction firstImgClick = () =>
        {
            AudioManager.Instance.StopSound(guideAudios[0]);
            AudioManager.Instance.PlaySound(guideAudios[1]);

            firstType.gameObject.SetActive(false);

            Transform secondImg = guideRoot.transform.Find("Second");
            secondImg.gameObject.SetActive(true);

            // Relies on _currentObject having been set by the scroll in DealIntentPassIn; the item
            // is moved out of the scroll content and into the guide image.
            _currentObject.SetParent(secondImg);

            Transform gesture = guideRoot.transform.Find("Gesture");
            gesture.gameObject.SetActive(true);
            gesture.position = _currentObject.Find("Main").position;
        };

        string[] bgmNames = new string[2];

        if (courseType == ECOURSES_TYPE.Main)
        {
            bgmNames[0] = "Step_TopicCoursesGuide";
        }
        else
        {
            bgmNames[0] = "Step_SpellCoursesGuide";
        }

        bgmNames[1] = "Step_CoursesGuide";

        // A null asset item is ignored silently and a failed load only logs; on success both clips
        // are read from the loaded bundle by name.
        Callback<AssetItem> finish = (assetItem) =>
        {
            if (assetItem == null)
            {
                return;
            }

            if (assetItem.AssetStage == EASSETSTAGE.LOAD_DONE)
            {
                guideAudios[0] = assetItem.AssetObjectDic[bgmNames[0]] as AudioClip;
                guideAudios[1] = assetItem.AssetObjectDic[bgmNames[1]] as AudioClip;

                AudioManager.Instance.PlaySound(guideAudios[0]);

                if (courseType == ECOURSES_TYPE.Main)
                {
                    firstType = guideRoot.transform.Find("First_Topic");
                    firstType.gameObject.SetActive(true);

                    firstType.GetComponent<Button>().onClick.AddListener(firstImgClick);
                }
                else
                {
                    firstType = guideRoot.transform.Find("First_Spell");
                    firstType.gameObject.SetActive(true);

                    firstType.GetComponent<Button>().onClick.AddListener(firstImgClick);
                }
            }
            else
            {
                Debug.LogError("背景音乐加载失败 " + assetItem.AssetBundleName);
            }
        };

        var commandAssets = new AssetItem("audio/stepselect", bgmNames).SetHotUpdate(true).SetFinishCallBack(finish);
        ResourcesManager.Instance.Load(commandAssets);
    }

    /// <summary>
    /// Uses the intent extras to decide the initial scroll and whether to forward to another
    /// screen. On a first visit the extras are ignored: paid users or those in the experience
    /// period go to their current topic, and everyone else goes to the experience item.
    /// </summary>
    private void DealIntentPassIn(UIIntent intent)
    {
        scrollToCurrentBtnGo.SetActive(false);

        if (_isFirstInto)
        {
            if (_isPayForLesson || ProxyPlayer.Instance.IsInExperienceDate())
            {
                ScrollToCurrent();
            }
            else
            {
                ScrollToTopic(string.Empty);
            }

            return;
        }

        if (intent.ExistExtra("showReport"))
        {
            _showReport = intent.GetExtra<bool>("showReport");
        }

        // topicIndex is one-based so that 0 can mean not found, and with duplicate ids the loop
        // keeps the last match. For example, a match at array index 2 makes topicIndex 3, and the
        // topic is _topicDatas[2].
        if (intent.ExistExtra("topicId"))
        {
            string topicId = intent.GetExtra("topicId") as string;
            int topicIndex = 0;
            for (int i = 0; i < _topicDatas.Length; i++)
            {
                if (_topicDatas[i].Id == topicId)
                {
                    topicIndex = i + 1;
                }
            }

            // With a stepId the map is positioned on that topic behind the next screen; without
            // one it goes to the current location, and an unknown id centres on the experience
            // item.
            if (topicIndex > 0)
            {
                if (intent.ExistExtra("stepId"))
                {
                    ScrollToTopic(topicId);
                }
                else
                {
                    ScrollToCurrent();
                }
            }
            else
            {
                ScrollToTopic(string.Empty);
            }

            if (intent.ExistExtra("stepId"))
            {
                // Review topics skip the step chooser: their first step starts directly, handling
                // is blocked and the page closes.
                if (topicIndex > 0 && _topicDatas[topicIndex - 1].StepType == STEP_TYPE.Review)
                {
                    GameController.Instance.BeginStep(_topicDatas[topicIndex - 1], _topicDatas[topicIndex - 1].StepDatas[0]);
                    BroadcastManager.Broadcast<bool>(1306, false);
                    UIManager.Instance.CloseUI(this);
                }
                else
                {
                    UIIntent chooseStepIntent;

                    if (courseType == ECOURSES_TYPE.Main)
                    {
                        chooseStepIntent = new UIIntent(EUITYPE.TopicStepChoose);
                    }
                    else
                    {
                        chooseStepIntent = new UIIntent(EUITYPE.SpellStepChoose);
                    }

                    // topicIndex 0 means the topic is not in this course, so it is looked up in
                    // course "C1" or "C2". If it is not found there either, chooseIndex stays 0
                    // and the first topic of that course is passed.
                    if (topicIndex == 0)
                    {
                        TopicData[] tempTopicDatas;

                        int chooseIndex = 0;

                        if (courseType == ECOURSES_TYPE.Main)
                        {
                            tempTopicDatas = ProxyLesson.Instance.GetCoursesById("C1").Topics;
                        }
                        else
                        {
                            tempTopicDatas = ProxyLesson.Instance.GetCoursesById("C2").Topics;
                        }

                        for (int i = 0; i < tempTopicDatas.Length; i++)
                        {
                            if (tempTopicDatas[i].Id == topicId)
                            {
                                chooseIndex = i;
                                break;
                            }
                        }

                        if (intent.ExistExtra("showGuide"))
                        {
                            chooseStepIntent.PutExtra("showGuide", intent.GetExtra<bool>("showGuide"));
                        }

                        chooseStepIntent.PutExtra("type", courseType.ToString());
                        chooseStepIntent.PutExtra("topicData", tempTopicDatas[chooseIndex]);
                        chooseStepIntent.PutExtra("stepId", intent.GetExtra("stepId"));
                    }
                    else
                    {
                        if (intent.ExistExtra("showGuide"))
                        {
                            chooseStepIntent.PutExtra("showGuide", intent.GetExtra<bool>("showGuide"));
                        }

                        chooseStepIntent.PutExtra("type", courseType.ToString());
                        chooseStepIntent.PutExtra("topicData", _topicDatas[topicIndex - 1]);
                        chooseStepIntent.PutExtra("stepId", intent.GetExtra("stepId"));
                    }

                    // This page closes only after the step chooser has finished loading, not
                    // before it is opened.
                    chooseStepIntent.LoadDoneCallback = delegate(UIBase uiBase)
                    {
                        UIManager.Instance.CloseUI(this);
                    };

                    UIManager.Instance.OpenUI(chooseStepIntent);
                }

                return;
            }
        }
        else
        {
            ScrollToCurrent();
        }
    }

    /// <summary>
    /// Every AddListener here has a matching RemoveListener in OnDestroy, so adding a listener
    /// means changing both places. The method also resolves course "A" for Main or "B" for Spell
    /// and sets the paid flag from the permission.
    /// </summary>
    private void Init()
    {
        BroadcastManager.AddListener<bool>(1306, SetHandleable);
        BroadcastManager.AddListener<string, object, object>(1308, GetCustomEvent);
        BroadcastManager.AddListener<bool>(3035, OnLessonPaySuccess);
        BroadcastManager.AddListener<bool>(3012, OnLoginDoneCallback);
        BroadcastManager.AddListener<bool>(3036, OnUpdateArchive);
        BroadcastManager.AddListener(3017, OnUpdateUserInfo);

        _noRefreshList = true;
        // Must exist before InitList, whose width calculations all go through GetRectTransform.
        _go2RectTransfrom = new Dictionary<GameObject, RectTransform>();

        // The viewport width, taken from GameController's RectTransform, is used in every
        // visibility test.
        _screenWidth = GameController.Instance.GetComponent<RectTransform>().sizeDelta.x;
        _typeIndex2Queue = new Dictionary<int, Queue<GameObject>>();
        _topicItemInViewList = new List<TopicItem>();

        _lessonContentRect = lessonScrollRect.content;

        lessonScrollRect.onValueChanged.AddListener(OnContentScroll);
        backBtn.onClick.AddListener(OnReturnBtnClick);
        scrollToCurrentBtnGo.GetComponent<Button>().onClick.AddListener(OnScrollToCurrentClick);

        if (courseType == ECOURSES_TYPE.Main)
        {
            _coursesData = ProxyLesson.Instance.GetCoursesById("A");

            if (ProxyPlayer.Instance.ProductPermission == UserProductPermissionType.All ||
                ProxyPlayer.Instance.ProductPermission == UserProductPermissionType.ClassA)
            {
                _isPayForLesson = true;
            }
        }
        else if (courseType == ECOURSES_TYPE.Spell)
        {
            _coursesData = ProxyLesson.Instance.GetCoursesById("B");

            if (ProxyPlayer.Instance.ProductPermission == UserProductPermissionType.All ||
                ProxyPlayer.Instance.ProductPermission == UserProductPermissionType.ClassB)
            {
                _isPayForLesson = true;
            }
        }

        _topicDatas = _coursesData.Topics;
        // IsFirstInto writes the PlayerPrefs key on its first call, so it is called once here and
        // its answer is kept in _isFirstInto.
        _isFirstInto = IsFirstInto();

        Debug.Log(string.Format("完成课程数据初始化={0}", _coursesData != null));
    }

    /// <summary>
    /// Builds the slot type table, sizes the scroll content and creates the pools, then computes
    /// the range in which the current topic counts as visible.
    /// </summary>
    private void InitList()
    {
        _topicTypeIndexs = new int[_topicDatas.Length + 1];
        _topicTypeIndexs[0] = 0;
        int typeIndex = 1;

        if (courseType == ECOURSES_TYPE.Main)
        {
            for (int i = 1; i < _topicTypeIndexs.Length; i++)
            {
                if (_topicDatas[i - 1].StepType == STEP_TYPE.Normal ||
                    _topicDatas[i - 1].StepType == STEP_TYPE.Experience)
                {
                    _topicTypeIndexs[i] = typeIndex;
                }
                else if (_topicDatas[i - 1].StepType == STEP_TYPE.Review)
                {
                    // In Main, consecutive normal topics share one variant, and the variant
                    // advances only at a review topic. The formula cycles 1→2→3→4→5→1, since 5+1=6
                    // gives 6%6 + 6/6 = 1.
                    typeIndex = ((typeIndex + 1) % 6) + (typeIndex + 1) / 6;
                    _topicTypeIndexs[i] = 6;
                }
            }
        }
        else if (courseType == ECOURSES_TYPE.Spell)
        {
            for (int i = 1; i < _topicTypeIndexs.Length; i++)
            {
                if (_topicDatas[i - 1].StepType == STEP_TYPE.Normal ||
                    _topicDatas[i - 1].StepType == STEP_TYPE.Experience)
                {
                    _topicTypeIndexs[i] = typeIndex;
                    // In Spell, each normal or experience topic takes the current variant and then
                    // advances it, so neighbours differ, e.g. codes 1,2,3,4,5,1. Review topics get
                    // 6 without advancing.
                    typeIndex = ((typeIndex + 1) % 6) + (typeIndex + 1) / 6;
                }
                else if (_topicDatas[i - 1].StepType == STEP_TYPE.Review)
                {
                    _topicTypeIndexs[i] = 6;
                }
            }
        }

        // Width sum, e.g. experience 400 + topics 300, 300 and 250 + plate 500 = 1750.
        _lessonContentWidth = GetRectTransform(experienceClassPfb).sizeDelta.x;
        for (int i = 0; i < _topicDatas.Length; i++)
        {
            if (_topicDatas[i].StepType == STEP_TYPE.Normal || _topicDatas[i].StepType == STEP_TYPE.Experience)
            {
                _lessonContentWidth += GetRectTransform(normalClassPfb[_topicTypeIndexs[i + 1] - 1]).sizeDelta.x;
            }
            else if (_topicDatas[i].StepType == STEP_TYPE.Review)
            {
                _lessonContentWidth += GetRectTransform(reviewClassPfb).sizeDelta.x;
            }
        }

        _lessonContentWidth += GetRectTransform(developingPlatePfb).sizeDelta.x;

        _lessonContentRect.sizeDelta = new Vector2(_lessonContentWidth, _lessonContentRect.sizeDelta.y);

        for (int i = 0; i < normalClassPfb.Length; i++)
        {
            if (_typeIndex2Queue.ContainsKey(i + 1) == false)
            {
                _typeIndex2Queue.Add(i + 1, new Queue<GameObject>());
            }
        }

        // The review pool key is one past the normal variant count, which equals the review type
        // code 6 when there are five variants.
        int reviewIndex = _typeIndex2Queue.Keys.Count + 1;

        if (_typeIndex2Queue.ContainsKey(reviewIndex) == false)
        {
            _typeIndex2Queue.Add(reviewIndex, new Queue<GameObject>());
        }

        // GetCurrentTopicPosX must run first, because it resolves the _currentLocation that
        // GetCurrentPfbWidth reads.
        float itemPosX = GetCurrentTopicPosX();
        float pfbWidth = GetCurrentPfbWidth();

        // The cuts are normalized positions: at the left cut the item's left edge is just entering
        // at the viewport's right side, and at the right cut its right edge is leaving on the
        // left. With centre 1000, width 200, viewport 800 and content 3000: left =
        // (1000-800-100)/2200 ≈ 0.045 and right = 1100/2200 = 0.5.
        _showCurrentLeftCut = (itemPosX - _screenWidth - pfbWidth / 2) / (_lessonContentWidth - _screenWidth);
        _showCurrentRightCut = (itemPosX + pfbWidth / 2) / (_lessonContentWidth - _screenWidth);
    }

    public override void OnStop()
    {
        base.OnStop();

        // StopCurSound stops only the sound last started through PlaySound.
        StopCurSound();
    }

    public override void OnPause()
    {
        base.OnPause();
        StopCurSound();
    }


    /// <summary>
    /// Undoes Init's listeners and button hooks, destroys the two singleton items, completes any
    /// pending login loading indicator and saves the learning record. The pool queues are emptied;
    /// the pooled GameObjects are not destroyed in this method.
    /// </summary>
    public override void OnDestroy()
    {
        BroadcastManager.RemoveListener<bool>(1306, SetHandleable);
        BroadcastManager.RemoveListener<string, object, object>(1308, GetCustomEvent);
        BroadcastManager.RemoveListener<bool>(3035, OnLessonPaySuccess);
        BroadcastManager.RemoveListener<bool>(3012, OnLoginDoneCallback);
        BroadcastManager.RemoveListener<bool>(3036, OnUpdateArchive);
        BroadcastManager.RemoveListener(3017, OnUpdateUserInfo);

        backBtn.onClick.RemoveAllListeners();
        scrollToCurrentBtnGo.GetComponent<Button>().onClick.RemoveAllListeners();

        _go2RectTransfrom = null;
        bgScrollRect = null;
        lessonScrollRect = null;
        experienceClassPfb = null;
        reviewClassPfb = null;
        developingPlatePfb = null;
        normalClassPfb = null;
        _coursesData = null;
        _topicDatas = null;
        _topicItemInViewList = null;
        _lessonContentRect = null;

        if (_developingPlateObj)
        {
            Destroy(_developingPlateObj);
        }

        if (_experienceClassObj)
        {
            Destroy(_experienceClassObj);
        }

        if (_waitUpdateArchive != null)
        {
            _waitUpdateArchive.Complete();
        }

        foreach (KeyValuePair<int, Queue<GameObject>> pair in _typeIndex2Queue)
        {
            pair.Value.Clear();
        }

        LocalLearningRecord.Instance.SaveLearnRecordPrefs();
    }

    /// <summary>
    /// Loads BGM_Level2 from the audio/bgm bundle, stores the clip on ProxyPlayer as the current
    /// background music and plays it; a failed load only logs.
    /// </summary>
    private void PlayBGM()
    {
        string bgmName = "BGM_Level2";

        Callback<AssetItem> finish = (assetItem) =>
        {
            if (assetItem == null)
            {
                return;
            }

            if (assetItem.AssetStage == EASSETSTAGE.LOAD_DONE)
            {
                ProxyPlayer.Instance.curBGM = assetItem.AssetObjectDic[bgmName] as AudioClip;
                AudioManager.Instance.PlayMusic(ProxyPlayer.Instance.curBGM);
                AudioManager.Instance.PlayMusic();
            }
            else
            {
                Debug.LogError("背景音乐加载失败 " + assetItem.AssetBundleName);
            }
        };

        var commandAssets = new AssetItem("audio/bgm", bgmName).SetHotUpdate(true).SetFinishCallBack(finish);
        ResourcesManager.Instance.Load(commandAssets);
    }

    /// <summary>
    /// Re-evaluates the paid flag, resetting it first so that a lost permission is noticed. It then
    /// either rebuilds the view around a freshly computed location or only rebinds data on the
    /// items already shown.
    /// </summary>
    private void RefreshList(bool isLocation = true)
    {
        _isPayForLesson = false;

        if (courseType == ECOURSES_TYPE.Main)
        {
            if (ProxyPlayer.Instance.ProductPermission == UserProductPermissionType.All ||
                ProxyPlayer.Instance.ProductPermission == UserProductPermissionType.ClassA)
            {
                _isPayForLesson = true;
            }
        }
        else
        {
            if (ProxyPlayer.Instance.ProductPermission == UserProductPermissionType.All ||
                ProxyPlayer.Instance.ProductPermission == UserProductPermissionType.ClassB)
            {
                _isPayForLesson = true;
            }
        }

        if (isLocation)
        {
            // Every visible item goes back to its pool, and _currentLocation is cleared so that
            // GetLocationTopicId recomputes it under the new permission.
            while (_topicItemInViewList.Count > 0)
            {
                TopicItem oldTopic = _topicItemInViewList[0];
                RecycleItem(oldTopic);
                _topicItemInViewList.RemoveAt(0);
            }

            _currentLocation = null;

            ScrollToCurrent();
        }
        else
        {
            foreach (TopicItem topic in _topicItemInViewList)
            {
                // Slot 0, the experience item, has no topic data, so only slots 1 and up are
                // rebound.
                if (topic.listIndex >= 1)
                {
                    topic.SetTopicData(lessonChooseRes, _topicDatas[topic.listIndex - 1]);

                    if (_topicDatas[topic.listIndex - 1].StepType == STEP_TYPE.Review && _showReport)
                    {
                        topic.ShowReviewReport();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Target of broadcast 1306. The handle flag gates the back button and the jump-back button,
    /// and it is re-enabled at the end of every ScrollToTopic.
    /// </summary>
    private void SetHandleable(bool handleAble)
    {
        _handelAble = handleAble;
    }

    /// <summary>
    /// Called on every scroll change with the normalized position. It keeps the background scroll
    /// in step, adds items on the side the view moved toward, recycles distant items and toggles
    /// the jump-back button using the cuts from InitList.
    /// </summary>
    private void OnContentScroll(Vector2 offset)
    {
        bgScrollRect.horizontalNormalizedPosition = offset.x;

        // A larger x than last time means the view moved right, so items are added on the right.
        if (_lastScrollX - offset.x < 0)
        {
            // 右移
            DrawItemRight();
        }
        else if (_lastScrollX - offset.x > 0)
        {
            // 左移
            DrawItemLeft();
        }

        ListRecycle();

        if (offset.x > _showCurrentLeftCut && offset.x < _showCurrentRightCut)
        {
            if (scrollToCurrentBtnGo.activeSelf)
            {
                scrollToCurrentBtnGo.SetActive(false);
            }
        }
        else
        {
            if (scrollToCurrentBtnGo.activeSelf == false)
            {
                scrollToCurrentBtnGo.SetActive(true);
            }
        }

        _lastScrollX = offset.x;
    }

    private void OnLessonPaySuccess(bool isSuccess)
    {
        if (isSuccess)
        {
            UIManager.Instance.CloseUI(this);
        }
    }

    /// <summary>
    /// The indicator opened here is completed by OnUpdateArchive or OnDestroy.
    /// </summary>
    private void OnLoginDoneCallback(bool isSuccess)
    {
        if (isSuccess)
        {
            _waitUpdateArchive = LoadingManager.Instance.Show(LoadingType.SIMPLE, null, null);
        }
    }

    /// <summary>
    /// After setup, a successful archive update rebuilds the list and recomputes the location, so
    /// the view follows the refreshed progress.
    /// </summary>
    private void OnUpdateArchive(bool result)
    {
        _waitUpdateArchive?.Complete();

        if (result && !_noRefreshList)
        {
            RefreshList();
        }
    }

    /// <summary>
    /// User info updates only rebind the visible items, which also re-reads the paid flag, and do
    /// not move the view.
    /// </summary>
    private void OnUpdateUserInfo()
    {
        if (!_noRefreshList)
        {
            RefreshList(false);
        }
    }

    public override void OnBackPressed()
    {
        OnReturnBtnClick();
    }

    /// <summary>
    /// Guarded by the handle flag and clears it before opening the main menu, so repeated taps do
    /// nothing; this page closes only after the menu has loaded.
    /// </summary>
    private void OnReturnBtnClick()
    {
        if (_handelAble == false) return;

        _handelAble = false;

        BroadcastManager.Broadcast<bool>(1306, _handelAble);

        UIManager.Instance.OpenUI(EUITYPE.MainMenu, delegate(UIBase uiBase)
        {
            UIManager.Instance.CloseUI(this);
        });
    }

    /// <summary>
    /// The handle flag stays cleared until ScrollToTopic re-enables it at its end.
    /// </summary>
    private void OnScrollToCurrentClick()
    {
        if (_handelAble == false) return;

        _handelAble = false;

        if (courseType == ECOURSES_TYPE.Main)
        {
            UmengHandle.Instance.Event(UmengEvent.ztcourse_back);
        }
        else
        {
            UmengHandle.Instance.Event(UmengEvent.zrcourse_back);
        }

        ScrollToCurrent();
    }

    /// <summary>
    /// Dispatches broadcast 1308 by event name.
    /// </summary>
    private void GetCustomEvent(string eventName, object param1, object param2)
    {
        // param1 is the tapped item's slot index: 0 opens the experience chooser, and n ≥ 1 refers
        // to _topicDatas[n-1].
        if (eventName.Equals("TopicClick"))
        {
            BroadcastManager.Broadcast<bool>(1306, false);

            int typeIndex;

            // If param1 cannot be converted, handling is re-enabled and the tap is dropped; a
            // negative value is only logged.
            try
            {
                typeIndex = Convert.ToInt32(param1);

                if (typeIndex < 0)
                {
                    Debug.Log("传递参数小于0，错误");
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e);
                BroadcastManager.Broadcast<bool>(1306, true);
                return;
            }

            UIIntent intent;

            if (typeIndex == 0)
            {
                if (courseType == ECOURSES_TYPE.Main)
                {
                    intent = new UIIntent(EUITYPE.TopicExperienceChoose);
                }
                else
                {
                    intent = new UIIntent(EUITYPE.SpellExperienceChoose);
                }

                intent.PutExtra("CourseType", courseType.ToString());
            }
            else
            {
                // Refreshes are blocked because the page is about to close, and the tapped topic
                // is stored as the course's learning record before leaving.
                _noRefreshList = true;
                XMDebug.Log("课程页检查 >>>>>>>>>>>>>>>>>>>>>");
                XMDebug.Log("_coursesData",_coursesData);
                XMDebug.Log("_topicDatas",_topicDatas[typeIndex - 1],typeIndex);

                LocalLearningRecord.Instance.SetCourseRecord(_coursesData.Id, _topicDatas[typeIndex - 1].Id);

                if (_topicDatas[typeIndex - 1].StepType == STEP_TYPE.Review)
                {
                    GameController.Instance.BeginStep(_topicDatas[typeIndex - 1], _topicDatas[typeIndex - 1].StepDatas[0]);
                    UIManager.Instance.CloseUI(this);
                    return;
                }

                if (courseType == ECOURSES_TYPE.Main)
                {
                    intent = new UIIntent(EUITYPE.TopicStepChoose);
                }
                else
                {
                    intent = new UIIntent(EUITYPE.SpellStepChoose);
                }

                intent.PutExtra("type", courseType.ToString());
                intent.PutExtra("topicData", _topicDatas[typeIndex - 1]);
            }

            intent.LoadDoneCallback = delegate(UIBase uiBase)
            {
                UIManager.Instance.CloseUI(this);
            };

            UIManager.Instance.OpenUI(intent);

            // On a first visit the guide clips started by ShowFirstIntoGuide are cut off by
            // stopping all sounds.
            if (_isFirstInto)
            {
                AudioManager.Instance.StopSound();
            }
        }

        if (eventName.Equals("ReviewReportClick"))
        {
            // param1 carries the review topic. The loading indicator stays up until the report
            // screen loads, after which newly drawn review items no longer show their report.
            TopicData topicData = param1 as TopicData;
            if (courseType == ECOURSES_TYPE.Main)
            {
                UmengHandle.Instance.Event(UmengEvent.ztcourse_report, topicData.Id);
            }
            else
            {
                UmengHandle.Instance.Event(UmengEvent.zrcourse_report, topicData.Id);
            }

            ProgressableCommandBase loadingCommand = LoadingManager.Instance.Show(LoadingType.SIMPLE, null, null);

            UIIntent intent = new UIIntent(EUITYPE.LearnReport);
            intent.PutExtra("topicData", topicData);
            intent.LoadDoneCallback = delegate(UIBase uibase)
            {
                loadingCommand.Complete();
                _showReport = false;
            };

            UIManager.Instance.OpenUI(intent);
        }

        if (eventName.Equals("PlaySound"))
        {
            PlaySound((string) param1, (string) param2);
        }
        
        // The first time this event arrives, a PlayerPrefs marker is written and a login prompt is
        // shown; every later time the payment flow for this course is entered directly.
        if (eventName.Equals("LessonChoose_Unlogin"))
        {
            if (PlayerPrefs.HasKey("LessonChoose_Unlogin"))
            {
                PayUIControler.Instance.DealPermissionCheckFail(GetUserInfoResultCode.NotPayed,EPAYMENTENTERWAY.BuyLessonChoose_Upgrade,_coursesData.Id);
                
                return;
            }
            else
            {
                PlayerPrefs.SetInt("LessonChoose_Unlogin",1);
            }

            AlertBtnInfo loginBtn = new AlertBtnInfo("登录", (() => { GotoLogin();}), true);
            Alert.Show("登录提示", "为了学习进度保存和多设备共享\n请先登录哦", new List<AlertBtnInfo>() { Alert.CANCEL, loginBtn}, null, TextAnchor.UpperCenter, null, true);
        }
    }

    /// <summary>
    /// Extends the visible list leftward from its leftmost item until that item lies fully left of
    /// the viewport, stopping at slot 0. An item's x is its left edge, and the content's anchored x
    /// is minus the scroll offset. For example, with offset 500 and the leftmost item at x 600 with
    /// width 200, items are added at x 400 and 200; the second has right edge 400 ≤ 500 and ends
    /// the loop.
    /// </summary>
    private void DrawItemLeft()
    {
        if (_topicItemInViewList.Count == 0)
        {
            return;
        }

        TopicItem leftItem = _topicItemInViewList[0];

        while (leftItem.itemRect.anchoredPosition.x + leftItem.itemRect.sizeDelta.x >
               Mathf.Abs(_lessonContentRect.anchoredPosition.x))
        {
            if (leftItem.listIndex <= 0)
            {
                break;
            }

            // The new item takes the type of the slot just before the current leftmost one and is
            // placed so its right edge touches that item's left edge.
            int typeIndex = _topicTypeIndexs[leftItem.listIndex - 1];
            TopicItem newTopic = GetItemPrefab(typeIndex).GetComponent<TopicItem>();
            newTopic.listIndex = leftItem.listIndex - 1;

            if (newTopic.listIndex > 0)
            {
                newTopic.SetTopicData(lessonChooseRes, _topicDatas[newTopic.listIndex - 1]);

                if (_topicDatas[newTopic.listIndex - 1].StepType == STEP_TYPE.Review && _showReport)
                {
                    newTopic.ShowReviewReport();
                }
            }

            newTopic.itemRect.anchoredPosition = new Vector2(leftItem.itemRect.anchoredPosition.x -
                                                             newTopic.itemRect.sizeDelta.x, 0);
            _topicItemInViewList.Insert(0, newTopic);

            leftItem = newTopic;
        }
    }

    /// <summary>
    /// Extends the list rightward until the rightmost item's left edge reaches the viewport's right
    /// edge (offset + screen width), so one item beyond the view stays drawn.
    /// </summary>
    private void DrawItemRight()
    {
        if (_topicItemInViewList.Count == 0)
        {
            return;
        }

        TopicItem rightItem = _topicItemInViewList[_topicItemInViewList.Count - 1];

        while (rightItem.itemRect.anchoredPosition.x < Mathf.Abs(_lessonContentRect.anchoredPosition.x) + _screenWidth)
        {
            // After the last topic slot, the developing plate is placed as slot N+1 and the method
            // returns; the plate is positioned but not added to the visible list.
            if (rightItem.listIndex == _topicTypeIndexs.Length - 1)
            {
                TopicItem endPlate = GetItemPrefab(7).GetComponent<TopicItem>();
                endPlate.itemRect.anchoredPosition = new Vector2(
                    rightItem.itemRect.anchoredPosition.x + rightItem.itemRect.sizeDelta.x, 0);
                endPlate.listIndex = rightItem.listIndex + 1;

                return;
            }

            int typeIndex = _topicTypeIndexs[rightItem.listIndex + 1];
            TopicItem newTopic = GetItemPrefab(typeIndex).GetComponent<TopicItem>();
            newTopic.listIndex = rightItem.listIndex + 1;

            if (newTopic.listIndex > 0)
            {
                newTopic.SetTopicData(lessonChooseRes, _topicDatas[newTopic.listIndex - 1]);

                if (_topicDatas[newTopic.listIndex - 1].StepType == STEP_TYPE.Review && _showReport)
                {
                    newTopic.ShowReviewReport();
                }
            }

            newTopic.itemRect.anchoredPosition =
                new Vector2(rightItem.itemRect.anchoredPosition.x + rightItem.itemRect.sizeDelta.x, 0);
            _topicItemInViewList.Add(newTopic);

            rightItem = newTopic;
        }
    }

    /// <summary>
    /// Creates and binds the item for one slot at a given left-edge position and inserts it into
    /// the visible list; used when the scroll target is not already drawn.
    /// </summary>
    private TopicItem DrawTarget(int listIndex, Vector2 anchorPos)
    {
        int typeIndex = _topicTypeIndexs[listIndex];
        TopicItem targetTopic = GetItemPrefab(typeIndex).GetComponent<TopicItem>();
        targetTopic.itemRect.anchoredPosition = anchorPos;
        targetTopic.listIndex = listIndex;

        if (targetTopic.listIndex > 0)
        {
            targetTopic.SetTopicData(lessonChooseRes, _topicDatas[targetTopic.listIndex - 1]);

            if (_topicDatas[targetTopic.listIndex - 1].StepType == STEP_TYPE.Review && _showReport)
            {
                targetTopic.ShowReviewReport();
            }
        }

        int targetIndex = 0;

        // targetIndex ends as the last position whose item lies left of the target and is then
        // bumped by one. When that equals the count, or the list is empty, the item is appended.
        for (int i = 0; i < _topicItemInViewList.Count; i++)
        {
            if (targetTopic.itemRect.anchoredPosition.x > _topicItemInViewList[i].itemRect.anchoredPosition.x)
            {
                targetIndex = i;
            }
        }

        targetIndex = targetIndex + 1;

        if (_topicItemInViewList.Count == 0 || targetIndex == _topicItemInViewList.Count)
        {
            _topicItemInViewList.Add(targetTopic);
        }
        else
        {
            _topicItemInViewList.Insert(targetIndex, targetTopic);
        }

        return targetTopic;
    }

    /// <summary>
    /// Walks backward so that RemoveAt does not shift entries not yet checked. An item is recycled
    /// when its left edge is more than its own width past the viewport's right edge, or its right
    /// edge is more than its own width before the left edge; this leaves a one-width margin on each
    /// side.
    /// </summary>
    private void ListRecycle()
    {
        if (_topicItemInViewList.Count == 0)
        {
            return;
        }

        for (int i = _topicItemInViewList.Count - 1; i >= 0; i--)
        {
            TopicItem toCheckTopic = _topicItemInViewList[i];

            if (toCheckTopic.itemRect.anchoredPosition.x - toCheckTopic.itemRect.sizeDelta.x >
                Mathf.Abs(_lessonContentRect.anchoredPosition.x) + _screenWidth)
            {
                RecycleItem(toCheckTopic);
                _topicItemInViewList.RemoveAt(i);
                continue;
            }

            if (toCheckTopic.itemRect.anchoredPosition.x + (toCheckTopic.itemRect.sizeDelta.x * 2) <
                Mathf.Abs(_lessonContentRect.anchoredPosition.x))
            {
                RecycleItem(toCheckTopic);
                _topicItemInViewList.RemoveAt(i);
                continue;
            }
        }
    }

    /// <summary>
    /// Slot 0 and slot N+1 are singletons that are only hidden; every other slot goes to the pool
    /// for its type code.
    /// </summary>
    private void RecycleItem(TopicItem topicItem)
    {
        if (topicItem == null)
        {
            Debug.Log("回收对象为空！");
            return;
        }

        if (topicItem.listIndex == 0)
        {
            // 体验关
            topicItem.gameObject.SetActive(false);
            return;
        }

        if (topicItem.listIndex == _topicTypeIndexs.Length)
        {
            // 专项攻克示意板
            topicItem.gameObject.SetActive(false);
            return;
        }

        int typeIndex = _topicTypeIndexs[topicItem.listIndex];

        if (_typeIndex2Queue.ContainsKey(typeIndex))
        {
            _typeIndex2Queue[typeIndex].Enqueue(topicItem.gameObject);
            topicItem.gameObject.SetActive(false);
        }
    }

    private void ScrollToCurrent()
    {
        // Stopping inertia first means leftover velocity cannot carry the content away from the
        // position set next.
        lessonScrollRect.StopMovement();
        _currentLocation = GetLocationTopicId();
        ScrollToTopic(_currentLocation);
    }

    /// <summary>
    /// Computes the target's centre x by summing prefab widths from the experience item onward,
    /// positions the content, then makes sure the target item exists and fills both sides around
    /// it.
    /// </summary>
    private void ScrollToTopic(string topicId)
    {
        int targetIndex = 0;
        float targetPosX = GetRectTransform(experienceClassPfb).sizeDelta.x;
        float targetPfbWidth = GetRectTransform(experienceClassPfb).sizeDelta.x;
        if (topicId != string.Empty)
        {
            float tempWidth = 0;

            for (int i = 0; i < _topicDatas.Length; i++)
            {
                if (_topicDatas[i].Id == topicId)
                {
                    if (_topicDatas[i].StepType == STEP_TYPE.Normal || _topicDatas[i].StepType == STEP_TYPE.Experience)
                    {
                        targetPfbWidth = GetRectTransform(normalClassPfb[_topicTypeIndexs[i + 1] - 1]).sizeDelta.x;
                    }
                    else if (_topicDatas[i].StepType == STEP_TYPE.Review)
                    {
                        targetPfbWidth = GetRectTransform(reviewClassPfb).sizeDelta.x;
                    }

                    // Adding half the target's width gives its centre: experience 400 plus two
                    // earlier topics of 300 gives 400+600+150 = 1150 for a 300-wide target.
                    targetPosX += targetPfbWidth / 2;
                    targetIndex = i + 1;
                    break;
                }

                if (_topicDatas[i].StepType == STEP_TYPE.Normal || _topicDatas[i].StepType == STEP_TYPE.Experience)
                {
                    tempWidth = GetRectTransform(normalClassPfb[_topicTypeIndexs[i + 1] - 1]).sizeDelta.x;
                }
                else if (_topicDatas[i].StepType == STEP_TYPE.Review)
                {
                    tempWidth = GetRectTransform(reviewClassPfb).sizeDelta.x;
                }

                targetPosX += tempWidth;
            }
        }
        else
        {
            // An empty id targets half the experience width, which is the experience item's
            // centre.
            targetPosX /= 2;
        }

        // Three cases: near the end the position is derived from the full content width, near the
        // start the offset is 0, and otherwise the centre is placed mid-screen. For example,
        // centre 1150 with screen 800 gives anchored x -750.
        if (targetPosX + _screenWidth / 2 >= _lessonContentWidth)
        {
            _lessonContentRect.anchoredPosition = new Vector2(-(_lessonContentWidth - _screenWidth / 2), 0);
        }
        else if (targetPosX < _screenWidth / 2)
        {
            _lessonContentRect.anchoredPosition = Vector2.zero;
        }
        else
        {
            _lessonContentRect.anchoredPosition = new Vector2(-(targetPosX - _screenWidth / 2), 0);
        }

        // The background follows the new normalized position, and _lastScrollX is reset so the
        // next scroll event compares against it.
        _lastScrollX = lessonScrollRect.horizontalNormalizedPosition;
        bgScrollRect.horizontalNormalizedPosition = _lastScrollX;

        // Distant items are recycled before the search, so only an item still near the new view
        // can be reused as the target.
        ListRecycle();

        bool exist = false;

        foreach (var topic in _topicItemInViewList)
        {
            if (topic.listIndex == targetIndex)
            {
                _currentObject = topic.transform;
                exist = true;
            }
        }

        if (exist == false)
        {
            // DrawTarget takes the left edge, which is the centre minus half the width.
            _currentObject = DrawTarget(targetIndex, new Vector2(targetPosX - targetPfbWidth / 2, 0))
                .transform;
        }

        DrawItemLeft();
        DrawItemRight();

        // Re-enables handling that the back and jump-back buttons cleared.
        if (!_handelAble)
        {
            _handelAble = true;
        }
    }

    /// <summary>
    /// Centre x of the current location, using the same width sum as ScrollToTopic, or the
    /// experience item's centre when the location is empty. It also resumes music and caches
    /// _currentLocation as side effects.
    /// </summary>
    private float GetCurrentTopicPosX()
    {
        AudioManager.Instance.ContinueMusic();

        _currentLocation = GetLocationTopicId();

        float result;

        if (_currentLocation.Equals(string.Empty) == false)
        {
            result = GetRectTransform(experienceClassPfb).sizeDelta.x;

            float tempWidth = 0;
            float targetWidth = 0;

            for (int i = 0; i < _topicDatas.Length; i++)
            {
                if (_topicDatas[i].Id == _currentLocation)
                {
                    if (_topicDatas[i].StepType == STEP_TYPE.Normal || _topicDatas[i].StepType == STEP_TYPE.Experience)
                    {
                        targetWidth = GetRectTransform(normalClassPfb[_topicTypeIndexs[i + 1] - 1]).sizeDelta.x;
                    }
                    else if (_topicDatas[i].StepType == STEP_TYPE.Review)
                    {
                        targetWidth = GetRectTransform(reviewClassPfb).sizeDelta.x;
                    }

                    result += targetWidth / 2;
                    break;
                }

                if (_topicDatas[i].StepType == STEP_TYPE.Normal || _topicDatas[i].StepType == STEP_TYPE.Experience)
                {
                    tempWidth = GetRectTransform(normalClassPfb[_topicTypeIndexs[i + 1] - 1]).sizeDelta.x;
                }
                else if (_topicDatas[i].StepType == STEP_TYPE.Review)
                {
                    tempWidth = GetRectTransform(reviewClassPfb).sizeDelta.x;
                }

                result += tempWidth;
            }
        }
        else
        {
            result = GetRectTransform(experienceClassPfb).sizeDelta.x / 2;
        }

        return result;
    }

    /// <summary>
    /// Width of the current location's prefab chosen by its type code: 6 is review, 0 is experience
    /// and anything else is a normal variant. An id that is not found falls back to the first
    /// topic, and no location gives the experience width.
    /// </summary>
    private float GetCurrentPfbWidth()
    {
        if (_currentLocation != null && _currentLocation.Equals(string.Empty) == false)
        {
            int targetIndex = 0;

            for (int i = 0; i < _topicDatas.Length; i++)
            {
                if (_topicDatas[i].Id == _currentLocation)
                {
                    targetIndex = i;
                    break;
                }
            }

            if (_topicTypeIndexs[targetIndex + 1] == 6)
            {
                return GetRectTransform(reviewClassPfb).sizeDelta.x;
            }
            else if (_topicTypeIndexs[targetIndex + 1] == 0)
            {
                return GetRectTransform(experienceClassPfb).sizeDelta.x;
            }
            else
            {
                return GetRectTransform(normalClassPfb[_topicTypeIndexs[targetIndex + 1] - 1]).sizeDelta.x;
            }
        }

        return GetRectTransform(experienceClassPfb).sizeDelta.x;
    }

    /// <summary>
    /// Returns an active item for a type code. Codes 0 and 7 are lazily created singletons; codes 1
    /// to 6 come from their pool or are instantiated under the content, with 6 using the review
    /// prefab and the others normalClassPfb[code-1]. Any other code logs an error.
    /// </summary>
    private GameObject GetItemPrefab(int typeIndex)
    {
        GameObject resultObj;

        switch (typeIndex)
        {
            case 0:
                if (_experienceClassObj == null)
                {
                    _experienceClassObj = Instantiate(experienceClassPfb, _lessonContentRect);
                }

                resultObj = _experienceClassObj;
                break;
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
                if (_typeIndex2Queue[typeIndex].Count > 0)
                {
                    resultObj = _typeIndex2Queue[typeIndex].Dequeue();
                }
                else
                {
                    if (typeIndex == 6)
                    {
                        resultObj = Instantiate(reviewClassPfb, _lessonContentRect);
                    }
                    else
                    {
                        resultObj = Instantiate(normalClassPfb[typeIndex - 1], _lessonContentRect);
                    }
                }

                break;
            case 7:
                if (_developingPlateObj == null)
                {
                    _developingPlateObj = Instantiate(developingPlatePfb, _lessonContentRect);
                }

                resultObj = _developingPlateObj;
                break;
            default:
                Debug.LogError("未取到资源对象" + typeIndex);
                resultObj = null;
                break;
        }

        resultObj.SetActive(true);

        return resultObj;
    }

    /// <summary>
    /// TV版——设置课程选择FocusItem所属滚动条
    /// </summary>
    private void SetTVFitScrollModule(GameObject go)
    {
        // Points every FocusItemForScroller under the given object at lessonScrollRect.
        FocusItemForScroller[] scrollFocusItems = go.GetComponentsInChildren<FocusItemForScroller>();

        foreach (FocusItemForScroller focus in scrollFocusItems)
        {
            focus.SetBelongScrollRect(lessonScrollRect);
        }
    }

    /// <summary>
    /// Looks up and caches a GameObject's RectTransform, and returns null without caching when it
    /// has none.
    /// </summary>
    private RectTransform GetRectTransform(GameObject target)
    {
        if (target.GetComponent<RectTransform>() == null)
        {
            Debug.Log("此对象没有RectTransform组件");
            return null;
        }

        if (_go2RectTransfrom.ContainsKey(target) == false)
        {
            _go2RectTransfrom.Add(target, target.GetComponent<RectTransform>());
        }

        return _go2RectTransfrom[target];
    }

    private void StopCurSound()
    {
        if (string.IsNullOrEmpty(_curSoundName) == false)
        {
            AudioManager.Instance.StopSound(_curSoundName);
        }
    }

    private void PlaySound(string assetName, string soundName,bool overlay = false, Callback<AudioClip> callBack = null)
    {
        // Remembered so that OnStop and OnPause can stop this sound.
        _curSoundName = soundName;
        AudioManager.Instance.PlaySound(assetName, soundName, overlay, null);
    }

    /// <summary>
    /// Resolves the location only when none is cached. Paid users or those in the experience period
    /// go to GetScrollTarget; others go to the first topic once any topic of course "C1" or "C2"
    /// has been passed, and otherwise to the experience item (empty string). An empty result is
    /// cached as well.
    /// </summary>
    private string GetLocationTopicId()
    {
        if (_currentLocation == null)
        {
            _currentLocation = string.Empty;

            if (_isPayForLesson || ProxyPlayer.Instance.IsInExperienceDate())
            {
                _currentLocation = GetScrollTarget();
            }
            else
            {
                if (IsAnyTopicFreeComplete())
                {
                    _currentLocation = _topicDatas[0].Id;
                }
            }
        }

        return _currentLocation;
    }

    /// <summary>
    /// Prefers the course's current topic. Otherwise it looks up the last archived id for this
    /// course type as a step and takes the topic that owns it; that topic's id is returned only if
    /// it is in this course and not marked Developing, otherwise the result is empty.
    /// </summary>
    private string GetScrollTarget()
    {
        var topicData = _coursesData.GetCurrentTopic();

        if (topicData != null)
        {
            return topicData.Id;
        }

        string targetTopicIndex;
        string targetTopicId;

        if (courseType == ECOURSES_TYPE.Main)
        {
            targetTopicId = ArchiveManager.Instance.LastThemeId;
        }
        else
        {
            targetTopicId = ArchiveManager.Instance.LastNaturalId;
        }

        if (string.IsNullOrEmpty(targetTopicId))
        {
            return string.Empty;
        }

        string belongTopicId = ProxyLesson.Instance.GetStepById(targetTopicId)?.BelongTopicId;
        
        bool isExist = false;
        int belongTopicIndex = 0;

        for (int i = 0; i < _topicDatas.Length; i++)
        {
            if (_topicDatas[i].Id.Equals(belongTopicId))
            {
                isExist = true;
                belongTopicIndex = i;
                break;
            }
        }

        if(string.IsNullOrEmpty(belongTopicId) == false && isExist == true && _topicDatas[belongTopicIndex].Developing == false)
        {
            targetTopicIndex = belongTopicId;
        }
        else
        {
            targetTopicIndex = string.Empty;
        }

        return targetTopicIndex;
    }

    /// <summary>
    /// Returns true as soon as any topic of course "C1" (Main) or "C2" (Spell) reports that it has
    /// been passed.
    /// </summary>
    private bool IsAnyTopicFreeComplete()
    {
        string courseId;

        if (courseType == ECOURSES_TYPE.Main)
        {
            courseId = "C1";
        }
        else
        {
            courseId = "C2";
        }

        CoursesData courseData = ProxyLesson.Instance.GetCoursesById(courseId);

        foreach (var topicData in courseData.Topics)
        {
            if (topicData.HadPassed())
            {
                return true;
            }
        }
        return false;
    }

    private void GotoLogin()
    {
        // Without network only a toast is shown; otherwise the login page opens and an analytics
        // event is logged.
        if (CmdNetStageWarring.CheckNetStage() == false)
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        
        LoginManager.Instance.OpenLoginPage();
        UmengHandle.Instance.Event(UmengEvent.Login_open, "登录提示弹窗_课程页");
    }
}
