/*
 * Handles task board, daily task reward and level bonus requests through a lazily created
 * singleton. Request methods send the player's PAuth through ProxyNetData. The On... handlers
 * parse the HttpHandle result, filter login errors with CheckServerCode, update TaskData,
 * TaskLevelBonusItemDatas or the player's coins and head dresses, and broadcast task or player
 * notifications. Callbacks for the task list and the bonus list are stored in fields by the
 * request methods and read by the handlers. Claiming a daily reward re-requests the task board,
 * and claiming a level bonus re-requests the bonus list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class ProxyTask : ProxyBase
{
    /// <summary>
    /// Replaced on each successful task list response; OnGetLevelBonus lowers its RewardNum after a
    /// claim.
    /// </summary>
    public TaskData TaskData;
    /// <summary>
    /// Rebuilt as an empty list at each non-error bonus response before parsing, so a response that
    /// is a code table leaves it empty.
    /// </summary>
    public List<TaskLevelBonusItemData> TaskLevelBonusItemDatas;
    
    /// <summary>
    /// Not cleared after invoking, so it fires on every later successful task list response until
    /// GetTaskBoardInfo replaces it; OnGetReword replaces it with null.
    /// </summary>
    private Callback _onGetTaskListCallback;
    /// <summary>
    /// Cleared after it is invoked once, on either the error path or the success path.
    /// </summary>
    private Callback<bool> _levelBonusCallback;

    protected ProxyTask() : base(EPROXYTYPE.ProxyTask)
    {
        
    }

    private static ProxyTask _instance;
    public static ProxyTask Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ProxyTask();
            }
            return _instance;
        }
    }

    #region 任务列表数据

    public void GetTaskBoardInfo(Callback onGetTaskListCallback)
    {
        _onGetTaskListCallback = onGetTaskListCallback;
        ProxyNetData.Instance.GetTaskBoardInfo(ProxyPlayer.Instance.UserAccountInfo.PAuth);
    }

    public void OnGetTaskList(HttpHandle handle)
    {
        Debug.Log(handle.Result);
        // Any state other than success sends the request again with the same stored callback and
        // shows a toast, so each failed response triggers another request.
        if (handle.State != EHTTPHANDLESTATE.success)
        {
            GetTaskBoardInfo(_onGetTaskListCallback);
            Toast.Show("请求失败，重新请求任务列表信息");
            return;
        }
        Hashtable table = null;
        HttpHandleParser.TryGetResult(handle.Result, out table);

        // Both a parsed table and CheckServerCode are required, because CheckServerCode returns
        // true for a null table.
        if (table != null && CheckServerCode(table))
        {
            TaskData = new TaskData();
            TaskData.ParseFromJson(table);
            if (_onGetTaskListCallback != null)
            {
                _onGetTaskListCallback.Invoke();
            }
            BroadcastManager.Broadcast(NotifyTypes.TaskUpdate);
        }
    }
    #endregion


    #region 获取每日任务奖励
    public void GetTaskReward(string type)
    {
        ProxyNetData.Instance.GetTaskReward(ProxyPlayer.Instance.UserAccountInfo.PAuth,type);
    }

    public void OnGetReword(HttpHandle handle)
    {
        Hashtable table = null;
        HttpHandleParser.TryGetResult(handle.Result, out table);
        if (table != null && CheckServerCode(table))
        {
            //增加任务领取的收益
            int rewardNum = int.Parse(table["coin"].ToString());
            // The claimed coins are added locally, and the amount is sent with the broadcast so
            // listeners can show it.
            ProxyPlayer.Instance.UserAccountInfo.GameInfo.CoinTotal += rewardNum;
            BroadcastManager.Broadcast(NotifyTypes.PlayerEvent,NotificationNames.GetTaskRewardUpdate,rewardNum);
            //更新任务信息
            GetTaskBoardInfo(null);
        }
    }
    #endregion

    #region 获取用户为领取奖励信息
    /// <summary>
    /// Overwrites any callback still waiting for an earlier bonus response.
    /// </summary>
    public void GetLevelBonusInfo(Callback<bool> onLevelBonusCallback)
    {
        _levelBonusCallback = onLevelBonusCallback;
        ProxyNetData.Instance.GetNotYetReceivedLevelReward(ProxyPlayer.Instance.UserAccountInfo.PAuth);
    }

    public void OnGetLevelBonusInfo(HttpHandle handle)
    {
        // On error the callback gets false and is cleared, and the bonus list is left as it was.
        if (handle.State == EHTTPHANDLESTATE.Error) //网络超时
        {
            Debug.Log("获取用户奖励信息超时！");
            if(_levelBonusCallback != null){
                _levelBonusCallback.Invoke(false);
                _levelBonusCallback = null;
            }
            return;
        }

        object value = null;
        
        Debug.Log("等级奖励列表数据=>" + handle.Result);
        // The result is read as a plain object because it can be a Hashtable, holding a server
        // code, or an ArrayList of bonus items.
        HttpHandleParser.TryGetResult((object)handle.Result, out value);
        TaskLevelBonusItemDatas = new List<TaskLevelBonusItemData>();
        if (value!= null)
        {
            ArrayList arrayList = null;
            
            // A Hashtable means no list came back: its code is checked, then the method returns
            // without invoking the callback or broadcasting, leaving the list empty.
            if (value.GetType() == typeof(Hashtable))
            {
                Hashtable table = value as Hashtable;
                CheckServerCode(table);
                return;
            }

            // Any other non-null result is read as an ArrayList, and each element is parsed as one
            // bonus item.
            arrayList = value as ArrayList;

            for (int i = 0; i < arrayList.Count; i++)
            {
                Hashtable item = arrayList[i] as Hashtable;
                TaskLevelBonusItemData itemData = new TaskLevelBonusItemData();
                itemData.ParseFromJson(item);
                
                TaskLevelBonusItemDatas.Add(itemData);
            }

            if(_levelBonusCallback != null){
                _levelBonusCallback.Invoke(true);
                _levelBonusCallback = null;
            }
            
            BroadcastManager.Broadcast(NotifyTypes.TaskLevelBonusUpdate);
            
        }
    }

    public void GetLevelBonus(string level)
    {
        ProxyNetData.Instance.GetLevelReward(ProxyPlayer.Instance.UserAccountInfo.PAuth,level);
    }

    public void OnGetLevelBonus(HttpHandle handle)
    {
        Hashtable table = null;
        HttpHandleParser.TryGetResult(handle.Result, out table);
        
        Debug.Log(handle.Result);
        if (CheckServerCode(table))
        {
            int gitLevel = int.Parse(table["get_level"].ToString());
            string uid = table["uid"].ToString();
            int levelNow = int.Parse(table["level"].ToString());
            LevelData selfLevelData = null;
            
            // Finds the config entry whose Id equals the claimed get_level by scanning the values;
            // it stays null if none match, and then no reward is applied locally.
            foreach (KeyValuePair<int,LevelData> datas in ConfigurationManager.Instance.levelDatas)
            {
                if (datas.Value.Id == gitLevel)
                {
                    selfLevelData = datas.Value;
                    break;
                }
            }

            UserAccountInfo userInfo = ProxyPlayer.Instance.UserAccountInfo;
            if (selfLevelData != null)
            {
                // A positive CoinReward takes precedence; the head wear reward is applied only
                // when CoinReward is zero or less.
                if (selfLevelData.CoinReward > 0)
                {
                    userInfo.GameInfo.CoinTotal += selfLevelData.CoinReward;
                }
                else if (selfLevelData.HeadWearRewardId > 0)
                {
                    if (userInfo.GameInfo.HaveHeadDress.IndexOf(selfLevelData.HeadWearRewardId.ToString()) < 0)
                    {
                        userInfo.GameInfo.InsertHaveHeadDress(0,selfLevelData.HeadWearRewardId.ToString());
                    }
                }
            }

            if (TaskData != null)
            {
                // One pending reward is used up, clamped at zero: 1 becomes 0, and 0 becomes -1,
                // then 0.
                this.TaskData.RewardNum -= 1;
                if (this.TaskData.RewardNum < 0)
                {
                    this.TaskData.RewardNum = 0;
                }
                BroadcastManager.Broadcast(NotifyTypes.TaskUpdate);
            }
            // Re-requests the bonus list with a null callback, which also drops any callback still
            // pending.
            GetLevelBonusInfo(null);
            // Sends both the claimed level and the player's current level from the response.
            BroadcastManager.Broadcast(NotifyTypes.PlayerEvent,NotificationNames.GetLevelBonusSuccess,gitLevel,levelNow);
        }
    }


    /// <summary>
    /// Unlike the other requests, this one sends only a type code and no PAuth.
    /// </summary>
    public void CompleteAnimaCityTask()
    {
        ProxyNetData.Instance.TaskCompleteByType("8");
    }

    public void CompleteGamesRoomTask()
    {
        ProxyNetData.Instance.TaskCompleteByType("7");
    }

    #endregion
    
    #region 验证服务器返回代码


    /// <summary>
    /// Works like the store's check, but logs each code and does not log codes it does not handle.
    /// It returns false only for the four login codes and true for everything else, including a
    /// null table.
    /// </summary>
    private bool CheckServerCode(Hashtable table)
    {
        if (table != null && table.ContainsKey("code"))
        {
            Debug.Log(table["code"]);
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
        }

        return true;
    }

    #endregion
}
