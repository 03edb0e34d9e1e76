/*
 * Runs in-app purchases as a state machine around a single PaymentOrder held in _currentEvent.
 * RequestPaymentToServer creates the order. RequestServerOrder sends it to the game server through
 * ProxyNetData and registers a reply handler for that channel on BroadcastManager. A good reply
 * leads to RequsetPlatformPayment, which passes OrderInfo to native code through
 * DeviceEventHandle. The native result comes back in PlatformPaymentResult, which starts
 * CheckPlatformPaymentServerResult; the verification reply or a 15-second coroutine timeout ends
 * the flow, and each step reports through the order's ResultHandle. Product-list caching,
 * unfinished-order and restore-purchase checks, and QR pixel generation share the same broadcast
 * channels but keep their own pending callbacks and ids in fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using ZXing;
using ZXing.QrCode;
using UnityFramework;
using CustomEncryption;

/// <summary>
/// 支付管理
/// </summary>
[MonoSingletonPath("[Payment]/PaymentManager")]
public class PaymentManager : MonoBehaviour, ISingleton
{
    private static PaymentManager _instance;
    /// <summary>
    /// Access goes through MonoSingletonProperty; the class-level path attribute and the ISingleton
    /// interface tie this component to that helper rather than to the _instance field.
    /// </summary>
    public static PaymentManager Instance { get { return MonoSingletonProperty<PaymentManager>.Instance; } }

    /// <summary>
    /// The one purchase in flight. While it is non-null, RequestPaymentToServer answers
    /// PaymentCollision, and the reply handlers check it first and report PaymentStateErr when it
    /// is null. Only TryCancelPayment sets it back to null.
    /// </summary>
    private PaymentOrder _currentEvent;//单次支付实例
    /// <summary>
    /// Set to true by IEServerCheckTimeout when verification has waited 15 seconds.
    /// RequestCheckPlatformPaymentServerResultMsg reads it to drop a reply that arrives after the
    /// timeout has already reported NetConErr.
    /// </summary>
    private bool _serverCheckTimeout;//服务器验单超时
    /// <summary>
    /// Handle of the running timeout coroutine, kept so a verification reply can stop it.
    /// IEServerCheckTimeout sets it to null when it finishes on its own.
    /// </summary>
    private Coroutine co_serverCheckTimeout;

    /// <summary>
    /// 支付入口
    /// </summary>
    public PaymentEnterWay PaymentEnterWay;

    /// <summary>
    /// Resets the in-flight order and gives _productList an empty list, so GetProductInfo and
    /// GetProductInfoByID work on an empty cache before any refresh has run.
    /// </summary>
    public void OnSingletonInit()
    {
        _currentEvent = null;
        _productList = new List<PaymentProductInfo>();
    }

    #region 服务器获取商品信息
    /// <summary>
    /// Raised at the end of every RefreshProductListFromServer response, whether it succeeded or
    /// not. It carries the current cache, which is the previous list when the new data was not
    /// accepted.
    /// </summary>
    public static event Action<List<PaymentProductInfo>> ProductListRefreshEvent;
    /// <summary>
    /// 请求产品列表
    /// </summary>
    public void RefreshProductListFromServer(Action<bool> finish = null)
    {
        // The HTTP result goes through CmdRequestData.Decode before it is parsed as JSON. The
        // callback always invokes finish first and then ProductListRefreshEvent, so a finish
        // handler runs before the event listeners see the list.
        ProxyNetData.Instance.GetProductList((http) =>
        {
            string result = CmdRequestData.Decode(http.Result);
            Debug.Log("服务端返回商品信息数据->" + result);

            bool succeed = true;
            // ht starts as an empty table so a failed HTTP state still reaches the status lookup.
            // ht["status"] is then null, status becomes "", the else branch finds no msg, and
            // finish receives false.
            Hashtable ht = new Hashtable();
            if (http.State == EHTTPHANDLESTATE.success)
            {
                ht = MiniJSON.jsonDecode(result) as Hashtable;
            }
            else
            {
                succeed = false;
            }

            // The comparison is made on the string form, so a JSON number 1 and a string "1" are
            // both accepted as success.
            string status = (null != ht["status"]) ? ht["status"].ToString() : "";
            if (status == "1")
            {
                // Only Hashtable entries become products; any other element type in data is
                // skipped by the null check below.
                var arrayList = (ht["data"] as ArrayList).ToArray().DefaultIfEmpty(new PaymentProductInfo[0]);
                var tempList = new List<PaymentProductInfo>();
                foreach (var item in arrayList)
                {
                    Hashtable dic = item as Hashtable;
                    if (dic == null)
                        continue;
                    // Convert.ToInt32, ToSingle and ToBoolean turn a missing key (null) into 0 or
                    // false. title and sections, by contrast, are dereferenced directly, so each
                    // entry must contain them.
                    PaymentProductInfo product = new PaymentProductInfo(Convert.ToInt32(dic["productid"]));
                    product.Title = dic["title"].ToString();
                    ArrayList aSec = dic["sections"] as ArrayList;
                    // Each section element is stored through ToString, so numeric sections become
                    // their text form, for example 3 becomes "3".
                    product.Sections = aSec.ToArray().Select(x => x.ToString()).ToArray();
                    product.Discount = Convert.ToSingle(dic["discount"]);
                    product.Price = Convert.ToSingle(dic["price"]);
                    // The label and description fields use as string, so a missing or non-string
                    // value becomes null instead of throwing.
                    product.PriceLabel = dic["price_label"] as string;
                    product.PriceLabel1 = dic["price_label1"] as string;
                    product.PriceLabel2 = dic["price_label2"] as string;
                    product.PresentPrice = Convert.ToSingle(dic["present_price"]);
                    product.DiscountLabel = dic["discount_label"] as string;
                    product.Desc1 = dic["desc1"] as string;
                    product.Desc2 = dic["desc2"] as string;
                    product.Desc3 = dic["desc3"] as string;
                    // Convert.ToBoolean accepts a JSON bool or a nonzero number as true; for
                    // example, is_buy 1 gives true and 0 gives false.
                    product.HadBuy = Convert.ToBoolean(dic["is_buy"]);
                    product.PermissionBuy = Convert.ToBoolean(dic["permission_buy"]);
                    product.IsUseCoupon = Convert.ToBoolean(dic["is_coupon"]);
                    tempList.Add(product);
                }
                // The cache is swapped only after every entry has been parsed, so readers keep
                // seeing the old list until the new one is complete.
                _productList = tempList;
            }
            else
            {
                // A non-success status that carries msg is shown as a toast, but succeed stays
                // true in that case. Only a missing msg makes finish receive false.
                if (null != ht["msg"])
                {
                    Toast.Show(ht["msg"].ToString());
                }
                else
                {
                    succeed = false;
                }
            }
            finish?.Invoke(succeed);

            ProductListRefreshEvent?.Invoke(_productList);
        });
    }

    /// <summary>
    /// The product cache. It is replaced whole, never edited in place, by both
    /// RefreshProductListFromServer and SetProductInfo.
    /// </summary>
    private List<PaymentProductInfo> _productList;
    /// <summary>
    /// Pending callbacks from RefreshProductInfo, combined into one delegate while a request is
    /// outstanding. SetProductInfo invokes them once and then clears them.
    /// </summary>
    private Callback<PaymentProductInfo[]> _productRefreshCallback;
    /// <summary>
    /// 更换商品列表
    /// </summary>
    public void RefreshProductInfo(Callback<PaymentProductInfo[]> cb = null)
    {
        // Calls are coalesced. While a callback is pending, a new cb is added to the delegate and
        // no second request is sent. If the first caller passed null, nothing is pending, so the
        // next call sends another request.
        if (_productRefreshCallback != null)
        {
            _productRefreshCallback += cb;
            return;
        }
        _productRefreshCallback = cb;

        // The PAuth token is sent when a user is logged in; guests request with null.
        if (ProxyPlayer.Instance.IsLogin)
        {
            ProxyNetData.Instance.GetProductInfo(ProxyPlayer.Instance.UserAccountInfo.PAuth);
        }
        else
        {
            ProxyNetData.Instance.GetProductInfo(null);
        }
    }

    /// <summary>
    /// 设置商品列表
    /// </summary>
    /// <param name="list"></param>
    public void SetProductInfo(List<PaymentProductInfo> list)
    {
        // A null list is stored as an empty one. Any callbacks waiting from RefreshProductInfo are
        // then invoked and cleared, and finally PaymentProductListRefresh is broadcast.
        _productList = list;
        if (_productList == null) _productList = new List<PaymentProductInfo>();
        foreach (PaymentProductInfo pp in _productList)
        {
            Debug.Log("获得商品id = " + pp.Productid);
        }
        if (_productRefreshCallback != null)
        {
            // GetProductInfo is called once here, so every combined callback receives the same
            // array instance.
            _productRefreshCallback(GetProductInfo());
            // Cleared after the invoke so that the next RefreshProductInfo sends a fresh request
            // instead of only queueing.
            _productRefreshCallback = null;
        }

        BroadcastManager.Broadcast((ushort)BroadcastType.PaymentProductListRefresh);
    }

    /// <summary>
    /// 取得商品内容
    /// </summary>
    /// <returns></returns>
    public PaymentProductInfo[] GetProductInfo()
    {
        // ToArray returns a new array each call, so callers cannot reorder the cache; the
        // PaymentProductInfo objects inside are still shared.
        return _productList.ToArray();
    }

    /// <summary>
    /// 取得商品内容
    /// </summary>
    /// <param name="productID"></param>
    /// <returns></returns>
    public PaymentProductInfo GetProductInfoByID(string productID)
    {
        // The match is on text: each Productid is turned into a string and compared with
        // productID, so "012" does not match id 12. The result is the first match, or null when
        // none matches or the cache is empty.
        if (_productList.Any())
        {
            return _productList.Where(item => item.Productid.ToString() == productID).FirstOrDefault();
        }
        return null;
    }
    #endregion

    #region 客户端发起支付请求
    //1.发起请求服务端，服务端反馈支付订单
    public void RequestPaymentToServer(PaymentProductInfo productInfo, CouponInfo couponInfo, EPAYMENT_CHANNEL channel, Callback<EPAYMENT_RESULT, PaymentOrder> handle)
    {
        //没有网络
        if (DeviceManager.Instance.NetworkState == 0)
        {
            // The checks run in this order: network, login, then an existing order. Each early
            // exit calls handle directly with a null order because no order has been created yet.
            handle(EPAYMENT_RESULT.NetConErr, null);
            return;
        }

        //用户未登录
        if (!ProxyPlayer.Instance.IsLogin)
        {
            handle(EPAYMENT_RESULT.NotLogin, null);
            return;
        }

        //存在支付事件
        if (_currentEvent != null)
        {
            handle(EPAYMENT_RESULT.PaymentCollision, null);
            return;
        }

        //创建指定类型的订单
        if (channel == EPAYMENT_CHANNEL.HuaweiInter)
        {
            // HuaweiInter uses the HuaweiPaymentOrder subclass. PlatformPaymentResult and
            // CheckPlatformPaymentServerResult later cast to it to store and read PurchaseToken,
            // AccountFlag and HuaweiProductId.
            _currentEvent = new HuaweiPaymentOrder(channel, handle, productInfo, couponInfo);
        }
        else
        {
            _currentEvent = new PaymentOrder(channel, handle, productInfo, couponInfo);
        }
        if (_currentEvent != null)
        {
            // The entry way comes from PaymentEnterWay.EnterBy and falls back to UnKnow when no
            // PaymentEnterWay has been set.
            RequestServerOrder(_currentEvent, this.PaymentEnterWay != null ? this.PaymentEnterWay.EnterBy : EPAYMENTENTERWAY.UnKnow);
        }
        else
        {
            //未知错误
            handle(EPAYMENT_RESULT.Unknown, null);
        }
    }

    /// <summary>
    /// Maps the outcome of an unfinished-order check onto the current order. None continues into
    /// RequestServerOrder. Fail and Wait move the pending unfinished order id and pay info onto the
    /// order, clear the fields, mark the order PaymentServerCheck_Fail and report. The remaining
    /// states only report a result.
    /// </summary>
    private void DealUnfinishedOrderDoneBeforeBuy(EUNFINISHEDORDERSTATE state)
    {
        if (_currentEvent == null)
        {
            return;
        }

        switch (state)
        { 
            case EUNFINISHEDORDERSTATE.None:
                RequestServerOrder(_currentEvent, this.PaymentEnterWay != null ? this.PaymentEnterWay.EnterBy : EPAYMENTENTERWAY.UnKnow);
                break;
            case EUNFINISHEDORDERSTATE.Fail:
                // The pending id and pay info are copied before the fields are cleared, so they
                // are used once, on this order only.
                _currentEvent.PlatformPaymentId = _unfinishedOrderId;
                _currentEvent.PlatformPayInfo = _unfinishedOrderPayinfo;
                _unfinishedOrderId = null;
                _unfinishedOrderPayinfo = null;
                _currentEvent.State = EPAYMENTORDER_STATE.PaymentServerCheck_Fail;
                _currentEvent.ResultHandle(EPAYMENT_RESULT.UnfinishedOrderCheckFail);
                break;
            case EUNFINISHEDORDERSTATE.NetError:
                _currentEvent.ResultHandle(EPAYMENT_RESULT.NetConErr);
                break;
            case EUNFINISHEDORDERSTATE.Success:
                _currentEvent.ResultHandle(EPAYMENT_RESULT.UnfinishedOrderCheckSuccess);
                break;
            case EUNFINISHEDORDERSTATE.Wait:
                _currentEvent.PlatformPaymentId = _unfinishedOrderId;
                _currentEvent.PlatformPayInfo = _unfinishedOrderPayinfo;
                _unfinishedOrderId = null;
                _unfinishedOrderPayinfo = null;
                _currentEvent.State = EPAYMENTORDER_STATE.PaymentServerCheck_Fail;
                _currentEvent.ResultHandle(EPAYMENT_RESULT.ClientPayWaitConfirm);
                break;
            case EUNFINISHEDORDERSTATE.RestoreFail:
                _currentEvent.ResultHandle(EPAYMENT_RESULT.ServerRestorePayCheckFail);
                break;
        }
    }

    /// <summary>
    /// 尝试取消玩家的付款事件
    /// </summary>
    /// <returns></returns>
    public bool TryCancelPayment()
    {
        // Cancelling is refused while server verification is waiting, except for WXCodeInter,
        // whose verification is a repeating poll. Otherwise it returns true, including when no
        // order exists.
        if (_currentEvent != null)
        {
            //IOS微信支付会被服务器异步通知打断(微信支付过程中被取消的不取消）
            if ((_currentEvent.State == EPAYMENTORDER_STATE.PaymentServerCheck_Wait)
                && (_currentEvent.Channel != EPAYMENT_CHANNEL.WXCodeInter)
                )
            {
                return false;
            }
        }
        // Stops the delayed re-check scheduled by Invoke_CheckPlatformPaymentServerResult. Without
        // this, a poll for the cancelled order could still run after the order is dropped.
        CancelInvoke("CheckPlatformPaymentServerResult");
        _currentEvent = null;
        return true;
    }

    //向游戏服务器发起请求,获取订单信息
    private void RequestServerOrder(PaymentOrder order, EPAYMENTENTERWAY enterway = EPAYMENTENTERWAY.UnKnow)
    {
        try
        {
            // Only an order still in Init is sent, so the same order is never requested from the
            // server twice.
            if (order.State != EPAYMENTORDER_STATE.Init)
            {
                order.ResultHandle(EPAYMENT_RESULT.PaymentStateErr);
                return;
            }
            Debug.Log("向服务端发起订单请求" + order);
            // The state leaves Init before the request is sent, so a second call with the same
            // order fails the Init check above.
            order.State = EPAYMENTORDER_STATE.ServerRequest_Wait;
            // Unrealized is the fallback; a channel with no branch below ends in
            // ServerRequest_Fail.
            EPAYMENT_RESULT rs = EPAYMENT_RESULT.Unrealized;
            if (order.Channel == EPAYMENT_CHANNEL.AliPayInter)
            {
                // Each branch registers its reply handler before sending the request. The handler
                // removes itself once it sees a reply for its own channel.
                BroadcastManager.AddListener((ushort)BroadcastType.Cmd_Proxy_PaymentInitRep_InterFace4_AliPay, RequestInterface4ServerMsg);
                string method = "interface4";
                rs = ProxyNetData.Instance.InitPaymentRequset(method, order.ProductId, ProxyPlayer.Instance.UserAccountInfo.PAuth, enterway, order.coupon?.Id);
            }
            else if (order.Channel == EPAYMENT_CHANNEL.WXInter)
            {
                BroadcastManager.AddListener((ushort)BroadcastType.Cmd_Proxy_PaymentInitRep_Interface2_WeChat, RequestInterface2ServerMsg);
                string method = "interface2";
                rs = ProxyNetData.Instance.InitPaymentRequset(method, order.ProductId, ProxyPlayer.Instance.UserAccountInfo.PAuth, enterway, order.coupon?.Id);
            }
            else if (order.Channel == EPAYMENT_CHANNEL.WXCodeInter)
            {
                // WXCodeInter always sends BuyMainMenu as the entry way, ignoring the enterway
                // argument.
                BroadcastManager.AddListener((ushort)BroadcastType.Cmd_Proxy_PaymentInitRep_Interface3_NativeWeChat, RequestInterface3ServerMsg);
                string method = "interface3";
                //下面是点击主界面充值入口
                rs = ProxyNetData.Instance.InitPaymentRequset(method, order.ProductId, ProxyPlayer.Instance.UserAccountInfo.PAuth, EPAYMENTENTERWAY.BuyMainMenu, order.coupon?.Id);
            }
            else if (order.Channel == EPAYMENT_CHANNEL.ApplePay)
            {
                BroadcastManager.AddListener((ushort)BroadcastType.Cmd_Proxy_PaymentInitRep_Interface5_ApplePay, RequestApplePayServerMsg);
                // ApplePay uses its own request call, which takes the device UUID and has no
                // interface method name.
                rs = ProxyNetData.Instance.InitPaymentAppleRequset(order.ProductId, ProxyPlayer.Instance.UserAccountInfo.PAuth, DeviceEventHandle.Instance.GetDeviceUUID(), enterway, order.coupon?.Id);
            }
            else if (order.Channel == EPAYMENT_CHANNEL.HuaweiInter)
            {
                BroadcastManager.AddListener((ushort)BroadcastType.Cmd_Proxy_PaymentInitRep_InterFace11_Huawei, RequestHuaweiInterServerMsg);
                string method = "interface11";
                rs = ProxyNetData.Instance.InitPaymentRequset(method, order.ProductId, ProxyPlayer.Instance.UserAccountInfo.PAuth, enterway, order.coupon?.Id);
            }
            else if (order.Channel == EPAYMENT_CHANNEL.HuanInter)
            {
                BroadcastManager.AddListener((ushort)BroadcastType.Cmd_Proxy_PaymentInitRep_Interface13_HuanTV, RequestHuanInterServerMsg);
                string method = "interface13";
                rs = ProxyNetData.Instance.InitPaymentRequset(method, order.ProductId, ProxyPlayer.Instance.UserAccountInfo.PAuth, enterway, order.coupon?.Id);
            }
            else
            {
                rs = EPAYMENT_RESULT.Unrealized;
            }

            // A ServerOrderInitSuccess from sending only means the request went out, so the order
            // stays in ServerRequest_Wait until the reply handler runs. The caller is told the send
            // result either way.
            if (rs == EPAYMENT_RESULT.ServerOrderInitSuccess)
            {
                order.State = EPAYMENTORDER_STATE.ServerRequest_Wait;
            }
            else if (rs == EPAYMENT_RESULT.Unrealized)
            {
                order.State = EPAYMENTORDER_STATE.ServerRequest_Fail;
            }
            order.ResultHandle(rs);
        }
        catch
        {
            // Any exception thrown while building or sending the request marks the order
            // ServerRequest_Fail and reports Unknown.
            order.State = EPAYMENTORDER_STATE.ServerRequest_Fail;
            order.ResultHandle(EPAYMENT_RESULT.Unknown);
        }
    }

    //请求游戏服务器返回信息处理
    private void RequestInterface4ServerMsg(string msg)
    {
        // Shares its shape with the other reply handlers: a null order reports PaymentStateErr; a
        // channel mismatch reports ServerOrderErr without removing the listener. PaymentException
        // carries its own result, and any other exception, such as a missing data table, becomes
        // ServerOrderErr. Every outcome goes through OnRequsetServerOrderResult.
        try
        {
            if (_currentEvent == null)
                throw new PaymentException(EPAYMENT_RESULT.PaymentStateErr);
            if (_currentEvent.Channel == EPAYMENT_CHANNEL.AliPayInter)
            {
                BroadcastManager.RemoveListener((ushort)BroadcastType.Cmd_Proxy_PaymentInitRep_InterFace4_AliPay, RequestInterface4ServerMsg);

                if (string.IsNullOrEmpty(msg))
                    throw new PaymentException(EPAYMENT_RESULT.ServerOrderErr);
                // The raw reply is kept in ServerInfo before parsing, so it stays on the order
                // even when the checks below fail.
                _currentEvent.ServerInfo = msg;
                Hashtable table = MiniJSON.jsonDecode(msg) as Hashtable;
                if (table == null || table.Count == 0)
                    throw new PaymentException(EPAYMENT_RESULT.ServerOrderErr);
                int status = Convert.ToInt32(table["status"]);
                if (status.Equals(1))   //状态为成功
                {
                    Hashtable dataTable = (table["data"] as Hashtable);
                    // A data table with no code key, or with code "ok", counts as success. A code
                    // such as "fail" is thrown with that text and the result ServerOrderErr.
                    if (!dataTable.Contains("code") || dataTable["code"] as string == "ok")
                    {
                        // For this channel payinfo is already a string and is passed to native
                        // code unchanged.
                        string payinfo = dataTable["payinfo"] as string;
                        _currentEvent.OrderInfo = payinfo;
                        _currentEvent.PlatformPaymentId = dataTable["orderid"] as string;
                        OnRequsetServerOrderResult(true, EPAYMENT_RESULT.ServerOrderInitSuccess);
                    }
                    else
                    {
                        throw new PaymentException(dataTable["code"] as string, EPAYMENT_RESULT.ServerOrderErr);
                    }
                }
                else
                {
                    // A status other than 1, for example 0, is reported as ServerOrderErr with "0"
                    // as its text.
                    throw new PaymentException(status.ToString(), EPAYMENT_RESULT.ServerOrderErr);
                }
            }
            else
            {
                throw new PaymentException(EPAYMENT_RESULT.ServerOrderErr);
            }
        }
        catch (PaymentException ex)
        {
            OnRequsetServerOrderResult(false, ex.Result);
        }
        catch (Exception e)
        {
            Debug.Log("RequestInterface4ServerMsg Exception = " + e.Message);
            OnRequsetServerOrderResult(false, EPAYMENT_RESULT.ServerOrderErr);
        }
    }

    //请求游戏服务器返回信息处理
    private void RequestInterface2ServerMsg(string msg)
    {
        try
        {
            Debug.Log("RequestInterface2ServerMsg = " + msg);
            if (_currentEvent == null)
                throw new PaymentException(EPAYMENT_RESULT.PaymentStateErr);
            if (_currentEvent.Channel == EPAYMENT_CHANNEL.WXInter)
            {
                BroadcastManager.RemoveListener((ushort)BroadcastType.Cmd_Proxy_PaymentInitRep_Interface2_WeChat, RequestInterface2ServerMsg);

                if (string.IsNullOrEmpty(msg))
                    throw new PaymentException(EPAYMENT_RESULT.ServerOrderErr);
                _currentEvent.ServerInfo = msg;
                Hashtable table = MiniJSON.jsonDecode(msg) as Hashtable;
                if (table == null || table.Count == 0)
                    throw new PaymentException(EPAYMENT_RESULT.ServerOrderErr);
                int status = Convert.ToInt32(table["status"]);
                if (status.Equals(1))   //状态为成功
                {
                    Hashtable dataTable = (table["data"] as Hashtable);
                    if (!dataTable.Contains("code") || dataTable["code"] as string == "ok")
                    {
                        // Here payinfo is a JSON object, so it is serialized back to text with
                        // toJson before native code receives it.
                        string payinfo = (dataTable["payinfo"] as Hashtable).toJson();
                        _currentEvent.OrderInfo = payinfo;
                        _currentEvent.PlatformPaymentId = dataTable["orderid"] as string;
                        OnRequsetServerOrderResult(true, EPAYMENT_RESULT.ServerOrderInitSuccess);
                    }
                    else
                    {
                        throw new PaymentException(dataTable["code"] as string, EPAYMENT_RESULT.ServerOrderErr);
                    }
                }
                else
                {
                    throw new PaymentException(status.ToString(), EPAYMENT_RESULT.ServerOrderErr);
                }
            }
            else
            {
                throw new PaymentException(EPAYMENT_RESULT.ServerOrderErr);
            }
        }
        catch (PaymentException ex)
        {
            OnRequsetServerOrderResult(false, ex.Result);
        }
        catch (Exception e)
        {
            Debug.Log("RequestInterface2ServerMsg Exception = " + e.Message);
            OnRequsetServerOrderResult(false, EPAYMENT_RESULT.ServerOrderErr);
        }
    }

    //请求游戏服务器返回信息处理
    private void RequestInterface3ServerMsg(string msg)
    {
        try
        {
            if (_currentEvent == null)
                throw new PaymentException(EPAYMENT_RESULT.PaymentStateErr);
            if (_currentEvent.Channel == EPAYMENT_CHANNEL.WXCodeInter)
            {
                BroadcastManager.RemoveListener((ushort)BroadcastType.Cmd_Proxy_PaymentInitRep_Interface3_NativeWeChat, RequestInterface3ServerMsg);

                Debug.Log("Request Msg = " + msg);
                if (string.IsNullOrEmpty(msg))
                    throw new PaymentException(EPAYMENT_RESULT.ServerOrderErr);
                _currentEvent.ServerInfo = msg;
                Hashtable table = MiniJSON.jsonDecode(msg) as Hashtable;
                if (table == null || table.Count == 0)
                    throw new PaymentException(EPAYMENT_RESULT.ServerOrderErr);
                int status = Convert.ToInt32(table["status"]);
                // table is replaced by the data section before the status check. The fields read
                // below (code_url, sign, price, orderid) all come from data.
                table = table["data"] as Hashtable;
                if (status.Equals(1))   //状态为成功
                {
                    if (!table.Contains("code") || table["code"] as string == "ok")
                    {
                        string codeUrl = table["code_url"] as string;
                        string sign = table["sign"] as string;
                        // price is read with ToString, so a missing price throws and ends up in
                        // the general catch as ServerOrderErr.
                        string price = (table["price"]).ToString();
                        string orderid = table["orderid"] as string;
                        // OrderInfo, Price and PlatformPaymentId are set before
                        // MD5Translation.EncodeWXCodeInterUrl checks code_url against sign. A
                        // failed check therefore still leaves them on the order, and the failure
                        // is thrown with the status text "1".
                        _currentEvent.OrderInfo = codeUrl;
                        _currentEvent.Price = price;
                        _currentEvent.PlatformPaymentId = orderid;
                        //签名信息确认
                        if (MD5Translation.EncodeWXCodeInterUrl(codeUrl, sign))
                        {
                            Debug.Log("签名验证成功");
                        }
                        else
                        {
                            Debug.Log("签名验证失败");
                            //签名验证错误，检查签名组建方式
                            throw new PaymentException(status.ToString(), EPAYMENT_RESULT.ServerOrderErr);
                        }
                        OnRequsetServerOrderResult(true, EPAYMENT_RESULT.ServerOrderInitSuccess);
                    }
                    else
                    {
                        throw new PaymentException(table["code"] as string, EPAYMENT_RESULT.ServerOrderErr);
                    }
                }
                else
                {
                    throw new PaymentException(status.ToString(), EPAYMENT_RESULT.ServerOrderErr);
                }
            }
            else
            {
                throw new PaymentException(EPAYMENT_RESULT.ServerOrderErr);
            }
        }
        catch (PaymentException ex)
        {
            OnRequsetServerOrderResult(false, ex.Result);
        }
        catch (Exception e)
        {
            Debug.Log("RequestInterface3ServerMsg Exception = " + e.Message);
            OnRequsetServerOrderResult(false, EPAYMENT_RESULT.ServerOrderErr);
        }
    }

    //请求游戏服务器返回信息处理
    private void RequestHuaweiInterServerMsg(string msg)
    {
        try
        {
            if (_currentEvent == null)
                throw new PaymentException(EPAYMENT_RESULT.PaymentStateErr);
            if (_currentEvent.Channel == EPAYMENT_CHANNEL.HuaweiInter)
            {
                BroadcastManager.RemoveListener((ushort)BroadcastType.Cmd_Proxy_PaymentInitRep_InterFace11_Huawei, RequestHuaweiInterServerMsg);

                // Unlike the interface2, 3 and 4 handlers, this reply is passed through
                // CmdRequestData.Decode first. Success is then decided by data.code being
                // "success", not by status.
                msg = CmdRequestData.Decode(msg);
                Debug.Log("Request Msg = " + msg);
                if (string.IsNullOrEmpty(msg))
                    throw new PaymentException(EPAYMENT_RESULT.ServerOrderErr);
                _currentEvent.ServerInfo = msg;
                Hashtable table = MiniJSON.jsonDecode(msg) as Hashtable;
                if (table == null || table.Count == 0)
                    throw new PaymentException(EPAYMENT_RESULT.ServerOrderErr);
                table = table["data"] as Hashtable;
                string code = table["code"] as string;
                // A missing code makes code.Equals throw, and the bare catch turns that into
                // ServerOrderErr.
                if (code.Equals("success"))   //状态为成功
                {
                    // The whole orderinfo object under data.result is serialized for native code,
                    // and the order id is read from inside it.
                    Hashtable orderinfo = (table["result"] as Hashtable)["orderinfo"] as Hashtable;
                    string payinfo = orderinfo.toJson();
                    _currentEvent.OrderInfo = payinfo;
                    _currentEvent.PlatformPaymentId = orderinfo["orderid"] as string;
                    OnRequsetServerOrderResult(true, EPAYMENT_RESULT.ServerOrderInitSuccess);
                }
                else
                {
                    throw new PaymentException(code, EPAYMENT_RESULT.ServerOrderErr);
                }
            }
            else
            {
                throw new PaymentException(EPAYMENT_RESULT.ServerOrderErr);
            }
        }
        catch (PaymentException ex)
        {
            OnRequsetServerOrderResult(false, ex.Result);
        }
        catch
        {
            OnRequsetServerOrderResult(false, EPAYMENT_RESULT.ServerOrderErr);
        }
    }

    /// <summary>
    /// Handles the HuanInter reply the same way as the HuaweiInter handler, except that payinfo and
    /// orderid are read directly from data.result.
    /// </summary>
    private void RequestHuanInterServerMsg(string msg)
    {
        try
        {
            if (_currentEvent == null)
                throw new PaymentException(EPAYMENT_RESULT.PaymentStateErr);
            if (_currentEvent.Channel == EPAYMENT_CHANNEL.HuanInter)
            {
                BroadcastManager.RemoveListener((ushort)BroadcastType.Cmd_Proxy_PaymentInitRep_Interface13_HuanTV, RequestHuanInterServerMsg);

                msg = CmdRequestData.Decode(msg);
                Debug.Log("Request Msg = " + msg);
                if (string.IsNullOrEmpty(msg))
                    throw new PaymentException(EPAYMENT_RESULT.ServerOrderErr);
                _currentEvent.ServerInfo = msg;
                Hashtable table = MiniJSON.jsonDecode(msg) as Hashtable;
                if (table == null || table.Count == 0)
                    throw new PaymentException(EPAYMENT_RESULT.ServerOrderErr);
                table = table["data"] as Hashtable;
                string code = table["code"] as string;
                if (code.Equals("success"))   //状态为成功
                {
                    Hashtable result = table["result"] as Hashtable;
                    string payinfo = (result["payinfo"] as Hashtable).toJson();
                    _currentEvent.OrderInfo = payinfo;
                    _currentEvent.PlatformPaymentId = result["orderid"] as string;
                    OnRequsetServerOrderResult(true, EPAYMENT_RESULT.ServerOrderInitSuccess);
                }
                else
                {
                    throw new PaymentException(code, EPAYMENT_RESULT.ServerOrderErr);
                }
            }
            else
            {
                throw new PaymentException(EPAYMENT_RESULT.ServerOrderErr);
            }
        }
        catch (PaymentException ex)
        {
            OnRequsetServerOrderResult(false, ex.Result);
        }
        catch
        {
            OnRequsetServerOrderResult(false, EPAYMENT_RESULT.ServerOrderErr);
        }
    }

    //请求游戏服务器返回信息处理
    private void RequestApplePayServerMsg(string msg)
    {
        // Handles the ApplePay reply: status must be 1 and data.code absent or "ok". The
        // data.orderinfo object becomes OrderInfo.
        try
        {
            if (_currentEvent == null)
                throw new PaymentException(EPAYMENT_RESULT.PaymentStateErr);
            if (_currentEvent.Channel == EPAYMENT_CHANNEL.ApplePay)
            {
                BroadcastManager.RemoveListener((ushort)BroadcastType.Cmd_Proxy_PaymentInitRep_Interface5_ApplePay, RequestApplePayServerMsg);
                Debug.Log("Request Msg = " + msg);
                if (string.IsNullOrEmpty(msg))
                    throw new PaymentException(EPAYMENT_RESULT.ServerOrderErr);
                _currentEvent.ServerInfo = msg;
                Hashtable table = MiniJSON.jsonDecode(msg) as Hashtable;
                if (table == null || table.Count == 0)
                    throw new PaymentException(EPAYMENT_RESULT.ServerOrderErr);
                Hashtable dataTable = (table["data"] as Hashtable);
                int status = Convert.ToInt32(table["status"]);
                if (status.Equals(1))   //状态为成功
                {
                    if (!dataTable.Contains("code") || dataTable["code"] as string == "ok")
                    {
                        Hashtable orderTable = dataTable["orderinfo"] as Hashtable;
                        // The user id is added to orderinfo before serialization, so native code
                        // receives it with the order. Hashtable.Add throws if the server already
                        // sent uid, which ends as ServerOrderErr.
                        orderTable.Add("uid", ProxyPlayer.Instance.UserAccountInfo.Id);
                        string orderJson = orderTable.toJson();
                        _currentEvent.OrderInfo = orderJson;
                        // PlatformPaymentId is overwritten only when orderid is non-empty;
                        // otherwise the order keeps the value it already had.
                        if (!string.IsNullOrEmpty((string)orderTable["orderid"]))
                            _currentEvent.PlatformPaymentId = orderTable["orderid"] as string;
                        OnRequsetServerOrderResult(true, EPAYMENT_RESULT.ServerOrderInitSuccess);
                    }
                    else
                    {
                        throw new PaymentException(((object)(dataTable["code"] as string)).ToString(), EPAYMENT_RESULT.ServerOrderErr);
                    }
                }
                else
                {
                    throw new PaymentException(status.ToString(), EPAYMENT_RESULT.ServerOrderErr);
                }
            }
            else
            {
                throw new PaymentException(EPAYMENT_RESULT.ServerOrderErr);
            }
        }
        catch (PaymentException ex)
        {
            OnRequsetServerOrderResult(false, ex.Result);
        }
        catch (Exception e)
        {
            Debug.Log("RequestApplePayServerMsg Exception = " + e.Message);
            OnRequsetServerOrderResult(false, EPAYMENT_RESULT.ServerOrderErr);
        }
    }

    //从服务端请求订单结果处理
    private void OnRequsetServerOrderResult(bool successed, EPAYMENT_RESULT resultType)
    {
        // A reply that arrives with no order in flight only clears through TryCancelPayment.
        if (_currentEvent == null)
        {
            TryCancelPayment();
            return;
        }

        if (successed)
            _currentEvent.State = EPAYMENTORDER_STATE.ServerRequest_Success;
        else
            _currentEvent.State = EPAYMENTORDER_STATE.ServerRequest_Fail;

        Debug.Log(((successed ? "订单初始化成功" : "订单初始化失败") + " = " + resultType));
        // Success moves straight on to the platform payment without another ResultHandle call; the
        // caller already received ServerOrderInitSuccess when the request was sent. A failure
        // reports resultType.
        if (_currentEvent.State == EPAYMENTORDER_STATE.ServerRequest_Success)
            RequsetPlatformPayment();
        else
            _currentEvent.ResultHandle(resultType);
    }

    //3.已经获得平台的订单信息，准备向阿里，微信，苹果发起支付请求
    public void RequsetPlatformPayment()
    {
        // For every channel except WXCodeInter, the order enters WaitPaymentRequest,
        // PlatformPaymentResult is registered on the shared Listen_OnPhonePayResp_Ali_Inter
        // broadcast, and OrderInfo is handed to a native function.
        if (_currentEvent == null)
            return;

        if (_currentEvent.Channel == EPAYMENT_CHANNEL.AliPayInter)
        {
            _currentEvent.State = EPAYMENTORDER_STATE.WaitPaymentRequest;
            // AliPayInter switches the screen to portrait. PlatformPaymentResult sets
            // LandscapeLeft again once a pay message arrives.
            Screen.orientation = ScreenOrientation.Portrait;
            BroadcastManager.AddListener((ushort)BroadcastType.Listen_OnPhonePayResp_Ali_Inter, PlatformPaymentResult);
            DeviceEventHandle.Instance.CallFunction("AskForInterface4Pay", _currentEvent.OrderInfo);
        }
        else if (_currentEvent.Channel == EPAYMENT_CHANNEL.WXInter)
        {
            _currentEvent.State = EPAYMENTORDER_STATE.WaitPaymentRequest;
            BroadcastManager.AddListener((ushort)BroadcastType.Listen_OnPhonePayResp_Ali_Inter, PlatformPaymentResult);
            DeviceEventHandle.Instance.CallFunction("AskForInterface2Pay", _currentEvent.OrderInfo);
        }
        else if (_currentEvent.Channel == EPAYMENT_CHANNEL.WXCodeInter)
        {
            // WXCodeInter makes no native call. It reports ShowNativeCode so the caller can
            // display OrderInfo, the code URL, and then polls the server every 3 seconds.
            _currentEvent.ResultHandle(EPAYMENT_RESULT.ShowNativeCode);
            _currentEvent.State = EPAYMENTORDER_STATE.WaitPaymentRequest;
            Invoke_CheckPlatformPaymentServerResult();
        }
        else if (_currentEvent.Channel == EPAYMENT_CHANNEL.ApplePay)
        {
            Debug.Log("向苹果发起支付请求，传参：" + _currentEvent.OrderInfo);
            _currentEvent.State = EPAYMENTORDER_STATE.WaitPaymentRequest;
            BroadcastManager.AddListener((ushort)BroadcastType.Listen_OnPhonePayResp_Ali_Inter, PlatformPaymentResult);
            DeviceEventHandle.Instance.CallFunction("ApplePay", _currentEvent.OrderInfo);
        }
        else if (_currentEvent.Channel == EPAYMENT_CHANNEL.HuaweiInter)
        {
            Debug.Log("向华为发起Inter请求，传参：" + _currentEvent.OrderInfo);
            _currentEvent.State = EPAYMENTORDER_STATE.WaitPaymentRequest;
            BroadcastManager.AddListener((ushort)BroadcastType.Listen_OnPhonePayResp_Ali_Inter, PlatformPaymentResult);
            DeviceEventHandle.Instance.CallFunction("AskForHuaweiInter", _currentEvent.OrderInfo);
        }
        else if (_currentEvent.Channel == EPAYMENT_CHANNEL.HuanInter)
        {
            Debug.Log("向欢tv发起Inter请求，传参：" + _currentEvent.OrderInfo);
            _currentEvent.State = EPAYMENTORDER_STATE.WaitPaymentRequest;
            BroadcastManager.AddListener((ushort)BroadcastType.Listen_OnPhonePayResp_Ali_Inter, PlatformPaymentResult);
            DeviceEventHandle.Instance.CallFunction("AskForHuanTVInter", _currentEvent.OrderInfo);
        }
    }

    //监听各个支付平台返回客户端操作结果信息
    private void PlatformPaymentResult(string result)
    {
        // The native message is URL-unescaped before JSON parsing.
        result = Uri.UnescapeDataString(result);
        Debug.Log("PlatformPaymentResult = " + result);
        var table = MiniJSON.jsonDecode(result) as Hashtable;
        // The same broadcast also carries the unfinished-order and restore messages. A message
        // whose msg_type has no "pay" returns before the listener is removed, so this handler
        // keeps waiting for the real payment result.
        if (!(table["msg_type"] as string).Contains("pay")) return;//提供多入口
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        BroadcastManager.RemoveListener((ushort)BroadcastType.Listen_OnPhonePayResp_Ali_Inter, PlatformPaymentResult);
        if (_currentEvent == null)
        {
            Debug.Log("未创建订单实例");
            return;
        }
        if (table == null || table.Count == 0)
        {
            Debug.Log("未创建订单实例");
            _currentEvent.State = EPAYMENTORDER_STATE.ClientPay_Fail;
            _currentEvent.ResultHandle(EPAYMENT_RESULT.ClientPayFail);
            return;
        }
        // The native result is read by channel name. "interface4" and "inter1" treat resultStatus
        // "9000" or "8000" as paid; every other value is a client failure.
        if (table["channel"].Equals("interface4") || table["channel"].Equals("inter1"))
        {
            string resultStatus = table["resultStatus"] as string;
            Debug.Log("resultStatus:" + resultStatus);
            if (resultStatus.Equals("9000") || resultStatus.Equals("8000"))    //支付完成
            {
                _currentEvent.State = EPAYMENTORDER_STATE.PaymentServerCheck_Wait;
                _currentEvent.ResultHandle(EPAYMENT_RESULT.ClientPaySuccess);
                // After a client success the order waits in PaymentServerCheck_Wait,
                // ClientPaySuccess is reported, and server verification starts at once.
                CheckPlatformPaymentServerResult();
            }
            else//支付失败（0），或未知
            {
                _currentEvent.State = EPAYMENTORDER_STATE.ClientPay_Fail;
                _currentEvent.ResultHandle(EPAYMENT_RESULT.ClientPayFail);
            }
        }
        else if (table["channel"].Equals("interface2") || table["channel"].Equals("inter2"))
        {
            string resultStatus = table["resultStatus"] as string;
            // For "interface2" and "inter2", only resultStatus "0" counts as paid.
            if (resultStatus.Equals("0"))//支付完成
            {
                _currentEvent.State = EPAYMENTORDER_STATE.PaymentServerCheck_Wait;
                _currentEvent.ResultHandle(EPAYMENT_RESULT.ClientPaySuccess);
                CheckPlatformPaymentServerResult();
            }
            else//支付失败，或未知
            {
                _currentEvent.State = EPAYMENTORDER_STATE.ClientPay_Fail;
                _currentEvent.ResultHandle(EPAYMENT_RESULT.ClientPayFail);
            }
        }
        else if (table["channel"].Equals("applepay"))
        {
            string resultStatus = table["resultStatus"] as string;
            if (resultStatus.Equals("1"))//支付完成
            {
                // For "applepay" status "1", the key from resultInfo is Base64-encoded into
                // PlatformPayInfo. CheckPlatformPaymentServerResult requires that value to be
                // non-empty before it verifies.
                string key = (table["resultInfo"] as Hashtable)["key"] as string;
                _currentEvent.PlatformPayInfo = GetBase64String(key);
                _currentEvent.State = EPAYMENTORDER_STATE.PaymentServerCheck_Wait;
                _currentEvent.ResultHandle(EPAYMENT_RESULT.ClientPaySuccess);
                CheckPlatformPaymentServerResult();
            }
            else if (resultStatus.Equals("3"))//支付完成，但进入待确认
            {
                // Status "3" stores the key and reports ClientPayWaitConfirm but starts no server
                // check. The order stays in PaymentServerCheck_Wait, so TryCancelPayment refuses
                // to drop it.
                string key = (table["resultInfo"] as Hashtable)["key"] as string;
                _currentEvent.PlatformPayInfo = GetBase64String(key);
                _currentEvent.State = EPAYMENTORDER_STATE.PaymentServerCheck_Wait;
                _currentEvent.ResultHandle(EPAYMENT_RESULT.ClientPayWaitConfirm);
            }
            else//支付失败（0），或未知
            {
                _currentEvent.State = EPAYMENTORDER_STATE.ClientPay_Fail;
                _currentEvent.ResultHandle(EPAYMENT_RESULT.ClientPayFail);
            }
        }
        else if (table["channel"].Equals("inter3"))
        {
            string resultStatus = table["resultStatus"] as string;
            HuaweiPaymentOrder order = _currentEvent as HuaweiPaymentOrder;
            // "inter3" needs the order to be a HuaweiPaymentOrder and resultStatus "0".
            // ClientPaySuccess is reported before resultInfo is examined, so a later ClientPayFail
            // from this branch can follow it.
            if (resultStatus.Equals("0") && order != null)
            {
                order.State = EPAYMENTORDER_STATE.PaymentServerCheck_Wait;
                order.ResultHandle(EPAYMENT_RESULT.ClientPaySuccess);
                if (table.ContainsKey("resultInfo"))
                {
                    // resultInfo arrives as an escaped JSON string; its backslashes are removed
                    // before it is parsed.
                    Hashtable resultInfo = MiniJSON.jsonDecode((table["resultInfo"] as string).Replace("\\", "")) as Hashtable;
                    if (resultInfo != null)
                    {
                        string purchaseToken = resultInfo["purchaseToken"] as string;
                        string accountFlag = resultInfo["accountFlag"] as string;
                        string productId = resultInfo["productId"] as string;
                        order.PurchaseToken = purchaseToken;
                        order.AccountFlag = accountFlag;
                        order.HuaweiProductId = productId;
                        CheckPlatformPaymentServerResult();
                    }
                    else
                    {
                        _currentEvent.State = EPAYMENTORDER_STATE.ClientPay_Fail;
                        _currentEvent.ResultHandle(EPAYMENT_RESULT.ClientPayFail);
                    }
                }
                else
                {
                    _currentEvent.State = EPAYMENTORDER_STATE.ClientPay_Fail;
                    _currentEvent.ResultHandle(EPAYMENT_RESULT.ClientPayFail);
                }
            }
            //支付失败，或未知
            else
            {
                _currentEvent.State = EPAYMENTORDER_STATE.ClientPay_Fail;
                _currentEvent.ResultHandle(EPAYMENT_RESULT.ClientPayFail);
            }
        }
        else
        {
            // An unrecognised channel name counts as a client payment failure.
            _currentEvent.State = EPAYMENTORDER_STATE.ClientPay_Fail;
            _currentEvent.ResultHandle(EPAYMENT_RESULT.ClientPayFail);
        }
    }

    //4.客户端支付完成
    public void Invoke_CheckPlatformPaymentServerResult()
    {
        // Schedules CheckPlatformPaymentServerResult by name after 3 seconds. TryCancelPayment
        // cancels it through CancelInvoke, which uses the same name, so renaming the method breaks
        // both calls.
        Invoke("CheckPlatformPaymentServerResult", 3);
    }
    /// <summary>
    /// Returns true only when a verification reply listener has been registered. Every false return
    /// has already reported a result on the order, except when there is no order.
    /// </summary>
    public bool CheckPlatformPaymentServerResult()
    {
        if (_currentEvent == null)
        {
            return false;
        }
        _currentEvent.State = EPAYMENTORDER_STATE.PaymentServerCheck_Wait;
        if (DeviceManager.Instance.NetworkState == 0)
        {
            _currentEvent.ResultHandle(EPAYMENT_RESULT.NetConErr);
            return false;
        }

        // The 15-second timeout starts here, before the channel checks, so it is also running on
        // the false returns below.
        _serverCheckTimeout = false;
        co_serverCheckTimeout = StartCoroutine(IEServerCheckTimeout());
        if (_currentEvent.Channel == EPAYMENT_CHANNEL.ApplePay)
        {
            Debug.Log("ApplePay 异步验证支付订单 = " + _currentEvent.PlatformPayInfo);
            if (string.IsNullOrEmpty(_currentEvent.PlatformPayInfo))
            {
                _currentEvent.ResultHandle(EPAYMENT_RESULT.ServerPayCheckFail);
                return false;
            }
            BroadcastManager.AddListener((ushort)BroadcastType.Cmd_Proxy_CheckPaymentAppleOrderPayed, RequestCheckPlatformPaymentServerResultMsg);
            // ApplePay verification sends PAuth, the device UUID from native GetDeviceUuid,
            // PlatformPaymentId, the Base64 pay info and ProductId.
            ProxyNetData.Instance.CheckPaymentAppleOrderPayed(ProxyPlayer.Instance.UserAccountInfo.PAuth, DeviceEventHandle.Instance.CallFunction<string>("GetDeviceUuid"), _currentEvent.PlatformPaymentId, _currentEvent.PlatformPayInfo, _currentEvent.ProductId);//ApplePay继续传ProductId检测
        }
        else if (_currentEvent.Channel == EPAYMENT_CHANNEL.HuaweiInter)
        {
            // HuaweiInter needs a HuaweiPaymentOrder with a non-empty PurchaseToken, which
            // PlatformPaymentResult stores from the inter3 result. Without it, ServerPayCheckFail
            // is reported.
            HuaweiPaymentOrder order = _currentEvent as HuaweiPaymentOrder;
            if (order == null)
            {
                _currentEvent.ResultHandle(EPAYMENT_RESULT.ServerPayCheckFail);
                return false;
            }
            Debug.Log("华为 异步验证支付订单 = " + order.PurchaseToken);
            if (!string.IsNullOrEmpty(order.PurchaseToken))
            {
                BroadcastManager.AddListener((ushort)BroadcastType.Cmd_Proxy_CheckPaymentAppleOrderPayed, RequestCheckPlatformPaymentServerResultMsg);
            }
            else
            {
                _currentEvent.ResultHandle(EPAYMENT_RESULT.ServerPayCheckFail);
                return false;
            }
        }
        else
        {
            Debug.Log("异步验证支付订单 = " + _currentEvent.PlatformPaymentId);
            if (!string.IsNullOrEmpty(_currentEvent.PlatformPaymentId))
            {
                BroadcastManager.AddListener((ushort)BroadcastType.Cmd_Proxy_CheckPaymentAppleOrderPayed, RequestCheckPlatformPaymentServerResultMsg);
                // The other channels verify by PlatformPaymentId alone. All channels receive their
                // reply on the same Cmd_Proxy_CheckPaymentAppleOrderPayed broadcast.
                ProxyNetData.Instance.CheckPaymentOrderPayed(_currentEvent.PlatformPaymentId, ProxyPlayer.Instance.UserAccountInfo.PAuth);
            }
            else
            {
                _currentEvent.ResultHandle(EPAYMENT_RESULT.ServerPayCheckFail);
                return false;
            }
        }
        return true;
    }

    //收请求支付订单结果消息，并处理
    private void RequestCheckPlatformPaymentServerResultMsg(string msg)
    {
        // Any reply stops the pending timeout. When the coroutine handle still exists, the flag is
        // also reset, so the check below passes.
        if (co_serverCheckTimeout != null)
        {
            StopCoroutine(co_serverCheckTimeout);
            _serverCheckTimeout = false;
        }

        // Trace: the timeout fires, sets the flag to true and nulls the handle. A late reply then
        // skips the stop, finds the flag true, resets it and returns without touching the order.
        if (_serverCheckTimeout)
        {
            _serverCheckTimeout = false;
            return;
        }

        try
        {
            if (_currentEvent == null)
            {
                throw new PaymentException(EPAYMENT_RESULT.PaymentStateErr);
            }

            BroadcastManager.RemoveListener((ushort)BroadcastType.Cmd_Proxy_CheckPaymentAppleOrderPayed, RequestCheckPlatformPaymentServerResultMsg);

            Debug.Log("Request Msg = " + msg);
            // An empty reply while the TipLoading UI is open triggers a new check after 3 seconds
            // instead of a failure.
            if (string.IsNullOrEmpty(msg))
            {
                if (UIManager.Instance.IsOpen(EUITYPE.TipLoading))
                {
                    Invoke_CheckPlatformPaymentServerResult();
                    return;
                }
                throw new PaymentException(EPAYMENT_RESULT.ServerPayCheckFail);
            }
            Hashtable table = MiniJSON.jsonDecode(msg) as Hashtable;
            if ((table == null || table.Count == 0))
            {
                throw new PaymentException(EPAYMENT_RESULT.ServerPayCheckFail);
            }
            int status = Convert.ToInt32(table["status"]);
            table = table["data"] as Hashtable;
            string code = table["code"] as string;
            // A paid order is either status 1 with code "succuss", or code "already_buy" with any
            // status. Status 1 with "transaction_id_already_exists" is reported as
            // ServerRestorePayCheckFail.
            if ((status.Equals(1) && code == "succuss") || code == "already_buy")
            {
                OnRequsetServerPaymentResult(true, EPAYMENT_RESULT.ServerPayCheckSuccess);
            }
            else if (status.Equals(1) && code.Equals("transaction_id_already_exists"))
            {
                OnRequsetServerPaymentResult(false, EPAYMENT_RESULT.ServerRestorePayCheckFail);
            }
            else
            {
                // Any other code fails the order, except for WXCodeInter, whose scan may not have
                // happened yet; that channel re-checks after 3 seconds.
                if (_currentEvent.Channel != EPAYMENT_CHANNEL.WXCodeInter)
                {
                    throw new PaymentException(code, EPAYMENT_RESULT.ServerPayCheckFail);

                }
                else
                {
                    //微信扫码未知状态等待下次验单
                    Invoke_CheckPlatformPaymentServerResult();
                }
            }
        }
        catch (PaymentException ex)
        {
            OnRequsetServerPaymentResult(false, ex.Result);
        }
        catch (Exception e)
        {
            Debug.Log("RequestCheckPlatformPaymentServerResultMsg error = " + e.Message);
            OnRequsetServerOrderResult(false, EPAYMENT_RESULT.ServerPayCheckFail);
        }
    }

    //回调客户端验单处理
    private void OnRequsetServerPaymentResult(bool successful, EPAYMENT_RESULT result)
    {
        // Final step of a purchase. It sets the order's end state and reports, but leaves
        // _currentEvent in place; clearing it is done by TryCancelPayment.
        if (_currentEvent == null)
        {
            TryCancelPayment();
            return;
        }

        Debug.Log((successful ? "服务器验证支付成功" : "服务器验证支付失败") + " = " + result);
        if (successful)
        {
            _currentEvent.State = EPAYMENTORDER_STATE.PaymentServerCheck_Success;
            _currentEvent.ResultHandle(EPAYMENT_RESULT.ServerPayCheckSuccess);
        }
        else
        {
            _currentEvent.State = EPAYMENTORDER_STATE.PaymentServerCheck_Fail;
            _currentEvent.ResultHandle(result);
        }
    }
    #endregion

    private string GetBase64String(string str)
    {

        // Converts text to bytes with Encoding.Default and then to Base64. For example, "ab"
        // becomes bytes 0x61 0x62 and then "YWI=". A null key throws.
        byte[] bKey = Encoding.Default.GetBytes(str);


        return Convert.ToBase64String(bKey, 0, bKey.Length);
    }

    /// <summary>
    /// 生成二维码
    /// </summary>
    /// <param name="formatStr"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <returns></returns>
    public static Color32[] GeneQRCode(string formatStr, int width, int height)
    {
        // Builds QR code pixels with ZXing. The text is encoded as UTF-8 so non-ASCII content
        // survives, and Margin 0 leaves no blank border.
        var qrCodeEncodingOptions = new QrCodeEncodingOptions();
        qrCodeEncodingOptions.CharacterSet = "UTF-8";
        qrCodeEncodingOptions.Width = width;
        qrCodeEncodingOptions.Height = height;
        qrCodeEncodingOptions.Margin = 0;////自带边框宽度
        BarcodeWriter barcodeWriter = new BarcodeWriter();
        barcodeWriter.Format = BarcodeFormat.QR_CODE;
        barcodeWriter.Options = qrCodeEncodingOptions;
        // Write returns the pixel colors of the rendered code, sized by the Width and Height
        // options; they can be loaded into a texture.
        return barcodeWriter.Write(formatStr);
    }

    /// <summary>
    /// 获取当前订单类型
    /// </summary>
    /// <returns></returns>
    public string OrderChannel()
    {
        // Returns the channel's enum name, or null when no order is in flight.
        if (_currentEvent == null)
        {
            return null;
        }
        return _currentEvent.Channel.ToString();
    }

    /// <summary>
    /// Unity passes true when the app pauses, so !focus means it is resuming. The WXInter check
    /// then runs 0.2 seconds later through Invoke by name.
    /// </summary>
    private void OnApplicationPause(bool focus)
    {
        if (!focus)
        {
            Invoke("WeChatPauseHandle", 0.2f);
        }
    }

    //微信支付监听（原生获取不到微信回调事件）
    void WeChatPauseHandle()
    {
        // When returning to the app, a WXInter order still in WaitPaymentRequest stops waiting for
        // the native result and goes to server verification. This path is taken because native
        // code receives no WeChat callback, as the comment above notes.
        if (_currentEvent != null &&
            _currentEvent.Channel == EPAYMENT_CHANNEL.WXInter &&
            _currentEvent.State == EPAYMENTORDER_STATE.WaitPaymentRequest)
        {
            Debug.Log("微信回应用时自动验单");
            BroadcastManager.RemoveListener((ushort)BroadcastType.Listen_OnPhonePayResp_Ali_Inter, PlatformPaymentResult);
            _currentEvent.State = EPAYMENTORDER_STATE.PaymentServerCheck_Wait;
            // On false, ClientPayFail is reported after whatever CheckPlatformPaymentServerResult
            // already reported, such as NetConErr or ServerPayCheckFail.
            if (CheckPlatformPaymentServerResult())
            {
                Debug.Log("用户订单已生成 等待服务端异步验证");
            }
            else
            {
                _currentEvent.ResultHandle(EPAYMENT_RESULT.ClientPayFail);
            }
        }
    }

    //支付宝微信盲支付监听
    void IosPauseHandle()
    {
        // Does the same for WXInter and AliPayInter orders still waiting for the native payment
        // result: it drops the native listener and moves to server verification.
        if (_currentEvent != null)
        {
            if (_currentEvent.Channel == EPAYMENT_CHANNEL.WXInter ||
                _currentEvent.Channel == EPAYMENT_CHANNEL.AliPayInter)
            {
                if (_currentEvent.State == EPAYMENTORDER_STATE.WaitPaymentRequest)
                {
                    BroadcastManager.RemoveListener((ushort)BroadcastType.Listen_OnPhonePayResp_Ali_Inter, PlatformPaymentResult);
                    _currentEvent.State = EPAYMENTORDER_STATE.PaymentServerCheck_Wait;
                    if (CheckPlatformPaymentServerResult())
                    {
                        Debug.Log("用户订单已生成 等待服务端异步验证");
                    }
                    else
                    {
                        _currentEvent.ResultHandle(EPAYMENT_RESULT.ClientPayFail);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Callback for the HuaweiInter unfinished-order flow. It is invoked once through
    /// OnHuaweiUnfinishedOrderDealDone and then cleared.
    /// </summary>
    private Callback<EUNFINISHEDORDERSTATE> _onHuaweiUnfinishedOrderDealDone;
    private string _unfinishedPurchaseToken;
    private string _unfinishedAccountFlag;
    private string _unfinishedProductId;
    /// <summary>
    /// Stores onDone, replacing any earlier pending callback, and logs the check.
    /// </summary>
    public void DealHuaweiUnfinishedOrder(Callback<EUNFINISHEDORDERSTATE> onDone)
    {
        _onHuaweiUnfinishedOrderDealDone = onDone;

        Debug.Log("检查华为是否有漏单");

    }

    /// <summary>
    /// Only "HuaweiUnfinishOrder" messages are handled; others leave the listener in place.
    /// resultStatus "1" registers the server reply handler and stores the purchase token, account
    /// flag and product id. Every other status reports None.
    /// </summary>
    private void HuaweiUnfinishedOrder(string result)
    {
        var table = MiniJSON.jsonDecode(result) as Hashtable;
        if (!(table["msg_type"] as string).Equals("HuaweiUnfinishOrder")) return;
        BroadcastManager.RemoveListener((ushort)BroadcastType.Listen_OnPhonePayResp_Ali_Inter, HuaweiUnfinishedOrder);
        Debug.Log("华为处理漏单：" + result);
        string resultStatus = table["resultStatus"] as string;
        if (resultStatus.Equals("-1"))//无漏单
        {
            OnHuaweiUnfinishedOrderDealDone(EUNFINISHEDORDERSTATE.None);
        }
        else if (resultStatus.Equals("1"))
        {
            BroadcastManager.AddListener((ushort)BroadcastType.Cmd_Proxy_CheckPaymentAppleOrderPayed, RequestCheckHuaweiUnfinishedOrderServerResultMsg);
            string purchaseToken = table["purchaseToken"] as string;
            string accountFlag = table["accountFlag"] as string;
            string productId = table["productId"] as string;
            _unfinishedPurchaseToken = purchaseToken;
            _unfinishedAccountFlag = accountFlag;
            _unfinishedProductId = productId;
        }
        else
        {
            OnHuaweiUnfinishedOrderDealDone(EUNFINISHEDORDERSTATE.None);
        }
    }

    /// <summary>
    /// An empty or unparseable reply is NetError. "succuss" refreshes the user info and reports
    /// Success only inside that callback. "transaction_id_already_exists" reports RestoreFail, and
    /// any other code reports Fail.
    /// </summary>
    private void RequestCheckHuaweiUnfinishedOrderServerResultMsg(string msg)
    {
        BroadcastManager.RemoveListener((ushort)BroadcastType.Cmd_Proxy_CheckPaymentAppleOrderPayed, RequestCheckHuaweiUnfinishedOrderServerResultMsg);

        Debug.Log("服务端华为漏单检查结果 = " + msg);
        if (string.IsNullOrEmpty(msg))
        {
            OnHuaweiUnfinishedOrderDealDone(EUNFINISHEDORDERSTATE.NetError);
            return;
        }
        Hashtable table = MiniJSON.jsonDecode(msg) as Hashtable;
        if ((table == null || table.Count == 0))
        {
            OnHuaweiUnfinishedOrderDealDone(EUNFINISHEDORDERSTATE.NetError);
            return;
        }
        table = table["data"] as Hashtable;
        string code = table["code"] as string;
        if (!string.IsNullOrEmpty(code) && code.Equals("succuss"))
        {
            ProxyPlayer.Instance.GetUserInfoFromServer((status) =>
            {
                _unfinishedPurchaseToken = null;
                _unfinishedAccountFlag = null;
                _unfinishedProductId = null;
                OnHuaweiUnfinishedOrderDealDone(EUNFINISHEDORDERSTATE.Success);
            });
            return;
        }
        else if (!string.IsNullOrEmpty(code) && code.Equals("transaction_id_already_exists"))
        {
            _unfinishedPurchaseToken = null;
            _unfinishedAccountFlag = null;
            _unfinishedProductId = null;
            OnHuaweiUnfinishedOrderDealDone(EUNFINISHEDORDERSTATE.RestoreFail);
            return;
        }
        OnHuaweiUnfinishedOrderDealDone(EUNFINISHEDORDERSTATE.Fail);
        _unfinishedPurchaseToken = null;
        _unfinishedAccountFlag = null;
        _unfinishedProductId = null;
    }

    /// <summary>
    /// Fires the stored callback at most once; later calls do nothing until a new callback is
    /// stored.
    /// </summary>
    private void OnHuaweiUnfinishedOrderDealDone(EUNFINISHEDORDERSTATE state)
    {
        if (_onHuaweiUnfinishedOrderDealDone != null)
            _onHuaweiUnfinishedOrderDealDone(state);
        _onHuaweiUnfinishedOrderDealDone = null;
    }

    private Callback<EUNFINISHEDORDERSTATE> _onUnfinishedOrderDealDone;
    private string _unfinishedOrderId;
    private string _unfinishedOrderPayinfo;
    /// <summary>
    /// 处理漏单
    /// </summary>
    public void DealUnfinishedOrder(Callback<EUNFINISHEDORDERSTATE> onDone)
    {
        // Registers PlatformUnfinishedOrder on the shared broadcast and then asks native code to
        // run AutoCheckLeakOrder. onDone replaces any callback still pending.
        _onUnfinishedOrderDealDone = onDone;

        Debug.Log("检查是否有漏单");
        BroadcastManager.AddListener((ushort)BroadcastType.Listen_OnPhonePayResp_Ali_Inter, PlatformUnfinishedOrder);
        DeviceEventHandle.Instance.CallFunction("AutoCheckLeakOrder");
    }

    /// <summary>
    /// Only "iosUnfinishOrder" messages are handled. resultStatus "-1" reports None. Any other
    /// status first reads resultInfo.orderid and the Base64 key, so resultInfo must be present.
    /// </summary>
    private void PlatformUnfinishedOrder(string result)
    {
        var table = MiniJSON.jsonDecode(result) as Hashtable;
        if (!(table["msg_type"] as string).Equals("iosUnfinishOrder")) return;
        BroadcastManager.RemoveListener((ushort)BroadcastType.Listen_OnPhonePayResp_Ali_Inter, PlatformUnfinishedOrder);
        Debug.Log("处理漏单：" + result);
        string resultStatus = table["resultStatus"] as string;
        if (resultStatus.Equals("-1"))//无漏单
        {
            OnUnfinishedOrderDealDone(EUNFINISHEDORDERSTATE.None);
        }
        else
        {
            Hashtable resultInfo = table["resultInfo"] as Hashtable;
            _unfinishedOrderId = resultInfo["orderid"] as string;
            string key = resultInfo["key"] as string;
            _unfinishedOrderPayinfo = GetBase64String(key);
            // Status "3" keeps the id and pay info, so DealUnfinishedOrderDoneBeforeBuy can later
            // move them onto the current order. Status "1" verifies with the server. Any other
            // status clears both fields and reports None.
            if (resultStatus.Equals("3"))//结果不明确
            {
                OnUnfinishedOrderDealDone(EUNFINISHEDORDERSTATE.Wait);
            }
            else if (resultStatus.Equals("1"))//确认已到账
            {
                BroadcastManager.AddListener((ushort)BroadcastType.Cmd_Proxy_CheckPaymentAppleOrderPayed, RequestCheckUnfinishedOrderServerResultMsg);
                // Passes the fixed value "2" where CheckPlatformPaymentServerResult passes the
                // order's ProductId.
                ProxyNetData.Instance.CheckPaymentAppleOrderPayed(ProxyPlayer.Instance.UserAccountInfo.PAuth, DeviceEventHandle.Instance.GetDeviceUUID(), _unfinishedOrderId, _unfinishedOrderPayinfo, "2");
            }
            else
            {
                _unfinishedOrderId = null;
                _unfinishedOrderPayinfo = null;
                OnUnfinishedOrderDealDone(EUNFINISHEDORDERSTATE.None);
            }
        }
    }

    /// <summary>
    /// Success removes the order id on the native side with RemoveApplePayOrderId and clears the
    /// fields. A logged-in user waits for GetUserInfoFromServer before Success is reported; a guest
    /// triggers GetGuestInfo and gets Success at once.
    /// </summary>
    private void RequestCheckUnfinishedOrderServerResultMsg(string msg)
    {
        BroadcastManager.RemoveListener((ushort)BroadcastType.Cmd_Proxy_CheckPaymentAppleOrderPayed, RequestCheckUnfinishedOrderServerResultMsg);

        Debug.Log("服务端漏单检查结果 = " + msg);
        if (string.IsNullOrEmpty(msg))
        {
            OnUnfinishedOrderDealDone(EUNFINISHEDORDERSTATE.NetError);
            return;
        }
        Hashtable table = MiniJSON.jsonDecode(msg) as Hashtable;
        if ((table == null || table.Count == 0))
        {
            OnUnfinishedOrderDealDone(EUNFINISHEDORDERSTATE.NetError);
            return;
        }
        table = table["data"] as Hashtable;
        string code = table["code"] as string;
        if (!string.IsNullOrEmpty(code) && code.Equals("succuss"))
        {
            if (ProxyPlayer.Instance.IsLogin)
            {
                ProxyPlayer.Instance.GetUserInfoFromServer((status) =>
                {
                    DeviceEventHandle.Instance.CallFunction("RemoveApplePayOrderId", _unfinishedOrderId);
                    _unfinishedOrderId = null;
                    _unfinishedOrderPayinfo = null;
                    OnUnfinishedOrderDealDone(EUNFINISHEDORDERSTATE.Success);
                });
            }
            else
            {
                ProxyNetData.Instance.GetGuestInfo();
                DeviceEventHandle.Instance.CallFunction("RemoveApplePayOrderId", _unfinishedOrderId);
                _unfinishedOrderId = null;
                _unfinishedOrderPayinfo = null;
                OnUnfinishedOrderDealDone(EUNFINISHEDORDERSTATE.Success);
            }
            return;
        }
        else if (!string.IsNullOrEmpty(code) && code.Equals("transaction_id_already_exists"))
        {
            // An already-existing transaction also removes the native order id, then reports
            // RestoreFail.
            DeviceEventHandle.Instance.CallFunction("RemoveApplePayOrderId", _unfinishedOrderId);
            _unfinishedOrderId = null;
            _unfinishedOrderPayinfo = null;
            OnUnfinishedOrderDealDone(EUNFINISHEDORDERSTATE.RestoreFail);
            return;
        }
        // On Fail the callback runs before the fields are cleared, so a handler such as
        // DealUnfinishedOrderDoneBeforeBuy can still read _unfinishedOrderId and
        // _unfinishedOrderPayinfo.
        OnUnfinishedOrderDealDone(EUNFINISHEDORDERSTATE.Fail);
        _unfinishedOrderId = null;
        _unfinishedOrderPayinfo = null;
    }

    /// <summary>
    /// Invokes the unfinished-order callback once and clears it.
    /// </summary>
    private void OnUnfinishedOrderDealDone(EUNFINISHEDORDERSTATE state)
    {
        if (_onUnfinishedOrderDealDone != null)
            _onUnfinishedOrderDealDone(state);
        _onUnfinishedOrderDealDone = null;
    }

    /// <summary>
    /// State for the restore-purchase flow: its callback and the order id and pay info sent to the
    /// server for checking.
    /// </summary>
    private Callback<ERESTOREORDERSTATE> _onRestoredOrderDealDone;
    private string _restoreOrderId;
    private string _restoreOrderPayinfo;
    /// <summary>
    /// 玩家点击恢复购买
    /// </summary>
    /// <param name="onDone"></param>
    public void DealRestoredOrder(Callback<ERESTOREORDERSTATE> onDone)
    {
        // Registers PlatformRestoreAppleOrder on the shared broadcast, then asks native code to
        // run RestoreAppleOrder. onDone replaces any callback still pending.
        _onRestoredOrderDealDone = onDone;

        Debug.Log("恢复购买");
        BroadcastManager.AddListener((ushort)BroadcastType.Listen_OnPhonePayResp_Ali_Inter, PlatformRestoreAppleOrder);
        DeviceEventHandle.Instance.CallFunction("RestoreAppleOrder");
    }

    /// <summary>
    /// Only "iosRestoreOrder" messages are handled. Statuses "4", "5" and "1" all read resultInfo
    /// and send it to the server for checking. "0" reports None, and any other status reports Fail.
    /// </summary>
    private void PlatformRestoreAppleOrder(string result)
    {
        var table = MiniJSON.jsonDecode(result) as Hashtable;
        if (!(table["msg_type"] as string).Equals("iosRestoreOrder")) return;
        BroadcastManager.RemoveListener((ushort)BroadcastType.Listen_OnPhonePayResp_Ali_Inter, PlatformRestoreAppleOrder);
        Debug.Log("恢复购买订单：" + result);
        string resultStatus = table["resultStatus"] as string;
        if (resultStatus.Equals("4") //当前沙盒账号没有漏单
            || resultStatus.Equals("5") //无法恢复，没有漏付
            || resultStatus.Equals("1")) //确认已到账
        {
            Hashtable resultInfo = table["resultInfo"] as Hashtable;
            _restoreOrderId = resultInfo["orderid"] as string;
            string key = resultInfo["key"] as string;
            _restoreOrderPayinfo = GetBase64String(key);
            BroadcastManager.AddListener((ushort)BroadcastType.Cmd_Proxy_CheckPaymentAppleOrderPayed, RequestRestoredOrderServerResultMsg);
            // The device UUID comes from native GetDeviceUuid, and the fixed "2" fills the product
            // id position.
            ProxyNetData.Instance.CheckPaymentAppleOrderPayed(ProxyPlayer.Instance.UserAccountInfo.PAuth, DeviceEventHandle.Instance.CallFunction<string>("GetDeviceUuid"), _restoreOrderId, _restoreOrderPayinfo, "2");
        }
        else if (resultStatus.Equals("0")) //沙盒支付失败
        {
            OnRestoredOrderDealDone(ERESTOREORDERSTATE.None);
        }
        else//沙盒支付订单，验证失败
        {
            OnRestoredOrderDealDone(ERESTOREORDERSTATE.Fail);
        }
    }

    /// <summary>
    /// The native order id is removed and both fields cleared before the reply is examined, so
    /// every outcome, NetError included, drops the stored restore order.
    /// </summary>
    private void RequestRestoredOrderServerResultMsg(string msg)
    {
        BroadcastManager.RemoveListener((ushort)BroadcastType.Cmd_Proxy_CheckPaymentAppleOrderPayed, RequestRestoredOrderServerResultMsg);

        Debug.Log("服务端恢复购买检查结果 = " + msg);
        DeviceEventHandle.Instance.CallFunction("RemoveApplePayOrderId", _restoreOrderId);
        _restoreOrderId = null;
        _restoreOrderPayinfo = null;
        if (string.IsNullOrEmpty(msg))
        {
            OnRestoredOrderDealDone(ERESTOREORDERSTATE.NetError);
            return;
        }
        Hashtable table = MiniJSON.jsonDecode(msg) as Hashtable;
        if ((table == null || table.Count == 0))
        {
            OnRestoredOrderDealDone(ERESTOREORDERSTATE.NetError);
            return;
        }
        table = table["data"] as Hashtable;
        string code = table["code"] as string;
        // Only code "succuss" is Success; any other code, including an empty one, reports Fail.
        if (!string.IsNullOrEmpty(code) && code.Equals("succuss"))
        {
            OnRestoredOrderDealDone(ERESTOREORDERSTATE.Success);
            return;
        }
        OnRestoredOrderDealDone(ERESTOREORDERSTATE.Fail);
    }

    /// <summary>
    /// Invokes the restore callback once and clears it.
    /// </summary>
    private void OnRestoredOrderDealDone(ERESTOREORDERSTATE state)
    {
        if (_onRestoredOrderDealDone != null)
            _onRestoredOrderDealDone(state);
        _onRestoredOrderDealDone = null;
    }

    /// <summary>
    /// After 15 seconds without a verification reply, sets the flag, removes the reply listener and
    /// reports NetConErr on the current order. The handle is nulled so a later reply does not try
    /// to stop a finished coroutine.
    /// </summary>
    IEnumerator IEServerCheckTimeout()
    {
        yield return new WaitForSeconds(15f);
        _serverCheckTimeout = true;
        BroadcastManager.RemoveListener((ushort)BroadcastType.Cmd_Proxy_CheckPaymentAppleOrderPayed, RequestCheckPlatformPaymentServerResultMsg);
        if (_currentEvent != null)
        {
            _currentEvent.ResultHandle(EPAYMENT_RESULT.NetConErr);
        }
        co_serverCheckTimeout = null;

    }
}
