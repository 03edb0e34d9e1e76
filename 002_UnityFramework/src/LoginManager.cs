/*
 * Runs a login in stages linked by broadcasts. OpenLoginPage listens for the device callback and
 * asks the native side for its page. OnLoginPageResult passes the authorization to
 * ProxyNetData.LoginServer and listens for LOGIN_DONE. OnLoginServerDone stores the pauth and
 * last-login info, then fetches user info. OnLoginUserInfoDone ends the chain. Each handler
 * removes its own listener, and _loginType carries the mode from the page answer to the server
 * answer. The failure branches each end in OnLoginFinish(false), and success broadcasts true
 * before the archive sync time is requested.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

/// <summary>
/// 登录流程：打开设备的登录页（微信、QQ 授权），用授权结果向服务端登录，再同步账号数据；
/// 处理登录异常与退出登录。
/// The result of every login is broadcast on BroadcastManager.EVENT.Unity_OnLoginFinish (bool).
/// </summary>
public class LoginManager
{
    /// <summary>
    /// 登录方式，存于上次登录信息（LastLoginInfo.LoginType）
    /// </summary>
    public enum LoginType
    {
        /// <summary>
        /// These numbers are cast to int and passed to SaveLastLoginInfo in OnLoginServerDone, so
        /// they are what the last-login info records.
        /// </summary>
        Null = 0,
        WeChat = 2,
        QQ = 3,
    }

    private static LoginManager _instance;

    /// <summary>
    /// Created on the first read of Instance and then kept, since nothing shown resets it.
    /// </summary>
    public static LoginManager Instance => _instance ?? (_instance = new LoginManager());

    /// <summary>
    /// Set from login_mode when the page answers and read when the server answers, for the
    /// last-login info.
    /// </summary>
    private LoginType _loginType;

    /// <summary>
    /// 服务端登录成功后、账号数据同步完成前为 true
    /// </summary>
    public bool IsDoingLogin { get; private set; }

    /// <summary>
    /// 本次登录时本地购买权限同步至账号的结果
    /// </summary>
    public PermissionSyncResult PermissionSynResult { get; private set; }

    /// <summary>
    /// 打开设备的登录页。登录页授权后经 DeviceEventHandle.DeviceCallback 传回结果；
    /// 设备没有登录页时（返回 false）登录以失败结束。
    /// </summary>
    public void OpenLoginPage()
    {
        // The listener is added before the native call, so an answer that comes while the call is
        // still running is still caught.
        BroadcastManager.AddListener<string>((ushort)ENotifyID.system_event_device_callback, OnLoginPageResult);
        if (!DeviceEventHandle.Instance.CallFunction<bool>("OpenLoginPage"))
        {
            // No page opened, so the listener is taken off again and a later device callback
            // cannot start a stray login.
            BroadcastManager.RemoveListener<string>((ushort)ENotifyID.system_event_device_callback, OnLoginPageResult);
            OnLoginFinish(false);
        }
    }

    /// <summary>
    /// 登录页的结果，如 {"msg_type":"login","login_mode":"weixin","code":"..."} 或
    /// {"msg_type":"login","login_mode":"qq","openid":"...","access_token":"..."}；取消或授权失败时没有
    /// login_mode。Every native callback comes on this broadcast, told apart by msg_type, so other
    /// messages are left to their own listeners.
    /// </summary>
    private void OnLoginPageResult(string result)
    {
        Hashtable table = MiniJSON.jsonDecode(result) as Hashtable;
        // Non-login messages return here with the listener still registered, so it keeps waiting
        // until the login message arrives.
        if (!"login".Equals(table["msg_type"])) return;
        BroadcastManager.RemoveListener<string>((ushort)ENotifyID.system_event_device_callback, OnLoginPageResult);

        string loginMode = table["login_mode"] as string;
        // A cancelled or failed authorization ends the attempt without any server call.
        if (string.IsNullOrEmpty(loginMode))
        {
            OnLoginFinish(false);
            return;
        }

        // Only "qq" maps to QQ; "weixin" or any other mode counts as WeChat.
        _loginType = loginMode.Equals("qq") ? LoginType.QQ : LoginType.WeChat;
        BroadcastManager.AddListener<string>((ushort)EBROADCAST.LOGIN_DONE, OnLoginServerDone);
        // WeChat supplies code, and QQ supplies openid and access_token; keys absent for a mode
        // read as null from the Hashtable and are passed on as null.
        ProxyNetData.Instance.LoginServer(loginMode, DeviceEventHandle.Instance.GetDeviceUUID(),
            table["code"] as string, table["access_token"] as string, table["openid"] as string);
    }

    /// <summary>
    /// 服务端登录回调：{"data":{"code":"ok","pauth":...,"uid":...,"nick":...,"permission_sync":...}}，
    /// permission_sync 为 sync、no_need、already_buy 或 fail。
    /// </summary>
    private void OnLoginServerDone(string result)
    {
        // Removed first, so every exit path below leaves no listener behind.
        BroadcastManager.RemoveListener<string>((ushort)EBROADCAST.LOGIN_DONE, OnLoginServerDone);

        Hashtable data = null;
        if (!string.IsNullOrEmpty(result))
        {
            Hashtable table = MiniJSON.jsonDecode(CmdRequestData.Decode(result)) as Hashtable;
            data = table != null ? table["data"] as Hashtable : null;
        }
        // An empty reply, a decoded reply that is not a table, or a missing data object all leave
        // data null and are shown as a network problem.
        if (data == null)
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            OnLoginFinish(false);
            return;
        }

        string code = data["code"] as string;
        // Any code but "ok", including a missing one, fails the login before any account data is
        // written.
        if (code != "ok")
        {
            Debug.LogError("登录失败：" + code);
            OnLoginFinish(false);
            return;
        }

        // The server tells how the guest's purchases went to the account; anything else is not
        // known, which is Fail.
        switch (data["permission_sync"] as string)
        {
            case "sync":
                PermissionSynResult = PermissionSyncResult.Sync;
                break;
            case "no_need":
                PermissionSynResult = PermissionSyncResult.NoNeed;
                break;
            case "already_buy":
                PermissionSynResult = PermissionSyncResult.AlreadyBuy;
                break;
            default:
                PermissionSynResult = PermissionSyncResult.Fail;
                break;
        }

        // The pauth and last-login info are stored before the user-info fetch; if that fetch
        // fails, Logout hands the state back to ProxyPlayer.OnLogout.
        ProxyPlayer.Instance.UserAccountInfo.PAuth = data["pauth"] as string;
        ProxyPlayer.Instance.SaveLastLoginInfo(data["uid"] as string, (int)_loginType, data["nick"] as string);

        //同步账号数据
        IsDoingLogin = true;
        ProxyPlayer.Instance.GetUserInfoFromServer(OnLoginUserInfoDone);
    }

    private void OnLoginUserInfoDone(GetUserInfoResultCode code)
    {
        // Cleared before the branch, so the flag drops whether the sync succeeds or fails.
        IsDoingLogin = false;
        if (code != GetUserInfoResultCode.Success)
        {
            // Logout comes first, then the alert for the code, then the failure broadcast. For
            // DeviceDiff, BeKicked, PauthErr, PauthTooLong and Disable, DealLoginException calls
            // Logout a second time.
            Logout();
            DealLoginException(code);
            OnLoginFinish(false);
            return;
        }

        // Success is broadcast before the record save time is requested, so listeners see the
        // login as finished while the archive sync is still pending.
        OnLoginFinish(true);
        //登录后同步存档
        ProxyNetData.Instance.GetRecordSaveTime(ProxyPlayer.Instance.UserAccountInfo.PAuth);
    }

    private void OnLoginFinish(bool isSuccess)
    {
        BroadcastManager.Broadcast<bool>((ushort)BroadcastManager.EVENT.Unity_OnLoginFinish, isSuccess);
    }

    /// <summary>
    /// 退出登录，回到游客数据
    /// </summary>
    public void Logout()
    {
        ProxyPlayer.Instance.OnLogout();
    }

    /// <summary>
    /// 处理登录异常：
    /// NetError Error Fail                       网络错误，提示重试
    /// NoLogged                                  未登录，提示登录
    /// ServerMaintenance                         服务器维护
    /// DeviceDiff BeKicked PauthErr PauthTooLong 登录失效：退出登录，提示重新登录
    /// Disable                                   账号无效：退出登录，提示登录其他账号
    /// Success AlreadyPayed NotPayed             不是异常
    /// </summary>
    public void DealLoginException(GetUserInfoResultCode code)
    {
        XMDebug.Log("登录异常", code);
        // Codes not listed in the cases fall through with only the log above.
        switch (code)
        {
            case GetUserInfoResultCode.NetError:
            case GetUserInfoResultCode.Error:
            case GetUserInfoResultCode.Fail:
                CmdNetStageWarring.ShowNoneNetWorkToast();
                break;
            // NoLogged and ServerMaintenance show an alert but leave account data as it is; the
            // cases below log out first.
            case GetUserInfoResultCode.NoLogged:
                ShowLoginAlert("为了学习进度保存和多设备共享\n请先登录哦");
                break;
            case GetUserInfoResultCode.ServerMaintenance:
                Alert.Show("服务器维护中", "请稍后再试");
                break;
            case GetUserInfoResultCode.DeviceDiff:
            case GetUserInfoResultCode.BeKicked:
                Logout();
                ShowLoginAlert("账号已在其他设备登录\n请重新登录");
                break;
            case GetUserInfoResultCode.PauthErr:
            case GetUserInfoResultCode.PauthTooLong:
                Logout();
                ShowLoginAlert("登录已过期\n请重新登录");
                break;
            case GetUserInfoResultCode.Disable:
                Logout();
                ShowLoginAlert("账号已失效\n请使用其他账号登录");
                break;
        }
    }

    private void ShowLoginAlert(string content)
    {
        // The login button calls OpenLoginPage again, so accepting restarts the whole login chain.
        AlertBtnInfo loginBtn = new AlertBtnInfo("登录", OpenLoginPage, true);
        Alert.Show("登录提示", content, new List<AlertBtnInfo>() { Alert.CANCEL, loginBtn });
    }
}
