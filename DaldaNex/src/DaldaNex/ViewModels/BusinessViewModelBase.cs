/*
 * Backs a WPF chat view for one business conversation, either a chatroom or a one-to-one chat
 * depending on IsChatroom. Outgoing messages are built as MessageData, saved through
 * Global.SQLiteClient, shown through InsertMessage and, for text, sent over XMPP through
 * Global.XMPPClient. ChatMessageList is the shared transcript: it is changed on the dispatcher
 * thread and locked while messages are looked up or added by ID. Status reports, resends and
 * paging of older history all work on entries in that list. The member list is loaded over HTTP,
 * and subclasses hook in through SetMemberRight, RemoveMembers and OnSelectionChanged.
 */
using System;
using System.Threading.Tasks;
using DaldaNex.BaseClass;
using DaldaNex.DataModel;
using DaldaNex.Helper;
using System.Collections.ObjectModel;
using agsXMPP.protocol.client;
using agsXMPP;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Windows;
using agsXMPP.Xml.Dom;

namespace DaldaNex.ViewModels
{
    /// <summary>
    /// Base view-model whose IsChatroom flag decides the XMPP message type, the From/To addresses
    /// and which account is stored as SendAccount on outgoing messages.
    /// </summary>
    public class BusinessViewModelBase:ViewModelBase
    {
        string loadingText;
        string txtAll = "全选";
        /// <summary>
        /// Page size, the number of history rows each LoadMoreChatMsg call asks the database for.
        /// </summary>
        public int ChatMessageCount = 50;
        bool canLoadMoreMessages;
        /// <summary>
        /// Set from outside; LoadMoreChatMsg compares it with the number of loaded messages to
        /// decide CanLoadMoreMessages.
        /// </summary>
        public int TotalChatMessageCount;
        ObservableCollection<MessageData> chatMessageList = new ObservableCollection<MessageData>();
        ObservableCollection<QuestionMember> questionMemberList = new ObservableCollection<QuestionMember>();
        ObservableCollection<ExpressionDetail> expressionCollection = new ObservableCollection<ExpressionDetail>();
        ObservableCollection<StandardMessageDetail> standardMessageCollection = new ObservableCollection<StandardMessageDetail>();
        int memberCount;
        string memberCountString;
        /// <summary>
        /// Static cache shared by all instances, so the supported-function check is done once per
        /// process rather than once per view.
        /// </summary>
        static bool isJXAreaChecked;
        static bool isJXAreaSupported;
        public BusinessViewModelBase()
        {
            // New instances start in chatroom mode until a caller switches them to one-to-one.
            IsChatroom = true;
        }
        public string LoadingText
        {
            get
            {
                return loadingText;
            }
            set
            {
                // Raises a change notification only when the text actually changes.
                if (loadingText != value)
                {
                    loadingText = value;
                    ReportPropertyChanged("LoadingText");
                }
            }
        }
        public bool CanLoadMoreMessages
        {
            get
            {
                return canLoadMoreMessages;
            }
            set
            {
                if (canLoadMoreMessages != value)
                {

                    canLoadMoreMessages = value;
                    ReportPropertyChanged("CanLoadMoreMessages");
                }
            }
        }
        public string TxtAll
        {
            get { return txtAll; }
            set
            {
                // Unlike LoadingText, this raises a notification even when the value is unchanged.
                txtAll = value;
                ReportPropertyChanged("TxtAll");
            }
        }
        public int MemberCount
        {
            get
            {
                return memberCount;
            }
            set
            {
                memberCount = value;
                ReportPropertyChanged("MemberCount");
            }
        }
        public string MemberCountString
        {
            get
            {
                return memberCountString;
            }
            set
            {
                memberCountString = value;
                ReportPropertyChanged("MemberCountString");
            }
        }
        public bool IsChatroom { get; set; }
        
        public int SelectedItemIndex { get; set; }
        /// <summary>
        /// The setter raises no change notification, so a replaced list is not seen by existing
        /// bindings; the list instance is also the object locked around every lookup and insert.
        /// </summary>
        public ObservableCollection<MessageData> ChatMessageList
        {
            get { return chatMessageList; }
            set
            {
                chatMessageList = value;
            }
        }
        private BusinessInfo selectItem { get; set; }
        public BusinessInfo SelectedItem
        {
            get
            {
                return selectItem;
            }
            set
            {
                if (selectItem != value)
                {
                    selectItem = value;
                    ReportPropertyChanged("SelectedItem");
                }
            }
        }

