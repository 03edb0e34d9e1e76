/// <summary>
/// Wraps one entry-way value, set at construction and reassignable afterwards.
/// </summary>
public class PaymentEnterWay {
    public EPAYMENTENTERWAY EnterBy { get; set; }
    public PaymentEnterWay(EPAYMENTENTERWAY enterWay) {
        EnterBy = enterWay;
    }
}
