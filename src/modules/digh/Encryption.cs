/*
 * Hashes text as UTF-8 with MD5 and returns the digest as hex.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Solredex.CC.DigitalHelper
{
    public static class Encryption
    {
        /// <summary>
        /// 文本的 MD5 十六进制串
        /// </summary>
        public static string HashString(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                // BitConverter writes the 16 bytes as dash-separated uppercase pairs, and removing
                // the dashes leaves 32 hex characters.
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
            }
        }
    }
}
