/*
 * Routes each incoming chat message through a chain of checks and async handlers, where the first
 * one that claims the message ends processing with true. Messages that pass the whole chain are
 * checked against SQLite for duplicates, turned into a MessageData and a MessageCenterRecord, and
 * then dispatched by the prefix of the conversation account to a group-specific event or to the
 * default view. Both builder methods look up the member account in the address book the same way
 * to get a display name. The global alert fields are written on every call, before any filtering.
 */
using DaldaNex.BaseClass;
using DaldaNex.Database;
using DaldaNex.Helper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static DaldaNex.XMPPClinet;

namespace DaldaNex
{
    public partial class MyMessageHandler
    {
        /// <summary>
        /// Returns true when some step consumed the message. Returns false for an empty id, for the
        /// filtered 800, gz_, 900 and 901 member accounts, and for any exception. Steps run in a
        /// fixed order, so an earlier check takes precedence over a later one for the same message.
        /// </summary>
        public async Task<bool> ChatMessageCallback(MessageEventArgs e)
        {
            bool isHandle = false;
            try
            {
                // These globals are set before validation, so a message that is rejected below
                // still replaces the last alert values.
                Global.AlertMessage = e.message;
                Global.AlertAccount = e.account;
                Global.AlertIsChatroom = e.isChatroom;

                Global.Log.Info("\n\n===>开始消息处理<===");
                Global.Log.Info("消息标识: " + e.id + " 来自账号: " + e.account + " 是否群组: " + e.isChatroom + " 发送时间: " + e.sendtime + " 发送给: " + e.to);
                // An empty id stops here, before any feedback is sent to the server.
                if (string.IsNullOrEmpty(e.id)) {
                    Global.Log.Info("HandlerMessage: id is null, return.");
                    return false;
                }

                // The first entry is used as the conversation account and the second as the member
                // account, which drives filtering, name lookups and own-message detection.
                var parseAccounts = ParserAccount(e.account);
                var account = parseAccounts.First();
                var roomAccount = parseAccounts[1];

                Global.Log.Info("群组账号: " + account + "  聊天室账号: " + roomAccount);
                Global.Log.Info("消息内容:\n" + e.message);

                // These accounts are filtered before the feedback step, so they never get a
                // receipt.
                if (roomAccount == "800") {
                    Global.Log.Info("HandlerMessage: YiXin team account (800). id = " + e.id);
                    return false;
                }
                if (roomAccount.StartsWith("gz_")) {
                    Global.Log.Info("HandlerMessage: Public account (gz_). id = " + e.id);
                    return false;
                }

                #region 反馈消息到IM
                // Feedback is sent for every chatroom message and for one-to-one messages from
                // other accounts; the current user's own one-to-one echo gets none. It runs before
                // the handlers, so messages they consume are still acknowledged.
                if (e.isChatroom || e.account != ConfigManager.CurrentUserName) {
                    Global.XMPPClient.SendFeedbackMessage(account, e.id, e.isChatroom);
                } else {
                    Global.Log.Info("HandlerMessage: NO feedback to IM. id = " + e.id);
                }
                #endregion

                //强制更新或者回滚操作
                if (CheckForceUpdateOrRollbackMessage(e.message))
                {
                    Global.Log.Info("HandlerMessage: Handle force update or rollback message finish. id = " + e.id);
                    return true;
                }

                //问题 更新 或者 奖励 通知操作,不弹消息
                if (CheckQuestionNotiyMessage(e.message))
                {
                    Global.Log.Info("HandlerMessage: Handle QuestionUpdate  or Reward message finish. id = " + e.id);
                    return true;
                }

                #region 自动下线处理
                if (CheckAutoExitCurrentAccoutMessage(e.message))
                {
                    Global.Log.Info("HandlerMessage: Handle auto offline message finish. id = " + e.id);
                    return true;
                }
                #endregion
                #region 红包处理

                // Red packet and invite audit parsing are only tried when the sender account is
                // msg900.
                if (e.account == msg900 && CheckRedbagMessage(e.message))
                {
                    Global.Log.Info("HandlerMessage: Handle Redbag message finish. id = " + e.id);
                    return true;
                }

                #endregion
                #region 邀请审核;E事通
                if (e.account == msg900 && CheckInviteAuditMessage(e.message))
                {
                    Global.Log.Info("HandlerMessage: Handle InviteAudit message finish. id = " + e.id);
                    return true;
                }
                #endregion

                #region 圈子聊天室处理
                var chatroom = await HandleMucMessage(e.message, e.account);
                if (chatroom) {
                    Global.Log.Info("HandlerMessage: Handle Chatroom message finish. id = " + e.id);
                    return true;
                }
                #endregion

                #region 业务咨询处理
                var ask = await HandlerDispatheToCircleMessage(e);
                if (ask) {
                    Global.Log.Info("HandlerMessage: 转派到商机单的消息处理结束. id = " + e.id);
                    return true;
                }
                #endregion

                #region 异闻潜视 消息处理

                var ishandle = await HandlerYwMessage(e);
                if (ishandle) {
                    Global.Log.Info("HandlerMessage: Handle YiWen message finish. id = " + e.id);
                    return true;
                }
                #endregion

                #region 短流程消息处理

                // The flag is true when the member account is the current user.
                var shore = await HandlerShortProcessMessage(e, roomAccount == ConfigManager.CurrentUserName);  //短流程处理
                if (shore) {
                    Global.Log.Info("HandlerMessage: Handle short workflow message finish. id = " + e.id);
                    return true;
                }

                #endregion

                #region 转派到圈子的消息处理
                var circle = await ProcessChatRoomMessage(e);
                if (circle) {
                    Global.Log.Info("HandlerMessage: 转派到圈子的消息处理结束. id = " + e.id);
                    return true;
                }
                #endregion

                //包含有900和901账号的信息
                if (roomAccount == msg900 || roomAccount == msg901) {
                    Global.Log.Info("HandlerMessage: 聊天室账号是 900 或者 901 消息返回. id = " + e.id);
                    return false;
                }

                // Deduplicates by conversation account and message id. A repeat returns true, so
                // it is neither stored nor shown again.
                var ishave = await Global.SQLiteClient.YwIsExsitMessage(account, e.id);
                if (ishave) {
                    Global.Log.Info("HandlerMessage: 此消息已存在返回. id = " + e.id);
                    return true;
                }

                var data = new MessageData();

                // The data and the record are built before the file check because
                // HandleFileReceiveMessage consumes both.
                await CreateSystemAndChatMessageData(e, data, roomAccount, account);

                var record = new MessageCenterRecord();

                await CreateMessageCenterRecord(e, record, roomAccount, account);

                #region  显示文件接收弹框
                // A false result means the file-receive path took the message, and processing ends
                // as handled.
                var cancel = HandleFileReceiveMessage(e, account, data, record);
                if (!cancel)
                {
                    Global.Log.Info("HandlerMessage: Deal File receive message finished, return. id = " + e.id);
                    return true;
                }
                #endregion

                // Text containing neither marker string is typed as NormalText; messages with a
                // marker keep the type the builder left.
                if (e.message.IndexOf("m1_extend_msg@@@cymera-oncon@@@v1.0") < 0 && e.message.IndexOf("m1_file_msg@@@cymera-oncon@@@v1.0") < 0) {
                    data.MessageType = MessageData.ClientMessageType.NormalText;
                }

                // Chatroom messages whose member is the current user are stored as already read.
                if ((roomAccount == ConfigManager.CurrentUserName) && e.isChatroom)
                { //来自群组聊天室的消息，已读为true

                    await Global.SQLiteClient.UpdateMessageRecord(account, data, true);
                }

                // For a one-to-one message sent by the current user, the conversation is the
                // recipient: user A sending to B gives mesAccount B. Otherwise it is the parsed
                // conversation account.
                var mesAccount = e.account == ConfigManager.CurrentUserName && !e.isChatroom ? e.to : account; //判断 用户发送的

                // The prefixes are matched as substrings anywhere in the account and tested in
                // this order, so the first match wins.
                if (mesAccount.IndexOf(MainProtocols.Prefix_ShortProcessGroup) >= 0)
                {
                    #region 短流程处理

                    ShortWorflowProcess(e, account, mesAccount, record, data);

                    Global.Log.Info("HandlerMessage: short wokflow message finished, return.  id = " + e.id);

                    #endregion

                    return true;
                }
                else if (mesAccount.IndexOf(MainProtocols.Prefix_RequirmentCircleGroup) >= 0) //需求相关消息处理
                {
                    #region 需求圈子消息
     
                    // When SetMessageData returns true, processing ends without raising the event.
                    if (MessageHelper.SetMessageData(e, data)) {
                        return true;
                    }

                    // With no subscriber, the message is only logged and still counts as handled.
                    if (RequirmentCircleChatMsgEvent != null)
                    {
                        RequirmentCircleChatMsgEvent(account, mesAccount, data, e);
                    }

                    Global.Log.Info("HandlerMessage: Requirmentcircle message finished, return.  id = " + e.id);

                    #endregion

                    return true;
                }
                else if (mesAccount.IndexOf(MainProtocols.Prefix_ProjectCircleGroup) >= 0) //项目相关消息处理
                {
                    #region 项目圈子消息
        
                    if (MessageHelper.SetMessageData(e, data)) {
                        return true;
                    }

                    if (ProjectCircleChatMessageEvent != null)
                    {
                        ProjectCircleChatMessageEvent(account, mesAccount, data, e);
                    }

                    Global.Log.Info("HandlerMessage: Projectcircle message finished, return.  id = " + e.id);

                    #endregion

                    return true;
                }
                else if (mesAccount.IndexOf(MainProtocols.Prefix_BusinessGroup) >= 0) //业务咨询消息处理
                {
                    #region 商机咨询消息
         
                    if (MessageHelper.SetMessageData(e, data)) {
                        return true;
                    }

                    // Takes the 11 characters that follow the prefix length. An account shorter
                    // than that throws, and the catch returns false.
                    var account2 = mesAccount.Substring(MainProtocols.Prefix_BusinessGroup.Length, 11);

                    // If the extracted account is the current user, the ask event is raised; any
                    // other value raises the expert event instead.
                    if (!string.IsNullOrEmpty(account2) && account2.Equals(ConfigManager.CurrentUserName))
                    {
                        if (AskBusinessChatMessageEvent != null)
                        {
                            AskBusinessChatMessageEvent(account, mesAccount, data, e);
                        }
                        Global.Log.Info("HandlerMessage: Business message finished, return.  id = " + e.id);
                        return true;
                    }

                    if (ExpBusinessChatMessageEvent != null)
                    {
                        ExpBusinessChatMessageEvent(account, mesAccount, data, e);
                    }

                    Global.Log.Info("HandlerMessage: Business message finished, return.  id = " + e.id);

                    #endregion

                    return true;
                }

                // Messages matching no group prefix are stored and shown in the find-expert views.
                MessageHelper.UiZzjUpdateUnreadAndMessage(account, e.message, record, data, e);
                return true;// 默认消息处理完成done

            }
            catch (Exception ex)
            {
                // Only the exception message is logged; isHandle is never changed, so the result
                // is false.
                Global.Log.Error("MessageHandle Exception: " + ex.Message.ToString());
                return isHandle; //消息未处理
            }

        }

