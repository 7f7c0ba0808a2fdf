/*
 * Renders one news message: the Message string is parsed on load into title, brief, timestamp,
 * link, image address and an optional list of related items bound to nlist. The image comes from a
 * local cache folder when present. Otherwise a loading placeholder is shown while BeginToLoad
 * downloads the image on a background task, writes it to the path held in filename, and passes the
 * result back through the Dispatcher. Clicking the grid opens the parsed link when it is an http
 * or https address.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Diagnostics;
using DaldaNex.Helper;


namespace DaldaNex.Controls
{
    /// <summary>
    /// NewsMessageUIControl.xaml 的交互逻辑
    /// </summary>
    public partial class NewsMessageUIControl : UserControl
    {
        /// <summary>
        /// Link opened on click; set only from a url= segment.
        /// </summary>
        private string Uri = string.Empty;
        /// <summary>
        /// Remote image address from the image= segment; the cache file name is also derived from
        /// it.
        /// </summary>
        private string imageUri = string.Empty;
        /// <summary>
        /// Full cache path computed in the Loaded handler; BeginToLoad both writes and reads it, so
        /// it must be set before the download starts.
        /// </summary>
        private string filename = string.Empty;

        /// <summary>
        /// Filled while parsing the newslist= segment, then used as nlist's ItemsSource.
        /// </summary>
        public List<NewsInfo> NewsList = new List<NewsInfo>();

        public NewsMessageUIControl()
        {
            InitializeComponent();
        }

        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// Downloads imageUri into filename off the UI thread, then shows it. Every UI change is
        /// posted through the Dispatcher because this runs on a pool thread.
        /// </summary>
        private async Task BeginToLoad()
        {
            try
            {
                Stream input = null;
                FileStream fileStream = null;

                try
                {
                    // FileMode.Create truncates any earlier file at this path; FileShare.Read lets
                    // others read it while it is being written.
                    fileStream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);

                    HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(imageUri);

                    // A proxy is used only when one is configured.
                    if (!string.IsNullOrEmpty(ConfigManager.http_request_proxy_ip))
                    {
                        //加载代理
                        httpWebRequest.Proxy = new WebProxy(ConfigManager.http_request_proxy_ip);
                    }
                    httpWebRequest.Method = "GET";
                    // Timeout is in milliseconds, so 10 seconds.
                    httpWebRequest.Timeout = 10000;

                    HttpWebResponse response = httpWebRequest.GetResponse() as HttpWebResponse;

                    if (response == null)
                    {
                        this.Dispatcher.BeginInvoke( new ThreadDelegate(delegate()
                        {
                            pic.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
                        }),DispatcherPriority.Send);
                    }

                    input = response.GetResponseStream();
                    if (input == null)
                    {
                        this.Dispatcher.BeginInvoke( new ThreadDelegate(delegate()
                        {
                            pic.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
                        }),DispatcherPriority.Send);
                    }

                    // Copies in 1024-byte chunks until Read returns 0, which marks the end of the
                    // stream.
                    int b = 0;
                    byte[] line = new byte[1024];
                    b = input.Read(line, 0, 1024);

                    while (b > 0)
                    {
                        fileStream.Write(line, 0, b);
                        b = input.Read(line, 0, 1024);
                    }

                    if (input != null)
                    {
                        input.Close();
                        input.Dispose();
                    }
                    if (fileStream != null)
                    {
                        fileStream.Flush();
                        fileStream.Close();
                    }

                    // Queued after both streams are closed, so the image is read from a complete
                    // file.
                    this.Dispatcher.BeginInvoke(new ThreadDelegate(delegate()
                    {
                        pic.Source = UtilityHelper.GetImageSource(filename, -1, -1);
                    }), DispatcherPriority.Input);
                }
                catch (Exception ex)
                {
                    Global.Log.Error("load message pic failed,the reason is:" + ex.Message.ToString());
                    this.Dispatcher.BeginInvoke(new ThreadDelegate(delegate()
                    {
                        pic.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));

                    }),DispatcherPriority.Send);

                    // The partly written file is deleted so that a later load does not find a
                    // truncated image through the File.Exists check and display it.
                    if (input != null)
                    {
                        input.Close();
                    }
                    if (fileStream != null)
                    {
                        fileStream.Close();
                        File.Delete(filename);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no message the whole handler returns, so the image is not loaded either.
                if (string.IsNullOrEmpty(Message))
                {
                    return;
                }

                string[] pvdata = new string[] { "|||" };
                // Segments are split on "|||", e.g. "title=Hi|||count=0" gives "title=Hi" and
                // "count=0".
                string[] PVInfo = Message.Split(pvdata, StringSplitOptions.RemoveEmptyEntries);

                foreach (var itemmsg in PVInfo)
                {
                    // IndexOf finds a key anywhere in the segment and keys are tried in this
                    // order. The value is still cut at a fixed prefix length, which assumes the
                    // key starts the segment: "title=" is 6 characters, so "title=Hi" gives "Hi".
                    if (itemmsg.IndexOf("title=") >= 0)
                    {
                        this.Title.Text = itemmsg.Substring(6, itemmsg.Length - 6);
                    }
                    else if (itemmsg.IndexOf("brief=") >= 0)
                    {
                        this.brief.Text = itemmsg.Substring(6, itemmsg.Length - 6);
                    }
                    else if (itemmsg.IndexOf("url=") >= 0) 
                    {
                        this.Uri = itemmsg.Substring(4, itemmsg.Length - 4);
                    }
                    else if (itemmsg.IndexOf("image=") >= 0)
                    {
                        this.imageUri = itemmsg.Substring(6, itemmsg.Length - 6);
                    }
                    else if (itemmsg.IndexOf("timestamp=") >= 0)
                    {
                        this.timestamp.Text = itemmsg.Substring(10, itemmsg.Length - 10);
                    }
                    else if (itemmsg.IndexOf("count=") >= 0)
                    {
                        // A non-numeric count throws to the outer catch, which skips the remaining
                        // segments. The list and the image are still handled below.
                        int count = int.Parse(itemmsg.Substring(6, itemmsg.Length - 6));
                        // A count of zero shows grid in place of the list.
                        if (count == 0)
                        {
                            grid.Visibility = System.Windows.Visibility.Visible;
                            nlist.Visibility = System.Windows.Visibility.Hidden;
                        }
                    }
                    else if (itemmsg.IndexOf("newslist=") >= 0)
                    {
                         string[] arraypv = new string[] { "**" };
                        // "newslist=" is 9 characters. Entries are separated by "**" and each
                        // holds uri#brief#image, so "u1#Text#i1.png" gives three fields.
                        string[] arrayContent = itemmsg.Substring(9, itemmsg.Length - 9).Split(arraypv, StringSplitOptions.RemoveEmptyEntries);

                        foreach (string item in arrayContent)
			            {
                            try
                            { 
                                NewsInfo info = new NewsInfo();
                                // An entry with fewer than three fields throws when indexed and
                                // only that entry is skipped.
                                string[] s = item.Split('#');
                                info.Uri = s[0];
                                info.Brief = s[1];
                                info.Image = s[2];
                                NewsList.Add(info);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Assigned even when parsing stopped early, so the entries added so far still show.
            nlist.ItemsSource = NewsList;

            {
                {
                    try
                    {
                        string dir = Global.ResourceDir;
                        string fileName = Path.GetFileName(imageUri.Substring(imageUri.LastIndexOf("/") + 1, imageUri.Length - imageUri.LastIndexOf("/") - 1));
                        dir += @"ImageCach\";
                        string cacheDir = dir + @"big\";
                        this.filename = cacheDir + fileName;
                        // The resolved path must stay inside the big cache folder. A name that
                        // resolves elsewhere gets the failure image and no download.
                        if (!Path.GetFullPath(filename).StartsWith(Path.GetFullPath(cacheDir), StringComparison.OrdinalIgnoreCase))
                        {
                            pic.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
                            return;
                        }
                        // A cached file is shown directly with no network access.
                        if (File.Exists(filename))
                        {
                            pic.Source = UtilityHelper.GetImageSource(filename, -1, -1);
                        }
                        else
                        {
                            pic.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loading.png"));
                            // The download runs on a pool task so the UI thread is not blocked.
                            // The Loading image stays until BeginToLoad's dispatcher callback
                            // replaces it.
                            Task.Factory.StartNew(async () =>
                            {
                                BeginToLoad();
                            });

                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void Grid_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            if (!string.IsNullOrEmpty(Uri)
                && (Uri.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                    || Uri.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
            {
                Process.Start(Uri);
            }
        }

}
}
