/*
 * Entry panel that asks for a list of permissions in turn. SetPermitContent queues one
 * PermissionTipData per string. OK starts IE_OpenPermit, which marks granted entries, asks the
 * system for the rest and, after a refusal, opens the fail tip panel and waits for it. EndCheck
 * then checks the list again, and HandleResult closes the panel and reports to the callback.
 * PermissionTipData splits a comma-separated permission string and wraps the asynchronous system
 * request as a coroutine, repeating the request when the callback reports no permission list.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using UnityFramework;

public class UIPermitTip : UIBase
{

    [SerializeField]
    private GameObject window;
    [SerializeField]
    private Button open_btn, quit_btn;

    /// <summary>
    /// Polled by IOpenFailTip and set when the fail tip panel answers.
    /// </summary>
    private bool isFailCallBack { get; set; }
    private Coroutine coroutine = null;

    private List<PermissionTipData> permissionDataList;

    private Callback<bool> endCallBack;
    public  Text titleTxt;
    /// <summary>
    /// 界面被创建时
    /// </summary>
    public override void OnCreate()
    {
        base.OnCreate();
        open_btn.onClick.AddListener(OnOpenClick);
        quit_btn.onClick.AddListener(OnQuitClick);
        permissionDataList = new List<PermissionTipData>();
        titleTxt.text = GameManager.Instance.ProductName+"需要您开启下列权限才可以正常使用";
         open_btn.GetComponent<Text>().text = "授权，开启"+ GameManager.Instance.ProductName;
    }

    /// <summary>
    /// 界面被关闭时
    /// </summary>
    public override void OnStop()
    {
        open_btn.onClick.RemoveListener(OnOpenClick);
        quit_btn.onClick.RemoveListener(OnQuitClick);
    }

    /// <summary>
    /// 设置权限申请的内容
    /// </summary>
    /// <param name="_permit"></param>
    /// <param name="_callBackEnd"></param>
    /// <returns></returns>
    public bool SetPermitContent(string _permit, Callback<bool> _callBackEnd)
    {
        // The single string may itself hold several comma-separated permissions, which
        // PermissionTipData splits into one request.
        return SetPermitContent(new string[] { _permit }, _callBackEnd);
    }

    /// <summary>
    /// 设置权限申请的内容
    /// </summary>
    /// <param name="_permitArray"></param>
    /// <param name="_callBackEnd"></param>
    /// <returns></returns>
    public bool SetPermitContent(string[] _permitArray, Callback<bool> _callBackEnd)
    {
        //当前已经开启了权限申请 就不能在开启权限申请
        if (coroutine != null)
        {
            Debug.Log("异常：UIPermitTip当前正在处理权限,暂不受理");
            return false;
        }
        for (int i = 0; i < _permitArray.Length; i++)
        {
            permissionDataList.Add(new PermissionTipData(_permitArray[i],false));
        }

        endCallBack = _callBackEnd;
        return true;
    }

    private void OnOpenClick()
    {
        if (_handelAble == true)
        {
            // Cleared so a second tap cannot start another request loop.
            _handelAble = false;
            coroutine = StartCoroutine(IE_OpenPermit());
        }
    }

    //退出权限申请
    private void OnQuitClick()
    {
        HandleResult(false);
    }

    /// <summary>
    /// 开始权限申请
    /// </summary>
    /// <returns></returns>
    IEnumerator IE_OpenPermit()
    {
        window.SetActive(false);
        yield return new WaitForEndOfFrame();


        //先对当前里表里权限先处理
        for (int i = 0; i < permissionDataList.Count; i++)
        {
            //检测当前权限
            if (PermissionManager.Instance.CheckPermission(permissionDataList[i].permissions))
            {
                permissionDataList[i].isget = true;
                continue;
            }

            //如果检测当前权限没有开启 需要申请权限
            yield return StartCoroutine(permissionDataList[i].AskAndroidPermit());

            //如果权限申请失败
            if (permissionDataList[i].isget == false)
            {
                //如果这个权限是必须权限 打开强制权限申请界面 直到所有权限获取成功
                yield return IOpenFailTip(permissionDataList[i]);
                //如果执行到这里还没获得该权限 就是必须权限申请一定有返回值

                if (permissionDataList[i].isget == false)
                {
                    Debug.Log("--------------异常：此为必须权限,按需求里暂时不存在这个结果");
                }
            }
        }
        EndCheck();
    }


    /// <summary>
    /// 失败提示通用面板
    /// </summary>
    /// <param name="_permissionTipData"></param>
    /// <returns></returns>
    IEnumerator IOpenFailTip(PermissionTipData _permissionTipData)
    {
        // Waits once per fixed step until PermitCallBackWithHudFail sets the flag.
        WaitForFixedUpdate waitFor = new WaitForFixedUpdate();
        isFailCallBack = false;
        UIManager.Instance.OpenUI(EUITYPE.PermitFailTip, (ui) =>
        {
            UIPermitFailTip this_ui = ui as UIPermitFailTip;
            this_ui.SetFailPermit(_permissionTipData, PermitCallBackWithHudFail);
        });
        while (isFailCallBack == false)
        {
            yield return waitFor;
        }
    }

    void PermitCallBackWithHudFail(bool bo)
    {
        // The bool is not read here; the outcome is taken from the shared data's isget.
        isFailCallBack = true;
    }


    /// <summary>
    /// 最后检测权限是否都全部开启
    /// </summary>
    void EndCheck()
    {
        for (int i = 0; i < permissionDataList.Count; i++)
        {
            if (PermissionManager.Instance.CheckPermission(permissionDataList[i].permissions) == false)
            {
                permissionDataList[i].isget = false;
                coroutine = StartCoroutine(IE_OpenPermit());
                break;
            }
        }
        HandleResult(true);
    }



    /// <summary>
    /// Closes the panel and reports the result before stopping the request coroutine.
    /// </summary>
    public void HandleResult(bool _result)
    {
        UIManager.Instance.CloseUI(this);
        if (endCallBack != null)
        {
            endCallBack(_result);
        }
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
    }

    //重写返回键  不执行父类
    public override void OnBackPressed()
    {
    }

}

/// <summary>
/// Request state for one entry. permissions holds the split names, isMust decides whether refusing
/// is allowed, and two private flags coordinate AskAndroidPermit with its callback.
/// </summary>
public class PermissionTipData : PermissionData
{
    public bool isMust;

    private bool isLockScreenWhenAsk { get; set; }
    private bool isAskAndroidCallBack { get; set; }

    public PermissionTipData(string _permission, bool _isMust)
    {  
        // Example: "a,b" gives {"a", "b"}, requested together; a string without a comma gives one
        // entry.
        permissions = _permission.Split(',');

        if (permissions.Length == 0)
        {
            permissions = new string[1];
            permissions[0] = _permission;
        }

        isMust = _isMust;
        isLockScreenWhenAsk = false;
        isAskAndroidCallBack = false;
    }

    /// <summary>
    /// 开始权限申请
    /// </summary>
    /// <returns></returns>
    public IEnumerator AskAndroidPermit()
    {
        WaitForFixedUpdate waitFor = new WaitForFixedUpdate();



        //如果因为弹出校验弹出框导致申请失败 重新申请权限
        do
        {
            // Both flags are reset each round, so a stale answer from an earlier round cannot end
            // the wait.
            isAskAndroidCallBack = false;

            isLockScreenWhenAsk = false;

            //发生权限申请
            yield return PermissionManager.Instance.RequestPermissions(permissions, AskPermitCallBack);
            //等待权限申请回调
            while (isAskAndroidCallBack == false)
            {
                yield return waitFor;
            }

        }
        while (isLockScreenWhenAsk && !PermissionManager.Instance.CheckPermission(permissions));

    }

    void AskPermitCallBack(PermissionData _permissionData)
    {
        // A null result is ignored, leaving isAskAndroidCallBack false, so AskAndroidPermit keeps
        // waiting.
        if (_permissionData == null)
        {
            return;
        }

        isget = _permissionData.isget;
        //如果权限的返回值为空  说明是因为屏幕暗了
        if (_permissionData.permissions == null)
        {
            // A reply with no permission list is treated as the screen having gone dark, which
            // triggers another request round.
            isLockScreenWhenAsk = true;
        }
        isAskAndroidCallBack = true;
    }
    //检测是否是第一次申请
    public bool IsNeverAsked()
    {
        // Returns the negation of isPermissionNeverAsked; UIPermitFailTip sends the user to the
        // guide panel when this is true.
        return !PermissionManager.Instance.isPermissionNeverAsked(permissions);
    }
}
