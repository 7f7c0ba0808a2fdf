/*
 * Appends timestamped INFO and ERROR lines to a daily log file in a yiwen_logs folder beside the
 * entry assembly, through one lazily created shared instance. The first read of Log subscribes to
 * the WPF application's Exit event, so the writer is closed at shutdown. Failures in setup,
 * writing or closing are caught and sent to trace output instead of being thrown.
 */
using System;
using System.Linq;
using System.IO;

namespace DaldaNex.Helper
{
    /// <summary>
    /// 日志
    /// </summary>
    public class LogHelper
    {
        /// <summary>
        /// Stays null if the constructor fails, so later Info or Error calls fail inside their try
        /// blocks and only reach trace output.
        /// </summary>
        private TextWriter writer;

        /// <summary>
        /// 日志 静态实例 
        /// * 包含INFO和ERROR两部分
        /// </summary>
        private static LogHelper instance;
        public static LogHelper Log
        {
            get
            {
                if (instance == null)
                {
                    // This runs only when the instance is first created, so the handler is added
                    // once; it needs a running WPF Application, since Application.Current is
                    // dereferenced here.
                    System.Windows.Application.Current.Exit += Application_Exit;
                    instance = new LogHelper();
                }
                return instance;
            }
        }

        /// <summary>
        /// 客户端关闭前处理日志
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Application_Exit(object sender, System.Windows.ExitEventArgs e)
        {
            if (instance != null && instance.writer != null)
            {
                try
                {
                    instance.writer.Close();
                }
                catch (Exception exc)
                {
                    System.Diagnostics.Trace.TraceError(exc.StackTrace);
                }
            }
        }

        /// <summary>
        /// 构造
        /// 日志保存至程序目录下的日志文件夹
        /// </summary>
        public LogHelper()
        {
            try
            {
                string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
                if (!Directory.Exists(path + @"\yiwen_logs\"))
                {
                    Directory.CreateDirectory(path + @"\yiwen_logs\");
                }
                // The file name is the creation date in yyyy-MM-dd form, so an instance keeps
                // writing to that day's file even after midnight.
                path = System.IO.Path.Combine(path + @"\yiwen_logs\", DateTime.Now.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.CurrentCulture) + ".log");
                // FileMode.Append creates the file if it is absent and otherwise adds to its end,
                // so restarts on the same day share one file.
                writer = new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write));
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError(e.StackTrace);
            }
        }

        /// <summary>
        /// 记录INFO类型日志
        /// </summary>
        /// <param name="message"></param>
        public void Info(string message)
        {
            try
            {
                // Each entry is the time, a tab, the level, a tab, then the message, for example
                // "14:03:07\tINFO:\tstarted".
                string mgs = DateTime.Now.ToString("HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture) + "\tINFO:\t";
                writer.Write(mgs);
                writer.WriteLine(message);
                // Flushing after every entry puts it on disk at once, so it is kept even if the
                // Exit handler never closes the writer.
                writer.Flush();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError(e.StackTrace);
            }
        }

        /// <summary>
        /// 记录Error类型的日志
        /// </summary>
        /// <param name="message"></param>
        public void Error(string message)
        {
            try
            {
                string mgs = DateTime.Now.ToString("HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture) + "\tERROR:\t";
                writer.Write(mgs);
                writer.WriteLine(message);
                writer.Flush();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError(e.StackTrace);
            }
        }
    }
}
