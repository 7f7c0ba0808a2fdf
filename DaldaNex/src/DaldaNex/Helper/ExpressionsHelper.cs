/*
 * Loads the emoticon list from a text file into a shared collection, builds request URLs for
 * animated emoticons, and holds the data types for emoticons and standard phrases. InitExpress
 * builds a fresh list and swaps it in only after every line has been read. After a missing file or
 * a read error, the previous list therefore stays in place, and the error is only logged.
 */
using DaldaNex.BaseClass;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;

namespace DaldaNex
{
    /// <summary>
    /// 表情：Name 为表情文件名（在 Global.ExpressionDir 下），Desc 为说明
    /// </summary>
    public class ExpressionDetail
    {
        public string Name { get; set; }
        public string Desc { get; set; }
        public string FileName { get; set; }
    }

    /// <summary>
    /// 标准规范用语
    /// </summary>
    public class StandardMessageDetail
    {
        public string AfficheID { get; set; }
        public string AfficheTitle { get; set; }
        public string AfficheContent { get; set; }
        public string PublishDate { get; set; }
    }
}

namespace DaldaNex.Helper
{
    public static class ExpressionsHelper
    {
        /// <summary>
        /// InitExpress replaces this reference instead of filling the existing collection, so
        /// anything still holding the old instance keeps the old items.
        /// </summary>
        public static ObservableCollection<ExpressionDetail> Expressions = new ObservableCollection<ExpressionDetail>();
        public static ObservableCollection<StandardMessageDetail> StandardMsgExpressions = new ObservableCollection<StandardMessageDetail>();
        public static bool StandardMessageListIsload = false;
        public static DynamicExpression DynExp = new DynamicExpression();

        /// <summary>
        /// 读取表情配置：每行一个表情，"文件名,说明"（说明可省略）
        /// </summary>
        public static void InitExpress(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    Global.Log.Info("表情配置文件不存在: " + path);
                    return;
                }
                var list = new ObservableCollection<ExpressionDetail>();
                foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    if (string.IsNullOrWhiteSpace(line))
                        continue;
                    // Splits at the first comma only: "smile.png,smile, big" gives Name
                    // "smile.png" and Desc "smile, big". A line without a comma gets an empty
                    // Desc.
                    string[] parts = line.Trim().Split(new char[] { ',' }, 2);
                    // FileName is ExpressionDir followed directly by the name, so ExpressionDir
                    // needs its trailing separator.
                    list.Add(new ExpressionDetail()
                    {
                        Name = parts[0].Trim(),
                        Desc = parts.Length > 1 ? parts[1].Trim() : string.Empty,
                        FileName = Global.ExpressionDir + parts[0].Trim()
                    });
                }
                Expressions = list;
            }
            catch (Exception ex)
            {
                Global.Log.Error("初始化表情失败: " + ex.Message);
            }
        }

        /// <summary>
        /// 动态表情：大图地址由 IM 服务器的表情地址接口给出
        /// </summary>
        public class DynamicExpression
        {
            public string GetExpressionUrl(string name)
            {
                // A null name is sent as empty, and the name is percent-encoded, so "a b" becomes
                // "?name=a%20b".
                return ECUrl.Invoke.UrlExpressionHttpsServer + "?name=" + Uri.EscapeDataString(name ?? string.Empty);
            }
        }
    }
}
