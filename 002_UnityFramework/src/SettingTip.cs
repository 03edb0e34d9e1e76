/*
 * Shows a help tip popup. ShowAt remembers the current parent and the target, then activates and
 * places the tip from the given position. It writes the text into both the top and bottom labels
 * and chooses the pointing direction through a direct controller. Hide puts the tip back under its
 * remembered parent, deactivates it and clears both labels.
 */
using UnityEngine;
using UnityEngine.UI;

public enum PopupDirect
{
    BOTTOM,
    UPPER
}
/// <summary>
/// 帮助tip
/// </summary>
public class SettingTip : MonoBehaviour
{
    #region UI Field
    [SerializeField]
    private Image _bg;
    [SerializeField]
    private Image _bgBottom;
    [SerializeField]
    private Text _topContentLabel;
    [SerializeField]
    private Text _bottomContentLabel;
    #endregion

    #region Data
    private Transform _owner;
    private Transform _oriParent;
    private Controller _directController;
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
    private void InitView ()
    {
        _directController = ControllerUtil.GetController(transform, "direct");
    }
    private void UpdateView ()
    {
    }
    private void AddEvents()
    {
    }

    private void RemoveEvents()
    {
    }
    #endregion


    #region Public methods
    public void ShowAt (Transform target, string content, Vector3 position)
    {
        // The parent is remembered so Hide can restore it if a caller reparents the tip while it
        // is shown.
        _oriParent = transform.parent;
        _owner = target;
        gameObject.SetActive(true);
        // Example: with position (-200, 50) and height 100, x is 140 and y is -(50 - 50) = 0.
        float x = Mathf.Abs(position.x) - 60;
        float y = -(position.y - (transform as RectTransform).rect.height / 2);
        transform.localPosition = new Vector3(x, y, 0);
        _topContentLabel.text = content;
        // Both labels get the text, so either direction shows it.
        _bottomContentLabel.text = content;

        float h = (transform as RectTransform).rect.height / 2;

        // The y value is compared with half the tip's height. In the example, 50 <= 50, so the tip
        // points to the bottom.
        if (position.y <= h)
        {
            SetDirect(PopupDirect.BOTTOM);
        }
        else
        {
            SetDirect(PopupDirect.UPPER);
        }
    }

    public void SetDirect (PopupDirect direct)
    {
        // BOTTOM maps to the bottom state and UPPER maps to the top state.
        _directController.SetSelectedState(direct == PopupDirect.BOTTOM ? "bottom" : "top");
    }

    public void Hide ()
    {
        // Returns the tip to its original parent while keeping local values.
        transform.SetParent(_oriParent, false);
        gameObject.SetActive(false);
        _topContentLabel.text = "";
        _bottomContentLabel.text = "";
    }
    #endregion
}
