/*
 * Stands in for one row of the store grid. It keeps that row's slice of store data and may host a
 * pooled MallLineItem view. Data can arrive before any view is attached, and it is then kept until
 * SetGameObject parents a view under this transform, resets the view's position and scale, and
 * pushes the stored data into it. ReturnMallLineItem detaches the view so it can go back to a
 * pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MallLineContainer : MonoBehaviour
{
    private MallLineItem _mallLineItem;
    private List<StoreItemData> _datas;
    
    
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
    }

    private void AddEvents()
    {
        
    }

    private void RemoveEvents()
    {
        
    }

    public void SetStoreItemDatas(List<StoreItemData> datas, ScrollRect rect = null)
    {
        _datas = datas;
        if (_mallLineItem != null)
        {
            _mallLineItem.SetStoreItemDatas(_datas);
        }
    }
    
    public void SetGameObject(MallLineItem itemObj, ScrollRect rect = null)
    {
        if (_mallLineItem != null && _mallLineItem == itemObj)
        {
            return;
        }

        _mallLineItem = itemObj;
        _mallLineItem.transform.SetParent(transform, false);
        _mallLineItem.transform.localPosition = Vector3.zero;
        _mallLineItem.transform.localScale = Vector3.one;
        _mallLineItem.SetStoreItemDatas(_datas, rect);
    }

    public bool ContainsMallLineItem()
    {
        return _mallLineItem != null;
    }

    /// <summary>
    /// The reference is cleared before returning, so ContainsMallLineItem reports false and a later
    /// SetGameObject attaches a new view instead of returning early.
    /// </summary>
    public MallLineItem ReturnMallLineItem()
    {
        MallLineItem mallLineItem = _mallLineItem;
        _mallLineItem = null;
        return mallLineItem;
    }
}
