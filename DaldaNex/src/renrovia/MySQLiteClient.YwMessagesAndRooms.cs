/*
 * Persists chat data to per-account and per-room SQLite databases: message history rows, message
 * counts by question id, chatroom names and member counts, room admin lists, and the owner of a
 * room. Each method first gets a connection, either from a dictionary cache keyed by room JID or
 * by "yw" plus the account, or from a lazily created shared field, creating and caching one on
 * first use. It then runs parameterised select/update/insert commands. Errors are caught and
 * logged or ignored, so callers learn of failure only through the returned value, and in several
 * methods not at all.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Text;
using System.Threading.Tasks;

namespace DaldaNex
{
    public partial class MySQLiteClient
    {
        /// <summary>
        /// Returns the local part of the JID of the first member whose role is 'owner' in the
        /// room's own member database. Returns null when no connection can be opened, and an empty
        /// string when no owner row exists or the query fails.
        /// </summary>
        private async Task<string> YwGetChatroomOwner(string RoomJid)
        {
            string jid = string.Empty;
            SQLiteConnection tmpsql = null;
            try
            {
                // Member connections are cached per room JID, so later calls for the same room
                // reuse the connection opened here instead of calling InitSQL again.
                if (this.chatroomMemberSQL.ContainsKey(RoomJid))
                {
                    tmpsql = this.chatroomMemberSQL[RoomJid] as SQLiteConnection;
                }
                else
                {
                    tmpsql = InitSQL(ChatroomPath, RoomJid, SQLType.Chatroom);
                    if (tmpsql != null)
                    {
                        this.chatroomMemberSQL.Add(RoomJid, tmpsql);
                    }
                }

                if (tmpsql == null)
                {
                    return null;
                }

                SQLiteCommand command = new SQLiteCommand(tmpsql);
                // Only the first matching row is read; if several members carry the 'owner' role,
                // which one comes back depends on SQLite's row order.
                command.CommandText = "select UserJID from ChatroomMemberInfo where UserRole = 'owner';";
                SQLiteDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    try
                    {
                        jid = reader.GetString(0);
                        // Cuts at the first '@': "abc@server" becomes "abc". The check is index >
                        // 0, so a JID starting with '@' or holding no '@' is returned unchanged.
                        int index = jid.IndexOf("@");
                        if (index > 0)
                        {
                            jid = jid.Substring(0, index);
                        }
                    }
                    catch (Exception e)
                    {

                    }
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("query Owner of room with jid=" + RoomJid + " failed,the reason is:" + e.Message.ToString());
            }
            return jid;
        }

        /// <summary>
        /// Updates the history row matched by UID, or inserts the message when no row has that UID.
        /// Returns false when no connection is available, when the incoming status is stale, or on
        /// error.
        /// </summary>
        public async Task<bool> YwUpdateMessageRecord(string account,
            MessageData data,
            bool isUpdateTime,
            bool isUpdateContent)
        {
            // The row used here comes from ConvertToMessageRecord, while the insert path below
            // builds its own row with ConvertToYwMessageRecord from the same data.
            MessageRecord record = ConvertToMessageRecord(data);

            SQLiteConnection tmpsql = null;
            // The "yw" prefix keeps these history connections apart from other entries in
            // HistorySQL under the same account; every method here that touches history uses the
            // same key.
            string key = "yw" + account;
            try
            {
                // The lookup, creation and Add happen under one lock, so concurrent callers for
                // the same account end up sharing a single cached connection rather than racing to
                // add two.
                lock (HistorySQL)
                {
                    if (this.HistorySQL.ContainsKey(key))
                    {
                        tmpsql = this.HistorySQL[key] as SQLiteConnection;
                    }
                    else
                    {
                        tmpsql = YwInitSQL(HistoryPath, key, SQLType.History);
                        if (tmpsql != null)
                        {
                            this.HistorySQL.Add(key, tmpsql);
                        }
                    }
                }

                if (tmpsql == null)
                {
                    return false;
                }

                SQLiteCommand command = new SQLiteCommand(tmpsql);
                command.CommandText = "select * from MessageRecord where UID=@UID;";
                command.Parameters.Add(new SQLiteParameter("@UID", record.UID));
                SQLiteDataReader reader = command.ExecuteReader();
                // A row with this UID means an update; no row falls through to the insert path at
                // the end.
                if (reader.Read())
                {
                    //查询原来的状态信息。
                    int oldstatus = reader.GetInt32(6);
                    // Columns are read by position from "select *", so index 6 (status) and index
                    // 10 (direction) depend on the table's column order. The stored direction
                    // replaces the one from the incoming data and drives the checks below.
                    record.Direction = reader.GetInt32(10);
                    //如果状态不为Failed，且传过来的状态小于历史记录的状态,则放弃更新
                    if (oldstatus != 3 && oldstatus > record.SendStatus)
                    {
                        // Stale-status example: stored status 2 and incoming 1 gives 2 > 1, so the
                        // update is dropped. Stored status 3 and incoming 1 still updates, because
                        // status 3 is exempt from the comparison.
                        return false;
                    }

                    command = new SQLiteCommand(tmpsql);
                    // The SET clause is built piece by piece from the two flags and the stored
                    // direction, so each combination yields a different statement.
                    command.CommandText = "update MessageRecord set ";
                    if (isUpdateContent)
                    {
                        command.CommandText += "SendAccount=@SendAccount,Message=@Message,";
                    }
                    if (isUpdateTime)
                    {
                        command.CommandText += "SendTime=@SendTime,";
                    }
                    if (record.Direction != 2)//未读消息不更新状态 
                    {
                        command.CommandText += "SendStatus=@SendStatus,SendStatusDesc=@SendStatusDesc";
                    }

                    // Direction<2 in the WHERE clause means rows whose stored direction is 2 or
                    // higher are never changed by this statement, even though the select above
                    // found them.
                    command.CommandText += " where UID=@UID and Direction<2;";

                    if (isUpdateContent)
                    {
                        command.Parameters.Add(new SQLiteParameter("@SendAccount", record.SendAccount));
                        command.Parameters.Add(new SQLiteParameter("@Message", record.Message));
                    }

                    if (isUpdateTime)
                    {
                        command.Parameters.Add(new SQLiteParameter("@SendTime", record.SendTime));
                    }

                    // The status parameters are bound on every path, including those where the SET
                    // clause did not name them; SQLite ignores bound parameters that the statement
                    // never uses.
                    command.Parameters.Add(new SQLiteParameter("@SendStatus", record.SendStatus));
                    command.Parameters.Add(new SQLiteParameter("@SendStatusDesc", record.SendStatusDesc));
                    command.Parameters.Add(new SQLiteParameter("@UID", record.UID));
                    command.ExecuteNonQuery();
                }
                else
                {
                    // The insert task is started without being awaited, so this method returns
                    // true whatever the insert's own result turns out to be.
                    YwInsertMessageRecord(account, data);
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("update message record failed,the reason is:" + e.Message.ToString());
                // Only exceptions thrown by the select or the update reach this catch and turn
                // into false.
                return false;
            }
            return true;
        }

        /// <summary>
        /// 插入数据库
        /// </summary>
        /// <param name="account"></param>
        /// <param name="data"></param>
        private async Task<bool> YwInsertMessageRecord(string account, MessageData data)
        {
            // Returns false only when no history connection can be obtained. A failed insert is
            // logged, yet the method still returns true.
            SQLiteConnection tmpsql = null;
            string key = "yw" + account;
            try
            {
                lock (HistorySQL)
                {
                    if (this.HistorySQL.ContainsKey(key))
                    {
                        tmpsql = this.HistorySQL[key] as SQLiteConnection;
                    }
                    else
                    {
                        tmpsql = YwInitSQL(HistoryPath, key, SQLType.History);
                        // Exceptions from adding the new connection to the cache are swallowed
                        // here, so the freshly opened connection is still used for this insert.
                        try
                        {
                            if (tmpsql != null)
                            {
                                this.HistorySQL.Add(key, tmpsql);
                            }
                        }
                        catch (Exception e)
                        {

                        }
                    }
                }

                if (tmpsql == null)
                {
                    return false;
                }

                MessageRecord record = ConvertToYwMessageRecord(data);
                SQLiteCommand command = new SQLiteCommand(tmpsql);
                command.CommandText = "select * from MessageRecord where UID=@UID;";
                command.Parameters.Add(new SQLiteParameter("@UID", record.UID));
                SQLiteDataReader reader = command.ExecuteReader();
                // The insert runs only when no row with this UID exists. A second call with the
                // same message is therefore a no-op rather than a duplicate row.
                if (!reader.Read())
                {
                    command = new SQLiteCommand(tmpsql);
                    // Fourteen columns are listed, each matched by name to one parameter below;
                    // adding a column means changing the column list, the values list and the
                    // parameter list together.
                    command.CommandText = "Insert into MessageRecord(UID,SendAccount,MemberAccount,SendName,Message,SendStatus,SendStatusDesc,SendTime," +
                        "DeviceType,Direction,Type,HasRead,EnterCode,QuestionId)" +
                        "Values(@UID,@SendAccount,@MemberAccount,@SendName,@Message,@SendStatus,@SendStatusDesc,@SendTime," +
                        "@DeviceType,@Direction,@Type,@HasRead,@EnterCode,@QuestionId);";
                    command.Parameters.Add(new SQLiteParameter("@UID", record.UID));
                    command.Parameters.Add(new SQLiteParameter("@SendAccount", record.SendAccount));
                    command.Parameters.Add(new SQLiteParameter("@MemberAccount", record.MemberAccount));
                    command.Parameters.Add(new SQLiteParameter("@SendName", record.SendName));
                    command.Parameters.Add(new SQLiteParameter("@Message", record.Message));
                    command.Parameters.Add(new SQLiteParameter("@SendStatus", record.SendStatus));
                    command.Parameters.Add(new SQLiteParameter("@SendStatusDesc", record.SendStatusDesc));
                    command.Parameters.Add(new SQLiteParameter("@SendTime", record.SendTime));
                    command.Parameters.Add(new SQLiteParameter("@DeviceType", record.DeviceType));
                    command.Parameters.Add(new SQLiteParameter("@Direction", record.Direction));
                    command.Parameters.Add(new SQLiteParameter("@Type", record.Type));
                    command.Parameters.Add(new SQLiteParameter("@HasRead", record.HasRead));
                    command.Parameters.Add(new SQLiteParameter("@EnterCode", record.EnterCode));
                    command.Parameters.Add(new SQLiteParameter("@QuestionId", record.QuestionId));
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("insert yw MessageRecord failed ,the reason is:" + e.Message.ToString());
            }
            return true;
        }

        /// <summary>
        /// 获取易信群消息数量
        /// </summary>
        /// <param name="account"></param>
        /// <param name="question_id"></param>
        /// <returns></returns>
        public async Task<long> YwGetMessageRecordCountByQuestionId(string account, string question_id)
        {
            // Counts every history row whose QuestionId equals the argument, whatever its type.
            // Returns 0 when no connection exists or the query fails.
            long count = 0;
            SQLiteConnection sql = null;
            string key = "yw" + account;
            try
            {
                lock (HistorySQL)
                {
                    if (this.HistorySQL.ContainsKey(key))
                    {
                        sql = this.HistorySQL[key] as SQLiteConnection;
                    }
                    else
                    {
                        // Inside the else branch sql is still null, so this check always passes
                        // and a new connection is opened.
                        if (sql == null)
                        {
                            sql = YwInitSQL(HistoryPath, key, SQLType.History);
                            if (sql != null)
                            {
                                this.HistorySQL.Add(key, sql);
                            }
                        }
                    }
                }

                if (sql == null)
                {
                    return 0;
                }

                SQLiteCommand command = new SQLiteCommand(sql);
                command.CommandText = "select COUNT(*) from MessageRecord " +
                    " where QuestionId=@QuestionId ;";
                command.Parameters.Add(new SQLiteParameter("@QuestionId", question_id));
                SQLiteDataReader reader = command.ExecuteReader();
                // COUNT(*) always yields one row, so Read succeeds whenever the query itself runs;
                // a question id with no messages gives 0.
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
        /// Same as the overload above, but only rows whose Type equals the given value are counted.
        /// For example, 5 rows under one QuestionId with 2 of them of type 1 gives 2 for type 1.
        /// </summary>
        public async Task<long> YwGetMessageRecordCountByQuestionId(string account, string question_id, int type)
        {
            long count = 0;
            SQLiteConnection sql = null;
            string key = "yw" + account;
            try
            {
                lock (HistorySQL)
                {
                    if (this.HistorySQL.ContainsKey(key))
                    {
                        sql = this.HistorySQL[key] as SQLiteConnection;
                    }
                    else
                    {
                        if (sql == null)
                        {
                            sql = YwInitSQL(HistoryPath, key, SQLType.History);
                            if (sql != null)
                            {
                                this.HistorySQL.Add(key, sql);
                            }
                        }
                    }
                }

                if (sql == null)
                {
                    return 0;
                }

                SQLiteCommand command = new SQLiteCommand(sql);
                command.CommandText = "select COUNT(*) from MessageRecord " +
                    " where QuestionId=@QuestionId and Type=@Type ;";
                command.Parameters.Add(new SQLiteParameter("@QuestionId", question_id));
                command.Parameters.Add(new SQLiteParameter("@Type", type));
                SQLiteDataReader reader = command.ExecuteReader();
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
        /// Writes the member count and, when it is usable, the room name into the existing
        /// ChatroomInfo row for the room. It never inserts: a room with no row is left unchanged.
        /// It returns true even when the update fails.
        /// </summary>
        private async Task<bool> YwUpdateChatroom(ChatroomInfo info)
        {
            try
            {
                // A name containing '@' is taken to be a JID rather than a display name. Blanking
                // it keeps the RoomName clause out of the statement below, so the stored name
                // survives. info.RoomName is changed on the caller's object too.
                if (info.RoomName.IndexOf("@") >= 0)
                {
                    info.RoomName = string.Empty;
                }

                // mutex1 guards the lazy creation of the shared chatroomSQL connection as well as
                // its use, so only one ChatroomInfo connection is ever created.
                lock (mutex1)
                {
                    if (chatroomSQL == null)
                    {
                        this.chatroomSQL = InitSQL(ChatroomPath, "chatroom", SQLType.ChatroomInfo);
                    }

                    SQLiteCommand command = new SQLiteCommand(chatroomSQL);
                    // MemberCount is written on every call; RoomName is added only when it
                    // survived the '@' check.
                    command.CommandText = "update ChatroomInfo set MemberCount=@MemberCount";
                    if (!string.IsNullOrEmpty(info.RoomName))
                    {
                        command.CommandText += ",RoomName=@RoomName";
                    }
                    command.CommandText += " where RoomJID=@RoomJID;";
                    if (!string.IsNullOrEmpty(info.RoomName))
                    {
                        command.Parameters.Add(new SQLiteParameter("@RoomName", info.RoomName));
                    }
                    command.Parameters.Add(new SQLiteParameter("@MemberCount", info.MemberCount));
                    command.Parameters.Add(new SQLiteParameter("@RoomJID", info.RoomJID));
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("update chatroom failed,the reason is:" + e.Message.ToString());
            }
            return true;
        }

        /// <summary>
        /// Inserts or updates a room's name and modify time, refusing names that contain '@' and
        /// incoming times older than the stored one. It returns false only for those two refusals;
        /// errors are logged and still return true.
        /// </summary>
        private async Task<bool> YwUpdateChatroom(string roomjid, string Roomname, string ModifyTime)
        {
            try
            {
                // A null name throws here, and the outer catch turns that into a return value of
                // true.
                if (Roomname.IndexOf("@") >= 0)
                {
                    return false;//没有获取到群名称
                }

                try
                {
                    lock (mutex1)
                    {
                        // Shares mutex1 and the lazily created chatroomSQL with the other
                        // YwUpdateChatroom overload, so both overloads see the same connection.
                        if (chatroomSQL == null)
                        {
                            this.chatroomSQL = InitSQL(ChatroomPath, "chatroom", SQLType.ChatroomInfo);
                        }

                        ChatroomInfo info = new ChatroomInfo();
                        info.RoomJID = roomjid;
                        info.RoomName = Roomname;
                        info.ModifyTime = ModifyTime;

                        SQLiteCommand command = new SQLiteCommand(chatroomSQL);
                        command.CommandText = "select * from ChatroomInfo where RoomJID=@RoomJID;";
                        command.Parameters.Add(new SQLiteParameter("@RoomJID", roomjid));
                        SQLiteDataReader reader = command.ExecuteReader();
                        // An existing row is updated in place; a missing one is inserted in the
                        // else branch.
                        if (reader.Read())
                        {
                            string roomname = string.Empty;
                            string modifytime = string.Empty;
                            try
                            {
                                // Columns 2 and 4 are read by position from "select *". A NULL in
                                // either makes GetString throw, which is caught and treated as
                                // empty, so the row counts as having no usable name or time.
                                roomname = reader.GetString(2);
                                modifytime = reader.GetString(4);
                            }
                            catch (Exception e)
                            {
                                roomname = string.Empty;
                                modifytime = string.Empty;
                            }

                            // The update is skipped only when the stored name is a real name, a
                            // stored time exists, and the incoming time sorts before it. This uses
                            // string comparison, so times must be written in a format whose text
                            // order matches time order. Example: stored "20", incoming "10" gives
                            // CompareTo < 0, so the method returns false.
                            if (!string.IsNullOrEmpty(roomname) && roomname.IndexOf("@") < 0
                                && !string.IsNullOrEmpty(modifytime)
                                && ModifyTime.CompareTo(modifytime) < 0)
                            {
                                return false;
                            }

                            command = new SQLiteCommand(chatroomSQL);
                            command.CommandText = "update ChatroomInfo set RoomName=@RoomName,ModifyTime=@ModifyTime where RoomJID=@RoomJID;";
                            command.Parameters.Add(new SQLiteParameter("@RoomName", info.RoomName));
                            command.Parameters.Add(new SQLiteParameter("@ModifyTime", info.ModifyTime));
                            command.Parameters.Add(new SQLiteParameter("@RoomJID", info.RoomJID));
                            command.ExecuteNonQuery();
                        }
                        else
                        {
                            // A new row gets whatever MemberCount a freshly constructed
                            // ChatroomInfo holds, since this overload never sets it.
                            command = new SQLiteCommand(chatroomSQL);
                            command.CommandText = "insert into ChatroomInfo(RoomJID,RoomName,MemberCount,ModifyTime) Values(@RoomJID,@RoomName,@MemberCount,@ModifyTime);";
                            command.Parameters.Add(new SQLiteParameter("@RoomJID", info.RoomJID));
                            command.Parameters.Add(new SQLiteParameter("@RoomName", info.RoomName));
                            command.Parameters.Add(new SQLiteParameter("@MemberCount", info.MemberCount));
                            command.Parameters.Add(new SQLiteParameter("@ModifyTime", info.ModifyTime));
                            command.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception e)
                {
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
        /// Stores a room's admin list as one semicolon-terminated string, updating the row for the
        /// room or inserting a new one. Every error is swallowed.
        /// </summary>
        private async Task YwUpdateChatroomAdmin(string roomjid, List<string> adminlist)
        {
            try
            {
                // The admin connection is never opened here; if chatroomAdminSQL has not been
                // created elsewhere, the call returns without doing anything.
                if (this.chatroomAdminSQL == null)
                {
                    return;
                }
                lock (mutex2)
                {
                    SQLiteCommand command = new SQLiteCommand(chatroomAdminSQL);
                    command.CommandText = "select * from chatroomAdmin where RoomJID=@RoomJID";
                    command.Parameters.Add(new SQLiteParameter("@RoomJID", roomjid));
                    SQLiteDataReader reader = command.ExecuteReader();

                    // Each account is followed by ';', including the last: ["a","b"] becomes
                    // "a;b;", and an empty list stores "". A null list throws and is silently
                    // caught.
                    string Accountlist = string.Empty;
                    foreach (var item in adminlist)
                    {
                        Accountlist += item + ";";
                    }

                    // The whole list is replaced rather than merged, so admins missing from
                    // adminlist are dropped from the stored value.
                    if (reader.Read())
                    {
                        command = new SQLiteCommand(chatroomAdminSQL);
                        command.CommandText = "update chatroomAdmin set AccountList=@AccountList where RoomJID=@RoomJID; ";
                        command.Parameters.Add(new SQLiteParameter("@AccountList", Accountlist));
                        command.Parameters.Add(new SQLiteParameter("@RoomJID", roomjid));
                        command.ExecuteNonQuery();
                    }
                    else
                    {
                        command = new SQLiteCommand(chatroomAdminSQL);
                        command.CommandText = "Insert into chatroomAdmin(RoomJID,AccountList)Values(@RoomJID,@AccountList);";
                        command.Parameters.Add(new SQLiteParameter("@RoomJID", roomjid));
                        command.Parameters.Add(new SQLiteParameter("@AccountList", Accountlist));
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
            }
        }
    }
}
