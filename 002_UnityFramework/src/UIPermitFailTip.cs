/*
 * Panel shown after a permission request was refused. It explains the permission with configured
 * text and lets the user retry or decline. On retry it checks the permission again. If the
 * permission is still missing, it either asks the system again or, when IsNeverAsked returns true,
 * opens the guide panel and waits for its answer. PermitResult closes this panel and reports
 * success or failure through the end callback. While permissionData is set, any further
 * SetFailPermit call is ignored.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using UnityFramework;

public class UIPermitFailTip : UIBase
{
    [SerializeField]
    Image BG;
    [SerializeField]
    GameObject window;
    [SerializeField]
    Button ok_btn;
    [SerializeField]
    Button close_btn;
    [SerializeField]
    Text tip_txt;

    //当前的权限申请数据
    //用来记录是否申请成功
    PermissionTipData permissionData;

    //申请权限成功后会调用的回调
    Callback<bool> endCallBack;

    /// <summary>
    /// Close button action, chosen by SetCloseBtn from isMust.
    /// </summary>
    Callback closeBtnCallback;

    /// <summary>
    /// Polled by IOpenGuideTip and set by the guide panel's callback.
    /// </summary>
    bool isGuideCallBack = false;

    Coroutine coroutine = null;

    //权限申请对应的描述文案
    //这个必须和权限申请对应
    public string[] needPermitDescribeArray;
    /// <summary>
    /// Matched by index to needPermitDescribeArray; SetPermitDescribe reads this array and
    /// useForDescribeArray at the same index, so both must be at least as long.
    /// </summary>
    public string[] permitDescribeArray;
    public string[] useForDescribeArray;
    /// <summary>
    /// 界面被创建时
    /// </summary>
    public override void OnCreate()
    {
        base.OnCreate();
        ok_btn.onClick.AddListener(OnOKClick);
        close_btn.onClick.AddListener(OnCloseClick);
        // Gates the OK button so repeated taps cannot start a second request while one is running.
        _handelAble = true;
    }

    /// <summary>
    /// 界面被关闭时
    /// </summary>
    public override void OnStop()
    {
        ok_btn.onClick.RemoveListener(OnOKClick);
        close_btn.onClick.RemoveListener(OnCloseClick);
    }

    /// <summary>
    /// 设置权限申请失败提示的界面
    /// </summary>
    /// <param name="_permit"></param>
    /// <param name="_isMust"></param>
    /// <param name="_endCallBack"></param>
    public void SetFailPermit(string _permit, bool _isMust, Callback<bool> _endCallBack)
    {
        //有正在处理的权限，直接报错
        if (permissionData != null)
        {
            Debug.Log("--------------异常：UIPermitFailTip当前正在处理权限,暂不受理");
            return;
        }
        //记录当前权限申请数据
        permissionData = new PermissionTipData(_permit, _isMust);
        //设置结束回调
        if (_endCallBack != null)
        {
            // A null callback leaves any earlier endCallBack in place.
            endCallBack = _endCallBack;
        }
        SetCloseBtn(); //设置底部按钮相关信息
        SetPermitDescribe(permissionData.permissions);  //设置权限相关文案
        SetBG();
    }

    /// <summary>
    /// Keeps the caller's PermissionTipData object, so isget written by the guide callback is
    /// visible to whoever holds it, as UIPermitTip reads it afterwards.
    /// </summary>
    public void SetFailPermit(PermissionTipData  _permissionTipData, Callback<bool> _endCallBack)
    {
        //有正在处理的权限，直接报错
        if (permissionData != null)
        {
            Debug.Log("--------------异常：UIPermitFailTip当前正在处理权限,暂不受理");
            return;
        }
        //记录当前权限申请数据
        permissionData = _permissionTipData;
        //设置结束回调
        if (_endCallBack != null)
        {
            endCallBack = _endCallBack;
        }
        SetCloseBtn(); //设置底部按钮相关信息
        SetPermitDescribe(permissionData.permissions);  //设置权限相关文案
        SetBG();
    }


    /// <summary>
    /// 关闭按钮的回调
    /// </summary>
    private void OnCloseClick()
    {
        if (closeBtnCallback != null)
        {
            closeBtnCallback();
        }
    }

    /// <summary>
    /// 确认按钮的回调
    /// </summary>
    private void OnOKClick()
    {
        XMDebug.Log(_handelAble);
        if (_handelAble == false)
        {
            return;
        }
        // Re-enabled only on the path where the system request is refused and the window is shown
        // again.
        _handelAble = false;
        XMDebug.Log();
        XMDebug.Log("再次申请按钮");
        if (permissionData != null && permissionData.permissions != null)
        {
            for (int i = 0; i < permissionData.permissions.Length; i++)
            {
                XMDebug.Log(permissionData.permissions[i]);
            }
        }
       
        if (PermissionManager.Instance.CheckPermission(permissionData.permissions) == true)   //二次检测确认权限是否已开启
        {
            PermitResult(true);                 //权限已开启，进入游戏
        }
        else
        {
            coroutine = StartCoroutine(IE_OpenPermit());
        }
    }

    /// <summary>
    /// 开始权限申请
    /// </summary>
    /// <returns></returns>
    IEnumerator IE_OpenPermit()
    {
        // The window is hidden, and one frame is awaited, before the system dialog or guide panel
        // appears.
        window.gameObject.SetActive(false);
        yield return new WaitForEndOfFrame();

        if (permissionData.IsNeverAsked() == true)  //非第一次申请，启动引导界面
        {
            yield return IOpenGuideTip();
            PermitResult(permissionData.isget);
        }
        else                                        //第一次申请，发起系统权限申请
        {
            yield return StartCoroutine(permissionData.AskAndroidPermit());
            if (permissionData.isget == true)
            {
                PermitResult(true);
            }
            else
            {
                // On refusal the panel returns with OK enabled, so the user can retry until the
                // permission is granted or the close button is used.
                window.gameObject.SetActive(true);
                _handelAble = true;
            }
        }
    }


    /// <summary>
    /// 打开引导界面并查询获取结果
    /// </summary>
    /// <returns></returns>
    IEnumerator IOpenGuideTip()
    {
        // Polls once per fixed step until PermitCallBackWithHudFail sets the flag; this coroutine
        // keeps waiting until the guide panel answers.
        WaitForFixedUpdate waitFor = new WaitForFixedUpdate();
        isGuideCallBack = false;
        UIManager.Instance.OpenUI(EUITYPE.PermitGuideTip, (ui) =>
        {
            (ui as UIPermitGuideTip).SetPermit(permissionData, PermitCallBackWithHudFail);
        });
        while (isGuideCallBack == false)
        {
            yield return waitFor;
        }
    }
    void PermitCallBackWithHudFail(bool bo)
    {
        // Writes the guide result into the shared data before releasing the wait, so IE_OpenPermit
        // passes the updated isget to PermitResult.
        permissionData.isget = bo;
        isGuideCallBack = true;
    }

    /// <summary>
    /// 设置底部按钮的相关信息
    /// </summary>
    void SetCloseBtn()
    {
        // For a mandatory permission, the close button quits the application instead of reporting
        // false.
        if (permissionData.isMust == true)
        {
            close_btn.GetComponentInChildren<Text>().text = "退出";
            closeBtnCallback = delegate ()
            {
                    Application.Quit();
            }
            ;
        }
        else
        {
            close_btn.GetComponentInChildren<Text>().text = "暂不授权";
            closeBtnCallback = delegate ()
            {
                PermitResult(false);
            };
        }
    }


    void SetBG()
    {
        if (permissionData.isMust == true)
        {
            // A mandatory permission gets a fully transparent backdrop; an optional one gets a
            // black overlay at about 66% opacity.
            BG.color = new Color(0, 0, 0, 0f);
        }
        else
        {
            BG.color = new Color(0, 0, 0, 0.6588235f);
        }
    }

    /// <summary>
    ///  设置描述文案
    /// </summary>
    /// <param name="_permit"></param>
    void SetPermitDescribe(string[] _permit)
    {
        // Only the first permission in the list selects the text; with no match, a generic message
        // is used.
        int index = -1;
        for (int i = 0; i < needPermitDescribeArray.Length; i++)
        {
            if (needPermitDescribeArray[i] == _permit[0])
            {
                index = i;
                break;
            }
        }
        if (index != -1)
        {
            tip_txt.text = GameManager.Instance.ProductName+"需要您授权" + permitDescribeArray[index] + "，" + useForDescribeArray[index] + "，未授权可能会影响使用体验";

        }
        else
        {
            tip_txt.text = GameManager.Instance.ProductName+"需要您授权相关权限，未授权可能会影响使用体验";
            Debug.Log("所给的权限没有对应的文案");
        }
    }



    /// <summary>
    /// 权限申请结果
    /// </summary>
    /// <param name="isSuccess"></param>
    void PermitResult(bool isSuccess)
    {
        // Stops any running request coroutine first, then closes the panel and only then calls
        // endCallBack.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
        UIManager.Instance.CloseUI(this);
        if (endCallBack != null)
        {
            endCallBack(isSuccess);
        }
    }

    /// <summary>
    /// Left empty so the back key does nothing while this panel is open.
    /// </summary>
    public override void OnBackPressed()
    {
    }

}
