using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityFramework;

/// <summary>
/// The hot-update resources: files taken from the load path (SetHotUpdateLoadPath) into the
/// hot-update folder, which AssetBundleManager reads once ResourcesManager.UseHotUpdateResources
/// is on. The load path holds a table of every hot-update file, {"/relative/path": "md5"}, in
/// ResourcesCodeFileName.
/// </summary>
public class ResourcesHotUpdateManager : ISingleton
{
    public const string ResourcesCodeFileName = "hotupdate_md5.json";

    private static ResourcesHotUpdateManager _instance;
    public static ResourcesHotUpdateManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ResourcesHotUpdateManager();
                _instance.OnSingletonInit();
            }
            return _instance;
        }
    }

    /// <summary>
    /// relative path → MD5 of every hot-update file.
    /// </summary>
    private Dictionary<string, string> _resourcesCode = new Dictionary<string, string>();
    private string _loadPath;

    /// <summary>
    /// The folder hot-update files are saved to.
    /// </summary>
    public string HotUpdatePath
    {
        get { return Define_Path.PersistentDataPath + "/" + Define_Path.Platform; }
    }

    private ResourcesHotUpdateManager() { }

    public void OnSingletonInit()
    {
        SetHotUpdateLoadPath(ResourcesManager.ERESOURCES_LOAD_HOT_PATH.APP_PATH);
    }

    public void SetHotUpdateLoadPath(ResourcesManager.ERESOURCES_LOAD_HOT_PATH loadPath)
    {
        switch (loadPath)
        {
            case ResourcesManager.ERESOURCES_LOAD_HOT_PATH.APP_PATH:
                _loadPath = Define_Path.StreamingAssetsPath + "/" + Define_Path.Platform;
                break;
        }
    }

    /// <summary>
    /// Reads the table of hot-update files from the load path; progress is called with the
    /// number of entries read and their total. A missing table leaves it empty.
    /// </summary>
    public IEnumerator InitLocalHotupdateResouseCode(Callback<int, int> progress)
    {
        _resourcesCode.Clear();
        UnityWebRequest request = UnityWebRequest.Get(_loadPath + "/" + ResourcesCodeFileName);
        yield return request.SendWebRequest();
        if (!string.IsNullOrEmpty(request.error))
        {
            Debug.LogError("读取热更资源列表失败 " + request.error);
            request.Dispose();
            yield break;
        }
        Hashtable table = MiniJSON.jsonDecode(request.downloadHandler.text) as Hashtable;
        request.Dispose();
        if (table == null)
        {
            Debug.LogError("热更资源列表格式错误");
            yield break;
        }
        int total = table.Count;
        int index = 0;
        foreach (DictionaryEntry entry in table)
        {
            _resourcesCode[(string)entry.Key] = entry.Value as string;
            index++;
            if (progress != null)
            {
                progress(index, total);
            }
        }
        yield return null;
    }

    /// <summary>
    /// The files a topic needs in the hot-update folder: the bundle of each of its steps.
    /// </summary>
    public static List<ResourcesHotCheckMsg> GetTopicHotResource(TopicData topic)
    {
        List<ResourcesHotCheckMsg> list = new List<ResourcesHotCheckMsg>();
        HashSet<string> names = new HashSet<string>();
        foreach (TopicStepData step in topic.StepDatas)
        {
            if (string.IsNullOrEmpty(step.AssetBundleName) || !names.Add(step.AssetBundleName))
                continue;
            ResourcesHotCheckMsg msg = new ResourcesHotCheckMsg();
            msg.fileName = step.AssetBundleName;
            msg.relativePath = "/" + step.AssetBundleName;
            msg.savePath = Instance.HotUpdatePath + msg.relativePath;
            msg.ResourcesType = 0;
            list.Add(msg);
        }
        return list;
    }

    public bool CheckLocalResourcesExists(string savePath)
    {
        return File.Exists(savePath);
    }

    /// <summary>
    /// The MD5 the table gives for a file, or "" when the table does not list it.
    /// </summary>
    public string GetResourcesMD5Code(string relativePath)
    {
        string code;
        if (_resourcesCode.TryGetValue(relativePath, out code) && code != null)
            return code;
        return "";
    }

    /// <summary>
    /// A download of the file from the load path (relativePath's folder, fileName) to savePath;
    /// it starts on BeginDownload.
    /// </summary>
    public ResourcesHotUpdateDownloadItem DownloadLocalHotResources(string fileName, string relativePath, string savePath)
    {
        string folder = relativePath.Substring(0, relativePath.LastIndexOf('/') + 1);
        return new ResourcesHotUpdateDownloadItem(_loadPath + folder + Path.GetFileName(fileName), savePath);
    }

    /// <summary>
    /// The folder videos are played from.
    /// </summary>
    public string GetVideoUrl()
    {
        return _loadPath;
    }

    /// <summary>
    /// File names of the word-card archives ("/wordcard/….zip" in the table).
    /// </summary>
    public List<string> GetWordCardDownloadList()
    {
        List<string> list = new List<string>();
        foreach (string relativePath in GetWordCardPaths())
        {
            list.Add(Path.GetFileName(relativePath));
        }
        return list;
    }

    /// <summary>
    /// URLs of the word-card archives not unpacked yet (their PlayerPrefs flag, keyed by file
    /// name, is not 1).
    /// </summary>
    public List<string> CheckNeedDownloadWordCard()
    {
        List<string> list = new List<string>();
        foreach (string relativePath in GetWordCardPaths())
        {
            if (PlayerPrefs.GetInt(Path.GetFileName(relativePath), 0) != 1)
            {
                list.Add(_loadPath + relativePath);
            }
        }
        return list;
    }

    private List<string> GetWordCardPaths()
    {
        List<string> list = new List<string>();
        foreach (string relativePath in _resourcesCode.Keys)
        {
            if (relativePath.StartsWith("/wordcard/") && relativePath.EndsWith(".zip"))
            {
                list.Add(relativePath);
            }
        }
        return list;
    }
}
