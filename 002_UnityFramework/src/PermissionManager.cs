/*
 * Keeps a list of every permission this app has requested. StartUp loads it from PlayerPrefs, and
 * each RequestPermissions run saves it back, so isPermissionNeverAsked can tell a first request
 * from a repeat. CheckPermission and CheckHaveAllPermission ask the system directly.
 * RequestPermissions is a coroutine: it fires the system requests, waits until the app has focus
 * again, then rereads the grants for its callback. StartUp should run before
 * isPermissionNeverAsked; otherwise the list is empty and every permission looks new.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;
using UnityFramework;

/// <summary>
/// 安卓权限管理：检查、申请权限，记录申请过的权限，跳转系统权限设置页。
/// The device answers through UnityEngine.Android.Permission.
/// </summary>
public class PermissionManager
{
    private static PermissionManager _instance;

    public static PermissionManager Instance => _instance ?? (_instance = new PermissionManager());

    //申请过的权限，存于 PlayerPrefs，以逗号分隔
    private const string _askedPermitKey = "AskedPermissions";

    private List<string> _askedPermits = new List<string>();

    //录音权限
    public readonly string RecordPermit = "android.permission.RECORD_AUDIO";

    //启动时检查的权限：写文件，录音
    public readonly string[] PermitArray = { "android.permission.WRITE_EXTERNAL_STORAGE", "android.permission.RECORD_AUDIO" };

    /// <summary>
    /// 启动：读取申请过的权限记录
    /// </summary>
    public void StartUp()
    {
        // Clearing first lets StartUp run again without duplicating entries.
        _askedPermits.Clear();
        string asked = PlayerPrefs.GetString(_askedPermitKey);
        if (!string.IsNullOrEmpty(asked))
        {
            // The stored value is the list joined with commas. An empty value is skipped, since
            // splitting it would add a single empty entry.
            _askedPermits.AddRange(asked.Split(','));
        }
    }

    /// <summary>
    /// 检查一组权限是否都已获得
    /// </summary>
    public bool CheckPermission(string[] permissions)
    {
        // An empty array skips the loop and returns true.
        for (int i = 0; i < permissions.Length; i++)
        {
            if (!Permission.HasUserAuthorizedPermission(permissions[i]))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 检查启动时所需权限是否都已获得
    /// </summary>
    public bool CheckHaveAllPermission()
    {
        return CheckPermission(PermitArray);
    }

    /// <summary>
    /// 申请一组权限。系统弹窗关闭、应用回到前台后，以这组权限及是否都已获得回调。
    /// </summary>
    public IEnumerator RequestPermissions(string[] permissions, Callback<PermissionData> callBack)
    {
        for (int i = 0; i < permissions.Length; i++)
        {
            if (!Permission.HasUserAuthorizedPermission(permissions[i]))
            {
                // Only ungranted permissions are requested and recorded; granted ones never enter
                // the asked list here.
                Permission.RequestUserPermission(permissions[i]);
                if (!_askedPermits.Contains(permissions[i]))
                {
                    _askedPermits.Add(permissions[i]);
                }
            }
        }
        // Saved on every run, even when no new permission was added.
        PlayerPrefs.SetString(_askedPermitKey, string.Join(",", _askedPermits));
        PlayerPrefs.Save();

        // The end-of-frame wait gives the system dialog time to take focus first. Without it,
        // isFocused could still be true and the grants would be read before the user answers.
        yield return new WaitForEndOfFrame();
        yield return new WaitUntil(() => Application.isFocused);

        PermissionData permissionData = new PermissionData();
        permissionData.permissions = permissions;
        // Grants are read again, so isget is true only when every permission in the group is held
        // at this point.
        permissionData.isget = CheckPermission(permissions);
        callBack(permissionData);
    }

    /// <summary>
    /// 这组权限中是否有从未申请过的
    /// </summary>
    public bool isPermissionNeverAsked(string[] permissions)
    {
        for (int i = 0; i < permissions.Length; i++)
        {
            // Returns true at the first permission not in the list; an empty array returns false.
            if (!_askedPermits.Contains(permissions[i]))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 跳转系统权限设置页
    /// </summary>
    public void OpenPermissionSetting()
    {
        DeviceEventHandle.Instance.CallFunction(DeviceUtility.DevicePlatformMethod.GoPermissionSetting.ToBindString());
    }
}
