/*
 * Runs one spelling-quiz step, walking several questions through a state machine that Lua scripts
 * and the SpellWithMe UI follow. Awake and Start bind the step's components, Lua callbacks and
 * broadcast listeners, BeginStep opens the UI and enters Init then IntoScene, and InitData loads
 * the questions, the current answer and the feedback clips. Each pick arrives through
 * ReceiveAnswer, is checked against a letter block or the key letter, counted in curLetterCount,
 * reported to Lua, and followed by audio whose callbacks re-enable input or raise the word result.
 * SwitchReady then runs a timed OutofScene, Switch and IntoScene sequence per question until
 * Finish, with CurSubject, curLetterCount and RePlaySoundable shared by all of these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityFramework;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using XLua;

/// <summary>
/// Serializable subclass of UnityEvent&lt;float&gt;, so float events can be stored and wired up in
/// the Inspector.
/// </summary>
[System.Serializable]
public class FloatEvent : UnityEvent<float> { }

/// <summary>
/// Spelling step driven by a StateType machine; RequireComponent keeps a StepInjections on the same
/// GameObject, and ExecuteInEditMode lets the Unity callbacks run in the editor as well.
/// </summary>
[Hotfix]
[RequireComponent(typeof(StepInjections))]
[ExecuteInEditMode]
public class SpellWithMeStep : StepBase
{
    /// <summary>
    /// Filled in Awake from the same GameObject, where RequireComponent guarantees one exists.
    /// </summary>
    public StepInjections StepInjections;

    /// <summary>
    /// Passed unchanged to the SpellWithMe UI as the "optionType" extra.
    /// </summary>
    public OptionType optionType;

    /// <summary>
    /// Picks the mode: WordSpell and SentenceSpell count the answer's split pieces, SingleSpell
    /// needs one correct pick; it also chooses the audio getter and the feedback path in
    /// ReceiveAnswer.
    /// </summary>
    public SpellType spellType;
    /// <summary>
    /// Target slots for picks; Switch clears each one's Isfill flag so the next question starts
    /// empty.
    /// </summary>
    public LetterBlock[] letterBlocks;
    /// <summary>
    /// Receives spellType in InitData, is locked after a correct pick and unlocked again in Switch.
    /// </summary>
    public OptionButton[] optionButtons;

    /// <summary>
    /// Replaced in InitData by GetQuestionData and indexed by CurSubject in SetAnswer, LoadWordCard
    /// and the answer saving.
    /// </summary>
    public QuestionData[] questionDatas;

    /// <summary>
    /// Zero-based question index; progress broadcasts send CurSubject + 1, so the second question
    /// of five is reported as 2 and 5.
    /// </summary>
    public int CurSubject { get; private set; }
    /// <summary>
    /// The current question's CorrectAnswer.Word, set in SetAnswer and saved when the word is
    /// completed.
    /// </summary>
    public string Answer { get; private set; }

    /// <summary>
    /// Taken from Options[CorrectIndex] of the current question; supplies the answer audio, card
    /// image, split pieces and key letter.
    /// </summary>
    public WordData answerWordData;

    /// <summary>
    /// Seconds ISwitch waits before OutofScene.
    /// </summary>
    public float outofSceneTime = 2;
    /// <summary>
    /// Seconds ISwitch waits after OutofScene before Switch or Finish.
    /// </summary>
    public float switchTime = 2;

    /// <summary>
    /// Looked up by letter with Enumerable.First, which throws if no entry matches the picked
    /// value.
    /// </summary>
    public LettersAudio lettersAudio;

    //词卡
    public RawImage wordCardImage;
    /// <summary>
    /// Shows Answer; outside sentence mode it stays hidden until the whole word is spelled and is
    /// hidden again on OutofScene.
    /// </summary>
    public Text wordCardTxt;

    /// <summary>
    /// Pieces of the answer that must be placed: letters in WordSpell, words in SentenceSpell.
    /// </summary>
    [HideInInspector]
    public string[] LetterSplit;
    /// <summary>
    /// Number of correct picks that completes the word; LetterSplit.Length, or 1 in SingleSpell.
    /// </summary>
    [HideInInspector]
    public int LetterMaxCount;
    /// <summary>
    /// Correct picks made on the current question; reset to zero in LoadWordCard.
    /// </summary>
    [HideInInspector]
    public int curLetterCount;
    //lua回调

    private Action<bool> luaLetterResult;
    /// <summary>
    /// Lua handlers read from scriptEnv in Start and called with ?., so an unbound one is skipped.
    /// </summary>
    private Action<bool> luaWordResult; 
    private Action luaNoOperation;
    private Action luaGuideTipEnd;

    /// <summary>
    /// Feedback clips filled by LoadStepTipAudioPrepare in the order of its requested names.
    /// </summary>
    private AudioClip correctAudioClip;
    private AudioClip errorAudioClip;
    private AudioClip errorAnswersAudioClip;
    private AudioClip tipAudioClip;

    /// <summary>
    /// Pronunciation of the current answer, assigned by the GetAudio or GetAudio2 callback in
    /// LoadWordCard.
    /// </summary>
    private AudioClip answerAudioClip;

    /// <summary>
    /// Played on idle by NoOperation; when unset, the guide tip is replayed instead.
    /// </summary>
    public AudioClip noOperationAudioClip;
    /// <summary>
    /// Pending load counter; LoadStepTipAudioPrepare waits until it returns to zero.
    /// </summary>
    private float _needLoadResCount = 0;
    /// <summary>
    /// Gates replay of the answer audio through PlaySound; it is cleared while a pick is handled
    /// and once the word is complete, and set after guide audio ends or a pick leaves the word
    /// incomplete.
    /// </summary>
    private bool RePlaySoundable;

    /// <summary>
    /// Runs base.Awake first, then caches the required StepInjections.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        StepInjections = GetComponent<StepInjections>();
    }

    /// <summary>
    /// gameType is set before base.Start so it is already in place during the base start-up; the
    /// Lua handlers and listeners are bound afterwards.
    /// </summary>
    public override void Start()
    {
        gameType = ETOPICSTEP_TYPE.SpellWithMe;
        base.Start();
        scriptEnv.Get("LetterResult", out luaLetterResult);
        scriptEnv.Get("WordResult", out luaWordResult);
        scriptEnv.Get("NoOperation", out luaNoOperation);
        scriptEnv.Get("GuideTipEnd", out luaGuideTipEnd);
        // These three listeners are removed in OnDestroy with the same method groups, so the two
        // lists must stay in step.
        BroadcastManager.AddListener(BroadcastType.E_DRAGMESPELL_REPLAY_SOUND, PlaySound);
        BroadcastManager.AddListener<string>(BroadcastType.E_DRAGMESPELL_REPLAY_LATTER_STAGE_SOUND, PlayLetterSound);
        BroadcastManager.AddListener<bool>(BroadcastType.E_DRAGMESPELL_SPELLSINGLE_TARGET,this.SetTV2DragTarget);
        LuaStart();
    }

    /// <summary>
    /// Stops coroutines so a pending ISwitch, DelyPalyAudio or audio load cannot change state after
    /// destruction, and detaches the broadcast listeners.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        StopAllCoroutines();
        BroadcastManager.RemoveListener(BroadcastType.E_DRAGMESPELL_REPLAY_SOUND, PlaySound);
        BroadcastManager.RemoveListener<string>(BroadcastType.E_DRAGMESPELL_REPLAY_LATTER_STAGE_SOUND, PlayLetterSound);
        BroadcastManager.RemoveListener<bool>(BroadcastType.E_DRAGMESPELL_SPELLSINGLE_TARGET,this.SetTV2DragTarget);
    }

    /// <summary>
    /// Hands the SpellWithMe UI the step and progress values as intent extras, then enters the
    /// scene.
    /// </summary>
    public override void BeginStep()
    {
        base.BeginStep();
        UIIntent InSpellWithMe = new UIIntent(EUITYPE.SpellWithMe);
        InSpellWithMe.PutExtra("isSpecialProgress", isSpecialProgress);
        InSpellWithMe.PutExtra("optionType", optionType);
        InSpellWithMe.PutExtra("CurSubject", CurSubject);
        // SubjectLen is the question count used with CurSubject to show progress.
        InSpellWithMe.PutExtra("SubjectLen", questionDatas.Length);
        InSpellWithMe.PutExtra("HadPassed", HadPassed);
        InSpellWithMe.PutExtra("stepType", stepType);
        InSpellWithMe.PutExtra("stepId", StepId);
        InSpellWithMe.PutExtra("StepGroup", StepGroup);

        InSpellWithMe.PutExtra("wordCardType", wordCardType);
        UIManager.Instance.OpenUI(InSpellWithMe);

        // Init must run before IntoScene so the step is set up when the scene starts.
        TransState(StateType.Init);
        TransState(StateType.IntoScene);        

    }

    /// <summary>
    /// questionDatas must be loaded and CurSubject reset before SetAnswer and LoadWordCard, since
    /// both index questionDatas[CurSubject].
    /// </summary>
    protected override void InitData()
    {
        questionDatas = GetQuestionData();
        CurSubject = 0;
        RePlaySoundable = false;
        // Each option button gets the same mode as the step.
        for (int i = 0; i < optionButtons.Length; i++)
        {
            optionButtons[i].SpellType = spellType;
        }
        SetAnswer();
        LoadWordCard();

        // Feedback clips load in a coroutine, so they are not yet assigned when InitData returns.
        StartCoroutine(LoadStepTipAudioPrepare());
    }

    /// <summary>
    /// Unloads the audio data of each loaded clip and clears the reference, then closes the UI and
    /// disables replay.
    /// </summary>
    public override void Release()
    {
        base.Release();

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

        if (answerAudioClip)
        {
            answerAudioClip.UnloadAudioData();
            answerAudioClip = null;
        }

        if (noOperationAudioClip)
        {
            noOperationAudioClip.UnloadAudioData();
            noOperationAudioClip = null;
        }

        UIManager.Instance.CloseUI(EUITYPE.SpellWithMe);
        RePlaySoundable = false;
    }

    //状态切换
    public override void TransState(StateType stateType, params object[] param)
    {
        base.TransState(stateType, param);

        XMDebug.Log("切换状态", stateType);

        this.stateType = stateType;

        switch (stateType)
        {
            case StateType.Init://初始化

                Init();
                break;

            case StateType.IntoScene://进入场景
                IntoScene();
                break;

            case StateType.OutofScene:
                // Leaving the scene hides the answer text except in sentence mode, where it stays
                // visible.
                if (spellType != SpellType.SentenceSpell && wordCardTxt)
                {
                    wordCardTxt.gameObject.SetActive(false);
                }
                OutofScene();
                break;

            case StateType.Switch:
                Switch();
                break;
            case StateType.Finish:
                // The archive is saved before Finish runs.
                SaveArchive();
                Finish();
                break;
            case StateType.LetterResult:
                bool LetterResult = (bool)param[0];
                this.LetterResult(LetterResult);
                break;
            case StateType.WordResult:
                bool WordResult = (bool)param[0];
                this.WordResult(WordResult);
                break;
        }
    }

    //切换状态
    public override void Switch()
    {
        CurSubject++;
        // letterBlocks is null-checked here, while optionButtons is used directly.
        if (letterBlocks != null)
        {
            for (int i = 0; i < letterBlocks.Length; i++)
            {
                letterBlocks[i].Isfill = false;
            }
        }
        for (int i = 0; i < optionButtons.Length ; i++)
            {
                optionButtons[i].operationLock = false;
            }
        SetAnswer();
        LoadWordCard();
        BroadcastManager.Broadcast(BroadcastType.E_DRAGMESPELL_SETPROGRESS, CurSubject + 1, questionDatas.Length);
        base.Switch();
    }

    //选字结果
    public void LetterResult(bool result)
    {
        luaLetterResult?.Invoke(result);
    }

    //选词结果
    public void WordResult(bool result)
    {
        luaWordResult?.Invoke(result);
    }

    //开启引导
    public override void OpenGuideStart()
    {
        base.OpenGuideStart();
        if (guideStartAudioClip)
        {
            AudioManager.Instance.PlaySound(guideStartAudioClip, false, 1, (AudioClip clip1) =>
            {
                if (PlaySoundAble())
                {
                    OpenGuideTip(true);
                }

            });
        }
    }

    /// <summary>
    /// 开启引导展现
    /// </summary>
    /// <param name="operationAble"> 是否开启可以操作</param>
    public override void OpenGuideTip(bool operationAble)
    {
        base.OpenGuideTip(operationAble);

        // The action is built and invoked immediately, so the audio starts during this call.
        Action GuideTipStart = () =>
        {
            AudioManager.Instance.PlaySound(answerAudioClip, false, 1, (AudioClip clip) =>
            {
                RePlaySoundable = true;
                if (PlaySoundAble())
                {
                    luaGuideTipEnd?.Invoke();
                    if (operationAble)
                    {
                        SetHandelAble(true);
                    }
                    if (!isOperation)
                    {
                        NoOperationCutDown();
                    }
                }

            });
        };

        GuideTipStart?.Invoke();
    }

    protected override void Operation()
    {
        base.Operation();
    }

    /// <summary>
    /// On idle, plays the idle clip and calls NoOperationCutDown again after it ends, or replays
    /// the guide tip without enabling input when there is no idle clip; Lua is told in both cases.
    /// </summary>
    protected override void NoOperation()
    {
        base.NoOperation();
        if (!isOperation)
        {
            if (noOperationAudioClip)
            {
                AudioManager.Instance.PlaySound(noOperationAudioClip, true, 1, (AudioClip clip) =>
                {
                    if (PlaySoundAble() && !isOperation)
                    {
                        NoOperationCutDown();
                    }
                });
            }
            else
            {
                OpenGuideTip(false);
            }
            luaNoOperation?.Invoke();
        }

    }


    //设置答案
    private void SetAnswer()
    {
        Answer = questionDatas[CurSubject].CorrectAnswer.Word;


        if (wordCardTxt)
        {
            wordCardTxt.text = Answer;
            if (spellType != SpellType.SentenceSpell)
            {
                wordCardTxt.gameObject.SetActive(false);
            }
        }
        XMDebug.Log("设置答案", Answer);
    }

    //接受答案选项
    public void ReceiveAnswer(OptionButton optionButton, string value, LetterBlock letterBlock)
    {
        RePlaySoundable = false;
        SetHandelAble(false);
        bool result = true;

        // With a slot, the pick is matched against that slot's letter; without one, it is checked
        // against the key letter.
        if (letterBlock)
        {
            if (!letterBlock.Isfill)
            {

                result = MatchLetterResult(letterBlock, value);

            }
            else
            {
                // A pick onto a filled slot puts the button back, restores input and ends without
                // reporting a result.
                optionButton.Restore();
                SetHandelAble(true);
                return;
            }
        }
        else
        {
            result = CheckAnswer(value);
        }

        // A correct pick fills the slot, locks the button and counts toward LetterMaxCount.
        if (result)
        {
            if (letterBlock)
            {
                letterBlock.Isfill = true;
            }
            optionButton.operationLock = true; //设置该选项不可点击
            // With LetterSplit c, a, t the maximum is 3, so the third correct pick brings
            // curLetterCount to 3 and MatchWordResult becomes true.
            curLetterCount++;
        }
        XMDebug.Log("选择", value, result ? "正确" : "错误");
        // Lua hears about every checked pick, correct or not, before any feedback audio.
        TransState(StateType.LetterResult, result);

        // In sentence mode a correct pick continues at once with no correct clip, while a wrong
        // pick goes to the error clip below.
        if (spellType == SpellType.SentenceSpell)
        {
            if (result)
            {
                if (PlaySoundAble())
                {
                    // A completed word is saved as correct with the question's knowledge type and
                    // subtype, and replay is turned off.
                    if (MatchWordResult())
                    {
                        RePlaySoundable = false;

                        EARCHIVE_KNOWLEDGE_TYPE[] types = {
                        questionDatas[CurSubject].BelongType,
                        questionDatas[CurSubject].BelongSubType
                    };
                        SaveAnswer(true, Answer, types);
                    }

                    if (PlaySoundAble())
                    {
                        if (spellType == SpellType.WordSpell)
                        {
                            if (answerWordData.Data.WordCard.Length <= 6
                            && value.Length == 1)
                            {
                                LetterAudioData letterAudioData = lettersAudio.letterAudioDatas.First(t => t.letter == value);
                                AudioManager.Instance.PlaySound(letterAudioData.letterAudioClip, false, 1 ,(AudioClip clip2) =>
                                {

                                    SetHandelAble(true);
                                    if (MatchWordResult())
                                    {
                                        if (PlaySoundAble())
                                        {
                                            if (spellType != SpellType.SentenceSpell && wordCardTxt)
                                            {
                                                wordCardTxt.gameObject.SetActive(true);
                                            }
                                            TransState(StateType.WordResult, result);
                                            AudioManager.Instance.PlaySound(answerAudioClip);
                                        }
                                    }
                                    else
                                    {
                                        CheckPlaySoundAble();
                                    }

                                });
                            }
                            else
                            {
                                SetHandelAble(true);
                                if (MatchWordResult())
                                {
                                    if (PlaySoundAble())
                                    {
                                        if (spellType != SpellType.SentenceSpell && wordCardTxt)
                                        {
                                            wordCardTxt.gameObject.SetActive(true);
                                        }
                                        TransState(StateType.WordResult, result);
                                        AudioManager.Instance.PlaySound(answerAudioClip);
                                    }
                                }
                                else
                                {
                                    CheckPlaySoundAble();
                                }
                            }
                        }
                        //visit SingleSpell
                        else if (spellType == SpellType.SingleSpell)
                        {
                            //延迟播放后音频，防止单个字母单词音频和正确单词发音重合
                            StartCoroutine(DelyPalyAudio());
                        }

                        else if (spellType == SpellType.SentenceSpell)
                        {

                            // Input comes back; once all pieces are placed the word result is
                            // raised and the answer audio plays, otherwise replay is allowed
                            // again.
                            SetHandelAble(true);
                            if (MatchWordResult())
                            {
                                if (PlaySoundAble())
                                {
                                    if (spellType != SpellType.SentenceSpell && wordCardTxt)
                                    {
                                        wordCardTxt.gameObject.SetActive(true);
                                    }
                                    TransState(StateType.WordResult, result);
                                    AudioManager.Instance.PlaySound(answerAudioClip);
                                }
                            }
                            else
                            {
                                CheckPlaySoundAble();
                            }
                        }
                    }

                }

            }
            else
            {
                // Wrong sentence pick: the error clip plays, and since result is false its
                // callback ends in the branch that allows replay and restores input.
                AudioManager.Instance.PlaySound(result ? correctAudioClip : errorAudioClip, false, 1, (AudioClip clip1) =>
                 {
                     if (PlaySoundAble())
                     {
                         if (result)
                         {
                             if (MatchWordResult())
                             {
                                 RePlaySoundable = false;

                                 EARCHIVE_KNOWLEDGE_TYPE[] types = {
                            questionDatas[CurSubject].BelongType,
                            questionDatas[CurSubject].BelongSubType
                        };
                                 SaveAnswer(true, Answer, types);
                             }

                             if (PlaySoundAble())
                             {
                                 if (spellType == SpellType.WordSpell)
                                 {
                                     if (answerWordData.Data.WordCard.Length <= 6
                                     && value.Length == 1)
                                     {

                                         LetterAudioData letterAudioData = lettersAudio.letterAudioDatas.First(t => t.letter == value);
                                         AudioManager.Instance.PlaySound(letterAudioData.letterAudioClip, false, 1, (AudioClip clip2) =>
                                         {
                                             SetHandelAble(true);
                                             if (MatchWordResult())
                                             {
                                                 if (PlaySoundAble())
                                                 {
                                                     if (spellType != SpellType.SentenceSpell && wordCardTxt)
                                                     {
                                                         wordCardTxt.gameObject.SetActive(true);
                                                     }
                                                     TransState(StateType.WordResult, result);
                                                     AudioManager.Instance.PlaySound(answerAudioClip);
                                                 }
                                             }
                                             else
                                             {
                                                 CheckPlaySoundAble();
                                             }


                                         });



                                     }
                                     else
                                     {
                                         SetHandelAble(true);
                                         if (MatchWordResult())
                                         {
                                             if (PlaySoundAble())
                                             {
                                                 if (spellType != SpellType.SentenceSpell && wordCardTxt)
                                                 {
                                                     wordCardTxt.gameObject.SetActive(true);
                                                 }
                                                 TransState(StateType.WordResult, result);
                                                 AudioManager.Instance.PlaySound(answerAudioClip);
                                             }
                                         }
                                         else
                                         {
                                             CheckPlaySoundAble();
                                         }
                                     }
                                 }
                                 //visit SingleSpell
                                 else if (spellType == SpellType.SingleSpell)
                                 {
                                     //延迟播放后音频，防止单个字母单词音频和正确单词发音重合

                                     StartCoroutine(DelyPalyAudio());
                                 }

                                 else if (spellType == SpellType.SentenceSpell)
                                 {
                                     SetHandelAble(true);
                                     if (MatchWordResult())
                                     {
                                         if (PlaySoundAble())
                                         {
                                             if (spellType != SpellType.SentenceSpell && wordCardTxt)
                                             {
                                                 wordCardTxt.gameObject.SetActive(true);
                                             }
                                             TransState(StateType.WordResult, result);
                                             AudioManager.Instance.PlaySound(answerAudioClip);
                                         }
                                     }
                                     else
                                     {
                                         CheckPlaySoundAble();
                                     }
                                 }
                             }
                         }
                         else
                         {
                             // After a wrong pick the word is never complete, so this enables
                             // replay; input then comes back for another try.
                             CheckPlaySoundAble();
                             SetHandelAble(true);
                         }
                     }
                 });
            }
        }
        else
        {
            // In word and single modes the correct or error clip plays first, and all further
            // handling waits for it to end.
            AudioManager.Instance.PlaySound(result ? correctAudioClip : errorAudioClip, false, 1, (AudioClip clip1) =>
            {
                if (PlaySoundAble())
                {
                    if (result)
                    {
                        // The answer is saved once, on the pick that completes the word.
                        if (MatchWordResult())
                        {
                            RePlaySoundable = false;

                            EARCHIVE_KNOWLEDGE_TYPE[] types = {
                        questionDatas[CurSubject].BelongType,
                        questionDatas[CurSubject].BelongSubType
                    };
                            SaveAnswer(true, Answer, types);
                        }

                        if (PlaySoundAble())
                        {
                            // WordSpell: short words give letter-by-letter audio, longer ones go
                            // straight on.
                            if (spellType == SpellType.WordSpell)
                            {
                                // Letter audio plays only when the word card has at most 6
                                // characters and the pick is one character, as with a in cat;
                                // input returns after it.
                                if (answerWordData.Data.WordCard.Length <= 6
                                && value.Length == 1)
                                {
                                    LetterAudioData letterAudioData = lettersAudio.letterAudioDatas.First(t => t.letter == value);
                                    AudioManager.Instance.PlaySound(letterAudioData.letterAudioClip, false, 1, (AudioClip clip2) =>
                                    {
                                        SetHandelAble(true);
                                        if (MatchWordResult())
                                        {
                                            if (PlaySoundAble())
                                            {
                                                if (spellType != SpellType.SentenceSpell && wordCardTxt)
                                                {
                                                    wordCardTxt.gameObject.SetActive(true);
                                                }
                                                TransState(StateType.WordResult, result);
                                                AudioManager.Instance.PlaySound(answerAudioClip);
                                            }
                                        }
                                        else
                                        {
                                            CheckPlaySoundAble();
                                        }

                                    });
                                }
                                else
                                {
                                    // Longer words or multi-character pieces skip letter audio and
                                    // restore input straight away.
                                    SetHandelAble(true);
                                    if (MatchWordResult())
                                    {
                                        if (PlaySoundAble())
                                        {
                                            if (spellType != SpellType.SentenceSpell && wordCardTxt)
                                            {
                                                wordCardTxt.gameObject.SetActive(true);
                                            }
                                            TransState(StateType.WordResult, result);
                                            AudioManager.Instance.PlaySound(answerAudioClip);
                                        }
                                    }
                                    else
                                    {
                                        CheckPlaySoundAble();
                                    }
                                }
                            }
                            //visit SingleSpell
                            else if (spellType == SpellType.SingleSpell)
                            {
                                //延迟播放后音频，防止单个字母单词音频和正确单词发音重合
                                StartCoroutine(DelyPalyAudio());
                            }

                            else if (spellType == SpellType.SentenceSpell)
                            {
                                SetHandelAble(true);
                                if (MatchWordResult())
                                {
                                    if (PlaySoundAble())
                                    {
                                        if (spellType != SpellType.SentenceSpell && wordCardTxt)
                                        {
                                            wordCardTxt.gameObject.SetActive(true);
                                        }
                                        TransState(StateType.WordResult, result);
                                        AudioManager.Instance.PlaySound(answerAudioClip);
                                    }
                                }
                                else
                                {
                                    CheckPlaySoundAble();
                                }
                            }
                        }
                    }
                    else
                    {
                        // Wrong pick: replay is allowed while the word is incomplete, and input is
                        // restored.
                        CheckPlaySoundAble();
                        SetHandelAble(true);
                    }
                }
            });


        }

    }



    /// <summary>
    /// Waits 0.8 s, plays the answer audio and raises WordResult as true when it ends; SingleSpell
    /// has LetterMaxCount 1, so its first correct pick completes the word.
    /// </summary>
    private IEnumerator DelyPalyAudio()
    {
        yield return new WaitForSeconds(0.8f);
        AudioManager.Instance.PlaySound(answerAudioClip, false, 1, (AudioClip clip2) =>
        {
            if (PlaySoundAble())
            {
                TransState(StateType.WordResult, true);
            }
        });
    }

    //检查 所选择答案是否正确（用于一个字母选项的）
    private bool CheckAnswer(string answer)
    {
        if (string.IsNullOrEmpty(answer))
        {
            Debug.LogError("Answer is null or empty!");
            return false;
        }

        return answerWordData.Data.KeyLetter[answerWordData.Data.KeyLetterIndex] == answer;
    }

    //检查 当前选择的题目是否正确
    public bool MatchLetterResult(LetterBlock letterBlock, string value)
    {
        return letterBlock.Letter == value;
    }

    //检查 这一关的答案是否正确
    public bool MatchWordResult()
    {
        return curLetterCount == LetterMaxCount;
    }

    //切换关卡揭晓
    public void SwitchReady()
    {
        StartCoroutine(ISwitch());
    }

    /// <summary>
    /// With both delays at 2, OutofScene happens at 2 s, Switch at 4 s and IntoScene at 5 s; on the
    /// last question Finish replaces Switch and IntoScene.
    /// </summary>
    private IEnumerator ISwitch()
    {
        yield return new WaitForSeconds(outofSceneTime);
        TransState(StateType.OutofScene);
        yield return new WaitForSeconds(switchTime);

        // With three questions, indices 0 and 1 switch to the next one and index 2 finishes.
        if (CurSubject < questionDatas.Length - 1)
            {
                TransState(StateType.Switch);
                yield return new WaitForSeconds(1);
                TransState(StateType.IntoScene);
            }
            else
            {
                // CurSubject moves past the last index before the final progress broadcast and
                // Finish.
                CurSubject++;
            BroadcastManager.Broadcast(BroadcastType.E_DRAGMESPELL_SETPROGRESS, CurSubject + 1, questionDatas.Length);
                TransState(StateType.Finish);
            }

        yield return null;
    }


    /// <summary>
    /// Listener for the replay broadcast; the answer audio plays only while RePlaySoundable is set.
    /// </summary>
    private void PlaySound()
    {
        if (RePlaySoundable)
        {
            AudioManager.Instance.PlaySound(answerAudioClip, false, 1, (AudioClip clip) =>
            {

            });

        }
    }
    //播放音频（单个字母）
    private void PlayLetterSound(string value)
    {
        if (spellType == SpellType.WordSpell
                            && answerWordData.Data.WordCard.Length <= 6
                            && value.Length == 1)
        {
            LetterAudioData letterAudioData = lettersAudio.letterAudioDatas.First(t => t.letter == value);
            AudioManager.Instance.PlaySound(letterAudioData.letterAudioClip);

        }
    }

    /// <summary>
    /// Allows replay only while the word is still incomplete.
    /// </summary>
    private void CheckPlaySoundAble()
    {
        if (MatchWordResult())
        {
            RePlaySoundable = false;
        }
        else
        {
            RePlaySoundable = true;
        }
    }

    /// <summary>
    /// The step score is fixed at 100 after the base calculation.
    /// </summary>
    protected override void CalculateScore()
    {
        base.CalculateScore();

        stepScore = 100;
    }

    /// <summary>
    /// After the base sequence and ShowGameOverTime, reports the level as finished, shows the
    /// game-over UI for 8 s and finishes the step; if sound is no longer allowed, the UI and
    /// FinishStep are skipped.
    /// </summary>
    protected override IEnumerator IeShowGameOver()
    {
        yield return base.IeShowGameOver();
        yield return new WaitForSeconds(ShowGameOverTime);
        UmengHandle.Instance.FinishLevel(StepId);
        if (PlaySoundAble())
        {
            UIIntent GameOverUI = new UIIntent(EUITYPE.GameOver);
            GameOverUI.PutExtra("starBeforeSub", StarBeforeSub);
            GameOverUI.PutExtra("score", stepScore);
            GameOverUI.PutExtra("stepType", stepType);

            UIManager.Instance.OpenUI(GameOverUI);
            yield return new WaitForSeconds(8);
            UIManager.Instance.CloseUI(EUITYPE.GameOver);
            FinishStep();
        }
    }

    /// <summary>
    /// Selects the correct option as the answer word, requests its audio and card image, and sets
    /// how many picks complete it.
    /// </summary>
    private void LoadWordCard()
    {
        int CorrectIndex = questionDatas[CurSubject].CorrectIndex;
        answerWordData = questionDatas[CurSubject].Options[CorrectIndex];

        if (spellType == SpellType.WordSpell
                    || spellType == SpellType.SentenceSpell)
        {
            // answerAudioClip is set inside the callback, whenever GetAudio invokes it.
            answerWordData.GetAudio((data,audio) => {
                answerAudioClip = audio;
            });
            if (spellType == SpellType.WordSpell)
            {
                // WordSpell counts letters, SentenceSpell counts words.
                LetterSplit = answerWordData.Data.LetterSplit;
                LetterMaxCount = LetterSplit.Length;
            }
            else
            {
                LetterSplit = answerWordData.Data.WordSplit;
                LetterMaxCount = LetterSplit.Length;
            }
        }
        else if (spellType == SpellType.SingleSpell)
        {
            // SingleSpell uses the GetAudio2 clip and needs exactly one correct pick.
            answerWordData.GetAudio2((data, audio) =>
            {
                answerAudioClip = audio;
            });
            LetterMaxCount = 1;
        }
        //加载词卡图片
        if (wordCardImage)
        {
            answerWordData.GetCard((data,texture) =>
            {
                wordCardImage.texture = texture;

            });
        }
        // Resetting the count here starts each question, including the first, from zero.
        curLetterCount = 0;
    }

    /// <summary>
    /// Requests four step-tip clips from one asset bundle and polls each fixed update until the
    /// load callback has run.
    /// </summary>
    IEnumerator LoadStepTipAudioPrepare()
    {
        List<string> assetNames = new List<string>();
        assetNames.Add("correct");
        assetNames.Add("error");
        assetNames.Add("correct_answer");
        assetNames.Add("Drag_the");

        AssetItem stepBgAssetItem = new AssetItem(
                                 "audio/steptip",
                                 assetNames.ToArray()
                             ).SetHotUpdate(true).SetFinishCallBack((asset) =>
                             {
                                 if (asset.AssetStage == EASSETSTAGE.LOAD_DONE)
                                 {
                                     // Clips are read by position in AssetNameList, which must
                                     // keep the order of the requested names.
                                     correctAudioClip = (AudioClip)asset.AssetObjectDic[asset.AssetNameList[0]];
                                     errorAudioClip = (AudioClip)asset.AssetObjectDic[asset.AssetNameList[1]];
                                     errorAnswersAudioClip = (AudioClip)asset.AssetObjectDic[asset.AssetNameList[2]];
                                     tipAudioClip = (AudioClip)asset.AssetObjectDic[asset.AssetNameList[3]];

                                     // The counter drops only when the stage is LOAD_DONE;
                                     // otherwise it stays at one and the loop keeps waiting.
                                     --_needLoadResCount;

                                     // The asset item is unloaded after the clip references have
                                     // been taken from it.
                                     ResourcesManager.Instance.UnLoad(asset);
                                 }

                             });

        // Counting before Load means that even a callback fired inside Load finds the counter at
        // one and brings it back to zero.
        _needLoadResCount++;

        ResourcesManager.Instance.Load(stepBgAssetItem);

        while (_needLoadResCount != 0)
        {
            yield return new WaitForFixedUpdate();
        }
        yield return null;
    }

    private void SetTV2DragTarget(bool value){
    }


}
