/*
 * Panel shown while teenager mode is on. It runs two password flows through one Next/Back pair:
 * turning the mode off and changing the password. _curExcuteStep picks the flow (0 close, 1
 * modify). _showStep tracks the screen: 1 is the main menu and 2 is the current-password entry; in
 * the modify flow, 3 is the new password and 4 its confirmation. Next and Back move the counter
 * and call the matching Show method, and Back below 1 closes the TeenagerLock UI. Checks and
 * switching go through ProxyPlayer, messages through the device MakeToast call, and the
 * SetCallBack callback reports whether the mode was turned off.
 */
using UnityEngine;
using UnityEngine.UI;
using ICSharpCode.SharpZipLib.Zip;
using UnityFramework;

public class UITeenagerLockCloseTeenagerLockPanel : MonoBehaviour
{
    [SerializeField]
    private Button _closeBtn;
    [SerializeField]
    private Button _modifyPwdBtn;
    [SerializeField]
    private Button _backBtn;
    [SerializeField]
    private Button _nextBtn;
    [SerializeField]
    private Button _findPwdBtn;
    [SerializeField]
    private InputField _inputField;
    [SerializeField]
    private Text _tipInModifyPanel;
    [SerializeField]
    private Text _title;
    [SerializeField]
    private RectTransform _tipPanel;
    [SerializeField]
    private RectTransform _pwdPanel;
    [SerializeField]
    private Text[] _pwdText;
    [SerializeField]
    private UITeenagerLockFindPwdPanel _findPwdPanel;
    [SerializeField]
    private RectTransform _bgRect;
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
    /// 0 selects the close flow and 1 the modify flow; OnClickClose and OnClickModifyPwd set it,
    /// and Next and Back read it.
    /// </summary>
    private int _curExcuteStep = 0;
    /// <summary>
    /// Holds the last complete 4-character entry; it is replaced only when the input reaches 4
    /// characters.
    /// </summary>
    private string _pwd = "";
    /// <summary>
    /// New password typed at step 3, compared with the confirmation at step 4.
    /// </summary>
    private string _firstPwd = "";
    private int _showStep = 0;
    private Image _nextBtnImage = null;
    /// <summary>
    /// Becomes true only after the correct password turned the mode off; its value is what the
    /// callback receives.
    /// </summary>
    private bool _switchSuccess = false;
    /// <summary>
    /// One-shot: every path that invokes it also sets it to null.
    /// </summary>
    private Callback<bool> _checkResult;
    
    private void Awake()
    {
        // Cached here because OnEnable runs before Start and ShowMainMenu already tints this
        // image.
        _nextBtnImage = _nextBtn.GetComponent<Image>();
    }

    void Start()
    {
        _closeBtn.onClick.AddListener(OnClickClose);
        _modifyPwdBtn.onClick.AddListener(OnClickModifyPwd);
        _backBtn.onClick.AddListener(OnClickBack);
        _nextBtn.onClick.AddListener(OnClickNextStep);
        _findPwdBtn.onClick.AddListener(OnClcikOpenFindPwdPanel);
        _inputField.onValueChanged.AddListener(OnChangeInputPwdEvent);
        tipdesctxt.text = tipdesc;
    }

    /// <summary>
    /// Each activation restarts at the main menu with _showStep 1; _curExcuteStep is not reset
    /// here, but both menu buttons set it.
    /// </summary>
    private void OnEnable()
    {
        ShowMainMenu();
    }

    void OnDestroy()
    {
        _closeBtn.onClick.RemoveListener(OnClickClose);
        _modifyPwdBtn.onClick.RemoveListener(OnClickModifyPwd);
        _backBtn.onClick.RemoveListener(OnClickBack);
        _nextBtn.onClick.RemoveListener(OnClickNextStep);
        _inputField.onValueChanged.RemoveListener(OnChangeInputPwdEvent);
        _findPwdBtn.onClick.RemoveListener(OnClcikOpenFindPwdPanel);
    }

    public void ScreenAdapt()
    {
        
    }

    public bool CheckSwitchSuccess()
    {
        return _switchSuccess;
    }
    /// <summary>
    /// Next is enabled only at exactly 4 characters. Each slot mirrors one character, e.g. with
    /// four slots and text "12" they show 1, 2, blank, blank.
    /// </summary>
    private void OnChangeInputPwdEvent(string text)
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

