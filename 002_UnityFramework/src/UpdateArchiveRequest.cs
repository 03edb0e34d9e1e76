/*
 * Synchronizes a local archive record with a server copy, topic by topic. It compares the two
 * records and sorts each differing topic into a download queue or an upload queue. A coroutine
 * then downloads the queued topics and their steps, writes them into the local archive, and
 * uploads the queued local topics. Each request increments waitCallbackCount before the coroutine
 * yields on the inherited WaitEnd, and each successful network callback decrements it. A failing
 * callback ends the run through Result, which records still-unsent upload topics as failed,
 * reports the outcome and clears the state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using UnityEngine.Networking;
using UnityFramework;

/// <summary>
/// 进行数据更新的请求
/// </summary>
public class UpdateArchiveRequest : ArchiveRequestBase
{
    /// <summary>
    /// 服务端存档副本
    /// </summary>
    private ArchiveRecordSave serverRecord;

    /// <summary>
    /// 本地存档副本
    /// </summary>
    private ArchiveRecordSave localRecord;

    /// <summary>
    /// 需要请求上传的Topic数据
    /// </summary>
    private Dictionary<string, TopicUpdateDataBase> topicWaidUpLoadDic;

    /// <summary>
    /// 需要请求下载的Topic数据
    /// </summary>
    private Dictionary<string, TopicUpdateDataBase> topicWaitDownLoadDic;

    /// <summary>
    /// 更新结束回调，第一个是同步是否成功，第二个是否需要更新本地
    /// </summary>
    private Callback<bool, bool> allFinishCallback = null;

    /// <summary>
    /// 总更新数量
    /// </summary>
    private int updateTotalCount = 0;

    /// <summary>
    /// 已完成的更新数量
    /// </summary>
    private int updateFinishCount = 0;

    /// <summary>
    /// 更新显示Progress命令
    /// </summary>
    private ProgressableCommandBase progressShow = null;

    /// <summary>
    /// 是否有需要更新到本地的数据
    /// </summary>
    private bool isHaveLocalUpdate = false;

    /// <summary>
    /// 正在上传的topicID信息
    /// </summary>
    private string currentUpLoadTopicId = null;

    #region TopicUpdateDataBase

    /// <summary>
    /// Shared shape of one queued topic: its id plus the step ids chosen by HandleData. StepIdList
    /// is set only through the constructor, which keeps a reference to the given list.
    /// </summary>
    private abstract class TopicUpdateDataBase
    {
        /// <summary>
        /// 需要上传数据的topicId
        /// </summary>
        public string TopicId;

        /// <summary>
        /// 需要更新的StepIdLIst
        /// </summary>
        public List<string> StepIdList { get; private set; }

        public TopicUpdateDataBase(string topid, List<string> steps)
        {
            TopicId = topid;
            StepIdList = steps;
        }
    }

    /// <summary>
    /// Upload entry. UpdateToServer turns its step ids into ArchiveTopicStep objects when it sends
    /// the topic, and HandleUpLoadFail does the same for topics left unsent.
    /// </summary>
    private class TopicUpLoadData : TopicUpdateDataBase
    {
        public TopicUpLoadData(string topid, List<string> steps) : base(topid, steps)
        {
        }
    }

    /// <summary>
    /// Download entry that the network callbacks fill. TopicJson is set only when the server topic
    /// is newer than the local one, and StepJsonDic holds one JSON string per downloaded step,
    /// keyed by step id.
    /// </summary>
    private class TopicDownLoadData : TopicUpdateDataBase
    {
        /// <summary>
        /// 更新Topic下载的json
        /// </summary>
        public string TopicJson;

        /// <summary>
        /// id步骤信息对应的json
        /// </summary>
        public Dictionary<string, string> StepJsonDic;

        public TopicDownLoadData(string topid, List<string> steps) : base(topid, steps)
        {
            // Created empty so StepRequestCallBack can add to it directly and UpdateLocalData can
            // iterate it even when no step request was made.
            StepJsonDic = new Dictionary<string, string>();
        }
    }

    #endregion TopicUpdateDataBase

    public UpdateArchiveRequest()
    {
        // Both queues are created once and reused; Release clears them instead of replacing them.
        topicWaidUpLoadDic = new Dictionary<string, TopicUpdateDataBase>();
        topicWaitDownLoadDic = new Dictionary<string, TopicUpdateDataBase>();
    }

    /// <summary>
    /// 开始进行数据更新
    /// </summary>
    /// <param name="serverRecord"></param>
    /// <param name="localRecord"></param>
    public void UpdateArchive(ArchiveRecordSave serverRecord, ArchiveRecordSave localRecord,Callback<bool, bool> resultCallback)
    {
        //检查网络
        if (CmdNetStageWarring.CheckNetStage() == false)
        {
            // Without a network the callback reports failure with no local update before any field
            // is set, so neither Result nor Release runs.
            XMDebug.Log("UpdateArchiveRequest.cs-UpdateArchive():", "数据同步时，没有网络");
            resultCallback?.Invoke(false, false);
            return;
        }

        // Stored because HandleData reads both records and TopicRequestCallBack compares server
        // save times against localRecord.
        this.serverRecord = serverRecord;
        this.localRecord = localRecord;
        allFinishCallback = resultCallback;

        //整理数据，进行对比
        HandleData();

        //计算需要同步数量
        if ((topicWaitDownLoadDic.Count == 0) && (topicWaidUpLoadDic.Count == 0))
        {
            XMDebug.Log(XMDebug.COLOR.GREEN, "数据同步请求:", "本地和服务端数据一致，无需做更新");
            // With nothing to sync, Result(true) runs while updateTotalCount is still zero, so it
            // skips closing a progress UI that was never opened.
            Result(true);
            return;
        }

        // Must run before the coroutine starts, because AddProgress divides by updateTotalCount.
        CalculateUpdateCount();

        UIIntent intent = new UIIntent(EUITYPE.ProgressTip);
        // Kept in progressShow as well as handed to the UI, so AddProgress can push percentages
        // into the open ProgressTip.
        progressShow = new ProgressableCommandBase();

        intent.PutExtra("command", progressShow);
        intent.PutExtra("title", "数据同步中，请稍后");
        intent.PutExtra("tip", "温馨提示：请保持网络通畅");
        intent.PutExtra("closeable", false);

        UIManager.Instance.OpenUI(intent);

        requestCor = CoroutineManager.Instance.StartCoroutine(IUpdateArchive());
    }

    /// <summary>
    /// 整理数据，进行对比
    /// </summary>
    private void HandleData()
    {
        // Both records are modified in place: their StepsDic dictionaries are replaced by filtered
        // copies.
        var serverDic = serverRecord.topicSaveDic;
        var localDic = localRecord.topicSaveDic;

        // The first two passes cover every topic that ProxyLesson knows and that is not marked
        // Developing. They drop any step whose Id ProxyLesson does not contain, so later
        // comparisons see only current lesson steps. The filtered dictionary is built separately
        // and assigned after the inner loop, so StepsDic is not changed while it is being
        // enumerated.
        foreach (var serverPair in serverDic)
        {
            var topicID = serverPair.Key;
            if (ProxyLesson.Instance.GetTopicById(topicID) != null && ProxyLesson.Instance.GetTopicById(topicID).Developing == false)
            {
                Dictionary<string, StepSaveRecord> resevalDic = new Dictionary<string, StepSaveRecord>();
                foreach (var steppair in serverPair.Value.StepsDic)
                {
                    if (ProxyLesson.Instance.ContainsStepID(steppair.Value.Id))
                    {
                        resevalDic.Add(steppair.Key, steppair.Value);
                    }
                }
                serverPair.Value.StepsDic = resevalDic;
            }
        }
        foreach (var localpair in localDic)
        {
            var topicID = localpair.Key;
            if (ProxyLesson.Instance.GetTopicById(topicID) != null && ProxyLesson.Instance.GetTopicById(topicID).Developing == false)
            {
                Dictionary<string, StepSaveRecord> resevalDic = new Dictionary<string, StepSaveRecord>();
                foreach (var steppair in localpair.Value.StepsDic)
                {
                    if (ProxyLesson.Instance.ContainsStepID(steppair.Value.Id))
                    {
                        resevalDic.Add(steppair.Key, steppair.Value);
                    }
                }
                localpair.Value.StepsDic = resevalDic;
            }
        }

        // The third pass classifies each eligible server topic. If the topic SaveTimes differ, the
        // later record wins and its steps are queued, except those whose SaveTime equals the same
        // step in the other record. If the SaveTimes are equal, only a difference in step count
        // matters, and the record with more steps contributes the steps the other lacks. Topics
        // absent locally are queued for download with all their steps.
        foreach (var serverPair in serverDic)
        {
            string topicID = serverPair.Key;
            if (ProxyLesson.Instance.GetTopicById(topicID) != null && ProxyLesson.Instance.GetTopicById(topicID).Developing == false)
            {
                TopicSaveRecord serverTopicData = serverPair.Value;

                //Topic在本地也存在
                if (localDic.ContainsKey(topicID))
                {
                    TopicSaveRecord localTopicData = localDic[topicID];
                    //两个topic数据库的存档记录时间不同，需要进行比较
                    if (serverTopicData.SaveTime != localTopicData.SaveTime)
                    {
                        TopicSaveRecord newerTopicRecord = null;
                        TopicSaveRecord olderTopicRecord = null;
                        if (serverTopicData.SaveTime > localTopicData.SaveTime)
                        {
                            newerTopicRecord = serverTopicData;
                            olderTopicRecord = localTopicData;
                        }
                        else
                        {
                            newerTopicRecord = localTopicData;
                            olderTopicRecord = serverTopicData;
                        }

                        // Example: the server topic is at 200 with steps a(10) and b(20), and the
                        // local topic is at 150 with a(10) and b(15). The server is newer and a
                        // matches, so only b is queued for download. A step missing from the older
                        // record stays in the list.
                        List<string> needUpdateStepList = newerTopicRecord.StepsDic.Keys.ToList();
                        Dictionary<string, StepSaveRecord> newSteps = newerTopicRecord.StepsDic;
                        Dictionary<string, StepSaveRecord> OlderSteps = olderTopicRecord.StepsDic;

                        //遍历更新时间较新的topic的Step数据库
                        foreach (var stepPair in newSteps)
                        {
                            string stepID = stepPair.Key;
                            StepSaveRecord stepRecord = stepPair.Value;

                            //如果Step在另一个更新时间较旧的topic里面也存在数据
                            if (OlderSteps.ContainsKey(stepID))
                            {
                                StepSaveRecord olderStepRecord = OlderSteps[stepID];

                                //更新时间一样，则需要从需要更新列表里面移除
                                if (stepRecord.SaveTime == olderStepRecord.SaveTime)
                                {
                                    needUpdateStepList.Remove(stepPair.Key);
                                }
                            }
                        }

                        //将需要更新的数据归类
                        if (newerTopicRecord == serverTopicData)
                        {
                            TopicUpdateDataBase data = new TopicDownLoadData(topicID, needUpdateStepList);
                            topicWaitDownLoadDic[topicID] = data;
                        }
                        else
                        {
                            TopicUpdateDataBase data = new TopicUpLoadData(topicID, needUpdateStepList);
                            topicWaidUpLoadDic[topicID] = data;
                        }
                    }
                    else
                    {
                        // Example: equal SaveTimes with local steps a, b, c and server steps a, b
                        // put c on the upload queue. Equal times with equal counts queue nothing,
                        // even if the step ids differ.
                        if (localTopicData.StepsDic.Count != serverTopicData.StepsDic.Count)
                        {
                            TopicSaveRecord newerTopicRecord = null;
                            TopicSaveRecord olderTopicRecord = null;
                            if (localTopicData.StepsDic.Count > serverTopicData.StepsDic.Count)
                            {
                                newerTopicRecord = localTopicData;
                                olderTopicRecord = serverTopicData;
                            }
                            else
                            {
                                newerTopicRecord = serverTopicData;
                                olderTopicRecord = localTopicData;
                            }

                            List<string> needUpdateList = new List<string>();
                            foreach (var steprecord in newerTopicRecord.StepsDic)
                            {
                                if (olderTopicRecord.StepsDic.ContainsKey(steprecord.Key) == false && ProxyLesson.Instance.ContainsStepID(steprecord.Key))
                                {
                                    needUpdateList.Add(steprecord.Key);
                                }
                            }

                            //将需要更新的数据归类
                            if (newerTopicRecord == serverTopicData)
                            {
                                TopicUpdateDataBase data = new TopicDownLoadData(topicID, needUpdateList);
                                topicWaitDownLoadDic[topicID] = data;
                            }
                            else
                            {
                                TopicUpdateDataBase data = new TopicUpLoadData(topicID, needUpdateList);
                                topicWaidUpLoadDic[topicID] = data;
                            }
                        }
                    }
                }
                else
                {
                    List<string> needUpdateStepList = serverTopicData.StepsDic.Keys.ToList();
                    TopicUpdateDataBase data = new TopicDownLoadData(topicID, needUpdateStepList);
                    topicWaitDownLoadDic[topicID] = data;
                }
            }
        }

        //本地字典中包含而服务端缺失的文件夹列表
        foreach (var localPair in localDic)
        {
            string topicID = localPair.Key;
            // The fourth pass uploads local-only topics. Unlike the server pass, it also excludes
            // topics whose StepType is Experience, and it filters step ids again with
            // ContainsStepID.
            if ((ProxyLesson.Instance.GetTopicById(topicID) != null)
                && (ProxyLesson.Instance.GetTopicById(topicID).Developing == false)
                && (ProxyLesson.Instance.GetTopicById(topicID).StepType != STEP_TYPE.Experience))
            {
                TopicSaveRecord localTopicData = localPair.Value;
                if (serverDic.ContainsKey(topicID) == false)
                {
                    List<string> needUpdateStepList = localTopicData.StepsDic.Keys.ToList();
                    // Walking backwards lets RemoveAt drop entries without shifting the indexes
                    // still to be visited.
                    for (int i = needUpdateStepList.Count - 1; i >= 0; i--)
                    {
                        if (!ProxyLesson.Instance.ContainsStepID(needUpdateStepList[i]))
                        {
                            needUpdateStepList.RemoveAt(i);
                        }
                    }
                    TopicUpdateDataBase data = new TopicUpLoadData(topicID, needUpdateStepList);
                    topicWaidUpLoadDic[topicID] = data;
                }
            }
        }
    }

    /// <summary>
    /// 用于计算topicID和stepID的总数，用于计算制作进度显示
    /// </summary>
    private void CalculateUpdateCount()
    {
        //Topic
        int topicCount = topicWaitDownLoadDic.Count;
        int stepCount = 0;
        string downStr = null;
        foreach (var item in topicWaitDownLoadDic)
        {
            // downStr starts null, and concatenation treats null as empty; the string only feeds
            // the log, listing each topic with its comma-joined step ids.
            downStr += item.Key + ": " + string.Join(",", item.Value.StepIdList) + "\n";
            stepCount += item.Value.StepIdList.Count;
        }

        int uptopicCount = topicWaidUpLoadDic.Count;
        int upstepCount = 0;
        string upStr = null;
        foreach (var item in topicWaidUpLoadDic)
        {
            upStr += item.Key + ": " + string.Join(",", item.Value.StepIdList) + "\n";
            upstepCount += item.Value.StepIdList.Count;
        }

        // Each download topic counts twice, once in TopicRequestCallBack and once in
        // UpdateLocalData, and each upload topic counts once in UpdateToServer; step requests add
        // no progress. Example: 3 download topics and 2 upload topics give 3 * 2 + 2 = 8.
        updateTotalCount = topicCount * 2 + uptopicCount;

        if (topicCount > 0 || stepCount > 0)
        {
            XMDebug.Log(XMDebug.COLOR.GREEN, "需要下载的数据量:Topic:" + topicCount + "个,Step:" + stepCount + "个");
            XMDebug.Log("需要下载的数据为:" + downStr);
        }
        if (uptopicCount > 0 || upstepCount > 0)
        {
            Debug.Log("需要上传的数据量:Topic:" + uptopicCount + "个,Step:" + upstepCount + "个");
            Debug.Log("需要上传的数据为:" + upStr + "\n");
        }
    }

    /// <summary>
    /// 开始更新的协成
    /// </summary>
    /// <returns></returns>
    private IEnumerator IUpdateArchive()
    {
        // One WaitUntil on the inherited WaitEnd is reused after every request in this coroutine.
        WaitUntil wait = new WaitUntil(WaitEnd);

        // A list snapshot is indexed here while the callbacks write into the same entry objects
        // through the dictionary.
        List<TopicUpdateDataBase> topicList = topicWaitDownLoadDic.Values.ToList();
        DownTopicRequest topicreq = new DownTopicRequest();
        DownStepRequest stepreq = new DownStepRequest();
        for (int i = 0; i < topicList.Count; i++)
        {
            string topic = topicList[i].TopicId;

            waitCallbackCount++;
            topicreq.DownRequset(topic, TopicRequestCallBack);
            yield return wait;

            if (topicList[i].StepIdList != null && topicList[i].StepIdList.Count > 0)
            {
                // A single queued step is fetched by its id. Two or more fetch every step of the
                // topic in one request, so StepJsonDic may hold steps beyond StepIdList. An empty
                // list sends no step request.
                if (topicList[i].StepIdList.Count == 1)
                {
                    waitCallbackCount++;
                    stepreq.DownByStepIdRequset(topic, topicList[i].StepIdList[0], StepRequestCallBack);
                    yield return wait;
                }
                else
                {
                    waitCallbackCount++;
                    stepreq.DownByTopicIdRequset(topic, StepRequestCallBack);
                    yield return wait;
                }
            }
        }

        //更新本地数据库
        if (topicWaitDownLoadDic.Count > 0)
        {
            // isHaveLocalUpdate is set once any topic was queued for download and UpdateLocalData
            // has finished, even if no topic JSON turned out newer.
            yield return UpdateLocalData();
            isHaveLocalUpdate = true;
        }

        //上传数据
        if (topicWaidUpLoadDic.Count > 0)
        {
            yield return UpdateToServer();
        }

        //等待进度条显示完毕
        yield return new WaitForSeconds(0.1f);

        // A failing callback calls Result(false) itself, so this is the success path.
        Result(true);
    }

    /// <summary>
    /// 当数据下载完成之后，更新数据到本地数据库之中
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpdateLocalData()
    {
        // Topic JSON is applied first and the ArchiveTopic is fetched afterwards. If no
        // ArchiveTopic exists, its step JSON is skipped, but progress still advances.
        List<TopicUpdateDataBase> topicList = topicWaitDownLoadDic.Values.ToList();
        for (int i = 0; i < topicList.Count; i++)
        {
            string topicId = topicList[i].TopicId;
            TopicDownLoadData data = topicList[i] as TopicDownLoadData;

            //如果下载了Topic对应Json，则进行更新
            if (!string.IsNullOrEmpty(data.TopicJson))
            {
                ArchiveManager.Instance.UpdateByServerTopicData(topicId, data.TopicJson);
            }

            ArchiveTopic topic = ArchiveManager.Instance.GetArchiveTopic(topicId);

            if (topic != null)
            {
                //将数据库步骤逐个更新
                foreach (var stepPair in data.StepJsonDic)
                {
                    topic.UpdateByServerStepData(stepPair.Key, stepPair.Value);
                    // Yielding after each step spreads the writes over frames.
                    yield return null;
                }
            }

            AddProgress(1);
            yield return null;
        }
    }

    /// <summary>
    /// 当有文件需要上传时，将进行上传
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpdateToServer()
    {
        WaitUntil wait = new WaitUntil(WaitEnd);

        List<TopicUpdateDataBase> topicList = topicWaidUpLoadDic.Values.ToList();

        for (int i = 0; i < topicList.Count; i++)
        {
            TopicUpLoadData data = topicList[i] as TopicUpLoadData;

            // Topics with no ArchiveTopic are skipped: no request is sent, no progress is added,
            // and the entry stays in topicWaidUpLoadDic.
            ArchiveTopic topic = ArchiveManager.Instance.GetArchiveTopic(data.TopicId);
            if (topic != null)
            {
                List<ArchiveTopicStep> topicSteps = new List<ArchiveTopicStep>();
                for (int j = 0; j < data.StepIdList.Count; j++)
                {
                    //得到需要更新的ArchiveTopicStep
                    ArchiveTopicStep step = topic.GetArchiveStepById(data.StepIdList[j]);
                    // Step ids with no ArchiveTopicStep are left out; the topic is still sent,
                    // possibly with an empty step array.
                    if (step != null)
                    {
                        topicSteps.Add(step);
                    }
                }

                waitCallbackCount++;

                // Set before the request so SendTopicRequestCallBack knows which queue entry to
                // remove.
                currentUpLoadTopicId = topic.TopicId;
                UpLoadTopicRequest up = new UpLoadTopicRequest();
                up.UpLoad(topic, topicSteps.ToArray(), SendTopicRequestCallBack);
                yield return wait;

                AddProgress(1);
            }
        }
    }

    #region 回调处理

    /// <summary>
    /// 增加进度，用于推动Progress显示进度
    /// </summary>
    /// <param name="index"></param>
    private void AddProgress(int index)
    {
        updateFinishCount += index;
        float progress = 0;
        // Multiplying by 1.0f forces float division, and the int cast truncates. Example: 5 of 8
        // gives 62.5, shown as 62. updateTotalCount is positive here because the coroutine runs
        // only when a queue is non-empty.
        progress = (updateFinishCount / (updateTotalCount * 1.0f)) * 100;
        progress = Mathf.Clamp(progress, 0, 100);
        progressShow.NotifyProgress((int)progress);
    }

    /// <summary>
    /// 获取一个topic下载的结果
    /// </summary>
    /// <param name="json"></param>
    private void TopicRequestCallBack(string json)
    {
        // An empty reply fails the whole sync through Result(false) without decrementing the
        // counter.
        if (!string.IsNullOrEmpty(json))
        {
            var dirItem = MiniJSON.jsonDecode(json) as Hashtable;
            string topicId = dirItem["topicId"] as string;
            int saveTime = 0;
            // A saveData value that fails to parse leaves saveTime at 0.
            int.TryParse(dirItem["saveData"].ToString(), out saveTime);

            int localSaveTime = 0;

            if (localRecord.topicSaveDic.ContainsKey(topicId) && (localRecord.topicSaveDic[topicId] != null))
            {
                localSaveTime = localRecord.topicSaveDic[topicId].SaveTime;
            }

            // Topic JSON is kept only when the server time is strictly later than the local
            // topic's time, using 0 when the topic is not local. Example: server 200 against local
            // 150 keeps it. With equal times, as in HandleData's step-count case, only the steps
            // are applied.
            if ((topicWaitDownLoadDic.ContainsKey(topicId))
                 && (topicWaitDownLoadDic[topicId] != null)
                 && (saveTime > localSaveTime))
            {
                TopicDownLoadData data = topicWaitDownLoadDic[topicId] as TopicDownLoadData;
                data.TopicJson = json;
            }

            AddProgress(1);

            waitCallbackCount--;
        }
        else
        {
            Result(false);
        }

    }

    /// <summary>
    /// 获取一个Step的下载结果
    /// </summary>
    /// <param name="jsonArray"></param>
    private void StepRequestCallBack(string[] jsonArray)
    {
        if ((jsonArray != null) && (jsonArray.Length > 0))
        {
            // The first entry's id is looked up in ProxyLesson to find the owning topic, and every
            // entry in the array is filed under that topic. If that step is unknown, the whole
            // reply is discarded, yet the counter is still decremented.
            var dirItem = MiniJSON.jsonDecode(jsonArray[0]) as Hashtable;
            string stepID = dirItem["id"] as string;
            TopicStepData stepData = ProxyLesson.Instance.GetStepById(stepID);
            if (stepData != null)
            {
                string belongTopicId = stepData.BelongTopicId;

                for (int i = 0; i < jsonArray.Length; i++)
                {
                    dirItem = MiniJSON.jsonDecode(jsonArray[i]) as Hashtable;
                    stepID = dirItem["id"] as string;
                    if ((topicWaitDownLoadDic.ContainsKey(belongTopicId)) && (topicWaitDownLoadDic[belongTopicId] != null))
                    {
                        TopicDownLoadData data = topicWaitDownLoadDic[belongTopicId] as TopicDownLoadData;
                        // Dictionary.Add throws if the same step id is added twice for a topic.
                        data.StepJsonDic.Add(stepID, jsonArray[i]);
                    }
                }
            }

            waitCallbackCount--;
        }
        else
        {
            Result(false);
        }

    }

    /// <summary>
    /// 发送完毕一个topic的数据之后，认为结束
    /// </summary>
    /// <param name="result"></param>
    private void SendTopicRequestCallBack(bool result)
    {
        if (result == true)
        {
            // Removing the sent topic means a later failure passes only unsent topics to
            // HandleUpLoadFail.
            if (topicWaidUpLoadDic.ContainsKey(currentUpLoadTopicId))
            {
                topicWaidUpLoadDic.Remove(currentUpLoadTopicId);
            }
            currentUpLoadTopicId = null;

            waitCallbackCount--;
        }
        else
        {
            Result(false);
        }
    }

    #endregion 回调处理


    protected override void Result(bool result)
    {
        StopRequest();

        // updateTotalCount is non-zero only when UpdateArchive opened the progress UI.
        if (updateTotalCount > 0)
            UIManager.Instance.CloseUI(EUITYPE.ProgressTip, null); //关闭UI

        if (result == false)
        {
            // A failure in any phase, downloads included, records the remaining upload topics as
            // failed.
            HandleUpLoadFail();
        }

        // The second flag is true only if the download phase finished its local writes before this
        // call.
        allFinishCallback?.Invoke(result, isHaveLocalUpdate);
        Release();
    }


    /// <summary>
    /// 同步失败时处理同步失败topic
    /// </summary>
    private void HandleUpLoadFail()
    {
        //处理同步失败的topic
        foreach (var topicUp in topicWaidUpLoadDic)
        {
            TopicUpdateDataBase updateData = topicUp.Value;
            // Steps are resolved against the current ArchiveManager topic and must still be known
            // to ProxyLesson; topics without an ArchiveTopic are not recorded.
            ArchiveTopic topic = ArchiveManager.Instance.GetArchiveTopic(updateData.TopicId);
            if (topic != null)
            {
                List<ArchiveTopicStep> topicSteps = new List<ArchiveTopicStep>();
                foreach (var item in updateData.StepIdList)
                {
                    //得到需要更新的ArchiveTopicStep
                    ArchiveTopicStep step = topic.GetArchiveStepById(item);
                    if (step != null && ProxyLesson.Instance.ContainsStepID(step.Id))
                    {
                        topicSteps.Add(step);
                    }
                }

                ArchiveManager.Instance.AddUpLoadFailTopicArchive(topic, topicSteps);
            }
        }
    }

    protected override void Release()
    {
        // Runs after the caller has been notified; the dictionaries are cleared in place so the
        // same instances serve any later run.
        base.Release();
        serverRecord = null;
        localRecord = null;
        topicWaidUpLoadDic.Clear();
        topicWaitDownLoadDic.Clear();
        allFinishCallback = null;
        progressShow = null;
    }
}
