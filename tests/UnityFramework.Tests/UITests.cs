/*
 * Drives UIManager through the game's own alert and toast, subclassed so each lifecycle call is
 * appended to the static Calls list before the base behaviour runs. SetPrefabContent adds these
 * recording components to the prefabs, so the screens UIManager loads record their calls. Calls is
 * cleared before each phase, so each assertion sees only that phase's order. A second test
 * rewrites the catalog's version fields to check the forced and optional update screens. A third
 * checks the Hashtable helpers against MiniJSON output.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

public class UITests : GameTest
{
    /// <summary>
    /// Static so the recording components, which UIManager creates through the prefab, can reach it
    /// without a reference; xUnit runs the tests of one class one after another, so sharing it here
    /// does not interleave.
    /// </summary>
    private static readonly List<string> Calls = new List<string>();

    /// <summary>The game's alert, recording the calls UIManager makes on it.</summary>
    private class RecordingAlert : UIAlert
    {
        public override void OnCreate() { Calls.Add("alert OnCreate"); base.OnCreate(); }
        /// <summary>
        /// The title extra is recorded to show the intent's extras reach the screen.
        /// </summary>
        protected override void GetIntentHandle(UIIntent intent) { Calls.Add("alert GetIntentHandle " + intent.GetExtra("title")); base.GetIntentHandle(intent); }
        public override void OnVisible() { Calls.Add("alert OnVisible"); base.OnVisible(); }
        /// <summary>
        /// Recorded when the animation is requested, not as its frames run, since only the base
        /// enumerator is returned.
        /// </summary>
        protected override IEnumerator AppearAnimation() { Calls.Add("alert AppearAnimation"); return base.AppearAnimation(); }
        public override void OnPause() { Calls.Add("alert OnPause"); base.OnPause(); }
        public override void OnResume() { Calls.Add("alert OnResume"); base.OnResume(); }
        public override void OnStop() { Calls.Add("alert OnStop"); base.OnStop(); }
        public override void OnDestroy() { Calls.Add("alert OnDestroy"); base.OnDestroy(); }
    }

    /// <summary>The game's toast, recording the calls UIManager makes on it.</summary>
    private class RecordingToast : UIToast
    {
        public override void OnCreate() { Calls.Add("toast OnCreate"); base.OnCreate(); }
        public override void OnVisible() { Calls.Add("toast OnVisible"); base.OnVisible(); }
        public override void OnStop() { Calls.Add("toast OnStop"); base.OnStop(); }
        public override void OnDestroy() { Calls.Add("toast OnDestroy"); base.OnDestroy(); }
    }

    [Fact]
    public void OpeningAScreenRunsItsLifecycleInOrderAndClosingEndsIt()
    {
        StartToMainMenu();
        Calls.Clear();
        // A component added in code has none of the prefab's serialized values, so PrefabBtnItem
        // is set by hand to the button item prefab.
        PlayerLoop.SetPrefabContent("UIAlert", prefab =>
            SetField(prefab.AddComponent<RecordingAlert>(), "PrefabBtnItem", Resources.Load<GameObject>("prefabs/AlertBtnItem")));
        PlayerLoop.SetPrefabContent("UIToast", prefab => prefab.AddComponent<RecordingToast>());

        // Opening, on the next frame as the screen loads: created once, visible (its listeners
        // added), then the intent, the appear animation and last the caller's load-done
        // callback; the extras reach the screen.
        Alert.Show("标题", "内容", new List<AlertBtnInfo> { new AlertBtnInfo("好", null) }, null, TextAnchor.UpperCenter, () => Calls.Add("load done"));
        // Show only starts loading; the screen is not open until the next frame.
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.Alert));
        PlayerLoop.Frame();
        Assert.Equal(new[] { "alert OnCreate", "alert OnVisible", "alert GetIntentHandle 标题", "alert AppearAnimation", "load done" }, Calls);
        // IsType returns the cast, confirming the top screen is the recording subclass from the
        // swapped prefab.
        UIAlert alert = Assert.IsType<RecordingAlert>(Current);
        Assert.Equal("内容", Field<Text>(alert, "_contentLabel").text);
        Assert.True(UIManager.Instance.IsOpen(EUITYPE.Alert));

        // A screen on top pauses it; the toast closes itself after its fades and resumes it.
        Calls.Clear();
        bool toastClosed = false;
        UIIntent intent = new UIIntent(EUITYPE.Toast);
        intent.PutExtra("content", "提示");
        // The lambda is cast so it is stored as a Callback delegate.
        intent.PutExtra("closeHandler", (Callback)(() => toastClosed = true));
        UIManager.Instance.OpenUI(intent);
        PlayerLoop.Frame();
        // The toast is created before the alert is paused, and is made visible only after the
        // pause.
        Assert.Equal(new[] { "toast OnCreate", "alert OnPause", "toast OnVisible" }, Calls);
        // After two seconds the toast is still open, after four it has closed: its fades last
        // somewhere between.
        Wait(2);
        Assert.True(UIManager.Instance.IsOpen(EUITYPE.Toast));
        Wait(2);
        Assert.True(toastClosed);
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.Toast));
        Assert.Equal(new[] { "toast OnCreate", "alert OnPause", "toast OnVisible", "toast OnStop", "alert OnResume", "toast OnDestroy" }, Calls);
        Assert.Same(alert, Current);

        // Closing: off the stack and unloaded at once, stopped, then destroyed at the end of the frame.
        Calls.Clear();
        // Taps the only button, built from the single AlertBtnInfo passed to Show.
        Field<List<Button>>(alert, "_btns")[0].onClick.Invoke();
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.Alert));
        Assert.Null(UIManager.Instance.GetLoadedUI(EUITYPE.Alert));
        Assert.Equal(new[] { "alert OnStop" }, Calls);
        Wait(0.1);
        Assert.Equal(new[] { "alert OnStop", "alert OnDestroy" }, Calls);
        // Unity's overloaded == reports a destroyed object as equal to null even though the
        // reference itself is kept, so Assert.Null would not see it.
        Assert.True(alert == null);
        Assert.IsType<UIMainMenu>(Current);

        // DestroyUI stops an open screen without its animation and destroys it.
        Alert.Show("再次", "");
        PlayerLoop.Frame();
        Calls.Clear();
        // Called while the alert is open and on top.
        UIManager.Instance.DestroyUI(EUITYPE.Alert);
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.Alert));
        Wait(0.1);
        Assert.Equal(new[] { "alert OnStop", "alert OnDestroy" }, Calls);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheStartOffersANewerVersionForcedOrToBePutOff()
    {
        // The operator offers a newer version than the app's, forced: the user can only quit.
        string catalog = System.IO.Path.Combine(Root, "server", "catalog.json");
        StartServer(System.IO.Path.GetDirectoryName(catalog));
        // The replacements match the catalog's exact text; appending ".1" to the app's version
        // makes the offered version newer. If the text differs, nothing is replaced and no update
        // is offered.
        System.IO.File.WriteAllText(catalog, System.IO.File.ReadAllText(catalog)
            .Replace("\"AppVersion\": \"\"", "\"AppVersion\": \"" + Application.version + ".1\"").Replace("\"ForceUpdate\": 0", "\"ForceUpdate\": 1"));
        StartToMainMenu(() =>
        {
            // Once quitting is requested the callback stops acting, so the cancel is tapped once.
            if (!PlayerLoop.QuitRequested && UIManager.Instance.IsOpen(EUITYPE.DownloadApk))
            {
                UIDownloadApk forced = (UIDownloadApk)UIManager.Instance.GetLoadedUI(EUITYPE.DownloadApk);
                Assert.Equal("<color=#FF884A>更新版本后才可以继续使用哦~</color>", Field<Text>(forced, "_content").text);
                Assert.False(Field<Button>(forced, "_closeBtn").gameObject.activeSelf);
                // On the forced screen, cancel has no way to go on and requests a quit, checked
                // below.
                Click(forced, "_cancelBtn");
            }
        });
        Assert.True(PlayerLoop.QuitRequested);

        // Not forced, it may be put off.
        System.IO.File.WriteAllText(catalog, System.IO.File.ReadAllText(catalog).Replace("\"ForceUpdate\": 1", "\"ForceUpdate\": 0"));
        UsePlayerRoot(Root);
        UIDownloadApk offer = null;
        StartToMainMenu(() =>
        {
            if (offer == null && UIManager.Instance.IsOpen(EUITYPE.DownloadApk))
            {
                offer = (UIDownloadApk)UIManager.Instance.GetLoadedUI(EUITYPE.DownloadApk);
                // The offer must come before the home flow starts.
                Assert.False(Log.Exists(line => line.Contains("首页流程开始")));
                Assert.Equal("发现新版本!", Field<Text>(offer, "_titleText").text);
                Assert.Equal("新版本", Field<Text>(offer, "_content").text);
                Click(offer, "_cancelBtn");
            }
        });
        Assert.NotNull(offer);
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.DownloadApk));
        Assert.Contains("apk更新检查流程结束", Log);
        Assert.False(PlayerLoop.QuitRequested);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheHashtableHelpersGiveTheDefaultOnMissingOrMistypedValues()
    {
        // Numbers decode as numbers and quoted values as strings, so "count" is the string "12"
        // while "number" is 7.
        Hashtable table = (Hashtable)MiniJSON.jsonDecode(
            "{\"name\":\"猫\",\"count\":\"12\",\"number\":7,\"ratio\":2.5,\"flag\":true,\"word\":\"yes\",\"list\":[1,2],\"empty\":null}");

        Assert.Equal("猫", table.GetSafeStringValue("name"));
        // A number is turned into its text.
        Assert.Equal("7", table.GetSafeStringValue("number"));
        Assert.Equal("", table.GetSafeStringValue("missing"));
        // A value that is neither string nor number, a list or null, gives the default.
        Assert.Equal("x", table.GetSafeStringValue("list", "x"));
        Assert.Equal("x", table.GetSafeStringValue("empty", "x"));

        // A numeric string is parsed: "12" gives 12.
        Assert.Equal(12, table.GetSafeIntValue("count"));
        Assert.Equal(7, table.GetSafeIntValue("number"));
        Assert.Equal(0, table.GetSafeIntValue("missing"));
        // Text that is not a number, a bool or a list falls back to the default.
        Assert.Equal(-1, table.GetSafeIntValue("name", -1));
        Assert.Equal(-1, table.GetSafeIntValue("flag", -1));
        Assert.Equal(-1, table.GetSafeIntValue("list", -1));

        Assert.True(table.GetSafeBoolValue("flag"));
        // The number 7 reads as true.
        Assert.True(table.GetSafeBoolValue("number"));
        Assert.False(table.GetSafeBoolValue("missing"));
        Assert.True(table.GetSafeBoolValue("word", true));
        Assert.True(table.GetSafeBoolValue("list", true));

        Assert.Equal(2, table.GetSafeArrayListValue("list").Count);
        // Without a fallback, a value that is not a list gives null.
        Assert.Null(table.GetSafeArrayListValue("name"));
        ArrayList fallback = new ArrayList();
        // The fallback comes back as the same instance, not a copy.
        Assert.Same(fallback, table.GetSafeArrayListValue("missing", fallback));
    }
}
