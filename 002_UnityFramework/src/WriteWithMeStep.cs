/*
 * Runs the letter-tracing step: it loads audio, skin and letter assets, then takes questionDatas
 * one letter at a time through a state loop. InitData starts ILoadAssetInit, which loads the tip
 * audio and the skin, creates a WriteLetterControl and preloads letters before moving to Init and
 * IntoScene. IntoScene shows a letter, and IPlay waits for the writing coroutine, saves the answer
 * and goes to OutofScene. OutofScene then picks Switch, which moves to the next index and back to
 * IntoScene, or Finish after the last letter. Guide and idle-tip audio chain through callbacks
 * that check PlaySoundAble before going on.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using UnityFramework;
/// <summary>
/// 笔顺
/// </summary>
public class WriteWithMeStep : StepBase
{
    /// <summary>
    /// Index into questionDatas for the letter currently shown; it is broadcast as CurSubject + 1.
    /// </summary>
    private int CurSubject = 0;
    /// <summary>
    /// 目标
    /// </summary>
    public QuestionData[] questionDatas;

    private WriteSkinControl skinControl;
    private WriteLetterControl letterControl;
    private AudioClip tipAudioClip;//不要操作 请不要操作
    private Coroutine operationCoroutine;

    /// <summary>
    /// 当前字母 遮罩笔画完成协程
    /// </summary>
    private Coroutine writeCoroutine;
    /// <summary>
    /// 皮肤名称
    /// </summary>
    private string skinAssetName;
    /// <summary>
    ///  背景
    /// </summary>
    [SerializeField]
    private Image bgImg;
    /// <summary>
    /// 字母,用于选择字体，发音
    /// </summary>
    [SerializeField]
    private Text letterTxt;


    /// <summary>
    /// 上次测试得分
    /// </summary>
    private int[] LastQuestionScroes;

    public override void Start()
    {
        gameType = ETOPICSTEP_TYPE.WriteWithMe;
        base.Start();
    }

    #region 释放资源
    /// <summary>
    /// Stops both coroutines so letter writing or idle tips do not continue after the step is
    /// destroyed.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();

        if(letterControl != null)
        {
            letterControl.OnDestroy();
        }
        if(skinControl != null)
        {
            skinControl.OnDestroy();
        }
        if (operationCoroutine != null)
        {
            StopCoroutine(operationCoroutine);
        }
        if (writeCoroutine != null)
        {
            StopCoroutine(writeCoroutine);
        }
    }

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
        UIManager.Instance.CloseUI(EUITYPE.WriteWithMe); 
    }

    #endregion

    /// <summary>
    /// 启动游戏
    /// </summary>
    public override void BeginStep()
    {
        // The UI is opened with the pass state, step type and step id before the base step begins.
        UIIntent intent = new UIIntent(EUITYPE.WriteWithMe);
        intent.PutExtra("HadPassed", HadPassed);
        intent.PutExtra("stepType", stepType);
        intent.PutExtra("stepId", StepId);
        UIManager.Instance.OpenUI(intent);
        base.BeginStep();
    }

    private IEnumerator IBeginStep()
    {
        // Init broadcasts progress, and IntoScene starts showing the first letter.
        TransState(StateType.Init);
        TransState(StateType.IntoScene);
        yield return null;
    }

    /// <summary>
    /// 结算界面
    /// </summary>
    protected override IEnumerator IeShowGameOver()
    {
        yield return base.IeShowGameOver();
        yield return new WaitForSeconds(ShowGameOverTime);
        UmengHandle.Instance.FinishLevel(StepId);
        if (PlaySoundAble())
        {
            // The result panel is shown for Normal and Experience steps, and for Review only on
            // the last question. It stays open for 8 seconds before closing.
            bool showGameOver = stepType == STEP_TYPE.Normal || stepType == STEP_TYPE.Experience
                || (stepType == STEP_TYPE.Review && LastQuestion);
            if (showGameOver)
            {
                UIIntent intent = new UIIntent(EUITYPE.GameOver);
                intent.PutExtra("starBeforeSub", StarBeforeSub);
                intent.PutExtra("score", stepScore);
                intent.PutExtra("stepType", stepType);
                UIManager.Instance.OpenUI(intent);
                yield return new WaitForSeconds(8f);
                UIManager.Instance.CloseUI(EUITYPE.GameOver);
            }
            // FinishStep runs only when PlaySoundAble is true, whether or not the panel was shown.
            FinishStep();
        }
    }

    #region 生命周期

    #region 游戏核心逻辑控制
    protected override void InitData()
    {
        CurSubject = 0;
        // CurSubject is reset and the question list loaded before asset loading starts, because
        // the later loading reads questionDatas.
        questionDatas = GetQuestionData();
        skinControl = new WriteSkinControl();
        StartCoroutine(ILoadAssetInit());
    }

    public override void TransState(StateType stateType, params object[] param)
    {
        base.TransState(stateType, param);
        // stateType is recorded after base.TransState. Answer needs no extra work here, and Finish
        // saves the archive first.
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
            case StateType.Answer:
                break;
            case StateType.Finish:
                SaveArchive();
                Finish(); break;
        }
    }
    public override void Init()
    {
        base.Init();
        // Progress is broadcast as the 1-based index and the total, for example 1 and 4 for the
        // first of four letters.
        BroadcastManager.Broadcast(2004, CurSubject + 1, questionDatas.Length);
    }
    public override void IntoScene()
    {
        base.IntoScene();
        StartCoroutine(IIntoScene());
    }
    private IEnumerator IIntoScene()
    {
        // A trailing '1' selects lower case and a trailing '2' upper case, with the digit removed,
        // so B1 shows b and b2 shows B. Any other word is shown as is. The word must not be empty,
        // since its last character is read.
        string letter = questionDatas[CurSubject].CorrectAnswer.Word;
        //四次答题，通过后缀区分大小写
        if (letter[letter.Length - 1] == '1')
        {
            letter = letter.Remove(letter.Length - 1).ToLower();
        }
        else if(letter[letter.Length - 1] == '2')
        {
            letter = letter.Remove(letter.Length - 1).ToUpper();
        }

        letterTxt.text = letter;
        int lastScroe = 0;
        // Without a stored score for this index, the previous score passed on is 0.
        if (LastQuestionScroes != null && LastQuestionScroes.Length > CurSubject)
        {
            lastScroe = LastQuestionScroes[CurSubject];
        }
      
            yield return letterControl.IIntoLetter(CurSubject, questionDatas[CurSubject].CorrectAnswer.Data.LetterPrefab, lastScroe);
  
        // The first letter gets the full start guide; later letters only replay the letter audio
        // before enabling input.
        if (CurSubject == 0)
        {
             OpenGuideStart();
        }
        else
        {
            OpenGuideTip(true);
        }
        StartCoroutine(IPlay());
    }

    private IEnumerator IPlay()
    {
        // The handle is kept so OnDestroy can stop the coroutine. The answer is saved only after
        // the letter's writing coroutine completes.
        writeCoroutine=   StartCoroutine(letterControl.IWriteLetter(CurSubject));
        yield return writeCoroutine;
         yield return ISaveAnswer();
         TransState(StateType.OutofScene);
    }

    private IEnumerator ISaveAnswer()
    {
        WriteLetterItem writeLetterItem = letterControl.letteDic[CurSubject];
        // A score of 60 or more counts as right, so 59 is saved as wrong; the score is recorded
        // either way.
        bool isRight = writeLetterItem.Score >= 60 ? true : false;
        // Both the question's type and its subtype are passed as archive categories.
        EARCHIVE_KNOWLEDGE_TYPE[] eArchiveTypes = new EARCHIVE_KNOWLEDGE_TYPE[] { questionDatas[CurSubject].BelongType, questionDatas[CurSubject].BelongSubType };
        SaveAnswer(isRight, questionDatas[CurSubject].CorrectAnswer.Word,eArchiveTypes,writeLetterItem.Score);
       yield return null;
    }

    public override void OutofScene()
    {
        base.OutofScene();
        StartCoroutine(IOutofScene());
    }
    private IEnumerator IOutofScene()
    {
        // The letter's audio plays while the letter leaves, and its length is passed to
        // IOutofLetter. The last flag is true only for the final index.
        UnityFramework.AudioManager.Instance.PlaySound(questionDatas[CurSubject].CorrectAnswer.GetAudio(), false, 1);
        //当前演示字母结束
        if (CurSubject >= questionDatas.Length - 1)
        {
            yield return letterControl.IOutofLetter(questionDatas[CurSubject].CorrectAnswer.GetAudio().length, true);
            TransState(StateType.Finish);
        }
        else
        {
            yield return letterControl.IOutofLetter(questionDatas[CurSubject].CorrectAnswer.GetAudio().length, false);
            TransState(StateType.Switch);
        }
    }
    public override void Switch()
    {
        base.Switch();
        // The index is advanced before IntoScene so the next letter loads. Switch is reached only
        // when another question remains.
        CurSubject++;
        BroadcastManager.Broadcast(2004, CurSubject + 1, questionDatas.Length);
        TransState( StateType.IntoScene);
    }

    /// <summary>
    /// 计算得分
    /// </summary>
    protected override void CalculateScore()
    {
        base.CalculateScore();
        // Assigned after the base calculation, so the letter controller's total overrides any
        // value base set.
        stepScore = letterControl.GetStepScore();
        XMDebug.Log("总得分", stepScore);
    }
    #endregion

    #region  初始化数据 

    /// <summary>
    /// Order matters: the skin must be loaded before WriteLetterControl is created with it, and
    /// letters are preloaded through that controller before the step begins.
    /// </summary>
    private IEnumerator ILoadAssetInit()
    {
        yield return LoadAudioAsset();
        yield return LoadSkinAssetInit();
        letterControl = new WriteLetterControl(transform, skinControl.skinAsset);
        yield return LoadLetterAssetInit();
        StartCoroutine(IBeginStep());
    }

    private IEnumerator LoadAudioAsset()

    {
        int _needLoadResCount = 0;
        AssetItem guideTip = new AssetItem("audio/steptip", "Trace_the_letter").SetHotUpdate(true).SetFinishCallBack((asset) =>
        {
            if (asset.AssetStage == EASSETSTAGE.LOAD_DONE)
            {
                tipAudioClip = (AudioClip)asset.AssetObjectDic["Trace_the_letter"];
                // The counter is decremented only on LOAD_DONE, so any other stage leaves the loop
                // waiting.
                _needLoadResCount--;
                ResourcesManager.Instance.UnLoad(asset);
            }
        });
        // The counter is raised before Load, so even a callback that completes immediately still
        // balances it.
        _needLoadResCount++;
        ResourcesManager.Instance.Load(guideTip);
        while (_needLoadResCount != 0)
        {
            yield return new WaitForFixedUpdate();
        }
        yield return null;

    }
    private IEnumerator LoadSkinAssetInit()
    {
        yield return skinControl.LoadSkin( skinAssetName);
        //各种皮肤的开始语音，提示语音，初始颜色等等
        if (skinControl.skinAsset != null)
        {
            // The background and the start guide clip are applied only when a skin was loaded.
            bgImg.sprite = skinControl.skinAsset.bGIcon;
            bgImg.SetNativeSize();
            bgImg.enabled = true;
            guideStartAudioClip = skinControl.skinAsset.guideClip;
        }
    }

    private IEnumerator LoadLetterAssetInit()
    {
        // Only the first six questions are preloaded, keyed by question index; with ten questions,
        // indices 0 to 5 are passed.
        int PreloadCount = 6;
        QuestionData[] tempq;
        if (questionDatas.Length > PreloadCount)
        {
            tempq = new QuestionData[PreloadCount];
            System.Array.Copy(questionDatas, tempq, PreloadCount);
        }
        else
        {
            tempq = questionDatas;
        }
        Dictionary<int, string> letters = new Dictionary<int, string>();
        for (int i = 0; i < tempq.Length; i++)
        {
            letters.Add(i, tempq[i].CorrectAnswer.Data.LetterPrefab);
        }
        yield return letterControl.ILoadLetter(letters);
    }

    #endregion

    #endregion

    /// <summary>
    /// 设置皮肤名称，在启动游戏之前
    /// </summary>
    /// <param name="str"></param>
    public void SetSkinAssetName(string str)
    {
        skinAssetName=str;
    }

    /// <summary>
    /// 设置上次答题得分
    /// </summary>
    /// <param name="scores"></param>
    public void SetLastQuestionScroe(int[] scores)
    {
        // Null or empty arrays are ignored, and any earlier scores are kept.
        if (scores != null && scores.Length != 0)
        {
            LastQuestionScroes = scores;
        }
    }
    public override void OpenGuideStart()
    {
        base.OpenGuideStart();
        // The start guide chains the start clip, the tip clip and the letter tip, each going on
        // only while PlaySoundAble. Without a start clip it logs an error and skips the chain.
        if (guideStartAudioClip)
        {
            UnityFramework.AudioManager.Instance.PlaySound(guideStartAudioClip, false, 1, (clip1) =>
            {
                if (PlaySoundAble())
                {
                    UnityFramework.AudioManager.Instance.PlaySound(tipAudioClip, false, 1, (clip2) =>
                    {
                        if (PlaySoundAble())
                        {
                            OpenGuideTip(true);
                        }
                    });
                }
            });
        }
        else
        {
            Debug.LogError("write guideStartAudioClip no found...");
        }
    } 
    public override void OpenGuideTip(bool operationAble)
    {
        base.OpenGuideTip(operationAble);
        UnityFramework.AudioManager.Instance.PlaySound(questionDatas[CurSubject].CorrectAnswer.GetAudio(), false, 1, (clip2) =>
        {
            if (PlaySoundAble())
            {
                // Input is enabled only after the letter audio ends, and only when operationAble
                // is true.
                if (operationAble)
                {
                    SetHandelAble(operationAble);
                }
            }
        });
    }

    protected override void Operation()
    {
        base.Operation();
        // Any activity stops the idle tip audio and its coroutine.
        if (tipAudioClip)
        {
            UnityFramework.AudioManager.Instance.StopSound(tipAudioClip);
        }
        if (operationCoroutine != null)
        {
            StopCoroutine(operationCoroutine);
        }
    }

    protected override void NoOperation()
    {
        base.NoOperation();
       
        // The idle reminder starts only while no operation is in progress.
        if (!isOperation)
        {
            operationCoroutine = StartCoroutine(INoOperation());
        }
    }

    private IEnumerator INoOperation()
    {
        // The reminder plays the tip clip and then the letter audio, waiting each clip's length,
        // before calling NoOperationCutDown.
        UnityFramework.AudioManager.Instance.PlaySound(tipAudioClip, false, 1);
        yield return new WaitForSeconds(tipAudioClip.length);
        AudioClip letterPre= questionDatas[CurSubject].CorrectAnswer.GetAudio();
        UnityFramework.AudioManager.Instance.PlaySound(letterPre, false, 1);
        yield return new WaitForSeconds(letterPre.length);
        NoOperationCutDown();
    }
}
