/*
 * Exchange success alert driven by UIManager through UIBase lifecycle overrides. The go and close
 * button listeners are attached on creation and when the alert becomes visible again, and removed
 * when it is covered or destroyed. UpdateView runs after creation and after each new intent. The
 * close button and the back key both close the alert through UIManager.Instance.CloseUI.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIStoreExchangeSuccessAlert : UIBase
{
    [SerializeField] private Text _titleLabel;
    [SerializeField] private Image _itemImage;
    [SerializeField] private Button _goBtn;
    [SerializeField] private Button _closeBtn;

    public UIStoreExchangeSuccessAlert()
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
        // Listeners are removed before base.OnStop, the reverse of OnCreate's order.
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
        base.GetIntentHandle(intent);
        UpdateView();
    }

    private void UpdateView()
    {
    }

    private void AddEvents()
    {
        _goBtn.onClick.AddListener(OnGoBtnClick);
        _closeBtn.onClick.AddListener(OnCloseBtnClick);
    }

    private void RemoveEvents()
    {
        _goBtn.onClick.RemoveListener(OnGoBtnClick);
        _closeBtn.onClick.RemoveListener(OnCloseBtnClick);
    }

    private void OnGoBtnClick()
    {
    }

    private void OnCloseBtnClick()
    {
        UIManager.Instance.CloseUI(this);
    }

    public override void OnBackPressed()
    {
        UIManager.Instance.CloseUI(this);
    }
}
