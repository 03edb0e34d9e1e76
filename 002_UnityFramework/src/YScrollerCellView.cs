/*
 * Base component for the cells a YScroller places. It holds the slot and data indices the scroller
 * assigns, and on first access it sets its rect's anchors and pivot to the top-left to match the
 * scroller's top-left positions.
 */
using UnityEngine;

public class YScrollerCellView : MonoBehaviour
{
    [System.NonSerialized]
    public int CellIndex;
    [System.NonSerialized]
    public int DataIndex;

    RectTransform _rectTransform;
    public RectTransform RectTransform
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
                _rectTransform.anchorMax = new Vector2(0, 1);
                _rectTransform.anchorMin = new Vector2(0, 1);
                _rectTransform.pivot = new Vector2(0, 1);
            }
            return _rectTransform;
        }
    }
    public virtual void RefreshContent() { }
}
