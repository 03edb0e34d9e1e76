/*
 * Shows the parent center learning report: the user's name, learned word, day and sentence counts,
 * four ability scores, an optional ad banner and a share button. UpdateView reads all values from
 * the shared player, lesson and network data singletons. It runs on OnShow, and again after a
 * successful login or archive update while the page is active. Sharing checks teenager mode and
 * the network, then opens a platform picker. It builds a link with the encrypted user id and
 * current topic id and passes it to a screenshot prefab instance, which is destroyed when sharing
 * finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using System.Collections.Generic;

/// <summary>
/// 家长中心 学习报告页
/// </summary>
public class ReportPage : SettingSubPage
{
    #region Field

    [SerializeField]
    private GameObject PrefabScreenShot;

    [SerializeField]
    private ScrollRect _ScrollView;

    [SerializeField]
    private UserHead _head;

    [SerializeField]
    private Text _learningDayTitle;

    [SerializeField]
    private Text _learningDayLabel;

    [SerializeField]
    private Text _wordCountTitle;

    [SerializeField]
    private Text _wordCountLabel;

    [SerializeField]
    private Text _patternTitle;

    [SerializeField]
    private Text _patternLabel;

    [SerializeField]
    private Text _abilityTitle;

    [SerializeField]
    private LessonProgressItem _mainLessonProgress;

    [SerializeField]
    private LessonProgressItem _natureLessonProgress;

    [SerializeField]
    private PerformanceSlider _listenSlider;

    [SerializeField]
    private PerformanceSlider _speakSlider;

    [SerializeField]
    private PerformanceSlider _readSlider;

    [SerializeField]
    private PerformanceSlider _writeSlider;

    /// <summary>
    /// Indexed in parallel with the knowledge types array in UpdateView, so its order (listen,
    /// speak, read, write) must match that array.
    /// </summary>
    private PerformanceSlider[] _abilityList;

    [SerializeField]
    private Text _nameLabel;

    [SerializeField]
    private Button _shareBtn;

    [SerializeField]
    private Button _adBtn;

    [SerializeField]
    private RawImage _adImage;

    private GameObject _shareObject;
    #endregion

    #region MonoBehaviour Function

    void Awake()
    {
        InitView();
        AddEvents();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }

    #endregion

    void InitView()
    {
        _listenSlider.SetType("listening");
        _readSlider.SetType("reading");
        _speakSlider.SetType("speaking");
        _writeSlider.SetType("writing");
        // Reordering this array without the types array in UpdateView would show scores on the
        // wrong slider.
        _abilityList = new PerformanceSlider[] { _listenSlider, _speakSlider, _readSlider, _writeSlider };
        UIExtensionScript.HideScrollBar(_ScrollView);
    }

    #region Public Function
    /// <summary>
    /// Each show refreshes the data and resets both lesson progress items to level index 0.
    /// </summary>
    public override void OnShow()
    {
        UpdateView();
        _mainLessonProgress.SelectLevel(0);
        _natureLessonProgress.SelectLevel(0);
    }

    public override void UpdateView()
    {
        _nameLabel.text = ProxyPlayer.Instance.UserAccountInfo.UserName + "的学习报告";
        _wordCountLabel.text = ProxyPlayer.Instance.UserAccountInfo.GameInfo.LearnWordsNumber.ToString();
        _learningDayLabel.text = ProxyPlayer.Instance.UserAccountInfo.GameInfo.LearnDaysNumber.ToString();
        _patternLabel.text = ProxyPlayer.Instance.UserAccountInfo.GameInfo.LearnSentenceNumber.ToString();

        Dictionary<EARCHIVE_KNOWLEDGE_TYPE, int> knowledgeScore = ProxyLesson.Instance.GetKnowLedgeAllTypeScore();
        EARCHIVE_KNOWLEDGE_TYPE[] types = new EARCHIVE_KNOWLEDGE_TYPE[]
        {
            EARCHIVE_KNOWLEDGE_TYPE.Listen, EARCHIVE_KNOWLEDGE_TYPE.Speak,
            EARCHIVE_KNOWLEDGE_TYPE.Read, EARCHIVE_KNOWLEDGE_TYPE.Write
        };
        // A score type missing from the dictionary shows 0 and puts the slider in its no-data
        // state; for example, if only Listen and Read are present, the Speak and Write sliders
        // show 0 with no data.
        for (int i = 0; i < types.Length; i++)
        {
            if (knowledgeScore.ContainsKey(types[i]))
            {
                _abilityList[i].SetScore(knowledgeScore[types[i]]);
            }
            else
            {
                _abilityList[i].SetScore(0);
                _abilityList[i].SetNoData(true);
            }
        }

        // The ad image is made visible only once its picture arrives in the callback; with no
        // report ad configured it is hidden.
        if (ProxyNetData.Instance.ParentCenterAd != null && ProxyNetData.Instance.ParentCenterAd.ReportAD != null)
        {
            ProxyNetData.Instance.ParentCenterAd.ReportAD.GetPic((Texture2D texture2D) =>
             {
                 _adImage.gameObject.SetActive(true);
                 _adImage.texture = texture2D;
             });
        }
        else
        {
            _adImage.gameObject.SetActive(false);
        }

        // The share button is visible only when navigation data exists and its parentShareRecord
        // switch is on; every other case hides it.
        if (ProxyNetData.Instance.navigation != null)
        {
            if (ProxyNetData.Instance.navigation.parentShareRecord != null && ProxyNetData.Instance.navigation.parentShareRecord.bSwitch)
            {
                _shareBtn.gameObject.SetActive(true);
            }
            else
            {
                _shareBtn.gameObject.SetActive(false);
            }
        }
        else
        {
            _shareBtn.gameObject.SetActive(false);
        }

    }
    #endregion

    #region Event Handle Function


    private void AddEvents()
    {
        _adBtn.onClick.AddListener(OnAdBtnClick);
        _shareBtn.onClick.AddListener(OnShareBtnClick);
        BroadcastManager.AddListener<bool>(TaskEvent.LoginDone, OnLoginDone);
        BroadcastManager.AddListener<bool>(TaskEvent.UpdateArchiveDone, OnUpdateArchiveResult);
    }

    private void RemoveEvents()
    {
        _adBtn.onClick.RemoveListener(OnAdBtnClick);
        _shareBtn.onClick.RemoveListener(OnShareBtnClick);
        BroadcastManager.RemoveListener<bool>(TaskEvent.LoginDone, OnLoginDone);
        BroadcastManager.RemoveListener<bool>(TaskEvent.UpdateArchiveDone, OnUpdateArchiveResult);
    }

    void OnLoginDone(bool result)
    {
        // Events are ignored while the page is inactive; OnShow refreshes it when it is shown
        // again.
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (result)
        {
            UpdateView();
            _mainLessonProgress.SelectLevel(0);
            _natureLessonProgress.SelectLevel(0);
        }
    }

    private void OnUpdateArchiveResult(bool result)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (result)
        {
            UpdateView();
            _mainLessonProgress.SelectLevel(0);
            _natureLessonProgress.SelectLevel(0);
        }
    }
    #endregion


    void OnShareBtnClick()
    {
        // Teenager mode is checked before the network, so its toast wins if both apply.
        if (ProxyPlayer.Instance.IsEnterTeenagerMode)
        {
            Toast.Show("已开启青少年模式，无法使用该功能");
            return;
        }
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        // Logs an analytics event, then opens the platform picker, whose choice arrives in
        // OnShareCallback.
        UmengHandle.Instance.Event(UmengEvent.parent_report_share, null);
        ShareUtil.OpenShareWindow(OnShareCallback);
    }

    private void OnAdBtnClick()
    {
        UmengHandle.Instance.Event(UmengEvent.parent_report_ad, null);
        BroadcastManager.Broadcast<string, object, object>(VIEWEVENT.VIEW_CUSTOM_EVENT, "Setting_ShowWeChatGuide", null, null);
    }

    void OnShareCallback(ESharePlatform type)
    {
        // Same share record that UpdateView checked before showing the button.
        NavigationSwitch studyShare = ProxyNetData.Instance.navigation.parentShareRecord;
        studyShare.GetPic((Texture2D texture2D) =>
         {
             ShareContent shareContent = new ShareContent();

             string topicId;
             string lastStepId = ArchiveManager.Instance.LastStepId;
             // With no last step yet, the share falls back to topic "A1-1"; otherwise the topic
             // comes from the step lookup and is null if the step is unknown.
             if (string.IsNullOrEmpty(lastStepId))
             {
                 topicId = "A1-1";
                 lastStepId = "A1-1-1";
             }
             else
             {
                 topicId = ProxyLesson.Instance.GetStepById(lastStepId)?.BelongTopicId;
             }
             
             shareContent.SetDescribe(studyShare.desc);

             // The user id and topic id are each passed through AESEncryptAndEncode and appended
             // as query parameters.
             string url = studyShare.link + "?uid=" + CmdRequestData.AESEncryptAndEncode(ProxyPlayer.Instance.UserAccountInfo.Id) + "&topic_id=" + CmdRequestData.AESEncryptAndEncode(topicId);
             shareContent.SetUrl(url);
             // The prefab is created at scene root and given the share picture; the completion
             // callback destroys it and clears _shareObject.
             _shareObject = GameObject.Instantiate(PrefabScreenShot, null);
             _shareObject.GetComponent<ReportShare>().SetAdTexture(texture2D);
             _shareObject.GetComponent<ScreenShot>().ShotToShare(type, shareContent, () =>
             {
                 GameObject.Destroy(_shareObject);
                 _shareObject = null;
             });
         });
    }
}
