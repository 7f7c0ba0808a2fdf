using DaldaNex.Helper;
using DaldaNex.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DaldaNex.BaseClass;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;

namespace DaldaNex.Pages
{
    /// <summary>
    /// ExpAwaitFinishItemsView.xaml 的交互逻辑
    /// </summary>
    public partial class ExpAwaitFinishItemsView : Page
    {
        private bool IsredBtnOpen = false;
        private bool IsreadBtnOpen = false;
        private bool IsmarkBtnOpen = false;
        private bool IsurgetBtnOpen = false;
        private bool IschatOpen = false;
        private bool isCondition = false;
        private bool IsallSelected = false;

        private int refreshButtonCount = 0;
        DispatcherTimer refresh_timer = new DispatcherTimer();
        DispatcherTimer checkTimeoutItemTimer = new DispatcherTimer();

        private bool IssearchOpen = false;
        private bool Issearch = false;//查询模式（区分History分类按钮以及查询所展示数据）

        public ObservableCollection<MessageCenterRecord> MessageCenterList = new ObservableCollection<MessageCenterRecord>();
        public ObservableCollection<MessageCenterRecord> SelectMessageCenterList = new ObservableCollection<MessageCenterRecord>();//用于记录选取时间段的消息记录

        private ObservableCollection<MessageCenterRecord> QuestionList = new ObservableCollection<MessageCenterRecord>();

        public ExpAwaitFinishItemsView()
        {
            this.InitializeComponent();

            this.Loaded += Self_Loaded;
            this.Unloaded += Self_Unloaded;
        }
        /// <summary>
        /// Self_Loaded subscribes the timer handlers again each time the page is loaded.
        /// Unsubscribing here keeps a later reload from adding a second handler to each timer.
        /// </summary>
        private void Self_Unloaded(object sender, RoutedEventArgs e)
        {
            refresh_timer.Stop();
            refresh_timer.Tick -= RefreshButtonAnimationTimer;
            checkTimeoutItemTimer.Stop();;
            checkTimeoutItemTimer.Tick -= checkTimeoutItemTimer_Callback;
        }
        private void Self_Loaded(object sender, RoutedEventArgs e)
        {
            list.ItemsSource = MessageCenterList;
            isCondition = false;
            // The date range defaults to the last month up to today.
            sDatePicker.SelectedDate = DateTime.Now.Date.AddMonths(-1);
            eDatePicker.SelectedDate = DateTime.Now.Date;

            // Passing null resets every filter flag and shows every normal button.
            SetButtonsVisibility(null);

            refresh_timer.Interval = TimeSpan.FromMilliseconds(100);
            refresh_timer.Tick += RefreshButtonAnimationTimer;

            ReloadQuestionList();

            //定时计时
            checkTimeoutItemTimer.Interval = TimeSpan.FromMinutes(10);
            checkTimeoutItemTimer.Tick += checkTimeoutItemTimer_Callback;
            checkTimeoutItemTimer.Start();
        }

        /// <summary>
        /// 卸载
        /// </summary>
        public async Task UnInit()
        {
            // Clearing all three lists drops both the filtered and the search views together with
            // the main list.
            try
            {
                MessageCenterList.Clear();
                QuestionList.Clear();
                SelectMessageCenterList.Clear();
            }
            catch (Exception ex)
            { }

            return;
        }

        /// <summary>
        /// 登录后初始化消息框
        /// </summary>
        public async Task InitMessage()
        {
            this.SyncQuestionList();
        }

