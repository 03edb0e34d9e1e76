/*
 * Snaps a horizontal ScrollRect to evenly spaced pages. SetPageARR builds the normalized snap
 * positions, stores a page callback and resets to the first page. Drag events record the pointer's
 * start and end x, and on release the nearest page, possibly stepped once by drag direction,
 * becomes the target and is reported to the callback. Update eases the scroll position toward that
 * target while nothing is dragged. A focus change mid-drag jumps straight to the nearest page
 * instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollActivityModul : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler {

    public UnityEngine.UI.Scrollbar ScrollBar;
    public UnityEngine.UI.ScrollRect  _scrollRect;
    float _targetPos = 1;  // 表示ScrollRect的目标位置，是ScrollRect.horizontalNormalizedPosition的值
    public List<float> _pageArr = new List<float>(); // 保存滚动快照
    bool _isDrag = false;
    int currentIndex;  // 表示当前呈现的是第几页
    float mouseBeginX, mouseEndX; // 表示点击手指落下以及离开屏幕的位子
    Callback<int> touchEndCallback;  // ScrollRect.OnEndDrag回调

    // Use this for initialization
    void Start() {
        Init();
    }

    public void Init() {
        if (_pageArr.Count > 0) {
            // Needs SetPageARR or the Inspector to have filled _pageArr first; with an empty list
            // the target and current index are left as they were.
            _targetPos = _pageArr[0];   // 设置初值
            _scrollRect.horizontalNormalizedPosition = 0;

            currentIndex = 0;
        } else {
            Debug.LogError("List is not Init...");
        }

        mouseBeginX = mouseEndX = 0;
    } 

    /// <summary>
    /// 设置页面快照
    /// </summary>
    /// <param name="count">活动总数</param>
    public void SetPageARR(float count, Callback<int> callback) {

        touchEndCallback = callback ;

        _pageArr.Clear();

        // Spacing between snap points in 0..1; with count 5 this is 0.25, giving 0, 0.25, 0.5,
        // 0.75, 1.
        float pageL = 1.0f / (count - 1);
        for (int i = 0; i < count; i++) {
            _pageArr.Add(pageL * i);
        }

        // Forces the last page exactly to 1 so float rounding in pageL * i cannot leave it short
        // of the scroll end.
        _pageArr[_pageArr.Count - 1] = 1;

        _targetPos = _pageArr[0];   // 设置初值
        Init();
    }

    // restore    when you finish drag and let go
    /// <summary>
    /// 结束拖动时，判断方向 ，还原 ，回调 执行
    /// </summary>
    void OnEndDrag() {

        float f = _scrollRect.horizontalNormalizedPosition;
        float diff = 1;
        int index = 0;
        // Picks the snapshot nearest to the released position; if every distance is 1 or more,
        // index stays 0.
        for (int i = 0 ; i < _pageArr.Count ; i++) {
            var targetDiff = Mathf.Abs(f - _pageArr[i]);
            if (targetDiff < diff) {
                diff = targetDiff;
                index = i;
            }
        }

        // Released nearest the page it started on: a leftward drag (start x greater than end x)
        // advances one page and a rightward drag goes back one, clamped to the list bounds, so a
        // short swipe still turns the page.
        if (currentIndex == index) {

            if (mouseBeginX > mouseEndX) {
                index = Mathf.Clamp(++index, 0, _pageArr.Count - 1);
            }
            if (mouseBeginX < mouseEndX) {
                index = Mathf.Clamp(--index, 0, _pageArr.Count - 1);
            }
        }

        currentIndex = index;
        _targetPos = _pageArr[currentIndex];

        mouseEndX = 0;
        mouseBeginX = 0;
        _isDrag = false;
        if (touchEndCallback != null) touchEndCallback(currentIndex);
    }

    /// <summary>
    /// 拖动中断
    /// </summary>
    void OnApplicationFocusHandle() {
        float f = _scrollRect.horizontalNormalizedPosition;
        float diff = 1;
        int index = 0;
        for (int i = 0; i < _pageArr.Count; i++) {
            var targetDiff = Mathf.Abs(f - _pageArr[i]);
            if (targetDiff < diff) {
                diff = targetDiff;
                index = i;
            }
        }

        currentIndex = index;
        StopIn(currentIndex);

        mouseEndX = 0;
        mouseBeginX = 0;
        _isDrag = false;
        if (touchEndCallback != null) touchEndCallback(currentIndex);
    }
    
    void Update() {
        if (!_isDrag && !Input.GetMouseButton(0)) {     // 松手后平滑滚动到目标页
            // Moves 10% of the remaining distance per frame; from 0 toward 0.25 this gives 0.025,
            // then 0.0475, easing in.
            var f = Mathf.Lerp(_scrollRect.horizontalNormalizedPosition, _targetPos, 0.1f);
            _scrollRect.horizontalNormalizedPosition = f;
        }
    }

    /// <summary>
    /// 焦点中断
    /// </summary>
    /// <param name="focus"></param>
    void OnApplicationFocus(bool focus) {
        if (_isDrag) {
            OnApplicationFocusHandle();
        }
    }

    public void GoTo(int index) {
        _isDrag = false;
        _targetPos = _pageArr[index];
        currentIndex = index;
    }

    public void StopIn(int index) {

        _isDrag = false;
        var pos = _pageArr[index];
        _targetPos = _pageArr[index];
        _scrollRect.horizontalNormalizedPosition = pos;
        currentIndex = index;
    }

    public void OnDrag(PointerEventData eventData) {
        _isDrag = true;
    }

    public void OnBeginDrag(PointerEventData eventData) {
        _isDrag = true;
        mouseBeginX = Input.mousePosition.x;
    }
    public void OnEndDrag(PointerEventData eventData) {
        mouseEndX = Input.mousePosition.x;
        OnEndDrag();
    }
}
