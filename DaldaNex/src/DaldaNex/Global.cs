/*
 * Holds process-wide static state for the desktop client. This includes event relays that let any
 * page subscribe to clicks raised from list items, session values such as account, token and
 * sign-in status, and the current page. It also holds shared service instances, mostly created
 * during static initialisation. Init sets the resource directory, loads Config.xml into MyConfig,
 * prepares folders, creates the loading window and then initialises message handling and pages, in
 * that order. MyConfig keeps one XML tree in memory, reads top-level and per-user values from it,
 * and writes the whole file to disk on every set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DaldaNex.Helper;
using System.Net.NetworkInformation;
using DaldaNex;
using System.Windows.Forms;
using log4net;
using System.Reflection;
namespace DaldaNex
{
    /// <summary>
    /// Only static members, so every caller shares one copy of this state for the life of the
    /// process.
    /// </summary>
    public class Global
    {
        public static decimal MyTotalMoney;
        public static decimal MyTotalPayMoney;
        #region Event
        public static event RoutedEventHandler RemoveClick;
        /// <summary>
        /// Forwards the click to RemoveClick subscribers; the null check makes the call a no-op
        /// when nothing is attached. The other On methods below follow the same pattern.
        /// </summary>
        public static void OnRemoveClick(Object sender, RoutedEventArgs e) { if (RemoveClick != null) { RemoveClick(sender, e); } }

        public static event MouseButtonEventHandler ReciveClick;
        public static void OnReciveClick(Object sender, MouseButtonEventArgs e) { if (ReciveClick != null) { ReciveClick(sender, e); } }

        public static event MouseButtonEventHandler RedBagDBClick;
        public static void OnRedBagDBClick(Object sender, MouseButtonEventArgs e) { if (RedBagDBClick != null) { RedBagDBClick(sender, e); } }

        public static event RoutedEventHandler ListCheckBoxClick;
        public static void OnListCheckBoxClick(Object sender, RoutedEventArgs e) { if (ListCheckBoxClick != null) { ListCheckBoxClick(sender, e); } }

        public delegate void DownloadProgressEventHandler(int value);
        public static event DownloadProgressEventHandler DownLoadProgressEvent;
        /// <summary>
        /// Forwards a download progress value to all handlers. An exception from any handler is
        /// swallowed, so the caller never sees it, but the handlers after the failing one in the
        /// invocation list are not run.
        /// </summary>
        public static void OnProgressed(int value)
        {
            try
            {
                if (Global.DownLoadProgressEvent != null)
                {
                    Global.DownLoadProgressEvent(value);
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion
        public static bool IsKickOffLine = false;
        public static int MyTotalGift = 0;
        public static int LoadPercent = 0;
        //开启弹框的账号
        public static string AlertAccount { get; set; }

        public static string AlertMessage { get; set; }

        public static bool AlertIsChatroom { get; set; }

        /// <summary>
        /// Rebuilt from the executable's startup folder on every read, independent of ResourceDir
        /// and Init; a startup path of C:\App gives C:\App\exprfile.txt.
        /// </summary>
        public static string ExpressionConfig
        {
            get
            {
                return System.Windows.Forms.Application.StartupPath + "\\exprfile.txt";
            }
        }

        /// <summary>
        /// Same base folder as ExpressionConfig but ends with a backslash, so a file name can be
        /// appended directly.
        /// </summary>
        public static string ExpressionDir
        {
            get
            {
                return System.Windows.Forms.Application.StartupPath + "\\expression\\";
            }
        }
        public enum SystemVersion
        {
            ExpertVersion = 1,//专家端
            AskVersion = 2    //提问端
        }
        /// <summary>
        /// Starts as the expert variant.
        /// </summary>
        public static SystemVersion SysVersion = SystemVersion.ExpertVersion;
        public enum ModelType
        {
            Medal = 1001      //勋章
        }


        /// <summary>
        /// 企业代码
        /// </summary>
        public static string YwEnterCode = "9833000055347492";

        public static bool YwPcServer = true;
        #region 易问共用参数
        public static DateTime LoginTime { get; set; }

        public static string IMAccount { get; set; }

        public static string IMPassword { get; set; }

        public static string Ywtoken { get; set; }

        /// <summary>
        /// Init assigns this same value again.
        /// </summary>
        public static string APPID = "com.cymera.yiwenpc";

        public static string HZDepartmentID = "3067";

        public static string XCCityID = "71025";

        /// <summary>
        /// 当前页面
        /// </summary>
        public static ExpPageType YwPageType = ExpPageType.FirstPage;

        /// <summary>
        /// Member values are explicit, so integer values stay stable if members are reordered or
        /// new ones are inserted.
        /// </summary>
        public enum ExpPageType
        {
            FirstPage = 1,
            FindExpert = 2,
            AwaitAssign = 3,
            AwaitHandle = 4,

            AwaitFinish = 5,

            History = 6,

            AwaitTaken = 7,
            ShortWorkFlow = 8,

            Circle = 9,

            Business = 10,

            Undefine = 11

        }

        /// <summary>
        /// 当前页面
        /// </summary>
        public static AskPageType TwPageType = AskPageType.FirstPage;

        public enum AskPageType
        {
            FirstPage = 1,
            UnFinished = 2,
            Finished = 3,

            Circle = 4,

            Business = 5,
        }

        #endregion

        public static string NickName = string.Empty;
        public static string SmsPromtMsg = "您已开启短信模式,后续聊天内容将以短信形式发送给右侧人员列表中选中的人员";
        public static string ServicePromtMsg = "请先点击首页的开始服务后再使用此功能";
        public static bool IsSignin = false; //是否已签到
        public static bool IsDefaultServiceStart = true;
        public static string VbTime = string.Empty;
        /// <summary>
        /// 关闭主窗口时只隐藏到托盘
        /// </summary>
        public static bool ShowInTaskBar = false;
        /// <summary>
        /// 托盘菜单的开启/关闭提醒
        /// </summary>
        public static bool Reminder = true;
        /// <summary>
        /// Color is a value type, so each read hands the caller its own copy of black (enabled) or
        /// gray (disabled).
        /// </summary>
        public static Color Enablecolor { get { return Colors.Black; } }
        public static Color Unablecolor { get { return Colors.Gray; } }

        public enum CompanyVersion
        {
            CYMERA,
            OBNORIO,
            CallaZo,
            WELLERA,
            YIWEN
        }
        public static CompanyVersion AppVersion = CompanyVersion.YIWEN;

        /// <summary>
        /// 消息中心记录类型：0 私聊，1 问题
        /// </summary>
        public enum RecordType
        {
            PrivateRecord = 0,
            QuestionRecord = 1
        }

        /// <summary>
        /// 为 true 时企业联系人库连接在下次使用时重新打开
        /// </summary>
        public static bool IsReloadContact = false;

        public static JsonHelper OJson = new JsonHelper();

        /// <summary>
        /// Starts as null rather than an empty list, so readers must check for null before
        /// iterating.
        /// </summary>
        public static List<string> ExpertsOnline = null;

        /// <summary>
        /// The instances created here are built once and shared for the whole process; the pages and
        /// the media player on their first use, the others on first use of Global. Those left null
        /// are assigned elsewhere.
        /// </summary>
        public static MainWindow MainWindow;
        public static object SelectMember = null;
        /// <summary>
        /// Each page is built only on its first read and then reused; WPF pages must be created on
        /// the UI thread, so that first read has to happen there.
        /// </summary>
        public static Login LoginPage { get { return loginPage ?? (loginPage = new Login()); } }
        public static MainPage MainPage { get { return mainPage ?? (mainPage = new MainPage()); } }
        public static MainPageTW MainPageTW { get { return mainPageTW ?? (mainPageTW = new MainPageTW()); } }
        /// <summary>
        /// Copies the reference held by ConfigManager.Config when Global's static fields
        /// initialise, so both names share one MyConfig unless ConfigManager later replaces its
        /// instance.
        /// </summary>
        public static MyConfig Config = ConfigManager.Config;
        /// <summary>
        /// These clients and the message handler below are created in declaration order during
        /// static initialisation, before Init runs.
        /// </summary>
        public static MySQLiteClient SQLiteClient = new MySQLiteClient();
        public static MyHttpClient HttpClient = new MyHttpClient();
        public static CallManagerSelf CallManager = new CallManagerSelf();
        /// <summary>
        /// Created lazily like the pages, so no player object exists until something first plays
        /// media.
        /// </summary>
        public static System.Windows.Media.MediaPlayer MyMediaPlayer { get { return myMediaPlayer ?? (myMediaPlayer = new System.Windows.Media.MediaPlayer()); } }
        private static Login loginPage;
        private static MainPage mainPage;
        private static MainPageTW mainPageTW;
        private static System.Windows.Media.MediaPlayer myMediaPlayer;
        public static MyMessageHandler MessageHandler = new MyMessageHandler();
        public static XMPPClinet XMPPClient = new XMPPClinet();
        public static ConfigWindow ConfigWindow;
        public static PhotoViewWindow PhotoViewWindow;
        public static QueryStatusWindow QueryStatusWindow;
        public static PersonInfoViewWindow PersonWin;

        /// <summary>
        /// Remains null until Init creates it.
        /// </summary>
        public static LoadingWindow LoadWin;

        public static List<PulicAccountInfo> PublicAccountInfoList = new List<PulicAccountInfo>();

        /// <summary>
        /// The order matters. ResourceDir must be set before Config.xml is loaded from it and
        /// before the temp root is created under it. For example, a startup path of C:\App gives
        /// ResourceDir C:\App\yiwen\ and the config file C:\App\yiwen\Config.xml. The loading
        /// window takes MainWindow as its owner, so MainWindow should already be assigned when Init
        /// is called.
        /// </summary>
        public static void Init()
        {
            ResourceDir = System.Windows.Forms.Application.StartupPath;
            ResourceDir += "\\yiwen\\";
            APPTitle = "易问";
            APPID = "com.cymera.yiwenpc";

            Config.load_config(Global.ResourceDir + "Config.xml");

            // The temp folder is deleted only when ConfigManager reports a global update, and this
            // happens before the folders are recreated.
            if (ConfigManager.IsGlobalUpdate)
            {
                FolderHelper.DeleteTempFolder();
            }
            FolderHelper.CreateTempRootFoler(ResourceDir);
            FolderHelper.CreateAvaterFolder();
            FolderHelper.CreateAttachmentsFolder();
            LoadWin = new LoadingWindow() { Owner = MainWindow };
            Global.MessageHandler.Init();

            PagesHelper.Instance.Init();
        }
        public static string File_Server_Key = "group1/M00";

        /// <summary>
        /// 开启/停止服务：未签到时签到（"0"），已签到时签退（"1"）；成功后托盘菜单显示下一步操作。
        /// </summary>
        public static void SetServerState()
        {
            // Sends "1" to sign out when already signed in and "0" to sign in otherwise. The call
            // returns its result directly, so the caller waits for the reply.
            string result = HttpClient.YwSigninout(ConfigManager.CurrentUserName, Ywtoken, IsSignin ? "1" : "0");
            // Only the reply "0" counts as success; any other reply leaves IsSignin and the tray
            // text unchanged. For example, with IsSignin false, "0" is sent; a reply of "0" flips
            // IsSignin to true and the menu then offers 停止服务.
            if (result == "0")
            {
                IsSignin = !IsSignin;
                MainWindow.tbServer.Text = IsSignin ? "停止服务" : "开启服务";
            }
        }

        public static string GetTimeStamp()
        {
            // Uses local time with a 24-hour clock, so 3:05:09 PM is written as 15:05:09 after the
            // date part.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 专家星级图片: 星级(ICR)取自通讯录中该专家的扩展信息, 图片为 Photo/Medal/star_星级.png; 没有星级时为 null
        /// </summary>
        public static ImageSource GetStarLevelImgUir(string account)
        {
            // Returns null when the address book has no match. When several people match, only the
            // first one's star level is used.
            var persons = BaseClass.AddressbookManager.Call.QueryPersonsByMobileSync(account);
            if (persons == null || persons.Count == 0)
            {
                return null;
            }
            // The update request receives the queried list, and StarLevel is then read from
            // persons[0].
            BaseClass.AddressbookManager.Call.RequestUpdateExpertExtraInfo(account, persons);
            if (string.IsNullOrEmpty(persons[0].StarLevel))
            {
                return null;
            }
            // Resolves siteoforigin against the application's launch folder, not embedded
            // resources; a StarLevel of "3" loads Photo/Medal/star_3.png.
            return new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/star_" + persons[0].StarLevel + ".png"));
        }
        /// <summary>
        /// Returns true only when the reply status is Success. Any exception, such as a host name
        /// that cannot be resolved, is written to the console and reported as false.
        /// </summary>
        public static bool PingIpOrDomainName(string strIpOrDName)
        {
            try
            {
                Ping objPingSender = new System.Net.NetworkInformation.Ping();
                PingOptions objPinOptions = new PingOptions();
                objPinOptions.DontFragment = true;
                int intTimeout = 120;
                string data = "";
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(data);

                objPingSender.Send(strIpOrDName, intTimeout, buffer, objPinOptions);
                PingReply objPinReply = objPingSender.Send(strIpOrDName);
                if (objPinReply.Status == IPStatus.Success) return true;
                else return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Appended to a room id to form the room JID, from the conference domain setting.
        /// </summary>
        public static string ChatRoomDomain
        {
            // Prefixes the configured conference domain with @; a domain of conference.example
            // yields "@conference.example".
            get { return "@" + ConfigManager.ConferenceDomain; }
        }

        /// <summary>
        /// Obtained once during static initialisation, with the logger named after the Global type;
        /// MyConfig also writes its errors here.
        /// </summary>
        public static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static List<string> AskQuestionAccountList = new List<string>();
        /// <summary>
        /// 双击事件已触发
        /// </summary>
        public static bool IsAvaterDoubleClick = false;

        /// <summary>
        /// 易问资源根目录
        /// </summary>
        public static string ResourceDir = string.Empty;

        /// <summary>
        /// 易问名称
        /// </summary>
        public static string APPTitle = string.Empty;
    }

    /// <summary>
    /// Wraps one root XML element. The filename must be set, normally through load_config, before
    /// any set call, because each set saves the whole tree to that path.
    /// </summary>
    public class MyConfig
    {
        private System.Xml.Linq.XElement xe;
        public string filename
        {
            get;
            set;
        }
        /// <summary>
        /// Returns an empty string when no tree is loaded, and null when the key is absent or
        /// reading throws, so callers can receive either value for "not found".
        /// </summary>
        public string GetValue(string key)
        {
            string value = null;
            try
            {
                if (xe == null)
                {
                    return string.Empty;
                }
                if (xe.Element(key) != null)
                {
                    value = xe.Element(key).Value;
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("read root config failed,the reason is:" + ex.Message.ToString());
                value = null;
            }
            return value;
        }
        /// <summary>
        /// Creates a Config root if none is loaded, then updates the first child named key or
        /// appends a new one, and saves at once. Any exception, such as a key that is not a valid
        /// XML name or a failed save, is logged and gives false. An in-memory change made before a
        /// failed save is kept.
        /// </summary>
        public bool SetValue(string key, string value)
        {
            try
            {
                if (xe == null)
                {
                    xe = new System.Xml.Linq.XElement("Config");
                }

                System.Xml.Linq.XElement node = null;
                if (xe.Element(key) != null)
                {
                    node = xe.Element(key);
                    node.SetValue(value);
                }
                else
                {
                    node = new System.Xml.Linq.XElement(key, value);
                    xe.Add(node);
                }
                xe.Save(filename);
            }
            catch (Exception ex)
            {
                Global.Log.Error("save config failed,the reason is:" + ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Per-user values live under a child named "User" plus the user name, so user 42 with key
        /// Theme reads Config/User42/Theme. A missing tree, user element or key gives an empty
        /// string; only an exception gives null.
        /// </summary>
        public string GetSubValue(string username, string key)
        {
            string value = null;
            try
            {
                if (xe == null)
                {
                    return string.Empty;
                }
                if (xe.Element("User" + username) == null)
                {
                    return string.Empty;
                }
                var childNode = xe.Element("User" + username);
                if (childNode.Element(key) == null)
                {
                    return string.Empty;
                }
                value = childNode.Element(key).Value;
            }
            catch (Exception ex)
            {
                Global.Log.Error("read root config failed,the reason is:" + ex.Message.ToString());
                value = null;
            }
            return value;
        }

        /// <summary>
        /// Creates the user element and the key element as needed, updates the value in place when
        /// both exist, and then saves the whole file. The result is false on any exception, in the
        /// same way as SetValue.
        /// </summary>
        public bool SetSubValue(string username, string key, string value)
        {
            try
            {
                if (xe == null)
                {
                    xe = new System.Xml.Linq.XElement("Config");
                }

                System.Xml.Linq.XElement node = null;
                System.Xml.Linq.XElement childNode = null;
                if (xe.Element("User" + username) != null)
                {
                    node = xe.Element("User" + username);
                    if (node.Element(key) != null)
                    {
                        childNode = node.Element(key);
                        childNode.SetValue(value);
                    }
                    else
                    {
                        childNode = new System.Xml.Linq.XElement(key, value);
                        node.Add(childNode);
                    }                   
                }
                else
                {
                    node = new System.Xml.Linq.XElement("User" + username);
                    childNode = new System.Xml.Linq.XElement(key, value);
                    node.Add(childNode);
                    xe.Add(node);
                }
                xe.Save(filename);
            }
            catch (Exception ex)
            {
                Global.Log.Error("save config failed,the reason is:" + ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// The path is stored first, so later saves write back to it, creating the file if needed.
        /// Unreadable XML leaves an empty Config root. When the file is missing, an already loaded
        /// tree is kept and will be saved to the new path; otherwise an empty root is created.
        /// </summary>
        public void load_config(String filepath)
        {
            this.filename = filepath;
            if (System.IO.File.Exists(filename))
            {
                try
                {
                    xe = System.Xml.Linq.XElement.Load(filename, System.Xml.Linq.LoadOptions.None);
                }
                catch (Exception)
                {
                    xe = new System.Xml.Linq.XElement("Config");
                }
            }
            if (xe == null)
            {
                xe = new System.Xml.Linq.XElement("Config");
            }
        }
        /// <summary>
        /// Saves the current tree and then drops it. Afterwards GetValue returns an empty string
        /// until load_config or a set call creates a root again.
        /// </summary>
        public void unload()
        {
            if (xe != null)
            {
                xe.Save(filename);
                xe = null;
            }
        }
    }
}
