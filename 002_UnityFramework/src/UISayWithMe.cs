/*
 * Drives one speaking exercise panel. It plays the model audio for a word card or sentence, starts
 * a timed take, plays the take back and waits for a score. It then animates a grade, a trail
 * effect and a filling energy ball that the learner taps to finish. Recording, playback and
 * scoring are reached only through BroadcastManager events: it sends StartRecord, StopRecord and
 * PlayRecord, and it receives ReceiveScore and PlayRecordDone. Boolean flags shared by the click
 * handlers, coroutines and tween callbacks decide which action is allowed at each moment. Each
 * word card allows at most five takes, and after the fifth the filled ball is clicked
 * automatically.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// Members ending in 1 belong to the word-card layout (Type1) and those ending in 2 to the sentence
/// layout (Type2). GetWordCardType picks which animator or trail is used, while most labels and
/// buttons are updated in both layouts.
/// </summary>
public class UISayWithMe : UIBase
{
    //框线
    [SerializeField]
    private GameObject Frame;
    //红球
    [SerializeField]
    private GameObject EnergyBall;
    //指引
    [SerializeField]
    private GameObject Guide;
    //按钮
    [SerializeField]
    private Button FillBallBtn;
    //滚动条
    [SerializeField]
    private RawImage BallHandle;
    //类型
    [SerializeField]
    private GameObject Type1;
    [SerializeField]
    private GameObject Type2;
    //单词卡按钮
    [SerializeField]
    private Button PlayWordCardBtn;
    [SerializeField]
    private GameObject PlayWordCardMask;
    //录音显示次数
    [SerializeField]
    private Text RecordCoutTxt1;
    [SerializeField]
    private Text RecordCoutTxt2;
    //单词卡文本
    [SerializeField]
    private Text WordCardTxt1;
    [SerializeField]
    private Text WordCardTxt2;
    //录音按钮
    [SerializeField]
    private Button RecordBtn1;
    [SerializeField]
    private Button RecordBtn2;
    //停止录音按钮
    [SerializeField]
    private Button RecordStopBtn1;
    [SerializeField]
    private Button RecordStopBtn2;
    //录音进度条
    [SerializeField]
    private Image RecordProgress1;
    [SerializeField]
    private Image RecordProgress2;
    //重播录音按钮
    [SerializeField]
    private Button PlayRecordBtn1;
    [SerializeField]
    private Button PlayRecordBtn2;
    //录音中
    [SerializeField]
    private GameObject Voice1;
    [SerializeField]
    private GameObject Voice2;
    //score
    [SerializeField]
    private Animator ScoreAni1;
    [SerializeField]
    private Animator ScoreAni2;
    //尾巴特效
    [SerializeField]
    private RectTransform EnergyFX1;
    [SerializeField]
    private RectTransform EnergyFX2;
    /// <summary>
    /// Anchored start positions of the two trails, captured in OnCreate so PlayFx can put each
    /// trail back after it flies to the ball.
    /// </summary>
    private Vector3 EnergyFX1pos;
    private Vector3 EnergyFX2pos;

    [SerializeField]
    private RawImage WordCardImage;
    //倒计时
    [SerializeField]
    private Text CountdownTxt1;
    [SerializeField]
    private Text CountdownTxt2;

    [SerializeField]
    UIStepCommon uiStepCommon;

    [SerializeField]
    SayWithMeScoreAudioClip[] ScoreMeAudioClips;

    /// <summary>
    /// Takes used for the current word card. SetRecordCout raises it and clamps it at
    /// RecordMaxCount, and Restore zeroes it.
    /// </summary>
    private int RecordCount;
    private int RecordMaxCount = 5;
    //录音时间
    private int recordTime = 10;
    /// <summary>
    /// Set once the ball has been clicked, so a second tap or the auto-finish call does nothing
    /// until SetAcive(true) clears it.
    /// </summary>
    private bool isOnClickBall = false;
    private AudioClip answerAudioClip;
    private bool isRecording = false;
    private bool isRecordPlaying = false;
    public bool IsRecordPlaying { get { return isRecordPlaying; } }

    private bool isFxPlaying = false;
    private bool isFxPlayAble = true;
    private bool isTrailing = false;
    /// <summary>
    /// 是否接受操作
    /// </summary>
    private bool handelAble = false;
    /// <summary>
    /// Becomes true half a second into a countdown, so RecordStop ignores taps before then.
    /// </summary>
    private bool isRecordStopable = false;
    /// <summary>
    /// Counts activations. Only the first one (value 0) plays the can_you_say prompt before the
    /// model audio.
    /// </summary>
    private int curSubject = 0;
    /// <summary>
    /// Set when the fifth take is counted. The ball tween's completion then calls OnClickBall
    /// without waiting for a tap, and Update stops handling the idle guide.
    /// </summary>
    private bool isAutoFinsh = false;
    private bool isGradeing;
    private string wordCardStr = string.Empty;
    private Coroutine CCountdown;
    private Coroutine COGuideNoOperation;
    private bool isShowGuide;

    /// <summary>
    /// Bounds used by Grading: below 20 is Good, 20 through 60 is Great, above 60 is Perfect.
    /// </summary>
    private const int GreatGrade = 20;
    private const int PerfectGrade = 60;
    /// <summary>
    /// Take lengths in seconds: sentences get 10 and word cards get 8.
    /// </summary>
    private const int SentenceTime = 10;
    private const int WordCardTime = 8;
    private GradeType GradeType;
    private bool isFinshed = false;
    /// <summary>
    /// When true, Record takes the no-microphone path even when a microphone and a network are
    /// available.
    /// </summary>
    private bool Test = false;
    /// <summary>
    /// True from activation until the model audio ends, which keeps Record from starting a take
    /// over the prompt.
    /// </summary>
    private bool isPlayAnswerAudioClip = false;
    /// <summary>
    /// Raised by ReceiveGrade and consumed by IPlayScoreAni, which waits for it before showing the
    /// grade.
    /// </summary>
    private bool isReceiveGrade = false;
    private Coroutine CStopPlayWordCard;
    /// <summary>
    /// True from the start of a take until PlayBall, so RecordClick cannot begin another take
    /// before the current result reaches the ball.
    /// </summary>
    private bool isAutoPlayRecord = false;

    /// <summary>
    /// Registers the broadcast and step-bar handlers, wires the buttons, hides the recording
    /// controls and stores the trail start positions, then starts hidden through SetAcive(false).
    /// OnDestroy removes the same registrations.
    /// </summary>
    public override void OnCreate()
    {
        base.OnCreate();
        BroadcastManager.AddListener<int>((ushort)EventId.Phonics_SayWithMe_ReceiveScore, ReceiveGrade);
        BroadcastManager.AddListener<bool>((ushort)EventId.Phonics_SayWithMe_SetHandelAble, SetHandelAble);
        BroadcastManager.AddListener<Texture2D>((ushort)EventId.Phonics_SayWithMe_SetWordCardTexture, SetWordCardTexture);
        BroadcastManager.AddListener<string, AudioClip>((ushort)EventId.Phonics_SayWithMe_SetWordCard, SetWordCard);
        BroadcastManager.AddListener<bool>((ushort)EventId.Phonics_SayWithMe_SetActive, SetAcive);
        BroadcastManager.AddListener((ushort)EventId.Phonics_SayWithMe_PlayRecordDone, PlayRecordDone);
        BroadcastManager.AddListener((ushort)EventId.Phonics_SayWithMe_Finshed, Finshed);
        BroadcastManager.AddListener<bool>((ushort)EventId.Phonics_SayWithMe_SetEnergyFX, SetEnergyFX);
        uiStepCommon.ETOPICSTEP_TYPE = ETOPICSTEP_TYPE.SayWithMe;
        uiStepCommon.ExitStepAction += CloseStep;
        uiStepCommon.CancelExitStepAction += CancelCloseStep;
        uiStepCommon.NextStepAction += NextStep;
        uiStepCommon.ShowGuideAction += ShowGuideClick;
        uiStepCommon.SetGuideActive(true);
        FillBallBtn.onClick.AddListener(OnClickBallClick);
        PlayWordCardBtn.onClick.AddListener(PlayWordCard);
        RecordBtn1.onClick.AddListener(RecordClick);
        RecordBtn2.onClick.AddListener(RecordClick);
        RecordStopBtn1.onClick.AddListener(RecordStop);
        RecordStopBtn2.onClick.AddListener(RecordStop);
        PlayRecordBtn1.onClick.AddListener(PlayRecordClick);
        PlayRecordBtn2.onClick.AddListener(PlayRecordClick);
        Voice1.SetActive(false);
        Voice2.SetActive(false);
        PlayRecordBtn1.gameObject.SetActive(false);
        PlayRecordBtn2.gameObject.SetActive(false);
        RecordStopBtn1.gameObject.SetActive(false);
        RecordStopBtn2.gameObject.SetActive(false);
        // Stored before anything moves the trails, because PlayFx restores these values after each
        // DOMove.
        EnergyFX1pos = EnergyFX1.anchoredPosition3D;
        EnergyFX2pos = EnergyFX2.anchoredPosition3D;
        // Starting hidden also broadcasts MaskClick with false.
        SetAcive(false);
        // Scrolls the ball texture sideways. The u offset runs linearly from 0 to 10 over 5
        // seconds (2 units per second) and repeats forever. The tween is keyed to this object, so
        // DOTween.Kill(this) in OnDestroy stops it.
        float from = 0;
        float to = 10;
        DOTween.To(() => from, x => from = x, to, 5f).SetId(this).SetEase(Ease.Linear).SetLoops(-1).OnUpdate(delegate ()
        {
            BallHandle.uvRect = new Rect(from, 0, 1, 1);
        });
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        BroadcastManager.RemoveListener<int>((ushort)EventId.Phonics_SayWithMe_ReceiveScore, ReceiveGrade);
        BroadcastManager.RemoveListener<bool>((ushort)EventId.Phonics_SayWithMe_SetHandelAble, SetHandelAble);
        BroadcastManager.RemoveListener<Texture2D>((ushort)EventId.Phonics_SayWithMe_SetWordCardTexture, SetWordCardTexture);
        BroadcastManager.RemoveListener<string, AudioClip>((ushort)EventId.Phonics_SayWithMe_SetWordCard, SetWordCard);
        BroadcastManager.RemoveListener<bool>((ushort)EventId.Phonics_SayWithMe_SetActive, SetAcive);
        BroadcastManager.RemoveListener((ushort)EventId.Phonics_SayWithMe_PlayRecordDone, PlayRecordDone);
        BroadcastManager.RemoveListener((ushort)EventId.Phonics_SayWithMe_Finshed, Finshed);
        BroadcastManager.RemoveListener<bool>((ushort)EventId.Phonics_SayWithMe_SetEnergyFX, SetEnergyFX);
        uiStepCommon.ExitStepAction -= CloseStep;
        uiStepCommon.CancelExitStepAction -= CancelCloseStep;
        uiStepCommon.NextStepAction -= NextStep;
        uiStepCommon.ShowGuideAction -= ShowGuideClick;
        StopAllCoroutines();
        DOTween.Kill(this);
        DOTween.Kill("Record");
        FillBallBtn.onClick.RemoveListener(OnClickBallClick);
        PlayWordCardBtn.onClick.RemoveListener(PlayWordCard);
        RecordBtn1.onClick.RemoveListener(RecordClick);
        RecordBtn2.onClick.RemoveListener(RecordClick);
        RecordStopBtn1.onClick.RemoveListener(RecordStop);
        RecordStopBtn2.onClick.RemoveListener(RecordStop);
        PlayRecordBtn1.onClick.RemoveListener(PlayRecordClick);
        PlayRecordBtn2.onClick.RemoveListener(PlayRecordClick);
    }

    void Update()
    {
        // While the ball waits for a tap, a press hides the guide and stops its timer, and the
        // release restarts the timer. The 8-second idle countdown is therefore measured from the
        // last tap. After auto finish this handling is skipped.
        if (isShowGuide && !isAutoFinsh)
        {
            if (Input.GetMouseButtonDown(0))
            {
                Guide.SetActive(false);
                if (COGuideNoOperation != null)
                    StopCoroutine(COGuideNoOperation);
            }
            if (Input.GetMouseButtonUp(0))
            {
                COGuideNoOperation = StartCoroutine(IEGuideNoOperation());
            }
        }
    }

    public override void OnBackPressed()
    {
        // Back is ignored during a take or while the guide video plays. Otherwise the trail is
        // hidden before the exit flow starts, and CancelCloseStep shows it again.
        if (isRecording || UIVideoGuide.VideoGuidePlaying)
            return;

        SetEnergyFX(false);
        BroadcastManager.Broadcast((ushort)EventId.Phonics_SayWithMe_BackPressed);
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        {
            // Each extra is applied only when present, so a missing key leaves that part of the
            // step bar as it was.
            object obj = intent.GetExtra("isSpecialProgress");
            if (obj != null)
            {
                uiStepCommon.SetProgressActive(!((bool)obj));
            }

            var objCurSubject = intent.GetExtra("CurSubject");
            var objSubjectLen = intent.GetExtra("SubjectLen");
            if (objCurSubject != null && objSubjectLen != null)
            {
                // CurSubject is zero-based, so CurSubject 2 with SubjectLen 5 is passed on as 3
                // and 5.
                uiStepCommon.SetProgressTxt(((int)objCurSubject + 1), ((int)objSubjectLen));
            }

            var objIsPass = intent.GetExtra("HadPassed");
            if (objIsPass != null)
            {
                uiStepCommon.hadPassed = (bool)objIsPass;
                uiStepCommon.SetNextActive((bool)objIsPass);
            }

            var objstepType = intent.GetExtra("stepType");
            if (objstepType != null)
            {
                // Applied after HadPassed, so a Review step hides Next even when the step was
                // passed.
                uiStepCommon.STEP_TYPE = (STEP_TYPE)objstepType;
                if ((STEP_TYPE)objstepType == STEP_TYPE.Review) uiStepCommon.SetNextActive(false);
            }
            var objstepId = intent.GetExtra("stepId");
            if (objstepId != null)
                uiStepCommon.stepid = objstepId.ToString();
            var objSetWordCardFunc = intent.GetExtra("SetWordCardFunc");
            // Runs after the other extras are applied. A value that is not an Action becomes null
            // through the cast and is skipped.
            if (objSetWordCardFunc != null)
            {
                (objSetWordCardFunc as Action)?.Invoke();
            }
        }
    }

    private void Restore()
    {
        // The counter is zeroed while the labels read 1 of max. That is the number the first take
        // shows once SetRecordCout runs at its start.
        RecordCount = 0;
        RecordCoutTxt1.text = "1/" + RecordMaxCount;
        RecordCoutTxt2.text = "1/" + RecordMaxCount;
    }

    private void CloseStep()
    {
        BroadcastManager.Broadcast((ushort)EventId.Phonics_SayWithMe_ExitStep);
    }

    private void CancelCloseStep()
    {
        SetEnergyFX(true);
    }

    void NextStep()
    {
        BroadcastManager.Broadcast((ushort)EventId.Phonics_SayWithMe_NextStep);
    }

    /// <summary>
    /// Opens the guide video. Once it loads, the trail is hidden, timeScale is set to 0 and sound
    /// is paused. Closing it shows the trail again and then runs the caller's action.
    /// WaitForSeconds coroutines in this class do not advance while timeScale is 0.
    /// </summary>
    private void ShowGuideClick(bool value, Action action)
    {
        UIIntent intent = new UIIntent(EUITYPE.VideoGuide);
        intent.PutExtra("path", "Video/SayWithMeVideo");
        intent.PutExtra("uMname", "D类引导视频");
        Callback onClose = delegate () { SetEnergyFX(true); action?.Invoke(); };
        intent.PutExtra("onClose", onClose);
        intent.LoadDoneCallback = delegate (UIBase uibase) { SetEnergyFX(false); Time.timeScale = 0; AudioManager.Instance.PauseSound(); };
        UIManager.Instance.OpenUI(intent);
    }

    private void SetEnergyFX(bool show)
    {
        // Acts only while a trail is flying toward the ball, and only on the trail of the current
        // layout.
        if (isTrailing)
        {
            if (GetWordCardType() == WordCardType.WordCard)
            {
                EnergyFX1.gameObject.SetActive(show);
            }
            else
            {
                EnergyFX2.gameObject.SetActive(show);
            }
        }
    }

    private void SetHandelAble(bool value)
    {
    }

    private void SetAcive(bool value)
    {
        // Unity's overloaded equality makes this true once the component is destroyed, so late
        // broadcasts do nothing here.
        if (this == null)
            return;
        BroadcastManager.Broadcast<bool>((ushort)EventId.Phonics_SayWithMe_MaskClick, value);
        // While the panel opens, the model answer counts as playback. PlayWordCard therefore
        // treats it like one until the audio callback clears the flag.
        isRecordPlaying = value;
        isRecording = false;
        isShowGuide = false;
        if (COGuideNoOperation != null)
            StopCoroutine(COGuideNoOperation);
        if (Frame)
            Frame.SetActive(value);
        PlayWordCardMask.SetActive(true);
        if (value)
        {
            Canvas.ForceUpdateCanvases();
            isOnClickBall = false;
            isAutoFinsh = false;
            isPlayAnswerAudioClip = true;
            // The layout choice reads wordCardStr and the audio below uses answerAudioClip, so
            // SetWordCard must run before SetAcive(true).
            if (GetWordCardType() == WordCardType.WordCard)
            {
                Type1.SetActive(true);
                Type2.SetActive(false);
            }
            else
            {
                Type1.SetActive(false);
                Type2.SetActive(true);
                //根据文本高度调整句子对齐
                StartCoroutine(ISetWordCardAlignment());
            }
            Restore();

            // The first activation plays the can_you_say prompt and then the model answer; later
            // ones play only the answer. In both cases the answer's end callback enables input and
            // starts the first take automatically, after Restore has zeroed the count.
            if (curSubject == 0)
            {
                AudioManager.Instance.PlaySound("audio/steptip", "can_you_say", false, delegate (AudioClip clip2)
                {
                    if (this != null)
                    {
                        AudioManager.Instance.PlaySound(answerAudioClip, false, 1, delegate (AudioClip clip)
                        {
                            isRecordPlaying = false;
                            clip.UnloadAudioData();
                            if (this != null)
                            {
                                handelAble = true;
                                isPlayAnswerAudioClip = false;
                                Record();
                            }
                        });
                    }
                });
            }
            else
            {
                AudioManager.Instance.PlaySound(answerAudioClip, false, 1, delegate (AudioClip clip)
                {
                    isRecordPlaying = false;
                    clip.UnloadAudioData();
                    if (this != null)
                    {
                        handelAble = true;
                        isPlayAnswerAudioClip = false;
                        Record();
                    }
                });
            }
            curSubject++;
        }
        // The ball button stays hidden until PlayBall, while the ball itself follows the panel's
        // visibility.
        FillBallBtn.gameObject.SetActive(false);
        EnergyBall.SetActive(value);
        HideVoiceBtn();
    }

    private void HideVoiceBtn()
    {
        Voice1.SetActive(false);
        Voice2.SetActive(false);
        PlayRecordBtn1.gameObject.SetActive(false);
        PlayRecordBtn2.gameObject.SetActive(false);
    }

    /// <summary>
    /// 播放评分动画
    /// </summary>
    private void PlayScoreAni()
    {
        if (this == null)
            return;
        isFxPlaying = true;
        // Range with int arguments excludes the upper bound, so this picks clip 0 or 1 of the
        // grade's set. A null clip is skipped.
        int indexClip = UnityEngine.Random.Range(0, 2);
        // Good, Great and Perfect map to the Low, Middle and High animator parameters and to clip
        // sets 0, 1 and 2. After the animation, PlayFx sends the trail to the ball.
        switch (GradeType)
        {
            case GradeType.Good:
                StartCoroutine(IPlay("Low", PlayFx));
                if (ScoreMeAudioClips[0].ScoreAudioClip[indexClip])
                    AudioManager.Instance.PlaySound(ScoreMeAudioClips[0].ScoreAudioClip[indexClip], false, 1);
                break;
            case GradeType.Great:
                StartCoroutine(IPlay("Middle", PlayFx));
                if (ScoreMeAudioClips[1].ScoreAudioClip[indexClip])
                    AudioManager.Instance.PlaySound(ScoreMeAudioClips[1].ScoreAudioClip[indexClip], false, 1);
                break;
            case GradeType.Perfect:
                StartCoroutine(IPlay("High", PlayFx));
                if (ScoreMeAudioClips[2].ScoreAudioClip[indexClip])
                    AudioManager.Instance.PlaySound(ScoreMeAudioClips[2].ScoreAudioClip[indexClip], false, 1);
                break;
            default:
                break;
        }
    }

    private IEnumerator IPlay(string name, System.Action action = null)
    {
        // Sets the animator bool for one frame so it fires once, then waits the length of whatever
        // state is current on layer 0 before running the callback.
        if (GetWordCardType() == WordCardType.WordCard)
        {
            ScoreAni1.SetBool(name, true);
            yield return new WaitForEndOfFrame();
            ScoreAni1.SetBool(name, false);
            yield return new WaitForSeconds(ScoreAni1.GetCurrentAnimatorStateInfo(0).length);
            action?.Invoke();
        }
        else
        {
            ScoreAni2.SetBool(name, true);
            yield return new WaitForEndOfFrame();
            ScoreAni2.SetBool(name, false);
            yield return new WaitForSeconds(ScoreAni2.GetCurrentAnimatorStateInfo(0).length);
            action?.Invoke();
        }
    }

    /// <summary>
    /// 播放尾部特效
    /// </summary>
    private void PlayFx()
    {
        // isTrailing lets SetEnergyFX hide or show this trail while a menu or video covers it.
        isTrailing = true;
        if (GetWordCardType() == WordCardType.WordCard)
        {
            EnergyFX1.gameObject.SetActive(true);
            // The trail flies to the ball button's world position in 0.7 s. On arrival it is
            // hidden and moved back to its stored anchor for the next take, and PlayBall fills the
            // ball.
            EnergyFX1.DOMove(FillBallBtn.transform.position, 0.7f).OnComplete(delegate
            {
                isTrailing = false;
                isFxPlaying = false;
                EnergyFX1.gameObject.SetActive(false);
                EnergyFX1.anchoredPosition3D = EnergyFX1pos;
                PlayBall();
            });
        }
        else
        {
            EnergyFX2.gameObject.SetActive(true);
            EnergyFX2.DOMove(FillBallBtn.transform.position, 0.7f).OnComplete(delegate
            {
                isTrailing = false;
                isFxPlaying = false;
                EnergyFX2.gameObject.SetActive(false);
                EnergyFX2.anchoredPosition3D = EnergyFX2pos;
                PlayBall();
            });
        }
    }

    /// <summary>
    /// 评分
    /// </summary>
    /// <param name="grade"></param>
    /// <returns></returns>
    private GradeType Grading(int grade)
    {
        // Examples: 19 gives Good, 20 and 60 give Great, and 61 gives Perfect.
        GradeType type = GradeType.Good;

        if (grade < GreatGrade)
        {
            type = GradeType.Good;
        }
        else if (grade >= GreatGrade && grade <= PerfectGrade)
        {
            type = GradeType.Great;
        }
        else
        {
            type = GradeType.Perfect;
        }

        return type;
    }

    //点击红球
    private void OnClickBallClick()
    {
        if (!handelAble)
            return;
        if (isOnClickBall)
            return;
        OnClickBall();
        // Only manual taps log the analytics event, because auto finish calls OnClickBall
        // directly.
        UmengHandle.Instance.Event(UmengEvent.game_speaking_finish);
    }

    private void OnClickBall()
    {
        if (!handelAble)
            return;
        if (isOnClickBall)
            return;
        // Guards again because auto finish calls this directly. It then stops the ball tween and
        // sounds, resets the score animation, hides the panel and reports the grade through
        // ClickBall.
        isOnClickBall = true;
        DOTween.Kill("PlayBall");
        AudioManager.Instance.StopSound();
        StartCoroutine(IPlay("Initial", null));
        SetAcive(false);
        BroadcastManager.Broadcast((ushort)EventId.Phonics_SayWithMe_ClickBall, GradeType);
    }

    //接受评分
    private void ReceiveGrade(int grade)
    {
        // Only stores the grade and raises a flag. IPlayScoreAni or the no-microphone path decides
        // when the grade is shown.
        GradeType = Grading(grade);
        isReceiveGrade = true;
    }

    private void PlayBall()
    {
        isRecording = false;
        isAutoPlayRecord = false;
        if (!FillBallBtn.gameObject.activeSelf)
            FillBallBtn.gameObject.SetActive(true);
        handelAble = false;
        // The handle starts at y -100 and rises 35 per grade step, so Good ends at -65, Great at
        // -30 and Perfect at 5. SetSpeedBased makes 30 a speed in units per second, so Good takes
        // about 1.2 s and Perfect 3.5 s.
        float from = -100;
        float to = -100;
        switch (GradeType)
        {
            case GradeType.Good:
                to = to + 35;
                break;
            case GradeType.Great:
                to = to + 35 * 2;
                break;
            case GradeType.Perfect:
                to = to + 35 * 3;
                break;
            default:
                break;
        }
        BallHandle.rectTransform.anchoredPosition = new Vector2(0, from);
        DOTween.Kill("PlayBall");
        DOTween.To(() => from, x => from = x, to, 30).SetSpeedBased()
            .OnUpdate(delegate ()
            {
                BallHandle.rectTransform.anchoredPosition = new Vector2(0, from);
                // Input reopens as soon as the fill starts moving, so the ball can be tapped
                // before it is full.
                handelAble = true;
            }).OnComplete(delegate
        {
            // When the fill ends, the idle guide becomes eligible. On the last take the ball is
            // clicked automatically; otherwise the 8-second idle timer restarts.
            isShowGuide = true;
            if (isAutoFinsh)//最多点击自动完成
                OnClickBall();
            else
            {
                if (COGuideNoOperation != null)
                {
                    StopCoroutine(COGuideNoOperation);
                }
                COGuideNoOperation = StartCoroutine(IEGuideNoOperation());
            }
        }).SetId("PlayBall");
    }


    IEnumerator IEGuideNoOperation()
    {
        // After 8 seconds without a tap, the guide shows if the frame and ball button are active,
        // the guide is allowed, the step is not finished and no video plays. It hides 3 seconds
        // later and the coroutine restarts itself, so the hint repeats every 11 seconds.
        yield return new WaitForSeconds(8);
        if (!UIVideoGuide.VideoGuidePlaying && Frame.activeSelf && FillBallBtn.gameObject.activeSelf && isShowGuide && !isFinshed)
        {
            BroadcastManager.Broadcast((ushort)EventId.Phonics_SayWithMe_GuideOperation);
            Guide.SetActive(true);
        }
        yield return new WaitForSeconds(3);
        Guide.SetActive(false);
        if (COGuideNoOperation != null)
        {
            StopCoroutine(COGuideNoOperation);
        }
        COGuideNoOperation = StartCoroutine(IEGuideNoOperation());
    }

    private void Finshed()
    {
        // isFinshed also blocks a guide coroutine that is already waiting from showing the hint.
        isFinshed = true;
        isShowGuide = false;
        if (COGuideNoOperation != null)
        {
            StopCoroutine(COGuideNoOperation);
        }
    }

    private void SetWordCardTexture(Texture2D texture)
    {
        // A null or destroyed texture is ignored, which keeps the previous image.
        if (texture)
        {
            WordCardImage.texture = texture;
        }
    }

    private void SetWordCard(string str, AudioClip audio)
    {
        wordCardStr = str;
        WordCardTxt1.text = wordCardStr.Replace("_", " ");
        WordCardTxt2.text = wordCardStr.Replace("_", " ");
        answerAudioClip = audio;
    }

    private IEnumerator ISetWordCardAlignment()
    {
        // Waits for a physics step before reading the laid-out height. A sentence up to 60 units
        // tall is centred, and a taller one is aligned left.
        yield return new WaitForFixedUpdate();
        if (GetWordCardType() == WordCardType.Sentence)
        {
            if (WordCardTxt2.rectTransform.sizeDelta.y <= 60)
            {
                WordCardTxt2.alignment = UnityEngine.TextAnchor.MiddleCenter;
            }
            else
            {
                WordCardTxt2.alignment = UnityEngine.TextAnchor.MiddleLeft;
            }
        }
    }

    void SetRecordCout()
    {
        // On the fifth take the count is clamped at 5 and isAutoFinsh is set, so the ball finishes
        // the step by itself. The labels then read 5/5.
        RecordCount++;
        if (RecordCount >= RecordMaxCount)
        {
            RecordCount = RecordMaxCount;
            isAutoFinsh = true;
        }
        RecordCoutTxt1.text = RecordCount + "/" + RecordMaxCount;
        RecordCoutTxt2.text = RecordCount + "/" + RecordMaxCount;
    }

    //听
    private void PlayWordCard()
    {
        // Replays the model answer. A playback flag left over from the opening answer is ended
        // through PlayRecordDone first. Playback of a take, a take in progress, pending grading or
        // a flying trail blocks the replay.
        if (!handelAble)
            return;
        if (isFxPlaying)
        {
            Debug.LogError("Playing the FX!");
            return;
        }
        if (IsRecordPlaying)
        {
            if (!isAutoPlayRecord)
                PlayRecordDone();
            else
            {
                Debug.LogError("Playing the recording!");
                return;
            }
        }

        if (isRecording)
        {
            Debug.LogError("Recording!");
            return;
        }
        if (isGradeing)
        {
            Debug.LogError("Gradeing!");
            return;
        }
        if (CStopPlayWordCard != null)
            StopCoroutine(CStopPlayWordCard);
        // The mask is lifted for the clip's length. Restarting the coroutine on each tap keeps an
        // earlier run from covering the button while a new replay plays.
        CStopPlayWordCard = StartCoroutine(IStopPlayWordCard());
        AudioManager.Instance.PlaySound(answerAudioClip, false, 1, delegate (AudioClip clip)
        {
            clip.UnloadAudioData();
        });
        UmengHandle.Instance.Event(UmengEvent.game_speaking_teachervoice);
    }

    IEnumerator IStopPlayWordCard()
    {
        PlayWordCardMask.SetActive(false);
        yield return new WaitForSeconds(answerAudioClip.length);
        PlayWordCardMask.SetActive(true);
    }

    /// <summary>
    /// Applies the same gates as Record and adds the analytics event for manual takes.
    /// </summary>
    private void RecordClick()
    {
        if (!handelAble)
            return;
        if (isFxPlaying)
            return;
        if (isRecording)
        {
            Debug.LogWarning("Recording!");
            return;
        }
        if (isPlayAnswerAudioClip)
        {
            Debug.LogWarning("isPlayAnswerAudioClip!");
            return;
        }
        if (isAutoPlayRecord)
        {
            Debug.LogWarning("isAutoPlayRecord!");
            return;
        }
        if (RecordCount >= RecordMaxCount)
        {
            Debug.LogWarning("Recording times exceeded!");//"录音次数超限"
            return;
        }
        Record();
        UmengHandle.Instance.Event(UmengEvent.game_speaking_soundrecord);
    }
    private void Record()
    {
        // These gates repeat those of RecordClick because SetAcive calls this directly when the
        // model audio ends.
        if (!handelAble)
            return;
        if (isFxPlaying)
            return;
        if (isRecording)
        {
            Debug.LogWarning("Recording!");
            return;
        }
        if (isPlayAnswerAudioClip)
        {
            Debug.LogWarning("isPlayAnswerAudioClip!");
            return;
        }
        if (isAutoPlayRecord)
        {
            Debug.LogWarning("isAutoPlayRecord!");
            return;
        }
        if (RecordCount >= RecordMaxCount)
        {
            Debug.LogWarning("Recording times exceeded!");//"录音次数超限"
            return;
        }
        DOTween.Kill("PlayBall");
        AudioManager.Instance.StopSound();
        // With no microphone, no network or Test set, no real take is made. The take is still
        // counted and a constant score is broadcast (a separate constant when offline), which this
        // panel's own ReceiveGrade also receives. The grade plays after the reset animation, and
        // the step bar stays disabled until then.
        if (Microphone.devices.Length == 0 || !CmdNetStageWarring.CheckNetStage() || Test)
        {
            isAutoPlayRecord = true;
            isRecording = true;
            isRecordStopable = false;
            uiStepCommon.SetNextActive(false);
            uiStepCommon.ExitStepActive(false);
            uiStepCommon.SetGuideActive(false);
            SetRecordCout();
            if (!CmdNetStageWarring.CheckNetStage())
            {
                XMDebug.Log("无网19分");
                BroadcastManager.Broadcast((ushort)EventId.Phonics_SayWithMe_ReceiveScore, SayWithMeStep.NoNetworkSayScoreConst);
            }
            else
            {
                Debug.Log("没有录音设备或者没有录音权限!");
                BroadcastManager.Broadcast((ushort)EventId.Phonics_SayWithMe_ReceiveScore, SayWithMeStep.SayScoreConst);
            }
            IEnumerator temp = IPlay("Initial", delegate ()
            {
                PlayScoreAni();
                uiStepCommon.SetNextActive(true);
                uiStepCommon.ExitStepActive(true);
                uiStepCommon.SetGuideActive(true);
            });
            StartCoroutine(temp);
            if (CCountdown != null)
                StopCoroutine(CCountdown);
            CCountdown = StartCoroutine(ICountdown(recordTime));
            if (COGuideNoOperation != null)
                StopCoroutine(COGuideNoOperation);
            FillBallBtn.gameObject.SetActive(false);
            isShowGuide = false;
            return;
        }
        // For a real take, the step bar is locked, stop buttons replace record buttons and the
        // trails are hidden. A linear tween then fills the progress bars from 0 to 1 over 10 s for
        // a sentence or 8 s for a word card, and calls RecordStop when full.
        isAutoPlayRecord = true;
        isRecording = true;
        isRecordStopable = false;
        uiStepCommon.SetNextActive(false);
        uiStepCommon.ExitStepActive(false);
        uiStepCommon.SetGuideActive(false);
        PlayWordCardMask.SetActive(true);
        Voice1.SetActive(true);
        Voice2.SetActive(true);
        RecordBtn1.gameObject.SetActive(false);
        RecordBtn2.gameObject.SetActive(false);
        PlayRecordBtn1.gameObject.SetActive(false);
        PlayRecordBtn2.gameObject.SetActive(false);
        RecordStopBtn1.gameObject.SetActive(true);
        RecordStopBtn2.gameObject.SetActive(true);
        FillBallBtn.gameObject.SetActive(false);
        EnergyFX1.gameObject.SetActive(false);
        EnergyFX2.gameObject.SetActive(false);
        float from = 0;
        int to = GetWordCardType() == WordCardType.Sentence ? SentenceTime : WordCardTime;
        // Stored so the countdown length matches the progress tween.
        recordTime = to;
        RecordProgress1.fillAmount = 0;
        RecordProgress2.fillAmount = 0;

        DOTween.To(() => from, x => from = x, 1, to).SetId("Record").SetEase(Ease.Linear).OnUpdate(delegate ()
        {
            RecordProgress1.fillAmount = from;
            RecordProgress2.fillAmount = from;
        }).OnComplete(delegate ()
        {
            RecordStop();
        });
        SetRecordCout();
        StartCoroutine(IPlay("Initial", null));
        if (CCountdown != null)
            StopCoroutine(CCountdown);
        CCountdown = StartCoroutine(ICountdown(recordTime));
        if (COGuideNoOperation != null)
            StopCoroutine(COGuideNoOperation);
        isShowGuide = false;
        // Announces the start of the take; StopRecord and PlayRecord follow in RecordStop.
        BroadcastManager.Broadcast((ushort)EventId.Phonics_SayWithMe_StartRecord);
    }

    private IEnumerator ICountdown(int time)
    {
        // Each count lasts two half-second waits, so 8 shows 8s down to 1s over 8 seconds.
        // Stopping becomes possible after the first half second.
        WaitForSeconds wfs = new WaitForSeconds(0.5f);
        while (time > 0)
        {
            CountdownTxt1.text = time + "s";
            CountdownTxt2.text = time + "s";
            yield return wfs;
            isRecordStopable = true;
            yield return wfs;
            time--;
        }
    }

    private void RecordStop()
    {
        // After the first half second, a tap or a full progress bar ends the take. This kills the
        // progress tween, restores the buttons and step bar, and plays the take back at once.
        // isFxPlayAble lets the next PlayRecordDone start grading once.
        if (!isRecordStopable)
            return;
        DOTween.Kill("Record");
        isRecording = false;
        isRecordPlaying = true;
        isFxPlayAble = true;
        RecordBtn1.gameObject.SetActive(true);
        RecordBtn2.gameObject.SetActive(true);
        RecordStopBtn1.gameObject.SetActive(false);
        RecordStopBtn2.gameObject.SetActive(false);
        uiStepCommon.SetNextActive(true);
        uiStepCommon.ExitStepActive(true);
        uiStepCommon.SetGuideActive(true);
        BroadcastManager.Broadcast((ushort)EventId.Phonics_SayWithMe_StopRecord);
        PlayRecord();
    }

    private void PlayRecordClick()
    {
        if (isFxPlaying)
            return;
        if (isGradeing)
        {
            Debug.LogError("Gradeing!");
            return;
        }
        PlayRecord();
        UmengHandle.Instance.Event(UmengEvent.game_speaking_soundrecord);
    }

    private void PlayRecord()
    {
        // Marks playback and shows the voice indicator; the PlayRecordDone event clears the mark
        // later. Blocked while the trail flies or a grade is awaited.
        XMDebug.Log("PlayRecord");
        if (isFxPlaying)
            return;
        if (isGradeing)
        {
            Debug.LogError("Gradeing!");
            return;
        }
        isRecordPlaying = true;
        Voice1.SetActive(true);
        Voice2.SetActive(true);
        PlayRecordBtn1.gameObject.SetActive(false);
        PlayRecordBtn2.gameObject.SetActive(false);
        BroadcastManager.Broadcast((ushort)EventId.Phonics_SayWithMe_PlayRecord);
    }

    private void PlayRecordDone()
    {
        XMDebug.Log("PlayRecordDone");
        // A done event that arrives after a new take has started is ignored.
        if (isRecording)
            return;
        PlayRecordBtn1.gameObject.SetActive(true);
        PlayRecordBtn2.gameObject.SetActive(true);
        isRecordPlaying = false;
        // Only the first playback after each take starts grading; later replays only restore the
        // buttons.
        if (isFxPlayAble)
        {
            StartCoroutine(IPlayScoreAni());
            isFxPlayAble = false;
        }
    }

    private IEnumerator IPlayScoreAni()
    {
        // isGradeing blocks replays while waiting. The loop checks at each frame end until
        // ReceiveGrade has run, then shows the grade and clears the flag for the next take.
        isGradeing = true;
        WaitForEndOfFrame wfe = new WaitForEndOfFrame();
        while (!isReceiveGrade)
        {
            yield return wfe;
        }
        PlayScoreAni();
        isGradeing = false;
        isReceiveGrade = false;
    }

    //获取当前是单词卡还是句子
    private WordCardType GetWordCardType()
    {
        // A string ending in '.', '!' or '?' is a sentence; anything else, including an empty
        // string, is a word card. For example, cat is a word card.
        WordCardType type = WordCardType.WordCard;
        if (wordCardStr.EndsWith(".") || wordCardStr.EndsWith("!") || wordCardStr.EndsWith("?"))
        {
            type = WordCardType.Sentence;
        }
        return type;
    }
}
