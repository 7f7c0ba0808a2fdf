/*
 * Stores and reads message-center rows and question details in local SQLite databases. Each method
 * first opens its database handle through YwInitSQL when the shared field is still null, then
 * caches it there, so the first caller creates the handle and later calls reuse it. Message-center
 * rows are keyed by Account. YwinsertMessageCenterRecord writes through the history handle, while
 * the state update and the paged history query use a second handle opened with the
 * "yw_messageCenter" name. YwInsertQuestionDetail writes to a third handle: one detail row, then
 * one attachment row per image, voice and scan code through YwAddQuestionAttachment. Errors are
 * logged through Global.Log and turned into return values rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data;
using System.Windows;
using System.Threading.Tasks;
using DaldaNex.BaseClass;

namespace DaldaNex
{
    public partial class MySQLiteClient
    {
        /// <summary>
        /// Inserts a message-center row for record.Account. When a row for that account already
        /// exists, only its lastMessage is replaced, and every other column, including UnReadCount
        /// and the question fields, keeps its stored value. The passed-in record is returned
        /// unchanged in every case, even after a logged failure, so the result does not show
        /// whether the write happened.
        /// </summary>
        public async Task<MessageCenterRecord> YwinsertMessageCenterRecord(MessageCenterRecord record)
        {
            SQLiteCommand cmd;
            SQLiteDataReader reader;
            try
            {
                // The handle is created on first use and kept in the shared field, so the other
                // methods that read HistoryMessageCenterSQL use the same one.
                if (HistoryMessageCenterSQL == null)
                {
                    HistoryMessageCenterSQL = YwInitSQL(HistoryPath, "history_messageCenter", SQLType.HistoryMessageCenter);
                }
                cmd = new SQLiteCommand(HistoryMessageCenterSQL);
                cmd.CommandText = "select * from MessageCenterRecord where Account=@Account;";
                cmd.Parameters.Add(new SQLiteParameter("@Account", record.Account));
                reader = cmd.ExecuteReader();
                // Only whether a row exists matters here. The reader is closed before the
                // follow-up command runs on the same handle.
                bool exists = reader.Read();
                reader.Close();
                if (exists)
                {
                    SQLiteCommand cmd1;
                    cmd1 = new SQLiteCommand(HistoryMessageCenterSQL);
                    // For an existing account, lastTime keeps the value written by the first
                    // insert.
                    cmd1.CommandText = "update  MessageCenterRecord Set lastMessage=@lastMessage where Account=@Account;";
                    cmd1.Parameters.Add(new SQLiteParameter("@lastMessage", record.LastMessage));
                    cmd1.Parameters.Add(new SQLiteParameter("@Account", record.Account));
                    cmd1.ExecuteNonQuery();
                }
                else
                {
                    SQLiteCommand cmd2;
                    cmd2 = new SQLiteCommand(HistoryMessageCenterSQL);
                    // New rows store record.CreateTime as lastTime. The four flags go to
                    // differently named columns: QuestionHurry to CuiDan, Questionmark to HongDan,
                    // Questionread to ChuanYue and Questionurgent to JiaJi.
                    // YwGetMessageCenterRecordHistory reads them back with the same pairing, so
                    // both places must change together.
                    cmd2.CommandText = "insert into MessageCenterRecord(Account,Type,Name,lastMessage,lastTime,EnterCode,UnReadCount,QuestionId,QuestionState,QuestionNo,QuestionCname,QuestionSid,QuestionSname,QuestionOperator,QuestionOptime, CuiDan,HongDan,ChuanYue,JiaJi,DisplayName ) Values(@Account,@Type,@Name,@lastMessage,@lastTime,@EnterCode,@UnReadCount,@QuestionId,@QuestionState,@QuestionNo,@QuestionCname,@QuestionSid,@QuestionSname,@QuestionOperator,@QuestionOptime, @CuiDan,@HongDan,@ChuanYue,@JiaJi,@DisplayName);";
                    cmd2.Parameters.Add(new SQLiteParameter("@Account", record.Account));
                    cmd2.Parameters.Add(new SQLiteParameter("@Type", record.AccountType));
                    cmd2.Parameters.Add(new SQLiteParameter("@Name", record.Name));
                    cmd2.Parameters.Add(new SQLiteParameter("@lastMessage", record.LastMessage));
                    cmd2.Parameters.Add(new SQLiteParameter("@lastTime", record.CreateTime));
                    cmd2.Parameters.Add(new SQLiteParameter("@EnterCode", record.EnterCode));
                    cmd2.Parameters.Add(new SQLiteParameter("@UnReadCount", record.UnReadCount));
                    cmd2.Parameters.Add(new SQLiteParameter("@QuestionId", record.QuestionId));
                    cmd2.Parameters.Add(new SQLiteParameter("@QuestionState", record.QuestionState));
                    cmd2.Parameters.Add(new SQLiteParameter("@QuestionNo", record.QuestionNo));
                    cmd2.Parameters.Add(new SQLiteParameter("@QuestionCname", record.QuestionCname));
                    cmd2.Parameters.Add(new SQLiteParameter("@QuestionSid", record.QuestionSid));
                    cmd2.Parameters.Add(new SQLiteParameter("@QuestionSname", record.QuestionSname));
                    cmd2.Parameters.Add(new SQLiteParameter("@QuestionOperator", record.QuestionOperator));
                    cmd2.Parameters.Add(new SQLiteParameter("@QuestionOptime", record.QuestionOptime)); 
                    cmd2.Parameters.Add(new SQLiteParameter("@CuiDan", record.QuestionHurry)); 
                    cmd2.Parameters.Add(new SQLiteParameter("@HongDan", record.Questionmark)); 
                    cmd2.Parameters.Add(new SQLiteParameter("@ChuanYue", record.Questionread)); 
                    cmd2.Parameters.Add(new SQLiteParameter("@JiaJi", record.Questionurgent)); 
                    cmd2.Parameters.Add(new SQLiteParameter("@DisplayName", record.YwQuestionName));
                    cmd2.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("query message center record failed,the reason is:" + e.Message.ToString());
            }

            return record;

        }

        /// <summary>
        /// Overwrites lastMessage on every row whose Account matches. If no row matches, the
        /// statement changes nothing and raises no error. Exceptions are logged and swallowed.
        /// </summary>
        public async Task<bool> YwUpdateMessageCenterRecordStatus(MessageCenterRecord record)
        {
            try
            {
                if (HistoryMessageCenterSQL == null)
                {
                    HistoryMessageCenterSQL = YwInitSQL(HistoryPath, "history_messageCenter", SQLType.HistoryMessageCenter);
                }
                SQLiteCommand cmd1;
                cmd1 = new SQLiteCommand(HistoryMessageCenterSQL);
                cmd1.CommandText = "update MessageCenterRecord set lastMessage=@lastMessage where Account=@Account ";
                cmd1.Parameters.Add(new SQLiteParameter("@Account", record.Account));
                cmd1.Parameters.Add(new SQLiteParameter("@lastMessage", record.LastMessage));
                cmd1.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("update message record failed,the reason is:" + e.Message.ToString());
            }

            // The result is false on both the success and the failure path.
            return false;

        }


        // 根据问题id新增记录型
        public async Task<bool> YwInsertQuestionDetail(YWQuestionDetail question)
        {
            // Writes a question detail at most once per question_id. If a row for that id is
            // already present, it returns true without writing, so a repeated call with the same
            // question adds no second row. Otherwise it inserts the detail row and then the
            // attachments. A null question returns false before any handle is opened.
            SQLiteCommand cmd;
            SQLiteDataReader reader;
            YWQuestionDetail info = new YWQuestionDetail();
            if (question == null)
            {
                return false;
            }
            try
            {
                if (YwQuestionDetailSQL == null)
                {
                    // The detail database is opened under the name YwQuestionDetail2.
                    // YwAddQuestionAttachment fills the same field, so attachment rows share this
                    // handle.
                    YwQuestionDetailSQL = YwInitSQL(YwQuestionDetailPath, "YwQuestionDetail2", SQLType.YwMessageDetail);
                }
                cmd = new SQLiteCommand(YwQuestionDetailSQL);
                cmd.CommandText = "select * from YwQuestionDetail where QuestionId=@QuestionId;";
                cmd.Parameters.Add(new SQLiteParameter("@QuestionId", question.question_id));
                reader = cmd.ExecuteReader();
                // A match means the detail was stored earlier, and the method returns true just as
                // it does after a fresh insert.
                if (reader.Read())
                {

                    reader.Close();
                    return true;
                }

                reader.Close();
                // The same command object is reused for the insert, after its reader has been
                // closed.
                cmd.CommandText = "Insert into YwQuestionDetail(QuestionId,Account,is_urgent,title,content,images,voices,scanCodes,question_busi_id,create_date,QuestionState,position) values(@QuestionId,@Account,@is_urgent,@title,@content,@images,@voices,@scanCodes,@question_busi_id,@create_date,@QuestionState,@position);";
                cmd.Parameters.Add(new SQLiteParameter("@QuestionId", question.question_id));
                cmd.Parameters.Add(new SQLiteParameter("@Account", question.account));
                cmd.Parameters.Add(new SQLiteParameter("@is_urgent", question.is_urgent));
                cmd.Parameters.Add(new SQLiteParameter("@title", question.title));
                cmd.Parameters.Add(new SQLiteParameter("@content", question.content));
                cmd.Parameters.Add(new SQLiteParameter("@images", question.imgs_url));
                cmd.Parameters.Add(new SQLiteParameter("@voices", question.voices_url));
                cmd.Parameters.Add(new SQLiteParameter("@scanCodes", question.scanCodes_url));
                cmd.Parameters.Add(new SQLiteParameter("@question_busi_id", question.question_busi_id));
                cmd.Parameters.Add(new SQLiteParameter("@create_date", question.create_date));
                cmd.Parameters.Add(new SQLiteParameter("@QuestionState", question.state));
                cmd.Parameters.Add(new SQLiteParameter("@position", question.position));
                cmd.ExecuteNonQuery();
                {
                    // Each attachment kind numbers its entries from zero in its own block, so
                    // findex orders files only within one kind. For example, two images and one
                    // voice produce the rows image 0, image 1 and voice 0.
                    int findex = 0;
                    string t = "image";

                    foreach (var path in question.imgs)
                    {
                        // YwAddQuestionAttachment catches and logs its own errors. A failed
                        // attachment row therefore does not reach the catch below or change this
                        // method's result.
                        YwAddQuestionAttachment(question.question_id, t, path, findex++);
                    }
                }
                {
                    int findex = 0;
                    string t = "voice";

                    foreach (var path in question.voices)
                    {
                        YwAddQuestionAttachment(question.question_id, t, path, findex++);
                    }
                }

                {
                    int findex = 0;
                    string t = "scanCode";

                    foreach (var path in question.scanCodes)
                    {
                        YwAddQuestionAttachment(question.question_id, t, path, findex++);
                    }
                }



            }
            catch (Exception e)
            {
                // A failure here returns false even if the detail row was already inserted. That
                // row stays in place, so a later call with the same id finds it and returns true.
                Global.Log.Error("query message center record failed,the reason is:" + e.Message.ToString());
                return false;
            }

            return true;
        }

        // 新增问题附件
        public async Task<YWQuestionDetail> YwAddQuestionAttachment(string questionid,string type,YwQuestionAttachment path,int findex)
        {
            // Inserts one attachment row: the caller's kind label goes to type, path.value goes to
            // path, and path.type goes to attach_type, alongside the question id and the position
            // index. It returns a new, empty YWQuestionDetail on success and null after a logged
            // failure, so the only thing a caller learns is whether the insert went through.
            YWQuestionDetail info = new YWQuestionDetail();
            SQLiteCommand cmd;
            try
            {
                if (YwQuestionDetailSQL == null)
                {
                    YwQuestionDetailSQL = YwInitSQL(YwQuestionDetailPath, "YwQuestionDetail2", SQLType.YwMessageDetail);
                }
                cmd = new SQLiteCommand(YwQuestionDetailSQL);
                cmd.CommandText = "Insert into YwQuestionAttachments(QuestionId,type,path,findex,attach_type) values(@QuestionId,@type,@path,@findex,@attach_type);";
                cmd.Parameters.Add(new SQLiteParameter("@QuestionId", questionid));
                cmd.Parameters.Add(new SQLiteParameter("@type", type));
                cmd.Parameters.Add(new SQLiteParameter("@path", path.value));
                cmd.Parameters.Add(new SQLiteParameter("@findex", findex));
                cmd.Parameters.Add(new SQLiteParameter("@attach_type", path.type));
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("query message center record failed,the reason is:" + e.Message.ToString());
                return null;
            }

            return info;
        }

        /// <summary>
        /// Applies a state change to the message-center row matching both record.Account and
        /// record.QuestionId. The change is made only when the stored QuestionOptime is less than
        /// the record's; otherwise nothing is written and the method returns false. On success the
        /// row's QuestionOptime becomes the record's value, so replaying the same change later no
        /// longer matches.
        /// </summary>
        public async Task<bool> YwUpdateMessageCenterRecordStatus(MessageCenterRecord record, int state)
        {
            try
            {
                SQLiteCommand cmd;
                SQLiteDataReader reader;
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", SQLType.YwMessageCenter);
                }
                // YwInitSQL may leave the field null, and in that case no query is attempted.
                if (YwMessageCenterSQL == null)
                {
                    return false;
                }
                cmd = new SQLiteCommand(YwMessageCenterSQL);
                cmd.CommandText = "select * from  MessageCenterRecord where Account=@Account and QuestionId=@QuestionId and QuestionOptime <@QuestionOptime;";
                cmd.Parameters.Add(new SQLiteParameter("@Account", record.Account));
                cmd.Parameters.Add(new SQLiteParameter("@QuestionId", record.QuestionId));
                cmd.Parameters.Add(new SQLiteParameter("@QuestionOptime", record.QuestionOptime));
                reader = cmd.ExecuteReader();
                bool found = reader.Read();
                reader.Close();
                if (found)
                {
                    SQLiteCommand cmd1;
                    string slctque = "QuestionState";
                    int queState = 0;

                    // The state code picks both the column and the value written. Codes below 6 go
                    // unchanged into QuestionState. Codes 91, 92 and 93 set ChuanYue, CuiDan or
                    // HongDan to 1 and leave QuestionState as it was. Any other code, such as 7,
                    // also goes unchanged into QuestionState. For example, state 92 builds
                    // "CuiDan=@state , QuestionOptime=@QuestionOptime" with @state bound to 1.
                    if (state < 6)
                    {
                        slctque = "QuestionState";
                        queState = state;
                    }
                    else if (state == 91) // 传阅
                    {
                        slctque = "ChuanYue";
                        queState = 1;
                    }
                    else if (state == 92) // 催单
                    {
                        slctque = "CuiDan";
                        queState = 1;
                    }
                    else if (state == 93) // 标记
                    {
                        slctque = "HongDan";
                        queState = 1;
                    }
                    else
                    {
                        queState = state;
                    }
                    // Only the column name is spliced into the SQL text, and it always comes from
                    // the fixed names above. The values themselves are bound as parameters.
                    String sqlque = slctque + "=@state ";

                    sqlque += ", QuestionOptime=@QuestionOptime ";

                    cmd1 = new SQLiteCommand(YwMessageCenterSQL);
                    cmd1.CommandText = "update MessageCenterRecord set " + sqlque + " where Account=@Account and QuestionId=@QuestionId ;";
                    cmd1.Parameters.Add(new SQLiteParameter("@state", queState));
                    cmd1.Parameters.Add(new SQLiteParameter("@Account", record.Account));
                    cmd1.Parameters.Add(new SQLiteParameter("@QuestionId", record.QuestionId));
                    cmd1.Parameters.Add(new SQLiteParameter("@QuestionOptime", record.QuestionOptime));
                    cmd1.ExecuteNonQuery();
                }
                else
                {
                    // No matching row has an earlier QuestionOptime, so nothing is updated.
                    return false;
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("YwUpdateMessageCenterRecordStatus: update message record failed,the reason is:" + e.Message.ToString());

                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns one page of message-center rows, newest lastTime first. Roles "1" and "2" see
        /// only rows with QuestionState above 2; every other role, including null, sees rows above
        /// 1. The list is never null: after a query failure it holds whatever rows were read before
        /// the error, possibly none.
        /// </summary>
        public async Task<List<MessageCenterRecord>> YwGetMessageCenterRecordHistory(string role, int start = 0, int offset = 10)
        {
            List<MessageCenterRecord> items = new List<MessageCenterRecord>();
            try
            {
                MessageCenterRecord item;

                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", SQLType.YwMessageCenter);
                }
                SQLiteCommand cmd = new SQLiteCommand(YwMessageCenterSQL);
                if (role == "1" || role == "2")
                {
                    // SQLite reads "limit start,offset" as: skip start rows, then return at most
                    // offset rows. With the defaults this gives the ten newest rows, and start 20
                    // with offset 10 gives rows 21 to 30. Both values are ints, so only numbers
                    // reach the SQL text.
                    cmd.CommandText = "select ID ,Account ,Type ,Name ,lastMessage,lastTime, EnterCode , UnReadCount ,QuestionId ,QuestionState , QuestionNo ,  QuestionCname , QuestionSid ,QuestionSname ,QuestionOperator, QuestionOptime ,JiaJi,CuiDan ,HongDan,ChuanYue,DisplayName from MessageCenterRecord  where QuestionState > 2  order by lastTime DESC limit " + start + "," + offset + ";";

                }
                else
                {
                    cmd.CommandText = "select ID ,Account ,Type ,Name ,lastMessage,lastTime, EnterCode , UnReadCount ,QuestionId ,QuestionState , QuestionNo ,  QuestionCname , QuestionSid ,QuestionSname ,QuestionOperator, QuestionOptime ,JiaJi,CuiDan ,HongDan,ChuanYue,DisplayName from MessageCenterRecord  where QuestionState > 1 order by lastTime DESC limit " + start + "," + offset + ";";
                }



                SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        item = new MessageCenterRecord();
                        // Ordinals follow the column order of the select above, so adding or
                        // moving a selected column means renumbering every read below. Columns 0
                        // to 5, 8 and 9 are read without a null check. A null in any of them
                        // throws, and the inner catch logs it and skips only that row.
                        item.ID = reader.GetInt32(0);
                        item.Account = reader.GetString(1);
                        item.AccountType = reader.GetInt32(2);
                        item.Name = reader.GetString(3);
                        item.LastMessage = reader.GetString(4);
                        item.CreateTime = reader.GetString(5);
                        if (!reader.IsDBNull(6))
                        {
                            item.EnterCode = reader.GetString(6);
                        }
                        if (!reader.IsDBNull(7))
                        {
                            item.UnReadCount = reader.GetInt32(7);
                        }
                        item.QuestionId = reader.GetString(8);
                        item.QuestionState = reader.GetInt32(9);
                        if (!reader.IsDBNull(10))
                        {
                            item.QuestionNo = reader.GetString(10);
                        }
                        if (!reader.IsDBNull(11))
                        {
                            item.QuestionCname = reader.GetString(11);
                        }
                        if (!reader.IsDBNull(12))
                        {
                            item.QuestionSid = reader.GetString(12);
                        }
                        if (!reader.IsDBNull(13))
                        {
                            item.QuestionSname = reader.GetString(13);
                        }
                        if (!reader.IsDBNull(14))
                        {
                            item.QuestionOperator = reader.GetString(14);
                        }
                        if (!reader.IsDBNull(15))
                        {
                            item.QuestionOptime = reader.GetString(15);
                        }
                        if (!reader.IsDBNull(16))
                        {
                            // Ordinals 16 to 19 are JiaJi, CuiDan, HongDan and ChuanYue, the same
                            // column-to-flag pairing YwinsertMessageCenterRecord uses when it
                            // inserts a row.
                            item.Questionurgent = reader.GetBoolean(16);
                        }
                        if (!reader.IsDBNull(17))
                        {
                            item.QuestionHurry = reader.GetBoolean(17);
                        }
                        if (!reader.IsDBNull(18))
                        {
                            item.Questionmark = reader.GetBoolean(18);
                        }
                        if (!reader.IsDBNull(19))
                        {
                            item.Questionread = reader.GetBoolean(19);
                        }
                        if (!reader.IsDBNull(20))
                        {
                            item.YwQuestionName = reader.GetString(20);
                        }

                        items.Add(item);

                    }
                    catch (Exception ex)
                    {
                        Global.Log.Error("YwGetMessageCenterRecordHistory failed,the reason is:" + ex.Message.ToString());
                        // Skipping keeps one bad row from ending the read, so a page can hold
                        // fewer than offset items even when more rows exist.
                        continue;
                    }
                }
                // The reader is closed only when the loop finishes. If ExecuteReader or Read
                // throws, control jumps to the outer catch and this line does not run.
                reader.Close();

            }
            catch (Exception e)
            {
                Global.Log.Error("YwGetMessageCenterRecordHistory failed,the reason is:" + e.Message.ToString());
            }
            return items;
        }

    }
}
