/*
 * Holds the state and chat operations shared by circle chat views, with bound properties raising
 * change notifications through ReportPropertyChanged. ChatMessageList is filled only through
 * InsertMessage, which queues the work onto the dispatcher and skips any message whose ID is
 * already listed. Each send method builds a MessageData, stores it with Global.SQLiteClient and
 * adds it to the list; text sends also build an agsXMPP Message and pass it to Global.XMPPClient.
 * Member selection loads circle members over HTTP into QuestionMember items wired with removal and
 * single-selection callbacks, while per-member rights and removal are left to subclasses.
 * IsChatroom, true by default, switches addressing and the XMPP message type between groupchat and
 * chat.
 */
using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;
using DaldaNex.BaseClass;
using DaldaNex.DataModel;
using DaldaNex.Helper;
using DaldaNex.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace DaldaNex.ViewModels
{
    public class CircleViewModelBase: ViewModelBase
    {
        /// <summary>
        /// The setter raises a change notification on every assignment, even when the value is
        /// unchanged, unlike LoadingText and CanLoadMoreMessages.
        /// </summary>
        private bool isShowAwaitHandleTip;
        public bool IsShowAwaitHandleTip
        {
            get { return isShowAwaitHandleTip; }
            set
            {
                isShowAwaitHandleTip = value;
                ReportPropertyChanged("IsShowAwaitHandleTip");
            }
        }
        private string loadingText;
        public string LoadingText
        {
            get { return loadingText; }
            set
            {
                if (loadingText != value)
                {
                    loadingText = value;
                    ReportPropertyChanged("LoadingText");
                }
            }
        }
        private bool canLoadMoreMessages;
        public bool CanLoadMoreMessages
        {
            get { return canLoadMoreMessages; }
            set
            {
                if (canLoadMoreMessages != value)
                {
                    canLoadMoreMessages = value;
                    ReportPropertyChanged("CanLoadMoreMessages");
                }
            }
        }
        /// <summary>
        /// Label of the select-all toggle; SelectAllMembers switches it between this text and "取消"
        /// depending on the chosen state.
        /// </summary>
        private string txtAll = "全选";
        public string TxtAll
        {
            get { return txtAll; }
            set
            {
                txtAll = value;
                ReportPropertyChanged("TxtAll");
            }
        }

        /// <summary>
        /// Set by LoadMembers after the member list is rebuilt, together with MemberCountString.
        /// </summary>
        private int memberCount;
        public int MemberCount
        {
            get { return memberCount; }
            set
            {
                memberCount = value;
                ReportPropertyChanged("MemberCount");
            }
        }

        private string memberCountString;
        public string MemberCountString
        {
            get { return memberCountString; }
            set
            {
                memberCountString = value;
                ReportPropertyChanged("MemberCountString");
            }
        }

        private string circleName;
        public string CircleName
        {
            get { return circleName; }
            set
            {
                circleName = value;
                ReportPropertyChanged("CircleName");
            }
        }

        private string circleTags;
        public string CircleTags
        {
            get { return circleTags; }
            set
            {
                circleTags = value;
                ReportPropertyChanged("CircleTags");
            }
        }

        public CircleViewModelBase()
        {
            // Starts in group mode, so sends use groupchat and room-style addressing unless a
            // caller sets IsChatroom to false.
            this.IsChatroom = true;
        }

        public bool IsChatroom { get; set; }
        public int SelectedItemIndex { get; set; }

        /// <summary>
        /// 选中项目的收入确认（预算审核）项
        /// </summary>
        public static ObservableCollection<IncomeItem> InComeConfirmInfo { get; set; }
        /// <summary>
        /// Lookups by ID lock on this collection instance, while additions happen on the dispatcher
        /// thread inside InsertMessage.
        /// </summary>
        private ObservableCollection<MessageData> chatMessageList = new ObservableCollection<MessageData>();
        public ObservableCollection<MessageData> ChatMessageList
        {
            get
            {
                return chatMessageList;
            }

            set
            {
                chatMessageList = value;
            }
        }

        private ObservableCollection<QuestionMember> questionMemberList = new ObservableCollection<QuestionMember>();
        public ObservableCollection<QuestionMember> QuestionMemberList
        {
            get
            {
                return questionMemberList;
            }
            set
            {
                questionMemberList = value;
                ReportPropertyChanged("QuestionMemberList");
            }
        }

        private ObservableCollection<QuestionMember> atmemberList = new ObservableCollection<QuestionMember>();
        public ObservableCollection<QuestionMember> AtMemberList
        {
            get
            {
                return atmemberList;
            }
            set
            {
                atmemberList = value;
                ReportPropertyChanged("AtMemberList");
            }
        }

        /// <summary>
        /// Runs when a member is picked singly: every other member whose Mobile differs is
        /// unchecked, so members sharing the picked member's Mobile keep their state. ToList takes
        /// a snapshot before the loop.
        /// </summary>
        private void SingleSelectionCallback(QuestionMember member)
        {
            QuestionMemberList.Where(it => it.Mobile != member.Mobile).ToList().ForEach(it =>
            {
                it.QuestionChecked = false;
            });
        }

        #region 聊天会话相关
        /// <summary>
        /// Re-sends an already listed message with new content. It finds the message by ID under
        /// the list lock and returns silently if none matches or the lookup throws; otherwise it
        /// updates the stored record and sends an XMPP message that reuses the same ID.
        /// </summary>
        public void SendMessageData(string id, string content)
        {
            MessageData msgData = null;
            lock (ChatMessageList)
            {
                try
                {
                    msgData = ChatMessageList.FirstOrDefault(d => d.ID == id);
                }
                catch (Exception)
                {
                    msgData = null;
                }
            }
            if (msgData == null)
            {
                return;
            }

            string account = msgData.ToAccount;

            msgData.MessageContent = content;
            msgData.IsChatroom = IsChatroom;
            Global.SQLiteClient.UpdateMessageRecord(account, msgData, false, true);
            msgData.SendAccount = ConfigManager.CurrentUserName;
            agsXMPP.protocol.client.Message msg = new agsXMPP.protocol.client.Message();
            msg.Id = id;
            msg.From = new agsXMPP.Jid(msgData.SendAccount + "@" + Global.XMPPClient.IM_Server);
            // A bare account gets the server domain appended, e.g. "alice" becomes "alice@" plus
            // IM_Server; a value already containing '@' is used unchanged as the JID.
            if (msgData.ToAccount.IndexOf("@") < 0)
            {
                msg.To = new agsXMPP.Jid(msgData.ToAccount + "@" + Global.XMPPClient.IM_Server);
            }
            else
            {
                msg.To = new agsXMPP.Jid(msgData.ToAccount);
            }
            msg.Body = content;
            // Adds an "x" child in the jabber:x:oncon_devicetype namespace with value "2";
            // SendRichText attaches the same element.
            Element el111 = new Element("x", "", "jabber:x:oncon_devicetype");
            el111.SetAttribute("value", "2");
            msg.AddChild(el111);
            // Plain chat is the default; group mode overrides it to groupchat.
            msg.Type = MessageType.chat; ;
            if (IsChatroom)
            {
                msg.Type = MessageType.groupchat;
            }

            Global.XMPPClient.SendMessage(msg);
        }

        /// <summary>
        /// Returns false at once when account differs from currentAccount, meaning the update is
        /// for another conversation. Otherwise it queues the update on the dispatcher with
        /// BeginInvoke and returns true without waiting for the queued work.
        /// </summary>
        public async Task<bool> UpdateSendStatus(string account,string currentAccount, MessageData msgdata, string sendTime = "")
        {
            bool ret = false;
            if (account != currentAccount)
            {
                return false;
            }
            ret = true;
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageData data = null;
                    lock (this.ChatMessageList)
                    {
                        try
                        {
                            data = this.ChatMessageList.FirstOrDefault(d1 => d1.ID.Equals(msgdata.ID));
                        }
                        catch (Exception)
                        {
                            data = null;
                        }
                    }
                    if (data != null)
                    {
                        // Status reports never change incoming messages.
                        if (data.Direction == MessageData.SendDirection.Incoming)
                        {
                            return;
                        }
                        if (!string.IsNullOrEmpty(sendTime))
                        {
                            data.SenderTime = sendTime;
                        }
                        // HasRead is final: once a listed message is marked read, later status
                        // reports leave its status and description unchanged.
                        if (data.Status != MessageData.SendStatus.HasRead)
                        {
                            data.Status = msgdata.Status;
                            data.StatusDescribe = msgdata.StatusDescribe;
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                }));
            }
            catch (Exception)
            {
            }
            return ret;
        }
        /// <summary>
        /// Sets IsChatroom and lets MessageHelper adjust the data by type before queuing the insert
        /// at Send priority on the UI thread. An index of -1 appends, and any other value inserts
        /// at that position. Returns true once the work is queued, not once it has run; only
        /// exceptions thrown before queuing reach the log.
        /// </summary>
        public async Task<bool> InsertMessage(MessageData data, int index = -1)
        {
            bool ret = false;
            try
            {
                data.IsChatroom = this.IsChatroom;
                MessageHelper.UpDateMessageDataByType(data);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {

                    MessageData ditem = null;
                    lock (this.ChatMessageList)
                    {
                        // A message whose ID is already listed is dropped, so repeated deliveries
                        // of one message appear once.
                        ditem = this.ChatMessageList.FirstOrDefault(d => d.ID == data.ID);
                        if (ditem != null) return;
                        if (index == -1)
                        {
                            this.ChatMessageList.Add(data);
                        }
                        else
                        {
                            this.ChatMessageList.Insert(index, data);
                        }

                    }
                    // Reached only after an actual insert, because a duplicate returns inside the
                    // lock; the view can react to this name by scrolling.
                    ReportPropertyChanged("ScrollToEnd");
                }), System.Windows.Threading.DispatcherPriority.Send);

                ret = true;
            }
            catch (Exception ex)
            {
                Global.Log.Error("圈子 加入聊天信息异常: " + ex.Message.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Invoke is synchronous, so the caller blocks until the UI thread has checked the list for
        /// the ID.
        /// </summary>
        public bool IsDuplicateChatMessage(MessageData data)
        {
            bool isDuplicate = false;
            this.Dispatcher.Invoke(new Action(delegate
            {
                MessageData ditem = this.ChatMessageList.FirstOrDefault(d => d.ID == data.ID);
                if (ditem != null)
                {
                    isDuplicate = true;
                }
                else
                {
                    isDuplicate = false;
                }
                return;
            }));
            return isDuplicate;
        }

        /// <summary>
        /// Builds the expression message through MessageHelper.SendExpression and adds it to the
        /// local list only; an empty group account does nothing.
        /// </summary>
        public void InsertExpression(string name, string desc, string groupAccount)
        {
            if (string.IsNullOrEmpty(groupAccount))
            {
                return;
            }
            MessageData data = MessageHelper.SendExpression(name, desc, this.IsChatroom, groupAccount);
            this.InsertMessage(data);
        }

        /// <summary>
        /// Records an outgoing picture message locally: it is stored under groupAccount, then added
        /// to the list, and no XMPP message is sent here. In group mode the sender is the group
        /// account and the status is HasReceived; otherwise the sender is the current user and the
        /// status is Unknown.
        /// </summary>
        public void SendImg(string fileName, string groupAccount)
        {
            if (string.IsNullOrEmpty(groupAccount))
            {
                return;
            }
            // Time is stored as text in the local format yyyy-MM-dd HH:mm:ss; SendFile,
            // SendRichText and SendSystemMessage use the same format.
            string sendTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string id = UtilityHelper.GenerateUUid();
            MessageData msg = new MessageData();
            msg.Direction = MessageData.SendDirection.Outing;
            msg.ID = id;
            msg.MessageContent = fileName;
            msg.MessageType = MessageData.ClientMessageType.Picture;
            msg.SendAccount = this.IsChatroom ? groupAccount : ConfigManager.CurrentUserName;
            msg.MemberAccount = ConfigManager.CurrentUserName;
            msg.SenderName = ConfigManager.CurrentNickName;
            msg.SenderTime = sendTime;
            msg.Status = MessageData.SendStatus.Unknown;
            if (this.IsChatroom)
            {
                msg.Status = MessageData.SendStatus.HasReceived;
            }
            msg.StatusDescribe = "";
            msg.ToAccount = groupAccount;
            Global.SQLiteClient.AddMessageRecord(groupAccount, msg);
            this.InsertMessage(msg);
        }

        /// <summary>
        /// Same local-only flow as SendImg, but the message type is SendFile and fileName becomes
        /// the content.
        /// </summary>
        public void SendFile(string fileName, string groupAccount)
        {
            if (string.IsNullOrEmpty(groupAccount))
            {
                return;
            }
            string sendTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string id = UtilityHelper.GenerateUUid();
            MessageData msg = new MessageData();
            msg.Direction = MessageData.SendDirection.Outing;
            msg.ID = id;
            msg.MessageContent = fileName;
            msg.MessageType = MessageData.ClientMessageType.SendFile;
            msg.SendAccount = this.IsChatroom ? groupAccount : ConfigManager.CurrentUserName;
            msg.MemberAccount = ConfigManager.CurrentUserName;
            msg.SenderName = ConfigManager.CurrentNickName;
            msg.SenderTime = sendTime;
            msg.Status = MessageData.SendStatus.Unknown;
            if (this.IsChatroom)
            {
                msg.Status = MessageData.SendStatus.HasReceived;
            }
            msg.StatusDescribe = "";
            msg.ToAccount = groupAccount;
            Global.SQLiteClient.AddMessageRecord(groupAccount, msg);
            this.InsertMessage(msg);
        }

        /// <summary>
        /// Sends a text message. The XMPP message and the local MessageData share one generated ID,
        /// so later status reports from UpdateSendStatus can find the listed item. The steps run in
        /// this order: store, add to list, send. Any exception is logged and not rethrown.
        /// </summary>
        public async Task SendRichText(string text, string groupAccount)
        {
            if (string.IsNullOrEmpty(groupAccount))
            {
                return;
            }
            string account = groupAccount;
            try
            {
                string sendTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                string id = UtilityHelper.GenerateUUid();
                //构造消息
                agsXMPP.protocol.client.Message msg = new agsXMPP.protocol.client.Message();
                msg.Id = id;
                msg.From = new agsXMPP.Jid(ConfigManager.CurrentUserName + "@" + Global.XMPPClient.IM_Server);
                if (this.IsChatroom)
                {
                      // In group mode From takes the room form account/user_resource, e.g. account
                      // "room@conf", user "u1" and ResourceKey "k" give "room@conf/u1_k".
                      msg.From = new agsXMPP.Jid(account + "/" + ConfigManager.CurrentUserName + "_" + ConfigManager.ResourceKey);
                }
                msg.To = new agsXMPP.Jid(account + "@" + Global.XMPPClient.IM_Server);
                // In group mode groupAccount is used as the full room JID; for one-to-one chat the
                // server domain is appended to it.
                if (this.IsChatroom)
                {
                    msg.To = new agsXMPP.Jid(account);
                }
                msg.Body = text;
                agsXMPP.Xml.Dom.Element el111 = new agsXMPP.Xml.Dom.Element("x", "", "jabber:x:oncon_devicetype");
                el111.SetAttribute("value", "2");
                msg.AddChild(el111);
                msg.Type = agsXMPP.protocol.client.MessageType.chat; ;
                if (this.IsChatroom)
                {
                    msg.Type = MessageType.groupchat;
                }
                MessageData data = new MessageData();
                data.Direction = MessageData.SendDirection.Outing;
                data.ID = id;
                data.MessageContent = text;
                data.IsChatroom = this.IsChatroom;
                data.MessageType = MessageData.ClientMessageType.NormalText;
                data.SendAccount =this.IsChatroom ? account : ConfigManager.CurrentUserName;
                data.MemberAccount = ConfigManager.CurrentUserName;
                data.SenderName = ConfigManager.CurrentNickName;
                // ToAccount comes from the bare JID of To, so any resource part is dropped.
                data.ToAccount = msg.To.Bare;
                data.SenderTime = sendTime;
                data.Status = MessageData.SendStatus.Unknown;
                data.StatusDescribe = "";
                Global.SQLiteClient.AddMessageRecord(account, data);
                this.InsertMessage(data);
                Global.XMPPClient.SendMessage(msg);
            }
            catch (Exception ex)
            {
                Global.Log.Error("send message failed,the reason is:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Adds a local Incoming SystemNotify message whose content is message, then stores it
        /// under groupAccount. After that it sends text over HTTP to every account in sendee,
        /// wrapped with fixed markers and the current nickname. Unlike the other send methods, this
        /// one adds the message to the list before storing it.
        /// </summary>
        public async Task SendSystemMessage(string message, string text,  List<string> sendee, string groupAccount)
        {
            if (string.IsNullOrEmpty(groupAccount))
            {
                return;
            }
            string account = groupAccount;

            string sendTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string id = UtilityHelper.GenerateUUid();

            MessageData data = new MessageData();
            data.Direction = MessageData.SendDirection.Incoming;
            data.ID = id;
            data.MessageContent = message;
            data.MessageType = MessageData.ClientMessageType.SystemNotify;
            data.SenderTime = sendTime;
            data.Status = MessageData.SendStatus.Unknown;
            data.StatusDescribe = "";
            this.InsertMessage(data);
            Global.SQLiteClient.AddMessageRecord(account, data);


            
            // Called before Global.NickName is read on the next line.
            GlobalFunction.GetCurrentNickname();
            // For example, text "Q" with nickname "N" becomes "【易问】【问题】Q【N】".
            text = "【易问】【问题】" + text + "【" + Global.NickName + "】";
            Global.HttpClient.SendMessage(ConfigManager.CurrentUserName, sendee, text);
        }

        #endregion

        #region 发送表情所需 ObservableCollection
        /// <summary>
        /// Assigned from the shared ExpressionsHelper collections in OnContentViewLoaded.
        /// </summary>
        private ObservableCollection<ExpressionDetail> expressionCollection = new ObservableCollection<ExpressionDetail>();
        public ObservableCollection<ExpressionDetail> ExpressionCollection
        {
            get { return expressionCollection; }
            set { expressionCollection = value; ReportPropertyChanged("ExpressionCollection"); }
        }

        private ObservableCollection<StandardMessageDetail> standardMessageCollection = new ObservableCollection<StandardMessageDetail>();
        public ObservableCollection<StandardMessageDetail> StandardMessageCollection
        {
            get { return standardMessageCollection; }
            set { standardMessageCollection = value; ReportPropertyChanged("StandardMessageCollection"); }
        }
        #endregion

        #region project经过的项目组成员
        /// <summary>
        /// Has no setter, so its contents change only through the collection itself.
        /// </summary>
        private ObservableCollection<QuestionMember> projectMemberList = new ObservableCollection<QuestionMember>();
        public ObservableCollection<QuestionMember> ProjectMemberList
        {
            get { return projectMemberList; }
        }

        #endregion

        #region     人员选择

        /// <summary>
        /// The standard message list is requested only while the static StandardMessageListIsload
        /// flag is false. The flag is set right after the request call, whatever the call returns,
        /// so later views skip the request. Both collections then point to the shared
        /// ExpressionsHelper instances.
        /// </summary>
        public void OnContentViewLoaded()
        {
            if (!ExpressionsHelper.StandardMessageListIsload) 
            {
                Global.HttpClient.GetStandardMesageList();
                ExpressionsHelper.StandardMessageListIsload = true;
            }
            this.ExpressionCollection = ExpressionsHelper.Expressions;
            this.StandardMessageCollection = ExpressionsHelper.StandardMsgExpressions;
        }

        /// <summary>
        /// 是否选择别人
        /// </summary>
        /// <param name="isAll"></param>
        public void SelectAllMembers(bool isAll)
        {
            // Sets every member to the same checked state and switches the toggle label to match.
            foreach (var member in this.QuestionMemberList)
            {
                member.QuestionChecked = isAll;
            }
            TxtAll = isAll ? "取消" : "全选";
        }

        /// <summary>
        /// The HTTP call runs on the calling thread, and only the list update is marshalled to the
        /// UI thread with a blocking Invoke. A null result shows a message box and leaves the
        /// existing list as it was.
        /// </summary>
        public void LoadMembers(string id, string type, string dept = "")
        {
            var presons = HttpRequestProjectCircles.Call.GetCircleMembers(ConfigManager.CurrentUserName, id, type, dept);

            if (presons == null)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MyMessageBox.Show("查询圈子人员接口返回空！", "", "");
                }));
                return;
            }

            this.Dispatcher.Invoke(new Action(() =>
            {
                // The list is rebuilt from scratch. The lookup by Mobile keeps only the first
                // person for each mobile number when the response holds duplicates.
                this.QuestionMemberList.Clear();
                foreach (var info in presons)
                {
                    var item = this.QuestionMemberList.FirstOrDefault(p => p.Mobile == info.Mobile);
                    if (item == null)
                    {
                        var entity = new QuestionMember();
                        entity.Mobile = info.Mobile;
                        entity.Name = info.Name;
                        entity.DeptName = info.PersonArea;
                        entity.QuestionChecked = false;
                        // Both handlers are detached again in RemoveMemberCallback.
                        entity.RemoveMemberCallback += RemoveMemberCallback;
                        entity.SingleSelectionCallback += SingleSelectionCallback;
                        // Subclasses adjust each member's rights before it is listed.
                        SetMemberRight(entity);
                        this.QuestionMemberList.Add(entity);
                    }
                }
                this.MemberCount = this.QuestionMemberList.Count;
                // For example, 3 members give "(3)", and 0 members give an empty string.
                this.MemberCountString = this.MemberCount > 0 ? "(" + this.MemberCount + ")" : "";
            }));
        }

        /// <summary>
        /// Detaches both handlers before calling RemoveMembers, so a removed member no longer calls
        /// back into this view model.
        /// </summary>
        protected void RemoveMemberCallback(QuestionMember member)
        {
            member.RemoveMemberCallback -= RemoveMemberCallback;
            member.SingleSelectionCallback -= SingleSelectionCallback;
            RemoveMembers(member);
        }

        /// <summary>
        /// These hooks do nothing in this class; subclasses override them to set member rights and
        /// carry out removal.
        /// </summary>
        protected virtual void SetMemberRight(QuestionMember member) { }
        protected virtual void RemoveMembers(QuestionMember member) { }
        #endregion
    }
}
