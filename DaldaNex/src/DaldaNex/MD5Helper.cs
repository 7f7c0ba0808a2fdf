/*
 * Hashes the whole content of a file with MD5 and returns the digest as lowercase hex.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DaldaNex
{
    public class MD5Helper
    {
        /// <summary>
        /// 文件内容的MD5（小写十六进制）
        /// </summary>
        public static string GetMD5HashFromFile(string fileName)
        {
            // Throws if the file is missing or can't be read; both the stream and the hasher are
            // disposed even on failure.
            using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(file);
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    // "x2" pads each byte to two digits, so the 16-byte digest always gives 32
                    // characters.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
