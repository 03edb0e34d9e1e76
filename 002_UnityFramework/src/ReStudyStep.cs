/*
 * A re-study step that opens the ReStudy UI, moves into its Init state and later shows a game-over
 * panel with a fixed score of 100. Its no-operation tip is a delegate read from the Lua script
 * environment in Start, and PlayNoOperationTip only calls it when it is not null.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using System;
using UnityFramework;
using XLua;
using UnityEngine.UI;


[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
[RequireComponent(typeof(StepInjections))]
public class ReStudyStep : StepBase
{
    public StepInjections StepInjections;
    public AudioClip[] soundRess;
    public Texture2D[] textureRess;
    public QuestionData[] questionDatas;

    //Lua回调
    Action luaNoOperationTip;

    public override void Awake()
    {
        base.Awake();
        StepInjections = GetComponent<StepInjections>();
    }

    public override void Start()
    {
        base.Start();
        // Binds the Lua function before LuaStart runs; gameType is set only after base.Start has
        // returned.
        scriptEnv.Get("NoOperationTip", out luaNoOperationTip);
        gameType = ETOPICSTEP_TYPE.ReStudy;
        LuaStart();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        StopAllCoroutines();
    }

    public override void BeginStep()
    {
        base.BeginStep();
        UIIntent intent = new UIIntent(EUITYPE.ReStudy);
        intent.PutExtra("HadPassed", HadPassed);
        intent.PutExtra("stepType", stepType);
        intent.PutExtra("stepId", StepId);
        intent.PutExtra("StepGroup", StepGroup);
        intent.PutExtra("wordCardType", wordCardType);
        UIManager.Instance.OpenUI(intent);
        // Entering Init after the UI is open triggers Init() through TransState.
        TransState(StateType.Init);
    }

    protected override void InitData()
    {
        questionDatas = GetQuestionData();
    }

    public override void Release()
    {
        base.Release();
        UIManager.Instance.CloseUI(EUITYPE.ReStudy, null);
    }

    public override void Finish()
    {
        // Finishing only saves the archive; base.Finish is not called.
        SaveArchive();
    }

    public void ReNoOperationCutDown()
    {
        // Restarts the idle countdown only while the player has not yet acted.
        if (isOperation == false)
        {
            NoOperationCutDown();
        }
    }

    protected override void NoOperation()
    {
        base.NoOperation();

        if (isOperation == false)
        {
            PlayNoOperationTip();
        }
    }

    protected override void CalculateScore()
    {
        base.CalculateScore();
        stepScore = 100;
    }

    //===>提示
    public void PlayNoOperationTip()
    {
        luaNoOperationTip?.Invoke();
    }

    //切换状态机
    public override void TransState(StateType stateType, params object[] param)
    {
        base.TransState(stateType, param);
        // Keeps the current state in stateType; only Init has a handler here, and other states
        // just reach the base class.
        this.stateType = stateType;
        switch (stateType)
        {
            case StateType.Init:
                Init();
                break;
        }
    }

    //播放游戏通过动画
    protected override IEnumerator IeShowGameOver()
    {
        yield return base.IeShowGameOver();
        yield return new WaitForSeconds(ShowGameOverTime);

        UmengHandle.Instance.FinishLevel(StepId);
        // When PlaySoundAble returns false, no game-over panel opens and FinishStep is not called
        // from here.
        if (PlaySoundAble())
        {
            UIIntent intent = new UIIntent(EUITYPE.GameOver);
            intent.PutExtra("starBeforeSub", StarBeforeSub);
            intent.PutExtra("score", stepScore);
            intent.PutExtra("stepType", stepType);
            UIManager.Instance.OpenUI(intent);
            // The panel stays open for 8 seconds before it is closed and the step finishes.
            yield return new WaitForSeconds(8f);
            UIManager.Instance.CloseUI(EUITYPE.GameOver, null);
            FinishStep();
        }
    }
}
