/*
 * Drives the main workspace page: a column of tab buttons, a list frame (dataFrame), a detail
 * frame (ContentFrame) and a reconnect action for the XMPP client. Each tab handler records the
 * tab in Global.YwPageType and repaints the tab highlight. Only when the tab differs from pageType
 * does it navigate both frames to shared page instances held on PagesHelper, opening the first
 * list entry or installing a fresh, disabled detail page when the list is empty. After every tab
 * click, SetOtherPageListSelectIndex clears selection, account and question state on the other
 * tabs' shared views. The reconnect click checks the connection and the network, calls Connect and
 * arms a one-minute login timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using System.Media;
using System.Collections.ObjectModel;
using H.NotifyIcon;
using System.Threading.Tasks;
using DaldaNex.Controls;
using DaldaNex.Helper;
using DaldaNex.Pages;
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
        /// <summary>
        /// Declares the Win32 InternetGetConnectedState function from wininet.dll. It returns
        /// whether the machine reports an internet connection and writes connection flags into the
        /// out parameter; the reserved argument must be 0.
        /// </summary>
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int connectionDescription, int reservedValue);

        /// <summary>
        /// Acts as a login timeout watchdog. The constructor routes Tick to LoginTimeOut.
        /// disconnectedPanel_MouseUp_1 stops this timer before a new attempt and starts it right
        /// after calling Connect, so each attempt counts from zero rather than from an earlier
        /// start.
        /// </summary>
        private DispatcherTimer logintimer = new DispatcherTimer();       
        /// <summary>
        /// This timer is public, so code outside this page can start or stop it. Being a
        /// DispatcherTimer, it raises TrayAnimation on the UI thread, which lets the handler touch
        /// the tray icon directly.
        /// </summary>
        public DispatcherTimer ReconnectAnimationtimer = new DispatcherTimer();
        /// <summary>
        /// Tracks the tab this page last navigated to. It starts undefined, so Page_Loaded opens
        /// the home page. Handlers compare against it to skip reloading the current tab.
        /// </summary>
        private Global.ExpPageType pageType = Global.ExpPageType.Undefine;


        private string CurretnConfno = string.Empty;
        private string CurrentConfnumber = string.Empty;

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread unless SynchronizingObject
        /// is set. Any handler attached to it must therefore dispatch before touching WPF elements,
        /// unlike the DispatcherTimer fields beside it.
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
        #endregion

        /// <summary>
        /// Builds the XAML tree and wires both timers without starting them. Any exception is
        /// logged through Global.Log and swallowed, so the page object is still returned. If
        /// InitializeComponent failed partway, named elements used by the handlers below may be
        /// null.
        /// </summary>
        public MainPage()
        {
            try
            {
                InitializeComponent();

                #region 登录超时timer
                // TimeSpan(0, 1, 0) reads as 0 hours, 1 minute, 0 seconds, so LoginTimeOut fires
                // 60 seconds after Start.
                this.logintimer.Interval = new TimeSpan(0, 1, 0);
                this.logintimer.Tick += new EventHandler(LoginTimeOut);
                #endregion

                #region 从连接失败到成功的动画timer
                // At 100 ms the timer calls TrayAnimation ten times a second for as long as it
                // runs.
                this.ReconnectAnimationtimer.Interval = TimeSpan.FromMilliseconds(100);
                this.ReconnectAnimationtimer.Tick += new EventHandler(TrayAnimation);/*订阅托盘动画*/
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
        /// Guards the reconnect click. While it is true, further clicks return at once, so rapid
        /// clicks cannot start several Connect calls or restart the login timer mid-attempt.
        /// </summary>
        private bool isConnecting = false;
        private bool isReconnecting = false; //是否是重连
        /// <summary>
        /// The order matters. The isConnecting check comes first. An already-connected client only
        /// gets XMPPConnectStatus(null, 0, false), and the flag and timer are left alone. Only
        /// after both checks is the flag raised and the old login timer stopped. Without a network,
        /// the method warns and returns before Connect, so in that path the login timer stays
        /// stopped.
        /// </summary>
        private void disconnectedPanel_MouseUp_1(object sender, MouseButtonEventArgs e)
        {
            if (isConnecting) return;
            if (Global.XMPPClient.IsConnected)
            {
                XMPPConnectStatus(null, 0, false);
                return;
            }
            isConnecting = true;
            logintimer.Stop();
            // GetIsNetworkAvailable only reports whether some network interface is up, not whether
            // the server can be reached. A true result here still goes on to Connect, with the
            // one-minute timer running.
            if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
            {
                // InvokeAsync queues the lambda on the UI dispatcher, so the click handler returns
                // without waiting. Because the await resumes on the dispatcher, the collapse after
                // 5000 ms also runs on the UI thread. The visibility check keeps a second queued
                // run from showing the notification again while WaitWindowTimer is still visible.
                this.Dispatcher.InvokeAsync(async () =>
                {
                    if (WaitWindowTimer.Visibility == Visibility.Visible) return;
                    // The balloon text tells the user the network is down and to click reconnect
                    // once it is restored.
                    Global.MainWindow.trayIcon.ShowNotification(Global.APPTitle, "网络故障，请检查网络，网络故障解除后请点击重连");
                    WaitWindowTimer.Visibility = Visibility.Visible;
                    await Task.Delay(5000);
                    WaitWindowTimer.Visibility = Visibility.Collapsed;
                });
                return;
            }
            // Connects with the stored IM account and password, using ConfigManager.ResourceKey as
            // the resource. The timer starts only after Connect returns, so the minute counts from
            // the end of that call.
            Global.XMPPClient.Connect(Global.IMAccount, Global.IMPassword, ConfigManager.ResourceKey);
            logintimer.Start();
        }
        #region 菜单－tab按钮clicked事件
        /// <summary>
        /// Checks exactly one of Tab1 to Tab9 and unchecks the other eight; for example, i = 4
        /// leaves only Tab4 checked. Any value outside 1 to 9 falls to default and changes nothing.
        /// Tab10_Clicked and Tab11_Clicked never call this method, so their checked state is not
        /// set here.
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
        /// All eight containers are reset to Transparent first, so the previous highlight
        /// disappears even when the new type has no container. Then at most one container matching
        /// YwPageType is painted WhiteSmoke. Circle, Business and Undefine match none of the
        /// checks, so for those types every container stays transparent.
        /// </summary>
        private void set_tab_background(Global.ExpPageType YwPageType)
        {

            this.TabPcon.Background = Brushes.Transparent;
            this.Tabcon.Background = Brushes.Transparent;
            this.TabFcon.Background = Brushes.Transparent;
            this.TabCFcon.Background = Brushes.Transparent;
            this.TabAFcon.Background = Brushes.Transparent;
            this.TabHcon.Background = Brushes.Transparent;
            this.TabJFcon.Background = Brushes.Transparent;
            this.TabDcon.Background = Brushes.Transparent;

            if (Global.ExpPageType.FirstPage == YwPageType)
            {
                this.TabPcon.Background = Brushes.WhiteSmoke;
            }
            if (Global.ExpPageType.FindExpert == YwPageType)
            {
                this.Tabcon.Background = Brushes.WhiteSmoke;
            }
            if (Global.ExpPageType.AwaitAssign == YwPageType)
            {
                this.TabFcon.Background = Brushes.WhiteSmoke;
            }
            if (Global.ExpPageType.AwaitHandle == YwPageType)
            {
                this.TabCFcon.Background = Brushes.WhiteSmoke;
            }
            if (Global.ExpPageType.AwaitFinish == YwPageType)
            {
                this.TabAFcon.Background = Brushes.WhiteSmoke;
            }
            if (Global.ExpPageType.History == YwPageType)
            {
                this.TabHcon.Background = Brushes.WhiteSmoke;
            }
            if (Global.ExpPageType.AwaitTaken == YwPageType)
            {
                this.TabJFcon.Background = Brushes.WhiteSmoke;
            }
            if (Global.ExpPageType.ShortWorkFlow == YwPageType)
            {
                this.TabDcon.Background = Brushes.WhiteSmoke;
            }
        }

        /// <summary>
        /// Every tab handler has the same shape. Global.YwPageType and the highlight are updated on
        /// each click, but the frames navigate only when pageType differs, so clicking the current
        /// tab again keeps the loaded pages. The sender must be a MenuRadioButton: for anything
        /// else the as-cast yields null and reading Content throws.
        /// </summary>
        private void Tab1_Clicked(object sender, RoutedEventArgs e)
        {
            ShowWelcomeTitle((sender as DaldaNex.Controls.MenuRadioButton).Content.ToString());
            Global.YwPageType = Global.ExpPageType.FirstPage;
            set_tab_background(Global.YwPageType);
            if (pageType != Global.ExpPageType.FirstPage)
            {
                pageType = Global.ExpPageType.FirstPage;//首页
                set_tab_ischecked(1);
                // The list frame uses Frame.Navigate, while the detail frame goes through its
                // NavigationService. Both show shared page instances from PagesHelper, so their
                // state persists across tab switches, apart from what SetOtherPageListSelectIndex
                // clears.
                dataFrame.Navigate(PagesHelper.ExpFirstPageItemstView);
                ContentFrame.NavigationService.Navigate(PagesHelper.ExpFirstPageContentView);
            }
            // This call runs even when the tab did not change, and only after pageType has been
            // updated, so it always clears relative to the tab now current.
            SetOtherPageListSelectIndex(pageType);
        }
        /// <summary>
        /// Resets the tabs that are not current. Their list views get SelectedIndex -1, and their
        /// content views lose CurrentAccount and Questionid. The current tab's own list and content
        /// view are left as they are. For example, AwaitHandle clears the AwaitTaken, AwaitAssign,
        /// AwaitFinish, ShortWorkflow, FindExpert and History lists but keeps the AwaitHandle
        /// selection. Circle, Business and Undefine fall to default and clear nothing.
        /// </summary>
        private void SetOtherPageListSelectIndex(Global.ExpPageType pagetype)
        {
            switch (pagetype)
            {
               
                // The home tab has no list of its own here, so all seven list views are cleared.
                // FindExpert's content view loses only CurrentAccount, because no case in this
                // method clears a Questionid on it.
                case Global.ExpPageType.FirstPage:
                    PagesHelper.ExpAwaitTakenItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitAssignItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitHandleItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitFinishItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpShortWorkflowItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpFindExpertItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpHistoryItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitTakenContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitAssignContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitHandleContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitFinishContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpShortWorkflowContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpFindExpertContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitTakenContentView.Questionid = String.Empty;
                    PagesHelper.ExpAwaitAssignContentView.Questionid = String.Empty;
                    PagesHelper.ExpAwaitHandleContentView.Questionid = String.Empty;
                    PagesHelper.ExpAwaitFinishContentView.Questionid = String.Empty;
                    PagesHelper.ExpShortWorkflowContentView.Questionid = String.Empty;
                    break;
                // FindExpert keeps its own list selection and CurrentAccount. The History list is
                // cleared, but no case in this method changes anything on the History content
                // view.
                case Global.ExpPageType.FindExpert:
                    PagesHelper.ExpAwaitTakenItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitAssignItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitHandleItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitFinishItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpShortWorkflowItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpHistoryItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitTakenContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitAssignContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitHandleContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitFinishContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpShortWorkflowContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitTakenContentView.Questionid = String.Empty;
                    PagesHelper.ExpAwaitAssignContentView.Questionid = String.Empty;
                    PagesHelper.ExpAwaitHandleContentView.Questionid = String.Empty;
                    PagesHelper.ExpAwaitFinishContentView.Questionid = String.Empty;
                    PagesHelper.ExpShortWorkflowContentView.Questionid = String.Empty;
                    break;
                case Global.ExpPageType.AwaitAssign:
                    PagesHelper.ExpAwaitTakenItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitHandleItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitFinishItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpShortWorkflowItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpFindExpertItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpHistoryItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitTakenContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitHandleContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitFinishContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpShortWorkflowContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpFindExpertContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitTakenContentView.Questionid = String.Empty;
                    PagesHelper.ExpAwaitHandleContentView.Questionid = String.Empty;
                    PagesHelper.ExpAwaitFinishContentView.Questionid = String.Empty;
                    PagesHelper.ExpShortWorkflowContentView.Questionid = String.Empty;
                    break;
                  case Global.ExpPageType.AwaitHandle:
                    PagesHelper.ExpAwaitTakenItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitAssignItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitFinishItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpShortWorkflowItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpFindExpertItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpHistoryItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitTakenContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitAssignContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitFinishContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpShortWorkflowContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpFindExpertContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitTakenContentView.Questionid = String.Empty;
                    PagesHelper.ExpAwaitAssignContentView.Questionid = String.Empty;
                    PagesHelper.ExpAwaitFinishContentView.Questionid = String.Empty;
                    PagesHelper.ExpShortWorkflowContentView.Questionid = String.Empty;
                    break;
                case Global.ExpPageType.AwaitFinish:
                    PagesHelper.ExpAwaitTakenItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitAssignItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitHandleItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpShortWorkflowItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpFindExpertItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpHistoryItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitTakenContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitAssignContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitHandleContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpShortWorkflowContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpFindExpertContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitTakenContentView.Questionid = String.Empty;
                    PagesHelper.ExpAwaitAssignContentView.Questionid = String.Empty;
                    PagesHelper.ExpAwaitHandleContentView.Questionid = String.Empty;
                    PagesHelper.ExpShortWorkflowContentView.Questionid = String.Empty;
                    break;
                // History keeps only its own list selection. Every other list is cleared, along
                // with every CurrentAccount and Questionid this method handles.
                case Global.ExpPageType.History:
                    PagesHelper.ExpAwaitTakenItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitAssignItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitHandleItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitFinishItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpShortWorkflowItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpFindExpertItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitTakenContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitAssignContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitHandleContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitFinishContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpShortWorkflowContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpFindExpertContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitTakenContentView.Questionid = String.Empty;
                    PagesHelper.ExpAwaitAssignContentView.Questionid = String.Empty;
                    PagesHelper.ExpAwaitHandleContentView.Questionid = String.Empty;
                    PagesHelper.ExpAwaitFinishContentView.Questionid = String.Empty;
                    PagesHelper.ExpShortWorkflowContentView.Questionid = String.Empty;
                    break;
                // The statements appear in a different order from the other cases, but the effect
                // is the same pattern: every list except AwaitTaken's is cleared, and AwaitTaken's
                // content view keeps its CurrentAccount and Questionid.
                case Global.ExpPageType.AwaitTaken:
                    PagesHelper.ExpAwaitFinishItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitAssignItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitHandleItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpShortWorkflowItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpFindExpertItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpHistoryItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitAssignContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitHandleContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitFinishContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpShortWorkflowContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpFindExpertContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitFinishContentView.Questionid = String.Empty;
                    PagesHelper.ExpAwaitAssignContentView.Questionid = String.Empty;
                    PagesHelper.ExpAwaitHandleContentView.Questionid = String.Empty;
                    PagesHelper.ExpShortWorkflowContentView.Questionid = String.Empty;
                    break;
                // ShortWorkFlow keeps its own list selection, CurrentAccount and Questionid. The
                // other lists and the other content views' account and question fields are reset.
                case Global.ExpPageType.ShortWorkFlow:
                    PagesHelper.ExpAwaitTakenItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitAssignItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitHandleItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitFinishItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpFindExpertItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpHistoryItemsView.list.SelectedIndex = -1;
                    PagesHelper.ExpAwaitTakenContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitAssignContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitHandleContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitFinishContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpFindExpertContentView.CurrentAccount = String.Empty;
                    PagesHelper.ExpAwaitTakenContentView.Questionid = String.Empty;
                    PagesHelper.ExpAwaitAssignContentView.Questionid = String.Empty;
                    PagesHelper.ExpAwaitHandleContentView.Questionid = String.Empty;
                    PagesHelper.ExpAwaitFinishContentView.Questionid = String.Empty;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Tab2 differs from the other list tabs in two ways: it reads MessageRecords rather than
        /// MessageCenterList, and it opens the first entry through ChatWithBody instead of
        /// LoadContentViewDetailChat. In the non-empty branch it does not navigate ContentFrame
        /// itself.
        /// </summary>
        private void Tab2_Clicked(object sender, RoutedEventArgs e)
        {
            ShowWelcomeTitle((sender as DaldaNex.Controls.MenuRadioButton).Content.ToString());
            Global.YwPageType = Global.ExpPageType.FindExpert;
            set_tab_background(Global.YwPageType);
            if (pageType != Global.ExpPageType.FindExpert)
            {
                pageType = Global.ExpPageType.FindExpert;
                set_tab_ischecked(2);
                dataFrame.Navigate(PagesHelper.ExpFindExpertItemsView);
                // When the list has entries, its first entry is selected and opened. An AccountType
                // of 1 (chat room) is passed to ChatWithBody as true, anything else as false.
                ObservableCollection<MessageCenterRecord> messagecenterlist = PagesHelper.ExpFindExpertItemsView.MessageRecords;
                if (messagecenterlist.Count > 0)
                {
                    PagesHelper.ExpFindExpertItemsView.set_selected_item(0);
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
                    // holding the old PagesHelper.ExpFindExpertContentView keeps the old instance.
                    PagesHelper.ExpFindExpertContentView = new ExpFindExpertContentView();
                    PagesHelper.ExpFindExpertContentViewDisable();
                    ContentFrame.Navigate(PagesHelper.ExpFindExpertContentView);
                }
            }
            // At this point PagesHelper.ExpFindExpertContentView may be the fresh instance from
            // the empty branch. The FindExpert case of SetOtherPageListSelectIndex leaves that
            // view untouched either way.
            SetOtherPageListSelectIndex(pageType);
        }

        /// <summary>
        /// Follows the Tab2 flow, but the first MessageCenterList record is passed whole to
        /// LoadContentViewDetailChat. With an empty list, a new ExpAwaitAssignContentView replaces
        /// the shared one, is disabled and is shown instead.
        /// </summary>
        private void Tab3_Clicked(object sender, RoutedEventArgs e)
        {
            ShowWelcomeTitle((sender as DaldaNex.Controls.MenuRadioButton).Content.ToString());
            Global.YwPageType=Global.ExpPageType.AwaitAssign;
            set_tab_background(Global.YwPageType);
            if (pageType != Global.ExpPageType.AwaitAssign)
            {
                pageType = Global.ExpPageType.AwaitAssign;
                set_tab_ischecked(3);
                dataFrame.Navigate(PagesHelper.ExpAwaitAssignItemsView);
                ObservableCollection<MessageCenterRecord> messagecenterlist = PagesHelper.ExpAwaitAssignItemsView.MessageCenterList;
                if (messagecenterlist.Count > 0)
                {
                    PagesHelper.ExpAwaitAssignItemsView.set_selected_item(0);
                    LoadContentViewDetailChat(PagesHelper.ExpAwaitAssignItemsView.MessageCenterList[0]);
                }
                else
                {
                    // The steps run in order: assign, disable, navigate. This way ContentFrame
                    // shows the instance just created, while anything still holding the previous
                    // page keeps that old object.
                    PagesHelper.ExpAwaitAssignContentView = new ExpAwaitAssignContentView();
                    PagesHelper.ExpAwaitAssignContentViewDisable();
                    ContentFrame.Navigate(PagesHelper.ExpAwaitAssignContentView);
                }
            }
            SetOtherPageListSelectIndex(pageType);
        }

        /// <summary>
        /// AwaitHandle follows the Tab3 pattern with its own list and content view. With at least
        /// one record, the first is selected and opened; otherwise a new ExpAwaitHandleContentView
        /// is installed, disabled and shown.
        /// </summary>
        private void Tab4_Clicked(object sender, RoutedEventArgs e)
        {
            ShowWelcomeTitle((sender as DaldaNex.Controls.MenuRadioButton).Content.ToString());
            Global.YwPageType=Global.ExpPageType.AwaitHandle;
            set_tab_background(Global.YwPageType);
            if (pageType != Global.ExpPageType.AwaitHandle)
            {
                pageType = Global.ExpPageType.AwaitHandle;
                set_tab_ischecked(4);
                dataFrame.Navigate(PagesHelper.ExpAwaitHandleItemsView);
                ObservableCollection<MessageCenterRecord> messagecenterlist = PagesHelper.ExpAwaitHandleItemsView.MessageCenterList;
                if (messagecenterlist.Count > 0)
                {
                    PagesHelper.ExpAwaitHandleItemsView.set_selected_item(0);
                    LoadContentViewDetailChat(PagesHelper.ExpAwaitHandleItemsView.MessageCenterList[0]);
                }
                else
                {
                    PagesHelper.ExpAwaitHandleContentView = new ExpAwaitHandleContentView();
                    PagesHelper.ExpAwaitHandleContentViewDisable();
                    ContentFrame.Navigate(PagesHelper.ExpAwaitHandleContentView);
                }
            }
            SetOtherPageListSelectIndex(pageType);
        }

        /// <summary>
        /// AwaitFinish follows the same steps as Tab3. The only difference is that its list view
        /// exposes SetSelectedItem rather than set_selected_item.
        /// </summary>
        private void Tab5_Clicked(object sender, RoutedEventArgs e)
        {
            ShowWelcomeTitle((sender as DaldaNex.Controls.MenuRadioButton).Content.ToString());
            Global.YwPageType=Global.ExpPageType.AwaitFinish;
            set_tab_background(Global.YwPageType);
            if (pageType != Global.ExpPageType.AwaitFinish)
            {
                pageType = Global.ExpPageType.AwaitFinish;
                set_tab_ischecked(5);
                dataFrame.Navigate(PagesHelper.ExpAwaitFinishItemsView);
                ObservableCollection<MessageCenterRecord> messagecenterlist = PagesHelper.ExpAwaitFinishItemsView.MessageCenterList;
                if (messagecenterlist.Count > 0)
                {
                    PagesHelper.ExpAwaitFinishItemsView.SetSelectedItem(0);
                    LoadContentViewDetailChat(PagesHelper.ExpAwaitFinishItemsView.MessageCenterList[0]);
                }
                else
                {
                    PagesHelper.ExpAwaitFinishContentView =new ExpAwaitFinishContentView();
                    PagesHelper.ExpAwaitFinishContentViewDisable();
                    ContentFrame.Navigate(PagesHelper.ExpAwaitFinishContentView);
                }
            }
            SetOtherPageListSelectIndex(pageType);
        }
        /// <summary>
        /// History always navigates the detail frame to the shared ExpHistoryContentView, whatever
        /// the list holds. Instead of selecting a first entry, it loads its records in the
        /// background.
        /// </summary>
        private void Tab6_Clicked(object sender, RoutedEventArgs e)
        {
            ShowWelcomeTitle((sender as DaldaNex.Controls.MenuRadioButton).Content.ToString());
            Global.YwPageType=Global.ExpPageType.History;
            set_tab_background(Global.YwPageType);
            if (pageType != Global.ExpPageType.History)
            {
                pageType = Global.ExpPageType.History;
                set_tab_ischecked(6);
                dataFrame.Navigate(PagesHelper.ExpHistoryItemsView);
                // The detail pane's left and right buttons are set to Hidden rather than
                // Collapsed, so they keep their layout space but cannot be seen, and this happens
                // before the page is shown.
                PagesHelper.ExpHistoryContentView.question_detail.leftBtn.Visibility = System.Windows.Visibility.Hidden;
                PagesHelper.ExpHistoryContentView.question_detail.rightBtn.Visibility = System.Windows.Visibility.Hidden;
                ContentFrame.Navigate(PagesHelper.ExpHistoryContentView);
                // A new LoadingWindow is created and stored in the public percentLw field each
                // time the History tab is entered; this method does not show it.
                percentLw = new LoadingWindow();
                // StartNew with an async lambda returns a Task<Task>, and the outer task completes
                // at the lambda's first await. It is not awaited, so the click handler returns at
                // once while InitMessage runs on a pool thread up to its first await. Errors from
                // InitMessage do not surface in this handler.
                Task.Factory.StartNew(async () =>
                {
                    await PagesHelper.ExpHistoryItemsView.InitMessage();
                });
            }
            SetOtherPageListSelectIndex(pageType);
        }

        /// <summary>
        /// AwaitTaken follows the Tab3 pattern. On switching here, SetOtherPageListSelectIndex
        /// keeps this tab's own CurrentAccount and Questionid, so they still hold whatever was last
        /// set on them.
        /// </summary>
        private void Tab7_Clicked(object sender, RoutedEventArgs e)
        {
            ShowWelcomeTitle((sender as DaldaNex.Controls.MenuRadioButton).Content.ToString());
            Global.YwPageType=Global.ExpPageType.AwaitTaken;
            set_tab_background(Global.YwPageType);
            if (pageType != Global.ExpPageType.AwaitTaken)
            {
                pageType = Global.ExpPageType.AwaitTaken;
                set_tab_ischecked(7);
                dataFrame.Navigate(PagesHelper.ExpAwaitTakenItemsView);
                ObservableCollection<MessageCenterRecord> messagecenterlist = PagesHelper.ExpAwaitTakenItemsView.MessageCenterList;
                if (messagecenterlist.Count > 0)
                {
                    PagesHelper.ExpAwaitTakenItemsView.set_selected_item(0);
                    LoadContentViewDetailChat(PagesHelper.ExpAwaitTakenItemsView.MessageCenterList[0]);
                }
                else
                {
                    PagesHelper.ExpAwaitTakenContentView =new ExpAwaitTakenContentView();
                    PagesHelper.ExpAwaitTakenContentViewDisable();
                    ContentFrame.Navigate(PagesHelper.ExpAwaitTakenContentView);
                }
            }
            SetOtherPageListSelectIndex(pageType);
        }

        /// <summary>
        /// ShortWorkFlow follows the same pattern but opens messagecenterlist[0] from the local
        /// reference, instead of reading MessageCenterList from the property a second time.
        /// </summary>
        private void Tab8_Clicked(object sender, RoutedEventArgs e)
        {
            ShowWelcomeTitle((sender as DaldaNex.Controls.MenuRadioButton).Content.ToString());
            Global.YwPageType = Global.ExpPageType.ShortWorkFlow;
            set_tab_background(Global.YwPageType);
            if (pageType != Global.ExpPageType.ShortWorkFlow)
            {
                pageType = Global.ExpPageType.ShortWorkFlow;
                set_tab_ischecked(8);
                dataFrame.Navigate(PagesHelper.ExpShortWorkflowItemsView);
                ObservableCollection<MessageCenterRecord> messagecenterlist = PagesHelper.ExpShortWorkflowItemsView.MessageCenterList;
                if (messagecenterlist.Count > 0)
                {
                    PagesHelper.ExpShortWorkflowItemsView.set_selected_item(0);
                    LoadContentViewDetailChat(messagecenterlist[0]);
                }
                else
                {
                    PagesHelper.ExpShortWorkflowContentView = new ExpShortWorkflowContentView();
                    PagesHelper.ExpShortWorkflowContentViewDisable();
                    ContentFrame.Navigate(PagesHelper.ExpShortWorkflowContentView);
                }
            }
            SetOtherPageListSelectIndex(pageType);
        }

        /// <summary>
        /// 专家智库
        /// </summary>
        private void Tab10_Clicked(object sender, RoutedEventArgs e)
        {
            // Circle has no case in set_tab_ischecked or in set_tab_background, so all eight
            // containers end up transparent and no TabN flag is changed here. Both frames go
            // straight to shared Circle pages without selecting a first item.
            // SetOtherPageListSelectIndex clears nothing for this type, so selections on the other
            // tabs remain.
            ShowWelcomeTitle((sender as DaldaNex.Controls.MenuRadioButton).Content.ToString());
            Global.YwPageType = Global.ExpPageType.Circle;
            set_tab_background(Global.YwPageType);
            if (pageType != Global.ExpPageType.Circle)
            {
                pageType = Global.ExpPageType.Circle;
                dataFrame.Navigate(PagesHelper.ExpCircleItemsView);
                ContentFrame.Navigate(PagesHelper.ExpCircleContentView);
            }
            SetOtherPageListSelectIndex(pageType);
        }

        /// <summary>
        /// 商机
        /// </summary>
        private void Tab11_Clicked(object sender, RoutedEventArgs e)
        {
            // Business works like Circle: no highlight, no checked flag and no clearing of other
            // tabs. The detail frame shows PagesHelper.BusinessItemsContentView, and it reloads
            // only when pageType was something other than Business.
            ShowWelcomeTitle((sender as DaldaNex.Controls.MenuRadioButton).Content.ToString());
            Global.YwPageType = Global.ExpPageType.Business;
            set_tab_background(Global.YwPageType);
            if (pageType != Global.ExpPageType.Business)
            {
                pageType = Global.ExpPageType.Business;
                dataFrame.Navigate(PagesHelper.ExpBusinessItemsView);
                ContentFrame.Navigate(PagesHelper.BusinessItemsContentView);
            }
            SetOtherPageListSelectIndex(pageType);
        }

        #endregion
    }
}
