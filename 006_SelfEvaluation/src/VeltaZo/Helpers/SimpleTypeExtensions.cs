/*
 * Extension methods that turn nullable values and text into objects that are either the value or
 * DBNull.Value, and parse arbitrary objects into bool, int, enum and date values with fallbacks
 * instead of exceptions.
 */
namespace SelfEvaluation.Helpers;

using System;

public static class SimpleTypeExtensions
{
    public static object ToDbBool(this bool? value)
    {
        return value.HasValue ? value : DBNull.Value;
    }

    public static object ToDbInt(this int? value)
    {
        return value.HasValue ? value : DBNull.Value;
    }

    public static object ToDbInt(this string value)
    {
        int temp;
        // Text that is not an int, including null, becomes DBNull.Value.
        return int.TryParse(value, out temp) ? temp : DBNull.Value;
    }

    public static object ToDbString(this string value)
    {
        // Unlike DBValue.FromString, an empty string also becomes DBNull.Value.
        if(!string.IsNullOrEmpty(value))
            return value;
        
        return DBNull.Value;
    }

    public static object ToDbDateTime(this DateTime? value)
    {
        return value.HasValue ? value : DBNull.Value;
    }

    public static bool ToBool(this object value)
    {
        bool temp;
        
        // A null object gives false, unlike DBValue.ToBool, which needs a non-null value.
        if (value == null)
        {
            return false;
        }

        return bool.TryParse(value.ToString(), out temp) ? temp : false;
    }

    public static enumType ToEnum<enumType>(this object value, enumType defaultValue)
    {
        try
        {
            // Parsing ignores case and also accepts numeric text; a null value or an unknown name
            // is caught and gives defaultValue.
            return (enumType)Enum.Parse(typeof(enumType), value.ToString(), true);
        }
        catch
        {
            return defaultValue;
        }
    }

    public static bool? ToNullableBool(this object value)
    {
        bool temp;

        if (value == null)
        {
            return null;
        }

        if (bool.TryParse(value.ToString(), out temp))
        {
            return temp;
        }
        else
        {
            return null;
        }
    }

    public static int ToInt(this string value)
    {
        var result = 0;
        // TryParse leaves 0 on failure, so null, empty or non-numeric text gives 0, just as the
        // text '0' does.
        int.TryParse(value, out result);

        return result;
    }

    public static int? ToNullableInt(this string value)
    {
        int temp;

        if (int.TryParse(value, out temp))
        {
            return temp;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The string overload above wins for string arguments; this one handles other objects, such as
    /// boxed values, through their text.
    /// </summary>
    public static int? ToNullableInt(this object value)
    {
        int temp;

        if (value == null)
        {
            return null;
        }

        if (int.TryParse(value.ToString(), out temp))
        {
            return temp;
        }
        else
        {
            return null;
        }
    }

    public static DateTime? ToNullableDateTime(this object value)
    {
        DateTime temp;

        if (value == null)
        {
            return null;
        }

        if (DateTime.TryParse(value.ToString(), out temp))
        {
            return temp;
        }
        else
        {
            return null;
        }
    }
}
