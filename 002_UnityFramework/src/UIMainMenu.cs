/*
 * Drives the app's main menu screen. OnCreate scales the layout to the screen, wires the buttons,
 * coupon event and broadcasts, and brings back the post-purchase click hints stored in
 * PlayerPrefs. OnVisible then loads the background music and draws the user bar. Each navigation
 * handler checks the shared HandleAble flag and the network, clears the flag, opens the target UI,
 * and in that UI's open callback either sets the flag back or closes this menu. A purchase arrives
 * as an intent extra, which opens the unlock tip. The BD_UNLOCK_LESSON broadcast then plays the
 * star animation, and after it the hints are shown and the account's PAuth is saved so the next
 * OnCreate can restore them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityFramework;
using Random = UnityEngine.Random;

/// <summary>
/// Lifecycle overrides from UIBase run the setup and teardown: OnCreate, OnVisible,
/// GetIntentHandle, OnBackPressed and OnDestroy.
/// </summary>
public class UIMainMenu : UIBase
{
    [SerializeField] private Button userInfoBarBtn;
    [SerializeField] private Button parentCenterBtn;
    [SerializeField] private Button animaCityBtn;
    [SerializeField] private Button activityBtn;
    [SerializeField] private Button upgradeBtn;
    /// <summary>
    /// hasBuy, notBuy and couponIcon are switched by RefreshUserInfo from the product permission;
    /// couponIcon is also switched by OnRefreshCouponList.
    /// </summary>
    [SerializeField] private GameObject hasBuy;
    [SerializeField] private GameObject notBuy;
    [SerializeField] private GameObject couponIcon;
    [SerializeField] private Button HelpBtn;
    [SerializeField] private Button GMBtn;
    [SerializeField] private Transform bgImg;
    [SerializeField] private Transform allElements;
    [SerializeField] private Button topicCourseBtn;
    [SerializeField] private Button learningParadiseBtn;
    [SerializeField] private Button phonicBtn;
    [SerializeField] private GameObject loggedInBar;
    [SerializeField] private Text userTitle;
    [SerializeField] private TitleIcon titleIcon;
    [SerializeField] private Slider learnProgress;
    [SerializeField] private Text ProgressText;
    [SerializeField] private GameObject NotLoggedInBar;
    [SerializeField] private AudioClip welcomeAudio;
    /// <summary>
    /// Key/clip pairs that PlayClickBtnSound and StopClickBtnSound search by key; the first match
    /// wins.
    /// </summary>
    [SerializeField] private BtnAudio[] btnAudioList;
    [SerializeField] private AnimClip starAC;
    /// <summary>
    /// ShowStarEffect reads element 0 as the state of the whole group, so this array and
    /// clickHintInTopicBtn must each hold at least one object.
    /// </summary>
    [SerializeField] private GameObject[] clickHintInPhonicBtn;
    [SerializeField] private GameObject[] clickHintInTopicBtn;
    [SerializeField] private Sprite alreadyBuyed;

    /// <summary>
    /// Set to true in OnCreate; RefreshUserInfo offers the experience-activate tip only while this
    /// is true.
    /// </summary>
    [NonSerialized]
    public bool IsNeedCheckExperienceActivate;
    
    private Sprite _upgradeOriginal = null;
    private string _animaCityUrl;
    private bool isPortrait;
    /// <summary>
    /// Input gate read by the click handlers. It is cleared when a navigation starts and set again
    /// in the open callback, by SetHandleAble via broadcast, or after the star effect.
    /// RefreshUserInfo writes the backing field directly, which has the same effect.
    /// </summary>
    private bool HandleAble { get { return _handelAble; } set { _handelAble = value; } }
    private bool _visible = false;
    public bool Visible { get { return _visible; } }
    private Callback _guideFinishCallback;
    private string[] _curLevelsGet;
    /// <summary>
    /// PhonicShowEffect and TopicShowEffect are PlayerPrefs keys for the per-button hint counters,
    /// and they also act as the button keys in GetCoursePrefix and GetStudyRecord.
    /// </summary>
    const string PhonicShowEffect = "PhonicShowEffect";
    const string TopicShowEffect = "TopicShowEffect";
    /// <summary>
    /// PlayerPrefs key that holds the PAuth of the account for which ShowStarEffect last granted
    /// the hints.
    /// </summary>
    const string PayedPauth = "PayedPauth";
    public override void OnCreate()
    {
        base.OnCreate();        
        // Every new menu instance starts out allowed to show the experience-activate tip.
        IsNeedCheckExperienceActivate = true;
        InitUIScale();
        StopClickBtnSound();
        // With an alpha threshold of 0.3, taps on pixels of these irregular button images whose
        // alpha is below 0.3 pass through instead of clicking.
        phonicBtn.GetComponent<Image>().alphaHitTestMinimumThreshold = 0.3f;
        learningParadiseBtn.GetComponent<Image>().alphaHitTestMinimumThreshold = 0.3f;
        topicCourseBtn.GetComponent<Image>().alphaHitTestMinimumThreshold = 0.3f;
        // When the network check fails, the navigation coroutine is not started. Anima city and
        // activity are hidden, while upgradeBtn keeps its state from the editor.
        if (CmdNetStageWarring.CheckNetStage())
        {
            StartCoroutine(InitMainMenuNav());
        }
        else
        {
            animaCityBtn.gameObject.SetActive(false);
            activityBtn.gameObject.SetActive(false);
        }

        userInfoBarBtn.onClick.AddListener(OnUserInfoBarClick);
        activityBtn.onClick.AddListener(OnActivityClick);
        parentCenterBtn.onClick.AddListener(OnParentCenterClick);
        animaCityBtn.onClick.AddListener(OnAnimaCityClick);
        
        upgradeBtn.onClick.AddListener(OnUpgradeClick);
        HelpBtn.onClick.AddListener(OnHelpBtnClick);
        GMBtn.onClick.AddListener((() => { UIManager.Instance.OpenUI(EUITYPE.GM); }));
        phonicBtn.onClick.AddListener(OnPhonicClick);
        learningParadiseBtn.onClick.AddListener(OnLearningParadiseClick);
        topicCourseBtn.onClick.AddListener(OnTopicCourseClick);
        
        
        // Removing the handler before adding it keeps one subscription if OnCreate runs again
        // while an earlier one is still registered.
        ProxyCoupon.RefreshCouponListEvent-=OnRefreshCouponList;
        ProxyCoupon.RefreshCouponListEvent+=OnRefreshCouponList;
        // These four broadcasts are removed in OnDestroy. BT_USERINFO_CHANGE is added in OnVisible
        // instead.
        BroadcastManager.AddListener((ushort)EBroadcastType.BT_MAINMENU_MUSIC, PlayWelcomeSound);
        BroadcastManager.AddListener<bool>((ushort)EBroadcastType.BT_ORIENTATION_CHANGE, ChangePortrait);
        BroadcastManager.AddListener<bool>((ushort)EBroadcastType.BT_MAINMENU_HANDLEALBE, SetHandleAble);
        BroadcastManager.AddListener<UserProductPermissionType>((ushort)EBroadcastType.BD_UNLOCK_LESSON, UnlockLessonTip);
        // Hints come back only for the account whose PAuth was saved by ShowStarEffect. Missing
        // counters are set to 0, and a hint group is shown only while its counter is above zero.
        if (PlayerPrefs.HasKey(PayedPauth))
        {
            if (PlayerPrefs.GetString(PayedPauth).Equals(ProxyPlayer.Instance.UserAccountInfo.PAuth))
            {

                if (!PlayerPrefs.HasKey(TopicShowEffect))
                {
                    PlayerPrefs.SetInt(TopicShowEffect, 0);
                }
                if (!PlayerPrefs.HasKey(PhonicShowEffect))
                {
                    PlayerPrefs.SetInt(PhonicShowEffect, 0);
                }
                if (PlayerPrefs.GetInt(PhonicShowEffect) > 0)
                {
                    foreach (var item in clickHintInPhonicBtn)
                    {
                        item.SetActive(true);
                    }
                }
                if (PlayerPrefs.GetInt(TopicShowEffect) > 0)
                {
                    foreach (var item in clickHintInTopicBtn)
                    {
                        item.SetActive(true);
                    }
                }
            }
            // Runs whenever PayedPauth exists, even when the saved PAuth belongs to another
            // account.
            PlayerPrefs.Save();
        }
        _visible = true;
        HandleAble = true;
        // Frees unreferenced assets and forces a full garbage collection each time the menu is
        // created, which can cost a frame hitch.
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        ProxyCoupon.RefreshCouponListEvent -= OnRefreshCouponList;
        userInfoBarBtn.onClick.RemoveListener(OnUserInfoBarClick);
        activityBtn.onClick.RemoveListener(OnActivityClick);
        parentCenterBtn.onClick.RemoveListener(OnParentCenterClick);
        animaCityBtn.onClick.RemoveListener(OnAnimaCityClick);
        upgradeBtn.onClick.RemoveListener(OnUpgradeClick);
        phonicBtn.onClick.RemoveListener(OnPhonicClick);
        learningParadiseBtn.onClick.RemoveListener(OnLearningParadiseClick);
        topicCourseBtn.onClick.RemoveListener(OnTopicCourseClick);
        // The GM handler is an anonymous lambda with no reference to pass to RemoveListener, so
        // all of GMBtn's listeners are cleared.
        GMBtn.onClick.RemoveAllListeners();
        // Stops InitMainMenuNav if it is still waiting for navigation data.
        StopAllCoroutines();
        BroadcastManager.RemoveListener((ushort)EBroadcastType.BT_MAINMENU_MUSIC, PlayWelcomeSound);
        BroadcastManager.RemoveListener((ushort)EBroadcastType.BT_USERINFO_CHANGE, RefreshUserInfo);
        BroadcastManager.RemoveListener<bool>((ushort)EBroadcastType.BT_ORIENTATION_CHANGE, ChangePortrait);
        BroadcastManager.RemoveListener<bool>((ushort)EBroadcastType.BT_MAINMENU_HANDLEALBE, SetHandleAble);
        BroadcastManager.RemoveListener<UserProductPermissionType>((ushort)EBroadcastType.BD_UNLOCK_LESSON, UnlockLessonTip);
        _visible = false;
    }

    public override void OnVisible()
    {
        base.OnVisible();
        LoadBgm();
        RefreshUserInfo();
        // Subscribed here rather than in OnCreate, so user info refreshes only after the menu has
        // first become visible.
        BroadcastManager.AddListener((ushort)EBroadcastType.BT_USERINFO_CHANGE, RefreshUserInfo);
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        // The extra is expected to be a string[]. If the cast fails, levels is null, nothing is
        // logged, and OnBuySucessed still receives null.
        if (intent.ExistExtra("addbuylevels"))
        {
            var levels = intent.GetExtra("addbuylevels") as string[];
            if (levels != null && levels.Length > 0)
            {
                Debug.Log("新增购买" + string.Join(",", levels));
            }

            // The unlock tip opens after a 0.2 second delay, not in this call.
            Util.Delay(this, 0.2f, () => { OnBuySucessed(levels); });
        }
        // "firstopen" resets both hint counters to 0 (only when their keys already exist) and
        // hides every hint object.
        if (intent.ExistExtra("firstopen"))
        {
            if (PlayerPrefs.HasKey(TopicShowEffect))
            {
                PlayerPrefs.SetInt(TopicShowEffect, 0);
            }
            if (PlayerPrefs.HasKey(PhonicShowEffect))
            {
                PlayerPrefs.SetInt(PhonicShowEffect, 0);
            }
            PlayerPrefs.Save();
            foreach (var item in clickHintInPhonicBtn)
            {
                item.SetActive(false);
            }
            foreach (var item in clickHintInTopicBtn)
            {
                item.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 初始化场景UI大小
    /// </summary>
    void InitUIScale()
    {

        // The background uses cover scaling and the element layer uses fit scaling. Example with
        // root 1920x1080 (ratio 1.78): a 2400x1080 background (ratio 2.22) is scaled by height,
        // 1080/1080 = 1, and overflows sideways. A 1920x1200 element layer (ratio 1.6) is also
        // scaled by height, 1080/1200 = 0.9, to 1728x1080, so it fits.
        Vector2 bgSize = bgImg.GetComponent<RectTransform>().sizeDelta;
        Vector2 allEleSize = allElements.GetComponent<RectTransform>().sizeDelta;
        float uiRatio = UIRoot.UIRootSize.x / UIRoot.UIRootSize.y;
        if (bgSize.x / bgSize.y > uiRatio)
        {
            bgImg.localScale = Vector3.one * (UIRoot.UIRootSize.y / bgSize.y);
        }
        else
        {
            bgImg.localScale = Vector3.one * (UIRoot.UIRootSize.x / bgSize.x);
        }

        if (allEleSize.x / allEleSize.y > uiRatio)
        {
            allElements.localScale = Vector3.one * (UIRoot.UIRootSize.x / allEleSize.x);
        }
        else
        {
            allElements.localScale = Vector3.one * (UIRoot.UIRootSize.y / allEleSize.y);
        }
    }
    /// <summary>
    /// Asks for confirmation. Confirm quits the application and cancel only closes the alert.
    /// </summary>
    public override void OnBackPressed()
    {
        Alert.Show("确定退出" + GameManager.Instance.ProductName + "吗？", "",
            new List<AlertBtnInfo>
            {
                new AlertBtnInfo("确定", (() => { Application.Quit(); } ), true),
                new AlertBtnInfo("取消", (() => {}), true)
            }, null, TextAnchor.UpperCenter, null);
    }

    /// <summary>
    /// Applies the server navigation switches to the anima city, activity and upgrade buttons and
    /// keeps the anima city link. If the data is not there yet, the buttons are hidden and
    /// WaitUntil checks again every frame until it arrives.
    /// </summary>
    public IEnumerator InitMainMenuNav()
    {
        if (ProxyNetData.Instance.navigation != null)
        {
            animaCityBtn.gameObject.SetActive(ProxyNetData.Instance.navigation.indexCartoon.bSwitch);
            _animaCityUrl = ProxyNetData.Instance.navigation.indexCartoon.link;
            activityBtn.gameObject.SetActive(ProxyNetData.Instance.navigation.indexActivity.bSwitch);
            upgradeBtn.gameObject.SetActive(ProxyNetData.Instance.navigation.indexBuy.bSwitch);
        }
        else
        {
            animaCityBtn.gameObject.SetActive(false);
            activityBtn.gameObject.SetActive(false);
            upgradeBtn.gameObject.SetActive(false);
            yield return new WaitUntil(() => { return ProxyNetData.Instance.navigation != null; });
            animaCityBtn.gameObject.SetActive(ProxyNetData.Instance.navigation.indexCartoon.bSwitch);
            _animaCityUrl = ProxyNetData.Instance.navigation.indexCartoon.link;
            activityBtn.gameObject.SetActive(ProxyNetData.Instance.navigation.indexActivity.bSwitch);
            upgradeBtn.gameObject.SetActive(ProxyNetData.Instance.navigation.indexBuy.bSwitch);
        }
    }
    /// <summary>
    /// Keeps the finish callback and cancels any repeating StartPlayGuideSound call set up by
    /// StartDelayPlayGuideSound.
    /// </summary>
    public void ShowGuide(Callback finishCb=null)
    {
        _guideFinishCallback = finishCb;
        CancelInvoke("StartPlayGuideSound");
    }
    private void RefreshUserInfo()
    {
        // The login state picks which of the two user bars is shown; the level fields below are
        // filled either way.
        loggedInBar.SetActive(ProxyPlayer.Instance.IsLogin);
        NotLoggedInBar.SetActive(!ProxyPlayer.Instance.IsLogin);
        var user = ProxyPlayer.Instance.UserAccountInfo;

        titleIcon.SetLevelId(user.GameInfo.LevelId);
        userTitle.text = user.GameInfo.LevelName;
        LevelData levelData;
        // Each level whose Star threshold is at or below StarTotal overwrites the bar, so the last
        // qualifying entry in enumeration order wins. Example with thresholds {1:0, 2:10, 3:25}
        // and 14 stars: level 2 gives (14-10)/(25-10) = 0.267 and "4/15". With 30 stars and no
        // level 4, the bar is full and shows "25/25".
        foreach (var leveldata in ConfigurationManager.Instance.levelDatas)
        {
            levelData = ConfigurationManager.Instance.levelDatas[leveldata.Key];
            if (user.GameInfo.StarTotal >= levelData.Star)
            {
                if (ConfigurationManager.Instance.levelDatas.ContainsKey(leveldata.Key + 1))
                {
                    learnProgress.value = (float)(user.GameInfo.StarTotal - levelData.Star) / (ConfigurationManager.Instance.levelDatas[leveldata.Key + 1].Star - levelData.Star);
                    ProgressText.text = (user.GameInfo.StarTotal - levelData.Star) + "/" + (ConfigurationManager.Instance.levelDatas[leveldata.Key + 1].Star - levelData.Star);
                }
                else
                {
                    learnProgress.value = 1f;
                    ProgressText.text = levelData.Star + "/" + levelData.Star;
                }
            }
        }
        // The coupon icon is shown only when some product is still unowned and a logged-in user
        // has an active coupon.
        if (ProxyPlayer.Instance.ProductPermission == UserProductPermissionType.All)
        {
            Debug.Log("已购买所有");
            notBuy.SetActive(false);
            hasBuy.SetActive(true);
            couponIcon.SetActive(false);
        }
        else
        {
            Debug.Log("含有未购买产品或未购买");
            if (ProxyPlayer.Instance.IsLogin && ProxyCoupon.Instance.HasActiveCoupon())
            {                
                couponIcon.SetActive(true);
            }
            else
            {
                couponIcon.SetActive(false);
            }
            notBuy.SetActive(true);
            hasBuy.SetActive(false);
        }

        // Input stays blocked until the experience-activate tip calls its close callback. If no
        // tip is needed, ShowExperienceActivateTip calls the callback at once.
        if (IsNeedCheckExperienceActivate && ProxyPlayer.Instance.IsNeedShowExperienceActivate())
        {
            _handelAble = false;
            ShowExperienceActivateTip(() =>
            {
                _handelAble = true;
            });
        }
    }

    /// <summary>
    /// ChangePortrait
    /// </summary>
    /// <param name="bo"></param>
    private void ChangePortrait(bool bo)
    {
        isPortrait = bo;
    }

    /// <summary>
    /// SetHandleAble
    /// </summary>
    /// <param name="bo"></param>
    private void SetHandleAble(bool bo)
    {
        HandleAble = bo;
    }

    /// <summary>
    /// 跳转至任务界面
    /// </summary>
    private void OnUserInfoBarClick()
    {
        // Same pattern as the other navigation buttons: ignore while busy, toast when offline,
        // lock input, then open the target UI. This menu closes only in the open callback.
        if (!HandleAble)
        {
            return;
        }
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        HandleAble = false;
        PlayClickBtnSound("TaskBar");
        UIManager.Instance.OpenUI(EUITYPE.Task, (ui) =>
        {
            HandleAble = true;
            UIManager.Instance.CloseUI(this);
            UmengHandle.Instance.Event(UmengEvent.home_task, null);
        });
    }

    /// <summary>
    /// 跳转至商店界面
    /// </summary>
    private void OnUpgradeClick()
    {
        if (!HandleAble)
        {
            return;
        }
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        HandleAble = false;
        // The store is behind the parent lock. A wrong answer unlocks input and stops; isError is
        // not read.
        UIManager.Instance.OpenUI(EUITYPE.ParentLock, (arg1) =>
            {
                var inputPswNewUI = (UIParentLock) arg1;
                if (inputPswNewUI != null)
                    inputPswNewUI.InitData(
                        delegate (bool isRight, bool isError)
                        {
                            UIManager.Instance.CloseUI(EUITYPE.ParentLock);
                            if (!isRight)
                            {
                                HandleAble = true;
                                return;
                            }
                            //跳转H5付费
                            PaymentManager.Instance.PaymentEnterWay = new PaymentEnterWay(EPAYMENTENTERWAY.BuyMainMenu);
                            UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, (ui) =>
                            {
                                HandleAble = true;
                                PayUIControler.Instance.OpenInterH5();
                            });
                        });
            }
           );
        
    }

    private void OnRefreshCouponList(List<CouponInfo> couponList)
    {
        // When everything is owned the icon is left as RefreshUserInfo set it, hidden.
        if (ProxyPlayer.Instance.ProductPermission== UserProductPermissionType.All)
        {
            return;
        }
        if (ProxyPlayer.Instance.IsLogin &&ProxyCoupon.Instance.HasActiveCoupon())
        {
            couponIcon.SetActive(true);
        }
        else
        {
            couponIcon.SetActive(false);
        }
    }

    /// <summary>
    /// 跳转至 使用帮助 界面
    /// </summary>
    private void OnHelpBtnClick()
    {
        // Help does not check or set HandleAble, so it works even while another navigation is
        // pending.
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        // Opens a native web view through the device bridge, with the question URL plus a fixed
        // tab suffix as the first argument.
        DeviceEventHandle.Instance.CallFunction("ShowWebView", new object[] { ProxyNetData.Instance.GetQuestionUrl()+ "tab=0#/", "" });
            UmengHandle.Instance.Event(UmengEvent.home_question);
    }

    /// <summary>
    /// 跳转至 家长中心界面
    /// </summary>
    private void OnParentCenterClick()
    {
        // Ignored while the orientation broadcast has reported portrait. On a correct password
        // HandleAble stays false, and the Setting open callback closes this menu.
        if (HandleAble && !isPortrait)
        {
            HandleAble = false;
            UIManager.Instance.OpenUI(EUITYPE.ParentLock, (arg1) =>
            {
                var inputPswNewUI = (UIParentLock) arg1;
                if (inputPswNewUI != null)
                    inputPswNewUI.InitData(
                        delegate (bool isRight, bool isError)
                        {
                            UIManager.Instance.CloseUI(EUITYPE.ParentLock);
                            if (!isRight)
                            {
                                HandleAble = true;
                                return;
                            }
                            UIManager.Instance.OpenUI(EUITYPE.Setting, (arg) =>
                            {
                                UIManager.Instance.CloseUI(this);
                                UmengHandle.Instance.Event(UmengEvent.home_parent);
                            });
                        });
            }
           );
        }
    }

    /// <summary>
    /// 跳转至活动界面
    /// </summary>
    private void OnActivityClick()
    {
        if (!HandleAble)
        {
            return;
        }
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        HandleAble = false;
        UIManager.Instance.OpenUI(EUITYPE.TipActivity,
            delegate(UIBase ui)
            {
                HandleAble = true;
                UmengHandle.Instance.Event(UmengEvent.home_activity);
            });
    }

    private void OnAnimaCityClick()
    {
        if (HandleAble)
        {
            if (!CmdNetStageWarring.CheckNetStage())
            {
                CmdNetStageWarring.ShowNoneNetWorkToast();
                return;
            }
            // A null or empty link leaves UIAnimaCity.URL at whatever value it already holds.
            if (_animaCityUrl != null && _animaCityUrl.Length > 0)
            {
                UIAnimaCity.URL = _animaCityUrl;
            }
            HandleAble = false;
            UIManager.Instance.OpenUI(EUITYPE.AnimaCity,
                delegate(UIBase ui)
                {
                    HandleAble = true;
                    UmengHandle.Instance.Event(UmengEvent.home_cartoon);
                });
        }
    }

    /// <summary>
    /// 跳转至合成课程列表界面
    /// </summary>
    private void OnPhonicClick()
    {
        if (!HandleAble)
        {
            return;
        }
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        HandleAble = false;
        // Ad info is requested before the lesson list opens.
        ADVSystem.LoadAdInfo();
        PlayClickBtnSound("OnPhonic");
        UIManager.Instance.OpenUI(EUITYPE.SpellLessonChoose,
            delegate(UIBase uibase)
            {
                // Opening the phonics list clears its hint counter. The hint objects themselves
                // are not hidden here.
                if (PlayerPrefs.GetInt(PhonicShowEffect) > 0)
                {
                    PlayerPrefs.SetInt(PhonicShowEffect, 0);
                    PlayerPrefs.Save();
                }
                UIManager.Instance.CloseUI(this);
            });
        // The analytics event is sent right away, not in the open callback, so it fires even if
        // the list fails to open.
        UmengHandle.Instance.Event(UmengEvent.home_course, "自然拼读");

    }
    /// <summary>
    /// 跳转至学习乐园课程列表界面
    /// </summary>
    private void OnLearningParadiseClick()
    {
        if (!HandleAble)
        {
            return;
        }
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        HandleAble = false;
        PlayClickBtnSound("OnLearningParadise");
        UIManager.Instance.OpenUI(EUITYPE.LearningParadise, (ui) =>
        {
            UIManager.Instance.CloseUI(this);
        });
        UmengHandle.Instance.Event(UmengEvent.home_course, "学习乐园");
    }

    /// <summary>
    /// 跳转至主题课程列表界面
    /// </summary>
    private void OnTopicCourseClick()
    {
        if (!HandleAble)
        {
            return;
        }
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        // Same flow as the phonics button, but for the topic list and its counter.
        ADVSystem.LoadAdInfo();
        PlayClickBtnSound("OnTopicCourse");
        UIManager.Instance.OpenUI(EUITYPE.TopicLessonChoose,
            delegate(UIBase uibase)
            {
                if (PlayerPrefs.GetInt(TopicShowEffect) > 0)
                {
                    PlayerPrefs.SetInt(TopicShowEffect, 0);
                    PlayerPrefs.Save();
                }
                UIManager.Instance.CloseUI(this);
            });
        UmengHandle.Instance.Event(UmengEvent.home_course, "主题课程");
    }

    private void OnBuySucessed(string[] levelsPayed)
    {
        // The levels are kept on the menu and also passed to the unlock tip under the
        // "levelspayed" extra.
        _curLevelsGet = levelsPayed;
        UIIntent intent = new UIIntent(EUITYPE.TipUnlockLesson);
        intent.PutExtra("levelspayed", levelsPayed);
        UIManager.Instance.OpenUI(intent);
    }
    /// <summary>
    /// 显示马上激活优惠tip
    /// </summary>
    /// <param name="endCallback"></param>
    public void ShowExperienceActivateTip(Callback endCallback)
    {
        // When the tip is needed, the callback is handed to the tip for its close and the tip is
        // marked as opened. Otherwise the callback runs at once if it is not null.
        if (ProxyPlayer.Instance.IsNeedShowExperienceActivate())
        {
            UIManager.Instance.OpenUI(EUITYPE.ExperienceActivateTip, (ui) =>
            {
                ((UIExperienceActivateTip) ui).SetCloseCallback(endCallback);
                ProxyPlayer.Instance.SetOpenedExperienceActivate();
            });
        }
        else if(endCallback!=null)
        {
            endCallback();
        }
    }
    /// <summary>
    /// Works out which course to resume for a button key, writing through the ref parameters.
    /// topicId and stepId are set only when a saved step is found. With purchases it first uses the
    /// hint counter, then the saved step, then the lowest purchased course number. Without
    /// purchases it uses the saved step, then the lowest course number among all courses.
    /// </summary>
    private void GetStudyRecord(string btnKey, ref string lCourseId, ref string topicId, ref string stepId)
    {
        string laststepid = "";
        if (btnKey.Equals(PhonicShowEffect))
        {
            laststepid = ArchiveManager.Instance.LastNaturalId;
        }
        else if (btnKey.Equals(TopicShowEffect))
        {
            laststepid = ArchiveManager.Instance.LastThemeId;
        }
        Debug.LogFormat("last step id is:{0}",laststepid);
        bool haveBuySection= ProxyPlayer.Instance.CheckSectionPayed();
        bool hasLoadStudyRecord = !string.IsNullOrEmpty(laststepid);
        bool haveFirstOpen = PlayerPrefs.GetInt(btnKey) > 0;
        if (haveBuySection)
        {
            if (haveFirstOpen)
            {
                // A positive counter decides the course directly: a PhonicShowEffect counter of 4
                // gives "B4".
                lCourseId = GetCoursePrefix(btnKey) + PlayerPrefs.GetInt(btnKey);
            }
            else
            {
                TopicStepData lastStep = ProxyLesson.Instance.GetStepById(laststepid);
                if (hasLoadStudyRecord && lastStep != null)
                {
                    lCourseId = lastStep.BelongCourseId;
                    topicId = lastStep.BelongTopicId;
                    stepId = laststepid;
                    CoursesData coursesData = ProxyLesson.Instance.GetCoursesById(lCourseId);
                    // When the saved course is already passed, it moves to the first unpassed
                    // course with the prefix, in array order. If every matching course is passed,
                    // the passed one is kept.
                    if (coursesData.HadPassed())
                    {
                        CoursesData[] allcourses = ProxyLesson.Instance.GetAllCoursesData();
                        for (int i = 0; i < allcourses.Length; i++)
                        {
                            if (allcourses[i].Id.IndexOf(GetCoursePrefix(btnKey)) >= 0 && !allcourses[i].HadPassed())
                            {
                                lCourseId = allcourses[i].Id;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    //读取不到进度
                    //最小的关卡编号
                    CoursesData[] allcourses = ProxyLesson.Instance.GetAllCoursesData();
                    // 100 is the "not found" sentinel, so course numbers of 100 or more are never
                    // chosen. Example with prefix "B" and purchased "B3", "B1", "B7": the minimum
                    // is 1, giving "B1". int.Parse throws when the rest of an id is not a plain
                    // integer.
                    int minCourseId = 100;
                    string strPrefix = GetCoursePrefix(btnKey);
                    for (int i = 0; i < allcourses.Length; i++)
                    {
                        if (HaveBuyedCourse(allcourses[i].Id))
                        {
                            if (allcourses[i].Id.Contains(strPrefix))
                            {
                                int courseId = int.Parse(allcourses[i].Id.Replace(strPrefix, ""));
                                if (courseId < minCourseId)
                                {
                                    minCourseId = courseId;
                                }
                            }
                        }
                    }
                    // When nothing qualifies, lCourseId comes back empty and an error is logged;
                    // the other ref values keep their input.
                    if (minCourseId == 100)
                    {
                        lCourseId = "";
                        Debug.LogError("未找到购买课程!");
                        return;
                    }
                    else
                    {
                        lCourseId = GetCoursePrefix(btnKey) + minCourseId;
                    }
                }
            }
        }
        else
        {
            // Same logic as the purchased branch above, except the lowest-number search is not
            // limited to purchased courses.
            TopicStepData lastStep = ProxyLesson.Instance.GetStepById(laststepid);
            if (hasLoadStudyRecord && lastStep != null)
            {
                lCourseId = lastStep.BelongCourseId;
                topicId = lastStep.BelongTopicId;
                stepId = laststepid;
                CoursesData coursesData = ProxyLesson.Instance.GetCoursesById(lCourseId);
                if (coursesData.HadPassed())
                {
                    CoursesData[] allcourses = ProxyLesson.Instance.GetAllCoursesData();
                    for (int i = 0; i < allcourses.Length; i++)
                    {
                        if (allcourses[i].Id.IndexOf(GetCoursePrefix(btnKey)) >= 0 && !allcourses[i].HadPassed())
                        {
                            lCourseId = allcourses[i].Id;
                            break;
                        }
                    }
                }
            }
            else
            {
                //读取不到进度
                //最小的关卡编号
                CoursesData[] allcourses = ProxyLesson.Instance.GetAllCoursesData();
                int minCourseId = 100;
                string strPrefix = GetCoursePrefix(btnKey);
                for (int i = 0; i < allcourses.Length; i++)
                {
                    if (allcourses[i].Id.Contains(strPrefix))
                    {
                        int courseId = int.Parse(allcourses[i].Id.Replace(strPrefix, ""));
                        if (courseId < minCourseId)
                        {
                            minCourseId = courseId;
                        }
                    }
                }
                if (minCourseId == 100)
                {
                    lCourseId = "";
                    Debug.LogError("未找到购买课程!");
                    return;
                }
                else
                {
                    lCourseId = GetCoursePrefix(btnKey) + minCourseId;
                }
            }
        }
    }
    /// <summary>
    /// Only the two hint keys map to a prefix. For any other key the prefix is "", which Contains
    /// and IndexOf match in every id.
    /// </summary>
    private string GetCoursePrefix(string key)
    {
        if (key.Equals(PhonicShowEffect))
        {
            return "B";
        }
        else if (key.Equals(TopicShowEffect))
        {
            return "A";
        }
        return "";
    }
    /// <summary>
    /// Substring test: a course counts as bought when any purchased product string occurs anywhere
    /// in its id. For example, product "B" matches "B12", and an empty product string matches every
    /// id.
    /// </summary>
    private bool HaveBuyedCourse(string courseId)
    {
        var buyedArr = ProxyPlayer.Instance.UserAccountInfo.GameInfo.PayProduct.ToArray();
        for (int i = 0; i < buyedArr.Length; i++)
        {
            if (courseId.IndexOf(buyedArr[i])>=0)
            {
                return true;
            }
        }
        return false;      
    }

    /// <summary>
    /// 进入主界面播放引导语
    /// </summary>
    private void StartDelayPlayGuideSound()
    {
        // The method is invoked by name, first after 10 seconds and then every 10 seconds, until
        // ShowGuide cancels it.
        InvokeRepeating("StartPlayGuideSound", 10f, 10f);
    }

    /// <summary>
    /// 开始播放引导语
    /// </summary>
    private void StartPlayGuideSound()
    {
    }
    /// <summary>
    /// 播放主界面音效
    /// </summary>
    private void PlayWelcomeSound()
    {
        AudioManager.Instance.PlaySound(welcomeAudio, false, 1);
    }

    /// <summary>
    /// 播放点击按钮音效
    /// </summary>
    private void PlayClickBtnSound(string key)
    {
        // When no entry has the key, a null clip is passed to PlaySound.
        AudioClip tempClip = null;
        for (int i = 0; i < btnAudioList.Length; i++)
        {
            if (btnAudioList[i].key == key)
            {
                tempClip = btnAudioList[i].clip;
                break;
            }
        }
        AudioManager.Instance.PlaySound(tempClip, false, 1, PlayOnClickBntAudioDone);
    }
    /// <summary>
    /// 停止指定按钮音效
    /// </summary>
    /// <param name="key"></param>
    private void StopClickBtnSound(string key)
    {
        AudioClip tempClip = null;
        for (int i = 0; i < btnAudioList.Length; i++)
        {
            if (btnAudioList[i].key == key)
            {
                tempClip = btnAudioList[i].clip;
                break;
            }
        }
        AudioManager.Instance.StopSound(tempClip);
    }
    //停止所有音效
    private void StopClickBtnSound()
    {
        // This overload stops every sound; OnCreate calls it so nothing keeps playing when the
        // menu opens.
        AudioManager.Instance.StopSound();
    }

    /// <summary>
    /// 播放点击按钮音效完成
    /// </summary>
    /// <param name="clip"></param>
    private void PlayOnClickBntAudioDone(AudioClip clip)
    {
    }

    /// <summary>
    /// 加载全局通用背景音乐
    /// </summary>
    void LoadBgm()
    {
        // Loads "BGM_Main" from the "audio/bgm" bundle with hot update on. The result arrives
        // asynchronously in OnBgmLoadFinish, and this runs again on each OnVisible.
        var item = new AssetItem("audio/bgm", "BGM_Main")
            .SetHotUpdate(true)
            .SetFinishCallBack(OnBgmLoadFinish);
        ResourcesManager.Instance.Load(item);
    }

    /// <summary>
    /// 加载全局通用背景音乐完成
    /// </summary>
    /// <param name="item"></param>
    void OnBgmLoadFinish(AssetItem item)
    {
        // On failure only a log is written and whatever music is playing keeps going.
        if (item.AssetStage == EASSETSTAGE.LOADED)
        {
            UnityEngine.Object temp;
            if (item.AssetObjectDic.TryGetValue("BGM_Main", out temp))
            {
                ProxyPlayer.Instance.curBGM = temp as AudioClip;
                // With music switched off the clip still plays, at volume 0, so turning the switch
                // on later only needs a volume change.
                if (ProxyPlayer.Instance.MusicSwitch)
                {
                    AudioManager.Instance.SetMusicVolume(1f);
                }
                else
                {
                    AudioManager.Instance.SetMusicVolume(0f);
                }
                AudioManager.Instance.PlayMusic(ProxyPlayer.Instance.curBGM);
                AudioManager.Instance.PlayMusic();
            }
        }
        else
        {
            Debug.Log("Load BGM Fail");
        }
    }

    //解锁单个课程得星
    public void UnlockLessonTip(UserProductPermissionType type)
    {
       
        // Handles BD_UNLOCK_LESSON by starting the star effect and closing the unlock tip that
        // OnBuySucessed opened.
        ShowStarEffect(type);
        UIManager.Instance.CloseUI(EUITYPE.TipUnlockLesson);
    }

    /// <summary>
    /// Hides any visible hints, locks input, and plays the shared "Access" clip on starAC's second
    /// child (so starAC needs at least two children) plus the clip for the unlocked product. Types
    /// other than All, ClassA and ClassB get only the shared clip.
    /// </summary>
    public void ShowStarEffect(UserProductPermissionType productType)
    {
        if (clickHintInPhonicBtn[0].activeSelf)
        {
            foreach (var item in clickHintInPhonicBtn)
            {
                item.SetActive(false);
            }
        }
        if (clickHintInTopicBtn[0].activeSelf)
        {
            foreach (var item in clickHintInTopicBtn)
            {
                item.SetActive(false);
            }
        }
        HandleAble = false;
        starAC.gameObject.SetActive(true);
        starAC.transform.GetChild(1).GetComponent<AnimClip>().Play("Access");
        switch (productType)
        {
            case UserProductPermissionType.All:
                starAC.Play("All");
                break;
            case UserProductPermissionType.ClassA:
                starAC.Play("Topic");
                break;
            case UserProductPermissionType.ClassB:
                starAC.Play("Phonics");
                break;
        }
        // After 3 seconds the effect is hidden and the hints for the unlocked product are shown.
        // The PAuth is saved so that OnCreate restores them for this account, and then input is
        // unlocked.
        Util.Delay(transform, 3f, () => {
            starAC.gameObject.SetActive(false);
            switch (productType)
            {
                case UserProductPermissionType.All:
                    foreach (var item in clickHintInPhonicBtn)
                    {
                        item.SetActive(true);
                    }
                    foreach (var item in clickHintInTopicBtn)
                    {
                        item.SetActive(true);
                    }
                    break;
                case UserProductPermissionType.ClassA:                    
                    foreach (var item in clickHintInTopicBtn)
                    {
                        item.SetActive(true);
                    }
                    break;
                case UserProductPermissionType.ClassB:                    
                    foreach (var item in clickHintInPhonicBtn)
                    {
                        item.SetActive(true);
                    }
                    break;
            }
            PlayerPrefs.SetString(PayedPauth, ProxyPlayer.Instance.UserAccountInfo.PAuth);
            PlayerPrefs.Save();
            HandleAble = true;
        });

    }

    //获取新解锁关卡中的最小关卡
    private int GetMinimumLevel(string[] levelNames)
    {
        // Every name must be a decimal integer and the array must not be empty, or int.Parse or
        // levels[0] throws. Example: ["12","3","7"] returns 3.
        int[] levels = new int[levelNames.Length];
        for (int i = 0; i < levelNames.Length; i++)
        {
            levels[i] = int.Parse(levelNames[i]);
        }
        int min = levels[0];
        for (int i = 0; i < levels.Length; i++)
        {
            if (min > levels[i])
            {
                min = levels[i];
            }
        }
        return min;
    }
    int textAnim = 1;
}
