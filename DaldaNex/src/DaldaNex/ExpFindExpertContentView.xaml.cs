/*
 * Switches the page to a conversation with an expert chatroom or a single person, loads that
 * conversation's members and messages, and updates the delivery state of outgoing messages.
 * SwitchUser resets the page and fills the question member list. A background task then loads
 * expert details for chatrooms, the 50 newest history messages, personal info and the
 * message-center record, reports a first click, and closes the loading indicator. Background work
 * changes bound collections through Dispatcher.BeginInvoke. ExpSendMessageStatus changes one
 * message while holding a lock on MessageList.
 */
using agsXMPP;
using agsXMPP.protocol.client;
using DaldaNex.BaseClass;
using DaldaNex.Helper;
using DaldaNex.ViewModels;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace DaldaNex
{
    public partial class ExpFindExpertContentView : Page, System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Adds a member only if QuestionMemberList has no entry with this mobile, looks the name
        /// up asynchronously, and then adds it on the dispatcher. SwitchUser does not await its two
        /// calls, so the order of the two members depends on which name query finishes first.
        /// </summary>
        private async void question_member_list_add(string account, bool check_state)
        {
            QuestionMember questionMember = null;
            try
            {
                // Any exception during the search counts as no match, so a new member is created
                // and added.
                questionMember = this.QuestionMemberList.FirstOrDefault(p => p.Mobile == account);
            }
            catch (Exception)
            {
                questionMember = null;
            }
            if (questionMember != null)
            {
                return;
            }
            questionMember = new QuestionMember();
            questionMember.Mobile = account;
            questionMember.Name = await AddressbookManager.Call.QueryPersonsName(account);
            questionMember.QuestionChecked = check_state;
            // The add and the recount run in one dispatcher callback, so MemberCount matches the
            // list the view shows.
            this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
            {
                this.QuestionMemberList.Add(questionMember);
                this.MemberCount = this.QuestionMemberList.Count;
            }));
        }

        /// <summary>
        /// This chatroom overload has no duplicate check and adds directly, so it must run on the
        /// UI thread. The mobile is the JID's part before '@': "alice@host" gives "alice". A JID
        /// with no '@' makes IndexOf return -1, and Substring then throws.
        /// </summary>
        private async void question_member_list_add(ChatroomMemberInfo member_info, bool check_state)
        {
            QuestionMember questionMember = null;
            questionMember = new QuestionMember();
            questionMember.Mobile = member_info.UserJID.Substring(0, member_info.UserJID.IndexOf("@"));
            questionMember.Name = member_info.Nick;
            questionMember.QuestionChecked = check_state;
            this.QuestionMemberList.Add(questionMember);
            this.MemberCount = this.QuestionMemberList.Count;
        }

        /// <summary>
        /// Returns false for a null account or when an exception is thrown before the background
        /// task starts. It returns true when the account is already current or once loading has
        /// been started, without waiting for loading to finish.
        /// </summary>
        public async Task<bool> SwitchUser(string account, bool isChatroom, string entercode)
        {
            if (account == null)
            {
                return false;
            }
            try
            {
                // Selecting the current conversation again changes nothing.
                if (this.CurrentAccount == account)
                {
                    return true;
                }
                this.IsAdmin = false;
                this.isInited = false;
                this.IsServiceAccount = false;
                this.contentList.ItemsSource = this.MessageList;
                // Takes the expert record from the list that belongs to the active page type. If
                // no record has this account, expert stays null.
                if (Global.ExpPageType.History != Global.YwPageType)
                {
                    this.expert = PagesHelper.ExpFindExpertItemsView.MessageRecords.FirstOrDefault(p => p.Account == account);
                }
                else
                {
                    this.expert = PagesHelper.ExpHistoryItemsView.MessageCenterList.FirstOrDefault(p => p.Account == account);
                }
                if (this.CurrentAccount != account)
                {
                    // The loading indicator shown here is closed in the finally block of the
                    // background task below.
                    LoadingWindViewModel.Call.ShowLoading();
                    this.IsChatroom = isChatroom;
                    this.set_sms_send_mode(false);
                    this.input.Text = "";
                    this.MessageRichTextBox.Document.Blocks.Clear();
                    this.ExpressionList.ItemsSource = ExpressionsHelper.Expressions;
                    this.MessageList.Clear();
                    // CurrentAccount must be set before loading starts, because LoadHistoryMessage
                    // and LoadPersonalInfo read it rather than the parameter.
                    this.CurrentAccount = account;
                    this.CurrentEnterCode = entercode;
                    if (this.IsChatroom)
                    {
                        // For a chatroom, the header comes from the expert record, and
                        // OnChatroomSelected runs on the thread pool.
                        this.UIcomment(this.expert);
                        Task.Factory.StartNew(new Action(this.OnChatroomSelected));
                    }
                    else
                    {
                        // For a one-to-one chat, the list holds the other party checked and the
                        // current user unchecked, and the mark, cy and bj buttons are hidden.
                        this.QuestionMemberList.Clear();
                        this.question_member_list_add(this.CurrentAccount, true);
                        this.question_member_list_add(ConfigManager.CurrentUserName, false);
                        this.markBtn.Visibility = Visibility.Collapsed;
                        this.cyBtn.Visibility = Visibility.Collapsed;
                        this.bjBtn.Visibility = Visibility.Collapsed;
                        this.question_name.Text = await AddressbookManager.Call.QueryPersonsName(account);
                        this.position.Text = "";
                        this.startTime.Text = "";
                        this.online_people.Text = "";
                    }
                    // StartNew with an async lambda is not awaited, so the steps below run after
                    // SwitchUser has already returned.
                    Task.Factory.StartNew(async () =>
                    {
                        try
                        {
                        string groupID = string.Empty;
                        if (account.IndexOf('@') > 0)
                        {
                            groupID = account.Substring(0, account.IndexOf('@'));
                        }
                        if (this.IsChatroom && !string.IsNullOrEmpty(groupID))
                        {
                            await this.LoadExpertDetail(groupID);
                            this.LoadHistoryFlow(account);
                        }
                        // If the expert record has no last message yet, the newest loaded message
                        // is saved back as its last message.
                        bool forceLoadLastMessagePic = false;
                        if (String.IsNullOrEmpty(this.expert.LastMessage))
                        {
                            forceLoadLastMessagePic = true;
                        }

                        await this.LoadHistoryMessage(50, forceLoadLastMessagePic);
                        await this.LoadPersonalInfo(this.CurrentAccount);
                        await this.UpdateMessageCenterRecord(account);

                        // 上报第一次点击专家事件
                        await report_first_click_event(account, ConfigManager.CurrentUserName);
                        }
                        catch (Exception ex)
                        {
                            Global.Log.Error("切换用户：" + ex.Message);
                        }
                        finally
                        {
                            LoadingWindViewModel.Call.CloseLoading();
                        }
                    });
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Reports at most once per account while the report succeeds. The SQLite flag is set to
        /// "1" only when the server returns true, so a failed report is sent again on a later
        /// switch. All exceptions are ignored.
        /// </summary>
        private async Task report_first_click_event(string account, string phone)
        {
            try
            {
                string temp = Global.SQLiteClient.GetChatRoomClickRecord(account);
                if ("1" != temp)
                {
                    bool isClick = await Global.HttpClient.ReportFirstClickEvent(phone, "2", account);
                    if (isClick)
                    {
                        Global.SQLiteClient.UpdateChatRoomClickRecord(account, "1");
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #region 获取成员与消息信息

        /// <summary>
        /// Has no await, so the detail request runs synchronously on the caller's thread.
        /// ShowExpertDetail is then queued on the dispatcher to read the stored detail.
        /// </summary>
        private async Task LoadExpertDetail(string GroupID)
        {
            try
            {
                this.detail = Global.HttpClient.GetExpertDetail(GroupID);
                this.Dispatcher.BeginInvoke(new ThreadDelegate(this.ShowExpertDetail));
            }
            catch (Exception ex)
            {
                Global.Log.Error("专家详情：" + ex.Message);
            }
        }

        /// <summary>
        /// Returns true once messages are queued for display and false on any exception. Older chat
        /// records are also queried only on the History page, when the question state is not 2.
        /// </summary>
        public async Task<bool> LoadHistoryMessage(int count, bool NeedSavelastMessage = false)
        {
            try
            {
                List<MessageData> messages = new List<MessageData>();
                var list = Global.SQLiteClient.GetChatMessageRecord(this.CurrentAccount);

                var needQueryChatRecord = false;

                if (Global.ExpPageType.History == Global.YwPageType &&
                    expert.QuestionState != 2)
                {
                    needQueryChatRecord = true;
                }

                var arg = await MessageHelper.GetGroupchatMessages(this.CurrentAccount, 0, count, needQueryChatRecord);
                messages = arg.Messages;
                this.TotalCount = arg.TotalCount;
                // More can be loaded when the total is larger than the number requested: a total
                // of 120 with count 50 gives true.
                this.CanLoadMore = this.TotalCount > count;

                if (messages.Count > 0)
                {
                    // Each message is inserted at index 0, from the last one back to the first, so
                    // the view keeps the fetched order: [a,b,c] is inserted as c, then b, then a,
                    // giving [a,b,c]. BeginInvoke callbacks run in the order they were queued.
                    for (int i = messages.Count - 1; i >= 0; i--)
                    {
                        var msg = messages[i];
                        msg.IsChatroom = this.IsChatroom;
                        this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
                        {
                            this.MessageList.Insert(0, msg);
                        }));
                    }
                    if (NeedSavelastMessage)
                    {
                        // The last element of the fetched list is taken as the newest message.
                        this.expert.LastMessage = messages[messages.Count - 1].MessageContent;
                        if (Global.ExpPageType.History == Global.YwPageType)
                        {
                            // On the History page, the matching message-center entry and the
                            // history table are updated. Otherwise only the message-center table
                            // is updated.
                            PagesHelper.ExpHistoryItemsView.MessageCenterList.FirstOrDefault(p => p.Account == this.expert.Account).LastMessage = messages[messages.Count - 1].MessageContent;

                            Global.SQLiteClient.UpdateHistoryMessageCenterRecordByAccount(this.expert);
                        }
                        else
                        {
                            Global.SQLiteClient.UpdateMessageCenterRecord(this.expert, false);
                        }
                    }
                }
                // Set once the inserts are queued, which can be before the dispatcher has run
                // them.
                this.isInited = true;
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }

        public async Task<bool> LoadHistoryFlow(string account)
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false only when the message is already HasRead. A missing message or an incoming
        /// one returns true.
        /// </summary>
        private bool ExpSendMessageStatus(string ID, MessageData.SendStatus Status, string desc, string sendTime = "")
        {
            bool ret = true;
            // Locks on MessageList itself, so other code that locks the same list cannot run this
            // update at the same time.
            lock (this.MessageList)
            {
                MessageData msg = null;
                try
                {
                    msg = this.MessageList.FirstOrDefault(d1 => d1.ID.Equals(ID));
                }
                catch (Exception)
                {
                    msg = null;
                }
                if (msg != null)
                {
                    if (msg.Direction == MessageData.SendDirection.Incoming)
                    {
                        return true;
                    }

                    // The send time is updated even when the status is not, so a message that is
                    // already read still gets the new time.
                    if (!String.IsNullOrEmpty(sendTime)) {
                        msg.SenderTime = sendTime;
                    }

                    // HasRead is final: a later status such as Sent never replaces it.
                    if (msg.Status != MessageData.SendStatus.HasRead)
                    {
                        msg.Status = Status;
                        msg.StatusDescribe = desc;
                    }
                    else
                    {
                        ret = false;
                    }
                }
            }
            return ret;
        }

        #endregion
    }
}
