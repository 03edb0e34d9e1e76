/*
 * Runs a play-style part with no answer checking. Its behaviour comes from the Lua hooks bound by
 * the base class, plus an extra NoOperation hook. BeginPart enters Init and IntoScene, the Answer
 * and Switch states are ignored, and Finish starts the timed exit to QuitPart. Guidance plays the
 * optional intro clip and then the tip clip; after the tip, input is enabled and, if the player
 * has not acted, the no-operation countdown starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using XLua;
using UnityEngine.UI;
using UnityFramework;

public class PlayPart : PartBase
{

    //提示语句
    public AudioClip tipAudioClip;

    public System.Action luaNoOperation;

    public override void Awake()
    {
        base.Awake();

        //part类型
        partTpye = PART_TYPE.Play;
    }

    public override void Start()
    {
        base.Start();

        if (luaScript)
        {
            // Bound after base.Start so it uses the same script environment; if the script lacks
            // it, NoOperation only replays the tip.
            scriptEnv.Get("NoOperation", out luaNoOperation);
        }

        LuaStart();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        //释放语音 www加载释放方式不一样
        if (tipAudioClip)
        {
            // The tip clip's audio data is unloaded on destruction, since this class has no
            // Release override.
            tipAudioClip.UnloadAudioData();
        }
    }

    //开始此部分
    public override void BeginPart(int subjectNum)
    {
        base.BeginPart(subjectNum);
        TransState(StateType.Init);
        TransState(StateType.IntoScene);
    }

    public override void Init()
    {
        base.Init();
        ActivePlaySound(false);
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
            // These states have no handling here, so this class never calls Switch: CurSubject
            // does not advance and the Lua Switch hook is not called.
            case StateType.Switch:
                break;
            case StateType.Finish:

                Finish();
                break;
            default:
                break;
        }
    }

    public override void NoOperation()
    {
        base.NoOperation();

        if (!isOperation)
        {
            OpenGuideTip(false);
            luaNoOperation?.Invoke();
        }
    }

    public override void OpenGuideStart()
    {
        base.OpenGuideStart();

        //开启引导音频
        if (guideStartAudioClip)
        {
            AudioManager.Instance.PlaySound(guideStartAudioClip, false, 1, delegate (AudioClip clip1)
            {
                //停止开启引导讲解
                if (PlaySoundAble())
                {
                    GuideStartEnd();
                    OpenGuideTip(true);
                }
            });
        }
        else
        {
            // Without an intro clip the tip starts at once and GuideStartEnd is skipped.
            if (PlaySoundAble())
            {
                OpenGuideTip(true);
            }
        }
    }

    public override void OpenGuideTip(bool operationAble)
    {
        base.OpenGuideTip(operationAble);

        //开启引导提示音频
        if (tipAudioClip)
        {
            AudioManager.Instance.PlaySound(tipAudioClip, false, 1, delegate (AudioClip clip)
            {
                //停止开启引导提示讲解
                if (PlaySoundAble())
                {
                    GuideTipEnd();
                    if (operationAble)
                    {
                        SetHandelAble(true);
                    }

                    if (!isOperation)
                    {
                        // Called without a null check, so the countdown handle must be set before
                        // guidance runs.
                        NoOperationCutDownHandle.Invoke();
                    }
                }
            });
        }
    }

    //停止讲话
    public override void Operation()
    {
        base.Operation();
        //是否停止讲话
        if (tipAudioClip)
        {
            AudioManager.Instance.StopSound(tipAudioClip);
        }
    }


    #region 协程相关
    //部分结束后退出协程
    protected override IEnumerator IEPartOver()
    {
        yield return new WaitForSeconds(PartOverTime);
        QuitPart();
    }
    #endregion
}
