/*
 * Converts between in-memory MessageData objects and database MessageRecord rows, builds and sends
 * outgoing XMPP chat stanzas, classifies message bodies that use prefixed "|||"-separated formats,
 * and pulls group chat history from the server into the local SQLite store. Each outgoing path
 * builds an agsXMPP Message with a device-type child element and sends it through
 * Global.XMPPClient. Those paths also write the MessageData through Global.SQLiteClient, using the
 * "Yw" store methods for question-bound data and the plain ones otherwise. History loading starts
 * in GetGroupchatMessages, which fetches either a message list over HTTP or a zip of base64 lines,
 * passes each message through AnalysisMessageContent, stores it, and then reads a page back from
 * the store. All state lives in globals such as ConfigManager's current user, the open views held
 * by PagesHelper and the database client, so these methods assume a logged-in session and the
 * relevant views already exist.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using agsXMPP.Xml.Dom;
using DaldaNex.BaseClass;
using DaldaNex.Database;
using DaldaNex.ViewModels;
using System.Net;
using System.IO.Compression;

namespace DaldaNex.Helper
{
    /// <summary>
    /// Holds no state of its own; every member is static and reads or writes the shared globals
    /// (ConfigManager, Global, PagesHelper) directly.
    /// </summary>
    class MessageHelper
    {
        /// <summary>
        /// Copies each field one to one into a database row; the enum fields Direction, MessageType
        /// and Status are stored as their int values, and IsChatroom is not part of the mapping.
        /// </summary>
        public static MessageRecord ConvertToMessageRecord(MessageData data)
        {
            var record = new MessageRecord()
            {
                UID = data.ID,
                Type = (int)data.MessageType,
                SendTime = data.SenderTime,
                SendStatus = (int)data.Status,
                SendStatusDesc = data.StatusDescribe,
                SendAccount = data.SendAccount,
                MemberAccount = data.MemberAccount,
                Message = data.MessageContent,
                Direction = (int)data.Direction,
                SendName = data.SenderName,
                DeviceType = data.DeviceType,
                EnterCode = data.EnterCode,
                HasRead = data.HasRead,
                ToAccount = data.ToAccount,
                QuestionId = data.QuestionId
            };
            return record;
        }

        /// <summary>
        /// Inverse of ConvertToMessageRecord: the stored ints are cast back to the enums without a
        /// range check, so an int that matches no member simply becomes an unnamed enum value
        /// instead of failing.
        /// </summary>
        public static MessageData ConvertToMessageData(MessageRecord record)
        {
            var data = new MessageData()
            {
                Direction = (MessageData.SendDirection)record.Direction,
                ID = record.UID,
                MessageContent = record.Message,
                MessageType = (MessageData.ClientMessageType)record.Type,
                SenderName = record.SendName,
                SendAccount = record.SendAccount,
                MemberAccount = record.MemberAccount,
                SenderTime = record.SendTime,
                Status = (MessageData.SendStatus)record.SendStatus,
                StatusDescribe = record.SendStatusDesc,
                DeviceType = record.DeviceType,
                EnterCode = record.EnterCode,
                HasRead = record.HasRead,
                QuestionId = record.QuestionId,
                ToAccount = record.ToAccount
            };
            return data;
        }

        /// <summary>
        /// Handles one received or echoed message for the UI: it decides whether a badge is needed,
        /// stores the message, updates the message-center record and refreshes the item list, in
        /// that order.
        /// </summary>
        public static async void UiZzjUpdateUnreadAndMessage(string account, string Msg, MessageCenterRecord record, MessageData data, XMPPClinet.MessageEventArgs e)
        {
            string account_name = account;
            // Own one-to-one messages are filed under the recipient, so both directions of a
            // conversation share one key; for example current user "u1" sending to "u2" arrives
            // with e.account "u1" and is stored under "u2".
            if (e.account == ConfigManager.CurrentUserName && !e.isChatroom)
            {
                account_name = e.to;
            }

            bool needUpdateMsgBadge = true;
            // When the find-expert content view is open on this conversation, either because the
            // peer is its current account or because this is the user's own message to that
            // account, the message is appended to the open list (insertPos -1) and no badge is
            // needed.
            if (null != PagesHelper.ExpFindExpertContentView)
            {
                string currentAccount = PagesHelper.ExpFindExpertContentView.CurrentAccount;
                if (account == currentAccount || (e.to == currentAccount && account == ConfigManager.CurrentUserName))
                {
                    PagesHelper.ExpFindExpertContentView.InsertMessage(data, ignoreAccount: false, insertPos: -1, isfromself: true);
                    needUpdateMsgBadge = false;
                }
            }

            // Chatroom messages that arrive already marked read, and messages whose account is the
            // current user, never raise a badge, even if the view check above left the flag set.
            if ((e.isChatroom && e.hasRead) || account == ConfigManager.CurrentUserName)
            {
                needUpdateMsgBadge = false;
            }

            // Only when a badge is due are the center record's unread count set to 1 and
            // data.HasRead set to 1, before either object reaches the database.
            if (needUpdateMsgBadge)
            {
                record.UnReadCount = 1;
                data.HasRead = 1;
            }

            // The taskbar flashes for every call, whether or not a badge is raised.
            Global.MainWindow.TaskBarFlash();

            // A message with empty content is not stored, but the message-center record below is
            // still updated for it.
            if (!string.IsNullOrEmpty(data.MessageContent))
                Global.SQLiteClient.AddMessageRecord(account_name, data);

            // When CheckMessageCenterRecordComment reports true for the account, the method stops
            // here: the message row is saved, but the center record and the item list are left
            // untouched.
            var hasRecord = Global.SQLiteClient.CheckMessageCenterRecordComment(account);
            if (hasRecord) return;
            // Awaited so the item list below only receives the record after the store has been
            // updated; the badge flag tells the store whether to count it.
            await Global.SQLiteClient.UpdateMessageCenterRecord(record, needUpdateMsgBadge);

            // A record with no Account is still stored but is never added to the item list.
            if (null != PagesHelper.ExpFindExpertItemsView && record.Account != null)
            {
                PagesHelper.ExpFindExpertItemsView.AddNewMessageRecord(record);
            }
        }

        /// <summary>
        /// Sends new text for a message that already sits in the open conversation's list,
        /// identified by its id: it finds the entry, updates and stores it, then sends the stanza.
        /// </summary>
        public static async Task SendMessage(string id, string content)
        {
            MessageData data = null;
            ObservableCollection<MessageData> collection = null;
            var isChatroom = false;
            var currentAccount = string.Empty;
            // In the expert version the message list, chatroom flag and current account come from
            // the content view that matches the current page type; any page type not listed ends
            // the call without sending.
            if (Global.SysVersion == Global.SystemVersion.ExpertVersion)
            {
                switch (Global.YwPageType)
                {
                    case Global.ExpPageType.FindExpert:
                        if (null == PagesHelper.ExpFindExpertContentView) return;
                        collection = PagesHelper.ExpFindExpertContentView.MessageList;
                        isChatroom = PagesHelper.ExpFindExpertContentView.IsChatroom;
                        currentAccount = PagesHelper.ExpFindExpertContentView.CurrentAccount;
                        break;
                    case Global.ExpPageType.AwaitAssign:
                        collection = PagesHelper.ExpAwaitAssignContentView.MessageList;
                        isChatroom = PagesHelper.ExpAwaitAssignContentView.IsChatroom;
                        currentAccount = PagesHelper.ExpAwaitAssignContentView.CurrentAccount;
                        break;
                    case Global.ExpPageType.AwaitHandle:
                        collection = PagesHelper.ExpAwaitHandleContentView.MessageList;
                        isChatroom = PagesHelper.ExpAwaitHandleContentView.IsChatroom;
                        currentAccount = PagesHelper.ExpAwaitHandleContentView.CurrentAccount;
                        break;
                    case Global.ExpPageType.AwaitFinish:
                        collection = PagesHelper.ExpAwaitFinishContentView.MessageList;
                        isChatroom = PagesHelper.ExpAwaitFinishContentView.IsChatroom;
                        currentAccount = PagesHelper.ExpAwaitFinishContentView.CurrentAccount;
                        break;
                    case Global.ExpPageType.ShortWorkFlow:
                        collection = PagesHelper.ExpShortWorkflowContentView.MessageList;
                        isChatroom = PagesHelper.ExpShortWorkflowContentView.IsChatroom;
                        currentAccount = PagesHelper.ExpShortWorkflowContentView.CurrentAccount;
                        break;
                    default:
                        return;
                }
            }
            else if (Global.SysVersion == Global.SystemVersion.AskVersion)
            {
                // The ask version hands the send to the view model only on the UnFinished page,
                // and returns on every path, so the code below runs only for the expert version.
                if (Global.TwPageType == Global.AskPageType.UnFinished)
                {
                    AskQuestionUnFinishedViewModel.Call.SendMessageData(id, content);
                }
                return;
            }

            // Locking on the collection itself keeps the lookup from overlapping other code that
            // locks the same list; any exception during the lookup is treated as "not found".
            lock (collection)
            {
                try
                {
                    data = (from d in collection where d.ID == id select d).FirstOrDefault();
                }
                catch (Exception)
                {
                    data = null;
                }
            }
            // An id not present in the list ends the call: nothing is stored and nothing is sent.
            if (null == data) return;
            var toaccount = data.ToAccount;
            data.MessageContent = content;
            data.IsChatroom = isChatroom;
            // The database update is awaited before the stanza is built, so the stored text
            // already holds the new content even if sending later throws.
            await Global.SQLiteClient.YwUpdateMessageRecord(toaccount, data, false, true);

            // SendAccount is set to the current user after the store call and is then used for the
            // From address.
            data.SendAccount = ConfigManager.CurrentUserName;
            var msg = new agsXMPP.protocol.client.Message();
            msg.Id = id;
            msg.From = new agsXMPP.Jid(data.SendAccount + "@" + Global.XMPPClient.IM_Server);
            // A bare account gets the IM server appended, while one that already has an '@' is
            // used as is; for example "u2" becomes "u2@" plus IM_Server, and "room@conf" stays
            // unchanged.
            msg.To = data.ToAccount.IndexOf("@") < 0 ? new agsXMPP.Jid(data.ToAccount + "@" + Global.XMPPClient.IM_Server) : new agsXMPP.Jid(data.ToAccount);
            msg.Body = content;

            // Adds an empty child element named x in the jabber:x:oncon_devicetype namespace with
            // value "2"; every stanza built in this class carries the same element.
            var ele = new Element("x", "", "jabber:x:oncon_devicetype");
            ele.SetAttribute("value", "2");
            msg.AddChild(ele);

            // Starts as a one-to-one chat and switches to groupchat when the open conversation is
            // a chatroom.
            msg.Type = agsXMPP.protocol.client.MessageType.chat;
            if (isChatroom)
                msg.Type = agsXMPP.protocol.client.MessageType.groupchat;

            Global.XMPPClient.SendMessage(msg);
        }

        /// <summary>
        /// Sends a MessageData that is already filled in: From comes from data.SendAccount and the
        /// stanza type from data.IsChatroom, and a null argument does nothing.
        /// </summary>
        public static void SendMessageData(MessageData data)
        {
            if (null == data) return;

            string id = data.ID;
            string toaccount = data.ToAccount;
            var msg = new agsXMPP.protocol.client.Message();
            msg.Id = id;
            msg.From = new agsXMPP.Jid(data.SendAccount + "@" + Global.XMPPClient.IM_Server);
            // Same addressing rule as in SendMessage: an '@' in ToAccount means it is already a
            // full address.
            msg.To = data.ToAccount.IndexOf("@") < 0 ? new agsXMPP.Jid(data.ToAccount + "@" + Global.XMPPClient.IM_Server) : new agsXMPP.Jid(data.ToAccount);
            msg.Body = data.MessageContent;
            msg.Type = data.IsChatroom ? agsXMPP.protocol.client.MessageType.groupchat : agsXMPP.protocol.client.MessageType.chat;

            var ele = new Element("x", "", "jabber:x:oncon_devicetype");
            ele.SetAttribute("value", "2");
            msg.AddChild(ele);

            Global.XMPPClient.SendMessage(msg);
            // The store update runs only after the send call and on a separate task that nobody
            // awaits, so the caller neither waits for it nor sees its failures.
            Task.Factory.StartNew(() => Global.SQLiteClient.YwUpdateMessageRecord(toaccount, data, false, false));
        }

        /// <summary>
        /// Sends a stored message again if the client is connected; when it is not, the call does
        /// nothing and logs nothing.
        /// </summary>
        public static async Task RetrySend(MessageData msg)
        {
            try
            {
                if (Global.XMPPClient.IsConnected)
                {
                    var id = msg.ID;
                    // A placeholder id of "-1" is replaced by a fresh UUID on the stanza only;
                    // msg.ID itself is left at "-1".
                    if (id == "-1")
                    {
                        id = UtilityHelper.GenerateUUid();
                    }
                    var message = new agsXMPP.protocol.client.Message();
                    message.Id = id;
                    // In a chatroom the sender address is the room account plus "/" and the
                    // current user joined to ResourceKey with "_", while one-to-one messages
                    // always go out from the current user's bare address rather than
                    // msg.SendAccount.
                    if (msg.IsChatroom)
                        message.From = new agsXMPP.Jid(msg.SendAccount + "/" + ConfigManager.CurrentUserName + "_" + ConfigManager.ResourceKey);
                    else
                        message.From = new agsXMPP.Jid(ConfigManager.CurrentUserName + "@" + Global.XMPPClient.IM_Server);
                    // Checked after From is built: an empty target ends the retry silently.
                    if (string.IsNullOrEmpty(msg.ToAccount)) return;
                    message.To = msg.ToAccount.IndexOf("@") < 0 ? new agsXMPP.Jid(msg.ToAccount + "@" + Global.XMPPClient.IM_Server) : new agsXMPP.Jid(msg.ToAccount);
                    // Plain text tied to a question is wrapped again in the type=1001/subtype=1
                    // format, so the receiver can read bizid; every other kind is resent as its
                    // stored content.
                    if (!string.IsNullOrEmpty(msg.QuestionId) && msg.MessageType == MessageData.ClientMessageType.NormalText)
                        message.Body = CreateYmTxtMsg(msg.MessageContent, msg.QuestionId);
                    else
                        message.Body = msg.MessageContent;
                    var ele = new Element("x", "", "jabber:x:oncon_devicetype");
                    ele.SetAttribute("value", "2");
                    message.AddChild(ele);

                    if (msg.IsChatroom)
                        message.Type = agsXMPP.protocol.client.MessageType.groupchat;
                    else
                        message.Type = agsXMPP.protocol.client.MessageType.chat;

                    Global.XMPPClient.SendMessage(message);
                }
            }
            catch (Exception e)
            {
                // The error is only logged and not rethrown, so the returned task completes
                // normally even when the resend failed.
                Global.Log.Error("retry to resend the message failed,the reason is:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// Replaces the content of message kinds that are not shown on this client with a fixed
        /// notice and turns them into SystemNotify; it returns false for null data and for voice
        /// messages that are skipped, and true otherwise.
        /// </summary>
        public static bool UpDateMessageDataByType(MessageData data)
        {
            if (data == null) return false;
            switch (data.MessageType)
            {
                case MessageData.ClientMessageType.FlashPicture:
                    // The fixed Chinese notice tells the user that the PC client does not support
                    // this kind of message and that it can be viewed on the mobile client; the
                    // three cases below use the same pattern.
                    data.MessageContent = "您收到一张闪图,PC客户端暂时不支持该协议，请登录手机客户端查看";
                    data.MessageType = MessageData.ClientMessageType.SystemNotify;
                    break;
                case MessageData.ClientMessageType.Music:
                    data.MessageContent = "您收到一首音乐,PC客户端暂时不支持该协议，请登录手机客户端查看";
                    data.MessageType = MessageData.ClientMessageType.SystemNotify;
                    break;
                case MessageData.ClientMessageType.P2PVoice:
                    // Only a body containing "opt=0" at an index greater than 0 counts as a call
                    // start; if it is absent, or sits at the very start, the method returns false
                    // and leaves the type unchanged.
                    if (data.MessageContent.IndexOf("opt=0") > 0)
                    {
                        if (data.SendAccount == ConfigManager.CurrentUserName)
                        {
                            // The current user's own call start gets a fixed first-person notice,
                            // while anyone else's uses the sender's name as prefix.
                            data.MessageContent = "你发起了语音对讲";
                        }
                        else
                        {
                            data.MessageContent = data.SenderName + "发起了语音对讲";
                        }
                    }
                    else
                    {
                        return false;
                    }
                    data.MessageType = MessageData.ClientMessageType.SystemNotify;
                    break;
                case MessageData.ClientMessageType.VoicePicture:
                    data.MessageContent = "您收到一张会说话的图片,PC客户端暂时不支持该协议，请登录手机客户端查看";
                    data.MessageType = MessageData.ClientMessageType.SystemNotify;
                    break;
                case MessageData.ClientMessageType.PubPicAndText:
                    data.MessageContent = "您收到一条图文新闻消息,PC客户端暂时不支持该协议,请登录手机客户端查看";
                    data.MessageType = MessageData.ClientMessageType.SystemNotify;
                    break;
                // Location, company info, file and dynamic picture messages, and any type not
                // listed, pass through unchanged with a result of true.
                case MessageData.ClientMessageType.Location:
                    break;
                case MessageData.ClientMessageType.CompanyInfo:
                    break;
                case MessageData.ClientMessageType.SendFile:
                    break;
                case MessageData.ClientMessageType.DynamicPicture:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Sends a question-bound expression message and returns the matching local record, or null
        /// if building, sending or storing threw an exception.
        /// </summary>
        public static MessageData YwSendExpression(string name, string desc, string Questionid, bool IsChatroom, string CurrentAccount)
        {
            MessageData returnData = null;
            try
            {
                // The body is the type=1001/subtype=2 format carrying the question id, name and
                // desc (see CreateYmExpMsg).
                var content = CreateYmExpMsg(name, desc, Questionid);

                // The send time is local time written as text, which becomes the record's
                // SenderTime.
                var sendTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                string uid = UtilityHelper.GenerateUUid();
                var msg = new agsXMPP.protocol.client.Message();
                msg.Id = uid;
                msg.From = new agsXMPP.Jid(ConfigManager.CurrentUserName + "@" + Global.XMPPClient.IM_Server);
                // For a chatroom, the sender becomes a resource on the room account and the target
                // is CurrentAccount taken as given, without the IM server being appended.
                if (IsChatroom)
                    msg.From = new agsXMPP.Jid(CurrentAccount + "/" + ConfigManager.CurrentUserName + "_" + ConfigManager.ResourceKey);
                msg.To = new agsXMPP.Jid(CurrentAccount + "@" + Global.XMPPClient.IM_Server);
                if (IsChatroom)
                    msg.To = new agsXMPP.Jid(CurrentAccount);
                msg.Body = content;

                var ele = new Element("x", "", "jabber:x:oncon_devicetype");
                ele.SetAttribute("value", "2");
                msg.AddChild(ele);

                msg.Type = agsXMPP.protocol.client.MessageType.chat;
                if (IsChatroom)
                    msg.Type = agsXMPP.protocol.client.MessageType.groupchat;

                // The local record mirrors the stanza: same id and body, direction Outing, type
                // DynamicPicture, status Unknown, and the current user as both sender and member.
                var data = new MessageData();
                data.Direction = MessageData.SendDirection.Outing;
                data.ID = uid;
                data.MessageContent = content;
                data.IsChatroom = IsChatroom;
                data.MessageType = MessageData.ClientMessageType.DynamicPicture;
                data.SendAccount = ConfigManager.CurrentUserName;
                data.MemberAccount = ConfigManager.CurrentUserName;
                data.SenderName = ConfigManager.CurrentNickName;
                data.SenderTime = sendTime;
                data.Status = MessageData.SendStatus.Unknown;
                data.StatusDescribe = "";
                data.QuestionId = Questionid;
                data.ToAccount = CurrentAccount;


                // The stanza is sent before the record is stored, so if SendMessage throws,
                // nothing is stored and null is returned.
                Global.XMPPClient.SendMessage(msg);
                if (!string.IsNullOrEmpty(data.MessageContent))
                    Global.SQLiteClient.YwAddMessageRecord(CurrentAccount, data);

                returnData = data;
            }
            catch (Exception e)
            {
                Global.Log.Error("send message failed,the reason is:" + e.Message.ToString());
                returnData = null;
            }

            return returnData;
        }

        /// <summary>
        /// Same flow as YwSendExpression, but the body comes from CreateExpMsg with no question id,
        /// and the record always goes to the plain store rather than the Yw one.
        /// </summary>
        public static MessageData SendExpression(string name, string desc, bool IsChatroom, string CurrentAccount)
        {
            MessageData returnData = null;
            try
            {
                var content = CreateExpMsg(name, desc);

                var sendTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                string uid = UtilityHelper.GenerateUUid();
                var msg = new agsXMPP.protocol.client.Message();
                msg.Id = uid;
                msg.From = new agsXMPP.Jid(ConfigManager.CurrentUserName + "@" + Global.XMPPClient.IM_Server);
                if (IsChatroom)
                    msg.From = new agsXMPP.Jid(CurrentAccount + "/" + ConfigManager.CurrentUserName + "_" + ConfigManager.ResourceKey);
                msg.To = new agsXMPP.Jid(CurrentAccount + "@" + Global.XMPPClient.IM_Server);
                if (IsChatroom)
                    msg.To = new agsXMPP.Jid(CurrentAccount);
                msg.Body = content;

                var ele = new Element("x", "", "jabber:x:oncon_devicetype");
                ele.SetAttribute("value", "2");
                msg.AddChild(ele);

                msg.Type = agsXMPP.protocol.client.MessageType.chat;
                if (IsChatroom)
                    msg.Type = agsXMPP.protocol.client.MessageType.groupchat;

                var data = new MessageData();
                data.Direction = MessageData.SendDirection.Outing;
                data.ID = uid;
                data.MessageContent = content;
                data.IsChatroom = IsChatroom;
                data.MessageType = MessageData.ClientMessageType.DynamicPicture;
                data.SendAccount = ConfigManager.CurrentUserName;
                data.MemberAccount = ConfigManager.CurrentUserName;
                data.SenderName = ConfigManager.CurrentNickName;
                data.SenderTime = sendTime;
                data.Status = MessageData.SendStatus.Unknown;
                data.StatusDescribe = "";
                data.ToAccount = CurrentAccount;


                Global.XMPPClient.SendMessage(msg);
                // The record is stored under the conversation account, not the sender, so it
                // appears in that conversation's history.
                Global.SQLiteClient.AddMessageRecord(CurrentAccount, data);

                returnData = data;
            }
            catch (Exception e)
            {
                Global.Log.Error("send message failed,the reason is:" + e.Message.ToString());
                returnData = null;
            }

            return returnData;
        }

        /// <summary>
        /// Builds the question text format read back by AnalysisMessageContent; for example text
        /// "hi" with question "q1" gives the prefix followed by
        /// "|||type=1001|||subtype=1|||bizid=q1|||text=hi". A value that itself contains "|||"
        /// would be split into extra segments when parsed.
        /// </summary>
        public static string CreateYmTxtMsg(string text, string question_id)
        {
            string str = null;
            str = "m1_extend_msg@@@cymera-oncon@@@v1.0|||type=1001|||subtype=1";

            str = str + "|||bizid=" + question_id;
            str = str + "|||text=" + text;
            return str;
        }

        /// <summary>
        /// Same layout as CreateYmTxtMsg with subtype=2 and name/desc segments;
        /// AnalysisMessageContent maps subtype 2 to DynamicPicture.
        /// </summary>
        public static string CreateYmExpMsg(string name, string desc, string question_id)
        {
            string str = null;
            str = "m1_extend_msg@@@cymera-oncon@@@v1.0|||type=1001|||subtype=2";

            str = str + "|||bizid=" + question_id;
            str = str + "|||name=" + name;
            str = str + "|||desc=" + desc;
            return str;
        }

        /// <summary>
        /// Builds the type=3 format without a question id, which both AnalysisMessageContent and
        /// SetMessageData map to DynamicPicture.
        /// </summary>
        public static string CreateExpMsg(string name, string desc)
        {
            string str = null;
            str = "m1_extend_msg@@@cymera-oncon@@@v1.0|||type=3";

            str = str + "|||name=" + name;
            str = str + "|||desc=" + desc;
            return str;
        }

        /// <summary>
        /// Produces exactly the same string as CreateExpMsg for the same arguments.
        /// </summary>
        public static string CreateCircleMsg(string name, string desc)
        {
            string str = null;
            str = "m1_extend_msg@@@cymera-oncon@@@v1.0|||type=3";

            str = str + "|||name=" + name;
            str = str + "|||desc=" + desc;
            return str;
        }

        /// <summary>
        /// Stores a received question message in the Yw store under the conversation key, with the
        /// same own-message remapping as UiZzjUpdateUnreadAndMessage; empty content is not stored,
        /// and the result is true on every path.
        /// </summary>
        public static async Task<bool> QuestionMessageInsertToDB(string account_name, MessageData data, MessageCenterRecord record, XMPPClinet.MessageEventArgs e)
        {
            bool result = true;
            string account = account_name;
            if (e.account == ConfigManager.CurrentUserName && !e.isChatroom)
            {
                account = e.to;
            }
            bool hasRead = false;

            if ((e.isChatroom && e.hasRead) || account_name == ConfigManager.CurrentUserName)
            {
                hasRead = false;
            }
            if (hasRead)
            {
                record.UnReadCount = 1;
                data.HasRead = 1;
            }
            if (!string.IsNullOrEmpty(data.MessageContent))
                Global.SQLiteClient.YwAddMessageRecord(account, data);
            return result;
        }

        /// <summary>
        /// Same as QuestionMessageInsertToDB but writes to the plain message store instead of the
        /// Yw one.
        /// </summary>
        public static async Task<bool> MessageInsertToDB(string account_name, MessageCenterRecord Record, MessageData data, XMPPClinet.MessageEventArgs e)
        {
            bool result = true;
            string account = account_name;

            if (e.account == ConfigManager.CurrentUserName && !e.isChatroom)
            {
                account = e.to;
            }
            bool hasRead = false;

            if ((e.isChatroom && e.hasRead) || account_name == ConfigManager.CurrentUserName)
            {
                hasRead = false;
            }
            if (hasRead)
            {
                Record.UnReadCount = 1;
                data.HasRead = 1;
            }
            if (!string.IsNullOrEmpty(data.MessageContent))
                Global.SQLiteClient.AddMessageRecord(account, data);
            return result;
        }
        /// <summary>
        /// 获取群组消息
        /// type 1:表示数据来自于提问专家，00:表示数据来自 易问 群组消息
        /// </summary>
        /// <param name="account"></param>
        /// <param name="takenCount"></param>
        /// <param name="isLoadMsgFromServer">true:直接从服务器读取, false:根据数据库中聊天消息提记录判断是否服务器读取</param>
        /// <returns></returns>
        public static async Task<MessageDataArgs> GetGroupchatMessages(string account, int type, int takenCount, bool isLoadMsgFromServer = false)
        {
            var resultArgs = new MessageDataArgs();
            Global.Log.Info(string.Format("GetGroupMessages:{0}, Direct load message from server: {1}", account, isLoadMsgFromServer));
            // A caller that passes true skips the database check and always downloads.
            var isReload = isLoadMsgFromServer;
            if (!isReload)
            {
                // The stored flag "1" means this account's history has already been loaded; any
                // other value causes a download.
                isReload = Global.SQLiteClient.GetChatMessageRecord(account) != "1";
                Global.Log.Info(string.Format("GetGroupMessages:{0}, Check db is reload message: {1}", account, isReload));
            }

            // The download needs an '@' after at least one character; the part before it is the
            // group id, so "g1@conf" gives "g1". Accounts without '@' skip the download and are
            // only read from the store.
            if (isReload && account.IndexOf('@') > 0)
            {
                var goupid = account.Substring(0, account.IndexOf('@'));
                //从互联网拉取消息
                if (ECUrl.IsDynamicUrl)
                {
                    // A dynamic URL setting fetches the message list directly; otherwise a zip of
                    // encoded lines is downloaded and unpacked.
                    await GetGroupchatMessagesDirect(goupid, type);
                }
                else
                {
                    await LoadGroupMessages(goupid, type);
                }
                // A forced load writes "0", so the next normal call downloads again, while a
                // normal load writes "1". Both loaders catch their own exceptions, so the flag is
                // written even when the download failed.
                if (isLoadMsgFromServer)
                    Global.SQLiteClient.UpdateChatMessageRecord(account, "0");
                else
                    Global.SQLiteClient.UpdateChatMessageRecord(account, "1");
            }

            // Type 1 reads the total and the newest takenCount messages from the Yw store, and any
            // other type reads from the plain store; the -1 argument is passed through unchanged.
            if (type == 1)
            {
                resultArgs.TotalCount = await Global.SQLiteClient.YwGetMessageCount(account);
                resultArgs.Messages = await Global.SQLiteClient.YwGetMessageRecord(account, -1, takenCount);
            }
            else
            {
                resultArgs.TotalCount = await Global.SQLiteClient.GetMessageCount(account);
                resultArgs.Messages = await Global.SQLiteClient.GetMessageRecord(account, -1, takenCount);
            }
            // A null result from the store becomes an empty list, so callers can iterate without a
            // null check.
            if (null == resultArgs.Messages)
            {
                resultArgs.Messages = new List<MessageData>();
            }
            resultArgs.Messages.OrderByDescending(p => p.SenderTime);
            return resultArgs;
        }

        /// <summary>
        /// 官网详版
        /// </summary>
        /// <param name="goupid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private static async Task GetGroupchatMessagesDirect(string goupid, int type)
        {
            try
            {
                // Any status other than 0 in the response means nothing is stored; an empty or
                // missing message list does the same.
                var groupRecords = await HttpRequestGroupMessage.Call.DownLoadGroupMessages(goupid);
                if (groupRecords.status != 0) return;
                var msgs = groupRecords.messages;
                if (msgs == null || !msgs.Any()) return;
                foreach (var m in msgs)
                {
                    var data = new MessageData();

                    data.MessageContent = m.body;
                    data.Direction = MessageData.SendDirection.Incoming;
                    data.SenderTime = m.sendTime;
                    data.ID = m.messageId;
                    data.MemberAccount = m.sender;
                    // Messages are stored under the group id plus ChatRoomDomain, the same key
                    // form used by LoadGroupMessages.
                    data.SendAccount = m.groupId + Global.ChatRoomDomain;
                    // The sender's display name comes from the address book (see
                    // GetPersonDepartment), not from the server response.
                    data.SenderName = GetPersonDepartment(data.MemberAccount);
                    data.Status = MessageData.SendStatus.HasReceived;
                    data.StatusDescribe = "";

                    // Messages sent by the current user are marked Outing, so they show as the
                    // user's own.
                    if (data.MemberAccount == ConfigManager.CurrentUserName)
                        data.Direction = MessageData.SendDirection.Outing;

                    // The analysis may change the type, content, QuestionId or SenderTime; it is
                    // awaited because it resolves names through the address book.
                    await AnalysisMessageContent(m.body, data);

                    // System notices that end up with empty content are dropped, for example
                    // type=1003 subtype 54 with no message segment.
                    if (data.MessageType == MessageData.ClientMessageType.SystemNotify && string.IsNullOrEmpty(data.MessageContent))
                        continue;

                    if (type == 1)
                        Global.SQLiteClient.YwAddMessageRecord(data.SendAccount, data);
                    else
                        Global.SQLiteClient.AddMessageRecord(data.SendAccount, data);
                }
            }
            catch (Exception e)
            {
                // An exception ends the whole batch: messages stored before it stay, and the rest
                // are not processed.
                Global.Log.Error("从服务器加载聊天群组消息异常，原因：" + e.Message);
            }
        }

        /// <summary>
        /// Returns a display name in the form "department_name" for an account found in the address
        /// book, or the raw account when no match is found or the match has no department.
        /// </summary>
        public static string GetPersonDepartment(string memberaccount)
        {
            var result = string.Empty;
            // Only the first match is used; for example a person with department "D" and name "N"
            // gives "D_N", while a match with an empty department gives the account itself even if
            // a name is known.
            var memberList = AddressbookManager.Call.QueryPersonsByMobileSync(memberaccount);
            var person = memberList.FirstOrDefault();
            if (null != person && !string.IsNullOrEmpty(person.DepartName))
            {
                result = person.DepartName + "_" + person.Name;
            }
            else
            {
                result = memberaccount;
            }

            return result;
        }

        /// <summary>
        /// Classifies a stored or downloaded message body in two passes and writes the result into
        /// data. The first pass handles question formats (type=1001, type=1002 and business
        /// type=1006); the second picks one branch by prefix: chatroom notice, extend message, file
        /// message, or plain text.
        /// </summary>
        private static async Task AnalysisMessageContent(string decodedString, MessageData data, bool isBusinessMessage = false)
        {
            // The split is done once here, and the type=15, 16, 1003 and 1006 cases below read
            // their segments from this array.
            var strArray = decodedString.Split(new string[] { "|||" }, StringSplitOptions.None);

            #region 解析处理

            // This first pass is not part of the if/else chain below, so an extend message runs
            // through both. The switch has no case for 1001 or 1002, so the types set here are
            // kept; a type=1006 that is not a business message falls through to the switch's 1006
            // case.
            if (decodedString.IndexOf("m1_extend_msg@@@cymera-oncon@@@v1.0") >= 0)
            {
                strArray = decodedString.Split(new string[] { "|||" }, StringSplitOptions.None);
                if (strArray.Count() > 1)
                {
                    // Segment 1 must equal "type=1001" exactly, which is how CreateYmTxtMsg and
                    // CreateYmExpMsg write it.
                    if (strArray[1] == "type=1001")
                    {
                        string subType = string.Empty, bizId = string.Empty;
                        foreach (var s in strArray)
                        {
                            // The key may appear anywhere in a segment, but the value is cut at a
                            // fixed offset (8 is the length of "subtype="), so it is correct only
                            // when the segment starts with the key.
                            if (s.IndexOf("subtype=") >= 0)
                            {
                                subType = s.Substring(8, s.Length - 8);
                            }
                            else if (s.IndexOf("bizid=") >= 0)
                            {
                                bizId = s.Substring(6, s.Length - 6);
                            }
                        }
                        // Both subtype and bizid must be present; if either is missing, this block
                        // leaves data unchanged.
                        if (!string.IsNullOrEmpty(subType) && !string.IsNullOrEmpty(bizId))
                        {
                            data.QuestionId = bizId;
                            // Subtype 1 replaces the content with the first text= value, so
                            // "…|||text=hi" becomes "hi"; if there is no such segment, the content
                            // becomes empty.
                            if (subType == "1")
                            {
                                var text = string.Empty;
                                var txtKey = "text=";
                                foreach (var item in strArray)
                                {
                                    if (item.IndexOf(txtKey) >= 0)
                                    {
                                        text = item.Substring(txtKey.Length, item.Length - txtKey.Length);
                                        break;
                                    }
                                }
                                data.MessageContent = text;
                                data.MessageType = MessageData.ClientMessageType.NormalText;
                            }
                            else if (subType == "2")
                            {
                                data.MessageType = MessageData.ClientMessageType.DynamicPicture;
                            }
                            else if (subType == "3")
                            {
                                data.MessageType = MessageData.ClientMessageType.Picture;
                            }
                            else if (subType == "4")
                            {
                                data.MessageType = MessageData.ClientMessageType.Voice;
                            }
                            else if (subType == "5")
                            {
                                data.MessageType = MessageData.ClientMessageType.Video;
                                // Subtype 5 also marks the message as belonging to a chatroom.
                                data.IsChatroom = true;
                            }
                            else if (subType == "6")
                            {
                                data.MessageType = MessageData.ClientMessageType.Location;
                            }
                            else if (subType == "7")
                            {
                                data.MessageType = MessageData.ClientMessageType.Shake;
                            }
                            else if (subType == "8")
                            {
                                data.MessageType = MessageData.ClientMessageType.SendFile;
                            }
                            else if (subType == "51")
                            {
                                // Subtype 51 takes the last message= value as a system notice; an
                                // empty value leaves empty content, which callers then drop.
                                string message = string.Empty;
                                var msgKey = "message=";
                                foreach (var item in strArray)
                                {
                                    if (item.IndexOf(msgKey) >= 0)
                                    {
                                        message = item.Substring(msgKey.Length, item.Length - msgKey.Length);
                                    }
                                }
                                data.MessageType = MessageData.ClientMessageType.SystemNotify;
                                if (string.IsNullOrEmpty(message))
                                {
                                    data.MessageContent = "";
                                }
                                else
                                {
                                    data.MessageContent = message;
                                }
                            }
                        }
                    }
                    else if (strArray[1] == "type=1002")
                    {
                        string subType = string.Empty, bizId = string.Empty;
                        foreach (var s in strArray)
                        {
                            if (s.IndexOf("subtype=") >= 0)
                            {
                                subType = s.Substring(8, s.Length - 8);
                            }
                            else if (s.IndexOf("bizid=") >= 0)
                            {
                                bizId = s.Substring(6, s.Length - 6);
                            }
                        }

                        // A type=1002 message missing either value returns immediately, so the
                        // second pass never runs for it.
                        if (subType == string.Empty || bizId == string.Empty)
                            return;

                        data.QuestionId = bizId;
                        // Only subtype 1 sets a type and content; other subtypes keep only the
                        // QuestionId set above.
                        if (subType == "1")
                        {
                            data.MessageType = MessageData.ClientMessageType.SystemNotify;
                            string message = "";
                            var mKey = "message=";
                            foreach (var item in strArray)
                            {
                                if (item.IndexOf(mKey) >= 0)
                                {
                                    message = item.Substring(mKey.Length, item.Length - mKey.Length);
                                }
                            }
                            data.MessageContent = message;
                        }
                    }
                    else if (strArray[1] == "type=1006")
                    {
                        // For a business group line, the last message= value becomes a system
                        // notice and the method returns, so the switch's own 1006 rule is not
                        // applied.
                        if (isBusinessMessage)
                        {
                            data.MessageType = MessageData.ClientMessageType.SystemNotify;
                            string message = "";
                            var mKey = "message=";
                            foreach (var item in strArray)
                            {
                                if (item.IndexOf(mKey) >= 0)
                                {
                                    message = item.Substring(mKey.Length, item.Length - mKey.Length);
                                }
                            }
                            data.MessageContent = message;
                            return;
                        }

                    }
                }
            }

            // Chatroom membership notices always become SystemNotify; if opt is neither invite nor
            // kick, the content stays whatever the caller put there.
            if (decodedString.IndexOf("m1_chatroom_msg@@@cymera-oncon@@@v1.0") >= 0)
            {
                data.MessageType = MessageData.ClientMessageType.SystemNotify;
                var pp = decodedString.Split(new string[] { "|||" }, StringSplitOptions.None);
                string[] pList = new string[] { };
                string memberjid = string.Empty;
                string member = string.Empty;
                foreach (var sa in pp)
                {
                    // userJID names the member who acted; their address-book name is used, or the
                    // raw account when the lookup returns empty.
                    if (sa.IndexOf("userJID=") >= 0)
                    {
                        var a = sa.Substring(8, sa.Length - 8); //memberAccount
                        data.MemberAccount = a;
                        var m = await DaldaNex.BaseClass.AddressbookManager.Call.QueryPersonsName(a);
                        member = m;
                        if (string.IsNullOrEmpty(member))
                        {
                            member = a;
                        }
                    }
                    else if (sa.IndexOf("memberJID=") >= 0)
                    {
                        // memberJID lists the affected members, separated by "&&".
                        var a = sa.Substring(10, sa.Length - 10);
                        pList = a.Split(new string[] { "&&" }, StringSplitOptions.None);
                    }
                    else if (sa.IndexOf("opt=") >= 0)
                    {
                        // The opt value selects the wording below.
                        var a = sa.Substring(4, sa.Length - 4); //opt
                        memberjid = a;
                    }
                    else if (sa.IndexOf("timestamp=") >= 0)
                    {
                        // A timestamp segment replaces SenderTime with the raw value, without any
                        // conversion.
                        var a = sa.Substring(10, sa.Length - 10); //time
                        data.SenderTime = a;
                    }
                }
                var member2 = member;
                // Builds actor + invite wording + each target followed by a comma + a closing
                // phrase; for example actor A with targets B&&C gives "A邀请B,C,沟通讨论", where the
                // last comma stays before the closing phrase.
                if (memberjid == "invite")//邀请进入聊天室
                {
                    data.MessageContent = member2 + "邀请";

                    for (int i = 0; i < pList.Count(); i++)
                    {
                        var pjid = pList[i];
                        var pp2 = await DaldaNex.BaseClass.AddressbookManager.Call.QueryPersonsName(pjid);
                        var p2 = pp2;

                        if (string.IsNullOrEmpty(p2))
                        {
                            p2 = pjid;
                        }
                        data.MessageContent = data.MessageContent + p2 + ",";
                    }
                    data.MessageContent = data.MessageContent + "沟通讨论";
                }
                else if (memberjid == "kick")//删除聊天室成员
                {
                    // Kick lists each removed member followed by a space and then a fixed "left
                    // the group" phrase; for example "B&&C" gives "B C 退出了讨论组". The actor's name
                    // is not used.
                    data.MessageContent = string.Empty;
                    for (int i = 0; i < pList.Count(); i++)
                    {
                        var pjid = pList[i];
                        var p2 = await DaldaNex.BaseClass.AddressbookManager.Call.QueryPersonsName(pjid);

                        if (string.IsNullOrEmpty(p2))
                        {
                            p2 = pjid;
                        }

                        data.MessageContent = data.MessageContent + p2 + " ";
                    }
                    data.MessageContent = data.MessageContent + "退出了讨论组";
                }
            }
            else if (decodedString.IndexOf("m1_extend_msg@@@cymera-oncon@@@v1.0") >= 0)
            {
                var split1 = decodedString.Split(new string[] { "|||" }, StringSplitOptions.None);
                if (split1.Count() > 1)
                {
                    // The switch matches segment 1 exactly, so "type=3 " with a trailing space
                    // matches no case and leaves the type unchanged.
                    var s = split1[1];
                    switch (s)
                    {
                        case "type=0":
                            #region Type = 0
                            {
                                // Type 0 is ignored in history: data keeps whatever type it
                                // already had.
                                return;
                            }
                        #endregion
                        case "type=1":
                            #region Type = 1
                            {
                                data.MessageType = MessageData.ClientMessageType.CompanyInfo;
                            }
                            #endregion
                            break;
                        case "type=2":
                            #region Type = 2
                            {
                                data.MessageType = MessageData.ClientMessageType.Location;
                            }
                            #endregion
                            break;
                        case "type=3":
                            #region Type = 3
                            {
                                data.MessageType = MessageData.ClientMessageType.DynamicPicture;
                            }
                            #endregion
                            break;
                        case "type=4":
                            #region Type = 4
                            {
                                data.MessageType = MessageData.ClientMessageType.VoicePicture;
                            }
                            #endregion
                            break;
                        case "type=5":
                            #region Type = 5
                            {
                                data.MessageType = MessageData.ClientMessageType.FlashPicture;
                            }
                            #endregion
                            break;
                        case "type=7"://抖动 忽略
                            #region Type = 7
                            {
                                // Type 7 is ignored in the same way.
                                return;
                            }
                        #endregion
                        case "type=8"://send file
                            #region Type = 8
                            {
                                data.MessageType = MessageData.ClientMessageType.SendFile;
                            }
                            #endregion
                            break;
                        case "type=9"://chat room notify
                            #region Type = 9
                            {
                                data.MessageType = MessageData.ClientMessageType.ChatroomNotify;
                            }
                            #endregion
                            break;
                        case "type=10"://focuse notify
                            #region TYPE = 10
                            {
                                data.MessageType = MessageData.ClientMessageType.FocuseNotify;
                            }
                            #endregion
                            break;
                        case "type=11":
                            #region Type = 11
                            {
                                data.MessageType = MessageData.ClientMessageType.Music;
                            }
                            #endregion
                            break;
                        case "type=12":
                            #region Type = 12
                            {
                                data.MessageType = MessageData.ClientMessageType.PublicAccountNotify;
                            }
                            #endregion
                            break;
                        case "type=13":
                            #region tYPE = 13
                            {
                                data.MessageType = MessageData.ClientMessageType.AppNotify;
                            }
                            #endregion
                            break;
                        case "type=14":
                            #region Type = 14
                            {
                                data.MessageType = MessageData.ClientMessageType.LinkText;
                            }
                            #endregion
                            break;
                        case "type=15":
                            #region Type = 15
                            {
                                // Type 15 reads its values from the shared split; subtype 2 tells
                                // the main page that the user was removed from that group. Both
                                // subtypes return without setting a type.
                                string subType = string.Empty;

                                string groupid = string.Empty;
                                string appId = string.Empty;
                                string roomid = string.Empty;
                                foreach (var item in strArray)
                                {
                                    if (item.IndexOf("subtype=") >= 0)
                                    {
                                        subType = item.Substring(8, item.Length - 8);
                                    }
                                    else if (item.IndexOf("groupId=") >= 0)
                                    {
                                        groupid = item.Substring(8, item.Length - 8);
                                    }
                                    else if (item.IndexOf("thdappid=") >= 0)
                                    {
                                        appId = item.Substring(9, item.Length - 9);
                                    }
                                    else if (item.IndexOf("thdroomid=") >= 0)
                                    {
                                        roomid = item.Substring(10, item.Length - 10);
                                    }
                                }

                                if (subType == "1") { }
                                else if (subType == "2")
                                {
                                    Global.MainPage.BeRemoved(groupid + Global.ChatRoomDomain);
                                }
                                return;
                            }
                        #endregion
                        case "type=16":
                            #region Type = 16
                            {
                                data.MessageType = MessageData.ClientMessageType.LinkText;

                                string htmlString = string.Empty;
                                string entercode = string.Empty;
                                foreach (var item in strArray)
                                {
                                    if (item.IndexOf("webhtml=") >= 0)
                                    {
                                        // Here the value starts right after the key wherever the
                                        // key appears in the segment, unlike the fixed-offset cuts
                                        // in other cases.
                                        htmlString = item.Substring(item.IndexOf("webhtml=") + 8);
                                    }
                                    else if (item.IndexOf("entercode=") >= 0)
                                    {
                                        entercode = item.Substring(item.IndexOf("entercode=") + 10);
                                    }
                                }

                                // Without webhtml the method returns with the type already
                                // LinkText and the content unchanged.
                                if (string.IsNullOrEmpty(htmlString)) return;

                                data.EnterCode = entercode;
                                // FromBase64String throws FormatException on invalid input; it is
                                // not caught here, so it reaches the caller's catch, which ends
                                // that caller's whole batch.
                                var htmlBytes = Convert.FromBase64String(htmlString);
                                string text = Encoding.UTF8.GetString(htmlBytes, 0, htmlBytes.Length);
                                try
                                {
                                    //解决无法转换成XElement的问题
                                    text = text.Replace("&", "");
                                }
                                catch (Exception ex)
                                {
                                    Global.Log.Error(ex.Message.ToString());
                                }
                                data.MessageContent = text;
                            }
                            #endregion
                            break;
                        case "type=20"://pub the picture and tex
                            #region Type = 20
                            {
                                data.MessageType = MessageData.ClientMessageType.PubPicAndText;
                            }
                            #endregion
                            break;
                        case "type=23":
                            #region Type = 23
                            {
                                // Types 23, 24 and 25 are ignored in history and leave the type
                                // unchanged.
                                return;
                            }
                        #endregion
                        case "type=24":
                            #region Type = 24
                            {
                                return;
                            }
                        #endregion
                        case "type=25":
                            #region Type = 25
                            {
                                return;
                            }
                        #endregion
                        case "type=28"://抖动
                            #region Type = 28
                            {
                                data.MessageType = MessageData.ClientMessageType.Shake;
                            }
                            #endregion
                            break;
                        case "type=1003":
                            #region Type = 1003
                            {
                                // Type 1003 is always a system notice; subtype 52, 53 or 54
                                // decides its content, and any other subtype keeps the incoming
                                // body.
                                string subType = string.Empty;
                                string message = string.Empty;
                                string deviceType = string.Empty;
                                data.MessageType = MessageData.ClientMessageType.SystemNotify;
                                foreach (var item in strArray)
                                {
                                    // Segments are trimmed here before matching, unlike in most
                                    // other cases.
                                    var total = item.Trim();
                                    if (total.IndexOf("subtype=") >= 0)
                                    {
                                        subType = total.Substring(8, total.Length - 8);
                                    }
                                    else if (total.IndexOf("message=") >= 0)
                                    {
                                        message = total.Substring(8, total.Length - 8);
                                    }
                                    else if (total.IndexOf("expertsNo=") >= 0)
                                    {
                                        // The expertsNo= value is kept in deviceType and later
                                        // used as the account for the name lookup in subtype 53.
                                        deviceType = total.Substring(10, total.Length - 10);
                                    }
                                }
                                // For subtype 52, a message= value is used as is; otherwise a
                                // fixed "ended this exchange" phrase is used. The break leaves the
                                // switch, which ends the method just as a return would.
                                if (subType == "52")
                                {
                                    //消息总结
                                    if (!string.IsNullOrEmpty(message))
                                    {
                                        data.MessageContent = message;
                                        break;
                                    }
                                    data.MessageContent = " 结束了本次交流";
                                }
                                else if (subType == "53")
                                {
                                    if (!string.IsNullOrEmpty(message))
                                    {
                                        data.MessageContent = message;
                                        break;
                                    }
                                    var member2 = await DaldaNex.BaseClass.AddressbookManager.Call.QueryPersonsName(deviceType);
                                    var xm = member2;
                                    if (string.IsNullOrEmpty(xm))
                                    {
                                        xm = deviceType;
                                    }
                                    // Without a message, subtype 53 names the expert by their
                                    // address-book name, or by the raw expertsNo value, followed
                                    // by a fixed "has joined the group" phrase.
                                    data.MessageContent = xm + " 专家已进入讨论组";
                                }
                                else if (subType == "54")
                                {
                                    // Subtype 54 uses only the message value; an empty one leaves
                                    // empty content, which callers drop.
                                    if (string.IsNullOrEmpty(message))
                                    {
                                        data.MessageContent = "";
                                    }
                                    else
                                    {
                                        data.MessageContent = message;
                                    }
                                }
                                return;
                            }
                        #endregion
                        case "type=1004":
                            #region Type = 1004 //管理员强制设置专家任务（1.在线对话时，取消该方法；2.离线后上线，取消广播方式，点对点发送系统消息）
                            {
                                // Type 1004 is ignored in history.
                                return;
                            }
                        #endregion
                        case "type=1006":
                            #region Type = 1006
                            {
                                //subtype = (1是调度申诉，2是强制添加申诉)
                                var sss = strArray.Where(it => it.Contains("state=")).FirstOrDefault();
                                var state = !string.IsNullOrEmpty(sss) ? sss.Trim().Substring(6, sss.Trim().Length - 6) : "";

                                var ss111 = strArray.Where(it => it.Contains("message=")).FirstOrDefault();
                                var messsage = !string.IsNullOrEmpty(ss111) ? ss111.Trim().Substring(8) : "";

                                var ss22 = strArray.Where(it => it.Contains("text=")).FirstOrDefault();
                                var text = !string.IsNullOrEmpty(ss22) ? ss22.Trim().Substring(5, ss22.Trim().Length - 5) : "";

                                // States 4 and 10–14 take the message value, and other states take
                                // text, falling back to message when that is empty; for example
                                // state=10, message "A", text "B" gives "A", while state=2 with an
                                // empty text gives the message.
                                var result = state.Equals("4") ||
                                             state.Equals("10") ||
                                             state.Equals("11") ||
                                             state.Equals("12") ||
                                             state.Equals("13") ||
                                             state.Equals("14")
                                             ? messsage : text;

                                if(string.IsNullOrEmpty(result))
                                {
                                    result = messsage;
                                }

                                // When both values are empty, the existing content is kept, but
                                // the type still becomes SystemNotify.
                                if(!string.IsNullOrEmpty(result))
                                    data.MessageContent = result;
                                data.MessageType = MessageData.ClientMessageType.SystemNotify;
                            }
                            #endregion
                            break;
                    }
                }
            }
            else if (decodedString.IndexOf("m1_file_msg@@@cymera-oncon@@@v1.0") >= 0)
            {
                // File messages are classified by the first filetype marker found anywhere in the
                // body, checked in the order pic, call, video; other file types keep their current
                // type.
                if (decodedString.IndexOf("filetype=pic") >= 0)
                {
                    data.MessageType = MessageData.ClientMessageType.Picture;
                }
                else if (decodedString.IndexOf("filetype=call") >= 0)
                {
                    data.MessageType = MessageData.ClientMessageType.Voice;
                }
                else if (decodedString.IndexOf("filetype=video") >= 0)
                {
                    data.MessageType = MessageData.ClientMessageType.Video;
                }
            }
            else
            {
                // A body with none of the known prefixes is treated as plain text.
                data.MessageType = MessageData.ClientMessageType.NormalText;
            }

            #endregion
        }
        //这里处理群组聊天信息中压缩包中附带的文本信息
        private static string GetGroupMessageZipFileFolder(string fileUrl)
        {
            // Keeps the part after the last '/' as the file name; for example a URL ending in
            // "/g1.zip" gives "g1.zip", and the returned path is ResourceDir + "temp\g1.zip".
            var groupMsgZipname = fileUrl.Substring(fileUrl.LastIndexOf("/") + 1);//应该是压缩包文件名
            var groupMsgZipFolfer = string.Empty;
            if (groupMsgZipname.Split('.').Length > 1)
            {
                groupMsgZipFolfer = groupMsgZipname.Split('.')[0];
            }
            // The temp folder is created on first use, so the later FileStream does not fail on a
            // missing directory.
            var tempPath = Global.ResourceDir + "temp\\";
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            groupMsgZipname = Global.ResourceDir + "temp\\" + groupMsgZipname;
            return groupMsgZipname;
        }

        private static async Task DownloadGroupMessageZipData(string fileUrl, string filePath)
        {
            // FileMode.Create truncates any earlier download of the same name.
            // The file is closed also when the request or a read throws.
            using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
            {
                fs.Seek(0, SeekOrigin.Begin);
                // GetResponse blocks the calling thread until the response headers arrive and, for
                // the standard HttpWebRequest, throws WebException on an error status; only the
                // body is read asynchronously.
                HttpWebRequest Myrq = WebRequest.Create(fileUrl) as HttpWebRequest;
                Myrq.Method = "GET";
                HttpWebResponse myrp = Myrq.GetResponse() as HttpWebResponse;
                Stream st = myrp.GetResponseStream();
                int byteRead = 0;
                byte[] bytes = new byte[2048];
                do
                {
                    // Copies the body in 2048-byte blocks until ReadAsync returns 0, which marks
                    // the end of the stream.
                    byteRead = await st.ReadAsync(bytes, 0, 2048);
                    if (byteRead > 0)
                    {
                        fs.Write(bytes, 0, byteRead);
                    }
                } while (byteRead > 0);
                fs.Flush();
                fs.Close();
            }
        }

        private static void ExtractGroupMessageZip(string zipPath, string extractPath)
        {
            // The base folder gets a trailing separator so that the prefix check below cannot
            // accept a sibling folder such as "GroupMsg2" as lying inside "GroupMsg".
            var baseDir = Path.GetFullPath(extractPath);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;
            using (var archive = System.IO.Compression.ZipFile.OpenRead(zipPath))
            {
                foreach (var entry in archive.Entries)
                {
                    // Each entry is resolved to a full path and must stay under the base folder;
                    // for example "../x.txt" resolves beside the folder, and the whole extraction
                    // stops with an IOException.
                    var target = Path.GetFullPath(Path.Combine(baseDir, entry.FullName));
                    if (!target.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                        throw new IOException("Zip entry lies outside the extract folder: " + entry.FullName);
                    // An entry with an empty Name is a directory entry, so only the folder is
                    // created.
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    // With overwrite set to false, an existing file of the same name makes
                    // ExtractToFile throw; LoadGroupMessages catches this, logs it and stops.
                    entry.ExtractToFile(target, false);
                }
            }
        }

        private static string GetEncodeFilePath(string path, string extractPath)
        {
            // Takes the file name after the last backslash and cuts it at the first dot; for
            // example "…\temp\g1.zip" gives extractPath + "\g1.txt". The archive is therefore
            // expected to hold a text file named after the zip.
            var fileName = path.Substring(path.LastIndexOf("\\") + 1);
            if (fileName.Split('.').Length > 1)
            {
                fileName = fileName.Split('.')[0];
            }
            var textpath = extractPath + "\\" + fileName + ".txt";
            return textpath;
        }

        /// <summary>
        /// Reads the whole file as UTF-8 text in 2048-byte blocks and returns an empty string for
        /// an empty file.
        /// </summary>
        private static string GetEncodeGroupMessageString(string path)
        {
            var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            string data = string.Empty;
            int byteRead = 0;
            byte[] bytes = new byte[2048];
            do
            {
                byteRead = fs.Read(bytes, 0, 2048);
                if (byteRead > 0)
                {
                    data += System.Text.Encoding.UTF8.GetString(bytes, 0, byteRead);
                }
            } while (byteRead > 0);
            fs.Flush();
            fs.Close();
            return data;
        }

        //加载群组聊天文件里的消息内容
        private static async Task LoadGroupMessages(string goupid, int recordType = 0)
        {
            try
            {
                // Asks the server for the group's archive; a nonzero status or an empty file_url
                // ends the load without storing anything.
                var groupRecords = await HttpRequestGroupMessage.Call.DownLoadGroupMessageList(goupid);
                if (groupRecords.status != 0) return;
                var fileUrl = groupRecords.file_url;
                if (string.IsNullOrEmpty(fileUrl))
                {
                    Global.Log.Error("Group message url is empty. ");
                    return;
                }

                //文件储存的本地地址
                var path = GetGroupMessageZipFileFolder(fileUrl);
                // The local zip path comes from the URL's file name inside ResourceDir's temp
                // folder.
                if (string.IsNullOrEmpty(path))
                {
                    Global.Log.Error("Group message local file path empty. ");
                    return;
                }
                //再把网络上的文件下载下来
                await DownloadGroupMessageZipData(fileUrl, path);
                //对压缩包里面的信息进行解压
                var extractPath = AppDomain.CurrentDomain.BaseDirectory + "GroupMsg";
                // The archive is unpacked under "GroupMsg" in the application folder; a failure is
                // logged and the load ends, leaving the downloaded zip in place.
                try
                {
                    if (!Directory.Exists(extractPath))
                    {
                        Directory.CreateDirectory(extractPath);
                    }
                    ExtractGroupMessageZip(path, extractPath);
                }
                catch (Exception e)
                {
                    Global.Log.Error("Extract group message exception: " + e.Message);
                    return;
                }

                // The text file inside the archive is located by name alone, from the zip's base
                // name.
                var textPath = MessageHelper.GetEncodeFilePath(path, extractPath);
                if (string.IsNullOrEmpty(textPath))
                {
                    Global.Log.Error("Get encode group message file failed.");
                    return;
                }

                string groupMsgString = MessageHelper.GetEncodeGroupMessageString(textPath);
                // An empty text file ends the load before anything is deleted.
                if (string.IsNullOrEmpty(groupMsgString))
                {
                    Global.Log.Error("Get encode group message content empty.");
                    return;
                }
                // The zip and the text file are deleted only after the content has been read into
                // memory; any early return above leaves them on disk.
                File.Delete(path);
                File.Delete(textPath);
                //把获得的信息以换行符划分开
                var a_string_table = groupMsgString.Split(new char[] { '\n' }).ToList();
                if (a_string_table.Count <= 0)
                {
                    Global.Log.Error("Encode group message format error.");
                    return;
                }

                // Each non-empty line is one message, in the form
                // time###id###member###group###base64body; the split lines are checked one by one.
                foreach (var item in a_string_table)
                {
                    //再将划分得到的绝对的信息按照'###'进行划分
                    if (string.IsNullOrEmpty(item))
                    {
                        continue;
                    }

                    var data = new MessageData();
                    string[] spline = new string[] { "###" };
                    string[] message_string = item.Split(spline, StringSplitOptions.None);
                    // A line with fewer than five fields is skipped.
                    if (message_string.Length <= 4)
                    {
                        continue;
                    }
                    //文件传输消息标记
                    var isBusinessMessage = false;
                    // A group field containing the business group prefix marks the line as a
                    // business message, so the analysis treats a type=1006 body as a plain system
                    // notice.
                    if (!string.IsNullOrEmpty(message_string[3]))
                    {
                        isBusinessMessage = message_string[3].IndexOf(MainProtocols.Prefix_BusinessGroup) >= 0;
                    }
                    //对随意信息内容进一步BASE64解密
                    var b1 = Convert.FromBase64String(message_string[4]); //某条聊天消息的内容（BASE64）
                    // Field 4 is base64 UTF-8 text; invalid base64 throws FormatException, which
                    // the outer catch logs, ending the rest of the batch.
                    var decodedString = Encoding.UTF8.GetString(b1, 0, b1.Length);

                    if (string.IsNullOrEmpty(decodedString))
                    {
                        continue;
                    }
                    // The decoded body is set as content first, so kinds that the analysis does
                    // not rewrite keep the raw body.
                    data.MessageContent = decodedString;
                    data.Direction = MessageData.SendDirection.Incoming;
                    data.SenderTime = message_string[0];
                    data.ID = message_string[1];
                    data.MemberAccount = message_string[2];
                    // Stored under the group id plus ChatRoomDomain, the same key that
                    // GetGroupchatMessages later reads with the full account.
                    data.SendAccount = message_string[3] + Global.ChatRoomDomain;
                    data.SenderName = GetPersonDepartment(data.MemberAccount);

                    if (data.MemberAccount == ConfigManager.CurrentUserName)
                        data.Direction = MessageData.SendDirection.Outing;

                    data.Status = MessageData.SendStatus.HasReceived;
                    data.StatusDescribe = "";

                    await AnalysisMessageContent(decodedString, data, isBusinessMessage);

                    // System notices whose content ended up empty are not stored.
                    if (data.MessageType == MessageData.ClientMessageType.SystemNotify && string.IsNullOrEmpty(data.MessageContent))
                        continue;

                    // Record type 1 writes to the Yw store and any other value writes to the plain
                    // store, matching the type argument of GetGroupchatMessages.
                    if (recordType == 1)
                        Global.SQLiteClient.YwAddMessageRecord(data.SendAccount, data);
                    else
                        Global.SQLiteClient.AddMessageRecord(data.SendAccount, data);
                }

            }
            catch (Exception e)
            {
                Global.Log.Error("从服务器加载聊天群组消息异常，原因：" + e.Message);
            }
        }

        /// <summary>
        /// Classifies a live incoming message by its prefix and type segment, setting
        /// data.MessageType (and content only for type=16). It returns true on the early-exit
        /// branches (empty extend body, type 0, 7, 15, 23, 24, 25, and short call or video file
        /// messages) and false once the type is set or left as is.
        /// </summary>
        public static bool SetMessageData(XMPPClinet.MessageEventArgs e, MessageData data)
        {
            if (e.message.IndexOf("m1_extend_msg@@@cymera-oncon@@@v1.0") >= 0)
            {

                string[] splits = new string[] { "|||" };
                string[] split1 = e.message.Split(splits, StringSplitOptions.None);
                // A body with the prefix but no "|||" segment is logged and returns true.
                if (split1.Count() <= 1)
                {
                    Global.Log.Info("提问版找专家: 消息内容为空.");
                    return true;
                }
                string contentType = split1[1];
                if (contentType == "type=0")
                {
                    var ID = string.Empty;
                    foreach (var item in split1)
                    {
                        if (item.IndexOf("mobile=") >= 0)
                        {
                            // The mobile value is cut at the first '#'; for example "mobile=13#a"
                            // gives "13", whose head image is then reloaded.
                            ID = item.Substring(7, item.Length - 7).Split(new char[] { '#' })[0];
                        }
                    }
                    //专家变更头像
                    if (!string.IsNullOrEmpty(ID))
                    {
                        //加载新头像
                        UserPhotoHelper.GetHeadImage(ID);
                    }
                    // Type 0 returns true whether or not a head image reload happened.
                    return true;
                }
                else if (contentType == "type=1")
                {
                    data.MessageType = MessageData.ClientMessageType.CompanyInfo;
                }
                else if (contentType == "type=2")
                {
                    data.MessageType = MessageData.ClientMessageType.Location;
                }
                else if (contentType == "type=3")
                {
                    data.MessageType = MessageData.ClientMessageType.DynamicPicture;
                }
                else if (contentType == "type=4")
                {
                    data.MessageType = MessageData.ClientMessageType.VoicePicture;
                }
                else if (contentType == "type=5")
                {
                    data.MessageType = MessageData.ClientMessageType.FlashPicture;
                }
                else if (contentType == "type=7")//抖动 忽略
                {
                    // Type 7 returns true without setting a type.
                    return true;
                }
                else if (contentType == "type=8")//send file
                {
                    data.MessageType = MessageData.ClientMessageType.SendFile;
                }
                else if (contentType == "type=9")//chat room notify
                {
                    data.MessageType = MessageData.ClientMessageType.ChatroomNotify;
                }
                else if (contentType == "type=10")//focuse notify
                {
                    data.MessageType = MessageData.ClientMessageType.FocuseNotify;
                }
                else if (contentType == "type=11")
                {
                    data.MessageType = MessageData.ClientMessageType.Music;
                }
                else if (contentType == "type=12")
                {
                    data.MessageType = MessageData.ClientMessageType.PublicAccountNotify;
                }
                else if (contentType == "type=13")
                {
                    data.MessageType = MessageData.ClientMessageType.AppNotify;
                }
                else if (contentType == "type=14")
                {
                    data.MessageType = MessageData.ClientMessageType.LinkText;
                }
                else if (contentType == "type=15")
                {
                    // Type 15 works as in AnalysisMessageContent: subtype 2 removes the group from
                    // the main page, and the result is true without a type being set.
                    var subType = string.Empty;

                    var groupid = string.Empty;
                    var appId = string.Empty;
                    var roomid = string.Empty;
                    foreach (var item in split1)
                    {
                        if (item.IndexOf("subtype=") >= 0)
                        {
                            subType = item.Substring(8, item.Length - 8);
                        }
                        else if (item.IndexOf("groupId=") >= 0)
                        {
                            groupid = item.Substring(8, item.Length - 8);
                        }
                        else if (item.IndexOf("thdappid=") >= 0)
                        {
                            appId = item.Substring(9, item.Length - 9);
                        }
                        else if (item.IndexOf("thdroomid=") >= 0)
                        {
                            roomid = item.Substring(10, item.Length - 10);
                        }
                    }

                    if (subType == "1") { }
                    else if (subType == "2")
                    {
                        Global.MainPage.BeRemoved(groupid + Global.ChatRoomDomain);

                    }
                    return true;
                }
                else if (contentType == "type=16")//链接文本列表
                {
                    data.MessageType = MessageData.ClientMessageType.LinkText;

                    string htmlString = string.Empty;
                    string entercode = string.Empty;
                    foreach (var item in split1)
                    {
                        if (item.IndexOf("webhtml=") >= 0)
                        {
                            htmlString = item.Substring(item.IndexOf("webhtml=") + 8);
                        }
                        else if (item.IndexOf("entercode=") >= 0)
                        {
                            entercode = item.Substring(item.IndexOf("entercode=") + 10);
                        }
                    }

                    // Without webhtml, type 16 returns false with the type already LinkText and
                    // the content unchanged.
                    if (string.IsNullOrEmpty(htmlString))
                    {
                        return false;
                    }

                    data.EnterCode = entercode;
                    var htmlBytes = Convert.FromBase64String(htmlString);
                    string text = Encoding.UTF8.GetString(htmlBytes, 0, htmlBytes.Length);
                    // The text is parsed as one XML element with an href attribute; a parse
                    // failure or missing attribute is only logged, and the stripped text still
                    // becomes the content below.
                    try
                    {
                        //解决无法转换成XElement的问题
                        text = text.Replace("&", "");

                        XDocument d = XDocument.Parse(text);
                        var X = XElement.Parse(text);
                        var strURl = X.Attribute("href").Value.ToString();
                        var strValue = X.Value.ToString();
                    }
                    catch (Exception ex)
                    {
                        Global.Log.Error(ex.Message.ToString());
                    }
                    data.MessageContent = text;
                }
                else if (contentType == "type=20")//pub the picture and tex
                {
                    data.MessageType = MessageData.ClientMessageType.PubPicAndText;
                }
                else if (contentType == "type=23")
                {
                    // Type 23 reads operator, relation_id and optime from the segments and always
                    // returns true.
                    string oper = string.Empty;
                    string relationId = string.Empty;
                    string opertime = string.Empty;
                    foreach (var item in split1)
                    {
                        if (item.IndexOf("operator=") >= 0)
                        {
                            oper = item.Substring(9, item.Length - 9);
                        }
                        else if (item.IndexOf("relation_id=") >= 0)
                        {
                            relationId = item.Substring(12, item.Length - 12);
                        }
                        else if (item.IndexOf("optime=") >= 0)
                        {
                            // optime is read as milliseconds since 1970-01-01; because that
                            // DateTime has no Kind, ToLocalTime treats it as UTC. For example
                            // 86400000 gives 1970-01-02 00:00:00 UTC, shown in local time.
                            // long.Parse throws on a non-numeric value, and nothing here catches
                            // that.
                            long opTimeLong = long.Parse(item.Substring(7));
                            var dateStart = new DateTime(1970, 1, 1);
                            DateTime opTime = dateStart.AddMilliseconds(opTimeLong).ToLocalTime();
                            var op = opTime.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                    }
                    // relation_id can carry several ids separated by '#'.
                    var ids = relationId.Split(new char[] { '#' });
                    return true;
                }
                else if (contentType == "type=24")
                {
                    // Type 24 returns true with no other effect.
                    return true;
                }
                else if (contentType == "type=25")
                {
                    string oper = string.Empty;
                    foreach (var item in split1)
                    {
                        if (item.IndexOf("operator=") >= 0)
                        {
                            // Here the operator value is everything after the first nine
                            // characters of the segment, up to its end.
                            oper = item.Substring(9);
                        }
                        else if (item.IndexOf("optime=") >= 0)
                        {
                            long opTimeLong = long.Parse(item.Substring(7));
                            var dateStart = new DateTime(1970, 1, 1);
                            DateTime opTime = dateStart.AddMilliseconds(opTimeLong).ToLocalTime();
                            var op = opTime.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                    }
                    return true;
                }
                else if (contentType == "type=28")//抖动
                {
                    // Type 28 also shakes the window as soon as the message is classified, then
                    // falls through to return false.
                    data.MessageType = MessageData.ClientMessageType.Shake;
                    GlobalFunction.ShakeWindow();
                }
                // Every other extend type, including the question formats 1001, 1003 and 1006,
                // returns false with the type left unchanged.
                return false;
            }
            else if (e.message.IndexOf("m1_file_msg@@@cymera-oncon@@@v1.0") >= 0)
            {
                // File messages are classified by the first filetype marker found; a picture
                // returns false without any further check.
                if (e.message.IndexOf("filetype=pic") >= 0)
                {
                    data.MessageType = MessageData.ClientMessageType.Picture;
                }
                else if (e.message.IndexOf("filetype=call") >= 0)
                {
                    data.MessageType = MessageData.ClientMessageType.Voice;

                    string[] splits = new string[] { "|||" };
                    string[] split = e.message.Split(splits, StringSplitOptions.None);
                    // Call and video messages need more than four "|||" segments; shorter ones are
                    // logged and return true.
                    if (split.Count() <= 4)
                    {
                        Global.Log.Info("HandleFileReceieveMessage: parameters less, return.  " + e.account);
                        return true;
                    }
                }
                else if (e.message.IndexOf("filetype=video") >= 0)
                {
                    data.MessageType = MessageData.ClientMessageType.Video;

                    string[] splits = new string[] { "|||" };
                    string[] split = e.message.Split(splits, StringSplitOptions.None);
                    if (split.Count() <= 4)
                    {
                        Global.Log.Info("HandleFileReceieveMessage: parameters less, return.  " + e.account);
                        return true;
                    }
                }
            }
            else
            {
                // A body with none of the known prefixes becomes plain text and returns false.
                data.MessageType = MessageData.ClientMessageType.NormalText;

            }
            return false;

        }

        /// <summary>
        /// Returns the value of the first item that contains key, trimmed, with the key's length
        /// cut from the front, so the key must start the trimmed item; for example item " name=x "
        /// with key "name=" gives "x", and no match gives an empty string.
        /// </summary>
        public static string ParserParas(string[] list, string key)
        {
            var paraStr = list.FirstOrDefault(it => it.Contains(key));
            var result = !string.IsNullOrEmpty(paraStr) ? paraStr.Trim().Substring(key.Length) : "";
            return result;
        }
    }
}
