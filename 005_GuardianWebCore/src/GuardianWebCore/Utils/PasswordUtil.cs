/*
 * Derives and checks PBKDF2 password keys with SHA-256 and 10,000 iterations. GenerateKeyAndSalt
 * draws a fresh 16-byte random salt and returns a 32-byte key with it. IsPasswordValid re-derives
 * a key of the stored key's length from the given password and salt and compares the two in fixed
 * time.
 */
using System.Security.Cryptography;
using System.Text;

namespace GuardianWebCore.Utils
{
    /// <summary>Passwords kept as a salted key (PBKDF2) in PAP_Users.Salt and PAP_Users.Key.</summary>
    public static class PasswordUtil
    {
        private const int Iterations = 10000;

        public static byte[] SaltBuffer => new byte[16];

        public static byte[] KeyBuffer => new byte[32];

        public static (byte[] key, byte[] salt) GenerateKeyAndSalt(string password)
        {
            var salt = RandomNumberGenerator.GetBytes(SaltBuffer.Length);
            return (Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, Iterations, HashAlgorithmName.SHA256, KeyBuffer.Length), salt);
        }

        public static bool IsPasswordValid(string password, byte[] key, byte[] salt)
        {
            var computed = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, Iterations, HashAlgorithmName.SHA256, key.Length);
            return CryptographicOperations.FixedTimeEquals(computed, key);
        }
    }
}
