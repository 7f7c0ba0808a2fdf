using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DaldaNex.Helper;

namespace DaldaNex.ViewModels
{
    /// <summary>
    /// 提问端未办结问题列表（AskUnFinishItemsView 的数据）；问题消息转给 AskUnFinishContentView
    /// </summary>
    public class AskQuestionUnFinishedViewModel : ViewModelBase
    {
        private static AskQuestionUnFinishedViewModel instance;
        public static AskQuestionUnFinishedViewModel Call
        {
            // Created on first access, and its constructor subscribes to MessageNotifyEvent at
            // that point.
            get { return instance ?? (instance = new AskQuestionUnFinishedViewModel()); }
        }

        /// <summary>
        /// 服务器上的全部未办结问题；搜索时 Items 只显示其中一部分
        /// </summary>
        private List<MessageCenterRecord> allItems = new List<MessageCenterRecord>();

        private ObservableCollection<MessageCenterRecord> items = new ObservableCollection<MessageCenterRecord>();
        public ObservableCollection<MessageCenterRecord> Items
        {
            get { return items; }
            set { items = value; ReportPropertyChanged("Items"); }
        }

        private int selectedItemIndex = -1;
        public int SelectedItemIndex
        {
            get { return selectedItemIndex; }
            set { selectedItemIndex = value; ReportPropertyChanged("SelectedItemIndex"); }
        }

        public AskQuestionUnFinishedViewModel()
        {
            Global.MessageHandler.MessageNotifyEvent += OnMessageNotifyEvent;
        }

        /// <summary>
        /// 问题操作、转圈子、群成员变化的通知
        /// </summary>
        private void OnMessageNotifyEvent(object sender, QuestionEventArgs e)
        {
            if (e.Type != EventType.AskUnFinishedView)
                return;
            // Items and the views are changed on the dispatcher rather than on the thread that
            // raised the event.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (e.Description == "LoadMembers")
                {
                    PagesHelper.AskUnFinishContentView.LoadChatroomMembers(e.MessageRecord.Account);
                }
                else if (e.OperateType == "7" || e.OperateType == "9")
                {
                    // Operate types "7" and "9" move only this question to the finished list. Any
                    // other operation fetches the whole list again.
                    UpdateRecordList(e.MessageRecord.QuestionId);
                }
                else
                {
                    RefreshItems();
                }
            }));
        }

        /// <summary>
        /// 从服务器重新取未办结问题（状态不大于 DeskTopQueryStatusIndex.leave，按 qry_type "1" 查询），
        /// 保持原来选中的位置；结束时报告 StopRefresh
        /// </summary>
        public async void RefreshItems()
        {
            List<MessageCenterRecord> list = await Global.HttpClient.YwSyncQuestionList(ConfigManager.CurrentUserName, "0");
            // When the fetch returns null, both lists stay as they were, and StopRefresh is still
            // raised.
            if (list != null)
            {
                // The old index is kept while it is still in range. Otherwise it becomes the first
                // item, or -1 when the list is empty. For example, index 4 with 3 items becomes 0.
                int index = SelectedItemIndex;
                allItems = list;
                Items = new ObservableCollection<MessageCenterRecord>(allItems);
                SelectedItemIndex = index >= 0 && index < Items.Count ? index : (Items.Count > 0 ? 0 : -1);
            }
            ReportPropertyChanged("StopRefresh");
        }

        /// <summary>
        /// 按时间段和内容搜索（在已取到的问题中）
        /// </summary>
        public void SearchRecordItems(string value, string sTime, string eTime)
        {
            // Null text becomes empty. Every string contains the empty string, so then only the
            // time range filters.
            value = value ?? string.Empty;
            // DisplayTime is compared as a string, so sTime and eTime must use its exact format
            // and padding for the range to hold. The search filters allItems only, and the next
            // refresh replaces the result.
            Items = new ObservableCollection<MessageCenterRecord>(allItems.Where(it =>
                string.Compare(it.DisplayTime, sTime) >= 0 && string.Compare(it.DisplayTime, eTime) <= 0
                && ((it.LastMessage ?? "").Contains(value) || (it.YwQuestionName ?? "").Contains(value))));
            SelectedItemIndex = Items.Count > 0 ? 0 : -1;
        }

        /// <summary>
        /// 问题已办结（结案、撤单或商机完成）：移出未办结，放入已办结
        /// </summary>
        public void UpdateRecordList(string questionId)
        {
            MessageCenterRecord record = allItems.FirstOrDefault(it => it.QuestionId == questionId);
            if (record == null)
                return;
            // The record is removed from both lists, so it stays gone when a search later rebuilds
            // Items from allItems.
            allItems.Remove(record);
            Items.Remove(record);
            PagesHelper.AskFinishedItemsView.AddNewMessageRecord(record);
            // The selection moves to the first item only when the removed question is the one on
            // display.
            if (PagesHelper.AskUnFinishContentView.Questionid == questionId)
            {
                SelectedItemIndex = Items.Count > 0 ? 0 : -1;
            }
        }

        /// <summary>
        /// 问题转成的商机圈的未读数
        /// </summary>
        public void UpdateAskQuestionBusinessItemUnread(string questionId, int unreadCount)
        {
            MessageCenterRecord record = allItems.FirstOrDefault(it => it.QuestionId == questionId);
            if (record != null)
            {
                record.UnReadCount = unreadCount;
            }
        }

        /// <summary>
        /// count 为 0 时清零；否则加到未读数上，正在显示的问题除外
        /// </summary>
        public void UpdateMessageRecordUnRead(string account, int count)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                MessageCenterRecord record = allItems.FirstOrDefault(it => it.Account == account);
                if (record == null)
                    return;
                // The open conversation's count is never increased, because it is being read. A
                // count of 0 resets it for every account.
                if (count == 0)
                    record.UnReadCount = 0;
                else if (account != PagesHelper.AskUnFinishContentView.CurrentAccount)
                    record.UnReadCount += count;
            }));
        }

        public void InsertChatMessage(string account, string to, MessageData data)
        {
            string current = PagesHelper.AskUnFinishContentView.CurrentAccount;
            // A message is shown only when it belongs to the open question and either comes from
            // the open account or was sent by the current user to it.
            if ((account == current || (to == current && account == ConfigManager.CurrentUserName))
                && PagesHelper.AskUnFinishContentView.Questionid == data.QuestionId)
            {
                PagesHelper.AskUnFinishContentView.InsertMessage(data, false);
            }
        }

        public void UpdateSendStatus(string account, string id, MessageData.SendStatus status, string desc, string sendTime)
        {
            PagesHelper.AskUnFinishContentView.UpdateSendStatus(account, id, status, desc, sendTime);
        }

        /// <summary>
        /// 上传完的图片等由 MessageHelper.SendMessage 转到这里发出
        /// </summary>
        public void SendMessageData(string id, string content)
        {
            PagesHelper.AskUnFinishContentView.Dispatcher.BeginInvoke(new Action(() =>
                PagesHelper.AskUnFinishContentView.SendMessageData(id, content)));
        }
    }
}
