/*
 * Uploads one step: first the audio of each of its answers through UpLoadAnswerAudioRequest, then
 * the step record itself. An answer is sent only if it has both a load URL and a local source key
 * and GetAudioContent returns non-empty content. Other answers are skipped without touching the
 * counter. If any audio was uploaded, the step is saved locally again, because each audio upload
 * writes its web URL into the answer. The step upload then waits for the server's UpLoadStepDone
 * broadcast carrying this step's id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class UpLoadStepRequest : ArchiveRequestBase
{
    //组件ID
    private string stepId;
    private const float timeOut = 10;

    /// <summary>
    /// 上传化StepRecord
    /// </summary>
    /// <param name="step"></param>
    /// <param name="answerArray"></param>
    /// <param name="finishCallback">执行完回调</param>
    public void UpLoad(ArchiveTopicStep step, ArchiveAnswer[] answerArray, Callback<bool> finishCallback = null)
    {
        listenTimeOut = timeOut;

        this.finishCallback = finishCallback;

        //判断step是否为null
        if (step == null)
        {
            XMDebug.LogError("UpLoadStepRequest.cs-UpLoad():", "所要上传的Step为空");
            Result(false);
            return;
        }
        // UpLoadStepDone uses this to pick out the reply for this step from the shared broadcast.
        stepId = step.Id;

        //添加服务端回调
        BroadcastManager.AddListener<string>((ushort)Assets.Scripts.FrameWork.Net.Server2AppCommand.UpLoadStepDone, UpLoadStepDone);

        //开启协程
        requestCor = CoroutineManager.Instance.StartCoroutine(IUpLoad(step, answerArray));
        listenCor = CoroutineManager.Instance.StartCoroutine(IListenRequest("上传Step:" + stepId));
    }

    private IEnumerator IUpLoad(ArchiveTopicStep step, ArchiveAnswer[] answerArray)
    {
        //一直等到callback全部回调
        WaitUntil waitCallback = new WaitUntil(() =>
        {
            return WaitEnd();
        });

        bool changedFileAfterSave = false;
        if (answerArray != null)
        {
            // A single audio request object is reused. Uploads run strictly one after another
            // because each waits for its callback.
            UpLoadAnswerAudioRequest upLoadAnswerAudioRequest = new UpLoadAnswerAudioRequest();
            for (int i = 0; i < answerArray.Length; i++)
            {
                ArchiveAnswer answer = answerArray[i];
                if (answer != null && !string.IsNullOrEmpty(answer.SpellAudioLoadURL) && !string.IsNullOrEmpty(answer.SpellAudioLocalsouceKey))
                {
                    string audioBinary = answer.GetAudioContent();
                    if (string.IsNullOrEmpty(audioBinary))
                    {
                        continue;
                    }
                    waitCallbackCount++;
                    //暂停计时
                    pauseListent = true;
                    upLoadAnswerAudioRequest.UpLoad(answer, audioBinary, UpLoadAnswerAudioCallback);
                    yield return waitCallback;

                    // Set only after an upload's wait has ended. For example, three answers of
                    // which only one has audio content lead to one upload and one extra local
                    // save.
                    changedFileAfterSave = true;
                }
            }
        }
        //继续计时
        pauseListent = false;

        //录音上传后，需要重新保存一次记录
        //只有有改动的录音文件才需要保存
        if (changedFileAfterSave)
        {
            step.SaveToLocal();
        }
        
        //上传step
        waitCallbackCount++;
        // The counter raised just before step.UpLoad is lowered only by a reply whose id equals
        // stepId.
        step.UpLoad();
        yield return waitCallback;

        Result(true);
    }

    private void UpLoadStepDone(string json)
    {
        Hashtable hash = MiniJSON.jsonDecode(json) as Hashtable;
        if (hash != null && hash.ContainsKey("id"))
        {
            string id = hash["id"] as string;
            if (stepId == id)
            {
                waitCallbackCount--;
            }
        }
        else
        {
            // A reply without an id fails the request, while a reply with a different id is
            // ignored.
            Result(false);
        }
    }

    private void UpLoadAnswerAudioCallback(bool result)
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
        XMDebug.Log("上传Step请求结果:", stepId, result);

        //复写父类 执行Result
        base.Result(result);
    }


    //释放一些变量
    protected override void Release()
    {
        base.Release();
        stepId = null;

        //移除服务端回调
        BroadcastManager.RemoveListener<string>((ushort)Assets.Scripts.FrameWork.Net.Server2AppCommand.UpLoadStepDone, UpLoadStepDone);
    }
}
