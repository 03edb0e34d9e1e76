/*
 * Uploads the spelling audio of one answer and stores the returned web path on it. UpLoad checks
 * the answer and the audio content, subscribes UploadAnswerAudioDataDone to the server's
 * upload-done broadcast, and starts the upload coroutine with a timeout listener. The coroutine
 * names the file from the current tick count, asks the answer to upload and waits. It resumes once
 * the broadcast handler sees a reply whose title matches that name; the handler keeps the file
 * path and lowers the wait counter. Release unsubscribes the handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class UpLoadAnswerAudioRequest : ArchiveRequestBase
{
    //录音名字
    private string audioName;
    //网络路径
    private string webPath;

    private const float timeOut = 10;
    private string knowledgePoint;
    
    /// <summary>
    /// 上传单条答题的录音
    /// </summary>
    /// <param name="answer">所要上传的单条答题</param>
    /// <param name="audioBinary">录音的二进制</param>
    /// <param name="callback">执行完回调</param>
    public void UpLoad(ArchiveAnswer answer,string audioBinary, Callback<bool> callback = null)
    {
        listenTimeOut = timeOut;
        //保存回调
        finishCallback = callback;

        //判断answer是否为null
        if (answer == null)
        {
            XMDebug.LogError("UpLoadAnswerAudioRequest.cs-UpLoad():", "所要上传的Answer为空");
            Result(false);
            return;
        }

        if (string.IsNullOrEmpty(audioBinary))
        {
            XMDebug.LogError("UpLoadAnswerAudioRequest.cs-UpLoad():", "所要上传的Answer录音二进制为空");
            Result(false);
            return;
        }

        // Kept only so that Result can log which answer this request was for.
        knowledgePoint = answer.KnowledgePoint;

        //添加服务端回调
        BroadcastManager.AddListener<string>((ushort)Assets.Scripts.FrameWork.Net.Server2AppCommand.UploadAnswerAudioDataDone, UploadAnswerAudioDataDone);

        requestCor = CoroutineManager.Instance.StartCoroutine(IUpLoad(answer, audioBinary));
        listenCor = CoroutineManager.Instance.StartCoroutine(IListenRequest("上传Answer里的录音:" + answer.KnowledgePoint));
    }

    private IEnumerator IUpLoad(ArchiveAnswer answer, string audioBinary)
    {
        //一直等到callback全部回调
        WaitUntil waitCallback = new WaitUntil(() =>
        {
            return WaitEnd();
        });

        //上传录音
        if (!string.IsNullOrEmpty(answer.SpellAudioLoadURL) && !string.IsNullOrEmpty(answer.SpellAudioLocalsouceKey))
        {
            // The tick count becomes the file name; for example, ticks 123 give 123.mp3. The same
            // string is matched against the reply's title, so replies to other uploads do not end
            // this wait.
            audioName = DateTime.Now.Ticks + ".mp3";
            waitCallbackCount++;
            answer.UpLoadAudio(audioBinary, audioName);
            yield return waitCallback;
        }else
        {
            XMDebug.LogError("UpLoadAnswerAudioRequest.cs-IUpLoad():", "所要上传的Answer里的录音地址为空");
            Result(false);
            yield break;
        }

        // UploadAnswerAudioDataDone set webPath before lowering the counter, so here it holds the
        // server path for this upload.
        answer.SpellAudioLoadWebURL = webPath;

        Result(true);
    }

    private void UploadAnswerAudioDataDone(string json)
    {
        Hashtable hash = MiniJSON.jsonDecode(json) as Hashtable;

        if (hash != null && hash.ContainsKey("file_path") && hash.ContainsKey("title"))
        {
            string file_path = hash["file_path"] as string;
            string title = hash["title"] as string;
            // A reply with a different title leaves the counter unchanged and is not treated as an
            // error. A reply missing file_path or title fails the request.
            if (audioName == title)
            {
                webPath = file_path;
                waitCallbackCount--;
            }
        }
        else
        {
            XMDebug.LogError("上传录音时，回调为空");
            Result(false);
        }
    }
    protected override void Result(bool result)
    {
        XMDebug.Log("上传Answer里的录音请求结果:",knowledgePoint, result);

        //复写父类 执行Result
        base.Result(result);
    }

    //释放一些变量
    protected override void Release()
    {
        base.Release();
        //移除服务端回调
        BroadcastManager.RemoveListener<string>((ushort)Assets.Scripts.FrameWork.Net.Server2AppCommand.UploadAnswerAudioDataDone, UploadAnswerAudioDataDone);
        audioName = null;
        webPath = null;

        knowledgePoint = null;
    }
}
