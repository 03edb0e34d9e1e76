/*
 * Shows the discover page: a paged carousel of DiscoveryAd entries with one dot toggle per page,
 * above a vertical list of discovery items grouped three per row container. Start resets a stored
 * flag, creates an object pool for row items, hooks the carousel and scroll-filter events, then
 * builds both lists. All row containers are instantiated up front. The line items come from the
 * pool instead: they are attached only to containers the ScrollRectChildrenFilter reports as in
 * view, and returned when those rows scroll out.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DiscoverPage : SettingSubPage
{
    [SerializeField] private GameObject PrefabAdLineItem;
    [SerializeField] private GameObject PrefabAdLineContainer;
    [SerializeField] private GameObject PrefabDiscoverDot;

    [SerializeField] private ScrollRect _ScrollView;
    [SerializeField] private Transform _listContainer;

    [SerializeField] private ScrollRect _contentScrollView;
    [SerializeField] private ScrollRectChildrenFilter _childrenFilter;

    [SerializeField] private UIWarpContent _titleList;

    [SerializeField] private Transform _dotContainer;
    [SerializeField] private ToggleGroup _dotToggleGroup;

    private List<Toggle> _dotToggles = new List<Toggle>();
    private List<AdListLineContainer> _containers = new List<AdListLineContainer>();
    /// <summary>
    /// Tracks the line items currently taken from the pool and attached to a container.
    /// </summary>
    private List<AdListLineItem> _existItems = new List<AdListLineItem>();

    private List<DiscoveryInfo> _discoveryAd;
    private List<DiscoveryInfo> _discoveryContentList;
    private LessonChoosePoolMgr _poolMgr;
    private LessonChoosePool _adLinePool;
    private const string DiscoveryShowCelluarDataKey = "DiscoveryShowCelluarDataKey";

    private void Start()
    {
        InitView();
        AddEvents();
        InitList();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }

    private void InitView()
    {
        // Resets the stored flag to 0 every time this page starts and saves it at once.
        PlayerPrefs.SetInt(DiscoveryShowCelluarDataKey, 0);
        PlayerPrefs.Save();

        UIExtensionScript.HideScrollBar(_ScrollView);
        _poolMgr = new LessonChoosePoolMgr();
        _adLinePool = _poolMgr.CreateObjectPool("DiscoverPageAdLine", PrefabAdLineItem);
    }

    public override void UpdateView()
    {
    }

    private void AddEvents()
    {
        // Set here in AddEvents, which Start calls before InitList runs _titleList.Init.
        _titleList.viewPerLineCount = 4;
        _titleList.pageChangeHandler += PageChangeHandler;
        _titleList.onInitializeItem += TitleItemRenderer;
        _childrenFilter.AddChildrenChangeHandler(OnChildrenChange);
    }

    private void RemoveEvents()
    {
        _titleList.pageChangeHandler -= PageChangeHandler;
        _titleList.onInitializeItem -= TitleItemRenderer;
        _childrenFilter.RemoveChildrenChangeHandler(OnChildrenChange);
    }

    private void InitList()
    {

        _discoveryAd = ProxyNetData.Instance.DiscoveryAd;
        _titleList.Init(_discoveryAd.Count);

        int count = _titleList.GetMaxPage();

        for (int i = 0; i < count; i++)
        {
            var option = Instantiate(PrefabDiscoverDot, _dotContainer).GetComponent<Toggle>();
            option.group = _dotToggleGroup;
            _dotToggles.Add(option);
        }

        if (_dotToggles.Count >= 1)
        {
            _dotToggles[0].isOn = true;
        }
        _discoveryContentList = new List<DiscoveryInfo>();
        // Flattens every value list of DiscoveryValue into one sequence, in the enumeration order
        // of its entries.
        var infoList = ProxyNetData.Instance.DiscoveryValue.ToList();
        for (int i = 0; i < infoList.Count; i++)
        {
            _discoveryContentList.AddRange(infoList[i].Value);
        }

        // Ceiling division into rows of three. Seven items give 7 / 3 = 2 with remainder 1, so 3
        // containers. Six items give exactly 2, and an empty list gives none.
        int containerCount = 3;

        int containerAmount;
        if (_discoveryContentList.Count % containerCount == 0)
        {
            containerAmount = _discoveryContentList.Count / containerCount;
        }
        else
        {
            containerAmount = _discoveryContentList.Count / containerCount + 1;
        }

        for (int i = 0; i < containerAmount; i++)
        {

            var container = Instantiate(PrefabAdLineContainer, _listContainer).GetComponent<AdListLineContainer>();

            int itemCount = containerCount;
            // The last container takes the remainder. With 7 items, i = 2 starts at index 6, and 6
            // + 3 > 7, so itemCount becomes 1.
            if (i * containerCount + itemCount > _discoveryContentList.Count)
            {
                itemCount = _discoveryContentList.Count - i * containerCount;
            }

            var list = _discoveryContentList.GetRange(i * containerCount, itemCount);

            container.SetRecommandList(list);

            _containers.Add(container);
        }

        // Forces layout now so the filter measures real row positions in the initial in-view pass
        // below, without waiting for the next layout update.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_contentScrollView.content);

        List<GameObject> childrenInView;
        List<GameObject> childrenOutofView;
        _childrenFilter.GetChildrenInView(out childrenInView, out childrenOutofView);
        OnChildrenChange(childrenInView, childrenOutofView);
    }

    private void OnChildrenChange(List<GameObject> childrenInView, List<GameObject> childrenOutofView)
    {
        // Returns run before takes, so items freed by rows leaving the view can be reused for rows
        // entering it in the same call. Each container holds at most one pooled item.
        for (int i = 0; i < childrenOutofView.Count; i++)
        {
            var conatiner = childrenOutofView[i].GetComponent<AdListLineContainer>();

            if (conatiner != null && conatiner.ContainsItem())
            {
                var item = conatiner.ReturnItem();
                _existItems.Remove(item);

                _adLinePool.ReturnToPool(item.gameObject);
            }
        }

        for (int i = 0; i < childrenInView.Count; i++)
        {
            var conatiner = childrenInView[i].GetComponent<AdListLineContainer>();
            if (conatiner != null && !conatiner.ContainsItem())
            {
                AdListLineItem searchObject = _adLinePool.GetFromPool().GetComponent<AdListLineItem>();
                _existItems.Add(searchObject);
                conatiner.SetLineObject(searchObject);
            }
        }
    }

    private void TitleItemRenderer(UIWarpContentItem cell)
    {
        var item = cell as MainAdvItem;
        item.SetInfo(_discoveryAd[cell.Index]);
    }

    private void PageChangeHandler(int page)
    {
        // Pages count from 1: page 1 turns on the first dot, and the toggle group switches the
        // other dots off.
        _dotToggles[page - 1].isOn = true;
    }
}
