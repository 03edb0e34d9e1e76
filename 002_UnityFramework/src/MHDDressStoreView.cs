/*
 * Shows the exchangeable head dresses beside a preview head, and lets the user either wear an
 * already exchanged dress or start an exchange for one. The parent passes the item list through
 * SetDressList and then calls UpdateView, which builds the warp list once and only refreshes it
 * after that; DressStoreItemRenderer fills each cell from _storeDatas. The current pick lives in
 * _selectedDressId, which the "SelectMHDDressStore" broadcast sets and the renderer, the preview
 * and the confirm handler all read. An exchange is confirmed in the StoreAlert UI, and its success
 * callback, like the "ExchangeSuccess" broadcast, ends in SuccessCallback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// 兑换装扮视图
/// </summary>
public class MHDDressStoreView : MonoBehaviour
{
    [SerializeField]
    private UserHead _userHead;
    [SerializeField]
    private UIWarpContent _dressStoreListScroll;
    [SerializeField]
    private Button _confirmBtn;
    
    /// <summary>
    /// Item list from SetDressList. It stays null until then, which makes UpdateView return early.
    /// OnConfirmClick replaces it with ProxyStore's list whenever that store data exists.
    /// </summary>
    private List<StoreItemData> _storeDatas;
    
    /// <summary>
    /// After the first successful build of the list, this makes UpdateView call RefreshData instead
    /// of Init.
    /// </summary>
    private bool _inited = false;
    /// <summary>
    /// Dress id of the highlighted item. It starts at 0 and takes the user's worn dress whenever
    /// that is above 0.
    /// </summary>
    private int _selectedDressId;

    void Awake()
    {
        InitView();
        // Listeners are added in Awake and removed in OnDestroy, so they stay registered for the
        // object's whole life, not only while its tab is shown.
        AddEvents();
    }

    void Start()
    {

    }

    void OnDestroy()
    {
        RemoveEvents();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void InitView()
    {
    }

    /// <summary>
    /// 更新界面
    /// </summary>
    public void UpdateView()
    {
        UserAccountInfo userInfo = ProxyPlayer.Instance.UserAccountInfo;
        // A worn dress of 0 or less leaves the current selection untouched.
        if (userInfo.GameInfo.HeadDress > 0) {
            _selectedDressId = userInfo.GameInfo.HeadDress;
        }

        // Nothing is built before SetDressList has supplied data.
        if (_dressStoreListScroll == null || _storeDatas == null) {
            return;
        }

        if (!_inited) {
            // The row count is the smaller of the item count and the dress sprite count, so no row
            // is made for an item without a sprite. For example, 12 items and 10 sprites give 10
            // rows.
            _dressStoreListScroll.Init((_storeDatas.Count <= _userHead._dressSprites.Length) ? _storeDatas.Count : _userHead._dressSprites.Length);
            _inited = true;
        }
        else {
            _dressStoreListScroll.RefreshData((_storeDatas.Count <= _userHead._dressSprites.Length) ? _storeDatas.Count : _userHead._dressSprites.Length);
        }
        UpdateUserDressView();
    }

    #region 私有函数
    /// <summary>
    /// 添加事件
    /// </summary>
    private void AddEvents()
    {
        _confirmBtn.onClick.AddListener(OnConfirmClick);
        _dressStoreListScroll.onInitializeItem += DressStoreItemRenderer;
        BroadcastManager.AddListener<string, object, object>((ushort)VEventType.EVENT_CUSTOM, OnCustomEvent);
        // User-info and gold updates both rebuild the whole view through the same handler.
        BroadcastManager.AddListener((ushort)VEventType.EVENT_USER_INFO_UPDATE, OnUserInfoUpdsate);
        BroadcastManager.AddListener((ushort)VEventType.EVENT_UPDATE_GOLD, OnUserInfoUpdsate);
    }

    /// <summary>
    /// 移除事件
    /// </summary>
    private void RemoveEvents()
    {
        _confirmBtn.onClick.RemoveListener(OnConfirmClick);
        _dressStoreListScroll.onInitializeItem -= DressStoreItemRenderer;
        BroadcastManager.RemoveListener<string, object, object>((ushort)VEventType.EVENT_CUSTOM, OnCustomEvent);
        BroadcastManager.RemoveListener((ushort)VEventType.EVENT_USER_INFO_UPDATE, OnUserInfoUpdsate);
        BroadcastManager.RemoveListener((ushort)VEventType.EVENT_UPDATE_GOLD, OnUserInfoUpdsate);
    }

    private void OnConfirmClick()
    {
        if (!CmdNetStageWarring.CheckNetStage()) {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        UmengHandle.Instance.Event(UmengEvent.task_head_confirm, "兑换装扮");
        UserAccountInfo userInfo = ProxyPlayer.Instance.UserAccountInfo;
        StoreItemData storeItem = null;
        // Takes ProxyStore's current list when one exists, so the status and coin read below come
        // from that data rather than from the list given to SetDressList.
        if (ProxyStore.Instance.StoreData != null) {
            _storeDatas = ProxyStore.Instance.StoreData.storeItemList;
        }
        // Takes the first item whose dress equals the selection. If no item matches, the click
        // ends without any message.
        for (int i = 0; i < _storeDatas.Count; i++) {
            if (_storeDatas[i].dress == _selectedDressId) {
                storeItem = _storeDatas[i];
                break;
            }
        }
        if (storeItem == null) {
            return;
        }
        // By the status convention in UIMyHeadDress, 0 means not exchanged. Any higher status is
        // worn at once without an exchange.
        if (storeItem.status > 0) {
            ProxyStore.Instance.UseHeadWear(_selectedDressId);
            userInfo.GameInfo.HeadDress = _selectedDressId;
            Toast.Show("装扮成功");
        }
        else {
            // An unexchanged item with a coin price of 0 only gets a toast and cannot be
            // exchanged.
            if (storeItem.coin == 0) {
                Toast.Show("该商品为非兑换商品");
                return;
            }
            // Priced items open the StoreAlert dialog with type "confirm". The dress is worn only
            // later, in SuccessCallback.
            OpenAlert("confirm", storeItem.dress, "head");
        }
    }

    private void OnUserInfoUpdsate()
    {
        UpdateView();
    }

    private void OnCustomEvent(string eventName, object param1, object param2)
    {
        switch (eventName)
        {
            case "ExchangeSuccess":
                // Event parameters arrive as objects and are parsed from their string form, so a
                // non-numeric value makes int.Parse throw.
                int dressId = int.Parse(param1.ToString());
                SuccessCallback(dressId);
                break;
            case "MHDOpenAlert":
                string type = param1.ToString();
                // For this event, param1 carries the dialog type and param2 the dress id, which
                // OpenAlert sends on as "storeId".
                int storeId = int.Parse(param2.ToString());
                OpenAlert(type, storeId, "head");
                break;
            case "SelectMHDDressStore":
                _selectedDressId = int.Parse(param1.ToString());
                // RefreshData without a count redraws the existing cells, so the highlight moves
                // to the new selection.
                _dressStoreListScroll.RefreshData();
                UpdateUserDressView();
                break;
        }
    }

    public void SetDressList(List<StoreItemData> storeItemList)
    {
        _storeDatas = storeItemList;
    }

    /// <summary>
    /// cell.Index indexes _storeDatas, which holds because the row count never exceeds the list
    /// length. The highlight compares the selected and item dress ids as strings.
    /// </summary>
    private void DressStoreItemRenderer(UIWarpContentItem cell)
    {
        (cell as MHDDressStoreItem).SetStoreData(cell.Index, _storeDatas[cell.Index], _selectedDressId.ToString() == _storeDatas[cell.Index].dress.ToString());
    }

    private void OpenAlert(string type, int dressId, string source)
    {
        UIIntent intent = new UIIntent(EUITYPE.StoreAlert);
        intent.LoadDoneCallback = delegate (UIBase uibase) {

        };
        intent.PutExtra("type", type);
        intent.PutExtra("storeId", dressId);
        intent.PutExtra("source", source);
        // The dialog gets callbacks back into this view: SuccessCallback with the exchanged dress
        // id, and StudyCallback.
        intent.PutExtra("successTipType", 2);
        intent.PutExtra("successCallback", new Callback<int>(SuccessCallback));
        intent.PutExtra("studyCallback", new Callback(StudyCallback));
        UIManager.Instance.OpenUI(intent);
    }

    /// <summary>
    /// Wears the dress through ProxyStore.UseHeadWear, copies it into the local account info and
    /// redraws the preview.
    /// </summary>
    private void SuccessCallback(int dressId)
    {
        UserAccountInfo userInfo = ProxyPlayer.Instance.UserAccountInfo;
        ProxyStore.Instance.UseHeadWear(dressId);
        userInfo.GameInfo.HeadDress = dressId;
        Toast.Show("装扮成功");
        UpdateUserDressView();
    }

    /// <summary>
    /// Closes this head-dress window together with the Task and Mall windows.
    /// </summary>
    private void StudyCallback()
    {
        UIManager.Instance.CloseUI(EUITYPE.MyHeadDress);
        UIManager.Instance.CloseUI(EUITYPE.Task);
        UIManager.Instance.CloseUI(EUITYPE.Mall);
    }

    private void UpdateUserDressView()
    {
        UserAccountInfo userInfo = ProxyPlayer.Instance.UserAccountInfo;
        // UserIconId is held as a string and parsed here. The preview shows the saved head with
        // the selected dress, even one that is not yet confirmed.
        _userHead.SetHeadAndDressId(int.Parse(userInfo.UserIconId), _selectedDressId);
    }
    #endregion
}
