// Broadcast codes of the start, the account, the server replies, the archive, payment and tasks.
// The step and part codes are in StepEventCodes.cs, the screen codes in UIEventCodes.cs, the device
// codes in 001_UnityFramework/src/EventDefine.cs.
//
// Names that are one event (sender's name first) = code:
// network change <ENETWORKTYPE,ENETWORKTYPE>: ENotifyID.network_state_change = EGameEvent.NetworkStateChanged
//   = EventDefine.NETWORK_TYPE_CHANGE = LocalMessager.MSG_ENETWORKCGANGE = EProtocol.OnNetWorkStateChanged
//   = SayWithMeStep.NETWORKCHANGED = 1
// application pause (): PayUIControler.MsgApplicationPause = 2 (nothing sends it)
// native platform callback <string>: ENotifyID.system_event_device_callback = MsgType.APK_LUA_RCV
//   = BroadcastType.Listen_OnPhonePayResp_Ali_Inter = BroadcastEvent.DownLoadClicked
//   = PayUIControler.MsgPlatformCallback = SayWithMeStep.RECORDEVENT = 9
// web view closed (): ENotifyID.system_event_webview_closed = EProtocol.DeviceWebViewClose
//   = BroadcastEvent.OnWebPageClose = BroadcastEvent.GameExit = 4
// screen custom event <string,object,object>: 1308 (SettingPage, SuggestPage, UIMall, MallItem, UITask,
//   UISetting, UITitleBonus) = Defines.BCustomEvent = EngineEvent.COMMON_CUSTOM_EVENT
//   = EGameEvent.eGameEvent_Game_View = HomeEvent.UI_EVENT_CUSTOM = VEventType.EVENT_CUSTOM
//   = VIEWEVENT.VIEW_CUSTOM_EVENT = UMsgID.SETTING_PAGE = XMCommand.EXE_FUNCTION = BroadcastType.CustomEvent
//   = BROADCAST_CMD.QUERY_CHANGED_INFO = EEVENTTYPE.SHOW_FIRST_SHARE_CAN_GET = NotifyTypes.PlayerEvent
// lesson chooser handleable <bool>: 1306 = Defines.BHandlePressAble = HomeEvent.CHANGEUISTATE = Constants.UI_HANDLEABLE
// login result <bool>: BroadcastManager.EVENT.Unity_OnLoginFinish = 3012 = UIMall.LOGIN_BACK = TaskEvent.LoginDone
//   = CustomEvent.LoginDone = EventName.ON_LOGIN_CALLBACK = Defines.BLoginDoneCallback
// payment result <bool>: PayUIControler.MsgPaymentSuccess = EventName.IS_BUY_RESULT = 3035
//   = HomeEvent.PAYSUCCESSED = BroadcastEvent.PICBOOK_PAY_RESULT
// archive sync result <bool>: LocalMessager.MSG_SYNC_ARCHIVE = EEVENTTYPE.SYNC_USERDATA_FAILED
//   = EBROADCAST.FORCE_UPDATE_SAVETIME_REQUEST_DONE = 3036 = UIMall.UPDATE_ARCHIVE_DONE
//   = BroadcastCodes.UI_UserArchiveResult = TaskEvent.UpdateArchiveDone = CustomEvent.UpdateArchiveResult
//   = VEventType.EVENT_UPDATE_ARCHIVE_RESULT = EventName.ON_UPDATE_ARCHIVE = Defines.BUpdateArchive
// user info updated (): EEVENTTYPE.ON_USERINFO_UPDATE = 3017 = BROADCAST_CMD.USER_INFO_UPDATE
//   = VEventType.EVENT_USER_INFO_UPDATE = EBroadcastType.BT_USERINFO_CHANGE
// task board (): NotifyTypes.TaskUpdate = 3018 = CustomEvent.TaskLevelInfoUpdate;
//   level bonus (): NotifyTypes.TaskLevelBonusUpdate = CustomEvent.TaskLevelBonusInfoUpdate
// coins (): EventID.GameInfo_CoinTotal = EProtocol.RefreshCoin = EventDefine.UpdateCoinTotalInfo = VEventType.EVENT_UPDATE_GOLD
// avatar (): BroadcastType.UpdatePlayerProfile = BroadcastType.OpenUserHttpProxy;
//   head dress (): EventID.GameInfo_HeadDress = BroadcastType.ResHeadAndDress
// last step <string>: EventID.GameInfo_LastTimeSteps = EventId.SET_LESSON
// rest: EEVENTTYPE.REST_TIME_SET = EventDefine.UpdatePlayTime <int>; EEVENTTYPE.REST_PLAY_TIMES_SET
//   = EventDefine.UpdatePlayTimeTimes <int>; UIRest.OpenTouchBroadcast = EventDefine.UpdateRestUIClosed = 1005
// server replies <string>: EBROADCAST.REQUEST_USER_INFO_DONE = EGameEvent.PlayerGetInfoFail = EEVENTTYPE.GET_USERINFO;
//   REQUEST_GUEST_INFO_DONE = GET_GUEST_INFO; UPLADA_COMMON_USER_INFO_DONE = UPLOAD_COMMONDATA_DONE;
//   SENT_GAME_LEARN_INFO = UPLOAD_GAMEINFO_DONE; SEND_LOGIN_CODE = SEND_SMS_CODE;
//   BIND_OR_UNBIND_LOGIN_PHONE = BIND_MOBILE_NUMBER; BIND_INVITE_CODE = BIND_INVITE_CODE;
//   REQUEST_CHECK_CONTENT_BUY_DONE = CHECK_SECTION_PAYED <string,string>;
//   VERIFY_ORDER_DONE = BroadcastType.Cmd_Proxy_CheckPaymentAppleOrderPayed;
//   SUBMIT_LEARN_RECORD_DONE = Server2AppCommand.UpLoadStepDone = EEVENTTYPE.UPLOAD_TOPIC_STEP_DATA_DONE;
//   SUBMIT_TOPIC_RECORD_DONE = Server2AppCommand.UploadStepRecordJsonDataDone = EEVENTTYPE.UPLOAD_TOPICDATA_DONE;
//   SUBMIT_AUDIO_DONE = Server2AppCommand.UploadAnswerAudioDataDone;
//   REQUEST_TOPIC_RECORD_DONE = EBroadcast.E_GET_SERVER_TOPIC_DATA_DONE;
//   REQUEST_LEARN_RECORD_DONE = EBroadcast.E_GET_SERVER_TOPIC_STEP_DATA_DONE <string[]>;
//   REQUEST_SAVETIME_DONE = LocalMessager.MSG_SAVE_TIME_DONE <ArrayList>; DISCOVER_REFRESH = UIDiscovery 1002 ()
// order replies <string>: EGameEvent.HttpPaymentOrderBack...Start (the code ProxyNetData puts in the request)
//   = BroadcastType.Cmd_Proxy_PaymentInitRep_...: WeChatStart = InterFace4_AliPay, MMStart = Interface2_WeChat,
//   E8payStart = Interface3_NativeWeChat, HUABEIStart = InterFace11_Huawei, HUAWEIBEIStart = Interface13_HuanTV,
//   ApplePayStart = Interface5_ApplePay
// WeChat pay code <PaymentOrder>: PayUIControler.MsgWxPayCodeReturn = NetApi.UPE_SuggestWxLoginBegin = 1302
// load progress <float>: BroadcastCodes.SET_LOAD_PROCESS = MsgConst.CSLIENT_LOADING_PROGRESS
// apk check done (): BroadcastEvent.AppInitialStart = BroadcastCodes.UI_DownLoadApkEnd
// start ad <StartAdInfo>: EGameEvent.StartAdDataInited = EHomeUIEvent.GetingStartAdFinish
// word castle themes <bool>: EventID.WordCastle_Theme_Result = TaskItem 1300
// main menu: UIDiscovery/UIMoreApp 1200 = EBroadcastType.BT_MAINMENU_MUSIC; UIDiscovery 1304
//   = EBroadcastType.BT_ORIENTATION_CHANGE <bool>; UITipUnlockLesson 1202 = EBroadcastType.BD_UNLOCK_LESSON
// share result <bool>: BroadcastEvent.SOCIALIZE_SHARE_RESULT = BroadcastType.ShareResult
// steps and parts: see StepEventCodes.cs.

