/*
 * Conversation list for finding experts. MessageRecords, bound as the list source, is filled by
 * InitMessage. AddNewMessageRecord, UpdateMessageRecordUnRead and RemoveMessageRecord change it.
 * Each queues its change on the dispatcher and returns true at once, so the result does not mean
 * the change has happened. Selecting a row switches ExpFindExpertContentView to that record's
 * account. UnInit clears the list directly.
 */
using DaldaNex.Helper;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 聊聊找专家会话列表：选中一项时右侧 ExpFindExpertContentView 切换到该会话
    /// </summary>
    public partial class ExpFindExpertItemsView : Page
    {
        /// <summary>
        /// Rows are matched by Account throughout this page.
        /// </summary>
        public ObservableCollection<MessageCenterRecord> MessageRecords = new ObservableCollection<MessageCenterRecord>();

        public ExpFindExpertItemsView()
        {
            this.InitializeComponent();
            this.list.ItemsSource = this.MessageRecords;
        }

        /// <summary>
        /// 登录后加载专家群组记录
        /// </summary>
        public async Task InitMessage()
        {
            try
            {
                var records = await Global.HttpClient.GetExpertRecoardInfo(ConfigManager.CurrentUserName);
                // The bound collection is changed only on the dispatcher, after the records have
                // arrived.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    lock (this.MessageRecords)
                    {
                        this.MessageRecords.Clear();
                        // A null result leaves the list empty.
                        if (records != null)
                        {
                            foreach (var record in records)
                            {
                                this.MessageRecords.Add(record);
                            }
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                Global.Log.Error("load expert group records failed,the reason is:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// 新消息的会话移到列表最上面，已有会话保留未读数
        /// </summary>
        public async Task<bool> AddNewMessageRecord(MessageCenterRecord record)
        {
            // A null record, or one without an account, is ignored but still returns true.
            if (record == null || string.IsNullOrEmpty(record.Account))
                return true;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                lock (this.MessageRecords)
                {
                    var item = this.MessageRecords.FirstOrDefault(d => d.Account == record.Account);
                    if (item != null)
                    {
                        // The new record carries over the old row's unread count. For example, an
                        // old row with 3 unread plus a new record with 1 gives a row with 4 at the
                        // top.
                        record.UnReadCount += item.UnReadCount;
                        this.MessageRecords.Remove(item);
                    }
                    this.MessageRecords.Insert(0, record);
                }
            }));
            return true;
        }

        public async Task<bool> UpdateMessageRecordUnRead(string account, int count = 0)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var item = this.MessageRecords.FirstOrDefault(d => d.Account == account);
                if (item != null)
                {
                    // A count of 0 resets the unread count. Any other count is added; for example,
                    // 2 plus 1 gives 3. An unknown account is ignored.
                    item.UnReadCount = count == 0 ? 0 : item.UnReadCount + count;
                }
            }));
            return true;
        }

        public async Task<bool> RemoveMessageRecord(string account)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                lock (this.MessageRecords)
                {
                    var item = this.MessageRecords.FirstOrDefault(d => d.Account == account);
                    if (item != null)
                    {
                        this.MessageRecords.Remove(item);
                    }
                }
            }));
            return true;
        }

        public void set_selected_item(int index)
        {
            // Setting the index raises list_SelectionChanged, which switches the content view; an
            // index of -1 yields no item and does nothing.
            list.SelectedIndex = index;
        }

        /// <summary>
        /// 退出登录时清空列表
        /// </summary>
        public async Task UnInit()
        {
            MessageRecords.Clear();
        }

        private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var record = this.list.SelectedItem as MessageCenterRecord;
            if (record == null)
                return;
            // Passes true for the second argument only when AccountType equals 1.
            PagesHelper.ExpFindExpertContentView.SwitchUser(record.Account, record.AccountType == 1, record.EnterCode);
        }
    }
}
