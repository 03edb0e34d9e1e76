/*
 * Holds one coupon's fields, created either empty or from a decoded JSON Hashtable. Coupons
 * compare by their numeric value, so a list of them can be sorted by amount.
 */
using System;
using System.Collections;
using UnityEngine;

public class CouponInfo : IComparable<CouponInfo>
{
    public string Id;
    public string Value;
    public string Name;
    public string StartTime;
    public string EndTime;
    public string TimeString;
    public bool Overdue;
    public string Desc;
    public CouponStatusType status;

    public CouponInfo()
    {
        Id = "";
        Value = "";
        Name = "";
        StartTime = "";
        EndTime = "";
        Overdue = false;
        Desc = "";
        status = CouponStatusType.Unavailable;
    }

    /// <summary>
    /// Each field is read with ?.ToString(), so a missing key leaves that field null. If jsonValue
    /// is null, every string field stays null. StartTime, EndTime and Overdue are never set here.
    /// </summary>
    public CouponInfo(Hashtable jsonValue)
    {
        if (jsonValue != null)
        {
            Id = jsonValue["coupon_id"]?.ToString();
            Value = jsonValue["coupon_value"]?.ToString();
            Name = jsonValue["title"]?.ToString();
            TimeString = jsonValue["time_str"]?.ToString();
            Desc = jsonValue["desc"]?.ToString();

            int t = 0;
            // Only numbers that CouponStatusType defines are assigned. For example, an undefined
            // "7" or a non-numeric type leaves status at the enum's default zero value.
            if (int.TryParse(jsonValue["type"]?.ToString(), out t))
            {
                try
                {
                    if (Enum.IsDefined(typeof(CouponStatusType), t))
                    {
                        status = (CouponStatusType)t;
                    }
                }
                catch
                {
                    Debug.Log($"由于未知数字导致无法转换->{t}");
                }
            }
        }
    }

    /// <summary>
    /// This is an explicit interface implementation, so it is reached only through
    /// IComparable&lt;CouponInfo&gt;, for example by List.Sort. A Value that fails to parse counts
    /// as 0, so comparing "abc" with "5" gives 0 &lt; 5 and returns -1.
    /// </summary>
    int IComparable<CouponInfo>.CompareTo(CouponInfo other)
    {
        decimal d1;
        decimal.TryParse(this.Value, out d1);
        decimal d2;
        decimal.TryParse(other.Value, out d2);
        if (d1 < d2)
        {
            return -1;
        }
        else if (d1 == d2)
        {
            return 0;
        }
        return 1;
    }
}
