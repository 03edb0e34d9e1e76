/*
 * Gates features behind teenager mode. Static coroutines open the TeenagerLock UI, show one panel
 * (password, launch/close switch or time lock), and poll every 0.1 s of real time until a result
 * arrives. For password checks and mode switches, a nested handler subscribes to a broadcast
 * message before opening the UI. The panel callback later closes the UI and broadcasts the result,
 * which stops the handler's wait and invokes the caller's callback once with the outcome and the
 * current mode. Before a panel is shown, the UI records whether the root scale must be restored on
 * close, then forces expand mode.
 */
using UnityEngine;
using System.Collections;
using UnityFramework;

public class UITeenagerLock : UIBase {
    /// <summary>
    /// success is the panel's outcome; state is ProxyPlayer's IsEnterTeenagerMode, read after the
    /// wait ends.
    /// </summary>
    public delegate void CheckLockCallBack(bool success, bool state);
    public delegate void SwitchTeenagerLockCallBack(bool success, bool state);
    [SerializeField] private UITeenagerLockLaunchTeenagerLockPanel _launchTeenagerPanel;
    [SerializeField] private UITeenagerLockCloseTeenagerLockPanel _CloseTeenagerPanel;
    [SerializeField] private UITeenagerLockTimeLockPanel _timeLockPanel;
    [SerializeField] private UITeenagerLockShieldFunctionPanel _shieldFucPanel;
    [SerializeField] private UITeenagerLockFindPwdPanel _findPwdPanel;
    [SerializeField] private RectTransform[] _panelRects;


    //检查青少年模式
    class TeenageLockPasswordHandler
    {
        private CheckLockCallBack _checkLockCallBack;
        /// <summary>
        /// _watingResult stays true from the start of CheckTeenagerLock until the
        /// TEENAGER_LOCK_RESULT broadcast arrives; _checkPassed keeps that broadcast's value.
        /// </summary>
        private bool _watingResult;
        private bool _checkPassed;

        public TeenageLockPasswordHandler(CheckLockCallBack callBack)
        {
            _checkLockCallBack = callBack;
        }

        public IEnumerator CheckTeenagerLock()
        {
            _watingResult = true;
            // The listener is added before the UI opens, so a result broadcast from inside the
            // open callback is not missed, for example the immediate true sent when teenager mode
            // is off.
            BroadcastManager.AddListener<bool>(MsgConst.TEENAGER_LOCK_RESULT, GetTeenagerLockPwdCheckResult);
            UIManager.Instance.OpenUI(EUITYPE.TeenagerLock, (ui) =>
            {
                UITeenagerLock it = ui as UITeenagerLock;
                // The UI restores the root scale on close only if expand mode was not already on;
                // this line forces it on.
                it.SetUIRootReset(!UIRoot.Current.IsScaleModeExpand());
                UIRoot.Current.SetScaleModeExpand();
                it.CheckTeenagerLock();
            });
            // One real-time wait object is reused for every poll, so the loop keeps running when
            // Time.timeScale is 0.
            WaitForSecondsRealtime waitFor = new WaitForSecondsRealtime(0.1f);
            while (_watingResult)
            {
                yield return waitFor;
            }
            bool state = ProxyPlayer.Instance.IsEnterTeenagerMode;
            if(_checkLockCallBack != null)
            {
                _checkLockCallBack(_checkPassed, state);
                // Clearing the callback means it runs at most once per handler.
                _checkLockCallBack = null;
            }
            yield return null;
        }
        void GetTeenagerLockPwdCheckResult(bool result)
        {
            // Unsubscribes on the first result, so this handler reacts to one broadcast only; the
            // polling loop then ends on its next 0.1 s tick.
            BroadcastManager.RemoveListener<bool>(MsgConst.TEENAGER_LOCK_RESULT, GetTeenagerLockPwdCheckResult);
            _checkPassed = result;
            _watingResult = false;
        }

        
    }
    //切换青少年模式
    class TeenagerLockSwitchCheckHandler
    {
        private SwitchTeenagerLockCallBack _switchLockCallBack;
        private bool _watingResult;
        private bool _switchSuccess;

