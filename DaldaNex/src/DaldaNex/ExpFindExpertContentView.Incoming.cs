/*
 * Handles chat-room events for the expert conversation page. RemoveMemberAsync drops departed
 * members from the shared Members collection. HandleMessageReceived records an incoming system
 * notice in the message center and in the message store, and shows it only when its room is the
 * open conversation. InsertSystemNotifyAsync adds a locally generated notice to the open
 * conversation and then stores it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

using Microsoft.Win32;

using agsXMPP;

using DaldaNex;
using DaldaNex.Helper;
using DaldaNex.BaseClass;
using System.Security.Cryptography;
using DaldaNex.ConfigControl;
using System.Windows.Threading;
using Microsoft;

namespace DaldaNex
{
    /// <summary>
    /// ExpFindExpertContentView.xaml 的交互逻辑
    /// </summary>
    public partial class ExpFindExpertContentView : Page, INotifyPropertyChanged
    {
        private async System.Threading.Tasks.Task RemoveMemberAsync(string roomjid, List<string> list)
        {
            try
            {
                // Removals apply only when the event is for the room currently open, and other
                // rooms are ignored. Members is locked once per jid. A lookup failure is treated
                // as not found, and jids that are not present are skipped.
                if (roomjid == CurrentAccount)
                {
                    foreach (string jid in list)
                    {
                        lock (Members)
                        {
                            ChatroomMemberInfo info = null;
                            try
                            {
                                var infos = Members;
                                info = infos.FirstOrDefault(d => d.UserJID == jid);
                            }
                            catch (Exception)
                            {
                                info = null;
                            }
                            if (info != null)
                            {
                                Members.Remove(info);
                            }
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                Global.Log.Error("remove chatroom member failed,the reason is:" + ee.Message.ToString());
            }
        }

        private async System.Threading.Tasks.Task HandleMessageReceived(string confno, string message, string time)
        {
            // The work is queued on the UI dispatcher so the view and its collections change on
            // the UI thread. The returned task finishes once the work is queued, not once it has
            // run.
            Dispatcher.BeginInvoke(new ThreadDelegate(async () =>
            {
                // The room jid is the conference number followed by the chat-room domain, so
                // "1001" becomes "1001" plus Global.ChatRoomDomain.
                var jid = confno + Global.ChatRoomDomain;
                string time2 = time;
                string uuid = GenerateUUid();
                var mdata = new MessageData();
                mdata.Direction = MessageData.SendDirection.Outing;
                mdata.ID = uuid;
                mdata.MessageContent = message;
                mdata.MessageType = MessageData.ClientMessageType.SystemNotify;
                mdata.SendAccount = jid;
                mdata.MemberAccount = jid;
                mdata.SenderName = DaldaNex.Helper.ConfigManager.CurrentNickName;
                mdata.SenderTime = time2;
                mdata.Status = MessageData.SendStatus.Unknown;
                // The status stays Unknown unless this page is a chat room, in which case the
                // notice is marked as received.
                if (IsChatroom)
                {
                    mdata.Status = MessageData.SendStatus.HasReceived;
                }
                mdata.StatusDescribe = "";

                MessageCenterRecord newrecord = new MessageCenterRecord
                {
                    Account = jid,
                    Name = await Global.SQLiteClient.GetChatroomName(jid),
                    LastMessage = message,
                    CreateTime = mdata.SenderTime,
                    AccountType = 1,
                    UnReadCount = 0
                };
                // A notice for another conversation counts as one unread message and sets the
                // update flag. The open conversation is recorded with zero unread.
                bool isup = false;
                if (jid != this.CurrentAccount)
                {
                    newrecord.UnReadCount = 1;
                    isup = true;
                }
                Global.SQLiteClient.UpdateMessageCenterRecord(newrecord, isup);
                if (PagesHelper.ExpFindExpertItemsView != null)
                {
                    PagesHelper.ExpFindExpertItemsView.AddNewMessageRecord(newrecord);
                }
                // The message is always stored under the room jid, but it is inserted inline and
                // scrolled to only when that room is open.
                Global.SQLiteClient.AddMessageRecord(jid, mdata);
                if (jid == this.CurrentAccount)
                {
                    this.InsertMessage(mdata, false, -1, true);
                    this.scrolltoEnd();
                }
            }));
        }

        private async System.Threading.Tasks.Task InsertSystemNotifyAsync(string message)
        {
            // The timestamp is local time in "yyyy-MM-dd HH:mm:ss" form, the same string form that
            // received notices carry.
            string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string uuid = DaldaNex.Helper.UtilityHelper.GenerateUUid();
            var mdata = new MessageData();
            mdata.Direction = MessageData.SendDirection.Incoming;
            mdata.ID = uuid;
            mdata.MessageContent = message;
            mdata.MessageType = MessageData.ClientMessageType.SystemNotify;
            mdata.SenderTime = time;
            mdata.Status = MessageData.SendStatus.Unknown;
            mdata.StatusDescribe = "";
            // The notice is shown first and then stored under CurrentAccount, so it belongs to
            // whichever conversation is open.
            this.InsertMessage(mdata, false, -1, true);
            this.scrolltoEnd();
            Global.SQLiteClient.AddMessageRecord(this.CurrentAccount, mdata);
        }
    }
}
