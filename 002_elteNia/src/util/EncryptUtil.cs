using System;
using System.Security.Cryptography;
using System.Text;

namespace elteNia.util
{
    static class EncryptUtil
    {
        /// <summary>
        /// MD5 of the UTF-8 text as 32 lower-case hex digits.
        /// </summary>
        public static string MD5(string s)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(s ?? ""));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// The middle 16 hex digits of the 32-digit MD5 (used as a 16-character AES key).
        /// </summary>
        public static string GetMd5Str_16(string s)
        {
            return MD5(s).Substring(8, 16);
        }

        /// <summary>
        /// HMAC-SHA1 of the UTF-8 text with the UTF-8 key, as Base64.
        /// </summary>
        public static string HmacSHA1Encrypt(string text, string key)
        {
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }
    }
}
