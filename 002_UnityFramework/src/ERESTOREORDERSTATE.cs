/// <summary>
/// 恢复购买结果
/// </summary>
public enum ERESTOREORDERSTATE
{
    None,       //无订单
    Success,    //恢复成功
    Fail,       //恢复失败
    NetError,   //网络错误
}
