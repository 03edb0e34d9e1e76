using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIAnimaCity : UIBase
{
    public static string URL = "https://m.4399er.com";
    
    /// <summary>
    /// Each time it becomes visible it asks the device layer to open the web view and subscribes;
    /// OnStop unsubscribes.
    /// </summary>
    public override void OnVisible()
    {
        base.OnVisible();
        ShowWebView();
        AddListener();
    }
    
    public override void OnStop()
    {
        base.OnStop();
        RemoveListener();
    }
    
    public override void OnResume()
    {
        base.OnResume();
    }
    
    public override void OnPause()
    {
        base.OnResume();
    }
    
    public override void OnBackPressed()
    {
        OnHomeBtnClick();
    }
    
    void OnHomeBtnClick()
    {
        if (_handelAble)
        {
            UIManager.Instance.CloseUI(this);
        }
    }

    void AddListener()
    {
        BroadcastManager.AddListener<ENETWORKTYPE, ENETWORKTYPE>((ushort)EProtocol.OnNetWorkStateChanged, NetworkStageChanged);
        BroadcastManager.AddListener((ushort)EProtocol.DeviceWebViewClose, DeviceWebViewClosed);
    }
    
    void RemoveListener()
    {
        BroadcastManager.RemoveListener<ENETWORKTYPE, ENETWORKTYPE>((ushort)EProtocol.OnNetWorkStateChanged, NetworkStageChanged);
        BroadcastManager.RemoveListener((ushort)EProtocol.DeviceWebViewClose, DeviceWebViewClosed);
    }

    void NetworkStageChanged(ENETWORKTYPE lastStage, ENETWORKTYPE currentType)
    {
        CmdNetStageWarring.NetworkStageChangedToast(lastStage, currentType);
    }

    //设备层关闭了Webview
    void DeviceWebViewClosed()
    {
        UIManager.Instance.CloseUI(this);
        BroadcastManager.Broadcast((ushort)EProtocol.RefreshCoin);
    }

    void ShowWebView()
    {
        // The device handler receives the page address and a title string.
        DeviceEventHandle.Instance.CallFunction("ShowWebView", new object[] { "http://m.4399er.com", "动画城" });
    }
    
}
