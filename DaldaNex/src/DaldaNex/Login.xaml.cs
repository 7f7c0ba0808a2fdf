/*
 * Runs the sign-in page: it pre-fills the form from ConfigManager, then drives login as a chain of
 * stages. The stages are an HTTP account check on a background task, then UI-thread setup (update
 * check, address book, database, saved credentials) and an XMPP connect, then token, role and page
 * loading once the XMPP result arrives. The shared loginTimer bounds the HTTP and XMPP stages:
 * each stage stops it when its result comes in, and its tick sets isLoginTimeout so a late HTTP
 * result is dropped. While isLogging is set, the same button cancels instead of starting. Event
 * handlers detach themselves when they fire, and are also detached whenever the page returns to
 * idle. CloseSelfIfLoginAnother resets the page to logged-out when the server reports a session
 * elsewhere.
 */
using DaldaNex.BaseClass;
using DaldaNex.Controls;
using DaldaNex.Dialogs;
using DaldaNex.Helper;
using DaldaNex.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Management;
using Microsoft.VisualBasic.ApplicationServices;
using static DaldaNex.MyHttpClient;

namespace DaldaNex
{
    /// <summary>
    /// Login.xaml 的交互逻辑
    /// </summary>
    public partial class Login : Page
    {
        /// <summary>
        /// Raised only from CloseSelfIfLoginAnother, after a forced logout has reset the page.
        /// </summary>
        public event CloseEventHandler CloseEvent;
        /// <summary>
        /// Watchdog of 20 seconds for the HTTP and XMPP stages; it is restarted before each stage
        /// and stopped when that stage reports back, so a tick means the current stage never
        /// answered.
        /// </summary>
        private DispatcherTimer loginTimer = new DispatcherTimer();

        /// <summary>
        /// Heartbeat timer, every 300 seconds; started only by StartHeartBeatCheck, which runs for
        /// roles "3" and "4".
        /// </summary>
        private DispatcherTimer onlineTimer = new DispatcherTimer();

        /// <summary>
        /// True from SetLoginButtonState(false) until SetLoginButtonState(true); while true,
        /// StartLogin cancels instead of starting, and an XMPP failure resets the page.
        /// </summary>
        private bool isLogging = false;//标志
        private bool isCancleLogging = false;//取消登陆标志
        /// <summary>
        /// Set by the watchdog tick and cleared at each new start or cancel; RequestLogin returns
        /// early while it is set, so a late HTTP answer cannot resume a login the page already
        /// abandoned.
        /// </summary>
        private bool isLoginTimeout = false;//登录超时标志
        private Storyboard story = null;
        /// <summary>
        /// Placeholder shown in the username box; several handlers compare against it literally to
        /// treat the box as empty.
        /// </summary>
        string defaultUserName = "手机号";

        /// <summary>
        /// Both timers are only configured here; they are created with the page on the UI thread,
        /// so their Tick handlers run there.
        /// </summary>
        public Login()
        {
            InitializeComponent();
            this.Loaded += Self_Loaded;

            onlineTimer.Interval = TimeSpan.FromSeconds(300);
            onlineTimer.Tick += OnlineTimer_Callback;

            loginTimer.Interval = TimeSpan.FromSeconds(20);
            loginTimer.Tick += LoginTimer_Callback;
        }

        /// <summary>
        /// Restores the last user's name, password and check boxes from ConfigManager, and starts
        /// login at once when auto-login was saved together with a password.
        /// </summary>
        void Self_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Used by DoubleAnimation_Completed; the as-cast leaves null if the resource is
                // missing, and that handler checks for it.
                this.story = this.Resources["myStroryBoard"] as Storyboard;

                login.MyContent = Application.Current.FindResource("LogIn").ToString();
                sign.Text = Application.Current.FindResource("Register").ToString();
                remPwd.Content = Application.Current.FindResource("RemenberPass").ToString();
                autologin.Content = Application.Current.FindResource("AutoLogin").ToString();

