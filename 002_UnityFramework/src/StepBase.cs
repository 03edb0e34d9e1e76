/*
 * Abstract base for a lesson step that joins C# step logic with a Lua script environment and with
 * callbacks set from outside. A controller sets the Set*Handle callbacks, calls SetQuestions and
 * BeginStep, then drives Init, IntoScene, OutofScene, Switch, Finish and GuideStartEnd. Each of
 * these forwards to the matching Lua function fetched in Start, when one was fetched. Guard flags
 * reset by BeginStep let quitting, finishing and archiving fire their callbacks at most once per
 * begin. While input is enabled, an idle coroutine calls NoOperation after NoOperationTime seconds
 * without a mouse press.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XLua;	

/*
* 知识回顾基类
* 包含大量不同知识点体现形式，可参考其他具体知识实现
*/
[Hotfix(HotfixFlag.Stateless)]
public abstract class StepBase : StepBehaviour,IGuide
{
	#region Variable

	/// <summary>
	/// Each entry is set as a variable in scriptEnv under its name during Start, before the Lua
	/// functions are read.
	/// </summary>
	public Injection[] SceneQueues;								//场景内赋值

    [HideInInspector]
    public STEP_TYPE stepType;                                  //关卡类型

    [HideInInspector]
    public ETOPICSTEP_TYPE gameType;                            //进行的课程类型

    [HideInInspector]
    public StateType stateType;

    public bool isSpecialProgress = false;                   //专项进度

    /// <summary>
    /// Filled by SetAssResource, where a repeated name replaces the earlier object; cleared in
    /// OnDestroy.
    /// </summary>
    protected Dictionary<string, UnityEngine.Object> _assResourceDic = new Dictionary<string, UnityEngine.Object>();

    /// <summary>
    /// These stay null for the step types that return early in Start, so their virtual wrappers do
    /// nothing.
    /// </summary>
    private Action luaInit;
    private Action luaIntoScene;
    private Action luaOutofScene;
    private Action luaSwitch;
    private Action luaFinish;
    private Action luaGuideStartEnd;

    /// <summary>
    /// BeginStep sets this true and QuitStep clears it.
    /// </summary>
    public bool _isAutoQuit;							        //是否需要自动退出

    /// <summary>
    /// Changed only through SetHandelAble, which also drives the idle timer.
    /// </summary>
    private bool handelAble;                                    //是否可操作

    protected bool isOperation = false;							//是否进行操作

    /// <summary>
    /// Seconds without a press before NoOperation runs; with the default of 10, releasing the mouse
    /// and waiting ten seconds triggers it.
    /// </summary>
    protected float NoOperationTime = 10;						//无操作触发时间

    public float ShowGameOverTime = 3f;

    /// <summary>
    /// Restarted by NoOperationCutDown and stopped by Operation and SaveArchive.
    /// </summary>
    private Coroutine CNoOperation;								//无操作计时器

    private QuestionForStep _questions;                         //当前关卡Question

    protected Callback _quitStepHandle;                         //抽象控制器事件接口

    protected Callback _finishStepHandle;                       //抽象控制器事件接口

    protected Action<bool, string, EARCHIVE_KNOWLEDGE_TYPE[], int, int, int, AudioClip> _saveAnswerHandle;   //抽象控制器事件接口

    protected Callback<int> _saveArchiveHandle;                  //抽象控制器事件接口

	public AudioClip guideStartAudioClip;

    #endregion

    #region StepData Definition
    [HideInInspector]
    public int stepScore = 0;      //该关卡获得的积分

    [HideInInspector]
    public int LastArchiveScore = 0;      //上一次该关卡获得的积分，给推荐系统用

    [HideInInspector]
    public float StarBeforeSub = 0;     //上一个关卡结束的时候玩家的总星星数

    [HideInInspector]
    public bool HadPassed = false;        //是否通过了这一关

    [HideInInspector]
    public bool LastQuestion = false;     //是否完成了所有题目

    [HideInInspector]
    public string StepId;      //关卡的ID

    [HideInInspector]
    public string[] StepGroup;     //关卡的所有知识点

    [HideInInspector]
    public WordCardType wordCardType;  //关卡的卡片类型

