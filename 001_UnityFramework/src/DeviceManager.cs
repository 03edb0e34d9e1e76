/*
 * Gathers device facts once and tracks network state. On first Instance access it takes the ping
 * address from ConfigManager, records the screen size, asks DeviceEventHandle for brand, model,
 * RAM and CPU, derives a quality tier and publishes the initial network type. CheckNetworkState
 * maps Unity reachability to a network type. When NetConnectionCheck is on, it confirms that type
 * with a ping coroutine run on CoroutineManager before publishing it. SendNetworkState is the only
 * writer of the stored state and broadcasts the old and new values only when they differ.
 */
using UnityEngine;
using System;
using System.Collections;

namespace UnityFramework
{ 
    public class DeviceManager : ISingleton
    {
        /// <summary>
        /// Plain record of one device. Its DeviceModel is derived from the model string once, in
        /// the constructor, and later field edits do not recompute it.
        /// </summary>
        public class Device
        {
            public string Brand;
            public string Model;
            public string OSVersion;
            public DeviceModel DeviceModel = DeviceModel.UNKNOW;
            public int TotalRam;//单位 MB
            public int CPUMaxFreq;//单位 KHZ

            public Device(string brand, string model, string version)
            {
                Brand = brand;
                Model = model;
                OSVersion = version;
                DeviceModel = InitDevieceMolde();
            }

