/*
 * Stores the data for one ad row and, when one is attached, the reusable AdListLineItem view that
 * shows it. Data and view can arrive in either order, and whichever arrives second fills the view.
 * ReturnItem detaches the view so it can be reused in another row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 广告行，用来同时存储Item和数据
/// </summary>
public class AdListLineContainer : MonoBehaviour
{
    #region Data

    /// <summary>
    /// Kept even when no view is attached, so that SetLineObject can fill a view attached later.
    /// </summary>
    private List<DiscoveryInfo> _infoList;
    private AdListLineItem _lineItem;
    #endregion

    #region Unity lifecycle
    private void Awake ()
    {
        InitView();
        AddEvents();
    }

    private void OnDestroy ()
    {
        RemoveEvents();
    }
    #endregion

    #region Private methods
    private void InitView ()
    {
    }
    private void UpdateView ()
    {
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
    public void SetRecommandList (List<DiscoveryInfo> infoList, ScrollRect rect = null)
    {
        _infoList = infoList;
        // With no view attached, the list is only stored.
        if (_lineItem != null)
        {
            _lineItem.SetRecommandList(infoList, rect);
        }
    }
    public void SetLineObject (AdListLineItem lineItem, ScrollRect rect = null)
    {
        // Re-attaching the view that is already held does nothing, so it is neither reparented nor
        // refilled.
        if (_lineItem != null && _lineItem == lineItem)
        {
            return;
        }
        _lineItem = lineItem;
        // SetParent with false keeps the local values, so position and scale are reset next to
        // make the view sit at the container's origin.
        _lineItem.transform.SetParent(transform, false);
        _lineItem.transform.localPosition = Vector3.zero;
        _lineItem.transform.localScale = Vector3.one;
        _lineItem.SetRecommandList(_infoList, rect);
    }
    public bool ContainsItem ()
    {
        return _lineItem != null;
    }
    public AdListLineItem ReturnItem ()
    {
        AdListLineItem item = _lineItem;
        // Clearing the reference makes ContainsItem return false and later lists only get stored.
        // The view's transform stays under this container until the caller reparents it.
        _lineItem = null;
        return item;

    }
    #endregion
}
