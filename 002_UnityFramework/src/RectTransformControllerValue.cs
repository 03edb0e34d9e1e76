using System;
using UnityEngine;

/// <summary>
/// Position, size, rotation and scale for one controller state. isTween is not used, and the
/// change applies at once.
/// </summary>
[Serializable]
public class RectTransformControllerValue : ControllerValue
{
    [SerializeField]
    public Vector2 anchoredPosition;

    [SerializeField]
    public Vector2 sizeDelta;

    [SerializeField]
    public Vector3 localEulerAngles;

    [SerializeField]
    public Vector3 localScale;

    public override bool CopyFromComponent(Component target)
    {
        RectTransform rect = (RectTransform)target;
        anchoredPosition = rect.anchoredPosition;
        sizeDelta = rect.sizeDelta;
        localEulerAngles = rect.localEulerAngles;
        localScale = rect.localScale;
        return true;
    }

    public override bool PasteToComponent(Component target, bool isTween)
    {
        RectTransform rect = (RectTransform)target;
        rect.anchoredPosition = anchoredPosition;
        rect.sizeDelta = sizeDelta;
        rect.localEulerAngles = localEulerAngles;
        rect.localScale = localScale;
        return true;
    }
}
