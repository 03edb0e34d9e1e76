/// <summary>
/// 一个课程（级别），从课程数据读入：A 主题课、B 自然拼读、C1 和 C2 是它们的体验课。Its "steps"
/// are its topics: SetStepDatas takes them and the step counts count them.
/// </summary>
public class CoursesData
{
    public string Id;
    public string Title;
    public ECOURSES_TYPE CoursesType;
    public string[] IncludeTopicIds;

    public TopicData[] Topics { get; private set; }

    public void SetStepDatas(TopicData[] topics)
    {
        Topics = topics;
        for (int i = 0; i < topics.Length; i++)
        {
            topics[i].Index = i;
        }
    }

    public bool HadPassed()
    {
        for (int i = 0; i < Topics.Length; i++)
        {
            if (!Topics[i].HadPassed())
                return false;
        }
        return true;
    }

    /// <summary>
    /// 已通过的单元数
    /// </summary>
    public int GetFinishTopicNum()
    {
        int num = 0;
        for (int i = 0; i < Topics.Length; i++)
        {
            if (Topics[i].HadPassed())
                num++;
        }
        return num;
    }

    /// <summary>
    /// 已完成的单元数
    /// </summary>
    public int GetFinishStepCount()
    {
        return GetFinishTopicNum();
    }

    /// <summary>
    /// 单元总数
    /// </summary>
    public int GetTotalStepCount()
    {
        return Topics.Length;
    }

    /// <summary>
    /// The first topic not passed that is not in development, or null when there is none.
    /// </summary>
    public TopicData GetCurrentTopic()
    {
        for (int i = 0; i < Topics.Length; i++)
        {
            if (!Topics[i].Developing && !Topics[i].HadPassed())
                return Topics[i];
        }
        return null;
    }

    /// <summary>
    /// The current step of the current topic; when every topic is passed, the last step of the
    /// last topic not in development.
    /// </summary>
    public TopicStepData GetCurrentStep()
    {
        TopicStepData current = null;
        for (int i = 0; i < Topics.Length; i++)
        {
            if (Topics[i].Developing)
                continue;
            current = Topics[i].GetCurrentStep();
            if (!Topics[i].HadPassed())
                break;
        }
        return current;
    }
}
