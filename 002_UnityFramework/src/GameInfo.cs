/*
 * Holds the player's profile state in memory and announces changes: most setters and Add methods
 * store the value and then fire a BroadcastManager event with a GameInfo_ id so that listeners can
 * refresh. StarTotal drives LevelId, and LevelId sets LevelName and queues a TitleUpgradeInfo when
 * the level rises, so one star update can fire the name, level and star events in that order.
 * Changing TopicId recounts learned words and sentences from lesson data through ProxyLesson, and
 * AddTopicId also uploads through ProxyPlayer. LastThemeStep, LastNaturalStep, Status and direct
 * edits to the public list fields change state without any event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameInfo
{
    /**
     *已改为获取字段设置值触发广播，整合需初始化以获取初始数据，移植需初始化
    */

    public System.Collections.Generic.List<string> PayProduct = new System.Collections.Generic.List<string>();
    public bool PrivacyPush { get; set; }

    public int LearnDaysNumber;
    public int LearnWordsNumber;
    public int LearnSentenceNumber;

    private int coinTotal;
    /// <summary>
    /// Each assignment broadcasts, even when the value is unchanged.
    /// </summary>
    public int CoinTotal { get { return coinTotal; } set { coinTotal = value; UnityFramework.BroadcastManager.Broadcast((ushort)EventID.GameInfo_CoinTotal); } }
    private float starTotal;
    public float StarTotal
    {
        get { return starTotal; }
        set
        {
            starTotal = value;
            // Scans the level data from the last entry back and takes the first whose Star
            // threshold is at or below the total. With thresholds 0, 10 and 30 and a total of 15,
            // it passes 30 and picks the 10 entry. If no entry matches, LevelId is left alone but
            // the star event still fires. The result depends on the order of levelDatas.Values.
            var levelDatas = ConfigurationManager.Instance.levelDatas.Values.ToArray();
            for (int i = levelDatas.Length - 1; i >= 0; i--)
            {
                if (starTotal >= levelDatas[i].Star)
                {
                    LevelId = levelDatas[i].Id;
                    break;
                }
            }
            UnityFramework.BroadcastManager.Broadcast((ushort)EventID.GameInfo_StarTotal);
        }
    }

    private int _levelId = 1;
    public int LevelId
    {
        get { return _levelId; }
        set
        {
            int old = _levelId;
            // The first assignment only initialises and records no upgrade, so loading a saved
            // level never queues a title upgrade. Each later rise queues one entry, and equal or
            // lower values queue none.
            if (value > old && _levelInited)
            {
                TitleUpgradeInfo ti = new TitleUpgradeInfo();
                ti.FromLevelId = old;
                ti.ToLevelId = value;
                TitleUpgradeInfos.Add(ti);
            }

            // The name is looked up before _levelId changes, so the name event fires ahead of the
            // level event. If the lookup throws, the old id stays in place.
            LevelName = ConfigurationManager.Instance.levelDatas[value].LevelName;
            _levelId = value;
            UnityFramework.BroadcastManager.Broadcast((ushort)EventID.GameInfo_LevelId);
            _levelInited = true;
        }
    }
    private bool _levelInited;

    private int _status;
    public int Status { get { return _status; } set { _status = value; } }

    private string levelName = "见习骑士";
    public string LevelName
    {
        get { return levelName; }
        set { levelName = value; UnityFramework.BroadcastManager.Broadcast((ushort)EventID.GameInfo_LevelName); }
    }

    private string lastTimeSteps = "A1-1-1";
    public string LastTimeSteps
    {
        get { return lastTimeSteps; }
        set { lastTimeSteps = value; UnityFramework.BroadcastManager.Broadcast((ushort)EventID.GameInfo_LastTimeSteps, value); }
    }

    private string lastTimeChapter = "A1";
    public string LastTimeChapter
    {
        get { return lastTimeChapter; }
        set { lastTimeChapter = value; UnityFramework.BroadcastManager.Broadcast((ushort)EventID.GameInfo_LastTimeChapter, value); }
    }

    private string lastThemeStep = "A1-1-1";
    public string LastThemeStep
    {
        get { return lastThemeStep; }
        set { lastThemeStep = value; }
    }

    private string lastNaturalStep = "B1-1-1";
    public string LastNaturalStep
    {
        get { return lastNaturalStep; }
        set { lastNaturalStep = value; }
    }

    public void AddPayProduct(string value)
    {
        PayProduct.Add(value);
        UnityFramework.BroadcastManager.Broadcast((ushort)EventID.GameInfo_Pay);
    }

    public System.Collections.Generic.List<string> CourseId = new System.Collections.Generic.List<string>();
    public void AddCourseId(string id) { CourseId.Add(id); UnityFramework.BroadcastManager.Broadcast((ushort)EventID.GameInfo_CourseId); }

    public System.Collections.Generic.List<string> _topicId = new System.Collections.Generic.List<string>();
    /// <summary>
    /// Replacing the whole list through this setter recounts words but does not upload or
    /// broadcast.
    /// </summary>
    public List<string> TopicId
    {
        get { return _topicId; }
        set
        {
            _topicId = value;
            LearnedWordsCount();
        }
    }

    public void AddTopicId(string id)
    {
        // A duplicate id is ignored entirely: no recount, no upload and no event.
        if (!TopicId.Contains(id))
        {
            TopicId.Add(id);
            LearnedWordsCount();
            ProxyPlayer.Instance.UploadUserGameInfo();
            UnityFramework.BroadcastManager.Broadcast((ushort)EventID.GameInfo_TopicId);
        }
    }

    private int headDress = 1;
    public int HeadDress
    {
        get { return headDress; }
        set { headDress = value; UnityFramework.BroadcastManager.Broadcast((ushort)EventID.GameInfo_HeadDress); }
    }

    private int houseDress = 1;
    public int HouseDress
    {
        get { return houseDress; }
        set { houseDress = value; UnityFramework.BroadcastManager.Broadcast((ushort)EventID.GameInfo_HouseDress); }
    }

    /// <summary>
    /// These methods add or insert without checking for duplicates, and Insert follows the usual
    /// List index rules.
    /// </summary>
    public void AddHaveHeadDress(string id) { HaveHeadDress.Add(id); UnityFramework.BroadcastManager.Broadcast((ushort)EventID.GameInfo_HaveHeadDress); }
    public void AddHaveHouseDress(string id) { HaveHouseDress.Add(id); UnityFramework.BroadcastManager.Broadcast((ushort)EventID.GameInfo_HaveHouseDress); }
    public void InsertHaveHeadDress(int index, string id) { HaveHeadDress.Insert(index, id); UnityFramework.BroadcastManager.Broadcast((ushort)EventID.GameInfo_HaveHeadDress); }
    public void InsertHaveHouseDress(int index, string id) { HaveHouseDress.Insert(index, id); UnityFramework.BroadcastManager.Broadcast((ushort)EventID.GameInfo_HaveHouseDress); }

    public System.Collections.Generic.List<string> HaveHeadDress = new System.Collections.Generic.List<string>();
    public System.Collections.Generic.List<string> HaveHouseDress = new System.Collections.Generic.List<string>();

    /// <summary>
    /// LevelId appends to this list on each rise after initialisation, and nothing in this class
    /// removes entries.
    /// </summary>
    public System.Collections.Generic.List<TitleUpgradeInfo> TitleUpgradeInfos = new System.Collections.Generic.List<TitleUpgradeInfo>();

    public int ExperienceDueDate = -1;
    public bool IsInExperienceDate;



    public GameInfo()
    {
        PrivacyPush = true;
    }

    ~GameInfo()
    {
    }

    /// <summary>
    /// Removes duplicates only within a topic: tempWords and tempSentences are cleared after each
    /// topic, so a card shared by two topics adds 2. Cards whose PatternType is Sentence count
    /// toward LearnSentenceNumber, and every other type counts toward LearnWordsNumber.
    /// </summary>
    private void LearnedWordsCount()
    {
        List<WordCardData> tempWords = new List<WordCardData>();
        List<WordCardData> tempSentences = new List<WordCardData>();
        List<WordCardData> learnedWords = new List<WordCardData>();
        List<WordCardData> learnedSentence = new List<WordCardData>();
        for (int z = 0; z < TopicId.Count; z++)
        {
            var topic = ProxyLesson.Instance.GetTopicById(TopicId[z]);
            if (topic == null)
                continue;
            var stepDatas = topic.StepDatas;
            if(stepDatas == null || stepDatas.Length == 0)
                continue;

            foreach (TopicStepData stepData in stepDatas)
            {
                if (stepData == null)
                    continue;
                // ContainWords is built on first use, and the second null check skips steps that
                // still have none after InitContainWordData.
                if(stepData.ContainWords == null) 
                    stepData.InitContainWordData();
                if (stepData.ContainWords == null)
                    continue;
                foreach (var wordCardData in stepData.ContainWords)
                {
                    if (wordCardData.PatternType == EWORDCARD_PATTERN_TYPE.Sentence)
                    {
                        if (!tempSentences.Contains(wordCardData))
                        {
                            tempSentences.Add(wordCardData);
                        }
                    }
                    else
                    {
                        if (!tempWords.Contains(wordCardData))
                        {
                            tempWords.Add(wordCardData);
                        }
                    }
                }
            }
            learnedWords.AddRange(tempWords);
            learnedSentence.AddRange(tempSentences);
            tempWords.Clear();
            tempSentences.Clear();
        }
        LearnWordsNumber = learnedWords.Count;
        learnedWords.Clear();
        LearnSentenceNumber = learnedSentence.Count;
        learnedSentence.Clear();
    }
}
