/*
 * Reads and writes message-center records in local SQLite databases under HistoryPath. Each method
 * opens its connection on first use through YwInitSQL and keeps it in a shared field,
 * YwMessageCenterSQL for yw_messageCenter and MessageCenterSQL for ExpertmessageCenter, so later
 * calls on the same client reuse it. Values from callers are bound as parameters; only paging
 * numbers and fixed filter text are joined into the SQL. None of the methods awaits, so each runs
 * to completion on the calling thread before its task is returned. Every method catches its own
 * exceptions, logs them and returns what it has: a list with the rows read so far, null, or false.
 */
using System;
using System.Data.SQLite;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DaldaNex
{
    // MySQLiteClient members of another version of the client, kept out of the build (csproj LeftOut).
    // They build MessageData/MessageCenterRecord from a SQLiteDataReader and use record fields
    // (ClientName, CreatedAt, isPUSH), columns (Role, QUESTION_TYPE, SenderCode, status, time) and
    // Global.getCurrentUser() that the built program does not have (YwGetMessageRecord reads
    // yw_messageCenter rows that nothing writes), and nothing calls them. The built ones are YwGetMessageRecord(account, start, offset),
    // YwGetMessageCenterRecord(question_id) / (account, question_id) and
    // YwGetMessageCenterRecordHistory(role, start, offset).
    public partial class MySQLiteClient
    {
        /// <summary>
        /// 分页获取顺跃未发送记录
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async Task<List<MessageData>> YwGetMessageRecord(String account, String question_id, int start, int offset)
        {
            // Filled row by row, so an error midway still returns the rows read before it.
            List<MessageData> result = new List<MessageData>();
            try
            {
                // Opened on first use and reused by every later call that checks this field.
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", MySQLiteClient.SQLType.YwMessageCenter); ;
                }
                SQLiteCommand cmd = new SQLiteCommand(YwMessageCenterSQL);
                // Without a question_id every row of the account is returned, unpaged; with one,
                // rows come newest id first, skipping start rows and taking at most offset, so
                // start 20 and offset 10 give rows 21 to 30 of that order.
                if (String.IsNullOrEmpty(question_id))
                {
                    cmd.CommandText = "select * from  yw_messageCenter where account=@account;";
                }
                else
                {
                    cmd.CommandText = "select * from yw_messageCenter where account=@account and question_id=@question_id order by id desc  limit  " + start + "," + offset;
                    cmd.Parameters.Add(new SQLiteParameter("@question_id", question_id));
                }
                // SQLite matches parameters by name, so binding @account after @question_id makes
                // no difference.
                cmd.Parameters.Add(new SQLiteParameter("@account", account));

                SQLiteDataReader re = cmd.ExecuteReader();
                while (re.Read())
                {
                    // Each row goes to MessageData's constructor that takes the reader.
                    result.Add(new MessageData(re));
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("get message record failed,the reason is:" + e.Message.ToString());
            }
            return result;
        }


        /// <summary>
        /// 从历史专家群的工单获取单个账户的记录
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async Task<MessageCenterRecord> GetHistoryMessageCenterRecordByAccount(string account)
        {
            MessageCenterRecord message = null;
            try
            {
                if (MessageCenterSQL == null)
                {
                    MessageCenterSQL = YwInitSQL(HistoryPath, "ExpertmessageCenter", MySQLiteClient.SQLType.MessageCenter); ;
                }
                SQLiteConnection sqlconn = MessageCenterSQL;
                // With no connection the method returns null without querying.
                if (sqlconn == null)
                {
                    return message;
                }
                SQLiteCommand cmd = new SQLiteCommand(sqlconn);
                cmd.CommandText = "select * from  MessageCenterRecord where Account=@Account ;";
                cmd.Parameters.Add(new SQLiteParameter("@Account", account));
                SQLiteDataReader re = cmd.ExecuteReader();
                // Only the first row read is used; the query has no ORDER BY, so which matching
                // row that is depends on SQLite. With no match, or on an error, the result is
                // null.
                while (re.Read())
                {
                    message = new MessageCenterRecord(re);
                    break;
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("GetHistoryMessageCenterRecordByAccount failed" + e.Message.ToString());
            }
            return message;
        }

        /// <summary>
        /// 更新工单显示的最后一条消息
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public async Task<Boolean> HistoryMessageCenterRecordLastMessage(MessageCenterRecord record)
        {
            try
            {
                if (MessageCenterSQL == null)
                {
                    MessageCenterSQL = YwInitSQL(HistoryPath, "ExpertmessageCenter", MySQLiteClient.SQLType.MessageCenter); ;
                }
                SQLiteConnection sqlconn = MessageCenterSQL;
                if (sqlconn == null)
                {
                    return false;
                }
                SQLiteCommand conn = new SQLiteCommand(sqlconn);
                SQLiteDataReader re;
                SQLiteCommand cmd;
                Boolean isexist = false;
                // A row is looked up by QuestionId plus clientname, with null values compared as
                // empty strings.
                conn.CommandText = "select * from  MessageCenterRecord where QuestionId=@QuestionId and clientname=@clientname";
                conn.Parameters.Add(new SQLiteParameter("@QuestionId", record.QuestionId ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@clientname", record.ClientName ?? ""));
                re = conn.ExecuteReader();
                while (re.Read())
                {
                    isexist = true;
                    break;
                }
                // A missing pair leads to an insert; an existing one has only LastMessage and
                // CreatedAt rewritten.
                if (!isexist)
                {
                    //插入记录
                    conn = new SQLiteCommand(MessageCenterSQL);
                    conn.CommandText = "insert into  MessageCenterRecord(*) values (null,@QuestionId,@LastMessage,@CreatedAt,@ClientName,@isPUSH)";
                    conn.Parameters.Add(new SQLiteParameter("@QuestionId", record.QuestionId));
                    conn.Parameters.Add(new SQLiteParameter("@LastMessage", record.LastMessage));
                    conn.Parameters.Add(new SQLiteParameter("@CreatedAt", record.CreatedAt));
                    conn.Parameters.Add(new SQLiteParameter("@ClientName", record.ClientName));
                    conn.Parameters.Add(new SQLiteParameter("@isPUSH", record.isPUSH));
                    conn.ExecuteNonQuery();
                }
                else
                {
                    //更新记录
                    cmd = new SQLiteCommand(sqlconn);
                    // The update rewrites every row with this QuestionId and clientname, not just
                    // the one found.
                    cmd.CommandText = "update MessageCenterRecord set LastMessage=@LastMessage , CreatedAt=@CreatedAt where  QuestionId=@QuestionId and clientname=@clientname";
                    cmd.Parameters.Add(new SQLiteParameter("@QuestionId", record.QuestionId ?? ""));
                    cmd.Parameters.Add(new SQLiteParameter("@LastMessage", record.LastMessage ?? ""));
                    cmd.Parameters.Add(new SQLiteParameter("@CreatedAt", record.CreatedAt ?? ""));
                    cmd.Parameters.Add(new SQLiteParameter("@clientname", record.ClientName ?? ""));
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("HistoryMessageCenterRecordLastMessage failed" + e.Message.ToString());
                // false comes back on an exception or, earlier, when no connection could be had;
                // true otherwise, whether a row was inserted or updated.
                return false;
            }
            return true;
        }

        /// <summary>
        /// ---获取所有工单
        /// </summary>
        /// <returns></returns>
        public async Task<List<MessageCenterRecord>> YwGetMessageCenterRecord()
        {
            List<MessageCenterRecord> result = new List<MessageCenterRecord>();
            try
            {
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", MySQLiteClient.SQLType.YwMessageCenter); ;
                }
                SQLiteCommand cmd = new SQLiteCommand(YwMessageCenterSQL);
                String message_type = "";
                // Users whose user_module is one of the four listed roles get the SA, trouble_book
                // and question filter; any other user gets trouble_book only.
                if (Global.getCurrentUser().user_module == "official" || Global.getCurrentUser().user_module == "super_master" || Global.getCurrentUser().user_module == "bk_master" || Global.getCurrentUser().user_module == "GroupAdminAssistant")
                {
                    message_type = "   and MessageCenterRecord.QUESTION_TYPE IN ('SA','trouble_book','question') ";
                }
                else
                {
                    message_type = "   and MessageCenterRecord.QUESTION_TYPE IN ('trouble_book') ";
                }
                cmd.CommandText = "select * from MessageCenterRecord " + message_type + "  and  MessageCenterRecord.QuestionId<>'' and   MessageCenterRecord.QuestionId<>0 ";

                SQLiteDataReader re = cmd.ExecuteReader();
                while (re.Read())
                {
                    result.Add(new MessageCenterRecord(re));
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("get YwGetMessageCenterRecord failed,the reason is:" + e.Message.ToString());
            }
            return result;
        }
        /// <summary>
        /// 获取特定状态下的工单
        /// </summary>
        /// <param name="state"></param>
        /// <param name="sid"></param>
        /// <returns></returns>
        public async Task<List<MessageCenterRecord>> YwGetDispatchMessageCenterRecord(int state, String sid)
        {
            List<MessageCenterRecord> result = new List<MessageCenterRecord>();
            try
            {
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", MySQLiteClient.SQLType.YwMessageCenter); ;
                }
                SQLiteCommand cmd = new SQLiteCommand(YwMessageCenterSQL);
                String message_type = "";
                // Same role split, except that the listed roles get SA and question but not
                // trouble_book.
                if (Global.getCurrentUser().user_module == "official" || Global.getCurrentUser().user_module == "super_master" || Global.getCurrentUser().user_module == "bk_master" || Global.getCurrentUser().user_module == "GroupAdminAssistant")
                {
                    message_type = "    MessageCenterRecord.QUESTION_TYPE IN ('SA','question') ";
                }
                else
                {
                    message_type = "    MessageCenterRecord.QUESTION_TYPE IN ('trouble_book') ";
                }
                // Rows must have the given status and SenderCode, pass the type filter, and have a
                // QuestionId that is neither empty nor zero.
                cmd.CommandText = "select * from MessageCenterRecord where status=@state and SenderCode=@SenderCode  and " + message_type + " and     MessageCenterRecord.QuestionId<>'' and   MessageCenterRecord.QuestionId<>0 ";
                cmd.Parameters.Add(new SQLiteParameter("@state", state));
                cmd.Parameters.Add(new SQLiteParameter("@SenderCode", sid));
                SQLiteDataReader re = cmd.ExecuteReader();
                while (re.Read())
                {
                    result.Add(new MessageCenterRecord(re));
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("get YwGetMessageCenterRecord failed,the reason is:" + e.Message.ToString());
            }
            return result;
        }
        /// <summary>
        /// 专家端-历史工单
        /// </summary>
        /// <param name="state"></param>
        /// <param name="sid"></param>
        /// <returns></returns>
        public async Task<List<MessageCenterRecord>> YwGetMessageCenterRecord(int state, String sid = "")
        {
            List<MessageCenterRecord> result = new List<MessageCenterRecord>();
            try
            {
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", MySQLiteClient.SQLType.YwMessageCenter); ;
                }
                SQLiteCommand cmd = new SQLiteCommand(YwMessageCenterSQL);
                String message_type = "";
                if (Global.getCurrentUser().user_module == "official" || Global.getCurrentUser().user_module == "super_master" || Global.getCurrentUser().user_module == "bk_master" || Global.getCurrentUser().user_module == "GroupAdminAssistant")
                {
                    message_type = "      MessageCenterRecord.QUESTION_TYPE IN ('SA','question') ";
                }
                else
                {
                    message_type = "    MessageCenterRecord.QUESTION_TYPE IN ('trouble_book') ";
                }
                // Rows must have the given status and also a status other than 7, so passing state
                // 7 returns no rows; results come newest time first. The default sid does not mean
                // any sender: SenderCode is compared with it like any other value.
                cmd.CommandText = "select * from MessageCenterRecord where status=@state  and SenderCode=@SenderCode and " + message_type + " and MessageCenterRecord.status<>7   order by time desc ";
                cmd.Parameters.Add(new SQLiteParameter("@state", state));
                cmd.Parameters.Add(new SQLiteParameter("@SenderCode", sid));
                SQLiteDataReader re = cmd.ExecuteReader();
                while (re.Read())
                {
                    result.Add(new MessageCenterRecord(re));
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("get YwGetMessageCenterRecord failed,the reason is:" + e.Message.ToString());
            }
            return result;
        }
        /// <summary>
        /// 专家端工单列表
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public async Task<List<MessageCenterRecord>> YwGetMessageCenterRecordHistory(string role)
        {
            List<MessageCenterRecord> result = new List<MessageCenterRecord>();
            try
            {
                if (MessageCenterSQL == null)
                {
                    MessageCenterSQL = YwInitSQL(HistoryPath, "ExpertmessageCenter", MySQLiteClient.SQLType.MessageCenter);
                }
                SQLiteCommand cmd = new SQLiteCommand(MessageCenterSQL);
                // At most 200 rows for the role: limit 0,200 takes the first 200 of the
                // ClientName-descending order.
                cmd.CommandText = "select * from MessageCenterRecord where Role=@Role order by ClientName desc limit 0,200;";
                cmd.Parameters.Add(new SQLiteParameter("@Role", role));
                SQLiteDataReader re = cmd.ExecuteReader();
                while (re.Read())
                {
                    result.Add(new MessageCenterRecord(re));
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("get YwGetMessageCenterRecordHistory failed,the reason is:" + e.Message.ToString());
            }
            return result;
        }

        /// <summary>
        /// 专家群
        /// </summary>
        /// <param name="role"></param>
        /// <param name="start_time">已读消息下标</param>
        /// <returns></returns>
        public async Task<List<MessageCenterRecord>> YwGetMessageCenterRecordHistory(string role, string start_time)
        {
            List<MessageCenterRecord> result = new List<MessageCenterRecord>();
            try
            {
                if (MessageCenterSQL == null)
                {
                    MessageCenterSQL = YwInitSQL(HistoryPath, "ExpertmessageCenter", MySQLiteClient.SQLType.MessageCenter);
                }
                SQLiteCommand cmd = new SQLiteCommand(MessageCenterSQL);
                // Reads forward from start_time: rows with ClientName at or above it, ascending,
                // at most 100. Passing the last ClientName of one page reads on, but that row
                // comes back first again because the test is >=.
                cmd.CommandText = "select * from MessageCenterRecord where Role=@Role and ClientName>=@start_time order by ClientName  limit 0,100;";
                cmd.Parameters.Add(new SQLiteParameter("@Role", role));
                cmd.Parameters.Add(new SQLiteParameter("@start_time", start_time));
                SQLiteDataReader re = cmd.ExecuteReader();
                while (re.Read())
                {
                    result.Add(new MessageCenterRecord(re));
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("get YwGetMessageCenterRecordHistory failed,the reason is:" + e.Message.ToString());
            }
            return result;
        }
    }
}
