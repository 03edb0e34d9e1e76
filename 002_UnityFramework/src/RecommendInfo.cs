/*
 * Mostly plain field containers for recommendation, advert, navigation, share, version, privacy
 * and product data. RecommendInfo also fetches its picture: it looks for a cached file named after
 * the URL's last segment and otherwise starts one HTTP download through NetworkManager. Callbacks
 * waiting on the same file share that download and are all answered in RequestPic. PopAdInfo picks
 * which of its PopAd entries applies from the current player's payment, trial and first-launch
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

/// <summary>
/// 其它推薦APP資訊
/// </summary>
public class AppRecommend
{
    public string SubTitle;
    public int ShowNumber;
    public List<MoreAppRecommend> Apps;

    /// <summary>
    /// Apps starts empty, so callers can add entries without a null check.
    /// </summary>
    public AppRecommend(string subTit, int showNum)
    {
        SubTitle = subTit;
        ShowNumber = showNum;
        Apps = new List<MoreAppRecommend>();
    }
}
/// <summary>
/// 推薦資訊
/// </summary>
public class RecommendInfo
{
    public int Id;                                      //ID
    public string Type;                                 //類型
    public string Title;                                //標題
    public string Info;                                 //資訊
    public string ReadCount;                            //閱讀數量
    public string ImageURL;                             //小圖URL
    public ERECOMMENDTYPE ErecommendType;               //推廣標籤
    public string URL;                                  //連結URL
    public string PackageName;                          //包名 -> 判断是否已安装应用
    public enum ERECOMMENDTYPE
    {
        None    = 0,
        New     = 1,//新
        Hot     = 2,//热
        Rec     = 3,//荐
        Hd      = 4,//高清
        Free    = 5,//免费
    }

    /// <summary>
    /// 獲取圖片
    /// </summary>
    /// <param name="callBack"></param>
    public void GetPic( Callback<Texture2D> callBack )
    {
        if ( ImageURL == null )
        {
            if ( callBack != null )
            {
                callBack( null );
            }
        }
        else
        {
            GetPic( ImageURL, callBack );
        }
    }
    /// <summary>
    /// Pending callbacks per cache file name for this instance. An entry exists only while a
    /// download started with a non-null callback is in flight, and RequestPic removes it when that
    /// download ends.
    /// </summary>
    private Dictionary<string, Callback<Texture2D>> _loadPicCallBack = new Dictionary<string, Callback<Texture2D>>();
    public void GetPic(string url, Callback<Texture2D> callBack)
    {

        // The cache file name is the text after the last '/', so "a/b/c.png" is stored as "c.png".
        // Two URLs ending in the same segment share one cache file and one pending entry.
        string[] stringList = url.Split('/');
        if (stringList.Length == 0)
        {
            if (callBack != null)
            {
                callBack(null);
            }
            return;
        }
        string fileName = stringList[stringList.Length - 1];
        Texture2D tex = FileTool.LoadTextureFile(Define_Path.NetPicSavePath, fileName);
        if (tex != null)
        {
            // A loaded texture 8 pixels wide or narrower is not accepted. Its file is deleted, and
            // the recursive call then finds no file and downloads it again.
            if (tex.width > 8)
            {
                if (callBack != null)
                {
                    callBack(tex);
                }
            }
            else
            {
                FileTool.DeleteFile(Define_Path.NetPicSavePath, fileName);
                GetPic(url, callBack);
            }
        }
        else
        {
            if ( callBack != null )
            {
                // A later request for a file already downloading joins the pending delegate
                // instead of starting a second download. RequestPic then calls every joined
                // callback, in the order they were added.
                if (_loadPicCallBack.ContainsKey(fileName))
                {
                    _loadPicCallBack[fileName] = (Callback<Texture2D>) System.Delegate.Combine(_loadPicCallBack[fileName], callBack);
                }
                else
                {
                    _loadPicCallBack.Add(fileName, callBack);
                    Debug.Log("下载图片："+url);
                    HttpHandle handle = new HttpHandle(url, RequestPic, EHTTPACTIONHANDLETYPE.LoadFile);
                    handle.FileName = fileName;
                    handle.Path = Define_Path.NetPicSavePath;
                    NetworkManager.Instance.HttpAction(handle);
                }
            }
            else
            {
                Debug.Log("下载图片：" + url);
                HttpHandle handle = new HttpHandle(url, RequestPic, EHTTPACTIONHANDLETYPE.LoadFile);
                handle.FileName = fileName;
                handle.Path = Define_Path.NetPicSavePath;
                NetworkManager.Instance.HttpAction(handle);
            }

        }
    }
    /// <summary>
    /// Completion handler for downloads started by GetPic. On success it reads the saved file and
    /// invokes the combined callbacks once. It then removes the entry, so the next GetPic reads
    /// from the cache.
    /// </summary>
    private void RequestPic(HttpHandle handle)
    {
        if (handle != null && handle.State == EHTTPHANDLESTATE.success)
        {
            Texture2D texture = FileTool.LoadTextureFile(Define_Path.NetPicSavePath, handle.FileName);
            if (_loadPicCallBack.ContainsKey(handle.FileName))
            {
                // The texture is passed on as loaded, which can be null if the saved file cannot
                // be read.
                _loadPicCallBack[handle.FileName](texture);
                _loadPicCallBack.Remove(handle.FileName);
            }
        }
        else
        {
            Debug.LogError("加载图片失败 URL = " + ImageURL);
            if (_loadPicCallBack.ContainsKey(handle.FileName))
            {
                _loadPicCallBack[handle.FileName](null);
                _loadPicCallBack.Remove(handle.FileName);
            }
            FileTool.DeleteFile(Define_Path.NetPicSavePath, handle.FileName);
        }
    }
}

public class DiscoveryInfo : RecommendInfo
{
    public string InsideUrl;      //站內圖片URL
    public string LinkType;     //連接類型
    
    public string Stat;           // 數據統計
    public string Urlbak;
}

public class ParentCenterAd
{
    /// <summary>
    /// 宠爸管我的推荐 
    /// </summary>
    public RecommendInfo MyAD;
    /// <summary>
    /// 宠爸管报告推荐
    /// </summary>
    public RecommendInfo ReportAD;
    /// <summary>
    /// 宠爸管关于我们推荐
    /// </summary>
    public RecommendInfo AboutUsAD;
    /// <summary>
    /// 宠爸管关于我们品牌推荐
    /// </summary>
    public RecommendInfo AboutUsBrandAD;
    /// <summary>
    /// 宠爸管app介绍推荐
    /// </summary>
    public NavigationSwitch AppIntroAD;
    /// <summary>
    /// 宠爸管公司介绍推荐
    /// </summary>
    public NavigationSwitch CompanyIntroAD;
    
    //判断是否是同一类型的table 存放的都是下面的数据格式
    public bool CheckAdInfo(Hashtable hashtable)
    {
        if (hashtable == null)
        {
            return false;
        }
        if (!hashtable.ContainsKey("url") || !hashtable.ContainsKey("pic") || !hashtable.ContainsKey("title"))
        {
            return false;
        }
        
        if (string.IsNullOrEmpty((hashtable["url"] as string))||string.IsNullOrEmpty((hashtable["pic"] as string))||string.IsNullOrEmpty((hashtable["title"] as string)))
        {
            return false;
        }
      
        return true;
    }
    //方法处理
    public void SetAdInfo(Hashtable hashtable, RecommendInfo info)
    {
        info.Title = (hashtable["title"] as string);
        info.URL = (hashtable["url"] as string);
        info.Type = (hashtable["type"] as string);
        info.ImageURL = (hashtable["pic"] as string);
    }
}

public class StartAdInfo : RecommendInfo
{
    public string SmallPicURL;
    public string MiddlePicURL;
    public string BigPicURL;
}

public class ShareInfo : RecommendInfo
{
    public string DownLoadQRURL;
    public string WechatQRURL;

    /// <summary>
    /// Builds the local path of the cached picture from the same last-segment file name GetPic
    /// uses. The save path and file name are joined directly, with no separator added.
    /// </summary>
    public string ImagePath()
    {
        string[] stringList = ImageURL.Split('/');
        if (stringList.Length == 0)
        {
            return "";
        }

        string fileName = stringList[stringList.Length - 1];
        return Define_Path.NetPicSavePath + fileName;

    }
}

public class NavigationSwitch : RecommendInfo
{
    public bool bSwitch;
    public string link;
    public string desc;
}
public class Navigation
{
    public NavigationSwitch indexCartoon;
    public NavigationSwitch indexActivity;
    public NavigationSwitch indexBuy;
    public NavigationSwitch studyShare;
    public NavigationSwitch parkGameLink;
    public NavigationSwitch parkCartoonLink;
    public NavigationSwitch parentShareRecord;
    public NavigationSwitch parentShareFriends;
    public NavigationSwitch iosGoodEnter;
    public NavigationSwitch parentMore;//宠爸管
	public NavigationSwitch visitorLogin;// 體驗直接進遊戲
	public NavigationSwitch couponCheck;//優惠券資格查询
}


public class PopAdInfo
{
    public PopAd already_buy;
    public PopAd not_buy;
    public PopAd all;
    public PopAd newuser;
    public PopAd in_experiencedate_notbuy;
    public PopAd experiencedate_due_notbuy;
    public List<RecommendInfo> activity;

    /// <summary>
    /// Checks run in order, and the first match wins. If PrivacyPush is off, the result is not_buy.
    /// If ExperienceDueDate is -1, the result is already_buy when a section is paid, else newuser
    /// on first launch, else not_buy. Otherwise it is already_buy for full product permission, then
    /// newuser on first launch, then in_experiencedate_notbuy during the trial, and
    /// experiencedate_due_notbuy after it. The "all" and "activity" fields are never chosen here.
    /// </summary>
    public PopAd GetCurrentTypePopAd()
    {
        PopAd ad = null;

        if (!ProxyPlayer.Instance.UserAccountInfo.GameInfo.PrivacyPush)
        {
            ad = not_buy;
        }
        else if (ProxyPlayer.Instance.UserAccountInfo.GameInfo.ExperienceDueDate == -1)
        {
            if (ProxyPlayer.Instance.CheckSectionPayed())
            {
                ad = already_buy;
            }
            else if(ProxyPlayer.Instance.IsFirstTimeOpenApplication)
            {
                ad = newuser;
            }
            else
            {
                ad = not_buy;
            }
        }
        else if (ProxyPlayer.Instance.ProductPermission == UserProductPermissionType.All)
        {
            ad = already_buy;
        }
        else if (ProxyPlayer.Instance.IsFirstTimeOpenApplication)
        {
            ad = newuser;
        }
        else if (ProxyPlayer.Instance.IsInExperienceDate())
        {
            ad = in_experiencedate_notbuy;
        }
        else
        {
            ad = experiencedate_due_notbuy;
        }

        return ad;
    }

    /// <summary>
    /// Returns the chosen ad's number, or 0 when no ad applies or that field is null.
    /// </summary>
    public int GetShowTimes()
    {
        int count = 0;
        PopAd ad = GetCurrentTypePopAd();
        if (ad != null)
        {
            count = ad.number;
        }
        return count;
    }
}

public class PopAd : RecommendInfo
{
    public string imagetype;
    public float time;
    /// <summary>
    /// Read by GetShowTimes as the show count for this ad.
    /// </summary>
    public int number;
    public string VideoURL;
}

public class VerUpInfo
{
    public string URL;
    public string Version;          //版本
    public bool Force;             //强制
    public string Intro;              //简介
}

public class PrivacyInfo
{
    public bool Popup;                  //弹窗开关
    public string Privacy_url;          //隐私URL
    public string Protocol_url;         //协议URL
    public string Version;              //版本
}

/// <summary>
/// 關於我們資料
/// </summary>
public class AboutusInfo : RecommendInfo
{
    public string Page1ImageUrl;
    public string DownLoadQRURL;
    public string WechatQRURL;
}

/// <summary>
/// 其它推薦app資料
/// </summary>
public class MoreAppRecommend : RecommendInfo
{
    public string AppStoreUrl;
}

/// <summary>
/// 商品資料
/// </summary>
public class ProductInfo
{
    public string OriPrice;             //原价
    public string CurPrice;             //现价
}

public class LearningParadiseInfo
{
    public bool AnimaCityShow;      //動畫動物屋开关
    public bool GameRoomShow;       //遊戲光驿开关
    public string AnimaCityUrl;     //動畫動物屋链接
    public string GameRoomUrl;      //游戏光驿链接
}
