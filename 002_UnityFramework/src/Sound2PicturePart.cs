/*
 * Runs a listen-and-choose question part: it plays a prompt and the correct word's audio, fills
 * the option buttons from questionDatas, and grades the word the player picks. BeginPart drives
 * TransState through Init and then IntoScene, and both Init and Switch call SetAnswer before
 * LoadWordCard for the current CurSubject. A coroutine loads the shared feedback and prompt clips
 * alongside. ReceiveAnswer saves the result and plays the correct or error clip, then either
 * replays the answer and calls SwitchReady or starts IDoError. The playSoundable flag gates the
 * replay handler: it is cleared while feedback plays and set again once prompt or answer audio
 * ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using DG.Tweening;
using UnityEngine;
using UnityFramework;
using XLua;

/// <summary>
/// 声音 选 图部件
/// </summary>
public class Sound2PicturePart : PartBase
{
    /// <summary>
    /// 选项类型
    /// </summary>
    public OptionType optionType;
    
    /// <summary>
    /// 选项按钮
    /// </summary>
    public OptionButton[] optionButtons;

    /// <summary>
    /// When true, LoadWordCard fetches the answer audio with GetAudio2 instead of GetAudio, and
    /// IsShowWordLab uses it to decide which step IDs show labels.
    /// </summary>
    [Header("拼读规律（如a a apple）")] public bool SpellingRules;

    #region 音频资源相关参数
    // 答对时音效
    private AudioClip correctAudioClip;

    // 答错时音效
    private AudioClip errorAudioClip;

    // 答错时音效
    private AudioClip errorAnswersAudioClip;
    
    // 听音提示配音
    private AudioClip tipAudioClip;

    /// <summary>
    /// Second prompt clip. For Sound and Image option types, OpenGuideTip picks between this clip
    /// and tipAudioClip at random. It is loaded only when optionType is Image.
    /// </summary>
    private AudioClip tipAudioClip2;

    // 答案音频
    private AudioClip answerAudioClip;
    #endregion

    /// <summary>
    /// 允许显示右下角播放音频按钮
    /// </summary>
    [Header("允许显示右下角播放音频按钮")]
    public bool allowShowPlayAudioBtn = true;

    /// <summary>
    /// 完成题目时从路外面传递过来的正确答案
    /// </summary>
    public string Answer { get; private set; }
    
    /// <summary>
    /// 答错次数
    /// </summary>
    public int ErrorCout { get; private set; }
    
    /// <summary>
    /// Error count at which a later correct answer is saved as not a correct operation. Init sets
    /// it to 3.
    /// </summary>
    public int MaxErrorCout { get; private set; }
    
    /// <summary>
    /// 是否可以播放答案配音 
    /// </summary>
    private bool playSoundable = false;

    /// <summary>
    /// 错误动画播放时长
    /// </summary>
    /// <remarks>播放的音频时长 中减去 错误动画时长</remarks>
    private float errorWaitTime = 0;

    /// <summary>
    /// 正在加载中的资源数量
    /// </summary>
    private float _needLoadResCount = 0;

    public override void Awake()
    {
        base.Awake();
        partTpye = PART_TYPE.Sound2Picture;
    }

    public override void Start()
    {
        base.Start();
        LuaStart();
    }

    private void OnEnable()
    {
        // The replay event reaches PlaySound only while the component is enabled, and OnDisable
        // removes the same handler.
        BroadcastManager.AddListener((ushort) EEvents.Sound2PicturePart1PlaySound, PlaySound);
    }

    private void OnDisable()
    {
        BroadcastManager.RemoveListener((ushort) EEvents.Sound2PicturePart1PlaySound, PlaySound);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

    }

    public override void BeginPart(int subjectNum)
    {
        base.BeginPart(subjectNum);
        // Init runs before IntoScene, so the answer and the option cards are set before scene
        // entry starts.
        TransState(StateType.Init);
        TransState(StateType.IntoScene);
    }

    public override void Init()
    {
        errorWaitTime = 0;
        CurSubject = 0;
        ErrorCout = 0;
        MaxErrorCout = 3;
        playSoundable = false;
        ActivePlaySound(allowShowPlayAudioBtn);

        // SetAnswer must come before LoadWordCard because LoadWordCard calls IsShowWordLab, which
        // reads Answer.
        SetAnswer();
        LoadWordCard();

        // The feedback and prompt clips arrive asynchronously and are not awaited here, so they
        // stay unset until the coroutine's load callback runs.
        StartCoroutine(LoadStepTipAudioPrepare());

        base.Init();
    }

    public override void TransState(StateType stateType, params object[] param)
    {
        // The base runs first, then this part's handler. Answer expects a string in param[0] and
        // Result expects a bool, and a missing or wrongly typed argument throws at the cast.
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
                string ans = (string) param[0];
                AnswerTolua(ans);
                break;
            case StateType.Switch:
                Switch();
                break;
            case StateType.Finish:
                Finish();
                break;
            case StateType.Result:
                bool isRight = (bool) param[0];
                Result(isRight);
                break;
        }
    }

    /// <summary>
    /// 接收正确答案 并判断 对错
    /// </summary>
    public void ReceiveAnswer(string value)
    {
        // Input is locked and replay is blocked at once, so a second tap cannot be graded while
        // feedback plays.
        SetHandelAble(false);
        playSoundable = false;

        var right = CheckAnswer(value);
        if (!right)
        {
            ErrorCout++;
        }
        else
        {
            EARCHIVE_KNOWLEDGE_TYPE[] eArchive_Knowledge = new[]
                {EARCHIVE_KNOWLEDGE_TYPE.Listen, questionDatas[CurSubject].BelongSubType};
            bool correctOperation = true;
            // Example: with MaxErrorCout 3, three wrong picks followed by a right one leave
            // ErrorCout at 3. In that case correctOperation is false and CorrectSubjectHandle is
            // skipped, while SaveAnswer still receives 100 and both counts.
            if (ErrorCout >= MaxErrorCout)
            {
                correctOperation = false;
            }
            else
            {
                CorrectSubjectHandle?.Invoke();
            }

            SaveAnswer(correctOperation, Answer, eArchive_Knowledge, 100, MaxErrorCout, ErrorCout);
        }

        XMDebug.Log("选择", right ? "正确" : "错误");
        // 设置状态
        TransState(StateType.Result, right);

        // 播放正确 错误 动画 音效
        AudioManager.Instance.PlaySound(right ? correctAudioClip : errorAudioClip, false, 1, clip1 =>
        {
            // Every step re-checks PlaySoundAble in its completion callback. If playback has been
            // disallowed in the meantime, the chain stops and neither SwitchReady nor IDoError
            // runs.
            if (PlaySoundAble())
            {
                if (right)
                {
                    if (PlaySoundAble())
                    {
                        AudioManager.Instance.PlaySound(answerAudioClip, false, 1, clip2 =>
                        {
                            if (PlaySoundAble())
                            {
                                SwitchReady();
                            }
                        });
                    }
                }
                else
                {
                    if (PlaySoundAble())
                    {
                        // Any earlier error coroutine is stopped first, so only one wait is
                        // pending at a time.
                        if (CO_IDoError != null) StopCoroutine(CO_IDoError);
                        CO_IDoError = StartCoroutine(IDoError());
                    }
                }
            }
        });
    }

    Coroutine CO_IDoError;

    /// <summary>
    /// Waits the extra time left after the error clip, then branches on gameType. Practice steps
    /// give control back and re-enable replay for another try. Review steps save a failure with
    /// score 0 and move on after a single wrong pick. Any other step type does nothing further.
    /// </summary>
    IEnumerator IDoError()
    {
        yield return new WaitForSeconds(errorWaitTime);
        // 再诊断
        if (gameType == ETOPICSTEP_TYPE.PracticeStep)
        {
            playSoundable = true;
            SetHandelAble(true);
        }
        else if (gameType == ETOPICSTEP_TYPE.ReviewStep)
        {
            EARCHIVE_KNOWLEDGE_TYPE[] eArchive_Knowledge = new[]
                {EARCHIVE_KNOWLEDGE_TYPE.Listen, questionDatas[CurSubject].BelongSubType};
            // 记录错误
            SaveAnswer(false, Answer, eArchive_Knowledge, 0, MaxErrorCout, ErrorCout);
            // 直接进行至下一题
            SwitchReady();
        }
    }

    /// <summary>
    /// 设置题目答案
    /// </summary>
    private void SetAnswer()
    {
        Answer = questionDatas[CurSubject].CorrectAnswer.Word;
        TransState(StateType.Answer, Answer);
        // Sentence answers hide the replay button. Other answers show it only when
        // allowShowPlayAudioBtn is set.
        if (Util.GetWordCardType(Answer) == WordCardType.Sentence)
        {
            ActivePlaySound(false);
        }
        else
        {
            ActivePlaySound(allowShowPlayAudioBtn);
        }

        XMDebug.Log("设置答案", Answer);
    }

    /// <summary>
    /// 检查答案 
    /// </summary>
    private bool CheckAnswer(string answer)
    {
        // Null or empty input is logged and graded wrong, so ReceiveAnswer still increments
        // ErrorCout. Otherwise the match is exact and case-sensitive.
        if (string.IsNullOrEmpty(answer))
        {
            Debug.LogError("Answer is null or empty!");
            return false;
        }
        return (Answer == answer);
    }

    /// <summary>
    /// 开场引导
    /// </summary>
    public override void OpenGuideStart()
    {
        base.OpenGuideStart();
        // With an opening clip, the guide tip starts only after that clip finishes and
        // PlaySoundAble allows it. Without one, the tip starts immediately.
        if (guideStartAudioClip)
        {
            AudioManager.Instance.PlaySound(guideStartAudioClip, false, 1, clip1 =>
            {
                if (PlaySoundAble())
                {
                    GuideStartEnd();
                    OpenGuideTip(true);
                }
            });
        }
        else
        {
            if (PlaySoundAble())
            {
                OpenGuideTip(true);
            }
        }
    }

    /// <summary>
    /// 开启引导提示
    /// </summary>
    /// <param name="operationAble">播放完成后是否可以操作</param>
    public override void OpenGuideTip(bool operationAble)
    {
        base.OpenGuideTip(operationAble);
        AudioClip clip;
        if (optionType == OptionType.Sound || optionType== OptionType.Image)
        {
            // Random.Range with int bounds excludes the upper bound, so this yields 0 or 1 and
            // each prompt clip is picked about half the time.
            clip = UnityEngine.Random.Range(0, 2) == 0 ? tipAudioClip : tipAudioClip2;
        }
        else
        {
            clip = tipAudioClip;
        }

        // The spoken prompt comes before the answer audio only on the first question or before the
        // player has operated. In other cases the answer audio plays alone, and sentence answers
        // skip the prompt either way.
        if (CurSubject == 0 || !isOperation)
        {
            if (Util.GetWordCardType(Answer) != WordCardType.Sentence)
            {
                AudioManager.Instance.PlaySound(clip, false, 1, (clip2) =>
                {
                    if (PlaySoundAble())
                    {
                        if (CurSubject == 0)
                        {
                            GuideTipEnd();
                        }

                        AudioManager.Instance.PlaySound(answerAudioClip, false, 1, clip1 =>
                        {
                            // Replay is enabled when the answer audio ends, before the
                            // PlaySoundAble check, so the replay button works even if the rest of
                            // the callback is skipped.
                            playSoundable = true;
                            if (PlaySoundAble())
                            {
                                if (operationAble)
                                {
                                    SetHandelAble(true);
                                }

                                if (!isOperation)
                                {
                                    // While the player has not operated, the idle countdown
                                    // restarts after each prompt, which later leads back into
                                    // NoOperation.
                                    NoOperationCutDownHandle.Invoke();
                                }
                            }
                        });
                    }
                });
            }
            else
            {
                AudioManager.Instance.PlaySound(answerAudioClip, false, 1, clip1 =>
                {
                    playSoundable = true;
                    if (PlaySoundAble())
                    {
                        if (operationAble)
                        {
                            SetHandelAble(true);
                        }

                        if (!isOperation)
                        {
                            NoOperationCutDownHandle.Invoke();
                        }
                    }
                });
            }
        }
        else
        {
            AudioManager.Instance.PlaySound(answerAudioClip, false, 1, clip1 =>
            {
                playSoundable = true;
                if (PlaySoundAble())
                {
                    if (operationAble)
                    {
                        SetHandelAble(true);
                    }

                    if (!isOperation)
                    {
                        NoOperationCutDownHandle.Invoke();
                    }
                }
            });
        }
    }

    /// <summary>
    /// 无操作 执行方法
    /// </summary>
    public override void NoOperation()
    {
        base.NoOperation();
        playSoundable = false;
        // Sentence answers only replay the answer audio and restart the countdown. Word answers
        // rerun OpenGuideTip with operationAble false, so the repeat does not itself re-enable
        // input.
        if (Util.GetWordCardType(Answer) == WordCardType.Sentence)
        {
            AudioManager.Instance.PlaySound(answerAudioClip, false, 1, (clip =>
            {
                playSoundable = true;
                if (PlaySoundAble() && !isOperation)
                {
                    NoOperationCutDownHandle.Invoke();
                }
            }));
        }
        else
        {
            if (!isOperation)
            {
                OpenGuideTip(false);
            }
        }
    }

    /// <summary>
    /// 用户操作 执行方法
    /// </summary>
    public override void Operation()
    {
        base.Operation();
        // Either prompt clip is stopped as soon as the player interacts.
        if (tipAudioClip)
        {
            AudioManager.Instance.StopSound(tipAudioClip);
        }

        if (tipAudioClip2)
        {
            AudioManager.Instance.StopSound(tipAudioClip2);
        }
    }

    public override void Switch()
    {
        base.Switch();
        // Per-question state is reset before the answer and cards are reloaded for the current
        // CurSubject. MaxErrorCout and the loaded feedback clips carry over.
        ErrorCout = 0;
        errorWaitTime = 0;
        playSoundable = false;
        SetAnswer();
        LoadWordCard();
    }

    public override void Release()
    {
        base.Release();
        if (correctAudioClip)
        {
            correctAudioClip.UnloadAudioData();
        }
        if (errorAudioClip)
        {
            errorAudioClip.UnloadAudioData();
        }
        if (errorAnswersAudioClip)
        {
            errorAnswersAudioClip.UnloadAudioData();
        }
        if (tipAudioClip)
        {
            tipAudioClip.UnloadAudioData();
        }
        if (answerAudioClip)
        {
            answerAudioClip.UnloadAudioData();
        }
        // StopAllCoroutines also ends the loading coroutine if it is still polling.
        if (CO_IDoError != null) StopCoroutine(CO_IDoError);
        StopAllCoroutines();
    }

    /// <summary>
    /// 设置错误动画播放时长
    /// </summary>
    /// <param name="time"></param>
    /// <remarks>播放的音频时长 中减去 错误动画时长</remarks>
    public void SetErrorWaitTime(float time)
    {
        // Expects errorAudioClip to be loaded. Example: a 2.5 s error animation with a 1.0 s error
        // clip gives errorWaitTime 1.5, so IDoError waits that long after the clip ends. A time of
        // 0.8 s gives 0.
        if (time > errorAudioClip.length)
        {
            errorWaitTime = time - errorAudioClip.length;
        }
        else
        {
            errorWaitTime = 0;
        }
    }

    /// <summary>
    /// 是否显示卡片下方辅助文本
    /// </summary>
    public bool IsShowWordLab()
    {
        bool flag = false;
        // Matching is by substring, so any ID containing the letter A takes this branch. Labels
        // appear only for single-word answers. Example: StepId A4 with a word answer returns true
        // with SpellingRules off and false with it on. C2-3 with SpellingRules on returns true.
        if (StepId.Contains("A")|| StepId.Contains("C1"))
        {
            if (!SpellingRules && Util.GetWordCardType(Answer) == WordCardType.Word)
            {
                if (StepId.Contains("A3") || StepId.Contains("A4") || StepId.Contains("A5")
                    || StepId.Contains("C1-3") || StepId.Contains("C1-4") || StepId.Contains("C1-5"))
                    flag = true;
            }
        }
        else
        {
            if (SpellingRules && Util.GetWordCardType(Answer) == WordCardType.Word)
            {
                if (StepId.Contains("B2") || StepId.Contains("B3")|| StepId.Contains("C2-2") || StepId.Contains("C2-3"))
                    flag = true;
            }
        }

        return flag;
    }

    void PlaySound()
    {
        // The replay event is ignored while playSoundable is false, for example during feedback
        // audio.
        if (playSoundable)
        {
            AudioManager.Instance.PlaySound(answerAudioClip, false, 1);
        }
    }

    protected override IEnumerator IEPartOver()
    {
        yield return new WaitForSeconds(PartOverTime);
        QuitPart();
    }

    private void LoadWordCard()
    {
        int correctIndex = questionDatas[CurSubject].CorrectIndex;
        WordData correctWordCard = questionDatas[CurSubject].Options[correctIndex];
        if (SpellingRules)
        {
            // The answer clip arrives asynchronously. The this != null check uses Unity's
            // destroyed-object test, so a callback that arrives after destruction does not write
            // the field.
            correctWordCard.GetAudio2((data, audio) =>
            {
                if (this != null)
                {
                    answerAudioClip = audio;
                }
            });
        }
        else
        {
            correctWordCard.GetAudio((data, audio) =>
            {
                if (this != null)
                {
                    answerAudioClip = audio;
                }
            });
        }

        // Buttons are filled by index from Options, so Options needs at least as many entries as
        // optionButtons.
        for (int i = 0; i < optionButtons.Length; i++)
        {
            WordData w = questionDatas[CurSubject].Options[i];
            optionButtons[i].SetWordCard(w);
            optionButtons[i].SetWordTextActive(IsShowWordLab());
        }
    }

    private IEnumerator LoadStepTipAudioPrepare()
    {
        List<string> assetNames = new List<string>();
        assetNames.Add("correct");
        assetNames.Add("error");
        assetNames.Add("correct_answer");
        // Image parts add two prompt names and Drag parts add one, after the three feedback names.
        if (optionType == OptionType.Image)
        {
            assetNames.Add("Tap_the");
            assetNames.Add("Choose_the");
        }
        else if(optionType == OptionType.Drag)
        {
            assetNames.Add("Drag_the");
        }

        AssetItem tipAudioClip = new AssetItem("audio/steptip",
            assetNames.ToArray()).SetHotUpdate(true).SetFinishCallBack((asset) =>
        {
            if (asset.AssetStage == EASSETSTAGE.LOADED)
            {
                // AssetNameList is read by position, matching the order in which names were added
                // to assetNames above.
                correctAudioClip = (AudioClip) asset.AssetObjectDic[asset.AssetNameList[0]];
                errorAudioClip = (AudioClip) asset.AssetObjectDic[asset.AssetNameList[1]];
                errorAnswersAudioClip = (AudioClip) asset.AssetObjectDic[asset.AssetNameList[2]];
                if (optionType == OptionType.Image)
                {
                    // The this. prefix is needed because the local AssetItem shadows the
                    // tipAudioClip field.
                    this.tipAudioClip = (AudioClip) asset.AssetObjectDic[asset.AssetNameList[3]];
                    tipAudioClip2= (AudioClip) asset.AssetObjectDic[asset.AssetNameList[4]];
                }
                else if(optionType == OptionType.Drag)
                {
                    this.tipAudioClip = (AudioClip) asset.AssetObjectDic[asset.AssetNameList[3]];
                }

                // The counter drops only when the asset reaches LOADED. Otherwise it stays above
                // zero and the loop below keeps waiting.
                _needLoadResCount--;
                ResourcesManager.Instance.UnLoad(asset);
            }
        });
        _needLoadResCount++;
        ResourcesManager.Instance.Load(tipAudioClip);

        // Polls once per fixed update until every started load has reported back.
        while (_needLoadResCount != 0)
        {
            yield return new WaitForFixedUpdate();
        }

        yield return null;
    }
}
