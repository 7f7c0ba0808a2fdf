/*
 * Reads and writes counts and flag columns of message-center records kept in local SQLite
 * databases under HistoryPath. It uses two shared connections, YwMessageCenterSQL and
 * MessageCenterSQL. Each method creates the connection it needs through YwInitSQL only when the
 * field is still null, then reuses it. The update methods first select the target row and return
 * false when none matches; only then do they run an UPDATE. In each SET clause the column name is
 * joined from fixed literals in this code, while every value is bound as a parameter. Exceptions
 * inside the try blocks are logged with Global.Log.Error and not rethrown, so callers get a
 * fallback value instead.
 */
using System;
using System.Timers;
using System.Data;
using System.Data.SQLite;
using System.Windows;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DaldaNex
{
    public partial class MySQLiteClient
    {
        #region sqlite
        /// <summary>
        /// Counts the rows for one account and question by selecting them and stepping through the
        /// reader, instead of using COUNT. The method has no await, so it runs synchronously and
        /// hands back an already completed task.
        /// </summary>
        public async Task<Int64> YwGetMessageCount(String account, String question_id)
        {
            long result = 0;
            try
            {
                // Opens the shared connection on first use; once the field is set, later calls
                // skip this and reuse it.
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", MySQLiteClient.SQLType.YwMessageCenter); ;
                }
                SQLiteConnection sqlconn = YwMessageCenterSQL;
                if (sqlconn != null)
                {
                    SQLiteCommand conn = new SQLiteCommand(YwMessageCenterSQL);
                    conn.CommandText = "select * from  yw_messageCenter where account =@account and question_id=@question_id;";
                    conn.Parameters.Add(new SQLiteParameter("@account", account));
                    conn.Parameters.Add(new SQLiteParameter("@question_id", question_id));
                    SQLiteDataReader read = conn.ExecuteReader();
                    // Each row read adds one, so three stored messages for the pair give a result
                    // of 3, and no match gives 0.
                    while (read.Read())
                    {
                        result += 1;
                    }
                }
            }
            catch (Exception e)
            {
                // The count reached before the failure is returned, which is 0 when the query
                // itself fails.
                Global.Log.Error("get message count failed,the reason is:" + e.Message.ToString());
            }
            return result;
        }

        /// <summary>
        /// Same counting as the overload above, with message_type also required to equal type: only
        /// rows whose message_type is 2 are counted when type is 2.
        /// </summary>
        public async Task<Int64> YwGetMessageCount(String account, String question_id, int type)
        {
            long result = 0;
            try
            {
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", MySQLiteClient.SQLType.YwMessageCenter); ;
                }
                SQLiteConnection sqlconn = YwMessageCenterSQL;
                if (sqlconn != null)
                {
                    SQLiteCommand conn = new SQLiteCommand(YwMessageCenterSQL);
                    conn.CommandText = "select * from  yw_messageCenter where account =@account and question_id=@question_id and message_type=@type;";
                    conn.Parameters.Add(new SQLiteParameter("@account", account));
                    conn.Parameters.Add(new SQLiteParameter("@question_id", question_id));
                    conn.Parameters.Add(new SQLiteParameter("@type", type));
                    SQLiteDataReader read = conn.ExecuteReader();
                    while (read.Read())
                    {
                        result += 1;
                    }
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("get message count failed,the reason is:" + e.Message.ToString());
            }
            return result;
        }

        /// <summary>
        /// Deletes every MessageCenterRecord row with this QuestionId, using the YwMessageCenterSQL
        /// connection.
        /// </summary>
        public async Task<Boolean> YwDeleteMessageCenterRecord(String QuestionId)
        {
            try
            {
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", MySQLiteClient.SQLType.YwMessageCenter);
                }
                SQLiteCommand cmd = new SQLiteCommand(YwMessageCenterSQL);
                cmd.CommandText = "delete from  MessageCenterRecord where  QuestionId=@QuestionId ;";
                cmd.Parameters.Add(new SQLiteParameter("@QuestionId", QuestionId));
                cmd.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                Global.Log.Error("删除历史专家聊天群出错：" + e.Message.ToString());

            }
            // Returned on every path, including after a caught exception, so the result does not
            // show whether a row was removed.
            return true;

        }

        /// <summary>
        /// 群是否被标记为收藏
        /// </summary>
        /// <param name="Account"></param>
        /// <param name="is_marked"></param>
        /// <returns></returns>

        public Boolean YwMarkExpertGroup(String Account, Boolean is_marked)
        {
            try
            {
                // Works on MessageCenterSQL, opened for "ExpertmessageCenter", not on the
                // YwMessageCenterSQL connection used by the Yw count and delete methods.
                SQLiteConnection sqlconn = null;
                if (MessageCenterSQL == null)
                {
                    MessageCenterSQL = YwInitSQL(HistoryPath, "ExpertmessageCenter", MySQLiteClient.SQLType.MessageCenter); ;
                }
                sqlconn = MessageCenterSQL;
                // A connection that YwInitSQL could not create makes the method report false
                // without touching the table.
                if (sqlconn == null)
                {
                    return false;
                }
                SQLiteCommand cmd;

                cmd = new SQLiteCommand(sqlconn);
                // Only the value of HongDan comes from the caller; the column name is fixed here
                // and the value is bound through @state.
                String state_str = "HongDan";
                String sql = state_str + "=@state ";

                cmd.CommandText = "update MessageCenterRecord set " + sql + " where  Account=@Account ;";
                cmd.Parameters.Add(new SQLiteParameter("@state", is_marked));
                cmd.Parameters.Add(new SQLiteParameter("@Account", Account));
                // The affected-row count is not checked, so true is returned even when no row has
                // this Account. No domain is appended to Account here, unlike in GetYwExpertMark.
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("YwMarkQuestion failed,the reason is:" + e.Message.ToString());
                return false;
            }
            return true;
        }
        /// <summary>
        /// 群是否被标记为收藏
        /// </summary>
        /// <param name="im_group_id"></param>
        /// <returns></returns>
        public Boolean GetYwExpertMark(string im_group_id)
        {
            Boolean itemp = false;
            // A bare id gets Global.ChatRoomDomain appended, so "12345" is looked up as "12345"
            // followed by that domain. An id that already contains "@" is used unchanged. This
            // runs before the try block, so a null id throws to the caller instead of being
            // logged.
            if (im_group_id.IndexOf("@") < 0)
            {
                im_group_id += Global.ChatRoomDomain;
            }


            try
            {
                SQLiteConnection sqlconn = null;
                if (MessageCenterSQL == null)
                {
                    MessageCenterSQL = YwInitSQL(HistoryPath, "ExpertmessageCenter", MySQLiteClient.SQLType.MessageCenter);
                }
                sqlconn = MessageCenterSQL;
                if (sqlconn == null)
                {
                    return false;
                }
                SQLiteCommand cmd;

                cmd = new SQLiteCommand(sqlconn);

                cmd.CommandText = "select HongDan from MessageCenterRecord where Account=@Account;";
                cmd.Parameters.Add(new SQLiteParameter("@Account", im_group_id));
                // Reads HongDan for every row with this account; the result stays false when no
                // row matches.
                SQLiteDataReader read = cmd.ExecuteReader();

                while (read.Read())
                {
                    // With several matching rows, the value from the last row read wins.
                    itemp = read.GetBoolean(0);
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("取找专家工单是否标记异常：原因:" + e.Message.ToString() + "工单号：" + im_group_id);
                // Returns the last value read before the failure, or false if none was read.
                return itemp;
            }

            return itemp;
        }

        /// <summary>
        /// Sets HongDan on the ShortProcess rows whose sid equals QuestionId and reports true
        /// unless an exception occurs.
        /// </summary>
        public Boolean YwShortProcessMark(String QuestionId, Boolean is_marked)
        {
            try
            {
                SQLiteConnection sqlconn = null;
                // Shares the YwMessageCenterSQL field with the yw_messageCenter methods; when it
                // is already set, that connection is reused and the "shortprocess_records"
                // arguments are not used.
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "shortprocess_records", MySQLiteClient.SQLType.YwShortProcess); ;
                }
                // A null connection from YwInitSQL makes the method return false before any
                // command is built.
                sqlconn = YwMessageCenterSQL;
                if (sqlconn == null)
                {
                    return false;
                }
                SQLiteCommand cmd;

                cmd = new SQLiteCommand(sqlconn);
                String state_str = "HongDan";
                String sql = state_str + "=@state ";

                // Rows affected are not checked, so a sid with no row still yields true.
                cmd.CommandText = "update ShortProcess set " + sql + " where  sid=@QuestionId ;";
                cmd.Parameters.Add(new SQLiteParameter("@state", is_marked));
                cmd.Parameters.Add(new SQLiteParameter("@QuestionId", QuestionId));
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("YwMarkQuestion failed,the reason is:" + e.Message.ToString());
                return false;
            }
            return true;
        }

        public Boolean ShortProcessUpdateMessageCenterRecordStatus(String QuestionId, int state)
        {
            SQLiteConnection sqlconn = null;
            try
            {
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "shortprocess_records", MySQLiteClient.SQLType.YwShortProcess); ;
                }
                sqlconn = YwMessageCenterSQL;
                if (sqlconn == null)
                {
                    return false;
                }
                // Looks for the ShortProcess row first; without one the method returns false and
                // runs no update.
                SQLiteCommand conn = new SQLiteCommand(YwMessageCenterSQL);
                conn.CommandText = "select * from  ShortProcess where sid=@sid ;";
                conn.Parameters.Add(new SQLiteParameter("@sid", QuestionId));
                SQLiteDataReader re = conn.ExecuteReader();
                SQLiteCommand cmd;
                if (re.Read())
                {
                    cmd = new SQLiteCommand(sqlconn);
                    String state_str = "sp_status";
                    int statu = 0;
                    // Maps state to one column and value. Values below 6, negatives included, go
                    // to sp_status unchanged, so 3 writes sp_status = 3. The codes 91, 92 and 93
                    // set ChuanYue, CuiDan or HongDan to 1 and leave sp_status untouched.
                    if (state < 6)
                    {
                        state_str = "sp_status";
                        statu = state;
                    }
                    else if (state == 91)
                    {
                        state_str = "ChuanYue";
                        statu = 1;
                    }
                    else if (state == 92)
                    {
                        state_str = "CuiDan";
                        statu = 1;
                    }
                    else if (state == 93)
                    {
                        state_str = "HongDan";
                        statu = 1;
                    }
                    else
                    {
                        // Any other state, for example 7 or 50, falls back to sp_status with the
                        // value as given.
                        statu = state;
                    }
                    String sql = state_str + "=@state ";
                    cmd.CommandText = "update ShortProcess set " + sql + " where  sid=@sid ;";
                    cmd.Parameters.Add(new SQLiteParameter("@state", statu));
                    cmd.Parameters.Add(new SQLiteParameter("@sid", QuestionId));
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("update message record failed,the reason is:" + e.Message.ToString());
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets GroupState of the MessageCenterRecord rows for Account to state. It returns false
        /// when the connection cannot be opened, when no row has that Account, or when an exception
        /// is caught.
        /// </summary>
        public Boolean FindExpertUpdateMessageCenterRecordStatus(String Account, int state)
        {
            SQLiteConnection sqlconn = null;
            try
            {
                if (MessageCenterSQL == null)
                {
                    MessageCenterSQL = YwInitSQL(HistoryPath, "ExpertmessageCenter", MySQLiteClient.SQLType.MessageCenter); ;
                }
                sqlconn = MessageCenterSQL;
                if (sqlconn == null)
                {
                    return false;
                }
                SQLiteCommand conn = new SQLiteCommand(MessageCenterSQL);
                conn.CommandText = "select * from  MessageCenterRecord where Account=@Account ;";
                conn.Parameters.Add(new SQLiteParameter("@Account", Account));
                SQLiteDataReader re = conn.ExecuteReader();
                SQLiteCommand cmd;
                // Only the existence of a first row matters here; every row with this Account is
                // changed by the update below.
                if (re.Read())
                {
                    cmd = new SQLiteCommand(sqlconn);
                    String state_str = "GroupState";
                    int statu = 0;
                    statu = state;
                    String sql = state_str + "=@state ";

                    // The state value is written as given, with no mapping like the one in
                    // ShortProcessUpdateMessageCenterRecordStatus.
                    cmd.CommandText = "update MessageCenterRecord set " + sql + " where  Account=@Account ;";
                    cmd.Parameters.Add(new SQLiteParameter("@state", statu));
                    cmd.Parameters.Add(new SQLiteParameter("@Account", Account));
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("update message record failed,the reason is:" + e.Message.ToString());
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets one bool flag on the MessageCenterRecord rows for QuestionId, with the column
        /// chosen by state_flag.
        /// </summary>
        public Boolean YwUpdateQuestionStatus(String QuestionId, YwQuestionStatusFlag state_flag, Boolean status)
        {
            SQLiteConnection sqlconn = null;
            try
            {
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", MySQLiteClient.SQLType.YwMessageCenter); ;
                }
                sqlconn = YwMessageCenterSQL;
                if (sqlconn == null)
                {
                    return false;
                }
                // Maps chuanyue, cuidan and biaoji to ChuanYue, CuiDan and HongDan.
                String state_str = String.Empty;
                if (state_flag == YwQuestionStatusFlag.chuanyue)
                {
                    state_str = "ChuanYue";
                }
                else if (state_flag == YwQuestionStatusFlag.cuidan)
                {
                    state_str = "CuiDan";
                }
                else if (state_flag == YwQuestionStatusFlag.biaoji)
                {
                    state_str = "HongDan";
                }
                else
                {
                    // Any other flag value returns false before a query is run, so the column name
                    // is always one of the three literals above.
                    return false;
                }
                SQLiteCommand conn = new SQLiteCommand(YwMessageCenterSQL);
                // Runs on the YwMessageCenterSQL connection, while
                // FindExpertUpdateMessageCenterRecordStatus reaches MessageCenterRecord through
                // MessageCenterSQL.
                conn.CommandText = "select * from  MessageCenterRecord where QuestionId=@QuestionId ;";
                conn.Parameters.Add(new SQLiteParameter("@QuestionId", QuestionId));
                SQLiteDataReader re = conn.ExecuteReader();
                SQLiteCommand cmd;
                if (re.Read())
                {
                    // The select's reader is closed before the update is run on the same
                    // connection.
                    re.Close();
                    cmd = new SQLiteCommand(sqlconn);

                    String sql = state_str + "=@state ";

                    cmd.CommandText = "update MessageCenterRecord set " + sql + " where  QuestionId=@QuestionId ;";
                    // The bool is bound as a parameter, so both true and false can be written to
                    // the chosen flag.
                    cmd.Parameters.Add(new SQLiteParameter("@state", status));
                    cmd.Parameters.Add(new SQLiteParameter("@QuestionId", QuestionId));
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("update message record failed,the reason is:" + e.Message.ToString());
                return false;
            }
            return true;
        }

        #endregion
    }
}
