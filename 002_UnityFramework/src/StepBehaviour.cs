using System;
using UnityEngine;
using XLua;

/// <summary>
/// Base of steps and parts: each one gets its own Lua environment (globals fall through to the
/// shared one), runs its luaScript in it on Start and forwards Start (through LuaStart), Update and
/// OnDestroy to the script's functions of those names. Subclasses fetch their own Lua functions
/// from scriptEnv after base.Start and call LuaStart last.
/// </summary>
public class StepBehaviour : MonoBehaviour
{
    public TextAsset luaScript;

    protected LuaTable scriptEnv;

    private Action luaStart;
    private Action luaUpdate;
    private Action luaOnDestroy;

    public virtual void Awake()
    {
        LuaEnv luaEnv = XLuaManager.Instance.GetLuaEnv();
        scriptEnv = luaEnv.NewTable();

        // 每个脚本一个独立的环境，未定义的全局变量从共享环境中查找
        LuaTable meta = luaEnv.NewTable();
        meta.Set("__index", luaEnv.Global);
        scriptEnv.SetMetaTable(meta);
        meta.Dispose();

        scriptEnv.Set("self", this);
    }

    /// <summary>
    /// Without a luaScript the environment stays empty, so every function fetched from it is null.
    /// </summary>
    public virtual void Start()
    {
        if (luaScript)
        {
            XLuaManager.Instance.GetLuaEnv().DoString(luaScript.text, luaScript.name, scriptEnv);
        }

        scriptEnv.Get("Start", out luaStart);
        scriptEnv.Get("Update", out luaUpdate);
        scriptEnv.Get("OnDestroy", out luaOnDestroy);
    }

    /// <summary>
    /// 启动Lua逻辑，子类在取完自己的Lua回调之后调用
    /// </summary>
    protected void LuaStart()
    {
        luaStart?.Invoke();
    }

    public virtual void Update()
    {
        luaUpdate?.Invoke();
    }

    public virtual void OnDestroy()
    {
        luaOnDestroy?.Invoke();

        luaStart = null;
        luaUpdate = null;
        luaOnDestroy = null;
        scriptEnv.Dispose();
    }
}
