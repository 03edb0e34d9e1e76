/*
 * Screen for the review step. It sets the step-bar type and forwards exit and next clicks from
 * UIStepCommon as broadcasts. On each intent it fills the bar's progress visibility, counter, pass
 * state, step type and step id, and a back press broadcasts the common exit event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// 复习环节，阅读单词，语音... 主要目的是多与学生进行交互
/// </summary>
public class UIReviewStep : UIBase
{

    [SerializeField]
    private UIStepCommon uiStepCommon;


    public override void OnCreate()
    {
        base.OnCreate();
        uiStepCommon.ETOPICSTEP_TYPE = ETOPICSTEP_TYPE.ReviewStep;
        uiStepCommon.ExitStepAction += CloseStep;
        uiStepCommon.NextStepAction += NextStep;


    }

    public override void OnDestroy()
    {
        base.OnDestroy();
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
            // The bar's progress is hidden when isSpecialProgress is true and shown when it is
            // false.
            uiStepCommon.SetProgressActive(!(bool)isSpecialProgress);
        }

        //显示某个小环节 的最大 数量
        var curSubject = intent.GetExtra("CurSubject");
        var subjectLen = intent.GetExtra("SubjectLen");
        if (curSubject != null && subjectLen != null)
        {
            // CurSubject is shifted by one for display, so 0 of 3 goes out as 1 and 3.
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
            if ((STEP_TYPE)stepType == STEP_TYPE.Review)
            {
                // Overrides the HadPassed result above, so Review leaves Next hidden.
                uiStepCommon.SetNextActive(false);
            }
        }

        //有关进度条的参数值
        var stepId = intent.GetExtra("stepId");
        if (stepId != null)
            uiStepCommon.stepid = stepId.ToString();


    }



    void CloseStep()
    {
        // Exit and next only broadcast; whatever handles ExitStep or ExternalExecution decides
        // what happens.
        BroadcastManager.Broadcast((ushort)EClickStepEvent.ExitStep);

    }

    void NextStep()
    {
        BroadcastManager.Broadcast((ushort)EStuyGameUIEvent.ExternalExecution);
    }



}
