/*
 * Describes one purchasable product: a fixed integer id plus settable title, prices, labels,
 * descriptions and purchase flags.
 */
using UnityEngine;

public class PaymentProductInfo {
    
    /// <summary>
    /// All three flags start false; the other properties keep defaults, null strings and zero
    /// prices, until set.
    /// </summary>
    public PaymentProductInfo(int id) {
        Productid = id;
        HadBuy = false;
        PermissionBuy = false;
        IsUseCoupon = false;
    }

    public int Productid { get; private set; }

    public string Title { get; set; }
    public string[] Sections { get; set; } //展示项
    public float Discount { get; set; } //商品折扣
    public float Price { get; set; }  //商品价格（折扣后的价格）
    public float PresentPrice { get; set; } //商品价格（折扣前的价格）
    public string PriceLabel { get; set; }
    public string DiscountLabel { get; set; }
    public string PriceLabel1 { get; set; }
    public string PriceLabel2 { get; set; }
    public string Desc1 { get; set; }
    public string Desc2 { get; set; }
    public string Desc3 { get; set; }

    public bool HadBuy { get; set; }
    public bool PermissionBuy { get; set; }
    public bool IsUseCoupon { get; set; }	//使用打折卷
}
