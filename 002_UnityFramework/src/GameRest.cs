/*
 * A play-time limiter that opens the Rest screen once enough active play time has passed. Some
 * other code drives the count by calling TimePassed with elapsed seconds. The count advances only
 * while the app is focused, not paused, and not blocked by the RunTimer or PayRunTimer flags.
 * After the Rest screen opens, and again when it closes, the wait time and counter are re-read
 * from ProxyPlayer. Init must run before counting so the limits and listeners are in place.
 */
using UnityEngine;
using UnityFramework;

public class GameRest
{
    #region Static
    private static GameRest _instance;

    #endregion





    /// <summary>
    /// Wait limit, in seconds, converted from the minutes given by ProxyPlayer.
    /// </summary>
    public bool IsResting;

    public bool IsVideoStepPlaying = false;

    private bool _isFocus = true;
    private bool _isPause = false;
    private int _waitRestTime;
    /// <summary>
    /// Seconds counted since the last reset. It goes back to 0 whenever SetWaitRestTime runs.
    /// </summary>
    private float _passedTime;
    private bool _countTime;
    private bool runTimer = true;
    private bool payRunTimer = true;
    private bool runRestTipInEnd = false;
    private int _restPlayTimes;

    /// <summary>
    /// Lazily created plain object, not a MonoBehaviour, so it relies on CoroutineManager for app
    /// lifecycle events.
    /// </summary>
    public static GameRest Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameRest();
            }

            return _instance;
        }
    }

    public void Init()
    {
        InitRestTime();

        CoroutineManager.Instance.onApplicationPause += onApplicationPause;
        CoroutineManager.Instance.onApplicationFocus += onApplicationFocus;
        CoroutineManager.Instance.onDestroy += OnGameDestroy;

        // Server-side changes to the limits arrive through these broadcasts and reset the counter
        // immediately.
        BroadcastManager.AddListener<int>(EventDefine.UpdatePlayTime, SetWaitRestTime);
        BroadcastManager.AddListener<int>(EventDefine.UpdatePlayTimeTimes, SetRestPlayTimes);
        BroadcastManager.AddListener(EventDefine.UpdateRestUIClosed, OnRestUICloesd);
    }

    private void InitRestTime()
    {
        SetWaitRestTime(ProxyPlayer.Instance.RestTime);
        SetRestPlayTimes(ProxyPlayer.Instance.RestPlayTimes);
    }

    public void OnGameDestroy()
    {
        CoroutineManager.Instance.onApplicationPause -= onApplicationPause;
        CoroutineManager.Instance.onApplicationFocus -= onApplicationFocus;
        CoroutineManager.Instance.onDestroy -= OnGameDestroy;

        BroadcastManager.RemoveListener(EventDefine.UpdateRestUIClosed, OnRestUICloesd);
        BroadcastManager.RemoveListener<int>(EventDefine.UpdatePlayTime, SetWaitRestTime);
        BroadcastManager.RemoveListener<int>(EventDefine.UpdatePlayTimeTimes, SetRestPlayTimes);
    }

    private void onApplicationPause(bool isPauses)
    {
        _isPause = isPauses;
    }
    private void onApplicationFocus(bool isFocus)
    {
        _isFocus = isFocus;
    }

    private void OnTimeComplete()
    {
        OpenTipPop();
    }

    private void OpenTipPop()
    {
        // The counter is reset before the Rest screen opens, so TimePassed does not fire again on
        // the next tick.
        InitRestTime();
        UIManager.Instance.OpenUI(EUITYPE.Rest);
    }

    private void OKCallback()
    {
        InitRestTime();
        UIManager.Instance.OpenUI(EUITYPE.Rest);
    }

    void CancelCallback()
    {
        InitRestTime();
    }

    void OnRestUICloesd()
    {
        InitRestTime();
    }

    public bool RunTimer
    {
        get { return runTimer; }
        set { runTimer = value; }
    }

    public bool PayRunTimer
    {
        get { return payRunTimer; }
        set { payRunTimer = value; }
    }

    public bool RunRestTipInEnd
    {
        get { return runRestTipInEnd; }
        set { runRestTipInEnd = value; }
    }

    private void SetWaitRestTime(int waitTime)
    {
        _passedTime = 0;

        // A value of -1 means no limit. The wait is pinned to a constant large enough that the
        // counter does not reach it in practice. Any other value is minutes; for example, 20
        // becomes 1200 seconds.
        if (waitTime == -1)
            _waitRestTime = 31536000; //设定一个拉到不可能的数值
        else
            _waitRestTime = waitTime * 60;

        // Other negative inputs turn counting off entirely.
        _countTime = _waitRestTime >= 0;
    }

    public void TimePassed(int pSecond)
    {
        if (_countTime && runTimer && payRunTimer && _isFocus && !_isPause)
        {
            _passedTime += pSecond;

            // While RunRestTipInEnd is set, the limit can be passed without any pop-up. The
            // counter keeps growing until some later reset.
            if (_passedTime >= _waitRestTime && !runRestTipInEnd)
            {
                OnTimeComplete();
            }
        }
    }

    private void SetRestPlayTimes(int num)
    {
        _restPlayTimes = num;
    }

    // 判断是否超出每日可以玩的局数
    public bool PlayTimesPermissions()
    {
        // -1 means unlimited rounds. Otherwise play is allowed only while today's count is below
        // the limit; 3 played against a limit of 3 returns false. This reads ProxyPlayer directly
        // rather than _restPlayTimes.
        if (ProxyPlayer.Instance.RestPlayTimes == -1)
            return true;
        else
        {
            Debug.LogFormat("Today Learn Play Time is:{0},Rest Play Time is:{1}", ProxyPlayer.Instance.TodayLearnPlayTimes, ProxyPlayer.Instance.RestPlayTimes);
            return ProxyPlayer.Instance.TodayLearnPlayTimes < ProxyPlayer.Instance.RestPlayTimes;
        }
    }
}
