/*
 * Exchange success window driven by UIManager through UIBase lifecycle overrides. Listeners for
 * the close, OK and study buttons are added on creation and when the window becomes visible again,
 * and removed when it is covered or destroyed, so each handler is attached only while the window
 * is in front. UpdateView runs after creation and after each intent. The back key closes the
 * window through UIManager.Instance.CloseUI.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIStoreExchangeSuccess : UIBase
{
    [SerializeField] private Text _titleLabel;
    [SerializeField] private Image _itemImg;
    [SerializeField] private Image _moneyImg;
    [SerializeField] private Text _moneyLabel;
    [SerializeField] private Button _closeBtn;
    [SerializeField] private Button _okBtn;
    [SerializeField] private Button _studyBtn;

    public UIStoreExchangeSuccess()
    {
    }
    
    //facaded 
    public override void OnCreate()
    {
        base.OnCreate();
        AddEvents();
        UpdateView();
    }

    //covered
    public override void OnStop()
    {
        RemoveEvents();
        base.OnStop();
    }

    //from covered to visible
    public override void OnVisible()
    {
        base.OnVisible();
        AddEvents();
    }

    //destroyed
    public override void OnDestroy()
    {
        RemoveEvents();
        base.OnDestroy();
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        // The base handles the intent before UpdateView refreshes the view.
        base.GetIntentHandle(intent);
        UpdateView();
    }

    private void UpdateView()
    {
    }

    private void AddEvents()
    {
        _closeBtn.onClick.AddListener(OnCloseBtnClick);
        _okBtn.onClick.AddListener(OnOkBtnClick);
        _studyBtn.onClick.AddListener(OnStudyBtnClick);
    }

    private void RemoveEvents()
    {
        _closeBtn.onClick.RemoveListener(OnCloseBtnClick);
        _okBtn.onClick.RemoveListener(OnOkBtnClick);
        _studyBtn.onClick.RemoveListener(OnStudyBtnClick);
    }

    private void OnCloseBtnClick()
    {
    }

    private void OnOkBtnClick()
    {
    }

    private void OnStudyBtnClick()
    {
    }

    public override void OnBackPressed()
    {
        UIManager.Instance.CloseUI(this);
    }
}
