/*
 * Loads startup settings once. Init first fills Platform and Channel. It then reads a JSON config
 * from the persistent data folder, or from StreamingAssets through UnityWebRequest when that file
 * is absent, and hands the text to SerializeConfig. SerializeConfig fills the build size, URL
 * heads and optional ping address, and asks the application to quit on any parse failure. Init is
 * a coroutine, so it must run to completion before these properties are read; DeviceManager copies
 * PingIPAddress when it first initializes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace UnityFramework
{
    public class ConfigManager : ISingleton
    {
        private static ConfigManager _instance;
        /// <summary>
        /// Created lazily on first access, with OnSingletonInit run once right after construction.
        /// </summary>
        public static ConfigManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ConfigManager();
                    _instance.OnSingletonInit();
                }
                return _instance;
            }
        }
        public string Version { get; private set; }
        public string Channel { get; set; }
        public string Platform { get; set; }
        public float BuildWidth { get; set; }
        public float BuildHeight { get; set; }
        public string HttpURLHead { get; private set; }
        public string HttpURLHead_Test_Internal { get; private set; }
        public string HttpURLHead_Test_External { get; private set; }
        public string PingIPAddress { get; private set; }

        private ConfigManager() { }
        public void OnSingletonInit() { }
        public IEnumerator Init()
        {
            InitPlatform();
            InitChannel();
            string path = Define_Path.PersistentDataPath + "/" + Define_Path.Platform + "/" + Define_Path.config_name;
            string config = "";
            if (FileTool.ExistsFile(path))
            {
                config = FileTool.LoadTxtFile(path);
                // An existing but empty file is still passed on to SerializeConfig with an empty
                // string.
                if (config.Length == 0)
                {
                    Debug.Log("从外部文件夹初始化配置文件失败");
                }
            }
            else
            {
                path = Define_Path.StreamingAssetsPath + "/" + Define_Path.Platform + "/" + Define_Path.config_name;
                UnityWebRequest request = UnityWebRequest.Get(path);
                yield return request.SendWebRequest();
                // Polls at most 101 times, 10 ms of unscaled time each, so about one second,
                // before giving up with an empty config.
                int timeout = 0;
                while (request.isDone == false)
                {
                    if (timeout > 100)
                    {
                        break;
                    }
                    timeout++;
                    yield return new WaitForSecondsRealtime(0.01f);
                }
                if (request.isDone)
                {
                    config = request.downloadHandler.text;
                }
                else
                {
                    config = "";
                }
            }
            SerializeConfig(config);
            yield return null;
        }

        private void SerializeConfig(string value)
        {
            try
            {
                // If decoding does not yield a Hashtable, h is null and the first index below
                // throws, so the catch block handles it.
                Hashtable h = MiniJSON.jsonDecode(value) as Hashtable;
                this.Version = Application.version;
                // buildWidth and buildHeight must be JSON strings holding integers, so "1280"
                // gives 1280f. A missing key gives null and int.Parse throws, and a numeric JSON
                // value fails the string cast.
                this.BuildWidth = int.Parse((string)(h["buildWidth"]));
                this.BuildHeight = int.Parse((string)(h["buildHeight"]));
                this.HttpURLHead = (string)(h["HttpURLHead"]);
                // Absent optional keys leave the matching property as it was, which is null unless
                // it was set before.
                if (h.ContainsKey("URLTestInternal"))
                {
                    this.HttpURLHead_Test_Internal = h["URLTestInternal"] as string;
                }
                if (h.ContainsKey("URLTestExternal"))
                {
                    this.HttpURLHead_Test_External = h["URLTestExternal"] as string;
                }
                if (h.ContainsKey("pingIPAddress"))
                {
                    this.PingIPAddress = h["pingIPAddress"] as string;
                }
            }
            catch (Exception error)
            {
                Debug.LogError("ConfigManager Init Faile");
                Debug.LogError("Exception = " + error);
                // Quit is only requested after logging; control still returns to Init, which
                // finishes its last yield.
                Application.Quit();
            }
        }

        public void InitChannel()
        {
            // Off Android the bridge's typed call returns null, so Channel is null there rather
            // than empty.
            this.Channel = DeviceEventHandle.Instance.GetPackageChannel();
        }
        public void InitPlatform()
        {
            this.Platform = "android";
        }
    }

}
