/*
 * Gathers helpers for display text, times and input checks. Each method stands alone and works
 * only on its arguments. The one shared data is a fixed table of GB2312 region starts, which
 * GetPyInitials walks for every character during pinyin search.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DaldaNex.BaseClass;

namespace DaldaNex.Helper
{
    public class UtilityHelper
    {
        /// <summary>
        /// "#rrggbb" 颜色画刷
        /// </summary>
        public static SolidColorBrush GetSolidColorBrush(string color)
        {
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
        }

        public static BitmapImage GetImageSource(string path, int width = -1, int height = -1)
        {
            return ImageProcess.GetImageSource(path, width, height);
        }

        public static string GenerateUUid()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// "yyyy-MM-dd HH:mm:ss" 显示为 "MM-dd HH:mm"；不能解析的原样返回
        /// </summary>
        public static string TimeTrans(string time)
        {
            DateTime dt;
            // TryParse follows the current culture, so text it cannot read, such as "" or
            // "yesterday", comes back unchanged.
            if (!DateTime.TryParse(time, out dt))
            {
                return time;
            }
            return dt.ToString("MM-dd HH:mm");
        }

        /// <summary>
        /// time 不早于 baseTime 时为 true；time 为空（即时消息，无时间戳）按当前时间算
        /// </summary>
        public static bool DateCompare(string time, string baseTime)
        {
            DateTime t, b;
            if (!DateTime.TryParse(time, out t))
            {
                // An unreadable time, empty included, counts as now, so it passes whenever
                // baseTime is not in the future.
                t = DateTime.Now;
            }
            if (!DateTime.TryParse(baseTime, out b))
            {
                // An unreadable baseTime sets no lower bound, so every time passes.
                return true;
            }
            return t >= b;
        }

        /// <summary>
        /// text 的拼音首字母包含 key（不分大小写）
        /// </summary>
        public static bool IsPyContains(string text, string key)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(key))
            {
                return false;
            }
            // The key is upper-cased to match the upper-case initials, so key "ab" also matches
            // text whose initials contain "AB".
            return GetPyInitials(text).Contains(key.ToUpper());
        }

        // GB2312 一级汉字按拼音排序，各首字母区段的起始区位码
        private static readonly int[] PyAreaStarts = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481, 55290 };
        private const string PyLetters = "ABCDEFGHJKLMNOPQRSTWXYZ";

        private static string GetPyInitials(string text)
        {
            Encoding gb2312 = Encoding.GetEncoding("gb2312");
            StringBuilder initials = new StringBuilder();
            foreach (char c in text)
            {
                byte[] bytes = gb2312.GetBytes(c.ToString());
                // Characters that encode to a single byte, such as ASCII letters and digits, are
                // kept as themselves, upper-cased, instead of being mapped.
                if (bytes.Length < 2)
                {
                    initials.Append(char.ToUpper(c));
                    continue;
                }
                // Combines the two GB2312 bytes into one region code to compare with PyAreaStarts.
                int code = bytes[0] * 256 + bytes[1];
                // Letter i covers the codes from PyAreaStarts[i] up to PyAreaStarts[i + 1]. The
                // table has one more entry than PyLetters, so i + 1 stays in range, and a code
                // outside every range adds no letter.
                for (int i = 0; i < PyLetters.Length; i++)
                {
                    if (code >= PyAreaStarts[i] && code < PyAreaStarts[i + 1])
                    {
                        initials.Append(PyLetters[i]);
                        break;
                    }
                }
            }
            return initials.ToString();
        }

        public static IList<string> SplitString(string text, char separator)
        {
            return text.Split(separator);
        }

        /// <summary>
        /// 只保留数字，如 "85 分" 得 "85"
        /// </summary>
        public static string GetNumberFromStr(string text)
        {
            return Regex.Replace(text, @"[^\d]", string.Empty);
        }

        /// <summary>
        /// 指派负责人理由的默认提示
        /// </summary>
        public static string GetDefaultDispatheManagerResaon()
        {
            return "请输入指派理由";
        }

        /// <summary>
        /// The program holds no text table for the arrears business codes, so the code is shown.
        /// </summary>
        public static string GetOwedBusinessTextByType(string type)
        {
            return type;
        }

        public static bool IsBase64(string text)
        {
            // Valid Base64 length is a multiple of four, so "abc" fails before the pattern runs.
            if (string.IsNullOrEmpty(text) || text.Length % 4 != 0)
            {
                return false;
            }
            // Allows at most two "=" and only at the end; any space or line break makes the result
            // false.
            return Regex.IsMatch(text, @"^[A-Za-z0-9+/]*={0,2}$");
        }

        public static bool IsUrl(string text)
        {
            return !string.IsNullOrEmpty(text) && Regex.IsMatch(text, @"^(https?|ftp)://", RegexOptions.IgnoreCase);
        }
    }
}
