/*
 * Compare is true only when now is strictly later than expired. The timestamp methods give seconds
 * since the Unix epoch in UTC as a double that keeps fractions of a second.
 */
using System;

public static class DT
{
    private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static bool Compare(DateTime now, DateTime expired)
    {
        return now > expired;
    }

    public static double GetTimeStemp(DateTime dateTime)
    {
        return (dateTime.ToUniversalTime() - _epoch).TotalSeconds;
    }

    public static double NowTimeStemp()
    {
        return GetTimeStemp(DateTime.UtcNow);
    }
}
