/*
 * Keeps a per-user SQLite copy of the enterprise address book (departments, persons, virtual
 * groups and the two link tables between them), answers lookups from it, and refreshes it from a
 * server. InitAddressbook builds the folder for the logged-in user and opens one shared connection
 * through CreateDatabase; every query then goes through GetConnection, which reuses that
 * connection or tries once more to create it. RequestUpdateCompanyContact asks the server for
 * download locations and hands them to DownloadAddressbookData, which fetches either a zipped full
 * dump or a plain-text delta and passes its lines to NewUpdateCompanyContact.
 * NewUpdateCompanyContact turns each JSON line into SQL, runs it in one transaction, and advances
 * Global.LoadPercent-based progress to 80. The flags isGlobalUpdate, isCreatingDb and
 * isCreateDbFailed are shared across these steps, so a full update first deletes the database file
 * and is only marked done when creation did not fail.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DaldaNex.Database;
using DaldaNex.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO.Compression;

namespace DaldaNex.BaseClass
{
    public class AddressbookManager : HttpWebRequestBase
    {
        /// <summary>
        /// Backing field for Call, filled on first access and then returned on every later access.
        /// </summary>
        private static AddressbookManager addressbook = null;

        /// <summary>
        /// The single open connection shared by every query; null until CreateDatabase assigns it,
        /// and set back to null by UnInitAddressbook.
        /// </summary>
        private SQLiteConnection dbConnection = null;

        /// <summary>
        /// Read from Global.YwEnterCode once, when the instance is built. Some queries read
        /// Global.YwEnterCode again at call time instead, so the two can differ if that global
        /// changes later.
        /// </summary>
        private string enterpriseCode = Global.YwEnterCode;

        /// <summary>
        /// Folder that holds the database file, set by InitAddressbook to the per-user folder under
        /// CompanyContact.
        /// </summary>
        private string dbFolderPath;

        /// <summary>
        /// True while a full (non-incremental) update is in progress; CreateDatabase deletes the
        /// existing file when it is set, and NewUpdateCompanyContact clears it only after a full
        /// update succeeds.
        /// </summary>
        private bool isGlobalUpdate;

        /// <summary>
        /// Set by any folder, file, open or table-creation failure and never cleared here, so a
        /// later full update will not record itself as finished.
        /// </summary>
        private bool isCreateDbFailed;

        /// <summary>
        /// Makes CreateDatabase run its body at most once; only UnInitAddressbook resets it, so a
        /// new database can be opened only after that call.
        /// </summary>
        private bool isCreatingDb;

        /// <summary>
        /// Lock shared by CreateDatabase and UnInitAddressbook so closing and creating the
        /// connection do not interleave.
        /// </summary>
        private object syncObject = new object();

        /// <summary>
        /// Lazily creates the single shared instance; every caller gets the same object and
        /// therefore the same connection and flags.
        /// </summary>
        public static AddressbookManager Call => addressbook ?? (addressbook = new AddressbookManager());

        public void UnInitAddressbook()
        {
            // Resetting the flag first lets the next InitAddressbook or GetConnection run
            // CreateDatabase again and open a fresh connection.
            isCreatingDb = false;
            try
            {
                lock (syncObject)
                {
                    // Closing under the same lock CreateDatabase uses, then nulling the field,
                    // makes GetConnection treat the database as not yet opened.
                    if (dbConnection != null)
                    {
                        dbConnection.Close();
                        dbConnection = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("UnInitAddressbook: " + ex.Message.ToString());
            }
        }

        public void InitAddressbook()
        {
            // Builds ResourceDir\CompanyContact\<user name> one level at a time; each level that
            // cannot be created sets isCreateDbFailed and stops, leaving dbFolderPath unset.
            string resourceDir = Global.ResourceDir;
            try
            {
                if (!Directory.Exists(resourceDir))
                {
                    Directory.CreateDirectory(resourceDir);
                }
            }
            catch (Exception ex)
            {
                isCreateDbFailed = true;
                Global.Log.Error("创建通讯录目录失败 1:" + ex.Message.ToString());
                return;
            }
            // Plain concatenation, so ResourceDir must already end with a path separator for
            // CompanyContact to become a subfolder of it.
            string contactFolder = resourceDir + "CompanyContact\\";
            try
            {
                if (!Directory.Exists(contactFolder))
                {
                    Directory.CreateDirectory(contactFolder);
                }
            }
            catch (Exception ex)
            {
                isCreateDbFailed = true;
                Global.Log.Error("创建通讯录目录失败 2:" + ex.Message.ToString());
                return;
            }
            // An empty CurrentUserName would make the user folder the CompanyContact folder
            // itself, which is why InitializeUserAddressBook checks the name before calling this.
            string userFolder = contactFolder + ConfigManager.CurrentUserName;
            try
            {
                if (!Directory.Exists(userFolder))
                {
                    Directory.CreateDirectory(userFolder);
                }
            }
            catch (Exception ex)
            {
                isCreateDbFailed = true;
                Global.Log.Error("创建通讯录目录失败 3:" + ex.Message.ToString());
                return;
            }
            // Stored before the database is created so GetConnection can retry CreateDatabase with
            // the same folder later.
            dbFolderPath = userFolder;
            try
            {
                // Errors from CreateDatabase are only logged here; the caller sees no failure, and
                // queries then get whatever connection, possibly null, was assigned.
                CreateDatabase(dbFolderPath, enterpriseCode);
            }
            catch (Exception ex)
            {
                Global.Log.Error("创建DB失败:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// 用户通讯录：登录用户的企业通讯录库（人员、部门、群组），处理消息时按号码查姓名、部门都查这个库。
        /// 库按登录用户存放，登录前（窗口加载时）还没有用户，这时不打开；已打开时 InitAddressbook 不再重建。
        /// </summary>
        public void InitializeUserAddressBook()
        {
            // With no logged-in user nothing is opened, and later queries reach GetConnection with
            // dbFolderPath still unset.
            if (!string.IsNullOrEmpty(ConfigManager.CurrentUserName))
            {
                InitAddressbook();
            }
        }

        /// <summary>
        /// 专家：用户通讯录中 IsExpert 为 'Y' 的人员（星级等扩展信息在显示时由 RequestUpdateExpertExtraInfo 取）
        /// </summary>
        public void InitializeExpertAddressBook()
        {
            // Expert data lives in the same database as everyone else, so this opens nothing of
            // its own.
            InitializeUserAddressBook();
        }

        /// <summary>
        /// 热线人员：与其他人员一样按号码从用户通讯录中查
        /// </summary>
        public void InitializeHotlineAddressBook()
        {
            InitializeUserAddressBook();
        }

        /// <summary>
        /// 角色人员：按号码查的人员在用户通讯录中；登录用户自己的角色由 HttpWebRequestStaffRoles.GetStaffRole 在登录时取得
        /// </summary>
        public void InitializeYwstaffrolesAddressBook()
        {
            InitializeUserAddressBook();
        }

        /// <summary>
        /// 组织机构：部门及人员所属部门（Department、PersonDepartment）在用户通讯录中
        /// </summary>
        public void InitializeOrganizationsAddressBook()
        {
            InitializeUserAddressBook();
        }

        /// <summary>
        /// Returns the existing connection whenever one is set, so enterCode only matters for the
        /// file name on the first successful creation; a different code later still gets the same
        /// database.
        /// </summary>
        public SQLiteConnection GetConnection(string enterCode)
        {
            try
            {
                // Retries creation only while no connection exists; because isCreatingDb stays
                // true after the first attempt, a retry does nothing until UnInitAddressbook runs.
                if (dbConnection == null)
                {
                    CreateDatabase(dbFolderPath, enterCode);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("创建通讯录连接失败:" + ex.Message.ToString());
            }
            // Callers must handle null, which they do by returning an empty list, an empty object
            // or null depending on the method.
            return dbConnection;
        }

        private void CreateDatabase(string path, string name)
        {
            lock (syncObject)
            {
                // Only the first call after construction or UnInitAddressbook gets past this
                // check; every later call returns without touching dbConnection.
                if (!isCreatingDb)
                {
                    isCreatingDb = true;
                    // The file is <folder>\<code>.db3, so for user folder F and enterprise code E
                    // the database is F\E.db3.
                    string text = path + "\\" + name + ".db3";
                    SQLiteConnection sQLiteConnection = null;
                    try
                    {
                        // A full update starts from an empty file: deleting it here means the
                        // later full data is inserted into freshly created tables rather than
                        // merged with old rows.
                        if (isGlobalUpdate || ConfigManager.IsGlobalUpdate)
                        {
                            if (File.Exists(text))
                            {
                                File.Delete(text);
                            }
                        }
                        if (!File.Exists(text))
                        {
                            SQLiteConnection.CreateFile(text);
                        }
                    }
                    catch (Exception ex)
                    {
                        isCreateDbFailed = true;
                        Global.Log.Error("创建通讯录数据库文件失败:" + ex.Message.ToString());
                    }
                    // Runs even if file creation failed; opening a missing file in SQLite usually
                    // creates it, so this step can still succeed after the previous one logged an
                    // error.
                    try
                    {
                        SQLiteConnectionStringBuilder sQLiteConnectionStringBuilder = new SQLiteConnectionStringBuilder();
                        sQLiteConnectionStringBuilder.DataSource = text;
                        sQLiteConnection = new SQLiteConnection();
                        sQLiteConnection.ConnectionString = sQLiteConnectionStringBuilder.ToString();
                        sQLiteConnection.Open();
                    }
                    catch (Exception ex2)
                    {
                        isCreateDbFailed = true;
                        Global.Log.Error("打开通讯录数据库失败：" + ex2.Message);
                    }
                    // Tables are created after the connection opens; if opening failed, these
                    // calls receive a connection that is not open or null and the error is logged.
                    try
                    {
                        DepartmentHelper.CreateDepartmentTable(sQLiteConnection);
                        PersonHelper.CreatePersonTable(sQLiteConnection);
                        VirtualGroupHelper.CreateVirtualGroupTable(sQLiteConnection);
                        PersonDepartmentHelper.CreatePersonDepartmentTable(sQLiteConnection);
                        PersonVirtualGroupHelper.CreatePersonVirtualGroupHeTable(sQLiteConnection);
                    }
                    catch (Exception ex3)
                    {
                        isCreateDbFailed = true;
                        Global.Log.Error("打开通讯录数据库表失败：" + ex3.Message);
                    }
                    // Assigned whatever the earlier steps produced, so dbConnection can be a
                    // connection that never opened, or null if constructing it threw;
                    // GetConnection will not retry in either case.
                    dbConnection = sQLiteConnection;
                }
            }
        }

        /// <summary>
        /// Returns the persons attached to departments whose ParentID equals parentId, i.e. members
        /// of the child departments, not of the parent department itself.
        /// </summary>
        public async Task<List<Person>> QueryPersonsInfoByParentID(string enterCode, string parentId)
        {
            List<Person> results = new List<Person>();
            try
            {
                // A null connection returns null rather than an empty list, unlike most other
                // queries here.
                SQLiteConnection connect = GetConnection(enterCode);
                if (connect != null)
                {
                    SQLiteCommand dbCommand = new SQLiteCommand(connect);
                    // The explicit column list fixes the reader indices below; a person in two
                    // matching child departments appears twice, once per department.
                    dbCommand.CommandText = "select p.ID, d.DepId, p.EnterCode, p.EmpId, p.Name,p.Sex, p.Mobile,p.Sequence from Department d, PersonDepartment pd, Person p where d.EnterCode=@Entercode and d.ParentID=@ParentID and pd.DepId=d.DepId and p.EmpId=pd.EmpId";
                    dbCommand.Parameters.Add(new SQLiteParameter("@Entercode", enterCode));
                    dbCommand.Parameters.Add(new SQLiteParameter("@ParentID", parentId));
                    SQLiteDataReader reader = dbCommand.ExecuteReader();
                    while (reader.Read())
                    {
                        Person info = new Person();
                        info.PrimaryKey = reader.GetInt32(0);
                        info.DepID = reader.GetString(1);
                        info.EnterCode = reader.GetString(2);
                        info.EmpId = reader.GetString(3);
                        info.Name = reader.GetString(4);
                        info.Sex = reader.GetInt32(5);
                        info.Mobile = reader.GetString(6);
                        info.Sequence = reader.GetString(7);
                        results.Add(info);
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query parentID " + parentId + " in DP failed,the reason is:" + ex.Message.ToString());
            }
            // On a query error the rows read so far are returned, so a partial list is possible.
            return results;
        }

        /// <summary>
        /// Matches with LIKE around the number, so a partial number such as the last four digits
        /// finds any mobile containing them; only the first matching row is returned.
        /// </summary>
        public async Task<Person> QueryPersonInfo(string mobile)
        {
            Person result = null;
            SQLiteConnection connect = null;
            try
            {
                connect = GetConnection(enterpriseCode);
                if (connect != null)
                {
                    SQLiteCommand dbCommand = new SQLiteCommand(connect);
                    // select * ties the reader indices below to the Person table's column order: 0
                    // key, 1 EnterCode, 2 EmpId, 3 Name, 4 Sex, 5 Mobile, 6 Sequence.
                    dbCommand.CommandText = "select * from Person where Mobile like @Mobile";
                    dbCommand.Parameters.Add(new SQLiteParameter("@Mobile", "%" + mobile + "%"));
                    SQLiteDataReader reader = dbCommand.ExecuteReader();
                    if (reader.Read())
                    {
                        result = new Person();
                        result.PrimaryKey = reader.GetInt32(0);
                        result.EnterCode = reader.GetString(1);
                        result.EmpId = reader.GetString(2);
                        result.Name = reader.GetString(3);
                        result.Sex = reader.GetInt32(4);
                        result.Mobile = reader.GetString(5);
                        result.Sequence = reader.GetString(6);
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query the contact with mobile " + mobile + " in person failed,the reason is:" + ex.Message.ToString());
            }
            connect = null;
            return result;
        }

        /// <summary>
        /// Contains no await, so the lookup, including any remote fallback, runs synchronously on
        /// the caller's thread and the returned task is already complete.
        /// </summary>
        public async Task<string> QueryPersonsName(string mobile)
        {
            return QueryPersonsNameSync(mobile);
        }

        /// <summary>
        /// Result order: empty string for empty input or no connection, else the local Person name,
        /// else the name from HttpWebRequestStaffRoles, else the mobile itself.
        /// </summary>
        public string QueryPersonsNameSync(string mobile)
        {
            string result = null;
            if (string.IsNullOrEmpty(mobile))
            {
                return "";
            }
            try
            {
                SQLiteConnection sQLiteConnection = GetConnection(enterpriseCode);
                if (sQLiteConnection == null)
                {
                    return "";
                }
                SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection);
                // Unlike QueryPersonInfo this is an exact match, so a partial number finds nothing
                // locally.
                sQLiteCommand.CommandText = "select * from Person where Mobile = @Mobile;";
                sQLiteCommand.Parameters.Add(new SQLiteParameter("@Mobile", mobile));
                SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader();
                if (sQLiteDataReader.Read())
                {
                    // Column 3 is Name under the Person column order used throughout this class.
                    result = sQLiteDataReader.GetString(3);
                    sQLiteDataReader.Close();
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("查询人员本地姓名异常，手机号： " + mobile + " 原因:" + ex.Message.ToString());
            }
            // A local name that is empty, or a failed local query, both fall through to the remote
            // lookup; if that returns null the caller gets the mobile number back, so the result
            // is non-empty whenever the input is.
            if (string.IsNullOrEmpty(result))
            {
                PersonInfo personInfo = HttpWebRequestStaffRoles.Call.GetPersonInfo(mobile);
                result = ((personInfo != null) ? personInfo.Name : mobile);
            }
            return result;
        }

        /// <summary>
        /// Searches both Mobile and Name for the value anywhere in the text and returns at most
        /// count rows.
        /// </summary>
        public async Task<List<Person>> QueryPersonsInfoByFuzzyValue(string enter_code, string value, int count)
        {
            // The same pattern is bound to one parameter used twice, so value "li" matches a Name
            // containing "li" or a Mobile containing "li".
            string conditionAraa = "%" + value + "%";
            List<Person> results = new List<Person>();
            SQLiteConnection connect = null;
            try
            {
                connect = GetConnection(enter_code);
                if (connect != null)
                {
                    SQLiteCommand dbCommand = new SQLiteCommand(connect);
                    // count is put into the SQL text, not bound; count 20 gives "limit 0,20", the
                    // first 20 matching rows in table order.
                    dbCommand.CommandText = "select * from Person where Mobile like @Condition or Name like @Condition limit 0," + count.ToString() + ";";
                    dbCommand.Parameters.Add(new SQLiteParameter("@Condition", conditionAraa));
                    SQLiteDataReader reader = dbCommand.ExecuteReader();
                    while (reader.Read())
                    {
                        Person info = new Person();
                        info.PrimaryKey = reader.GetInt32(0);
                        info.EnterCode = reader.GetString(1);
                        info.EmpId = reader.GetString(2);
                        info.Name = reader.GetString(3);
                        info.Sex = reader.GetInt32(4);
                        info.Mobile = reader.GetString(5);
                        info.Sequence = reader.GetString(6);
                        results.Add(info);
                    }
                }
                else
                {
                    // No connection returns null, while a query error still returns the rows read
                    // so far.
                    return null;
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query the condition search with value of \"" + value + "\" failed,the reason is:" + ex.Message.ToString());
            }
            connect = null;
            return results;
        }

        /// <summary>
        /// Returns one entry per department the person belongs to, each with only Name, DepartName
        /// and DepID filled; a person in no department gives an empty list.
        /// </summary>
        public async Task<List<Person>> QueryPersonsByMobile(string mobile)
        {
            List<Person> results = new List<Person>();
            _ = string.Empty;
            SQLiteConnection connect = null;
            try
            {
                // Uses Global.YwEnterCode read now, not the enterpriseCode field, both to pick the
                // connection and to filter persons.
                string enter_code = Global.YwEnterCode;
                connect = GetConnection(enter_code);
                if (connect != null)
                {
                    SQLiteCommand dbCommand = new SQLiteCommand(connect);
                    dbCommand.CommandText = "select p.Name, d.DepName, d.DepId from Person p, Department d, PersonDepartment pd where p.Mobile=@Mobile and p.EnterCode=@Entercode and p.EmpId= pd.EmpId and pd.DepId=d.DepId";
                    dbCommand.Parameters.Add(new SQLiteParameter("@Mobile", mobile));
                    dbCommand.Parameters.Add(new SQLiteParameter("@Entercode", enter_code));
                    SQLiteDataReader reader = dbCommand.ExecuteReader();
                    while (reader.Read())
                    {
                        Person info = new Person();
                        info.Name = reader.GetString(0);
                        info.DepartName = reader.GetString(1);
                        info.DepID = reader.GetString(2);
                        results.Add(info);
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query departments from: " + mobile + " failed,the reason is:" + ex.Message.ToString());
            }
            connect = null;
            return results;
        }

        /// <summary>
        /// Same query and result shape as QueryPersonsByMobile, without the Task wrapper.
        /// </summary>
        public List<Person> QueryPersonsByMobileSync(string mobile)
        {
            List<Person> list = new List<Person>();
            SQLiteConnection sQLiteConnection = null;
            try
            {
                string entercode = Global.YwEnterCode;
                sQLiteConnection = GetConnection(entercode);
                if (sQLiteConnection == null)
                {
                    return list;
                }
                SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection);
                sQLiteCommand.CommandText = "select p.Name, d.DepName, d.DepId from Person p, Department d, PersonDepartment pd where p.Mobile=@Mobile and p.EnterCode=@Entercode and p.EmpId= pd.EmpId and pd.DepId=d.DepId";
                sQLiteCommand.Parameters.Add(new SQLiteParameter("@Mobile", mobile));
                sQLiteCommand.Parameters.Add(new SQLiteParameter("@Entercode", entercode));
                SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader();
                while (sQLiteDataReader.Read())
                {
                    Person item = new Person
                    {
                        Name = sQLiteDataReader.GetString(0),
                        DepartName = sQLiteDataReader.GetString(1),
                        DepID = sQLiteDataReader.GetString(2)
                    };
                    list.Add(item);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query departments from: " + mobile + " failed,the reason is:" + ex.Message.ToString());
            }
            return list;
        }

        /// <summary>
        /// Returns every person of the current enterprise with only EmpId, Name, Sex, Mobile and
        /// IsExpert filled.
        /// </summary>
        public List<Person> QueryAllPersons()
        {
            List<Person> list = new List<Person>();
            SQLiteConnection sQLiteConnection = null;
            try
            {
                string entercode = Global.YwEnterCode;
                sQLiteConnection = GetConnection(entercode);
                if (sQLiteConnection == null)
                {
                    return list;
                }
                SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection);
                sQLiteCommand.CommandText = "select * from Person where EnterCode=@Entercode";
                sQLiteCommand.Parameters.Add(new SQLiteParameter("@Entercode", entercode));
                SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader();
                while (sQLiteDataReader.Read())
                {
                    Person item = new Person
                    {
                        EmpId = sQLiteDataReader.GetString(2),
                        Name = sQLiteDataReader.GetString(3),
                        Sex = sQLiteDataReader.GetInt32(4),
                        Mobile = sQLiteDataReader.GetString(5),
                        IsExpert = sQLiteDataReader.GetString(7)
                    };
                    list.Add(item);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query all persons failed,the reason is:" + ex.Message.ToString());
            }
            return list;
        }

        /// <summary>
        /// Same shape as QueryAllPersons but limited to rows whose IsExpert is exactly 'Y'; other
        /// values such as lowercase 'y' are not included.
        /// </summary>
        public List<Person> QueryExpertPersons()
        {
            List<Person> list = new List<Person>();
            SQLiteConnection sQLiteConnection = null;
            try
            {
                string entercode = Global.YwEnterCode;
                sQLiteConnection = GetConnection(entercode);
                if (sQLiteConnection == null)
                {
                    return list;
                }
                SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection);
                sQLiteCommand.CommandText = "select * from Person where EnterCode=@Entercode and IsExpert='Y'";
                sQLiteCommand.Parameters.Add(new SQLiteParameter("@Entercode", entercode));
                SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader();
                while (sQLiteDataReader.Read())
                {
                    Person item = new Person
                    {
                        EmpId = sQLiteDataReader.GetString(2),
                        Name = sQLiteDataReader.GetString(3),
                        Sex = sQLiteDataReader.GetInt32(4),
                        Mobile = sQLiteDataReader.GetString(5),
                        IsExpert = sQLiteDataReader.GetString(7)
                    };
                    list.Add(item);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query expert persons failed,the reason is:" + ex.Message.ToString());
            }
            return list;
        }

        /// <summary>
        /// Reads every link row with no EnterCode filter; columns 2 and 3 are taken as EmpId and
        /// DepId.
        /// </summary>
        public List<PersonDepartment> QueryPersonDepartments()
        {
            List<PersonDepartment> list = new List<PersonDepartment>();
            try
            {
                string entercode = enterpriseCode;
                SQLiteConnection sQLiteConnection = GetConnection(entercode);
                if (sQLiteConnection == null)
                {
                    return list;
                }
                SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection);
                sQLiteCommand.CommandText = "select * from PersonDepartment";
                SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader();
                while (sQLiteDataReader.Read())
                {
                    PersonDepartment item = new PersonDepartment
                    {
                        EmpId = sQLiteDataReader.GetString(2),
                        DepId = sQLiteDataReader.GetString(3)
                    };
                    list.Add(item);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query person departments failed,the reason is:" + ex.Message.ToString());
            }
            return list;
        }

        /// <summary>
        /// Only virtual groups whose SubType matches the chosen code are returned; true selects
        /// "1001", false selects "1002".
        /// </summary>
        public List<VirtualGroup> QueryAllVirtualGroups(bool isProfession)
        {
            List<VirtualGroup> list = new List<VirtualGroup>();
            SQLiteConnection sQLiteConnection = null;
            try
            {
                string entercode = enterpriseCode;
                sQLiteConnection = GetConnection(entercode);
                if (sQLiteConnection == null)
                {
                    return list;
                }
                SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection);
                string text = isProfession ? "1001" : "1002";
                // The SubType value is written into the SQL unquoted, so SQLite compares it as a
                // number against the stored column.
                sQLiteCommand.CommandText = "select * from VirtualGroup where EnterCode=@Entercode and SubType=" + text;
                sQLiteCommand.Parameters.Add(new SQLiteParameter("@Entercode", entercode));
                SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader();
                while (sQLiteDataReader.Read())
                {
                    VirtualGroup item = new VirtualGroup
                    {
                        PrimaryKey = sQLiteDataReader.GetInt32(0),
                        EnterCode = sQLiteDataReader.GetString(1),
                        GroupId = sQLiteDataReader.GetString(2),
                        GroupName = sQLiteDataReader.GetString(3),
                        Sequence = sQLiteDataReader.GetString(4),
                        ParentID = sQLiteDataReader.GetString(5),
                        SubType = sQLiteDataReader.GetString(6)
                    };
                    list.Add(item);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query all virtual group failed,the reason is:" + ex.Message.ToString());
            }
            return list;
        }

        /// <summary>
        /// Uses the same SubType choice as QueryAllVirtualGroups so the links and the groups they
        /// point to can be loaded as a matching pair.
        /// </summary>
        public List<PersonVirtualGroup> QueryAllPersonVirtualGroups(bool isProfession)
        {
            List<PersonVirtualGroup> list = new List<PersonVirtualGroup>();
            SQLiteConnection sQLiteConnection = null;
            try
            {
                string entercode = enterpriseCode;
                sQLiteConnection = GetConnection(entercode);
                if (sQLiteConnection == null)
                {
                    return list;
                }
                SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection);
                string text = isProfession ? "1001" : "1002";
                sQLiteCommand.CommandText = "select * from PersonVirtualGroup where EnterCode=@Entercode and SubType=" + text;
                sQLiteCommand.Parameters.Add(new SQLiteParameter("@Entercode", entercode));
                SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader();
                while (sQLiteDataReader.Read())
                {
                    PersonVirtualGroup item = new PersonVirtualGroup
                    {
                        PrimaryKey = sQLiteDataReader.GetInt32(0),
                        EnterCode = sQLiteDataReader.GetString(1),
                        EmpId = sQLiteDataReader.GetString(2),
                        GroupId = sQLiteDataReader.GetString(3),
                        SubType = sQLiteDataReader.GetString(4)
                    };
                    list.Add(item);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query all PersonVirtualGroup failed,the reason is:" + ex.Message.ToString());
            }
            return list;
        }

        /// <summary>
        /// Joins person to groups through PersonVirtualGroup by EmpId; it has no EnterCode or
        /// SubType filter, so groups of every subtype are returned, each with only GroupId,
        /// GroupName and SubType set.
        /// </summary>
        public List<VirtualGroup> QueryPersonVirtualGroup(string mobile)
        {
            List<VirtualGroup> list = new List<VirtualGroup>();
            SQLiteConnection sQLiteConnection = null;
            try
            {
                string entercode = enterpriseCode;
                sQLiteConnection = GetConnection(entercode);
                if (sQLiteConnection == null)
                {
                    return list;
                }
                SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection);
                sQLiteCommand.CommandText = "select vg.GroupId, vg.GroupName,vg.SubType from Person p, PersonVirtualGroup pvg, VirtualGroup vg where p.Mobile=@Mobile and p.EmpId=pvg.EmpId and pvg.GroupId=vg.GroupId";
                sQLiteCommand.Parameters.Add(new SQLiteParameter("@Mobile", mobile));
                SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader();
                while (sQLiteDataReader.Read())
                {
                    VirtualGroup item = new VirtualGroup
                    {
                        GroupId = sQLiteDataReader.GetString(0),
                        GroupName = sQLiteDataReader.GetString(1),
                        SubType = sQLiteDataReader.GetString(2)
                    };
                    list.Add(item);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query all virtual group failed,the reason is:" + ex.Message.ToString());
            }
            return list;
        }

        /// <summary>
        /// Never returns null: a missing connection, an unknown depId or a failed query all give a
        /// new, empty Department.
        /// </summary>
        public Department QueryDepartmentInfoSync(string depId)
        {
            Department department = new Department();
            SQLiteConnection sQLiteConnection = null;
            try
            {
                sQLiteConnection = GetConnection(enterpriseCode);
                if (sQLiteConnection == null)
                {
                    return department;
                }
                SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection);
                sQLiteCommand.CommandText = "select * from Department where DepId=@depId";
                sQLiteCommand.Parameters.Add(new SQLiteParameter("@depId", depId));
                SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader();
                // Only the first row is used if several departments share the same DepId.
                if (sQLiteDataReader.Read())
                {
                    department.PrimaryKey = sQLiteDataReader.GetInt32(0);
                    department.EnterCode = sQLiteDataReader.GetString(1);
                    department.Name = sQLiteDataReader.GetString(2);
                    department.DepId = sQLiteDataReader.GetString(3);
                    department.Sequence = sQLiteDataReader.GetString(4);
                    department.ParentID = sQLiteDataReader.GetString(5);
                    department.UpperDepIds = sQLiteDataReader.GetString(6);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query department: " + depId + " failed,the reason is:" + ex.Message.ToString());
            }
            return department;
        }

        /// <summary>
        /// enterCode is not used; the lookup goes to the shared connection with depId alone.
        /// </summary>
        public async Task<Department> QueryDepartmentInfo(string enterCode, string depId)
        {
            return QueryDepartmentInfoSync(depId);
        }

        public async Task<Department> QueryDepartmentInfo(string depId)
        {
            return QueryDepartmentInfoSync(depId);
        }

        /// <summary>
        /// Contains no await, so it runs synchronously and returns a completed task.
        /// </summary>
        public async Task<List<Department>> QueryDepartmentsInfoByMobile(string enterCode, string mobile)
        {
            return QueryDepartmentsInfoByMobileSync(enterCode, mobile);
        }

        /// <summary>
        /// enterCode only reaches GetConnection; the query itself has no enterprise filter, so it
        /// returns each department of every person with that exact mobile.
        /// </summary>
        public List<Department> QueryDepartmentsInfoByMobileSync(string enterCode, string mobile)
        {
            List<Department> list = new List<Department>();
            SQLiteConnection sQLiteConnection = null;
            try
            {
                sQLiteConnection = GetConnection(enterCode);
                if (sQLiteConnection == null)
                {
                    return list;
                }
                SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection);
                // The person's Name and EmpId come back with each row, so a caller can tell apart
                // two persons who share a mobile number.
                sQLiteCommand.CommandText = "select d.DepName,d.DepId,d.DepSeq,d.ParentID,d.UpperDepIds,p.Name,p.EmpId from Person p, PersonDepartment pd, Department d where p.Mobile = @Mobile and p.EmpId=pd.EmpId and pd.DepId=d.DepId";
                sQLiteCommand.Parameters.Add(new SQLiteParameter("@Mobile", mobile));
                SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader();
                while (sQLiteDataReader.Read())
                {
                    Department department = new Department();
                    department.Name = sQLiteDataReader.GetString(0);
                    department.DepId = sQLiteDataReader.GetString(1);
                    department.Sequence = sQLiteDataReader.GetString(2);
                    department.ParentID = sQLiteDataReader.GetString(3);
                    department.UpperDepIds = sQLiteDataReader.GetString(4);
                    department.EmpName = sQLiteDataReader.GetString(5);
                    department.EmpId = sQLiteDataReader.GetString(6);
                    list.Add(department);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query department from: " + mobile + " failed,the reason is:" + ex.Message.ToString());
            }
            return list;
        }

        /// <summary>
        /// Returns only direct children of parentId in the current enterprise; deeper levels need
        /// repeated calls with each child's DepId.
        /// </summary>
        public List<Department> QueryDepartmentsInfoByParentID(string parentId)
        {
            List<Department> list = new List<Department>();
            SQLiteConnection sQLiteConnection = null;
            try
            {
                string entercode = enterpriseCode;
                sQLiteConnection = GetConnection(entercode);
                if (sQLiteConnection == null)
                {
                    return list;
                }
                SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection);
                sQLiteCommand.CommandText = "select * from Department where EnterCode=@Entercode and ParentID=@ParentID";
                sQLiteCommand.Parameters.Add(new SQLiteParameter("@Entercode", entercode));
                sQLiteCommand.Parameters.Add(new SQLiteParameter("@ParentID", parentId));
                SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader();
                while (sQLiteDataReader.Read())
                {
                    Department item = new Department
                    {
                        PrimaryKey = sQLiteDataReader.GetInt32(0),
                        EnterCode = sQLiteDataReader.GetString(1),
                        Name = sQLiteDataReader.GetString(2),
                        DepId = sQLiteDataReader.GetString(3),
                        Sequence = sQLiteDataReader.GetString(4),
                        ParentID = sQLiteDataReader.GetString(5),
                        UpperDepIds = sQLiteDataReader.GetString(6)
                    };
                    list.Add(item);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query department by parent id: " + parentId + " failed,the reason is:" + ex.Message.ToString());
            }
            return list;
        }

        /// <summary>
        /// Reads the whole department table of the current enterprise; columns 0 to 6 are taken in
        /// the same order as QueryDepartmentInfoSync.
        /// </summary>
        public List<Department> QueryAllDepartments()
        {
            List<Department> list = new List<Department>();
            SQLiteConnection sQLiteConnection = null;
            try
            {
                string entercode = enterpriseCode;
                sQLiteConnection = GetConnection(entercode);
                if (sQLiteConnection == null)
                {
                    return list;
                }
                SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection);
                sQLiteCommand.CommandText = "select * from Department where EnterCode=@Entercode";
                sQLiteCommand.Parameters.Add(new SQLiteParameter("@Entercode", entercode));
                SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader();
                while (sQLiteDataReader.Read())
                {
                    Department item = new Department
                    {
                        PrimaryKey = sQLiteDataReader.GetInt32(0),
                        EnterCode = sQLiteDataReader.GetString(1),
                        Name = sQLiteDataReader.GetString(2),
                        DepId = sQLiteDataReader.GetString(3),
                        Sequence = sQLiteDataReader.GetString(4),
                        ParentID = sQLiteDataReader.GetString(5),
                        UpperDepIds = sQLiteDataReader.GetString(6)
                    };
                    list.Add(item);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query all department failed,the reason is:" + ex.Message.ToString());
            }
            return list;
        }

        /// <summary>
        /// Returns true only when a download URL was found, its data was fetched and
        /// NewUpdateCompanyContact finished; any failure is logged and returns false.
        /// </summary>
        public async Task<bool> RequestUpdateCompanyContact(bool isForceUpdate = false)
        {
            bool isAddressbook = false;
            _ = string.Empty;
            Global.Log.Info("开始更新通讯录...");
            _ = ConfigManager.CurrentUserName;
            // The stored time is sent as lasttime so the server can reply relative to it; a full
            // update sends "0" in its place.
            string last_update_time = ConfigManager.LastCompanyContactUpdateTime;
            // isGlobalUpdate is an instance field, so this choice also steers CreateDatabase,
            // DownloadAddressbookData and NewUpdateCompanyContact for the rest of this update.
            isGlobalUpdate = isForceUpdate || ConfigManager.IsGlobalUpdate;
            if (isGlobalUpdate)
            {
                last_update_time = "0";
                Global.Log.Info("全量更新通讯录，时间：" + DateTime.Now.ToShortDateString());
            }
            try
            {
                // The query string is appended directly, so UrlAddressbook must already end where
                // a parameter can follow.
                string jsonStr = await GetHttpResponseByUrl(ECUrl.Invoke.UrlAddressbook + "lasttime=" + last_update_time + "&phone=" + ConfigManager.CurrentUserName);
                if (string.IsNullOrEmpty(jsonStr))
                {
                    Global.Log.Error("更新通讯录接口返回为空");
                    return isAddressbook;
                }
                // Streams the reply token by token and matches property names at any depth; the
                // value of each matched name is the token that follows it.
                JsonTextReader reader = new JsonTextReader(new StringReader(jsonStr));
                AddressRequestResult result = new AddressRequestResult();
                while (reader.Read())
                {
                    if (reader.TokenType == JsonToken.PropertyName && reader.Value.ToString() == "status")
                    {
                        reader.Read();
                        // A status that is not a number makes int.Parse throw, which lands in the
                        // catch below and returns false.
                        result.status = int.Parse(reader.Value.ToString());
                        continue;
                    }
                    if (reader.TokenType == JsonToken.PropertyName && reader.Value.ToString() == "version")
                    {
                        reader.Read();
                        result.version = reader.Value.ToString();
                        continue;
                    }
                    if (reader.TokenType == JsonToken.PropertyName && reader.Value.ToString() == "nowtime")
                    {
                        reader.Read();
                        result.nowtime = reader.Value.ToString();
                        continue;
                    }
                    if (reader.TokenType == JsonToken.PropertyName && reader.Value.ToString() == "sendnum")
                    {
                        reader.Read();
                        result.sendnum = int.Parse(reader.Value.ToString());
                        continue;
                    }
                    // Incremental updates take their URL list from filedir and full updates from
                    // filezipdir; each list is pipe-separated, e.g. "a|b" gives two entries.
                    if (reader.TokenType == JsonToken.PropertyName && reader.Value.ToString() == "filedir")
                    {
                        // During a full update the filedir name is skipped without reading its
                        // value; the next loop pass reads that value token and matches none of the
                        // names.
                        if (!isGlobalUpdate)
                        {
                            reader.Read();
                            string value = reader.Value.ToString();
                            result.downloadList = value.Split('|');
                        }
                    }
                    else
                    {
                        if (reader.TokenType == JsonToken.PropertyName && reader.Value.ToString() == "filezipdir")
                        {
                            if (isGlobalUpdate)
                            {
                                reader.Read();
                                string value2 = reader.Value.ToString();
                                result.downloadList = value2.Split('|');
                            }
                            continue;
                        }
                        if (reader.TokenType == JsonToken.PropertyName && reader.Value.ToString() == "filesize")
                        {
                            reader.Read();
                            // totalSize is parsed as long; a non-numeric size throws and ends the
                            // update with false.
                            result.totalSize = long.Parse(reader.Value.ToString());
                        }
                    }
                }
                reader.Close();
                // If neither filedir nor filezipdir matched for the current mode, downloadList is
                // still null and DownloadAddressbookData returns false.
                isAddressbook = await DownloadAddressbookData(result.downloadList, result.totalSize, result.nowtime);
                return isAddressbook;
            }
            catch (Exception ex)
            {
                Global.Log.Error("更新通讯录异常 ：" + ex.Message);
                return isAddressbook;
            }
        }

        /// <summary>
        /// Fetches data from the first non-empty URL only, as a zip archive for a full update or as
        /// plain text for an incremental one, then hands the text to NewUpdateCompanyContact.
        /// </summary>
        private async Task<bool> DownloadAddressbookData(string[] urls, long totalSize, string update_time)
        {
            string content = string.Empty;
            bool result = true;
            try
            {
                if (urls == null)
                {
                    Global.Log.Error("更新通讯录下载地址为空！！");
                    return false;
                }
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                // Later URLs in the list are not used; a list of only empty entries ends the
                // update with false.
                string url = urls.FirstOrDefault((string it) => !string.IsNullOrEmpty(it));
                if (string.IsNullOrEmpty(url))
                {
                    return false;
                }
                // Progress starts at 5 percent; the delta download reports up to this value and
                // NewUpdateCompanyContact continues from it to 80.
                Global.LoadPercent = 5;
                if (isGlobalUpdate)
                {
                    // The full archive goes through DownloadTask, whose progress is forwarded to
                    // Global.OnProgressed by the handler attached on the next line.
                    DownloadTask.Instance.InitDownload(url, "yiwen");
                    DownloadTask.Instance.DownLoadProgressEvent += DownloadTask_DownLoadProgressEvent;
                    result = await DownloadTask.Instance.DownloadAsyn(Global.LoadPercent);
                    try
                    {
                        // The text file is expected inside the archive with the URL's base name,
                        // so a URL ending in book.zip makes this read book.txt from the extraction
                        // folder.
                        string text = Path.GetFileNameWithoutExtension(url) + ".txt";
                        string fileName = DownloadTask.Instance.FileName;
                        string directoryName = Path.GetDirectoryName(fileName);
                        // Extracted beside the downloaded archive; an entry already present there
                        // makes extraction throw, which sets result to false.
                        ExtractArchiveToDirectory(fileName, directoryName);
                        content = FilesHelper.ReadContentToString(Path.Combine(directoryName, text), true);
                    }
                    catch (Exception ex)
                    {
                        Global.Log.Error("解压通讯录压缩包异常： " + ex.Message);
                        result = false;
                    }
                    // Called on both success and failure so the download task is stopped before
                    // the result is checked.
                    DownloadTask.Instance.Abort();
                    if (!result || string.IsNullOrEmpty(content))
                    {
                        return false;
                    }
                }
                else
                {
                    // Delta data has no archive step; its text is passed straight on, and an empty
                    // string reaches NewUpdateCompanyContact, which then changes nothing.
                    content = DownloadAddressbookDeltaData(url, Global.LoadPercent);
                }
                stopwatch.Stop();
                Global.Log.Info("下载通讯录所花时间：" + stopwatch.ElapsedMilliseconds + "ms");
            }
            catch (Exception ex2)
            {
                Global.Log.Error("处理通讯下载数据异常: " + ex2.Message);
                return false;
            }
            // Runs only when no exception occurred above; a full update with an empty or failed
            // download has already returned false.
            return await NewUpdateCompanyContact(content, update_time);
        }

        /// <summary>
        /// Used both as the DownloadTask event handler and directly by the delta download and
        /// import loops, so every progress report goes through Global.OnProgressed.
        /// </summary>
        private void DownloadTask_DownLoadProgressEvent(object sender, int value)
        {
            Global.OnProgressed(value);
        }

        /// <summary>
        /// Extracts every entry of the archive under the destination folder, refusing any entry
        /// whose resolved path would land outside it.
        /// </summary>
        private static void ExtractArchiveToDirectory(string archiveFileName, string destinationDirectoryName)
        {
            string basePath = Path.GetFullPath(destinationDirectoryName);
            // The trailing separator keeps a sibling such as C:\data2 from passing the prefix
            // check for base C:\data.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            using (ZipArchive archive = ZipFile.OpenRead(archiveFileName))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // GetFullPath resolves ".." segments, so an entry named "..\x.txt" resolves
                    // above basePath and fails the check below.
                    string destination = Path.GetFullPath(Path.Combine(basePath, entry.FullName));
                    if (!destination.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                    {
                        // Throwing stops extraction part way, leaving earlier entries on disk; the
                        // caller catches it and treats the update as failed.
                        throw new IOException("Zip entry is outside of the target directory: " + entry.FullName);
                    }
                    // An entry with an empty Name is a folder entry, so only the folder is
                    // created.
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        Directory.CreateDirectory(destination);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    // Passing false means an existing file at the destination makes ExtractToFile
                    // throw an IOException instead of overwriting it.
                    entry.ExtractToFile(destination, false);
                }
            }
        }

        /// <summary>
        /// Downloads the whole response into memory, reporting progress in steps from 1 up to
        /// totalPercent, and returns it decoded as UTF-8.
        /// </summary>
        private string DownloadAddressbookDeltaData(string url, int totalPercent)
        {
            HttpWebRequest httpWebRequest = WebRequest.Create(url) as HttpWebRequest;
            // With no proxy address configured an empty WebProxy is set rather than the system
            // default.
            httpWebRequest.Proxy = ((!string.IsNullOrEmpty(ConfigManager.http_request_proxy_ip)) ? new WebProxy(ConfigManager.http_request_proxy_ip) : new WebProxy());
            httpWebRequest.Method = "GET";
            HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
            Stream responseStream = httpWebResponse.GetResponseStream();
            // ContentLength is -1 when the server does not send a length, which makes
            // bytesPerPercent non-positive and turns progress reporting off.
            long contentLength = httpWebResponse.ContentLength;
            long reportedPercent = 0L;
            // With a length of 1,000,000 bytes and totalPercent 5 this is 200,000, so after
            // 450,000 bytes read the reported step is 2; totalPercent 0 would throw a
            // DivideByZeroException.
            long bytesPerPercent = contentLength / totalPercent;
            // 10 MiB read buffer; each read copies its bytes into the memory stream, so memory use
            // grows with the full response size.
            byte[] buffer = new byte[10485760];
            MemoryStream memoryStream = new MemoryStream();
            int count = 0;
            long readBytes = 0L;
            while (true)
            {
                count = responseStream.Read(buffer, 0, buffer.Length);
                if (count == 0)
                {
                    break;
                }
                readBytes += count;
                memoryStream.Write(buffer, 0, count);
                if (bytesPerPercent <= 0)
                {
                    continue;
                }
                long percent = readBytes / bytesPerPercent;
                // A step is only reported when it changes, so several reads within the same
                // 200,000-byte band report once.
                if (percent > 0 && percent != reportedPercent)
                {
                    reportedPercent = percent;
                    DownloadTask_DownLoadProgressEvent(null, (int)percent);
                }
            }
            byte[] bytes = memoryStream.ToArray();
            // The body is decoded as UTF-8 in one piece only after the stream ends.
            string result = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            if (httpWebResponse != null)
            {
                httpWebResponse.Close();
            }
            if (httpWebRequest != null)
            {
                httpWebRequest.Abort();
            }
            responseStream.Close();
            memoryStream.Close();
            return result;
        }

        /// <summary>
        /// Imports newline-separated JSON records into the local database: first all records become
        /// SQL commands, then all commands run inside one transaction that is committed at the end.
        /// </summary>
        public async Task<bool> NewUpdateCompanyContact(string content, string updateTime)
        {
            bool result = true;
            bool isUpdate = false;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            try
            {
                // A split on '\n' leaves '\r' at the end of lines with Windows endings; lines that
                // are fully empty are skipped below. A null content throws here and the method
                // returns false.
                string[] lines = content.Split('\n');
                // A null connection makes BeginTransaction throw, which the outer catch turns into
                // a false result with nothing changed.
                SQLiteConnection connect = GetConnection(enterpriseCode);
                using (SQLiteTransaction transaction = connect.BeginTransaction())
                {
                    int initPercent = Global.LoadPercent;
                    // Each line is counted twice, once when parsed and once per executed command,
                    // spread over the percent left before 80. Example: start 5 with 7,500 lines
                    // gives 15,000 / 75 = 200 ticks per percent; under about 38 lines the divisor
                    // is 0 and no progress is sent; a start of 80 would divide by zero and end in
                    // the outer catch.
                    int divisionNum = lines.Length * 2 / (80 - initPercent);
                    int currentPercent = 0;
                    int progressNum = 0;
                    // Each statement carries its values as parameters; the virtual group helper
                    // gives its statements as text.
                    List<SQLiteCommand> operateList = new List<SQLiteCommand>();
                    string[] array = lines;
                    foreach (string text in array)
                    {
                        if (string.IsNullOrEmpty(text))
                        {
                            continue;
                        }
                        // Marks that at least one non-empty line was seen, which is needed before
                        // the update time is stored.
                        isUpdate = true;
                        if (divisionNum > 0)
                        {
                            // The post-increment uses the count before this tick, so the first
                            // line always gives step 0 and is not reported.
                            int num = progressNum++ / divisionNum;
                            if (num > 0 && num != currentPercent)
                            {
                                currentPercent = num;
                                DownloadTask_DownLoadProgressEvent(null, initPercent + num);
                            }
                        }
                        try
                        {
                            // Each line is one JSON object whose "type" picks the table and whose
                            // "op" is passed to the helper unchanged; a line that fails to parse
                            // is logged and skipped without stopping the rest.
                            JObject data = JObject.Parse(text);
                            string operate = "";
                            if (data["op"] != null)
                            {
                                operate = data["op"].ToString();
                            }
                            if (data["type"] != null)
                            {
                                // Type 1 is departments, 2 persons, 3 virtual groups, 4
                                // person-department links and 5 person-group links, as routed
                                // below; any other number adds nothing.
                                int type = int.Parse(data["type"].ToString());
                                switch (type)
                                {
                                    case 1:
                                        DepartmentHelper.HandleDepartmentInfo(data, operateList, operate);
                                        break;
                                    case 2:
                                        PersonHelper.HandlePersonInfo(data, operateList, operate);
                                        break;
                                    case 3:
                                        List<string> groupSql = new List<string>();
                                        VirtualGroupHelper.HandleVirtualGroupInfo(data, groupSql, operate);
                                        // These commands are created without a connection; the
                                        // execute loop below sets it before running each one.
                                        operateList.AddRange(groupSql.Select(it => new SQLiteCommand(it)));
                                        break;
                                    case 4:
                                        PersonDepartmentHelper.HandlePersonDepartmentInfo(data, operateList, operate);
                                        break;
                                    case 5:
                                        PersonVirtualGroupHelper.HandlePersonVirtualGroupInfo(data, operateList, operate);
                                        break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Global.Log.Error("解析通讯录数据到异常: " + ex.Message.ToString());
                        }
                    }
                    // Commands run in the order their lines appeared, so a record and a later
                    // record that depends on it are applied in file order.
                    foreach (SQLiteCommand item in operateList)
                    {
                        if (divisionNum > 0)
                        {
                            int num = progressNum++ / divisionNum;
                            if (num > 0 && num != currentPercent)
                            {
                                currentPercent = num;
                                DownloadTask_DownLoadProgressEvent(null, initPercent + num);
                            }
                        }
                        try
                        {
                            // Assigning the connection here also lets the text-built group
                            // commands run inside the open transaction.
                            item.Connection = connect;
                            item.ExecuteNonQuery();
                        }
                        catch (Exception ex2)
                        {
                            // A failing command is logged with its SQL text and skipped; the rest
                            // still run and the transaction is still committed with the commands
                            // that succeeded.
                            Global.Log.Error(item.CommandText);
                            Global.Log.Error("执行操作异常:" + ex2.Message.ToString());
                        }
                    }
                    transaction.Commit();
                }
            }
            catch (Exception ex3)
            {
                Global.Log.Error("更新本地库数据失败:" + ex3.Message.ToString());
                result = false;
            }
            sw.Stop();
            Global.Log.Info("更新通讯录数据库花费时间：" + sw.ElapsedMilliseconds + "ms");
            Trace.TraceInformation("Update contacts time:" + sw.ElapsedMilliseconds);
            // Set on success and on failure, so the next stage of loading continues from 80
            // percent either way.
            Global.LoadPercent = 80;
            // Nothing is recorded when the content had no non-empty lines or the import failed, so
            // the next request sends the same last update time again.
            if (isUpdate && result)
            {
                // An empty server time leaves the stored time unchanged even after a successful
                // import.
                if (!string.IsNullOrEmpty(updateTime))
                {
                    ConfigManager.LastCompanyContactUpdateTime = updateTime;
                }
                if (isGlobalUpdate)
                {
                    // A full update is only marked finished when no database creation step failed;
                    // otherwise isGlobalUpdate stays set and the stored version is not written.
                    if (!isCreateDbFailed)
                    {
                        isGlobalUpdate = false;
                        ConfigManager.SetUpdatedVersion("20");
                    }
                    Global.Log.Error(isCreateDbFailed ? "全量更新数据失败." : "全量更新数据成功.");
                }
            }
            return result;
        }

        /// <summary>
        /// Fills StarLevel and IsInterface on matching entries of persons in place from a server
        /// reply; nothing is returned and entries with no match are left unchanged.
        /// </summary>
        public void RequestUpdateExpertExtraInfo(string mobile, List<Person> persons)
        {
            string status = string.Empty;
            string token = Global.Ywtoken;
            try
            {
                string urlQueryGlobalOrigization = ECUrl.Invoke.UrlQueryGlobalOrigization;
                JObject request = new JObject();
                request.Add("token", token);
                request.Add("phone_no", ConfigManager.CurrentUserName);
                request.Add("user_id", mobile);
                string requestText = request.ToString();
                // The request body is the JSON text of token, phone_no (the logged-in user) and
                // user_id (the mobile passed in).
                string replyText = YwGetHttpResponse(urlQueryGlobalOrigization, requestText, false);
                JObject reply = JObject.Parse(replyText);
                if (reply["status"] != null)
                {
                    status = reply["status"].ToString();
                }
                // A reply without "status" leaves status empty, so int.Parse throws and the catch
                // logs it; any nonzero status leaves every person untouched.
                if (int.Parse(status) != 0)
                {
                    return;
                }
                if (reply["experts"] != null)
                {
                    // Each element is re-parsed from its text, so an element that is not a JSON
                    // object throws and ends processing of the remaining experts.
                    JArray jArray = JArray.Parse(reply["experts"].ToString());
                    for (int i = 0; i < jArray.Count; i++)
                    {
                        JObject expert = JObject.Parse(jArray[i].ToString());
                        Person person = null;
                        if (expert["PHONE_NO"] != null)
                        {
                            string phone = expert["PHONE_NO"].ToString();
                            // Matched by exact Mobile equality; a null persons list throws here
                            // and the catch logs it, and of several entries with the same mobile
                            // only the first is updated.
                            person = persons.FirstOrDefault((Person it) => it.Mobile == phone);
                        }
                        if (person != null)
                        {
                            if (expert["ICR"] != null)
                            {
                                // Values are copied as the text form of the JSON tokens, so a
                                // numeric ICR of 4 is stored as "4".
                                person.StarLevel = expert["ICR"].ToString();
                            }
                            if (expert["IS_DEPT_INTERFACE"] != null)
                            {
                                person.IsInterface = expert["IS_DEPT_INTERFACE"].ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("RequestExpertExtraInfo error,the reason is:" + ex.Message.ToString());
            }
        }
    }
}
