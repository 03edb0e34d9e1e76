/// <summary>
/// String helpers.
/// </summary>
public static class StringTools
{
    /// <summary>
    /// Cut to maxLength characters with "..." added when longer.
    /// </summary>
    public static string GetEllipsisedString(this string str, int maxLength)
    {
        if (str == null || str.Length <= maxLength)
            return str;
        return str.Substring(0, maxLength) + "...";
    }

    /// <summary>
    /// Adds key=value to a URL's query, after "?" when it has none yet and after "&amp;" otherwise.
    /// </summary>
    public static string AppendUrlParameter(this string url, string key, string value)
    {
        string separator = url.Contains("?") ? (url.EndsWith("?") || url.EndsWith("&") ? "" : "&") : "?";
        return url + separator + key + "=" + value;
    }
}
