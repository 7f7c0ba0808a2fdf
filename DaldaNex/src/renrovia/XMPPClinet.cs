/*
 * Wraps one agsXMPP client connection for chat and chatrooms. Init attaches the connection's
 * callbacks, Connect and Close open and close it under the _isOperating guard, and SendMessage,
 * RequestJoinChatroom and SendPing send stanzas out. Incoming messages become MessageEventArgs in
 * xmpp_OnMessage. Chatroom subject changes go to the database and ChatroomSubjectChangedEvent;
 * other messages with a body pass through OnReciveMessage, which drops ids already stored before
 * raising OnReceiveMessageEvent. Login, error and close callbacks update IsConnected and raise
 * XMPPLoginEvent. IQ replies record ping arrival and are forwarded to the chat page as chatroom
 * destroy results.
 */
using agsXMPP;
using agsXMPP.protocol.client;
using System;
using System.Threading;
using System.Windows;
using agsXMPP.Xml.Dom;
using System.Runtime.InteropServices;

namespace DaldaNex
{
    /// <summary>
    /// One instance owns one connection for its lifetime. Init must run before Connect or no
    /// callback fires, and running Init twice attaches each handler twice, so every callback would
    /// run twice.
    /// </summary>
    public class XMPPClinet
    {
        /// <summary>
        /// Created once and reused across Connect and Close cycles, so settings written by Connect
        /// stay in place between connections; Resource is overwritten only when a non-empty value
        /// is passed.
        /// </summary>
        private XmppClientConnection conn = new XmppClientConnection();

        /// <summary>
        /// status is 0 after a successful login and 1 after an error, auth error or close; error is
        /// true only for an auth error.
        /// </summary>
        public delegate void XMPPLoginEventHandler(object sender, int status, bool error);
        public delegate void OnReceiveMessageEventHandler(object sender, MessageEventArgs e);

        /// <summary>
        /// 聊天室主题更改事件委托
        /// </summary>
        public delegate void ChatroomSubjectChangedEventHandler(object sender, ChatroomSubjectChangedEventArgs e);
        /// <summary>
        /// 聊天室销毁事件委托
        /// </summary>
        public delegate void ChatroomDestroyEventHandler(object sender, string roomjid, int status);

        //反馈服务器协议
        private const string FeedBackProtocol1 = "server_feedback_client_msg@@@cymera-quadatec@@@v1.0";//不用包含这个协议消息
        /// <summary>
        /// A message whose body contains either of these strings skips the duplicate check in
        /// OnReciveMessage and is raised directly.
        /// </summary>
        private const string FeedBackProtocol2 = "server_feedback_msg@@@cymera-quadatec@@@v1.0";//不用包含这个协议消息

        /// <summary>
        /// Set by xmpp_OnIq to DateTime.Now ticks wrapped in a TimeSpan when the IQ whose id equals
        /// _testpingID arrives, and _hasRecevieTestPing is set at the same moment; callers read
        /// both after SendPing.
        /// </summary>
        private TimeSpan _recevie_testpingTime;
        private bool _hasRecevieTestPing;
        private string _testpingID = "";
        private string _im_server = "im.example";
        /// <summary>
        /// Only stored and exposed through IM_HeartBeatID.
        /// </summary>
        private string _im_heartbeatID = "";
        /// <summary>
        /// Set by Connect and Close before they call into conn, so a second call made meanwhile
        /// returns at the guard. Cleared by the login, error, auth error and close callbacks, and
        /// by Connect's catch.
        /// </summary>
        private bool _isOperating;
        /// <summary>
        /// Becomes true only in xmpp_OnLogined; cleared by Close and by the error, auth error and
        /// close callbacks.
        /// </summary>
        private bool _isConnected;
        /// <summary>
        /// Only stored and exposed through Old_IM_Server.
        /// </summary>
        private string _old_im_server = "im-legacy.example";

