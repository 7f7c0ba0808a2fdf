using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using agsXMPP;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using System.Media;
using System.Collections.ObjectModel;
using H.NotifyIcon;
using System.Threading.Tasks;
using DaldaNex.Controls;
using log4net;
using Newtonsoft.Json.Linq;
using System.Windows.Threading;
using System.Timers;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Net.NetworkInformation;
namespace DaldaNex
{
	/// <summary>
	/// MainPage.xaml 的交互逻辑
	/// </summary>
    public partial class MainPage : Page
    {
        #region Fields And Constructor
        #region private Fields
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int connectionDescription, int reservedValue);

        /// <summary>
        /// DispatcherTimer ticks on the UI thread, so LoginTimeOut and TrayAnimation may touch
        /// controls directly.
        /// </summary>
        private DispatcherTimer logintimer = new DispatcherTimer();       
        private DispatcherTimer Reconnect_Animationtimer = new DispatcherTimer();
        /// <summary>
        /// Tracks the tab this page last navigated to, and starts on the home page. Handlers
        /// compare against it to skip reloading the current tab.
        /// </summary>
        private Global.PageType pageType = Global.PageType.Shouye;


        private string CurretnConfno = string.Empty;
        private string CurrentConfnumber = string.Empty;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, not the UI thread, unlike the
        /// DispatcherTimers above.
        /// </summary>
        private System.Timers.Timer inviteNotifyTimer = new System.Timers.Timer();
        private ObservableCollection<int> TabList = new ObservableCollection<int>();
        private DispatcherTimer alarmtimer = new DispatcherTimer();
        private int alarmTimerInterval = 1;

        private int T;
        public bool hasShowBalloonTip;
        public LoadingWindow percentLw;
        private MyMessageBox box;
        private bool isInviteTimeOut;
        private MyMessageBox inviteNotifyWindow;
        private int nType;
        private Storyboard story;
        private bool isShow;
        private bool popupGrid_MouseMove;
        private int i;
        #endregion

        /// <summary>
        /// If InitializeComponent or the timer setup throws, the error is only logged. The page is
        /// still constructed, possibly with controls or timers missing.
        /// </summary>
        public MainPage()
        {
            try
            {
                InitializeComponent();

                #region 登录超时timer
                // One-minute login timeout. It is started after each Connect call in
                // disconnectedPanel_MouseUp_1, and LoginTimeOut runs if it expires first.
                this.logintimer.Interval = new TimeSpan(0, 1, 0);
                this.logintimer.Tick += new EventHandler(LoginTimeOut);
                #endregion

                #region 从连接失败到成功的动画timer
                // Ticks ten times a second to drive the tray animation shown while going from
                // connection failure to success. The timer is not started here.
                this.Reconnect_Animationtimer.Interval = TimeSpan.FromMilliseconds(100);
                this.Reconnect_Animationtimer.Tick += new EventHandler(TrayAnimation);/*订阅托盘动画*/
                #endregion
            }
            catch (Exception es)
            {
                Global.Log.Error("init mainpage component failed,the reason is:" + es.Message.ToString());
            }
        }
        #endregion

