/// <summary>
/// 一次权限申请的数据：一起申请的一组权限，及是否已获得
/// </summary>
public class PermissionData
{
    public string[] permissions;
    public bool isget;
}
