using System;

namespace ELDANOR.Data.Models.Helpers
{
    public static class DateTimeHelper
    {
        /// <summary>The local time zone's current offset from UTC as SQL Server's SWITCHOFFSET takes it ("+01:00").</summary>
        public static string GetTimeZoneOffsetAsString()
        {
            var offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
            return (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString(@"hh\:mm");
        }
    }
}
