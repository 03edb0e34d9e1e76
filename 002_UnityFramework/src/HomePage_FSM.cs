using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 状态机基类
/// </summary>
public class HomePage_FSM : MonoBehaviour 
{  
    /// <summary>
    /// 当前状态进入的时间
    /// </summary>
    protected float timeEnteredState;
    
    /// <summary>
    /// 每个状态的描述
    /// </summary>
    public class State
    {
        /// <summary>
        /// 进入状态前执行
        /// </summary>
        public Action enterState;
        /// <summary>
        /// 离开状态时执行
        /// </summary>
        public Action exitState;
        /// <summary>
        /// 当前状态的类型
        /// </summary>
        public Enum currentState;
        /// <summary>
        /// 每一帧都执行的行为
        /// </summary>
        public Action DoUpdate = DoNothing;
    }
    /// <summary>
    /// 所有状态的缓存<State State Type, State 实体>
    /// </summary>
    private Dictionary<Enum, State> _cache = new Dictionary<Enum, State>();
    /// <summary>
    /// 当前状态的描述实体
    /// </summary>
    public State state = new State();
    /// <summary>
    /// 状态描述实体的缓存
    /// </summary>
    private State _stateCache;
    /// <summary>
    /// 获取和设置当前的FSM状态。
    /// </summary>
    public Enum currentState
    {
        // The cached State is swapped in by the setter, so 'state' is shared with the object
        // GetState returned.
        get { return state.currentState; }
        set
        {
            // 如果设置为当前状态，则不执行操作。
            if (state.currentState == value)
                return;

            // ChangingState must run before the swap so that lastState captures the old state.
            ChangingState();

            state.currentState = value;

            // 获取相应的 State 结构。
            if (_cache.TryGetValue(value, out state))
                // 如果引发了该状态更改，则应该使用那个值。
                state.currentState = value;

            // 配置。
            ConfigureCurrentState();
        }
    }
    /// <summary>
    /// 上一个状态的枚举记录
    /// </summary>
    private Enum lastState;
    /// <summary>
    /// 注册状态
    /// </summary>
    public void RegisterState(Enum state)
    {
        // 使用哈希表将的状态类型与状态记录数据关联。
        if (!_cache.TryGetValue(state, out _stateCache))
            _cache.Add(state, new State());
    }
    /// <summary>
    /// 获取状态描述实体
    /// </summary>
    public State GetState(Enum eState)
    {
        // 如果传入的状态是本类应该保存的状态，那么直接返回状态实体
        if (_stateCache != null && _stateCache.currentState != null && _stateCache.currentState == eState)
            return _stateCache;
        // 否则尝试在缓存中查找
        if(_cache.TryGetValue(eState, out _stateCache))
            return _stateCache;

        // 如果没找到，就放回空值
        return null;
    }

    /// <summary>
    /// 当状态发生改变时被调用
    /// </summary>
    void ChangingState()
    {
        // 记录当前的状态类型
        lastState = state.currentState;

        timeEnteredState = Time.time;
    }

    /// <summary>
    /// 将enter方法和exit方法做配置
    /// </summary>
    void ConfigureCurrentState()
    {
        // 离开状态时，执行描述实体中的Exit方法
        if (state.exitState != null)
            state.exitState();

        // 进入状态时，执行描述实体中的Enter方法
        if (state.enterState != null)
            state.enterState();
    }

    /// <summary>
    /// 用于子类的Update方法
    /// </summary>
    public void SuperUpdate()
    {
        // 执行当前状态的实体中的动作
        state.DoUpdate();
    }

    /// <summary>
    /// 默认的空实体
    /// </summary>
    private static void DoNothing()
    { }
}
