using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Nickname and sex editing dialog; listeners are attached in Start, which only runs once the
/// object has been active, so they stay in place until the object is destroyed.
/// </summary>
public class EditInfoView : MonoBehaviour
{
    [SerializeField] private Image _mask_bg;
    [SerializeField] private Image _bg;
    [SerializeField] private Text _nickTitle;
    [SerializeField] private InputField _nickInput;
    [SerializeField] private Toggle _boy;
    [SerializeField] private Toggle _girl;
    [SerializeField] private Button _cancelBtn;
    [SerializeField] private Button _okBtn;
    [SerializeField] private Image _verifying;
    [SerializeField] private Image _unpassed;
    /// <summary>
    /// Receives the trimmed nickname and the sex code once the login check in OnOkBtnClick passes.
    /// </summary>
    Callback<string, int> _callback;

    //sex 1 boy,2 girl
    string _initNick;

    private void Start()
    {
        InitView();
        AddEvents();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }

    void InitView()
    {
        // Caps typed input at five characters.
        _nickInput.characterLimit = 5;
    }

    void UpdateView()
    {
        var userInfo = ProxyPlayer.Instance.UserAccountInfo;
        // Any stored value other than 1 selects the girl toggle.
        if (userInfo.UserSex == 1)
        {
            _boy.isOn = true;
        }
        else
        {
            _girl.isOn = true;
        }

        _verifying.gameObject.SetActive(false);
        _unpassed.gameObject.SetActive(false);
    }

    void AddEvents()
    {
        _cancelBtn.onClick.AddListener(OnCancelBtnClick);
        _okBtn.onClick.AddListener(OnOkBtnClick);
    }

    void RemoveEvents()
    {
        _cancelBtn.onClick.RemoveListener(OnCancelBtnClick);
        _okBtn.onClick.RemoveListener(OnOkBtnClick);
    }

    void OnCancelBtnClick()
    {
        Hide();
        // The text is cleared here because UpdateView restores only the sex, not the nickname.
        _nickInput.text = "";
    }

    void OnOkBtnClick()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        string nick = _nickInput.text.Trim();
        if (string.IsNullOrEmpty(nick))
        {
            Toast.Show("昵称不能为空");
            return;
        }

        // Only NotPayed and AlreadyPayed count as a valid session. Any other code goes to login
        // exception handling and leaves the dialog open.
        ProxyPlayer.Instance.CheckUserLoginState((code, isInExperienceDate) =>
        {
            if (code != GetUserInfoResultCode.NotPayed && code != GetUserInfoResultCode.AlreadyPayed)
            {
                LoginManager.Instance.DealLoginException(code);
            }
            else
            {
                int sex = 1;
                if (_girl.isOn)
                {
                    sex = 2;
                }

                // SaveData reads _nickInput.text itself, so it must run before the field is
                // cleared below.
                SaveData();
                // The call is skipped when SetCallback was never called.
                _callback?.Invoke(nick, sex);
                Hide();
                _nickInput.text = "";
            }
        });

    }

    public void Show()
    {
        gameObject.SetActive(true);
        UpdateView();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetCallback(Callback<string, int> callback)
    {
        _callback = callback;
    }

    private void SaveData()
    {
        string nick = _nickInput.text;
        int sex;
        if (_girl.isOn)
        {
            sex = 2;
        }
        else
        {
            sex = 1;
        }

        var userInfo = ProxyPlayer.Instance.UserAccountInfo;
        // A changed name is held as a pending preset with status "0". For example, with UserName
        // "Tom" and input "Ann", the preset becomes "Ann". An unchanged name sets status "1" and
        // clears the preset.
        if (!userInfo.UserName.Equals(nick))
        {
            userInfo.NameCheckStatus = "0";
            userInfo.UserNamepreset = nick;
            Toast.Show("昵称需审核通过后才能显示");
        }
        else
        {
            userInfo.NameCheckStatus = "1";
            userInfo.UserNamepreset = "";
        }

        userInfo.UserSex = sex;
        // Uploads after the name fields and sex have been written.
        ProxyPlayer.Instance.UploadUserInfo();
    }
}
