/*
 * Keeps the session state in static fields and maps each setting to a key of the one shared
 * MyConfig. Root settings go through GetValue, which returns a built-in default when the stored
 * value is missing or empty, so writing an empty string brings the default back. Per-user switches
 * are stored as "1" or "0" and read as true only for "1". Per-user strings use GetUserValue with
 * the same default rule. Properties without a username parameter use the section of
 * CurrentUserName at the moment of the call, so CurrentUserName must be set before they are used.
 */
namespace DaldaNex.Helper
{
    /// <summary>
    /// Settings and session store. The session values (current user, nickname, password, resource
    /// key, tags) live in memory. Settings are kept in Config.xml through MyConfig: per-user ones
    /// in the user's section, the others (last login user, proxy, server addresses) at the root.
    /// Global.Init loads the file from Global.ResourceDir; Config is the same object as
    /// Global.Config.
    /// </summary>
    public static class ConfigManager
    {
        /// <summary>
        /// Every accessor below reads or writes this one instance, so replacing it moves all of
        /// them to another store at once.
        /// </summary>
        public static MyConfig Config = new MyConfig();

        #region 会话
        /// <summary>
        /// These start empty on every run, and nothing in this class writes them to Config, so they
        /// must be filled before the CurrentUserName-based properties are used.
        /// </summary>
        public static string CurrentUserName = string.Empty;
        public static string CurrentNickName = string.Empty;
        public static string CurrentPassword = string.Empty;
        public static int CurrentUserType = 0;
        /// <summary>
        /// 本机标识，用作 XMPP resource
        /// </summary>
        public static string ResourceKey = string.Empty;
        public static int DisConnectCounts = 0;
        public static bool QuestionUpdateTag = false;
        public static bool RewardTag = false;
        public static bool InviteAuditTag = false;
        #endregion

        #region 评价星级
        /// <summary>
        /// Star ratings are the digit strings "5" down to "1", not numbers, so compare them as
        /// text.
        /// </summary>
        public static readonly string FiveOStarValue = "5";
        public static readonly string FourOStarValue = "4";
        public static readonly string ThreOStarValue = "3";
        public static readonly string TwoOStarValue = "2";
        public static readonly string OneOStarValue = "1";
        #endregion

        #region 服务器地址
        /// <summary>
        /// Like the other root addresses, a missing or empty HttpServerHost yields the built-in
        /// host, so this setting cannot be cleared to empty.
        /// </summary>
        public static string HttpServerHost
        {
            get { return GetValue("HttpServerHost", "api.service.example"); }
            set { Config.SetValue("HttpServerHost", value); }
        }

        /// <summary>
        /// The port is kept and returned as text. Unlike IMPort it is not parsed, so a non-numeric
        /// value is handed back exactly as stored.
        /// </summary>
        public static string HttpServerPort
        {
            get { return GetValue("HttpServerPort", "9060"); }
            set { Config.SetValue("HttpServerPort", value); }
        }

        public static string IMServer
        {
            get { return GetValue("IMServer", "im.server.example"); }
            set { Config.SetValue("IMServer", value); }
        }

        public static int IMPort
        {
            get
            {
                int port;
                // Any value that int.TryParse rejects, whether missing, empty or "abc", falls back
                // to 4222. A stored "5222" returns 5222.
                return int.TryParse(GetValue("IMPort", string.Empty), out port) ? port : 4222;
            }
            // Stored as the decimal text of the port, which the getter parses back.
            set { Config.SetValue("IMPort", value.ToString()); }
        }

        /// <summary>
        /// 群聊域名，房间 JID 为 房间号@ConferenceDomain
        /// </summary>
        public static string ConferenceDomain
        {
            get { return GetValue("ConferenceDomain", "conference.im.example"); }
            set { Config.SetValue("ConferenceDomain", value); }
        }

        /// <summary>
        /// HTTP 代理地址，空为不用代理
        /// </summary>
        public static string http_request_proxy_ip
        {
            // Because GetValue maps empty to this empty default, storing "" and storing nothing
            // both read back as no proxy.
            get { return GetValue("http_request_proxy_ip", string.Empty); }
            set { Config.SetValue("http_request_proxy_ip", value); }
        }

        public static string PnRoot
        {
            get { return GetValue("PnRoot", string.Empty); }
            set { Config.SetValue("PnRoot", value); }
        }

        public static string AppToken
        {
            get { return GetValue("AppToken", string.Empty); }
            set { Config.SetValue("AppToken", value); }
        }

