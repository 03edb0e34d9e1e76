/*
 * Stores a GameObject's own active flag as a controller value: copying reads activeSelf from the
 * target's object, and pasting applies it with SetActive. isTween is not used here, and any
 * exception is logged to the console and then rethrown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ActiveControllerValue : ControllerValue
{
    [SerializeField]
    public bool isActive;

    public override bool CopyFromComponent(Component target)
    {
        isActive = target.transform.gameObject.activeSelf;
        return true;
    }

    public override bool PasteToComponent(Component target, bool isTween)
    {
        try
        {
            target.transform.gameObject.SetActive(isActive);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
        return true;
    }
}
