using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Runtime.Serialization.Formatters.Binary;
using DaldaNex.Helper;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using DaldaNex.BaseClass;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static DaldaNex.XMPPClinet;

namespace DaldaNex
{
    public partial class MyMessageHandler
    {
        //消息时间超时退出
        private System.Windows.Threading.DispatcherTimer cleanTimer = null;
        public EventHandler ForceUpdateEvent;

        public DataModel.OnReciveRequirtmentCircleSystemMessageHandle RequirementCircleSystemMessageEvent;
        public DataModel.OnReciveProjectCircleSystemMessageHandle ProjectCircleSystemMessageEvent;
        public DataModel.OnReciveCircleChatMsgHandle RequirmentCircleChatMsgEvent;
        public DataModel.OnReciveCircleChatMsgHandle ProjectCircleChatMessageEvent;
        public DataModel.OnCircleAddMemberMessageHandle RCircleAddMemberEvent;
        public DataModel.OnCircleAddMemberMessageHandle ProjectCircleAddMemberEvent;
        public DataModel.OnRequirtmentCircleSystemNotify RequirmentMessageNotifyEvent;
        public DataModel.OnProjectCircleSystemNotify ProjectMessageNotifyEvent;

        public DataModel.OnReciveBusinessSystemMessageHandle AskBusinessSystemMessageEvent;
        public DataModel.OnReciveBusinessChatMsgHandle AskBusinessChatMessageEvent;
        public DataModel.OnBusinessAddMemberMessageHandle AskBusinessAddMemberEvent;

        public DataModel.OnReciveBusinessSystemMessageHandle ExpBusinessSystemMessageEvent;
        public DataModel.OnReciveBusinessChatMsgHandle ExpBusinessChatMessageEvent;
        public DataModel.OnBusinessAddMemberMessageHandle ExpBusinessAddMemberEvent;

        public EventHandler<QuestionEventArgs> MessageNotifyEvent;
        
        public async Task<bool> Init()
        {
            //添加事件绑定
            XmppClient.Messager.OnReceiveMessageHandler += OnReceiveMessage;

            // StartMonitor blocks on this event, so it must exist before the monitor task is
            // started below.
            autoEventHandle = new AutoResetEvent(false);

            Global.Log.Info("***获取角色专家、热线、公司、用户等人员信息***");
            // The address books are loaded before the monitor starts, because the handlers resolve
            // names and sids through AddressbookManager.
            AddressbookManager.Call.InitializeHotlineAddressBook();
            AddressbookManager.Call.InitializeExpertAddressBook();
            AddressbookManager.Call.InitializeYwstaffrolesAddressBook();
            AddressbookManager.Call.InitializeOrganizationsAddressBook();
            AddressbookManager.Call.InitializeUserAddressBook();

            //启动信令清理任务
            Global.Log.Info("***启动信令清理任务***");
            // Cleanup runs once straight away, so ids left from before Init are aged out without
            // waiting for the first 60-minute tick.
            CleanTimerTick(null, null);
            cleanTimer = new System.Windows.Threading.DispatcherTimer();
            cleanTimer.Tick += new EventHandler(CleanTimerTick);
            // Cleanup runs hourly. Between ticks, ids older than intervalClean stay in the list
            // and keep suppressing duplicates.
            cleanTimer.Interval = TimeSpan.FromMinutes(60);
            cleanTimer.IsEnabled = true;

            Global.Log.Info("***启动处理消息任务***");
            //处理所有消息事件
            _ = Task.Run(() => StartMonitor());

            Global.Log.Info("***处理消息任务启动成功***");
            return true;
        }

        public async Task<bool> Uninit()
        {
            // Unsubscribing first stops new messages from being queued while the queue is drained
            // below.
            XmppClient.Messager.OnReceiveMessageHandler -= OnReceiveMessage;

            //停止清理
            cleanTimer?.Stop();

            //信令队列清理
            Global.Log.Info("***清理信令队列***");
            if (messageQueue != null)
            {
                // Queued messages that were never handled are discarded. Ids already in
                // messageIdList are kept, so a redelivery of one of them is still treated as a
                // duplicate until cleanup ages it out.
                while (messageQueue.Count > 0)
                {
                    messageQueue.Dequeue();
                }
            }
            return true;
        }

        private void CleanTimerTick(object sender, EventArgs e)
        {
            DateTime currentTime = DateTime.Now;
            TimeSpan tsCurrentTime = new TimeSpan(currentTime.Ticks);
            lock (msgSyncObj)
            {
                for (int i = 0; i < messageIdList.Count; i++)
                {
                    // Duration() takes the absolute value of the age. An entry stamped later than
                    // the current time, for example after the system clock was set back, is still
                    // measured by its distance from now and is not treated as a negative age.
                    TimeSpan ts = tsCurrentTime.Subtract(new TimeSpan(messageIdList[i].time.Ticks)).Duration();
                    if (ts.TotalSeconds >= intervalClean)
                    {
                        // Ids older than intervalClean seconds are dropped from the seen-list.
                        // After that, a message arriving again with the same id is accepted as new
                        // by OnReceiveMessage. The list therefore bounds duplicate suppression to
                        // roughly intervalClean seconds plus up to one 60-minute timer period.
                        messageIdList.Remove(messageIdList[i]);
                    }
                }
            }
        }

        private void OnReceiveMessage(object sender, MessageEventArgs e)
        {
            lock (msgSyncObj)
            {
                MSG msg = new MSG(e.id, DateTime.Now);
                // Duplicate suppression is keyed only on the message id. Checking and adding
                // happen under msgSyncObj, so two receive callbacks carrying the same id cannot
                // both enqueue it.
                if (!messageIdList.Exists(p => p.id == e.id))
                {
                    messageIdList.Add(msg);
                    messageQueue.Enqueue(e);
                }
                else
                {
                    Global.Log.Info("忽略重复消息： ID = " + e.id);
                    // A duplicate returns before the event is signalled, so the monitor is not
                    // woken for a message it will never see.
                    return;
                }
            }
            // Set is called outside the lock. An AutoResetEvent collapses several Sets into one
            // wake-up, which is why StartMonitor drains the whole queue on each wake rather than
            // taking one item.
            this.autoEventHandle.Set();
        }

