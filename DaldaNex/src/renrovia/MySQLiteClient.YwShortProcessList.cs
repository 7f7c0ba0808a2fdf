/*
 * Reads and writes short-process and message-center records in local SQLite stores for
 * MySQLiteClient. Each store has its own connection field: YwShortProcessSQL for the ShortProcess
 * table, YwShortProcessDetailSQL for YwShortProcessDetail, and MessageCenterSQL for
 * MessageCenterRecord. Most methods create their connection through YwInitSQL the first time it is
 * needed, but YWGetMessageCenterRecords returns null until MessageCenterSQL has been set. The
 * methods are marked async but contain no await, so they run synchronously on the caller's thread.
 * Exceptions are caught and logged, and the methods then return null or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SQLite;
using System.Windows;
using System.Threading.Tasks;
using DaldaNex.BaseClass;
using Newtonsoft.Json.Linq;
using H.NotifyIcon;

namespace DaldaNex
{
    /// <summary>
    ///本地缓存数据统一管理中心
    /// </summary>
    public partial class MySQLiteClient
    {


       

        #region 易网通相关 短流程

            #region  短流程管理
            /// <summary>
            /// 获取短流程记录列表
            /// </summary>
            /// <returns></returns>
            public async Task<List<MessageCenterRecord>> YWShortProcessGetList()
            {
                // Any failure while opening, querying or reading ends in the catch, so the caller
                // gets null and never a partial list.
                try
                {
                    // Creates the connection on first use and stores it in the shared field, which
                    // YWShortProcessSetState also reuses.
                    if (YwShortProcessSQL == null)
                    {
                        YwShortProcessSQL = YwInitSQL(HistoryPath, "shortprocess_records", SQLType.YwShortProcess);
                    }
                    SQLiteCommand cmd = new SQLiteCommand(this.YwShortProcessSQL);
                    // Only rows with status '1' or '2' are kept. All '1' rows come before all '2'
                    // rows, and each group is newest first by lastTime. For example, rows (2,t5),
                    // (1,t3), (1,t9) come back as (1,t9), (1,t3), (2,t5).
                    cmd.CommandText = "select * from  ShortProcess where sp_status='1' or sp_status='2' order by sp_status asc ,lastTime desc;";
                    SQLiteDataReader sdr = cmd.ExecuteReader();
                    List<MessageCenterRecord> list = new List<MessageCenterRecord>();
                    YWShortProcess news = null;
                    while (sdr.Read())
                    {
                        // A new object is made for each row, so the list entries never share
                        // state.
                        news = new YWShortProcess();
                        // Columns are read by position: column 0 is skipped and columns 1 to 14
                        // fill the fields in order, so this mapping depends on the table's column
                        // order. A SQL NULL comes back as DBNull rather than null, so the check
                        // passes and ToString yields an empty string.
                        if (sdr[1] != null)
                        {
                            news.sid = (sdr[1].ToString());
                        }
                        if (sdr[2] != null)
                        {
                            news.im_group_id = (sdr[2].ToString());
                        }
                        if (sdr[3] != null)
                        {
                            news.sp_name = (sdr[3].ToString());
                        }
                        if (sdr[4] != null)
                        {
                            news.serial_no = (sdr[4].ToString());
                        }
                        if (sdr[5] != null)
                        {
                            news.state = (sdr[5].ToString());
                        }
                        if (sdr[6] != null)
                        {
                            news.creator_id = (sdr[6].ToString());
                        }
                        if (sdr[7] != null)
                        {
                            news.creator_name = (sdr[7].ToString());
                        }
                        if (sdr[8] != null)
                        {
                            news.current_handler_id = (sdr[8].ToString());
                        }
                        if (sdr[9] != null)
                        {
                            news.current_handler_name = (sdr[9].ToString());
                        }
                        if (sdr[10] != null)
                        {
                            news.turn_flag = (sdr[10].ToString());
                        }
                        if (sdr[11] != null)
                        {
                            news.turn_from_id = (sdr[11].ToString());
                        }
                        if (sdr[12] != null)
                        {
                            news.turn_from_name = (sdr[12].ToString());
                        }
                        if (sdr[13] != null)
                        {
                            news.last_modify_time = (sdr[13].ToString());
                        }
                        if (sdr[14] != null)
                        {
                            news.create_time = (sdr[14].ToString());
                        }
                        // convert() turns each row into a MessageCenterRecord, so callers get the
                        // same element type that YWGetMessageCenterRecords returns.
                        list.Add(news.convert());
                    }
                    return list;
                }
                catch (Exception e)
                {
                    // After this log entry the method falls through to return null, which tells
                    // failure apart from an empty result list.
                    Global.Log.Error("update yw message center failed,the reason is:" + e.Message.ToString());
                }
                return null;
            }
            /// <summary>
            /// 短流程插入
            /// </summary>
            /// <param name="question">问题</param>
            /// <returns></returns>
            public async Task<bool> YwShortProcessInsert(YWShortProcess question)
            {
                try
                {
                    YWShortProcess ranswer = new YWShortProcess();
                    // A null argument returns false before any database work is done.
                    if (question == null)
                    {
                        return false;
                    }
                    // Detail rows live in their own store and connection, separate from the
                    // ShortProcess list table.
                    if (YwShortProcessDetailSQL == null)
                    {
                        this.YwShortProcessDetailSQL = this.YwInitSQL(HistoryPath, "YwShortProcessDetail", SQLType.YwShortProcessDetail);
                    }
                    SQLiteCommand sew = new SQLiteCommand(YwShortProcessDetailSQL);
                    // Checks by sid whether a row already exists. For a duplicate sid the method
                    // returns true without rewriting the row or adding attachments, so later
                    // changes to an already stored sid are not saved here.
                    sew.CommandText = "select count(*) from YwShortProcessDetail where sid=@sid;";
                    sew.Parameters.Add(new SQLiteParameter("@sid", question.sid));

                    SQLiteDataReader sdw = sew.ExecuteReader();
                    // The count is converted through Int64 because SQLite returns integer results
                    // as 64-bit values.
                    if (sdw.Read() && Convert.ToInt64(sdw[0]) > 0)
                    {
                       
                        // The reader is closed before returning, and on the other path before the
                        // insert command runs on the same connection.
                        sdw.Close();
                        return true;
                    }
                    sdw.Close();

                    SQLiteCommand cmd = new SQLiteCommand(YwShortProcessDetailSQL);

                    ///插入消息记录
                    cmd.CommandText = "Insert into YwShortProcessDetail( sid ,im_group_id ,sp_name ,serial_no ,sp_status ,creator_id ,creator_name ,current_handler_id ,current_handler_name ,turn_flag ,turn_from_id ,turn_from_name ,sp_content ,done_content ,retreat_content ,retreat_flag ,need_done_date ,done_time ,end_time ,create_time ,lastTime  ,images ,voices ,scanCodes ) values(@sid ,@im_group_id ,@sp_name ,@serial_no ,@sp_status ,@creator_id ,@creator_name ,@current_handler_id ,@current_handler_name ,@turn_flag,@turn_from_id ,@turn_from_name ,@sp_content ,@done_content ,@retreat_content ,@retreat_flag ,@need_done_date ,@done_time ,@end_time ,@create_time ,@lastTime ,@images ,@voices ,@scanCodes);";
                    // The parameters map object fields to columns, and some names differ: state
                    // goes to sp_status, content to sp_content, last_modify_time to lastTime, and
                    // the *_url fields go to images, voices and scanCodes.
                    cmd.Parameters.Add(new SQLiteParameter("@sid", question.sid));
                    cmd.Parameters.Add(new SQLiteParameter("@im_group_id", question.im_group_id));
                    cmd.Parameters.Add(new SQLiteParameter("@sp_name", question.sp_name));
                    cmd.Parameters.Add(new SQLiteParameter("@serial_no", question.serial_no));
                    cmd.Parameters.Add(new SQLiteParameter("@sp_status", question.state));
                    cmd.Parameters.Add(new SQLiteParameter("@creator_id", question.creator_id));
                    cmd.Parameters.Add(new SQLiteParameter("@creator_name", question.creator_name));
                    cmd.Parameters.Add(new SQLiteParameter("@current_handler_id", question.current_handler_id));
                    cmd.Parameters.Add(new SQLiteParameter("@current_handler_name", question.current_handler_name));
                    cmd.Parameters.Add(new SQLiteParameter("@turn_flag", question.turn_flag));
                    cmd.Parameters.Add(new SQLiteParameter("@turn_from_id", question.turn_from_id));
                    cmd.Parameters.Add(new SQLiteParameter("@turn_from_name", question.turn_from_name));
                    cmd.Parameters.Add(new SQLiteParameter("@sp_content", question.content));
                    cmd.Parameters.Add(new SQLiteParameter("@done_content", question.done_content));
                    cmd.Parameters.Add(new SQLiteParameter("@retreat_content", question.retreat_content));
                    cmd.Parameters.Add(new SQLiteParameter("@retreat_flag", question.retreat_flag));
                    cmd.Parameters.Add(new SQLiteParameter("@need_done_date", question.need_done_date));
                    cmd.Parameters.Add(new SQLiteParameter("@done_time", question.done_time));
                    cmd.Parameters.Add(new SQLiteParameter("@end_time", question.end_time));
                    cmd.Parameters.Add(new SQLiteParameter("@create_time", question.create_time));
                    cmd.Parameters.Add(new SQLiteParameter("@lastTime", question.last_modify_time));
                    cmd.Parameters.Add(new SQLiteParameter("@images", question.imgs_url));
                    cmd.Parameters.Add(new SQLiteParameter("@voices", question.voices_url));
                    cmd.Parameters.Add(new SQLiteParameter("@scanCodes", question.scanCodes_url));

                    // The main row is written before any attachment. If an attachment call throws
                    // afterwards, the row stays stored but the method returns false.
                    cmd.ExecuteNonQuery();

                    // The index restarts at 0 for each attachment type. Two images and one voice
                    // are stored as image 0, image 1 and voice 0.
                    int i = 0;
                    String type1 = "image";
                    // The imgs, voices and scanCodes collections are enumerated directly, so a
                    // null collection throws here and the method ends in the catch.
                    foreach (YwQuestionAttachment attach in question.imgs)
                    {
                        YwShortProcessAddAttachment(question.sid, type1, attach, i++);
                    }
                    i = 0;
                    type1 = "voice";
                    foreach (YwQuestionAttachment attach in question.voices)
                    {
                        YwShortProcessAddAttachment(question.sid, type1, attach, i++);
                    }
                    i = 0;
                    type1 = "scanCode";
                    foreach (YwQuestionAttachment attach in question.scanCodes)
                    {
                        YwShortProcessAddAttachment(question.sid, type1, attach, i++);
                    }

             }
            catch (Exception e)
                {
                    Global.Log.Error("query message center record failed,the reason is:" + e.Message.ToString());
                    return false;
                }
                // True covers both a fresh insert and the case where the sid was already present.
                return true;
            }


            /// <summary>
            /// 设置短流程状态
            /// </summary>
            /// <param name="sid"></param>
            /// <param name="status"></param>
            /// <returns></returns>
            public async Task<bool> YWShortProcessSetState(string sid, string status)
            {
                try
                {

                    // Uses the same lazily created connection as YWShortProcessGetList.
                    if (YwShortProcessSQL == null)
                    {
                        YwShortProcessSQL = YwInitSQL(HistoryPath, "shortprocess_records", SQLType.YwShortProcess);
                    }
                    SQLiteCommand cmd = new SQLiteCommand(this.YwShortProcessSQL);
                    // Updates every row with this sid. An unknown sid changes nothing and still
                    // returns true. Any status other than '1' or '2' drops the record from
                    // YWShortProcessGetList results.
                    cmd.CommandText = "update ShortProcess set sp_status =@sp_status where  sid=@sid ;";
                    cmd.Parameters.Add(new SQLiteParameter("@sp_status", status));
                    cmd.Parameters.Add(new SQLiteParameter("@sid", sid));
                    cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    Global.Log.Error("ShortProcess Delete  failed,the reason is:" + e.Message.ToString());
                    // False is returned only when an exception occurs, never for a zero-row
                    // update.
                    return false;
                }
                return true;
            }

            /// <summary>
            /// 设置会话状态
            /// </summary>
            /// <param name="Account"></param>
            /// <param name="status"></param>
            /// <returns></returns>
            public async Task<bool> SetGroupStates(string Account,string status)
            {
                try
                {
                // Creating MessageCenterSQL here is what lets YWGetMessageCenterRecords run
                // instead of returning null.
                if (MessageCenterSQL == null)
                {
                    MessageCenterSQL = YwInitSQL(HistoryPath, "ExpertmessageCenter", SQLType.MessageCenter);
                }

                SQLiteCommand cmd = new SQLiteCommand(this.MessageCenterSQL);
                // Sets GroupState on every record for the account. If no record matches, nothing
                // changes and the method still reports success.
                cmd.CommandText = "update MessageCenterRecord set GroupState =@GroupState where  Account=@Account ;";
                cmd.Parameters.Add(new SQLiteParameter("@GroupState", status));
                cmd.Parameters.Add(new SQLiteParameter("@Account", Account));
                cmd.ExecuteNonQuery();


                }
                catch (Exception e)
                {
                    Global.Log.Error("ShortProcess Delete  failed,the reason is:" + e.Message.ToString());
                    return false;
                }
               

                return true;
            }

            /// <summary>
            /// 获取短流程数量
            /// </summary>
            /// <returns></returns>
            public async Task<int> YWGetShortProcessCount()
            {
                return 0;
            }

            /// <summary>
            /// 获取消息中心记录
            /// </summary>
            /// <returns></returns>
            public async Task<List<MessageCenterRecord>> YWGetMessageCenterRecords()
            {
                List<MessageCenterRecord> list = new List<MessageCenterRecord>();
                try
                {
                    // Unlike the other methods, this one never creates the connection. If it has
                    // not been set yet, the result is null rather than an empty list.
                    if (MessageCenterSQL == null)
                    {
                        return null;
                    }
                    SQLiteCommand cmd = new SQLiteCommand(this.MessageCenterSQL);
                    // Reads every record with no filter, ordered newest first by lastTime.
                    cmd.CommandText = "select * from MessageCenterRecord order by lastTime DESC;";
                    SQLiteDataReader sdr = cmd.ExecuteReader();
                    while (sdr.Read())
                    {
                        // Errors are caught per row, so a row whose column cannot be read with the
                        // typed getter (for example a NULL where an int or string is expected) is
                        // skipped silently and the remaining rows still load.
                        try
                        {
                            MessageCenterRecord record = new MessageCenterRecord();
                            record.ID = sdr.GetInt32(0);
                            record.Account = sdr.GetString(1);
                            record.AccountType = sdr.GetInt32(2);
                            record.Name = sdr.GetString(3);
                            record.LastMessage = sdr.GetString(4);
                            record.CreateTime = sdr.GetString(5);
                            // Column 6 is handled on its own: if it can't be read, EnterCode
                            // becomes an empty string instead of the whole row being dropped.
                            try
                            {
                                record.EnterCode = sdr.GetString(6);
                            }
                            catch (Exception)
                            {
                                record.EnterCode = string.Empty;
                            }
                            // Column 7 is read as an int, so a NULL or non-integer value here
                            // drops the row through the per-row catch.
                            record.UnReadCount = sdr.GetInt32(7);
                            list.Add(record);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception e)
                {
                    Global.Log.Error("query message center record failed,the reason is:" + e.Message.ToString());
                }
                // If the outer query fails partway, the rows read before the failure are still
                // returned, not null.
                return list;
            }



            /// <summary>
            /// 删除过期的消息中心记录
            /// </summary>
            /// <param name="start_time"></param>
            /// <returns></returns>
            public async Task<List<MessageCenterRecord>> YWDeleteExpiredMessageCenterRecords(string start_time)
            {
                   return null;
               
            }

            #endregion

        #endregion
    }
}
