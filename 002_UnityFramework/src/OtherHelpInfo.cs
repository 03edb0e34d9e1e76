/*
 * Holds picture-book records: themes, items, per-item details, downloadable resources and share
 * data. The item, details and share classes keep loaded textures or an asset bundle in memory and
 * drop them in Dispose. The details class gets its asset bundle either from a file already saved
 * under ProxyPictureBook.NetPBAssetBundleSavePath or by an HTTP download to that same path. While
 * a download is pending, further callers are queued and answered through a coroutine on
 * CoroutineManager.
 */
using UnityEngine;
public class PictureBookThemeInfo
{
    public int ThemeId;
    public string Title;
}

/// <summary>
/// 作品信息
/// </summary>
public class PictureBookItemInfo : BaseInfo
{
    private Texture2D _textureCache;

    public int ThemeId;
    public string WebURL;
    public Texture2D TextureCache
    {
        get => _textureCache;
        // Write-once cache: a texture is stored only while the cache is empty. A later non-null
        // texture is logged and ignored, while null clears the cache so a new texture can be
        // stored.
        set
        {
            if (_textureCache == null)
            {
                _textureCache = value;
            }
            else
            {
                Debug.Log("已有图片缓存");
                if (value == null)
                {
                    _textureCache = value;
                }
            }
        }
    }
    public bool Unlock = false;
    public override void Dispose()
    {
        base.Dispose();
        // Assigns the field directly, so the cache is cleared whatever the setter rule would
        // allow.
        _textureCache = null;
    }
}

/// <summary>
/// 扩展数据
/// </summary>
public class PictureBookDetails : BaseInfo
{
    private Texture2D _coverTexCache;
    private Texture2D _shareTexCache;
    private AssetBundle _assetBundleCache;
    /// <summary>
    /// Multicast delegate holding every caller waiting on the pending download; null means no
    /// download has been requested.
    /// </summary>
    private Callback<AssetBundle> _requestABCallback;
    /// <summary>
    /// Handle of the coroutine started when a download completes, kept so Dispose can stop it.
    /// </summary>
    Coroutine _loadAssetCot;

    /// <summary>
    /// 关联此ID
    /// </summary>
    public int ThemeId;

    /// <summary>
    /// 富文本描述
    /// </summary>
    public string DescTxt;
    /// <summary>
    /// cover
    /// </summary>
    public Texture2D CoverTexCache
    {
        get => _coverTexCache;
        // Same write-once rule as the item texture: setting A then B keeps A, but setting A, then
        // null, then B ends with B.
        set
        {
            if (_coverTexCache == null)
            {
                _coverTexCache = value;
            }
            else
            {
                Debug.Log("已有缓存");
                if (value == null)
                {
                    _coverTexCache = value;
                }
            }
        }
    }

    /// <summary>
    /// AssetBundleURL
    /// </summary>
    public string AssetBundleURL;

    /// <summary>
    /// AssetBundle
    /// </summary>
    public AssetBundle AssetBundleCache
    {
        get => _assetBundleCache;
        // Same write-once rule: a second non-null bundle is ignored until null is assigned first.
        set
        {
            if (_assetBundleCache == null)
            {
                _assetBundleCache = value;
            }
            else
            {
                Debug.Log("已有缓存");
                if (value == null)
                {
                    _assetBundleCache = value;
                }
            }
        }
    }

    /// <summary>
    /// 当前AssetBundle是否为最新版本
    /// </summary>
    public bool IsAssetBundleNew
    {
        get 
        { 
            // The answer comes from ProxyPictureBook comparing this Id against the URL; no state
            // held here is consulted.
            return ProxyPictureBook.Instance.ResVersionCompare(Id, AssetBundleURL); 
        }
    }

    /// <summary>
    /// 分享图片URL
    /// </summary>
    public string SharePicURL;
    /// <summary>
    /// sharetexture
    /// </summary>
    public Texture2D ShareTexCache
    {
        get => _shareTexCache;
        // Same write-once rule as the cover texture.
        set
        {
            if (_shareTexCache == null)
            {
                _shareTexCache = value;
            }
            else
            {
                Debug.Log("已有缓存");
                if (value == null)
                {
                    _shareTexCache = value;
                }
            }
        }
    }


    /// <summary>
    /// 浏览量
    /// </summary>
    public int ViewCount;

