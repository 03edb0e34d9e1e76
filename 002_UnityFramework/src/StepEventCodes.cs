// Broadcast codes between a step (StepBase and its kinds), its screen, its parts and the options.
// SayWithMeStep names its codes locally (2004, 2013-2027), UIModeLoading uses 2033-2039.
//
// Names that are one event (sender's name first) = code:
// back key, ask to leave (): AppEvent.OpenStudyCloseAlert = EStuyGameUIEvent.EExitUIComom
//   = EventId.Phonics_SayWithMe_BackPressed = 2003 (UIStepCommon opens the leave dialog)
// leave the step (): EClickStepEvent.ExitStep = AppEvent.CloseStep = EventId.Phonics_SayWithMe_ExitStep
//   = MSG.GAME_FINISH = 2001 (StepBase.QuitStep)
// next step (): EStuyGameUIEvent.ExternalExecution = AppEvent.NextStep = EventId.Phonics_SayWithMe_NextStep
//   = MSG.GAME_OVER = 2002 (StepBase.FinishStep)
// step handleable <bool>: MSG.SET_STEP_HANDLE_ABLE = UICommonEvent.ANSWER_ACTIVE
//   = EventId.Phonics_SayWithMe_SetHandelAble = BroadcastEvent.KEY_WRITE_LETTER_HANDELABLE = 2005
// question progress <int,int>: SayWithMeStep.UPDATEQUESTIONNUM = WriteWithMeStep 2004 = LocalMessage.PLAY_UpdateQuestion
//   = BroadcastType.E_DRAGMESPELL_SETPROGRESS = AppEvent.SetProgress = 2004
// replay the question sound (): EPracticeEvent.PracticeRepeatVoice = ESthItemEvent.PlayWithMeRepeatVoice
//   = AppEvent.SpeankSayWithMe = LocalMessage.PLAY_ANSWER = EEVENT_TYPE.EEVENT_PLAY_QUESTION_WORD_SOUND
//   = EEvents.Sound2PicturePart1PlaySound = BroadcastType.E_DRAGMESPELL_REPLAY_SOUND = 2006
// select an answer <string>: UICommonEvent.T_SOUND_GUIDE = LocalMessage.PLAY_SELECTANSWER
//   = EEVENT_TYPE.EEVENT_RECEIVE_ANSWER_FROM_POOL = EEvents.Sound2PicturePart1SetAnswer = 2007
// submit the answer (): UICommonEvent.SOUND_GUIDE_CLICK = ESetSubmitBtn.StudyEnd = LocalMessage.PLAY_SUBMIT
//   = EEVENT_TYPE.EEVENT_SUBMIT_ANSWER = EEvents.Sound2PicturePart1SubmitAnswer = 2008
// light an option <OptionButton,bool>: LocalMessage.HIGHLIGHT = EEVENT_TYPE.EEVENT_LIGHT_CLICK_OPTION_AUDIO
//   = EEvents.Sound2PicturePart2AnswersSetHighlight = UICommonEvent.OPTION_CANCEL = 2009
// show the sound button <bool>: EEVENT_TYPE.EEVENT_ACTIVE_PLAY_SOUND = EPlayWithMeEvent.PlayWithMeRepeatVoiceButton = 2010
// spell letter picked <string>: UICommonEvent.SPELL_START = BroadcastType.E_DRAGMESPELL_REPLAY_LATTER_STAGE_SOUND = 2028
// spell TV target <bool>: UICommonEvent.POINTER_CLICK_ABLE = BroadcastType.E_DRAGMESPELL_SPELLSINGLE_TARGET = 2029
// Say with me, SayWithMeStep local = EventId.Phonics_SayWithMe_: STARTRECORD = StartRecord 2013,
//   STOPRECORD = StopRecord 2014, PLAYRECORD = PlayRecord 2015, PLAYFINISH = PlayRecordDone 2016,
//   LOADWORDAUDIO = SetWordCard 2017, LOADWORDCARD = SetWordCardTexture 2018, OPENRECORD = SetActive 2019,
//   GRADE_RECEIVE = ReceiveScore 2020, GRADE_SEND = ClickBall 2021, PLAYSAY = GuideOperation 2023,
//   WINSHOW = MaskClick 2024, SHOWMAINEND = Finshed 2026, CANNETWORKCHANGED = SetEnergyFX 2027
// Say part, EventNames = BroadcastEvent (UISayPart): StartRecord = StartRecord, StopRecord = EndRecord,
//   PlayRecord = PlayRecord, PlayRecordFinish = PlayRecordDone, ReceiveAnswerSentenceAndClip = SetWordCard,
//   ReceiveAnswerCard = WordCardTexture, OpenGuideTip = GameEnterOver, ReceiveScore = Grade,
//   SendGrade = PauseClick, ScoreAni = ClickAfterSayScore, GameStateChange = HandleAble (2040-2051)
// step loading, EBROADCASTEVENT = UIModeLoading: STEP_LOAD_START = 2033, STEP_LOAD_END = 2035,
//   TOPIC_DOWNLOADING = 2036, TOPIC_DOWNLOADING_PROGRESS = 2037, HOT_RESOURCES_DOWNLOAD_FINISH = 2038,
//   UIModeLoading 2039 = MODE_LOAD_DONE <bool>

public static class MSG
{
    public const ushort GAME_FINISH = 2001;
    public const ushort GAME_OVER = 2002;
    public const ushort SET_STEP_HANDLE_ABLE = 2005;
}

