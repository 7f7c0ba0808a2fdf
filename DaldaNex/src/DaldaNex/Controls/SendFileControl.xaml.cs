/*
 * Shows one file message in a chat view and moves that file between the local Files folder and the
 * server. On load, a sent file (IsMySelf) gets its name, size and icon shown and is uploaded on a
 * background task. After the upload, the returned URL goes out as an extended message, routed by
 * question_id and by the group prefix found in SendAccount. A received file is looked up by its
 * leaf name under Global.ResourceDir's Files folder, and the download button streams FileURL to
 * that path with percentage progress. fileSavePath and fileName are only set in
 * UserControl_Loaded, so the click handlers and the upload rely on it having run first.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Net.Sockets;
using System.Windows.Threading;
using System.Diagnostics;
using DaldaNex.Helper;
using DaldaNex.ViewModels;


namespace DaldaNex.Controls
{
    public partial class SendFileControl : UserControl
    {

        #region properties and fields

        /// <summary>
        /// Bindable display name. Loaded sets it to the leaf name, while the plain Filename
        /// property holds the full local path for sent files and the remote name for received ones.
        /// </summary>
        public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(String), typeof(SendFileControl));

        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        /// <summary>
        /// question_id，有时发送的文件需要发送指定问题的文件
        /// </summary>
        public string question_id { get; set; }
        public string ID { get; set; }
        /// <summary>
        /// Byte count. For a sent file it is measured from disk in Loaded. For a received file it
        /// comes from the caller and is compared with the local file's length, and it is written
        /// into the upload message.
        /// </summary>
        public double Size { get; set; }
        public string FileURL { get; set; }
        public string Filename { get; set; }
        /// <summary>
        /// Compared only against "Outing" and "Incoming". Any other value leaves the state text
        /// untouched in SetState and LoadFail.
        /// </summary>
        public string Direction { get; set; }
        private bool _isMySelf = false;
        public bool IsMySelf
        {
            get { return _isMySelf; }
            set { _isMySelf = value; }
        }
        public string SendAccount { get; set; }//发送者账号

        //字段
        string fileSavePath = string.Empty; //文件存储路径
        string fileName = string.Empty;//文件名称
        /// <summary>
        /// Set before the upload task starts, so repeated Loaded events do not upload twice. It is
        /// reset to false on an upload exception or when the XMPP client is offline, so the next
        /// Loaded can try again.
        /// </summary>
        bool uploadStarted = false; //上传是否已开始

        #endregion

        public SendFileControl()
        {
            InitializeComponent();
            // Bindings in the control's markup then resolve against its own properties, such as
            // FileName.
            this.DataContext = this;
        }

        #region events
        /// <summary>
        /// 加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded is raised each time the control enters the visual tree, but this branch
                // starts the upload only once, unless the previous upload failed.
                if (IsMySelf == true) //发送文件时
                {
                    try
                    {
                        fileSavePath = this.Filename;
                        // Keeps the text after the last backslash. For "C:\docs\a.txt",
                        // LastIndexOf gives 7, so Substring(8, 13 - 7 - 1 = 5) yields "a.txt".
                        // With no backslash, it yields Substring(0, Length), the whole string.
                        fileName = this.Filename.Substring(this.Filename.LastIndexOf("\\") + 1, this.Filename.Length - this.Filename.LastIndexOf("\\") - 1);
                        filename.Text = fileName;
                        this.FileName = fileName;
                        this.AddAvater(fileSavePath);

                        // Opened only to read the length. If the file is missing or locked, the
                        // catch sets Size to 0 and the upload is still started, where the open
                        // fails again and is logged.
                        using (FileStream o_Reading = new FileStream(this.Filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            Size = o_Reading.Length;
                            o_Reading.Close();
                        }
                        openorload.Text = "打开";
                    }
                    catch (Exception)
                    {
                        Size = 0;
                    }
                    this.SetSize(this.Size);
                    if (!uploadStarted)
                    {
                        uploadStarted = true;
                        // StartNew with an async lambda is not awaited here. BeginToUpLoad catches
                        // and logs its own exceptions.
                        Task.Factory.StartNew(async () => await BeginToUpLoad());
                    }
                }
                else  //接收文件时
                {
                    filename.Text = Filename;
                    this.FileName = Filename;
                    this.SetSize(this.Size);
                    // GetLeafName strips any directory parts, so a received file is always stored
                    // directly in the Files folder.
                    fileSavePath = Global.ResourceDir + @"Files\" + GetLeafName(Filename);
                    // Extension after the last dot, lower-cased. With no dot, the whole path is
                    // used, which only affects the icon lookup.
                    string fileType = fileSavePath.Substring(fileSavePath.LastIndexOf(".") + 1).ToLower();//文件类型

                    if (File.Exists(fileSavePath))//如果文件已下载
                    {
                        double tmpSize = 0;
                        openorload.Text = "打开";
                        using (FileStream o_Reading = new FileStream(fileSavePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            tmpSize = o_Reading.Length;    //要记录大小是为了判断 对外面放东西 或者 拷内容可能覆盖文件或者 文件不完整
                            o_Reading.Close();
                        }
                        // SetState runs before the size check so that the incomplete branch below
                        // can overwrite the state text it sets.
                        this.SetState();
                        // Exact length match. A 1024-byte local file with Size 1024 shows its
                        // icon, while a 500-byte one is treated as a failed download for Incoming.
                        // Other directions just show the icon.
                        if (tmpSize == this.Size)
                        {
                            this.AddAvater(fileSavePath);
                        }
                        else//若下载文件不完整
                        {
                            if (this.Direction == "Incoming")
                            {
                                state.Text = "下载失败";
                                reload.Visibility = Visibility.Visible;
                                avater.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/filefail.png"));
                            }
                            else
                            {
                                this.AddAvater(fileSavePath);
                            }
                        }
                    }
                    else//文件没有下载
                    {
                        state.Text = "未下载";
                        openorload.Text = "下载";
                        avater.Source = Helper.FilesHelper.GetFileIcon(fileType.ToLower());
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 取文件名中最后一段，去掉其中的目录部分
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string GetLeafName(string name)
        {
            // Null or empty names are returned unchanged.
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            // Cuts after the last slash of either kind. For example, "..\dir/b.txt" becomes
            // "b.txt".
            string leaf = name.Substring(name.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            // Also cuts after the last colon, so "C:x.txt" becomes "x.txt".
            leaf = leaf.Substring(leaf.LastIndexOf(':') + 1);
            // The names "." and ".." become "_" and "__", so the leaf never names the Files folder
            // itself or its parent.
            if (leaf == "." || leaf == "..")
            {
                leaf = leaf.Replace(".", "_");
            }
            return leaf;
        }

        /// <summary>
        /// 设置状态值
        /// </summary>
        private void SetState()
        {
            if (this.Direction == "Outing") // 发出文件
            {
                state.Text = string.Empty;
            }
            else if (this.Direction == "Incoming")  //接收文件
            {
                state.Text = "已下载";
                reload.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 开始上传
        /// </summary>
        private async Task BeginToUpLoad()
        {
            try
            {
                byte[] bytes;
                string url = string.Empty;

                // Reads the whole file into memory, and the stream stays open until UploadFile's
                // await completes.
                using (FileStream fileStream = new FileStream(this.Filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    bytes = GetBytes(fileStream);
                    url = await Global.HttpClient.UploadFile(fileName, bytes);
                    fileStream.Close();
                }
                // Keeps a copy in the Files folder so that the sender opens the file from the same
                // place receivers download to. An existing copy is left in place.
                if (!File.Exists(Global.ResourceDir + @"Files\" + this.fileName))
                {
                    File.Copy(this.Filename, Global.ResourceDir + @"Files\" + this.fileName, true);
                }
                // Switches to the UI thread for sending. The connection is checked only after the
                // upload, so when offline the URL is dropped and uploadStarted is cleared for a
                // later retry.
                this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
                {
                    if (!Global.XMPPClient.IsConnected) // 若网络不可用
                    {
                        uploadStarted = false;
                        return;
                    }

                    if (string.IsNullOrEmpty(this.question_id)) // 普通群发送文件
                    {
                        // Fields are separated by "|||", and type=8 marks a file message carrying
                        // url, name and the byte Size.
                        string message = Helper.MainProtocols.M1_ExtendMessage + "|||type=8|||url=" + url + "|||name=" + fileName + "|||size=" + Size;
                        // Checked in order by substring. The first group prefix found in
                        // SendAccount picks the view model, and an account with none of them goes
                        // through MessageHelper.
                        if (SendAccount.IndexOf(Helper.MainProtocols.Prefix_RequirmentCircleGroup) >= 0)
                        {
                            CircleRequirementsViewModel.Call.SendMessageData(ID, message);
                        }
                        else if (SendAccount.IndexOf(Helper.MainProtocols.Prefix_ProjectCircleGroup) >= 0)
                        {
                            CircleProjectsViewModel.Call.SendMessageData(ID, message);
                        }
                        else if (SendAccount.IndexOf(Helper.MainProtocols.Prefix_BusinessGroup) >= 0)
                        {
                            BusinessContentViewModel.Call.SendMessageData(ID, message);
                        }
                        else
                        {
                            Helper.MessageHelper.SendMessage(ID, message);
                        }
                    }
                    else   //发送的文件需要到问题下面
                    {
                        // Question-bound variant: type 1001 with subtype 8, and bizid carrying
                        // question_id. It is always sent through MessageHelper, whatever the
                        // account prefix.
                        string message = Helper.MainProtocols.M1_ExtendMessage + "|||type=1001|||subtype=8|||bizid=" + question_id + "|||url=" + url + "|||name=" + fileName + "|||size=" + Size;
                        Helper.MessageHelper.SendMessage(ID, message);
                    }
                }));
            }
            catch (Exception ex)
            {
                uploadStarted = false;
                Global.Log.Error("上传文件异常：" + ex.Message);
            }
        }
        //重新上传
        public async Task ReUploadFiles()
        {
            try
            {
                // Schedules UpLoadAgain on the thread pool and returns at once. The catch only
                // sees errors raised while scheduling.
                Task.Factory.StartNew(this.UpLoadAgain);
            }
            catch (Exception ex)
            {
                Global.Log.Error("重新上传文件异常：" + ex.Message);
            }
        }
        /// <summary>
        /// 再次开始上传
        /// </summary>
        private async Task UpLoadAgain()
        {
            // Calls BeginToUpLoad directly without checking uploadStarted, and does not await it.
            BeginToUpLoad();
        }
        /// <summary>
        /// 开始下载
        /// </summary>
        /// <param name="path"></param>
        private async Task BeginToLoad(string path)
        {
            double totalRead = 0;//读取的长度
            double totalSize = 0;//总长度

            Stream stream = null;
            FileStream fs = null;
            try
            {
                // FileMode.Create truncates any existing file, so each attempt starts from an
                // empty file.
                fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(FileURL);
                // An empty WebProxy sends the request directly instead of through the system
                // proxy. The 10000 ms Timeout applies to GetResponse.
                request.Proxy = new WebProxy();
                request.Method = "GET";
                request.Timeout = 10000;
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;

                if (response == null)
                {
                    LoadFail();
                    return;
                }

                // ContentLength is -1 when the server sends no length. Progress is then not
                // shown as a percentage, and the final length check is skipped.
                totalSize = response.ContentLength;
                stream = response.GetResponseStream();

                if (stream == null)
                {
                    LoadFail();
                    return;
                }

                int readLength = 0;  //读取的每段的长度
                // Chunk buffer of 102400 bytes.
                byte[] bytes = new byte[1 * 1024 * 100];

                while (true)
                {   //stream.Read(bytes, 0, bytes.Length)表示每次读取最大的长度
                    readLength = stream.Read(bytes, 0, bytes.Length);
                    // Added before the zero check. A zero-length read adds nothing, so totalRead
                    // ends equal to the bytes written.
                    totalRead += readLength;    //已读取的长度
                    if (readLength == 0)
                    {
                        break;
                    }
                    // Invoke blocks until the label updates, once per chunk. For example, 204800
                    // of 409600 bytes read shows "50%".
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (totalSize > 0)
                        {
                            state.Text = ((int)((totalRead / totalSize) * 100)).ToString() + "%";
                        }
                    }));
                    fs.Write(bytes, 0, readLength);
                }
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
                if (fs != null)
                {
                    fs.Flush();
                    fs.Close();
                }

                this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
                {
                    // For example, if the server announced 1000 bytes but only 800 arrived, the
                    // failure icon and the reload button are shown. On a match, SetState marks the
                    // file as downloaded.
                    if (totalSize >= 0 && totalRead != totalSize) // 下载不完整
                    {
                        state.Text = "下载失败";
                        reload.Visibility = Visibility.Visible;
                        avater.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/filefail.png"));
                    }
                    else     // 下载成功
                    {
                        this.SetState();
                        this.AddAvater(path);
                    }
                }), DispatcherPriority.Input);
            }
            catch (Exception ex)
            {
                Global.Log.Error("load message pic failed,the reason is:" + ex.Message);
                if (stream != null)
                {
                    stream.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }
                // Closing here releases the partial file. LoadFail then re-shows the reload button
                // for incoming files.
                LoadFail();
            }
        }

        /// <summary>
        /// 设置失败后
        /// </summary>
        private void LoadFail()
        {
            // Posted at Send priority, the highest, so that the failure text appears ahead of
            // other queued UI work.
            this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
            {
                if (this.Direction == "Outing") //发送文件
                {
                    state.Text = string.Empty;
                }
                else if (this.Direction == "Incoming") // 接收的文件
                {
                    state.Text = "下载失败";                           // 显示下载重新按钮
                    reload.Visibility = Visibility.Visible;
                }
            }), DispatcherPriority.Send);
        }
        /// <summary>
        /// 转换为Byte
        /// </summary>
        /// <param name="fileStream"></param>
        /// <returns></returns>
        private byte[] GetBytes(FileStream fileStream)
        {
            //根据流的大小 构建缓冲字节数组大小
            int start = 0;
            // The buffer is sized to the whole stream up front. Reads fill it in 2048-byte slices.
            byte[] data = new byte[fileStream.Length];
            //获取流总大小
            long totlleng = fileStream.Length - start;
            //设置缓冲字节数组的大小
            if (totlleng > 1024 * 2)
            {
                totlleng = 1024 * 2;
            }
            int length = fileStream.Read(data, start, (int)totlleng); //已经读取了 length 这么多  到 data里面去   
            // For a 5000-byte file, the reads return 2048, 2048 and 904. The next request asks for
            // 0 bytes, which returns 0 and ends the loop.
            while (length > 0)
            {
                start += length;
                totlleng = fileStream.Length - start;
                if (totlleng > 1024 * 2)
                {
                    totlleng = 1024 * 2;
                }
                length = fileStream.Read(data, start, (int)totlleng);
            }
            return data;
        }

        /// <summary>
        /// 设置文件大小
        /// </summary>
        /// <param name="tmpSize"></param>
        private void SetSize(double tmpSize)
        {
            // Scales at most twice. For example, 1536 bytes becomes 1.5 and is shown truncated as
            // "(1 KB)", and 3145728 bytes shows "(3 MB)". Anything larger stays in MB.
            string unit = " B";
            if ((tmpSize / 1024) >= 1)
            {
                tmpSize = tmpSize / 1024;
                unit = " KB";
            }
            if ((tmpSize / 1024) >= 1)
            {
                tmpSize = tmpSize / 1024;
                unit = " MB";
            }
            filesize.Text = "(" + ((long)(tmpSize)).ToString() + unit + ")";
        }
        #endregion

        #region UI events
        /// <summary>
        /// 添加图标
        /// </summary>
        /// <param name="path"></param>
        private void AddAvater(string path)
        {
            string fileType = path.Substring(path.LastIndexOf(".") + 1).ToLower();//文件类型
            try
            {
                // These four extensions are shown as the picture itself. new Uri(path) needs an
                // absolute path, and a relative one throws, which is caught and logged below.
                if (fileType == "jpg" || fileType == "jpeg" || fileType == "png" || fileType == "ico")
                {
                    avater.Source = new BitmapImage(new Uri(path));
                }
                else
                {
                    avater.Source = Helper.FilesHelper.GetFileIcon(fileType.ToLower());
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("显示图像异常:" + ex.Message);
            }
        }

        /// <summary>
        /// 文件夹单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void openfiles_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens Explorer on the shared Files folder, where both uploaded copies and downloads
            // are kept.
            Process.Start("Explorer.exe", Global.ResourceDir + "Files");
        }
        /// <summary>
        /// 单击打开或者下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void openorload_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (openorload.Text == "下载")
                {
                    // The caption flips to the open text first. The reload handler, called with
                    // null arguments, then does the delete-and-download.
                    openorload.Text = "打开";
                    reload_MouseLeftButtonDown(null, null);
                }
                else
                {
                    // While a download is running, the state holds a percentage. An incoming file
                    // therefore opens only after SetState has written the downloaded text.
                    if (this.Direction == "Incoming" && state.Text != "已下载")    //自己或者下载完成  才能打开
                    {
                        return;
                    }
                    if (!string.IsNullOrEmpty(fileSavePath))
                    {
                        FilesHelper.OpenFile(fileSavePath);
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("文件打开异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 单击重新下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void reload_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Removes a stale or partial copy before downloading. BeginToLoad's
                // FileMode.Create would truncate it anyway.
                if (File.Exists(fileSavePath)) //若文件存在
                {
                    File.Delete(fileSavePath); //删除文件
                }

                // The download runs on a background task that is not awaited. The reload button is
                // hidden at once, and the failure paths show it again.
                Task.Factory.StartNew(async () => await BeginToLoad(fileSavePath));//开始下载
                reload.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Global.Log.Error("重新下载异常：" + ex.Message);
            }
        }
        #endregion
    }
}
