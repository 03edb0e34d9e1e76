using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

// The engine stand-in and the game's singletons are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs on a fresh engine stand-in under a player root of its own, as a new process of
/// the game, and sees the log. The server stand-in is one for all tests unless a test starts its
/// own; the prefabs the checkout doesn't hold get the content the screens read. The game runs as
/// the Android player with the app's Android side stand-in, holding no account.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string Root;
    protected readonly List<string> Log = new List<string>();
    protected readonly List<string> Errors = new List<string>();
    /// <summary>The port of the server the config copy names: the shared one, or the test's own.</summary>
    protected int Port;
    /// <summary>The test's own server, if it started one.</summary>
    protected HttpListener Server;
    /// <summary>The app's Android side the game calls.</summary>
    protected readonly UnityPlayerActivity Activity = UnityPlayerActivity.Start(null);

    private static int _sharedPort;

    protected GameTest()
    {
        Root = Path.Combine(Path.GetTempPath(), "unityframework-tests", Guid.NewGuid().ToString("N"));
        UsePlayerRoot(Root);
        Application.logMessageReceived += OnLog;
    }

    public virtual void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        PlayerLoop.Reset();
        if (Server != null) Server.Stop();
        try { Directory.Delete(Root, true); } catch (IOException) { }
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        Log.Add(condition);
        if (type == LogType.Error || type == LogType.Exception) Errors.Add(condition);
    }

    /// <summary>
    /// A fresh engine on that player root, as a new process: the game's plain singletons, which
    /// outlive the engine, are made anew. The proxies end as the game ends them (their listeners
    /// go, and the net proxy's server address is read again).
    /// </summary>
    protected void UsePlayerRoot(string root)
    {
        PlayerLoop.Reset();
        Log.Clear();
        Environment.SetEnvironmentVariable("UNITY_PLAYER_ROOT", root);
        BindingFlags statics = BindingFlags.Static | BindingFlags.NonPublic;
        foreach (Type proxy in new[] { typeof(ProxyPlayer), typeof(ProxyNetData) })
        {
            object instance = proxy.GetField("_instance", statics).GetValue(null);
            if (instance != null) proxy.GetMethod("End", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(instance, null);
        }
        typeof(GameRest).GetField("_instance", statics).SetValue(null, null);
        typeof(ArchiveManager).GetField("_instance", statics).SetValue(null, null);
    }

    #region frames

    /// <summary>
    /// Runs frames until the condition holds or that much game time has passed. Frames run twenty
    /// times faster than the engine's pace, but while a request of NetworkManager's is under way a
    /// frame waits for its reply up to a frame's time, so replies come in the game time they take.
    /// </summary>
    protected static bool RunUntil(Func<bool> condition, double seconds)
    {
        return Run(condition, seconds, PlayerLoop.FrameStep / 20);
    }

    /// <summary>Runs frames for that much game time, at once unless a request is under way.</summary>
    protected static void Wait(double seconds)
    {
        Run(() => false, seconds, 0);
    }

    private static bool Run(Func<bool> condition, double seconds, double idleStep)
    {
        NetworkManager network = UnityEngine.Object.FindObjectOfType<NetworkManager>();
        Stopwatch clock = Stopwatch.StartNew();
        for (int frame = 0; !condition(); frame++)
        {
            if (frame * PlayerLoop.FrameStep >= seconds) return false;
            double start = clock.Elapsed.TotalSeconds;
            PlayerLoop.Frame();
            if (network == null) network = UnityEngine.Object.FindObjectOfType<NetworkManager>();
            while (clock.Elapsed.TotalSeconds - start < (RequestUnderWay(network) ? PlayerLoop.FrameStep : idleStep))
            {
                Thread.Sleep(1);
            }
        }
        return true;
    }

    /// <summary>A request of NetworkManager's started and not yet back.</summary>
    private static bool RequestUnderWay(NetworkManager network)
    {
        return network != null && Field<ICollection>(network, "_aliveThread").Count > 0 && Field<ICollection>(network, "_finishHttpHandle").Count == 0;
    }

    /// <summary>Runs a coroutine of the game's on a scene object until it ends.</summary>
    protected static void RunCoroutine(IEnumerator routine, double seconds = 10)
    {
        bool done = false;
        new GameObject("coroutine host").AddComponent<CoroutineHost>().StartCoroutine(Then(routine, () => done = true));
        Assert.True(RunUntil(() => done, seconds), "the coroutine did not end");
    }

    private static IEnumerator Then(IEnumerator routine, Action after)
    {
        yield return routine;
        after();
    }

    private class CoroutineHost : MonoBehaviour { }

    #endregion

    #region the start

    /// <summary>A free port on 127.0.0.1.</summary>
    protected static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>A server of the test's own, on the port it had before if any; with a data folder its store outlives it.</summary>
    protected void StartServer(string dataFolder)
    {
        if (Server == null) Port = FreePort();
        Server = GameServer.Program.Start(Port, dataFolder);
    }

    /// <summary>
    /// Starts the game, as in a new process, to the end of its start (or until it quits), agreeing
    /// to the privacy notice; duringStart runs every frame, as a user who answers what the start shows.
    /// </summary>
    protected void StartToMainMenu(Action duringStart = null)
    {
        if (Port == 0)
        {
            if (_sharedPort == 0)
            {
                int port = FreePort();
                GameServer.Program.Start(port, null);
                _sharedPort = port;
            }
            Port = _sharedPort;
        }
        // The copy under persistent data wins over the shipped config: it names the test's server.
        string dir = Path.Combine(Application.persistentDataPath, Define_Path.Platform);
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, Define_Path.config_name),
            "{\"buildWidth\":\"1920\",\"buildHeight\":\"1080\",\"HttpURLHead\":\"http://127.0.0.1:" + Port + "/xyyApp/?\",\"pingIPAddress\":\"127.0.0.1\"}");
        PrefabContent.Load();
        int mark = Log.Count;
        new GameObject("Client").AddComponent<Client>();
        bool agreed = false;
        Assert.True(RunUntil(() =>
        {
            GameObject agree = agreed ? null : GameObject.Find("AgreeBtn");
            if (agree != null)
            {
                agree.GetComponent<Button>().onClick.Invoke();
                agreed = true;
            }
            if (duringStart != null) duringStart();
            return PlayerLoop.QuitRequested || Log.FindIndex(mark, line => line.Contains("启动流程完毕")) >= 0;
        }, 120), "the start did not finish: " + string.Join(" | ", Log));
    }

    /// <summary>
    /// Signs in with WeChat: the device's sign-in page answers for the account it holds, the
    /// server makes or finds the account, LoginManager reads its reply, syncs the account and
    /// then the records.
    /// </summary>
    protected void SignIn(string account)
    {
        bool? done = null;
        Callback<bool> onFinish = ok => done = ok;
        int mark = Log.Count;
        BroadcastManager.AddListener((ushort)BroadcastManager.EVENT.Unity_OnLoginFinish, onFinish);
        Activity.Account = account;
        LoginManager.Instance.OpenLoginPage();
        Assert.True(RunUntil(() => done != null, 20), "no login result");
        BroadcastManager.RemoveListener((ushort)BroadcastManager.EVENT.Unity_OnLoginFinish, onFinish);
        Assert.True(done, "the login failed");
        Assert.True(RunUntil(() => Log.FindIndex(mark, line => line.Contains("同步数据结果:True")) >= 0, 20), "no sync");
    }

    #endregion

    #region screens

    protected static UIBase Current
    {
        get { return UIManager.Instance.CurrentUI; }
    }

    /// <summary>Runs frames until the screen is open (one not loaded yet opens a frame later) and gives it.</summary>
    protected static T Opened<T>(EUITYPE type, double seconds = 1) where T : UIBase
    {
        Assert.True(RunUntil(() => UIManager.Instance.IsOpen(type), seconds), type + " did not open");
        return (T)UIManager.Instance.GetLoadedUI(type);
    }

    protected static T Field<T>(object owner, string name)
    {
        return PrefabContent.Field<T>(owner, name);
    }

    protected static void SetField(object owner, string name, object value)
    {
        PrefabContent.SetField(owner, name, value);
    }

    /// <summary>A copy of a prefab that the checkout doesn't hold: a blank placeholder.</summary>
    protected static GameObject NewPrefabCopy(string name)
    {
        return UnityEngine.Object.Instantiate(Resources.Load<GameObject>("prefabs/" + name));
    }

    protected static void Click(object owner, string buttonField)
    {
        Field<Button>(owner, buttonField).onClick.Invoke();
    }

    /// <summary>After a frame (an alert not loaded yet opens on the next), the open alert's title, content and button names, or null.</summary>
    protected static string AlertText()
    {
        PlayerLoop.Frame();
        if (!UIManager.Instance.IsOpen(EUITYPE.Alert)) return null;
        UIAlert alert = (UIAlert)UIManager.Instance.GetLoadedUI(EUITYPE.Alert);
        List<AlertBtnInfo> buttons = Field<List<AlertBtnInfo>>(alert, "_btnInfos") ?? new List<AlertBtnInfo>();
        return Field<string>(alert, "_title") + "|" + Field<string>(alert, "_content") + "|" + string.Join("/", buttons.ConvertAll(b => b.Name));
    }

    /// <summary>Clicks the button of that name on the alert, once it is open.</summary>
    protected static void ClickAlert(string name)
    {
        UIAlert alert = Opened<UIAlert>(EUITYPE.Alert);
        int index = Field<List<AlertBtnInfo>>(alert, "_btnInfos").FindIndex(info => info.Name == name);
        Field<List<Button>>(alert, "_btns")[index].onClick.Invoke();
    }

    /// <summary>Taps, once the parent lock is open, the choice its question names, or another one.</summary>
    protected static void AnswerParentLock(bool right)
    {
        UIParentLock parentLock = Opened<UIParentLock>(EUITYPE.ParentLock);
        Shapedata asked = XmlManager.Instance.ShapeData.List.Find(shape => shape.Shape == parentLock.QuestionT.text);
        Image choice = parentLock.ImageList.Find(image => (image.name == asked.Id.ToString()) == right);
        choice.GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>From the main menu through the parent lock to the settings screen, on the tab of that index.</summary>
    protected static UISetting OpenSettings(int tab)
    {
        Click(UIManager.Instance.GetLoadedUI(EUITYPE.MainMenu), "parentCenterBtn");
        AnswerParentLock(true);
        UISetting setting = Opened<UISetting>(EUITYPE.Setting);
        Field<ToggleGroup>(setting, "_toggleGroup").transform.GetChild(tab).GetComponent<Toggle>().isOn = true;
        Wait(0.1);
        return setting;
    }

    #endregion
}