                string lastLoginUserName = ConfigManager.LastLoginUserName;
                if (!String.IsNullOrEmpty(lastLoginUserName))
                {
                    username.Text = lastLoginUserName;
                    username.Foreground = Brushes.Black;
                    // A saved password is restored when either auto-login or remember-password was
                    // stored for that user.
                    if (ConfigManager.GetIsAutoLogin(lastLoginUserName) || ConfigManager.GetIsRemmemberPwd(lastLoginUserName))
                    {
                        password.Password = ConfigManager.GetPasswordByUsername(lastLoginUserName);
                    }
                    else
                    {
                        password.Password = "";
                        hidepassword.Text = "密码";
                    }

                    autologin.IsChecked = ConfigManager.GetIsAutoLogin(lastLoginUserName);
                    remPwd.IsChecked = ConfigManager.GetIsRemmemberPwd(lastLoginUserName);

                    // Auto-login needs both the restored check box and a non-empty restored
                    // password; otherwise the user must start login.
                    if (autologin.IsChecked.Value && !String.IsNullOrEmpty(password.Password))
                    {
                        StartLogin();
                    }
                }
                else
                {
                    // No previous user, so the placeholder is shown with the caret at its start.
                    username.Text = defaultUserName;
                    username.SelectionStart = 0;
                    password.Password = "";
                    hidepassword.Text = "密码";
                }
            }
            catch (Exception ex)
            {
                // Any failure while restoring settings is only logged; the page stays usable with
                // whatever was filled in.
                Global.Log.Error("login页面加载失败, 原因:" + ex.Message.ToString());
            }
        }
        
        /// <summary>
        /// Fires when a stage takes longer than 20 seconds. SetLoginButtonState(true) also runs
        /// Close_xmpp, detaching both result handlers before the XMPP client is uninitialised.
        /// </summary>
        private void LoginTimer_Callback(object sender, object e)
        {
           
            if (loginTimer != null)
            {
                loginTimer.Stop();
            }
            tip.Text = "登录服务器超时。";
            tbprocess.Visibility = Visibility.Hidden;
            isLoginTimeout = true;
            SetLoginButtonState(true);
            Global.XMPPClient.UnInit();
        }

        /// <summary>
        /// Shared reset to idle, used by the user's cancel and by every failure path. It clears
        /// isLoginTimeout rather than setting it.
        /// </summary>
        private void CancelLogin()
        {
            if (loginTimer != null)
            {
                loginTimer.Stop();
            }

            tip.Text = "";
            isLoginTimeout = false;
            isCancleLogging = true;
            login.IsEnabled = true;
            tbprocess.Visibility = Visibility.Hidden;
            SetLoginButtonState(true);
        }



        /// <summary>
        /// Entry point for the button, Enter keys and auto-login. A second call while a login is
        /// running cancels it.
        /// </summary>
        private void StartLogin()
        {
            try
            {
                if (isLogging)
                {
                    //doing
                    CancelLogin();
                    return;
                }
                
                string user_name = username.Text.Trim();
                string user_pass = password.Password.Trim();

                // Only emptiness is checked here; username_KeyDown additionally rejects the
                // placeholder text.
                if (string.IsNullOrEmpty(user_name) || string.IsNullOrEmpty(user_pass))
                {
                    MyMessageBox.Show("账号密码不能为空。", "", "");
                    return;
                }

                Global.Log.Info("开始登录...");

                tip.Text = "正在验证账号密码";

                // The flag is cleared before the button switches to cancel mode, so a timeout from
                // an earlier attempt cannot block this one.
                isLoginTimeout = false;
                SetLoginButtonState(false);
                // LoginState stays false until the XMPP stage succeeds in OnXMPPLoginEvent.
                MainViewModel.Call.LoginState = false;
                // The HTTP request runs on a pool thread so the UI stays responsive; the captured
                // user_name and user_pass become the current credentials before the request goes
                // out.
                Task.Factory.StartNew(() =>
                {
                    ConfigManager.CurrentUserName = user_name;
                    ConfigManager.CurrentPassword = user_pass;    

                    if (ECUrl.IsDynamicUrl)
                    {
                        loginTimer.Start();
                    }
                    // The handler is attached before the request is sent, so a fast answer is not
                    // missed; RequestLogin detaches it again when it runs.
                    HttpRequestAccounts.Call.RequestLoginEvent += RequestLogin;
                    HttpRequestAccounts.Call.RequestLogin(user_name, user_pass);

                   

                    loginTimer.Start();
                });
            }
            catch (Exception ex)
            {
                Global.Log.Error("请求登录异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Receives the HTTP login result, possibly off the UI thread. Every UI step is therefore
        /// queued through Dispatcher.BeginInvoke, and the async delegate lets the setup steps await
        /// one after another.
        /// </summary>
        private void RequestLogin(object sender, MyHttpClient.RequestLoginEventArgs e)
        {
            HttpRequestAccounts.Call.RequestLoginEvent -= RequestLogin;

            // A timed-out attempt has already been reset to idle, so its late answer is ignored.
            if (isLoginTimeout)
            {
                return;
            }

            #region
            Dispatcher.BeginInvoke(new Action(async delegate()
            {
                if (loginTimer != null)
                {
                    loginTimer.Stop();
                }

                // Status 0 is the success case. A null argument or any other status goes to the
                // failure branch, which shows e.desc, or a generic message when e is null.
                if (e != null && e.Status == 0)
                {
                    try
                    {
                        //login success----------------
                        if (ECUrl.IsDynamicUrl && string.IsNullOrEmpty(e.Province))
                        {
                            tip.Text = "省份配置信息有误，请联系管理员！";
                        }
                        else
                        {
                            tip.Text = "登录成功...";
                            Global.Log.Info(tip.Text);
                            Global.LoginTime = DateTime.Now;//记录下当前登录时间
                            // The province from the response is stored on ECUrl and passed again
                            // to XMPPClient.Init below.
                            ECUrl.DynamicName = e.Province;

                     

                            //检查应用程序更新
                            await UpgradeCheckViewModel.Call.CheckUpdate(ConfigManager.CurrentUserName);

                            // The steps from here run in order: update check, address book,
                            // database, saving credentials, then the XMPP connect. Each await
                            // keeps that order.
                            tip.Text = "正在初始化数据库";
                            Global.Log.Info(tip.Text);

                            //初始化相关数据库
                            ShowProgress(tbprocess, 3);

                            AddressbookManager.Call.InitAddressbook();
                            // The address book is brought up to date (in full the first time) before the
                            // IM connection, whose message handlers look names up in it.
                            await Task.Run(() => AddressbookManager.Call.RequestUpdateCompanyContact());

                            Global.Log.Info("初始化相关数据库.");
                            bool retbool = await Global.SQLiteClient.InitDB();

                            #region***********
                          
                            // The IM credentials come from the HTTP response, not from the typed
                            // password.
                            Global.IMAccount = e.IMAccount;
                            Global.IMPassword = e.IMPassword;
                            ConfigManager.CurrentNickName = e.nickname;
                            ConfigManager.ResourceKey = LocalMachineInfoHelper.GetResourceKey();

                            // The boxes are read again at this point rather than reusing the
                            // values captured in StartLogin.
                            string user_name = username.Text.Trim();
                            string user_pass = password.Password.Trim();
                            ConfigManager.LastLoginUserName = user_name;
                            ConfigManager.SetIsRemmemberPwd(user_name, remPwd.IsChecked.Value);
                            ConfigManager.SetIsAutoLogin(user_name, autologin.IsChecked.Value);
                            // The password is written only when one of the two check boxes is
                            // ticked.
                            if (autologin.IsChecked.Value || remPwd.IsChecked.Value)
                            {
                                ConfigManager.SetPassordOfUsername(user_name, user_pass);
                            }

                            tip.Text = "正在连接服务器";
                            Global.Log.Info(tip.Text);

                            // The XMPP client and message handler are initialised before the
                            // result handler is attached. The handler is attached before Connect,
                            // and the watchdog is restarted, so both the answer and a missing
                            // answer are covered.
                            Global.XMPPClient.Init(e.Province);
                            await Global.MessageHandler.Init();
                            Global.XMPPClient.XMPPLoginEvent += OnXMPPLoginEvent;
                            Global.XMPPClient.IsConnected = false;
                            loginTimer.Start();
                            Global.XMPPClient.Connect(Global.IMAccount, Global.IMPassword, ConfigManager.ResourceKey);

                            #endregion
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the setup chain resets the page to idle and shows a
                        // generic message.
                        Global.Log.Error("RequestLogin failed,the reason is:" + ex.Message.ToString());
                        CancelLogin();
                        tip.Text = "登录异常，请联系管理员解决！";
                    }
                }
                else
                {
                    //login failed-----------
                    CancelLogin();
                    tip.Text = e == null ? "登录异常，请联系管理员解决！" : e.desc;
                    Global.Log.Error(tip.Text);
                }
            }));
            #endregion
        }


        /// <summary>
        /// Handles the XMPP connect result; status 1 is failure and any other value is success.
        /// After success it fetches a token and a role synchronously on the calling thread, then
        /// loads settings and data for that role.
        /// </summary>
        private void OnXMPPLoginEvent(object sender, int status, bool error)
        {
            // Detached on first call, so one connect attempt is handled once.
            Global.XMPPClient.XMPPLoginEvent -= OnXMPPLoginEvent;

            if (loginTimer != null)
            {
                loginTimer.Stop();
            }

            if (status == 1)
            {
                //登录服务器失败；
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadDelegate)delegate()
                {
                    string femsg = "无法连接到服务器，请重新尝试。";
                    // The error flag separates wrong credentials from an unreachable server.
                    if (error)
                    {
                        femsg = "您的账号密码有误，请重新输入。";
                    }
                    // Reset only while this login is still running; a cancelled one is already idle.
                    if (isLogging)
                    {
                        CancelLogin();
                        tip.Text = femsg;
                        // Only the check box is cleared here; the stored auto-login setting
                        // written in RequestLogin is not changed.
                        autologin.IsChecked = false;
                    }                    
                });
            }
            else
            {
                //登录服务器成功；
                Global.Log.Info("连接 IM 服务成功..");
                // The button is disabled while the remaining steps run, so this stage cannot be
                // cancelled.
                this.Dispatcher.BeginInvoke((Action)delegate
                {
                    login.IsEnabled = false;
                });

                // The token is stored globally before it is checked; later requests use
                // Global.Ywtoken.
                HttpWebRequestStaffRoles.TokenInfo ret = HttpWebRequestStaffRoles.Call.GetToken(ConfigManager.CurrentUserName);
                Global.Ywtoken = ret.Token;
                if (string.IsNullOrEmpty(ret.Token))
                {
                    this.Dispatcher.BeginInvoke((Action)delegate
                    {
                        CancelLogin();
                        autologin.IsChecked = false;
                        // An empty token with Status "0" means no permission; any other status is
                        // reported as a network problem.
                        if (ret.Status == "0")
                        {
                            tip.Text = "您没有权限登录，请联系管理员解决。";
                        }
                        else
                        {
                            tip.Text = "网络连接异常，请关闭重新登录";
                        }                        
                    });

                    return;
                }
                else
                {
                    //登录成功
                    Ywstaffroles.Call.Roleid = HttpWebRequestStaffRoles.Call.GetStaffRole(ConfigManager.CurrentUserName, Global.Ywtoken);
                    if (string.IsNullOrEmpty(Ywstaffroles.Call.Roleid))
                    {
                        this.Dispatcher.BeginInvoke((Action)delegate
                        {
                            CancelLogin();
                            tip.Text = "获取人员角色失败，请联系系统管理员解决。";
                            autologin.IsChecked = false;
                        });

                        return;
                    }
                    else
                    {
                        AlertSettingViewModel.Call.GetPopWinMessageSettings();
                        SwitchSettingsViewModel.Call.GetSwitchSettings();

                        Global.IsKickOffLine = false;
                        // Marks the login as complete for MainViewModel; IsKickOffLine is reset
                        // for the new session.
                        MainViewModel.Call.LoginState = true;

                        if (loginTimer != null)
                        {
                            loginTimer.Stop();
                        }
                        // StartNew does not wait for the async lambda; its steps still run in
                        // order, and the progress image moves through stages 4, 6 and 8.
                        Task.Factory.StartNew(async () =>
                        {
                            await ShowProgress(tbprocess, 4);

                            // Asks the server to end this account's session on other machines,
                            // using the new token.
                            Global.HttpClient.KickCurrentAccountInOtherPC(ConfigManager.CurrentUserName, Global.Ywtoken);

                            Global.Log.Info("初始化表情包 .");
                            ExpressionsHelper.InitExpress(Global.ExpressionConfig);
                            DictionaryHelper.LoadBusinessCommonType();

                            await ShowProgress(tbprocess, 6);

                            QuestionUpdateRewardViewModel.Call.Init();

                            Global.Log.Info("初始化页面数据开始 .");
                            // Role "6" skips the page lists, switches the system version to
                            // AskVersion and loads only circle projects; every other role gets
                            // InitializePages.
                            if (Ywstaffroles.Call.Roleid != "6")
                            {
                                await InitializePages();

                            }
                            else
                            {
                                if (Ywstaffroles.Call.Roleid == "6")
                                {
                                    Global.SysVersion = Global.SystemVersion.AskVersion;
                                    CircleProjectsViewModel.Call.InitMessage();
                                }
                            }
                            ShowProgress(tbprocess, 8);
                            Global.Log.Info("初始化页面数据完成 .");

                            //只有专家并且接单状态为启动接单，客户端自动接单
                            if (Ywstaffroles.Call.Roleid.Equals("2") && Ywstaffroles.Call.IsStartService.Equals("1"))
                            {
                                Global.IsSignin = true;
                                Global.IsDefaultServiceStart = false;
                            }
                            else
                            {
                                Global.IsSignin = false;
                            }

                            if (Ywstaffroles.Call.Roleid.Equals("3") || Ywstaffroles.Call.Roleid.Equals("4"))
                            {
                                //每5分钟发一次心跳
                                StartHeartBeatCheck();
                            }

                            ShowTips("数据加载成功，正在初始化系统，请稍候。");
                            // The main window is loaded only after all data above has been
                            // prepared.
                            Global.MainWindow.LoadInfo();
                            Global.Log.Info("主页面加载完成.");

                            // Expired logs are cleaned as the last step of a successful login.
                            FilesHelper.CleanExpiredLog();
                        });
                        // The login report runs as a separate task, in parallel with the loading
                        // task above.
                        Task.Factory.StartNew(() =>
                        {
                            
                            string OsVersion = Environment.OSVersion.VersionString;
                            string ClientType = "PC";
                            // The client version comes from the assembly version that
                            // ApplicationBase.Info reads.
                            ApplicationBase app=new ApplicationBase();
                            string ClientVersion = app.Info.Version.ToString();
                            string LoginType = "2";

                            string Mac = LocalMachineInfoHelper.GetLocalPhysicalMacAdress();
                            
                            Global.HttpClient.ReportLoginInfo(ConfigManager.CurrentUserName,ClientVersion,LoginType,OsVersion,ClientType,Mac,"","");
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Fills each list page that PagesHelper has created, one after another, showing a tip
        /// before each. The method has no await, so it runs to the end synchronously on the
        /// caller's thread.
        /// </summary>
        private async Task InitializePages()
        {
            if (DaldaNex.Helper.PagesHelper.ExpAwaitHandleItemsView != null)
            {
                Global.Log.Info("初始化待处理列表开始 .");
                ShowTips("正在加载问题（待处理）数据，请稍候。");
                DaldaNex.Helper.PagesHelper.ExpAwaitHandleItemsView.InitMessage();
                Global.Log.Info("初始化待处理列表结束 .");
            }

            if (DaldaNex.Helper.PagesHelper.ExpAwaitFinishItemsView != null)
            {
                Global.Log.Info("初始化待结案列表开始 .");
                ShowTips("正在加载问题（待结案）数据，请稍候。");
                DaldaNex.Helper.PagesHelper.ExpAwaitFinishItemsView.InitMessage();
                Global.Log.Info("初始化待结案列表结束 .");
            }
            // The assign list is loaded only for role "1".
            if (DaldaNex.BaseClass.Ywstaffroles.Call.Roleid == "1")
            {
                if (DaldaNex.Helper.PagesHelper.ExpAwaitAssignItemsView != null)
                {
                    Global.Log.Info("初始化待分配列表开始 .");
                    ShowTips("正在加载问题（待分配）数据，请稍候。");
                    DaldaNex.Helper.PagesHelper.ExpAwaitAssignItemsView.InitMessage();
                    Global.Log.Info("初始化待分配列表结束 .");
                }
            }
            if (DaldaNex.Helper.PagesHelper.ExpAwaitTakenItemsView != null)
            {
                Global.Log.Info("初始化待接单列表开始 .");
                ShowTips("正在加载问题（待接单）数据，请稍候。");
                DaldaNex.Helper.PagesHelper.ExpAwaitTakenItemsView.InitMessage();
                Global.Log.Info("初始化待接单列表结束 .");
            }



            if (DaldaNex.Helper.PagesHelper.ExpFindExpertItemsView != null)
            {
                Global.Log.Info("初始化找专家列表开始 .");
                ShowTips("正在加载找专家数据，请稍候。");
                DaldaNex.Helper.PagesHelper.ExpFindExpertItemsView.InitMessage();
                Global.Log.Info("初始化找专家列表结束 .");
            }

            if (DaldaNex.Helper.PagesHelper.ExpShortWorkflowItemsView != null)
            {
                Global.Log.Info("初始化短流程列表开始 .");
                ShowTips("正在加载短流程数据，请稍候。");
                DaldaNex.Helper.PagesHelper.ExpShortWorkflowItemsView.InitMessage();
                Global.Log.Info("初始化短流程列表结束 .");
            }

            if (DaldaNex.Helper.PagesHelper.ExpHistoryItemsView != null)
            {
                Global.Log.Info("初始化历史列表开始 .");
                ShowTips("正在加载历史列表数据，请稍候。");
                DaldaNex.Helper.PagesHelper.ExpHistoryItemsView.InitMessage();
                Global.Log.Info("初始化历史列表结束 .");
            }
            // The circle page loads both requirement and project data.
            if (DaldaNex.Helper.PagesHelper.ExpCircleItemsView != null)
            {
                Global.Log.Info("初始化圈子列表开始 .");
                ShowTips("正在加载圈子列表数据，请稍候。");
                CircleRequirementsViewModel.Call.InitMessage();
                CircleProjectsViewModel.Call.InitMessage();
                Global.Log.Info("初始化圈子列表结束 .");
            }

            // The business list loads only when its view exists, IsJXAreaSupported is false and
            // IsAreaSupported is true.
            if (DaldaNex.Helper.PagesHelper.ExpBusinessItemsView != null && !BusinessViewModelBase.IsJXAreaSupported && CircleRequirementsViewModel.IsAreaSupported)
            {
                ShowTips("正在加载商机单列表数据，请稍候。");
                ExpBusinessViewModel.Call.InitMessage();
                Global.Log.Info("初始化商机单列表结束 .");
            }
        }
        #region 心跳接口
        /// <summary>
        /// Sends one heartbeat with the user name and resource key, then refreshes the experts'
        /// online state.
        /// </summary>
        void OnlineTimer_Callback(object sender, object e)
        {
            Global.HttpClient.YwOnlineHeartBeat(ConfigManager.CurrentUserName, ConfigManager.ResourceKey);
            GlobalFunction.UpdateExpertsOnlineState();
        }

        /// <summary>
        /// Beats once at once, then every 300 seconds through onlineTimer.
        /// </summary>
        public void StartHeartBeatCheck()
        {
            OnlineTimer_Callback(null, null);
            onlineTimer.Start();
        }

        public void StopHeartBeatCheck()
        {
            if (onlineTimer != null)
            {
                onlineTimer.Stop();
            }
        }
        #endregion
        /// <summary>
        /// Detaches both result handlers so late callbacks cannot act on a reset page, then closes
        /// the XMPP client. It runs on every return to idle through SetLoginButtonState(true).
        /// </summary>
        private void Close_xmpp()
        {
            Global.Log.Info("click cancel button . close_xmpp.");
            HttpRequestAccounts.Call.RequestLoginEvent -= RequestLogin;
            Global.XMPPClient.XMPPLoginEvent -= OnXMPPLoginEvent;
            Global.XMPPClient.Close();
        }

        /// <summary>
        /// true means idle: label "登录" and the connection torn down. false means a login is
        /// running: label "取消", so the next click cancels.
        /// </summary>
        private void SetLoginButtonState(bool valid)
        {
            if (valid)
            {
                isLogging = false;
                login.MyContent = "登录";
                Close_xmpp();
            }
            else
            {
                isLogging = true;
                login.MyContent = "取消";
            }
        }

        /// <summary>
        /// Lets background tasks update the tip; the change is queued at Send priority on the UI
        /// thread.
        /// </summary>
        private void ShowTips(string msg)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadDelegate)(delegate
            {
                tip.Text = msg;
            }));
        }


        /// <summary>
        /// Shows the progress image for stage i, loaded from Photo/Login beside the application;
        /// for example, i = 4 loads Progress4.png. The method has no await, so its task is already
        /// complete when returned, and the image change is only queued.
        /// </summary>
        private async Task ShowProgress(Image tb, int i)
        {
            tb.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadDelegate)delegate
            {
                tb.Visibility = Visibility.Visible;
                tb.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Login/Progress"+i+".png"));
            });
        }

        /// <summary>
        /// When the animation ends, the storyboard is stopped and popupGrid is fixed at a height of
        /// 60.
        /// </summary>
        private void DoubleAnimation_Completed(object sender, EventArgs e)
        {
            if (story != null)
            {
                story.Stop();
                this.popupGrid.Height = 60;
            }
        }


        private void LoginButton_Click(object sender)
        {
            StartLogin();
        }

        /// <summary>
        /// Keeps the placeholder behaviour in the username box. Setting Text here raises
        /// TextChanged again, and that second pass sees the new text.
        /// </summary>
        private void username_TextChanged(object sender, TextChangedEventArgs e)
        {
            string defaultText = defaultUserName;
            // An emptied box shows the grey placeholder again with the caret at its start.
            if (string.IsNullOrEmpty(username.Text))
            {
                username.Text = defaultText;
                username.Foreground = DaldaNex.Helper.UtilityHelper.GetSolidColorBrush("#b9b9b9");
                username.SelectionStart = 0;
                return;
            }

            string text = this.username.Text;

            if (text.Equals(defaultText))
            {
                return;
            }

            // Typing into the placeholder strips it: typing "1" before it gives "1手机号", which
            // becomes "1" in black with the caret at the end.
            if (text.IndexOf(defaultText) >= 0)
            {
                this.username.Text = text.Replace(defaultText, "");
                this.username.Foreground = Brushes.Black;
                this.username.SelectionStart = this.username.Text.Length;
            }
        }

        /// <summary>
        /// Opens the registration page in the default browser through Process.Start.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.register-portal.example/page/register.jsp");
        }

        private void username_GotFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(username.Text))
            {
                username.Text = defaultUserName;
                username.Foreground = DaldaNex.Helper.UtilityHelper.GetSolidColorBrush("#b9b9b9");
                username.SelectionStart = 0;
                return;
            }
            // The caret reset is queued on the dispatcher so it applies after WPF has finished its
            // own focus handling.
            if (username.Text.Equals(defaultUserName))
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadDelegate)(delegate()
                {
                    username.Foreground = DaldaNex.Helper.UtilityHelper.GetSolidColorBrush("#b9b9b9");
                    username.SelectionStart = 0;
                }));
            }
        }

        private void username_LostFocus_1(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(username.Text))
            {
                username.Text = defaultUserName;
                username.Foreground = DaldaNex.Helper.UtilityHelper.GetSolidColorBrush("#b9b9b9");
                username.SelectionStart = 0;
            }
        }

        /// <summary>
        /// hidepassword is a hint drawn over the password box; it is cleared whenever the box gains
        /// focus.
        /// </summary>
        private void password_GotFocus(object sender, RoutedEventArgs e)
        {
            this.hidepassword.Text = string.Empty;
            this.hidepassword.Foreground = Brushes.Black;
        }

        /// <summary>
        /// The hint returns only when the box is left empty.
        /// </summary>
        private void password_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(password.Password))
            {
                this.hidepassword.Text = "密码";
                this.hidepassword.Foreground = DaldaNex.Helper.UtilityHelper.GetSolidColorBrush("#b9b9b9");
            }
        }

        /// <summary>
        /// Enter in the username box rejects an empty or placeholder name. An empty password moves
        /// focus to the password box instead of starting login.
        /// </summary>
        private void username_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (string.IsNullOrEmpty(username.Text.Trim()) || username.Text.Trim() == defaultUserName)
                {
                    string title = defaultUserName + "密码不能为空。";
                   
                    MyMessageBox.Show(title, "", "");

                    return;
                }

                if (string.IsNullOrEmpty(password.Password.Trim()))
                {
                    password.Focus(); 
                    return;
                }

                StartLogin();
            }
        }

        /// <summary>
        /// Enter in the password box starts at once; StartLogin's own empty check still applies.
        /// </summary>
        private void password_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                StartLogin();
            }
        }

        /// <summary>
        /// 判断字符串是否全为数字
        /// </summary>
        /// <param name="Str"></param>
        /// <returns></returns>
        private Boolean StrIsInt(String Str)
        {
            // An empty string gives false. Char.IsNumber also accepts Unicode numeric characters
            // beyond ASCII digits. For example, "138" is true and "13a" is false.
            Boolean Result = true;

            if (Str != "")
            {
                for (int i = 0; i < Str.Length; i++)
                {
                    if (!Char.IsNumber(Str, i))
                    {
                        Result = false;
                        break;
                    }
                }
            }
            else
            {
                Result = false;
            }
            return Result;
        }

        #region ----------鼠标操作----------

        //实现鼠标左键按下窗口移动
        private void Mpage_MouseDown(object sender, MouseEventArgs e)
        {
            //左键按下
            if (e.LeftButton == MouseButtonState.Pressed)
            {

                // DragMove may only be called while the left button is held, which the check above
                // ensures.
                Global.MainWindow.DragMove();
            }
        }


        /// <summary>
        /// Validates the box as a mobile number of 11 digits starting with "1" (e.g. "13800000000"
        /// passes, "23800000000" fails), then requests a password reset on a pool thread. Only a
        /// failed request shows its message.
        /// </summary>
        private void ForgetPasswordButton_Clicked(object sender)
        {
            try
            {
           
                if (string.IsNullOrEmpty(username.Text.Trim()) || username.Text.Trim() == defaultUserName)
                {
                    MyMessageBox.Show("手机号不能为空，请重新输入！", "", "");
                    return;
                }

                string mobile = username.Text.Trim();
                if (mobile.Length != 11 || !StrIsInt(mobile) || !mobile.StartsWith("1"))
                {
                    MyMessageBox.Show("您输入的手机号码不正确，请重新输入！", "", "");
                    return;
                }

                Task.Factory.StartNew(() =>
                {
                    GetPasswordRet callret = HttpRequestAccounts.Call.RequestPostPassword(mobile);
                    this.Dispatcher.BeginInvoke((Action)delegate
                    {
                        if (!callret.retbool)
                        {
                            MyMessageBox.Show(callret.Desc, "", "");
                        }
                    });
                });

            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Opens a modal shadow window that covers the main window; its Loaded handler then opens
        /// the real reset dialog on top of it.
        /// </summary>
        private void ResetPasswordButton_Clicked(object sender)
        {
            try
            {
                OverlapShadowWindow shadowWindow = new OverlapShadowWindow();
                shadowWindow.Width = Global.MainWindow.ActualWidth;
                shadowWindow.Height = Global.MainWindow.ActualHeight;
                shadowWindow.Owner = Global.MainWindow;
                shadowWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                shadowWindow.Loaded += shadowWindow_Loaded;
                shadowWindow.ShowDialog();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The dialog is owned by the shadow window and carries the reset control, which is
        /// pre-filled with the typed mobile when the box does not hold the placeholder.
        /// </summary>
        void shadowWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var shadowWindow = sender as Window;
            if (shadowWindow == null)
            {
                return;
            }

            HistoryTrackDialog windowdialog = new HistoryTrackDialog();
            windowdialog.Owner = shadowWindow;
            windowdialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            windowdialog.Closed += Windowdialog_Closed;

            SetNewPassWordUC userControl = new SetNewPassWordUC();
            if (username.Text != defaultUserName)
            {
                userControl.UserMobile = username.Text.Trim();
            }
            windowdialog.TrackPanel.Children.Add(userControl);
            
            windowdialog.ShowDialog();
        }


        /// <summary>
        /// Closing the reset dialog also closes the shadow window that owns it, which ends the
        /// ShowDialog call in ResetPasswordButton_Clicked.
        /// </summary>
        private void Windowdialog_Closed(object sender, EventArgs e)
        {
            var window = sender as Window;
            if (window != null && window.Owner != null && window.Owner.IsVisible)
            {
                window.Owner.Close();
            }
        }

        #endregion
        /// <summary>
        /// Called with the resource key of a newly reported session. Its own key is ignored. For
        /// any other key the server is asked for the current key, and only if that differs from
        /// this machine's is the page reset to logged-out on the UI thread.
        /// </summary>
        public void CloseSelfIfLoginAnother(string ResourceKey,string isAdminOff)
        {
            try
            {
                if (ResourceKey == ConfigManager.ResourceKey)
                {
                    return;
                }
                    Task.Factory.StartNew(() =>
                    {
                        string ResourceKeyFromServer = string.Empty;
                        ResourceKeyFromServer = Global.HttpClient.QueryResource(ConfigManager.CurrentUserName);
                        if (ResourceKeyFromServer != ConfigManager.ResourceKey)
                        {
                            #region
                            Dispatcher.BeginInvoke((ThreadDelegate)(() =>
                            {
                                StopHeartBeatCheck();

                                if (loginTimer != null)
                                {
                                    loginTimer.Stop();
                                }

                                tip.Text = "";
                                login.IsEnabled = true;

                                hidepassword.Text = string.Empty;

                                isLoginTimeout = false;
                                Global.XMPPClient.IsConnected = false;
                                if (Global.MainPage.ReconnectAnimationtimer != null)
                                {
                                    Global.MainPage.ReconnectAnimationtimer.Stop();
                                }

                                isLogging = false;
                                autologin.IsChecked = false;

                                // Auto-login is switched off in the stored settings, so the next
                                // page load does not sign straight back in.
                                ConfigManager.SetIsAutoLogin(ConfigManager.CurrentUserName, false);
                                

                                Global.HttpClient.YwSigninout(ConfigManager.CurrentUserName, Global.Ywtoken, "1");
                                Global.MainWindow.ChangeAccount();

                                // The kick-off flag is set before CloseEvent is raised, so the
                                // code handling it sees the forced logout.
                                Global.IsKickOffLine = true;
                                if (CloseEvent != null)
                                {
                                    CloseEvent();
                                }

                                tbprocess.Visibility = Visibility.Collapsed;

                                MenuHelper.SetMenuItemVisible(false);
                                // "1" means an administrator forced the logout; any other value
                                // gets the message about a login elsewhere.
                                if (isAdminOff=="1")
                                {
                                    MyMessageBox.Show("系统管理员已将你强制下线！", "", "");
                                }
                                else
                                {
                                    MyMessageBox.Show("您的帐号在其他地方登录，您可以退出或重新登录。如果您认为存在安全风险，请立即联系系统管理员！", "", "");                                    
                                }
                            }));

                            #endregion
                        }
                    });

            }
            catch (Exception)
            { }
        }
    }
}
