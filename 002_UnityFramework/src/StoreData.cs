/*
 * Parses the store response Hashtable into StoreData: user id, coin total, equipped head dress, a
 * list of ad entries and the purchasable dress items. Each nested entry parses its own Hashtable.
 * StoreItemData.ShowAtStore drops dress 1, and any dress used as a level's head-wear reward,
 * before it reaches storeItemList.
 */
using System.Collections.Generic;
using System;
using System.Collections;

public class StoreAdData
{
    public RecommendInfo recommendInfo = new RecommendInfo();
    public int isBuy;

    public void ParseFromJson(Hashtable hash)
    {
        recommendInfo.Title = hash["title"].ToString();
        recommendInfo.URL = hash["link"].ToString();
        recommendInfo.Type = hash["type"].ToString();
        recommendInfo.ImageURL = hash["pic"].ToString();
        // is_buy must be an integer string, because int.Parse throws otherwise.
        isBuy = int.Parse(hash["is_buy"].ToString());
    }
}

public class StoreData
{
    public int uid;

    public int coinTotal;

    public int headDress;

    public List<StoreAdData> headAdList;

    public List<StoreItemData> storeItemList;
    public void ParseFromJson(Hashtable hash)
    {
        uid = int.Parse(hash["uid"].ToString());
        coinTotal = int.Parse(hash["coin_total"].ToString());
        // An empty head_dress value is stored as 0 rather than passed to int.Parse, which would
        // throw on it.
        if (!string.IsNullOrEmpty(hash["head_dress"].ToString()))
        {
            headDress = int.Parse(hash["head_dress"].ToString());
        }
        else
        {
            headDress = 0;
        }
        ArrayList adlist = hash["head_ad"] as ArrayList;
        headAdList = new List<StoreAdData>();
        for (int i = 0; i < adlist.Count; i++)
        {
            var item = new StoreAdData();
            item.ParseFromJson(adlist[i] as Hashtable);
            headAdList.Add(item);
        }
        ArrayList itemlist = hash["list"] as ArrayList;
        storeItemList = new List<StoreItemData>();
        for (int i = 0; i < itemlist.Count; i++)
        {
            var item = new StoreItemData();
            item.ParseFromJson(itemlist[i] as Hashtable);
            if (item.ShowAtStore())
            {
                storeItemList.Add(item);
            }
        }
    }
}

public class StoreItemData
{
    public int dress;

    public int status;

    public int coin;

    public bool isHot;

    public bool isNew;

    public void ParseFromJson(Hashtable hash)
    {
        dress = int.Parse(hash["dress"].ToString());
        status = int.Parse(hash["status"].ToString());
        coin = int.Parse(hash["coin"].ToString());
    }

    public bool HaveGot()
    {
        // An item counts as owned when it costs nothing or its status is positive; for example,
        // coin 30 with status 0 is not owned.
        return coin == 0 || status > 0;
    }

    public bool ShowAtStore()
    {
        if (dress == 1) return false;
        // Scans every configured level so that head wear given as a level reward is hidden from
        // the store.
        foreach (var item in ConfigurationManager.Instance.levelDatas)
        {
            if (item.Value.HeadWearRewardId == dress)
            {
                return false;
            }
        }
        return true;
    }
}
