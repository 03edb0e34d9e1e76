/// <summary>
/// 登录时本地（游客）购买权限同步至登录账号的结果，由登录服务端返回（LoginManager 记录，
/// ProxyPlayer 据此决定保留本地数据还是取服务端数据）。Fail, the zero value, is also the answer when
/// the server gives none: the state is not known.
/// </summary>
public enum PermissionSyncResult
{
    Fail,
    AlreadyBuy,
    Sync,
    NoNeed,
}
