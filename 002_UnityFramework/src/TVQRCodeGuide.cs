/*
 * Dismissible guide panel: its close button, bound in OnVisible and unbound in OnDestroy, and the
 * back key both ask UIManager to close it.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityFramework;

public class TVQRCodeGuide : UIBase
{
    [SerializeField]
    private Button closeBtn;
    
    public override void OnVisible()
    {
        closeBtn.onClick.AddListener(Close);
    }

    public override void OnDestroy()
    {
        closeBtn.onClick.RemoveListener(Close);
        base.OnDestroy();
    }

    public override void OnBackPressed()
    {
        Close();
    }

    private void Close()
    {
       UIManager.Instance.CloseUI(this);
    }
}
