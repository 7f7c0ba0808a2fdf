/*
 * Sets up and shuts down the client's local SQLite stores and handles reads and writes for
 * avatars, the message centre, chat-room click flags, chat-message load flags and per-account
 * message history. InitDB must run before the other methods. It creates the resource folder and
 * the stores. UnInitDB closes the connections and sets the shared connection fields back to null.
 * Every data method first checks its connection field and returns false or an empty string when
 * the field is null, so calls made before init or after shutdown do nothing. History connections
 * are opened lazily, one per account, and cached in the shared HistorySQL map under a lock.
 * Failures are logged and reported as false, empty or zero instead of being thrown to the caller.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Collections;
using System.Threading.Tasks;
using System.IO;
using System.Collections.Specialized;
using System.Text;

using DaldaNex.Database;
using static DaldaNex.Database.SQLiteCircle;
using static DaldaNex.Database.SQLiteBusiness;
using DaldaNex.Helper;

namespace DaldaNex
{
    public partial class MySQLiteClient
    {
        /// <summary>
        /// 初始化数据库
        /// </summary>
        /// <returns></returns>
        public async Task<bool> InitDB()
        {
            // The method contains no await, so it runs synchronously on the caller's thread and
            // returns an already completed task. Any exception from the init calls below is caught
            // by the outer handler, logged, and reported as false.
            try
            {
                var path = Global.ResourceDir;
                // Folder creation has its own handler so that a failure here stops initialisation
                // before any database is opened.
                try
                {
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }
                catch (Exception ex)
                {
                    Global.Log.Error("create oncon dir failed,the reason is:" + ex.Message.ToString());
                    return false;
                }

                // The avatar store and the message path are set up before the History and Chatroom
                // stores. Both are built by appending the subfolder name directly to ResourceDir,
                // with no separator inserted between them.
                this.InitAvater();
                this.YwInitMessagePath();

                this.InitExpertMessageCenterDB(path + "History\\");
                this.InitChatroomClickedRecordDB(path + "History\\");
                this.InitChatMessageLoadFlagDB(path + "History\\");
                this.InitChatroomDB(path + "Chatroom\\");

                // The circle and business stores are initialised last. If an earlier step throws,
                // these calls never run.
                Database.SQLiteCircle.Call.InitilizeSQL();
                Database.SQLiteBusiness.Call.InitilizeSQL();
            }
            catch (Exception ex)
            {
                Global.Log.Error("init sql file failed,the reason is:" + ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 关闭数据库
        /// </summary>
        /// <returns></returns>
        public async Task<bool> UnInitDB()
        {
            // Per-account connections are closed first, then the single shared connections. Fields
            // that are set to null make later data calls hit their null guards and return false or
            // empty.
            try
            {
                // The map is cleared in both the try and the catch. If one Close throws, the
                // remaining entries are left unclosed but the map is still emptied, so stale
                // connections are not reused.
                try
                {
                    foreach (DictionaryEntry item in HistorySQL)
                    {
                        SQLiteConnection sql = item.Value as SQLiteConnection;
                        if (null != sql)
                        {
                            sql.Close();
                        }
                    }

                    this.HistorySQL.Clear();
                }
                catch (Exception)
                {
                    this.HistorySQL.Clear();
                }

                // This uses the same close-then-clear pattern for the per-chat-room member
                // connections. Entries whose value is not a SQLiteConnection are skipped.
                try
                {
                    foreach (DictionaryEntry item in chatroomMemberSQL)
                    {
                        SQLiteConnection sql = item.Value as SQLiteConnection;
                        if (null != sql)
                        {
                            sql.Close();
                        }
                    }
                    this.chatroomMemberSQL.Clear();
                }
                catch (Exception)
                {
                    this.chatroomMemberSQL.Clear();
                }

                // If a Close here throws, the outer handler returns false, and any fields after
                // that point keep their old, non-null values.
                if (null != this.MessageCenterSQL)
                {
                    this.MessageCenterSQL.Close();
                }
                if (null != this.chatroomSQL)
                {
                    this.chatroomSQL.Close();
                }
                if (null != this.chatroomAdminSQL)
                {
                    this.chatroomAdminSQL.Close();
                }
                this.chatroomAdminSQL = null;
                if (null != this.appClassSQL)
                {
                    this.appClassSQL.Close();
                }
                if (null != this.YwChatroomClickSQL)
                {
                    this.YwChatroomClickSQL.Close();
                }
                this.appClassSQL = null;
                if (null != this.appSQL)
                {
                    this.appSQL.Close();
                }
                this.appSQL = null;
                this.chatroomSQL = null;
                this.MessageCenterSQL = null;
                this.YwChatroomClickSQL = null;
            }
            catch (Exception ex)
            {
                Global.Log.Error("SQL client uninit failed,the reason is:" + ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 保存头像数据
        /// </summary>
        /// <param name="account"></param>
        /// <param name="imagefile"></param>
        /// <returns></returns>
        public async Task<bool> InsertAvater(string account, string imagefile)
        {
            // Works as an upsert keyed by Account. A select decides between updating Path on the
            // existing row and inserting a new row. A missing connection gives false without
            // touching the database.
            try
            {
                if (null == this.avaterSQL)
                {
                    return false;
                }

                SQLiteCommand cmd = new SQLiteCommand(avaterSQL);
                cmd.CommandText = "select * from AvaterInfo where Account=@Account;";
                cmd.Parameters.Add(new SQLiteParameter("@Account", account));
                SQLiteDataReader reader = cmd.ExecuteReader();
                // If several rows share the account, the update below changes all of them, because
                // it filters on Account alone.
                if (reader.Read())
                {
                    SQLiteCommand cmd1 = new SQLiteCommand(avaterSQL);
                    cmd1.CommandText = "update  AvaterInfo set Path=@Path where Account=@Account;";
                    cmd1.Parameters.Add(new SQLiteParameter("@Account", account));
                    cmd1.Parameters.Add(new SQLiteParameter("@Path", imagefile));
                    cmd1.ExecuteNonQuery();
                }
                else
                {
                    SQLiteCommand cmd2 = new SQLiteCommand(avaterSQL);
                    cmd2.CommandText = "insert into AvaterInfo(Account,Path) Values(@Account, @Path);";
                    cmd2.Parameters.Add(new SQLiteParameter("@Account", account));
                    cmd2.Parameters.Add(new SQLiteParameter("@Path", imagefile));
                    cmd2.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("insert avater image of " + account + " failed,the reason is:" + ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 读取头像数据
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async Task<string> GetAvaterAsync(string account)
        {
            // Returns the stored path for the account. It returns an empty string when there is no
            // connection, no matching row, or an error.
            var ret = "";
            try
            {
                if (null == this.avaterSQL)
                {
                    return string.Empty;
                }

                SQLiteCommand cmd = new SQLiteCommand(avaterSQL);
                cmd.CommandText = "select * from AvaterInfo where Account=@Account;";
                cmd.Parameters.AddWithValue("@Account", account);
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    // Column 2 is the third column of select *, so this result depends on the
                    // AvaterInfo table's column order and not on a column name.
                    ret = reader.GetString(2);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query avater path of " + account + " failed,the reason is:" + ex.Message.ToString());
                ret = string.Empty;
            }

            return ret;
        }

        /// <summary>
        /// 获取VCard更新时间
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public string AvaterGetUpdateTime(string account)
        {
            // Returns the TimeStamp stored for the account, or an empty string when there is no
            // connection, no row, a NULL value, or an error.
            try
            {
                var ret = "";
                if (null == this.avaterSQL)
                {
                    return ret;
                }

                SQLiteCommand cmd = new SQLiteCommand(avaterSQL);
                cmd.CommandText = "select TimeStamp from  AvaterTimeStampInfo  where Account=@Account;";
                cmd.Parameters.Add(new SQLiteParameter("@Account", account));
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    // A NULL TimeStamp is treated like a missing row, and the result is an empty
                    // string.
                    if (false == reader.IsDBNull(0))
                    {
                        return reader.GetString(0);
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                Global.Log.Error("avater_set_update_time of " + account + " failed,the reason is:" + ex.Message.ToString());
                return "";
            }
        }

        /// <summary>
        /// 设置VCard更新时间
        /// </summary>
        /// <param name="account"></param>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        public bool AvaterSetUpdateTime(string account, string timestamp)
        {
            // Writes the timestamp as a string, exactly as given. The method returns false only
            // when there is no connection or the statement throws.
            try
            {
                if (null == this.avaterSQL)
                {
                    return false;
                }

                SQLiteCommand cmd = new SQLiteCommand(avaterSQL);
                // SQLite's REPLACE deletes and re-inserts a row only when the new Account
                // conflicts with a UNIQUE or PRIMARY KEY constraint. Without such a constraint,
                // every call adds a new row.
                cmd.CommandText = "replace into AvaterTimeStampInfo(Account,TimeStamp) Values(@Account, @TimeStamp);";
                cmd.Parameters.Add(new SQLiteParameter("@Account", account));
                cmd.Parameters.Add(new SQLiteParameter("@TimeStamp", timestamp));
                cmd.ExecuteNonQuery();

                return true;
            }
            catch (Exception ex)
            {
                Global.Log.Error("avater_set_update_time of " + account + " failed,the reason is:" + ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// 保存消息中心数据
        /// </summary>
        /// <param name="record"></param>
        /// <param name="unread"></param>
        /// <returns></returns>
        public async Task<bool> UpdateMessageCenterRecord(MessageCenterRecord record, bool unread = false)
        {
            // Creates or updates one message-centre row keyed by Account and MessageType. It
            // merges the incoming record with what is already stored. Note that `record` itself is
            // changed along the way: its Extra, Name, CenterType, LastMessageTime and unread count
            // may all be rewritten.
            try
            {
                if (null == this.MessageCenterSQL)
                {
                    return false;
                }

                // The earlier record is looked up by account only, while the row below is matched
                // by account and message type. The Extra carried forward therefore comes from
                // whatever record that query returns for the account.
                MessageCenterRecord oldRd = await QueryMessageCenterRecordByAccount(record.Account);
                // Only a notice with EnterCode "9999" is allowed to change Extra. Every other
                // record has its incoming Extra replaced by the stored one.
                bool isNotice = (record.MessageType == "notice" && record.EnterCode == "9999");

                SQLiteCommand cmd = new SQLiteCommand(MessageCenterSQL);
                cmd.CommandText = "select * from MessageCenterRecord where Account=@Account and MessageType=@MessageType;";
                cmd.Parameters.Add(new SQLiteParameter("@Account", record.Account));
                cmd.Parameters.Add(new SQLiteParameter("@MessageType", record.MessageType));
                SQLiteDataReader reader = cmd.ExecuteReader();

                // When there is no earlier record, an empty string is parsed. The result may then
                // be null, which the notice branch handles by building a new dictionary.
                StringDictionary oldExtra = Global.OJson.Parse<StringDictionary>(null == oldRd ? "" : oldRd.Extra);

                if (false == isNotice)
                {
                    // For non-notice records, the incoming Extra is discarded and the earlier
                    // record's Extra is written back in its place.
                    record.Extra = Global.OJson.Serilize(oldExtra);
                }
                else
                {
                    if (record.MessageType == "notice")
                    {
                        if (null == oldExtra)
                        {
                            // For a "9999" notice, the incoming Extra is not stored as it is. It
                            // is wrapped as the value of AvatarTimeStampKey inside a one-entry
                            // dictionary.
                            record.Extra = Global.OJson.Serilize(new StringDictionary() { { AvatarTimeStampKey, record.Extra } });
                        }
                        else
                        {
                            // When earlier Extra exists, only the AvatarTimeStampKey entry is
                            // overwritten, and all other stored keys are kept.
                            oldExtra[AvatarTimeStampKey] = record.Extra;
                            record.Extra = Global.OJson.Serilize(oldExtra);
                        }
                    }
                }

                if (reader.Read())
                {
                    // The stored name (column 2) is kept when the incoming name is empty or the
                    // record carries unread messages. Otherwise the incoming name wins.
                    record.Name = (string.IsNullOrEmpty(record.Name) || record.UnreadMessageCount > 0) ? reader.GetString(2) : record.Name;
                    // CenterType (column 9) and LastMessageTime (column 7) are always taken from
                    // the stored row. As a result, the update writes back the time that is already
                    // there.
                    record.CenterType = reader.GetString(9);
                    record.LastMessageTime = reader.GetString(7);

                    // With unread set, the counts add up: a stored 3 plus an incoming 1 writes 4.
                    // Without unread, the incoming count replaces the stored one, so the same case
                    // writes 1.
                    record.UnreadMessageCount = unread ? record.UnreadMessageCount + reader.GetInt32(5) : record.UnreadMessageCount;

                    // For a notice with EnterCode "9998", the stored content (column 3) is also
                    // kept, so the only fields that can change are the name, the count and
                    // InfoStatus.
                    if (record.MessageType == "notice" && record.EnterCode == "9998")
                    {
                        record.LastMessageTime = reader.GetString(7);
                        record.LastMessageContent = reader.GetString(3);
                    }

                    SQLiteCommand cmd1 = new SQLiteCommand(MessageCenterSQL);
                    // The update does not write CenterType or Extra. The merged Extra computed
                    // above is persisted only on insert.
                    cmd1.CommandText = "update  MessageCenterRecord set " +
                        "AppName=@AppName, " +
                        "LastMessageContent=@LastMessageContent, " +
                        "MessageType=@MessageType, " +
                        "UnreadMessageCount=@UnreadMessageCount, " +
                        "LastMessageTime=@LastMessageTime, " +
                        "InfoStatus=@InfoStatus  " +
                        "where Account=@Account and MessageType=@MessageType;";
                    cmd1.Parameters.Add(new SQLiteParameter("@AppName", record.Name));
                    cmd1.Parameters.Add(new SQLiteParameter("@LastMessageContent", record.LastMessageContent));
                    cmd1.Parameters.Add(new SQLiteParameter("@MessageType", record.MessageType));
                    cmd1.Parameters.Add(new SQLiteParameter("@UnreadMessageCount", record.UnreadMessageCount));
                    cmd1.Parameters.Add(new SQLiteParameter("@LastMessageTime", record.LastMessageTime));
                    // InfoStatus holds the value stored under AvatarTimeStampKey in the record's
                    // extra data. It is an empty string when the record has no extra object.
                    cmd1.Parameters.Add(new SQLiteParameter("@InfoStatus", null == record.ExtraObject ? "" : record.ExtraAsString.Value<string>(AvatarTimeStampKey)));
                    cmd1.Parameters.Add(new SQLiteParameter("@Account", record.Account));
                    cmd1.ExecuteNonQuery();
                }
                else
                {
                    SQLiteCommand cmd2 = new SQLiteCommand(MessageCenterSQL);
                    cmd2.CommandText = "insert into MessageCenterRecord(" +
                         "Account," +
                         "AppName," +
                         "LastMessageContent," +
                         "MessageType," +
                         "UnreadMessageCount," +
                         "LastMessageTime," +
                         "InfoStatus," +
                         "CenterType,Extra)Values" +
                         "(@Account, @AppName, @LastMessageContent, @MessageType, @UnreadMessageCount, @LastMessageTime, @InfoStatus,@CenterType,@Extra);";

                    cmd2.Parameters.Add(new SQLiteParameter("@Account", record.Account));
                    cmd2.Parameters.Add(new SQLiteParameter("@AppName", record.Name));
                    cmd2.Parameters.Add(new SQLiteParameter("@LastMessageContent", record.LastMessageContent));
                    cmd2.Parameters.Add(new SQLiteParameter("@MessageType", record.MessageType));
                    // A new row starts with 1 unread when unread is set, or 0 otherwise, whatever
                    // count the record itself carries.
                    cmd2.Parameters.Add(new SQLiteParameter("@UnreadMessageCount", unread ? 1 : 0));
                    cmd2.Parameters.Add(new SQLiteParameter("@LastMessageTime", record.LastMessageTime));
                    cmd2.Parameters.Add(new SQLiteParameter("@InfoStatus", null == record.ExtraObject ? "" : record.ExtraAsString.Value<string>(AvatarTimeStampKey)));
                    cmd2.Parameters.Add(new SQLiteParameter("@CenterType", record.CenterType));
                    cmd2.Parameters.Add(new SQLiteParameter("@Extra", record.Extra));
                    cmd2.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("UPDATE MessageCenterRecord failed,the reason is:" + ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 更新阅读状态
        /// </summary>
        /// <param name="account"></param>
        /// <param name="read"></param>
        /// <returns></returns>
        public async Task<bool> UpdateReadState(string account, bool read)
        {
            // Sets the unread count to 0 on every row for the account, across all message types.
            // The method returns false only when there is no connection or the statement throws.
            try
            {
                if (null == this.MessageCenterSQL)
                {
                    return false;
                }

                SQLiteCommand cmd = new SQLiteCommand(MessageCenterSQL);
                cmd.CommandText = "Update  MessageCenterRecord set UnreadMessageCount=0 where Account=@Account;";
                cmd.Parameters.Add(new SQLiteParameter("@Account", account));
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                Global.Log.Error("update unread state of " + account + " failed ,the reason is:" + ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// 删除消息中心记录
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async Task<bool> RemoveMessageCenterRecord(string account)
        {
            // Deletes every message-centre row for the account, whatever its message type.
            // Deleting an account that has no rows still returns true.
            try
            {
                if (null == this.MessageCenterSQL)
                {
                    return false;
                }

                SQLiteCommand cmd = new SQLiteCommand(MessageCenterSQL);
                cmd.CommandText = "delete from MessageCenterRecord where Account=@Account;";
                cmd.Parameters.Add(new SQLiteParameter("@Account", account));
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                Global.Log.Error("delete  messagecenter record of " + account + " failed ,the reason is:" + ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// 清空消息中心数据
        /// </summary>
        /// <returns></returns>
        public async Task<bool> ClearMessageCenterRecord()
        {
            // Deletes all message-centre rows for all accounts, leaving the table in place.
            try
            {
                if (null == this.MessageCenterSQL)
                {
                    return false;
                }

                SQLiteCommand cmd = new SQLiteCommand(MessageCenterSQL);
                cmd.CommandText = "delete from MessageCenterRecord ;";
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                Global.Log.Error("clear  messagecenter record failed ,the reason is:" + ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// 更新消息中心数据名称
        /// </summary>
        /// <param name="account"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public async Task<bool> UpdateMessageCenterRecordName(string account, string name)
        {
            // Renames every message-centre row for the account, across all message types.
            try
            {
                if (null == this.MessageCenterSQL)
                {
                    return false;
                }

                SQLiteCommand cmd = new SQLiteCommand(MessageCenterSQL);
                cmd.CommandText = "update MessageCenterRecord set AppName=@AppName where Account=@Account;";
                cmd.Parameters.Add(new SQLiteParameter("@AppName", name));
                cmd.Parameters.Add(new SQLiteParameter("@Account", account));
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                Global.Log.Error("UPDATE MessageCenterRecord Name failed,the reason is:" + ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns the stored Flag only when the account has a row whose Flag equals 1. For any
        /// other flag value, for no row, or on error it returns an empty string.
        /// </summary>
        public string GetChatRoomClickRecord(string account)
        {
            try
            {
                var ret = string.Empty;
                if (null == this.YwChatroomClickSQL)
                {
                    return ret;
                }

                SQLiteCommand cmd = new SQLiteCommand(YwChatroomClickSQL);
                cmd.CommandText = "select Flag from  ChatroomClickedRecord where Account=@Account and Flag = 1;";
                cmd.Parameters.Add(new SQLiteParameter("@Account", account));
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    if (false == reader.IsDBNull(0))
                    {
                        return reader.GetString(0);
                    }
                }

                return ret;
            }
            catch (Exception ex)
            {
                Global.Log.Error("get_chatroomclick_record of " + account + " failed,the reason is:" + ex.Message.ToString());
                return "";
            }
        }

        /// <summary>
        /// Works as an upsert keyed by Account: the existing flag is updated, or a new row is
        /// inserted. The flag is passed as a string and stored as the statement receives it.
        /// </summary>
        public bool UpdateChatRoomClickRecord(string account, string flag)
        {
            try
            {
                if (null == this.YwChatroomClickSQL)
                {
                    return false;
                }

                SQLiteCommand cmd = new SQLiteCommand(YwChatroomClickSQL);
                cmd.CommandText = "select Account from  ChatroomClickedRecord where Account=@Account;";
                cmd.Parameters.Add(new SQLiteParameter("@Account", account));
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    SQLiteCommand cmd1 = new SQLiteCommand(YwChatroomClickSQL);
                    cmd1.CommandText = "update  ChatroomClickedRecord Set Flag=@Flag where Account=@Account;";
                    cmd1.Parameters.Add(new SQLiteParameter("@Flag", flag));
                    cmd1.Parameters.Add(new SQLiteParameter("@Account", account));
                    cmd1.ExecuteNonQuery();
                }
                else
                {
                    SQLiteCommand cmd2 = new SQLiteCommand(YwChatroomClickSQL);
                    cmd2.CommandText = "Insert into ChatroomClickedRecord(Account,Flag)Values(@Account,@Flag);";
                    cmd2.Parameters.Add(new SQLiteParameter("@Account", account));
                    cmd2.Parameters.Add(new SQLiteParameter("@Flag", flag));
                    cmd2.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("update_chatroomclick_record of " + account + " failed,the reason is:" + ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 更新聊天消息加载
        /// </summary>
        /// <param name="account"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public bool UpdateChatMessageRecord(string account, string flag)
        {
            // Works as the same select-then-update-or-insert upsert as the chat-room click record,
            // but on the ChatMessageLoadFlag table.
            try
            {
                if (null == this.ChatMessageLoadSQL)
                {
                    return false;
                }

                SQLiteCommand cmd = new SQLiteCommand(ChatMessageLoadSQL);
                cmd.CommandText = "select Account from  ChatMessageLoadFlag where Account=@Account;";
                cmd.Parameters.Add(new SQLiteParameter("@Account", account));
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    SQLiteCommand cmd1 = new SQLiteCommand(ChatMessageLoadSQL);
                    cmd1.CommandText = "update  ChatMessageLoadFlag Set Flag=@Flag where Account=@Account;";
                    cmd1.Parameters.Add(new SQLiteParameter("@Flag", flag));
                    cmd1.Parameters.Add(new SQLiteParameter("@Account", account));
                    cmd1.ExecuteNonQuery();
                }
                else
                {
                    SQLiteCommand cmd2 = new SQLiteCommand(ChatMessageLoadSQL);
                    cmd2.CommandText = "Insert into ChatMessageLoadFlag(Account,Flag)Values(@Account,@Flag);";
                    cmd2.Parameters.Add(new SQLiteParameter("@Account", account));
                    cmd2.Parameters.Add(new SQLiteParameter("@Flag", flag));
                    cmd2.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("update_chatmessage_record of " + account + " failed,the reason is:" + ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike GetChatRoomClickRecord, this returns the flag whatever its value. It returns an
        /// empty string only when there is no row, the value is NULL, there is no connection, or an
        /// error occurs.
        /// </summary>
        public string GetChatMessageRecord(string account)
        {
            try
            {
                var ret = string.Empty;
                if (null == this.ChatMessageLoadSQL)
                {
                    return ret;
                }

                SQLiteCommand cmd = new SQLiteCommand(ChatMessageLoadSQL);
                cmd.CommandText = "select Flag from  ChatMessageLoadFlag where Account=@Account;";
                cmd.Parameters.Add(new SQLiteParameter("@Account", account));
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    if (false == reader.IsDBNull(0))
                    {
                        return reader.GetString(0);
                    }
                }

                return ret;
            }
            catch (Exception ex)
            {
                Global.Log.Error("get_chatmessage_record of " + account + " failed,the reason is:" + ex.Message.ToString());
                return "";
            }
        }

        /// <summary>
        /// 保存消息数据
        /// </summary>
        /// <param name="account"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task<bool> AddMessageRecord(string account, MessageData data)
        {
            // Appends one message to the account's own history database. If a message with the
            // same UID is already stored, nothing is written and the method still reports success.
            SQLiteConnection sql = null;
            try
            {
                // The lock ensures that two concurrent callers for a new account do not both open
                // a connection and both try to add it to the shared map.
                lock (this.HistorySQL)
                {
                    if (this.HistorySQL.ContainsKey(account))
                    {
                        sql = this.HistorySQL[account] as SQLiteConnection;
                    }
                    else
                    {
                        // The connection is opened lazily on the first message for this account
                        // and cached for later calls. UnInitDB closes it and removes it from the
                        // map.
                        sql = this.InitSQL(this.HistoryPath, account, MySQLiteClient.SQLType.History);

                        try
                        {
                            if (null != sql)
                            {
                                // An exception from Add is swallowed. The connection opened here
                                // is still used for this call even if it was not cached.
                                this.HistorySQL.Add(account, sql);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                // Failing to open the account's database is the only case that returns false.
                // Errors after this point are logged, and the method still returns true.
                if (null == sql)
                {
                    return false;
                }

                var record = ConvertToMessageRecord(data);

                SQLiteCommand cmd = new SQLiteCommand(sql);
                cmd.CommandText = "select * from MessageRecord where UID=@UID;";
                cmd.Parameters.Add(new SQLiteParameter("@UID", record.UID));
                SQLiteDataReader reader = cmd.ExecuteReader();
                // UID acts as the de-duplication key. A second call with a UID that is already
                // stored returns true and inserts nothing.
                if (reader.Read())
                {
                    return true;
                }

                SQLiteCommand cmd2 = new SQLiteCommand(sql);
                cmd2.CommandText = "Insert into MessageRecord(UID,SendAccount,MemberAccount,SendName,Message,SendStatus,SendStatusDesc,SendTime,DeviceType,Direction,Type,HasRead,EnterCode)Values(@UID,@SendAccount,@MemberAccount,@SendName,@Message,@SendStatus,@SendStatusDesc,@SendTime,@DeviceType,@Direction,@Type,@HasRead,@EnterCode);";
                cmd2.Parameters.Add(new SQLiteParameter("@UID", record.UID));
                cmd2.Parameters.Add(new SQLiteParameter("@SendAccount", record.SendAccount));
                cmd2.Parameters.Add(new SQLiteParameter("@MemberAccount", record.MemberAccount));
                cmd2.Parameters.Add(new SQLiteParameter("@SendName", record.SendName));
                cmd2.Parameters.Add(new SQLiteParameter("@Message", record.Message));
                cmd2.Parameters.Add(new SQLiteParameter("@SendStatus", record.SendStatus));
                cmd2.Parameters.Add(new SQLiteParameter("@SendStatusDesc", record.SendStatusDesc));
                cmd2.Parameters.Add(new SQLiteParameter("@SendTime", record.SendTime));
                cmd2.Parameters.Add(new SQLiteParameter("@DeviceType", record.DeviceType));
                cmd2.Parameters.Add(new SQLiteParameter("@Direction", record.Direction));
                cmd2.Parameters.Add(new SQLiteParameter("@Type", record.Type));
                cmd2.Parameters.Add(new SQLiteParameter("@HasRead", record.HasRead));
                cmd2.Parameters.Add(new SQLiteParameter("@EnterCode", record.EnterCode));
                cmd2.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Global.Log.Error("insert MessageRecord failed ,the reason is:" + ex.Message.ToString());
            }

            return true;
        }

        /// <summary>
        /// Counts the account's messages with HasRead = 1 sent before `time`, then sets HasRead to
        /// 0 on all messages before `time`. In this table, 1 therefore marks unread. The count is
        /// taken before the update, so it equals the number of messages this call marks as read.
        /// </summary>
        public async Task<int> UpdateReadStateAndReturnGetAllUnReadCounts(string account, string time)
        {
            int ret = 0;
            SQLiteConnection sql = null;

            try
            {
                // Uses the same lazy per-account connection lookup and cache as AddMessageRecord.
                lock (this.HistorySQL)
                {
                    if (this.HistorySQL.ContainsKey(account))
                    {
                        sql = this.HistorySQL[account] as SQLiteConnection;
                    }
                    else
                    {
                        sql = this.InitSQL(this.HistoryPath, account, MySQLiteClient.SQLType.History);

                        try
                        {
                            if (null != sql)
                            {
                                this.HistorySQL.Add(account, sql);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                if (null == sql)
                {
                    // Without a connection the method returns 0 immediately, and the update step
                    // below is skipped.
                    return 0;
                }

                SQLiteCommand cmd = new SQLiteCommand(sql);
                // SendTime is compared with the string parameter. For text values SQLite compares
                // lexically, so stored times and `time` must use a format that sorts in time
                // order.
                cmd.CommandText = "select COUNT(*) from MessageRecord where HasRead=@HasRead and SendTime<@SendTime;";
                cmd.Parameters.Add(new SQLiteParameter("@HasRead", 1));
                cmd.Parameters.Add(new SQLiteParameter("@SendTime", time));
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    // Example: three rows have HasRead = 1, and two of them have SendTime earlier
                    // than `time`. The method returns 2, and those two rows become 0.
                    ret = reader.GetInt32(0);
                }
            }
            catch (Exception ex)
            {
                ret = 0;
                Global.Log.Error("query MessageRecord unread count  failed ,the reason is:" + ex.Message.ToString());
            }

            // The update runs even if the count query failed, so rows can be marked read while the
            // method returns 0. Errors in this step are ignored.
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(sql);
                cmd.CommandText = "Update  MessageRecord Set HasRead=0 Where SendTime<@SendTime;";
                cmd.Parameters.Add(new SQLiteParameter("@SendTime", time));
                cmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
            }

            return ret;
        }
    }
}
