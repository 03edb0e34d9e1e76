/// <summary>
/// 跟读评分等级
/// </summary>
public enum GradeType
{
    Good,
    Great,
    Perfect,
}
