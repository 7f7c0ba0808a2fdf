/*
 * Handles one kind of incoming chatroom message: text tagged as a type-1001 extended message whose
 * body is a list of key=value tokens separated by "|||". The handler fills a MessageCenterRecord
 * for the message list and a MessageData for the chat history, then branches on the subtype token.
 * Subtype 51 is the work-order case: it parses many fields, resolves display names through the
 * address book, gets question detail from the local SQLite store or over HTTP, adds or updates the
 * record, and drives the page views. The current user name and resource key in ConfigManager
 * decide whether a message is the user's own echo, owned by the user, or someone else's.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using System.Linq;

using static DaldaNex.XMPPClinet;
using System.Windows;
using System.Diagnostics;
using DaldaNex;
using agsXMPP;
using DaldaNex.Helper;
using DaldaNex.Database;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DaldaNex.BaseClass;
namespace DaldaNex
{
    public partial class MyMessageHandler
    {
        /// <summary>
        /// Returns false only when the text lacks either marker, meaning the message is not of this
        /// kind. Every other path returns true, including dropped, malformed and failed messages,
        /// so the message counts as consumed whatever happens inside.
        /// </summary>
        private async Task<bool> HandlerYwMessage(MessageEventArgs e)
        {
            // Both substrings must appear anywhere in the raw text. IndexOf is used, not a prefix
            // check, so their position does not matter.
            if (!(e.message.IndexOf("m1_extend_msg@@@cymera-oncon@@@v1.0") >= 0 && e.message.IndexOf("type=1001") >= 0))
                return false;
            if (!e.isChatroom)
            {
                Global.Log.Error("HandlerYwMessage: Not chatroom message, end.");
                return true;
            }
            try
            {
                Global.Log.Info("HandlerYwMessage: type=1001 id = " + e.id);
                // Defaults that later steps may overwrite: AccountType 2 stays unless a subtype-51
                // "stype=" token replaces it, and LastMessage stays the raw text for subtypes that
                // never set it, such as 4 (voice) and 6 (location).
                MessageCenterRecord messageRecord = new MessageCenterRecord();
                messageRecord.LastMessage = e.message;
                messageRecord.CreateTime = e.sendtime;
                messageRecord.DisplayTime = e.sendtime;
                messageRecord.RecordType = 1;
                messageRecord.AccountType = 2;
                messageRecord.UnReadCount = 0;
                // The chat entry starts as an unread incoming message. The own-echo branch below
                // flips it to an outgoing message.
                MessageData messageInfo = new MessageData();
                messageInfo.SenderTime = e.sendtime;
                messageInfo.MessageContent = e.message;
                messageInfo.IsChatroom = e.isChatroom;
                messageInfo.ID = e.id;
                messageInfo.HasRead = 0;
                messageInfo.Direction = MessageData.SendDirection.Incoming;
                messageInfo.DeviceType = DeviceHelper.GetDeviceName(e.deviceType);

                // The parsed list must hold at least three entries: account, mobile and resource
                // key. A shorter list throws at these indexers, and the catch block at the end
                // absorbs the exception.
                List<string> accountlist = ParserAccount(e.account);
                string account = accountlist.First();
                string mobile = accountlist[1];
                string resourceKey = accountlist[2];
                string name = account;
                // The fallback display name is the part before the first "@". For example,
                // "room1@host" gives "room1".
                if (account.IndexOf("@") >= 0)
                {
                    name = account.Substring(0, account.IndexOf("@"));
                }
                string departandname = string.Empty;
                // For the msg900 and msg901 accounts the lookups are skipped, so the name stays
                // the "@"-stripped account and the department label stays empty.
                if (e.account != msg900 && e.account != msg901)
                {
                    name = await Global.SQLiteClient.GetChatroomName(account);
                    // Only the first person matching the mobile is used. A label is built only
                    // when that person has a department, in the form "Dept_Name".
                    List<Person> personlist = await AddressbookManager.Call.QueryPersonsByMobile(mobile);
                    Person person = personlist.FirstOrDefault();
                    if (person != null && !string.IsNullOrEmpty(person.DepartName))
                    {
                        departandname = person.DepartName + "_" + person.Name;
                    }
                }
                messageInfo.SendAccount = account;
                // Without a department label the sender shows as the raw mobile.
                messageInfo.SenderName = string.IsNullOrEmpty(departandname) ? mobile : departandname;
                messageInfo.MemberAccount = mobile;

                messageRecord.Account = account;
                messageRecord.Name = name;
                // When the raw sender account is the current user, the record is keyed by the
                // recipient instead. The recipient also becomes the display name if the chatroom
                // name lookup gave nothing.
                if (e.account == ConfigManager.CurrentUserName)
                {
                    messageRecord.Account = e.to;
                    messageRecord.Name = string.IsNullOrEmpty(messageRecord.Name) ? e.to : name;
                }
                //判断是否重复消息
                if (mobile == ConfigManager.CurrentUserName)
                {
                    // The sending member is the current user, so the entry becomes an outgoing,
                    // delivered message with no device label.
                    messageInfo.DeviceType = string.Empty;
                    messageInfo.Direction = MessageData.SendDirection.Outing;
                    messageInfo.Status = MessageData.SendStatus.HasReceived;
                    messageInfo.StatusDescribe = "已发送";
                    // The same resource key means this client sent the message. Only its stored
                    // send state and the page's send status are refreshed, and nothing else is
                    // parsed or inserted. A different resource key falls through and stores the
                    // message as outgoing.
                    if (resourceKey == ConfigManager.ResourceKey)
                    {
                        var isSucess = await Global.SQLiteClient.YwupdateMessageRecord(account, messageInfo, false, false);
                        PagesHelper.UpdateSendStatus(account, e, messageInfo, e.sendtime);
                        Global.Log.Info("HandlerYwMessage: Resource key is equal, only update record state, end.");
                        return true;
                    }
                }
                // StringSplitOptions.None keeps empty tokens. Each token is expected to look like
                // "key=value".
                string[] extendMessageArray = e.message.Split(new string[] { "|||" }, StringSplitOptions.None);
                string subkeyvalue = extendMessageArray.FirstOrDefault(it => it.Contains("subtype="));
                // The substring starts at 8, the length of "subtype=", so the key must open the
                // token. For example, "subtype=51" gives "51". The match uses Contains, so the
                // first token holding the key anywhere is the one taken.
                string cmdType = !string.IsNullOrEmpty(subkeyvalue) ? subkeyvalue.Substring(8, subkeyvalue.Length - 8) : "";
                string bizidvalue = extendMessageArray.FirstOrDefault(it => it.Contains("bizid="));
                // The same extraction with the 6-character "bizid=". For example, "bizid=Q123"
                // gives "Q123" as the question id on both objects.
                string questionId = !string.IsNullOrEmpty(bizidvalue) ? bizidvalue.Substring(6, bizidvalue.Length - 6) : "";
                // Both values are required. A missing one is logged and the message is consumed
                // without any record or chat entry.
                if (string.IsNullOrEmpty(cmdType) || string.IsNullOrEmpty(questionId))
                {
                    Global.Log.Error("HandlerYwMessage: subtype or bizid is null, end.");
                    return true;
                }
                messageInfo.QuestionId = questionId;
                messageRecord.QuestionId = questionId;
                Global.Log.Info("HandlerYwMessage: subtype: " + cmdType);
                if (cmdType == "1")
                {
                    string keyvalue = string.Empty;
                    string textKey = "text=";
                    // The first token holding "text=" supplies the body. With none, the content
                    // and last message become an empty string.
                    foreach (var item in extendMessageArray)
                    {
                        if (item.IndexOf(textKey) >= 0)
                        {
                            keyvalue = item.Substring(textKey.Length, item.Length - textKey.Length);
                            break;
                        }
                    }
                    messageInfo.MessageType = MessageData.ClientMessageType.NormalText;
                    messageInfo.MessageContent = keyvalue;
                    messageRecord.LastMessage = messageInfo.MessageContent;
                }
                else if (cmdType == "2")
                {
                    messageRecord.LastMessage = "您收到一副动态表情";
                    messageInfo.MessageType = MessageData.ClientMessageType.DynamicPicture;
                }
                else if (cmdType == "3")
                {
                    messageRecord.LastMessage = "您收到一张图片";
                    messageInfo.MessageType = MessageData.ClientMessageType.Picture;
                }
                else if (cmdType == "4")
                {
                    messageInfo.MessageType = MessageData.ClientMessageType.Voice;
                }
                else if (cmdType == "5")
                {
                    messageRecord.LastMessage = "您收到一条视频消息";
                    messageInfo.MessageType = MessageData.ClientMessageType.Video;
                    messageInfo.IsChatroom = true;
                }
                else if (cmdType == "6")// 地理位置
                {
                    messageInfo.MessageType = MessageData.ClientMessageType.Location;
                }
                else if (cmdType == "7")//抖一下
                {
                    messageInfo.MessageType = MessageData.ClientMessageType.Shake;
                    messageRecord.LastMessage = "抖动";
                    MessageCenterRecord record = null;
                    // The record is looked up first in the database and then in the pending-items
                    // view. The window shakes only when that record's QuestionSid is the current
                    // user.
                    record = Global.SQLiteClient.YwGetMessageCenterRecord(account, messageRecord.QuestionId);//通过数据库查看
                    if (record == null)
                    {
                        record = PagesHelper.ExpAwaitHandleItemsView.GetMessageRecord(messageRecord.QuestionId);
                    }
                    if (record != null && record.QuestionSid == ConfigManager.CurrentUserName)
                    {
                        GlobalFunction.ShakeWindow();// 建议不要设置成异步（如果设置成异步，会遇到私聊窗口不抖动问题）
                    }
                }
                else if (cmdType == "8")//文件传输
                {
                    messageRecord.LastMessage = "您收到了一个文件";
                    messageInfo.MessageType = MessageData.ClientMessageType.SendFile;
                }
                else if (cmdType == "51") //工单消息类型,系统消息
                {
                    string senderAccount = string.Empty;
                    string senderName = string.Empty;
                    string chiefexpert = string.Empty;
                    string copyto = string.Empty;
                    string fromid = string.Empty;
                    string messagebody = string.Empty;
                    string msgContent = string.Empty;
                    string tempOnline = "1";
                    // The first matching branch wins for each token, and each Substring offset
                    // equals its key's length, so keys must open their tokens. For example,
                    // "qno=A7" gives "A7". A repeated key overwrites the earlier value.
                    foreach (var item in extendMessageArray)
                    {
                        if (item.IndexOf("qno=") >= 0)
                        {
                            messageRecord.QuestionNo = item.Substring(4);
                            continue;
                        }
                        else if (item.IndexOf("qcname=") >= 0)
                        {
                            messageRecord.QuestionCname = item.Substring(7);
                            continue;
                        }
                        else if (item.IndexOf("state=") >= 0 && !(item.Contains("rob_state")))
                        {
                            // int.Parse throws on a non-numeric value here and for "stype=". The
                            // outer catch then abandons the whole message with no record or chat
                            // insert.
                            messageRecord.QuestionState = int.Parse(item.Substring(6));
                            continue;
                        }
                        else if (item.IndexOf("sid=") >= 0)
                        {
                            senderAccount = item.Substring(4);
                            continue;
                        }
                        else if (item.IndexOf("sname=") >= 0)
                        {
                            senderName = item.Substring(6);
                            continue;
                        }
                        else if (item.IndexOf("stype=") >= 0)
                        {
                            messageRecord.AccountType = int.Parse(item.Substring(6));
                            continue;
                        }
                        else if (item.IndexOf("operator=") >= 0)
                        {
                            messageRecord.QuestionOperator = item.Substring(9);
                            continue;
                        }
                        else if (item.IndexOf("optime=") >= 0)
                        {
                            messageRecord.QuestionOptime = item.Substring(7);
                            continue;
                        }
                        else if (item.IndexOf("chiefexpert=") >= 0)
                        {
                            chiefexpert = item.Substring(12);
                            continue;
                        }
                        else if (item.IndexOf("copyto=") >= 0)
                        {
                            copyto = item.Substring(7);
                            continue;
                        }
                        else if (item.IndexOf("sowner=") >= 0)
                        {
                            messageRecord.QuestionOwner = item.Substring(7);
                            continue;
                        }
                        else if (item.IndexOf("message=") >= 0)
                        {
                            messagebody = item.Substring(8);
                            continue;
                        }
                        else if (item.IndexOf("msgContent=") >= 0)
                        {
                            msgContent = item.Substring(11);
                            continue;
                        }
                        else if (item.IndexOf("fromid=") >= 0)
                        {
                            fromid = item.Substring(7);
                            continue;
                        }
                        else if (item.IndexOf("rob_state=") >= 0)
                        {
                            // Only the exact value "0" marks a rob question. Any other value sets
                            // false.
                            messageRecord.IsRobQuestion = item.Substring(10) == "0" ? true : false;
                            continue;
                        }
                        else if (item.IndexOf("arrive_date=") >= 0)
                        {
                            messageRecord.ArriveTime = item.Substring(12);
                            continue;
                        }
                        else if (item.IndexOf("create_date=") >= 0)
                        {
                            messageRecord.CreateTime = item.Substring(12);
                            continue;
                        }
                        else if (item.IndexOf("online=") >= 0)
                        {
                            tempOnline = item.Substring(7);
                            continue;
                        }
                    }
                    string operateType = string.Empty;//工单操作类型（10--受理 4--回复)
                    if (!string.IsNullOrEmpty(msgContent))
                    {
                        if (msgContent.IndexOf("oprtype=") >= 0)
                        {
                            // The 8-character "oprtype=" is stripped from the start of msgContent,
                            // so "oprtype=10" gives "10". If the key is absent, operateType stays
                            // empty and matches none of the operation lists below.
                            operateType = msgContent.Substring(8);
                        }
                    }
                    messageInfo.MessageType = MessageData.ClientMessageType.SystemNotify;
                    messageInfo.MessageContent = string.IsNullOrEmpty(messagebody) ? "" : messagebody;
                    messageRecord.LastMessage = "";
                    messageRecord.Questionurgent = false;
                    // This is captured after the token loop. It decides the early exit, whether
                    // the record is added or updated, and what is passed to the list driver.
                    int oldQuestionState = messageRecord.questionstate;
                    // The AccountType comes from "stype=", or stays the default 2. That default
                    // means a message without that token takes the expert branch.
                    if (messageRecord.AccountType == 1) //客户版工单
                    {
                        string tempName = await AddressbookManager.Call.QueryPersonsName(messageRecord.QuestionCname);
                        // A failed name lookup keeps the existing value: the record name falls
                        // back to the chatroom name, and the sender name falls back to the
                        // "sname=" value.
                        messageRecord.Name = string.IsNullOrEmpty(tempName) ? messageRecord.Name : tempName;

                        string tempSname = await AddressbookManager.Call.QueryPersonsName(senderAccount);
                        messageRecord.QuestionSid = senderAccount;
                        messageRecord.QuestionSname = string.IsNullOrEmpty(tempSname) ? senderName : tempSname;
                    }
                    else if (messageRecord.AccountType == 2) //专家版工单
                    {
                        if (!string.IsNullOrEmpty(chiefexpert)) //当房UID不为空
                        {
                            if (chiefexpert.IndexOf("dept_") >= 0) //房UID是部门
                            {
                                // "dept_" and "subj_" are both five characters long, so
                                // Substring(5) leaves the bare id. For example, "dept_12" gives
                                // "12". The prefix is found with IndexOf, so it may sit anywhere
                                // in the value.
                                string departId = chiefexpert.Substring(5, chiefexpert.Length - 5);
                                var department = await AddressbookManager.Call.QueryDepartmentInfo(departId);
                                if (department != null)
                                {
                                    senderName = department.Name;
                                }
                            }
                            else if (chiefexpert.IndexOf("subj_") >= 0)
                            {
                                string groupId = chiefexpert.Substring(5, chiefexpert.Length - 5);
                                VirtualGroup group = VirtualGroupHelper.QueryVirtualGroup(true, groupId);
                                if (group != null)
                                {
                                    senderName = group.GroupName;
                                }
                            }
                            else //房UID是普通用户
                            {
                                // Unlike the group cases, the name lookup result replaces
                                // senderName even when empty. The person also becomes QuestionSid.
                                string tempName = await AddressbookManager.Call.QueryPersonsName(chiefexpert);
                                senderName = tempName;
                                messageRecord.QuestionSid = chiefexpert;
                            }
                        }
                        messageRecord.QuestionSname = senderName;
                    }
                    // The record counts as the current user's only when the "sowner=" value equals
                    // the current user name exactly.
                    int curUserInGroupStatus = (messageRecord.QuestionOwner == ConfigManager.CurrentUserName) ? 1 : 0; // 1--在群组内，0--不在群组中
                    if (curUserInGroupStatus == 0)
                    {
                        // && binds tighter than ||, so this reads (state 94 and online "0") or
                        // already read or the op-type check fails. CheckHandlerYwMessageOpType
                        // runs only when the first two are false. Any true case stores the chat
                        // message and returns without touching the record.
                        if (oldQuestionState == 94 && tempOnline == "0" || e.hasRead || !CheckHandlerYwMessageOpType(e.sendtime,
                            messageRecord, oldQuestionState, operateType, copyto, fromid))
                        {
                            Global.Log.Info("HandlerYwMessage: 消息列表不需要处理，仅更新系统消息. id = " + e.id);
                            InsertChatMessage(account, messageInfo, messageRecord, e);
                            return true;
                        }
                    }
                    // The local store is checked first. An HTTP fetch result is inserted locally,
                    // so later messages for the same question skip the network.
                    YWQuestionDetail questiondetail = await Global.SQLiteClient.YwGetQuestionDetail(messageRecord.QuestionId);
                    if (questiondetail == null)
                    {
                        questiondetail = await HttpWebQuestionDetail.Call.YwGetQuestionDetail(messageRecord.QuestionId);
                        if (questiondetail != null)
                        {
                            Global.SQLiteClient.YwInsertQuestionDetail(questiondetail);
                        }
                    }
                    if (questiondetail != null)
                    {
                        // The comparison with "Y" is exact and case-sensitive. With no detail
                        // found, urgent stays false and LastMessage stays empty.
                        messageRecord.Questionurgent = string.Equals(questiondetail.is_urgent, "Y") ? true : false;
                        messageRecord.YwQuestionName = questiondetail.question_busi_id;
                        messageRecord.LastMessage = questiondetail.content;
                    }
                    // States 0, 1, 4, 91 and 94 add a new record. Any other state updates the
                    // existing one, passing the state along. For example, 94 goes to
                    // YwAddMessageCenterRecord and 5 goes to YwUpdateMessageCenterRecordStatus.
                    bool isInsertMessage = oldQuestionState == 0 || oldQuestionState == 1 ||
                                           oldQuestionState == 4 || oldQuestionState == 91 ||
                                           oldQuestionState == 94;
                    bool isSucess = !isInsertMessage ? await Global.SQLiteClient.YwUpdateMessageCenterRecordStatus(messageRecord, oldQuestionState) : await Global.SQLiteClient.YwAddMessageCenterRecord(messageRecord);
                    if (isSucess)
                    {
                        if (curUserInGroupStatus == 1)
                        {
                            // Only these eight operation types raise the event for the owner.
                            // Other types change storage but fire no event.
                            if (operateType.Equals("1") || operateType.Equals("6")
                                     || operateType.Equals("14") || operateType.Equals("10")
                                     || operateType.Equals("3") || operateType.Equals("8")
                                     || operateType.Equals("7") || operateType.Equals("9"))
                            {
                                ReportEventChanged(
                                        new QuestionEventArgs() { Type = EventType.AskUnFinishedView, OperateType = operateType, MessageRecord = messageRecord });
                            }
                            Global.Log.Info("HandlerYwMessage: Ask Version operation end.");
                        }
                        else
                        {
                            if (e.hasRead == false)
                            {
                                // The list driver receives the state, operation type and "fromid="
                                // value parsed above.
                                PagesHelper.QuestionMessageDrivenList(oldQuestionState, operateType, messageRecord, fromid);
                            }
                            else
                            {
                                Global.Log.Info("HandlerYwMessage: Message has read, not needed handle.");
                            }
                        }
                    }
                    else
                    {
                        // A failed write is only logged. Execution still reaches the chat insert
                        // below.
                        Global.Log.Error("HandlerYwMessage:Update record database return error.");
                    }
                }
                else
                {
                    Global.Log.Error("HandlerYwMessage: subType is wrong, end.");
                    return true;
                }
                //900/901群聊消息只更新系统消息
                if (messageInfo.MemberAccount != msg900 && messageInfo.MemberAccount != msg901)
                {
                    Global.Log.Info("HandlerYwMessage: 加入系统聊天消息. id = " + e.id);
                    InsertChatMessage(account, messageInfo, messageRecord, e);
                }
                else
                {
                    Global.Log.Info("HandlerYwMessage:900 message, end. id = " + e.id);
                }
            }
            catch (Exception ee)
            {
                // Only the stack trace is logged, not the exception message. Execution continues
                // to the final log and returns true, so a failed message is still treated as
                // handled.
                Global.Log.Error("HandlerYwMessage: exception throw=> " + ee.StackTrace.ToString());
            }
            Global.Log.Info("HandlerYwMessage: 工单消息处理结束. id = " + e.id);
            return true;
        }
    }
}
