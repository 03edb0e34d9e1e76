/*
 * Runs the full save of a topic. First a LocalTopicRequest writes the topic and its steps locally.
 * Then, if the topic's lesson StepType is not Experience and the player is logged in, an
 * UpLoadTopicRequest sends it to the server. SavelResult returns the outcome as a
 * TopicArchiveSaveResult with separate local and server flags; it stops the request, invokes the
 * callback and releases state. No timeout listener is started here; the nested requests each start
 * their own.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class SaveTopicRequest : ArchiveRequestBase
{
    //回调
    private Callback<TopicArchiveSaveResult> allFinishCallback;
    //组件ID
    private string topicId;
    private TopicArchiveSaveResult topicArchiveSaveResult;

    /// <summary>
    /// 保存Topic
    /// </summary>
    /// <param name="topic"></param>
    /// <param name="finishCallback">执行完回调</param>
    /// <param name="stepArray">包含语音回答的数组</param>
    public void Save(ArchiveTopic topic, ArchiveTopicStep[] stepArray = null, Callback<TopicArchiveSaveResult> finishCallback = null)
    {
        allFinishCallback = finishCallback;
        //判断Topic是否为null
        if (topic == null)
        {
            XMDebug.LogError("SaveTopicRequest.cs-Save():", "所要保存的Topic为空");
            // The result object is not built on this path, so the callback gets whatever
            // topicArchiveSaveResult holds, which is null on a fresh instance.
            SavelResult(false, false);
            return;
        }

        // The array is copied into a new list, so later changes to the caller's array do not alter
        // the result's step list. A null array gives an empty list.
        topicArchiveSaveResult = new TopicArchiveSaveResult(topic, stepArray != null ? new List<ArchiveTopicStep>(stepArray) : new List<ArchiveTopicStep>());

        topicId = topic.TopicId;
        //开启协程
        requestCor = CoroutineManager.Instance.StartCoroutine(ISave(topic, stepArray));
    }

    private IEnumerator ISave(ArchiveTopic topic,ArchiveTopicStep[] stepArray = null)
    {
        //一直等到callback全部回调
        WaitUntil waitCallback = new WaitUntil(() =>
        {
            return WaitEnd();
        });
        //记录以及录音资源先保存本地
        waitCallbackCount++;        
        new LocalTopicRequest().Save(topic, stepArray, LocalTopicCallBack);
        yield return waitCallback;

        //stepType不是体验课
        //并且是登录状态才上传
        if (ProxyLesson.Instance.GetTopicById(topic.TopicId).StepType != STEP_TYPE.Experience)
        {
            if (ProxyPlayer.Instance.IsLogin)
            {
                //执行上传 topic
                //接着执行上传step所有资源文件
                waitCallbackCount++;
                new UpLoadTopicRequest().UpLoad(topic, stepArray, UpLoadTopicCallBack);
                yield return waitCallback;

                SavelResult(true, true);
            }
            else
            {
                SavelResult(true, false);
            }
        }else
        {
            SavelResult(true, false);
        }
    }

    void LocalTopicCallBack(bool result)
    {
        if (result)
        {
            waitCallbackCount--;
        }
        else
        {
            SavelResult(false,false);
        }
    }

    void UpLoadTopicCallBack(bool result)
    {
        if (result)
        {
            waitCallbackCount--;
        }
        else
        {
            // An upload failure still reports local as true, because the local save finished
            // before the upload began.
            SavelResult(true, false);
        }
    }

    void SavelResult(bool local,bool server)
    {
        if (topicArchiveSaveResult != null)
        {
            topicArchiveSaveResult.localResult = local;
            topicArchiveSaveResult.serverResult = server;
        }

        StopRequest();
        allFinishCallback?.Invoke(topicArchiveSaveResult);

        Release();
    }

    //释放一些变量
    protected override void Release()
    {
        base.Release();
        allFinishCallback = null;
        topicId = null;
    }
}
