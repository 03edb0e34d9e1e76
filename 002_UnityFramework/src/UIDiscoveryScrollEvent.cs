/*
 * Turns over-scrolling of a ScrollRect into two callbacks: dragging past the top arms a refresh,
 * dragging past the bottom arms a load-more, and releasing fires whichever one is armed. OnDrag
 * sets the tip texts and the armed event from verticalNormalizedPosition; OnEndDrag calls the
 * event and disarms it. Init supplies the callbacks, and AddToTheEnd(true) turns off the bottom
 * trigger.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIDiscoveryScrollEvent : MonoBehaviour,IDragHandler, IEndDragHandler
{

    [SerializeField] private Text topTip;
    [SerializeField] private Text bottomTip;

    ScrollRect scrollRect;
    Callback _refreshEvent;
    Callback _addNewEvent;
    bool _addToTheEnd;
    DragEventType _eventType;

    #region Mono

    void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
        if (scrollRect == null)
        {
            // Without a ScrollRect on the same object, this component removes itself.
            Destroy(this);
        }
    }

    #endregion

    public void Init(Callback refEvent, Callback addEvent)
    {
        _refreshEvent = refEvent;
        _addNewEvent = addEvent;
    }

    public void AddToTheEnd(bool value)
    {
        _addToTheEnd = value;
        // The text is the same for either value; while loading is still allowed, the next bottom
        // drag replaces it.
        bottomTip.text = "我是有底线的";
    }

    #region 实现接口

    ///<summary>
    /// 拖动事件
    ///</summary>
    public void OnDrag(PointerEventData eventData)
    {
        float verticalValue = scrollRect.verticalNormalizedPosition;

        // 顶部触发器
        if (verticalValue > 0)
        {
            if (verticalValue > 1.1)
            {
                topTip.text = "释放刷新";

                if(_refreshEvent != null)
                {
                    _eventType = DragEventType.REFEVENT;
                }
            }
            else
            {
                topTip.text = "下拉刷新";
                _eventType = DragEventType.NULL;
            }
        }
        else
        {
            // 如果底部也还有，不该之后
            if (!_addToTheEnd)
            {
                // 底部触发器
                if (verticalValue < -0.1)
                {
                    bottomTip.text = "释放加载更多";
                    if(_addNewEvent != null)
                    {
                        _eventType = DragEventType.ADDEVENT;
                    }
                }
                else
                {
                    bottomTip.text = "加载更多";
                    _eventType = DragEventType.NULL;
                }
            }
        }
    }

    ///<summary>
    /// 拖动结束事件
    ///</summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if(_eventType == DragEventType.REFEVENT)
        {
            if(_refreshEvent != null)
            {
                _refreshEvent();
            }
        }
        else if (_eventType == DragEventType.ADDEVENT)
        {
            if (_addNewEvent != null)
            {
                _addNewEvent();
            }
        }

        // The event is disarmed after each release, so the next drag must reach a threshold again.
        _eventType = DragEventType.NULL;
    }
 
    #endregion

    public enum DragEventType
    {
        NULL,
        REFEVENT,
        ADDEVENT
    }
}