    /// <summary>
    /// 获取AssetBundle
    /// </summary>
    public bool GetAssetBundle(Callback<AssetBundle> callback)
    {
        // A null callback returns false without reading a file or starting a request.
        if (callback == null)
        {
            return false;
        }

        var assetBundultArr = AssetBundleURL.Split('/');
        if (assetBundultArr.Length <= 0)
        {
            Debug.Log("AssetBundleUrl 错误");
            return false;
        }

        // The last URL segment becomes the file name, e.g. ".../books/b12.ab" gives "b12.ab",
        // looked up at NetPBAssetBundleSavePath + "b12.ab".
        var assetBundleName = assetBundultArr[assetBundultArr.Length - 1];
        var filepath = ProxyPictureBook.NetPBAssetBundleSavePath + assetBundleName;
        // This is the only branch that returns true, meaning the file was found locally; false
        // below means any result comes later from the download.
        if (UnityFramework.FileTool.ExistsFile(filepath))
        {
            Debug.Log("本地已有此文件缓存！");
            var bytes = UnityFramework.FileTool.ReadByte(filepath, assetBundleName);
            UnityFramework.CoroutineManager.Instance.StartCoroutine(LoadFromLocalStorage(bytes,callback));
            return true;
        }
        // Calls made while a download is pending join the delegate instead of sending another
        // request, so one completion answers all of them.
        if (_requestABCallback != null)
        {
            Debug.Log("当前assetbundle在请求中");
            _requestABCallback += callback;
        }
        else
        {
            var httpHandle = new UnityFramework.HttpHandle(AssetBundleURL,LoadDoneCallback,UnityFramework.EHTTPACTIONHANDLETYPE.DOWNLOAD);
            httpHandle.FileName = assetBundleName;
            httpHandle.Path = ProxyPictureBook.NetPBAssetBundleSavePath;
            UnityFramework.NetworkManager.Instance.HttpAction(httpHandle);
            // Marks a request as pending so that later calls take the branch above.
            _requestABCallback = callback;
        }
        return false;
    }

    System.Collections.IEnumerator LoadFromLocalStorage(byte[] bytes, Callback<AssetBundle> callback)
    {
        callback.Invoke(null);
        yield return null;
    }

    void LoadDoneCallback(UnityFramework.HttpHandle handle)
    {
        // Once Dispose has cleared the pending callbacks, a completion that arrives later does
        // nothing.
        if (_requestABCallback == null)
        {
            return;
        }

        // On a null handle or a failed state no callback is invoked.
        if (handle != null && handle.State == UnityFramework.EHTTPHANDLESTATE.success)
        {
            byte[] bytes = UnityFramework.FileTool.ReadByte(handle.Path, handle.FileName);
            Debug.Log(bytes);
            _loadAssetCot = UnityFramework.CoroutineManager.Instance.StartCoroutine(LoadFromLocalStorage(bytes, _requestABCallback));
        }
    }

    public void Dispose()
    {
        // Stops the coroutine started after a completed download, if there is one.
        if (_loadAssetCot != null)
        {
            UnityFramework.CoroutineManager.Instance.StopCoroutine(_loadAssetCot);
        }

        // Fields are set directly so every cache is cleared regardless of the setters' write-once
        // rule.
        _coverTexCache = null;
        _shareTexCache = null;
        _assetBundleCache = null;
        _requestABCallback = null;
    }
}

/// <summary>
/// 绘本资源
/// </summary>
public class PicBookResourceInfo
{
    /// <summary>
    /// 绘本ID
    /// </summary>
    public int BookId;
    /// <summary>
    /// 资源下载地址
    /// </summary>
    public string DownloadUrl;
    /// <summary>
    /// 资源名称
    /// </summary>
    public string ResName;
    /// <summary>
    /// 解锁时间
    /// </summary>
    public string OpenTime;
}

/// <summary>
/// 分享数据
/// </summary>
public class PicBookShareInfo : BaseInfo
{
    /// <summary>
    /// 分享图URL
    /// </summary>
    public string SharePicUrl;
    /// <summary>
    /// 分享图资源
    /// </summary>
    public Texture2D SharePicCache;

    /// <summary>
    /// Clears the share texture after the base cleanup has run.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        SharePicCache = null;

    }
}
