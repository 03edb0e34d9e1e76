/*
 * Lets the user edit their account nickname, birthday and sex, and switches the account page
 * between its edit and display views. MyAccountPage listens on the shared broadcast channel and
 * shows the edit view on "ACCOUNT_PAGE_START_EDIT". It then calls OnFocus, which loads the
 * birthday and sex from ProxyPlayer's UserAccountInfo. Saving checks the network and login state,
 * writes the values into that shared UserAccountInfo and uploads it. The edit view then broadcasts
 * "ACCOUNT_PAGE_EXIT_EDIT", which MyAccountPage turns into showing and refreshing the display
 * view.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using System;

/// <summary>
/// Edit view of the account page; it never hides itself, but leaves by broadcasting an exit event
/// that MyAccountPage handles.
/// </summary>
public class MyAccountEditPage : MonoBehaviour
{
    #region Field

    [SerializeField]
    private Text _nickTitle;

    [SerializeField]
    private Text _birthTitle;

    [SerializeField]
    private Text _sexTitle;

    [SerializeField]
    private InputField _nickInput;

    [SerializeField]
    private Button _birthInputBtn;

    [SerializeField]
    private Text _birthInputLabel;

    [SerializeField]
    private Text _birthPlaceHolder;

    [SerializeField]
    private Toggle _boy;

    [SerializeField]
    private Toggle _girl;

    [SerializeField]
    private Button _saveBtn;

    [SerializeField]
    private Button _cancelBtn;

    [SerializeField]
    private Button _selectHeadBtn;

    [SerializeField]
    private Image _verifying;

    [SerializeField]
    private Image _unpassed;

    /// <summary>
    /// Birthday currently shown in the label, or null when none is set; the date picker opens on it
    /// and SaveData writes it to the account.
    /// </summary>
    private string _curBirthday;
    private string _initNick;
    #endregion

    #region Funtion

    #region MonoBehaviour Function
    // Use this for initialization
    void Start()
    {
        InitView();
        AddEvents();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }

    #endregion

    private void InitView()
    {
        // Nickname input accepts at most 5 characters.
        _nickInput.characterLimit = 5;
    }


    /// <summary>
    /// Loads only birthday and sex from the account; the nickname field is not filled here, so it
    /// stays as ExitEdit left it (empty). With no account info the controls keep their previous
    /// state.
    /// </summary>
    private void UpdateView()
    {
        UserAccountInfo user = ProxyPlayer.Instance.UserAccountInfo;
        if (user != null)
        {
            SetBirthDay(user.Birthday);
            // Sex code 2 selects the girl toggle and any other value selects the boy toggle,
            // mirroring SaveData, which writes 2 for girl and 1 otherwise.
            if (user.UserSex == 2)
            {
                _girl.isOn = true;
            }
            else
            {
                _boy.isOn = true;
            }
        }
        
        _verifying.gameObject.SetActive(false);
        _unpassed.gameObject.SetActive(false);
    }


    private void AddEvents()
    {
        _saveBtn.onClick.AddListener(OnSaveBtnClick);
        _cancelBtn.onClick.AddListener(OnCancelClick);
        _birthInputBtn.onClick.AddListener(OnBirthClick);
        _selectHeadBtn.onClick.AddListener(OnSelectHeadClick);
    }

    private void RemoveEvents()
    {
        _saveBtn.onClick.RemoveListener(OnSaveBtnClick);
        _cancelBtn.onClick.RemoveListener(OnCancelClick);
        _birthInputBtn.onClick.RemoveListener(OnBirthClick);
        _selectHeadBtn.onClick.RemoveListener(OnSelectHeadClick);
    }

    /// <summary>
    /// Opens the headdress picker on the "head" tab once store info has loaded; a simple loading
    /// overlay covers the wait and is completed only when the picker UI reports it has loaded.
    /// </summary>
    private void OnSelectHeadClick()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        ProgressableCommandBase loadingCommand = LoadingManager.Instance.Show(LoadingType.SIMPLE, null, null);

        ProxyStore.Instance.GetStoreInfo(() =>
        {

            UIIntent intent = new UIIntent(EUITYPE.MyHeadDress);
            intent.PutExtra("type", "head");
            intent.PutExtra("reset", true);
            intent.LoadDoneCallback = (UIBase uibase) =>
            {

                loadingCommand.Complete();
            };
            UIManager.Instance.OpenUI(intent);

        });
    }

    #region Mono View Function

    /// <summary>
    /// 处理保存按钮点击后的事件
    /// </summary>
    private void OnSaveBtnClick()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        // The login check is asynchronous and the rest of the save runs in its callback. Only
        // NotPayed and AlreadyPayed count as a valid session; any other code goes to LoginManager
        // and nothing is saved.
        ProxyPlayer.Instance.CheckUserLoginState((GetUserInfoResultCode code, bool isInExperienceDate) =>
        {
            if (code != GetUserInfoResultCode.NotPayed && code != GetUserInfoResultCode.AlreadyPayed)
            {
                LoginManager.Instance.DealLoginException(code);
                return;
            }
            // 保存个人资料
            if (string.IsNullOrEmpty(_nickInput.text))
            {
                // An empty nickname stops the save and the edit view stays open.
                Toast.Show("昵称不能为空");
                return;
            }
            // SaveData must run before ExitEdit, because ExitEdit clears the nickname input that
            // SaveData reads.
            SaveData();
            ExitEdit();
        });


    }
    /// <summary>
    /// 取消按钮点击后的事件
    /// </summary>
    private void OnCancelClick()
    {
        ExitEdit();
    }
    /// <summary>
    /// 生日按钮点击后的事件
    /// </summary>
    private void OnBirthClick()
    {
        // Opens the date picker preset to the current birthday (null if none); the chosen parts
        // come back through OnSelectBirth.
        DateChoose.Show(OnSelectBirth, _curBirthday);
    }
    #endregion
    public void OnFocus()
    {
        UpdateView();
    }

    private void OnSelectBirth(string year, string month, string day)
    {
        // Joins year, month and day with hyphens in that order; no padding is added here.
        SetBirthDay(year + "-" + month + "-" + day);
    }

    private void SetBirthDay(string value)
    {
        // Null or empty shows the placeholder and sets _curBirthday to null, so saving then stores
        // a null birthday.
        if(string.IsNullOrEmpty(value))
        {
            _birthPlaceHolder.gameObject.SetActive(true);
            _birthInputLabel.gameObject.SetActive(false);
            _curBirthday = null;
        }
        else
        {
            _birthPlaceHolder.gameObject.SetActive(false);
            _birthInputLabel.gameObject.SetActive(true);
            _birthInputLabel.text = value;
            _curBirthday = value;
        }
    }

    private void ExitEdit()
    {
        _nickInput.text = "";
        // Tells MyAccountPage to swap back to the display view.
        BroadcastManager.Broadcast<string, object, object>(VIEWEVENT.VIEW_CUSTOM_EVENT, "ACCOUNT_PAGE_EXIT_EDIT", null, null);
    }


    /// <summary>
    /// 保存数据
    /// </summary>
    private void SaveData()
    {
        string name = _nickInput.text;
		int sex;
		if (_girl.isOn) {
			sex = 2;
		} else {
			sex = 1;
		}
        UserAccountInfo user = ProxyPlayer.Instance.UserAccountInfo;
        // A changed name is not applied directly: it goes into UserNamepreset with status "0", and
        // the user is told it shows only once approved. An unchanged name sets status "1" and
        // clears the preset. UserName itself is never changed here.
        bool isNameChanged = !user.UserName.Equals(name);
        if (isNameChanged)
        {
            user.NameCheckStatus = "0";   //需要审核
            user.UserNamepreset = name;
            Toast.Show("昵称需审核通过后才能显示");
        }
        else
        {
            user.NameCheckStatus = "1";     //取消审核状态
            user.UserNamepreset = "";
        }
        // Birthday and sex go into the shared account object before UploadUserInfo sends it.
        user.Birthday = _curBirthday;
        user.UserSex = sex;
        ProxyPlayer.Instance.UploadUserInfo();
    }
    #endregion
}

/// <summary>
/// 家长中心 我的账号页
/// </summary>
public class MyAccountPage : SettingSubPage
{
    #region Field
    [SerializeField]
    private MyAccountEditPage _EditPage;

    [SerializeField]
    private MyAccountDisplayPage _DisplayPage;
    #endregion

    #region Funtion

    #region MonoBehaviour Function

    void Start()
    {
        InitView();
        AddEvents();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }

    #endregion

    private void InitView()
    {
        
    }

    /// <summary>
    /// Refreshes only the display view, and only while it is active; the edit view reloads through
    /// OnFocus instead.
    /// </summary>
    public override void UpdateView()
    {
        if (_DisplayPage.gameObject.activeSelf)
        {
            _DisplayPage.UpdateView();
        }
    }

    private void AddEvents()
    {
        BroadcastManager.AddListener<string, object, object>(VIEWEVENT.VIEW_CUSTOM_EVENT, OnCustomEvent);
        BroadcastManager.AddListener<bool>(TaskEvent.LoginDone, OnLoginDone);
        BroadcastManager.AddListener<bool>(TaskEvent.UpdateArchiveDone, OnUpdateArchiveResult);
    }

    private void RemoveEvents()
    {
        BroadcastManager.RemoveListener<string, object, object>(VIEWEVENT.VIEW_CUSTOM_EVENT, OnCustomEvent);
        BroadcastManager.RemoveListener<bool>(TaskEvent.LoginDone, OnLoginDone);
        BroadcastManager.RemoveListener<bool>(TaskEvent.UpdateArchiveDone, OnUpdateArchiveResult);
    }
    #region Event Handle  Function
    /// <summary>
    /// 处理登录完成的事件
    /// </summary>
    /// <param name="result"></param>
    private void OnLoginDone(bool result)
    {
        // A failed login leaves the current view unchanged; a successful one returns to the
        // display view.
        if (result)
        {
            OnExitEdit();
        }
    }

    private void OnUpdateArchiveResult(bool result)
    {
        // Any archive update exits edit mode, whatever the result.
        OnExitEdit();
    }

    /// <summary>
    /// Other event names on this shared channel are ignored.
    /// </summary>
    private void OnCustomEvent(string eventName, object param1, object param2)
    {
        switch (eventName)
        {
            case "ACCOUNT_PAGE_START_EDIT":
                OnStartEdit();
                break;
            case "ACCOUNT_PAGE_EXIT_EDIT":
                OnExitEdit();
                break;
        }
    }

    #endregion

    private void OnStartEdit()
    {
        _EditPage.gameObject.SetActive(true);
        _DisplayPage.gameObject.SetActive(false);
        _EditPage.OnFocus();
    }

    private void OnExitEdit()
    {
        _EditPage.gameObject.SetActive(false);
        _DisplayPage.gameObject.SetActive(true);
        _DisplayPage.UpdateView();
    }

    #endregion
}
