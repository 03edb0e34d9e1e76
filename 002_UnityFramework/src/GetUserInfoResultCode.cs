/// <summary>
/// 获取用户信息、检查购买权限的结果码（ProxyPlayer 由服务端返回的 code 得出，
/// LoginManager.DealLoginException 与 PayUIControler.DealPermissionCheckFail 处理）。
/// Success is the zero value: ProxyPlayer's login exception code reads 0 while no exception is
/// recorded.
/// </summary>
public enum GetUserInfoResultCode
{
    Success,
    Fail,
    NetError,
    Error,
    NoLogged,
    DeviceDiff,
    PauthErr,
    PauthTooLong,
    BeKicked,
    Disable,
    ServerMaintenance,
    AlreadyPayed,
    NotPayed,
}
