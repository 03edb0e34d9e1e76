/// <summary>
/// 笔画类型：曲线、直线、点
/// </summary>
public enum WriteStrokeType
{
    Bezier,
    Line,
    Point,
}
