/*
 * Renders one chat message as a WPF control: the Message dependency property holds a MessageData,
 * and the first Loaded event loads the sender's avatar on a worker task and builds a content child
 * for the message type, mostly by splitting MessageContent on "|||" into key=value parts. For
 * outgoing messages, Loaded starts CheckSendStatus on a worker task. It polls the status and can
 * call SendAgain, which marks the message Unknown, resends it and starts CheckSendStatus again, so
 * the two form a retry loop capped by the shared sendCount field. OnSendStatusChanged, attached in
 * the Message setter, shows or clears the retry icon whenever Status changes, and clicking that
 * icon also enters SendAgain. Mouse handlers open the group read-status window and the sender's
 * profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DaldaNex.Helper;
using DaldaNex.BaseClass;
using System.Threading.Tasks;
using System.IO;
using System.Windows.Interop;

namespace DaldaNex.Controls
{
    /// <summary>
    /// MessageDataUI.xaml 的交互逻辑
    /// </summary>
    public partial class MessageDataUI : UserControl
    {
        /// <summary>
        /// Registered with null metadata, so the default is null and there is no change callback;
        /// the CLR setter below is the only code that reacts to a new value.
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(MessageData), typeof(MessageDataUI), null);

        public MessageData Message
        {
            get { return (MessageData)this.GetValue(MessageProperty); }
            set 
            {
                this.SetValue(MessageProperty, value);
                // Subscribes after SetValue so this.Message already returns the new value; a null
                // value throws NullReferenceException here. The handler is attached only when code
                // assigns through this wrapper, because WPF bindings and XAML call SetValue
                // directly.
                this.Message.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnSendStatusChanged);
            }
        }

        /// <summary>
        /// Reacts only to the "Status" property; every other PropertyChanged notification returns
        /// at once.
        /// </summary>
        void OnSendStatusChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Status")
            {
                return;
            }
            // When Status is UnSuccessed, both the normal and pressed images of the unsend control
            // get fresh bitmaps; any other status sets both to null. Status is changed on the UI
            // thread in this class, which this handler needs because it touches UI elements.
            this.unsend.ImageSource = this.Message.Status == MessageData.SendStatus.UnSuccessed ? new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/unsend.png")) : null;
            this.unsend.PressImageSource = this.Message.Status == MessageData.SendStatus.UnSuccessed ? new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/unsends.png")) : null;
        }

        public MessageDataUI()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Counts polling rounds of CheckSendStatus that ended unsettled. 1 triggers a resend, 2
        /// waits for a connection and then resends or marks failure, and 3 marks failure. The count
        /// is shared by every round for this control, including rounds started by a manual retry.
        /// </summary>
        private int sendCount = 0;
        /// <summary>
        /// Holds no await, so the whole polling loop runs on the thread that calls it; every caller
        /// in this class starts it through Task.Factory.StartNew. Every path returns true, so the
        /// result carries no outcome. Example: a message that stays Unknown ends round 1 (count 1,
        /// resend) and round 2 (count 2, connected, resend), and round 3 (count 3) marks it
        /// UnSuccessed. That makes at most two automatic resends.
        /// </summary>
        private async Task<bool> CheckSendStatus(MessageData data)
        {
            try
            {

                // Incoming messages and messages already sent, received or read need no polling.
                // This early return leaves sendCount untouched.
                if (data.Direction == MessageData.SendDirection.Incoming || data.Status == MessageData.SendStatus.HasSended
                    || data.Status == MessageData.SendStatus.HasRead || data.Status == MessageData.SendStatus.HasReceived)//接收到的消息不判断发送状态
                {
                    return true;
                }
                int timesOut = 0;//循环次数
                // Runs twenty checks at most. Each one calls myDelay.Delay(100) first and then
                // re-reads the message.
                for (timesOut = 0; timesOut < 20; timesOut++)
                {
                    myDelay.Delay(100);
                    // Message is a dependency property, which can only be read on the UI thread,
                    // so it is fetched through a synchronous Invoke. data is replaced with
                    // whatever the control holds now.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        data = this.Message;
                    }));
                    // A cleared Message ends polling at once.
                    if (data == null)
                    {

                        return true;
                    }
                    // Unknown and UnSuccessed both count as not settled. Any other status ends the
                    // round early with true, and that return skips the sendCount reset at the end.
                    if (data.Status == MessageData.SendStatus.UnSuccessed || data.Status == MessageData.SendStatus.Unknown)
                    {

                        continue;
                    }
                    return true;
                }
                sendCount += 1;
                // Reaching this point means all twenty checks saw an unsettled status. Because
                // data is a reference, the check below reads the status as it is at this moment,
                // in case it settled after the last check.
                if (sendCount == 1)
                {
                    if (data.Status == MessageData.SendStatus.UnSuccessed || data.Status == MessageData.SendStatus.Unknown)
                    {
                        SendAgain();//第二次重试
                    }
                    return true;
                }
                else if (sendCount == 2)
                {
                    // Gives the connection up to twenty more delays to come back before deciding
                    // between a resend and marking failure.
                    for (int i = 0; i < 20; i++)
                    {
                        myDelay.Delay(100);
                        if (Global.XMPPClient.IsConnected)
                        {
                            break;
                        }
                    }
                    // A resend is attempted only if the client reports a connection and
                    // NetworkInterface.GetIsNetworkAvailable finds a usable network interface.
                    if (Global.XMPPClient.IsConnected && System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                    {
                        SendAgain();
                    }
                    else
                    {
                        // Runs on the UI thread because setting Status raises PropertyChanged, and
                        // OnSendStatusChanged changes images. Status is re-checked there since it
                        // may have settled while the callback was queued.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (this.Message == null)
                            {
                                return;
                            }
                            if (this.Message.Status == MessageData.SendStatus.UnSuccessed || this.Message.Status == MessageData.SendStatus.Unknown)
                            {
                                this.Message.Status = MessageData.SendStatus.UnSuccessed;
                                this.Message.StatusDescribe = "尚未送达";
                            }
                            // Resets the count on the UI thread, so the next failed round starts
                            // again from the first retry.
                            sendCount = 0;
                        }));
                    }
                    return true;
                }
                else if (sendCount == 3)
                {
                    // This is the third unsettled round: no further resend is made, and the
                    // message is marked UnSuccessed on the UI thread with the fixed description
                    // text.
                    this.Dispatcher.BeginInvoke((ThreadDelegate)(() =>
                    {
                        if (this.Message == null)
                        {
                            return;
                        }
                        if (this.Message.Status == MessageData.SendStatus.UnSuccessed || this.Message.Status == MessageData.SendStatus.Unknown)
                        {
                            this.Message.Status = MessageData.SendStatus.UnSuccessed;
                            this.Message.StatusDescribe = "尚未送达";
                        }
                        sendCount = 0;
                    }));
                }
            }
            catch (Exception ex)
            {
                // A failure anywhere in polling is logged, and control falls through to the reset
                // below.
                Global.Log.Error("CheckSendStatus方法异常：" + ex.Message + "异常信息堆栈：" + ex.StackTrace);
            }
            // Reached only after the third-round branch, when the count is already past 3, or
            // after an exception. Every earlier return leaves sendCount as it was.
            sendCount = 0;
            return true;
        }

        /// <summary>
        /// is_load makes the Loaded handler build the content once, because WPF raises Loaded again
        /// each time the control re-enters the visual tree. myDelay supplies the waits in
        /// CheckSendStatus.
        /// </summary>
        private bool is_load = false; private MyDelay myDelay = new MyDelay();
        /// <summary>
        /// Runs on a worker thread. It gets the stored avatar path for the account, falls back to
        /// the default image when the path is empty or no such file exists, and hands the bitmap to
        /// the UI thread.
        /// </summary>
        private async Task<bool> LoadPhoto(string account)
        {
            try
            {
                var data = await Global.SQLiteClient.GetAvaterAsync(account);
                System.Uri iconUri = null;
                var xinxiangPhoto = data;
                if (string.IsNullOrEmpty(xinxiangPhoto) || !File.Exists(xinxiangPhoto))
                {
                    iconUri = new Uri(@"pack://siteoforigin:,,,./Photo/avater/default.jpg");
                }
                else
                {
                    // new Uri needs an absolute path. A relative path that File.Exists accepted
                    // throws UriFormatException here, which the catch logs before returning false.
                    iconUri = new Uri(xinxiangPhoto);
                }
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad reads the whole image during EndInit, so the file is not kept open
                // afterwards.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                bitmap.UriSource = iconUri;
                bitmap.EndInit();
                // Freezing makes the bitmap usable from the UI thread even though it was created
                // on this worker thread; without it, assigning avater.Source would throw.
                bitmap.Freeze();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    avater.Source = bitmap;
                }));
            }
            catch (Exception ex)
            {
                Global.Log.Info("聊天框加载图片异常：" + ex.Message);
                return false;
            }
            return true;
        }
        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            if (is_load)
                return;
            is_load = true;
            try
            {
                // SystemNotify messages show no avatar, so no photo is loaded for them.
                if (Message.MessageType != MessageData.ClientMessageType.SystemNotify)
                {
                    // The account is read here on the UI thread, because the worker task cannot
                    // read the dependency property.
                    string account = Message.MemberAccount;

                    Task.Factory.StartNew(new Action(() =>
                    {
                        LoadPhoto(account);
                    }));
                }
            }
            catch (Exception tag)
            {
                Global.Log.Info("UserControl_Loaded_1_tag异常：" + tag.Message.ToString());
            }
            // Both retry images are set at load whatever the status. Later Status changes replace
            // or clear them through OnSendStatusChanged.
            this.unsend.ImageSource = new BitmapImage(new Uri(@"pack://siteoforigin:,,,./Photo/message/unsend.png"));
            this.unsend.PressImageSource = new BitmapImage(new Uri(@"pack://siteoforigin:,,,./Photo/message/unsends.png"));
            if (Message.Direction == MessageData.SendDirection.Outing)
            {
                // The message is captured in a local so the worker task never reads the dependency
                // property off the UI thread.
                MessageData sendMessage = Message;
                Task.Factory.StartNew(new Action(() =>
                {
                    CheckSendStatus(sendMessage);
                }));
            }
            // For the current user's own messages, the name is hidden, its width is collapsed to
            // 0, and the notify text margin is removed so no gap remains.
            if (Message.MemberAccount == Helper.ConfigManager.CurrentUserName)
            {
                this.nameText.Visibility = System.Windows.Visibility.Hidden;
                this.nameText.Width = 0;
                this.notifyText.Margin = new Thickness(0);
            }
            // Each case adds at most one child to contentGrid. A case whose try block throws logs
            // the error, or swallows it, and the message shows no content.
            switch (Message.MessageType)
            {
                case MessageData.ClientMessageType.NormalText:
                    this.contentGrid.Children.Add(new NormalTextUIControl()
                    {
                        MessageContent = Message.MessageContent
                    });
                    break;
                case MessageData.ClientMessageType.Picture:
                    try
                    {

                        string[] rFlag = new string[] { "|||" };
                        string[] attribute = Message.MessageContent.Split(rFlag, StringSplitOptions.None);
                        string fileid = string.Empty;
                        string smallfileid = string.Empty;
                        string filename = string.Empty;
                        string filesize = string.Empty;
                        // "fileid=" and "smallfileid=" must start the part, while "filename=" and
                        // "filesize=" are matched anywhere. Example: "smallfileid=a" has "fileid="
                        // at index 5, so it falls through to the second branch. For both file ids,
                        // Global.File_Server_Key is replaced with ECUrl.Invoke.UrlFileServer.
                        foreach (string item in attribute)
                        {
                            if (item.IndexOf("fileid=") == 0)
                            {
                                fileid = item.Substring(7, item.Length - 7);
                                fileid = fileid.Replace(Global.File_Server_Key, ECUrl.Invoke.UrlFileServer);
                            }
                            else if (item.IndexOf("smallfileid=") == 0)
                            {
                                smallfileid = item.Substring(12, item.Length - 12);
                                smallfileid = smallfileid.Replace(Global.File_Server_Key, ECUrl.Invoke.UrlFileServer);
                            }
                            else if (item.IndexOf("filename=") >= 0)
                            {
                                filename = item.Substring(9, item.Length - 9);
                            }
                            else if (item.IndexOf("filesize=") >= 0)
                            {
                                filesize = item.Substring(9, item.Length - 9);
                            }
                        }
                        NormalImageUIControl imgUIControl = new NormalImageUIControl();
                        // Content without "|||" splits into one part. For an outgoing message this
                        // marks a local image: IsMySelf is set, and the filename falls back to the
                        // whole MessageContent.
                        if (Message.Direction == MessageData.SendDirection.Outing && attribute.Count() < 2)
                        {
                            imgUIControl.IsMySelf = true;
                            if (String.IsNullOrEmpty(filename))
                            {
                                filename = Message.MessageContent;
                            }
                        }
                        imgUIControl.ID = Message.ID;
                        imgUIControl.SmallImageURL = smallfileid;
                        imgUIControl.BigImageURL = fileid;
                        imgUIControl.Filename = filename;
                        imgUIControl.question_id = Message.QuestionId;
                        imgUIControl.SendAccount = Message.SendAccount;
                        if (!string.IsNullOrEmpty(filesize))
                        {
                            // Double.Parse uses the current culture. A size it rejects throws
                            // before the control is added, so the image is not shown.
                            imgUIControl.Size = Double.Parse(filesize);
                        }
                        this.contentGrid.Children.Add(imgUIControl);
                    }
                    catch (Exception ex)
                    {
                        Global.Log.Info("图片加载异常：" + ex.Message);
                    }
                    break;
                case MessageData.ClientMessageType.LinkText:
                    try
                    {
                        LinkTextUIControl linkText = new LinkTextUIControl();
                        // A bare "&" makes XDocument.Parse throw, so it is escaped first, while
                        // entities already escaped stay as they are. The stored MessageContent is
                        // left unchanged.
                        string xml = System.Text.RegularExpressions.Regex.Replace(Message.MessageContent, "&(?!(amp|lt|gt|quot|apos|#[0-9]+|#x[0-9a-fA-F]+);)", "&amp;");
                        XDocument doc = XDocument.Parse(xml);
                        XElement rot = doc.Root;

                        // The root element's href attribute becomes the link target, and its
                        // Value, which joins all descendant text, becomes the label. A missing
                        // href throws inside the try, and the empty catch leaves the message with
                        // no content.
                        string url = rot.Attribute("href").Value.ToString();
                        string content = rot.Value.ToString();
                        linkText.Url = url;
                        linkText.Content = content;
                        this.contentGrid.Children.Add(linkText);
                    }
                    catch (Exception)
                    {

                    }
                    break;
                case MessageData.ClientMessageType.CompanyInfo:
                    try
                    {
                        NewsMessageUIControl newsUIControl = new NewsMessageUIControl();

                        // The raw MessageContent is handed to the news control unparsed.
                        newsUIControl.Message = Message.MessageContent;

                        this.contentGrid.Children.Add(newsUIControl);
                    }
                    catch (Exception)
                    {
                    }
                    break;
                case MessageData.ClientMessageType.ConfInvite:
                    try
                    {
                        string temp = Message.MessageContent;
                        string roomjid;
                        roomjid = temp.Substring(temp.IndexOf("=") + 1);
                    }
                    catch (Exception)
                    {
                    }
                    break;
                case MessageData.ClientMessageType.DynamicPicture:
                    try
                    {
                        string[] rFlag = new string[] { "|||" };
                        string[] attribute = Message.MessageContent.Split(rFlag, StringSplitOptions.None);
                        string name = string.Empty;
                        string desc = string.Empty;

                        // Both keys must start their part. A missing "name=" leaves name empty, so
                        // Filename becomes just Global.ExpressionDir.
                        foreach (string item in attribute)
                        {
                            if (item.IndexOf("name=") == 0)
                            {
                                name = item.Substring(5, item.Length - 5);
                            }
                            else if (item.IndexOf("desc=") == 0)
                            {
                                desc = item.Substring(5, item.Length - 5);
                            }
                        }
                        NormalExpressionUIControl imgExpressionControl = new NormalExpressionUIControl();
                        // The local file path and the remote URL are both derived from the same
                        // expression name.
                        imgExpressionControl.Filename = Global.ExpressionDir + name;
                        imgExpressionControl.BigImageURL = DaldaNex.Helper.ExpressionsHelper.DynExp.GetExpressionUrl(name);
                        imgExpressionControl.Filedesc = desc;
                        this.contentGrid.Children.Add(imgExpressionControl);
                    }
                    catch (Exception ex)
                    {
                        Global.Log.Info("动态图片加载异常：" + ex.Message);
                    }
                    break;
                case MessageData.ClientMessageType.Voice:
                    try
                    {
                        string[] rFlag = new string[] { "|||" };
                        string[] attribute = Message.MessageContent.Split(rFlag, StringSplitOptions.None);
                        string voiceName = string.Empty;
                        string fileid = string.Empty;
                        string filesize = string.Empty;
                        foreach (string item in attribute)
                        {
                            if (item.IndexOf("fileid=") == 0)
                            {
                                fileid = item.Substring(7, item.Length - 7);
                                fileid = fileid.Replace(Global.File_Server_Key, ECUrl.Invoke.UrlFileServer);

                                // The local file name is the text after the last "/" of the raw
                                // part, taken before the server key is replaced. Example:
                                // "fileid=x/y/z.amr" gives "z.amr". With no "/", LastIndexOf
                                // returns -1 and the whole part, "fileid=" included, is used.
                                voiceName = item.Substring(item.LastIndexOf("/") + 1);
                            }
                            else if (item.IndexOf("filesize=") == 0)
                            {
                                filesize = item.Substring(9, item.Length - 9);
                            }
                        }

                        NormalVoiceUIControl voiceUIControl = new NormalVoiceUIControl(1);
                        voiceUIControl.grid1.Visibility = Visibility.Collapsed;
                        // The voice is expected to be cached under ResourceDir in "voicefile\\"
                        // with that name, while file_url keeps the remote address.
                        voiceUIControl.Filename = Global.ResourceDir + "voicefile\\" + voiceName;
                        voiceUIControl.file_url = fileid;
                        this.contentGrid.Children.Add(voiceUIControl);
                    }
                    catch (Exception ex)
                    {
                        Global.Log.Info("声音加载异常：" + ex.Message);
                    }
                    break;
                case MessageData.ClientMessageType.FlashPicture:
                    break;
                case MessageData.ClientMessageType.Location:
                    try
                    {
                        string[] rFlag = new string[] { "|||" };
                        string[] attribute = Message.MessageContent.Split(rFlag, StringSplitOptions.None);
                        string coor = string.Empty;
                        string longitude = string.Empty;
                        string lat = string.Empty;
                        string loc = string.Empty;
                        foreach (string item in attribute)
                        {
                            if (item.IndexOf("coor=") == 0)
                            {
                                coor = item.Substring(5, item.Length - 5);
                            }
                            else if (item.IndexOf("long=") == 0)
                            {
                                longitude = item.Substring(5, item.Length - 5);
                            }
                            else if (item.IndexOf("lat=") >= 0)
                            {
                                lat = item.Substring(4, item.Length - 4);
                            }
                            else if (item.IndexOf("loc=") >= 0)
                            {
                                loc = item.Substring(4, item.Length - 4);
                            }
                        }
                        NormalLocationUIControl locationUIControl = new NormalLocationUIControl();
                        locationUIControl.lat = lat;
                        locationUIControl.longitude = longitude;
                        locationUIControl.coor = coor;
                        locationUIControl.loc = loc;
                        this.contentGrid.Children.Add(locationUIControl);
                    }
                    catch (Exception ex)
                    {
                        Global.Log.Info("Location加载异常:" + ex.Message);
                    }
                    break;

                case MessageData.ClientMessageType.ChatroomNotify:
                    break;
                case MessageData.ClientMessageType.FocuseNotify:
                    break;
                case MessageData.ClientMessageType.Shake:
                    try
                    {
                        // Shows a fixed 50 by 50 image. Outgoing and incoming shakes use different
                        // pictures.
                        Image img = new System.Windows.Controls.Image();
                        img.Width = 50;
                        img.Height = 50;
                        if (Message.Direction == MessageData.SendDirection.Outing)
                        {
                            img.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,./Photo/IM/shake_send.png"));
                        }
                        else
                        {
                            img.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,./Photo/IM/shake_receive.png"));
                        }
                        this.contentGrid.Children.Add(img);
                    }
                    catch (Exception ex)
                    {
                        Global.Log.Info("加载震动异常：" + ex.Message);
                    }
                    break;
                case MessageData.ClientMessageType.StatusNotify:
                    break;
                case MessageData.ClientMessageType.SystemNotify:
                    // System notices add no child. Only the text area's backgrounds turn black.
                    this.msg_content_grid.Background = System.Windows.Media.Brushes.Black;
                    this.msg_content_txt.Background = System.Windows.Media.Brushes.Black;
                    break;

                case MessageData.ClientMessageType.Video:
                    try
                    {
                        string[] rFlag = new string[] { "|||" };
                        string[] attribute = Message.MessageContent.Split(rFlag, StringSplitOptions.None);
                        string fileid = string.Empty;
                        string filename = string.Empty;
                        string filesize = string.Empty;
                        string filetype = string.Empty;

                        string StrFileId = "fileid=";
                        string StrFileName = "filename=";
                        string StrFileSize = "filesize=";
                        string StrFileType = "filetype=";
                        // These are separate if statements rather than else-if, so each part is
                        // tested against all four keys. Only "fileid=" must start the part.
                        foreach (string item in attribute)
                        {

                            if (item.IndexOf(StrFileId) == 0)
                            {
                                fileid = item.Substring(StrFileId.Length, (item.Length - StrFileId.Length));
                            }
                            if (item.IndexOf(StrFileName) >= 0)
                            {
                                filename = item.Substring(StrFileName.Length, (item.Length - StrFileName.Length));
                            }
                            if (item.IndexOf(StrFileSize) >= 0)
                            {
                                filesize = item.Substring(StrFileSize.Length, (item.Length - StrFileSize.Length));
                            }
                            if (item.IndexOf(StrFileType) >= 0)
                            {
                                filetype = item.Substring(StrFileType.Length, (item.Length - StrFileType.Length));
                            }
                        }
                        string name = fileid.Substring(fileid.LastIndexOf("/") + 1,
                                                      (fileid.Length - fileid.LastIndexOf("/") - 1));
                        string path = Global.ResourceDir + "ywmsg\\voices\\" + name;
                        // The server key in fileid is replaced with ECUrl.Invoke.UrlFileServer,
                        // and the resulting URL is passed as the single "video" attachment.
                        fileid = fileid.Replace(Global.File_Server_Key, ECUrl.Invoke.UrlFileServer) + "";

                        NormalVideoUIControl videoUIControl = new NormalVideoUIControl(1);
                        List<YwQuestionAttachment> attachs = new List<YwQuestionAttachment>();
                        YwQuestionAttachment attach = new YwQuestionAttachment()
                        {
                            type = "video",
                            value = fileid,
                        };
                        attachs.Add(attach);
                        videoUIControl.SetQuestionInfo(1, attachs);
                        this.contentGrid.Children.Add(videoUIControl);
                    }
                    catch (Exception ex)
                    {
                        Global.Log.Info("加载视频异常：" + ex.Message);
                    }
                    break;
                case MessageData.ClientMessageType.SendFile:
                    try
                    {
                        string[] rFlag = new string[] { "|||" };
                        string[] attribute = Message.MessageContent.Split(rFlag, StringSplitOptions.None);
                        string fileurl = string.Empty;
                        string filename = string.Empty;
                        string filesize = string.Empty;
                        foreach (string item in attribute)
                        {
                            // "url=" must start the part, while "name=" and "size=" are matched
                            // anywhere in it.
                            if (item.IndexOf("url=") == 0)
                            {
                                fileurl = item.Substring(4, item.Length - 4);
                                fileurl = fileurl.Replace(Global.File_Server_Key, ECUrl.Invoke.UrlFileServer) + "";
                            }
                            else if (item.IndexOf("name=") >= 0)
                            {
                                filename = item.Substring(5, item.Length - 5);
                            }
                            else if (item.IndexOf("size=") >= 0)
                            {
                                filesize = item.Substring(5, item.Length - 5);
                            }
                        }
                        SendFileControl imgUIControl = new SendFileControl();
                        // As in the picture case, content that is not a "|||" list marks a local
                        // outgoing file, and the whole MessageContent becomes the filename when
                        // none was parsed.
                        if (Message.Direction == MessageData.SendDirection.Outing && attribute.Count() < 2)
                        {
                            imgUIControl.IsMySelf = true;
                            // 非工单消息filename为空
                            if (String.IsNullOrEmpty(filename))
                            {
                                filename = Message.MessageContent;
                            }
                        }

                        imgUIControl.ID = Message.ID;
                        imgUIControl.question_id = Message.QuestionId;
                        imgUIControl.FileURL = fileurl;
                        imgUIControl.Filename = filename;
                        // Direction is passed as the enum member's name string.
                        imgUIControl.Direction = Message.Direction.ToString();
                        imgUIControl.SendAccount = Message.SendAccount;
                        if (!string.IsNullOrEmpty(filesize))
                        {
                            // An unparsable size throws, the error is logged, and the file control
                            // is not added.
                            imgUIControl.Size = Double.Parse(filesize);
                        }
                        this.contentGrid.Children.Add(imgUIControl);
                    }
                    catch (Exception ex)
                    {
                        Global.Log.Error("文件加载异常：" + ex.Message);
                    }
                    break;
                // These remaining types add nothing to contentGrid.
                case MessageData.ClientMessageType.P2PVoice:
                    break;
                case MessageData.ClientMessageType.Music:
                    break;
                case MessageData.ClientMessageType.PublicAccountNotify:
                    break;
                case MessageData.ClientMessageType.AppNotify:
                    break;
                case MessageData.ClientMessageType.PubPicAndText:
                    break;
                default: break;
            }
        }

        /// <summary>
        /// A manual retry shares sendCount with the automatic rounds, so it counts toward the same
        /// three-round cap.
        /// </summary>
        private void unsend_Clicked_1(object sender)
        {
            this.SendAgain();
        }
        /// <summary>
        /// Called from the UI thread by a click, or from a worker thread by CheckSendStatus.
        /// Dispatcher.Invoke runs inline when the caller is already on the UI thread.
        /// </summary>
        private void SendAgain()
        {
            try
            {

                MessageData data = null;
                this.Dispatcher.Invoke(new Action(() =>
                    {
                        data = this.Message;
                    }));
                if (data == null)
                {
                    return;
                }
                // Unknown makes the next CheckSendStatus keep polling until a fresh status
                // arrives. Through OnSendStatusChanged it also clears the retry icon, so it is set
                // on the UI thread.
                this.Dispatcher.Invoke(new Action(() => data.Status = MessageData.SendStatus.Unknown));
                // A picture whose content has at most one non-empty "|||" part was never uploaded.
                // The image control re-uploads it instead of going through
                // MessageHelper.RetrySend.
                if (data.MessageType == MessageData.ClientMessageType.Picture)//图片消息单独处理
                {
                    string[] rFlag = new string[] { "|||" };
                    string[] attribute = data.MessageContent.Split(rFlag, StringSplitOptions.RemoveEmptyEntries);
                    if (attribute.Length <= 1)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // The first child of contentGrid is expected to be the image control.
                            // If it is not, nothing is re-uploaded but polling still starts, and
                            // an empty grid throws into the catch below.
                            NormalImageUIControl imageControl = this.contentGrid.Children[0] as NormalImageUIControl;
                            if (imageControl != null)
                            {
                                imageControl.ReUpload();
                            }
                        }));
                        Task.Factory.StartNew(new Action(() =>
                            {
                                CheckSendStatus(data);
                            }));

                        return;
                    }
                }
                // Every other message goes back through MessageHelper.RetrySend, and a new polling
                // round on a worker task follows it.
                MessageHelper.RetrySend(data);
                Task.Factory.StartNew(new Action(() =>
                {
                    CheckSendStatus(data);
                }));
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// 群聊中自己发出的消息：单击发送状态查看已读/未读成员
        /// </summary>
        private async void sendstatus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only the current user's own messages in a group chat have read status to query.
                // Every other case returns without a request.
                if (Message == null || !Message.IsChatroom || Message.Direction != MessageData.SendDirection.Outing)
                    return;
                var args = await Global.HttpClient.QueryChatRoomMsgReadStatus(Message.SendAccount, Message.ID);
                // A null reply or a nonzero status is treated as failure and shows nothing.
                if (args == null || args.status != 0)
                    return;
                // The window opens with its top-left corner at the status element's top-left
                // screen point. It is shown before the lists load, so it appears while LoadStatus
                // is still running.
                Point p = this.sendstatus.PointToScreen(new Point(0, 0));
                QueryStatusWindow win = new QueryStatusWindow();
                win.Left = p.X;
                win.Top = p.Y;
                win.Show();
                await win.LoadStatus(args.readList, args.unReadList);
            }
            catch (Exception ex)
            {
                // The catch keeps errors in this async void handler from reaching the dispatcher
                // unhandled.
                Global.Log.Error("查询群消息已读状态失败: " + ex.Message);
            }
        }

        private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // Opens the sender's profile modally and on top. ShowDialog blocks this handler until
            // the window closes.
            PersonInfoViewWindow win = new PersonInfoViewWindow();
            win.Account = Message.MemberAccount;
            win.Topmost = true;
            win.ShowDialog();
        }
    }

    /// <summary>
    /// Plain holder of three string properties with no behaviour of its own.
    /// </summary>
    public class NewsInfo
    {
        public string Image { get; set; }

        public string Uri { get; set; }

        public string Brief { get; set; }
    }
}
