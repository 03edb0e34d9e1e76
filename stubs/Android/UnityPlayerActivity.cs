// Stands in for the app's Android side: the activity the game calls (UnityPlayer.currentActivity)
// and the sign-in, web view and speech-scoring services behind it. The host starts the player as
// the Android player with it; every call is logged, and answers go back as the device's do, by
// UnitySendMessage to the game's DeviceEventHandle. Billing calls get no answer (unpaid); calls it
// doesn't know get their default.
using System;
using System.IO;
using UnityEngine;

public class UnityPlayerActivity : AndroidJavaObject
{
    /// <summary>One activity per process: the game keeps the one it found.</summary>
    public static readonly UnityPlayerActivity Instance = new UnityPlayerActivity();

    /// <summary>The WeChat account the device holds for the sign-in page (null: none).</summary>
    public string Account;
    /// <summary>The last toast shown.</summary>
    public string Toast;
    /// <summary>The URL of the open web view (null: none), and whether it is the buy page.</summary>
    public string WebView;
    private bool _buyPage;

    /// <summary>The player runs as the Android player on this device, holding that account.</summary>
    public static UnityPlayerActivity Start(string account)
    {
        Instance.Account = account;
        Instance.Toast = Instance.WebView = null;
        PlayerLoop.Platform = RuntimePlatform.Android;
        PlayerLoop.SetJavaStatic("com.unity3d.player.UnityPlayer", "currentActivity", Instance);
        return Instance;
    }

    public override void Call(string methodName, params object[] args) { Call<object>(methodName, args); }

    public override T Call<T>(string methodName, params object[] args)
    {
        Debug.Log("activity " + methodName + "(" + string.Join(", ", args) + ")");
        string root = Path.GetDirectoryName(Application.persistentDataPath);
        switch (methodName)
        {
            case "MakeToast":
                Toast = (string)args[0];
                break;
            case "OpenLoginPage":
                // The page answers as WeChat does: the account's code, or cancelled without one.
                Send("DeviceCallback", Account == null ? "{\"msg_type\":\"login\"}" : "{\"msg_type\":\"login\",\"login_mode\":\"weixin\",\"code\":\"" + Account + "\"}");
                return (T)(object)true;
            case "ShowWebView":
                WebView = (string)args[0];
                _buyPage = args[args.Length - 1] is int mode && mode == 2;
                break;
            case "Record":
                Send("DeviceCallback", "{\"score\":" + Grade((string)args[3]) + "}");
                break;
            case "GetDeviceUuid":
                string file = Path.Combine(root, "device_uuid");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return (T)(object)File.ReadAllText(file);
            case "getTotalInternalMemorySize":
                return (T)(object)new DriveInfo(root).TotalSize;
            case "getAvailableInternalMemorySize":
                return (T)(object)new DriveInfo(root).AvailableFreeSpace;
            case "GetDeviceBrand":
                return (T)(object)Environment.OSVersion.Platform.ToString();
            case "GetSystemModel":
                return (T)(object)Environment.MachineName;
            case "GetSystemVersion":
                return (T)(object)Environment.OSVersion.Version.ToString();
            case "GetTotalRam":
                return (T)(object)(int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
            case "GetMaxCPUFreq":
                string freq = "/sys/devices/system/cpu/cpu0/cpufreq/cpuinfo_max_freq";
                return (T)(object)(File.Exists(freq) ? int.Parse(File.ReadAllText(freq).Trim()) : 0);
        }
        return default(T);
    }

    /// <summary>The back key: closes the open web view (true), or reaches the game (false).</summary>
    public bool Back()
    {
        if (WebView == null) return false;
        WebView = null;
        Send("DeviceWebViewClosed", null);
        return true;
    }

    /// <summary>On the open buy page, the user buys the product: the page answers and closes; false without the page.</summary>
    public bool Buy(string productId)
    {
        if (WebView == null || !_buyPage) return false;
        Send("DeviceCallback", "{\"msg_type\":\"buyh5\",\"buy_result\":\"Buy\",\"productid\":\"" + productId + "\"}");
        return Back();
    }

    /// <summary>The speech grade of a recording (16-bit samples): the share of it that is not silence, 0 to 100.</summary>
    private static int Grade(string path)
    {
        byte[] b = File.ReadAllBytes(path);
        int sound = 0;
        for (int i = 0; i + 1 < b.Length; i += 2)
            if (Math.Abs((int)BitConverter.ToInt16(b, i)) > short.MaxValue / 100) sound++;
        return b.Length < 2 ? 0 : sound * 100 / (b.Length / 2);
    }

    private static void Send(string method, string message)
    {
        PlayerLoop.UnitySendMessage("DeviceEventHandle", method, message);
    }
}
