using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// Folders and names the framework reads and writes under.
    /// </summary>
    public static class Define_Path
    {
        /// <summary>
        /// Folder of the platform's resources under StreamingAssetsPath and PersistentDataPath.
        /// </summary>
        public const string Platform = "android";

        /// <summary>
        /// The config file ConfigManager reads from the platform folder.
        /// </summary>
        public const string config_name = "config.json";

        public static string StreamingAssetsPath
        {
            get { return Application.streamingAssetsPath; }
        }

        public static string PersistentDataPath
        {
            get { return Application.persistentDataPath; }
        }

        /// <summary>
        /// Cache of downloaded pictures; ends with "/", so a file name can be appended.
        /// </summary>
        public static string NetPicSavePath
        {
            get { return PersistentDataPath + "/" + Platform + "/netpic/"; }
        }

        /// <summary>
        /// Where downloaded installer packages are kept.
        /// </summary>
        public static string ApkPath
        {
            get { return PersistentDataPath + "/apk/"; }
        }
    }
}
