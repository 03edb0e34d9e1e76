/// <summary>
/// Controller 可控制的属性，Controller.GetTypeByProperty 给出每项对应的组件类型
/// </summary>
public enum ControllerProperty
{
    Active,
    TextStyle,
    TextValue,
    RectTransform,
    ToggleOn,
    Image,
}
