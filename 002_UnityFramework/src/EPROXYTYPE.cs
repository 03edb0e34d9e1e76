/// <summary>
/// 数据代理的类型（ProxyBase）
/// </summary>
public enum EPROXYTYPE
{
    /// <summary>
    /// Values count up from zero in the order listed, starting here.
    /// </summary>
    ProxyNetData,
    ProxyPlayer,
    ProxyLesson,
    ProxyCoupon,
    ProxyStore,
    ProxyTask,
    ProxyPictureBook,
    ProxyWordCastle,
}
