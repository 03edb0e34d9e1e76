/*
 * Time-lock panel that blocks use until a four-character parent password is accepted. InitTimeLock
 * chooses which of two tips to show from the lock type and resets the input. Password entry works
 * like the shield panel: characters are mirrored into _pwdText, and the next button is enabled at
 * exactly four. There is no back button, so callbacks registered through SetCallBack run only
 * after a correct password.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityFramework;


public class UITeenagerLockTimeLockPanel : MonoBehaviour {
    [SerializeField] private Button _findPwdBtn;
    [SerializeField] private Text[] _tip;
    [SerializeField] protected Button _nextBtn;
    [SerializeField] private Image _nextBtnImage;
    [SerializeField] protected InputField _inputField;
    [SerializeField] private Text[] _pwdText;
    [SerializeField] private UITeenagerLockFindPwdPanel _findPwdPanel;
    [SerializeField] private RectTransform _bgRect;
    private string _pwd;
    private bool _checkSucc;
    private Callback<bool> _checkResult;
    private TeenagerLockTimeUtil.TIME_LOCK_TYPE _type;
    /// <summary>
    /// Built on each read, so the product name comes from GameManager at that moment; _tip[0] shows
    /// it for RestTimeLock.
    /// </summary>
    private string tipdesc1 {
        get {
            return "为了保障充足的休息时间，您在每日晚22时至次日早6时期间无法使\n用" + GameManager.Instance.ProductName + "，若需使用可以请爸爸妈妈帮忙输入密码进行验证哟。";
        }
    }
    /// <summary>
    /// Shown through _tip[1] for AdTimeLock.
    /// </summary>
    private string tipdesc2 {
        get {
            return "让小眼睛休息一下吧，若想继续使用" + GameManager.Instance.ProductName + "\n可以请爸爸妈妈帮忙输入密码进行验证哟。";
        }
    }

    public void Start() {
        _nextBtn.onClick.AddListener(OnClickNextStep);
        _findPwdBtn.onClick.AddListener(OnClickFindPwd);
        _inputField.onValueChanged.AddListener(OnChangeEvent);
        // Starts disabled; InitTimeLock also disables it, and only OnChangeEvent enables it again,
        // at four characters.
        _nextBtn.enabled = false;
        _tip[0].text = tipdesc1;
        _tip[1].text = tipdesc2;
    }
    public void OnDestroy() {
        _nextBtn.onClick.RemoveListener(OnClickNextStep);
        _findPwdBtn.onClick.RemoveListener(OnClickFindPwd);
        _inputField.onValueChanged.RemoveListener(OnChangeEvent);
    }
    public void SetCallBack(Callback<bool> cb) {
        _checkResult += cb;
    }
    public void ScreenAdapt() {
    }
    void OnClickFindPwd() {
        _findPwdPanel.gameObject.SetActive(true);
    }
    void OnClickNextStep() {
        if (ProxyPlayer.Instance.CheckTeenagerLock(_pwd)) {
            // Running InitTimeLock again clears the entered code and disables the button, so the
            // panel is blank the next time it is shown.
            InitTimeLock(_type);
            gameObject.SetActive(false);
            _checkSucc = true;
            if (_checkResult != null) {
                // Runs every combined callback, such as CheckTimeLock's closure followed by
                // UITeenagerLock.CheckTimeLockCallBack, then clears the chain so it fires once.
                _checkResult(_checkSucc);
                _checkResult = null;
            }
        } else {
            _inputField.text = "";
            DeviceEventHandle.Instance.CallFunction("MakeToast", "密码输入错误，请重试");
        }
    }
    
    void OnChangeEvent(string text) {
        if (text.Length == 4) {
            _pwd = text;
            SetNextBtnColor(255, 255, 255, 1);
            _nextBtn.enabled = true;
        } else {
            SetNextBtnColor(0, 0, 0, 0.5f);
            _nextBtn.enabled = false;
        }
        for (int i = 0; i < _pwdText.Length; i++) {
            if (i >= text.Length) {
                _pwdText[i].text = "";
            } else {
                _pwdText[i].text = text[i].ToString();
            }
        }
    }
    private void SetNextBtnColor(float a, float g, float b, float alpha) {
        _nextBtnImage.color = new Color(a, g, b, alpha);
    }
    public void InitTimeLock(TeenagerLockTimeUtil.TIME_LOCK_TYPE type) {
        _type = type;
        // Lock types other than these two leave both tips as they were.
        switch (type) {
            case TeenagerLockTimeUtil.TIME_LOCK_TYPE.RestTimeLock:
                _tip[0].gameObject.SetActive(true);
                _tip[1].gameObject.SetActive(false);
                break;
            case TeenagerLockTimeUtil.TIME_LOCK_TYPE.AdTimeLock:
                _tip[1].gameObject.SetActive(true);
                _tip[0].gameObject.SetActive(false);
                break;
        }
        SetNextBtnColor(0, 0, 0, 0.5f);
        // Setting the text to empty also fires OnChangeEvent, which blanks the boxes.
        _inputField.text = "";
        _nextBtn.enabled = false;
    }
}
