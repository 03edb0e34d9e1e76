using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityFramework;
using Debug = UnityEngine.Debug;
using CustomEncryption;
public static class CmdRequestData
{
    const string SUCCESSCODE = "ok";
    // 解析'启动广告'返回的数据
    public static void DecodeStartAd(HttpHandle handle)
    {
        // A null handle or a failed status check skips straight to the StartAdTryLoad assignment
        // at the end. TryGetResult can return true while hash is null, when "data" is present but
        // is not an object, so the inner null check is still needed.
        if(handle!=null&&TryGetResult(handle.Result, out Hashtable hash))
        {
            if(hash != null)
            {
                // Set as soon as a data object exists, even when no segment key matches below and
                // StartAd is left untouched.
                ProxyNetData.Instance.StartAdInited = true;
                Hashtable data = null;
                XMDebug.Log("个性化推送开关", ProxyPlayer.Instance.UserAccountInfo.GameInfo.PrivacyPush);
                //个性化推送
                if(ProxyPlayer.Instance.UserAccountInfo.GameInfo.PrivacyPush)
                {
                    // If the chosen segment's key is absent, data stays null and no other segment
                    // is tried. A paid user whose response carries only "not_buy" gets no start
                    // ad.
                    if (ProxyPlayer.Instance.CheckSectionPayed())
                    {
                        if (hash.Contains("already_buy"))
                        {
                            data = hash["already_buy"] as Hashtable;
                            UnityEngine.Debug.Log("已购买启动广告数据加载"); ;
                        }
                    }                        
                    else if (ProxyPlayer.Instance.IsFirstTimeOpenApplication)
                    {
                        if (hash.Contains("new_user"))
                        {
                            data = hash["new_user"] as Hashtable;
                            UnityEngine.Debug.Log("新用户启动广告数据加载"); ;

                        }
                    }
                    else
                    {
                        if (hash.Contains("not_buy"))
                        {
                            data = hash["not_buy"] as Hashtable;
                            UnityEngine.Debug.Log("未购买启动广告数据加载"); ;
                        }
                    }
                }
                else
                {
                    if (hash.Contains("not_buy"))
                    {
                        data = hash["not_buy"] as Hashtable;
                        UnityEngine.Debug.Log("未购买启动广告数据加载"); ;
                    }
                }

                // When no segment was found, the StartAd already held by ProxyNetData is kept
                // rather than cleared.
                if (data != null)
                {
                    // A missing key reads as null from the Hashtable indexer, and a non-string
                    // value becomes null through "as string", so every URL field may be null.
                    string title = data["title"] as string;
                    string url = data["url"] as string;
                    string smallPic = data["small_pic"] as string;
                    string middlePic = data["middle_pic"] as string;
                    string bigPic = data["big_pic"] as string;
                    StartAdInfo startAd = new StartAdInfo();
                    startAd.Title = title;
                    startAd.URL = url;
                    startAd.SmallPicURL = smallPic;
                    startAd.MiddlePicURL = middlePic;
                    startAd.BigPicURL = bigPic;
                    // Only the small picture URL is passed to GetPic, together with a null second
                    // argument. The middle and big URLs are stored but not passed here.
                    startAd.GetPic(startAd.SmallPicURL, null);
                    // The object is published only after all of its fields are set, so readers of
                    // StartAd never see a half-filled instance.
                    ProxyNetData.Instance.StartAd = startAd;
                }
            }
        }
        // Runs on every path, including a null handle and a failed parse, so code that waits for
        // the start-ad attempt always sees it finish.
        ProxyNetData.Instance.StartAdTryLoad = true;
    }
    // 解析首页广告，近期推荐，热门推荐'返回的数据
    public static void DecodeDiscover(HttpHandle handle)
    {
        if(handle!=null)
        {
            // Each of the three sections ("ad", "recent", "recommend") always gets a fresh list. A
            // section missing from the response therefore replaces the previous data with an empty
            // list instead of keeping it.
            if(TryGetResult(handle.Result, out Hashtable hash))
            {
                List<DiscoveryInfo> adList = new List<DiscoveryInfo>();
                if(hash.ContainsKey("ad"))
                {
                    // Expects an array whose elements are objects. The fields of each element are
                    // read without a null check.
                    ArrayList adArray = hash["ad"] as ArrayList;
                    for (int i = 0; i < adArray.Count; i++)
                    {
                        Hashtable adData = adArray[i] as Hashtable;
                        DiscoveryInfo tempAdInfo = new DiscoveryInfo();
                        // Ad entries carry "urlbak" and no id, unlike the recent and recommend
                        // entries below.
                        tempAdInfo.Urlbak = adData["urlbak"] as string;
                        tempAdInfo.Title = adData["title"] as string;
                        tempAdInfo.URL = adData["url"] as string;
                        tempAdInfo.ImageURL = adData["pic"] as string;
                        // The "icon" text is matched against RecommendInfo.ERECOMMENDTYPE by
                        // Enum.TryParse, which accepts a member name or a numeric string. Text
                        // that is unknown, empty or missing leaves ErecommendType at the default
                        // of DiscoveryInfo.
                        string strRecommendType = adData["icon"] as string;
                        if (!string.IsNullOrEmpty(strRecommendType))
                        {
                            RecommendInfo.ERECOMMENDTYPE eRecommendType;
                            if (Enum.TryParse(strRecommendType, out eRecommendType))
                                tempAdInfo.ErecommendType = eRecommendType;
                        }
                        adList.Add(tempAdInfo);
                    }
                }
                // Assigned before "recent" is parsed, so if a later section throws, the ad list is
                // already updated and the other two lists are not.
                ProxyNetData.Instance.DiscoveryAd = adList;

                List<DiscoveryInfo> recentList = new List<DiscoveryInfo>();
                if(hash.ContainsKey("recent"))
                {
                    ArrayList recentArray = hash["recent"] as ArrayList;
                    for (int i = 0; i < recentArray.Count; i++)
                    {
                        Hashtable recentData = recentArray[i] as Hashtable;
                        DiscoveryInfo tempRecentInfo = new DiscoveryInfo();
                        string strInfoId = recentData["id"] as string;
                        // The id must arrive as decimal text. A numeric JSON value fails the
                        // string cast and becomes null, and int.Parse throws on null or
                        // non-numeric text. That exception is not caught in this method, so the
                        // later lists are not assigned.
                        tempRecentInfo.Id = int.Parse(strInfoId);
                        tempRecentInfo.Title = recentData["title"] as string;
                        tempRecentInfo.URL = recentData["url"] as string;
                        tempRecentInfo.ImageURL = recentData["pic"] as string;
                        tempRecentInfo.Info = recentData["desp"] as string;
                        // The click count is kept as text and is not converted to a number.
                        tempRecentInfo.ReadCount = recentData["click"] as string;
                        tempRecentInfo.Stat = recentData["stat"] as string;
                        string strRecommendType = recentData["icon"] as string;
                        if (!string.IsNullOrEmpty(strRecommendType))
                        {
                            RecommendInfo.ERECOMMENDTYPE eRecommendType;
                            if (Enum.TryParse(strRecommendType, out eRecommendType))
                                tempRecentInfo.ErecommendType = eRecommendType;
                        }
                        recentList.Add(tempRecentInfo);
                    }
                }
                ProxyNetData.Instance.DiscoveryNew = recentList;

                List<DiscoveryInfo> hotList = new List<DiscoveryInfo>();
                if(hash.ContainsKey("recommend"))
                {
                    ArrayList hotArray = hash["recommend"] as ArrayList;
                    for (int i = 0; i < hotArray.Count; i++)
                    {
                        Hashtable hotData = hotArray[i] as Hashtable;
                        DiscoveryInfo tempHotInfo = new DiscoveryInfo();
                        string strInfoId = hotData["id"] as string;
                        // Same id rule as the recent entries: "id" must be a decimal string or
                        // int.Parse throws.
                        tempHotInfo.Id = int.Parse(strInfoId);
                        tempHotInfo.Title = hotData["title"] as string;
                        tempHotInfo.URL = hotData["url"] as string;
                        tempHotInfo.ImageURL = hotData["pic"] as string;
                        tempHotInfo.Info = hotData["desp"] as string;
                        tempHotInfo.ReadCount = hotData["click"] as string;
                        tempHotInfo.Stat = hotData["stat"] as string;
                        string strRecommendType = hotData["icon"] as string;
                        if (!string.IsNullOrEmpty(strRecommendType))
                        {
                            RecommendInfo.ERECOMMENDTYPE eRecommendType;
                            if (Enum.TryParse(strRecommendType, out eRecommendType))
                                tempHotInfo.ErecommendType = eRecommendType;
                        }
                        hotList.Add(tempHotInfo);
                    }
                }
                // The three Discovery lists are independent and are not merged or deduplicated.
                ProxyNetData.Instance.DiscoveryHot = hotList;
            }
        }
    }
    // 解析插画精选，玩法解锁，创意无限
    public static void DecodeDiscoverList(HttpHandle handle)
    {
        if (handle != null)
        {
            // The ArrayList overload of TryGetResult is used because this endpoint's "data" is an
            // array. It can return true with a null list when "data" is not an array, hence the
            // second check.
            if (TryGetResult(handle.Result, out ArrayList datas) && datas != null)
            {
                // Items are split into pages of six. For example, 14 items give CeilToInt(14/6f) =
                // CeilToInt(2.33) = 3 pages covering indices 0-5, 6-11 and 12-13. 0 items give 0
                // pages, and nothing is written.
                int pageCount = Mathf.CeilToInt(datas.Count/6f);
                for (int pageIndex = 0; pageIndex < pageCount; pageIndex++)
                {
                    List <DiscoveryInfo> list = new List<DiscoveryInfo>();
                    // The last page's end is clamped to the item count, so the last page may hold
                    // fewer than six entries.
                    int begin = pageIndex*6; int end = begin + 6;
                    if (end > datas.Count)
                        end = datas.Count;
                    for (int i = begin; i < end; i++)
                    {
                        Hashtable data = datas[i] as Hashtable;
                        DiscoveryInfo tempInfo = new DiscoveryInfo();
                        string strInfoId = data["id"] as string;
                        // As in DecodeDiscover, "id" must be a decimal string for int.Parse.
                        tempInfo.Id = int.Parse(strInfoId);
                        tempInfo.Title = data["title"] as string;
                        tempInfo.URL = data["url"] as string;
                        tempInfo.ImageURL = data["pic"] as string;
                        tempInfo.Info = data["desp"] as string;
                        tempInfo.ReadCount = data["click"] as string;
                        tempInfo.Stat = data["stat"] as string;
                        string strRecommendType = data["icon"] as string;
                        if (!string.IsNullOrEmpty(strRecommendType))
                        {
                            RecommendInfo.ERECOMMENDTYPE eRecommendType;
                            if (Enum.TryParse(strRecommendType, out eRecommendType))
                                tempInfo.ErecommendType = eRecommendType;
                        }
                        list.Add(tempInfo);
                    }
                    // Only page indices 0 to pageCount-1 are assigned here. Pages stored at higher
                    // indices by an earlier, longer response are not touched by this loop.
                    ProxyNetData.Instance.DiscoveryValue[pageIndex] = list;
                }
            }
            // Broadcast whenever the handle is non-null, even after a failed parse, so listeners
            // refresh with whatever DiscoveryValue currently holds.
            BroadcastManager.Broadcast((ushort)EBROADCAST.DISCOVER_REFRESH);
        }
    }
    
