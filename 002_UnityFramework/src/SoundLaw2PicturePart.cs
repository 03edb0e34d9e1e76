/*
 * Runs a listen-and-choose part whose prompt audio comes from a per-step SubjectAudio prefab,
 * selected by SubjectAudioID, with one clip per question. After the prompt plays, SoundGudie walks
 * the option buttons in order: it highlights each one through broadcasts, plays its word audio and
 * reports the position to an optional Lua function. The player picks an option through a broadcast
 * to SelectAnswer and confirms it through SubmitAnswer, which grades it in ReceiveAnswer.
 * SoundOnGudie and isReceiveAnswer decide whether the walkthrough continues, and playSoundable
 * gates replay of the prompt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using XLua;
using Random = UnityEngine.Random;

public class SoundLaw2PicturePart : PartBase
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
    /// Must be set in the inspector. Init returns early if it is empty, and LoadStepTipAudioPrepare
    /// uses it to pick the clip array from the step's SubjectAudio data.
    /// </summary>
    [Header("题目音频数据ID")] public string SubjectAudioID;

    #region 音频资源相关参数

    /// <summary>
    /// Per-question prompt clips indexed by CurSubject. They are filled asynchronously, and
    /// OpenGuideTip, Operation and PlaySound index them directly.
    /// </summary>
    private AudioClip[] SubjectAudioClips;

    private RawImage wordCardImage;

    /// <summary>
    /// 答对时音效
    /// </summary>
    private AudioClip correctAudioClip;

    /// <summary>
    /// 答错时音效
    /// </summary>
    private AudioClip errorAudioClip;

    /// <summary>
    /// 答错时音效
    /// </summary>
    private AudioClip errorAnswersAudioClip;

    /// <summary>
    /// 答案音频
    /// </summary>
    private AudioClip answerAudioClip;

    #endregion

    /// <summary>
    /// 玩家选择的单词
    /// </summary>
    private String selectAnswer;

    /// <summary>
    /// Number of options the walkthrough has reached, which is also the index of the next button to
    /// play.
    /// </summary>
    private int SoundGuideCount;

    /// <summary>
    /// Whether the walkthrough may run while the player has not operated. Init, Switch and
    /// NoOperation set it; SelectAnswer and the end of an idle pass clear it.
    /// </summary>
    private bool SoundOnGudie;

    private bool SoundCommonGuide;

    /// <summary>
    /// Set once an answer is submitted. It stops the walkthrough from advancing and is reset in
    /// Init and Switch.
    /// </summary>
    private bool isReceiveAnswer;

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

    /// <summary>
    /// Optional Lua function fetched in Start. It receives the 1-based count of the option being
    /// played.
    /// </summary>
    private Action<int> luaSoundGudie;

    public override void Awake()
    {
        base.Awake();
        partTpye = PART_TYPE.SoundLaw2PicturePart;
    }

    public override void Start()
    {
        base.Start();
        if (luaScript)
        {
            // The function is fetched only when a Lua script is assigned, and before LuaStart
            // runs.
            scriptEnv.Get("SoundGudie", out luaSoundGudie);
        }

        LuaStart();
    }

    private void OnEnable()
    {
        // Registers handlers for replay, option selection and submit, and OnDisable removes the
        // same three.
        BroadcastManager.AddListener((ushort) EEvents.Sound2PicturePart1PlaySound, PlaySound);
        BroadcastManager.AddListener<string>((ushort) EEvents.Sound2PicturePart1SetAnswer, SelectAnswer);
        BroadcastManager.AddListener((ushort) EEvents.Sound2PicturePart1SubmitAnswer, SubmitAnswer);
    }

    private void OnDisable()
    {
        BroadcastManager.RemoveListener((ushort) EEvents.Sound2PicturePart1PlaySound, PlaySound);
        BroadcastManager.RemoveListener<string>((ushort) EEvents.Sound2PicturePart1SetAnswer, SelectAnswer);
        BroadcastManager.RemoveListener((ushort) EEvents.Sound2PicturePart1SubmitAnswer, SubmitAnswer);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void BeginPart(int subjectNum)
    {
        base.BeginPart(subjectNum);
        TransState(StateType.Init);
        TransState(StateType.IntoScene);
    }

    public override void Init()
    {
        // Without a subject audio ID, nothing is reset, no clips are loaded and base.Init is
        // skipped.
        if (string.IsNullOrEmpty(SubjectAudioID))
        {   
            XMDebug.LogError("题目音频数据ID未填！");
            return;
        }

        errorWaitTime = 0;
        CurSubject = 0;
        ErrorCout = 0;
        MaxErrorCout = 3;
        // SoundOnGudie starts true so the first prompt is followed by the option walkthrough.
        SoundOnGudie = true;
        playSoundable = false;
        isReceiveAnswer = false;
        ActivePlaySound(allowShowPlayAudioBtn);

        SetAnswer();
        LoadWordCard();

        StartCoroutine(LoadStepTipAudioPrepare());

        base.Init();
    }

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
        // Marking the answer as received halts the walkthrough at its next callback.
        isReceiveAnswer = true;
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
            // With MaxErrorCout 3, a correct pick after three errors is saved as not a correct
            // operation and CorrectSubjectHandle is skipped.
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

        // Whatever is playing, such as the prompt or an option's word audio, is stopped before the
        // feedback clip.
        AudioManager.Instance.StopSound();
        // 播放正确 错误 动画 音效
        AudioManager.Instance.PlaySound(right ? correctAudioClip : errorAudioClip, false, 1, clip1 =>
        {
            // PlaySoundAble is checked again in each callback, so a disallowed part stops before
            // SwitchReady or IDoError.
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
                        if (CO_IDoError != null) StopCoroutine(CO_IDoError);
                        CO_IDoError = StartCoroutine(IDoError());
                    }
                }
            }
        });
    }

    Coroutine CO_IDoError;

    /// <summary>
    /// Practice steps re-enable input and replay after the wait, and review steps record a failure
    /// with score 0 and advance. isReceiveAnswer stays true, so SoundGudie does not walk the
    /// options again until Switch resets it.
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
    /// Stores the chosen word and turns the idle walkthrough off, so later guide steps run only
    /// when called with operationAble.
    /// </summary>
    private void SelectAnswer(string str)
    {
        selectAnswer = str;
        SoundOnGudie = false;
    }

    private void SubmitAnswer()
    {
        // Submitting with nothing selected is logged and ignored, so ErrorCout does not change.
        if (string.IsNullOrEmpty(selectAnswer))
        {
            Debug.LogError("请选择一个答案！");
            return;
        }
        ReceiveAnswer(selectAnswer);
    }


    /// <summary>
    /// 设置题目答案
    /// </summary>
    private void SetAnswer()
    {
        Answer = questionDatas[CurSubject].CorrectAnswer.Word;
        TransState(StateType.Answer, Answer);
        // Sentence answers hide the replay button, and other answers follow allowShowPlayAudioBtn.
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
        // Empty input is graded wrong. Otherwise the comparison is exact and case-sensitive.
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
        // With an opening clip, the guide tip waits for that clip to finish. Without one, it
        // starts immediately if PlaySoundAble allows.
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
        // Plays the current question's prompt first. Input is enabled once the prompt ends,
        // whatever operationAble is.
        AudioManager.Instance.PlaySound(SubjectAudioClips[CurSubject], false, 1, (clip2) =>
        {
            if (PlaySoundAble())
            {
                // The walkthrough starts from the first button only if there are options and
                // either the player has not operated or operationAble is set.
                if (optionButtons.Length != 0 && (!isOperation || operationAble))
                {
                    SoundGuideCount = 0;
                    SoundGudie(operationAble, optionButtons[0]);
                }

                SetHandelAble(true);
            }
        });
    }

    /// <summary>
    /// Trace with three options: the call for button 0 raises the count to 1, highlights that
    /// button, passes 1 to Lua and plays its word audio. Each completion unhighlights the previous
    /// button and plays the next one, until the count reaches 3. Then replay is enabled, input may
    /// be enabled and highlighting is switched off.
    /// </summary>
    private void SoundGudie(bool operationAble, OptionButton optionButton)
    {
        // Runs only while the idle walkthrough is allowed and the player has not operated, or when
        // the caller allows operation, and never after an answer is submitted.
        if (((SoundOnGudie && !isOperation) || operationAble) && !isReceiveAnswer)
        {
            // Turns off the previous button, at index count minus one, before lighting this one.
            if (SoundGuideCount > 0)
                BroadcastManager.Broadcast((ushort) EEvents.Sound2PicturePart2AnswersSetHighlight,
                    optionButtons[SoundGuideCount - 1], false);
            SoundGuideCount++;
            BroadcastManager.Broadcast((ushort) EEvents.Sound2PicturePart2AnswersSetHighlight, optionButton, true);
            if (luaSoundGudie != null)
            {
                luaSoundGudie(SoundGuideCount);
            }

            AudioManager.Instance.PlaySound(optionButton.wordAudio, true, 1, (clip) =>
            {
                // While buttons remain, the next one plays unless an answer has arrived in the
                // meantime, in which case the chain simply stops.
                if (SoundGuideCount < optionButtons.Length)
                {
                    if (!isReceiveAnswer)
                    {
                        SoundGudie(operationAble, optionButtons[SoundGuideCount]);
                    }
                }
                else
                {
                    if (PlaySoundAble())
                    {                    
                            playSoundable = true;

                            // The type of the last played button decides the outcome. Drag types
                            // enable input whenever operationAble is set, while other types do so
                            // only if the player has not operated. Both restart the idle countdown
                            // and end the idle walkthrough when the player has not operated.
                            if (optionButton.optionType == OptionType.Drag ||
                                optionButton.optionType == OptionType.DragAndSound)
                            {
                                if (operationAble)
                                    SetHandelAble(true);
                                if (!isOperation)
                                {
                                    NoOperationCutDownHandle.Invoke();
                                    SoundOnGudie = false;
                                }
                            }
                            else
                            {
                                if (!isOperation)
                                {
                                    NoOperationCutDownHandle.Invoke();
                                    SoundOnGudie = false;
                                    if (operationAble)
                                        SetHandelAble(true);
                                }
                            }

                            BroadcastManager.Broadcast((ushort) EEvents.Sound2PicturePart2AnswersSetHighlight, (OptionButton) null,
                                false);
                    }
                }
            });
        }
        else
        {
            // When the walkthrough is not allowed, replay is enabled, the count resets and
            // highlighting is switched off.
            playSoundable = true;
            SoundGuideCount = 0;
            BroadcastManager.Broadcast((ushort) EEvents.Sound2PicturePart2AnswersSetHighlight, (OptionButton) null, false);
        }
    }

    /// <summary>
    /// 无操作 执行方法
    /// </summary>
    public override void NoOperation()
    {
        base.NoOperation();
        if (!isOperation)
        {
            // Each idle timeout re-arms the walkthrough and replays the prompt and options with
            // operationAble false.
            SoundOnGudie = true;
            OpenGuideTip(false);
        }
    }

    /// <summary>
    /// 用户操作 执行方法
    /// </summary>
    public override void Operation()
    {
        base.Operation();
        // Only the prompt clip is stopped here; an option's word audio keeps playing.
        if (SubjectAudioClips[CurSubject])
        {
            AudioManager.Instance.StopSound(SubjectAudioClips[CurSubject]);
        }
    }

    public override void Switch()
    {
        base.Switch();
        // Clears the previous selection so SubmitAnswer cannot regrade it on the next question.
        selectAnswer = string.Empty;
        ErrorCout = 0;
        errorWaitTime = 0;
        playSoundable = false;
        SoundOnGudie = true;
        isReceiveAnswer = false;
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

        // The per-question prompt clips come from the loaded prefab and are unloaded one by one,
        // skipping null entries.
        if (SubjectAudioClips != null)
        {
            for (int i = 0; i < SubjectAudioClips.Length; i++)
            {
                if (SubjectAudioClips[i])
                {
                    SubjectAudioClips[i].UnloadAudioData();
                }
            }
        }

        if (CO_IDoError != null) StopCoroutine(CO_IDoError);
    }

    /// <summary>
    /// 设置错误动画播放时长
    /// </summary>
    /// <param name="time"></param>
    /// <remarks>播放的音频时长 中减去 错误动画时长</remarks>
    public void SetErrorWaitTime(float time)
    {
        // Example: a 2.5 s animation with a 1.0 s error clip gives a 1.5 s wait in IDoError, and
        // any time not longer than the clip gives 0.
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
        // Always returns false, so LoadWordCard hides every option label.
        bool flag = false;

        return flag;
    }

    void PlaySound()
    {
        // Replays the current question's prompt, not the answer audio, and only when replay is
        // allowed and the clip exists.
        if (playSoundable && SubjectAudioClips[CurSubject])
        {
            AudioManager.Instance.PlaySound(SubjectAudioClips[CurSubject], false, 1);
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
        // The correct word's audio is fetched asynchronously and written only if this component
        // still exists.
        correctWordCard.GetAudio((data, audio) =>
        {
            if (this != null)
            {
                answerAudioClip = audio;
            }
        });
        // Buttons take their data by index, so Options needs at least as many entries as
        // optionButtons.
        for (int i = 0; i < optionButtons.Length; i++)
        {
            WordData w = questionDatas[CurSubject].Options[i];
            optionButtons[i].SetWordData(w);
            optionButtons[i].SetWordTextActive(IsShowWordLab());
        }

        if (wordCardImage)
        {
            correctWordCard.GetCard((data, texture) =>
            {
                if (this != null)
                {
                    wordCardImage.texture = texture;
                }
            });
        }
    }

    private IEnumerator LoadStepTipAudioPrepare()
    {
        List<string> assetNames = new List<string>();
        assetNames.Add("correct");
        assetNames.Add("error");
        assetNames.Add("correct_answer");
        AssetItem tipAudioClip = new AssetItem("audio/steptip",
            assetNames.ToArray()).SetHotUpdate(true).SetFinishCallBack((asset) =>
        {
            if (asset.AssetStage == EASSETSTAGE.LOADED)
            {
                correctAudioClip = (AudioClip) asset.AssetObjectDic[asset.AssetNameList[0]];
                errorAudioClip = (AudioClip) asset.AssetObjectDic[asset.AssetNameList[1]];
                errorAnswersAudioClip = (AudioClip) asset.AssetObjectDic[asset.AssetNameList[2]];

                _needLoadResCount--;
                ResourcesManager.Instance.UnLoad(asset);
            }
        });
        // Two loads are counted here, the shared feedback clips and the step's SubjectAudio
        // prefab, so the coroutine ends only after both callbacks reach LOADED.
        _needLoadResCount++;
        ResourcesManager.Instance.Load(tipAudioClip);

        // The bundle and asset names come from the lower-cased StepId. For StepId B2 they are
        // subjectaudio/b2 and b2_subjectaudio.
        AssetItem _computerTalk = new AssetItem("subjectaudio/" + StepId.ToLower(),
            StepId.ToLower() + "_subjectaudio").SetHotUpdate(true).SetFinishCallBack((asset) =>
        {
            if (asset.AssetStage == EASSETSTAGE.LOADED)
            {
                SubjectAudio s = ((GameObject) asset.AssetObjectDic[asset.AssetNameList[0]]).GetComponent<SubjectAudio>();
                for (int i = 0; i < s.SubjectAudioData.Length; i++)
                {
                    // The first entry whose ID equals SubjectAudioID wins. With no match,
                    // SubjectAudioClips keeps its previous value.
                    if (s.SubjectAudioData[i].subjectAudioID == SubjectAudioID)
                    {
                        SubjectAudioClips = s.SubjectAudioData[i].audioClips;
                        break;
                    }
                }

                _needLoadResCount--;
                ResourcesManager.Instance.UnLoad(asset);
            }
        });
        _needLoadResCount++;
        ResourcesManager.Instance.Load(_computerTalk);

        // Polls once per fixed update until both loads have decremented the counter.
        while (_needLoadResCount != 0)
        {
            yield return new WaitForFixedUpdate();
        }

        yield return null;
    }
}
