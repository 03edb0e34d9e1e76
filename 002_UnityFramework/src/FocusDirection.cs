/// <summary>
/// 焦点移动方向
/// </summary>
public enum FocusDirection
{
    Up,
    Down,
    Left,
    Right,
}
