/// <summary>
/// 漏单处理结果
/// </summary>
public enum EUNFINISHEDORDERSTATE
{
    None,           //无漏单
    Success,        //漏单已到账
    Fail,           //校验失败
    Wait,           //结果不明确，待确认
    NetError,       //网络错误
    RestoreFail,    //订单已存在，无法恢复
}