        public TeenagerLockSwitchCheckHandler(SwitchTeenagerLockCallBack callBack)
        {
            _switchLockCallBack = callBack;
        }
        public IEnumerator SwitchTeenagerLock(bool toState)
        {
            _watingResult = true;
            // Listens for the message that CheckTeenagerLockSwitchCallBack broadcasts after the
            // launch or close panel reports.
            BroadcastManager.AddListener<bool>(MsgConst.TEENAGER_LOCK_SWITCHE_RESULT, GetTeenagerLockSwitchCheckResult);
            UIManager.Instance.OpenUI(EUITYPE.TeenagerLock, (ui) =>
            {
                UITeenagerLock it = ui as UITeenagerLock;
                it.SetUIRootReset(!UIRoot.Current.IsScaleModeExpand());
                UIRoot.Current.SetScaleModeExpand();
                it.SwitchTeenagerLock(toState);
            });

            WaitForSecondsRealtime waitFor = new WaitForSecondsRealtime(0.1f);

            while (_watingResult) {
                yield return waitFor;
            }

            // Read after the wait, so after a successful switch this holds the new mode.
            bool state = ProxyPlayer.Instance.IsEnterTeenagerMode;
            if(_switchLockCallBack != null)
            {
                _switchLockCallBack(_switchSuccess, state);
                _switchLockCallBack = null;
            }
            yield return null;
        }
        void GetTeenagerLockSwitchCheckResult(bool result)
        {
            BroadcastManager.RemoveListener<bool>(MsgConst.TEENAGER_LOCK_SWITCHE_RESULT, GetTeenagerLockSwitchCheckResult);
            _switchSuccess = result;
            _watingResult = false;
        }
    }

    /// <summary>
    /// When true, closing the UI calls ResetIScale to undo the forced expand mode; SetUIRootReset
    /// keeps this flag and the launch and close panels' flags equal.
    /// </summary>
    public bool resetRoot = true;
    public override void OnCreate() {
        base.OnCreate();
    }

    public override void OnVisible() {
    }

    public void SetUIRootReset(bool reset)
    {
        Debug.Log(string.Format("reset={0}, _launchTeenagerPanel = {1}", reset, _launchTeenagerPanel));
        this.resetRoot = reset;
        _launchTeenagerPanel.resetRoot = reset;
        _CloseTeenagerPanel.resetRoot = reset;
    }

    public override void OnStop() {
        base.OnStop();
    }

    public override void OnDestroy() {
        base.OnDestroy();
    }

    public override void OnBackPressed() { }

    /// <summary>
    /// toState true shows the launch panel, false shows the close panel; both report to
    /// CheckTeenagerLockSwitchCallBack.
    /// </summary>
    public bool SwitchTeenagerLock(bool toState) {
        bool result = false;
        if (toState) {
            _launchTeenagerPanel.gameObject.SetActive(true);
            _launchTeenagerPanel.SetCallBack(CheckTeenagerLockSwitchCallBack);
        } else {
            _CloseTeenagerPanel.gameObject.SetActive(true);
            _CloseTeenagerPanel.SetCallBack(CheckTeenagerLockSwitchCallBack);
        }
        return result;
    }


    void CheckTeenagerLockSwitchCallBack(bool result) {
        // The mode is read before closing, so TeenagerLockTimeUtil is initialised only when the
        // player is in teenager mode.
        bool isEnterTeenagerMode = ProxyPlayer.Instance.IsEnterTeenagerMode;
        if (resetRoot)
        {
            UIRoot.Current.ResetIScale();
        }
        
        UIManager.Instance.CloseUI(EUITYPE.TeenagerLock);
        if (isEnterTeenagerMode) {
            TeenagerLockTimeUtil.Instance.Init();
        }
        // Broadcast after the UI is closed; TeenagerLockSwitchCheckHandler is waiting for this
        // message.
        BroadcastManager.Broadcast<bool>(MsgConst.TEENAGER_LOCK_SWITCHE_RESULT, result);

    }

