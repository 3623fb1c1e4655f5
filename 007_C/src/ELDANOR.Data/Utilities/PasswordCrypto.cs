using System;
using System.Security.Cryptography;
using System.Text;

namespace ELDANOR.Data.Utilities
{
    /// <summary>
    /// The credentials other systems send to the UMS web services, encrypted with the service's hash: base64 of a 16-byte IV
    /// followed by the AES-CBC cipher text of the UTF-8 text, keyed by SHA-256 of the hash.
    /// </summary>
    public static class PasswordCrypto
    {
        /// <summary>The clear text; null stays null, and a text that is not cipher text of the hash gives "".</summary>
        public static string Decrypt(string value, string hash)
        {
            if (value == null) return null;
            try
            {
                var data = Convert.FromBase64String(value);
                using (var aes = Create(hash))
                {
                    var iv = new byte[16];
                    Array.Copy(data, iv, 16);
                    aes.IV = iv;
                    using (var decryptor = aes.CreateDecryptor())
                    {
                        return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16));
                    }
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException || ex is ArgumentException)
            {
                return "";
            }
        }

        /// <summary>The text as the calling system sends it.</summary>
        public static string Encrypt(string value, string hash)
        {
            using (var aes = Create(hash))
            {
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                {
                    var plain = Encoding.UTF8.GetBytes(value);
                    var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    var data = new byte[16 + cipher.Length];
                    aes.IV.CopyTo(data, 0);
                    cipher.CopyTo(data, 16);
                    return Convert.ToBase64String(data);
                }
            }
        }

        private static Aes Create(string hash)
        {
            var aes = Aes.Create();
            using (var sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(hash));
            }
            return aes;
        }
    }
}
