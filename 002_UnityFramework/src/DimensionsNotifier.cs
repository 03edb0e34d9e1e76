/*
 * A Unity component that forwards its RectTransform's size-change callback to whoever has
 * subscribed to OnDimensionsChange.
 */
using UnityEngine;
using UnityFramework;

public class DimensionsNotifier : MonoBehaviour
{
    public delegate void DimensionsChangeDelegate(RectTransform t);
    public DimensionsChangeDelegate OnDimensionsChange;

    void OnRectTransformDimensionsChange()
    {
        if (OnDimensionsChange!=null)
        {
            // The callback runs on any size change of this object's RectTransform. The cast gives
            // null if the object has a plain Transform.
            OnDimensionsChange(transform as RectTransform);
        }
    }
}
