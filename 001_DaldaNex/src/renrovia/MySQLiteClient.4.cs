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
        /// None of the async methods in this region await anything, so each runs to completion on
        /// the caller's thread before its Task is returned. Every method catches its own exceptions
        /// and only logs them, so callers see false, 0, null or an empty list instead of an
        /// exception.
        /// </summary>
        public async Task<Boolean> YwAddMessageRecord(String account, MessageData data)
        {
            try
            {
                // The connection is created on first use and cached in the field. If YwInitSQL
                // returns null, the field stays null and the next call tries again.
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", MySQLiteClient.SQLType.YwMessageCenter); ;
                }
                SQLiteConnection sqlconn = YwMessageCenterSQL;
                // A null connection at this point means initialisation failed, and the method
                // reports false without touching the database.
                if (sqlconn == null)
                {
                    return false;
                }
                SQLiteCommand conn = new SQLiteCommand(sqlconn);
                conn.CommandText = "insert into  MessageRecord(*) values (null,@account,@question_id,@content,@message_id,@message_type,@question_sid,@user_id,@user_name,@file_url,@file_name,@file_size,@audio_duration,@message_status,@time,@read_time,@image_link,@image_height,@image_width,@m_type,@fku,@group_id,@group_ids,@question_state,@question_user_id,@photos,@locationX,@locationY,@locationName,@app_version,@type,@device)";
                conn.Parameters.Add(new SQLiteParameter("@account", account));
                // Null text fields are stored as empty strings and a null audio_duration as 0. The
                // fields from m_type onward have no default, so a null there is passed as it is.
                conn.Parameters.Add(new SQLiteParameter("@question_id", data.question_id ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@content", data.message ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@message_id", data.msg_id ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@message_type", data.message_type));
                conn.Parameters.Add(new SQLiteParameter("@question_sid", data.question_sid ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@user_id", data.user_id ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@user_name", data.user_name ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@file_url", data.fileLink ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@file_name", data.fileName ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@file_size", data.file_size ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@audio_duration", data.audio_duration ?? 0));
                conn.Parameters.Add(new SQLiteParameter("@message_status", data.status));
                conn.Parameters.Add(new SQLiteParameter("@time", data.time ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@read_time", data.read_time ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@image_link", data.imgLink ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@image_height", data.imageHeight ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@image_width", data.imageWidth ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@m_type", data.m_type));
                conn.Parameters.Add(new SQLiteParameter("@fku", data.fku));
                conn.Parameters.Add(new SQLiteParameter("@group_id", data.group_id));
                conn.Parameters.Add(new SQLiteParameter("@group_ids", data.group_ids));
                conn.Parameters.Add(new SQLiteParameter("@question_state", data.question_state));
                conn.Parameters.Add(new SQLiteParameter("@question_user_id", data.question_user_id));
                conn.Parameters.Add(new SQLiteParameter("@photos", data.photos));
                conn.Parameters.Add(new SQLiteParameter("@locationX", data.locationX));
                conn.Parameters.Add(new SQLiteParameter("@locationY", data.locationY));
                conn.Parameters.Add(new SQLiteParameter("@locationName", data.locationName));
                conn.Parameters.Add(new SQLiteParameter("@app_version", data.app_version));
                conn.Parameters.Add(new SQLiteParameter("@type", data.type));
                // device is always this fixed text, whatever the MessageData holds.
                conn.Parameters.Add(new SQLiteParameter("@device", "windows phone"));
                conn.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("add message record failed,the reason is:" + e.Message.ToString());
                return false;
            }
            return true;


        }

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

        public async Task<Boolean> YwUpdateMessageRecord(String account, MessageData data, Boolean isUpdateTime = false, Boolean isUpdateContent = false)
        {
            try
            {
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", MySQLiteClient.SQLType.YwMessageCenter); ;
                }
                SQLiteConnection sqlconn = YwMessageCenterSQL;
                if (sqlconn == null)
                {
                    return false;
                }
                SQLiteCommand conn = new SQLiteCommand(YwMessageCenterSQL);
                conn.CommandText = "select * from  yw_messageCenter where account =@account and  message_id=@message_id;";
                conn.Parameters.Add(new SQLiteParameter("@account", account));
                conn.Parameters.Add(new SQLiteParameter("@message_id", data.msg_id));
                SQLiteDataReader read = conn.ExecuteReader();
                SQLiteCommand cmd;
                String update_str = "";
                // Each flag assignment replaces the previous string, so the combined case must
                // come last. Time alone sets one column, content alone sets four, and both
                // together set all five.
                if (isUpdateTime)
                {
                    update_str = "time=@time";
                }
                if (isUpdateContent)
                {
                    update_str = "message_status=@message_status ,message_type=@message_type,sid=@sid,question_sid=@question_sid";
                }
                if (isUpdateTime && isUpdateContent)
                {
                    update_str = "message_status=@message_status ,message_type=@message_type,sid=@sid,question_sid=@question_sid,time=@time";
                }
                // An existing row for this account and message_id is updated in place. Otherwise
                // the whole message is inserted.
                if (read.Read())
                {
                    cmd = new SQLiteCommand(sqlconn);
                    cmd.CommandText = "update yw_messageCenter set " + update_str + " where  message_id=@message_id ;";
                    cmd.Parameters.Add(new SQLiteParameter("@message_status", data.status));
                    cmd.Parameters.Add(new SQLiteParameter("@message_type", data.message_type));
                    cmd.Parameters.Add(new SQLiteParameter("@time", data.time));
                    cmd.Parameters.Add(new SQLiteParameter("@sid", data.sid));
                    cmd.Parameters.Add(new SQLiteParameter("@question_sid", data.question_sid));
                    cmd.Parameters.Add(new SQLiteParameter("@message_id", data.msg_id));
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    // YwAddMessageRecord has finished by the time this call returns, but its
                    // Boolean result is discarded. This method still returns true when the insert
                    // fails.
                    YwAddMessageRecord(account, data);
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
        /// 更新信息状态
        /// </summary>
        /// <param name="account"></param>
        /// <param name="status"></param>
        /// <param name="desc"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public async Task<Boolean> YwUpdateMessageRecordStatus(String account, int status, String desc, String time)
        {

            try
            {
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", MySQLiteClient.SQLType.YwMessageCenter); ;
                }
                SQLiteConnection sqlconn = YwMessageCenterSQL;
                if (sqlconn == null)
                {
                    return false;
                }
                SQLiteCommand conn = new SQLiteCommand(YwMessageCenterSQL);
                conn.CommandText = "select * from  yw_messageCenter where account =@account and sid =@isid;";
                conn.Parameters.Add(new SQLiteParameter("@account", account));
                conn.Parameters.Add(new SQLiteParameter("@status", status));
                SQLiteDataReader read = conn.ExecuteReader();
                SQLiteCommand cmd;
                if (read.Read())
                {
                    cmd = new SQLiteCommand(sqlconn);
                    cmd.CommandText = "update yw_messageCenter set message_status=@message_status , message_desc=@message_desc  , time=@time where  sid=@isid ;";
                    cmd.Parameters.Add(new SQLiteParameter("@message_status", status));
                    cmd.Parameters.Add(new SQLiteParameter("@message_desc", desc));
                    cmd.Parameters.Add(new SQLiteParameter("@time", time));
                    cmd.Parameters.Add(new SQLiteParameter("@isid", status));
                    cmd.ExecuteNonQuery();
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
        /// 见消息是否存在
        /// </summary>
        /// <param name="account"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<Boolean> YwIsExsitMessage(String account, String id)
        {
            try
            {
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", MySQLiteClient.SQLType.YwMessageCenter); ;
                }
                SQLiteConnection sqlconn = YwMessageCenterSQL;
                if (sqlconn == null)
                {
                    return false;
                }
                SQLiteCommand conn = new SQLiteCommand(YwMessageCenterSQL);
                conn.CommandText = "select * from  yw_messageCenter where account =@account and message_id =@isid;";
                conn.Parameters.Add(new SQLiteParameter("@account", account));
                conn.Parameters.Add(new SQLiteParameter("@isid", id));
                SQLiteDataReader read = conn.ExecuteReader();
                // Only a row matching both account and message_id counts. An error also yields
                // false, so the caller cannot tell failure from absence.
                if (read.Read())
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("get message record failed,the reason is:" + e.Message.ToString());
                return false;
            }
            return false;
        }

        /// <summary>
        /// 清除记录串跃操作中的记录
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async Task<Boolean> ClearYwMessageRecord(String account)
        {
            try
            {
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", MySQLiteClient.SQLType.YwMessageCenter); ;
                }

                SQLiteConnection sqlconn = YwMessageCenterSQL;
                if (sqlconn == null)
                {
                    return false;
                }
                SQLiteCommand conn = new SQLiteCommand(sqlconn);
                // Only rows of message_type 2 or 4 for this account are deleted. Other types and
                // other accounts are kept.
                conn.CommandText = "delete from yw_messageCenter where account =@account and message_type in (2,4)";
                conn.Parameters.Add(new SQLiteParameter("@account", account));
                conn.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("add message record failed,the reason is:" + e.Message.ToString());
                return false;
            }
            return true;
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

        public async Task<Boolean> YwAddMessageCenterRecord(MessageCenterRecord record)
        {

            try
            {
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", MySQLiteClient.SQLType.YwMessageCenter); ;
                }
                SQLiteConnection sqlconn = YwMessageCenterSQL;
                if (sqlconn == null)
                {
                    return false;
                }
                SQLiteCommand conn = new SQLiteCommand(sqlconn);
                // A parameter name that appears more than once in the statement fills every place
                // with the same value. For example, @IsClosed fills three columns and
                // @LastDispatchCode fills two.
                conn.CommandText = "insert into  MessageCenterRecord(*) values (null,@QuestionId,@QuestionTitle,@QuestionState,@QuestionDescription,@CreatedAt,@SenderCode,@QUESTION_TYPE,@LastSender,@LastMessage,@LastDispatchCode,@LastDispatchCode,@status,@QuestionSid,@IsOwner,@IsCoWorker,@SpTypeName,@ChuanYue,@CuiDan,@HongDan,@Role,@UnreadCount,@IsClosed,@IsOwner,@IsClosed,@SchoolName,@IsClosed,@GroupJID,@ClientName,@isPUSH)";
                // QuestionId is the one text field here without an empty-string default.
                conn.Parameters.Add(new SQLiteParameter("@QuestionId", record.QuestionId));
                conn.Parameters.Add(new SQLiteParameter("@QuestionTitle", record.QuestionTitle ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@QuestionState", record.QuestionState ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@QuestionDescription", record.QuestionDescription ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@CreatedAt", record.CreatedAt ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@SenderCode", record.SenderCode ?? ""));
                // QUESTION_TYPE is filled from SpTypeName here, so both columns hold the same
                // text.
                conn.Parameters.Add(new SQLiteParameter("@QUESTION_TYPE", record.SpTypeName ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@LastSender", record.LastSender ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@LastMessage", record.LastMessage ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@LastDispatchCode", record.LastDispatchCode ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@LastDispatchCode", record.LastDispatchCode ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@status", record.status ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@QuestionSid", record.QuestionSid ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@IsOwner", record.IsOwner ?? false));
                conn.Parameters.Add(new SQLiteParameter("@IsCoWorker", record.IsCoWorker ?? false));
                conn.Parameters.Add(new SQLiteParameter("@SpTypeName", record.SpTypeName ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@ChuanYue", record.ChuanYue ?? false));
                conn.Parameters.Add(new SQLiteParameter("@CuiDan", record.CuiDan ?? false));
                conn.Parameters.Add(new SQLiteParameter("@HongDan", record.HongDan ?? false));
                conn.Parameters.Add(new SQLiteParameter("@Role", record.Role ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@UnreadCount", record.UnreadCount ?? 0));
                conn.Parameters.Add(new SQLiteParameter("@IsClosed", record.IsClosed ?? false));
                conn.Parameters.Add(new SQLiteParameter("@IsOwner", record.IsOwner ?? false));
                conn.Parameters.Add(new SQLiteParameter("@IsClosed", record.IsClosed ?? false));
                conn.Parameters.Add(new SQLiteParameter("@SchoolName", record.SchoolName ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@IsClosed", record.IsClosed ?? false));
                conn.Parameters.Add(new SQLiteParameter("@GroupJID", record.GroupJID ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@ClientName", record.ClientName ?? ""));
                // Every new row starts with isPUSH set to "0", whatever the record carries.
                conn.Parameters.Add(new SQLiteParameter("@isPUSH", "0"));
                conn.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("add messageCenter record failed,the reason is:" + e.Message.ToString());
                return false;
            }
            return true;


        }
        /// <summary>
        /// 添加历史专家群的工单
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public async Task<Boolean> AddHistoryMessageCenterRecord(MessageCenterRecord record)
        {

            try
            {
                if (MessageCenterSQL == null)
                {
                    // The history and expert-group tables live in a separate database, held in
                    // MessageCenterSQL, that uses the same table name MessageCenterRecord as
                    // yw_messageCenter. Which field a method uses decides which database it
                    // touches.
                    MessageCenterSQL = YwInitSQL(HistoryPath, "ExpertmessageCenter", MySQLiteClient.SQLType.MessageCenter); ;
                }
                SQLiteConnection sqlconn = MessageCenterSQL;
                if (sqlconn == null)
                {
                    return false;
                }
                SQLiteCommand conn = new SQLiteCommand(sqlconn);
                conn.CommandText = "insert into  MessageCenterRecord(*) values (null,@QuestionId,@QuestionTitle,@QuestionState,@QuestionDescription,@CreatedAt,@SenderCode,@QUESTION_TYPE,@LastSender,@LastMessage,@LastDispatchCode,@LastDispatchCode,@status,@QuestionSid,@IsOwner,@IsCoWorker,@SpTypeName,@ChuanYue,@CuiDan,@HongDan,@Role,@UnreadCount,@IsClosed,@IsOwner,@IsClosed,@SchoolName,@IsClosed,@GroupJID,@ClientName,@isPUSH)";
                conn.Parameters.Add(new SQLiteParameter("@QuestionId", record.QuestionId ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@QuestionTitle", record.QuestionTitle ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@QuestionState", record.QuestionState ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@QuestionDescription", record.QuestionDescription ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@CreatedAt", record.CreatedAt ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@SenderCode", record.SenderCode ?? ""));
                // In this table QUESTION_TYPE takes Role, while YwAddMessageCenterRecord fills it
                // from SpTypeName.
                conn.Parameters.Add(new SQLiteParameter("@QUESTION_TYPE", record.Role ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@LastSender", record.LastSender ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@LastMessage", record.LastMessage ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@LastDispatchCode", record.LastDispatchCode ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@LastDispatchCode", record.LastDispatchCode ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@status", record.status ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@QuestionSid", record.QuestionSid ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@IsOwner", record.IsOwner ?? false));
                conn.Parameters.Add(new SQLiteParameter("@IsCoWorker", record.IsCoWorker ?? false));
                conn.Parameters.Add(new SQLiteParameter("@SpTypeName", record.SpTypeName ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@ChuanYue", record.ChuanYue ?? false));
                conn.Parameters.Add(new SQLiteParameter("@CuiDan", record.CuiDan ?? false));
                conn.Parameters.Add(new SQLiteParameter("@HongDan", record.HongDan ?? false));
                conn.Parameters.Add(new SQLiteParameter("@Role", record.Role ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@UnreadCount", record.UnreadCount ?? 0));
                conn.Parameters.Add(new SQLiteParameter("@IsClosed", record.IsClosed ?? false));
                conn.Parameters.Add(new SQLiteParameter("@IsOwner", record.IsOwner ?? false));
                conn.Parameters.Add(new SQLiteParameter("@IsClosed", record.IsClosed ?? false));
                conn.Parameters.Add(new SQLiteParameter("@SchoolName", record.SchoolName ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@IsClosed", record.IsClosed ?? false));
                conn.Parameters.Add(new SQLiteParameter("@GroupJID", record.GroupJID ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@ClientName", record.ClientName ?? ""));
                conn.Parameters.Add(new SQLiteParameter("@isPUSH", "0"));
                conn.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("AddHistoryMessageCenterRecord failed,the reason is:" + e.Message.ToString());
                return false;
            }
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

        public async Task<MessageCenterRecord> UpdateHistoryMessageCenterRecordByAccount(MessageCenterRecord record)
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
                cmd.CommandText = "update MessageCenterRecord set LastMessage=@LastMessage  UnreadCount=@UnreadCount  isPUSH=@isPUSH where  Account=@Account ;";
                cmd.Parameters.Add(new SQLiteParameter("@LastMessage", record.LastMessage ?? ""));
                cmd.Parameters.Add(new SQLiteParameter("@UnreadCount", record.UnreadCount));
                cmd.Parameters.Add(new SQLiteParameter("@isPUSH", record.isPUSH));
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("UpdateHistoryMessageCenterRecordByAccount failed" + e.Message.ToString());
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
        public async Task<Boolean> YwUpdateMessageCenterRecordStatus(MessageCenterRecord record, int state)
        {
            try
            {
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", MySQLiteClient.SQLType.YwMessageCenter); ;
                }
                SQLiteConnection sqlconn = YwMessageCenterSQL;
                if (sqlconn == null)
                {
                    return false;
                }
                SQLiteCommand conn = new SQLiteCommand(YwMessageCenterSQL);
                conn.CommandText = "select * from  MessageCenterRecord where QuestionId=@QuestionId ;";
                conn.Parameters.Add(new SQLiteParameter("@QuestionId", record.QuestionId));
                SQLiteDataReader re = conn.ExecuteReader();
                SQLiteCommand cmd;
                // If the row exists, only status is overwritten with state.
                if (re.Read())
                {
                    cmd = new SQLiteCommand(sqlconn);
                    cmd.CommandText = "update MessageCenterRecord set status=@status where  QuestionId=@QuestionId ;";
                    cmd.Parameters.Add(new SQLiteParameter("@status", state));
                    cmd.Parameters.Add(new SQLiteParameter("@QuestionId", record.QuestionId));
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    // A missing row is inserted from the record itself, so the new row's status
                    // comes from record.status, not from state. The insert's result is discarded,
                    // and this method returns true either way.
                    YwAddMessageCenterRecord(record);
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("update message record failed,the reason is:" + e.Message.ToString());
                return false;
            }
            return true;
        }
        public Boolean YwUpdateMessageCenterRecordStatus(String QuestionId, int state)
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
                SQLiteCommand conn = new SQLiteCommand(YwMessageCenterSQL);
                conn.CommandText = "select * from  MessageCenterRecord where QuestionId=@QuestionId ;";
                conn.Parameters.Add(new SQLiteParameter("@QuestionId", QuestionId));
                SQLiteDataReader re = conn.ExecuteReader();
                SQLiteCommand cmd;
                if (re.Read())
                {
                    cmd = new SQLiteCommand(sqlconn);
                    String state_str = "QuestionState";
                    int statu = 0;
                    // Mapping from state to column: values below 6, negatives included, go into
                    // QuestionState as given. 91, 92 and 93 each set one flag column (ChuanYue,
                    // CuiDan or HongDan) to 1 and leave QuestionState alone. Any other value, such
                    // as 7 or 94, also goes into QuestionState as given. Example: state 3 writes
                    // QuestionState=3, and state 92 writes CuiDan=1.
                    if (state < 6)
                    {
                        state_str = "QuestionState";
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

                    // The column name spliced into the statement can only be one of the fixed
                    // literals chosen above. The value itself is always bound through @state.
                    cmd.CommandText = "update MessageCenterRecord set " + sql + " where  QuestionId=@QuestionId ;";
                    cmd.Parameters.Add(new SQLiteParameter("@state", statu));
                    cmd.Parameters.Add(new SQLiteParameter("@QuestionId", QuestionId));
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    // Unlike the async overload, a missing QuestionId inserts nothing and returns
                    // false.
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

        public Boolean YwUpdateMessageCenterRecordSid(String QuestionId, String sid)
        {
            SQLiteConnection sqlconn = null;
            // An empty or null sid returns false before any database work, so a stored QuestionSid
            // is never cleared through this method.
            if (String.IsNullOrEmpty(sid))
            {
                return false;
            }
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
                SQLiteCommand conn = new SQLiteCommand(YwMessageCenterSQL);
                conn.CommandText = "select * from  MessageCenterRecord where QuestionId=@QuestionId ;";
                conn.Parameters.Add(new SQLiteParameter("@QuestionId", QuestionId));
                SQLiteDataReader re = conn.ExecuteReader();
                SQLiteCommand cmd;
                // QuestionSid is changed only for an existing row. A missing QuestionId returns
                // false.
                if (re.Read())
                {
                    cmd = new SQLiteCommand(sqlconn);
                    String state_str = "QuestionSid";
                    String sql = state_str + "=@value ";

                    cmd.CommandText = "update MessageCenterRecord set " + sql + " where  QuestionId=@QuestionId ;";
                    cmd.Parameters.Add(new SQLiteParameter("@value", sid));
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

        public Boolean YwMarkQuestion(String QuestionId, Boolean is_marked)
        {
            try
            {
                SQLiteConnection sqlconn = null;
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", MySQLiteClient.SQLType.YwMessageCenter); ;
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

                // There is no existence check first. Marking a QuestionId that has no row changes
                // nothing but still returns true.
                cmd.CommandText = "update MessageCenterRecord set " + sql + " where  QuestionId=@QuestionId ;";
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

        public Boolean GetYwQuestionMark(String questionid)
        {
            Boolean itemp = false;

            try
            {
                SQLiteConnection sqlconn = null;
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", MySQLiteClient.SQLType.YwMessageCenter); ;
                }
                sqlconn = YwMessageCenterSQL;
                if (sqlconn == null)
                {
                    return false;
                }
                SQLiteCommand cmd;

                cmd = new SQLiteCommand(sqlconn);

                cmd.CommandText = "select * from  MessageCenterRecord where  QuestionId=@QuestionId ;";
                cmd.Parameters.Add(new SQLiteParameter("@QuestionId", questionid));
                SQLiteDataReader read = cmd.ExecuteReader();

                while (read.Read())
                {
                    // The column is read by position 18 of "select *", so this depends on the
                    // column order of MessageCenterRecord. Adding or moving a column before it
                    // changes which value is read. With several matching rows, the last row wins.
                    // With none, the result is false.
                    itemp = read.GetBoolean(18);
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("取工单是否标记异常：原因:" + e.Message.ToString() + "工单号：" + questionid);
                return itemp;
            }

            return itemp;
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
            // A bare id gets Global.chat_room_domain appended, so "12345" is looked up as "12345"
            // followed by that domain. An id that already contains "@" is used unchanged. This
            // runs before the try block, so a null id throws to the caller instead of being
            // logged.
            if (im_group_id.IndexOf("@") < 0)
            {
                im_group_id += Global.chat_room_domain;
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
                else if (state_flag == YwQuestionStatusFlag.hongdan)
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