public static class BroadcastCodes
{
    public const ushort UI_UserArchiveResult = 3036;
    public const ushort UI_UserArchiveResultEnd = 1327;
    public const ushort UI_CancelLogin = 1328;
    public const ushort UI_DownLoadApkEnd = BroadcastEvent.AppInitialStart;
    public const ushort DESTORY_NETWORK_UI = 1325;
    public const ushort SHOW_UPDATE_ADEVICEID = 1326;
    public const ushort SET_LOAD_PROCESS = 1329;
}

public static class MsgConst
{
    public const ushort CSLIENT_LOADING_PROGRESS = BroadcastCodes.SET_LOAD_PROCESS;
    public const ushort TEENAGER_LOCK_RESULT = 1330;
    public const ushort TEENAGER_LOCK_SWITCHE_RESULT = 1331;
}

/// <summary>
/// Replies that CmdRequestData broadcasts for the server requests.
/// </summary>
public enum EBROADCAST : ushort
{
    DISCOVER_REFRESH = 1002,
    LOGIN_DONE = 3001,
    REQUEST_USER_INFO_DONE = 3002,
    REQUEST_GUEST_INFO_DONE = 3003,
    UPLADA_COMMON_USER_INFO_DONE = 3004,
    SEND_LOGIN_CODE = 3005,
    BIND_OR_UNBIND_LOGIN_PHONE = 3006,
    SENT_GAME_LEARN_INFO = 3007,
    VERIFY_ORDER_DONE = 3008,
    REQUEST_CHECK_CONTENT_BUY_DONE = 3009,
    BIND_INVITE_CODE = 3010,
    FORCE_UPDATE_SAVETIME_REQUEST_DONE = 3036,
    REQUEST_LEARN_RECORD_DONE = 3040,
    SUBMIT_LEARN_RECORD_DONE = 3041,
    SUBMIT_TOPIC_RECORD_DONE = 3042,
    REQUEST_TOPIC_RECORD_DONE = 3043,
    REQUEST_SAVETIME_DONE = 3044,
    SUBMIT_AUDIO_DONE = 3045,
}

