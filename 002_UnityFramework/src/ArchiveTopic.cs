/*
 * Holds one topic's progress: skill scores, a rate from 0 to 100, the ids of saved steps, a cache
 * of step archives loaded on demand from the topic's folder, and a queue of steps waiting to be
 * uploaded. Steps enter the queue through SetArchiveStepById. SaveArchive stamps SaveDate,
 * snapshots and empties the queue, and passes the snapshot to SaveTopicRequest. Server data
 * replace local fields and files through UpdateByServerTopicData and UpdateByServerStepData.
 * Reports walk SavedStepId, load each step and read its answers; UpdateKnowledgeTypeScore
 * recomputes the scores and rate that GetReportData reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityFramework;
using UnityEngine;



public class ArchiveTopic : IDisposable
{
    /// <summary>
    /// Callbacks added through GetCurrentArchive; Dispose invokes them all.
    /// </summary>
    private Callback releaseEvent;
    public string TopicId;
    public string Title;
    public int IsGetBonus;
    public int SaveDate;
    /// <summary>
    /// A score of -1 means no score; GetKnowledgeTypeScore leaves out any score equal to -1.
    /// </summary>
    public int _listenScore;
    public int _speakScore;
    public int _readScore;
    public int _writeScore;
    public int _rate;

    /// <summary>
    /// Cache of step archives by step id, filled by GetArchiveStepById, AddStepRecord and
    /// UpdateByServerStepData.
    /// </summary>
    private Dictionary<string, ArchiveTopicStep> _stepArchiveDic;

    public string _localSavePath { get; private set; }

    /// <summary>
    /// Ids of steps with a saved archive; GetArchiveStepById loads from disk only ids listed here.
    /// </summary>
    public List<string> SavedStepId { get; private set; }

    /// <summary>
    /// Steps queued for the next SaveArchive; each has NeedSave set while queued.
    /// </summary>
    public List<ArchiveTopicStep> WaitSaveStepList { get; private set; }

    public ArchiveTopic(string lessonId, string savePath)
    {
        TopicId = lessonId;
        Title = "";

        // Each topic gets its own folder: savePath "save/" and TopicId "T1" give "save/T1/", and
        // LoadFromLocalPath then reads "save/T1/T1.sav".
        _localSavePath = savePath + TopicId + "/";
        IsGetBonus = 0;
        SaveDate = 0;
        _listenScore = -1;
        _speakScore = -1;
        _readScore = -1;
        _writeScore = -1;
        _rate = 0;

        SavedStepId = new List<string>();
        _stepArchiveDic = new Dictionary<string, ArchiveTopicStep>();
        WaitSaveStepList = new List<ArchiveTopicStep>();
    }

    #region decode & encode

    public void InitFromJson(string jsonValue)
    {

        if (!string.IsNullOrEmpty(jsonValue))
        {

            jsonValue = CmdRequestData.Decode(jsonValue);

            Hashtable archiveHashtable = MiniJSON.jsonDecode(jsonValue) as Hashtable;



            TopicId = HashtableUnity.GetSafeStringValue(archiveHashtable, "topicId", "");

            Title = HashtableUnity.GetSafeStringValue(archiveHashtable, "title", "");

            IsGetBonus = HashtableUnity.GetSafeIntValue(archiveHashtable, "isGetBonus", 0);

            SaveDate = HashtableUnity.GetSafeIntValue(archiveHashtable, "saveData", 0);

            // A missing score key yields 0 here, not the -1 the constructor uses for an unset
            // score.
            _listenScore = HashtableUnity.GetSafeIntValue(archiveHashtable, "listenScore", 0);

            _speakScore = HashtableUnity.GetSafeIntValue(archiveHashtable, "speakScore", 0);

            _readScore = HashtableUnity.GetSafeIntValue(archiveHashtable, "readScore", 0);

            _writeScore = HashtableUnity.GetSafeIntValue(archiveHashtable, "writeScore", 0);

            _rate = HashtableUnity.GetSafeIntValue(archiveHashtable, "rate", 0);
            string tempStr = HashtableUnity.GetSafeStringValue(archiveHashtable, "savedStepId", "");

            // Loading replaces the whole state, so cached step objects and the pending queue are
            // dropped; cached steps are reloaded from disk on next access.
            _stepArchiveDic.Clear();
            WaitSaveStepList.Clear();

            if (!string.IsNullOrEmpty(tempStr))
            {
                // Step ids are stored comma separated, matching ToJson.
                SavedStepId = new List<string>(tempStr.Split(','));
            }
            else
            {
                SavedStepId.Clear();
            }
        }
    }

    public string ToJson()
    {
        Hashtable archiveHashtable = new Hashtable();

        archiveHashtable.Add("topicId", TopicId);
        archiveHashtable.Add("title", Title);
        archiveHashtable.Add("isGetBonus", IsGetBonus);
        archiveHashtable.Add("saveData", SaveDate);
        archiveHashtable.Add("listenScore", _listenScore);
        archiveHashtable.Add("speakScore", _speakScore);
        archiveHashtable.Add("readScore", _readScore);
        archiveHashtable.Add("writeScore", _writeScore);
        archiveHashtable.Add("rate", _rate);

        archiveHashtable.Add("savedStepId", string.Join(",", SavedStepId));

        string temp = MiniJsonExtensions.toJson(archiveHashtable);

        return temp;
    }

    #endregion

    public bool LoadFromLocalPath()
    {
        string jsonPath = FileTool.LoadTxtFile(_localSavePath + TopicId + ".sav");

        if (!string.IsNullOrEmpty(jsonPath))
        {
            InitFromJson(jsonPath);

            return true;
        }
        else
            return false;
    }

    public void Dispose()
    {
        // The null-conditional call means disposing with no callbacks registered does nothing.
        releaseEvent?.Invoke();
    }

    public ArchiveTopic GetCurrentArchive(Callback releaseCallback)
    {
        // Returns this same instance, not a copy. Each call adds another subscription, so
        // registering one callback twice makes Dispose call it twice.
        this.releaseEvent += releaseCallback;
        return this;
    }

    public ArchiveTopicStep GetArchiveStepById(string stepId)
    {
        ArchiveTopicStep step = null;





        // On a cache miss, only ids in SavedStepId are loaded from disk. A failed load returns
        // null and is not cached, so later calls try the file again.
        if (!_stepArchiveDic.TryGetValue(stepId, out step))
        {

            if (!SavedStepId.Contains(stepId))
                return null;

            step = new ArchiveTopicStep(stepId, _localSavePath);

            if (step.LoadFromLocalPath())
            {
                _stepArchiveDic.Add(stepId, step);
            }
            else
                step = null;
        }

        return step;
    }

    /// <summary>
    /// 创建新的关卡存档对象
    /// </summary>
    /// <param name="stepId"></param>
    /// <returns></returns>
    public ArchiveTopicStep CreateArchiveStepById(string stepId)
    {

        // The new object is neither cached nor listed in SavedStepId; AddStepRecord registers it.
        return new ArchiveTopicStep(stepId, _localSavePath);
    }

    /// <summary>
    /// 设置需要立即保存的步骤
    /// </summary>
    /// <param name="archive">需要立即保存的存档</param>
    public void SetArchiveStepById(ArchiveTopicStep archive)
    {

        if (archive == null)
            return;


        // List.Contains keeps an object that is already queued from being added twice, but
        // NeedSave is set either way.
        if (!WaitSaveStepList.Contains(archive))
            WaitSaveStepList.Add(archive);
        archive.NeedSave = true;

    }

    /// <summary>
    /// 清空当前所有尚未保存的步骤(保存成功调用)
    /// </summary>
    public void ClearWaitSaveSteps()
    {
        for (int i = 0; i < WaitSaveStepList.Count; i++)
        {
            WaitSaveStepList[i].NeedSave = false;
        }
        WaitSaveStepList.Clear();
    }

    /// <summary>
    /// 保存当前课程的所有关卡存档到本地,并且上传到服务器
    /// </summary>
    public void SaveArchive(Callback<TopicArchiveSaveResult> saveResult)
    {

        // SaveDate becomes the current timestamp, parsed as an int.
        SaveDate = int.Parse(TimeUtility.GetTimeStamp(System.DateTime.Now));
        // 从前往后取得数据
        ArchiveTopicStep[] saveSteps = WaitSaveStepList.ToArray();
        // The snapshot is taken before the queue is cleared, so the request still receives these
        // steps, and steps queued after this call wait for the next save.
        ClearWaitSaveSteps();
        string str = null;
        // The concatenated ids are used only in the log line below.
        foreach (ArchiveTopicStep step in saveSteps)
        {
            str += step.Id + ",";
        }
        XMDebug.Log(TopicId + "开始保存" + string.Join(",", str));
        SaveTopicRequest saveTopicRequest = new SaveTopicRequest();
        saveTopicRequest.Save(this, saveSteps, saveResult);
    }

    public void SaveToLocal()
    {

        ArchiveDAO.SaveArchiveTopicToLocal(this);

    }

    public void UpLoad()
    {

        ArchiveDAO.UpLoadArchiveTopic(this);

    }

    public void UpdateByServerTopicData(string jsonValue)
    {

        // Unlike InitFromJson, this returns on empty input before touching any state, resets
        // NeedSave on queued steps through ClearWaitSaveSteps, and writes the result to the local
        // file.
        if (string.IsNullOrEmpty(jsonValue))
            return;

        jsonValue = CmdRequestData.Decode(jsonValue);

        Hashtable archiveHashtable = MiniJSON.jsonDecode(jsonValue) as Hashtable;



        TopicId = HashtableUnity.GetSafeStringValue(archiveHashtable, "topicId", "");

        Title = HashtableUnity.GetSafeStringValue(archiveHashtable, "title", "");
        IsGetBonus = HashtableUnity.GetSafeIntValue(archiveHashtable, "isGetBonus", 0);

        SaveDate = HashtableUnity.GetSafeIntValue(archiveHashtable, "saveData", 0);

        _listenScore = HashtableUnity.GetSafeIntValue(archiveHashtable, "listenScore", 0);

        _speakScore = HashtableUnity.GetSafeIntValue(archiveHashtable, "speakScore", 0);

        _readScore = HashtableUnity.GetSafeIntValue(archiveHashtable, "readScore", 0);

        _writeScore = HashtableUnity.GetSafeIntValue(archiveHashtable, "writeScore", 0);
        _rate = HashtableUnity.GetSafeIntValue(archiveHashtable, "rate", 0);

        string tempStr = HashtableUnity.GetSafeStringValue(archiveHashtable, "savedStepId", "");

        if (!string.IsNullOrEmpty(tempStr))
        {
            SavedStepId = new List<string>(tempStr.Split(','));
        }
        else
        {
            SavedStepId.Clear();
        }

        _stepArchiveDic.Clear();

        ClearWaitSaveSteps();


        // Saved after every field is replaced, so the file holds the server version.
        this.SaveToLocal();


        XMDebug.Log("从服务端更新存档" + TopicId);
    }

    public void UpdateByServerStepData(string stepId, string json)
    {
        if (string.IsNullOrEmpty(stepId) || string.IsNullOrEmpty(json))
            return;


        ArchiveTopicStep archive = CreateArchiveStepById(stepId);

        archive.InitFromJson(json);

        // The old local copy is looked up and deleted before the server version is saved, and its
        // cache entry is removed, which the lines below refill. SavedStepId is not changed here.
        DeleteStepFromLocal(stepId);

        archive.SaveToLocal();

        _stepArchiveDic[stepId] = archive;

        // Passes the step to ArchiveManager so its save time is updated in the player-level
        // records.
        ArchiveManager.Instance.SetArchiveStepSaveTime(archive);

        XMDebug.Log("从服务端更新存档" + stepId);
    }

    public void AddStepRecord(ArchiveTopicStep step)
    {
        if (step != null)
        {
            // Each id is listed once, but the cached object is replaced even for a known id.
            if (!SavedStepId.Contains(step.Id))
            {
                SavedStepId.Add(step.Id);
                XMDebug.Log(TopicId + "新增已学关卡id:" + step.Id);
            }

            _stepArchiveDic[step.Id] = step;

            ArchiveManager.Instance.SetArchiveStepSaveTime(step);
        }
    }

    /// <summary>
    /// 删除某个关卡的本地记录信息
    /// </summary>
    /// <param name="stepId"></param>
    public void DeleteStepFromLocal(string stepId)
    {
        // Resolves through the cache or disk, so an id that is neither cached nor in SavedStepId
        // leaves nothing to delete. The id itself stays in SavedStepId.
        ArchiveTopicStep step = GetArchiveStepById(stepId);

        if (step != null)
        {
            step.DeleteStepFromLocal();

            if (_stepArchiveDic.ContainsKey(stepId))
                _stepArchiveDic.Remove(stepId);
        }
    }

    public bool IsPassed(string[] stepId)
    {
        bool isTop1Passed = true;
        // Only steps known to lesson data and not of type Expand are checked, and each must be in
        // SavedStepId and load with Passed set. Unknown ids and Expand steps are skipped, so an
        // empty array, or one of only Expand steps, returns true.
        for (int i = 0; i < stepId.Length; i++)
        {
            if (ProxyLesson.Instance.GetStepById(stepId[i]) != null && ProxyLesson.Instance.GetStepById(stepId[i]).Type != ETOPICSTEP_TYPE.Expand)
            {
                if (!SavedStepId.Contains(stepId[i]))
                {
                    isTop1Passed = false;
                    break;
                }
                else
                {
                    ArchiveTopicStep archiveStep = GetArchiveStepById(stepId[i]);
                    if (archiveStep == null || !archiveStep.Passed)
                    {
                        isTop1Passed = false;
                        break;
                    }
                }
            }
        }
        return isTop1Passed;
    }

    public float GetWaitSaveStepAverage()
    {
        float result = 0;
        int stepCount = 0;
        int fenZi = 0;
        for (int i = 0; i < WaitSaveStepList.Count; i++)
        {
            ArchiveTopicStep step = WaitSaveStepList[i];
            if (step != null)
            {
                fenZi += step.StepScore;
                stepCount += 1;
            }
        }
        if (stepCount > 0)
        {
            // Integer division happens before the float conversion: scores 90 and 85 give 175 / 2
            // = 87, returned as 87.0.
            result = fenZi / stepCount;
        }
        return result;
    }
    /// <summary>
    /// 获取当前学习报告信息
    /// </summary>
    /// <returns></returns>
    public LearnReportTopicData GetReportData()
    {
        // No saved steps means no report, and null is returned.
        if (SavedStepId == null || SavedStepId.Count == 0)
        {
            return null;
        }
        int learnData = 0;

        // When IsContainsNewReViewStep reports true, only ReviewStep steps feed the report;
        // otherwise every saved step does.
        bool hasNewReview = false;

        if (ProxyLesson.Instance.GetTopicById(TopicId) != null)
            hasNewReview = ProxyLesson.Instance.GetTopicById(TopicId).IsContainsNewReViewStep();

        List<ArchiveAnswer> answersData = new List<ArchiveAnswer>();

        Dictionary<EARCHIVE_KNOWLEDGE_TYPE, bool> knowledge_type_map = new Dictionary<EARCHIVE_KNOWLEDGE_TYPE, bool>() { { EARCHIVE_KNOWLEDGE_TYPE.Listen, false } , { EARCHIVE_KNOWLEDGE_TYPE.Speak, false } , { EARCHIVE_KNOWLEDGE_TYPE.Read, false } , { EARCHIVE_KNOWLEDGE_TYPE.Write, false } };

        for (int i = 0; i < SavedStepId.Count; i++)
        {
            ArchiveTopicStep step = GetArchiveStepById(SavedStepId[i]);

            // Declared inside the loop, so each closure sees its own step. It gathers the step's
            // answers, keeps the latest step SaveDate as learnData, and flags each knowledge type
            // found.
            Action addAnswers = () =>
            {
                if (step.ArchiveAnswerList != null)
                    answersData.AddRange(step.ArchiveAnswerList);

                if (step.SaveDate > learnData)
                    learnData = step.SaveDate;

                for (int j = 0; step.ArchiveAnswerList != null && j < step.ArchiveAnswerList.Count; j++)
                {


                    for (int k = 0; k < step.ArchiveAnswerList[j].KnowledgeType.Length; k++)
                    {

                        knowledge_type_map[step.ArchiveAnswerList[j].KnowledgeType[k]] = true;
                    }
                }
            };

            // Steps that fail to load, or that are missing from lesson data, are skipped.
            if (step != null && ProxyLesson.Instance.GetStepById(step.Id) != null)
            {
                if (hasNewReview)
                {
                    if (ProxyLesson.Instance.GetStepById(step.Id).Type == ETOPICSTEP_TYPE.ReviewStep)
                    {
                        addAnswers();
                    }
                }
                else
                {
                    addAnswers();
                }
            }

        }
        LearnReportTopicData temp = new LearnReportTopicData();
        // A skill whose type appears in no collected answer is reported as -1, whatever its stored
        // score.
        temp.SeteData(_rate
            , knowledge_type_map[EARCHIVE_KNOWLEDGE_TYPE.Listen]?_listenScore:-1
            , knowledge_type_map[EARCHIVE_KNOWLEDGE_TYPE.Read]?_readScore:-1
            , knowledge_type_map[EARCHIVE_KNOWLEDGE_TYPE.Speak]?_speakScore:-1
            , knowledge_type_map[EARCHIVE_KNOWLEDGE_TYPE.Write] ? _writeScore:-1
            , answersData
            , learnData);
        return temp;
    }


    public void UpdateKnowledgeTypeScore()
    {
        XMDebug.Log(TopicId + "刷新各类型知识点分数:" + string.Join(",", SavedStepId));
        // Answers are grouped by knowledge type, skipping None. A list is created only when its
        // first answer is added, so each list has at least one item and the averages below never
        // divide by zero.
        Dictionary<EARCHIVE_KNOWLEDGE_TYPE, List<ArchiveAnswer>> kTypeQuestionDic = new Dictionary<EARCHIVE_KNOWLEDGE_TYPE, List<ArchiveAnswer>>();

        bool hasNewReview = false;

        if (ProxyLesson.Instance.GetTopicById(TopicId) != null)
            hasNewReview = ProxyLesson.Instance.GetTopicById(TopicId).IsContainsNewReViewStep();

        // Uses the same review-step filter as GetReportData; steps without an answer list are
        // skipped too.
        for (int i = 0; i < SavedStepId.Count; i++)
        {
            ArchiveTopicStep step = GetArchiveStepById(SavedStepId[i]);

            Action addKnowledge = () =>
            {
                for (int j = 0; j < step.ArchiveAnswerList.Count; j++)
                {
                    ArchiveAnswer answer = step.ArchiveAnswerList[j];
                    if (answer != null && answer.KnowledgeType != null)
                    {
                        for (int k = 0; k < answer.KnowledgeType.Length; k++)
                        {
                            if (answer.KnowledgeType[k] != EARCHIVE_KNOWLEDGE_TYPE.None)
                            {
                                if (!kTypeQuestionDic.ContainsKey(answer.KnowledgeType[k]))
                                {
                                    kTypeQuestionDic.Add(answer.KnowledgeType[k], new List<ArchiveAnswer>());
                                }
                                kTypeQuestionDic[answer.KnowledgeType[k]].Add(answer);
                            }
                        }
                    }
                }
            };

            if (step != null && step.ArchiveAnswerList != null && ProxyLesson.Instance.GetStepById(step.Id) != null)
            {
                if (hasNewReview)
                {
                    TopicStepData stepData = ProxyLesson.Instance.GetStepById(step.Id);
                    if (stepData != null)
                    {
                        if (stepData.Type == ETOPICSTEP_TYPE.ReviewStep)
                        {
                            addKnowledge();
                        }
                    }
                }
                else
                {
                    addKnowledge();
                }
            }
        }

        foreach (var kv in kTypeQuestionDic)
        {
            // Listen and Read scores come from a configured band. The table is keyed by question
            // count and indexed by correct count, so 10 questions with 7 right reads
            // scoreRangeDatas[10].Range[7]. A score already inside the band is kept; otherwise a
            // new one is drawn with the int overload of Random.Range, whose upper bound is
            // exclusive.
            if (kv.Key == EARCHIVE_KNOWLEDGE_TYPE.Listen || kv.Key == EARCHIVE_KNOWLEDGE_TYPE.Read)
            {
                int corretCout = 0;
                for (int i = 0; i < kv.Value.Count; i++)
                {
                    if (kv.Value[i].AnswerCorrect)
                        corretCout++;
                }
                if (ConfigurationManager.Instance.scoreRangeDatas.ContainsKey(kv.Value.Count))
                {
                    ScoreRange range = ConfigurationManager.Instance.scoreRangeDatas[kv.Value.Count].Range[corretCout];
                    if (kv.Key == EARCHIVE_KNOWLEDGE_TYPE.Listen)
                    {
                        if (_listenScore < range.start || _listenScore > range.end)
                        {
                            _listenScore = UnityEngine.Random.Range(range.start, range.end);
                        }
                    }
                    if (kv.Key == EARCHIVE_KNOWLEDGE_TYPE.Read)
                    {
                        if (_readScore < range.start || _readScore > range.end)
                        {
                            _readScore = UnityEngine.Random.Range(range.start, range.end);
                        }
                    }
                }
                else
                {
                    // A question count with no table entry only logs an error and leaves the score
                    // as it is.
                    XMDebug.LogError("学习报告类型 配置表错误，找不到总题目数据 >>>", kv.Value.Count);
                }
            }
            // Speak and Write take the integer mean of AnswerScore: 80 and 95 give 87.
            if (kv.Key == EARCHIVE_KNOWLEDGE_TYPE.Speak || kv.Key == EARCHIVE_KNOWLEDGE_TYPE.Write)
            {
                int sum = 0;
                for (int i = 0; i < kv.Value.Count; i++)
                {
                    sum += kv.Value[i].AnswerScore;
                }
                int score = sum / kv.Value.Count;
                if (kv.Key == EARCHIVE_KNOWLEDGE_TYPE.Speak)
                {
                    _speakScore = score;
                }
                if (kv.Key == EARCHIVE_KNOWLEDGE_TYPE.Write)
                {
                    _writeScore = score;
                }
            }
        }
        // The rate check averages every score not equal to -1, using the values just updated.
        Dictionary<EARCHIVE_KNOWLEDGE_TYPE, int> scoreDic = GetKnowledgeTypeScore();
        int LearnAVGScore = 0;
        int LearnSumScore = 0;
        int LearnCount = 0;
        if (scoreDic != null)
        {
            foreach (var kv in scoreDic)
            {
                if (kv.Value != -1)
                {
                    LearnCount += 1;
                    LearnSumScore += kv.Value;
                }
            }
        }
        if (LearnCount > 0)
        {
            LearnAVGScore = LearnSumScore / LearnCount;
        }
        // Finds the average band that matches the current rate: rate 70 falls in 65–89 and maps to
        // averages 65–84. A rate of 1 to 4, or outside 0–100, matches no branch and keeps the 0–0
        // band.
        int validStart = 0;
        int validEnd = 0;
        if (_rate == 0)
        {
            validStart = 0;
            validEnd = 0;
        }
        else if (_rate >= 5 && _rate <= 34)
        {
            validStart = 1;
            validEnd = 34;
        }
        else if (_rate >= 35 && _rate <= 64)
        {
            validStart = 35;
            validEnd = 64;
        }
        else if (_rate >= 65 && _rate <= 89)
        {
            validStart = 65;
            validEnd = 84;
        }
        else if (_rate >= 90 && _rate <= 99)
        {
            validStart = 85;
            validEnd = 99;
        }
        else if (_rate == 100)
        {
            validStart = 100;
            validEnd = 100;
        }
        // If the average lies outside that band, a new rate is chosen from the average. 100 gives
        // 100 and 0 gives 0. Otherwise, 85 or more draws 90–99, 65 or more draws 65–88, 35 or more
        // draws 35–63, and anything else draws 5–33, since Random.Range excludes its upper bound.
        // Example: rate 70 with average 88 is outside 65–84, so the rate is redrawn from 90–99.
        if (LearnAVGScore < validStart || LearnAVGScore > validEnd)
        {
            if (LearnAVGScore == 100)
            {
                _rate = 100;
            }
            else if (LearnAVGScore == 0)
            {
                _rate = 0;
            }
            else if (LearnAVGScore >= 85)
            {
                _rate = UnityEngine.Random.Range(90, 100);
            }
            else if (LearnAVGScore >= 65)
            {
                _rate = UnityEngine.Random.Range(65, 89);
            }
            else if (LearnAVGScore >= 35)
            {
                _rate = UnityEngine.Random.Range(35, 64);
            }
            else
            {
                _rate = UnityEngine.Random.Range(5, 34);
            }
        }
        XMDebug.Log(TopicId + "超过同龄人百分比:" + _rate);
    }

    public Dictionary<EARCHIVE_KNOWLEDGE_TYPE, int> GetKnowledgeTypeScore()
    {
        // Only scores not equal to -1 are returned, so the dictionary can be empty.
        Dictionary<EARCHIVE_KNOWLEDGE_TYPE, int> result = new Dictionary<EARCHIVE_KNOWLEDGE_TYPE, int>();
        if (_listenScore != -1)
        {
            result.Add(EARCHIVE_KNOWLEDGE_TYPE.Listen, _listenScore);
        }
        if (_readScore != -1)
        {
            result.Add(EARCHIVE_KNOWLEDGE_TYPE.Read, _readScore);
        }
        if (_writeScore != -1)
        {
            result.Add(EARCHIVE_KNOWLEDGE_TYPE.Write, _writeScore);
        }
        if (_speakScore != -1)
        {
            result.Add(EARCHIVE_KNOWLEDGE_TYPE.Speak, _speakScore);
        }
        return result;
    }

    //获取完成的关卡数
    public int GetFinishStpeCount()
    {
        // Counts saved steps that load, are Passed, and are known to lesson data with a type other
        // than Expand; a step that fails to load is not counted.
        int resultStep = 0;
        if (SavedStepId != null && SavedStepId.Count > 0)
        {
            for (int i = 0; i < SavedStepId.Count; i++)
            {
                ArchiveTopicStep archiveStep = GetArchiveStepById(SavedStepId[i]);
                if (archiveStep != null && archiveStep.Passed)
                {
                    if (ProxyLesson.Instance.GetStepById(archiveStep.Id) != null && ProxyLesson.Instance.GetStepById(archiveStep.Id).Type != ETOPICSTEP_TYPE.Expand)
                    {
                        resultStep += 1;
                    }
                }
            }
        }
        return resultStep;
    }
}
