/*
 * Tests ConfigManager's reading of the config copy under persistent data, and BroadcastManager's
 * delivery of events by code to listeners whose parameter types take the arguments.
 */
using System.IO;
using UnityEngine;
using UnityFramework;
using Xunit;

public class ConfigManagerTests : GameTest
{
    private void WriteConfig(string json)
    {
        // Written to the same place StartToMainMenu writes its copy, so Init reads this one
        // instead of the shipped config.
        string dir = Path.Combine(Application.persistentDataPath, Define_Path.Platform);
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, Define_Path.config_name), json);
    }

    [Fact]
    public void InitReadsTheConfigCopyUnderPersistentData()
    {
        WriteConfig("{\"buildWidth\":\"1280\",\"buildHeight\":\"720\",\"HttpURLHead\":\"http://127.0.0.1:1/app/?\",\"pingIPAddress\":\"127.0.0.1\"}");

        RunCoroutine(ConfigManager.Instance.Init());

        // The JSON holds the sizes as strings, and they come back as floats.
        Assert.Equal(1280f, ConfigManager.Instance.BuildWidth);
        Assert.Equal(720f, ConfigManager.Instance.BuildHeight);
        Assert.Equal("http://127.0.0.1:1/app/?", ConfigManager.Instance.HttpURLHead);
        Assert.Equal("127.0.0.1", ConfigManager.Instance.PingIPAddress);
        Assert.Equal("android", ConfigManager.Instance.Platform);
        Assert.False(PlayerLoop.QuitRequested);
    }

    [Fact]
    public void AMissingRequiredKeyIsLoggedAndQuits()
    {
        // buildWidth and pingIPAddress are both absent, so Init takes its failure path.
        WriteConfig("{\"buildHeight\":\"720\",\"HttpURLHead\":\"http://127.0.0.1:1/\"}");

        RunCoroutine(ConfigManager.Instance.Init());

        Assert.Contains("ConfigManager Init Faile", Errors);
        Assert.True(PlayerLoop.QuitRequested);
    }
}

public class BroadcastManagerTests : GameTest
{
    /// <summary>
    /// A single code is shared by these tests, and each one removes its listener before it ends so
    /// the next one starts clean.
    /// </summary>
    private const ushort Code = 65000;

    [Fact]
    public void ATypedBroadcastReachesItsListenerUntilRemoved()
    {
        int received = 0;
        Callback<int> listener = value => received = value;
        BroadcastManager.AddListener<int>(Code, listener);

        BroadcastManager.Broadcast<int>(Code, 7);
        Assert.Equal(7, received);

        BroadcastManager.RemoveListener<int>(Code, listener);
        BroadcastManager.Broadcast<int>(Code, 9);
        // After removal, the broadcast of 9 reaches no one and received stays at 7.
        Assert.Equal(7, received);
    }

    [Fact]
    public void ArgumentsReachListenersWhoseParametersTakeThem()
    {
        string name = null;
        object first = "unset";
        Callback<string, object, object> listener = (n, a, b) => { name = n; first = a; };
        BroadcastManager.AddListener<string, object, object>(Code, listener);
        try
        {
            // As the lesson items send a sound event with three strings.
            BroadcastManager.Broadcast(Code, "PlaySound", "audio/common", "click");
            Assert.Equal("PlaySound", name);
            Assert.Equal("audio/common", first);

            // As the store sends an event name alone: the missing values arrive as null.
            BroadcastManager.Broadcast(Code, "GetStoreInfoBack");
            Assert.Equal("GetStoreInfoBack", name);
            Assert.Null(first);

            // An argument the listener cannot take is reported, not delivered.
            BroadcastManager.Broadcast<int>(Code, 3);
            Assert.Equal("GetStoreInfoBack", name);
            Assert.NotEmpty(Errors);
        }
        finally
        {
            BroadcastManager.RemoveListener<string, object, object>(Code, listener);
        }
    }
}
