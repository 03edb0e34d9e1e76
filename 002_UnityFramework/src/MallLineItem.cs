/*
 * Shows one row of up to four MallItem cells. Awake collects the four serialized cells into a list
 * in order, so SetStoreItemDatas must run after Awake. Each call may remember a scroll rect,
 * stores the data and refreshes all four slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MallLineItem : MonoBehaviour
{
    [SerializeField] MallItem _MallItem1;
    [SerializeField] MallItem _MallItem2;
    [SerializeField] MallItem _MallItem3;
    [SerializeField] MallItem _MallItem4;
    private List<MallItem> _items;
    private List<StoreItemData> _datas;
    private ScrollRect scrollContainer;


    private void Awake()
    {
        _items = new List<MallItem>();
        _items.Add(_MallItem1);
        _items.Add(_MallItem2);
        _items.Add(_MallItem3);
        _items.Add(_MallItem4);
    }

    void Start()
    {
        InitView();
        AddEvents();
    }

    void OnDestroy()
    {
        RemoveEvents();
    }

    private void InitView()
    {
    }
    
    private void UpdateView()
    {
        // Slots beyond the data count are hidden. For example, two items fill slots 0 and 1 and
        // hide slots 2 and 3. Any data beyond four items is not shown.
        for (int i = 0; i < 4; i++)
        {
            if (i < _datas.Count)
            {
                _items[i].gameObject.SetActive(true);
                _items[i].SetItemData(_datas[i]);
            }
            else
            {
                _items[i].gameObject.SetActive(false);
            }
        }
    }

    private void AddEvents()
    {
        
    }

    private void RemoveEvents()
    {
        
    }

    public void SetStoreItemDatas(List<StoreItemData> datas, ScrollRect rect = null)
    {
        if (rect != null)
        {
            scrollContainer = rect;
        }
        _datas = datas;
        UpdateView();
    }
}
