/*
 * A WPF user control that shows one image in a chat message, either one the local user is sending
 * or one received from a URL. For a local image, the Loaded handler copies the file into the
 * cache's "big" folder, builds a thumbnail no wider than 100 pixels in the "small" folder and
 * shows it. It then starts BeginToUpLoad on the thread pool, which uploads the thumbnail and the
 * original and sends a message carrying both returned ids. For a received image, the handler maps
 * both URLs to cache paths and shows the cached thumbnail if present; otherwise BeginToLoad
 * downloads it and reports progress through the short dispatcher callbacks at the end. The path
 * and size fields must be set by the Loaded handler or ReUpload before either background task
 * reads them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;
using System.Security.Cryptography;
using System.Net;
using log4net;

namespace DaldaNex.Controls
{
    /// <summary>
    /// Parameterless callback used to post UI updates from the background download and upload tasks
    /// onto the dispatcher thread.
    /// </summary>
    public delegate void ThreadDelegate();

    /// <summary>
    /// NormalImageUIControl.xaml 的交互逻辑
    /// </summary>
    public partial class NormalImageUIControl : UserControl
    {
        /// <summary>
        /// Cache path of the thumbnail; for received images it is named after the last segment of
        /// SmallImageURL.
        /// </summary>
        string smallFilename;
        /// <summary>
        /// Cache path of the full image; for local images CompressImage reads its source from here.
        /// </summary>
        string bigFilename;
        /// <summary>
        /// Full path of the local file being sent, set only in the Loaded handler; ReUpload reads
        /// it without setting it, so a prior load must have set it.
        /// </summary>
        string sendFilename;
        /// <summary>
        /// Thumbnail height, the original height divided by sizeRate.
        /// </summary>
        double dstHeight; // 目标图片高度
        double dstWidth; // 目标图片宽度
        private bool _isMySelf;
        /// <summary>
        /// Running byte count of the download; bay turns it into a percentage when it runs.
        /// </summary>
        double totalRead = 0;//已读取的总字节数
        double totalSize = 0;//总大小，从请求的respond的ContentLength属性获取
        bool isLoadedSuccess = false;
        /// <summary>
        /// Scale divisor that caps thumbnail width at 100 px: stays 1 for originals up to 100 px
        /// wide, otherwise width/100 (a 400 px wide image gives 4).
        /// </summary>
        double sizeRate = 1;
        public string question_id { get; set; }
        public NormalImageUIControl()
        {
            InitializeComponent();
        }
        public string ID { get; set; }
        public double Size { get; set; }

        public string SmallImageURL { get; set; }
        public string BigImageURL { get; set; }
        public string Filename { get; set; }
        /// <summary>
        /// Selects the local-send branch in the Loaded handler and the local path instead of
        /// BigImageURL in the viewer.
        /// </summary>
        public bool IsMySelf
        {
            get { return _isMySelf; }
            set { _isMySelf = value; }
        }
        /// <summary>
        /// Opens a modal 1024x600 viewer centred on screen with a single image attachment; any
        /// exception is swallowed.
        /// </summary>
        private void UserControl_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ViewWindow viewWindow = new ViewWindow();
                viewWindow.Width = 1024;
                viewWindow.Height = 600;
                viewWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                List<YwQuestionAttachment> list = new List<YwQuestionAttachment>();
                YwQuestionAttachment att = new YwQuestionAttachment();
                att.type = "image";
                if (IsMySelf)
                {
                    att.value = Filename;
                }
                else
                {
                    att.value = BigImageURL;
                }
                list.Add(att);
                viewWindow.Init(1, list);
                viewWindow.ShowDialog();
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Runs on the thread pool via Task.Run and downloads SmallImageURL with a blocking
        /// request, through the global proxy when one is configured. The body is written to
        /// smallFilename in 1 KB chunks, with bay queued after each chunk and baz on completion.
        /// bax is queued when there is no stream and bba on any exception.
        /// </summary>
        async Task BeginToLoad() 
        {
            try
            {
                Stream remStream = null;
                FileStream fileStream = null;
                try
                {
                    HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(SmallImageURL);
                    if (!string.IsNullOrEmpty(Global.http_request_proxy_ip))
                    {
                        webRequest.Proxy = new WebProxy(Global.http_request_proxy_ip);
                    }
                    webRequest.Method = "GET";
                    webRequest.Timeout = 10000;//设置超时时间就是10秒，可以根据自己需要自行调大或者小一点：）
                    HttpWebResponse HttpWResp = webRequest.GetResponse() as HttpWebResponse;
                    // Queues baw, which shows the failure image.
                    if (HttpWResp == null)
                    {
                        this.Dispatcher.BeginInvoke(new ThreadDelegate(baw), System.Windows.Threading.DispatcherPriority.Send, new object[] { });
                    }
                    // bay divides by this value to get the percentage.
                    totalSize = HttpWResp.ContentLength;
                    remStream = HttpWResp.GetResponseStream();
                    if (remStream == null)
                    {
                        this.Dispatcher.BeginInvoke(new ThreadDelegate(bax), System.Windows.Threading.DispatcherPriority.Send, new object[] { });
                        return;
                    }
                    int iBufferSize = 1024;//每次读取的总字节数
                    int iReadLen = 0;
                    byte[] objBuffer = new byte[iBufferSize];
                    iReadLen = remStream.Read(objBuffer, 0, iBufferSize);
                    fileStream = new FileStream(smallFilename, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                    // Read returns 0 at end of stream, which ends the loop; the file is created
                    // even when the first read returns nothing.
                    while (iReadLen > 0)
                    {
                        totalRead += iReadLen;
                        // One update is queued per chunk at Input priority; each one shows the
                        // value of totalRead at the time it runs, not when it was queued.
                        this.Dispatcher.BeginInvoke(new ThreadDelegate(bay), System.Windows.Threading.DispatcherPriority.Input,new object[] { });
                        fileStream.Write(objBuffer, 0, iReadLen);
                        iReadLen = remStream.Read(objBuffer, 0, iBufferSize);
                    }
                    if (remStream != null)
                    {
                        remStream.Close();
                        remStream.Dispose();
                    }
                    if (fileStream != null)
                    {
                        fileStream.Flush();
                        fileStream.Close();
                    }
                    this.Dispatcher.BeginInvoke(new ThreadDelegate(baz), System.Windows.Threading.DispatcherPriority.Input, new object[] { });            
                }
                catch (Exception ex)
                {
                    Global.Log.Error("load message pic failed,the reason is:" + ex.Message.ToString());
                    this.Dispatcher.BeginInvoke(new ThreadDelegate(bba), System.Windows.Threading.DispatcherPriority.Send, new object[] { });
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Scales sFile to fit inside dWidth x dHeight while keeping its aspect ratio and centres
        /// it on a WhiteSmoke canvas of exactly that size. The result is saved to dFile with the
        /// encoder whose FormatDescription equals type, at quality flag. If no encoder matches, it
        /// is saved in the source's format. Returns false only when saving throws; a load failure
        /// in FromFile propagates to the caller.
        /// </summary>
        public static bool CompressImage(string sFile, string dFile, double dHeight, double dWidth, string type, int flag)
        {
            System.Drawing.Image fromImage = System.Drawing.Image.FromFile(sFile);
            System.Drawing.Imaging.ImageFormat fromImgFormat = fromImage.RawFormat;
            double toWidth = 0;
            double toHeight = 0;
            #region 计算等比缩放的大小

            System.Drawing.Size fromSize, toSize;
            fromSize = new System.Drawing.Size(fromImage.Width, fromImage.Height);

            // Images no wider than either bound are drawn at their own size and centred on the
            // canvas.
            if (fromSize.Width > dHeight || fromSize.Width > dWidth)
            {
                // Cross-multiplication picks the limiting side: 800x400 into 100x100 gives 80000 >
                // 40000, so the width is 100 and the height is 100*400/800 = 50, drawn at y =
                // (100-50)/2 = 25.
                if ((fromSize.Width * dHeight) > (fromSize.Height * dWidth))
                {
                    toWidth = dWidth;
                    toHeight = (dWidth * fromSize.Height) / fromSize.Width;
                }
                else
                {
                    toHeight = dHeight;
                    toWidth = (fromSize.Width * dHeight) / fromSize.Height;
                }
            }
            else
            {
                toWidth = fromSize.Width;
                toHeight = fromSize.Height;
            }
            #endregion
           
            // The canvas always uses the full target size, truncated to int, so any space left by
            // the scaled image stays WhiteSmoke.
            System.Drawing.Bitmap toBitmap = new System.Drawing.Bitmap((int)dWidth, (int)dHeight);
            System.Drawing.Graphics graphic = System.Drawing.Graphics.FromImage(toBitmap);
            // 去除锯齿
            graphic.Clear(System.Drawing.Color.WhiteSmoke);
            graphic.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            graphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            graphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            graphic.DrawImage(
                fromImage,
                new System.Drawing.Rectangle((int)((dWidth - toWidth) / 2), (int)((dHeight - toHeight) / 2), (int)toWidth, (int)toHeight),
                0, 0, fromImage.Width, fromImage.Height,
                System.Drawing.GraphicsUnit.Pixel);
            graphic.Dispose();
            // 以下代码为保存图片时，设置压缩品质
            System.Drawing.Imaging.EncoderParameters encoderParams = new System.Drawing.Imaging.EncoderParameters();
            long[] quality = new long[1];
            //图片质量从 0 ~ 100
            quality[0] = flag;
            // The Quality parameter takes the flag as given; callers compute it in the 0–100
            // range.
            System.Drawing.Imaging.EncoderParameter encoderParam = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
            encoderParams.Param[0] = encoderParam;

            try
            {
                // 获得包含有关内置图像编码解码器的信息的对象。
                System.Drawing.Imaging.ImageCodecInfo[] arrayICI = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
                System.Drawing.Imaging.ImageCodecInfo jpegICI = null;
                for (int x = 0; x < arrayICI.Length; x++)
                {
                    // Built-in encoders describe themselves as "JPEG", "PNG", "GIF", "BMP" or
                    // "TIFF", which is why callers upper-case the extension and map JPG to JPEG.
                    if (arrayICI[x].FormatDescription.Equals(type))
                    {
                        jpegICI = arrayICI[x]; //设置JPEG编码;  
                        break;
                    }
                }
                if (jpegICI != null)
                {
                    toBitmap.Save(dFile, jpegICI, encoderParams);
                }
                else
                {
                    // Fallback saves in the source's raw format without the quality setting.
                    toBitmap.Save(dFile, fromImgFormat);
                }
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                // Runs on both the success and the failure path, so the source file handle is
                // released either way.
                fromImage.Dispose();
                toBitmap.Dispose();
            }

        }

        /// <summary>
        /// Runs on the thread pool. Makes sure the thumbnail exists, reads the thumbnail and then
        /// the original fully into memory, and uploads each through Global.HttpClient.UploadFile,
        /// thumbnail first. On the UI thread it then stops the spinner and sends a message with
        /// both ids. Any exception ends the method with no report.
        /// </summary>
        async Task BeginToUpLoad()
        {
            try
            {
                int len = 0;
                byte[] data;
                using (FileStream fileStream = new FileStream(sendFilename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    int readLength = 0;
                    int counter = 0;
                    // Quality for compression: files above 10*sizeRate KB get 100 * (10*sizeRate)
                    // / sizeKB. With sizeRate 4 and a 200 KB file, 200/40 = 5, giving quality 20;
                    // smaller files keep 100.
                    double fileSize = fileStream.Length / 1024d;
                    double maxSize = 100;
                    if (fileSize > 10 * sizeRate)
                    {
                        maxSize = fileSize / (10 * sizeRate);
                        maxSize = 1 / maxSize * 100;
                    }
                    // Original byte length, sent as filesize in the message.
                    long filesize = fileStream.Length;
                    // Takes everything after the first dot, so "photo.jpg" gives "JPEG", while
                    // "a.b.png" gives "B.PNG", which matches no encoder and falls back to the
                    // source format.
                    string type = Filename.Substring(Filename.IndexOf(".") + 1).ToUpper();
                    if (type == "JPG")
                    {
                        type = "JPEG";
                    }
                    // The Loaded handler normally builds the thumbnail already; it is only built
                    // here when missing, and a failed compression returns before anything is
                    // uploaded.
                    if (!File.Exists(smallFilename))
                    {
                        bool success = CompressImage(bigFilename, smallFilename, dstHeight, dstWidth, type, (int)maxSize);
                        if (!success)
                        {
                            fileStream.Close();
                            return;
                        }
                    }
                    using (FileStream smallStream = new FileStream(smallFilename, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        data = new byte[smallStream.Length];
                        smallStream.Seek(0, SeekOrigin.Begin);
                        // Reads in chunks of at most 2048 bytes at offset counter; a 5000-byte
                        // file is read as 2048, 2048, 904, and the next request asks for 0 bytes
                        // and returns 0, ending the loop.
                        len = (int)smallStream.Length - counter;
                        if (len > 2048)
                        {
                            len = 2048;
                        }
                        readLength = smallStream.Read(data, counter, len);
                        while (readLength > 0)
                        {
                            counter += readLength;
                            len = (int)smallStream.Length - counter;
                            if (len > 2048)
                            {
                                len = 2048;
                            }
                            readLength = smallStream.Read(data, counter, len);
                        }
                        smallStream.Close();
                    }
                    // The returned id becomes smallfileid in the message.
                    string smallid = await Global.HttpClient.UploadFile(Filename, data);
                    data = null;
                    readLength = 0;
                    counter = 0;
                    // The original's stream has only been used for its Length so far, so reading
                    // starts at the beginning.
                    data = new byte[fileStream.Length];
                    len = (int)fileStream.Length - counter;
                    if (len > 2048)
                    {
                        len = 2048;
                    }
                    readLength = fileStream.Read(data, counter, len);
                    while (readLength > 0)
                    {
                        counter += readLength;
                        len = (int)fileStream.Length - counter;
                        if (len > 2048)
                        {
                            len = 2048;
                        }
                        readLength = fileStream.Read(data, counter, len);
                    }
                    string bigid = await Global.HttpClient.UploadFile(Filename, data);
                    data = null;
                    fileStream.Close();
                    // UI elements and message sending are touched only through the dispatcher
                    // because this method runs off the UI thread.
                    Dispatcher.BeginInvoke(new ThreadDelegate(delegate() 
                    {
                        wait.Stop();
                        waitGrid.Visibility = System.Windows.Visibility.Hidden;
                        // Fields are separated by "|||" after a header; filename is fixed and
                        // filesize is the original's byte count.
                        string message = "m1_file_msg@@@cymera-oncon@@@v1.0|||fileid=" + bigid + "|||smallfileid=" + smallid + "|||filename=iphone_image_file|||filesize=" + filesize + "|||filetype=pic";
                        // With no question_id a plain file message is sent; otherwise an extended
                        // message with bizid set to the question id.
                        if (string.IsNullOrEmpty(question_id))
                        {
                            Global.SendMessage(ID, message);
                        }
                        else
                        {
                            string m = "m1_extend_msg@@@cymera-oncon@@@v1.0|||type=1001|||subtype=3|||bizid=" + question_id + "|||fileid=" + bigid + "|||smallfileid=" + smallid + "|||filename=iphone_image_file|||filesize=" + filesize + "|||filetype=pic";
                            Global.SendMessage(ID, m);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
            }          
        }

        /// <summary>
        /// Repeats the local-image setup of the Loaded handler and starts another upload. Size and
        /// the thumbnail are not recomputed; BeginToUpLoad rebuilds the thumbnail if it is missing.
        /// </summary>
        public async Task ReUpload() 
        {
            try
            {
                string resDir = Global.ResourceDir;
                resDir += "ImageCach\\";
                if (Filename.LastIndexOf("\\") >= 0)
                {
                    // Cuts Filename down to its last path segment so it can be appended to the
                    // cache folders.
                    Filename = Filename.Substring(Filename.LastIndexOf("\\") + 1);
                }
                smallFilename = resDir + "small\\" + Filename;
                bigFilename = resDir + "big\\" + Filename;
                File.Copy(sendFilename, bigFilename, true);
                BitmapImage bi = Global.GetImageSource(sendFilename, -1, -1);
                if (bi.PixelWidth > 100)
                {
                    sizeRate = bi.PixelWidth / 100d;
                }
                dstWidth = bi.PixelWidth / sizeRate;
                dstHeight = bi.PixelHeight;
                dstHeight = dstHeight / sizeRate;
                // Shows the original decoded at thumbnail size rather than reading smallFilename.
                img.Source = Global.GetImageSource(sendFilename, (int)dstWidth, (int)dstHeight);
                waitGrid.Visibility = System.Windows.Visibility.Visible;
                wait.setForground(System.Windows.Media.Brushes.White);
                wait.SetPointSize(2);
                wait.SetRotatePoint(-5, -10);
                wait.Active();
                // Fire-and-forget, so ReUpload returns before the upload finishes.
                Task.Run(async () =>
                {
                    await BeginToUpLoad();
                });
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Prepares the control once it is loaded: the local branch caches, thumbnails, shows and
        /// uploads; the received branch shows the cached thumbnail or starts a download. All
        /// exceptions are swallowed.
        /// </summary>
        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            try             
            {
                string resDir = Global.ResourceDir;
                resDir += "ImageCach\\";
                if (IsMySelf)
                {     
                    // Keeps the full source path before Filename is cut to its file name.
                    sendFilename = Filename;
                    if (Filename.LastIndexOf("\\") >= 0)
                    {
                        Filename = Filename.Substring(Filename.LastIndexOf("\\") + 1);
                    }
                    smallFilename = resDir + "small\\" + Filename;
                    bigFilename = resDir + "big\\" + Filename;
                    // Overwrites any earlier cache copy; CompressImage reads from this copy.
                    File.Copy(sendFilename, bigFilename, true);
                    BitmapImage bi = Global.GetImageSource(sendFilename, -1, -1);
                    // A 1600x1200 original gives sizeRate 16 and a 100x75 thumbnail; originals up
                    // to 100 px wide keep their own size.
                    if (bi.PixelWidth > 100)
                    {
                        sizeRate = bi.PixelWidth / 100d;
                    }
                    dstWidth = bi.PixelWidth / sizeRate;
                    dstHeight = bi.PixelHeight;
                    dstHeight = dstHeight / sizeRate;
                    // The return value is ignored; an existing thumbnail with the same name is
                    // reused as is.
                    GetCompressImage();
                    img.Source = Global.GetImageSource(smallFilename, -1, -1);
                    //读取文件信息
                    try
                    {
                        using (FileStream smlFileStream = new FileStream(sendFilename, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            // Byte length of the original, or 0 if it cannot be opened.
                            Size = smlFileStream.Length;
                            smlFileStream.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        Size = 0;
                    }
                    //显示图片详细
                    double fileSize = Size;
                    string sizeTail = " 字节";
                    // Two successive divisions by 1024 choose the unit: 3,500,000 bytes gives
                    // 3417.97 KB, then 3.34 MB, shown truncated as "3 MB"; 500 bytes stays "500
                    // 字节".
                    if ((fileSize / 1024) >= 1)
                    {
                        fileSize = fileSize / 1024;
                        sizeTail = " KB";
                    }
                    if ((fileSize / 1024) >= 1)
                    {
                        fileSize = fileSize / 1024;
                        sizeTail = " MB";
                    }
                    size.Text = ((int)fileSize).ToString() + sizeTail;
                    waitGrid.Visibility = System.Windows.Visibility.Visible;
                    wait.setForground(System.Windows.Media.Brushes.White);
                    wait.SetPointSize(2);
                    wait.SetRotatePoint(-5,-10);
                    wait.Active();
                    // The upload is not awaited, so the handler returns while the spinner keeps
                    // running.
                    Task.Run(async () =>
                    {
                        await BeginToUpLoad();
                    });
                }
                else
                {
                    // Each id is the text after the last "/" and then after the last "\", so a URL
                    // ending in /abc123 maps to abc123 in the cache.
                    string smallid = SmallImageURL.Substring(SmallImageURL.LastIndexOf("/") + 1, SmallImageURL.Length - SmallImageURL.LastIndexOf("/") - 1);
                    string bigid = BigImageURL.Substring(BigImageURL.LastIndexOf("/") + 1, BigImageURL.Length - BigImageURL.LastIndexOf("/") - 1);
                    smallid = smallid.Substring(smallid.LastIndexOf("\\") + 1);
                    bigid = bigid.Substring(bigid.LastIndexOf("\\") + 1);
                    smallFilename = resDir + "small\\" + smallid;
                    bigFilename = resDir + "big\\" + bigid;
                    //显示图片详细
                    double fileSize = Size;
                    string sizeTail = " 字节";
                    if ((fileSize / 1024) >= 1)
                    {
                        fileSize = fileSize / 1024;
                        sizeTail = " KB";
                    }
                    if ((fileSize / 1024) >= 1)
                    {
                        fileSize = fileSize / 1024;
                        sizeTail = " MB";
                    }
                    size.Text = ((int)fileSize).ToString() + sizeTail;
                    // The cached thumbnail is used only when it exists and Global.file_size
                    // reports it as non-empty; otherwise a placeholder is shown and the download
                    // starts.
                    if (File.Exists(smallFilename) && Global.file_size(smallFilename) > 0)
                    {
                        img.Source = Global.GetImageSource(smallFilename, -1, -1);
                        percent.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        //加载默认图片
                        img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loading.png"));
                        percent.Text = "0%";
                        Task.Run(async () =>
                        {
                            await BeginToLoad();
                        });
                    }
                }
            }
            catch (Exception c)
            {
            }
        }

        /// <summary>
        /// Applies the same quality formula as BeginToUpLoad and builds the thumbnail from
        /// bigFilename only when smallFilename does not exist. It returns false when the file
        /// already existed or compression failed.
        /// </summary>
        private bool GetCompressImage()
        {
            bool re = false;
            using (FileStream smlFileStream = new FileStream(sendFilename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                double fileSize = smlFileStream.Length / 1024d;
                double maxSize = 100;//rate为100%
                if (fileSize > 10 * sizeRate)
                {
                    maxSize = fileSize / (10 * sizeRate);
                    maxSize = 1 / maxSize * 100;
                }
                string type = Filename.Substring(Filename.IndexOf(".") + 1).ToUpper();
                if (type == "JPG")
                {
                    type = "JPEG";
                }
                if (!File.Exists(smallFilename)) 
                {
                    re = CompressImage(bigFilename, smallFilename, dstHeight, dstWidth, type, (int)maxSize);
                }
            }
            return re;
        }

        #region 进度条加载

        /// <summary>
        /// Queued when the response is null; hides the percentage and shows the failure image, the
        /// same as bax and bba.
        /// </summary>
        private void baw()
        {
            percent.Text = "";
            percent.Visibility = Visibility.Hidden;
            img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
        }

        private void bax()
        {    
            percent.Text = "";
            percent.Visibility = Visibility.Hidden;
            img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
        }

        private void bay()
        {
            // Example: 512 bytes read of 2048 gives 25, shown as "25%".
            double proportion = (double)(totalRead / totalSize * 100);
            this.percent.Text = ((int)proportion).ToString() + "%";
        }

        /// <summary>
        /// Queued after a completed download; hides the percentage and shows the thumbnail just
        /// written.
        /// </summary>
        private void baz()
        {
            percent.Text = "";
            percent.Visibility = Visibility.Hidden;
            img.Source = Global.GetImageSource(smallFilename,-1,-1);
        }

        /// <summary>
        /// Queued from the download's exception handler after the error is logged.
        /// </summary>
        private void bba()
        {
            percent.Text = "";
            percent.Visibility = Visibility.Hidden;
            img.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loadfail.png"));
        }
        #endregion
    }
}
