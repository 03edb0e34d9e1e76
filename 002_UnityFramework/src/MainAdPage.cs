/*
 * Feeds a list of store ads to a warp-content list. SetAdDatas stores the list and initializes the
 * list with its count. Whenever the list initializes a cell, ItemRenderer hands that cell the ad
 * at the cell's Index. The handler is registered in Awake and removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainAdPage : MonoBehaviour
{
    [SerializeField] private UIWarpContent _advList;
    private List<StoreAdData> _adDatas = new List<StoreAdData>();
    private ScrollRect tvScrollRect;
    
    private void Awake()
    {
        InitView();
        AddEvents();
    }
    
    private void OnDestroy()
    {
        RemoveEvents();
    }

    private void InitView()
    {
    }

    private void UpdateView()
    {
    }

    private void AddEvents()
    {
        _advList.onInitializeItem += ItemRenderer;
    }

    private void RemoveEvents()
    {
        _advList.onInitializeItem-= ItemRenderer;
    }

    private void ItemRenderer(UIWarpContentItem item)
    {
        (item as HeadAdItem).SetAdData(_adDatas[item.Index]);
    }
    
    public void SetAdDatas(List<StoreAdData> datas, ScrollRect rect = null)
    {
        if (rect != null)
        {
            tvScrollRect = rect;
        }
        _adDatas = datas;
        _advList.Init(_adDatas.Count);
        UpdateView();
    }
}
