using System;

/// <summary>
/// Unix time stamps in seconds, read and written in local time.
/// </summary>
public static class TimeUtility
{
    private static readonly DateTime UnixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static string GetTimeStamp(DateTime time)
    {
        return ((long)(time.ToUniversalTime() - UnixStart).TotalSeconds).ToString();
    }

    public static DateTime GetDateTime(string timeStamp)
    {
        return UnixStart.AddSeconds(long.Parse(timeStamp)).ToLocalTime();
    }
}
