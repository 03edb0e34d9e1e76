using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Image sprite and colour for one controller state. isTween is not used.
/// </summary>
[Serializable]
public class ImageControllerValue : ControllerValue
{
    [SerializeField]
    public Sprite sprite;

    [SerializeField]
    public Color color;

    public override bool CopyFromComponent(Component target)
    {
        Image image = (Image)target;
        sprite = image.sprite;
        color = image.color;
        return true;
    }

    public override bool PasteToComponent(Component target, bool isTween)
    {
        Image image = (Image)target;
        image.sprite = sprite;
        image.color = color;
        return true;
    }
}
