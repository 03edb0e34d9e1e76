using UnityEngine;

/// <summary>
/// 锚点预设
/// </summary>
public enum AnchorPresets
{
    StretchAll,
}

public static class RectTransformExtensions
{
    /// <summary>
    /// Moves only the anchors; StretchAll anchors to all four edges of the parent.
    /// </summary>
    public static void SetAnchor(this RectTransform source, AnchorPresets allign)
    {
        switch (allign)
        {
            case AnchorPresets.StretchAll:
                source.anchorMin = new Vector2(0, 0);
                source.anchorMax = new Vector2(1, 1);
                break;
        }
    }
}
