/*
 * Saves a whole topic locally: each step goes through a LocalStepRequest in array order, and the
 * topic itself is written last. For each step the coroutine copies the topic's SaveDate onto it,
 * deletes the step's earlier local copy and saves it with its answers. Only after the step's
 * callback does it record the step on the topic with AddStepRecord. Once all steps are in, scores
 * are updated and the player's LastTimeSteps is set, and then come topic.SaveToLocal and
 * Result(true).
 */
using System.Collections;
using UnityEngine;
using UnityFramework;

public class LocalTopicRequest : ArchiveRequestBase
{
    //组件ID
    private string topicId;
    private const float timeOut = 10;

    /// <summary>
    /// 保存本地TopicStep答题记录
    /// </summary>
    /// <param name="topic"></param>
    /// <param name="finishCallback">执行完回调</param>
    /// <param name="stepArray">包含语音回答的数组</param>
    public void Save(ArchiveTopic topic, ArchiveTopicStep[] stepArray = null, Callback<bool> finishCallback = null)
    {
        listenTimeOut = timeOut;

        this.finishCallback = finishCallback;

        //判断Topic是否为null
        if (topic == null)
        {
            XMDebug.LogError("LocalTopicRequest.cs-Save():", "所要保存的Topic为空");
            Result(false);
            return;
        }
        topicId = topic.TopicId;

        //开启协程
        requestCor = CoroutineManager.Instance.StartCoroutine(ISave(topic, stepArray));
        listenCor = CoroutineManager.Instance.StartCoroutine(IListenRequest("保存本地Topic:" + topicId));
    }

    private IEnumerator ISave(ArchiveTopic topic, ArchiveTopicStep[] stepArray)
    {
        //一直等到callback全部回调
        WaitUntil waitCallback = new WaitUntil(() =>
        {
            return WaitEnd();
        });

        if (stepArray != null)
        {
            LocalStepRequest localStepRequest = new LocalStepRequest();
            for (int i = 0; i < stepArray.Length; i++)
            {
                ArchiveTopicStep archiveTopicStep = stepArray[i];
                // Every step saved in this pass carries the same SaveDate as its topic.
                archiveTopicStep.SaveDate = topic.SaveDate;
                //清空之前本地保存的step
                topic.DeleteStepFromLocal(archiveTopicStep.Id);
                // Raised before each step save and lowered by LocalStepCallback on success, so
                // steps are handled one at a time.
                waitCallbackCount++;
                //暂停计时
                pauseListent = true;
                //保存step
                localStepRequest.Save(archiveTopicStep, archiveTopicStep.ArchiveAnswerList.ToArray(), LocalStepCallback);
                yield return waitCallback;

                //添加step记录
                topic.AddStepRecord(archiveTopicStep);
                archiveTopicStep = null;
            }
        }
        //继续计时
        pauseListent = false;

        //计算分数
        if(stepArray!=null&&stepArray.Length > 0)
        {
            topic.UpdateKnowledgeTypeScore();
            ProxyPlayer.Instance.UserAccountInfo.GameInfo.LastTimeSteps = stepArray[stepArray.Length - 1].Id;
        }
       
        //保存topic
        topic.SaveToLocal();

        Result(true);
    }

    public void LocalStepCallback(bool result)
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
        XMDebug.Log("本地Topic保存请求结果:",topicId, result);

        //复写父类 执行Result
        base.Result(result);
    }

    //释放一些变量
    protected override void Release()
    {
        base.Release();
        topicId = null;
    }
}
