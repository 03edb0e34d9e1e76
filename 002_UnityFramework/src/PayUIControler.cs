/*
 * Singleton that drives the purchase UI. It opens the in-app H5 purchase page, optionally behind a
 * parent lock. It reacts to the JSON messages that the native side sends back under
 * MsgPlatformCallback, and it starts channel payments. It also turns PaymentManager results into
 * dialogs, retries and order cancellation. IsPaying, _curChannel and the BroadcastManager
 * listeners are shared across these steps, so a payment started by one of the Do methods stays in
 * progress until one of the cancel helpers succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class PayUIControler
{
    /// <summary>
    /// Message ids used with BroadcastManager. Listeners on MsgPlatformCallback receive a JSON
    /// string and filter it by its msg_type field; MsgWxPayCodeReturn and MsgPaymentSuccess are
    /// broadcast from here.
    /// </summary>
    private const ushort MsgApplicationPause = 2;

    private const ushort MsgPlatformCallback = 9;

    private const ushort MsgWxPayCodeReturn = 1302;

    private const ushort MsgPaymentSuccess = 3035;

    private static PayUIControler _instance;

    private Coroutine co_iosOpenH5TimeOut;

    private bool _interH5Opened;

    private EPAYMENT_CHANNEL _curChannel;

    /// <summary>
    /// The instance is created on first access, so every caller shares the same IsPaying, channel
    /// and H5-opened state.
    /// </summary>
    public static PayUIControler Instance => _instance ?? (_instance = new PayUIControler());

    /// <summary>
    /// Set to true by DoLiaInter, DoWxInter, DoWxNativeInter and ApplePay. It is cleared only by
    /// CancelOrder, CancelOrderAndExit and TryCancelOrder, and only when
    /// PaymentManager.TryCancelPayment returns true.
    /// </summary>
    public bool IsPaying { get; private set; }

    /// <summary>
    /// Without a lock, the enter way is stored and the H5 page opens once the loading screen is up.
    /// With a lock, the parent-lock screen is shown first and the page opens only after a correct
    /// answer.
    /// </summary>
    public void OpenInterH5Page(bool isNeedLock, EPAYMENTENTERWAY enterWay)
    {
        if (!isNeedLock)
        {

            // The enter way must be set before OpenInterH5 runs, because UmengEventHandle reads
            // PaymentManager.PaymentEnterWay.EnterBy when the page opens.
            PaymentManager.Instance.PaymentEnterWay = new PaymentEnterWay(enterWay);

            UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, delegate
            {
                OpenInterH5();
            });
        }
        else
        {
            UIManager.Instance.OpenUI(EUITYPE.ParentLock, delegate (UIBase arg1)
            {
                UIParentLock uiParentLock = (UIParentLock)arg1;
                if (uiParentLock != null)
                {
                    // The isError flag is not read here; only isRight decides whether to continue.
                    uiParentLock.InitData(delegate (bool isRight, bool isError)
                    {
                        // The lock screen is closed on both a right and a wrong answer. A wrong
                        // answer leaves the previously stored enter way untouched.
                        UIManager.Instance.CloseUI(EUITYPE.ParentLock);
                        if (!isRight)
                        {
                            return;
                        }

                        PaymentManager.Instance.PaymentEnterWay = new PaymentEnterWay(enterWay);

                        UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, delegate
                        {
                            OpenInterH5();
                        });
                    });
                }
            });
        }

    }

    public void OpenMerchandise()
    {
        // This check uses DeviceManager's network state, while the payment methods use
        // CmdNetStageWarring.CheckNetStage through CheckNetIfNoneToast.
        if(DeviceManager.Instance.NetworkState == ENETWORKTYPE.None)
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        // Any open alert is closed before the merchandise screen is opened over it.
        UIManager.Instance.CloseUI(EUITYPE.Alert);

        UIIntent intent = new UIIntent(EUITYPE.MerchandiseSelect);
        UIManager.Instance.OpenUI(intent);
    }

    public void OpenInterH5()
    {
        // Callers open LoadingSimple before calling this method. Closing it first means no early
        // return below leaves the loading screen open.
        UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);

        if (DeviceManager.Instance.NetworkState == ENETWORKTYPE.None)
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        // Without navigation data, the navigation and pay interface are requested again and a
        // no-network toast is shown. The user has to trigger the page again once the data has
        // arrived.
        if (ProxyNetData.Instance.navigation == null)
        {
            ProxyNetData.Instance.InitNavigation();

            ProxyNetData.Instance.PayInterfaceInit();

            CmdNetStageWarring.ShowNoneNetWorkToast();
                return;
        }

        string url = ProxyNetData.Instance.navigation.indexBuy.link;

        // An empty purchase link re-requests only the navigation, not the pay interface.
        if (string.IsNullOrEmpty(url))
        {
            ProxyNetData.Instance.InitNavigation();

            CmdNetStageWarring.ShowNoneNetWorkToast();
                return;
        }

        // Parameters are appended in a fixed order: v, then channel, then exactly one of pauth or
        // device_id.
        url = url.AppendUrlParameter("v", ProxyNetData.Instance.GetServerVersion());
        url = url.AppendUrlParameter("channel", ConfigManager.Instance.Channel);

        // Logged-in users are identified by their encrypted auth token. Guests are identified by
        // the encrypted device UUID instead.
        if (ProxyPlayer.Instance.IsLogin)
        {
            string authCode = CmdRequestData.AESEncryptAndEncode(ProxyPlayer.Instance.UserAccountInfo.PAuth);
            url = url.AppendUrlParameter("pauth", authCode);
        }
        else
        {
            string deviceID = CmdRequestData.AESEncryptAndEncode(DeviceEventHandle.Instance.GetDeviceUUID());
            url = url.AppendUrlParameter("device_id", deviceID);
        }

        Debug.Log("打开购买页面" + url);

        // The listener is registered before the web view is shown, so the page's buyh5 reply has a
        // receiver. OnPlatformCallback removes it again after the first buyh5 message.
        BroadcastManager.AddListener<string>(MsgPlatformCallback, OnPlatformCallback);

        DeviceEventHandle.Instance.CallFunction("ShowWebView", url, 2);

        // The analytics event is sent only after the page has been asked to open.
        UmengEventHandle();
    }

    /// <summary>
    /// Detaches both the purchase-result listener and the pause listener.
    /// </summary>
    private void CloseWebView()
    {
        BroadcastManager.RemoveListener<string>(MsgPlatformCallback, OnPlatformCallback);
        BroadcastManager.RemoveListener(MsgApplicationPause, CloseWebView);
    }

    /// <summary>
    /// Waits six real-time seconds, unaffected by Time.timeScale. If IosInterH5OpenDone has not set
    /// _interH5Opened by then, both callback listeners are removed and the loading screen is
    /// closed.
    /// </summary>
    private IEnumerator IosInterH5Loading()
    {
        yield return new WaitForSecondsRealtime(6f);
        if (!_interH5Opened)
        {
            Debug.Log("超时，关闭h5界面");

            BroadcastManager.RemoveListener<string>(MsgPlatformCallback, IosInterH5OpenDone);

            BroadcastManager.RemoveListener<string>(MsgPlatformCallback, OnPlatformCallback);

            UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
        }
    }

    /// <summary>
    /// Every platform message reaches every listener. This handler ignores all types except
    /// open_buyh5, marks the page as opened on the first match and then unsubscribes.
    /// </summary>
    private void IosInterH5OpenDone(string result)
    {
        Hashtable data = MiniJSON.jsonDecode(result) as Hashtable;
        string type = data["msg_type"] as string;
        if (!type.Equals("open_buyh5")) return;

        Debug.Log("打开h5回调：" + result);

        _interH5Opened = true;

        BroadcastManager.RemoveListener<string>(MsgPlatformCallback, IosInterH5OpenDone);
    }

    /// <summary>
    /// Handles the purchase page's result. Messages whose msg_type is not buyh5 are ignored. A
    /// buy_result of Buy, Restore or OverTime picks the branch; any other value does nothing.
    /// </summary>
    private void OnPlatformCallback(string result)
    {
        Debug.Log("平台回调：" + result);
        Hashtable data = MiniJSON.jsonDecode(result) as Hashtable;
        string type = data["msg_type"] as string;
        if (!type.Equals("buyh5")) return;

        // buyh5回调可能会收到多条，所以只管接受第一次即可
        BroadcastManager.RemoveListener<string>(MsgPlatformCallback, OnPlatformCallback);

        string state = data["buy_result"] as string;

        // The listener has already been removed at this point. When offline, the result is dropped
        // after the toast.
        if (!CheckNetIfNoneToast()) return;

        if (state.Equals("Buy"))
        {
            // The enter way is captured now so that the product-list callback below uses the value
            // from the moment the result arrived.
            PaymentEnterWay curEnterWay = PaymentManager.Instance.PaymentEnterWay;

            if (curEnterWay != null)
            {
                CoroutineManager.Instance.StartCoroutine(CollectClickMessage(curEnterWay));
            }

            string proID = data["productid"] as string;

            // A productid of "-1" is replaced by "10". Any other id, for example "25", passes
            // through unchanged.
            proID = proID != "-1" ? proID : "10";

            // Sequence: loading screen, then a product list refresh from the server, then a lookup
            // by id. LoadingSimple is closed at the end of the callback on success, on a missing
            // product and on a failed refresh.
            UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, delegate (UIBase uibase)
            {
                PaymentManager.Instance.RefreshProductListFromServer(delegate (bool success)
                {
                    if (success)
                    {
                        PaymentProductInfo curProInfo = PaymentManager.Instance.GetProductInfoByID(proID);

                        if (curProInfo != null)
                        {
                            UIIntent intent = new UIIntent(EUITYPE.PaySetting);

                            intent.PutExtra("productinfo", curProInfo);

                            // Entry from the coupon list page or the parents centre adds a reset
                            // flag to the PaySetting intent.
                            if (curEnterWay.EnterBy == EPAYMENTENTERWAY.BuyCouponListPage || curEnterWay.EnterBy == EPAYMENTENTERWAY.BuyParents)
                            {
                                intent.PutExtra("reset", true);
                            }

                            UIManager.Instance.OpenUI(intent);
                        }
                        else
                        {
                            Toast.Show("未找到对应商品编号->" + proID);
                        }

                    }
                    else
                    {
                        CmdNetStageWarring.ShowNoneNetWorkToast();
                    }

                    UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
                });
            });
        }
        else if (state.Equals("Restore"))
        {
            // DealRestoredOrder reports to OnRestoreCallback, which closes this loading screen.
            UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, delegate (UIBase ui)
            {
                PaymentManager.Instance.DealRestoredOrder(OnRestoreCallback);
            });
        }
        else if (state.Equals("OverTime"))
        {
            CmdNetStageWarring.ShowToast("网络连接失败，请重试");
        }
    }

    private IEnumerator CollectClickMessage(PaymentEnterWay curEnterWay)
    {
        yield return null;
    }

    /// <summary>
    /// The guards run in this order: payment already running, network, record channel, login,
    /// payment app installed. Only when all pass are IsPaying set and the loading screen opened.
    /// </summary>
    public void DoLiaInter()
    {
        if (IsPaying)
        {
            Debug.Log("支付正在进行中，请勿重复点击");
            return;
        }

        if (!CheckNetIfNoneToast()) return;

        // The channel is recorded before the login check, so _curChannel already reflects this
        // attempt if the login dialog is shown.
        _curChannel = EPAYMENT_CHANNEL.AliPayInter;

        if (!ProxyPlayer.Instance.IsLogin)
        {
            ShowLoginDialog();
            return;
        }

        if (!DeviceEventHandle.Instance.IsInstalledPackage("com.eg.android.AlipayGphone"))
        {
            CmdNetStageWarring.ShowToast("您未安装支付宝，请选择其他方式支付");
            return;
        }

        IsPaying = true;

        UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, OnLoadingOpen);
    }

    /// <summary>
    /// Same guard chain as DoLiaInter, with the WX channel and a different package check.
    /// </summary>
    public void DoWxInter()
    {
        if (IsPaying)
        {
            Debug.Log("支付正在进行中，请勿重复点击");
            return;
        }

        if (!CheckNetIfNoneToast()) return;

        _curChannel = EPAYMENT_CHANNEL.WXInter;

        if (!ProxyPlayer.Instance.IsLogin)
        {
            ShowLoginDialog();
            return;
        }

        if (!DeviceEventHandle.Instance.IsInstalledPackage("com.tencent.mm"))
        {
            CmdNetStageWarring.ShowToast("您未安装微信");
            return;
        }

        IsPaying = true;
        UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, OnLoadingOpen);
    }

    /// <summary>
    /// Unlike the other two channels, there is no installed-app check. Its result comes back as
    /// ShowNativeCode, which PaymentResultHandle forwards under MsgWxPayCodeReturn.
    /// </summary>
    public void DoWxNativeInter()
    {
        if (IsPaying)
        {
            Debug.Log("支付正在进行中，请勿重复点击");
            return;
        }

        if (!CheckNetIfNoneToast()) return;

        _curChannel = EPAYMENT_CHANNEL.WXCodeInter;

        if (!ProxyPlayer.Instance.IsLogin)
        {
            ShowLoginDialog();
            return;
        }

        IsPaying = true;

        UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, OnLoadingOpen);
    }

    public void DoApplePay()
    {
        if (!CheckNetIfNoneToast()) return;

    }

    /// <summary>
    /// Used as the buy button callback of the guest dialog in ShowLoginDialog(true). It sets the
    /// flag and channel before opening the loading screen.
    /// </summary>
    private void ApplePay()
    {
        IsPaying = true;

        _curChannel = EPAYMENT_CHANNEL.ApplePay;

        UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, OnLoadingOpen);
    }

    /// <summary>
    /// 检测连接网络,若网络未连接则给出提示
    /// </summary>
    /// <returns></returns>
    private bool CheckNetIfNoneToast()
    {
        // Returns false after showing the toast; callers return immediately on false.
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return false;
        }

        return true;
    }

    /// <summary>
    /// 弹出登录对话框
    /// </summary>
    /// <param name="isIosGuest"></param>
    private void ShowLoginDialog(bool isIosGuest = false)
    {
        // Button order differs between the variants: the guest prompt puts cancel first and buy
        // (ApplePay) second, while the login prompt puts login first and has a cancel button with
        // no action.
        if (isIosGuest)
        {
            ShowTipWindow("未购买该课程，是否购买？", "取 消", null, "购 买", ApplePay);
        }
        else
        {
            ShowTipWindow("请登录后再进行购买", "登 录", OnWindowOkClick, "取 消", null);
        }
    }

    private void OnWindowOkClick()
    {
        LoginManager.Instance.OpenLoginPage();
    }

    private void OnLoadingOpen(UIBase ui)
    {
    }

    /// <summary>
    /// Maps a PaymentManager result to UI. Cases that use order.ProductInfo or order.State assume a
    /// non-null order; only the logging at the top checks for null.
    /// </summary>
    public void PaymentResultHandle(EPAYMENT_RESULT resultType, PaymentOrder order)
    {
        Debug.Log("【支付回调处理】resultType = " + resultType);
        if (null != order)
        {
            Debug.Log("orderState = " + order.State);
        }

        switch (resultType)
        {
            // A previously unfinished order was verified, so it is completed like a normal
            // success.
            case EPAYMENT_RESULT.UnfinishedOrderCheckSuccess:
                UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);

                PaySuccessDeal(order.ProductInfo.Sections);
                break;
            case EPAYMENT_RESULT.UnfinishedOrderCheckFail: // 漏单
                UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
                // Retry reopens the loading screen and asks the server again. The cancel button
                // and closing the dialog both cancel the order.
                ShowTipWindow("检测到漏单\r\n请点击“重试”重新校验", "重 试", delegate
                {
                    UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, delegate (UIBase ui)
                     {
                         PaymentManager.Instance.CheckPlatformPaymentServerResult();
                     });
                }, "取 消", CancelOrder, CancelOrder);
                break;
            case EPAYMENT_RESULT.ClientPayWaitConfirm: // 儿童模式
                UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
                // Same retry flow as the unfinished-order case, shown while a parent confirms the
                // payment on their own device.
                ShowTipWindow("儿童模式下支付需要家长确认\r\n请在家长手机上确认后点击“重试”重新校验", "重 试", delegate
                {
                    UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, delegate (UIBase ui)
                    {
                        PaymentManager.Instance.CheckPlatformPaymentServerResult();
                    });
                }, "取 消", CancelOrder, CancelOrder);
                break;
            case EPAYMENT_RESULT.ServerRestorePayCheckFail: // 恢复购买失败
                // The order is cancelled and the loading screen closed before the dialog appears.
                // Its OK button closes PaySetting, restores expand scaling if Setting is open and
                // reopens the H5 page; closing the dialog only reopens the page.
                CancelOrderAndExit();

                ShowTipWindow("恢复购买时发生问题请重试", "知道了", delegate
               {
                   UIManager.Instance.CloseUI(EUITYPE.PaySetting);

                   if (UIManager.Instance.IsOpen(EUITYPE.Setting))
                   {
                       UIRoot.Current.SetScaleModeExpand();
                   }
                   OpenInterH5();
               }, "", null, OpenInterH5);
                break;

            case EPAYMENT_RESULT.iOSServerPayCheck:
                // The TipLoading screen opened here is closed by CancelOrder when it is loaded.
                UIIntent uiIntent = new UIIntent(EUITYPE.TipLoading);
                uiIntent.PutExtra("desc", "正在核对订单");
                UIManager.Instance.OpenUI(uiIntent);
                break;
            case EPAYMENT_RESULT.ShowNativeCode:
                UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
                // The order is broadcast so that a listener can show the native pay code.
                BroadcastManager.Broadcast(MsgWxPayCodeReturn, order);
                break;
            case EPAYMENT_RESULT.ServerPayCheckSuccess:
                // The success dialog follows only when the order state confirms the server check.
                // Any other state is ignored.
                if (order.State == EPAYMENTORDER_STATE.PaymentServerCheck_Success)
                {
                    Debug.Log("支付成功,同步用户信息");

                    PaySuccessDeal(order.ProductInfo.Sections);
                }

                break;
            case EPAYMENT_RESULT.NetConErr:

                UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);

                // One callback serves both the OK button and the close action. An order still
                // waiting on the server is queried again, with no loading screen for the pay-code
                // channel and behind LoadingSimple for the others; any other state cancels the
                // order.
                Callback okCallback = delegate
                   {
                       if (order.State == EPAYMENTORDER_STATE.PaymentServerCheck_Wait)
                       {
                           Debug.Log("网络连接不通畅,再次请求服务端订单结果");
                           if (order.Channel == EPAYMENT_CHANNEL.WXCodeInter)
                           {
                               PaymentManager.Instance.CheckPlatformPaymentServerResult();
                           }
                           else
                           {
                               UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, delegate (UIBase ui)
                               {
                                   PaymentManager.Instance.CheckPlatformPaymentServerResult();
                               });
                           }
                       }
                       else
                       {
                           CancelOrder();
                       }
                   };
                ShowTipWindow("网络连接不通畅\r\n请检查网络", "确 定", okCallback, "", null, okCallback);
                break;
            case EPAYMENT_RESULT.Device_diff:
                // Device mismatch and expired auth both cancel the order before handing the code
                // to LoginManager.
                UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
                CancelOrder();
                LoginManager.Instance.DealLoginException(GetUserInfoResultCode.DeviceDiff);
                break;
            case EPAYMENT_RESULT.Pauth_too_long:
                UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
                CancelOrder();
                LoginManager.Instance.DealLoginException(GetUserInfoResultCode.PauthTooLong);
                break;
            case EPAYMENT_RESULT.NotLogin:
                UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
                // Here the payment is cancelled through PaymentManager directly rather than
                // through CancelOrder.
                PaymentManager.Instance.TryCancelPayment();
                // The Apple channel only logs; the other channels show the login prompt.
                if (_curChannel == EPAYMENT_CHANNEL.ApplePay)
                {
                    Debug.Log("【苹果支付】返回code：not_login");
                }
                else
                {
                    ShowLoginDialog();
                }
                break;
            case EPAYMENT_RESULT.PaymentCollision:
                // A duplicate order only produces a toast; no screen is closed and no order is
                // cancelled.
                CmdNetStageWarring.ShowToast("请勿重复发起订单");
                break;
            case EPAYMENT_RESULT.AlreadyBuy:
                UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);

                // This dialog has a single button, no close callback and closeable set to false,
                // so AlreadyBuyDeal is the way out.
                ShowTipWindow("您已经购买过该课程了", "去学习", AlreadyBuyDeal, "", null, null, false);
                break;
            case EPAYMENT_RESULT.ServerPayCheckFail:
                UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
                ShowTipWindow("支付校验失败\r\n请点击“重试”重新校验", "重 试", delegate
                {
                    UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, delegate (UIBase ui)
                    {
                        PaymentManager.Instance.CheckPlatformPaymentServerResult();
                    });
                }, "取 消", CancelOrder, CancelOrder);
                break;
            case EPAYMENT_RESULT.Unknown:
            case EPAYMENT_RESULT.PaymentStateErr:
            case EPAYMENT_RESULT.Unrealized:
            case EPAYMENT_RESULT.ServerOrderErr:
            // These results are resolved by order state. The failure states close loading, show a
            // failure dialog whose OK and close actions cancel the order, and log an analytics
            // event. A waiting state queries the server again. Other states do nothing.
            case EPAYMENT_RESULT.ClientPayFail:
            {
                switch (order.State)
                {
                    case EPAYMENTORDER_STATE.ServerRequest_Fail:
                    case EPAYMENTORDER_STATE.ClientPay_Fail:
                    case EPAYMENTORDER_STATE.WaitPaymentRequest:
                    case EPAYMENTORDER_STATE.PaymentServerCheck_Fail:
                        UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
                        ShowTipWindow("支付失败", "确 定", CancelOrder, "", null, CancelOrder);
                        UmengHandle.Instance.Event(UmengEvent.buy_order_failwindow);
                        break;
                    case EPAYMENTORDER_STATE.PaymentServerCheck_Wait:
                        PaymentManager.Instance.CheckPlatformPaymentServerResult();
                        break;
                }
            }
                break;
            case EPAYMENT_RESULT.ServerOrderInitSuccess:
            // Intermediate results need no UI; the flow continues with a later result.
            case EPAYMENT_RESULT.ClientPaySuccess:
                break;
            default:
                // Unlisted results cancel the order and then close the loading screen.
                CancelOrder();
                UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
                break;
        }
    }

    /// <summary>
    /// Chain: loading screen, then user info refresh (its result code is not checked), then main
    /// menu. Once the menu has loaded, the order is cancelled, PaySetting and loading are closed
    /// and a success broadcast is sent.
    /// </summary>
    private void AlreadyBuyDeal()
    {
        UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, delegate (UIBase ui)
        {
            ProxyPlayer.Instance.GetUserInfoFromServer(delegate (GetUserInfoResultCode c)
            {
                UIManager.Instance.OpenUI(EUITYPE.MainMenu, delegate (UIBase uiMainMenu)
                {
                    CancelOrder();

                    UIManager.Instance.CloseUI(EUITYPE.PaySetting);

                    UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);

                    BroadcastManager.Broadcast(MsgPaymentSuccess, true);
                });
            });
        });
    }

    private void PaySuccessDeal(string[] sections)
    {
        // The success broadcast is sent right away, before the user info refresh finishes.
        BroadcastManager.Broadcast(MsgPaymentSuccess, true);
        // Shared by the OK button and the close action of the success dialog. It opens the main
        // menu with the bought sections as addbuylevels, and once the menu has loaded it resets
        // expanded scaling, closes the coupon list if open and closes PaySetting.
        Callback buySucessCallback = delegate
        {
            UIIntent uiIntent = new UIIntent(EUITYPE.MainMenu);
            uiIntent.PutExtra("addbuylevels", sections);
            uiIntent.LoadDoneCallback = delegate (UIBase ui)
            {
                if (UIRoot.Current.IsScaleModeExpand())
                {
                    UIRoot.Current.ResetIScale();
                }
                if (UIManager.Instance.IsOpen(EUITYPE.CouponListPage))
                {
                    UIManager.Instance.CloseUI(EUITYPE.CouponListPage);
                }
                UIManager.Instance.CloseUI(EUITYPE.PaySetting);
            };
            UIManager.Instance.OpenUI(uiIntent);
        };

        ProxyPlayer.Instance.GetUserInfoFromServer(delegate (GetUserInfoResultCode resultCode)
        {
            UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
            // CancelOrder is used here to finish the completed order, which also clears IsPaying
            // when the cancel succeeds.
            CancelOrder();
            ShowTipWindow("支付成功", "确 定", buySucessCallback, "", null, buySucessCallback);
        });
    }

    /// <summary>
    /// Differs from CancelOrder by closing LoadingSimple instead of TipLoading. On failure, only an
    /// error is logged and no UI is touched.
    /// </summary>
    private void CancelOrderAndExit()
    {
        if (PaymentManager.Instance.TryCancelPayment())
        {
            IsPaying = false;

            UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
        }
        else
        {
            Debug.LogError("取消订单未成功");
        }
    }

    private void CancelOrder()
    {
        // IsPaying stays true and TipLoading stays open when the cancel is refused.
        if (PaymentManager.Instance.TryCancelPayment())
        {
            if (UIManager.Instance.GetLoadedUI(EUITYPE.TipLoading) != null)
            {
                UIManager.Instance.CloseUI(EUITYPE.TipLoading);
            }

            IsPaying = false;
        }
        else
        {
            Debug.LogError("取消订单未成功");
        }
    }

    /// <summary>
    /// Public variant that closes no UI and reports whether the cancel succeeded.
    /// </summary>
    public bool TryCancelOrder()
    {
        bool isSuccess = PaymentManager.Instance.TryCancelPayment();
        if (isSuccess)
        {
            IsPaying = false;
        }
        else
        {
            Debug.LogError("取消订单未成功");
        }

        return isSuccess;
    }

    public void ClosePayLoadingDone()
    {
        UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);

        // Only the OK button cancels the order; no close callback is passed.
        ShowTipWindow("支付失败", "确 定", CancelOrder, "", null);
    }

    private void OnRestoreCallback(ERESTOREORDERSTATE result)
    {
        Debug.Log("Restored resultType = " + result);

        // The loading screen opened for the restore request is closed before any result dialog.
        UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);

        switch (result)
        {
            // 无订单，询问是否购买
            case ERESTOREORDERSTATE.None:
                {
                    // The first button (cancel) and the close action both close the Alert; the
                    // second button (buy) reopens the H5 page. closeable is passed as false.
                    ShowTipWindow("未购买该课程，是否购买？", "取 消", delegate
                    {
                        UIManager.Instance.CloseUI(EUITYPE.Alert);
                    }, "购 买", delegate
                    {
                        OpenInterH5();
                    }, delegate
                    {
                        UIManager.Instance.CloseUI(EUITYPE.Alert);

                    }, false);
                }
                break;
            // 恢复成功
            case ERESTOREORDERSTATE.Success:
                Debug.Log("ApplePay 恢复购买成功 同步用户信息");
                // The success message appears only after the user info refresh returns, whatever
                // its result code.
                ProxyPlayer.Instance.GetUserInfoFromServer(delegate (GetUserInfoResultCode c)
                {
                    ShowTipWindow("恢复购买成功", "确 定", null, "", null);
                });
                break;
            // 恢复发生异常
            case ERESTOREORDERSTATE.Fail:
                // Both the OK button and the close action send the user back to the purchase page.
                ShowTipWindow("恢复购买时发生问题请重试", "知道了", OpenInterH5, "", null, OpenInterH5);
                break;
            default:
                ShowTipWindow("网络未连接请重试", "知道了", null, "", null);
                break;
        }
    }

    /// <summary>
    /// NotPayed            未支付，展示buy界面
    /// Disable             账号无效
    /// ServerMaintenance   服务器维护
    /// Error               网络错误
    /// PauthTooLong        账号过期
    /// BeKicked            被抢登
    /// NotLogin            未登录
    /// DeviceDiff          用户登陆与绑定的设备不匹配
    /// GuestAccount        游客账号
    /// </summary>
    /// <param name="code"></param>
    public bool DealPermissionCheckFail(GetUserInfoResultCode code, EPAYMENTENTERWAY enterWay, string levelid = "")
    {
        XMDebug.Log(code);

        switch (code)
        {
            // 未购买
            case GetUserInfoResultCode.NotPayed:
                UIManager.Instance.OpenUI(EUITYPE.UpgradeDialog, ui =>
                {
                    ((UIUpgradeDialog)ui).ENTERWAY = enterWay;
                });
                return true;
            // 服务器维护
            case GetUserInfoResultCode.ServerMaintenance:
            // 账号过期
            case GetUserInfoResultCode.PauthTooLong:
            // 被抢登
            case GetUserInfoResultCode.BeKicked:
            // device_id与账号绑定的不一致
            case GetUserInfoResultCode.DeviceDiff:
            // 账号无效
            case GetUserInfoResultCode.Disable:
                LoginManager.Instance.DealLoginException(code);
                return false;
            // 网络错误
            case GetUserInfoResultCode.Error:
            default:
                CmdNetStageWarring.ShowNoneNetWorkToast();
                return false;
        }

    }

    /// <summary>
    /// Maps the stored enter way to an analytics label. Enter ways without a case leave eventId
    /// null, and no event is sent.
    /// </summary>
    private void UmengEventHandle()
    {
        string eventId = null;

        switch (PaymentManager.Instance.PaymentEnterWay.EnterBy)
        {
            case EPAYMENTENTERWAY.BuyMainMenu:
                eventId = "首页_购买课程";
                break;
            case EPAYMENTENTERWAY.BuyParents:
                eventId = "家长中心_购买课程";
                break;
            case EPAYMENTENTERWAY.BuyLessonChoose_Upgrade:
                eventId = "升级弹窗_课程页";
                break;
            case EPAYMENTENTERWAY.BuyPictureBookShare:
                eventId = "绘本馆_分享解锁弹窗_升级按钮";
                break;
            case EPAYMENTENTERWAY.BuyPictureBook_Upgrade:
                eventId = "升级弹窗_绘本馆（全部用户类型）";
                break;
            case EPAYMENTENTERWAY.BuyGameRoom_Upgrade:
                eventId = "升级弹窗_益智游戏屋（全部用户类型）";
                break;
            case EPAYMENTENTERWAY.UpgradeAlert_None:
                eventId = "升级弹窗_课程页（未购买）";
                break;
            case EPAYMENTENTERWAY.UpgradeALert_Exp:
                eventId = "升级弹窗_体验课页面";
                break;
            case EPAYMENTENTERWAY.UpgradeALert_ClassA:
                eventId = "升级弹窗_课程页（已购买主题课）";
                break;
            case EPAYMENTENTERWAY.UpgradeALert_ClassB:
                eventId = "升级弹窗_课程页（已购买自然拼读）";
                break;
        }

        if (!string.IsNullOrEmpty(eventId))
        {
            UmengHandle.Instance.Event(UmengEvent.buy_open, eventId);
        }
    }

    /// <summary>
    /// Builds the alert's button list, skipping empty labels. Passing "" as txtCancel gives a
    /// one-button dialog, and the OK button always comes before the cancel button when both are
    /// present. The title is empty, the text is anchored upper-centre, and closeClick is passed to
    /// Alert.Show as the close handler.
    /// </summary>
    private void ShowTipWindow(string content, string txtOk, Callback onBtnOkClick, string txtCancel, Callback onBtnCancelClick, Callback closeClick = null, bool closeable = true)
    {
        List<AlertBtnInfo> list = new List<AlertBtnInfo>();
        if (!string.IsNullOrEmpty(txtOk))
        {
            AlertBtnInfo item = new AlertBtnInfo(txtOk, onBtnOkClick);
            list.Add(item);
        }

        if (!string.IsNullOrEmpty(txtCancel))
        {
            AlertBtnInfo item2 = new AlertBtnInfo(txtCancel, onBtnCancelClick);
            list.Add(item2);
        }

        Alert.Show(content, "", list, closeClick, TextAnchor.UpperCenter, null, closeable);
    }

}
