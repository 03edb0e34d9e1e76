/*
 * Keeps the current player's account record, last-login details and device settings in one lazily
 * created singleton, persisting them in PlayerPrefs and syncing them with the server through
 * ProxyNetData. Server calls share a pattern: store the caller's callback, start a five-second
 * timeout coroutine on CoroutineManager, send the request, then let the broadcast reply handler or
 * the timeout, whichever runs first, stop the other and invoke and clear the callback. Init loads
 * settings and registers the broadcast listeners, and End removes them and drops the singleton.
 * InitUserInfo must run before members that read _userInfo or _lastLoginInfo, because it loads the
 * last-login record first and then uses it to choose which stored account to load.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityFramework;

/// <summary>
/// 用户数据代理
/// </summary>
public class ProxyPlayer : ProxyBase
{
    /// <summary>
    /// Signature of the function that sends a section purchase check; the constructor points it at
    /// ProxyNetData.Instance.CheckSectionPayed and SetCheckSectionPayedHandle can replace it.
    /// </summary>
    public delegate void CheckSectionPayedHandle(string productid, string pauth);

    /// <summary>
    /// Created on first Instance access and set back to null in End, so the next access after End
    /// builds a fresh proxy.
    /// </summary>
    private static ProxyPlayer _instance;

    //标记玩家打开应用的次数
    private const string _firstTimeOpenApplicationKey = "FirstTimeOpenApplication";

    /// <summary>
    /// Prefix of the PlayerPrefs key holding an account's JSON; SaveLocalUserInfo appends the
    /// account Id, and GetUserInfoFromLocal reads the bare prefix when no login is remembered,
    /// which is also the key ClearGuestUserInfo deletes.
    /// </summary>
    private const string _userInfoKey = "UserInfo";
    /// <summary>
    /// Archive name ArchiveManager uses for an account with no Id, and the source archive copied
    /// into a registered account's archive after a login.
    /// </summary>
    private const string touristArchive = "GuestUser";

    //上次登录信息
    private LastLoginInfo _lastLoginInfo;

    //玩家账户
    private UserAccountInfo _userInfo;

    //判断用户信息是否存在异常
    private bool _hasLoginException = false;
    /// <summary>
    /// Last failure kind recorded with _hasLoginException; a successful reply clears only the flag
    /// and leaves this value as it was.
    /// </summary>
    private GetUserInfoResultCode _loginExceptionCode;

    #region 检查购买

    /// <summary>
    /// Sender used by the async CheckSectionPayed overload once the loading UI is shown.
    /// </summary>
    private CheckSectionPayedHandle _checkSectionPayedHandle;
    /// <summary>
    /// Loading indicator of the most recent async purchase check; OnCheckPayedCallback completes
    /// it, and a newer check overwrites it.
    /// </summary>
    ProgressableCommandBase progressHandle;

    #endregion 检查购买

    #region 获取游客及用户信息

    /// <summary>
    /// A non-null value means a user-info request is in flight; later callers are chained onto it
    /// instead of sending another request.
    /// </summary>
    private Callback<GetUserInfoResultCode> _onUserInfoGetDone;
    /// <summary>
    /// Pending guest-info callbacks, chained the same way as _onUserInfoGetDone.
    /// </summary>
    private Callback<GetUserInfoResultCode> _onGuestInfoGetDone;

    /// <summary>
    /// Pending invite-code callbacks; non-null while a bind request is waiting for its reply or
    /// timeout.
    /// </summary>
    private Callback<string> _onBindCodeDone;

    //超时协程
    private Coroutine _getUserinfoTimeout;

    /// <summary>
    /// Timeout coroutines for guest info, purchase checks and invite codes; each is stopped and
    /// nulled by its reply handler or nulls itself after firing.
    /// </summary>
    private Coroutine _getGuestinfoTimeout;
    private Coroutine _checkPayedTimeout;
    private Coroutine _bindCodeTimeout;

    //发送手机验证码的回调
    private Callback<string> _onSendMobileCode;

    /// <summary>
    /// Timeout for the SMS code request, stopped by OnSendMobileCodeCallBack.
    /// </summary>
    private Coroutine _sendMobileCodeTimeout;

    //绑定解绑手机号的回调
    private Callback<string> _onBindMobileNum;

    /// <summary>
    /// Timeout for the phone bind or unbind request, stopped by OnBindOrUnbindMobileNumberCallBack.
    /// </summary>
    private Coroutine _bindMobileTimeout;

    #endregion 获取游客及用户信息

    #region 设置相关

    /// <summary>
    /// Each setting is a PlayerPrefs key plus a cached int; the Init methods load the stored value
    /// or write a default (net data 0, music 1, rest time and rest play times -1) so the key exists
    /// on the next run.
    /// </summary>
    private string _netDataSwitchKey = "NetDataSwitch";
    private string _musicSwitchKey = "MusicSwitch";
    private int _netDataSwitch;
    private int _musicSwitch;
    private string _restTimeKey = "RestTime";
    private int _restTime;
    private string _restPlayTimesKey = "RestPlayTimes";
    private int _restPlayTimes;

    #endregion 设置相关

    #region 课程学习相关

    /// <summary>
    /// Both keys are combined with "|" and the account Id, so each account keeps its own day string
    /// and its own list of steps played that day.
    /// </summary>
    private const string _saveDayKey = "SaveDay";
    private const string _todayLearnStepsKey = "TodayLearnSteps";
    public AudioClip curBGM;
    /// <summary>
    /// Step ids played today by the current account, kept unique by AddTodayLearnStep and reloaded
    /// or cleared by InitTodayTopicPlayTimes.
    /// </summary>
    private List<string> todayLearnSteps = new List<string>();

    #endregion 课程学习相关

    #region 体验激活相关

    /// <summary>
    /// Combined with the account Id; the stored value becomes 1 once SetOpenedExperienceActivate
    /// runs for that account.
    /// </summary>
    private const string _experienceActivateKey = "ShowExperienceActivateKey";

    #endregion 体验激活相关

    #region 青少年模式

    /// <summary>
    /// Cached from the "EnterTeenagerMode" int pref; _enterTeenagerModePwdKey names the pref
    /// holding the lock password.
    /// </summary>
    private bool _isEnterTeenagerMode;
    private string _enterTeenagerModePwdKey = "enterTeenagerModePwdKey";

    #endregion 青少年模式

    /// <summary>
    /// One entry per level id while a purchase check for it is pending; the value is the chain of
    /// callers, and OnCheckPayedCallback removes the entry when it delivers a result.
    /// </summary>
    private Dictionary<string, Callback<GetUserInfoResultCode, bool>> _onCheckPayedDoneDic = new Dictionary<string, Callback<GetUserInfoResultCode, bool>>();

    /// <summary>
    /// Builds the proxy on first access, which runs the constructor and so touches
    /// ProxyNetData.Instance.
    /// </summary>
    public static ProxyPlayer Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ProxyPlayer();
            }

            return _instance;
        }
    }

    /// <summary>
    /// True after a device_diff, pauth_error or pauth_too_long reply; an ok user-info reply or an
    /// already_buy or not_buy check reply sets it back to false.
    /// </summary>
    public bool HasLoginException
    {
        get { return _hasLoginException; }
    }

    public GetUserInfoResultCode LoginExceptionCode
    {
        get { return _loginExceptionCode; }
    }

    /// <summary>
    /// Login is inferred only from a non-empty PAuth on the current record; this reads _userInfo,
    /// so InitUserInfo must have run.
    /// </summary>
    public bool IsLogin
    {
        get
        {
            return (!string.IsNullOrEmpty(_userInfo.PAuth));
        }
    }

    /// <summary>
    /// Only the run that first creates the key sees 1: on the first launch
    /// InitFirstTimeOpenApplication writes 1 and this is true, the next launch turns it to 0, and
    /// it stays 0 afterwards.
    /// </summary>
    public bool IsFirstTimeOpenApplication
    {
        get
        {
            return PlayerPrefs.GetInt(_firstTimeOpenApplicationKey) == 1;
        }
    }

    /// <summary>
    /// A phone counts as bound whenever the record's PhoneNumberUI is non-empty.
    /// </summary>
    public bool IsBindMobile
    {
        get
        {
            return !string.IsNullOrEmpty(UserAccountInfo.PhoneNumberUI);
        }
    }

    public string GetMoblieUINum
    {
        get { return UserAccountInfo.PhoneNumberUI; }
    }

    /// <summary>
    /// Registers under EPROXYTYPE.ProxyPlayer and installs the default purchase-check sender;
    /// settings and user data load later in Init and InitUserInfo.
    /// </summary>
    public ProxyPlayer() : base(EPROXYTYPE.ProxyPlayer)
    {
        //初始化检查
        if (_checkSectionPayedHandle == null)
        {
            _checkSectionPayedHandle = ProxyNetData.Instance.CheckSectionPayed;
        }
    }

    /// <summary>
    /// Loads rest time, music and net data switches and teenager mode from PlayerPrefs, then
    /// subscribes to eight broadcasts. Account data is not loaded here; InitUserInfo does that.
    /// ReleaseTimeoutCor is attached to CoroutineManager.onDestroy so pending timers are stopped
    /// when that manager is destroyed.
    /// </summary>
    protected override void Init()
    {
        base.Init();

        //初始化休息时间
        InitRestTime();

        InitMusicSwitch();

        InitNetDataSwitch();
        //初始化进入青少年模式状态
        InitTeenagerMode();

        BroadcastManager.AddListener<string>((ushort)EEVENTTYPE.GET_USERINFO, GetUserInfoFromServer);
        BroadcastManager.AddListener<string>((ushort)EEVENTTYPE.GET_GUEST_INFO, GetGuestInfoFromServer);
        BroadcastManager.AddListener<string>((ushort)EEVENTTYPE.UPLOAD_COMMONDATA_DONE, OnUploadCommonDataDone);
        BroadcastManager.AddListener<string>((ushort)EEVENTTYPE.UPLOAD_GAMEINFO_DONE, OnUploadGameInfoDone);
        BroadcastManager.AddListener<string>((ushort)EEVENTTYPE.UPLOAD_TOPICDATA_DONE, OnUploadTopicDataDone);
        BroadcastManager.AddListener<string>((ushort)EEVENTTYPE.UPLOAD_TOPIC_STEP_DATA_DONE, OnUploadTopicStepDataDone);
        BroadcastManager.AddListener<string, string>((ushort)EEVENTTYPE.CHECK_SECTION_PAYED, OnCheckPayedCallback);
        BroadcastManager.AddListener((ushort)EEVENTTYPE.SHOW_OLD_USER_ALERT, ShowOldUserUpAlert);

        CoroutineManager.Instance.onDestroy += ReleaseTimeoutCor;
    }

    /// <summary>
    /// Removes the same eight listeners Init added, runs the base cleanup, then clears the
    /// singleton so Instance creates a new proxy afterwards.
    /// </summary>
    protected override void End()
    {
        BroadcastManager.RemoveListener<string>((ushort)EEVENTTYPE.GET_USERINFO, GetUserInfoFromServer);
        BroadcastManager.RemoveListener<string>((ushort)EEVENTTYPE.GET_GUEST_INFO, GetGuestInfoFromServer);
        BroadcastManager.RemoveListener<string>((ushort)EEVENTTYPE.UPLOAD_COMMONDATA_DONE, OnUploadCommonDataDone);
        BroadcastManager.RemoveListener<string>((ushort)EEVENTTYPE.UPLOAD_GAMEINFO_DONE, OnUploadGameInfoDone);
        BroadcastManager.RemoveListener<string>((ushort)EEVENTTYPE.UPLOAD_TOPICDATA_DONE, OnUploadTopicDataDone);
        BroadcastManager.RemoveListener<string>((ushort)EEVENTTYPE.UPLOAD_TOPIC_STEP_DATA_DONE, OnUploadTopicStepDataDone);
        BroadcastManager.RemoveListener<string, string>((ushort)EEVENTTYPE.CHECK_SECTION_PAYED, OnCheckPayedCallback);
        BroadcastManager.RemoveListener((ushort)EEVENTTYPE.SHOW_OLD_USER_ALERT, ShowOldUserUpAlert);

        base.End();

        _instance = null;
    }

    public UserAccountInfo UserAccountInfo
    {
        get { return _userInfo; }
        private set { _userInfo = value; }
    }

    /// <summary>
    /// Maps the "A" and "B" entries of PayProduct to a permission level: ["A","B"] gives All, ["A"]
    /// gives ClassA, ["B"] gives ClassB and an empty list gives None. Requires PayProduct to be
    /// non-null.
    /// </summary>
    public UserProductPermissionType ProductPermission
    {
        get
        {
            bool hasClassA = _userInfo.GameInfo.PayProduct.Contains("A");
            bool hasClassB = _userInfo.GameInfo.PayProduct.Contains("B");
            if (hasClassA && hasClassB)
            {
                return UserProductPermissionType.All;
            }
            else if (hasClassA)
            {
                return UserProductPermissionType.ClassA;
            }
            else if (hasClassB)
            {
                return UserProductPermissionType.ClassB;
            }
            else
            {
                return UserProductPermissionType.None;
            }
        }
    }

    public LastLoginInfo LastLoginInfo
    {
        get { return _lastLoginInfo; }
    }

    /// <summary>
    /// The order matters: the last-login record must be loaded before InitLocalUserInfo, which
    /// reads it to choose the PlayerPrefs key of the account to load.
    /// </summary>
    public void InitUserInfo()
    {
        InitFirstTimeOpenApplication();

        InitLastLoginInfo();

        InitLocalUserInfo();
    }

    /// <summary>
    /// 在需要服务端数据时调用
    /// </summary>
    public void InitUserServerInfo()
    {
        if (IsLogin)
        {
            ProxyNetData.Instance.GetUserInfo(_userInfo.PAuth);
        }
    }

    /// <summary>
    /// 获取远端用户数据
    /// </summary>
    /// <param name="onDone"></param>
    public void GetUserInfoFromServer(Callback<GetUserInfoResultCode> onDone)
    {
        if (_onUserInfoGetDone != null)
        {
            _onUserInfoGetDone += onDone;
            return;
        }
        _onUserInfoGetDone = onDone;

        _getUserinfoTimeout = CoroutineManager.Instance.StartCoroutine(GetUserinfoTimeOut());

        ProxyNetData.Instance.GetUserInfo(_userInfo.PAuth);
    }

    /// <summary>
    /// Same coalescing pattern for guest data: one request and one timeout per batch of callers,
    /// with the reply handled by the string overload of GetGuestInfoFromServer.
    /// </summary>
    public void GetGuestInfoFromServer(Callback<GetUserInfoResultCode> onDone)
    {
        if (_onGuestInfoGetDone != null)
        {
            _onGuestInfoGetDone += onDone;
            return;
        }

        _onGuestInfoGetDone = onDone;
        _getGuestinfoTimeout = CoroutineManager.Instance.StartCoroutine(GetGuestinfoTimeOut());

        ProxyNetData.Instance.GetGuestInfo();
    }

    /// <summary>
    /// 初始化用户是否第一次打开应用数据====================
    /// </summary>
    private void InitFirstTimeOpenApplication()
    {
        if (!PlayerPrefs.HasKey(_firstTimeOpenApplicationKey))
        {
            PlayerPrefs.SetInt(_firstTimeOpenApplicationKey, 1);
        }
        else if (PlayerPrefs.GetInt(_firstTimeOpenApplicationKey) == 1)
        {
            PlayerPrefs.SetInt(_firstTimeOpenApplicationKey, 0);
        }
    }

    /// <summary>
    /// 用户数据初始化
    /// </summary>
    private void InitLocalUserInfo()
    {
        if (!GetUserInfoFromLocal())
        {
            CreatNewUser();
        }
        InitTodayTopicPlayTimes();


        // Accounts without an Id all share the guest archive.
        string io = (!string.IsNullOrEmpty(_userInfo.Id)) ? _userInfo.Id : touristArchive;

        ArchiveManager.Instance.SwitchPlayer(io);
    }

    /// <summary>
    /// 创建新用户
    /// </summary>
    private void CreatNewUser()
    {
        _userInfo = new UserAccountInfo();
    }

    /// <summary>
    /// 从本地拿用户数据
    /// </summary>
    /// <returns></returns>
    private bool GetUserInfoFromLocal()
    {
        string prefsKey = _userInfoKey;
        if (_lastLoginInfo != null && _lastLoginInfo.IsLogined)
        {
            prefsKey = _userInfoKey + _lastLoginInfo.Id;
        }
        if (PlayerPrefs.HasKey(prefsKey))
        {
            string json = PlayerPrefs.GetString(prefsKey);
            _userInfo = new UserAccountInfo(json);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 处理获取到的游客信息
    /// </summary>
    /// <param name="result"></param>
    private void GetGuestInfoFromServer(string result)
    {
        if (_getGuestinfoTimeout != null)
        {
            CoroutineManager.Instance.StopCoroutine(_getGuestinfoTimeout);
            _getGuestinfoTimeout = null;
        }

        XMDebug.Log("游客信息结果->" + result);

        if (!string.IsNullOrEmpty(result))
        {
            Hashtable hashTable = MiniJSON.jsonDecode(CmdRequestData.Decode(result)) as Hashtable;

            if (hashTable["data"] != null)
            {
                Hashtable data = hashTable["data"] as Hashtable;

                string uid = data["uid"] as string;
                int status = System.Convert.ToInt32(data["status"]);
                // A missing pay_product leaves payProduct null, and PayProduct then holds null;
                // CheckProductPayed and CheckSectionPayed treat null as nothing bought.
                List<string> payProduct = (((ArrayList)data["pay_product"])?.ToArray(typeof(string)) as string[])?.ToList();

                string userinfo = PlayerPrefs.GetString(_userInfoKey + uid);
                if (PlayerPrefs.HasKey(_userInfoKey + uid))
                {
                    _userInfo = new UserAccountInfo(userinfo);
                }
                else
                {
                    CreatNewUser();
                }

                _userInfo.Id = uid;
                _userInfo.GameInfo.PayProduct = payProduct;
                _userInfo.GameInfo.Status = status;

                // Adds every topic id the archive holds so progress recorded before this reply
                // stays on the account.
                for (int i = 0; i < ArchiveManager.Instance.SavedTopicId.Count; i++)
                {
                    _userInfo.GameInfo.AddTopicId(ArchiveManager.Instance.SavedTopicId[i]);
                }
                SaveLocalUserInfo();

                RefreshUserInfo();
            }
        }
    }

    /// <summary>
    /// 添加被学习的专题id
    /// </summary>
    /// <param name="topicId"></param>
    public void AddTopic(string topicId)
    {
        //检一下是否已登陆
        if (_userInfo != null && _userInfo.GameInfo != null && !UserAccountInfo.GameInfo.TopicId.Contains(topicId))
        {
            _userInfo.GameInfo.AddTopicId(topicId);
        }
    }

    /// <summary>
    /// 从服务端得到数据覆盖，=========
    /// </summary>
    /// <param name="result"></param>
    private void GetUserInfoFromServer(string result)
    {
        bool success = false;

        if (_getUserinfoTimeout != null)
        {
            CoroutineManager.Instance.StopCoroutine(_getUserinfoTimeout);
            _getUserinfoTimeout = null;
        }

        Debug.Log("获取用户信息回调：" + result);

        GetUserInfoResultCode resultCode = GetUserInfoResultCode.Fail;

        if (!string.IsNullOrEmpty(result))
        {
            Hashtable hashTable = MiniJSON.jsonDecode(CmdRequestData.Decode(result)) as Hashtable;
            if (hashTable["data"] != null)
            {
                hashTable = hashTable["data"] as Hashtable;
                string code = hashTable["code"] as string;

                if (code.Contains("ok"))
                {
                    success = true;

                    _hasLoginException = false;
                    resultCode = GetUserInfoResultCode.Success;

                    Hashtable userinfo = hashTable["userinfo"] as Hashtable;

                    //服务器存储信息
                    Hashtable commonDataTable = null;
                    if (userinfo.ContainsKey("commondata"))
                    {
                        commonDataTable = userinfo["commondata"] as Hashtable;
                    }

                    Hashtable gameInfoTable = null;
                    if (userinfo.ContainsKey("gameinfo"))
                    {
                        gameInfoTable = userinfo["gameinfo"] as Hashtable;
                    }

                    //来自登录失败的请求
                    if (LoginManager.Instance.IsDoingLogin)
                    {
                        // While a login is in progress, PermissionSynResult decides what happens
                        // to local progress. Fail or AlreadyBuy discards it. Sync or NoNeed
                        // discards it only when the server gameinfo has a last step, last chapter,
                        // topic id or course id, and otherwise marks the copy as failed. Any other
                        // value marks it failed. A failed copy means guest progress is kept and
                        // moved to the registered account.
                        bool isCopyServerDataFail = false;
                        //状态不确定
                        if (LoginManager.Instance.PermissionSynResult == PermissionSyncResult.Fail ||
                            LoginManager.Instance.PermissionSynResult == PermissionSyncResult.AlreadyBuy)
                        {
                            // PAuth is carried across CreatNewUser because IsLogin depends on it.
                            string pauth = _userInfo.PAuth;
                            //放弃保留的本地数据
                            CreatNewUser();
                            _userInfo.PAuth = pauth;
                        }
                        else
                        //确定应该复制服务端数据
                        if (LoginManager.Instance.PermissionSynResult == PermissionSyncResult.Sync ||
                            LoginManager.Instance.PermissionSynResult == PermissionSyncResult.NoNeed)
                        {
                            //是否用服务端数据覆盖
                            if (gameInfoTable != null)
                            {
                                string lastTimesteps = gameInfoTable["last_time_steps"] as string;
                                string lastTimeChapter = gameInfoTable["last_time_chapter"] as string;
                                // Both topic_id and course_id are cast and converted without null
                                // checks, so this path expects the server's gameinfo to contain
                                // both arrays.
                                List<string> topicID = (((ArrayList)gameInfoTable["topic_id"]).ToArray(typeof(string)) as string[]).ToList();
                                List<string> courseID = (((ArrayList)gameInfoTable["course_id"]).ToArray(typeof(string)) as string[]).ToList();
                                if (!string.IsNullOrEmpty(lastTimesteps) ||
                                    !string.IsNullOrEmpty(lastTimeChapter) ||
                                    topicID.Count != 0 ||
                                    courseID.Count != 0)
                                {
                                    // Server progress exists, so local data is dropped in favour
                                    // of what UpdateByServerData loads below, keeping PAuth.
                                    string pauth = _userInfo.PAuth;
                                    //放弃保留的本地数据
                                    CreatNewUser();
                                    _userInfo.PAuth = pauth;
                                }
                                else
                                {
                                    // The server's gameinfo is empty, so local guest progress is
                                    // kept.
                                    isCopyServerDataFail = true;
                                }
                            }
                            else
                            {
                                isCopyServerDataFail = true;
                            }
                        }
                        else
                        {
                            isCopyServerDataFail = true;
                        }

                        //需把游客数据转为注册用户
                        if (isCopyServerDataFail && commonDataTable != null)
                        {
                            // The guest archive is copied under the registered uid from
                            // commondata, after which the guest prefs record, the guest archive
                            // and the unlogged topic bonus data are cleared.
                            string uid = commonDataTable["uid"] as string;
                            ArchiveManager.Instance.CopyArchive(touristArchive, uid);
                            ClearGuestUserInfo();
                        }
                    }
                    else if (Application.platform == RuntimePlatform.IPhonePlayer && !IsLogin)
                    {
                        // On iPhone without a PAuth only the "id" of commondata is taken; the
                        // record is saved and announced, both the user and guest callbacks receive
                        // Success, and the method returns before the server merge and the failure
                        // broadcast.
                        if (commonDataTable != null)
                        {
                            _userInfo.Id = commonDataTable["id"] as string;
                        }
                        SaveLocalUserInfo();
                        RefreshUserInfo();
                        if (_onUserInfoGetDone != null)
                        {
                            _onUserInfoGetDone(resultCode);
                            _onUserInfoGetDone = null;
                        }
                        if (_onGuestInfoGetDone != null)
                        {
                            _onGuestInfoGetDone(resultCode);
                            _onGuestInfoGetDone = null;
                        }
                        return;
                    }

                    // Merges the server's userinfo into the current record, saves it under its Id,
                    // reloads today's learned steps for that Id and announces the update.
                    bool isUserInfoChanged = _userInfo.UpdateByServerData(userinfo);
                    SaveLocalUserInfo();
                    InitTodayTopicPlayTimes();
                    RefreshUserInfo();
                }
                else if (code.Contains("device_diff"))
                {
                    // Device and PAuth errors set the login exception flag and code; not_logged
                    // only sets the result code.
                    _hasLoginException = true;
                    _loginExceptionCode = GetUserInfoResultCode.DeviceDiff;
                    resultCode = GetUserInfoResultCode.DeviceDiff;
                }
                else if (code.Contains("not_logged"))
                {
                    resultCode = GetUserInfoResultCode.NoLogged;
                }
                else if (code.Contains("pauth_error"))
                {
                    _hasLoginException = true;
                    _loginExceptionCode = GetUserInfoResultCode.PauthErr;
                    resultCode = GetUserInfoResultCode.PauthErr;
                }
                else if (code.Contains("pauth_too_long"))
                {
                    _hasLoginException = true;
                    _loginExceptionCode = GetUserInfoResultCode.PauthTooLong;
                    resultCode = GetUserInfoResultCode.PauthTooLong;
                }
                else
                {
                    // An unrecognised code keeps the Fail result.
                    Debug.LogError("服务端返回未知错误码：" + code);
                }
            }
        }
        else
        {
            // An empty reply means no response; when the player is not logged in the exception
            // code is set to NoLogged without raising the flag.
            resultCode = GetUserInfoResultCode.NetError;
            if (!IsLogin)
            {
                _loginExceptionCode = GetUserInfoResultCode.NoLogged;
            }
        }

        if (!success)
        {
            //同步用户信息失败
            BroadcastManager.Broadcast((ushort)EEVENTTYPE.SYNC_USERDATA_FAILED, false);
            XMDebug.Log(new object[] { "广播 同步数据失败！" });
        }

        // Invoked after the record is saved and announced, so callers read the updated data.
        if (_onUserInfoGetDone != null)
        {
            _onUserInfoGetDone(resultCode);
            _onUserInfoGetDone = null;
        }
    }

    /// <summary>
    /// 更新用户通用数据
    /// </summary>
    public void UploadUserInfo()
    {
        SaveLocalUserInfo();
        if (IsLogin)
        {
            string name = null;
            if (_userInfo.NameCheckStatus == "1")
            {
                //审批通过
                name = _userInfo.UserName;
            }
            else
            {
                //审批未通过或未提交审批
                name = _userInfo.UserNamepreset;
            }

            ProxyNetData.Instance.SetUserInfo(_userInfo.PAuth, name, _userInfo.Birthday, _userInfo.UserSex.ToString(), _userInfo.UserIconId.ToString());
        }
    }

    /// <summary>
    /// Saves locally, then sends the learned word and sentence counts as strings when logged in.
    /// </summary>
    public void UploadUserGameInfo()
    {
        SaveLocalUserInfo();
        if (IsLogin)
        {
            ProxyNetData.Instance.SetUserGameInfo(_userInfo.PAuth, _userInfo.GameInfo.LearnWordsNumber.ToString(), _userInfo.GameInfo.LearnSentenceNumber.ToString());
        }
    }

    /// <summary>
    /// When logged in, the request carries the flipped current flag (true sends 0, false sends 1),
    /// and the local flag changes only when GetPrivacyPushValue sees status 1. When not logged in,
    /// value is stored, saved and announced at once.
    /// </summary>
    public void UploadPrivacyPushValue(bool value)
    {
        if (IsLogin)
        {
            ProxyNetData.Instance.SetUserPrivacyPushValue(_userInfo.PAuth, _userInfo.GameInfo.PrivacyPush ? 0 : 1, GetPrivacyPushValue);
        }
        else
        {
            UserAccountInfo.GameInfo.PrivacyPush = value;
            SaveLocalUserInfo();
            RefreshUserInfo();
        }
    }

    /// <summary>
    /// Runs only for a successful HTTP state; with status 1 the new flag is read from the handle's
    /// CustomParameter. The record is saved and announced for any successful state, even when
    /// status is not 1.
    /// </summary>
    private void GetPrivacyPushValue(HttpHandle httpHandle)
    {
        XMDebug.Log("设置隐私推送开关回调", httpHandle.Result);
        if (httpHandle.State == EHTTPHANDLESTATE.success)
        {
            Hashtable table = MiniJSON.jsonDecode(httpHandle.Result) as Hashtable;
            if (table != null)
            {
                int status = System.Convert.ToInt32(table["status"]);
                if (status == 1)
                {
                    bool isOn = System.Convert.ToBoolean(httpHandle.CustomParameter);
                    _userInfo.GameInfo.PrivacyPush = isOn;
                    XMDebug.Log("隐私推送开关回调", _userInfo.GameInfo.PrivacyPush);
                }
            }
            SaveLocalUserInfo();
            RefreshUserInfo();
        }
    }

    /// <summary>
    /// Writes under "UserInfo" plus the current Id and flushes PlayerPrefs to disk immediately.
    /// </summary>
    private void SaveLocalUserInfo()
    {
        PlayerPrefs.SetString(_userInfoKey + _userInfo.Id, _userInfo.ToJson());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 转注册成功，游客的基本信息无意义，可以清除
    /// </summary>
    private void ClearGuestUserInfo()
    {
        if (PlayerPrefs.HasKey(_userInfoKey))
        {
            PlayerPrefs.DeleteKey(_userInfoKey);
            PlayerPrefs.Save();
        }
        ArchiveManager.Instance.DeletePlayerArchive(touristArchive);
        ProxyLesson.Instance.ClearUnloginTopicBonusGet();
    }

    /// <summary>
    /// Only logs the reply; the local record is not changed.
    /// </summary>
    private void OnUploadCommonDataDone(string result)
    {
        Debug.Log("上传通用数据回调：" + result);
    }

    private void OnUploadGameInfoDone(string result)
    {
        Debug.Log("上传GameInfo数据回调：" + result);
    }

    /// <summary>
    /// The reply is parsed as plain JSON without CmdRequestData.Decode; its topicId is added in
    /// memory only, with no save or update broadcast.
    /// </summary>
    private void OnUploadTopicDataDone(string result)
    {
        Hashtable hashTable = MiniJSON.jsonDecode(result) as Hashtable;
        if (hashTable != null)
        {
            string topicId = hashTable["topicId"] as string;
            _userInfo.GameInfo.AddTopicId(topicId);
        }
    }

    /// <summary>
    /// Only acts when coin_total, star_total and level are all present; each value is parsed
    /// separately, so one unparsable value leaves just that field unchanged. Nothing is saved or
    /// announced here.
    /// </summary>
    private void OnUploadTopicStepDataDone(string result)
    {
        Hashtable hashTable = MiniJSON.jsonDecode(result) as Hashtable;
        if (hashTable != null)
        {
            if (hashTable.ContainsKey("coin_total") && hashTable.ContainsKey("star_total") && hashTable.ContainsKey("level"))
            {
                int coin;
                if (int.TryParse(hashTable["coin_total"].ToString(), out coin))
                {
                    _userInfo.GameInfo.CoinTotal = coin;
                }

                float star;
                if (float.TryParse(hashTable["star_total"].ToString(), out star))
                {
                    _userInfo.GameInfo.StarTotal = star;
                }

                int level;
                if (int.TryParse(hashTable["level"].ToString(), out level))
                {
                    _userInfo.GameInfo.LevelId = level;
                }
            }
        }
    }

    /// <summary>
    /// Error codes are passed to LoginManager.DealLoginException. Otherwise, when status is 1 and
    /// uid matches the current Id, CoinTotal and the bonus amount are taken from the reply, and
    /// SHOW_FIRST_SHARE_CAN_GET is broadcast with the status and amount. For example status 1, a
    /// matching uid and get_coin "20" give 20; a different uid gives 0.
    /// </summary>
    public void SetFirstShareBonus(HttpHandle handle)
    {
        Hashtable table;
        if (HttpHandleParser.TryGetResult(handle.Result, out table))
        {
            GetUserInfoResultCode resultCode = CheckUserInfoResultCode(table);
            if (resultCode != GetUserInfoResultCode.Success)
            {
                LoginManager.Instance.DealLoginException(resultCode);
            }
            else
            {
                int resultCode1 = System.Convert.ToInt32(table["status"]);
                int addTotal = 0;
                if (resultCode1 == 1)
                {
                    string uid = table["uid"].ToString();
                    if (_userInfo.Id == uid)
                    {
                        int coin;
                        if (int.TryParse(table["coin_total"].ToString(), out coin))
                        {
                            _userInfo.GameInfo.CoinTotal = coin;
                        }
                        int.TryParse(table["get_coin"].ToString(), out addTotal);
                    }
                }
                BroadcastManager.Broadcast<string, object, object>((ushort)EEVENTTYPE.SHOW_FIRST_SHARE_CAN_GET, "GetFirstShareBonus", resultCode1, addTotal);
            }
        }
    }

    /// <summary>
    /// Returns Success unless "code" is one of the four error strings; any table with a "code" key
    /// hides all loading UI first, and unknown codes such as "ok" still give Success.
    /// </summary>
    private GetUserInfoResultCode CheckUserInfoResultCode(Hashtable table)
    {
        GetUserInfoResultCode userInfoResultCode = GetUserInfoResultCode.Success;
        if (table != null && table.ContainsKey("code"))
        {
            LoadingManager.Instance.HideAll();

            object _object = table["code"];
            if (_object != null)
            {
                switch (_object as string)
                {
                    case "device_diff":
                        userInfoResultCode = GetUserInfoResultCode.DeviceDiff;
                        break;

                    case "not_logged":
                        userInfoResultCode = GetUserInfoResultCode.NoLogged;
                        break;

                    case "pauth_error":
                        userInfoResultCode = GetUserInfoResultCode.PauthErr;
                        break;

                    case "pauth_too_long":
                        userInfoResultCode = GetUserInfoResultCode.PauthTooLong;
                        break;
                }

            }
        }
        return userInfoResultCode;
    }

    /// <summary>
    /// Status is the value stored from the guest info reply's "status" field.
    /// </summary>
    public bool IsOldUser
    {
        get
        {
            return UserAccountInfo.GameInfo.Status == 1;
        }
    }
    /// <summary>
    /// Per-account key, so each account Id gets the alert once.
    /// </summary>
    string OldUserPKey
    {
        get { return "IsOldUser" + UserAccountInfo.Id; }
    }

    /// <summary>
    /// True until ShowOldUserUpAlert writes the key for the current account.
    /// </summary>
    public bool NeedShowOldUserAlert
    {
        get
        {
            return PlayerPrefs.HasKey(OldUserPKey) == false;
        }
    }

    public event System.Action ShowingOldUserAlertEvent;

    /// <summary>
    /// Runs on the SHOW_OLD_USER_ALERT broadcast; the key is written before the alert is shown, so
    /// a repeated broadcast does not show it again.
    /// </summary>
    private void ShowOldUserUpAlert()
    {
        if (IsOldUser)
        {
            if (NeedShowOldUserAlert)
            {
                PlayerPrefs.SetInt(OldUserPKey, 1);
                ADVSystem.ShowOldUserUpAlert();
                ShowingOldUserAlertEvent?.Invoke();
            }
        }
    }

    /// <summary>
    /// Carries no payload; listeners read the new state from UserAccountInfo.
    /// </summary>
    private void RefreshUserInfo()
    {
        Debug.Log("用户信息更新通知");
        BroadcastManager.Broadcast((ushort)EEVENTTYPE.ON_USERINFO_UPDATE);
    }

    /// <summary>
    /// Requires InitUserInfo to have created _lastLoginInfo; the saved id makes the next
    /// InitUserInfo load "UserInfo" plus that id.
    /// </summary>
    public void SaveLastLoginInfo(string id, int loginType, string accountName)
    {
        _lastLoginInfo.IsLogined = true;
        _lastLoginInfo.Id = id;
        _lastLoginInfo.LoginType = loginType;
        _lastLoginInfo.LoginAccountName = accountName;
        _lastLoginInfo.SaveInfo();
    }

    /// <summary>
    /// Always builds a new record and fills it from storage.
    /// </summary>
    private void InitLastLoginInfo()
    {
        _lastLoginInfo = new LastLoginInfo();
        _lastLoginInfo.LoadInfo();
    }

    /// <summary>
    /// After marking the login as ended, reloading picks the bare "UserInfo" key and switches to
    /// the matching archive.
    /// </summary>
    public void OnLogout()
    {
        _lastLoginInfo.IsLogined = false;
        _lastLoginInfo.SaveInfo();

        InitLocalUserInfo();
    }

    /// <summary>
    /// True when any requested section is in PayProduct; for sections ["A","C"] and PayProduct
    /// ["C"] the loop stops at "C" and returns true. Not logged in, a null PayProduct or an empty
    /// array gives false.
    /// </summary>
    public bool CheckProductPayed(string[] sections)
    {
        if (!IsLogin)
        {
            return false;
        }

        if (UserAccountInfo.GameInfo.PayProduct == null)
        {
            return false;
        }

        bool isPayed = false;
        foreach (string s in sections)
        {
            bool isContain = UserAccountInfo.GameInfo.PayProduct.Contains(s);
            if (isContain)
            {
                isPayed = isContain;
                break;
            }
        }

        return isPayed;
    }

    /// <summary>
    /// 检查是否购买过单个专区
    /// </summary>
    public bool CheckSectionPayed()
    {
        if (UserAccountInfo.GameInfo.PayProduct != null && UserAccountInfo.GameInfo.PayProduct.Count > 0)
            return true;
        else return false;
    }

    /// <summary>
    /// 检查是否购买过单个专区
    /// </summary>
    /// <param name="levelId"></param>
    /// <returns></returns>
    public bool CheckSectionPayed(string levelId)
    {
        bool b = false;
        if (UserAccountInfo.GameInfo.PayProduct != null)
        {
            //levelId的最后一位作为selectionId
            for (int i = 0; i < UserAccountInfo.GameInfo.PayProduct.Count; i++)
            {
                if (levelId.Substring(levelId.Length - 1, 1) == UserAccountInfo.GameInfo.PayProduct[i])
                {
                    b = true;
                    break;
                }

            }
        }
        return b;
    }

    /// <summary>
    /// 检查是否购买过单个专区
    /// </summary>
    /// <param name="levelId"></param>
    /// <param name="onDone"></param>
    public void CheckSectionPayed(string levelId, Callback<GetUserInfoResultCode, bool> onDone)
    {
        Callback<GetUserInfoResultCode, bool> cb = null;
        if (!_onCheckPayedDoneDic.ContainsKey(levelId))
        {
            _onCheckPayedDoneDic.Add(levelId, cb);
        }
        else
        {
            cb = _onCheckPayedDoneDic[levelId];
        }

        bool isCache = false;
        if (cb != null)
        {
            cb += onDone;
            isCache = true;
        }
        else
        {
            cb = onDone;
        }

        _onCheckPayedDoneDic[levelId] = cb;


        if (isCache)
        {
            return;
        }

        Callback<UIBase> onUIShowDone = delegate (UIBase ui)
        {
            // With no network, the pending callbacks for this level receive NetError right away.
            if (DeviceManager.Instance.NetworkState == ENETWORKTYPE.None)
            {
                OnCheckPayedCallback(levelId, GetUserInfoResultCode.NetError, false);
            }

            // Without a PAuth the result is NoLogged; with one, a five-second timeout starts and
            // the request goes out with the level id and PAuth.
            if (!IsLogin)
            {
                OnCheckPayedCallback(levelId, GetUserInfoResultCode.NoLogged, false);
            }
            else
            {
                _checkPayedTimeout = CoroutineManager.Instance.StartCoroutine(CheckPayedTimeOut(levelId));
                _checkSectionPayedHandle(levelId, _userInfo.PAuth);
            }
        };

        // Stored so OnCheckPayedCallback can close the loading UI once the result is delivered.
        this.progressHandle = LoadingManager.Instance.Show(LoadingType.SIMPLE, null, onUIShowDone);
    }

    /// <summary>
    /// A null function is ignored and the current sender stays in place.
    /// </summary>
    public void SetCheckSectionPayedHandle(CheckSectionPayedHandle function)
    {
        if (function != null)
        {
            _checkSectionPayedHandle = function;
        }
    }

    /// <summary>
    /// The entry is removed before the callbacks run, so a callback that starts a new check for the
    /// same level begins a fresh request instead of joining the finished one. The loading handle is
    /// completed in every case.
    /// </summary>
    private void OnCheckPayedCallback(string levelId, GetUserInfoResultCode result, bool isInExperienceDate)
    {
        //检查购买权限回调
        Callback<GetUserInfoResultCode, bool> onDone = null;
        if (_onCheckPayedDoneDic.TryGetValue(levelId, out onDone))
        {
            _onCheckPayedDoneDic.Remove(levelId);
            if (onDone != null)
            {
                onDone(result, isInExperienceDate);
            }
        }

        progressHandle.Complete();
    }

    /// <summary>
    /// Handles the CHECK_SECTION_PAYED reply: stops the timeout and parses the reply as plain JSON.
    /// Unlike the user-info handler, codes are matched exactly with Equals. An empty reply keeps
    /// NetError, and an unknown code also keeps NetError after logging.
    /// </summary>
    private void OnCheckPayedCallback(string levelId, string result)
    {
        XMDebug.Log(result);
        if (_checkPayedTimeout != null)
        {
            CoroutineManager.Instance.StopCoroutine(_checkPayedTimeout);
            _checkPayedTimeout = null;
        }

        GetUserInfoResultCode code = GetUserInfoResultCode.NetError;
        var isExperienceDate = false;
        if (!string.IsNullOrEmpty(result))
        {
            Hashtable hashTable = MiniJSON.jsonDecode(result) as Hashtable;
            hashTable = hashTable["data"] as Hashtable;
            string statusCode = hashTable["code"] as string;

            // -1 stands for no due date; it stays -1 when experience_due_date cannot be parsed as
            // an int.
            var dueDate = -1;
            if (hashTable.ContainsKey("experience"))
            {
                var experienceInfo = hashTable["experience"] as Hashtable;
                bool.TryParse(experienceInfo["is_in_experiencedate"].ToString(), out isExperienceDate);
                if (int.TryParse(experienceInfo["experience_due_date"].ToString(), out var dDate)) dueDate = dDate;

                // Experience values are applied only for already_buy and not_buy replies; a change
                // of IsInExperienceDate is announced and saved, while a new due date is set in
                // memory and saved by the already_buy branch below.
                if (statusCode != null && (statusCode.Contains("already_buy") || statusCode.Contains("not_buy")))
                {
                    if (isExperienceDate != _userInfo.GameInfo.IsInExperienceDate)
                    {
                        _userInfo.GameInfo.IsInExperienceDate = isExperienceDate;
                        RefreshUserInfo();
                        SaveLocalUserInfo();
                    }

                    if (dueDate != _userInfo.GameInfo.ExperienceDueDate)
                    {
                        _userInfo.GameInfo.ExperienceDueDate = dueDate;
                    }
                }
            }

            // already_buy clears the exception flag, then saves and announces the record.
            if (statusCode.Equals("already_buy"))
            {
                _hasLoginException = false;
                code = GetUserInfoResultCode.AlreadyPayed;
                SaveLocalUserInfo();
                RefreshUserInfo();
            }
            else if (statusCode.Equals("not_buy"))
            {
                _hasLoginException = false;
                code = GetUserInfoResultCode.NotPayed;
            }
            else if (statusCode.Equals("device_diff"))
            {
                _hasLoginException = true;
                _loginExceptionCode = GetUserInfoResultCode.DeviceDiff;
                code = GetUserInfoResultCode.DeviceDiff;
            }
            else if (statusCode.Equals("not_logged"))
            {
                code = GetUserInfoResultCode.NoLogged;
            }
            else if (statusCode.Equals("pauth_error"))
            {
                _hasLoginException = true;
                _loginExceptionCode = GetUserInfoResultCode.PauthErr;
                code = GetUserInfoResultCode.PauthErr;
            }
            else if (statusCode.Equals("pauth_too_long"))
            {
                _hasLoginException = true;
                _loginExceptionCode = GetUserInfoResultCode.PauthTooLong;
                code = GetUserInfoResultCode.PauthTooLong;
            }
            else
            {
                Debug.LogError("服务端返回未知错误码：" + statusCode);
            }
        }
        OnCheckPayedCallback(levelId, code, isExperienceDate);
    }

    /// <summary>
    /// 检查用户登陆情况
    /// </summary>
    /// <param name="callback"></param>
    public void CheckUserLoginState(Callback<GetUserInfoResultCode, bool> callback)
    {
        CheckSectionPayed("A1", delegate (GetUserInfoResultCode code, bool isInExperienceDate)
 {
     callback(code, isInExperienceDate);
 });
    }

    /// <summary>
    /// 绑定推荐码
    /// </summary>
    /// <param name="inviteCode"></param>
    /// <param name="bindDoneCallback"></param>
    public void BindInviteCode(string inviteCode, Callback<string> bindDoneCallback)
    {
        if (_onBindCodeDone != null)
        {
            _onBindCodeDone += bindDoneCallback;
            return;
        }

        _onBindCodeDone = bindDoneCallback;
        BroadcastManager.AddListener<string>((ushort)EEVENTTYPE.BIND_INVITE_CODE, OnBindInviteCodeCallback);
        _bindCodeTimeout = CoroutineManager.Instance.StartCoroutine(BindInvitationCodeTimeOut());

        ProxyNetData.Instance.RequestBindInviteCode(_userInfo.PAuth, inviteCode);
    }

    /// <summary>
    /// Stops the timeout and removes the listener, so only the first reply of a request is
    /// delivered.
    /// </summary>
    private void OnBindInviteCodeCallback(string result)
    {
        if (_bindCodeTimeout != null)
        {
            CoroutineManager.Instance.StopCoroutine(_bindCodeTimeout);
            _bindCodeTimeout = null;
        }

        BroadcastManager.RemoveListener<string>((ushort)EEVENTTYPE.BIND_INVITE_CODE, OnBindInviteCodeCallback);
        if (_onBindCodeDone != null)
        {
            _onBindCodeDone(result);
            _onBindCodeDone = null;
        }
    }

    /// <summary>
    /// 发送手机验证码
    /// </summary>
    /// <param name="mobileNum"></param>
    /// <param name="sendCodeCallback"></param>
    public void SendMobileCode(string mobileNum, string type, Callback<string> sendCodeCallback)
    {
        if (_onSendMobileCode != null)
        {
            _onSendMobileCode += sendCodeCallback;
            return;
        }

        _onSendMobileCode = sendCodeCallback;
        BroadcastManager.AddListener<string>((ushort)EEVENTTYPE.SEND_SMS_CODE, OnSendMobileCodeCallBack);
        _sendMobileCodeTimeout = CoroutineManager.Instance.StartCoroutine(SendMobileCodeTimeOut());
        ProxyNetData.Instance.SendSmsCode(mobileNum, UserAccountInfo.PAuth, type);
    }

    /// <summary>
    /// Stops the timeout, detaches the listener and hands the raw reply to every chained caller.
    /// </summary>
    private void OnSendMobileCodeCallBack(string result)
    {
        if (_sendMobileCodeTimeout != null)
        {
            CoroutineManager.Instance.StopCoroutine(_sendMobileCodeTimeout);
            _sendMobileCodeTimeout = null;
        }

        BroadcastManager.RemoveListener<string>((ushort)EEVENTTYPE.SEND_SMS_CODE, OnSendMobileCodeCallBack);
        if (_onSendMobileCode != null)
        {
            _onSendMobileCode(result);
            _onSendMobileCode = null;
        }
    }

    /// <summary>
    /// 绑定解绑手机
    /// </summary>
    /// <param name="isBind"></param>
    /// <param name="mobileNum"></param>
    /// <param name="code"></param>
    /// <param name="bindDoneCallback"></param>
    public void BindOrUnbindMobileNumber(bool isBind, string mobileNum, string code, Callback<string> bindDoneCallback)
    {
        if (_onBindMobileNum != null)
        {
            _onBindMobileNum += bindDoneCallback;
            return;
        }

        _onBindMobileNum = bindDoneCallback;
        BroadcastManager.AddListener<string>((ushort)EEVENTTYPE.BIND_MOBILE_NUMBER, OnBindOrUnbindMobileNumberCallBack);
        _bindMobileTimeout = CoroutineManager.Instance.StartCoroutine(BindOrUnBindMobileNumberTimeOut());
        ProxyNetData.Instance.BindOrUnbindMobile(isBind, UserAccountInfo.PAuth, mobileNum, code);
    }

    /// <summary>
    /// Detaching the listener first means a second reply for the same request is not delivered.
    /// </summary>
    private void OnBindOrUnbindMobileNumberCallBack(string result)
    {
        BroadcastManager.RemoveListener<string>((ushort)EEVENTTYPE.BIND_MOBILE_NUMBER, OnBindOrUnbindMobileNumberCallBack);

        if (_bindMobileTimeout != null)
        {
            CoroutineManager.Instance.StopCoroutine(_bindMobileTimeout);
            _bindMobileTimeout = null;
        }

        if (_onBindMobileNum != null)
        {
            _onBindMobileNum(result);
            _onBindMobileNum = null;
        }
    }

    /// <summary>
    /// 检查购买权限超时协程
    /// </summary>
    /// <returns></returns>
    private IEnumerator CheckPayedTimeOut(string levelId)
    {
        yield return new WaitForSeconds(5);
        Debug.Log("检查购买权限超时");
        OnCheckPayedCallback(levelId, GetUserInfoResultCode.NetError, false);
        _checkPayedTimeout = null;
    }

    /// <summary>
    /// 获取用户数据超时协程
    /// </summary>
    /// <returns></returns>
    private IEnumerator GetUserinfoTimeOut()
    {
        yield return new WaitForSeconds(5);
        Debug.Log("获取用户信息超时");
        if (_onUserInfoGetDone != null)
        {
            _onUserInfoGetDone(GetUserInfoResultCode.NetError);
            _onUserInfoGetDone = null;
        }
        _getUserinfoTimeout = null;
    }

    /// <summary>
    /// 获取游客数据超时协程
    /// </summary>
    /// <returns></returns>
    private IEnumerator GetGuestinfoTimeOut()
    {
        yield return new WaitForSeconds(5);
        Debug.Log("获取游客信息超时");
        if (_onGuestInfoGetDone != null)
        {
            _onGuestInfoGetDone(GetUserInfoResultCode.NetError);
            _onGuestInfoGetDone = null;
        }
        _getGuestinfoTimeout = null;
    }

    /// <summary>
    /// 绑定邀请码超时协程
    /// </summary>
    /// <returns></returns>
    private IEnumerator BindInvitationCodeTimeOut()
    {
        yield return new WaitForSeconds(5);
        Debug.Log("用户绑定邀请码超时");
        BroadcastManager.RemoveListener<string>((ushort)EEVENTTYPE.BIND_INVITE_CODE, OnBindInviteCodeCallback);
        if (_onBindCodeDone != null)
        {
            _onBindCodeDone("");
            _onBindCodeDone = null;
        }
        _bindCodeTimeout = null;
    }

    /// <summary>
    /// 绑定解绑手机号超时协程
    /// </summary>
    /// <returns></returns>
    private IEnumerator BindOrUnBindMobileNumberTimeOut()
    {
        yield return new WaitForSeconds(5);
        Debug.Log("绑定或解绑手机号码超时");
        BroadcastManager.RemoveListener<string>((ushort)EEVENTTYPE.BIND_MOBILE_NUMBER, OnBindOrUnbindMobileNumberCallBack);
        if (_onBindMobileNum != null)
        {
            _onBindMobileNum("");
            _onBindMobileNum = null;
        }
        _bindMobileTimeout = null;
    }

    /// <summary>
    /// Detaches the SMS listener and passes "" to the waiting callers.
    /// </summary>
    private IEnumerator SendMobileCodeTimeOut()
    {
        yield return new WaitForSeconds(5);
        Debug.Log("发送验证码超时");
        BroadcastManager.RemoveListener<string>((ushort)EEVENTTYPE.SEND_SMS_CODE, OnSendMobileCodeCallBack);
        if (_onSendMobileCode != null)
        {
            _onSendMobileCode("");
            _onSendMobileCode = null;
        }
        _sendMobileCodeTimeout = null;
    }

    /// <summary>
    /// 释放超时协程
    /// </summary>
    private void ReleaseTimeoutCor()
    {
        if (_checkPayedTimeout != null)
        {
            CoroutineManager.Instance.StopCoroutine(_checkPayedTimeout);
            _checkPayedTimeout = null;
        }
        if (_getUserinfoTimeout != null)
        {
            CoroutineManager.Instance.StopCoroutine(_getUserinfoTimeout);
            _getUserinfoTimeout = null;
        }
        if (_getGuestinfoTimeout != null)
        {
            CoroutineManager.Instance.StopCoroutine(_getGuestinfoTimeout);
            _getGuestinfoTimeout = null;
        }
        if (_bindCodeTimeout != null)
        {
            CoroutineManager.Instance.StopCoroutine(_bindCodeTimeout);
            _bindCodeTimeout = null;
        }
    }

    /// <summary>
    /// Defaults to 0, read as off by NetDataSwitch, and writes it so the key exists next time.
    /// </summary>
    private void InitNetDataSwitch()
    {
        if (PlayerPrefs.HasKey(_netDataSwitchKey))
        {
            _netDataSwitch = PlayerPrefs.GetInt(_netDataSwitchKey);
        }
        else
        {
            _netDataSwitch = 0;
            PlayerPrefs.SetInt(_netDataSwitchKey, _netDataSwitch);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Stores true as 1 and false as 0 and flushes immediately.
    /// </summary>
    public void SetNetDataSwitch(bool bo)
    {
        _netDataSwitch = bo ? 1 : 0;
        PlayerPrefs.SetInt(_netDataSwitchKey, _netDataSwitch);
        PlayerPrefs.Save();
    }

    public bool NetDataSwitch
    {
        get { return _netDataSwitch == 1; }
    }

    /// <summary>
    /// Both values default to -1 when absent and are written back; a single Save at the end flushes
    /// both.
    /// </summary>
    private void InitRestTime()
    {
        if (PlayerPrefs.HasKey(_restTimeKey))
        {
            int playTime = PlayerPrefs.GetInt(_restTimeKey);
            _restTime = playTime;
        }
        else
        {
            _restTime = -1;
            PlayerPrefs.SetInt(_restTimeKey, _restTime);
        }

        if (PlayerPrefs.HasKey(_restPlayTimesKey))
        {
            int playTimes = PlayerPrefs.GetInt(_restPlayTimesKey);
            _restPlayTimes = playTimes;
        }
        else
        {
            _restPlayTimes = -1;
            PlayerPrefs.SetInt(_restPlayTimesKey, _restPlayTimes);
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Each set persists the value and broadcasts REST_TIME_SET with it, even when it is unchanged.
    /// </summary>
    public int RestTime
    {
        get { return _restTime; }
        set
        {
            _restTime = value;
            PlayerPrefs.SetInt(_restTimeKey, _restTime);
            PlayerPrefs.Save();
            BroadcastManager.Broadcast((ushort)EEVENTTYPE.REST_TIME_SET, _restTime);
        }
    }

    /// <summary>
    /// Persists and broadcasts REST_PLAY_TIMES_SET with the new value on every set.
    /// </summary>
    public int RestPlayTimes
    {
        get { return _restPlayTimes; }
        set
        {
            _restPlayTimes = value;
            PlayerPrefs.SetInt(_restPlayTimesKey, _restPlayTimes);
            PlayerPrefs.Save();
            BroadcastManager.Broadcast((ushort)EEVENTTYPE.REST_PLAY_TIMES_SET, _restPlayTimes);
        }
    }

    /// <summary>
    /// Keys are per account Id. With no stored day, today's day string and an empty step list are
    /// written. A stored day that differs from today resets the list; the same day reloads the
    /// comma-separated step ids. The day string is year, month and day joined without padding or
    /// separators.
    /// </summary>
    public void InitTodayTopicPlayTimes()
    {
        string key = $"{_saveDayKey}|{this.UserAccountInfo.Id}";
        string learnStepKey = $"{_todayLearnStepsKey}|{this.UserAccountInfo.Id}";

        if (PlayerPrefs.HasKey(key))
        {
            string saveDay = PlayerPrefs.GetString(key);
            string curDay = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Day.ToString();
            if (saveDay != curDay)
            {
                saveDay = curDay;

                PlayerPrefs.SetString(key, saveDay);
                todayLearnSteps.Clear();
                PlayerPrefs.SetString(learnStepKey, "");
                PlayerPrefs.Save();
            }
            else
            {
                if (PlayerPrefs.HasKey(learnStepKey))
                {
                    string keyString = PlayerPrefs.GetString(learnStepKey);
                    if (!string.IsNullOrEmpty(keyString))
                    {
                        // Split builds a new list that replaces the field, rather than filling the
                        // old one.
                        List<string> list = keyString.Split(',').ToList<string>();
                        todayLearnSteps = list;
                    }
                    else
                    {
                        todayLearnSteps.Clear();
                    }
                }
                else
                {
                    todayLearnSteps.Clear();
                }
            }
        }
        else
        {
            PlayerPrefs.SetString(key, DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Day.ToString());
            PlayerPrefs.SetString(learnStepKey, "");
            PlayerPrefs.Save();
            todayLearnSteps.Clear();
        }
    }

    /// <summary>
    /// Four learned steps count as one play, so 6 steps give 1.5.
    /// </summary>
    public float TodayLearnPlayTimes
    {
        get { return todayLearnSteps.Count / 4.0f; }
    }

    /// <summary>
    /// Ignores ids already recorded; otherwise rewrites the whole comma-joined list under the same
    /// per-account key that InitTodayTopicPlayTimes reads.
    /// </summary>
    public void AddTodayLearnStep(string stepId)
    {
        if (!todayLearnSteps.Contains(stepId))
        {
            todayLearnSteps.Add(stepId);
            PlayerPrefs.SetString(string.Format("{0}|{1}", _todayLearnStepsKey, this.UserAccountInfo.Id), string.Join(",", todayLearnSteps));
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Music defaults to on (1); the stored value is only loaded here, and SetMusicSwitch is where
    /// the volume is applied.
    /// </summary>
    private void InitMusicSwitch()
    {
        if (PlayerPrefs.HasKey(_musicSwitchKey))
        {
            _musicSwitch = PlayerPrefs.GetInt(_musicSwitchKey);
        }
        else
        {
            _musicSwitch = 1;
            PlayerPrefs.SetInt(_musicSwitchKey, _musicSwitch);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Persists the choice, then sets music volume to 1 when on and to 0 when off.
    /// </summary>
    public void SetMusicSwitch(bool bo)
    {
        _musicSwitch = bo ? 1 : 0;
        PlayerPrefs.SetInt(_musicSwitchKey, _musicSwitch);
        PlayerPrefs.Save();

        if (bo)
        {
            AudioManager.Instance.SetMusicVolume(1);
        }
        else
        {
            AudioManager.Instance.SetMusicVolume(0);
        }
    }

    public bool MusicSwitch
    {
        get { return _musicSwitch == 1; }
    }

    /// <summary>
    /// All three must hold: the account is in its experience period, the prompt has not been marked
    /// as opened for this Id (GetInt returns 0 for a missing key), and the account has not bought
    /// both "A" and "B".
    /// </summary>
    public bool IsNeedShowExperienceActivate()
    {
        bool b = false;
        if (IsInExperienceDate() && PlayerPrefs.GetInt(_experienceActivateKey + _userInfo.Id) == 0 && ProductPermission != UserProductPermissionType.All)
        {
            b = true;
        }

        return b;
    }

    /// <summary>
    /// Marks the prompt as opened for the current account Id only.
    /// </summary>
    public void SetOpenedExperienceActivate()
    {
        PlayerPrefs.SetInt(_experienceActivateKey + _userInfo.Id, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reads the flag last set from a purchase check reply or the stored record.
    /// </summary>
    public bool IsInExperienceDate()
    {
        return _userInfo.GameInfo.IsInExperienceDate;
    }

    public bool IsEnterTeenagerMode
    {
        get
        {
            return _isEnterTeenagerMode;
        }
        private set
        {
            _isEnterTeenagerMode = value;
        }
    }
    /// <summary>
    /// 初始化进入青少年模式状态
    /// </summary>
    private void InitTeenagerMode()
    {
        if (PlayerPrefs.HasKey("EnterTeenagerMode"))
        {
            _isEnterTeenagerMode = System.Convert.ToBoolean(PlayerPrefs.GetInt("EnterTeenagerMode"));
        }
        else
        {
            _isEnterTeenagerMode = false;
        }
    }
    /// <summary>
    /// Turning the lock on stores the password and the flag; turning it off deletes the password,
    /// stores 0 and destroys TeenagerLockTimeUtil's timer before the cached state changes.
    /// </summary>
    public void SwitchTeenagerLock(bool toState, string password = "")
    {
        if (toState)
        {
            PlayerPrefs.SetString(_enterTeenagerModePwdKey, password);
            PlayerPrefs.SetInt("EnterTeenagerMode", 1);
            PlayerPrefs.Save();
        }
        else
        {
            PlayerPrefs.DeleteKey(_enterTeenagerModePwdKey);
            PlayerPrefs.SetInt("EnterTeenagerMode", 0);
            PlayerPrefs.Save();
            TeenagerLockTimeUtil.Instance.DestroyTimeUtil();
        }
        IsEnterTeenagerMode = toState;
    }
    /// <summary>
    /// Exact string comparison with the stored password; returns false whenever no password is
    /// stored.
    /// </summary>
    public bool CheckTeenagerLock(string password)
    {
        bool isPasswordRight = false;
        if (PlayerPrefs.HasKey(_enterTeenagerModePwdKey))
        {
            if (PlayerPrefs.GetString(_enterTeenagerModePwdKey) == password)
            {
                isPasswordRight = true;
            }
            else
            {
                isPasswordRight = false;
            }
        }
        return isPasswordRight;
    }
}
