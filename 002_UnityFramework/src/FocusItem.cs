/*
 * Lets UI elements take part in directional focus navigation. Each FocusItem projects its centre
 * to a flat screen point through a camera chosen from its layer. GetAdjacentItem compares that
 * point with the points of a caller-supplied list and picks the nearest item inside an angular
 * cone around the pressed direction. Subclasses decide what Confirm does, most by sending a
 * pointer click, and may set a different cone width per direction. The scroll-list variants also
 * tween their ScrollRect when no neighbour is found, and on OnFocus they shift the content so the
 * focused item sits inside the viewport.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UnityEngine.EventSystems;

/// <summary>
/// Base for all focus items. It holds no list of its own, and Confirm, OnFocus and OnLoseFocus do
/// nothing unless a subclass overrides them.
/// </summary>
public abstract class FocusItem : MonoBehaviour
{
    /// <summary>
    /// Group name read through FocusRoot; it is set in the Inspector or at runtime with
    /// EditSetFocusRoot.
    /// </summary>
    [SerializeField]
    [Header("父节点")]
    private string _focusRoot;
    /// <summary>
    /// Half-width of the search cone in degrees: a candidate counts only if the angle between the
    /// pressed direction and the line to it is strictly below this. The per-direction angles in
    /// subclasses fall back to this value when they are zero or negative.
    /// </summary>
    [SerializeField]
    [Header("检索下一个聚焦项的夹角最大值")]
    private float _angle = 45;
    [SerializeField]
    [Header("是否优先聚焦")]
    private bool _isPreferent = false;
    [SerializeField]
    [Header("位置是否一直在改变")]
    private bool _isUpatePos;
    /// <summary>
    /// World-space offset added to the item's centre before projection, so the point used for
    /// navigation can differ from the visual centre.
    /// </summary>
    [SerializeField]
    [Header("位置偏移")]
    private Vector3 _posDelta;

    /// <summary>
    /// Camera cache, filled lazily by the Camera property.
    /// </summary>
    private Camera _camera = null;

    public string FocusRoot
    {
        get
        {
            return _focusRoot;
        }
    }
    public bool IsPreferent
    {
        get
        {
            return _isPreferent;
        }
        set
        {
            _isPreferent = value;
        }
    }
    public bool IsUpatePos
    {
        get
        {
            return _isUpatePos;
        }
    }
    protected float Angle
    {
        get
        {
            return _angle;
        }
    }
    public Camera Camera
    {
        get
        {
            // The lookup runs only while the cache is null, so a missing camera is searched for
            // again on every access.
            if (_camera == null)
            {
                _camera = Camera.current;
                // Layer bit mask, e.g. layer 5 gives 2^5 = 32. The first camera in
                // Camera.allCameras whose culling mask contains that bit wins; if none does,
                // Camera.current stays as the fallback.
                int mask = (int)Mathf.Pow(2, gameObject.layer);
                for (int i = 0; i < Camera.allCamerasCount; ++i)
                {
                    if ((Camera.allCameras[i].cullingMask & mask) == mask)
                    {
                        _camera = Camera.allCameras[i];
                        break;
                    }
                }
            }
            return _camera;
        }
    }
    /// <summary>
    /// 得到Item位置
    /// </summary>
    public Vector3 GetPosition()
    {
        // Converts the world centre to screen pixels when a camera exists; otherwise the raw world
        // position is used. Zeroing z afterwards makes every angle and distance in the neighbour
        // search a 2D comparison on x and y only.
        Vector3 result = GetWorldPos();
        if (Camera != null)
        {
            result = Camera.WorldToScreenPoint(result);
        }
        result.z = 0;
        return result;
    }
    /// <summary>
    /// Returns transform.position, or for a RectTransform the average of its four world corners;
    /// corners (0,0), (0,10), (20,10) and (20,0) give the centre (10,5). _posDelta is added in both
    /// cases.
    /// </summary>
    protected Vector3 GetWorldPos()
    {
        Vector3 result = transform.position;
        var rect = GetComponent<RectTransform>();
        if (rect != null)
        {
            result = Vector3.zero;
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            for (int i = 0; i < 4; ++i)
            {
                result += corners[i];
            }
            result /= 4;
        }
        result += _posDelta;
        return result;
    }

    /// <summary>
    /// Returns the nearest item in the list that lies inside the cone around the pressed direction.
    /// Returns null when the list is null or empty, or when no item qualifies.
    /// </summary>
    public virtual FocusItem GetAdjacentItem(FocusDirection direction, List<FocusItem> items)
    {
        FocusItem target = null;
        if (items != null && items.Count > 0)
        {
            // Up is the default, so a direction value outside the four handled cases searches
            // upward.
            Vector3 dir = Vector3.up;
            switch (direction)
            {
                case FocusDirection.Up:
                    {
                        dir = Vector3.up;
                    }
                    break;
                case FocusDirection.Down:
                    {
                        dir = Vector3.down;
                    }
                    break;
                case FocusDirection.Left:
                    {
                        dir = Vector3.left;
                    }
                    break;
                case FocusDirection.Right:
                    {
                        dir = Vector3.right;
                    }
                    break;
            }
            var pos = GetPosition();
            float dist = 0.0f;
            for (int i = 0; i < items.Count; ++i)
            {
                // Skips this item and null entries. Unity's == null is also true for destroyed
                // components, so those are skipped too.
                if (items[i] == this || items[i] == null)
                {
                    continue;
                }
                Vector3 tmpPos = items[i].GetPosition();
                Vector3 tmpDir = tmpPos - pos;
                // Worked case with the default 45 degrees, starting from (100,100) and pressing
                // Right. An item at (200,150) lies at about 26.6 degrees and is accepted at a
                // distance of about 111.8. An item at (150,200) lies at about 63.4 degrees and is
                // rejected. An item at the same screen point gives a zero vector with a dot of 0,
                // so it is never chosen.
                if (Vector3.Dot(dir, tmpDir) > 0 && Vector3.Angle(dir, tmpDir) < _angle)
                {
                    // The first accepted item sets the best distance. Later items replace it only
                    // if strictly closer, so on equal distances the earlier entry in the list
                    // wins.
                    if (target == null)
                    {
                        target = items[i];
                        dist = Vector3.Distance(pos, tmpPos);
                        continue;
                    }
                    else
                    {
                        var tmpDist = Vector3.Distance(pos, tmpPos);
                        if (tmpDist < dist)
                        {
                            dist = tmpDist;
                            target = items[i];
                        }
                    }
                }
            }
        }
        return target;
    }
    /// <summary>
    /// Default actions do nothing; subclasses override Confirm to act on the focused item and
    /// OnFocus to react when focus arrives.
    /// </summary>
    public virtual void Confirm()
    {
    }
    public virtual void OnFocus()
    {
    }
    public virtual void OnLoseFocus()
    {
    }

    /// <summary>
    /// Only replaces the stored name; it does not touch any FocusCotainer's Items list.
    /// </summary>
    public void EditSetFocusRoot(string root)
    {
        _focusRoot = root;
    }
}

/// <summary>
/// Variant whose Start fetches an OptionButton from the same GameObject and logs an error if there
/// is none. Confirm does nothing here, and navigation uses the base cone search.
/// </summary>
public class FocusItemForGame : FocusItem
{
    void Start()
    {
        optionButton = GetComponent<OptionButton>();
        if (optionButton == null)
        {
            Debug.LogError("optionButton is null!");
        }
    }
    private OptionButton optionButton;

    public override void Confirm()
    {

    }

}

/// <summary>
/// Variant that keeps the base navigation and has no confirm action.
/// </summary>
public class FocusItemForGameDragTarget : FocusItem
{

    public override void Confirm()
    {
        
    }
}

/// <summary>
/// Variant that confirms by clicking through the EventSystem and lets each direction have its own
/// cone width.
/// </summary>
public class FocusItemForEventSystem : FocusItem
{
    /// <summary>
    /// Per-direction cone widths in degrees. The default 0, or any negative value, means the base
    /// Angle is used instead.
    /// </summary>
    [SerializeField]
    [Header("检索顶部聚焦项的夹角最大值")]
    private float up_angle;
    [SerializeField]
    [Header("检索底部聚焦项的夹角最大值")]
    private float down_angle;
    [SerializeField]
    [Header("检索左边聚焦项的夹角最大值")]
    private float left_angle;
    [SerializeField]
    [Header("检索右边聚焦项的夹角最大值")]
    private float right_angle;
  
    public override void Confirm()
    {
        // Sends a pointer-click event to this GameObject's IPointerClickHandler components, such
        // as a Button, using a new PointerEventData bound to EventSystem.current. Confirm
        // therefore acts like a mouse click on the element.
        ExecuteEvents.Execute(gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }

    /// <summary>
    /// Same nearest-in-cone search as the base, but the cone width comes from the pressed
    /// direction's own angle field.
    /// </summary>
    public override FocusItem GetAdjacentItem(FocusDirection direction, List<FocusItem> items)
    {
        FocusItem target = null;
        // Stays 0 for a direction outside the four cases; no angle is below 0, so nothing is
        // returned then.
        float m_angle = 0.0f;
        if (items != null && items.Count > 0)
        {
            Vector3 dir = Vector3.up;
                switch (direction)
                {
                    case FocusDirection.Up:
                        {
                            dir = Vector3.up;
                            // With up_angle 30 the cone is 30 degrees; with up_angle 0 it is
                            // Angle, 45 by default.
                            m_angle = up_angle > 0 ? up_angle : Angle;
                        }
                        break;
                    case FocusDirection.Down:
                        {
                            dir = Vector3.down;
                            m_angle = down_angle > 0 ? down_angle : Angle;
                        }
                        break;
                    case FocusDirection.Left:
                        {
                            dir = Vector3.left;
                            m_angle = left_angle > 0 ? left_angle : Angle;
                        }
                        break;
                    case FocusDirection.Right:
                        {
                            dir = Vector3.right;
                            m_angle = right_angle > 0 ? right_angle : Angle;
                        }
                        break;
                }
            var pos = GetPosition();
            float dist = 0.0f;
            for (int i = 0; i < items.Count; ++i)
            {
                if (items[i] == this || items[i] == null)
                {
                    continue;
                }
                Vector3 tmpPos = items[i].GetPosition();
                Vector3 tmpDir = tmpPos - pos;
                if (Vector3.Dot(dir, tmpDir) > 0 && Vector3.Angle(dir, tmpDir) < m_angle)
                {
                    if (target == null)
                    {
                        target = items[i];
                        dist = Vector3.Distance(pos, tmpPos);
                        continue;
                    }
                    else
                    {
                        var tmpDist = Vector3.Distance(pos, tmpPos);
                        if (tmpDist < dist)
                        {
                            dist = tmpDist;
                            target = items[i];
                        }
                    }
                }

            }
        }
        return target;
    }

}

/// <summary>
/// Variant for items inside a single ScrollRect. Besides the per-direction search, it scrolls the
/// list when the search finds nothing and moves the content on focus so the item is fully visible.
/// </summary>
public class FocusItemForScroller : FocusItem
{
    [SerializeField]
    [Header("滑动列表组件")]
    private ScrollRect _scrollRect;
    /// <summary>
    /// When set, each key press scrolls the list first and only searches for a neighbour once the
    /// list can no longer scroll that way.
    /// </summary>
    [SerializeField]
    [Header("是否需要滑到列表尽头")]
    private bool _forceScrollOver;
    /// <summary>
    /// Normalized step per scroll, so 0.1 moves a tenth of the scrollable range.
    /// </summary>
    [SerializeField]
    [Range(0, 1)]
    [Header("滑动值增量")]
    private float _increment = 0.1f;
    [SerializeField]
    [Header("检索顶部聚焦项的夹角最大值")]
    private float up_angle;
    [SerializeField]
    [Header("检索底部聚焦项的夹角最大值")]
    private float down_angle;
    [SerializeField]
    [Header("检索左边聚焦项的夹角最大值")]
    private float left_angle;
    [SerializeField]
    [Header("检索右边聚焦项的夹角最大值")]
    private float right_angle;

    /// <summary>
    /// Extra world-space margin that LocateItem leaves between the item and the viewport edge it
    /// was pulled past.
    /// </summary>
    [SerializeField]
    [Header("定位矫正值")]
    private float _delta;

    void Awake()
    {
      
    }

    /// <summary>
    /// The viewport's world edges are read on the first LocateItem and reused after that, so they
    /// reflect the viewport's position at that moment.
    /// </summary>
    private bool _isViewPortCornerInited = false;

    private float _leftX;
    private float _rightX;
    private float _upY;
    private float _downY;

    /// <summary>
    /// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right in that order. Corner 0
    /// therefore gives the left and bottom edges, and corner 2 the right and top.
    /// </summary>
    private void InitViewPortCornners()
    {
        var corner = new Vector3[4];
        _scrollRect.GetComponent<RectTransform>().GetWorldCorners(corner);
        _leftX = corner[0].x;
        _rightX = corner[2].x;
        _upY = corner[2].y;
        _downY = corner[0].y;
    }

    /// <summary>
    /// Assigns the ScrollRect at runtime. DoScroll and LocateItem dereference it, so it must be set
    /// here or in the Inspector before navigation or focus.
    /// </summary>
    public void SetBelongScrollRect(ScrollRect scrollRect)
    {
        _scrollRect = scrollRect;
    }

    /// <summary>
    /// Returns the neighbour to move focus to, or null to keep focus here.
    /// </summary>
    public override FocusItem GetAdjacentItem(FocusDirection direction, List<FocusItem> items)
    {
        // Forced mode: if the list can still scroll this way, it scrolls and focus stays put.
        // Items are only stepped through once the list has reached that end.
        if (_forceScrollOver && DoScroll(direction))
        {
            return null;
        }
        FocusItem target = GetAdjacentItemEnhanced(direction, items);
        // Nothing in the cone, so the list scrolls to bring more items into view. Null is still
        // returned, so the next press searches again among the moved items.
        if (target == null && items != null && items.Count > 0)
        {
            DoScroll(direction);
        }
        return target;
    }

    /// <summary>
    /// The same per-direction cone search as the EventSystem variant.
    /// </summary>
    private FocusItem GetAdjacentItemEnhanced(FocusDirection direction, List<FocusItem> items)
    {
        FocusItem target = null;
        float m_angle = 0.0f;
        if (items != null && items.Count > 0)
        {
            Vector3 dir = Vector3.up;
            switch (direction)
            {
                case FocusDirection.Up:
                    {
                        dir = Vector3.up;
                        m_angle = up_angle > 0 ? up_angle : Angle;
                    }
                    break;
                case FocusDirection.Down:
                    {
                        dir = Vector3.down;
                        m_angle = down_angle > 0 ? down_angle : Angle;
                    }
                    break;
                case FocusDirection.Left:
                    {
                        dir = Vector3.left;
                        m_angle = left_angle > 0 ? left_angle : Angle;
                    }
                    break;
                case FocusDirection.Right:
                    {
                        dir = Vector3.right;
                        m_angle = right_angle > 0 ? right_angle : Angle;
                    }
                    break;
            }
            var pos = GetPosition();
            float dist = 0.0f;
            for (int i = 0; i < items.Count; ++i)
            {
                if (items[i] == this || items[i] == null)
                {
                    continue;
                }
                Vector3 tmpPos = items[i].GetPosition();
                Vector3 tmpDir = tmpPos - pos;
                if (Vector3.Dot(dir, tmpDir) > 0 && Vector3.Angle(dir, tmpDir) < m_angle)
                {
                    if (target == null)
                    {
                        target = items[i];
                        dist = Vector3.Distance(pos, tmpPos);
                        continue;
                    }
                    else
                    {
                        var tmpDist = Vector3.Distance(pos, tmpPos);
                        if (tmpDist < dist)
                        {
                            dist = tmpDist;
                            target = items[i];
                        }
                    }
                }
            }
        }
        return target;
    }

    /// <summary>
    /// Confirms with the same synthetic pointer click as the EventSystem variant.
    /// </summary>
    public override void Confirm()
    {
        ExecuteEvents.Execute(gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }

    //仅仅是按键时需要实时响应滑动此方法
    public override void OnFocus()
    {
        LocateItem();
    }

    /// <summary>
    /// Starts a scroll tween of one _increment in the pressed direction and reports whether one was
    /// started. Nothing happens when that axis is disabled or already within 0.01 of its end.
    /// </summary>
    private bool DoScroll(FocusDirection direction)
    {
        bool isScrolled = false;
        float time = 0.5f;
        switch (direction)
        {
            case FocusDirection.Up:
                {
                    // Vertical normalized position 1 is the top, so Up adds. At 0.95 with
                    // increment 0.1, the result 1.05 is clamped to 1; at 0.995 the 0.99 check
                    // stops any scroll.
                    if (_scrollRect.vertical && _scrollRect.verticalNormalizedPosition < 0.99f)
                    {
                        float newValue = _scrollRect.verticalNormalizedPosition + _increment;
                        if (newValue > 1)
                        {
                            newValue = 1;
                        }
                        // DOTween's SetUpdate(true) makes the tween ignore Time.timeScale, so
                        // scrolling still works while the game is paused. The tween runs for 0.5 s
                        // after this returns, so a quick second press reads a position that is
                        // still moving.
                        _scrollRect.DOVerticalNormalizedPos(newValue, time).SetUpdate(true);
                        isScrolled = true;
                    }
                }
                break;
            case FocusDirection.Down:
                {
                    if (_scrollRect.vertical && _scrollRect.verticalNormalizedPosition > 0.01f)
                    {
                        float newValue = _scrollRect.verticalNormalizedPosition - _increment;
                        if (newValue < 0)
                        {
                            newValue = 0;
                        }
                        _scrollRect.DOVerticalNormalizedPos(newValue, time).SetUpdate(true);
                        isScrolled = true;
                    }
                }
                break;
            case FocusDirection.Left:
                {
                    // Horizontal 0 is the left end, so Left subtracts and Right adds.
                    if (_scrollRect.horizontal && _scrollRect.horizontalNormalizedPosition > 0.01f)
                    {
                        float newValue = _scrollRect.horizontalNormalizedPosition - _increment;
                        if (newValue < 0)
                        {
                            newValue = 0;
                        }
                        _scrollRect.DOHorizontalNormalizedPos(newValue, time).SetUpdate(true);
                        isScrolled = true;
                    }
                }
                break;
            case FocusDirection.Right:
                {
                    if (_scrollRect.horizontal && _scrollRect.horizontalNormalizedPosition < 0.99f)
                    {
                        float newValue = _scrollRect.horizontalNormalizedPosition + _increment;
                        if (newValue > 1)
                        {
                            newValue = 1;
                        }
                        _scrollRect.DOHorizontalNormalizedPos(newValue, time).SetUpdate(true);
                        isScrolled = true;
                    }
                }
                break;
        }
        return isScrolled;
    }

    /// <summary>
    /// On each axis the ScrollRect allows, shifts the list content by exactly the amount the item
    /// overhangs the viewport, plus _delta. It then clamps the normalized positions to 0..1.
    /// </summary>
    private void LocateItem()
    {
        if (!_isViewPortCornerInited)
        {
            _isViewPortCornerInited = true;
            InitViewPortCornners();
        }

        Vector3 deltaPos = _scrollRect.content.position;

        var corners = new Vector3[4];
        GetComponent<RectTransform>().GetWorldCorners(corners);
        if (_scrollRect.horizontal)
        {
            // Example: viewport left edge 0, item left edge -30, _delta 5. The content moves right
            // by 35, leaving the item's left edge at 5. Because of the else, an item wider than
            // the viewport is aligned only to the left edge.
            if (corners[0].x < _leftX)
            {
                deltaPos.x += _leftX - corners[0].x + _delta;
            }
            else if (corners[2].x > _rightX)
            {
                deltaPos.x += _rightX - corners[2].x - _delta;
            }
        }
        if (_scrollRect.vertical)
        {
            if (corners[0].y < _downY)
            {
                // Same rule vertically: an item below the bottom edge raises the content, and one
                // above the top edge lowers it.
                deltaPos.y += _downY - corners[0].y + _delta;
            }
            else if (corners[2].y > _upY)
            {
                deltaPos.y += _upY - corners[2].y - _delta;
            }
        }

        // Set directly rather than tweened, so the jump happens in the same frame as OnFocus.
        _scrollRect.content.position = deltaPos;

        // Clamping pulls the content back if the shift went past either end of the scroll range,
        // so the item may then stay partly outside the viewport.
        if (_scrollRect.horizontalNormalizedPosition < 0)
        {
            _scrollRect.horizontalNormalizedPosition = 0;
        }
        if (_scrollRect.horizontalNormalizedPosition > 1)
        {
            _scrollRect.horizontalNormalizedPosition = 1;
        }
        if (_scrollRect.verticalNormalizedPosition < 0)
        {
            _scrollRect.verticalNormalizedPosition = 0;
        }
        if (_scrollRect.verticalNormalizedPosition > 1)
        {
            _scrollRect.verticalNormalizedPosition = 1;
        }
    }
}

/// <summary>
/// Variant for an item in an inner ScrollRect nested inside an outer one. Scrolling on navigation
/// moves only the inner list, while focus brings the item into view in both.
/// </summary>
public class FocusItemForScrollerDouble : FocusItem
{
    [SerializeField]
    [Header("最外层滑动列表组件")]
    private ScrollRect _parentScrollRect;
    [SerializeField]
    [Header("滑动列表组件")]
    private ScrollRect _scrollRect;
    [SerializeField]
    [Header("是否需要滑到列表尽头")]
    private bool _forceScrollOver;
    [SerializeField]
    [Range(0, 1)]
    [Header("滑动值增量")]
    private float _increment = 0.1f;
    [Space]
    [SerializeField]
    [Header("检索顶部聚焦项的夹角最大值")]
    private float up_angle;
    [SerializeField]
    [Header("检索底部聚焦项的夹角最大值")]
    private float down_angle;
    [SerializeField]
    [Header("检索左边聚焦项的夹角最大值")]
    private float left_angle;
    [SerializeField]
    [Header("检索右边聚焦项的夹角最大值")]
    private float right_angle;

    private bool _isViewPortCornerInited = false;
    /// <summary>
    /// Viewport edges in world space, packed as (left x, top y, right x, bottom y) to match
    /// GetViewPortCornners.
    /// </summary>
    private Vector4 _parentBorder;
    private Vector4 _border;

    private Vector4 GetViewPortCornners(RectTransform rt)
    {
        var corner = new Vector3[4];
        rt.GetWorldCorners(corner);
        return new Vector4(corner[0].x, corner[2].y, corner[2].x, corner[0].y);
    }

    public override void Confirm()
    {
        ExecuteEvents.Execute(gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }

    public override void OnFocus()
    {
        // Both borders are read before either move, from each viewport's current world rectangle.
        if (!_isViewPortCornerInited)
        {
            _border = GetViewPortCornners(_scrollRect.GetComponent<RectTransform>());
            _parentBorder = GetViewPortCornners(_parentScrollRect.GetComponent<RectTransform>());
        }

        // Inner first, then outer. LocateItem reads the item's corners fresh, so the outer step
        // sees where the inner step left the item and moves the whole inner list with it if
        // needed.
        LocateItem(_scrollRect, _border);
        LocateItem(_parentScrollRect, _parentBorder);
    }

    /// <summary>
    /// Same flow as the single-list variant, with DoScroll acting only on the inner ScrollRect.
    /// </summary>
    public override FocusItem GetAdjacentItem(FocusDirection direction, List<FocusItem> items)
    {
        if (_forceScrollOver && DoScroll(direction))
        {
            return null;
        }
        FocusItem target = GetAdjacentItemEnhanced(direction, items);
        if (target == null && items != null && items.Count > 0)
        {
            DoScroll(direction);
        }
        return target;
    }

    /// <summary>
    /// Like the single-list LocateItem, but it uses the given border and adds no margin. border.x
    /// and border.z are the left and right edges; border.w and border.y are the bottom and top.
    /// </summary>
    private void LocateItem(ScrollRect scrollRect, Vector4 border)
    {
        Vector3 deltaPos = scrollRect.content.position;

        var corners = new Vector3[4];
        GetComponent<RectTransform>().GetWorldCorners(corners);
        if (scrollRect.horizontal)
        {
            if (corners[0].x < border.x)
            {
                deltaPos.x += border.x - corners[0].x;
            }
            else if (corners[2].x > border.z)
            {
                deltaPos.x += border.z - corners[2].x;
            }
        }
        if (scrollRect.vertical)
        {
            if (corners[0].y < border.w)
            {
                deltaPos.y += border.w - corners[0].y;
            }
            else if (corners[2].y > border.y)
            {
                deltaPos.y += border.y - corners[2].y;
            }
        }

        scrollRect.content.position = deltaPos;

        if (scrollRect.horizontalNormalizedPosition < 0)
        {
            scrollRect.horizontalNormalizedPosition = 0;
        }
        if (scrollRect.horizontalNormalizedPosition > 1)
        {
            scrollRect.horizontalNormalizedPosition = 1;
        }
        if (scrollRect.verticalNormalizedPosition < 0)
        {
            scrollRect.verticalNormalizedPosition = 0;
        }
        if (scrollRect.verticalNormalizedPosition > 1)
        {
            scrollRect.verticalNormalizedPosition = 1;
        }
    }

    /// <summary>
    /// The same per-direction cone search as the other variants.
    /// </summary>
    private FocusItem GetAdjacentItemEnhanced(FocusDirection direction, List<FocusItem> items)
    {
        FocusItem target = null;
        float m_angle = 0.0f;
        if (items != null && items.Count > 0)
        {
            Vector3 dir = Vector3.up;
            switch (direction)
            {
                case FocusDirection.Up:
                    {
                        dir = Vector3.up;
                        m_angle = up_angle > 0 ? up_angle : Angle;
                    }
                    break;
                case FocusDirection.Down:
                    {
                        dir = Vector3.down;
                        m_angle = down_angle > 0 ? down_angle : Angle;
                    }
                    break;
                case FocusDirection.Left:
                    {
                        dir = Vector3.left;
                        m_angle = left_angle > 0 ? left_angle : Angle;
                    }
                    break;
                case FocusDirection.Right:
                    {
                        dir = Vector3.right;
                        m_angle = right_angle > 0 ? right_angle : Angle;
                    }
                    break;
            }
            var pos = GetPosition();
            float dist = 0.0f;
            for (int i = 0; i < items.Count; ++i)
            {
                if (items[i] == this || items[i] == null)
                {
                    continue;
                }
                Vector3 tmpPos = items[i].GetPosition();
                Vector3 tmpDir = tmpPos - pos;
                if (Vector3.Dot(dir, tmpDir) > 0 && Vector3.Angle(dir, tmpDir) < m_angle)
                {
                    if (target == null)
                    {
                        target = items[i];
                        dist = Vector3.Distance(pos, tmpPos);
                        continue;
                    }
                    else
                    {
                        var tmpDist = Vector3.Distance(pos, tmpPos);
                        if (tmpDist < dist)
                        {
                            dist = tmpDist;
                            target = items[i];
                        }
                    }
                }
            }
        }
        return target;
    }

    /// <summary>
    /// Same stepping rules as the single-list DoScroll; the outer ScrollRect is never scrolled
    /// here.
    /// </summary>
    private bool DoScroll(FocusDirection direction)
    {
        bool isScrolled = false;
        float time = 0.5f;
        switch (direction)
        {
            case FocusDirection.Up:
                {
                    if (_scrollRect.vertical && _scrollRect.verticalNormalizedPosition < 0.99f)
                    {
                        float newValue = _scrollRect.verticalNormalizedPosition + _increment;
                        if (newValue > 1)
                        {
                            newValue = 1;
                        }
                        _scrollRect.DOVerticalNormalizedPos(newValue, time).SetUpdate(true);
                        isScrolled = true;
                    }
                }
                break;
            case FocusDirection.Down:
                {
                    if (_scrollRect.vertical && _scrollRect.verticalNormalizedPosition > 0.01f)
                    {
                        float newValue = _scrollRect.verticalNormalizedPosition - _increment;
                        if (newValue < 0)
                        {
                            newValue = 0;
                        }
                        _scrollRect.DOVerticalNormalizedPos(newValue, time).SetUpdate(true);
                        isScrolled = true;
                    }
                }
                break;
            case FocusDirection.Left:
                {
                    if (_scrollRect.horizontal && _scrollRect.horizontalNormalizedPosition > 0.01f)
                    {
                        float newValue = _scrollRect.horizontalNormalizedPosition - _increment;
                        if (newValue < 0)
                        {
                            newValue = 0;
                        }
                        _scrollRect.DOHorizontalNormalizedPos(newValue, time).SetUpdate(true);
                        isScrolled = true;
                    }
                }
                break;
            case FocusDirection.Right:
                {
                    if (_scrollRect.horizontal && _scrollRect.horizontalNormalizedPosition < 0.99f)
                    {
                        float newValue = _scrollRect.horizontalNormalizedPosition + _increment;
                        if (newValue > 1)
                        {
                            newValue = 1;
                        }
                        _scrollRect.DOHorizontalNormalizedPos(newValue, time).SetUpdate(true);
                        isScrolled = true;
                    }
                }
                break;
        }

        return isScrolled;
    }

    /// <summary>
    /// Sets both lists at runtime. OnFocus uses both and DoScroll uses the inner one, so both must
    /// be assigned before use.
    /// </summary>
    public void SetScrollRect(ScrollRect outer, ScrollRect inner)
    {
        _parentScrollRect = outer;
        _scrollRect = inner;
    }
}