        public void Init()
        {
            // xmpp_OnError handles both general and socket errors, so both report status 1 without
            // the error flag.
            conn.OnLogin += xmpp_OnLogined;
            conn.OnMessage += xmpp_OnMessage;
            conn.OnIq += xmpp_OnIq;
            conn.OnPresence += xmpp_OnPresence;
            conn.OnClose += xmpp_OnClose;
            conn.OnAuthError += xmpp_OnAuthError;
            conn.OnError += xmpp_OnError;
            conn.OnSocketError += xmpp_OnError;
            conn.OnStreamError += xmpp_OnStreamError;
            conn.OnXmppConnectionStateChanged += xmpp_statusChnaged;
        }

        /// <summary>
        /// Compared with the id of every incoming IQ in xmpp_OnIq.
        /// </summary>
        public string TestPingID
        {
            get { return this._testpingID; }
            set { this._testpingID = value; }
        }

        public TimeSpan ReciveTestPingTime
        {
            get { return this._recevie_testpingTime; }
            set { this._recevie_testpingTime = value; }
        }

        public bool HasRecevieTestPing
        {
            get { return this._hasRecevieTestPing; }
            set { this._hasRecevieTestPing = value; }
        }

        public string IM_HeartBeatID
        {
            get { return this._im_heartbeatID; }
            set { this._im_heartbeatID = value; }
        }

        /// <summary>
        /// Used by Connect as the connect host when no proxy IP is set; the XMPP domain is read
        /// from Global.XMPPClient.IM_Server, which is this value only when this object is that
        /// global instance.
        /// </summary>
        public string IM_Server
        {
            get { return this._im_server; }
            set { this._im_server = value; }
        }

        /// <summary>
        /// 旧版IM服务器地址
        /// </summary>
        public string Old_IM_Server
        {
            get { return this._old_im_server; }
            set { this._old_im_server = value; }
        }

        public bool IsConnected
        {
            get { return this._isConnected; }
            set { this._isConnected = value; }
        }

        /// <summary>
        /// Backing delegate for XMPPLoginEvent; the accessors below update it without a lock.
        /// </summary>
        private XMPPLoginEventHandler XMPPLoginEventHandle;
        public event XMPPLoginEventHandler XMPPLoginEvent
        {
            add
            {
                // Read the current delegate, build the combined one, and publish it only if the
                // field still holds the value read. If another thread changed it in between,
                // CompareExchange returns the newer value and the loop retries against it, so no
                // concurrent subscription is lost.
                XMPPLoginEventHandler Handler = XMPPLoginEventHandle;
                XMPPLoginEventHandler Compare;
                do
                {
                    Compare = Handler;
                    XMPPLoginEventHandler Combine = (XMPPLoginEventHandler)Delegate.Combine(Compare, value);
                    Handler = Interlocked.CompareExchange(ref XMPPLoginEventHandle, Combine, Compare);
                }
                while (!ReferenceEquals(Handler, Compare));
            }

            remove
            {
                // Same retry loop for removal; Delegate.Remove of the last handler yields null,
                // which makes OnLoginEvent a no-op.
                XMPPLoginEventHandler Handler = XMPPLoginEventHandle;
                XMPPLoginEventHandler Compare;
                do
                {
                    Compare = Handler;
                    XMPPLoginEventHandler Removed = (XMPPLoginEventHandler)Delegate.Remove(Compare, value);
                    Handler = Interlocked.CompareExchange(ref XMPPLoginEventHandle, Removed, Compare);
                }
                while (!ReferenceEquals(Handler, Compare));
            }
        }

        /// <summary>
        /// Invokes handlers synchronously on whichever thread delivered the connection callback.
        /// </summary>
        protected void OnLoginEvent(int status, bool error)
        {
            if (this.XMPPLoginEventHandle != null)
                this.XMPPLoginEventHandle(this, status, error);
        }

        /// <summary>
        /// Backing delegate for OnReceiveMessageEvent, updated with the same compare-exchange loop
        /// as the login event.
        /// </summary>
        private OnReceiveMessageEventHandler OnReceiveMessageEventHandle;

