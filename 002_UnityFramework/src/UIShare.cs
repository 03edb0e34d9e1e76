/*
 * Share panel that lets the user pick one of four targets and reports the choice through a
 * callback passed in the intent. Button listeners are added in OnVisible and removed in OnStop and
 * OnDestroy. Each target button first checks that the matching app package is installed and that
 * the network is reachable. If either check fails it shows a toast and stays open; otherwise it
 * calls the callback with an ESharePlatform value and closes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityFramework;

public class UIShare : UIBase
{
    [SerializeField]
    private Image _bg;
    [SerializeField]
    private Image _frontBg;


    [SerializeField]
    private Button _closeBtn;

    [SerializeField]
    private Button _wechatBtn;
    [SerializeField]
    private Button _wechatShareBtn;

    [SerializeField]
    private Button _qqBtn;
    [SerializeField]
    private Button _qqShareBtn;


    /// <summary>
    /// Set only from the intent's callback extra, so an intent without it leaves the previous value
    /// in place.
    /// </summary>
    Callback<ESharePlatform> _callback;
    public override void OnCreate()
    {
        base.OnCreate();
    }

    public override void OnStop()
    {
        RemoveEvents();
        base.OnStop();
    }

    public override void OnVisible()
    {
        base.OnVisible();
        // Adding listeners here and removing them in OnStop ties each button's listener to the
        // panel being visible.
        AddEvents();
    }

    public override void OnDestroy()
    {
        RemoveEvents();
        base.OnDestroy();
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);

        if (intent.ExistExtra("callback"))
        {
            // The extra must be a Callback<ESharePlatform>; another type makes the cast throw.
            _callback = (Callback<ESharePlatform>)intent.GetExtra("callback");
        }

        UpdateView();
    }

    void UpdateView()
    {


    }

    private void AddEvents()
    {
        _closeBtn.onClick.AddListener(OnCloseBtnClick);
        _wechatBtn.onClick.AddListener(OnWechatBtnClick);
        _wechatShareBtn.onClick.AddListener(OnWechatShareBtnClick);
        _qqBtn.onClick.AddListener(OnQqBtnClick);
        _qqShareBtn.onClick.AddListener(OnQqShareBtnClick);
    }

    private void RemoveEvents()
    {
        _closeBtn.onClick.RemoveListener(OnCloseBtnClick);
        _wechatBtn.onClick.RemoveListener(OnWechatBtnClick);
        _wechatShareBtn.onClick.RemoveListener(OnWechatShareBtnClick);
        _qqBtn.onClick.RemoveListener(OnQqBtnClick);
        _qqShareBtn.onClick.RemoveListener(OnQqShareBtnClick);

    }

    private void OnCloseBtnClick()
    {
        Close();
    }
    private void OnWechatBtnClick()
    {

        // The install check runs before the network check, so a missing app shows its own toast
        // even when offline.
        if (!DeviceEventHandle.Instance.IsInstalledPackage("com.tencent.mm"))
        {
            Toast.Show("请安装微信客户端");
            return;
        }


        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }



        if (_callback != null)
            _callback(ESharePlatform.WeChat);

        Close();

    }


    private void OnWechatShareBtnClick()
    {
        if (!DeviceEventHandle.Instance.IsInstalledPackage("com.tencent.mm"))
        {
            Toast.Show("请安装微信客户端");
            return;
        }


        ///....检测网络环境




        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }


        if (_callback != null)
            _callback(ESharePlatform.WeChatMoments);

        Close();

    }

    private void OnQqBtnClick()
    {
        if (!DeviceEventHandle.Instance.IsInstalledPackage("com.tencent.mobileqq"))
        {
            Toast.Show("请安装QQ客户端");
            return;
        }


        ///....检测网络环境




        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        if (_callback != null)
            _callback(ESharePlatform.QQ);



        Close();

    }


    private void OnQqShareBtnClick()
    {
        if (!DeviceEventHandle.Instance.IsInstalledPackage("com.tencent.mobileqq"))
        {
            Toast.Show("请安装QQ客户端");
            return;
        }


        ///....检测网络环境




        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }


        if (_callback != null)
            _callback(ESharePlatform.QQZone);

        Close();

    }

    public override void OnBackPressed()
    {
        Close();
    }

    void Close()
    {
        // Every close path, including back press, goes through the UI manager.
        UIManager.Instance.CloseUI(this);
    }





}