        private void disconnectedPanel_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Both flags live for the page's lifetime and are shared by every reconnect click.
        /// </summary>
        private bool isConnecting = false;
        private bool isReconnecting = false; //是否是重连
        /// <summary>
        /// Reconnect entry point. isConnecting drops repeat clicks while an attempt is running;
        /// nothing in this file sets it back to false, so whatever handles the connect result must
        /// clear it or later clicks are ignored.
        /// </summary>
        private void disconnectedPanel_MouseUp_1(object sender, MouseButtonEventArgs e)
        {
            if (isConnecting) return;
            // If the client is already connected, no new connection is made. The status handler is
            // called with the "connected" arguments so the panel catches up with the real state.
            if (Global.XMPPClient.IsConnected)
            {
                XMPPConnectStatus(null, 0, false);
                return;
            }
            isConnecting = true;
            // The login timeout is stopped before the network check and started again only after
            // Connect, so its one minute always counts from the latest attempt. On the no-network
            // path it stays stopped, so no timeout fires for an attempt that never began.
            logintimer.Stop();
            if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
            {
                Task.Run(async () =>
                {
                    // A notice that is already on screen is left alone, so repeated clicks during
                    // an outage do not stack five-second notices.
                    if (WaitWindowTimer.Visibility == Visibility.Visible) return;
                    TaskbarIcon.BalloonTipText = "网络故障，请检查网络，网络故障解除后请点击重连";
                    WaitWindowTimer.Visibility = Visibility.Visible;
                    // The notice stays visible for five seconds and then hides itself. The early
                    // return below skips Connect entirely.
                    await Task.Delay(5000);
                    WaitWindowTimer.Visibility = Visibility.Collapsed;
                });
                return;
            }
            Global.XMPPClient.Connect(Global.IMAccount, Global.IMPassword, Global.ResourceKey);
            logintimer.Start();
        }
        #region 菜单－tab按钮clicked事件
        /// <summary>
        /// Checks exactly one of Tab1–Tab9 and unchecks the other eight. Values outside 1–9 leave
        /// every tab as it was.
        /// </summary>
        private void set_tab_ischecked(int i)
        {
            switch (i)
            {
                case 1:
                    this.Tab1.IsChecked = true;
                    Tab2.IsChecked = false;
                    Tab3.IsChecked = false;
                    Tab4.IsChecked = false;
                    Tab5.IsChecked = false;
                    Tab6.IsChecked = false;
                    Tab7.IsChecked = false;
                    Tab8.IsChecked = false;
                    Tab9.IsChecked = false;

                    break;
                case 2:
                    this.Tab1.IsChecked = false;
                    Tab2.IsChecked = true;
                    Tab3.IsChecked = false;
                    Tab4.IsChecked = false;
                    Tab5.IsChecked = false;
                    Tab6.IsChecked = false;
                    Tab7.IsChecked = false;
                    Tab8.IsChecked = false;
                    Tab9.IsChecked = false;

                    break;
                case 3:
                    this.Tab1.IsChecked = false;
                    Tab2.IsChecked = false;
                    Tab3.IsChecked = true;
                    Tab4.IsChecked = false;
                    Tab5.IsChecked = false;
                    Tab6.IsChecked = false;
                    Tab7.IsChecked = false;
                    Tab8.IsChecked = false;
                    Tab9.IsChecked = false;

                    break;
                case 4:
                    this.Tab1.IsChecked = false;
                    Tab2.IsChecked = false;
                    Tab3.IsChecked = false;
                    Tab4.IsChecked = true;
                    Tab5.IsChecked = false;
                    Tab6.IsChecked = false;
                    Tab7.IsChecked = false;
                    Tab8.IsChecked = false;
                    Tab9.IsChecked = false;

                    break;
                case 5:
                    this.Tab1.IsChecked = false;
                    Tab2.IsChecked = false;
                    Tab3.IsChecked = false;
                    Tab4.IsChecked = false;
                    Tab5.IsChecked = true;
                    Tab6.IsChecked = false;
                    Tab7.IsChecked = false;
                    Tab8.IsChecked = false;
                    Tab9.IsChecked = false;

                    break;
                case 6:
                    this.Tab1.IsChecked = false;
                    Tab2.IsChecked = false;
                    Tab3.IsChecked = false;
                    Tab4.IsChecked = false;
                    Tab5.IsChecked = false;
                    Tab6.IsChecked = true;
                    Tab7.IsChecked = false;
                    Tab8.IsChecked = false;
                    Tab9.IsChecked = false;

                    break;
                case 7:
                    this.Tab1.IsChecked = false;
                    Tab2.IsChecked = false;
                    Tab3.IsChecked = false;
                    Tab4.IsChecked = false;
                    Tab5.IsChecked = false;
                    Tab6.IsChecked = false;
                    Tab7.IsChecked = true;
                    Tab8.IsChecked = false;
                    Tab9.IsChecked = false;

                    break;
                case 8:
                    this.Tab1.IsChecked = false;
                    Tab2.IsChecked = false;
                    Tab3.IsChecked = false;
                    Tab4.IsChecked = false;
                    Tab5.IsChecked = false;
                    Tab6.IsChecked = false;
                    Tab7.IsChecked = false;
                    Tab8.IsChecked = true;
                    Tab9.IsChecked = false;

                    break;
                case 9:
                    this.Tab1.IsChecked = false;
                    Tab2.IsChecked = false;
                    Tab3.IsChecked = false;
                    Tab4.IsChecked = false;
                    Tab5.IsChecked = false;
                    Tab6.IsChecked = false;
                    Tab7.IsChecked = false;
                    Tab8.IsChecked = false;
                    Tab9.IsChecked = true;

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// All eight backgrounds are reset before one is highlighted, so at most one tab is ever
        /// highlighted. A page type with no matching branch leaves all of them transparent.
        /// </summary>
        private void set_tab_background(Global.PageType YwPageType)
        {

            this.TabPcon.Background = Brushes.Transparent;
            this.Tabcon.Background = Brushes.Transparent;
            this.TabFcon.Background = Brushes.Transparent;
            this.TabCFcon.Background = Brushes.Transparent;
            this.TabAFcon.Background = Brushes.Transparent;
            this.TabHcon.Background = Brushes.Transparent;
            this.TabJFcon.Background = Brushes.Transparent;
            this.TabDcon.Background = Brushes.Transparent;

            if (Global.PageType.Shouye == YwPageType)
            {
                this.TabPcon.Background = Brushes.WhiteSmoke;
            }
            // The message-centre tab's container is Tabcon, with no letter.
            if (Global.PageType.MessageCenter == YwPageType)
            {
                this.Tabcon.Background = Brushes.WhiteSmoke;
            }
            if (Global.PageType.Fenpei == YwPageType)
            {
                this.TabFcon.Background = Brushes.WhiteSmoke;
            }
            if (Global.PageType.Chuli == YwPageType)
            {
                this.TabCFcon.Background = Brushes.WhiteSmoke;
            }
            if (Global.PageType.Jiean == YwPageType)
            {
                this.TabAFcon.Background = Brushes.WhiteSmoke;
            }
            if (Global.PageType.History == YwPageType)
            {
                this.TabHcon.Background = Brushes.WhiteSmoke;
            }
            if (Global.PageType.Jiedan == YwPageType)
            {
                this.TabJFcon.Background = Brushes.WhiteSmoke;
            }
            if (Global.PageType.Duanlc == YwPageType)
            {
                this.TabDcon.Background = Brushes.WhiteSmoke;
            }
        }

        /// <summary>
        /// All tab handlers share one pattern. The title, Global.YwPageType and the highlight are
        /// refreshed on every click. Navigation and auto-selection happen only when the tab
        /// actually changes, so clicking the current tab keeps the open item.
        /// SetOtherPageListSelectIndex always runs last, after pageType is final.
        /// </summary>
        private void Tab1_Clicked(object sender, RoutedEventArgs e)
        {
            // The sender must be a MenuRadioButton with non-null Content, or this line throws
            // before any state changes.
            ShowWelcomeTitle((sender as DaldaNex.Controls.MenuRadioButton).Content.ToString());
            Global.YwPageType = Global.PageType.Shouye;
            set_tab_background(Global.YwPageType);
            if (pageType != Global.PageType.Shouye)
            {
                pageType = Global.PageType.Shouye;//首页
                set_tab_ischecked(1);
                ContentFrame.Navigate(Global.YwShouyePage);
                dataFrame.NavigationService.Navigate(Global.YwFuwuPage);
            }
            SetOtherPageListSelectIndex(pageType);
        }
        /// <summary>
        /// Called after every tab click. It clears selections in the lists that do not belong to
        /// the given page, and resets CurrentAccount/Questionid on the detail pages. This keeps a
        /// detail page from acting on a case picked in another list. Setting SelectedIndex to -1
        /// deselects, which can raise SelectionChanged on those lists.
        /// </summary>
        private void SetOtherPageListSelectIndex(Global.PageType pagetype)
        {
            switch (pagetype)
            {
               
                // Home page: every list selection is cleared, and every detail page loses its
                // account and question id.
                case Global.PageType.Shouye:
                    Global.YwJiedanPage.list.SelectedIndex = -1;
                    Global.YwFenpeiPage.list.SelectedIndex = -1;
                    Global.YwChuliPage.list.SelectedIndex = -1;
                    Global.YwJieanPage.list.SelectedIndex = -1;
                    Global.YwDuanlcPage.list.SelectedIndex = -1;
                    Global.MessageCenterPage.list.SelectedIndex = -1;
                    Global.YwLishiPage.list.SelectedIndex = -1;
                    Global.YwOpJdanPage.CurrentAccount = String.Empty;
                    Global.YwOpFenPage.CurrentAccount = String.Empty;
                    Global.YwChatPage.CurrentAccount = String.Empty;
                    Global.YwOpJiePage.CurrentAccount = String.Empty;
                    Global.YwOpDuanPage.CurrentAccount = String.Empty;
                    Global.ChatPage.CurrentAccount = String.Empty;
                    Global.YwOpJdanPage.Questionid = String.Empty;
                    Global.YwOpFenPage.Questionid = String.Empty;
                    Global.YwChatPage.Questionid = String.Empty;
                    Global.YwOpJiePage.Questionid = String.Empty;
                    Global.YwOpDuanPage.Questionid = String.Empty;
                    break;
                // Message centre keeps its own list selection and ChatPage's account. Every
                // case-list detail page is reset.
                case Global.PageType.MessageCenter:
                    Global.YwJiedanPage.list.SelectedIndex = -1;
                    Global.YwFenpeiPage.list.SelectedIndex = -1;
                    Global.YwChuliPage.list.SelectedIndex = -1;
                    Global.YwJieanPage.list.SelectedIndex = -1;
                    Global.YwDuanlcPage.list.SelectedIndex = -1;
                    Global.YwLishiPage.list.SelectedIndex = -1;
                    Global.YwOpJdanPage.CurrentAccount = String.Empty;
                    Global.YwOpFenPage.CurrentAccount = String.Empty;
                    Global.YwChatPage.CurrentAccount = String.Empty;
                    Global.YwOpJiePage.CurrentAccount = String.Empty;
                    Global.YwOpDuanPage.CurrentAccount = String.Empty;
                    Global.YwOpJdanPage.Questionid = String.Empty;
                    Global.YwOpFenPage.Questionid = String.Empty;
                    Global.YwChatPage.Questionid = String.Empty;
                    Global.YwOpJiePage.Questionid = String.Empty;
                    Global.YwOpDuanPage.Questionid = String.Empty;
                    break;
                // Assignment keeps YwFenpeiPage's selection and YwOpFenPage's account and question
                // id.
                case Global.PageType.Fenpei:
                    Global.YwJiedanPage.list.SelectedIndex = -1;
                    Global.YwChuliPage.list.SelectedIndex = -1;
                    Global.YwJieanPage.list.SelectedIndex = -1;
                    Global.YwDuanlcPage.list.SelectedIndex = -1;
                    Global.MessageCenterPage.list.SelectedIndex = -1;
                    Global.YwLishiPage.list.SelectedIndex = -1;
                    Global.YwOpJdanPage.CurrentAccount = String.Empty;
                    Global.YwChatPage.CurrentAccount = String.Empty;
                    Global.YwOpJiePage.CurrentAccount = String.Empty;
                    Global.YwOpDuanPage.CurrentAccount = String.Empty;
                    Global.ChatPage.CurrentAccount = String.Empty;
                    Global.YwOpJdanPage.Questionid = String.Empty;
                    Global.YwChatPage.Questionid = String.Empty;
                    Global.YwOpJiePage.Questionid = String.Empty;
                    Global.YwOpDuanPage.Questionid = String.Empty;
                    break;
                  // Handling keeps YwChuliPage's selection and YwChatPage's account and question
                  // id.
                  case Global.PageType.Chuli:
                    Global.YwJiedanPage.list.SelectedIndex = -1;
                    Global.YwFenpeiPage.list.SelectedIndex = -1;
                    Global.YwJieanPage.list.SelectedIndex = -1;
                    Global.YwDuanlcPage.list.SelectedIndex = -1;
                    Global.MessageCenterPage.list.SelectedIndex = -1;
                    Global.YwLishiPage.list.SelectedIndex = -1;
                    Global.YwOpJdanPage.CurrentAccount = String.Empty;
                    Global.YwOpFenPage.CurrentAccount = String.Empty;
                    Global.YwOpJiePage.CurrentAccount = String.Empty;
                    Global.YwOpDuanPage.CurrentAccount = String.Empty;
                    Global.ChatPage.CurrentAccount = String.Empty;
                    Global.YwOpJdanPage.Questionid = String.Empty;
                    Global.YwOpFenPage.Questionid = String.Empty;
                    Global.YwOpJiePage.Questionid = String.Empty;
                    Global.YwOpDuanPage.Questionid = String.Empty;
                    break;
                // Closing keeps YwJieanPage's selection and YwOpJiePage's account and question id.
                case Global.PageType.Jiean:
                    Global.YwJiedanPage.list.SelectedIndex = -1;
                    Global.YwFenpeiPage.list.SelectedIndex = -1;
                    Global.YwChuliPage.list.SelectedIndex = -1;
                    Global.YwDuanlcPage.list.SelectedIndex = -1;
                    Global.MessageCenterPage.list.SelectedIndex = -1;
                    Global.YwLishiPage.list.SelectedIndex = -1;
                    Global.YwOpJdanPage.CurrentAccount = String.Empty;
                    Global.YwOpFenPage.CurrentAccount = String.Empty;
                    Global.YwChatPage.CurrentAccount = String.Empty;
                    Global.YwOpDuanPage.CurrentAccount = String.Empty;
                    Global.ChatPage.CurrentAccount = String.Empty;
                    Global.YwOpJdanPage.Questionid = String.Empty;
                    Global.YwOpFenPage.Questionid = String.Empty;
                    Global.YwChatPage.Questionid = String.Empty;
                    Global.YwOpDuanPage.Questionid = String.Empty;
                    break;
                // History keeps only its own list selection. Every detail page is reset, including
                // ChatPage.
                case Global.PageType.History:
                    Global.YwJiedanPage.list.SelectedIndex = -1;
                    Global.YwFenpeiPage.list.SelectedIndex = -1;
                    Global.YwChuliPage.list.SelectedIndex = -1;
                    Global.YwJieanPage.list.SelectedIndex = -1;
                    Global.YwDuanlcPage.list.SelectedIndex = -1;
                    Global.MessageCenterPage.list.SelectedIndex = -1;
                    Global.YwOpJdanPage.CurrentAccount = String.Empty;
                    Global.YwOpFenPage.CurrentAccount = String.Empty;
                    Global.YwChatPage.CurrentAccount = String.Empty;
                    Global.YwOpJiePage.CurrentAccount = String.Empty;
                    Global.YwOpDuanPage.CurrentAccount = String.Empty;
                    Global.ChatPage.CurrentAccount = String.Empty;
                    Global.YwOpJdanPage.Questionid = String.Empty;
                    Global.YwOpFenPage.Questionid = String.Empty;
                    Global.YwChatPage.Questionid = String.Empty;
                    Global.YwOpJiePage.Questionid = String.Empty;
                    Global.YwOpDuanPage.Questionid = String.Empty;
                    break;
                case Global.PageType.Jiedan:
                    Global.YwJiedanPage.list.SelectedIndex = -1;
                    Global.YwFenpeiPage.list.SelectedIndex = -1;
                    Global.YwChuliPage.list.SelectedIndex = -1;
                    Global.YwDuanlcPage.list.SelectedIndex = -1;
                    Global.MessageCenterPage.list.SelectedIndex = -1;
                    Global.YwLishiPage.list.SelectedIndex = -1;
                    Global.YwOpFenPage.CurrentAccount = String.Empty;
                    Global.YwChatPage.CurrentAccount = String.Empty;
                    Global.YwOpJiePage.CurrentAccount = String.Empty;
                    Global.YwOpDuanPage.CurrentAccount = String.Empty;
                    Global.ChatPage.CurrentAccount = String.Empty;
                    Global.YwOpJdanPage.Questionid = String.Empty;
                    Global.YwOpFenPage.Questionid = String.Empty;
                    Global.YwChatPage.Questionid = String.Empty;
                    Global.YwOpDuanPage.Questionid = String.Empty;
                    break;
                // Duanlc keeps YwDuanlcPage's selection and YwOpDuanPage's account and question
                // id.
                case Global.PageType.Duanlc:
                    Global.YwJiedanPage.list.SelectedIndex = -1;
                    Global.YwFenpeiPage.list.SelectedIndex = -1;
                    Global.YwChuliPage.list.SelectedIndex = -1;
                    Global.YwJieanPage.list.SelectedIndex = -1;
                    Global.MessageCenterPage.list.SelectedIndex = -1;
                    Global.YwLishiPage.list.SelectedIndex = -1;
                    Global.YwOpJdanPage.CurrentAccount = String.Empty;
                    Global.YwOpFenPage.CurrentAccount = String.Empty;
                    Global.YwChatPage.CurrentAccount = String.Empty;
                    Global.YwOpJiePage.CurrentAccount = String.Empty;
                    Global.ChatPage.CurrentAccount = String.Empty;
                    Global.YwOpJdanPage.Questionid = String.Empty;
                    Global.YwOpFenPage.Questionid = String.Empty;
                    Global.YwChatPage.Questionid = String.Empty;
                    Global.YwOpJiePage.Questionid = String.Empty;
                    break;
                // Any other page type changes nothing.
                default:
                    break;
            }
        }
        private void Tab2_Clicked(object sender, RoutedEventArgs e)
        {
            ShowWelcomeTitle((sender as DaldaNex.Controls.MenuRadioButton).Content.ToString());
            Global.YwPageType = Global.PageType.MessageCenter;
            set_tab_background(Global.YwPageType);
            if (pageType != Global.PageType.MessageCenter)
            {
                pageType = Global.PageType.MessageCenter;
                set_tab_ischecked(2);
                ContentFrame.Navigate(Global.MessageCenterPage);
                // When the list has entries, its first entry is selected and opened. An AccountType of 1
                // is passed to ChatWithBody as true, anything else as false.
                ObservableCollection<MessageCenterRecord> messagecenterlist = Global.MessageCenterPage.MessageCenterList;
                if (messagecenterlist.Count > 0)
                {
                    Global.MessageCenterPage.set_selected_item(0);
                    MessageCenterRecord firstitem = messagecenterlist[0];
                    if (firstitem.AccountType == 1)
                        ChatWithBody(firstitem.Account, true, String.Empty, false);
                    else
                        ChatWithBody(firstitem.Account, false, String.Empty, false);
                }
                else
                {
                    // For an empty list, a fresh ChatPage replaces the shared one and is disabled.
                    // This keeps the detail pane from showing the last conversation. Any code
                    // holding the old Global.ChatPage keeps the old instance.
                    Global.ChatPage = new ChatPage();
                    Global.ChatPageDisable();
                    dataFrame.Navigate(Global.ChatPage);
                }
            }
            SetOtherPageListSelectIndex(pageType);
        }

        private void Tab3_Clicked(object sender, RoutedEventArgs e)
        {
            ShowWelcomeTitle((sender as DaldaNex.Controls.MenuRadioButton).Content.ToString());
            Global.YwPageType=Global.PageType.Fenpei;
            set_tab_background(Global.YwPageType);
            if (pageType != Global.PageType.Fenpei)
            {
                pageType = Global.PageType.Fenpei;
                set_tab_ischecked(3);
                ContentFrame.Navigate(Global.YwFenpeiPage);
                ObservableCollection<MessageCenterRecord> messagecenterlist = Global.YwFenpeiPage.MessageCenterList;
                if (messagecenterlist.Count > 0)
                {
                    Global.YwFenpeiPage.set_selected_item(0);
                    // Opens the same first record that was just selected, so the list and the
                    // detail pane agree.
                    YwChatWithBody(Global.YwFenpeiPage.MessageCenterList[0]);
                }
                else
                {
                    // For an empty list, the shared detail page is replaced with a new, disabled
                    // instance so no earlier case stays visible. Tabs 4, 5 and 7 follow the same
                    // pattern with their own detail pages.
                    Global.YwOpFenPage = new YwOpFenPage();
                    Global.OPFenDisable();
                    dataFrame.Navigate(Global.YwOpFenPage);
                }
            }
            SetOtherPageListSelectIndex(pageType);
        }

        private void Tab4_Clicked(object sender, RoutedEventArgs e)
        {
            ShowWelcomeTitle((sender as DaldaNex.Controls.MenuRadioButton).Content.ToString());
            Global.YwPageType=Global.PageType.Chuli;
            set_tab_background(Global.YwPageType);
            if (pageType != Global.PageType.Chuli)
            {
                pageType = Global.PageType.Chuli;
                set_tab_ischecked(4);
                ContentFrame.Navigate(Global.YwChuliPage);
                ObservableCollection<MessageCenterRecord> messagecenterlist = Global.YwChuliPage.MessageCenterList;
                if (messagecenterlist.Count > 0)
                {
                    Global.YwChuliPage.set_selected_item(0);
                    YwChatWithBody(Global.YwChuliPage.MessageCenterList[0]);
                }
                else
                {
                    Global.YwChatPage = new YwChatPage();
                    Global.ChuLiDisable();
                    dataFrame.Navigate(Global.YwChatPage);
                }
            }
            SetOtherPageListSelectIndex(pageType);
        }

        private void Tab5_Clicked(object sender, RoutedEventArgs e)
        {
            ShowWelcomeTitle((sender as DaldaNex.Controls.MenuRadioButton).Content.ToString());
            Global.YwPageType=Global.PageType.Jiean;
            set_tab_background(Global.YwPageType);
            if (pageType != Global.PageType.Jiean)
            {
                pageType = Global.PageType.Jiean;
                set_tab_ischecked(5);
                ContentFrame.Navigate(Global.YwJieanPage);
                ObservableCollection<MessageCenterRecord> messagecenterlist = Global.YwJieanPage.MessageCenterList;
                if (messagecenterlist.Count > 0)
                {
                    Global.YwJieanPage.set_selected_item(0);
                    YwChatWithBody(Global.YwJieanPage.MessageCenterList[0]);
                }
                else
                {
                    Global.YwOpJiePage =new YwOpJiePage();
                    Global.JieAnDisable();
                    dataFrame.Navigate(Global.YwOpJiePage);
                }
            }
            SetOtherPageListSelectIndex(pageType);
        }
        private void Tab6_Clicked(object sender, RoutedEventArgs e)
        {
            ShowWelcomeTitle((sender as DaldaNex.Controls.MenuRadioButton).Content.ToString());
            Global.YwPageType=Global.PageType.History;
            set_tab_background(Global.YwPageType);
            if (pageType != Global.PageType.History)
            {
                pageType = Global.PageType.History;
                set_tab_ischecked(6);
                ContentFrame.Navigate(Global.YwLishiPage);
                // The history detail has its left and right buttons hidden each time this tab is
                // entered. Other code that reuses YwOpLiPage sees them hidden.
                Global.YwOpLiPage.question_detail.leftBtn.Visibility = System.Windows.Visibility.Hidden;
                Global.YwOpLiPage.question_detail.rightBtn.Visibility = System.Windows.Visibility.Hidden;
                dataFrame.Navigate(Global.YwOpLiPage);
                // A new LoadingWindow replaces any earlier one on every entry into History.
                percentLw = new LoadingWindow();
                // StartNew with an async lambda yields a Task<Task> that nothing awaits. The click
                // returns at once, and LoadFirstPager runs on a pool thread until its first await.
                Task.Factory.StartNew(async () =>
                {
                    await Global.YwLishiPage.LoadFirstPager();
                });
            }
            SetOtherPageListSelectIndex(pageType);
        }

        private void Tab7_Clicked(object sender, RoutedEventArgs e)
        {
            ShowWelcomeTitle((sender as DaldaNex.Controls.MenuRadioButton).Content.ToString());
            Global.YwPageType=Global.PageType.Jiedan;
            set_tab_background(Global.YwPageType);
            if (pageType != Global.PageType.Jiedan)
            {
                pageType = Global.PageType.Jiedan;
                set_tab_ischecked(7);
                ContentFrame.Navigate(Global.YwJiedanPage);
                ObservableCollection<MessageCenterRecord> messagecenterlist = Global.YwJiedanPage.MessageCenterList;
                if (messagecenterlist.Count > 0)
                {
                    Global.YwJiedanPage.set_selected_item(0);
                    YwChatWithBody(Global.YwJiedanPage.MessageCenterList[0]);
                }
                else
                {
                    Global.YwOpJdanPage =new YwOpJdanPage();
                    Global.JieDanDisable();
                    dataFrame.Navigate(Global.YwOpJdanPage);
                }
            }
            SetOtherPageListSelectIndex(pageType);
        }

        #endregion
    }
}
