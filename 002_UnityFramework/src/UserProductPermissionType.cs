/// <summary>
/// 用户已购买的课程权限（ProxyPlayer.ProductPermission 由 PayProduct 中的 "A"、"B" 得出）：
/// 未购买、A 类（主课程）、B 类（拼读课程）、全部。None, the zero value, means not paid.
/// </summary>
public enum UserProductPermissionType
{
    None,
    ClassA,
    ClassB,
    All,
}
