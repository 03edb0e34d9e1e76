/*
 * Wraps each child of the scroll content in an empty container that takes over the child's
 * position, scale and size. The filter then reports the containers, and only the wrapped item
 * inside each one is switched on or off. Start builds the containers, subscribes to the filter,
 * and applies the visibility from a first pass at once.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(ScrollRectChildrenFilter))]
/// <summary>
/// 优化scrollrect的组件，使之可以承载大内容
/// 以空间换取性能，因为虽然当前meshrender不参与绘制，但依旧会被unity的canvas为了保持顺序，不停在里面插入batch
/// </summary>
public class ScrollRectOptimizer : MonoBehaviour
{
    ScrollRectChildrenFilter _childrenFilter;
    private Transform _originParent;

    private List<GameObject> _originGameObjects;

    // Use this for initialization
    void Start()
    {
        _childrenFilter = GetComponent<ScrollRectChildrenFilter>();
        _originParent = _childrenFilter.TargetScrollRect().content.transform;
        _originGameObjects = new List<GameObject>();
        // The count is read before any container is added, so the loop visits only the original
        // items.
        int count = _originParent.childCount;
        for (int i = 0; i < count; i++)
        {
            _originGameObjects.Add(_originParent.GetChild(i).gameObject);
        }

        for (int i = 0; i < count; i++)
        {
            GameObject go = _originGameObjects[i];

            var rt = go.GetComponent<RectTransform>();
            GameObject containerGo = new GameObject("Container" + (i + 1));
            containerGo.AddComponent<RectTransform>();
            var containerRT = containerGo.GetComponent<RectTransform>();
            containerRT.SetParent(_originParent);
            // The container copies the item's placement while the item is still under the content,
            // so it fills the same slot.
            containerRT.localPosition = rt.localPosition;
            containerRT.localScale = rt.localScale;
            containerRT.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y);
            Rect r = containerRT.rect;
            r.Set(rt.rect.x, rt.rect.y, rt.rect.width, rt.rect.height);

            // Once moved inside, the item is set to the container's origin at unit scale, so it
            // sits where it was before.
            rt.SetParent(containerGo.transform);
            rt.localScale = Vector3.one;
            rt.localPosition = Vector3.zero;


            _originGameObjects.Add(_originParent.GetChild(i).gameObject);
        }
        // The initial pass is applied straight away, so items start out correct before any scroll.
        _childrenFilter.AddChildrenChangeHandler(OnChildrenChange);
        List<GameObject> childrenInView, childrenOutofView;

        _childrenFilter.GetChildrenInView(out childrenInView, out childrenOutofView);

        OnChildrenChange(childrenInView, childrenOutofView);
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnDestroy()
    {
        // The null check covers the case where Start never ran and no handler was added.
        if (_childrenFilter != null)
        {
            _childrenFilter.RemoveChildrenChangeHandler(OnChildrenChange);
            _childrenFilter = null;
        }
    }

    /// <summary>
    /// Out-of-view items are switched off before in-view ones are switched on. Each reported object
    /// must have at least one child, which the containers built in Start provide.
    /// </summary>
    void OnChildrenChange(List<GameObject> childrenInView, List<GameObject> childrenOutofView)
    {
        for (int i = 0; i < childrenOutofView.Count; i++)
        {
            childrenOutofView[i].transform.GetChild(0).gameObject.SetActive(false);
        }
        for (int i = 0; i < childrenInView.Count; i++)
        {
            childrenInView[i].transform.GetChild(0).gameObject.SetActive(true);
        }
    }

}
