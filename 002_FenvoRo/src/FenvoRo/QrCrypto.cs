using System;
using System.Collections.Concurrent;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace FenvoRo
{
    /// <summary>
    /// The campus check-in codes: the QR code's text ("location|timestamp") encrypted with the site's key, which only the
    /// site that showed it can read back, and the four-digit manual codes shown beside it, valid for one refresh
    /// (RefreshTimer seconds) and the dead zone after it.
    /// </summary>
    public class QrCrypto
    {
        private readonly byte[] key;
        private readonly ConcurrentDictionary<string, DateTime> codes = new ConcurrentDictionary<string, DateTime>();

        public QrCrypto(byte[] key, int refreshTimer, int refreshDeadzone)
        {
            this.key = key;
            RefreshTimer = refreshTimer;
            RefreshDeadzone = refreshDeadzone;
        }

        /// <summary>Seconds between two codes on the display.</summary>
        public int RefreshTimer { get; }

        /// <summary>Seconds a code stays valid after the display has moved on.</summary>
        public int RefreshDeadzone { get; }

        public string Encrypt(string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var bytes = Encoding.UTF8.GetBytes(text);
                        crypto.Write(bytes, 0, bytes.Length);
                    }
                    var data = output.ToArray();
                    var tag = Mac(data, data.Length);
                    var result = new byte[data.Length + tag.Length];
                    Buffer.BlockCopy(data, 0, result, 0, data.Length);
                    Buffer.BlockCopy(tag, 0, result, data.Length, tag.Length);
                    return Convert.ToBase64String(result).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                }
            }
        }

        public string Decrypt(string code)
        {
            var base64 = code.Replace('-', '+').Replace('_', '/');
            var bytes = Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
            const int tagLength = 32;
            if (bytes.Length < tagLength) throw new CryptographicException();
            var length = bytes.Length - tagLength;
            var expected = Mac(bytes, length);
            var diff = 0;
            for (var i = 0; i < tagLength; i++) diff |= expected[i] ^ bytes[length + i];
            if (diff != 0) throw new CryptographicException();
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(bytes, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, iv.Length, length - iv.Length));
                }
            }
        }

        /// <summary>Takes a manual code into use from now.</summary>
        public Task AddCode(string code)
        {
            codes[code] = DateTime.Now;
            foreach (var old in codes)
            {
                if (!IsValid(old.Value)) codes.TryRemove(old.Key, out _);
            }
            return Task.CompletedTask;
        }

        /// <summary>True when the manual code was shown within the last refresh and its dead zone.</summary>
        public Task<bool> ValidateCode(string code)
        {
            return Task.FromResult(code != null && codes.TryGetValue(code, out var shown) && IsValid(shown));
        }

        private bool IsValid(DateTime shown) => DateTime.Now - shown < TimeSpan.FromSeconds(RefreshTimer + RefreshDeadzone);

        private byte[] Mac(byte[] data, int count)
        {
            using (var hmac = new HMACSHA256(key))
            {
                return hmac.ComputeHash(data, 0, count);
            }
        }
    }
}
