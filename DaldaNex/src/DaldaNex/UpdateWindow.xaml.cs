/*
 * Update prompt shown over the main window, filled from Url, Version, Desc and the flags before it
 * loads. On update it copies update.exe from the install folder into a temp subfolder and launches
 * that copy with the download address and an optional force option. It then closes the main
 * window, kills the other processes with the app's names except the updater, and exits. Forced
 * mode blocks closing and hides cancel. Cancel stops the periodic update check.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace DaldaNex
{
    /// <summary>
    /// UpdateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateWindow : Window
    {
        public UpdateWindow()
        {
            InitializeComponent();

            // Owning the dialog keeps it above the main window.
            this.Owner = Application.Current.MainWindow;


            this.Loaded += new RoutedEventHandler(Window_Loaded);
        }

        public string Url { get; set; }

        public string Version { get; set; }

        public string Desc { get; set; }

        public bool IsForce { get; set; }

        /// <summary>
        /// 版本过低：只能更新（不显示取消），但不是强制更新，update.exe 只带下载地址启动
        /// </summary>
        public new bool IsFocused { get; set; }

        public bool IsRollback { get; set; }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (this.IsForce)
            {
                // In forced mode the Close() call in UpdateButton_Click is cancelled too. The
                // process still ends through Environment.Exit.
                e.Cancel = true;  //是强制更新禁用关闭
            }
        }


        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            // BaseDirectory ends with a separator, so plain concatenation gives the full path of
            // update.exe.
            string newPath = AppDomain.CurrentDomain.BaseDirectory;
            string srcFile = newPath + "update.exe";
            string desFile = srcFile;

            //拷备update.exe到临时目录执行
            try
            {
                // Any failure in this block is only logged. desFile may then name a temp file that
                // was never written, which the check below catches.
                var tmpPath = Path.GetTempPath();
                tmpPath = tmpPath + "QuadatecUpdate";
                if (!Directory.Exists(tmpPath))
                {
                    Directory.CreateDirectory(tmpPath);
                }

                desFile = tmpPath + "\\eAsk Update.exe";

                // An old copy that cannot be deleted makes the loop try numbered names: first
                // "eAsk Update(0).exe", then (1), and so on. It stops at the first name that is
                // absent or deletable, and it has no upper bound.
                var tryTime = 0;
                while (true)
                {
                    try
                    {
                        if (File.Exists(desFile))
                            File.Delete(desFile);
                        break;
                    }
                    catch (Exception)
                    {
                        desFile = tmpPath + "\\eAsk Update(" + tryTime + ").exe";
                        tryTime++;
                    }
                }

                File.Copy(srcFile, desFile, true);

            }
            catch (Exception ex)
            {
                Global.Log.Info("File Op failed: " + ex.Message);
            }
            // If the copy did not produce a file, the installed update.exe is launched instead.
            if (!File.Exists(desFile))
            {
                desFile = srcFile;
            }

            int upPid = 0;

            var isTry = true;

            while (isTry)
            {

                try
                {
                    var opt = this.IsForce ? " -force" : "";



                    Process proc = new Process();

                    proc.StartInfo.FileName = desFile;

                    // The whole argument is one quoted string: quotes are stripped from Url and
                    // the force option sits inside them. For example, Url abc in forced mode gives
                    // "abc -force", and a null Url gives "" or " -force".
                    proc.StartInfo.Arguments = "\"" + (this.Url ?? "").Replace("\"", "") + opt + "\"";
                    proc.Start();

                    // The id is recorded so the kill loop below spares the updater. It stays 0 if
                    // no start succeeded.
                    upPid = proc.Id;

                    isTry = false;
                }
                catch (Exception ex)
                {
                    Global.Log.Info("Start insall exception: " + ex.Message);
                    // A non-forced failure stops after one attempt, leaving upPid at 0. A forced
                    // one retries once with update.exe from the install folder, unless that one was
                    // just tried.
                    isTry = this.IsForce && desFile != srcFile; //强制更新时直接重试
                    desFile = srcFile;
                }
            }


            
            Close();

            //关闭掉当前进程
            Global.MainWindow.CloseMainWindow(false);

            //杀掉eask进程
            try
            {
                //当前运行的进程
                Process[] myProcesses;
                myProcesses = Process.GetProcesses();
                foreach (Process p in myProcesses)
                {
                    Trace.TraceInformation(p.ProcessName);
                    // All processes on the machine with one of these names are killed except the
                    // updater. A Kill that throws ends the whole loop, so later matches stay
                    // running.
                    if (p.ProcessName != null && (p.ProcessName == "DaldaNex" || p.ProcessName == "DaldaNex.vshost" || p.ProcessName == "易问"))//进程名称
                    {
                        if (upPid != p.Id)
                            p.Kill();
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Info("Kill eask process exception: " + ex.Message);
            }

            //结束进程
            Environment.Exit(0);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Declining stops the ten-minute check, so the prompt does not come back this session.
            Global.MainWindow.UpdateCheckStop();
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //浮动居中
            this.Left = Global.MainWindow.Left + Global.MainWindow.Width / 2 - this.Width / 2;
            // Centres vertically over the main window. For example, Top 100, Height 600 and an own
            // Height of 300 give 100 + 300 − 150 = 250.
            this.Top = Global.MainWindow.Top + Global.MainWindow.Height / 2 - this.Height / 2;


            title.Text = "检测到新版本" + this.Version;
            content.Text = this.Desc;

            // IsFocused only locks the size and hides cancel. Unlike IsForce, it neither blocks
            // closing nor adds the force option.
            if (this.IsForce || this.IsFocused)
            {
                this.ResizeMode = System.Windows.ResizeMode.NoResize;
                notifyText.Text = "您当前的版本过低已经无法使用,请更新软件";

                cancelBtn.Visibility = System.Windows.Visibility.Collapsed;
            }

            // Runs after the forced branch, so in rollback mode the button reads OK and the notice
            // is cleared even when forced.
            if (this.IsRollback)
            {
                updateBtn.Content = "确定";
                notifyText.Text = "";
            }
        }


    }
}