    [HideInInspector]
    public int[] PartSubjectNum;       //关卡对应的题数
    #endregion

    /// <summary>
    /// Once-only guards for QuitStep, FinishStep and SaveArchive, all reset in BeginStep.
    /// </summary>
    private bool _isQuitStep = false;           //是否退出该课程
    private bool _isFinishStep = false;         //该课程是否通关
    private bool _isSaveArchive = false;        //该课程存档
    #region Basic Abstract Methods
    //初始化学习数据
    protected abstract void InitData();
    #endregion

    #region State Game Basic Methods
    /// <summary>
    /// 开始关卡，在状态游戏进入关卡前处理
    /// </summary>
    public virtual void BeginStep()
    {
        // Takes the account's star total before the step; input is then locked, which also stops
        // the idle timer, before the subclass InitData runs.
        StarBeforeSub = ProxyPlayer.Instance.UserAccountInfo.GameInfo.StarTotal;

        //设置不可操作
        SetHandelAble(false);

        //初始化数据
        InitData();

        // Reset so the quit, finish and archive callbacks can fire again when the same object is
        // begun anew.
        _isQuitStep = false;
        _isFinishStep = false;
        _isSaveArchive = false;

        _isAutoQuit = true;

        if (ProxyPlayer.Instance.MusicSwitch)
        {
            UnityFramework.AudioManager.Instance.SetMusicVolume(1.0f);
        }
    }

    //退出关卡，用于实时统计时长
    public void SetQuitStepHandle(Callback quit)
    {
        _quitStepHandle = quit;
    }

    //完成关卡，提示语音等行为库
    public void SetFinishStepHandle(Callback finish)
    {
        _finishStepHandle = finish;
    }

    //存储做题记录
    public void SetSaveAnswerHandle(Action<bool, string, EARCHIVE_KNOWLEDGE_TYPE[], int, int, int, AudioClip> save)
    {
        _saveAnswerHandle = save;
    }

    //存档回调
    public void SetSaveArchiveHandle(Callback<int> archive)
    {
        _saveArchiveHandle = archive;
    }

    /// <summary>
    /// Returns early when the value is unchanged or this Unity object is destroyed, since a
    /// destroyed UnityEngine.Object converts to false. Otherwise the virtual Operation stops the
    /// idle timer, a new countdown starts only when enabling, and the value is stored and
    /// broadcast. Example: true starts a fresh countdown and sends SET_STEP_HANDLE_ABLE with true.
    /// </summary>
    public void SetHandelAble(bool value)
    {
        if (handelAble == value || !this)
            return;

        Operation();

        if (value)
        {
            NoOperationCutDown();
        }

        handelAble = value;

        UnityFramework.BroadcastManager.Broadcast(MSG.SET_STEP_HANDLE_ABLE, handelAble);
    }

    public bool GetHandelAble()
    {
        return handelAble;
    }
    /// <summary>
    /// 获取当前知识点Questions
    /// </summary>
    /// <returns></returns>
    protected QuestionData[] GetQuestionData()
    {
        // Classroom and FunAnimation steps get null. Other types read the object given to
        // SetQuestions, so that call must come first.
        if (gameType == ETOPICSTEP_TYPE.Classroom || gameType == ETOPICSTEP_TYPE.FunAnimation)
            return null;

        return _questions.Questions;
    }

    public void SetAssResource(string name, UnityEngine.Object resource)
    {
        if (_assResourceDic.ContainsKey(name))
        {
            _assResourceDic[name] = resource;
            return;
        }


        _assResourceDic.Add(name, resource);
    }

    public UnityEngine.Object GetAssResource(string name)
    {
        UnityEngine.Object obj = null;
        // An unknown name logs a warning with the step's GameObject name and returns null.
        if (!_assResourceDic.TryGetValue(name, out obj))
        {
            Debug.LogWarning("关卡 " + gameObject.name + "资源丢失 = " + name);
        }
        return obj;
    }

    protected void ClearAssResource()
    {
        _assResourceDic.Clear();
    }

    public void SetQuestions(QuestionForStep que)
    {
        _questions = que;
    }
    #endregion

