/*
 * Keeps the current player's saved progress on disk and in memory. It holds a player record plus
 * topic and step archives in one folder per player id under Unity's persistent data path, and
 * caches topics once they are loaded. SwitchPlayer must run before the calls that read the player
 * record, such as GetArchiveTopic, SaveArchive and the merge code. Saves go through SaveArchive,
 * whose result handler registers the topic; for a logged-in player whose server upload failed, it
 * records the failure in a cache that is persisted to PlayerPrefs, can be reloaded, and is
 * re-uploaded when the network returns. It also copies or merges one player's archive into
 * another, syncs against server save times, and encodes recorded answer audio to MP3 on worker
 * threads started from the per-frame update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using NAudio.Lame;
using NAudio.Wave.WZT;
using UnityEngine;
using UnityFramework;
using Debug = UnityEngine.Debug;

/// <summary>
/// Singleton reached through Instance; the state below belongs to the one player selected by
/// SwitchPlayer and is reset when that player changes.
/// </summary>
public class ArchiveManager : ISingleton
{
    private static ArchiveManager _instance;
    private ArchivePlayer _archivePlayer;       //用户存档
    /// <summary>
    /// Cache of topic archives loaded from disk or saved this session, keyed by topic id; an entry
    /// replaced by SaveArchive, or dropped by ResetArchive, is disposed.
    /// </summary>
    private Dictionary<string, ArchiveTopic> _archiveDic; //所有关卡存档记录
    /// <summary>
    /// Folder of the current player, set by LoadLocalPlayerArchive; CreateArchiveTopic and
    /// GetArchiveTopic build topic archives against it.
    /// </summary>
    private string _playerArchiveSavePath;
    private string _playerId;
    private Dictionary<string, ArchiveTopic> _waitSaveTopicDic;//自动保存的存档记录         在关卡界面退出的时候，不立即保存到本地，这个阶段的存档不会在首页显示知识星
    /// <summary>
    /// Keyed by topic id; each entry collects step archives whose server upload failed, and the map
    /// is drained by NetworkStateChanged or cleared after a successful sync.
    /// </summary>
    private Dictionary<string, TopicUpLoadFailCatch> _upLoadTopicFailDic; //服务端上传存档的失败记录
    /// <summary>
    /// Totals for the merge progress bar: updateTotalCount is the number of topics SaveMergeArchive
    /// will save, updateFinishCount the number confirmed by the server, both read by AddProgress.
    /// </summary>
    private int updateTotalCount = 0;
    private int updateFinishCount = 0;
    /// <summary>
    /// Progress command handed to the merge panel and advanced by AddProgress.
    /// </summary>
    private ProgressableCommandBase progressShow;
    /// <summary>
    /// Times one server sync, started in OnGetServeArchiveSaveTimeDone and stopped in
    /// UpdateArchiveResult.
    /// </summary>
    private Stopwatch stopwatch;
    /// <summary>
    /// One audio job: the destination MP3 path and the float samples to encode.
    /// </summary>
    public class ThreadData  //任务数据
    {
        public string filePath;
        public float[] samples;
    }

    /// <summary>
    /// Worker thread of the latest audio job, kept so OnUpdate can stop it before starting the next
    /// one.
    /// </summary>
    private Thread aliveThread = null; //executive thread
    private delegate void ThreadSyncEvent(string filePath); //delegate for native busy check thread.
    /// <summary>
    /// Points at OnSyncEvent; the worker calls it with the written path, or with an empty path when
    /// encoding fails, to report that its job is over.
    /// </summary>
    private ThreadSyncEvent SyncEvent; 
    /// <summary>
    /// Static and shared by all jobs: each SaveAudio call replaces it, so every later completion
    /// reports to the most recently supplied function.
    /// </summary>
    static Action<string> callback;
    /// <summary>
    /// Root under which every player has a folder named by id, e.g. player 42 uses
    /// persistentDataPath/Archive/42/.
    /// </summary>
    string archivePtah = Application.persistentDataPath+ "/Archive/"; //存档路径
    /// <summary>
    /// Filled by SaveAudio and drained one job at a time by OnUpdate.
    /// </summary>
    Queue<ThreadData> threadDatas = new Queue<ThreadData>(); //任务队列
    /// <summary>
    /// Allows only one encoding thread at a time: OnUpdate clears it when starting a job and
    /// OnSyncEvent sets it again when that job reports back.
    /// </summary>
    bool nextThreadAble = true;//是否可以开启线程
    /// <summary>
    /// Created lazily on first access; OnSingletonInit runs once right after construction to build
    /// the maps and subscribe to broadcasts and frame events.
    /// </summary>
    public static ArchiveManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ArchiveManager();
                _instance.OnSingletonInit();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 最近学习的关卡id
    /// </summary>
    public string LastStepId { get { return _archivePlayer.LastStepId; }}
    /// <summary>
    /// Like LastStepId and SavedTopicId, these read through _archivePlayer, so they need a player
    /// loaded by SwitchPlayer first.
    /// </summary>
    public string LastThemeId { get { return _archivePlayer.LastThemeStepId; } }
    public string LastNaturalId { get { return _archivePlayer.LastNaturalStepId; } }
    /// <summary>
    /// 当前玩家所有存档的关卡Id
    /// </summary>
    public List<string> SavedTopicId { get { return _archivePlayer.SavedTopicId; } }

    /// <summary>
    /// Registers for server save-time results and network changes and hooks the frame update and
    /// destroy events; OnClientDestroy undoes each of these.
    /// </summary>
    public void OnSingletonInit()
    {
        _archiveDic = new Dictionary<string, ArchiveTopic>();
        _waitSaveTopicDic = new Dictionary<string, ArchiveTopic>();
        _upLoadTopicFailDic = new Dictionary<string, TopicUpLoadFailCatch>();
        BroadcastManager.AddListener<ArrayList>((ushort) LocalMessager.MSG_SAVE_TIME_DONE, OnGetServeArchiveSaveTimeDone);
        BroadcastManager.AddListener<ENETWORKTYPE, ENETWORKTYPE>((ushort)LocalMessager.MSG_ENETWORKCGANGE, NetworkStateChanged);
        CoroutineManager.Instance.onUpdate += OnUpdate;
        CoroutineManager.Instance.onDestroy += OnClientDestroy;
    }
    //销毁ArchiveManager
    private void OnClientDestroy()
    {
        SaveArchiveFailRecordToLocal();   //销毁之前把还没上传的关卡存档记录保存在本地
        // Clearing must come after the save above, because SaveArchiveFailRecordToLocal reads
        // _upLoadTopicFailDic.
        _archiveDic.Clear();
        _waitSaveTopicDic.Clear();
        _upLoadTopicFailDic.Clear();
        BroadcastManager.RemoveListener<ArrayList>((ushort)LocalMessager.MSG_SAVE_TIME_DONE, OnGetServeArchiveSaveTimeDone);
        BroadcastManager.RemoveListener<ENETWORKTYPE, ENETWORKTYPE>((ushort)LocalMessager.MSG_ENETWORKCGANGE, NetworkStateChanged);
        // Unhooking OnUpdate stops the audio queue from starting further threads.
        CoroutineManager.Instance.onUpdate -= OnUpdate;
        CoroutineManager.Instance.onDestroy -= OnClientDestroy;
    }

    /// <summary>
    /// 切换当前用户
    /// </summary>
    public void SwitchPlayer(string id)
    {
        if (string.IsNullOrEmpty(id))
            return;
        // Only a change of id reloads: the id already loaded keeps its cached archives, and a null
        // or empty id is ignored.
        if (string.IsNullOrEmpty(_playerId)||!_playerId.Equals(id))
        {
            // _playerId is set first because GetUserSavePath, called during the reload, builds the
            // folder from it.
            _playerId = id;
            InitPlayerArchive(id);
        }
    }

    /// <summary>
    /// 初始化用户存档
    /// </summary>
    private void InitPlayerArchive(string id)
    {
        //释放之前用户的存档
        ResetArchive();
        //加载手机本地关于上次登录的记录
        LoadLocalPlayerArchive();
    }

    /// <summary>
    /// 释放之前用户的存档
    /// </summary>
    private void ResetArchive()
    {
        // Only cached topic archives are disposed; waiting and failed entries are dropped, and
        // failures are not persisted here, unlike in OnClientDestroy.
        foreach (var pair in _archiveDic)
        {
            pair.Value.Dispose();
        }
        _archiveDic.Clear();
        _waitSaveTopicDic.Clear();
        _upLoadTopicFailDic.Clear();
    }

    /// <summary>
    /// 加载手机本地关于上次登录的记录
    /// </summary>
    private void LoadLocalPlayerArchive()
    {
        _playerArchiveSavePath = GetUserSavePath();
        if (string.IsNullOrEmpty(_playerArchiveSavePath))
            return;
        //加载本地存档数据        
        var archivePlayer = new ArchivePlayer(_playerId, _playerArchiveSavePath);
        // Whatever LoadFromLocalPath returns, the new ArchivePlayer becomes current, and it
        // replaces the previous one only after loading.
        archivePlayer.LoadFromLocalPath(_playerArchiveSavePath);
        _archivePlayer = archivePlayer;
    }

    /// <summary>
    /// 保存用户对象到本地
    /// </summary>
    private void SaveUserToLocalData()
    {
        if (_archivePlayer != null)
            _archivePlayer.SaveToLocal();
    }

    /// <summary>
    /// 获取当前用户的本地存档文件夹路径
    /// </summary>
    private string GetUserSavePath()
    {
        // E.g. player id 123 gives persistentDataPath/Archive/123/.
        return archivePtah + _playerId + "/";
    }

    /// <summary>
    /// 删除某个用户的存档
    /// </summary>
    /// <param name="playerId"></param>
    public void DeletePlayerArchive(string playerId)
    {
        if (string.IsNullOrEmpty(playerId))
            return;
        // Removes the player's whole folder with every file under it; the in-memory cache is not
        // touched, even for the current player.
        FileTools.DeleteFolder(archivePtah + playerId);
    }

    #region 网络存档处理
    /// <summary>
    /// 获取到服务端的存档记录
    /// </summary>
    /// <param name="lastStep"></param>
    /// <param name="lastThemeStep"></param>
    /// <param name="lastNaturalStep"></param>
    public void OnGetServerPlayerDataDone(string lastStep,string lastThemeStep, string lastNaturalStep)
    {
        // Takes the last-studied ids from the server and writes the player record at once so they
        // are kept on disk; needs a player loaded by SwitchPlayer.
        _archivePlayer.InitFromServer(lastStep, lastThemeStep, lastNaturalStep);
        SaveUserToLocalData();
    }
    #endregion 

    #region 获取或生成存档记录
    /// <summary>
    /// 获取一份Topic存档
    /// </summary>
    public ArchiveTopic GetArchiveTopic(string topicId)
    {
        // Looks in the cache first, then loads from disk only when the player record lists the id;
        // a failed load returns null and caches nothing, and an id the player never saved also
        // returns null.
        ArchiveTopic topic = null;
        if (!_archiveDic.TryGetValue(topicId, out topic))
        {
            //如果该玩家存档记录包含 该关卡，则从本地加载
            if (_archivePlayer.SavedTopicId.Contains(topicId))
            {
                topic = new ArchiveTopic(topicId, _playerArchiveSavePath);
                if (topic.LoadFromLocalPath())
                    _archiveDic.Add(topic.TopicId, topic);
                else
                    topic = null;
            }
        }
        return topic;
    }

    /// <summary>
    /// 获取还未保存到本地的存档
    /// </summary>
    public ArchiveTopic GetWaitSaveTopic(string topicId)
    {
        ArchiveTopic archiveTopic;
        _waitSaveTopicDic.TryGetValue(topicId, out archiveTopic);
        return archiveTopic;
    }

    /// <summary>
    /// Holds at most one pending topic per id: the same instance again is a no-op, an empty id is
    /// ignored, and a different instance for the same id replaces the old one, whose pending steps
    /// are cleared and which is disposed.
    /// </summary>
    public void AddWaitSaveTopic(ArchiveTopic archiveTopic)
    {
        if (archiveTopic == null)
            return;
        if (_waitSaveTopicDic.ContainsValue(archiveTopic))
            return;
        if (string.IsNullOrEmpty(archiveTopic.TopicId))
            return;
        ArchiveTopic oldTopic;
        if (_waitSaveTopicDic.TryGetValue(archiveTopic.TopicId, out oldTopic)&&oldTopic!=null)
        {
            _waitSaveTopicDic.Remove(oldTopic.TopicId);
            oldTopic.WaitSaveStepList.Clear();
            oldTopic.Dispose();
        }
        _waitSaveTopicDic.Add(archiveTopic.TopicId,archiveTopic);
    }

    public void RemoveWaitSaveTopic(ArchiveTopic archiveTopic)
    {
        if (archiveTopic == null)
            return;
        // Removes by id only when this exact instance is held, so a stale instance that was
        // already replaced leaves its replacement in place.
        if (!string.IsNullOrEmpty(archiveTopic.TopicId)&&_waitSaveTopicDic.ContainsValue(archiveTopic))
        {
            _waitSaveTopicDic.Remove(archiveTopic.TopicId);
        }
    }

    /// <summary>
    /// 生成一份存档TOPIC对象
    /// </summary>
    public ArchiveTopic CreateArchiveTopic(string topicId)
    {
        // Builds an empty archive in the current player's folder; it is not cached until a caller
        // registers it, e.g. through SaveArchive.
        return new ArchiveTopic(topicId, _playerArchiveSavePath);
    }
    #endregion

    #region 保存存档
    /// <summary>
    /// 保存ArchiveTopic到本地
    /// </summary>
    public void SaveArchive(ArchiveTopic archiveTopic, Callback<TopicArchiveSaveResult> saveResult = null)
    {
        // Ignored without a topic or a loaded player, in which case neither the caller's handler
        // nor SaveArchiveResult runs.
        if (archiveTopic == null) return;
        if (_archivePlayer == null) return;
        ArchiveTopic oldTopic = null;
        // A different cached instance for this id is disposed and replaced by the one being saved,
        // so later GetArchiveTopic calls return the new one.
        if (_archiveDic.TryGetValue(archiveTopic.TopicId, out oldTopic))
        {
            if (oldTopic != archiveTopic)
                oldTopic.Dispose();
        }
        if (!_archiveDic.ContainsValue(archiveTopic))
            _archiveDic[archiveTopic.TopicId] = archiveTopic;
        // Combining the delegates makes the caller's handler run first and SaveArchiveResult
        // second; with no caller handler only SaveArchiveResult runs.
        saveResult += SaveArchiveResult;
        archiveTopic.SaveArchive(saveResult);
    }

    /// <summary>
    /// 保存结果回调处理,本地保存成功则将记录到全局存档列表
    /// </summary>
    /// <param name="saveResult"></param>
    private void SaveArchiveResult(TopicArchiveSaveResult saveResult)
    {
        // Local success registers the topic, adds its id to the player record, stamps its save
        // time except for Experience topics, and writes the player record.
        if (saveResult.localResult)
        {
            if (!_archiveDic.ContainsValue(saveResult.archiveTopic))
                _archiveDic[saveResult.archiveTopic.TopicId] = saveResult.archiveTopic;

            _archivePlayer.AddSaveTopicId(saveResult.archiveTopic.TopicId);
            if (ProxyLesson.Instance.GetTopicById(saveResult.archiveTopic.TopicId).StepType != STEP_TYPE.Experience) 
                SetArchiveTopicSaveTime(saveResult.archiveTopic);
            SaveUserToLocalData();
        }

        // Server failures are tracked only for logged-in players and non-Experience topics; when
        // not logged in, a successful local save instead adds the id to the account's game info.
        if (ProxyPlayer.Instance.IsLogin)
        {
            XMDebug.Log("存档保存结果:", saveResult.archiveTopic.TopicId, "本地:" + saveResult.localResult.ToString()+",服务端:"+saveResult.serverResult.ToString());
            if (!saveResult.serverResult)
            {
                if (ProxyLesson.Instance.GetTopicById(saveResult.archiveTopic.TopicId).StepType != STEP_TYPE.Experience)
                    AddUpLoadFailTopicArchive(saveResult.archiveTopic, saveResult.archiveStepList);
            }
                
        }
        else
        {
            XMDebug.Log("未登录存档保存结果:", saveResult.archiveTopic.TopicId, "本地:" + saveResult.localResult.ToString());
            if (saveResult.localResult)
                ProxyPlayer.Instance.UserAccountInfo.GameInfo.AddTopicId(saveResult.archiveTopic.TopicId);
             
        }        
    }
    #endregion

    #region 服务端上传存档记录管理
    /// <summary>
    /// 服务端保存失败的存档缓存
    /// </summary>
    /// <param name="topic"></param>
    /// <param name="steps"></param>
    public void AddUpLoadFailTopicArchive(ArchiveTopic topic, List<ArchiveTopicStep> steps)
    {
        if (topic == null)
            return;

        TopicUpLoadFailCatch failCatch;

        //如果还没有记录该关卡的失败记录，就生成
        if (!_upLoadTopicFailDic.ContainsKey(topic.TopicId) || _upLoadTopicFailDic[topic.TopicId] == null)
        {
            failCatch = new TopicUpLoadFailCatch(topic, steps);
            _upLoadTopicFailDic[topic.TopicId] = failCatch;
        }
        else
        {//如果已有关卡的失败记录，则更新
            failCatch = _upLoadTopicFailDic[topic.TopicId];
            if (failCatch.archiveTopic != topic)
            {
                //保存时间更晚的，覆盖旧的记录
                if (topic.SaveDate > failCatch.archiveTopic.SaveDate)
                {
                    failCatch = new TopicUpLoadFailCatch(topic, steps);
                    _upLoadTopicFailDic[topic.TopicId] = failCatch;
                }
            }
            else
            {//是同一关卡存档新的关卡步骤记录
                foreach (var step in steps)
                {
                    if (failCatch.stepDic.ContainsKey(step.Id) && failCatch.stepDic[step.Id] != null)
                    {
                        if (step.SaveDate > failCatch.stepDic[step.Id].SaveDate)
                            failCatch.stepDic[step.Id] = step;
                    }
                    else
                    {
                        failCatch.stepDic[step.Id] = step;
                    }
                }
            }
        }

        //检测网络记录
        CmdNetStageWarring.CheckNetStage();

        // Builds a comma-led id list for the log, e.g. steps a and b give ",a,b".
        string log = null;
        foreach (var step in steps)
        {
            log += "," + step.Id;
        }
        ProxyPlayer.Instance.AddTopic(topic.TopicId);
        XMDebug.Log("添加保存失败Topic记录:" + topic.TopicId + ":" + log);
    }
    #endregion

    #region 存档记录修改时间
    /// <summary>
    /// 云端或本地存档调用
    /// </summary>
    /// <param name="topic"></param>
    public void SetArchiveTopicSaveTime(ArchiveTopic topic)
    {
        // No-op until a player is loaded; the time lives on the player record, which
        // SaveUserToLocalData writes.
        if (_archivePlayer != null)
            _archivePlayer.SetArchiveTopicSaveTime(topic);
    }

    public void SetArchiveStepSaveTime(ArchiveTopicStep step)
    {
        if (_archivePlayer != null)
            _archivePlayer.SetArchiveStepSaveTime(step);
    }

    #endregion

    #region 游客存档与账号存档合并
    /// <summary>
    /// 将sourceId的本地存档复制到targetId中
    /// </summary>
    /// <param name="sourceId"></param>
    /// <param name="targetId"></param>
    public void CopyArchive(string sourceId, string targetId)
    {
        if (string.IsNullOrEmpty(sourceId) || string.IsNullOrEmpty(targetId))
            return;

        string sourcePath = archivePtah + sourceId + "/";
        ArchivePlayer sourceArchivePlayer = new ArchivePlayer(sourceId, sourcePath);
        if (!sourceArchivePlayer.LoadFromLocalPath(sourcePath))
            return;

        string targetPath = archivePtah + targetId + "/";
        ArchivePlayer targetArchivePlayer = new ArchivePlayer(targetId, targetPath);
        targetArchivePlayer.InitFromJson(sourceArchivePlayer.ToJson()); // json转化，变相复制
        // The copied JSON carries the source id, so the target id is set after it.
        targetArchivePlayer.PlayerId = targetId;


        // archiveTopics maps each target topic to its target steps; spellAudios maps each source
        // audio file to its destination file.
        Dictionary<ArchiveTopic, List<ArchiveTopicStep>> archiveTopics = new Dictionary<ArchiveTopic, List<ArchiveTopicStep>>();
        Dictionary<string, string> spellAudios = new Dictionary<string, string>();
        string[] sourceTopicIds = sourceArchivePlayer.SavedTopicId.ToArray();

        //获取保存数据存档关卡信息
        ArchiveTopic[] sourceArchiveTopics = new ArchiveTopic[sourceTopicIds.Length];
        // Topics and steps that fail to load are skipped and not copied; a topic's steps go under
        // the target folder plus the topic id.
        for (int i = 0; i < sourceArchiveTopics.Length; i++)
        {
            sourceArchiveTopics[i] = new ArchiveTopic(sourceTopicIds[i], sourcePath);
            if (sourceArchiveTopics[i].LoadFromLocalPath())
            {
                ArchiveTopic targetTopic = new ArchiveTopic(sourceTopicIds[i],targetPath);
                targetTopic.InitFromJson(sourceArchiveTopics[i].ToJson());
                archiveTopics.Add(targetTopic, new List<ArchiveTopicStep>());
                string[] sourceStepIds = sourceArchiveTopics[i].SavedStepId.ToArray();
                ArchiveTopicStep[] sourceArchiveSteps = new ArchiveTopicStep[sourceStepIds.Length];
                for (int j = 0; j < sourceArchiveSteps.Length; j++)
                {
                    sourceArchiveSteps[j] = sourceArchiveTopics[i].CreateArchiveStepById(sourceStepIds[j]);
                    if (sourceArchiveSteps[j].LoadFromLocalPath())
                    {
                        ArchiveTopicStep targetStep = new ArchiveTopicStep(sourceStepIds[j],targetPath+sourceTopicIds[i]+"/");
                        targetStep.InitFromJson(sourceArchiveSteps[j].ToJson());
                        archiveTopics[targetTopic].Add(targetStep);
                        //加载自由拼词语音数据
                        ArchiveAnswer[] sourceAnswers = sourceArchiveSteps[j].ArchiveAnswerList.ToArray();
                        for (int ans = 0; ans < sourceAnswers.Length; ans++)
                        {
                            // Only answers with both a folder and a file key have audio. Indexes
                            // line up because targetStep was built from the source step's JSON.
                            // The target answer is pointed at the target topic folder and the file
                            // pair is queued; Dictionary.Add throws if two answers name the same
                            // source file.
                            if (!string.IsNullOrEmpty(sourceAnswers[ans].SpellAudioLoadURL)
                                && !string.IsNullOrEmpty(sourceAnswers[ans].SpellAudioLocalsouceKey))
                            {
                                targetStep.ArchiveAnswerList[ans].SpellAudioLoadURL = targetPath + sourceTopicIds[i]+"/";
                                spellAudios.Add(sourceAnswers[ans].SpellAudioLoadURL + sourceAnswers[ans].SpellAudioLocalsouceKey,targetStep.ArchiveAnswerList[ans].SpellAudioLoadURL+targetStep.ArchiveAnswerList[ans].SpellAudioLocalsouceKey);
                            }
                        }

                    }
                }
            }
        }

        // Audio is copied first, then each topic's steps before the topic itself, and the player
        // record last, after every file it refers to.
        foreach (var audio in spellAudios)
        {
            FileTools.FileCopy(audio.Key,audio.Value);
        }
        
        foreach (var pair in archiveTopics)
        {
            if (pair.Value != null)
            {
                ArchiveTopicStep[] steps = pair.Value.ToArray();
                if (steps != null)
                {
                    for (int i = 0; i < steps.Length; i++)
                    {
                        steps[i].SaveToLocal();
                    }
                }
            }
            if (pair.Key != null)
                pair.Key.SaveToLocal();
        }
        targetArchivePlayer.SaveToLocal();
        XMDebug.Log("同步" + sourceId + "本地存档数据到" + targetId);
    }

    /// <summary>
    /// 合并游客文件夹和账号文件夹
    /// </summary>
    /// <param name="sourceId">游客</param>
    /// <param name="targetId">账号</param>
    public void MergeArchive(string sourceId, string targetId)
    {
        if (string.IsNullOrEmpty(sourceId) || string.IsNullOrEmpty(targetId))
            return;

        string sourcePath = archivePtah + sourceId + "/";
        string targetPath = archivePtah + targetId + "/";
        ArchivePlayer sourceArchivePlayer = new ArchivePlayer(sourceId, sourcePath);
        if (!sourceArchivePlayer.LoadFromLocalPath(sourcePath))   //先加载老用户存档 原数据
            return;
        XMDebug.Log(XMDebug.COLOR.CYAN, sourceId, targetId,"正在合并存档数据……");

        Dictionary<ArchiveTopic, List<ArchiveTopicStep>> archiveTopics = new Dictionary<ArchiveTopic, List<ArchiveTopicStep>>();

        string[] sourceTopicIds = sourceArchivePlayer.SavedTopicId.ToArray();
        string[] mergeTopicIds = _archivePlayer.SavedTopicId.ToArray();

        // Union of both players' topic ids without duplicates, e.g. {a,b} and {b,c} give {a,b,c};
        // ids only the target has find no source topic and are left alone.
        var differenceResult = sourceTopicIds.Union(mergeTopicIds).ToArray();

        List<ArchiveTopic> sourceArchiveTopics = new List<ArchiveTopic>();
        // Each source topic stays in the list whether or not its load succeeds.
        for (int i = 0; i < sourceArchivePlayer.SavedTopicId.Count;i++)
        {
            sourceArchiveTopics.Add(new ArchiveTopic(sourceArchivePlayer.SavedTopicId[i],sourcePath));
            sourceArchiveTopics[i].LoadFromLocalPath();
        }

        for (int i = 0; i < differenceResult.Length; i++)
        {
            ArchiveTopic sourceTopic = null;
            for (int j = 0; j < sourceArchiveTopics.Count; j++)
            {
                if (sourceArchiveTopics[j].TopicId == differenceResult[i])
                {
                    sourceTopic = sourceArchiveTopics[j]; break;
                }
            }
            
            // Loads the target's topic through GetArchiveTopic, so this also fills _archiveDic for
            // the current player.
            ArchiveTopic mergedTopic = GetArchiveTopic(differenceResult[i]);
            if (sourceTopic != null && mergedTopic != null)
            {
                bool needMerge = false;
                archiveTopics.Add(mergedTopic, new List<ArchiveTopicStep>());
                List<string> sourceSteps = sourceTopic.SavedStepId;
                List<string> mergeSteps = mergedTopic.SavedStepId;
                // Step ids from both sides without duplicates, compared one by one below.
                var differenceSteps = sourceSteps.Union(mergeSteps).ToArray();

                for (int k = 0; k < differenceSteps.Length; k++)
                {
                    ArchiveTopicStep sourceStep = sourceTopic.GetArchiveStepById(differenceSteps[k]);
                    ArchiveTopicStep mergedStep = mergedTopic.GetArchiveStepById(differenceSteps[k]);
                    
                    // When both sides have a step, the source copy is taken only if saved later,
                    // and it inherits the target's higher HistoryStarScore, e.g. a source step
                    // with 2 stars at 10:05 against a target step with 3 stars at 10:00 yields the
                    // source step with 3 stars. An older or equally old source step leaves the
                    // target step as it is.
                    if (sourceStep != null && mergedStep != null)
                    {
                        if (sourceStep.SaveDate > mergedStep.SaveDate)
                        {
                            XMDebug.Log("游客数据比较新", sourceStep.Id, sourceStep.SaveDate, mergedStep.SaveDate);
                            XMDebug.Log("历史最高分",sourceStep.HistoryStarScore,mergedStep.HistoryStarScore);
                            if (sourceStep.HistoryStarScore < mergedStep.HistoryStarScore)
                            {
                                XMDebug.Log("需要同步历史最高分 "+ mergedStep.HistoryStarScore, "关卡 " + sourceStep.Id);
                                sourceStep.HistoryStarScore = mergedStep.HistoryStarScore;//用满分结局新游客和就用户的历史最高分
                            }
                            archiveTopics[mergedTopic].Add(sourceStep);
                            needMerge = true;
                        }
                    }
                    else if (sourceStep != null && mergedStep == null)
                    {
                        archiveTopics[mergedTopic].Add(sourceStep);
                        needMerge = true;
                    }
                }
                // Topics where nothing from the source won are dropped, so SaveMergeArchive does
                // not rewrite them.
                if (!needMerge)
                {
                    archiveTopics.Remove(mergedTopic);
                }
            }
            else if (sourceTopic != null && mergedTopic == null)
            {
                List<ArchiveTopicStep> sourceSteps = new List<ArchiveTopicStep>();
                for (int j = 0; j < sourceTopic.SavedStepId.Count; j++)
                {
                    ArchiveTopicStep sourceStep = sourceTopic.GetArchiveStepById(sourceTopic.SavedStepId[j]);
                    if (sourceStep != null)
                    {
                        sourceSteps.Add(sourceStep);
                    }
                        
                }

                archiveTopics.Add(sourceTopic, sourceSteps);
            }
        }

        // Saving runs as a coroutine because each topic waits for its save callback before the
        // next one starts.
        CoroutineManager.Instance.StartCoroutine(SaveMergeArchive(archiveTopics,sourceId, targetId));
    }

    /// <summary>
    /// Writes each selected topic into the current player's archive one after another, behind a
    /// progress panel, then signals the end of the merge.
    /// </summary>
    IEnumerator SaveMergeArchive(Dictionary<ArchiveTopic, List<ArchiveTopicStep>> archiveTopics, string sourceId, string targetId)
    {
        if (archiveTopics.Count == 0)
        {
            XMDebug.Log(XMDebug.COLOR.CYAN, "没有需要合并的数据");
        }
        else
        {
            updateTotalCount = archiveTopics.Count;
            UnityFramework.UIIntent intent = new UnityFramework.UIIntent(UnityFramework.EUITYPE.ProgressTip);
            progressShow = new ProgressableCommandBase();
            intent.PutExtra("command", progressShow);
            intent.PutExtra("title", "数据合并中，请稍后");
            intent.PutExtra("tip", "温馨提示：请保持网络通畅");
            intent.PutExtra("closeable", false);
            // The panel opens before saving starts; it is closed at the end or by the failure
            // alert's button.
            UnityFramework.UIManager.Instance.OpenUI(intent);

            int mergedNum = 0;
            bool iserror = false;

            string sourcePath = archivePtah + sourceId + "/";
            string targetPath = archivePtah + targetId + "/";

            foreach (KeyValuePair<ArchiveTopic, List<ArchiveTopicStep>> pair in archiveTopics)
            {
                bool mergedableNext = false;
                
                Dictionary<string, string> spellAudios = new Dictionary<string, string>();
                // Steps are written into the target's own topic object, cached or newly created in
                // the current player's folder, not into the source object used as the map key.
                ArchiveTopic archiveTopic = GetArchiveTopic(pair.Key.TopicId);
                if (archiveTopic == null)
                    archiveTopic = CreateArchiveTopic(pair.Key.TopicId);

                if (pair.Value !=null)
                {
                    ArchiveTopicStep[] steps = pair.Value.ToArray();
                    if (steps != null)
                    {
                        for (int i = 0; i < steps.Length; i++)
                        {
                            // Each chosen step replaces the target step of the same id through a
                            // JSON copy; audio is moved only for steps the lesson data still
                            // knows.
                            ArchiveTopicStep targetStep = archiveTopic.CreateArchiveStepById(steps[i].Id);
                            targetStep.InitFromJson(steps[i].ToJson()); //相当于复制
                            if (ProxyLesson.Instance.GetStepById(targetStep.Id) != null)
                            {
                                //加载自由拼词语音数据
                                ArchiveAnswer[] sourceAnswers = targetStep.ArchiveAnswerList.ToArray();
                                for (int ans = 0; ans < sourceAnswers.Length; ans++)
                                {
                                    if (!string.IsNullOrEmpty(sourceAnswers[ans].SpellAudioLoadURL)
                                        && !string.IsNullOrEmpty(sourceAnswers[ans].SpellAudioLocalsouceKey))
                                    {
                                        targetStep.ArchiveAnswerList[ans].SpellAudioLoadURL = targetPath + archiveTopic.TopicId + "/";
                                        // E.g. topic t1 with key k copies the file k from the
                                        // source player's t1 folder to the file k in the target
                                        // player's t1 folder.
                                        spellAudios.Add(sourcePath + archiveTopic.TopicId + "/" + sourceAnswers[ans].SpellAudioLocalsouceKey, targetStep.ArchiveAnswerList[ans].SpellAudioLoadURL + targetStep.ArchiveAnswerList[ans].SpellAudioLocalsouceKey);
                                    }
                                }
                            }

                            archiveTopic.SetArchiveStepById(targetStep);
                        }
                    }
                }
                
                foreach (var audio in spellAudios)
                {   
                    XMDebug.Log(audio.Key,audio.Value);
                    FileTools.FileCopy(audio.Key, audio.Value);
                }

                // Only a server success counts toward mergedNum and the progress bar; a failure
                // shows an alert while iserror is unset, and iserror is set only when that alert's
                // button is pressed.
                SaveArchive(archiveTopic, delegate(TopicArchiveSaveResult result)
                {
                    mergedableNext = true;
                    if (result.serverResult)
                    {
                        AddProgress(1);
                        mergedNum++;
                    }
                    else
                    {
                        if (!iserror)
                        {
                            Alert.Show("数据合并失败，请检查网络是否正常连接\n已自动为您保留账号数据", "",
                                new List<AlertBtnInfo>
                                {
                                    new AlertBtnInfo("知道了", delegate()
                                    {
                                        UnityFramework.UIManager.Instance.CloseUI(UnityFramework.EUITYPE.ProgressTip);
                                        UnityFramework.UIManager.Instance.CloseUI(UnityFramework.EUITYPE.Alert);
                                        iserror = true;
                                    },true)
                                },
                                null, TextAnchor.UpperCenter, null, false);

                        }
                    }
                });
                WaitForFixedUpdate wait = new WaitForFixedUpdate();
                // Polls every fixed update until the save callback sets mergedableNext, which
                // keeps the saves strictly one after another.
                while (!mergedableNext)
                {
                    yield return wait;
                }
            }
            // The player record is written once after all topics, keeping the ids and save times
            // SaveArchiveResult added.
            _archivePlayer.SaveToLocal();

            yield return new WaitForSeconds(0.5f);
            // The merge counts as complete only when every topic's save reported server success.
            if (mergedNum >= archiveTopics.Count)
            {
                XMDebug.Log(XMDebug.COLOR.CYAN, "合并存档数据结束");
            }
            else
            {
                XMDebug.Log(XMDebug.COLOR.CYAN, "合并存档数据失败");
            }
            UnityFramework.UIManager.Instance.CloseUI(UnityFramework.EUITYPE.ProgressTip);
        }

        // The success broadcast and deletion of the folder named GuestUser happen whatever the
        // outcome, including when there was nothing to merge.
        UnityFramework.BroadcastManager.Broadcast((ushort)LocalMessager.MSG_ARCHIVE_MERGE_SUCCESS);
        DeletePlayerArchive("GuestUser");

        yield return null;
    }

    /// <summary>
    /// Percentage of merged topics, clamped to 0 to 100 and truncated, e.g. 3 of 8 gives 37.5, sent
    /// as 37.
    /// </summary>
    private void AddProgress(int index)
    {
        updateFinishCount += index;
        float progress = updateFinishCount/(updateTotalCount*1.0f)*100;
        progress = Mathf.Clamp(progress,0,100);
        progressShow.NotifyProgress((int)progress);
    }
    #endregion

    #region 从后端获取到突变记录时 同步存档记录
    /// <summary>
    /// 当从后端获取到存档记录时
    /// </summary>
    /// <param name="arrayList"></param>
    private void OnGetServeArchiveSaveTimeDone(ArrayList arrayList)
    {
        // Compares the server's per-topic save times with the local record of the loaded player;
        // UpdateArchiveRequest reports back through UpdateArchiveResult.
        stopwatch = new Stopwatch();
        stopwatch.Start();
        //后端关卡存档时间窗对
        ArchiveRecordSave serverRecord = new ArchiveRecordSave(arrayList);
        ArchiveRecordSave localRecord = _archivePlayer.RecordSave;
        UpdateArchiveRequest request = new UpdateArchiveRequest();

        request.UpdateArchive(serverRecord,localRecord, UpdateArchiveResult);
    }

    private void UpdateArchiveResult(bool reslut, bool haveDownLoad)
    {
        stopwatch.Stop();  //统计耗时(毫秒)
        // Milliseconds become seconds, e.g. 2350 ms is logged as 2.35.
        XMDebug.Log(XMDebug.COLOR.CYAN,"同步数据结果:" + reslut.ToString(),"同步时间:",(stopwatch.ElapsedMilliseconds/1000f)+"秒");
        // Downloaded topics changed the player record, so it is written whether or not the sync
        // succeeded.
        if (haveDownLoad)
            SaveUserToLocalData();
        // On success both the persisted and in-memory failure records are dropped and listeners
        // get MSG_SYNC_ARCHIVE with true.
        if (reslut== true)
        {
            DeleteLocalArchiveFailRecord();
            _upLoadTopicFailDic.Clear();
            UnityFramework.BroadcastManager.Broadcast((ushort)LocalMessager.MSG_SYNC_ARCHIVE, true);
        }
        else
        {
            // On failure an alert offers retry; with no network the button only shows a toast and
            // the alert stays, otherwise it requests the save times again and closes the alert.
            Alert.Show("数据同步失败\n请检查网络是否正常连接", "",
                new List<AlertBtnInfo>()
                {
                    new AlertBtnInfo("重试", delegate{

                        if(DeviceManager.Instance.NetworkState == ENETWORKTYPE.NONE)
                        {
                            Toast.Show("网络连接失败，请重试");
                        }
                        else
                        {
                            ProxyNetData.Instance.GetRecordSaveTime(ProxyPlayer.Instance.UserAccountInfo.PAuth);
                            UIManager.Instance.CloseUI(EUITYPE.Alert);
                        }
                    }, false)}, null, TextAnchor.UpperCenter, null, false);
        }
    }
    #endregion

    #region 从服务端获取某关卡的存档记录时
    /// <summary>
    /// 当从服务端获取到某个关卡的存档记录时
    /// </summary>
    /// <param name="id"></param>
    /// <param name="json"></param>
    public void UpdateByServerTopicData(string id, string json)
    {
        // Applies one topic's server JSON to the cached or on-disk archive if one exists,
        // otherwise to a new archive that is cached and added to the player's topic ids; either
        // way the topic's save time is stamped.
        if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(json))
            return;
        //加载或者重新创建一份存档
        var archiveTopic = GetArchiveTopic(id);
        if (archiveTopic != null) // 同步数据
        {
            archiveTopic.UpdateByServerTopicData(json);
        }
        else //创建新的数据
        {
            archiveTopic = CreateArchiveTopic(id);
            archiveTopic.UpdateByServerTopicData(json);
            _archiveDic.Add(archiveTopic.TopicId, archiveTopic);
            _archivePlayer.AddSaveTopicId(archiveTopic.TopicId);
        }
        SetArchiveTopicSaveTime(archiveTopic);
    }
    #endregion

    #region 获取所有完成的关卡的各个知识点分数
    /// <summary>
    /// 获取所有完成的关卡的各个知识点分数
    /// </summary>
    /// <returns></returns>
    public Dictionary<EARCHIVE_KNOWLEDGE_TYPE, int> GetKnowLedgeAllTypeScore()
    {
        // Averages each knowledge type over passed topics only, skipping values of -1, with
        // integer division, e.g. 80, 75 and 90 give 245 / 3 = 81; types with no values are absent
        // from the result.
        Dictionary<EARCHIVE_KNOWLEDGE_TYPE, int> resultValue = new Dictionary<EARCHIVE_KNOWLEDGE_TYPE, int>();
        if (_archivePlayer == null) return resultValue;
        var allTypeScores = new Dictionary<EARCHIVE_KNOWLEDGE_TYPE, List<int>>();
        var topicIds = _archivePlayer.SavedTopicId;
        if (topicIds == null) return resultValue;
        for (int i = 0; i < topicIds.Count; i++)
        {
            var topic = ProxyLesson.Instance.GetTopicById(topicIds[i]);
            if (!topic.HadPassed()) continue;
            var archiveTopic = GetArchiveTopic(topic.Id);
            if (archiveTopic == null) continue;
            var typeScoreDic = archiveTopic.GetKnowledgeTypeScore();
            foreach (var typeScore in typeScoreDic)
            {
                if (typeScore.Value == -1) continue;
                if (!allTypeScores.ContainsKey(typeScore.Key))
                    allTypeScores.Add(typeScore.Key, new List<int>());
                allTypeScores[typeScore.Key].Add(typeScore.Value);
            }
        }
        foreach (var typeScores in allTypeScores)
        {
            if (typeScores.Value.Count <= 0) continue;

            var value = 0;
            for (int i = 0; i < typeScores.Value.Count; i++)
            {
                value += typeScores.Value[i];
            }
            value = value / typeScores.Value.Count;
            resultValue[typeScores.Key] = value;
        }
        return resultValue;
    }
    #endregion

    #region 是否拥有某课程类型的学习进度
    /// <summary>
    /// 技能课：1、口语 2、听力 3、朗读 4、绘本 5、自然拼读 6、主题 7、发音
    /// 专题课：1、单词 2、语法
    /// </summary>
    public bool IsHaveLearningProgress(ECOURSES_TYPE type)
    {
        // True as soon as one saved topic belongs to a course of this type; topics unknown to the
        // lesson data are skipped.
        bool isHaveLearningProgress = false;
        if (_archivePlayer == null) return isHaveLearningProgress;
        for (int i = 0; i < _archivePlayer.SavedTopicId.Count; i++)
        {
            var topic = ProxyLesson.Instance.GetTopicById(_archivePlayer.SavedTopicId[i]);
            if (topic == null) continue;
            if (topic.GetBelongCoursesData().CoursesType == type)
            {
                isHaveLearningProgress = true;
                break;
            }
        }
        return isHaveLearningProgress;
    }
    #endregion

    #region 开启线程保存音频

    /// <summary>
    /// Runs every frame through CoroutineManager; starts at most one encoding thread per frame, and
    /// only once the previous job has reported back.
    /// </summary>
    void OnUpdate()
    {
        if(threadDatas.Count!=0 && nextThreadAble)
        {
            Debug.Log("开启保存音频线程");
            nextThreadAble = false;
            // The previous thread has already signalled completion by this point, so this only
            // stops a thread that is still unwinding after its callback.
            // .NET has no Thread.Abort (PlatformNotSupportedException), so there it is skipped.
            try { aliveThread?.Abort(); } catch (PlatformNotSupportedException) { }
            // Jobs run in the order SaveAudio queued them.
            ThreadData  thread = threadDatas.Dequeue();                       //1.开启分线程
            Thread t = new Thread(StartThread);
            aliveThread = t;
            t.Start(thread);
        }
    }
    /// <summary>
    /// Only queues the job, so encoding starts on a later frame; SyncEvent is rebuilt on each call
    /// and func replaces any earlier callback.
    /// </summary>
    public void SaveAudio(ThreadData ed, Action<string> func)
    {
        try
        {
            SyncEvent = new ThreadSyncEvent(OnSyncEvent);
            callback = func;
            threadDatas.Enqueue(ed);                                    //添加任务到队列
            Debug.Log("添加保存音频数据队列");
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
    }
    /// <summary>
    /// Entry point of the worker thread; exceptions are caught and logged there.
    /// </summary>
    void StartThread(object obj)
    {
        try
        {
            ThreadData ed = (ThreadData)obj;
            SaveAnswerAudioStreamToLocal(ed.filePath, ed.samples); //保存MP3文件（子线程)
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }      
    }
    /// <summary>
    /// Runs on the worker thread, so the callback is not on Unity's main thread; reopening the gate
    /// lets OnUpdate start the next job.
    /// </summary>
    void OnSyncEvent(string filePath)
    {
        callback?.Invoke(filePath);
        nextThreadAble = true;
    }

    void SaveAnswerAudioStreamToLocal(string filePath, float[] samples)
    {   
        try
        {
            // Converts float samples to 16-bit PCM by scaling by 32767 and truncating, e.g. 0.5
            // becomes 16383 and -1 becomes -32767, each stored as two bytes in the machine's byte
            // order.
            short[] intData = new short[samples.Length];
            byte[] bytesData = new byte[samples.Length * 2];
            float rescaleFactor = 32767; //to convert float to Int16
            for (int i = 0; i < samples.Length; i++)
            {
                intData[i] = (short)(samples[i] * rescaleFactor);
                Byte[] byteArr = new byte[2];
                byteArr = BitConverter.GetBytes(intData[i]);
                
                byteArr.CopyTo(bytesData, i * 2);
            }
            
            MemoryStream ms = new MemoryStream(bytesData);
            // The PCM is declared as 16 kHz, 16-bit mono, so samples must be in that layout to
            // play at the right speed; LAME encodes it at an average bitrate of 64 kbps.
            WaveFormat waveFormat = new WaveFormat(16000, 16, 1);
            using (LameMP3FileWriter writer = new LameMP3FileWriter(filePath, waveFormat,LAMEPreset.ABR_64))
            {
                
                ms.CopyTo(writer);

                SyncEvent.Invoke(filePath);
            }
        }
        catch (Exception e)
        {
            // A failure reports an empty path, so the gate still reopens and the next job can
            // start.
            Debug.LogError(filePath + e.Message);
            SyncEvent.Invoke("");
        }
    }
    #endregion
    #region 保存 读取 删除存档保存失败记录
    /// <summary>
    /// 用户退出应用或者确认切换账号时保存没有同步成功的数据到本地
    /// 下次登录时候加载，然后清空
    /// </summary>
    public void SaveArchiveFailRecordToLocal()
    {
       
        // Writes only for a logged-in player with pending failures: each topic id maps to its
        // failed step ids joined by "|", e.g. {"t1":"s1|s2"}, under the user id followed by
        // FailArchive; otherwise an earlier stored record is left as it is.
        if (_upLoadTopicFailDic != null && _upLoadTopicFailDic.Count > 0 && ProxyPlayer.Instance.IsLogin)
        {
            
            Hashtable table = new Hashtable();
            foreach (var pair in _upLoadTopicFailDic)
            {
                table.Add(pair.Key, string.Join("|", pair.Value.stepDic.Keys.ToArray()));
            }
            var log = MiniJsonExtensions.toJson(table);

            PlayerPrefs.SetString(ProxyPlayer.Instance.UserAccountInfo.Id + "FailArchive",log);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// 读取上次保存的失败记录，重新添加到失败池中
    /// </summary>
    public void LoadLocalArchiveFailRecord()
    {
        try
        {
            
            if (ProxyPlayer.Instance.IsLogin)
            {
                // Re-adds each stored topic that still loads with whichever of its steps still
                // load, then deletes the stored record; any exception is swallowed, in which case
                // the record may stay.
                Hashtable table = MiniJSON.jsonDecode(PlayerPrefs.GetString(ProxyPlayer.Instance.UserAccountInfo.Id+"FailArchive")) as Hashtable;
                if (table != null)
                    foreach (DictionaryEntry pair1 in table)
                    {
                        string topicId = pair1.Key as string;
                        string[] stepIds = (pair1.Value as string).Split('|');
                        ArchiveTopic topic = GetArchiveTopic(topicId);
                        if (topic != null)
                        {
                            List<ArchiveTopicStep> steps = new List<ArchiveTopicStep>();
                            if (stepIds != null)
                            {
                                foreach (var pair2 in stepIds)
                                {
                                    var step = topic.GetArchiveStepById(pair2);
                                    if (step != null)
                                        steps.Add(step);
                                }
                            }
                            AddUpLoadFailTopicArchive(topic, steps);
                        }

                    }
                DeleteLocalArchiveFailRecord();
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// 清除本地记录的失败记录
    /// </summary>
    private void DeleteLocalArchiveFailRecord()
    {
        // Nothing is deleted when logged out, because the key is built from the user id.
        if (ProxyPlayer.Instance.IsLogin)
        {
            PlayerPrefs.DeleteKey(ProxyPlayer.Instance.UserAccountInfo.Id + "FailArchive");
            PlayerPrefs.Save();
        }
    }
    #endregion

    #region 检测网络变化后 自动上传失败存档
    /// <summary>
    /// 网络变化监听回调
    /// </summary>
    /// <param name="lastStage"></param>
    /// <param name="currentType"></param>
    void NetworkStateChanged(ENETWORKTYPE lastStage, ENETWORKTYPE currentType)
    {
        XMDebug.Log("存档检测到网络变化了","上次的网络",lastStage,"当前的网络",currentType);
        //有亮要上传的时候才执行
        if (lastStage == ENETWORKTYPE.NONE && currentType!=ENETWORKTYPE.NONE && _upLoadTopicFailDic.Count > 0)
        {
            FailArchiveUpLoadRequest failArchiveUpLoadRequest = new FailArchiveUpLoadRequest();
            // The request gets its own copy, so clearing the cache right after does not affect it,
            // and failures recorded later start a new cache.
            failArchiveUpLoadRequest.UpLoad(new Dictionary<string,TopicUpLoadFailCatch>(_upLoadTopicFailDic));
            _upLoadTopicFailDic.Clear();
        }
    }
    #endregion
}