        /// <summary>
        /// Fills the conversation-list entry for the message. The name is "department_name" when
        /// the address book has a person with a department, for example department X and name Y
        /// gives "X_Y"; otherwise it is the raw member account.
        /// </summary>
        private async Task CreateMessageCenterRecord(MessageEventArgs e, MessageCenterRecord record, string roomAccount, string account)
        {

            record.RecordType = 0;

            var name = string.Empty;

            List<Person> nameList = await AddressbookManager.Call.QueryPersonsByMobile(roomAccount);

            // An empty lookup result gives null here, which falls through to the account fallback.
            var person = nameList.FirstOrDefault();

            // A person with a name but no department name still falls back to the raw account.
            if (person != null && !string.IsNullOrEmpty(person.DepartName))
            {
                name = person.DepartName + "_" + person.Name;
            }

            var niceName = string.IsNullOrEmpty(name) ? roomAccount : name;

            record.AccountType = 0;
            record.Account = account;
            record.LastMessage = e.message;
            record.CreateTime = e.sendtime;
            record.DisplayTime = e.sendtime;
            record.Name = niceName;

            // An outgoing one-to-one entry is keyed by the recipient. If the name lookup comes
            // back empty, it falls back to niceName, which was resolved from the member account,
            // not from the recipient.
            if (e.account == ConfigManager.CurrentUserName && !e.isChatroom)
            {
                record.Account = e.to;
                record.Name = e.to;
                var newName = await AddressbookManager.Call.QueryPersonsName(record.Account);

                name = newName;

                record.Name = string.IsNullOrEmpty(name) ? niceName : name;
            }
            // Chatrooms always override the name: the stored chatroom name, or else the part
            // before "@", so "room1@conf" becomes "room1". AccountType 1 marks a chatroom and 0 a
            // person.
            if (e.isChatroom) //设置聊天室名称
            {
                var chatroomName = await Global.SQLiteClient.GetChatroomName(account); //聊天室名称
                if (string.IsNullOrEmpty(chatroomName))
                {
                    Global.Log.Info("CreateMessageCenterRecord: No chatroom name in DB");
                    var chatroomId = account.IndexOf("@") >= 0 ? account.Substring(0, account.IndexOf("@")) : account;
                    chatroomName = chatroomId;
                }
                record.Name = chatroomName;

                record.AccountType = 1;
            }

            // The unread count always starts at 0 here.
            record.UnReadCount = 0;

        }

