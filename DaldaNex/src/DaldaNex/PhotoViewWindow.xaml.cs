/*
 * Shows one message picture in a centered window, taking it from a local cache folder when a
 * non-empty copy exists and otherwise downloading it there first. Window_Loaded_1 and Change both
 * set CurrentFilename and reject paths that resolve outside the cache's big folder. They then
 * either show the cached file or show a loading image and start BeginToLoad on a worker task.
 * BeginToLoad streams the HTTP response into the cache file and hands each UI change back through
 * the Dispatcher to one of the On... handlers. A context menu copies the cached file elsewhere,
 * and the window closes itself when the login page raises CloseEvent.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Windows.Forms;

using DaldaNex.Helper;
using System.Windows.Interop;


namespace DaldaNex
{
    /// <summary>
    /// PhotoViewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PhotoViewWindow : Window
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is my self.
        /// </summary>
        /// <value><c>true</c> if this instance is my self; otherwise, <c>false</c>.</value>
        public bool IsMySelf { get => _isMySelf; set => _isMySelf = value; }
        /// <summary>
        /// Gets or sets the name of the current.
        /// </summary>
        /// <value>The name of the current.</value>
        public string CurrentName { get; set; }
        /// <summary>
        /// Full cache path of the picture shown; set by Window_Loaded_1 or Change and read by
        /// BeginToLoad, OnLoadCompleted and the save menu, so it must be set before a download
        /// starts.
        /// </summary>
        string CurrentFilename = string.Empty;
        /// <summary>
        /// Gets or sets the URI.
        /// </summary>
        /// <value>The URI.</value>
        public string Uri { get; set; }
        /// <summary>
        /// Gets or sets the filename.
        /// </summary>
        /// <value>The filename.</value>
        public string Filename { get; set; }
        /// <summary>
        /// One dialog per window, so the folder and name chosen last stay in place for the next
        /// save.
        /// </summary>
        private SaveFileDialog saveFileDialog1 = new SaveFileDialog();
		
		
        /// <summary>
        /// Initializes a new instance of the <see cref="PhotoViewWindow"/> class.
        /// </summary>
        public PhotoViewWindow()
        {
            InitializeComponent();
            // Ties the window to the application's main window so it stays above it.
            Owner = System.Windows.Application.Current.MainWindow;
            Global.LoginPage.CloseEvent += LoginPage_CloseEvent;
            // Unsubscribing on close keeps the global login page from holding and closing a window
            // that is already gone.
            this.Closed += (s, args) => Global.LoginPage.CloseEvent -= LoginPage_CloseEvent;
        }

        void LoginPage_CloseEvent()
        {
            Close();
        }

        /// <summary>
        /// Runs off the UI thread, so it never touches controls directly; each outcome is posted to
        /// the Dispatcher, and any exception ends in OnLoadFailed.
        /// </summary>
        async Task BeginToLoad()
        {
            Stream stream = null;
            FileStream fstream = null;
			
            try
            {
                // FileMode.Create truncates any earlier file at this path; FileShare.Read lets
                // others read it while it is written.
                fstream = new FileStream(CurrentFilename, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                var request = (HttpWebRequest)WebRequest.Create(Uri);
                // A proxy is used only when the configured address is non-empty.
                if (!string.IsNullOrEmpty(ConfigManager.http_request_proxy_ip))
                {
                    request.Proxy = new WebProxy(ConfigManager.http_request_proxy_ip);
                }
                request.Method = "GET";
                // Timeout is in milliseconds, so the request gives up after five seconds and lands
                // in the catch.
                request.Timeout = 5000;

                var response = request.GetResponse() as HttpWebResponse;
                if (response == null)
                {
                    this.Dispatcher.BeginInvoke(new ThreadDelegate(OnResponseMissing),System.Windows.Threading.DispatcherPriority.Send);
                    
                }
                stream = response.GetResponseStream();
                if (stream == null)
                {
                    this.Dispatcher.BeginInvoke(new ThreadDelegate(OnStreamMissing), System.Windows.Threading.DispatcherPriority.Send);
                }
                int num = 0;
                byte[] buffer = new byte[1024];
                // Copies in 1024-byte chunks until Read returns 0 at the end of the stream; a
                // 2500-byte picture takes chunks of 1024, 1024 and 452.
                num = stream.Read(buffer, 0, 1024);
                while (num > 0)
                {
                    fstream.Write(buffer, 0, num);
                    num = stream.Read(buffer, 0, 1024);
                }
                if(stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
                if(fstream != null)
                {
                    // Flushing and closing before OnLoadCompleted is posted means the image loader
                    // reads a complete file.
                    fstream.Flush();
                    fstream.Close();
                    fstream = null;
                }
                // Posts the success handler back to the UI thread, which owns pic, wait and tip.
                this.Dispatcher.BeginInvoke(new ThreadDelegate(OnLoadCompleted), System.Windows.Threading.DispatcherPriority.Input);

            }
            catch (Exception ex)
            {
                Global.Log.Error("load message pic failed,the reason is:" + ex.Message.ToString());
                if (fstream != null)
                {
                    // A partly written cache file is removed so a later open downloads it again.
                    try
                    {
                        fstream.Dispose();
                        File.Delete(fstream.Name);
                    }
                    catch (Exception)
                    {
                    }
                }
                this.Dispatcher.BeginInvoke(new ThreadDelegate(OnLoadFailed), System.Windows.Threading.DispatcherPriority.Send);
            }
        }
		
		/// <summary>
		/// Each of the four handlers hides the spinner and tip; all but OnLoadCompleted then show
		/// the Loadfail image.
		/// </summary>
		void OnResponseMissing()
		{
		    tip.Visibility = Visibility.Collapsed;
		    wait.Stop();
		    wait.Visibility = Visibility.Collapsed;
		    pic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
		}
		
		void OnStreamMissing()
		{
		    tip.Visibility = Visibility.Collapsed;
		    wait.Stop();
		    wait.Visibility = Visibility.Collapsed;
		    pic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
		}
		
		void OnLoadCompleted()
		{
		    tip.Visibility = Visibility.Collapsed;
		    wait.Stop();
		    wait.Visibility = Visibility.Collapsed;
		    // Reads the file that BeginToLoad has just written at CurrentFilename.
		    pic.Source = UtilityHelper.GetImageSource(CurrentFilename, -1, -1);
		}
		
		void OnLoadFailed()
		{
		    tip.Visibility = Visibility.Collapsed;
		    wait.Stop();
		    wait.Visibility = Visibility.Collapsed;
		    pic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
		}
		

        /// <summary>
        /// Switches the window to another picture by Filename without touching Uri, which
        /// BeginToLoad still downloads from; Filename must be set first.
        /// </summary>
        public void Change()
        {
            try
            {
                string path = Global.ResourceDir;
                path += "ImageCach\\" ;
                CurrentFilename = path + "big\\" + Filename;
                // Filename is joined unchecked, so names such as ..\x.png are caught here and
                // shown as a load failure.
                if (!IsInsideFolder(path + "big\\", CurrentFilename))
                {
                    pic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
                    return;
                }

                // A zero-length file counts as missing and is downloaded again.
                if (File.Exists(CurrentFilename) && FilesHelper.FileSize(CurrentFilename) > 0)
                {
                    pic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurrentFilename));
                    return;
                }
                pic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loading.png"));
                wait.Visibility = Visibility.Visible;
                tip.Visibility = Visibility.Visible;
                // The download runs on a worker task so the window stays responsive; the UI is
                // updated only by the On... handlers.
                Task.Factory.StartNew(async () =>
                {
                    await BeginToLoad();
                });
                
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Resolves both paths to absolute form and checks, ignoring case, that the file path
        /// starts with the folder plus a trailing separator. Example: folder C:\R\big and file
        /// C:\R\big\..\x.png resolve to C:\R\big\ and C:\R\x.png, so the result is false; the
        /// trailing separator also stops C:\R\bigger\x.png from matching.
        /// </summary>
        private static bool IsInsideFolder(string folder, string file)
        {
            var root = Path.GetFullPath(folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            return Path.GetFullPath(file).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private bool _isMySelf;

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // The picture may grow to the primary screen's size.
                pic.MaxHeight = SystemParameters.PrimaryScreenHeight;
                pic.MaxWidth = SystemParameters.PrimaryScreenWidth;
                // Centers on the primary screen from the rendered size: a 1920-pixel-wide screen
                // and an 800-pixel window give Left = 960 - 400 = 560.
                this.Left = SystemParameters.PrimaryScreenWidth / 2 - (this.ActualWidth / 2);
                this.Top = SystemParameters.PrimaryScreenHeight / 2 - (this.ActualHeight / 2);
                wait.SetPointSize(7.0);
                wait.SetRotatePoint(-10.0, -20.0);
                
                string path = Global.ResourceDir;
                path += "ImageCach\\" ;
                var name = Uri.Substring(Uri.LastIndexOf("/")+1, Uri.Length - Uri.LastIndexOf("/") -1);
                CurrentFilename = path + "big\\" + name;
                // When IsMySelf is true, Filename replaces the name taken from Uri.
                if (IsMySelf)
                    CurrentFilename = path + "big\\" + Filename;
                if (!IsInsideFolder(path + "big\\", CurrentFilename))
                {
                    pic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
                    return;
                }



                if (File.Exists(CurrentFilename) && FilesHelper.FileSize(CurrentFilename) > 0)
                {
                    pic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurrentFilename));
                    return;
                }
                pic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loading.png"));
                wait.Visibility = Visibility.Visible;
                tip.Visibility = Visibility.Visible;
                
                Task.Factory.StartNew(async () =>
                {
                    await BeginToLoad();
                });
            }
            catch (Exception ex)
            {
                Global.Log.Error("load photoView window failed,the reason is:" + ex.Message.ToString());
            }
        }

        private void ImageButtonControl_Clicked_1(object sender)
        {
            this.Close();
        }

        private void Window_Closed_1(object sender, EventArgs e)
        {
            // Clears the global reference so no caller reuses a closed window.
            Global.PhotoViewWindow = null;
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // Suggests the cached file's own name, the text after the last backslash.
                saveFileDialog1.FileName = CurrentFilename.Substring(CurrentFilename.LastIndexOf("\\") + 1);
                saveFileDialog1.CheckPathExists = true;
                // The filter allows only the cached file's extension: for a\b.png, extName is .png
                // and the pattern is *.png.
                var extName = CurrentFilename.Substring(CurrentFilename.LastIndexOf("."));
                saveFileDialog1.Filter = "图片文件(*" + extName + ")|*" + extName;
                if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var saveFile = saveFileDialog1.FileName;
                    // The parent folder of the chosen path is created if missing before the copy,
                    // which overwrites an existing file.
                    var path = saveFile.Substring(0, saveFile.LastIndexOf("\\"));
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    File.Copy(CurrentFilename, saveFile, true);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());
            }
        }
    }
}
