/*
 * Stores and checks passwords as PBKDF2 (Rfc2898) keys: GenerateKeyAndSalt draws a random salt and
 * derives a key from it, and IsPasswordValid derives again with the stored salt and compares the
 * two keys byte by byte.
 */
using System.Linq;
using System.Security.Cryptography;

namespace GuardianMVC.Utils
{
    /// <summary>Passwords kept as a salted key (Rfc2898, PBKDF2) in PAP_Users.rfSalt and PAP_Users.rfKey.</summary>
    public static class PasswordUtil
    {
        private const int Iterations = 10000;

        /// <summary>
        /// Each read returns a new zeroed array, so callers can fill it without sharing one; its 16
        /// bytes set the salt size.
        /// </summary>
        public static byte[] SaltBuffer => new byte[16];

        public static byte[] KeyBuffer => new byte[32];

        public static (byte[] key, byte[] salt) GenerateKeyAndSalt(string password)
        {
            var salt = SaltBuffer;
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            return (DeriveKey(password, salt), salt);
        }

        public static bool IsPasswordValid(string password, byte[] key, byte[] salt)
        {
            return DeriveKey(password, salt).SequenceEqual(key);
        }

        private static byte[] DeriveKey(string password, byte[] salt)
        {
            using (var derive = new Rfc2898DeriveBytes(password, salt, Iterations))
            {
                return derive.GetBytes(KeyBuffer.Length);
            }
        }
    }
}