        public event OnReceiveMessageEventHandler OnReceiveMessageEvent
        {
            add
            {
                OnReceiveMessageEventHandler Handler = OnReceiveMessageEventHandle;
                OnReceiveMessageEventHandler Compare;
                do
                {
                    Compare = Handler;
                    OnReceiveMessageEventHandler Combine = (OnReceiveMessageEventHandler)Delegate.Combine(Compare, value);
                    Handler = Interlocked.CompareExchange(ref OnReceiveMessageEventHandle, Combine, Compare);
                }
                while (!ReferenceEquals(Handler, Compare));
            }

            remove
            {
                OnReceiveMessageEventHandler Handler = OnReceiveMessageEventHandle;
                OnReceiveMessageEventHandler Compare;
                do
                {
                    Compare = Handler;
                    OnReceiveMessageEventHandler Removed = (OnReceiveMessageEventHandler)Delegate.Remove(Compare, value);
                    Handler = Interlocked.CompareExchange(ref OnReceiveMessageEventHandle, Removed, Compare);
                }
                while (!ReferenceEquals(Handler, Compare));
            }
        }


        /// <summary>
        /// Returns true when subscribers were notified or an exception was logged. Returns false
        /// only when the id is already stored for this sender and the message is not the current
        /// user's own chatroom message. Example: chatroom account "room@host/alice_2" gives userid
        /// "room@host" and name "alice".
        /// </summary>
        public async System.Threading.Tasks.Task<bool> OnReciveMessage(MessageEventArgs e)
        {
            try
            {

                string userid = e.account;
                string name = userid;
                if (e.isChatroom)
                {
                    // For chatroom messages account holds the full From JID set in xmpp_OnMessage;
                    // the part after '/' is the sender's nickname.
                    if (userid.IndexOf("/") >= 0)
                    {
                        var ids = userid.Split('/');
                        userid = ids[0];//聊天室JID
                        name = ids[1];//发送者名称
                    }
                    // RequestJoinChatroom appends "_" and Global.ResourceKey to the nickname, and
                    // this strips it again; a name with no '_' is kept whole.
                    var names = name.Split('_');//后面可能会有设备类型后缀，需要去掉
                    name = names[0];
                }


                //判断是否是反馈服务器协议
                if (e.message.IndexOf(FeedBackProtocol1) >= 0 || e.message.IndexOf(FeedBackProtocol2) >= 0)
                {//是反馈服务器协议，不用存入数据库
                    // Feedback protocol bodies are raised without any database lookup.
                    if (OnReceiveMessageEventHandle != null)
                        OnReceiveMessageEventHandle(this, e);
                    return true;
                }

                // The lookup is keyed by room JID or sender user together with the message id.
                bool isexist = await Global.SQLiteClient.IsExsitMessage(userid, e.id); //如果该消息已存入数据库，则不用再存

                // The current user's own chatroom messages are raised even when already stored.
                if (!isexist || (name == Global.CurrentUserName && e.isChatroom))
                {
                    if (OnReceiveMessageEventHandle != null)
                        OnReceiveMessageEventHandle(this, e);
                    return true;
                }
                return false;

            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());
                // A failure also returns true, so callers cannot tell it from a delivered message.
                return true;
            }
        }

        /// <summary>
        /// Backing delegate for ChatroomSubjectChangedEvent, updated with the same compare-exchange
        /// loop.
        /// </summary>
        private ChatroomSubjectChangedEventHandler ChatroomSubjectChangedEventHandle;

