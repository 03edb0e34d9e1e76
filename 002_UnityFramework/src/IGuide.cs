/// <summary>
/// 引导：开场引导和操作提示，步骤与部分都实现
/// </summary>
public interface IGuide
{
    void OpenGuideStart();

    void OpenGuideTip(bool operationAble);
}
