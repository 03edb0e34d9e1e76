/*
 * Ties a list of tab toggles to one ToggleGroup. Start numbers each tab by its list position and
 * subscribes to its selection event, and SwitchTab forwards the chosen index to SwitchTabEvents.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LMTabToggleGroup : MonoBehaviour
{
    public Action<int> SwitchTabEvents;

    private UnityEngine.UI.ToggleGroup toggleGroup;

    [SerializeField]
    private List<LMTabToggle> toggles;

    void Start()
    {
        toggleGroup = base.GetComponent<UnityEngine.UI.ToggleGroup>();
        // With switch-off disallowed, the group cannot be left with no tab selected.
        toggleGroup.allowSwitchOff = false;

        for (int i = 0; i < toggles.Count; i++)
        {
            toggles[i].SwitchSelectedEvent += SwitchTab;
            toggles[i].AddListener(i);
        }
    }

    void OnDestroy()
    {
        toggles.ForEach(item => item.SwitchSelectedEvent -= SwitchTab);
    }

    public void SwitchTab(int index)
    {
        SwitchTabEvents?.Invoke(index);
    }
}
