/*
 * Shows one picture message in a chat list as a thumbnail with its file size, and opens the full
 * picture in a viewer when clicked. When the control loads and IsMySelf is true, the picture is
 * copied into the big-image cache and scaled to a thumbnail at most 100 pixels wide. That
 * thumbnail is shown, and a background task uploads it and then the original before sending a
 * message that carries both upload IDs. For a received picture, the thumbnail comes from the
 * small-image cache or is downloaded from SmallImageURL with a percentage display. Background work
 * reports back through Dispatcher.BeginInvoke to handlers that update img, percent and the wait
 * indicator. sizeRate, dstWidth and dstHeight are set on load or by ReUpload before BeginToUpLoad
 * uses them, and totalRead and totalSize are shared between the download loop and its progress
 * handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DaldaNex.BaseClass;
using DaldaNex.Helper;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 显示普通图片
    /// </summary>
    public partial class NormalImageUIControl
    {
        #region 变量
        /// <summary>
        /// 缩小的打横率
        /// </summary>
        private double sizeRate = 1;
        /// <summary>
        /// 小图路径
        /// </summary>
        private string smallFilename;
        /// <summary>
        /// 大图路径
        /// </summary>
        private string bigFilename;
        /// <summary>
        /// 发送的图片路径
        /// </summary>
        private string sendFilename;
        /// <summary>
        /// lab的高
        /// </summary>
        double dstHeight;
        /// <summary>
        /// lab的宽
        /// </summary>
        double dstWidth;
        /// <summary>
        /// 总共读取多少
        /// </summary>
        double totalRead;
        /// <summary>
        /// 总大小
        /// </summary>
        double totalSize;
        /// <summary>
        /// 是否下载完成
        /// </summary>
        bool isLoadedSuccess;
        #endregion

        #region 属性
        /// <summary>
        /// 该条留言/问题的ID
        /// </summary>
        public string question_id
        {
            // When not empty, BeginToUpLoad sends an extended message carrying this value as bizid
            // instead of a plain file message.
            get;
            set;
        }
        /// <summary>
        /// 会话ID
        /// </summary>
        public string ID
        {
            // Used as the prefix of a sent picture's cached thumbnail name and as the target
            // passed to the send calls.
            get;
            set;
        }
        /// <summary>
        /// 文件大小
        /// </summary>
        public double Size
        {
            // For own pictures this is overwritten on load with the length of the file being sent;
            // for received pictures the caller's value is only formatted into the size text.
            get;
            set;
        }
        /// <summary>
        /// 小图URL
        /// </summary>
        public string SmallImageURL
        {
            // Its last path segment names the cached thumbnail, and BeginToLoad downloads from it
            // when that cache file is missing or empty.
            get;
            set;
        }
        /// <summary>
        /// 大图URL
        /// </summary>
        public string BigImageURL
        {
            // Shown in the viewer for received pictures; its last path segment names the big cache
            // file.
            get;
            set;
        }
        /// <summary>
        /// For own pictures this starts as a local path and is cut to the text after its last
        /// backslash on load; the text after its first dot picks the encoder type, and it is the
        /// name given to both uploads.
        /// </summary>
        public string Filename
        {
            get;
            set;
        }
        /// <summary>
        /// Chooses between the sending path (copy, compress, upload) and the receiving path (cache
        /// or download) in the load handler, and which source the viewer gets.
        /// </summary>
        public bool IsMySelf
        {
            get;
            set;
        }
        /// <summary>
        /// Searched for group prefixes to decide which view model sends a plain file message.
        /// </summary>
        public string SendAccount
        {
            get;
            set;
        }
        #endregion

        #region 构造
        /// <summary>
        /// 构造函数
        /// </summary>
        public NormalImageUIControl()
        {
            InitializeComponent();
        }
        #endregion

        #region 控件事件
        /// <summary>
        /// 左击鼠标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseLeftButtonDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Opens a modal 1024 by 600 viewer holding a single image attachment; any failure
                // while building or showing it is swallowed.
                ViewWindow window = new ViewWindow();
                window.Width = 1024;
                window.Height = 600;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                List<YwQuestionAttachment> pics = new List<YwQuestionAttachment>();
                YwQuestionAttachment pic = new YwQuestionAttachment();
                pic.type = "image";

                // Own pictures are shown from Filename, received ones from BigImageURL.
                if (IsMySelf)
                {
                    pic.value = Filename;
                }
                else
                {
                    pic.value = BigImageURL;
                }
                pics.Add(pic);
                window.Init(1, pics);
                window.ShowDialog();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 控件加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cache root is the resource directory plus ImageCach, with small and big
                // subfolders for thumbnails and full copies.
                string resourcePath = Global.ResourceDir;
                resourcePath += "ImageCach\\";

                if (IsMySelf)
                {
                    // The full path is kept in sendFilename before Filename is trimmed, because
                    // the copy, the size check and every later upload read the original file
                    // through it.
                    sendFilename = Filename;
                    if (Filename.LastIndexOf("\\") >= 0)
                    {
                        Filename = Filename.Substring(Filename.LastIndexOf("\\") + 1);
                    }
                    // Example: Filename C:\pics\a.jpg and ID 42 give small\42_a.jpg and big\a.jpg
                    // under the cache root.
                    smallFilename = resourcePath + "small\\" + ID + "_" + Filename;
                    bigFilename = resourcePath + "big\\" + Filename;

                    // Overwrites any earlier copy; CompressImage reads its source from this big
                    // copy, not from sendFilename.
                    File.Copy(sendFilename, bigFilename, true);

                    BitmapImage image = UtilityHelper.GetImageSource(sendFilename);

                    // Example: a 400 by 300 picture gives sizeRate 4 and a 100 by 75 target; an 80
                    // by 60 picture keeps sizeRate 1 and its own size.
                    if (image.PixelWidth > 100)
                    {
                        sizeRate = image.PixelWidth / 100.0;
                    }
                    dstWidth = image.PixelWidth / sizeRate;
                    dstHeight = image.PixelHeight;
                    dstHeight = dstHeight / sizeRate;

                   // Builds the thumbnail only when no file exists at smallFilename; the next line
                   // then loads whatever file is there.
                   bool resu = GetCompressImage();

                    img.Source = UtilityHelper.GetImageSource(smallFilename);

                    try
                    {
                        // Size falls back to 0 if the file can't be opened, so the text then reads
                        // 0 bytes.
                        using (FileStream stream = new FileStream(sendFilename, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            Size = stream.Length;
                            stream.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        Size = 0;
                    }

                    // Example: 3,500,000 bytes becomes 3417.97 KB, then 3.34 MB, shown truncated
                    // as 3 MB; 500 bytes stays 500 with the bytes label.
                    double siz = Size;
                    string units = " 字节";
                    //换算单位
                    if (siz / 1024.0 >= 1)
                    {
                        siz = siz / 1024.0;
                        units = " KB";
                    }
                    if (siz / 1024.0 >= 1)
                    {
                        siz = siz / 1024.0;
                        units = " MB";
                    }

                    size.Text = ((long)siz).ToString() + units;

                    // The wait indicator stays active until BeginToUpLoad's dispatcher callback
                    // stops it on success or failure.
                    waitGrid.Visibility = Visibility.Visible;
                    wait.setForground(Brushes.White);
                    wait.SetPointSize(2);
                    wait.SetRotatePoint(-5, -10);
                    wait.Active();

                    //上传，粗略估计100%能够上传，如果上传失败则重新上传，不显示进度
                    Task.Factory.StartNew(async () =>
                    {
                        // The started task is not awaited, so the load handler returns at once;
                        // BeginToUpLoad catches its own exceptions and reports through the
                        // dispatcher.
                        await this.BeginToUpLoad();
                    });
                }
                else
                {
                    // Takes the text after the last slash, e.g. a URL ending in /s_123.jpg gives
                    // s_123.jpg; with no slash LastIndexOf is -1 and the whole string is kept.
                    string sid = SmallImageURL.Substring(SmallImageURL.LastIndexOf("/") + 1,
                                                 SmallImageURL.Length - SmallImageURL.LastIndexOf("/") - 1);
                    string bid = BigImageURL.Substring(BigImageURL.LastIndexOf("/") + 1,
                                                     BigImageURL.Length - BigImageURL.LastIndexOf("/") - 1);

                    // Also drops anything up to a directory separator, so the cache name is a bare
                    // file name.
                    sid = Path.GetFileName(sid);
                    bid = Path.GetFileName(bid);

                    smallFilename = resourcePath + "small\\" + sid;
                    bigFilename = resourcePath + "big\\" + bid;

                    double siz = Size;
                    string units = " 字节";
                    //换算单位
                    if (siz / 1024.0 >= 1)
                    {
                        siz = siz / 1024.0;
                        units = " KB";
                    }
                    if (siz / 1024.0 >= 1)
                    {
                        siz = siz / 1024.0;
                        units = " MB";
                    }
                    size.Text = ((long)siz).ToString() + units;

                    // A non-empty cached thumbnail is reused and no download or percentage is
                    // shown.
                    if (File.Exists(smallFilename) && FilesHelper.FileSize(smallFilename) > 0)
                    {
                        img.Source = UtilityHelper.GetImageSource(smallFilename);
                        percent.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        //设置默认图片
                        img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loading.png"));
                        // The percentage starts at 0% while the loading placeholder is shown, and
                        // cqz updates it as chunks arrive.
                        percent.Text = "0%";

                        Task.Factory.StartNew(async () =>
                        {
                            // Runs the download on a thread-pool task without awaiting it; results
                            // reach the UI through the dispatcher handlers.
                            await this.BeginToLoad();
                        });
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 获取压缩后的图片
        /// </summary>
        /// <returns></returns>
        private bool GetCompressImage()
        {
            // Stays false when a thumbnail already exists, because compression is then skipped.
            bool centResult = false;
            //获取原图片大小
            using (FileStream fileStream = new FileStream(sendFilename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                double siz = fileStream.Length / 1024.0;

                //图片压缩的质量(%)
                double quality = 100;
                // Quality drops in proportion to size above a threshold of 10 KB times sizeRate,
                // e.g. 200 KB with sizeRate 4 gives 40 / 200 * 100 = 20; a 30 KB file keeps 100.
                if (siz > (10 * sizeRate))
                {
                    quality = siz / (10 * sizeRate);
                    quality = 1 / quality * 100;
                }

                // Uses the text after the first dot, upper-cased, e.g. a.jpg gives JPG, renamed
                // JPEG so it can match an encoder's FormatDescription in CompressImage.
                string type = Filename.Substring(Filename.IndexOf(".") + 1).ToUpper();
                if (type == "JPG")
                {
                    type = "JPEG";
                }

                // The thumbnail name carries the message ID, so an existing one was built from
                // this message's picture.
                if (!File.Exists(smallFilename))
                {
                    // Exceptions from loading the source image are not caught inside CompressImage
                    // and reach the load handler's catch.
                    centResult = NormalImageUIControl.CompressImage(bigFilename,
                        smallFilename, dstHeight, dstWidth, type, (int)quality);
                }
            }
            return centResult;
        }

        #endregion

        #region 自定义方法

        /// <summary>
        /// 开始下载
        /// </summary>
        private async Task BeginToLoad()
        {
            // Declared outside try so the catch can tell whether the cache file was opened and
            // must be removed.
            Stream stream = null;
            FileStream fileStream = null;

            try
            {
                // The request and reads are synchronous, running on the thread-pool thread that
                // started this method.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(SmallImageURL);

                // A configured proxy address is applied only when one is set.
                if (!string.IsNullOrEmpty(ConfigManager.http_request_proxy_ip))
                {
                    request.Proxy = new WebProxy(ConfigManager.http_request_proxy_ip);
                }
                request.Method = "GET";
                // Ten second timeout; a timeout throws and ends in the catch, which shows the
                // failure image.
                request.Timeout = 10000;
                HttpWebResponse rsp = (HttpWebResponse)request.GetResponse();

                // Each failure exit posts a handler that hides the percentage and shows the
                // failure image.
                if (rsp == null)
                {
                    this.Dispatcher.BeginInvoke(new ThreadDelegate(cqx), DispatcherPriority.Send);
                    return;
                }
                // ContentLength is -1 when the server sends none, which cqz treats as no
                // percentage.
                totalSize = rsp.ContentLength;

                //获取一个流对象
                stream = rsp.GetResponseStream();

                if (stream == null)
                {
                    this.Dispatcher.BeginInvoke(new ThreadDelegate(cqy), DispatcherPriority.Send);
                    return;
                }

                // Reads in chunks of up to 1024 bytes; the first read happens before the cache
                // file is created.
                byte[] buffer = new byte[1024];
                int reads = 0;

                reads = stream.Read(buffer, 0, 1024);
                //开始读  
                fileStream = new FileStream(smallFilename, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);

                while (reads > 0)
                {
                    //读取的总和增加  
                    totalRead += reads;

                    // Progress is posted once per chunk at Input priority; cqz reads the shared
                    // totals when it runs, so the text can skip values.
                    this.Dispatcher.BeginInvoke(new ThreadDelegate(cqz), DispatcherPriority.Input);

                    //写入文件  
                    fileStream.Write(buffer, 0, reads);

                    //继续读  
                    reads = stream.Read(buffer, 0, 1024);
                }

                // Closing happens only on the success path; the catch handles the file stream
                // separately.
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }

                if (fileStream != null)
                {
                    fileStream.Flush();
                    fileStream.Close();
                    fileStream = null;
                }

                // Shows the finished thumbnail from the cache file just written.
                this.Dispatcher.BeginInvoke(new ThreadDelegate(cra), DispatcherPriority.Input);
            }
            catch (Exception ex)
            {
                // Any failure (request, timeout, read or write) is logged and ends with the
                // failure image.
                Global.Log.Error("load message pic failed,the reason is:" + ex.Message.ToString());
                // A partly written thumbnail is removed so a later load downloads it again.
                if (fileStream != null)
                {
                    try
                    {
                        fileStream.Close();
                        File.Delete(smallFilename);
                    }
                    catch (Exception)
                    {
                    }
                }
                // Posted at Send priority after the partial file is handled.
                this.Dispatcher.BeginInvoke(new ThreadDelegate(crb), DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Shows the failure image when no response object was returned.
        /// </summary>
        private void cqx()
        {
            percent.Text = "";
            percent.Visibility = Visibility.Collapsed;
            img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
        }

        /// <summary>
        /// Shows the failure image when the response gave no stream.
        /// </summary>
        private void cqy()
        {
            percent.Text = "";
            percent.Visibility = Visibility.Collapsed;
            img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
        }

        /// <summary>
        /// Shows download progress as a whole percentage.
        /// </summary>
        private void cqz()
        {
            // Without a content length (-1) no percentage is shown.
            if (totalSize <= 0)
            {
                return;
            }
            // Example: 3072 of 10240 bytes read gives 30, shown as 30%.
            double d = (totalRead / totalSize) * 100;
            percent.Text = ((long)d).ToString() + "%";
        }

        /// <summary>
        /// Runs after a completed download, hiding the percentage and loading the thumbnail from
        /// the cache.
        /// </summary>
        private void cra()
        {
            percent.Text = "";
            percent.Visibility = Visibility.Collapsed;
            img.Source = UtilityHelper.GetImageSource(smallFilename);
        }

        /// <summary>
        /// Runs after any exception in BeginToLoad and shows the failure image.
        /// </summary>
        private void crb()
        {
            percent.Text = "";
            percent.Visibility = Visibility.Collapsed;
            img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
        }

        /// <summary>
        /// 剪裁图片进行上传
        /// </summary>
        private async Task BeginToUpLoad()
        {
            // Reopens the original file and repeats the quality calculation from GetCompressImage,
            // so it depends on sizeRate and the target size set before it is started.
            try
            {
                int count = 0;
                string smallid = null;
                string bigid = null;
                long filesize = 0;
                using (FileStream fileStream = new FileStream(sendFilename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    int read = 0;
                    int total = 0;

                    double siz = fileStream.Length / 1024.0;

                    //图片压缩的质量(%)
                    double quality = 100;
                    if (siz > (10 * sizeRate))
                    {
                        quality = siz / (10 * sizeRate);
                        quality = 1 / quality * 100;
                    }
                    filesize = fileStream.Length;
                    string type = Filename.Substring(Filename.IndexOf(".") + 1).ToUpper();
                    if (type == "JPG")
                    {
                        type = "JPEG";
                    }

                    // If no thumbnail exists it is built here; when building fails the method
                    // returns without uploading anything.
                    if (!File.Exists(smallFilename))
                    {
                        bool f = NormalImageUIControl.CompressImage(bigFilename,
                            smallFilename, dstHeight, dstWidth, type, (int)quality);
                        if (!f)
                        {
                            fileStream.Close();
                            return;
                        }
                    }
                    // Reads the whole thumbnail into one array in chunks of up to 2048 bytes, e.g.
                    // 5000 bytes take reads of 2048, 2048 and 904, then a zero-length read ends
                    // the loop.
                    using (FileStream fs1 = new FileStream(smallFilename, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        byte[] data2 = new byte[fs1.Length];

                        fs1.Seek(0, SeekOrigin.Begin);
                        count = (int)fs1.Length - total;

                        if (count > 2048)
                        {
                            count = 2048;
                        }
                        read = fs1.Read(data2, total, count);
                        while (read > 0)
                        {
                            total += read;

                            count = (int)fs1.Length - total;
                            if (count > 2048)
                            {
                                count = 2048;
                            }
                            read = fs1.Read(data2, total, count);
                        }
                        // The thumbnail is uploaded first and its returned ID becomes smallfileid
                        // in the message.
                        smallid = await Global.HttpClient.UploadFile(Filename, data2);
                        fs1.Close();
                    }

                    // The original file is read into memory the same way and uploaded second, its
                    // ID becoming fileid.
                    byte[] data = new byte[fileStream.Length];
                    total = 0;
                    count = (int)fileStream.Length - total;

                    if (count > 2048)
                    {
                        count = 2048;
                    }
                    read = fileStream.Read(data, total, count);
                    while (read > 0)
                    {
                        total += read;
                        count = (int)fileStream.Length - total;

                        if (count > 2048)
                        {
                            count = 2048;
                        }
                        read = fileStream.Read(data, total, count);
                    }
                    bigid = await Global.HttpClient.UploadFile(Filename, data);
                    fileStream.Close();
                }
                // The message is built and sent on the UI thread; when the XMPP client is not
                // connected the wait indicator is still hidden but no message is sent.
                this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
                {

                    wait.Stop();
                    waitGrid.Visibility = Visibility.Collapsed;
                    if (!Global.XMPPClient.IsConnected)
                    {
                        return;
                    }
                    string message;
                    // Without a question ID a plain file message is sent; with one, an extended
                    // message carrying it as bizid goes through MessageHelper.
                    if (string.IsNullOrEmpty(question_id))
                    {
                        message = "m1_file_msg@@@cymera-oncon@@@v1.0|||fileid=" + bigid + "|||" + "smallfileid=" + smallid +
                            "|||filename=iphone_image_file|||filesize=" + filesize.ToString()
                            + "|||filetype=pic";
                        // Prefixes are checked in order and the first found in SendAccount picks
                        // the view model; accounts with none of them go through MessageHelper.
                        if (SendAccount.IndexOf(MainProtocols.Prefix_RequirmentCircleGroup) >= 0)
                        {
                            DaldaNex.ViewModels.CircleRequirementsViewModel.Call.SendMessageData(ID, message);
                        }
                        else if (SendAccount.IndexOf(MainProtocols.Prefix_ProjectCircleGroup) >= 0)
                        {
                            DaldaNex.ViewModels.CircleProjectsViewModel.Call.SendMessageData(ID, message);
                        }
                        else if (SendAccount.IndexOf(MainProtocols.Prefix_BusinessGroup) >= 0)
                        {
                            DaldaNex.ViewModels.BusinessContentViewModel.Call.SendMessageData(ID, message);
                        }
                        else
                            MessageHelper.SendMessage(ID, message);
                    }
                    else
                    {
                        message = "m1_extend_msg@@@cymera-oncon@@@v1.0|||type=1001" + "|||subtype=3|||bizid=" + question_id + "|||fileid=" + bigid + "|||smallfileid=" + smallid + "|||filename=iphone_image_file|||filesize=" + filesize.ToString()
                            + "|||filetype=pic";

                        MessageHelper.SendMessage(ID, message);
                    }
                }));
            }
            catch (Exception ex)
            {
                // Any failure in reading, compressing or uploading hides the wait indicator and
                // shows the failure image.
                Global.Log.Error("upload message pic failed,the reason is:" + ex.Message.ToString());
                this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
                {
                    wait.Stop();
                    waitGrid.Visibility = Visibility.Collapsed;
                    img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
                }));
            }
        }

        /// <summary>
        /// 小图压缩
        /// </summary>
        /// <param name="sFile"></param>
        /// <param name="dFile"></param>
        /// <param name="dHeight"></param>
        /// <param name="dWidth"></param>
        /// <param name="type"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public static bool CompressImage(string sFile, string dFile, double dHeight, double dWidth, string type, int flag)
        {
            // Loaded outside the try, so a file that can't be read as an image throws to the
            // caller instead of returning false.
            System.Drawing.Image iSource = System.Drawing.Image.FromFile(sFile);

            System.Drawing.Imaging.ImageFormat tFormat = iSource.RawFormat;//获取原始图像的格式

            double tem_size = 0;
            double th = 0;

            System.Drawing.Size tem_size2 = new System.Drawing.Size(iSource.Width, iSource.Height);

            // When the source is wider than either target value it is fitted inside the box
            // keeping its aspect ratio, e.g. 400 by 300 into 100 by 100 gives 100 by 75.
            if (tem_size2.Width > dHeight || tem_size2.Width > dWidth)
            {
                if ((tem_size2.Width * dHeight) > (tem_size2.Height * dWidth))
                {
                    tem_size = dWidth;
                    th = (dWidth * tem_size2.Height) / tem_size2.Width;
                }
                else
                {
                    th = dHeight;
                    tem_size = (tem_size2.Width * dHeight) / tem_size2.Height;
                }
            }
            else
            {
                // Sources no wider than either target value are drawn at their own size.
                tem_size = tem_size2.Width;
                th = tem_size2.Height;
            }
            // The canvas is always the full target size; the picture is centred on it and the rest
            // stays WhiteSmoke, e.g. 100 by 75 in 100 by 100 is drawn at y = 25 / 2 = 12.
            System.Drawing.Bitmap ob = new System.Drawing.Bitmap((int)dWidth, (int)dHeight);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(ob as System.Drawing.Image);

            g.Clear(System.Drawing.Color.WhiteSmoke);
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            g.DrawImage(iSource, new System.Drawing.Rectangle((int)(dWidth - tem_size) / 2, (int)(dHeight - th) / 2, (int)tem_size, (int)th), 0, 0, iSource.Width, iSource.Height, System.Drawing.GraphicsUnit.Pixel);
            g.Dispose();

            //以下代码为保存图片时，设置压缩质量 
            System.Drawing.Imaging.EncoderParameters ep = new System.Drawing.Imaging.EncoderParameters();
            long[] qy = new long[1];
            // flag is passed straight through as the encoder quality.
            qy[0] = flag;//设置压缩的比例1-100 
            System.Drawing.Imaging.EncoderParameter eParam = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, qy);
            ep.Param[0] = eParam;

            try
            {
                System.Drawing.Imaging.ImageCodecInfo[] arrayICI = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
                System.Drawing.Imaging.ImageCodecInfo jpegICIinfo = null;
                // Picks the first encoder whose FormatDescription equals type exactly, such as
                // JPEG or PNG.
                for (int x = 0; x < arrayICI.Length; x++)
                {
                    if (arrayICI[x].FormatDescription.Equals(type))
                    {
                        jpegICIinfo = arrayICI[x];
                        break;
                    }
                }
                if (jpegICIinfo != null)
                {
                    ob.Save(dFile, jpegICIinfo, ep);
                }
                else
                {
                    // With no matching encoder the picture is saved in the source's original
                    // format without the quality setting.
                    ob.Save(dFile, tFormat);
                }
                return true;
            }
            catch
            {
                // Any error while choosing an encoder or saving returns false.
                return false;
            }
            finally
            {
                // Both images are disposed whether saving succeeded or not, releasing the lock
                // FromFile holds on the source file.
                iSource.Dispose();
                ob.Dispose();
            }
        }
        /// <summary>
        /// 重新上传
        /// </summary>
        public async Task ReUpload()
        {
            // Repeats the sending setup of the load handler for the same control; it reads from
            // sendFilename, which is set only when the load handler ran with IsMySelf true.
            try
            {
                string resourcePath = Global.ResourceDir;
                resourcePath += "ImageCach\\";
                if (Filename.LastIndexOf("\\") >= 0)
                {
                    Filename = Filename.Substring(Filename.LastIndexOf("\\") + 1);
                }
                // Gives the same cache paths as on load, so an existing thumbnail is reused by
                // BeginToUpLoad instead of rebuilt.
                smallFilename = resourcePath + "small\\" + ID + "_" + Filename;
                bigFilename = resourcePath + "big\\" + Filename;

                File.Copy(sendFilename, bigFilename, true);

                BitmapImage image = UtilityHelper.GetImageSource(sendFilename);

                if (image.PixelWidth > 100)
                {
                    sizeRate = image.PixelWidth / 100.0;
                }
                dstWidth = image.PixelWidth / sizeRate;
                dstHeight = image.PixelHeight;
                dstHeight = dstHeight / sizeRate;

                // Shows the original file scaled to the target size rather than the cached
                // thumbnail.
                img.Source = UtilityHelper.GetImageSource(sendFilename, (int)dstWidth, (int)dstHeight);

                waitGrid.Visibility = Visibility.Visible;
                wait.setForground(Brushes.White);
                wait.SetPointSize(2);
                wait.SetRotatePoint(-5, -10);
                wait.Active();

                //上传，粗略估计100%能够上传，如果上传失败则重新上传，不显示进度
                Task.Factory.StartNew(async () =>
                {
                    // Starts a new background upload the same way as on load; the returned task
                    // finishes before that upload does.
                    await this.BeginToUpLoad();
                });
            }
            catch (Exception ex)
            {

            }
        }
        #endregion
    }
}
