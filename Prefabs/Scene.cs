// Stands in for the Unity scene that the repository doesn't hold: the objects it holds beside
// Client, and the TV module's prefab.
using IngameDebugConsole;
using UnityEngine;

public static partial class PrefabContent
{
    /// <summary>
    /// The in-game debug console, where the console commands (CustomCommands) are typed and whose
    /// log GMLogsSystem saves; the TV module's prefab (prefabs/tvfit): the focus manager that moves
    /// the TV remote's focus.
    /// </summary>
    private static void Scene()
    {
        new GameObject("IngameDebugConsole").AddComponent<DebugLogManager>();
        PlayerLoop.SetPrefabContent("TVFit", prefab => prefab.AddComponent<FocusManager>());
    }
}
