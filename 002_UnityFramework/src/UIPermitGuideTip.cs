/*
 * Guide panel that sends the user to the system permission settings. OK opens the settings. When
 * the app gets focus with all listed permissions granted, or the user declines, HandleResult
 * closes the panel and reports true or false to the callback given by SetPermit. For a mandatory
 * permission the decline button is hidden, so only the settings route can finish it.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using UnityFramework;

public class UIPermitGuideTip : UIBase
{
    PermissionTipData permissionData;
    [SerializeField]
    Button ok_btn;
    [SerializeField]
    Button close_btn;
    [SerializeField]
    GameObject line_icon;

    Callback<bool> endCallBack;

    /// <summary>
    /// Makes the focus check report success at most once.
    /// </summary>
    bool isListen = false;

    [SerializeField]
    private GridLayoutGroup btnPanel_group;
    /// <summary>
    /// 界面被创建时
    /// </summary>
    public override void OnCreate()
    {
        base.OnCreate();
        ok_btn.onClick.AddListener(OnOKClick);
        close_btn.onClick.AddListener(OnCloseClick);
        isListen = true;
    }

    /// <summary>
    /// 界面被关闭时
    /// </summary>
    public override void OnStop()
    {
        Debug.Log("UIPermitGuideTip OnDestroy");
        ok_btn.onClick.RemoveListener(OnOKClick);
        close_btn.onClick.RemoveListener(OnCloseClick);
    }

    //重写返回键  不执行父类
    public override void OnBackPressed()
    {
    }
    public void SetPermit(PermissionTipData _permissionData, Callback<bool> _endCallBack)
    {

        //有正在处理的权限，直接报错
        if (permissionData != null)
        {
            Debug.Log("--------------异常：UIPermitGuideTip当前正在处理权限,暂不受理");
            return;
        }
        //缓存当前权限申请相关数据
        permissionData = _permissionData;
        // A second SetPermit call is ignored above, so the first caller's data and callback stay
        // in force.
        endCallBack = _endCallBack;
        SetBtn();
    }

    void OnOKClick()
    {
        PermissionManager.Instance.OpenPermissionSetting();

        Debug.Log("打开系统权限设置");
    }

    void OnCloseClick()
    {
        HandleResult(false);
        Debug.Log("暂不授权");
    }

    void SetBtn()
    {
        if (permissionData.isMust)
        {
            // Mandatory: the single OK button takes the full panel width. Optional: two buttons
            // share it at half width each.
            btnPanel_group.cellSize = new Vector2(btnPanel_group.GetComponent<RectTransform>().rect.size.x, btnPanel_group.cellSize.y);

            close_btn.gameObject.SetActive(false);
            line_icon.gameObject.SetActive(false);
        }
        else
        {
            btnPanel_group.cellSize = new Vector2(btnPanel_group.GetComponent<RectTransform>().rect.size.x / 2, btnPanel_group.cellSize.y);
            close_btn.gameObject.SetActive(true);
            line_icon.gameObject.SetActive(true);
        }
    }

    //子面板引导授权时  系统权限打开并重新打开游戏的情况
    void OnApplicationFocus(bool focus)
    {
        // Runs on every focus change, so SetPermit must have set permissionData before the first
        // focus event.
        if (PermissionManager.Instance.CheckPermission(permissionData.permissions)
            && isListen == true)
        {
            isListen = false;
            HandleResult(true);
            Debug.Log("引导权限界面OnApplicationFocus检测权限" + permissionData.permissions + "已开启，关闭该界面");
        }
    }



    void HandleResult(bool isSuccess)
    {
        // The panel is closed before the callback runs.
        UIManager.Instance.CloseUI(this);
        if (endCallBack != null)
        {
            endCallBack(isSuccess);
        }
        Debug.Log("引导页得到权限授权成功");
    }
}
