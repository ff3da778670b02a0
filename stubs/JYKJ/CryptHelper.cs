// JYKJ.CryptHelp 的替身：DES、AES、Base64 和 MD5，用 System.Security.Cryptography 实现。
// 密钥取其文本的字节，截断或补零到算法的密钥长度。
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace JYKJ.CryptHelp
{
    public static class CryptHelper
    {
        public static byte[] DesEncrypt(string text, string key, CipherMode mode, PaddingMode padding)
        {
            return Transform(DES.Create(), Encoding.UTF8.GetBytes(key ?? ""), mode, padding, Encoding.UTF8.GetBytes(text), true);
        }

        public static byte[] DesDecrypt(byte[] data, string key, CipherMode mode, PaddingMode padding)
        {
            return Transform(DES.Create(), Encoding.UTF8.GetBytes(key ?? ""), mode, padding, data, false);
        }

        /// <summary>
        /// AES（ECB），结果为 Base64
        /// </summary>
        public static string AESEncrypt(string text, string key, Encoding encoding)
        {
            return Convert.ToBase64String(Transform(Aes.Create(), encoding.GetBytes(key ?? ""), CipherMode.ECB, PaddingMode.PKCS7, encoding.GetBytes(text), true));
        }

        public static string AESDecrypt(string text, string key, Encoding encoding)
        {
            return encoding.GetString(Transform(Aes.Create(), encoding.GetBytes(key ?? ""), CipherMode.ECB, PaddingMode.PKCS7, Convert.FromBase64String(text), false));
        }

        /// <summary>
        /// AES（CBC，向量取自密钥），结果为 Base64
        /// </summary>
        public static string StringEncrypt(string text, string key, Encoding encoding)
        {
            return Convert.ToBase64String(Transform(Aes.Create(), encoding.GetBytes(key ?? ""), CipherMode.CBC, PaddingMode.PKCS7, encoding.GetBytes(text), true));
        }

        public static string StringDecrypt(string text, string key, Encoding encoding)
        {
            return encoding.GetString(Transform(Aes.Create(), encoding.GetBytes(key ?? ""), CipherMode.CBC, PaddingMode.PKCS7, Convert.FromBase64String(text), false));
        }

        public static string Base64Encrypt(string text, Encoding encoding)
        {
            return Convert.ToBase64String(encoding.GetBytes(text));
        }

        public static string Base64Decrypt(string text, Encoding encoding)
        {
            return encoding.GetString(Convert.FromBase64String(text));
        }

        /// <summary>
        /// MD5，小写十六进制
        /// </summary>
        public static string MD5(byte[] data)
        {
            using (MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                return string.Concat(md5.ComputeHash(data).Select(b => b.ToString("x2")));
            }
        }

        private static byte[] Transform(SymmetricAlgorithm algorithm, byte[] key, CipherMode mode, PaddingMode padding, byte[] data, bool encrypt)
        {
            using (algorithm)
            {
                int size = algorithm.KeySize / 8;
                Array.Resize(ref key, size);
                algorithm.Key = key;
                algorithm.IV = key.Take(algorithm.BlockSize / 8).ToArray();
                algorithm.Mode = mode;
                algorithm.Padding = padding;
                ICryptoTransform transform = encrypt ? algorithm.CreateEncryptor() : algorithm.CreateDecryptor();
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }
}
