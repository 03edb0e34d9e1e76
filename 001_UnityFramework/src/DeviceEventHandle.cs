/*
 * Bridges the game to the Android activity through a cached AndroidJavaObject that is fetched only
 * when running on Android. On other platforms every void call does nothing and every typed call
 * returns its type's default. On init it subscribes to CoroutineManager's update and destroy
 * delegates: the update handler turns the Escape key into a back-key broadcast, and the destroy
 * handler unsubscribes both again. Its private handlers take a string or nothing and re-send it as
 * a BroadcastManager notification.
 */
using System;
using UnityEngine;

namespace UnityFramework
{
    [MonoSingletonPath("[Device]/DeviceEventHandle")]
    public class DeviceEventHandle : MonoBehaviour, ISingleton
    {
        /// <summary>
        /// Static cache of the activity, filled on the first Android lookup that succeeds and
        /// reused afterwards.
        /// </summary>
        private static AndroidJavaObject mainActivity = null;
        public static DeviceEventHandle Instance
        {
            get
            {
                return MonoSingletonProperty<DeviceEventHandle>.Instance;
            }
        }
        private DeviceEventHandle()
        {
        }

        public void OnSingletonInit()
        {
            // Requires CoroutineManager to exist. Each further call to OnSingletonInit would add
            // these handlers again, so it has to run once.
            CoroutineManager.Instance.onUpdate += OnUpdate;
            CoroutineManager.Instance.onDestroy += OnClientDestroy;
        }
        private void OnUpdate()
        {
            // Unity reports the Android back key as Escape; it is broadcast without a payload.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                BroadcastManager.Broadcast((ushort)ENotifyID.system_keycode_back);
            }
        }
        private void OnClientDestroy()
        {
            CoroutineManager.Instance.onUpdate -= OnUpdate;
            CoroutineManager.Instance.onDestroy -= OnClientDestroy;
        }
        #region Normal Call Function
        public void CallFunction(string methodName)
        {
            AndroidJavaObject currentActivity = GetCurrentActivity();
            if (currentActivity != null)
                currentActivity.Call(methodName);
        }
        public bool IsInstalledPackage(string packageName) { return this.CallFunction<bool>("IsInstalledPackage", packageName); }
        public bool CopyTextToClipboard(string value) { return this.CallFunction<bool>("CopyTextToClipboard", value); }
        /// <summary>
        /// Exceptions from the Java call become an empty string, but off Android the typed call
        /// returns null instead.
        /// </summary>
        public string GetPackageChannel()
        {
            try
            {
                return this.CallFunction<string>("GetApkChannel");
            }
            catch (Exception)
            {
                return "";
            }
        }
        public string GetDeviceUUID()
        {
            try
            {
                return this.CallFunction<string>("GetDeviceUuid");
            }
            catch (Exception)
            {
                return "";
            }
        }
        public void FinishApplication()
        {
            CallFunction("FinishApplication");
        }
        public string GetIDFAId()
        {
            return "";
        }
        /// <summary>
        /// Off Android this returns 0, the default of long. Exceptions from the Java side are not
        /// caught here.
        /// </summary>
        public long GetTotalDiskSpace()
        {
            long diskSize = 0L;
            diskSize = this.CallFunction<long>("getTotalInternalMemorySize");
            return diskSize;
        }
        public long GetFreeDiskSpace()
        {
            long diskSize = 0L;
            diskSize = this.CallFunction<long>("getAvailableInternalMemorySize");
            return diskSize;
        }
        /// <summary>
        /// Checks the platform on every call, but only does the UnityPlayer lookup while the cache
        /// is still null.
        /// </summary>
        private AndroidJavaObject GetCurrentActivity()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (mainActivity == null)
                {
                    AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    mainActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                }
            }
            return mainActivity;
        }
        #endregion
        #region Call Weapp Function

        public void InstallApk(string apkName)
        {
            AndroidJavaObject currentActivity = GetCurrentActivity();
            if (currentActivity != null)
            {
                currentActivity.Call("InstallApk", apkName);
            }
        }
        /// <summary>
        /// Arguments are forwarded as given to the Java method. The parameterless overload above is
        /// the one chosen for calls with no extra arguments.
        /// </summary>
        public void CallFunction(string methodName, params object[] args)
        {
            AndroidJavaObject currentActivity = GetCurrentActivity();
            if (currentActivity != null)
            {
                currentActivity.Call(methodName, args);
            }
        }
        public T CallFunction<T>(string methodName)
        {
            AndroidJavaObject currentActivity = GetCurrentActivity();
            if (currentActivity != null)
            {
                return currentActivity.Call<T>(methodName);
            }
            return default(T);
        }
        public T CallFunction<T>(string methodName, params object[] args)
        {
            AndroidJavaObject currentActivity = GetCurrentActivity();
            if (currentActivity != null)
            {
                return currentActivity.Call<T>(methodName, args);
            }
            return default(T);
        }

        /// <summary>
        /// Starts from Editor placeholders with zero RAM and CPU. Off Android, or with no activity,
        /// the Device therefore resolves to DeviceModel.EDITOR, and DeviceManager later picks FAST
        /// quality for it.
        /// </summary>
        public DeviceManager.Device GetDeviceInformation()
        {
            string deviceBrand = "Editor";
            string deviceModel = "Editor";
            string deviceVersion = "1.0.0";
            int deviceTotalRam = 0;
            int deviceMaxCPUFreq = 0;
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaObject curActivity = GetCurrentActivity();
                if (curActivity != null)
                {
                    deviceBrand = curActivity.Call<string>("GetDeviceBrand");
                    deviceModel = curActivity.Call<string>("GetSystemModel");
                    deviceVersion = curActivity.Call<string>("GetSystemVersion");
                    deviceTotalRam = curActivity.Call<int>("GetTotalRam");
                    deviceMaxCPUFreq = curActivity.Call<int>("GetMaxCPUFreq");
                    // A zero CPU frequency is queried one more time before it is kept.
                    if (deviceMaxCPUFreq == 0)
                    {
                        deviceMaxCPUFreq = curActivity.Call<int>("GetMaxCPUFreq");
                    }
                }
            }

            DeviceManager.Device device = new DeviceManager.Device(deviceBrand, deviceModel, deviceVersion);

            device.TotalRam = deviceTotalRam;
            device.CPUMaxFreq = deviceMaxCPUFreq;

            return device;
        }

        #endregion
        /// <summary>
        /// Unity messages sent to this object by method name land in these private handlers. Each
        /// wraps its argument in a broadcast with its own notify id, so the method names and
        /// parameter shapes are what the sender depends on.
        /// </summary>
        private void DeviceCallback(string strResult)//从 本地调用的
        {
            BroadcastManager.Broadcast<string>((ushort)ENotifyID.system_event_device_callback, strResult);
        }

        private void DeviceWebViewClosed()//关闭 活动页
        {
            BroadcastManager.Broadcast((ushort)ENotifyID.system_event_webview_closed);
        }

        private void OnAvaterCallBack(string strResult)
        {
            //返回头像 的base64
            BroadcastManager.Broadcast<string>((ushort)ENotifyID.system_event_avater_callback, strResult);
        }

        //分享截屏保存成功  
        private void ReceiveSavedPicKey(string picName)
        {
            BroadcastManager.Broadcast<string>((ushort)ENotifyID.system_event_saved_pic, picName);
        }

        //android第三方通信用
        private void ReceiveShowUnityLog(string log)
        {
            // Only writes to the Unity log; nothing is broadcast.
            Debug.Log(log);
        }

        //获取设备UUID返回
        private void ReceiveDeviceUuid(string uuid)
        {
            BroadcastManager.Broadcast<string>((ushort)ENotifyID.system_event_get_device_uuid, uuid);
        }
        //分享返回
        private void ReceivShareResultLog(string strResult)
        {
            BroadcastManager.Broadcast<string>((ushort)ENotifyID.system_event_receive_share_result, strResult);
        }

        //获取QQ群和微信公众号完成
        private void ReceiveLogoInfoFinish() {
            BroadcastManager.Broadcast((ushort)ENotifyID.system_event_receive_logoinfo_finish);
        }
    }
}
