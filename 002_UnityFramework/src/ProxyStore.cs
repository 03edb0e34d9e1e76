/*
 * Wraps the store's network requests in a lazily created singleton. Each request method sends the
 * player's PAuth through ProxyNetData, and the matching On... handler takes the returned
 * HttpHandle, checks it for an error state or a login code, then updates StoreData or the player's
 * GameInfo and broadcasts a notification. The one-shot store callback waits in a field between
 * GetStoreInfo and OnGetStoreInfo, while the timeout-aware callback is handed to ProxyNetData and
 * read back from the handle's CustomParameter. A successful exchange requests the store info again
 * to refresh it.
 */
using System.Collections;
using UnityEngine;
using UnityFramework;

public class ProxyStore : ProxyBase
{
    /// <summary>
    /// A new instance replaces this on each successful store response; it stays null until the
    /// first one.
    /// </summary>
    public StoreData StoreData;
    /// <summary>
    /// Set by GetStoreInfo and cleared after it runs once on success, so a second call before the
    /// response overwrites the first callback.
    /// </summary>
    private Callback _onGetStoreInfo;
 
    protected ProxyStore() : base(EPROXYTYPE.ProxyStore)
    {
        
    }

    private static ProxyStore _instance;
    /// <summary>
    /// Creates the instance on first access; the protected constructor keeps other classes from
    /// making their own.
    /// </summary>
    public static ProxyStore Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ProxyStore();
            }
            return _instance;
        }
    }

    #region 商店数据获取

    /// <summary>
    /// Passes null to ProxyNetData, so the response carries no CustomParameter and only the stored
    /// field callback can fire.
    /// </summary>
    public void GetStoreInfo(Callback onGetStoreInfo = null)
    {
        _onGetStoreInfo = onGetStoreInfo;
        ProxyNetData.Instance.GetStoreInfo(ProxyPlayer.Instance.UserAccountInfo.PAuth, null);
    }

    /// <summary>
    /// Leaves _onGetStoreInfo untouched; the callback gets false on an error state and true after a
    /// successful parse.
    /// </summary>
    public void GetStoreInfo(Callback<bool> onGetStoreInfoOverTime)
    {
       ProxyNetData.Instance.GetStoreInfo(ProxyPlayer.Instance.UserAccountInfo.PAuth,onGetStoreInfoOverTime);
    }

    public void OnGetStoreInfo(HttpHandle handle)
    {
        // On error only the CustomParameter callback is told false; _onGetStoreInfo stays stored
        // and is not invoked.
        if (handle.State == EHTTPHANDLESTATE.Error) //网络超时
        {
            if(handle.CustomParameter != null)
            ((Callback<bool>) handle.CustomParameter)?.Invoke(false);
        
            UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
            return;
        }
        
        Hashtable table = null;
        HttpHandleParser.TryGetResult(handle.Result, out table);
        // When CheckServerCode returns false for a login code, no callback runs and nothing is
        // broadcast.
        if (CheckServerCode(table))
        {
            StoreData = new StoreData();
            StoreData.ParseFromJson(table);
            if (_onGetStoreInfo != null)
            {
                _onGetStoreInfo.Invoke();
                // Cleared so later refreshes, such as the one after an exchange, do not call it
                // again.
                _onGetStoreInfo = null;
            }
            if(handle.CustomParameter != null)
            ((Callback<bool>) handle.CustomParameter)?.Invoke(true);
            BroadcastManager.Broadcast(NotifyTypes.PlayerEvent,NotificationNames.GetStoreInfoBack );
        }
    }




    #endregion



    #region 皮肤兑换

    public void ExchangeHeadWear(int dressId)
    {
        ProxyNetData.Instance.ExchangeHeadWear(ProxyPlayer.Instance.UserAccountInfo.PAuth,dressId.ToString());
    }

    public void OnExchangeResult(HttpHandle handle)
    {
        if (handle.State == EHTTPHANDLESTATE.Error) //网络超时
        {
            Debug.Log("兑换头像装扮超时！");
            UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
            return;
        }
        Hashtable table = null;
        HttpHandleParser.TryGetResult(handle.Result, out table);
        if (CheckServerCode(table))
        {
            // The response's coin is the price, subtracted locally: a CoinTotal of 500 and coin
            // 120 leaves 380.
            int headWear = int.Parse(table["head_dress"].ToString());
            string uid = table["uid"].ToString();
            int coin = int.Parse(table["coin"].ToString());
            UserAccountInfo userAccountInfo = ProxyPlayer.Instance.UserAccountInfo;
            userAccountInfo.GameInfo.CoinTotal -= coin;
            // The dress is inserted at the front only if it is not already owned, so repeated
            // exchanges add no duplicates.
            if (userAccountInfo.GameInfo.HaveHeadDress.IndexOf(headWear.ToString()) < 0)
            {
                userAccountInfo.GameInfo.InsertHaveHeadDress(0,headWear.ToString());
            }
            BroadcastManager.Broadcast(NotifyTypes.PlayerEvent,NotificationNames.ExchangeSuccess,headWear);
            // Refreshes StoreData with no callback.
            GetStoreInfo();
        }
    }

    #endregion




    #region 皮肤使用

    public void UseHeadWear(int dressId)
    {
        ProxyNetData.Instance.UseHeadWear(ProxyPlayer.Instance.UserAccountInfo.PAuth,dressId.ToString());
    }

    public void OnUseDressResult(HttpHandle handle)
    {
        Hashtable table = null;
        HttpHandleParser.TryGetResult(handle.Result, out table);

        if (CheckServerCode(table))
        {
            int headWear = int.Parse(table["head_dress"].ToString());
            string uid = table["uid"].ToString();
            // Sets the equipped dress from the server's value, then UploadUserInfo pushes the
            // changed user info.
            ProxyPlayer.Instance.UserAccountInfo.GameInfo.HeadDress = headWear;
            ProxyPlayer.Instance.UploadUserInfo();
        }
        else
        {
            Debug.Log("use dress callback result:" + table);
        }
    }
    #endregion

    #region 验证服务器返回代码


    /// <summary>
    /// Returns false only for the four login codes, after handing them to LoginManager. Any table
    /// that has a code hides all loading first. Unknown codes are logged and still return true, as
    /// do null tables and tables without a code, so the caller's success path runs for them.
    /// </summary>
    private bool CheckServerCode(Hashtable table)
    {
        if (table != null && table.ContainsKey("code"))
        {
            LoadingManager.Instance.HideAll();
            switch (table["code"] as string)
            {
                case "device_diff":
                    LoginManager.Instance.DealLoginException(GetUserInfoResultCode.DeviceDiff);
                    return false;

                case "pauth_error":
                    LoginManager.Instance.DealLoginException(GetUserInfoResultCode.PauthErr);
                    return false;

                case "pauth_too_long":
                    LoginManager.Instance.DealLoginException(GetUserInfoResultCode.PauthTooLong);
                    return false;

                case "not_logged":
                    LoginManager.Instance.DealLoginException(GetUserInfoResultCode.NoLogged);
                    return false;
            }

            Debug.Log("商城代理未处理："+ table["code"]);
            
        }

        return true;
    }

    #endregion
}