    // 解析家长中心
    public static void DecodeParentCenter(HttpHandle handle)
    {
        if(handle!=null)
        {
            if(TryGetResult(handle.Result, out Hashtable hash))
            {
                // Marked as loaded on any successful parse. Slots the response lacks stay null on
                // the new ParentCenterAd.
                ProxyNetData.Instance.ParentCenterInited = true;
                ParentCenterAd parentCenterAd = new ParentCenterAd();
                // Each ad slot is created only when its key is present and CheckAdInfo accepts the
                // object. Otherwise the slot keeps the ParentCenterAd default.
                if(hash.ContainsKey("myad"))
                {
                    Hashtable myAd = hash["myad"] as Hashtable;
                    if(parentCenterAd.CheckAdInfo(myAd))
                    {
                        parentCenterAd.MyAD = new RecommendInfo();
                        parentCenterAd.SetAdInfo(myAd, parentCenterAd.MyAD);
                    }
                }
                if(hash.ContainsKey("report"))
                {
                    Hashtable reportAd = hash["report"] as Hashtable;
                    if(parentCenterAd.CheckAdInfo(reportAd))
                    {
                        parentCenterAd.ReportAD = new RecommendInfo();
                        parentCenterAd.SetAdInfo(reportAd, parentCenterAd.ReportAD);
                    }

                }
                if(hash.ContainsKey("aboutusad"))
                {
                    Hashtable aboutusAd = hash["aboutusad"] as Hashtable;
                    if(parentCenterAd.CheckAdInfo(aboutusAd))
                    {
                        parentCenterAd.AboutUsAD = new RecommendInfo();
                        parentCenterAd.SetAdInfo(aboutusAd, parentCenterAd.AboutUsAD);
                    }
                }
                if(hash.ContainsKey("aboutusbrand"))
                {
                    Hashtable aboutusbrandAd = hash["aboutusbrand"] as Hashtable;
                    if(parentCenterAd.CheckAdInfo(aboutusbrandAd))
                    {
                        parentCenterAd.AboutUsBrandAD = new RecommendInfo();
                        parentCenterAd.SetAdInfo(aboutusbrandAd, parentCenterAd.AboutUsBrandAD);
                    }
                }
                // "appIntro" is a plain title-and-description pair stored as a NavigationSwitch,
                // not a RecommendInfo, so it does not go through CheckAdInfo.
                if(hash.ContainsKey("appIntro"))
                {
                    Hashtable aboutusbrandAd = hash["appIntro"] as Hashtable;
                    if(aboutusbrandAd!=null)
                    {
                        parentCenterAd.AppIntroAD = new NavigationSwitch();
                        parentCenterAd.AppIntroAD.Title = aboutusbrandAd["title"] as string;
                        parentCenterAd.AppIntroAD.desc = aboutusbrandAd["desc"] as string;
                    }
                }
                // "aboutusbrand" is read a second time. The same object fills AboutUsBrandAD
                // through SetAdInfo above and CompanyIntroAD here from its title and desc, and
                // CompanyIntroAD needs only a non-null object, not CheckAdInfo.
                if (hash.ContainsKey("aboutusbrand"))
                {
                    Hashtable company_intro = hash["aboutusbrand"] as Hashtable;
                    if (company_intro != null)
                    {
                        parentCenterAd.CompanyIntroAD = new NavigationSwitch();
                        parentCenterAd.CompanyIntroAD.Title = company_intro["title"] as string;
                        parentCenterAd.CompanyIntroAD.desc = company_intro["desc"] as string;
                    }
                }
                // The whole ParentCenterAd is replaced at once, so slots from an earlier response
                // do not carry over.
                ProxyNetData.Instance.ParentCenterAd = parentCenterAd;
            }
        }
    }
    // 解析导航栏数据
    public static void DecodeNavigation(HttpHandle handle)
    {
        if (handle != null)
        {
            // Logs the raw, still-escaped response before any parsing.
            XMDebug.Log("开关",handle.Result);
            if (TryGetResult(handle.Result, out Hashtable hash))
            {
                if (hash != null)
                {
                    ProxyNetData.Instance.NavigationInited = true;
                    // A fresh Navigation is built on each call, and an entry whose key is absent
                    // stays null. The learning-paradise flags below depend on that null.
                    Navigation navigation = new Navigation();
                    //   indexCartoon对象结构：switch，title，link、type
                    if (hash.ContainsKey("indexCartoon"))
                    {
                        Hashtable indexCartoon = hash["indexCartoon"] as Hashtable;
                        // Convert.ToInt32 accepts a JSON number or numeric text and returns 0 for
                        // a missing value. Only exactly 1 counts as on, so 0, 2 or a missing
                        // "switch" all mean off.
                        int setSwitch = Convert.ToInt32(indexCartoon["switch"]);
                        string title = "";
                        string link = "";
                        string type = "";
                        // Title, link and type are read only when the switch is on. When it is off
                        // they stay empty strings, not null.
                        if (setSwitch == 1)
                        {
                            title = indexCartoon["title"] as string;
                            link = indexCartoon["link"] as string;
                            type = indexCartoon["type"] as string;
                        }
                        navigation.indexCartoon = new NavigationSwitch();
                        navigation.indexCartoon.bSwitch = setSwitch == 1;
                        navigation.indexCartoon.Title = title;
                        navigation.indexCartoon.link = link;
                        navigation.indexCartoon.Type = type;
                    }
                    //   indexActivity：switch
                    if (hash.ContainsKey("indexActivity"))
                    {
                        // Only the on/off state is taken for indexActivity.
                        Hashtable indexActivity = hash["indexActivity"] as Hashtable;
                        int setSwitch = Convert.ToInt32(indexActivity["switch"]);
                        navigation.indexActivity = new NavigationSwitch();
                        navigation.indexActivity.bSwitch = setSwitch == 1;
                    }
                    //   indexBuy：switch、link
                    if (hash.ContainsKey("indexBuy"))
                    {
                        Hashtable indexBuy = hash["indexBuy"] as Hashtable;
                        int setSwitch = Convert.ToInt32(indexBuy["switch"]);
                        // Unlike the entries with text fields, indexBuy reads its link whatever
                        // the switch value is.
                        string link = indexBuy["link"] as string;
                        navigation.indexBuy = new NavigationSwitch();
                        navigation.indexBuy.bSwitch = setSwitch == 1;
                        navigation.indexBuy.link = link;
                    }
                    //   studyShare：switch，title，share_desc，pic，link 
                    if (hash.ContainsKey("studyShare"))
                    {
                        Hashtable studyShare = hash["studyShare"] as Hashtable;
                        int setSwitch = Convert.ToInt32(studyShare["switch"]);
                        string title = "";
                        string share_desc = "";
                        string pic = "";
                        string link = "";
                        // The four share fields are read only when the switch is on. Note that
                        // share_desc is stored in desc and pic in ImageURL.
                        if (setSwitch == 1)
                        {
                            title = studyShare["title"] as string;
                            share_desc = studyShare["share_desc"] as string;
                            pic = studyShare["pic"] as string;
                            link = studyShare["link"] as string;
                        }
                        navigation.studyShare = new NavigationSwitch();
                        navigation.studyShare.bSwitch = setSwitch == 1;
                        navigation.studyShare.Title = title;
                        navigation.studyShare.desc = share_desc;
                        navigation.studyShare.ImageURL = pic;
                        navigation.studyShare.link = link;
                    }
                    //   parkGameLink：switch，title，link，pic
                    if (hash.ContainsKey("parkGameLink"))
                    {
                        Hashtable parkGameLink = hash["parkGameLink"] as Hashtable;
                        // parkGameLink follows the same pattern. Its link and switch also feed
                        // GameRoomShow and GameRoomUrl at the end of this method.
                        int setSwitch = Convert.ToInt32(parkGameLink["switch"]);
                        string title = "";
                        string link = "";
                        string pic = "";
                        if (setSwitch == 1)
                        {
                            title = parkGameLink["title"] as string;
                            link = parkGameLink["link"] as string;
                            pic = parkGameLink["pic"] as string;
                        }
                        navigation.parkGameLink = new NavigationSwitch();
                        navigation.parkGameLink.bSwitch = setSwitch == 1;
                        navigation.parkGameLink.Title = title;
                        navigation.parkGameLink.link = link;
                        navigation.parkGameLink.ImageURL = pic;
                    }
                    //   parkCartoonLink：switch，title，link，pic
                    if (hash.ContainsKey("parkCartoonLink"))
                    {
                        Hashtable parkCartoonLink = hash["parkCartoonLink"] as Hashtable;
                        // parkCartoonLink feeds AnimaCityShow and AnimaCityUrl at the end of this
                        // method.
                        int setSwitch = Convert.ToInt32(parkCartoonLink["switch"]);
                        string title = "";
                        string link = "";
                        string pic = "";
                        if (setSwitch == 1)
                        {
                            title = parkCartoonLink["title"] as string;
                            link = parkCartoonLink["link"] as string;
                            pic = parkCartoonLink["pic"] as string;
                        }
                        navigation.parkCartoonLink = new NavigationSwitch();
                        navigation.parkCartoonLink.bSwitch = setSwitch == 1;
                        navigation.parkCartoonLink.Title = title;
                        navigation.parkCartoonLink.link = link;
                        navigation.parkCartoonLink.ImageURL = pic;
                    }
                    //   parentShareRecord：switch，share_desc，pic
                    if (hash.ContainsKey("parentShareRecord"))
                    {
                        Hashtable parentShareRecord = hash["parentShareRecord"] as Hashtable;
                        int setSwitch = Convert.ToInt32(parentShareRecord["switch"]);
                        string share_desc = "";
                        string pic = "";
                        if (setSwitch == 1)
                        {
                            share_desc = parentShareRecord["share_desc"] as string;
                            pic = parentShareRecord["pic"] as string;
                        }
                        navigation.parentShareRecord = new NavigationSwitch();
                        navigation.parentShareRecord.bSwitch = setSwitch == 1;
                        navigation.parentShareRecord.desc = share_desc;
                        navigation.parentShareRecord.ImageURL = pic;
                    }
                    //   parentShareFriends：switch，link、share_desc，pic
                    if (hash.ContainsKey("parentShareFriends"))
                    {
                        Hashtable parentShareFriends = hash["parentShareFriends"] as Hashtable;

                        // link, share_desc and pic depend on the switch, but title is read
                        // regardless of it.
                        int setSwitch = Convert.ToInt32(parentShareFriends["switch"]);
                        string link = "";
                        string share_desc = "";
                        string pic = "";
                        if (setSwitch == 1)
                        {
                            link = (parentShareFriends["link"] as string);
                            share_desc = parentShareFriends["share_desc"] as string;
                            pic = parentShareFriends["pic"] as string;
                        }
                        string title = parentShareFriends["title"] as string;

                        navigation.parentShareFriends = new NavigationSwitch();
                        navigation.parentShareFriends.bSwitch = setSwitch == 1;
                        navigation.parentShareFriends.link = link;
                        navigation.parentShareFriends.desc = share_desc;
                        navigation.parentShareFriends.ImageURL = pic;
                        // The share title defaults to the product name and is replaced only by a
                        // non-empty server title. For example, a title of "" or a missing title
                        // keeps GameManager.Instance.ProductName.
                        navigation.parentShareFriends.Title = GameManager.Instance.ProductName;
                        if (!string.IsNullOrEmpty(title))
                        {
                            navigation.parentShareFriends.Title = title;
                        }
                    }
                     //   iosGoodEnter
                    if (hash.ContainsKey("iosGoodEnter"))
                    {
                        Hashtable iosGoodEnter = hash["iosGoodEnter"] as Hashtable;
                        // iosGoodEnter carries only a switch.
                        int setSwitch = Convert.ToInt32(iosGoodEnter["switch"]);
                        navigation.iosGoodEnter = new NavigationSwitch();
                        navigation.iosGoodEnter.bSwitch = setSwitch == 1;
                    }
                    //   parentMore：switch，title，link，pic
                    if (hash.ContainsKey("parentMore"))
                    {
                        Hashtable parentMore = hash["parentMore"] as Hashtable;
                        int setSwitch = Convert.ToInt32(parentMore["switch"]);
                        string title = "";
                        string link = "";
                        string pic = "";
                        if (setSwitch == 1)
                        {
                            title = parentMore["title"] as string;
                            link = parentMore["link"] as string;
                            pic = parentMore["pic"] as string;
                        }
                        navigation.parentMore = new NavigationSwitch();
                        navigation.parentMore.bSwitch = setSwitch == 1;
                        navigation.parentMore.Title = title;
                        navigation.parentMore.link = link;
                        navigation.parentMore.ImageURL = pic;
                    }
                    //   visitorLogin
                    if (hash.ContainsKey("visitorLogin"))
                    {
                        Hashtable visitorLogin = hash["visitorLogin"] as Hashtable;
                        int setSwitch = Convert.ToInt32(visitorLogin["switch"]);
                        navigation.visitorLogin = new NavigationSwitch();
                        navigation.visitorLogin.bSwitch = setSwitch == 1;
                    }
                    //   couponCheckShow
                    if (hash.ContainsKey("couponCheckShow"))
                    {
                        Hashtable couponCheckShow = hash["couponCheckShow"] as Hashtable;
                        // This entry defaults to on, unlike the others. If the value is not an
                        // object, or it lacks "switch", the null-conditional and ?? produce 1. The
                        // result is stored under couponCheck, not under the key's name.
                        int setSwitch = Convert.ToInt32(couponCheckShow?["switch"] ?? 1);
                        navigation.couponCheck = new NavigationSwitch();
                        navigation.couponCheck.bSwitch = setSwitch == 1;
                    }
                    // Published before the paradise info is derived. The paradise info reads from
                    // the local navigation object, not from ProxyNetData.
                    ProxyNetData.Instance.navigation = navigation;
                    // The learning paradise's cartoon city and games room are the park's switches.
                    LearningParadiseInfo paradise = new LearningParadiseInfo();
                    // The null checks cover responses without parkCartoonLink or parkGameLink,
                    // because those entries are created only when their key exists.
                    paradise.AnimaCityShow = navigation.parkCartoonLink != null && navigation.parkCartoonLink.bSwitch;
                    paradise.GameRoomShow = navigation.parkGameLink != null && navigation.parkGameLink.bSwitch;
                    // A URL is copied only when its switch is on. Otherwise it is set to an empty
                    // string, never null.
                    paradise.AnimaCityUrl = paradise.AnimaCityShow ? navigation.parkCartoonLink.link : "";
                    paradise.GameRoomUrl = paradise.GameRoomShow ? navigation.parkGameLink.link : "";
                    ProxyNetData.Instance.LearningParadiseInfo = paradise;
                    // LearningParadiseInited is set only on this path, together with
                    // NavigationInited. A failed parse leaves both unset while NavigationTryLoad
                    // below still becomes true.
                    ProxyNetData.Instance.LearningParadiseInited = true;
                }
            }
        }
        // Runs on every path, including a null handle, so code that waits for navigation always
        // sees the attempt finish.
        ProxyNetData.Instance.NavigationTryLoad = true;
    }
    
