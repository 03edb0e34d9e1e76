/*
 * Shows a cancellable in-progress tip. Show stores an optional cancel callback and activates the
 * tip. The cancel button runs that callback and then hides the tip, and Hide drops the callback so
 * it cannot run again.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 授权中
/// </summary>
public class SubmittingTip : MonoBehaviour
{
    #region UI Field
    [SerializeField]
    private Button _submitCancelBtn;
    [SerializeField]
    private Text _Text;
    #endregion

    #region Data
    private Callback _cancelCallback;
    #endregion

    #region Unity lifecycle
    private void Awake()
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
        _submitCancelBtn.onClick.AddListener(OnSubmitCancelBtnClick);
    }

    private void RemoveEvents()
    {
        _submitCancelBtn.onClick.RemoveListener(OnSubmitCancelBtnClick);
    }
    #endregion

    #region Public methods
    /// <summary>
    /// The callback runs before Hide, because Hide clears it.
    /// </summary>
    public void OnSubmitCancelBtnClick ()
    {
        if (_cancelCallback != null)
        {
            _cancelCallback();
        }
        Hide();
    }

    /// <summary>
    /// A later Show replaces any earlier callback without calling it.
    /// </summary>
    public void Show (Callback cancelCallback)
    {
        _cancelCallback = cancelCallback;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Hiding from anywhere other than the cancel button drops the callback without calling it.
    /// </summary>
    public void Hide ()
    {
        gameObject.SetActive(false);
        if (_cancelCallback != null)
        {
            _cancelCallback = null;
        }
    }
    #endregion
}
