/*
 * Drives one tab of a UI Toggle. After AddListener stores the tab's index and hooks the toggle,
 * each value change swaps the normal and selected visuals. Turning the tab on reports its index
 * through SwitchSelectedEvent.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.Toggle))]
public class LMTabToggle : MonoBehaviour
{
    public Action<int> SwitchSelectedEvent;

    [SerializeField]
    private GameObject normal, selected;

    private int tagIndex = 0;

    void OnDestroy()
    {
        base.GetComponent<UnityEngine.UI.Toggle>().onValueChanged.RemoveListener(SwitchState);
    }

    public void AddListener(int index)
    {
        tagIndex = index;
        base.GetComponent<UnityEngine.UI.Toggle>().onValueChanged.AddListener(SwitchState);
    }

    private void SwitchState(bool isSelected)
    {
        normal.SetActive(!isSelected);
        selected.SetActive(isSelected);
        // Only the tab turning on reports, so one switch raises one event and not a second one for
        // the tab turning off.
        if (isSelected)
        {
            SwitchSelectedEvent?.Invoke(tagIndex);
        }
    }
}
