/*
 * Fetches an answer's recorded audio as an AudioClip, trying the local file first and then the web
 * URL. DownAudio starts IDownAudio as requestCor and a timeout watcher as listenCor. Whichever
 * finishes first calls DownResult, which stops both, passes the clip or null to the callback and
 * releases the references. A clip obtained from the web is attached to the answer and saved
 * locally through SaveAudioToLocal, so later lookups can find it on disk.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityFramework;

public class DownAnswerAudioRequest : ArchiveRequestBase
{
    ArchiveAnswer archiveAnswer;
    Callback<AudioClip> resultCallback;
    AudioClip audioClip;
    /// <summary>
    /// Ten seconds, copied into listenTimeOut on every DownAudio call.
    /// </summary>
    private const float timeOut = 10;

    public void DownAudio(ArchiveAnswer answer, Callback<AudioClip> callback)
    {
        listenTimeOut = timeOut;
        resultCallback = callback;
        // A null answer reports null to the callback immediately, without starting any coroutine.
        if (answer == null)
        {
            XMDebug.LogError("DownTopicRequest.cs-DownRequset():", "请求Topic时TopicId为空");
            DownResult(null);
            return;
        }

        archiveAnswer = answer;

        requestCor = CoroutineManager.Instance.StartCoroutine(IDownAudio());
        listenCor = CoroutineManager.Instance.StartCoroutine(IListenRequest("请求回答录音时:" + archiveAnswer.KnowledgePoint));
    }

    IEnumerator IDownAudio()
    {
        // The local load runs first, and the web download is attempted only when no clip came back
        // from it.
        yield return IDownLocalAudio();
        if (audioClip == null)
        {
            yield return IDownWebAudio();
            // SaveAudioToLocal takes no clip argument, so the clip is assigned to AnswerSpellAudio
            // before the save starts.
            if (audioClip != null)
            {
                //更新返回的音频
                archiveAnswer.AnswerSpellAudio = audioClip;
                //什么时候保存比较好？已经成功读取到内存就可以保存，不用等回调到外面的传回结果，否则耗时较大
                archiveAnswer.SaveAudioToLocal(null);
            }
        }

        DownResult(audioClip);

    }

    IEnumerator IDownLocalAudio()
    {
        // Both the path prefix and the file name are required; for example, "/data/" and "123.spe"
        // give "/data/123.spe", which must exist on disk before loading.
        if (!string.IsNullOrEmpty(archiveAnswer.SpellAudioLoadURL) && !string.IsNullOrEmpty(archiveAnswer.SpellAudioLocalsouceKey))
        {
            string fileFullPath = archiveAnswer.SpellAudioLoadURL + archiveAnswer.SpellAudioLocalsouceKey;
            if (File.Exists(fileFullPath))
            {
                fileFullPath = "file://" + fileFullPath;
                using (UnityWebRequest uwr = UnityWebRequestMultimedia.GetAudioClip(fileFullPath, AudioType.MPEG))
                {
                    yield return uwr.SendWebRequest();
                    // On a network error audioClip stays null, which makes IDownAudio try the web
                    // URL.
                    if (!uwr.isNetworkError)
                    {
                        audioClip = DownloadHandlerAudioClip.GetContent(uwr);
                        yield return null;
                    }
                }
            }

        }
    }

    IEnumerator IDownWebAudio()
    {
        if (!string.IsNullOrEmpty(archiveAnswer.SpellAudioLoadWebURL))
        {
            AudioType audioType = AudioType.UNKNOWN;
            // The audio type is chosen from the URL suffix: .mp3 becomes MPEG, .ogg becomes Ogg
            // Vorbis, and anything else is UNKNOWN.
            if (archiveAnswer.SpellAudioLoadWebURL.EndsWith(".mp3"))
            {
                audioType = AudioType.MPEG;
            }
            else if (archiveAnswer.SpellAudioLoadWebURL.EndsWith(".ogg"))
            {
                audioType = AudioType.OGGVORBIS;
            }
            else
            {
                audioType = AudioType.UNKNOWN;
            }
            using (UnityWebRequest uwr = UnityWebRequestMultimedia.GetAudioClip(archiveAnswer.SpellAudioLoadWebURL, audioType))
            {
                yield return uwr.SendWebRequest();
                if (!uwr.isNetworkError)
                {
                    audioClip = DownloadHandlerAudioClip.GetContent(uwr);
                    yield return null;
                    if (audioClip != null)
                    {
                        Debug.Log("Web音频时长:" + audioClip.length);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlike the base version, a timeout reports through DownResult with a null clip, so the
    /// AudioClip callback is used instead of finishCallback. DownResult's StopRequest clears
    /// requestCor, which ends the loop.
    /// </summary>
    protected override IEnumerator IListenRequest(string content = "")
    {
        float timer = 0;
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        while (requestCor != null)
        {
            if (!pauseListent)
            {
                timer += Time.deltaTime;
                if (timer >= listenTimeOut)
                {
                    XMDebug.Log(content, "请求时超时:" + timer + "秒", "原设定:" + listenTimeOut + "秒");
                    DownResult(null);
                }
            }
            yield return wait;
        }
    }

    /// <summary>
    /// 结束请求时
    /// </summary>
    private void DownResult(AudioClip clip)
    {
        // archiveAnswer is null when DownAudio was given a null answer, so the log checks it
        // before reading KnowledgePoint.
        XMDebug.Log("获取Answer录音结果:", archiveAnswer != null ? archiveAnswer.KnowledgePoint : null, clip != null);
        StopRequest();

        if (resultCallback != null)
        {
            resultCallback(clip);
        }

        Release();
    }

    /// <summary>
    /// Clears the answer, clip and callback references, so the request holds nothing after
    /// completion.
    /// </summary>
    protected override void Release()
    {
        base.Release();

        resultCallback = null;
        archiveAnswer = null;
        audioClip = null;
    }
}
