/*
 * Fills the last page of a book with recommended entries: each time the page is shown it draws
 * distinct random indices, one per list slot, and hands the matching item infos to the slot
 * components.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
public class UIPicBookLastPage : UIBase
{
    /// <summary>
    /// 推荐绘本数量
    /// </summary>
    public static int RecommendBookCount = 3;
    [SerializeField]
    private Button readAgainBtn;
    [SerializeField]
    private Button shareBtn;
    [SerializeField]
    private PictureBookListItem[] picBookItemArray;

    private PictureBookItemInfo[] _itemInfoArray;
    public PictureBookItemInfo[] ItemInfoArray
    {
        set { _itemInfoArray = value; }
    }
    public override void OnCreate()
    {
        base.OnCreate();
    }

    public override void OnVisible()
    {
        base.OnVisible();
        PictureBookItemInfo[] infoArray = ProxyPictureBook.Instance.GetItemDataArray(ProxyPictureBook.Instance.CurSelectBookInfo.ThemeId);
        // One index per slot, drawn from 0 to infoArray.Length - 1; these indices select from
        // _itemInfoArray, which must be assigned and at least that long.
        int[] num = GetDiffentNum(0, infoArray.Length, picBookItemArray.Length);
        for (int i = 0; i < picBookItemArray.Length; i++)
        {
            picBookItemArray[i].SetInfo(_itemInfoArray[num[i]]);
        }
    }

    public override void OnBackPressed()
    {
    }
    /// <summary>
    /// Draws count distinct ints from [min, max) by removing each pick from a candidate list; e.g.
    /// min 0, max 5, count 3 could give 4, 0, 2. count must not exceed max - min, otherwise the
    /// candidate list runs empty and indexing it throws.
    /// </summary>
    private int[] GetDiffentNum(int min, int max, int count)
    {
        System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
        System.Collections.Generic.List<int> list2 = new System.Collections.Generic.List<int>();
        for (int i = min; i < max; i++)
        {
            list2.Add(i);
        }
        for (int j = 0; j < count; j++)
        {
            int index = UnityEngine.Random.Range(0, list2.Count);
            list.Add(list2[index]);
            list2.RemoveAt(index);
        }
        return list.ToArray();
    }

}
