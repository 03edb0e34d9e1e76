/// <summary>
/// 称号等级表的一行。Level is the medal number several ids share; Star is the star total from
/// which the id is reached; a level reward is either coins or a head wear.
/// </summary>
public class LevelData
{
    public int Id;
    public int Level;
    public string LevelName;
    public int Star;
    public int CoinReward;
    public int HeadWearRewardId;
}
