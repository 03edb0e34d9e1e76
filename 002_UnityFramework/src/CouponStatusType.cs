using UnityFramework;

/// <summary>
/// 优惠券状态，取自服务端优惠券数据的 "type"（CouponInfo）。The bound string is the text of the
/// coupon's use button (UICouponItem). Unavailable, the zero value, is also a coupon whose type is
/// unknown.
/// </summary>
public enum CouponStatusType
{
    [EnumBindingString("不可用")]
    Unavailable,    //不可用
    [EnumBindingString("立即使用")]
    Usable,         //可使用
    [EnumBindingString("已激活")]
    Activated,      //已激活
}
