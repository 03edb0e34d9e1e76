/// <summary>
/// 订单状态：创建 → 向服务端下单 → 等待平台支付 → 服务端验单
/// </summary>
public enum EPAYMENTORDER_STATE
{
    Init,                           //订单已创建
    ServerRequest_Wait,             //等待服务端订单
    ServerRequest_Success,          //服务端订单成功
    ServerRequest_Fail,             //服务端订单失败
    WaitPaymentRequest,             //等待平台支付结果
    ClientPay_Fail,                 //平台支付失败
    PaymentServerCheck_Wait,        //等待服务端验单
    PaymentServerCheck_Success,     //服务端验单成功
    PaymentServerCheck_Fail,        //服务端验单失败
}
