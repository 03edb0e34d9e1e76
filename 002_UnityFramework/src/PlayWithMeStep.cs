/*
 * Runs a word quiz step made of questionDatas: the learner selects an option through the UI, the
 * choice is compared with the current question's correct word, and audio feedback then leads to a
 * retry, the next question or the end of the step. The UI reaches the step only through
 * BroadcastManager messages for select, submit and replay, and Lua functions from scriptEnv
 * receive each result and the max-error event. BeginStep opens the UI and transitions to Init and
 * IntoScene. ReceiveAnswer ends in either a retry or ISwitch, which moves through OutofScene,
 * Switch and IntoScene for each question and to Finish after the last one. Each audio callback
 * checks PlaySoundAble before taking the next step, and clips loaded asynchronously during
 * InitData are released in Release.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityFramework;
using UnityEngine.UI;

[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class PlayWithMeStep : StepBase
{
    /// <summary>
    /// Decides which tip clips are loaded, whether the option buttons get full word cards or only
    /// word data, and which guide flow OpenGuideTip follows.
    /// </summary>
    public OptionType optionType;

    /// <summary>
    /// Read from scriptEnv in Start; Result and MaxErrorToDo skip the call when these are null.
    /// </summary>
    private Action<bool> luaResult;
    private Action luaMaxError;

    /// <summary>
    /// Zero-based index into questionDatas for the question on screen; ISwitch increments it past
    /// the last index before Finish.
    /// </summary>
    public int CurSubject { get; private set; }
    public string Answer { get; private set; }
    /// <summary>
    /// Wrong answers on the current question only; Switch resets it, and in Study or Experience it
    /// is compared with MaxErrorCout, set to 3 in InitData.
    /// </summary>
    public int ErrorCout { get; private set; }
    public int MaxErrorCout { get; private set; }
    /// <summary>
    /// Used by CalculateScore as the index into the score range table, so it runs from 0 to
    /// questionDatas.Length.
    /// </summary>
    public int CorrectSubjectCout { get; private set; }

    /// <summary>
    /// LoadWordCard fills button i from Options[i], so every question needs at least as many
    /// options as there are buttons.
    /// </summary>
    public OptionButton[] optionButtons;
    public RawImage wordCardImage;
    public QuestionData[] questionDatas;

    // res
    private string selectAnswer;

    // 错误反馈后的等待时间
    private float errorWaitTime;

    // for loadres
    private float _needLoadResCount;
    /// <summary>
    /// Counts the buttons already read out in the Sound guide, so it is also the index of the next
    /// button to read.
    /// </summary>
    private int SoundGuideCount;
    /// <summary>
    /// True while the Sound guide chain is running; SelectAnswer clears it, and the chain stops at
    /// its next call.
    /// </summary>
    private bool SoundOnGudie;
    /// <summary>
    /// Makes the general Sound tip clip play only once, on the first question.
    /// </summary>
    private bool SoundCommonGuide;

    // 点击音频按钮是否可以重播
    private bool RePlaySoundable;
    private AudioClip correctAudioClip;
    private AudioClip errorAudioClip;
    /// <summary>
    /// Played before the correct word when the learner reaches MaxErrorCout.
    /// </summary>
    private AudioClip errorAnswersAudioClip;
    private AudioClip tipAudioClip;
    private AudioClip tipAudioClip2;
    /// <summary>
    /// Audio of the current correct word, assigned by the GetAudio callback in LoadWordCard.
    /// </summary>
    private AudioClip answerAudioClip;

    /// <summary>
    /// Seconds ISwitch waits before OutofScene; SwitchTime is the wait after it, before Switch or
    /// Finish.
    /// </summary>
    public float OutofSceneTime = 2f;
    public float SwitchTime = 2f;

    /// <summary>
    /// gameType is assigned before base.Start runs; the three listeners registered below are
    /// removed in OnDestroy with the same method groups.
    /// </summary>
    public override void Start()
    {
        gameType = ETOPICSTEP_TYPE.PlayWithMe;
        base.Start();
        scriptEnv.Get("Result", out luaResult);
        scriptEnv.Get("MaxErrorToDo", out luaMaxError);

        BroadcastManager.AddListener((ushort)LocalMessage.PLAY_ANSWER, PlaySound);
        BroadcastManager.AddListener<string>((ushort)LocalMessage.PLAY_SELECTANSWER, SelectAnswer);
        BroadcastManager.AddListener((ushort)LocalMessage.PLAY_SUBMIT, SubmitAnswer);
        LuaStart();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Stops any pending ISwitch, IDoError or load coroutine so it does not keep driving a
        // destroyed step.
        StopAllCoroutines();
        BroadcastManager.RemoveListener((ushort)LocalMessage.PLAY_ANSWER, PlaySound);
        BroadcastManager.RemoveListener<string>((ushort)LocalMessage.PLAY_SELECTANSWER, SelectAnswer);
        BroadcastManager.RemoveListener((ushort)LocalMessage.PLAY_SUBMIT, SubmitAnswer);
    }

    public override void BeginStep()
    {
        base.BeginStep();

        //OpenUI
        UIIntent intent = new UIIntent(EUITYPE.PlayWithMe);
        intent.PutExtra("isSpecialProgress", isSpecialProgress);
        intent.PutExtra("optionType", optionType);
        // CurSubject goes to the UI zero-based here, while PLAY_UpdateQuestion later sends
        // CurSubject + 1.
        intent.PutExtra("CurSubject", CurSubject);
        intent.PutExtra("SubjectLen", questionDatas.Length);
        intent.PutExtra("HadPassed", HadPassed);
        intent.PutExtra("stepType", stepType);
        intent.PutExtra("stepId", StepId);
        intent.PutExtra("StepGroup", StepGroup);
        UIManager.Instance.OpenUI(intent);
        TransState(StateType.Init);
        TransState(StateType.IntoScene);
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    protected override void InitData()
    {
        // SetAnswer and LoadWordCard index questionDatas[0] straight away, so GetQuestionData must
        // return at least one question; the tip and feedback clips stay null until
        // LoadStepTipAudioPrepare finishes.
        questionDatas = GetQuestionData();
        CurSubject = 0;
        ErrorCout = 0;
        MaxErrorCout = 3;
        CorrectSubjectCout = 0;
        selectAnswer = string.Empty;
        errorWaitTime = 0f;
        RePlaySoundable = false;
        SetAnswer();
        LoadWordCard();
        StartCoroutine(LoadStepTipAudioPrepare());
    }

    public override void Release()
    {
        base.Release();

        // Unloads the audio data of each held clip and clears the reference before closing the UI.
        if (guideStartAudioClip)
        {
            guideStartAudioClip.UnloadAudioData();
            guideStartAudioClip = null;
        }

        if (correctAudioClip)
        {
            correctAudioClip.UnloadAudioData();
            correctAudioClip = null;
        }

        if (errorAudioClip)
        {
            errorAudioClip.UnloadAudioData();
            errorAudioClip = null;
        }

        if (tipAudioClip)
        {
            tipAudioClip.UnloadAudioData();
            tipAudioClip = null;
        }

        if (tipAudioClip2)
        {
            tipAudioClip2.UnloadAudioData();
            tipAudioClip2 = null;
        }

        if (answerAudioClip)
        {
            answerAudioClip.UnloadAudioData();
            answerAudioClip = null;
        }

        UIManager.Instance.CloseUI(EUITYPE.PlayWithMe);
    }

    /// <summary>
    /// 状态转换
    /// </summary>
    public override void TransState(StateType stateType, params object[] param)
    {
        // Base handling runs before the new state is stored and acted on.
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
            case StateType.Result:
                {
                    // The Result state needs a bool in param[0]; the cast throws on a missing or
                    // non-bool value.
                    bool result = (bool)param[0];
                    Result(result);
                }
                break;
            case StateType.Finish:
                // The archive is saved before Finish runs.
                SaveArchive();
                Finish();
                break;
        }
    }

    public override void Switch()
    {
        base.Switch();
        // Clears the per-question state before advancing, so a retry count or pending selection
        // never carries over to the next question.
        selectAnswer = string.Empty;
        errorWaitTime = 0f;
        ErrorCout = 0;
        CurSubject++;
        SetAnswer();
        LoadWordCard();
        // Sends a one-based question number; after the first question CurSubject is 1, so the UI
        // gets 2 of questionDatas.Length.
        BroadcastManager.Broadcast((ushort)LocalMessage.PLAY_UpdateQuestion, CurSubject + 1, questionDatas.Length);
    }

    /// <summary>
    /// 回答正确错误
    /// </summary>
    /// <param name="result">If set to <c>true</c>,回答是否正确.</param>
    public void Result(bool result)
    {
        if (luaResult != null)
        {
            luaResult(result);
        }
    }

    private void MaxErrorToDo()
    {
        if (luaMaxError != null)
        {
            luaMaxError();
        }
    }

    // #region 引导
    public override void OpenGuideStart()
    {
        // With no start clip nothing follows; otherwise the tip opens with operation allowed once
        // the clip ends and PlaySoundAble holds.
        base.OpenGuideStart();
        if (guideStartAudioClip)
            AudioManager.Instance.PlaySound(guideStartAudioClip, false, 1, clip1 =>
            {
                if (PlaySoundAble())
                {
                    OpenGuideTip(true);
                }
            });
    }

    /// <summary>
    /// Reads the option words one after another: each call removes the previous button's highlight,
    /// highlights this one and plays its word, and the clip callback either calls itself with the
    /// next button or, after the last, reopens input and clears highlights. With 3 buttons, the
    /// counts after each call are 1, 2 and 3, and 3 ends the chain.
    /// </summary>
    private void SoundGudie(bool operationAble, OptionButton optionButton)
    {
        if (!SoundOnGudie)
        {
            // Stopped chain: the count is reset and every highlight is cleared.
            SoundGuideCount = 0;
            BroadcastManager.Broadcast((ushort)LocalMessage.HIGHLIGHT, (null as OptionButton), false);
            return;
        }

        if (SoundGuideCount > 0)
        {
            BroadcastManager.Broadcast((ushort)LocalMessage.HIGHLIGHT, optionButtons[SoundGuideCount - 1], false);
        }

        SoundGuideCount = SoundGuideCount + 1; // 这一句一定要放在SoundGudie前，SoundGudie不调的话这一句也不会调
        BroadcastManager.Broadcast((ushort)LocalMessage.HIGHLIGHT, optionButton, true);
        AudioManager.Instance.PlaySound(optionButton.wordAudio, false, 1, clip =>
        {
            // The incremented count is compared with the button count, so the last button ends the
            // chain instead of recursing.
            if (SoundGuideCount >= optionButtons.Length)
            {
                if (PlaySoundAble())
                {
                    // Study and Experience reopen input only while errors stay below MaxErrorCout;
                    // Review reopens whenever operationAble is set.
                    if (stepType == STEP_TYPE.Study || stepType == STEP_TYPE.Experience)
                    {
                        if (ErrorCout < MaxErrorCout)
                        {
                            if (operationAble)
                            {
                                SetHandelAble(true);
                            }
                        }
                    }
                    else if (stepType == STEP_TYPE.Review)
                    {
                        if (operationAble)
                        {
                            SetHandelAble(true);
                        }
                    }

                    // If the learner still has not acted, NoOperationCutDown is started and the
                    // guide mode ends.
                    if (!isOperation)
                    {
                        NoOperationCutDown();
                        SoundOnGudie = false;
                    }

                    BroadcastManager.Broadcast((ushort)LocalMessage.HIGHLIGHT, (null as OptionButton), false);
                }
            }
            else
            {
                SoundGudie(operationAble, optionButtons[SoundGuideCount]);
            }
        });
    }


    public override void OpenGuideTip(bool operationAble)
    {
        base.OpenGuideTip(operationAble);

        // Choose and Sound pick tipAudioClip or tipAudioClip2 at random, since the integer
        // Random.Range(0, 2) returns 0 or 1; Drag always uses tipAudioClip.
        AudioClip tipAudio;
        if (optionType == OptionType.Choose || optionType == OptionType.Sound)
        {
            tipAudio = UnityEngine.Random.Range(0, 2) == 0 ? tipAudioClip : tipAudioClip2;
        }
        else
        {
            tipAudio = tipAudioClip;
        }

        // Shared ending: plays the correct word, unloads that clip's audio data, allows replay and
        // reopens input by the same stepType rules as SoundGudie.
        Action<AudioClip> answerAudioClipAtion = (audioClip) =>
        {
            AudioManager.Instance.PlaySound(answerAudioClip, false, 1, 
                clip => // 卡片正确单词引导声音
            {
                RePlaySoundable = true;
                clip.UnloadAudioData();
                if (PlaySoundAble())
                {
                    if (stepType == STEP_TYPE.Study || stepType == STEP_TYPE.Experience)
                    {
                        if (ErrorCout < MaxErrorCout)
                        {
                            if (operationAble)
                            {
                                SetHandelAble(true);
                            }
                        }
                    }
                    else if (stepType == STEP_TYPE.Review)
                    {
                        if (operationAble)
                        {
                            SetHandelAble(true);
                        }
                    }

                    if (!isOperation)
                    {
                        NoOperationCutDown();
                    }
                }
            });
        };


        if (optionType == OptionType.Sound)
        {
            // On the first question the general tip plays once before the walk-through; later
            // questions start the walk-through at once.
            if (CurSubject == 0 && !SoundCommonGuide)
            {
                SoundCommonGuide = true;
                AudioManager.Instance.PlaySound(tipAudio, false, 1, clip2 => // 项目引导声音
                {
                    if (PlaySoundAble())
                    {
                        if (optionButtons.Length > 0)
                        {
                            SoundGuideCount = 0;
                            SoundOnGudie = true;
                            SoundGudie(true, optionButtons[0]);
                        }

                        // Input opens as soon as the walk-through starts, so the learner can
                        // answer while words are still being read; SelectAnswer then stops the
                        // chain.
                        SetHandelAble(true);
                    }
                });
            }
            else
            {
                if (optionButtons.Length > 0)
                {
                    SoundGuideCount = 0;
                    SoundOnGudie = true;
                    SoundGudie(true, optionButtons[0]);
                }

                SetHandelAble(true);
            }
        }
        else
        {
            // The tip clip plays on the first question or while the learner has not acted yet;
            // otherwise only the correct word is played.
            if (CurSubject == 0 || !isOperation)
            {
                AudioManager.Instance.PlaySound(tipAudio, false, 1, clip2 => // 项目引导声音
                {
                    if (PlaySoundAble())
                    {
                        if (!isOperation)
                        {
                            answerAudioClipAtion?.Invoke(null);
                        }
                        else
                        {
                            // If the learner acted during the tip, only replay is enabled and the
                            // word audio is skipped.
                            RePlaySoundable = true;
                        }
                    }
                });
            }
            else
            {
                answerAudioClipAtion?.Invoke(null);
            }
        }
    }

    private void PlaySound()
    {
        // Replay through PLAY_ANSWER is ignored while feedback runs, because ReceiveAnswer clears
        // RePlaySoundable.
        if (RePlaySoundable)
        {
            AudioManager.Instance.PlaySound(answerAudioClip);
        }
    }

    protected override void Operation()
    {
        base.Operation();
        // Any learner action cuts off a tip clip that is still playing.
        if (tipAudioClip)
            AudioManager.Instance.StopSound(tipAudioClip);
        if (tipAudioClip2)
            AudioManager.Instance.StopSound(tipAudioClip2);
    }

    protected override void NoOperation()
    {
        base.NoOperation();
        if (!isOperation)
        {
            RePlaySoundable = false;
            // Passing false keeps the word-audio ending and the end of the walk-through from
            // reopening input; the Sound branch of OpenGuideTip still enables input directly.
            OpenGuideTip(false);
        }
    }
    // endregion

    private void SelectAnswer(string str)
    {
        // Stores the choice until submit and stops the Sound guide chain.
        selectAnswer = str;
        SoundOnGudie = false;
    }

    private void SubmitAnswer()
    {
        
        // An empty selection only logs an error and leaves all state unchanged.
        if (string.IsNullOrEmpty(selectAnswer))
        {
            Debug.LogError("请选择一个答案！");
        }
        else
        {
           ReceiveAnswer(selectAnswer);
        }
    }
    
    public void ReceiveAnswer(string value)
    {
        // 执行答对答错逻辑
        RePlaySoundable = false;
        // Input and replay are turned off first so no second answer or replay can start during
        // feedback.
        SetHandelAble(false);
        bool result = CheckAnswer(value);
        if (!result)
        {
            ErrorCout++;
        }
        else
        {
            EARCHIVE_KNOWLEDGE_TYPE[] types =
            {
                questionDatas[CurSubject].BelongType,
                questionDatas[CurSubject].BelongSubType,
            };
            // ErrorCout holds the wrong tries made before success, for example 2 when the third
            // try is right.
            SaveAnswer(true, Answer, types, 0, MaxErrorCout, ErrorCout);
            CorrectSubjectCout++;
        }

        XMDebug.Log("选择", result ? "正确" : "错误");

        // Lua is notified through the Result state before any feedback audio plays.
        TransState(StateType.Result, result);

        AudioManager.Instance.PlaySound(result ? correctAudioClip : errorAudioClip, false, 1, clip1 =>
        {
            if (PlaySoundAble())
            {
                if (result)
                {
                    if (PlaySoundAble())
                    {
                        AudioManager.Instance.PlaySound(answerAudioClip, false, 1, clip2 => // 卡片正确单词引导声音
                        {
                            clip2.UnloadAudioData();
                            if (PlaySoundAble())
                            {
                                SwitchReady();
                            }
                        });
                    }
                }
                else
                {
                    // Wrong answers wait errorWaitTime after the error clip before IDoError
                    // decides between retry and reveal.
                    StartCoroutine(IDoError());
                }
            }
        });
    }

    /// <summary>
    /// 回答错误
    /// </summary>
    IEnumerator IDoError()
    {
        yield return new WaitForSeconds(errorWaitTime);
        // In Study or Experience, reaching MaxErrorCout saves a failure, plays the answer-is clip
        // and the correct word, then calls the Lua hook and moves on; below the limit, replay and
        // input reopen for another try.
        if (stepType == STEP_TYPE.Study || stepType == STEP_TYPE.Experience)
        {
            if (ErrorCout >= MaxErrorCout)
            {
                EARCHIVE_KNOWLEDGE_TYPE[] types =
                {
                    questionDatas[CurSubject].BelongType,
                    questionDatas[CurSubject].BelongSubType,
                };
                SaveAnswer(false, Answer, types, 0, MaxErrorCout, ErrorCout);
                AudioManager.Instance.PlaySound(errorAnswersAudioClip, false, 1, clip2 => // 答案是
                {
                    if (PlaySoundAble())
                    {
                        AudioManager.Instance.PlaySound(answerAudioClip, false, 1, clip3 => // 卡片正确单词引导声音
                        {
                            clip3.UnloadAudioData();
                            if (PlaySoundAble())
                            {
                                MaxErrorToDo();
                                SwitchReady();
                            }
                        });
                    }
                });
            }
            else
            {
                RePlaySoundable = true;
                SetHandelAble(true);
            }
        }
        else if (stepType == STEP_TYPE.Review)
        {
            // Review allows a single try: any wrong answer is saved as a failure and the step
            // moves on.
            EARCHIVE_KNOWLEDGE_TYPE[] types =
            {
                questionDatas[CurSubject].BelongType,
                questionDatas[CurSubject].BelongSubType,
            };
            SaveAnswer(false, Answer, types, 0, MaxErrorCout, ErrorCout);
            SwitchReady();
        }
    }

    public void SetErrorWaitTime(float time)
    {
        // Makes the total delay from the start of the error clip equal to time; with time 3 and a
        // 1.2 s clip, the wait after the clip is 1.8 s. errorAudioClip must already be loaded.
        if (time > errorAudioClip.length)
        {
            errorWaitTime = time - errorAudioClip.length;
        }
        else
        {
            errorWaitTime = 0f;
        }
    }

    private void SetAnswer()
    {
        // The correct option's Word is the string CheckAnswer compares against.
        Answer = questionDatas[CurSubject].CorrectAnswer.Word;
        XMDebug.Log("设置答案", Answer);
    }

    private bool CheckAnswer(string answer)
    {
        if (string.IsNullOrEmpty(answer))
        {
            Debug.LogError("Answer is null or empty!");
            return false;
        }

        // Ordinal, case-sensitive string equality.
        return Answer == answer;
    }

    private void SwitchReady()
    {
        StartCoroutine(ISwitch());
    }

    IEnumerator ISwitch()
    {
        yield return new WaitForSeconds(OutofSceneTime);
        TransState(StateType.OutofScene);
        yield return new WaitForSeconds(SwitchTime);
        // Not yet on the last question, so the next one is set up and brought in after a further
        // second.
        if (CurSubject < questionDatas.Length - 1)
        {
            TransState(StateType.Switch);
            yield return new WaitForSeconds(1f);
            TransState(StateType.IntoScene);
        }
        else
        {
            // After the last question CurSubject is incremented once more, the update is broadcast
            // and the step transitions to Finish.
            CurSubject++;
            BroadcastManager.Broadcast((ushort)LocalMessage.PLAY_UpdateQuestion, CurSubject + 1, questionDatas.Length);
            TransState(StateType.Finish);
        }

        yield return null;
    }

    protected override void CalculateScore()
    {
        base.CalculateScore();

        // The range table is keyed by the number of questions, and its Range list is indexed by
        // the correct count, so it needs questionDatas.Length + 1 entries.
        if (ConfigurationManager.Instance.scoreRangeDatas.ContainsKey(questionDatas.Length))
        {
            ScoreRange range = ConfigurationManager.Instance.scoreRangeDatas[questionDatas.Length].Range[CorrectSubjectCout];
            XMDebug.Log("本次得分区间", range.start, range.end);
            XMDebug.Log("上一次存档分数", LastArchiveScore);
            // A previous archived score inside the range is kept, so a replay with the same
            // correct count keeps the same score; otherwise a random score in the range is drawn.
            // Example: Range [75, 90] with a last score of 80 keeps 80.
            if (LastArchiveScore >= range.start && LastArchiveScore <= range.end)
            {
                XMDebug.Log("和存档对比分数区间一致");
                stepScore = LastArchiveScore;
            }
            else
            {
                XMDebug.Log("和存档对比分数区间不一致");
                stepScore = UnityEngine.Random.Range(range.start, range.end);
            }

            XMDebug.Log("总得分", stepScore);
        }
        else
        {
            XMDebug.LogError("配置表错误，找不到总题目数据 >>>", questionDatas.Length);
        }
    }

    /// <summary>
    /// 显示小游戏结束
    /// </summary>
    protected override IEnumerator IeShowGameOver()
    {
        yield return base.IeShowGameOver();
        yield return new WaitForSeconds(ShowGameOverTime);
        UmengHandle.Instance.FinishLevel(StepId);
        // Study and Experience always show the game over panel for 8 seconds; Review shows it only
        // on LastQuestion, and FinishStep runs only when PlaySoundAble holds.
        if (PlaySoundAble())
        {
            //正常游戏逻辑
            if (stepType == STEP_TYPE.Study || stepType == STEP_TYPE.Experience)
            {
                UIIntent intent = new UIIntent(EUITYPE.GameOver);
                intent.PutExtra("starBeforeSub", StarBeforeSub);
                intent.PutExtra("score", stepScore);
                intent.PutExtra("stepType", stepType);
                UIManager.Instance.OpenUI(intent);
                yield return new WaitForSeconds(8f);
                UIManager.Instance.CloseUI(EUITYPE.GameOver);
            }
            else if (stepType == STEP_TYPE.Review)
            {
                if (LastQuestion)
                {
                    UIIntent intent = new UIIntent(EUITYPE.GameOver);
                    intent.PutExtra("starBeforeSub", StarBeforeSub);
                    intent.PutExtra("score", stepScore);
                    intent.PutExtra("stepType", stepType);
                    UIManager.Instance.OpenUI(intent);
                    yield return new WaitForSeconds(8f);
                    UIManager.Instance.CloseUI(EUITYPE.GameOver);
                }
            }

            FinishStep();
        }
    }

    private void LoadWordCard()
    {
        int correctIndex = questionDatas[CurSubject].CorrectIndex;
        WordData wordData = questionDatas[CurSubject].Options[correctIndex];
        // answerAudioClip is replaced only when the audio callback runs.
        wordData.GetAudio((data, audio) =>
        {
            answerAudioClip = audio;
        });

        // Non-Sound buttons get full word cards; Sound buttons get only word data, and the single
        // wordCardImage shows the correct word's card.
        if (optionType != OptionType.Sound)
        {
            for (int i = 0; i < optionButtons.Length; i++)
            {
                WordData optionData = questionDatas[CurSubject].Options[i];
                optionButtons[i].SetWordCard(optionData);
            }
        }
        else
        {
            for (int i = 0; i < optionButtons.Length; i++)
            {
                WordData optionData = questionDatas[CurSubject].Options[i];
                optionButtons[i].SetWordData(optionData);
            }

            if (wordCardImage)
                wordData.GetCard((data, texture) => { wordCardImage.texture = texture; });
        }
    }

    /// <summary>
    /// 加载资源
    /// </summary>
    private IEnumerator LoadStepTipAudioPrepare()
    {
        List<string> nameList = new List<string>();
        // The callback reads AssetNameList by position, so this order must match the indices 0 to
        // 4 used there.
        nameList.Add("correct");
        nameList.Add("error");
        nameList.Add("correct_answer");
        if (optionType == OptionType.Choose)
        {
            nameList.Add("Tap_the");
            nameList.Add("Choose_the");
        }
        else if (optionType == OptionType.Drag)
        {
            nameList.Add("Drag_the");
        }
        else if (optionType == OptionType.Sound)
        {
            nameList.Add("Tap_the");
            nameList.Add("Choose_the");
        }

        AssetItem item = new AssetItem("audio/steptip", nameList.ToArray()).SetHotUpdate(true).SetFinishCallBack(
            (asset) =>
            {
                if (asset.AssetStage == EASSETSTAGE.LOAD_DONE)
                {
                    correctAudioClip = (AudioClip) asset.AssetObjectDic[asset.AssetNameList[0]];
                    errorAudioClip = (AudioClip) asset.AssetObjectDic[asset.AssetNameList[1]];
                    errorAnswersAudioClip = (AudioClip) asset.AssetObjectDic[asset.AssetNameList[2]];
                    if (optionType == OptionType.Choose)
                    {
                        tipAudioClip = (AudioClip) asset.AssetObjectDic[asset.AssetNameList[3]];
                        tipAudioClip2 = (AudioClip) asset.AssetObjectDic[asset.AssetNameList[4]];
                    }
                    else if (optionType == OptionType.Drag)
                    {
                        tipAudioClip = (AudioClip) asset.AssetObjectDic[asset.AssetNameList[3]];
                    }
                    else if (optionType == OptionType.Sound)
                    {
                        tipAudioClip = (AudioClip) asset.AssetObjectDic[asset.AssetNameList[3]];
                        tipAudioClip2 = (AudioClip) asset.AssetObjectDic[asset.AssetNameList[4]];
                    }

                    // Only a LOAD_DONE callback decrements the counter that the loop below waits
                    // on.
                    _needLoadResCount--;
                    ResourcesManager.Instance.UnLoad(asset);
                }
            });
        // Incremented before Load, so a callback that fires during Load still brings the counter
        // back to zero.
        _needLoadResCount++;
        ResourcesManager.Instance.Load(item);

        while (_needLoadResCount != 0)
        {
            yield return new WaitForFixedUpdate();
        }

        yield return null;
    }
}