        /// <summary>
        /// 同步待结案问题列表
        /// </summary>
        /// <returns></returns>
        private async Task SyncQuestionList()
        {
            try
            {
                var q_list = await Global.HttpClient.YwSyncWaitCloseQuestionList(ConfigManager.CurrentUserName, "1", "10000");
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // A null result is treated as an interface failure. The existing list is
                        // left as it was and the user is told.
                        if (q_list != null)
                        {
                            RemoveOldItems(q_list);
                            AddNewItems(q_list);

                            this.UpdateUnreadCount(this.MessageCenterList);
                            Global.MainPage.UpdateAwaitFinishItemsCount(this.MessageCenterList.Count);
                        }
                        else
                        {
                            MyMessageBox.Show("同步待结案列表接口异常，请联系系统管理员解决。", "", "");
                        }
                    }));
            }
            catch (Exception ex)
            {
                Global.Log.Error("sync_question_list failed,the reason is:" + ex.Message.ToString());
                MyMessageBox.Show("同步待结案列表接口异常，请联系系统管理员解决。", "", "");
            }
        }

        private void RemoveOldItems(List<MessageCenterRecord> q_list)
        {
            // This iterates a copy because removing from MessageCenterList inside its own foreach
            // would throw.
            List<MessageCenterRecord> temp_list = this.MessageCenterList.ToList();
            foreach (var record in temp_list)
            {
                UpdateContentView(record.QuestionId);
                var removeList = q_list.Where(p => p.QuestionId == record.QuestionId);
                // A record missing from the server list is no longer waiting to be closed. Its
                // local row is deleted too, so it does not come back from SQLite.
                if (!removeList.Any())
                {
                    Global.SQLiteClient.YwDeleteMessageCenterRecord(record.QuestionId);
                    this.MessageCenterList.Remove(record);
                }
            }
        }

        /// <summary>
        /// 追加同步得到的新记录
        /// </summary>
        /// <param name="q_list"></param>
        private async void AddNewItems(List<MessageCenterRecord> q_list)
        {
            this.SelectMessageCenterList.Clear();
            foreach (var record in q_list)
            {
                // SelectMessageCenterList receives every synced record, including the ones skipped
                // just below. Search mode therefore starts from the full server result.
                this.SelectMessageCenterList.Add(record);
                // Records whose QuestionSid is the current user and whose QuestionState is 1 are
                // kept out of the visible list.
                if (record.QuestionSid == ConfigManager.CurrentUserName
                    && record.QuestionState == 1) //满足条件就跳过，不需要操作
                {
                    continue;
                }
                var existRecord = this.MessageCenterList
                    .FirstOrDefault(d => d.QuestionId == record.QuestionId);
                // Records already shown are left untouched, so duplicate QuestionIds never appear
                // twice.
                if (existRecord != null)
                {
                    continue;
                }
                // The unread count comes from the local SQLite row, so counts survive a resync. A
                // question with no local row starts at 0.
                record.UnReadCount = await this.GetUnreadCount(record);

                lock(this.MessageCenterList){
                    this.MessageCenterList.Add(record);
                }

                // The SQLite write runs off the UI thread. The record is already in the list, so
                // the display does not wait for it.
                Task.Factory.StartNew(() =>
                {
                    Global.SQLiteClient.YwAddMessageCenterRecord(record);
                });
            }

            // New records need a warning level at once rather than after the next 10-minute tick.
            this.CalculateTimeoutRecordItem(this.MessageCenterList);
        }

        /// <summary>
        /// 处理数据发生变化时更新集合
        /// </summary>
        private void ReloadQuestionList()
        {
            AwaitRefreshSetting(isShow: true);
            Task.Factory.StartNew(async () =>
            {
                await this.SyncQuestionList();
                MyDelay.Waiting(3000);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    list.ItemsSource = this.MessageCenterList;//若有更新，绑定List，控件显示
                    // The previous selection is kept when it is still in range. For example, index
                    // 5 with only 3 records falls back to 0.
                    int temp = list.SelectedIndex;
                    if (temp < 0 || temp >= this.MessageCenterList.Count)
                    {
                        temp = 0;
                    }
                    this.SetLeftListSelectItem(temp);
                    this.UpdateUnreadCount(MessageCenterList);
                    Global.MainPage.UpdateAwaitFinishItemsCount(this.MessageCenterList.Count);

                    this.AwaitRefreshSetting(isShow: false);

                }));
            });
        }

        /// <summary>
        /// 更新集合新的元素
        /// </summary>
        /// <param name="record"></param>
        public async Task<bool> AddNewMessageRecord(MessageCenterRecord record)
        {
            // Records without an account or question id are ignored but still reported as success.
            if (string.IsNullOrEmpty(record.Account) || string.IsNullOrEmpty(record.QuestionId))
                return true;

            // The mark is read from SQLite before the record replaces the old one, so a question
            // keeps its mark after an update.
            record.Questionmark = Global.SQLiteClient.GetYwQuestionMark(record.QuestionId);//新增题目标记状态,在更新集合前
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() => {
                    int index = list.SelectedIndex;
                    var item = this.MessageCenterList.FirstOrDefault(d => d.QuestionId == record.QuestionId);
                    if (item != null)
                    {
                        //get the selected list
                        MessageCenterRecord rec = (MessageCenterRecord)list.SelectedItem;
                        lock (this.MessageCenterList)
                        {
                            this.MessageCenterList.Remove(item);
                        }
                        // The replacement carries over the old unread count instead of the one
                        // that arrived with it.
                        record.UnReadCount = item.UnReadCount;
                        // The right-hand view is refreshed only when it shows this same question
                        // on the AwaitFinish page.
                        if(rec != null && rec.QuestionId == record.QuestionId && Global.YwPageType == Global.ExpPageType.AwaitFinish)
                        {
                            PagesHelper.ExpAwaitFinishContentView.UpdateCurrentMessageRecord(record);
                        }
                    }
                    // The insert position follows ArriveTime, so an updated record moves to its
                    // place by arrival time rather than to the top.
                    int insertIndex = ViewsHelper.GetInsertIndexOrderbyArriveTime(this.MessageCenterList, record);
                    lock (this.MessageCenterList)
                    {
                        this.MessageCenterList.Insert(insertIndex, record);
                    }
                    // The index saved before removal is restored. This keeps the same position
                    // selected, which may now hold a different record.
                    list.SelectedIndex = index;

                    //非查询模式下，第一次获得消息记录列表，需要设置左侧列表
                    if(Global.YwPageType == Global.ExpPageType.AwaitFinish && this.MessageCenterList.Count == 1)
                    {
                        this.SetLeftListSelectItem(0);
                    }
                    this.UpdateUnreadCount(this.MessageCenterList);
                    Global.MainPage.UpdateAwaitFinishItemsCount(this.MessageCenterList.Count);

                    // A question that arrives during a search is added to the front of the search
                    // base unless it is already there.
                    if (!this.SelectMessageCenterList.Any(d => d.QuestionId == record.QuestionId))
                    {
                        this.SelectMessageCenterList.Insert(0, record);
                    }

                    if(Global.ExpPageType.AwaitFinish == Global.YwPageType)
                    {
                        this.CalculateTimeoutRecordItem(this.MessageCenterList);  
                    }
                }));
            }
            catch (Exception ex)
            {
                return false;
            }

            // This returns before the dispatched work runs. Exceptions inside it never reach the
            // catch above.
            return true;

        }

        /// <summary>
        /// 定时重新计算超时状态
        /// </summary>
        private void checkTimeoutItemTimer_Callback(object sender, EventArgs e)
        {
            if (Global.ExpPageType.AwaitFinish == Global.YwPageType)
            {
                this.CalculateTimeoutRecordItem(this.MessageCenterList);
            }
        }

        /// <summary>
        /// 更改为TimeOut类型
        /// </summary>
        /// <param name="collection"></param>
        private void CalculateTimeoutRecordItem(ObservableCollection<MessageCenterRecord> collection)
        {
            //计算是否超时，设置相应的超时样式
            var source = collection.ToList();
            // An empty list leaves nothing to mark, so the three threshold strings are not built.
            if (!source.Any())
                return;

            string overOneHour, overOneHalfHour, overTwoHour;
            overOneHour = DateTime.Now.Subtract(TimeSpan.FromHours(1)).ToString("yyyy-MM-dd HH:mm:ss");
            overOneHalfHour = DateTime.Now.Subtract(TimeSpan.FromHours(1.5)).ToString("yyyy-MM-dd HH:mm:ss");
            overTwoHour = DateTime.Now.Subtract(TimeSpan.FromHours(2)).ToString("yyyy-MM-dd HH:mm:ss");

            MessageCenterRecord haveRecord;
            foreach (var item in source)
            {
                //列表项绑定的消息记录 haveRecord，在MessageCenterList中的匹配项 
                haveRecord = collection.FirstOrDefault(it => it.QuestionId == item.QuestionId);
                if (haveRecord != null)
                {
                    //先设置为默认
                    haveRecord.WarnningLevel = 0;

                    //以最近接收时间为基础，计算是否超时,报警
                    if (string.Compare(item.ArriveTime, overTwoHour) <= 0)
                    {
                        haveRecord.WarnningLevel = 1;
                    }
                    else if (string.Compare(item.ArriveTime, overOneHalfHour) <= 0)
                    {
                        haveRecord.WarnningLevel = 2;
                    }
                    else if (string.Compare(item.ArriveTime, overOneHour) <= 0)
                    {
                        haveRecord.WarnningLevel = 3;
                    }
                }
            }
        }

        /// <summary>
        /// 按照QuestionId删除record
        /// </summary>
        /// <param name="QuestionId"></param>
        /// <returns></returns>
        public async Task<bool> RemoveMessageRecord(string QuestionId)
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        //1.防止多线程中导致修改，引起异常
                        var deletedItem = this.MessageCenterList.FirstOrDefault(d => d.QuestionId == QuestionId);
                        if (deletedItem != null)
                        {
                            int deleted_index = this.MessageCenterList.IndexOf(deletedItem); //过程删除前记录索引
                            int selected_index = this.list.SelectedIndex;
                            lock (this.MessageCenterList) //防止多线程引起异常
                            {
                                this.MessageCenterList.Remove(deletedItem);
                            }
                            this.UpdateUnreadCount(this.MessageCenterList);
                            Global.MainPage.UpdateAwaitFinishItemsCount(this.MessageCenterList.Count);

                            // 2.删除的项可能目前还在选中状态，重新选中该位置的记录
                            if (Global.YwPageType == Global.ExpPageType.AwaitFinish)
                            {
                                // When the removed record was selected, the same position is
                                // selected again. Past the end, SetLeftListSelectItem falls back
                                // to the first record.
                                if (selected_index == deleted_index)
                                {
                                    this.SetLeftListSelectItem(deleted_index);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Global.Log.Error("remove message center record failed,the reason is:" + ex.Message.ToString());
                    }
                }));

                // Every path returns true, so callers cannot detect a failed removal.
                return true;
            }
            catch (Exception ex)
            {
                Global.Log.Error("remove message center record failed,the reason is:" + ex.Message.ToString());
                return true;
            }
        }

        /// <summary>
        /// 获取记录左侧列表单条记录对应的右侧消息记录
        /// </summary>
        /// <param name="Questionid"></param>
        /// <returns></returns>
        public MessageCenterRecord GetMessageRecord(string Questionid) //record message center list view controll
        {
            if (string.IsNullOrEmpty(Questionid))
            {
                return null;
            }
            var result = this.MessageCenterList.FirstOrDefault(d => d.QuestionId == Questionid);
            return result;
        }

        /// <summary>
        /// 更新指定账号记录的未读条数，count为0时清零
        /// </summary>
        /// <param name="account"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public async Task<bool> UpdateMessageRecordUnRead(string account, int count = 0)
        {
            try
            {
                if (this.MessageCenterList.Count() <= 0)
                    return true;

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Records are matched by Account, and only the first match is changed.
                    var item = this.MessageCenterList.FirstOrDefault(d => d.Account == account);
                    if (item != null)
                    {
                        // A count of 0 always clears the unread count. A positive count is added
                        // only when the account is not the one open in the right-hand view.
                        if (count == 0)
                        {
                            item.UnReadCount = 0;
                        }
                        else if (item.Account != PagesHelper.ExpAwaitFinishContentView.CurrentAccount)
                        {
                            item.UnReadCount = item.UnReadCount + count;
                        }
                        // The new count is written to SQLite so that a later sync reads it back
                        // through GetUnreadCount.
                        Global.SQLiteClient.YwAddMessageCenterRecord(item);
                        this.UpdateUnreadCount(this.MessageCenterList);
                    }
                }));
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        #region 分类筛选按钮
        private void redBtn_Clicked_1(object sender, MouseButtonEventArgs e)
        {
            ToggleConditionFilter("redBtn", ref IsredBtnOpen, redBtn, redhBtn, d => d.QuestionHurry);
        }

        private void readBtn_Clicked_1(object sender, MouseButtonEventArgs e)
        {
            ToggleConditionFilter("readBtn", ref IsreadBtnOpen, readBtn, readhBtn, d => d.Questionread);
        }

        private void markBtn_Clicked_1(object sender, MouseButtonEventArgs e)
        {
            ToggleConditionFilter("markBtn", ref IsmarkBtnOpen, markBtn, markhBtn, d => d.Questionmark);
        }

        private void urgetBtn_Clicked_1(object sender, MouseButtonEventArgs e)
        {
            ToggleConditionFilter("urgetBtn", ref IsurgetBtnOpen, urgetBtn, urgethBtn, d => d.Questionurgent);
        }

        private void chatBtn_Clicked_1(object sender, MouseButtonEventArgs e)
        {
            ToggleConditionFilter("chatBtn", ref IschatOpen, chatBtn, chathBtn, d => d.UnReadCount > 0);
        }

        /// <summary>
        /// 按条件筛选左侧列表，再次点击恢复显示全部记录
        /// </summary>
        private void ToggleConditionFilter(string btnName, ref bool isOpen, DaldaNex.Controls.ImageButtonControl btn, DaldaNex.Controls.ImageButtonControl hBtn, Func<MessageCenterRecord, bool> condition)
        {
            try
            {
                // All other filters are reset and every button is set to its normal image first,
                // so only one filter is ever active. The flag for this button is left alone so a
                // second click can undo it.
                SetButtonsVisibility(btnName);
                if (!isOpen)
                {
                    QuestionList.Clear();
                    // In search mode the filter works on the search results, not on the full list.
                    var source = Issearch ? SelectMessageCenterList : MessageCenterList;
                    foreach (var item in source)
                    {
                        if (condition(item))
                        {
                            QuestionList.Add(item);
                        }
                    }
                    list.ItemsSource = QuestionList;
                    UpdateUnreadCount(QuestionList);
                    Global.MainPage.UpdateAwaitFinishItemsCount(QuestionList.Count);
                    // While a filter is active, the highlighted twin button is shown in place of
                    // the normal one, and both share the same click handler.
                    hBtn.Visibility = Visibility.Visible;
                    btn.Visibility = Visibility.Collapsed;
                    isOpen = true;
                    isCondition = true;
                }
                else
                {
                    // Turning a filter off rebinds the list to the unfiltered source and restores
                    // its counts.
                    var source = Issearch ? SelectMessageCenterList : MessageCenterList;
                    list.ItemsSource = source;
                    UpdateUnreadCount(source);
                    Global.MainPage.UpdateAwaitFinishItemsCount(source.Count);
                    btn.Visibility = Visibility.Visible;
                    hBtn.Visibility = Visibility.Collapsed;
                    isOpen = false;
                    isCondition = false;
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// 重置分类按钮状态，btn为当前点击的按钮
        /// </summary>
        /// <param name="btn"></param>
        private void SetButtonsVisibility(string btn)
        {
            try
            {
                if (btn != "redBtn")
                    IsredBtnOpen = false;
                if (btn != "readBtn")
                    IsreadBtnOpen = false;
                if (btn != "markBtn")
                    IsmarkBtnOpen = false;
                if (btn != "urgetBtn")
                    IsurgetBtnOpen = false;
                if (btn != "chatBtn")
                    IschatOpen = false;

                redBtn.Visibility = Visibility.Visible;
                redhBtn.Visibility = Visibility.Collapsed;
                readBtn.Visibility = Visibility.Visible;
                readhBtn.Visibility = Visibility.Collapsed;
                markBtn.Visibility = Visibility.Visible;
                markhBtn.Visibility = Visibility.Collapsed;
                urgetBtn.Visibility = Visibility.Visible;
                urgethBtn.Visibility = Visibility.Collapsed;
                chatBtn.Visibility = Visibility.Visible;
                chathBtn.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// 全选/取消全选
        /// </summary>
        /// <param name="sender"></param>
        private void allselBtn_Clicked_1(object sender)
        {
            // With an empty list the button keeps its current state and label.
            if (list.Items.Count < 1)
                return;

            if (!IsallSelected)
            {
                // Only the records in the current ItemsSource are checked, which may be a filtered
                // or search list.
                foreach (MessageCenterRecord item in list.ItemsSource)
                {
                    item.QuestionChecked = true;
                }
                allselBtn.Content = "取消";
                IsallSelected = true;
                return;
            }

            foreach (MessageCenterRecord item in list.ItemsSource)
            {
                item.QuestionChecked = false;
            }
            allselBtn.Content = "全选";
            IsallSelected = false;
        }
        #endregion

        /// <summary>
        /// 当前右侧展示的记录为该问题时，重置右侧内容视图
        /// </summary>
        /// <param name="question_id"></param>
        private void UpdateContentView(string question_id)
        {
            if (Global.YwPageType == Global.ExpPageType.AwaitFinish
                && PagesHelper.ExpAwaitFinishContentView != null
                && PagesHelper.ExpAwaitFinishContentView.Questionid == question_id)
            {
                // When the shown question is the one being synced, the right-hand view is replaced
                // by a fresh, disabled one.
                PagesHelper.ExpAwaitFinishContentView = new ExpAwaitFinishContentView();
                PagesHelper.ExpAwaitFinishContentViewDisable();
            }
        }

        /// <summary>
        /// 传入一条记录，获取记录未读条数
        /// </summary>
        /// <param name="msgRecord">左侧列表可能是集合中对象的副本</param>
        /// <returns></returns>
        private async Task<int> GetUnreadCount(MessageCenterRecord msgRecord)
        {
            var objRecord = Global.SQLiteClient.YwGetMessageCenterRecord(msgRecord.QuestionId); //从数据库获取一条记录
            int _unreadcount = (objRecord == null) ? 0 : objRecord.UnReadCount;

            return _unreadcount;
        }

        /// <summary>
        /// 找到对应的消息记录未读条数显示
        /// </summary>
        /// <param name="msgRecord"></param>
        /// <param name="msgSource"></param>
        /// <returns></returns>
        private int UnreadCount(MessageCenterRecord msgRecord, List<MessageCenterRecord> msgSource)
        {
            int _unreadcount = 0;
            // This returns 0 when the source is empty or holds no record with this QuestionId.
            if (msgSource.Count > 0)
            {
                var cur = msgSource.FirstOrDefault(d => d.QuestionId == msgRecord.QuestionId);
                if (cur != null)
                    _unreadcount = cur.UnReadCount;
            }
            return _unreadcount;
        }

        /// <summary>
        /// 选中左侧面板item后，设置其他左侧列表属性 cmd
        /// </summary>
        /// <param name="index"></param>
        public void SetSelectedItem(int index)
        {
            try
            {
                list.SelectedIndex = index;
            }
            catch (Exception ex)
            {
                //设置选中记录索引失败
            }
        }

        /// <summary>
        /// 更新未读条数角标
        /// </summary>
        /// <param name="list"></param>
        private void UpdateUnreadCount(ObservableCollection<MessageCenterRecord> list)
        {
            try
            {
                // The sum is taken on the dispatcher, so it reflects the list as it is when the
                // queued work runs.
                this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
                {
                    int unreadCount = 0;
                    foreach (MessageCenterRecord item in list)
                    {
                        unreadCount += item.UnReadCount;
                    }
                    Global.MainPage.UpdateANumNotify(unreadCount);
                }));
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// 设置消息面板左侧列表的选中索引
        /// </summary>
        /// <param name="index"></param>
        public void SetLeftListSelectItem(int index)
        {
            this.Dispatcher.BeginInvoke(new ThreadDelegate(async () =>
            {
                // With no records, a fresh disabled content view is shown so the right-hand side
                // is not left showing an old question.
                if (this.MessageCenterList.Count == 0)
                {
                    PagesHelper.ExpAwaitFinishContentView = new Pages.ExpAwaitFinishContentView();
                    PagesHelper.ExpAwaitFinishContentViewDisable();
                    Global.MainPage.ContentFrame.Navigate(PagesHelper.ExpAwaitFinishContentView);
                    return;
                }
                // An index past the end selects the first record instead.
                if (this.MessageCenterList.Count - 1 >= index)
                {

                    this.list.SelectedItem = this.MessageCenterList[index];
                    PagesHelper.ExpAwaitFinishContentViewEable();
                    Global.MainPage.ContentFrame.Navigate(PagesHelper.ExpAwaitFinishContentView);
                    await PagesHelper.ExpAwaitFinishContentView.ChangeChatAccount(this.MessageCenterList[index]);
                }
                else
                {
                    this.list.SelectedItem = this.MessageCenterList[0];
                    PagesHelper.ExpAwaitFinishContentViewEable();
                    Global.MainPage.ContentFrame.Navigate(PagesHelper.ExpAwaitFinishContentView);
                    await PagesHelper.ExpAwaitFinishContentView.ChangeChatAccount(this.MessageCenterList[0]);
                }
            }));
        }

        /// <summary>
        /// 选中的问题在主页右侧显示；列表不在显示中时（如收到消息后改了选中项）不动右侧
        /// </summary>
        private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MessageCenterRecord record = list.SelectedItem as MessageCenterRecord;
            if (record != null && list.IsVisible)
            {
                Global.MainPage.LoadContentViewDetailChat(record);
            }
        }

        /// <summary>
        /// 左侧记录刷新类按钮click
        /// </summary>
        /// <param name="sender"></param>
        private void refresh_Clicked(object sender)
        {
            this.ReloadQuestionList();
        }

        /// <summary>
        /// 刷新按钮图片转动与用户锁定交互需求
        /// </summary>
        /// <param name="isShow"></param>
        private void AwaitRefreshSetting(bool isShow)
        {
            if (isShow)
            {
                this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
                {
                    // The animation counter restarts from 0 each time loading starts or ends.
                    refreshButtonCount = 0;

                    //刷新按钮已隐藏时才切换回刷新按钮
                    if (refresh.Visibility == Visibility.Collapsed)
                    {
                        IB_Cancle.Visibility = Visibility.Collapsed;
                        refresh.Visibility = Visibility.Visible;
                    }
                }));
                this.refresh_timer.Start();
                LoadingWindViewModel.Call.ShowLoading();
            }
            else
            {
                this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
                {
                    refreshButtonCount = 0;
                    // After the counter is reset, -1 is passed once loading ends.
                    refresh.ImageSource = ViewsHelper.GetAnimationImage(-1);

                }));
                this.refresh_timer.Stop();
                LoadingWindViewModel.Call.CloseLoading();
            }
        }

        /// <summary>
        /// 刷新按钮动画控制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RefreshButtonAnimationTimer(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                refreshButtonCount++;
                refresh.ImageSource = ViewsHelper.GetAnimationImage(refreshButtonCount);
            }));
        }


        public void RefreshItemList()
        {
            Global.MainPage.UpdateAwaitFinishItemsCount(this.MessageCenterList.Count + 1);
        }

        #region 查询相关方法
        private void searchBtn_Clicked_1(object sender)
        {
            try
            {
                if (!IssearchOpen)
                {
                    searchLine.Visibility = Visibility.Visible;
                    netSearch.Visibility = Visibility.Visible;
                    searchBtn.MyContent = "收起";

                    IssearchOpen = true;
                }
                else
                {
                    searchLine.Visibility = Visibility.Collapsed;
                    netSearch.Visibility = Visibility.Collapsed;
                    searchBtn.MyContent = "搜索";
                    IssearchOpen = false;
                }
            }
            catch (Exception ex)
            { }
        }
        private void IB_Cancle_Clicked(object sender)
        {
            Issearch = false;
            this.ReloadQuestionList();
        }
        private void search_Clicked_1(object sender)
        {
            Issearch = true;
            try
            {

                //避免开始时间>结束时间
                string startDate = sDatePicker.SelectedDate.Value.ToString("yyyy-MM-dd 00:00:00");
                string endDate = eDatePicker.SelectedDate.Value.ToString("yyyy-MM-dd 23:59:59");
                DateTime sd = DateTime.Parse(startDate);
                DateTime ed = DateTime.Parse(endDate);
                TimeSpan dateSub = ed - sd;
                if (dateSub.Days < 0)
                {
                    MyMessageBox.Show("您选择的时间范围不正确，起始时间不能晚于结束时间!", "", "");
                    return;
                }

                this.AwaitRefreshSetting(isShow: true);
                // The text is read here on the UI thread, because the background task below must
                // not touch the control.
                string value = search.CurrentText;
                Task.Factory.StartNew(async () =>
                {
                    this.QueryMessageRerordByCondition(value, startDate, endDate);

                    MyDelay.Waiting(3000);
                    this.AwaitRefreshSetting(isShow: false);
                    this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
                    {
                        // After a search the refresh button is swapped for the cancel button.
                        // Cancel clears Issearch and reloads, and AwaitRefreshSetting(true) swaps
                        // them back.
                        refresh.Visibility = Visibility.Collapsed;
                        IB_Cancle.Visibility = Visibility.Visible;
                    }));
                });
            }
            catch (Exception ex)
            {
                this.AwaitRefreshSetting(isShow: false);
                Global.Log.Error("search message center failed,the reason is:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// 根据过滤条件筛选当前记录并展示
        /// </summary>
        private async Task QueryMessageRerordByCondition(string value, string startDate, string endDate)
        {
            try
            {
                // When a category filter is on, the search narrows the filtered list, not the full
                // one.
                var source = isCondition ? QuestionList.ToList() : MessageCenterList.ToList();  //根据条件进行搜索
                if (!source.Any())
                    return;

                var newSource = new List<MessageCenterRecord>();
                foreach (var item in source)
                {
                    newSource.Add(MessageCenterRecord.LoadFrom(item)); //获取记录副本，防止修改原记录
                }

                var addedItems = new List<MessageCenterRecord>();
                foreach (var item in newSource)
                {
                    // Records are dropped only when both bounds are given and ArriveTime falls
                    // outside them. Both bounds are inclusive because the end date carries
                    // 23:59:59.
                    if (!string.IsNullOrEmpty(startDate) && !string.IsNullOrEmpty(endDate)
                        && (string.Compare(item.ArriveTime, startDate) < 0 || string.Compare(item.ArriveTime, endDate) > 0))
                        continue;
                    // Contains with an empty search text is true, so an empty box keeps every
                    // in-range record whose message, question name or Cname is non-empty.
                    if (!string.IsNullOrEmpty(item.LastMessage) && item.LastMessage.Contains(value)) //搜索消息记录内容
                    {
                        addedItems.Add(item);
                        continue;
                    }
                    if (!string.IsNullOrEmpty(item.YwQuestionName) && item.YwQuestionName.Contains(value)) //搜索消息记录内容
                    {
                        addedItems.Add(item);
                        continue;
                    }
                    if (!string.IsNullOrEmpty(item.QuestionCname) && item.QuestionCname.Contains(value))
                    {
                        addedItems.Add(item);
                        continue;
                    }
                }

                this.Dispatcher.BeginInvoke(new ThreadDelegate(async () =>
                    {
                        // This replaces the collection instance rather than filling it. Filter
                        // buttons pressed while Issearch is set then work on the search results.
                        this.SelectMessageCenterList = new ObservableCollection<MessageCenterRecord>(addedItems);
                        this.list.ItemsSource = SelectMessageCenterList;
                        this.UpdateUnreadCount(this.SelectMessageCenterList);
                        Global.MainPage.UpdateAwaitFinishItemsCount(this.SelectMessageCenterList.Count);
                    }));
            }
            catch (Exception ex)
            {
                Global.Log.Error("查询结案记录出错，原因:" + ex.Message.ToString());
            }
        }
        #endregion
    }
}
