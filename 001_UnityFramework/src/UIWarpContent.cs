using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A scroll list of UIWarpContentItems made from an item prefab under the scroll view's content,
/// one per data entry. onInitializeItem fills an item for its Index; pages are viewPerLineCount
/// items wide and pageChangeHandler gets the page (from 1) the scroll position is on.
/// </summary>
public class UIWarpContent : MonoBehaviour
{
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private GameObject goItemPrefab;

    public int viewPerLineCount = 1;
    public Callback<UIWarpContentItem> onInitializeItem;
    public Callback<int> pageChangeHandler;

    private List<UIWarpContentItem> _items = new List<UIWarpContentItem>();
    private int _dataCount;
    private int _curPage;

    public void Init(int dataCount)
    {
        scrollRect.onValueChanged.RemoveListener(OnScroll);
        scrollRect.onValueChanged.AddListener(OnScroll);
        _curPage = 1;
        RefreshData(dataCount);
    }

    /// <summary>
    /// Shows dataCount entries and fills every item again.
    /// </summary>
    public void RefreshData(int dataCount)
    {
        _dataCount = dataCount;
        while (_items.Count > _dataCount)
        {
            UIWarpContentItem item = _items[_items.Count - 1];
            _items.RemoveAt(_items.Count - 1);
            Destroy(item.gameObject);
        }
        while (_items.Count < _dataCount)
        {
            _items.Add(CreateItem(_items.Count));
        }
        for (int i = 0; i < _items.Count; i++)
        {
            InitializeItem(_items[i], i);
        }
    }

    /// <summary>
    /// Fills every item again.
    /// </summary>
    public void RefreshData()
    {
        RefreshData(_dataCount);
    }

    /// <summary>
    /// Adds the entry at index (appended to the data) and refills the items from there on.
    /// </summary>
    public void AddItem(int index)
    {
        _dataCount++;
        _items.Add(CreateItem(_items.Count));
        for (int i = index; i < _items.Count; i++)
        {
            InitializeItem(_items[i], i);
        }
    }

    public int GetMaxPage()
    {
        return (_dataCount + viewPerLineCount - 1) / viewPerLineCount;
    }

    private UIWarpContentItem CreateItem(int index)
    {
        GameObject obj = Instantiate(goItemPrefab, scrollRect.content);
        obj.SetActive(true);
        return obj.GetComponent<UIWarpContentItem>();
    }

    private void InitializeItem(UIWarpContentItem item, int index)
    {
        item.Index = index;
        item.transform.SetSiblingIndex(index);
        if (onInitializeItem != null)
        {
            onInitializeItem(item);
        }
    }

    private void OnScroll(Vector2 position)
    {
        int maxPage = GetMaxPage();
        if (maxPage <= 1)
            return;
        float progress = scrollRect.horizontal ? position.x : 1 - position.y;
        int page = Mathf.Clamp(Mathf.RoundToInt(progress * (maxPage - 1)) + 1, 1, maxPage);
        if (page != _curPage)
        {
            _curPage = page;
            if (pageChangeHandler != null)
            {
                pageChangeHandler(page);
            }
        }
    }
}
