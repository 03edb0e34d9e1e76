using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text look for one controller state: colour, size and style. isTween is not used.
/// </summary>
[Serializable]
public class TextStyleControllerValue : ControllerValue
{
    [SerializeField]
    public Color color;

    [SerializeField]
    public int fontSize;

    [SerializeField]
    public FontStyle fontStyle;

    public override bool CopyFromComponent(Component target)
    {
        Text text = (Text)target;
        color = text.color;
        fontSize = text.fontSize;
        fontStyle = text.fontStyle;
        return true;
    }

    public override bool PasteToComponent(Component target, bool isTween)
    {
        Text text = (Text)target;
        text.color = color;
        text.fontSize = fontSize;
        text.fontStyle = fontStyle;
        return true;
    }
}
