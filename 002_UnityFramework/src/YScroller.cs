/*
 * Recycling grid scroller for a ScrollRect. It lays out dataCount items in rows or columns and
 * keeps cell objects only for the items whose positions fall inside the viewport, reusing hidden
 * cells from a pool. Awake builds a new content container and an inactive pool. Init computes the
 * grid counts, the container size, one position per item and the page start positions. Scroll
 * events recompute the visible index range and only set a flag, and Update does the show and
 * recycle work once per frame. JumpToPage and JumpToPos tween the container and refresh the cells
 * when the tween ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(ScrollRect))]
public class YScroller : MonoBehaviour
{
    public enum EScrollDirection
    {
        Vertical,
        Horizontal
    }   

    /// <summary>
    /// Vertical fills rows left to right and scrolls up and down. Horizontal fills columns top to
    /// bottom and scrolls sideways.
    /// </summary>
    [SerializeField]
    EScrollDirection Direction;
    [SerializeField]
    bool AdaptScreenWidth;
    [SerializeField]
    Vector2 Spacing;
    [SerializeField]
    RectOffset Padding;
    [SerializeField]
    YScrollerCellView CellViewPrefab;

    /// <summary>
    /// Called with the cell and its data index each time a cell is shown, and on Refresh.
    /// </summary>
    SetYScrollCellView SetCellView;
    OnYScrollCellRecycle OnCellRecycle;
    OnYScrollValueChange OnScrollValueChange;
    /// <summary>
    /// Dirty flags that Update consumes, so several scroll events in one frame cause only one
    /// rebuild.
    /// </summary>
    bool _needRefreshCellContent;
    int _dataCount;
    ScrollRect _scrollRect;
    RectTransform _scrollRectTransform;
    RectTransform _container;
    RectTransform _recyclePool;
    /// <summary>
    /// Grid size: the cross axis count is fitted to the viewport and the other count is rounded up
    /// from _dataCount.
    /// </summary>
    int _colCount;
    int _rawCount;
    bool _isInited;
    bool _isPrepared;
    bool _needRefresh;
    Vector2 _cellSize = Vector2.zero;
    /// <summary>
    /// Range computed from the latest scroll. The _active pair is the range actually shown, and the
    /// -1 end makes the first refresh treat every index as new.
    /// </summary>
    int _startIndex;
    int _endIndex;
    int _activeStartIndex;
    int _activeEndIndex = -1;
    /// <summary>
    /// One top-left anchored position per data item, with y negative going down from the container
    /// top.
    /// </summary>
    List<Vector2> _cellPosList;
    /// <summary>
    /// Every instantiated cell, indexed by its CellIndex. _recycleList and _activeList hold those
    /// indices.
    /// </summary>
    List<YScrollerCellView> _allCells;
    List<int> _recycleList;
    List<int> _activeList;
    /// <summary>
    /// Position of the first cell on each page, which JumpToPage uses.
    /// </summary>
    List<Vector2> _pagePosList;
    int _eachPageCount = 0;
    /// <summary>
    /// Index requested by JumpToPos before Init ran, applied at the end of _Init. -1 means none.
    /// </summary>
    int _initPosIndex = -1;

    /// <summary>
    /// Can run only once until Release. Cells are not created here; Update creates them on the next
    /// frame.
    /// </summary>
    public void Init(int dataCount, SetYScrollCellView setCellContentWhenActive, OnYScrollCellRecycle onCellRecycle = null, OnYScrollValueChange onScrollerValueChange = null)
    {
        if (_isInited)
        {
            Debug.LogError("【YScroller】不能重复初始化");
            return;
        }
        _dataCount = dataCount;
        SetCellView = setCellContentWhenActive;
        OnCellRecycle = onCellRecycle;
        OnScrollValueChange = onScrollerValueChange;
        _Init();
        _needRefresh = true;
    }

    //仅刷新内容，不需要减少循环
    public void Refresh()
    {
        // The next Update re-runs SetCellView, or RefreshContent, on the cells already shown,
        // without changing which cells exist.
        _needRefreshCellContent = true;
    }

    public int ShowStartIndex
    {
        get
        {
            return _activeStartIndex;
        }
    }

    public int ShowEndIndex
    {
        get
        {
            return _activeEndIndex;
        }
    }

    public int PageCount
    {
        get
        {
            if (_pagePosList == null)
                return 0;
            else
                return _pagePosList.Count;
        }
    }

    /// <summary>
    /// Needs Init to have run, since it reads _pagePosList. Out-of-range indices are clamped to the
    /// first or last page.
    /// </summary>
    public void JumpToPage(int index, float time)
    {
        if (index < 0)
            index = 0;
        else if (index >= _pagePosList.Count)
            index = _pagePosList.Count - 1;

        float posV = 0f;
        if (Direction == EScrollDirection.Vertical)
        {
            // Example: for a page starting at y = -500, with top padding 10 and viewport height
            // 800, posV = -(-500 + 10 - 400) = 890.
            posV = -(_pagePosList[index].y + Padding.top - _scrollRectTransform.sizeDelta.y / 2f);
            // Linear tween. _OnJumpEnd then updates the cells for wherever the container stopped.
            _container.DOLocalMoveY(posV, time).SetEase(Ease.Linear).OnComplete(_OnJumpEnd);
        }
        else
        {
            posV = -(_pagePosList[index].x - Padding.left + _scrollRectTransform.sizeDelta.x / 2f);
            _container.DOLocalMoveX(posV, time).SetEase(Ease.Linear).OnComplete(_OnJumpEnd);
        }
    }
    /// <summary>
    /// 点击后滚动到所需物品
    /// </summary>
    /// <param name="index"></param>
    /// <param name="time"></param>
    public void JumpToPos(int index, float time)
    {
        // Before Init there are no positions yet, so the index is only stored for _Init to apply.
        if (_cellPosList != null)
        {
            if (index < 0)
                index = 0;
            else if (index >= _cellPosList.Count)
                index = _cellPosList.Count - 1;

            float posV = 0f;
            if (Direction == EScrollDirection.Vertical)
            {
                posV = -(_cellPosList[index].y + Padding.top - _scrollRectTransform.sizeDelta.y / 2f);
                _container.DOLocalMoveY(posV, time).SetEase(Ease.Linear).OnComplete(_OnJumpEnd);
            }
            else
            {
                posV = -(_cellPosList[index].x - Padding.left + _scrollRectTransform.sizeDelta.x / 2f);
                _container.DOLocalMoveX(posV, time).SetEase(Ease.Linear).OnComplete(_OnJumpEnd);
            }
        }
        else
        {
            // Stored without clamping, and used as-is by _Init.
            _initPosIndex = index;
        }
    }

    /// <summary>
    /// Returns the scroller to its state before Init so Init can run again. It destroys every cell
    /// and expects _allCells to exist.
    /// </summary>
    public void Release()
    {
        _isInited = false;
        _needRefresh = false;
        _needRefreshCellContent = false;
        SetCellView = null;
        _dataCount = 0;
        _startIndex = 0;
        _endIndex = 0;
        _activeStartIndex = 0;
        _activeEndIndex = -1;
        _cellPosList = null;
        _recycleList = null;
        _activeList = null;
        _pagePosList = null;
        _eachPageCount = 0;
        _initPosIndex = -1;
        foreach (var cellView in _allCells)
            GameObject.Destroy(cellView.gameObject);
        _allCells = null;
    }

    #region 内部处理
    protected void Awake()
    {
        _PrepareBaseComponents();
    }

    /// <summary>
    /// Both steps run at most once per frame, whatever number of events set the flags.
    /// </summary>
    protected void Update()
    {
        if (_needRefresh)
            _RefreshActive();

        if (_needRefreshCellContent)
            _RefreshCellContent();
    }

    protected void OnEnable()
    {
        _scrollRect.onValueChanged.AddListener(_OnScrollerValueChange);
    }

    protected void OnDisable()
    {
        _scrollRect.onValueChanged.RemoveListener(_OnScrollerValueChange);
    }

    /// <summary>
    /// Ignored before Init because no positions exist yet. A rebuild is only flagged when the
    /// visible range actually changed.
    /// </summary>
    private void _OnScrollerValueChange(Vector2 value)
    {
        if (!_isInited)
            return;

        _GetStartAndEndIndex(value);
        if (_startIndex != _activeStartIndex || _endIndex != _activeEndIndex)
            _needRefresh = true;

        if (OnScrollValueChange != null)
            OnScrollValueChange(value);
    }

    //准备必要组件
    private void _PrepareBaseComponents()
    {
        // Keeps the container and pool from being built twice.
        if (_isPrepared)
            return;
        _isPrepared = true;

        if (_scrollRect != null)
            return;

        _scrollRect = GetComponent<ScrollRect>();
        _scrollRectTransform = GetComponent<RectTransform>();

        //设置尺寸-根据屏幕比例进行截取
        var newWidth = _scrollRectTransform.sizeDelta.x;
        if (AdaptScreenWidth)
        {
            // The factor is 1 on a 1280x720 landscape screen. On a 2340x1080 screen it is 720 *
            // 2.1667 / 1280 ≈ 1.22, which widens the viewport.
            newWidth = (720 * ((float)Screen.width / (float)Screen.height)) / 1280;
            newWidth *= _scrollRectTransform.sizeDelta.x;
        }
        float newHeight = _scrollRectTransform.sizeDelta.y;
        _scrollRectTransform.sizeDelta = new Vector2(newWidth, newHeight);
        //修改容器锚点
        if (_scrollRect.content != null)
            DestroyImmediate(_scrollRect.content.gameObject);
        var container = new GameObject("Container", typeof(RectTransform), typeof(Empty4Raycast));
        _container = container.GetComponent<RectTransform>();
        _container.transform.SetParent(_scrollRect.transform);
        _container.transform.localScale = Vector3.one;
        _scrollRect.content = _container;
        // Vertical: the container is anchored to the top edge and stretches across, and its height
        // comes from sizeDelta. Horizontal: it is anchored to the left edge and stretches down.
        if (Direction == EScrollDirection.Vertical)
        {
            _scrollRect.vertical = true;
            _scrollRect.horizontal = false;

            _container.anchorMax = Vector2.one;
            _container.anchorMin = new Vector2(0, 1);
            _container.pivot = new Vector2(0.5f, 1f);//要居中 
        }
        else
        {
            _scrollRect.vertical = false;
            _scrollRect.horizontal = true;

            _container.anchorMax = new Vector2(0, 1);
            _container.anchorMin = Vector2.zero;
            _container.pivot = new Vector2(0, 0.5f);
        }
        // Zero offsets make the container match the viewport on its stretched axis.
        _container.offsetMax = Vector2.zero;
        _container.offsetMin = Vector2.zero;

        //回收池
        container = new GameObject("RecyclePool", typeof(RectTransform));
        container.transform.SetParent(_scrollRect.transform, false);
        // The pool is inactive, so any cell parked under it is hidden without being deactivated
        // itself.
        container.gameObject.SetActive(false);
        _recyclePool = container.GetComponent<RectTransform>();
        // The prefab itself lives in the pool as the Instantiate template, kept hidden by the
        // inactive parent.
        CellViewPrefab.transform.SetParent(_recyclePool, false);
        CellViewPrefab.gameObject.SetActive(true);
    }

    /// <summary>
    /// Recycles shown cells outside [_startIndex, _endIndex] and shows the indices that were not in
    /// the previous active range. It then trims the pool.
    /// </summary>
    private void _RefreshActive()
    {
        if (!_isInited)
            return;
        _needRefresh = false;
        //回收点
        for (var i = 0; i < _activeList.Count; i++)
        {
            var dataIndex = _allCells[_activeList[i]].DataIndex;
            if (dataIndex < _startIndex || dataIndex > _endIndex)
                _RecycleCellView(_allCells[_activeList[i]]);
        }
        // Active entries are removed in a second pass, because removing them while looping over
        // _activeList would skip items.
        for (var i = 0; i < _recycleList.Count; i++)
        {
            if (_activeList.Contains(_recycleList[i]))
                _activeList.Remove(_recycleList[i]);
        }
        //显示点
        {
            var showCount = _endIndex - _startIndex + 1;
            for (var i = 0; i < showCount; i++)
            {
                var dataIndex = _startIndex + i;
                // Example: if the range was 0..5 and is now 3..8, only 6, 7 and 8 get cells, and
                // 3..5 keep theirs.
                if (dataIndex < _activeStartIndex || dataIndex > _activeEndIndex)
                    _ShowCellView(dataIndex);
            }
        }
        //控制节点数量，删除当前多余节点
        _activeStartIndex = _startIndex;
        _activeEndIndex = _endIndex;
        // Destroys pooled cells from the end until the pool holds at most _eachPageCount + 1
        // entries.
        for (var i = _recycleList.Count - 1; i > _eachPageCount; i--)
        {
            var cellIndex = _recycleList[i];
            GameObject.Destroy(_allCells[cellIndex].gameObject);
            _allCells.RemoveAt(cellIndex);
            _recycleList.RemoveAt(i);
        }
    }
    #region 数据计算相关
    /// <summary>
    /// With no prefab it returns before setting _isInited, so scroll events and Update do nothing.
    /// </summary>
    private void _Init()
    {
        if (CellViewPrefab == null)
            return;
        //初始化各个列表
        if (_allCells == null)
            _allCells = new List<YScrollerCellView>();
        if (_recycleList == null)
            _recycleList = new List<int>();
        if (_activeList == null)
            _activeList = new List<int>();

        //计算总列数/总行数
        _cellSize = CellViewPrefab.RectTransform.sizeDelta;
        Vector2 scrollRectSize = _scrollRectTransform.sizeDelta;
        if (Direction == EScrollDirection.Vertical)
        {
            // Example: width 700, left padding 20, cell width 100 and spacing 10 give (700 - 20) /
            // 110 = 6 columns. At least one column is kept.
            _colCount = (int)((scrollRectSize.x - Padding.left) / (_cellSize.x + Spacing.x));
            if (_colCount == 0)
                _colCount = 1;
            // Rounds up: 25 items in 6 columns gives 5 rows.
            _rawCount = (_dataCount % _colCount == 0) ? (_dataCount / _colCount) : (_dataCount / _colCount + 1);

            //计算容器的总尺寸
            float height = Padding.top + Padding.bottom + _cellSize.y * _rawCount + Spacing.y * (_rawCount - 1);
            _container.sizeDelta = new Vector2(_container.sizeDelta.x, height);

            //计算cell的位置
            _cellPosList = new List<Vector2>();
            var posIndex = -1;
            for (var raw = 0; raw < _rawCount; raw++)
            {
                float y = Padding.top + (_cellSize.y + Spacing.y) * raw;
                for (var col = 0; col < _colCount; col++)
                {
                    posIndex++;
                    // Stops the partial last row once every item has a position.
                    if (posIndex >= _dataCount)
                        break;
                    float x = Padding.left + (_cellSize.x + Spacing.x) * col;
                    _cellPosList.Add(new Vector2(x, -y));
                }
            }

            //默认滚动位置+计算Index
            _GetStartAndEndIndex(new Vector2(0, 1));
        }
        else
        {
            _rawCount = (int)((scrollRectSize.y - Padding.top) / (_cellSize.y + Spacing.y));
            if (_rawCount == 0)
                _rawCount = 1;
            _colCount = (_dataCount % _rawCount == 0) ? (_dataCount / _rawCount) : (_dataCount / _rawCount + 1);

            //计算容器的总尺寸
            float width = Padding.left + Padding.right + _cellSize.x * _colCount + Spacing.x * (_colCount - 1);
            _container.sizeDelta = new Vector2(width, _container.sizeDelta.y);

            //计算cell的位置
            _cellPosList = new List<Vector2>();
            var i = -1;
            for (var col = 0; col < _colCount; col++)
            {
                float x = Padding.left + (_cellSize.x + Spacing.x) * col;
                for (var raw = 0; raw < _rawCount; raw++)
                {
                    i++;
                    if (i >= _dataCount)
                        break;
                    float y = Padding.top + (_cellSize.y + Spacing.y) * raw;
                    _cellPosList.Add(new Vector2(x, -y));
                }
            }

            //默认滚动位置+获取Index
            _GetStartAndEndIndex(new Vector2(0, 0));
        }
        //_pagePosList
        if (Direction == EScrollDirection.Vertical)
        {
            // Rows that fit in the viewport, at least 1. A page is that many full rows of columns.
            var viewRaw = (int)((_scrollRectTransform.sizeDelta.y - Padding.top) / (_cellSize.y + Spacing.y));
            if (viewRaw == 0)
                viewRaw = 1;
            _eachPageCount = _colCount * viewRaw;
        }
        else
        {
            var viewCol = (int)((_scrollRectTransform.sizeDelta.x - Padding.left) / (_cellSize.x + Spacing.x));
            if (viewCol == 0)
                viewCol = 1;
            _eachPageCount = _rawCount * viewCol;
        }
        _pagePosList = new List<Vector2>();
        var pageCount = 0;
        // Rounds up: 25 cells with 12 per page give 3 pages, starting at cells 0, 12 and 24.
        if (_cellPosList.Count % _eachPageCount == 0)
            pageCount = _cellPosList.Count / _eachPageCount;
        else
            pageCount = _cellPosList.Count / _eachPageCount + 1;
        for (var i = 0; i < pageCount; i++)
        {
            var t = i * _eachPageCount;
            if (t >= _cellPosList.Count)
                t = _cellPosList.Count - 1;
            _pagePosList.Add(_cellPosList[t]);
        }
        // Applies a jump requested before Init instantly, using a zero-duration tween.
        if (_initPosIndex != -1)
        {
            if (Direction == EScrollDirection.Vertical)
                _container.DOLocalMoveY(-(_cellPosList[_initPosIndex].y - Padding.top), 0);
            else
                _container.DOLocalMoveX(-(_cellPosList[_initPosIndex].x - Padding.left), 0);
        }
        _isInited = true;
    }

    /// <summary>
    /// Takes the oldest pooled cell, or instantiates one whose CellIndex is its slot in _allCells.
    /// Then it places the cell, tags it with the data index and fills it through SetCellView.
    /// </summary>
    private void _ShowCellView(int dataIndex)
    {
        YScrollerCellView cell = null;
        if (_recycleList.Count > 0)
        {
            cell = _allCells[_recycleList[0]];
            _recycleList.RemoveAt(0);
        }
        else
        {
            cell = Instantiate(CellViewPrefab);
            cell.CellIndex = _allCells.Count;
            _allCells.Add(cell);
        }
        cell.transform.SetParent(_container, false);
        cell.RectTransform.anchoredPosition = _cellPosList[dataIndex];
        cell.DataIndex = dataIndex;
        _activeList.Add(cell.CellIndex);
        if (SetCellView != null)
            SetCellView(cell, dataIndex);
    }

    /// <summary>
    /// OnCellRecycle still sees the old DataIndex, which is reset to -1 afterwards.
    /// </summary>
    private void _RecycleCellView(YScrollerCellView cell)
    {
        _recycleList.Add(cell.CellIndex);
        cell.transform.SetParent(_recyclePool, false);
        if (OnCellRecycle != null)
            OnCellRecycle(cell);
        cell.DataIndex = -1;
    }

    /// <summary>
    /// Turns a normalized scroll value into a band in container coordinates and picks the first and
    /// last cells overlapping it. If no cell matches, the previous index is kept.
    /// </summary>
    private void _GetStartAndEndIndex(Vector2 scrollValue)
    {
        float showRectTop, showRectBottom, showRectLeft, showRectRight;
        if (Direction == EScrollDirection.Vertical)
        {
            var maxDistance = _container.sizeDelta.y - _scrollRectTransform.sizeDelta.y;
            // Example: container height 2000, viewport 800 and value.y 0.5 give a band from 600 to
            // 1400, negated to -600 and -1400 to match the cell y values.
            showRectTop = (1 - scrollValue.y) * maxDistance;
            showRectBottom = showRectTop + _scrollRectTransform.sizeDelta.y;
            showRectTop = -showRectTop;
            showRectBottom = -showRectBottom;

            for (var i = 0; i < _cellPosList.Count; i++)
            {
                // Start is the first cell whose bottom edge, y minus the cell height, is at or
                // below the band top.
                if (_cellPosList[i].y - _cellSize.y <= showRectTop)
                {
                    _startIndex = i;
                        _startIndex = Mathf.Clamp(_startIndex, 0, _cellPosList.Count - 1);
                    break;
                }
            }
            for (var i = _cellPosList.Count - 1; i >= 0; i--)
            {
                // End is the last cell whose top edge is at or above the band bottom.
                if (_cellPosList[i].y >= showRectBottom)
                {
                    _endIndex = i;
                        _endIndex = Mathf.Clamp(_endIndex, 0, _cellPosList.Count - 1);
                    break;
                }
            }
        }
        else
        {
            var maxDistance = _container.sizeDelta.x - _scrollRectTransform.sizeDelta.x;
            // Horizontal uses the normalized x directly: 0 means the band starts at the
            // container's left edge.
            showRectLeft = scrollValue.x * maxDistance;
            showRectRight = showRectLeft + _scrollRectTransform.sizeDelta.x;
            for (var i = 0; i < _cellPosList.Count; i++)
            {
                if (_cellPosList[i].x + _cellSize.x >= showRectLeft)
                {
                    _startIndex = i;
                    break;
                }
            }
            for (var i = _cellPosList.Count - 1; i >= 0; i--)
            {
                if (_cellPosList[i].x <= showRectRight)
                {
                    _endIndex = i;
                    break;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Updates cell contents only. The set of cells and their positions stay unchanged.
    /// </summary>
    private void _RefreshCellContent()
    {
        _needRefreshCellContent = false;
        for (var i = 0; i < _activeList.Count; i++)
        {
            var index = _activeList[i];
            if (SetCellView != null)
                SetCellView(_allCells[index], _allCells[index].DataIndex);
            else
                _allCells[index].RefreshContent();
        }
    }

    /// <summary>
    /// Computes the range from where the container actually is and refreshes at once instead of
    /// waiting for Update.
    /// </summary>
    private void _OnJumpEnd()
    {
        float posV = 0f;
        if (Direction == EScrollDirection.Vertical)
            posV = _container.localPosition.y;
        else
            posV = _container.localPosition.x;
        _GetStartAndEndIndexByPos(posV);
        _RefreshActive();
    }

    /// <summary>
    /// Like _GetStartAndEndIndex, but it starts from a container position, and the band is centred
    /// with half the viewport size.
    /// </summary>
    private void _GetStartAndEndIndexByPos(float pos)
    {
        float showRectTop, showRectBottom, showRectLeft, showRectRight;
        if (Direction == EScrollDirection.Vertical)
        {
            // Example: pos 900 with viewport height 800 gives a band from 500 to 1300, negated to
            // -500 and -1300.
            showRectTop = pos - _scrollRectTransform.sizeDelta.y / 2;
            showRectBottom = showRectTop + _scrollRectTransform.sizeDelta.y;
            showRectTop = -showRectTop;
            showRectBottom = -showRectBottom;

            for (var i = 0; i < _cellPosList.Count; i++)
            {
                if (_cellPosList[i].y - _cellSize.y <= showRectTop)
                {
                    _startIndex = i;
                        _startIndex = Mathf.Clamp(_startIndex, 0, _cellPosList.Count - 1);
                    break;
                }
            }
            for (var i = _cellPosList.Count - 1; i >= 0; i--)
            {
                if (_cellPosList[i].y >= showRectBottom)
                {
                    _endIndex = i;
                        _endIndex = Mathf.Clamp(_endIndex, 0, _cellPosList.Count - 1);
                    break;
                }
            }
        }
        else
        {
            showRectLeft = -(pos + _scrollRectTransform.sizeDelta.x / 2);
            showRectRight = showRectLeft + _scrollRectTransform.sizeDelta.x;
            for (var i = 0; i < _cellPosList.Count; i++)
            {
                if (_cellPosList[i].x + _cellSize.x >= showRectLeft)
                {
                    _startIndex = i;
                    break;
                }
            }
            for (var i = _cellPosList.Count - 1; i >= 0; i--)
            {
                if (_cellPosList[i].x <= showRectRight)
                {
                    _endIndex = i;
                    break;
                }
            }
        }
    }
    #endregion

}
