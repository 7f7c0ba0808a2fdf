using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading.Tasks;
using DaldaNex.BaseClass;
using DaldaNex.Helper;

namespace DaldaNex
{
    public partial class MySQLiteClient
    {
        /// <summary>
        /// Key of the avatar time stamp kept in a message centre record's Extra.
        /// </summary>
        private const string AvatarTimeStampKey = "AvatarTimeStamp";

        private SQLiteConnection ProjectSatisfactionSQL;

        #region 初始化
        /// <summary>
        /// 打开专家消息中心数据库, path\用户名\ExpertmessageCenter.db3
        /// </summary>
        private void InitExpertMessageCenterDB(string path)
        {
            HistoryPath = path + ConfigManager.CurrentUserName;
            MessageCenterSQL = YwInitSQL(HistoryPath, "ExpertmessageCenter", SQLType.ExpertMessageCenter);
        }

        /// <summary>
        /// 打开群聊点击记录数据库
        /// </summary>
        private void InitChatroomClickedRecordDB(string path)
        {
            YwChatroomClickSQL = YwInitSQL(path + ConfigManager.CurrentUserName, "ChatroomClickedRecord", SQLType.ChatroomClickedRecord);
        }

        /// <summary>
        /// 打开聊天消息加载标志数据库
        /// </summary>
        private void InitChatMessageLoadFlagDB(string path)
        {
            ChatMessageLoadSQL = YwInitSQL(path + ConfigManager.CurrentUserName, "ChatMessageLoadFlag", SQLType.ChatMessageLoadFlag);
        }

        /// <summary>
        /// 打开群聊信息和群管理员数据库, 群成员数据库按群打开(InitSQL)
        /// </summary>
        private void InitChatroomDB(string path)
        {
            ChatroomPath = path + ConfigManager.CurrentUserName;
            // The group info and group admin databases share the same per-user folder.
            chatroomSQL = YwInitSQL(ChatroomPath, "chatroom", SQLType.ChatroomInfo);
            chatroomAdminSQL = YwInitSQL(ChatroomPath, "roomAdmin", SQLType.ChatroomAdmin);
        }
        #endregion

