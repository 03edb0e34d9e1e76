/*
 * Writing practice screen that sets up a shared UIStepCommon as a WriteWithMe step. It forwards
 * the exit and next callbacks as CloseStep and NextStep broadcasts, and copies optional pass
 * state, step type and step id from the intent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIWriteWithMe : UIBase
{
    [SerializeField] private UIStepCommon uiStepCommon;

    private Image bgImg;
    private ParticleSystem moveParticle;

    public override void OnCreate()
    {
        base.OnCreate();
        uiStepCommon.ETOPICSTEP_TYPE = ETOPICSTEP_TYPE.WriteWithMe;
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
        // UIStepCommon handles this broadcast with its exit handler, so the back key acts like the
        // exit button.
        BroadcastManager.Broadcast(AppEvent.OpenStudyCloseAlert);
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);

        var hadPassed = intent.GetExtra("HadPassed");
        if (hadPassed!=null)
        {
        // Stored before SetNextActive, which only shows the next button once hadPassed is true.
        uiStepCommon.hadPassed = (bool) hadPassed;
        uiStepCommon.SetNextActive((bool)hadPassed);
        }
        
        var stepType = intent.GetExtra("stepType");
        if (stepType!=null)
        {
        uiStepCommon.STEP_TYPE = (STEP_TYPE)stepType;
            // Checked after HadPassed, so review steps end with the next button hidden.
            if ((STEP_TYPE)stepType == STEP_TYPE.Review)
            {
                uiStepCommon.SetNextActive(false);
            }
        }
        
        var stepId = intent.GetExtra("stepId");
        if (stepId!=null)
        {
        uiStepCommon.stepid = stepId.ToString();
        }
    }

    void CloseStep()
    {
        BroadcastManager.Broadcast(AppEvent.CloseStep);
    }

    void NextStep()
    {
        BroadcastManager.Broadcast(AppEvent.NextStep);
    }
}