public enum EEVENTTYPE : ushort
{
    GET_USERINFO = (ushort)EBROADCAST.REQUEST_USER_INFO_DONE,
    GET_GUEST_INFO = (ushort)EBROADCAST.REQUEST_GUEST_INFO_DONE,
    UPLOAD_COMMONDATA_DONE = (ushort)EBROADCAST.UPLADA_COMMON_USER_INFO_DONE,
    UPLOAD_GAMEINFO_DONE = (ushort)EBROADCAST.SENT_GAME_LEARN_INFO,
    UPLOAD_TOPICDATA_DONE = (ushort)EBROADCAST.SUBMIT_TOPIC_RECORD_DONE,
    UPLOAD_TOPIC_STEP_DATA_DONE = (ushort)EBROADCAST.SUBMIT_LEARN_RECORD_DONE,
    CHECK_SECTION_PAYED = (ushort)EBROADCAST.REQUEST_CHECK_CONTENT_BUY_DONE,
    BIND_INVITE_CODE = (ushort)EBROADCAST.BIND_INVITE_CODE,
    SEND_SMS_CODE = (ushort)EBROADCAST.SEND_LOGIN_CODE,
    BIND_MOBILE_NUMBER = (ushort)EBROADCAST.BIND_OR_UNBIND_LOGIN_PHONE,
    SHOW_OLD_USER_ALERT = 3011,
    REST_TIME_SET = 3013,
    REST_PLAY_TIMES_SET = 3014,
    ON_USERINFO_UPDATE = 3017,
    SYNC_USERDATA_FAILED = 3036,
    SHOW_FIRST_SHARE_CAN_GET = 1308,
}

