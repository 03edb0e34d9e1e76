/*
 * Builds a learning report for one topic from four skill scores and the list of answers.
 * `SeteData` drives everything in order. It creates one step entry per skill whose score is not
 * -1, with a star count from the configured ranges. It then computes the average of the present
 * scores and distributes the answers into their skill entries. Last, it runs each skill's own rule
 * to list knowledge points needing work. Listen and Read flag points by mistake ratio, Speak and
 * Write by a combined score below a threshold.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 学习报告回答项目Data
/// </summary>
public struct LearnReportAnswerData
{
    public string knowledge;//作答的知识点
    public bool isCorrect;//是否作答正确
    /// <summary>
    /// A function that takes a callback for an `AudioClip`, so the audio is fetched only on demand.
    /// It is copied from `ArchiveAnswer.GetAudio`.
    /// </summary>
    public Callback<Callback<UnityEngine.AudioClip>> GetAudio;//作答音频
    public int score;//项目分数
    public int ChanceTimes;//跟我玩机会 chancetime
    public int MistakeTimes;//跟我玩错误次数 mistaketime

    /// <summary>
    /// 赋值
    /// </summary>
    /// <param name="knowledge"></param>
    /// <param name="isCorrect"></param>
    /// <param name="score"></param>
    /// <param name="callback"></param>
    public void SetData(string knowledge, bool isCorrect, int score, Callback<Callback<UnityEngine.AudioClip>> callback, int ChanceTimes = 0, int MistakeTimes = 0)
    {
        this.knowledge = knowledge;
        this.isCorrect = isCorrect;
        this.score = score;
        this.GetAudio = callback;
        this.ChanceTimes = ChanceTimes;
        this.MistakeTimes = MistakeTimes;
    }
}

/// <summary>
/// 学习报告的话题Data信息
/// </summary>
public class LearnReportStepData
{
    public EARCHIVE_KNOWLEDGE_TYPE Type;
    /// <summary>
    /// The skill score as passed to the constructor. `GetStarCount` turns the same value into
    /// `StarCount`.
    /// </summary>
    public int Scroe;
    public float StarCount;
    public List<LearnReportAnswerData> AnswerDataList;
    /// <summary>
    /// Filled by `LearnReportTopicData.InitNeedStrength` with the knowledge points judged weak for
    /// this skill.
    /// </summary>
    public List<string> NeedStrengthList;

    /// <summary>
    /// 初始化构造函数
    /// </summary>
    /// <param name="type"></param>
    /// <param name="score"></param>
    /// <param name="starCoun"></param>
    public LearnReportStepData(EARCHIVE_KNOWLEDGE_TYPE type, int score, float starCoun)
    {
        this.AnswerDataList = new List<LearnReportAnswerData>();
        this.NeedStrengthList = new List<string>();
        this.Scroe = score;
        this.StarCount = starCoun;
        this.Type = type;
    }
}

/// <summary>
/// 学习报告的数据
/// </summary>
public class LearnReportTopicData
{

    /// <summary>
    /// Only skills whose score was not -1 get an entry, so callers must check `ContainsKey` before
    /// indexing.
    /// </summary>
    public Dictionary<EARCHIVE_KNOWLEDGE_TYPE, LearnReportStepData> ReportStepDataDic;
    public int AllTypeAverage;//四项平均值
    public int Rate;//流畅度
    public DateTime SaveTime;
    #region 数据的计算，统计，取值逻辑
    /// <summary>
    /// 数据赋值成员函数
    /// </summary>
    /// <param name="rate"></param>
    /// <param name="listent"></param>
    /// <param name="read"></param>
    /// <param name="speak"></param>
    /// <param name="write"></param>
    /// <param name="answerList"></param>
    public void SeteData(int rate, int listent, int read, int speak, int write, List<ArchiveAnswer> answerList, int time)
    {
        // A score of -1 marks a skill absent from the topic. Such a skill gets no entry and is
        // left out of the average.
        Rate = rate;
        ReportStepDataDic = new Dictionary<EARCHIVE_KNOWLEDGE_TYPE, LearnReportStepData>();
        if (listent != -1)
        {
            ReportStepDataDic.Add(EARCHIVE_KNOWLEDGE_TYPE.Listen, new LearnReportStepData(EARCHIVE_KNOWLEDGE_TYPE.Listen, listent, GetStarCount(listent)));
        }
        if (read != -1)
        {
            ReportStepDataDic.Add(EARCHIVE_KNOWLEDGE_TYPE.Read, new LearnReportStepData(EARCHIVE_KNOWLEDGE_TYPE.Read, read, GetStarCount(read)));
        }
        if (speak != -1)
        {
            ReportStepDataDic.Add(EARCHIVE_KNOWLEDGE_TYPE.Speak, new LearnReportStepData(EARCHIVE_KNOWLEDGE_TYPE.Speak, speak, GetStarCount(speak)));
        }
        if (write != -1)
        {
            ReportStepDataDic.Add(EARCHIVE_KNOWLEDGE_TYPE.Write, new LearnReportStepData(EARCHIVE_KNOWLEDGE_TYPE.Write, write, GetStarCount(write)));
        }

        // Concatenating onto null treats it as empty, so when no skill is present the log shows
        // only its prefix.
        string scoreLog =null;
        foreach (var item in ReportStepDataDic)
        {
            scoreLog += item.Key.ToString() + ":" + item.Value.Scroe + "分,";
        }

        XMDebug.Log("学习报告包含:"+scoreLog);
        AllTypeAverage = 0;
        // Integer division truncates. Listen 80, read -1, speak 70 and write 95 give a count of 3,
        // a total of 245 and an average of 81. With every score at -1 the average stays 0.
        int[] score = { listent, read, speak, write };
        int count = 0;
        int allscore = 0;
        for (int i = 0; i < score.Length; i++)
        {
            if (score[i] != -1)
            {
                count++;
                allscore += score[i];
            }
        }
        if (count > 0)
        {
            AllTypeAverage = allscore / (count);
        }
        SaveTime = TimeUtility.GetDateTime(time.ToString());
        // Answers must be distributed before weak points are computed, because `InitNeedStrength`
        // reads each step's `AnswerDataList`.
        InitTypeData(answerList);
        InitNeedStrength();
    }
    /// <summary>
    /// 初始化四項的报告数据
    /// </summary>
    /// <param name="answerList"></param>
    private void InitTypeData(List<ArchiveAnswer> answerList)
    {
        // An answer tagged with several knowledge types is copied into each matching step. Types
        // without a step entry are skipped. `answerList` must not be null.
        foreach (ArchiveAnswer answer in answerList)
        {
            if (answer.KnowledgeType != null && answer.KnowledgeType.Length > 0)
            {
                for (int i = 0; i < answer.KnowledgeType.Length; i++)
                {
                    if (ReportStepDataDic.ContainsKey(answer.KnowledgeType[i]))
                    {
                        LearnReportAnswerData LRAData = new LearnReportAnswerData();
                        LRAData.SetData(answer.KnowledgePoint, answer.AnswerCorrect, answer.AnswerScore, answer.GetAudio, answer.ChanceTimes, answer.MistakeTimes);
                        ReportStepDataDic[answer.KnowledgeType[i]].AnswerDataList.Add(LRAData);
                    }
                }
            }
        }
    }
    /// <summary>
    /// 计算数据，得出需要加强的知识点
    /// </summary>
    private void InitNeedStrength()
    {
        foreach (var item in ReportStepDataDic)
        {
            List<LearnReportAnswerData> list = item.Value.AnswerDataList;
            switch (item.Key)
            {
                case EARCHIVE_KNOWLEDGE_TYPE.Listen:
                    item.Value.NeedStrengthList.AddRange(GetListentNeedStrength(list));
                    break;
                case EARCHIVE_KNOWLEDGE_TYPE.Read:
                    item.Value.NeedStrengthList.AddRange(GetReadNeedStrength(list));
                    break;
                case EARCHIVE_KNOWLEDGE_TYPE.Speak:
                    item.Value.NeedStrengthList.AddRange(GetSpeakNeedStrength(list));
                    break;
                case EARCHIVE_KNOWLEDGE_TYPE.Write:
                    item.Value.NeedStrengthList.AddRange(GetWriteNeedStrength(list));
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Listen and Read flag a point when its mistake ratio is at least 0.714. Speak and Write flag
    /// it when its combined score is below 21 or 60 respectively.
    /// </summary>
    private float listentJudge = 0.714f;
    private float readJudge = 0.714f;
    private int writeJudge = 60;
    private int speakJudge = 21;
    /// <summary>
    /// 需要加强的听我说的知识点，判断条件：科学评分-作答项目集合类知识点错误次数之和/作答项目集合类知识点总次数之和>=0.714则为薄弱
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    private List<string> GetListentNeedStrength(List<LearnReportAnswerData> list)
    {
        List<string> needStrenghtlist = new List<string>();
        List<string> listentKlg = new List<string>();
        // `listentKlg` keeps each knowledge point from being judged twice. Each check rescans the
        // whole list through `KnowledgeMistakeRatio`.
        for (int i = 0; i < list.Count; i++)
        {
            if (!listentKlg.Contains(list[i].knowledge))
            {
                if (KnowledgeMistakeRatio(list[i].knowledge, list) >= listentJudge)
                {
                    needStrenghtlist.Add(list[i].knowledge);
                }
                listentKlg.Add(list[i].knowledge);
            }
        }
        return needStrenghtlist;
    }
    /// <summary>
    /// 需要加强的看我做的知识点，判断条件：科学评分-作答项目集合类知识点错误次数之和/作答项目集合类知识点总次数之和>=0.714则为薄弱
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    private List<string> GetReadNeedStrength(List<LearnReportAnswerData> list)
    {
        List<string> needStrenghtlist = new List<string>();
        List<string> listentKlg = new List<string>();
        // Applies the same rule as Listen, with `readJudge` as the threshold.
        for (int i = 0; i < list.Count; i++)
        {
            if (!listentKlg.Contains(list[i].knowledge))
            {
                if (KnowledgeMistakeRatio(list[i].knowledge, list) >= readJudge)
                {
                    needStrenghtlist.Add(list[i].knowledge);
                }
                listentKlg.Add(list[i].knowledge);
            }
        }
        return needStrenghtlist;
    }
    /// <summary>
    /// 需要加强的跟我说的知识点，判断条件：作答项目某知识点所有作答分值和/作答项目某知识点作答次数次数之和<21则为薄弱
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    private List<string> GetSpeakNeedStrength(List<LearnReportAnswerData> list)
    {
        List<string> needStrenghtlist = new List<string>();
        Dictionary<string, float> klg2Score = new Dictionary<string, float>();
        // Repeated points are combined by halving the running value with each new score. Scores
        // 10, 20 and 30 give 10, then 15, then 22.5. That is not below 21, so the point is not
        // flagged, and later answers weigh more.
        for (int i = 0; i < list.Count; i++)
        {
            if (!klg2Score.ContainsKey(list[i].knowledge))
            {
                klg2Score.Add(list[i].knowledge, list[i].score);
            }
            else
            {
                float totalScore = klg2Score[list[i].knowledge] + list[i].score;
                klg2Score[list[i].knowledge] = totalScore / 2f;
            }
        }
        foreach (var item in klg2Score)
        {
            if (item.Value < speakJudge)
            {
                needStrenghtlist.Add(item.Key);
            }
        }
        return needStrenghtlist;
    }
    /// <summary>
    /// 需要加强的跟我写的知识点，判断条件：作答项目所有作答分值和/作答项目作答次数次数之和<60则为薄弱
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    private List<string> GetWriteNeedStrength(List<LearnReportAnswerData> list)
    {
        List<string> needStrenghtlist = new List<string>();
        Dictionary<string, float> klg2Score = new Dictionary<string, float>();
        // Uses the same combining as Speak, compared against `writeJudge`. Scores 50 then 80 give
        // 65, which is not below 60.
        for (int i = 0; i < list.Count; i++)
        {
            if (!klg2Score.ContainsKey(list[i].knowledge))
            {
                klg2Score.Add(list[i].knowledge, list[i].score);
            }
            else
            {
                float totalScore = klg2Score[list[i].knowledge] + list[i].score;
                klg2Score[list[i].knowledge] = totalScore / 2f;
            }
        }
        foreach (var item in klg2Score)
        {
            if (item.Value < writeJudge)
            {
                needStrenghtlist.Add(item.Key);
            }
        }
        return needStrenghtlist;
    }

    /// <summary>
    /// 解决重复的错误计数
    /// 跟我玩错误率:SUM跟我玩错误次数/SUM跟我玩错误次数
    /// 根据类型计算
    /// </summary>
    /// <param name="klg"></param>
    public float KnowledgeMistakeRatio(string klg, List<LearnReportAnswerData> archivesList)
    {
        float ratio = 0;

        // Both sums get `MistakeTimes`, and the total also gets 1 for each correct answer, so the
        // ratio is mistakes / (mistakes + correct answers). 5 mistakes with 2 correct answers give
        // 5/7 ≈ 0.7143, just over the 0.714 threshold. A wrong answer with 0 `MistakeTimes` adds
        // nothing, and with no counted answers the ratio is 0.
        float mistakeSum = 0;
        float totalSum = 0;
        foreach (LearnReportAnswerData archive in archivesList)
        {
            if (archive.knowledge.Equals(klg))
            {
                mistakeSum = mistakeSum + archive.MistakeTimes;
                totalSum = totalSum + archive.MistakeTimes;

                if (archive.isCorrect)
                {
                    totalSum = totalSum + 1;
                }
            }
        }

        ratio = totalSum != 0 ? mistakeSum / totalSum : 0;
        XMDebug.Log(klg, "跟我玩容错率:" + ratio, "错误:" + mistakeSum, "总作答:" + totalSum);
        return ratio;
    }
    /// <summary>
    /// Returns the key of the first `StarRange` entry whose inclusive start..end contains the
    /// score, in the dictionary's enumeration order. A score outside every range gets 1 star, and
    /// -1 is returned unchanged.
    /// </summary>
    private float GetStarCount(int score)
    {
        if (score == -1)
        {
            return -1;
        }
        float starCount = 1;
        foreach (var item in ConfigurationManager.Instance.StarRange)
        {
            ScoreRange range = item.Value;
            if (score >= range.start && score <= range.end)
            {
                starCount = item.Key;
                break;
            }
        }
        return starCount;
    }
    #endregion
}
