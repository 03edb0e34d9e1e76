/*
 * A scroll-list cell that shows one avatar head by id with a selection mark; clicking it
 * broadcasts the head id as "SelectMHDHead". SetHeadData stores the values and redraws at once,
 * and the click listener is added in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class MHDHeadItem : UIWarpContentItem
{
    [SerializeField]
    private Image _itemBg;

    [SerializeField]
    private Image _selected;

    [SerializeField]
    private UserHead _headIcon;

    [SerializeField]
    private Button _headBtn;

    private int _index;
    private int _headId;
    private bool _isSelected = false;

    public MHDHeadItem() : base()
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
        _headIcon.SetHeadId(_headId);
        // The mark is set both ways, so a cell that was selected before and then gets new data
        // loses the old mark.
        if (_isSelected)
        {
            _selected.gameObject.SetActive(true);
        }
        else
        {
            _selected.gameObject.SetActive(false);
        }
    }

    private void AddEvents()
    {
        _headBtn.onClick.AddListener(OnHeadClick);
    }

    private void RemoveEvents()
    {
        _headBtn.onClick.RemoveListener(OnHeadClick);
    }

    private void OnHeadClick()
    {
        BroadcastManager.Broadcast<string, object, object>(1308, "SelectMHDHead", _headId, null);
    }


    public void SetHeadData(int index, int headId, bool isSelected)
    {
        _index = index;
        _isSelected = isSelected;
        _headId = headId;
        UpdateView();
    }

    public void SetTVFocusScrollRect(ScrollRect rect)
    {
        // Throws if the button has no FocusItemForScroller, since GetComponent then returns null.
        _headBtn.GetComponent<FocusItemForScroller>().SetBelongScrollRect(rect);
    }
}
