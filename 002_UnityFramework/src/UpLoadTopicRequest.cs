/*
 * Uploads a topic after its steps. Each step that is non-null and whose id ProxyLesson contains
 * goes through one reused UpLoadStepRequest, which also uploads its answers' audio. The loop waits
 * for each step's callback before starting the next. Only then is topic.UpLoad called, and the
 * coroutine waits for the UploadStepRecordJsonDataDone broadcast with a matching topicId. Release
 * unsubscribes that handler.
 */
using System.Collections;
using UnityEngine;
using UnityFramework;

public class UpLoadTopicRequest : ArchiveRequestBase
{
    /// <summary>
    /// Matched against the topicId in server replies, and cleared by Release.
    /// </summary>
    private string topicId;
    private const float timeOut = 10;

    /// <summary>
    /// 上传Topic
    /// </summary>
    /// <param name="topic"></param>
    /// <param name="finishCallback">执行完回调</param>
    public void UpLoad(ArchiveTopic topic, ArchiveTopicStep[] stepArray = null, Callback<bool> finishCallback = null)
    {
        listenTimeOut = timeOut;
        this.finishCallback = finishCallback;

        //判断topic是否为null
        if (topic == null)
        {
            XMDebug.LogError("UpLoadTopicRequest.cs-UpLoad():", "所要上传的Topic为空");
            Result(false);
            return;
        }
        topicId = topic.TopicId;

        //添加服务端回调
        BroadcastManager.AddListener<string>((ushort)Assets.Scripts.FrameWork.Net.Server2AppCommand.UploadStepRecordJsonDataDone, UpLoadTopicDone);

        //开启协程
        requestCor = CoroutineManager.Instance.StartCoroutine(IUpLoad(topic, stepArray));
        listenCor = CoroutineManager.Instance.StartCoroutine(IListenRequest("上传Topic:" + topicId));
    }

    private IEnumerator IUpLoad(ArchiveTopic topic, ArchiveTopicStep[] stepArray)
    {
        //一直等到callback全部回调
        WaitUntil waitCallback = new WaitUntil(() =>
        {
            return WaitEnd();
        });

        if (stepArray != null && stepArray.Length > 0)
        {
            UpLoadStepRequest upLoadStepRequest = new UpLoadStepRequest();
            for (int i = 0; i < stepArray.Length; i++)
            {
                ArchiveTopicStep step = stepArray[i];
                // Steps whose id ProxyLesson does not contain are skipped and add nothing to the
                // counter.
                if (step != null && ProxyLesson.Instance.ContainsStepID(step.Id))
                {
                    waitCallbackCount++;
                    //暂停计时
                    pauseListent = true;
                    upLoadStepRequest.UpLoad(step, step.ArchiveAnswerList.ToArray(), UpLoadStepCallback);
                    yield return waitCallback;
                }
            }
        }
        //继续计时
        pauseListent = false;

        // The topic is sent only after every accepted step upload has called back.
        waitCallbackCount++;
        //放在最后 上传topic
        topic.UpLoad();
        yield return waitCallback;

        //完成后，执行回调
        Result(true);
    }

    private void UpLoadTopicDone(string json)
    {
        Hashtable hash = MiniJSON.jsonDecode(json) as Hashtable;
        if (hash != null && hash.ContainsKey("topicId"))
        {
            string id = hash["topicId"] as string;
            // Replies for other topics leave the counter as it is. A reply without a topicId fails
            // the request.
            if (topicId.Equals(id))
            {
                waitCallbackCount--;
            }
        }
        else
        {
            Result(false);
        }
    }

    private void UpLoadStepCallback(bool result)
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
        XMDebug.Log("上传Topic请求结果:",topicId, result);

        //复写父类 执行Result
        base.Result(result);
    }

    //释放一些变量
    protected override void Release()
    {
        base.Release();
        topicId = null;

        //移除服务端回调
        BroadcastManager.RemoveListener<string>((ushort)Assets.Scripts.FrameWork.Net.Server2AppCommand.UploadStepRecordJsonDataDone, UpLoadTopicDone);
    }
}
