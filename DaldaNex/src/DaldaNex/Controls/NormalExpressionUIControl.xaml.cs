/*
 * Shows a picture in a WPF user control, taken from the local file at Filename if it exists and
 * otherwise downloaded from BigImageURL into that file first. On load the control shows a loading
 * image and starts BeginToLoad on a thread-pool task. BeginToLoad does a blocking HTTP GET, using
 * a proxy from ConfigManager if one is set, and streams the body to disk. Each outcome is posted
 * back to the UI thread through Dispatcher.BeginInvoke to a handler that sets img.Source to the
 * saved file or to a load-failure image. The worker thread and OnProgress share totalRead and
 * totalSize.
 */
using DaldaNex.Helper;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DaldaNex.Controls
{
    public partial class NormalExpressionUIControl : UserControl
    {
        /// <summary>
        /// Running count of bytes received; the worker thread adds to it after each chunk.
        /// </summary>
        private double totalRead;

        /// <summary>
        /// Taken from the Content-Length header; HttpWebResponse reports -1 when the server sends
        /// none.
        /// </summary>
        private double totalSize;

        public NormalExpressionUIControl()
        {
            this.InitializeComponent();
        }

        public string BigImageURL { get; set; }

        /// <summary>
        /// Full local path of the picture; whether this file exists decides if any download
        /// happens.
        /// </summary>
        public string Filename { get; set; }

        public string Filedesc { get; set; }

        private void UserControl_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Runs off the UI thread and never touches img directly; every result goes through the
        /// Dispatcher.
        /// </summary>
        private async Task BeginToLoad()
        {
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(this.BigImageURL);

            // A null or empty proxy setting leaves the request's default proxy in place.
            if (!string.IsNullOrEmpty(ConfigManager.http_request_proxy_ip))
            {
                httpWebRequest.Proxy = new WebProxy(ConfigManager.http_request_proxy_ip);
            }

            httpWebRequest.Method = "GET";
            // In milliseconds, so the response must start within 10 seconds.
            httpWebRequest.Timeout = 10000;

            HttpWebResponse httpResponse;
            try
            {
                // Timeouts, name lookup errors and HTTP error statuses all throw here and take the
                // failure path.
                httpResponse = httpWebRequest.GetResponse() as HttpWebResponse;
            }
            catch (Exception exception)
            {
                Global.Log.Error("load message pic failed,the reason is:" + exception.Message.ToString());
                this.Dispatcher.BeginInvoke(new ThreadDelegate(OnDownloadFailed), DispatcherPriority.Send);
                return;
            }

            if (httpResponse == null)
            {
                this.Dispatcher.BeginInvoke(new ThreadDelegate(OnResponseMissing), DispatcherPriority.Send);
                return;
            }

            this.totalSize = (double)httpResponse.ContentLength;

            Stream responseStream = httpResponse.GetResponseStream();

            if (responseStream == null)
            {
                this.Dispatcher.BeginInvoke(new ThreadDelegate(OnStreamMissing), DispatcherPriority.Send);
                return;
            }

            FileStream fileStream = null;
            try
            {
                var path = string.Empty;
                // For example "C:\pics\a.png" gives folder "C:\pics"; a name with no backslash
                // makes Substring throw, which the catch below turns into the failure image.
                path = this.Filename.Substring(0, this.Filename.LastIndexOf(@"\"));

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // FileMode.Create overwrites any earlier file, and FileShare.Read lets other
                // readers open it while writing.
                fileStream = new FileStream(this.Filename, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);

                int length = 0;
                byte[] array = new byte[1024];
                length = responseStream.Read(array, 0, 1024);

                // Read returns 0 only at the end of the stream; each chunk is counted before it is
                // written.
                while (length > 0)
                {
                    this.totalRead += (double)length;
                    this.Dispatcher.BeginInvoke(new ThreadDelegate(OnProgress), DispatcherPriority.Input, new object[0]);
                    fileStream.Write(array, 0, length);
                    length = responseStream.Read(array, 0, 1024);
                }

                if (responseStream != null)
                {
                    responseStream.Close();
                    responseStream.Dispose();
                }

                if (fileStream != null)
                {
                    fileStream.Flush();
                    fileStream.Close();
                    fileStream = null;
                }

                // Posted only after the file is flushed and closed, so the BitmapImage reads the
                // complete file.
                this.Dispatcher.BeginInvoke(new ThreadDelegate(OnDownloadCompleted), DispatcherPriority.Input, new object[0]);
            }
            catch (Exception exception)
            {
                Global.Log.Error("load message pic failed,the reason is:" + exception.Message.ToString());
                // A partly written picture is removed so a later load downloads it again.
                if (fileStream != null)
                {
                    try
                    {
                        fileStream.Close();
                        File.Delete(this.Filename);
                    }
                    catch (Exception)
                    {
                    }
                }

                this.Dispatcher.BeginInvoke(new ThreadDelegate(OnDownloadFailed), DispatcherPriority.Send);
            }
        }

        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // A file saved by an earlier load is shown at once and skips the network.
                if (File.Exists(this.Filename))
                {
                    this.img.Source = new BitmapImage(new Uri(this.Filename));
                    return;
                }

                this.img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loading.png"));

                // Moved to the thread pool because GetResponse and Read block.
                Task.Factory.StartNew(async delegate
                {
                    this.BeginToLoad();
                });
            }
            catch (Exception)
            {
            }
        }


        private void OnResponseMissing()
        {
            this.img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
        }

        private void OnStreamMissing()
        {
            this.img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
        }

        private void OnProgress()
        {
            // For example 512 bytes read of 2048 gives 0.25.
            double num = this.totalRead / this.totalSize;
        }

        private void OnDownloadCompleted()
        {
            this.img.Source = new BitmapImage(new Uri(this.Filename));
        }

        private void OnDownloadFailed()
        {
            this.img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
        }
    }
}