    // 解析首页弹出窗口
    public static void DecodePopAd(HttpHandle handle)
    {
        // handle?.Result keeps this log from throwing when the handle is null.
        Debug.Log("首页弹窗:"+handle?.Result);
        if (handle != null&&TryGetResult(handle.Result, out Hashtable hash)&& hash!=null)
        {
            // Segments missing from the response stay at the PopAdInfo defaults. There is no
            // fallback between segments.
            ProxyNetData.Instance.PopAdInited = true;
            PopAdInfo info = new PopAdInfo();
            // The five segments are parsed the same way: type, title, url, pic, pic_type, video,
            // show_time and daily_show_number. Their keys map to fields as follows: "new_user" to
            // newuser, "indate_not_buy" to in_experiencedate_notbuy and "outdate_not_buy" to
            // experiencedate_due_notbuy.
            if (hash.Contains("already_buy"))
            {
                Hashtable already_buy = null;
                // The value must be an object. Its fields are read without a null check.
                already_buy = hash["already_buy"] as Hashtable;
                
                info.already_buy = new PopAd();
                info.already_buy.Type = already_buy["type"] as string;
                info.already_buy.Title = already_buy["title"] as string;
                info.already_buy.URL = already_buy["url"] as string;
                info.already_buy.ImageURL = already_buy["pic"] as string;
                info.already_buy.imagetype = already_buy["pic_type"] as string;
                info.already_buy.VideoURL = already_buy["video"] as string;
                string showTimeStr = already_buy["show_time"] as string;
                // float.TryParse writes 0 to its out argument when parsing fails, so the initial 1
                // does not survive. A missing or non-numeric show_time gives a time of 0. "3"
                // gives 3.
                float time = 1;
                float.TryParse(showTimeStr, out time);
                info.already_buy.time = time;
                string showNumStr = already_buy["daily_show_number"] as string;
                // Same rule for the daily count: int.TryParse sets num to 0 on failure, so a
                // missing daily_show_number gives 0, not 1.
                int num = 1;
                int.TryParse(showNumStr, out num);
                info.already_buy.number = num;
                // GetPic runs only after every field is set, including ImageURL and imagetype.
                info.already_buy.GetPic(null);
            }

            if (hash.Contains("not_buy"))
            {
                Hashtable not_buy = null;
                // "not_buy" uses the same field layout and the same 0-on-failure parsing as
                // "already_buy".
                not_buy = hash["not_buy"] as Hashtable;

                info.not_buy = new PopAd();
                info.not_buy.Type = not_buy["type"] as string;
                info.not_buy.Title = not_buy["title"] as string;
                info.not_buy.URL = not_buy["url"] as string;
                info.not_buy.ImageURL = not_buy["pic"] as string;
                info.not_buy.imagetype = not_buy["pic_type"] as string;
                info.not_buy.VideoURL = not_buy["video"] as string;
                string showTimeStr = not_buy["show_time"] as string;
                float time = 1;
                float.TryParse(showTimeStr, out time);
                info.not_buy.time = time;
                string showNumStr = not_buy["daily_show_number"] as string;
                int num = 1;
                int.TryParse(showNumStr, out num);
                info.not_buy.number = num;
                info.not_buy.GetPic(null);
            }

            if (hash.Contains("new_user"))
            {
                Hashtable new_user = null;
                // Stored in newuser, while the key is "new_user".
                new_user = hash["new_user"] as Hashtable;

                info.newuser = new PopAd();
                info.newuser.Type = new_user["type"] as string;
                info.newuser.Title = new_user["title"] as string;
                info.newuser.URL = new_user["url"] as string;
                info.newuser.ImageURL = new_user["pic"] as string;
                info.newuser.imagetype = new_user["pic_type"] as string;
                info.newuser.VideoURL = new_user["video"] as string;
                string showTimeStr = new_user["show_time"] as string;
                float time = 1;
                float.TryParse(showTimeStr, out time);
                info.newuser.time = time;
                string showNumStr = new_user["daily_show_number"] as string;
                int num = 1;
                int.TryParse(showNumStr, out num);
                info.newuser.number = num;
                info.newuser.GetPic(null);
            }

            if (hash.Contains("indate_not_buy"))
            {
                Hashtable indate_not_buy = null;
                // Key "indate_not_buy" fills in_experiencedate_notbuy.
                indate_not_buy = hash["indate_not_buy"] as Hashtable;

                info.in_experiencedate_notbuy = new PopAd();
                info.in_experiencedate_notbuy.Type = indate_not_buy["type"] as string;
                info.in_experiencedate_notbuy.Title = indate_not_buy["title"] as string;
                info.in_experiencedate_notbuy.URL = indate_not_buy["url"] as string;
                info.in_experiencedate_notbuy.ImageURL = indate_not_buy["pic"] as string;
                info.in_experiencedate_notbuy.imagetype = indate_not_buy["pic_type"] as string;
                info.in_experiencedate_notbuy.VideoURL = indate_not_buy["video"] as string;
                string showTimeStr = indate_not_buy["show_time"] as string;
                float time = 1;
                float.TryParse(showTimeStr, out time);
                info.in_experiencedate_notbuy.time = time;
                string showNumStr = indate_not_buy["daily_show_number"] as string;
                int num = 1;
                int.TryParse(showNumStr, out num);
                info.in_experiencedate_notbuy.number = num;
                info.in_experiencedate_notbuy.GetPic(null);
            }

            if (hash.Contains("outdate_not_buy"))
            {
                Hashtable outdate_not_buy = null;
                // Key "outdate_not_buy" fills experiencedate_due_notbuy.
                outdate_not_buy = hash["outdate_not_buy"] as Hashtable;

                info.experiencedate_due_notbuy = new PopAd();
                info.experiencedate_due_notbuy.Type = outdate_not_buy["type"] as string;
                info.experiencedate_due_notbuy.Title = outdate_not_buy["title"] as string;
                info.experiencedate_due_notbuy.URL = outdate_not_buy["url"] as string;
                info.experiencedate_due_notbuy.ImageURL = outdate_not_buy["pic"] as string;
                info.experiencedate_due_notbuy.imagetype = outdate_not_buy["pic_type"] as string;
                info.experiencedate_due_notbuy.VideoURL = outdate_not_buy["video"] as string;
                string showTimeStr = outdate_not_buy["show_time"] as string;
                float time = 1;
                float.TryParse(showTimeStr, out time);
                info.experiencedate_due_notbuy.time = time;
                string showNumStr = outdate_not_buy["daily_show_number"] as string;
                int num = 1;
                int.TryParse(showNumStr, out num);
                info.experiencedate_due_notbuy.number = num;
                info.experiencedate_due_notbuy.GetPic(null);
            }

            if (hash.Contains("activity"))
            {
                // The activity entries become RecommendInfo objects holding title, url, type and
                // pic. No picture is requested for them here.
                ArrayList lists = hash["activity"] as ArrayList;
                info.activity = new List<RecommendInfo>();

                for (int i = 0; i < lists.Count; i++)
                {
                    Hashtable data = lists[i] as Hashtable;
                    RecommendInfo recommendInfo = new RecommendInfo();
                    recommendInfo.Title = data["title"] as string;
                    recommendInfo.URL = data["url"] as string;
                    recommendInfo.Type = data["type"] as string;
                    recommendInfo.ImageURL = data["pic"] as string;
                    info.activity.Add(recommendInfo);
                }
            }
            // Assigned only when the response parsed, so a failed request keeps the previous
            // PopAdInfo.
            ProxyNetData.Instance.PopAdInfo = info;
        }
    }
    
    
    // 解析弹窗分享内容
    public static void DecodeShare(HttpHandle handle)
    {
        if (handle != null&& TryGetResult(handle.Result, out Hashtable hash))
        {
            // The existing ShareData object is reused and created only when null, so any fields
            // this method does not set survive. The four fields below are always overwritten, and
            // a missing key writes null.
            ProxyNetData.Instance.ShareDataInited = true;
            if (ProxyNetData.Instance.ShareData == null)
                ProxyNetData.Instance.ShareData = new ShareInfo();
            ProxyNetData.Instance.ShareData.Title = hash["title"] as string;
            ProxyNetData.Instance.ShareData.URL = hash["url"] as string;
            ProxyNetData.Instance.ShareData.ImageURL = hash["pic"] as string;
            ProxyNetData.Instance.ShareData.Info = hash["desp"] as string;
        }
    }
    
