/// <summary>
/// 头饰表的一行：头饰 id 和兑换所需金币
/// </summary>
public class HeadWearData
{
    public int Id;
    public int Coin;
}
