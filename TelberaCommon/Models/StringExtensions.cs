using System;
using System.Security.Cryptography;
using System.Text;

namespace Telbera.Common.Models
{
    public static class StringExtensions
    {
        private const int IvLength = 16;

        /// <summary>
        /// Decrypts Base64 of (16-byte IV ++ AES-CBC PKCS7 cipher text) with the UTF-8 bytes of
        /// the key text, and returns the UTF-8 plain text.
        /// </summary>
        public static string AESDecrypt(this string cipherText, string key)
        {
            var data = Convert.FromBase64String(cipherText);

            using (var aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                var iv = data.AsSpan(0, IvLength);
                var plain = aes.DecryptCbc(data.AsSpan(IvLength), iv, PaddingMode.PKCS7);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
