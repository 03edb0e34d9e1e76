/*
 * Extends the generic payment order with three extra string fields, handing every constructor
 * argument unchanged to the base order.
 */
using UnityEngine;

public class HuaweiPaymentOrder : PaymentOrder {

	public HuaweiPaymentOrder(EPAYMENT_CHANNEL channel, 
		Callback<EPAYMENT_RESULT, PaymentOrder> callback, PaymentProductInfo proInfo, CouponInfo couInfo)
			: base(channel, callback, proInfo, couInfo) {
	}

	public string PurchaseToken { get; set; }
	public string AccountFlag { get; set; }
	public string HuaweiProductId { get; set; }
}
