/*
 * Keeps the left-hand list of short-process records on a WPF page in step with the server, a local
 * SQLite copy and the right-hand content view. Server results from Global.HttpClient go first to
 * remove_question_from_request and then to Insert or update, all on the dispatcher thread; single
 * records arrive through AddNewMessageRecord and RemoveMessageRecord. MessageCenterList is the
 * master collection, and QuestionList and SelectMessageCenterList hold filtered copies of it;
 * list.ItemsSource is switched between these three. The IsCondition and Issearch flags decide
 * which collection a later filter or search reads from. Most UI changes are queued with
 * Dispatcher.BeginInvoke, so callers return before the list actually changes. A DispatcherTimer
 * and the counter i animate the refresh icon while a modal loading window is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using agsXMPP.Xml.Dom;
using agsXMPP;
using agsXMPP.protocol.client;
using System.Threading.Tasks;
using H.NotifyIcon;
using System.Web;
using System.Data.SQLite;
using DaldaNex.Helper;
using DaldaNex.Pages;
namespace DaldaNex
{
    /// <summary>
    /// YwDuanlcPage.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class YwDuanlcPage : Page
    {
        /// <summary>
        /// The timer object already exists from its field initializer, so this only sets its
        /// interval and wires the tick handler. If InitializeComponent throws, the error is logged
        /// and the page is still constructed, without its controls.
        /// </summary>
        public YwDuanlcPage()
        {
            try
            {
                InitializeComponent();

                // DRefreshtimerOut cycles through four animation frames, so at 100 ms per tick one
                // full turn of the icon takes 400 ms.
                refresh_timer.Interval = TimeSpan.FromMilliseconds(100);//时间分辨率为100毫秒
                refresh_timer.Tick += new EventHandler(DRefreshtimerOut);//DispatcherTimer类的Tick事件是定时器触发的时事件。
            }
            catch (System.Exception ex)
            {
                Global.Log.Error("init YwDuanlcPage component failed,the reason is:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Shared by Start_wait, Stop_wait, start_refresh and stop_refresh. Because it is a
        /// DispatcherTimer created with the page, its Tick is raised on the page's dispatcher
        /// thread.
        /// </summary>
        private DispatcherTimer refresh_timer = new DispatcherTimer();//定时器
        /// <summary>
        /// Frame counter for the refresh animation. Each timer tick increments it, and each start
        /// or stop resets it to 0. Local loop variables elsewhere also use the name i and hide this
        /// field inside those loops.
        /// </summary>
        private int i = 0;

        /// <summary>
        /// Local copy of the server's transfer state. It decides the SetTurnStatusBtn label and is
        /// flipped by the toggle button.
        /// </summary>
        private bool turn_status = false;

        //已办列表最大时间戳
        public string last_sync_time = "";
        //发现本次请求的数据中含有已处理的短流程，第一次出现时记录发起请求的时间，本轮请求中去掉此时间之后的数据，防止数据丢失
        public string sync_time_stamp = "";

        /// <summary>
        /// Sets sync_time_stamp to five minutes before now, in the zero-padded "yyyy-MM-dd
        /// HH:mm:ss" form. It then loads the transfer state and finally the record list. Any
        /// exception from either step is caught and ignored here, so a failed start leaves the list
        /// empty without any message from this method.
        /// </summary>
        public async Task InitMessage()
        {
            try
            {
                //5分钟前
                sync_time_stamp = DateTime.Now.AddMinutes(-5).ToString("yyyy-MM-dd HH:mm:ss");
                // The transfer state is awaited first, so the button label is queued before the
                // list sync begins.
                await InitTurnStatus();
                await sync_question_list();
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// Reads the state from the server and applies it with use_http false, so the value is
        /// shown in the UI but not sent back to the server.
        /// </summary>
        private async Task InitTurnStatus()
        {
            this.turn_status = await Global.HttpClient.YwSpGetTurnStatus(Helper.ConfigManager.CurrentUserName);
            SetTurnStatus(this.turn_status, false);
        }

        /// <summary>
        /// Queues the whole change on the UI thread and returns at once. With use_http true, the
        /// new state is sent as "1" or "0" before being applied locally. For example, if
        /// turn_status is false, a click passes true, the server is sent "1", and on success the
        /// label becomes "取消转派".
        /// </summary>
        private void SetTurnStatus(bool status, bool use_http)
        {
            this.Dispatcher.BeginInvoke(new ThreadDelegate(async () =>
            {
                if (use_http == true)
                {
                    String turn_oper = "";

                    if (status == true)
                    {
                        turn_oper = "1";
                    }
                    else
                    {
                        turn_oper = "0";
                    }

                    bool result = await Global.HttpClient.YwSpSetTurnStatus(Helper.ConfigManager.CurrentUserName, turn_oper);

                    // When the server rejects the change, the method returns before touching
                    // turn_status, so the field and the button label keep their previous state.
                    if (result != true)
                    {
                        MyMessageBox.Show("设置转派状态失败。", "", "");
                        return;
                    }
                }

                // The local value changes only after a successful server call, or straight away
                // when use_http is false.
                this.turn_status = status;

                if (this.turn_status == true)
                {
                    SetTurnStatusBtn.MyContent = "取消转派";
                }
                else
                {
                    SetTurnStatusBtn.MyContent = "开启转派";
                }
            }));
        }

        //退出登陆：清空MessageCenterList
        public void UnInit()
        {
            // Clears the master and filter collections and marks the initial sync as not done.
            // SelectMessageCenterList, last_sync_time and the turn state are left unchanged.
            try
            {
                this.MessageCenterList.Clear();
                this.QuestionList.Clear();
                this.init_sync_done = false;
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// 有新的短流程添加。五个入口都会触发
        /// 1、启动时，读取sqlite获得本地没有处理的记录列表，然后请求服务器，添加或修改
        /// 2、收到新的缩略信息时
        /// 3、发送信息后，修改
        /// 4、点击转派按钮时，请求处理完成，修改
        /// 5、点击已办按钮时，请求处理完成，修改
        /// </summary>
        public bool AddNewMessageRecord(MessageCenterRecord record)
        {
            // A record without an Account or QuestionId is ignored, but true is still returned, so
            // callers cannot tell it apart from an accepted record.
            if (string.IsNullOrEmpty(record.Account))
            {
                return true;
            }
            if (string.IsNullOrEmpty(record.QuestionId))
            {
                return true;
            }
            try
            {
                // The lookup and the changes run later on the UI thread. The try around this call
                // covers only the queuing, so the returned bool only reflects whether the work
                // could be scheduled.
                this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
                {
                    MessageCenterRecord oldRecord = null;
                    try
                    {
                        oldRecord = this.MessageCenterList.FirstOrDefault(d => d.QuestionId == record.QuestionId);
                    }
                    catch (System.Exception ex)
                    {
                        oldRecord = null;
                    }

                    if (oldRecord != null)
                    {
                        // oldIndex is taken before the removal below, so the replacement goes back
                        // into the same slot rather than being re-sorted the way Insert would
                        // place it.
                        int oldIndex = this.MessageCenterList.IndexOf(oldRecord);
                        int selectedIndex = 0;

                        // Only while the short-process page is shown is the user's current
                        // selection kept. On other pages the selection is moved to the updated
                        // record's slot.
                        if (Global.YwPageType == Global.ExpPageType.ShortWorkFlow)
                        {
                            selectedIndex = this.list.SelectedIndex;
                            MessageCenterRecord data = (MessageCenterRecord)this.list.SelectedItem;
                        }
                        else
                        {
                            //如果正在处理短流程业务，那么选中的索引不变
                            selectedIndex = oldIndex;
                        }

                        //先移除，重排序后再加到列表中
                        this.MessageCenterList.Remove(oldRecord);
                        //高亮不响应
                        record.UnReadCount = oldRecord.UnReadCount;
                        //转派后所有用户的短流程都要显示，需要过滤
                        if (record.QuestionState != 3 && record.QuestionState != 4)
                        {
                            //对已办做特殊处理
                            if (record.QuestionState == 2)
                            {
                                // A record already in state 2 keeps the OperTag held by the entry
                                // it replaces. UnReadCount was copied just above, so incoming
                                // records never reset the unread badge.
                                record.OperTag = oldRecord.OperTag;
                            }

                            // For example, a record at index 2 of 5 is removed, leaving 4 items,
                            // and the new version is inserted back at 2. Records in state 3 or 4
                            // are not re-inserted, so they simply leave the list.
                            this.MessageCenterList.Insert(oldIndex, record);
                        }

                        // If the record was dropped, the same index now points at the item that
                        // followed it.
                        list.SelectedIndex = selectedIndex;
                    }
                    else
                    {
                        // A new QuestionId is placed according to its QuestionState by Insert and
                        // saved to SQLite. Unlike the update path, it does not carry over any
                        // earlier unread count.
                        this.Insert(record);
                        //sqlite
                        Global.SQLiteClient.YwShortProcessAdd(record);

                        //如果列表为空，默认选中第一条
                        //当短流程正在处理业务时，新进入的短流程插入到index=0的位置，需要更新右侧的编译结果和分页信息
                        if (Global.YwPageType == Global.ExpPageType.ShortWorkFlow && this.MessageCenterList.Count == 1)
                        {
                            // A record that becomes the only entry is selected automatically, so
                            // the right-hand view opens it without a click.
                            this.SetLeftListSelectItem(0);
                        }
                    }

                    //统计总的未读数
                    this.update_unread_count(this.MessageCenterList);

                    //更新短流程列表数目信息
                    Global.MainPage.UpdateDList(this.MessageCenterList.Count);

                    // The action buttons are refreshed only when this record is the one open on
                    // the right. The flow diagram reload below runs with this record's id whatever
                    // is open.
                    if (record.QuestionId == PagesHelper.ExpShortWorkflowContentView.Questionid)//开启短流程人员和已办理的人员同时进行转派业务产生冲突bug
                    {
                        PagesHelper.ExpShortWorkflowContentView.button_Visibility(record);
                    }
                    PagesHelper.ExpShortWorkflowContentView.LoadFlowLocus(record.QuestionId);//右侧流程图更新后还需更新左侧短流程列表，这两个功能模块需要统一
                }));
            }
            catch (System.Exception ex)
            {
                // Reached only if queuing on the dispatcher fails. Errors inside the queued
                // delegate are not seen here.
                return false;
            }

            return true;
        }

        //同步服务器时发现已办的会话，需要从对话列表中移除
        public bool RemoveMessageRecord(string account)
        {
            // The account argument is compared with QuestionId, not Account. The removal, recount
            // and reselection all run later on the UI thread, and the method always returns true.
            try
            {
                this.Dispatcher.BeginInvoke(new ThreadDelegate(async () =>
                {
                    MessageCenterRecord oldRecord = null;
                    try
                    {
                        oldRecord = this.MessageCenterList.FirstOrDefault(d => d.QuestionId == account);
                    }
                    catch (System.Exception ex)
                    {
                        oldRecord = null;
                    }

                    if (oldRecord != null)
                    {
                        int oldIndex = this.MessageCenterList.IndexOf(oldRecord);
                        int selectedIndex = this.list.SelectedIndex;

                        //先移除
                        this.MessageCenterList.Remove(oldRecord);

                        //统计总的未读数
                        this.update_unread_count(this.MessageCenterList);
                        //更新短流程列表数目信息
                        Global.MainPage.UpdateDList(this.MessageCenterList.Count);

                        //如果删除的是正在打开的聊天记录，默认选中当前index
                        if (Global.YwPageType == Global.ExpPageType.ShortWorkFlow)
                        {
                            // SetLeftListSelectItem picks the item that slid into oldIndex, or the
                            // first item when oldIndex is now past the end. For example, removing
                            // the selected item at index 2 of 3 leaves 2 items, so item 0 is
                            // opened. An empty list resets the right-hand view instead.
                            if (selectedIndex == oldIndex)
                            {
                                this.SetLeftListSelectItem(oldIndex);
                            }
                        }
                    }
                }));
            }
            catch (System.Exception ex)
            {
                Global.Log.Error("remove message center record failed,the reason is:" + ex.Message.ToString());
            }

            return true;
        }


        /// <summary>
        /// Unlike most lookups here, this runs on the caller's thread without the dispatcher. It
        /// returns null for an empty id, for no match, or if enumeration throws.
        /// </summary>
        public MessageCenterRecord getMessageRecord(String Questionid)
        {
            if (string.IsNullOrEmpty(Questionid))
            {
                return null;
            }

            try
            {
                MessageCenterRecord oldRecord = null;
                try
                {
                    oldRecord = this.MessageCenterList.FirstOrDefault(d => d.QuestionId == Questionid);
                }
                catch (System.Exception ex)
                {
                    oldRecord = null;
                }

                return oldRecord;
            }
            catch (System.Exception ex)
            {
                return null;
            }
        }


        /// <summary>
        /// 加载短流程列表
        /// 没有同步时间时请求后台，否则读取sqlite中未处理的记录
        /// </summary>
        /// <returns></returns>
        private async Task<bool> LoadMessageCenterRecord()
        {
            // While last_sync_time is empty the list comes from the server. After that it comes
            // from SQLite. The master list is then rebuilt from scratch in Insert order, and the
            // loaded records are written back to SQLite.
            try
            {
                List<MessageCenterRecord> arg = null;
                if (string.IsNullOrEmpty(this.last_sync_time))
                {
                    arg = await Global.HttpClient.YwSpGetList(Helper.ConfigManager.CurrentUserName, this.last_sync_time);
                }
                else
                {
                    arg = await Global.SQLiteClient.YwShortProcessLoadAll();
                }

                //添加或修改短流程
                if (arg != null)
                {
                    // The timestamp is set before the UI rebuild is queued, so any later call
                    // takes the SQLite branch even if the rebuild has not run yet.
                    this.last_sync_time = Global.GetTimeStamp();
                    //先清空再加入
                    this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
                    {
                        this.MessageCenterList.Clear();

                        foreach (MessageCenterRecord record in arg)
                        {
                            if (record != null)
                            {
                                this.Insert(record);
                            }
                        }

                        Global.MainPage.UpdateDList(this.MessageCenterList.Count);
                    }));

                    // The SQLite write runs on a thread-pool task that is not awaited. It may
                    // overlap the queued list rebuild, and its errors are not caught by this
                    // method.
                    System.Action action = () =>
                    {
                        Global.SQLiteClient.YwShortProcessAdd(arg);
                    };
                    System.Threading.Tasks.Task.Run(action);
                }
            }
            catch (System.Exception ex)
            {
                Global.Log.Error("load message center failed,the reason is:" + ex.Message.ToString());
                return false;
            }

            return true;
        }

        //获得这些记录中last_time的最大值
        private string get_last_sync_time(List<MessageCenterRecord> records)
        {
            // Fixed-width, zero-padded timestamps sort the same way as text and as time, so the
            // largest string is the latest CreateTime. An empty input returns "". A null
            // CreateTime compares lower than "" and is skipped.
            string last_time = "";

            foreach (var m in records)
            {
                //string 按时间排序算法
                if (string.Compare(m.CreateTime, last_time) > 0)
                {
                    last_time = m.CreateTime;
                }
            }

            return last_time;
        }

       /// <summary>
       /// The master list of records. Every sync, insert, update and removal operates on this
       /// collection.
       /// </summary>
       public ObservableCollection<MessageCenterRecord> MessageCenterList = new ObservableCollection<MessageCenterRecord>();
       /// <summary>
       /// Holds the results of the last text or date search, and is reused and cleared on every
       /// search.
       /// </summary>
       public ObservableCollection<MessageCenterRecord> SelectMessageCenterList = new ObservableCollection<MessageCenterRecord>();
       /// <summary>
       /// Holds the result of the active filter button (hurry, mark, read or unread). It is a
       /// snapshot, so later changes to the master list do not show up in it until the filter is
       /// applied again.
       /// </summary>
       private ObservableCollection<MessageCenterRecord> QuestionList = new ObservableCollection<MessageCenterRecord>();

        /// <summary>
        /// Binds the list to the master collection and sets the default search range to one month
        /// back through today. It then resets every filter toggle; passing null matches no button
        /// name, so all four toggles are cleared.
        /// </summary>
        private void Page_Loaded_1(object sender, RoutedEventArgs e)
        {
            list.ItemsSource = MessageCenterList;
            IsCondition = false;
            sDatePicker.SelectedDate = DateTime.Now.Date.AddMonths(-1);
            eDatePicker.SelectedDate = DateTime.Now.Date;

            Btn_visibility(null);
        }

        //从0开始计算位置
        private async Task Insert(MessageCenterRecord record)
        {
            // Monitor locks are re-entrant, so update can hold this same lock while it calls
            // Insert without deadlocking itself.
            lock (this.MessageCenterList)
            {
                int i = 0;

                if (record.QuestionState == 1)
                {
                    i = 0;
                }
                else if (record.QuestionState == 2)
                {
                    //找到"第一个"已办，在该位置插入
                    foreach (var m in this.MessageCenterList)
                    {
                        if (m.QuestionState >= 2)
                        {
                            break;
                        }
                        else
                        {
                            i++;
                        }
                    }
                }
                else
                {
                    //办结放在最后
                    i = this.MessageCenterList.Count();
                }

                this.MessageCenterList.Insert(i, record);
            }
        }

        //更新时会删除原来的记录
        public async Task update(MessageCenterRecord record)
        {
            //先查找会话列表中是否存在
            lock (this.MessageCenterList)
            {
                var oldRecord = this.MessageCenterList.FirstOrDefault(d => d.QuestionId == record.QuestionId);
                if (oldRecord != null)
                {
                    this.MessageCenterList.Remove(oldRecord);
                }

                Insert(record);
            }
        }

        //全选
        private void allselBtn_Clicked_1(object sender)
        {
            // Acts on whatever collection the list currently shows, so select-all inside a filter
            // or search changes only those items.
            if (list.Items.Count < 1)
            {
                return;
            }
            if (!IsallSelected)
            {
                foreach (MessageCenterRecord item in list.ItemsSource)
                {
                    item.QuestionChecked = true;
                }

                allselBtn.Content = "取消";
                this.IsallSelected = true;
            }
            else
            {
                foreach (MessageCenterRecord item in list.ItemsSource)
                {
                    item.QuestionChecked = false;
                }

                allselBtn.Content = "全选";
                IsallSelected = false;
            }
        }

        //退办
        private void alldoneBtn_Clicked_1(object sender)
        {
            try
            {
                //先加载要退办的对话
                List<string> questions = new List<string>();
                foreach (MessageCenterRecord item in list.ItemsSource)
                {
                    if (item.QuestionChecked && item.QuestionState == 1)
                    {
                        questions.Add(item.QuestionId);
                    }
                }

                if (questions.Count() > 0)
                {

                    System.Threading.Tasks.Task.Factory.StartNew(() => 
                    {
                        this.Dispatcher.BeginInvoke(new ThreadDelegate(async () =>
                        {
                            YwHttpRequestResult result = await Global.HttpClient.YwSpRefer(Helper.ConfigManager.CurrentUserName, questions);
                            //无论成功与否都移除短流程
                            if (result.status == 0)
                            {
                                string lists = result.data ?? string.Empty;
                                // result.data is read as ids separated by ", ". Each id listed
                                // there is kept, and the rest are removed. For example, questions
                                // [a,b,c] with data "b, c" removes only a. With a non-zero status
                                // nothing is subtracted, so all three are removed.
                                List<string> slist = new List<string>(lists.Split(new [] { ", " }, StringSplitOptions.RemoveEmptyEntries));
                                foreach (string data in slist)
                                {
                                    questions.Remove(data);
                                }
                            }
                            // Each remaining id is removed from the list, where
                            // RemoveMessageRecord matches it against QuestionId, and deleted from
                            // SQLite.
                            foreach (string item in questions)
                            {
                                //从对话列表移除
                                this.RemoveMessageRecord(item);
                                //删除已办记录
                                Global.SQLiteClient.YwShortProcessDelete(item);
                            }
                        }));
                    });
                }
            }
            catch (System.Exception ex)
            {
                
            }
        }

        //搜索过滤
        private void search_TextChangedEvent_1(object sender, string value)
        {
            try
            {
                if (value.Length == 0)
                {
                    if (IsCondition == true)
                    {
                        list.ItemsSource = this.QuestionList;
                    }
                    else
                    {
                        list.ItemsSource = this.MessageCenterList;
                    }
                    return;
                }
                ObservableCollection<MessageCenterRecord> TmpList = null;
                if (IsCondition == false)
                {
                    TmpList = this.MessageCenterList;
                }
                else
                {
                    TmpList = this.QuestionList;
                }
                // Clearing the shared search collection updates any view already bound to it
                // before the new matches are added.
                SelectMessageCenterList.Clear();
                foreach (var i in TmpList)
                {
                    // Matches are case-sensitive substrings of LastMessage, YwQuestionName or
                    // QuestionCname, and each record is added at most once.
                    if (i.LastMessage.Contains(value))
                    {
                        SelectMessageCenterList.Add(i);
                    }
                    else if (i.YwQuestionName.Contains(value))
                    {
                        SelectMessageCenterList.Add(i);
                    }
                    else if (i.QuestionCname.Contains(value))
                    {
                        SelectMessageCenterList.Add(i);
                    }
                }

                list.ItemsSource = SelectMessageCenterList;

            }
            catch (System.Exception ex)
            {
                Global.Log.Error("search message center failed,the reason is:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Asks for the opposite of the current state and writes it to the server, so the label
        /// only flips if the server accepts the change.
        /// </summary>
        private void SetTurnStatusBtn_Clicked_1(object sender)
        {
            SetTurnStatus(!this.turn_status, true);
        }

        /// <summary>
        /// 
        /// 添加新的短流程会话时增加未读数
        /// 查看我的会话时清除
        /// </summary>
        /// <param name="account"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public async Task<bool> UpdateMessageRecordUnRead(string account, int count = 0)
        {
            try
            {
                if (this.MessageCenterList.Count() <= 0)
                {
                    return true;
                }

                //线程安全
                this.Dispatcher.BeginInvoke(new ThreadDelegate(async () =>
                {
                    MessageCenterRecord data = null;
                    try
                    {
                        data = this.MessageCenterList.FirstOrDefault(d => d.Account == account);
                    }
                    catch (System.Exception ex)
                    {
                        data = null;
                    }

                    if (data != null)
                    {
                        if (count == 0)
                        {
                            //清0
                            data.UnReadCount = 0;
                            //数据写入sqlite
                            Global.SQLiteClient.YwShortProcessUpdateUnreadCount(data.QuestionId, 0);
                        }
                        else
                        {
                            if (data.Account != PagesHelper.ExpShortWorkflowContentView.CurrentAccount)//后台运行的短流程有消息到来时，加入未读数
                            {
                                //添加已有用户未读数
                                data.UnReadCount += count;
                            }

                            if (data.UnReadCount > 0)
                            {
                                //数据写入sqlite
                                Global.SQLiteClient.YwShortProcessUpdateUnreadCount(data.QuestionId, data.UnReadCount);
                            }
                        }
                        //统计总的未读数
                        this.update_unread_count(this.MessageCenterList);
                    }
                }));
            }
            catch (System.Exception ex)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shows or hides the search row and date pickers, and switches the button text to match.
        /// It does not touch the list contents.
        /// </summary>
        private void searchBtn_Clicked_1(object sender)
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
                    searchLine.Visibility = Visibility.Collapsed;
                    netSearch.Visibility = Visibility.Collapsed;
                    searchBtn.MyContent = "搜索";
                    IssearchOpen = false;
                }
            }
            catch (System.Exception ex)
            {
            }
        }
        /// <summary>
        /// One open-flag per filter button. Btn_visibility clears all but the one being clicked, so
        /// at most one filter is active at a time.
        /// </summary>
        bool IsCuiBtnOpen = false;
        bool IschatOpen = false;
        bool IsmarkBtnOpen = false;
        /// <summary>
        /// Set by a date or text search and cleared by IB_Cancle_Clicked. While it is set, the
        /// filter buttons draw from the search results instead of the master list.
        /// </summary>
        bool Issearch = false;
        /// <summary>
        /// Toggles a filter that shows only records with QuestionHurry set. The source is the
        /// search results when a search is active, otherwise the master list. The unread total and
        /// the main page count then follow the collection being shown, not the whole master list.
        /// </summary>
        private void CuiBtn_Clicked(object sender,MouseButtonEventArgs e)
        {
            try
            {
                // The named toggle is not reset by this call, so the check below still sees the
                // previous state of this button, while the other toggles are cleared.
                Btn_visibility("CuiBtn");
                if (IsCuiBtnOpen == false)
                {
                    QuestionList.Clear();
                    if (Issearch)
                    {
                        for (int i = 0; i < this.SelectMessageCenterList.Count; i++)
                        {
                            if (this.SelectMessageCenterList[i].QuestionHurry == true)
                            {
                                QuestionList.Add(this.SelectMessageCenterList[i]);
                            }

                        }
                    }
                    else
                    {
                        for (int i = 0; i < this.MessageCenterList.Count; i++)
                        {
                            if (this.MessageCenterList[i].QuestionHurry == true)
                            {
                                QuestionList.Add(this.MessageCenterList[i]);
                            }

                        }
                    }

                    list.ItemsSource = QuestionList;
                    this.update_unread_count(this.QuestionList);
                    //更新短流程列表数目信息
                    Global.MainPage.UpdateDList(this.QuestionList.Count);
                    CuihBtn.Visibility = Visibility.Visible;
                    CuiBtn.Visibility = Visibility.Collapsed;
                    IsCuiBtnOpen = true;
                    IsCondition = true;
                }
                else
                {
                    if (Issearch)
                    {
                        list.ItemsSource = SelectMessageCenterList;
                        this.update_unread_count(this.SelectMessageCenterList);
                        //更新短流程列表数目信息
                        Global.MainPage.UpdateDList(this.SelectMessageCenterList.Count);
                    }
                    else
                    {
                        list.ItemsSource = MessageCenterList;
                        this.update_unread_count(this.MessageCenterList);
                        //更新短流程列表数目信息
                        Global.MainPage.UpdateDList(this.MessageCenterList.Count);
                    }
                    CuiBtn.Visibility = Visibility.Visible;
                    CuihBtn.Visibility = Visibility.Collapsed;
                    IsCuiBtnOpen = false;
                    IsCondition = false;
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// The same toggle pattern as CuiBtn_Clicked, keeping records with UnReadCount above zero.
        /// The snapshot does not change when unread counts change later.
        /// </summary>
        private void chatBtn_Clicked_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Btn_visibility("chatBtn");
                if (IschatOpen == false)
                {
                    QuestionList.Clear();
                    if (Issearch)
                    {
                        for (int i = 0; i < this.SelectMessageCenterList.Count; i++)
                        {
                            if (this.SelectMessageCenterList[i].UnReadCount >0)
                            {
                                QuestionList.Add(this.SelectMessageCenterList[i]);
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < this.MessageCenterList.Count; i++)
                        {
                            if (this.MessageCenterList[i].UnReadCount > 0)
                            {
                                QuestionList.Add(this.MessageCenterList[i]);
                            }
                        }
                    }
                    list.ItemsSource = QuestionList;
                    this.update_unread_count(this.QuestionList);
                    //更新短流程列表数目信息
                    Global.MainPage.UpdateDList(this.QuestionList.Count);
                    chathBtn.Visibility = Visibility.Visible;
                    chatBtn.Visibility = Visibility.Collapsed;
                    IschatOpen = true;
                    IsCondition = true;
                }
                else
                {
                    if (Issearch)
                    {
                        list.ItemsSource = SelectMessageCenterList;
                        this.update_unread_count(this.SelectMessageCenterList);
                        //更新短流程列表数目信息
                        Global.MainPage.UpdateDList(this.SelectMessageCenterList.Count);
                    }
                    else
                    {
                        list.ItemsSource = MessageCenterList;
                        this.update_unread_count(this.MessageCenterList);
                        //更新短流程列表数目信息
                        Global.MainPage.UpdateDList(this.MessageCenterList.Count);
                    }
                    chatBtn.Visibility = Visibility.Visible;
                    chathBtn.Visibility = Visibility.Collapsed;
                    IschatOpen = false;
                    IsCondition = false;
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Clears every open-flag except the one named by btn and shows all four normal buttons.
        /// The caller then swaps its own button for the highlighted version if it is opening.
        /// </summary>
        private void Btn_visibility(string btn)
        {
            try
            {
                if (btn != "CuiBtn")
                {
                    this.IsCuiBtnOpen = false;
                }
                if (btn != "markBtn")
                {
                    this.IsmarkBtnOpen = false;
                }
                if (btn != "readBtn")
                {
                    this.IsreadBtnOpen = false;
                }
                if (btn != "chatBtn")
                {
                    this.IschatOpen = false;
                }

                CuiBtn.Visibility = Visibility.Visible;
                CuihBtn.Visibility = Visibility.Collapsed;
                markBtn.Visibility = Visibility.Visible;
                markhBtn.Visibility = Visibility.Collapsed;
                readBtn.Visibility = Visibility.Visible;
                readhBtn.Visibility = Visibility.Collapsed;
                chatBtn.Visibility = Visibility.Visible;
                chathBtn.Visibility = Visibility.Collapsed;
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Issearch is set before validation, so it stays true even when the date check fails or a
        /// date picker is empty. In that case SelectedDate.Value throws, and the exception is
        /// logged.
        /// </summary>
        private void search_Clicked_1(object sender)
        {
            Issearch = true;
            try
            {
                LoadingWindow lw = new LoadingWindow();
                // The start bound uses 00:00:00 and the end bound 23:59:59, so both chosen days
                // are fully included in the text comparison later.
                string startDate = sDatePicker.SelectedDate.Value.ToString("yyyy-MM-dd 00:00:00");
                string endDate = eDatePicker.SelectedDate.Value.ToString("yyyy-MM-dd 23:59:59");
                DateTime dt1 = DateTime.Parse(startDate);
                DateTime dt2 = DateTime.Parse(endDate);
                TimeSpan ts = dt2 - dt1;
                if (ts.Days < 0)
                {
                    MyMessageBox.Show("您选择的时间范围不正确，起始时间不能晚于结束时间!", "", "");
                    return;
                }
                // The text is read here, on the UI thread, because the background task below
                // cannot access the control.
                string value = search.CurrentText;

                // The loading dialog opens with ShowDialog inside a queued delegate. That runs a
                // nested dispatcher loop, so the queued filter and the timer ticks still run while
                // it is open. The dialog always stays open for a fixed 3 seconds, and the refresh
                // button is then swapped for the cancel button.
                Task.Run(async () => 
                {
                    Start_wait(lw);
                    this.QueryMessageRerordByCondition(value, startDate, endDate);
                    await Task.Delay(3000);
                    Stop_wait(lw);
                    this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
                    {
                        this.refresh.Visibility = Visibility.Collapsed;
                        this.IB_Cancle.Visibility = Visibility.Visible;
                    }));
                });
            }
            catch (System.Exception ex)
            {
                Global.Log.Error("search message center failed,the reason is:" + ex.Message.ToString());
            }
        }

        //查询已处理会话
        private async Task QueryMessageRerordByCondition(string value, string startDate, string endDate)
        {
            try
            {
                this.Dispatcher.BeginInvoke(new ThreadDelegate(async () =>
                {
                    if (value.Length == 0)
                    {
                        if (IsCondition)
                        {
                            list.ItemsSource = QuestionList;
                        }
                        else
                        {
                            list.ItemsSource = MessageCenterList;
                        }
                    }

                    else
                    {
                        ObservableCollection<MessageCenterRecord> TmpList = null;

                        if (IsCondition == false)
                        {
                            TmpList = this.MessageCenterList;
                        }
                        else
                        {
                            TmpList = this.QuestionList;
                        }

                        if (TmpList != null && TmpList.Count > 0)
                        {
                            //本地列表查询
                            SelectMessageCenterList.Clear();
                            foreach (var i in TmpList)
                            {
                                //处理过滤器选中的数据
                                if (string.IsNullOrEmpty(startDate) || string.IsNullOrEmpty(endDate) || (string.Compare(i.CreateTime, startDate) >= 0 && string.Compare(i.CreateTime, endDate) <= 0))
                                {
                                    if (i.LastMessage.Contains(value))
                                    {
                                        SelectMessageCenterList.Add(i);
                                    }
                                    else if (i.YwQuestionName.Contains(value))
                                    {
                                        SelectMessageCenterList.Add(i);
                                    }
                                    else if (i.QuestionCname.Contains(value))
                                    {
                                        SelectMessageCenterList.Add(i);
                                    }
                                }
                            }

                            list.ItemsSource = SelectMessageCenterList;

                            this.update_unread_count(this.SelectMessageCenterList);
                            //更新短流程列表数目信息
                            Global.MainPage.UpdateDList(this.SelectMessageCenterList.Count);
                        }
                    }
                }));
            }
            catch (System.Exception ex)
            {
                Global.Log.Error("短流程查询失败,原因:" + ex.Message.ToString());
            }
        }

        //单击刷新
        private void refresh_Clicked_1(object sender)
        {
            LoadingWindow lw = new LoadingWindow();
            list.ItemsSource = MessageCenterList;
            Task.Run(async () =>
            {
                Start_wait(lw);
                await this.sync_question_list();
                await Task.Delay(3000);
                Stop_wait(lw);
            });
        }

        /// <summary>
        /// Only queues the work and returns at once. When the work runs, it resets the frame
        /// counter, makes sure the refresh icon shows instead of the cancel icon, starts the timer
        /// and opens the window modally.
        /// </summary>
        public async Task Start_wait(Window win)
        {
            this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
            {
                i = 0;

                if (this.refresh.Visibility == Visibility.Collapsed)
                {
                    this.IB_Cancle.Visibility = Visibility.Collapsed;
                    this.refresh.Visibility = Visibility.Visible;
                }

                refresh_timer.Start();
                win.ShowDialog();
            }));
        }

        /// <summary>
        /// Stops the animation, puts back frame 0, which is the idle icon, and closes the window
        /// that Start_wait opened.
        /// </summary>
        public async Task Stop_wait(Window win)
        {
            this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
            {
                i = 0;

                refresh_timer.Stop();
                refresh.ImageSource = Helper.ViewsHelper.GetAnimationImage(0);

                win.Close();
            }));
        }

        /// <summary>
        /// Set after every sync attempt, whether it succeeded or not, and cleared by UnInit.
        /// </summary>
        private bool init_sync_done = false;

        //请求短流程列表 return: MessageCenterRecord[]
        private async Task sync_question_list()
        {
            try
            {
                List<MessageCenterRecord> arg = await Global.HttpClient.YwSpGetList(Helper.ConfigManager.CurrentUserName, this.last_sync_time);

                this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
                {
                    if (arg != null)
                    {
                        //添加/修改短流程
                        this.add_new_question_from_request(arg);

                        //更新短流程列表数目信息
                        Global.MainPage.UpdateDList(this.MessageCenterList.Count);

                        this.init_sync_done = true;
                    }
                    else
                    {
                        this.init_sync_done = true;
                        MyMessageBox.Show("同步短流程列表接口异常，请联系系统管理员解决。", "", "");
                    }
                }));
            }
            catch(System.Exception ex)
            {
                Global.Log.Error("sync_question_list failed,the reason is:" + ex.Message.ToString());
                this.init_sync_done = true;
                MyMessageBox.Show("同步短流程列表接口异常，请联系系统管理员解决。", "", "");
            }
        }


        //移除列表中已办结或不在本次同步结果中的短流程
        private void remove_question_from_request(List<MessageCenterRecord> q_list)
        {
            // Records to drop are collected first and removed in a second pass. Removing from an
            // ObservableCollection while a foreach is running over it throws.
            List<MessageCenterRecord> arr = new List<MessageCenterRecord>();
            foreach (var Qrecord in this.MessageCenterList)
            {
                //为了确保对所有已有的记录进行过滤
                if (Qrecord.QuestionState == 3 || Qrecord.QuestionState == 4)
                {
                    // Closed states 3 and 4 are dropped even when the server still returns them.
                    arr.Add(Qrecord);
                    continue;
                }
                MessageCenterRecord r = null;
                try
                {
                    r = q_list.Find((@record) => {
                        return @record.QuestionId == Qrecord.QuestionId;
                    });
                }
                catch (System.Exception ex)
                {
                    r = null;
                }

                // A record the server no longer returns is dropped. For example, with local [A
                // state 1, B state 3, C state 2] and a server list of [A], B and C are removed.
                if (r == null)
                {
                    arr.Add(Qrecord);
                }
            }

            foreach (var record in arr)
            {
                this.MessageCenterList.Remove(record);
                Global.SQLiteClient.YwShortProcessDelete(record.QuestionId);
                // Each removal is also deleted from SQLite, and if that record is the one open on
                // the right, the view is reset.
                this.flush_op_page(record.QuestionId);
            }
        }

        /// <summary>
        /// Acts only on the short-process page, when the open view shows this id. The view is then
        /// replaced by a new, disabled one, and the frame navigates to it.
        /// </summary>
        private void flush_op_page(string question_id)
        {
            if (Global.YwPageType == Global.ExpPageType.ShortWorkFlow && PagesHelper.ExpShortWorkflowContentView != null && PagesHelper.ExpShortWorkflowContentView.Questionid == question_id)
            {
                //刷新右侧聊天对话
                PagesHelper.ExpShortWorkflowContentView = new ExpShortWorkflowContentView();
                PagesHelper.ExpShortWorkflowContentViewDisable();
                Global.MainPage.ContentFrame.Navigate(PagesHelper.ExpShortWorkflowContentView);
            }
        }


        /// <summary>
        /// It is async void, so callers cannot await it. sync_question_list marks the sync done
        /// before this finishes. Removal runs first, and each server record is then either added as
        /// new or updated and moved by state.
        /// </summary>
        private async void add_new_question_from_request(List<MessageCenterRecord> q_list)
        {
            this.remove_question_from_request(q_list);

            foreach (MessageCenterRecord rec in q_list)
            {
                MessageCenterRecord r = null;

                try
                {
                    r = this.MessageCenterList.FirstOrDefault(d => d.QuestionId == rec.QuestionId);
                }
                catch (System.Exception ex)
                {
                    r = null;
                }

                if (r == null)
                {
                    // The unread count is restored from SQLite, so a record that comes back keeps
                    // the badge it had stored.
                    int tcount = await GetUnreadCount(rec);
                    rec.UnReadCount = tcount;

                    //数据写入sqlite
                    Global.SQLiteClient.YwShortProcessAdd(rec);

                    //加入我的会话
                    Global.XMPPClient.RequestJoinChatroom(rec.Account, Helper.ConfigManager.CurrentUserName + "@" + Global.XMPPClient.IM_Server);// 从服务器请求加入多人聊天室

                    this.Insert(rec);
                }
                else
                {
                    // Existing records are moved to their state position by update. The server
                    // copy replaces the local one, unread count included.
                    await update(rec);
                }
            }


            //统计总的未读数
            this.update_unread_count(this.MessageCenterList);
            this.init_sync_done = true;
        }


        /// <summary>
        ///  从sqlite获得短流程的未读数
        /// </summary>
        /// <param name="msgRecord"></param>
        private async Task<int> GetUnreadCount(MessageCenterRecord msgRecord)
        {
            int count = Global.SQLiteClient.YwShortProcessGetUnreadCount(msgRecord.QuestionId);
            return count;
        }

        //设置左侧列表选中项
        public void set_selected_item(int index)
        {
            try
            {
                this.list.SelectedIndex = index;
            }
            catch (System.Exception ex)
            {

            }
        }

        //点击左侧列表项，右侧打开该短流程
        private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MessageCenterRecord record = this.list.SelectedItem as MessageCenterRecord;
            if (record != null && Global.YwPageType == Global.ExpPageType.ShortWorkFlow)
            {
                Global.MainPage.LoadContentViewDetailChat(record);
            }
        }

        //判断会话是否已经开启
        public bool IsRecordInListbyAccount(String Account)
        {


            if (MessageCenterList.FirstOrDefault(d => d.Account == Account) != null)
                return true;

            return false;
        }



        #region 质询标记
        //质询状态，并行走流程
        /// <summary>
        /// 设置指定短流程的质询状态
        /// 1 true，false
        /// 2 如果是true,在查看时自动设置false
        ///   如果是false,添加新的质询时设置true
        /// </summary>
        /// <param name="sp_id"></param>
        /// <param name="hurry_state"></param>
        /// <returns></returns>
        public bool SetQuestionHurryState(string sp_id, bool hurry_state)
        {
            if (string.IsNullOrEmpty(sp_id))
            {
                return true;
            }
            try
            {
                this.Dispatcher.BeginInvoke(new ThreadDelegate(() => 
                {
                    MessageCenterRecord data = null;
                    try
                    {
                        data = this.MessageCenterList.FirstOrDefault(d => d.QuestionId == sp_id);
                    }
                    catch (System.Exception ex)
                    {
                        data = null;
                    }

                    if (data != null)
                    {
                        data.QuestionHurry = hurry_state;
                    }
                }));
            }
            catch (System.Exception ex)
            {
                return false;
            }

            return true;
        }

        //质询状态列表查看

        /// <summary>
        /// 重写Click事件 标记事件
        /// 筛选，未读事件，质询事件，之后加入抄送状态的跳转
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void markBtn_Clicked(object sender,MouseButtonEventArgs e)
        {
            try
            {
                Btn_visibility("markBtn");
                if (IsmarkBtnOpen == false)
                {
                    QuestionList.Clear();
                    if (Issearch)
                    {
                    for (int i = 0; i < this.SelectMessageCenterList.Count; i++)
                    {
                        if (this.SelectMessageCenterList[i].Questionmark == true)
                        {
                            QuestionList.Add(this.SelectMessageCenterList[i]);
                        }

                    }
                }
                    else
                    {
                        for (int i = 0; i < this.MessageCenterList.Count; i++)
                        {
                            if (this.MessageCenterList[i].Questionmark == true)
                            {
                                QuestionList.Add(this.MessageCenterList[i]);
                            }

                        }
                    }
                    

                    list.ItemsSource = QuestionList;
                    this.update_unread_count(this.QuestionList);
                    //更新短流程列表数目信息
                    Global.MainPage.UpdateDList(this.QuestionList.Count);

                    markhBtn.Visibility = Visibility.Visible;
                    markBtn.Visibility = Visibility.Collapsed;
                    IsmarkBtnOpen = true;
                    IsCondition = true;
                }
                else
                {
                    if (Issearch)
                    {
                        list.ItemsSource = SelectMessageCenterList;
                        this.update_unread_count(this.SelectMessageCenterList);
                        //更新短流程列表数目信息
                        Global.MainPage.UpdateDList(this.SelectMessageCenterList.Count);
                    }
                    else
                    {
                        list.ItemsSource = MessageCenterList;
                        this.update_unread_count(this.MessageCenterList);
                        //更新短流程列表数目信息
                        Global.MainPage.UpdateDList(this.MessageCenterList.Count);
                    }
                    markBtn.Visibility = Visibility.Visible;
                    markhBtn.Visibility = Visibility.Collapsed;
                    IsmarkBtnOpen = false;
                    IsCondition = false;
                }
            }
            catch (System.Exception ex)
            {
            }
        }
        #endregion



        #region 已读/未读
        /// <summary>
        /// Open-flag for the read filter, cleared by Btn_visibility whenever another filter button
        /// is clicked.
        /// </summary>
        bool IsreadBtnOpen = false;
        /// <summary>
        /// The same toggle pattern, keeping records whose Questionread is true, from the search
        /// results or the master list.
        /// </summary>
        private void readBtn_Clicked(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Btn_visibility("readBtn");
                if (IsreadBtnOpen == false)
                {
                    QuestionList.Clear();
                    if (Issearch)
                    {
                        for (int i = 0; i < this.SelectMessageCenterList.Count; i++)
                        {
                            if (this.SelectMessageCenterList[i].Questionread == true)
                            {
                                QuestionList.Add(this.SelectMessageCenterList[i]);
                            }

                        }
                    }
                    else
                    {
                        for (int i = 0; i < this.MessageCenterList.Count; i++)
                        {
                            if (this.MessageCenterList[i].Questionread == true)
                            {
                                QuestionList.Add(this.MessageCenterList[i]);
                            }

                        }
                    }

                    list.ItemsSource = QuestionList;
                    this.update_unread_count(this.QuestionList);
                    //更新短流程列表数目信息
                    Global.MainPage.UpdateDList(this.QuestionList.Count);

                    readhBtn.Visibility = Visibility.Visible;
                    readBtn.Visibility = Visibility.Collapsed;
                    IsreadBtnOpen = true;
                    IsCondition = true;
                }
                else
                {
                    if (Issearch)
                    {
                        list.ItemsSource = SelectMessageCenterList;
                        this.update_unread_count(this.SelectMessageCenterList);
                        //更新短流程列表数目信息
                        Global.MainPage.UpdateDList(this.SelectMessageCenterList.Count);
                    }
                    else
                    {
                        list.ItemsSource = MessageCenterList;
                        this.update_unread_count(this.MessageCenterList);
                        //更新短流程列表数目信息
                        Global.MainPage.UpdateDList(this.MessageCenterList.Count);
                    }
                    readBtn.Visibility = Visibility.Visible;
                    readhBtn.Visibility = Visibility.Collapsed;
                    IsreadBtnOpen = false;
                    IsCondition = false;
                }
            }
            catch (System.Exception ex)
            {
            }
        }
        #endregion


        //统计总的未读数
        private void update_unread_count(ObservableCollection<MessageCenterRecord> list)
        {
            try
            {
                this.Dispatcher.BeginInvoke(new ThreadDelegate(() => 
                {
                    TotalUnReadCount = 0;
                    foreach (MessageCenterRecord rec in list)
                    {
                        TotalUnReadCount = TotalUnReadCount + rec.UnReadCount;
                    }

                    //更新桌面提示信息
                    Global.MainPage.UpdateDNumNotify(this.TotalUnReadCount);
                }));
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Written only by update_unread_count, and reset to 0 before each sum.
        /// </summary>
        private int TotalUnReadCount = 0;//待处理未读总数


        //点击X还原
        private void IB_Cancle_Clicked(object sender)
        {
            this.Issearch = false;
            LoadingWindow lw = new LoadingWindow();
            list.ItemsSource = MessageCenterList;
            Task.Run(async () =>
            {
                Start_wait(lw);
                await sync_question_list();
                await Task.Delay(3000);
                //统计总的未读数
                this.update_unread_count(this.MessageCenterList);
                //更新短流程列表数目信息
                Global.MainPage.UpdateDList(this.MessageCenterList.Count);
                Stop_wait(lw);
                this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
                {
                    this.IB_Cancle.Visibility = Visibility.Collapsed;
                    this.refresh.Visibility = Visibility.Visible;
                }));
            });
        }

        /// <summary>
        /// True while a filter button shows QuestionList. Search and text filtering then read from
        /// that snapshot instead of the master list.
        /// </summary>
        private bool IsCondition = false;
        private bool IsallSelected = false;
        private bool IssearchOpen = false;

        //计时器设置
        private void DRefreshtimerOut(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
            {
                i = i + 1;
                if (i % 4 == 1)
                    refresh.ImageSource = Helper.ViewsHelper.GetAnimationImage(1);
                else if (i % 4 == 2)
                    refresh.ImageSource = Helper.ViewsHelper.GetAnimationImage(2);
                else if (i % 4 == 3)
                    refresh.ImageSource = Helper.ViewsHelper.GetAnimationImage(3);
                else if (i % 4 == 0)
                    refresh.ImageSource = Helper.ViewsHelper.GetAnimationImage(4);


            }));
        }

        /// <summary>
        /// Starts the animation from frame counter 0 without opening any window.
        /// </summary>
        private void start_refresh()
        {
            i = 0;
            refresh_timer.Start();
        }

        /// <summary>
        /// Stops the animation and queues frame 0 so the icon comes to rest.
        /// </summary>
        private void stop_refresh()
        {
            i = 0;
            refresh_timer.Stop();
            this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
            {
                refresh.ImageSource = Helper.ViewsHelper.GetAnimationImage(0);
            }));
        }

        //加载UI和会话的关系，服务器状态的关系

        public void SetLeftListSelectItem(int index)
        {
            this.Dispatcher.BeginInvoke(new ThreadDelegate(async () =>
            {
                if (this.MessageCenterList.Count == 0)
                {
                    PagesHelper.ExpShortWorkflowContentView.MessageList.Clear();
                    PagesHelper.ExpShortWorkflowContentView = new ExpShortWorkflowContentView();
                    PagesHelper.ExpShortWorkflowContentViewDisable();
                    Global.MainPage.ContentFrame.Navigate(PagesHelper.ExpShortWorkflowContentView);
                }
                else
                {
                    // index is compared with the master list even when a filtered collection is
                    // being shown.
                    if (this.MessageCenterList.Count - 1 >= index)
                    {
                        this.list.SelectedItem = this.MessageCenterList[index];
                        //更改右侧内容
                        PagesHelper.ExpShortWorkflowContentViewEnable();
                        Global.MainPage.ContentFrame.Navigate(PagesHelper.ExpShortWorkflowContentView);
                        //等待聊天的新窗口加载完成
                        await PagesHelper.ExpShortWorkflowContentView.ChangeChatAccount(this.MessageCenterList[index]);
                    }
                    else
                    {
                        this.list.SelectedItem = this.MessageCenterList[0];
                        //更改右侧内容
                        PagesHelper.ExpShortWorkflowContentViewEnable();
                        Global.MainPage.ContentFrame.Navigate(PagesHelper.ExpShortWorkflowContentView);
                        //等待聊天的新窗口加载完成
                        await PagesHelper.ExpShortWorkflowContentView.ChangeChatAccount(this.MessageCenterList[0]);
                    }
                }
            }));
        }
    }
}