    // 解析版本更新数据
    public static void DecodeVerUpdate(HttpHandle handle)
    {
        if(handle!=null)
        {
            if (TryGetResult(handle.Result, out Hashtable hash))
            {
                // TryGetResult may return true with a null hash when "data" is not an object.
                if (hash != null)
                {
                    ProxyNetData.Instance.VerUpdateInited = true;
                    string url = hash["url"] as string;
                    string version = hash["version"] as string;
                    // Only a "force" value of exactly 1 marks the update as mandatory. A missing
                    // value converts to 0, which means optional.
                    int force = Convert.ToInt32(hash["force"]);
                    string desp = hash["desp"] as string;
                    VerUpInfo info = new VerUpInfo();
                    info.URL = url;
                    info.Version = version;
                    info.Force = (force == 1);
                    if (desp != null)
                    {
                        // Server line breaks arrive as "<br>" and become newlines. For example,
                        // "Fixes<br>New" gives "Fixes\nNew". A null desp leaves Intro at the
                        // VerUpInfo default.
                        info.Intro = desp.Replace("<br>", "\n");
                    }

                    ProxyNetData.Instance.verUpInfo = info;
                }
            }
        }
        // Set on every path, so code that waits for the version check always sees it finish.
        ProxyNetData.Instance.VerUpdateTryLoad = true;
    }
    