    /// <summary>
    /// Uses += so several callbacks combine and all fire together, once.
    /// </summary>
    public void SetCallBack(Callback<bool> cb)
    {
        this._checkResult += cb;
    }

    private void SetNextBtnColor(float a, float g, float b, float alpha)
    {
        _nextBtnImage.color = new Color(a, g, b, alpha);
    }
    

    /// <summary>
    /// On a correct password the lock is switched off with an empty password, the panel is hidden,
    /// a toast is shown and the callback fires. On a wrong one the input is cleared, _showStep is
    /// lowered by one and an error toast is shown.
    /// </summary>
    private void CloseTeenModeSteps()
    {
        if (ProxyPlayer.Instance.CheckTeenagerLock(_pwd))
        {
            _switchSuccess = true;
            ProxyPlayer.Instance.SwitchTeenagerLock(false, "");
            this.gameObject.SetActive(false);
            XMDebug.Log(XMDebug.COLOR.black, "青少年模式已关闭");
            DeviceEventHandle.Instance.CallFunction("MakeToast", new object[] { "青少年模式已关闭" });
            if (_checkResult != null)
            {
                // The field is cleared before invoking, so a callback that re-enters cannot make
                // it fire twice.
                Callback<bool> callback = _checkResult;
                _checkResult = null;
                callback(_switchSuccess);
            }
        }
        else
        {
            _inputField.text = "";
            _showStep--;
            DeviceEventHandle.Instance.CallFunction("MakeToast", new object[] {"密码输入错误，请重试"});
        }
    }

    /// <summary>
    /// Next starts dimmed because the password panel is hidden.
    /// </summary>
    private void ShowMainMenu()
    {
        this._showStep = 1;
        this._tipPanel.gameObject.SetActive(true);
        _pwdPanel.gameObject.SetActive(false);
        _title.text = "青少年模式已启动";
        SetNextBtnColor(0, 0, 0, 0.5f);
    }

    /// <summary>
    /// Clearing the input fires onValueChanged when it held text, which blanks the digit slots;
    /// Next is disabled here explicitly as well.
    /// </summary>
    private void ShowInputPwdToClose()
    {
        _inputField.text = "";
        _tipPanel.gameObject.SetActive(false);
        _pwdPanel.gameObject.SetActive(true);
        _tipInModifyPanel.text = "关闭青少年模式，请输入开启时设置的密码";
        _title.text = "输入密码";
        _findPwdBtn.gameObject.SetActive(true);
        _nextBtn.enabled = false;
    }

    /// <summary>
    /// 修改密码步骤
    /// </summary>
    private void ShowModifyPwd()
    {
        _inputField.text = "";
        _pwdPanel.gameObject.SetActive(true);
        _tipInModifyPanel.gameObject.SetActive(true);
        _tipInModifyPanel.text = "请输入当前密码";
        _title.text = "修改密码";
        _findPwdBtn.gameObject.SetActive(true);
        _nextBtn.enabled = false;
    }

    /// <summary>
    /// The find-password button is hidden because the current password has already been verified.
    /// </summary>
    private void ShowSetNewPwd()
    {
        _inputField.text = "";
        _tipInModifyPanel.gameObject.SetActive(false);
        _title.text = "请输入新密码";
        _findPwdBtn.gameObject.SetActive(false);
        _nextBtn.enabled = false;
    }

    private void ShowConfirmNewPwd()
    {
        _inputField.text = "";
        _tipInModifyPanel.gameObject.SetActive(false);
        _title.text = "再次输入新密码";
        _nextBtn.enabled = false;
    }

