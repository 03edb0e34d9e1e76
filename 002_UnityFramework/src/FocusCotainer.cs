/*
 * Groups FocusItem components under one root name with an on/off activation flag. AddFocusItem and
 * RomoveFocusItem check Contains first, so the same item is never added twice through them. Items
 * is a public field, though, so other code can still change it directly.
 */
using System.Collections.Generic;
using System.Linq;

#region 聚焦容器
public class FocusCotainer
{
    /// <summary>
    /// 根名称
    /// </summary>
    public string FocusRooot
    {
        get; private set;
    }

    /// <summary>
    /// 是否激活
    /// </summary>
    public bool IsActivate
    {
        get; private set;
    }

    public List<FocusItem> Items;

    public FocusCotainer(string focusRoot)
    {
        FocusRooot = focusRoot;
        Items = new List<FocusItem>();
    }

    public void SetActivateState(bool isActivate)
    {
        IsActivate = isActivate;
    }

    public void AddFocusItem(FocusItem item)
    {
        if (!Items.Contains(item))
        {
            Items.Add(item);
        }
    }

    public void RomoveFocusItem(FocusItem item)
    {
        if (Items.Contains(item))
        {
            Items.Remove(item);
        }
    }
}
#endregion
