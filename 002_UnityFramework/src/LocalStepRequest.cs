/*
 * Saves one topic step locally. Save records the step id, then starts two coroutines on the shared
 * CoroutineManager: one does the work and one listens with a timeout of 10. The work coroutine
 * first saves each answer's spelling audio through a LocalAnswerAudioRequest, one at a time, and
 * only then writes the step with SaveToLocal. Success and failure both end in Result, which logs
 * the step id and then hands over to the base class.
 */
using System.Collections;
using UnityEngine;
using UnityFramework;

public class LocalStepRequest : ArchiveRequestBase
{
    //组件ID
    private string stepId;
    /// <summary>
    /// Handed to the base listener through listenTimeOut at the start of every Save call.
    /// </summary>
    private const float timeOut = 10;

    /// <summary>
    /// 保存本地TopicStep答题记录
    /// </summary>
    /// <param name="step">所要保存的Step</param>
    /// <param name="finishCallback">执行完回调</param>
    /// <param name="answerArray">包含语音回答的数组</param>
    public void Save(ArchiveTopicStep step, ArchiveAnswer[] answerArray = null, Callback<bool> finishCallback = null)
    {
        listenTimeOut = timeOut;

        this.finishCallback = finishCallback;

        //判断step是否为null
        if (step == null)
        {
            XMDebug.LogError("LocalStepRequest.cs-Save():", "所要保存的Step为空");
            // A null step reports false at once and starts no coroutine, which is why
            // finishCallback is stored before this check.
            Result(false);
            return;
        }
        stepId = step.Id;

        //开启协程
        requestCor = CoroutineManager.Instance.StartCoroutine(ISave(step, answerArray));
        listenCor = CoroutineManager.Instance.StartCoroutine(IListenRequest("保存本地Step:" + stepId));
    }

    public IEnumerator ISave(ArchiveTopicStep step, ArchiveAnswer[] answerArray = null)
    {
        //一直等到callback全部回调
        WaitUntil waitCallback = new WaitUntil(() =>
        {
            return WaitEnd();
        });

        //所要保存的Step里有录音文件
        //先保存录音文件
        if (answerArray != null)
        {
            // One request object serves every answer. This works because the loop waits for each
            // save's callback before starting the next one.
            LocalAnswerAudioRequest localAnswerAudioRequest = new LocalAnswerAudioRequest();
            for (int i = 0; i < answerArray.Length; i++)
            {
                ArchiveAnswer answer = answerArray[i];
                if (answer != null && answer.AnswerSpellAudio != null)
                {
                    // Raised before each audio save and lowered by LocalAnswerAudioCallback on
                    // success, so answers go one by one. Null answers and answers without
                    // AnswerSpellAudio are skipped and add nothing to the counter.
                    waitCallbackCount++;
                    //暂停计时
                    pauseListent = true;
                    //Step里的录音
                    localAnswerAudioRequest.Save(answer,LocalAnswerAudioCallback);
                    yield return waitCallback;
                }
            }
        }

        //继续计时
        pauseListent = false;

        //保存Step记录
        step.SaveToLocal();

        Result(true);
    }

    public void LocalAnswerAudioCallback(bool result)
    {
        if (result)
        {
            waitCallbackCount--;
        }
        else
        {
            Result(false);
        }
    }

    protected override void Result(bool result)
    {
        XMDebug.Log("本地Step保存请求结果:",stepId,result);

        //复写父类 执行Result
        base.Result(result);
    }

    //释放一些变量
    protected override void Release()
    {
        base.Release();
        stepId = null;
    }
}
