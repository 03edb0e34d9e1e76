// Stands in for the Unity player, the host program: it sets the player root, loads the prefabs'
// and the scene's content, creates the scene's one object (Client), runs frames at the engine's
// pace until Application.Quit or a limit from the command line, and prints the log. A --tap stands for a user's touch on a button.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        int maxFrames = int.MaxValue;
        double maxSeconds = double.MaxValue;
        string mode = null;
        List<string> taps = new List<string>();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--frames": maxFrames = int.Parse(args[i + 1]); break;
                case "--seconds": maxSeconds = double.Parse(args[i + 1]); break;
                case "--root": Environment.SetEnvironmentVariable("UNITY_PLAYER_ROOT", args[i + 1]); break;
                case "--mode": mode = args[i + 1]; break;
                case "--tap": taps.Add(args[i + 1]); break;
                default: Console.Error.WriteLine("usage: UnityPlayer [--frames N] [--seconds S] [--root DIR] [--mode Release|Production] [--tap ButtonName]..."); return 2;
            }
        }
        Console.WriteLine("player root: " + System.IO.Path.GetDirectoryName(Application.persistentDataPath));

        PrefabContent.Load();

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
            Tap(taps);
            double ahead = frames * PlayerLoop.FrameStep - clock.Elapsed.TotalSeconds;
            if (ahead > 0)
            {
                Thread.Sleep((int)(ahead * 1000));
            }
        }
        Console.WriteLine(string.Format("player stopped after {0} frames, {1:F1} s{2}", frames, clock.Elapsed.TotalSeconds,
            PlayerLoop.QuitRequested ? ", Application.Quit" : ""));
        PlayerLoop.Quit();
        return 0;
    }

    /// <summary>Clicks each named button once, the first frame it is active.</summary>
    private static void Tap(List<string> taps)
    {
        for (int i = taps.Count - 1; i >= 0; i--)
        {
            GameObject target = GameObject.Find(taps[i]);
            Button button = target == null ? null : target.GetComponent<Button>();
            if (button != null && button.interactable)
            {
                Console.WriteLine("tap " + taps[i]);
                taps.RemoveAt(i);
                button.onClick.Invoke();
            }
        }
    }
}
