/// <summary>
/// 选项的操作方式：点击、拖拽、听音、拼写等
/// </summary>
public enum OptionType
{
    /// <summary>
    /// Click is the zero value, so a field that is never set reads Click.
    /// </summary>
    Click,
    Drag,
    Sound,
    ClickAndSound,
    DragAndSound,
    Spell,
    Choose,
    Image,
    SoundPick,
}