    /// <summary>
    /// In teenager mode the password panel is shown on top of its siblings; otherwise true is
    /// broadcast at once, which ends the waiting handler's loop.
    /// </summary>
    public bool CheckTeenagerLock() {
        bool result = false;
        if (ProxyPlayer.Instance.IsEnterTeenagerMode) {
            _shieldFucPanel.gameObject.SetActive(true);
            _shieldFucPanel.SetCallBack(CheckTeenagerLockCallBack);
            _shieldFucPanel.transform.SetAsLastSibling();
        } else {
            BroadcastManager.Broadcast<bool>(MsgConst.TEENAGER_LOCK_RESULT, true);
        }
             
        return result;
    }
    //检测用户是否已经切换了青少年模式
    private void CheckTeenagerLockCallBack(bool result) {
        bool state = result;
        // The UI closes only when none of the checked panels is still active, so a panel opened in
        // the meantime stays visible; the result is broadcast either way.
        if(!(_shieldFucPanel.gameObject.activeSelf || _timeLockPanel.gameObject.activeSelf || _CloseTeenagerPanel.gameObject.activeSelf||_shieldFucPanel.gameObject.activeSelf))
        {
            if (resetRoot)
            {
                UIRoot.Current.ResetIScale();
            }

            UIManager.Instance.CloseUI(EUITYPE.TeenagerLock);
        }
        
        BroadcastManager.Broadcast<bool>(MsgConst.TEENAGER_LOCK_RESULT, state);
    }

    //检查是否需要开启定时锁
    private void CheckTimeLockCallBack(bool result) {
        // Same visibility check, but with no broadcast, because CheckTimeLock waits on its own
        // closure instead.
        if (!(_shieldFucPanel.gameObject.activeSelf || _timeLockPanel.gameObject.activeSelf || _CloseTeenagerPanel.gameObject.activeSelf || _shieldFucPanel.gameObject.activeSelf))
        {
            if (resetRoot)
            {
                UIRoot.Current.ResetIScale();
            }

            UIManager.Instance.CloseUI(EUITYPE.TeenagerLock);
        }
    }

    public void CheckTimeLockPanel(TeenagerLockTimeUtil.TIME_LOCK_TYPE type, Callback<bool> callBack) {
        _timeLockPanel.gameObject.SetActive(true);
        _timeLockPanel.InitTimeLock(type);
        // SetCallBack adds to a multicast delegate, so the caller's callback and then
        // CheckTimeLockCallBack both run when the password is accepted.
        _timeLockPanel.SetCallBack(callBack);
        _timeLockPanel.SetCallBack(CheckTimeLockCallBack);

        _timeLockPanel.transform.SetAsLastSibling();
    }


    //检测是否已经完成密码验证
    public static IEnumerator CheckTeenagerLock(CheckLockCallBack checkLockCallBack)
    {
        if(checkLockCallBack == null)
        {
            yield break;
        }
        bool state = ProxyPlayer.Instance.IsEnterTeenagerMode;
        if (!state)
        {
            checkLockCallBack(true, state);
            yield break;
        }

        TeenageLockPasswordHandler handler = new TeenageLockPasswordHandler(checkLockCallBack);
        yield return handler.CheckTeenagerLock();
    }

    //切换青少年模式
    public static IEnumerator SwitchTeenagerLock(bool toState, SwitchTeenagerLockCallBack callback)
    {

        bool m_cancontinue = ProxyPlayer.Instance.IsEnterTeenagerMode;
        // If the mode already equals toState, the callback receives (true, current state) and no
        // UI opens; a null callback is allowed here.
        if (m_cancontinue == toState)
        {
            if (callback != null)
            {
                callback(true, m_cancontinue);
            }
            yield break;
        }

        TeenagerLockSwitchCheckHandler handler = new TeenagerLockSwitchCheckHandler(callback);
        yield return handler.SwitchTeenagerLock(toState);
    }

    //检测是否已经触发了定时锁
    public static IEnumerator CheckTimeLock(Callback<bool> callback, TeenagerLockTimeUtil.TIME_LOCK_TYPE lockType) {
        if (callback == null)
            yield break;
        if (!ProxyPlayer.Instance.IsEnterTeenagerMode) {
            callback(true);
            yield break;
        }

        // Captured by the lambda below: the panel callback clears it, which ends the polling loop,
        // then forwards the result.
        bool watingResult = true;
        UIManager.Instance.OpenUI(EUITYPE.TeenagerLock, (ui) =>
        {
            UITeenagerLock it = ui as UITeenagerLock;
            it.SetUIRootReset(!UIRoot.Current.IsScaleModeExpand());
            UIRoot.Current.SetScaleModeExpand();
            it.CheckTimeLockPanel(lockType, (result) =>
            {
                watingResult = false;
                callback(result);
            });
        });
        WaitForSecondsRealtime waitFor = new WaitForSecondsRealtime(0.1f);
        while (watingResult) {
            yield return waitFor;
        }

        yield return null;
    }

}