    #region Basic
    /// <summary>
    /// Start
    /// </summary>
    public override void Start()
    {
        // The broadcast listeners are added for every game type. The five listed types return
        // before base.Start and the Lua lookup, which leaves every Lua delegate null.
        UnityFramework.BroadcastManager.AddListener(MSG.GAME_FINISH, QuitStep);
        UnityFramework.BroadcastManager.AddListener(MSG.GAME_OVER, FinishStep);
        if (gameType == ETOPICSTEP_TYPE.FunAnimation || gameType == ETOPICSTEP_TYPE.Classroom||
            gameType == ETOPICSTEP_TYPE.WriteWithMe || gameType == ETOPICSTEP_TYPE.ReviewStep ||
            gameType == ETOPICSTEP_TYPE.PracticeStep)
            return;

        base.Start();

        // For Lua-driven types SceneQueues must be set here, since it is enumerated without a
        // check.
        foreach (var item in SceneQueues)
        {
            scriptEnv.Set(item.name, item.value);
        }

        // Each delegate is later called with ?.Invoke, so any left null does nothing.
        scriptEnv.Get("Init", out luaInit);
        scriptEnv.Get("IntoScene", out luaIntoScene);
        scriptEnv.Get("OutofScene", out luaOutofScene);
        scriptEnv.Get("Switch", out luaSwitch);
        scriptEnv.Get("Finish", out luaFinish);
        scriptEnv.Get("GuideStartEnd", out luaGuideStartEnd);
    }

    /// <summary>
    /// Update
    /// </summary>
    public override void Update()
    {
        base.Update();

        // A press stops the countdown and a release restarts it, so idle time is counted only from
        // the last release. Holding the button down never triggers NoOperation.
        if (handelAble)
        {
            if (Input.GetMouseButtonDown(0))
            {
                Operation();
            }

            if (Input.GetMouseButtonUp(0))
            {
                NoOperationCutDown();
            }
        }

    }

    protected void NoOperationCutDown()
    {
        // Does nothing once the step has quit or finished. Otherwise any running countdown is
        // stopped first, so only one idle timer exists.
        if (PlaySoundAble())
        {
            if (CNoOperation != null)
                StopCoroutine(CNoOperation);

            CNoOperation = StartCoroutine(INoOperation());
        }

    }

    private IEnumerator INoOperation()
    {
        yield return new WaitForSeconds(NoOperationTime);

        NoOperation();
    }

    /// <summary>
    /// 玩家进行了操作
    /// </summary>
    protected virtual void Operation()
    {
        // Overrides should keep the base call, or the idle timer is not stopped.
        isOperation = true;

        if (CNoOperation != null)
            StopCoroutine(CNoOperation);
    }

    /// <summary>
    /// 玩家没有操作，由于等待操作类的继承
    /// </summary>
    protected virtual void NoOperation()
    {
        // Reached only from INoOperation when the countdown completes.
        isOperation = false;
    }

    /// <summary>
    /// 移除步骤，由于垃圾回收的继承
    /// </summary>
    public override void OnDestroy()
    {
        // Removes the listeners Start added, stops the idle timer along with every other
        // coroutine, and drops the injections and cached assets.
        base.OnDestroy();

        UnityFramework.BroadcastManager.RemoveListener(MSG.GAME_FINISH, QuitStep);
        UnityFramework.BroadcastManager.RemoveListener(MSG.GAME_OVER, FinishStep);

        SceneQueues = null;
        StopAllCoroutines();
        ClearAssResource();

    }

    /// <summary>
    /// 退出该关卡
    /// </summary>
    public virtual void QuitStep()
    {
        // Reached by direct calls and by the GAME_FINISH broadcast; the guard makes the quit
        // callback run once per BeginStep.
        if (_isQuitStep)
            return;

        _isQuitStep = true;
        _isAutoQuit = false;

        _quitStepHandle?.Invoke();
    }

    /// <summary>
    /// 完成关卡
    /// </summary>
    public virtual void FinishStep()
    {
        // Reached by direct calls and by the GAME_OVER broadcast; guarded like QuitStep.
        if (_isFinishStep)
            return;

        _isFinishStep = true;

        _finishStepHandle?.Invoke();
    }

