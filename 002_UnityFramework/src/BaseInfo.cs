/*
 * Fetches a picture for an item from a local cache folder or, failing that, downloads it over HTTP
 * into that folder and hands the texture to callbacks. Requests are keyed by the last '/' segment
 * of the URL, so URLs ending in the same name share one cache file and one download.
 * _getPicHandles tracks downloads in flight, _loadPicCallBack holds each file's chained callbacks,
 * and RequestPic, run when a download ends, answers and clears both.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

using UnityFramework;
using DG.Tweening;

public class BaseInfo
{
    public int Id;
    public string Title;
    public string ImageURL;

    public RecommendInfo.ERECOMMENDTYPE ErecommendType;
    /// <summary>
    /// Per file name, one multicast delegate; callers are added with += and detached with -=, and
    /// all of them run when the download ends.
    /// </summary>
    private Dictionary<string, Callback<Texture2D>> _loadPicCallBack = new Dictionary<string, Callback<Texture2D>>();
    /// <summary>
    /// Per file name, the download started for it; the entry lives until RequestPic or
    /// CancelLoadPic removes it and blocks a second download of that file.
    /// </summary>
    private Dictionary<string, HttpHandle> _getPicHandles = new Dictionary<string, HttpHandle>();


    /// <summary>
    /// A null ImageURL answers null quietly, while an empty one also logs the Id first.
    /// </summary>
    public void GetPic(Callback<Texture2D> callBack)
    {
        if (this.ImageURL == null)
        {
            if (callBack != null)
                callBack.Invoke(null);
            return;
        }
        else if (string.IsNullOrEmpty(this.ImageURL))
        {
            Debug.Log("该绘本信息不完整!" + this.Id);
            if (callBack != null)
                callBack.Invoke(null);
            return;
        }
        GetPic(this.ImageURL, callBack);
    }


    public void GetPic(string url, Callback<Texture2D> callBack)
    {
        // The cache key is the last segment, e.g. "img/books/12.png" gives "12.png".
        string[] strArray = url.Split('/');
        if (strArray.Length > 0)
        {
            string filename = strArray[strArray.Length - 1];
            // While a download for this name is in flight, this caller gets null at once rather
            // than waiting.
            if (_getPicHandles.ContainsKey(filename))
            {
                if (callBack != null)
                    callBack.Invoke(null);
                return;
            }
            Texture2D tex = FileTool.LoadTextureFile(Define_Path.NetPicSavePath, filename);
            if (tex != null)
            {
                // A cached texture 8 pixels wide or narrower is treated as unusable: the file is
                // deleted and the call repeats, which then finds no file and downloads it.
                if (tex.width > 8)
                {
                    if (callBack != null)
                        callBack.Invoke(tex);
                    return;
                }
                else
                {
                    FileTool.DeleteFile(Define_Path.NetPicSavePath, filename);
                    GetPic(url, callBack);
                    return;
                }
            }
            else
            {
                if (callBack != null)
                {
                    if (_loadPicCallBack.ContainsKey(filename))
                    {
                        _loadPicCallBack[filename] += callBack;
                        return;
                    }
                    else
                    {
                        if (!_getPicHandles.ContainsKey(filename))
                        {
                            HttpHandle handle = new HttpHandle(url, RequestPic, EHTTPACTIONHANDLETYPE.DOWNLOAD);
                            handle.FileName = filename;
                            handle.Path = Define_Path.NetPicSavePath;
                            NetworkManager.Instance.HttpAction(handle);
                            _getPicHandles.Add(filename, handle);
                        }
                        _loadPicCallBack.Add(filename, callBack);
                    }
                }
                else
                {
                    // With no callback the picture is still downloaded, so a later call can load
                    // it from disk.
                    if (!_getPicHandles.ContainsKey(filename))
                    {
                        HttpHandle handle = new HttpHandle(url, RequestPic, EHTTPACTIONHANDLETYPE.DOWNLOAD);
                        handle.FileName = filename;
                        handle.Path = Define_Path.NetPicSavePath;
                        NetworkManager.Instance.HttpAction(handle);
                        _getPicHandles.Add(filename, handle);
                    }
                }
            }

        }
        else
        {
            if (callBack != null)
                callBack.Invoke(null);
        }
    }


    /// <summary>
    /// Detaches one callback; the download keeps running and other callbacks still fire.
    /// </summary>
    public void CancelLoadPicCallback(string url, Callback<Texture2D> callback)
    {
        string[] strArray = url.Split('/');
        if (strArray.Length > 0)
        {
            string filename = strArray[strArray.Length - 1];
            if (_loadPicCallBack.ContainsKey(filename))
            {
                _loadPicCallBack[filename] -= callback;
            }
        }
    }


    /// <summary>
    /// Closes this file's download and drops all its callbacks, so none of them is invoked.
    /// </summary>
    public void CancelLoadPic(string url)
    {
        string[] strArray = url.Split('/');
        if (strArray.Length > 0)
        {
            string filename = strArray[strArray.Length - 1];
            if (_getPicHandles.ContainsKey(filename))
            {
                _getPicHandles[filename].Close();
                _getPicHandles.Remove(filename);
            }
            if (_loadPicCallBack.ContainsKey(filename))
            {
                _loadPicCallBack.Remove(filename);
            }
        }
    }


    /// <summary>
    /// Closes each pending download handle; subclasses may override.
    /// </summary>
    public virtual void Dispose()
    {
        if (_getPicHandles != null)
        {
            foreach (string key in _getPicHandles.Keys)
            {
                _getPicHandles[key].Close();
            }
        }

        if (_loadPicCallBack != null)
        {
            foreach (string key in _loadPicCallBack.Keys)
            {
                _getPicHandles[key] = null;
            }
        }
    }

    private void RequestPic(HttpHandle handle)
    {
        Texture2D tex;
        // On success the saved file is read back, every chained callback gets the texture, and
        // both entries are removed so a later GetPic loads from disk.
        if (handle!=null&&handle.State == EHTTPHANDLESTATE.success)
        {
            tex = FileTool.LoadTextureFile(Define_Path.NetPicSavePath, handle.FileName);
            if (_loadPicCallBack.ContainsKey(handle.FileName))
            {
                _loadPicCallBack[handle.FileName](tex);
                _loadPicCallBack.Remove(handle.FileName);
            }
            if (_getPicHandles.ContainsKey(handle.FileName))
            {
                _getPicHandles.Remove(handle.FileName);
            }
        }
        else
        {
            // On failure any file at that name is deleted so a later GetPic does not load it as
            // cached, and waiting callbacks get null.
            FileTool.DeleteFile(Define_Path.NetPicSavePath, handle.FileName);
            if (_getPicHandles.ContainsKey(handle.FileName))
            {
                _getPicHandles.Remove(handle.FileName);
            }
            if (_loadPicCallBack.ContainsKey(handle.FileName))
            {
                if (_loadPicCallBack[handle.FileName] != null)
                {
                    _loadPicCallBack[handle.FileName](null);
                }
                _loadPicCallBack.Remove(handle.FileName);
            }
        }
    }
}
