/*
 * Drives the payment settings screen: shows the chosen product's price, lets the user pick a
 * coupon and a payment channel, and starts an order through PaymentManager. Product data arrives
 * through the UI intent or, failing that, the first product PaymentManager has; coupon data
 * arrives from ProxyCoupon events or the coupon list page's callback. SetPriceShow recomputes the
 * displayed price and the CanBuy flag whenever the product or coupon changes, and every pay button
 * passes through _handelAble, CanBuy and network checks before a request is sent. Broadcast
 * listeners added in OnCreate are removed in OnDestroy, and a login result triggers a product
 * refresh that may end in an already-bought alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using ZXing.QrCode;

public class UIPaySetting : UIBase
{
    [SerializeField] GameObject btnPanel;//微信支付，支付宝，苹果支付

    [SerializeField] Button couponButton;//优惠券按钮
    [SerializeField] Text couponNone;
    [SerializeField] Text couponSome;

    [SerializeField] Button wxInterSweepBtn;//微信扫码支付按钮
    [SerializeField] Button liaInterBtn;
    [SerializeField] Button wxInterPayBtn;
    [SerializeField] Button applePayBtn;
    [SerializeField] Button hwPayBtn;//华为支付

    [SerializeField] GameObject apImg;
    [SerializeField] Button payPanelCloseBtn;

    // 支付相关信息UI
    [SerializeField] Text _appName;
    [SerializeField] Text _productTitle;
    [SerializeField] Text _oriPrice;
    [SerializeField] Text _curPrice;
    [SerializeField] Text _truePrice;
    [SerializeField] RectTransform _payRect;
    [SerializeField] GameObject _morePayBg;

    /// <summary>
    /// Coupon applied to the order; null means none, and only coupons with Usable status are stored
    /// here.
    /// </summary>
    CouponInfo _curUseCoupon;
    /// <summary>
    /// Taken from the intent's "reset" extra; when true, closing the panel restores the UI root's
    /// expand scale mode.
    /// </summary>
    bool resetRoot;
    #region ========================================================内部参数
    [SerializeField] GameObject wxInterSweepPanel;//微信扫码支付
    [SerializeField] RawImage wxInterSweepImg;
    [SerializeField] Button wxInterSweepCloseBtn;
    [SerializeField] Text moneyTxt;
    [SerializeField] GameObject _bar2;
    [SerializeField] GameObject _bar2line;
    /// <summary>
    /// Product being priced and paid for; set from the intent or, in OnVisible, from the first
    /// entry PaymentManager returns.
    /// </summary>
    PaymentProductInfo _currentProduct;
    /// <summary>
    /// Set when ProxyPlayer raises its old-user alert event, so the login flow can skip its own
    /// alert once.
    /// </summary>
    bool oldUserHandler;
    #endregion
    /// <summary>
    /// Size in pixels of both the generated QR colour array and the texture it is copied into; the
    /// two must match.
    /// </summary>
    private const int QRCode_width = 256;
    private const int QRCode_Height = 256;

    bool CanBuy = false;    //商品是否可以购买，如果优惠券价格为负数，则无法购买

    /// <summary>
    /// Resets the root scale when in expand mode, so AdapterUI then measures the plain root size.
    /// </summary>
    public override void OnCreate()
    {
        base.OnCreate();
        if (UIRoot.Current.IsScaleModeExpand())
        {
            UIRoot.Current.ResetIScale();
        }
        AdapterUI();
        var userInfo = ProxyNetData.Instance.navigation;
        // With no navigation data the switch counts as on, which hides _bar2 and its line.
        bool couponSwitch = userInfo?.couponCheck.bSwitch ?? true;
        _bar2.SetActive(!couponSwitch);
        _bar2line.SetActive(!couponSwitch);
        AddListener();
        // Music is muted while the screen exists; OnDestroy restores it only if the player's music
        // switch is on.
        AudioManager.Instance.SetMusicVolume(0);
        // When the lock check reports a state and verification fails, the panel closes as if the
        // user had tapped close.
        StartCoroutine(UITeenagerLock.CheckTeenagerLock((success, state) =>
        {
            if (state)
            {
                if (success)
                {
                    Toast.Show("验证成功，可继续使用");
                }
                else
                {
                    OnInterPanelCloseClick();
                }
            }
        }));
    }
    /// <summary>
    /// Runs on each show: hides the QR panel, stops the pay timer and refreshes which channel
    /// buttons appear.
    /// </summary>
    public override void OnVisible()
    {
        base.OnVisible();
        _appName.text = GameManager.Instance.ProductName;
        wxInterSweepPanel.SetActive(false);
        GameRest.Instance.PayRunTimer = false;
        // Only a fallback; a product already set by the intent is kept.
        if (_currentProduct == null)
        {
            var infos = PaymentManager.Instance.GetProductInfo();
            if (infos != null && infos.Length > 0)
            {
                _currentProduct = infos[0];
                SetPriceShow();
            }
        }
        SetPayInterfaceBtnShow();

    }

    /// <summary>
    /// Restarts the pay timer and asks PaymentManager to cancel any payment still in progress.
    /// </summary>
    public override void OnStop()
    {
        base.OnStop();
        GameRest.Instance.PayRunTimer = true;
        PaymentManager.Instance.TryCancelPayment();
    }
    public override void OnDestroy()
    {
        RemoveListener();
        base.OnDestroy();
        if (ProxyPlayer.Instance.MusicSwitch)
        {
            AudioManager.Instance.SetMusicVolume(1);
        }
    }

    /// <summary>
    /// A product extra replaces _currentProduct and starts a coupon refresh for it; a missing or
    /// non-bool "reset" extra leaves resetRoot unchanged.
    /// </summary>
    protected override void GetIntentHandle(UIIntent intent)
    {
        if (intent == null)
        {
            return;
        }

        object reset = intent.GetExtra("reset");
        if (reset is bool)
        {
            bool re = (bool)reset;
            resetRoot = re;
        }

        var productinfo = intent.GetExtra("productinfo") as PaymentProductInfo;
        if (productinfo != null)
        {
            UmengHandle.Instance.Event(UmengEvent.buy_button_new, productinfo.Title);
            _currentProduct = productinfo;
            AutoSelectedCouponFromRefresh();
        }
    }

    public override void OnBackPressed()
    {
        if (wxInterSweepPanel.activeSelf)
        {
            OnWxSweepCloseBtnClick();
        }
        else
        {
            OnInterPanelCloseClick();
        }
    }

    /// <summary>
    /// Called by ProxyCoupon after a server refresh; closes the loading UI, then keeps the list's
    /// maximum coupon only if it is Usable.
    /// </summary>
    void RefreshCoupon(List<CouponInfo> couponList)
    {
        UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
        var any = couponList.Any();
        var selected = couponList.Max();
        // With an empty list _curUseCoupon keeps its previous value, and only the none/some labels
        // change.
        if (any)
        {
            if (selected.status == CouponStatusType.Usable)
            {
                _curUseCoupon = selected;
            }
            else
            {
                _curUseCoupon = null;
            }
        }

        couponNone.gameObject.SetActive(!any);
        couponSome.gameObject.SetActive(any);
        SetPriceShow();
    }

    /// <summary>
    /// Scales the pay panel for screens narrower than 16:9, e.g. a 1024x768 root gives ratio 1.33,
    /// below 1.78, so the panel scales by 1024/1280 = 0.8.
    /// </summary>
    private void AdapterUI()
    {
        Vector2 uiSize = UIManager.Instance.UIRootSize;
        float xy = (float)uiSize.x / uiSize.y;
        float scaleStandard = (float)16 / (float)9;
        if (uiSize.x != uiSize.y && xy < scaleStandard)
        {
            float scale = uiSize.x / 1280;
            _payRect.transform.localScale *= scale;
        }
    }

    /// <summary>
    /// Shows the price at once, then for coupon-enabled products opens the loading UI and requests
    /// coupons, whose result arrives in RefreshCoupon.
    /// </summary>
    void AutoSelectedCouponFromRefresh()
    {
        SetPriceShow();
        if (_currentProduct.IsUseCoupon)
        {
            UIManager.Instance.OpenUI(EUITYPE.LoadingSimple,
                uibase => { ProxyCoupon.Instance.RefreshCouponFromServer(_currentProduct.Productid.ToString()); });
        }
    }
    /// <summary>
    /// Every subscription here has a matching removal in RemoveListener, which OnDestroy calls.
    /// </summary>
    private void AddListener()
    {
        BroadcastManager.AddListener<PaymentOrder>((ushort)NetApi.UPE_SuggestWxLoginBegin, OpenWxCodePannel);
        BroadcastManager.AddListener<bool>(EventName.ON_LOGIN_CALLBACK, OnLoginCallback);
        BroadcastManager.AddListener<bool>(EventName.ON_UPDATE_ARCHIVE, OnUpdateArchiveResult);
        BroadcastManager.AddListener<bool>(EventName.IS_BUY_RESULT, IsBuyResult);

        ProxyPlayer.Instance.ShowingOldUserAlertEvent += HandlerOldUserAlert;

        wxInterSweepBtn.onClick.AddListener(OnWxSweepClick);
        liaInterBtn.onClick.AddListener(OnLiaInterClick);
        wxInterPayBtn.onClick.AddListener(OnWxInterClick);
        payPanelCloseBtn.onClick.AddListener(OnInterPanelCloseClick);
        wxInterSweepCloseBtn.onClick.AddListener(OnWxSweepCloseBtnClick);
        hwPayBtn.onClick.AddListener(OnHwInterClick);
        couponButton.onClick.AddListener(OnOpenCouponBtnClicked);
        ProxyCoupon.RefreshHasCouponEvent += RefreshCoupon;
    }
    private void RemoveListener()
    {
        BroadcastManager.RemoveListener<PaymentOrder>((ushort)NetApi.UPE_SuggestWxLoginBegin, OpenWxCodePannel);
        BroadcastManager.RemoveListener<bool>(EventName.ON_LOGIN_CALLBACK, OnLoginCallback);
        BroadcastManager.RemoveListener<bool>(EventName.ON_UPDATE_ARCHIVE, OnUpdateArchiveResult);
        BroadcastManager.RemoveListener<bool>(EventName.IS_BUY_RESULT, IsBuyResult);
        ProxyPlayer.Instance.ShowingOldUserAlertEvent -= HandlerOldUserAlert;

        wxInterSweepBtn.onClick.RemoveListener(OnWxSweepClick);
        liaInterBtn.onClick.RemoveListener(OnLiaInterClick);
        wxInterPayBtn.onClick.RemoveListener(OnWxInterClick);
        payPanelCloseBtn.onClick.RemoveListener(OnInterPanelCloseClick);
        wxInterSweepCloseBtn.onClick.RemoveListener(OnWxSweepCloseBtnClick);
        hwPayBtn.onClick.RemoveListener(OnHwInterClick);
        couponButton.onClick.RemoveListener(OnOpenCouponBtnClicked);
        ProxyCoupon.RefreshHasCouponEvent -= RefreshCoupon;
    }

    //购买结果，目前是用户已购买课程后触发的
    void IsBuyResult(bool success)
    {
        XMDebug.Log(XMDebug.COLOR.CYAN, $"支付购买结果->{success}");
        // After a successful purchase the coupon refresh event is dropped so later refreshes no
        // longer touch this panel.
        if (success)
        {
            ProxyCoupon.RefreshHasCouponEvent -= RefreshCoupon;
        }
    }

    void HandlerOldUserAlert()
    {
        oldUserHandler = true;
    }

    void OnWxSweepClick()
    {
        if (!_handelAble)
        {
            return;
        }

        OnPayBtnClick(EPAYMENT_CHANNEL.WXCodeInter);
    }

    void OnHwInterClick()
    {
        if (!_handelAble)
        {
            return;
        }

        OnPayBtnClick(EPAYMENT_CHANNEL.HuaweiInter);
    }

    void OnApplePayClick()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            Toast.Show("网络连接失败，请重试");
            return;
        }

        if (!_handelAble)
        {
            return;
        }

        OnPayBtnClick(EPAYMENT_CHANNEL.ApplePay);
    }
    /// <summary>
    /// Checks that the payment app's package is installed before trying that channel.
    /// </summary>
    void OnLiaInterClick()
    {
        if (!_handelAble)
        {
            return;
        }

        if (!DeviceEventHandle.Instance.IsInstalledPackage("com.eg.android.AlipayGphone"))
        {
            CmdNetStageWarring.ShowToast("您未安装支付宝，请选择其他方式支付");
            return;
        }

        OnPayBtnClick(EPAYMENT_CHANNEL.AliPayInter);
    }
    void OnWxInterClick()
    {
        if (!_handelAble)
        {
            return;
        }

        if (!DeviceEventHandle.Instance.IsInstalledPackage("com.tencent.mm"))
        {
            CmdNetStageWarring.ShowToast("您未安装微信");
            return;
        }

        OnPayBtnClick(EPAYMENT_CHANNEL.WXInter);
    }

    /// <summary>
    /// The QR panel closes only if PayUIControler manages to cancel the order; otherwise it stays
    /// open.
    /// </summary>
    void OnWxSweepCloseBtnClick()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            Toast.Show("网络连接失败，请重试");
            return;
        }

        if (!_handelAble)
        {
            return;
        }

        if (PayUIControler.Instance.TryCancelOrder())
        {
            wxInterSweepPanel.SetActive(false);
            wxInterSweepImg.texture = null;
        }
    }

    /// <summary>
    /// Blocks payment when SetPriceShow found the coupon larger than the price.
    /// </summary>
    void OnPayBtnClick(EPAYMENT_CHANNEL channel)
    {
        if (!CanBuy)
        {
            Toast.Show("价格有误，不可购买！请检查。");
            return;
        }

        ExecutePayment(channel);
    }

    void ExecutePayment(EPAYMENT_CHANNEL channel)
    {
        if (!_handelAble)
        {
            return;
        }

        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        // Handling is disabled until the loading UI opens and the request is sent, preventing a
        // second tap from sending a duplicate order.
        _handelAble = false;
        UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, ui =>
        {
            PaymentManager.Instance.RequestPaymentToServer(_currentProduct, _curUseCoupon, channel, PaymentResultHandle);
            _handelAble = true;
        });
        // Maps the channel to an analytics tag; unlisted channels send no event.
        string umengEvent = "";
        switch (channel)
        {
            case EPAYMENT_CHANNEL.AliPayInter:
                umengEvent = "zfbInter";
                break;
            case EPAYMENT_CHANNEL.WXInter:
                umengEvent = "wxInter";
                break;
            case EPAYMENT_CHANNEL.WXCodeInter:
                umengEvent = "wxsmInter";
                break;
            case EPAYMENT_CHANNEL.ApplePay:
                umengEvent = "appleInter";
                break;
            case EPAYMENT_CHANNEL.HuaweiInter:
                umengEvent = "hwInter";
                break;
            case EPAYMENT_CHANNEL.HuanInter:
                umengEvent = "HuanInter";
                break;
            default:
                break;
        }

        if (!string.IsNullOrEmpty(umengEvent))
        {
            UmengHandle.Instance.Event(UmengEvent.buy_order_interway, umengEvent);
        }
    }

    /// <summary>
    /// For a confirmed QR-code payment the QR panel is cleared before the shared result handling
    /// runs.
    /// </summary>
    void PaymentResultHandle(EPAYMENT_RESULT resultType, PaymentOrder order)
    {
        if (resultType == EPAYMENT_RESULT.ServerPayCheckSuccess &&
        order.Channel == EPAYMENT_CHANNEL.WXCodeInter)
        {
            wxInterSweepPanel.SetActive(false);
            wxInterSweepImg.texture = null;
        }

        PayUIControler.Instance.PaymentResultHandle(resultType, order);
    }

    /// <summary>
    /// Disables handling so the close runs once, optionally restores the root scale mode, then
    /// opens the H5 page and closes this panel.
    /// </summary>
    void OnInterPanelCloseClick()
    {
        if (!_handelAble)
        {
            return;
        }
        _handelAble = false;
        if (resetRoot)
        {
            UIRoot.Current.SetScaleModeExpand();
        }
        PayUIControler.Instance.OpenInterH5();
        UIManager.Instance.CloseUI(EUITYPE.PaySetting);
        UmengHandle.Instance.Event(UmengEvent.buy_order_return);
    }

    /// <summary>
    /// Closes any open coupon list first so a fresh one opens with the current product and a
    /// callback into CouponListClose.
    /// </summary>
    void OnOpenCouponBtnClicked()
    {
        if (UIManager.Instance.IsOpen(EUITYPE.CouponListPage))
        {
            UIManager.Instance.CloseUI(EUITYPE.CouponListPage);
        }

        if (_currentProduct.IsUseCoupon)
        {
            var intent = new UIIntent(EUITYPE.CouponListPage);
            intent.PutExtra("style", CouponListStyleType.Edit);
            intent.PutExtra("product", _currentProduct);
            Action<CouponInfo> backHandler = delegate (CouponInfo coupon)
            {
                CouponListClose(coupon);
            };
            intent.PutExtra("backHandler", backHandler);
            UIManager.Instance.OpenUI(intent);
        }
        else
        {
            Toast.Show("暂无可用优惠券");
        }
    }

    void CouponListClose(CouponInfo coupon)
    {
        Debug.Log("优惠券界面关闭->" + coupon);
        // Non-usable coupons clear the selection so the full price is shown again.
        if (coupon.status == CouponStatusType.Usable)
        {
            _curUseCoupon = coupon;
            couponNone.gameObject.SetActive(false);
            couponSome.gameObject.SetActive(true);
        }
        else
        {
            _curUseCoupon = null;
            couponNone.gameObject.SetActive(true);
            couponSome.gameObject.SetActive(false);
        }

        SetPriceShow();
    }

    /// <summary>
    /// 生成二维码时设置参数，可配置属性
    /// 宽高，扫描有效区域占图片宽高比例，中心校准区域占扫描区域比例
    /// 扫描图片格式，扫描角度（上下左右四个角都可扫描）
    /// </summary>
    /// <param name="order"></param>
    void OpenWxCodePannel(PaymentOrder order)
    {
        // Triggered by the UPE_SuggestWxLoginBegin broadcast; builds a 256x256 texture from the
        // order info's QR colours.
        wxInterSweepPanel.SetActive(true);
        Color32[] codeColor = PaymentManager.GeneQRCode(order.OrderInfo,
                                                        QRCode_width,
                                                        QRCode_Height);
        Texture2D texture = new Texture2D(QRCode_width, QRCode_Height);
        texture.SetPixels32(codeColor);
        texture.Apply();

        wxInterSweepImg.texture = texture;
        // Price is stored in hundredths, e.g. 990 displays as 9.9.
        moneyTxt.text = "<color=#4E5F75>支付金额：</color><color=#FF5555>¥</color>" + Convert.ToSingle(order.Price) / 100;
    }

    /// <summary>
    /// Price shown is PresentPrice minus the coupon value, e.g. 99 minus coupon "20" shows 79.00; a
    /// coupon of "120" gives -21, shows 0 and sets CanBuy false. An unparsable coupon value counts
    /// as 0.
    /// </summary>
    void SetPriceShow()
    {
        if (_currentProduct != null)
        {
            _productTitle.text = _currentProduct.Title;
            _oriPrice.text = "（原价：" + _currentProduct.Price + "）";

            _curPrice.text = "¥ " + _currentProduct.PresentPrice.ToString();
            _truePrice.text = "¥ " + _currentProduct.PresentPrice.ToString();

            if (_curUseCoupon != null)
            {
                decimal couponValue;
                decimal.TryParse(_curUseCoupon.Value, out couponValue);
                couponSome.text = "¥ -" + couponValue;
                decimal priceCut = (decimal)(_currentProduct.PresentPrice) - couponValue;
                if (priceCut < 0)
                {
                    _truePrice.text = "¥ 0";
                    CanBuy = false;
                }
                else
                {
                    _truePrice.text = "¥ " + priceCut.ToString("f2");
                    CanBuy = true;
                }

            }
            else
            {
                if (_currentProduct.IsUseCoupon)
                {
                    couponNone.text = "不使用优惠券";
                }
                else
                {
                    couponNone.text = "暂无可用优惠券";
                }
                // Without a coupon the product is always buyable.
                CanBuy = true;
            }
        }
    }

    /// <summary>
    /// Every channel button is hidden first, then shown by id from the server list: 1 applePayBtn,
    /// 2 liaInterBtn, 3 wxInterPayBtn, 4 wxInterSweepBtn, 5 hwPayBtn.
    /// </summary>
    void SetPayInterfaceBtnShow()
    {
        applePayBtn.gameObject.SetActive(false);
        liaInterBtn.gameObject.SetActive(false);
        wxInterPayBtn.gameObject.SetActive(false);
        wxInterSweepBtn.gameObject.SetActive(false);
        hwPayBtn.gameObject.SetActive(false);

        var channelInfo = ProxyNetData.Instance.PayInterfaceInfoList;
        if (channelInfo != null)
        {
            applePayBtn.gameObject.SetActive(channelInfo.Contains(1));
            liaInterBtn.gameObject.SetActive(channelInfo.Contains(2));
            wxInterPayBtn.gameObject.SetActive(channelInfo.Contains(3));
            wxInterSweepBtn.gameObject.SetActive(channelInfo.Contains(4));
            hwPayBtn.gameObject.SetActive(channelInfo.Contains(5));
            // The extra background appears only when more than one channel id is listed; it is
            // never hidden again here.
            if (channelInfo.Count > 1)
            {
                _morePayBg.SetActive(true);
            }
        }
    }
    /// <summary>
    /// On a successful login the coupon is cleared and the product list reloaded; a bought product
    /// shows an alert that leads to the main menu, otherwise prices and coupons are refreshed.
    /// </summary>
    private void OnLoginCallback(bool result)
    {
        if (result)
        {
            _curUseCoupon = null;
            UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, uibase =>
            {
                PaymentManager.Instance.RefreshProductListFromServer(success =>
                {
                    UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
                    if (success)
                    {
                        var productId = _currentProduct.Productid.ToString();
                        // Falls back to the old product object when the reloaded list lacks this
                        // id.
                        _currentProduct = (PaymentManager.Instance.GetProductInfoByID(productId) ?? _currentProduct);
                        if (_currentProduct.HadBuy)
                        {
                            XMDebug.Log(XMDebug.COLOR.GREEN, "当前身份已购买当前商品。(HadBuy值为true)");
                            if (ProxyPlayer.Instance.IsOldUser)
                            {
                                XMDebug.Log(XMDebug.COLOR.YELLOW, "当前是2.0<之前>的已购买用户");
                                // When the old-user alert has already been raised, this login
                                // skips its own alert once and resets the flag.
                                if (oldUserHandler)
                                {
                                    XMDebug.Log(XMDebug.COLOR.CYAN, "消息通知已经弹出升级提示。");
                                    oldUserHandler = false;
                                }
                                else
                                {
                                    XMDebug.Log(XMDebug.COLOR.CYAN, "之前已弹出过升级弹窗了。默认流程");
                                    Alert.Show("您已经购买过课程啦", "", new List<AlertBtnInfo>
                                      {
                                          new AlertBtnInfo("去学习", () =>
                                          {
                                              UIManager.Instance.OpenUI(EUITYPE.MainMenu);
                                              UIManager.Instance.CloseUI(this);
                                              BroadcastManager.Broadcast(EventName.IS_BUY_RESULT,true);
                                          }),
                                      });


                                }
                            }
                            else
                            {
                                XMDebug.Log(XMDebug.COLOR.YELLOW, "当前是2.0<之后>的已购买用户");
                                Alert.Show("您已经购买过课程啦", "", new List<AlertBtnInfo>
                                      {
                                          new AlertBtnInfo("去学习", () =>
                                          {
                                              UIManager.Instance.OpenUI(EUITYPE.MainMenu);
                                              UIManager.Instance.CloseUI(this);
                                              BroadcastManager.Broadcast(EventName.IS_BUY_RESULT,true);
                                          }),
                                      });
                            }
                        }
                        else
                        {
                            XMDebug.Log(XMDebug.COLOR.YELLOW, "当前身份未购买当前商品。(HadBuy值为false)");
                            //重新设置价格
                            AutoSelectedCouponFromRefresh();
                        }
                        return;
                    }
                    // Reached only when the product refresh fails.
                    CmdNetStageWarring.ShowNoneNetWorkToast();
                });
            });
        }
        // A successful login disables handling until OnUpdateArchiveResult re-enables it; a failed
        // one enables it right away.
        _handelAble = !result;
    }
    private void OnUpdateArchiveResult(bool result)
    {
        _handelAble = true;
    }
}
