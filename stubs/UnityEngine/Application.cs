// Stand-in for the Unity engine: Application. Its folders lie under UNITY_PLAYER_ROOT (default
// ./.player); streamingAssetsPath is the repository's StreamingAssets/ unless
// UNITY_STREAMING_ASSETS names another.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
            if (Environment.CurrentManagedThreadId == PlayerLoop.MainThread)
                logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        private static string Root
        {
            get { return Path.GetFullPath(Environment.GetEnvironmentVariable("UNITY_PLAYER_ROOT") ?? "./.player"); }
        }
        private static string Folder(string path)
        {
            Directory.CreateDirectory(path);
            return path.Replace('\\', '/');
        }

        public static string dataPath { get { return Folder(Path.Combine(Root, "Data")); } }
        public static string persistentDataPath { get { return Folder(Path.Combine(Root, "persistent")); } }
        public static string temporaryCachePath { get { return Folder(Path.Combine(Root, "cache")); } }
        public static string streamingAssetsPath
        {
            get
            {
                string set = Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS");
                if (!string.IsNullOrEmpty(set)) return Path.GetFullPath(set).Replace('\\', '/');
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                {
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    {
                        if (File.Exists(Path.Combine(d.FullName, "UnityFramework.csproj")) && Directory.Exists(Path.Combine(d.FullName, "StreamingAssets")))
                            return Path.Combine(d.FullName, "StreamingAssets").Replace('\\', '/');
                    }
                }
                return Folder(Path.Combine(Root, "StreamingAssets"));
            }
        }

        public static string version { get { return Environment.GetEnvironmentVariable("UNITY_APP_VERSION") ?? "1.0.0"; } }
        public static string identifier { get { return "com.Company.ProductName"; } }
        public static string productName { get { return "ProductName"; } }
        public static string companyName { get { return "Company"; } }
        public static string unityVersion { get { return "2019.4.0f1"; } }
        public static RuntimePlatform platform { get { return PlayerLoop.Platform; } }
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Always false, even when platform reports Android or IPhonePlayer; Unity answers true on
        /// those.
        /// </summary>
        public static bool isMobilePlatform { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get { return true; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Fixed to Chinese whatever the host's language is; Unity reports the operating system's
        /// language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.Chinese; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static void Quit() { PlayerLoop.RequestQuit(); }
        /// <summary>
        /// The exit code is ignored; Unity hands it to the process as its exit status.
        /// </summary>
        public static void Quit(int exitCode) { PlayerLoop.RequestQuit(); }
        /// <summary>
        /// Only logs the URL; Unity opens it with the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }
}
