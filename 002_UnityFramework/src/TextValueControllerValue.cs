using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text content for one controller state. isTween is not used.
/// </summary>
[Serializable]
public class TextValueControllerValue : ControllerValue
{
    [SerializeField]
    public string text;

    public override bool CopyFromComponent(Component target)
    {
        text = ((Text)target).text;
        return true;
    }

    public override bool PasteToComponent(Component target, bool isTween)
    {
        ((Text)target).text = text;
        return true;
    }
}
