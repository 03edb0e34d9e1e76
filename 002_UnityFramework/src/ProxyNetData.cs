/*
 * Builds and sends the game's HTTP requests to its backend through one lazily created singleton.
 * Each request method fills a query dictionary (r, m, ac, v, client) and turns it into a URL with
 * HttpHandle.SpliceUrl. It then attaches the shared header dictionary built in the constructor,
 * adds AES-encoded post values where needed, and passes the HttpHandle to NetworkManager with a
 * CmdRequestData decoder or a caller's callback for the reply. InitNetData fetches startup data,
 * and runs again whenever the network comes back from None; per-item flags let those startup
 * requests be skipped once their data is loaded. Apart from creating DiscoveryValue, this class
 * never assigns the public data fields and flags it declares; it only reads some of them as
 * guards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

/// <summary>
/// 网络数据请求代理.
/// </summary>
public class ProxyNetData : ProxyBase
{
    /// <summary>
    /// Backing field for the singleton: null until Instance is first read, and null again once End
    /// runs.
    /// </summary>
    private static ProxyNetData _instance;

    /// <summary>
    /// Builds the proxy on first read. The constructor reads ConfigManager and DeviceManager, so
    /// both must be ready to answer before anything first touches Instance.
    /// </summary>
    public static ProxyNetData Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ProxyNetData();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Kept behind a property so that every assignment also raises an event, which a plain field
    /// could not do.
    /// </summary>
    private StartAdInfo _startAd;
    public StartAdInfo StartAd
    {
        get { return _startAd; }

        set
        {
            _startAd = value;
            // Broadcasts on every assignment, even when the value is the same as before or null,
            // and passes the new value as the event argument.
            BroadcastManager.Broadcast(EGameEvent.StartAdDataInited, _startAd);
        }
    }

    public List<DiscoveryInfo> DiscoveryAd;
    public List<DiscoveryInfo> DiscoveryNew;
    public List<DiscoveryInfo> DiscoveryHot;
    /// <summary>
    /// Keyed by int. InitDiscover creates it once, empty, before its first requests; after that
    /// this class never replaces or clears it.
    /// </summary>
    public Dictionary<int, List<DiscoveryInfo>> DiscoveryValue;
    public ParentCenterAd ParentCenterAd;
    public ShareInfo ShareData;
    public Navigation navigation;
    public PopAdInfo PopAdInfo;
    public VerUpInfo verUpInfo;
    public AboutusInfo AboutusInfo;
    public AppRecommend AppRecommend;
    public PrivacyInfo PrivacyInfo;
    public List<int> PayInterfaceInfoList;
    public ProductInfo ProductInfo;
    public LearningParadiseInfo LearningParadiseInfo;

    /// <summary>
    /// Guard flags. The Init methods read StartAdInited, ParentCenterInited, ShareDataInited,
    /// NavigationInited, PopAdInited, VerUpdateInited, PrivacyInited and ApplePayInterfaceInited,
    /// and skip their request when the flag is true. Nothing in this class sets any of them to
    /// true, so while one stays false every InitNetData call sends that request again.
    /// </summary>
    public bool StartAdInited;
    public bool ParentCenterInited;
    public bool ShareDataInited;
    public bool NavigationInited;
    public bool PopAdInited;
    public bool VerUpdateInited;
    public bool AboutUsInited;
    public bool ParentCenterShowInited;
    public bool ApplePayInterfaceInited = false;
    public bool ProductInited = false;
    /// <summary>
    /// InitStartAd, InitVerUpdate and InitNavigation set these to true whenever they return without
    /// sending: either the data is already loaded or the device is offline. Nothing here resets
    /// them to false, and sending a request leaves them unchanged.
    /// </summary>
    public bool StartAdTryLoad = false;
    public bool VerUpdateTryLoad = false;
    public bool NavigationTryLoad = false;
    public bool PrivacyInited = false;
    public bool LearningParadiseInited = false;

    /// <summary>
    /// Derived, not stored: it turns true as soon as AppRecommend is assigned. Until then
    /// InitAppRecommend sends its request again on every InitNetData run.
    /// </summary>
    public bool AppRecommendInited => AppRecommend != null;

    /// <summary>
    /// Base URL read once in the constructor. Every request URL, and the question and login heads,
    /// come from it.
    /// </summary>
    private string _usingHttpUrl;
    /// <summary>
    /// Sent as the v query value on every request built here. The constructor sets it once and
    /// nothing changes it later.
    /// </summary>
    private string _serverVersion;
    /// <summary>
    /// Sent as the client query value on every request built here. It is separate from the optional
    /// client post field that GetResourceUrl can add.
    /// </summary>
    private const string _clientStr = "android";
    /// <summary>
    /// One dictionary, filled once in the constructor and passed to SetHeader on every handle this
    /// class creates.
    /// </summary>
    private Dictionary<string, string> _comHeader;
    /// <summary>
    /// PlayerPrefs key under which SaveDailyUpdate stores the date of the latest InitNetData run,
    /// and which CheckDailyUpdate reads back.
    /// </summary>
    private const string DailySaveKey = "proxyNetworkDailyUpdate";

    /// <summary>
    /// Exposes the same header dictionary the requests use, so other code can attach identical
    /// headers to its own handles.
    /// </summary>
    public Dictionary<string, string> ComHeader
    {
        get { return _comHeader; }
    }

    /// <summary>
    /// Reads configuration and device data once. A later change to the base URL, channel or version
    /// is picked up only after End clears the instance and a new one is built.
    /// </summary>
    public ProxyNetData() : base(EPROXYTYPE.ProxyNetData)
    {
        _usingHttpUrl = ConfigManager.Instance.HttpURLHead;
        _serverVersion = "2.0.0";

        _comHeader = new Dictionary<string, string>();
        _comHeader.Add("App-Agent", "xueyingyu");
        _comHeader.Add("Package-Source", ConfigManager.Instance.Channel);
        _comHeader.Add("App-Version", ConfigManager.Instance.Version);
        // The device model passes through CmdRequestData.Encode before it becomes a header value.
        // The OS version goes in as DeviceManager reports it.
        _comHeader.Add("Device-Model", CmdRequestData.Encode(DeviceManager.Instance.CurrentDevice.Model));
        _comHeader.Add("System-Version", DeviceManager.Instance.CurrentDevice.OSVersion);
    }

    protected override void End()
    {
        base.End();

        // Clearing the static field makes the next Instance read build a fresh proxy, with headers
        // and the base URL read again and every flag back at its initial value.
        _instance = null;
    }

    protected override void AddListener()
    {
        base.AddListener();

        // Subscribes the handler that reruns startup loading when connectivity returns.
        BroadcastManager.AddListener<ENETWORKTYPE, ENETWORKTYPE>(EGameEvent.NetworkStateChanged, NetworkStateChanged);
    }

    protected override void ReleaseListener()
    {
        base.ReleaseListener();

        // Must use the same generic types and handler as AddListener, or the subscription would
        // not be removed.
        BroadcastManager.RemoveListener<ENETWORKTYPE, ENETWORKTYPE>(EGameEvent.NetworkStateChanged, NetworkStateChanged);
    }

    /// <summary>
    /// Derives another endpoint by replacing every occurrence of xyyApp in the base URL. For
    /// example, a head ending in /xyyApp becomes one ending in /udc/app/xueyingyu/question. If the
    /// base does not contain xyyApp, it is returned unchanged.
    /// </summary>
    public string GetQuestionUrl()
    {
        return _usingHttpUrl.Replace("xyyApp", "udc/app/xueyingyu/question");
    }
    /// <summary>
    /// Same substitution as GetQuestionUrl, but it yields the login head: a base ending in /xyyApp
    /// comes back ending in /udc/app/login.
    /// </summary>
    public string GetLoginUrlHead()
    {
        return _usingHttpUrl.Replace("xyyApp", "udc/app/login");
    }

    public string GetHttpUrl()
    {
        return _usingHttpUrl;
    }

    public string GetServerVersion()
    {
        return _serverVersion;
    }

    /// <summary>
    /// 游戏启动后能用网络就立刻请求能请求的数据.
    /// </summary>
    public void InitNetData()
    {
        // Each call builds its own request and checks its own guard, so no call depends on another
        // and the order has no effect on what is sent. Offline, every call except SaveDailyUpdate
        // sends nothing. InitShare and InitPrivacy are not in this batch and have to be called on
        // their own.
        InitStartAd();
        InitVerUpdate();
        InitNavigation();
        InitDiscover();
        InitParentCenter();
        InitPopAd();
        InitAppRecommend();
        // Runs on every InitNetData call, so today's date is stored even when the device is
        // offline and no request went out.
        SaveDailyUpdate();
        PayInterfaceInit();
    }

    private void InitStartAd()
    {
        // Two ways out. If the data is not yet loaded and the device is online, the request is
        // sent and the early return leaves StartAdTryLoad unchanged. In every other case, whether
        // already loaded or offline, execution falls through and StartAdTryLoad is set.
        if (StartAdInited == false)
        {
            if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.None)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("r", "api");
                dic.Add("m", "page");
                dic.Add("ac", "Start_ads");
                dic.Add("v", _serverVersion);
                dic.Add("client", _clientStr);

                string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);
                // Uses the two-argument constructor and sets no post values, so all parameters
                // travel in the query string. The reply goes to CmdRequestData.DecodeStartAd.
                HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeStartAd);
                handle.SetHeader(_comHeader);
                NetworkManager.Instance.HttpAction(handle);
                return;
            }
        }

        StartAdTryLoad = true;
    }

    public void InitDiscover()
    {
        // Unlike the other startup requests, this one has no loaded flag. Every online call,
        // including each rerun after the network returns, sends both discovery requests again.
        // Offline it does nothing.
        if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.None)
        {
            // Created before the requests go out, so the dictionary exists by the time either
            // reply is handled. An existing dictionary is reused as it is.
            if (DiscoveryValue == null)
            {
                DiscoveryValue = new Dictionary<int, List<DiscoveryInfo>>();
            }

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("r", "api");
            dic.Add("m", "page");
            dic.Add("ac", "Discovery");
            dic.Add("v", _serverVersion);
            dic.Add("client", _clientStr);

            string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);
            HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeDiscover);
            handle.SetHeader(_comHeader);
            NetworkManager.Instance.HttpAction(handle);

            // A second, independent request to the DiscoveryList action with its own decoder, sent
            // straight after the first.
            Dictionary<string, string> dic_new = new Dictionary<string, string>();
            dic_new.Add("r", "api");
            dic_new.Add("m", "page");
            dic_new.Add("ac", "DiscoveryList");
            dic_new.Add("v", _serverVersion);
            dic_new.Add("client", _clientStr);

            string url_new = HttpHandle.SpliceUrl(_usingHttpUrl, dic_new);
            HttpHandle handle_new = new HttpHandle(url_new, CmdRequestData.DecodeDiscoverList);
            handle_new.SetHeader(_comHeader);
            NetworkManager.Instance.HttpAction(handle_new);
        }
    }

    private void InitParentCenter()
    {
        // Requests parent-center data when it is not loaded and the device is online. Otherwise it
        // returns silently, with no try-load flag to record the skip.
        if (ParentCenterInited == false)
        {
            if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.None)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("r", "api");
                dic.Add("m", "page");
                dic.Add("ac", "ParentCenter2");
                dic.Add("v", _serverVersion);
                dic.Add("client", _clientStr);

                string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);
                HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeParentCenter);
                handle.SetHeader(_comHeader);
                NetworkManager.Instance.HttpAction(handle);
            }
        }
    }

    public void InitShare()
    {
        // Public and not part of InitNetData, so callers ask for share data themselves. It is
        // guarded by ShareDataInited and connectivity, like the startup requests.
        if (ShareDataInited == false)
        {
            if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.None)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("r", "api");
                dic.Add("m", "page");
                dic.Add("ac", "ParentCenterShare");
                dic.Add("v", _serverVersion);
                dic.Add("client", _clientStr);

                string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);
                HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeShare);
                handle.SetHeader(_comHeader);
                NetworkManager.Instance.HttpAction(handle);
            }
        }
    }

    public void InitNavigation()
    {
        // Same shape as InitStartAd: when a request is sent it returns early; when the data is
        // already loaded or the device is offline, NavigationTryLoad is set.
        if (NavigationInited == false)
        {
            if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.None)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("r", "api");
                dic.Add("m", "page");
                dic.Add("ac", "NavigationSwitch");
                dic.Add("v", _serverVersion);
                dic.Add("client", _clientStr);

                string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);
                HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeNavigation);
                handle.SetHeader(_comHeader);
                NetworkManager.Instance.HttpAction(handle);
                return;
            }
        }

        NavigationTryLoad = true;
    }

    private void InitPopAd()
    {
        // Home pop-up ad request, guarded by PopAdInited and connectivity. A skip leaves no flag
        // behind.
        if (PopAdInited == false)
        {
            if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.None)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("r", "api");
                dic.Add("m", "page");
                dic.Add("ac", "Home_pop_ads");
                dic.Add("v", _serverVersion);
                dic.Add("client", _clientStr);

                string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);
                HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodePopAd);
                handle.SetHeader(_comHeader);
                NetworkManager.Instance.HttpAction(handle);
            }
        }
    }

    /// <summary>
    /// 获取活动广告黄条数据并执行回调.
    /// </summary>
    /// <param name="callback"></param>
    public void LoadActivityAdInfo(Action<HttpHandle> callback)
    {
        // Offline, it returns without calling callback, so a caller waiting for the reply gets no
        // signal at all.
        if (DeviceManager.Instance.NetworkState == ENETWORKTYPE.None)
            return;

        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "page");
        dic.Add("ac", "leadBuyAd");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);
        // The wrapper checks callback only when the reply arrives. A null callback is therefore
        // accepted, and the reply is simply dropped.
        HttpHandle handle = new HttpHandle(url, (http =>
        {
            callback?.Invoke(http);
        }));
        handle.SetHeader(_comHeader);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 获取练习册广告黄条数据并执行回调
    /// </summary>
    /// <param name="callback"></param>
    public void LoadExerciseAdInfo(Action<HttpHandle> callback)
    {
        // Same as LoadActivityAdInfo apart from the expLeadBuyAd action: callback is never called
        // offline, and a null callback is accepted.
        if (DeviceManager.Instance.NetworkState == ENETWORKTYPE.None)
            return;

        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "page");
        dic.Add("ac", "expLeadBuyAd");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);
        HttpHandle handle = new HttpHandle(url, (http =>
        {
            callback?.Invoke(http);
        }));
        handle.SetHeader(_comHeader);
        NetworkManager.Instance.HttpAction(handle);
    }

    private void InitVerUpdate()
    {
        // Version-update check with the same shape as InitStartAd: a sent request returns early,
        // and any other path sets VerUpdateTryLoad.
        if (VerUpdateInited == false)
        {
            if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.None)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("r", "api");
                dic.Add("m", "page");
                dic.Add("ac", "versionUpdate");
                dic.Add("v", _serverVersion);
                dic.Add("client", _clientStr);

                string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);
                HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeVerUpdate);
                handle.SetHeader(_comHeader);
                NetworkManager.Instance.HttpAction(handle);
                return;
            }
        }

        VerUpdateTryLoad = true;
    }

    /// <summary>
    /// Like InitPopAd: the recommended apps, which the start shows once the main menu is up.
    /// </summary>
    private void InitAppRecommend()
    {
        // The guard is the AppRecommendInited property, meaning AppRecommend is still null, not a
        // stored flag.
        if (AppRecommendInited == false)
        {
            if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.None)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("r", "api");
                dic.Add("m", "page");
                dic.Add("ac", "AppRecommendPopup");
                dic.Add("v", _serverVersion);
                dic.Add("client", _clientStr);

                string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);
                HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeAppRecommend);
                handle.SetHeader(_comHeader);
                NetworkManager.Instance.HttpAction(handle);
            }
        }
    }

    public void InitPrivacy()
    {
        // Public and not in InitNetData. It uses the init module rather than page, and the
        // PrivacyInited flag guards it.
        if (PrivacyInited == false)
        {
            if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.None)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("r", "api");
                dic.Add("m", "init");
                dic.Add("ac", "getPrivacy");
                dic.Add("v", _serverVersion);
                dic.Add("client", _clientStr);

                string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);
                HttpHandle handle = new HttpHandle(url, CmdRequestData.PrivacyRecommend);
                handle.SetHeader(_comHeader);
                NetworkManager.Instance.HttpAction(handle);
            }
        }
    }

    /// <summary>
    /// 同步设备号至服务器(设备号作废流程需要).
    /// </summary>
    /// <param name="deviceId"></param>
    public void SyncDeviceToService(string deviceId)
    {
        // No connectivity check and no reply handler: the request is sent with a null callback, so
        // this class never sees the result.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "info");
        dic.Add("ac", "setdevice");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        // The device id is AES-encoded like most post values in this class.
        datas.Add("device_id", CmdRequestData.AESEncryptAndEncode(deviceId));

        HttpHandle handle = new HttpHandle(url, null, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 登录.
    /// </summary>
    /// <param name="loginMode">qq：QQ， weixin：微信</param>
    /// <param name="deviceid"></param>
    /// <param name="code"></param>
    /// <param name="accesstoken"></param>
    /// <param name="openid"></param>
    public void LoginServer(string loginMode, string deviceid, string code, string accesstoken, string openid)
    {
        // The same Login action covers every mode. Which body fields are sent depends on
        // loginMode, and the query string carries no hint of the mode.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "user");
        dic.Add("ac", "Login");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        // These values go through CmdRequestData.Encode, not the AESEncryptAndEncode that most
        // other post values here use.
        datas.Add("login_mode", CmdRequestData.Encode(loginMode));
        datas.Add("device_id", CmdRequestData.Encode(deviceid));
        // String.Equals is case-sensitive. "qq" adds openid and access_token, "weixin" adds code,
        // and any other spelling, such as "QQ", falls to the else branch.
        if (loginMode.Equals("qq"))
        {
            datas.Add("openid", CmdRequestData.Encode(openid));
            datas.Add("access_token", CmdRequestData.Encode(accesstoken));
        }
        else if (loginMode.Equals("weixin"))
        {
            datas.Add("code", CmdRequestData.Encode(code));
        }
        else
        {
            // An unrecognised mode is only logged. The request still goes out, carrying just
            // login_mode and device_id.
            Debug.LogError("登录模式字符串有误：" + loginMode);
        }

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);
        Debug.Log("登录服务器：" + url);
        HttpHandle handle = new HttpHandle(url, CmdRequestData.LoginServerDone, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 发送验证码.
    /// </summary>
    /// <param name="mobileNum"></param>
    public void SendSmsCode(string mobileNum, string pauth, string type)
    {
        // Mobile number, pauth and type are each AES-encoded. There is no connectivity check, so
        // what happens offline depends on NetworkManager.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "SMS");
        dic.Add("ac", "SendBindCode");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("mobile", CmdRequestData.AESEncryptAndEncode(mobileNum));
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));
        datas.Add("type", CmdRequestData.AESEncryptAndEncode(type));        

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);
        HttpHandle handle = new HttpHandle(url, CmdRequestData.SendCodeResponse, EHTTPACTIONHANDLETYPE.POST);

        Debug.Log("发送验证码：" + url);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 绑定或解绑手机号.
    /// </summary>
    /// <param name="isBind"></param>
    /// <param name="pauth"></param>
    /// <param name="mobileNum"></param>
    /// <param name="codeNum"></param>
    public void BindOrUnbindMobile(bool isBind, string pauth, string mobileNum, string codeNum)
    {
        // isBind selects BindMobile or UnbindMobile. The post body is the same for both, including
        // the code previously sent with SendSmsCode.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "user");
        dic.Add("ac", isBind ? "BindMobile" : "UnbindMobile");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("mobile", CmdRequestData.AESEncryptAndEncode(mobileNum));
        datas.Add("mobile_code", CmdRequestData.AESEncryptAndEncode(codeNum));
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        HttpHandle handle = new HttpHandle(url, CmdRequestData.BindOrUnBindMobileResponse, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 获取用户信息.
    /// </summary>
    /// <param name="pauth"></param>
    public void GetUserInfo(string pauth)
    {
        // Offline, it broadcasts PlayerGetInfoFail with an empty string instead of sending, so
        // listeners learn at once that no user info will arrive.
        if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.None)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("r", "api");
            dic.Add("m", "info");
            dic.Add("ac", "getUserInfo");
            dic.Add("v", _serverVersion);
            dic.Add("client", _clientStr);

            Dictionary<string, string> datas = new Dictionary<string, string>();
            datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));

            string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

            HttpHandle handle = new HttpHandle(url, CmdRequestData.RequestUserInfoDone, EHTTPACTIONHANDLETYPE.POST);
            handle.SetHeader(_comHeader);
            handle.SetPostValue(datas);
            NetworkManager.Instance.HttpAction(handle);
        }
        else
        {
            BroadcastManager.Broadcast(EGameEvent.PlayerGetInfoFail, "");
        }
    }

    /// <summary>
    /// 修改用户信息.
    /// </summary>
    /// <param name="pauth"></param>
    /// <param name="nick"></param>
    /// <param name="birth"></param>
    /// <param name="sex"></param>
    /// <param name="usericon"></param>
    public void SetUserInfo(string pauth, string nick = "", string birth = "", string sex = "", string usericon = "")
    {
        // Offline it does nothing and broadcasts nothing, unlike GetUserInfo.
        if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.None)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("r", "api");
            dic.Add("m", "info");
            dic.Add("ac", "setUserInfo");
            dic.Add("v", _serverVersion);
            dic.Add("client", _clientStr);

            Dictionary<string, string> datas = new Dictionary<string, string>();
            datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));

            // Null and "" both count as absent, so only non-empty optional fields are posted and
            // an empty value can never be sent. For example, SetUserInfo(p, nick: "A") posts only
            // pauth and nick.
            if (string.IsNullOrEmpty(nick) == false)
            {
                datas.Add("nick", CmdRequestData.AESEncryptAndEncode(nick));
            }

            if (string.IsNullOrEmpty(birth) == false)
            {
                datas.Add("birth", CmdRequestData.AESEncryptAndEncode(birth));
            }

            if (string.IsNullOrEmpty(sex) == false)
            {
                datas.Add("sex", CmdRequestData.AESEncryptAndEncode(sex));
            }

            if (string.IsNullOrEmpty(usericon) == false)
            {
                datas.Add("usericon", CmdRequestData.AESEncryptAndEncode(usericon));
            }

            string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

            HttpHandle handle = new HttpHandle(url, CmdRequestData.UploadCommonUserDataDone, EHTTPACTIONHANDLETYPE.POST);
            handle.SetHeader(_comHeader);
            handle.SetPostValue(datas);
            NetworkManager.Instance.HttpAction(handle);
        }
    }

    /// <summary>
    /// 修改用户游戏数据.
    /// </summary>
    /// <param name="pauth"></param>
    /// <param name="learnWordsNumber"></param>
    /// <param name="learnSentenceNumber"></param>
    public void SetUserGameInfo(string pauth, string learnWordsNumber = "", string learnSentenceNumber = "")
    {
        // Follows the same rule as SetUserInfo: pauth is always sent, and each count is sent only
        // when non-empty. Counts arrive and leave as strings.
        if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.None)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("r", "api");
            dic.Add("m", "info");
            dic.Add("ac", "setUserGameInfo");
            dic.Add("v", _serverVersion);
            dic.Add("client", _clientStr);

            Dictionary<string, string> datas = new Dictionary<string, string>();
            datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));

            if (string.IsNullOrEmpty(learnWordsNumber) == false)
            {
                datas.Add("word_num", CmdRequestData.AESEncryptAndEncode(learnWordsNumber));
            }

            if (string.IsNullOrEmpty(learnSentenceNumber) == false)
            {
                datas.Add("sentence_num", CmdRequestData.AESEncryptAndEncode(learnSentenceNumber));
            }

            string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

            HttpHandle handle = new HttpHandle(url, CmdRequestData.UploadUserGameInfoDone, EHTTPACTIONHANDLETYPE.POST);
            handle.SetHeader(_comHeader);
            handle.SetPostValue(datas);
            NetworkManager.Instance.HttpAction(handle);
        }
    }

    /// <summary>
    /// 设置用户隐私推送值.
    /// </summary>
    /// <param name="pauth"></param>
    /// <param name="callback"></param>
    public void SetUserPrivacyPushValue(string pauth, int switchValue, Callback<HttpHandle> callback)
    {
        // No connectivity check. The caller's callback is the reply handler itself, not a wrapper.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "info");
        dic.Add("ac", "updatePrivacy");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));
        // The int is turned into text with ToString before it is encrypted, so 1 is sent as the
        // encoded form of "1".
        datas.Add("privacy", CmdRequestData.AESEncryptAndEncode(switchValue.ToString()));

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        HttpHandle handle = new HttpHandle(url, callback, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        // Stores the requested value on the handle, so the reply handler can tell which switch
        // value was asked for.
        handle.CustomParameter = switchValue;
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 获取游客信息.
    /// </summary>
    public void GetGuestInfo()
    {
        // Guest info is keyed by the device UUID. Offline, it raises the same PlayerGetInfoFail
        // event as GetUserInfo.
        if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.None)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("r", "api");
            dic.Add("m", "info");
            dic.Add("ac", "getTempUserInfo");
            dic.Add("v", _serverVersion);
            dic.Add("client", _clientStr);

            Dictionary<string, string> datas = new Dictionary<string, string>();
            datas.Add("device_id", CmdRequestData.AESEncryptAndEncode(DeviceEventHandle.Instance.GetDeviceUUID()));

            string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

            HttpHandle handle = new HttpHandle(url, CmdRequestData.RequestGuestInfo, EHTTPACTIONHANDLETYPE.POST);
            handle.SetHeader(_comHeader);
            handle.SetPostValue(datas);
            NetworkManager.Instance.HttpAction(handle);
        }
        else
        {
            BroadcastManager.Broadcast(EGameEvent.PlayerGetInfoFail, "");
        }
    }

    /// <summary>
    /// 初始化支付请求.
    /// </summary>
    /// <param name="func"></param>
    /// <param name="productid"></param>
    /// <param name="pauth"></param>
    /// <param name="payEnter"></param>
    /// <param name="couponid"></param>
    public EPAYMENT_RESULT InitPaymentRequset(string func, string productid, string pauth, EPAYMENTENTERWAY payEnter, string couponid = null)
    {
        // func is used as the order action name, and below it also selects the start event. The
        // handle is created before that choice is made.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "order");
        dic.Add("ac", func);
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));
        datas.Add("productid", CmdRequestData.AESEncryptAndEncode(productid));
        // Only null leaves couponid out. An empty string is still encrypted and sent.
        if (couponid!=null)
        {
            //优惠卷
            datas.Add("couponid", CmdRequestData.AESEncryptAndEncode(couponid));
        }
        // The channel value is the enum member's name from ToString, not its number.
        datas.Add("channel", CmdRequestData.AESEncryptAndEncode(payEnter.ToString()));//支付方式
        datas.Add("device_id", CmdRequestData.AESEncryptAndEncode(DeviceEventHandle.Instance.GetDeviceUUID()));

        HttpHandle handle = new HttpHandle(url, CmdRequestData.RequestPaymentData, EHTTPACTIONHANDLETYPE.POST);

        // Maps the action to the start event stored in CustomParameter, which the shared
        // RequestPaymentData decoder receives with the reply. For example, "interface7" stores
        // HttpPaymentOrderBackRechargeMMStart, while "interface5" matches no branch.
        if (func.Equals("interface4") || func.Equals("interface6"))
        {
            //微信与支付宝
            handle.CustomParameter = EGameEvent.HttpPaymentOrderBackRechargeWeChatStart;
        }
        else if (func.Equals("interface2") || func.Equals("interface7"))
        {
            //MM与VIVO
            handle.CustomParameter = EGameEvent.HttpPaymentOrderBackRechargeMMStart;
        }
        else if (func.Equals("interface3"))
        {
            //e8pay
            handle.CustomParameter = EGameEvent.HttpPaymentOrderBackRechargeE8payStart;
        }
        else if (func.Equals("interface11"))
        {
            //华为
            handle.CustomParameter = EGameEvent.HttpPaymentOrderBackRechargeHUABEIStart;
        }
        else if (func.Equals("interface13"))
        {
            //华为新
            handle.CustomParameter = EGameEvent.HttpPaymentOrderBackRechargeHUAWEIBEIStart;
        }
        else
        {
            // An unmatched action returns before headers or post values are set, and nothing is
            // sent.
            return EPAYMENT_RESULT.Unrealized;
        }
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);

        // This only means the request was handed to NetworkManager. Whether the server accepted
        // the order is known only when the reply arrives.
        return EPAYMENT_RESULT.ServerOrderInitSuccess;
    }

    /// <summary>
    /// 验证商品是否已购买.
    /// </summary>
    /// <param name="orderid"></param>
    /// <param name="pauth"></param>
    public void CheckPaymentOrderPayed(string orderid, string pauth)
    {
        // Asks whether orderid has been paid. The reply goes to RequestPaymentOrderPayed, the same
        // decoder the two later order checks use.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "order");
        dic.Add("ac", "OrderHasBeenPaid");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("orderid", CmdRequestData.AESEncryptAndEncode(orderid));

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);
        Debug.Log("CheckPaymentOrderPayed" + url);
        HttpHandle handle = new HttpHandle(url, CmdRequestData.RequestPaymentOrderPayed, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 初始化支付请求.
    /// </summary>
    /// <param name="productid"></param>
    /// <param name="pauth"></param>
    /// <param name="deviceid"></param>
    /// <param name="payEnter"></param>
    /// <param name="couponid"></param>
    public EPAYMENT_RESULT InitPaymentAppleRequset(string productid, string pauth, string deviceid, EPAYMENTENTERWAY payEnter, string couponid = null)
    {
        // Always sends and always returns ServerOrderInitSuccess. There is no connectivity check
        // and no action mapping; the action is fixed to ApplePay.
        Dictionary<string, string> dicForApple = new Dictionary<string, string>();
        dicForApple.Add("r", "api");
        dicForApple.Add("m", "order");
        dicForApple.Add("ac", "ApplePay");
        dicForApple.Add("v", _serverVersion);
        dicForApple.Add("client", _clientStr);

        Dictionary<string, string> datasForApple = new Dictionary<string, string>();
        datasForApple.Add("device_id", CmdRequestData.AESEncryptAndEncode(deviceid));
        datasForApple.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));
        if (couponid != null)
        {
            //优惠卷
            datasForApple.Add("couponid", CmdRequestData.AESEncryptAndEncode(couponid));
        }
        datasForApple.Add("productid", CmdRequestData.AESEncryptAndEncode(productid));
        datasForApple.Add("channel", CmdRequestData.AESEncryptAndEncode(payEnter.ToString()));//支付方式

        string urlForApple = HttpHandle.SpliceUrl(_usingHttpUrl, dicForApple);
        HttpHandle handleForApple = new HttpHandle(urlForApple, CmdRequestData.RequestPaymentData, EHTTPACTIONHANDLETYPE.POST);
        // A fixed start event for the shared RequestPaymentData decoder, playing the role the func
        // mapping plays in InitPaymentRequset.
        handleForApple.CustomParameter = EGameEvent.HttpPaymentOrderBackApplePayStart;
        handleForApple.SetHeader(_comHeader);
        handleForApple.SetPostValue(datasForApple);
        NetworkManager.Instance.HttpAction(handleForApple);

        return EPAYMENT_RESULT.ServerOrderInitSuccess;
    }

    /// <summary>
    /// 验证商品是否已购买.
    /// </summary>
    /// <param name="pauth"></param>
    /// <param name="deviceid"></param>
    /// <param name="orderid"></param>
    /// <param name="payRevertInfo"></param>
    /// <param name="productId"></param>
    public void CheckPaymentAppleOrderPayed(
        string pauth, string deviceid, string orderid, string payRevertInfo, string productId)
    {
        // Posts device id, order id, pauth, payRevertInfo and productId, each AES-encoded. The
        // reply goes to the shared RequestPaymentOrderPayed decoder.
        Dictionary<string, string> dicForApple = new Dictionary<string, string>();
        dicForApple.Add("r", "api");
        dicForApple.Add("m", "order");
        dicForApple.Add("ac", "ApplePayValidate");
        dicForApple.Add("v", _serverVersion);
        dicForApple.Add("client", _clientStr);

        string urlForApple = HttpHandle.SpliceUrl(_usingHttpUrl, dicForApple);

        Dictionary<string, string> datasForApple = new Dictionary<string, string>();
        datasForApple.Add("device_id", CmdRequestData.AESEncryptAndEncode(deviceid));
        datasForApple.Add("orderid", CmdRequestData.AESEncryptAndEncode(orderid));
        datasForApple.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));

        datasForApple.Add("pay_revert_info", CmdRequestData.AESEncryptAndEncode(payRevertInfo));
        datasForApple.Add("productid", CmdRequestData.AESEncryptAndEncode(productId));

        HttpHandle handleForApple = new HttpHandle(urlForApple, CmdRequestData.RequestPaymentOrderPayed, EHTTPACTIONHANDLETYPE.POST);
        handleForApple.SetHeader(_comHeader);
        handleForApple.SetPostValue(datasForApple);
        NetworkManager.Instance.HttpAction(handleForApple);
    }

    /// <summary>
    /// 向服务器请求验证华为支付是否成功
    /// </summary>
    /// <param name="pauth"></param>
    /// <param name="purchaseToken"></param>
    /// <param name="productId"></param>
    /// <param name="accountFlag"></param>
    public void CheckPaymentHuaweiOrderPayed(string pauth, string purchaseToken, string productId, string accountFlag)
    {
        // Uses the interface12 action with its own post fields. The reply shares the
        // RequestPaymentOrderPayed decoder with the other order checks.
        Dictionary<string, string> dicForHuawei = new Dictionary<string, string>();
        dicForHuawei.Add("r", "api");
        dicForHuawei.Add("m", "order");
        dicForHuawei.Add("ac", "interface12");
        dicForHuawei.Add("v", _serverVersion);
        dicForHuawei.Add("client", _clientStr);

        string urlForHuawei = HttpHandle.SpliceUrl(_usingHttpUrl, dicForHuawei);

        Dictionary<string, string> datasForHuawei = new Dictionary<string, string>();
        datasForHuawei.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));
        datasForHuawei.Add("purchaseToken", CmdRequestData.AESEncryptAndEncode(purchaseToken));
        datasForHuawei.Add("productId", CmdRequestData.AESEncryptAndEncode(productId));
        datasForHuawei.Add("accountFlag", CmdRequestData.AESEncryptAndEncode(accountFlag));
        Debug.Log("accountFlag=" + accountFlag);
        Debug.Log("productId=" + productId);

        HttpHandle handleForHuawei = new HttpHandle(urlForHuawei, CmdRequestData.RequestPaymentOrderPayed, EHTTPACTIONHANDLETYPE.POST);
        handleForHuawei.SetHeader(_comHeader);
        handleForHuawei.SetPostValue(datasForHuawei);
        NetworkManager.Instance.HttpAction(handleForHuawei);
    }

    /// <summary>
    /// 检查支付部分课程是否已支付.
    /// </summary>
    public void CheckSectionPayed(string productid, string pauth)
    {
        // productid is posted under the section key and also stored in CustomParameter, so the
        // shared RequesSectionPayed decoder gets it with the reply.
        Dictionary<string, string> dicForApple = new Dictionary<string, string>();
        dicForApple.Add("r", "api");
        dicForApple.Add("m", "order");
        dicForApple.Add("ac", "IsPayThisSection");
        dicForApple.Add("v", _serverVersion);
        dicForApple.Add("client", _clientStr);

        Dictionary<string, string> datasForApple = new Dictionary<string, string>();
        datasForApple.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));
        datasForApple.Add("section", CmdRequestData.AESEncryptAndEncode(productid));

        string urlForApple = HttpHandle.SpliceUrl(_usingHttpUrl, dicForApple);

        HttpHandle handleForApple = new HttpHandle(urlForApple, CmdRequestData.RequesSectionPayed, EHTTPACTIONHANDLETYPE.POST);
        handleForApple.SetHeader(_comHeader);
        handleForApple.SetPostValue(datasForApple);
        handleForApple.CustomParameter = productid;
        NetworkManager.Instance.HttpAction(handleForApple);
    }

    /// <summary>
    /// 检查支付部分课程是否已支付.
    /// </summary>
    public void CheckSectionPayedForGuest(string productid, string deviceid)
    {
        // Guest form of CheckSectionPayed: a device id replaces pauth, with the same action
        // module, decoder and CustomParameter use.
        Dictionary<string, string> dicForApple = new Dictionary<string, string>();
        dicForApple.Add("r", "api");
        dicForApple.Add("m", "order");
        dicForApple.Add("ac", "TempUserIsPayThisSection");
        dicForApple.Add("v", _serverVersion);
        dicForApple.Add("client", _clientStr);

        Dictionary<string, string> datasForApple = new Dictionary<string, string>();
        datasForApple.Add("device_id", CmdRequestData.AESEncryptAndEncode(deviceid));
        datasForApple.Add("section", CmdRequestData.AESEncryptAndEncode(productid));

        string urlForApple = HttpHandle.SpliceUrl(_usingHttpUrl, dicForApple);

        HttpHandle handleForApple = new HttpHandle(urlForApple, CmdRequestData.RequesSectionPayed, EHTTPACTIONHANDLETYPE.POST);
        handleForApple.SetHeader(_comHeader);
        handleForApple.SetPostValue(datasForApple);
        handleForApple.CustomParameter = productid;
        NetworkManager.Instance.HttpAction(handleForApple);
    }

    /// <summary>
    /// 获取苹果支付接口配置
    /// </summary>
    public void PayInterfaceInit()
    {
        // Part of InitNetData and guarded by ApplePayInterfaceInited. When already loaded or
        // offline it returns silently, without a try-load flag.
        if (ApplePayInterfaceInited == false)
        {
            if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.None)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("r", "api");
                dic.Add("m", "order");
                dic.Add("ac", "interface1");
                dic.Add("v", _serverVersion);
                dic.Add("client", _clientStr);

                string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);
                HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeApplePayInterface);
                handle.SetHeader(_comHeader);
                NetworkManager.Instance.HttpAction(handle);
            }

        }
    }

    /// <summary>
    /// 获取产品数据.
    /// </summary>
    public void GetProductInfo(string pauth = null)
    {
        // Offline, it returns before building anything, and no decoder runs.
        if (DeviceManager.Instance.NetworkState == ENETWORKTYPE.None)
            return;

        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "order");
        dic.Add("ac", "getProductInfo");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        // pauth is optional, so a guest can ask too. device_id is always included.
        if (string.IsNullOrEmpty(pauth) == false)
        {
            datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));
        }

        datas.Add("device_id", CmdRequestData.AESEncryptAndEncode(DeviceEventHandle.Instance.GetDeviceUUID()));

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeProductInfo, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 拉取产品列表
    /// </summary>
    public void GetProductList(Action<HttpHandle> callback)
    {
        // Uses the same getProductInfo action as GetProductInfo, but sends the reply to the
        // caller's callback rather than DecodeProductInfo, and has no connectivity check.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "order");
        dic.Add("ac", "getProductInfo");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        // Reads the current account's PAuth when the method is called. An empty value leaves pauth
        // out of the body.
        var pAuth = ProxyPlayer.Instance.UserAccountInfo.PAuth;
        if (string.IsNullOrEmpty(pAuth) == false)
        {
            datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pAuth));
        }
        datas.Add("device_id", CmdRequestData.AESEncryptAndEncode(DeviceEventHandle.Instance.GetDeviceUUID()));
        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        HttpHandle handle = new HttpHandle(url, (http =>
        {
            callback?.Invoke(http);
        }), EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 绑定家长邀请码.
    /// </summary>
    /// <param name="pauth"></param>
    /// <param name="code"></param>
    public void RequestBindInviteCode(string pauth, string code)
    {
        // Posts pauth and the invite code, both AES-encoded, and logs the URL. The reply goes to
        // CmdRequestData.BindInviteCode.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "invite");
        dic.Add("ac", "use_invite_code");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));
        datas.Add("invite_code", CmdRequestData.AESEncryptAndEncode(code));

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);
        Debug.Log("RequestBindInviteCode:" + url);

        HttpHandle handle = new HttpHandle(url, CmdRequestData.BindInviteCode, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 测试请求.
    /// </summary>
    public void TLogin()
    {
        // Sends the Login action with fixed literal post values that are not encoded, and only
        // logs the result text. Nothing decodes or stores the reply.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "user");
        dic.Add("ac", "Login");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("device_id", "6577DF30-8AD0-41AF-8B45-6DD6038E63C6");
        datas.Add("mobile", "10000000000");
        datas.Add("login_mode", "mobile");
        datas.Add("mobile_code", "4399");

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);
        Debug.Log("Login->:" + url);
        HttpHandle handle = new HttpHandle(url, http =>
        {
            Debug.Log(http.Result);
        }, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }
    #region 优惠卷
    /// <summary>
    /// 获取请求优惠卷列表
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="productID"></param>
    public void RequestGetCouponList(System.Action<HttpHandle> callback, string productID = "")
    {
        // pauth is always read from ProxyPlayer and always added, even when empty. productID is
        // added only when non-empty.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "coupon");
        dic.Add("ac", "getCouponList");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        var pAuth = ProxyPlayer.Instance.UserAccountInfo.PAuth;
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pAuth));
        if (string.IsNullOrEmpty(productID) == false)
        {
            datas.Add("productid", CmdRequestData.AESEncryptAndEncode(productID));
        }
        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);
        HttpHandle handle = new HttpHandle(url, (http =>
        {
            callback?.Invoke(http);
        }), EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }
    #endregion

    private void NetworkStateChanged(ENETWORKTYPE lastStage, ENETWORKTYPE currentType)
    {
        // Only a change from None to any other state reruns InitNetData. Going offline, or moving
        // between two connected types, does nothing. Loaded items are skipped by their own guards
        // on the rerun, while InitDiscover sends again.
        if (lastStage == ENETWORKTYPE.None
            && (currentType != ENETWORKTYPE.None))
        {
            InitNetData();

        }

    }

    /// <summary>
    /// Returns true only when the stored string equals today's local date in yyyy-MM-dd form. A
    /// missing key, or any other stored string such as an earlier day, gives false.
    /// </summary>
    private bool CheckDailyUpdate()
    {
        bool value = true;

        // Built with the same format SaveDailyUpdate writes, so the two strings can be compared
        // directly.
        string today = DateTime.Now.ToString("yyyy-MM-dd");

        if (PlayerPrefs.HasKey(DailySaveKey))
        {
            if (!PlayerPrefs.GetString(DailySaveKey).Equals(today))
            {
                value = false;
            }
        }
        else
        {
            value = false;
        }

        return value;
    }

    private void SaveDailyUpdate()
    {
        string today = DateTime.Now.ToString("yyyy-MM-dd");

        // Overwrites the previous date, and Save writes PlayerPrefs to storage at once.
        PlayerPrefs.SetString(DailySaveKey, today);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// 获取大资源下载地址
    /// </summary>
    public void GetResourceUrl(string pauth, string client = "", string version = "")
    {
        // Asks for resource download addresses, with pauth always sent and client and version
        // optional. The reply goes to DecodeResourceUrl.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "init");
        dic.Add("ac", "getClientUrl");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));

        // Compared with string.Empty, so "" leaves the field out. This body value is separate from
        // the client query value taken from _clientStr.
        if (client != string.Empty)
        {
            datas.Add("client", CmdRequestData.AESEncryptAndEncode(client));
        }

        if (version != string.Empty)
        {
            datas.Add("version", CmdRequestData.AESEncryptAndEncode(version));
        }

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeResourceUrl, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 获取闯关数据
    /// </summary>
    public void GetLearnRecord(string pauth, string number_id)
    {
        // Posts pauth and number_id, both required, and the reply goes to DecodeLearnRecord.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "info");
        dic.Add("ac", "getRecord");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));
        datas.Add("number_id", CmdRequestData.AESEncryptAndEncode(number_id));

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeLearnRecord, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 上传闯关数据
    /// </summary>
    public void SubmitLearnRecord(string pauth, string archive_answers, string history_star_score, string id,
                                string index, string need_save, string passed, string save_time, string step_score, string type)
    {
        // All ten values are always sent, each AES-encoded. Numbers and flags have to reach this
        // method already formatted as strings.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "info");
        dic.Add("ac", "setRecord");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));
        datas.Add("archive_answers", CmdRequestData.AESEncryptAndEncode(archive_answers));
        datas.Add("history_star_score", CmdRequestData.AESEncryptAndEncode(history_star_score));
        datas.Add("id", CmdRequestData.AESEncryptAndEncode(id));
        datas.Add("index", CmdRequestData.AESEncryptAndEncode(index));
        datas.Add("need_save", CmdRequestData.AESEncryptAndEncode(need_save));
        datas.Add("passed", CmdRequestData.AESEncryptAndEncode(passed));
        datas.Add("save_time", CmdRequestData.AESEncryptAndEncode(save_time));
        datas.Add("step_score", CmdRequestData.AESEncryptAndEncode(step_score));
        datas.Add("type", CmdRequestData.AESEncryptAndEncode(type));

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeSubmitLearnRecord, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 上传课程数据
    /// </summary>
    public void SubmitTopicRecord(string pauth, string rate, string isGetBonus, string listenScore, string readScore,
                                string saveData, string savedStepId, string speakScore, string title, string topicId, string writeScore)
    {
        // All eleven values are always sent, each AES-encoded, and the reply goes to
        // DecodeSubmitTopicRecord.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "info");
        dic.Add("ac", "setTopicRecord");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));
        datas.Add("rate", CmdRequestData.AESEncryptAndEncode(rate));
        datas.Add("isGetBonus", CmdRequestData.AESEncryptAndEncode(isGetBonus));
        datas.Add("listenScore", CmdRequestData.AESEncryptAndEncode(listenScore));
        datas.Add("readScore", CmdRequestData.AESEncryptAndEncode(readScore));
        datas.Add("saveData", CmdRequestData.AESEncryptAndEncode(saveData));
        datas.Add("savedStepId", CmdRequestData.AESEncryptAndEncode(savedStepId));
        datas.Add("speakScore", CmdRequestData.AESEncryptAndEncode(speakScore));
        datas.Add("title", CmdRequestData.AESEncryptAndEncode(title));
        datas.Add("topicId", CmdRequestData.AESEncryptAndEncode(topicId));
        datas.Add("writeScore", CmdRequestData.AESEncryptAndEncode(writeScore));

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeSubmitTopicRecord, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 获取课程数据
    /// </summary>
    public void GetTopicRecord(string pauth, string topicId)
    {
        // Fetches one topic's saved record by pauth and topicId. The reply goes to
        // DecodeTopicRecord.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "info");
        dic.Add("ac", "getTopicRecord");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));
        datas.Add("topicId", CmdRequestData.AESEncryptAndEncode(topicId));

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeTopicRecord, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 获取记录保存时间
    /// </summary>
    public void GetRecordSaveTime(string pauth)
    {
        // Needs only pauth. The reply goes to DecodeRecordSaveTime.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "info");
        dic.Add("ac", "getRecordSaveTime");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeRecordSaveTime, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 上传录音数据
    /// </summary>
    public void SubmitAudioFile(string pauth, string file_content, string file_name)
    {
        // The file content is passed as a string and encrypted like every other field. The reply
        // goes to DecodeSubmitAudioFile.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "info");
        dic.Add("ac", "commitAudioFile");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));
        datas.Add("file_content", CmdRequestData.AESEncryptAndEncode(file_content));
        datas.Add("file_name", CmdRequestData.AESEncryptAndEncode(file_name));

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeSubmitAudioFile, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 获取课程奖励
    /// </summary>
    public void GetCourseBonus(string pauth, string topicId)
    {
        // Posts pauth and topicId. The reply goes to DecodeGetCourseBonus.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "info");
        dic.Add("ac", "getCourseBonus");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));
        datas.Add("topicId", CmdRequestData.AESEncryptAndEncode(topicId));

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeGetCourseBonus, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 获取首星分享奖励
    /// </summary>
    public void GetFirstShareBonus(string pauth)
    {
        // Posts only pauth. The reply goes to DecodeGetFirstShareBonus.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "info");
        dic.Add("ac", "getFirstShareBonus");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeGetFirstShareBonus, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 任务面板信息
    /// </summary>
    public void GetTaskBoardInfo(string pauth)
    {
        // Uses the task module's index action with pauth only. The reply goes to
        // DecodeTaskBoardInfo.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "task");
        dic.Add("ac", "index");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeTaskBoardInfo, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 获取任务奖励
    /// </summary>
    public void GetTaskReward(string pauth, string type)
    {
        // The type string selects which task reward is claimed. The reply goes to
        // DecodeTaskReward.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "task");
        dic.Add("ac", "getReward");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));
        datas.Add("type", CmdRequestData.AESEncryptAndEncode(type));

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeTaskReward, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 获取未领取等级礼包列表
    /// </summary>
    public void GetNotYetReceivedLevelReward(string pauth)
    {
        // Posts pauth only. The reply goes to DecodeNotYetReceivedLevelReward.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "task");
        dic.Add("ac", "levelReward");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeNotYetReceivedLevelReward, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 领取等级礼包
    /// </summary>
    public void GetLevelReward(string pauth, string level)
    {
        // Posts the level as a string next to pauth. The reply goes to DecodeLevelReward.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "task");
        dic.Add("ac", "getLevelReward");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));
        datas.Add("level", CmdRequestData.AESEncryptAndEncode(level));

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeLevelReward, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 上报任务完成信息
    /// </summary>
    /// <param name="taskType"></param>
    public void TaskCompleteByType(string taskType)
    {
        // Reads pauth from ProxyPlayer and returns silently when it is empty, so nothing is
        // reported without a logged-in account.
        string pauth = ProxyPlayer.Instance.UserAccountInfo.PAuth;
        if (string.IsNullOrEmpty(pauth))
        {
            return;
        }

        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "task");
        dic.Add("ac", "completeTask");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));
        datas.Add("type", CmdRequestData.AESEncryptAndEncode(taskType));
        Debug.Log(url);

        // Null callback: the reply is not handled here.
        HttpHandle handle = new HttpHandle(url, null, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 获取商店信息
    /// </summary>
    /// <param name="onOverTime">是否已经请求超时</param>
    public void GetStoreInfo(string pauth, Callback<bool> onOverTime = null)
    {
        // onOverTime is stored in CustomParameter, where DecodeStoreInfo can reach it with the
        // reply. It may be null.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "exchange");
        dic.Add("ac", "index");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeStoreInfo, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        handle.CustomParameter = onOverTime;
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 兑换头饰
    /// </summary>
    public void ExchangeHeadWear(string pauth, string head_dress)
    {
        // Posts pauth and the chosen item. The reply goes to DecodeExchangeHeadWear.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "exchange");
        dic.Add("ac", "getHeadDress");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));
        datas.Add("head_dress", CmdRequestData.AESEncryptAndEncode(head_dress));

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeExchangeHeadWear, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    /// <summary>
    /// 更换头饰
    /// </summary>
    public void UseHeadWear(string pauth, string head_dress)
    {
        // Same body as ExchangeHeadWear but with the useHeadDress action and DecodeUseHeadWear as
        // the decoder.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "exchange");
        dic.Add("ac", "useHeadDress");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));
        datas.Add("head_dress", CmdRequestData.AESEncryptAndEncode(head_dress));

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeUseHeadWear, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    //单词城堡主配置列表数据
    public void GetWordCastleThemeListInfo(string page, string limit = "6", string w = "", string h = "")
    {
        // page is always sent. limit, "6" by default, is sent unless the caller passes an empty
        // value.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "word");
        dic.Add("ac", "themeList");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("page", CmdRequestData.AESEncryptAndEncode(page));
        if (string.IsNullOrEmpty(limit) == false)
        {
            datas.Add("limit", CmdRequestData.AESEncryptAndEncode(limit));
        }
        // w and h are sent only together. If just one is given, both are left out.
        if (string.IsNullOrEmpty(w) == false && string.IsNullOrEmpty(h) == false)
        {
            datas.Add("w", CmdRequestData.AESEncryptAndEncode(w));
            datas.Add("h", CmdRequestData.AESEncryptAndEncode(h));
        }

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeWordCastleThemeListInfo, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    //单词城堡单词列表请求
    public void GetWordCastleListInfo(string page, string theme_id, string limit = "-1", string w = "", string h = "")
    {
        // page and theme_id are required. limit defaults to "-1" and is sent unless empty. The w
        // and h pairing matches GetWordCastleThemeListInfo.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "word");
        dic.Add("ac", "wordList");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("page", CmdRequestData.AESEncryptAndEncode(page));
        datas.Add("theme_id", CmdRequestData.AESEncryptAndEncode(theme_id));

        if (string.IsNullOrEmpty(limit) == false)
        {
            datas.Add("limit", CmdRequestData.AESEncryptAndEncode(limit));
        }
        if (string.IsNullOrEmpty(w) == false && string.IsNullOrEmpty(h) == false)
        {
            datas.Add("w", CmdRequestData.AESEncryptAndEncode(w));
            datas.Add("h", CmdRequestData.AESEncryptAndEncode(h));
        }

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeWordCastleListInfo, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    //单词城堡任务面板
    public void GetWordCastleTaskInfo(string pauth)
    {
        // Posts pauth only. The reply goes to DecodeWordCastleTaskInfo.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "word");
        dic.Add("ac", "wordTask");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodeWordCastleTaskInfo, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    //请求英文绘本分类列表
    public void GetPictureBookThemeInfo()
    {
        // Offline it does nothing. Online it sends no post values and hands the reply to
        // DecodePictureBookThemeInfo.
        if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.None)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("r", "api");
            dic.Add("m", "pictureBook");
            dic.Add("ac", "getTheme");
            dic.Add("v", _serverVersion);
            dic.Add("client", _clientStr);

            string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);
            HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodePictureBookThemeInfo);
            handle.SetHeader(_comHeader);
            NetworkManager.Instance.HttpAction(handle);
        }
    }

    //请求英文绘本列表
    public void GetPictureBookListInfo(string page, string theme_id, string limit = "6", string w = "", string h = "")
    {
        // Same optional-field rules as GetWordCastleListInfo, but limit defaults to "6".
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "pictureBook");
        dic.Add("ac", "list");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("page", CmdRequestData.AESEncryptAndEncode(page));
        datas.Add("theme_id", CmdRequestData.AESEncryptAndEncode(theme_id));

        if (string.IsNullOrEmpty(limit) == false)
        {
            datas.Add("limit", CmdRequestData.AESEncryptAndEncode(limit));
        }
        if (string.IsNullOrEmpty(w) == false && string.IsNullOrEmpty(h) == false)
        {
            datas.Add("w", CmdRequestData.AESEncryptAndEncode(w));
            datas.Add("h", CmdRequestData.AESEncryptAndEncode(h));
        }

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodePictureBookListInfo, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    //请求英文绘本单独信息
    public void GetPictureBookInfo(string id, string pauth = "", string w = "", string h = "", string version = "")
    {

        // id is always sent. pauth and version are sent only when non-empty, and w and h only as a
        // pair.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "pictureBook");
        dic.Add("ac", "getDetail");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("id", CmdRequestData.AESEncryptAndEncode(id));

        if (string.IsNullOrEmpty(pauth) == false)
        {
            datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));
        }

        if (string.IsNullOrEmpty(w) == false && string.IsNullOrEmpty(h) == false)
        {
            datas.Add("w", CmdRequestData.AESEncryptAndEncode(w));
            datas.Add("h", CmdRequestData.AESEncryptAndEncode(h));
        }

        if (string.IsNullOrEmpty(version) == false)
        {
            datas.Add("version", CmdRequestData.AESEncryptAndEncode(version));
        }

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodePictureBookInfo, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    //绘本视频请求阅读次数提交
    public void GetPictureView(string id)
    {
        // Posts only the id, with no pauth. The reply goes to DecodePictureView.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "pictureBook");
        dic.Add("ac", "incPictureView");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("id", CmdRequestData.AESEncryptAndEncode(id));

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodePictureView, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    //英文绘本请求任务完成情况
    public void PictureTask(string pauth)
    {
        // Posts pauth only. The reply goes to DecodePictureTask.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("r", "api");
        dic.Add("m", "pictureBook");
        dic.Add("ac", "pictureTask");
        dic.Add("v", _serverVersion);
        dic.Add("client", _clientStr);

        string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);

        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("pauth", CmdRequestData.AESEncryptAndEncode(pauth));

        HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodePictureTask, EHTTPACTIONHANDLETYPE.POST);
        handle.SetHeader(_comHeader);
        handle.SetPostValue(datas);
        NetworkManager.Instance.HttpAction(handle);
    }

    //获取绘本分享信息
    public void GetPictureShareInfo()
    {
        // Offline it does nothing. Online it sends no post values and hands the reply to
        // DecodePictureShareInfo.
        if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.None)
        {

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("r", "api");
            dic.Add("m", "pictureBook");
            dic.Add("ac", "getShare");
            dic.Add("v", _serverVersion);
            dic.Add("client", _clientStr);

            string url = HttpHandle.SpliceUrl(_usingHttpUrl, dic);
            HttpHandle handle = new HttpHandle(url, CmdRequestData.DecodePictureShareInfo);
            handle.SetHeader(_comHeader);
            NetworkManager.Instance.HttpAction(handle);
        }

    }
}
