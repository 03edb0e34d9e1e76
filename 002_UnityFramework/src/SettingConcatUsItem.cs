/*
 * Shows a contact panel with four buttons. Each button copies one fixed contact string to the
 * clipboard through the device layer and then shows a toast message. Listeners are added in Start
 * and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
/// <summary>
/// 联系我们
/// </summary>
public class SettingConcatUsItem : MonoBehaviour
{
    #region UI Field
    [SerializeField]
    private Button _qqBtn;
    [SerializeField]
    private Button _wechatBtn;
    [SerializeField]
    private Button _coopBtn;
    [SerializeField]
    private Button _mailBtn;
    #endregion

    #region Data
    /// <summary>
    /// These values are copied verbatim, so any change here changes what users paste.
    /// </summary>
    private string _qqNumber = "10000000000";
    private string _wechatNumber = "example_service";
    private string _coopMail = "coop@contact.example";
    private string _mail = "service@contact.example";
    #endregion

    #region Unity lifecycle
    private void Start()
    {
        InitView();
        AddEvents();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }
    #endregion

    #region Private methods
    private void InitView()
    {
    }
    private void UpdateView()
    {
    }
    #endregion

    #region virtual mothods
    private void AddEvents()
    {
        // Each button is bound to exactly one handler, and RemoveEvents must undo the same four
        // bindings.
        _qqBtn.onClick.AddListener(OnQQClick);
        _wechatBtn.onClick.AddListener(OnWeChatClick);
        _coopBtn.onClick.AddListener(OnCoopClick);
        _mailBtn.onClick.AddListener(OnMailClick);
    }

    private void RemoveEvents()
    {
        _qqBtn.onClick.RemoveListener(OnQQClick);
        _wechatBtn.onClick.RemoveListener(OnWeChatClick);
        _coopBtn.onClick.RemoveListener(OnCoopClick);
        _mailBtn.onClick.RemoveListener(OnMailClick);
    }
    #endregion

    #region Private methods
    private void OnQQClick ()
    {
        // Each handler pairs one field with one toast message. Changing the field does not update
        // the message text.
        CopyString(_qqNumber);
        Toast.Show("已复制客服微信号至剪切板");
    }
    private void OnWeChatClick ()
    {
        CopyString(_wechatNumber);
        Toast.Show("已复制微信公众号到剪切板");
    }
    private void OnCoopClick ()
    {
        CopyString(_coopMail);
        Toast.Show("已复制合作邮箱到剪切板");
    }
    private void OnMailClick ()
    {
        CopyString(_mail);
        Toast.Show("已复制邮箱到剪切板");
    }
    #endregion

    #region Public methods
    private void CopyString (string content)
    {
        // The clipboard call returns nothing, so the toast that follows is shown without any check
        // that copying succeeded.
        DeviceEventHandle.Instance.CopyTextToClipboard(content);
    }
    #endregion
}
