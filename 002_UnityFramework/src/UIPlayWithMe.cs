/*
 * Screen for the play-with-me step. It fills the shared UIStepCommon bar from intent extras,
 * toggles its own sound and submit buttons, and turns clicks into broadcasts. OnCreate subscribes
 * to the StudyStart broadcast and wires the buttons and step-bar callbacks, and OnDestroy removes
 * each of these in matching pairs. GetIntentHandle runs per intent and may load and attach a
 * part-progress prefab asynchronously. SayWithMeScoreAudioClip is a serializable holder for an
 * array of clips.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// 和音频玩/和Ta玩
/// </summary>
public class UIPlayWithMe : UIBase
{
    [SerializeField]
    private Button SoundBtn;

    [SerializeField]
    private Button SubmitBtn;

    [SerializeField]
    private UIStepCommon uiStepCommon;



    public override void OnCreate()
    {
        base.OnCreate();
        // The bool carried by StudyStart decides whether the submit button is shown; SubmitAnswer
        // hides it again.
        BroadcastManager.AddListener<bool>((ushort)ESetSubmitBtn.StudyStart, SetSubmitBtn);
        SoundBtn.onClick.AddListener(PlaySound);
        SubmitBtn.onClick.AddListener(SubmitAnswer);

        uiStepCommon.ETOPICSTEP_TYPE = ETOPICSTEP_TYPE.PlayWithMe;
        uiStepCommon.ExitStepAction += CloseStep;
        uiStepCommon.NextStepAction += NextStep;

    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        BroadcastManager.RemoveListener<bool>((ushort)ESetSubmitBtn.StudyStart, SetSubmitBtn);
        SoundBtn.onClick.RemoveListener(PlaySound);
        SubmitBtn.onClick.RemoveListener(SubmitAnswer);

        uiStepCommon.ExitStepAction -= CloseStep;
        uiStepCommon.NextStepAction -= NextStep;


    }



    public override void OnBackPressed()
    {
        BroadcastManager.Broadcast((ushort)EStuyGameUIEvent.EExitUIComom);
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        // Both buttons start hidden on every intent; only optionType can show the sound button and
        // only StudyStart can show submit.
        SoundBtn.gameObject.SetActive(false);
        SubmitBtn.gameObject.SetActive(false);
        //UIPlayWithMe是否为特殊的环节类型，即暂时不用 正常进度条的样式
        var isSpecialProgress = intent.GetExtra("isSpecialProgress");
        if (isSpecialProgress != null)
        {
            uiStepCommon.SetProgressActive(!(bool)isSpecialProgress);
        }

        //显示某个小环节 的最大 数量
        var curSubject = intent.GetExtra("CurSubject");
        var subjectLen = intent.GetExtra("SubjectLen");
        if (curSubject != null && subjectLen != null)
        {
            // CurSubject is zero-based here: CurSubject 0 with SubjectLen 5 is passed as 1 and 5.
            // Both extras must be present and boxed as int, or the cast throws.
            uiStepCommon.SetProgressTxt((int)curSubject + 1, (int)subjectLen);
        }

        //流程结果值，是否 指向下一步
        var hadPassed = intent.GetExtra("HadPassed");
        if (hadPassed != null)
        {
            uiStepCommon.hadPassed = (bool)hadPassed;
            uiStepCommon.SetNextActive((bool)hadPassed);
        }

        //流程当前环节类型
        var stepType = intent.GetExtra("stepType");
        if (stepType != null)
        {
            uiStepCommon.STEP_TYPE = (STEP_TYPE)stepType;
            // This runs after the HadPassed block, so a Review step keeps Next hidden even when
            // HadPassed is true.
            if ((STEP_TYPE)stepType == STEP_TYPE.Review)
            {
                uiStepCommon.SetNextActive(false);
            }
        }

        //有关进度条的参数值
        var stepId = intent.GetExtra("stepId");
        if (stepId != null)
            uiStepCommon.stepid = stepId.ToString();

        //选项点击的类型 选项实现方式的类型
        var optionType = intent.GetExtra("optionType");
        if (optionType != null)
        {
            // Click and Drag show the sound button and Sound hides it. Any other value leaves it
            // hidden from the reset above.
            switch ((OptionType)optionType)
            {
                case OptionType.Click:
                    SoundBtn.gameObject.SetActive(true);
                    break;
                case OptionType.Drag:
                    SoundBtn.gameObject.SetActive(true);
                    break;
                case OptionType.Sound:
                    SoundBtn.gameObject.SetActive(false);
                    break;
                default:
                    break;
            }
        }

        //B/S 组学新词
        var stepgroup = intent.GetExtra("StepGroup");
        if (stepgroup != null)
        {
            // Reads stepid as set from the stepId extra above, so that block must come first. Only
            // ids containing A1 or B1 get the part-progress bar.
            if (uiStepCommon.stepid.Contains("A1") || uiStepCommon.stepid.Contains("B1"))
            {
                // Loads asynchronously. The callback instantiates the first loaded asset as a
                // child of this screen, initialises it with the StepGroup strings, then unloads
                // the load item. If loading does not reach LOAD_DONE, nothing is created.
                AssetItem asset = new AssetItem("ui/playwithme", "uipartprogress").SetHotUpdate(true).SetFinishCallBack(
                    (AssetItem item) =>
                    {
                        if (item.AssetStage == EASSETSTAGE.LOAD_DONE)
                        {
                            Instantiate(item.AssetObjectDic[item.AssetNameList[0]] as GameObject,this.transform).GetComponent<UIPartProgress>().Init(ETOPICSTEP_TYPE.PlayWithMe, (string[])stepgroup);
                            ResourcesManager.Instance.UnLoad(item);
                        }
                        
                    })
                    ;
                ResourcesManager.Instance.Load(asset);
            }
        }

      


    }
    private void SetSubmitBtn(bool value)
    {
        SubmitBtn.gameObject.SetActive(value);
    }

    void CloseStep()
    {
        BroadcastManager.Broadcast((ushort)EClickStepEvent.ExitStep);

    }

    void NextStep()
    {
        BroadcastManager.Broadcast((ushort)EStuyGameUIEvent.ExternalExecution);
    }

    void SubmitAnswer()
    {
        SetSubmitBtn(false);
        // Hides submit before broadcasting, so a second click cannot reach this handler.
        BroadcastManager.Broadcast((ushort)ESetSubmitBtn.StudyEnd);
    }

    void PlaySound()
    {
        UmengHandle.Instance.Event(UmengEvent.game_practice_voice);
        BroadcastManager.Broadcast((ushort)ESthItemEvent.PlayWithMeRepeatVoice);
    }


}

/// <summary>
/// Marked serializable so that a field of this type, with its clip array, can be stored by Unity's
/// serializer.
/// </summary>
[System.Serializable]
public class SayWithMeScoreAudioClip
{
    public AudioClip[] ScoreAudioClip;
}
