/*
 * Keeps two groups of local SQLite data: short-process items with their attachments, and
 * message-center rows keyed by account. Each method builds its own SQLiteCommand on one of three
 * connection fields (YwShortProcessDetailSQL, YwShortProcessSQL, MessageCenterSQL). It catches
 * every exception, logs it through Global.Log and returns false or null instead. The two
 * short-process write methods and MessageCenterUpdateGroupState create their connection through
 * YwInitSQL when the field is null. The other message-center methods return false or null while
 * MessageCenterSQL is null, so they only work after something has assigned that field. In this
 * file, only MessageCenterUpdateGroupState assigns it.
 */
namespace DaldaNex
{
    using DaldaNex.BaseClass;
    using System;
    using System.Data.SQLite;
    using System.Linq;
    using System.Threading.Tasks;

    public partial class MySQLiteClient
    {
        /// <summary>
        /// Stores one short-process item with its attachments and returns whether the store
        /// succeeded. A null item returns false. If a row with the same sid already exists, nothing
        /// is written and the result is true, so repeated calls for one sid insert the detail and
        /// attachments once. Otherwise it inserts the detail row and then one attachment row per
        /// entry in Imgs, Voices and ScanCodes.
        /// </summary>
        public async Task<bool> YwShortProcessAddDetail(ShortProcess question)
        {
            if (question == null)
            {
                return false;
            }
            try
            {
                // The connection for the detail table is created on first use and then reused by
                // every later call and by YwShortProcessAddAttachment.
                if (this.YwShortProcessDetailSQL == null)
                {
                    this.YwShortProcessDetailSQL = this.YwInitSQL(this.HistoryPath, "YwShortProcessDetail", SQLType.YwShortProcessDetail);
                }
                SQLiteCommand spDetailCmd = new SQLiteCommand(this.YwShortProcessDetailSQL);
                spDetailCmd.CommandText = "select count(*) from YwShortProcessDetail where sid=@sid;";
                spDetailCmd.Parameters.Add(new SQLiteParameter("@sid", question.Sid));
                SQLiteDataReader reader = spDetailCmd.ExecuteReader();
                // COUNT(*) always returns exactly one row, so Read() is true whenever the query
                // runs, and the count alone decides the early return.
                if (reader.Read() && Convert.ToInt64(reader.GetValue(0)) > 0)
                {
                    // The reader is closed on both paths before the method leaves or before the
                    // same command is reused for the insert.
                    reader.Close();
                    return true;
                }
                reader.Close();
                // The insert adds @sid again, so the parameter from the count query has to be
                // removed first to avoid a second @sid on the same command.
                spDetailCmd.Parameters.Clear();
                // The 24 columns and 24 parameters match by name, not by position. The ImgsUrl,
                // VoicesUrl and ScanCodesUrl strings go in the detail row, while the individual
                // attachments go in separate rows below.
                spDetailCmd.CommandText = "Insert into YwShortProcessDetail( sid ,im_group_id ,sp_name ,serial_no ,sp_status ,creator_id ,creator_name ,current_handler_id ,current_handler_name ,turn_flag ,turn_from_id ,turn_from_name ,sp_content ,done_content ,retreat_content ,retreat_flag ,need_done_date ,done_time ,end_time ,create_time ,lastTime  ,images ,voices ,scanCodes ) values(@sid ,@im_group_id ,@sp_name ,@serial_no ,@sp_status ,@creator_id ,@creator_name ,@current_handler_id ,@current_handler_name ,@turn_flag,@turn_from_id ,@turn_from_name ,@sp_content ,@done_content ,@retreat_content ,@retreat_flag ,@need_done_date ,@done_time ,@end_time ,@create_time ,@lastTime ,@images ,@voices ,@scanCodes);";
                spDetailCmd.Parameters.Add(new SQLiteParameter("@sid", question.Sid));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@im_group_id", question.ImGroupId));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@sp_name", question.SpName));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@serial_no", question.SerialNo));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@sp_status", question.State));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@creator_id", question.CreatorId));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@creator_name", question.CreatorName));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@current_handler_id", question.CurrentHandlerId));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@current_handler_name", question.CurrentHandlerName));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@turn_flag", question.TurnFlag));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@turn_from_id", question.TurnFromId));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@turn_from_name", question.TurnFromName));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@sp_content", question.Content));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@done_content", question.DoneContent));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@retreat_content", question.RetreatContent));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@retreat_flag", question.RetreatFlag));
                // Properties are passed as they are, with no formatting. The column types and
                // stored text come from the type each property has on ShortProcess.
                spDetailCmd.Parameters.Add(new SQLiteParameter("@need_done_date", question.NeedDoneDate));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@done_time", question.DoneTime));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@end_time", question.EndTime));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@create_time", question.CreateTime));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@lastTime", question.LastModifyTime));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@images", question.ImgsUrl));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@voices", question.VoicesUrl));
                spDetailCmd.Parameters.Add(new SQLiteParameter("@scanCodes", question.ScanCodesUrl));
                spDetailCmd.ExecuteNonQuery();
                // The index restarts at 0 for each attachment kind. For example, two images and
                // one voice give image rows with findex 0 and 1 and a voice row with findex 0.
                int findex = 0;
                string type = "image";
                // The bool results of the attachment calls are not checked. A failed attachment
                // insert is logged inside YwShortProcessAddAttachment, and this method can still
                // return true. If one of the three lists is null, foreach throws, the catch
                // returns false, and the detail row written above stays in the table.
                foreach (YwQuestionAttachment attachment in question.Imgs)
                {
                    this.YwShortProcessAddAttachment(question.Sid, type, attachment, findex++);
                }
                findex = 0;
                type = "voice";
                foreach (YwQuestionAttachment attachment in question.Voices)
                {
                    this.YwShortProcessAddAttachment(question.Sid, type, attachment, findex++);
                }
                findex = 0;
                type = "scanCode";
                foreach (YwQuestionAttachment attachment in question.ScanCodes)
                {
                    this.YwShortProcessAddAttachment(question.Sid, type, attachment, findex++);
                }
            }
            catch (Exception exception)
            {
                // Any failure in the count, the insert or the attachment loops ends up here and is
                // reported as false.
                Global.Log.Error("query message center record failed,the reason is:" + exception.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Inserts one row into YwShortProcessAttachments. The row holds the owning sid, the kind
        /// string ("image", "voice" or "scanCode" as passed by the caller), the attachment's value
        /// and type fields, and its position within that kind. It runs on the same connection as
        /// the detail table.
        /// </summary>
        private async Task<bool> YwShortProcessAddAttachment(string questionid, string type, YwQuestionAttachment path, int findex)
        {
            try
            {
                // Creates the detail connection if this is called before any detail insert.
                if (this.YwShortProcessDetailSQL == null)
                {
                    this.YwShortProcessDetailSQL = this.YwInitSQL(this.HistoryPath, "YwShortProcessDetail", SQLType.YwShortProcessDetail);
                }
                SQLiteCommand cmd = new SQLiteCommand(this.YwShortProcessDetailSQL);
                cmd.CommandText = "Insert into YwShortProcessAttachments(sid,type,path,findex,attach_type) values(@QuestionId,@type,@path,@findex,@attach_type);";
                cmd.Parameters.Add(new SQLiteParameter("@QuestionId", questionid));
                cmd.Parameters.Add(new SQLiteParameter("@type", type));
                // A null attachment makes this line throw. The catch logs it and returns false,
                // and no row is written.
                cmd.Parameters.Add(new SQLiteParameter("@path", path.value));
                cmd.Parameters.Add(new SQLiteParameter("@findex", findex));
                cmd.Parameters.Add(new SQLiteParameter("@attach_type", path.type));
                cmd.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                Global.Log.Error("query message center record failed,the reason is:" + exception.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets sp_status on the ShortProcess row with the given sid, using the separate
        /// YwShortProcessSQL connection. That connection is created on first use. If no row has
        /// that sid, zero rows change and the result is still true.
        /// </summary>
        public async Task<bool> YwShortProcessUpdateStatus(string sid, string status)
        {
            try
            {
                if (this.YwShortProcessSQL == null)
                {
                    this.YwShortProcessSQL = this.YwInitSQL(this.HistoryPath, "shortprocess_records", SQLType.YwShortProcess);
                }
                SQLiteCommand spCmd = new SQLiteCommand(this.YwShortProcessSQL);
                spCmd.CommandText = "update ShortProcess set sp_status =@status where  sid=@sid ;";
                spCmd.Parameters.Add(new SQLiteParameter("@status", status));
                spCmd.Parameters.Add(new SQLiteParameter("@sid", sid));
                spCmd.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                Global.Log.Error("ShortProcess Delete  failed,the reason is:" + exception.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes a new GroupState for every MessageCenterRecord row with the given account. It is
        /// the one method in this file that creates MessageCenterSQL when it is null, so calling it
        /// first makes the other message-center methods usable.
        /// </summary>
        private async Task<bool> MessageCenterUpdateGroupState(string account, string status)
        {
            try
            {
                if (this.MessageCenterSQL == null)
                {
                    this.MessageCenterSQL = this.YwInitSQL(this.HistoryPath, "ExpertmessageCenter", SQLType.MessageCenter);
                }
                SQLiteCommand msgCmd = new SQLiteCommand(this.MessageCenterSQL);
                msgCmd.CommandText = "update MessageCenterRecord set GroupState =@GroupState where  Account=@Account ;";
                msgCmd.Parameters.Add(new SQLiteParameter("@GroupState", status));
                msgCmd.Parameters.Add(new SQLiteParameter("@Account", account));
                msgCmd.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                Global.Log.Error("ShortProcess Delete  failed,the reason is:" + exception.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets UnReadCount to 0 for the account's rows. MessageCenterUpdateRecord then counts up
        /// from 0 on the next unread message.
        /// </summary>
        private async Task<bool> MessageCenterResetUnReadCount(string account)
        {
            try
            {
                if (this.MessageCenterSQL == null)
                {
                    // The connection is not created here. Without an earlier assignment the call
                    // is a no-op that reports false.
                    return false;
                }
                SQLiteCommand cmd = new SQLiteCommand(this.MessageCenterSQL);
                cmd.CommandText = "update  MessageCenterRecord Set UnReadCount=0 where Account=@Account;";
                cmd.Parameters.Add(new SQLiteParameter("@Account", account));
                cmd.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                Global.Log.Error("reset unread message count of " + account + " failed,the reason is:" + exception.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the account's row into a MessageCenterRecord. It returns null when the connection
        /// is missing, when no row matches, or when the query itself fails.
        /// </summary>
        private async Task<MessageCenterRecord> MessageCenterGetRecord(string account)
        {
            MessageCenterRecord record = null;
            try
            {
                if (this.MessageCenterSQL == null)
                {
                    return null;
                }
                SQLiteCommand cmd = new SQLiteCommand(this.MessageCenterSQL);
                cmd.CommandText = "select * from MessageCenterRecord where Account=@Account;";
                cmd.Parameters.Add(new SQLiteParameter("@Account", account));
                SQLiteDataReader reader = cmd.ExecuteReader();
                // Each matching row builds a new record and replaces the previous one, so with
                // several rows for one account the last row read is returned.
                while (reader.Read())
                {
                    record = new MessageCenterRecord();
                    // Column ordinals are fixed by this code: 0 ID, 1 Account, 2 account type, 3
                    // name, 4 last message, 5 time, 6 EnterCode, 7 unread count, 8 mark flag. A
                    // failing read, such as a type mismatch, skips the remaining fields, and the
                    // partly filled record is still kept and returned. Because column 8 is read
                    // before 6 and 7, a failure there leaves EnterCode and UnReadCount unset.
                    try
                    {
                        record.ID = reader.GetInt32(0);
                        record.Account = reader.GetString(1);
                        record.AccountType = reader.GetInt32(2);
                        record.Name = reader.GetString(3);
                        record.LastMessage = reader.GetString(4);
                        record.CreateTime = reader.GetString(5);
                        record.Questionmark = reader.GetBoolean(8);
                        // EnterCode alone has its own fallback. A failing read, such as a NULL
                        // value, gives an empty string and lets UnReadCount still be read.
                        try
                        {
                            record.EnterCode = reader.GetString(6);
                        }
                        catch (Exception)
                        {
                            record.EnterCode = string.Empty;
                        }
                        record.UnReadCount = reader.GetInt32(7);
                    }
                    catch (Exception)
                    {
                    }
                }
                reader.Close();
            }
            catch (Exception exception)
            {
                Global.Log.Error("query message center record failed,the reason is:" + exception.Message.ToString());
            }
            return record;
        }

        /// <summary>
        /// Updates the account's row if one exists, otherwise inserts it, and returns whether that
        /// succeeded. A null record throws on record.Account, which the catch turns into false.
        /// </summary>
        private async Task<bool> MessageCenterUpdateRecord(MessageCenterRecord record, bool unread)
        {
            try
            {
                if (this.MessageCenterSQL == null)
                {
                    return false;
                }
                SQLiteCommand cmd = new SQLiteCommand(this.MessageCenterSQL);
                cmd.CommandText = "select * from  MessageCenterRecord where Account=@Account;";
                cmd.Parameters.Add(new SQLiteParameter("@Account", record.Account));
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    // The stored unread count is at ordinal 7. It is read before the reader is
                    // closed, because the update below uses a new command on the same connection.
                    int count = reader.GetInt32(7);
                    reader.Close();
                    // When unread is true, the stored count is incremented and written back, for
                    // example stored 4 becomes 5. When unread is false, whatever UnReadCount the
                    // caller put in the record is written, so a caller can keep, set or reset the
                    // count.
                    if (unread)
                    {
                        record.UnReadCount = count + 1;
                    }
                    SQLiteCommand updateCmd = new SQLiteCommand(this.MessageCenterSQL);
                    // The update path changes only the unread count, enter code, last message,
                    // time and name. Type, HongDan, ChuanYue and GroupState keep their stored
                    // values. record.CreateTime is written to the lastTime column.
                    updateCmd.CommandText = "update  MessageCenterRecord Set UnReadCount=@UnReadCount,EnterCode=@EnterCode,lastMessage=@lastMessage,lastTime=@lastTime,Name=@Name where Account=@Account;";
                    updateCmd.Parameters.Add(new SQLiteParameter("@UnReadCount", record.UnReadCount));
                    updateCmd.Parameters.Add(new SQLiteParameter("@EnterCode", record.EnterCode));
                    updateCmd.Parameters.Add(new SQLiteParameter("@lastMessage", record.LastMessage));
                    updateCmd.Parameters.Add(new SQLiteParameter("@lastTime", record.CreateTime));
                    updateCmd.Parameters.Add(new SQLiteParameter("@Name", record.Name));
                    updateCmd.Parameters.Add(new SQLiteParameter("@Account", record.Account));
                    updateCmd.ExecuteNonQuery();
                }
                else
                {
                    // The insert path ignores the unread flag and stores record.UnReadCount as
                    // given. Unlike the update path, it sets Type, HongDan, ChuanYue and
                    // GroupState from the record's AccountType, Questionmark, Questionread and
                    // QuestionState.
                    reader.Close();
                    SQLiteCommand updateCmd = new SQLiteCommand(this.MessageCenterSQL);
                    updateCmd.CommandText = "Insert into MessageCenterRecord(Account,Type,Name,lastMessage,lastTime,EnterCode,UnReadCount,HongDan,ChuanYue,GroupState)Values(@Account,@Type,@Name,@lastMessage,@lastTime,@EnterCode,@UnReadCount,@HongDan,@ChuanYue,@GroupState);";
                    updateCmd.Parameters.Add(new SQLiteParameter("@Account", record.Account));
                    updateCmd.Parameters.Add(new SQLiteParameter("@Type", record.AccountType));
                    updateCmd.Parameters.Add(new SQLiteParameter("@Name", record.Name));
                    updateCmd.Parameters.Add(new SQLiteParameter("@lastMessage", record.LastMessage));
                    updateCmd.Parameters.Add(new SQLiteParameter("@lastTime", record.CreateTime));
                    updateCmd.Parameters.Add(new SQLiteParameter("@EnterCode", record.EnterCode));
                    updateCmd.Parameters.Add(new SQLiteParameter("@UnReadCount", record.UnReadCount));
                    updateCmd.Parameters.Add(new SQLiteParameter("@HongDan", record.Questionmark));
                    updateCmd.Parameters.Add(new SQLiteParameter("@ChuanYue", record.Questionread));
                    updateCmd.Parameters.Add(new SQLiteParameter("@GroupState", record.QuestionState));
                    updateCmd.ExecuteNonQuery();
                }
            }
            catch (Exception exception)
            {
                Global.Log.Error("update message center failed,the reason is:" + exception.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the read flag into the ChuanYue column of the account's rows. If no row matches,
        /// nothing changes and the result is still true.
        /// </summary>
        private async Task<bool> MessageCenterUpdateRead(string account, bool read)
        {
            try
            {
                if (this.MessageCenterSQL == null)
                {
                    return false;
                }
                SQLiteCommand cmd = new SQLiteCommand(this.MessageCenterSQL);
                cmd.CommandText = "update  MessageCenterRecord Set ChuanYue=@ChuanYue where Account=@Account;";
                cmd.Parameters.Add(new SQLiteParameter("@ChuanYue", read));
                cmd.Parameters.Add(new SQLiteParameter("@Account", account));
                cmd.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                Global.Log.Error("update findexpertmessage center failed,the reason is:" + exception.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes the account's rows. Deleting an account with no row succeeds and returns true.
        /// </summary>
        private async Task<bool> MessageCenterDeleteRecord(string account)
        {
            try
            {
                if (this.MessageCenterSQL == null)
                {
                    return false;
                }
                SQLiteCommand cmd = new SQLiteCommand(this.MessageCenterSQL);
                cmd.CommandText = "delete from  MessageCenterRecord where Account=@Account;";
                cmd.Parameters.Add(new SQLiteParameter("@Account", account));
                cmd.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                Global.Log.Error("delete Message Center Record failed,the reason is:" + exception.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// The DELETE has no WHERE clause, so it empties MessageCenterRecord for every account.
        /// </summary>
        private async Task<bool> MessageCenterClear()
        {
            try
            {
                if (this.MessageCenterSQL == null)
                {
                    return false;
                }
                SQLiteCommand cmd = new SQLiteCommand(this.MessageCenterSQL);
                cmd.CommandText = "delete from  MessageCenterRecord ;";
                cmd.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                Global.Log.Error("clear Message Center Record failed,the reason is:" + exception.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Renames the account's rows. Unlike the other methods, it returns true from inside the
        /// try, so an exception from the command gives false.
        /// </summary>
        private async Task<bool> MessageCenterUpdateName(string account, string name)
        {
            try
            {
                if (this.MessageCenterSQL == null)
                {
                    return false;
                }
                SQLiteCommand cmd = new SQLiteCommand(this.MessageCenterSQL);
                cmd.CommandText = "update  MessageCenterRecord set Name=@Name where Account=@Account;";
                cmd.Parameters.Add(new SQLiteParameter("@Name", name));
                cmd.Parameters.Add(new SQLiteParameter("@Account", account));
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception exception)
            {
                Global.Log.Error("update message center record name failed,the reason is:" + exception.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Tells YwInitSQL which kind of store to open. The values are fixed by explicit numbers,
        /// so reordering or inserting members does not change an existing value. In this file only
        /// YwShortProcess, YwShortProcessDetail and MessageCenter are used.
        /// </summary>
        private enum SQLType
        {
            CompanyContact = 0,
            CompanyInfo = 1,
            HistoryMessageCenter = 2,
            History = 3,
            Chatroom = 4,
            ChatroomInfo = 5,
            YwMessageCenter = 6,
            YwMessageDetail = 7,
            YwSatisfaction = 8,
            YwShortProcess = 9,
            YwShortProcessDetail = 10,
            MessageCenter = 11,
            RequirementCircle = 12,
            ProjectCircle = 13,
            YwQuestionDetail = 14,
            YwOrgList = 15,
            ExpertMessageCenter = 16,
            ChatroomClickedRecord = 17,
            ChatMessageLoadFlag = 18,
            ChatroomAdmin = 19,
            ProjectSatisfaction = 20
        }
    }
}
