/*
 * Hosts three tabbed pages in one UI window (default heads, dress exchange and owned dresses) and
 * feeds them store data. GetIntentHandle reads the opening options, turns on the starting toggle,
 * splits ProxyStore's item list by status, hands lists to the two dress pages and updates
 * whichever pages are active. Toggle changes show or hide the page with the same index, so
 * _toggles, _subViews and the toggle group's children must share the order 0 to 2. Custom
 * broadcasts reload store data, switch pages or close the window, and a successful archive update
 * triggers a store reload.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// 我的头像装扮
/// </summary>
public class UIMyHeadDress : UIBase
{
    [SerializeField]
    private Image _bg;
    [SerializeField]
    private Button _closeBtn;
    [SerializeField]
    private Toggle _toggle1;
    [SerializeField]
    private Toggle _toggle2;
    [SerializeField]
    private Toggle _toggle3;
    [SerializeField]
    private CoinItem _Coin;
    [SerializeField]
    private MHDHeadView _headView;
    [SerializeField]
    private MHDDressStoreView _dressStoreView;
    [SerializeField]
    private MHDDressView _dressView;
    [SerializeField]
    private Toggle[] _toggles;
    [SerializeField]
    private ToggleGroup _toggleGroup;

    /// <summary>
    /// Page objects in tab order: 0 head, 1 dress store, 2 owned dresses, matching the switch in
    /// SelectPage.
    /// </summary>
    private List<GameObject> _subViews;
    private List<Type> _viewTypes;
    private Callback _closeCallback;

    /// <summary>
    /// Items with status 0 go here and all others go to _myDressDatas. Both lists are rebuilt each
    /// time the store data is read.
    /// </summary>
    private List<StoreItemData> _storeDatas;
    private List<StoreItemData> _myDressDatas;

    /// <summary>
    /// Index of the page selected last.
    /// </summary>
    private int _curPageIndex = 0;

    public override void OnCreate()
    {
        base.OnCreate();

        // If the root is in expand scale mode, the scale is reset for this window. OnCloseClick
        // sets expand mode again only when the intent passed reset as true.
        if (UIRoot.Current.IsScaleModeExpand()) {
            UIRoot.Current.ResetIScale();
        }

        _viewTypes = new List<Type>();
        _viewTypes.Add(typeof(MHDHeadView));
        _viewTypes.Add(typeof(MHDDressStoreView));
        _viewTypes.Add(typeof(MHDDressView));
        _subViews = new List<GameObject>();
        _subViews.Add(_headView.gameObject);
        _subViews.Add(_dressStoreView.gameObject);
        _subViews.Add(_dressView.gameObject);
    }

    public override void OnStop()
    {
        // The close-button and broadcast listeners are added in OnVisible and removed here and
        // again in OnDestroy.
        RemoveEvents();
        base.OnStop();
    }

    public override void OnVisible()
    {
        base.OnVisible();
        AddEvents();
    }

    public override void OnDestroy()
    {
        RemoveEvents();
        base.OnDestroy();
    }

    private bool resetRoot;
    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);

        // The is-bool test guards the unboxing cast. A missing or non-bool value leaves resetRoot
        // as it was.
        if (intent.GetExtra("reset") is bool) {
            bool reset = (bool)intent.GetExtra("reset");
            resetRoot = reset;
        }

        if (intent.ExistExtra("callback")) {
            // The as-cast gives null for a value of another type, and OnCloseClick then skips the
            // call.
            _closeCallback = intent.GetExtra("callback") as Callback;
        }

        int index = 0;
        if (intent.ExistExtra("pageIndex")) {
            // The cast unboxes directly, so pageIndex must be stored as an int and be below the
            // toggle count.
            index = (int)intent.GetExtra("pageIndex");
        }

        // Opening with type "head" hides the second toggle and forces page 0.
        if (intent.ExistExtra("type") && (intent.GetExtra("type") as string) == "head") {
            _toggle2.gameObject.SetActive(false);
            index = 0;
        }

        // Turning a toggle on fires its onValueChanged handlers. Once the group's listeners are
        // attached, this selects that page through SelectPage.
        _toggles[index].isOn = true;

        // StoreData is read without a null check, so store info must be loaded before this window
        // opens.
        List<StoreItemData> storeItemList = ProxyStore.Instance.StoreData.storeItemList;
        _storeDatas = new List<StoreItemData>();
        _myDressDatas = new List<StoreItemData>();
        for (int i = 0; i < storeItemList.Count; i++) {
            if (storeItemList[i].status == 0)   //未兑换
            {
                _storeDatas.Add(storeItemList[i]);
            }
            else {
                _myDressDatas.Add(storeItemList[i]);
            }
        }
        // The store page gets the full list, not only the status-0 items. The owned page gets the
        // account's HaveHeadDress ids.
        _dressStoreView.SetDressList(storeItemList);
        _dressView.SetMyDressList(ProxyPlayer.Instance.UserAccountInfo.GameInfo.HaveHeadDress);
        UpdateView();
    }

    /// <summary>
    /// 更新界面显示
    /// </summary>
    private void UpdateView()
    {
        // Only pages active in the hierarchy are refreshed here. A hidden page updates when
        // SelectPage activates it.
        if (_headView.gameObject.activeInHierarchy) {
            _headView.UpdateView();
        }
        if (_dressStoreView.gameObject.activeInHierarchy) {
            _dressStoreView.UpdateView();
        }
        if (_dressView.gameObject.activeInHierarchy) {
            _dressView.UpdateView();
        }
    }

    #region 私有函数

    /// <summary>
    /// 添加事件
    /// </summary>
    private void AddEvents()
    {
        _closeBtn.onClick.AddListener(OnCloseClick);
        BroadcastManager.AddListener<string, object, object>((ushort)VEventType.EVENT_CUSTOM, OnCustomEvent);
        for (int i = 0; i < _toggleGroup.transform.childCount; i++) {
            Toggle toggle = _toggleGroup.transform.GetChild(i).GetComponent<Toggle>();
            // The for-loop variable is shared by every lambda, so each listener copies its own
            // index.
            int index = i;
            toggle.onValueChanged.AddListener((bool value) => {
                if (value) {
                    SelectPage(index);
                }
                else {
                    HidePage(index);
                }
            });
        }
        BroadcastManager.AddListener<bool>((ushort)VEventType.EVENT_UPDATE_ARCHIVE_RESULT, OnUpdateArchiveResult);
    }

    /// <summary>
    /// 移除事件
    /// </summary>
    private void RemoveEvents()
    {
        _closeBtn.onClick.RemoveListener(OnCloseClick);
        BroadcastManager.RemoveListener<string, object, object>((ushort)VEventType.EVENT_CUSTOM, OnCustomEvent);
        BroadcastManager.RemoveListener<bool>((ushort)VEventType.EVENT_UPDATE_ARCHIVE_RESULT, OnUpdateArchiveResult);
    }

    #region 切换页面
    private void SelectPage(int index)
    {
        _curPageIndex = index;
        // The selected tab's text turns white. HidePage gives a deselected tab the colour parsed
        // from the hex string.
        _toggles[index].GetComponentInChildren<Text>().color = Color.white;

        _subViews[index].SetActive(true);

        switch (index) {
            case 0:
                UmengHandle.Instance.Event(UmengEvent.task_head_tab, "默认头像");
                _subViews[index].GetComponent<MHDHeadView>().UpdateView();
                break;
            case 1:
                UmengHandle.Instance.Event(UmengEvent.task_head_tab, "兑换装扮");
                _subViews[index].GetComponent<MHDDressStoreView>().UpdateView();
                break;
            case 2:
                UmengHandle.Instance.Event(UmengEvent.task_head_tab, "已有装扮");
                _subViews[index].GetComponent<MHDDressView>().UpdateView();
                break;
        }
    }

    private void HidePage(int index)
    {
        Color color;
        ColorUtility.TryParseHtmlString("#D4721B", out color);
        _toggles[index].GetComponentInChildren<Text>().color = color;
        _subViews[index].SetActive(false);
    }
    #endregion

    private void OnCustomEvent(string eventName, object param1, object param2)
    {
        switch (eventName)
        {
            case "GetStoreInfoBack":
                // Repeats the split from GetIntentHandle with ProxyStore's current store data,
                // then updates the visible pages.
                List<StoreItemData> storeItemList = ProxyStore.Instance.StoreData.storeItemList;
                _storeDatas = new List<StoreItemData>();
                _myDressDatas = new List<StoreItemData>();
                for (int i = 0; i < storeItemList.Count; i++) {
                    if (storeItemList[i].status == 0)   //未兑换
                    {
                        _storeDatas.Add(storeItemList[i]);
                    }
                    else {
                        _myDressDatas.Add(storeItemList[i]);
                    }
                }
                _dressStoreView.SetDressList(storeItemList);
                _dressView.SetMyDressList(ProxyPlayer.Instance.UserAccountInfo.GameInfo.HaveHeadDress);
                UpdateView();
                break;
            case "RefreshList":
                // Only asks ProxyStore for store info. The lists are rebuilt when a
                // "GetStoreInfoBack" broadcast arrives.
                ProxyStore.Instance.GetStoreInfo();
                break;
            case "CloseMyHeadDress":
                UIManager.Instance.CloseUI(this);
                break;
            case "SwitchPage":
                // param1 must be a boxed int. Setting the toggle reaches SelectPage through its
                // listener.
                int pageIndex = (int)param1;
                _toggles[pageIndex].isOn = true;
                break;
        }
    }

    private void OnUpdateArchiveResult(bool result)
    {
        if (result) {
            Debug.Log("存档完成，刷新头像装扮页面");
            // A successful archive update becomes a "RefreshList" broadcast, which this same
            // window handles by requesting store info.
            BroadcastManager.Broadcast<string, object, object>((ushort)VEventType.EVENT_CUSTOM, "RefreshList", null, null);
        }
    }

    private void OnCloseClick()
    {
        // The caller's callback runs before the window closes, and expand scale returns only when
        // reset was passed as true.
        if (_closeCallback != null) {
            _closeCallback();
        }

        if (resetRoot) {
            UIRoot.Current.SetScaleModeExpand();
        }

        UIManager.Instance.CloseUI(this);
    }

    public override void OnBackPressed()
    {
        // The back key behaves exactly like the close button.
        OnCloseClick();
    }
    #endregion
}
