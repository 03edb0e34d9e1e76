/*
 * Registers static methods as in-game debug console commands through ConsoleMethod. They open the
 * GM and old-user windows, log account details and the server URL head, and open the payment page
 * for a given product ID. Another shows the storage-full alert, whose second button opens lesson
 * management.
 */
using IngameDebugConsole;
using System.Linq;
using UnityEngine;
using UnityFramework;

public class CustomCommands
{
    [ConsoleMethod("gm", "打开GM界面")]
    public static void OpenGM()
    {
        UIManager.Instance.OpenUI(EUITYPE.GM);
    }

    /// <summary>
    /// 查看当前账户相关信息
    /// </summary>
    [ConsoleMethod("us", "查看当前账户相关信息")]
    public static void CurrentAccount()
    {
        // Guests get a fixed label instead of a pauth.
        string pauth = ProxyPlayer.Instance.IsLogin ? ProxyPlayer.Instance.UserAccountInfo.PAuth : "当前是游客";

        string uuid = DeviceEventHandle.Instance.GetDeviceUUID();

        string payProduct = "未购买";
        // Aggregate without a seed throws on an empty sequence, hence the Any check; for products
        // a and b the result is "a,b".
        if (ProxyPlayer.Instance.UserAccountInfo.GameInfo.PayProduct.Any())
        {
            payProduct = ProxyPlayer.Instance.UserAccountInfo.GameInfo.PayProduct.Aggregate((x, y) => x + "," + y);
        }

        Debug.Log($"\r\n当前用户pauth:\r\n{pauth}\r\n\r\n当前用户设备号：\r\n{uuid}\r\n\r\n当前用户购买权限:\r\n{payProduct}\r\n\r\n");
    }

    /// <summary>
    /// 打开订单页
    /// </summary>
    [ConsoleMethod("opdd", "打开订单页,需指定产品编号")]
    public static void OpenPaySetting(string productID)
    {
        // The payment page opens only for a known product ID, and the product info is passed under
        // the extra key "productinfo".
        UIIntent intent = new UIIntent(EUITYPE.PaySetting);
        PaymentProductInfo obj = PaymentManager.Instance.GetProductInfoByID(productID);

        if (obj != null)
        {
            intent.PutExtra("productinfo", obj);
            UIManager.Instance.OpenUI(intent);
            return;
        }

        Debug.Log("<color=#ff0000>不存在此商品编号</color>");
    }

    /// <summary>
    /// 老用户提升弹窗
    /// </summary>
    [ConsoleMethod("oplyh", "打开老用户提示弹窗")]
    public static void OpenLYH()
    {
        ADVSystem.ShowOldUserUpAlert();
    }

    /// <summary>
    /// 打开设备资源提示
    /// </summary>
    [ConsoleMethod("opres", "打开资源不足弹窗")]
    public static void OpenResouceManager()
    {
        Alert.Show(
            "存储空间已满，无法下载更多内容",
            "快去课程管理删除不使用的课程吧~",
            new System.Collections.Generic.List<AlertBtnInfo>
            {
                new AlertBtnInfo(
                        "取消",()=>
                        {
                            // The cancel callback has no action of its own.
                            return;
                        }),
                new AlertBtnInfo(
                        "课程管理",()=>
                        {
                            UIManager.Instance.OpenUI(EUITYPE.LessonManager);
                            return;
                        })
            },
            null,
            TextAnchor.UpperCenter);
    }

    [ConsoleMethod("server", "获取服务器信息")]
    public static void GetServerInfo()
    {
        // In the end port holds the HTTP URL head from the config, and host a fixed label.
        string port = string.Empty;
        string host = string.Empty;
        {
            port = ConfigManager.Instance.HttpURLHead;
            host = "正式服";
        }
        XMDebug.Log(host, port);
    }
}
