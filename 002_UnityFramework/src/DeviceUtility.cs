/*
 * Declares a scene singleton reached through MonoSingletonProperty. It exposes an event carrying a
 * network type and an enum whose members each carry the string bound to a platform call.
 * OnSingletonInit does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using UnityFramework;

[MonoSingletonPath("[Device]/DeviceUtility")]
public class DeviceUtility : MonoBehaviour, ISingleton
{
        public event Action<ENETWORKTYPE> NetworkStateChangeEvent;
        public static DeviceUtility Instance { get { return MonoSingletonProperty<DeviceUtility>.Instance; } }
        public enum DevicePlatformMethod
    {
        [EnumBindingString("startReachability")]
        StartReachability,      //开始网络监测
        [EnumBindingString("stopReachability")]
        StopReachability,       //停止网络监测

        [EnumBindingString("goPermissionSetting")]
        GoPermissionSetting,		// 跳转权限设置界面
    }

    public void OnSingletonInit()
    {
    }
}
