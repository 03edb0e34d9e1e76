/*
 * On each value change, removes every UTF-16 surrogate code unit from the text, which drops
 * characters beyond the Basic Multilingual Plane such as most emoji. After the field is selected,
 * moves the caret to the end.
 */
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputFieldWrapper : InputField, ISelectHandler
{
    private void Awake()
    {
        onValueChanged.AddListener(inputEnd);
    }

    public void inputEnd(string value)
    {
        string str = this.text;
        str = Regex.Replace(str, @"\p{Cs}", "");
        this.text = str;
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        StartCoroutine(MoveTextEnd_NextFrame());
    }

    IEnumerator MoveTextEnd_NextFrame()
    {
        // The caret move is delayed past the base selection handling. Passing false moves the
        // caret without extending a selection.
        yield return new WaitForFixedUpdate();
        MoveTextEnd(false);
    }
}
