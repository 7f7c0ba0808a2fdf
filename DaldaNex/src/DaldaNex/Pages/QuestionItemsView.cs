/*
 * Holds the shared part of the question list pages: it loads records from a derived page's
 * LoadRecords into MessageCenterList and keeps that list up to date as messages add, replace,
 * remove or count unread records. Changes are queued to the UI thread through the Dispatcher, and
 * most methods return true without waiting for the change to run. Selecting an item while the page
 * is visible resets its unread count and shows the record through ShowRecord.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using DaldaNex.Helper;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 问题列表页（待接单、待处理、历史；提问端已办结）的共同部分：从服务器取列表，按消息增删改记录，
    /// 未读数，选中的问题在右侧详情页显示。派生页的 XAML 给出 list，绑定 MessageCenterList
    /// </summary>
    public class QuestionItemsView : Page
    {
        public ObservableCollection<MessageCenterRecord> MessageCenterList { get; private set; }

        public QuestionItemsView()
        {
            MessageCenterList = new ObservableCollection<MessageCenterRecord>();
            this.DataContext = this;
        }

        /// <summary>
        /// 派生页从服务器取列表；失败时为 null，列表保持原样
        /// </summary>
        protected virtual async Task<List<MessageCenterRecord>> LoadRecords()
        {
            // The base page has no source of its own, so InitMessage leaves its list unchanged.
            return null;
        }

        /// <summary>
        /// 登录后和刷新时加载列表
        /// </summary>
        public async Task InitMessage()
        {
            List<MessageCenterRecord> records = await LoadRecords();
            if (records == null)
                return;
            // The whole list is replaced on the UI thread, and only after a successful load.
            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                MessageCenterList.Clear();
                foreach (MessageCenterRecord record in records)
                {
                    MessageCenterList.Add(record);
                }
            }));
        }

        public async Task UnInit()
        {
            MessageCenterList.Clear();
        }

        /// <summary>
        /// 新记录按到达时间插入；已有的同一问题被替换，保留未读数
        /// </summary>
        public async Task<bool> AddNewMessageRecord(MessageCenterRecord record)
        {
            // Records without a question ID are ignored, but the method still reports true.
            if (record == null || string.IsNullOrEmpty(record.QuestionId))
                return true;
            // Not awaited, so the method returns before the insertion has taken place.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                MessageCenterRecord item = MessageCenterList.FirstOrDefault(d => d.QuestionId == record.QuestionId);
                if (item != null)
                {
                    // The replacement keeps the old unread count. The old item is removed before
                    // the insert position is computed, so the position does not count it.
                    record.UnReadCount = item.UnReadCount;
                    MessageCenterList.Remove(item);
                }
                MessageCenterList.Insert(ViewsHelper.GetInsertIndexOrderbyArriveTime(MessageCenterList, record), record);
            }));
            return true;
        }

        public async Task<bool> RemoveMessageRecord(string questionId)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                MessageCenterRecord item = MessageCenterList.FirstOrDefault(d => d.QuestionId == questionId);
                if (item != null)
                {
                    MessageCenterList.Remove(item);
                }
            }));
            return true;
        }

        public MessageCenterRecord GetMessageRecord(string questionId)
        {
            if (string.IsNullOrEmpty(questionId))
                return null;
            return MessageCenterList.FirstOrDefault(d => d.QuestionId == questionId);
        }

        /// <summary>
        /// count 为 0 时清零；否则加到未读数上，正在显示的（选中的）问题除外
        /// </summary>
        public async Task<bool> UpdateMessageRecordUnRead(string account, int count = 0)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Matches on the group account rather than the question ID.
                MessageCenterRecord item = MessageCenterList.FirstOrDefault(d => d.Account == account);
                if (item == null)
                    return;
                // For example, count 3 on an unselected item holding 2 gives 5; on the selected
                // item the count stays 2, because it is already being viewed; count 0 sets it to
                // 0.
                if (count == 0)
                    item.UnReadCount = 0;
                else if (item != ((ListBox)FindName("list")).SelectedItem)
                    item.UnReadCount += count;
            }));
            return true;
        }

        public bool SetQuestionHurryState(string questionId, bool hurry)
        {
            MessageCenterRecord item = GetMessageRecord(questionId);
            if (item != null)
            {
                item.QuestionHurry = hurry;
            }
            return true;
        }

        /// <summary>
        /// Setting SelectedIndex raises list_SelectionChanged, which shows the record only if the
        /// page is visible.
        /// </summary>
        public void set_selected_item(int index)
        {
            ((ListBox)FindName("list")).SelectedIndex = index;
        }

        /// <summary>
        /// 列表不在显示中时（如收到消息后改了选中项）不动右侧
        /// </summary>
        protected void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MessageCenterRecord record = ((ListBox)sender).SelectedItem as MessageCenterRecord;
            if (record == null || !IsVisible)
                return;
            // Opening a question clears its unread count before its details are shown.
            record.UnReadCount = 0;
            ShowRecord(record);
        }

        /// <summary>
        /// 选中的问题在主页右侧显示；提问端的页面另有主页
        /// </summary>
        protected virtual void ShowRecord(MessageCenterRecord record)
        {
            Global.MainPage.LoadContentViewDetailChat(record);
        }

        protected void refresh_Clicked(object sender)
        {
            // Not awaited; the list is replaced whenever the load completes.
            InitMessage();
        }
    }
}
