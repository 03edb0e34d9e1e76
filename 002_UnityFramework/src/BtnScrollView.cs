/*
 * Tells a short tap on a UI Button or Toggle apart from a swipe, so that a subclass can react to
 * taps inside scrollable content by overriding ClickHandler. When mouse button 0 goes down, Update
 * records the pointer position. If a UI raycast hits something, it also keeps the EventSystem's
 * current selection, as long as that object carries a Button or Toggle. On release it measures the
 * travel along the axis set by isHorizontal and isVertical and scales errorDis by a screen ratio.
 * It calls ClickHandler only when the travel stays inside that band and a selection was kept, then
 * resets both pieces of state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityFramework;

//可设置横向或纵向检测，检测滑动方向
public class BtnScrollView : MonoBehaviour
{
    public bool isHorizontal;
    public bool isVertical;
    protected Vector2 _touchDownPos;//点击开始处
    protected GameObject SelectedGameObject;
    public float errorDis = 100f;//滑动距离误差

    /// <summary>
    /// 判断鼠标是否处在一物体上
    /// </summary>
    /// <returns></returns>
    public static bool IsPointerOverGameObject()
    {
        //实例化点击事件 
        PointerEventData eventData = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);

        //将点击位置的屏幕坐标赋值给点击事件 
        eventData.pressPosition = Input.mousePosition;
        eventData.position = Input.mousePosition;

        //向点击处发射射线 
        List<RaycastResult> list = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, list);

        // True when any raycaster registered with the current EventSystem reports a hit under the
        // mouse, whatever object that hit belongs to.
        return list.Count > 0;
    }

    /// <summary>
    /// 判断是否点击物体
    /// </summary>
    public static bool IsPointerInGameObject(GameObject needClickObj)
    {

        //实例化点击事件 
        PointerEventData eventData = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);

        //将点击位置的屏幕坐标赋值给点击事件 
        eventData.pressPosition = Input.mousePosition;
        eventData.position = Input.mousePosition;

        //向点击处发射射线 
        List<RaycastResult> list = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, list);

        List<GameObject> hitObj = new List<GameObject>();
        for (int i = 0; i < list.Count; i++)
        {
            hitObj.Add(list[i].gameObject);
        }
        // Matches only the exact object given, so a hit on one of its children does not count.
        return hitObj.Contains(needClickObj);
    }

    protected void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _touchDownPos = Input.mousePosition;
            // Without a hit the selection is not stored, so the following release cannot trigger
            // ClickHandler.
            if (IsPointerOverGameObject())
            {
                if (EventSystem.current.currentSelectedGameObject != null)
                {
                    if (EventSystem.current.currentSelectedGameObject.GetComponent<Button>() != null || EventSystem.current.currentSelectedGameObject.GetComponent<Toggle>() != null)
                    {
                        SelectedGameObject = EventSystem.current.currentSelectedGameObject;
                    }

                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            Vector2 touchEndPos = Input.mousePosition;
                float detX;
            //把设计界面坐标转换成屏幕坐标(坐标高宽比不变进行缩放)
            float ratio;
            if (isHorizontal && !isVertical)
            {
                detX = _touchDownPos.x - touchEndPos.x;
                ratio = Screen.width / DeviceManager.Instance.ScreenWidth;
            }
            else if (!isHorizontal && isVertical)
            {
                detX = _touchDownPos.y - touchEndPos.y;
                ratio = Screen.height / DeviceManager.Instance.ScreenHeight;
            }
            else if (isHorizontal && isVertical)
            {
                // With both axes enabled, the straight-line travel between press and release is
                // compared instead of a single coordinate.
                detX = (_touchDownPos - touchEndPos).magnitude;
                ratio = (float)Screen.height / Screen.width / (DeviceManager.Instance.ScreenHeight / DeviceManager.Instance.ScreenWidth);
                
            }
            else
            {
                Debug.Log("未确定滑动方向");
                return;
            }





            // Example with errorDis 100 and ratio 1: pressing at x 500 and releasing at x 440
            // gives detX 60, which is inside (-100, 100), so it counts as a tap. Releasing at x
            // 350 gives 150, which is treated as a swipe.
            if (detX > (0 - errorDis * ratio) && detX < (errorDis * ratio))
            {
                if (SelectedGameObject != null)
                {
                    ClickHandler();
                }
            }
            // Cleared on every release, tap or not, so a later release needs a fresh press on a
            // button before it can trigger anything.
            SelectedGameObject = null;
            _touchDownPos = Vector2.zero;
        }
    }

    /// <summary>
    /// Empty hook for subclasses, called from Update once per qualifying tap.
    /// </summary>
    public virtual void ClickHandler()
    {

    }
}
