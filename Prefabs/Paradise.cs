// Stands in for the Unity prefabs that the repository doesn't hold: the learning paradise's screens.
using UnityEngine;
using UnityEngine.UI;

public static partial class PrefabContent
{
    /// <summary>
    /// The word castle's theme and word rows: a button with its label, hidden as templates are.
    /// The learning paradise and the picture-book unlock tip need no more than their buttons.
    /// </summary>
    private static void Paradise()
    {
        PlayerLoop.SetPrefabContent("UIWordCastle", prefab =>
        {
            UIWordCastle castle = prefab.AddComponent<UIWordCastle>();
            foreach (string row in new[] { "_themeItem", "_wordItem" })
            {
                GameObject item = Field<GameObject>(castle, row);
                Children<Text>(item.AddComponent<Button>(), 1);
                item.SetActive(false);
            }
        });
    }
}
