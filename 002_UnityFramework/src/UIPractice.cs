/*
 * Screen for the practice step. It is built like the play-with-me screen, but its part-progress
 * bar is placed in the scene rather than loaded, and its sound button's visibility is set by
 * broadcast. OnCreate hooks the PlayWithMeRepeatVoiceButton listener, the sound click and the
 * step-bar callbacks, and OnDestroy undoes each one. GetIntentHandle copies optional extras into
 * UIStepCommon, and the exit, next and sound clicks only broadcast events.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;



/// <summary>
/// 老板主持学生复作业环节
/// </summary>
public class UIPractice : UIBase
{
    [SerializeField]
    private Button SoundBtn;

    [SerializeField]
    private UIStepCommon uiStepCommon;

    [SerializeField]
    private UIPartProgress uiPartProgress;



    public override void OnCreate()
    {
        base.OnCreate();
        BroadcastManager.AddListener<bool>((ushort)EPlayWithMeEvent.PlayWithMeRepeatVoiceButton, ActivePlaySound);
        SoundBtn.onClick.AddListener(PlaySound);
        uiStepCommon.ETOPICSTEP_TYPE = ETOPICSTEP_TYPE.PracticeStep;
        uiStepCommon.ExitStepAction += CloseStep;
        uiStepCommon.NextStepAction += NextStep;

    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        BroadcastManager.RemoveListener<bool>((ushort)EPlayWithMeEvent.PlayWithMeRepeatVoiceButton, ActivePlaySound);
        SoundBtn.onClick.RemoveListener(PlaySound);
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
            // As in the other step screens, CurSubject 2 with SubjectLen 4 is passed as 3 and 4.
            // Both extras must be boxed ints.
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
            // Checked after HadPassed, so a Review step ends with Next hidden.
            if ((STEP_TYPE)stepType == STEP_TYPE.Review)
            {
                uiStepCommon.SetNextActive(false);
            }
        }

        //有关进度条的参数值
        var stepId = intent.GetExtra("stepId");
        if (stepId != null)
            uiStepCommon.stepid = stepId.ToString();

        //B/S 组学新词
        var stepgroup = intent.GetExtra("StepGroup");
        if (stepgroup != null)
            uiPartProgress.Init(ETOPICSTEP_TYPE.PracticeStep, (string[])stepgroup);
        var wordCardType = intent.GetExtra("wordCardType");
        if (wordCardType != null)
        {
            uiStepCommon.WordCardType = (WordCardType)wordCardType;
        }


    }



    void CloseStep()
    {
        BroadcastManager.Broadcast((ushort)EClickStepEvent.ExitStep);

    }

    void NextStep()
    {
        BroadcastManager.Broadcast((ushort)EStuyGameUIEvent.ExternalExecution);
    }

    void PlaySound()
    {
        UmengHandle.Instance.Event(UmengEvent.game_practice_voice);

        // Logs the same analytics event as the play-with-me sound button, then asks listeners to
        // replay the practice voice.
        BroadcastManager.Broadcast((ushort)EPracticeEvent.PracticeRepeatVoice);
    }

    void ActivePlaySound(bool bo)
    {
        // Unity's overloaded bool test is false for a destroyed button, so a broadcast arriving
        // after the object is gone changes nothing.
        if(SoundBtn)
            SoundBtn.gameObject.SetActive(bo);



    }




}
