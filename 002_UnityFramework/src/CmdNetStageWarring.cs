/*
 * Static helpers read the device network state from `DeviceManager` and show toasts or a
 * full-screen alert for the offline and mobile-data cases. The two callbacks and the click counter
 * are static fields shared by every call. `OkBackFun` uses them to count presses across repeated
 * showings of the tip window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

/// <summary>
/// 处理手机联网的状态提醒相关的操作
/// </summary>
public class CmdNetStageWarring
{
    /// <summary>
    /// Counts `OkBackFun` presses. It is reset to 0 by the alert's button, by `CancelBackFun` and
    /// by the second press.
    /// </summary>
    private static int _clickTime = 0;
    /// <summary>
    /// 刷新按钮回调
    /// </summary>
    private static Callback _freshCallback = null;

    /// <summary>
    /// 离开按钮回调
    /// </summary>
    private static Callback _noNetCallback = null;

    /// <summary>
    /// 检查当前网络状态
    /// </summary>
    /// <returns>是否有连接网络</returns>
    public static bool CheckNetStage()
    {
        // Any state other than `NotReachable`, including mobile data, counts as connected.
        if (DeviceManager.Instance.NetworkState == ENETWORKTYPE.NotReachable)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 检查是否使用的2/3/4G
    /// </summary>
    /// <returns>是否使用运营商网络</returns>
    public static bool CheckMobileNetwork()
    {
        if (DeviceManager.Instance.NetworkState == ENETWORKTYPE.MobileNetwork)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 网络断开的Toast提示
    /// </summary>
    public static void ShowNoneNetWorkToast()
    {
        ShowToast("网络连接失败，请重试");
    }

    /// <summary>
    /// 使用2/3/4G网络时的Toast提示
    /// </summary>
    public static void ShowMobileNetWorkToast()
    {
        // The toast is suppressed when the player's `NetDataSwitch` is on.
        if (!ProxyPlayer.Instance.NetDataSwitch)
        {
            ShowToast("您正在使用运营商网络");
        }
    }

    /// <summary>
    /// 断网后弹出的全屏提示窗
    /// </summary>
    /// <param name="freshCallback">回调接口</param>
    public static void ShowNoneNetWorkTipWindow(Callback freshCallback = null, Callback noNetCallback = null)
    {
        // The callbacks are kept in static fields, so a later call replaces those stored by an
        // earlier one.
        _freshCallback = freshCallback;
        _noNetCallback = noNetCallback;
        Alert.Show("网络连接不通畅\r\n请检查网络", "",
                new List<AlertBtnInfo>()
						        {
                            new AlertBtnInfo("确定", ()=>
                            {
                                _clickTime=0;
                                UIManager.Instance.CloseUI(EUITYPE.Alert);
                            }, true)
						        });
    }

    /// <summary>
    /// 上一次提示是断网的时候，点击取消，返回原有页面
    /// </summary>
    private static void CancelBackFun()
    {
        _clickTime = 0;
        UIManager.Instance.CloseUI(EUITYPE.TipWindow);
    }

    /// <summary>
    /// 上一次提示是断网的时候，点击中间按钮，进行刷新或者离开
    /// </summary>
    private static void OkBackFun()
    {
        // The first press shows the window again with the same callbacks. The second press, when
        // `_clickTime` reaches 2, runs the no-network callback once, clears both callbacks and
        // closes the tip window.
        CheckNetStage();
        ++_clickTime;
        if (_clickTime >= 2)
        {
            _clickTime = 0;
            if (_noNetCallback != null)
                _noNetCallback();
            _noNetCallback = null;
            _freshCallback = null;
            UIManager.Instance.CloseUI(EUITYPE.TipWindow);
        }
        else
        {
            ShowNoneNetWorkTipWindow(_freshCallback, _noNetCallback);
        }
    }

    public static void ShowToast(string toastWord)
    {
        Toast.Show(toastWord);
    }

    /// <summary>
    /// 网络状态转换时进行的提示
    /// </summary>
    /// <param name="lastStage">上一阶段状态</param>
    /// <param name="currentType">当前状态</param>
    public static void NetworkStageChangedToast(ENETWORKTYPE lastStage, ENETWORKTYPE currentType)
    {
        // Only two transitions show a toast: offline to mobile data, unless `NetDataSwitch` is on,
        // and any connected state to offline. A change between two connected states shows nothing.
        if (lastStage == ENETWORKTYPE.NotReachable && currentType == ENETWORKTYPE.MobileNetwork)
        {
            if(!ProxyPlayer.Instance.NetDataSwitch)
            {
                ShowToast("当前正在使用流量");
            }
        }
        else if (lastStage != ENETWORKTYPE.NotReachable && currentType == ENETWORKTYPE.NotReachable)
        {
            ShowToast("当前无网络");
        }
    }
}
