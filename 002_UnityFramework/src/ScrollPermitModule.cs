/*
 * Snaps a horizontal ScrollRect to evenly spaced page stops. SetPageARR fills the normalized stops
 * and stores a page callback. While no drag is active and the primary mouse button is up, Update
 * eases the scroll position toward the current target each frame. When a drag ends, the nearest
 * stop is chosen; if that is still the current page, the drag direction moves it one page instead,
 * and the callback receives the new index. A focus change during a drag jumps straight to the
 * nearest stop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ScrollPermitModule : MonoBehaviour
    , IDragHandler
    , IEventSystemHandler
    , IBeginDragHandler
    , IEndDragHandler
{

    public Scrollbar ScrollBar;

    public ScrollRect _scrollRect;

    /// <summary>
    /// Normalized horizontal position that Update eases toward.
    /// </summary>
    private float _targetPos = 1;

    private bool _isDrag = false;

    public List<float> _pageArr = new List<float>();

    private int currentIndex;

    private float mouseBeginX;

    private float mouseEndX;

    private Callback<int> touchEndCallback;
    void Start()
    {
        Init();
    }

    public void Init()
    {
        if (_pageArr.Count > 0)
        {
            _targetPos = _pageArr[0];
            _scrollRect.horizontalNormalizedPosition = 0;
            currentIndex = 0;
        }
        else
        {
            Debug.LogError("List is not Init...");
        }
        mouseBeginX = 0;
        mouseEndX = 0;
    }


    public void SetPageARR(float count, Callback<int> callback)
    {
        touchEndCallback = callback;
        _pageArr.Clear();
        // Example: count 5 gives a step of 0.25 and stops 0, 0.25, 0.5, 0.75 and 1. The last stop
        // is then forced to exactly 1 so float rounding cannot leave it short of the end.
        float fenge = 1.0f / ((float)(count - 1));
        for (int i = 0; i < count; i++)
        {
            _pageArr.Add(fenge * i);
        }
        _pageArr[_pageArr.Count - 1] = 1;
        _targetPos = _pageArr[0];
        Init();
    }

    private void OnEndDrag()
    {
        float value = _scrollRect.horizontalNormalizedPosition;

        // The starting distance of 1 spans the whole normalized range. Ties keep the earlier index
        // because the comparison is strict.
        float needTranceDis = 1;
        int index = 0;
        for (int i = 0; i < _pageArr.Count; i++)
        {
            float check = Mathf.Abs(value - _pageArr[i]);
            if (check < needTranceDis)
            {
                needTranceDis = check;
                index = i;
            }
        }
        // A short drag still turns the page. Example: on page 1 (0.25), a drag to 0.3 is still
        // nearest to page 1; the pointer moved left (begin x greater than end x), so the index
        // becomes 2. A rightward drag goes back one page, and both cases are clamped to the ends.
        if (currentIndex == index)
        {
            if (mouseBeginX > mouseEndX)
            {
                index = Mathf.Clamp(++index, 0, _pageArr.Count - 1);
            }
            if (mouseBeginX < mouseEndX)
            {
                index = Mathf.Clamp(--index, 0, _pageArr.Count - 1);
            }
        }
        currentIndex = index;
        _targetPos = _pageArr[currentIndex];
        mouseEndX = 0;
        mouseBeginX = 0;
        _isDrag = false;
        if (touchEndCallback != null)
        {
            touchEndCallback(currentIndex);
        }
    }

    /// <summary>
    /// Uses the same nearest-stop search as drag end, but without the direction nudge, and StopIn
    /// jumps there at once instead of easing.
    /// </summary>
    private void OnApplicationFocusHandle()
    {
        float value = _scrollRect.horizontalNormalizedPosition;

        float needTranceDis = 1;
        int index = 0;
        for (int i = 0; i < _pageArr.Count; i++)
        {
            float check = Mathf.Abs(value - _pageArr[i]);
            if (check < needTranceDis)
            {
                needTranceDis = check;
                index = i;
            }
        }
        currentIndex = index;
        StopIn(currentIndex);
        mouseEndX = 0;
        mouseBeginX = 0;
        _isDrag = false;
        if (touchEndCallback != null)
        {
            touchEndCallback(currentIndex);
        }
    }
    void Update()
    {
        // Easing pauses while dragging or while the mouse button is held, so it does not fight the
        // user's input.
        if (!_isDrag && !Input.GetMouseButton(0))
        {
            // Moves 10% of the remaining gap each frame: from 0 toward 1 it goes 0.1, 0.19, 0.271
            // and so on, so the speed depends on frame rate.
            float value = Mathf.Lerp(_scrollRect.horizontalNormalizedPosition, _targetPos, 0.1f);
            _scrollRect.horizontalNormalizedPosition = value;
        }
    }

    /// <summary>
    /// Runs on both losing and regaining focus; the focus argument is not read.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (_isDrag)
        {
            OnApplicationFocusHandle();
        }
    }
    /// <summary>
    /// GoTo reaches the page by easing in Update, while StopIn sets the scroll position
    /// immediately.
    /// </summary>
    public void GoTo(int index)
    {
        _isDrag = false;
        _targetPos = _pageArr[index];
        currentIndex = index;
    }

    public void StopIn(int index)
    {
        _isDrag = false;
        float value = _pageArr[index];
        _targetPos = _pageArr[index];
        _scrollRect.horizontalNormalizedPosition = value;
        currentIndex = index;
    }

    public void OnDrag(PointerEventData eventData)
    {
        _isDrag = true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        _isDrag = true;
        // Pointer x is read from Input rather than the event data and compared at drag end to find
        // the direction.
        mouseBeginX = Input.mousePosition.x;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        mouseEndX = Input.mousePosition.x;
        OnEndDrag();
    }
}
