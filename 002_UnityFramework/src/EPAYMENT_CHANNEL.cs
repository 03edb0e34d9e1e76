/// <summary>
/// 支付渠道（PaymentManager 按渠道向服务端下单、调起平台支付）
/// </summary>
public enum EPAYMENT_CHANNEL
{
    AliPayInter,    //支付宝
    WXInter,        //微信支付
    WXCodeInter,    //微信扫码支付
    ApplePay,       //苹果支付
    HuaweiInter,    //华为支付
    HuanInter,      //欢tv支付
}
