/*
 * Not-logged-in state of the parent center account page: a login button that checks the network,
 * opens the login page, then logs an analytics event whose text depends on EnterType, which says
 * which page hosted the button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// 家长中心 我的账号页 未登录状态
/// </summary>
public class SettingLoginPage : MonoBehaviour
{
    [SerializeField]
    private GridLayoutGroup _gridContainer;

    [SerializeField]
    private RectTransform _gridRect;

    [SerializeField]
    private Text _TipLabel;

    [SerializeField]
    private Button _loginBtn;

    public LoginPageEnterType EnterType { get; set; }

    public SettingLoginPage()
    {
    }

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

    void InitView()
    {

    }

    public void UpdateView()
    {

    }

    private void AddEvents()
    {
        _loginBtn.onClick.AddListener(OnLoginBtnClick);
    }

    private void RemoveEvents()
    {
        _loginBtn.onClick.RemoveListener(OnLoginBtnClick);
    }

    private void OnLoginBtnClick()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        LoginManager.Instance.OpenLoginPage();

        // Only MyAccountBtn and ReportBtn have event text; any other EnterType leaves content
        // null, so no event is sent.
        string content = null;
        switch (EnterType)
        {
            case LoginPageEnterType.MyAccountBtn:
                content = "点击家长中心-我的账号页-登录按钮的次数";
                break;
            case LoginPageEnterType.ReportBtn:
                content = "点击家长中心-学习报告页-登录按钮的次数";
                break;
        }

        if (!string.IsNullOrEmpty(content))
        {
            UmengHandle.Instance.Event(UmengEvent.Login_open, content);
        }
    }
}
