using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolling picture-book shelves. Each theme has its own content under the ScrollRect, holding
/// only enough shelves to fill the view plus one; on scroll the shelves are re-indexed, which moves
/// them and refills their items through onInitializeItem. Switching themes swaps the content and
/// keeps each theme's scroll state.
/// </summary>
public class UIPictureBookContent : MonoBehaviour
{
    private class ContentInfo
    {
        public RectTransform content;
        public List<PictureBookShelfItem> shelves = new List<PictureBookShelfItem>();
        public int dataCount;
        public int firstShelfIndex;
    }

    [SerializeField]
    private ScrollRect _scrollRect;

    [SerializeField]
    private PictureBookShelfItem _shelfPrefab;

    [SerializeField]
    private int _itemCountPerShelf = 4;

    /// <summary>
    /// 货架间距
    /// </summary>
    [SerializeField]
    private float _shelfHeight = 300;

    /// <summary>
    /// 推荐标签图片，按 RecommendInfo.ERECOMMENDTYPE 的值排列
    /// </summary>
    [SerializeField]
    private Sprite[] _tagSprites;

    public Callback<PictureBookListItem> onInitializeItem;
    public Callback<Vector3> onContentMove;

    private ContentInfo _current;
    private Dictionary<string, ContentInfo> _contentInfos = new Dictionary<string, ContentInfo>();

    public RectTransform content
    {
        get { return _scrollRect.content; }
    }

    public int ItemCountPerShelf
    {
        get { return _itemCountPerShelf; }
    }

    public int DataCount
    {
        get { return _current.dataCount; }
    }

    private void Awake()
    {
        _scrollRect.onValueChanged.AddListener(OnScroll);
    }

    private void OnDestroy()
    {
        _scrollRect.onValueChanged.RemoveListener(OnScroll);
        _contentInfos = null;
        _current = null;
    }

    /// <summary>
    /// Fills the ScrollRect's own content with the first list; it is kept under a title only once
    /// SaveContentInfo names it.
    /// </summary>
    public void Init(int dataCount)
    {
        _current = new ContentInfo();
        _current.content = _scrollRect.content;
        BuildShelves(_current, dataCount);
        ShowFrom(0);
    }

    public void SaveContentInfo(string title)
    {
        _contentInfos[title] = _current;
    }

    public bool IsContentInfoExit(string title)
    {
        return _contentInfos.ContainsKey(title);
    }

    /// <summary>
    /// Builds a hidden content for the theme, laid out like the ScrollRect's content; its shelves
    /// are filled when SetToggleContent shows it.
    /// </summary>
    public void AddListContent(int dataCount, string title)
    {
        RectTransform template = _scrollRect.content;
        RectTransform newContent = new GameObject(title, typeof(RectTransform)).GetComponent<RectTransform>();
        newContent.SetParent(template.parent, false);
        newContent.anchorMin = template.anchorMin;
        newContent.anchorMax = template.anchorMax;
        newContent.pivot = template.pivot;
        newContent.anchoredPosition = Vector2.zero;
        newContent.gameObject.SetActive(false);

        ContentInfo info = new ContentInfo();
        info.content = newContent;
        BuildShelves(info, dataCount);
        _contentInfos.Add(title, info);
    }

    /// <summary>
    /// Shows the theme's content where it was last left; its items refill from the current data.
    /// </summary>
    public void SetToggleContent(string title, int dataCount)
    {
        ContentInfo info = _contentInfos[title];
        _current.content.gameObject.SetActive(false);
        _current = info;
        _current.dataCount = dataCount;
        _scrollRect.content = _current.content;
        _current.content.gameObject.SetActive(true);
        ShowFrom(_current.firstShelfIndex);
        onContentMove?.Invoke(_current.content.localPosition);
    }

    /// <summary>
    /// Refills the shown items from the current data without moving the shelves.
    /// </summary>
    public void RefreshData()
    {
        foreach (PictureBookShelfItem shelf in _current.shelves)
        {
            shelf.Refresh();
        }
    }

    public void RefreshTextureShow(int bookId)
    {
        foreach (PictureBookShelfItem shelf in _current.shelves)
        {
            shelf.RefreshItemCoverTexture(bookId);
        }
    }

    /// <summary>
    /// Null when no sprite is set for the type; the item then hides its tag.
    /// </summary>
    public Sprite GetTagSprite(RecommendInfo.ERECOMMENDTYPE type)
    {
        int index = (int)type;
        if (index < _tagSprites.Length)
        {
            return _tagSprites[index];
        }
        return null;
    }

    /// <summary>
    /// Shelves stack downward from the content's top, one shelf height apart.
    /// </summary>
    public Vector3 GetLocalPositionByIndex(int index)
    {
        return new Vector3(0, -_shelfHeight * index, 0);
    }

    /// <summary>
    /// Sizes the content for every shelf the data needs, but creates only as many as the view
    /// shows plus one. For example 10 books at 4 per shelf need 3 shelves.
    /// </summary>
    private void BuildShelves(ContentInfo info, int dataCount)
    {
        info.dataCount = dataCount;
        int shelfCount = (dataCount + _itemCountPerShelf - 1) / _itemCountPerShelf;
        info.content.sizeDelta = new Vector2(info.content.sizeDelta.x, shelfCount * _shelfHeight);

        float viewHeight = ((RectTransform)_scrollRect.transform).sizeDelta.y;
        int showCount = Mathf.Min(shelfCount, Mathf.CeilToInt(viewHeight / _shelfHeight) + 1);
        for (int i = 0; i < showCount; i++)
        {
            PictureBookShelfItem shelf = Instantiate(_shelfPrefab, info.content, false);
            shelf.Content = this;
            shelf.gameObject.SetActive(true);
            info.shelves.Add(shelf);
        }
    }

    private void ShowFrom(int firstShelfIndex)
    {
        _current.firstShelfIndex = firstShelfIndex;
        for (int i = 0; i < _current.shelves.Count; i++)
        {
            _current.shelves[i].Index = firstShelfIndex + i;
        }
    }

    /// <summary>
    /// The first shown shelf is the one at the top of the view, held back so the last shelves
    /// still fill the view at the bottom.
    /// </summary>
    private void OnScroll(Vector2 value)
    {
        onContentMove?.Invoke(_current.content.localPosition);

        int shelfCount = (_current.dataCount + _itemCountPerShelf - 1) / _itemCountPerShelf;
        int maxFirst = Mathf.Max(0, shelfCount - _current.shelves.Count);
        int first = Mathf.Clamp(Mathf.FloorToInt(_current.content.anchoredPosition.y / _shelfHeight), 0, maxFirst);
        if (first != _current.firstShelfIndex)
        {
            ShowFrom(first);
        }
    }
}
