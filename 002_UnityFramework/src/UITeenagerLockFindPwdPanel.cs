/*
 * Help panel for a forgotten teenager-mode password. It shows a rich-text description that
 * includes the product name and hides itself from its Back button.
 */
using UnityEngine;
using UnityEngine.UI;
using ICSharpCode.SharpZipLib.Zip;
using UnityFramework;

public class UITeenagerLockFindPwdPanel : MonoBehaviour
{

    [SerializeField]
    private Button _backBtn;
    [SerializeField]
    private RectTransform _tipPanel;
    [SerializeField]
    private RectTransform _bgRect;

    [SerializeField]
    private Text tipdesctxt;
    string tipdesc
    {
        get
        {
            return $"若您需要重置青少年模式密码，请您发送邮件至<color=#FF6C14>support@contact.example</color>，主题命名为【您的账号ID+青少年模式密码重置】。\n\n邮件中请您上传本人手持身份证和写有“仅用于{GameManager.Instance.ProductName}密码重置”纸张的照片，要求本人，身份证和纸张在同一照片中，且字迹清晰可辩。您的资料仅用于密码重置申诉，猫小帅不会泄露您的个人信息，并会尽快为您处理。";
        }
    }

    private void Start()
    {
        _backBtn.onClick.AddListener(OnClickBack);
        // Moved to the last sibling so it draws over the other panels under the same parent.
        this.transform.SetAsLastSibling();
        tipdesctxt.text = tipdesc;
    }

    private void OnClickBack()
    {
        // Only deactivates; the panel that opened it keeps its own state.
        this.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        _backBtn.onClick.RemoveListener(OnClickBack);
    }

    public void ScreenAdapt()
    {
        
    }
}
