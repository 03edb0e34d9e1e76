using UnityEngine.UI;

/// <summary>
/// UI helpers.
/// </summary>
public static class UIExtensionScript
{
    /// <summary>
    /// Hides the scroll view's scroll bars; it still scrolls.
    /// </summary>
    public static void HideScrollBar(ScrollRect scrollRect)
    {
        if (scrollRect.horizontalScrollbar != null)
            scrollRect.horizontalScrollbar.gameObject.SetActive(false);
        if (scrollRect.verticalScrollbar != null)
            scrollRect.verticalScrollbar.gameObject.SetActive(false);
    }
}