    // 解析应用推荐
    public static void DecodeAppRecommend(HttpHandle handle)
    {
        if(handle!=null)
        {
            if(TryGetResult(handle.Result, out Hashtable hash))
            {
                string title = hash["subtitle"] as string;
                // The count must arrive as text. A missing or non-string value becomes null
                // through "as string", and Convert.ToInt32(null) gives 0. Non-numeric text throws.
                int itemCount = Convert.ToInt32(hash["daily_show_number"] as string);
                AppRecommend app = new AppRecommend(title, itemCount);
                // "app" must be an array of objects. "url" and "appstore_url" are optional per
                // entry.
                ArrayList array = hash["app"] as ArrayList;
                for (int i = 0; i < array.Count; i++)
                {
                    MoreAppRecommend item = new MoreAppRecommend();
                    Hashtable data = array[i] as Hashtable;
                    item.Type = data["icon"] as string;
                    item.Title = data["title"] as string;
                    item.ImageURL = data["pic"] as string;
                    item.PackageName = data["package_name"] as string;
                    item.Info = data["desp"] as string;
                    if (data.ContainsKey("url"))
                    {
                        item.URL = data["url"] as string;
                    }
                    if(data.ContainsKey("appstore_url"))
                    {
                        item.AppStoreUrl = data["appstore_url"] as string;
                    }
                    // An entry whose package name equals this app's own Application.identifier is
                    // dropped, so the app never lists itself.
                    if(item.PackageName != Application.identifier)
                    {
                        app.Apps.Add(item);
                    }
                    
                }
                ProxyNetData.Instance.AppRecommend = app;
            }
        }
    }
    // 解析隐私政策Recommend
    public static void PrivacyRecommend(HttpHandle handle)
    {
        if(handle!=null)
        {
            if(TryGetResult(handle.Result, out Hashtable hash))
            {
                ProxyNetData.Instance.PrivacyInited = true;
                // Any non-zero "is_popup" turns the popup on, unlike the ==1 checks elsewhere. For
                // example, 2 gives true, while a missing value converts to 0 and gives false.
                int popup = Convert.ToInt32(hash["is_popup"]);
                string privacyUrl = hash["privacy_url"] as string;
                string protocolUrl = hash["protocol_url"] as string;
                string version = hash["version"] as string;
                PrivacyInfo privacyInfo = new PrivacyInfo();
                privacyInfo.Popup = popup == 0?false:true;
                privacyInfo.Privacy_url = privacyUrl;
                privacyInfo.Protocol_url = protocolUrl;
                privacyInfo.Version = version;
                ProxyNetData.Instance.PrivacyInfo = privacyInfo;
            }
        }
    }
    
    // 处理登录
    public static void LoginServerDone(HttpHandle handle)
    {
        // 返回的handle为空 跳转到失败页面
        if (handle != null)
        {
            // The raw Result is broadcast, not the unwrapped data, so LOGIN_DONE listeners do
            // their own parsing and must treat "" as "no response".
            Debug.Log("登录服务器回调:" + handle.Result);
            BroadcastManager.Broadcast((ushort)EBROADCAST.LOGIN_DONE,handle.Result);
        }
        else
        {
            BroadcastManager.Broadcast((ushort)EBROADCAST.LOGIN_DONE, "");
        }
    }

    //请求用户信息回调
    public static void RequestUserInfoDone(HttpHandle handle)
    {
        if (handle != null)
        {
            // Same pattern as the login callback: the raw body on a response, or "" for a null
            // handle.
            BroadcastManager.Broadcast((ushort)EBROADCAST.REQUEST_USER_INFO_DONE, handle.Result);
        }
        else
        {
            BroadcastManager.Broadcast((ushort)EBROADCAST.REQUEST_USER_INFO_DONE, "");
        }
    }

