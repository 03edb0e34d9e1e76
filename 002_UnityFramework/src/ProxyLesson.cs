/*
 * Holds course, topic and step data in a singleton and serves lookups by id. InitCoureseTopic
 * builds the three dictionaries. It links each topic to its step objects and each course to its
 * topic objects, in the order of their id lists, and the Get and Contains methods read from those
 * links. Topic bonus claims go out through ProxyNetData, and each response passes CheckServerCode
 * before coins are added and a broadcast is sent. Bonuses claimed while not logged in are recorded
 * in a Hashtable that is cached in memory and mirrored to PlayerPrefs as JSON, and a static helper
 * classifies word-card text as a word or a sentence.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityFramework;

public class ProxyLesson : ProxyBase
{
    private static ProxyLesson _instance;

    public static ProxyLesson Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = new ProxyLesson();
            }
            return _instance;
        }
    }

    //数据源
    private Dictionary<string, CoursesData> _coursesDic;
    private Dictionary<string, TopicData> _topicsDic;

    public Dictionary<string, TopicStepData> stepsDic;//对应每个关卡的小步骤数据

    public Dictionary<string, WordCardData> wordsDic;//对应每个关卡的单词数据

    private float _needLoadResCount;

    /// <summary>
    /// 课程代理 构造方法
    /// </summary>
    protected ProxyLesson() : base(EPROXYTYPE.ProxyLesson) { }

    /// <summary>
    /// Only the course and topic dictionaries are created here; stepsDic stays null until
    /// InitCoureseTopic runs, so ContainsStepID needs that call first.
    /// </summary>
    protected override void Init()
    {
        base.Init();

        _coursesDic = new Dictionary<string, CoursesData>();
        _topicsDic = new Dictionary<string, TopicData>();
    }
    #region 课程数据管理

    /// <summary>
    /// A null or empty id returns null quietly; an unknown id logs an error and also returns null.
    /// </summary>
    public CoursesData GetCoursesById(string id)
    {
        if (string.IsNullOrEmpty(id))
            return null;
        CoursesData result = null;
        if(_coursesDic.TryGetValue(id,out result) == false)
        {
            Debug.LogError($"获取课程失败 Id = {id}");
        }
        return result;
    }

    public CoursesData[] GetAllCoursesData()
    {
        // Returns a new array copy, so changing it does not alter the dictionary.
        CoursesData[]  result = new CoursesData[_coursesDic.Values.Count];
        _coursesDic.Values.CopyTo(result, 0);
        return result;
    }

    #endregion

    #region 关卡数据管理

    /// <summary>
    /// 初始化课程和关卡的数据结构
    /// </summary>
    public void InitCoureseTopic(List<CoursesData> courseDatas, List<TopicData> topicsDatas, List<TopicStepData> stepDatas)
    {
        // ToDictionary throws ArgumentException on a duplicate Id, and each call replaces the
        // previous dictionaries entirely.
        _coursesDic = courseDatas.ToDictionary(key => key.Id, value => value);
        _topicsDic = topicsDatas.ToDictionary(key => key.Id, value => value);
        stepsDic = stepDatas.ToDictionary(key => key.Id, value => value);

        //逐个组装好关卡的小关卡数组
        foreach (var item in _topicsDic)
        {
            // Each slot is filled by a linear search of stepDatas, keeping IncludeStepIds order.
            // An id with no match leaves null, so ids ["a","x"] with only "a" loaded give [a,
            // null].
            TopicStepData[] tmpSteps = new TopicStepData[item.Value.IncludeStepIds.Length];
            for (int i = 0; i < tmpSteps.Length; i++)
            {
                for (int j = 0; j < stepDatas.Count; j++)
                {
                    if (stepDatas[j].Id == item.Value.IncludeStepIds[i])
                    {
                        tmpSteps[i] = stepDatas[j];
                        break;
                    }
                }
            }
            item.Value.SetStepDatas(tmpSteps);
        }
        //逐个组装好课程的关卡数组
        foreach (var item in _coursesDic)
        {
            // Same assembly for courses, resolving IncludeTopicIds against topicsDatas with null
            // for unmatched ids.
            TopicData[] tempTopics = new TopicData[item.Value.IncludeTopicIds.Length];
            for (int i = 0; i < tempTopics.Length; i++)
            {
                for (int j = 0; j < topicsDatas.Count; j++)
                {
                    if (topicsDatas[j].Id == item.Value.IncludeTopicIds[i])
                    {
                        tempTopics[i] = topicsDatas[j];
                        break;
                    }
                }
            }
            item.Value.SetStepDatas(tempTopics);
        }
    }

    public bool ContainsTopicID(string topicid)
    {
        return _topicsDic.ContainsKey(topicid);
    }

    public TopicData GetTopicById(string id)
    {
        if (string.IsNullOrEmpty(id))
            return null;
        TopicData result = null;
        if (_topicsDic.TryGetValue(id, out result) == false)
        {
            Debug.LogError($"获取关卡失败 Id = {id}");
        }
        return result;
    }

    public TopicData[] GetAllTopicData()
    {
        TopicData[] result = new TopicData[_topicsDic.Values.Count];
        _topicsDic.Values.CopyTo(result, 0);
        return result;
    }

    /// <summary>
    /// Returns the first course whose IncludeTopicIds contains the topic id, or null when none
    /// does.
    /// </summary>
    public CoursesData GetBelongCourses(string id)
    {
        foreach (var item in _coursesDic)
        {
            for (int i = 0; i < item.Value.IncludeTopicIds.Length; i++)
            {
                if (item.Value.IncludeTopicIds[i] == id)
                    return item.Value;
            }
        }
        return null;
    }

    public bool ContainsStepID(string stepid)
    {
        return stepsDic.ContainsKey(stepid);
    }

    /// <summary>
    /// Searches the step arrays attached to topics rather than stepsDic, so a step is found only if
    /// some topic lists it; otherwise the result is null.
    /// </summary>
    public TopicStepData GetStepById(string id)
    {
        TopicStepData stepdata = null;
        foreach (var item in _topicsDic)
        {
            for (int i = 0; i < item.Value.StepDatas.Length; i++)
            {
                if (item.Value.StepDatas[i].Id == id)
                {
                    stepdata = item.Value.StepDatas[i];
                    break;
                }
            }
        }
        return stepdata;
    }
    #endregion

    #region  关卡奖励处理

    public void GetTopicBonus(string topicId)
    {
        ProxyNetData.Instance.GetCourseBonus(ProxyPlayer.Instance.UserAccountInfo.PAuth, topicId);
    }

    /// <summary>
    /// The response must carry "topicId" and a numeric "get_coin", since int.Parse throws
    /// otherwise. Coins are added directly before the success broadcast, so a CoinTotal of 100 with
    /// get_coin "20" becomes 120.
    /// </summary>
    public void OnGetTopicBonus(HttpHandle handle)
    {
        Hashtable resultTable = null;
        HttpHandleParser.TryGetResult(handle.Result, out resultTable);
        if (!CheckServerCode(resultTable)) return;

        string topicId = resultTable["topicId"].ToString();
        int addOilCount = int.Parse(resultTable["get_coin"].ToString());
        ProxyPlayer.Instance.UserAccountInfo.GameInfo.CoinTotal = ProxyPlayer.Instance.UserAccountInfo.GameInfo.CoinTotal + addOilCount;

        //发送成功领取广播
        BroadcastManager.Broadcast<string, object, object>(BROADCAST_CMD.QUERY_CHANGED_INFO, "GetTopicBonusSuccess", topicId, addOilCount);
    }
    /// <summary>
    /// Returns false only for the four login-failure codes, after handing them to LoginManager. A
    /// null table, a table without "code", or any other code value returns true; a non-string
    /// becomes null through as and matches no case. Loading views are hidden whenever "code" is
    /// present.
    /// </summary>
    private bool CheckServerCode(Hashtable table)
    {
        if (table != null && table.ContainsKey("code"))
        {
            LoadingManager.Instance.HideAll();
            var statuCode = table["code"];
            if (statuCode != null)
            {
                switch (statuCode as string)
                {
                    case "device_diff":
                        LoginManager.Instance.DealLoginException(GetUserInfoResultCode.DeviceDiff);
                        return false;
                    case "pauth_error":
                        LoginManager.Instance.DealLoginException(GetUserInfoResultCode.PauthErr);
                        return false;
                    case "pauth_too_long":
                        LoginManager.Instance.DealLoginException(GetUserInfoResultCode.PauthTooLong);
                        return false;
                    case "not_logged":
                        LoginManager.Instance.DealLoginException(GetUserInfoResultCode.NoLogged);
                        return false;
                }
            }
        }
        return true;
    }
    #endregion

    #region  单词内容类型判断

    /// <summary>
    /// 判断单词句型的类型
    /// 是不是以大写字母开头 以.或?!结尾
    /// 如果是就是一个句子
    /// 否则就是一个小单词
    /// </summary>
    public static EWORDCARD_PATTERN_TYPE CheckWordPatternType(string word)
    {
        // Both tests must hold: "Hello." is a Sentence, while "hello." and "Apple" are Words.
        // Regex.IsMatch throws on a null word.
        string patternStart = "^[A-Z]";
        string patternEnd = @"[.?!]$";
        EWORDCARD_PATTERN_TYPE type = EWORDCARD_PATTERN_TYPE.Word;
        if (Regex.IsMatch(word, patternStart) && Regex.IsMatch(word, patternEnd))
        {
            type =  EWORDCARD_PATTERN_TYPE.Sentence;
        }
        return type;
    }
    #endregion

    #region 学考数据展示
    public Dictionary<EARCHIVE_KNOWLEDGE_TYPE, int> GetKnowLedgeAllTypeScore()
    {
        return ArchiveManager.Instance.GetKnowLedgeAllTypeScore();
    }
    #endregion

    #region 未登录关卡奖励

    /// <summary>
    /// Lazily loaded from PlayerPrefs by the first get or check call, then kept in memory.
    /// </summary>
    private Hashtable _unloginBonusGetDic = null;

    private const string PLAYERPREFS_KEY_BONUS_GET = "unlogin_topic_bonus_get";

    /// <summary>
    /// 记录未登录时已领取的关卡奖励
    /// </summary>
    public void GetUnloginTopicBonus(string topicId)
    {
        if (_unloginBonusGetDic == null)
        {
            _unloginBonusGetDic = GetUnloginTopicBonusPlayerPrefs();
        }
        // The whole table is re-encoded and saved on every claim.
        _unloginBonusGetDic[topicId] = "1"; // 1表示领取了奖励
        PlayerPrefs.SetString(PLAYERPREFS_KEY_BONUS_GET, MiniJSON.jsonEncode(_unloginBonusGetDic));
        PlayerPrefs.Save();
    }

    public bool HaveUnloginTopicBonusGet(string topicId)
    {
        if (_unloginBonusGetDic == null)
        {
            _unloginBonusGetDic = GetUnloginTopicBonusPlayerPrefs();
        }
        // Hashtable values are objects, so ToString makes this a string comparison rather than a
        // reference comparison.
        return _unloginBonusGetDic != null && _unloginBonusGetDic.ContainsKey(topicId) && _unloginBonusGetDic[topicId].ToString() == "1";
    }

    public void ClearUnloginTopicBonusGet()
    {
        if (_unloginBonusGetDic != null)
        {
            // The cache is emptied rather than set to null, so later calls see no claims without
            // reading PlayerPrefs again.
            _unloginBonusGetDic.Clear();
        }
        PlayerPrefs.DeleteKey(PLAYERPREFS_KEY_BONUS_GET);
        PlayerPrefs.Save();
    }

    private Hashtable GetUnloginTopicBonusPlayerPrefs()
    {
        string jsonStr = PlayerPrefs.GetString(PLAYERPREFS_KEY_BONUS_GET);
        Hashtable hash = null;

        // An empty value, the literal "null", or JSON that is not an object each yield an empty
        // Hashtable, so callers never receive null.
        if (!string.IsNullOrEmpty(jsonStr) && jsonStr != "null")
        {
            hash = MiniJSON.jsonDecode(jsonStr) as Hashtable;
        }
        if (hash == null)
        {
            hash = new Hashtable();
        }

        return hash;
    }
    #endregion
}
