/*
 * Shows one row of ad slots. SetRecommandList stores the list and scroll rect, then UpdateView
 * maps list entries onto the serialized slot array by index. Each entry fills and shows one slot,
 * and slots with no entry are hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 广告版位行
/// </summary>
public class AdListLineItem : MonoBehaviour
{
    #region UI Field
    [SerializeField]
    private GameObject _AdvListItem1;
    [SerializeField]
    private GameObject _AdvListItem2;
    [SerializeField]
    private GameObject _AdvListItem3;
    [SerializeField]
    private AdvListItem[] _adItemList;
    #endregion

    #region Data
    private ScrollRect ownScrollRect;
    private List<DiscoveryInfo> _infoList;
    #endregion

    #region Unity lifecycle
    private void Awake()
    {
        InitView();
        AddEvents();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }
    #endregion

    #region Private methods
    private void InitView()
    {
    }
    private void UpdateView()
    {
        // Example: with 3 slots and a list of 2, slots 0 and 1 are shown and filled and slot 2 is
        // hidden. With a list of 5, only the first 3 entries appear.
        for (int i = 0; i < _adItemList.Length; i++)
        {
            if (i < _infoList.Count)
            {
                _adItemList[i].gameObject.SetActive(true);
                _adItemList[i].SetRecommandInfo(_infoList[i]);
            }
            else
            {
                _adItemList[i].gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region virtual mothods
    private void AddEvents()
    {
    }

    private void RemoveEvents()
    {
    }
    #endregion

    #region Public methods
    /// <summary>
    /// 设置推荐列表
    /// </summary>
    /// <param name="infoList"></param>
    /// <param name="rect"></param>
    public void SetRecommandList(List<DiscoveryInfo> infoList, ScrollRect rect = null)
    {
        // Every call refreshes the whole row, so calling again with a new list reuses the same
        // slots.
        ownScrollRect = rect;
        _infoList = infoList;
        UpdateView();
    }
    #endregion
}
