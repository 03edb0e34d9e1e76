/*
 * Keeps one keyboard-driven focus for the UI and shows a gesture tip object over whichever item
 * has focus. Items register themselves and are grouped into containers by their FocusRoot string.
 * Callers open or close a container by name with SetActivateState. Arrow keys move focus to a
 * neighbour found among the items of all active containers, and the confirm keys call Confirm on
 * the focused item. Screen positions are turned into world positions through the assigned Camera.
 * That applies to the tip and to a separate drag-target select box.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
public class FocusManager : MonoBehaviour
{
    /// <summary>
    /// 全局实例
    /// </summary>
    public static FocusManager Instance
    {
        // Returns null until Awake has run, and the most recent Awake overwrites it.
        get
        {
            return _instance;
        }
    }


    /// <summary>
    /// 光标和当前选机项对象
    /// </summary>

    public OptionButton SelectOption
    {
        get { return selectOption; }
        set
        {
            selectOption = value;
        }
    }


    #region Public
    #endregion


    private static FocusManager _instance;

    [Header("提示手势")]
    [SerializeField] private GameObject FocusTipObj;
    [Header("拖拽目标区域选中框")]
    [SerializeField] private Transform SelectTipObj;
    /// <summary>
    /// Converts the screen-space positions from FocusItem.GetPosition and ShowSelectTip into world
    /// space, so it must be assigned before any focus or select tip is shown.
    /// </summary>
    [SerializeField] private Camera Camera;
    //当前开放交互的组件
    private List<FocusCotainer> _focusContainers = new List<FocusCotainer>();
    //光标和当前选中项
    private FocusItem _currentFocusItem;

    private OptionButton selectOption;


    /// <summary>
    /// Turning off EventSystem navigation events keeps Unity's built-in UI navigation from also
    /// reacting to the arrow keys. This needs EventSystem.current to exist when Awake runs.
    /// </summary>
    private void Awake()
    {
        //记录全局实例并跨场景保留
        _instance = this;
        // Keeping the object alive across scene loads also keeps every registered container and
        // the current focus.
        DontDestroyOnLoad(this.gameObject);


        //关闭事件传递
        EventSystem.current.sendNavigationEvents = false;
    }



    /// <summary>
    /// The arrow and joystick/confirm checks form one else-if chain, so at most one of them runs
    /// per frame.
    /// </summary>
    private void Update()
    {
        //处理键盘输入
        //上
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            OnKeyUpClick();
        }
        //下
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            OnKeyDownClick();
        }
        //左
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            OnKeyLeftClick();
        }
        //右
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            OnKeyRightClick();
        }
        //确定
        else if (Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown((KeyCode)10))
        {
            OnKeyConfirmClick();
        }
        // Return is tested outside the chain, so a frame with both an arrow press and Return both
        // moves focus and confirms.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            OnKeyConfirmClick();
        }
        //持续性更新焦点位置
        if (_currentFocusItem != null && _currentFocusItem.IsUpatePos && FocusTipObj.activeSelf)
        {
            // Passing immediate as true makes the tip jump each frame rather than start a new
            // tween every frame.
            MoveTipObj(_currentFocusItem.GetPosition(), true);
        }
    }


    /// <summary>
    /// 添加焦点目标
    /// </summary>
    /// <param name="item"></param>
    public void Register(FocusItem item)
    {
        if (item == null)
        {
            return;
        }
        // Containers are created lazily, so the first item with a new FocusRoot adds a container
        // at the end of the list.
        FocusCotainer container = GetContainer(item.FocusRoot);
        if (container == null)
        {
            container = new FocusCotainer(item.FocusRoot);
            _focusContainers.Add(container);
        }
        container.AddFocusItem(item);
    }


    /// <summary>
    /// 移除焦点目标
    /// </summary>
    public void UnRegister(FocusItem item)
    {
        if (item == null)
        {
            return;
        }
        //存储中移除对应组件
        FocusCotainer container = GetContainer(item.FocusRoot);
        if (container != null)
        {
            // Removal happens before the focus check, so the refresh below can no longer pick the
            // removed item.
            container.RomoveFocusItem(item);
        }
        //被移除的如果为当前激活焦点将清空当前焦点
        if (_currentFocusItem == item)
        {
            _currentFocusItem.OnLoseFocus();
            _currentFocusItem = null;
            // The replacement is picked from every active container, not only the removed item's
            // own container.
            RefreshFocusState(GetAvailableItems());
        }
    }


    /// <summary>
    /// 设置焦点目标
    /// </summary>
    /// <param name="item"></param>
    public void Focus(FocusItem item)
    {
        //非法数据取消本次操作
        if (item == null)
        {
            return;
        }
        //判断当前选中对象是否需要取消
        if (_currentFocusItem != null)
        {
            // Passing the item that already has focus still calls OnLoseFocus and then OnFocus on
            // it.
            _currentFocusItem.OnLoseFocus();
        }
        //目标对象获取选中需要执行的操作
        item.OnFocus();
        // The tip is moved before it is shown. While it is hidden it jumps to the item; while it
        // is visible and IsUpatePos is false, it tweens for 0.2 seconds.
        MoveTipObj(item.GetPosition(), item.IsUpatePos);
        ShowOrHideTipObj(true);
        //进行对象交替
        _currentFocusItem = item;
    }


    /// <summary>
    /// 设置某一区域是否开放焦点交互
    /// </summary>
    public void SetActivateState(string focusRoot, bool isAvtivate, bool autoFocus = true)
    {
        if (this.gameObject == null)
        {
            return;
        }
        // A coroutine needs this component to be active. The deferral lets items registered
        // earlier in the same frame be counted.
        StartCoroutine(IE_SetActivateState(focusRoot, isAvtivate, autoFocus));
    }

    private IEnumerator IE_SetActivateState(string focusRoot, bool isAvtivate, bool autoFocus)
    {
        //等待一帧确保动态加载的对象收集完成
        yield return new WaitForEndOfFrame();
        //获取对应的区域存储容器
        FocusCotainer container = GetContainer(focusRoot);
        if (container != null)
        {
            //对容器进行激活或失效操作
            container.SetActivateState(isAvtivate);
            //如果为激活状态，重新计算焦点
            if (isAvtivate)
            {
                if (autoFocus == true)
                {
                    // Activation with autoFocus searches only this container. If the container is
                    // empty, it falls back to the other active containers.
                    RefreshFocusState(container.Items);
                }
            }
            //否则
            else
            {
                //自动定位时在剩余可用组件中重新定位
                if (autoFocus == true)
                {
                    RefreshFocusState(GetAvailableItems());
                }
                else if (_currentFocusItem != null && container.Items.Count > 0)
                {
                    // Without autoFocus, focus is dropped only when it sits inside the closed
                    // container; OnLoseFocus is not called here.
                    foreach (FocusItem item in container.Items)
                    {
                        if (_currentFocusItem.Equals(item))
                        {
                            //当前焦点在失效区域内时仅清空当前焦点
                            _currentFocusItem = null;
                            ShowOrHideTipObj(false);
                            break;
                        }
                    }
                }
            }
        }
        //找不到对应区域且激活则清除当前焦点
        else if (isAvtivate == true)
        {
            // Deactivating an unknown root does nothing.
            ClearCurrentFocus();
        }
    }


    #region Private  
    /// <summary>
    /// 基于传入的组件或总的激活组件进行焦点定位
    /// </summary>
    private void RefreshFocusState(List<FocusItem> items)
    {
        // Picks the first item with IsPreferent set, otherwise the first item. For example, with
        // [A, B(preferent), C(preferent)], B gets focus.
        if (items.Count > 0)
        {
            //优先重复选中首选对象
            bool find = false;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].IsPreferent)
                {
                    Focus(items[i]);
                    find = true;
                    break;
                }
            }
            if (!find)
            {
                //否则选中第一个对象
                Focus(items[0]);
            }
        }
        //否则
        else
        {
            //查找下一个存在多个组件的开放区域进行定位
            bool has = false;
            // The recursion goes at most one level, because the chosen container is non-empty.
            for (int i = 0; i < _focusContainers.Count; i++)
            {
                if (_focusContainers[i].IsActivate && _focusContainers[i].Items.Count > 0)
                {
                    has = true;
                    RefreshFocusState(_focusContainers[i].Items);
                    break;
                }
            }
            if (!has)
            {
                ClearCurrentFocus();
            }
        }
    }


    /// <summary>
    /// 根据输入区域获取存储容器
    /// </summary>
    private FocusCotainer GetContainer(string focusRoot)
    {
        // Matching uses string equality on the root name and returns the first container that
        // matches.
        if (_focusContainers == null)
        {
            return null;
        }
        for (int i = 0; i < _focusContainers.Count; i++)
        {
            if (_focusContainers[i].FocusRooot.Equals(focusRoot))
            {
                return _focusContainers[i];
            }
        }
        return null;
    }


    /// <summary>
    /// 获取当前可用的组件列表
    /// </summary>
    private List<FocusItem> GetAvailableItems()
    {
        // Builds a new list on each call, concatenated in container registration order. That is
        // why items[0] in RefreshFocusState is the first item of the earliest-registered active
        // container.
        List<FocusItem> result = new List<FocusItem>();
        for (int i = 0; i < _focusContainers.Count; i++)
        {
            if (_focusContainers[i].IsActivate)
            {
                result.AddRange(_focusContainers[i].Items);
            }
        }
        return result;
    }




    /// <summary>
    /// 清除当前选中项
    /// </summary>
    private void ClearCurrentFocus()
    {
        if (_currentFocusItem != null)
        {
            // Only the reference is cleared; the tip is hidden even when nothing had focus.
            _currentFocusItem = null;
        }
        ShowOrHideTipObj(false);
    }



    /// <summary>
    /// 上（键盘）
    /// </summary>
    private void OnKeyUpClick()
    {
        // Focus ignores null, so when GetAdjacentItem finds no neighbour, focus stays where it is.
        // With nothing focused, any arrow key picks an initial focus instead.
        if (_currentFocusItem != null)
        {
            Focus(_currentFocusItem.GetAdjacentItem(FocusDirection.Up, GetAvailableItems()));
        }
        else
        {
            RefreshFocusState(GetAvailableItems());
        }
    }
    /// <summary>
    /// 下（键盘）
    /// </summary>
    private void OnKeyDownClick()
    {
        if (_currentFocusItem != null)
        {
            Focus(_currentFocusItem.GetAdjacentItem(FocusDirection.Down, GetAvailableItems()));
        }
        else
        {
            RefreshFocusState(GetAvailableItems());
        }
    }
    /// <summary>
    /// 左（键盘）
    /// </summary>
    private void OnKeyLeftClick()
    {
        if (_currentFocusItem != null)
        {
            Focus(_currentFocusItem.GetAdjacentItem(FocusDirection.Left, GetAvailableItems()));
        }
        else
        {
            RefreshFocusState(GetAvailableItems());
        }
    }
    /// <summary>
    /// 右（键盘）
    /// </summary>
    private void OnKeyRightClick()
    {
        if (_currentFocusItem != null)
        {
            Focus(_currentFocusItem.GetAdjacentItem(FocusDirection.Right, GetAvailableItems()));
        }
        else
        {
            RefreshFocusState(GetAvailableItems());
        }
    }


    /// <summary>
    /// 确定（键盘）
    /// </summary>
    private void OnKeyConfirmClick()
    {
        // Confirm does nothing until some item has focus.
        if (_currentFocusItem != null)
        {
            _currentFocusItem.Confirm();
        }
    }




    /// <summary>
    /// 显示或隐藏提示手势
    /// </summary>
    private void ShowOrHideTipObj(bool isShow)
    {
        // All tip visibility changes go through here, so a missing FocusTipObj turns them into
        // no-ops.
        if (FocusTipObj == null)
        {
            return;
        }
        FocusTipObj.SetActive(isShow);
    }


    /// <summary>
    /// 自动移动至指定对象处
    /// </summary>
    /// <param name="targetPos"></param>
    private void MoveTipObj(Vector3 targetPos, bool immediate)
    {
        if (FocusTipObj == null)
        {
            return;
        }
        // ScreenToWorldPoint treats targetPos.z as the distance from the camera.
        targetPos = Camera.ScreenToWorldPoint(targetPos);
        // Killing the running tween stops an older move from overriding this jump or new tween.
        FocusTipObj.transform.DOKill();
        if (!immediate && FocusTipObj.activeSelf)
        {
            // SetUpdate(true) runs the tween on unscaled time, so it still moves while
            // Time.timeScale is 0.
            FocusTipObj.transform.DOMove(targetPos, 0.2f).SetUpdate(true);
        }
        else
        {
            FocusTipObj.transform.position = targetPos;
        }
    }


    /// <summary>
    /// 显示拖拽目标选中框
    /// </summary>
    /// <param name="targetPos"></param>
    public void ShowSelectTip(Vector3 targetPos)
    {
        if (SelectTipObj == null)
        {
            return;
        }
        // The select box jumps straight to the converted point with no tween and is then shown.
        targetPos = Camera.ScreenToWorldPoint(targetPos);
        SelectTipObj.transform.position = targetPos;
        SelectTipObj.gameObject.SetActive(true);
    }


    /// <summary>
    /// 隐藏拖拽目标选中框
    /// </summary>
    public void HideSelectTip()
    {
        // Only hides the box; its last position is kept for the next ShowSelectTip.
        if (SelectTipObj == null)
        {
            return;
        }
        SelectTipObj.gameObject.SetActive(false);
    }

    #endregion
}
