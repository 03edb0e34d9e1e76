// Broadcast codes of the screens: main menu, lesson choosers, settings, store, picture books, start.
// 1308 is the screens' custom event <string,object,object>, 1306 the lesson choosers' handleable,
// 3012 the login result, 3035 the payment result, 3036 the archive sync result (see BroadcastCodes.cs).

public static class Defines
{
    public const ushort BHandlePressAble = 1306;
    public const ushort BCustomEvent = 1308;
    public const ushort BLoginDoneCallback = 3012;
    public const ushort BUpdateArchive = 3036;
}

public static class Constants
{
    public const ushort UI_HANDLEABLE = 1306;
}

public static class EngineEvent
{
    public const ushort COMMON_CUSTOM_EVENT = 1308;
}

public enum HomeEvent : ushort
{
    CHANGEUISTATE = 1306,
    UI_EVENT_CUSTOM = 1308,
    PAYSUCCESSED = 3035,
}

public enum VEventType : ushort
{
    EVENT_CUSTOM = 1308,
    EVENT_UPDATE_ARCHIVE_RESULT = 3036,
    EVENT_UPDATE_GOLD = (ushort)EventID.GameInfo_CoinTotal,
    EVENT_USER_INFO_UPDATE = (ushort)EEVENTTYPE.ON_USERINFO_UPDATE,
}

public static class VIEWEVENT
{
    public const ushort VIEW_CUSTOM_EVENT = 1308;
}

public enum UMsgID : ushort
{
    SETTING_PAGE = 1308,
}

public enum XMCommand : ushort
{
    EXE_FUNCTION = 1308,
}

public enum EBroadcastType : ushort
{
    // UIDiscovery and UIMoreApp send 1200 when they close back to the menu.
    BT_MAINMENU_MUSIC = 1200,
    // UITipUnlockLesson.ShowBuyTipGuideOnceMsgId
    BD_UNLOCK_LESSON = 1202,
    BT_MAINMENU_HANDLEALBE = 1203,
    // UIDiscovery sends 1304 with true while it shows in portrait.
    BT_ORIENTATION_CHANGE = 1304,
    BT_USERINFO_CHANGE = (ushort)EEVENTTYPE.ON_USERINFO_UPDATE,
}

public static class BroadcastEvent
{
    public const ushort AppInitialStart = 1320;
    public const ushort DownLoadClicked = (ushort)UnityFramework.ENotifyID.system_event_device_callback;
    public const ushort OnWebPageClose = (ushort)UnityFramework.ENotifyID.system_event_webview_closed;
    public const ushort GameExit = (ushort)UnityFramework.ENotifyID.system_event_webview_closed;
    // PictureBookListItem sends 1312 after it opens a book's web page.
    public const ushort H5GAMEEXIT = 1312;
    public const ushort PICBOOK_PAY_RESULT = 3035;
    public const ushort SOCIALIZE_SHARE_RESULT = 1310;
    public const ushort AFTER_SHARE_REFRESH = 1311;
    public const ushort KEY_WRITE_LETTER_HANDELABLE = MSG.SET_STEP_HANDLE_ABLE;
    public const ushort HandleAble = EventNames.GameStateChange;
    public const ushort GameEnterOver = EventNames.OpenGuideTip;
    public const ushort Grade = EventNames.ReceiveScore;
    public const ushort WordCardTexture = EventNames.ReceiveAnswerCard;
    public const ushort SetWordCard = EventNames.ReceiveAnswerSentenceAndClip;
    public const ushort PlayRecordDone = EventNames.PlayRecordFinish;
    public const ushort StartRecord = EventNames.StartRecord;
    public const ushort EndRecord = EventNames.StopRecord;
    public const ushort PlayRecord = EventNames.PlayRecord;
    public const ushort ClickAfterSayScore = EventNames.ScoreAni;
    public const ushort PauseClick = EventNames.SendGrade;
    public const ushort Finshed = 2052;
    public const ushort PlayAudioStates = 2053;
}

public enum EProtocol : ushort
{
    OnNetWorkStateChanged = (ushort)UnityFramework.ENotifyID.network_state_change,
    DeviceWebViewClose = (ushort)UnityFramework.ENotifyID.system_event_webview_closed,
    RefreshCoin = (ushort)EventID.GameInfo_CoinTotal,
    // The bind prompt's dismissal ends GameManager.IBindAccount's wait for the bind-login result.
    FirstChange = XMMiniSdkManager.STR_CallBackBindLogin,
}

public enum EHomeUIEvent : ushort
{
    GetingStartAdFinish = EGameEvent.StartAdDataInited,
}

public enum EBaseUIEvent : ushort
{
    BackToLogin = 1322,
    ReStudyEnd = 2032,
}
