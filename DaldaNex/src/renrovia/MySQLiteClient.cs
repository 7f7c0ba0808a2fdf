/*
 * Keeps a signed-in user's local data in SQLite files under Global.ResourceDir. It creates each
 * folder and .db3 file when it is missing, opens one long-lived connection per store and creates
 * each table with IF NOT EXISTS, so existing rows survive a restart. Init builds the per-user
 * stores in sequence from the current user name, InitAvater sets up the avatar store on its own,
 * ReloadContact moves the company store to a freshly emptied "(1)" folder, and InitSQL opens a
 * per-name database file chosen by SQLType. The connection and path fields are shared by all of
 * these methods. UnInit closes the connections kept in the hashtables and most of the connection
 * fields, so Init or InitAvater must run before a store is used again.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Data.SQLite;
using System.Threading.Tasks;

namespace DaldaNex
{
    public partial class MySQLiteClient
    {
        /// <summary>
        /// Hashtables whose values UnInit enumerates, closing each value that is a SQLiteConnection
        /// and then clearing the table, whether or not a Close threw.
        /// </summary>
        Hashtable CompanyContactSQL = new Hashtable();
        Hashtable HistorySQL = new Hashtable();
        Hashtable chatroomMemberSQL = new Hashtable();
        Hashtable nick_name = new Hashtable();
        /// <summary>
        /// Folder and file paths are built by Init, InitAvater and ReloadContact from
        /// Global.ResourceDir and, for the per-user stores, the current user name at the time of
        /// the call.
        /// </summary>
        private string CompanyContactPath;
        private string PersonalContactPath;
        private string HistoryPath;
        private string AvaraterPath;
        private string ChatroomPath;
        private string ChatroomAdminPath;
        private string GZAccountPath;
        private string appPath;
        private string appClassPath;

        private object mutex1 = new object();
        private object mutex2 = new object();
        /// <summary>
        /// Each connection is opened once by Init or InitAvater and stays open for later queries.
        /// Setup code sets a field to null after a failure, so a null field means that store is not
        /// available.
        /// </summary>
        private SQLiteConnection CompanyInfoSQL;
        private SQLiteConnection PersonalContactSQL;
        private SQLiteConnection MessageCenterSQL;
        private SQLiteConnection avaterSQL;
        private SQLiteConnection chatroomSQL;
        private SQLiteConnection chatroomAdminSQL;
        private SQLiteConnection GZAccountSQL;
        private SQLiteConnection appClassSQL;
        private SQLiteConnection appSQL;
        private SQLiteConnection HistoryMessageCenterSQL;
        private SQLiteConnection YwMessageCenterSQL;
        private SQLiteConnection YwQuestionDetailSQL;
        private SQLiteConnection YwOrgListSQL;
        private SQLiteConnection YwSatisfactionSQL;
        private SQLiteConnection YwShortProcessSQL;
        private SQLiteConnection YwShortProcessDetailSQL;
        private SQLiteConnection YwChatroomClickSQL;
        private SQLiteConnection ChatMessageLoadSQL;
        private string YwQuestionDetailPath;
        private string YwQuestionImagePath;
        private string YwQuestionVoicePath;
        private string YwQuestionVideoPath;
        private Hashtable yw_depart_name = new Hashtable();
        public MySQLiteClient()
        {

        }



        
        /// <summary>
        /// Creates the resource folder and its Avater subfolder, makes avater.db3 if it is missing,
        /// opens avaterSQL and ensures both avatar tables exist. It returns false if the root
        /// folder or the database setup fails, and true otherwise.
        /// </summary>
        public bool InitAvater()
        {
            // The root folder is created here as well as in Init, so this method works whichever
            // of the two runs first.
            string path = Global.ResourceDir;
            try
            {
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("create oncon dir failed,the reason is:" + ex.Message.ToString());
                return false;
            }

            

            // The name is appended with no separator, so Avater lands inside the resource folder
            // only when ResourceDir ends in one. For example, "C:\\res\\" gives "C:\\res\\Avater",
            // but "C:\\res" would give "C:\\resAvater".
            AvaraterPath = path + "Avater";

            // A failure here is only logged. In that case CreateFile below throws, and the catch
            // further down returns false.
            if (!System.IO.Directory.Exists(AvaraterPath))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(AvaraterPath);
                }
                catch (Exception ex)
                {
                    Global.Log.Error("create avater dir failed,the reason is:" + ex.Message.ToString());
                }
            }
            try
            {
                string AvaraterDb = AvaraterPath + "\\avater.db3";

                // CreateFile writes a new empty file, so it runs only when none exists. This keeps
                // the rows already stored for returning users.
                if (!System.IO.File.Exists(AvaraterDb))
                {
                    SQLiteConnection.CreateFile(AvaraterDb);
                }
                avaterSQL = new SQLiteConnection();
                SQLiteConnectionStringBuilder conn_avater = new SQLiteConnectionStringBuilder();
             
                conn_avater.DataSource = AvaraterDb;
                avaterSQL.ConnectionString = conn_avater.ToString();

                avaterSQL.Open();

                SQLiteCommand cmd = new SQLiteCommand(avaterSQL);
                // AvaterInfo has no unique key on Account, so one account can have several rows.
                // AvaterTimeStampInfo keys on Account, so it holds at most one timestamp per
                // account.
                cmd.CommandText = "Create Table IF NOT EXISTS AvaterInfo(ID INTEGER PRIMARY KEY AUTOINCREMENT,Account varchar(50) NOT NULL,Path varchar(512) NOT NULL);";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "Create Table IF NOT EXISTS AvaterTimeStampInfo(Account varchar(50) PRIMARY KEY NOT NULL,TimeStamp Text NOT NULL);";
                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                Global.Log.Error("init Avater  sql failed,the reason is:" + ex.Message.ToString());
                // On failure the half-opened connection is closed and the field cleared, so
                // callers see null rather than a broken connection.
                if (avaterSQL != null)
                {
                    avaterSQL.Close();
                }
                avaterSQL = null;
                return false;
            }
            return true;

        }

        /// <summary>
        /// Sets up every per-user store in turn. Each store has its own try block, so one failing
        /// store is logged and nulled while the rest still open. False is returned only when the
        /// root folder cannot be made or an exception escapes to the outer catch, which also skips
        /// every later store. The method contains no await, so it runs synchronously and returns an
        /// already completed task.
        /// </summary>
        public async Task<bool> Init()
        {
            try
            {
                string path = Global.ResourceDir;
                try
                {
                    if (!System.IO.Directory.Exists(path))
                    {
                        System.IO.Directory.CreateDirectory(path);
                    }
                }
                catch (Exception ex)
                {
                    Global.Log.Error("create oncon dir failed,the reason is:" + ex.Message.ToString());
                    return false;
                }
                // Runs before any per-user folder is touched.
                YwInitMessagePath();

                string path1 = path + "CompanyContact\\";
                if (!System.IO.Directory.Exists(path1))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(path1);
                    }
                    catch (Exception ex)
                    {
                        Global.Log.Error("create company contact dir failed,the reason is:" + ex.Message.ToString());
                    }
                }

                try
                {
                    // The "(1)" folder is the one ReloadContact builds. It is deleted here, with
                    // its contents, and the store goes back to the plain user folder. For example,
                    // user "alice" loses CompanyContact\\alice(1) and opens
                    // CompanyContact\\alice\\company.db3.
                    string path11 = path1 + Helper.ConfigManager.CurrentUserName + "(1)";
                    CompanyContactPath = path1 + Helper.ConfigManager.CurrentUserName;
                    if (System.IO.Directory.Exists(path11))
                    {
                        System.IO.Directory.Delete(path11, true);
                    }
                   
                    if (!System.IO.Directory.Exists(CompanyContactPath))
                    {
                        System.IO.Directory.CreateDirectory(CompanyContactPath);
                    }

                    string strPath = CompanyContactPath + "\\company.db3";
                    if (!System.IO.File.Exists(strPath))
                    {
                        //新建数据库文件
                        SQLiteConnection.CreateFile(strPath);
                    }

                    CompanyInfoSQL = new SQLiteConnection();
                    SQLiteConnectionStringBuilder conn_company = new SQLiteConnectionStringBuilder();
                    
                    conn_company.DataSource = strPath;
                    CompanyInfoSQL.ConnectionString = conn_company.ToString();

                    CompanyInfoSQL.Open();

                    SQLiteCommand cmd = new SQLiteCommand(CompanyInfoSQL);
                    // The schema must match the one ReloadContact and InitSQL use for CompanyInfo,
                    // because all three can create this table.
                    cmd.CommandText = "Create Table IF NOT EXISTS CompanyInfo(ID INTEGER PRIMARY KEY AUTOINCREMENT,EnterCode varchar(256) NOT NULL,EnterName Text);";

                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Global.Log.Error("init company contact sql failed,the reason is:" + ex.Message.ToString());
                }

                // Only the personal contact folder is prepared here. PersonalContactSQL is not
                // opened in this method.
                string path2 = path + "PersonalContact\\";
                if (!System.IO.Directory.Exists(path2))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(path2);
                    }
                    catch (Exception ex)
                    {
                        Global.Log.Error("create personal contact dir failed,the reason is:" + ex.Message.ToString());
                    }
                }

                PersonalContactPath = path2 + Helper.ConfigManager.CurrentUserName;
                // This check and its CreateDirectory are not in an inner try. An exception here
                // reaches the outer catch, which returns false and skips all stores from History
                // onward.
                if (!System.IO.Directory.Exists(PersonalContactPath))
                {
                    System.IO.Directory.CreateDirectory(PersonalContactPath);
                }


                string path3 = path + "History\\";

                if (!System.IO.Directory.Exists(path3))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(path3);
                    }
                    catch (Exception ex)
                    {
                        Global.Log.Error("create history dir failed,the reason is:" + ex.Message.ToString());
                    }
                }

                try
                {
                    // Each of the three history blocks recomputes the same folder, so none of them
                    // depends on an earlier block having got this far.
                    HistoryPath = path3 + Helper.ConfigManager.CurrentUserName;

                    if (!System.IO.Directory.Exists(HistoryPath))
                    {
                        System.IO.Directory.CreateDirectory(HistoryPath);
                    }


                    string strHistoryPath = HistoryPath + "\\ExpertmessageCenter.db3";
                    // 在指定路径下创建sqlite文件
                    if (!System.IO.File.Exists(strHistoryPath))
                    {
                        SQLiteConnection.CreateFile(strHistoryPath);
                    }

                    MessageCenterSQL = new SQLiteConnection();
                    SQLiteConnectionStringBuilder conn_Message = new SQLiteConnectionStringBuilder();
                 
                    conn_Message.DataSource = strHistoryPath;
                    MessageCenterSQL.ConnectionString = conn_Message.ToString();
                    
                    MessageCenterSQL.Open();

                    SQLiteCommand cmd = new SQLiteCommand(MessageCenterSQL);
                    // One row per conversation, holding its last message, last time, unread count
                    // and status columns. Rows are keyed by the autoincrement ID, not by Account.
                    cmd.CommandText = "Create Table IF NOT EXISTS MessageCenterRecord(ID INTEGER PRIMARY KEY AUTOINCREMENT,Account varchar(512) NOT NULL,Type INTEGER,Name Text,lastMessage Text,lastTime varchar(128),EnterCode varchar(256),UnReadCount INTEGER,HongDan BOOLEAN,ChuanYue BOOLEAN,GroupState INTEGER,ExpertSid VARCHAR(128),SubjectSname VARCHAR(128),PrompoterCname VARCHAR(128));";
                    
                    cmd.ExecuteNonQuery();
                    
                }
                catch (Exception ex)
                {
                    Global.Log.Error("init history  sql failed,the reason is:" + ex.Message.ToString());
                    if (MessageCenterSQL != null)
                    {
                        MessageCenterSQL.Close();
                    }
                    MessageCenterSQL = null;
                }
                #region "最后查看的会诊ID保存"
                // Uses a second file in the same history folder, so a failure with the message
                // centre database does not affect this store.
                try
                {
                    HistoryPath = path3 + Helper.ConfigManager.CurrentUserName;

                    if (!System.IO.Directory.Exists(HistoryPath))
                    {
                        System.IO.Directory.CreateDirectory(HistoryPath);
                    }

                    string strHistoryPath = HistoryPath + "\\ChatroomClickedRecord.db3";
                    // 在指定路径下创建sqlite文件
                    if (!System.IO.File.Exists(strHistoryPath))
                    {
                        SQLiteConnection.CreateFile(strHistoryPath);
                    }

                    YwChatroomClickSQL = new SQLiteConnection();
                    SQLiteConnectionStringBuilder conn_Message = new SQLiteConnectionStringBuilder();
                 
                    conn_Message.DataSource = strHistoryPath;
                    YwChatroomClickSQL.ConnectionString = conn_Message.ToString();

                    YwChatroomClickSQL.Open();

                    SQLiteCommand cmd = new SQLiteCommand(YwChatroomClickSQL);
                    // Account has no unique constraint, so code that writes here decides whether
                    // an account gets one row or several.
                    cmd.CommandText = "Create Table IF NOT EXISTS ChatroomClickedRecord(ID INTEGER PRIMARY KEY AUTOINCREMENT,Account varchar(512) NOT NULL,CommenFlag varchar(8),Flag varchar(8));";

                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Global.Log.Error("init history  sql failed,the reason is:" + ex.Message.ToString());
                    if (YwChatroomClickSQL != null)
                    {
                        YwChatroomClickSQL.Close();
                    }
                    YwChatroomClickSQL = null;
                }
                //聊天消息记录是否加载完成的标志
                #endregion "最后查看的会诊ID保存"
                #region "聊天消息加载后保存"
                try
                {
                    // Same pattern as the previous block, with its own file and connection, so
                    // each of the three history stores can fail on its own.
                    HistoryPath = path3 + Helper.ConfigManager.CurrentUserName;

                    if (!System.IO.Directory.Exists(HistoryPath))
                    {
                        System.IO.Directory.CreateDirectory(HistoryPath);
                    }

                    string strHistoryPath = HistoryPath + "\\ChatMessageLoadFlag.db3";
                    // 在指定路径下创建sqlite文件
                    if (!System.IO.File.Exists(strHistoryPath))
                    {
                        SQLiteConnection.CreateFile(strHistoryPath);
                    }

                    ChatMessageLoadSQL = new SQLiteConnection();
                    SQLiteConnectionStringBuilder conn_Message = new SQLiteConnectionStringBuilder();
                 
                    conn_Message.DataSource = strHistoryPath;
                    ChatMessageLoadSQL.ConnectionString = conn_Message.ToString();

                    ChatMessageLoadSQL.Open();

                    SQLiteCommand cmd = new SQLiteCommand(ChatMessageLoadSQL);
                    // Holds a Flag text per Account; like the click record table, it does not
                    // enforce one row per account.
                    cmd.CommandText = "Create Table IF NOT EXISTS ChatMessageLoadFlag(ID INTEGER PRIMARY KEY AUTOINCREMENT,Account varchar(512) NOT NULL,Flag varchar(8));";

                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Global.Log.Error("init history  sql failed,the reason is:" + ex.Message.ToString());
                    if (ChatMessageLoadSQL != null)
                    {
                        ChatMessageLoadSQL.Close();
                    }
                    ChatMessageLoadSQL = null;
                }
                #endregion "聊天消息加载后保存"


                string path4 = path + "Chatroom\\";

                if (!System.IO.Directory.Exists(path4))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(path4);
                    }
                    catch (Exception ex)
                    {
                        Global.Log.Error("create chatroom dir failed,the reason is:" + ex.Message.ToString());
                    }
                }

                try
                {
                    ChatroomPath = path4 + Helper.ConfigManager.CurrentUserName;

                    if (!System.IO.Directory.Exists(ChatroomPath))
                    {
                        System.IO.Directory.CreateDirectory(ChatroomPath);
                    }

                    string ChatroomDb = ChatroomPath + "\\chatroom.db3";
                    // When the per-user config flag is false, chatroom.db3 is deleted so it is
                    // rebuilt with the current ChatroomInfo schema. The flag is then set to true,
                    // so the delete happens once per user. If the retry delete in the catch also
                    // throws, the flag is not set and the delete is tried again on the next Init.
                    if (!Helper.ConfigManager.GetIsChatroomSQLUpdate(Helper.ConfigManager.CurrentUserName))
                    {
                        try
                        {
                            if (System.IO.File.Exists(ChatroomDb))
                                System.IO.File.Delete(ChatroomDb);

                        }
                        catch (Exception)
                        {
                            System.IO.File.Delete(ChatroomDb);
                        }
                        Helper.ConfigManager.SetIsChatroomSQLUpdate(Helper.ConfigManager.CurrentUserName, true);
                    }
                    // This check runs after the possible delete, so a removed file is recreated
                    // empty here.
                    if (!System.IO.File.Exists(ChatroomDb))
                    {
                        SQLiteConnection.CreateFile(ChatroomDb);
                    }



                    chatroomSQL = new SQLiteConnection();
                    SQLiteConnectionStringBuilder conn_Avater = new SQLiteConnectionStringBuilder();
         
                    conn_Avater.DataSource = ChatroomDb;
                    chatroomSQL.ConnectionString = conn_Avater.ToString();

                    chatroomSQL.Open();


                    SQLiteCommand cmd = new SQLiteCommand(chatroomSQL);
                    // ChatroomInfo has MemberCount defaulting to 0 and no unique key on RoomJID,
                    // so duplicate rooms are possible unless the writing code prevents them.
                    cmd.CommandText = "Create Table IF NOT EXISTS ChatroomInfo(ID INTEGER PRIMARY KEY AUTOINCREMENT,RoomJID varchar(512) NOT NULL,RoomName text,MemberCount INTEGER default(0),ModifyTime text);";

                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Global.Log.Error("init ChatroomInfo  sql failed,the reason is:" + ex.Message.ToString());
                    if (chatroomSQL != null)
                    {
                        chatroomSQL.Close();
                    }
                    chatroomSQL = null;
                }

                // Relies on ChatroomPath, set at the start of the previous block, so the admin
                // database sits next to chatroom.db3 in the same per-user folder.
                try
                {
                    string ChatroomDb = ChatroomPath + "\\roomAdmin.db3";
                    if (!System.IO.File.Exists(ChatroomDb))
                    {
                        SQLiteConnection.CreateFile(ChatroomDb);
                    }
                    chatroomAdminSQL = new SQLiteConnection();
                    SQLiteConnectionStringBuilder conn_Avater = new SQLiteConnectionStringBuilder();
                  
                    conn_Avater.DataSource = ChatroomDb;
                    chatroomAdminSQL.ConnectionString = conn_Avater.ToString();

                    chatroomAdminSQL.Open();


                    SQLiteCommand cmd = new SQLiteCommand(chatroomAdminSQL);
                    // AccountList is one text column per room, so the admins of a room are kept
                    // together in a single value rather than one row each.
                    cmd.CommandText = "Create Table IF NOT EXISTS chatroomAdmin(ID INTEGER PRIMARY KEY AUTOINCREMENT,RoomJID varchar(512) NOT NULL,AccountList text);";


                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Global.Log.Error("init chatroomAdmin  sql failed,the reason is:" + ex.Message.ToString());
                    if (chatroomAdminSQL != null)
                    {
                        chatroomAdminSQL.Close();
                    }
                    chatroomAdminSQL = null;
                }

                string path5 = path + "GZAccount\\";

                if (!System.IO.Directory.Exists(path5))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(path5);
                    }
                    catch (Exception ex)
                    {
                        Global.Log.Error("create gzAccount dir failed,the reason is:" + ex.Message.ToString());
                    }
                }



                try
                {
                    // The per-user folder and file follow the same layout as the other stores:
                    // GZAccount\\<user>\\gzAccount.db3.
                    GZAccountPath = path5 + Helper.ConfigManager.CurrentUserName;
                    if (!System.IO.Directory.Exists(GZAccountPath))
                    {
                        System.IO.Directory.CreateDirectory(GZAccountPath);
                    }
                    string GZaccount = GZAccountPath + "\\gzAccount.db3";
                    if (!System.IO.File.Exists(GZaccount))
                    {
                        SQLiteConnection.CreateFile(GZaccount);
                    }

                    GZAccountSQL = new SQLiteConnection();
                    SQLiteConnectionStringBuilder conn_Address = new SQLiteConnectionStringBuilder();
                   
                    conn_Address.DataSource = GZaccount;
                    GZAccountSQL.ConnectionString = conn_Address.ToString();

                    GZAccountSQL.Open();


                    SQLiteCommand cmd = new SQLiteCommand(GZAccountSQL);
                    // IsAuth, IsReceive and isAttend default to 0, so rows inserted without them
                    // read as 0.
                    cmd.CommandText = "Create Table IF NOT EXISTS GZAccount(ID INTEGER PRIMARY KEY AUTOINCREMENT,AccountID varchar(512) NOT NULL,Name text,Desc Text,IsAuth INTEGER default(0),IsReceive INTEGER default(0),isAttend INTEGER default(0));";


                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Global.Log.Error("init gzAccount  sql failed,the reason is:" + ex.Message.ToString());
                    if (GZAccountSQL != null)
                    {
                        GZAccountSQL.Close();
                    }
                    GZAccountSQL = null;
                }


                string path6 = path + "AppClass\\";

                if (!System.IO.Directory.Exists(path6))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(path6);
                    }
                    catch (Exception ex)
                    {
                        Global.Log.Error("create gzAccount dir failed,the reason is:" + ex.Message.ToString());
                    }
                }

                try
                {
                    // The app class and app databases share one per-user folder, and both paths
                    // are stored in fields before either file is made.
                    string pathData = path6 + Helper.ConfigManager.CurrentUserName;
                    if (!System.IO.Directory.Exists(pathData))
                    {
                        System.IO.Directory.CreateDirectory(pathData);
                    }

                    appClassPath = pathData + "\\appClass.db3";
                    appPath = pathData + "\\app.db3";
                    if (!System.IO.File.Exists(appClassPath))
                    {
                        SQLiteConnection.CreateFile(appClassPath);
                    }




                    appClassSQL = new SQLiteConnection();
                    SQLiteConnectionStringBuilder conn_appClass = new SQLiteConnectionStringBuilder();
                 
                    conn_appClass.DataSource = appClassPath;
                    appClassSQL.ConnectionString = conn_appClass.ToString();

                    appClassSQL.Open();



                    SQLiteCommand cmd = new SQLiteCommand(appClassSQL);
                    cmd.CommandText = "Create Table IF NOT EXISTS AppClass(ID INTEGER PRIMARY KEY AUTOINCREMENT,ClassID varchar(512) NOT NULL,ClassName text,LogoUrl Text,Level varchar(128),Code varchar(128),Priority varchar(128),Image text);";

                    cmd.ExecuteNonQuery();


                    // The app database is opened only after the app class table is created, in the
                    // same try. If the app class setup throws, the app store is not opened.
                    if (!System.IO.File.Exists(appPath))
                    {
                        SQLiteConnection.CreateFile(appPath);
                    }

                    appSQL = new SQLiteConnection();
                    SQLiteConnectionStringBuilder conn_app = new SQLiteConnectionStringBuilder();
                  
                    conn_app.DataSource = appPath;
                    appSQL.ConnectionString = conn_app.ToString();

                    appSQL.Open();



                    cmd = new SQLiteCommand(appSQL);
                    cmd.CommandText = "Create Table IF NOT EXISTS App(ID INTEGER PRIMARY KEY AUTOINCREMENT,AppID varchar(512) NOT NULL,AppName text,AppType varchar(128),AppVersion varchar(128),AppLogo text,AppPublishTime varchar(128),AppAuthor text,AppRemarks text,AppDescUrl text,AppInstallURL text,AppLoadURL text,AppPackge text,Transact_Key text,Enter_Code varchar(128),Enter_Name varchar(128),Param text,CommParam text,AppClass1Name varchar(256),AppClass1Priority text,AppClass1Code text,AppClass2Name text,AppClass2Priority text,AppClass2Code text,Priority text,Image text,AttrCode text,AttrName text,UpdateTime text,InstallStatus Integer default(0),type Integer defualt(0));";

                    cmd.ExecuteNonQuery();

                }
                catch (Exception ex)
                {
                    Global.Log.Error("init gzAccount  sql failed,the reason is:" + ex.Message.ToString());
                    // Only appClassSQL is closed and cleared here. appSQL keeps whatever value it
                    // had when the exception occurred.
                    if (appClassSQL != null)
                    {
                        appClassSQL.Close();
                    }
                    appClassSQL = null;
                }

            }
            catch (Exception ex)
            {
                Global.Log.Error("init sql file failed,the reason is:" + ex.Message.ToString());
                return false;
            }
            return true;
        }
        /// <summary>
        /// Closes the connections held in the three hashtables, then the connection fields. Each
        /// hashtable is cleared even when a Close throws, so stale entries are not kept. avaterSQL,
        /// GZAccountSQL and ChatMessageLoadSQL are not touched by this method. It returns false
        /// only if closing a field connection throws, and in that case the fields after it are left
        /// as they were.
        /// </summary>
        public async Task<bool> UnInit()
        {
            try
            {
                try
                {
                    // A value that is not a SQLiteConnection gives null from the as-cast and is
                    // skipped, not closed.
                    foreach (DictionaryEntry de in CompanyContactSQL)
                    {

                        SQLiteConnection c = de.Value as SQLiteConnection;
                        if (c != null)
                        {
                            c.Close();
                        }
                        
                    }

                    CompanyContactSQL.Clear();
                }
                catch (Exception ex)
                {
                    Global.Log.Error(ex.Message.ToString());
                    CompanyContactSQL.Clear();
                }

                try
                {

                    foreach (DictionaryEntry de in HistorySQL)
                    {

                        SQLiteConnection c = de.Value as SQLiteConnection;
                        if (c != null)
                        {
                            c.Close();
                        }
                       
                    }

                    HistorySQL.Clear();
                }
                catch (Exception)
                {
                    HistorySQL.Clear();
                }

                try
                {
                    foreach (DictionaryEntry de in chatroomMemberSQL)
                    {

                        SQLiteConnection c = de.Value as SQLiteConnection;
                        if (c != null)
                        {
                            c.Close();
                        }
                        
                    }

                    chatroomMemberSQL.Clear();
                }
                catch (Exception)
                {
                    chatroomMemberSQL.Clear();
                }

                // Each field is closed only when not null, because setup leaves a field null after
                // a failure.
                if (CompanyInfoSQL != null)
                {
                    CompanyInfoSQL.Close();
                }
                CompanyInfoSQL = null;

                if (PersonalContactSQL != null)
                {
                    PersonalContactSQL.Close();
                }
                PersonalContactSQL = null;

                if (MessageCenterSQL != null)
                {
                    MessageCenterSQL.Close();
                }
                if (chatroomSQL != null)
                {
                    chatroomSQL.Close();
                }
                if (chatroomAdminSQL != null)
                {
                    chatroomAdminSQL.Close();
                }
                chatroomAdminSQL = null;
                if (appClassSQL != null)
                {
                    appClassSQL.Close();
                }
                if (YwChatroomClickSQL != null)
                {
                    YwChatroomClickSQL.Close();
                }
                appClassSQL = null;
                if (appSQL != null)
                {
                    appSQL.Close();
                }
                appSQL = null;
                chatroomSQL = null;
                MessageCenterSQL = null;
                YwChatroomClickSQL = null;
                return true;
            }
            catch (Exception ex)
            {
                Global.Log.Error("SQL client uninit failed,the reason is:" + ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Moves the company store to a "(1)" folder beside the normal one and starts it empty. The
        /// current connection is closed, the folder is deleted recursively and then recreated, so
        /// any earlier company.db3 there is lost. Errors are only logged, so CompanyInfoSQL can be
        /// left closed. The next Init deletes this folder again and returns to the plain user
        /// folder.
        /// </summary>
        public void ReloadContact()
        {
            // For user "alice" this gives ResourceDir + "CompanyContact\\alice(1)", the same
            // folder name that Init deletes.
            string path1 = Global.ResourceDir + "CompanyContact\\" + Helper.ConfigManager.CurrentUserName + "(1)";
            CompanyContactPath = path1;
            try
            {
                if (CompanyInfoSQL != null)
                {
                    CompanyInfoSQL.Close();
                }
                if (System.IO.Directory.Exists(path1))
                {
                    System.IO.Directory.Delete(path1, true);
                }
                  System.IO.Directory.CreateDirectory(path1);

                    string strPath = CompanyContactPath + "\\company.db3";
                    // The folder was just deleted, so the file is normally absent and create is
                    // normally true. The table is created only when the file is new, which is why
                    // plain CREATE TABLE is used here.
                    bool create = false;
                    if (!System.IO.File.Exists(strPath))
                    {
                        //新建数据库文件
                        SQLiteConnection.CreateFile(strPath);
                       
                        create = true;
                    }
                    CompanyInfoSQL = new SQLiteConnection();
                    SQLiteConnectionStringBuilder conn_company = new SQLiteConnectionStringBuilder();
                   
                    conn_company.DataSource = strPath;
                    CompanyInfoSQL.ConnectionString = conn_company.ToString();

                    CompanyInfoSQL.Open();
                    if (create)
                    {
                        SQLiteCommand cmd = new SQLiteCommand(CompanyInfoSQL);
                        cmd.CommandText = "Create Table CompanyInfo(ID INTEGER PRIMARY KEY AUTOINCREMENT,EnterCode varchar(256) NOT NULL,EnterName Text);";

                        cmd.ExecuteNonQuery();
                    }

            }
            catch (Exception ex)
            {
                Global.Log.Error("reload company contact sql failed,the reason is:" + ex.Message.ToString());
            }
        }

      

        private SQLiteConnection InitSQL(string path, string name, SQLType type)
        {
            SQLiteConnection conn = null;

            try
            {

              // For Chatroom, only a name equal to Global.YwEnterCode gets a database. Any other
              // name returns null before a file is created.
              if (type== SQLType.Chatroom && name != Global.YwEnterCode)
              {
                  return null;
              }

                string strPath = path + "\\" + name + ".db3";
                if (!System.IO.File.Exists(strPath))
                {
                    //新建数据库文件
                    SQLiteConnection.CreateFile(strPath);
                }

                conn = new SQLiteConnection();
                SQLiteConnectionStringBuilder conn_builder = new SQLiteConnectionStringBuilder();
                conn_builder.DataSource = strPath;
                conn.ConnectionString = conn_builder.ToString();

                conn.Open();


                SQLiteCommand cmd = new SQLiteCommand(conn);
                switch (type)
                {
                    case SQLType.Chatroom:
                        // UserJID is UNIQUE, so inserting the same member twice fails unless the
                        // writing statement handles conflicts.
                        cmd.CommandText = "Create Table IF NOT EXISTS ChatroomMemberInfo(ID INTEGER PRIMARY KEY AUTOINCREMENT,UserJID varchar(512) NOT NULL UNIQUE,Nick text,UserRole varchar(512));";
                        break;
                    case SQLType.CompanyContact:
                        // Two statements run in one command. The unique index on (NodeID, Type,
                        // ParentID) makes a second insert of the same node under the same parent
                        // and type fail.
                        cmd.CommandText = "Create Table IF NOT EXISTS CompanyContact(ID INTEGER PRIMARY KEY AUTOINCREMENT,EnterCode varchar(256) NOT NULL,Name varchar(512),NodeID varchar(256),Mobile varchar(50),DepTab Text,EnterID varchar(256),Type INTEGER,ParentID varchar(256),Sex INTEGER,Sequence varchar(50),Email Text,Position Text,WPhone Text,FPhone Text);CREATE UNIQUE INDEX IF NOT EXISTS idx_CompanyContact ON CompanyContact (NodeID,Type,ParentID); ";
                        break;
                    case SQLType.CompanyInfo:
                        cmd.CommandText = "Create Table IF NOT EXISTS CompanyInfo(ID INTEGER PRIMARY KEY AUTOINCREMENT,EnterCode varchar(256) NOT NULL,EnterName Text);";
                        break;
                    case SQLType.History:
                        // MessageRecord keeps one row per message. UID, SendAccount and
                        // MemberAccount are required, and Direction, Type and HasRead are stored
                        // as integers.
                        cmd.CommandText = "Create Table IF NOT EXISTS MessageRecord(ID INTEGER PRIMARY KEY AUTOINCREMENT,UID varchar(256) NOT NULL,SendAccount varchar(512) Not NULL,MemberAccount varchar(50) Not NULL,SendName Text,Message Text,SendStatus INTEGER,SendStatusDesc varchar(128),SendTime varchar(128),DeviceType varchar(128),Direction INTEGER,Type INTEGER,HasRead INTEGER,EnterCode varchar(256));";
                        break;
                    case SQLType.ChatroomInfo:
                        cmd.CommandText = "Create Table IF NOT EXISTS ChatroomInfo(ID INTEGER PRIMARY KEY AUTOINCREMENT,RoomJID varchar(512) NOT NULL,RoomName text,MemberCount INTEGER default(0),ModifyTime text);";
                        break;
                }
                cmd.ExecuteNonQuery();
            
            }
            catch (Exception)
            {
                
            }

            
            
            return conn;
        }
    }
}
