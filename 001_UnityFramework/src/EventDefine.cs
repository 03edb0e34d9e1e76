namespace UnityFramework
{
    /// <summary>
    /// Codes of the device bridge (DeviceEventHandle, DeviceManager). 2 is the application pause
    /// that PayUIControler names locally; 9 is the native platform callback, which the payment,
    /// login and recording code listen to under their own names (see BroadcastCodes.cs).
    /// </summary>
    public enum ENotifyID : ushort
    {
        network_state_change = 1,
        system_keycode_back = 3,
        system_event_webview_closed = 4,
        system_event_avater_callback = 5,
        system_event_saved_pic = 6,
        system_event_get_device_uuid = 7,
        system_event_receive_share_result = 8,
        system_event_device_callback = 9,
        system_event_receive_logoinfo_finish = 10,
    }

    public static class EventDefine
    {
        public const ushort NETWORK_TYPE_CHANGE = (ushort)ENotifyID.network_state_change;
        public const ushort UpdateCoinTotalInfo = (ushort)EventID.GameInfo_CoinTotal;
        public const ushort UpdatePlayTime = (ushort)EEVENTTYPE.REST_TIME_SET;
        public const ushort UpdatePlayTimeTimes = (ushort)EEVENTTYPE.REST_PLAY_TIMES_SET;
        // UIRest.OpenTouchBroadcast, sent when the rest screen closes.
        public const ushort UpdateRestUIClosed = 1005;
    }

    /// <summary>
    /// Codes between a part (PartBase, Picture2SoundPart) and the step screen and options.
    /// </summary>
    public static class EEVENT_TYPE
    {
        public const ushort EEVENT_ACTIVE_PLAY_SOUND = 2010;
        public const ushort EEVENT_PLAY_QUESTION_WORD_SOUND = AppEvent.SpeankSayWithMe;
        public const ushort EEVENT_RECEIVE_ANSWER_FROM_POOL = (ushort)UICommonEvent.T_SOUND_GUIDE;
        public const ushort EEVENT_SUBMIT_ANSWER = (ushort)UICommonEvent.SOUND_GUIDE_CLICK;
        public const ushort EEVENT_LIGHT_CLICK_OPTION_AUDIO = (ushort)UICommonEvent.OPTION_CANCEL;
    }
}
