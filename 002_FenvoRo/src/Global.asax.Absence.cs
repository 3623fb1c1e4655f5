using System;

namespace FenvoRo
{
    // The members of Global_asax the absence pages use.
    public partial class Global_asax
    {
        /// <summary>Numbers of the error messages (table ErrorMessages) the pages show by name.</summary>
        public enum ErrorMessages
        {
            NOPAGEACCESS = 23,
            ABSENCE_NO_ACCESS_AS_REGISTERER = 40
        }

        /// <summary>True when the text is a whole number larger than the value.</summary>
        public static bool CheckIfStringIsNumberAndLargerThanValue(string text, int value)
        {
            return int.TryParse(text, out int number) && number > value;
        }
    }
}