        #region 消息记录
        /// <summary>
        /// 判断消息是否已经存在
        /// </summary>
        public bool IsExsitMessage(string account, string id)
        {
            SQLiteConnection sql = null;
            try
            {
                // The check and the add happen under one lock, so two callers for the same account
                // cannot both open and add a connection. The query itself runs after the lock is
                // released.
                lock (HistorySQL)
                {
                    if (HistorySQL.ContainsKey(account))
                    {
                        sql = HistorySQL[account] as SQLiteConnection;
                    }
                    else
                    {
                        sql = InitSQL(HistoryPath, account, SQLType.History);
                        // A failed open is not cached, so the next call for that account tries to
                        // open it again.
                        if (sql != null)
                        {
                            HistorySQL.Add(account, sql);
                        }
                    }
                }
                if (sql == null)
                {
                    // An account whose history database cannot be opened is reported as having no
                    // such message.
                    return false;
                }
                SQLiteCommand cmd = new SQLiteCommand(sql);
                cmd.CommandText = "select * from MessageRecord where UID=@UID;";
                cmd.Parameters.Add(new SQLiteParameter("@UID", id));
                SQLiteDataReader reader = cmd.ExecuteReader();
                // True when at least one row has this UID.
                return reader.Read();
            }
            catch (Exception ex)
            {
                Global.Log.Error("query MessageRecord is existed failed ,the reason is:" + ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// 把号码对应的名称写回消息记录(按记录ID), 写入已打开的各会话记录
        /// </summary>
        public void UpdateMessageRecordMemberAccout(string account, string accountName, string recordId)
        {
            lock (HistorySQL)
            {
                // The record id is not tied to one account here, so every history connection that
                // is already open gets the update. Accounts that have not been opened are not
                // touched.
                foreach (DictionaryEntry item in HistorySQL)
                {
                    // Errors are caught per connection, so one failure does not skip the remaining
                    // connections.
                    try
                    {
                        SQLiteCommand cmd = new SQLiteCommand(item.Value as SQLiteConnection);
                        cmd.CommandText = "update MessageRecord set SendName=@SendName where UID=@UID and MemberAccount=@MemberAccount;";
                        cmd.Parameters.Add(new SQLiteParameter("@SendName", accountName));
                        cmd.Parameters.Add(new SQLiteParameter("@UID", recordId));
                        cmd.Parameters.Add(new SQLiteParameter("@MemberAccount", account));
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        Global.Log.Error("update member name of " + account + " failed,the reason is:" + ex.Message.ToString());
                    }
                }
            }
        }
        #endregion

        #region 专家消息中心
        /// <summary>
        /// 未读数清零
        /// </summary>
        public void UpdateMessageCenterRecordUnReadCount(string account)
        {
            UpdateReadState(account, true);
        }

        public async Task<MessageCenterRecord> QueryMessageCenterRecordByAccount(string account)
        {
            return GetMessageCenterRecord(account);
        }

        /// <summary>
        /// 按账号读取消息中心记录, 没有时返回null
        /// </summary>
        public MessageCenterRecord GetMessageCenterRecord(string account)
        {
            MessageCenterRecord record = null;
            try
            {
                // The message centre database is not opened lazily here. Until it has been
                // initialised, the method returns null.
                if (null == this.MessageCenterSQL)
                {
                    return null;
                }
                SQLiteCommand cmd = new SQLiteCommand(MessageCenterSQL);
                cmd.CommandText = "select * from MessageCenterRecord where Account=@Account;";
                cmd.Parameters.Add(new SQLiteParameter("@Account", account));
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    record = new MessageCenterRecord();
                    // Columns are read by position, so this depends on the table's column order.
                    // Column 6 is not mapped. ID and Account are read without a null check and are
                    // assumed non-null.
                    record.ID = reader.GetInt32(0);
                    record.Account = reader.GetString(1);
                    if (!reader.IsDBNull(2))
                        record.Name = reader.GetString(2);
                    if (!reader.IsDBNull(3))
                        record.LastMessageContent = reader.GetString(3);
                    if (!reader.IsDBNull(4))
                        record.MessageType = reader.GetString(4);
                    if (!reader.IsDBNull(5))
                        record.UnreadMessageCount = reader.GetInt32(5);
                    if (!reader.IsDBNull(7))
                        record.LastMessageTime = reader.GetString(7);
                    if (!reader.IsDBNull(8))
                        record.Extra = reader.GetString(8);
                    if (!reader.IsDBNull(9))
                        record.CenterType = reader.GetString(9);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query messagecenter record of " + account + " failed,the reason is:" + ex.Message.ToString());
            }
            return record;
        }

        /// <summary>
        /// 会话是否为评论类(CenterType为comment), 评论类会话不进入消息中心列表
        /// </summary>
        public bool CheckMessageCenterRecordComment(string account)
        {
            try
            {
                if (null == this.MessageCenterSQL)
                {
                    return false;
                }
                SQLiteCommand cmd = new SQLiteCommand(MessageCenterSQL);
                cmd.CommandText = "select count(*) from MessageCenterRecord where Account=@Account and CenterType=@CenterType;";
                cmd.Parameters.Add(new SQLiteParameter("@Account", account));
                cmd.Parameters.Add(new SQLiteParameter("@CenterType", "comment"));
                // count(*) comes back as a 64-bit value, so it is converted before the comparison.
                // Only a CenterType exactly equal to "comment" counts.
                return Convert.ToInt64(cmd.ExecuteScalar()) > 0;
            }
            catch (Exception ex)
            {
                Global.Log.Error("check messagecenter record of " + account + " failed,the reason is:" + ex.Message.ToString());
                return false;
            }
        }
        #endregion

        #region 短流程
        public void YwInsertShortProcessDetailAttach(int findex, string sid, string type, string value, string attachType)
        {
            try
            {
                // The database is opened on first use under HistoryPath and then kept for later
                // calls.
                if (this.YwShortProcessDetailSQL == null)
                {
                    this.YwShortProcessDetailSQL = this.YwInitSQL(this.HistoryPath, "YwShortProcessDetail", SQLType.YwShortProcessDetail);
                }
                SQLiteCommand cmd = new SQLiteCommand(this.YwShortProcessDetailSQL);
                // The value argument is stored in the path column.
                cmd.CommandText = "Insert into YwShortProcessAttachments(sid,type,path,findex,attach_type) values(@sid,@type,@path,@findex,@attach_type);";
                cmd.Parameters.Add(new SQLiteParameter("@sid", sid));
                cmd.Parameters.Add(new SQLiteParameter("@type", type));
                cmd.Parameters.Add(new SQLiteParameter("@path", value));
                cmd.Parameters.Add(new SQLiteParameter("@findex", findex));
                cmd.Parameters.Add(new SQLiteParameter("@attach_type", attachType));
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Global.Log.Error("insert YwShortProcessAttachments failed,the reason is:" + ex.Message.ToString());
            }
        }

        public void YwShortProcessDeleteDetailAttach(string sid)
        {
            try
            {
                if (this.YwShortProcessDetailSQL == null)
                {
                    this.YwShortProcessDetailSQL = this.YwInitSQL(this.HistoryPath, "YwShortProcessDetail", SQLType.YwShortProcessDetail);
                }
                SQLiteCommand cmd = new SQLiteCommand(this.YwShortProcessDetailSQL);
                cmd.CommandText = "delete from YwShortProcessAttachments where sid=@sid;";
                // This removes every attachment row for the sid, whatever its findex or type.
                cmd.Parameters.Add(new SQLiteParameter("@sid", sid));
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Global.Log.Error("delete YwShortProcessAttachments failed,the reason is:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// 短流程未读数, 没有记录时为0
        /// </summary>
        public int YwShortProcessGetUnreadCount(string sid)
        {
            try
            {
                if (YwShortProcessSQL == null)
                    YwShortProcessSQL = YwInitSQL(HistoryPath, "shortprocess_records", SQLType.YwShortProcess);
                SQLiteCommand cmd = new SQLiteCommand(YwShortProcessSQL);
                cmd.CommandText = "select UnReadCount from ShortProcess where sid=@sid;";
                cmd.Parameters.Add(new SQLiteParameter("@sid", sid));
                SQLiteDataReader reader = cmd.ExecuteReader();
                // A missing row and a null column both give 0, the same result as a failed query.
                if (reader.Read() && !reader.IsDBNull(0))
                {
                    return reader.GetInt32(0);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("YwShortProcessGetUnreadCount failed,the reason is:" + ex.Message.ToString());
            }
            return 0;
        }

        public void YwShortProcessUpdateUnreadCount(string sid, int count)
        {
            try
            {
                if (YwShortProcessSQL == null)
                    YwShortProcessSQL = YwInitSQL(HistoryPath, "shortprocess_records", SQLType.YwShortProcess);
                SQLiteCommand cmd = new SQLiteCommand(YwShortProcessSQL);
                // This only updates an existing row. If no row matches the sid, nothing is
                // written.
                cmd.CommandText = "update ShortProcess set UnReadCount=@UnReadCount where sid=@sid;";
                cmd.Parameters.Add(new SQLiteParameter("@UnReadCount", count));
                cmd.Parameters.Add(new SQLiteParameter("@sid", sid));
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Global.Log.Error("YwShortProcessUpdateUnreadCount failed,the reason is:" + ex.Message.ToString());
            }
        }
        #endregion

        #region 企业联系人(通讯录)
        /// <summary>
        /// 按号码查询企业通讯录中的联系人
        /// </summary>
        public async Task<CompanyContact> QueryCompanyContact(string entercode, string account)
        {
            var person = await AddressbookManager.Call.QueryPersonInfo(account);
            // Returns null when the address book has no person for the account.
            if (person == null)
            {
                return null;
            }
            return new CompanyContact() { EnterCode = person.EnterCode, NodeID = person.EmpId, Name = person.Name, Mobile = person.Mobile, Sex = person.Sex, Sequence = person.Sequence };
        }

        public async Task<string> QueryCompanyContactName(string account)
        {
            return await AddressbookManager.Call.QueryPersonsName(account);
        }
        #endregion

        #region 项目满意度
        public async Task<ProjectSatisfaction> GetProjectSatisfactionById(string projectId)
        {
            try
            {
                if (ProjectSatisfactionSQL == null)
                    ProjectSatisfactionSQL = YwInitSQL(HistoryPath, "project_satisfaction", SQLType.ProjectSatisfaction);
                SQLiteCommand cmd = new SQLiteCommand(ProjectSatisfactionSQL);
                cmd.CommandText = "select * from ProjectSatisfaction where ProjectId=@ProjectId;";
                cmd.Parameters.Add(new SQLiteParameter("@ProjectId", projectId));
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    // Only ID and ProjectId are mapped from the row.
                    return new ProjectSatisfaction() { ID = reader.GetInt32(0), ProjectId = reader.GetString(1) };
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query project satisfaction failed,the reason is:" + ex.Message.ToString());
            }
            // Null means either no row for the project or a failed query.
            return null;
        }

        public async Task<List<ProjectHistoryInfo>> HandleProjectId(string projectId)
        {
            List<ProjectHistoryInfo> list = new List<ProjectHistoryInfo>();
            try
            {
                if (ProjectSatisfactionSQL == null)
                    ProjectSatisfactionSQL = YwInitSQL(HistoryPath, "project_satisfaction", SQLType.ProjectSatisfaction);
                SQLiteCommand cmd = new SQLiteCommand(ProjectSatisfactionSQL);
                cmd.CommandText = "select * from mydata_his where ProjectId=@ProjectId;";
                cmd.Parameters.Add(new SQLiteParameter("@ProjectId", projectId));
                SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    list.Add(new ProjectHistoryInfo() { ID = reader.GetInt32(0), ProjectId = reader.GetString(1) });
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query mydata_his failed,the reason is:" + ex.Message.ToString());
            }
            // An empty list means either no history rows or a failed query.
            return list;
        }
        #endregion

        /// <summary>
        /// 清空已打开的消息记录、消息中心和群聊数据库里所有表的数据
        /// </summary>
        public void DeleteTableAll()
        {
            // Connections that were never opened are null here; the loop skips them at the null
            // check.
            List<SQLiteConnection> list = new List<SQLiteConnection>() { MessageCenterSQL, HistoryMessageCenterSQL, YwMessageCenterSQL, chatroomSQL };
            lock (HistorySQL)
            {
                foreach (DictionaryEntry item in HistorySQL)
                    list.Add(item.Value as SQLiteConnection);
            }
            // The per-group member connections are cleared as well, so every opened group is
            // emptied.
            foreach (DictionaryEntry item in chatroomMemberSQL)
                list.Add(item.Value as SQLiteConnection);

            foreach (SQLiteConnection sql in list)
            {
                // Each connection has its own try, so one failing database does not stop the rest
                // from being cleared.
                if (sql == null)
                    continue;
                try
                {
                    List<string> tables = new List<string>();
                    SQLiteCommand cmd = new SQLiteCommand(sql);
                    // sqlite_sequence is left alone, so AUTOINCREMENT counters keep their values
                    // and new rows do not reuse old ids.
                    cmd.CommandText = "select name from sqlite_master where type='table' and name<>'sqlite_sequence';";
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                        tables.Add(reader.GetString(0));
                    // The same command object runs the deletes, so its reader has to be closed
                    // first. Collecting every name before deleting also keeps the delete
                    // statements from running while the listing is still being read.
                    reader.Close();
                    foreach (string table in tables)
                    {
                        // The table name comes from sqlite_master and is wrapped in double quotes,
                        // so names that contain spaces or match SQL keywords still work. Only rows
                        // are removed; the tables and their schema stay.
                        cmd.CommandText = "delete from \"" + table + "\";";
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    Global.Log.Error("delete all tables failed,the reason is:" + ex.Message.ToString());
                }
            }
        }
    }
}