        public event ChatroomSubjectChangedEventHandler ChatroomSubjectChangedEvent
        {
            add
            {
                ChatroomSubjectChangedEventHandler Handler = ChatroomSubjectChangedEventHandle;
                ChatroomSubjectChangedEventHandler Compare;
                do
                {
                    Compare = Handler;
                    var Combine = (ChatroomSubjectChangedEventHandler)Delegate.Combine(Compare, value);
                    Handler = Interlocked.CompareExchange(ref ChatroomSubjectChangedEventHandle, Combine, Compare);
                }
                while (!ReferenceEquals(Handler, Compare));
            }

            remove
            {
                ChatroomSubjectChangedEventHandler Handler = ChatroomSubjectChangedEventHandle;
                ChatroomSubjectChangedEventHandler Compare;
                do
                {
                    Compare = Handler;
                    var Removed = (ChatroomSubjectChangedEventHandler)Delegate.Remove(Compare, value);
                    Handler = Interlocked.CompareExchange(ref ChatroomSubjectChangedEventHandle, Removed, Compare);
                }
                while (!ReferenceEquals(Handler, Compare));
            }
        }


        /// <summary>
        /// Wraps the room JID and new name in ChatroomSubjectChangedEventArgs and raises the event
        /// synchronously.
        /// </summary>
        protected void OnChatroomSubjectChangedEvent(string roomjid, string roomname)
        {
            if (this.ChatroomSubjectChangedEventHandle != null)
                this.ChatroomSubjectChangedEventHandle(this, new ChatroomSubjectChangedEventArgs(roomjid, roomname));
        }


        /// <summary>
        /// Renames the room in the chatroom table, then in message center records, then raises the
        /// event. If either database call throws, the error is logged and the event is not raised;
        /// the method returns true in every case.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> UpdateChatroomSubject(string jid, string name, string time)
        {
            try
            {
                await Global.SQLiteClient.UpdateChatroom(jid, name, time);
                await Global.SQLiteClient.UpdateMessageCenterRecordName(jid, name);
                OnChatroomSubjectChangedEvent(jid, name);
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());
            }

