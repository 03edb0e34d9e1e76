/*
 * A shop cell for one dress: it shows the dress icon and price and switches a "status" controller
 * between owned, affordable and unaffordable states by comparing the price with the player's coin
 * total. The owner passes a StoreItemData through SetStoreData, which redraws at once, and a click
 * broadcasts the dress id as "SelectMHDDressStore". The status controller is looked up in Awake,
 * so it is ready before the first redraw. The click listener lives from Start to OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class MHDDressStoreItem : UIWarpContentItem
{
    [SerializeField]
    private Image _itemBg;

    [SerializeField]
    private Image _selected;

    [SerializeField]
    private UserHead _dressIcon;

    [SerializeField]
    private Image _costBg;

    [SerializeField]
    private Image _costIcon;

    [SerializeField]
    private Text _costLabel;

    [SerializeField]
    private Image _haveCostIcon;

    [SerializeField]
    private Button _storeBtn;

    private StoreItemData _storeItemData;

    private int _index;

    private Controller _statusController;

    private bool _isSelected = false;

    public MHDDressStoreItem() : base()
    {

    }

    protected override void Awake()
    {
        base.Awake();
        // UpdateView uses this controller on every redraw, so it is fetched here, before any data
        // can be set.
        _statusController = ControllerUtil.GetController(transform, "status");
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
        UserAccountInfo userAccountInfo = ProxyPlayer.Instance.UserAccountInfo;
        _dressIcon.SetDressId(_storeItemData.dress);
        _costLabel.text = "X " + _storeItemData.coin;

        // A free item (coin 0) counts as owned even when status is 0. Otherwise, with a price of
        // 50, a total of 30 shows notEnough, while 50 or more shows enough, since only a strictly
        // smaller total is short.
        if (_storeItemData.status > 0 || _storeItemData.coin == 0)
        {
            _statusController.SetSelectedState("haveGot");
        }
        else if (userAccountInfo.GameInfo.CoinTotal < _storeItemData.coin)
        {
            _statusController.SetSelectedState("notEnough");
        }
        else
        {
            _statusController.SetSelectedState("enough");
        }
        _selected.gameObject.SetActive(_isSelected);
    }

    private void AddEvents()
    {
        _storeBtn.onClick.AddListener(OnStoreClick);
    }

    private void RemoveEvents()
    {
        _storeBtn.onClick.RemoveListener(OnStoreClick);
    }

    private void OnStoreClick()
    {
        BroadcastManager.Broadcast<string, object, object>(1308, "SelectMHDDressStore", _storeItemData.dress, null);
    }


    /// <summary>
    /// storeItemData must not be null, because UpdateView reads its fields straight away.
    /// </summary>
    public void SetStoreData(int index, StoreItemData storeItemData, bool isSelected = false)
    {
        _isSelected = isSelected;
        _index = index;
        _storeItemData = storeItemData;
        UpdateView();
    }

    public void SetTVFocusScrollRect(ScrollRect rect)
    {
        _storeBtn.GetComponent<FocusItemForScroller>().SetBelongScrollRect(rect);
    }

    private void OpenAlert(string type) {
        BroadcastManager.Broadcast< string, object, object >(1308, "MHDOpenAlert", type, _storeItemData.dress);
    }
}