        public static bool OffDataBroadIp
        {
            // Read straight from Config, not through GetValue: only "1" is true, and a missing
            // key, "0" or any other text is false.
            get { return "1".Equals(Config.GetValue("OffDataBroadIp")); }
            set { Config.SetValue("OffDataBroadIp", value ? "1" : "0"); }
        }
        #endregion

        #region 全局设置
        public static string LastLoginUserName
        {
            get { return GetValue("LastLoginUserName", string.Empty); }
            set { Config.SetValue("LastLoginUserName", value); }
        }

        /// <summary>
        /// 功能版本开关，配置中该项为 "1" 时打开
        /// </summary>
        public static bool VersionControl(string name)
        {
            // A missing key or any value other than exactly "1", such as "true", leaves the
            // feature off.
            return "1".Equals(Config.GetValue(name));
        }

        /// <summary>
        /// Version of the contact data that AddressbookManager records after a full update.
        /// </summary>
        private const string ContactDataVersion = "20";

        /// <summary>
        /// True until a full contact update of the current data version has been recorded; Global.Init
        /// then clears the temp folders and AddressbookManager downloads everything.
        /// </summary>
        public static bool IsGlobalUpdate
        {
            // True whenever the stored UpdatedVersion is missing or holds any text other than
            // "20", so "19" and "21" both count as needing a full update.
            get { return !ContactDataVersion.Equals(Config.GetValue("UpdatedVersion")); }
        }

        /// <summary>
        /// Stores the version exactly as given; only writing "20" turns IsGlobalUpdate off.
        /// </summary>
        public static void SetUpdatedVersion(string version)
        {
            Config.SetValue("UpdatedVersion", version);
        }
        #endregion

        #region 用户设置
        /// <summary>
        /// These per-user switches take the username explicitly, so they can be read and written
        /// for any account, not just CurrentUserName.
        /// </summary>
        public static bool GetIsRemmemberPwd(string username)
        {
            return GetUserFlag(username, "IsRemmemberPwd");
        }

        public static void SetIsRemmemberPwd(string username, bool value)
        {
            SetUserFlag(username, "IsRemmemberPwd", value);
        }

        public static bool GetIsAutoLogin(string username)
        {
            return GetUserFlag(username, "IsAutoLogin");
        }

        public static void SetIsAutoLogin(string username, bool value)
        {
            SetUserFlag(username, "IsAutoLogin", value);
        }

        public static string GetPasswordByUsername(string username)
        {
            // Returns the stored entry as is, with no default, unlike the getters that go through
            // GetUserValue.
            return Config.GetSubValue(username, "Password");
        }

        public static void SetPassordOfUsername(string username, string password)
        {
            // Overwrites the Password entry in that user's section with the value as passed in.
            Config.SetSubValue(username, "Password", password);
        }

        public static bool GetIsAutoAccept(string username)
        {
            return GetUserFlag(username, "IsAutoAccept");
        }

        /// <summary>
        /// 振动提醒，与 GetIsAutoAccept 为同一设置
        /// </summary>
        public static bool bvibration
        {
            // Reads and writes the IsAutoAccept key, so toggling vibration also changes
            // GetIsAutoAccept for the current user, and the reverse.
            get { return GetIsAutoAccept(CurrentUserName); }
            set { SetUserFlag(CurrentUserName, "IsAutoAccept", value); }
        }

        public static bool GetIsChatroomSQLUpdate(string username)
        {
            return GetUserFlag(username, "IsChatroomSQLUpdate");
        }

        public static void SetIsChatroomSQLUpdate(string username, bool value)
        {
            SetUserFlag(username, "IsChatroomSQLUpdate", value);
        }

        /// <summary>
        /// 保存聊天记录
        /// </summary>
        public static bool WriteIMMessage
        {
            // A missing key reads as false, so saving stays off until it is set.
            get { return GetUserFlag(CurrentUserName, "WriteIMMessage"); }
            set { SetUserFlag(CurrentUserName, "WriteIMMessage", value); }
        }

        /// <summary>
        /// This and the Shutdown switches below belong to the current user and read false when
        /// their key is missing.
        /// </summary>
        public static bool IsExpert_ShutdownChatMessage
        {
            get { return GetUserFlag(CurrentUserName, "IsExpert_ShutdownChatMessage"); }
            set { SetUserFlag(CurrentUserName, "IsExpert_ShutdownChatMessage", value); }
        }

        public static bool IsExpert_ShutdownSystemMessage
        {
            get { return GetUserFlag(CurrentUserName, "IsExpert_ShutdownSystemMessage"); }
            set { SetUserFlag(CurrentUserName, "IsExpert_ShutdownSystemMessage", value); }
        }

