/*
 * Base for archive requests that run as coroutines on CoroutineManager. A derived class starts
 * requestCor for the work and listenCor as a timeout watcher, then ends through Result. Result
 * stops both coroutines, invokes finishCallback and clears state via Release. waitCallbackCount
 * counts outstanding asynchronous callbacks, and WaitEnd reports when it reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class ArchiveRequestBase
{
    /// <summary>
    /// Timeout in seconds. Derived classes overwrite it before starting.
    /// </summary>
    protected float listenTimeOut = 10f;

    /// <summary>
    /// 完成请求时回调的方法
    /// </summary>
    protected Callback<bool> finishCallback;
    /// <summary>
    /// 请求的协程
    /// </summary>
    protected Coroutine requestCor;
    /// <summary>
    /// 监听的协程
    /// </summary>
    protected Coroutine listenCor;
    /// <summary>
    /// 等待服务器返回的数量
    /// </summary>
    protected int waitCallbackCount;
    /// <summary>
    /// 暂停监听
    /// </summary>
    protected bool pauseListent;


    /// <summary>
    /// Adds Time.deltaTime on each fixed-update step, but only while not paused. With a 10-second
    /// limit, about 10 s of unpaused time leads to Result(false). The loop also ends as soon as
    /// StopRequest clears requestCor.
    /// </summary>
    protected virtual IEnumerator IListenRequest(string content = "")
    {
        float timer = 0;
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        while (requestCor != null)
        {
            if (!pauseListent)
            {
                timer += Time.deltaTime;
                if (timer >= listenTimeOut)
                {
                    XMDebug.Log(content, "请求时超时:" + timer + "秒", "原设定:" + listenTimeOut + "秒");
                    Result(false);
                    break;
                }
            }
            yield return wait;
        }
    }

    protected virtual bool WaitEnd()
    {
        return waitCallbackCount == 0;
    }
    /// <summary>
    /// 结束请求时
    /// </summary>
    protected virtual void Result(bool result)
    {
        // The coroutines are stopped before the callback runs, so the timeout watcher does not
        // keep counting while the caller handles the result.
        StopRequest();
        if (finishCallback != null)
        {
            finishCallback.Invoke(result);
        }

        // Release clears finishCallback after use, so a second Result call on the same request
        // invokes no callback.
        Release();
    }

    /// <summary>
    /// 停止请求
    /// </summary>
    protected virtual void StopRequest()
    {
        if (requestCor != null)
        {
            CoroutineManager.Instance.StopCoroutine(requestCor);
            requestCor = null;
        }

        if (listenCor != null)
        {
            CoroutineManager.Instance.StopCoroutine(listenCor);
            listenCor = null;
        }
    }

    /// <summary>
    /// 释放资源
    /// </summary>
    protected virtual void Release()
    {
        waitCallbackCount = 0;
        finishCallback = null;
    }
}
