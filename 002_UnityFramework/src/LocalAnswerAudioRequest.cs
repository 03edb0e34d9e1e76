using System.Collections;
using UnityEngine;
using UnityFramework;

/// <summary>
/// 保存到本地
/// </summary>
public class LocalAnswerAudioRequest : ArchiveRequestBase
{
    private const float timeOut = 10;
    private string knowledgePoint;

    public void Save(ArchiveAnswer answer, Callback<bool> finishCallback)
    {
        listenTimeOut = timeOut;
        this.finishCallback = finishCallback;
        // Both failure checks call Result(false) before any coroutine starts, so finishCallback
        // runs synchronously within Save.
        if (answer == null)
        {
            XMDebug.LogError("LocalAnswerAudioRequest.cs-Save():", "所要保存的Answer为空");
            Result(false);
            return;
        }
        if (answer.AnswerSpellAudio == null)
        {
            XMDebug.LogError("LocalAnswerAudioRequest.cs-Save():", "所要保存的Answer录音AnswerSpellAudio为空");
            Result(false);
            return;
        }

        // Kept only for the log in Result. Release clears it afterwards.
        knowledgePoint = answer.KnowledgePoint;

        requestCor = CoroutineManager.Instance.StartCoroutine(ISave(answer));
        listenCor = CoroutineManager.Instance.StartCoroutine(IListenRequest("保存本地回答音频:" + answer.KnowledgePoint));
    }

    IEnumerator ISave(ArchiveAnswer answer)
    {
        WaitUntil localAudioWait = new WaitUntil(WaitEnd);
        waitCallbackCount++;
        answer.SaveAudioToLocal(LocalAnswerAudioCallback);
        yield return localAudioWait;
        Result(true);
    }

    public void LocalAnswerAudioCallback(string content)
    {
        // Only non-empty content counts as completion. A null or empty result leaves the count at
        // one, so the wait ends through the timeout with false.
        if (!string.IsNullOrEmpty(content))
        {
            waitCallbackCount--;
        }
    }

    protected override void Result(bool result)
    {
        XMDebug.Log("本地录音保存请求结果:", knowledgePoint, result);
        base.Result(result);
    }

    protected override void Release()
    {
        base.Release();
        knowledgePoint = null;
    }
}
