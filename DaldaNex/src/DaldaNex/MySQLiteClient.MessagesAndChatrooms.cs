/*
 * Stores and reads chat history and a group chat list in local SQLite files. Each message method
 * looks up the account's history connection in HistorySQL. If the account has none, it opens one
 * with InitSQL and caches it, so later calls for the same account reuse it, and a null connection
 * ends the call early. The message methods read, count, clear and update rows of MessageRecord.
 * The group chat methods share one lazily opened chatroomSQL connection, and AddChatroom and
 * RemoveChatroom run their writes under mutex1.
 */
using System;
using System.Data.SQLite;
using System.Collections.Generic;
using System.Threading.Tasks;
using DaldaNex.Helper;
using System.Windows;

namespace DaldaNex
{
    /// <summary>
    /// since 1.8.2.7,实现和iPelrara PC版sqlite文件的兼容
    /// </summary>
    public partial class MySQLiteClient
    {
        #region 消息记录
        /// <summary>
        /// 查询消息记录
        /// </summary>
        /// <param name="account"></param>
        /// <param name="start"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public async Task<List<MessageData>> GetMessageRecord(string account, int start, int offset)
        {
            // The list is returned as is when a query fails, since the outer catch only logs, so
            // callers get an empty or partial list on error but null when no connection could be
            // opened.
            List<MessageData> list = new List<MessageData>();
            try
            {
                // Unlike the other history methods, this lookup and cache insert happen without
                // taking the HistorySQL lock.
                SQLiteConnection sql = null;
                if (HistorySQL.ContainsKey(account))
                    sql = HistorySQL[account] as SQLiteConnection;
                else
                {
                    sql = this.InitSQL(HistoryPath, account, SQLType.History);
                    if (sql != null)
                        HistorySQL.Add(account, sql);
                }
                if (sql == null)
                    return null;
                SQLiteCommand command = new SQLiteCommand(sql);
                // In SQLite "limit a,b" skips a rows and returns b, so start is the number of
                // newest messages to skip and offset is the page size; for example start=20,
                // offset=10 returns the 21st to 30th newest messages.
                command.CommandText = "select * from MessageRecord order by SendTime Desc limit " + start.ToString() + "," + offset.ToString() + ";";
                SQLiteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // The per-row try means a row that fails to read or convert is skipped
                    // silently while the rest of the page is still returned.
                    try
                    {
                        MessageRecord record = new MessageRecord();
                        // Columns are read by position, so these indexes depend on the column
                        // order of the MessageRecord table and must change with it.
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
                        // ToAccount is not read from the row; it is set to the account whose
                        // database is being read.
                        record.ToAccount = account;
                        // Rows come newest first from the query, and inserting each at index 0
                        // reverses them, so the returned page runs from oldest to newest; with
                        // rows at times 9, 8 and 7, the list ends as 7, 8, 9.
                        list.Insert(0, MessageHelper.ConvertToMessageData(record));
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query message record failed,the reason is:" + ex.Message.ToString());
            }
            return list;
        }

        /// <summary>
        /// 删除MessageRecord表中的所有消息记录
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async Task<bool> ClearMessageRecord(string account)
        {
            // The connection is resolved under the HistorySQL lock so that two callers for the
            // same account do not both open and add a connection.
            SQLiteConnection sql = null;
            bool status = false;
            try
            {
                lock (HistorySQL)
                {
                    if (HistorySQL.ContainsKey(account))
                        sql = HistorySQL[account] as SQLiteConnection;
                    else
                    {
                        sql = this.InitSQL(HistoryPath, account, SQLType.History);
                        if (sql != null)
                            HistorySQL.Add(account, sql);
                    }
                }
                // Returns false without logging when no connection could be opened for the
                // account.
                if (sql == null)
                    return status;

                SQLiteCommand command = new SQLiteCommand(sql);
                // Deletes every row in the account's MessageRecord table with no filter, so the
                // whole history for that account is cleared.
                command.CommandText = "delete from MessageRecord;";
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Global.Log.Error("delete message record of " + account + " failed, the reason is:" + ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 更新消息记录
        /// </summary>
        /// <param name="account"></param>
        /// <param name="data"></param>
        /// <param name="isupdatetime"></param>
        /// <param name="isupdatecontent"></param>
        /// <returns></returns>
        public async Task<bool> UpdateMessageRecord(string account, MessageData data, bool isupdatetime = false, bool isupdatecontent = false)
        {
            // The converted record supplies UID, status, content and time for both the lookup and
            // the update.
            MessageRecord record = MessageHelper.ConvertToMessageRecord(data);
            SQLiteConnection sql = null;
            try
            {
                lock (HistorySQL)
                {
                    if (HistorySQL.ContainsKey(account))
                        sql = HistorySQL[account] as SQLiteConnection;
                    else
                    {
                        sql = this.InitSQL(HistoryPath, account, SQLType.History);
                        if (sql != null)
                            HistorySQL.Add(account, sql);
                    }
                }
                if (sql == null)
                    return false;
                SQLiteCommand command = new SQLiteCommand(sql);
                // The existing row is looked up by UID to decide between updating it and adding a
                // new record.
                command.CommandText = "select * from MessageRecord where UID=@UID;";
                command.Parameters.Add(new SQLiteParameter("@UID", record.UID));
                SQLiteDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    // Column 6 is the stored SendStatus and column 10 the stored Direction. The
                    // record's Direction is overwritten with the stored value, so the caller's
                    // direction never changes an existing row.
                    int oldstatus = reader.GetInt32(6);
                    record.Direction = reader.GetInt32(10);
                    // Unless the stored status is 3, the stored status may not be lowered and the
                    // method returns false. For example, stored 2 and new 1 is refused, stored 1
                    // and new 2 proceeds, and stored 3 accepts any new status.
                    if (oldstatus != 3)
                    {
                        if (oldstatus > record.SendStatus)
                            return false;
                    }
                    SQLiteCommand command2 = new SQLiteCommand(sql);
                    // The SET list is built from the flags: content and sender only when
                    // isupdatecontent, send time only when isupdatetime, and status columns only
                    // when the stored Direction is not 2.
                    command2.CommandText = "update MessageRecord set ";
                    if (isupdatecontent)
                    {
                        command2.CommandText += "SendAccount=@SendAccount,Message=@Message,";
                    }
                    if (isupdatetime)
                    {
                        command2.CommandText += "SendTime=@SendTime,";
                    }
                    if (record.Direction != 2)
                    {
                        command2.CommandText += "SendStatus=@SendStatus,SendStatusDesc=@SendStatusDesc";
                    }
                    // Only rows with Direction below 2 are changed, so a matching UID with a
                    // higher Direction is left as it was.
                    command2.CommandText += " where UID=@UID and Direction<2;";
                    if (isupdatecontent)
                    {
                        command2.Parameters.Add(new SQLiteParameter("@SendAccount", record.SendAccount));
                        command2.Parameters.Add(new SQLiteParameter("@Message", record.Message));
                    }
                    if (isupdatetime)
                    {
                        command2.Parameters.Add(new SQLiteParameter("@SendTime", record.SendTime));
                    }
                    // The status and UID parameters are added every time, even when the status
                    // columns were left out of the SET list.
                    command2.Parameters.Add(new SQLiteParameter("@SendStatus", record.SendStatus));
                    command2.Parameters.Add(new SQLiteParameter("@SendStatusDesc", record.SendStatusDesc));
                    command2.Parameters.Add(new SQLiteParameter("@UID", record.UID));
                    command2.ExecuteNonQuery();
                }
                else
                {
                    // When no row has this UID, the message goes to AddMessageRecord instead, and
                    // the method still returns true unless an exception is thrown.
                    this.AddMessageRecord(account, data);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("update message record failed,the reason is:" + ex.Message.ToString());
                return false;
            }
            return true;
        }
        /// <summary>
        /// 将time之前发出的消息修改为指定状态
        /// </summary>
        /// <param name="account"></param>
        /// <param name="status"></param>
        /// <param name="desc"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public async Task<bool> YwUpdateMessageRecordStatus(string account, int status, string desc, string time)
        {
            // Both the outer and the inner catch log the same message and return false, so a
            // caller cannot tell a connection failure from a failed update.
            try
            {
                SQLiteConnection sql = null;
                lock (HistorySQL)
                {
                    if (HistorySQL.ContainsKey(account))
                        sql = HistorySQL[account] as SQLiteConnection;
                    else
                    {
                        sql = this.InitSQL(HistoryPath, account, SQLType.History);
                        if (sql != null)
                            HistorySQL.Add(account, sql);
                    }
                }
                if (sql == null)
                    return false;
                try
                {
                    SQLiteCommand command = new SQLiteCommand(sql);
                    command.CommandText = "update MessageRecord set ";
                    // Applies status and desc to every row with Direction below 2 and a SendTime
                    // before time. The comparison is made against time as a bound string, so it
                    // only orders correctly when both use the same sortable format.
                    command.CommandText += "SendStatus=@SendStatus,SendStatusDesc=@SendStatusDesc where SendTime<@SendTime and Direction<2;";
                    command.Parameters.Add(new SQLiteParameter("@SendStatus", status));
                    command.Parameters.Add(new SQLiteParameter("@SendStatusDesc", desc));
                    command.Parameters.Add(new SQLiteParameter("@SendTime", time));
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Global.Log.Error("update message record failed,the reason is:" + ex.Message.ToString());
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
        /// 查询账号历史消息记录的数目
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async Task<long> GetMessageCount(string account)
        {
            // Stays 0 when no connection is available or the query fails, so a failure looks the
            // same as an empty history.
            long count = 0;
            try
            {
                SQLiteConnection sql = null;
                lock (HistorySQL)
                {
                    if (HistorySQL.ContainsKey(account))
                        sql = HistorySQL[account] as SQLiteConnection;
                    else
                    {
                        sql = this.InitSQL(HistoryPath, account, SQLType.History);
                        if (sql != null)
                            HistorySQL.Add(account, sql);
                    }
                }
                if (sql == null)
                    return 0;
                SQLiteCommand command = new SQLiteCommand(sql);
                // Counts every row in the account's MessageRecord table; the account only picks
                // which database is opened.
                command.CommandText = "select COUNT(*) from MessageRecord;";
                SQLiteDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    count = reader.GetInt64(0);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query message record count of " + account + " failed,the reason is:" + ex.Message.ToString());
            }
            return count;
        }
        #endregion

        #region 更新消息记录的未读记录数
        /// <summary>
        /// 更新消息记录的未读记录数，此方法仅用于登录时初始化未读消息数
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async Task UpdateMessageUnReadCount(string account)
        {
            try
            {
                SQLiteConnection sql = null;
                lock (HistorySQL)
                {
                    if (HistorySQL.ContainsKey(account))
                        sql = HistorySQL[account] as SQLiteConnection;
                    else
                    {
                        sql = this.InitSQL(HistoryPath, account, SQLType.History);
                        // Any exception from adding the connection to the cache is swallowed, so
                        // the opened connection is still used for the update below.
                        try
                        {
                            if (sql != null)
                                HistorySQL.Add(account, sql);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                if (sql == null)
                    return;
                SQLiteCommand command = new SQLiteCommand(sql);
                // Turns every row with HasRead=1 into HasRead=0 across the account's whole
                // history, whatever its other columns hold.
                command.CommandText = "Update MessageRecord set HasRead=0 Where HasRead=1;";
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("update MessageRecord unread count  failed ,the reason is:" + e.Message.ToString());
            }
        }
        #endregion

        #region 群聊列表缓存
        /// <summary>
        /// 添加或者更新群聊信息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task<bool> AddChatroom(ChatroomInfo info)
        {
            // mutex1 serializes inserts and updates of ChatroomInfo, and it also guards the lazy
            // opening of chatroomSQL by the other writers.
            lock (mutex1)
            {
                try
                {
                    if (this.chatroomSQL == null)
                        this.chatroomSQL = this.InitSQL(this.ChatroomPath, "chatroom", SQLType.ChatroomInfo);
                    SQLiteCommand command = new SQLiteCommand(this.chatroomSQL);
                    // A row for this RoomJID decides between updating the existing entry and
                    // inserting a new one.
                    command.CommandText = "select * from  ChatroomInfo where RoomJID=@RoomJID;";
                    command.Parameters.Add(new SQLiteParameter("@RoomJID", info.RoomJID));
                    SQLiteDataReader reader = command.ExecuteReader();
                    if (reader.Read())
                    {
                        // An existing room is only updated when a name is supplied; with an empty
                        // RoomName the method returns false and the stored member count is not
                        // changed.
                        if (string.IsNullOrEmpty(info.RoomName))
                            return false;
                        SQLiteCommand command2 = new SQLiteCommand(this.chatroomSQL);
                        // Only MemberCount and RoomName are updated; ModifyTime is written on
                        // insert and kept afterwards.
                        command2.CommandText = "update ChatroomInfo set ";//更新群名称、群人数
                        command2.CommandText += " MemberCount=@MemberCount";
                        if (!string.IsNullOrEmpty(info.RoomName))
                        {
                            command2.CommandText += ",RoomName=@RoomName";
                        }
                        command2.CommandText += " where RoomJID=@RoomJID;";
                        if (!string.IsNullOrEmpty(info.RoomName))
                        {
                            command2.Parameters.Add(new SQLiteParameter("@RoomName", info.RoomName));
                        }
                        command2.Parameters.Add(new SQLiteParameter("@MemberCount", info.MemberCount));
                        command2.Parameters.Add(new SQLiteParameter("@RoomJID", info.RoomJID));
                        command2.ExecuteNonQuery();
                    }
                    else
                    {
                        // A new room with no name gets one before insert: the remote lookup is
                        // tried first, then a fixed fallback name.
                        if (string.IsNullOrEmpty(info.RoomName))
                        {
                            string experts = string.Empty;
                            // Uses the part of RoomJID before the first '@' as the lookup key. For
                            // example, "room1@host" gives "room1", while a JID with no '@', or
                            // with '@' first (IndexOf returns 0), is used whole.
                            if (info.RoomJID.IndexOf("@") > 0)
                            {
                                experts = info.RoomJID.Split('@')[0];
                            }
                            else
                            {
                                experts = info.RoomJID;
                            }
                            // This HTTP lookup runs while mutex1 is held, so other AddChatroom and
                            // RemoveChatroom calls wait for it to finish.
                            var expertlist = Global.HttpClient.GetExpertDetail(experts);
                            if (expertlist != null)
                            {
                                // The Title from the lookup becomes the stored room name; a null
                                // result falls through to the fixed name.
                                info.RoomName = expertlist.Title;
                            }
                            else
                            {
                                info.RoomName = "未命名群组";
                            }
                        }
                        SQLiteCommand command2 = new SQLiteCommand(this.chatroomSQL);
                        command2.CommandText = "insert into ChatroomInfo(RoomJID,RoomName,MemberCount,ModifyTime) Values(@RoomJID,@RoomName,@MemberCount,@ModifyTime);";
                        command2.Parameters.Add(new SQLiteParameter("@RoomJID", info.RoomJID));
                        command2.Parameters.Add(new SQLiteParameter("@RoomName", info.RoomName));
                        command2.Parameters.Add(new SQLiteParameter("@MemberCount", info.MemberCount));
                        command2.Parameters.Add(new SQLiteParameter("@ModifyTime", info.ModifyTime));
                        command2.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    Global.Log.Error("Add new Chatroom failed,the reason is:" + ex.Message.ToString());
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// 查询群名称
        /// </summary>
        /// <param name="roomjid"></param>
        /// <returns></returns>
        public async Task<string> GetChatroomName(string roomjid)
        {
            string value = string.Empty;
            try
            {
                // Opens the shared connection lazily like the writers, but without mutex1, so this
                // read can run at the same time as a write.
                if (this.chatroomSQL == null)
                    this.chatroomSQL = this.InitSQL(this.ChatroomPath, "chatroom", SQLType.ChatroomInfo);
                SQLiteCommand command = new SQLiteCommand(this.chatroomSQL);
                command.CommandText = "select * from  ChatroomInfo where RoomJID=@RoomJID;";
                command.Parameters.Add(new SQLiteParameter("@RoomJID", roomjid));
                SQLiteDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    // Column 2 is taken as the room name, which depends on the ChatroomInfo column
                    // order; an unknown RoomJID leaves the empty string.
                    value = reader.GetString(2);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query chatroom name failed,the reason is:" + ex.Message.ToString());
                // An error also gives an empty string, so callers cannot tell a failed query from
                // a room with no stored name.
                value = string.Empty;
            }
            return value;
        }
        /// <summary>
        /// 删除群聊缓存
        /// </summary>
        /// <param name="roomjid"></param>
        public async Task<bool> RemoveChatroom(string roomjid)
        {
            lock (mutex1)
            {
                try
                {
                    if (this.chatroomSQL == null)
                        this.chatroomSQL = this.InitSQL(this.ChatroomPath, "chatroom", SQLType.ChatroomInfo);
                    SQLiteCommand command = new SQLiteCommand(this.chatroomSQL);
                    // Returns true even when no row matched, since the number of affected rows is
                    // not checked.
                    command.CommandText = "delete from  ChatroomInfo where RoomJID=@RoomJID;";
                    command.Parameters.Add(new SQLiteParameter("@RoomJID", roomjid));
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Global.Log.Error("delete Chatroom failed,the reason is:" + ex.Message.ToString());
                    return false;
                }
                return true;
            }
        }
        #endregion

    }
}
