/*
 * Runs a speaking-practice step in which each question shows a word or sentence card and the child
 * records an answer through the microphone. The recording is trimmed, encoded to MP3 and passed to
 * a device scoring call, and the returned score comes back as a grade broadcast. All traffic with
 * the UI and device layers goes through BroadcastManager events, which are registered in Start and
 * removed in OnDestroy, while grade and win visuals go to Lua functions. BeginStep opens the UI,
 * checks microphone permission and enters the scene, and ISwitch then advances through the
 * questions until Finish. A timeout and network checks substitute fixed scores when scoring cannot
 * complete.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityFramework;
using NAudio.Lame;
using NAudio.Wave.WZT;
using XLua;
using System.Collections.Generic;

[Hotfix(HotfixFlag.Stateless)]
public class SayWithMeStep : StepBase
{
    /// <summary>
    /// Event ids shared with the UI and device layers; each value has to match the id used on the
    /// other side of the broadcast.
    /// </summary>
    private const ushort NETWORKCHANGED = 1;
    private const ushort RECORDEVENT = 9;
    private const ushort UPDATEQUESTIONNUM = 2004;
    private const ushort STARTRECORD = 2013;
    private const ushort STOPRECORD = 2014;
    private const ushort PLAYRECORD = 2015;
    private const ushort PLAYFINISH = 2016;
    private const ushort LOADWORDAUDIO = 2017;
    private const ushort LOADWORDCARD = 2018;
    private const ushort OPENRECORD = 2019;
    private const ushort GRADE_RECEIVE = 2020;
    private const ushort GRADE_SEND = 2021;
    private const ushort PLAYSAY = 2023;
    private const ushort WINSHOW = 2024;
    private const ushort SHOWMAINEND = 2026;
    private const ushort CANNETWORKCHANGED = 2027;

    private Action<GradeType> luaGrade;
    private Action<bool> luaShowWin;

    /// <summary>
    /// Holds the best result for the current question. A grade of -1 means no score has arrived
    /// yet, so any real score of 0 or more replaces it in ReceiveGrade.
    /// </summary>
    class AnswerClipInfo
    {
        public AudioClip clip;
        public int grade;

        public AnswerClipInfo()
        {
            grade = -1;
        }
    }

    public int CurSubject { get; private set; }
    public float OutofSceneTime = 2f;
    public float SwitchTime = 2f;
    public QuestionData[] questionDatas;
    /// <summary>
    /// Sum of each question's best grade, which CalculateScore divides by the question count.
    /// </summary>
    private int GradeTotal;
    public string WordCard { get; private set; }
    public AudioClip NoOperationAudioClip;
    public AudioClip[] audioClips;
    public float FinishTime;
    //录音变量
    private AudioClip audioClip;
    /// <summary>
    /// Fallback score broadcast when there is no microphone, the recording is empty, saving fails
    /// or the scorer returns an error.
    /// </summary>
    public static int SayScoreConst = 19;
    public static int NoNetworkSayScoreConst = 19;  // 无网络状态的评分结果
    public static int OutTimeSayScoreConst = 60;    // 评分超时的评分结果
    /// <summary>
    /// Seconds IOutTimeCutDown waits for a scoring result before it substitutes
    /// OutTimeSayScoreConst.
    /// </summary>
    public static int SayOutTime = 8;   // 计算等待时长
    /// <summary>
    /// Set when the timeout fires so that RecordCallback drops a late result; StartRecord clears it
    /// for the next attempt.
    /// </summary>
    private bool isOutTime = false;
    /// <summary>
    /// StartRecord overwrites this with 8 for a word card or 10 for a sentence.
    /// </summary>
    private int recordTime = 10;
    /// <summary>
    /// Used both as the microphone sample rate and in the MP3 wave format; BitRate is the bits per
    /// sample in that format.
    /// </summary>
    private readonly int Frequency = 16000;
    private readonly int BitRate = 16;
    /// <summary>
    /// Samples per channel captured by the last StopRecord; PlayRecord treats 0 or less as no
    /// recording.
    /// </summary>
    private int RecordPosition = 0;
    /// <summary>
    /// Samples whose magnitude is at or below this value are left unscaled by AmplificationAudio.
    /// </summary>
    private float FilterValue = 0.55f;

    /// <summary>
    /// Stops the no-network alert from reappearing until the user cancels it, a retry succeeds or
    /// the network comes back.
    /// </summary>
    private bool ReNetTipShowed = false;    // 是否因为无网提示过了

    /// <summary>
    /// Set on Finish so that later network drops raise no alert.
    /// </summary>
    private bool isFinshed = false;

    [HideInInspector]
    public AudioClip tipAudioClip;

    private AnswerClipInfo answerInfo;

    PermissionTipData permissionData;

    string recordPath;
    string recordFDPath;
    string subPath;
    string word;
    /// <summary>
    /// Handle to the scoring timeout, kept so that a result, a new stop or Release can cancel it.
    /// </summary>
    private Coroutine COutTimeCutDown;
    public int TopicNum { get { return questionDatas != null ? questionDatas.Length : 0; } }

    /// <summary>
    /// The temp paths are built here because StopRecord writes to them. Every listener added below
    /// is removed with the same id and type in OnDestroy. The Lua Grade and ShowWin functions are
    /// fetched once and may stay null, which Grade and ShowWin allow for.
    /// </summary>
    public override void Start()
    {
        recordPath = Application.persistentDataPath + "/Temp/Record.mp3";
        recordFDPath = Application.persistentDataPath + "/Temp/RecordFD.mp3";
        subPath = Application.persistentDataPath + "/Temp";
        gameType = ETOPICSTEP_TYPE.SayWithMe;
        base.Start();
        BroadcastManager.AddListener<string>(RECORDEVENT, RecordCallback);
        BroadcastManager.AddListener(STARTRECORD, StartRecord);
        BroadcastManager.AddListener(STOPRECORD, StopRecord);
        BroadcastManager.AddListener(PLAYRECORD, PlayRecord);
        BroadcastManager.AddListener<int>(GRADE_RECEIVE, ReceiveGrade);
        BroadcastManager.AddListener<GradeType>(GRADE_SEND, SendGrade);
        BroadcastManager.AddListener(PLAYSAY, PlayNoOperationAudio);
        BroadcastManager.AddListener<bool>(WINSHOW, ShowWin);
        BroadcastManager.AddListener<ENETWORKTYPE, ENETWORKTYPE>(NETWORKCHANGED, NetworkStateChanged);

        scriptEnv.Get("Grade", out luaGrade);
        scriptEnv.Get("ShowWin", out luaShowWin);
        LuaStart();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        BroadcastManager.RemoveListener<string>(RECORDEVENT, RecordCallback);
        BroadcastManager.RemoveListener(STARTRECORD, StartRecord);
        BroadcastManager.RemoveListener(STOPRECORD, StopRecord);
        BroadcastManager.RemoveListener(PLAYRECORD, PlayRecord);
        BroadcastManager.RemoveListener<int>(GRADE_RECEIVE, ReceiveGrade);
        BroadcastManager.RemoveListener<GradeType>(GRADE_SEND, SendGrade);
        BroadcastManager.RemoveListener(PLAYSAY, PlayNoOperationAudio);
        BroadcastManager.RemoveListener<bool>(WINSHOW, ShowWin);
        BroadcastManager.RemoveListener<ENETWORKTYPE, ENETWORKTYPE>(NETWORKCHANGED, NetworkStateChanged);
    }

    public override void BeginStep()
    {
        base.BeginStep();
        // SetWordCardFunc hands the UI a way to load the current card itself.
        UIIntent uiIntent = new UIIntent(EUITYPE.SayWithMe);
        uiIntent.PutExtra("isSpecialProgress", isSpecialProgress);
        uiIntent.PutExtra("CurSubject", CurSubject);
        uiIntent.PutExtra("SubjectLen", questionDatas.Length);
        uiIntent.PutExtra("SetWordCardFunc", new Action(SetWordCard));
        uiIntent.PutExtra("HadPassed", HadPassed);
        uiIntent.PutExtra("stepType", stepType);
        uiIntent.PutExtra("stepId", StepId);
        UIManager.Instance.OpenUI(uiIntent);

        // Microphone permission is checked in StartPermit one frame later; entering the scene
        // waits on that result.
        permissionData = new PermissionTipData(PermissionManager.Instance.RecordPermit, false);

        TransState(StateType.Init);
        StartCoroutine(StartPermit());
    }

    protected override void InitData()
    {
        // Resets per-run state so a replayed step starts from question 0 with no grades, no
        // pending alert flag and not finished.
        questionDatas = GetQuestionData();
        CurSubject = 0;
        GradeTotal = 0;
        answerInfo = new AnswerClipInfo();
        ReNetTipShowed = false;
        isFinshed = false;
    }

    public override void FinishStep()
    {
        base.FinishStep();
    }

    /// <summary>
    /// Unloads the clips this step owns, cancels any pending scoring timeout and closes the step's
    /// UI.
    /// </summary>
    public override void Release()
    {
        base.Release();
        if (guideStartAudioClip)
        {
            guideStartAudioClip.UnloadAudioData();
            guideStartAudioClip = null;
        }
        if (tipAudioClip)
        {
            tipAudioClip.UnloadAudioData();
            tipAudioClip = null;
        }
        if (NoOperationAudioClip)
        {
            NoOperationAudioClip.UnloadAudioData();
            NoOperationAudioClip = null;
        }
        if (COutTimeCutDown != null)
        {
            StopCoroutine(COutTimeCutDown);
        }
        UIManager.Instance.CloseUI(EUITYPE.SayWithMe);
    }

    /// <summary>
    /// The Grade state needs a GradeType in param[0]. Finish saves the archive before Finish runs
    /// and only then marks the step finished.
    /// </summary>
    public override void TransState(StateType stateType, params object[] param)
    {
        base.TransState(stateType, param);
        XMDebug.Log("切换状态", stateType);
        this.stateType = stateType;
        switch (stateType)
        {
            case StateType.Init:
                Init();
                break;
            case StateType.IntoScene:
                IntoScene();
                break;
            case StateType.OutofScene:
                OutofScene();
                break;
            case StateType.Switch:
                Switch();
                break;
            case StateType.Grade:
                GradeType gradetype = (GradeType)param[0];
                Grade(gradetype);
                break;
            case StateType.Answer:
                break;
            case StateType.Finish:
                SaveArchive();
                Finish();
                isFinshed = true;
                break;
            case StateType.Result:
                break;
        }

    }

    /// <summary>
    /// Clears the previous answer and recording before advancing. For example, moving from index 0
    /// to 1 broadcasts question number 2 of the total.
    /// </summary>
    public override void Switch()
    {
        base.Switch();
        answerInfo = new AnswerClipInfo();
        audioClip = null;
        CurSubject++;
        SetWordCard();
        BroadcastManager.Broadcast<int, int>(UPDATEQUESTIONNUM, CurSubject + 1, questionDatas.Length);
    }

    public void Grade(GradeType grade)
    {
        if (luaGrade != null)
        {
            luaGrade(grade);
        }
    }

    public void ShowWin(bool value)
    {
        if (luaShowWin != null)
        {
            luaShowWin(value);
        }
    }

    public override void OpenGuideStart()
    {
        base.OpenGuideStart();
        if (guideStartAudioClip)
        {
            AudioManager.Instance.PlaySound(guideStartAudioClip, false, 1, delegate (AudioClip clip1)
            {
                GuideStartEnd();
                if (PlaySoundAble())
                {
                    BroadcastManager.Broadcast<bool>(OPENRECORD, true);
                }
            });
        }

    }

    public override void OpenGuideTip(bool operationAble)
    {
        base.OpenGuideTip(operationAble);
        BroadcastManager.Broadcast<bool>(OPENRECORD, true);
    }

    protected override void NoOperation()
    {
        base.NoOperation();
    }

    protected override void Operation()
    {
        base.Operation();
        if (NoOperationAudioClip != null)
        {
            AudioManager.Instance.StopSound(NoOperationAudioClip);
        }
    }


    private void PlayNoOperationAudio()
    {
        if (NoOperationAudioClip != null)
        {
            AudioManager.Instance.PlaySound(NoOperationAudioClip, false, 1, null);
        }
    }

    /// <summary>
    /// Keeps the highest score seen for the question together with the clip current at that moment.
    /// For example, scores of 40, 70 and 50 leave 70.
    /// </summary>
    private void ReceiveGrade(int grade)
    {
        if (grade > answerInfo.grade)
        {
            answerInfo.grade = grade;
            answerInfo.clip = audioClip;
        }
    }

    /// <summary>
    /// Adds the best grade, or -1 if none arrived, to the total. It then runs the Lua grade display
    /// and saves the answer with the current question's knowledge types and best clip.
    /// </summary>
    private void SendGrade(GradeType gradeType)
    {
        XMDebug.Log("打分", gradeType);
        GradeTotal += answerInfo.grade;
        TransState(StateType.Grade, gradeType);
        EARCHIVE_KNOWLEDGE_TYPE[] CostKnowLedgeType = new EARCHIVE_KNOWLEDGE_TYPE[] { questionDatas[CurSubject].BelongType, questionDatas[CurSubject].BelongSubType };
        SaveAnswer(true, WordCard, CostKnowLedgeType, answerInfo.grade, 0, 0, answerInfo.clip);
    }
    /// <summary>
    /// 设置词卡
    /// </summary>
    private void SetWordCard()
    {
        // The audio and the card image come from the option at CorrectIndex; the image is fetched
        // only for single-word cards, not sentences.
        WordCard = questionDatas[CurSubject].CorrectAnswer.Word;
        XMDebug.Log("设置词卡", WordCard);
        int curIndex = questionDatas[CurSubject].CorrectIndex;
        WordData data = questionDatas[CurSubject].Options[curIndex];
        data.GetAudio((data1, audio) =>
        {
            BroadcastManager.Broadcast<string, AudioClip>(LOADWORDAUDIO, WordCard, audio);
        });
        if (GetWordCardType() == WordCardType.WordCard)
        {
            data.GetCard((data1, texture) =>
            {
                BroadcastManager.Broadcast<Texture2D>(LOADWORDCARD, texture);
            });
        }
    }

    /// <summary>
    /// 获取词卡类型
    /// </summary>
    /// <returns></returns>
    private WordCardType GetWordCardType()
    {
        WordCardType type = WordCardType.WordCard;
        if (WordCard.EndsWith(".") || WordCard.EndsWith("!") || WordCard.EndsWith("?"))
            type = WordCardType.Sentence;

        return type;
    }
    /// <summary>
    /// 获取抛给SDK的词卡类型
    /// </summary>
    /// <returns></returns>
    private WordCardType GetSDKWordCardType()
    {
        WordCardType type = WordCardType.WordCard;
        // Uses the cleaned word built in StopRecord, so "ice_cream" becomes "ice cream" and is
        // sent as a sentence even without punctuation.
        if (word.Contains(" "))
            type = WordCardType.Sentence;
        return type;
    }

    public void SwitchReady()
    {
        // Starts the leave, switch and enter sequence once the current question is graded.
        StartCoroutine(ISwitch());
    }

    /// <summary>
    /// Waits OutofSceneTime, leaves the scene and waits SwitchTime. If questions remain it
    /// switches, waits one second and enters the scene again; otherwise it moves CurSubject past
    /// the last question, waits FinishTime and finishes.
    /// </summary>
    IEnumerator ISwitch()
    {
        yield return new WaitForSeconds(OutofSceneTime);
        TransState(StateType.OutofScene);
        yield return new WaitForSeconds(SwitchTime);
        if (CurSubject < questionDatas.Length - 1)
        {
            TransState(StateType.Switch);
            yield return new WaitForSeconds(1f);
            TransState(StateType.IntoScene);
        }
        else
        {
            CurSubject++;
            BroadcastManager.Broadcast<int, int>(UPDATEQUESTIONNUM, CurSubject + 1, questionDatas.Length);
            yield return new WaitForSeconds(FinishTime);
            TransState(StateType.Finish);
        }
        yield return null;
    }

    protected override void CalculateScore()
    {
        base.CalculateScore();
        // Integer average; for example a total of 170 over 2 questions gives 85.
        stepScore = GradeTotal / questionDatas.Length;

        // 比对两次分数
        ScoreRange curRange = new ScoreRange(0, 19);
        foreach (ScoreRange range in ConfigurationManager.Instance.StarRange.Values)
        {
            if (stepScore >= range.start && stepScore <= range.end)
            {
                XMDebug.Log("本次得分区间", range.start, range.end);
                XMDebug.Log(stepScore, LastArchiveScore);
                curRange = range;
                break;
            }
        }
        // When the archived score falls in the same star range, the archived score is kept; for
        // example 85 against an archived 88 in a range of 80 to 100 yields 88.
        if (LastArchiveScore >= curRange.start && LastArchiveScore <= curRange.end)
        {
            XMDebug.Log("和存档对比分数区间一致");
            stepScore = LastArchiveScore;
        }
        XMDebug.Log("总得分", stepScore);
    }
    /// <summary>
    /// After the base sequence it signals the end display and reports the finished level. The
    /// game-over panel then shows for 8 seconds, for normal or experience steps and for reviews
    /// only on the last question. FinishStep is reached only while sound playing is allowed.
    /// </summary>
    protected override IEnumerator IeShowGameOver()
    {
        yield return base.IeShowGameOver();
        BroadcastManager.Broadcast(SHOWMAINEND);
        yield return new WaitForSeconds(ShowGameOverTime);
        UmengHandle.Instance.FinishLevel(StepId);
        // 如果有播放权限
        if (PlaySoundAble())
        {
            if (stepType == STEP_TYPE.Normal || stepType == STEP_TYPE.Experience)
            { UIIntent uiIntent = new UIIntent(EUITYPE.GameOver);
                uiIntent.PutExtra("starBeforeSub", this.StarBeforeSub);
                uiIntent.PutExtra("score", stepScore);
                uiIntent.PutExtra("stepType", stepType);
                UIManager.Instance.OpenUI(uiIntent);
                yield return new WaitForSeconds(8f);
                UIManager.Instance.CloseUI(EUITYPE.GameOver);
            }
            else if (stepType == STEP_TYPE.Review && LastQuestion)
            {
                UIIntent uiIntent = new UIIntent(EUITYPE.GameOver);
                uiIntent.PutExtra("starBeforeSub", this.StarBeforeSub);
                uiIntent.PutExtra("score", stepScore);
                uiIntent.PutExtra("stepType", stepType);
                UIManager.Instance.OpenUI(uiIntent);
                yield return new WaitForSeconds(8f);
                UIManager.Instance.CloseUI(EUITYPE.GameOver);
            }
            FinishStep();
        }
    }
    /// <summary>
    /// 录音回调
    /// </summary>
    /// <param name="value">结果</param>
    void RecordCallback(string value)
    {
        // A result that arrives after the timeout fired is ignored, and a timely one cancels the
        // timeout.
        if (isOutTime)
            return;
        if (COutTimeCutDown != null)
        {
            StopCoroutine(COutTimeCutDown);
        }
        XMDebug.Log(value);
        // 检查录播错误，无网
        bool flag = CmdNetStageWarring.CheckNetStage();
        if (!flag)
        {
            XMDebug.Log("无网19分");
            BroadcastManager.Broadcast<int>(GRADE_RECEIVE, NoNetworkSayScoreConst);
            return;
        }

        // The result is JSON; a "score" key and an "error" key are each handled, so a result with
        // both broadcasts two grades.
        Hashtable resultHash = MiniJSON.jsonDecode(value) as Hashtable;
        if (resultHash.ContainsKey("score"))
        {
            double score = Convert.ToDouble(resultHash["score"]);
            // Rounds to a whole number through the "f0" format, so 72.6 becomes 73.
            int scoreInt = int.Parse(score.ToString("f0"));
            BroadcastManager.Broadcast<int>(GRADE_RECEIVE, scoreInt);
            XMDebug.Log("分数：", scoreInt);
        }
        if (resultHash.ContainsKey("error"))
        {
            string error = resultHash["error"].ToString();
            XMDebug.Log("错误：", error);
            BroadcastManager.Broadcast<int>(GRADE_RECEIVE, SayScoreConst);
        }
    }

    /// <summary>
    /// 播放录音
    /// </summary>
    void PlayRecord()
    {
        // With no clip or an empty recording it still sends the fallback grade and PLAYFINISH, so
        // the UI is not left waiting.
        if (audioClip == null)
        {
            Debug.Log("audioClip is null");
            BroadcastManager.Broadcast<int>(GRADE_RECEIVE, SayScoreConst);
            BroadcastManager.Broadcast(PLAYFINISH);
            return;
        }
        if (RecordPosition <= 0)
        {
            Debug.Log("RecordPosition");
            BroadcastManager.Broadcast<int>(GRADE_RECEIVE, SayScoreConst);
            BroadcastManager.Broadcast(PLAYFINISH);
            return;
        }
        AudioManager.Instance.PlaySound(audioClip, false, 1, delegate (AudioClip clip)
        {
            // PLAYFINISH is sent only if sound playing is still allowed when the clip ends.
            if (PlaySoundAble())
            {
                // 播放完改变播放按钮显示
                BroadcastManager.Broadcast(PLAYFINISH);
            }
        });
    }

    /// <summary>
    /// 开始录音
    /// </summary>
    void StartRecord()
    {
        XMDebug.Log("StartRecord");
        // With no microphone the fallback grade is sent and nothing is recorded.
        if (Microphone.devices.Length == 0)
        {
            Debug.Log("No Record Device!");
            BroadcastManager.Broadcast<int>(GRADE_RECEIVE, SayScoreConst);
            return;
        }
        // Background music is muted while recording, and StopRecord restores it if the music
        // switch is on.
        AudioManager.Instance.SetMusicVolume(0);
        recordTime = GetWordCardType() == WordCardType.WordCard ? 8 : 10;
        // Any running capture is ended first so the device can start again; the new clip lasts
        // recordTime seconds at 16000 Hz and does not loop.
        Microphone.End(null);
        audioClip = Microphone.Start(null, false, recordTime, Frequency);
        SetHandelAble(false);
        isOutTime = false;
    }
    /// <summary>
    /// 停止录音
    /// </summary>
    void StopRecord()
    {
        Debug.Log("StopRecord");
        // If capture already ended, only the music volume is restored.
        if (!Microphone.IsRecording(null))
        {
            XMDebug.Log("Microphone.IsRecording", Microphone.IsRecording(null));
            if (ProxyPlayer.Instance.MusicSwitch)
            {
                AudioManager.Instance.SetMusicVolume(1);
            }
            return;
        }
        //Cut AudioClip
        RecordPosition = Microphone.GetPosition(null);
        if (RecordPosition <= 0)
        {
            XMDebug.Log("录音长度为0");
            BroadcastManager.Broadcast<int>(GRADE_RECEIVE, SayScoreConst);
            if (ProxyPlayer.Instance.MusicSwitch)
            {
                AudioManager.Instance.SetMusicVolume(1);
            }
            return;
        }
        try
        {
            Microphone.End(null);
            // 裁剪
            float[] soundData = new float[audioClip.samples * audioClip.channels];
            audioClip.GetData(soundData, 0);
            float[] newData = new float[RecordPosition * this.audioClip.channels];
            for (int i = 0; i < newData.Length; i++)
            {
                newData[i] = soundData[i];
            }
            audioClip = AudioClip.Create(audioClip.name, RecordPosition, this.audioClip.channels, this.audioClip.frequency, false);
            audioClip.SetData(newData, 0);

            SetHandelAble(true);
            // Builds the text sent to the scorer: underscores become spaces and one trailing '.',
            // '!' or '?' is removed, so "How_are_you?" becomes "How are you".
            word = WordCard.Replace("_", " ");
            if (word.EndsWith(".") || word.EndsWith("!") || word.EndsWith("?"))
                word = word.Remove(word.Length - 1, 1);
            if (!Directory.Exists(subPath))
                Directory.CreateDirectory(subPath);
            // Writes the MP3 and, with scoring on, starts IScore for the file.
            Mp3FromClip(recordPath, audioClip, true);

            if (COutTimeCutDown != null)
            {
                StopCoroutine(COutTimeCutDown);
            }
            // Restarts the timeout for this recording so a missing result still produces a grade.
            COutTimeCutDown = StartCoroutine(IOutTimeCutDown());
        }
        catch (Exception e)
        {
            XMDebug.Log("保存录音出错19分");
            Debug.Log(e.ToString());
            BroadcastManager.Broadcast<int>(GRADE_RECEIVE, SayScoreConst);
        }
        finally
        {
            // Runs on success, failure and the catch path alike, so music is never left muted
            // after a capture that was recording.
            if (ProxyPlayer.Instance.MusicSwitch)
            {
                AudioManager.Instance.SetMusicVolume(1);
            }
        }
    }

    /// <summary>
    /// 缩放录音区域数据
    /// </summary>
    /// <param name="orgClip">原始录音</param>
    /// <param name="maxValue">最大值</param>
    /// <param name="filterValue">过滤的值</param>
    /// <returns></returns>
    AudioClip AmplificationAudio(AudioClip orgClip, float maxValue, float filterValue)
    {
        // Scales loud samples so the peak reaches maxValue while quiet samples stay unchanged. For
        // example, with a peak of 0.8 and maxValue 4 the factor is 5, so 0.3 is kept and 0.7
        // becomes 3.5 when the filter value is 0.55.
        if (orgClip == null)
        {
            return null;
        }
        float[] soundData = new float[orgClip.samples * orgClip.channels];
        orgClip.GetData(soundData, 0);
        //基准
        float temp = 0;
        for (int i = 0; i < soundData.Length; i++)
        {
            float value = Math.Abs(soundData[i]);
            if (value > temp)
            {
                temp = value;
            }
        }
        //获取最大值比例，放大波峰
        float standard = 1.0f;
        // 计算处放大比例
        standard = maxValue / temp;
        //新的值
        float[] _newData = new float[soundData.Length];
        for (int i = 0; i < soundData.Length; i++)
        {
            if (Math.Abs(soundData[i]) <= filterValue)
            {
                _newData[i] = soundData[i];
            }
            else
            {
                _newData[i] = soundData[i] * standard;
            }
        }

        AudioClip newClip = AudioClip.Create(audioClip.name, _newData.Length, audioClip.channels, audioClip.frequency, false);
        newClip.SetData(_newData, 0);
        return newClip;
    }
    /// <summary>
    /// 获取AudioClip的字节数组
    /// </summary>
    /// <param name="clip"></param>
    /// <returns></returns>
    byte[] GetClipData()
    {
        // Converts each sample to a 16-bit value scaled by 32767 and stores its two bytes in
        // sample order.
        float[] floatData = new float[audioClip.samples];
        audioClip.GetData(floatData, 0);
        byte[] bytedata = new byte[floatData.Length * 2];
        int rescaleFactor = 32767;
        for (int i = 0; i < floatData.Length; i++)
        {
            byte[] curData = BitConverter.GetBytes((short)(floatData[i] * rescaleFactor));
            bytedata[i * 2] = curData[0];
            bytedata[i * 2 + 1] = curData[1];
        }
        if (bytedata == null || bytedata.Length == 0)
            return null;
        return bytedata;
    }
    /// <summary>
    /// AudioClip转换为Mp3
    /// </summary>
    /// <param name="Mp3location"></param>
    /// <param name="clip"></param>
    public void Mp3FromClip(string Mp3location, AudioClip clip, bool scoreAble = false)
    {
        // Samples are scaled to 16-bit integers and written two bytes each in the layout
        // BitConverter produces, then encoded with a mono wave format at Frequency and BitRate
        // using a 64 kbps average bitrate.
        float[] soundData1 = new float[clip.samples * clip.channels];
        clip.GetData(soundData1, 0);
        short[] newData1 = new short[soundData1.Length];
        byte[] mp3Byte = new byte[soundData1.Length * 2];
        float rescaleFactor = (float)short.MaxValue;
        for (int i = 0; i < soundData1.Length; i++)
        {
            newData1[i] = (short)(soundData1[i] * rescaleFactor);
            BitConverter.GetBytes(newData1[i]).CopyTo(mp3Byte, i * sizeof(Int16));
        }
        MemoryStream stream = new MemoryStream(mp3Byte);
        using (LameMP3FileWriter writer = new LameMP3FileWriter(Mp3location, new WaveFormat(Frequency, BitRate, 1), LAMEPreset.ABR_64))
        {
            stream.CopyTo(writer);
            // StartCoroutine runs IScore up to its first wait straight away, so the amplified copy
            // is encoded before this writer is disposed.
            if (scoreAble)
                StartCoroutine(IScore(Mp3location));
        }
    }
    /// <summary>
    /// 打分
    /// </summary>
    /// <param name="Mp3location"></param>
    IEnumerator IScore(string Mp3location)
    {
        // Replaces the recording with its amplified copy, which is saved to the second path and is
        // the clip later played back and kept with the grade.
        audioClip = AmplificationAudio(audioClip, 4f, FilterValue);
        Mp3FromClip(recordFDPath, audioClip);

        // This short wait lets the using block in Mp3FromClip dispose the writer, so the
        // unamplified file at Mp3location is complete before it is handed to the device call.
        yield return new WaitForSeconds(0.1f);

        // Sends the cleaned word, its SDK card type, a strictness of 1 and the unamplified MP3
        // path; the score comes back through RECORDEVENT.
        DeviceEventHandle.Instance.CallFunction("Record", word, (int)GetSDKWordCardType(), 1f, Mp3location);
        XMDebug.Log("知识点:" + word, "知识点类型:" + GetSDKWordCardType(), "苛刻指数:" + 1);
    }

    /// <summary>
    /// 超时检测
    /// </summary>
    /// <returns></returns>
    IEnumerator IOutTimeCutDown()
    {
        // If no result has cancelled this coroutine after SayOutTime seconds, the timeout score is
        // sent and later results are ignored.
        yield return new WaitForSeconds(SayOutTime);
        XMDebug.LogError("评分超时");
        if (!isOutTime)
        {
            isOutTime = true;
            BroadcastManager.Broadcast<int>(GRADE_RECEIVE, OutTimeSayScoreConst);
        }
    }

    IEnumerator StartPermit()
    {
        // Waits one frame end before checking permission.
        yield return new WaitForEndOfFrame();
        if (PermissionManager.Instance.CheckPermission(permissionData.permissions))
        {
            permissionData.isget = true;
            TransState(StateType.IntoScene);
            if (DeviceManager.Instance.CheckNetworkState() == ENETWORKTYPE.NotReachable)
            {
                CheckNetStage();
            }
        }
        else
        {
            // Asks for permission. On refusal it shows the failure tip and waits for it, and its
            // callback enters the scene anyway.
            yield return StartCoroutine(permissionData.AskAndroidPermit());
            if (permissionData.isget)
            {
                TransState(StateType.IntoScene);
                if (DeviceManager.Instance.CheckNetworkState() == ENETWORKTYPE.NotReachable)
                {
                    CheckNetStage();
                }
            }
            else
            {
                Debug.Log("--------------权限授权失败，开启失败授权弹窗" + permissionData.permissions[0]);
                yield return IOpenFailTip(permissionData);
            }
        }
    }

    /// <summary>
    /// Blocks until the failure tip's callback sets isFailCallBack.
    /// </summary>
    IEnumerator IOpenFailTip(PermissionTipData _permissionTipData)
    {
        WaitForFixedUpdate waitFor = new WaitForFixedUpdate();
        isFailCallBack = false;
        UIManager.Instance.OpenUI(EUITYPE.PermitFailTip, delegate (UIBase ui)
        {
            ((UIPermitFailTip)ui).SetFailPermit(_permissionTipData, PermitCallBackWithHudFail);
        });
        while (!isFailCallBack)
        {
            yield return waitFor;
        }
    }

    private bool isFailCallBack = false;
    /// <summary>
    /// Whatever the user chose, the scene is entered and a missing network raises the alert.
    /// </summary>
    private void PermitCallBackWithHudFail(bool bo)
    {
        isFailCallBack = true;
        TransState(StateType.IntoScene);
        if (DeviceManager.Instance.CheckNetworkState() == ENETWORKTYPE.NotReachable)
        {
            CheckNetStage();
        }
    }

    /// <summary>
    /// 网络发生变化的通知
    /// </summary>
    /// <param name="lastStage">变化之前的网络状态</param>
    /// <param name="currentType">变化之后的网络状态</param>
    private void NetworkStateChanged(ENETWORKTYPE lastStage, ENETWORKTYPE currentType)
    {
        XMDebug.Log("网络变化了", "上次的网络", lastStage, "当前的网络", currentType);
        // Raises the alert once per loss of network and never after the step has finished.
        if (currentType == ENETWORKTYPE.NotReachable && !ReNetTipShowed && !isFinshed)
        {
            CheckNetStage();
            ReNetTipShowed = true;    // 状态变无网了弹出提示后
        }

        // 上一个状态没有网，当前有网, 关闭正在显示的提示无网的弹窗
        if (lastStage == ENETWORKTYPE.NotReachable && currentType != ENETWORKTYPE.NotReachable)
        {
            UIManager.Instance.CloseUI(EUITYPE.Alert);
            Time.timeScale = 1f;
            ReNetTipShowed = false; // 状态网络恢复后可以继续无网的弹窗监听

            BroadcastManager.Broadcast<bool>(CANNETWORKCHANGED, true);
        }
    }

    /// <summary>
    /// 弹出无网提示
    /// </summary>
    private void CheckNetStage()
    {
        // Does nothing while an alert is already flagged or a video guide is playing. Callers from
        // StartPermit do not set the flag, so only NetworkStateChanged marks it.
        if (ReNetTipShowed) return;

        XMDebug.Log("网络中断 >>>>>>");
        // 正在播放视频引导时不弹出，需要等待视频播放完
        if (UIVideoGuide.VideoGuidePlaying)
        {
            XMDebug.Log("正在播放视频引导，播放结束后在判断一下是否有网络");
            return;
        }
        // Tells the UI that network-dependent actions are unavailable until a later broadcast of
        // true.
        BroadcastManager.Broadcast<bool>(CANNETWORKCHANGED, false);

        Time.timeScale = 1f;
        // Cancel resumes without network and re-enables the alert; retry closes it only if the
        // network is back and otherwise leaves it open.
        Alert.Show("网络中断，是否重新连接？", "语音练习环节会进行录音并智能评分\n如网络中断，评分体验会不佳哦~",
        new List<AlertBtnInfo>()
        {
            new AlertBtnInfo("取消", ()=>{
                Time.timeScale = 1f;
                ReNetTipShowed = false; // 用户选择继续游戏状态，可以继续无网的弹窗监听
                BroadcastManager.Broadcast<bool>(CANNETWORKCHANGED, true);
            }, true),
            new AlertBtnInfo("重试", ()=>{
                if(DeviceManager.Instance.CheckNetworkState() != ENETWORKTYPE.NotReachable)
                {
                    UIManager.Instance.CloseUI(EUITYPE.Alert);
                    Time.timeScale = 1f;
                    ReNetTipShowed = false; // 状态网络恢复后可以继续无网的弹窗监听

                    BroadcastManager.Broadcast<bool>(CANNETWORKCHANGED, true);
                }
                
            },false)
        },null, TextAnchor.UpperCenter, ()=>{
            // This callback passed to Alert.Show sets the time scale to 0. The cancel,
            // successful-retry and network-restored paths all set it back to 1.
            Time.timeScale = 0f;
        }, false);
    }
}
