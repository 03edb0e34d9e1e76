/*
 * Keeps the signed-in user's coupon list in a singleton and refreshes it from the server. Init
 * subscribes to the user-info-update broadcast, and its handler calls RefreshCouponFromServer.
 * That method empties the list and requests the coupons. It replaces the list when the status is 1
 * and shows a toast otherwise. It then runs the caller's callback and raises one of two static
 * events. Readers use CouponList, GetCoupon and HasActiveCoupon between refreshes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityFramework;

public class ProxyCoupon : ProxyBase
{
    private static ProxyCoupon _instance;

    public static ProxyCoupon Instance { get { if (_instance == null) { _instance = new ProxyCoupon(); } return _instance; } }

    public static event System.Action<List<CouponInfo>> RefreshCouponListEvent;
    public static event System.Action<List<CouponInfo>> RefreshHasCouponEvent;

    private List<CouponInfo> _couponList;

    public List<CouponInfo> CouponList { get => _couponList; }

    /// <summary>
    /// 优惠券代理 构造方法
    /// </summary>
    protected ProxyCoupon() : base(EPROXYTYPE.ProxyCoupon) { }

    protected override void Init()
    {
        base.Init();

        _couponList = new List<CouponInfo>();
        BroadcastManager.AddListener(BROADCAST_CMD.USER_INFO_UPDATE, UserInfoUpdateAction);//更新用户信息
    }
    public void InitData()
    {
    }

    public CouponInfo GetCoupon(int index)
    {
        if (_couponList != null && _couponList.Count > index && index >= 0)
        {
            return _couponList[index];
        }
        return null;
    }
    /// <summary>
    /// 刷新优惠券数据
    /// </summary>
    public void RefreshCouponFromServer(string productID = null, System.Action calback = null)
    {
        // The list is emptied before the request, so until the response arrives CouponList reads
        // as empty.
        _couponList.Clear();

        // When navigation data is absent or couponCheck.bSwitch is set, no request is sent: the
        // callback runs and both events fire with the empty list.
        if (ProxyNetData.Instance.navigation == null || ProxyNetData.Instance.navigation.couponCheck.bSwitch)
        {
            calback?.Invoke();
            RefreshCouponListEvent?.Invoke(CouponList);
            RefreshHasCouponEvent?.Invoke(CouponList);
            return;
        }

        ProxyNetData.Instance.RequestGetCouponList((http) =>
        {
            Hashtable hashtable = new Hashtable();
            string body = CmdRequestData.Decode(http.Result);
            Debug.Log($"优惠券列表服务端数据->{body}");
            if (http.State == EHTTPHANDLESTATE.success)
            {
                hashtable = MiniJSON.jsonDecode(body) as Hashtable ?? new Hashtable();
            }
            // A failed request or an undecodable body leaves the table empty, so status parses to
            // 0 and the code falls through to the msg check and then the no-network toast.
            int.TryParse(hashtable["status"]?.ToString(), out int status);
            if (status == 1)
            {
                List<CouponInfo> list = (hashtable["data"] as ArrayList)?.ToArray()
                                                                         .Select(obj => new CouponInfo(obj as Hashtable))
                                                                         .ToList();
                // If "data" is missing or is not an array, list is null and the already-cleared
                // list is kept, leaving it empty.
                _couponList = list ?? _couponList;
            }
            else if (hashtable["msg"] != null)
            {
                Toast.Show(hashtable["msg"] as string);
            }
            else
            {
                CmdNetStageWarring.ShowNoneNetWorkToast();
            }

            calback?.Invoke();
            // Requests without a product id raise RefreshCouponListEvent and requests with one
            // raise RefreshHasCouponEvent, in both cases after the callback has run.
            if (productID == null)
            {
                RefreshCouponListEvent?.Invoke(CouponList);
            }
            else
            {
                RefreshHasCouponEvent?.Invoke(CouponList);
            }
        }, productID);
    }

    /// <summary>
    /// 获取优惠券方法
    /// </summary>
    public void GetCouponFromServer(Callback getCouponCb)
    {
        // One-shot subscription: GetCouponCallback removes itself on the first GetHasCoupon
        // broadcast.
        BroadcastManager.AddListener<string>(BROADCAST_CMD.GetHasCoupon, GetCouponCallback);
    }

    private void GetCouponCallback(string result)
    {
        BroadcastManager.RemoveListener<string>(BROADCAST_CMD.GetHasCoupon, GetCouponCallback);
    }
    private void UserInfoUpdateAction()
    {
        Debug.Log("更新用户信息");
        RefreshCouponFromServer();
    }
    public bool HasActiveCoupon()
    {
        return CouponList.Any(item => item.status == CouponStatusType.Activated);
    }
}
