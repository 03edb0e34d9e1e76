/*
 * Each try runs as a coroutine on the CoroutineManager singleton, which fetches the whole file
 * into memory and checks it before anything touches disk. The try then clears its own state,
 * records the result, and only after that hands itself to FinishCallback. Because of that order,
 * the callback can read DownLoadSuccess and FailTimes, and can start a retry with BeginDownload.
 */
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;
using UnityFramework;

/// <summary>
/// Fetches one hot-update file into its save path. FinishCallback runs when a try ends, with
/// DownLoadSuccess telling how; FailTimes counts the failed tries. With CheckMD5Code on, a file
/// whose MD5 differs from PackageMD5 is not saved and counts as failed.
/// </summary>
public class ResourcesHotUpdateDownloadItem
{
    /// <summary>
    /// Compared without regard to case against the lowercase hex made by GetMD5; when empty, no
    /// check is done.
    /// </summary>
    public string PackageMD5;
    public bool CheckMD5Code;
    public Callback<ResourcesHotUpdateDownloadItem> FinishCallback;

    public bool DownLoadSuccess { get; private set; }
    public int FailTimes { get; private set; }
    public long ReadLength { get; private set; }
    public long TotalLength { get; private set; }

    private string _url;
    private string _savePath;
    private Coroutine _download;
    private UnityWebRequest _request;

    public ResourcesHotUpdateDownloadItem(string url, string savePath)
    {
        _url = url;
        _savePath = savePath;
    }

    public void BeginDownload()
    {
        // Stopping first means a repeated BeginDownload never leaves two coroutines writing the
        // same file; FailTimes is not reset, so it keeps counting across tries.
        StopDownload();
        DownLoadSuccess = false;
        _download = CoroutineManager.Instance.StartCoroutine(Download());
    }

    /// <summary>
    /// Ends a running try without calling FinishCallback.
    /// </summary>
    public void StopDownload()
    {
        if (_download != null)
        {
            CoroutineManager.Instance.StopCoroutine(_download);
            _download = null;
        }
        if (_request != null)
        {
            _request.Abort();
            _request.Dispose();
            _request = null;
        }
    }

    private IEnumerator Download()
    {
        _request = UnityWebRequest.Get(_url);
        yield return _request.SendWebRequest();

        bool success = string.IsNullOrEmpty(_request.error);
        if (success)
        {
            byte[] data = _request.downloadHandler.data;
            // Both lengths are set only once the full body has arrived, so they are equal, e.g.
            // 2048 and 2048 for a 2048-byte file.
            TotalLength = data.Length;
            ReadLength = data.Length;
            if (CheckMD5Code && !string.IsNullOrEmpty(PackageMD5) && !string.Equals(GetMD5(data), PackageMD5, System.StringComparison.OrdinalIgnoreCase))
            {
                Debug.LogError("热更资源MD5校验失败 " + _url);
                success = false;
            }
            else
            {
                FileTool.CreateDirectory(Path.GetDirectoryName(_savePath));
                File.WriteAllBytes(_savePath, data);
            }
        }
        else
        {
            Debug.LogError("热更资源下载失败 " + _url + " " + _request.error);
        }
        _request.Dispose();
        _request = null;
        // Cleared before FinishCallback, so a retry started from the callback finds nothing to
        // stop.
        _download = null;

        DownLoadSuccess = success;
        if (!success)
        {
            FailTimes++;
        }
        if (FinishCallback != null)
        {
            FinishCallback(this);
        }
    }

    private static string GetMD5(byte[] data)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(data);
            // Gives 32 lowercase hex characters for the 16-byte hash.
            return System.BitConverter.ToString(hash).Replace("-", "").ToLower();
        }
    }
}
