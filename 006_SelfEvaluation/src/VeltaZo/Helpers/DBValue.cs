/*
 * Converts between database-bound values and .NET types: the To methods parse an object's text
 * into nullable or plain values, and the From methods turn absent values into DBNull.Value.
 */
namespace SelfEvaluation.Helpers;

using System.Data.SqlTypes;
using System;

public class DBValue
{
    public static SqlDateTime FromDate(string dateToParse)
    {
        if(DateTime.TryParse(dateToParse, out var result))
        {
            return new SqlDateTime(result);
        }

        // Text that is not a date gives the default SqlDateTime rather than throwing.
        return default(SqlDateTime);
    }

    public static DateTime? ToNullableDateTime(object value)
    {
        DateTime temp;

        // value must not be null, since its ToString is called first; text that is not a date
        // gives null.
        if (DateTime.TryParse(value.ToString(), out temp))
        {
            return temp;
        }

        return null;
    }

    public static int? ToNullableInt(object value)
    {
        var temp = -1;

        if (int.TryParse(value.ToString(), out temp))
        {
            return temp;
        }

        return null;
    }

    public static string ToNonNullString(object value)
    {
        return value == null ? string.Empty : value.ToString();
    }

    public static bool ToBool(object value)
    {
        var temp = false;

        // Only text bool.TryParse accepts, such as 'True' or ' false ', gives true or false;
        // anything else, including '1', gives false.
        if (bool.TryParse(value.ToString(), out temp))
        {
            return temp;
        }

        return false;
    }

    public static object FromString(string value)
    {
        return value != null ? value : DBNull.Value;
    }

    public static object FromNullableInt(int? value)
    {
        return value.HasValue ? value : DBNull.Value;
    }

    public static object FromNullableDateTime(DateTime? value)
    {
        return value.HasValue ? value : DBNull.Value;
    }
}
