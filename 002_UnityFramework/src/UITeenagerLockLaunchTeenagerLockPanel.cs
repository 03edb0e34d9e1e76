/*
 * Panel shown while teenager mode is off; it turns the mode on after a 4-character password is
 * typed twice. _stepCount tracks the screen: 1 is the main menu, 2 sets the password, 3 confirms
 * it. Launch, Next and Back move the counter and call the matching Show method. A matching
 * confirmation enables the lock through ProxyPlayer, hides the panel and reports success to the
 * SetCallBack callback. Back from the main menu closes the TeenagerLock UI and reports the current
 * result.
 */
using UnityEngine;
using UnityEngine.UI;
using ICSharpCode.SharpZipLib.Zip;
using UnityFramework;

public class UITeenagerLockLaunchTeenagerLockPanel : MonoBehaviour
{
    [SerializeField]
    private Button _launchBtn;
    [SerializeField]
    private Button _backBtn;
    [SerializeField]
    private Button _nextBtn;
    [SerializeField]
    private InputField _inputField;
    [SerializeField]
    private Text _tip;
    [SerializeField]
    private Text _title;
    [SerializeField]
    private RectTransform _pwdPanel;
    [SerializeField]
    private RectTransform _tipPanel;
    [SerializeField]
    private RectTransform _bgRect;
    [SerializeField]
    private Text[] _pwdText;
    [SerializeField]
    private Text _tipInPanel;
    [SerializeField]
    private Text tipdesctxt;
    string tipdesc
    {
        get
        {
            return $"在青少年模式中，用户无法进行购买、分享等操作，每日<color=#FF6C14>晚22时至次日早6时</color>期间无法使用{GameManager.Instance.ProductName}。\n\n开启青少年模式后，将自动开启时间锁，单日使用时长若超过<color=#FF6C14>40分钟</color>，则需家长验证后才可继续使用。\n\n开启青少年模式，需先设置独立密码，如忘记密码可通过找回密码重置。";
        }
    }

    /// <summary>
    /// ShowMainMenu resets it to 1 on every enable.
    /// </summary>
    private int _stepCount = 0;
    private string _pwd = "";
    private string _firstPwd = "";
    private Image _nextBtnImage = null;
    private bool _switchSuccess = false;
    private Callback<bool> _checkResult;

    
    private void Awake()
    {
        // Cached here because OnEnable runs before Start and ShowMainMenu already tints this
        // image.
        _nextBtnImage = _nextBtn.GetComponent<Image>();
    }
    public void Start ()
	{
	    _launchBtn.onClick.AddListener(OnClickLaunch);
        _nextBtn.onClick.AddListener(OnClickNextStep);
        _backBtn.onClick.AddListener(OnClickBack);
	    _inputField.onValueChanged.AddListener(OnChangeEvent);
	    tipdesctxt.text = tipdesc;
	}

    private void OnEnable()
    {
        ShowMainMenu();
    }

    public void OnDestroy()
    {
        _nextBtn.onClick.RemoveListener(OnClickNextStep);
        _launchBtn.onClick.RemoveListener(OnClickLaunch);
        _backBtn.onClick.RemoveListener(OnClickBack);
        _inputField.onValueChanged.RemoveListener(OnChangeEvent);
    }

