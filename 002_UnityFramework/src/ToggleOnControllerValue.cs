using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Toggle state for one controller state. Pasting sets isOn, so the toggle's listeners run on a
/// change. isTween is not used.
/// </summary>
[Serializable]
public class ToggleOnControllerValue : ControllerValue
{
    [SerializeField]
    public bool isOn;

    public override bool CopyFromComponent(Component target)
    {
        isOn = ((Toggle)target).isOn;
        return true;
    }

    public override bool PasteToComponent(Component target, bool isTween)
    {
        ((Toggle)target).isOn = isOn;
        return true;
    }
}