        public static bool IsQuestion_ShutdownChatMessage
        {
            get { return GetUserFlag(CurrentUserName, "IsQuestion_ShutdownChatMessage"); }
            set { SetUserFlag(CurrentUserName, "IsQuestion_ShutdownChatMessage", value); }
        }

        public static bool IsQuestion_ShutdownSystemMessage
        {
            get { return GetUserFlag(CurrentUserName, "IsQuestion_ShutdownSystemMessage"); }
            set { SetUserFlag(CurrentUserName, "IsQuestion_ShutdownSystemMessage", value); }
        }

        public static bool IsQuestion_ShutdownNewOrderMessage
        {
            get { return GetUserFlag(CurrentUserName, "IsQuestion_ShutdownNewOrderMessage"); }
            set { SetUserFlag(CurrentUserName, "IsQuestion_ShutdownNewOrderMessage", value); }
        }

        public static bool IsShortProcess_ShutdownChatMessage
        {
            get { return GetUserFlag(CurrentUserName, "IsShortProcess_ShutdownChatMessage"); }
            set { SetUserFlag(CurrentUserName, "IsShortProcess_ShutdownChatMessage", value); }
        }

        public static bool IsShortProcess_ShutdownSystemMessage
        {
            get { return GetUserFlag(CurrentUserName, "IsShortProcess_ShutdownSystemMessage"); }
            set { SetUserFlag(CurrentUserName, "IsShortProcess_ShutdownSystemMessage", value); }
        }

        public static bool IsShortProcess_ShutdownNewOrderMessage
        {
            get { return GetUserFlag(CurrentUserName, "IsShortProcess_ShutdownNewOrderMessage"); }
            set { SetUserFlag(CurrentUserName, "IsShortProcess_ShutdownNewOrderMessage", value); }
        }

        /// <summary>
        /// 短信提醒选项（服务器选项的序号）
        /// </summary>
        public static string SMSConfigName
        {
            // Empty by default, unlike the reminder options below, which default to "1".
            get { return GetUserValue("SMSConfigName", string.Empty); }
            set { Config.SetSubValue(CurrentUserName, "SMSConfigName", value); }
        }

        /// <summary>
        /// 弹窗提醒开关（"1" 开，"0" 关），登录后由服务器设置刷新
        /// </summary>
        public static string TSubjectConfigName
        {
            // Any stored non-empty value is returned; only a missing or empty entry gives "1".
            get { return GetUserValue("TSubjectConfigName", "1"); }
            set { Config.SetSubValue(CurrentUserName, "TSubjectConfigName", value); }
        }

        public static string BulletinConfigName
        {
            get { return GetUserValue("BulletinConfigName", "1"); }
            set { Config.SetSubValue(CurrentUserName, "BulletinConfigName", value); }
        }

        public static string RedBagConfigName
        {
            get { return GetUserValue("RedBagConfigName", "1"); }
            set { Config.SetSubValue(CurrentUserName, "RedBagConfigName", value); }
        }

        public static string ShortConfigName
        {
            get { return GetUserValue("ShortConfigName", "1"); }
            set { Config.SetSubValue(CurrentUserName, "ShortConfigName", value); }
        }

        /// <summary>
        /// 通讯录上次更新时间，"0" 为全量
        /// </summary>
        public static string LastCompanyContactUpdateTime
        {
            // A user with nothing stored, or with an empty entry, gets "0", so the contact list
            // starts from a full update.
            get { return GetUserValue("LastCompanyContactUpdateTime", "0"); }
            set { Config.SetSubValue(CurrentUserName, "LastCompanyContactUpdateTime", value); }
        }
        #endregion

        /// <summary>
        /// Shared by all root getters: null and "" both give defaultValue, so a stored empty string
        /// is never returned.
        /// </summary>
        private static string GetValue(string key, string defaultValue)
        {
            string value = Config.GetValue(key);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        /// <summary>
        /// Same default rule as GetValue, but in the section chosen by CurrentUserName at call
        /// time.
        /// </summary>
        private static string GetUserValue(string key, string defaultValue)
        {
            string value = Config.GetSubValue(CurrentUserName, key);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        private static bool GetUserFlag(string username, string key)
        {
            // Only the exact text "1" is true; "0", "true", "True" and a missing key all give
            // false.
            return "1".Equals(Config.GetSubValue(username, key));
        }

        private static void SetUserFlag(string username, string key, bool value)
        {
            // Writes "1" for true and "0" for false, which GetUserFlag reads back.
            Config.SetSubValue(username, key, value ? "1" : "0");
        }
    }
}
