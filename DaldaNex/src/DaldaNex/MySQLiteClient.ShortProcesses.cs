/*
 * Stores and loads local SQLite records for questions and "short process" items: summary rows in
 * ShortProcess, full rows in YwQuestionDetail and YwShortProcessDetail, and attachment rows in
 * separate tables. Each method sets its connection field through YwInitSQL the first time it finds
 * that field null, then builds a new SQLiteCommand on that connection. The detail readers run a
 * main query and then reuse the same command for an attachment query, sorting attachment rows into
 * image, voice and scan-code lists by their type column. Writes use REPLACE. None of the methods
 * contain an await, so all database work finishes synchronously before the task is returned, and
 * errors are logged and returned as null or false.
 */
using System;
using System.Data.SQLite;
using System.Threading.Tasks;
using DaldaNex.BaseClass;
using System.Collections.Generic;
namespace DaldaNex
{
    public partial class MySQLiteClient
    {
        /// <summary>
        /// 根据id获取详细问题
        /// </summary>
        /// <param name="questionid"></param>
        /// <returns></returns>
        public async Task<YWQuestionDetail> YwGetQuestionDetail(string questionid)
        {
            // Created before the try, but returned only when a main row is found; every failure
            // path returns null instead.
            var question = new YWQuestionDetail();
            try
            {
                // The connection field is set on the first call and reused afterwards; both
                // queries below run on it.
                if (YwQuestionDetailSQL == null)
                    YwQuestionDetailSQL = YwInitSQL(YwQuestionDetailPath, "YwQuestionDetail2", SQLType.YwMessageDetail);
                var cmd = new SQLiteCommand(YwQuestionDetailSQL);
                // Because this is select *, the ordinals read below follow the table's physical
                // column order. Columns 0 and 1 are not read, and QuestionId is copied from the
                // argument instead.
                cmd.CommandText = "select * from YwQuestionDetail where QuestionId=@QuestionId;";
                cmd.Parameters.Add(new SQLiteParameter("@QuestionId", questionid));
                SQLiteDataReader reader = cmd.ExecuteReader();
                // Only the first matching row is used. When there is none, the method returns
                // null, the same result as an error, so callers cannot tell "not found" apart from
                // "failed".
                if (reader.Read())
                {
                    try
                    {

                        question.question_id = questionid;
                        // Each column is checked with IsDBNull first, so a database null leaves
                        // the property at its default instead of making GetString throw.
                        if (!reader.IsDBNull(2))
                        {
                            question.account = reader.GetString(2);
                        }
                        if (!reader.IsDBNull(3))
                        {
                            // Column 3 is read as an integer and stored as its decimal text, so a
                            // stored 2 becomes "2". A value that cannot be read as Int32 throws
                            // into the catch below, and the whole call returns null.
                            question.state = reader.GetInt32(3).ToString();
                        }
                        if (!reader.IsDBNull(4))
                        {
                            question.is_urgent = reader.GetString(4);
                        }
                        if (!reader.IsDBNull(5))
                        {
                            question.title = reader.GetString(5);
                        }
                        if (!reader.IsDBNull(6))
                        {
                            question.content = reader.GetString(6);
                        }
                        if (!reader.IsDBNull(7))
                        {
                            question.imgs_url = reader.GetString(7);
                        }
                        if (!reader.IsDBNull(8))
                        {
                            question.voices_url = reader.GetString(8);
                        }
                        if (!reader.IsDBNull(9))
                        {
                            question.scanCodes_url = reader.GetString(9);
                        }
                        if (!reader.IsDBNull(10))
                        {
                            question.question_busi_id = reader.GetString(10);
                        }
                        if (!reader.IsDBNull(11))
                        {
                            question.create_date = reader.GetString(11);
                        }
                        if (!reader.IsDBNull(12))
                        {
                            question.position = reader.GetString(12);
                        }



                    }
                    catch (Exception e) { Global.Log.Error("YwGetQuestionDetail failed,the reason is:" + e.Message); reader.Close(); return null; }
                }
                else
                {
                    reader.Close();
                    return null;
                }

                // The main reader is closed here, before the same command object is given new text
                // and executed again for the attachments.
                reader.Close();
                // Ordering by findex keeps each attachment list in its stored order.
                cmd.CommandText = "select * from YwQuestionAttachments where QuestionId=@QuestionId order by findex;";
                cmd.Parameters.Add(new SQLiteParameter("@QuestionId", questionid));
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        // A row needs both its type column (2) and its value column (4), and rows
                        // missing either are skipped. Column 5 is read without a null check, so a
                        // null there throws into the catch, and the whole question comes back as
                        // null.
                        if (!reader.IsDBNull(2) && !reader.IsDBNull(4))
                        {
                            var reply_type = reader.GetString(2);
                            var attach = new YwQuestionAttachment();
                            attach.value = reader.GetString(4);
                            attach.type = reader.GetString(5);
                            // Only "image", "voice" and "scanCode" rows are kept, and any other
                            // type is dropped. For voices, the stored type is replaced with the
                            // fixed text "voice".
                            if (reply_type == "image")
                            {
                                question.imgs.Add(attach);
                            }
                            else if (reply_type == "voice")
                            {
                                attach.type = "voice";
                                question.voices.Add(attach);
                            }
                            else if (reply_type == "scanCode")
                            {
                                question.scanCodes.Add(attach);
                            }
                        }
                    }
                    catch (Exception e) { Global.Log.Error("get YwQuestionAttachments failed,the reason is:" + e.Message); reader.Close(); cmd.Dispose(); return null; }
                }
                reader.Close();
                cmd.Dispose();
            }
            catch (Exception e)
            {
                // This outer catch covers connection setup and both query executions.
                Global.Log.Error("query message center record failed,the reason is:" + e.Message);
                return null;
            }
            return question;

        }

        /// <summary>
        /// 添加在途问题
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public async Task<bool> YwShortProcessAdd(MessageCenterRecord record)
        {
            try
            {
                if (YwShortProcessSQL == null)
                    YwShortProcessSQL = YwInitSQL(HistoryPath, "shortprocess_records", SQLType.YwShortProcess);
                var cmd = new SQLiteCommand(YwShortProcessSQL);

                // SQLite's REPLACE deletes any existing row that conflicts with the new one on a
                // primary or unique key before it inserts, so saving the same key again overwrites
                // the row instead of adding a second one.
                cmd.CommandText = "replace into ShortProcess" +
                    "(sid ," +
                    "im_group_id ," +
                    "serial_no ," +
                    "lastTime  ," +
                    "sp_status   ," +
                    "creator_id ," +
                    "creator_name , " +
                    "current_handler_id  ," +
                    "UnReadCount  " +
                    ") Values(@sid ," +
                    "@im_group_id ," +
                    "@serial_no ," +
                    "@lastTime  ," +
                    "@sp_status   ," +
                    "@creator_id ," +
                    "@creator_name , " +
                    "@current_handler_id ," +
                    "@UnReadCount  " +
                    ");";

                // The record's fields land in columns with different names: QuestionId→sid,
                // Account→im_group_id, QuestionNo→serial_no, QuestionState→sp_status,
                // QuestionCname→creator_id, Name→creator_name, QuestionSid→current_handler_id and
                // LastMessage→lastTime. The parameters bind by name, so the order of these Add
                // calls does not need to match the column list.
                cmd.Parameters.Add(new SQLiteParameter("@sid", record.QuestionId));
                cmd.Parameters.Add(new SQLiteParameter("@im_group_id", record.Account));
                cmd.Parameters.Add(new SQLiteParameter("@serial_no", record.QuestionNo));
                cmd.Parameters.Add(new SQLiteParameter("@sp_status", record.QuestionState));
                cmd.Parameters.Add(new SQLiteParameter("@creator_id", record.QuestionCname));
                cmd.Parameters.Add(new SQLiteParameter("@creator_name", record.Name));
                cmd.Parameters.Add(new SQLiteParameter("@current_handler_id", record.QuestionSid));
                cmd.Parameters.Add(new SQLiteParameter("@UnReadCount", record.UnReadCount));
                cmd.Parameters.Add(new SQLiteParameter("@lastTime", record.LastMessage));
                // The affected-row count is ignored. A true result only means that no exception
                // was raised.
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("YwShortProcessAdd failed,the reason is:" + e.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 添加在途问题列表
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public async Task<bool> YwShortProcessAdd(List<MessageCenterRecord> record)
        {
            try
            {
                // Each single-record call runs synchronously and returns a task that is already
                // finished. Its bool result is discarded, and its own catch logs any error, so a
                // failed item does not stop the loop or change this method's result. For example,
                // with three records where the second fails, two rows are written, one error is
                // logged, and the method returns true. A null list throws here and returns false.
                foreach (var item in record)
                {
                    YwShortProcessAdd(item);
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("update yw message center failed,the reason is:" + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 删除在途问题
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public async Task<bool> YwShortProcessDelete(string sid)
        {
            try
            {
                if (YwShortProcessSQL == null)
                    YwShortProcessSQL = YwInitSQL(HistoryPath, "shortprocess_records", SQLType.YwShortProcess);
                var cmd = new SQLiteCommand(YwShortProcessSQL);

                // Every row with this sid is removed. The method still returns true when no row
                // matched.
                cmd.CommandText = "delete from  ShortProcess where sid=@sid";
                cmd.Parameters.Add(new SQLiteParameter("@sid", sid));
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("ShortProcess Delete  failed,the reason is:" + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取在途问题
        /// </summary>
        /// <returns></returns>
        public async Task<List<MessageCenterRecord>> YwShortProcessLoadAll()
        {
            try
            {
                if (YwShortProcessSQL == null)
                    YwShortProcessSQL = YwInitSQL(HistoryPath, "shortprocess_records", SQLType.YwShortProcess);
                var cmd = new SQLiteCommand(YwShortProcessSQL);
                // Only status '1' and '2' rows are loaded, with all '1' rows first and the newest
                // lastTime first within each status. For example, the rows (2,t10), (1,t5), (1,t9)
                // come back as (1,t9), (1,t5), (2,t10).
                cmd.CommandText = "select * from  ShortProcess where sp_status='1' or sp_status='2' order by sp_status asc ,lastTime desc;";
                SQLiteDataReader reader = cmd.ExecuteReader();
                List<MessageCenterRecord> mm = new List<MessageCenterRecord>();
                while (reader.Read())
                {
                    ShortProcess shortProcess = new ShortProcess();
                    // For a database null, the reader indexer returns DBNull.Value, not null.
                    // These checks therefore pass, and ToString gives an empty string, so nulls
                    // become "" here, unlike in the detail readers. The ordinals 1–14 follow the
                    // table's column order because the query is select *.
                    if (reader[1] != null)
                        shortProcess.Sid = reader[1].ToString();
                    if (reader[2] != null)
                        shortProcess.ImGroupId = reader[2].ToString();
                    if (reader[3] != null)
                        shortProcess.SpName = reader[3].ToString();

                    if (reader[4] != null)
                        shortProcess.SerialNo = reader[4].ToString();

                    if (reader[5] != null)
                        shortProcess.State = reader[5].ToString();

                    if (reader[6] != null)
                        shortProcess.CreatorId = reader[6].ToString();

                    if (reader[7] != null)
                        shortProcess.CreatorName = reader[7].ToString();

                    if (reader[8] != null)
                        shortProcess.CurrentHandlerId = reader[8].ToString();

                    if (reader[9] != null)
                        shortProcess.CurrentHandlerName = reader[9].ToString();

                    if (reader[10] != null)
                        shortProcess.TurnFlag = reader[10].ToString();

                    if (reader[11] != null)
                        shortProcess.TurnFromId = reader[11].ToString();

                    if (reader[12] != null)
                        shortProcess.TurnFromName = reader[12].ToString();

                    if (reader[13] != null)
                        shortProcess.LastModifyTime = reader[13].ToString();

                    if (reader[14] != null)
                        shortProcess.CreateTime = reader[14].ToString();

                    // Each row is turned into the MessageCenterRecord form that the returned list
                    // holds.
                    mm.Add(shortProcess.Convert());
                }
                reader.Close();
                // When no rows match, the result is an empty list. Null is returned only after an
                // exception has been logged.
                return mm;

            }
            catch (Exception e)
            {
                Global.Log.Error("update yw message center failed,the reason is:" + e.Message);
            }
            return null;
        }

        /// <summary>
        /// 根据sid获取详细问题
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public async Task<ShortProcess> YwShortProcessGetDetail(string sid)
        {

            // Filled only if a row exists. The method returns null when nothing matches or when
            // any read throws.
            var question = new ShortProcess();
            try
            {
                if (YwShortProcessDetailSQL == null)
                    YwShortProcessDetailSQL = YwInitSQL(HistoryPath, "YwShortProcessDetail", SQLType.YwShortProcessDetail);
                var cmd = new SQLiteCommand(YwShortProcessDetailSQL);

                // The explicit column list fixes ordinals 0–23 by this query, not by the table
                // layout, so it must stay in step with the column list in YwShortProcessDetailAdd.
                // Ordinal 0 (sid) is not read, because the argument is copied instead.
                cmd.CommandText = "select " +
                " sid , im_group_id , sp_name , serial_no , sp_status , creator_id , creator_name , current_handler_id , current_handler_name , turn_flag , turn_from_id , turn_from_name ,sp_content , done_content , retreat_content ,retreat_flag, need_done_date , done_time , end_time , create_time ,lastTime ," +
                " images , voices , scanCodes " +
                "  from YwShortProcessDetail where sid=@sid;";
                cmd.Parameters.Add(new SQLiteParameter("@sid", sid));
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    try
                    {
                        question.Sid = sid;
                        // A null column leaves the property at its default, whereas
                        // YwShortProcessLoadAll turns nulls into empty strings.
                        if (!reader.IsDBNull(1))
                            question.ImGroupId = reader[1].ToString();

                        if (!reader.IsDBNull(2))
                            question.SpName = reader[2].ToString();

                        if (!reader.IsDBNull(3))
                            question.SerialNo = reader[3].ToString();
                        if (!reader.IsDBNull(4))
                            question.State = reader[4].ToString();
                        if (!reader.IsDBNull(5))
                            question.CreatorId = reader[5].ToString();
                        if (!reader.IsDBNull(6))
                            question.CreatorName = reader[6].ToString();
                        if (!reader.IsDBNull(7))
                            question.CurrentHandlerId = reader[7].ToString();
                        if (!reader.IsDBNull(8))
                            question.CurrentHandlerName = reader[8].ToString();
                        if (!reader.IsDBNull(9))
                            question.TurnFlag = reader[9].ToString();
                        if (!reader.IsDBNull(10))
                            question.TurnFromId = reader[10].ToString();
                        if (!reader.IsDBNull(11))
                            question.TurnFromName = reader[11].ToString();
                        if (!reader.IsDBNull(12))
                            question.Content = reader[12].ToString();
                        if (!reader.IsDBNull(13))
                            question.DoneContent = reader[13].ToString();
                        if (!reader.IsDBNull(14))
                            question.RetreatContent = reader[14].ToString();
                        if (!reader.IsDBNull(15))
                            question.RetreatFlag = reader[15].ToString();
                        if (!reader.IsDBNull(16))
                            question.NeedDoneDate = reader[16].ToString();
                        if (!reader.IsDBNull(17))
                            question.DoneTime = reader[17].ToString();
                        if (!reader.IsDBNull(18))
                            question.EndTime = reader[18].ToString();
                        if (!reader.IsDBNull(19))
                            question.CreateTime = reader[19].ToString();
                        // The lastTime column feeds LastModifyTime, matching the parameter mapping
                        // used when the detail is saved.
                        if (!reader.IsDBNull(20))
                            question.LastModifyTime = reader[20].ToString();
                        if (!reader.IsDBNull(21))
                            question.ImgsUrl = reader[21].ToString();
                        if (!reader.IsDBNull(22))
                            question.VoicesUrl = reader[22].ToString();
                        if (!reader.IsDBNull(23))
                            question.ScanCodesUrl = reader[23].ToString();
                    }
                    catch (Exception e) { Global.Log.Error("YwShortProcessGetDetail failed,the reason is:" + e.Message); reader.Close(); return null; }
                }
                else
                {
                    reader.Close();
                    return null;

                }

                reader.Close();
                // Ordering by findex replays the sequence YwShortProcessDetailAdd writes: images
                // first, then voices, then scan codes, then function URLs.
                cmd.CommandText = "select * from YwShortProcessAttachments where sid=@sid order by findex;";
                cmd.Parameters.Add(new SQLiteParameter("@sid", sid));
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {

                        // The same rules apply as for question attachments: both the type and the
                        // value columns must be non-null, a null in column 5 makes the whole call
                        // return null, and unknown types are dropped.
                        if (!reader.IsDBNull(2) && !reader.IsDBNull(4))
                        {
                            var reply_type = reader.GetString(2);
                            var attach = new YwQuestionAttachment();
                            attach.value = reader.GetString(4);
                            attach.type = reader.GetString(5);
                            if (reply_type == "image")
                            {
                                question.Imgs.Add(attach);
                            }
                            else if (reply_type == "voice")
                            {
                                // The saved type for voices is "Voice", and this overwrites it
                                // with "voice". Loaded voice attachments therefore always carry
                                // the lowercase text.
                                attach.type = "voice";
                                question.Voices.Add(attach);
                            }
                            else if (reply_type == "scanCode")
                            {
                                // Rows saved from FunctionUrlTypes also have the reply type
                                // "scanCode", so on reload they are merged into ScanCodes.
                                question.ScanCodes.Add(attach);
                            }
                        }
                    }
                    catch (Exception e) { Global.Log.Error("get YwShortProcessGetDetailAttach failed,the reason is:" + e.Message); reader.Close(); return null; }
                }
                reader.Close();
            }
            catch (Exception e)
            {
                Global.Log.Error("YwShortProcessGetDetail failed,the reason is:" + e.Message);
                return null;
            }
            return question;

        }

        /// <summary>
        /// 添加详细在途问题
        /// </summary>
        /// <param name="question"></param>
        /// <returns></returns>
        public async Task<bool> YwShortProcessDetailAdd(ShortProcess question)
        {
            try
            {
                if (YwShortProcessDetailSQL == null)
                    YwShortProcessDetailSQL = YwInitSQL(HistoryPath, "DetailshortProcessDetail", SQLType.YwShortProcessDetail);
                var cmd = new SQLiteCommand(YwShortProcessDetailSQL);

                // REPLACE overwrites an existing detail that conflicts on a primary or unique key,
                // so the same method can be used both to insert a detail and to update it.
                cmd.CommandText = "replace into YwShortProcessDetail" +
    "( sid , im_group_id , sp_name , serial_no , sp_status , creator_id , creator_name , current_handler_id , current_handler_name , turn_flag , turn_from_id , turn_from_name , sp_content , done_content , retreat_content ,retreat_flag, need_done_date , done_time , end_time , create_time ,lastTime , " +
    "images , voices , scanCodes " +
    ") Values(" +
    "@sid , @im_group_id , @sp_name , @serial_no , @sp_status , @creator_id , @creator_name , @current_handler_id , @current_handler_name , @turn_flag , @turn_from_id , @turn_from_name , @sp_content , @done_content , @retreat_content , @retreat_flag, @need_done_date , @done_time , @end_time , @create_time , @lastTime , " +
    "@images , @voices , @scanCodes );";
                // The property-to-column mapping mirrors the select in YwShortProcessGetDetail,
                // for example LastModifyTime→lastTime, Content→sp_content, and
                // ImgsUrl/VoicesUrl/ScanCodesUrl→images/voices/scanCodes.
                cmd.Parameters.Add(new SQLiteParameter("@sid", question.Sid));
                cmd.Parameters.Add(new SQLiteParameter("@im_group_id", question.ImGroupId));
                cmd.Parameters.Add(new SQLiteParameter("@sp_name", question.SpName));
                cmd.Parameters.Add(new SQLiteParameter("@serial_no", question.SerialNo));
                cmd.Parameters.Add(new SQLiteParameter("@sp_status", question.State));
                cmd.Parameters.Add(new SQLiteParameter("@creator_id", question.CreatorId));
                cmd.Parameters.Add(new SQLiteParameter("@creator_name", question.CreatorName));
                cmd.Parameters.Add(new SQLiteParameter("@current_handler_id", question.CurrentHandlerId));
                cmd.Parameters.Add(new SQLiteParameter("@current_handler_name", question.CurrentHandlerName));
                cmd.Parameters.Add(new SQLiteParameter("@turn_flag", question.TurnFlag));
                cmd.Parameters.Add(new SQLiteParameter("@turn_from_id", question.TurnFromId));
                cmd.Parameters.Add(new SQLiteParameter("@turn_from_name", question.TurnFromName));
                cmd.Parameters.Add(new SQLiteParameter("@sp_content", question.Content));
                cmd.Parameters.Add(new SQLiteParameter("@done_content", question.DoneContent));
                cmd.Parameters.Add(new SQLiteParameter("@retreat_content", question.RetreatContent));
                cmd.Parameters.Add(new SQLiteParameter("@retreat_flag", question.RetreatFlag));
                cmd.Parameters.Add(new SQLiteParameter("@need_done_date", question.NeedDoneDate));
                cmd.Parameters.Add(new SQLiteParameter("@done_time", question.DoneTime));
                cmd.Parameters.Add(new SQLiteParameter("@end_time", question.EndTime));
                cmd.Parameters.Add(new SQLiteParameter("@create_time", question.CreateTime));
                cmd.Parameters.Add(new SQLiteParameter("@lastTime", question.LastModifyTime));
                cmd.Parameters.Add(new SQLiteParameter("@images", question.ImgsUrl));
                cmd.Parameters.Add(new SQLiteParameter("@voices", question.VoicesUrl));
                cmd.Parameters.Add(new SQLiteParameter("@scanCodes", question.ScanCodesUrl));
                cmd.ExecuteNonQuery();

                // YwShortProcessDeleteDetailAttach is called with the sid before any inserts, and
                // only then are the attachments written. The return values of these attachment
                // calls are not checked.
                YwShortProcessDeleteDetailAttach(question.Sid);
                // One counter runs across all four lists, so findex keeps increasing between them.
                // For example, two images, one voice, one scan code and one function URL get the
                // indexes 0,1 / 2 / 3 / 4.
                int index = 0;
                foreach (var item in question.Imgs)
                {
                    YwInsertShortProcessDetailAttach(index, question.Sid, "image", item.value, item.type);
                    index++;
                }
                foreach (var item in question.Voices)
                {
                    // Voices are stored with the fixed type "Voice", and each item's own type is
                    // ignored.
                    YwInsertShortProcessDetailAttach(index, question.Sid, "voice", item.value, "Voice");
                    index++;
                }
                foreach (var item in question.ScanCodes)
                {
                    YwInsertShortProcessDetailAttach(index, question.Sid, "scanCode", item.value, item.type);
                    index++;
                }

                // Function URLs are written under the reply type "scanCode", so
                // YwShortProcessGetDetail returns them inside ScanCodes and not as a separate
                // list.
                foreach (var item in question.FunctionUrlTypes)
                {
                    YwInsertShortProcessDetailAttach(index, question.Sid, "scanCode", item.value, item.type);
                    index++;
                }

            }
            catch (Exception e)
            {
                // No transaction wraps these commands. If an attachment step throws after the
                // detail row was replaced, that row stays written, and the method still returns
                // false.
                Global.Log.Error(" YwShortProcessDetailAdd  failed,the reason is:" + e.Message);
                return false;
            }
            return true;
        }
    }
}
