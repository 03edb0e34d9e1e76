using System;
using UnityEngine;

/// <summary>
/// The value one controlled property holds for one controller state. Each property has its own
/// kind of value (ActiveControllerValue and the others), made by CreateFromComponent.
/// </summary>
[Serializable]
public abstract class ControllerValue
{
    [SerializeField]
    public bool isTween;

    public abstract bool CopyFromComponent(Component target);

    public abstract bool PasteToComponent(Component target, bool isTween);

    /// <summary>
    /// Records the component's current value for the property; unmapped properties give null.
    /// </summary>
    public static ControllerValue CreateFromComponent(ControllerProperty property, Component target)
    {
        ControllerValue value;
        switch (property)
        {
            case ControllerProperty.Active:
                value = new ActiveControllerValue();
                break;
            case ControllerProperty.TextStyle:
                value = new TextStyleControllerValue();
                break;
            case ControllerProperty.TextValue:
                value = new TextValueControllerValue();
                break;
            case ControllerProperty.RectTransform:
                value = new RectTransformControllerValue();
                break;
            case ControllerProperty.ToggleOn:
                value = new ToggleOnControllerValue();
                break;
            case ControllerProperty.Image:
                value = new ImageControllerValue();
                break;
            default:
                return null;
        }
        value.CopyFromComponent(target);
        return value;
    }

    public bool CopyFromComponent(ControllerProperty property, Component target)
    {
        return CopyFromComponent(target);
    }

    public bool PasteToComponent(ControllerProperty property, Component target)
    {
        return PasteToComponent(target, isTween);
    }
}
