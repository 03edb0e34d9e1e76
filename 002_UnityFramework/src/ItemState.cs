/// <summary>
/// 单元、环节块的显示状态：锁定、解锁、完成、开发中
/// </summary>
public enum ItemState
{
    Lock,
    Unlock,
    Complete,
    Developing,
}
