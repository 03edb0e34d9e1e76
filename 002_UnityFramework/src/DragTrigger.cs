/*
 * Invokes dragCallback from a drag event only when this event's pointer delta exceeds every
 * nonzero dragThrehold component, in that component's sign; a zero component is ignored and clicks
 * do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 用来识别拖动
/// </summary>
public class DragTrigger : MonoBehaviour, IDragHandler, IPointerClickHandler
{
    
	public Vector2 dragThrehold;
	
	public Action dragCallback;
	Vector2 _dragOffset;
	
	public void OnDrag(PointerEventData eventData)
	{
        //防单向拖动
        if (dragThrehold.x != 0 && eventData.delta.x / dragThrehold.x <= 1) return;
        // Example: threshold (0, 10) and delta.y 15 gives 1.5, so the callback fires, while
        // delta.y 8 or -15 returns early.
        if (dragThrehold.y != 0 && eventData.delta.y / dragThrehold.y <= 1)
	    return;
	    dragCallback?.Invoke();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
	}

}
