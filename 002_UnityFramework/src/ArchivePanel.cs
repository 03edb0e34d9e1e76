/*
 * Debug panel that marks chosen courses, topics or steps as fully passed by writing generated
 * archives. Start builds the row tree from the lesson data and colours each row by its pass state.
 * OnArcihveClick keeps the ticked rows in currenChooseItems, and OnSendClick turns them into topic
 * and step id lists for the ISave coroutine. ISave saves one archive at a time, each awaiting
 * OneRecordResult. SaveResult ends the run, recolours the affected rows and clears the selection.
 * OnDataShowClick opens the read-only data popup for the last ticked row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class ArchivePanel : MonoBehaviour
{
    [SerializeField] Button btn_Send;
    [SerializeField] Button btn_Cancel;

    [SerializeField] Transform CourseFrame;
    [SerializeField] CourseGMItem coursePrefab;
    [SerializeField] TopicGMItem topicPrefab;
    [SerializeField] StepGMItem stepPrefab;

    /// <summary>
    /// Rows by id, filled in Start. HandleArchiveProcess only recolours ids found here, and a
    /// repeated id keeps the last row created.
    /// </summary>
    Dictionary<string, CourseGMItem> courseDic = new Dictionary<string, CourseGMItem>();
    Dictionary<string, TopicGMItem> topicDic = new Dictionary<string, TopicGMItem>();
    Dictionary<string, StepGMItem> stepDic = new Dictionary<string, StepGMItem>();

    /// <summary>
    /// Ticked rows in the order they were ticked. OnArcihveClick never lets a row sit here together
    /// with its ancestor or descendant, and OnDataShowClick reads the last entry.
    /// </summary>
    List<ArchiveGMItemBase> currenChooseItems = new List<ArchiveGMItemBase>();

    /// <summary>
    /// Count of SaveArchive calls still waiting for a local result. ISave raises it to 1 before
    /// each save, and WaitSendResult holds the coroutine until OneRecordResult brings it back to 0.
    /// </summary>
    int waitSaveCount = 0;
    Coroutine corSave;

    /// <summary>
    /// saveAllCount is the number of saves ISave will issue, and saveFinishCount is how many have
    /// succeeded locally. AddProgress turns their ratio into a percentage.
    /// </summary>
    int saveAllCount;
    int saveFinishCount;
    /// <summary>
    /// ISave sets this to true. It becomes false once a save made while logged in reports a server
    /// failure, and SaveResult then reports local success with server failure.
    /// </summary>
    bool isServerSaveFail;

    ProgressableCommandBase progressShow;
    /// <summary>
    /// MakeStepDate attaches this clip as the spoken answer audio of every generated SayWithMe
    /// answer.
    /// </summary>
    public AudioClip audio; //用于GM

    [SerializeField] Button btn_DataShow;
    [SerializeField] DataShowGMPanel dataShowGMPanel;

    /// <summary>
    /// Builds the whole tree once: each course row gets its topic rows under TopicContent, and each
    /// topic row gets its step rows under StepContent. Each row is stored in its dictionary before
    /// HandleArchiveProcess runs, because that method finds the row by id to colour it.
    /// </summary>
    void Start()
    {
        btn_Send.onClick.AddListener(OnSendClick);
        btn_Cancel.onClick.AddListener(OnCancelClick);

        btn_DataShow.onClick.AddListener(OnDataShowClick);
        dataShowGMPanel.gameObject.SetActive(false);

        var allCouses = ProxyLesson.Instance.GetAllCoursesData();
        for (int i = 0; i < allCouses.Length; i++)
        {
            CourseGMItem course = GameObject.Instantiate(coursePrefab.gameObject, CourseFrame).GetComponent<CourseGMItem>();
            course.ArchiveType = GMArchiveType.Course;
            course.gameObject.SetActive(true);
            course.Init(OnArcihveClick, allCouses[i].Id);
            courseDic[course.Id] = course;
            HandleArchiveProcess(course.Id, GMArchiveType.Course);

            var topics = ProxyLesson.Instance.GetCoursesById(allCouses[i].Id).Topics;
            for (int j = 0; j < topics.Length; j++)
            {
                TopicGMItem topic = GameObject.Instantiate(topicPrefab.gameObject, course.TopicContent).GetComponent<TopicGMItem>();
                topic.ArchiveType = GMArchiveType.Topic;
                topic.gameObject.SetActive(true);
                topic.Init(OnArcihveClick, topics[j].Id);
                topicDic[topic.Id] = topic;
                HandleArchiveProcess(topic.Id, GMArchiveType.Topic);

                var steps = ProxyLesson.Instance.GetTopicById(topics[j].Id).StepDatas;
                for (int k = 0; k < steps.Length; k++)
                {
                    StepGMItem step = GameObject.Instantiate(stepPrefab.gameObject, topic.StepContent).GetComponent<StepGMItem>();
                    step.ArchiveType = GMArchiveType.Step;
                    step.gameObject.SetActive(true);
                    step.Init(OnArcihveClick, steps[k].Id);
                    stepDic[step.Id] = step;
                    HandleArchiveProcess(step.Id, GMArchiveType.Step);
                }
            }
        }
    }

    /// <summary>
    /// Uses the most recently ticked row, which must be passed. A course row passes both checks but
    /// opens nothing, since only topics and steps have a data view.
    /// </summary>
    void OnDataShowClick()
    {
        if (currenChooseItems.Count == 0)
        {
            Toast.Show("先选择关卡");
            return;
        }
        var pick = currenChooseItems[currenChooseItems.Count - 1];
        if (pick.ProcessType != GMArchiveProcess.Pass)
        {
            Toast.Show("所选关卡未通关");
            return;
        }
        if (pick.ArchiveType == GMArchiveType.Topic || pick.ArchiveType == GMArchiveType.Step)
        {
            dataShowGMPanel.Show(pick);
        }
    }

    /// <summary>
    /// Runs for every toggle change, on or off. When a row is ticked, any ticked row above or below
    /// it on the same branch is unticked first, so a course, one of its topics and one of its steps
    /// are never chosen together. For example, with step S of topic T ticked, ticking T matches S
    /// because S's BelongTopicId equals T's id; S is unticked and dropped, then T is added.
    /// </summary>
    void OnArcihveClick(ArchiveGMItemBase item)
    {
        if (item.Tog.isOn)
        {
            List<ArchiveGMItemBase> items = new List<ArchiveGMItemBase>();
            switch (item.ArchiveType)
            {
                case GMArchiveType.Course:
                    foreach (var pick in currenChooseItems)
                    {
                        if (pick.ArchiveType == GMArchiveType.Topic)
                        {
                            if (ProxyLesson.Instance.GetTopicById(pick.Id)?.GetBelongCoursesData().Id == item.Id)
                            {
                                items.Add(pick);
                            }
                        }
                        if (pick.ArchiveType == GMArchiveType.Step)
                        {
                            if (ProxyLesson.Instance.GetStepById(pick.Id)?.BelongCourseId == item.Id)
                            {
                                items.Add(pick);
                            }
                        }
                    }
                    break;
                case GMArchiveType.Topic:
                    foreach (var pick in currenChooseItems)
                    {
                        if (pick.ArchiveType == GMArchiveType.Course)
                        {
                            if (ProxyLesson.Instance.GetTopicById(item.Id).GetBelongCoursesData().Id == pick.Id)
                            {
                                items.Add(pick);
                            }
                        }
                        if (pick.ArchiveType == GMArchiveType.Step)
                        {
                            if (ProxyLesson.Instance.GetStepById(pick.Id)?.BelongTopicId == item.Id)
                            {
                                items.Add(pick);
                            }
                        }
                    }
                    break;
                case GMArchiveType.Step:
                    foreach (var pick in currenChooseItems)
                    {
                        if (pick.ArchiveType == GMArchiveType.Course)
                        {
                            if (ProxyLesson.Instance.GetStepById(item.Id)?.BelongCourseId == pick.Id)
                            {
                                items.Add(pick);
                            }
                        }
                        if (pick.ArchiveType == GMArchiveType.Topic)
                        {
                            if (ProxyLesson.Instance.GetStepById(item.Id)?.BelongTopicId == pick.Id)
                            {
                                items.Add(pick);
                            }
                        }
                    }
                    break;
            }
            // Setting isOn to false fires that row's own toggle event. That re-enters this method
            // and removes the row, so the Remove here finds nothing. The loop runs over the
            // separate items list, so those removals do not disturb it.
            for (int i = 0; i < items.Count; i++)
            {
                items[i].Tog.isOn = false;
                currenChooseItems.Remove(items[i]);
            }
        }

        // Keeps the list in step with the toggle: an unticked row is removed and a newly ticked
        // row is appended, so the last entry is always the latest pick.
        if (currenChooseItems.Contains(item))
        {
            if (!item.Tog.isOn)
            {
                currenChooseItems.Remove(item);
            }
        }
        else
        {
            if (item.Tog.isOn)
            {
                currenChooseItems.Add(item);
            }
        }
    }

    /// <summary>
    /// Iterates a copy, because each unticking fires OnArcihveClick, which removes that row from
    /// currenChooseItems during the loop.
    /// </summary>
    void OnCancelClick()
    {
        foreach (var item in currenChooseItems.ToArray())
        {
            item.Tog.isOn = false;
        }
        currenChooseItems.Clear();
    }

    /// <summary>
    /// Turns the selection into two lists of unique ids. A course adds all its topics, a topic adds
    /// itself and a step adds itself. Steps whose topic is already queued are then dropped, because
    /// saving a topic rewrites all its steps. For example, a ticked course with topics T1 and T2
    /// plus a ticked step of T1 gives topics [T1, T2] and no steps.
    /// </summary>
    void OnSendClick()
    {
        if (currenChooseItems?.Count == 0)
        {
            Toast.Show("先选择关卡");
            return;
        }

        List<string> topicWaitSend = new List<string>();
        List<string> stepWaitSend = new List<string>();
        foreach (var pick in currenChooseItems)
        {
            if (pick.ArchiveType == GMArchiveType.Course)
            {
                var course = ProxyLesson.Instance.GetCoursesById(pick.Id);
                for (int i = 0; i < course.Topics.Length; i++)
                {
                    if (!topicWaitSend.Contains(course.Topics[i].Id))
                    {
                        topicWaitSend.Add(course.Topics[i].Id);
                    }
                }
            }
            if (pick.ArchiveType == GMArchiveType.Topic)
            {
                if (!topicWaitSend.Contains(pick.Id))
                {
                    topicWaitSend.Add(pick.Id);
                }
            }

            if (pick.ArchiveType == GMArchiveType.Step)
            {
                if (!stepWaitSend.Contains(pick.Id))
                {
                    stepWaitSend.Add(pick.Id);
                }
            }
        }
        // Iterates a copy so steps can be removed from stepWaitSend inside the loop.
        foreach (var item in stepWaitSend.ToArray())
        {
            TopicStepData step = ProxyLesson.Instance.GetStepById(item);
            if (step != null)
            {
                string topicId = step.BelongTopicId;
                if (topicWaitSend.Contains(topicId))
                {
                    stepWaitSend.Remove(item);
                }
            }
        }
        corSave = StartCoroutine(ISave(topicWaitSend, stepWaitSend));
    }

    /// <summary>
    /// Writes full-score archives one at a time behind a progress popup that cannot be closed. Each
    /// save raises waitSaveCount, and the coroutine waits until OneRecordResult lowers it again, so
    /// saves never overlap. The first local failure calls SaveResult(false), which stops this
    /// coroutine. If every save succeeds, the coroutine ends with SaveResult(true).
    /// </summary>
    public IEnumerator ISave(List<string> topicWaitSend, List<string> stepWaitSend)
    {
        if (currenChooseItems.Count == 0)
        {
            yield break;
        }

        waitSaveCount = 0;
        saveFinishCount = 0;
        isServerSaveFail = true;
        // For example, two topics and one step make 3 saves, so progress reports 33, 66 and 100.
        // If the chosen courses have no topics, this is 0, no save is issued and the coroutine
        // goes straight to SaveResult(true).
        saveAllCount = topicWaitSend.Count + stepWaitSend.Count;

        UIIntent intent = new UIIntent(EUITYPE.ProgressTip);
        progressShow = new ProgressableCommandBase();
        intent.PutExtra("command", progressShow);
        intent.PutExtra("title", "数据保存中，请稍后");
        intent.PutExtra("tip", "温馨提示：请保持网络通畅");
        intent.PutExtra("closeable", false);
        UIManager.Instance.OpenUI(intent);

        // Waits frame by frame until the progress popup is the current UI before any save starts.
        while (UIManager.Instance.CurrentUI.UIType != EUITYPE.ProgressTip)
        {
            yield return null;
        }

        if (topicWaitSend?.Count > 0)
        {
            ArchiveTopic topicArchive;
            foreach (var item in topicWaitSend)
            {
                topicArchive = GetTopicArchive(item);
                TopicData topicData = ProxyLesson.Instance.GetTopicById(item);
                var steps = topicData.StepDatas;
                // Every step of the topic is rewritten, one every 1.1 seconds, and then the topic
                // is saved once. A topic with 4 steps therefore waits at least 4.4 seconds before
                // its save.
                foreach (var step in steps)
                {
                    yield return new WaitForSeconds(1.1f);
                    topicArchive.SetArchiveStepById(CreateStepArchive(step.Id, topicData.Id));
                }
                waitSaveCount++;
                ArchiveManager.Instance.SaveArchive(topicArchive, OneRecordResult);
                yield return new WaitUntil(WaitSendResult);
            }
        }

        if (stepWaitSend?.Count > 0)
        {
            ArchiveTopic topicArchive;
            // A lone step is added to its topic's archive, fetched or newly created. The whole
            // topic archive is then saved once for each such step.
            foreach (var item in stepWaitSend)
            {
                TopicStepData step = ProxyLesson.Instance.GetStepById(item);
                string topicId = step.BelongTopicId;
                topicArchive = GetTopicArchive(topicId);

                yield return new WaitForSeconds(1.1f);
                topicArchive.SetArchiveStepById(CreateStepArchive(item, topicId));

                waitSaveCount++;
                ArchiveManager.Instance.SaveArchive(topicArchive, OneRecordResult);
                yield return new WaitUntil(WaitSendResult);
            }
        }

        yield return new WaitForEndOfFrame();
        SaveResult(true);
    }

    private bool WaitSendResult()
    {
        if (waitSaveCount == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds index finished saves and reports them as a share of saveAllCount. The percentage is
    /// clamped to 0..100, and the int cast drops the fraction.
    /// </summary>
    void AddProgress(int index)
    {
        saveFinishCount += index;
        float progress = 0f;
        progress = (saveFinishCount / (saveAllCount * 1f)) * 100;
        progress = Mathf.Clamp(progress, 0f, 100f);
        this.progressShow.NotifyProgress((int)progress);
    }

    /// <summary>
    /// Returns the stored topic archive or creates one. The topic title is copied from the lesson
    /// data only for a new archive.
    /// </summary>
    ArchiveTopic GetTopicArchive(string id)
    {
        ArchiveTopic topicArchive = ArchiveManager.Instance.GetArchiveTopic(id);
        if (topicArchive == null)
        {
            topicArchive = ArchiveManager.Instance.CreateArchiveTopic(id);
            MakeTopicData(ref topicArchive);
        }
        return topicArchive;
    }

    /// <summary>
    /// Creates the step entry through the topic archive for topicId and fills it with passing data
    /// in MakeStepDate.
    /// </summary>
    ArchiveTopicStep CreateStepArchive(string stepId, string topicId)
    {
        ArchiveTopicStep newStep = GetTopicArchive(topicId).CreateArchiveStepById(stepId);
        MakeStepDate(ref newStep);
        return newStep;
    }

    void MakeTopicData(ref ArchiveTopic topic)
    {
        TopicData topicData = ProxyLesson.Instance.GetTopicById(topic.TopicId);
        topic.Title = topicData.Title;
    }

    /// <summary>
    /// Marks the step passed and sets both score fields to 100. For PlayWithMe, SayWithMe and
    /// WriteWithMe steps it also adds one correct answer with score 100 per contained word. Other
    /// step types get no answers.
    /// </summary>
    void MakeStepDate(ref ArchiveTopicStep step)
    {
        step.StepScore = 100;
        step.HistoryStarScore = 100;
        step.Passed = true;

        TopicStepData stepData = ProxyLesson.Instance.GetStepById(step.Id);
        // Word data is initialised on demand so ContainWords can be indexed below.
        if (stepData.ContainWords == null || stepData.ContainWords.Length == 0)
        {
            stepData.InitContainWordData();
        }
        if (stepData.Type == ETOPICSTEP_TYPE.PlayWithMe || stepData.Type == ETOPICSTEP_TYPE.SayWithMe || stepData.Type == ETOPICSTEP_TYPE.WriteWithMe)
        {
            for (int i = 0; i < stepData.ContainWords.Length; i++)
            {
                ArchiveAnswer answer = new ArchiveAnswer(step._localSavePath);

                answer.AnswerCorrect = true;
                answer.AnswerScore = 100;
                answer.KnowledgePoint = stepData.ContainWords[i].KnowledgePoint;
                EARCHIVE_KNOWLEDGE_TYPE type1 = EARCHIVE_KNOWLEDGE_TYPE.None;
                EARCHIVE_KNOWLEDGE_TYPE type2 = EARCHIVE_KNOWLEDGE_TYPE.None;

                // The first knowledge type follows the step type. PlayWithMe gives Listen with 3
                // chances and 0 mistakes, SayWithMe gives Speak and attaches the audio field, and
                // WriteWithMe gives Write.
                if (stepData.Type == ETOPICSTEP_TYPE.PlayWithMe)
                {
                    answer.ChanceTimes = 3;
                    answer.MistakeTimes = 0;

                    type1 = EARCHIVE_KNOWLEDGE_TYPE.Listen;
                }

                if (stepData.Type == ETOPICSTEP_TYPE.SayWithMe)
                {
                    type1 = EARCHIVE_KNOWLEDGE_TYPE.Speak;
                    answer.AnswerSpellAudio = audio;
                }

                if (stepData.Type == ETOPICSTEP_TYPE.WriteWithMe)
                {
                    type1 = EARCHIVE_KNOWLEDGE_TYPE.Write;
                }

                // The second knowledge type comes from entry i of strContainWords split on '|'.
                // The second ':'-separated part is parsed as an integer and cast. "word:2" gives
                // (EARCHIVE_KNOWLEDGE_TYPE)2, while "word" or "word:x" gives None. Entry i must
                // exist, so strContainWords needs at least as many entries as ContainWords.
                string[] kns = stepData.strContainWords.Split('|');
                string knStr = string.Empty;
                if (kns[i].Split(':').Length > 1)
                {
                    knStr = kns[i].Split(':')[1];
                }
                if (!string.IsNullOrEmpty(knStr) && int.TryParse(knStr, out int intType))
                {
                    type2 = (EARCHIVE_KNOWLEDGE_TYPE)intType;
                }
                else
                {
                    type2 = EARCHIVE_KNOWLEDGE_TYPE.None;
                }

                answer.KnowledgeType = new EARCHIVE_KNOWLEDGE_TYPE[] { type1, type2 };

                step.SetAnswer(answer);
            }
        }
    }

    /// <summary>
    /// Result callback for each SaveArchive. A local success lowers waitSaveCount, which releases
    /// the WaitUntil in ISave, and advances progress by one save.
    /// </summary>
    void OneRecordResult(TopicArchiveSaveResult info)
    {
        if (info.localResult)
        {
            waitSaveCount--;
            AddProgress(1);//保存成功，然后文件上传的进度）
        }
        else
        {
            SaveResult(false);//保存失败
        }

        // Checked whatever the local result was. A server failure only counts while the player is
        // logged in.
        if (ProxyPlayer.Instance.IsLogin && !info.serverResult)
        {
            isServerSaveFail = false;
        }
    }

    /// <summary>
    /// Ends a save run. It stops the coroutine if one is still tracked and closes the progress
    /// popup. It then recolours every row the selection could affect, unticks and clears the
    /// selection, and shows a toast. It runs on success at the end of ISave and on the first local
    /// failure.
    /// </summary>
    void SaveResult(bool result)
    {
        if (corSave != null)
        {
            StopCoroutine(corSave);
            corSave = null;
        }

        UIManager.Instance.CloseUI(EUITYPE.ProgressTip);

        // A copy is iterated because unticking each row fires OnArcihveClick, which removes it
        // from currenChooseItems.
        var pickList = currenChooseItems.ToArray();
        for (int i = 0; i < pickList.Length; i++)
        {
            var item = pickList[i];

            CoursesData course = null;
            TopicData topic = null;
            TopicStepData step = null;
            switch (item.ArchiveType)
            {
                case GMArchiveType.Course:
                    course = ProxyLesson.Instance.GetCoursesById(item.Id);
                    break;
                case GMArchiveType.Topic:
                    topic = ProxyLesson.Instance.GetTopicById(item.Id);
                    course = topic.GetBelongCoursesData();
                    break;
                case GMArchiveType.Step:
                    step = ProxyLesson.Instance.GetStepById(item.Id);
                    topic = step.BelongTopic;
                    course = step.BelongCourse;
                    break;
            }
            // The whole owning course is refreshed, including its topics and steps, because course
            // and topic colours depend on their children. The topic and step refreshes after this
            // repeat part of that work.
            if (course != null)
            {
                HandleArchiveProcess(course.Id, GMArchiveType.Course);
                foreach (var topicItem in course.Topics)
                {
                    HandleArchiveProcess(topicItem.Id, GMArchiveType.Topic);
                    foreach (var stepItem in topicItem.StepDatas)
                    {
                        HandleArchiveProcess(stepItem.Id, GMArchiveType.Step);
                    }
                }
            }

            if (topic != null)
            {
                HandleArchiveProcess(topic.Id, GMArchiveType.Topic);
                foreach (var stepItem in topic.StepDatas)
                {
                    HandleArchiveProcess(stepItem.Id, GMArchiveType.Step);
                }
            }

            if (step != null)
            {
                HandleArchiveProcess(step.Id, GMArchiveType.Step);
            }

            pickList[i].Tog.isOn = false;
        }
        currenChooseItems.Clear();

        // On success, the message changes if a server failure while logged in set isServerSaveFail
        // to false. A local failure always gives the failure message.
        string txt;
        if (result)
        {
            txt = "保存成功!";
            if (!isServerSaveFail)
            {
                txt = "本地保存成功，服务端保存失败!";
            }
        }
        else
        {
            txt = "保存失败!";
        }
        Toast.Show(txt);
    }

    /// <summary>
    /// Recolours the row for id from the lesson's pass state. A course is Pass when HadPassed,
    /// PartPass when at least one topic is finished, and otherwise NoPass. A topic is Pass when
    /// HadPassed, PartPass when it has finished steps, and otherwise NoPass. A step is only Pass or
    /// NoPass. Ids with no row in the matching dictionary are skipped.
    /// </summary>
    void HandleArchiveProcess(string id, GMArchiveType type)
    {
        if (type == GMArchiveType.Course)
        {
            CoursesData course = ProxyLesson.Instance.GetCoursesById(id);
            CourseGMItem item = null;
            if (courseDic.TryGetValue(course.Id, out item))
            {
                if (course.HadPassed())
                {
                    item.SetArciveProcess(GMArchiveProcess.Pass);
                }
                else
                {
                    if (course.GetFinishTopicNum() > 0)
                    {
                        item.SetArciveProcess(GMArchiveProcess.PartPass);
                    }
                    else
                    {
                        item.SetArciveProcess(GMArchiveProcess.NoPass);
                    }
                }
            }
        }
        if (type == GMArchiveType.Topic)
        {
            TopicData topic = ProxyLesson.Instance.GetTopicById(id);
            TopicGMItem item = null;
            if (topicDic.TryGetValue(topic.Id, out item))
            {
                if (topic.HadPassed())
                {
                    item.SetArciveProcess(GMArchiveProcess.Pass);
                    if (item.ProcessType == GMArchiveProcess.NoPass)
                    {
                        item.SetArciveProcess(GMArchiveProcess.PartPass);
                    }
                }
                else
                {
                    if (topic.GetFinishStepCount() > 0)
                    {
                        item.SetArciveProcess(GMArchiveProcess.PartPass);
                    }
                    else
                    {
                        item.SetArciveProcess(GMArchiveProcess.NoPass);
                    }
                }
            }
        }
        if (type == GMArchiveType.Step)
        {
            TopicStepData step = ProxyLesson.Instance.GetStepById(id);
            StepGMItem item = null;
            if (stepDic.TryGetValue(step.Id, out item))
            {
                if (step.HadPassed())
                {
                    item.SetArciveProcess(GMArchiveProcess.Pass);
                }
                else
                {
                    item.SetArciveProcess(GMArchiveProcess.NoPass);
                }
            }
        }
    }
}
