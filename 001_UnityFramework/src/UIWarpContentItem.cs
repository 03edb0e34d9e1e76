using UnityEngine;

/// <summary>
/// An item of a UIWarpContent list; Index is the data index it shows.
/// </summary>
public class UIWarpContentItem : MonoBehaviour
{
    public int Index { get; set; }

    protected virtual void Awake()
    {
    }
}
