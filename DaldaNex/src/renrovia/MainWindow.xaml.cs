/*
 * Hosts the application's main shell window: it loads localized strings, initializes the global
 * services and shows the login page. It then switches to a full-work-area layout in LoadInfo and
 * back to the login size in ChangeAccount. Native messages go through WndProc, which turns
 * WM_HOTKEY id 100 into a screen capture for the current page and answers WM_NCHITTEST with resize
 * edges while the window is not filling the work area. The tray icon, its menu and a background
 * thread that blinks the icon share the isNotify flag, which StopNotify clears when the window is
 * activated, focused or restored. A 10-minute timer repeats the update check that starts on load,
 * and close_with_flag shuts services down before the window closes.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using _SCREEN_CAPTURE;
using System.Windows.Threading;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.Sockets;
using log4net.Core;
using DaldaNex.Controls;
using DaldaNex.BaseClass;
using DaldaNex.Helper;
using DaldaNex.ViewModels;
using Microsoft.VisualBasic;
using System.Globalization;
using H.NotifyIcon;
using DaldaNex.DataModel;
using DaldaNex.Properties;

using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.Windows.Media.Animation;

namespace DaldaNex
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// ScreenBody created by CutScreen and kept in this field.
        /// </summary>
        ScreenBody body;
        /// <summary>
        /// Wraps this window for FlashMyWindow; it is assigned in Window_Loaded_1, so it is null
        /// before the window has loaded.
        /// </summary>
        WindowInteropHelper MainWindowHandle = null;
        /// <summary>
        /// Native handle of this window, taken in Window_Loaded_1 and used to hook WndProc and
        /// register hotkey id 100.
        /// </summary>
        public IntPtr handle = IntPtr.Zero;
        /// <summary>
        /// Win32 FlashWindow: each call with bInvert true flips the caption and taskbar button
        /// between the active and inactive look once.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FlashWindow")]
        public static extern bool FlashWindow(IntPtr hWnd, bool bInvert);

        /// <summary>
        /// Capture form that NewCutScreen reuses until it is disposed.
        /// </summary>
        private FrmCapture		m_frmCapture	= null;

        /// <summary>
        /// Set by StateChanged when the window is minimized; nothing in this class clears it.
        /// </summary>
        public bool m_Minimized;
        /// <summary>
        /// True while the tray icon blinks. NotifyStart and StopNotify write it on the UI thread,
        /// and the ThreadProc loop reads it and ends once it is false.
        /// </summary>
        private bool isNotify;
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Repeats CheckUpdate every 10 minutes. It is started by CheckUpdate(true) when no update
        /// is found or by UpdateCheckStart, and stopped on account change.
        /// </summary>
        private DispatcherTimer UpdateCheckTimer = new DispatcherTimer();
        /// <summary>
        /// Base directory of the app domain; the tray icon files are loaded from its Photo/icon
        /// folder by plain string concatenation.
        /// </summary>
        private string path = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Picks the window icon from Global.AppVersion, loading an .ico from the Photo/icon folder
        /// next to the application through a siteoforigin pack URI; values not listed leave Icon
        /// unchanged.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            switch (Global.AppVersion)
            { 
                case Global.CompanyVersion.CYMERA:
                    this.Icon = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/icon/pelraRa.ico")); ;
                    break;
                case Global.CompanyVersion.OBNORIO:
                    this.Icon = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/icon/privafen.ico")); ;
                    break;
                case Global.CompanyVersion.CallaZo:
                    this.Icon = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/icon/CallaZo.ico")); ;
                    break;
                case Global.CompanyVersion.WELLERA:
                    this.Icon = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/icon/midanex.ico")); ;
                    break;
                case Global.CompanyVersion.YIWEN:
                    this.Icon = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/icon/pelraRa.ico")); ;
                    break;
            }
            // StateChanged, GotFocus and Activated all stop the tray blinking, so any return to
            // the window ends a notification.
            this.StateChanged += MainWindow_StateChanged;
            this.GotFocus += MainWindow_GotFocus;
            this.Activated += MainWindow_Activated;
            // The timer is only configured here; it does not tick until something starts it.
            this.UpdateCheckTimer.Interval = TimeSpan.FromMinutes(10);
            this.UpdateCheckTimer.Tick += UpdateCheckTimerOut;
        }
        private void MainWindow_Activated(object sender, EventArgs e)
        {
            if (isNotify)
            {
                StopNotify();
            }
        }

        /// <summary>
        /// Restoring from minimized puts the taskbar button back, which btnClose_Click removes when
        /// it hides the window to the tray.
        /// </summary>
        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState != WindowState.Minimized&& isNotify)
            {
                StopNotify();
            }
            if (this.WindowState!= WindowState.Minimized)
            {
                this.ShowInTaskbar = true;
            }
            else
            {
                m_Minimized = true;
            }
        }

        private void MainWindow_GotFocus(object sender, EventArgs e)
        {
            StopNotify();
        }

        private void TimerOut(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs once the window has loaded, so the native handle exists. Strings are merged before
        /// the login page is navigated to, Global.MainWindow is set before Global.Init runs, and
        /// the hotkey is registered with the handle taken at the top. Any exception is logged and
        /// leaves the remaining steps undone.
        /// </summary>
        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            try
            {
                handle = new WindowInteropHelper(this).Handle;
                NativeMethods.SetWindowNoBorder(handle);
                CultureInfo ci = CultureInfo.CurrentUICulture;
                List<ResourceDictionary> dictionaryList = new List<ResourceDictionary>();
                foreach (ResourceDictionary dictionary in this.Resources.MergedDictionaries)
                { 
                    dictionaryList.Add(dictionary);
                }

                // Example: with UI culture zh-TW the path becomes
                // /Resource/StringResource.zh-TW.xaml. If loading it throws or yields no
                // ResourceDictionary, zh-CN is tried; if that fails too, the merged dictionaries
                // are left as they are.
                string requestedCulture = string.Format("/Resource/StringResource.{0}.xaml", ci.Name);
                ResourceDictionary resourceDictionary = null;
                try { resourceDictionary = Application.LoadComponent(new Uri(requestedCulture, UriKind.Relative)) as ResourceDictionary;}
                catch (Exception ex) { Global.Log.Error("load resource error1:" + ex.Message.ToString()); resourceDictionary = null; }
               

                if (resourceDictionary == null)
                {
                    requestedCulture = "Resource/StringResource.zh-CN.xaml";
                    try { resourceDictionary = Application.LoadComponent(new Uri(requestedCulture, UriKind.Relative)) as ResourceDictionary; }
                    catch (Exception ex) { Global.Log.Error("load resource error:" + ex.Message.ToString()); resourceDictionary = null; }
                }

                if (resourceDictionary != null)
                {
                    // Removing before adding makes the dictionary the last merged one; WPF
                    // searches merged dictionaries from last to first, so its keys take
                    // precedence.
                    Application.Current.Resources.MergedDictionaries.Remove(resourceDictionary);
                    Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
                }

                // Raises the per-host concurrent connection limit for ServicePointManager-based
                // HTTP requests from its default to 128.
                ServicePointManager.DefaultConnectionLimit = 128;

                Global.MainWindow = this;
                MainWindowHandle = new WindowInteropHelper(this);
                Global.Init();
                Global.XMPPClient.Init();
                this.Title = Global.APPTitle;
                Global.SQLiteClient.InitAvater();

                // Login page size; ChangeAccount restores the same 430 by 330 when returning to
                // login.
                this.Height = 330;
                this.Width = 430;

                // The update check runs on a pool thread. isforce true marks it as the startup
                // check, which starts the periodic timer when no update is found.
                Task.Factory.StartNew(() => { CheckUpdate(true); });

                pageFrame.Navigate(Global.LoginPage);
                RegistMyHotKey(handle);
                // Queued, so it runs after this handler returns; SetUIInfo makes the menu items
                // visible again after login.
                this.Dispatcher.BeginInvoke(new Action(() => { MenuHelper.SetMenuItemVisible(false); }));
            }
            catch (Exception ex)
            {
                Global.Log.Error("window loaded failed,the reason is:" + ex.Message.ToString());
            }

        }

        /// <summary>
        /// 注册热键
        /// </summary>
        public void RegistMyHotKey(IntPtr handle)
        {
            // Hooks WndProc into this window's message loop so that WM_HOTKEY for id 100 reaches
            // ProcessHotkey, which matches the same id.
            HwndSource source = HwndSource.FromHwnd(handle);
            source.AddHook(WndProc);

            // Ctrl is the default modifier, and Settings.Default.isAltHotKey switches it to
            // Ctrl+Alt; the virtual key comes from Settings.Default.HotKey.
            uint keyModifiers = (uint)HotKey.KeyModifiers.Ctrl;
            if (Settings.Default.isAltHotKey)
            {
                keyModifiers = (uint)HotKey.KeyModifiers.CtrlAndAlt;
            }
            HotKey.RegisterHotKey(handle, 100, keyModifiers, Settings.Default.HotKey);
        }

        /// <summary>
        /// Frees id 100 and registers it again with Ctrl+Alt and the current
        /// Settings.Default.HotKey. If unregistering fails, nothing is registered again and a
        /// message box reports it.
        /// </summary>
        public void ReRegistMyHotKey(IntPtr handle)
        {
            bool result;
            result = HotKey.UnregisterHotKey(handle, 100);

            if (result)
            {
                uint keyModifiers = (uint)HotKey.KeyModifiers.CtrlAndAlt;              
                HotKey.RegisterHotKey(handle, 100, keyModifiers, Settings.Default.HotKey);
            }
            else
            {
                MyMessageBox.Show("注销热键失败", "", "");
            }
        }

        public void UpdateCheckStart()
        {
            this.UpdateCheckTimer.Start();
        }

        public void UpdateCheckStop()
        {
            this.UpdateCheckTimer.Stop();
        }

        /// <summary>
        /// Stopping and starting again restarts the 10-minute count. CheckUpdate is not awaited, so
        /// the restart happens as soon as the check has been launched.
        /// </summary>
        private void UpdateCheckTimerOut(object sender, EventArgs e)
        {
            this.UpdateCheckTimer.Stop();
            this.CheckUpdate(false);
            this.UpdateCheckTimer.Start();
        }

        /// <summary>
        /// Asks Global.HttpClient for update info. A positive isUpdate shows UpdateWindow on the UI
        /// thread at Send priority, with isforce passed on as IsFocused, and the timer is not
        /// started here. With no update, only the startup call (isforce true) starts the timer,
        /// because the tick handler restarts it itself. Errors are logged.
        /// </summary>
        private async Task CheckUpdate(bool isforce)
        {
          
                try
                {
                    var arg = await Global.HttpClient.CheckUpdate();
                    if (arg.isUpdate > 0)
                    {
                        this.Dispatcher.BeginInvoke((ThreadDelegate)delegate()
                        {
                            UpdateWindow dlg = new UpdateWindow()
                                {
                                    Url = arg.url,
                                    Version = arg.UpdateVersion,
                                    Desc = arg.UpdateDesc,
                                    IsFocused = isforce,
                                };
                            dlg.ShowDialog();
                        }, DispatcherPriority.Send);
                    }
                    else if (isforce)
                    {
                        this.UpdateCheckTimer.Start();
                    }
                }
                catch (Exception ex)
                {
                    Global.Log.Error("check update failed, the reason is:" + ex.Message.ToString());
                }

           
        
        }

        /// <summary>
        /// 闪烁窗口
        /// </summary>
        /// <param name="flash"></param>
        public void FlashMyWindow(bool flash)
        {
            // The delegate runs later on the UI thread, so the catch only covers queueing it;
            // MainWindowHandle must already have been set by Window_Loaded_1.
            try
            {
                this.Dispatcher.BeginInvoke(new ThreadDelegate(delegate()
                {
                    FlashWindow(MainWindowHandle.Handle, flash);
                }), System.Windows.Threading.DispatcherPriority.Input);
            }
            catch (Exception)
            { 
            
            }
        }

        /// <summary>
        /// 显示窗口
        /// </summary>
        public void ShowWindow()
        {
            try
            {
                // Queued at Input priority so it can be called from any thread; a minimized window
                // is restored to Normal before Activate.
                this.Dispatcher.BeginInvoke(new ThreadDelegate(delegate()
                {
                    if (this.WindowState == System.Windows.WindowState.Minimized)
                    {
                        this.WindowState = System.Windows.WindowState.Normal;
                    }
                    this.Activate();
                }), System.Windows.Threading.DispatcherPriority.Input);
            }
            catch (Exception)
            { 
            
            }
        }

        /// <summary>
        /// 激活窗口并震动窗口
        /// </summary>
        public void ShakeWindow()
        {
            try
            {
                this.Dispatcher.BeginInvoke(new ThreadDelegate(delegate()
                {
                    if (this.WindowState == System.Windows.WindowState.Minimized)
                    {
                        this.WindowState = System.Windows.WindowState.Normal;
                    }
                    this.Activate();
                    // Vibration runs inside this UI-thread delegate, so the dispatcher waits
                    // through its sleeps for the length of the shake.
                    Global.MainWindow.Vibration();
                }), System.Windows.Threading.DispatcherPriority.Input);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Sizes the window to 80% of the work area and offsets it by 10% on each axis, which
        /// centres it. Example: a 1920 by 1040 work area gives 1536 by 832 at left 192, top 104.
        /// The offsets are measured from zero, not from the work area's own origin.
        /// </summary>
        private void LocationCenterScreen()
        {
            Rect r = SystemParameters.WorkArea;
            double maxh, maxw;
            maxh = r.Height;
            maxw =SystemParameters.WorkArea.Width;
            this.Height = maxh * 0.8;
            this.Width = maxw * 0.8;
            this.Left = maxw * 0.1;
            this.Top = maxh * 0.1;
            
        }

        /// <summary>
        /// 窗口震动
        /// </summary>
        public void Vibration()
        {
            // Shakes at most once every 2 minutes, and never while ConfigManager.bvibration is set. The
            // last shake time is kept in Global.VbTime as "yyyy-MM-dd HH:mm:ss", and Now is cut
            // to whole seconds the same way before comparing. Example: last shake at 10:00:00 and
            // a call at 10:01:59 gives 1.98 minutes, so it returns.
            double iLeft = this.Left;
            double iTop = this.Top;
            if (!ConfigManager.bvibration) {
                if (!string.IsNullOrEmpty(Global.VbTime))
                {
                    DateTime vorigtime = new DateTime();
                    DateTime vcomtime = new DateTime();
                    vorigtime = DateTime.Parse(Global.VbTime);
                    vcomtime = DateTime.Parse(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    TimeSpan vtspan = vcomtime - vorigtime;
                    if (vtspan.TotalMinutes < 2)
                    {
                        return;
                    }
                }
                Global.VbTime= System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                // Twenty 30 ms steps take about 600 ms. Even steps move 5 right and 5 down, odd
                // steps move back, so the window jitters diagonally and is back at its start after
                // every odd step.
                for (int i = 0; i < 20; i++)
                {
                    if (i % 2 == 0)
                    {
                        this.Left += 5;
                    }
                    else
                    {
                        this.Left -= 5;
                    }

                    if (i % 2 == 0)
                    {
                        this.Top += 5;
                    }
                    else
                    {
                        this.Top -= 5;
                    }

                    System.Threading.Thread.Sleep(30); 
                }

                // Puts the window back at the position saved before the shake.
                this.Left = iLeft;
                this.Top = iTop;
            }
        }

        /// <summary>
        /// 获取虚拟屏幕宽度
        /// </summary>
        /// <returns></returns>
        public int getScreenWidth()
        {
            // VirtualScreen spans all monitors, in physical pixels; two 1920-pixel monitors side
            // by side give 3840.
            int light= (int)System.Windows.Forms.SystemInformation.VirtualScreen.Width;
            return light;
        }

        private delegate void LoadInfoDelegate();
        /// <summary>
        /// Switches from the login layout to the signed-in shell on the UI thread at Send priority.
        /// The window is hidden while it is resized to the full work area at 0,0, and the max
        /// button is shown with the minimize button moved left to make room. It then navigates to
        /// the page for Global.SysVersion, shows and activates the window, allows resizing and
        /// applies SetUIInfo.
        /// </summary>
        public void LoadInfo()
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new LoadInfoDelegate(delegate()
            {
                this.Hide();

                this.Height = SystemParameters.WorkArea.Height;
                this.Width = SystemParameters.WorkArea.Width;
                this.btnMax.Visibility = Visibility.Visible;
                this.btnMax.Margin = new Thickness(0, 0, 31, 0);
                this.btnMin.Margin = new Thickness(0, 0, 62, 0);
                this.Top = 0;
                this.Left = 0;
                // Role "6" signs in to the ask version, which has its own shell.
                if (Global.SysVersion == Global.SystemVersion.AskVersion)
                    pageFrame.Navigate(Global.MainPageTW);
                else
                    pageFrame.Navigate(Global.MainPage);
                this.Show();
                this.Activate();
                this.ResizeMode =  System.Windows.ResizeMode.CanResize;
                this.SetUIInfo();
            }));
        }

        /// <summary>
        /// Applies the signed-in look: the _Login button styles, visible menu items, service text
        /// chosen by Global.IsSignin, and the reconnect item disabled and greyed with
        /// Global.Unablecolor.
        /// </summary>
        public void SetUIInfo()
        { 
            //设置工具区样式
            this.btnMin.Style = this.Resources["btnMinButton_Login"] as Style;
            this.btnClose.Style = this.Resources["btnCloseButton_Login"] as Style;
            //设置：服务开启--图片与文字颜色
            MenuHelper.SetMenuItemVisible(true);
            tbServer.Text = Global.IsSignin ? "停止服务" : "开启服务";
            //设置：和易问断开链接----图片与文字颜色
          ((MenuItem)Global.MainWindow.FindName("MIReConnect")).IsEnabled = false;
            ((System.Windows.Controls.TextBlock)Global.MainWindow.trayIcon.FindName("tbMIRConnect")).Foreground = new SolidColorBrush(Global.Unablecolor);

            //是否显示历史分配录音配置菜单
          if (Ywstaffroles.Call.CityID == Global.HZDepartmentID && Ywstaffroles.Call.Roleid == "2" && PagesHelper.ExpAwaitHandleContentView != null)
            {
              // Shown only for role "2" in Global.HZDepartmentID, and only when the handle view already
              // exists.
              PagesHelper.ExpAwaitHandleContentView.LR_Tab.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 外网浏览器url解析方法
        /// </summary>
        /// <param name="arg"></param>
        public void WebProcess(string arg)
        {
             if (arg.StartsWith("oncon://"))
             {
                 int startIndex = arg.IndexOf("roomid=");
                 int endIndex = arg.LastIndexOf("/");
                 if (endIndex <= startIndex)
                 {
                     endIndex = arg.Length;
                 }
                 string roomid = arg.Substring(startIndex + 7, endIndex - startIndex-7);
                 if (Global.XMPPClient.IsConnected)
                 {
                     string room = roomid;
                     if (room.IndexOf("@") < 0)
                         room += Global.ChatRoomDomain;
                 }
             }
        }

        /// <summary>
        /// 注销重登
        /// </summary>
        public async Task ChangeAccount()
        {
            // Logs out and returns to login. Each page view that exists is uninitialised first.
            // The main page, XMPP client, extra windows, message handler and SQLite client are
            // then shut down in that order, and the async shutdowns are awaited. Sign-in flags and
            // the update timer are reset, and the window returns to the 430 by 330 login layout.
            // An exception at any step is logged and skips everything after it, including the
            // navigation.
            try
            {
                //资源释放
                AddressbookManager.Call.UnInitAddressbook();
                if (PagesHelper.ExpFindExpertContentView != null)
                    PagesHelper.ExpFindExpertContentView.UnInit();
                if (PagesHelper.ExpFindExpertItemsView != null)
                    PagesHelper.ExpFindExpertItemsView.UnInit();

                if (PagesHelper.ExpShortWorkflowItemsView != null)
                    PagesHelper.ExpShortWorkflowItemsView.UnInit();
                if (PagesHelper.ExpAwaitAssignItemsView != null)
                    PagesHelper.ExpAwaitAssignItemsView.UnInit();
                if (PagesHelper.ExpAwaitHandleItemsView != null)
                    PagesHelper.ExpAwaitHandleItemsView.UnInit();
                if (PagesHelper.ExpAwaitFinishItemsView != null)
                    PagesHelper.ExpAwaitFinishItemsView.UnInit();
                if (PagesHelper.ExpAwaitTakenContentView != null)
                    PagesHelper.ExpAwaitTakenContentView.UnInit();
                if (PagesHelper.ExpHistoryItemsView != null)
                    PagesHelper.ExpHistoryItemsView.UnInit();

                if (PagesHelper.ExpAwaitHandleContentView != null)
                    PagesHelper.ExpAwaitHandleContentView.UnInit();
                if (PagesHelper.ExpShortWorkflowContentView != null)
                    PagesHelper.ExpShortWorkflowContentView.UnInit();
                if (PagesHelper.ExpAwaitAssignContentView != null)
                    PagesHelper.ExpAwaitAssignContentView.UnInit();
                if (PagesHelper.ExpAwaitFinishContentView != null)
                    PagesHelper.ExpAwaitFinishContentView.UnInit();
                if (PagesHelper.ExpHistoryContentView != null)
                    PagesHelper.ExpHistoryContentView.UnInit();


                if (Global.MainPage != null)
                    await Global.MainPage.UnInit();
                if (Global.XMPPClient != null)
                    Global.XMPPClient.Close();
                if (Global.PhotoViewWindow != null)
                    Global.PhotoViewWindow.Close();
                if (Global.ConfigWindow != null)
                    Global.ConfigWindow.Close();
                await Global.MessageHandler.Uninit();
                await Global.SQLiteClient.UnInit();


                Global.IsSignin = false;
                ExpressionsHelper.StandardMessageListIsload = false;
                // The next account may be an expert; Login sets the ask version again for role "6".
                Global.SysVersion = Global.SystemVersion.ExpertVersion;

                UpdateCheckTimer.Stop();
                //还原为登录窗口大小
                Height = 330;
                Width = 430;
                // Centres the login size in the work area. Example: 1920 by 1040 gives left
                // (1920-430)/2 = 745 and top (1040-330)/2 = 355.
                this.Left = (SystemParameters.WorkArea.Width - Width) / 2;
                this.Top = (SystemParameters.WorkArea.Height - Height) / 2;
                pageFrame.Navigate(Global.LoginPage);


                MainViewModel.Call.LoginState = false;

                // Reverses LoadInfo's layout: the max button is hidden and minimize moves back to
                // its slot beside close.
                this.btnMax.Visibility = Visibility.Hidden;
                this.btnMin.Margin = new Thickness(0, 0, 31, 0);
                //设置工具区样式
                this.btnMin.Style = this.Resources["btnMinButton"] as Style;
                this.btnClose.Style = this.Resources["btnCloseButton"] as Style;

            }
            catch (Exception ex)
            {
                Global.Log.Error("log out failed,the reason is:" + ex.Message.ToString());
            }
        }
        
        /// <summary>
        /// Exits the application. With close_promt_flage true, the confirmation must return OK, or
        /// the method returns with nothing changed. It then shuts down the main page, SQLite
        /// client, XMPP connection and photo window, signs out on the server with flag "1" only
        /// while signed in, and closes this window. The async shutdowns are started but not
        /// awaited, and any exception ends the method silently, before Close if it comes earlier.
        /// </summary>
        public void close_with_flag(bool close_promt_flage)
        {
            try {
                if (close_promt_flage)
                    if (MyMessageBox.ShowMessageBox("确定退出" + Global.APPTitle + "?", "提示", "取消", "确认") != System.Windows.MessageBoxResult.OK)
                        return;

                Global.MainPage.UnInit();
                Global.SQLiteClient.UnInit();
                if (Global.XMPPClient.IsConnected)
                {
                    Global.XMPPClient.Close();
                }
                if (Global.PhotoViewWindow != null)
                    Global.PhotoViewWindow.Close();

                if (Global.IsSignin)
                { 
                Global.HttpClient.YwSigninout(ConfigManager.CurrentUserName,Global.Ywtoken,"1");
                }
                this.Close();
          
          }
            catch (Exception) { 
            
            }
          }
       

        /// <summary>
        /// Exits from the menu without asking.
        /// </summary>
        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            close_with_flag(false);
        }

        private void MenuItem2_Click_2(object sender, RoutedEventArgs e)
        {
            if (Global.ConfigWindow == null)
                Global.ConfigWindow = new ConfigWindow();

            Global.ConfigWindow.Show();
            Global.ConfigWindow.Activate();
        }

        /// <summary>
        /// Minimizes the window, copies the first screen in Screen.AllScreens from screen origin
        /// 0,0 at that screen's size into a bitmap, and shows a ScreenBody over it with SendImg
        /// subscribed to its onSendImg event.
        /// </summary>
        public async void CutScreen(OnSendScreenImg SendImg)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
            System.Drawing.Image image = new System.Drawing.Bitmap(System.Windows.Forms.Screen.AllScreens[0].Bounds.Width, System.Windows.Forms.Screen.AllScreens[0].Bounds.Height);
            Graphics g = System.Drawing.Graphics.FromImage(image);
            g.CopyFromScreen(new System.Drawing.Point(0, 0), new System.Drawing.Point(0, 0), System.Windows.Forms.Screen.AllScreens[0].Bounds.Size);
            body = new ScreenBody();
            body.BackgroundImage = image;
            body.onSendImg += SendImg.Invoke;
            body.Show();
            body.Activate();
        }

        /// <summary>
        /// Minimizes the window and shows the capture form. A new form is created only when none
        /// exists or the last one was disposed, and SendImg is added to its onSendImg event on each
        /// call.
        /// </summary>
        public async void NewCutScreen(OnSendScreenImg SendImg)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
            if (m_frmCapture == null || m_frmCapture.IsDisposed)
            {
                m_frmCapture = new FrmCapture();
            }
                       
            m_frmCapture.onSendImg += SendImg.Invoke;
            m_frmCapture.Show();
            m_frmCapture.Activate();
        }

        /// <summary>
        /// Win32 WM_NCHITTEST result codes; GetMousePosition returns the resize codes so that
        /// Windows handles dragging at the edges and corners.
        /// </summary>
        public enum HitTest
        {
            HTERROR = -2,
            HTTRANSPARENT = -1,
            HTNOWHERE = 0,
            HTCLIENT = 1,
            HTCAPTION = 2,
            HTSYSMENU = 3,
            HTGROWBOX = 4,
            HTSIZE = HTGROWBOX,
            HTMENU = 5,
            HTHSCROLL = 6,
            HTVSCROLL = 7,
            HTMINBUTTON = 8,
            HTMAXBUTTON = 9,
            HTLEFT = 10,
            HTRIGHT = 11,
            HTTOP = 12,
            HTTOPLEFT = 13,
            HTTOPRIGHT = 14,
            HTBOTTOM = 15,
            HTBOTTOMLEFT = 16,
            HTBOTTOMRIGHT = 17,
            HTBORDER = 18,
            HTREDUCE = HTMINBUTTON,
            HTZOOM = HTMAXBUTTON,
            HTSIZEFIRST = HTLEFT,
            HTSIZELAST = HTBOTTOMRIGHT,
            HTOBJECT = 19,
            HTCLOSE = 20,
            HTHELP = 21
        }
        /// <summary>
        /// True while the window fills the work area. btnMax_Click toggles it, and while it is
        /// true, edge hit-testing and DragMove are off.
        /// </summary>
        private bool IsMaxWin = true;
        /// <summary>
        /// Corner grab zone, in the same units as Left and Top.
        /// </summary>
        private readonly int agWidth = 12;
        /// <summary>
        /// Grab zone for each of the four edges.
        /// </summary>
        private readonly int bThickness = 4;
        /// <summary>
        /// Cursor position decoded from the last WM_NCHITTEST and read by GetMousePosition.
        /// </summary>
        private System.Drawing.Point mousePoint = new System.Drawing.Point();
        /// <summary>
        /// Hook added in RegistMyHotKey. 0x0312 is WM_HOTKEY, whose wParam is the registered id,
        /// and 0x84 is WM_NCHITTEST. Messages not handled here return zero with handled left false,
        /// so WPF processes them as usual.
        /// </summary>
        protected IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            int v1 = wParam.ToInt32();
            switch (msg)
            {
                case 0x0312: ProcessHotkey(wParam); break;
                case 0x84:
                    {
                        if (!IsMaxWin)
                        {
                            // WM_NCHITTEST packs the cursor's screen X in the low 16 bits of
                            // lParam and Y in the next 16 bits, each signed, as screens left of or
                            // above the primary one have negative coordinates. Hit-testing runs
                            // only while IsMaxWin is false, so the window cannot be resized from
                            // its edges while it fills the work area.
                            mousePoint.X = (short)(lParam.ToInt64() & 0xffff);
                            mousePoint.Y = (short)((lParam.ToInt64() >> 16) & 0xffff);
                            return GetMousePosition(ref handled);
                        }
                    }; break;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Corners are tested before edges, each needing the cursor within agWidth (12) of two
        /// sides; single edges follow, within bThickness (4). Example: with Left 100 and Top 50, a
        /// cursor at 105,58 is 5 from the left and 8 from the top, giving HTTOPLEFT. At 103,300 in
        /// a tall window it is near only the left edge, giving HTLEFT. The cursor is in physical
        /// pixels while Left, Top and the Actual sizes are device-independent units; these coincide
        /// at 96 DPI.
        /// </summary>
        private IntPtr GetMousePosition(ref bool handled)
        {

            if (this.mousePoint.Y - this.Top <= this.agWidth && mousePoint.X - this.Left <= this.agWidth)
            {
                handled = true;
                return new IntPtr((int)HitTest.HTTOPLEFT);
            }

            else if (this.ActualHeight + this.Top - mousePoint.Y <= agWidth && mousePoint.X - this.Left <= this.agWidth)
            {
                handled = true;
                return new IntPtr((int)HitTest.HTBOTTOMLEFT);
            }


            else if (this.mousePoint.Y - this.Top <= this.agWidth && this.ActualWidth + this.Left - mousePoint.X <= this.agWidth)
            {
                handled = true;
                return new IntPtr((int)HitTest.HTTOPRIGHT);
            }
            else if (this.ActualWidth + this.Left - mousePoint.X <= this.agWidth && this.ActualHeight + this.Top - mousePoint.Y <= this.agWidth)
            {
                handled = true;
                return new IntPtr((int)HitTest.HTBOTTOMRIGHT);

            }
            else if (this.mousePoint.X - this.Left <= this.bThickness)
            {
                handled = true;
                return new IntPtr((int)HitTest.HTLEFT);
            }
            else if (this.ActualWidth + this.Left - mousePoint.X <= this.bThickness)
            {
                handled = true;
                return new IntPtr((int)HitTest.HTRIGHT);
            }
            else if (this.mousePoint.Y - this.Top <= this.bThickness)
            {
                handled = true;
                return new IntPtr((int)HitTest.HTTOP);
            }
            else if (this.ActualHeight + this.Top - this.mousePoint.Y <= bThickness)
            {
                handled = true;
                return new IntPtr((int)HitTest.HTBOTTOM);
            }

            // Nowhere near an edge: zero with handled unset lets Windows do its own hit test.
            return IntPtr.Zero;

        }

        /// <summary>
        /// wParam carries the hotkey id, compared as its decimal string, so "100" is the id from
        /// RegistMyHotKey. The content view for the current Global.YwPageType supplies the callback
        /// for the captured image, and that view must exist when the hotkey fires. Other page
        /// types, or a null callback, do nothing.
        /// </summary>
        private void ProcessHotkey(IntPtr wParam)
        {
            string info = wParam.ToString();
            OnSendScreenImg send_img_fun = null;
            //截取图片
            switch (info)
            {
                case "100":
                    if (Global.YwPageType == Global.ExpPageType.AwaitAssign)
                    {
                        send_img_fun = PagesHelper.ExpAwaitAssignContentView.get_send_img_fun();
                    }
                    else if (Global.YwPageType == Global.ExpPageType.AwaitHandle)
                    {
                        send_img_fun = PagesHelper.ExpAwaitHandleContentView.get_send_img_fun();
                    }
                    else if (Global.YwPageType == Global.ExpPageType.AwaitFinish)
                    {
                        send_img_fun = PagesHelper.ExpAwaitFinishContentView.get_send_img_fun();
                    }
                    else if (Global.YwPageType == Global.ExpPageType.ShortWorkFlow)
                    {
                        send_img_fun = PagesHelper.ExpShortWorkflowContentView.get_send_img_fun();
                    }
                    else if (Global.YwPageType == Global.ExpPageType.FindExpert)
                    {
                        send_img_fun = PagesHelper.ExpFindExpertContentView.get_send_img_fun();
                    }
                    else
                    {
                        break;
                    }

                    if (send_img_fun != null)
                    {
                        NewCutScreen(send_img_fun);
                    }
                    break;
            }
        }

        /// <summary>
        /// 取消头像闪烁
        /// </summary>
        public void StopNotify()
        {
            // Restores pelraRa.ico from the base directory whatever Global.AppVersion is.
            if (trayIcon != null && this.isNotify == true)
            {
                trayIcon.Icon = new System.Drawing.Icon(path + "Photo/icon/pelraRa.ico");
                // Clearing the flag also ends the ThreadProc loop after its current 300 ms sleep.
                this.isNotify = false;
            }
        }
        /// <summary>
        /// 头像闪烁
        /// </summary>
        public void IconNotify()
        {
            // Starts blinking through Dispatcher.Invoke, so NotifyStart's check and set of
            // isNotify run on the UI thread; failures are logged.
            try
            {
                this.Dispatcher.Invoke(new Action(NotifyStart));
            }
            catch (Exception error)
            {
                Global.Log.Error("闪烁异常：" + error.Message);
            }
        }

        private void NotifyStart()
        {
            // Because of this check, a second call while the icon is blinking starts no new
            // thread.
            if (!this.isNotify)
            {
                this.isNotify = true;
                Thread mythread = new Thread(new ThreadStart(ThreadProc));
                mythread.Start();
            }
        }

        /// <summary>
        /// Runs on its own thread, swapping the tray icon between the normal icon and blank.ico
        /// every 300 ms until isNotify is false.
        /// </summary>
        public void ThreadProc()
        {
            int i = 0;
            while (this.isNotify)
            {
                if (trayIcon != null)
                {
                    // The tray icon belongs to the UI thread, so the swap is made there.
                    if (i == 0)
                    {
                        this.Dispatcher.Invoke(new Action(() => trayIcon.Icon = new System.Drawing.Icon(path + "Photo/icon/pelraRa.ico")));
                        i = 1;
                    }
                    else
                    {
                        this.Dispatcher.Invoke(new Action(() => trayIcon.Icon = new System.Drawing.Icon(path + "Photo/icon/blank.ico")));
                        i = 0;
                    }
                    Thread.Sleep(300);

                }
            }
        }

        /// <summary>
        /// When signed in, Global.ShowInTaskBar decides what happens. False asks for confirmation
        /// and exits; true hides the window to the tray and removes its taskbar button. Before
        /// login it exits without asking.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (MainViewModel.Call.LoginState == true)
            {
                if (!Global.ShowInTaskBar)
                {
                    this.ShowInTaskbar = true;
                    this.close_with_flag(true);
                }
                else
                {
                    this.ShowInTaskbar = false;
                    this.WindowState = System.Windows.WindowState.Minimized;
                    this.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                this.close_with_flag(false);
            }
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Dragging is allowed only while the window is not filling the work area.
            if (e.LeftButton == MouseButtonState.Pressed && IsMaxWin == false) DragMove();
        }

        private void StartServer_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new ThreadDelegate(delegate()
            {
            Global.SetServerState();
            }));
        }

        private void Quit_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.close_with_flag(false);
        }

        private void trayIcon_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
           
        }

        private void ServerState_Click(object sender, RoutedEventArgs e)
        {
            this.OpenSettingWin();
        }

        /// <summary>
        /// Turns reminders off and shows it in the tray menu: this item is disabled and greyed, the
        /// start item is enabled, and the two images swap. MIStartTX_Click does the exact reverse.
        /// </summary>
        private void MIClose_Click(object sender, RoutedEventArgs e)
        {
            Global.Reminder = false;
            //关声音
            ((MenuItem)this.trayIcon.FindName("MIClose")).IsEnabled = false;
            ((MenuItem)this.trayIcon.FindName("MIStartTX")).IsEnabled = true;
            ((System.Windows.Controls.Image)this.trayIcon.FindName("ImgCloseTX")).Visibility = Visibility.Visible;
            ((System.Windows.Controls.Image)this.trayIcon.FindName("ImgOpenTX")).Visibility = Visibility.Hidden;
            ((TextBlock)Global.MainWindow.trayIcon.FindName("tbCloseTX")).Foreground = new SolidColorBrush(Global.Unablecolor);
            ((TextBlock)Global.MainWindow.trayIcon.FindName("tbOpenTX")).Foreground = new SolidColorBrush(Global.Enablecolor);
        }
        /// <summary>
        /// These tray items all open the same settings window.
        /// </summary>
        private void MITX_Click(object sender, RoutedEventArgs e)
        {
            this.OpenSettingWin();
        }

        private void MIServerAdr_Click(object sender, RoutedEventArgs e)
        {
            this.OpenSettingWin();
        }

        private void MIAboutYW_Click(object sender, RoutedEventArgs e)
        {
            this.OpenSettingWin();
        }
       
        private void MIDetail_Click(object sender, RoutedEventArgs e)
        {
            this.OpenSettingWin();
        }

        /// <summary>
        /// The settings window is created once and kept in Global.ConfigWindow; later calls only
        /// show and activate it.
        /// </summary>
        private void OpenSettingWin()
        {         
            if (Global.ConfigWindow == null)
                Global.ConfigWindow = new ConfigWindow();

            Global.ConfigWindow.Show();
            Global.ConfigWindow.Activate();
        }

        private void MIOpenMainWin_Click(object sender, RoutedEventArgs e)
        {
            // Close may have hidden the window to the tray, so it is shown before it is restored.
            this.Show();
            // ShowWindow restores the window from minimized and activates it.
            this.ShowWindow();
        }

        private void MIReConnect_Click(object sender, RoutedEventArgs e)
        {
            // It acts only while the XMPP client is disconnected.
            if (!Global.XMPPClient.IsConnected)
            {
                Global.MainPage.hasShowBalloonTip = false;
                Global.XMPPClient.Connect(Global.IMAccount, Global.IMPassword, ConfigManager.ResourceKey);
            }
        }

        private void trayIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void MIStartTX_Click(object sender, RoutedEventArgs e)
        {
            Global.Reminder = true;
            ((MenuItem)this.trayIcon.FindName("MIStartTX")).IsEnabled = false;
            ((MenuItem)this.trayIcon.FindName("MIClose")).IsEnabled = true;
            ((System.Windows.Controls.Image)this.trayIcon.FindName("ImgCloseTX")).Visibility = Visibility.Hidden;
            ((System.Windows.Controls.Image)this.trayIcon.FindName("ImgOpenTX")).Visibility = Visibility.Visible;
            ((TextBlock)Global.MainWindow.trayIcon.FindName("tbCloseTX")).Foreground = new SolidColorBrush(Global.Enablecolor);
            ((TextBlock)Global.MainWindow.trayIcon.FindName("tbOpenTX")).Foreground = new SolidColorBrush(Global.Unablecolor);
        }

        /// <summary>
        /// Toggles between filling the work area and a smaller window. From full size, the window
        /// ends at 80% of the work area, centred by LocationCenterScreen, and the button gets the
        /// btnMaxButton style. Otherwise the window fills the work area from 0,0 and the button
        /// gets the btnHFButton style. IsMaxWin flips last, so WndProc and Window_MouseDown see the
        /// new state.
        /// </summary>
        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            int light = this.getScreenWidth();
            if (IsMaxWin)
            {
                if (light > 1280)
                {
                    this.Width = 1280;
                    this.Height = 700;
                }
                else if (1024 < light && light <= 1280)
                {
                    this.Width = 1024;
                    this.Height = 700;
                }
                this.LocationCenterScreen();
                this.btnMax.Style = this.Resources["btnMaxButton"] as Style;
            }
            else
            {
                this.Height = SystemParameters.WorkArea.Height;
                this.Width = SystemParameters.WorkArea.Width;              
                WindowState = System.Windows.WindowState.Normal;
                this.Left = 0;
                this.Top = 0;
                this.btnMax.Style = this.Resources["btnHFButton"] as Style;
            }
            IsMaxWin = !IsMaxWin;
        }

        /// <summary>
        /// Maximize toggle for a title-bar double-click, active only while signed in; the click
        /// handler ignores its arguments, so nulls are passed.
        /// </summary>
        public void TitleDoubleClick()
        {
            if (!Global.IsSignin)
            {
                return;
            }
            this.btnMax_Click(null,null);
        }

        public void TaskBarFlash()
        {
            // Whether to flash depends on the alert source and the user's shutdown settings.
            // "yiwen_1" and "yiwen_0" accounts tell "state=1" messages (new orders), other
            // messages with a state (system messages) and messages without one (chat) apart.
            // "yw_2" chatroom alerts and invite or kick messages have their own switches. Alerts
            // that are not suppressed pass 3 to WindowExtensions.FlashWindow on the UI thread.
            if (Global.AlertAccount.StartsWith("yiwen_1"))
            {
                // "state=1" is checked before plain "state" because a message containing "state=1"
                // also contains "state".
                if (Global.AlertMessage.Contains("state=1"))
                {
                    if (ConfigManager.IsQuestion_ShutdownNewOrderMessage)
                        return;
                }
                else if (Global.AlertMessage.Contains("state"))
                {
                    if (ConfigManager.IsQuestion_ShutdownSystemMessage)
                        return;
                }
                else if (!Global.AlertMessage.Contains("state"))
                {
                    if (ConfigManager.IsQuestion_ShutdownChatMessage)
                        return;
                } 
            }
            else if (Global.AlertAccount.StartsWith("yiwen_0"))
            {
                if (Global.AlertMessage.Contains("state=1"))
                {
                    if (ConfigManager.IsShortProcess_ShutdownNewOrderMessage)
                        return;
                }
                else if (Global.AlertMessage.Contains("state"))
                {
                    if (ConfigManager.IsShortProcess_ShutdownSystemMessage)
                        return;
                }
                else if (!Global.AlertMessage.Contains("state"))
                {
                    if (ConfigManager.IsShortProcess_ShutdownChatMessage)
                        return;
                }
            }
            else if (Global.AlertAccount.StartsWith("yw_2") && Global.AlertIsChatroom)
            {
                if (ConfigManager.IsExpert_ShutdownChatMessage)
                    return;
            }
            else if (Global.AlertMessage.Contains("opt=invite")||Global.AlertMessage.Contains("opt=kick"))
            {
                if (ConfigManager.IsExpert_ShutdownSystemMessage)
                    return;
            }
            this.Dispatcher.BeginInvoke((ThreadDelegate)delegate()
            {
                WindowExtensions.FlashWindow(Global.MainWindow, 3);
            });
        }

        /// <summary>
        /// Runs synchronously on the UI thread through Invoke and shows a non-modal window.
        /// moneytype "1" or "2" picks the title, and any other value leaves RegBagTitle unset.
        /// </summary>
        public void ShowRedBagWin(string content,string moneytype)
        {
            this.Dispatcher.Invoke(new ThreadDelegate(delegate()
            {
                MyRedBagMessageBoxWindows RedBagwin = new MyRedBagMessageBoxWindows();
                RedBagwin.RegBagMessage = content;
                if (moneytype == "1")
                {
                    RedBagwin.RegBagTitle = "易问好礼！";
                }
                else if(moneytype=="2")
                {
                    RedBagwin.RegBagTitle = "易问答谢！";
                }
                RedBagwin.Show();
            }));
        }

        /// <summary>
        /// Copies the fields of info into a non-modal audit window built on the UI thread; Invoke
        /// makes the caller wait until it is shown, and info must not be null.
        /// </summary>
        public void ShowInviteAuditWin(InviteAuditInfo info)
        {
            this.Dispatcher.Invoke(new ThreadDelegate(delegate()
            {
                InvitationAuditWindows auditWin = new InvitationAuditWindows();
                auditWin.InviteAuditID = info.InviteAuditId;
                auditWin.ProjectCircleId = info.ProjectId;
                auditWin.InviteName = info.InvitorName;
                auditWin.InvitorPhone = info.InvitorPhone;
                auditWin.ProjectManagerName = info.ProjectManagerName;
                auditWin.ManagerPhone = info.ProjectManager;
                auditWin.ProjectName = info.ProjectName;
                auditWin.Show();
            }));
        }

        public void CloseMainWindow(bool close_promt_flage)
        {
            // Same as close_with_flag; the flag chooses whether to ask for confirmation first.
            close_with_flag(close_promt_flage);
        }
    }
}
