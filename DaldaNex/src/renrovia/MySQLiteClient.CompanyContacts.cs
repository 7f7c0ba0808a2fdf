/*
 * Keeps per-enterprise SQLite contact databases in step with the server and reads them back; it
 * also reads stored avatar paths and converts between two message shapes. Every contact method
 * first calls InitCompanyContactSQL, which empties the connection cache when
 * Global.IsReloadContact is set. It then takes the enterprise's connection from the
 * CompanyContactSQL Hashtable under its SyncRoot lock, opening one through InitSQL and caching it
 * when absent. AddCompanyContact writes a whole list and NewUpdateCompanyContact applies one JSON
 * change per line, each inside a single transaction on that connection, while company-level
 * changes go to the separate CompanyInfoSQL connection. Failures are logged and turned into false,
 * null or an empty string instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Threading.Tasks;

namespace DaldaNex
{
    /// <summary>
    /// 易信掌中云数据库访问类
    /// </summary>
    public partial class MySQLiteClient
    {
        #region CompanyContact Method
        /// <summary>
        /// 把企业联系人列表信息添加到企业数据库
        /// </summary>
        /// <param name="list">联系人列表</param>
        /// <param name="enterCode">企业编号</param>
        /// <returns></returns>
        public async Task<bool> AddCompanyContact(List<CompanyContact> list, string enterCode)
        {
            // Returns false when no connection can be had for enterCode, or when something outside
            // the per-row handling throws. Otherwise it returns true, even if some rows failed,
            // because each row's error is only logged.
            SQLiteConnection sql = null;

            try
            {
                InitCompanyContactSQL();

                // Lookup and insert run under one lock so two callers for the same enterCode
                // cannot each open a connection and both try to Add it, which Hashtable.Add would
                // reject as a duplicate key.
                lock (CompanyContactSQL.SyncRoot)
                {
                    if (CompanyContactSQL.ContainsKey(enterCode))
                    {
                        sql = CompanyContactSQL[enterCode] as SQLiteConnection;
                    }
                    else
                    {
                        // InitSQL may return null; then nothing is cached, and the next call for
                        // this code tries to open the database again.
                        sql = InitSQL(CompanyContactPath, enterCode, SQLType.CompanyContact);
                        if (sql != null) CompanyContactSQL.Add(enterCode, sql);
                    }
                }

                // A missing connection ends the call before any transaction is started.
                if (sql == null) return false;

                // All rows go into one transaction, so they are written in a single commit instead
                // of one per statement.
                SQLiteTransaction tran = sql.BeginTransaction();
                try
                {
                    // An empty list still begins and commits an empty transaction and returns
                    // true.
                    foreach (CompanyContact con in list)
                    {
                        try
                        {
                            // With replace into, a row that collides with an existing row on a
                            // unique or primary key makes SQLite delete the old row and insert
                            // this one, so sending a contact again overwrites it instead of
                            // failing.
                            SQLiteCommand cmd = new SQLiteCommand(sql);
                            cmd.CommandText = "replace  into CompanyContact(EnterCode,Name,NodeID,Mobile,DepTab,EnterID,Type,ParentID,Sex,Sequence,Email,Position,WPhone,FPhone)Values(@EnterCode,@Name,@NodeID,@Mobile,@DepTab,@EnterID,@Type,@ParentID,@Sex,@Sequence,@Email,@Position,@WPhone,@FPhone)";
                            // EnterCode comes from the method argument, not from the contact
                            // object, so every row is stored under the code of the database it is
                            // written to.
                            cmd.Parameters.Add(new SQLiteParameter("@Entercode", enterCode));
                            cmd.Parameters.Add(new SQLiteParameter("@Name", con.Name));
                            cmd.Parameters.Add(new SQLiteParameter("@NodeID", con.NodeID));
                            cmd.Parameters.Add(new SQLiteParameter("@Mobile", con.Mobile));

                            cmd.Parameters.Add(new SQLiteParameter("@DepTab", con.DepTab));
                            cmd.Parameters.Add(new SQLiteParameter("@EnterID", con.EnterID));
                            cmd.Parameters.Add(new SQLiteParameter("@Type", con.Type));
                            cmd.Parameters.Add(new SQLiteParameter("@ParentID", con.ParentID));
                            cmd.Parameters.Add(new SQLiteParameter("@Sex", con.Sex));
                            cmd.Parameters.Add(new SQLiteParameter("@Sequence", con.Sequence));
                            cmd.Parameters.Add(new SQLiteParameter("@Email", con.Email));
                            cmd.Parameters.Add(new SQLiteParameter("@Position", con.Position));
                            cmd.Parameters.Add(new SQLiteParameter("@WPhone", con.WPhone));
                            cmd.Parameters.Add(new SQLiteParameter("@FPhone", con.FPhone));

                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            // A failed row is logged with its NodeID and skipped; the loop goes on
                            // and the commit below keeps the rows that did succeed.
                            Global.Log.Error("insert Contact with contactid=" + con.NodeID + " into company " + enterCode + " failed,the reason is:" + ex.Message.ToString());
                        }
                    }
                    tran.Commit();
                    return true;
                }
                finally
                {
                    // Disposing a transaction that was never committed rolls it back, so an
                    // exception escaping the loop or the commit leaves none of this call's rows
                    // written.
                    if (tran != null) tran.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Errors reaching here, such as a failure to start the transaction, are logged at
                // Info level and reported as false.
                Global.Log.Info("insert into company " + enterCode + " failed,the reason is:" + ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// 根据line更新企业联系人信息
        /// </summary>
        /// <param name="lines">更改联系人的字符串信息</param>
        /// <param name="enterCode">企业编号</param>
        /// <returns></returns>
        public async Task<bool> NewUpdateCompanyContact(string[] lines, string enterCode)
        {
            // Each entry of lines is one JSON object describing a single change. The type key
            // picks a company-level change (0) or a contact change (any other value), and op picks
            // add (a), delete (d) or modify (m). Returns true once the transaction commits, even
            // when some lines were skipped.
            SQLiteConnection sql = null;

            try
            {
                InitCompanyContactSQL();

                lock (CompanyContactSQL.SyncRoot)
                {
                    if (CompanyContactSQL.ContainsKey(enterCode))
                    {
                        sql = CompanyContactSQL[enterCode] as SQLiteConnection;
                    }
                    else
                    {
                        sql = InitSQL(CompanyContactPath, enterCode, SQLType.CompanyContact);
                        if (sql != null) CompanyContactSQL.Add(enterCode, sql);
                    }
                }

                // Without a connection the call returns false before any line is read, so no
                // progress is reported.
                if (sql == null) return false;

                // Progress is spread over fewer than 60 points above Global.LoadPercent. Step is
                // lines.Length/60 plus one, so index/step always stays below 60. For 600 lines
                // step is 11 and the last line gives 54. For 120 lines step is 3 and the top is
                // 40. With fewer than 60 lines step is 0 and no progress is reported.
                int step = lines.Length / 60;
                if (step > 0) step += 1;
                int index = 0;

                // Contact changes made through sql share this transaction. Company-level changes
                // use CompanyInfoSQL and take effect outside it.
                SQLiteTransaction tran = sql.BeginTransaction();
                try
                {
                    //解析Json字符串
                    foreach (String line in lines)
                    {
                        // index is counted before the empty-line check, so blank entries still
                        // move progress forward.
                        index = index + 1;
                        if (step > 0)
                        {
                            int percent = index / step;
                            // Nothing is raised until index reaches step. With step 11 the first
                            // report comes at the eleventh line as LoadPercent plus 1, and a new
                            // value follows every eleven lines.
                            if (percent > 0) Global.OnProgressed(Global.LoadPercent + percent);
                        }
                        // Null or empty entries are skipped without parsing.
                        if (String.IsNullOrEmpty(line)) continue;

                        //解析JSON数据
                        CompanyContact con = new CompanyContact();
                        // operate stays empty when the line has no op; then no branch below
                        // matches and the line changes nothing.
                        String operate = "";
                        try
                        {
                            // Keys are read in order and later ones overwrite earlier ones. Name
                            // comes from enter_name, then deptname, then name; NodeID from deptid,
                            // then empid; Sequence from deptseq, then empseq. A line that carries
                            // both department and employee keys keeps the employee values.
                            JObject jsonObject = JObject.Parse(line);

                            // A type or sex that is not an integer makes int.Parse throw, and the
                            // catch below logs it and drops the whole line. A line without type
                            // keeps whatever Type a new CompanyContact starts with.
                            if (jsonObject["type"] != null) con.Type = int.Parse(jsonObject["type"].ToString());
                            if (jsonObject["enter_code"] != null) con.EnterCode = jsonObject["enter_code"].ToString();
                            if (jsonObject["enter_name"] != null) con.Name = jsonObject["enter_name"].ToString();
                            if (jsonObject["op"] != null) operate = jsonObject["op"].ToString();

                            if (jsonObject["deptid"] != null) con.NodeID = jsonObject["deptid"].ToString();
                            if (jsonObject["deptab"] != null) con.DepTab = jsonObject["deptab"].ToString();
                            if (jsonObject["deptname"] != null) con.Name = jsonObject["deptname"].ToString();
                            if (jsonObject["parentid"] != null) con.ParentID = jsonObject["parentid"].ToString();
                            if (jsonObject["deptseq"] != null) con.Sequence = jsonObject["deptseq"].ToString();

                            if (jsonObject["empid"] != null) con.NodeID = jsonObject["empid"].ToString();
                            if (jsonObject["name"] != null) con.Name = jsonObject["name"].ToString();
                            if (jsonObject["sex"] != null) con.Sex = int.Parse(jsonObject["sex"].ToString());
                            if (jsonObject["position"] != null) con.Position = jsonObject["position"].ToString();
                            if (jsonObject["enterid"] != null) con.EnterID = jsonObject["enterid"].ToString();

                            // mobile holds up to three numbers joined by '|'. "a|b|c" gives Mobile
                            // a, WPhone b and FPhone c; "a" alone sets only Mobile; any parts
                            // after the third are ignored.
                            if (jsonObject["mobile"] != null)
                            {
                                String mobile = jsonObject["mobile"].ToString();
                                string[] mobileArr = mobile.Split('|');
                                con.Mobile = mobileArr[0];
                                if (mobileArr.Count() > 1) con.WPhone = mobileArr[1];
                                if (mobileArr.Count() > 2) con.FPhone = mobileArr[2];
                            }
                            if (jsonObject["email"] != null) con.Email = jsonObject["email"].ToString();
                            if (jsonObject["empseq"] != null) con.Sequence = jsonObject["empseq"].ToString();

                        }
                        catch (Exception ex)
                        {
                            Global.Log.Error("parse addressbook exceptioned,the reason is:" + ex.Message.ToString());
                            // A line that fails to parse is dropped entirely; nothing from it
                            // reaches either database.
                            continue;
                        }
                        //更新企业组织信息

                        //与企业本身相关
                        if (con.Type == 0)
                        {
                            // Only the line's enter_code and the final Name left by the overrides
                            // above are used for company changes.
                            CompanyInfo info = new CompanyInfo();
                            info.EnterCode = con.EnterCode;
                            info.EnterName = con.Name;

                            //企业添加
                            if (operate == "a")
                            {
                                try
                                {
                                    // Without a CompanyInfoSQL connection the line is skipped, so
                                    // company-level changes depend on that connection being open.
                                    if (CompanyInfoSQL == null) continue;
                                    SQLiteCommand cmd = new SQLiteCommand(CompanyInfoSQL);

                                    cmd.CommandText = "select * from CompanyInfo where EnterCode=@EnterCode;";
                                    cmd.Parameters.Add(new SQLiteParameter("@EnterCode", info.EnterCode));
                                    SQLiteDataReader reader = cmd.ExecuteReader();
                                    // An existing row for this EnterCode means the add is skipped,
                                    // and the stored name is left as it was.
                                    if (reader.Read())
                                    {
                                        continue;
                                    }

                                    SQLiteCommand cmd1 = new SQLiteCommand(CompanyInfoSQL);
                                    cmd1.CommandText = "Insert into CompanyInfo(EnterCode,EnterName) values(@EnterCode,@EnterName);";
                                    cmd1.Parameters.Add(new SQLiteParameter("@EnterCode", info.EnterCode));
                                    cmd1.Parameters.Add(new SQLiteParameter("@EnterName", info.EnterName));
                                    cmd1.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    Global.Log.Error("insert company info failed,the reason is:" + ex.Message.ToString());
                                    continue;
                                }
                            }
                            //企业删除
                            else if (operate =="d")
                            {
                                try
                                {
                                    // The row delete comes first; if it is skipped or throws,
                                    // continue also skips the file removal below.
                                    if (CompanyInfoSQL == null) continue;

                                    SQLiteCommand cmd = new SQLiteCommand(CompanyInfoSQL);
                                    cmd.CommandText = "Delete from CompanyInfo where EnterCode=@EnterCode;";
                                    cmd.Parameters.Add(new SQLiteParameter("@EnterCode", info.EnterCode));
                                    cmd.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    Global.Log.Error("delete company " + info.EnterCode + " failed,the reason is:" + ex.Message.ToString());
                                    continue;
                                }

                                //删除文件
                                if (IsPlainFileName(info.EnterCode))
                                {
                                    // Only a plain file name is joined to the folder, so a code
                                    // holding separators or other invalid characters cannot point
                                    // the delete outside CompanyContactPath. The company's cached
                                    // connection, unless it is the one holding this transaction,
                                    // is closed and dropped first. A failed delete is logged and
                                    // the remaining lines are still processed.
                                    lock (CompanyContactSQL.SyncRoot)
                                    {
                                        // The Hashtable indexer gives null for a code with no
                                        // cached connection, so an uncached company goes straight
                                        // to the file delete.
                                        SQLiteConnection cached = CompanyContactSQL[info.EnterCode] as SQLiteConnection;
                                        // When the code is the one this call works on, the cached
                                        // connection is this call's own and is left open so the
                                        // transaction can still commit.
                                        if (cached != null && !Object.ReferenceEquals(cached, sql))
                                        {
                                            CompanyContactSQL.Remove(info.EnterCode);
                                            cached.Close();
                                            cached.Dispose();
                                        }
                                    }
                                    // The path is the folder, a backslash, the code and .db3; for
                                    // code E01 that is CompanyContactPath\E01.db3.
                                    string path = CompanyContactPath + "\\" + info.EnterCode + ".db3";
                                    try
                                    {
                                        // A file that does not exist is not treated as an error.
                                        // An exception from File.Delete is logged and processing
                                        // moves to the next line.
                                        if (File.Exists(path)) File.Delete(path);
                                    }
                                    catch (Exception ex)
                                    {
                                        Global.Log.Error("delete company file " + info.EnterCode + " failed,the reason is:" + ex.Message.ToString());
                                    }
                                }
                            }
                            //企业修改
                            else if (operate =="m")
                            {
                                try
                                {
                                    // As with add and delete, a missing CompanyInfoSQL skips the
                                    // line.
                                    if (CompanyInfoSQL == null) continue;

                                    SQLiteCommand cmd = new SQLiteCommand(CompanyInfoSQL);
                                    cmd.CommandText = "Update CompanyInfo Set EnterName=@EnterName where EnterCode=@EnterCode;";
                                    cmd.Parameters.Add(new SQLiteParameter("@EnterCode", info.EnterCode));
                                    cmd.Parameters.Add(new SQLiteParameter("@EnterName", info.EnterName));
                                    cmd.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    // Unlike add and delete there is no continue here. Nothing
                                    // follows in the loop body, so the effect is the same.
                                    Global.Log.Error("update company " + info.EnterCode + " failed,the reason is:" + ex.Message.ToString());
                                }
                            }
                        }
                        //与联系人相关
                        else
                        {
                            //添加
                            if (operate == "a")
                            {
                                try
                                {
                                    SQLiteCommand cmd = new SQLiteCommand(sql);
                                    // Same replace into as AddCompanyContact, so re-adding an
                                    // existing contact overwrites it when the rows collide on a
                                    // unique key.
                                    cmd.CommandText = "replace  into CompanyContact(EnterCode,Name,NodeID,Mobile,DepTab,EnterID,Type,ParentID,Sex,Sequence,Email,Position,WPhone,FPhone)Values(@EnterCode,@Name,@NodeID,@Mobile,@DepTab,@EnterID,@Type,@ParentID,@Sex,@Sequence,@Email,@Position,@WPhone,@FPhone)";
                                    // Add stores the method's enterCode, not the enter_code read
                                    // from the line.
                                    cmd.Parameters.Add(new SQLiteParameter("@Entercode", enterCode));
                                    cmd.Parameters.Add(new SQLiteParameter("@Name", con.Name));
                                    cmd.Parameters.Add(new SQLiteParameter("@NodeID", con.NodeID));
                                    cmd.Parameters.Add(new SQLiteParameter("@Mobile", con.Mobile));

                                    cmd.Parameters.Add(new SQLiteParameter("@DepTab", con.DepTab));
                                    cmd.Parameters.Add(new SQLiteParameter("@EnterID", con.EnterID));
                                    cmd.Parameters.Add(new SQLiteParameter("@Type", con.Type));
                                    cmd.Parameters.Add(new SQLiteParameter("@ParentID", con.ParentID));
                                    cmd.Parameters.Add(new SQLiteParameter("@Sex", con.Sex));
                                    cmd.Parameters.Add(new SQLiteParameter("@Sequence", con.Sequence));
                                    cmd.Parameters.Add(new SQLiteParameter("@Email", con.Email));
                                    cmd.Parameters.Add(new SQLiteParameter("@Position", con.Position));
                                    cmd.Parameters.Add(new SQLiteParameter("@WPhone", con.WPhone));
                                    cmd.Parameters.Add(new SQLiteParameter("@FPhone", con.FPhone));

                                    cmd.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    // A failed add is logged and the loop moves on; the rest of
                                    // the transaction still commits.
                                    Global.Log.Error("insert Contact with contactid=" + con.NodeID + " into company " + enterCode + " failed,the reason is:" + ex.Message.ToString());
                                }
                            }
                            //删除
                            else if (operate == "d")
                            {
                                try
                                {
                                    SQLiteCommand cmd = new SQLiteCommand(sql);
                                    // A row is removed only when EnterCode, NodeID and Type all
                                    // match. EnterCode here is the line's enter_code, so the
                                    // delete finds a row only when that value equals the code the
                                    // row was stored with.
                                    cmd.CommandText = "delete from CompanyContact where EnterCode=@Entercode and NodeID=@NodeID and Type=@Type;";
                                    cmd.Parameters.Add(new SQLiteParameter("@Type", con.Type));
                                    cmd.Parameters.Add(new SQLiteParameter("@Entercode", con.EnterCode));
                                    cmd.Parameters.Add(new SQLiteParameter("@NodeID", con.NodeID));
                                    cmd.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    Global.Log.Error("delete company contact with id " + con.ID + " and type " + con.Type.ToString() + " in company " + enterCode + " failed,the reason is:" + ex.Message.ToString());
                                }
                            }
                            //更改
                            else if (operate == "m")
                            {
                                try
                                {
                                    SQLiteCommand cmd = new SQLiteCommand(sql);
                                    // Every listed column is overwritten, so a key missing from
                                    // the line writes whatever a new CompanyContact holds for it,
                                    // not the stored value. Rows are matched on the line's
                                    // enter_code, NodeID and Type, the same as for delete.
                                    cmd.CommandText = "update CompanyContact set  Name=@Name,DepTab=@DepTab,Type=@Type,EnterID=@EnterID,Mobile=@Mobile,ParentID=@ParentID,Sequence=@Sequence,Sex=@Sex,Email=@Email,Position=@Position,WPhone=@WPhone,FPhone=@FPhone where EnterCode=@Entercode and NodeID=@NodeID and Type=@Type;";
                                    cmd.Parameters.Add(new SQLiteParameter("@Name", con.Name));
                                    cmd.Parameters.Add(new SQLiteParameter("@DepTab", con.DepTab));
                                    cmd.Parameters.Add(new SQLiteParameter("@Type", con.Type));
                                    cmd.Parameters.Add(new SQLiteParameter("@EnterID", con.EnterID));
                                    cmd.Parameters.Add(new SQLiteParameter("@Mobile", con.Mobile));
                                    cmd.Parameters.Add(new SQLiteParameter("@ParentID", con.ParentID));
                                    cmd.Parameters.Add(new SQLiteParameter("@Sequence", con.Sequence));
                                    cmd.Parameters.Add(new SQLiteParameter("@Sex", con.Sex));
                                    cmd.Parameters.Add(new SQLiteParameter("@Email", con.Email));
                                    cmd.Parameters.Add(new SQLiteParameter("@Position", con.Position));
                                    cmd.Parameters.Add(new SQLiteParameter("@WPhone", con.WPhone));
                                    cmd.Parameters.Add(new SQLiteParameter("@FPhone", con.FPhone));
                                    cmd.Parameters.Add(new SQLiteParameter("@Entercode", con.EnterCode));
                                    cmd.Parameters.Add(new SQLiteParameter("@NodeID", con.NodeID));

                                    // A statement that matches no row changes nothing and raises
                                    // no error.
                                    cmd.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    Global.Log.Error("update contact with id " + con.NodeID + " and type=" + con.Type + " in company " + con.EnterCode + "failed, the reason is:" + ex.Message.ToString());
                                }
                            }
                        }
                    }
                    // Contact changes are committed together here; CompanyInfo changes were
                    // already applied on their own connection.
                    tran.Commit();
                    return true;
                }
                finally
                {
                    if (tran != null) tran.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Errors outside the per-line handling, such as a failure to start the
                // transaction, are logged at Info level and reported as false.
                Global.Log.Info("insert into company " + enterCode + " failed,the reason is:" + ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// 获取企业联系人列表信息
        /// </summary>
        /// <param name="enterCode">企业编码</param>
        /// <param name="nodeId">节点编号</param>
        /// <returns>联系人集合</returns>
        public List<CompanyContact> GetCompanyContactList(String enterCode, string nodeId)
        {
            // Returns null when no connection is available or the query fails, and an empty list
            // when no row matches.
            List<CompanyContact> list = new List<CompanyContact>();

            try
            {
                SQLiteConnection sql = null;

                InitCompanyContactSQL();
                lock (CompanyContactSQL.SyncRoot)
                {
                    if (CompanyContactSQL.ContainsKey(enterCode))
                    {
                        sql = CompanyContactSQL[enterCode] as SQLiteConnection;
                    }
                    else
                    {
                        sql = InitSQL(CompanyContactPath, enterCode, SQLType.CompanyContact);
                        if (sql != null) CompanyContactSQL.Add(enterCode, sql);
                    }
                }

                if (sql == null) return null;

                SQLiteCommand cmd = new SQLiteCommand(sql);

                // Matches rows up to three levels below nodeId: its children, their children, and
                // the level after that. For a parentId chain D1, D2, D3, E4, E5, a call for D1
                // returns D2, D3 and E4 but not E5. Rows come sorted by Type with no further
                // order.
                cmd.CommandText = "select * from companycontact where parentid = @NodeID or parentId in (select nodeId from companycontact where parentId =@NodeID) or parentId in (select nodeId from companycontact where parentid in (select nodeId from companycontact where parentId =@NodeID)) order by Type ";

                cmd.Parameters.Add(new SQLiteParameter("@NodeID", nodeId));
                SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    CompanyContact con = new CompanyContact();
                    // Columns are read by position, so this relies on the table order ID,
                    // EnterCode, Name, NodeID, Mobile, DepTab, EnterID, Type, ParentID, Sex,
                    // Sequence, Email, Position, WPhone, FPhone. A NULL in a string column makes
                    // GetString throw, and the call then returns null.
                    con.ID = reader.GetInt32(0);
                    con.EnterCode = reader.GetString(1);
                    con.Name = reader.GetString(2);
                    con.NodeID = reader.GetString(3);
                    con.Mobile = reader.GetString(4);
                    con.DepTab = reader.GetString(5);
                    con.EnterID = reader.GetString(6);
                    con.Type = reader.GetInt32(7);
                    con.ParentID = reader.GetString(8);
                    con.Sex = reader.GetInt32(9);
                    con.Sequence = reader.GetString(10);
                    con.Email = reader.GetString(11);
                    con.Position = reader.GetString(12);
                    con.WPhone = reader.GetString(13);
                    con.FPhone = reader.GetString(14);
                    list.Add(con);
                }
                return list;
            }
            catch (Exception ex)
            {
                Global.Log.Error("query id " + nodeId + " company ID" + enterCode + " failed,the reason is:" + ex.Message.ToString());
                // Rows already read before the failure are thrown away with the list.
                list = null;
            }
            return list;
        }

        /// <summary>
        /// True for a non-empty name that contains none of the platform's invalid file-name
        /// characters, which include '/' and, on Windows, the backslash. "E01" passes, while "a\b"
        /// and "" do not.
        /// </summary>
        private static bool IsPlainFileName(string name)
        {
            return !String.IsNullOrEmpty(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>
        /// When Global.IsReloadContact is set, swaps in an empty cache and clears the flag, so each
        /// enterprise's connection is opened again through InitSQL on its next use. Each contact
        /// method calls this before taking the lock.
        /// </summary>
        private void InitCompanyContactSQL()
        {
            //判断是否刷新企业联系人
            if (Global.IsReloadContact)
            {
                CompanyContactSQL = new Hashtable();
                Global.IsReloadContact = false;
            }
        }

        #endregion

        #region Avater Method
        /// <summary>
        /// 根据账号获取头像路径
        /// </summary>
        /// <param name="account">账号</param>
        /// <returns></returns>
        public string GetAvater(String account)
        {
            // Returns the path column of the first row for account. When there is no avatar
            // connection, no row or an error, it returns an empty string.
            String path = "";
            try
            {
                if (avaterSQL == null) return string.Empty;

                SQLiteCommand cmd = new SQLiteCommand(avaterSQL);

                cmd.CommandText = "select * from AvaterInfo where Account=@Account;";

                cmd.Parameters.Add(new SQLiteParameter("@Account", account));
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    // The path is read by position as the third column; the table is taken to hold
                    // ID, Account and Path in that order.
                    path = reader.GetString(2);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query avater path of " + account + " failed,the reason is:" + ex.Message.ToString());
                path = string.Empty;
            }
            return path;
        }

        /// <summary>
        /// 获取存储的头像列表
        /// </summary>
        /// <returns></returns>
        public List<AvaterInfo> GetAvaterList()
        {
            // Returns null when avaterSQL is missing or the query fails, and an empty list when
            // the table has no rows.
            List<AvaterInfo> list = null;
            try
            {
                if (avaterSQL == null) return null;

                SQLiteCommand cmd = new SQLiteCommand(avaterSQL);
                cmd.CommandText = "select * from AvaterInfo";

                SQLiteDataReader reader = cmd.ExecuteReader();
                list = new List<AvaterInfo>();
                while (reader.Read())
                {
                    AvaterInfo info = new AvaterInfo();
                    // Columns are read by position as ID, Account and Path, the same layout
                    // GetAvater reads from.
                    info.ID = reader.GetInt32(0);
                    info.Account = reader.GetString(1);
                    info.Path = reader.GetString(2);
                    list.Add(info);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query avater path of All failed,the reason is:" + ex.Message.ToString());
                list = null;
            }
            return list;
        }

        #endregion
        /// <summary>
        /// Copies a MessageData into a MessageRecord field by field, storing MessageType, Status
        /// and Direction as their int values. ConvertToMessageData below maps the same fields back.
        /// </summary>
        private MessageRecord ConvertToMessageRecord(MessageData data)
        {
            return new MessageRecord
            {
                UID = data.ID,
                Type = (int)data.MessageType,
                SendTime = data.SenderTime,
                SendStatus = (int)data.Status,
                SendStatusDesc = data.StatusDescribe,
                SendAccount = data.SendAccount,
                MemberAccount = data.MemberAccount,
                Message = data.MessageContent,
                Direction = (int)data.Direction,
                SendName = data.SenderName,
                DeviceType = data.DeviceType,
                EnterCode = data.EnterCode,
                HasRead = data.HasRead,
                ToAccount = data.ToAccount,
                QuestionId = data.QuestionId,
            };
        }

        /// <summary>
        /// Mirror of ConvertToMessageRecord: the stored ints are cast back to MessageData's nested
        /// enum types. C# does not check such casts, so an int with no named member still becomes
        /// that enum value instead of failing.
        /// </summary>
        private MessageData ConvertToMessageData(MessageRecord record)
        {
            return new MessageData
            {
                Direction = (MessageData.SendDirection)record.Direction,
                ID = record.UID,
                MessageContent = record.Message,
                MessageType = (MessageData.ClientMessageType)record.Type,
                SenderName = record.SendName,
                SendAccount = record.SendAccount,
                MemberAccount = record.MemberAccount,
                SenderTime = record.SendTime,
                Status = (MessageData.SendStatus)record.SendStatus,
                StatusDescribe = record.SendStatusDesc,
                DeviceType = record.DeviceType,
                EnterCode = record.EnterCode,
                HasRead = record.HasRead,
                QuestionId=record.QuestionId,
                ToAccount = record.ToAccount,
            };
        }
    }
}
