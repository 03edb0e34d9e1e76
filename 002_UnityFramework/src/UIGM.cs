/*
 * GM window with a close button and a set of tab toggles. Only the first panel starts active, and
 * a toggle reaches OnToggleValueChanged only when it turns on, where it is matched by its
 * GameObject name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIGM : UIBase
{
    [SerializeField]
    private Button closeBtn;

    [SerializeField]
    private Toggle[] toggles;

    [SerializeField]
    private GameObject[] panels;

    public override void OnCreate()
    {
        base.OnCreate();

        closeBtn.onClick.AddListener(() => UIManager.Instance.CloseUI(this));

        foreach (Toggle item in toggles)
        {
            item.onValueChanged.AddListener((bool select) =>
            {
                if (select)
                    OnToggleValueChanged(item);
            });
        }

        for (int i = 0; i < panels.Length; i++)
        {
            if (i == 0)
                panels[i].SetActive(true);
            else
                panels[i].SetActive(false);
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        // RemoveAllListeners also clears any other listeners on these controls.
        closeBtn.onClick.RemoveAllListeners();
        foreach (Toggle item in toggles)
        {
            item.onValueChanged.RemoveAllListeners();
        }
    }

    /// <summary>
    /// Empty override, so no base back-key handling runs for this window.
    /// </summary>
    public override void OnBackPressed()
    {
    }

    void OnToggleValueChanged(Toggle item)
    {
        // Both recognised names take no action here, and the panels are not switched by this
        // method.
        switch (item.name)
        {
            case "AccToggle":
                break;
            case "StepToggle":
                break;
        }
    }
}
