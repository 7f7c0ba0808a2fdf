/*
 * Async wrappers for SQLite reads and writes on two kinds of data: per-account message history,
 * and message-center records. Per-account history connections are cached in HistorySQL under the
 * key "yw" + account. Each is created on first use through YwInitSQL and cached only when it is
 * non-null. The message-center methods share two single connections, YwMessageCenterSQL and
 * HistoryMessageCenterSQL, which are also created on first use. Only QueryMessageRecordAsync
 * awaits anything (an address-book lookup), so the other methods run synchronously and return
 * completed tasks. Failures are logged through Global.Log and come back as false, null, or an
 * empty or partial list, never as exceptions.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using DaldaNex.Database;
using DaldaNex.BaseClass;
namespace DaldaNex
{
    /// <summary>
    /// SQLite数据库客户端
    /// </summary>
    public partial class MySQLiteClient
    {
        /// <summary>
        /// 更新历史记录的状态
        /// </summary>
        /// <param name="account">用户长号</param>
        /// <param name="status">状态</param>
        /// <param name="desc">描述</param>
        /// <param name="time">创建时间</param>
        public async Task<bool> UpdateMessageRecordAsync(string account, int status, string desc, string time)
        {
            SQLiteConnection sql_con = null;
            string name = "yw" + account; //基础的名称
            try
            {
                // The lock makes the lookup and the Add a single step, so two callers for the same
                // account cannot both create a connection. Without it, the second Add would throw
                // on the duplicate key.
                lock (HistorySQL)
                {
                    if (HistorySQL.ContainsKey(name))
                    {
                        sql_con = HistorySQL[name] as SQLiteConnection;
                    }
                    else
                    {
                        // A null result is not cached, so the next call for this account tries
                        // YwInitSQL again.
                        sql_con = YwInitSQL(HistoryPath, name, SQLType.History);
                        if (sql_con != null)
                        {
                            HistorySQL.Add(name, sql_con);
                        }

                    }
                }
                // Returns false without logging when no connection could be opened.
                if (sql_con == null)
                {
                    return false;
                }

                SQLiteCommand cmd = new SQLiteCommand(sql_con);
                cmd.CommandText = "update MessageRecord set ";
                // Only rows sent strictly before the given time and with Direction below 2 are
                // changed; a row stamped exactly at that time is left alone. The time is bound as
                // a string, so the comparison uses the column's stored values as SQLite orders
                // them.
                cmd.CommandText += "SendStatus=@SendStatus,SendStatusDesc=@SendStatusDesc where SendTime<@SendTime and Direction<2;";
                cmd.Parameters.Add(new SQLiteParameter("@SendStatus", status));
                cmd.Parameters.Add(new SQLiteParameter("@SendStatusDesc", desc));
                cmd.Parameters.Add(new SQLiteParameter("@SendTime", time));


                // The affected-row count is ignored, so the method returns true even when no rows
                // matched.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Global.Log.Error("update message record failed,the reason is:" + ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 查询消息记录是否存在
        /// </summary>
        /// <param name="account">用户长号</param>
        /// <param name="id">消息id</param>
        public async Task<bool> ExistMessageRecordAsync(string account, string id)
        {
            bool exist = false;
            SQLiteConnection sql_con = null;
            string name = "yw" + account; //基础的名称
            try
            {
                lock (HistorySQL)
                {
                    if (HistorySQL.ContainsKey(name))
                    {
                        sql_con = HistorySQL[name] as SQLiteConnection;
                    }
                    else
                    {
                        sql_con = YwInitSQL(HistoryPath, name, SQLType.History);
                        // Any exception from Add is swallowed here, and the connection just
                        // obtained is still used for the query below.
                        try
                        {
                            if (sql_con != null)
                            {
                                HistorySQL.Add(name, sql_con);
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                if (sql_con == null)
                {
                    return false;
                }

                SQLiteCommand cmd = new SQLiteCommand(sql_con);
                cmd.CommandText = "select * from MessageRecord where UID=@UID;";
                cmd.Parameters.Add(new SQLiteParameter("@UID", id));
                // Only the first row is checked, so any number of rows with the same UID gives the
                // same true.
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    exist = true;
                }
            }
            catch (Exception ex)
            {
                // A query failure reads as "not found", which callers cannot tell apart from a
                // real absence.
                exist = false;
                Global.Log.Error("query MessageRecord is existed failed ,the reason is:" + ex.Message.ToString());
            }
            return exist;
        }

        /// <summary>
        /// 删除某个账号的消息记录
        /// </summary>
        /// <param name="account">用户长号</param>
        public async Task<bool> DeleteMessageRecordAsync(string account)
        {

            SQLiteConnection sql_con = null;
            string name = "yw" + account; //基础的名称
            try
            {
                lock (HistorySQL)
                {
                    if (HistorySQL.ContainsKey(name))
                    {
                        sql_con = HistorySQL[name] as SQLiteConnection;
                    }
                    else
                    {
                        sql_con = YwInitSQL(HistoryPath, name, SQLType.History);
                        if (sql_con != null)
                        {
                            HistorySQL.Add(name, sql_con);
                        }

                    }
                }
                if (sql_con == null)
                {
                    return false;
                }
                SQLiteCommand cmd = new SQLiteCommand(sql_con);
                // With no where clause, every row of MessageRecord in this account's database is
                // removed. The table and the cached connection stay in place.
                cmd.CommandText = "delete from MessageRecord;";
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Global.Log.Error("delete message record of " + account + " failed, the reason is:" + ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 查询消息记录
        /// </summary>
        /// <param name="start">开始位置</param>
        /// <param name="offset">偏移</param>
        public async Task<List<MessageData>> QueryMessageRecordAsync(string account, int start, int offset)
        {
            List<MessageData> MessageDatas = new List<MessageData>();
            SQLiteConnection sql_con = null;
            string name = "yw" + account; //基础的名称
            try
            {
                if (HistorySQL.ContainsKey(name))
                {
                    sql_con = HistorySQL[name] as SQLiteConnection;
                }
                else
                {
                    sql_con = YwInitSQL(HistoryPath, name, SQLType.History);
                    if (sql_con != null)
                    {
                        HistorySQL.Add(name, sql_con);
                    }

                }
                if (sql_con == null)
                {
                    // Returns null when no connection can be opened, but an empty or partial list
                    // when a query error occurs, so callers must handle both.
                    return null;
                }
                SQLiteCommand cmd = new SQLiteCommand(sql_con);
                // SQLite's "limit a,b" skips a rows and returns at most b. Here start is the skip
                // and offset is the row count. For example, start=20 and offset=10 yields the 21st
                // to 30th newest messages. Both values are integers concatenated into the SQL
                // text.
                cmd.CommandText = "select * from MessageRecord  order by SendTime Desc limit " + start.ToString() + "," + offset.ToString() + ";";
                SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        MessageRecord record = new MessageRecord();
                        // Columns are read by position 0 to 14, so the table's column order must
                        // match these indexes exactly.
                        record.ID = reader.GetInt32(0);
                        record.UID = reader.GetString(1);
                        record.SendAccount = reader.GetString(2);
                        record.MemberAccount = reader.GetString(3);
                        record.SendName = reader.GetString(4);
                        record.Message = reader.GetString(5);
                        record.SendStatus = reader.GetInt32(6);
                        record.SendStatusDesc = reader.GetString(7);
                        record.SendTime = reader.GetString(8);
                        record.DeviceType = reader.GetString(9);
                        record.Direction = reader.GetInt32(10);
                        record.Type = reader.GetInt32(11);
                        record.HasRead = reader.GetInt32(12);
                        record.EnterCode = reader.GetString(13);
                        record.QuestionId = reader.GetString(14);
                        // ToAccount comes from the method argument, not from a stored column.
                        record.ToAccount = account;
                        // When the stored sender name equals the member account, that value is
                        // used as a mobile number for an address-book lookup. If the first
                        // matching person has a department, the name becomes
                        // "<DepartName>_<Name>"; otherwise the original value is kept.
                        if (record.SendName == record.MemberAccount)
                        {
                            string sendName = record.SendName;
                            List<DaldaNex.Database.Person> persons = await DaldaNex.BaseClass.AddressbookManager.Call.QueryPersonsByMobile(sendName);
                            // An exception anywhere in this row's handling, including from the
                            // lookup result, is caught by the inner catch and drops only this row.
                            Person person = persons.FirstOrDefault();
                            if (person != null && !string.IsNullOrEmpty(person.DepartName))
                            {
                                sendName = person.DepartName + "_" + person.Name;
                            }
                            record.SendName = sendName;
                        }


                        // Rows arrive newest first, and inserting each at index 0 reverses them,
                        // so the page is returned oldest first. For example, rows t3, t2, t1
                        // become the list t1, t2, t3.
                        MessageDatas.Insert(0, ConvertToYwMessageData(record));
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                // An outer failure returns whatever rows were converted before it happened.
                Global.Log.Error("query message record failed,the reason is:" + ex.Message.ToString());
            }
            return MessageDatas;
        }



        /// <summary>
        /// 删除建议中心记录
        /// </summary>
        /// <param name="questionid">问题id</param>
        public async Task<bool> YwDeleteMessageCenterRecordAsync(string questionid)
        {
            try
            {
                // The shared connection is opened on first use. If YwInitSQL returns null, the
                // field stays null, the command below has no connection, and execution fails into
                // the catch, which returns false. The next call then tries again.
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", SQLType.YwMessageCenter);
                }
                SQLiteCommand cmd = new SQLiteCommand(YwMessageCenterSQL);
                // Removes every row with this QuestionId. Zero matching rows still counts as
                // success.
                cmd.CommandText = "delete  from  MessageCenterRecord where QuestionId=@QuestionId;";
                cmd.Parameters.Add(new SQLiteParameter("@QuestionId", questionid));
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Global.Log.Error("YwDeleteMessageCenterRecord failed,the reason is:" + ex.Message.ToString());
                return false;
            }
            return true;
        }
        /// <summary>
        /// 更新YW的建议中心
        /// </summary>
        /// <param name="record">建议中心记录</param>
        public async Task<bool> YwUpdateMessageCenterRecordAsync(MessageCenterRecord record)
        {
            try
            {
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", SQLType.YwMessageCenter);
                }
                SQLiteCommand cmd = new SQLiteCommand(YwMessageCenterSQL);
                // "replace into" makes SQLite delete any existing row that conflicts on a unique
                // or primary key and then insert this one. If the table has no such key, it
                // behaves like a plain insert.
                cmd.CommandText = "replace into MessageCenterRecord(Account,Type,Name,lastMessage,lastTime,EnterCode,UnReadCount,QuestionId,QuestionState,QuestionNo,QuestionCname,QuestionSid,QuestionSname,QuestionOperator,QuestionOptime, CuiDan,HongDan,ChuanYue,JiaJi,DisplayName ) Values(@Account,@Type,@Name,@lastMessage,@lastTime,@EnterCode,@UnReadCount,@QuestionId,@QuestionState,@QuestionNo,@QuestionCname,@QuestionSid,@QuestionSname,@QuestionOperator,@QuestionOptime, @CuiDan,@HongDan,@ChuanYue,@JiaJi,@DisplayName);";
                cmd.Parameters.Add(new SQLiteParameter("@Account", record.Account));
                cmd.Parameters.Add(new SQLiteParameter("@Type", record.AccountType));
                cmd.Parameters.Add(new SQLiteParameter("@Name", record.Name));
                cmd.Parameters.Add(new SQLiteParameter("@lastMessage", record.LastMessage));
                // CreateTime is stored in the lastTime column. QueryMessageCenterRecordAsync reads
                // that column back into CreateTime at position 5.
                cmd.Parameters.Add(new SQLiteParameter("@lastTime", record.CreateTime));
                cmd.Parameters.Add(new SQLiteParameter("@EnterCode", record.EnterCode));
                cmd.Parameters.Add(new SQLiteParameter("@UnReadCount", record.UnReadCount));
                cmd.Parameters.Add(new SQLiteParameter("@QuestionId", record.QuestionId));
                cmd.Parameters.Add(new SQLiteParameter("@QuestionState", record.QuestionState));
                cmd.Parameters.Add(new SQLiteParameter("@QuestionNo", record.QuestionNo));
                cmd.Parameters.Add(new SQLiteParameter("@QuestionCname", record.QuestionCname));
                cmd.Parameters.Add(new SQLiteParameter("@QuestionSid", record.QuestionSid));
                cmd.Parameters.Add(new SQLiteParameter("@QuestionSname", record.QuestionSname));
                cmd.Parameters.Add(new SQLiteParameter("@QuestionOperator", record.QuestionOperator));

                cmd.Parameters.Add(new SQLiteParameter("@QuestionOptime", record.QuestionOptime));
                // The columns bound from here on have different names from the properties they
                // take, so a rename on either side must be matched here and in
                // UpdateMessageCenterRecordAsync.
                cmd.Parameters.Add(new SQLiteParameter("@CuiDan", record.QuestionHurry));
                cmd.Parameters.Add(new SQLiteParameter("@HongDan", record.Questionmark));
                cmd.Parameters.Add(new SQLiteParameter("@ChuanYue", record.Questionread));
                cmd.Parameters.Add(new SQLiteParameter("@JiaJi", record.Questionurgent));
                cmd.Parameters.Add(new SQLiteParameter("@DisplayName", record.YwQuestionName));
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Global.Log.Error("update yw message center failed,the reason is:" + ex.Message.ToString());
                return false;
            }
            return true;
        }


        /// <summary>
        /// 更新建议中心记录
        /// </summary>
        /// <param name="record">建议中心记录</param>
        public async Task<bool> UpdateMessageCenterRecordAsync(MessageCenterRecord record)
        {
            try
            {
                // Uses the separate history_messageCenter database, not the yw_messageCenter one
                // used by the two methods above.
                if (HistoryMessageCenterSQL == null)
                {
                    HistoryMessageCenterSQL = YwInitSQL(HistoryPath, "history_messageCenter", SQLType.HistoryMessageCenter);
                }
                SQLiteCommand cmd = new SQLiteCommand(HistoryMessageCenterSQL);
                // Unlike YwUpdateMessageCenterRecordAsync this is a plain insert, so any
                // constraint violation goes to the catch and the method returns false.
                cmd.CommandText = "insert into MessageCenterRecord(Account,Type,Name,lastMessage,lastTime,EnterCode,UnReadCount,QuestionId,QuestionState,QuestionNo,QuestionCname,QuestionSid,QuestionSname,QuestionOperator,QuestionOptime, CuiDan,HongDan,ChuanYue,JiaJi,DisplayName ) Values(@Account,@Type,@Name,@lastMessage,@lastTime,@EnterCode,@UnReadCount,@QuestionId,@QuestionState,@QuestionNo,@QuestionCname,@QuestionSid,@QuestionSname,@QuestionOperator,@QuestionOptime, @CuiDan,@HongDan,@ChuanYue,@JiaJi,@DisplayName);";
                cmd.Parameters.Add(new SQLiteParameter("@Account", record.Account));
                cmd.Parameters.Add(new SQLiteParameter("@Type", record.AccountType));
                cmd.Parameters.Add(new SQLiteParameter("@Name", record.Name));
                cmd.Parameters.Add(new SQLiteParameter("@lastMessage", record.LastMessage));
                cmd.Parameters.Add(new SQLiteParameter("@lastTime", record.CreateTime));
                cmd.Parameters.Add(new SQLiteParameter("@EnterCode", record.EnterCode));
                cmd.Parameters.Add(new SQLiteParameter("@UnReadCount", record.UnReadCount));
                cmd.Parameters.Add(new SQLiteParameter("@QuestionId", record.QuestionId));
                cmd.Parameters.Add(new SQLiteParameter("@QuestionState", record.QuestionState));
                cmd.Parameters.Add(new SQLiteParameter("@QuestionNo", record.QuestionNo));
                cmd.Parameters.Add(new SQLiteParameter("@QuestionCname", record.QuestionCname));
                cmd.Parameters.Add(new SQLiteParameter("@QuestionSid", record.QuestionSid));
                cmd.Parameters.Add(new SQLiteParameter("@QuestionSname", record.QuestionSname));
                cmd.Parameters.Add(new SQLiteParameter("@QuestionOperator", record.QuestionOperator));

                cmd.Parameters.Add(new SQLiteParameter("@QuestionOptime", record.QuestionOptime));
                cmd.Parameters.Add(new SQLiteParameter("@CuiDan", record.QuestionHurry));
                cmd.Parameters.Add(new SQLiteParameter("@HongDan", record.Questionmark));
                cmd.Parameters.Add(new SQLiteParameter("@ChuanYue", record.Questionread));
                cmd.Parameters.Add(new SQLiteParameter("@JiaJi", record.Questionurgent));
                cmd.Parameters.Add(new SQLiteParameter("@DisplayName", record.YwQuestionName));

                cmd.ExecuteNonQuery();
                // The success return sits inside the try, so any exception falls through to the
                // false at the end.
                return true;
            }
            catch (Exception ex)
            {
                // The log text is the same as YwUpdateMessageCenterRecordAsync's, so the log alone
                // does not show which database failed.
                Global.Log.Error("update yw message center failed,the reason is:" + ex.Message.ToString());
            }
            return false;
        }
        #region 消息中心查询
        /// <summary>
        /// 消息中心查询 根据accounts 的数组
        /// </summary>
        /// <param name="accounts">帐号列表</param>
        /// <returns></returns>
        public async Task<List<MessageCenterRecord>> QueryMessageCenterRecordAsync(List<string> accounts)
        {
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            // Builds an IN list with one numbered placeholder per account. For two accounts the
            // text grows to "(@Account0,@Account1,", then the trailing comma is cut and ")" is
            // appended, giving "(@Account0,@Account1)".
            string ausid = "(";
            foreach (string account in accounts)
            {
                // Names are taken from the running parameter count, so each placeholder is unique
                // even when the same account appears twice.
                string paramName = "@Account" + parameters.Count.ToString();
                ausid += paramName + ",";
                parameters.Add(new SQLiteParameter(paramName, account));
            }
            // The string always holds at least "(", so this branch always runs. For an empty
            // accounts list the cut removes the "(", leaving ")". The SQL then fails to parse, the
            // error is logged, and an empty list is returned.
            if (ausid.Length > 0)
            {
                ausid = ausid.Substring(0, ausid.Length - 1);
            }
            ausid += ")";

            List<MessageCenterRecord> records = new List<MessageCenterRecord>();
            try
            {
                // This is the same lazily opened history connection that
                // UpdateMessageCenterRecordAsync writes through, so records inserted there are
                // read here.
                if (HistoryMessageCenterSQL == null)
                {
                    HistoryMessageCenterSQL = YwInitSQL(HistoryPath, "history_messageCenter", SQLType.HistoryMessageCenter);
                }
                SQLiteCommand cmd = new SQLiteCommand(HistoryMessageCenterSQL);
                cmd.CommandText = "select * from MessageCenterRecord where Account in " + ausid;
                foreach (SQLiteParameter parameter in parameters)
                {
                    cmd.Parameters.Add(parameter);
                }
                SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Only the first eight columns are read, so question-related fields keep their
                    // default values on the returned records.
                    MessageCenterRecord record = new MessageCenterRecord();
                    try
                    {
                        record.ID = reader.GetInt32(0);
                        record.Account = reader.GetString(1);
                        record.AccountType = reader.GetInt32(2);
                        record.Name = reader.GetString(3);
                        record.LastMessage = reader.GetString(4);
                        record.CreateTime = reader.GetString(5);
                        // If reading column 6 throws, for example on a stored NULL, EnterCode
                        // falls back to an empty string instead of the whole row being dropped.
                        try
                        {
                            record.EnterCode = reader.GetString(6);
                        }
                        catch (Exception ex)
                        {
                            record.EnterCode = string.Empty;
                        }
                        record.UnReadCount = reader.GetInt32(7);
                        // A failure on any other column skips this row silently, so the result can
                        // hold fewer records than the table.
                        records.Add(record);
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                // On a connection or query error the records read so far are returned, which is an
                // empty list when the error happens before reading.
                Global.Log.Error("query message center record failed,the reason is:" + ex.Message.ToString());
            }
            return records;
        }
        #endregion
    }
}
