/*
 * Turns incoming chat-room and circle messages into local message data, conversation records,
 * alerts and UI updates. The first HandlerMessage splits off news imports and group-chat
 * invitations, then routes by room to HandlerYwMessage, HandlerMessageCenter or
 * HandlerFindMessageCenter. The second HandlerMessage dispatches by numeric message type and
 * subject to the circle, business, short-workflow and single-message paths. HandlerYwMessage
 * parses '|||'-separated work-order broadcasts and, unless a branch returns first, rebuilds an
 * event that CreateSystemAndChatMessageData unpacks into a MessageData before starting
 * CreateMessageCenterRecord. HandleFindExpertMessage decodes the nested '###', '####', '$' and '='
 * layout and an optional JSON ext element into a MessageCenterRecord. MessageData and
 * MessageCenterRecord objects are created by a caller and filled in place by the methods it calls,
 * and several of those methods run their bodies on pool threads through Task.Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Threading.Tasks;
using System.Windows;
using DaldaNex.BaseClass;
using DaldaNex.DataModel;
using DaldaNex.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static DaldaNex.XMPPClinet;

namespace DaldaNex
{
    // Copies of MyMessageHandler members from other versions of the client, kept out of the build
    // (csproj LeftOut). They read an IM client's message fields (from, sid, msgtype, subject,
    // chatsession, Body, chat, ...) that the XMPPClinet messages do not carry, or types that exist
    // nowhere in the program. The built receive path is Init -> OnReceiveMessage -> StartMonitor ->
    // ChatMessageCallback (MyMessageHandler.ChatCallback.cs).
    public partial class MyMessageHandler
    {
        private async Task<bool> HandlerMessage(MessageEventArgs e)
        {
            // The whole routing body runs on a pool thread. The .Result waits further down
            // therefore block that pool thread rather than the caller's thread, and an exception
            // thrown anywhere in the lambda comes back out through this await to whoever called
            // HandlerMessage.
            await Task.Run(() =>
            {
                MessageData data = new MessageData();
                // account starts as the raw sender string. After the news and invitation checks it
                // is replaced by the bare account that ParserAccount returns, so every sub-handler
                // below receives the short form and never the full sender.
                string account = e.from;
                //检测是否是资讯消息
                if (e.message.IndexOf("Import xiaoxidaoru ") >= 0)
                {
                    // The news payload is taken as everything after the first 19 characters, which
                    // is exactly the length of "Import xiaoxidaoru " including its trailing space.
                    // This only lines up when the message starts with that marker, even though the
                    // test above accepts the marker anywhere in the text.
                    string jsonContent = e.message.Substring(19);
                    // Only a parsed result of null is handled here, by logging the payload and
                    // rejecting the message. Malformed JSON makes DeserializeObject throw instead,
                    // and because this lambda has no catch, that exception leaves through the
                    // awaited task.
                    JsonNews newsInfo = JsonConvert.DeserializeObject<JsonNews>(jsonContent);
                    if (newsInfo == null)
                    {
                        Global.Log.Info("资讯内容解析错误 "+ jsonContent);
                        return false;
                    }
                    // The news item goes to the local store synchronously on this pool thread, and
                    // the message counts as handled once the call returns, whatever OpNews value
                    // comes back.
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
                    // All four attributes are read from the first child of the message body, so an
                    // invitation whose body has no child element throws on the first lookup before
                    // anything is logged.
                    string room_name = e.Body.FirstChild.Attributes["name"] != null ? e.Body.FirstChild.Attributes["name"].Value : "NULL";
                    string room_from = e.Body.FirstChild.Attributes["inviter"] != null ? e.Body.FirstChild.Attributes["inviter"].Value : "";
                    string room_to = e.Body.FirstChild.Attributes["invitee"] != null ? e.Body.FirstChild.Attributes["invitee"].Value : "";
                    // Split('@')[0] works even when there is no '@', because it then returns the
                    // whole sender string.
                    Global.Log.Info("GroupChatInvitation: Received from " + e.from.Split('@')[0] + ", invitation: room: "+ room_name);
                    XmppClient.JoinMultiUserChat(room_name.Split('@')[0]);
                    // An invitation is complete once the join has been requested. No chat message,
                    // conversation record or alert is created for it on this path.
                    return true;
                }

                // Only the first two parts are used here: the room for routing and the bare
                // account for the sub-handlers.
                string[] infoArray = ParserAccount(account).ToArray();
                // ParserAccount's sequence is materialised first, so an empty result is caught
                // here before any element is indexed, and the message is logged as having no
                // sender and dropped.
                if (infoArray == null || infoArray.Length <= 0)
                {
                    Global.Log.Info("*************************** This message is ignored (receive form account is null). ***************************");
                    return false;
                }
                // Position 0 is the room and position 1 the bare sender. Writing position 1 back
                // into account means the room handlers below see only the short account, never the
                // original sender string.
                string roomAccount = infoArray[0];
                account = infoArray[1];
                // The room must be non-empty because it alone decides which circle handler runs.
                // An empty room would otherwise fall through and be reported as handled.
                if (string.IsNullOrEmpty(roomAccount))
                {
                    Global.Log.Info("*************************** This message is ignored (receive room account is null). ***************************");
                    return false;
                }
                // A message with a room but no sender account is dropped too, since both
                // sub-handlers below take the account as an argument.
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
                        // The expert circle goes to the find-expert message-center handler, again
                        // waiting on .Result on this pool thread. A false result is logged and the
                        // message is dropped.
                        if (!HandlerFindMessageCenter(e, account).Result)
                        {
                            Global.Log.Info("*************************** This message is ignored (HandlerFindMessageCenter fail). ***************************");
                            return false;
                        }
                    }
                }
                // Reaching this line means every handler that applied returned true, or the room
                // was not one of the three circle names.
                return true;
            });
            // The bool produced by the lambda is awaited but not used, so this method returns
            // false for every message, including those the lambda handled and reported as true.
            return false;
        }

        /// <summary>
        /// 创建消息数据和聊天记录数据
        /// </summary>
        private async Task CreateSystemAndChatMessageData(MessageEventArgs e, MessageData data, string roomAccount, string account)
        {
            // Fills the caller's MessageData in place on a pool thread, in this order: event
            // metadata, decoded content, the '###SID###' split, the '|||' forward fields or the
            // receive time, the out-role flag, a conversation record and a pending-task alert.
            // Each early return leaves data partly filled, and the caller gets no result that
            // tells a complete fill from a rejected one.
            await Task.Run(() =>
            {
                // These five fields are copied straight from the event before any parsing. They
                // are therefore set even when a later format check returns early, and SourceFrom
                // is written again further down.
                data.SendTime = e.sendtime;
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
                // Every message built here is typed Normal, whatever room or source it came from.
                data.MessageType = MessageData.ClientMessageType.Normal;
                //消息完成以后的渠道来自
                data.SourceFrom = e.sourceFrom;
               
                // The SID marker is searched in the content after Base64 handling, so a marker
                // that was inside encoded text is found once the text has been decoded.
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
                        // Fields 1 to 4 name the handler of the forwarded item: psid, department,
                        // out role and stand role. They overwrite whatever the caller put in data,
                        // and only the content field is replaced by field 0.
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
                        // Field 6 always exists here, because the branch requires at least seven
                        // fields, so the culture value is set for every accepted forward.
                        data.Incident_culture = cts[6];
                        if (cts.Count() >= 8)
                        {
                            // The deadline is written only when an eighth field exists. With
                            // exactly seven fields, data.Deadline keeps the value the caller's
                            // object already held.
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
                        // A live message in any other room gets the local receive time, formatted
                        // with ToStrTime, which is called as an extension on DateTime. Its pattern
                        // matches the one used for parsed forward times above.
                        DateTime revieceTime = DateTime.Now;
                        data.SendTime = revieceTime.ToStrTime("yyyy-MM-dd HH:mm:ss");
                    }
                    else
                    {
                        // The offline time string is stored exactly as delivered, without parsing
                        // or reformatting, so its format depends on the sender.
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
                    // The alert is queued with autoAlertManage rather than shown directly, so when
                    // it actually appears is decided by that queue.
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
            // Sets ownership, role, title and read-state fields on the passed record according to
            // the source room: the expert circle, the question circle, or any other room, which is
            // treated as a one-to-one chat. The body only changes fields and writes log lines;
            // nothing in it stores the record.
            await Task.Run(() =>
            {
                //创建或者处理消息列表中会话条目
                if (roomAccount.Equals(Global.ExpCircleChatName)) //从专家群里发送的消息
                {
                    // A message the current user sent to the expert circle opens a provider-side
                    // expert question. The event title becomes both the question title and the
                    // last message shown in the list.
                    if (account.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName))
                    {
                        record.QuestionUsername = account;
                        record.QuestionSid = account;
                        record.QuestionTitle = e.messageTitle;
                        // QuestionDate is copied from ReceivedTime, which this method never sets,
                        // so it carries whatever value the record already held when it was passed
                        // in.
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
                        // Expert-circle messages from anyone else keep the sender account as both
                        // username and sid. Title and date are left as they were.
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
                        // The user's own message in the question circle opens a guest-side,
                        // non-expert entry titled by the event's message title.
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
                                    // Type "2" is set up exactly like the user's own question, as
                                    // a guest entry titled by the event, whoever actually sent the
                                    // message.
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
                            // Types "7" and "1" always take the event's read flag and are promoted
                            // to the newest conversation, whatever the expert or owner read
                            // markers say.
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
                            // For an expert entry the expert has not read, the event's read flag
                            // is copied, and an unread message promotes the conversation to new.
                            record.Questionread = e.isread;
                            if (!record.Questionread)//解决丢弃跨平台消息显示已读的问题
                            {
                                record.IsNewConversation = true;
                            }
                        }
                        else if (!record.IsExpertQuestion && record.IsReadOwner == false)
                        {
                            // The owner-side counterpart: a guest entry the owner has not read
                            // takes the event's read flag, and an unread message promotes the
                            // conversation.
                            record.Questionread = e.isread;
                            if (!record.Questionread)//解决丢弃跨平台消息显示已读的问题
                            {
                                record.IsNewConversation = true;
                            }
                        }
                        else
                        {
                            // When the relevant side has already read the entry, the event's read
                            // flag is still copied, but the conversation is explicitly not
                            // promoted to new.
                            Global.Log.Info("*************已读但忽略记录事件：" + record.QuestionTitle+"*************");
                            record.Questionread = e.isread;
                            record.IsNewConversation = false;
                        }
                    }
                    // This line logs only question-circle messages. Together with the common log
                    // line below, each question-circle message is logged twice.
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
                        // Only the user's own one-to-one messages set the date, title and last
                        // message. Messages from the other party leave those fields as they were
                        // on the record.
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
            // Parses an expert-circle message on a pool thread. It resets the record, splits the
            // '|||' body and its nested '###', '####', '$' and '=' parts, then reads the optional
            // JSON ext element for transfer and comment rights and for sender, recipient or share
            // data. It then fills fallback values and, for expert-circle senders, starts
            // CreateMessageCenterRecord.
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
                // Type "2" with IsOpreatorSp "1" is the starting point. Position 3 of the '$' list
                // and the ext data can later move the record to type "1", "5" or "7".
                record.ConversationType = "2";
                record.QuestionResolved = 0;
                record.PuserProvide = "";
                record.PuserProvideName = "";
                record.IsOpreatorSp = "1";//专家讨论会话
                // AskId starts equal to QuestionId. That equality is what the collaborator check
                // near the end tests, and nothing in this method reassigns either field
                // afterwards.
                record.AskId = record.QuestionId;

                // This is the default parent id. It is replaced only by an "id=value" pair in
                // position 0 of the '$' list below.
                string parentid = "7f4b4eb96e4bb698e9ad9ec79d510daa9bdb191238a357f9c4881ec54ee86036";
                // copyto stays empty in this method, so the collaborator check further down never
                // marks the entry.
                string copyto = "";

                // The msg parameter is overwritten with the raw message before any parsing, so the
                // value the caller passed is never read.
                msg = e.message;
                string[] item = msg.Split(new string[] { "|||" }, StringSplitOptions.None);
                // At least six '|||' fields are required, because field 5 is read below whenever
                // parentid is non-empty.
                if (item.Length > 5)
                {
                    // Field 0 is stored as the content first, so the whole field stays as the
                    // content whenever the nested '###' or '####' split does not find its parts.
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
                                        // The sid taken from position 3 is provisional. The ext
                                        // sender, recipient or share handling below can replace it
                                        // with a sid resolved through the address book.
                                        record.QuestionSid = Sid;
                                    }
                                }
                                // Position 3 is read twice, once for the sid after the prefix and
                                // once, as the whole value, for the type string. For example
                                // "sid=cymera/123" gives sid "123" and ConversationTypeStr
                                // "cymera/123", which is not "YW_SP", so the type becomes "1".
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
                    // Split always returns at least one element, so the first '###' piece of the
                    // chosen field is examined for any string.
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
                    // chatEle.Value is the concatenated text of the whole chat element, not just
                    // its ext child, and that full text is what gets parsed as JSON.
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

                            // A missing key yields a null token, which Convert.ToString turns into
                            // an empty string. Only keys that are present can therefore produce a
                            // non-empty value, and the "null" text is cleared separately.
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
                        // The read name and phone are cleared for every message that carries ext
                        // text, before rights are checked. A message without sender or recipient
                        // data therefore ends with both empty.
                        record.PuserReadName = "";
                        record.PuserReadPhone = "";
                        if (!string.IsNullOrEmpty(fromright))
                        {
                            if (fromright.Contains("transmit"))
                            {
                                isOP = true;
                                // A forward on the hot circle, marked by the YW_CIRCLE_CHAT type
                                // string, is never an operator case through this branch. The
                                // comment check below can still set the flag.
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
                            // A "comment" right always sets the operator flag to true afterwards,
                            // overriding the transmit branch. For "a,transmit" alone the flag ends
                            // false, for "a,transmit,comment" it ends true, and for "transmit"
                            // alone, at index 0, none of the transmit tests match and the flag is
                            // left unchanged.
                            if (fromright.Contains("comment"))
                            {
                                isOP = true;
                                record.QuestionIsOperator = true;
                                perOps = "你";
                            }
                        }

                        // Without a transmit or comment right, neither the operator fields nor the
                        // JSON sender, recipient and share data are touched at all.
                        if (isOP)
                        {
                            // The expert read marker is copied only when the message is unread, so
                            // an already-read message leaves it at the false default set above.
                            if (!record.Questionread)
                            {
                                record.QuestionReadExpert = record.Questionread;
                            }
                            // Operator defaults to the parsed content text and is replaced by the
                            // sender's name whenever the ext data carries a sender.
                            record.Operator = data.MessageContent;

                            try
                            {
                                ExtData.Chat cData;
                                // The same JSON text is parsed a second time, into the typed
                                // ExtData.Chat shape. A null result skips all sender, recipient
                                // and share handling below.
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
                                        // The sid and title change only when the resolved sid is
                                        // non-empty and different from the stored one. For
                                        // example, title "ask u1" with sid "u1", resolved to "u2",
                                        // becomes "ask u2" with sid "u2".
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

                                    // Recipient data takes priority. Share data is considered only
                                    // when there is no recipient, and the sender-only fallback
                                    // runs only when both are absent.
                                    if (cData.ToData != null)
                                    {
                                        record.PuserReadName = cData.ToData.SendName;
                                        // A project-circle recipient makes the entry a project
                                        // conversation of type "1" and passes both the recipient's
                                        // sid and name to the project address book.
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

                                            // A recipient that resolves to a sid is stored as the
                                            // read phone. An unresolved recipient falls through to
                                            // the two IsOwner branches instead.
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
                                                // IsOwner has just been required to equal "1", so
                                                // HandlePsid becomes "1" only when the read name is
                                                // also "1". Otherwise it takes the conversation sid.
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
                                                // On this branch the read phone is still the empty
                                                // string set above, so HandlePsid takes the owner
                                                // value only if that is empty too. Otherwise it
                                                // falls back to the conversation sid.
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

                                            // alertExpertInviteas is called before the type fields
                                            // are overwritten, so it receives the record as the
                                            // earlier branches left it.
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
                                        // A shared item records the sharer as the read name. A
                                        // project-circle sharer updates the project address book
                                        // with both sid and name, just as a project recipient
                                        // does.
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
                                                // The sid is replaced and the title gains the share
                                                // wording and the sharer's name only when the sharer
                                                // resolves to a new, non-empty sid.
                                                record.QuestionSid = record.ConversationTypeStr;
                                                record.QuestionTitle = "分享" + record.PuserReadName + "：" + record.QuestionTitle;
                                            }
                                        }
                                    }
                                    else//此处为专家群
                                    {
                                        // With neither recipient nor share data, the sender's
                                        // local part from the raw sender string is resolved and
                                        // substituted in the title in the same way.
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

                // The last message is always the parsed content, even when the title was rebuilt
                // from the ext data.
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
                // The message's PsId follows the final sid, after every substitution above and the
                // account fallback just before.
                data.PsId = record.QuestionSid;
                // The parent id stored is either the default or the value from position 0 of the
                // '$' list.
                record.QuestionParentId = parentid;

                //增加消息到本地数据库
                if (e.from.Contains(Global.ExpCircleChatName))
                {
                    // Only messages whose sender contains the expert circle name have
                    // CreateMessageCenterRecord run on the record. The call is not awaited, so
                    // this method returns before that task finishes filling the record.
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
        /// Handles work-order broadcasts by room. The YW circle updates an existing question's chat
        /// box and record, the Yiwen circle generates a circle message and stops, and the ZXYW
        /// Yiwen circle and any other room go on to a shared step. That step rebuilds the event and
        /// calls CreateSystemAndChatMessageData. All parsing sits inside one try, so any index or
        /// parse error drops the message.
        /// </summary>
        private async Task<bool> HandlerYwMessage(MessageEventArgs e)
        {
            // These objects are created for each message and filled by whichever branch runs. ex
            // is used only when the shared step rebuilds the event from the '|||' fields.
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
                // The room is the local part of whatever comes before '/', and qAccount is the
                // part of what follows '/' before the first '_'. For "r1@s/u2_pc" the room is "r1"
                // and qAccount is "u2".
                string roomAccount = infoArray[0].Split('@')[0];   //房间会话账户（或者是个人账户）
                string qAccount = infoArray[1].Split('_')[0];      //广播正常情况下账户
                // sendTime stays empty for rooms that never read field 10, and the shared step
                // then normalises and stores that empty string.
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
                        // The receiver loses any '_' suffix and then its domain. For "u3_pc@s" it
                        // becomes "u3". An underscore at position 0 is not treated as a suffix.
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
                        // A non-numeric state field drops the message before anything is shown or
                        // stored.
                        if (!Int32.TryParse(contents[11], out state))
                        {
                            Global.Log.Info("HandlerYwMessage: 解析出来数据格式错误");
                            return false;
                        }
                        string operateType = contents[12]; //（转派、标记已处理、取单、转单，催单、办结、结案、重开、撤单,退单）
                        string copyto = "";
                        // The 19-field check above guarantees field 17, so copyto is always read
                        // here and the record is always marked read on this branch.
                        if (contents.Count() >= 18)
                        {
                            copyto = contents[17];
                            record.Questionread = true;
                        }
                        int operateCode;
                        // The operation must be numeric, but its original text, not operateCode,
                        // is what goes into the content and into the operation check.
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
                        // ReceiveAccount already holds the receiver name at this point, so the
                        // out-role test compares the sender name with the receiver name.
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
                        // PsId takes field 3, the same value kept as the expert question's psid.
                        data.PsId = contents[3];
                        string fromid = contents[18];
                        // The latest broadcast time is handed to the messenger as its offline
                        // cut-off.
                        XmppClient.Messager.OfflineTimeOut = sendTime;
                        // The record date uses the same 'T' and 'Z' normalisation as the content.
                        // For example "<date>T08:30:00Z" becomes "<date> 08:30:00".
                        record.QuestionDate = sendTime.Replace('T', ' ').Replace("Z", "");
                        // Only questions that already have a local record are updated. Broadcasts
                        // for unknown questions are logged and discarded.
                        var msgItem = Global.SQLiteClient.GetMessageCenterRecord(contents[15]);
                        if (msgItem != null)
                        {
                            // A false result from the operation check means the change does not
                            // concern this user or is older than login, and nothing is shown.
                            if (CheckHandlerYwMessageOpType(sendTime, msgItem, state, operateType, copyto, fromid) == false)
                                return false;
                            if (string.IsNullOrEmpty(data.MessageContent))
                            {
                                Global.Log.Info("HandlerYwMessage: Message content is empty, end.");
                                return false;
                            }
                            // The order is taskbar flash, chat box insert, unread count, then
                            // database insert, all keyed by the raw sender string. After this the
                            // YW branch still goes on to the shared step below.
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
                        string msgSid = contents[3];
                        // Field 3 holds a comma-separated mention list, possibly quoted. The
                        // quotes and each entry's domain part are stripped before matching the
                        // current user exactly.
                        if (msgSid.Replace("\"", "").Split(',').Select(s => s.Split('@')[0]).Contains(DaldaNex.Helper.ConfigManager.CurrentUserName))
                        {
                           at_me = true;
                        }
                        // The sender's local part is mapped to a sid synchronously. om_sp becomes
                        // "city_N" only when the user is mentioned and that sid is the user's own.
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
                            // For forwarded records the receiver name replaces ReceiveAccount
                            // before the self checks below compare it with the current user.
                            data.ReceiveAccount = receiveName;
                            //当前登录账户 = 工单反馈账户 且分享的不是自己账户
                            if (qAccount.Equals(sendName) && qAccount.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName) && !receiveName.Equals(sendName))
                            {
                                recordType = "message";
                            }
                            if (!qAccount.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName))
                            {
                                // For anyone but the current user, the question account switches
                                // to the receiver name.
                                qAccount = data.ReceiveAccount;
                            }
                            //添加字段（整体流程手机端不展示，网页端推送）：
                            //重复发送消息产生的BUG：专家--->用户，留给服务端处理
                            if (data.ReceiveAccount.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName) && sendName.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName))
                            {
                                // When both the receiver and the sender are the current user, the
                                // message text and raw body are sent back through the messenger
                                // with the receiver replaced by the sender, and local handling
                                // ends there.
                                XmppClient.Messager.SendMessage(e.message.Replace(data.ReceiveAccount, sendName), e.rawBody.Replace(data.ReceiveAccount, sendName));
                                return false;
                            }
                        }
                        // Here sendTime is the raw field 10, without the 'T' and 'Z' normalisation
                        // the YW branch applies.
                        sendTime = contents[10];
                        MessageHelper.GenerateCircleOmessage(e.id, recordType, messageTitle, data.ReceiveAccount, sendName, receiveName, sendTime, om_sp);
                        // The Yiwen branch always ends here after generating the circle message,
                        // and never reaches the shared handling below.
                        return false;
                    }

                    else if (roomAccount.Equals(Global.ZxywYiwenCircleChatName))
                    {
                        // Parses the same field layout as the Yiwen branch but without the mention
                        // or om_sp logic, and then continues to the shared step instead of
                        // returning.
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
                    // This shared step is reached by the YW circle after a successful update, by
                    // the ZXYW Yiwen circle, and by every room not named above. The message is
                    // split on '|||' again.
                    string msg = e.message;
                    string[] item = msg.Split(new string[] { "|||" }, StringSplitOptions.None);
                    // More than five fields are treated as a forwarded work order and rebuilt into
                    // ex. Fewer fields pass the original event unchanged.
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
                        // Only the id, sender, message, title and send time are set on the rebuilt
                        // event. Every other field keeps its default when
                        // CreateSystemAndChatMessageData reads it.
                        await CreateSystemAndChatMessageData(ex, data, roomAccount, account);
                    }
                    else
                    {
                        await CreateSystemAndChatMessageData(e, data, roomAccount, account);
                    }
                }
                // True means the message reached the end of its branch. Every rejection above
                // returns false instead.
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
        /// Handles short-workflow XML messages by their body's type element. Each known type parses
        /// a record and runs CheckShortWorkflowByType with its own type code. When the check fails
        /// it sends an ack, sends a read notice for source "1" and marks the message read locally,
        /// yet still builds message data and passes it to ShortWorflowProcess. Unknown types and
        /// exceptions mark the message read.
        /// </summary>
        private async Task<bool> HandlerShortProcessMessage(MessageEventArgs e)
        {
            try
            {
                // With the short-workflow setting "0", the message is only marked read and
                // reported as handled, and its content is never parsed.
                if (ConfigManager.ShortConfigName.Equals("0"))
                {
                    XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                    return true;
                }
                // The content is parsed as XML. A missing type element returns false without
                // marking the message read, unlike the unknown-type and error paths.
                Tiny.Xml.Document document = new Tiny.Xml.Document(e.content);
                Tiny.Xml.Element root = document["body"];

                Tiny.Xml.Element content = root["type"];
                if (content == null)
                    return false;
                string type = content.InnerText;

                // msg stays empty through the whole switch, so every branch that copies it into
                // the message data sets an empty content.
                string msg = string.Empty;
                switch (type)
                {
                    //接收问题
                    case "Recieve_Question":
                        {
                            // A record that fails to parse means there is nothing to process. The
                            // message counts as handled but is neither acknowledged nor marked
                            // read.
                            MessageCenterRecord record = MessageHelper.ParseRecieveQuestionRecord(root);
                            if (record == null)
                                return true;
                            // 检查是否需要记录至数据库
                            string saveAccount = e.to;
                            // Received questions are saved under the recipient. Every other type
                            // uses the sender, and a false check result still lets processing
                            // continue after the ack.
                            if (CheckShortWorkflowByType(e, record, 0, "1", string.Empty, string.Empty, string.Empty) == false)
                            {
                                //发送ack回执
                                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                if (e.msgsource.Equals("1"))
                                {
                                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                }
                                // 更新消息状态至已读（退出页面后，未显示的已派发任务）
                                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);

                            }
                            // 记录消息内容
                            MessageData data = MessageHelper.CreateMessageObject(e);
                            data.MessageContent = msg;
                            ShortWorflowProcess(e, record.Questionsum, saveAccount, record, data);

                            return true;
                        }
                    //专业组回复
                    case "Professional_Reply":
                        {
                            MessageCenterRecord record = MessageHelper.ParseProfessionalReplyRecord(root);
                            if (record == null)
                                return true;
                            // 检查是否需要记录至数据库
                            string saveAccount = e.from;
                            if (CheckShortWorkflowByType(e, record, 0, "2", string.Empty, string.Empty, String.Empty) == false)
                            {
                                //发送ack回执
                                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                if (e.msgsource.Equals("1"))
                                {
                                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                }
                                // 更新消息状态至已读（退出页面后，未显示的已派发任务）
                                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                            }
                            // 记录消息内容
                            MessageData data = MessageHelper.CreateMessageObject(e);
                            data.MessageContent = msg;
                            ShortWorflowProcess(e, record.Questionsum, saveAccount, record, data);

                            return true;
                        }
                    //抢答（目前移动端处理掉，不发专业组确认消息），不会接收抢答消息
                    case "Rush_Question":
                        {
                            MessageCenterRecord record = MessageHelper.ParseRushQuestionRecord(root);
                            if (record == null)
                                return true;
                            // 检查是否需要记录至数据库
                            string saveAccount = e.from;
                            if (CheckShortWorkflowByType(e, record, 0, "3", string.Empty, string.Empty, string.Empty) == false)
                            {
                                //发送ack回执
                                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                if (e.msgsource.Equals("1"))
                                {
                                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                }
                                // 更新消息状态至已读（退出页面后，未显示的已派发任务）
                                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                            }

                            // Rushed questions are always saved as read, regardless of the check
                            // result.
                            record.Questionread = true;

                            // 记录消息内容
                            MessageData data = MessageHelper.CreateMessageObject(e);
                            data.MessageContent = msg;
                            ShortWorflowProcess(e, record.Questionsum, saveAccount, record, data);

                            return true;
                        }
                    //客服退回
                    case "Retreat_Question":
                        {
                            MessageCenterRecord record = MessageHelper.ParseRetreatQuestionRecord(root);
                            if (record == null)
                                return true;
                            // 检查是否需要记录至数据库
                            string saveAccount = e.from;
                            if (CheckShortWorkflowByType(e, record, 0, "4", string.Empty, string.Empty, string.Empty) == false)
                            {
                                //发送ack回执
                                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                if (e.msgsource.Equals("1"))
                                {
                                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                }
                                // 更新消息状态至已读（退出页面后，未显示的已派发任务）
                                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);

                            }
                            // Retreated questions are also always saved as read.
                            record.Questionread = true;

                            // 记录消息内容
                            MessageData data = MessageHelper.CreateMessageObject(e);
                            data.MessageContent = msg;
                            ShortWorflowProcess(e, record.Questionsum, saveAccount, record, data);

                            return true;
                        }
                    //客户回复
                    case "ApplyService_Reply":
                        {
                            MessageCenterRecord record = MessageHelper.ParseApplyServiceReplyRecord(root);
                            if (record == null)
                                return true;

                            // 检查是否需要记录至数据库
                            string saveAccount = e.from;
                            if (CheckShortWorkflowByType(e, record, 0, "5", string.Empty, string.Empty, string.Empty) == false)
                            {
                                //发送ack回执
                                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                if (e.msgsource.Equals("1"))
                                {
                                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                }
                                // 更新消息状态至已读（退出页面后，未显示的已派发任务）
                                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);

                            }
                            // Customer replies are the only parsed type here that is explicitly
                            // saved as unread, apart from the judgement notice.
                            record.Questionread = false;
                            // 记录消息内容
                            MessageData data = MessageHelper.CreateMessageObject(e);
                            data.MessageContent = msg;
                            ShortWorflowProcess(e, record.Questionsum, saveAccount, record, data);

                            return true;
                        }
                    //转移专业组
                    case "Transfer_Profession_Group":
                        {
                            MessageCenterRecord record = MessageHelper.ParseTransferProfessionGroupRecord(root);
                            if (record == null)
                                return true;
                            // The reply account found in the body is passed to the check as its
                            // sixth argument; no other type fills that slot.
                            string backid = MessageHelper.GetReplyMessageUserAccount(root);
                            // 检查是否需要记录至数据库
                            string saveAccount = e.from;
                            if (CheckShortWorkflowByType(e, record, 0, "6", string.Empty, backid, string.Empty) == false)
                            {
                                //发送ack回执
                                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                if (e.msgsource.Equals("1"))
                                {
                                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                }
                                // 更新消息状态至已读（退出页面后，未显示的已派发任务）
                                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);

                            }
                            record.Questionread = true;
                            // Transfers set the same state 1 that closing a workflow sets, and are
                            // saved as read.
                            record.QuestionState = 1;

                            // 记录消息内容
                            MessageData data = MessageHelper.CreateMessageObject(e);
                            data.MessageContent = msg;
                            ShortWorflowProcess(e, record.Questionsum, saveAccount, record, data);

                            return true;
                        }
                    //关闭工单
                    case "Close_Short_Workflow":
                        {
                            MessageCenterRecord record = MessageHelper.ParseReplyMessageRecord(root);
                            if (record == null)
                                return true;

                            //修复快捷工单会多收消息的问题
                            string copyto = MessageHelper.GetReplyMessageCopyToUserAccounts(root);


                            // 检查是否需要记录至数据库
                            string saveAccount = e.from;
                            // Closing is the only type that passes a copy-to list to the check.
                            if (CheckShortWorkflowByType(e, record, 0, "7", copyto, string.Empty, string.Empty) == false)
                            {
                                //发送ack回执
                                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                if (e.msgsource.Equals("1"))
                                {
                                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                }
                                // 更新消息状态至已读（退出页面后，未显示的已派发任务）
                                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);

                            }

                            // 置消息会话核查处理状态
                            record.Questionread = true;

                            // 设置记录状态为已完结
                            record.QuestionState = 1;
                            // Unlike the other types, the close branch does not overwrite the
                            // content, so it keeps what CreateMessageObject built.
                            MessageData data = MessageHelper.CreateMessageObject(e);
                            ShortWorflowProcess(e, record.Questionsum, saveAccount, record, data);

                            return true;
                        }
                    //发布判断意见通知
                    case "Publish_Judment":
                        {
                            MessageCenterRecord record = MessageHelper.ParseReplyMessageRecord(root);
                            if (record == null)
                                return true;

                            // 检查是否需要记录至数据库
                            string saveAccount = e.from;
                            string fromuserid = MessageHelper.GetReplyMessageUserAccount(root);
                            // Publishing a judgement passes the reply account as the last argument
                            // and saves the record unread with state -1.
                            if (CheckShortWorkflowByType(e, record, 0, "9", string.Empty, string.Empty, fromuserid) == false)
                            {
                                //发送ack回执
                                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                if (e.msgsource.Equals("1"))
                                {
                                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                }
                                // 更新消息状态至已读（退出页面后，未显示的已派发任务）
                                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);

                            }
                            record.Questionread = false;
                            record.QuestionState = -1;

                            // 记录消息内容
                            MessageData data = MessageHelper.CreateMessageObject(e);
                            data.MessageContent = msg;
                            ShortWorflowProcess(e, record.Questionsum, saveAccount, record, data);

                            return true;
                        }
                    //fail to recognize
                    default:
                        {
                            // Unrecognised types are marked read and reported as handled, so they
                            // are not processed again.
                            XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                            return true;
                        }
                }
            }
            catch (Exception ex)
            {
                // Errors log only the exception message, then mark the message read and return
                // false.
                Global.Log.Error(ex.Message.ToString());
                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                return false;
            }
        }

        #region CS_Extends.Circle

        /// <summary>
        /// Drops red-packet, forced update or rollback, and invite-audit messages after marking
        /// them read. Anything else starts the monitor on a pool thread and returns false.
        /// </summary>
        public async Task<bool> HandlerCircleMessage(MessageEventArgs e)
        {
            try
            {
                string msg = e.content;
                // The three checks are tried in order and the first match wins. Each match returns
                // true without starting the monitor.
                if (CheckRedbagMessage(msg))
                {
                 XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                 return true;
                }
                else if(CheckForceUpdateOrRollbackMessage(msg))
                {
                    XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                    return true;
                }
                else if (CheckInviteAuditMessage(msg))
                {
                    XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                    return true;
                }

                // StartMonitor is awaited through Task.Run, so an exception it throws reaches the
                // catch below, which marks the message read.
                await Task.Run(() => { StartMonitor(); });
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());
                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
            }

            // False is returned both for messages handed to the monitor and for errors.
            return false;
        }

        #endregion

        #region Business.Receive

        /// <summary>
        /// Follows the same filter-then-monitor sequence as the circle handler, applied to platform
        /// messages.
        /// </summary>
        public async Task<bool> HandlerBusinessMessage(MessageEventArgs e)
        {
            try
            {
                //因为商圈模块的「入驻邀请审核」消息和CS尖端问答的消息类似，但以示区分，增加了bizid=pc|||circle_id=*……字段，兼容待升级版本，当收到入驻消息时需要增加判断为入驻消息，而不是问答的消息，单独处理。
                //您收到任务：${issue content}
                //入住邀请审核：...
                //讨论问题：...

                string msg = e.content;

                if (CheckRedbagMessage(msg))
                {
                    XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                    return true;
                }
                else if (CheckForceUpdateOrRollbackMessage(msg))
                {
                    XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                    return true;
                }
                else if (CheckInviteAuditMessage(msg))
                {
                    XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                    return true;
                }

                await Task.Run(() => { StartMonitor(); } );
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());
                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
            }

            return false;
        }


        #endregion


        private async Task<bool> HandlerMessage(MessageEventArgs e)
        {
            // A repeated id still gets the full ack, the read notice for source "1" and the local
            // read mark, but none of the type handling below.
            if (IsMessageHandledBefore(e.id) == true)
            {
                //发送ack回执
                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                if (e.msgsource.Equals("1"))
                {
                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                }
                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                Global.Log.Info("gdd !!!!! adf message mgs id: " + e.id + " is handled over 10 minutes ago");
                return true;
            }

            // The lists hold decimal text, and e.msgtype is turned into text before each lookup.
            // The short-workflow list is the contiguous range 128 to 153.
            List<string> msgTypeList = new List<string> { "3", "6", "7", "8", "11", "12", "13", "14", 
                "15", "16", "17", "18", "19", "20", "21", "22", "23", "24", "25",
                "42", "43", "44", "45", "700", "701", "702", "703", "704", "705", "706", "707",
                "708", "709", "710", "711", "712", "713", "714", "715", "716", "717", "718",
                "719", "720", "721", "722", "723", "724", "725", "726", "727","728","729","730","731","732"};
            List<string> shortMsgTypeList = new List<string> { "128", "129", "130", "131", "132",
                "133", "134", "135", "136", "137", "138", "139", "140", "141", "142", "143", "144",
                "145", "146", "147", "148", "149", "150", "151", "152", "153"};



            // Circle types are tested before any subject check, so a listed circle code is never
            // examined as type 110 or 0.
            if (msgTypeList.Contains(e.msgtype.ToString()))
            {
                await HandlerCircleMessage(e);
            }
            else if (e.msgtype == 110 && !string.IsNullOrEmpty(e.subject) && e.subject == msg900)//员工当前登录ID被挤号
            {
                // A type-110 message whose subject equals msg900 ends the session. It is reported,
                // the login page closes if it is open, the XMPP connection and red-packet window
                // close, and msg900 is shown.
                Utility.CallFSClientException("System", "MyMessageHandler HandlerMessage", e.content);

                if (Global.LoginPage != null)
                    Global.LoginPage.CloseSelfIfLoginAnother(UtilityNormal.GetDeviceInfo(), msg901);

                PagesControlHelper.XmppClose();
                PagesControlHelper.CloseRedbagWin();

                MessageBox.Show(msg900);
                return true;
            }
            else if (e.msgtype == 110 && !string.IsNullOrEmpty(e.subject) && e.subject == "5")//平台消息
            {
                await HandlerBusinessMessage(e);
            }
            else if (e.msgtype == 110 && !string.IsNullOrEmpty(e.subject) && e.subject == "995")//自动请求显示当前窗体
            {
                // Subjects "995", "996", "998" and "993" are passed to approve, statu, seq and ack
                // respectively, and each one returns true at the end.
                approve(e);
            }
            else if (e.msgtype == 110 && !string.IsNullOrEmpty(e.subject) && e.subject == "996")//处理聊天通知
            {
                statu(e);
            }
            else if (e.msgtype == 110 && !string.IsNullOrEmpty(e.subject) && e.subject == "998")//处理监听
            {
                seq(e);
            }
            else if (e.msgtype == 110 && !string.IsNullOrEmpty(e.subject) && e.subject == "993")//回执
            {
                ack(e);
            }
            else if (e.msgtype == 110 && !string.IsNullOrEmpty(e.subject) && (e.subject == "10001" || e.subject == "10002"))//收到检查更新消息，触发检查更新功能
            {
                // Both update subjects, "10001" and "10002", go to the same handler.
                clientUpdate(e);
            }
            else if (e.msgtype == 0)
            {
                // Type 0 is scanned in three passes: index 0 the live chat node, index 1 the
                // group-chat offline batch and index 2 the chat-session offline batch. Each pass
                // runs only if its node exists.
                XMLNode _itembody;
                XMLNode _itemto;
                for (int index = 0; index <= 2; index += 1)
                {
                    XMLNode _itempacket;
                    switch (index)
                    {
                        case 0:
                            if ((e.chatsession.messagenode != null))
                            {
                                _itempacket = e.chatsession.messagenode;
                                // Only a message element with type "chat" is read, and its content
                                // child carries the payload.
                                if (((_itempacket.name == "message")
                                            && ((XMLNode)_itempacket.GetAttributeNode("type") != null)))
                                {
                                    if ((((XMLNode)_itempacket.GetAttributeNode("type")).value == "chat"))
                                    {
                                        _itembody = _itempacket.SelectSingleNode("content");
                                        // Valid XML data is handled as a single message and then
                                        // acknowledged. Anything else goes to the short-workflow
                                        // path without an ack here.
                                        if (NMsgHelper.CheckXmlMessageDataIsValid(_itembody.value))
                                        {

                                            await HandlerSingleMessage(_itembody.value);

                                            //发送ack回执
                                            XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                            if (e.msgsource.Equals("1"))
                                            {
                                                PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                            }
                                            XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                                        }
                                        else
                                        {
                                            await SingleShortWorkflowHandleByType(_itembody.value);
                                        }
                                        // continue skips the break and moves straight to the next
                                        // pass of the for loop.
                                        continue;
                                    }
                                }
                            }
                            break;
                        case 1:
                            if ((e.groupchat.offmessagenode != null))
                            {
                                for (int _itemindex = 0; (_itemindex < e.groupchat.offmessagenode.childnodes.Count); _itemindex += 1)
                                {
                                    _itempacket = ((XMLNode)e.groupchat.offmessagenode.childnodes[_itemindex]);
                                    if ((_itempacket.name != "#text"))
                                    {
                                        //获取to(type为0代理消息中to为email)
                                        _itemto = _itempacket.SelectSingleNode("to");
                                        // The to value is split at '@' so that only its local part
                                        // is checked against the current user.
                                        string[] len = _itemto.value.Split('@');
                                        _itembody = _itempacket.SelectSingleNode("content");
                                        if (NMsgHelper.CheckXmlMessageDataIsValid(_itembody.value))
                                        {
                                            // Offline items addressed to someone else are skipped
                                            // without an ack or read mark.
                                            if (NMsgHelper.CheckIsSendToMe(len[0]))
                                            {
                                                await HandlerSingleMessage(_itembody.value);
                                                //发送ack回执
                                                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                                if (e.msgsource.Equals("1"))
                                                {
                                                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                                }
                                                // Each delivered offline item acknowledges the outer
                                                // event id, so one batch can acknowledge the same id
                                                // several times.
                                                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                                            }
                                        }
                                        else
                                        {
                                            await SingleShortWorkflowHandleByType(_itembody.value);
                                        }
                                    }
                                }
                                continue;
                            }
                            break;
                        case 2:
                            if ((e.chatsession.offmessagenode != null))
                            {
                                for (int _itemindex = 0; (_itemindex < e.chatsession.offmessagenode.childnodes.Count); _itemindex += 1)
                                {
                                    _itempacket = ((XMLNode)e.chatsession.offmessagenode.childnodes[_itemindex]);
                                    if ((_itempacket.name != "#text"))
                                    {
                                        //获取to(type为0代理消息中to为email)
                                        _itemto = _itempacket.SelectSingleNode("to");
                                        string[] len = _itemto.value.Split('@');
                                        _itembody = _itempacket.SelectSingleNode("content");
                                        if (NMsgHelper.CheckXmlMessageDataIsValid(_itembody.value))
                                        {
                                            if (NMsgHelper.CheckIsSendToMe(len[0]))
                                            {
                                                await HandlerSingleMessage(_itembody.value);
                                                //发送ack回执
                                                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                                if (e.msgsource.Equals("1"))
                                                {
                                                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                                }
                                                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                                            }
                                        }
                                        else
                                        {
                                            await SingleShortWorkflowHandleByType(_itembody.value);
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            else if (shortMsgTypeList.Contains(e.msgtype.ToString()))
            {
                await HandlerShortProcessMessage(e);
            }
            // True is returned for every path that reaches the end, including type codes that
            // match nothing.
            return true;
        }

        /// <summary>
        /// Handles group chat payloads by leading keyword. "message" inserts and records a chat
        /// message, "creada" and "tenemp" add a room by id, and text exactly equal to "TeamDelete"
        /// clears local data for the tenant. Other text does nothing.
        /// </summary>
        private async Task<bool> DealChatRoomMessage(string msg, string account)
        {
            //三种消息：message  creada   tenemp
            if (msg.IndexOf("message") == 0)
            {
                //1. 历史消息
                ChatRoom chatRoom = ChatRoom.ConverToChatRoom(account);
                // The message is inserted into the open chat view only when its room sid matches
                // the view's current room.
                if (PagesHelper.ExpGroupChatContentView != null && PagesHelper.ExpGroupChatContentView.CurrentChatRoom != null)
                {
                    if (PagesHelper.ExpGroupChatContentView.CurrentChatRoom.sid.Equals(chatRoom.sid))
                    {
                        PagesHelper.ExpGroupChatContentView.InsertGroupChatMessage(msg, chatRoom.sid);
                    }
                }
                // With the chat view visible, the room is refreshed in the list. Otherwise the
                // first '}'-separated piece decides whether to flash the taskbar and mark the room
                // unread.
                if (PagesHelper.ExpGroupChatContentView != null && PagesHelper.ExpGroupChatContentView.IsVisible)
                {
                        await Task.Delay(2);
                        PagesHelper.ExpGroupChatListView.RefreshChatRoomByChatRoomTag(chatRoom.tag);
                }
                else
                {
                    //判断是不是空消息
                    string[] messages = msg.Split(new string[] { "}" }, StringSplitOptions.RemoveEmptyEntries); ;
                    if (!string.IsNullOrEmpty(messages[0]))
                    {
                        ChatRoomChatMessage chatRoomChatMessage = new ChatRoomChatMessage(messages[0], 0);
                        // Only a message that can be displayed flashes the taskbar and raises the
                        // room's unread mark.
                        if (chatRoomChatMessage.CanDisplay())
                        {
                            Global.MainWindow.TaskBarFlash();
                            PagesHelper.ExpGroupChatListView.RefreshChatRoomOnUnRead(chatRoom.tag);
                        }
                    }
                }
                //2. 记录聊天消息
                Global.Log.Info(account + "----" + msg);
                // Every "message" payload is logged and written through WriteLevelDB, whether or
                // not it was displayed.
                ChatMessageHelper.WriteLevelDB(account, msg);
            }
            else if (msg.IndexOf("creada") == 0)//creada eyJjaGF0cm9vbV9pZCI6NDU1ODc1Nn0=
            {
                // The first ten characters are skipped before the rest is decoded from Base64. The
                // "tenemp" form below skips six.
                string chatroomid = msg.Substring(10, msg.Length - 10);
                string chatroomidstr = StringEncodeDecodeBase64.DecodeToString(chatroomid);
                // The decoded text is split at ':' and '}', and the second piece is taken as the
                // room id.
                string[] chatroomids = chatroomidstr.Split(new string[] { ":", "}" }, StringSplitOptions.RemoveEmptyEntries);

                // A room id that is not found gives null, and no room is added.
                ChatRoom chat = UtilityNormal.GetChatRoomById(chatroomids[1]);
                if (chat != null)
                {
                    await Task.Delay(2);
                        PagesHelper.ExpGroupChatListView.AddChatRoomAndRefresh(chat);
                }
            }
            else if (msg.IndexOf("tenemp") == 0)//tenemp eyJjaGF0cm9vbV9pZCI6NDU1ODUyMH0=
            {
                string chatroomid = msg.Substring(6, msg.Length - 6);
                string chatroomidstr = StringEncodeDecodeBase64.DecodeToString(chatroomid);
                string[] chatroomids = chatroomidstr.Split(new string[] { ":", "}" }, StringSplitOptions.RemoveEmptyEntries);

                ChatRoom chat = UtilityNormal.GetChatRoomById(chatroomids[1]);
                if (chat != null)
                {
                    await Task.Delay(2);
                        PagesHelper.ExpGroupChatListView.AddChatRoomAndRefresh(chat);
                }
            }
            else if (msg == "TeamDelete")
            {
                //parse
                Tiny.Xml.Document document = new Tiny.Xml.Document(msg);
                Tiny.Xml.Element root = document["body"];

                Tiny.Xml.Element content = root["tenantId"];
                if (content == null)
                    return false;

                string tenantId = content.InnerText;
                // Local tables and both chat lists are cleared only when the tenant id equals the
                // current tenant account.
                if (tenantId == Ywstaffroles.Call.TenantAccount)
                {
                    //delete all tables
                    SqlliteHelper.DeleteTableAll();

                    //clear all list
                    PagesHelper.ExpChatListView.ClearListView();
                    PagesHelper.ExpGroupChatListView.ClearListView();
                }
            }
            // True is returned for every keyword, recognised or not. The only false result is a
            // missing tenantId.
            return true;
        }
    }
}
