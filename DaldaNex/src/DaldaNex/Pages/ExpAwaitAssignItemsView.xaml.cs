/*
 * Shows the list of work orders waiting to be assigned, held in MessageCenterList and bound to the
 * list control, with the selected order opened in the right-hand content view. InitMessage loads
 * the list from Global.HttpClient and starts a 30-second DispatcherTimer. Each tick calls
 * ReLoadMessageCenterRecord, which merges the server list into the bound collection by removing
 * QuestionIds that are gone and inserting new ones by arrival time. The five filter buttons and
 * the text/date search swap list.ItemsSource to QuestionList or SelectMessageCenterList, and
 * isCondition tells the search which list to start from. Collection changes are posted to the
 * Dispatcher so they run on the UI thread, and a second 100 ms timer animates the refresh image
 * while a reload or search is running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using DaldaNex.BaseClass;
using DaldaNex.Controls;
using DaldaNex.Helper;
using DaldaNex.ViewModels;


namespace DaldaNex.Pages
{
    /// <summary>
    /// ExpAwaitAssignItemsView.xaml 的交互逻辑
    /// </summary>
    public partial class ExpAwaitAssignItemsView : Page
    {
        #region 变量声明
        /// <summary>
        /// Master collection, bound to the list whenever no filter or search is active. Removal and
        /// merging work on it, and its Count is pushed to the main page as the number of orders
        /// waiting to be assigned.
        /// </summary>
        public ObservableCollection<MessageCenterRecord> MessageCenterList = new ObservableCollection<MessageCenterRecord>();
        /// <summary>
        /// Frame counter for the refresh animation. AwaitRefreshSetting resets it to 0 when the
        /// animation starts or stops, and each FPtimerOut tick increments it.
        /// </summary>
        int i = 0;
        /// <summary>
        /// True while a filter button has the list showing QuestionList.
        /// QueryMessageRerordByCondition then searches only that subset instead of the full master
        /// list.
        /// </summary>
        bool isCondition = false;
        /// <summary>
        /// Toggled by the select-all button to decide whether the next click checks or unchecks
        /// every shown record.
        /// </summary>
        bool IsallSelected = false;
        /// <summary>
        /// Drives the refresh image animation. Self_Loaded sets its interval and handler,
        /// Self_Unloaded removes them, and AwaitRefreshSetting starts and stops it.
        /// </summary>
        DispatcherTimer refresh_timer = new DispatcherTimer();

        public ExpAwaitAssignItemsView()
        {
            InitializeComponent();
            // A WPF Page can raise Loaded and Unloaded more than once as it is navigated to and
            // away from. The unload handler detaches the Tick handler so that a later load does
            // not attach it a second time.
            this.Loaded += new RoutedEventHandler(Self_Loaded);
            this.Unloaded += new RoutedEventHandler(Self_Unloaded);
        }
        //页面关闭事件
        private void Self_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping first and then detaching FPtimerOut keeps the animation from running while
            // the page is off screen. It also means the next Self_Loaded starts again with a
            // single subscription.
            refresh_timer.Stop();
            refresh_timer.Tick -= FPtimerOut;
        }
        #endregion
        #region 页面关闭，打开事件
        /// <summary>
        /// 页面加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Self_Loaded(object sender, RoutedEventArgs e)
        {  //订阅左侧活动记录人员
            // Each load rebinds the list to the full collection and clears the filter state.
            // SetFilterBtnVisibility(null) matches none of the button names, so all five filter
            // flags become false and every filter button is shown in its off state.
            list.ItemsSource = MessageCenterList;
            isCondition = false;
            // Both pickers default to today. search_Clicked casts SelectedDate to DateTime, so it
            // relies on these holding a value.
            sDatePicker.SelectedDate = DateTime.Now.Date;
            eDatePicker.SelectedDate = DateTime.Now.Date;
            SetFilterBtnVisibility(null);
            // At 100 ms each tick advances the refresh animation by one frame, about ten frames a
            // second.
            refresh_timer.Interval = TimeSpan.FromMilliseconds(100);
            refresh_timer.Tick += FPtimerOut;
        }
        /// <summary>
        /// Removes a record by QuestionId from the master list and from any filtered collection
        /// being shown. The master-list removal is posted to the Dispatcher and runs later on the
        /// UI thread. RemoveFiltedMessageRecord is called at once and posts its own removal. The
        /// returned true does not wait for either, and an unknown qid leaves everything unchanged.
        /// </summary>
        public async Task<bool> RemoveMessageRecord(string qid)
        {
            bool ret = true;
            ThreadDelegate thread = null;
            try
            {
                thread = () =>
                {
                    MessageCenterRecord record = null;
                    try
                    {
                        record = MessageCenterList.FirstOrDefault(d => d.QuestionId == qid);
                    }
                    catch (Exception)
                    {
                        record = null;
                    }
                    if (record != null)
                    {
                        // The record's position and the current selection are read before Remove
                        // so the code can tell whether the removed record was selected. Example:
                        // removing the selected record at index 2 of 5 calls
                        // SetLeftListSelectItem(2), which then selects what was index 3. Removing
                        // the last of 5 (index 4) leaves 4 records, so SetLeftListSelectItem falls
                        // back to index 0.
                        int index = MessageCenterList.IndexOf(record);
                        int selIndex = list.SelectedIndex;
                        MessageCenterList.Remove(record);
                        //2017-04-20日修改
                        if (Global.YwPageType == Global.ExpPageType.AwaitAssign && selIndex == index)
                        {
                            SetLeftListSelectItem(index);
                        }
                        // The count is sent after the removal so the main page shows the new size.
                        Global.MainPage.UpdateAssignItemsCount(MessageCenterList.Count);
                        // Resets the right-hand view if it was showing the removed question.
                        UpdateContentView(record.QuestionId);
                    }
                };
                Dispatcher.BeginInvoke(thread);
                RemoveFiltedMessageRecord(qid);
                return ret;
            }
            catch (Exception e)
            {
                Global.Log.Error("remove message center record failed,the reason is:" + e.Message.ToString());
                return ret;
            }
        }

        /// <summary>
        /// Looks only in the master list, not in the filtered or search collections. A null or
        /// empty id returns null without searching, and so does no match or an exception during the
        /// lookup.
        /// </summary>
        public MessageCenterRecord GetMessageRecord(string Questionid)
        {
            if (string.IsNullOrEmpty(Questionid))
                return null;
            try
            {
                var record = MessageCenterList.FirstOrDefault(d => d.QuestionId == Questionid);
                return record;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 加载任务列表
        /// </summary>
        public async Task InitMessage()
        {
            try
            {                
                // The first load is started without being awaited, so the timer below begins its
                // 30-second interval while the first request may still be in flight.
                LoadMessageCenterRecord();
                // With TimerInterval at 30, ReLoadMessageCenterRecord runs about every 30 seconds
                // once started.
                timer.Interval = TimeSpan.FromSeconds(TimerInterval);
                timer.Tick +=   timerOut;
                timer.Start();
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Clears the master, filter and search collections and stops the polling timer. The clears
        /// run on the calling thread rather than through the Dispatcher.
        /// </summary>
        public async Task UnInit()
        {
            try
            {
                MessageCenterList.Clear();
                QuestionList.Clear();
                SelectMessageCenterList.Clear();
                timer.Stop();              
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Full reload: requests the list with fixed arguments and replaces the whole master
        /// collection. Returns true once the replacement has been posted, before it has run. An
        /// exception from the request is logged and returns false.
        /// </summary>
        private async Task<bool> LoadMessageCenterRecord()
        {
            bool ret = true;
            try
            {

                List<MessageCenterRecord> ret_list;
                ret_list = await Global.HttpClient.YwQuestionRecord(
                    "1",
                    Global.Ywtoken,
                    "0",
                    "1",
                    "300");
                // Posted to the Dispatcher because MessageCenterList is bound to the list and must
                // change on the UI thread. A null result shows a message box and keeps the current
                // list untouched.
                Action thread = async () =>
                {
                    if (ret_list == null)
                    {
                        MyMessageBox.Show("同步待接单列表接口异常，请联系系统管理员解决。", "", "");
                        return;
                    }
                    // Locks the same collection object that AddNewItems and SetLeftListSelectItem
                    // lock.
                    lock (MessageCenterList)
                    {
                        MessageCenterList.Clear();
                        foreach (var item in ret_list)
                        {
                            MessageCenterList.Add(item);
                        }
                    }
                    Global.MainPage.UpdateAssignItemsCount(MessageCenterList.Count);
                };
                Dispatcher.BeginInvoke(thread);


            }
            catch (Exception ex)
            {
                Global.Log.Error("load message center failed,the reason is:" + ex.Message.ToString());
                ret = false;
                return ret;
            }
            return ret;
        }
        /// <summary>
        /// Polling interval in seconds, read by InitMessage.
        /// </summary>
        private int TimerInterval = 30;
        /// <summary>
        /// Polling timer for ReLoadMessageCenterRecord. InitMessage attaches its Tick handler and
        /// UnInit stops it.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Each tick starts ReLoadMessageCenterRecord on a thread-pool task without waiting for it.
        /// Stop followed by Start restarts the interval, so the next tick comes a full interval
        /// after this one.
        /// </summary>
        private void timerOut(object sender, object e)
        {
            if (timer != null)
            {
                Task.Factory.StartNew(() =>
                {
                    ReLoadMessageCenterRecord();
                });
                timer.Stop();
                timer.Start();
            }
        }
        /// <summary>
        /// 重新加载任务列表
        /// </summary>
        /// <returns></returns>
        public async Task<bool> ReLoadMessageCenterRecord()
        {
            bool ret = true;
            try
            {
                ThreadDelegate thread = null;
                List<MessageCenterRecord> ret_list;
                ret_list = await Global.HttpClient.YwQuestionRecord(
                    "1",
                    Global.Ywtoken,
                    "0",
                    "1",
                    "300");
                if (ret_list != null)
                {
                    thread = async () =>
                    {
                        // Stale records are removed before new ones are added, so insert positions
                        // are worked out against a list with no stale entries.
                        RemoveOldItems(ret_list);
                        AddNewItems(ret_list);
                        Global.MainPage.UpdateAssignItemsCount(MessageCenterList.Count);
                    };
                    Dispatcher.BeginInvoke(thread);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("load message center failed,the reason is:" + ex.Message.ToString());
                ret = false;
                return ret;
            }
            return ret;
        }
        //删除当前页面已经被其他人员接手的工单记录
        private void RemoveOldItems(List<MessageCenterRecord> q_list)
        {
            // Records to drop are gathered first, because removing from MessageCenterList while a
            // foreach runs over it would throw InvalidOperationException.
            List<MessageCenterRecord> removeItems = new List<MessageCenterRecord>();
            bool is_contains;
            foreach (var record in MessageCenterList)
            {
                // A record is kept only if the same QuestionId appears in the fresh server list.
                // This is a linear scan of the server list for each local record.
                is_contains = q_list.Any(q => q.QuestionId == record.QuestionId);
                if (!is_contains)
                {
                    removeItems.Add(record);
                }
            }

            foreach (var remove_item in removeItems)
            {
                MessageCenterList.Remove(remove_item);
                // If the right-hand view was showing a removed order, it is reset.
                UpdateContentView(remove_item.QuestionId);
            }

        }
        //添加新的工单记录
        private void AddNewItems(List<MessageCenterRecord> q_list)
        {
            // Adds only server records whose QuestionId is not already in the master list. Records
            // that are already present keep their existing object, so field changes sent by the
            // server for them are not copied in. Each insert position comes from
            // ViewsHelper.GetInsertIndexOrderbyArriveTime on the current list, so it takes account
            // of records inserted earlier in the same loop.
            MessageCenterRecord record;
            int orders = 0;
            lock (MessageCenterList)
            {
                foreach (var m_r in q_list)
                {
                    record = MessageCenterList.FirstOrDefault(d => d.QuestionId == m_r.QuestionId);
                    if (record == null)
                    {
                        orders = ViewsHelper.GetInsertIndexOrderbyArriveTime(MessageCenterList, m_r);
                        MessageCenterList.Insert(orders, m_r);
                    }
                }
            }
        }
        /// <summary>
        /// Selects the record at index and opens it in the right-hand view, but only while the page
        /// type is AwaitAssign. The lock is held only while the work is posted; the delegate runs
        /// later on the UI thread outside the lock. Example: with 3 records and index 3, Count - 1
        /// is 2, which is less than 3, so record 0 is selected.
        /// </summary>
        public void SetLeftListSelectItem(int index)
        {
            lock (MessageCenterList)
            {
                this.Dispatcher.BeginInvoke((ThreadDelegate)(async () =>
                {
                    if (Global.YwPageType == Global.ExpPageType.AwaitAssign)
                    {
                        if (MessageCenterList.Count == 0)
                        {
                            // With no records left, a new content view is created, disabled and
                            // navigated to, so no old question stays on screen.
                            PagesHelper.ExpAwaitAssignContentView = new ExpAwaitAssignContentView();
                            PagesHelper.ExpAwaitAssignContentViewDisable();
                            Global.MainPage.ContentFrame.Navigate(PagesHelper.ExpAwaitAssignContentView);
                            return;
                        }
                        else if (MessageCenterList.Count - 1 >= index)
                        {
                            list.SelectedItem = MessageCenterList[index];
                            PagesHelper.ExpAwaitAssignContentViewEnable();
                            Global.MainPage.ContentFrame.Navigate(PagesHelper.ExpAwaitAssignContentView);
                            // ChangeChatAccount is awaited inside the dispatched delegate after
                            // navigation, so the view is in the frame before it switches to the
                            // record.
                            await PagesHelper.ExpAwaitAssignContentView.ChangeChatAccount(MessageCenterList[index]);
                        }
                        else
                        {
                            list.SelectedItem = MessageCenterList[0];
                            PagesHelper.ExpAwaitAssignContentViewEnable();
                            Global.MainPage.ContentFrame.Navigate(PagesHelper.ExpAwaitAssignContentView);
                            await PagesHelper.ExpAwaitAssignContentView.ChangeChatAccount(MessageCenterList[0]);
                        }
                    }
                }));
            }
        }

        //更改右边界面工单记录的状态
        private void UpdateContentView(string question_id)
        {
            //当前是否是正在右边处理界面
            if (Global.YwPageType == Global.ExpPageType.AwaitAssign)
            {
                // Acts only when the current content view is showing this question. It is replaced
                // by a new instance, so the old question is no longer displayed. On other page
                // types nothing is done.
                if (PagesHelper.ExpAwaitAssignContentView != null && PagesHelper.ExpAwaitAssignContentView.Questionid == question_id)
                {
                    PagesHelper.ExpAwaitAssignContentView = new ExpAwaitAssignContentView();
                    PagesHelper.ExpAwaitAssignContentViewSetUI();
                }
            }
        }
        #endregion

        /// <summary>
        /// 选中的问题在主页右侧显示；列表不在显示中时（如收到消息后改了选中项）不动右侧
        /// </summary>
        private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The as-cast gives null when the selection is cleared, for example when ItemsSource
            // is swapped or the selected record is removed, and in that case nothing is loaded.
            MessageCenterRecord record = list.SelectedItem as MessageCenterRecord;
            if (record != null && list.IsVisible)
            {
                Global.MainPage.LoadContentViewDetailChat(record);
            }
        }

        #region 全选/全不选   全部完成
        /// <summary>
        /// Goes through list.ItemsSource, so with a filter or search active only the shown records
        /// are checked or unchecked. IsallSelected is shared by all views. An empty list returns
        /// without toggling.
        /// </summary>
        private void allselBtn_Clicked_1(Object sender)
        {
            if (list.Items.Count < 1)
            {
                return;
            }
            if (IsallSelected == false)
            {
                foreach (MessageCenterRecord record in list.ItemsSource)
                {
                    record.QuestionChecked = true;
                }
                allselBtn.Content = "取消";
                IsallSelected = true;
            }
            else
            {
                foreach (MessageCenterRecord record in list.ItemsSource)
                {
                    record.QuestionChecked = false;
                }
                allselBtn.Content = "全选";
                IsallSelected = false;
            }
        }
        /// <summary>
        /// Gathers the checked records from whichever source is shown and opens
        /// YwSelectMemberWindow modally with the QRelay operation. OnYwQuestionOpDone receives the
        /// result. Any exception here is swallowed.
        /// </summary>
        private void alldoneBtn_Clicked_1(Object sender)
        {
            try
            {
                if (list.Items.Count < 1)
                {
                    MyMessageBox.Show("当前没有要分配的工单！","", "");
                    return;
                }
                List<MessageCenterRecord> selList = new List<MessageCenterRecord>();
                foreach (MessageCenterRecord record in list.ItemsSource)
                {
                    if (record.QuestionChecked)
                        selList.Add(record);
                }
                if (selList.Count() > 0)
                {
                    YwSelectMemberWindow Window = new YwSelectMemberWindow();
                    Window.QuestionList = selList;
                    Window.Operate_Type = YwOperationType.QRelay;
                    Window.Title = "分派";
                    Window.OnYwQuestionOpDone += OnYwQuestionOpDone;
                    Window.ShowDialog();
                }
                else
                {
                    MyMessageBox.Show("请选择要分配的工单！", "", "");
                }
            }
            catch (Exception ex)
            {

            }

        }
        /// <summary>
        /// A null question_info is ignored. A null result, or a nonzero status, keeps the record in
        /// the list and shows result.desc when there is a result. Status 0 removes the record here,
        /// adds it to ExpAwaitFinishItemsView, and refreshes the content view UI.
        /// </summary>
        private void OnYwQuestionOpDone(
            MessageCenterRecord question_info,
            YwQuestionOpResult result,
            List<string> des = null,
            bool is_depart = false, bool iscircle = false)
        {
            if (question_info != null)
            {
                if (result == null || result.status != 0)
                {
                    if (result != null)
                        Global.MainPage.ShowTips(result.desc);
                    return;
                }
                else
                {
                    // Not awaited. RemoveMessageRecord queues its removal on the Dispatcher before
                    // returning.
                    RemoveMessageRecord(question_info.QuestionId);
                    PagesHelper.ExpAwaitFinishItemsView.AddNewMessageRecord(question_info);
                    // This task only posts back to the Dispatcher. Its BeginInvoke is queued after
                    // the removal already posted above, at the same priority, so the UI refresh
                    // runs after the record is gone.
                    Task.Factory.StartNew(async () =>
                    {
                        Dispatcher.BeginInvoke((ThreadDelegate)(() =>
                        {
                            PagesHelper.ExpAwaitAssignContentViewSetUI();
                        }));
                        
                    });
                }
            }
        }



        #endregion

        #region 加急、标记、已读、未读,红色
        /// <summary>
        /// One flag per filter button. SetFilterBtnVisibility clears every flag except the clicked
        /// one, so at most one filter is on at a time.
        /// </summary>
        bool IsredBtnOpen = false;
        bool IsreadBtnOpen = false;
        bool IsmarkBtnOpen = false;
        bool IsurgetBtnOpen = false;
        bool IschatOpen = false;

         /// <summary>
         /// The same pattern is used by all five filter handlers. SetFilterBtnVisibility first
         /// resets the other filters and shows every button as off. If this filter was off,
         /// QuestionList is rebuilt from the master list (here, records with QuestionHurry set) and
         /// shown, with the highlighted button visible. A second click goes back to the master
         /// list.
         /// </summary>
         private void redBtn_Clicked_1(Object sender, MouseButtonEventArgs e)
        {
            try
            {
                SetFilterBtnVisibility("redBtn");
                if (IsredBtnOpen == false)
                {
                    // QuestionList is one shared collection, cleared in place by every filter. It
                    // is a snapshot: records added later by AddNewItems do not appear until a
                    // filter is applied again, but removals reach it through
                    // RemoveFiltedMessageRecord.
                    QuestionList.Clear();
                    for (int i = 0; i < MessageCenterList.Count; i++)
                    {
                        if (MessageCenterList[i].QuestionHurry == true)
                        {
                            QuestionList.Add(MessageCenterList[i]);
                        }
                    }
                    list.ItemsSource = QuestionList;
                    redhBtn.Visibility = Visibility.Visible;
                    redBtn.Visibility = Visibility.Hidden;
                    IsredBtnOpen = true;
                    isCondition = true;
                }
                else
                {
                    list.ItemsSource = MessageCenterList;
                    redBtn.Visibility = Visibility.Visible;
                    redhBtn.Visibility = Visibility.Hidden;
                    IsredBtnOpen = false;
                    isCondition = false;
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Same toggle as redBtn, keeping the records whose Questionread is true.
        /// </summary>
        private void readBtn_Clicked_1(Object sender, MouseButtonEventArgs e)
        {
            try
            {
                SetFilterBtnVisibility("readBtn");

                if (IsreadBtnOpen == false)
                {
                    QuestionList.Clear();
                    for (int i = 0; i < MessageCenterList.Count; i++)
                    {
                        if (MessageCenterList[i].Questionread == true)
                        {
                            QuestionList.Add(MessageCenterList[i]);
                        }
                    }
                    list.ItemsSource = QuestionList;
                    readhBtn.Visibility = Visibility.Visible;
                    readBtn.Visibility = Visibility.Hidden;
                    IsreadBtnOpen = true;
                    isCondition = true;
                }
                else
                {
                    list.ItemsSource = MessageCenterList;
                    readBtn.Visibility = Visibility.Visible;
                    readhBtn.Visibility = Visibility.Hidden;
                    IsreadBtnOpen = false;
                    isCondition = false;
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Same toggle as redBtn, keeping the records whose Questionmark is true.
        /// </summary>
        private void markBtn_Clicked_1(Object sender, MouseButtonEventArgs e)
        {
            try
            {
                SetFilterBtnVisibility("markBtn");

                if (IsmarkBtnOpen == false)
                {
                    QuestionList.Clear();
                    for (int i = 0; i < MessageCenterList.Count; i++)
                    {
                        if (MessageCenterList[i].Questionmark == true)
                        {
                            QuestionList.Add(MessageCenterList[i]);
                        }
                    }
                    list.ItemsSource = QuestionList;
                    markhBtn.Visibility = Visibility.Visible;
                    markBtn.Visibility = Visibility.Hidden;
                    IsmarkBtnOpen = true;
                    isCondition = true;
                }
                else
                {
                    list.ItemsSource = MessageCenterList;
                    markBtn.Visibility = Visibility.Visible;
                    markhBtn.Visibility = Visibility.Hidden;
                    IsmarkBtnOpen = false;
                    isCondition = false;
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Same toggle as redBtn, keeping the records whose Questionurgent is true.
        /// </summary>
        private void urgetBtn_Clicked_1(Object sender, MouseButtonEventArgs e)
        {
            try
            {
                SetFilterBtnVisibility("urgetBtn");

                if (IsurgetBtnOpen == false)
                {
                    QuestionList.Clear();
                    for (int i = 0; i < MessageCenterList.Count; i++)
                    {
                        if (MessageCenterList[i].Questionurgent == true)
                        {
                            QuestionList.Add(MessageCenterList[i]);
                        }
                    }
                    list.ItemsSource = QuestionList;
                    urgethBtn.Visibility = Visibility.Visible;
                    urgetBtn.Visibility = Visibility.Hidden;
                    IsurgetBtnOpen = true;
                    isCondition = true;
                }
                else
                {
                    list.ItemsSource = MessageCenterList;
                    urgetBtn.Visibility = Visibility.Visible;
                    urgethBtn.Visibility = Visibility.Hidden;
                    IsurgetBtnOpen = false;
                    isCondition = false;
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Same toggle as redBtn, keeping the records with at least one unread message. For
        /// example, UnReadCount 0 is left out and 1 is kept.
        /// </summary>
        private void chatBtn_Clicked_1(Object sender, MouseButtonEventArgs e)
        {
            try
            {               
                SetFilterBtnVisibility("chatBtn");

                if (IschatOpen == false)
                {                   
                    QuestionList.Clear();
                    for (int i = 0; i < MessageCenterList.Count; i++)
                    {
                        if (MessageCenterList[i].UnReadCount > 0)
                        {
                            QuestionList.Add(MessageCenterList[i]);
                        }
                    }
                    list.ItemsSource = QuestionList;
                    chathBtn.Visibility = Visibility.Visible;
                    chatBtn.Visibility = Visibility.Hidden;
                    IschatOpen = true;
                    isCondition = true;
                }
                else
                {
                    list.ItemsSource = MessageCenterList;
                    chatBtn.Visibility = Visibility.Visible;
                    chathBtn.Visibility = Visibility.Hidden;
                    IschatOpen = false;
                    isCondition = false;
                }
                
            }
            catch (Exception ex)
            {
                
            }

        }
        bool IssearchOpen = false;
        /// <summary>
        /// Only shows or hides the search row and changes the button caption. The list contents are
        /// not changed here.
        /// </summary>
        private void searchBtn_Clicked_1(Object sender)
        {
            try
            {
                if (IssearchOpen == false)
                {
                    searchLine.Visibility = Visibility.Visible;
                    netSearch.Visibility = Visibility.Visible;
                    searchBtn.MyContent = "收起";
                    IssearchOpen = true;
                }
                else
                {
                    searchLine.Visibility = Visibility.Hidden;
                    netSearch.Visibility = Visibility.Hidden;
                    searchBtn.MyContent = "搜索";
                    IssearchOpen = false;
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// 筛选按钮可见性控制
        /// </summary>
        /// <param name="btn"></param>
        private void SetFilterBtnVisibility(string btn)
        {
            try
            {
                // The clicked button's flag is left as it is, so its handler can read it to choose
                // between turning the filter on and off. Example: "markBtn" keeps IsmarkBtnOpen
                // and sets the other four to false.
                if (btn != "redBtn")
                {
                    IsredBtnOpen = false;
                }
                if (btn != "readBtn")
                {
                    IsreadBtnOpen = false;
                }
                if (btn != "markBtn")
                {
                    IsmarkBtnOpen = false;
                }
                if (btn != "urgetBtn")
                {
                    IsurgetBtnOpen = false;
                }
                if (btn != "chatBtn")
                {
                    IschatOpen = false;
                }
                // Every button goes back to its off look. The calling handler then shows its own
                // highlighted button if it is turning the filter on.
                redBtn.Visibility = Visibility.Visible;
                redhBtn.Visibility = Visibility.Hidden;
                readBtn.Visibility = Visibility.Visible;
                readhBtn.Visibility = Visibility.Hidden;
                markBtn.Visibility = Visibility.Visible;
                markhBtn.Visibility = Visibility.Hidden;
                urgetBtn.Visibility = Visibility.Visible;
                urgethBtn.Visibility = Visibility.Hidden;
                chatBtn.Visibility = Visibility.Visible;
                chathBtn.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {

            }
        }
        #endregion

        /// <summary>
        /// Acts only when the list is showing QuestionList or SelectMessageCenterList, checked by
        /// reference at call time. The posted delegate reads ItemsSource again when it runs and
        /// removes the matching record from whatever source is bound then. Returns true in every
        /// case.
        /// </summary>
        public bool RemoveFiltedMessageRecord(string qid)
        {
            ThreadDelegate thread = null;
            try
            {
                if (list.ItemsSource == QuestionList || list.ItemsSource == SelectMessageCenterList)
                {
                    thread = async () =>
                    {
                        var records = list.ItemsSource as ObservableCollection<MessageCenterRecord>;
                        MessageCenterRecord record = null;
                        try
                        {
                            record = records.FirstOrDefault(d => d.QuestionId == qid);
                            if(record!=null)
                            records.Remove(record);
                        }
                        catch (Exception ex)
                        {
                            Global.Log.Error("remove ItemsSource record failed,the reason is:" + ex.Message.ToString());
                        }
                    };
                    Dispatcher.BeginInvoke(thread);
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("remove message center record failed,the reason is:" + e.Message.ToString());
            }
            return true;
        }

        #region 搜索
        #region 搜索_Clicked
        /// <summary>
        /// Builds start-of-day and end-of-day strings from the two pickers. If a picker is empty,
        /// the nullable cast throws and the catch below logs it. When the start date is after the
        /// end date, a message is shown and nothing is searched. Picking the same day for both
        /// gives a span of 23:59:59, whose Days is 0, so the search runs.
        /// </summary>
        private void search_Clicked_1(Object sender)
        {
            try
            {
                string startDate = ((DateTime)sDatePicker.SelectedDate).ToString("yyyy-MM-dd 00:00:00");
                string endDate = ((DateTime)eDatePicker.SelectedDate).ToString("yyyy-MM-dd 23:59:59");

                DateTime time1 = DateTime.Parse(startDate);
                DateTime time2 = DateTime.Parse(endDate);
                TimeSpan ts2 = time2 - time1;
                int resultDays = ts2.Days;
                if (resultDays < 0)
                {
                    MyMessageBox.Show("您选择的时间范围不正确，起始时间不能晚于结束时间!", "", "");
                }
                else
                {
                    // Shows the refresh indicator before the work starts, so it is visible while
                    // the search runs.
                    AwaitRefreshSetting(true);
                    // The search text is read here on the UI thread, because the control cannot be
                    // read from the worker task.
                    string value = search.CurrentText;
                    // The search runs on a worker task. A fixed 3000 ms wait keeps the indicator
                    // up afterwards. The animation is then stopped and the refresh button is
                    // swapped for the cancel button, which reloads the full list.
                    Task.Factory.StartNew(async () =>
                    {
                        await QueryMessageRerordByCondition(value, startDate, endDate);
                        MyDelay.Waiting(3000);

                        AwaitRefreshSetting(false);
                        this.Dispatcher.BeginInvoke((ThreadDelegate)(() =>
                        {
                            refresh.Visibility = Visibility.Collapsed;
                            IB_Cancle.Visibility = Visibility.Visible;
                        }));
                    });

                }
            }
            catch (Exception ex)
            {
                AwaitRefreshSetting(false);
                Global.Log.Error("search message center failed,the reason is:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Searches the filtered subset when isCondition is set, otherwise the master list, through
        /// a ToList snapshot passed through MessageCenterRecord.LoadFrom. If the source is empty,
        /// nothing changes and the list keeps its current source.
        /// </summary>
        private async Task QueryMessageRerordByCondition(string value, string startDate, string endDate)
        {
            try
            {
                List<MessageCenterRecord> addedItems;
                var MessageRecords = isCondition ? QuestionList.ToList() : MessageCenterList.ToList();
                if (MessageRecords.Any())
                {
                    List<MessageCenterRecord> Messages = new List<MessageCenterRecord>();
                    foreach (var v in MessageRecords)
                    {
                        Messages.Add(MessageCenterRecord.LoadFrom(v));
                    }
                    addedItems = new List<MessageCenterRecord>();
                    foreach (var m in Messages)
                    {
                        // ArriveTime is compared as text against the two bounds, so the date range
                        // works by string order. Empty bounds skip the date check.
                        if (string.IsNullOrEmpty(startDate) || string.IsNullOrEmpty(endDate) || (string.Compare(m.ArriveTime, startDate) >= 0 && string.Compare(m.ArriveTime, endDate) <= 0))
                        {
                            // A record matches when its LastMessage, YwQuestionName or
                            // QuestionCname contains the text. Because Contains("") is true, an
                            // empty search keeps every record in range that has at least one of
                            // these fields non-empty.
                            if (!string.IsNullOrEmpty(m.LastMessage) && m.LastMessage.Contains(value))
                            {
                                addedItems.Add(m);
                            }
                            else if (!string.IsNullOrEmpty(m.YwQuestionName) && m.YwQuestionName.Contains(value))
                            {
                                addedItems.Add(m);
                            }
                            else if (!string.IsNullOrEmpty(m.QuestionCname) && m.QuestionCname.Contains(value))
                            {
                                addedItems.Add(m);
                            }
                        }
                    }

                    Dispatcher.BeginInvoke((ThreadDelegate)(() =>
                    {
                        // A new collection object is made on each search and assigned to the
                        // field. RemoveFiltedMessageRecord compares against the field, so the
                        // list's source and the field must stay the same object.
                        SelectMessageCenterList = new ObservableCollection<MessageCenterRecord>(addedItems);
                        list.ItemsSource = SelectMessageCenterList;
                    }));
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("待分配查询出错，原因:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Holds the results of the last text/date search while they are bound to the list.
        /// </summary>
        public ObservableCollection<MessageCenterRecord> SelectMessageCenterList = new ObservableCollection<MessageCenterRecord>();
        /// <summary>
        /// Shared result collection for the five filter buttons.
        /// </summary>
        private ObservableCollection<MessageCenterRecord> QuestionList = new ObservableCollection<MessageCenterRecord>();

        #endregion
        #region 重置
        /// <summary>
        /// Clears the search results and the master list, rebinds the list to the master
        /// collection, and runs a full reload with the indicator shown for at least 3 seconds.
        /// Filter flags and isCondition are not changed here.
        /// </summary>
        private void refresh_Clicked(Object sender)
        {
            AwaitRefreshSetting(true);
            SelectMessageCenterList.Clear();
            MessageCenterList.Clear();
            list.ItemsSource = MessageCenterList;
            Task.Factory.StartNew(async () =>
            {
                await LoadMessageCenterRecord();
                MyDelay.Waiting(3000);

                AwaitRefreshSetting(false);
            });
        }
        #endregion
        #region 取消
        /// <summary>
        /// Same steps as refresh_Clicked. This button is shown after a search, and clicking it
        /// leaves the search results by reloading the full list.
        /// </summary>
        private void IB_Cancle_Clicked(Object sender)
        {
            AwaitRefreshSetting(true);
            SelectMessageCenterList.Clear();
            MessageCenterList.Clear();
            list.ItemsSource = MessageCenterList;

            Task.Factory.StartNew(async () =>
            {
                await LoadMessageCenterRecord();
                MyDelay.Waiting(3000);

                AwaitRefreshSetting(false);
            });
        }
        #endregion
        /// <summary>
        /// Can be called from worker tasks: visibility and image changes are posted to the
        /// Dispatcher, while the timer and LoadingWindViewModel are called directly. True resets
        /// the frame counter, shows the refresh button in place of the cancel button if it was
        /// collapsed, starts the animation and shows loading. False resets the counter, sets the
        /// image for frame -1, stops the animation and closes loading.
        /// </summary>
        private void AwaitRefreshSetting(bool isShow)
        {
            if (isShow)
            {
                Dispatcher.BeginInvoke((ThreadDelegate)(() =>
                {
                    i = 0;
                    if (refresh.Visibility == Visibility.Collapsed)
                    {
                        IB_Cancle.Visibility = Visibility.Hidden;
                        refresh.Visibility = Visibility.Visible;
                    }
                }));
                refresh_timer.Start();
                LoadingWindViewModel.Call.ShowLoading();
            }
            else
            {
                Dispatcher.BeginInvoke((ThreadDelegate)(() =>
                {
                    i = 0;
                    refresh.ImageSource = ViewsHelper.GetAnimationImage(-1);
                }));
                refresh_timer.Stop();
                LoadingWindViewModel.Call.CloseLoading();
            }
        }
        #endregion

        #region 搜索定位
        /// <summary>
        /// Setting SelectedIndex raises list_SelectionChanged, which loads the record into the
        /// right-hand view when the list is visible. Any exception is swallowed.
        /// </summary>
        public void set_selected_item(int index)
        {
            try
            {
                list.SelectedIndex = index;
            }
            catch (Exception ex)
            {
                
            }
        }

        #endregion
        /// <summary>
        /// Each 100 ms tick increments i and requests frame i. i is not wrapped here, so any
        /// cycling of frames is left to ViewsHelper.GetAnimationImage.
        /// </summary>
        private void FPtimerOut(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke((ThreadDelegate)(() =>
            {
                i++;
                refresh.ImageSource = ViewsHelper.GetAnimationImage(i);
            }));

        }
    }
}
