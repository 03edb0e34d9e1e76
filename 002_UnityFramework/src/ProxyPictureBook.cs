/*
 * Keeps the picture-book data for the app as a lazily created singleton: the theme list, item
 * arrays per theme, book details, a share picture URL, the ids of books unlocked by sharing, and
 * records of downloaded asset bundles. Requests work in two halves: a Request method stores the
 * caller's callback in a field or in a dictionary keyed by id, then starts a ProxyNetData call.
 * Later the matching Decode method parses the response Hashtable or ArrayList, caches the result,
 * calls the stored callbacks and clears them. Init must run before any request or decode, and
 * PreLoad runs it when needed. Dispose saves the share-unlocked ids and tears the instance down.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityFramework;
using UnityEngine;
using DG.Tweening;

public class ProxyPictureBook : ProxyBase
{
    /// <summary>
    /// Folder for downloaded picture-book bundles: the persistent data path, then the platform
    /// folder, then "picturebook/". RemoveABResOverdue deletes "&lt;ResName&gt;.assetbundle" files
    /// from it.
    /// </summary>
    public static readonly string NetPBAssetBundleSavePath = Application.persistentDataPath + "/" + Define_Path.Platform + "/picturebook/";

    private static ProxyPictureBook _instance;
    private const string PicBookResourceInfoKey = "PicBookResourceInfoList";
    /// <summary>
    /// Created on first access. Dispose sets _instance to null, so the next access builds a new
    /// object that must be initialised again.
    /// </summary>
    public static ProxyPictureBook Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = new ProxyPictureBook();
            }
            return _instance;
        }
    }

    private PicBookShareInfo _shareInfo;
    /// <summary>
    /// Stays null until DecodeShareInfo receives a response that contains "share_pic".
    /// </summary>
    public PicBookShareInfo SharePicInfo
    {
        get
        {
            return _shareInfo;
        }
    }

    //获取当前显示的绘本
    private PictureBookItemInfo _curSelectBookInfo;
    public PictureBookItemInfo CurSelectBookInfo
    {
        get { return _curSelectBookInfo; }
        set { _curSelectBookInfo = value; }
    }

    //是否有会员，或者试听
    public bool IsAllUnlock
    {
        // DecodeItemList uses this to mark every freshly parsed item unlocked, whatever the
        // server's "free" flag says.
        get
        {
            if(ProxyPlayer.Instance.CheckSectionPayed() || ProxyPlayer.Instance.IsInExperienceDate())
            {
                return true;
            }

            return false;
        }
    }

    //解锁全部
    public void UnlockAllPicBooks()
    {
        // Only touches items already cached in _themeId2ItemInfoArray. Lists decoded later get
        // their unlock state from DecodeItemList instead.
        foreach(int themeId in _themeId2ItemInfoArray.Keys)
        {
            PictureBookItemInfo[] bookInfos = _themeId2ItemInfoArray[themeId];
            foreach(var info in bookInfos)
            {
                info.Unlock = true;
            }
        }
    }

    #region 初始化数据

    /// <summary>
    /// Lets PreLoad skip Init once it has run. Dispose resets it.
    /// </summary>
    private bool _isInit = false;
    public bool HasMobileNetworkTip = false;
    /// <summary>
    /// When true, DecodeItemList swaps the server response for the data built by GenerateData.
    /// </summary>
    public bool IsTest;

    protected ProxyPictureBook() : base(EPROXYTYPE.ProxyPictureBook) { }

    /// <summary>
    /// Creates every container that the request and decode methods use without a null check, then
    /// loads the share-unlocked ids from PlayerPrefs. _themeHashtable is not created here;
    /// GenerateData creates it.
    /// </summary>
    protected override void Init()
    {
        base.Init();

        _pbThemeList = new List<PictureBookThemeInfo>();
        _themeId2ItemInfoArray = new Dictionary<int, PictureBookItemInfo[]>();
        _themeId2RequestListCallback = new Dictionary<int, Callback<PictureBookItemInfo[]>>();
        _pictureBookDetailList = new List<PictureBookDetails>();
        _bookId2RequestListCallback = new Dictionary<int, Callback<PictureBookDetails>>();
        _picBookResourceInfoList = new List<PicBookResourceInfo>();

        GetFreeBookIdList();

        _isInit = true;
    }

    protected override void End()
    {
        base.End();
    }

    public void Dispose()
    {
        // Runs first, while _unlockBookIdList still holds this session's ids, so they survive into
        // the next instance.
        SaveFreeBookId();

        _pbThemeList = null;
        _requestThemeInfoCallback = null;
        _themeId2RequestListCallback = null;
        _pictureBookDetailList = null;
        _bookId2RequestListCallback = null;
        _instance = null;
        _isInit = false;
        HasMobileNetworkTip = false;
        if(_shareInfo != null)
        {
            _shareInfo.Dispose();
        }

        // Disposes every cached item before the dictionary is dropped.
        foreach (int themeId in _themeId2ItemInfoArray.Keys)
        {
            PictureBookItemInfo[] itemInfos = _themeId2ItemInfoArray[themeId];
            foreach (var info in itemInfos)
            {
                info.Dispose();
            }
        }
        _themeId2ItemInfoArray = null;

        base.Dispose();

        // Frees Unity assets that nothing references any more, such as textures held by the
        // disposed items.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 预加载数据，获取专题和默认专题里的绘本数据
    /// </summary>
    public void PreLoad(Callback<bool> callback)
    {
        // Lazy initialisation, so PreLoad can be the first call made on a fresh instance.
        if(!_isInit)
        {
            Init();
        }

        //先清除以前的数据信息
        if(_pbThemeList.Count > 0)
        {
            _pbThemeList.Clear();
        }

        //超时的话提示
        Coroutine requestCor = null;

        // Success path. It ignores the item array it receives, stops the timeout coroutine so the
        // failure branch cannot run as well, and reports true.
        Callback<PictureBookItemInfo[]> itemInfoArrayCallback = new Callback<PictureBookItemInfo[]>((itemInfos) =>
        {
            if(requestCor != null)
            {
                Client.Instance.StopCoroutine(requestCor);
            }

            if(callback != null)
            {
                callback(true);
            }
        });

        Callback<PictureBookThemeInfo[]> themeInfoArrayCallback = null;
        //获取绘本专题数组列表,等绘本专题的数据列表回来后，再请求绘本列表
        if (_pbThemeList.Count == 0)
        {
            // DecodeThemeInfo has already appended the server themes to _pbThemeList by the time
            // this runs. The insert therefore puts theme 0 in front: server themes 3 and 7 give
            // the list [0, 3, 7]. Items for theme 0 are then requested.
            themeInfoArrayCallback = new Callback<PictureBookThemeInfo[]>((array) =>
            {
                //人为添加一个推荐专题
                PictureBookThemeInfo recommendThemeInfo = new PictureBookThemeInfo();
                recommendThemeInfo.ThemeId = 0;
                recommendThemeInfo.Title = "推荐";
                _pbThemeList.Insert(0, recommendThemeInfo);

                //测试用
                if (IsTest)
                {
                    // Runs after theme 0 is inserted, so the fake data also covers theme 0.
                    GenerateData();
                }

                RequestItemDataArray(0, itemInfoArrayCallback);
            });

            RequestThemeDataArray(themeInfoArrayCallback);
        }
        else
        {
            RequestItemDataArray(_pbThemeList[0].ThemeId, itemInfoArrayCallback);
        }

        // Failure path for when Util.Delay fires first. It removes both pending callbacks so a
        // late response cannot report success as well, shows a toast and passes false. Only the
        // callback for theme 0 is removed, which matches the request made above.
        requestCor = Util.Delay(Client.Instance, 4, () =>
        {
            RemoveThemeDataArrayCallback(themeInfoArrayCallback);
            RemoveItemDataArrayCallback(0, itemInfoArrayCallback);
            Toast.Show("请求超时!");
            if(callback != null)
            {
                callback(false);
            }
        },true);
    }

    /// <summary>
    /// Maps each theme id to a fake response Hashtable. Only GenerateData fills it.
    /// </summary>
    private Hashtable _themeHashtable;

    //生成测试数据
    public void GenerateData()
    {
        if (_themeHashtable != null)
        {
            _themeHashtable = null;
        }
        _themeHashtable = new Hashtable();
        for (int i = 0; i < _pbThemeList.Count; i++)
        {
            // Unity's integer Random.Range excludes its upper bound, so each theme gets between 5
            // and 14 items.
            Hashtable itemHashtable = GenerateThemeData(_pbThemeList[i], UnityEngine.Random.Range(5, 15));
            _themeHashtable.Add(_pbThemeList[i].ThemeId, itemHashtable);
        }
    }

    public Hashtable GetThemePageHash(int themeid)
    {
        // Walks the keys one by one. It returns the whole fake response, including status and msg;
        // DecodeItemList then unwraps "data" itself.
        foreach (int key in _themeHashtable.Keys)
        {
            if (themeid == key)
            {
                return _themeHashtable[key] as Hashtable;
            }
        }
        return null;
    }
    
    //生成特定的数据
    private Hashtable GenerateThemeData(PictureBookThemeInfo themeInfo,int count)
    {
        Hashtable hash1 = new Hashtable();
        hash1.Add("status", 1);
        hash1.Add("msg", "获取成功");

        Hashtable hash2 = new Hashtable();

        Hashtable hash3 = new Hashtable();
        hash3.Add("id", themeInfo.ThemeId);
        hash3.Add("title", themeInfo.Title);

        hash2.Add("theme", hash3);
        hash2.Add("next_page", 0);

        ArrayList list = new ArrayList();
        for (int i = 0; i < count; i++)
        {
            Hashtable hashitem = new Hashtable();
            
            hashitem.Add("id", themeInfo.ThemeId + count);
            hashitem.Add("theme_id", themeInfo.ThemeId);
            hashitem.Add("title", themeInfo.Title);
            hashitem.Add("pic", "http://t.server.example/xyyApp/?r=api&m=pictureBook&ac=list&client=android&v=1.0.0");
            
            string type;

            if(i == 0)
            {
                type = RecommendInfo.ERECOMMENDTYPE.Free.ToString();
            }
            else
            {
                type = RecommendInfo.ERECOMMENDTYPE.New.ToString();
            }

            hashitem.Add("type", type);

            list.Add(hashitem);
        }
        hash2.Add("list", list);

        hash1.Add("data", hash2);

        return hash1;
    }

    public void TestInit()
    {
        // Init is called directly, so any data already held is replaced by empty containers.
        Init();
        IsTest = true;
    }
    #endregion

    #region 免费绘本数据

    /// <summary>
    /// Ids of books unlocked through sharing. It is stored as JSON in PlayerPrefs under
    /// UnlockBookList, and AddFreeBook adds to it.
    /// </summary>
    private List<int> _unlockBookIdList;

    //判断某本绘本是否解锁
    public bool IsUnlockByShare(int bookId)
    {
        // A linear scan over the share-unlocked ids. A book unlocked by membership or by the
        // server's "free" flag does not count here.
        for(int i = 0;i < _unlockBookIdList.Count; i++)
        {
            if(_unlockBookIdList[i] == bookId)
            {
                return true;
            }
        }
        return false;
    }

    public void ClearFreeBookData()
    {
        // Only the in-memory list changes. PlayerPrefs catches up when Dispose calls
        // SaveFreeBookId.
        while(_unlockBookIdList.Count > 0)
        {
            _unlockBookIdList.RemoveAt(0);
        }
    }

    private void GetFreeBookIdList()
    {
        if (PlayerPrefs.HasKey(UnlockBookList))
        {
            string json = PlayerPrefs.GetString(UnlockBookList);
            // JsonUtility cannot read a bare List at the top level, so the ids are wrapped in
            // SerializationList.
            SerializationList<int> list = JsonUtility.FromJson<SerializationList<int>>(json);
            _unlockBookIdList = list.ToList();
        }

        else
        {
            _unlockBookIdList = new List<int>();
        }

    }

    private bool IsBookUnlock(int bookId)
    {
        for(int i = 0; i < _unlockBookIdList.Count; i++)
        {
            if(_unlockBookIdList[i] == bookId)
            {
                return true;
            }
        }

        return false;
    }

    //剩余解锁绘本张数
    public int UnlockFreeChanceLimit()
    {
        // There are five share unlocks in all. With 3 used it returns 2, and with 7 it returns 0
        // rather than a negative number. AddFreeBook does not check this limit itself.
        if(_unlockBookIdList.Count >= 5)
        {
            return 0;
        }

        return 5 - _unlockBookIdList.Count;
    }

    //添加解锁的绘本
    public void AddFreeBook(PictureBookItemInfo itemInfo)
    {
        //先判断本次分享的绘本是否已经在解锁队列中了
        for (int i = 0; i < _unlockBookIdList.Count; i++)
        {
            if(_unlockBookIdList[i] == itemInfo.Id)
            {
                return;
            }
        }

        // The book is marked both in its own theme's array and in theme 0's array, because the
        // same book can appear in both lists. If neither is cached, only the id is stored, and
        // DecodeItemList applies it later through IsBookUnlock.
        if(_themeId2ItemInfoArray.ContainsKey(itemInfo.ThemeId))
        {
            PictureBookItemInfo[] itemInfoArray = _themeId2ItemInfoArray[itemInfo.ThemeId];

            for(int i = 0;i < itemInfoArray.Length; i++)
            {
                if(itemInfoArray[i].Id == itemInfo.Id)//在本专题里面找到了
                {
                    itemInfoArray[i].Unlock = true;
                    break;
                }
            }
        }

        if(_themeId2ItemInfoArray.ContainsKey(0))
        {
            PictureBookItemInfo[] itemInfoArray = _themeId2ItemInfoArray[0];

            for (int i = 0; i < itemInfoArray.Length; i++)
            {
                if (itemInfoArray[i].Id == itemInfo.Id)//在本专题里面找到了
                {
                    itemInfoArray[i].Unlock = true;
                    break;
                }
            }
        }

        _unlockBookIdList.Add(itemInfo.Id);
    }
    #region 键值相关，应用层使用

    private const string UnlockBookList = "UnlockBookList";

    /// <summary>
    /// Dispose is the only caller, so ids added in a session that is never disposed are not
    /// written.
    /// </summary>
    private void SaveFreeBookId()
    {
        if(_unlockBookIdList != null)
        {
            string json = JsonUtility.ToJson(new SerializationList<int>(_unlockBookIdList));
            PlayerPrefs.SetString(UnlockBookList, json);
        }
    }

    #endregion

    #endregion

    #region 请求分享缩略图
    /// <summary>
    /// Callbacks added here stay after they fire. Every later DecodeShareInfo calls them again
    /// until RemoveShareInfoCallback removes them.
    /// </summary>
    private Callback<bool> _requestShareUrlCallback;

    public void GetSharePicInfo(Callback<bool> callback)
    {
        // Each call starts a new network request, even if one is already pending.
        ProxyNetData.Instance.GetPictureShareInfo();
        _requestShareUrlCallback += callback;
    }

    public void DecodeShareInfo(Hashtable hashtable)
    {
        // A response without "share_pic" leaves _shareInfo unchanged and calls no callback, so
        // callers never get false from this path.
        if (hashtable.ContainsKey("share_pic"))
        {
            if (_shareInfo == null)
            {
                _shareInfo = new PicBookShareInfo();
            }
            _shareInfo.SharePicUrl = hashtable["share_pic"].ToString();
            if (_requestShareUrlCallback != null)
            {
                _requestShareUrlCallback(true);
            }
        }
    }

    public void RemoveShareInfoCallback(Callback<bool> callback)
    {
        if(_requestShareUrlCallback != null)
        {
            _requestShareUrlCallback -= callback;
        }
    }
    #endregion

    #region 请求主题列表数据
    
    private List<PictureBookThemeInfo> _pbThemeList;

    public PictureBookThemeInfo[] ThemeDataArray
    {
        get
        {
            if (_pbThemeList == null) return null;
            // Returns a copy, so callers cannot change _pbThemeList through it.
            return _pbThemeList.ToArray();
        }
    }
    //请求数据
    private Callback<PictureBookThemeInfo[]> _requestThemeInfoCallback;

    /// <summary>
    /// Joins calls made at the same time: only the caller that finds _requestThemeInfoCallback null
    /// starts the network call, and later callers are chained onto that delegate. DecodeThemeInfo
    /// sets the delegate back to null after calling it.
    /// </summary>
    public void RequestThemeDataArray(Callback<PictureBookThemeInfo[]> callback)
    {
        if(callback == null)
        {
            Debug.Log("回调为空");
            return;
        }
        else
        {
            if (_requestThemeInfoCallback != null)
            {
                Debug.Log("已经在请求了！");
                _requestThemeInfoCallback += callback;
                return;
            }
            else
            {
                ProxyNetData.Instance.GetPictureBookThemeInfo();
                _requestThemeInfoCallback += callback;
            }
        }

    }

    public void RemoveThemeDataArrayCallback(Callback<PictureBookThemeInfo[]> callback)
    {
        if(_requestThemeInfoCallback != null)
        {
            // Removing the last subscriber leaves the delegate null, so the next
            // RequestThemeDataArray starts a new network request.
            _requestThemeInfoCallback -= callback;
        }
        else
        {
            return;
        }
    }

    public void DecodeThemeInfo(ArrayList list)
    {
        // Any pending theme callbacks stay registered on this path.
        if(list == null)
        {
            Debug.Log("获取专题数据失败");
            return;
        }
        // Entries are appended, not replaced, which is why PreLoad clears the list first. A
        // missing theme_id leaves ThemeId at its default value.
        for(int i = 0;i < list.Count;i++)
        {
            PictureBookThemeInfo themeInfo = new PictureBookThemeInfo();
            Hashtable hash = (Hashtable)list[i];
            if (hash.ContainsKey("theme_id"))
            {
                themeInfo.ThemeId = int.Parse(hash["theme_id"].ToString());
            }
            if (hash.ContainsKey("title"))
            {
                themeInfo.Title = hash["title"].ToString();
            }

            _pbThemeList.Add(themeInfo);
        }

        // The callbacks run after a delay set through Util.Delay on the client transform. They
        // receive a copy of the whole list, not only the entries just parsed.
        Util.Delay(Client.Instance.transform, 1, () =>
        {
            if (_requestThemeInfoCallback != null)
            {
                _requestThemeInfoCallback(_pbThemeList.ToArray());
                _requestThemeInfoCallback = null;
            }
        });
    }
    #endregion

    #region 请求绘本的列表数据

    //主题id对应的绘本数据列表
    private Dictionary<int, PictureBookItemInfo[]> _themeId2ItemInfoArray;
    /// <summary>
    /// Holding a key here means a list request for that theme is still waiting for DecodeItemList.
    /// </summary>
    private Dictionary<int, Callback<PictureBookItemInfo[]>> _themeId2RequestListCallback;

    /// <summary>
    /// Only set in test mode. DecodeItemList uses it to pick the fake data, so it always reflects
    /// the most recently requested theme.
    /// </summary>
    private int curRequestThemeId;//当前请求的id
    private HttpHandle _requestHandle;//当前请求句柄

    public PictureBookItemInfo[] GetItemDataArray(int themeId)
    {
        // Returns the cached array itself, so changing an item's Unlock here changes the cache.
        if (_themeId2ItemInfoArray.ContainsKey(themeId))
        {
            return _themeId2ItemInfoArray[themeId];
        }
        return null;
    }

    public void RequestItemDataArray(int themeId, Callback<PictureBookItemInfo[]> callback)
    {
        if (callback == null)
        {
            Debug.Log("传入回调为空！");
            return;
        }
        else
        {
            //判断此主题请求回调是否存在
            if (_themeId2RequestListCallback.ContainsKey(themeId))
            {
                // A request for this theme is already waiting, so the callback joins it and no
                // second network call is made.
                _themeId2RequestListCallback[themeId] += callback;
                return;
            }
            else
            {
                if (IsTest)
                {
                    curRequestThemeId = themeId;
                }
                
                _themeId2RequestListCallback.Add(themeId, callback);
                // The theme id is passed as a string. The other arguments are passed through
                // unchanged.
                ProxyNetData.Instance.GetPictureBookListInfo("1", themeId.ToString(), "-1", null, null);
            }
        }
    }

    //移除请求回调
    public void RemoveItemDataArrayCallback(int themeId, Callback<PictureBookItemInfo[]> callback)
    {
        if (_themeId2RequestListCallback.ContainsKey(themeId))
        {
            // The key stays even when the delegate becomes null, and DecodeItemList checks for
            // that before calling it.
            _themeId2RequestListCallback[themeId] -= callback;
        }
    }

    //解析新的列表
    public void DecodeItemList(Hashtable hashtable)
    {
        // In test mode the response is replaced by the fake data for curRequestThemeId, and its
        // "data" part is unwrapped so it has the same layout as the real payload.
        if(IsTest && hashtable.ContainsKey("theme"))
        {
            Hashtable testSeletor = hashtable["theme"] as Hashtable;
            int curId = curRequestThemeId;
            Debug.Log("decode theme id:" + curId);
            hashtable = GetThemePageHash(curId);
            hashtable = hashtable["data"] as Hashtable;
        }
        if (hashtable != null)
        {
            int decodeThemeId = 0;

            #region 准备新的数据列表
            List<PictureBookItemInfo> itemInfoList = new List<PictureBookItemInfo>();
            if (hashtable.ContainsKey("theme"))
            {
                decodeThemeId = int.Parse((hashtable["theme"] as Hashtable)["id"].ToString());
            }
            else
            {
                // A payload without "theme" returns early, which leaves that theme's callbacks
                // waiting.
                return;
            }

            if (hashtable.ContainsKey("list"))
            {
                ArrayList arrayList = hashtable["list"] as ArrayList;

                for (int i = 0; i < arrayList.Count; i++)
                {
                    Hashtable itemhash = arrayList[i] as Hashtable;
                    PictureBookItemInfo info = new PictureBookItemInfo();
                    // Each item must carry theme_id, id, title, pic, url, free and type. The free
                    // flag unlocks the item only when its text is exactly "1".
                    info.ThemeId = int.Parse(itemhash["theme_id"].ToString());
                    info.Id = int.Parse(itemhash["id"].ToString());
                    info.Title = itemhash["title"].ToString();
                    info.ImageURL = itemhash["pic"].ToString();
                    info.WebURL = itemhash["url"].ToString();
                    info.ErecommendType = RecommendInfo.ERECOMMENDTYPE.None;
                    if(itemhash["free"].ToString().Equals("1"))
                    {
                        info.Unlock = true;
                    }

                    string type = itemhash["type"].ToString();
                    // The type is matched against the enum names without regard to case, so "new"
                    // gives New. An unknown type leaves None.
                    foreach (RecommendInfo.ERECOMMENDTYPE themeType in Enum.GetValues(typeof(RecommendInfo.ERECOMMENDTYPE)))
                    {
                        if (type.ToLower().Equals(themeType.ToString().ToLower()))
                        {
                            info.ErecommendType = themeType;
                            break;
                        }
                    }

                    itemInfoList.Add(info);
                }
            }

            // The unlock flags are combined here: membership or experience unlocks every item, and
            // otherwise share-unlocked ids are added to the server's free flag. Nothing here sets
            // Unlock back to false.
            if(IsAllUnlock)
            {
                for(int i = 0;i < itemInfoList.Count;i++)
                {
                    itemInfoList[i].Unlock = true;
                }
            }
            else
            {
                for(int i = 0;i < itemInfoList.Count;i++)
                {
                    if (IsBookUnlock(itemInfoList[i].Id))
                    {
                        itemInfoList[i].Unlock = true;
                    }
                }
            }

            #endregion

            //保存数据列表
            if (_themeId2ItemInfoArray.ContainsKey(decodeThemeId))
            {
                UnityEngine.Debug.Log("已经存在当前id" + decodeThemeId + " 的列表，将覆盖原有数据");
                _themeId2ItemInfoArray[decodeThemeId] = itemInfoList.ToArray();
            }
            else
            {
                _themeId2ItemInfoArray.Add(decodeThemeId,itemInfoList.ToArray());
            }

            //回调请求列表完毕
            if(_themeId2RequestListCallback.ContainsKey(decodeThemeId))
            {
                if (_themeId2RequestListCallback[decodeThemeId] != null)
                {
                    _themeId2RequestListCallback[decodeThemeId](_themeId2ItemInfoArray[decodeThemeId]);
                }
                _themeId2RequestListCallback.Remove(decodeThemeId);
            }
        }

    }


    #endregion

    #region 获取绘本详细信息
    //绘本数据
    private List<PictureBookDetails> _pictureBookDetailList;
    //请求回调表
    private Dictionary<int, Callback<PictureBookDetails>> _bookId2RequestListCallback;

    public PictureBookDetails GetPictureBookDetails(int bookId)
    {
        // Returns the first cached entry with a matching Id, or null if none is cached.
        for (int i = 0; i < _pictureBookDetailList.Count; i++)
        {
            if(bookId.Equals(_pictureBookDetailList[i].Id))
            {
                return _pictureBookDetailList[i];
            }
        }

        return null;
    }

    public void RequestPictuerBookDetails(int bookId, Callback<PictureBookDetails> callback)
    {
        // With a callback, calls for the same book are joined as in RequestItemDataArray. Without
        // one, a request is always sent and not registered, but its result is still cached by
        // DecodePictureBookDetails.
        if (callback != null)
        {
            if (_bookId2RequestListCallback.ContainsKey(bookId))
            {
                UnityEngine.Debug.Log("已经在请求此列表了");
                _bookId2RequestListCallback[bookId] += callback;
            }
            else
            {
                _bookId2RequestListCallback.Add(bookId, callback);
                ProxyNetData.Instance.GetPictureBookInfo(bookId.ToString(), ProxyPlayer.Instance.UserAccountInfo.PAuth, "", "", "");
            }
        }
        else
        {
            ProxyNetData.Instance.GetPictureBookInfo(bookId.ToString(), ProxyPlayer.Instance.UserAccountInfo.PAuth, "", "", "");
        }
    }

    public void RemoveDetailInfoRequestCallback(int bookId, Callback<PictureBookDetails> callback)
    {
        if(_bookId2RequestListCallback.ContainsKey(bookId))
        {
            _bookId2RequestListCallback[bookId] -= callback;
        }
    }

    public void DecodePictureBookDetails(Hashtable hashtable)
    {
        if (hashtable != null)
        {
            PictureBookDetails detailInfo = new PictureBookDetails();

            // id, title, view, desc, type, url and share_pic are required. Only theme_id is
            // checked for null.
            detailInfo.Id = int.Parse(hashtable["id"].ToString());
            if (hashtable["theme_id"] != null)
            {
                detailInfo.ThemeId = int.Parse(hashtable["theme_id"].ToString());
            }
            detailInfo.Title = hashtable["title"].ToString();
            detailInfo.ViewCount = int.Parse(hashtable["view"].ToString());
            detailInfo.DescTxt = hashtable["desc"].ToString();
            // The literal type is mapped to Free. Any other text has its first letter raised to
            // upper case and goes through Enum.Parse, so "new" becomes New. Enum.Parse throws on a
            // name the enum does not have.
            if (hashtable["type"].Equals("免费"))
            {
                detailInfo.ErecommendType = RecommendInfo.ERECOMMENDTYPE.Free;
            }
            else
            {
                string typeStr = hashtable["type"].ToString();
                char[] str = typeStr.ToCharArray();
                str[0] = char.ToUpper(str[0]);//type中第一个字符母需大写
                detailInfo.ErecommendType = (RecommendInfo.ERECOMMENDTYPE)Enum.Parse(typeof(RecommendInfo.ERECOMMENDTYPE), new string(str));
            }
            detailInfo.AssetBundleURL = hashtable["url"].ToString();
            detailInfo.SharePicURL = hashtable["share_pic"].ToString();
            detailInfo.ViewCount = int.Parse(hashtable["view"].ToString());

            // Each decode appends an entry, and the callbacks for that id are then called once and
            // removed.
            _pictureBookDetailList.Add(detailInfo);

            if(_bookId2RequestListCallback.ContainsKey(detailInfo.Id))
            {
                if (_bookId2RequestListCallback[detailInfo.Id] != null)
                {
                    _bookId2RequestListCallback[detailInfo.Id](detailInfo);
                }
                _bookId2RequestListCallback.Remove(detailInfo.Id);
            }
        }
    }

    #endregion


    #region 处理绘本ab包资源


    /// <summary>
    /// One record per downloaded book: the bundle's download URL and the date it was last opened,
    /// used for the update check and for expiry.
    /// </summary>
    private List<PicBookResourceInfo> _picBookResourceInfoList;

    /// <summary>
    /// The list keeps what Init created unless PlayerPrefs already holds PicBookResourceInfoKey.
    /// </summary>
    private void GetPicBookResourceInfoList()
    {

        if(PlayerPrefs.HasKey(PicBookResourceInfoKey))
        {
            _picBookResourceInfoList = JsonUtility.FromJson<List<PicBookResourceInfo>>(PlayerPrefs.GetString("PicBookVersionInfoList"));
        }

    }

    private void SavePicBookResourceInfo()
    {
        
        // Writes only when the key already exists in PlayerPrefs.
        if (PlayerPrefs.HasKey(PicBookResourceInfoKey))            
        {
            string json = JsonUtility.ToJson(_picBookResourceInfoList);
            PlayerPrefs.SetString(PicBookResourceInfoKey, json);
        }
    }

    public void AddPicBookResourceInfo(PictureBookDetails details)
    {
        // A book without a record gets a new one dated today. An existing record only has its URL
        // updated and keeps its open date.
        PicBookResourceInfo targetInfo = null;
        foreach (var item in _picBookResourceInfoList)
        {
            if (item.BookId.Equals(details.Id))
            {
                targetInfo = item;
                break;
            }
        }

        if(targetInfo == null)
        {
            targetInfo = new PicBookResourceInfo();
            targetInfo.BookId = details.Id;
            targetInfo.DownloadUrl = details.AssetBundleURL;
            targetInfo.OpenTime = DateTime.Now.ToShortDateString();
            _picBookResourceInfoList.Add(targetInfo);
        }
        else
        {
            targetInfo.DownloadUrl = details.AssetBundleURL;
        }
    }

    public void RefreshResOpenTime(int bookId)
    {
        // OpenTime is stored as a short date string in the current culture's format. This method
        // updates every record for the book.
        for(int i = 0; i < _picBookResourceInfoList.Count; i++)
        {
            if(_picBookResourceInfoList[i].BookId.Equals(bookId))
            {
                _picBookResourceInfoList[i].OpenTime = DateTime.Today.ToShortDateString();
            }
        }
    }

    public void RemoveABResOverdue()
    {
        List<string> removeList = new List<string>();
        DateTime timeNow = DateTime.Today;
        foreach(var item in _picBookResourceInfoList)
        {
            DateTime oldTime;
            try
            {
                // Convert.ToDateTime reads the string in the current culture, which matches how
                // ToShortDateString wrote it. A parse failure is logged and thrown again, which
                // ends the whole cleanup.
                oldTime = Convert.ToDateTime(item.OpenTime);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex); 
                throw;
            }
            // Files more than 29 days old are removed: opened 30 days ago gives Days 30 and is
            // removed, while 29 days is kept. Only the file is deleted; the record stays in the
            // list.
            if (timeNow.Subtract(oldTime).Days > 29)
            {
                removeList.Add(item.ResName);
            }
        }

        for(int i = 0; i < removeList.Count; i++)
        {
            string path = FileTool.GetFullPath(NetPBAssetBundleSavePath, removeList[i] + ".assetbundle");
            if(FileTool.ExistsFile(path))
            {
                FileTool.DeleteFile(path);
            }
            else
            {
                Debug.Log("不存在此名称的ab包" + removeList[i]);
            }
        }
    }

    /// <summary>
    /// Returns false only when a record exists for the book and its stored DownloadUrl differs from
    /// dlUrl. A book with no record returns true.
    /// </summary>
    public bool ResVersionCompare(int bookId, string dlUrl)
    {
        for (int i = 0;i < _picBookResourceInfoList.Count;i++)
        {
            if(_picBookResourceInfoList[i].BookId.Equals(bookId))
            {
                if (!_picBookResourceInfoList[i].DownloadUrl.Equals(dlUrl))
                {
                    return false;
                }
                return true;
            }
        }

        return true;
    }

    #endregion
}
