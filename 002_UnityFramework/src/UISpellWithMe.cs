/*
 * Spell practice screen that configures a shared UIStepCommon and turns its exit and next
 * callbacks into app-wide broadcasts. OnCreate sets the step type and subscribes, OnDestroy
 * unsubscribes, and GetIntentHandle copies optional intent extras onto the step bar and part
 * progress.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UISpellWithMe : UIBase
{
    [SerializeField] private Button SoundBtn;
    [SerializeField] private UIStepCommon uiStepCommon;
    [SerializeField] private UIPartProgress uiPartProgress;
   

    public override void OnCreate()
    {
        base.OnCreate();
        SoundBtn.onClick.AddListener(PlaySound);
        // Set first because SetNextActive and the exit handler in UIStepCommon both branch on this
        // type.
        uiStepCommon.ETOPICSTEP_TYPE = ETOPICSTEP_TYPE.SpellWithMe;
        uiStepCommon.ExitStepAction += CloseStep;
        uiStepCommon.NextStepAction += NextStep;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        SoundBtn.onClick.RemoveListener(PlaySound);
        uiStepCommon.ExitStepAction -= CloseStep;
        uiStepCommon.NextStepAction -= NextStep;
    }

    public override void OnBackPressed()
    {
        // UIStepCommon listens for this event and runs its exit handler, so the back key acts like
        // the exit button.
        BroadcastManager.Broadcast(AppEvent.OpenStudyCloseAlert);
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        // Each extra is applied only when GetExtra returns non-null. The casts unbox to exact
        // types, so a boxed value of another type throws InvalidCastException.
        var specialTopic = intent.GetExtra("isSpecialProgress");
        if (specialTopic!=null)
        {
            uiStepCommon.SetProgressActive(!(bool)specialTopic);
        }

        var curSubject = intent.GetExtra("CurSubject");
        var subjectLen = intent.GetExtra("SubjectLen");
        if (curSubject!=null&&subjectLen!=null)
        {
            // The subject index is zero-based: CurSubject 0 with SubjectLen 4 shows 1/4.
            uiStepCommon.SetProgressTxt((int)curSubject+1,(int)subjectLen);
        }
        var hadPassed = intent.GetExtra("HadPassed");
        if (hadPassed!=null)
        {
            // hadPassed is stored before SetNextActive, because that method only shows the next
            // button once hadPassed is true.
            uiStepCommon.hadPassed = (bool) hadPassed;
            uiStepCommon.SetNextActive((bool)hadPassed);
        }

        var stepType = intent.GetExtra("stepType");
        if (stepType!=null)
        {
            uiStepCommon.STEP_TYPE = (STEP_TYPE)stepType;
            // Read after HadPassed, so a review step hides the next button even if HadPassed
            // showed it.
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
        
        var stepGroup = intent.GetExtra("StepGroup");
        if (stepGroup!=null)
        {
            uiPartProgress.Init(ETOPICSTEP_TYPE.SpellWithMe,(string[])stepGroup);
        }
        
        var wordCardType = intent.GetExtra("wordCardType");
        if (wordCardType!=null)
        {
            uiStepCommon.WordCardType = (WordCardType)wordCardType;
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

    void PlaySound()
    {
        UmengHandle.Instance.Event(UmengEvent.game_practice_voice);
        BroadcastManager.Broadcast(AppEvent.SpeankSayWithMe);
    }
   
}
