using System;
using System.Security.Cryptography;
using System.Text;

namespace elteNia.util
{
    /// <summary>
    /// AES (ECB, PKCS7) for the local *.data files. Cipher text is Base64, so it survives the
    /// Encoding.Default files it is written to. The key string's UTF-8 bytes are the key, padded
    /// with zeros or cut to 16, 24 or 32 bytes.
    /// </summary>
    static class AESUtil
    {
        public const string AESPW = "eN7dubStudioKey1";

        public static string AesEncrypt(string plainText, string key)
        {
            byte[] data = Encoding.UTF8.GetBytes(plainText);
            using (Aes aes = Create(key))
            using (ICryptoTransform t = aes.CreateEncryptor())
            {
                return Convert.ToBase64String(t.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string AesDecrypt(string cipherText, string key)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = Create(key))
            using (ICryptoTransform t = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(t.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static Aes Create(string key)
        {
            byte[] k = Encoding.UTF8.GetBytes(key);
            Array.Resize(ref k, k.Length <= 16 ? 16 : k.Length <= 24 ? 24 : 32);
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = k;
            return aes;
        }
    }
}
