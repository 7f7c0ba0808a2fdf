using System;
using System.Security.Cryptography;
using System.Text;

namespace DaldaNex
{
    public class MD5Security
    {
        /// <summary>
        /// MD5 of the UTF-8 text, as Base64
        /// </summary>
        public static string Md5Base64(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)));
            }
        }
    }
}
