/*
 * Login screen offering account login, a tourist trial, and agreement and privacy web views, and
 * reporting the outcome through OnLoginFinish. OnCreate binds the buttons and subscribes to the
 * login-finish broadcast, and OnStop unsubscribes and reports the last result. The inherited
 * _handelAble flag gates every button: a login or tourist choice clears it, and a failed login
 * sets it again. The GameRest timer is paused while the screen is visible and turned back on in
 * OnStop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// 登陆界面
/// </summary>
public class UILogin : UIBase
{
    [SerializeField]
    private Button loginBtn;
    [SerializeField]
    private Button touristsBtn;
    [SerializeField]
    private Button userAgreementBtn;
    [SerializeField]
    private Button PrivacyBtn;

    /// <summary>
    /// Can fire from LoginCallback on success, from the tourist prompt's trial or close path, and
    /// again in OnStop with the stored result.
    /// </summary>
    public Callback<bool> OnLoginFinish;
    private bool isLoginSuccess = false;
    /// <summary>
    /// Set once the tourist prompt has opened; after that a failed login leaves _handelAble
    /// unchanged.
    /// </summary>
    private bool isAlertShow = false;

    
    public override void OnCreate()
    {
        base.OnCreate();
        
        loginBtn.onClick.AddListener(OnLoginClick);
        touristsBtn.onClick.AddListener(OnTouristsClick);
        userAgreementBtn.onClick.AddListener(OnUserAgreementClick);
        PrivacyBtn.onClick.AddListener(OnPrivacyClick);
        BroadcastManager.AddListener<bool>((ushort)BroadcastManager.EVENT.Unity_OnLoginFinish, LoginCallback);
    }

    public override void OnVisible()
    {
        base.OnVisible();
        // OnStop sets this back to true when the screen stops.
        GameRest.Instance.RunTimer = false;
        UmengHandle.Instance.Event(UmengEvent.Loginfullscreen, null);
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    public override void OnStop()
    {
        base.OnStop();
        BroadcastManager.RemoveListener<bool>((ushort)BroadcastManager.EVENT.Unity_OnLoginFinish, LoginCallback);
        GameRest.Instance.RunTimer = true;
        OnLoginFinish?.Invoke(isLoginSuccess);
    }

    public override void OnBackPressed()
    {
        // The quit confirmation appears only while buttons are enabled, so it does not show up
        // while a login page or the tourist prompt is pending.
        if (_handelAble)
        {
            Alert.Show($"确定退出{GameManager.Instance.ProductName}吗？", "",
                new List<AlertBtnInfo>(){
                    new AlertBtnInfo("确定", () =>
                        {
                            Application.Quit();
                        }, true),
                    Alert.CANCEL
                }, null, TextAnchor.UpperCenter);
        }
    }

    /// <summary>
    /// A success closes any open Alert, such as the tourist prompt, and reports at once. A failure
    /// re-enables the buttons unless the tourist prompt has been shown.
    /// </summary>
    void LoginCallback(bool isSuccess)
    {
        isLoginSuccess = isSuccess;
        if (isLoginSuccess)
        {
            UIManager.Instance.CloseUI(EUITYPE.Alert);
            OnLoginFinish?.Invoke(isLoginSuccess);
        }
        else
        {
            if (!isAlertShow)
                _handelAble = true;

        }
    }

    void OnLoginClick()
    {
        if (!_handelAble)
            return;
        //检测当前网络状态
        if (!CmdNetStageWarring.CheckNetStage())
        {
            // Without network, only a toast is shown and _handelAble stays true, so the user can
            // try again.
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        // Buttons stay locked until LoginCallback reports a result.
        _handelAble = false;
        LoginManager.Instance.OpenLoginPage();
        UmengHandle.Instance.Event(UmengEvent.Login_open, "游客登录");
    }

    void OnTouristsClick()
    {
        if (!_handelAble)
            return;

        // Locks the buttons and opens the prompt. Continue reports the current result, which is
        // false unless a login has succeeded; the other button opens the login page.
        _handelAble = false;
        isAlertShow = true;
        Alert.Show("建议您使用登录", 
            "       1.保存学习进度\n       2.微信实时推送学习报告\n       3.手机/平板多设备共享，方便使用", 
            new List<AlertBtnInfo>()
            {
                new AlertBtnInfo("继续试玩", OnTipTrialClick, true),
                new AlertBtnInfo("登录", OnTipLoginClick, false), 
            }, 
            OnTipCloseClick, TextAnchor.UpperLeft);
        UmengHandle.Instance.Event(UmengEvent.Loginfullscreen_nologin, null);
    }

    private void OnUserAgreementClick()
    {
        if (!_handelAble)
            return;
        //检测当前网络状态
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        string url = "https://apps.example/h5/agreement/";
        // The agreement and privacy pages both open in a native web view through
        // DeviceEventHandle, and both require network.
        DeviceEventHandle.Instance.CallFunction("ShowWebView", new System.Object[] { url, "", 3 });

    }

    private void OnPrivacyClick()
    {
        if (!_handelAble)
            return;
        //检测当前网络状态
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        string url = "http://server.example/udc/app/privacy/";
        DeviceEventHandle.Instance.CallFunction("ShowWebView", new System.Object[] { url, "", 3 });
    }

    /// <summary>
    /// There is no _handelAble check here because the buttons were already locked when the prompt
    /// opened.
    /// </summary>
    private void OnTipLoginClick()
    {
        //检测当前网络状态
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        LoginManager.Instance.OpenLoginPage();
        UmengHandle.Instance.Event(UmengEvent.Login_open, "游客登录页提示弹窗");
    }

    void OnTipTrialClick()
    {
        OnLoginFinish?.Invoke(isLoginSuccess);
    }

    /// <summary>
    /// Dismissing the prompt counts as choosing to continue the trial.
    /// </summary>
    void OnTipCloseClick()
    {
        OnTipTrialClick();
    }
}
