/*
 * Builds the about-us settings sub-page from server data and routes its buttons to outside
 * actions. Start first fills labels and shows or hides the ad and share areas from ProxyNetData in
 * InitView. It then wires the six button listeners and derives the link host. OnDestroy removes
 * the same six listeners. UpdateView separately decides the more-products and comment buttons.
 * Click handlers check teenager mode or the network first, log an analytics event, then hand a URL
 * to DeviceEventHandle's ShowWebView, the app-store call or the share window.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityFramework;

public class AboutUsPage : SettingSubPage
{
    [SerializeField] private ScrollRect _contextScroll;

    [SerializeField] private Image _logo;
    [SerializeField] private Text _appNameLabel;
    [SerializeField] private Button _commentBtn;

    [SerializeField] private Text _descLabel;
    [SerializeField] private Button _shareBtn;

    [SerializeField] private Text _belridexDescLabel;

    [SerializeField] private Text _bradavexTitle;
    [SerializeField] private Button _moreBtn;

    [SerializeField] private GameObject _adContainer;
    [SerializeField] private Button _adBtn;
    [SerializeField] private RawImage _adImage;

    [SerializeField] private Image _qrCode;

    [SerializeField] private GameObject _concatUsItem;

    [SerializeField] private Text _copyRight;

    [SerializeField] private Image _floating;
    [SerializeField] private Button _agreementBtn;
    [SerializeField] private Button _privacyBtn;
    /// <summary>
    /// Base for the privacy and agreement links: the HTTP URL from ProxyNetData with the "xyyApp/?"
    /// segment removed. It stays null until the last step of Start.
    /// </summary>
    private string urlHost;

    private void Start()
    {
        InitView();
        AddEvents();
        // Set after AddEvents in the same synchronous Start, so the value is in place before any
        // button click can be handled.
        this.urlHost = ProxyNetData.Instance.GetHttpUrl().Replace("xyyApp/?", "");
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }

    private void InitView()
    {
        UIExtensionScript.HideScrollBar(_contextScroll);
        string strShowInfo = "关于我们页，";
        // With no ParentCenterAd at all, both description labels keep their prefab text and the ad
        // container is hidden by the else branch below.
        if (null != ProxyNetData.Instance.ParentCenterAd)
        {
            // 关于我们的简介
            if (null != ProxyNetData.Instance.ParentCenterAd.AppIntroAD)
            {
                // Only a non-empty description replaces the label, so a blank server value leaves
                // the designed default text in place.
                if (!string.IsNullOrEmpty(ProxyNetData.Instance.ParentCenterAd.AppIntroAD.desc))
                {
                    _descLabel.text = ProxyNetData.Instance.ParentCenterAd.AppIntroAD.desc;
                }
            }

            // 公司简介
            if (null != ProxyNetData.Instance.ParentCenterAd.CompanyIntroAD)
            {
                if (!string.IsNullOrEmpty(ProxyNetData.Instance.ParentCenterAd.CompanyIntroAD.desc))
                {
                    _belridexDescLabel.text = ProxyNetData.Instance.ParentCenterAd.CompanyIntroAD.desc;
                }
            }

            if (null != ProxyNetData.Instance.ParentCenterAd.AboutUsAD)
            {
                strShowInfo += "广告为开：" + ProxyNetData.Instance.ParentCenterAd.AboutUsAD.ImageURL + "， ";
                // The container is switched on only inside the callback, once GetPic delivers a
                // texture. Until then this branch leaves the container in whatever state it
                // already had.
                ProxyNetData.Instance.ParentCenterAd.AboutUsAD.GetPic((Texture2D texture2D) =>
                {
                    _adContainer.SetActive(true);
                    _adImage.texture = texture2D;
                });
            }
            else
            {
                strShowInfo += "广告为关， ";
                _adContainer.SetActive(false);
            }
        }
        else
        {
            strShowInfo += "广告为关， ";
            _adContainer.SetActive(false);
        }

        // Example: product name N and application version 1.2.0 give "N（V1.2.0）", with full-width
        // parentheses.
        _appNameLabel.text = GameManager.Instance.ProductName + "（V" + Application.version + "）";
        NavigationSwitch shareConfig = null;
        if (ProxyNetData.Instance.navigation != null)
        {
            shareConfig = ProxyNetData.Instance.navigation.parentShareFriends;
        }

        // Share button visibility is decided once, at Start. A missing navigation block or share
        // switch counts as off.
        if (shareConfig != null && shareConfig.bSwitch)
        {
            strShowInfo += "分享为开， ";
            _shareBtn.gameObject.SetActive(true);
        }
        else
        {
            strShowInfo += "分享为关，";
            _shareBtn.gameObject.SetActive(false);
        }
        if (ProxyNetData.Instance.navigation != null)
        {
            if (ProxyNetData.Instance.navigation.parentMore != null && ProxyNetData.Instance.navigation.parentMore.bSwitch)
            {
                strShowInfo += "更多产品为开";
            }
            else
            {
                strShowInfo += "更多产品为关";
            }
        }
        else
        {
            strShowInfo += "更多产品为关";
        }

    }

    /// <summary>
    /// Unlike the share button, the more-products button is re-evaluated on every call, so it
    /// follows the current navigation config. The comment button is always hidden here, whatever
    /// the config says.
    /// </summary>
    public override void UpdateView()
    {
        if (ProxyNetData.Instance.navigation != null)
        {
            if (ProxyNetData.Instance.navigation.parentMore != null && ProxyNetData.Instance.navigation.parentMore.bSwitch)
            {
                _moreBtn.gameObject.SetActive(true);
            }
            else
            {
                _moreBtn.gameObject.SetActive(false);
            }
        }
        else
        {
            _moreBtn.gameObject.SetActive(false);
        }

        _commentBtn.gameObject.SetActive(false);
    }



    /// <summary>
    /// Each listener added here has a matching RemoveListener in RemoveEvents. Add any new button
    /// to both methods so OnDestroy detaches it.
    /// </summary>
    private void AddEvents()
    {
        _commentBtn.onClick.AddListener(OnCommentBtnClick);
        _shareBtn.onClick.AddListener(OnShareBtnClick);
        _moreBtn.onClick.AddListener(OnMoreBtnClick);
        _adBtn.onClick.AddListener(OnAdBtnClick);
        _agreementBtn.onClick.AddListener(OnClickAgreement);
        _privacyBtn.onClick.AddListener(OnClickPrivacy);
    }

    private void RemoveEvents()
    {
        _commentBtn.onClick.RemoveListener(OnCommentBtnClick);
        _shareBtn.onClick.RemoveListener(OnShareBtnClick);
        _moreBtn.onClick.RemoveListener(OnMoreBtnClick);
        _adBtn.onClick.RemoveListener(OnAdBtnClick);
        _agreementBtn.onClick.RemoveListener(OnClickAgreement);
        _privacyBtn.onClick.RemoveListener(OnClickPrivacy);
    }

    private void OnCommentBtnClick()
    {
        // Teenager mode blocks the app-store jump with a toast before anything else runs.
        if (ProxyPlayer.Instance.IsEnterTeenagerMode)
        {
            Toast.Show("已开启青少年模式，无法使用该功能");
            return;
        }

        DeviceEventHandle.Instance.CallFunction("GotoAppStore");
    }

    private void OnShareBtnClick()
    {
        if (ProxyPlayer.Instance.IsEnterTeenagerMode)
        {
            Toast.Show("已开启青少年模式，无法使用该功能");
            return;
        }

        // The network check runs before the analytics event, so offline taps are not counted.
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        UmengHandle.Instance.Event(UmengEvent.parent_aboutus_share);

        // The share config is read at click time, so the current server data is shared. An empty
        // link stops with a toast before the share window opens.
        NavigationSwitch serverData = ProxyNetData.Instance.navigation.parentShareFriends;
        if (string.IsNullOrEmpty(serverData.link))
        {
            Toast.Show("服务端下发的link字段为空，不能进行分享！！");
            return;
        }

        // The callback runs with the platform the user picks. It builds a web-page share from the
        // same captured serverData each time.
        ShareUtil.OpenShareWindow((ESharePlatform platform) =>
        {
            ShareContent shareContent = new ShareContent();
            shareContent.SetTitle(serverData.Title);
            shareContent.SetShareType(EShareType.WebPage);
            shareContent.SetImageUrl(serverData.ImageURL);
            shareContent.SetDescribe(serverData.desc);
            shareContent.SetUrl(serverData.link);

            ShareManager.Instance.Share(platform, shareContent);
            return;
        });
    }

    private void OnMoreBtnClick()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        UmengHandle.Instance.Event(UmengEvent.parent_aboutus_moreapp);

        string strShareLink = ProxyNetData.Instance.navigation.parentMore.link;
        // Opens the server-provided more-products link in the native web view under a fixed title.
        DeviceEventHandle.Instance.CallFunction("ShowWebView", ProxyNetData.Instance.navigation.parentMore.link, "更多猫小帅APP");
    }

    private void OnClickPrivacy()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        // Both legal pages are urlHost plus a fixed path and query. They open in the web view with
        // an empty title.
        string strLink = urlHost + "udc/app/privacy/?app=xueyingyu"; ;
        DeviceEventHandle.Instance.CallFunction("ShowWebView", strLink, "");
    }
    private void OnClickAgreement()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
            string strLink = urlHost+ "udc/app/agreement/?app=xueyingyu";
        DeviceEventHandle.Instance.CallFunction("ShowWebView", strLink, "");
    }

    private void OnAdBtnClick()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        UmengHandle.Instance.Event(UmengEvent.parent_aboutus_ad);

        string strLink = ProxyNetData.Instance.ParentCenterAd.AboutUsAD.URL;
        // Uses the same AboutUsAD that InitView loaded the picture from and passes its URL and
        // title to the web view.
        DeviceEventHandle.Instance.CallFunction("ShowWebView", ProxyNetData.Instance.ParentCenterAd.AboutUsAD.URL, ProxyNetData.Instance.ParentCenterAd.AboutUsAD.Title);
    }
}
