/*
 * Base for proxies tagged with an EPROXYTYPE. The constructor runs Init, which registers listeners
 * once, and End releases them. The _addListener flag keeps each AddListener paired with at most
 * one ReleaseListener.
 */
using UnityFramework;
using UnityEngine;
using UnityEngine.UI;
using System;

/*代理程序基类
 */
public class ProxyBase : IDisposable
{
    protected EPROXYTYPE _proxyType; //标志该proxy的类型
    protected bool _addListener = false; //是否侦听
    public EPROXYTYPE ProxyType
    {
        get { return _proxyType; }
    }

    #region logic function
    private ProxyBase()
    {

    }

    protected ProxyBase(EPROXYTYPE proxyType)
    {
        _proxyType = proxyType;
        // Init is virtual and runs inside the base constructor, so derived overrides execute
        // before derived constructor bodies. An override that skips base.Init registers no
        // listeners.
        Init();
    }

    protected virtual void Init()
    {
        AddListenering();
    }

    private void AddListenering()
    {
        if (!_addListener)
        {
            AddListener();

            _addListener = true;
        }
    }

    private void RemoveListenering()
    {
        if (_addListener)
        {
            ReleaseListener();

            _addListener = false;
        }
    }

    protected virtual void AddListener()
    {

    }

    protected virtual void ReleaseListener()
    {

    }

    protected virtual void End()
    {
        RemoveListenering();
    }
    #endregion

    #region IDisposable Members

    /// <summary>
    /// 实现IDisposable中的Dispose方法 
    /// </summary>
    public void Dispose()
    {
        // Only finalization is suppressed here. End is not called, so listeners stay registered
        // unless End runs.
        GC.SuppressFinalize(this);
    }

    #endregion
}
