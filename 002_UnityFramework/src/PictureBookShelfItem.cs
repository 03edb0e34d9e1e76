/*
 * Shows one row ("shelf") of a scrolling picture book list. The shelf builds a fixed number of
 * child list items once. Each time Index is set, it moves itself to the position the owning
 * content gives for that index and hands consecutive data indices to its children. Content and
 * itemPrefab must be assigned before the first Index set, because setup reads the per-shelf count
 * from Content and passes that content to each child. Refresh and RefreshItemCoverTexture only
 * touch children that are active.
 */
using UnityEngine;

public class PictureBookShelfItem : MonoBehaviour
{
    private int _index;

    private UIPictureBookContent _content;
    private RectTransform _rectTransform;

    private bool _isInit = false;
    private PictureBookListItem[] _pbListItems;

    private int _childItemCount;
    public GameObject itemPrefab;
    #region 属性
    public UIPictureBookContent Content { get => _content; set => _content = value; }
    public int Index
    {
        get => _index;
        set
        {
            // Setup runs lazily on the first Index assignment rather than in Awake or Start.
            if (_isInit == false)
            {
                //如果尚未初始化则进行初始化
                Init();
                _isInit = true;
            }
            this._index = value;//更新显示的下标
            _rectTransform.localPosition = _content.GetLocalPositionByIndex(_index);//更新UI对应的位置
            // Indices below 10 get a leading zero, so 7 becomes "07" and 12 stays "12".
            transform.name = _index < 10 ? "0" + _index : _index.ToString();//更新名字
            // A negative index still moves and renames the shelf but leaves its children as they
            // were.
            if (_index >= 0)//如果下标可用则设置子物体
            {
                SetChildItems();
            }
        }
    }
    #endregion
    #region 初始化

    private void Init()
    {
        _rectTransform = GetComponent<RectTransform>();
        _childItemCount = _content.ItemCountPerShelf;
        // With zero or fewer items per shelf, no children are created.
        if (_childItemCount <= 0)
        {
            return;
        }
        _pbListItems = new PictureBookListItem[_childItemCount];
        // Children are parented under the shelf's first child transform, which the prefab layout
        // must provide.
        Transform itemGroup = transform.GetChild(0);
        //从预制体生成图鉴的子条目
        for (int i = 0; i < _childItemCount; i++)
        {
            Transform item = Object.Instantiate(itemPrefab, itemGroup).transform;
            _pbListItems[i] = item.GetComponent<PictureBookListItem>();
            _pbListItems[i].Content = _content;
        }
    }
    #endregion
    #region 内部设置
    /// <summary>
    /// 用于设置货架上显示的子条目
    /// </summary>
    private void SetChildItems()
    {
        // Example: with 4 items per shelf, shelf 2 covers data indices 8 to 11. If DataCount is
        // 10, lastItemIndex is clamped to 10, so slots 0 and 1 show data 8 and 9 and slots 2 and 3
        // are hidden.
        int firstItemIndex = _index * _childItemCount;//找到数据在数据表内的第一条数据的索引
        int lastItemIndex = firstItemIndex + _childItemCount;//找到最后一条数据之后的索引
        if (lastItemIndex > _content.DataCount)//如果超出了数据总数
        {
            lastItemIndex = _content.DataCount;//只计算到数据边界
        }
        //遍历全部的子条目
        for (int i = 0; i < _pbListItems.Length; i++)
        {
            //在可用的数据范围内
            if (i + firstItemIndex < lastItemIndex)
            {
                //刷新条目的显示
                if (_pbListItems[i].gameObject.activeSelf == false)//如果当前货架前是空的货架
                {
                    _pbListItems[i].gameObject.SetActive(true);
                }
                _pbListItems[i].Index = i + firstItemIndex;//刷新数据
            }
            else
            {
                _pbListItems[i].gameObject.SetActive(false);//不在范围内的直接隐藏条目
            }
        }
    }
    #endregion
    #region 对外刷新

    /// <summary>
    /// 用于刷新条目显示
    /// </summary>
    public void Refresh()
    {
        for (int i = 0; i < _childItemCount; i++)
        {
            if (_pbListItems[i].gameObject.activeSelf)
            {
                _pbListItems[i].Refresh();
            }
        }
    }

    /// <summary>
    /// Stops at the first active child whose info Id equals bookId, so at most one cover is reset
    /// per call.
    /// </summary>
    public void RefreshItemCoverTexture(int bookId)
    {
        for (int i = 0; i < _childItemCount; i++)
        {
            if (_pbListItems[i].gameObject.activeSelf == false)    //符合条目
            {
                continue;
            }
            if (_pbListItems[i].GetInfo().Id == bookId)//数据相同
            {
                _pbListItems[i].SetCoverImgTexture();//设置封面
                break;
            }
        }
    }
    #endregion

}
