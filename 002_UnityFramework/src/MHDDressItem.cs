/*
 * A scroll-list cell that shows one dress by id with a selection mark and, when its button is
 * clicked, broadcasts the dress id under the "SelectMHDDress" name for whatever handles that
 * selection. The owner fills it through SetDressData, which redraws at once. The click listener is
 * attached in Start and detached in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class MHDDressItem : UIWarpContentItem
{
    [SerializeField]
    private Image _itemBg;

    [SerializeField]
    private Image _selected;

    [SerializeField]
    private UserHead _dressIcon;

    [SerializeField]
    private Button _dressBtn;

    private int _dressId;
    private int _index;
    private bool _isSelected = false;

    public MHDDressItem() : base()
    {
    }

    // Start is called before the first frame update
    void Start()
    {
        InitView();
        AddEvents();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }

    private void InitView()
    {

    }

    public void UpdateView()
    {
        // Redraws only from the stored fields, so it can be called again whenever they change.
        _dressIcon.SetDressId(_dressId);
        _selected.gameObject.SetActive(_isSelected);
    }

    private void AddEvents()
    {
        _dressBtn.onClick.AddListener(OnDressClick);
    }

    private void RemoveEvents()
    {
        _dressBtn.onClick.RemoveListener(OnDressClick);
    }

    private void OnDressClick()
    {
        BroadcastManager.Broadcast<string, object, object>(1308, "SelectMHDDress", _dressId, null);
    }

    public void SetDressData(int index, int dressId, bool isSelected)
    {
        _isSelected = isSelected;
        _index = index;
        _dressId = dressId;
        UpdateView();
    }

    public void SetTVFocusScrollRect(ScrollRect rect) {
        // The button must carry a FocusItemForScroller component, because GetComponent returns
        // null otherwise and the call then throws.
        _dressBtn.GetComponent<FocusItemForScroller>().SetBelongScrollRect(rect);
    }
}
