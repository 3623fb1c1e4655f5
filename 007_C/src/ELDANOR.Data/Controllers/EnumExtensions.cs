using System;
using System.ComponentModel;

namespace ELDANOR.Data.Controllers
{
    public static class EnumExtensions
    {
        /// <summary>The text of the value's Description attribute, or its name when it has none.</summary>
        public static string GetEnumDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var description = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description?.Description ?? value.ToString();
        }
    }
}