            return true;

        }

        /// <summary>
        /// Backing delegate for ChatroomDestoryEvent, updated with the same compare-exchange loop.
        /// </summary>
        private ChatroomDestroyEventHandler ChatroomDestoryEventHandle;

        public event ChatroomDestroyEventHandler ChatroomDestoryEvent
        {
            add
            {
                ChatroomDestroyEventHandler Handler = ChatroomDestoryEventHandle;
                ChatroomDestroyEventHandler Compare;
                do
                {
                    Compare = Handler;
                    var Combine = (ChatroomDestroyEventHandler)Delegate.Combine(Compare, value);
                    Handler = Interlocked.CompareExchange(ref ChatroomDestoryEventHandle, Combine, Compare);
                }
                while (!ReferenceEquals(Handler, Compare));
            }

            remove
            {
                ChatroomDestroyEventHandler Handler = ChatroomDestoryEventHandle;
                ChatroomDestroyEventHandler Compare;
                do
                {
                    Compare = Handler;
                    var Removed = (ChatroomDestroyEventHandler)Delegate.Remove(Compare, value);
                    Handler = Interlocked.CompareExchange(ref ChatroomDestoryEventHandle, Removed, Compare);
                }
                while (!ReferenceEquals(Handler, Compare));
            }
        }



        /// <summary>
        /// 响应聊天室销毁
        /// </summary>
        private async System.Threading.Tasks.Task OnChatroomDestory(string roomjid, int status)
        {
            // Destroy results are dropped when no chat page exists.
            if (Global.ChatPage != null)
            {
                Global.ChatPage.OnChatroomDestoryed(roomjid, status);
            }
        }


        private void xmpp_OnError(object sender, Exception e)
        {
            // Clearing the guard lets a later Connect try again.
            _isOperating = false;
            Global.Log.Error("connect to server errored,the reason is:" + e.Message.ToString());

            this.IsConnected = false;
            OnLoginEvent(1, false);
        }


        /// <summary>
        /// xmpp状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="state"></param>
        private void xmpp_statusChnaged(object sender, XmppConnectionState state)
        {
            Global.Log.Info("xmpp_statusChnaged ,the state is:" + state.ToString());
        }

        /// <summary>
        /// Passing error true separates a rejected login from a transport failure, which
        /// xmpp_OnError and xmpp_OnClose report with false.
        /// </summary>
        private void xmpp_OnAuthError(object sender, Element element)
        {
            _isOperating = false;
            if (element.Value != null)
            {
                Global.Log.Error("connect to server errored,the reason is:" + element.Value.ToString());
            }
            this.IsConnected = false;
            OnLoginEvent(1, true);
        }

        /// <summary>
        /// Only logs; neither IsConnected nor _isOperating changes here.
        /// </summary>
        private void xmpp_OnStreamError(object sender, Element element)
        {
            if (element.Value != null)
            {
                Global.Log.Error("xmpp_OnStreamError ,the reason is:" + element.Value.ToString());
            }
        }


        private void xmpp_OnClose(object sender)
        {
            _isOperating = false;
            // Counts every close, including one started by Close.
            Global.DisConnectCounts++;
            Global.Log.Error("触发关闭链接事件：xmpp_OnClose");
            this.IsConnected = false;
            OnLoginEvent(1, false);


        }

        /// <summary>
        /// Presence stanzas are ignored.
        /// </summary>
        private void xmpp_OnPresence(Object sender, Presence status)
        {


        }

        private void xmpp_OnMessage(object sender, Message message)
        {
            try
            {
                MessageEventArgs chatMessage = new MessageEventArgs();

                // For one-to-one chat account is only the user part of From, without domain or
                // resource; for groupchat it is replaced below by the full JID.
                chatMessage.account = message.From.User;
                chatMessage.to = message.To.User;
                chatMessage.id = message.Id;
                chatMessage.hasRead = false;

                var xBodyelement = message.SelectSingleElement("delay", "urn:xmpp:delay");
                if (xBodyelement != null)
                {
                    // The delayed-delivery stamp is kept as the raw attribute string; without that
                    // element sendtime stays null.
                    chatMessage.sendtime = xBodyelement.Attribute("stamp").ToString();
                }

                //易信设备类型
                var xBodyelementDeviceType = message.SelectSingleElement("x", "jabber:x:quadatec_devicetype");
                if (xBodyelementDeviceType != null)
                {
                    // int.Parse throws on a missing or non-numeric value; the outer catch logs it
                    // and the whole message is dropped.
                    chatMessage.deviceType = (ClientDeviceType)int.Parse(xBodyelementDeviceType.Attribute("value"));
                }
                //反馈服务器,该消息发送方已读
                var xBodyelemente = message.SelectSingleElement("x", "jabber:x:quadatec_read");
                if (xBodyelemente != null)
                {
                    // Any positive value marks the message as read by its sender; zero or negative
                    // leaves hasRead false.
                    int ele = int.Parse(xBodyelemente.Attribute("value"));
                    if (ele > 0)
                    {
                        chatMessage.hasRead = true;
                    }
                }

                chatMessage.message = message.Body;

                // Types other than chat and groupchat keep isChatroom false and continue as plain
                // messages.
                if (message.Type == MessageType.chat)
                {
                    chatMessage.isChatroom = false;
                }
                else if (message.Type == MessageType.groupchat)
                {
                    chatMessage.account = message.From.ToString();
                    chatMessage.isChatroom = true;

                    // A groupchat message with a subject only renames the room and is not raised
                    // as a message; the room JID is the part of From before '/', and the time is
                    // the delay stamp or null.
                    var subject = message.SelectSingleElement("subject");
                    if (subject != null)
                    {
                        //如果是带主题消息，直接切换主题，不显示消息内容
                        string roomjid = chatMessage.account;
                        string roomsubject = subject.Value;
                        if (chatMessage.account.IndexOf("/") >= 0)
                        {
                            string[] ids = chatMessage.account.Split('/');
                            roomjid = ids[0];
                        }
                        //切换主题
                        UpdateChatroomSubject(roomjid, roomsubject, chatMessage.sendtime);

                        return;
                    }
                }
                Global.Log.Info("dev test : receive message <<=========\n " + message.ToString());

                // OnReciveMessage's task is not awaited, so this handler returns before the
                // database lookup finishes.
                if (!string.IsNullOrEmpty(chatMessage.message)) //内容不为空的消息才会响应
                {
                    OnReciveMessage(chatMessage);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("parse message failed,the reason is:" + ex.Message.ToString());
            }
        }

        private void xmpp_OnIq(object sender, IQ iq)
        {
            try
            {
                // The ping check runs before the filters below, so a reply from a JID without '@'
                // still counts.
                if (iq.Id == TestPingID)
                {
                    ReciveTestPingTime = new TimeSpan(DateTime.Now.Ticks);
                    HasRecevieTestPing = true;
                }

                if (iq.From == null)
                {
                    return;
                }

                string roomjid = iq.From.ToString();
                // IndexOf of 0 or less rejects JIDs with no '@' and JIDs that start with it.
                if (roomjid.IndexOf("@") <= 0)
                {
                    return;
                }

                // result maps to 0, error to 1, and any other type to -1; every IQ that passes the
                // filters above is forwarded as a chatroom destroy outcome.
                int status = -1;
                if (iq.Type == IqType.result)
                {
                    status = 0;
                }
                else if (iq.Type == IqType.error)
                {
                    status = 1;
                }
                OnChatroomDestory(roomjid, status);
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());

            }
        }

        private void xmpp_OnLogined(object sender)
        {
            _isOperating = false;
            this.IsConnected = true;
            // Status 0 tells subscribers the session is ready.
            OnLoginEvent(0, false);
        }


        /// <summary>
        /// Connects only when offline and no open or close is in progress. _isOperating is cleared
        /// by the login, error, auth error and close callbacks, or here when opening throws.
        /// </summary>
        public void Connect(string username, string password, string resource)
        {
            try
            {
                // Returns when already online or while a previous open or close is still pending.
                if (this.IsConnected || _isOperating) //如果当前状态已经是连接状态了
                {
                    return;
                }

                _isOperating = true;
                conn.Username = username;
                // An empty resource keeps whatever Resource conn already holds.
                if (!string.IsNullOrEmpty(resource)) //如果没有传值，则用设置项中的
                {
                    conn.Resource = resource;
                }

                conn.Password = password;

                conn.Server = Global.XMPPClient.IM_Server;
                // With a proxy IP the socket goes to the proxy, while the XMPP domain stays the IM
                // server.
                if (!string.IsNullOrEmpty(Global.http_proxy_ip))
                {
                    conn.ConnectServer = Global.http_proxy_ip;
                }
                else
                {
                    conn.ConnectServer = this.IM_Server;
                }

                conn.Priority = 0;
                // Connects in plain text on port 5222 and upgrades through STARTTLS rather than
                // opening a TLS socket directly.
                conn.Port = 5222;
                conn.UseSSL = false;
                conn.UseStartTLS = true;
                conn.AutoPresence = true;
                conn.AutoRoster = true;
                conn.KeepAlive = true;
                conn.AutoAgents = false;
                conn.KeepAliveInterval = 10;
                // With resolution off, ConnectServer is used as given and no DNS service lookup is
                // made.
                conn.AutoResolveConnectServer = false;

                conn.Open();
            }
            catch (Exception ex)
            {
                _isOperating = false;
                Global.Log.Error("连接IM服务器异常：" + ex.Message.ToString());
            }
        }

        public void Close()
        {
            try
            {
                // Returns when already offline or while an open or close is pending.
                if (!this.IsConnected || _isOperating) //如果当前状态已经是离线状态了
                {
                    return;
                }

                _isOperating = true;
                // IsConnected is cleared before conn.Close so another Close returns at the guard;
                // _isOperating stays set until xmpp_OnClose clears it.
                this.IsConnected = false;
                conn.Close();
            }
            catch (Exception e)
            {
                Global.Log.Error("close xmpp client failed,the reason is:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="message">消息内容</param>
        public void SendMessage(Element message)
        {
            try
            {
                // Logging sits in its own try, so a logging failure is never reported as a send
                // failure.
                conn.Send(message);
                try
                {
                    var receveiFeedBackElementIq = message as agsXMPP.protocol.client.IQ;
                    // IQ stanzas, which include pings, are sent without a log line.
                    if (receveiFeedBackElementIq == null)
                    {//不打印心跳
                        Global.Log.Info("connect status is " + conn.XmppConnectionState.ToString() + " \ndev test : send    message   =========>>\n" + message.ToString());
                    }
                }
                catch (Exception)
                { }
            }
            catch (Exception e)
            {
                Global.Log.Error("send message errored,the reason is:" + e.Message.ToString());
            }
        }

        public void RequestJoinChatroom(string roomjid, string userjid)
        {
            Presence presence = new Presence();
            presence.From = new Jid(userjid);
            // The nickname is the user name, "_" and Global.ResourceKey; OnReciveMessage cuts at
            // the first '_' to recover the user name.
            presence.To = new Jid(roomjid + "/" + Global.CurrentUserName + "_" + Global.ResourceKey); //后面附带设备类型
            // The muc-namespaced x child marks this presence as a room join request.
            Element x = new Element("x", "", "http://jabber.org/protocol/muc");
            presence.AddChild(x);

            SendMessage(presence);
        }

        /// <summary>
        /// Sends one presence with a fixed id, fixed JIDs and a muc#user child through SendMessage.
        /// </summary>
        public void Test()
        {
            Presence p = new Presence();

            p.Id = "110011";
            p.From = new Jid("10000000001@203.0.113.10");
            p.To = new Jid("1111@100000.203.0.113.10/10000000002");
            Element x = new Element("x", "", "http://jabber.org/protocol/muc#user");
            p.AddChild(x);


            SendMessage(p);
        }

        /// <summary>
        /// xmpp_OnIq records the reply only when TestPingID holds the same id as messageid.
        /// </summary>
        public void SendPing(string messageid)
        {
            IQ iq = new IQ();
            iq.Id = messageid;
            iq.Type = IqType.get;
            iq.Query = new Element("ping", "", "urn:xmpp:ping");

            SendMessage(iq);
        }
        /// <summary>
        /// Built by xmpp_OnMessage and passed to OnReceiveMessageEvent subscribers; deviceType
        /// stays UNKNOWN when the device element is absent, and hasDeal starts false.
        /// </summary>
        public class MessageEventArgs
        {
            public MessageEventArgs()
            {
                this.deviceType = ClientDeviceType.UNKNOWN;
                this.hasDeal = false;
            }


            /// <summary>
            /// 发送内容
            /// </summary>
            public string message { get; set; }

            /// <summary>
            /// 发送方式
            /// </summary>
            public string account { get; set; }

            /// <summary>
            /// 发送时间
            /// </summary>
            public string sendtime { get; set; }


            /// <summary>
            /// 发送目标
            /// </summary>
            public string to { get; set; }

            /// <summary>
            /// id
            /// </summary>
            public string id { get; set; }

            /// <summary>
            /// 是否是聊天室消息
            /// </summary>
            public bool isChatroom { get; set; }
            /// <summary>
            /// 该消息发送方是否已读消息
            /// </summary>
            public bool hasRead { get; set; } //该消息发送方是否已读消息

            /// <summary>
            /// 同一设备是否回复消息，用于消息中心的自动回复消息
            /// </summary>
            public bool hasDeal { get; set; }

            /// <summary>
            /// 易信设备类型
            /// </summary>
            public ClientDeviceType deviceType
            {
                get;
                set;
            }
        }


        /// <summary>
        /// 聊天室主题更改事件
        /// </summary>
        public class ChatroomSubjectChangedEventArgs
        {
            /// <summary>
            /// Carries the room JID and its new name to ChatroomSubjectChangedEvent subscribers.
            /// </summary>
            public ChatroomSubjectChangedEventArgs(string jid, string name)
            {
                this.roomjid = jid;
                this.roomname = name;
            }

            /// <summary>
            /// 聊天室jid
            /// </summary>
            public string roomjid { get; set; }


            /// <summary>
            /// 聊天室最新的名称
            /// </summary>
            public string roomname { get; set; }
        }
    }
}
