/*
 * Builds the store screen: rows of up to four items in a scroll view, plus an ad header when ads
 * exist. On each intent, InitList creates one MallLineContainer per row and gives it a slice of
 * ProxyStore's item list. MallLineItem views are borrowed from a pool only for rows in view and
 * returned when rows leave view. Store refreshes and alert requests arrive as BroadcastManager
 * messages, heard only between OnVisible and OnStop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIMall : UIBase
{
    private const ushort STROKE_SSM_TO_UI = 1308;
    private const ushort LOGIN_BACK = 3012;
    private const ushort UPDATE_ARCHIVE_DONE = 3036;

    [SerializeField] private GameObject PrefabMallLineContainer;
    [SerializeField] private GameObject PrefabMallLineItem;
    [SerializeField] private Image _bg;
    [SerializeField] private Image _title;
    [SerializeField] private Button _closeBtn;
    [SerializeField] private CoinItem _coinIcon;
    [SerializeField] private ScrollRect _contentScrollView;
    [SerializeField] private ScrollRectChildrenFilter _childrenFilter;
    [SerializeField] private Transform _listContainer;
    [SerializeField] private MainAdPage _mainAdPage;

    private LessonChoosePoolMgr _poolMgr;
    private LessonChoosePool _mallLinePool;
    private List<MallLineContainer> _containers = new List<MallLineContainer>();
    private bool _inited;
    /// <summary>
    /// Taken from the intent's "reset" extra. When true, closing the mall switches the UI root back
    /// to expand scale mode, which OnCreate may have reset.
    /// </summary>
    private bool resetRoot;

    /// <summary>
    /// Holds the views currently attached to containers, updated alongside each pool borrow and
    /// return in OnChildrenChange.
    /// </summary>
    private List<MallLineItem> _existItems = new List<MallLineItem>();

    public override void OnCreate()
    {
        base.OnCreate();
        if (UIRoot.Current.IsScaleModeExpand())
        {
            UIRoot.Current.ResetIScale();
        }
        _poolMgr = new LessonChoosePoolMgr();
        _mallLinePool = _poolMgr.CreateObjectPool("MallLine", PrefabMallLineItem);
    }

    public override void OnStop()
    {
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
        if (_poolMgr != null)
        {
            _poolMgr.Dispose();
            _poolMgr = null;
        }
        base.OnDestroy();
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        // The pattern match leaves resetRoot unchanged when the extra is missing or is not a bool.
        if (intent.GetExtra("reset") is bool reset)
        {
            resetRoot = reset;
        }
        InitList();
        UpdateList();
    }

    private void InitList()
    {
        List<StoreItemData> itemDatas = ProxyStore.Instance.StoreData.storeItemList;
        int lineCount;
        // Ceiling division into rows of four. For example, 10 items give 10 / 4 = 2 full rows plus
        // one partial row, so 3 rows.
        if (itemDatas.Count % 4 == 0)
        {
            lineCount = itemDatas.Count / 4;
        }
        else
        {
            lineCount = itemDatas.Count / 4 + 1;
        }
        for (int i = 0; i < lineCount; i++)
        {
            MallLineContainer line = Instantiate(this.PrefabMallLineContainer, this._listContainer).GetComponent<MallLineContainer>();
            int cnt = 4;
            // The last row takes the remainder. With 10 items, row 2 gives 2*4+4 = 12 > 10, so cnt
            // = 10 - 8 = 2 and GetRange(8, 2) is used.
            if (i * 4 + 4 > itemDatas.Count)
            {
                cnt = itemDatas.Count - i * 4;
            }
            else
            {
                cnt = 4;
            }

            List<StoreItemData> datas = itemDatas.GetRange(i * 4, cnt);
            line.SetStoreItemDatas(datas);
            _containers.Add(line);
        }
        
        
        // The layout is rebuilt immediately so the new containers have positions before the filter
        // decides which are visible. The first pool borrow is then made by hand instead of waiting
        // for a change event.
        LayoutRebuilder.ForceRebuildLayoutImmediate(this._contentScrollView.content);
        List<GameObject> _childrenInView, _childrenOutofView;
        _childrenFilter.GetChildrenInView(out _childrenInView, out _childrenOutofView);
        this.OnChildrenChange(_childrenInView, _childrenOutofView);
    }

    private void UpdateList()
    {
        // The ad header is shown only for a non-empty list; a null or empty list hides it.
        if (ProxyStore.Instance.StoreData.headAdList != null && ProxyStore.Instance.StoreData.headAdList.Count > 0)
        {
            _mainAdPage.gameObject.SetActive(true);
            _mainAdPage.SetAdDatas(ProxyStore.Instance.StoreData.headAdList);
        }
        else
        {
            _mainAdPage.gameObject.SetActive(false);
        }
        
        List<StoreItemData> itemDatas = ProxyStore.Instance.StoreData.storeItemList;
        // Rows are re-sliced with the same rule as InitList. Containers that already hold a view
        // push the new data straight into it; the others keep the data until a view is attached.
        for (int i = 0; i < _containers.Count; i++)
        {
            int cnt = 4;
            if (i * 4 + 4 > itemDatas.Count)
            {
                cnt = itemDatas.Count - i * 4;
            }
            else
            {
                cnt = 4;
            }

            List<StoreItemData> datas = itemDatas.GetRange(i * 4, cnt);
            _containers[i].SetStoreItemDatas(datas);
        }
    }

    /// <summary>
    /// Paired with RemoveEvents in OnStop and OnDestroy, so the screen ignores broadcasts and
    /// clicks while it is stopped.
    /// </summary>
    private void AddEvents()
    {
        _closeBtn.onClick.AddListener(OnCloseBtnClick);
        _childrenFilter.AddChildrenChangeHandler(OnChildrenChange);
        BroadcastManager.AddListener<string,object,object>(STROKE_SSM_TO_UI, OnCustomEvent);
        BroadcastManager.AddListener<bool>(LOGIN_BACK, OnLoginDone);
        BroadcastManager.AddListener<bool>(UPDATE_ARCHIVE_DONE, OnUpdateArchiveResult);
    }

    private void RemoveEvents()
    {
        _closeBtn.onClick.RemoveListener(OnCloseBtnClick);
        _childrenFilter.RemoveChildrenChangeHandler(OnChildrenChange);
        BroadcastManager.RemoveListener<string,object,object>(STROKE_SSM_TO_UI, OnCustomEvent);
        BroadcastManager.RemoveListener<bool>(LOGIN_BACK, OnLoginDone);
        BroadcastManager.RemoveListener<bool>(UPDATE_ARCHIVE_DONE, OnUpdateArchiveResult);
    }
    
    /// <summary>
    /// A successful login re-requests store info from ProxyStore, and a failed login is ignored;
    /// OnUpdateArchiveResult does the same for archive updates.
    /// </summary>
    private void OnLoginDone(bool result)
    {
        if (result)
        {
            ProxyStore.Instance.GetStoreInfo();
        }
    }

    private void OnUpdateArchiveResult(bool result)
    {
        if (result)
        {
            ProxyStore.Instance.GetStoreInfo();
        }
    }
    
    /// <summary>
    /// Views are returned first and borrowed second, so a row leaving view frees a view that an
    /// entering row can reuse in the same call. Only rows without a view borrow, and only rows
    /// holding one return, so repeated notifications never attach two views to one row.
    /// </summary>
    private void OnChildrenChange(List<GameObject> childrenInView, List<GameObject> childrenOutofView)
    {
        for (int i = 0; i < childrenOutofView.Count; i++)
        {
            var poolObj = childrenOutofView[i].GetComponent<MallLineContainer>();
            if (poolObj != null && poolObj.ContainsMallLineItem())
            {
                MallLineItem item_View = poolObj.ReturnMallLineItem();
                _existItems.Remove(item_View);
                _mallLinePool.ReturnToPool(item_View.gameObject);
            }
        }

        for (int i = 0; i < childrenInView.Count; i++)
        {
            var poolObj = childrenInView[i].GetComponent<MallLineContainer>();
            if (poolObj != null && !poolObj.ContainsMallLineItem())
            {
                GameObject obj = _mallLinePool.GetFromPool();
                MallLineItem item_View = obj.GetComponent<MallLineItem>();
                _existItems.Add(item_View);
                poolObj.SetGameObject(item_View);
            }
        }
    }

    private void OnCloseBtnClick()
    {
        if (resetRoot)
        {
            UIRoot.Current.SetScaleModeExpand();
        }        
        UIManager.Instance.CloseUI(this);
    }
    
    private void OnCustomEvent(string name, object arg1, object arg2)
    {
        XMDebug.Log("OnCustomEvent  _handelAble"+ _handelAble);
        if (name == "GetStoreInfoBack")
        {
            UpdateList();
        }else if (name == "ExchangeSuccess")
        {
            // ExchangeSuccess and OpenAlert are ignored while _handelAble is false, but
            // GetStoreInfoBack always refreshes the list.
            if (!_handelAble)
            {
                return;
            }
            // ExchangeSuccess carries the dress id in arg1. OpenAlert, as sent by MallItem,
            // carries the type in arg1 and the dress id in arg2. Both ids are parsed from their
            // string forms.
            int dressId = int.Parse(arg1.ToString());
            OpenAlert("success",dressId,"shop");
        }else if (name == "OpenAlert")
        {
            if (!_handelAble)
            {
                return;
            }
            string type = arg1.ToString();
            int dressId = int.Parse(arg2.ToString());
            OpenAlert(type,dressId,"shop");
        }
        
    }

    public override void OnBackPressed()
    {
        OnCloseBtnClick();
    }

    /// <summary>
    /// Opens the StoreAlert UI with the type, item id and source, plus SuccessCallback and
    /// StudyCallback for that UI to invoke.
    /// </summary>
    private void OpenAlert(string type, int dressId, string source)
    {
        var intent = new UIIntent(EUITYPE.StoreAlert);
        intent.LoadDoneCallback=delegate (UIBase uibase) 
        {

        };
        intent.PutExtra("type", type);
        intent.PutExtra("storeId", dressId);
        intent.PutExtra("source", source);
        intent.PutExtra("successCallback", new Callback<int>(SuccessCallback));
        intent.PutExtra("studyCallback", new Callback(StudyCallback));
        UIManager.Instance.OpenUI(intent);
    }

    /// <summary>
    /// Shows a simple loading indicator, refreshes store data, then opens the head-dress screen at
    /// page index 2. The indicator completes and a sound plays only after that screen has finished
    /// loading.
    /// </summary>
    private void SuccessCallback(int dressId)
    {
        ProgressableCommandBase loadingCommand = LoadingManager.Instance.Show(LoadingType.SIMPLE);
        ProxyStore.Instance.GetStoreInfo(() =>
        {
            var intent = new UIIntent(EUITYPE.MyHeadDress);
            intent.PutExtra("pageIndex", 2);
            intent.LoadDoneCallback = delegate(UIBase uibase)
            {
                loadingCommand.Complete();
                AudioManager.Instance.PlaySound("audio/task", "Task_HeadDress");
            };
            UIManager.Instance.OpenUI(intent);
        });
    }

    private void StudyCallback()
    {
        UIManager.Instance.CloseUI(EUITYPE.Task);
        UIManager.Instance.CloseUI(this);
    }
}