            /// <summary>
            /// Exact, case-sensitive match on Model, where several strings can share one value:
            /// both 9.7-inch and 12.9-inch iPad Pro give IPADPRO. Any unlisted string, including
            /// null, falls to UNKNOW.
            /// </summary>
            private DeviceModel InitDevieceMolde()
            {
                DeviceModel deviceModel = DeviceModel.UNKNOW;
                switch (Model)
                {
                    case "Editor":
                        deviceModel = DeviceModel.EDITOR;
                        break;
                    case "UnKnow":
                        deviceModel = DeviceModel.UNKNOW;
                        break;
                    case "DefaultAndroid":
                        deviceModel = DeviceModel.DEFAULTANDROID;
                        break;
                    case "iPhone 1G":
                        deviceModel = DeviceModel.IPHONE1G;
                        break;
                    case "iPhone 3G":
                        deviceModel = DeviceModel.IPHONE3G;
                        break;
                    case "iPhone 3GS":
                        deviceModel = DeviceModel.IPHONE3GS;
                        break;
                    case "iPhone 4":
                        deviceModel = DeviceModel.IPHONE4;
                        break;
                    case "iPhone 4S":

                        deviceModel = DeviceModel.IPHONE4S;
                        break;
                    case "iPhone 5":
                        deviceModel = DeviceModel.IPHONE5;
                        break;
                    case "iPhone 5C":
                        deviceModel = DeviceModel.IPHONE5C;
                        break;
                    case "iPhone 5S":
                        deviceModel = DeviceModel.IPHONE5S;
                        break;
                    case "iPhone 6":
                        deviceModel = DeviceModel.IPHONE6;
                        break;
                    case "iPhone 6 Plus":
                        deviceModel = DeviceModel.IPHONE6PLUS;
                        break;
                    case "iPhone 6S":
                        deviceModel = DeviceModel.IPHONE6S;
                        break;
                    case "iPhone 6S Plus":
                        deviceModel = DeviceModel.IPHONE6PLUS;
                        break;
                    case "iPhone SE":
                        deviceModel = DeviceModel.IPHONESE;
                        break;
                    case "iPhone 7":
                        deviceModel = DeviceModel.IPHONE7;
                        break;
                    case "iPhone 7 Plus":
                        deviceModel = DeviceModel.IPHONE7PLUS;
                        break;
                    case "iPhone 8":
                        deviceModel = DeviceModel.IPHONE8;
                        break;
                    case "iPhone 8 Plus":
                        deviceModel = DeviceModel.IPHONE8PLUS;
                        break;
                    case "iPhone X":
                        deviceModel = DeviceModel.IPHONEX;
                        break;
                    case "iPhone XR":
                        deviceModel = DeviceModel.IPHONEXR;
                        break;
                    case "iPhone XS":
                        deviceModel = DeviceModel.IPHONEXS;
                        break;
                    case "iPhone XS Max":
                        deviceModel = DeviceModel.IPHONEXSMax;
                        break;
                    case "iPhone 11":
                        deviceModel = DeviceModel.IPHONE11;
                        break;
                    case "iPhone 11 Pro":
                        deviceModel = DeviceModel.IPHONE11Pro;
                        break;
                    case "iPhone 11 Pro Max":
                        deviceModel = DeviceModel.IPHONE11ProMax;
                        break;
                    case "iTouch":
                        deviceModel = DeviceModel.IPODTOUCH1G;
                        break;
                    case "iTouch2":
                        deviceModel = DeviceModel.IPODTOUCH2G;
                        break;
                    case "iTouch3":
                        deviceModel = DeviceModel.IPODTOUCH3G;
                        break;
                    case "iTouch4":
                        deviceModel = DeviceModel.IPODTOUCH4G;
                        break;
                    case "iTouch5":
                        deviceModel = DeviceModel.IPODTOUCH5G;
                        break;
                    case "iTouch6":
                        deviceModel = DeviceModel.IPODTOUCH6G;
                        break;
                    case "iPad":
                        deviceModel = DeviceModel.IPAD;
                        break;
                    case "iPad 3G":
                        deviceModel = DeviceModel.IPAD3G;
                        break;
                    case "iPad 2":
                        deviceModel = DeviceModel.IPAD2;
                        break;
                    case "iPad Mini":
                        deviceModel = DeviceModel.IPADMINI;
                        break;
                    case "iPad 3":
                        deviceModel = DeviceModel.IPAD3;
                        break;
                    case "iPad 4":
                        deviceModel = DeviceModel.IPAD4;
                        break;
                    case "iPad Air":
                        deviceModel = DeviceModel.IPADAIR;
                        break;
                    case "iPad Mini 2":
                        deviceModel = DeviceModel.IPADMINI2;
                        break;
                    case "iPad Mini 3":
                        deviceModel = DeviceModel.IPADMINI3;
                        break;
                    case "iPad Mini 4":
                        deviceModel = DeviceModel.IPADMINI4;
                        break;
                    case "iPad Air 2":
                        deviceModel = DeviceModel.IPADAIR2;
                        break;
                    case "iPad Pro 9.7-inch":
                    case "iPad Pro 12.9-inch":
                        deviceModel = DeviceModel.IPADPRO;
                        break;
                    case "iPad 5":
                        deviceModel = DeviceModel.IPAD5;
                        break;
                    case "iPad Pro 12.9-inch 2":
                    case "iPad Pro 10.5-inch":
                        deviceModel = DeviceModel.IPADPRO2;
                        break;
                    case "iPad 6":
                        deviceModel = DeviceModel.IPAD6;
                        break;
                    case "iPad Pro (11-inch)":
                    case "iPad Pro (12.9-inch) (3rd generation)":
                        deviceModel = DeviceModel.IPADPRO3;
                        break;
                    case "iPad Air (3rd generation)":
                        deviceModel = DeviceModel.IPADAIR3;
                        break;
                    case "iPad mini (5th generation)":
                        deviceModel = DeviceModel.IPADMINI5;
                        break;
                    default:
                        deviceModel = DeviceModel.UNKNOW;
                        break;
                }
                return deviceModel;
            }
        }

