/*
 * Downloads an installer from URL on a worker thread, shows its progress and, on success, runs it.
 * Loaded subscribes to the download events and starts Update, so later callbacks arrive on that
 * worker thread and every UI change goes through Dispatcher.BeginInvoke. The download reports
 * status 0 for success, 1 for an error and 2 for a user abort. In forced mode the window hides,
 * old data is removed, the installer runs silently and is awaited, and the installed program is
 * started again. Otherwise the installer is started normally and the window closes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Update
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Defaults to true; App sets it from the -force flag before calling Show, which is before
        /// Loaded reads it.
        /// </summary>
        public static readonly DependencyProperty CanCancelProperty = DependencyProperty.Register("CanCancel", typeof(bool), typeof(MainWindow), new PropertyMetadata(true));

        public string URL { get; set; }

        public bool CanCancel
        {
            get { return (bool)GetValue(CanCancelProperty); }
            set { SetValue(CanCancelProperty, value); }
        }

        private UpdateDownload download = new UpdateDownload();
        bool isForceUpdate;
        public MainWindow()
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler(Window_Loaded_1);
        }

        void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            // The forced flag is captured once here, so changing CanCancel after load does not
            // change the finish path.
            isForceUpdate = !this.CanCancel;

            progress.Minimum = 0;
            // Progress values are fractions from 0 to 1, matching what UpdateDownload reports.
            progress.Maximum = 1;
            download.DownLoadProgressEvent += new UpdateDownload.DownloadProgressEventHandler(DownloadProgress);
            download.DownLoadFinishEvent += new UpdateDownload.DownloadFinishedEventHandler(DownloadFinished);
            // Runs off the UI thread because DownloadData blocks until the whole file is read and,
            // on success, until the finish handler returns.
            Task.Factory.StartNew(() => this.Update());
        }

        public bool Update()
        {
            try
            {
                download.URL = this.URL;
                var fileName = URL.Substring(URL.LastIndexOf("/") + 1, URL.Length - URL.LastIndexOf("/") - 1);
                var TempDir = System.IO.Path.GetTempPath() + "QuadatecUpdate";
                try
                {
                    if (!Directory.Exists(TempDir))
                    {
                        Directory.CreateDirectory(TempDir);
                    }
                }
                catch (Exception ex1)
                {
                    Trace.TraceError(ex1.Message);
                    DownloadFinished(null, 1, "无法创建下载目录");
                }

                var tempPath = TempDir + "\\" + fileName;
                download.FileName = tempPath;
                // Blocks this worker thread; the finish event calls DownloadFinished synchronously
                // from inside this call.
                download.DownloadData();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
                DownloadFinished(null, 1, "下载遇到未知错误");
            }
            return true;
        }

        /// <summary>
        /// Handler for the download's finish event, also called directly by Update on local errors.
        /// Status 0 goes on to install, 2 comes from Abort and closes without showing err, and any
        /// other status shows err before closing.
        /// </summary>
        void DownloadFinished(object sender, int status, string err)
        {
            try
            {
                if (status == 0)
                {
                    Dispatcher.BeginInvoke(new Action(() => { Hide(); }));
                    // In forced mode the old data is removed first, because InstalleAsk runs in
                    // both modes.
                    if (isForceUpdate)
                    {
                        UnInstalleAsk();
                    }
                    InstalleAsk();

                }
                else
                {
                    if (status != 2)
                    {
                        Dispatcher.BeginInvoke(new Action(() => { MessageBox.Show(err + "\n系统自动升级失败。请联系系统管理员，或右键点击托盘图标（右下角易问图标），在“关于”菜单中打开安装网址，重新下载并安装易问系统。", "错误", MessageBoxButton.OK); }));
                    }
                    Dispatcher.BeginInvoke(new Action(() => { this.Close(); }));
                }
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.Message);
            }
        }

        /// <summary>
        /// Runs on the download thread and passes the update to the UI thread; the text keeps one
        /// decimal digit by cutting after the dot, e.g. 0.12345 gives 12.3%, while 1 gives 100%.
        /// </summary>
        void DownloadProgress(object sender, double value)
        {
            try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.progress.Value = value;
                    var percentStr = (value * 100).ToString();
                    if (percentStr.IndexOf(".") > 0)
                    {
                        percentStr = percentStr.Substring(0, percentStr.IndexOf(".") + 2);
                    }
                    percent.Text = percentStr + "%";
                }));
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.Message);
            }
        }

        /// <summary>
        /// After confirmation, Abort runs on a background task; it closes the streams, deletes the
        /// partial file and raises status 2.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("系统当前有新版本发布，取消更新可能会导致功能异常，您是否要取消系统自动更新？", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                Task.Factory.StartNew(() =>
                {
                    this.download.Abort();
                });
            }
        }

        /// <summary>
        /// Strips the last path segment from the registered install path, e.g. C:\App\run.exe gives
        /// C:\App, then deletes old data under it while moving the progress bar to 0.6 and then to
        /// 1.
        /// </summary>
        void UnInstalleAsk()
        {
            string installPath = RegistryHelper.InstallPath;
            try
            {
                var index = installPath.LastIndexOf('\\');
                if (index > 0)
                {
                    installPath = installPath.Substring(0, index);
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    tip.Text = "正在卸载程序，请稍后";
                }));

                DownloadProgress(null, 0.6);
                DeleteTempFolder(installPath);
                DownloadProgress(null, 1);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Uninstall error: " + ex.Message);
            }
        }

        /// <summary>
        /// Starts the downloaded file as a process. Forced mode passes silent-install switches,
        /// waits on this worker thread for the installer to exit, then launches the path read from
        /// the registry.
        /// </summary>
        void InstalleAsk()
        {
            Process proc = new Process();
            try
            {
                proc.StartInfo.FileName = this.download.FileName;
                //正常升级弹出安装界面，强制升级默认安装模式【静默】和取消弹出对话框
                proc.StartInfo.Arguments = isForceUpdate ? "/silent  /suppressmsgboxes" : "";
                proc.Start();
            }
            catch (Exception ex)
            {
                Trace.TraceError("Install error: " + ex.Message);
            }

            if (isForceUpdate)
            {
                proc.WaitForExit();
                proc.Close();
                proc.Dispose();
                proc = null;
                string path = RegistryHelper.InstallPath;
                proc = new Process();
                try
                {
                    proc.StartInfo.FileName = path;
                    proc.Start();
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Start eAsk error: " + ex.Message);
                }
            }

            // Closing is queued to the UI thread in both modes, so in normal mode the installer is
            // not awaited.
            Dispatcher.BeginInvoke(new Action(() => { Close(); }));
        }

        /// <summary>
        /// Removes a fixed subfolder of path, the .db3 files directly inside the user's
        /// VirtualStore folder, and the product folders that Windows file virtualization keeps
        /// under VirtualStore for Program Files and Program Files (x86). Each deletion has its own
        /// try, so a failure is logged and the remaining steps still run.
        /// </summary>
        public static void DeleteTempFolder(string path)
        {
            try
            {
                try
                {
                    if (Directory.Exists(path + "\\yiwen"))
                    {
                        Directory.Delete(path + "\\yiwen", true);
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Delete folder:" + ex.Message.ToString());
                }

                var specialPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\VirtualStore";

                if (Directory.Exists(specialPath))
                {
                    // GetFiles is not recursive, so only top-level files are matched; Contains
                    // also matches names that have .db3 anywhere, not only as the extension.
                    string[] files = Directory.GetFiles(specialPath);
                    foreach (var file in files)
                    {
                        try
                        {
                            if (file.Contains(".db3"))
                            {
                                File.Delete(file);
                            }
                        }
                        catch (Exception ex)
                        {
                            Trace.TraceError("Delete file:" + ex.Message.ToString());
                        }
                    }

                    try
                    {
                        string folder = specialPath + "\\Program Files (x86)\\易问";
                        if (Directory.Exists(folder))
                        {
                            Directory.Delete(folder, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError("Delete folder:" + ex.Message.ToString());
                    }

                    try
                    {
                        string folder = specialPath + "\\Program Files\\易问";
                        if (Directory.Exists(folder))
                        {
                            Directory.Delete(folder, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError("Delete folder:" + ex.Message.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Delete folder:" + ex.Message.ToString());
            }
        }

    }
}
