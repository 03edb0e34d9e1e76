/*
 * Requests a topic's archive record through ProxyNetData.GetTopicRecord and waits for the
 * E_GET_SERVER_TOPIC_DATA_DONE broadcast, with a timeout watcher as its only coroutine. The
 * broadcast JSON is accepted when its topicId matches the requested one. DownResult then passes
 * the string or null to the callback, and Release removes the listener.
 */
using System.Collections;
using UnityEngine;
using UnityFramework;

public class DownTopicRequest : ArchiveRequestBase
{
    string _topicId;

    Callback<string> resultCallback;

    private const float timeOut = 10;

    public void DownRequset(string topic, Callback<string> callback)
    {
        listenTimeOut = timeOut;
        _topicId = topic;
        resultCallback = callback;
        // An empty id reports null at once, before the listener or watcher exist.
        if (string.IsNullOrEmpty(_topicId))
        {
            XMDebug.LogError("DownTopicRequest.cs-DownRequset():", "请求Topic时TopicId为空");
            DownResult(null);
            return;
        }
        BroadcastManager.AddListener<string>(EBroadcast.E_GET_SERVER_TOPIC_DATA_DONE, OnGetServerTopicDataDone);

        listenCor = CoroutineManager.Instance.StartCoroutine(IListenRequest("请求Topic数据: " + _topicId));
        ProxyNetData.Instance.GetTopicRecord(ProxyPlayer.Instance.UserAccountInfo.PAuth, _topicId);
    }

    /// <summary>
    /// A broadcast whose topicId differs is ignored, and the request keeps waiting for another
    /// broadcast or the timeout. A payload that does not parse to a table with a topicId ends the
    /// request with null.
    /// </summary>
    private void OnGetServerTopicDataDone(string json)
    {
        Hashtable topicHashtable = MiniJSON.jsonDecode(json) as Hashtable;
        if (topicHashtable != null && topicHashtable.ContainsKey("topicId"))
        {
            if (_topicId == topicHashtable["topicId"] as string)
            {
                DownResult(json);
            }
        }
        else
        {
            XMDebug.Log("数据同步时，请求Topic回调为空");
            DownResult(null);
        }
    }

    /// <summary>
    /// After a timeout, DownResult's StopRequest stops listenCor, which is this coroutine, and that
    /// ends the loop.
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
                }
            }
            yield return wait;
        }
    }

    /// <summary>
    /// 结束请求时
    /// </summary>
    private void DownResult(string json)
    {
        XMDebug.Log("请求Topic结果:", _topicId, !string.IsNullOrEmpty(json));
        StopRequest();

        if (resultCallback != null)
        {
            resultCallback(json);
        }

        Release();
    }

    protected override void Release()
    {
        base.Release();
        BroadcastManager.RemoveListener<string>(EBroadcast.E_GET_SERVER_TOPIC_DATA_DONE, OnGetServerTopicDataDone);
        resultCallback = null;
        _topicId = "";
    }
}