public static class EGameEvent
{
    public const ushort NetworkStateChanged = (ushort)UnityFramework.ENotifyID.network_state_change;
    public const ushort PlayerGetInfoFail = (ushort)EBROADCAST.REQUEST_USER_INFO_DONE;
    public const ushort StartAdDataInited = 1321;
    public const ushort eGameEvent_Game_View = 1308;
    // Put in HttpHandle.CustomParameter and broadcast by CmdRequestData.RequestPaymentData.
    public const ushort HttpPaymentOrderBackRechargeWeChatStart = 3020;
    public const ushort HttpPaymentOrderBackRechargeMMStart = 3021;
    public const ushort HttpPaymentOrderBackRechargeE8payStart = 3022;
    public const ushort HttpPaymentOrderBackRechargeHUABEIStart = 3023;
    public const ushort HttpPaymentOrderBackRechargeHUAWEIBEIStart = 3024;
    public const ushort HttpPaymentOrderBackApplePayStart = 3025;
}

public static class BroadcastType
{
    public const ushort Cmd_Proxy_PaymentInitRep_InterFace4_AliPay = EGameEvent.HttpPaymentOrderBackRechargeWeChatStart;
    public const ushort Cmd_Proxy_PaymentInitRep_Interface2_WeChat = EGameEvent.HttpPaymentOrderBackRechargeMMStart;
    public const ushort Cmd_Proxy_PaymentInitRep_Interface3_NativeWeChat = EGameEvent.HttpPaymentOrderBackRechargeE8payStart;
    public const ushort Cmd_Proxy_PaymentInitRep_InterFace11_Huawei = EGameEvent.HttpPaymentOrderBackRechargeHUABEIStart;
    public const ushort Cmd_Proxy_PaymentInitRep_Interface13_HuanTV = EGameEvent.HttpPaymentOrderBackRechargeHUAWEIBEIStart;
    public const ushort Cmd_Proxy_PaymentInitRep_Interface5_ApplePay = EGameEvent.HttpPaymentOrderBackApplePayStart;
    public const ushort Cmd_Proxy_CheckPaymentAppleOrderPayed = (ushort)EBROADCAST.VERIFY_ORDER_DONE;
    public const ushort Listen_OnPhonePayResp_Ali_Inter = (ushort)UnityFramework.ENotifyID.system_event_device_callback;
    public const ushort PaymentProductListRefresh = 1340;
    public const ushort CustomEvent = 1308;
    public const ushort ShareResult = BroadcastEvent.SOCIALIZE_SHARE_RESULT;
    public const ushort UpdatePlayerProfile = 3016;
    public const ushort OpenUserHttpProxy = UpdatePlayerProfile;
    public const ushort ResHeadAndDress = (ushort)EventID.GameInfo_HeadDress;
    public const ushort E_DRAGMESPELL_REPLAY_SOUND = AppEvent.SpeankSayWithMe;
    public const ushort E_DRAGMESPELL_REPLAY_LATTER_STAGE_SOUND = (ushort)UICommonEvent.SPELL_START;
    public const ushort E_DRAGMESPELL_SPELLSINGLE_TARGET = (ushort)UICommonEvent.POINTER_CLICK_ABLE;
    public const ushort E_DRAGMESPELL_SETPROGRESS = AppEvent.SetProgress;
}

