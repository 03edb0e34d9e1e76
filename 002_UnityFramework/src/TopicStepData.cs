/// <summary>
/// 单元里的一个环节（关卡），从课程数据读入。Whether it is passed and its last score come from
/// the player's archive of its topic.
/// </summary>
public class TopicStepData
{
    public string Id;
    public ETOPICSTEP_TYPE Type;
    /// <summary>
    /// Position in its topic, set when the topic takes its steps.
    /// </summary>
    public int Index;
    public string BelongTopicId;
    public string BelongCourseId;
    public string AssetBundleName;
    public string PrefabName;
    /// <summary>
    /// The video file of a video step, the skin of a writing step, the web address of an Expand
    /// step.
    /// </summary>
    public string[] ResourceNames;
    /// <summary>
    /// Word ids joined with '|'; an id may end in ":n", the EARCHIVE_KNOWLEDGE_TYPE number of the
    /// question's sub type.
    /// </summary>
    public string strContainWords;
    /// <summary>
    /// 每部分的题数
    /// </summary>
    public int[] PartSubjectNum;
    /// <summary>
    /// GM 选关用的说明，空的不列出
    /// </summary>
    public string Remarks;

    /// <summary>
    /// The words of strContainWords in order; null until InitContainWordData, and after
    /// ClearContainWordData.
    /// </summary>
    public WordCardData[] ContainWords { get; private set; }

    public TopicData BelongTopic
    {
        get { return ProxyLesson.Instance.GetTopicById(BelongTopicId); }
    }

    public CoursesData BelongCourse
    {
        get { return ProxyLesson.Instance.GetCoursesById(BelongCourseId); }
    }

    /// <summary>
    /// A step without words (a video) keeps ContainWords null.
    /// </summary>
    public void InitContainWordData()
    {
        if (string.IsNullOrEmpty(strContainWords))
            return;
        string[] words = strContainWords.Split('|');
        ContainWords = new WordCardData[words.Length];
        for (int i = 0; i < words.Length; i++)
        {
            ContainWords[i] = ProxyLesson.Instance.wordsDic[words[i].Split(':')[0]];
        }
    }

    public void ClearContainWordData()
    {
        ContainWords = null;
    }

    /// <summary>
    /// 存档里该环节是否通过
    /// </summary>
    public bool HadPassed()
    {
        ArchiveTopicStep archive = BelongTopic.GetTopicStepArchive(Id);
        return archive != null && archive.Passed;
    }

    /// <summary>
    /// The score of the last archive of this step, or -1 when it was never played.
    /// </summary>
    public int GetStepScore()
    {
        ArchiveTopicStep archive = BelongTopic.GetTopicStepArchive(Id);
        if (archive == null)
            return -1;
        return archive.StepScore;
    }

    /// <summary>
    /// True when no playable step follows in the topic (Expand steps are not played).
    /// </summary>
    public bool IsLastStepOfTopic()
    {
        return BelongTopic.GetNextStep(this) == null;
    }

    /// <summary>
    /// The card type of the step's first word; a step without words counts as word cards.
    /// </summary>
    public WordCardType GetWordCardType()
    {
        if (string.IsNullOrEmpty(strContainWords))
            return WordCardType.WordCard;
        string firstWord = strContainWords.Split('|')[0].Split(':')[0];
        return Util.GetWordCardType(ProxyLesson.Instance.wordsDic[firstWord].WordCard);
    }
}