    public static void RequestGuestInfo(HttpHandle handle)
    {
        if (handle != null)
        {
            // Same raw-body-or-empty contract, on REQUEST_GUEST_INFO_DONE.
            BroadcastManager.Broadcast((ushort)EBROADCAST.REQUEST_GUEST_INFO_DONE, handle.Result);
        }
        else
        {
            BroadcastManager.Broadcast((ushort)EBROADCAST.REQUEST_GUEST_INFO_DONE, "");
        }
    }


    //家长中心上传常规用户数据
    public static void UploadCommonUserDataDone(HttpHandle handle)
    {
        
        if (handle != null)
        {
            // Same raw-body-or-empty contract, on UPLADA_COMMON_USER_INFO_DONE.
            BroadcastManager.Broadcast((ushort)EBROADCAST.UPLADA_COMMON_USER_INFO_DONE, handle.Result);
        }
        else
        {
            BroadcastManager.Broadcast((ushort)EBROADCAST.UPLADA_COMMON_USER_INFO_DONE, "");
        }
    }

    public static void SendCodeResponse(HttpHandle handle)
    {
        if (handle != null)
        {
            // Logs and forwards the raw body. A null handle sends "".
            Debug.Log("发送验证码响应结果->" + handle.Result);
            BroadcastManager.Broadcast((ushort)EBROADCAST.SEND_LOGIN_CODE, handle.Result);
        }
        else
        {
            BroadcastManager.Broadcast((ushort)EBROADCAST.SEND_LOGIN_CODE, "");
        }
    }

    public static void BindOrUnBindMobileResponse(HttpHandle handle)
    {
        if (handle != null)
        {
            // One message, BIND_OR_UNBIND_LOGIN_PHONE, covers both binding and unbinding.
            // Listeners receive the raw body or "".
            Debug.Log("(绑定/解绑)手机号响应结果->" + handle.Result);
            BroadcastManager.Broadcast((ushort)EBROADCAST.BIND_OR_UNBIND_LOGIN_PHONE, handle.Result);
        }
        else
        {
            BroadcastManager.Broadcast((ushort)EBROADCAST.BIND_OR_UNBIND_LOGIN_PHONE, "");
        }
    }
    
    //游戏上传学习数据
    public static void UploadUserGameInfoDone(HttpHandle handle)
    {
        if (handle != null)
        {
            // Forwards the raw body, or "" when the handle is null.
            BroadcastManager.Broadcast((ushort)EBROADCAST.SENT_GAME_LEARN_INFO, handle.Result);
        }
        else
        {
            BroadcastManager.Broadcast((ushort)EBROADCAST.SENT_GAME_LEARN_INFO, "");
        }
    }
    
    // 解析订单信息
    public static void RequestPaymentData(HttpHandle handle)
    {
        Debug.Log("获取订单回调："+handle?.Result);
        if (handle != null)
        {
            if (handle.CustomParameter != null)
            {
                BroadcastManager.Broadcast((ushort)handle.CustomParameter, Decode(handle.Result));
            }
            else
            {
                Debug.LogError("RequestPaymentData : 未定义回调消息");
               
            }
        }
        else
        {
            // With a null handle nothing is broadcast, so listeners waiting on the caller's
            // message id get no reply on this path.
            Debug.LogError("RequestPaymentData : 网络请求回调handle为空");
        }
    }
    // 解析支付订单结果
    public static void RequestPaymentOrderPayed(HttpHandle handle)
    {
        // The handle is used without a null check, so this callback needs a non-null handle.
        // Success is judged from State rather than from the response status field.
        Debug.Log("验证订单回调："+handle.Result);
        if (handle.State == EHTTPHANDLESTATE.Succeed)
        {
            BroadcastManager.Broadcast((ushort)EBROADCAST.VERIFY_ORDER_DONE, handle.Result);
        }
        else
        {
            BroadcastManager.Broadcast((ushort)EBROADCAST.VERIFY_ORDER_DONE, "");
        }
    }

    // 解析是否已购买
    public static void RequesSectionPayed(HttpHandle handle)
    {
        if (handle != null)
        {
            Debug.Log("获取内容是否已购买回调：" + handle.Result);
            // The SKU id travels with the request as CustomParameter and is broadcast ahead of the
            // raw body, so listeners can match the reply to the item they asked about. A null
            // handle broadcasts nothing.
            string skuID = handle.CustomParameter as string;
            BroadcastManager.Broadcast((ushort)EBROADCAST.REQUEST_CHECK_CONTENT_BUY_DONE, skuID, handle.Result);
        }

    }
    
    public static void BindInviteCode(HttpHandle handle)
    {
        Debug.Log("绑定邀请码回调：" + handle?.Result);
        if (handle != null)
        {
             // Raw body on a response, or "" for a null handle.
             BroadcastManager.Broadcast((ushort)EBROADCAST.BIND_INVITE_CODE, handle.Result);
        }
        else
        {
            BroadcastManager.Broadcast((ushort)EBROADCAST.BIND_INVITE_CODE, "");
        }
    }
    //打开的应用使用哪个支付平台
    public static void DecodeApplePayInterface(HttpHandle handle)
    {
        if (handle != null)
        {
            XMDebug.Log("支付接口类型", handle.Result);
            if (TryGetResult(handle.Result, out Hashtable hash))
            {
                // Marked as loaded before the nested fields are checked. It stays true even when
                // "pay_type" is missing and the list is not replaced.
                ProxyNetData.Instance.ApplePayInterfaceInited = true;
                // This endpoint nests another object: the pay types live at data.result.pay_type,
                // not directly under data.
                hash = hash["result"] as Hashtable;
                ArrayList array = hash["pay_type"] as ArrayList; 
                if (array == null) return;
                List<int> chargeWays = new List<int>();
                for (int i = 0; i < array.Count; i++)
                {
                    // Each element is converted with Convert.ToInt32, so numbers and numeric
                    // strings both work.
                    chargeWays.Add(Convert.ToInt32(array[i]));
                }

                ProxyNetData.Instance.PayInterfaceInfoList = chargeWays; 
            }
        }
    }
    // 解析商品信息
    public static void DecodeProductInfo(HttpHandle handle)
    {
        if(handle!=null)
        {
            // Only a handle in the Succeeded state is parsed. Any other state leaves the product
            // list untouched.
            if (handle.State == EHTTPHANDLESTATE.Succeed)
            {
                ArrayList array = null;
                if (TryGetResult(handle.Result, out array))
                {
                    if (array != null)
                    {
                        
                        List<PaymentProductInfo> paymentInfoList = new List<PaymentProductInfo>();
                        for (int i = 0; i < array.Count; i++)
                        {
                            Hashtable data = array[i] as Hashtable;
                            PaymentProductInfo productInfo = new PaymentProductInfo(Convert.ToInt32(data["productid"]));
                            productInfo.Title = data["title"] as string;
                            // Each section value goes through Convert.ToInt32 and then ToString,
                            // so a numeric 12 and the text "12" both become "12". "sections" must
                            // be present as an array.
                            ArrayList array2 = data["sections"] as ArrayList;
                            productInfo.Sections = new string[array2.Count];
                            for (int j = 0; j < array2.Count; j++)
                            {
                                productInfo.Sections[j] = Convert.ToInt32(array2[j]).ToString();
                            }
                            productInfo.Discount = Convert.ToSingle(data["discount"]);
                            productInfo.Price = Convert.ToSingle(data["price"]);
                            productInfo.PriceLabel = data["price_label"] as string;
                            productInfo.PresentPrice = Convert.ToSingle(data["present_price"]);
                            productInfo.DiscountLabel = data["discount_label"] as string;
                            productInfo.PriceLabel1 = data["price_label1"] as string;
                            productInfo.PriceLabel2 = data["price_label2"] as string;
                            productInfo.Desc1 = data["desc1"] as string;
                            productInfo.Desc2 = data["desc2"] as string;
                            productInfo.Desc3 = data["desc3"] as string;
                            // Convert.ToBoolean accepts JSON booleans and numbers, where non-zero
                            // means true, and the strings "True"/"False". Text such as "1" throws.
                            productInfo.HadBuy = Convert.ToBoolean(data["is_buy"]);
                            productInfo.PermissionBuy = Convert.ToBoolean(data["permission_buy"]);
                            paymentInfoList.Add(productInfo);
                        }
                        // The full list, which may be empty for an empty array, goes to
                        // PaymentManager in one call.
                        PaymentManager.Instance.SetProductInfo(paymentInfoList);
                    }
                }
            }
        }
    }


