/*
 * Shows a help button. A click broadcasts an EXE_FUNCTION command named ShowSettingTip that
 * carries a SettingTipInfo with the tip text configured in the inspector and this icon's
 * RectTransform as the anchor. Listeners are added in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
/// <summary>
/// 帮助图标
/// </summary>
public class HelpIcon : MonoBehaviour
{
    #region UI Field
    [SerializeField]
    private Button _selfBtn;                            // 整块按钮
    [SerializeField]
    private string _tipContent;                           // 帮助的内容
    [SerializeField]
    private PopupDirect _direct;                            // 弹出方向
    #endregion

    #region Unity lifecycle
    private void Start()
    {
        InitView();
        AddEvents();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }
    #endregion

    #region Private methods
    private void InitView()
    {
    }
    private void UpdateView()
    {
    }
    #endregion

    #region virtual mothods
    private void AddEvents()
    {
        _selfBtn.onClick.AddListener(OnThisClick);
    }

    private void RemoveEvents()
    {
        _selfBtn.onClick.RemoveListener(OnThisClick);
    }
    #endregion

    #region event
    private void OnThisClick ()
    {
        ShowTip();
    }
    #endregion

    #region Public methods
    private void ShowTip ()
    {
        // A new info object is built on every click, so each broadcast carries the current text
        // and transform.
        SettingTipInfo finfo = new SettingTipInfo();
        finfo.content = _tipContent;
        // The as cast gives null if this object has a plain Transform rather than a RectTransform.
        finfo.target = transform as RectTransform;
        // The command id is cast to ushort to match the Broadcast signature. The final argument is
        // passed as null.
        BroadcastManager.Broadcast<string,object,object>((ushort)XMCommand.EXE_FUNCTION, "ShowSettingTip", finfo, null);
    }
    #endregion
}
