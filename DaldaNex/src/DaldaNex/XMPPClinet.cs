/*
 * Wraps a single agsXMPP connection that logs in with settings from ConfigManager and turns
 * incoming stanzas into events for the rest of the program. Init must run before Connect so the
 * handlers are attached. Connect, the handlers and Close share the IsConnected and IsOperating
 * flags; login outcomes go out through XMPPLoginEvent, with status 0 for logged in and 1 for an
 * error or close. Incoming messages are parsed in xmpp_OnMessage: a groupchat subject updates the
 * stored room name, while other non-empty bodies pass through the duplicate filter in
 * OnReciveMessage before OnReceiveMessageEvent is raised. Incoming IQs record ping replies by id,
 * and IQs from a user JID are forwarded as room-destroy results.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using agsXMPP;
using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;
using DaldaNex.Helper;

namespace DaldaNex
{
    public class XMPPClinet
    {
        /// <summary>
        /// The one connection used for the whole lifetime of this object; Init attaches handlers to
        /// it and UnInit detaches them.
        /// </summary>
        private XmppClientConnection conn = new XmppClientConnection();
        private string _testpingID = "";
        /// <summary>
        /// Set from DateTime.Now.Ticks when the ping reply arrives, so it holds a point in time
        /// since DateTime.MinValue rather than a duration.
        /// </summary>
        private TimeSpan _recevie_testpingTime;
        /// <summary>
        /// Only ever set to true in this class; a caller waiting for the next reply must clear it
        /// first.
        /// </summary>
        private bool _hasRecevieTestPing = false;
        /// <summary>
        /// True from the start of Connect until a login, error, auth-error or close handler reports
        /// a result; Connect refuses to start while it is set.
        /// </summary>
        private bool _isOperating = false;
        private bool _isConnected = false;
        private bool _isInited = false;

        /// <summary>
        /// 初始化信息
        /// </summary>
        public XMPPClinet()
        {

        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(string pro = null)
        {
            //设置省的配置
            if (!string.IsNullOrEmpty(pro))
            {
                // The province config is applied on every call, before the guard below, so a later
                // Init can change it even though the handlers are already bound.
                conn.SetProvinceConfig(pro);
            }
            //窗口加载和登录时都会调用，接口只绑定一次
            if (_isInited)
                return;
            // Set before binding so a second call returns early instead of subscribing every
            // handler twice and raising each event twice.
            _isInited = true;
            //绑定接口


            //xmpp已经登录
            conn.OnLogin += this.xmpp_OnLogined;

            //收到消息
            conn.OnMessage += this.xmpp_OnMessage;

            //收到IQ(iq就是'Info/Query'，询问/应答机制，类似于http中的请求/回复机制)
            conn.OnIq += this.xmpp_OnIq;

            //收到状态改变
            conn.OnPresence += this.xmpp_OnPresence;

            conn.OnClose += this.xmpp_OnClose;

            //发生验证错误
            conn.OnAuthError += this.xmpp_OnAuthError;

            //发现错误
            conn.OnError += this.xmpp_OnError;

            // Socket errors share xmpp_OnError, so they report the same status 1 with error=false
            // as general errors.
            conn.OnSocketError += this.xmpp_OnError;

            //流出现错误
            conn.OnStreamError += this.xmpp_OnStreamError;


            //连接状态发送改变
            conn.OnXmppConnectionStateChanged += this.xmpp_statusChnaged;
        }

        /// <summary>
        /// 反初始化
        /// </summary>
        public void UnInit()
        {
            //反绑定接口
            conn.OnLogin -= this.xmpp_OnLogined;
            conn.OnMessage -= this.xmpp_OnMessage;
            conn.OnIq -= this.xmpp_OnIq;
            conn.OnPresence -= this.xmpp_OnPresence;
            conn.OnClose -= this.xmpp_OnClose;
            conn.OnAuthError -= this.xmpp_OnAuthError;
            conn.OnError -= this.xmpp_OnError;
            conn.OnSocketError -= this.xmpp_OnError;
            conn.OnStreamError -= this.xmpp_OnStreamError;
            conn.OnXmppConnectionStateChanged -= this.xmpp_statusChnaged;
            // Clearing the guard lets a later Init bind the handlers again.
            _isInited = false;

            // The handlers are detached before Close, so xmpp_OnClose does not run for this close:
            // no XMPPLoginEvent is raised and DisConnectCounts is not incremented.
            conn.Close();
            IsOperating = false;
        }

        public string TestPingID { get => _testpingID; set => _testpingID = value; }
        public TimeSpan ReciveTestPingTime { get => _recevie_testpingTime; set => _recevie_testpingTime = value; }
        public bool HasRecevieTestPing { get => _hasRecevieTestPing; set => _hasRecevieTestPing = value; }
        /// <summary>
        /// Reads and writes ConfigManager.IMServer directly, so the value is shared with everything
        /// else that uses ConfigManager.
        /// </summary>
        public string IM_Server { get => ConfigManager.IMServer; set => ConfigManager.IMServer = value; }
        public bool IsOperating { get => _isOperating; set => _isOperating = value; }
        public bool IsConnected { get => _isConnected; set => _isConnected = value; }
        /// <summary>
        /// Built fresh on each read as Username@IM_Server with no resource, e.g. user "u1" on
        /// server "s" gives "u1@s".
        /// </summary>
        public Jid MyJID { get => new Jid(conn.Username + "@" + IM_Server); }

        //登录响应事件
        public delegate void XMPPLoginEventHandler(object sender, int status, bool error);
        /// <summary>
        /// Status 0 means logged in and 1 means failure or close; error is true only when it comes
        /// from the auth-error handler.
        /// </summary>
        public event XMPPLoginEventHandler XMPPLoginEvent;
        protected void OnLoginEvent(int status, bool error)
        {
            if (XMPPLoginEvent != null)
                XMPPLoginEvent(this, status, error);
        }

        // 回调函数(收到消息)
        public delegate void OnReceiveMessageEventHandler(object sender, MessageEventArgs e);
        public event OnReceiveMessageEventHandler OnReceiveMessageEvent;

        public class MessageEventArgs
        {
            public MessageEventArgs()
            {
                // Stays UNKNOWN when the incoming message carries no device-type element.
                deviceType = DeviceType.UNKNOWN;
            }
            public string message { get; set; }
            public string account { get; set; }
            public string sendtime { get; set; }
            public string to { get; set; }
            public string id { get; set; }
            public bool isChatroom { get; set; }
            public bool hasRead { get; set; }
            public DaldaNex.Helper.DeviceType deviceType { get; set; }
        }

        /// <summary>
        /// Returns false only when the message is dropped as a duplicate; otherwise, even after an
        /// exception, it returns true.
        /// </summary>
        public async Task<bool> OnReciveMessage(MessageEventArgs e) {
            try
            {
                string account = e.account;
                string usernameAccount = account;

                if (e.isChatroom) {
                    // A room sender looks like "room1@conf/alice_pc": the part before '/' becomes
                    // the account and "alice_pc" the member, which the split on '_' then reduces
                    // to "alice".
                    if (account.IndexOf("/") >= 0)
                    {
                        var accountArray = account.Split('/');
                        account = accountArray[0];
                        usernameAccount = accountArray[1];
                    }
                    var chatMember = usernameAccount.Split('_');
                    usernameAccount = chatMember[0];
                }


                // Messages carrying either server feedback marker are always passed on; any other
                // message whose id is already stored for this account counts as a duplicate.
                if (e.message.IndexOf("server_feedback_client_msg@@@cymera-oncon@@@v1.0") < 0 && e.message.IndexOf("server_feedback_msg@@@cymera-oncon@@@v1.0") < 0 && Global.SQLiteClient.IsExsitMessage(account, e.id))
                {
                    // A stored chat-room message is still passed on when the member is the current
                    // user, matching the "user_resource" nickname built in RequestJoinChatroom.
                    if (usernameAccount != ConfigManager.CurrentUserName || !e.isChatroom) {
                        Global.Log.Info("XMPP接收消息返回: Chatroom account=> " + usernameAccount);
                        return false;
                    }
                }

                if (OnReceiveMessageEvent != null) {
                    OnReceiveMessageEvent(this, e);
                }
            }
            catch (Exception ex) {
                // The exception is only logged, so the caller cannot tell a failed dispatch from a
                // delivered one.
                Global.Log.Error("XMPP接收消息异常2: " + ex.Message.ToString());
            }
            
            return true;
        }

        /// <summary>
        /// The room name is written first and then the message-centre name; if the first update
        /// throws, the second is skipped and only a log entry remains.
        /// </summary>
        private async Task<bool> OnUpdateChatroomInfo(string jid, string name, string time) {
            //更新聊天群名称
            try
            {
                await Global.SQLiteClient.UpdateChatroom(jid, name, time);
                //更新会话中心的显示名
                await Global.SQLiteClient.UpdateMessageCenterRecordName(jid, name);
            }
            catch(Exception ex){
                Global.Log.Error(ex.Message.ToString());
            }
            return true;
        }

        private async Task OnChatroomDestory(string roomjid, int status)
        {
            // The destroy result is forwarded only while the shared content view exists; otherwise
            // it is silently discarded.
            if (PagesHelper.ExpFindExpertContentView != null) {
                PagesHelper.ExpFindExpertContentView.OnChatroomDestoryed(roomjid, status);
            }
        }

        //收到底层匹配响应事件信息
        void xmpp_OnError(object sender, Exception e)
        {
            Global.Log.Error("connect to server errored,the reason is:" + e.Message.ToString());
            // Clearing both flags lets the next Connect call start a new attempt.
            IsOperating = false;
            IsConnected = false;
            OnLoginEvent(1, false);
        }

        //收到底层匹配响应事件信息
        void xmpp_statusChnaged(object sender, XmppConnectionState state)
        {
            Global.Log.Info("xmpp_statusChnaged ,the state is:" + state.ToString());
        }

        //xmpp验证错误回调事件
        void xmpp_OnAuthError(object sender, Element element)
        {
            if (element.Value != null)
                Global.Log.Error("connect to server errored,the reason is:" + element.Value.ToString());
            IsOperating = false;
            IsConnected = false;
            // The only login result reported with error=true, which lets listeners tell a rejected
            // login from a network failure.
            OnLoginEvent(1, true);
        }

        void xmpp_OnStreamError(object sender, Element element)
        {
            // Stream errors are only logged; the flags stay as they are and no login event is
            // raised.
            if (element.Value != null)
                Global.Log.Error("xmpp_OnStreamError ,the reason is:" + element.Value.ToString());
        }

        void xmpp_OnClose(object sender)
        {
            Global.Log.Error("触发关闭链接事件：xmpp_OnClose");
            // Counts every close event, including those that follow a successful login.
            ConfigManager.DisConnectCounts++;
            IsOperating = false;
            IsConnected = false;
            OnLoginEvent(1, false);
        }

        /// <summary>
        /// 收到底层匹配状态响应事件
        /// </summary>
        /// <param name="status"></param>
        void xmpp_OnPresence(object sender, Presence status)
        {
        }

        //收到底层xmpp消息
        void xmpp_OnMessage(object sender, agsXMPP.protocol.client.Message message)
        {
            try
            {

                MessageEventArgs e= new MessageEventArgs();

                // From.User is only the local part; for groupchat it is replaced below with the
                // full JID including the resource.
                e.account = message.From.User;
                e.to = message.To.User;
                e.id = message.Id;
                e.hasRead = false;

                Element deldy = message.SelectSingleElement("delay", "urn:xmpp:delay");
                if (deldy != null)
                {
                    // Without a delay element sendtime stays null and is passed on that way.
                    e.sendtime = deldy.Attribute("stamp").ToString();
                }
                Element domTypeNode = message.SelectSingleElement("x", "jabber:x:oncon_devicetype");
                if (domTypeNode != null)
                {
                    // A non-numeric value makes int.Parse throw; the catch below logs it and the
                    // message is dropped.
                    e.deviceType = (DeviceType)int.Parse(domTypeNode.Attribute("value"));
                }


                Element domReadNode = message.SelectSingleElement("x", "jabber:x:oncon_read");
                if (domReadNode != null) {
                    int res=0;
                    // A failed parse leaves res at 0, so hasRead is true only for a positive value
                    // such as "1".
                    int.TryParse(domReadNode.Attribute("value"), out res);
                    e.hasRead = res > 0;
                }

                Global.Log.Info("XmppMsg Id: " + e.id +" sendtime:"+e.sendtime);

                e.message = message.Body;

                // Types other than chat and groupchat keep isChatroom false and are passed on like
                // private chat.
                if (message.Type == agsXMPP.protocol.client.MessageType.chat)
                {
                    e.isChatroom = false;
                }
                else if (message.Type == agsXMPP.protocol.client.MessageType.groupchat)
                {
                    e.account = message.From.ToString();
                    e.isChatroom = true;

                    // A subject marks a room-info update, so the message is not passed on even
                    // when it also has a body.
                    Element subject = message.SelectSingleElement("subject");
                    if (subject != null){
                        string roomjid = e.account;
                        string roomname = subject.Value;

                        if (e.account.IndexOf("/") >= 0)
                        {
                            // Strips the resource, e.g. "room1@conf/alice_pc" becomes
                            // "room1@conf".
                            var accountArray = e.account.Split('/');
                            roomjid = accountArray[0];
                        }

                        // Not awaited, so the log line and return run before the database updates
                        // finish.
                        OnUpdateChatroomInfo(roomjid, roomname, e.sendtime);

                        Global.Log.Info("XMPP 更新 "+roomname+" 信息后返回.");
                        return;
                    }
                }

                // Messages with an empty or null body are skipped and never reach OnReciveMessage.
                if (!string.IsNullOrEmpty(e.message))
                {
                    OnReciveMessage(e);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("XMPP接收消息异常: " + ex.Message.ToString());
            }
        }

        //收到底层Iq响应事件
        void xmpp_OnIq(object sender, IQ iq)
        {
            try
            {

                // Checked before the From test, so a ping reply with no From is still recorded.
                if (iq.Id == TestPingID)
                {
                    ReciveTestPingTime = new TimeSpan(DateTime.Now.Ticks);
                    HasRecevieTestPing = true;
                }

                if (iq.From == null)
                    return;

                string from = iq.From.ToString();
                // Senders with no '@', or with '@' first, are ignored; server-domain replies such
                // as ping results stop here.
                if (from.IndexOf("@") <= 0)
                {
                    return;
                }

                //群销毁
                int status = -1;
                // Result maps to 0, error to 1, and any other type stays at -1.
                if (iq.Type == agsXMPP.protocol.client.IqType.result)
                {
                    status = 0;
                }
                else if (iq.Type == agsXMPP.protocol.client.IqType.error)
                {
                    status = 1;
                }

                // Every IQ from a user JID reaches OnChatroomDestory, not only replies to a room
                // destroy request.
                OnChatroomDestory(from, status);

            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());
            }
        }

        void xmpp_OnLogined(object sender)
        {
            IsOperating = false;
            IsConnected = true;
            OnLoginEvent(0, false);
        }


        /// <summary>
        /// 连接服务器
        /// </summary>
        public void Connect(string username,string password,string resource)
        {

            try
            {
                // A second call during an attempt or after login does nothing and raises no event.
                if (IsConnected || IsOperating)
                    return;

                IsOperating = true;
                conn.Username = username;
                // Without a resource the connection keeps whatever resource it had before.
                if(!string.IsNullOrEmpty(resource))
                    conn.Resource = resource;
                conn.Password = password;
                conn.Server = IM_Server;
                // The connect host is the configured server itself, and with
                // AutoResolveConnectServer off no other host is looked up.
                conn.ConnectServer = IM_Server;
                conn.Priority = 0;
                conn.Port = ConfigManager.IMPort;
                conn.UseSSL = false;
                conn.AutoPresence = true;
                conn.AutoRoster = true;
                conn.KeepAlive = true;
                conn.AutoAgents = false;
                //keepalive很必要
                conn.KeepAliveInterval = 10;
                conn.AutoResolveConnectServer = false;
                // Open returns before login completes; the result arrives through the handlers,
                // which also clear IsOperating.
                conn.Open();
            }
            catch(Exception ex)
            {
                // Only exceptions thrown synchronously by setup or Open reach this point; clearing
                // the flag allows a retry.
                IsOperating = false;
                Global.Log.Error("连接IM服务器异常：" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public void Close()
        {
            try
            {
                // The flags are cleared before Close, so they are false even if Close throws.
                IsConnected = false;
                IsOperating = false;
                conn.Close();
            }
            catch (Exception ex)
            {
                Global.Log.Error("close xmpp client failed,the reason is:" + ex.Message.ToString());
            }
        }

        public void SendMessage(Element message)
        {
            try
            {
                conn.Send(message);
                // Logged after Send, so a failed send writes only the error and not the stanza.
                Global.Log.Info("发送消息给IM==>>\n" + message.ToString());
            }
            catch (Exception ex)
            {
                Global.Log.Error("发送消息给IM异常:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// 请求加入聊天室
        /// </summary>
        public void RequestJoinChatroom(string roomjid, string userjid)
        {
            // The nickname is CurrentUserName + "_" + ResourceKey, e.g. "alice" and "pc" give
            // "room1@conf/alice_pc"; OnReciveMessage splits it back on '/' and '_'.
            Presence presence = new Presence();
            presence.From = new Jid(userjid);
            presence.To = new Jid(roomjid + "/" + ConfigManager.CurrentUserName + "_" + ConfigManager.ResourceKey); //后面附带设备类型
            Element x = new Element("x", "", "http://jabber.org/protocol/muc");
            presence.AddChild(x);
            SendMessage(presence);
        }

        public void Test()
        {
            Presence message = new Presence();
            message.Id = "110011";
            message.From = new Jid("10000000001@203.0.113.10");
            message.To = new Jid("1111@100000.203.0.113.10/10000000002");
            Element domNode3 = new Element("x", "", "http://jabber.org/protocol/muc#user");
            message.AddChild(domNode3);
            SendMessage(message);
        }

        /// <summary>
        /// messageid becomes the IQ id; a caller must put the same value in TestPingID for
        /// xmpp_OnIq to record the reply.
        /// </summary>
        public void SendPing(string messageid)
        {
            string nowstate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            IQ iq = new IQ(agsXMPP.protocol.client.IqType.get);
            iq.Id = messageid;
            iq.Query = new Element("ping", "", "urn:xmpp:ping");
            SendMessage(iq);
         }

        /// <summary>
        /// 回馈消息
        /// </summary>
        /// <param name="account"></param>
        /// <param name="id"></param>
        /// <param name="isChatroom"></param>
        /// <returns></returns>
        public async Task<bool> SendFeedbackMessage(string account, string id,bool isChatroom)
        {
            try
            {
                //回馈消息--不显示
                agsXMPP.protocol.client.Message message = new agsXMPP.protocol.client.Message();
                // A bare account gets the server appended, e.g. "1001" becomes "1001@" plus
                // IM_Server; an account that already has '@' is used as is.
                message.To = account.IndexOf("@")>=0 ? new Jid(account):new Jid(account + "@" + Global.XMPPClient.IM_Server);
                message.From = new Jid(ConfigManager.CurrentUserName + "@" + Global.XMPPClient.IM_Server + "/" + ConfigManager.ResourceKey);
                if(isChatroom)
                    message.Type = MessageType.groupchat;
                else
                    message.Type = MessageType.chat;
                message.Id = id;
                // The body carries its own feedback marker, not either of the two that
                // OnReciveMessage lets through.
                message.Body = "m1_feedback_msg@@@cymera-oncon@@@v1.0";

                Element domNode = new Element("x", "", "jabber:x:oncon_devicetype");
                domNode.SetAttribute("value", "2");
                message.AddChild(domNode);
                Global.Log.Info("回馈IM消息==>>");
                // Sends through Global.XMPPClient rather than this instance, so the shared
                // client's connection is used.
                Global.XMPPClient.SendMessage(message);

               
            }
            catch (Exception ex)
            {
                Global.Log.Error("==>>回馈IM消息异常：" + ex.Message.ToString());
            }
            // Runs after the catch too, so success is logged and true is returned even when
            // building or sending the message failed.
            Global.Log.Info("回馈消息成功\n");
            return true;
        }
    }
}