    // 资源更新相关
    public static void DecodeResourceUrl(HttpHandle handle)
    {
        if(TryGetResult(handle.Result,out Hashtable hash))
        {
            string url = hash["url"] as string;
            XMDebug.Log("资源下载地址", handle.Result);
        }
    }

    // 服务端摄影棚数据
    // 请求学习记录用于摄影棚
    public static void DecodeLearnRecord(HttpHandle handle)
    {
        XMDebug.Log("请求Step数据回调：" + handle?.Result);
        if (handle != null)
        {
            if (TryGetResult(handle.Result, out ArrayList dataList))
            {
                // Every record is converted back into a JSON string, so listeners get a string[]
                // of JSON texts instead of Hashtables.
                string[] dataArray = new string[dataList.Count];
                for (int i = 0; i < dataList.Count; i++)
                {
                    dataArray[i] = MiniJsonExtensions.toJson(dataList[i] as Hashtable);
                }

                BroadcastManager.Broadcast((ushort)EBROADCAST.REQUEST_LEARN_RECORD_DONE, dataArray);
                return;
            }
            // The explicit type argument is needed because a bare null gives nothing to infer the
            // generic type from. It also keeps the message typed as string[], as on the success
            // path.
            BroadcastManager.Broadcast<string[]>((ushort)EBROADCAST.REQUEST_LEARN_RECORD_DONE, null);
            return;
        }
        BroadcastManager.Broadcast<string[]>((ushort)EBROADCAST.REQUEST_LEARN_RECORD_DONE, null);
    }
    //上传学习记录
    public static void DecodeSubmitLearnRecord(HttpHandle handle)
    {
        XMDebug.Log("上传Step数据回调：" + handle?.Result);
        if (handle != null)
        {
            if (TryGetResult(handle.Result, out Hashtable data))
            {
                // The data object is serialized back to JSON, so listeners get one string, or null
                // on failure.
                BroadcastManager.Broadcast((ushort)EBROADCAST.SUBMIT_LEARN_RECORD_DONE, MiniJsonExtensions.toJson(data));
                return;
            }

            BroadcastManager.Broadcast<string>((ushort)EBROADCAST.SUBMIT_LEARN_RECORD_DONE, null);
            return;
        }
        BroadcastManager.Broadcast<string>((ushort)EBROADCAST.SUBMIT_LEARN_RECORD_DONE, null);
    }
    //上传课次学习记录
    public static void DecodeSubmitTopicRecord(HttpHandle handle)
    {
        XMDebug.Log("上传Topic数据回调：" + handle?.Result);
        if (handle != null)
        {
            if (TryGetResult(handle.Result, out Hashtable data))
            {
                // Same contract as the step upload: a JSON string on success, otherwise null typed
                // as string.
                BroadcastManager.Broadcast((ushort)EBROADCAST.SUBMIT_TOPIC_RECORD_DONE, MiniJsonExtensions.toJson(data));
                return;
            }

            BroadcastManager.Broadcast<string>((ushort)EBROADCAST.SUBMIT_TOPIC_RECORD_DONE, null);
            return;
        }
        BroadcastManager.Broadcast<string>((ushort)EBROADCAST.SUBMIT_TOPIC_RECORD_DONE, null);
    }
    //请求课次记录
    public static void DecodeTopicRecord(HttpHandle handle)
    {
        XMDebug.Log("请求Topic数据回调：" + handle?.Result);
        if (handle != null)
        {
            if (TryGetResult(handle.Result, out Hashtable data))
            {
                // Success sends the data object as a JSON string. A failed parse or a null handle
                // sends a null string.
                BroadcastManager.Broadcast((ushort)EBROADCAST.REQUEST_TOPIC_RECORD_DONE, MiniJsonExtensions.toJson(data));
                return;
            }

            BroadcastManager.Broadcast<string>((ushort)EBROADCAST.REQUEST_TOPIC_RECORD_DONE, null);
            return;
        }
        BroadcastManager.Broadcast<string>((ushort)EBROADCAST.REQUEST_TOPIC_RECORD_DONE, null);
    }

    public static void DecodeRecordSaveTime(HttpHandle handle)
    {
        XMDebug.Log("服务端各关卡时间回调" + handle?.Result);
        // A null handle and a succeeded request take the first branch. Only a non-null handle that
        // did not succeed reaches FORCE_UPDATE_SAVETIME_REQUEST_DONE with false.
        if (handle == null || handle.State == EHTTPHANDLESTATE.Succeed)
        {
            if (handle != null)
            {
                // A succeeded request whose envelope fails the status check broadcasts nothing on
                // either message.
                if (TryGetResult(handle.Result, out ArrayList data))
                {
                    if (data != null)
                    {
                        // The ArrayList is passed on as parsed and is not converted to JSON text,
                        // unlike the learn-record handlers.
                        BroadcastManager.Broadcast((ushort)EBROADCAST.REQUEST_SAVETIME_DONE, data);
                    }
                    else
                    {
                        BroadcastManager.Broadcast<ArrayList>((ushort)EBROADCAST.REQUEST_SAVETIME_DONE, null);
                    }
                }
            }
            else
            {
                BroadcastManager.Broadcast<ArrayList>((ushort)EBROADCAST.REQUEST_SAVETIME_DONE, null);
            }
        }
        else
        {
            BroadcastManager.Broadcast((ushort)EBROADCAST.FORCE_UPDATE_SAVETIME_REQUEST_DONE, false);
        }
    }
    //上传答题音频
    public static void DecodeSubmitAudioFile(HttpHandle handle)
    {
        XMDebug.Log("上传答题音频回调：" + handle?.Result);
        if (handle != null)
        {
            if (TryGetResult(handle.Result, out Hashtable data))
            {
                // A JSON string of the upload reply on success, otherwise null.
                BroadcastManager.Broadcast((ushort)EBROADCAST.SUBMIT_AUDIO_DONE, MiniJsonExtensions.toJson(data));
                return;
            }
            BroadcastManager.Broadcast<string>((ushort)EBROADCAST.SUBMIT_AUDIO_DONE, null);
            return;
        }
        BroadcastManager.Broadcast<string>((ushort)EBROADCAST.SUBMIT_AUDIO_DONE, null);
    }

    //成就与任务相关
    public static void DecodeGetCourseBonus(HttpHandle handle)
    {
        // The handle is passed unchanged, null included. Parsing happens in ProxyLesson, not here.
        ProxyLesson.Instance.OnGetTopicBonus(handle);
    }

    public static void DecodeGetFirstShareBonus(HttpHandle handle)
    {
        // The handle is forwarded as is to ProxyPlayer, which handles the response.
        ProxyPlayer.Instance.SetFirstShareBonus(handle);
    }

    /// <summary>
    /// 任务界面
    /// </summary>
    /// <param name="handle"></param>

    public static void DecodeTaskBoardInfo(HttpHandle handle)
    {
        // The raw handle goes to ProxyTask, and the task proxy parses it.
        ProxyTask.Instance.OnGetTaskList(handle);
    }

    public static void DecodeTaskReward(HttpHandle handle)
    {
        ProxyTask.Instance.OnGetReword(handle);
    }

    public static void DecodeNotYetReceivedLevelReward(HttpHandle handle)
    {
        ProxyTask.Instance.OnGetLevelBonusInfo(handle);
    }

    public static void DecodeLevelReward(HttpHandle handle)
    {
        ProxyTask.Instance.OnGetLevelBonus(handle);
    }

    /// <summary>
    /// 兑换物品界面
    /// </summary>
    /// <param name="handle"></param>
    
