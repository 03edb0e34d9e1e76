/*
 * Runs a speaking exercise: for each question it shows the target word or sentence, records the
 * learner from the microphone, encodes the take to MP3 and hands it to a device-side scoring call,
 * then keeps the best score for the answer. Broadcast events drive the flow. StartRecord mutes
 * music and opens the microphone. StopRecord trims and saves the take, then starts scoring and a
 * SayOutTime timeout. RecordCallback or the timeout turns the outcome into a ReceiveScore
 * broadcast, which ReceiveGrade folds into answerInfo until SendGrade saves it and moves on.
 * Before the scene starts, the part checks record permission, and it shows a reconnect alert
 * whenever the network is missing.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class SayPart : PartBase
{
    /// <summary>
    /// Number of loaded questions, or 0 when questionDatas is null.
    /// </summary>
    public int TopicNum
    {
        get
        {
            if (questionDatas != null)
            {
                return questionDatas.Length;
            }
            return 0;
        }
    }
    /// <summary>
    /// Lua function fetched from scriptEnv under the key "Grade" in Start; Grade forwards the grade
    /// type to it and does nothing while it is null.
    /// </summary>
    private System.Action<GradeType> luaGrade;
    public string Answer { get; private set; }
    /// <summary>
    /// 未录入分值
    /// </summary>
    public static int SayScoreConst = 19;
    /// <summary>
    ///无网络
    /// </summary>
    public static int NoNetworkSayScoreConst = 19;
    /// <summary>
    ///超时
    /// </summary>
    public static int OutTimeSayScoreConst = 60;
    /// <summary>
    /// Length of the microphone buffer in seconds; StartRecord overwrites it with 8 for word cards
    /// or 10 for sentences before each capture.
    /// </summary>
    int recordTime = 10;
    /// <summary>
    /// Used both as the Microphone.Start sample rate and as the rate declared to the MP3 writer in
    /// Mp3FromClip.
    /// </summary>
    readonly int Frequency = 16000;
    readonly int BitRate = 16;
    /// <summary>
    /// Amplitude threshold that IScore passes to AmplificationAudio: samples at or below it keep
    /// their value, louder ones are scaled.
    /// </summary>
    float FilterValue = 0.55f;

    public UnityEngine.AudioClip NoOperationAudioClip;
    public float FinishTime;

    /// <summary>
    /// Best take for the current question; grade starts at -1, so the first score received, even 0,
    /// always replaces it.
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
    private AnswerClipInfo answerInfo;
    AudioClip audioClip;
    /// <summary>
    /// Set by IOutTimeCutDown once scoring took too long; while true, RecordCallback drops device
    /// results. StartRecord clears it for the next take.
    /// </summary>
    private bool isOutTime;
    public static int SayOutTime = 8;
    /// <summary>
    /// Sample position reached by the microphone at the last StopRecord; PlayRecord treats 0 or
    /// less as no recording.
    /// </summary>
    int RecordPosition;
    /// <summary>
    /// Stops the lost-network alert from being raised twice; cleared when the network returns or
    /// the user cancels the alert.
    /// </summary>
    private bool ReNetTipShowed;
    private bool isFinshed;
    private PermissionTipData permissionData;
    /// <summary>
    /// Answer as sent to the scoring call, set in StopRecord: underscores become spaces and one
    /// trailing . ! or ? is dropped.
    /// </summary>
    string word;
    string recordPath;
    string recordFDPath;
    string subPath;
    /// <summary>
    /// Handle of the running IOutTimeCutDown; stopped when a result arrives, before a new one
    /// starts, and in Release.
    /// </summary>
    Coroutine COutTimeCutDown;
    /// <summary>
    /// Polled by IOpenFailTip; PermitCallBackWithHudFail sets it to end that wait.
    /// </summary>
    private bool isFailCallBack;
    [HideInInspector]
    public UnityEngine.AudioClip tipAudioClip;
    /// <summary>
    /// Sets the part type and the temp paths: recordPath receives the trimmed take that is scored,
    /// recordFDPath the amplified copy, subPath is their folder.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        partTpye = PART_TYPE.Say;
        recordPath = Application.persistentDataPath + "/Temp/Record.mp3";
        recordFDPath = Application.persistentDataPath + "/Temp/RecordFD.mp3";
        subPath = Application.persistentDataPath + "/Temp";
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        scriptEnv.Get("Grade", out luaGrade);
        LuaStart();
    }
    void OnEnable()
    {
        // Every listener added here is removed in OnDisable with the same key and signature, so a
        // disabled part gets no record, score or network events.
        UnityFramework.BroadcastManager.AddListener<string>((ushort)MsgType.APK_LUA_RCV, RecordCallback);
        UnityFramework.BroadcastManager.AddListener(EventNames.StartRecord, StartRecord);
        UnityFramework.BroadcastManager.AddListener(EventNames.StopRecord, StopRecord);
        UnityFramework.BroadcastManager.AddListener(EventNames.PlayRecord, PlayRecord);
        UnityFramework.BroadcastManager.AddListener<int>(EventNames.ReceiveScore, ReceiveGrade);
        UnityFramework.BroadcastManager.AddListener<GradeType>(EventNames.SendGrade, SendGrade);
        UnityFramework.BroadcastManager.AddListener(EventNames.PlayNoOperationAudio, PlayNoOperationAudio);
        UnityFramework.BroadcastManager.AddListener<UnityFramework.ENETWORKTYPE, UnityFramework.ENETWORKTYPE>((ushort)UnityFramework.EventDefine.NETWORK_TYPE_CHANGE, NetworkStateChanged);
        UnityFramework.BroadcastManager.AddListener<GradeType>(EventNames.ScoreAni, PlayScoreAni);
    }
    void OnDisable()
    {
        UnityFramework.BroadcastManager.RemoveListener<string>((ushort)MsgType.APK_LUA_RCV, RecordCallback);
        UnityFramework.BroadcastManager.RemoveListener(EventNames.StartRecord, StartRecord);
        UnityFramework.BroadcastManager.RemoveListener(EventNames.StopRecord, StopRecord);
        UnityFramework.BroadcastManager.RemoveListener(EventNames.PlayRecord, PlayRecord);
        UnityFramework.BroadcastManager.RemoveListener<int>(EventNames.ReceiveScore, ReceiveGrade);
        UnityFramework.BroadcastManager.RemoveListener<GradeType>(EventNames.SendGrade, SendGrade);
        UnityFramework.BroadcastManager.RemoveListener(EventNames.PlayNoOperationAudio, PlayNoOperationAudio);
        UnityFramework.BroadcastManager.RemoveListener<UnityFramework.ENETWORKTYPE, UnityFramework.ENETWORKTYPE>((ushort)UnityFramework.EventDefine.NETWORK_TYPE_CHANGE, NetworkStateChanged);
        UnityFramework.BroadcastManager.RemoveListener<GradeType>(EventNames.ScoreAni, PlayScoreAni);
    }


    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void BeginPart(int subjectNum)
    {
        base.BeginPart(subjectNum);
        // Record permission request; StartPermit reads and updates its isget flag.
        permissionData = new PermissionTipData(PermissionManager.Instance.RecordPermit, false);
        // Init runs through TransState before the permission coroutine starts, so the first word
        // card is set while permission may still be pending.
        TransState(StateType.Init);
        StartCoroutine(StartPermit());
    }


    public override void Init()
    {
        // Resets to the first question before SetWordCard reads questionDatas[CurSubject], so at
        // least one question must be loaded.
        CurSubject = 0;
        answerInfo = new AnswerClipInfo();
        ReNetTipShowed = false;
        isFinshed = false;
        SetWordCard();
        base.Init();
    }

    public override void Release()
    {
        base.Release();
        // Frees the audio data of the three clips and drops their references, stops a pending
        // scoring timeout so it cannot broadcast a score later, then closes the SayWithMe UI.
        if (guideStartAudioClip != null)
        {
            guideStartAudioClip.UnloadAudioData();
            guideStartAudioClip = null;
        }
        if (tipAudioClip != null)
        {
            tipAudioClip.UnloadAudioData();
            tipAudioClip = null;
        }
        if (NoOperationAudioClip != null)
        {
            NoOperationAudioClip.UnloadAudioData();
            NoOperationAudioClip = null;
        }
        if (COutTimeCutDown != null)
        {
            StopCoroutine(COutTimeCutDown);
        }
        UnityFramework.UIManager.Instance.CloseUI(UnityFramework.EUITYPE.SayWithMe);
    }
    /// <summary>
    /// Runs the base transition first, then this part's handler. Answer expects a string in
    /// param[0] and Grade a GradeType; the casts throw for any other type.
    /// </summary>
    public override void TransState(StateType stateType, params object[] param)
    {
        base.TransState(stateType, param);
        XMDebug.Log("切换状态", stateType);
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
            case StateType.Answer:
                string s = (string)param[0];
                AnswerTolua(s);
                break;
            case StateType.Switch:
                Switch();
                break;
            case StateType.Finish:
                Finish();
                // Set after Finish; once true, NetworkStateChanged no longer raises the
                // lost-network alert.
                isFinshed = true;
                break;
            case StateType.Grade:
                GradeType gradeType = (GradeType)param[0];
                Grade(gradeType);
                break;
            case StateType.Result:
              
                break;
        }
    }


    public override void Switch()
    {
        base.Switch();
        // Clears the previous question's best take and clip before SetWordCard loads the question
        // at CurSubject, so no score carries over.
        answerInfo = new AnswerClipInfo();
        audioClip = null;
        SetWordCard();
    }

    public void Grade(GradeType grade)
    {
        luaGrade?.Invoke(grade);
    }

    public override void OpenGuideStart()
    {
        base.OpenGuideStart();
        if (guideStartAudioClip)
        {
            // The end callback moves on to the guide tip only when PlaySoundAble allows it.
            UnityFramework.AudioManager.Instance.PlaySound(guideStartAudioClip, false, 1, clip1 =>
            {
                if (PlaySoundAble())
                {
                    GuideStartEnd();
                    UnityFramework.BroadcastManager.Broadcast(EventNames.OpenGuideTip);
                }
            });
        }
    }

    public override void OpenGuideTip(bool operationAble)
    {
        base.OpenGuideTip(operationAble);
        UnityFramework.BroadcastManager.Broadcast(EventNames.OpenGuideTip);
    }

    public override void NoOperation()
    {
        base.NoOperation();
    }

    public override void Operation()
    {
        base.Operation();
        // Any user operation cuts off the no-operation prompt if it is playing.
        if (NoOperationAudioClip != null)
        {
            UnityFramework.AudioManager.Instance.StopSound(NoOperationAudioClip);
        }
    }
    void PlayNoOperationAudio()
    {
        if (NoOperationAudioClip != null)
        {
            UnityFramework.AudioManager.Instance.PlaySound(NoOperationAudioClip);
        }

    }
    /// <summary>
    /// Keeps only a strictly higher score, together with the clip held at that moment. Example:
    /// scores 40, 70, 55 leave grade 70 and the clip current when 70 arrived; a later 70 does not
    /// replace that clip.
    /// </summary>
    void ReceiveGrade(int grade)
    {
        if (grade > answerInfo.grade)
        {
            answerInfo.grade = grade;
            answerInfo.clip = audioClip;
        }
    }

    /// <summary>
    /// Reports the best grade to GradeTotalHandle, saves the answer with Speak and the question's
    /// sub type as knowledge types plus the best clip, then signals readiness for the next
    /// question. With no score received, -1 and a null clip are saved.
    /// </summary>
    protected void SendGrade(GradeType gradeType)
    {
        XMDebug.Log("打分", gradeType);
        GradeTotalHandle?.Invoke(answerInfo.grade);
        SaveAnswer(true, Answer, new EARCHIVE_KNOWLEDGE_TYPE[] { EARCHIVE_KNOWLEDGE_TYPE.Speak, questionDatas[CurSubject].BelongSubType },
            answerInfo.grade, 0, 0, answerInfo.clip);
        SwitchReady();
    }
    /// <summary>
    /// Turns a ScoreAni broadcast into the Grade state, which forwards it to the Lua Grade
    /// function.
    /// </summary>
    void PlayScoreAni(GradeType gradeType)
    {
        TransState(StateType.Grade, gradeType);
    }
    void SetWordCard()
    {
        // Answer is assigned before the Answer transition so AnswerTolua and GetWordCardType both
        // see the new text.
        Answer = questionDatas[CurSubject].CorrectAnswer.Word;
        TransState(StateType.Answer, Answer);
        XMDebug.Log("设置词卡", Answer);
        int index = questionDatas[CurSubject].CorrectIndex;
        WordData wordData = questionDatas[CurSubject].Options[index];
        // Audio and card texture are fetched by callback and broadcast on arrival, which can be
        // after this method returns.
        wordData.GetAudio((data, audio) =>
        {
            UnityFramework.BroadcastManager.Broadcast(EventNames.ReceiveAnswerSentenceAndClip, Answer, audio);
        });
        if (GetWordCardType() == WordCardType.WordCard)
        {
            wordData.GetCard((data1, texture) =>
            {
                UnityFramework.BroadcastManager.Broadcast(EventNames.ReceiveAnswerCard, texture);
            });
        }
    }

    /// <summary>
    /// Classifies Answer by its last character: "Good morning!" is a Sentence, "apple" a WordCard.
    /// The result decides whether a card texture is loaded and how long recording may run.
    /// </summary>
    WordCardType GetWordCardType()
    {
        var t = WordCardType.WordCard;
        if (Answer.EndsWith(".") || Answer.EndsWith("!") || Answer.EndsWith("?"))
        {
            t = WordCardType.Sentence;
        }
        return t;
    }

    /// <summary>
    /// Classifies by spaces in word instead: "ice_cream" becomes "ice cream" and counts as a
    /// Sentence here, while GetWordCardType calls it a WordCard.
    /// </summary>
    WordCardType GetSDKWordCardType()
    {
        var t = WordCardType.WordCard;
        if (word.Contains(" "))
        {
            t = WordCardType.Sentence;
        }
        return t;
    }

    protected override System.Collections.IEnumerator IEPartOver()
    {
        yield return new WaitForSeconds(PartOverTime);
        QuitPart();
    }

    /// <summary>
    /// Handles the device scoring reply; after a timeout it does nothing, otherwise it stops the
    /// timeout first so only one score comes from this take.
    /// </summary>
    void RecordCallback(string value)
    {
        if (isOutTime)
        {
            return;
        }
        if (COutTimeCutDown != null)
        {
            StopCoroutine(COutTimeCutDown);
        }
        XMDebug.Log(value);
        // Without network the payload is not parsed and the no-network score is sent.
        if (!CmdNetStageWarring.CheckNetStage())
        {
            XMDebug.Log("无网19分");
            UnityFramework.BroadcastManager.Broadcast(EventNames.ReceiveScore, NoNetworkSayScoreConst);
        }
        else
        {
            var jsonObj = MiniJSON.jsonDecode(value) as Hashtable;
            if (jsonObj.ContainsKey("score"))
            {
                // Rounds through the "f0" format: 72.6 becomes "73" and then 73. A payload with
                // both score and error broadcasts two scores, and ReceiveGrade keeps the higher.
                double temp = Convert.ToDouble(jsonObj["score"]);
                int score = int.Parse(temp.ToString("f0"));
                UnityFramework.BroadcastManager.Broadcast(EventNames.ReceiveScore, score);
                XMDebug.Log("分数：", score);
            }

            if (jsonObj.ContainsKey("error"))
            {
                var error = jsonObj["error"].ToString();
                XMDebug.Log("错误：", error);
                UnityFramework.BroadcastManager.Broadcast(EventNames.ReceiveScore, SayScoreConst);
            }
        }
    }

    /// <summary>
    /// Without a take, or with an empty one, sends the fallback score and reports playback finished
    /// at once so anything waiting on PlayRecordFinish continues.
    /// </summary>
    void PlayRecord()
    {
        if (audioClip == null)
        {
            Debug.Log("audioClip is null");
            UnityFramework.BroadcastManager.Broadcast(EventNames.ReceiveScore, SayScoreConst);
            UnityFramework.BroadcastManager.Broadcast(EventNames.PlayRecordFinish);
            return;
        }
        if (RecordPosition <= 0)
        {
            Debug.Log("RecordPosition");
            UnityFramework.BroadcastManager.Broadcast(EventNames.ReceiveScore, SayScoreConst);
            UnityFramework.BroadcastManager.Broadcast(EventNames.PlayRecordFinish);
            return;
        }
        UnityFramework.AudioManager.Instance.PlaySound(audioClip, false, 1, clip =>
        {
            if (PlaySoundAble())
            {
                UnityFramework.BroadcastManager.Broadcast(EventNames.PlayRecordFinish);
            }
        });
    }

    void StartRecord()
    {
        XMDebug.Log("StartRecord");

        // With no microphone the fallback score is sent before music is muted or capture starts,
        // so no volume restore is needed.
        if (Microphone.devices.Length == 0)
        {
            Debug.Log("No Record Device!");
            UnityFramework.BroadcastManager.Broadcast(EventNames.ReceiveScore, SayScoreConst);
            return;
        }

        // Music stays muted during capture; every exit of StopRecord restores it when the music
        // switch is on.
        UnityFramework.AudioManager.Instance.SetMusicVolume(0);
        recordTime = GetWordCardType() == WordCardType.WordCard ? 8 : 10;
        // Ends any earlier capture, then starts a non-looping one of recordTime seconds, which
        // stops by itself once the buffer is full.
        Microphone.End(null);
        audioClip = Microphone.Start(null, false, recordTime, Frequency);
        // Input handling stays off until StopRecord has trimmed the take; isOutTime is cleared so
        // the coming result is accepted.
        SetHandelAble(false);
        isOutTime = false;
    }
    void StopRecord()
    {
        Debug.Log("StopRecord");
        // When capture already ended, for example because the buffer filled, only the volume is
        // restored and no score is produced here.
        if (!Microphone.IsRecording(null))
        {
            XMDebug.Log("Microphone.IsRecording", Microphone.IsRecording(null));
            if (ProxyPlayer.Instance.MusicSwitch)
            {
                UnityFramework.AudioManager.Instance.SetMusicVolume(1);
            }
            return;
        }
        // Example at 16000 Hz: stopping after 2.5 s gives 40000 of the 128000 samples of an
        // 8-second buffer.
        RecordPosition = Microphone.GetPosition(null);
        if (RecordPosition <= 0)
        {
            XMDebug.Log("录音长度为0");
            UnityFramework.BroadcastManager.Broadcast(EventNames.ReceiveScore, SayScoreConst);
            if (ProxyPlayer.Instance.MusicSwitch)
            {
                UnityFramework.AudioManager.Instance.SetMusicVolume(1);
            }
            return;
        }
        try
        {
            Microphone.End(null);//提前结束，这样取得的录音结果不会出现杂音

            // Copies just the first RecordPosition frames into a new clip of that length, dropping
            // the unrecorded tail of the buffer.
            float[] oldData = new float[audioClip.samples * audioClip.channels];
            audioClip.GetData(oldData, 0);

            float[] newData = new float[RecordPosition * audioClip.channels];
            for (int i = 0; i < newData.Length; i++)
            {
                newData[i] = oldData[i];
            }
            audioClip = AudioClip.Create(audioClip.name, RecordPosition, audioClip.channels, audioClip.frequency, false);
            audioClip.SetData(newData, 0);
            SetHandelAble(true);
            // Example: "Good_morning!" becomes "Good morning".
            word = Answer.Replace("_", " ");//移除下划线
            if (word.EndsWith(".") || word.EndsWith("!") || word.EndsWith("?"))
            {
                word = word.Remove(word.Length - 1, 1);
            }
            if (!Directory.Exists(subPath))
            {
                Directory.CreateDirectory(subPath);
            }
            // Saving also starts scoring; the timeout starts afterwards, giving the reply
            // SayOutTime seconds before the timeout score is sent.
            Mp3FromClip(recordPath, audioClip, true);
            if (COutTimeCutDown != null)
            {
                StopCoroutine(COutTimeCutDown);
            }
            COutTimeCutDown = StartCoroutine(IOutTimeCutDown());
        }
        catch (System.Exception e)
        {
            //录音失败，保存失败，一般是没有开启麦克风权限导致的
            XMDebug.Log("保存录音出错19分");
            // Any failure while trimming, saving or starting scoring sends the fallback score, and
            // the timeout is not started.
            Debug.Log(e.ToString());
            UnityFramework.BroadcastManager.Broadcast(EventNames.ReceiveScore, SayScoreConst);
        }
        finally
        {
            // Runs on success and failure alike, so music never stays muted after a completed
            // stop.
            if (ProxyPlayer.Instance.MusicSwitch)
            {
                UnityFramework.AudioManager.Instance.SetMusicVolume(1);
            }
        }
    }


    /// <summary>
    /// 放大声音、过滤噪音
    /// </summary>
    /// <param name="orgClip"></param>
    /// <param name="maxValue"></param>
    /// <param name="filterValue"></param>
    /// <returns></returns>
    AudioClip AmplificationAudio(AudioClip orgClip, float maxValue, float filterValue)
    {
        // Ratio is maxValue over the absolute peak, applied only above filterValue. Example with
        // maxValue 4, peak 0.8 and filter 0.55: ratio 5, a sample of 0.3 stays 0.3 and 0.7 becomes
        // 3.5.
        if (orgClip == null)
        {
            return null;
        }
        //获取原始数据
        float[] orgClipData = new float[orgClip.samples * orgClip.channels];
        orgClip.GetData(orgClipData, 0);
        float clipMaxValue = 0;
        //获取最大值
        for (int i = 0; i < orgClipData.Length; i++)
        {
            float value = System.Math.Abs(orgClipData[i]);
            if (value > clipMaxValue)
            {
                clipMaxValue = value;
            }
        }
        float radio = 1;
        //计算放大倍数
        radio = maxValue / clipMaxValue;

        float[] newClipData = new float[orgClipData.Length];
        //计算处理后的值
        for (int i = 0; i < orgClipData.Length; i++)
        {
            if (System.Math.Abs(orgClipData[i]) <= filterValue)
            {
                newClipData[i] = orgClipData[i];
            }
            else
            {

                newClipData[i] = orgClipData[i] * radio;
            }

        }
        // Takes name, channels and frequency from the audioClip field rather than orgClip; IScore
        // passes that same field, so they match there.
        AudioClip newAudio = AudioClip.Create(audioClip.name, newClipData.Length, audioClip.channels, audioClip.frequency, false);
        newAudio.SetData(newClipData, 0);
        return newAudio;
    }
    /// <summary>
    /// Reads audioClip.samples values and turns each into two bytes of a 16-bit value scaled by
    /// 32767, in the platform's byte order.
    /// </summary>
    byte[] GetClipData()//临时测试
    {
        float[] samples = new float[audioClip.samples];
        audioClip.GetData(samples, 0);
        byte[] outData = new byte[samples.Length * 2];
        int rescaleFactor = 32767; //to convert float to Int16
        for (int i = 0; i < samples.Length; i++)
        {
            byte[] btyeArray = BitConverter.GetBytes((short)(samples[i] * rescaleFactor));
            outData[i * 2] = btyeArray[0];
            outData[i * 2 + 1] = btyeArray[1];
        }

        if (outData == null || outData.Length <= 0)
        {
            return null;
        }
        return outData;
    }
    /// <summary>
    /// Scales each float by 32767 and truncates to 16 bits (0.5 gives 16383), packs two bytes per
    /// sample in the platform's byte order, and streams them through a LAME writer declared as
    /// Frequency, BitRate and one channel with the ABR_64 preset.
    /// </summary>
    public void Mp3FromClip(string Mp3location, AudioClip clip, bool scoreAble = false)//保存为mp3
    {
        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);

        short[] intData = new short[samples.Length];
        //converting in 2 float[] steps to Int16[], //then Int16[] to Byte[]

        Byte[] bytesData = new Byte[samples.Length * 2];
        //bytesData array is twice the size of
        //dataSource array because a float converted in Int16 is 2 bytes.

        int rescaleFactor = 32767; //to convert float to Int16

        for (int i = 0; i < samples.Length; i++)
        {
            intData[i] = (short)(samples[i] * rescaleFactor);
            Byte[] byteArr = new Byte[2];
            byteArr = BitConverter.GetBytes(intData[i]);
            byteArr.CopyTo(bytesData, i * 2);
        }
        MemoryStream stream = new MemoryStream(bytesData);
        using (var writer = new NAudio.Lame.LameMP3FileWriter(Mp3location, new NAudio.Wave.WZT.WaveFormat(Frequency, BitRate, 1), NAudio.Lame.LAMEPreset.ABR_64))
        {
            stream.CopyTo(writer);
            if (scoreAble)
            {
                // StartCoroutine runs IScore up to its first yield right away, so the amplified
                // copy is written and audioClip replaced before this writer is disposed; the
                // device call follows 0.1 s later.
                StartCoroutine(IScore(Mp3location));
            }
        }
    }

    /// <summary>
    /// 开始评分（放声，快放声）
    /// </summary>
    /// <param name="Mp3location"></param>
    /// <returns></returns>
    IEnumerator IScore(string Mp3location)
    {
        //首先滤波处理
        audioClip = AmplificationAudio(audioClip, 4, FilterValue);
        // audioClip now holds the amplified clip, which ReceiveGrade stores for saving, while the
        // device call below still gets Mp3location, the unamplified take.
        Mp3FromClip(recordFDPath, audioClip, false);
        yield return new WaitForSeconds(0.1f);
        // Sends the normalized word, the SDK card type as an int, strictness 1 and the file path;
        // RecordCallback, listening on APK_LUA_RCV, handles the reply.
        UnityFramework.DeviceEventHandle.Instance.CallFunction("Record", word, (int)GetSDKWordCardType(), 1f, Mp3location);
        XMDebug.Log("知识点:" + word, "知识点类型:" + GetSDKWordCardType(), "苛刻指数:" + 1);
    }

    IEnumerator TestRecord()
    {
        // Random.Range with ints excludes the upper bound, so this waits 1 to 9 seconds and sends
        // a score of 0 to 99, with the same timeout checks as RecordCallback.
        yield return new WaitForSeconds(UnityEngine.Random.Range(1, 10));
        if (isOutTime)
        {
            yield break;
        }
        if (COutTimeCutDown != null)
        {
            StopCoroutine(COutTimeCutDown);
        }
        int Endscore = UnityEngine.Random.Range(0, 100);
        UnityFramework.BroadcastManager.Broadcast(EventNames.ReceiveScore, Endscore);
    }
    /// <summary>
    /// 评分超时倒计时
    /// </summary>
    /// <returns></returns>
    IEnumerator IOutTimeCutDown()
    {
        // After SayOutTime seconds, sends the timeout score once and sets isOutTime so a late
        // device reply is dropped.
        yield return new WaitForSeconds(SayOutTime);
        XMDebug.LogError("评分超时");
        if (!isOutTime)
        {
            isOutTime = true;
            UnityFramework.BroadcastManager.Broadcast(EventNames.ReceiveScore, OutTimeSayScoreConst);
        }
    }

    /// <summary>
    /// Every path ends in IntoScene: directly when permission is held, after the Android request
    /// when it is granted, or from the fail tip callback when refused. The first two then raise the
    /// network alert when offline.
    /// </summary>
    IEnumerator StartPermit()
    {
        yield return new UnityEngine.WaitForEndOfFrame();
        if (PermissionManager.Instance.CheckPermission(permissionData.permissions))
        {
            permissionData.isget = true;
            TransState(StateType.IntoScene);

            if (UnityFramework.DeviceManager.Instance.CheckNetworkState() == UnityFramework.ENETWORKTYPE.ENETWORK_NONE)
            {
                CheckNetStage();
            }
        }
        else
        {
            yield return StartCoroutine(permissionData.AskAndroidPermit());
            if (permissionData.isget)
            {
                TransState(StateType.IntoScene);

                if (UnityFramework.DeviceManager.Instance.CheckNetworkState() == UnityFramework.ENETWORKTYPE.ENETWORK_NONE)
                {
                    CheckNetStage();
                }
            }
            else
            {
                //没有权限，强行开始游戏
                Debug.Log("--------------权限授权失败，开启失败授权弹窗" + permissionData.permissions[0]);
                // Yielded inside this coroutine, so StartPermit finishes only after the fail tip
                // has answered.
                yield return IOpenFailTip(permissionData);
            }
        }
    }

    IEnumerator IOpenFailTip(PermissionTipData _permissionTipData)
    {
        // Polls each fixed update until PermitCallBackWithHudFail sets the flag.
        var waitFor = new WaitForFixedUpdate();
        isFailCallBack = false;
        UnityFramework.UIManager.Instance.OpenUI(UnityFramework.EUITYPE.PermitFailTip, (ui) =>
        {
            ((UIPermitFailTip)ui).SetFailPermit(_permissionTipData, PermitCallBackWithHudFail);
        });

        //等待弹窗返回
        while (!isFailCallBack)
        {
            yield return waitFor;
        }
    }

    /// <summary>
    /// Enters the scene whatever bo is, then checks the network the same way StartPermit does.
    /// </summary>
    void PermitCallBackWithHudFail(bool bo)
    {
        isFailCallBack = true;
        TransState(StateType.IntoScene);
        if (UnityFramework.DeviceManager.Instance.CheckNetworkState() == UnityFramework.ENETWORKTYPE.ENETWORK_NONE)
        {
            CheckNetStage();
        }
    }
    /// <summary>
    /// Losing the network raises the alert once per outage unless the part is finished; getting it
    /// back from none closes the alert and resumes the game.
    /// </summary>
    void NetworkStateChanged(UnityFramework.ENETWORKTYPE lastStage, UnityFramework.ENETWORKTYPE currentType)
    {
        XMDebug.Log(new object[] { "网络变化了", "上次的网络", lastStage, "当前的网络", currentType });
        if (currentType == UnityFramework.ENETWORKTYPE.ENETWORK_NONE)
        {
            if (!ReNetTipShowed && !isFinshed)
            {
                CheckNetStage();
                ReNetTipShowed = true;
            }
        }
        if (lastStage == UnityFramework.ENETWORKTYPE.ENETWORK_NONE)
        {
            if (currentType != UnityFramework.ENETWORKTYPE.ENETWORK_NONE)
            {
                UnityFramework.UIManager.Instance.CloseUI(UnityFramework.EUITYPE.Alert);
                // Restores normal time in case the alert's closeHandler had set it to 0.
                Time.timeScale = 1;
                ReNetTipShowed = false;
                //网络中断，由UIGameBoard发送回调
                UnityFramework.BroadcastManager.Broadcast(EventNames.GameStateChange, true);
            }
        }
    }
    /// <summary>
    /// Does not set ReNetTipShowed itself; only NetworkStateChanged does, after calling this. While
    /// the video guide plays it returns without any alert.
    /// </summary>
    void CheckNetStage()
    {
        if (ReNetTipShowed)
        {
            return;
        }
        XMDebug.Log("网络中断 >>>>>>");

        if (UIVideoGuide.VideoGuidePlaying)
        {
            XMDebug.Log("正在播放视频引导，播放结束后在判断一下是否有网络");
            return;
        }
        // Broadcasts the pause before showing the alert; the cancel button and a network return
        // undo it with a true broadcast.
        UnityFramework.BroadcastManager.Broadcast(EventNames.GameStateChange, false);

        Time.timeScale = 1;

        Alert.Show("网络中断，是否重新连接？"
            , "语音练习环节会进行录音并智能评分\n如网络中断，评分体验会不佳哦~"
            , new System.Collections.Generic.List<AlertBtnInfo>()
            {
            new AlertBtnInfo("取消"
            , () =>
            {
                Time.timeScale = 1;
                ReNetTipShowed = false;
                UnityFramework.BroadcastManager.Broadcast(EventNames.GameStateChange, true);
            })
            ,
            new AlertBtnInfo("重试",()=>
            {
                // Retry only closes the alert and resumes when the device reports a network;
                // otherwise this handler does nothing.
                if (UnityFramework.DeviceManager.Instance.CheckNetworkState() != UnityFramework.ENETWORKTYPE.ENETWORK_NONE)
                {
                    UnityFramework.UIManager.Instance.CloseUI(UnityFramework.EUITYPE.Alert);
                    Time.timeScale = 1;
                    ReNetTipShowed = false;
                    //网络中断，由UIGameBoard发送回调
                    UnityFramework.BroadcastManager.Broadcast(EventNames.GameStateChange, true);
                }
            },false)
            },closeHandler:()=>
            {
                // The closeHandler stops time with timeScale 0, and closeable:false is passed for
                // the alert.
                Time.timeScale = 0;
            },closeable:false);
    }
}
