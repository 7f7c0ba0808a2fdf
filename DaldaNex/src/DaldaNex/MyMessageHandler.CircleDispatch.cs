/*
 * Handles incoming business-group system notifications that carry the extended message marker and
 * type 1006. The account is split into room, member and resource key, and the sender is labelled
 * from the address book. Messages this client sent itself only update the stored send status. For
 * other messages, fields are parsed from the "|||"-separated payload into a BusinessInfo. The
 * manager event or the participant event is raised depending on whether the current user's number
 * follows the group prefix, and the record is stored if it has text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using static DaldaNex.XMPPClinet;

using DaldaNex.Helper;
using DaldaNex.DataModel;
using DaldaNex.Database;


using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Policy;
using System.Windows;

namespace DaldaNex
{
    public partial class MyMessageHandler
    {
        /// <summary>
        /// Returns true when the message was consumed here; false when the account is not a
        /// business group, the payload is not a 1006 extended message, or a participant sees state
        /// 15 with no handler.
        /// </summary>
        async Task<bool> HandlerDispatheToCircleMessage(XMPPClinet.MessageEventArgs e)
        {
            bool returnVal = false;

            // The prefix may appear anywhere in the account, not only at its start.
            if (e.account.IndexOf(MainProtocols.Prefix_BusinessGroup) >= 0)
            {
                // Both the extended-message marker and "type=1006" must be present; any other
                // group message falls through to return false.
                if (e.message.IndexOf("m1_extend_msg@@@cymera-oncon@@@v1.0") >= 0 && e.message.IndexOf("type=1006") >= 0)
                {
                    // Defaults describe an incoming unread message; the self-sent branch below
                    // overrides direction, status and device.
                    MessageData data = new MessageData();
                    data.SenderTime = e.sendtime;
                    data.MessageContent = e.message;
                    data.IsChatroom = e.isChatroom;
                    data.ID = e.id;
                    data.HasRead = 0;
                    data.Direction = MessageData.SendDirection.Incoming;
                    data.DeviceType = DeviceHelper.GetDeviceName(e.deviceType);

                    // By how they are used, the result holds the room account at index 0, the
                    // member account at 1 and the resource key at 2.
                    var result = ParserAccount(e.account);

                    string roomAccount = result[0];
                    string memberAccount = result[1];
                    string resourceKey = result[2];

                    string senderName = string.Empty;
                    int i = roomAccount.IndexOf("@");
                    if (i >= 0)
                    {
                        string acc = roomAccount.Substring(0, i);
                    }

                    // The two accounts msg900 and msg901 skip the chatroom and address-book
                    // lookups, so their sender name stays empty.
                    if (e.account != msg900 && e.account != msg901)
                    {
                        //取chatroom name
                        await Global.SQLiteClient.GetChatroomName(roomAccount);

                        // Only the first person matched by mobile is used; if DepartName is empty,
                        // no combined name is built.
                        List<DaldaNex.Database.Person> personCollection = await DaldaNex.BaseClass.AddressbookManager.Call.QueryPersonsByMobile(memberAccount);
                        Person member = personCollection.FirstOrDefault();
                        if (member != null)
                        {
                            if (!string.IsNullOrEmpty(member.DepartName))
                            {
                                // Display name is "department_name", for example "Sales_Li".
                                senderName = member.DepartName + "_" + member.Name;
                            }
                        }
                    }

                    data.SendAccount = roomAccount;
                    // Falls back to the raw member account when no department-qualified name was
                    // found.
                    data.SenderName = string.IsNullOrEmpty(senderName) ? memberAccount : senderName;
                    data.MemberAccount = memberAccount;

                    // A message whose member is the logged-in user is an echo of the user's own
                    // send, so it is shown as outgoing and already received.
                    if (memberAccount == ConfigManager.CurrentUserName)
                    {
                        data.DeviceType = string.Empty;
                        data.Direction = MessageData.SendDirection.Outing;
                        data.Status = MessageData.SendStatus.HasReceived;
                        data.StatusDescribe = "已发送";
                        // Matching resource key means this same client sent it: only the stored
                        // record and on-screen status are refreshed. No events are raised and no
                        // new record is added. Echoes from the user's other devices continue as
                        // outgoing messages.
                        if (resourceKey == ConfigManager.ResourceKey)
                        {
                            await Global.SQLiteClient.YwupdateMessageRecord(roomAccount, data, false, false);
                            PagesHelper.UpdateSendStatus(roomAccount, e, data, e.sendtime);
                            Global.Log.Info("HandlerDispatheToCircleMessage: Resource key is equal, only update record state, end.");
                            return true;
                        }
                    }

                    string[] arrMessage = { "|||" };
                    // Each "|||" frame is expected to look like "key=value".
                    string[] messageframe = e.message.Split(arrMessage, StringSplitOptions.None);
                    string temp = messageframe.FirstOrDefault(it => it.Contains("business_no="));

                    // Trims the frame and drops the fixed-length key prefix, e.g. "
                    // business_no=B17 " trims to "business_no=B17", and Substring(12) gives "B17";
                    // a missing key yields "". The same pattern repeats for each field below with
                    // that key's length.
                    string business_no = !string.IsNullOrEmpty(temp) ? temp.Trim().Substring(12) : "";
                    temp = messageframe.FirstOrDefault(it => it.Contains("business_id="));
                    string business_id = !string.IsNullOrEmpty(temp) ? temp.Trim().Substring(12) : "";
                    temp = messageframe.FirstOrDefault(it => it.Contains("groupid="));
                    string groupid = !string.IsNullOrEmpty(temp) ? temp.Trim().Substring(8) : "";
                    temp = messageframe.FirstOrDefault(it => it.Contains("sj_name="));
                    string sj_name = !string.IsNullOrEmpty(temp) ? temp.Trim().Substring(8) : "";
                    temp = messageframe.FirstOrDefault(it => it.Contains("cr_phone="));
                    string cr_phone = !string.IsNullOrEmpty(temp) ? temp.Trim().Substring(9) : "";
                    temp = messageframe.FirstOrDefault(it => it.Contains("cr_name="));
                    string cr_name = !string.IsNullOrEmpty(temp) ? temp.Trim().Substring(8) : "";
                    temp = messageframe.FirstOrDefault(it => it.Contains("business_title="));
                    string business_title = !string.IsNullOrEmpty(temp) ? temp.Trim().Substring(15) : "";
                    temp = messageframe.FirstOrDefault(it => it.Contains("state="));
                    string state = !string.IsNullOrEmpty(temp) ? temp.Trim().Substring(6) : "";
                    temp = messageframe.FirstOrDefault(it => it.Contains("operator="));
                    string operator_member = !string.IsNullOrEmpty(temp) ? temp.Trim().Substring(9) : "";
                    temp = messageframe.FirstOrDefault(it => it.Contains("subtype="));
                    string subtype = !string.IsNullOrEmpty(temp) ? temp.Trim().Substring(8) : "";
                    temp = messageframe.FirstOrDefault(it => it.Contains("current_handler="));
                    string current_handler = !string.IsNullOrEmpty(temp) ? temp.Trim().Substring(16) : "";
                    temp = messageframe.FirstOrDefault(it => it.Contains("message="));
                    string message = !string.IsNullOrEmpty(temp) ? temp.Trim().Substring(8) : "";
                    temp = messageframe.FirstOrDefault(it => it.Contains("create_time="));
                    string business_time = !string.IsNullOrEmpty(temp) ? temp.Trim().Substring(12) : "";
                    temp = messageframe.FirstOrDefault(it => it.Contains("sj_type="));
                    string businessBaseType = !string.IsNullOrEmpty(temp) ? temp.Trim().Substring(8) : "";

                    //未触发界面渲染也要更新Model  为界面渲染提供数据源
                    BusinessInfo businessInfo = new BusinessInfo();
                    // Group id is turned into a chatroom account by appending the chat room
                    // domain, or left empty when absent.
                    businessInfo.Account = string.IsNullOrEmpty(groupid) ? "" : groupid + Global.ChatRoomDomain;
                    businessInfo.BusinessId = business_no;
                    businessInfo.BusinessNo = business_id;
                    businessInfo.BusinessName = sj_name;
                    businessInfo.BusinessDisplayTitle = business_title;
                    businessInfo.BusinessCreator = cr_phone;
                    businessInfo.BusinessHandler = current_handler;
                    // An empty state defaults to 15; a non-numeric state makes int.Parse throw.
                    businessInfo.BusinessState = string.IsNullOrEmpty(state) ? 15 : int.Parse(state);
                    businessInfo.DisplayTime = business_time;
                    businessInfo.BusinessBaseType = businessBaseType;

                    //保存会话记录
                    data.QuestionId = business_no;
                    // From here the stored message becomes a system notification whose text is the
                    // payload's message= field, not the raw frame.
                    data.MessageType = MessageData.ClientMessageType.SystemNotify;
                    data.MessageContent = message;

                    // Takes the 11 characters right after the group prefix as the manager's
                    // number; an account shorter than prefix plus 11 makes Substring throw.
                    string managerAccount = e.account.Substring(MainProtocols.Prefix_BusinessGroup.Length, 11);
                    if (managerAccount.Equals(ConfigManager.CurrentUserName))
                    {
                        // For the manager, states 4 and 18 count as finished; every other state,
                        // including the default 15, is unfinished.
                        if (state.Equals("4") || state.Equals("18"))
                        {
                            businessInfo.IsFinished = "1";
                        }
                        else
                        {
                            businessInfo.IsFinished = "0";
                        }

                        // The event is raised only when something is subscribed.
                        if (AskBusinessSystemMessageEvent != null)
                        {
                            AskBusinessSystemMessageEvent(businessInfo, data, operator_member);
                        }
                    }
                    else
                    {
                        // For a participant, state 15 without a current handler is dropped
                        // entirely: no event and no stored record.
                        if (state.Equals("15") && string.IsNullOrEmpty(current_handler))
                        {
                            return false;
                        }

                        // Marked handled only when state is 16 and the current handler is this
                        // user.
                        if (state.Equals("16") && current_handler.Equals(ConfigManager.CurrentUserName))
                        {
                            businessInfo.IsHandled = "1";
                        }
                        else
                        {
                            businessInfo.IsHandled = "0";
                        }

                        if (ExpBusinessSystemMessageEvent != null)
                        {
                            ExpBusinessSystemMessageEvent(businessInfo, data, operator_member);
                        }
                    }
            
                    // The record is saved only when the message= field supplied text, since
                    // MessageContent was replaced above.
                    if (!string.IsNullOrEmpty(data.MessageContent))
                    {
                        Global.SQLiteClient.AddMessageRecord(roomAccount, data);
                    }

                    return true;
                }
                return false;
            }
            return returnVal;
        }
    }
}
