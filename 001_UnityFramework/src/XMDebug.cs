/*
 * Joins any number of values into one space-separated line, with null shown as "null", and sends
 * it to Unity's console; the colored overload wraps that line in a rich-text color tag.
 */
using System.Text;
using UnityEngine;

/// <summary>
/// Logging of any number of values, joined by spaces, optionally in a color.
/// </summary>
public static class XMDebug
{
    /// <summary>
    /// Each member is turned into a color name by GetColorName; asset gives orange.
    /// </summary>
    public enum COLOR
    {
        asset,
        CYAN,
        YELLOW,
        GREEN,
        Blue,
        black,
    }

    public static void Log(params object[] args)
    {
        Debug.Log(Join(args));
    }

    public static void Log(COLOR color, params object[] args)
    {
        Debug.Log("<color=" + GetColorName(color) + ">" + Join(args) + "</color>");
    }

    public static void LogError(params object[] args)
    {
        Debug.LogError(Join(args));
    }

    private static string Join(object[] args)
    {
        // A null array, for example from Log(null), prints "null". Otherwise Log(1, null, "a")
        // prints "1 null a".
        if (args == null)
            return "null";
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < args.Length; i++)
        {
            if (i > 0)
                sb.Append(" ");
            sb.Append(args[i] == null ? "null" : args[i].ToString());
        }
        return sb.ToString();
    }

    private static string GetColorName(COLOR color)
    {
        switch (color)
        {
            case COLOR.asset: return "orange";
            case COLOR.CYAN: return "cyan";
            case COLOR.YELLOW: return "yellow";
            case COLOR.GREEN: return "green";
            case COLOR.Blue: return "blue";
            // This covers black and any value not listed above.
            default: return "black";
        }
    }
}