        /// <summary>
        /// Fills the stored message from the event. The sender name is resolved the same way as in
        /// CreateMessageCenterRecord, and the defaults are an incoming message with a device name
        /// taken from the event.
        /// </summary>
        private async Task CreateSystemAndChatMessageData(MessageEventArgs e, MessageData data, string roomAccount, string account)
        {

            var name = string.Empty;

            List<Person> nameList = await AddressbookManager.Call.QueryPersonsByMobile(roomAccount);

            var person = nameList.FirstOrDefault();

            if (person != null && !string.IsNullOrEmpty(person.DepartName))
            {
                name = person.DepartName + "_" + person.Name;
            }

            var niceName = string.IsNullOrEmpty(name) ? roomAccount : name;

            data.SendAccount = account;
            data.SenderName = niceName;
            data.MemberAccount = roomAccount;
            data.DeviceType = DeviceHelper.GetDeviceName(e.deviceType);
            data.SenderTime = e.sendtime;
            data.MessageContent = e.message;
            data.IsChatroom = e.isChatroom;
            data.ID = e.id;
            data.Direction = MessageData.SendDirection.Incoming;
            // The current user's own one-to-one message is shown as outgoing and already sent,
            // with no device label.
            if (e.account == ConfigManager.CurrentUserName && !e.isChatroom)
            {
                data.Direction = MessageData.SendDirection.Outing;
                data.Status = MessageData.SendStatus.HasSended;
                data.StatusDescribe = "已发送";
                data.DeviceType = string.Empty;
            }
            // The current user's own chatroom message is also outgoing, but with HasReceived
            // status. This case and the one above cannot both apply, since they differ on
            // isChatroom.
            if (roomAccount == ConfigManager.CurrentUserName && e.isChatroom) //发送的消息是自己作为聊天室发送的
            {
                data.Direction = MessageData.SendDirection.Outing;
                data.Status = MessageData.SendStatus.HasReceived;
                data.StatusDescribe = "已发送";
                data.DeviceType = string.Empty;
            }

        }

    }
}