        /// <summary>
        /// Sends the content again under an existing message ID: it finds the message, updates its
        /// content and database row, then builds the XMPP stanza. An unknown id, or an exception
        /// during the lookup, makes the method return without doing anything.
        /// </summary>
        public void SendMessageData(string id,string content)
        {
            MessageData msgdata = null; 
            lock (ChatMessageList)
            {
                try
                {
                    msgdata = ChatMessageList.FirstOrDefault(d=>d.ID == id);
                }
                catch (Exception ex)
                {
                    msgdata = null;
                }
            }
            if (msgdata == null)
                return;
            string toAccount = msgdata.ToAccount;
            msgdata.MessageContent = content;
            msgdata.IsChatroom = IsChatroom;
            Global.SQLiteClient.UpdateMessageRecord(toAccount, msgdata, false, true);
            msgdata.SendAccount = ConfigManager.CurrentUserName;
            agsXMPP.protocol.client.Message message = new agsXMPP.protocol.client.Message();
            message.Id = id;
            message.From = new Jid(msgdata.SendAccount + "@" + Global.XMPPClient.IM_Server);
            // A ToAccount without '@' is a bare user name and gets the IM server domain appended
            // ("u1" becomes "u1@server"); an account that already has '@' is used unchanged.
            if(msgdata.ToAccount.IndexOf("@") < 0)
                message.To = new Jid(msgdata.ToAccount + "@" + Global.XMPPClient.IM_Server);
            else
                message.To = new Jid(msgdata.ToAccount);
            message.Body = content;
            // Both XMPP send paths in this class attach this custom x element with value "2".
            Element typeElement = new Element("x", "", "jabber:x:oncon_devicetype");
            typeElement.SetAttribute("value", "2");
            message.AddChild(typeElement);
            // Defaults to chat and switches to groupchat in chatroom mode.
            message.Type = agsXMPP.protocol.client.MessageType.chat;
            if (IsChatroom)
                message.Type = agsXMPP.protocol.client.MessageType.groupchat;
            Global.XMPPClient.SendMessage(message);
        }

