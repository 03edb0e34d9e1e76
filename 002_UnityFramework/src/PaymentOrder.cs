/// <summary>
/// Holds one payment's state, channel, product, coupon and platform data, and reports a result
/// through the callback given at construction, passing the order itself as the second argument.
/// </summary>
public class PaymentOrder {
    /// <summary>
    /// 订单状态
    /// </summary>
    public EPAYMENTORDER_STATE State { get; set; }
    /// <summary>
    /// 支付渠道
    /// </summary>
    public EPAYMENT_CHANNEL Channel { get; protected set; }
    /// <summary>
    /// 服务签名
    /// </summary>
    public string ServerInfo { get; set; }
    /// <summary>
    /// 下订单信息
    /// </summary>
    public string OrderInfo { get; set; }
    /// <summary>
    /// 产品价格
    /// </summary>
    public string Price { get; set; }
    /// <summary>
    /// 商品Id
    /// </summary>
    public string ProductId { get; private set; }
    /// <summary>
    /// 商品信息
    /// </summary>
    public PaymentProductInfo ProductInfo { get; }
    public CouponInfo coupon { get; }
    /// <summary>
    /// 收据码
    /// </summary>
    public string PlatformPaymentId { get; set; }
    /// <summary>
    /// 平台支付信息
    /// </summary>
    public string PlatformPayInfo { get; set; }

    /// <summary>
    /// The constructor always overwrites this throwing default with its callback argument, so a
    /// null callback leaves ResultHandle with no handler.
    /// </summary>
    protected Callback<EPAYMENT_RESULT, PaymentOrder> _resultHandle = t_ReultHandle;
    private static void t_ReultHandle(EPAYMENT_RESULT res, PaymentOrder value) {
        throw new System.Exception("支付结果回调处理未实现");
    }

    public PaymentOrder(EPAYMENT_CHANNEL channel, 
        Callback<EPAYMENT_RESULT, PaymentOrder> callback, PaymentProductInfo proInfo, CouponInfo couInfo) {
		
        // Every new order begins in Init; callers advance State themselves.
        State = EPAYMENTORDER_STATE.Init;
        Channel = channel;
        _resultHandle = callback;

        ProductInfo = proInfo;
        // ProductId is the text form of the product's integer id, so 42 becomes "42"; a null
        // proInfo throws here.
        ProductId = ProductInfo.Productid.ToString();
        coupon = couInfo;
    }
		
    /// <summary>
    /// Invokes the stored callback synchronously with this order, so any exception from the
    /// callback propagates to the caller.
    /// </summary>
    public void ResultHandle(EPAYMENT_RESULT result) {
        _resultHandle(result, this);
    }
}
