/*
 * Turns strings into Base64 RC2 ciphertext and back with one fixed key and IV held in static
 * fields, so text from RC2Encrypt can be read back only through RC2Decrypt of this class. MD5
 * hands the work to Md5Ency.Md5 with the gb2312 encoding.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Velleto.Util;

namespace Velleto.Common
{
    /// <summary>
    /// 加密解密：RC2（本类的密钥与向量，Base64 文本）与 MD5
    /// </summary>
    public class Cryptography
    {
        /// <summary>
        /// 16 ASCII bytes give a 128-bit RC2 key, and the 8-byte IV matches RC2's 64-bit block.
        /// </summary>
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("V3lletoSiteBldr!");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("SB2Rc2Iv");

        public static string RC2Encrypt(string strin)
        {
            using (RC2 rc2 = new RC2CryptoServiceProvider())
            using (ICryptoTransform encryptor = rc2.CreateEncryptor(Key, IV))
            {
                byte[] data = Encoding.UTF8.GetBytes(strin);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string RC2Decrypt(string strin)
        {
            using (RC2 rc2 = new RC2CryptoServiceProvider())
            using (ICryptoTransform decryptor = rc2.CreateDecryptor(Key, IV))
            {
                // Input must be Base64 text as made by RC2Encrypt; any other text throws
                // FormatException here, before decryption starts.
                byte[] data = Convert.FromBase64String(strin);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string MD5(string strin)
        {
            return Md5Ency.Md5(strin, "gb2312");
        }
    }
}