        /// <summary>
        /// Updates the status of a shown message when the report belongs to the open conversation
        /// (account equals currentAccount); otherwise it returns false. The update is queued with
        /// BeginInvoke, so the method returns before the dispatcher runs it.
        /// </summary>
        public async Task<bool> UpdateSendStatus(string account,string currentAccount,MessageData msgdata,string sendTime = "")
        {
            var ret = true;
            if (account == currentAccount)
            {
                ret = true;
                try
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        MessageData localMsg = null;
                        lock (ChatMessageList)
                        {
                            try
                            {
                                localMsg = ChatMessageList.FirstOrDefault(d => d.ID.Equals(msgdata.ID));
                            }
                            catch (Exception ex)
                            {
                                localMsg = null;
                            }
                            if (localMsg != null)
                            {
                                // Received messages are never given send-status updates.
                                if (localMsg.Direction == MessageData.SendDirection.Incoming)
                                    return;
                                if (!string.IsNullOrEmpty(sendTime))
                                    localMsg.SenderTime = sendTime;
                                // Once a message has reached HasRead, later status reports do not
                                // change its status, so it cannot move back to an earlier state.
                                if (localMsg.Status != MessageData.SendStatus.HasRead)
                                {
                                    localMsg.Status = msgdata.Status;
                                    localMsg.StatusDescribe = msgdata.StatusDescribe;
                                }
                                else
                                    ret = false;
                            }
                        }
                    }));
                }
                catch
                { }
            }
            else
                ret = false;
            return ret;
        }
        /// <summary>
        /// Sets the chat mode on the message and normalizes it through MessageHelper, then queues
        /// the list change at Send priority. index -1 appends; any other index inserts at that
        /// position. Exceptions raised inside the queued work are not caught by this try, and the
        /// result is true in every case.
        /// </summary>
        public async Task<bool> InsertMessage(MessageData data, int index = -1)
        {
            try
            {
                data.IsChatroom = IsChatroom;
                MessageHelper.UpDateMessageDataByType(data);
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    MessageData localMsg = null;
                    lock (ChatMessageList)
                    {
                        localMsg = ChatMessageList.FirstOrDefault(d => d.ID == data.ID);
                        // A message whose ID is already listed is skipped, and ScrollToEnd is then
                        // not raised.
                        if (localMsg != null)
                            return;
                        if (index == -1)
                            ChatMessageList.Add(data);
                        else
                            ChatMessageList.Insert(index, data);
                    }
                    // No property in this class is named ScrollToEnd; the notification only tells
                    // listeners that a message was added.
                    this.ReportPropertyChanged("ScrollToEnd");
                }), DispatcherPriority.Send);
            }
            catch (Exception ex)
            {
                Global.Log.Error("圈子 加入聊天信息异常: " + ex.Message.ToString());
            }
            return true;
        }
        /// <summary>
        /// Uses a synchronous Invoke so the answer is ready when the method returns; the calling
        /// thread blocks until the dispatcher runs the check.
        /// </summary>
        public bool IsDuplicateChatMessage(MessageData data)
        {
            bool isDuplicate = false;
            Dispatcher.Invoke((Action)(() =>
            {
                var localMsg = ChatMessageList.FirstOrDefault(d => d.ID == data.ID);
                isDuplicate = localMsg != null;
            }));
            return isDuplicate;
        }
        /// <summary>
        /// An empty group account is ignored. Otherwise MessageHelper builds the message and it is
        /// inserted locally without awaiting.
        /// </summary>
        public void InsertExpression(string name, string desc, string groupAccount)
        {
            if (string.IsNullOrEmpty(groupAccount))
                return;
            MessageData msg = MessageHelper.SendExpression(name, desc, IsChatroom, groupAccount);
            InsertMessage(msg);
        }
        /// <summary>
        /// Creates a picture message record, saves it and shows it; no XMPP stanza is sent here.
        /// The send time is local time in yyyy-MM-dd HH:mm:ss form.
        /// </summary>
        public void SendImg(string fileName, string groupAccount)
        {
            if (string.IsNullOrEmpty(groupAccount))
                return;
            string sendTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string id = UtilityHelper.GenerateUUid();
            MessageData mdata = new MessageData();
            mdata.Direction = MessageData.SendDirection.Outing;
            mdata.ID = id;
            mdata.MessageContent = fileName;
            mdata.MessageType = MessageData.ClientMessageType.Picture;
            // In a chatroom the group account is stored as sender, and the status starts at
            // HasReceived instead of Unknown.
            mdata.SendAccount = IsChatroom ? groupAccount : ConfigManager.CurrentUserName;
            mdata.MemberAccount = ConfigManager.CurrentUserName;
            mdata.SenderName = ConfigManager.CurrentNickName;
            mdata.SenderTime = sendTime;
            mdata.Status = MessageData.SendStatus.Unknown;
            if (IsChatroom)
                mdata.Status = MessageData.SendStatus.HasReceived;
            mdata.StatusDescribe = "";
            mdata.ToAccount = groupAccount;
            Global.SQLiteClient.AddMessageRecord(groupAccount, mdata);
            InsertMessage(mdata);
        }
        /// <summary>
        /// Follows the same steps as SendImg but with the SendFile message type.
        /// </summary>
        public void SendFile(string fileName, string groupAccount)
        {
            if (string.IsNullOrEmpty(groupAccount))
                return;
            string sendTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string id = UtilityHelper.GenerateUUid();
            MessageData mdata = new MessageData();
            mdata.Direction = MessageData.SendDirection.Outing;
            mdata.ID = id;
            mdata.MessageContent = fileName;
            mdata.MessageType = MessageData.ClientMessageType.SendFile;
            mdata.SendAccount = IsChatroom ? groupAccount : ConfigManager.CurrentUserName;
            mdata.MemberAccount = ConfigManager.CurrentUserName;
            mdata.SenderName = ConfigManager.CurrentNickName;
            mdata.SenderTime = sendTime;
            mdata.Status = MessageData.SendStatus.Unknown;
            if (IsChatroom)
                mdata.Status = MessageData.SendStatus.HasReceived;
            mdata.StatusDescribe = "";
            mdata.ToAccount = groupAccount;
            Global.SQLiteClient.AddMessageRecord(groupAccount, mdata);
            InsertMessage(mdata);
        }
        /// <summary>
        /// Sends plain text: it builds the stanza and the matching MessageData under one generated
        /// ID, saves and shows the message, then sends it. This order puts the message in the list
        /// before any status report for that ID can arrive. Exceptions are logged, not rethrown.
        /// </summary>
        public async Task SendRichText(string text,string groupAccount)
        {
            try
            {
                if (string.IsNullOrEmpty(groupAccount))
                    return;
                string account = groupAccount;
                string sendTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                string id = UtilityHelper.GenerateUUid();
                agsXMPP.protocol.client.Message message = new agsXMPP.protocol.client.Message();
                message.Id = id;
                message.From = new Jid(ConfigManager.CurrentUserName + "@" + Global.XMPPClient.IM_Server);
                // In a chatroom the sender is the room plus a resource; for example account "g1",
                // user "u1" and resource key "r" give "g1/u1_r".
                if (IsChatroom)
                    message.From = new Jid(account + "/" + ConfigManager.CurrentUserName + "_" + ConfigManager.ResourceKey);
                message.To = new Jid(account + "@" + Global.XMPPClient.IM_Server);
                // A chatroom account is already a full room address, so the server domain is
                // appended only for one-to-one chats.
                if (IsChatroom)
                    message.To = new Jid(account);
                message.Body = text;
                Element typeElement = new Element("x", "", "jabber:x:oncon_devicetype");
                typeElement.SetAttribute("value", "2");
                message.AddChild(typeElement);
                message.Type = agsXMPP.protocol.client.MessageType.chat;
                if (IsChatroom)
                    message.Type = agsXMPP.protocol.client.MessageType.groupchat;
                MessageData mdata = new MessageData();
                mdata.Direction = MessageData.SendDirection.Outing;
                mdata.ID = id;
                mdata.MessageContent = text;
                mdata.IsChatroom = IsChatroom;
                mdata.MessageType = MessageData.ClientMessageType.NormalText;
                mdata.SendAccount = IsChatroom ? account : ConfigManager.CurrentUserName;
                mdata.MemberAccount = ConfigManager.CurrentUserName;
                mdata.SenderName = ConfigManager.CurrentNickName;
                // The stored recipient is the bare form of To, so any resource part is dropped.
                mdata.ToAccount = message.To.Bare;
                mdata.SenderTime = sendTime;
                mdata.Status = MessageData.SendStatus.Unknown;
                mdata.StatusDescribe = "";
                Global.SQLiteClient.AddMessageRecord(account, mdata);
                InsertMessage(mdata);
                Global.XMPPClient.SendMessage(message);
            }
            catch(Exception ex)
            {
                Global.Log.Error("send message failed,the reason is:" + ex.Message.ToString());
            }
            
        }
        /// <summary>
        /// Adds a local system notice showing message, then sends text to the sendee accounts over
        /// HTTP with bracketed prefixes and the sender's nickname appended. The notice is marked
        /// Incoming, so UpdateSendStatus never changes it.
        /// </summary>
        public async Task SendSystemMessage(string message,string text,List<string> sendee,string groupAccount)
        {
            if (string.IsNullOrEmpty(groupAccount))
                return;
            string account = groupAccount;
            string sendTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string id = UtilityHelper.GenerateUUid();
            MessageData mdata = new MessageData();
            mdata.Direction = MessageData.SendDirection.Incoming;
            mdata.ID = id;
            mdata.MessageContent = message;
            mdata.MessageType = MessageData.ClientMessageType.SystemNotify;
            mdata.SenderTime = sendTime;
            mdata.Status = MessageData.SendStatus.Unknown;
            mdata.StatusDescribe = "";
            InsertMessage(mdata);
            Global.SQLiteClient.AddMessageRecord(account, mdata);
            // Refreshes the nickname before Global.NickName is read on the next line; the order
            // matters.
            GlobalFunction.GetCurrentNickname();

            text = "【易问】【问题】"+text+"【"+Global.NickName+"】";
            Global.HttpClient.SendMessage(ConfigManager.CurrentUserName,sendee,text );
        }
        /// <summary>
        /// The standard message list is requested at most once per process, guarded by a static
        /// flag. Both collections are then pointed at the shared helper collections rather than
        /// copies.
        /// </summary>
        public void OnContentViewLoaded()
        {
            if(ExpressionsHelper.StandardMessageListIsload == false)
            {
                Global.HttpClient.GetStandardMesageList();
                ExpressionsHelper.StandardMessageListIsload = true;
            }
            ExpressionCollection = ExpressionsHelper.Expressions;
            StandardMessageCollection = ExpressionsHelper.StandardMsgExpressions;
        }

        public ObservableCollection<QuestionMember> QuestionMemberList
        {
            get { return questionMemberList; }
            set
            {
                questionMemberList = value;
                ReportPropertyChanged("QuestionMemberList");
            }
        }
        public ObservableCollection<ExpressionDetail> ExpressionCollection
        {
            get { return expressionCollection; }
            set
            {
                expressionCollection = value;
                ReportPropertyChanged("ExpressionCollection");
            }
        }
        public ObservableCollection<StandardMessageDetail> StandardMessageCollection
        {
            get { return standardMessageCollection; }
            set
            {
                standardMessageCollection = value;
                ReportPropertyChanged("StandardMessageCollection");
            }
        }
        /// <summary>
        /// Returns false without caching while logged out. Once logged in, the first read queries
        /// the server and stores the result in the static fields. The checked flag is set before
        /// the query, so if the query throws, later reads return false without asking again.
        /// </summary>
        public static bool IsJXAreaSupported
        {
            get 
            {
                if (!MainViewModel.Call.LoginState)
                    return false;
                if (isJXAreaChecked)
                    return isJXAreaSupported;
                isJXAreaChecked = true;
                isJXAreaSupported = Global.HttpClient.GetSupportedFunctionByType("jx_business_require", ConfigManager.CurrentUserName);
                return isJXAreaSupported; 
            }
        }
        /// <summary>
        /// Sets every member's check state and switches the button label between its select-all and
        /// cancel texts.
        /// </summary>
        public void SelectAllMembers(bool isAll)
        {
            foreach (QuestionMember item in  QuestionMemberList)
            {
                item.QuestionChecked = isAll;
            }
            TxtAll = isAll ? "取消" : "全选";
        }
        /// <summary>
        /// Fetches the members of room id and, when the status is 0, rebuilds QuestionMemberList on
        /// the dispatcher at Input priority. The try only covers the request, not the queued
        /// rebuild.
        /// </summary>
        public async Task LoadMembers(string id,string type)
        {
            try
            {
                var presons = await HttpRequestMemberInfo.Call.RequestQueryChatroomMembers(id);
                if (presons.status == 0)
                {
                    Dispatcher.BeginInvoke((ThreadDelegate)(() =>
                    {
                        QuestionMemberList.Clear();
                        foreach (var person in presons.MemberList)
                        {
                            // The list is already cleared here, so a reply for a different room
                            // leaves it empty and leaves MemberCount and MemberCountString
                            // unchanged.
                            if (presons.RoomJid != id)
                            {
                                return;
                            }
                            // Mobile is the JID part before '@' ("123@host" gives "123"); a
                            // UserJID without '@' makes Substring throw.
                            var member = new QuestionMember()
                            {
                                Mobile = person.UserJID.Substring(0, person.UserJID.IndexOf("@")),
                                Name = person.Nick,
                                QuestionChecked = false
                            };
                            SetMemberRight(member);
                            QuestionMemberList.Add(member);
                        }
                        MemberCount = QuestionMemberList.Count;
                        // For example, 5 members give "(5)" and 0 members give an empty string.
                        this.MemberCountString = MemberCount > 0 ? "(" + MemberCount + ")" : "";
                    }), DispatcherPriority.Input);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Info("查询商机单成员异常：" + ex.Message);
            }
        }
        /// <summary>
        /// Reads the next older page starting at the current list count and inserts the rows at
        /// positions 0, 1, 2 and so on, so they keep their returned order at the top. For example,
        /// with a total of 120, 50 loaded and 50 returned, 120 &gt; 100 keeps paging on; next time
        /// 20 are returned, 120 &gt; 120 is false and paging stops.
        /// </summary>
        public async Task LoadMoreChatMsg()
        {
            if (SelectedItem != null)
            {
                var ret = await Global.SQLiteClient.GetMessageRecord(SelectedItem.Account, ChatMessageList.Count,ChatMessageCount);
                List<MessageData> list = ret;
                if (list != null)
                {
                    CanLoadMoreMessages = TotalChatMessageCount > ChatMessageList.Count + list.Count();
                    int index = 0;
                    foreach (MessageData mdata in list)
                    {
                        await InsertMessage(mdata, index++);
                    }
                }
            }
        }
        /// <summary>
        /// Detaches both member handlers before the subclass removal, so the removed member no
        /// longer calls back into this view-model.
        /// </summary>
        protected void RemoveMemberCallback(QuestionMember member)
        {
            member.RemoveMemberCallback -= RemoveMemberCallback;
            member.SingleSelectionCallback -= SingleSelectionCallback;
            RemoveMembers(member);
        }
        /// <summary>
        /// Called for each member before it is added in LoadMembers; it does nothing here.
        /// </summary>
        protected virtual void SetMemberRight(QuestionMember member)
        {

        }
        protected virtual void RemoveMembers(QuestionMember member)
        {

        }
        /// <summary>
        /// Unchecks every member whose Mobile differs from the chosen one, which gives single
        /// selection; members with the same Mobile keep their state.
        /// </summary>
        void SingleSelectionCallback(QuestionMember member)
        {
            QuestionMemberList.Where(it => it.Mobile != member.Mobile).ToList().ForEach(it => it.QuestionChecked = false);
        }
        /// <summary>
        /// Hook for subclasses; it does nothing here.
        /// </summary>
        public virtual void OnSelectionChanged(BusinessInfo item)
        {

        }
    }
}
