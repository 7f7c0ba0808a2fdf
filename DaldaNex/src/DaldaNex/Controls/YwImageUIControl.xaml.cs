/*
 * Shows one message picture and opens it in the shared viewer when clicked. On load it turns the
 * text after the last '/' of BigImageURL into a file name under the resource directory's
 * ywmsg\images folder. If that file exists it is shown at once; otherwise a loading picture is
 * shown and BeginToLoad runs on a thread-pool task. BeginToLoad streams the HTTP response into the
 * file and then hands the result to the UI thread. BigImageURL must be set before Loaded fires,
 * because both the cache path and the download read it.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using DaldaNex.Helper;

namespace DaldaNex.Controls
{
    /// <summary>
    /// YwImageUIControl.xaml 的交互逻辑
    /// </summary>
    public partial class YwImageUIControl : UserControl
    {
        public string BigImageURL { get; set; }
        public string Filename { get; set; }
        /// <summary>
        /// totalRead adds up the bytes written during the download, and totalSize holds the
        /// response's ContentLength.
        /// </summary>
        private double totalRead = 0;
        private double totalSize = 0;
        /// <summary>
        /// The local cache path, set in Loaded and read by BeginToLoad, so the download always
        /// writes the file that Loaded checked.
        /// </summary>
        private string bigFilename;

        public YwImageUIControl()
        {
            InitializeComponent();
        }

        private void UserControl_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A single viewer window is shared by every image control, and each click replaces
                // its Uri and Filename. A window already open has had its Loaded, so Change loads
                // the new picture.
                bool isOpen = Global.PhotoViewWindow != null;
                if (Global.PhotoViewWindow == null)
                {
                    Global.PhotoViewWindow = new PhotoViewWindow();
                }
                Global.PhotoViewWindow.Uri = this.BigImageURL;
                Global.PhotoViewWindow.Filename = this.Filename;
                Global.PhotoViewWindow.Topmost = true;
                Global.PhotoViewWindow.IsMySelf = false;
                if (isOpen)
                {
                    Global.PhotoViewWindow.Change();
                }
                Global.PhotoViewWindow.Show();
                Global.PhotoViewWindow.Activate();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// It makes only blocking calls (GetResponse and Read), so all its work runs on the thread
        /// that calls it. Every change to img goes through Dispatcher.BeginInvoke because the image
        /// belongs to the UI thread.
        /// </summary>
        private async Task BeginToLoad()
        {
            FileStream fileToSave = null;
            try
            {
                //下载这个URI对应的文件
                //先请求这个URI
                HttpWebRequest httpReq = (HttpWebRequest)HttpWebRequest.Create(this.BigImageURL);
                if (!string.IsNullOrEmpty(ConfigManager.http_request_proxy_ip))
                {
                    httpReq.Proxy = new WebProxy(ConfigManager.http_request_proxy_ip);
                }
                //设置请求方式为Get方式
                httpReq.Method = "GET";
                //设置链接超时时间为10秒钟
                httpReq.Timeout = 10000;
                // A timeout, a failed connection or an error status code throws a WebException,
                // which ends up in the catch below.
                HttpWebResponse httpResp = httpReq.GetResponse() as HttpWebResponse;

                if (httpResp == null)
                {
                    this.Dispatcher.BeginInvoke(new ThreadDelegate(delegate()
                    {
                        this.img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
                    }), System.Windows.Threading.DispatcherPriority.Send);
                    return;//获取响应失败
                }

                // ContentLength is -1 when the server sends no length, so this value is not a
                // reliable total.
                this.totalSize = httpResp.ContentLength;//重任务大小  


                //响应成功，则读取这个URI对应的文件，先获取响应流
                Stream respStream = httpResp.GetResponseStream();
                if (respStream == null)
                {
                    this.Dispatcher.BeginInvoke(new ThreadDelegate(delegate()
                    {
                        this.img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
                    }), System.Windows.Threading.DispatcherPriority.Send);
                    return;//获取响应失败
                }

                //在本机创建文件，创建文件流

                fileToSave = new FileStream(this.bigFilename, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                //下载大小
                int length = 0;
                byte[] buff = new byte[1024];

                // Read returns 0 only at the end of the stream, which ends the loop. Short reads
                // write just their own count: 2500 bytes arrive as 1024, 1024 and 452, then 0.
                length = respStream.Read(buff, 0, 1024);
                while (length > 0)
                {
                    this.totalRead += length;

                    //写文件
                    fileToSave.Write(buff, 0, length);
                    length = respStream.Read(buff, 0, 1024);
                }

                //关闭流
                if (respStream != null)
                {
                    respStream.Close();
                    respStream.Dispose();
                }

                if (fileToSave != null)
                {
                    fileToSave.Flush();
                    fileToSave.Close();
                    // Clearing the reference marks the file as complete, so a later exception in
                    // this block will not make the catch delete a finished download.
                    fileToSave = null;
                }
                this.Dispatcher.BeginInvoke(new ThreadDelegate(delegate()
                {
                    this.img.Source = UtilityHelper.GetImageSource(this.bigFilename);
                }), System.Windows.Threading.DispatcherPriority.Input);
            }
            catch (Exception ex)
            {
                Global.Log.Error("load message pic failed,the reason is:" + ex.Message.ToString());
                if (fileToSave != null)
                {
                    try { fileToSave.Close(); } catch { }
                    // The partial file is removed so that a later Loaded does not find it through
                    // File.Exists and show a truncated image.
                    try { File.Delete(this.bigFilename); } catch { }
                }
                this.Dispatcher.BeginInvoke(new ThreadDelegate(delegate()
                {
                    this.img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
                }), System.Windows.Threading.DispatcherPriority.Send);
            }

        }


        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            try
            {
                //先访问本地，是否已存在
                var resourceDir = Global.ResourceDir;
                var filename = this.BigImageURL.Substring(this.BigImageURL.LastIndexOf("/") + 1);
                var imageDir = resourceDir + "ywmsg\\images\\";
                this.bigFilename = imageDir + filename;
                var fullImageDir = Path.GetFullPath(imageDir);
                var fullImagePath = Path.GetFullPath(this.bigFilename);
                // A URL ending in '/' gives an empty name, so the full path equals the folder and
                // fails the length test. A name such as ".." resolves outside the folder and fails
                // the prefix test.
                if (fullImagePath.Length <= fullImageDir.Length
                    || !fullImagePath.StartsWith(fullImageDir, StringComparison.OrdinalIgnoreCase))
                {
                    this.img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
                    return;
                }
                if (File.Exists(this.bigFilename))
                {
                    this.img.Source = UtilityHelper.GetImageSource(this.bigFilename);
                }
                else
                {
                    //异步加载图片资源
                    this.img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loading.png"));
                    // The task is not awaited, so Loaded returns at once. BeginToLoad handles its
                    // own exceptions and sets the failure image itself.
                    Task.Factory.StartNew(async () =>
                    {
                        await BeginToLoad();
                    });
                }
            }
            catch (Exception ex)
            {

            }

        }
    }
}
