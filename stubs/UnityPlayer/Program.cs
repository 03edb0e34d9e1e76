// Stands in for the Unity player, the host program: it sets the player root, loads the prefabs'
// and the scene's content, creates the scene's one object (Client), runs frames at the engine's
// pace until Application.Quit or a limit from the command line, and prints the log. A user's input
// from the command line (taps, keys, typing, a finger's trace) goes in through the engine's own
// input and UI events, one after the other; --screen prints what the screen shows. It runs as the
// Android player, with the app's Android side (stubs/Android) as its activity.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    private const string Usage = "usage: UnityPlayer [--frames N] [--seconds S] [--root DIR] [--mode Release|Production] [--screen] [--account NAME] [--mic FILE]"
        + " [--wait S | --tap Name[#N] | --key KeyCode | --type Name=text | --trace \"x,y|Name ...\" | --buy PRODUCTID]...";

    /// <summary>The inputs in their order: option and argument.</summary>
    private static readonly List<KeyValuePair<string, string>> _inputs = new List<KeyValuePair<string, string>>();
    private static int _next;
    /// <summary>The last input run, as printed.</summary>
    private static string _last;
    /// <summary>Game time the next input may run at, and the one the screen is printed at.</summary>
    private static float _due, _screenDue = float.MaxValue;
    private static bool _screen;
    /// <summary>The finger's points still to go while a trace runs.</summary>
    private static Queue<Vector2> _finger;
    private static UnityPlayerActivity _activity;

    public static int Main(string[] args)
    {
        int maxFrames = int.MaxValue;
        double maxSeconds = double.MaxValue;
        string mode = null, account = null;
        for (int i = 0; i < args.Length; i++)
        {
            string arg = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                case "--screen": _screen = true; continue;
                case "--frames": maxFrames = int.Parse(arg); break;
                case "--seconds": maxSeconds = double.Parse(arg, CultureInfo.InvariantCulture); break;
                case "--root": Environment.SetEnvironmentVariable("UNITY_PLAYER_ROOT", arg); break;
                case "--mode": mode = arg; break;
                case "--account": account = arg; break;
                case "--mic": HostInput.Hear(System.IO.File.ReadAllBytes(arg)); break;
                case "--wait": case "--tap": case "--key": case "--type": case "--trace": case "--buy":
                    if (arg == null || args[i] == "--key" && !Enum.TryParse(arg, out KeyCode _) || args[i] == "--type" && !arg.Contains("=")) goto default;
                    _inputs.Add(new KeyValuePair<string, string>(args[i], arg));
                    break;
                default: Console.Error.WriteLine(Usage); return 2;
            }
            i++;
        }
        Console.WriteLine("player root: " + System.IO.Path.GetDirectoryName(Application.persistentDataPath));

        PrefabContent.Load();
        _activity = UnityPlayerActivity.Start(account);

        Client client = new GameObject("Client").AddComponent<Client>();
        if (mode != null)
        {
            client.mode = (Client.ClientMode)Enum.Parse(typeof(Client.ClientMode), mode);
        }

        Stopwatch clock = Stopwatch.StartNew();
        int frames = 0;
        while (!PlayerLoop.QuitRequested && frames < maxFrames && clock.Elapsed.TotalSeconds < maxSeconds)
        {
            PlayerLoop.Frame();
            frames++;
            Feed();
            double ahead = frames * PlayerLoop.FrameStep - clock.Elapsed.TotalSeconds;
            if (ahead > 0)
            {
                Thread.Sleep((int)(ahead * 1000));
            }
        }
        if (_next < _inputs.Count)
        {
            Console.WriteLine("input not run: " + _inputs[_next].Key + " " + _inputs[_next].Value);
        }
        if (_screen)
        {
            PrintScreen("at the end");
        }
        Console.WriteLine(string.Format("player stopped after {0} frames, {1:F1} s{2}", frames, clock.Elapsed.TotalSeconds,
            PlayerLoop.QuitRequested ? ", Application.Quit" : ""));
        PlayerLoop.Quit();
        return 0;
    }

    /// <summary>
    /// Runs the next input once the one before has run, a second of game time has passed since
    /// (more after a --wait) and its target is there and active; a trace moves the finger one point
    /// a frame. The screen is printed a second after each input.
    /// </summary>
    private static void Feed()
    {
        float now = Time.unscaledTime;
        if (_finger != null)
        {
            if (_finger.Count > 0)
            {
                HostInput.TouchMove(_finger.Dequeue());
                return;
            }
            HostInput.TouchUp();
            _finger = null;
            Ran(now);
            return;
        }
        if (now >= _screenDue)
        {
            _screenDue = float.MaxValue;
            PrintScreen("after " + _last);
        }
        for (; _next < _inputs.Count && _inputs[_next].Key == "--wait"; _next++)
        {
            _due += float.Parse(_inputs[_next].Value, CultureInfo.InvariantCulture);
        }
        if (_next == _inputs.Count || now < _due || !Run(_inputs[_next].Key, _inputs[_next].Value))
        {
            return;
        }
        _last = _inputs[_next].Key.Substring(2) + " " + _inputs[_next].Value;
        Console.WriteLine(_last);
        _next++;
        if (_finger == null)
        {
            Ran(now);
        }
    }

    private static void Ran(float now)
    {
        _due = now + 1f;
        if (_screen)
        {
            _screenDue = now + 1f;
        }
    }

    /// <summary>Gives the input to the engine; false while its target is not there.</summary>
    private static bool Run(string option, string arg)
    {
        switch (option)
        {
            case "--key":
                // The back key closes an open web view; it reaches the game otherwise.
                if (arg != "Escape" || !_activity.Back()) HostInput.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg));
                return true;
            case "--buy":
                return _activity.Buy(arg);
            case "--tap":
                // "Name#N": the N-th of that name, in the order --screen lists them.
                int hash = arg.LastIndexOf('#');
                int nth = hash > 0 && int.TryParse(arg.Substring(hash + 1), out int n) ? n : 0;
                string name = nth > 0 ? arg.Substring(0, hash) : arg;
                List<GameObject> targets = new List<GameObject>();
                foreach (Transform t in Reachable())
                {
                    // The object of that name, or the one a label shows it on; the tap goes up to what takes it.
                    if (t.name != name && !(t.TryGetComponent(out Text label) && label.enabled && label.text == name)) continue;
                    Transform up = t;
                    while (up != null && !TakesTap(up.gameObject)) up = up.parent;
                    if (up != null) targets.Add(up.gameObject);
                }
                if (targets.Count == 0 || nth > targets.Count) return false;
                GameObject target = targets[nth > 0 ? nth - 1 : targets.Count - 1];
                ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                return true;
            case "--type":
                int eq = arg.IndexOf('=');
                InputField field = null;
                foreach (Transform t in Reachable())
                {
                    if (t.name == arg.Substring(0, eq) && t.TryGetComponent(out InputField f) && f.IsInteractable()) field = f;
                }
                if (field == null) return false;
                TypeInto(field, arg.Substring(eq + 1));
                return true;
            default:
                List<Vector2> points = Points(arg);
                if (points == null) return false;
                _finger = new Queue<Vector2>();
                for (int i = 1; i < points.Count; i++)
                {
                    // A finger moves at most 10 pixels a frame.
                    int steps = Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(points[i - 1], points[i]) / 10f));
                    for (int s = 1; s <= steps; s++) _finger.Enqueue(Vector2.Lerp(points[i - 1], points[i], (float)s / steps));
                }
                HostInput.TouchDown(points[0]);
                return true;
        }
    }

    /// <summary>A user's typing: the field is selected, takes the text a character at a time (each a change) and is left.</summary>
    private static void TypeInto(InputField field, string text)
    {
        EventSystem.current.SetSelectedGameObject(field.gameObject);
        foreach (char c in text)
        {
            field.text += c;
        }
        EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// The trace's screen points: each "x,y", and for each name the points where the active
    /// objects of that name show, in their order (null while one has none).
    /// </summary>
    private static List<Vector2> Points(string arg)
    {
        List<Vector2> points = new List<Vector2>();
        foreach (string part in arg.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] xy = part.Split(',');
            if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
            {
                points.Add(new Vector2(x, y));
                continue;
            }
            int count = points.Count;
            foreach (Transform t in Reachable())
            {
                if (t.name == part) points.Add(ScreenPoint(t));
            }
            if (points.Count == count) return null;
        }
        return points;
    }

    /// <summary>Where the object shows on the screen: through its canvas's camera (an overlay canvas is the screen), or the main camera.</summary>
    private static Vector2 ScreenPoint(Transform t)
    {
        Canvas canvas = t.GetComponentInParent<Canvas>();
        if (canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay) return t.position;
        Camera camera = canvas != null && canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
        return camera.WorldToScreenPoint(t.position);
    }

    /// <summary>Takes a tap: an enabled pointer-click handler, a control only when interactable.</summary>
    private static bool TakesTap(GameObject go)
    {
        foreach (IPointerClickHandler handler in go.GetComponents<IPointerClickHandler>())
        {
            if ((!(handler is Behaviour b) || b.isActiveAndEnabled) && (!(handler is Selectable s) || s.IsInteractable())) return true;
        }
        return false;
    }

    /// <summary>The open screens: the UI root's active children, top last.</summary>
    private static List<Transform> Screens()
    {
        List<Transform> screens = new List<Transform>();
        GameObject root = GameObject.Find("UIRoot");
        if (root != null)
        {
            foreach (Transform screen in root.transform)
            {
                if (screen.gameObject.activeInHierarchy) screens.Add(screen);
            }
        }
        return screens;
    }

    /// <summary>The active objects that a finger reaches, in hierarchy order (the last is drawn on top): of the UI, the top screen's.</summary>
    private static List<Transform> Reachable()
    {
        List<Transform> below = Screens();
        if (below.Count > 0) below.RemoveAt(below.Count - 1);
        List<Transform> list = new List<Transform>();
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            if (t.parent == null) Walk(t, list, below);
        }
        return list;
    }

    private static void Walk(Transform t, List<Transform> list, List<Transform> skip)
    {
        if (!t.gameObject.activeInHierarchy || skip.Contains(t)) return;
        list.Add(t);
        foreach (Transform child in t) Walk(child, list, skip);
    }

    /// <summary>
    /// Prints the open screens (the UI root's active children, top last) and what a finger
    /// reaches, the top one's and the step's: the texts, what takes a tap or typing, and the
    /// pictures by their sprite's name.
    /// </summary>
    private static void PrintScreen(string when)
    {
        List<Transform> screens = Screens();
        Console.WriteLine("screen " + when + ": " + string.Join(", ", screens.ConvertAll(screen => screen.name)));
        if (_activity.Toast != null) Console.WriteLine("  toast: " + _activity.Toast);
        if (_activity.WebView != null) Console.WriteLine("  web view: " + _activity.WebView);
        foreach (Transform t in Reachable())
        {
            GameObject go = t.gameObject;
            if (go.TryGetComponent(out Text text) && text.enabled && text.text.Length > 0) Console.WriteLine("  text " + go.name + ": " + text.text.Replace("\n", " / "));
            if (go.TryGetComponent(out InputField field) && field.IsInteractable()) Console.WriteLine("  type " + go.name + ": " + field.text);
            else if (TakesTap(go)) Console.WriteLine("  tap " + go.name + (go.TryGetComponent(out Toggle toggle) ? toggle.isOn ? " (on)" : " (off)" : ""));
            if (go.TryGetComponent(out Image image) && image.enabled && image.sprite != null && image.sprite.name.Length > 0) Console.WriteLine("  picture " + go.name + ": " + image.sprite.name);
        }
    }
}
