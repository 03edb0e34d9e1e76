/*
 * Base class for settings sub-pages, with empty virtual UpdateView and OnShow hooks that
 * subclasses override.
 */
using UnityEngine;

public class SettingSubPage : MonoBehaviour
{
    public virtual void UpdateView()
    {

    }

    public virtual void OnShow()
    {

    }
}
