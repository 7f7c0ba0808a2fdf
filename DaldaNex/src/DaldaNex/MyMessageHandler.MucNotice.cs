/*
 * Parses a chatroom notice whose payload is a "|||"-separated list of key=value segments, then
 * acts on it. HandleMucMessage reads the room, owner, members, operation, timestamp and biztype
 * from the segments, stores the room when the operation is an invite, then dispatches on biztype.
 * Biztypes 1, 2, 4, 5 and 6 refresh member lists or raise circle events and stop. Any other value
 * builds an invite text and a message-center record, shows it in the find-expert list and persists
 * it.
 */
using System;
using Microsoft.VisualBasic;
using System.Linq;
using System.Timers;
using System.Windows;
using DaldaNex.Helper;
using DaldaNex.BaseClass;
using agsXMPP;
using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;
using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace DaldaNex
{
    /// <summary>
    /// 消息事件处理
    /// </summary>
    public partial class MyMessageHandler
    {
        #region
        /// <summary>
        /// ParserAccount must return at least two parts: the room account first and the owner
        /// account second. These are only defaults, replaced by the roomJID= and userJID= segments
        /// when present.
        /// </summary>
        public async Task<bool> HandleMucMessage(string msg, string account)
        {
            // 群消息解析
            if (msg.IndexOf(MainProtocols.M1_ChatroomMessage) >= 0 && msg.IndexOf("biztype=") >= 0)
            {
                var md = new MessageData();
                var mcr = new MessageCenterRecord();
                md.MessageType = MessageData.ClientMessageType.SystemNotify;
                mcr.AccountType = 1;
                var spl = ParserAccount(account).ToList();
                account = spl.First();
                var ownerAccount = spl[1];
                string ownerName = ownerAccount;
                var roomJid = account;
                if (roomJid.IndexOf("@") >= 0)
                {
                    roomJid = roomJid.Substring(0, roomJid.IndexOf("@"));
                }
                string splStr = "|||";
                string[] str = msg.Split(new string[] { splStr }, StringSplitOptions.None);
                var memberAccounts = new string[] { };
                string optType = string.Empty;
                string bitType = string.Empty;
                string bitCode = string.Empty;
                // Segments are matched with IndexOf but cut at a fixed offset equal to the key
                // length, so each key must start its segment. For example,
                // "roomJID=r1@conf|||opt=invite|||biztype=4|||memberJID=a&&b" gives account
                // "r1@conf", optType "invite", bitType "4" and members ["a","b"].
                foreach (var item in str)
                {
                    if (item.IndexOf("roomJID=") >= 0)
                    {
                        account = item.Substring(8, item.Length - 8);
                        mcr.Account = account;
                        // The stored room name stays unset when no segment names the room, which
                        // feeds the name fallbacks further down.
                        mcr.Name = await Global.SQLiteClient.GetChatroomName(account);
                    }
                    else if (item.IndexOf("userJID=") >= 0)
                    {
                        ownerAccount = item.Substring(8, item.Length - 8);
                        md.MemberAccount = ownerAccount;
                        // ownerName starts as the raw owner account and becomes the address-book
                        // name here; it opens the invite text.
                        ownerName = await AddressbookManager.Call.QueryPersonsName(ownerAccount);
                        mcr.QuestionOwner = ownerAccount;
                    }
                    else if (item.IndexOf("memberJID=") >= 0)
                    {
                        string tmpMemberAccounts = item.Substring(10, item.Length - 10);
                        string tmpSplStr = "&&";
                        // An empty memberJID value splits into one empty entry, not an empty
                        // array.
                        memberAccounts = tmpMemberAccounts.Split(new string[] { tmpSplStr }, StringSplitOptions.None);
                    }
                    else if (item.IndexOf("opt=") >= 0)
                    {
                        optType = item.Substring(4, item.Length - 4);
                    }
                    else if (item.IndexOf("timestamp=") >= 0)
                    {
                        // Kept as the raw string and later copied to the record's creation and
                        // display times.
                        md.SenderTime = item.Substring(10, item.Length - 10);
                    }
                    else if (item.IndexOf("biztype=") >= 0)
                    {
                        bitType = item.Substring(8, item.Length - 8);
                    }
                    else if (item.IndexOf("bizcode=") >= 0)
                    {
                        string tmpBitCode = item.Substring(8, item.Length - 8);
                    }
                }

                // The room is stored before the biztype dispatch, so every invite adds it whatever
                // biztype follows.
                if (optType == "invite")
                {
                    ChatroomInfo vChatroomInfo = new ChatroomInfo();
                    vChatroomInfo.RoomJID = account;
                    // Without a biztype, a full JID takes the database name found above; otherwise
                    // the bare account is the name.
                    if (string.IsNullOrEmpty(bitType))
                    {
                        vChatroomInfo.RoomName = account.IndexOf("@") >= 0 ? mcr.Name : account;
                    }
                    else
                    {
                        vChatroomInfo.RoomName = account;
                    }
                    vChatroomInfo.ModifyTime = "0";
                    await Global.SQLiteClient.AddChatroom(vChatroomInfo);
                }

                //mType=1 创建新问题
                //mType=4 添加圈成员（需要修改圈成员）
                //mType=5 添加工程圈成员（需要修改工程圈成员）
                if (bitType == "1")
                {
                    // In the ask version an event asks the unfinished-question view to load this
                    // room's members. In the expert version only the currently shown page reloads,
                    // and only if its view exists; first, find-expert and short-workflow pages do
                    // nothing.
                    if (Global.SysVersion == Global.SystemVersion.AskVersion)
                    {
                        ReportEventChanged(new QuestionEventArgs
                        {
                            Type = EventType.AskUnFinishedView,
                            Description = "LoadMembers",
                            MessageRecord = new MessageCenterRecord() {
                                Account = account
                            }
                        });
                    }
                    else if (Global.SysVersion == Global.SystemVersion.ExpertVersion)

                        switch (Global.YwPageType)
                        {
                            case Global.ExpPageType.AwaitAssign:
                                if (PagesHelper.ExpAwaitAssignContentView != null)
                                    await PagesHelper.ExpAwaitAssignContentView.LoadChatroomMembers(account);
                                break;
                            case Global.ExpPageType.AwaitHandle:
                                if (PagesHelper.ExpAwaitHandleContentView != null)
                                    await PagesHelper.ExpAwaitHandleContentView.LoadChatroomMembers(account);
                                break;
                            case Global.ExpPageType.AwaitFinish:
                                if (PagesHelper.ExpAwaitFinishContentView != null)
                                    await PagesHelper.ExpAwaitFinishContentView.LoadChatroomMembers(account);
                                break;
                            case Global.ExpPageType.History:
                                if (PagesHelper.ExpHistoryContentView != null)
                                    await PagesHelper.ExpHistoryContentView.LoadChatroomMembers(account);
                                break;
                            case Global.ExpPageType.AwaitTaken:
                                if (PagesHelper.ExpAwaitTakenContentView != null)
                                    await PagesHelper.ExpAwaitTakenContentView.LoadChatroomMembers(account);
                                break;
                            case Global.ExpPageType.FirstPage:
                                break;
                            case Global.ExpPageType.FindExpert:
                                break;
                            case Global.ExpPageType.ShortWorkFlow:
                                break;
                        }

                    return true;
                }
                else if (bitType == "2")
                {
                    // Reloads members only when the expert version is on the short-workflow page.
                    if (Global.SysVersion == Global.SystemVersion.ExpertVersion && Global.YwPageType == Global.ExpPageType.ShortWorkFlow)
                        await PagesHelper.ExpShortWorkflowContentView.LoadChatroomMembers(account);
                    return true;
                }
                else if (bitType == "4")
                {
                    // Biztypes 4 and 5 pass room, operation and member list to the circle event's
                    // subscribers; with none, nothing happens but the notice still counts as
                    // handled.
                    if (RCircleAddMemberEvent != null)
                        RCircleAddMemberEvent(account, optType, memberAccounts.ToList());
                    return true;
                }
                else if (bitType == "5")
                {
                    if (ProjectCircleAddMemberEvent != null)
                        ProjectCircleAddMemberEvent(account, optType, memberAccounts.ToList());
                    return true;
                }

                else if (bitType == "6")
                    return true;

                // Biztype 6 has already returned with no action; all remaining biztypes, empty
                // included, build this text. Each member name gets a trailing comma and the last
                // comma is dropped: owner "X" with members "A" and "B" gives "X邀请A,B沟通讨论", and no
                // memberJID segment gives "X邀请沟通讨论".
                string contentStr = ownerName + "邀请";
                int index;
                for (index = 0; index < memberAccounts.Count(); index++)
                {
                    var tmpName = await AddressbookManager.Call.QueryPersonsName(memberAccounts[index]);
                    string nameStr = tmpName;
                    contentStr += nameStr;
                    contentStr += ",";
                }
                if (contentStr.Last() == ',')
                {
                    contentStr = contentStr.Substring(0, contentStr.Length - 1);
                }
                contentStr += "沟通讨论";
                md.MessageContent = contentStr;

                // A room with no stored name is named after the owner and first member, e.g.
                // "X@A"; an empty first member or looked-up name leaves it unset.
                if (string.IsNullOrEmpty(mcr.Name) && memberAccounts.Length > 0 && !string.IsNullOrEmpty(memberAccounts[0]))
                {
                    var firstPersonName = await AddressbookManager.Call.QueryPersonsName(memberAccounts[0]);
                    string keywordName = firstPersonName;
                    if (!string.IsNullOrEmpty(keywordName))
                    {
                        mcr.Name = ownerName + "@" + keywordName;
                    }
                }
                mcr.LastMessage = md.MessageContent;
                mcr.CreateTime = md.SenderTime;
                mcr.DisplayTime = md.SenderTime;
                // By default a new notice counts as one unread message and is force-updated in
                // storage.
                mcr.AccountType = 1;
                mcr.QuestionState = 0;
                mcr.UnReadCount = 1;
                bool isForceUpdate = true;
                // If the find-expert page is showing this very room, the notice counts as read,
                // storage is not forced, and the members reload at once.
                if (Global.YwPageType == Global.ExpPageType.FindExpert)
                {
                    if (PagesHelper.ExpFindExpertContentView.CurrentAccount == account)
                    {
                        mcr.UnReadCount = 0;
                        isForceUpdate = false;
                        await PagesHelper.ExpFindExpertContentView.LoadChatroomMembers(account);
                    }
                }
                // The record reaches the find-expert list before the database write that uses the
                // force flag chosen above.
                await PagesHelper.ExpFindExpertItemsView.AddNewMessageRecord(mcr);
                await Global.SQLiteClient.UpdateMessageCenterRecord(mcr, isForceUpdate);
                return true;
            }
            // Messages without the chatroom marker or a biztype segment are not handled here.
            return false;
        }
        #endregion
    }


}
