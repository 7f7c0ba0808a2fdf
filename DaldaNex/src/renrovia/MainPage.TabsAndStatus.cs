/*
 * Manages the main page's chrome around the content frame. It places, shows and hides the tab
 * buttons in a grid, and sets the counter badges on them. It polls two message lists to compute an
 * alarm level, shows a timed tip bar and a wait overlay, and opens the personal info window. It
 * also tracks the XMPP connection by showing or hiding a disconnected panel, blinking the tray
 * icon and enabling the reconnect menu item, and it routes records and chats into the detail views
 * held by PagesHelper. UnInit resets pageType so that the next Page_Loaded opens the home tab
 * again.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Windows.Shapes;
using System.Windows.Controls;
using DaldaNex.Controls;
using DaldaNex.Helper;
using System.Collections.Generic;
using System.IO;
using Path = System.IO.Path;
using System.Linq;
using System.Windows.Resources;
using System.Windows.Media.Effects;
using static DaldaNex.MyHttpClient;

namespace DaldaNex
{
    public partial class MainPage : Page
    {
        /// <summary>
        /// i picks the tab: a positive value shows that tab and moves it to slot num, and the
        /// matching negative value collapses it and ignores num. num is a slot in a 2-row by
        /// 4-column grid: 0 to 3 go to row 0 at that column, and anything above 3 goes to row 1 at
        /// column num - 4. For example, num 5 gives row 1, column 1. Case 2 only moves Tabcon and
        /// leaves its visibility as it is, and any i without a case does nothing.
        /// </summary>
        private void set_tab_visible(int i, int num)
        {
            int col, row;
            if (num > 3)
            {
                row = 1;
                num = num - 4;
            }
            else
            {
                row = 0;
            }
            col = num;
            switch (i)
            {
                case 2:
                    Grid.SetRow(Tabcon, row);
                    Grid.SetColumn(Tabcon, col);
                    break;
                case 3:
                    TabFcon.Visibility = System.Windows.Visibility.Visible;
                    Grid.SetRow(TabFcon, row);
                    Grid.SetColumn(TabFcon, col);
                    break;
                case -3:
                    TabFcon.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 4:
                    TabCFcon.Visibility = System.Windows.Visibility.Visible;
                    Grid.SetRow(TabCFcon, row);
                    Grid.SetColumn(TabCFcon, col);
                    break;
                case -4:
                    TabCFcon.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 5:
                    TabAFcon.Visibility = System.Windows.Visibility.Visible;
                    Grid.SetRow(TabAFcon, row);
                    Grid.SetColumn(TabAFcon, col);
                    break;
                case -5:
                    TabAFcon.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 6:
                    TabHcon.Visibility = System.Windows.Visibility.Visible;
                    Grid.SetRow(TabHcon, row);
                    Grid.SetColumn(TabHcon, col);
                    break;
                case -6:
                    TabHcon.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 7:
                    TabJFcon.Visibility = System.Windows.Visibility.Visible;
                    Grid.SetRow(TabJFcon, row);
                    Grid.SetColumn(TabJFcon, col);
                    break;
                case -7:
                    TabJFcon.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 8:
                    TabDcon.Visibility = System.Windows.Visibility.Visible;
                    Grid.SetRow(TabDcon, row);
                    Grid.SetColumn(TabDcon, col);
                    break;
                case -8:
                    TabDcon.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 9:
                    TabZScon.Visibility = System.Windows.Visibility.Visible;
                    Grid.SetRow(TabZScon, row);
                    Grid.SetColumn(TabZScon, col);
                    break;
                case -9:
                    TabZScon.Visibility = System.Windows.Visibility.Collapsed;
                    break;

            }
        }
        /// <summary>
        /// Collapses six of the tabs so that set_tab_visible can reveal them one by one. Any
        /// exception from this is swallowed.
        /// </summary>
        private void init_tab_visible()
        {
            try
            {
                TabFcon.Visibility = System.Windows.Visibility.Collapsed;
                TabCFcon.Visibility = System.Windows.Visibility.Collapsed;
                TabAFcon.Visibility = System.Windows.Visibility.Collapsed;
                TabHcon.Visibility = System.Windows.Visibility.Collapsed;
                TabJFcon.Visibility = System.Windows.Visibility.Collapsed;
                TabDcon.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The timer is stopped while the lists are scanned and restarted afterwards, so a check is
        /// never started while another is running. AlarmNotify is not awaited.
        /// </summary>
        private void alarmtimer_Tick(object sender, object e)
        {
            if (alarmtimer != null)
            {
                alarmtimer.Stop();
                nType = check_alarmflag();
                AlarmNotify(nType);
                alarmtimer.Start();
            }
        }

        /// <summary>
        /// The level comes from two lists. An item in the await-handle list counts if it is urgent
        /// or hurried, but in the await-finish list only urgent items count. The result is 10 for
        /// both, 1 for hurried only, 2 for urgent only, and 0 otherwise, including when both lists
        /// are empty. The value is also stored in the nType field.
        /// </summary>
        private int check_alarmflag()
        {
            bool Hurryflag = false;
            bool UrgencyFlag = false;
            // Stops at the first match, because one flagged item is enough to set the flag.
            foreach (var item in PagesHelper.ExpAwaitHandleItemsView.MessageCenterList)
            {
                if (item.Questionurgent || item.QuestionHurry)
                {
                    Hurryflag = true;
                    break;
                }
            }
            foreach (var item in PagesHelper.ExpAwaitFinishItemsView.MessageCenterList)
            {
                if (item.Questionurgent)
                {
                    UrgencyFlag = true;
                    break;
                }
            }
            if (Hurryflag && UrgencyFlag)
            {
                nType = 10;
            }
            else if (Hurryflag)
            {
                nType = 1;
            }
            else if (UrgencyFlag)
            {
                nType = 2;
            }
            else
            {
                nType = 0;
            }

            return nType;
        }
        public async Task AlarmNotify(int ntype)
        {
            await Task.Delay(1);
        }

        private void DoubleAnimation_Completed_1(object sender, EventArgs e)
        {
            Completed();
        }
        private async Task<bool> Completed()
        {
            await Task.Delay(1);
            return true;
        }
        /// <summary>
        /// Shows text in the tip bar for three seconds, longer while the pointer rests on it.
        /// Callable from any thread.
        /// </summary>
        public async Task<bool> ShowTips(string text)
        {
            // The text is set through the Dispatcher so that the method can run off the UI thread,
            // while the waiting below only happens on the calling side.
            await this.Dispatcher.InvokeAsync(() =>
            {
                tipsText.Text = text;
                popupGrid.Visibility = Visibility.Visible;
            });
            // popupGrid_MouseMove is set by MouseMove and cleared by MouseLeave, and it is checked
            // only every 3 seconds. For example, if the pointer enters at 2 s and leaves at 4 s,
            // the check at 3 s sees it, the check at 6 s does not, and the bar hides at about 6 s.
            do
            {
                await Task.Delay(3000);
            } while (popupGrid_MouseMove);
            await this.Dispatcher.InvokeAsync(() => popupGrid.Visibility = Visibility.Collapsed);
            return true;
        }

        /// <summary>
        /// Must be called from the UI thread: after the await, the visibility is set directly, and
        /// the continuation comes back to the UI thread only if it started there.
        /// </summary>
        public async Task start_wait(string msg = "")
        {
            await Task.Delay(1);
            percent = 0;
            start_time = DateTime.Now;
            waitGrid.Visibility = System.Windows.Visibility.Visible;
            wait.Visibility = System.Windows.Visibility.Visible;
            Pro_wait();
        }
        public async Task stop_wait()
        {
            await Task.Delay(1);
            end_time = DateTime.Now;
            // Elapsed seconds since start_wait, capped at 999. A 1234.5 s wait is stored as 999.
            // This does not hide the overlay; hide_wait does that.
            wait_time = Math.Min((end_time - start_time).TotalSeconds, 999);
            progress_wait_flag = false;
            Completed();
        }

        private void popupGrid_MouseMove_1(object sender, MouseEventArgs e)
        {
            popupGrid_MouseMove = true;
        }

        private void popupGrid_MouseLeave_1(object sender, MouseEventArgs e)
        {
            popupGrid_MouseMove = false;
        }

        private async Task<YWShortProcess> GetTestQuestion()
        {
            await Task.Delay(1);
            return null;
        }
        /// <summary>
        /// Counts presses for the double-press detection in Grid_MouseDown.
        /// </summary>
        int i = 0;
        /// <summary>
        /// Each press starts its own 300 ms timer that resets the count to 0. If a second press
        /// comes before that, the count is even and the title double-click runs. For example,
        /// presses at 0 ms and 200 ms give i = 2 and fire it. A press at 400 ms comes after the
        /// reset at 300 ms, so it counts as 1 again.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            i++;
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            timer.Tick += (s, e1) =>
            {
                timer.IsEnabled = false;
                i = 0;
            };
            timer.IsEnabled = true;
            if (i % 2 == 0)// 只有双击
            {
                timer.IsEnabled = false;
                i = 0;
                Global.MainWindow.TitleDoubleClick();
            }
        }

        private void btZhishiKu_Click(object sender, RoutedEventArgs e)
        {
            // Marks tab 9 as checked before showing the information box.
            set_tab_ischecked(9);
            MyMessageBox.Show("知识入库和维护功能目前尚未完成上线，敬请期待！", "提示");
        }

        public async Task<List<MessageData>> LoadGroupMessageFromIMandSave(string goupid, int record_type = 0)
        {
            await Task.Delay(1);
            return new List<MessageData>();
        }

        private async Task AnalysisMsg(string decodedString, MessageData data)
        {
            await Task.Delay(1);
        }

        /// <summary>
        /// Reuses the single Global.PersonWin and opens it modally for the current user with its
        /// detail tab at index 2. Border_MouseLeftButtonDown does the same but selects index 1.
        /// </summary>
        private void SelfInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Global.PersonWin == null)
            {
                Global.PersonWin = new PersonInfoViewWindow();
            }

            // The mouse event is handed to the window before ShowDialog, because ShowDialog blocks
            // until the window closes.
            Global.PersonWin.mouse_event = e;
            Global.PersonWin.Account = ConfigManager.CurrentUserName;
            Global.PersonWin.TBQuestionDetail.SelectedIndex = 2;
            Global.PersonWin.ShowDialog();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Global.PersonWin == null)
            {
                Global.PersonWin = new PersonInfoViewWindow();
            }
            Global.PersonWin.mouse_event = e;
            Global.PersonWin.Account = ConfigManager.CurrentUserName;
            Global.PersonWin.TBQuestionDetail.SelectedIndex = 1;
            Global.PersonWin.ShowDialog();
        }

        /// <summary>
        /// Hidden keeps the layout space of both elements, unlike Collapsed, which start_wait
        /// undoes by setting Visible.
        /// </summary>
        private void hide_wait()
        {
            waitGrid.Visibility = System.Windows.Visibility.Hidden;
            wait.Visibility = System.Windows.Visibility.Hidden;
        }

        #region 等待进度
        /// <summary>
        /// Wait state: start_wait zeroes percent and records start_time; stop_wait records end_time
        /// and stores the capped duration in wait_time.
        /// </summary>
        private int percent;
        private DateTime start_time;
        private DateTime end_time;
        private double wait_time;
        /// <summary>
        /// True from start_wait, via Pro_wait, until stop_wait.
        /// </summary>
        private bool progress_wait_flag;

        /// <summary>
        /// Marks the wait as running; stop_wait clears the flag.
        /// </summary>
        private void Pro_wait()
        {
            progress_wait_flag = true;
        }
        #endregion

        /// <summary>
        /// After login no tab is open yet, so the home page is shown. The connection handler is
        /// attached once; UnInit detaches it before the connection is closed on logout.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing the handler before adding it keeps a single subscription even when Loaded
            // fires again after navigating back to the page.
            Global.XMPPClient.XMPPLoginEvent -= XMPPConnectStatus;
            Global.XMPPClient.XMPPLoginEvent += XMPPConnectStatus;
            // Only when no page type is set yet, which is the case on first load and after UnInit.
            // Setting IsChecked from code does not raise the Click handler, so Tab1_Clicked is
            // called by hand.
            if (pageType == Global.ExpPageType.Undefine)
            {
                Tab1.IsChecked = true;
                Tab1_Clicked(Tab1, null);
            }
        }

        /// <summary>
        /// 注销或退出时释放
        /// </summary>
        public async Task UnInit()
        {
            // The handler is detached first so that a late status event cannot restart the timers
            // stopped below.
            Global.XMPPClient.XMPPLoginEvent -= XMPPConnectStatus;
            logintimer.Stop();
            ReconnectAnimationtimer.Stop();
            pageType = Global.ExpPageType.Undefine;
        }

        /// <summary>
        /// XMPPLoginEvent handler: status 0 means connected, anything else that the connection is
        /// down. While it is down the disconnected panel shows and the tray icon blinks.
        /// </summary>
        private void XMPPConnectStatus(object sender, int status, bool error)
        {
            // The event can be raised off the UI thread, so all UI work is queued on the
            // Dispatcher. An answer has now arrived, which is why the login timeout is stopped
            // either way.
            this.Dispatcher.BeginInvoke(new ThreadDelegate(delegate()
            {
                logintimer.Stop();
                isConnecting = false;
                MenuItem reconnect = (MenuItem)Global.MainWindow.FindName("MIReConnect");
                if (status == 0)
                {
                    ReconnectAnimationtimer.Stop();
                    // trayIcons stays null until the first TrayAnimation tick loads it, so the
                    // normal icon can only be restored after a blink has happened.
                    if (trayIcons != null)
                        Global.MainWindow.trayIcon.Icon = trayIcons[0];
                    disconnectedPanel.Visibility = Visibility.Collapsed;
                    reconnect.IsEnabled = false;
                }
                else
                {
                    disconnectedPanel.Visibility = Visibility.Visible;
                    reconnect.IsEnabled = true;
                    ReconnectAnimationtimer.Start();
                    // hasShowBalloonTip is never cleared here, so the tray notification shows once
                    // per page instance even across later disconnects.
                    if (!hasShowBalloonTip)
                    {
                        hasShowBalloonTip = true;
                        Global.MainWindow.trayIcon.ShowNotification(Global.APPTitle, "与服务器的连接已断开，请点击重连");
                    }
                }
            }));
        }

        /// <summary>
        /// The reconnect started by disconnectedPanel_MouseUp_1 got no answer within a minute.
        /// </summary>
        private void LoginTimeOut(object sender, EventArgs e)
        {
            // Clears isConnecting and shows the disconnected panel again, so the user can start
            // another reconnect.
            logintimer.Stop();
            isConnecting = false;
            disconnectedPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Index 0 is the normal tray icon and index 1 the blank one; both are loaded lazily by
        /// TrayAnimation.
        /// </summary>
        private System.Drawing.Icon[] trayIcons;

        /// <summary>
        /// Swaps the tray icon between the normal and the blank one on each tick. Both are loaded
        /// once.
        /// </summary>
        private void TrayAnimation(object sender, EventArgs e)
        {
            if (trayIcons == null)
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory + "Photo/icon/";
                trayIcons = new System.Drawing.Icon[] { new System.Drawing.Icon(dir + "pelraRa.ico"), new System.Drawing.Icon(dir + "blank.ico") };
            }
            // T alternates between 0 and 1. From 0 it becomes 1 and the blank icon shows; the next
            // tick shows the normal icon again.
            T = (T + 1) % 2;
            Global.MainWindow.trayIcon.Icon = trayIcons[T];
        }

        public void ShowWelcomeTitle(string title)
        {
            welcomeTitle.Text = title;
        }

        /// <summary>
        /// Shows record in the detail view of the current tab.
        /// </summary>
        public async void LoadContentViewDetailChat(MessageCenterRecord record)
        {
            // Switches on Global.YwPageType, not the page's own pageType. Each case enables its
            // view, navigates to it and then loads the record. History has no enable step, and any
            // other page type does nothing. As an async void method, its callers cannot await it
            // or catch its exceptions.
            switch (Global.YwPageType)
            {
                case Global.ExpPageType.AwaitAssign:
                    PagesHelper.ExpAwaitAssignContentViewEnable();
                    ContentFrame.Navigate(PagesHelper.ExpAwaitAssignContentView);
                    await PagesHelper.ExpAwaitAssignContentView.ChangeChatAccount(record);
                    break;
                case Global.ExpPageType.AwaitHandle:
                    PagesHelper.ExpAwaitHandleContentViewEable();
                    ContentFrame.Navigate(PagesHelper.ExpAwaitHandleContentView);
                    await PagesHelper.ExpAwaitHandleContentView.ChangeChatAccount(record);
                    break;
                case Global.ExpPageType.AwaitFinish:
                    PagesHelper.ExpAwaitFinishContentViewEable();
                    ContentFrame.Navigate(PagesHelper.ExpAwaitFinishContentView);
                    await PagesHelper.ExpAwaitFinishContentView.ChangeChatAccount(record);
                    break;
                case Global.ExpPageType.AwaitTaken:
                    PagesHelper.ExpAwaitTakenContentViewEnable();
                    ContentFrame.Navigate(PagesHelper.ExpAwaitTakenContentView);
                    await PagesHelper.ExpAwaitTakenContentView.ChangeChatAccount(record);
                    break;
                case Global.ExpPageType.History:
                    ContentFrame.Navigate(PagesHelper.ExpHistoryContentView);
                    await PagesHelper.ExpHistoryContentView.ChangeChatAccount(record);
                    break;
                case Global.ExpPageType.ShortWorkFlow:
                    PagesHelper.ExpShortWorkflowContentViewEnable();
                    ContentFrame.Navigate(PagesHelper.ExpShortWorkflowContentView);
                    await PagesHelper.ExpShortWorkflowContentView.ChangeChatAccount(record);
                    break;
            }
        }

        /// <summary>
        /// Opens a conversation in the chat view; a null account leaves a fresh, disabled view.
        /// </summary>
        public async void ChatWithBody(string account, bool isChatroom, string entercode, bool isForce)
        {
            if (account == null)
            {
                // A new instance replaces the old view, so any previous conversation state is
                // dropped rather than hidden.
                PagesHelper.ExpFindExpertContentView = new ExpFindExpertContentView();
                PagesHelper.ExpFindExpertContentViewDisable();
                ContentFrame.Navigate(PagesHelper.ExpFindExpertContentView);
                return;
            }
            PagesHelper.ExpFindExpertContentViewEnable();
            ContentFrame.Navigate(PagesHelper.ExpFindExpertContentView);
            // The view is enabled and shown before SwitchUser runs, so it appears while the
            // conversation loads.
            await PagesHelper.ExpFindExpertContentView.SwitchUser(account, isChatroom, entercode);
        }

        /// <summary>
        /// The user was taken out of a chat room: its local chat is removed, and the chat view is
        /// reset when it shows that room.
        /// </summary>
        public void BeRemoved(string roomjid)
        {
            // Runs on the Dispatcher so that it can be called from any thread. The stored
            // messages, the room, and the message-center record are removed in turn before the
            // list entry, and only then is the open view checked.
            this.Dispatcher.BeginInvoke(new ThreadDelegate(async () =>
            {
                await Global.SQLiteClient.ClearMessageRecord(roomjid);
                await Global.SQLiteClient.RemoveChatroom(roomjid);
                await Global.SQLiteClient.RemoveMessageCenterRecord(roomjid);
                await PagesHelper.ExpFindExpertItemsView.RemoveMessageRecord(roomjid);
                // Only resets the chat view when it currently shows the removed room; otherwise
                // the open conversation stays.
                if (PagesHelper.ExpFindExpertContentView.CurrentAccount == roomjid)
                {
                    ChatWithBody(null, false, "", false);
                }
            }));
        }

        #region 菜单角标
        /// <summary>
        /// Each of these badge updates goes through ShowCount, so they can be called from any
        /// thread.
        /// </summary>
        public void UpdateAssignItemsCount(int count)
        {
            ShowCount(TabFcount, count);
        }

        public void UpdateAwaitFinishItemsCount(int count)
        {
            ShowCount(TabAFcount, count);
        }

        /// <summary>
        /// 待结案未读条数
        /// </summary>
        public void UpdateANumNotify(int count)
        {
            ShowCount(TabANum, count);
        }

        /// <summary>
        /// 短流程条数
        /// </summary>
        public void UpdateDList(int count)
        {
            ShowCount(TabDcount, count);
        }

        /// <summary>
        /// 短流程未读条数
        /// </summary>
        public void UpdateDNumNotify(int count)
        {
            ShowCount(TabDNum, count);
        }

        /// <summary>
        /// Dispatches to the UI thread, sets the number, and hides the badge when count is 0 or
        /// less. For example, 3 shows "3", while 0 or -1 still sets the text but collapses the
        /// badge.
        /// </summary>
        private void ShowCount(TextBlock counter, int count)
        {
            this.Dispatcher.BeginInvoke(new ThreadDelegate(delegate()
            {
                counter.Text = count.ToString();
                counter.Visibility = count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }));
        }
        #endregion

        private void Notice_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            noticePopup.IsOpen = true;
        }
    }
}
