/// <summary>
/// 等级奖励类型，取自服务端等级奖励数据的 "reward"（TaskLevelBonusItemData）：少量金币、大量金币、头像装扮、小屋装扮
/// </summary>
public enum RewardItemType
{
    Unknown,
    SomeCoin,
    MoreCoin,
    Avatar,
    House,
}
