/*
 * Drives a speak-along exercise: a broadcast delivers a word card with its text and model audio, a
 * guide prompt and the model audio play, and then recording starts on its own, with up to two
 * recordings allowed per card. Each recording runs for a fixed time with a filling progress bar
 * and a countdown, can be stopped early after its first half second, and is then replayed through
 * a PlayRecord broadcast. When PlayRecordDone arrives, a coroutine waits for the Grade broadcast,
 * maps the score to one of three grades and plays a matching animation and voice clip. A first
 * attempt graded Good offers a retry; otherwise input is disabled and PauseClick is broadcast. A
 * set of bool flags shared by all the handlers decides which buttons act at any moment.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// 说的部分（背单词部分）
/// </summary>
public class UISayPart : MonoBehaviour {

    #region Data
    [SerializeField]
    private Text WordCardTxt = null;
    [SerializeField]
    private RawImage WordCardImage = null;
    [SerializeField]
    private Button PlayWordCardBtn = null;
    [SerializeField]
    private GameObject PlayWordCardMask = null;
    [SerializeField]
    private Button RecordBtn = null;
    [SerializeField]
    private Button RecordStopBtn = null;
    [SerializeField]
    private Button PlayRecordBtn = null;
    [SerializeField]
    private GameObject WordCardPanel = null;
    [SerializeField]
    private GameObject RecordCoutTxtObj = null;
    [SerializeField]
    private Text CountdownTxt = null;
    [SerializeField]
    private Image RecordProgress = null;
    [SerializeField]
    private AnimClip ScoreAni = null;
    [SerializeField]
    private AnimClip Voice = null;
    [SerializeField]
    private AudioClip AgainAudioClip = null;
    [SerializeField]
    private SayWithMeScoreAudioClip[] ScoreMeAudioClips = null;

    private RectTransform RecordBtnRect;
    private RectTransform RecordStopBtnRect;
    private RectTransform ScoreAniRect;
    private RectTransform PlayRecordBtnRect;
    private RectTransform VoiceRect;

    /// <summary>
    /// When true, Record always takes the fixed-score path, even with a microphone and network.
    /// </summary>
    private readonly bool Test = false; //测试打开录音时触发

    private int curSubject = 0;         //当前题目
    /// <summary>
    /// RecordAble and PlayWordCardAble test the same flags: input enabled, and no recording,
    /// automatic playback, guide audio or grading in progress.
    /// </summary>
    public  bool  RecordAble {
        get {
            return handelAble && !isRecording && !isRecordAutoPlaying && !isGuideAudioPlaying && !isGradeing;
        }
    }
    public bool PlayWordCardAble {
        get {
            return handelAble && !isRecording && !isRecordAutoPlaying && !isGuideAudioPlaying && !isGradeing;
        }
    }
    public bool RecordStopAble {
        get {
            return isRecordStopAble;
        }
    }
    public bool PlayScoreAniAble {
        get {
            return isPlayScoreAniAble;
        }
    }

    private string wordCardStr = string.Empty;
    /// <summary>
    /// Each card allows this many recordings; SetWordCard resets RecordCount to 0.
    /// </summary>
    private int RecordMaxCount = 2; //重试录音次数
    private int RecordCount    = 0; //录音次数(本题正确后重置)
    /// <summary>
    /// Recording length in seconds, set per card to SentenceTime or WordCardTime.
    /// </summary>
    private int recordTime     = 10;

    /// <summary>
    /// Model pronunciation for the current card, set by SetWordCard and played by OpenGuideTip and
    /// PlayWordCard.
    /// </summary>
    private AudioClip answerAudioClip;

    private GradeType GradeType = GradeType.Good;//本轮评分等级
    private bool handelAble = false; //handelAble
    private bool isRecording                = false; //录制中
    private bool isRecordPlaying            = false; //播放中
    private bool isRecordAutoPlaying        = false; //播放中
    private bool isGuideAudioPlaying        = false; //播放引导音中
    private bool isGradeing                 = false; //评分动画播放中
    private bool isRecordStopAble           = false; //结束录制可操作状态
    private bool isReceiveGrade             = false; //接受到评分
    private bool isPlayScoreAniAble         = false; //可播放评分动画
    private int GreatGrade   = 20;    //良好分数
    private int PerfectGrade = 60;    //优秀分数

    private int SentenceTime = 10;
    private int WordCardTime = 8;

    Coroutine CRecordCountdown;
    private bool isClickPlayRecord = false;//玩家是否点击 播放
    #endregion

    #region Function
    /// <summary>
    /// Flags are reset before any button or broadcast listener is attached.
    /// </summary>
    private void Start() {
        Init();
        RecordBtnRect = RecordBtn.GetComponent<RectTransform>();
        RecordStopBtnRect = RecordStopBtn.GetComponent<RectTransform>();
        ScoreAniRect = ScoreAni.GetComponent<RectTransform>();
        PlayRecordBtnRect = PlayRecordBtn.GetComponent<RectTransform>();
        VoiceRect = Voice.GetComponent<RectTransform>();

        PlayWordCardBtn.onClick.AddListener(PlayWordCard);
        RecordBtn.onClick.AddListener(OnClickRecord);
        RecordStopBtn.onClick.AddListener(RecordStop);
        PlayRecordBtn.onClick.AddListener(OnClickPlayRecord);

        BroadcastManager.AddListener<bool>((ushort)BroadcastEvent.HandleAble, SetHandelAble);
        BroadcastManager.AddListener((ushort)BroadcastEvent.GameEnterOver, OpenGuideTip);
        BroadcastManager.AddListener<int>((ushort)BroadcastEvent.Grade, ReceiveGrade);
        BroadcastManager.AddListener<Texture2D>((ushort)BroadcastEvent.WordCardTexture, SetWordCardTexture);
        BroadcastManager.AddListener<string, AudioClip>((ushort)BroadcastEvent.SetWordCard, SetWordCard);
        BroadcastManager.AddListener((ushort)BroadcastEvent.PlayRecordDone, PlayRecordDone);
        BroadcastManager.AddListener((ushort)BroadcastEvent.Finshed, Finshed);
    }
    /// <summary>
    /// Each listener added in Start is removed here, so no button or broadcast calls into a
    /// destroyed panel.
    /// </summary>
    private void OnDestroy() {
        this.StopAllCoroutines();
        PlayWordCardBtn.onClick.RemoveListener(PlayWordCard);
        RecordBtn.onClick.RemoveListener(OnClickRecord);
        RecordStopBtn.onClick.RemoveListener(RecordStop);
        PlayRecordBtn.onClick.RemoveListener(OnClickPlayRecord);

        BroadcastManager.RemoveListener<bool>((ushort)BroadcastEvent.HandleAble, SetHandelAble);
        BroadcastManager.RemoveListener((ushort)BroadcastEvent.GameEnterOver, OpenGuideTip);
        BroadcastManager.RemoveListener<int>((ushort)BroadcastEvent.Grade, ReceiveGrade);
        BroadcastManager.RemoveListener<Texture2D>((ushort)BroadcastEvent.WordCardTexture, SetWordCardTexture);
        BroadcastManager.RemoveListener<string, AudioClip>((ushort)BroadcastEvent.SetWordCard, SetWordCard);
        BroadcastManager.RemoveListener((ushort)BroadcastEvent.PlayRecordDone, PlayRecordDone);
        BroadcastManager.RemoveListener((ushort)BroadcastEvent.Finshed, Finshed);
    }
    /// <summary>
    /// 初始化
    /// </summary>
    private void Init() {
        GradeType = GradeType.Good;
        wordCardStr = string.Empty;
        curSubject = 0;
        RecordCount = 0;
        handelAble = false;
        isRecording = false;
        isRecordPlaying = false;
        isRecordAutoPlaying = false;
        isGuideAudioPlaying = false;
        isGradeing = false;
        isReceiveGrade = false;

        isClickPlayRecord = false;
    }
    /// <summary>
    /// 设置HandelAble
    /// </summary>
    /// <param name="value"></param>
    private void SetHandelAble(bool value) {
        handelAble = value;
    }

    /// <summary>
    /// Runs on the GameEnterOver broadcast; the guide-audio flag blocks recording and card playback
    /// until the chain ends and Record starts by itself.
    /// </summary>
    private void OpenGuideTip() {
        isGuideAudioPlaying = true;
        // Only the first card gets the spoken prompt before the model audio, and later cards play
        // the model audio alone.
        if(curSubject == 0) {//互动引导语，基础词卡
            AudioManager.Instance.PlaySound("audio/steptip", "can_you_say", false, (AudioClip clip2)=> {
                // this != null uses Unity's destroyed-object check, so the callbacks stop if the
                // panel was destroyed while audio played.
                if(this != null) {//播放后读单词卡  
                    AudioManager.Instance.PlaySound(answerAudioClip, false, 1, (AudioClip clip)=> {
                        if(this != null) {
                            // After a 0.8 s pause the clip's sample data is unloaded, input is
                            // enabled and recording begins.
                            Util.Delay(this,0.8f,()=>{
                                if(this !=null) {
                                    clip.UnloadAudioData();
                                    this.handelAble = true;
                                    this.isGuideAudioPlaying = false;
                                    Record();
                                }
                            });
                        }
                    });
                }
            });
        }
        else {
            AudioManager.Instance.PlaySound(answerAudioClip, false, 1, (AudioClip clip) => {
                Util.Delay(this, 0.8f, () => {
                    clip.UnloadAudioData();
                    if(this != null) {
                        this.handelAble = true;
                        this.isGuideAudioPlaying = false;
                        Record();//播放后打开录音
                    }
                });
            });
        }
        // Incremented as soon as playback is scheduled, not when it ends.
        curSubject++;
    }

    /// <summary>
    /// 播放单词卡
    /// </summary>
    private void PlayWordCard() {
        XMDebug.Log("开始播放。");
        if(PlayWordCardAble) {
            // Replays the model audio and unloads the clip's data once it finishes.
            AudioManager.Instance.PlaySound(answerAudioClip,false,1, (AudioClip clip) => {
				clip.UnloadAudioData();
			});
            StartCoroutine(IPlayWordCardFX());
            UmengHandle.Instance.Event(UmengEvent.game_speaking_teachervoice, null);
        }

    }

    private IEnumerator IPlayWordCardFX()
    {
        // The mask is hidden for the clip's length, then shown again.
        PlayWordCardMask.SetActive(false);
        yield return new WaitForSeconds(answerAudioClip.length);
        PlayWordCardMask.SetActive(true);
    }


    private void OnClickRecord() {
        Record();
        UmengHandle.Instance.Event(UmengEvent.game_speaking_soundrecord, null);
    }
    /// <summary>
    /// 录音
    /// </summary>
    private void Record() {
        // The attempt limit is checked before RecordAble, and RecordCount only grows when a
        // recording actually starts.
        if(RecordCount >= RecordMaxCount) {
            Debug.LogWarning("Recording times exceeded!");
            return;
        }
        if(RecordAble) {
            
            RecordCount++;

            RecordCoutTxtObj.SetActive(false);
            PlayWordCardMask.SetActive(true);
            // Cuts off the retry prompt if it is still playing.
            AudioManager.Instance.StopSound(AgainAudioClip);
            // Without a microphone, without network, or with Test on, nothing is recorded: a fixed
            // score is broadcast on Grade and the score animation plays at once, skipping playback
            // and the wait in IPlayScoreAni.
            if(Microphone.devices.Length == 0 || CmdNetStageWarring.CheckNetStage() == false || Test) {
                if(CmdNetStageWarring.CheckNetStage() == false) {
                    XMDebug.Log("无网19分");
                    BroadcastManager.Broadcast((ushort)BroadcastEvent.Grade, SayPart.NoNetworkSayScoreConst);
                }
                else {
                    Debug.Log("没有录音设备或者没有录音权限!");
                    BroadcastManager.Broadcast((ushort)BroadcastEvent.Grade, SayPart.SayScoreConst);
                }
                PlayScoreAni();
                return;
            }
            Voice.gameObject.SetActive(true);
            RecordBtn.gameObject.SetActive(false);
            PlayRecordBtn.gameObject.SetActive(false);
            RecordStopBtn.gameObject.SetActive(true);

            isClickPlayRecord = false;
            isRecording = true;
            // Stop stays disabled until ICountdown's first half second has passed, so an instant
            // tap cannot end the recording.
            isRecordStopAble = false;
            float val = 0f;
            float max = recordTime;
            RecordProgress.fillAmount = 0f;
            // Fills the progress bar from 0 to 1 linearly over recordTime seconds; on completion
            // it calls RecordStop, which ends the recording when the user did not.
            DOTween.To(()=>val, (float x) => val = x, 1f, max).SetId("Record").SetEase(Ease.Linear).OnUpdate(delegate () {
                RecordProgress.fillAmount = val;
            }).OnComplete(RecordStop);
            // Any earlier countdown is stopped so that two coroutines never write CountdownTxt.
            if(CRecordCountdown !=null) {
                StopCoroutine(CRecordCountdown);
            }            
            CRecordCountdown = StartCoroutine(ICountdown(recordTime));
            // StartRecord and PlayAudioStates false tell other listeners that recording has begun;
            // RecordStop sends the reverse pair.
            BroadcastManager.Broadcast((ushort)BroadcastEvent.StartRecord);
            BroadcastManager.Broadcast((ushort)BroadcastEvent.PlayAudioStates, false);
        }
    }

    /// <summary>
    /// 结束录制
    /// </summary>
    private void RecordStop() {
        // Ignored during a recording's first half second; isPlayScoreAniAble makes the next
        // PlayRecordDone start grading.
        if(RecordStopAble) {
            isRecording = false;
            isPlayScoreAniAble = true;
            // Killing the tween by id stops the progress bar on an early stop, so its OnComplete
            // does not call RecordStop again.
            DOTween.Kill("Record");
            RecordStopBtn.gameObject.SetActive(false);
            RecordBtn.gameObject.SetActive(true);
            BroadcastManager.Broadcast((ushort)BroadcastEvent.EndRecord);
            BroadcastManager.Broadcast((ushort)BroadcastEvent.PlayAudioStates, true);
            PlayRecord();
        }
    }
    /// <summary>
    /// 自动回播录音
    /// </summary>
    private void PlayRecord() {
        // Automatic playback after a recording, skipped while a grade is on screen.
        if(isGradeing) {
            return;
        }
        isRecordAutoPlaying = true;
        Voice.gameObject.SetActive(true);        
        PlayRecordBtn.gameObject.SetActive(false);
        BroadcastManager.Broadcast((ushort)BroadcastEvent.PlayRecord);
    }
    /// <summary>
    /// 点击播放录音
    /// </summary>
    private void OnClickPlayRecord() {
        // While grading, a replay is allowed only on a first attempt graded Good.
        if(isGradeing) {
            if(RecordCount > 1 || GradeType != GradeType.Good) { //玩家回放只能播放一次
                return;
            }
        }
        // Marks the playback as requested by the user, so PlayRecordDone shows the replay button
        // again.
        isClickPlayRecord = true;
        isRecordPlaying = true;
        Voice.gameObject.SetActive(true);
        PlayRecordBtn.gameObject.SetActive(false);
        BroadcastManager.Broadcast((ushort)BroadcastEvent.PlayRecord);
    }
    /// <summary>
    /// 播放自己录音完毕
    /// </summary>
    private void PlayRecordDone() {
        // Done events that arrive during a new recording are ignored.
        if(isRecording) {
            return;
        }
        XMDebug.Log("PlayRecordDone");
        isRecordPlaying = false;
        isRecordAutoPlaying = false;
        Voice.gameObject.SetActive(false);
        // After automatic playback the replay button stays hidden, and after a user replay it
        // comes back.
        if(!isClickPlayRecord)
        {
            PlayRecordBtn.gameObject.SetActive(false);

        }
        else
        {
            PlayRecordBtn.gameObject.SetActive(true);
        }
        // PlayScoreAniAble is true from RecordStop until ScorePlayDone, so the playback that
        // follows a recording leads to grading.
        if(PlayScoreAniAble) {
            StartCoroutine(IPlayScoreAni());
        }     
    }
    private IEnumerator IPlayScoreAni() {
        // isGradeing blocks recording and card playback while the loop polls each frame for
        // ReceiveGrade's flag. The flag is then cleared so the next attempt waits for a fresh
        // score.
        isGradeing = true;
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        while(!isReceiveGrade) {
            yield return wait;
        }
        isReceiveGrade = false;
        PlayScoreAni();
    }

    private void SetWordCard(string str, AudioClip audio) {
        Voice.gameObject.SetActive(false);
        PlayRecordBtn.gameObject.SetActive(false);
        RecordCoutTxtObj.SetActive(false);
        // A new card restarts the two-attempt budget.
        RecordCount = 0;
        wordCardStr = str;
        WordCardTxt.gameObject.SetActive(true);
        RecordBtn.gameObject.SetActive(true);

        WordCardTxt.text = wordCardStr;
        answerAudioClip = audio;
        // Sentence cards get SentenceTime (10 s), and every other card gets WordCardTime (8 s).
        recordTime = wordCardStr.GetWordCardType() == WordCardType.Sentence ? SentenceTime : WordCardTime;
        SetUILayout();
    }
    private void SetWordCardTexture(Texture2D texture) {
        // A null texture leaves the card image unchanged.
        if(texture) {
            WordCardImage.gameObject.SetActive(true);
            WordCardImage.texture = texture;
        }
    }

    /// <summary>
    /// 收到评分
    /// </summary>
    /// <param name="grade"></param>
    private void ReceiveGrade(int grade) {
        // Only stores the grade; IPlayScoreAni picks up the flag on its next frame.
        GradeType = Grading(grade);
        isReceiveGrade = true;
    }
    /// <summary>
    /// 播放评分动画
    /// </summary>
    private void PlayScoreAni() {
        // Guards delayed callers that may run after the panel is destroyed.
        if(this == null) { return; }
        BroadcastManager.Broadcast((ushort)BroadcastEvent.ClickAfterSayScore, GradeType);       
        // Random.Range on ints excludes the maximum, so rand is 0 or 1 and each ScoreAudioClip
        // array needs two entries; ScoreMeAudioClips entries 0, 1 and 2 serve Good, Great and
        // Perfect.
        int rand = Random.Range(0, 2);

        switch(GradeType) {
            case GradeType.Good:
                ScoreAni.Play("Low", ScorePlayDone);
                if (ScoreMeAudioClips[0].ScoreAudioClip[rand])
                {
                    AudioManager.Instance.PlaySound(ScoreMeAudioClips[0].ScoreAudioClip[rand], false, 1);
                }
                break;
            case GradeType.Great:
                ScoreAni.Play("Middle", ScorePlayDone);
                if (ScoreMeAudioClips[1].ScoreAudioClip[rand])
                {
                    AudioManager.Instance.PlaySound(ScoreMeAudioClips[1].ScoreAudioClip[rand], false, 1);
                }
                break;
            case GradeType.Perfect:
                ScoreAni.Play("High", ScorePlayDone);
                if (ScoreMeAudioClips[2].ScoreAudioClip[rand])
                {
                    AudioManager.Instance.PlaySound(ScoreMeAudioClips[2].ScoreAudioClip[rand], false, 1);
                }
                break;
        }
    }

    /// <summary>
    /// Runs when the score animation ends: it resets the animation and the grading flags, then
    /// chooses between a retry and moving on.
    /// </summary>
    private void ScorePlayDone() {
        ScoreAni.Play("Initial");
        isPlayScoreAniAble = false;
        isGradeing = false;
        // On the first attempt, Good shows the retry counter and, once the prompt audio ends, the
        // replay button; Great or Perfect end the card.
        if(RecordCount == 1) {
            if(GradeType == GradeType.Good) {                
                RecordCoutTxtObj.SetActive(true);
                AudioManager.Instance.PlaySound(AgainAudioClip, false, 1,(AudioClip clip)=> {
                    PlayRecordBtn.gameObject.SetActive(true);
                });
            }
            else {//回答正确
                handelAble = false;
                BroadcastManager.Broadcast((ushort)BroadcastEvent.PauseClick, GradeType);
            }
        }
        else if(RecordCount >= 2) {
            // On a second attempt the card ends whatever the grade.
            handelAble = false;
            Finshed();
            BroadcastManager.Broadcast((ushort)BroadcastEvent.PauseClick, GradeType);
        }
    }

    /// <summary>
    /// Example: 19 is Good, 20 and 60 are Great, and 61 is Perfect.
    /// </summary>
    private GradeType Grading(int grade) {
        GradeType gradeType = GradeType.Good;
        
        if(grade < GreatGrade) {
            gradeType = GradeType.Good;
        }
        else if(grade >= GreatGrade && grade <= PerfectGrade) {
            gradeType = GradeType.Great;
        }
        else{
            gradeType = GradeType.Perfect;
        }
        return gradeType;
    }

    private void Finshed() {
    }

    /// <summary>
    /// 录音倒计时
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    private IEnumerator ICountdown(int time) {
        // Each loop shows the remaining seconds, enables stopping after half a second, then waits
        // another half second; with time 8 it shows 8s down to 1s over 8 seconds.
        WaitForSeconds half = new WaitForSeconds(0.5f);
        while(time > 0) {
            CountdownTxt.text = time + "s";
            yield return half;
            isRecordStopAble = true;
            yield return half;
            time--;
        }
    }
    /// <summary>
    /// 设置UI布局
    /// </summary>
    private void SetUILayout() {

        // Canvas layout is refreshed before the fixed positions are applied.
        Canvas.ForceUpdateCanvases();
        // Word cards show the image panel and shift the text and buttons right of centre; sentence
        // cards hide the panel and centre everything. Any other type keeps the current layout.
        if (wordCardStr.GetWordCardType() == WordCardType.Word) {
            WordCardPanel.SetActive(true);
            WordCardTxt.rectTransform.anchoredPosition = new Vector2(207f, 90f);
            WordCardTxt.rectTransform.sizeDelta = new Vector2(376f, 76f);
            RecordBtnRect.anchoredPosition = new Vector2(207f, -122f);
            RecordStopBtnRect.anchoredPosition = new Vector2(207f, -122f);
            ScoreAniRect.anchoredPosition = new Vector2(207f, -16f);
            PlayRecordBtnRect.anchoredPosition = new Vector2(-191f, -180f);
            VoiceRect.anchoredPosition = new Vector2(-191f, -180f);
            WordCardTxt.alignment = TextAnchor.MiddleCenter;
        }
        if (wordCardStr.GetWordCardType() == WordCardType.Sentence) {
            WordCardPanel.SetActive(false);
            WordCardTxt.rectTransform.anchoredPosition = new Vector2(0f, 90f);
            WordCardTxt.rectTransform.sizeDelta = new Vector2(610f, 59f);
            RecordBtnRect.anchoredPosition = new Vector2(0, -122f);
            RecordStopBtnRect.anchoredPosition = new Vector2(0, -122f);
            ScoreAniRect.anchoredPosition = new Vector2(0, 0f);
            PlayRecordBtnRect.anchoredPosition = new Vector2(-243, -122f);
            VoiceRect.anchoredPosition = new Vector2(-243, -122f);
            // With the height set to 59 just above, this takes the MiddleCenter branch.
            if (WordCardTxt.rectTransform.sizeDelta.y <= 60f) {
                WordCardTxt.alignment = TextAnchor.MiddleCenter;
            }
            else {
                WordCardTxt.alignment = TextAnchor.MiddleLeft;
            }
        }
    }

    /// <summary>
    /// True on a second attempt or a non-Good grade unless the user asked for a replay, matching
    /// the replay gate in OnClickPlayRecord.
    /// </summary>
    private bool CheckHideState() {
        return (RecordCount > 1 || GradeType != GradeType.Good) && !isClickPlayRecord;
    }

    #endregion
}
