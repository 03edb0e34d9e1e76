// Stands in for the sharing SDK wrapper's platforms: where ShareManager is asked to share to.
public enum ESharePlatform
{
    WeChat,
    WeChatMoments,
    QQ,
    QQZone
}
