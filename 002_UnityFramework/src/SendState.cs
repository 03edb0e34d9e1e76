/// <summary>
/// 意见反馈邮件的发送结果（SuggestPage）
/// </summary>
public enum SendState
{
    None,
    Success,
    Failed,
}
