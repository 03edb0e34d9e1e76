/*
 * Controls the share panel at the end of the report. It shows the test date and a button
 * background for the step type, and enables sharing only when the player is logged in and the
 * server navigation's studyShare switch is on. A per-user PlayerPrefs entry holding the last
 * "yyyyMMdd" share date decides whether the daily first-share badge shows. A successful share
 * requests the first-share bonus, whose reply arrives as the "GetFirstShareBonus" custom event; it
 * shows toasts, stores today's date and may open the coin UI.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityFramework;

public class UILearnReportShare : MonoBehaviour
{
    /// <summary>
    /// The user id is appended to this prefix, so each account keeps its own last-share date.
    /// </summary>
    private const string StudyShareDayLocalSaveKey = "StudyShareDayLocalSaveKey";

    [SerializeField] private Image _shareBtnBg;
    [SerializeField] private Sprite _reviewShareBtnBg;
    [SerializeField] private Button _shareBtn;
    [SerializeField] private Text _testDay;
    [SerializeField] private Image _firstShareImg;
    
    private string _topicId;
    private string _topicTitle;

    public NavigationSwitch _studyShare;
    private bool _isEveryDayFirstShare;
    
    private STEP_TYPE _isType;
    /// <summary>
    /// The custom-event listener lives for the component's whole lifetime and is removed
    /// unconditionally in OnDestroy.
    /// </summary>
    private void Start() {
        BroadcastManager.AddListener<string, object, object>(BroadcastType.CustomEvent, OnCustomEvent);
    }
    private void OnDestroy() {
        // The button and share-result listeners are added in SetShareFunActive, which runs only
        // when _studyShare is set, so they are removed under the same condition.
        if (_studyShare != null) {
            _studyShare = null;
            _shareBtn.onClick.RemoveListener(OnClickLearnReportShare);
            BroadcastManager.RemoveListener<bool>(BroadcastType.ShareResult, ShareRetult);
        }
        
        BroadcastManager.RemoveListener<string, object, object>(BroadcastType.CustomEvent, OnCustomEvent);
    }

    /// <summary>
    /// _isType and _isEveryDayFirstShare must be set before UpdateView, because SetShareFunActive
    /// reads both.
    /// </summary>
    public void InitData(STEP_TYPE type, string topicId, string topicTitle, DateTime testDay) {
        _topicId = topicId;
        _topicTitle = topicTitle;
        _isEveryDayFirstShare = GetISEveryDayFirstShare();
        _isType = type;
        // With no navigation data, _studyShare stays null and UpdateView turns sharing off.
        if (ProxyNetData.Instance.navigation != null) {
            _studyShare = ProxyNetData.Instance.navigation.studyShare;
        }
        
        UpdateView(type, testDay);
    }

    private void UpdateView(STEP_TYPE type, DateTime testDay) {
        _testDay.text = "测试时间：" + testDay.ToString("yyyy-MM-dd");
     
        // Review only swaps the button background; Experience hides the button here, and
        // SetShareFunActive hides it again.
        if (type == STEP_TYPE.Review) {
            _shareBtnBg.sprite = _reviewShareBtnBg;
        } else if (type == STEP_TYPE.Experience) {
            _shareBtn.gameObject.SetActive(false);
        }
        
        if (ProxyPlayer.Instance.IsLogin) {
            if (_studyShare != null && _studyShare.bSwitch)
            {
                SetShareFunActive();
            }else
            {
                SetShareFunUnActive();
            }
        }else
        {
            SetShareFunUnActive();
        }
    }

    /// <summary>
    /// The click and share-result listeners are added for every step type, including Experience,
    /// whose button stays hidden.
    /// </summary>
    void SetShareFunActive()
    {
        if (_isType == STEP_TYPE.Experience) {
            _shareBtn.gameObject.SetActive(false);
            _firstShareImg.gameObject.SetActive(false);
        } else {
            _shareBtn.gameObject.SetActive(true);
            if (_isEveryDayFirstShare) {
                _firstShareImg.gameObject.SetActive(true);
            } else {
                _firstShareImg.gameObject.SetActive(false);
            }
        }
        _shareBtn.onClick.AddListener(OnClickLearnReportShare);
        BroadcastManager.AddListener<bool>(BroadcastType.ShareResult, ShareRetult);  
    }

    void SetShareFunUnActive()
    {
        _firstShareImg.gameObject.SetActive(false);
        _shareBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Checks run in order: teenager mode, then network, and only then is the platform picker
    /// opened.
    /// </summary>
    void OnClickLearnReportShare()
    {
        if (ProxyPlayer.Instance.IsEnterTeenagerMode)
        {
            Toast.Show("已开启青少年模式，无法使用该功能");
            return;
        }
        else
        {
            if (CmdNetStageWarring.CheckNetStage()== false)
            {
                CmdNetStageWarring.ShowNoneNetWorkToast();
                return;
            }

            // The callback reads _studyShare only when a platform is picked, building a web-page
            // share from the navigation's image, title, link and description.
            ShareUtil.OpenShareWindow(
                (platform) =>
                {
                    ShareContent content = new ShareContent();
                    content.SetShareType(EShareType.WebPage);
                    content.SetImageUrl(_studyShare.ImageURL);
                    content.SetTitle(ReSetShareTitle(_studyShare.Title));
                    string url = _studyShare.link;
                    // Topic id and user id are each encrypted and encoded, then appended to the
                    // link with '&'.
                    url += "&topic_id=" + CmdRequestData.AESEncryptAndEncode(_topicId) + "&uid=" + CmdRequestData.AESEncryptAndEncode(ProxyPlayer.Instance.UserAccountInfo.Id);
                    content.SetUrl(url);
                    content.SetDescribe(_studyShare.desc);
                    ShareManager.Instance.Share(platform, content);
                }
            );
        }
    }

    /// <summary>
    /// Replaces the {nickname}, {day} and {course} placeholders. With name "Tom" and 12 learning
    /// days, "{nickname} studied {day} days" becomes "Tom studied 12 days". {course} becomes the
    /// course title, a space and the topic title; it starts with a space when no course is found.
    /// An empty template returns "".
    /// </summary>
    private string ReSetShareTitle(string shareTitle)
    {
        if (string.IsNullOrEmpty(shareTitle))
        {
            return "";
        }

        string nickName = ProxyPlayer.Instance.UserAccountInfo.UserName;
        if(string.IsNullOrEmpty(nickName)) {
            nickName = "小宝贝";
        }
        shareTitle = shareTitle.Replace("{nickname}", nickName);

        string learnDay = ProxyPlayer.Instance.UserAccountInfo.GameInfo.LearnDaysNumber.ToString();
        shareTitle = shareTitle.Replace("{day}", learnDay);
            
        CoursesData coursesData = ProxyLesson.Instance.GetBelongCourses(_topicId);
        string coursesName = "";
        if (coursesData != null) {
            coursesName = coursesData.Title;
        }
        string levelStr =  coursesName + " " + _topicTitle;
        shareTitle = shareTitle.Replace("{course}", levelStr);
        Debug.Log($"shareLearnReportTitle-->{shareTitle}");
        return shareTitle;
    }
    /// <summary>
    /// Any successful share requests the bonus; the server's answer is handled in OnCustomEvent.
    /// </summary>
    private void ShareRetult(bool isSucce) {
        if (isSucce) {
            ProxyNetData.Instance.GetFirstShareBonus(ProxyPlayer.Instance.UserAccountInfo.PAuth);
        }
    }

    #region 首次分享
    /// <summary>
    /// Returns true when nothing is stored for this user or the stored "yyyyMMdd" differs from
    /// today's, for example a date saved yesterday.
    /// </summary>
    private bool GetISEveryDayFirstShare() {
        String KEY = StudyShareDayLocalSaveKey + ProxyPlayer.Instance.UserAccountInfo.Id;
        string lastShareDate = PlayerPrefs.GetString(KEY);
        if (string.IsNullOrEmpty(lastShareDate)) {
            //无保存日期
            return true;
        }
        String currentDate = DateTime.Now.ToString("yyyyMMdd");
        if (!lastShareDate.Equals(currentDate)) {
            //与上次保存的日期不一样
            return true;
        }
        return false;
    }

    //保存日期
    private void SaveEveryDayFirstShareDate() {
        string KEY = StudyShareDayLocalSaveKey + ProxyPlayer.Instance.UserAccountInfo.Id;
        String date = DateTime.Now.ToString("yyyyMMdd");
        Debug.Log("学习报告-分享,保存每日首次分享日期. uid:" + KEY + "date:" + date);
        PlayerPrefs.SetString(KEY, date);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// param1 is unboxed to an int result code, and param2 to a coin count only for code 1. Other
    /// keys and other codes are ignored.
    /// </summary>
    private void OnCustomEvent(string key, object param1, object param2) {
        switch (key) {
            case "GetFirstShareBonus": {
                int code = (int)param1;
                switch (code) {
                    //访问过于频繁
                    case -100: {
                        Toast.Show("访问过于频繁，请稍后重试。");
                        break;
                    }
                    //用户已经拿了领取今天的奖励
                    case -101: {
                        // This check runs before RemoveFristShareMark stores today's date, so the
                        // toast appears only when today's date was not already saved.
                        if (IsShowNotFirstShareTip()) {
                            Toast.Show("您今天已领取，请明天再来。");
                        }
                        RemoveFristShareMark();
                        break;
                    }
                    //领取奖励成功
                    case 1: {
                        RemoveFristShareMark();
                        //获取奖励
                        int coin = (int)param2;
                        OpenCoinGetUI(coin);
                        break;
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Same rule as GetISEveryDayFirstShare, with a missing key checked through HasKey and counted
    /// as not shared today.
    /// </summary>
    private bool IsShowNotFirstShareTip() {
        string key = StudyShareDayLocalSaveKey + ProxyPlayer.Instance.UserAccountInfo.Id;
        if (PlayerPrefs.HasKey(key)) {
            String time = PlayerPrefs.GetString(key);
            string currentTime = DateTime.Now.ToString("yyyyMMdd");
            if (!currentTime.Equals(time)) {
                return true;
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Hides the badge, clears the flag and persists today's date, so the badge stays hidden for
    /// the rest of the day.
    /// </summary>
    private void RemoveFristShareMark() {
        _firstShareImg.gameObject.SetActive(false);
        _isEveryDayFirstShare = false;
        SaveEveryDayFirstShareDate();
    }
    #endregion
    
    /// <summary>
    /// Treats CoinTotal as the value after the bonus: a total of 150 and a bonus of 20 give from =
    /// 130 and to = 150.
    /// </summary>
    void OpenCoinGetUI(int getCoin) {
        int to = ProxyPlayer.Instance.UserAccountInfo.GameInfo.CoinTotal;
        int from = to - getCoin;
        
        UIIntent intent =  new UIIntent(EUITYPE.CoinGet);
        intent.PutExtra("from", from);
        intent.PutExtra("to", to);
        UIManager.Instance.OpenUI(intent);
    }
}