public static class AppEvent
{
    public const ushort CloseStep = MSG.GAME_FINISH;
    public const ushort NextStep = MSG.GAME_OVER;
    public const ushort OpenStudyCloseAlert = 2003;
    public const ushort SetProgress = 2004;
    public const ushort SpeankSayWithMe = 2006;
    public const ushort StepCommonActive = 2030;
}

public enum EStuyGameUIEvent : ushort
{
    EExitUIComom = AppEvent.OpenStudyCloseAlert,
    ExternalExecution = MSG.GAME_OVER,
}

public enum EClickStepEvent : ushort
{
    ExitStep = MSG.GAME_FINISH,
}

public enum ESthItemEvent : ushort
{
    PlayWithMeRepeatVoice = AppEvent.SpeankSayWithMe,
}

public enum EPracticeEvent : ushort
{
    PracticeRepeatVoice = AppEvent.SpeankSayWithMe,
}

public enum EPlayWithMeEvent : ushort
{
    PlayWithMeRepeatVoiceButton = UnityFramework.EEVENT_TYPE.EEVENT_ACTIVE_PLAY_SOUND,
}

public enum ESetSubmitBtn : ushort
{
    StudyStart = 2031,
    StudyEnd = (ushort)UICommonEvent.SOUND_GUIDE_CLICK,
}

public enum UICommonEvent : ushort
{
    ANSWER_ACTIVE = MSG.SET_STEP_HANDLE_ABLE,
    T_SOUND_GUIDE = 2007,
    SOUND_GUIDE_CLICK = 2008,
    OPTION_CANCEL = 2009,
    DRAG_BUTTON_STATE = 2011,
    SOUND_GUIDE_ABLE = 2012,
    SPELL_START = 2028,
    POINTER_CLICK_ABLE = 2029,
}

public enum LocalMessage : ushort
{
    PLAY_ANSWER = AppEvent.SpeankSayWithMe,
    PLAY_SELECTANSWER = (ushort)UICommonEvent.T_SOUND_GUIDE,
    PLAY_SUBMIT = (ushort)UICommonEvent.SOUND_GUIDE_CLICK,
    HIGHLIGHT = (ushort)UICommonEvent.OPTION_CANCEL,
    PLAY_UpdateQuestion = AppEvent.SetProgress,
}

public enum EEvents : ushort
{
    Sound2PicturePart1PlaySound = AppEvent.SpeankSayWithMe,
    Sound2PicturePart1SetAnswer = (ushort)UICommonEvent.T_SOUND_GUIDE,
    Sound2PicturePart1SubmitAnswer = (ushort)UICommonEvent.SOUND_GUIDE_CLICK,
    Sound2PicturePart2AnswersSetHighlight = (ushort)UICommonEvent.OPTION_CANCEL,
}

public static class EBROADCASTEVENT
{
    public const ushort STEP_LOAD_START = 2033;
    public const ushort STEP_LOAD_END = 2035;
    public const ushort TOPIC_DOWNLOADING = 2036;
    public const ushort TOPIC_DOWNLOADING_PROGRESS = 2037;
    public const ushort HOT_RESOURCES_DOWNLOAD_FINISH = 2038;
    public const ushort MODE_LOAD_DONE = 2039;
}

/// <summary>
/// Codes between SayWithMeStep (its local constants) and UISayWithMe, and the last chosen step.
/// </summary>
public static class EventId
{
    public const ushort Phonics_SayWithMe_BackPressed = AppEvent.OpenStudyCloseAlert;
    public const ushort Phonics_SayWithMe_ExitStep = MSG.GAME_FINISH;
    public const ushort Phonics_SayWithMe_NextStep = MSG.GAME_OVER;
    public const ushort Phonics_SayWithMe_SetHandelAble = MSG.SET_STEP_HANDLE_ABLE;
    public const ushort Phonics_SayWithMe_StartRecord = 2013;
    public const ushort Phonics_SayWithMe_StopRecord = 2014;
    public const ushort Phonics_SayWithMe_PlayRecord = 2015;
    public const ushort Phonics_SayWithMe_PlayRecordDone = 2016;
    public const ushort Phonics_SayWithMe_SetWordCard = 2017;
    public const ushort Phonics_SayWithMe_SetWordCardTexture = 2018;
    public const ushort Phonics_SayWithMe_SetActive = 2019;
    public const ushort Phonics_SayWithMe_ReceiveScore = 2020;
    public const ushort Phonics_SayWithMe_ClickBall = 2021;
    public const ushort Phonics_SayWithMe_GuideOperation = 2023;
    public const ushort Phonics_SayWithMe_MaskClick = 2024;
    public const ushort Phonics_SayWithMe_Finshed = 2026;
    public const ushort Phonics_SayWithMe_SetEnergyFX = 2027;
    public const ushort SET_LESSON = (ushort)EventID.GameInfo_LastTimeSteps;
}

/// <summary>
/// Codes between SayPart and UISayPart (BroadcastEvent names the screen's side).
/// </summary>
public static class EventNames
{
    public const ushort StartRecord = 2040;
    public const ushort StopRecord = 2041;
    public const ushort PlayRecord = 2042;
    public const ushort PlayRecordFinish = 2043;
    public const ushort ReceiveAnswerSentenceAndClip = 2044;
    public const ushort ReceiveAnswerCard = 2045;
    public const ushort OpenGuideTip = 2046;
    public const ushort ReceiveScore = 2047;
    public const ushort SendGrade = 2048;
    public const ushort ScoreAni = 2049;
    public const ushort PlayNoOperationAudio = 2050;
    public const ushort GameStateChange = 2051;
}

public enum MsgType : ushort
{
    APK_LUA_RCV = (ushort)UnityFramework.ENotifyID.system_event_device_callback,
}
