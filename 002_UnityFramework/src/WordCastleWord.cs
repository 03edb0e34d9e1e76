/*
 * Holds one word-castle entry (Chinese and English text plus a voice URL) and manages its audio
 * file, cached clip and cached texture. The local audio path is the last segment of VoiceUrl
 * appended to ProxyWordCastle.NetAudioSavePath, and either AudioPath or LoadAudio computes it on
 * first use. LoadAudio reports an existing file at once or starts a download through
 * NetworkManager. It queues callbacks per file name in _loadAudioCallBack so that concurrent
 * requests for one file share a single download, and LoadDoneCallback fires and clears them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class WordCastleWord : RecommendInfo
{
    public string WordCh;

    public string WordEn;

    public string VoiceUrl;

    bool isLoadAudio = false;

    public string audioPath;

    public string AudioPath
    {
        get
        {
            if (string.IsNullOrEmpty(audioPath))
            {
                // For example, a VoiceUrl ending in /audio/cat.mp3 yields cat.mp3, so the path
                // becomes NetAudioSavePath + cat.mp3.
                var voiceStr = VoiceUrl.Split('/');
                if (voiceStr.Length > 0)
                {
                    var voicename = voiceStr[voiceStr.Length - 1];
                    audioPath = ProxyWordCastle.NetAudioSavePath + voicename;
                }
            }
            return audioPath;
        }
    }

    AudioClip cacheAudio;

    public AudioClip CacheAudio { get { return cacheAudio; } }

    /// <summary>
    /// A clip is stored only when the cache is empty. Once a clip is set, only null can replace it,
    /// so callers must clear the cache before assigning a different clip.
    /// </summary>
    public void SetCacheAudio(AudioClip clip)
    {
        if (cacheAudio == null)
        {
            cacheAudio = clip;
        }
        else
        {
            if (clip == null)
            {
                cacheAudio = clip;
            }
        }
    }

    private Dictionary<string, Callback<string, bool>> _loadAudioCallBack = new Dictionary<string, Callback<string, bool>>();

    public HttpHandle audioHttpHandle;

    public void LoadAudio(Callback<string, bool> callback)
    {
        var voiceStr = VoiceUrl.Split('/');
        if (voiceStr.Length > 0)
        {
            var voicename = voiceStr[voiceStr.Length - 1];
            if (string.IsNullOrEmpty(audioPath))
            {
                audioPath = ProxyWordCastle.NetAudioSavePath + voicename;
            }
            // Only names ending in one of these five extensions are downloaded; any other name
            // reports failure with an empty name.
            if (!voicename.EndsWith(".ogg") && !voicename.EndsWith(".acc") && !voicename.EndsWith(".m4a") && !voicename.EndsWith(".mp3") && !voicename.EndsWith(".wav"))
            {
                Debug.LogError("未支持拓展格式音频 或 命名非法 不做下载" + voicename);
                if (callback != null)
                    callback(string.Empty, false);
            }
            else
            {
                if (FileTool.ExistsFile(audioPath))
                {
                    if (callback != null)
                        callback(voicename, true);
                }
                else
                {
                    if (callback != null)
                    {
                        // A download for this file is already pending, so the callback is chained
                        // onto it instead of starting another request.
                        if (_loadAudioCallBack.ContainsKey(voicename))
                        {
                            _loadAudioCallBack[voicename] += callback;
                        }
                        else
                        {
                            _loadAudioCallBack.Add(voicename, callback);
                            audioHttpHandle = new HttpHandle(VoiceUrl, LoadDoneCallback, EHTTPACTIONHANDLETYPE.LoadFile);
                            audioHttpHandle.FileName = voicename;
                            audioHttpHandle.Path = ProxyWordCastle.NetAudioSavePath;
                            NetworkManager.Instance.HttpAction(audioHttpHandle);
                        }
                    }
                    else
                    {
                        // With no callback, nothing is registered. Each such call starts its own
                        // download, and LoadDoneCallback finds no entry to invoke.
                        audioHttpHandle = new HttpHandle(VoiceUrl, LoadDoneCallback, EHTTPACTIONHANDLETYPE.LoadFile);
                        audioHttpHandle.FileName = voicename;
                        audioHttpHandle.Path = ProxyWordCastle.NetAudioSavePath;
                        NetworkManager.Instance.HttpAction(audioHttpHandle);
                    }
                }
            }
        }
        else
        {
            if (callback != null)
                callback(string.Empty, false);
        }
    }

    void LoadDoneCallback(HttpHandle handle)
    {
        if (handle != null && handle.State == EHTTPHANDLESTATE.success)
        {
            if (_loadAudioCallBack.ContainsKey(handle.FileName))
            {
                _loadAudioCallBack[handle.FileName](handle.FileName, true);
                _loadAudioCallBack.Remove(handle.FileName);
            }
        }
        else
        {
            // On failure the file at the save path is deleted, so a later FileTool.ExistsFile
            // check does not treat it as downloaded.
            FileTool.DeleteFile(ProxyWordCastle.NetAudioSavePath, handle.FileName);
            if (_loadAudioCallBack.ContainsKey(handle.FileName))
            {
                _loadAudioCallBack[handle.FileName](handle.FileName, false);
                _loadAudioCallBack.Remove(handle.FileName);
            }
        }
    }

    Texture2D cacheTexture;

    public Texture2D CacheTexture { get { return cacheTexture; } }

    /// <summary>
    /// Follows the same rule as SetCacheAudio: the first texture is kept, and only null clears it.
    /// </summary>
    public void SetCacheTexture(Texture2D pic)
    {
        if (cacheTexture == null)
        {
            cacheTexture = pic;
        }
        else
        {
            if (pic == null)
            {
                cacheTexture = pic;
            }
        }
    }
}
