using System;
using UnityEngine;

/// <summary>
/// The value one controlled property holds for one controller state. Only the member for the
/// item's property is filled; it is kept per property as a plain serialized field so the state
/// list survives saving. isTween is handed to the member when pasting.
/// </summary>
[Serializable]
public class ControllerValue
{
    [SerializeField]
    public bool isTween;

    [SerializeField]
    public ActiveControllerValue activeValue;

    [SerializeField]
    public TextStyleControllerValue textStyleValue;

    [SerializeField]
    public TextValueControllerValue textValue;

    [SerializeField]
    public RectTransformControllerValue rectTransformValue;

    [SerializeField]
    public ToggleOnControllerValue toggleOnValue;

    [SerializeField]
    public ImageControllerValue imageValue;

    public static ControllerValue CreateFromComponent(ControllerProperty property, Component target)
    {
        ControllerValue value = new ControllerValue();
        value.CopyFromComponent(property, target);
        return value;
    }

    /// <summary>
    /// Records the component's current value for the property. Unmapped properties record
    /// nothing and give false.
    /// </summary>
    public bool CopyFromComponent(ControllerProperty property, Component target)
    {
        switch (property)
        {
            case ControllerProperty.Active:
                if (activeValue == null)
                    activeValue = new ActiveControllerValue();
                return activeValue.CopyFromComponent(target);
            case ControllerProperty.TextStyle:
                if (textStyleValue == null)
                    textStyleValue = new TextStyleControllerValue();
                return textStyleValue.CopyFromComponent(target);
            case ControllerProperty.TextValue:
                if (textValue == null)
                    textValue = new TextValueControllerValue();
                return textValue.CopyFromComponent(target);
            case ControllerProperty.RectTransform:
                if (rectTransformValue == null)
                    rectTransformValue = new RectTransformControllerValue();
                return rectTransformValue.CopyFromComponent(target);
            case ControllerProperty.ToggleOn:
                if (toggleOnValue == null)
                    toggleOnValue = new ToggleOnControllerValue();
                return toggleOnValue.CopyFromComponent(target);
            case ControllerProperty.Image:
                if (imageValue == null)
                    imageValue = new ImageControllerValue();
                return imageValue.CopyFromComponent(target);
            default:
                return false;
        }
    }

    /// <summary>
    /// Applies the recorded value to the component; unmapped properties give false.
    /// </summary>
    public bool PasteToComponent(ControllerProperty property, Component target)
    {
        switch (property)
        {
            case ControllerProperty.Active:
                return activeValue.PasteToComponent(target, isTween);
            case ControllerProperty.TextStyle:
                return textStyleValue.PasteToComponent(target, isTween);
            case ControllerProperty.TextValue:
                return textValue.PasteToComponent(target, isTween);
            case ControllerProperty.RectTransform:
                return rectTransformValue.PasteToComponent(target, isTween);
            case ControllerProperty.ToggleOn:
                return toggleOnValue.PasteToComponent(target, isTween);
            case ControllerProperty.Image:
                return imageValue.PasteToComponent(target, isTween);
            default:
                return false;
        }
    }
}
