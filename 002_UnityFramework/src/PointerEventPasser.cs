/*
 * Forwards any click it receives to PassGameObject, running that object's pointer click handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PointerEventPasser : MonoBehaviour, IPointerClickHandler
{
    private GameObject _passGo;

    public GameObject PassGameObject
    {
        get
        {
            return _passGo;
        }
        set
        {
            _passGo = value;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        ExecuteEvents.Execute(_passGo, eventData, ExecuteEvents.pointerClickHandler);
    }
}
