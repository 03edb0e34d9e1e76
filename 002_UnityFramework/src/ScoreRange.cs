/// <summary>
/// 分数区间，两端都包含：星级区间和按答对题数给分的区间（ConfigurationManager）
/// </summary>
public class ScoreRange
{
    /// <summary>
    /// With start 3 and end 5, the range holds the scores 3, 4 and 5.
    /// </summary>
    public int start;
    public int end;

    public ScoreRange(int start, int end)
    {
        this.start = start;
        this.end = end;
    }
}
