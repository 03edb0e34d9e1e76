/*
 * Drives a panel that binds or unbinds a mobile number with a verification code. Show stores a
 * one-shot callback and the mode, and typing in either field rechecks the get-code button and the
 * confirm status controller. Requesting a code goes through ProxyPlayer.SendMobileCode, and a
 * success reply starts a 60-second countdown held in _cdSeconds that blocks further requests.
 * Confirming sends the number and code through BindOrUnbindMobileNumber, after a confirmation
 * alert when unbinding, and BindMobileResult parses the reply. Hide fires the callback once, with
 * the number on success or an empty string otherwise, then clears the fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class UIBindMobile : MonoBehaviour
{
    [SerializeField] private Image _bg;
    [SerializeField] private Image _frontBg;
    [SerializeField] private Text _title;
    [SerializeField] private Button _closeBtn;

    [SerializeField] private Image _bg1;
    [SerializeField] private Image _mobile;
    [SerializeField] private InputField _mobileInputLabel;

    [SerializeField] private Image _bg2;
    [SerializeField] private Image _key;
    [SerializeField] private InputField _verifyCodeInputLabel;
    [SerializeField] private Button _getVerifyCodeBtn;

    [SerializeField] private Button _confirmBtn;

    [SerializeField] private Text _tip;
    [SerializeField] private Text _verifyLabel;

    [SerializeField] private Button _clearPhoneNum;
    [SerializeField] private Button _clearCodeNum;

    /// <summary>
    /// Starts as Bind, the enum's default, and keeps its last value when Show(callback) is called
    /// alone; it picks the code type sent and whether confirming asks through an alert first.
    /// </summary>
    private BindStyle _bindType;

    /// <summary>
    /// Looked up by name in InitView; _statusController reflects whether confirm is ready,
    /// _gettingCodeController reflects the get-code button state.
    /// </summary>
    private Controller _statusController;
    private Controller _gettingCodeController;
    /// <summary>
    /// One-shot: Hide invokes it and then clears it, so later Hide calls do not notify again.
    /// </summary>
    private Callback<string> _callback;

    /// <summary>
    /// Seconds left before another code may be requested, where 0 means allowed; StartCountdown
    /// sets it to 60 and ResetFields sets it back to 0.
    /// </summary>
    private int _cdSeconds;

    public enum BindStyle
    {
        Bind,
        UnBind
    }

    /// <summary>
    /// Awake runs once on first activation, so the listeners are added once for the object's life
    /// and removed in OnDestroy.
    /// </summary>
    private void Awake()
    {
        InitView();
        AddEvents();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }

    /// <summary>
    /// Refreshes both button states so the panel opens matching whatever the input fields currently
    /// hold.
    /// </summary>
    public void Show(Callback<string> callback)
    {
        _callback = callback;
        gameObject.SetActive(true);
        CheckVerifyBtnStatus();
        CheckConfirmBtnStatus();
    }

    /// <summary>
    /// Sets the mode before calling Show(callback), and the texts below follow the chosen mode.
    /// </summary>
    public void Show(BindStyle style, Callback<string> callback)
    {
        _bindType = style;
        Show(callback);
        if (style == BindStyle.Bind)
        {
            _title.text = "绑定手机号";
            _confirmBtn.GetComponentInChildren<Text>().text = "确定绑定";
            _tip.text = "绑定后，可使用手机号登录学习";
        }
        else if (style == BindStyle.UnBind)
        {
            _title.text = "解绑手机号";
            _confirmBtn.GetComponentInChildren<Text>().text = "确定解绑";
            _tip.text = "解绑后，可使用初始账号登录学习";
        }
    }

    /// <summary>
    /// Called on close, on a successful reply and on session errors. The callback receives the
    /// value before ResetFields clears the inputs; UISetting's OnBindMobileDone ignores the empty
    /// value.
    /// </summary>
    public void Hide(string value = "")
    {
        if (_callback != null)
        {
            _callback.Invoke(value);
            _callback = null;
        }

        ResetFields();
        // Deactivating the object also stops any running StartCountdown coroutine, in line with
        // _cdSeconds having just been set back to 0.
        gameObject.SetActive(false);
    }

    private void InitView()
    {
        // The state names set in CheckVerifyBtnStatus and CheckConfirmBtnStatus are applied to
        // these two controllers.
        _statusController = ControllerUtil.GetController(transform, "status");
        _gettingCodeController = ControllerUtil.GetController(transform, "verifyStatus");
    }

    private void AddEvents()
    {
        _closeBtn.onClick.AddListener(OnCloseBtnClick);
        _getVerifyCodeBtn.onClick.AddListener(OnGetVerifyCodeBtnClick);
        _confirmBtn.onClick.AddListener(OnConfirmBtnClick);
        _mobileInputLabel.onValueChanged.AddListener(OnPhoneValueChanged);
        _verifyCodeInputLabel.onValueChanged.AddListener(OnVerifyCodeValueChanged);
        _clearPhoneNum.onClick.AddListener(ClearPhoneInput);
        _clearCodeNum.onClick.AddListener(ClearCodeInput);
    }


    private void RemoveEvents()
    {
        _closeBtn.onClick.RemoveListener(OnCloseBtnClick);
        _getVerifyCodeBtn.onClick.RemoveListener(OnGetVerifyCodeBtnClick);
        _confirmBtn.onClick.RemoveListener(OnConfirmBtnClick);
        _mobileInputLabel.onValueChanged.RemoveListener(OnPhoneValueChanged);
        _verifyCodeInputLabel.onValueChanged.RemoveListener(OnVerifyCodeValueChanged);
        _clearPhoneNum.onClick.RemoveListener(ClearPhoneInput);
        _clearCodeNum.onClick.RemoveListener(ClearCodeInput);
    }

    private void OnPhoneValueChanged(string phoneNumber)
    {
        // The clear button shows only while the field has text; both the get-code and confirm
        // states depend on the number, so both are rechecked.
        _clearPhoneNum.gameObject.SetActive(!string.IsNullOrEmpty(phoneNumber));
        CheckVerifyBtnStatus();
        CheckConfirmBtnStatus();
    }

    private void OnVerifyCodeValueChanged(string code)
    {
        // IsVerifyOK is only a non-empty check, so the clear button shows whenever the code field
        // has any text; only the confirm state depends on the code.
        _clearCodeNum.gameObject.SetActive(IsVerifyOK());
        CheckConfirmBtnStatus();
    }

    private void ClearPhoneInput()
    {
        _mobileInputLabel.text = "";
    }

    private void ClearCodeInput()
    {
        _verifyCodeInputLabel.text = "";
    }

    private void OnCloseBtnClick()
    {
        Hide("");
    }

    private void BindMobileResult(string result)
    {
        // Reply handler for BindOrUnbindMobileNumber. It closes the loading UI first, then decodes
        // the payload with CmdRequestData.Decode and parses it as JSON; an empty reply or a
        // missing "data" table shows an error toast and leaves the panel open.
        UnityFramework.UIManager.Instance.CloseUI(UnityFramework.EUITYPE.LoadingSimple);
        if (String.IsNullOrEmpty(result))
        {
            Toast.Show("服务器数据出错");
            return;
        }

        var jsonDecode = MiniJSON.jsonDecode(CmdRequestData.Decode(result)) as Hashtable;
        var data = jsonDecode["data"] as Hashtable;

        if (data == null)
        {
            Toast.Show("服务器数据出错");
            return;
        }

        var code = data["code"] as string;
        var codetext = data["codetext"] as string;
        // On "success" the typed number is stored and the panel closes; on "fail" the server text
        // or a fallback is shown; any other code shows codetext if there is one, otherwise it is
        // handled as a session error.
        switch (code)
        {
            case "success":
                Toast.Show(codetext);
                // Read before Hide, because ResetFields inside Hide clears the input field.
                ProxyPlayer.Instance.UserAccountInfo.PhoneNumber = _mobileInputLabel.text;
                Hide(ProxyPlayer.Instance.GetMoblieUINum);
                ProxyNetData.Instance.GetUserInfo(ProxyPlayer.Instance.UserAccountInfo.PAuth);
                break;
            case "fail":
                Toast.Show(!string.IsNullOrEmpty(codetext) ? codetext : "服务器结果未知失败");
                break;
            default:
            {
                if (!string.IsNullOrEmpty(codetext))
                {
                    Debug.Log(codetext);
                    Toast.Show(codetext);
                    return;
                }

                // Reached only when the code is unknown and has no text, so it is mapped to a
                // login error.
                UserErrHandle(code);
                break;
            }
        }
    }

    private void OnGetVerifyCodeBtnClick()
    {
        // Guards run in order: cooldown, number format, then connectivity. Bind requests with type
        // "1" and UnBind with "2"; the loading UI opened here is closed in SendMobileCodeResult.
        if (_cdSeconds > 0)
        {
            // A second guard beside the button being disabled during cooldown; for example, with
            // _cdSeconds at 42 the toast names 42 seconds.
            Toast.Show("请等待" + _cdSeconds + "秒后重新获取");
            return;
        }

        if (!IsPhoneNumberOK())
        {
            Toast.Show("请输入正确的手机号");
            return;
        }

        if (CmdNetStageWarring.CheckNetStage())
        {
            if (_bindType == BindStyle.Bind)
            {
                ProxyPlayer.Instance.SendMobileCode(_mobileInputLabel.text.Trim(), "1", SendMobileCodeResult);
            }
            else
            {
                ProxyPlayer.Instance.SendMobileCode(_mobileInputLabel.text.Trim(), "2", SendMobileCodeResult);
            }

            UnityFramework.UIManager.Instance.OpenUI(UnityFramework.EUITYPE.LoadingSimple);
        }
        else
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
        }
    }

    private void SendMobileCodeResult(string result)
    {
        // Uses the same decoding and error branches as BindMobileResult; only the success branch
        // differs.
        UnityFramework.UIManager.Instance.CloseUI(UnityFramework.EUITYPE.LoadingSimple);
        if (String.IsNullOrEmpty(result))
        {
            Toast.Show("服务器数据出错");
            return;
        }

        var jsonDecode = MiniJSON.jsonDecode(CmdRequestData.Decode(result)) as Hashtable;
        var data = jsonDecode["data"] as Hashtable;

        if (data == null)
        {
            Toast.Show("服务器数据出错");
            return;
        }

        var code = data["code"] as string;
        var codetext = data["codetext"] as string;
        switch (code)
        {
            case "success":
                Toast.Show("发送成功，验证码30分钟内有效");
                // StartCoroutine runs StartCountdown up to its first yield at once, so _cdSeconds
                // is already 60 when the next line switches the button to the "cding" state.
                StartCoroutine(StartCountdown());
                CheckVerifyBtnStatus();
                break;
            case "fail":
                Toast.Show(!string.IsNullOrEmpty(codetext) ? codetext : "服务器结果未知失败");
                break;
            default:
            {
                if (!string.IsNullOrEmpty(codetext))
                {
                    Debug.Log(codetext);
                    Toast.Show(codetext);
                    return;
                }

                UserErrHandle(code);
                break;
            }
        }
    }

    private void OnConfirmBtnClick()
    {
        // Checks the number, the code's presence and connectivity, each with its own toast.
        if (!IsPhoneNumberOK())
        {
            Toast.Show("请输入正确的手机号");
            return;
        }

        if (!IsVerifyOK())
        {
            Toast.Show("验证码不能为空");
            return;
        }

        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        // The alert lambda captures this flag, but it reads the text fields when its button is
        // pressed, not now.
        var isBindState = _bindType == BindStyle.Bind;

        if (isBindState)
        {
            ProxyPlayer.Instance.BindOrUnbindMobileNumber(isBindState, _mobileInputLabel.text.Trim(),
                _verifyCodeInputLabel.text.Trim(),
                BindMobileResult);
        }
        else
        {
            var alertMessage = "是否确认解除绑定？";
            var alertInfo = "解绑后，可使用初始账号登录学习";

            var btnInfos = new List<AlertBtnInfo>()
            {
                new AlertBtnInfo("确认", () =>
                {
                    // The network is checked again because time may pass while the alert is open.
                    if (!CmdNetStageWarring.CheckNetStage())
                    {
                        CmdNetStageWarring.ShowNoneNetWorkToast();
                        return;
                    }

                    UnityFramework.UIManager.Instance.OpenUI(UnityFramework.EUITYPE.LoadingSimple);
                    ProxyPlayer.Instance.BindOrUnbindMobileNumber(isBindState, _mobileInputLabel.text.Trim(),
                        _verifyCodeInputLabel.text.Trim(),
                        BindMobileResult);
                    UnityFramework.UIManager.Instance.CloseUI(UnityFramework.EUITYPE.Alert);
                }, false),
                Alert.CANCEL,
            };

            Alert.Show(alertMessage, alertInfo, btnInfos, null, TextAnchor.UpperCenter);
        }
    }

    private void CheckVerifyBtnStatus()
    {
        // Cooldown takes priority over number validity, so during the countdown the button stays
        // disabled even with a valid number.
        if (_cdSeconds > 0)
        {
            _gettingCodeController.SetSelectedState("cding");
            _getVerifyCodeBtn.interactable = false;
        }
        else if (!IsPhoneNumberOK())
        {
            _gettingCodeController.SetSelectedState("phoneIncorrect");
            _getVerifyCodeBtn.interactable = false;
        }
        else
        {
            _gettingCodeController.SetSelectedState("ok");
            _getVerifyCodeBtn.interactable = true;
        }
    }

    private void CheckConfirmBtnStatus()
    {
        // Only switches the state controller; the confirm button stays clickable, and
        // OnConfirmBtnClick repeats these checks with toasts.
        if (IsPhoneNumberOK() && IsVerifyOK())
        {
            _statusController.SetSelectedState("complete");
        }
        else
        {
            _statusController.SetSelectedState("notComplete");
        }
    }

    private bool IsPhoneNumberOK()
    {
        if (string.IsNullOrEmpty(_mobileInputLabel.text.Trim()))
        {
            return false;
        }

        // Accepts exactly 11 digits beginning with 1 after trimming: "12345678901" passes, while
        // "1234567890" (10 digits) and "22345678901" fail.
        if (!new Regex("^1\\d{10}$").IsMatch(_mobileInputLabel.text.Trim()))
        {
            return false;
        }

        return true;
    }

    private bool IsVerifyOK()
    {
        // Checks the raw text without trimming, so a code of only spaces counts as present here
        // even though Trim() is applied when sending.
        return !string.IsNullOrEmpty(_verifyCodeInputLabel.text);
    }

    private void ResetFields()
    {
        // Setting the texts fires the onValueChanged handlers too, which hides the clear buttons.
        _mobileInputLabel.text = "";
        _verifyCodeInputLabel.text = "";
        CheckVerifyBtnStatus();
        CheckConfirmBtnStatus();

        _verifyLabel.text = "获取验证码";
        _cdSeconds = 0;
    }

    private IEnumerator StartCountdown()
    {
        // Counts 60 down to 0 in one-second steps, showing "(60)", "(59)" … "(0)". It then
        // restores the label and re-enables the button through CheckVerifyBtnStatus.
        _cdSeconds = 60;
        _verifyLabel.text = "(" + _cdSeconds + ")";
        while (_cdSeconds > 0)
        {
            yield return new WaitForSeconds(1.0f);
            _cdSeconds--;
            _verifyLabel.text = "(" + _cdSeconds + ")";
        }

        _verifyLabel.text = "获取验证码";
        CheckVerifyBtnStatus();
        yield return null;
    }

    // 各种错误情况处理
    private void UserErrHandle(string code)
    {
        // Maps the code by substring and the first match wins, so a code containing both
        // "device_diff" and "pauth_error" becomes DeviceDiff. Unrecognised codes are logged and
        // become Fail.
        GetUserInfoResultCode resultCode;
        if (code.Contains("device_diff"))
        {
            resultCode = GetUserInfoResultCode.DeviceDiff;
        }
        else if (code.Contains("not_logged") || code.Contains(("pauth_empty")))
        {
            resultCode = GetUserInfoResultCode.NoLogged;
        }
        else if (code.Contains(("pauth_error")))
        {
            resultCode = GetUserInfoResultCode.PauthErr;
        }
        else if (code.Contains(("pauth_too_long")))
        {
            resultCode = GetUserInfoResultCode.PauthTooLong;
        }
        else
        {
            Debug.LogError("服务端返回未知错误码：" + code);
            resultCode = GetUserInfoResultCode.Fail;
        }

        // Every branch above assigns a non-Success value, so this always hands the error to
        // LoginManager and closes the panel with an empty result.
        if (resultCode != GetUserInfoResultCode.Success)
        {
            LoginManager.Instance.DealLoginException(resultCode);
            Hide();
        }
    }
}
