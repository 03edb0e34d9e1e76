/// <summary>
/// 支付流程各步的结果（PaymentManager、ProxyNetData、PaymentException 给出，
/// PayUIControler.PaymentResultHandle 处理）
/// </summary>
public enum EPAYMENT_RESULT
{
    Unknown,                        //未知错误
    Unrealized,                     //渠道未实现
    NetConErr,                      //网络错误
    NotLogin,                       //未登录
    Device_diff,                    //登录设备与账号不一致
    Pauth_too_long,                 //账号过期
    PaymentCollision,               //已有支付进行中
    PaymentStateErr,                //订单状态错误
    AlreadyBuy,                     //已购买
    ServerOrderInitSuccess,         //服务端订单初始化成功
    ServerOrderErr,                 //服务端订单错误
    ShowNativeCode,                 //显示扫码支付二维码
    ClientPaySuccess,               //客户端支付完成
    ClientPayFail,                  //客户端支付失败
    ClientPayWaitConfirm,           //支付待确认（儿童模式）
    iOSServerPayCheck,              //核对订单中
    ServerPayCheckSuccess,          //服务端验单成功
    ServerPayCheckFail,             //服务端验单失败
    ServerRestorePayCheckFail,      //恢复购买失败
    UnfinishedOrderCheckSuccess,    //漏单校验成功
    UnfinishedOrderCheckFail,       //漏单校验失败
}