    /// <summary>
    /// At step 2 the current password is checked and success moves to 3. At 3 the entry is stored
    /// and the counter moves to 4. At 4 a matching confirmation saves the new password through
    /// SwitchTeenagerLock(true, …) and returns to the menu at 1; a mismatch clears the input and
    /// stays at 4.
    /// </summary>
    private void ModifyPwdNextSteps()
    {
        if (_showStep == 2)
        {
            if (ProxyPlayer.Instance.CheckTeenagerLock(_pwd))
            {
                ShowSetNewPwd();
                _showStep++;
            }
            else
            {
                DeviceEventHandle.Instance.CallFunction("MakeToast",new object[]{"密码输入错误，请重试"});
                _inputField.text = "";
            }
        }
        else if (_showStep == 3)
        {
            _showStep++;
            _firstPwd = _pwd;
            ShowConfirmNewPwd();
        }
        else
        {
            if (_firstPwd == _pwd)
            {
                ShowMainMenu();
                ProxyPlayer.Instance.SwitchTeenagerLock(true, _pwd);
                DeviceEventHandle.Instance.CallFunction("MakeToast", new object[] {"密码修改成功"});
            }
            else
            {
                _inputField.text = "";
                DeviceEventHandle.Instance.CallFunction("MakeToast", new object[] { "与第一次输入的密码不一致" });
            }
        }
    }
    

    /// <summary>
    /// OnClickBack has already decremented _showStep, so the value names the screen to return to: 3
    /// gives new password, 2 current password, 1 the menu, and 0 closes the UI.
    /// </summary>
    private void ModifyPwdPrevSteps()
    {
        if (_showStep > 0)
        {
            if (_showStep == 1)
            {
                ShowMainMenu();
            }
            else if (_showStep == 2)
            {
                ShowModifyPwd();
            }
            else if (_showStep == 3)
            {
                ShowSetNewPwd();
            }
        }
        else
        {
            if(this.resetRoot)
                UIRoot.Current.ResetIScale();
            UIManager.Instance.CloseUI(EUITYPE.TeenagerLock);
            // Reports back as the close flow's Back does, so the caller stops waiting.
            if (_checkResult != null)
            {
                _checkResult(_switchSuccess);
                _checkResult = null;
            }
        }
    }

    /// <summary>
    /// When true, closing through Back also resets the UIRoot scale with ResetIScale.
    /// </summary>
    public bool resetRoot = true;
    /// <summary>
    /// Moves from the main menu (1) to the password entry (2) in the close flow.
    /// </summary>
    private void OnClickClose()
    {
        _showStep++;
        _tipPanel.gameObject.SetActive(false);
        _curExcuteStep = 0;
        ShowInputPwdToClose();
    }

    /// <summary>
    /// Moves from 1 to 2 and selects the modify flow for the following Next and Back presses.
    /// </summary>
    private void OnClickModifyPwd()
    {
        _showStep++;
        _tipPanel.gameObject.SetActive(false);
        ShowModifyPwd();
        _curExcuteStep = 1;

    }

    private void OnClickNextStep()
    {
        if (_curExcuteStep == 0)
        {
            CloseTeenModeSteps();
        }
        else
        {
            ModifyPwdNextSteps();
        }

    }

    /// <summary>
    /// Decrements first. In the close flow, 2 becomes 1 and shows the menu; 1 becomes 0, which
    /// closes the UI and reports _switchSuccess.
    /// </summary>
    private void OnClickBack()
    {
        _showStep--;
        if (_curExcuteStep == 0)
        {
            if (_showStep == 1)
            {
                ShowMainMenu();
            }
            else if (_showStep <= 0)
            {
                if(this.resetRoot)
                    UIRoot.Current.ResetIScale();
                UIManager.Instance.CloseUI(EUITYPE.TeenagerLock);
                if (_checkResult != null)
                {
                    _checkResult(_switchSuccess);
                    _checkResult = null;
                }
            }
        }
        else
        {
            ModifyPwdPrevSteps();
        }
    }

    /// <summary>
    /// The find-password panel deactivates itself from its own Back button.
    /// </summary>
    private void OnClcikOpenFindPwdPanel()
    {
        _findPwdPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns false as soon as any other child of the same parent is active, and true otherwise.
    /// </summary>
    private bool CheckOtherPanelIsNotActive()
    {
        var parent = this.transform.parent;
        for (int i = 0; i < this.transform.parent.childCount; i++)
        {
            if (parent.GetChild(i).gameObject.activeSelf &&
                parent.GetChild(i).gameObject != this.gameObject)
            {
                return false;
            }
        }
        return true;
    }
}