public enum LocalMessager : ushort
{
    MSG_ENETWORKCGANGE = (ushort)UnityFramework.ENotifyID.network_state_change,
    MSG_SAVE_TIME_DONE = (ushort)EBROADCAST.REQUEST_SAVETIME_DONE,
    MSG_SYNC_ARCHIVE = 3036,
    MSG_ARCHIVE_MERGE_SUCCESS = 3046,
}

public static class EBroadcast
{
    public const ushort E_GET_SERVER_TOPIC_DATA_DONE = (ushort)EBROADCAST.REQUEST_TOPIC_RECORD_DONE;
    public const ushort E_GET_SERVER_TOPIC_STEP_DATA_DONE = (ushort)EBROADCAST.REQUEST_LEARN_RECORD_DONE;
}

namespace Assets.Scripts.FrameWork.Net
{
    public enum Server2AppCommand : ushort
    {
        UpLoadStepDone = (ushort)EBROADCAST.SUBMIT_LEARN_RECORD_DONE,
        UploadStepRecordJsonDataDone = (ushort)EBROADCAST.SUBMIT_TOPIC_RECORD_DONE,
        UploadAnswerAudioDataDone = (ushort)EBROADCAST.SUBMIT_AUDIO_DONE,
    }
}

public static class BROADCAST_CMD
{
    public const ushort GetHasCoupon = 1342;
    public const ushort QUERY_CHANGED_INFO = 1308;
    public const ushort USER_INFO_UPDATE = (ushort)EEVENTTYPE.ON_USERINFO_UPDATE;
}

public enum NetApi : ushort
{
    // PayUIControler.MsgWxPayCodeReturn
    UPE_SuggestWxLoginBegin = 1302,
}

public static class NotifyTypes
{
    public const ushort PlayerEvent = 1308;
    public const ushort TaskUpdate = 3018;
    public const ushort TaskLevelBonusUpdate = 1341;
}

/// <summary>
/// Event names sent with NotifyTypes.PlayerEvent; the screens compare them as strings.
/// </summary>
public static class NotificationNames
{
    public const string GetStoreInfoBack = "GetStoreInfoBack";
    public const string ExchangeSuccess = "ExchangeSuccess";
    public const string GetTaskRewardUpdate = "GetTaskRewardUpdate";
    public const string GetLevelBonusSuccess = "GetLevelBonusSuccess";
}

/// <summary>
/// Sent by GameInfo when a field changes, and by ProxyWordCastle with the request result.
/// </summary>
public enum EventID : ushort
{
    WordCastle_Theme_Result = 1300,
    WordCastle_Word_Result = 1301,
    GameInfo_CoinTotal = 3015,
    GameInfo_HeadDress = 3019,
    GameInfo_StarTotal = 3050,
    GameInfo_LevelId = 3051,
    GameInfo_LevelName = 3052,
    GameInfo_LastTimeChapter = 3053,
    GameInfo_Pay = 3054,
    GameInfo_CourseId = 3055,
    GameInfo_TopicId = 3056,
    GameInfo_HouseDress = 3057,
    GameInfo_HaveHeadDress = 3058,
    GameInfo_HaveHouseDress = 3059,
    GameInfo_LastTimeSteps = 3060,
}

public static class EventName
{
    public const ushort ON_LOGIN_CALLBACK = 3012;
    public const ushort ON_UPDATE_ARCHIVE = 3036;
    public const ushort IS_BUY_RESULT = 3035;
}

public static class TaskEvent
{
    public const ushort LoginDone = 3012;
    public const ushort UpdateArchiveDone = 3036;
}

public static class CustomEvent
{
    public const ushort LoginDone = 3012;
    public const ushort UpdateArchiveResult = 3036;
    public const ushort TaskLevelInfoUpdate = NotifyTypes.TaskUpdate;
    public const ushort TaskLevelBonusInfoUpdate = NotifyTypes.TaskLevelBonusUpdate;
}
