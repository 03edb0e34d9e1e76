/*
 * Dress store window driven by UIManager through UIBase lifecycle overrides. The close button
 * listener is added on creation and when the window becomes visible again, and removed when it is
 * covered or destroyed, so it stays attached only while the window is in front. UpdateView runs
 * after creation and after each intent. The close button and the back key both close the window
 * through UIManager.Instance.CloseUI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityFramework;

public class UIDressStore : UIBase
{
    [SerializeField] private GameObject _exchangePagePrefab;
    [SerializeField] private GameObject _entityPagePrefab;
    private List<Toggle> _toggleList;
    [SerializeField] private Button _closeBtn;
    [SerializeField] private Image _moneyIcon;
    [SerializeField] private Text _moneyLabel;

    public UIDressStore()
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
        base.GetIntentHandle(intent);
        UpdateView();
    }

    private void UpdateView()
    {
    }

    private void AddEvents()
    {
        _closeBtn.onClick.AddListener(OnCloseClick);
    }

    private void RemoveEvents()
    {
        _closeBtn.onClick.RemoveListener(OnCloseClick);
    }

    private void OnCloseClick()
    {
        UIManager.Instance.CloseUI(this);
    }

    public override void OnBackPressed()
    {
        UIManager.Instance.CloseUI(this);
    }
}
