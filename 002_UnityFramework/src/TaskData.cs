/*
 * Parses the task screen's server data. TaskData reads the user profile, coin and star totals, the
 * level and the task_list array, building one TaskItemData per entry. TaskLevelBonusItemData
 * parses one level-reward record and resolves its LevelData from ConfigurationManager. When its
 * fields are missing or malformed it falls back to Unknown status, the default coin count or zero.
 * It also supplies medal sprite names for the UI.
 */
using System.Collections.Generic;
using System.Collections;

public class TaskData
{
    public int UserId;

    public string Nick;

    public int Sex;

    public int UserIcon;

    public int CoinTotal;

    public int StarTotal;

    public int LevelId;

    public string LevelTitle;

    public int NextStar;

    public int RewardNum;

    public List<TaskItemData> TaskItems;

    public void ParseFromJson(Hashtable hash)
    {
        UserId = int.Parse(hash["uid"].ToString());
        // Unlike the numeric fields, nick uses an as-cast, so a non-string value gives null rather
        // than an exception.
        Nick = hash["nick"] as string;
        Sex = int.Parse(hash["sex"].ToString());
        UserIcon = int.Parse(hash["usericon"].ToString());
        CoinTotal = int.Parse(hash["coin_total"].ToString());
        StarTotal = int.Parse(hash["star_total"].ToString());
        LevelId = int.Parse(hash["level"].ToString());
        LevelTitle = hash["level_title"].ToString();
        NextStar = int.Parse(hash["next_star"].ToString());
        RewardNum = int.Parse(hash["reward_num"].ToString());
        TaskItems = new List<TaskItemData>();
        ArrayList list = hash["task_list"] as ArrayList;
        for (int i = 0; i < list.Count; i++)
        {
            var item = new TaskItemData();
            item.ParseFromJson(list[i] as Hashtable);
            TaskItems.Add(item);
        }
    }
}

public class TaskItemData
{
    public string Desc;

    public int Type;

    public int Level;

    public string CourseId;

    public string Topic;

    public string StepId;

    public ETOPICSTEP_TYPE StepType;

    public int Status;

    public int Coin;

    public int Progress;

    public int Complete;

    public void ParseFromJson(Hashtable hash)
    {
        Desc = hash["desc"].ToString();
        // Replacing spaces with non-breaking spaces keeps UI text from wrapping the description at
        // word gaps.
        Desc = Desc.Replace(" ", "\u00A0");
        Type = int.Parse(hash["type"].ToString());
        Topic = hash["topic"].ToString();
        StepId = hash["step_id"].ToString();
        StepType = (ETOPICSTEP_TYPE)int.Parse(hash["step_type"].ToString());
        Status = int.Parse(hash["status"].ToString());
        Coin = int.Parse(hash["coin"].ToString());
        Progress = int.Parse(hash["progress"].ToString());
        Complete = int.Parse(hash["complete"].ToString());
        // course is optional; when it is absent, CourseId stays null.
        if (hash.ContainsKey("course"))
        {
            CourseId = hash["course"].ToString();
        }
    }
}

public class TaskLevelBonusItemData
{
    public enum RewardStatus
    {
        NotReach = 0,
        UnReceived = 1,
        Received = 2, 
        Unknown = -1,
    }

    public int Level;

    public string Title;

    public RewardStatus Status;

    public RewardItemType RewardType = RewardItemType.Unknown;

    public int RewardId = 1;

    public int CoinNum = 15;

    public LevelData LevelData;

    public void ParseFromJson(Hashtable hash)
    {
        Level = int.Parse(hash["level"].ToString());
        // Looks up the configured level by the parsed number, so that level must exist in
        // levelDatas.
        LevelData = ConfigurationManager.Instance.levelDatas[Level];
        Title = hash["title"].ToString();
        int status;
        // A failed parse leaves status at 0, which maps to NotReach; an undefined number such as 7
        // becomes Unknown.
        int.TryParse(hash["status"].ToString(), out status);
        var isValid = System.Enum.IsDefined(typeof(RewardStatus), status);
        Status = isValid ? (RewardStatus)status : RewardStatus.Unknown;
        int rewardType;
        int.TryParse(hash["reward"].ToString(), out rewardType);
        // Values outside RewardItemType become Unknown.
        var isRewardValid = System.Enum.IsDefined(typeof(RewardItemType), rewardType);
        RewardType = isRewardValid ? (RewardItemType)rewardType : RewardItemType.Unknown;
        int coinNum;
        int.TryParse(hash["coin"].ToString(), out coinNum);
        // A coin value that is non-positive or fails to parse keeps the default of 15.
        CoinNum = coinNum > 0 ? coinNum : CoinNum;
        int rewardId;
        int.TryParse(hash["reward_id"].ToString(), out rewardId);
        // Unlike CoinNum, RewardId takes the parsed value even when it is 0, replacing the default
        // of 1.
        RewardId = rewardId;
    }

    public string GetMiniLevelIconName()
    {
        return string.Format("ui_task_grade_medal{0}_a", Level);
    }

    public string GetLevelIconName()
    {
        // Levels below 2 always show the _n variant of the level-2 medal, whatever their status.
        if (LevelData.Level < 2)
        {
            return "ui_task_grade_medal2_n";
        }
        // Reached and claimed states drop the _n suffix. For example, level 3 with UnReceived
        // gives ui_task_grade_medal3, while NotReach gives ui_task_grade_medal3_n.
        switch (Status)
        {
            case RewardStatus.NotReach:
            case RewardStatus.Unknown:
                return string.Format("ui_task_grade_medal{0}_n", LevelData.Level);
            case RewardStatus.UnReceived:
            case RewardStatus.Received:
                return string.Format("ui_task_grade_medal{0}", LevelData.Level);//待领取 已领取
        }
        return "ui_task_grade_medal2_n";
    }
}
