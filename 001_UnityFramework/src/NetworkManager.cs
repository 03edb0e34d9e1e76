/*
 * Runs queued HttpHandle jobs on background threads, at most two at a time, and brings their
 * completion back to Unity's main thread. HttpAction puts a handle in the wait list. Each Update
 * does the following: it starts at most one waiting job, aborts jobs that have stayed in the
 * prepare state for more than 15 seconds, disposes one finished thread, and delivers one finished
 * handle by closing it and firing its OnReceive. Worker threads reach HttpActionFinish through the
 * handle's OnFinish, which moves the handle from the active set to the finish queue.
 * OnSingletonInit must run first to create the collections and allow jobs to start.
 */
namespace UnityFramework
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading;
    using UnityEngine;

    [MonoSingletonPath("[NetWork]/NetWorkManager")]
    public class NetworkManager : ManagerBase, ISingleton
    {
        /// <summary>
        /// 网络线程最大值 
        /// </summary>
        private int theadsMaxCount = 2;
        /// <summary>
        /// 网络连接 等待时间
        /// </summary>
        private float reloadWaitTime = 15;


        /// <summary>
        /// 所有网络任务Handler
        /// </summary>
        private List<HttpHandle> _httpHandles;
        /// <summary>
        /// 所有活动的线程
        /// </summary>
        private ConcurrentDictionary<HttpHandle, Thread> _aliveThread;
        /// <summary>
        /// 等待连接的HANDLE
        /// </summary>
        private List<HttpHandle> _waitHttpHandle;
        /// <summary>
        /// 完成的Handle
        /// </summary>
        private Queue<HttpHandle> _finishHttpHandle;
        /// <summary>
        /// 等待销毁的线程
        /// </summary>
        private Queue<Thread> _waitDisposeThread;
        /// <summary>
        /// 线程数量
        /// </summary>
        private int _threadCount;
        /// <summary>
        /// 是否允许开启任务
        /// </summary>
        private bool _allowStartAction = false;

        public static NetworkManager Instance
        {
            get { return MonoSingletonProperty<NetworkManager>.Instance; }
        }

        private NetworkManager() { }

        /// <summary>
        /// DefaultConnectionLimit of 30 raises the per-host connection cap for service points
        /// created after this point.
        /// </summary>
        public void OnSingletonInit()
        {
            ServicePointManager.DefaultConnectionLimit = 30;
            ServicePointManager.DnsRefreshTimeout = 0;
            _httpHandles = new List<HttpHandle>();
            _waitHttpHandle = new List<HttpHandle>();
            _finishHttpHandle = new Queue<HttpHandle>();
            _aliveThread = new ConcurrentDictionary<HttpHandle, Thread>();
            _waitDisposeThread = new Queue<Thread>();
            _threadCount = 0;
            // Starting jobs is enabled only after every collection exists, since Update reads all
            // of them.
            _allowStartAction = true;
        }

        /// <summary>
        /// 更新超时时间
        /// </summary>
        void Update()
        {
            // Timeout is counted in frame time only while a handle is in prepare, the state
            // ThreadHttp sets before the request; once the request moves it to loading, the
            // 15-second limit no longer applies.
            float delta = Time.deltaTime;
            for (int i = 0; i < _httpHandles.Count; i++)
            {
                if (_httpHandles[i].State == EHTTPHANDLESTATE.prepare)
                {
                    _httpHandles[i].HandleTime += delta;
                    if (_httpHandles[i].HandleTime > reloadWaitTime)
                    {
                        // Abort sets State to fail, so the handle stops being timed, and its
                        // Finish reaches HttpActionFinish, which frees the thread slot.
                        _httpHandles[i].Abort();
                    }
                }
            }

            //开启任务
            if (_threadCount < theadsMaxCount && _allowStartAction)
            {
                // At most one job starts per frame, so a burst of requests is spread over several
                // frames.
                ActivateHttpAction();
            }

            //销毁任务
            if (_waitDisposeThread.Count > 0)
            {
                // Threads are queued here by HttpActionFinish, and one is handled per frame.
                Thread thread = _waitDisposeThread.Dequeue();
                if (thread != null)
                {
                    try
                    {
                        thread.Abort();
                    }
                    // .NET has no Thread.Abort and throws PlatformNotSupportedException; the
                    // thread has finished its handle by now, so it is only logged.
                    catch (Exception ex) when (ex is ThreadAbortException || ex is PlatformNotSupportedException)
                    {
                        Debug.Log(ex.Message);
                    }
                }
            }

            //执行完成任务回调
            if (_finishHttpHandle.Count > 0)
            {
                // Delivery happens on the main thread, one handle per frame: Close releases the
                // request, then Received invokes OnReceive once.
                HttpHandle handle =  _finishHttpHandle.Dequeue();
                if (handle != null)
                {
                    handle.Close();
                    handle.Received();
                }
            }
        }

        void OnDestory()
        {
            for (int i = 0; i < _httpHandles.Count; i++)
            {
                _httpHandles[i].Abort();
            }

            List<Thread> threads = new List<Thread>(_aliveThread.Values);
            for (int i = 0; i < threads.Count;i++ )
            {
                threads[i].Abort();
            }
        }

        /// <summary>
        /// 创建字符串读取任务
        /// </summary>
        /// <param name="url"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static HttpHandle HttpStrAction(string url, Callback<HttpHandle> callback)
        {
            // Only builds the handle: it returns null for a null or empty URL, and nothing runs
            // until the handle is passed to HttpAction.
            HttpHandle handle = null;
            if (url != null && url.Length > 0)
            {
                handle = new HttpHandle(url, callback, EHTTPACTIONHANDLETYPE.GetStringValue);
            }
            return handle;
        }

        /// <summary>
        /// 创建文件读取任务
        /// </summary>
        /// <param name="url"></param>
        /// <param name="callback"></param>
        /// <param name="isContinue"></param>
        /// <returns></returns>
        public static HttpHandle HttpLoadFileAction(string url, string path, string fileName, bool isContinue = false, Callback<HttpHandle> callback = null)
        {
            // The download is written to path/fileName, and isContinue allows resuming from an
            // existing partial file; a null or empty URL returns null.
            HttpHandle handle = null;
            if (url != null && url.Length > 0)
            {
                handle = new HttpHandle(url, callback, EHTTPACTIONHANDLETYPE.LoadFile);
                handle.Path = path;
                handle.FileName = fileName;
                handle.isContinue = isContinue;
            }
            return handle;
        }

        /// <summary>
        /// 申请HTTP操作
        /// </summary>
        /// <param name="action"></param>
        public HttpHandle HttpAction(HttpHandle action)
        {
            // Resets State to wait and replaces any OnAbort with HttpActionAbort, so aborting a
            // handle that is still waiting removes it from the queue; null is returned unchanged.
            if (action != null)
            {
                action.State = EHTTPHANDLESTATE.wait;
                action.OnAbort = HttpActionAbort;
                // Handles are queued in arrival order, and ActivateHttpAction takes them from the
                // front.
                _waitHttpHandle.Add(action);
            }
            return action;
        }

        /// <summary>
        /// 网络操作完成
        /// </summary>
        /// <param name="action"></param>
        private void HttpActionFinish(HttpHandle action)
        {
            // Runs on whichever thread finishes the handle: a worker, the read callback, or the
            // main thread through a timeout. It frees a slot only if the handle owned a thread,
            // and passes the handle and the thread to Update through the two queues.
            if (action != null)
            {
                lock (_aliveThread)
                {
                    Thread thread = null;
                    if (_aliveThread.TryGetValue(action, out thread))
                    {
                        _aliveThread.TryRemove(action, out thread);
                        _threadCount--;
                    }

                    _httpHandles.Remove(action);
                    _finishHttpHandle.Enqueue(action);

                    if (thread != null)
                    {
                        _waitDisposeThread.Enqueue(thread);
                    }
                }
            }
        }

        /// <summary>
        /// 终止任务
        /// </summary>
        /// <param name="action"></param>
        private void HttpActionAbort(HttpHandle action)
        {

            // A running handle is no longer in the wait list, so for it this does nothing and
            // cleanup is left to the finish path.
            if (_waitHttpHandle.Contains(action))
            {
                _waitHttpHandle.Remove(action);
            }
        }

        /// <summary>
        /// 开启操作
        /// </summary>
        private void ActivateHttpAction()
        {
            if (_waitHttpHandle.Count > 0)
            {
                // Takes the oldest waiting handle; if the same handle object is already running,
                // this is logged and the handle goes back to the end of the list to retry on a
                // later frame.
                HttpHandle action = _waitHttpHandle[0];
                _waitHttpHandle.RemoveAt(0);
                if (!_aliveThread.ContainsKey(action))
                {
                    _threadCount++;
                    Thread thread = new Thread(ThreadHttp);
                    // Background threads do not keep the process alive at shutdown.
                    thread.IsBackground = true;
                    if (_aliveThread.TryAdd(action, thread))
                    {
                        thread.Start(action);
                    }
                    else
                    {
                        _waitHttpHandle.Add(action);
                    }
                }
                else
                {
                    Debug.LogError("同时启动了两个相同目标Http的任务");
                    _waitHttpHandle.Add(action);
                }
                
            }
        }

        /// <summary>
        /// 操作线程
        /// </summary>
        /// <param name="objHandle"></param>
        private void ThreadHttp(object objHandle)
        {
            // Runs on the worker thread: it hooks HttpActionFinish into OnFinish so the handle's
            // Finish reports back, marks the handle prepare for Update's timeout, then runs the
            // blocking request for its type.
            HttpHandle handle = (HttpHandle)objHandle;
            handle.OnFinish += HttpActionFinish;
            handle.State = EHTTPHANDLESTATE.prepare;
            _httpHandles.Add(handle);
            if (handle.HandleType == EHTTPACTIONHANDLETYPE.GetStringValue)
            {
                handle.LoadStringValue();
            }
            else if (handle.HandleType == EHTTPACTIONHANDLETYPE.Post)
            {
                handle.Post();
            }
            else if (handle.HandleType == EHTTPACTIONHANDLETYPE.LoadFile)
            {
                // LoadFile returns after starting an async read, so this thread ends while the
                // download continues; the slot is freed only when Finish runs.
                handle.LoadFile();
            }
        }

        /// <summary>
        /// 打印各种状态Handle
        /// </summary>
        public void CheckState()
        {
            Debug.Log("/--------------- NetWorkManager CheckState begin ---------------/");
            Debug.Log("/----------- AliveThread begin -----------/");
            // Prints the active, waiting and finished handles through HttpHandle.Log; the active
            // list is a snapshot of the map's keys.
            List<HttpHandle> handleList = new List<HttpHandle>(_aliveThread.Keys);
            Debug.Log("Count = " + handleList.Count);
            for (int i = 0; i < handleList.Count; i++)
            {
                Debug.Log("INDEX = " + i);
                handleList[i].Log();
            }
            Debug.Log("/----------- AliveThread end -----------/");

            Debug.Log("/----------- WaitHttpHandle begin -----------/");
            HttpHandle[] handleArr = _waitHttpHandle.ToArray();
            Debug.Log("Count = " + handleArr.Length);
            for (int i = 0; i < handleArr.Length; i++)
            {
                Debug.Log("INDEX = " + i);
                handleArr[i].Log();
            }
            Debug.Log("/----------- WaitHttpHandle end -----------/");

            Debug.Log("/----------- FinishHttpHandle begin -----------/");
            HttpHandle[] handleArr2 = _finishHttpHandle.ToArray();
            Debug.Log("Count = " + handleArr2.Length);
            for (int i = 0; i < handleArr2.Length; i++)
            {
                Debug.Log("INDEX = " + i);
                handleArr2[i].Log();
            }
            Debug.Log("/----------- FinishHttpHandle end -----------/");
        }

        /// <summary>
        /// 断开所有正在进行的任务
        /// </summary>
        public void CloseAllAliveAction()
        {
            // The active handles are copied before aborting, because each Abort reaches
            // HttpActionFinish and removes its entry; starting new jobs is paused during the loop
            // and enabled again at the end.
            List<HttpHandle> handleList = new List<HttpHandle>(_aliveThread.Keys);
            _allowStartAction = false;

            for (int i = 0; i < handleList.Count; i++)
            {
                handleList[i].Abort();
            }

            GC.Collect();

            _allowStartAction = true;
        }
    }
}
