/*
 * Splits the children of a sibling ScrollRect's content into those overlapping the viewport,
 * widened by PrePixels on every side, and those outside it, then passes both lists to registered
 * handlers. A full pass records the first and last visible child indexes. On each scroll, only the
 * children just before and after that range and the first visible child are tested, so a full pass
 * runs only when the visible range changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 当前Viewport内的Item渲染处理
/// </summary>
public class ScrollRectChildrenFilter : MonoBehaviour
{
    // 内容和显示区域
    ScrollRect _scrollRect;

    List<GameObject> _childrenInView;
    List<GameObject> _childrenOutofView;

    /// <summary>
    /// Index of the first visible child from the last full pass; it starts at 0 before any pass.
    /// </summary>
    private int _startIndex;

    private int _endIndex;

    private Rect _contentBounds;

    private Rect _viewportBounds;

    /// <summary>
    /// Starts true, and the first full pass clears it, so the forced layout rebuild happens once.
    /// </summary>
    bool _layoutDirty = true;

    public delegate void OnChildrenChange(List<GameObject> childrenInView, List<GameObject> childrenOutofView);

    private OnChildrenChange _OnChildrenChange;

    /// <summary>
    /// Margin in pixels added to each side of the viewport, so items just outside it already count
    /// as in view.
    /// </summary>
    [Tooltip("距离Viewport多少像素就提前开始渲染")]
    [SerializeField]
    int PrePixels = 30;

    public ScrollRect TargetScrollRect()
    {
        return _scrollRect;
    }

    public void GetChildrenInView(out List<GameObject> childrenInView, out List<GameObject> childrenOutofView)
    {
        _GetChildrenInView(out childrenInView, out childrenOutofView);
    }

    private void Awake()
    {
        _scrollRect = GetComponent<ScrollRect>();
        _scrollRect.onValueChanged.AddListener(OnScroll);
    }

    public void AddChildrenChangeHandler(OnChildrenChange onChangeHandler)
    {

        _OnChildrenChange += onChangeHandler;
    }

    public void RemoveChildrenChangeHandler(OnChildrenChange onChangeHandler)
    {
        _OnChildrenChange -= onChangeHandler;
    }

    private void OnMouseDrag()
    {
    }

    /// <summary>
    /// For example, with start 3 and end 7, a full update runs if child 2 or child 8 now overlaps,
    /// or if child 3 no longer does.
    /// </summary>
    void OnScroll(Vector2 value)
    {
        // 仅仅判断可视区域前后元素的可见性
        if (_startIndex > 0 && IsChildInView(_startIndex - 1))
        {
            UpdateList();
            return;
        }

        // The upper bound keeps GetChild from being called past the last child.
        if (_endIndex < _scrollRect.content.transform.childCount - 1 && IsChildInView(_endIndex + 1))
        {
            UpdateList();
            return;
        }

        if (!IsChildInView(_startIndex))
        {
            UpdateList();
        }
    }

    /// <summary>
    /// Runs a full pass and hands fresh lists to every registered handler; it does nothing more if
    /// none are registered.
    /// </summary>
    public void UpdateList()
    {
        List<GameObject> childrenInView, childrenOutofView;
        _GetChildrenInView(out childrenInView, out childrenOutofView);
        if(_OnChildrenChange != null)
        {
            _OnChildrenChange(childrenInView, childrenOutofView);
        }
    }

    private void _GetChildrenInView(out List<GameObject> childrenInView, out List<GameObject> childrenOutofView)
    {

        childrenInView = new List<GameObject>();
        childrenOutofView = new List<GameObject>();

        if (_layoutDirty)
        {
            // Forces layout first, so child offsets are current before the first measurement.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollRect.content);
            _contentBounds = _scrollRect.content.rect;
            _viewportBounds = _scrollRect.viewport.rect;
            _layoutDirty = false;
        }

        //计算显示区域大小
        RectTransform viewportTransform = _scrollRect.viewport;
        Vector2 viewportPostion = viewportTransform.anchoredPosition + viewportTransform.rect.position;
        Rect viewportRect = new Rect(viewportPostion.x, viewportPostion.y, viewportTransform.rect.width, viewportTransform.rect.height);

        //添加多出的显示区域
        float prePixels = PrePixels;
        viewportRect.x -= prePixels;
        viewportRect.y += prePixels;
        viewportRect.width += prePixels * 2;
        viewportRect.height += prePixels * 2;


        int childCount = _scrollRect.content.transform.childCount;
        int i;
        int val = -1;
        int endval = -1;
        // Every child is tested, so the two lists always split the whole content between them. val
        // keeps the first hit and endval the last.
        for (i = 0; i < childCount; i++)
        {
            RectTransform child = _scrollRect.content.transform.GetChild(i).GetComponent<RectTransform>();
            if (IsChildInView(i))
            {
                if (val == -1)
                    val = i;

                endval = i;

                childrenInView.Add(child.gameObject);
            }
            else
            {
                childrenOutofView.Add(child.gameObject);
            }
        }

        // If no child overlaps, the previous start and end indexes are kept.
        if (val > -1 && endval > -1)
        {
            _startIndex = val;
            _endIndex = endval;
        }

    }

    //通用判断该层级是否在显示结构内
    private bool IsChildInView(int index)
    {
        //计算显示区域大小
        RectTransform viewport = _scrollRect.viewport;
        // The viewport rect starts at its anchoredPosition and grows by PrePixels on each side, so
        // a 400-high viewport at y 0 with PrePixels 30 covers y -30 to 430.
        Vector2 size = viewport.anchoredPosition;

        float prePixels = PrePixels;

        Rect viewportRect = new Rect(
        size.x - prePixels,
        size.y - prePixels,
            viewport.rect.width + prePixels * 2,
            viewport.rect.height + prePixels * 2);

        RectTransform contentRT = _scrollRect.content.transform as RectTransform;
        RectTransform child = _scrollRect.content.transform.GetChild(index)
        .GetComponent<RectTransform>();

        // The child's y is the negated top offset plus content scroll. For example, a top offset
        // of -500 with content at 200 gives y 300, which overlaps the range -30 to 430 above.
        Vector2 tmp = child.sizeDelta;
        Rect childRect = new Rect(
        child.offsetMin.x + contentRT.anchoredPosition.x,
        -(child.offsetMax.y + contentRT.anchoredPosition.y),
       tmp.x,
       tmp.y);

        return childRect.Overlaps(viewportRect);
    }

    void OnDestroy()
    {
        // Removes the listener added in Awake so the ScrollRect keeps no reference to a destroyed
        // filter.
        _scrollRect.onValueChanged.RemoveListener(OnScroll);
    }
}
