using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIAnimaCity : UIBase
{
    /// <summary>
    /// The page shown: the link its opener sets from the server, or this one when there is none.
    /// </summary>
    public static string URL = "https://m.4399er.com";
    
    /// <summary>
    /// Each time it becomes visible it asks the device layer to open the web view, reports the
    /// daily task of the visit and subscribes; OnStop unsubscribes.
    /// </summary>
    public override void OnVisible()
    {
        base.OnVisible();
        ShowWebView();
        ProxyTask.Instance.CompleteAnimaCityTask();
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
        DeviceEventHandle.Instance.CallFunction("ShowWebView", new object[] { URL, "动画城" });
    }
    
}
