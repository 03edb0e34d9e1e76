using UnityEngine;

/// <summary>
/// GameObject helpers.
/// </summary>
public static class GameObjectTool
{
    /// <summary>
    /// Drops the "(Clone)" Instantiate adds to the name.
    /// </summary>
    public static void ReplaceNameWithoutClone(GameObject obj)
    {
        obj.name = obj.name.Replace("(Clone)", "");
    }
}
