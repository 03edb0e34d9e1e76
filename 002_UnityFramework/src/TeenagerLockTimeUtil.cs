/*
 * An anti-addiction timer for young users with three locks. A usage lock opens after 40 minutes of
 * use in one day, and a sleep lock opens outside 06:00–22:00. The used time is cleared at
 * midnight. Update advances frame timers with unscaled time. The pause hook corrects them with
 * wall-clock time, because frames stop while the app is in the background. Used seconds are saved
 * to PlayerPrefs with a timestamp so they carry over restarts on the same day. The two lock
 * coroutines wait for each other, so only one lock dialog runs at a time. Init must be called once
 * to start everything.
 */
using UnityFramework;
using System;
using UnityEngine.Networking;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class TeenagerLockTimeUtil : MonoBehaviour
{
    public enum TIME_LOCK_TYPE
    {
        RestTimeLock = 0,
        AdTimeLock = 1,
    }
    //本地数据
    private const string AdpassedSecKey = "AdPassedSec";
    private const string AdpassedSecDateKey = "AdPassedSecDate";

    /// <summary>
    /// Daily usage limit in seconds (2400, that is 40 minutes).
    /// </summary>
    float LimitSec = (60 * 40);

    bool _isFocus = true;
    bool _isPause = false;

    /// <summary>
    /// Today's 06:00 and 22:00. They are rebuilt on Init and on every resume from pause.
    /// </summary>
    DateTime restTimeLockStart;
    DateTime restTimeLockEnd;

    DateTime _curMinInFocus;
    DateTime _curMinInNotFocus;

    /// <summary>
    /// A non-null value means that lock's dialog is active. Each field is cleared only by its
    /// unlock callback, which prevents a second dialog of the same kind.
    /// </summary>
    Coroutine _corTimeLock;
    Coroutine _corMidnightLock;

    bool _inited = false;

    bool _isTodayUsedTimerStarted = false;  //计算用时器
    float _adPassedSec;
    bool _isRestTimerStarted = false;       //休息时间锁计时器
    float _restTimer;
    float _arriveRestTimeInSec;
    bool _isMidnightTimerStarted = false;     //0点锁计时器
    float _midnightTimer;
    float _arriveMidnightInSec;

    private static TeenagerLockTimeUtil _instance;
    public static TeenagerLockTimeUtil Instance
    {
        get
        {
            if (_instance == null)
            {
                // The first access creates a host GameObject for this component, so Update starts
                // running from then on.
                _instance = new GameObject("teenagerLockTimeUtil").AddComponent<TeenagerLockTimeUtil>();
            }
            return _instance;
        }
    }

    void Update()
    {
        if (_isTodayUsedTimerStarted)
        {
            CountTodayUsedTimer(Time.unscaledDeltaTime);
        }
        if (_isRestTimerStarted)
        {
            _restTimer += Time.unscaledDeltaTime;
            if (_restTimer >= _arriveRestTimeInSec)
            {
                // This fires at 22:00. That check then finds the time outside the window, stops
                // the rest timer and opens the sleep lock.
                CheckCurTimeInRestTime();
            }
        }
        if (_isMidnightTimerStarted)
        {
            _midnightTimer += Time.unscaledDeltaTime;
            if (_midnightTimer >= _arriveMidnightInSec)
            {
                XMDebug.Log(XMDebug.COLOR.YELLOW, "到0点，重置已使用时间");
                // The midnight timer restarts. CheckCurTimeIsMidNight then sets the next target,
                // normally a full day ahead.
                _midnightTimer = 0;
                _adPassedSec = 0;
                CheckCurTimeIsMidNight();
            }
        }
    }

    void onApplicationFocus(bool focus)
    {
        _isFocus = focus;
    }

    void onApplicationPause(bool isPauses)
    {
        _isPause = isPauses;
        // The correction runs before saving, so resuming applies the background gap before
        // anything else reads the total.
        CorrectTimeWhenApplicationPause(isPauses);
        if (_isPause)
        {
            SaveUsedTime();
        }
    }

    void CorrectTimeWhenApplicationPause(bool isPause)
    {
        if (isPause)
        {
            // Pause time is stored so the gap can be measured on resume.
            _curMinInNotFocus = DateTime.Now;
        }
        else
        {
            _curMinInFocus = DateTime.Now;
            // Frame timers did not tick while paused, so both the midnight and rest targets are
            // recomputed from the clock.
            CheckCurTimeIsMidNight();
            restTimeLockStart = new DateTime(_curMinInFocus.Year, _curMinInFocus.Month, _curMinInFocus.Day, 06, 0, 0);
            restTimeLockEnd = new DateTime(_curMinInFocus.Year, _curMinInFocus.Month, _curMinInFocus.Day, 22, 0, 0);
            if (_isRestTimerStarted)
            {
                CheckCurTimeInRestTime();
            }
            // Resuming on a later date clears today's usage. The sleep window is also re-checked
            // here if the rest timer had been stopped.
            if (!_curMinInFocus.Date.Equals(_curMinInNotFocus.Date))
            {
                Debug.Log("不是同一天 重置已使用时间");
                _adPassedSec = 0;
                if (!_isRestTimerStarted)
                {
                    CheckCurTimeInRestTime();
                }
            }
            else
            {
                // Background time counts as use, capped at the limit. For example, with 2000
                // seconds used and a 15-minute pause, 2000 + 900 exceeds 2400, so the total
                // becomes 2400 and the usage lock opens on the next frame.
                TimeSpan dt = _curMinInFocus.Subtract(_curMinInNotFocus);
                if (_adPassedSec + dt.TotalSeconds >= LimitSec)
                {
                    _adPassedSec = LimitSec;
                }
                else
                {
                    _adPassedSec += (float)dt.TotalSeconds;
                }
            }
        }
    }

    void SaveUsedTime()
    {
        // The timestamp lets InvokeTodayUsedTimer ignore the saved seconds on a later day.
        string timestamp = TimeUtility.GetTimeStamp(DateTime.Now);
        XMDebug.Log(XMDebug.COLOR.YELLOW, "TeenagerLockTimeUtil 保存已使用时间 _adPassedSec=" + _adPassedSec + " date=" + DateTime.Now);
        PlayerPrefs.SetString(AdpassedSecDateKey, timestamp);
        PlayerPrefs.SetFloat(AdpassedSecKey, _adPassedSec);
        PlayerPrefs.Save();
    }

    public void DestroyTimeUtil()
    {
        // The total is cleared before OnGameDestroy saves, so a zero is persisted for today.
        _adPassedSec = 0;
        _isTodayUsedTimerStarted = false;
        _restTimer = 0;
        _isRestTimerStarted = false;
        _midnightTimer = 0;
        _isMidnightTimerStarted = false;
        OnGameDestroy();
        GameObject.Destroy(gameObject);
        if (_instance != null)
        {
            _instance = null;
        }
    }

    public void Init()
    {
        // Repeat calls do nothing, so the hooks are not added twice.
        if (_inited)
            return;
        _inited = true;
        CoroutineManager.Instance.onApplicationPause += onApplicationPause;
        CoroutineManager.Instance.onApplicationFocus += onApplicationFocus;
        CoroutineManager.Instance.onDestroy += OnGameDestroy;
        restTimeLockStart = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 06, 0, 0);
        restTimeLockEnd = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 22, 0, 0);
        //开始计时器，当已使用时间到达40分钟 弹出锁        
        InvokeTodayUsedTimer();
        //开始午夜计时器，到0点清空已使用时间
        CheckCurTimeIsMidNight();
        //开始整点计时器，到22点弹出锁.        
        CheckCurTimeInRestTime();
    }

    public void OnGameDestroy()
    {
        SaveUsedTime();
        CoroutineManager.Instance.onApplicationPause -= onApplicationPause;
        CoroutineManager.Instance.onApplicationFocus -= onApplicationFocus;
        CoroutineManager.Instance.onDestroy -= OnGameDestroy;
    }

    //当天已使用时间计时器
    public void InvokeTodayUsedTimer()
    {
        // Saved seconds are restored only if they were saved today. When no date was saved, they
        // are also accepted as today's.
        if (PlayerPrefs.HasKey(AdpassedSecKey))
        {
            bool sameDate = true;
            if (PlayerPrefs.HasKey(AdpassedSecDateKey))
            {
                DateTime lastdate = TimeUtility.GetDateTime(PlayerPrefs.GetString(AdpassedSecDateKey));
                sameDate = lastdate.Date.Equals(DateTime.Now.Date);
            }
            if (sameDate)
            {
                _adPassedSec = PlayerPrefs.GetFloat(AdpassedSecKey);
            }
        }
        _isTodayUsedTimerStarted = true;
    }

    private void CountTodayUsedTimer(float deltaTime)
    {
        _adPassedSec += deltaTime;
        // Usage keeps counting past the limit, but a new dialog starts only when none is running.
        if (_adPassedSec >= LimitSec && _corTimeLock == null)
        {
            _corTimeLock = CoroutineManager.Instance.StartCoroutine(CheckTimeDialog());
            XMDebug.Log(XMDebug.COLOR.YELLOW, "打开防沉迷时间锁");
        }
    }

    private void UnLockAdTimeCallBack(bool success)
    {
        if (success)
        {
            // A successful unlock grants a fresh 40 minutes. A failed one just clears the handle,
            // so the dialog opens again on the next frame while usage stays over the limit.
            _adPassedSec = 0;
            DeviceEventHandle.Instance.CallFunction("MakeToast", "验证成功，可继续使用40分钟");
        }
        _corTimeLock = null;
    }

    private IEnumerator CheckTimeDialog()
    {
        // If the sleep lock is showing, this waits for it to end before showing the usage lock.
        if (_corMidnightLock != null)
            yield return _corMidnightLock;
        yield return UITeenagerLock.CheckTimeLock(UnLockAdTimeCallBack, TIME_LOCK_TYPE.AdTimeLock);
    }

    //整点检测定时器
    private void CheckCurTimeInRestTime()
    {
        DateTime curTime = DateTime.Now;
        // Both bounds are strict, so exactly 06:00:00 or 22:00:00 counts as outside and triggers
        // the sleep lock.
        if (curTime > restTimeLockStart && curTime < restTimeLockEnd)
        {
            // At 21:30, for example, the rest timer is set to fire in 1800 seconds.
            TimeSpan dt = restTimeLockEnd.Subtract(curTime);
            _arriveRestTimeInSec = (float)dt.TotalSeconds;
            _restTimer = 0;
            _isRestTimerStarted = true;
            XMDebug.Log(XMDebug.COLOR.YELLOW, "距离22点还有（秒）：" + _arriveRestTimeInSec);
        }
        else
        {
            _isRestTimerStarted = false;
            if (_corMidnightLock == null)
            {
                _corMidnightLock = CoroutineManager.Instance.StartCoroutine(CheckMidnightDialog());
                XMDebug.Log(XMDebug.COLOR.YELLOW, "打开睡眠时间锁");
            }
        }
    }

    private IEnumerator CheckMidnightDialog()
    {
        // The mirror of CheckTimeDialog: the usage lock, if already running, finishes first.
        if (_corTimeLock != null)
            yield return _corTimeLock;
        yield return UITeenagerLock.CheckTimeLock(UnLockRestTimeCallBack, TIME_LOCK_TYPE.RestTimeLock);
    }

    private void UnLockRestTimeCallBack(bool success)
    {
        if (success)
        {
            DeviceEventHandle.Instance.CallFunction("MakeToast", "验证成功");
        }
        _corMidnightLock = null;
    }

    private void CheckCurTimeIsMidNight()
    {
        DateTime curTime = DateTime.Now;
        // The next midnight is tomorrow's date at 00:00. At 23:30, for example, that is 1800
        // seconds away.
        DateTime nextMidnight = curTime.Date.AddDays(1);
        TimeSpan time1 = new TimeSpan(nextMidnight.Ticks);
        TimeSpan time2 = new TimeSpan(curTime.Ticks);
        TimeSpan dt1 = time1.Subtract(time2).Duration();
        _arriveMidnightInSec = (float)dt1.TotalSeconds;
        _midnightTimer = 0;
        _isMidnightTimerStarted = true;
        XMDebug.Log(XMDebug.COLOR.YELLOW, "距离0点还有（秒）: " + _arriveMidnightInSec);
    }
}
