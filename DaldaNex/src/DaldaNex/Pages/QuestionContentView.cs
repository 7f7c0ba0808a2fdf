/*
 * Holds the shared part of the question detail pages: it shows one question's details, its group
 * messages and members, sends text and images to the question's group, and submits question
 * operations. ChangeChatAccount switches questions; it resets the message and member lists, fills
 * the detail control, lets the derived page adjust through OnQuestionChanged, then loads the 50
 * most recent stored messages and the member list. Outgoing messages are first saved locally and
 * added to MessageList, then sent as XMPP groupchat messages whose Id equals the MessageData ID.
 * UpdateSendStatus finds a message by that shared ID to apply its receipt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using agsXMPP;
using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;
using DaldaNex.BaseClass;
using DaldaNex.Helper;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 问题详情页（待接单、待分配、待处理、待结案、历史；提问端未办结、已办结）的共同部分：问题详情、
    /// 问题群里的消息、发送文字和图片、问题操作请求。派生页的 XAML 给出 question_detail 和 contentList，
    /// 能聊天的页再给出 MessageRichTextBox 和发送、图片、截图按钮
    /// </summary>
    public class QuestionContentView : Page
    {
        /// <summary>
        /// Group account of the shown question; it is both the room the messages are sent to and
        /// the key for local message storage.
        /// </summary>
        public string CurrentAccount { get; set; }
        public string Questionid { get; set; }
        public bool IsChatroom { get; set; }
        public ObservableCollection<MessageData> MessageList { get; private set; }

        /// <summary>
        /// 问题群成员
        /// </summary>
        public ObservableCollection<ChatroomMemberInfo> Members { get; private set; }

        /// <summary>
        /// 当前显示的问题
        /// </summary>
        protected MessageCenterRecord CurrentRecord;

        /// <summary>
        /// 问题详情里的升级、ITSM、好问题好回答是否可用
        /// </summary>
        protected bool IsOperateEnabled = true;

        public QuestionContentView()
        {
            MessageList = new ObservableCollection<MessageData>();
            Members = new ObservableCollection<ChatroomMemberInfo>();
            this.DataContext = this;
        }

        /// <summary>
        /// 显示另一个问题：问题详情、本地保存的问题消息（最近 50 条）和群成员
        /// </summary>
        public async Task ChangeChatAccount(MessageCenterRecord record)
        {
            // Returns early when the same question and account are already shown, so selecting the
            // same record again does not reload the lists.
            if (record == null || (record.QuestionId == Questionid && record.Account == CurrentAccount))
                return;
            CurrentRecord = record;
            Questionid = record.QuestionId;
            CurrentAccount = record.Account;
            // Questions are talked over in the question's group.
            IsChatroom = true;
            MessageList.Clear();
            Members.Clear();
            ((YwQuestionDetailControl)FindName("question_detail")).Init(Questionid, IsOperateEnabled);
            OnQuestionChanged(record);
            if (string.IsNullOrEmpty(CurrentAccount))
                return;

            // A null result from the store is treated as an empty history. The arguments 0 and 50
            // ask for the newest 50 records.
            List<MessageData> messages = await Global.SQLiteClient.YwGetMessageRecord(CurrentAccount, 0, 50) ?? new List<MessageData>();
            // The store gives the newest first.
            for (int i = messages.Count - 1; i >= 0; i--)
            {
                // Each loaded message takes this view's IsChatroom flag, so stored records display
                // as group messages.
                messages[i].IsChatroom = IsChatroom;
                MessageList.Add(messages[i]);
            }
            // Scrolls only after every message has been added, so the newest message is the one
            // brought into view.
            ScrollToEnd();
            await LoadChatroomMembers(CurrentAccount);
        }

        /// <summary>
        /// 派生页按问题设置自己的按钮
        /// </summary>
        protected virtual void OnQuestionChanged(MessageCenterRecord record)
        {
        }

        /// <summary>
        /// 收到或发出的一条消息加到列表末尾，已有的（同 ID）不再加；可在任何线程调用
        /// </summary>
        public void InsertMessage(MessageData data, bool ignoreAccount = false)
        {
            // Runs later on the UI thread, so the duplicate check and the add happen on the thread
            // that owns MessageList. The ignoreAccount argument is not read.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A message already in the list, for example one echoed back after this client
                // sent it, has the same ID and is skipped.
                if (data == null || MessageList.Any(d => d.ID == data.ID))
                    return;
                data.IsChatroom = IsChatroom;
                MessageList.Add(data);
                ScrollToEnd();
            }));
        }

        /// <summary>
        /// 发出消息的回执；已读的消息不再改状态
        /// </summary>
        public void UpdateSendStatus(string account, string id, MessageData.SendStatus status, string desc, string sendTime)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                MessageData msg = MessageList.FirstOrDefault(d => d.ID == id);
                // Receipts are applied only to outgoing messages; an ID that is not in the list is
                // ignored.
                if (msg == null || msg.Direction == MessageData.SendDirection.Incoming)
                    return;
                if (!string.IsNullOrEmpty(sendTime))
                    msg.SenderTime = sendTime;
                // Blocks a late receipt from turning a read message back into Sent or Failed. The
                // send time is still updated.
                if (msg.Status != MessageData.SendStatus.HasRead)
                {
                    msg.Status = status;
                    msg.StatusDescribe = desc;
                }
            }));
        }

        /// <summary>
        /// account 读到了 opTime：此前发给它的消息标为已读
        /// </summary>
        public void UpdateHasReadStatus(string account, string opTime)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Receipts for any other question are dropped, because MessageList holds only the
                // current question's messages.
                if (account != CurrentAccount)
                    return;
                // The string comparison works as a time comparison because SenderTime uses
                // "yyyy-MM-dd HH:mm:ss". For example, "2023-05-01 09:30:00" compares as not later
                // than an opTime of "2023-05-01 10:00:00", so that message is marked read.
                foreach (MessageData msg in MessageList.Where(d => d.Direction == MessageData.SendDirection.Outing
                    && string.Compare(d.SenderTime, opTime) <= 0))
                {
                    msg.Status = MessageData.SendStatus.HasRead;
                }
            }));
        }

        /// <summary>
        /// 重新取当前问题群的成员
        /// </summary>
        public async Task LoadChatroomMembers(string roomjid)
        {
            // Loads members only for the question now shown, which keeps the member list tied to
            // CurrentAccount.
            if (string.IsNullOrEmpty(roomjid) || roomjid != CurrentAccount)
                return;
            var arg = await HttpRequestMemberInfo.Call.RequestQueryChatroomMembers(roomjid);
            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The list is cleared even when the request fails, so on error or a non-zero
                // status the member list stays empty.
                Members.Clear();
                if (arg != null && arg.status == 0)
                {
                    foreach (ChatroomMemberInfo member in arg.MemberList)
                    {
                        Members.Add(member);
                    }
                }
            }));
        }

        /// <summary>
        /// 注销时清空
        /// </summary>
        public async Task UnInit()
        {
            MessageList.Clear();
            Members.Clear();
            CurrentRecord = null;
            CurrentAccount = string.Empty;
            Questionid = string.Empty;
        }

        /// <summary>
        /// 截图热键：截好的图片发到当前问题
        /// </summary>
        public OnSendScreenImg get_send_img_fun()
        {
            // Returns SendImage as a delegate. A screenshot taken later is sent to whichever
            // question is current at that time, not the one current when this was called.
            return SendImage;
        }

        /// <summary>
        /// 列表中的消息（如上传完的图片）换成新内容后发出
        /// </summary>
        public void SendMessageData(string id, string content)
        {
            // Does nothing when the message has already left the list, for example after a switch
            // to another question.
            MessageData data = MessageList.FirstOrDefault(d => d.ID == id);
            if (data == null)
                return;
            data.MessageContent = content;
            // The changed content is saved before sending, so the local record matches what was
            // sent under the same ID.
            Global.SQLiteClient.YwUpdateMessageRecord(CurrentAccount, data, false, true);
            SendToRoom(id, content);
        }

        #region 发送
        protected void send_Click(object sender, RoutedEventArgs e)
        {
            RichTextBox box = (RichTextBox)FindName("MessageRichTextBox");
            // Reads the whole document as plain text and trims it. Whitespace-only input is not
            // sent and the box keeps its content.
            string text = new TextRange(box.Document.ContentStart, box.Document.ContentEnd).Text.Trim();
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(CurrentAccount))
                return;
            // The box is cleared only after the checks pass, so text typed while no question is
            // open is kept.
            box.Document.Blocks.Clear();
            SendText(text);
        }

        protected void picBtn_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "图片|*.jpg;*.jpeg;*.png;*.bmp;*.gif";
            if (dialog.ShowDialog() == true)
            {
                SendImage(dialog.FileName);
            }
        }

        protected void sectionPicBtn_Click(object sender, RoutedEventArgs e)
        {
            // Hands SendImage to the main window's screen capture as the callback for the captured
            // image.
            Global.MainWindow.NewCutScreen(SendImage);
        }

        private void SendText(string text)
        {
            MessageData data = NewMessage(MessageData.ClientMessageType.NormalText, text);
            Global.SQLiteClient.YwAddMessageRecord(CurrentAccount, data);
            InsertMessage(data);
            // The body is built by MessageHelper around the text and question ID. It reuses
            // data.ID so later receipts can find this message.
            SendToRoom(data.ID, MessageHelper.CreateYmTxtMsg(text, Questionid));
        }

        /// <summary>
        /// 图片消息先以本地文件显示，NormalImageUIControl 上传后经 MessageHelper.SendMessage 发出
        /// </summary>
        private void SendImage(string img_path)
        {
            // Unlike SendText, this does not call SendToRoom; the image is sent only after upload.
            if (string.IsNullOrEmpty(CurrentAccount) || string.IsNullOrEmpty(img_path))
                return;
            MessageData data = NewMessage(MessageData.ClientMessageType.Picture, img_path);
            Global.SQLiteClient.YwAddMessageRecord(CurrentAccount, data);
            InsertMessage(data);
        }

        private MessageData NewMessage(MessageData.ClientMessageType type, string content)
        {
            // Status starts as Unknown until a receipt arrives. SenderTime uses a sortable format
            // that UpdateHasReadStatus depends on.
            return new MessageData()
            {
                ID = UtilityHelper.GenerateUUid(),
                Direction = MessageData.SendDirection.Outing,
                MessageType = type,
                MessageContent = content,
                IsChatroom = IsChatroom,
                SendAccount = CurrentAccount,
                MemberAccount = ConfigManager.CurrentUserName,
                SenderName = ConfigManager.CurrentNickName,
                ToAccount = CurrentAccount,
                SenderTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                Status = MessageData.SendStatus.Unknown,
                StatusDescribe = "",
                QuestionId = Questionid
            };
        }

        private void SendToRoom(string id, string body)
        {
            Message message = new Message();
            message.Id = id;
            // The sender is the room JID with a resource built from the user name and ResourceKey,
            // joined by "_".
            message.From = new Jid(CurrentAccount + "/" + ConfigManager.CurrentUserName + "_" + ConfigManager.ResourceKey);
            message.To = new Jid(CurrentAccount);
            message.Body = body;
            // Adds an extra "x" child element in the jabber:x:oncon_devicetype namespace with
            // value "2".
            Element child = new Element("x", "", "jabber:x:oncon_devicetype");
            child.SetAttribute("value", "2");
            message.AddChild(child);
            // Sent as groupchat, so it goes to the question's room rather than to one person.
            message.Type = MessageType.groupchat;
            Global.XMPPClient.SendMessage(message);
        }

        private void ScrollToEnd()
        {
            ListBox list = (ListBox)FindName("contentList");
            // With an empty list there is nothing to scroll to.
            if (list.Items.Count > 0)
            {
                list.ScrollIntoView(list.Items[list.Items.Count - 1]);
            }
        }
        #endregion

        #region 问题操作
        protected QuestionOperationArgs NewOperation(YwOperationType type)
        {
            return new QuestionOperationArgs()
            {
                QuestionId = Questionid,
                QuestionOperateType = GlobalFunction.GetOperateType(type),
                QuestionDispather = ConfigManager.CurrentUserName,
                QuestionCreator = CurrentRecord != null ? CurrentRecord.QuestionCname : null
            };
        }

        /// <summary>
        /// 提交问题操作；失败时在主页提示栏显示原因
        /// </summary>
        protected bool CommitOperation(QuestionOperationArgs args)
        {
            if (string.IsNullOrEmpty(Questionid))
                return false;
            // This call is synchronous and blocks the UI thread until the server answers. Status 0
            // means success; any other status shows result.desc.
            YwQuestionOpResult result = HttpWebQuestionOperation.Call.CommitQuestionOperation(args);
            if (result.status != 0)
            {
                Global.MainPage.ShowTips(result.desc);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 操作理由；取消时为 null
        /// </summary>
        protected string InputReason(string title)
        {
            MyMessageInputBoxResult result = new MyInputMessageBox(title, "").GetInputText();
            // Null means cancel, while an empty string means OK with no text, so callers can tell
            // the two apart.
            return result.result == MessageBoxResult.OK ? result.input_text : null;
        }

        /// <summary>
        /// 选人后对当前问题做 type 操作（分派、转派、传阅），结果交给 done
        /// </summary>
        protected void SelectMembers(YwOperationType type, string title, OnYwQuestionOpDoneHandle done)
        {
            if (CurrentRecord == null)
                return;
            YwSelectMemberWindow window = new YwSelectMemberWindow();
            window.Owner = Global.MainWindow;
            window.QuestionList = new List<MessageCenterRecord>() { CurrentRecord };
            window.Operate_Type = type;
            window.Title = title;
            // The handler is attached before the modal ShowDialog, because the window raises its
            // result while it is still open.
            window.OnYwQuestionOpDone += done;
            window.ShowDialog();
        }

        /// <summary>
        /// 本地标记（待处理、待结案列表按它筛选）
        /// </summary>
        protected void ToggleMark()
        {
            if (CurrentRecord == null)
                return;
            // Flips the flag in memory first, then saves the new value locally under the current
            // question ID.
            CurrentRecord.Questionmark = !CurrentRecord.Questionmark;
            Global.SQLiteClient.YwMarkQuestion(Questionid, CurrentRecord.Questionmark);
        }
        #endregion
    }
}
