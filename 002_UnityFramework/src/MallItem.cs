/*
 * Shows one store item: its cost, hot and new badges, and dress image. It maps the item's
 * ownership and the player's coin total onto a three-state controller found under this transform.
 * Awake fetches that controller, so SetItemData, which stores the data and refreshes the view,
 * must not run before Awake. A click first passes a network check, then broadcasts an OpenAlert
 * request with the alert type and dress id for the mall screen to handle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class MallItem : MonoBehaviour
{
    private const ushort STROKE_SSM_TO_UI = 1308;
    
    [SerializeField]
    private Image _costBg;
    [SerializeField]
    private Image _costIcon;
    [SerializeField]
    private Text _costLabel;
    [SerializeField]
    private Image _haveCostIcon;
    [SerializeField]
    private Image _hot;
    [SerializeField]
    private Image _new;
    [SerializeField]
    private UserHead _mallItemImg;
    [SerializeField]
    private Button _mallBtn;
    private StoreItemData _itemData;
    private Controller _statusController;

    private void Awake()
    {
        _statusController = ControllerUtil.GetController(transform,"status");
    }

    void Start()
    {
        InitView();
        AddEvents();
    }

    void OnDestroy()
    {
        RemoveEvents();
    }

    private void InitView()
    {
    }
    
    private void UpdateView()
    {
        _costLabel.text = "X "+_itemData.coin;
        _hot.gameObject.SetActive(_itemData.isHot);
        _new.gameObject.SetActive(_itemData.isNew);
        _mallItemImg.SetHeadAndDressId(0, _itemData.dress);
        UserAccountInfo accountInfo= ProxyPlayer.Instance.UserAccountInfo;
        
        // A positive status or a zero price counts as already owned, and this is checked before
        // coins are compared. For example, a free item with 5 coins held shows haveGot, not
        // enough.
        if (_itemData.status > 0 || _itemData.coin == 0)
        {
            _statusController.SetSelectedState("haveGot");
        }
        else if (accountInfo.GameInfo.CoinTotal < _itemData.coin)
        {
            _statusController.SetSelectedState("notEnough");     
        }
        else
        {
            _statusController.SetSelectedState("enough");
        }
    }

    private void AddEvents()
    {
        _mallBtn.onClick.AddListener(OnItemClick);
    }

    private void RemoveEvents()
    {
        _mallBtn.onClick.RemoveListener(OnItemClick);
    }

    private void OnItemClick()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        UserAccountInfo accountInfo= ProxyPlayer.Instance.UserAccountInfo;
        // Uses the same ownership rule as UpdateView: owned or free items open the success alert,
        // and all others ask for confirmation.
        if (_itemData.coin == 0 || _itemData.status > 0)
        {
            OpenAlert("success");
        }
        else
        {
            OpenAlert("confirm");
        }
    }

    public void SetItemData(StoreItemData itemData)
    {
        _itemData = itemData;
        UpdateView();
    }

    public void SetTVFocusScrollRect(ScrollRect rect)
    {
        _mallBtn.GetComponent<FocusItemForScroller>().SetBelongScrollRect(rect);
    }
    
    private void OpenAlert(string type)
    {
        BroadcastManager.Broadcast<string, object, object>(STROKE_SSM_TO_UI, "OpenAlert",type, this._itemData.dress);
    }
}