        public async Task StartMonitor()
        {
            MessageEventArgs e;
            while (true)
            {
                // The loop never exits. It blocks on the event until OnReceiveMessage signals that
                // at least one message has been queued.
                autoEventHandle.WaitOne();
                // The count is read without the lock only as a loop hint. It is rechecked inside
                // the lock before Dequeue, so a queue emptied by Uninit between the two reads does
                // not cause a Dequeue on an empty queue.
                while (messageQueue.Count > 0)
                {
                    lock (msgSyncObj)
                    {
                        if (messageQueue.Count > 0)
                        {
                            e = messageQueue.Dequeue();
                            // The handler is started but not awaited. The lock is held only long
                            // enough to dequeue and start it, and the work itself runs on the
                            // thread pool. Messages can therefore be processed concurrently and
                            // can finish out of arrival order.
                            _ = HandlerMessage(e);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 分析处理account
        /// </summary>
        /// <param name="orgAccount"></param>
        /// <returns></returns>
        private List<string> ParserAccount(string orgAccount)
        {
            string at01 = orgAccount;  //这个也可能出现在项目群后半部分，不可用用来对比
            string at02 = orgAccount;  //用于对比拆分
            string at03 = string.Empty;//用于对比拆分
            // A from-address without '/' is returned unchanged in the first two slots with an
            // empty third. For example, "room" gives { "room", "room", "" }.
            if (at01.IndexOf("/") >=0)
            {
                // For "room@host/user_res", the first slot becomes "room@host" and the resource
                // "user_res" is then split on '_' into "user" and "res". The result is {
                // "room@host", "user", "res" }.
                IList<string> at = UtilityHelper.SplitString(at01, '/');
                if (at.Count >= 2)
                {
                    at01 = at[0];
                    at02 = at[1];
                }
                // If the address has several '/', only the first two pieces are used. With a
                // single piece, at02 keeps the whole original string, so it is split on '_' as a
                // whole.
                at = UtilityHelper.SplitString(at02, '_');
                at02 = at.Count() > 0 ? at[0] : "";
                at03 = at.Count() > 1 ? at[1] : "";
            }
            // The list always has exactly three elements: room part, account part and suffix.
            return new List<string>() { at01, at02, at03 };
        }

        private async Task<bool> HandlerMessage(MessageEventArgs e)
        {
            await Task.Run(() =>
            {
                MessageData data = new MessageData();
                string account = e.from;
                //检测是否是资讯消息
                if (e.message.IndexOf("Import xiaoxidaoru ") >= 0)
                {
                    // The news payload is taken as everything after the first 19 characters, which
                    // is exactly the length of "Import xiaoxidaoru " including its trailing space.
                    // This only lines up when the message starts with that marker, even though the
                    // test above accepts the marker anywhere in the text.
                    string jsonContent = e.message.Substring(19);
                    JsonNews newsInfo = JsonConvert.DeserializeObject<JsonNews>(jsonContent);
                    if (newsInfo == null)
                    {
                        Global.Log.Info("资讯内容解析错误 "+ jsonContent);
                        return false;
                    }
                    OpNews ret = Global.SQLiteClient.AddToNews(newsInfo);
                    return true;
                }

                //检测是否是群聊邀请
                if (e.message.IndexOf("GroupChatInvitation") >= 0)
                {
                    // Each missing attribute becomes an empty string, except the room name, which
                    // becomes the text "NULL". The room name is cut at '@' before joining, so a
                    // missing name attribute joins a room called "NULL".
                    string room_jid = e.Body.FirstChild.Attributes["jid"] != null ? e.Body.FirstChild.Attributes["jid"].Value : "";
                    string room_name = e.Body.FirstChild.Attributes["name"] != null ? e.Body.FirstChild.Attributes["name"].Value : "NULL";
                    string room_from = e.Body.FirstChild.Attributes["inviter"] != null ? e.Body.FirstChild.Attributes["inviter"].Value : "";
                    string room_to = e.Body.FirstChild.Attributes["invitee"] != null ? e.Body.FirstChild.Attributes["invitee"].Value : "";
                    // Split('@')[0] works even when there is no '@', because it then returns the
                    // whole sender string.
                    Global.Log.Info("GroupChatInvitation: Received from " + e.from.Split('@')[0] + ", invitation: room: "+ room_name);
                    XmppClient.JoinMultiUserChat(room_name.Split('@')[0]);
                    return true;
                }

                // Only the first two parts are used here: the room for routing and the bare
                // account for the sub-handlers.
                string[] infoArray = ParserAccount(account).ToArray();
                if (infoArray == null || infoArray.Length <= 0)
                {
                    Global.Log.Info("*************************** This message is ignored (receive form account is null). ***************************");
                    return false;
                }
                string roomAccount = infoArray[0];
                account = infoArray[1];
                if (string.IsNullOrEmpty(roomAccount))
                {
                    Global.Log.Info("*************************** This message is ignored (receive room account is null). ***************************");
                    return false;
                }
                if (string.IsNullOrEmpty(account))
                {
                    Global.Log.Info("*************************** This message is ignored (receive account is null). ***************************");
                    return false;
                }
                // Messages from any room other than the three circle names fall through and are
                // reported as handled, with no further work.
                if (roomAccount.Equals(Global.AskCircleChatNameYw) ||roomAccount.Equals(Global.AskCircleChatName) || roomAccount.Equals(Global.ExpCircleChatName))
                {
                    //工单消息
                    if (roomAccount.Equals(Global.AskCircleChatNameYw))
                    {
                        // .Result blocks this pool thread until the YW handler finishes. For the
                        // YW room, a false result stops processing of this message here.
                        if (HandlerYwMessage(e).Result == false)
                        {
                            return false;
                        }
                    }
                    // This is a separate if, not else-if, so the room is compared against each
                    // name in turn. Only one branch can match because a single roomAccount value
                    // is tested.
                    if (roomAccount.Equals(Global.AskCircleChatName))
                    {
                        //这个需要耗时停留 10秒内需要处理完毕
                        if (!HandlerMessageCenter(e, account).Result)
                        {
                            Global.Log.Info("*************************** This message is ignored (HandlerMessageCenter fail). ***************************");
                            return false;
                        }
                    }
                    else if (roomAccount.Equals(Global.ExpCircleChatName))
                    {
                        if (!HandlerFindMessageCenter(e, account).Result)
                        {
                            Global.Log.Info("*************************** This message is ignored (HandlerFindMessageCenter fail). ***************************");
                            return false;
                        }
                    }
                }
                return true;
            });
            return false;
        }

        /// <summary>
        /// 创建消息数据和聊天记录数据
        /// </summary>
        private async Task CreateSystemAndChatMessageData(MessageEventArgs e, MessageData data, string roomAccount, string account)
        {
            await Task.Run(() =>
            {
                data.SendTime = e.sendTime;
                data.QuestionId = e.id;
                data.ReceiveAccount = e.from;
                data.SourceFrom = e.sourceFrom;
                data.OrgAccount = e.orgAccount;

                try
                {
                    // Decoding is attempted only for text that looks like Base64 and is not a URL,
                    // since a URL can pass a Base64 test. If decoding throws, the raw text is kept
                    // instead of failing the message.
                    if (!DaldaNex.Helper.UtilityHelper.IsBase64(e.message) || DaldaNex.Helper.UtilityHelper.IsUrl(e.message))
                    {
                        data.MessageContent = e.message;
                    }
                    else
                    {
                        // The decoded bytes are read as UTF-8. Base64 of non-UTF-8 text becomes
                        // replacement characters and does not throw.
                        data.MessageContent = Encoding.UTF8.GetString(Convert.FromBase64String(e.message));
                    }
                }
                catch
                {
                    data.MessageContent = e.message;
                }
                data.MessageType = MessageData.ClientMessageType.Normal;
                //消息完成以后的渠道来自
                data.SourceFrom = e.sourceFrom;
               
                int index_sid = data.MessageContent.IndexOf("###SID###");
                // The marker must appear after at least one character. With "web###SID###abc",
                // SourceFrom becomes "web" and SId becomes "abc". A marker at position 0 leaves
                // both untouched.
                if (index_sid > 0)
                {
                    // Only the first two pieces are used. Any text after a second marker is
                    // dropped.
                    string[] cts_sid = data.MessageContent.Split(new string[] { "###SID###" }, StringSplitOptions.None);
                    data.SourceFrom = cts_sid[0].Trim();
                    data.SId = cts_sid[1].Trim();
                }

                //处理转发数据（分离消息内容、处理人、处理部门、处理人外网号、处理人备用号、发送时间）
                if (roomAccount.Equals(Global.AskCircleChatName) || roomAccount.Equals(Global.ExpCircleChatName))
                {
                    // The forwarded layout is content|||psid|||department|||out role|||stand
                    // role|||time|||culture with an optional deadline field. For example,
                    // "hi|||u1|||d|||o|||s|||t|||c|||dl" fills all eight fields.
                    string[] cts = data.MessageContent.Split(new string[] { "|||" }, StringSplitOptions.None);
                    // If there are fewer than seven fields, the message is logged and the method
                    // returns before the record is created or the alert is raised.
                    if (cts.Count() >= 7)
                    {
                        data.MessageContent = cts[0];
                        data.HandlePsid = cts[1];
                        data.HandleDepartment = cts[2];
                        data.HandlePoutRole = cts[3];
                        data.HandlePstandRole = cts[4];

                        DateTime time;
                        DateTime localTime;
                        // If field 5 does not parse, time stays DateTime.MinValue. The if below
                        // fails for the same text, so SendTime keeps e.sendTime in that case.
                        DateTime.TryParse(cts[5], out time);
                        //转换为本地时间
                        if (DateTime.TryParse(cts[5], out localTime))
                        {
                            // The parsed time is converted to UTC. A value without a zone is
                            // treated by TimeZoneInfo as local time before conversion. The result
                            // is stored as "yyyy-MM-dd HH:mm:ss", without a zone marker.
                            localTime = TimeZoneInfo.ConvertTime(time, TimeZoneInfo.Utc);
                            data.SendTime = localTime.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        data.Incident_culture = cts[6];
                        if (cts.Count() >= 8)
                        {
                            data.Deadline = cts[7];
                        }
                    }
                    else
                    {
                        Global.Log.Info("***CreateSystemAndChatMessageData数据格式错误***" + data.MessageContent);
                        return;
                    }
                    // An empty handler psid is treated as malformed, and the message stops here
                    // with nothing stored.
                    if (data.HandlePsid == null || data.HandlePsid.Equals(""))
                    {
                        Global.Log.Info("***CreateSystemAndChatMessageData数据处理出错***" + data.MessageContent);
                        return;
                    }
                }
                else
                {
                    // For other rooms, an offline delivery keeps the time supplied with it. A live
                    // message is stamped with the local receive time.
                    if (string.IsNullOrEmpty(e.OfflineTime))
                    {
                        DateTime revieceTime = DateTime.Now;
                        data.SendTime = revieceTime.ToStrTime("yyyy-MM-dd HH:mm:ss");
                    }
                    else
                    {
                        data.SendTime = e.OfflineTime;
                    }
                }
                // HandlePsid is set only for the two circle rooms. Elsewhere it keeps its default,
                // so the outcome depends on what ReceiveAccount compares equal to.
                if (data.ReceiveAccount.Equals(data.HandlePsid))
                {
                    data.IsOutRole = true;//自己发送的消息
                }
                else
                {
                    data.IsOutRole = false;//合作人发送的消息
                }
                //聊天记录增加到本地数据库
                MessageCenterRecord record = new MessageCenterRecord();
                // A fresh record is passed, and the call is not awaited. It runs on its own pool
                // task, and this method continues without its result.
                this.CreateMessageCenterRecord(e, record, roomAccount, account);

                //新增待办消息提醒
                if (!e.from.Split('@')[0].Equals(DaldaNex.Helper.ConfigManager.CurrentUserName))
                {
                    ECMsgClient.WarningText warningText = new ECMsgClient.WarningText();
                    warningText.Title = "待办消息推送";
                    warningText.Content = "有一条新待办信息，请知晓";
                    HelperApp.autoAlertManage.AddAlert2Queue(warningText);
                }
                return;
            });
        }

        /// <summary>
        /// 创建消息提问或者专家消息中列表项目（会话列表）
        /// </summary>
        /// <param name="data"></param>
        /// <param name="account"></param>
        private async Task CreateMessageCenterRecord(MessageEventArgs e, MessageCenterRecord record, string roomAccount, string account)
        {
            await Task.Run(() =>
            {
                //创建或者处理消息列表中会话条目
                if (roomAccount.Equals(Global.ExpCircleChatName)) //从专家群里发送的消息
                {
                    if (account.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName))
                    {
                        record.QuestionUsername = account;
                        record.QuestionSid = account;
                        record.QuestionTitle = e.messageTitle;
                        record.QuestionDate = record.ReceivedTime;
                        record.LastMessage = record.QuestionTitle;
                        record.UserRole = (int)DataModel.LoginType.TypeProvider;
                        record.IsExpertQuestion = true;
                    }
                    else
                    {
                        // ConversationType "7" marks a message sent on a collaborator's behalf,
                        // and such a message is shown as already read.
                        if (record.ConversationType.Equals("7")) ///收到的是协作人回复发送的
                        {
                            record.Questionread = true;
                        }
                        record.QuestionUsername = account;
                        record.QuestionSid = account;
                    }
                }
                else if (roomAccount.Equals(Global.AskCircleChatName)) //从问题圈发送来的消息
                {
                    // QuestionUsername is copied from QuestionSid before any branch, so all later
                    // comparisons against QuestionUsername use the sid.
                    record.QuestionUsername = record.QuestionSid;
                    //创建消息
                    if (account.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName))
                    {
                        record.IsExpertQuestion = false;
                        record.UserRole = (int)DataModel.LoginType.TypeGuest;
                        record.QuestionDate = record.ReceivedTime;
                        record.QuestionTitle = e.messageTitle;
                        record.LastMessage = record.QuestionTitle;
                    }
                    else
                    {
                        switch (record.ConversationType)
                        {
                            case "2"://专家发起专家会话（当前处于问题提问者）
                                {
                                    record.IsExpertQuestion = false;
                                    record.UserRole = (int)DataModel.LoginType.TypeGuest;
                                    record.QuestionDate = record.ReceivedTime;
                                    record.QuestionTitle = e.messageTitle;
                                    record.LastMessage = record.QuestionTitle;
                                    break;
                                }
                            default://发送消息类型"1"、"3"、"4"、"5"、"7"、"8"、"9"
                                {
                                    // The current user, or the conversation's own username, is
                                    // treated as the asker (guest). Anyone else makes the entry an
                                    // expert question.
                                    if (account.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName) || account.Equals(record.QuestionUsername))
                                    {
                                        //如果QuestionUsername属于本人那么说明当前属于咨询提问者
                                        record.IsExpertQuestion = false;
                                        record.UserRole = (int)DataModel.LoginType.TypeGuest;
                                    }
                                    else
                                    {
                                        record.IsExpertQuestion = true;
                                        record.UserRole = (int)DataModel.LoginType.TypeProvider;
                                    }
                                    break;
                                }
                        }

                        //消息未读
                        if (record.ConversationType.Equals("7"))
                        {
                            record.Questionread = e.isread; //代协作发送的消息标记为已读（重要）
                            record.IsNewConversation = true;//代处理代协作会话置为最新会话（重要）
                        }
                        else if (record.ConversationType.Equals("1"))
                        {
                            record.Questionread = e.isread; //代处理发送的消息标记为已读（重要）
                            record.IsNewConversation = true;//代处理会话置为最新会话（重要）
                        }
                        else if (record.IsExpertQuestion && record.IsReadExpert == false)
                        {
                            record.Questionread = e.isread;
                            if (!record.Questionread)//解决丢弃跨平台消息显示已读的问题
                            {
                                record.IsNewConversation = true;
                            }
                        }
                        else if (!record.IsExpertQuestion && record.IsReadOwner == false)
                        {
                            record.Questionread = e.isread;
                            if (!record.Questionread)//解决丢弃跨平台消息显示已读的问题
                            {
                                record.IsNewConversation = true;
                            }
                        }
                        else
                        {
                            Global.Log.Info("*************已读但忽略记录事件：" + record.QuestionTitle+"*************");
                            record.Questionread = e.isread;
                            record.IsNewConversation = false;
                        }
                    }
                    Global.Log.Info("***将消息存入本地数据库***QuestionId:" + record.QuestionId + "LastMessage:" + record.LastMessage);
                }
                else//从一对一聊天会话界面发送来的消息
                {
                    // One-to-one chats are always stored as a non-expert guest conversation,
                    // whoever sent them.
                    record.IsExpertQuestion = false;
                    record.QuestionUsername = record.QuestionSid;
                    //创建消息
                    if (account.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName))
                    {
                        record.QuestionDate = record.ReceivedTime;
                        record.QuestionTitle = e.messageTitle;
                        record.LastMessage = record.QuestionTitle;
                    }
                    record.UserRole = (int)DataModel.LoginType.TypeGuest;
                }
                Global.Log.Info("***将消息存入本地数据库***QuestionId:" + record.QuestionId + "LastMessage:" + record.LastMessage);
                return;
            });
        }

        /// <summary>
        /// 对专家消息进行处理
        /// </summary>
        /// <param name="e"></param>
        /// <param name="msg"></param>
        /// <param name="data"></param>
        /// <param name="record"></param>
        /// <param name="account"></param>
        /// <param name="roomAccount"></param>
        /// <returns></returns>
        private async Task<bool> HandleFindExpertMessage(MessageEventArgs e, string msg, MessageData data, MessageCenterRecord record, string account, string roomAccount)
        {
            await Task.Run(() =>
            {
                // Every record field this method may fill is reset first, so values from a reused
                // record cannot leak into this message.
                record.QuestionReadExpert = false; //默认值
                data.MessageContent = "";
                record.QuestionLatitude = "";
                record.QuestionLongitude = "";
                record.UnReadCount = 0;
                record.QuestionDate = "";
                record.QuestionTitle = "";
                record.LastMessage = "";
                record.QuestionPscopeid = "";
                record.Operator = "";
                record.ConversationType = "2";
                record.QuestionResolved = 0;
                record.PuserProvide = "";
                record.PuserProvideName = "";
                record.IsOpreatorSp = "1";//专家讨论会话
                record.AskId = record.QuestionId;

                // This is the default parent id. It is replaced only by an "id=value" pair in
                // position 0 of the '$' list below.
                string parentid = "7f4b4eb96e4bb698e9ad9ec79d510daa9bdb191238a357f9c4881ec54ee86036";
                // copyto stays empty in this method, so the collaborator check further down never
                // marks the entry.
                string copyto = "";

                msg = e.message;
                string[] item = msg.Split(new string[] { "|||" }, StringSplitOptions.None);
                // At least six '|||' fields are required, because field 5 is read below whenever
                // parentid is non-empty.
                if (item.Length > 5)
                {
                    data.MessageContent = item[0];

                    // Field 0 is expected as "...###xx<text>####k=v$k=v$...###...". At least three
                    // '###' parts are needed before the second part is opened.
                    string[] items = data.MessageContent.Split(new string[] { "###" }, StringSplitOptions.None);
                    if (items.Length > 2)
                    {
                        string[] subitems = items[1].Split(new string[] { "####" }, StringSplitOptions.None);
                        if (subitems.Length > 1)
                        {
                            // Substring(2) drops the first two characters of the text part and
                            // throws if it is shorter than two.
                            data.MessageContent = subitems[0].Substring(2);

                            // The positions in the '$' list are fixed: 0 is the parent id, 3 is
                            // the sid and conversation type, 4 is the uid used to refresh offline
                            // info, 6 is the latitude and 7 is the longitude. Each must be
                            // "key=value", otherwise it is skipped.
                            string[] subsubitems = subitems[1].Split(new string[] { "$" }, StringSplitOptions.None);
                            for (int i = 0; i < subsubitems.Length; i++)
                            {
                                if (i == 0)
                                {
                                    string[] item_id = subsubitems[i].Split(new string[] { "=" }, StringSplitOptions.None);
                                    if (item_id.Length > 1)
                                    {
                                        parentid = item_id[1];
                                    }
                                }
                                if (i == 6)
                                {
                                    string[] item_lat = subsubitems[i].Split(new string[] { "=" }, StringSplitOptions.None);
                                    if (item_lat.Length > 1)
                                    {
                                        record.QuestionLatitude = item_lat[1];
                                    }
                                }
                                if (i == 7)
                                {
                                    string[] item_lon = subsubitems[i].Split(new string[] { "=" }, StringSplitOptions.None);
                                    if (item_lon.Length > 1)
                                    {
                                        record.QuestionLongitude = item_lon[1];
                                    }
                                }
                                //加入群静默上线，记录最后上线时间
                                if (i == 4)
                                {
                                    string[] item_uid = subsubitems[i].Split(new string[] { "=" }, StringSplitOptions.None);
                                    if (item_uid.Length > 1)
                                    {
                                        string uuid = item_uid[1];
                                        DaldaNex.BaseClass.AddressbookManager.ReplaceHotlineAddressbookOffilineInfo(uuid);
                                    }
                                }
                                if (i == 3)
                                {
                                    string[] item_sid = subsubitems[i].Split(new string[] { "=" }, StringSplitOptions.None);
                                    if (item_sid.Length > 1)
                                    {
                                        // The "cymera/" prefix (9 characters) is removed from
                                        // the value. For example, "sid=cymera/123" gives "123".
                                        // A shorter value throws.
                                        string Sid = item_sid[1].Substring("cymera/".Length);
                                        record.QuestionSid = Sid;
                                    }
                                }
                                if (i == 3)//YW_SP等会话类型
                                {
                                    string[] item_conversation_type = subsubitems[i].Split(new string[] { "=" }, StringSplitOptions.None);
                                    if (item_conversation_type.Length > 1)
                                    {
                                        record.ConversationTypeStr = item_conversation_type[1];
                                    }
                                    // ConversationTypeStr is compared even when position 3 had no
                                    // '='. In that case it keeps its earlier value.
                                    if (record.ConversationTypeStr.Equals("YW_SP"))
                                    {
                                        record.ConversationType = "2";//专家专家
                                    }
                                    else
                                    {
                                        record.ConversationType = "1";//代理人代理
                                    }
                                }
                            }
                        }
                    }
                    // The '$' triple is read from field 1 when parentid is empty and from field 5
                    // otherwise.
                    item = item[parentid.Equals("") ? 1 : 5].Split(new string[] { "###" }, StringSplitOptions.None);
                    if (item.Length > 0)
                    {
                        item = item[0].Split(new string[] { "$" }, StringSplitOptions.None);
                        // Exactly three '$' parts are required. The layout is "x$psid$pscopeid",
                        // for example "a$u1$s9" gives psid "u1" and scope "s9".
                        if (item.Length == 3)
                        {
                            record.QuestionPscopeid = item[2];
                            record.QuestionPsid = item[1];
                        }
                    }
                    // msg is a by-value parameter, so this assignment has no effect outside the
                    // method.
                    msg = data.MessageContent;
                }

                //专家讨论扩展关键字解析
                if (e.chat != null && e.chat.Element("ext") != null)
                {
                    XElement chatEle = e.chat;
                    string fromid = "", 
                           frommsgid = "", 
                           fromright = "" ,
                           itemid ="", 
                           partid="";
                    
                    string jsonData = chatEle.Value.Trim();
                    Global.Log.Info("Forword: 专家讨论系统消息" + jsonData);
                    if (jsonData != null && !"".Equals(jsonData))
                    {
                        try
                        {
                            JObject ext = JsonConvert.DeserializeObject<JObject>(jsonData);

                            fromid = Convert.ToString(ext["fromid"]);
                            // A JSON null can come back as the text "null". It is normalised to an
                            // empty string so the later empty checks treat it as absent.
                            if (fromid.Equals("null"))
                            {
                                fromid = "";
                            }
                            frommsgid = Convert.ToString(ext["frommsgid"]);
                            if (frommsgid.Equals("null"))
                            {
                                frommsgid = "";
                            }
                            fromright = Convert.ToString(ext["fromright"]);
                            if (fromright.Equals("null") || fromright == null)
                            {
                                fromright = "";
                            }
                            itemid = Convert.ToString(ext["itemid"]);
                            if (itemid.Equals("null") || itemid == null)
                            {
                                itemid = "";
                            }
                            partid = Convert.ToString(ext["partid"]);
                            if (partid.Equals("null") || partid == null)
                            {
                                partid = "";
                            }
                        }
                        catch (System.Runtime.Serialization.SerializationException ex)
                        {
                            Global.Log.Info("本地消息JSON解析错误(expert message): " + ex.StackTrace);
                        }
                        string perOps = "";
                        Boolean isOP = false;
                        record.PuserReadName = "";
                        record.PuserReadPhone = "";
                        if (!string.IsNullOrEmpty(fromright))
                        {
                            if (fromright.Contains("transmit"))
                            {
                                isOP = true;
                                if (record.ConversationTypeStr.Equals("YW_CIRCLE_CHAT"))//热点圈转派的信息
                                {
                                    record.QuestionIsOperator = false;
                                }
                                else if (fromright.IndexOf("comment") > 0 && fromright.IndexOf("transmit") > fromright.IndexOf("comment"))
                                {
                                    record.QuestionIsOperator = true;
                                }
                                else if (fromright.IndexOf("transmit") > 0 && (fromright.IndexOf("comment") <0 || fromright.IndexOf("transmit") < fromright.IndexOf("comment")))
                                {
                                    record.QuestionIsOperator = false;
                                }
                                perOps = "你";
                            }
                            if (fromright.Contains("comment"))
                            {
                                isOP = true;
                                record.QuestionIsOperator = true;
                                perOps = "你";
                            }
                        }

                        if (isOP)
                        {
                            // The expert read marker is copied only when the message is unread, so
                            // an already-read message leaves it at the false default set above.
                            if (!record.Questionread)
                            {
                                record.QuestionReadExpert = record.Questionread;
                            }
                            record.Operator = data.MessageContent;

                            try
                            {
                                ExtData.Chat cData;
                                JsonHelper.GetJsonData<ExtData.Chat>(jsonData, out cData);

                                if (cData != null)
                                {
                                    if (cData.FromData != null)
                                    {
                                        record.Operator = cData.FromData.SendName;
                                        perOps = record.Operator;
                                        // A "pro" circle sender is resolved through the project
                                        // address book. Any other sender is resolved to a sid, and
                                        // when that sid differs from the stored one, it also
                                        // replaces the old sid inside the title.
                                        if (cData.FromData.CircleType.Equals("pro"))
                                        {
                                            record.ConversationTypeStr = "YW_PRO_CHAT";
                                            AddressbookManager.ReplaceProjectAddressbookUserName(cData.FromData.SendName);
                                        }
                                        else
                                        {
                                            record.ConversationTypeStr = AddressbookManager.ReplaceAddressbookUserOneName(cData.FromData.SendName);
                                        }
                                        if (record.ConversationTypeStr.Equals(record.QuestionSid))
                                        {
                                            //数据库已经存在
                                        }
                                        else if (!record.ConversationTypeStr.Equals(""))
                                        {
                                            record.QuestionTitle = record.QuestionTitle.Replace(record.QuestionSid, record.ConversationTypeStr);
                                            record.QuestionSid = record.ConversationTypeStr;
                                        }
                                    }

                                    if (cData.ToData != null)
                                    {
                                        record.PuserReadName = cData.ToData.SendName;
                                        if (cData.ToData.CircleType.Equals("pro"))
                                        {
                                            record.ConversationType = "1";//项目
                                            record.ConversationTypeStr = "YW_PRO_CHAT";
                                            AddressbookManager.ReplaceProjectAddressbookUserPhone(cData.ToData.Sid);
                                            AddressbookManager.ReplaceProjectAddressbookUserName(cData.ToData.SendName);
                                        }
                                        else
                                        {
                                            record.ConversationTypeStr = AddressbookManager.ReplaceAddressbookUserOneName(cData.ToData.SendName);

                                            if (!record.ConversationTypeStr.Equals(""))
                                            {
                                                record.PuserReadPhone = record.ConversationTypeStr;

                                                // SType 3 is a discussion invite (type "2", sp "2"),
                                                // and the title is rebuilt as an invitation. Any
                                                // other resolved recipient becomes a collaborator
                                                // entry (type "7", sp "3").
                                                if (cData.ToData.SType == 3)
                                                {
                                                    record.ConversationType = "2";
                                                    record.IsOpreatorSp = "2";
                                                    if (record.ConversationTypeStr.Equals(record.QuestionSid))
                                                    {
                                                        //数据库已经存在
                                                    }
                                                    else if (!record.ConversationTypeStr.Equals(""))
                                                    {
                                                        record.QuestionTitle = "邀请" + record.PuserReadName + "沟通讨论";
                                                        record.QuestionSid = record.ConversationTypeStr;
                                                    }
                                                }
                                                else
                                                {
                                                    record.ConversationType = "7";
                                                    record.IsOpreatorSp = "3";
                                                    if (record.ConversationTypeStr.Equals(record.QuestionSid))
                                                    {
                                                        //数据库已经存在
                                                    }
                                                    else if (!record.ConversationTypeStr.Equals(""))
                                                    {
                                                        record.QuestionTitle = record.QuestionTitle.Replace(record.QuestionSid, record.ConversationTypeStr);
                                                        record.QuestionSid = record.ConversationTypeStr;
                                                    }
                                                }
                                            }
                                            else if (cData.ToData.IsOwner != null && "1".Equals(cData.ToData.IsOwner))
                                            {
                                                if (cData.ToData.IsOwner.Equals(record.PuserReadName))
                                                {
                                                    record.HandlePsid = cData.ToData.IsOwner;
                                                }
                                                else
                                                {
                                                    record.HandlePsid = record.QuestionSid;
                                                }
                                                record.QuestionIsOperator = false;
                                                record.ConversationTypeStr = EBAS_YW_EXPERT_CHAT;
                                                record.ConversationType = "5";
                                                record.IsOpreatorSp = "4";
                                                record.UserRole = (int)DataModel.LoginType.TypeProvider;
                                                record.IsExpertQuestion = true;
                                                Global.Log.Info("从专家组提问但问题由提问者处理");
                                            }
                                            else
                                            {
                                                Global.Log.Info("OnReceiveMessage: 从热线圈转派,isOwner不在呼叫中心列表,转派专家处理，rerecord：" + record.PuserReadPhone + "isOwner: " + cData.ToData.IsOwner);
                                                if (cData.ToData.IsOwner.Equals(record.PuserReadPhone))
                                                {
                                                    record.HandlePsid = cData.ToData.IsOwner;
                                                }
                                                else
                                                {
                                                    record.HandlePsid = record.QuestionSid;
                                                }
                                                record.QuestionIsOperator = false;
                                                record.ConversationTypeStr = EBAS_YW_EXPERT_CHAT;
                                                record.ConversationType = "7";
                                                record.IsOpreatorSp = "3";
                                            }
                                        }
                                        // This is evaluated even after the branches above, so
                                        // IsOwner "1" always ends as an expert chat of type "5"
                                        // handled by the provider. It overrides the "7"/"3" values
                                        // set just before.
                                        if (cData.ToData.IsOwner != null && "1".Equals(cData.ToData.IsOwner))
                                        {
                                            // HandlePsid becomes the recipient sid only when it is
                                            // the current user. Otherwise it falls back to the
                                            // conversation sid.
                                            if (cData.ToData.Sid.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName))
                                            {
                                                record.HandlePsid = cData.ToData.Sid;
                                            }
                                            else
                                            {
                                                record.HandlePsid = record.QuestionSid;
                                            }

                                            alertExpertInviteas(record, cData.ToData.IsOwner);
                                            record.QuestionIsOperator = false;
                                            record.ConversationTypeStr = EBAS_YW_EXPERT_CHAT;
                                            record.ConversationType = "5";
                                            record.IsOpreatorSp = "4";
                                            record.UserRole = (int)DataModel.LoginType.TypeProvider;
                                            record.IsExpertQuestion = true;
                                            Global.Log.Info("从专家组转派给提问者，问题由提问人处理（isOwner=1）");
                                        }
                                    }
                                    else if (cData.Share != null)
                                    {
                                        record.PuserReadName = cData.Share.SendName;
                                        if (cData.Share.CircleType.Equals("pro"))
                                        {
                                            record.ConversationType = "1";//项目
                                            record.ConversationTypeStr = "YW_PRO_CHAT";
                                            AddressbookManager.ReplaceProjectAddressbookUserPhone(cData.Share.Sid);
                                            AddressbookManager.ReplaceProjectAddressbookUserName(cData.Share.SendName);
                                        }
                                        else
                                        {
                                            record.ConversationTypeStr = AddressbookManager.ReplaceAddressbookUserOneName(cData.Share.SendName);
                                            if (record.ConversationTypeStr.Equals(record.QuestionSid))
                                            {
                                                //数据库已经存在
                                            }
                                            else if (!record.ConversationTypeStr.Equals(""))
                                            {
                                                record.QuestionSid = record.ConversationTypeStr;
                                                record.QuestionTitle = "分享" + record.PuserReadName + "：" + record.QuestionTitle;
                                            }
                                        }
                                    }
                                    else//此处为专家群
                                    {
                                        record.ConversationTypeStr = AddressbookManager.ReplaceAddressbookUserOneName(e.from.Split('@')[0]);
                                        if (record.ConversationTypeStr.Equals(record.QuestionSid))
                                        {
                                            //数据库已经存在
                                        }
                                        else if (!record.ConversationTypeStr.Equals(""))
                                        {
                                            record.QuestionTitle = record.QuestionTitle.Replace(record.QuestionSid, record.ConversationTypeStr);
                                            record.QuestionSid = record.ConversationTypeStr;
                                        }
                                    }
                                }
                            }
                            catch (System.Runtime.Serialization.SerializationException ex)
                            {
                                Global.Log.Info("本地消息JSON字符串解析失败(专家操作消息): " + ex.StackTrace);
                            }
                        }
                    }
                }
                // An expert chat whose id is already stored as a circle message stops here, so it
                // is not recorded twice.
                if (record.ConversationTypeStr.Equals(EBAS_YW_EXPERT_CHAT))
                {
                    var circleMessage = Global.SQLiteClient.GetCircleMessageById(record.QuestionId);
                    if (circleMessage != null)
                    {
                        return false;
                    }
                }

                record.LastMessage = data.MessageContent;
                // An empty title falls back to the message text, so list entries always show
                // something.
                if (record.QuestionTitle.Length == 0)
                {
                    record.QuestionTitle = data.MessageContent;
                }
                // With no sid found in the payload, the bare sender account is used for both sid
                // and username.
                if (string.IsNullOrEmpty(record.QuestionSid))
                {
                    record.QuestionUsername = account;
                    record.QuestionSid = account;
                }
                data.PsId = record.QuestionSid;
                record.QuestionParentId = parentid;

                //增加消息到本地数据库
                if (e.from.Contains(Global.ExpCircleChatName))
                {
                    this.CreateMessageCenterRecord(e, record, roomAccount, account);
                }

                //复制别人转单或者转派的时候，自己成为协作人的话，当前协助人已读聊天条目消息变更为 -2：表征自己首次进来阅读未读最新变动消息
                if (record.QuestionId.Equals(record.AskId) && e.from.Contains(Global.ExpCircleChatName))
                {
                    if (!string.IsNullOrWhiteSpace(copyto) && copyto.IndexOf(DaldaNex.Helper.ConfigManager.CurrentUserName) >= 0)
                    {
                        record.QuestionReadExpert = true;
                        Global.Log.Info("标记专家会话消息" + record.QuestionId + "为未读");
                    }
                }
                else
                {
                    Global.Log.Info("非专家会话消息" + record.QuestionId + "为已读");
                }
                return true;
            });
            // The inner result is not returned, so callers always receive false from this method.
            return false;
        }

        /// <summary>
        /// 处理文件消息
        /// </summary>
        /// <param name="e"></param>
        /// <param name="account"></param>
        /// <param name="data"></param>
        /// <param name="record"></param>
        /// <returns></returns>
        private bool HandleFileReceiveMessage(MessageEventArgs e, string account, MessageData data, MessageCenterRecord record)
        {
            // A message without the file marker is not a file and is reported as accepted
            // unchanged.
            if (e.message.IndexOf("m1_file_msg@@@cymera-oncon@@@v1.0") >= 0)
            {
                if (e.message.IndexOf("filetype=pic") >= 0)
                {
                    data.MessageType = MessageData.ClientMessageType.Picture;
                    record.LastMessage = "您收到一张图片";
                }
                else if(e.message.IndexOf("filetype=call") >= 0)
                {
                    data.MessageType = MessageData.ClientMessageType.Voice;
                    record.LastMessage = "您收到一条语音";

                    string[] c = new string[] { "|||" };
                    string[] temps = e.message.Split(c, StringSplitOptions.None);
                    // Voice and video need at least five '|||' fields. Four or fewer are rejected.
                    if (temps.Count()<=4)
                    {
                        Global.Log.Info("HandleFileReceieveMessage: parameters less, return.  " + account);
                        return false;
                    }
                }
                else  if (e.message.IndexOf("filetype=video") >= 0)
                {
                    data.MessageType = MessageData.ClientMessageType.Video;
                    record.LastMessage = "您收到一条视频";

                    string[] c = new string[] { "|||" };
                    string[] temps = e.message.Split(c, StringSplitOptions.None);
                    if (temps.Count() <= 4)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 多转发的情况要检查
        /// </summary>
        /// <param name="record"></param>
        /// <param name="data"></param>
        /// <param name="copyto"></param>
        /// <returns></returns>
        private bool CheckFindExpertCirculated(MessageCenterRecord record, MessageData data, string copyto)
        {
            string circlulatedNames = string.Empty;
            // copyto holds space-separated accounts. For example, "a b" becomes "<name of a>、<name
            // of b>" using the address book names.
            string[] groups = copyto.Split(' ');
            for (int i = 0; i < groups.Length; i++)
            {
                string sname = AddressbookManager.Call.QueryPersonsNameSync(groups[i]);
                circlulatedNames = string.IsNullOrEmpty(circlulatedNames) ? sname : circlulatedNames + "、" + sname;
            }
            string operatorName = AddressbookManager.Call.QueryPersonsNameSync(record.QuestionOperator);
            record.LastMessage = operatorName + "邀请" + circlulatedNames + "沟通讨论";
            data.MessageContent = record.LastMessage;

            // The entry is marked read only when it has a sid other than the current user and the
            // current user appears in copyto. The text is rewritten in every case.
            if (string.IsNullOrEmpty(record.QuestionSid) ||
                record.QuestionSid == DaldaNex.Helper.ConfigManager.CurrentUserName)
            {
                return false;
            }
            // The match is a substring test, so an account that is contained in another account in
            // the list also matches.
            if (string.IsNullOrEmpty(copyto) || copyto.IndexOf(DaldaNex.Helper.ConfigManager.CurrentUserName) < 0)
            {
                return false;
            }
            record.Questionread = true;
            return true;
        }

        private async Task<bool> HandlerYwMessage(MessageEventArgs e)
        {
            MessageData data = new MessageData();
            MessageCenterRecord record = new MessageCenterRecord();
            XMPPClinet.MessageEventArgs ex = new XMPPClinet.MessageEventArgs();
            string account = e.from;

            //储备的几个变量    
            string expertQuestionId;         //专家工单Id
            string expertQuestionPsId;       //专家问题服务人s服务编码
            try
            {
                // infoArray[1] throws when the sender has no '/'. That error is caught below and
                // the message is dropped.
                string[] infoArray = e.from.Split('/');
                string roomAccount = infoArray[0].Split('@')[0];   //房间会话账户（或者是个人账户）
                string qAccount = infoArray[1].Split('_')[0];      //广播正常情况下账户
                string sendTime = string.Empty;
                //使用回话账户区分是EBAS呼叫广播（个人账户）还是YW广播（群组账户）
                {
                    if (roomAccount.Equals(Global.YwCircleChatName))
                    {
                        string[] contents = e.message.Split(new string[] { "|||" }, StringSplitOptions.None);
                        // The YW broadcast needs at least 19 fields. The ones used are 1 type, 2
                        // title, 3 psid, 4 receiver, 8 sender, 9 receiver name, 10 time, 11 state,
                        // 12 operation, 15 question id, 17 copyto and 18 from id.
                        if (contents.Count() < 19)
                        {
                            Global.Log.Info("HandlerYwMessage: 解析出来数据为空");
                            return false;
                        }
                        string recordType = contents[1]; // message代表用户自己发送给自己，drecord代表服务器转发通知用户，由MessageName
                        string messageTitle = contents[2];
                        data.ReceiveAccount = contents[4];
                        if (data.ReceiveAccount.IndexOf("_") > 0)
                        {
                            data.ReceiveAccount = data.ReceiveAccount.Split('_')[0];
                        }
                        data.ReceiveAccount = data.ReceiveAccount.Split('@')[0];
                        string sendName = contents[8];
                        string receiveName = contents[9];
                        // "message" is the user's own copy, so the question account becomes the
                        // raw receiver. In both branches the displayed receiver becomes the
                        // receiver name.
                        if (recordType.Equals("message"))
                        {
                            qAccount = data.ReceiveAccount;
                            data.ReceiveAccount = receiveName;
                        }
                        else
                        {
                            data.ReceiveAccount = receiveName;
                        }
                        string specialistInfo = contents[9];
                        sendTime = contents[10];
                        int state;
                        if (!Int32.TryParse(contents[11], out state))
                        {
                            Global.Log.Info("HandlerYwMessage: 解析出来数据格式错误");
                            return false;
                        }
                        string operateType = contents[12]; //（转派、标记已处理、取单、转单，催单、办结、结案、重开、撤单,退单）
                        string copyto = "";
                        if (contents.Count() >= 18)
                        {
                            copyto = contents[17];
                            record.Questionread = true;
                        }
                        int operateCode;
                        if (!Int32.TryParse(operateType, out operateCode))
                        {
                            Global.Log.Info("HandlerYwMessage: 解析出来数据格式错误");
                            return false;
                        }
                        // Operation 14 (take back) always resets the flow state to 1, whatever
                        // state was sent.
                        if (operateCode == 14) //取回后流程状态变为1
                        {
                            state = 1;
                        }
                        if (data.ReceiveAccount.Equals(sendName))
                        {
                            data.IsOutRole = true;//自己发送的消息
                        }
                        else
                        {
                            data.IsOutRole = false;//合作人发送的消息
                        }
                        // The content is title_operation_state_time, with 'T' turned into a space
                        // and 'Z' removed. For example, "Q_5_2_<date> 08:30:00".
                        data.MessageContent = messageTitle + "_" + operateType + "_" + state + "_" + sendTime.Replace('T', ' ').Replace("Z", "");
                        expertQuestionId = contents[15];
                        expertQuestionPsId = contents[3];
                        data.PsId = contents[3];
                        string fromid = contents[18];
                        // The latest broadcast time is handed to the messenger as its offline
                        // cut-off.
                        XmppClient.Messager.OfflineTimeOut = sendTime;
                        record.QuestionDate = sendTime.Replace('T', ' ').Replace("Z", "");
                        // Only questions that already have a local record are updated. Broadcasts
                        // for unknown questions are logged and discarded.
                        var msgItem = Global.SQLiteClient.GetMessageCenterRecord(contents[15]);
                        if (msgItem != null)
                        {
                            // A false result from the operation check means the change does not
                            // concern this user or is older than login, and nothing is shown.
                            if (CheckHandlerYwMessageOpType(sendTime, record, state, operateType, copyto, fromid) == false)
                                return false;
                            if (string.IsNullOrEmpty(data.MessageContent))
                            {
                                Global.Log.Info("HandlerYwMessage: Message content is empty, end.");
                                return false;
                            }
                            Global.MainWindow.TaskBarFlash();
                            PagesHelper.InsertMessageToChatBox(account, data, e);
                            PagesHelper.UpdateRecordUnreadCount(account, data, e);
                            MessageHelper.QuestionMessageInsertToDB(account, data, record, e);

                        }
                        else
                        {
                            Global.Log.Info("HandlerYwMessage: Message discarded, Message content: " + e.message);
                            return false;
                        }
                    }
                    else if (roomAccount.Equals(Global.YwYiwenCircleChatName))
                    {
                        Boolean at_me = false;
                        // om_sp is passed on unchanged to GenerateCircleOmessage. Which value it
                        // gets depends only on the "ishandle@true" text and the at_me test below.
                        string om_sp = "city@cn-chengdu";
                        if (e.message.Contains("ishandle@true"))
                        {
                            om_sp = "city";
                            Global.Log.Info("HandlerYwMessage: ishandle@true. om_sp" + om_sp);
                        }
                        string[] contents = e.message.Split(new string[] { "|||" }, StringSplitOptions.None);
                        if (contents.Count() < 11)
                        {
                            Global.Log.Info("HandlerYwMessage: 解析出来数据为空,contents.Count < 11");
                            return false;
                        }
                        string msgSid = contents[3].Split('@')[0];
                        // Field 3 holds a comma-separated mention list, possibly quoted. The
                        // quotes are stripped before matching the current user exactly.
                        if (msgSid.Replace("\"", "").Split(',').Contains(DaldaNex.Helper.ConfigManager.CurrentUserName))
                        {
                           at_me = true;
                        }
                        string om_open = AddressbookManager.Call.QueryPersonsSidSync(e.from.Split('@')[0]);
                        if (at_me && om_open.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName))
                        {
                            om_sp = "city_N";
                            Global.Log.Info("HandlerYwMessage: at_me =>> true; open om_sp: city_N");
                        }
                        else if (at_me)
                        {
                            Global.Log.Info("HandlerYwMessage: at_me =>> true; close om_sp: city");
                        }
                        Global.Log.Info("HandlerYwMessage: at_me =>> true;  om_sp: " + om_sp);

                        // A mention forces the record type to "drecord", so mentioned users always
                        // go down the server-forward branch.
                        if (at_me)
                        {
                            contents[1] = "drecord";
                        }

                        string recordType = contents[1]; // message代表用户自己发送给自己，drecord代表服务器转发通知用户，由MessageName
                        string messageTitle = contents[2];
                        data.ReceiveAccount = contents[4];
                        if (data.ReceiveAccount.IndexOf("_") > 0)
                        {
                            data.ReceiveAccount = data.ReceiveAccount.Split('_')[0];
                        }
                        data.ReceiveAccount = data.ReceiveAccount.Split('@')[0];
                        string sendName = contents[8];
                        string receiveName = contents[9];
                        if (recordType.Equals("message"))
                        {
                            qAccount = data.ReceiveAccount;
                            data.ReceiveAccount = receiveName;
                        }
                        else
                        {
                            data.ReceiveAccount = receiveName;
                            //当前登录账户 = 工单反馈账户 且分享的不是自己账户
                            if (qAccount.Equals(sendName) && qAccount.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName) && !receiveName.Equals(sendName))
                            {
                                recordType = "message";
                            }
                            if (!qAccount.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName))
                            {
                                qAccount = data.ReceiveAccount;
                            }
                            //添加字段（整体流程手机端不展示，网页端推送）：
                            //重复发送消息产生的BUG：专家--->用户，留给服务端处理
                            if (data.ReceiveAccount.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName) && sendName.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName))
                            {
                                XmppClient.Messager.SendMessage(e.message.Replace(data.ReceiveAccount, sendName), e.rawBody.Replace(data.ReceiveAccount, sendName));
                                return false;
                            }
                        }
                        sendTime = contents[10];
                        MessageHelper.GenerateCircleOmessage(e.id, recordType, messageTitle, data.ReceiveAccount, sendName, receiveName, sendTime, om_sp);
                        // The Yiwen branch always ends here after generating the circle message,
                        // and never reaches the shared handling below.
                        return false;
                    }

                    else if (roomAccount.Equals(Global.ZxywYiwenCircleChatName))
                    {
                        string[] contents = e.message.Split(new string[] { "|||" }, StringSplitOptions.None);
                        // Fewer than 10 fields drops the message silently.
                        if (contents.Count() < 10)
                        {
                            return false;
                        }
                        string recordType = contents[1]; // message代表用户自己发送给自己，drecord代表服务器转发通知用户，由MessageName
                        string messageTitle = contents[2];
                        data.ReceiveAccount = contents[4];
                        if (data.ReceiveAccount.IndexOf("_") > 0)
                        {
                            data.ReceiveAccount = data.ReceiveAccount.Split('_')[0];
                        }
                        data.ReceiveAccount = data.ReceiveAccount.Split('@')[0];
                        string sendName = contents[8];
                        string receiveName = contents[9];
                        if (recordType.Equals("message"))
                        {
                            qAccount = data.ReceiveAccount;
                            data.ReceiveAccount = receiveName;
                        }
                        else
                        {
                            data.ReceiveAccount = receiveName;
                            //当前登录账户 = 工单反馈账户 且分享的不是自己账户
                            if (qAccount.Equals(sendName) && qAccount.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName) && !receiveName.Equals(sendName))
                            {
                                recordType = "message";
                            }
                            if (!qAccount.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName))
                            {
                                qAccount = data.ReceiveAccount;
                            }
                            //添加字段（整体流程手机端不展示，网页端推送）：
                            //重复发送消息产生的BUG：专家--->用户，留给服务端处理
                            if (data.ReceiveAccount.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName) && sendName.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName))
                            {
                                XmppClient.Messager.SendMessage(e.message.Replace(data.ReceiveAccount, sendName), e.rawBody.Replace(data.ReceiveAccount, sendName));
                                return false;
                            }
                        }
                    }
                    string msg = e.message;
                    string[] item = msg.Split(new string[] { "|||" }, StringSplitOptions.None);
                    if (item.Count() > 5)
                    {
                        // The last field is expected as "title_askid". Anything without '_' is
                        // rejected.
                        string[] askInfo = item[item.Count() - 1].Split('_');
                        if (askInfo.Length < 2)
                        {
                            Global.Log.Info("HandlerYwMessage: 解析出来数据为空");
                            return false;
                        }
                        ex.id = e.id;
                        // A new event is built from fields 1 and 3. Its id and timestamp are kept,
                        // and the 'T'/'Z' time form is normalised as above.
                        ex.from = item[1];
                        ex.message = item[3];
                        ex.messageTitle = askInfo[0];
                        //在线工单状态变更之后新的会话开始标志，保留原始会话
                        //数据库记录的是原始会话，需要在列表的个人条目标记"repeat_开始时间"
                        data.ReceiveMsgTime = sendTime.Replace('T', ' ').Replace("Z", "");
                        ex.sendTime = sendTime.Replace('T', ' ').Replace("Z", "");
                        record.AskId = askInfo[1];
                        record.AskQAccount = qAccount;
                        await CreateSystemAndChatMessageData(ex, data, roomAccount, account);
                    }
                    else
                    {
                        await CreateSystemAndChatMessageData(e, data, roomAccount, account);
                    }
                }
                return true;
            }
            catch (Exception err)
            {
                // Any exception shows its stack trace to the user in a dialog and drops the
                // message.
                System.Windows.MessageBox.Show(err.StackTrace);
                Global.Log.Info("*******HandlerYwMessage Error: " + err.StackTrace);
                return false;
            }
        }
        
        /// <summary>
        /// 工单状态管理
        /// </summary>
        private Boolean CheckHandlerYwMessageOpType(string sendTime, MessageCenterRecord record, int state, string operateType, string copyto, string fromid)
        {
            // Broadcasts sent before this login are ignored, except circulation (11), which is
            // handled whenever it arrives.
            if (!DaldaNex.Helper.UtilityHelper.DateCompare(sendTime, Ywstaffroles.Call.LoginTime) && !operateType.Equals("11"))
            {
                Global.Log.Info("CheckOperateType: 工单过时不处理 login time: " + Ywstaffroles.Call.LoginTime + " record sendtime: " + sendTime);
                return false;
            }
            // Operation codes: 1 transfer, 2 mark handled, 3 take, 4 hand over, 5 urge, 6 finish,
            // 7 close, 8 reopen, 9 withdraw, 10 return, 11 circulate, 12 take handover, 13
            // hand-over handover, 14 take back. True means show and store the change.
            if (operateType.Equals("1"))//转派变更处理人
            {
                if (record.QuestionOperator == DaldaNex.Helper.ConfigManager.CurrentUserName)//我是操作人
                {
                    Global.Log.Info("CheckOperateType: 转派(1) 状态(" + state + ") 处理人:" + record.QuestionSid+" 操作人:"+ record.QuestionOperator);
                    return true;
                }
                else if (!string.IsNullOrEmpty(record.QuestionSid) && DaldaNex.Helper.ConfigManager.CurrentUserName == record.QuestionSid && record.QuestionOperator != record.QuestionSid) //我是处理人但不是操作人
                {
                    Global.Log.Info("CheckOperateType: 转派处理(1) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return true;
                }
                Global.Log.Info("CheckOperateType: 转派忽略(1) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                return false;
            }
            // Codes 2, 8 and 9 only log or adjust the state and then fall through to the final
            // return true.
            if (operateType.Equals("2"))//标记已处理
            {
                Global.Log.Info("CheckOperateType: 标记处理(2) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
            }
            if (operateType.Equals("3"))//取单
            {
                Global.Log.Info("CheckOperateType: 取单处理(3) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                return true;
            }
            if (operateType.Equals("4"))//转单变更工单处理人
            {
                if (!string.IsNullOrEmpty(record.QuestionSid) && DaldaNex.Helper.ConfigManager.CurrentUserName == record.QuestionSid)//我是工单处理人
                {
                    Global.Log.Info("CheckOperateType: 转单处理(4) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return true;
                }
                Global.Log.Info("CheckOperateType: 转单忽略(4) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                return false;
            }
            if (operateType.Equals("5"))//催单
            {
                if (!string.IsNullOrEmpty(record.QuestionSid) && record.QuestionSid == DaldaNex.Helper.ConfigManager.CurrentUserName)//我是工单处理人
                {
                    Global.Log.Info("CheckOperateType: 催单处理(5) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    record.QuestionHurry = true;
                    return true;
                }
                Global.Log.Info("CheckOperateType: 催单忽略(5) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                return false;
            }
            if (operateType.Equals("6"))//办结变更状态（为已处理）
            {
                // A finish is not shown to the handler who performed it, only to the other
                // parties.
                if (DaldaNex.Helper.ConfigManager.CurrentUserName == record.QuestionSid)//我是问题处理人
                {
                    Global.Log.Info("CheckOperateType: 办结忽略(6) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return false;
                }
                Global.Log.Info("CheckOperateType: 办结处理(6) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                return true;
            }
            if (operateType.Equals("7"))//结案变更状态(待评价)
            {
                Global.Log.Info("CheckOperateType: 结案处理(7) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                return true;
            }
            if (operateType.Equals("8"))//重开（只有提问者才有操作权限）
            {
                // On reopen, the current handler's state is reset to 1. Everyone else takes the
                // sent state.
                if (string.IsNullOrEmpty(record.QuestionSid) || record.QuestionSid != DaldaNex.Helper.ConfigManager.CurrentUserName)//工单处理人
                {
                    record.QuestionState = state;
                }
                else
                {
                    record.QuestionState = 1;
                }
                Global.Log.Info("CheckOperateType: 重开处理(8) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
            }
            if (operateType.Equals("9"))//撤单
            {
                Global.Log.Info("CheckOperateType: 撤单处理(9) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
            }
            if (operateType.Equals("10"))//退单
            {
                if (record.QuestionOperator == DaldaNex.Helper.ConfigManager.CurrentUserName)//我是操作人
                {
                    Global.Log.Info("CheckOperateType: 退单处理(10) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return true;
                } else if (!string.IsNullOrEmpty(record.QuestionSid) && record.QuestionSid == DaldaNex.Helper.ConfigManager.CurrentUserName) //我是处理人,退单到提问者
                {
                    Global.Log.Info("CheckOperateType: 退单处理(10) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    record.QuestionState = 1;
                    return true;
                }
                else if (string.IsNullOrEmpty(record.QuestionSid))  //2的情况退单到提问者（处理人外网为空）
                {
                    record.QuestionState = state;
                    Global.Log.Info("CheckOperateType: 退单到提问者忽略(10) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return false;
                }
                else //我不是协助人和处理人，又没有移交信息（由于群组消息发送cc给用户）
                {
                    Global.Log.Info("CheckOperateType: 退单到其他专家忽略(10) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return false;
                }
            }
            if (operateType.Equals("11"))//传阅
            {
                // A circulation is ignored when it has no operator or was sent by the current
                // user. It is shown only to accounts listed in copyto.
                if (string.IsNullOrEmpty(record.QuestionOperator) || record.QuestionOperator == DaldaNex.Helper.ConfigManager.CurrentUserName)//我是共有人
                {
                    Global.Log.Info("CheckOperateType: 传阅忽略(11) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return false;
                }
                else if (string.IsNullOrEmpty(copyto) || copyto.IndexOf(DaldaNex.Helper.ConfigManager.CurrentUserName) < 0)//我不在传阅人中
                {
                    Global.Log.Info("CheckOperateType: 传阅忽略(11) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return false;
                }
                else
                {
                    record.Questionread = true;
                    record.QuestionState = 1;
                    Global.Log.Info("CheckOperateType: 传阅处理(11) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return true;
                }
            }
            if (operateType.Equals("12"))//取单交接
            {
                if (!string.IsNullOrEmpty(record.QuestionSid) && record.QuestionSid == DaldaNex.Helper.ConfigManager.CurrentUserName)//交接取单
                {
                    record.QuestionState = 1;
                    Global.Log.Info("CheckOperateType: 交接取单处理(12) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return true;
                }
                else if (!string.IsNullOrEmpty(record.QuestionSid) && record.QuestionSid != DaldaNex.Helper.ConfigManager.CurrentUserName)//非交接取单
                {
                    record.QuestionState = state;
                    Global.Log.Info("CheckOperateType: 交接取单处理(12) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return true;
                }
                else
                {
                    Global.Log.Info("CheckOperateType: 交接取单忽略(12) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return false;
                }
            }
            if (operateType.Equals("13"))//交接转单
            {
                if (!string.IsNullOrEmpty(record.QuestionSid) && record.QuestionSid == DaldaNex.Helper.ConfigManager.CurrentUserName)//交接转单
                {
                    record.QuestionState = 1;
                    Global.Log.Info("CheckOperateType: 交接转单处理(13) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return true;
                }
                else if (!string.IsNullOrEmpty(record.QuestionOperator) && record.QuestionOperator == DaldaNex.Helper.ConfigManager.CurrentUserName)//非交接转单
                {
                    record.QuestionState = state;
                    Global.Log.Info("CheckOperateType: 交接转单处理(13) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return true;
                }
                else
                {
                    Global.Log.Info("CheckOperateType: 交接转单忽略(13) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return false;
                }
            }
            if (operateType.Equals("14"))//取回
            {
                // The state is set to 1 before the check, so it changes even when the message is
                // then ignored.
                record.QuestionState = 1;
                if (string.IsNullOrEmpty(fromid.Trim()) || fromid.Trim() == DaldaNex.Helper.ConfigManager.CurrentUserName)//回错单群或者个人的都显示， 这里需要考虑个人状态修改以后的BUG
                {
                    Global.Log.Info("CheckOperateType: 取回处理(14) 状态(" + state + ") 处理人:" + record.QuestionSid+" FromId:"+ fromid);
                    return true;
                }
                // For a take back that is ignored, the stored handler sid is still written to the
                // database.
                Global.SQLiteClient.YwUpdateMessageCenterRecordSid(record.QuestionId, record.QuestionSid);
                Global.Log.Info("CheckOperateType: 取回忽略(14) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                return false;
            }
            //工单状态在这个地方还是可以处理
            Global.Log.Info("CheckOperateType: 无操作类型  状态(" + state + ")");
            return true;
        }

        /// <summary>
        /// 插入聊天消息
        /// </summary>
        private void InsertChatMessage(string account, MessageData data, MessageCenterRecord record, XMPPClinet.MessageEventArgs e)
        {
            // Empty content is neither shown nor stored.
            if (string.IsNullOrEmpty(data.MessageContent))
            {
                Global.Log.Info("HandlerYwMessage: Message content is empty, end.");
                return;
            }
            Global.MainWindow.TaskBarFlash();
            DaldaNex.Helper.PagesHelper.InsertMessageToChatBox(account, data, e);
            DaldaNex.Helper.PagesHelper.UpdateRecordUnreadCount(account, data, e);
            MessageHelper.QuestionMessageInsertToDB(account, data, record, e);
        }

        /// <summary>
        /// 热线咨询
        /// </summary>
        private bool CheckYiWenMessageByRole(string user_phone, bool is_expert, string owner)
        {
            bool r = false;
            // The result is true when the user is an expert and not the owner, or a non-expert who
            // is the owner, that is, is_expert != (owner == user_phone). For example, an expert
            // who is the owner gives false.
            if (is_expert)
            {
                if (owner == user_phone)
                {
                    r = false;
                }
                else
                {
                    r = true;
                }
            }
            else
            {
                if (owner == user_phone)
                {
                    r = true;
                }
                else
                {
                    r = false;
                }
            }
            return r;
        }

        /// <summary>
        /// 问题、问答
        /// </summary>
        private bool CheckShortWorkflowByRole(MessageEventArgs e, string user_phone, bool is_expert, string owner)
        {
            bool r = false;
            // The same rule applies as in CheckYiWenMessageByRole. e is not read.
            if (is_expert)
            { 
                if (owner == user_phone)
                {
                    r = false;
                }
                else
                {
                    r = true;
                }
            }
            else
            {
                if (owner == user_phone)
                {
                    r = true;
                }
                else
                {
                    r = false;
                }
            }
            return r;
        }
    }
}
