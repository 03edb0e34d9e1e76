/*
 * Snaps the grid's vertical position to whole rows when a drag ends. The anchored y is clamped at
 * zero and rounded to the nearest multiple of the cell height, and x is kept.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DateGrid : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    //放在这个GridLayoutGroup布局下，可自动拖动对齐，如Feed面板时间轴
    public GridLayoutGroup Grid;
    public void OnBeginDrag(PointerEventData aEventData)
    {
        Vector2 position = Grid.GetComponent<RectTransform>().anchoredPosition;
    }

    public void OnEndDrag(PointerEventData aEventData)
    {
        Vector2 position = Grid.GetComponent<RectTransform>().anchoredPosition;
        float x = position.x;
        float y = position.y;
        if (y < 0)
            y = 0;
        // System.Math.Round rounds halves to even. With cellSize.y 100, y 260 gives 3 rows (300),
        // but y 250 gives 2 rows (200).
        int numY = (int)System.Math.Round(y / Grid.cellSize.y);
        y = Grid.cellSize.y * numY;
        Grid.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
    }

    public void EndDrag()
    {
        Debug.Log("EndDrag...");
    }

    public void OnDrag(PointerEventData aEventData)
    {
    }
}
