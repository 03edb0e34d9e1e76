using System.Collections.Generic;

/// <summary>
/// 课程里的一个单元，从课程数据读入。Its progress is the player's archive of the topic: the
/// topic is passed once every step but the Expand ones is saved as passed.
/// </summary>
public class TopicData
{
    public string Id;
    /// <summary>
    /// Rich text: the tag part in a colour, then the name, e.g. "&lt;color=#FF7B52&gt;TopicA01&lt;/color&gt; Hello".
    /// </summary>
    public string Title;
    public string MainTitle;
    public string SubTitle;
    public STEP_TYPE StepType;
    /// <summary>
    /// 开发中的单元不能进入
    /// </summary>
    public bool Developing;
    public string[] IncludeStepIds;
    /// <summary>
    /// Position in its course, set when the course takes its topics.
    /// </summary>
    public int Index;

    /// <summary>
    /// Set when passing a step passes the topic for the first time; the topic choosers read and
    /// clear it to show the report.
    /// </summary>
    public bool isHadPassedFirstTime;

    public TopicStepData[] StepDatas { get; private set; }
    /// <summary>
    /// Every word of the topic's steps, once each.
    /// </summary>
    public WordCardData[] StepWordDatas { get; private set; }
    /// <summary>
    /// The knowledge points of the topic's word, sentence and letter cards.
    /// </summary>
    public string[] WordGroup { get; private set; }
    public string[] SentenceGroup { get; private set; }
    public string[] LetterGroup { get; private set; }

    /// <summary>
    /// Takes the steps in play order and gathers the topic's words from them.
    /// </summary>
    public void SetStepDatas(TopicStepData[] stepDatas)
    {
        StepDatas = stepDatas;
        List<WordCardData> words = new List<WordCardData>();
        List<string> wordGroup = new List<string>();
        List<string> sentenceGroup = new List<string>();
        List<string> letterGroup = new List<string>();
        for (int i = 0; i < stepDatas.Length; i++)
        {
            stepDatas[i].Index = i;
            stepDatas[i].InitContainWordData();
            if (stepDatas[i].ContainWords == null)
                continue;
            foreach (WordCardData word in stepDatas[i].ContainWords)
            {
                if (words.Contains(word))
                    continue;
                words.Add(word);
                List<string> group = wordGroup;
                switch (Util.GetWordCardType(word.WordCard))
                {
                    case WordCardType.Sentence:
                        group = sentenceGroup;
                        break;
                    case WordCardType.Letter:
                        group = letterGroup;
                        break;
                }
                if (!group.Contains(word.KnowledgePoint))
                    group.Add(word.KnowledgePoint);
            }
            stepDatas[i].ClearContainWordData();
        }
        StepWordDatas = words.ToArray();
        WordGroup = wordGroup.ToArray();
        SentenceGroup = sentenceGroup.ToArray();
        LetterGroup = letterGroup.ToArray();
    }

    public CoursesData GetBelongCoursesData()
    {
        return ProxyLesson.Instance.GetBelongCourses(Id);
    }

    /// <summary>
    /// 体验课免费
    /// </summary>
    public bool IsFree()
    {
        return StepType == STEP_TYPE.Experience;
    }

    /// <summary>
    /// A topic is open to move on to once it is passed; the course's current topic is open as
    /// well, which the callers check themselves.
    /// </summary>
    public bool Unlock()
    {
        return HadPassed();
    }

    public bool HadPassed()
    {
        ArchiveTopic archive = ArchiveManager.Instance.GetArchiveTopic(Id);
        return archive != null && archive.IsPassed(IncludeStepIds);
    }

    /// <summary>
    /// Passed steps, Expand steps not counted.
    /// </summary>
    public int GetFinishStepCount()
    {
        ArchiveTopic archive = ArchiveManager.Instance.GetArchiveTopic(Id);
        if (archive == null)
            return 0;
        return archive.GetFinishStpeCount();
    }

    public ArchiveTopicStep GetTopicStepArchive(string stepId)
    {
        ArchiveTopic archive = ArchiveManager.Instance.GetArchiveTopic(Id);
        if (archive == null)
            return null;
        return archive.GetArchiveStepById(stepId);
    }

    /// <summary>
    /// The step played after the given one; Expand steps only open a web page and are skipped.
    /// Null after the last playable step.
    /// </summary>
    public TopicStepData GetNextStep(TopicStepData stepData)
    {
        for (int i = System.Array.IndexOf(StepDatas, stepData) + 1; i < StepDatas.Length; i++)
        {
            if (StepDatas[i].Type != ETOPICSTEP_TYPE.Expand)
                return StepDatas[i];
        }
        return null;
    }

    /// <summary>
    /// The first playable step not yet passed, or the last playable step when all are passed.
    /// </summary>
    public TopicStepData GetCurrentStep()
    {
        TopicStepData current = null;
        for (int i = 0; i < StepDatas.Length; i++)
        {
            if (StepDatas[i].Type == ETOPICSTEP_TYPE.Expand)
                continue;
            current = StepDatas[i];
            if (!current.HadPassed())
                break;
        }
        return current;
    }

    /// <summary>
    /// Called on each step pass before the step is saved. Sets isHadPassedFirstTime when the topic
    /// was not passed and every other playable step is: saved as passed, or, in a review, passed in
    /// this run and waiting to be saved with the last step.
    /// </summary>
    public void SetHadPassedFirstTime(TopicStepData stepData)
    {
        if (HadPassed())
            return;
        ArchiveTopic waitSaveTopic = ArchiveManager.Instance.GetWaitSaveTopic(Id);
        for (int i = 0; i < StepDatas.Length; i++)
        {
            TopicStepData step = StepDatas[i];
            if (step == stepData || step.Type == ETOPICSTEP_TYPE.Expand || step.HadPassed())
                continue;
            if (waitSaveTopic != null && waitSaveTopic.WaitSaveStepList.Exists(archive => archive.Id == step.Id && archive.Passed))
                continue;
            return;
        }
        isHadPassedFirstTime = true;
    }

    /// <summary>
    /// 是否包含新版复习环节
    /// </summary>
    public bool IsContainsNewReViewStep()
    {
        for (int i = 0; i < StepDatas.Length; i++)
        {
            if (StepDatas[i].Type == ETOPICSTEP_TYPE.ReviewStep)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Null when the topic has no archive.
    /// </summary>
    public LearnReportTopicData GetReportData()
    {
        ArchiveTopic archive = ArchiveManager.Instance.GetArchiveTopic(Id);
        if (archive == null)
            return null;
        return archive.GetReportData();
    }

    public bool HaveGetBonus()
    {
        ArchiveTopic archive = ArchiveManager.Instance.GetArchiveTopic(Id);
        return archive != null && archive.IsGetBonus == 1;
    }

    /// <summary>
    /// Records in the topic's archive that the server has given the topic's bonus.
    /// </summary>
    public void GetBonus()
    {
        ArchiveTopic archive = ArchiveManager.Instance.GetArchiveTopic(Id);
        if (archive == null)
            return;
        archive.IsGetBonus = 1;
        archive.SaveToLocal();
    }
}
