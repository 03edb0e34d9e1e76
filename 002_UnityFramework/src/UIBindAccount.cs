/*
 * Shows a prompt offering to bind local purchase rights to the login account, with a "don't show
 * again" toggle stored in PlayerPrefs under NOTIPKEY. GotoBindAccount is the static entry point:
 * it opens the page only while the stored value is 0, and it returns whether it did. Confirming
 * the alert checks the network, closes the alert and this page, then opens the login page. Every
 * close path broadcasts FirstChange with false.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIBindAccount : UIBase
{
    #region Constant
    static string NOTIPKEY = "NotipKey";
    #endregion

	#region Inspector
	[SerializeField] Button CloseBtn;
    [SerializeField] Button BindBtnBtn;
    [SerializeField] Button CanelBtn;
    [SerializeField] Toggle NotipToggle;
    #endregion

    #region Override
    public override void OnCreate()
    {
        base.OnCreate();
        // A missing key reads as 0, so the toggle starts unticked until the user ticks it.
        if (PlayerPrefs.GetInt(NOTIPKEY) == 0)
        {
            NotipToggle.isOn = false;
        }
        else
        {
            NotipToggle.isOn = true;
        }
        CloseBtn.onClick.AddListener(Close);
        BindBtnBtn.onClick.AddListener(Bind);
        CanelBtn.onClick.AddListener(Close);
        NotipToggle.onValueChanged.AddListener(NotipToggleChange);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        CloseBtn.onClick.RemoveListener(Close);
        BindBtnBtn.onClick.RemoveListener(Bind);
        CanelBtn.onClick.RemoveListener(Close);
        NotipToggle.onValueChanged.RemoveListener(NotipToggleChange);
    }

    public override void OnBackPressed()
    {
        UIManager.Instance.CloseUI(this);
    }
    #endregion

    #region Event
    void Close()
    {
        UIManager.Instance.CloseUI(this);
        // Confirming the alert also goes through here, so FirstChange with false is broadcast on
        // every close path except the back button.
        BroadcastManager.Broadcast((ushort)EProtocol.FirstChange, false);
    }

    void Bind()
    {
        List<AlertBtnInfo> btnList = new List<AlertBtnInfo>
		{
			new AlertBtnInfo("确定", () =>
			{                
				OnAlert();
			}, false)
		};
        Alert.Show("本地购买权限将绑定至登录账号", "", btnList, () =>
        {
            UIManager.Instance.CloseUI(EUITYPE.Alert);
        });
    }
    
    void NotipToggleChange(bool value)
    {
        // Storing 1 makes later GotoBindAccount calls skip the page, and storing 0 lets them open
        // it again.
        PlayerPrefs.SetInt(NOTIPKEY, value == true ? 1 : 0);
    }
    #endregion

    #region Logic
    void OnAlert()
    {
        // With no network, only a toast is shown, and both the alert and this page stay open.
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        UIManager.Instance.CloseUI(EUITYPE.Alert);
        Close();
        LoginManager.Instance.OpenLoginPage();
    }

    public static bool GotoBindAccount()
    {
        bool ret = false;
        // Seeds the key with 0, so the first call on a device opens the page.
        if(!PlayerPrefs.HasKey(NOTIPKEY))
        {
            PlayerPrefs.SetInt(NOTIPKEY, 0);
        }
        if (PlayerPrefs.GetInt(NOTIPKEY) == 0)
        {
            ret = true;
            UIManager.Instance.OpenUI(EUITYPE.BindAccount);
        }
        else
        {
            ret = false;
        }
        return ret;
    }
    #endregion
}
