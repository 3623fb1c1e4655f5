/*
 * Converts posted form strings into bools, nullable ints and dates, and formats values as SQL
 * literal text; input that fails to parse becomes false or null instead of throwing.
 */
namespace SelfEvaluation.Helpers;

using System.Collections.Specialized;
using System;
using System.Globalization;

public static class FormValue
{
    public static bool ToBool(NameValueCollection fields, string fieldName)
    {
        bool value = false;
        if (bool.TryParse(fields[fieldName], out value))
        {
            return value;
        }

        return false;
    }

    public static int? ToNullableInt(this NameValueCollection fields, string fieldName)
    {
        int value = 0;
        if (int.TryParse(fields[fieldName], out value))
        {
            return value;
        }

        return null;
    }

    public static int? ToNullableInt(string intString)
    {
        int value = 0;
        if (int.TryParse(intString, out value))
        {
            return value;
        }

        return null;
    }

    public static DateTime? ToNullableDateTime(string dateString)
    {
        DateTime date;
        if (DateTime.TryParse(dateString, out date))
        {
            return date;
        }

        return null;
    }

    /// <summary>
    /// When hour or minute fails to parse, TryParse sets it to 0, so the time falls back to
    /// midnight or to the top of the hour; any time in dateString is discarded.
    /// </summary>
    public static DateTime? MergeToNullableDateTime(string dateString, string hourString, string minuteString)
    {
        DateTime date;
        int hour = 24;
        int minute = 0;

        int.TryParse(hourString, out hour);
        int.TryParse(minuteString, out minute);

        if (DateTime.TryParse(dateString, out date))
        {
            return new DateTime(date.Year, date.Month, date.Day, hour, minute, 0);
        }

        return null;
    }

    /// <summary>
    /// Wraps an invariant-culture ISO-style timestamp in single quotes for SQL text, or emits an
    /// unquoted NULL when there is no value.
    /// </summary>
    public static string ToDbValueString(DateTime? dateValue)
    {
        if (dateValue.HasValue)
        {
            return "'" + dateValue.Value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "'";
        }
        else
        {
            return "NULL";
        }
    }

    /// <summary>
    /// Bools become the quoted literals '1' or '0'.
    /// </summary>
    public static string ToDbValueString(bool boolValue)
    {
        return boolValue ? "'1'" : "'0'";
    }
}
