/// <summary>
/// Small helpers for requests.
/// </summary>
public static class OtherTool
{
    /// <summary>
    /// Seconds since 1970 now.
    /// </summary>
    public static string GetTimeStamp()
    {
        return TimeUtility.GetTimeStamp(System.DateTime.Now);
    }
}
