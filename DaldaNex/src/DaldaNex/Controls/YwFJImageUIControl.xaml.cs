/*
 * Shows one attachment as a thumbnail tile that opens a viewer on double-click and can raise a
 * delete request. On load it either reads FileUrl as a disk path, or treats it as a URL. For a URL
 * it reuses a cached copy under the resource directory, named by the URL's last segment, or
 * downloads that copy on a background task. A finished download is marshalled back to the UI
 * thread and loaded like a local file, which shows the picture or a file-type icon and records
 * LocalFilePath. Properties must be set before the control loads, because Self_Loaded reads them
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using DaldaNex.Helper;
using DaldaNex.BaseClass;
using System.Threading.Tasks;
using System.Windows.Threading;




namespace DaldaNex.Controls
{
    /// <summary>
    /// YwFJImageUIControl.xaml 的交互逻辑
    /// 业务附件图片UI
    /// </summary>
    public partial class YwFJImageUIControl : UserControl,IViewControl
    {
        /// <summary>
        /// Bytes received so far and the response's declared length, which is -1 when the server
        /// sends none; both are read by callbacks queued on the dispatcher.
        /// </summary>
        double totalRead = 0;
        double totalSize = 0;
        public YwFJImageUIControl()
        {
            InitializeComponent();
            // Hover handlers are attached later in Self_Loaded and only when CanDelete is true at
            // that moment, so enabling CanDelete after load shows no delete overlay.
            this.Loaded += new RoutedEventHandler(Self_Loaded);
            this.MouseDoubleClick += new MouseButtonEventHandler(YwFJImageUIControl_MouseDoubleClick);
        }

        void YwFJImageUIControl_MouseLeave(object sender, MouseEventArgs e)
        {
            deleteGird.Visibility = Visibility.Collapsed;
        }

        void YwFJImageUIControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // CanDelete is checked again on each enter, so clearing it after load hides the
            // overlay.
            if (CanDelete)
            {
                deleteGird.Visibility = Visibility.Visible;
            }
            else
            {
                deleteGird.Visibility = Visibility.Collapsed;
            }
        }

        private void Self_Loaded(object sender, RoutedEventArgs e)
        {
            if (CanDelete)
            {
                this.MouseEnter += new MouseEventHandler(YwFJImageUIControl_MouseEnter);
                this.MouseLeave += new MouseEventHandler(YwFJImageUIControl_MouseLeave);
            }
            // IsLocalFile alone decides whether FileUrl is read as a disk path or as a download
            // URL.
            if (IsLocalFile)
            {
                this.LoadLocalFile(FileUrl);
            }
            else
            {
                //下载网络文件
                this.DownloadAttachedFile(FileUrl);
            }
        }

        void YwFJImageUIControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only the first attachment's type picks the mode, so QuestionAttachment must hold at
            // least one entry; Index lets the viewer open at this tile's picture.
            if (this.QuestionAttachment[0].type.Equals("image"))
            {
                //图片查看
                ViewWindow view = new ViewWindow();
                view.IsFile = this.IsLocalFile;
                view.Width = 1024;
                view.Height = 600;
                view.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                view.Init(this.Index, this.QuestionAttachment);
                view.ShowDialog();
            }
            else
            {
                // LocalFilePath is set only when LoadLocalFile finds the file, so during a
                // download a double-click on a non-image does nothing.
                if (!String.IsNullOrEmpty(this.LocalFilePath))
                {
                    FilesHelper.OpenFile(this.LocalFilePath);
                }
            }
        }


        public bool CanDelete { get; set; }
        public bool IsLocalFile { get; set; }
        public string LocalFilePath { get; set; }
        public string FileUrl { get; set; }
        public int Index {get;set;}
        public List<YwQuestionAttachment> QuestionAttachment { get; set; }

        /// <summary>
        /// Shows the file itself if it is an image, otherwise an icon for its type; a missing file
        /// keeps the Loading placeholder rather than the failure image.
        /// </summary>
        private void LoadLocalFile(string filePath)
        {
            try
            {
                var path = filePath;
                if (File.Exists(path))
                {
                    this.LocalFilePath = path;
                    // Default placeholder; both branches below replace it before it is shown.
                    BitmapImage image = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loading.png"));
                    if (FilesHelper.IsImage(path))
                    {
                        image = ImageProcess.GetImageSource(path, -1, -1);
                    }
                    else
                    {
                        var type = FilesHelper.GetFileType(path);
                        image = FilesHelper.GetFileIcon(type);
                    }
                    // Assignment is queued on the dispatcher, so the source is set on the UI
                    // thread after this method returns.
                    this.Dispatcher.BeginInvoke(new Action(delegate // 用Dispatcher进行扔进线程
                    {
                        img.Source = image;
                    }));
                }
                else
                {
                    this.img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loading.png"));
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("LoadSecifyFile failed: " + ex.Message);
            }
        }

        private void DownloadAttachedFile(string fileUrl)
        {
            //下载附件
            try
            {
                var path = Global.ResourceDir;
                // Takes the text after the last '/'; a URL ending in '/photos/b.png' gives
                // 'b.png', and one ending in '/' gives an empty name, which the check below
                // rejects.
                var picName = fileUrl.Substring(fileUrl.LastIndexOf("/") + 1);
                // Rejecting separators and dot names keeps the cache file inside the images folder
                // whatever the URL contains.
                if (!IsPlainFileName(picName))
                {
                    Global.Log.Error("Show image failed: invalid file name " + picName);
                    this.img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
                    return;
                }
                
                var filePath = path + "ywmsg\\images\\" + picName;
                // A cached copy is reused with no network request.
                if (File.Exists(filePath))
                {
                    this.LoadLocalFile(filePath);
                }
                else
                {
                    //显示小Loading图片
                    this.img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loading.png"));
                    // The download runs off the UI thread, so this method returns at once with the
                    // Loading image showing.
                    Task.Factory.StartNew(async () =>  
                    {

                       await this.StartDownload(filePath, fileUrl);

                    });
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("Show image failed: " + ex.Message);
            }
        }

        /// <summary>
        /// True only for a non-empty name with no directory or volume separator that is not '.' or
        /// '..'; 'b.png' passes, while 'x\b.png' and 'c:b.png' fail.
        /// </summary>
        private static bool IsPlainFileName(string name)
        {
            return !string.IsNullOrEmpty(name)
                && name.IndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar, Path.VolumeSeparatorChar }) < 0
                && name != "."
                && name != "..";
        }

        /// <summary>
        /// Streams the URL's body into filePath, then loads it on the UI thread; every failure path
        /// shows Loadfail.png, and an exception also removes the partial file.
        /// </summary>
        private async Task StartDownload(string filePath, string fileUrl)
        {
            Stream fis = null;
            FileStream fos = null;
            try
            {
                var path = filePath;

                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(fileUrl);
                // With no proxy configured, an address-less WebProxy is used, so the request goes
                // out directly rather than through the system default proxy.
                request.Proxy = string.IsNullOrEmpty(ConfigManager.http_request_proxy_ip) ? new WebProxy() : new WebProxy(ConfigManager.http_request_proxy_ip);
                request.Method = "GET";
                // A timeout makes GetResponse throw, which the catch below turns into the failure
                // image.
                request.Timeout = 10000;
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                if (response == null)
                {
                    this.Dispatcher.BeginInvoke(new ThreadDelegate(delegate
                    {
                        this.img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
                    }
                    ), DispatcherPriority.Send);
                    return;
                }
                totalSize = response.ContentLength;
                 fis = response.GetResponseStream();
                if (fis == null)
                {
                    this.Dispatcher.BeginInvoke(new ThreadDelegate(delegate
                    {
                        this.img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
                    }
                ), DispatcherPriority.Send);
                    return;
                  
                }
                // Create truncates any existing file; FileShare.Read lets other readers open it
                // while it is being written.
                fos = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                int ret = 0;
                byte[] buffer = new byte[1024];
                // Copies in 1024-byte chunks until Read returns 0 at the end of the body.
                while ((ret = fis.Read(buffer, 0, 1024)) > 0)
                {
                    totalRead+=ret;
                    this.Dispatcher.BeginInvoke( new ThreadDelegate(delegate()
                        {
                            double d = totalRead / totalSize;
                        }
                    ), DispatcherPriority.Input);
                    fos.Write(buffer, 0, ret);
                }
                if (fis != null)
                {
                    fis.Close();
                    fis.Dispose();
                }
                if (fos != null)
                {
                    fos.Flush();
                    fos.Close();
                }
                // Both streams are closed first, so the file is complete when LoadLocalFile reads
                // it on the UI thread.
                this.Dispatcher.BeginInvoke(new Action(delegate
                {
                    this.LoadLocalFile(path);
                }));
            }
            catch (Exception e)
            {
                Global.Log.Error("load message pic failed,the reason is:"+e.Message.ToString());
                // The partial file is deleted so that a later load does not find a truncated cache
                // file and skip the download.
                if (fos != null)
                {
                    try
                    {
                        fos.Close();
                        File.Delete(filePath);
                    }
                    catch (Exception ex)
                    {
                        Global.Log.Error("remove incomplete file failed: " + ex.Message);
                    }
                }
                this.Dispatcher.BeginInvoke(new ThreadDelegate(delegate
                {
                    this.img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
                }
                ), DispatcherPriority.Send);
            }
        }
        /// <summary>
        /// Raised by the delete overlay; the control removes nothing itself, leaving that to the
        /// subscriber.
        /// </summary>
        public event EventHandler FileDeleted;

        /// <summary>
        /// Fires FileDeleted with this control as sender; with no subscriber the click has no
        /// effect.
        /// </summary>
        private void deleteGird_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (FileDeleted != null)
            {
                FileDeleted(this, new EventArgs());
            }
        }
      

    }
}
