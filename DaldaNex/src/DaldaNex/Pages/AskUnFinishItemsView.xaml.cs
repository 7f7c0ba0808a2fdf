/*
 * Shows a WPF page listing unfinished question records from the shared
 * AskQuestionUnFinishedViewModel.Call instance, with an animated refresh button, a date-range text
 * search and a toggle that shows or hides the search bar. The constructor sets that view model as
 * DataContext and subscribes to its PropertyChanged, so the view model drives list selection
 * ("SelectedItemIndex") and the end of the refresh animation ("StopRefresh"). Refresh and cancel
 * both start the timer animation and call RefreshItems, and the animation runs until the view
 * model raises "StopRefresh". A search swaps the refresh button for the cancel button, and
 * Start_wait swaps them back. Selecting a record clears its unread count and hands it to the main
 * page.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DaldaNex.Helper;
using DaldaNex.ViewModels;
using DaldaNex.Controls;
using DaldaNex.Pages;
using DaldaNex;

namespace DaldaNex.Pages
{
    /// <summary>
    /// AskUnFinishItemsView.xaml 的交互逻辑
    /// </summary>
    public partial class AskUnFinishItemsView : Page
    {
        /// <summary>
        /// Ticks every 100 ms while a refresh is pending, and each tick advances
        /// refreshButtonStateCount to the next animation frame.
        /// </summary>
        DispatcherTimer refreshButton_Timer = new DispatcherTimer();
        #region 查询UI
        /// <summary>
        /// True while the search bar is expanded; only searchBtn_Clicked flips it.
        /// </summary>
        bool isSearchState=false;
        #endregion
        #region 网络更新UI
        /// <summary>
        /// Frame number passed to GetAnimationImage; Start_wait and Stop_wait reset it to 0, so
        /// every refresh animation begins from the same frame.
        /// </summary>
        int refreshButtonStateCount = 0;
        #endregion
        #region refresh Default button image animation UI
        /// <summary>
        /// refresh Default button image animation UI
        /// 刷新按钮图片处理
        /// </summary>
        private void refreshButton_Timer_Callback(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke((ThreadDelegate)(() =>
            {
                refreshButtonStateCount++;
                refresh.ImageSource = ViewsHelper.GetAnimationImage(refreshButtonStateCount);
            }));
        }
        #endregion
        /// <summary>
        /// 同步响应函数
        /// 设置listbox选中项
        /// </summary> 
        /// <param name="sender"></param>
        /// <param name="e">
        /// ’PropertyName为SelectedItemIndex：listbox选择任务
        /// 'PropertyName为StopRefresh：停止刷新等待
        /// </param>
        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Each case is queued through the Dispatcher, so the control updates run on the UI
            // thread whichever thread raised the event.
            if (e.PropertyName == "SelectedItemIndex")
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    list.SelectedIndex = ViewModel.SelectedItemIndex;
                }));
            }
            else if (e.PropertyName == "StopRefresh")
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    // Stop_wait contains no await, so it finishes synchronously inside this queued
                    // call.
                    Stop_wait();
                }));
            }
        }
        AskQuestionUnFinishedViewModel ViewModel
        {
            get
            {
                // The as cast yields null when DataContext is not this view model type, which is
                // why the constructor checks before subscribing.
                return this.DataContext as AskQuestionUnFinishedViewModel;
            }
        }

        public AskUnFinishItemsView()
        {
            InitializeComponent();
            // 100 ms gives ten animation frames per second.
            refreshButton_Timer.Interval = TimeSpan.FromMilliseconds(100);
            refreshButton_Timer.Tick += refreshButton_Timer_Callback;
            this.Loaded += Self_Loaded;
            // Must come before the subscription below, because ViewModel reads DataContext.
            this.DataContext = AskQuestionUnFinishedViewModel.Call;
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged +=
                    ViewModel_PropertyChanged;
            }
        }
        private void Self_Loaded(object sender, RoutedEventArgs e)
        {
            // The default search range runs from one month ago to today, which also gives
            // search_img_Clicked non-empty pickers.
            sDatePicker.SelectedDate = DateTime.Now.AddMonths(-1);
            eDatePicker.SelectedDate = DateTime.Now.Date;
            // The list is fetched the first time the page is shown.
            if (ViewModel.Items.Count == 0)
            {
                refresh_Clicked(null);
            }
        }

        /// <summary>
        /// 选中的问题在提问端主页右侧显示
        /// </summary>
        private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MessageCenterRecord record = list.SelectedItem as MessageCenterRecord;
            // Selection changes while the page is hidden, such as one set through
            // SelectedItemIndex, do not open the record.
            if (record == null || !IsVisible)
                return;
            record.UnReadCount = 0;
            Global.MainPageTW.YwChatWithBody_Ask(record);
        }

        #region 启动刷新等待 async
        /// <summary>
        /// 启动刷新等待 async
        /// 执行refreshButton_Timer开启，刷新按钮图片开始移动
        /// </summary>
        private async Task Start_wait()
        {
            refreshButtonStateCount = 0;
            // After a search the refresh button is collapsed and cancel is shown; this swaps them
            // back so the animation is visible.
            if (refresh.Visibility == Visibility.Collapsed)
            {
                IB_Cancle.Visibility = System.Windows.Visibility.Collapsed;
                refresh.Visibility = System.Windows.Visibility.Visible;
            }
            refreshButton_Timer.Start();
        }
        #endregion
        #region 停止刷新等待 async
        /// <summary>
        /// 执行refreshButton_Timer关闭，刷新按钮图片停止移动
        /// 最底层动画图片获取函数被调用
        /// </summary>
        private async Task Stop_wait()
        {
            refreshButtonStateCount = 0;
            refreshButton_Timer.Stop();
            refresh.ImageSource = ViewsHelper.GetAnimationImage(-1);
        }
        #endregion
        #region refreshButton事件
        /// <summary>
        ///refreshButton事件 
        ///开启列表加载动画，异步调用RefreshItems,刷新未结案列表
        /// </summary>
        /// <param name="sender"></param>
        private void refresh_Clicked(Object sender)
        {
            // Start_wait has no await, so the timer is already running when RefreshItems is
            // called.
            Start_wait();
            ViewModel.RefreshItems();
        }
        #endregion
        #region 查询点击事件
        /// <summary>
        /// 查询点击事件
        /// </summary>
        /// <param name="sender"></param>
        private void search_img_Clicked(Object sender)
        {
            try
            {
                //1.查询条件
                string sTime = sDatePicker.SelectedDate.Value.ToString("yyyy-MM-dd 00:00:00");
                string eTime = eDatePicker.SelectedDate.Value.ToString("yyyy-MM-dd 23:59:59");
                DateTime sDate = DateTime.Parse(sTime);
                DateTime eDate = DateTime.Parse(eTime);
                TimeSpan interval = eDate - sDate;

                // The interval is negative only when the start day is later than the end day.
                if (interval.Ticks < 0)
                {
                    MyMessageBox.Show("您选择的时间范围不正确，起始时间不能晚于结束时间!", "", "");
                    return;
                }

                //2.查询未结案列表
                ViewModel.SearchRecordItems(search.CurrentText,sTime, eTime);
                // Showing cancel in place of refresh lets the user return to the full list.
                this.Dispatcher.BeginInvoke((ThreadDelegate)(() =>
                {
                    refresh.Visibility = Visibility.Collapsed;
                    IB_Cancle.Visibility = Visibility.Visible;
                }));
            }
            catch (Exception ex)
            {
              Global.Log.Error("未结案查询失败,原因:" + ex.Message.ToString());
            }
        }
        #endregion
        private void IB_Cancle_Clicked(Object sender)
        {
            // Cancelling just reloads the full list, and Start_wait restores the refresh button in
            // place of cancel.
            Start_wait();
            ViewModel.RefreshItems();
        }
        #region 搜索点击事件
        /// <summary>
        /// 搜索点击事件 展示隐藏查询栏
        /// </summary>
        /// <param name="sender"></param>
        private void searchBtn_Clicked(Object sender)
        {
            try
            {
                // Both branches set the bar and the search panel together and change the button
                // label, so the label always reflects the current state.
                if (this.isSearchState == false)
                {
                    searchLine.Visibility = System.Windows.Visibility.Visible;
                    netSearch.Visibility = System.Windows.Visibility.Visible;
                    searchBtn.MyContent = "收起";
                    isSearchState = true;
                }
                else
                {
                    searchLine.Visibility = System.Windows.Visibility.Collapsed;
                    netSearch.Visibility = System.Windows.Visibility.Collapsed;
                    searchBtn.MyContent = "搜索";
                    isSearchState = false;
                }

            }
            catch (Exception) { }

        }
        #endregion
    }
}
