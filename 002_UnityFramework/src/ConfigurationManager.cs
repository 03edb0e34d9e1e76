using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Reads the JSON tables at start: title levels, head wears, the stars of a score and the score
/// of a number of right answers. A file that is missing or malformed is logged and its table left
/// empty.
/// </summary>
public class ConfigurationManager
{
    private static ConfigurationManager _instance;
    public static ConfigurationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ConfigurationManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The scores a step can give for each number of right answers.
    /// </summary>
    public class ScoreRangeData
    {
        /// <summary>
        /// Indexed by the number of right answers, from 0 to the number of questions.
        /// </summary>
        public ScoreRange[] Range;
    }

    /// <summary>
    /// [{"id","level","levelName","star","coinReward","headWearRewardId"}], by id, in rising star
    /// order.
    /// </summary>
    private const string LEVEL_FILE = "data/level.json";
    /// <summary>
    /// [{"id","coin"}]
    /// </summary>
    private const string HEADWEAR_FILE = "data/headwear.json";
    /// <summary>
    /// [{"star","start","end"}]: the stars of a score from start to end.
    /// </summary>
    private const string STAR_RANGE_FILE = "data/star_range.json";
    /// <summary>
    /// [{"total","range":[[start,end],…]}]: for a step of total questions, the score range of 0,
    /// 1, … total right answers.
    /// </summary>
    private const string SCORE_RANGE_FILE = "data/score_range.json";

    /// <summary>
    /// 称号等级，键为等级 id
    /// </summary>
    public Dictionary<int, LevelData> levelDatas = new Dictionary<int, LevelData>();
    /// <summary>
    /// 头饰，键为头饰 id
    /// </summary>
    public Dictionary<int, HeadWearData> headWearDatas = new Dictionary<int, HeadWearData>();
    /// <summary>
    /// 星级区间，键为星数
    /// </summary>
    public Dictionary<float, ScoreRange> StarRange = new Dictionary<float, ScoreRange>();
    /// <summary>
    /// 按答对题数给分，键为题目总数
    /// </summary>
    public Dictionary<int, ScoreRangeData> scoreRangeDatas = new Dictionary<int, ScoreRangeData>();

    public IEnumerator WaitParseJson()
    {
        yield return LoadJson(LEVEL_FILE, ParseLevel);
        yield return LoadJson(HEADWEAR_FILE, ParseHeadWear);
        yield return LoadJson(STAR_RANGE_FILE, ParseStarRange);
        yield return LoadJson(SCORE_RANGE_FILE, ParseScoreRange);
    }

    /// <summary>
    /// Each table is an array of objects; parse gets one object at a time.
    /// </summary>
    private IEnumerator LoadJson(string fileName, Callback<Hashtable> parse)
    {
        UnityWebRequest request = UnityWebRequest.Get(Application.streamingAssetsPath + "/" + fileName);
        yield return request.SendWebRequest();
        if (!string.IsNullOrEmpty(request.error))
        {
            Debug.LogError("读取配置失败 " + fileName + " : " + request.error);
            yield break;
        }
        try
        {
            ArrayList rows = (ArrayList)MiniJSON.jsonDecode(request.downloadHandler.text);
            foreach (Hashtable row in rows)
            {
                parse(row);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("解析配置失败 " + fileName + " : " + e);
        }
    }

    private void ParseLevel(Hashtable row)
    {
        LevelData level = new LevelData();
        level.Id = int.Parse(row["id"].ToString());
        level.Level = int.Parse(row["level"].ToString());
        level.LevelName = row["levelName"].ToString();
        level.Star = int.Parse(row["star"].ToString());
        level.CoinReward = int.Parse(row["coinReward"].ToString());
        level.HeadWearRewardId = int.Parse(row["headWearRewardId"].ToString());
        levelDatas[level.Id] = level;
    }

    private void ParseHeadWear(Hashtable row)
    {
        HeadWearData headWear = new HeadWearData();
        headWear.Id = int.Parse(row["id"].ToString());
        headWear.Coin = int.Parse(row["coin"].ToString());
        headWearDatas[headWear.Id] = headWear;
    }

    private void ParseStarRange(Hashtable row)
    {
        StarRange[float.Parse(row["star"].ToString())] = new ScoreRange(int.Parse(row["start"].ToString()), int.Parse(row["end"].ToString()));
    }

    private void ParseScoreRange(Hashtable row)
    {
        ArrayList ranges = (ArrayList)row["range"];
        ScoreRangeData data = new ScoreRangeData();
        data.Range = new ScoreRange[ranges.Count];
        for (int i = 0; i < ranges.Count; i++)
        {
            ArrayList range = (ArrayList)ranges[i];
            data.Range[i] = new ScoreRange(int.Parse(range[0].ToString()), int.Parse(range[1].ToString()));
        }
        scoreRangeDatas[int.Parse(row["total"].ToString())] = data;
    }
}
