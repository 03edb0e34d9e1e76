using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs on a fresh engine stand-in under a player root of its own, and sees the log.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string Root;
    protected readonly List<string> Log = new List<string>();
    protected readonly List<string> Errors = new List<string>();

    protected GameTest()
    {
        Root = Path.Combine(Path.GetTempPath(), "unityframework-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("UNITY_PLAYER_ROOT", Root);
        PlayerLoop.Reset();
        Application.logMessageReceived += OnLog;
    }

    public virtual void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        PlayerLoop.Reset();
        try { Directory.Delete(Root, true); } catch (IOException) { }
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        Log.Add(condition);
        if (type == LogType.Error || type == LogType.Exception) Errors.Add(condition);
    }

    /// <summary>Runs frames at the engine's pace, so real requests can finish, until the condition holds.</summary>
    protected static bool RunUntil(Func<bool> condition, double seconds)
    {
        Stopwatch clock = Stopwatch.StartNew();
        int frames = 0;
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            PlayerLoop.Frame();
            frames++;
            double ahead = frames * PlayerLoop.FrameStep - clock.Elapsed.TotalSeconds;
            if (ahead > 0) Thread.Sleep((int)(ahead * 1000));
        }
        return true;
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

    /// <summary>A copy of a prefab that the checkout doesn't hold: a blank placeholder.</summary>
    protected static GameObject NewPrefabCopy(string name)
    {
        return UnityEngine.Object.Instantiate(Resources.Load<GameObject>("prefabs/" + name));
    }

    private class CoroutineHost : MonoBehaviour { }
}