    public void ScreenAdapt()
    {
        
    }
    /// <summary>
    /// Increments first. 2 becomes 3, which stores the first entry and shows the confirmation. 3
    /// becomes 4, which compares the two entries. From 1 the increment to 2 changes no screen.
    /// </summary>
    private void OnClickNextStep()
    {
        _stepCount++;
        if (_stepCount == 3)
        {
            _firstPwd = _pwd;
            ShowConfirmPwd();
        }
        else if (_stepCount == 4)
        {
            if (_firstPwd == _pwd)
            {
                _switchSuccess = true;
                ProxyPlayer.Instance.SwitchTeenagerLock(true, _pwd);
                this.gameObject.SetActive(false);
                DeviceEventHandle.Instance.CallFunction("MakeToast", new object[] {"青少年模式已开启"});
                if (_checkResult != null)
                {
                    // The field is cleared before invoking, so the combined callbacks fire only
                    // once even if one of them re-enters.
                    Callback<bool> callback = _checkResult;
                    _checkResult = null;
                    callback(_switchSuccess);
                }
            }
            else
            {
                // Drops back to 3 and clears the input, so the next Next compares a freshly typed
                // confirmation.
                _stepCount--;
                _inputField.text = "";
                DeviceEventHandle.Instance.CallFunction("MakeToast", new object[] { "与第一次输入的密码不一致" });
            }
        }
    }
    /// <summary>
    /// Uses += so several callbacks combine; all of them are cleared after firing.
    /// </summary>
    public void SetCallBack(Callback<bool> cb)
    {
        this._checkResult += cb;
    }
    /// <summary>
    /// Next is enabled only at exactly 4 characters, and _pwd keeps the last complete entry. Slots
    /// mirror the text, e.g. "12" fills the first two and blanks the rest.
    /// </summary>
    private void OnChangeEvent(string text)
    {
        if (text.Length == 4)
        {
            _pwd = text;
            _nextBtn.enabled = true;
            SetNextBtnColor(255, 255, 255, 1);
        }
        else
        {
            _nextBtn.enabled = false;
            SetNextBtnColor(0, 0, 0, 0.5f);
        }
        for (int i = 0; i < _pwdText.Length; i++)
        {
            if (i >= text.Length)
            {
                _pwdText[i].text = "";
            }
            else
            {
                _pwdText[i].text = text[i].ToString();
            }
        }
    }
    private void OnClickLaunch()
    {
        _stepCount++;
        ShowSetPwd();
    }

    /// <summary>
    /// When true, closing through Back also resets the UIRoot scale with ResetIScale.
    /// </summary>
    public bool resetRoot = true;
    /// <summary>
    /// Decrements first. 3 becomes 2 and shows password setup again; 2 becomes 1 and shows the
    /// menu. 1 becomes 0, which hides the panel, closes the UI and reports _switchSuccess.
    /// </summary>
    public void OnClickBack()
    {
        _stepCount--;
        if (_stepCount <= 0)
        {
            this.gameObject.SetActive(false);
            if (this.resetRoot)
                UIRoot.Current.ResetIScale();
            UIManager.Instance.CloseUI(EUITYPE.TeenagerLock);
            if (_checkResult != null)
            {
                _checkResult(_switchSuccess);
                _checkResult = null;
            }
        }
        else
        {
            if (_stepCount == 1)
            {
                ShowMainMenu();
            }
            else if (_stepCount == 2)
            {
                ShowSetPwd();
            }
        }
    }

    private void ShowMainMenu()
    {
        _stepCount = 1;
        _title.text = "青少年模式未开启";
        _tipPanel.gameObject.SetActive(true);
        _pwdPanel.gameObject.SetActive(false);
        SetNextBtnColor(0, 0, 0, 0.5f);
    }

    private void SetNextBtnColor(float a, float g, float b, float alpha)
    {
        _nextBtnImage.color = new Color(a, g, b, alpha);
    }

    /// <summary>
    /// The password panel stays visible and only the tip is hidden; Next stays disabled until 4
    /// characters are typed.
    /// </summary>
    private void ShowConfirmPwd()
    {
        _inputField.text = "";
        _tip.gameObject.SetActive(false);
        _title.text = "确认密码";
        _nextBtn.enabled = false;
    }

    /// <summary>
    /// The tip hidden by the confirmation screen is shown again, so returning here from step 3
    /// restores it.
    /// </summary>
    private void ShowSetPwd()
    {
        _inputField.text = "";
        _tipPanel.gameObject.SetActive(false);
        _pwdPanel.gameObject.SetActive(true);
        _tip.gameObject.SetActive(true);
        _tip.text = "启动青少年模式，需先设置独立密码";
        _title.text = "设置密码";
        _nextBtn.enabled = false;
    }
}
