/*
 * Returns the final name segment of a path through Path.GetFileName; for example, "a\\b\\c.txt"
 * gives "c.txt".
 */
using System.IO;

namespace DaldaNex
{
    public class FileHelper
    {
        /// <summary>
        /// 取路径中的文件名
        /// </summary>
        public static string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }
    }
}
