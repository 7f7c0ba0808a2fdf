/*
 * Handles incoming chatroom messages that carry the extension marker with type=1002 and turn them
 * into short-process workflow notifications. It works out the room account, the sender's member
 * account and display names, then splits the message on "|||" into key=value items. Subtype 1
 * items fill a MessageCenterRecord and a MessageData, pass role and type checks, and look up
 * process detail first from SQLite and then over HTTP. Depending on state, the code adds or
 * updates the local process row, refreshes the process list, and stores and shows the chat
 * message. Returning true means the message was this handler's (used or dropped); false means it
 * was not.
 */
using DaldaNex.BaseClass;
using DaldaNex.Database;
using DaldaNex.Helper;
using System;
using System.Linq;
using System.Threading.Tasks;
using static DaldaNex.XMPPClinet;

namespace DaldaNex
{
    public partial class MyMessageHandler
    {
        /// <summary>
        /// Returns false only when either marker is missing from the message. Every other path
        /// returns true, including early exits, unparsed subtypes and caught exceptions.
        /// </summary>
        private async Task<bool> HandlerShortProcessMessage(XMPPClinet.MessageEventArgs e, bool isSelf)
        {
            if (e.message.IndexOf("m1_extend_msg@@@cymera-oncon@@@v1.0") >= 0 && e.message.IndexOf("type=1002") >= 0)
            {
                try
                {
                    // Messages without an id or outside a chatroom skip all processing but are
                    // still reported as handled.
                    if (!string.IsNullOrEmpty(e.id) && e.isChatroom)
                    {
                        string account = e.account, member_account = account;

                        if (e.isChatroom)
                        {
                            // Chatroom accounts may carry the sender after a slash. For example
                            // "abc@room/123_x" gives account "abc@room" and member_account
                            // "123_x", which the '_' split below cuts to "123".
                            if (account.IndexOf("/") >= 0)
                            {
                                var arr = account.Split('/');
                                account = arr[0];
                                member_account = arr[1];
                            }

                            var arr_m = member_account.Split('_');
                            member_account = arr_m[0];
                        }

                        string member_name = member_account;

                        string account_name = account;

                        // Display name of the room defaults to the text before '@', so "abc@room"
                        // becomes "abc"; the lookups below may replace it.
                        if (account_name.IndexOf("@") >= 0)
                            account_name=account_name.Substring(0, account_name.IndexOf("@"));

                        string department_name = string.Empty;

                        // The test is on the raw e.account. For "900" and "901" the address book
                        // and chatroom name lookups are skipped, so the sender name stays the
                        // member account and the room name stays the '@' prefix.
                        if (e.account != "900" && e.account != "901")
                        {
                            var list = await AddressbookManager.Call.QueryPersonsByMobile(member_account);

                            // Only the first person found for the member account is used; an empty
                            // result leaves the names unchanged.
                            var model = list.FirstOrDefault();

                            if (model != null)
                            {
                                // Builds "Department_Name", e.g. DepartName "Ops" and Name "A"
                                // give "Ops_A". Without a department name the member account stays
                                // the sender name.
                                if (!string.IsNullOrEmpty(model.DepartName))
                                    department_name = (model.DepartName) + "_" + model.Name;
                            }

                            if (!string.IsNullOrEmpty(department_name))
                                member_name = department_name;

                            if (e.isChatroom)
                            {
                                account_name = await Global.SQLiteClient.GetChatroomName(account);
                            }
                        }

                        // Accounts with the short-process group prefix are split on '_'. If there
                        // are at least five parts, the third is checked against the current user's
                        // role, and a failed check drops the message.
                        if (account.IndexOf(MainProtocols.Prefix_ShortProcessGroup) >= 0)
                        {
                            var arr = account.Split('_');

                            if (arr.Count() >= 5)
                            {
                                string other = arr[2];

                                if (CheckYiWenMessageByRole(ConfigManager.CurrentUserName, Global.YwPcServer, other) == false)
                                {
                                    return true;
                                }
                            }
                        }


                        var messageContent = e.message;

                        // Sender name, member account, device name and send time come from the
                        // values resolved above. The id and incoming direction let the message be
                        // stored and shown as received.
                        MessageData messageData = new MessageData()
                        {
                            SendAccount = account,
                            SenderName = member_name,
                            MemberAccount = member_account,
                            DeviceType = DeviceHelper.GetDeviceName((e.deviceType)),
                            SenderTime = e.sendtime,

                            MessageContent = messageContent,
                            IsChatroom = e.isChatroom,
                            HasRead = 0,

                            ID = e.id,
                            Direction = MessageData.SendDirection.Incoming

                        };
 
                        // Record for the message-centre list. Its name and last message are
                        // overwritten below for chatrooms and again for subtype 1.
                        var newRecord = new MessageCenterRecord()
                        {                        
                            RecordType = 2,
                            Account = account,
                            LastMessage = messageContent,
                            CreateTime = e.sendtime,
                            DisplayTime = e.sendtime,
                            Name = messageData.SenderName,
                            AccountType = 2,
                        };

                        if (e.isChatroom)
                        {
                            newRecord.LastMessage = messageContent;

                            newRecord.Name = account_name;
                        }

                        // Unread count starts at zero; the unread count is updated later through
                        // PagesHelper rather than here.
                        newRecord.UnReadCount = 0;

                        if (e.message.IndexOf("m1_extend_msg@@@cymera-oncon@@@v1.0") >= 0)
                        {
                            // Items are separated by "|||" and the second item must be exactly
                            // "type=1002". For example
                            // "m1_extend_msg@@@cymera-oncon@@@v1.0|||type=1002|||subtype=1|||bizid=42"
                            // gives subtype "1" and biz_id "42".
                            var arr = e.message.Split(new string[] { "|||" }, StringSplitOptions.None);
                            if (arr.Count() > 1 && arr[1] == "type=1002")
                            {
                                string subtype = string.Empty, biz_id = string.Empty;

                                foreach (var item in arr)
                                {
                                    if (item.IndexOf("subtype=") >= 0)
                                    {
                                        // The key is matched anywhere in the item, but the value
                                        // is taken as everything after the key's length, so this
                                        // expects the key at the start of the item. A later
                                        // matching item overwrites an earlier one.
                                        subtype = item.Substring(8, item.Length - 8);
                                    }
                                    else if (item.IndexOf("bizid=") >= 0)
                                    {
                                        biz_id = item.Substring(6, item.Length - 6);
                                    }
                                }

                                // Without both a subtype and a business id the message cannot be
                                // tied to a process and is dropped.
                                if (subtype == string.Empty || biz_id == string.Empty)
                                {
                                    return true;
                                }

                                // The business id becomes the process id on both objects; it is
                                // the key for the detail lookup and the status update below.
                                messageData.QuestionId = biz_id;
                                newRecord.QuestionId = biz_id;

                                #region 助手消息

                                // Only subtype 1 is processed further; other subtypes fall through
                                // to the final return true without storing anything.
                                if (subtype == "1")
                                {
                                    string no = string.Empty, cname = string.Empty, sname=string.Empty;

                                    int state = 0;

                                    var operater = string.Empty;

                                    // Defaults to 2, the same account type set on the record,
                                    // unless an "stype=" item supplies another.
                                    var type = 2;

                                    var time = string.Empty;

                                    var content = string.Empty;

                                    var chiefExpert = string.Empty;

                                    var operate_type = string.Empty;

                                    var copyTo = string.Empty;

                                    var backid = string.Empty;

                                    string fromUserid = "";

                                    string sowner="";

                                    string sid=string.Empty;

                                    // Each item goes to the first key in this chain that occurs in
                                    // it, so an item fills at most one field. Missing keys leave
                                    // their defaults: empty strings, state 0 and type 2.
                                    foreach (var item in arr)
                                    {
                                        if (item.IndexOf("dno=") >= 0)
                                        {
                                            no = item.Substring(4, item.Length - 4);
                                        }
                                        else if (item.IndexOf("dcname=") >= 0)
                                        {
                                            cname = item.Substring(7, item.Length - 7);
                                        }
                                        else if (item.IndexOf("state=") >= 0)
                                        {
                                            // A non-numeric state or stype makes int.Parse throw,
                                            // and the catch below only logs the error.
                                            state =int.Parse(item.Substring(6, item.Length - 6));
                                        }
                                        else if (item.IndexOf("sid=") >= 0)
                                        {
                                            sid= item.Substring(4, item.Length - 4);
                                        }
                                        else if (item.IndexOf("sname=") >= 0)
                                        {
                                            sname = item.Substring(6, item.Length - 6);
                                        }
                                        else if (item.IndexOf("stype=") >= 0)
                                        {
                                            type = int.Parse(item.Substring(6, item.Length - 6));
                                        }
                                        else if (item.IndexOf("operator=") >= 0)
                                        {
                                            operater = item.Substring(9, item.Length - 9);
                                        }
                                        else if (item.IndexOf("optime=") >= 0)
                                        {
                                            time = item.Substring(7, item.Length - 7);
                                        }
                                        else if (item.IndexOf("chiefexpert=") >= 0)
                                        {
                                            chiefExpert = item.Substring(12, item.Length - 12);
                                        }
                                        else if (item.IndexOf("copyto=") >= 0)
                                        {
                                            copyTo = item.Substring(7, item.Length - 7);
                                        }
                                        else if (item.IndexOf("sowner=") >= 0)
                                        {
                                            sowner = item.Substring(7, item.Length - 7);
                                        }
                                        else if (item.IndexOf("message=") >= 0)
                                        {
                                            content = item.Substring(8, item.Length - 8);
                                        }
                                        else if (item.IndexOf("operatetype=") >= 0)
                                        {
                                            operate_type = item.Substring(12, item.Length - 12);
                                        }
                                        else if (item.IndexOf("backid=") >= 0)
                                        {
                                            backid = item.Substring(7, item.Length - 7);
                                        }
                                        else if (item.IndexOf("fromuserid=") >= 0)
                                        {
                                            fromUserid = item.Substring(11, item.Length - 11);
                                        }
                                    }

                                    // Role check against the dcname value; if it fails the message
                                    // is dropped before anything is stored.
                                    if (CheckShortWorkflowByRole(e, ConfigManager.CurrentUserName, Global.YwPcServer, cname) == false)
                                    {
                                        return true;
                                    }

                                    newRecord.QuestionState = state;
                                    newRecord.QuestionCname = cname;
                                    newRecord.AccountType = type;
                                    newRecord.QuestionNo = no;
                                    newRecord.QuestionOperator = operater;
                                    newRecord.QuestionOptime = time;
                                    // Last message is cleared here and later replaced by the
                                    // process content when detail is found.
                                    newRecord.LastMessage = "";
                                    newRecord.Questionurgent = false;
                                    newRecord.QuestionOwner = sowner;
                                    messageData.MessageType = MessageData.ClientMessageType.SystemNotify;
                                    // QuestionSid takes the chief expert value; the parsed "sid="
                                    // value is not used further in this method.
                                    newRecord.QuestionSid = chiefExpert;
                                    newRecord.QuestionSname = sname;
                                    newRecord.StateDesc = ShortProcess.GetStateDesc(state);

                                    // Content from the "message=" item replaces the raw extension
                                    // text. An empty content means no chat entry is stored or
                                    // shown below.
                                    if (string.IsNullOrEmpty(content))
                                    {
                                        messageData.MessageContent = "";
                                    }
                                    else
                                    {
                                        messageData.MessageContent = content;
                                    }

                                    // When the type check returns false, only the chat message is
                                    // stored and shown (if it has content). The detail lookup,
                                    // list refresh and database status change are skipped.
                                    if (CheckShortWorkflowByType(e, newRecord, state, operate_type, copyTo, backid, fromUserid) == false)
                                    {
                                        if (!string.IsNullOrEmpty(messageData.MessageContent))
                                        {
                                            MessageHelper.MessageInsertToDB(account, newRecord, messageData, e);

                                            PagesHelper.InsertShortProcessMessageToChatBox(account, messageData, operate_type, e);

                                            PagesHelper.UpdateShortProcessRecordUnreadCount(account, messageData, e);
                                        }

                                        return true;
                                    }

                                    ShortProcess spModel = null;

                                    // Detail is read from the local SQLite cache first. Only on a
                                    // miss is it fetched over HTTP, and a fetched result is added
                                    // to the cache for later messages.
                                    spModel = await Global.SQLiteClient.YwShortProcessGetDetail(newRecord.QuestionId);

                                    if (spModel == null)
                                    {
                                        spModel = await Global.HttpClient.YwSpDetail(ConfigManager.CurrentUserName, newRecord.QuestionId);

                                        if (spModel != null)
                                        {
                                            Global.SQLiteClient.YwShortProcessAddDetail(spModel);
                                        }
                                    }

                                    // With no detail from either source the record keeps an empty
                                    // last message and no question name.
                                    if (spModel != null)
                                    {
                                        newRecord.YwQuestionName = spModel.GetQuestionName();
                                        newRecord.LastMessage = spModel.Content;
                                    }

                                    var sendInBox = true;

                                    // State 1 adds the process as a new row; any other state only
                                    // updates the status of the existing row by process id. The
                                    // boolean result decides whether the list is refreshed.
                                    if (state == 1 || newRecord.QuestionState == 1)
                                    {
                                        sendInBox = await Global.SQLiteClient.YwShortProcessAdd(newRecord);
                                    }
                                    else
                                    {
                                        sendInBox = await Global.SQLiteClient.YwShortProcessUpdateStatus(newRecord.QuestionId, state.ToString());
                                    }
                                    
                                    if (sendInBox)
                                    {
                                        // The list is only refreshed for unread messages, so
                                        // already-read messages change the database without a list
                                        // update.
                                        if (!e.hasRead)
                                        {
                                            PagesHelper.ShortProcessMessageDrivenList(state, operate_type, backid, fromUserid, newRecord);
                                        }
                                    }
                                    else {
                                        // A failed add or update is only logged; the chat message
                                        // below is still stored and shown.
                                        Global.Log.Error("yw short process msg  db operate error.");
                                    }

                                    // The flash and the three message calls run only for non-empty
                                    // content. The message is written to the database before it is
                                    // put in the chat box and the unread count is updated.
                                    if (!string.IsNullOrEmpty(messageData.MessageContent))
                                    {
                                        // 闪烁任务栏图标
                                        Global.MainWindow.TaskBarFlash();

                                        MessageHelper.MessageInsertToDB(account, newRecord, messageData, e);
                              
                                        PagesHelper.InsertShortProcessMessageToChatBox(account, messageData, operate_type, e);

                                        PagesHelper.UpdateShortProcessRecordUnreadCount(account, messageData, e);
                                    }

                                    return true;
                                }

                                #endregion
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged. Because the catch falls through to
                    // return true, a failing message still counts as handled.
                    Global.Log.Error("HandlerShortProcessMessage  error : " + ex.Message.ToString());
                }

                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
