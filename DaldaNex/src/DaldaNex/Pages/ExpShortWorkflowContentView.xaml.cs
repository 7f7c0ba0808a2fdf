/*
 * Detail page for one short process, holding the open process in CurrentAccount (chat room) and
 * Questionid (sid) plus its list record. ChangeChatAccount resets the page and clears the list's
 * unread and hurry flags. It then loads the detail (local SQLite first, then the server) along
 * with flow locus, members and the latest group messages. Each async load checks that the sid or
 * room is still the open one before writing, so a late reply for a process already left is
 * dropped. Messages pass through InsertMessage, which removes duplicate IDs on the dispatcher.
 * Done, return and mark act on the held record and update the short process list.
 */
using agsXMPP.protocol.client;
using DaldaNex.BaseClass;
using DaldaNex.Helper;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 短流程详情：详情、流程跟踪、群聊、办结/退办/标记
    /// </summary>
    public partial class ExpShortWorkflowContentView : Page
    {
        /// <summary>
        /// 短流程群组账号
        /// </summary>
        public string CurrentAccount { get; set; } = string.Empty;
        /// <summary>
        /// 短流程ID(sid)
        /// </summary>
        public string Questionid { get; set; } = string.Empty;
        /// <summary>
        /// Copied onto every message inserted or created here.
        /// </summary>
        public bool IsChatroom { get; set; } = true;

        /// <summary>
        /// Bound to contentList; changed only inside dispatcher callbacks or from UI handlers.
        /// </summary>
        public ObservableCollection<MessageData> MessageList = new ObservableCollection<MessageData>();

        /// <summary>
        /// The record the done, return and mark buttons act on. It is replaced even when the same
        /// process is reopened, and by button_Visibility when the QuestionId matches.
        /// </summary>
        private MessageCenterRecord record;

        public ExpShortWorkflowContentView()
        {
            InitializeComponent();
            contentList.ItemsSource = MessageList;
        }

        /// <summary>
        /// 打开一条短流程：详情、流程跟踪、成员和聊天记录。已打开的同一条不重复加载。
        /// </summary>
        public async Task ChangeChatAccount(MessageCenterRecord record)
        {
            if (record == null)
            {
                return;
            }
            // Checked before anything is overwritten. Reselecting the open process only swaps in
            // the newer record and does not reload.
            bool isOpen = record.QuestionId == Questionid && record.Account == CurrentAccount;
            this.record = record;
            if (isOpen)
            {
                return;
            }
            try
            {
                CurrentAccount = record.Account;
                Questionid = record.QuestionId;
                // Old content is cleared before the loads start, so nothing from the previous
                // process stays while waiting.
                MessageList.Clear();
                MessageRichTextBox.Document.Blocks.Clear();
                flowList.ItemsSource = null;
                members.Text = string.Empty;

                // Filled from the list record until the detail arrives.
                question_name.Text = record.YwQuestionName;
                handler_name.Text = string.Empty;
                create_time.Text = record.DisplayTime;
                content.Text = record.LastMessage;
                attachList.ItemsSource = null;
                banjie_grid.Visibility = Visibility.Collapsed;
                chedan_grid.Visibility = Visibility.Collapsed;
                button_Visibility(record);

                //查看时清除未读数和质询标记
                PagesHelper.ExpShortWorkflowItemsView.UpdateMessageRecordUnRead(record.Account, 0);
                PagesHelper.ExpShortWorkflowItemsView.SetQuestionHurryState(record.QuestionId, false);

                // Snapshot of the sid, compared after each await to detect a switch to another
                // process.
                string sid = Questionid;
                // Like the message handler: the local detail first, the server only when it is missing.
                ShortProcess detail = await Global.SQLiteClient.YwShortProcessGetDetail(sid);
                if (detail == null)
                {
                    detail = await Global.HttpClient.YwSpDetail(ConfigManager.CurrentUserName, sid);
                    if (detail != null)
                    {
                        // Cached locally so the next open finds it without a server call.
                        Global.SQLiteClient.YwShortProcessAddDetail(detail);
                    }
                }
                // If another process was opened during the awaits, this detail is discarded.
                if (detail != null && sid == Questionid)
                {
                    ShowDetail(detail);
                }

                // Neither call is awaited, so flow locus and members load alongside the message
                // fetch.
                LoadFlowLocus(sid);
                LoadChatroomMembers(CurrentAccount);

                // Fetches up to 50 messages starting from offset 0.
                MessageDataArgs arg = await MessageHelper.GetGroupchatMessages(CurrentAccount, 0, 50);
                if (sid == Questionid)
                {
                    foreach (MessageData msg in arg.Messages)
                    {
                        // Each message is appended at the end, since no index is given, with
                        // scrolling on.
                        InsertMessage(msg, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged, and the page keeps whatever had been filled so far.
                Global.Log.Error("open short process failed,the reason is:" + ex.Message.ToString());
            }
        }

        private void ShowDetail(ShortProcess detail)
        {
            question_name.Text = detail.GetQuestionName();
            handler_name.Text = detail.CurrentHandlerName;
            create_time.Text = detail.CreateTime;
            content.Text = detail.Content;

            done_content.Text = "办结说明：" + detail.DoneContent;
            banjie_grid.Visibility = string.IsNullOrEmpty(detail.DoneContent) ? Visibility.Collapsed : Visibility.Visible;
            retreat_content.Text = "回退说明：" + detail.RetreatContent;
            chedan_grid.Visibility = string.IsNullOrEmpty(detail.RetreatContent) ? Visibility.Collapsed : Visibility.Visible;

            // 附件只列出文件名，左右按钮滚动
            List<string> names = detail.GetAllAttachment().Select(a => a.value.Substring(a.value.LastIndexOf('/') + 1)).ToList();
            attachList.ItemsSource = names;
            // Hidden keeps the buttons' space in the layout, unlike Collapsed.
            leftBtn.Visibility = names.Count > 0 ? Visibility.Visible : Visibility.Hidden;
            rightBtn.Visibility = leftBtn.Visibility;
        }

        /// <summary>
        /// 刷新打开的短流程的流程跟踪
        /// </summary>
        public async void LoadFlowLocus(string sid)
        {
            if (string.IsNullOrEmpty(sid) || sid != Questionid)
            {
                return;
            }
            // The locus lookup is called synchronously, so it runs on the thread pool to keep the
            // UI responsive; the sid is checked again afterwards.
            List<ShortProcessFlowLocus> locus = await Task.Run(() => HttpRequestHistoryLocus.Call.ShortProcessFlowLocus(sid));
            if (locus != null && sid == Questionid)
            {
                // Each line reads time, previous handler, current handler and status; the reason
                // is appended only when not empty.
                flowList.ItemsSource = locus.Select(l => l.FLOW_TIME.ToString("yyyy-MM-dd HH:mm") + "  " + l.PRE_HANDLER_NAME
                    + " → " + l.CUR_HANDLER_NAME + "  " + l.CUR_STATUS + (string.IsNullOrEmpty(l.REASON) ? "" : "  " + l.REASON)).ToList();
            }
        }

        /// <summary>
        /// 按短流程状态显示操作按钮：待处理的可办结、退办
        /// </summary>
        public void button_Visibility(MessageCenterRecord record)
        {
            if (record == null)
            {
                return;
            }
            // The held record is replaced only when this record is the open process.
            if (record.QuestionId == Questionid)
            {
                this.record = record;
            }
            this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
            {
                // Only QuestionState 1 shows the done and return buttons.
                Visibility op = record.QuestionState == 1 ? Visibility.Visible : Visibility.Collapsed;
                bjBtn.Visibility = op;
                tdBtn.Visibility = op;
                state_desc.Text = ShortProcess.GetStateDesc(record.QuestionState);
                markBtn.Content = record.Questionmark ? "取消标记" : "标记";
            }));
        }

        public async Task LoadChatroomMembers(string roomjid)
        {
            // Skips rooms other than the open one, and checks again after the request returns.
            if (string.IsNullOrEmpty(roomjid) || roomjid != CurrentAccount)
            {
                return;
            }
            var arg = await HttpRequestMemberInfo.Call.RequestQueryChatroomMembers(roomjid);
            if (arg != null && arg.status == 0 && roomjid == CurrentAccount)
            {
                this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
                {
                    // Nicknames are joined with "、".
                    members.Text = "成员：" + string.Join("、", arg.MemberList.Select(m => m.Nick));
                }));
            }
        }

        /// <summary>
        /// 插入一条消息；历史消息插在前面，按消息ID去重
        /// </summary>
        public async Task<bool> InsertMessage(MessageData data, bool isHistory = false, int index = -1, bool isScroll = true)
        {
            data.IsChatroom = IsChatroom;
            // A missing sender name, or one equal to the account, is replaced by the name from
            // GetPersonDepartment.
            if (string.IsNullOrEmpty(data.SenderName) || data.MemberAccount == data.SenderName)
            {
                data.SenderName = MessageHelper.GetPersonDepartment(data.MemberAccount);
            }
            MessageHelper.UpDateMessageDataByType(data);
            this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
            {
                // The duplicate check and the insert both run on the dispatcher, so two queued
                // inserts of the same ID add it once.
                if (MessageList.Any(d => d.ID == data.ID))
                {
                    return;
                }
                if (index == -1)
                {
                    MessageList.Add(data);
                }
                else
                {
                    MessageList.Insert(index, data);
                }
                // Scrolls to the last item even when the message was inserted at an index.
                if (isScroll && MessageList.Count > 0)
                {
                    contentList.ScrollIntoView(MessageList[MessageList.Count - 1]);
                }
            }));
            return true;
        }

        /// <summary>
        /// 更新发出消息的状态，已读的不再改变
        /// </summary>
        public void UpdateSendStatus(string account, string id, MessageData.SendStatus status, string desc, string sendTime)
        {
            // Updates for any other room are ignored.
            if (account != CurrentAccount)
            {
                return;
            }
            this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
            {
                MessageData msg = MessageList.FirstOrDefault(d => d.ID == id);
                // An unknown id, an incoming message or one already read is left unchanged.
                if (msg == null || msg.Direction == MessageData.SendDirection.Incoming || msg.Status == MessageData.SendStatus.HasRead)
                {
                    return;
                }
                // An empty sendTime keeps the time set when the message was created.
                if (!string.IsNullOrEmpty(sendTime))
                {
                    msg.SenderTime = sendTime;
                }
                msg.Status = status;
                msg.StatusDescribe = desc;
            }));
        }

        public void UnInit()
        {
            MessageList.Clear();
            CurrentAccount = string.Empty;
            Questionid = string.Empty;
            // Afterwards get_send_img_fun returns null until another process is opened.
            record = null;
        }

        /// <summary>
        /// 截图后发送到当前短流程群组；没有打开的短流程时为空
        /// </summary>
        public OnSendScreenImg get_send_img_fun()
        {
            // A null return is how sectionPicBtn_Click knows not to start the screenshot tool.
            if (string.IsNullOrEmpty(CurrentAccount))
            {
                return null;
            }
            return SendImg;
        }

        /// <summary>
        /// 图片消息先保存并显示，上传和发送由图片消息控件完成
        /// </summary>
        private void SendImg(string fileName)
        {
            MessageData md = NewOutingMessage(fileName, MessageData.ClientMessageType.Picture);
            // Stored locally before it is shown.
            Global.SQLiteClient.AddMessageRecord(CurrentAccount, md);
            InsertMessage(md);
        }

        private MessageData NewOutingMessage(string content, MessageData.ClientMessageType type)
        {
            MessageData md = new MessageData();
            md.Direction = MessageData.SendDirection.Outing;
            // This ID is the key InsertMessage removes duplicates by and UpdateSendStatus looks
            // messages up by; send_Click also uses it as the XMPP message Id.
            md.ID = UtilityHelper.GenerateUUid();
            md.MessageContent = content;
            md.IsChatroom = IsChatroom;
            md.MessageType = type;
            md.SendAccount = CurrentAccount;
            md.MemberAccount = ConfigManager.CurrentUserName;
            md.SenderName = ConfigManager.CurrentNickName;
            md.ToAccount = CurrentAccount;
            md.SenderTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // Stays Unknown until UpdateSendStatus sets it.
            md.Status = MessageData.SendStatus.Unknown;
            md.StatusDescribe = "";
            return md;
        }

        private void send_Click(object sender, RoutedEventArgs e)
        {
            // The document text ends with a paragraph break, which TrimEnd removes;
            // whitespace-only input is not sent.
            string text = new TextRange(MessageRichTextBox.Document.ContentStart, MessageRichTextBox.Document.ContentEnd).Text.TrimEnd('\r', '\n');
            if (string.IsNullOrEmpty(CurrentAccount) || string.IsNullOrEmpty(text.Trim()))
            {
                return;
            }
            try
            {
                MessageRichTextBox.Document.Blocks.Clear();
                MessageData md = NewOutingMessage(text, MessageData.ClientMessageType.NormalText);
                Message message = new Message();
                message.Id = md.ID;
                // The sender is the room plus a resource made from the user name and ResourceKey.
                message.From = new agsXMPP.Jid(CurrentAccount + "/" + ConfigManager.CurrentUserName + "_" + ConfigManager.ResourceKey);
                message.To = new agsXMPP.Jid(CurrentAccount);
                message.Body = text;
                agsXMPP.Xml.Dom.Element child = new agsXMPP.Xml.Dom.Element("x", "", "jabber:x:oncon_devicetype");
                child.SetAttribute("value", "2");
                message.AddChild(child);
                message.Type = MessageType.groupchat;

                // The message is saved, then shown, then sent, so it is listed even if the send
                // throws.
                Global.SQLiteClient.AddMessageRecord(CurrentAccount, md);
                InsertMessage(md);
                Global.XMPPClient.SendMessage(message);
            }
            catch (Exception ex)
            {
                Global.Log.Error("send message failed,the reason is:" + ex.Message.ToString());
            }
        }

        private void picBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "图片|*.jpg;*.jpeg;*.png;*.bmp;*.gif";
            if (dialog.ShowDialog() == true)
            {
                SendImg(dialog.FileName);
            }
        }

        private void sectionPicBtn_Click(object sender, RoutedEventArgs e)
        {
            OnSendScreenImg send_img_fun = get_send_img_fun();
            if (send_img_fun != null)
            {
                Global.MainWindow.NewCutScreen(send_img_fun);
            }
        }

        //办结
        private async void bjBtn_Click(object sender, RoutedEventArgs e)
        {
            // Captured so that opening another process during the awaits cannot change which
            // record is done.
            MessageCenterRecord current = record;
            if (current == null)
            {
                return;
            }
            MyMessageInputBoxResult input = new MyInputMessageBox("请输入办结说明", string.Empty).GetInputText();
            if (input.result != MessageBoxResult.OK)
            {
                return;
            }
            // On false nothing changes; on success the record is set to state 2 and handed to the
            // list.
            if (await Global.HttpClient.YwSpDone(ConfigManager.CurrentUserName, current.QuestionId, input.input_text))
            {
                current.QuestionState = 2;
                current.StateDesc = ShortProcess.GetStateDesc(2);
                PagesHelper.ExpShortWorkflowItemsView.AddNewMessageRecord(current);
            }
        }

        //退办：与列表的批量退办相同
        private async void tdBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageCenterRecord current = record;
            if (current == null)
            {
                return;
            }
            YwHttpRequestResult result = await Global.HttpClient.YwSpRefer(ConfigManager.CurrentUserName, new List<string>() { current.QuestionId });
            //无论成功与否都移除短流程，只保留服务器列出的退办失败的
            string failed = result.data ?? string.Empty;
            // Failed ids come as a ", "-separated string. For example, with data "a1, b2" and
            // current id "b2", the process is kept.
            if (result.status == 0 && failed.Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries).Contains(current.QuestionId))
            {
                return;
            }
            PagesHelper.ExpShortWorkflowItemsView.RemoveMessageRecord(current.QuestionId);
            // Also deleted from the local SQLite store.
            Global.SQLiteClient.YwShortProcessDelete(current.QuestionId);
        }

        //标记
        private void markBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageCenterRecord current = record;
            if (current == null)
            {
                return;
            }
            current.Questionmark = !current.Questionmark;
            // The new mark is written to the local store with YwShortProcessMark, and the button
            // text follows it.
            Global.SQLiteClient.YwShortProcessMark(current.QuestionId, current.Questionmark);
            markBtn.Content = current.Questionmark ? "取消标记" : "标记";
        }

        private void leftBtn_Clicked(object sender)
        {
            attachScroll.LineLeft();
        }

        private void rightBtn_Clicked(object sender)
        {
            attachScroll.LineRight();
        }
    }
}
