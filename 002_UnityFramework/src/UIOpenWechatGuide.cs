/*
 * A guide panel with two buttons: one asks DeviceEventHandle whether a given app package is
 * installed and, if it is, has the native side jump to it and hides the panel; the other only
 * hides it. Listeners are added in Awake and removed in OnDestroy, and Show and Hide only toggle
 * the GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOpenWechatGuide : MonoBehaviour
{
    [SerializeField]
    private Button _openWeChatBtn;
    [SerializeField]
    private Button _closeBtn;

    private void Awake()
    {
        InitView();
        // Awake wires both buttons, so both serialized fields must be assigned in the Inspector.
        AddEvents();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }

    private void InitView()
    {
    }


    private void UpdateView()
    {
    }

    private void AddEvents()
    {
        _openWeChatBtn.onClick.AddListener(OnOpenWeChatBtnClick);
        _closeBtn.onClick.AddListener(OnCloseBtnClick);
    }

    private void RemoveEvents()
    {
        _openWeChatBtn.onClick.RemoveListener(OnOpenWeChatBtnClick);
        _closeBtn.onClick.RemoveListener(OnCloseBtnClick);
    }

    private void OnOpenWeChatBtnClick()
    {
        const string wechatPackageName = "com.tencent.mm";

        // When the package is missing, a toast is shown and the panel stays open.
        if (!UnityFramework.DeviceEventHandle.Instance.IsInstalledPackage(wechatPackageName))
        {
            Toast.Show("请安装微信客户端");
            return;
        }

        JumpToOtherPackage(wechatPackageName);
        Hide();
    }

    private void OnCloseBtnClick()
    {
        Hide();
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    private void JumpToOtherPackage(string packageName)
    {
        if(string.IsNullOrEmpty(packageName))
        {
            return;
        }

        // Forwards the package name to the native "JumpToOtherPackage" function; null or empty
        // names are dropped above.
        UnityFramework.DeviceEventHandle.Instance.CallFunction("JumpToOtherPackage", packageName);
    }
    
}
