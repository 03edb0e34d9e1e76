/*
 * Displays the parent account panel: profile labels, login method, phone binding controls, an ad
 * picture, a coupon entry and a trial end date. Awake sets up the coupon area and wires six button
 * listeners. Start then fills everything through UpdateView, which is public so it can be run
 * again to refresh, and OnDestroy removes the listeners. Most data is read from the ProxyPlayer
 * and ProxyNetData singletons. Edit, logout and phone binding broadcast string commands on the
 * SETTING_PAGE message channel, while the ad and coupon buttons open a web view or a UI page
 * directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class MyAccountDisplayPage : MonoBehaviour
{
    /// 滚动面板
    [SerializeField] private ScrollRect _scrollRect;

    /// <summary>
    /// 头像
    /// </summary>
    [SerializeField] private UserHead _userHead;

    [SerializeField] private Text _nickTitle;//昵称
    [SerializeField] private Text _birthTitle;//生日
    [SerializeField] private Text _sexTitle;//性别

    [SerializeField] private Text _sexLabel;//性别
    [SerializeField] private Text _ageLabel;//年龄
    [SerializeField] private Text _nickLabel;//昵称

    [SerializeField] private Image _qqIcon;
    [SerializeField] private Image _weChatIcon;
    [SerializeField] private Image _mobileIcon;
    [SerializeField] private Text _loginTypeLabel;
    [SerializeField] private Button _editBtn;

    [SerializeField] private Button _exitBtn;//退出当前账户
    [SerializeField] private Button _bindMobileBtn;
    [SerializeField] private Text _bindMobileLabel;
    [SerializeField] private Button _unBindMobileBtn;
    [SerializeField] private Text _idLabel;

    [SerializeField] private GameObject _yhqContainer;
    [SerializeField] private Button _yhqBtn;
    [SerializeField] private Button _adBtn;
    [SerializeField] private RawImage _adImage;

    [SerializeField] private Text _experienceDateLabel;
    [SerializeField] private GameObject _experienceDateObj;

    private void Awake()
    {
        InitView();
        AddEvents();
    }

    private void Start()
    {
        UpdateView();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }

    private void InitView()
    {
        // The area is shown only when couponCheck.bSwitch is exactly false. If navigation is null,
        // the null-conditional yields null, which does not equal false, so the area is hidden.
        _yhqContainer.SetActive(ProxyNetData.Instance.navigation?.couponCheck.bSwitch == false);
    }

    public void UpdateView()
    {
        UserAccountInfo userAccountInfo = ProxyPlayer.Instance.UserAccountInfo;
        // Profile labels, login type and binding controls update only when account info exists.
        // Otherwise they keep their previous text.
        if (userAccountInfo != null)
        {
            _nickLabel.text = userAccountInfo.UserName;
            _ageLabel.text = GetAgeByBirthday(userAccountInfo.Birthday);
            _sexLabel.text = GetSexString(userAccountInfo.UserSex);

            _idLabel.text = "ID:" + userAccountInfo.Id;
            SetLoginType();
            InitBindMobile();
        }

        if (ProxyNetData.Instance.ParentCenterAd != null && ProxyNetData.Instance.ParentCenterAd.MyAD != null)
        {
            // The image appears only once the texture arrives. Without a MyAD it is hidden at
            // once.
            ProxyNetData.Instance.ParentCenterAd.MyAD.GetPic((Texture2D texture2D) =>
            {
                _adImage.gameObject.SetActive(true);
                _adImage.texture = texture2D;
            });
        }
        else
        {
            _adImage.gameObject.SetActive(false);
        }

        // The trial date shows only for users without full permission who are still inside the
        // trial period. ExperienceDueDate is turned into a string, parsed by
        // TimeUtility.GetDateTime, then printed in year.month.day form.
        if (ProxyPlayer.Instance.ProductPermission != UserProductPermissionType.All && ProxyPlayer.Instance.IsInExperienceDate())
        {
            DateTime date = TimeUtility.GetDateTime(ProxyPlayer.Instance.UserAccountInfo.GameInfo.ExperienceDueDate.ToString());
            _experienceDateLabel.text = date.ToString("yyyy.MM.dd");
            _experienceDateObj.SetActive(true);
        }
        else
        {
            _experienceDateObj.SetActive(false);
        }
    }

    private void AddEvents()
    {
        _editBtn.onClick.AddListener(OnEditBtnClick);
        _exitBtn.onClick.AddListener(OnExitBtnClick);
        _bindMobileBtn.onClick.AddListener(OnBindMobileClick);
        _unBindMobileBtn.onClick.AddListener(OnUnBindMobileClick);
        _adBtn.onClick.AddListener(OnAdBtnClick);
        _yhqBtn.onClick.AddListener(OnOpenYHQClick);
    }

    private void RemoveEvents()
    {
        _editBtn.onClick.RemoveListener(OnEditBtnClick);
        _exitBtn.onClick.RemoveListener(OnExitBtnClick);
        _bindMobileBtn.onClick.RemoveListener(OnBindMobileClick);
        _unBindMobileBtn.onClick.RemoveListener(OnUnBindMobileClick);
        _adBtn.onClick.RemoveListener(OnAdBtnClick);
        _yhqBtn.onClick.RemoveListener(OnOpenYHQClick);
    }

    /// <summary>
    /// 修改点击函数
    /// </summary>
    private void OnEditBtnClick()
    {
        UmengHandle.Instance.Event(UmengEvent.parent_my_edit);

        // The edit screen is left to whichever listener handles "ACCOUNT_PAGE_START_EDIT" on the
        // SETTING_PAGE channel. Both extra arguments are passed as null.
        BroadcastManager.Broadcast<string, object, object>((ushort)UMsgID.SETTING_PAGE, "ACCOUNT_PAGE_START_EDIT", null, null);
    }

    /// <summary>
    /// 退出当前账户函数
    /// </summary>
    private void OnExitBtnClick()
    {
        UmengHandle.Instance.Event(UmengEvent.parent_my_signout);

        // Logout runs only from the confirm button: LoginManager.Logout runs first, then the
        // SETTING_USER_LOGOUT broadcast lets listeners on the channel react. Cancel does nothing.
        Alert.Show("退出登录", "账号退出后学习进度将无法同步\n确定退出吗?", new List<AlertBtnInfo>(){
            new AlertBtnInfo("确定", () => {

                LoginManager.Instance.Logout();
                BroadcastManager.Broadcast<string, object, object>((ushort)UMsgID.SETTING_PAGE, "SETTING_USER_LOGOUT", null, null);

            }, true),
            Alert.CANCEL
        }, null, TextAnchor.UpperCenter, null, true);
    }

    private void OnBindMobileClick()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        UmengHandle.Instance.Event(UmengEvent.parent_my_binding);

        // Bind and unbind send the same "UISettingBindMobile" command and differ only in the
        // BindStyle argument.
        BroadcastManager.Broadcast<string, object, object>((ushort)UMsgID.SETTING_PAGE, "UISettingBindMobile", UIBindMobile.BindStyle.Bind, null);
    }

    private void OnUnBindMobileClick()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        UmengHandle.Instance.Event(UmengEvent.parent_my_unbind);

        BroadcastManager.Broadcast<string, object, object>((ushort)UMsgID.SETTING_PAGE, "UISettingBindMobile", UIBindMobile.BindStyle.UnBind, null);
    }

    private void OnAdBtnClick()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        UmengHandle.Instance.Event(UmengEvent.parent_my_ad);

        string strLink = ProxyNetData.Instance.ParentCenterAd.MyAD.URL;
        // Opens MyAD's URL in the native web view, with the ad title as the page title.
        DeviceEventHandle.Instance.CallFunction("ShowWebView", ProxyNetData.Instance.ParentCenterAd.MyAD.URL, ProxyNetData.Instance.ParentCenterAd.MyAD.Title);
    }

    private void OnOpenYHQClick()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        Debug.Log("打开优惠券面板。");

        // Opens the coupon list in Payment style with reset set to false. The analytics event is
        // sent after the page is requested.
        UIIntent intent = new UIIntent(EUITYPE.CouponListPage);
        intent.PutExtra("style", CouponListStyleType.Payment);
        intent.PutExtra("reset", false);
        UIManager.Instance.OpenUI(intent);

        UmengHandle.Instance.Event(UmengEvent.parent_my_coupon);
    }

    /// <summary>
    /// Returns only months under one year, otherwise years plus months, and the not-filled label
    /// for null or empty input. DateTime.Parse throws FormatException for a string it cannot read.
    /// </summary>
    private string GetAgeByBirthday(string _birth)
    {
        if (_birth != null && _birth != "")
        {
            string age = "";
            DateTime start = DateTime.Parse(_birth);  //接受字符串
            int intYear = DateTime.Now.Year - start.Year;//获得相差的年份
            int intMonth = DateTime.Now.Month - start.Month;//获得相差的月份
            // A current day earlier than the birth day means the last month is not complete yet,
            // so one month is taken off.
            if (DateTime.Now.Day < start.Day)
                intMonth--;
            // Negative months borrow a year. Example: born in month 8 on day 20, today month 3 on
            // day 10, five calendar years later. Then intYear is 5 and intMonth is 3 - 8 - 1 = -6,
            // which becomes 4 years and 6 months.
            if (intMonth < 0)
            {
                if (intYear > 0)
                    intYear--;
                intMonth = intMonth + 12;
            }
            // Example for a baby: a year difference of 1 with months at -3 after the day check
            // gives intYear 0 and intMonth 9, so only "9个月" is shown.
            if (intYear <= 0)
                age = intMonth + "个月";
            else
            {
                if (intMonth == 0)
                    age = intYear + "岁";
                else
                    age = intYear + "岁" + intMonth + "个月";
            }
            return age;
        }
        else
        {
            return "未填写";
        }
    }

    /// <summary>
    /// Codes 1 and 2 map to the two labels. Any other code, including 0, gives the unset label.
    /// </summary>
    private string GetSexString(int sex)
    {
        switch (sex)
        {
            case 1:
                return "小王子";
            case 2:
                return "小公主";
            default:
                return "未设置";
        }
    }

    /// <summary>
    /// 根据当前登录方式，设置头像和登录方式标记
    /// </summary>
    private void SetLoginType()
    {
        // All three icons are hidden first, so at most one is shown. When logged out, or for an
        // unknown login code, no icon is shown and the label is empty.
        _qqIcon.gameObject.SetActive(false);
        _weChatIcon.gameObject.SetActive(false);
        _mobileIcon.gameObject.SetActive(false);
        string strLoginType = "";
        if (ProxyPlayer.Instance.UserAccountInfo != null && ProxyPlayer.Instance.IsLogin)
        {
            // The local code (3 QQ, 2 WeChat, 1 mobile) gives the first choice of icon and label.
            int loginType = ProxyPlayer.Instance.LastLoginInfo.LoginType;
            Debug.Log("当前登录方式：" + loginType);
            switch (loginType)
            {
                case 3://QQ登录
                    strLoginType = "已QQ登录";
                    _qqIcon.gameObject.SetActive(true);
                    break;
                case 2://微信登录
                    strLoginType = "已微信登录";
                    _weChatIcon.gameObject.SetActive(true);
                    break;
                case 1://手机登录
                    strLoginType = "已手机登录";
                    _mobileIcon.gameObject.SetActive(true);

                    // For a mobile login, a server LastLoginType of "weixin" or "qq" replaces the
                    // icon and label. Any other value keeps the mobile display.
                    string strNetWorkLoginType = ProxyPlayer.Instance.UserAccountInfo.LastLoginType;
                    if (!string.IsNullOrEmpty(strNetWorkLoginType))
                    {
                        switch (strNetWorkLoginType)
                        {
                            case "weixin"://微信登录
                                _mobileIcon.gameObject.SetActive(false);
                                _weChatIcon.gameObject.SetActive(true);
                                strLoginType = "已微信登录";
                                break;
                            case "qq":
                                _mobileIcon.gameObject.SetActive(false);
                                _qqIcon.gameObject.SetActive(true);
                                strLoginType = "已QQ登录";
                                break;
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        _loginTypeLabel.text = strLoginType;
    }

    private void InitBindMobile()
    {
        if (ProxyPlayer.Instance.UserAccountInfo != null && ProxyPlayer.Instance.IsLogin)
        {
            string _strLastLoingType = ProxyPlayer.Instance.UserAccountInfo.LastLoginType;
            // When both the local and the server login types are mobile, every binding control is
            // hidden.
            if (ProxyPlayer.Instance.LastLoginInfo.LoginType == 1 && "mobile".Equals(_strLastLoingType))
            {
                _bindMobileLabel.text = "";
                _bindMobileLabel.gameObject.SetActive(false);
                _bindMobileBtn.gameObject.SetActive(false);
                _unBindMobileBtn.gameObject.SetActive(false);
            }
            else
            {
                // Otherwise exactly one of bind or unbind is visible. Unbind appears with the
                // bound-number label when IsBindMobile is true; bind appears alone when it is not.
                if (ProxyPlayer.Instance.IsBindMobile)
                {
                    _unBindMobileBtn.gameObject.SetActive(true);
                    _bindMobileLabel.gameObject.SetActive(true);
                    _bindMobileLabel.text = "已绑定：" + ProxyPlayer.Instance.GetMoblieUINum;
                    _bindMobileBtn.gameObject.SetActive(false);
                }
                else
                {
                    _bindMobileLabel.text = "";
                    _bindMobileLabel.gameObject.SetActive(false);
                    _unBindMobileBtn.gameObject.SetActive(false);
                    _bindMobileBtn.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            // When logged out or without account info, every binding control is hidden.
            _bindMobileLabel.text = "";
            _bindMobileLabel.gameObject.SetActive(false);
            _bindMobileBtn.gameObject.SetActive(false);
            _unBindMobileBtn.gameObject.SetActive(false);
        }
    }
}
