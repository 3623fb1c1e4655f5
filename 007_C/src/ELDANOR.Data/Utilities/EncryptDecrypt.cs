using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ELDANOR.Data.Utilities
{
    public static class EncryptDecrypt
    {
        /// <summary>
        /// A stored secret in clear text. When the site encrypts its secrets the stored value is
        /// base64 of a 16-byte IV followed by the AES-CBC cipher text, keyed by SHA-256 of the site's salt.
        /// </summary>
        public static string GetDecryptedValue(bool Encryption, byte[] SaltBytes, string value)
        {
            if (!Encryption || string.IsNullOrEmpty(value)) return value;
            var data = Convert.FromBase64String(value);
            using (var aes = Aes.Create())
            using (var sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(SaltBytes);
                var iv = new byte[16];
                Array.Copy(data, iv, 16);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    var plain = decryptor.TransformFinalBlock(data, 16, data.Length - 16);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        /// <summary>A secret as it is stored: encrypted as GetDecryptedValue reads it when the site encrypts its secrets, else as it is.</summary>
        public static string GetEncryptedValue(bool Encryption, byte[] SaltBytes, string value)
        {
            if (!Encryption || string.IsNullOrEmpty(value)) return value;
            using (var aes = Aes.Create())
            using (var sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(SaltBytes);
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                {
                    var plain = Encoding.UTF8.GetBytes(value);
                    var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    var data = new byte[16 + cipher.Length];
                    Array.Copy(aes.IV, data, 16);
                    Array.Copy(cipher, 0, data, 16, cipher.Length);
                    return Convert.ToBase64String(data);
                }
            }
        }
    }
}
