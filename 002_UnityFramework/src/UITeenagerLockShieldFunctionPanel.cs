/*
 * Password panel shown in teenager mode. Typed characters are mirrored into the separate _pwdText
 * boxes, and the next button is enabled only at exactly four characters. Confirming checks the
 * code with ProxyPlayer.CheckTeenagerLock. Success or the back button hides the panel and invokes
 * the accumulated callback once with the check outcome.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityFramework;

public class UITeenagerLockShieldFunctionPanel : MonoBehaviour {
    [SerializeField] private Button _backBtn;
    [SerializeField] private Button _findPwdBtn;
    [SerializeField] protected Button _nextBtn;
    [SerializeField] protected InputField _inputField;
    [SerializeField] private Text[] _pwdText;
    [SerializeField] private UITeenagerLockFindPwdPanel _findPwdPanel;
    [SerializeField] private RectTransform _bgRect;
    /// <summary>
    /// Starts false, so pressing back before any correct entry reports false.
    /// </summary>
    private bool _checkSucc;
    private string _pwd;
    private Image _nextBtnImage;
    private Callback<bool> _checkResult;

    private void Start() {
        // Cached here because Init and every later color change write to this Image.
        _nextBtnImage = _nextBtn.GetComponent<Image>();
        _backBtn.onClick.AddListener(OnClickBack);
        _nextBtn.onClick.AddListener(OnClickConfirmPwd);
        _findPwdBtn.onClick.AddListener(OnClickFindPwdStep);
        _inputField.onValueChanged.AddListener(OnChangeEvent);
        Init();
    }
    private void Init() {
        _nextBtn.enabled = false;
        SetNextBtnColor(0, 0, 0, 0.5f);
    }

    private void OnDestroy() {
        _backBtn.onClick.RemoveListener(OnClickBack);
        _nextBtn.onClick.RemoveListener(OnClickConfirmPwd);
        _findPwdBtn.onClick.RemoveListener(OnClickFindPwdStep);
        _inputField.onValueChanged.RemoveListener(OnChangeEvent);
    }

    public void ScreenAdapt() {
    }
    private void SetNextBtnColor(float a, float g, float b, float alpha) {
        _nextBtnImage.color = new Color(a, g, b, alpha);
    }
    void OnClickConfirmPwd() {
        if (ProxyPlayer.Instance.CheckTeenagerLock( _pwd)) {
            _checkSucc = true;
            Init();
            gameObject.SetActive(false);
            if (_checkResult != null) {
                // The chain is cleared after one call, so later SetCallBack calls start a fresh
                // delegate chain.
                _checkResult(_checkSucc);
                _checkResult = null;
            }
        } else {
            // Clearing the field fires OnChangeEvent, which blanks the boxes and disables the
            // button again.
            _inputField.text = "";
            DeviceEventHandle.Instance.CallFunction("MakeToast", "密码输入错误，请重试");
        }
    }
    public void SetCallBack(Callback<bool> cb) {
        // += combines delegates, so adding the same method twice before a result makes it run
        // twice.
        _checkResult += cb;
    }
    void OnClickFindPwdStep() {
        _findPwdPanel.gameObject.SetActive(true);
    }
    void OnClickBack() {
        Init();
        gameObject.SetActive(false);
        if (_checkResult != null) {
            _checkResult(_checkSucc);
            _checkResult = null;
        }
    }
    void OnChangeEvent(string text) {
        // Typing 12 fills boxes 0 and 1 and blanks the rest, and the button stays disabled; _pwd
        // keeps the last four-character value.
        if (text.Length == 4) {
            _pwd = text;
            _nextBtn.enabled = true;
            SetNextBtnColor(255, 255, 255, 1);
        } else {
            _nextBtn.enabled = false;
            SetNextBtnColor(0, 0, 0, 0.5f);
        }
        for (int i = 0; i < _pwdText.Length; i++) {
            if (i >= text.Length) {
                _pwdText[i].text = "";
            } else {
                _pwdText[i].text = text[i].ToString();
            }
        }
    }
}
