using System;
using System.ComponentModel;
using System.Linq;
using ELDANOR.Common.Absence;

namespace FenvoRo
{
    // The members of Global_asax the absence pages use.
    public partial class Global_asax
    {
        /// <summary>Numbers of the error messages (table ErrorMessages) the pages show by name.</summary>
        public enum ErrorMessages
        {
            NOPAGEACCESS = 23,
            ABSENCE_NO_ACCESS_AS_REGISTERER = 40,
            APPLE_SCHOOL_MANAGER_NO_ACCESS = 44
        }

        /// <summary>The campus check-in codes, with a key of the site's own made at start: a new code every 30 seconds, valid 10 seconds more.</summary>
        public static QrCrypto QrCrypto = new QrCrypto(NewQrKey(), 30, 10);

        private static byte[] NewQrKey()
        {
            var key = new byte[32];
            using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                rng.GetBytes(key);
            }
            return key;
        }

        /// <summary>The name of an absence status, as the status is described.</summary>
        public static string GetAbsenceStatusName(AbsenceCodes code)
        {
            // the status's described name: the enum also holds other names for the same statuses
            var description = typeof(AbsenceCodes).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                .Where(f => Equals(f.GetValue(null), code))
                .Select(f => (DescriptionAttribute)Attribute.GetCustomAttribute(f, typeof(DescriptionAttribute)))
                .FirstOrDefault(d => d != null);
            return description?.Description ?? code.ToString();
        }

        /// <summary>True when the text is a whole number larger than the value.</summary>
        public static bool CheckIfStringIsNumberAndLargerThanValue(string text, int value)
        {
            return int.TryParse(text, out int number) && number > value;
        }
    }
}

namespace FenvoRo
{
    /// <summary>Numbers of the error messages (table ErrorMessages) the absence administration pages show.</summary>
    public static class ErrorMessageBox
    {
        public const int AbsenceLicence = 6;
        public const int AbsenceAdminGroupErrorMessage = 41;
    }
}
