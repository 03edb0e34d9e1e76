/*
 * Carries a payment result code as an exception, either given directly or mapped from a reason
 * string.
 */
using System;

public class PaymentException : Exception {
    public EPAYMENT_RESULT Result { get; protected set; }
    public PaymentException(EPAYMENT_RESULT res) : base() {
        Result = res;
    }
    /// <summary>
    /// Exact, case-sensitive match: four known reasons map to their results, such as "already_buy"
    /// to AlreadyBuy; any other string yields def, and a null rea throws.
    /// </summary>
    public PaymentException(string rea, EPAYMENT_RESULT def) : base() {
        if (rea.Equals("already_buy")) {
            Result = EPAYMENT_RESULT.AlreadyBuy;
        } else if (rea.Equals("not_login")) {
            Result = EPAYMENT_RESULT.NotLogin;
        } else if (rea.Equals("device_diff")) {
            Result = EPAYMENT_RESULT.Device_diff;
        } else if (rea.Equals("pauth_too_long")) {
            Result = EPAYMENT_RESULT.Pauth_too_long;
        } else {
            Result = def;
        }
    }
}
