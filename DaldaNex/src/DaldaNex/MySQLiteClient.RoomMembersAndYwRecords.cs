/*
 * Keeps chat room names, per-room member lists and per-account message records in SQLite
 * databases, opening each connection lazily and caching it for reuse. The room-name connection
 * lives in chatroomSQL and is created under mutex1; member connections are cached in
 * chatroomMemberSQL by room jid; message-record connections are cached in HistorySQL under the key
 * "yw" plus the account, with lookup and creation done while locking that dictionary. Each method
 * gets or opens its connection, runs parameterized commands, and on an exception logs through
 * Global.Log and returns a default value. Message inserts skip any UID that already exists, while
 * updates refuse to lower a stored send status and build their SET clause from the caller's flags.
 */
using DaldaNex.BaseClass;
using DaldaNex.Helper;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace DaldaNex
{
    public partial class MySQLiteClient
    {
        /// <summary>
        /// Returns false in only two cases: the new name contains "@", or the stored row already
        /// has a proper name with a later modify time. Every other outcome returns true, including
        /// a null argument or a database error. The method has no await, so it runs to completion
        /// on the caller's thread.
        /// </summary>
        public async Task<bool> UpdateChatroom(string roomjid, string roomname, string modifytime)
        {
            try
            {
                // A name containing "@" is treated as not a real room name and is never stored;
                // the check at the stored row mirrors this by letting such names be overwritten
                // whatever their time.
                if (roomname.IndexOf("@") >= 0)
                {
                    return false;
                }
                try
                {
                    // The lock covers both the lazy creation of the shared chatroom connection and
                    // the read-then-write sequence, so two callers cannot both see "no row" and
                    // insert the same jid.
                    lock (mutex1)
                    {
                        if (chatroomSQL == null)
                        {
                            chatroomSQL = InitSQL(ChatroomPath, "chatroom", SQLType.ChatroomInfo);
                        }
                        var chatroominfo = new ChatroomInfo() { RoomJID = roomjid, RoomName = roomname, ModifyTime = modifytime };

                        var command = new SQLiteCommand(chatroomSQL);
                        command.CommandText = "select * from ChatroomInfo where RoomJID=@RoomJID;";
                        command.Parameters.Add(new SQLiteParameter("@RoomJID", roomjid));
                        var reader = command.ExecuteReader();
                        if (reader.Read())
                        {
                            string t = string.Empty;
                            string name = string.Empty;
                            try
                            {
                                // Ordinal positions 2 and 4 of the select * row are read as the
                                // stored name and time. A NULL or non-text value throws here, both
                                // fall back to empty, and the update then proceeds
                                // unconditionally.
                                name = reader.GetString(2);
                                t = reader.GetString(4);
                            }
                            catch (Exception)
                            {
                                t = string.Empty;
                                name = string.Empty;
                            }

                            // The times are compared as strings using culture-sensitive ordering,
                            // so they only sort correctly when they share a fixed-width format.
                            // For example, stored "0005" against incoming "0003" gives CompareTo <
                            // 0 and the update is refused, while incoming "0007" overwrites the
                            // row.
                            if (!string.IsNullOrEmpty(name) && name.IndexOf("@") < 0 && !string.IsNullOrEmpty(t) && modifytime.CompareTo(t) < 0)
                            {
                                return false;
                            }
                            //更新
                            var cmd = new SQLiteCommand(chatroomSQL);
                            cmd.CommandText = "update ChatroomInfo set RoomName=@RoomName,ModifyTime=@ModifyTime where RoomJID=@RoomJID;";
                            cmd.Parameters.Add(new SQLiteParameter("@RoomName", chatroominfo.RoomName));
                            cmd.Parameters.Add(new SQLiteParameter("@ModifyTime", chatroominfo.ModifyTime));
                            cmd.Parameters.Add(new SQLiteParameter("@RoomJID", chatroominfo.RoomJID));
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            //添加
                            var cmd = new SQLiteCommand(chatroomSQL);
                            // MemberCount comes from the freshly built ChatroomInfo, which sets
                            // only the jid, name and time, so the row gets that type's default
                            // count.
                            cmd.CommandText = "insert into ChatroomInfo(RoomJID,RoomName,MemberCount,ModifyTime) Values(@RoomJID,@RoomName,@MemberCount,@ModifyTime);";
                            cmd.Parameters.Add(new SQLiteParameter("@RoomJID", chatroominfo.RoomJID));
                            cmd.Parameters.Add(new SQLiteParameter("@RoomName", chatroominfo.RoomName));
                            cmd.Parameters.Add(new SQLiteParameter("@MemberCount", chatroominfo.MemberCount));
                            cmd.Parameters.Add(new SQLiteParameter("@ModifyTime", chatroominfo.ModifyTime));
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception e)
                {
                    // A database failure is only logged, and the method still reports true.
                    Global.Log.Error("update chatroom Name failed,the reason is:" + e.Message.ToString());
                }
                return true;
            }
            catch (Exception)
            {
            }
            return true;
        }
        /// <summary>
        /// Returns null when no connection can be opened, otherwise a list that may be empty. Any
        /// row that fails conversion, such as one with a NULL column, is skipped silently, so the
        /// list can be shorter than the table.
        /// </summary>
        public async Task<List<BaseClass.ChatroomMemberInfo>> QueryAllChatroomMembersAsync(string roomjid)
        {
            var result = new List<BaseClass.ChatroomMemberInfo>();
            try
            {
                SQLiteConnection connection = null;
                #region 聊天室成员表

                // Each room has its own database, opened by InitSQL from ChatroomPath and the room
                // jid. A connection is cached only when it is non-null, so a failed open is
                // retried on the next call.
                if (chatroomMemberSQL.ContainsKey(roomjid))
                {
                    connection = chatroomMemberSQL[roomjid] as SQLiteConnection;
                }
                else
                {
                    connection = InitSQL(ChatroomPath, roomjid, SQLType.Chatroom);
                    if (connection != null)
                    {
                        chatroomMemberSQL.Add(roomjid, connection);
                    }
                }
                #endregion
                if (connection == null)
                {
                    return null;
                }
                var command = new SQLiteCommand(connection);
                command.CommandText = "select * from ChatroomMemberInfo;";
                var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        var record = new BaseClass.ChatroomMemberInfo();
                        // Columns are read by position (0 ID, 1 UserJID, 2 Nick, 3 UserRole), so
                        // this relies on the table's column order.
                        record.ID = reader.GetInt32(0);
                        record.UserJID = reader.GetString(1);
                        record.Nick = reader.GetString(2);
                        record.UserRole = reader.GetString(3);
                        result.Add(record);
                    }
                    catch (Exception)
                    {
                    }
                }

            }
            catch (Exception e)
            {
                Global.Log.Error("query room members of room with jid=" + roomjid + " failed,the reason is:" + e.Message.ToString());
            }
            return result;
        }
        /// <summary>
        /// Writes each member with its own statement and no transaction. A failing member is logged
        /// and skipped while the rest continue. False is returned only when the connection cannot
        /// be opened; a null list throws, is logged by the outer catch, and still yields true.
        /// </summary>
        public async Task<bool> AddRoomMembersAsync(string roomjid, List<BaseClass.ChatroomMemberInfo> list)
        {
            try
            {
                #region 聊天室成员表

                SQLiteConnection connection = null;
                if (chatroomMemberSQL.ContainsKey(roomjid))
                {
                    connection = chatroomMemberSQL[roomjid] as SQLiteConnection;
                }
                else
                {
                    connection = InitSQL(ChatroomPath, roomjid, SQLType.Chatroom);
                    if (connection != null)
                    {
                        chatroomMemberSQL.Add(roomjid, connection);
                    }
                }
                #endregion
                if (connection == null)
                {
                    return false;
                }
                foreach (var item in list)
                {
                    try
                    {
                        var cmd = new SQLiteCommand(connection);
                        // "replace into" is SQLite's insert-or-replace: when a uniqueness
                        // constraint on the table is hit, the old row is deleted and the new one
                        // inserted. Without such a constraint every call simply adds rows.
                        cmd.CommandText = "replace into ChatroomMemberInfo(UserJID,Nick,UserRole)Values(@UserJID,@Nick,@UserRole)";
                        cmd.Parameters.Add(new SQLiteParameter("@UserJID", item.UserJID));
                        cmd.Parameters.Add(new SQLiteParameter("@Nick", item.Nick));
                        cmd.Parameters.Add(new SQLiteParameter("@UserRole", item.UserRole));
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception e)
                    {
                        Global.Log.Error("insert room member with jid=" + item.UserJID + " into room " + roomjid + " failed,the reason is:" + e.Message.ToString());
                    }
                }

            }
            catch (Exception e)
            {
                Global.Log.Error("add members into room failed,the reason is:" + e.Message.ToString());
            }
            return true;
        }
        /// <summary>
        /// Returns null when no connection can be opened, an empty string when no row has role
        /// 'owner', and otherwise the first owner row's jid with everything from the first "@"
        /// removed. For example, "u100@host" becomes "u100".
        /// </summary>
        public async Task<string> QueryChatroomOwnerAsync(string roomjid)
        {
            var result = string.Empty;
            try
            {
                SQLiteConnection connection = null;
                if (chatroomMemberSQL.ContainsKey(roomjid))
                {
                    connection = chatroomMemberSQL[roomjid] as SQLiteConnection;
                }
                else
                {
                    connection = InitSQL(ChatroomPath, roomjid, SQLType.Chatroom);
                    if (connection != null)
                    {
                        chatroomMemberSQL.Add(roomjid, connection);
                    }
                }
                if (connection == null)
                {
                    return null;
                }
                var command = new SQLiteCommand(connection);
                command.CommandText = "select UserJID from ChatroomMemberInfo where UserRole = 'owner';";
                var reader = command.ExecuteReader();
                if (reader.Read())
                {
                    try
                    {
                        result = reader.GetString(0);
                        var rec = result.IndexOf("@");
                        // The test is rec > 0 rather than >= 0, so a jid that starts with "@" is
                        // returned whole.
                        if (rec > 0)
                        {
                            result = result.Substring(0, rec);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("query Owner of room with jid=" + roomjid + " failed,the reason is:" + e.Message.ToString());
            }
            return result;
        }
        /// <summary>
        /// Builds the record with MessageHelper.ConvertToMessageRecord and updates the row with the
        /// same UID if one exists. When no row exists it hands the original data to
        /// YwUpdateMessageRecord and ignores that call's result. False means no connection, a
        /// rejected status downgrade, or a logged exception.
        /// </summary>
        public async Task<bool> UpdateYwMessageRecordAsync(string account, MessageData data, bool isupdatetime, bool isupdatecontent)
        {
            var entity = DaldaNex.Helper.MessageHelper.ConvertToMessageRecord(data);
            SQLiteConnection connection = null;
            string username = "yw" + account;
            try
            {
                #region 消息记录表
                // Locking the HistorySQL dictionary makes lookup and insertion a single step, so
                // concurrent callers for the same account do not both add a connection. The
                // queries that follow run outside the lock.
                lock (HistorySQL)
                {
                    if (HistorySQL.ContainsKey(username))
                    {
                        connection = HistorySQL[username] as SQLiteConnection;
                    }
                    else
                    {
                        connection = YwInitSQL(HistoryPath, username, SQLType.History);
                        if (connection != null)
                        {
                            HistorySQL.Add(username, connection);
                        }
                    }
                }
                #endregion
                if (connection == null)
                {
                    return false;
                }

                var cmd = new SQLiteCommand(connection);
                cmd.CommandText = "select * from MessageRecord where UID=@UID;";
                cmd.Parameters.Add(new SQLiteParameter("@UID", entity.UID));
                var reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    // Ordinal 6 is taken as the stored send status and ordinal 10 as the stored
                    // direction. The stored direction replaces whatever the conversion produced
                    // and decides which columns are written.
                    var oldSendStatus = reader.GetInt32(6);
                    entity.Direction = reader.GetInt32(10);
                    // A stored status of 3 can be overwritten by any status. Otherwise a lower
                    // incoming status is refused: stored 2 with incoming 1 returns false, while
                    // stored 3 with incoming 1 goes ahead.
                    if (oldSendStatus != 3)
                    {
                        if (oldSendStatus > entity.SendStatus)
                        {
                            return false;
                        }
                    }

                    cmd = new SQLiteCommand(connection);
                    // The optional content and time fragments each end with a comma because the
                    // status fragment follows them.
                    cmd.CommandText = "update MessageRecord set ";
                    if (isupdatecontent)
                    {
                        cmd.CommandText = cmd.CommandText + "SendAccount=@SendAccount,Message=@Message,";
                    }
                    if (isupdatetime)
                    {
                        cmd.CommandText = cmd.CommandText + "SendTime=@SendTime,";
                    }
                    if (entity.Direction != 2)
                    {
                        cmd.CommandText = cmd.CommandText + "SendStatus=@SendStatus,SendStatusDesc=@SendStatusDesc";
                    }
                    // The WHERE clause also requires Direction < 2. A row whose stored direction
                    // is 2 or more is found by the select above but left unchanged here, and the
                    // method still returns true.
                    cmd.CommandText = cmd.CommandText + " where UID=@UID and Direction<2;";
                    if (isupdatecontent)
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@SendAccount", entity.SendAccount));
                        cmd.Parameters.Add(new SQLiteParameter("@Message", entity.Message));
                    }
                    if (isupdatetime)
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@SendTime", entity.SendTime));
                    }
                    cmd.Parameters.Add(new SQLiteParameter("@SendStatus", entity.SendStatus));
                    cmd.Parameters.Add(new SQLiteParameter("@SendStatusDesc", entity.SendStatusDesc));
                    cmd.Parameters.Add(new SQLiteParameter("@UID", entity.UID));
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    // Reached only when no row with this UID exists.
                    YwUpdateMessageRecord(account, data, isupdatetime, isupdatecontent);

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
        /// Same flow as UpdateYwMessageRecordAsync, but the record is built with
        /// ConvertToYwMessageRecord and nothing happens when the UID is absent. In that case the
        /// method returns true without writing.
        /// </summary>
        public async Task<bool> YwUpdateMessageRecordAsync(string account, MessageData data, bool isupdatetime, bool isupdatecontent)
        {
            var entity = ConvertToYwMessageRecord(data);
            SQLiteConnection connection = null;
            string username = "yw" + account;
            try
            {
                #region 消息记录表
                // Same lock-guarded lookup or creation of the per-account connection as the other
                // message-record methods, keyed by "yw" plus the account.
                lock (HistorySQL)
                {
                    if (HistorySQL.ContainsKey(username))
                    {
                        connection = HistorySQL[username] as SQLiteConnection;
                    }
                    else
                    {
                        connection = YwInitSQL(HistoryPath, username, SQLType.History);
                        if (connection != null)
                        {
                            HistorySQL.Add(username, connection);
                        }
                    }
                }
                #endregion
                if (connection == null)
                {
                    return false;
                }

                var cmd = new SQLiteCommand(connection);
                cmd.CommandText = "select * from MessageRecord where UID=@UID;";
                cmd.Parameters.Add(new SQLiteParameter("@UID", entity.UID));
                var reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    // Same status rule as above: stored status 3 is always replaceable, and any
                    // other stored status blocks a lower incoming one.
                    var oldSendStatus = reader.GetInt32(6);
                    entity.Direction = reader.GetInt32(10);
                    if (oldSendStatus != 3)
                    {
                        if (oldSendStatus > entity.SendStatus)
                        {
                            return false;
                        }
                    }

                    cmd = new SQLiteCommand(connection);
                    cmd.CommandText = "update MessageRecord set ";
                    if (isupdatecontent)
                    {
                        cmd.CommandText = cmd.CommandText + "SendAccount=@SendAccount,Message=@Message,";
                    }
                    if (isupdatetime)
                    {
                        cmd.CommandText = cmd.CommandText + "SendTime=@SendTime,";
                    }
                    if (entity.Direction != 2)
                    {
                        cmd.CommandText = cmd.CommandText + "SendStatus=@SendStatus,SendStatusDesc=@SendStatusDesc";
                    }
                    cmd.CommandText = cmd.CommandText + " where UID=@UID and Direction<2;";
                    if (isupdatecontent)
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@SendAccount", entity.SendAccount));
                        cmd.Parameters.Add(new SQLiteParameter("@Message", entity.Message));
                    }
                    if (isupdatetime)
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@SendTime", entity.SendTime));
                    }
                    cmd.Parameters.Add(new SQLiteParameter("@SendStatus", entity.SendStatus));
                    cmd.Parameters.Add(new SQLiteParameter("@SendStatusDesc", entity.SendStatusDesc));
                    cmd.Parameters.Add(new SQLiteParameter("@UID", entity.UID));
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
        /// Counts every row in the account's MessageRecord table. It returns 0 both when the
        /// connection cannot be opened and when the query throws (the throw is logged), so 0 does
        /// not always mean an empty table.
        /// </summary>
        public async Task<long> QueryYwMessageRecordCountAsync(string account)
        {
            long count = 0;
            SQLiteConnection connection = null;
            string username = "yw" + account;
            try
            {
                #region 消息记录表
                lock (HistorySQL)
                {
                    if (HistorySQL.ContainsKey(username))
                    {
                        connection = HistorySQL[username] as SQLiteConnection;
                    }
                    else
                    {
                        connection = YwInitSQL(HistoryPath, username, SQLType.History);
                        if (connection != null)
                        {
                            HistorySQL.Add(username, connection);
                        }
                    }
                }
                #endregion
                if (connection == null)
                {
                    return 0;
                }
                var command = new SQLiteCommand(connection);
                command.CommandText = "select COUNT(*) from MessageRecord ;";
                var reader = command.ExecuteReader();
                if (reader.Read())
                {
                    count = reader.GetInt64(0);
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("query ywmessage record count of " + account + " failed,the reason is:" + e.Message.ToString());
            }
            return count;
        }
        /// <summary>
        /// Adds a record only when its UID is not already stored, and never overwrites an existing
        /// one. A system notification with empty content is refused with false. True is returned
        /// when the UID already exists, after a successful insert, and also after a logged
        /// exception.
        /// </summary>
        public async Task<bool> InserYwMessageRecordAsync(string account, MessageData data)
        {
            if (data.MessageType == MessageData.ClientMessageType.SystemNotify && string.IsNullOrEmpty(data.MessageContent))
            {
                return false;
            }
            SQLiteConnection connection = null;
            string username = "yw" + account;
            try
            {
                #region 消息记录表
                lock (HistorySQL)
                {
                    if (HistorySQL.ContainsKey(username))
                    {
                        connection = HistorySQL[username] as SQLiteConnection;
                    }
                    else
                    {
                        connection = YwInitSQL(HistoryPath, username, SQLType.History);
                        // If adding the connection to the cache throws, the exception is swallowed
                        // and the freshly opened connection is still used for this call.
                        try
                        {
                            if (connection != null)
                            {
                                HistorySQL.Add(username, connection);
                            }
                        }
                        catch(Exception)
                        {
                        }
                    }
                }
                #endregion
                if (connection == null)
                {
                    return false;
                }
                // Conversion happens only after a connection exists, so data that fails to convert
                // surfaces through the logged catch and the method returns true.
                var entity = ConvertToYwMessageRecord(data);
                var cmd = new SQLiteCommand(connection);
                cmd.CommandText = "select * from MessageRecord where UID=@UID;";
                cmd.Parameters.Add(new SQLiteParameter("@UID", entity.UID));
                var reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    // An existing UID counts as success, so repeated delivery of the same message
                    // leaves the first stored copy untouched.
                    return true;
                }
                else
                {
                    cmd = new SQLiteCommand(connection);
                    // Writes all 14 columns from the converted entity, including Direction,
                    // HasRead, EnterCode and QuestionId, which the update methods never touch.
                    cmd.CommandText = "Insert into MessageRecord(UID,SendAccount,MemberAccount,SendName,Message,SendStatus,SendStatusDesc,SendTime,DeviceType,Direction,Type,HasRead,EnterCode,QuestionId)Values(@UID,@SendAccount,@MemberAccount,@SendName,@Message,@SendStatus,@SendStatusDesc,@SendTime,@DeviceType,@Direction,@Type,@HasRead,@EnterCode,@QuestionId);";
                    cmd.Parameters.Add(new SQLiteParameter("@UID", entity.UID));
                    cmd.Parameters.Add(new SQLiteParameter("@SendAccount", entity.SendAccount));
                    cmd.Parameters.Add(new SQLiteParameter("@MemberAccount", entity.MemberAccount));
                    cmd.Parameters.Add(new SQLiteParameter("@SendName", entity.SendName));
                    cmd.Parameters.Add(new SQLiteParameter("@Message", entity.Message));
                    cmd.Parameters.Add(new SQLiteParameter("@SendStatus", entity.SendStatus));
                    cmd.Parameters.Add(new SQLiteParameter("@SendStatusDesc", entity.SendStatusDesc));
                    cmd.Parameters.Add(new SQLiteParameter("@SendTime", entity.SendTime));
                    cmd.Parameters.Add(new SQLiteParameter("@DeviceType", entity.DeviceType));
                    cmd.Parameters.Add(new SQLiteParameter("@Direction", entity.Direction));
                    cmd.Parameters.Add(new SQLiteParameter("@Type", entity.Type));
                    cmd.Parameters.Add(new SQLiteParameter("@HasRead", entity.HasRead));
                    cmd.Parameters.Add(new SQLiteParameter("@EnterCode", entity.EnterCode));
                    cmd.Parameters.Add(new SQLiteParameter("@QuestionId", entity.QuestionId));
                    cmd.ExecuteNonQuery();

                }
            }
            catch (Exception e)
            {

                // Insert failures are only logged; the method's final return still reports true.
                Global.Log.Error("insert yw MessageRecord failed ,the reason is:" + e.Message.ToString());
            }
            return true;
        }
    }
}
