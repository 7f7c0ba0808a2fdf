/*
 * Manages the message list of an expert chat page: it adds incoming and history messages, applies
 * send and read status changes, and sends text messages over XMPP. The update methods queue their
 * list work on the page's Dispatcher with BeginInvoke, so their Task results return before that UI
 * work has run. Several of them lock MessageList while they search or change it. Sending builds an
 * agsXMPP Message and a matching MessageData with the same generated ID, stores the record in
 * SQLite, shows it and then sends the stanza; later calls find the entry again by that ID. Chat
 * rooms and one-to-one chats differ only in From, To, account fields and the message type.
 */
using agsXMPP.protocol.client;
using DaldaNex.Helper;
using log4net;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace DaldaNex
{
    public partial class ExpFindExpertContentView : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Adds one MessageData to MessageList on the UI thread, then adjusts scrolling and the
        /// load-more state. The sender name is filled in before queuing when it is empty or just
        /// equals the member account. The result is always true, even when the queued work later
        /// skips a duplicate or an exception is swallowed, so callers cannot learn from it whether
        /// the item was added.
        /// </summary>
        internal async Task<bool> AddNewMessage(MessageData data, bool isHistory, int index, bool isScroll)
        {
            bool flag;
            try
            {
                data.IsChatroom = this.IsChatroom;
                if (string.IsNullOrEmpty(data.SenderName) || data.MemberAccount == data.SenderName)
                {
                    data.SenderName = MessageHelper.GetPersonDepartment(data.MemberAccount);
                }
                MessageHelper.UpDateMessageDataByType(data);
                // DispatcherPriority.Send runs this ahead of other queued dispatcher work, but the
                // method itself does not wait for it to finish.
                this.Dispatcher.BeginInvoke(new ThreadStart(delegate
                {
                    lock (this.MessageList)
                    {
                        MessageData existing = null;
                        try
                        {
                            // Any exception from the search is treated as no match, so the message
                            // is then added.
                            existing = this.MessageList.FirstOrDefault((MessageData d) => d.ID == data.ID);
                        }
                        catch (Exception)
                        {
                            existing = null;
                        }

                        if (existing != null)
                        {
                            // A duplicate ID leaves the whole delegate, so no layout, scroll or
                            // CanLoadMore update happens either.
                            return;
                        }

                        // Live messages keep the list short. With 51 items the first is removed
                        // before the new one goes in, so the count stays at 51. History loads are
                        // never trimmed.
                        if (this.MessageList.Count > 50 && !isHistory)
                        {
                            this.MessageList.RemoveAt(0);
                        }

                        // Index -1 appends at the end. Any other value inserts at that position,
                        // counted after any trim above.
                        if (index == -1)
                        {
                            this.MessageList.Add(data);
                        }
                        else
                        {
                            this.MessageList.Insert(index, data);
                        }
                    }

                    // Layout is updated first so that the new item exists in contentList before
                    // any scrolling.
                    this.contentList.UpdateLayout();
                    if (isScroll)
                    {
                        this.scrolltoEnd();
                    }
                    else
                    {
                        this.contentList.UpdateLayout();
                        // Scrolls to the item just after the inserted one. With index -1 this is
                        // Items[0], the top. When no item follows the inserted one, no scroll is
                        // made.
                        if (index + 1 < this.contentList.Items.Count)
                        {
                            this.contentList.ScrollIntoView(this.contentList.Items[index + 1]);
                        }
                    }

                    // Load-more stays on while fewer items are listed than TotalCount. The loading
                    // grid is collapsed in both branches.
                    if (this.MessageList.Count >= this.TotalCount)
                    {
                        this.CanLoadMore = false;
                        this.loadingGrid.Height = 0.0;
                    }
                    else
                    {
                        this.CanLoadMore = true;
                        this.loadingGrid.Height = 0.0;
                    }
                }), DispatcherPriority.Send, new object[0]);
            }
            catch (Exception)
            {
            }

            flag = true;
            return flag;
        }

        /// <summary>
        /// Applies a send status to an outgoing message found by ID, on the UI thread. Calls for an
        /// account other than the open conversation return false at once. A message that is already
        /// HasRead keeps that status, so a later status report cannot replace it.
        /// </summary>
        internal async Task<bool> AddNewMessage(string account, string ID, MessageData.SendStatus Status, string desc, string sendTime)
        {
            bool flag = true;
            try
            {
                if (account != this.CurrentAccount)
                {
                    return false;
                }

                this.Dispatcher.BeginInvoke(new ThreadStart(delegate
                {
                    lock (this.MessageList)
                    {
                        MessageData messageData = null;
                        try
                        {
                            // If an item checked before the match has a null ID, Equals throws and
                            // the catch treats the search as no match.
                            messageData = this.MessageList.FirstOrDefault((MessageData d1) => d1.ID.Equals(ID));
                        }
                        catch (Exception)
                        {
                            messageData = null;
                        }

                        if (messageData != null)
                        {
                            // Status reports apply only to messages this client sent; incoming
                            // ones are left unchanged.
                            if (messageData.Direction == MessageData.SendDirection.Incoming)
                            {
                                return;
                            }

                            // An empty sendTime keeps the stored timestamp.
                            if (!string.IsNullOrEmpty(sendTime))
                            {
                                messageData.SenderTime = sendTime;
                            }

                            if (messageData.Status != MessageData.SendStatus.HasRead)
                            {
                                messageData.Status = Status;
                                messageData.StatusDescribe = desc;
                            }
                            else
                            {
                                flag = false;
                            }
                        }
                    }
                }), new object[0]);
            }
            catch (Exception)
            {
            }

            return flag;
        }

        /// <summary>
        /// Marks as read every outgoing message whose SenderTime is at or before time, for the open
        /// conversation only. It relies on SenderTime strings in the fixed "yyyy-MM-dd HH:mm:ss"
        /// form used when sending. Those fields are zero-padded and run from largest to smallest,
        /// so comparing the strings follows time order: "... 09:05:00" sorts before "... 10:00:00"
        /// because '0' precedes '1'.
        /// </summary>
        internal async Task<bool> DealReadMessageList(string account, string time)
        {
            bool flag = true;
            try
            {
                if (account != this.CurrentAccount)
                {
                    return false;
                }

                this.Dispatcher.BeginInvoke(new ThreadStart(delegate
                {
                    foreach (MessageData messageData in this.MessageList)
                    {
                        if (messageData != null)
                        {
                            if (messageData.SenderTime.CompareTo(time) <= 0 && messageData.Direction != MessageData.SendDirection.Incoming)
                            {
                                messageData.Status = MessageData.SendStatus.HasRead;
                                // The description is set together with the status so the shown
                                // text matches HasRead.
                                messageData.StatusDescribe = "已读";
                            }
                            else
                            {
                                flag = false;
                            }
                        }
                    }
                }), new object[0]);
            }
            catch (Exception)
            {
            }

            return flag;
        }

        /// <summary>
        /// Queues RefreshMessagesOnUi on the dispatcher. True means only that queuing did not
        /// throw, not that the refresh has run.
        /// </summary>
        internal async Task<bool> RefreshMessages()
        {
            try
            {
                this.Dispatcher.BeginInvoke(new ThreadStart(this.RefreshMessagesOnUi), new object[0]);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces the content of a message already in MessageList, stores it, and sends it again
        /// under its original ID. Nothing happens while the XMPP client is disconnected or when no
        /// message with that ID is listed.
        /// </summary>
        public async Task AddMessageRecord(string id, string content)
        {
            if (!Global.XMPPClient.IsConnected)
            {
                return;
            }

            MessageData md = null;
            lock (this.MessageList)
            {
                try
                {
                    md = this.MessageList.FirstOrDefault((MessageData d) => d.ID == id);
                }
                catch (Exception)
                {
                    md = null;
                }
            }

            if (md == null)
            {
                return;
            }

            // SendAccount is read here, before it is overwritten below, so the SQLite update uses
            // the value the message had before this call.
            string account = md.SendAccount;
            md.MessageContent = content;
            md.IsChatroom = this.IsChatroom;
            await Global.SQLiteClient.UpdateMessageRecord(account, md, false, true);
            // After storing, SendAccount is set the same way new outgoing messages set it: the
            // room account in a chat room, the current user otherwise.
            md.SendAccount = (this.IsChatroom ? this.CurrentAccount : ConfigManager.CurrentUserName);
            Message message = new Message();
            message.Id = id;
            // In a room, From is the room JID with a resource made of the user name, an underscore
            // and ResourceKey, and To is the bare room. One-to-one chats use user@IM_Server and
            // account@IM_Server.
            if (this.IsChatroom)
            {
                message.From = new agsXMPP.Jid(this.CurrentAccount + "/" + ConfigManager.CurrentUserName + "_" + ConfigManager.ResourceKey);
                message.To = new agsXMPP.Jid(this.CurrentAccount);
            }
            else
            {
                message.From = new agsXMPP.Jid(ConfigManager.CurrentUserName + "@" + Global.XMPPClient.IM_Server);
                message.To = new agsXMPP.Jid(this.CurrentAccount + "@" + Global.XMPPClient.IM_Server);
            }
            message.Body = content;
            // Every outgoing stanza in this page carries this x element with value "2", as the two
            // send paths below do too.
            agsXMPP.Xml.Dom.Element child = new agsXMPP.Xml.Dom.Element("x", "", "jabber:x:oncon_devicetype");
            child.SetAttribute("value", "2");
            message.AddChild(child);
            message.Type = MessageType.chat;
            if (this.IsChatroom)
            {
                message.Type = MessageType.groupchat;
            }
            Global.XMPPClient.SendMessage(message);
        }

        /// <summary>
        /// Sends text as a new message. The rich text box is cleared first, so if a later step
        /// throws, the text is not restored and only a log entry is written. The steps run in
        /// order: the conversation summary is updated, the record is stored, the item is shown with
        /// status Unknown, and then the stanza is sent. The status overload of AddNewMessage can
        /// later replace Unknown when it is given this id.
        /// </summary>
        public async Task SendTextMessage(string text)
        {
            try
            {
                this.MessageRichTextBox.Document.Blocks.Clear();
                // DealReadMessageList compares this value as text, so it must keep fixed-width
                // fields ordered from largest to smallest.
                string sendTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                string id = this.GenerateUUid();
                Message message = new Message();
                message.Id = id;
                message.From = new agsXMPP.Jid(ConfigManager.CurrentUserName + "@" + Global.XMPPClient.IM_Server);
                if (this.IsChatroom)
                {
                    message.From = new agsXMPP.Jid(this.CurrentAccount + "/" + ConfigManager.CurrentUserName + "_" + ConfigManager.ResourceKey);
                }
                message.To = new agsXMPP.Jid(this.CurrentAccount + "@" + Global.XMPPClient.IM_Server);
                if (this.IsChatroom)
                {
                    message.To = new agsXMPP.Jid(this.CurrentAccount);
                }
                message.Body = text;
                agsXMPP.Xml.Dom.Element child = new agsXMPP.Xml.Dom.Element("x", "", "jabber:x:oncon_devicetype");
                child.SetAttribute("value", "2");
                message.AddChild(child);
                message.Type = MessageType.chat;
                if (this.IsChatroom)
                {
                    message.Type = MessageType.groupchat;
                }
                MessageData md = new MessageData();
                md.Direction = MessageData.SendDirection.Outing;
                md.ID = id;
                md.MessageContent = text;
                md.IsChatroom = this.IsChatroom;
                md.MessageType = MessageData.ClientMessageType.NormalText;
                // In a room the record belongs to the room account, while MemberAccount still
                // names the sending user.
                md.SendAccount = (this.IsChatroom ? this.CurrentAccount : ConfigManager.CurrentUserName);
                md.MemberAccount = ConfigManager.CurrentUserName;
                md.SenderName = ConfigManager.CurrentNickName;
                md.ToAccount = message.To.Bare;
                md.SenderTime = sendTime;
                md.Status = MessageData.SendStatus.Unknown;
                md.StatusDescribe = "";
                MessageCenterRecord sMessageCenterRecord = new MessageCenterRecord();
                sMessageCenterRecord.Account = this.CurrentAccount;
                sMessageCenterRecord.Name = this._nameText;
                sMessageCenterRecord.LastMessage = text;
                sMessageCenterRecord.CreateTime = md.SenderTime;
                // AccountType is 0 for a one-to-one chat and 1 for a room.
                sMessageCenterRecord.AccountType = 0;
                sMessageCenterRecord.UnReadCount = 0;
                if (this.IsChatroom)
                {
                    sMessageCenterRecord.AccountType = 1;
                }
                sMessageCenterRecord.QuestionState = this.expert.QuestionState;
                Global.SQLiteClient.UpdateMessageCenterRecord(sMessageCenterRecord, false);
                // The conversation list page is updated only when it exists.
                bool flag = PagesHelper.ExpFindExpertItemsView != null;
                if (flag)
                {
                    await PagesHelper.ExpFindExpertItemsView.AddNewMessageRecord(sMessageCenterRecord);
                }

                await Global.SQLiteClient.AddMessageRecord(this.CurrentAccount, md);
                this.InsertMessage(md, false, -1, true);
                Global.XMPPClient.SendMessage(message);
                this.scrolltoEnd();
            }
            catch (Exception ex)
            {
                Global.Log.Error("send message failed,the reason is:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Sends the input box text as a text message by the same steps as SendTextMessage. Here
        /// the conversation record sets no QuestionState, and the SQLite write is not awaited.
        /// </summary>
        private async Task SendMsg_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string _InputText = this.input.Text;
                // Only one trailing line break is removed. "hi\r\n" (length 4) becomes
                // Substring(0, 2) = "hi", while "hi\r\n\r\n" keeps one "\r\n".
                bool flag = _InputText.EndsWith("\r\n");
                if (flag)
                {
                    _InputText = _InputText.Substring(0, _InputText.Length - 2);
                }

                // The box is cleared and refocused before the blank check, so a blank entry is
                // discarded as well.
                this.input.Text = "";
                this.input.Focus();
                // Trim is used only for this check. A non-blank message is sent with its spaces as
                // typed, apart from the removed line break.
                if (string.IsNullOrEmpty(_InputText.Trim()))
                {
                    // A blank entry opens the popup, which is then handed to PopupClose.
                    this.popup.IsOpen = true;
                    this.PopupClose();
                }
                else
                {
                    string sendTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    string id = this.GenerateUUid();
                    Message message = new Message();
                    message.Id = id;
                    message.From = new agsXMPP.Jid(ConfigManager.CurrentUserName + "@" + Global.XMPPClient.IM_Server);
                    if (this.IsChatroom)
                    {
                        message.From = new agsXMPP.Jid(this.CurrentAccount + "/" + ConfigManager.CurrentUserName + "_" + ConfigManager.ResourceKey);
                    }
                    message.To = new agsXMPP.Jid(this.CurrentAccount + "@" + Global.XMPPClient.IM_Server);
                    if (this.IsChatroom)
                    {
                        message.To = new agsXMPP.Jid(this.CurrentAccount);
                    }
                    message.Body = _InputText;
                    agsXMPP.Xml.Dom.Element child = new agsXMPP.Xml.Dom.Element("x", "", "jabber:x:oncon_devicetype");
                    child.SetAttribute("value", "2");
                    message.AddChild(child);
                    message.Type = MessageType.chat;
                    if (this.IsChatroom)
                    {
                        message.Type = MessageType.groupchat;
                    }
                    MessageData md = new MessageData();
                    md.Direction = MessageData.SendDirection.Outing;
                    md.ID = id;
                    md.MessageContent = _InputText;
                    md.IsChatroom = this.IsChatroom;
                    md.MessageType = MessageData.ClientMessageType.NormalText;
                    md.SendAccount = (this.IsChatroom ? this.CurrentAccount : ConfigManager.CurrentUserName);
                    md.MemberAccount = ConfigManager.CurrentUserName;
                    md.SenderName = ConfigManager.CurrentNickName;
                    md.ToAccount = message.To.Bare;
                    md.SenderTime = sendTime;
                    md.Status = MessageData.SendStatus.Unknown;
                    md.StatusDescribe = "";
                    MessageCenterRecord sMessageCenterRecord = new MessageCenterRecord();
                    sMessageCenterRecord.Account = this.CurrentAccount;
                    sMessageCenterRecord.Name = this._nameText;
                    sMessageCenterRecord.LastMessage = _InputText;
                    sMessageCenterRecord.CreateTime = md.SenderTime;
                    sMessageCenterRecord.AccountType = 0;
                    sMessageCenterRecord.UnReadCount = 0;
                    if (this.IsChatroom)
                    {
                        sMessageCenterRecord.AccountType = 1;
                    }
                    Global.SQLiteClient.UpdateMessageCenterRecord(sMessageCenterRecord, false);
                    if (PagesHelper.ExpFindExpertItemsView != null)
                    {
                        await PagesHelper.ExpFindExpertItemsView.AddNewMessageRecord(sMessageCenterRecord);
                    }

                    Global.SQLiteClient.AddMessageRecord(this.CurrentAccount, md);
                    // The item is shown before the stanza is sent, so it stays in the list even if
                    // SendMessage throws; the catch below only logs.
                    this.InsertMessage(md, false, -1, true);
                    Global.XMPPClient.SendMessage(message);
                    this.scrolltoEnd();
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("send message failed,the reason is:" + ex.Message.ToString());
            }
        }
    }
}
