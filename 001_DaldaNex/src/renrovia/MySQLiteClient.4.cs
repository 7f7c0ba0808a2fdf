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
        public async Task<Int64> YwGetMessageCount(String account, String question_id)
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
                    conn.CommandText = "select * from  yw_messageCenter where account =@account and question_id=@question_id;";
                    conn.Parameters.Add(new SQLiteParameter("@account", account));
                    conn.Parameters.Add(new SQLiteParameter("@question_id", question_id));
                    // Rows are counted one by one as the reader walks them. A missing connection
                    // or an error leaves the count at 0, the same value as a conversation with no
                    // messages.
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
                    // Same count as the two-argument overload, further limited to one
                    // message_type.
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
        /// 分页获取顺跃未发送记录
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async Task<List<MessageData>> YwGetMessageRecord(String account, String question_id, int start, int offset)
        {
            List<MessageData> result = new List<MessageData>();
            try
            {
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", MySQLiteClient.SQLType.YwMessageCenter); ;
                }
                SQLiteCommand cmd = new SQLiteCommand(YwMessageCenterSQL);
                if (String.IsNullOrEmpty(question_id))
                {
                    // With no question_id, every row of the account is returned, unordered and
                    // without paging, and start and offset are ignored.
                    cmd.CommandText = "select * from  yw_messageCenter where account=@account;";
                }
                else
                {
                    // In SQLite "limit a,b" skips a rows and returns at most b, so start is the
                    // skip count and offset is the page size. Example: start=20, offset=10 returns
                    // rows 21 to 30, newest id first. Both are ints, so the concatenation can only
                    // insert numbers.
                    cmd.CommandText = "select * from yw_messageCenter where account=@account and question_id=@question_id order by id desc  limit  " + start + "," + offset;
                    cmd.Parameters.Add(new SQLiteParameter("@question_id", question_id));
                }
                // Parameters are matched by name, so adding @account after @question_id does not
                // affect binding.
                cmd.Parameters.Add(new SQLiteParameter("@account", account));

                SQLiteDataReader re = cmd.ExecuteReader();
                while (re.Read())
                {
                    result.Add(new MessageData(re));
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("get message record failed,the reason is:" + e.Message.ToString());
            }
            return result;
        }

        public async Task<Boolean> YwDeleteMessageCenterRecord(String QuestionId)
        {
            try
            {
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", MySQLiteClient.SQLType.YwMessageCenter);
                }
                SQLiteCommand cmd = new SQLiteCommand(YwMessageCenterSQL);
                // Every row with this QuestionId is deleted, regardless of account.
                cmd.CommandText = "delete from  MessageCenterRecord where  QuestionId=@QuestionId ;";
                cmd.Parameters.Add(new SQLiteParameter("@QuestionId", QuestionId));
                cmd.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                Global.Log.Error("删除历史专家聊天群出错：" + e.Message.ToString());

            }
            // True is returned even when the delete throws. A failure shows only in the log.
            return true;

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
                if (sqlconn == null)
                {
                    return message;
                }
                SQLiteCommand cmd = new SQLiteCommand(sqlconn);
                cmd.CommandText = "select * from  MessageCenterRecord where Account=@Account ;";
                cmd.Parameters.Add(new SQLiteParameter("@Account", account));
                SQLiteDataReader re = cmd.ExecuteReader();
                // Only the first matching row is returned. The result is null when nothing
                // matches, when there is no connection, or when the query fails.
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
                // A row is identified by QuestionId and ClientName together. A null in either is
                // looked up as an empty string, so it matches only a row that stored "".
                conn.CommandText = "select * from  MessageCenterRecord where QuestionId=@QuestionId and clientname=@clientname";
                conn.Parameters.Add(new SQLiteParameter("@QuestionId", record.QuestionId ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@clientname", record.ClientName ?? ""));
                re = conn.ExecuteReader();
                while (re.Read())
                {
                    isexist = true;
                    break;
                }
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
                    // Only LastMessage and CreatedAt change on an existing row, and every other
                    // column keeps its value.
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
                return false;
            }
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
                SQLiteConnection sqlconn = null;
                if (MessageCenterSQL == null)
                {
                    MessageCenterSQL = YwInitSQL(HistoryPath, "ExpertmessageCenter", MySQLiteClient.SQLType.MessageCenter); ;
                }
                sqlconn = MessageCenterSQL;
                if (sqlconn == null)
                {
                    return false;
                }
                SQLiteCommand cmd;

                cmd = new SQLiteCommand(sqlconn);
                String state_str = "HongDan";
                String sql = state_str + "=@state ";

                // Account is used exactly as given, without the domain that GetYwExpertMark
                // appends. The caller must pass the same form the row was stored with.
                cmd.CommandText = "update MessageCenterRecord set " + sql + " where  Account=@Account ;";
                cmd.Parameters.Add(new SQLiteParameter("@state", is_marked));
                cmd.Parameters.Add(new SQLiteParameter("@Account", Account));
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
                SQLiteDataReader read = cmd.ExecuteReader();

                // With several rows for one Account, the last row's HongDan wins. With no row, the
                // result is false. If a read throws, the value from the rows read so far is
                // returned.
                while (read.Read())
                {
                    itemp = read.GetBoolean(0);
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("取找专家工单是否标记异常：原因:" + e.Message.ToString() + "工单号：" + im_group_id);
                return itemp;
            }

            return itemp;
        }

        public Boolean YwShortProcessMark(String QuestionId, Boolean is_marked)
        {
            try
            {
                SQLiteConnection sqlconn = null;
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "shortprocess_records", MySQLiteClient.SQLType.YwShortProcess); ;
                }
                sqlconn = YwMessageCenterSQL;
                if (sqlconn == null)
                {
                    return false;
                }
                SQLiteCommand cmd;

                cmd = new SQLiteCommand(sqlconn);
                String state_str = "HongDan";
                String sql = state_str + "=@state ";

                // The ShortProcess row is matched on sid, which receives the QuestionId argument.
                // True is returned even when no row matches.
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
                    // Same mapping as YwUpdateMessageCenterRecordStatus, except that the base
                    // column is sp_status. Example: state 2 writes sp_status=2, state 93 writes
                    // HongDan=1, and state 50 writes sp_status=50.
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
                // GroupState receives state exactly as given. There is no special handling of 91
                // to 93 here.
                if (re.Read())
                {
                    cmd = new SQLiteCommand(sqlconn);
                    String state_str = "GroupState";
                    int statu = 0;
                    statu = state;
                    String sql = state_str + "=@state ";

                    cmd.CommandText = "update MessageCenterRecord set " + sql + " where  Account=@Account ;";
                    cmd.Parameters.Add(new SQLiteParameter("@state", statu));
                    cmd.Parameters.Add(new SQLiteParameter("@Account", Account));
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    // A missing Account returns false and inserts nothing.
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
                // Stays empty only on the path that returns false below.
                String state_str = String.Empty;
                // Only the three flag values map to a column. Any other flag returns false before
                // the database is queried.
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
                    return false;
                }
                SQLiteCommand conn = new SQLiteCommand(YwMessageCenterSQL);
                conn.CommandText = "select * from  MessageCenterRecord where QuestionId=@QuestionId ;";
                conn.Parameters.Add(new SQLiteParameter("@QuestionId", QuestionId));
                SQLiteDataReader re = conn.ExecuteReader();
                SQLiteCommand cmd;
                if (re.Read())
                {
                    // The select's reader is closed before the update runs on the same connection.
                    re.Close();
                    cmd = new SQLiteCommand(sqlconn);

                    String sql = state_str + "=@state ";

                    cmd.CommandText = "update MessageCenterRecord set " + sql + " where  QuestionId=@QuestionId ;";
                    // The bool is bound as given, so the flag can be cleared as well as set.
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
                // The four user_module values in this check see SA, trouble_book and question
                // orders, and every other user sees trouble_book only. A null current user throws
                // inside the try block, so the list comes back empty.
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
                // Unlike the full order list, the privileged set here covers SA and question only,
                // without trouble_book.
                if (Global.getCurrentUser().user_module == "official" || Global.getCurrentUser().user_module == "super_master" || Global.getCurrentUser().user_module == "bk_master" || Global.getCurrentUser().user_module == "GroupAdminAssistant")
                {
                    message_type = "    MessageCenterRecord.QUESTION_TYPE IN ('SA','question') ";
                }
                else
                {
                    message_type = "    MessageCenterRecord.QUESTION_TYPE IN ('trouble_book') ";
                }
                // A row must match both status and SenderCode. Rows whose QuestionId is empty or 0
                // are left out.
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
                // Because of the status<>7 filter, state 7 always returns an empty list. The
                // default sid "" matches only rows whose SenderCode is empty.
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
                // Returns at most 200 rows for the role, ordered by ClientName from highest to
                // lowest.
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
                // Rows with ClientName at or above start_time come back in ascending order, at
                // most 100. The bound is inclusive, so passing the last ClientName of one page as
                // start_time returns that row again at the top of the next page.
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
        #endregion
    }
}
