namespace ELDANOR.Data
{
    public static class StringExtensions
    {
        /// <summary>The text with its first letter in upper case ("december 2026" -> "December 2026").</summary>
        public static string CapitalizeFirst(this string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            return char.ToUpper(value[0]) + value.Substring(1);
        }
    }
}
