/*
 * Hosts a tabbed settings screen whose pages are prefabs, instantiated on first use into a
 * container and cached by tab index. Toggles in the toggle group drive SelectPage, which blocks
 * tab 3 when offline, records the selection and calls ShowPage. While the player is not logged in,
 * tabs 0 and 1 show a shared login page instead. Listeners are added on each OnVisible and removed
 * in OnStop and OnDestroy. Broadcast events let other code re-show the current page after login or
 * logout, open the bind-mobile panel, show or hide overlays, or switch pages.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UISetting : UIBase
{
    [SerializeField] private GameObject[] PrefabPages;
    [SerializeField] private Image _bg;
    [SerializeField] private Button _closeBtn;
    [SerializeField] private Button _buyBtn;
    [SerializeField] private RectTransform _meunSelectedObj;
    [SerializeField] private VerticalLayoutGroup _contentLayout;
    [SerializeField] private ScrollRect _scrollView;
    [SerializeField] private SettingLoginPage _loginPage;
    [SerializeField] private ToggleGroup _toggleGroup;
    [SerializeField] private GameObject _subPageContainer;
    [SerializeField] private UIBindMobile _uiBindMobile;
    [SerializeField] private UIOpenWechatGuide _uiOpenWechatGuide;
    [SerializeField] private SubmittingTip _submittingTip;
    [SerializeField] private Button _forbidSp;

    /// <summary>
    /// Six slots indexed like PrefabPages; a slot stays null until ShowPage first instantiates that
    /// page.
    /// </summary>
    private GameObject[] _pageObjects = new GameObject[6];
    private Dictionary<string, GameObject> _curPageObjects = new Dictionary<string, GameObject>();

    /// <summary>
    /// The tab turned on in GetIntentHandle; it is 0 unless the intent supplies a "pageIndex"
    /// extra.
    /// </summary>
    private int _initIndex = 0;
    /// <summary>
    /// Stays -1 until the first SelectPage; a toggle event for the index already selected is
    /// ignored.
    /// </summary>
    private int _currentSelectIndex = -1;
    /// <summary>
    /// Slot last shown or hidden; it is also set for tabs 0 and 1 while the login page stands in
    /// for them.
    /// </summary>
    private int _currentDisplayIndex;

    private Callback _forbidCallback;
    /// <summary>
    /// Limits the mobile-network warning for tab 3 to once per instance.
    /// </summary>
    private bool _showedToast = false;

    public void GotoPage(int index)
    {
        SelectPage(index);
    }

    public override void OnCreate()
    {
        base.OnCreate();
    }

    public override void OnStop()
    {
        RemoveEvents();
        base.OnStop();
    }

    public override void OnVisible()
    {
        UnityFramework.UIRoot.Current.SetScaleModeExpand();
        StartCoroutine(GetSelectCHeight());
        base.OnVisible();
        // Re-adds the listeners each time the screen becomes visible, balancing the removal in
        // OnStop.
        AddEvents();
    }

    private IEnumerator GetSelectCHeight()
    {
        // Waits for the end of the frame so the selection marker's rect is laid out. Its height
        // plus 8 then becomes the top padding; for example, a 52.4-high marker gives 52 + 8 = 60.
        yield return new WaitForEndOfFrame();
        _contentLayout.padding.top = Mathf.RoundToInt(_meunSelectedObj.rect.height) + 8;
        LayoutRebuilder.ForceRebuildLayoutImmediate(_contentLayout.GetComponent<RectTransform>());
    }


    public override void OnDestroy()
    {
        RemoveEvents();
        base.OnDestroy();
    }

    protected override void GetIntentHandle(UnityFramework.UIIntent intent)
    {
        base.GetIntentHandle(intent);
        if (intent.ExistExtra("pageIndex"))
        {
            _initIndex = (int)intent.GetExtra("pageIndex");
        }

        // Turning the toggle on fires its onValueChanged, which reaches SelectPage if AddEvents
        // has already attached the listeners.
        _toggleGroup.transform.GetChild(_initIndex).GetComponent<Toggle>().isOn = true;
        UpdateView();
    }

    private void UpdateView()
    {
    }

    private void AddEvents()
    {
        _closeBtn.onClick.AddListener(OnCloseBtnClick);
        _buyBtn.onClick.AddListener(OnBuyBtnClick);
        _forbidSp.onClick.AddListener(HideForbidSp);
        for (int i = 0; i < _toggleGroup.transform.childCount; i++)
        {
            Toggle toggle = _toggleGroup.transform.GetChild(i).GetComponent<Toggle>();
            // Each closure captures its own copy; capturing i directly would give every listener
            // the final loop value.
            int index = i;
            toggle.onValueChanged.AddListener(value =>
            {
                // Only the toggle being turned on reacts; the toggle the group turns off also
                // fires, with false.
                if (value)
                {
                    switch (index)
                    {
                        case 0:
                            UmengHandle.Instance.Event(UmengEvent.parent_tab, "我的账号");
                            break;
                        case 1:
                            UmengHandle.Instance.Event(UmengEvent.parent_tab, "学习报告");
                            break;
                        case 2:
                            UmengHandle.Instance.Event(UmengEvent.parent_tab, "设置");
                            break;
                        case 3:
                            UmengHandle.Instance.Event(UmengEvent.parent_tab, "发现");
                            break;
                        case 4:
                            UmengHandle.Instance.Event(UmengEvent.parent_tab, "关于我们");
                            break;
                        case 5:
                            UmengHandle.Instance.Event(UmengEvent.parent_tab, "意见反馈");
                            break;
                    }

                    // Reselecting the current tab logs its event and does nothing more.
                    if (index.Equals(_currentSelectIndex))
                    {
                        return;
                    }

                    SelectPage(index);
                }
            });
        }

        // Each broadcast id is removed in RemoveEvents with the same handler and type arguments.
        BroadcastManager.AddListener<bool>(3012, OnLoginDone);
        BroadcastManager.AddListener<string, object, object>(1308, OnCustomEvent);
        BroadcastManager.AddListener<bool>(3035, OnBuyResult);
    }

    private void RemoveEvents()
    {
        _closeBtn.onClick.RemoveListener(OnCloseBtnClick);
        _buyBtn.onClick.RemoveListener(OnBuyBtnClick);
        _forbidSp.onClick.RemoveListener(HideForbidSp);
        for (int i = 0; i < _toggleGroup.transform.childCount; i++)
        {
            Toggle toggle = _toggleGroup.transform.GetChild(i).GetComponent<Toggle>();
            // RemoveAllListeners also drops any other listener on these toggles, not only the
            // closures from AddEvents.
            toggle.onValueChanged.RemoveAllListeners();
        }

        BroadcastManager.RemoveListener<bool>(3012, OnLoginDone);
        BroadcastManager.RemoveListener<string, object, object>(1308, OnCustomEvent);
        BroadcastManager.RemoveListener<bool>(3035, OnBuyResult);
    }

    void OnBuyResult(bool result)
    {
        // Closes the screen only when the purchase broadcast reports success.
        if (result)
        {
            UnityFramework.UIManager.Instance.CloseUI(this);
        }
    }

    void OnCustomEvent(string eventName, object param1, object param2)
    {
        // param1's type depends on the event (a BindStyle, a Callback or an int page index), and
        // each cast throws if the sender passes another type.
        switch (eventName)
        {
            case "SETTING_USER_LOGOUT":
                // Re-runs the current tab so that tabs 0 and 1 switch to the login page after
                // logout.
                SelectPage(_currentSelectIndex);
                break;
            case "UISettingBindMobile":
                UIBindMobile.BindStyle bindType = (UIBindMobile.BindStyle)param1;
                _uiBindMobile.Show(bindType, OnBindMobileDone);
                break;
            case "ShowForbid":
                ShowForbidSp((Callback)param1);
                break;
            case "ShowSubmittingTip":
                ShowSubmittingTip((Callback)param1);
                break;
            case "HideSubmittingTip":
                HideSubmittingTip();
                break;
            case "Setting_ShowWeChatGuide":
                _uiOpenWechatGuide.Show();
                break;
            case "GotoPage":
                int pageIndex = (int)param1;
                GotoPage(pageIndex);
                break;
        }
    }

    private void OnLoginDone(bool isSuccess)
    {
        if (isSuccess)
        {
            SelectPage(_currentSelectIndex);
        }
    }

    private void SelectPage(int index)
    {
        if (!CmdNetStageWarring.CheckNetStage() && index == 3)
        {
            // Turning the previous toggle back on makes its listener see its own index as current
            // and return, so the selection stays unchanged.
            _toggleGroup.transform.GetChild(_currentSelectIndex).GetComponent<Toggle>().isOn = true;
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        if (index == 3 && CmdNetStageWarring.CheckMobileNetwork() && !_showedToast)
        {
            _showedToast = true;
            CmdNetStageWarring.ShowMobileNetWorkToast();
        }

        _currentSelectIndex = index;
        ShowPage(index);
    }

    private void OnCloseBtnClick()
    {
        // Opens the main menu first and closes this screen only in the menu's load callback,
        // resetting the scale mode set in OnVisible.
        UnityFramework.UIManager.Instance.OpenUI(UnityFramework.EUITYPE.MainMenu, (ui) =>
        {
            UnityFramework.UIRoot.Current.ResetIScale();
            UnityFramework.UIManager.Instance.CloseUI(this);
        });
    }

    private void OnBuyBtnClick()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        PayUIControler.Instance.OpenInterH5Page(false, EPAYMENTENTERWAY.BuyParents);
    }

    public override void OnBackPressed()
    {
        // A pending submission is cancelled before the screen closes.
        if (_submittingTip.gameObject.activeSelf)
        {
            _submittingTip.OnSubmitCancelBtnClick();
        }

        OnCloseBtnClick();
    }

    private void OnBindMobileDone(string phoneNumber)
    {
        // An empty value means the panel was closed or failed, so there is nothing to refresh.
        if (string.IsNullOrEmpty(phoneNumber))
        {
            return;
        }

        var accountPage = _subPageContainer.GetComponentInChildren<MyAccountDisplayPage>();
        Debug.Log("获取accountPage结果为->" + accountPage);
        accountPage.UpdateView();
    }

    private void ShowPage(int index)
    {
        // When not logged in on tab 0 or 1, it hides the current page, shows the login page with
        // the matching entry type and records the index, so the next call hides the right slot.
        if (index == 0 || index == 1)
        {
            //判断是否登录
            if (!ProxyPlayer.Instance.IsLogin)
            {
                _pageObjects[_currentDisplayIndex]?.SetActive(false);
                ShowLoginPage(index == 0 ? LoginPageEnterType.MyAccountBtn : LoginPageEnterType.ReportBtn);
                _currentDisplayIndex = index;
                return;
            }
        }

        HideLoginPage();

        // Hides the previous page before switching; the first time a page is shown, its prefab
        // instance is created and stretched over the container.
        if (_pageObjects[_currentDisplayIndex] != null)
        {
            _pageObjects[_currentDisplayIndex].SetActive(false);
        }

        _currentDisplayIndex = index;
        if (_pageObjects[_currentDisplayIndex] == null)
        {
            _pageObjects[_currentDisplayIndex] = Instantiate(PrefabPages[_currentDisplayIndex], _subPageContainer.transform);
            _pageObjects[_currentDisplayIndex].GetComponent<RectTransform>().SetAnchor(AnchorPresets.StretchAll);
        }
        else
        {
            _pageObjects[_currentDisplayIndex].SetActive(true);
        }

        // OnShow and then UpdateView run on each show, whether the page instance is new or reused.
        _pageObjects[_currentDisplayIndex]?.GetComponent<SettingSubPage>().OnShow();
        _pageObjects[_currentDisplayIndex]?.GetComponent<SettingSubPage>().UpdateView();
    }

    void ShowLoginPage(LoginPageEnterType type)
    {
        _loginPage.GetComponent<SettingLoginPage>().EnterType = type;
        _loginPage.gameObject.SetActive(true);
    }

    void HideLoginPage()
    {
        _loginPage.gameObject.SetActive(false);
    }

    void ShowForbidSp(Callback callback)
    {
        // Shows the blocker and keeps the callback; a second call replaces the stored callback
        // without running the first.
        _forbidSp.gameObject.SetActive(true);
        _forbidCallback = callback;
    }

    void HideForbidSp()
    {
        // Runs the stored callback once, then hides the blocker.
        if (_forbidCallback != null)
        {
            _forbidCallback.Invoke();
            _forbidCallback = null;
        }

        _forbidSp.gameObject.SetActive(false);
    }

    void ShowSubmittingTip(Callback cancelCallback)
    {
        // Ignored while a tip is already showing, so the first cancel callback stays in place.
        if (!_submittingTip.gameObject.activeSelf)
        {
            _submittingTip.Show(cancelCallback);
        }
    }

    void HideSubmittingTip()
    {
        if (_submittingTip.gameObject.activeSelf)
        {
            _submittingTip.Hide();
        }
    }
}
