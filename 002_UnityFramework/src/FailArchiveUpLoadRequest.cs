/*
 * Retries uploading topic archives whose earlier upload failed, one topic at a time. IUpLoad walks
 * a snapshot of the dictionary's values, sends each topic and its steps through one
 * UpLoadTopicRequest, and waits until SendTopicRequestCallBack decrements waitUpLoadCount.
 * Successful topics are removed from the dictionary. The first failure ends the run and registers
 * whatever remains with ArchiveManager as failed. If CoroutineManager is destroyed mid-run,
 * OnClientDestroy records the remaining entries and saves the failure record locally.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityFramework;

public class FailArchiveUpLoadRequest : ArchiveRequestBase
{
    Dictionary<string, TopicUpLoadFailCatch> topicUpLoads;
    int waitUpLoadCount;
    string currentUpLoadTopicId;
    /// <summary>
    /// 逐个补传上传失败的专辑存档
    /// </summary>
    /// <param name="dic"></param>
    public void UpLoad(Dictionary<string, TopicUpLoadFailCatch> dic)
    {
        // Subscribed for the duration of the run. Release unsubscribes.
        CoroutineManager.Instance.onDestroy += OnClientDestroy;

        topicUpLoads = dic;
        requestCor = CoroutineManager.Instance.StartCoroutine(IUpLoad());
    }

    IEnumerator IUpLoad()
    {
        // Iterates a copied array, so removals from topicUpLoads in the callback do not disturb
        // the loop.
        TopicUpLoadFailCatch[] waitUpLoad = topicUpLoads.Values.ToArray();
        if (waitUpLoad != null)
        {
            UpLoadTopicRequest topicRequest = new UpLoadTopicRequest();
            for (int i = 0; i < waitUpLoad.Length; i++)
            {
                // Entries without an archiveTopic are skipped and stay in the dictionary, yet the
                // run still ends with Result(true).
                if (waitUpLoad[i].archiveTopic != null)
                {
                    waitUpLoadCount++;
                    currentUpLoadTopicId = waitUpLoad[i].TopicId;
                    // The same UpLoadTopicRequest instance is reused for every topic.
                    topicRequest.UpLoad(waitUpLoad[i].archiveTopic, waitUpLoad[i].stepDic.Values.ToArray(), SendTopicRequestCallBack);
                    // Polls every frame until the callback brings the count back to zero. On
                    // failure, Result stops this coroutine instead.
                    while (waitUpLoadCount != 0)
                    {
                        yield return null;
                    }
                }
            }
        }

        Result(true);
    }

    private void SendTopicRequestCallBack(bool result)
    {
        if (result)
        {

            // currentUpLoadTopicId names the entry that just succeeded, so only one upload may be
            // outstanding at a time.
            if (topicUpLoads.ContainsKey(currentUpLoadTopicId))
            {
                topicUpLoads.Remove(currentUpLoadTopicId);
            }

            currentUpLoadTopicId = null;
            waitUpLoadCount--;
        }
        else
        {
            Result(false);
        }
    }

    /// <summary>
    /// Overrides the base without invoking finishCallback. It only logs and, on failure, hands
    /// every remaining entry back to ArchiveManager. Release then clears the dictionary, which is
    /// the same object the caller passed in.
    /// </summary>
    protected override void Result(bool result)
    {
        StopRequest();
        if (!result)
        {
            if (topicUpLoads.Count > 0)
            {
                foreach (var kvp in topicUpLoads)
                {
                    ArchiveManager.Instance.AddUpLoadFailTopicArchive(kvp.Value.archiveTopic, kvp.Value.stepDic.Values.ToList());
                }
            }
            XMDebug.Log("补传存档失败");
        }
        else
        {
            XMDebug.Log("补传存档成功");
        }
        Release();
    }

    private void OnClientDestroy()
    {
        if (topicUpLoads.Count > 0)
        {
            foreach (var kvp in topicUpLoads)
            {
                ArchiveManager.Instance.AddUpLoadFailTopicArchive(kvp.Value.archiveTopic, kvp.Value.stepDic.Values.ToList());
                ArchiveManager.Instance.SaveArchiveFailRecordToLocal();
            }
        }
    }

    protected override void Release()
    {
        base.Release();
        topicUpLoads.Clear();
        waitUpLoadCount = 0;
        currentUpLoadTopicId = null;
        CoroutineManager.Instance.onDestroy -= OnClientDestroy;
    }
}
