namespace SelfEvaluation.Helpers;

using System;
using System.ComponentModel;
using System.Reflection;

// Example: StringValue.ToEnum<type>(value)

public class StringValue
{
    public static T ToEnum<T>(string value)
    {
        // Loop thru all entries in the values for constant TEnum
        foreach (T val in Enum.GetValues(typeof(T)))
        {
            // Create an array of FieldInfo objects for the property of the given name
            FieldInfo fi = typeof(T).GetField(val.ToString());

            // Get an array of DescriptionAttribute objects
            DescriptionAttribute attr = (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));

            // See if this value's string description matches the passed in value
            if (attr.Description == value)
            {
                return val;
            }
        }

        // Return the first value as a default
        return (T)Enum.GetValues(typeof(T)).GetValue(0);
    }
}
