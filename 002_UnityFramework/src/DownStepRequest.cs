/*
 * Requests step archive data from the server through ProxyNetData, then waits for the
 * E_GET_SERVER_TOPIC_STEP_DATA_DONE broadcast and returns the raw JSON strings without saving
 * them. Each entry point registers the broadcast listener, starts a timeout watcher as listenCor
 * (requestCor is never set), and then calls GetLearnRecord. Whichever comes first, the broadcast
 * handler or the timeout, calls DownResult. DownResult hands the array or null to the callback,
 * and its Release removes the listener.
 */
using System.Collections;
using UnityEngine;
using UnityFramework;

/// <summary>
/// 下载Step，只能下载到流，结果不考虑保存，保存交给上层逻辑完成
/// </summary>
public class DownStepRequest : ArchiveRequestBase
{
    string _topicId;
    string _stepId;

    Callback<string[]> resultCallback;

    private const float timeOut = 10;

    /// <summary>
    /// 下载覆盖所属的数据流
    /// </summary>
    public void DownByTopicIdRequset(string topicId, Callback<string[]> callback)
    {
        listenTimeOut = timeOut;
        _topicId = topicId;
        resultCallback = callback;
        // An empty topic id fails at once with null, before any listener is added.
        if (string.IsNullOrEmpty(topicId))
        {
            XMDebug.LogError("DownStepRequest.cs-DownByTopicIdRequset():", "请求Step数组时Topic为空");
            DownResult(null);
            return;
        }
        // Registered before the request goes out. Release removes it on every completion path
        // through DownResult.
        BroadcastManager.AddListener<string[]>(EBroadcast.E_GET_SERVER_TOPIC_STEP_DATA_DONE, OnGetServerTopicStepDataDone);

        listenCor = CoroutineManager.Instance.StartCoroutine(IListenRequest("请求Step数组数据: " + topicId));
        // Both entry points use GetLearnRecord: this one passes the topic id, the step variant
        // passes the step id.
        ProxyNetData.Instance.GetLearnRecord(ProxyPlayer.Instance.UserAccountInfo.PAuth, _topicId);
    }

    public void DownByStepIdRequset(string topicId, string stepId, Callback<string[]> callback)
    {
        listenTimeOut = timeOut;
        _topicId = topicId;
        _stepId = stepId;
        resultCallback = callback;
        // Only stepId is validated here. topicId may be empty, and it is then compared as-is in
        // the handler.
        if (string.IsNullOrEmpty(stepId))
        {
            XMDebug.LogError("DownStepRequest.cs-DownByStepIdRequset():", "请求Step时stepId为空");
            DownResult(null);
            return;
        }
        BroadcastManager.AddListener<string[]>(EBroadcast.E_GET_SERVER_TOPIC_STEP_DATA_DONE, OnGetServerTopicStepDataDone);

        listenCor = CoroutineManager.Instance.StartCoroutine(IListenRequest("请求Step数据: " + stepId));
        ProxyNetData.Instance.GetLearnRecord(ProxyPlayer.Instance.UserAccountInfo.PAuth, stepId);
    }

    /// <summary>
    /// Only the first array element is inspected, and its id looks up a TopicStepData in
    /// ProxyLesson. Unknown steps are accepted, known steps only when BelongTopicId equals
    /// _topicId, and anything else yields null. For example, with topicId "T1", a known step
    /// belonging to "T2" returns null.
    /// </summary>
    private void OnGetServerTopicStepDataDone(string[] jsonArray)
    {
        if (jsonArray != null && jsonArray.Length > 0)
        {
            Hashtable stepHashtable = MiniJSON.jsonDecode(jsonArray[0]) as Hashtable;
            if (stepHashtable != null && stepHashtable.ContainsKey("id"))
            {
                string stepId = stepHashtable["id"] as string;
                TopicStepData stepData = ProxyLesson.Instance.GetStepById(stepId);
                if (stepData == null)
                {
                    DownResult(jsonArray);
                }
                else if (_topicId == stepData.BelongTopicId)
                {
                    DownResult(jsonArray);
                }
                else
                {
                    DownResult(null);
                }
            }
            else
            {
                XMDebug.Log("数据同步时，请求Step回调缺少Id值:" + jsonArray);
                DownResult(null);
            }

        }
        else
        {
            XMDebug.Log("数据同步时，请求Step回调为空");
            DownResult(null);
        }
    }

    /// <summary>
    /// The loop does not check requestCor, because this request never sets it. It ends through the
    /// break, or when DownResult's StopRequest stops listenCor.
    /// </summary>
    protected override IEnumerator IListenRequest(string content = "")
    {
        float timer = 0;
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        while (true)
        {
            if (!pauseListent)
            {
                timer += Time.deltaTime;
                if (timer >= listenTimeOut)
                {
                    XMDebug.Log(content, "请求时超时:" + timer + "秒", "原设定:" + listenTimeOut + "秒");
                    DownResult(null);
                    break;
                }
            }
            yield return wait;
        }
    }

    /// <summary>
    /// 结束请求时
    /// </summary>
    private void DownResult(string[] jsonArray)
    {
        XMDebug.Log("请求Step结果:", _topicId, _stepId, jsonArray != null);
        StopRequest();

        if (resultCallback != null)
        {
            resultCallback(jsonArray);
        }
        Release();
    }

    protected override void Release()
    {
        base.Release();
        // Once the listener is removed, a broadcast arriving after a timeout or result is no
        // longer handled by this instance.
        BroadcastManager.RemoveListener<string[]>(EBroadcast.E_GET_SERVER_TOPIC_STEP_DATA_DONE, OnGetServerTopicStepDataDone);

        resultCallback = null;
        _topicId = null;
        _stepId = null;
    }
}