        private static DeviceManager _instance;
        /// <summary>
        /// Not null after OnSingletonInit, since GetDeviceInformation always builds a new Device.
        /// </summary>
        private Device _currentDevice;
        private int _screenWidth;//高清通用安全区域的宽度
        private int _screenHeight;//高清通用安全区域的高度
        private QualitySettingCustom _qualitySetting;
        private string _deviceUUID;
        /// <summary>
        /// Created on first access. OnSingletonInit then touches ConfigManager, DeviceEventHandle
        /// and CoroutineManager, so this first access also brings those singletons into existence
        /// if they do not exist yet.
        /// </summary>
        public static DeviceManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DeviceManager();
                    _instance.OnSingletonInit();
                }
                return _instance;
            }
        }

        public Device CurrentDevice
        {
            get
            {
                return _currentDevice;
            }
        }
        public int ScreenWidth
        {
            get
            {
                return _screenWidth;
            }
        }
        public int ScreenHeight
        {
            get
            {
                return _screenHeight;
            }
        }
        public QualitySettingCustom QualitySetting
        {
            get {
                return _qualitySetting;
            }
        }
        public String PingIPAddress { get; set; }
        /// <summary>
        /// Starts as Unknow, so the first SendNetworkState in OnSingletonInit always broadcasts a
        /// change.
        /// </summary>
        private ENETWORKTYPE _networkState = ENETWORKTYPE.Unknow;
        /// <summary>
        /// Each read re-queries reachability through CheckNetworkState, which may start a ping. The
        /// stored value is what gets returned, so with NetConnectionCheck on it can show the
        /// previous state until that ping finishes.
        /// </summary>
        public ENETWORKTYPE NetworkState
        {
            get
            {
                ENETWORKTYPE state = CheckNetworkState();
                // CheckNetworkState has already sent None in this case, so this second send finds
                // no change and broadcasts nothing.
                if (state == ENETWORKTYPE.None)
                    SendNetworkState(state);
                return _networkState;
            }
        }
        /// <summary>
        /// When true, a reachable network is only reported after a ping to PingIPAddress completes.
        /// When false, the reachability type is reported directly.
        /// </summary>
        public bool NetConnectionCheck { get; set; }
        /// <summary>
        /// Prevents overlapping ping coroutines. It is set before one starts and cleared after that
        /// coroutine's callback runs.
        /// </summary>
        private bool _checkingNetState = false;

        public DeviceManager()
        {

        }

        public void OnSingletonInit()
        {
            PingIPAddress = "203.0.113.50";
            // The config value replaces the built-in default only when it is non-empty, so
            // ConfigManager.Init should have finished by now.
            if (!String.IsNullOrEmpty(ConfigManager.Instance.PingIPAddress))
            {
                PingIPAddress = ConfigManager.Instance.PingIPAddress;
            }
            _screenWidth = UnityEngine.Screen.width;
            _screenHeight = UnityEngine.Screen.height;
            // Set to false before CheckNetworkState, so the first check publishes the reachability
            // type directly without a ping.
            this.NetConnectionCheck = false;
            _currentDevice = DeviceEventHandle.Instance.GetDeviceInformation();
            CheckNetworkState();
            // Quality is computed once here from the captured device and is not refreshed later.
            InitQualiySetting();
        }

        /// <summary>
        /// RAM is in MB and CPU frequency in kHz. 2048 MB at 1800000 kHz is above both low limits
        /// but under 3072 MB, so it gets NORMAL. 4096 MB at 2200000 kHz gets GOOD. The Editor
        /// placeholders of 0 and 0 get FAST. Either low limit on its own is enough for FAST, while
        /// GOOD needs both high limits.
        /// </summary>
        private void InitQualiySetting()
        {
          
            //1.基本要求: 机型大于1G内存, CPU大于1GHz

            //2.高画质要求: 机型大于等于3G内存, CPU大于等于2GHz

            //3.1以下则为低画质
            if (_currentDevice != null) {
                if (_currentDevice.TotalRam <= 1024 || _currentDevice.CPUMaxFreq <= 1000000)
                {
                    //fast
                    _qualitySetting = QualitySettingCustom.FAST;
                }
                else if (_currentDevice.TotalRam >= 3072 && _currentDevice.CPUMaxFreq >= 2000000)
                {
                    //good
                    _qualitySetting = QualitySettingCustom.GOOD;
                }
                else
                {
                    //normal
                    _qualitySetting = QualitySettingCustom.NORMAL;
                }
            }
            else
            {
                _qualitySetting = QualitySettingCustom.NORMAL;
            }
        }

        public void Log()
        {
        }

        /// <summary>
        /// Returns the raw reachability type at once, even when the published state is still
        /// waiting on a ping.
        /// </summary>
        public ENETWORKTYPE CheckNetworkState()
        {
            ENETWORKTYPE newType = ENETWORKTYPE.None;
            if (UnityEngine.Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                newType = ENETWORKTYPE.Wifi;
            }
            else if (UnityEngine.Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                newType = ENETWORKTYPE.MobileNetwork;
            }
            else if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
            {
                newType = ENETWORKTYPE.None;
            }
            if (this.NetConnectionCheck)
            {
                if (newType != ENETWORKTYPE.None)
                {
                    // While a ping is already running, this call publishes nothing and leaves the
                    // result to the running probe.
                    if (!_checkingNetState) {
                        _checkingNetState = true;
                        // The lambda captures this call's newType, so a finished ping publishes
                        // the type seen when the probe started.
                        CoroutineManager.Instance.StartCoroutine(IE_CheckNetState((bool suc) =>
                        {
                            if (suc)
                            {
                                SendNetworkState(newType);
                            }
                            else
                            {
                                SendNetworkState(ENETWORKTYPE.None);
                            }
                        }));
                    }
                }
                else
                {
                    // An unreachable network is published as None at once, without pinging.
                    SendNetworkState(ENETWORKTYPE.None);
                }
            }
            else
            {
                SendNetworkState(newType);
            }
            return newType;
        }
        /// <summary>
        /// Polls every 0.1 s of scaled time. nTime passes 30 after 31 polls, so the probe gives up
        /// on the 32nd wait, about 3.2 s, and reports false. Success means only that the ping
        /// completed within that window.
        /// </summary>
        IEnumerator IE_CheckNetState(Callback<bool> checkCb)
        {
            bool status = false;
            Ping ping = new Ping(PingIPAddress);
            int nTime = 0;
            if (ping != null)
            {
                while (ping.isDone == false)
                {
                    yield return new WaitForSeconds(0.1f);
                    if (nTime > 30)
                    {
                        nTime = 0;
                        status = false;
                        break;
                    }
                    nTime++;
                }
                if (ping.isDone)
                {
                    status = true;
                }
                // The ping is destroyed on both outcomes, before the callback runs.
                ping.DestroyPing();
            }
            checkCb(status);
            // Cleared only after checkCb returns. A check set off by the callback's own broadcast
            // therefore starts no new probe.
            _checkingNetState = false;
        }

        /// <summary>
        /// If the stored state is Wifi and the new one is None, network_state_change is broadcast
        /// with (Wifi, None). A repeated None is stored again with no broadcast.
        /// </summary>
        private void SendNetworkState(ENETWORKTYPE nstage)
        {
            ENETWORKTYPE oldState = _networkState;
            _networkState = nstage;
            if (_networkState != oldState)
            {
                BroadcastManager.Broadcast<ENETWORKTYPE, ENETWORKTYPE>((ushort)ENotifyID.network_state_change, oldState, _networkState);
            }
        }
        /// <summary>
        /// Only a non-empty id is cached. An empty result from a Java-side exception, or null off
        /// Android, is fetched again on the next call.
        /// </summary>
        public string GetDeviceUUID()
        {
            if (String.IsNullOrEmpty(_deviceUUID))
            {
                this._deviceUUID = DeviceEventHandle.Instance.GetDeviceUUID();
                return this._deviceUUID;
            }
            else
            {
                return _deviceUUID;
            }
        }
    }
}
