/*
 * Shared base for one quiz part. It holds the part's questions, its Lua hooks and the callbacks
 * set by whoever runs the part, and it drives the part subject by subject. When a Lua script is
 * attached, Start publishes each SceneQueues entry into the Lua environment and binds the Lua
 * lifecycle functions, and the virtual methods forward to them when bound. A runner calls
 * BeginPart, and subclasses move through states with TransState. SwitchReady then paces leaving,
 * switching and entering until the last subject leads to Finish and, after IEPartOver, to
 * QuitPart. The isQuit flag, set by QuitPart or Release, stops further switching and guarded sound
 * callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XLua;
using CustomEncryption;

/// <summary>
/// 部分基类
/// </summary>
[RequireComponent(typeof(StepInjections))]
public abstract class PartBase : StepBehaviour, IGuide
{
    //注入
    public StepInjections StepInjections;

    //当前题部分类型
    [HideInInspector]
    public ETOPICSTEP_TYPE gameType;

    //当前题部分部分
    public PART_TYPE partTpye;

    //问题数据
    public QuestionData[] questionDatas;

    //开启引导说话音频
    public AudioClip guideStartAudioClip;

    //场景注入
    public Injection[] SceneQueues;

    //-------------------Lua相关-------------------

    private System.Action luaInit;
    private System.Action luaIntoScene;
    private System.Action luaOutofScene;
    private System.Action<bool> luaResult;
    private System.Action<string> luaAnswer;
    private System.Action luaSwitch;
    private System.Action luaFinish;
    private System.Action luaGuideStartEnd;
    private System.Action luaGuideTipEnd;

    //----------------------------------------------

    //部分题目数目
    public int SubjectNum;

    //部分当前题目数目
    public int CurSubject;

    //题目Id
    [HideInInspector]
    public string StepId;

    //是否操作
    protected bool isOperation;

    //是否退出
    private bool isQuit;

    //需要在调用的方法
    //part保存
    public Action<bool, string, EARCHIVE_KNOWLEDGE_TYPE[], int, int, int, AudioClip> SaveAnswerHandle;

    //游戏可操作设置
    public Action<bool> OperationHandle;

    //退出部分
    public Action QuitHandle;

    //切换题目
    public Action SwitcHandle;

    //回答正确一题
    public Action CorrectSubjectHandle;

    //计算总分
    public Action<int> GradeTotalHandle;

    /// <summary>
    /// Subclasses invoke this directly, without a null check, when guide audio ends and the player
    /// has not acted, so it must be set before guidance runs.
    /// </summary>
    public Action NoOperationCutDownHandle;

    #region 外部参数设置
    //离开场景等待时间
    public float OutofSceneTime;

    //切换题目等待时间
    public float SwitchTime;

    //题目结束等待退出时间
    public float PartOverTime;
    #endregion

    //----------------------------------------------

    public override void Awake()
    {
        base.Awake();

        StepInjections = GetComponent<StepInjections>();
    }

    public override void Start()
    {
        base.Start();

        //-------------------Lua相关-------------------

        if (luaScript)
        {
            // Each injection becomes a Lua global named by its name field, so Lua code can reach
            // scene objects; a repeated name overwrites the earlier value.
            foreach (var item in SceneQueues)
            {
                scriptEnv.Set(item.name, item.value);
            }

            // A delegate left null here makes the matching virtual method do nothing, because each
            // one calls its delegate with ?.Invoke.
            scriptEnv.Get("Init", out luaInit);
            scriptEnv.Get("IntoScene", out luaIntoScene);
            scriptEnv.Get("OutofScene", out luaOutofScene);
            scriptEnv.Get("Result", out luaResult);
            scriptEnv.Get("SetAnswer", out luaAnswer);
            scriptEnv.Get("Switch", out luaSwitch);
            scriptEnv.Get("Finish", out luaFinish);
            scriptEnv.Get("GuideStartEnd", out luaGuideStartEnd);
            scriptEnv.Get("GuideTipEnd", out luaGuideTipEnd);
        }
        //-------------------Lua相关-------------------
    }

    /// <summary>
    /// Resets per-run state before a subclass enters its first subject. Input is switched off
    /// through OperationHandle, the quit flag is cleared so switching and guarded sounds work
    /// again, and the subject counter restarts at 0.
    /// </summary>
    public virtual void BeginPart(int subjectNum)
    {
        SetHandelAble(false);
        isQuit = false;
        CurSubject = 0;

        isOperation = false;
        SubjectNum = subjectNum;
    }

    public virtual void Init()
    {
        luaInit?.Invoke();
    }

    public virtual void IntoScene()
    {
        luaIntoScene?.Invoke();
    }

    public virtual void OutofScene()
    {
        luaOutofScene?.Invoke();
    }

    public virtual void GuideStartEnd()
    {
        luaGuideStartEnd?.Invoke();
    }

    public virtual void GuideTipEnd()
    {
        luaGuideTipEnd?.Invoke();
    }

    public virtual void Result(bool result)
    {
        luaResult?.Invoke(result);
    }

    public virtual void AnswerTolua(string answer)
    {
        luaAnswer?.Invoke(answer);
    }

    public virtual void Switch()
    {
        // The counter moves before the Lua hook, so Lua and any override code after base.Switch
        // already see the new subject index.
        CurSubject++;
        luaSwitch?.Invoke();
    }

    public virtual void Finish()
    {
        luaFinish?.Invoke();
        // Finish only starts the exit delay; QuitPart is reached when the subclass's IEPartOver
        // calls it.
        StartCoroutine(IEPartOver());
    }

    protected abstract IEnumerator IEPartOver();

    //退出
    public virtual void QuitPart()
    {
        // QuitHandle fires at most once until BeginPart clears the flag, and never after Release
        // has set it.
        if (isQuit)
        {
            return;
        }

        isQuit = true;
        QuitHandle?.Invoke();
    }

    //切换准备
    public void SwitchReady()
    {
        // !this is Unity's destroyed-object test, so a late audio callback on a destroyed or quit
        // part starts no coroutine.
        if (isQuit || !this)
        {
            return;
        }

        StartCoroutine(ISwitch());
    }

    private IEnumerator ISwitch()
    {
        //离开场景
        yield return new WaitForSeconds(OutofSceneTime);
        TransState(StateType.OutofScene);

        //切换状态间隔
        yield return new WaitForSeconds(SwitchTime);
        // CurSubject is zero-based. With SubjectNum 3, subjects 0 and 1 switch to the next one,
        // while at subject 2 the test 2 < 2 fails and the part finishes.
        if (CurSubject < SubjectNum - 1)
        {
            //切换
            SwitcHandle?.Invoke();
            // SwitcHandle runs before the Switch state, so the external listener is notified
            // before Switch advances CurSubject.
            TransState(StateType.Switch);

            //一秒后进入场景
            yield return new WaitForSeconds(1.0f);

            //进入下一题
            TransState(StateType.IntoScene);
        }
        else
        {
            //结束
            TransState(StateType.Finish);
        }

        yield return null;
    }

    //销毁函数
    public override void OnDestroy()
    {
        base.OnDestroy();
        StopAllCoroutines();
        if (guideStartAudioClip)
        {
            guideStartAudioClip.UnloadAudioData();
        }
    }

    #region 设置外部事件
    public void SetSaveAnswerHandle(Action<bool, string, EARCHIVE_KNOWLEDGE_TYPE[], int, int, int, AudioClip> save)
    {
        SaveAnswerHandle = save;
    }

    public void SetOperationHandel(Action<bool> func)
    {
        OperationHandle = func;

    }

    public void SetQuitHandel(Action func)
    {
        QuitHandle = func;
    }

    public void SetSwitchHandel(Action func)
    {
        SwitcHandle = func;
    }

    public void SetCorrectSubjectHandle(Action func)
    {
        CorrectSubjectHandle = func;
    }

    public void SetGradeTotalHandle(Action<int> func)
    {
        GradeTotalHandle = func;
    }

    public void SetNoOperationCutDownHandel(Action func)
    {
        NoOperationCutDownHandle = func;
    }
    #endregion

    #region 调用外部事件
    public virtual void SaveAnswer(bool correct, string knowledge, EARCHIVE_KNOWLEDGE_TYPE[] earchiveTypes, int score = 0, int chanceTimes = 0, int mistakeTimes = 0, AudioClip clip = null)
    {
        SaveAnswerHandle?.Invoke(correct, knowledge, earchiveTypes, score, chanceTimes, mistakeTimes, clip);
    }

    public void SetHandelAble(bool value)
    {
        // Input changes are dropped while the GameObject is inactive, so OperationHandle is not
        // reached for a hidden part.
        if (gameObject.activeSelf)
        {
            OperationHandle?.Invoke(value);
        }
    }
    #endregion

    #region 状态切换
    /// <summary>
    /// Empty here; each subclass maps states to its lifecycle methods, and ISwitch relies on those
    /// overrides to act on OutofScene, Switch, IntoScene and Finish.
    /// </summary>
    public virtual void TransState(StateType stateType, params object[] param) { }
    #endregion

    #region 接口实现
    public virtual void OpenGuideStart() { }
    public virtual void OpenGuideTip(bool operationAble) { }

    public virtual void Operation()
    {
        isOperation = true;
    }

    public virtual void NoOperation()
    {
        isOperation = false;
    }

    public virtual void Release()
    {
        // Marks the part as quit without calling QuitHandle. This stops PlaySoundAble-guarded
        // callbacks and blocks SwitchReady.
        isQuit = true;
    }
    #endregion

    #region UtilityFunc
    public bool PlaySoundAble()
    {
        // Async audio callbacks check this before each step, so they stop once the part has quit,
        // been released or been deactivated.
        return (!isQuit && gameObject.activeSelf);
    }

    public void ActivePlaySound(bool bo)
    {

        UnityFramework.BroadcastManager.Broadcast(UnityFramework.EEVENT_TYPE.EEVENT_ACTIVE_PLAY_SOUND, bo);

    }
    #endregion

}
