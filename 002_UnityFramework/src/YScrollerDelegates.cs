using UnityEngine;

/// <summary>
/// YScroller 回调：cell进入显示范围时设置内容
/// </summary>
public delegate void SetYScrollCellView(YScrollerCellView cell, int dataIndex);

/// <summary>
/// YScroller 回调：cell被回收，此时DataIndex仍有效
/// </summary>
public delegate void OnYScrollCellRecycle(YScrollerCellView cell);

/// <summary>
/// YScroller 回调：滚动位置变化
/// </summary>
public delegate void OnYScrollValueChange(Vector2 value);