    public static void DecodeStoreInfo(HttpHandle handle)
    {
        // The raw handle is forwarded to ProxyStore. The two methods that follow do the same for
        // exchange and use results.
        ProxyStore.Instance.OnGetStoreInfo(handle);
    }
   
    public static void DecodeExchangeHeadWear(HttpHandle handle)
    {
        ProxyStore.Instance.OnExchangeResult(handle);
    }

    public static void DecodeUseHeadWear(HttpHandle handle)
    {
        ProxyStore.Instance.OnUseDressResult(handle);
    }


    //单词城堡相关
    public static void DecodeWordCastleThemeListInfo(HttpHandle handle)
    {
        if (handle != null)
        {
        
            Debug.Log("DecodeWordCastleThemeListInfo:"+Decode(handle.Result));
            if (TryGetResult(handle.Result, out Hashtable data))
            {
               
                ProxyWordCastle.Instance.DecodeThemeList(data);
                return;
            }
            // A failed parse or a null handle still calls DecodeThemeList, with null, so the word
            // castle proxy must treat null as "no data".
            ProxyWordCastle.Instance.DecodeThemeList(null);
            return;
        }

        ProxyWordCastle.Instance.DecodeThemeList(null);
    }

    public static void DecodeWordCastleListInfo(HttpHandle handle)
    {
        if (handle != null)
        {
            Debug.Log("DecodeWordList "+Decode(handle.Result));
            if (TryGetResult(handle.Result, out Hashtable data))
            {
                ProxyWordCastle.Instance.DecodeWordList(data);
                return;
            }

            // Same null-on-failure contract as the theme list.
            ProxyWordCastle.Instance.DecodeWordList(null);
            return;
        }
    
        ProxyWordCastle.Instance.DecodeWordList(null);
    }

    public static void DecodeWordCastleTaskInfo(HttpHandle handle)
    {
    }
    //绘本相关
    /// <summary>
    /// 绘本主题
    /// </summary>
    /// <param name="handle"></param>
    public static void DecodePictureBookThemeInfo(HttpHandle handle)
    {
        if (handle != null)
        {
            // Theme data is an array, so the ArrayList overload is used. Unlike the word castle
            // handlers, a null handle makes no call at all.
            if (TryGetResult(handle.Result, out ArrayList result))
            {
                ProxyPictureBook.Instance.DecodeThemeInfo(result);
                return;
            }

            ProxyPictureBook.Instance.DecodeThemeInfo(null);
        }
    }

    /// <summary>
    /// 绘本列表
    /// </summary>
    /// <param name="handle"></param>
    public static void DecodePictureBookListInfo(HttpHandle handle)
    {
        if (handle != null)
        {
          
            // A failed parse passes null to DecodeItemList. A null handle makes no call.
            if (TryGetResult(handle.Result, out Hashtable result))
            {
                
                ProxyPictureBook.Instance.DecodeItemList(result);
                return;
            }
        
            ProxyPictureBook.Instance.DecodeItemList(null);
        }
    }

    /// <summary>
    /// 绘本详情
    /// </summary>
    /// <param name="handle"></param>
    public static void DecodePictureBookInfo(HttpHandle handle)
    {
        if (handle != null)
        {
            Debug.Log(handle.Result);
            // A failed parse passes null to DecodePictureBookDetails. A null handle makes no call.
            if (TryGetResult(handle.Result, out Hashtable result))
            {
                ProxyPictureBook.Instance.DecodePictureBookDetails(result);
                return;
            }

            ProxyPictureBook.Instance.DecodePictureBookDetails(null);
        }
    }

    public static void DecodePictureView(HttpHandle handle)
    {
    }

    public static void DecodePictureTask(HttpHandle handle)
    {
    }

    //  绘本分享
    public static void DecodePictureShareInfo(HttpHandle handle)
    {
        if (handle != null)
        {
            // Share info is forwarded only on success. Neither failures nor a null handle notify
            // ProxyPictureBook.
            if (TryGetResult(handle.Result, out Hashtable data))
            {
                ProxyPictureBook.Instance.DecodeShareInfo(data);
            }
        }
    }

    /////////////////////////////////////////
    private static bool TryGetResult(this string sourceData, out Hashtable hash)
    {
        // Expects the envelope {"status", "msg", "data"}. For example,
        // {"status":1,"msg":"ok","data":{"url":"x"}} returns true with hash = {"url":"x"}, while
        // {"status":0,"msg":"fail"} logs "error code: 0 fail" and returns false. The two overloads
        // differ only in the out type, so the caller's declared out variable picks which one runs.
        bool ret = false;
        hash = null;
        try
        {
          
            string result = sourceData;
            
            result = Decode(result);
            hash = MiniJSON.jsonDecode(result) as Hashtable;
            if (hash != null)
            {
                // A missing status converts to 0 and is treated as an error. Non-numeric text
                // throws and is caught below.
                int status = Convert.ToInt32(hash["status"]);
                string msg = hash["msg"] as string;
                if (status == 1)
                {
                    if (hash.ContainsKey("data"))
                    {
                        ret = true;
                        // hash now holds the data object. It is null when "data" is not an object
                        // even though ret is true, which is why callers check hash again.
                        hash = hash["data"] as Hashtable;
                    }
                }
                else
                {
                    Debug.Log("error code: " + status + " " + msg);
                }
            }
            // When false is returned, hash may still hold the whole envelope, not null, so callers
            // must use it only after a true result.
            return ret;
        }
        catch (Exception e)
        {
            
            // Parse and conversion errors are logged and reported as false, not rethrown.
            Debug.LogError(e.Message);
           ret = false;
           return ret;
        }
    }
    private static bool TryGetResult(this object sourceData, out ArrayList list)
    {
        bool ret = false;
        list = null;
        try
        {
            // The cast to string throws for non-string input, and that exception is caught below
            // and returns false.
            Hashtable result = MiniJSON.jsonDecode(Decode((string)sourceData)) as Hashtable;
            if (result != null)
            {
                int status = Convert.ToInt32(result["status"]);
                string msg = result["msg"] as string;
                if(status == 1)
                {
                    if (result.ContainsKey("data"))
                    {
                        ret = true;
                        // The list is null when "data" is not an array even though ret is true.
                        // Callers such as DecodeDiscoverList and DecodeProductInfo check for that.
                        list = result["data"] as ArrayList;
                    }
                    
                }             
                else
                {
                    Debug.Log("error code: " + status + " " + msg);
                }
            }
            return ret;
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            ret = false;
            return ret;
        }
    }

    public static string Decode(string s)
    {
        if(s != null)
        {
            // 先将unicode转为正常字符串
            string outStr = Regex.Replace(s, @"(\\u|\\\\u)([0-9a-f]{4})", m => ((char)Convert.ToInt32(m.Groups[2].Value, 16)).ToString());
            Console.WriteLine(outStr);
            return outStr;
        } else
        {
            // A null input comes back as null, not as an empty string.
            return s;
        }
    }
    
    //返回机器编码数据
    public static string Encode(string s)
    {
        StringBuilder sb = new StringBuilder();
        // Every UTF-8 byte is escaped, ASCII letters included. Convert.ToString(b, 16) gives
        // lowercase hex without zero padding. For example, "A" gives "%41", while a newline byte
        // 0x0A gives "%a". s must not be null, because GetBytes throws on null.
        byte[] byStr = System.Text.Encoding.UTF8.GetBytes(s);
        for (int i = 0; i < byStr.Length; i++)
        {
            sb.Append(@"%" + Convert.ToString(byStr[i], 16));
        }

        return (sb.ToString());
    }
    
    public static string AESEncryptAndEncode(string s)
    {
        // Null or empty input returns "" without calling the encryptor.
        if (string.IsNullOrEmpty(s))
        {
            return "";
        }
        // The encrypted text from AESEncryptor.AESEncrypt_net is percent-escaped byte by byte by
        // Encode before it is returned.
        return CmdRequestData.Encode(AESEncryptor.AESEncrypt_net(s));

    }
}