    /// <summary>
    /// 是否禁用语音
    /// </summary>
    /// <returns></returns>
    public bool PlaySoundAble()
    {
        // False once the step has quit or finished; NoOperationCutDown uses it to stop starting
        // new idle timers.
        bool status = true;
        if (_isQuitStep || _isFinishStep)
        {
            status = false;
        }

        return status;
    }

    /// <summary>
    /// Save answer
    /// </summary>
    /// <param name="correct"></param>
    public virtual void SaveAnswer(bool correct, string knowledge, EARCHIVE_KNOWLEDGE_TYPE[] earchiveTypes,int score = 0,int chanceTimes = 0,int mistakeTimes = 0, AudioClip clip = null)
    {
		// Every argument goes unchanged to the answer callback; with no callback set, nothing is
		// recorded.
		_saveAnswerHandle?.Invoke(correct, knowledge, earchiveTypes, score, chanceTimes, mistakeTimes, clip);
	}

    /// <summary>
    /// Save archive
    /// </summary>
    public virtual void SaveArchive()
    {
        // Runs once per BeginStep. CalculateScore fills stepScore before the archive callback
        // receives it, then the idle timer stops and IeShowGameOver starts. Example: a subclass
        // setting stepScore = 3 sends 3, and a second call returns at once.
        if (_isSaveArchive)
        {
            return;
        }

        _isSaveArchive = true;

        CalculateScore();
        _saveArchiveHandle?.Invoke(stepScore);


        if (CNoOperation != null)
        {
            StopCoroutine(CNoOperation);
        }

        StartCoroutine(IeShowGameOver());

    }

    /// <summary>
    /// Release this step when exit 
    /// </summary>
    public virtual void Release()
    {
        //GC
        if (_questions != null)
        {
            // After this, SetQuestions is needed again before GetQuestionData serves a
            // question-based type.
            _questions.Clear();
        }
        _questions = null;
    }
    #endregion

    #region IState Methods

    /// <summary>
    /// TransState
    /// </summary>
    /// <param name="stateType"></param>
    /// <param name="param"></param>
    public virtual void TransState(StateType stateType, params object[] param) { }

    /// <summary>
    /// 容器执行步骤时调用
    /// </summary>
    public virtual void Init() 
    {
        luaInit?.Invoke();
    }

    /// <summary>
    /// 进入当前步骤
    /// </summary>
    public virtual void IntoScene() 
    {
        luaIntoScene?.Invoke();
    }

    public virtual void OutofScene() 
    {
        luaOutofScene?.Invoke();
    }

    public virtual void Switch()
    {

        // Locks input, which also stops the idle timer, before the Lua Switch runs.
        SetHandelAble(false);

        luaSwitch?.Invoke();
	}

    /// <summary>
    /// Finish
    /// </summary>
    public virtual void Finish()
    {
        luaFinish?.Invoke();
    }

    public virtual void GuideStartEnd()
    {
        luaGuideStartEnd?.Invoke();
    }

    #endregion

    #region Guide
    public virtual void OpenGuideStart() { }


    public virtual void OpenGuideTip(bool operationAble) { }

    #endregion

    #region Tools

    /// <param name="courseType"></param>
    public void SetCourseType(STEP_TYPE courseType)
    {
        this.stepType = courseType;
    }

    /// <summary>
    /// Calculate this step final score
    /// </summary>
    protected virtual void CalculateScore()
    {
    }

    protected virtual IEnumerator IeShowGameOver()
    {
        yield return null;
    }
    #endregion
}

/// <summary>
/// State identifiers taken by TransState and held in the stateType field.
/// </summary>
public enum StateType
{
    CENTER_START, TITLE, VIDEO, QUIZ, END, BOOM, TUTORIAL, MOVEOPTION,
    Init, IntoScene, OutofScene, Switch, Answer, Result, Grade, LetterResult, WordResult, Finish,
}

/// <summary>
/// 单个数据注入挂载
/// </summary>
[System.Serializable]
public class Injection
{
    /// <summary>
    /// Variable name under which Start stores value in the Lua environment.
    /// </summary>
    public string name;
    public GameObject value;
}
