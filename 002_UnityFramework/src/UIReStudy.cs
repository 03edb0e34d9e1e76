/*
 * Screen for the re-study step. On each intent it copies the pass flag, step type, step id and
 * word-card type into the shared UIStepCommon, and hands any StepGroup to its part-progress bar.
 * Exit and next clicks on the step bar only broadcast events for other handlers. OnCreate and
 * OnDestroy add and remove the ReStudyEnd listener and the step-bar callbacks in matching pairs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
///     课程复学
/// </summary>
public class UIReStudy : UIBase
{
    [SerializeField]
    private UIStepCommon uiStepCommon;

    [SerializeField]
    private UIPartProgress uiPartProgress;

    public override void OnCreate()
    {
        base.OnCreate();
        BroadcastManager.AddListener<string, object, object>((ushort)EBaseUIEvent.ReStudyEnd, OnCustomEvent);
        uiStepCommon.ETOPICSTEP_TYPE = ETOPICSTEP_TYPE.ReStudy;
        uiStepCommon.ExitStepAction += CloseStep;
        uiStepCommon.NextStepAction += NextStep;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        BroadcastManager.RemoveListener<string, object, object>((ushort)EBaseUIEvent.ReStudyEnd, OnCustomEvent);

        uiStepCommon.ExitStepAction -= CloseStep;
        uiStepCommon.NextStepAction -= NextStep;
    }

    public override void OnBackPressed()
    {
        BroadcastManager.Broadcast((ushort)EStuyGameUIEvent.EExitUIComom); //会触发特殊环节的退出清理操作，需要特殊注意
    }


    private void OnCustomEvent(string key, object param2, object param3)
    {

    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);

        //流程结果值，是否 指向下一步
        var hadPassed = intent.GetExtra("HadPassed");
        if (hadPassed != null)
        {
            uiStepCommon.hadPassed = (bool)hadPassed;
            // Next is shown only when HadPassed is true, and a Review step type below hides it
            // again.
            uiStepCommon.SetNextActive((bool)hadPassed);
        }

        //流程当前环节类型
        var stepType = intent.GetExtra("stepType");
        if (stepType != null)
        {
            uiStepCommon.STEP_TYPE = (STEP_TYPE)stepType;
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
            uiPartProgress.Init(ETOPICSTEP_TYPE.ReStudy, (string[])stepgroup);

        var wordCardType = intent.GetExtra("wordCardType");
        if (wordCardType != null)
        {
            // wordCardType is unboxed straight to the enum, so it must be boxed as WordCardType or
            // as its underlying integer type.
            uiStepCommon.WordCardType = (WordCardType)wordCardType;
        }
    }

    private void CloseStep()
    {
        BroadcastManager.Broadcast((ushort)EClickStepEvent.ExitStep);
    }

    private void NextStep()
    {
        BroadcastManager.Broadcast((ushort)EStuyGameUIEvent.ExternalExecution);
    }
}
