/*
 * Reads and writes several local SQLite stores. Message-center and short-process records live in
 * files under HistoryPath. Question details, the organisation list and satisfaction counts live in
 * files under YwQuestionDetailPath. Before building a command, each method fills its store field
 * (such as YwMessageCenterSQL or YwSatisfactionSQL) through YwInitSQL if that field is still null,
 * and every method that shares the field then reuses it. Most writes pair an INSERT OR IGNORE with
 * an UPDATE on the same key in one command text, so a repeated call refreshes stored values.
 * Readers map columns by position into record objects, and failures are logged through Global.Log
 * and turned into null, false or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SQLite;
using System.IO;
using System.Threading.Tasks;
using DaldaNex.BaseClass;

namespace DaldaNex
{
    public partial class MySQLiteClient
    {
        /// <summary>
        /// Looks up one message-center row by both account and question id. No match gives null.
        /// Any failure is logged and also gives null, including a NULL in a column that is read
        /// without a check.
        /// </summary>
        public MessageCenterRecord YwGetMessageCenterRecord(string account, string question_id)
        {
            MessageCenterRecord record = null;
            try
            {
                // The store is opened from HistoryPath on first use, and the other overload reuses
                // the same field afterwards.
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", SQLType.YwMessageCenter);
                }
                SQLiteCommand command = new SQLiteCommand(YwMessageCenterSQL);
                // The twenty columns are read back by index below, so their order here must stay
                // in step with those indexes.
                command.CommandText = "select ID ,Account ,Type ,Name ,lastMessage,lastTime, EnterCode , UnReadCount ,QuestionId ,QuestionState , QuestionNo ,  QuestionCname , QuestionSid ,QuestionSname ,QuestionOperator, QuestionOptime ,JiaJi,CuiDan ,HongDan,ChuanYue from MessageCenterRecord where  Account=@Account and QuestionId=@QuestionId;";
                command.Parameters.Add(new SQLiteParameter("@Account", account));
                command.Parameters.Add(new SQLiteParameter("@QuestionId", question_id));

                SQLiteDataReader sqlr = command.ExecuteReader();
                // Only the first matching row is read, and any further rows for the same pair are
                // ignored.
                if (sqlr.Read())
                {
                    try
                    {
                        record = new MessageCenterRecord();
                        // Columns 0 to 5, 8 and 9 are read without a null check. A NULL in any of
                        // them throws and ends in the catch below, which discards the partly built
                        // record.
                        record.ID = sqlr.GetInt32(0);
                        record.Account = sqlr.GetString(1);
                        record.AccountType = sqlr.GetInt32(2);
                        record.Name = sqlr.GetString(3);
                        record.LastMessage = sqlr.GetString(4);
                        // The lastTime column is stored into CreateTime, and the Type column feeds
                        // AccountType above.
                        record.CreateTime = sqlr.GetString(5);
                        if (!sqlr.IsDBNull(6))
                        {
                            record.EnterCode = sqlr.GetString(6);
                        }
                        if (!sqlr.IsDBNull(7))
                        {
                            record.UnReadCount = sqlr.GetInt32(7);
                        }
                        record.QuestionId = sqlr.GetString(8);
                        record.QuestionState = sqlr.GetInt32(9);
                        if (!sqlr.IsDBNull(10))
                        {
                            record.QuestionNo = sqlr.GetString(10);
                        }
                        if (!sqlr.IsDBNull(11))
                        {
                            record.QuestionCname = sqlr.GetString(11);
                        }
                        if (!sqlr.IsDBNull(12))
                        {
                            record.QuestionSid = sqlr.GetString(12);
                        }
                        if (!sqlr.IsDBNull(13))
                        {
                            record.QuestionSname = sqlr.GetString(13);
                        }
                        if (!sqlr.IsDBNull(14))
                        {
                            record.QuestionOperator = sqlr.GetString(14);
                        }
                        if (!sqlr.IsDBNull(15))
                        {
                            record.QuestionOptime = sqlr.GetString(15);
                        }
                        if (!sqlr.IsDBNull(16))
                        {
                            // Columns 16 to 19 (JiaJi, CuiDan, HongDan, ChuanYue) fill
                            // Questionurgent, QuestionHurry, Questionmark and Questionread in that
                            // order. A NULL leaves the property as the constructor set it.
                            record.Questionurgent = sqlr.GetBoolean(16);
                        }
                        if (!sqlr.IsDBNull(17))
                        {
                            record.QuestionHurry = sqlr.GetBoolean(17);
                        }
                        if (!sqlr.IsDBNull(18))
                        {
                            record.Questionmark = sqlr.GetBoolean(18);
                        }

                        if (!sqlr.IsDBNull(19))
                        {
                            record.Questionread = sqlr.GetBoolean(19);
                        }

                    }
                    catch (System.Exception mydbex)
                    {
                        Global.Log.Error("YwGetMessageCenterRecord4 failed,the reason is:" + mydbex.Message.ToString());
                        return null;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Global.Log.Error("YwGetMessageCenterRecord failed5,the reason is:" + ex.Message.ToString());
                return null;
            }
            // A query that ran but matched no row reaches here with record still null.
            return record;
        }

        /// <summary>
        /// Same lookup and mapping as the overload above, but matched on QuestionId alone. When
        /// several accounts hold the same question id, whichever matching row SQLite returns first
        /// is used.
        /// </summary>
        public MessageCenterRecord YwGetMessageCenterRecord(string question_id)
        {
            MessageCenterRecord record = null;
            try
            {
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", SQLType.YwMessageCenter);
                }
                SQLiteCommand command = new SQLiteCommand(YwMessageCenterSQL);
                command.CommandText = "select ID ,Account ,Type ,Name ,lastMessage,lastTime, EnterCode , UnReadCount ,QuestionId ,QuestionState , QuestionNo ,  QuestionCname , QuestionSid ,QuestionSname ,QuestionOperator, QuestionOptime ,JiaJi,CuiDan ,HongDan,ChuanYue from MessageCenterRecord where   QuestionId=@QuestionId;";
                command.Parameters.Add(new SQLiteParameter("@QuestionId", question_id));

                SQLiteDataReader sqlr = command.ExecuteReader();
                if (sqlr.Read())
                {
                    try
                    {
                        record = new MessageCenterRecord();
                        record.ID = sqlr.GetInt32(0);
                        record.Account = sqlr.GetString(1);
                        record.AccountType = sqlr.GetInt32(2);
                        record.Name = sqlr.GetString(3);
                        record.LastMessage = sqlr.GetString(4);
                        record.CreateTime = sqlr.GetString(5);
                        if (!sqlr.IsDBNull(6))
                        {
                            record.EnterCode = sqlr.GetString(6);
                        }
                        if (!sqlr.IsDBNull(7))
                        {
                            record.UnReadCount = sqlr.GetInt32(7);
                        }
                        record.QuestionId = sqlr.GetString(8);
                        record.QuestionState = sqlr.GetInt32(9);
                        if (!sqlr.IsDBNull(10))
                        {
                            record.QuestionNo = sqlr.GetString(10);
                        }
                        if (!sqlr.IsDBNull(11))
                        {
                            record.QuestionCname = sqlr.GetString(11);
                        }
                        if (!sqlr.IsDBNull(12))
                        {
                            record.QuestionSid = sqlr.GetString(12);
                        }
                        if (!sqlr.IsDBNull(13))
                        {
                            record.QuestionSname = sqlr.GetString(13);
                        }
                        if (!sqlr.IsDBNull(14))
                        {
                            record.QuestionOperator = sqlr.GetString(14);
                        }
                        if (!sqlr.IsDBNull(15))
                        {
                            record.QuestionOptime = sqlr.GetString(15);
                        }
                        if (!sqlr.IsDBNull(16))
                        {
                            record.Questionurgent = sqlr.GetBoolean(16);
                        }
                        if (!sqlr.IsDBNull(17))
                        {
                            record.QuestionHurry = sqlr.GetBoolean(17);
                        }
                        if (!sqlr.IsDBNull(18))
                        {
                            record.Questionmark = sqlr.GetBoolean(18);
                        }

                        if (!sqlr.IsDBNull(19))
                        {
                            record.Questionread = sqlr.GetBoolean(19);
                        }

                    }
                    catch (System.Exception mydbex)
                    {
                        Global.Log.Error("YwGetMessageCenterRecord failed6,the reason is:" + mydbex.Message.ToString());
                        return null;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Global.Log.Error("YwGetMessageCenterRecord failed7,the reason is:" + ex.Message.ToString());
                return null;
            }
            return record;
        }


        /// <summary>
        /// Stores one question detail keyed by question_id and jgid. It returns true once the
        /// statements ran and false after a logged failure. Nothing is awaited, so the work
        /// completes synchronously before the task is handed back.
        /// </summary>
        public async Task<bool> YwAddQuestionDetail(YWQuestionDetail question)
        {
            try
            {
                if (YwQuestionDetailSQL == null)
                {
                    YwQuestionDetailSQL = YwInitSQL(YwQuestionDetailPath, "YwQuestionDetail", SQLType.YwQuestionDetail);
                }

                SQLiteCommand command =new SQLiteCommand(YwQuestionDetailSQL);
                // The insert creates the row when the table accepts it and is skipped on a
                // conflict. The update then writes the current values onto every row with this
                // question_id and jgid. initial_enter_code appears only in the insert, so later
                // calls keep its first stored value.
                command.CommandText = "INSERT OR IGNORE INTO QuestionDetail (question_id ,jgid , title ,  description , initial_enter_code  ,category_1 , category_2  ,category_3 ,"+
                    "project_name ,business_system  ,receipter ,satisfaction_survey_grant , mq ,source , modify_time , state  ) VALUES(@question_id,@jgid ,  @title  , @description ,@initial_enter_code   ,@category_1 , @category_2  ,@category_3 ," +
                 "@project_name , @business_system   ,@receipter , @satisfaction_survey_grant ,@mq,@source,@modify_time,@state); " +
                    " update  QuestionDetail set title=@title,description=@description,category_1=@category_1,category_2=@category_2,category_3=@category_3,project_name=@project_name,business_system=@business_system,receipter=@receipter,satisfaction_survey_grant=@satisfaction_survey_grant,mq=@mq,source=@source,modify_time=@modify_time,state=@state where question_id=@question_id and jgid=@jgid ;";

                command.Parameters.Add(new SQLiteParameter("@question_id", question.question_id));
                command.Parameters.Add(new SQLiteParameter("@jgid", question.jgid));
                command.Parameters.Add(new SQLiteParameter("@title", question.title));
                command.Parameters.Add(new SQLiteParameter("@description", question.description));
                command.Parameters.Add(new SQLiteParameter("@initial_enter_code", question.initial_enter_code));
                command.Parameters.Add(new SQLiteParameter("@category_1", question.category_1));
                command.Parameters.Add(new SQLiteParameter("@category_2", question.category_2));
                command.Parameters.Add(new SQLiteParameter("@category_3", question.category_3));
                command.Parameters.Add(new SQLiteParameter("@project_name", question.project_name));
                command.Parameters.Add(new SQLiteParameter("@business_system", question.business_system));
                command.Parameters.Add(new SQLiteParameter("@receipter", question.receipter));
                command.Parameters.Add(new SQLiteParameter("@satisfaction_survey_grant", question.satisfaction_survey_grant));
                bool mq_b = false;
                if (question.mq)
                {
                    mq_b = true;
                }

                command.Parameters.Add(new SQLiteParameter("@mq", mq_b));
                command.Parameters.Add(new SQLiteParameter("@source", question.source));
                command.Parameters.Add(new SQLiteParameter("@modify_time", question.modify_time));
                command.Parameters.Add(new SQLiteParameter("@state", question.state));

                // Both statements run in this one call, insert first, so the update also covers a
                // row the insert has just added.
                int ret = command.ExecuteNonQuery();
                ret++;
            }
            catch (System.Exception ex)
            {
                Global.Log.Error("update yw message center failed,the reason is:" + ex.Message.ToString());
                return false;
            }

            return true;
        }


        /// <summary>
        /// Saves the organisation list in two steps. First the default group id goes into
        /// defaultinfo. Then each group gets one OrgList row, plus rows in three child tables keyed
        /// by localcode for its experts, departments and subjects. account takes part in no
        /// statement. Nothing is deleted, so groups, phones and ids stored by earlier calls stay
        /// and YwGetOrgList returns them too.
        /// </summary>
        public async Task<bool> YwUpdateOrgList(string account, YwContactOrgList record)
        {
            try
            {
                if (YwOrgListSQL == null)
                {
                    // Opened from YwQuestionDetailPath, the same file that holds question details,
                    // but under its own field.
                    YwOrgListSQL = YwInitSQL(YwQuestionDetailPath, "YwOrgList", SQLType.YwOrgList);
                }

                SQLiteCommand command = new SQLiteCommand(YwOrgListSQL);
                command.CommandText = "INSERT OR IGNORE INTO defaultinfo (localcode)  VALUES(@defaultgrpid)";
                // A null defaultgrpid is stored as an empty string.
                command.Parameters.Add(new SQLiteParameter("@defaultgrpid", record.defaultgrpid ?? string.Empty));
                int ret = command.ExecuteNonQuery();
                // Every defaultinfo row whose localcode differs is then rewritten to the new id.
                command.CommandText = "update  defaultinfo set  localcode=@defaultgrpid where localcode <> @defaultgrpid ;";
                ret = command.ExecuteNonQuery();

                for (int i = 0; i < record.org_list.Count; i++)
                {
                    // Parameters are cleared at the start of each group so that @localcode is
                    // bound afresh for it.
                    command.Parameters.Clear();
                    command.Parameters.Add(new SQLiteParameter("@localcode", record.org_list[i].local_group ?? string.Empty));
                    // The default flag goes into the SQL text itself as 1 or 0. It compares
                    // local_group with the raw defaultgrpid, not the empty-string form bound
                    // above, so a group whose local_group equals defaultgrpid gets 1.
                    command.CommandText = "INSERT OR IGNORE INTO OrgList (localcode,defaultgrp)  VALUES(@localcode,"+((record.org_list[i].local_group ==
                        record.defaultgrpid)? 1 : 0) +");";
                    ret = command.ExecuteNonQuery();

                    // The command text is set once and reused for each expert of this group, and
                    // each PHONE_NO is stored against the group's @localcode.
                    command.CommandText = "INSERT OR IGNORE INTO experts (localcode,phone)  VALUES(@localcode,@phone);";
                    for (int j = 0; j < record.org_list[i].experts.Count; j++)
                    {
                        command.Parameters.Add(new SQLiteParameter("@phone", record.org_list[i].experts[j].PHONE_NO));
                        command.ExecuteNonQuery();
                    }

                    command.CommandText = "INSERT OR IGNORE INTO depts (localcode,deptid)  VALUES(@localcode,@deptid);";
                    // Each department is stored by its GROUP_ID in the deptid column.
                    for (int j = 0; j < record.org_list[i].depts.Count; j++)
                    {
                        command.Parameters.Add(new SQLiteParameter("@deptid", record.org_list[i].depts[j].GROUP_ID));
                        command.ExecuteNonQuery();
                    }

                    command.CommandText = "INSERT OR IGNORE INTO subjects (localcode,subject)  VALUES(@localcode,@subject);";
                    // Subjects are also stored by their GROUP_ID, here in the subject column.
                    for (int j = 0; j < record.org_list[i].subjects.Count; j++)
                    {
                        command.Parameters.Add(new SQLiteParameter("@subject", record.org_list[i].subjects[j].GROUP_ID));
                        command.ExecuteNonQuery();
                    }

                }
            }
            catch (System.Exception ex)
            {
                // A null list anywhere in record, or a failed statement, ends here. Rows written
                // by earlier statements stay, because no transaction wraps them.
                Global.Log.Error("YwUpdateOrgList failed,the reason is:" + ex.Message.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// This rebuilds the organisation list from OrgList, one entry per row with a non-empty
        /// localcode, each carrying that code's experts, departments and subjects. An empty table
        /// gives an empty list, and a failure gives null.
        /// </summary>
        public YwContactOrgList YwGetOrgList(string account)
        {

            YwContactOrgList list = new YwContactOrgList();

            // The same file as YwUpdateOrgList and YwGetContactName open; account does not choose it.
            string orgListPath = YwQuestionDetailPath;
            try
            {
                if (YwOrgListSQL == null)
                {
                    YwOrgListSQL = YwInitSQL(orgListPath, "YwOrgList", SQLType.YwOrgList);
                }

                SQLiteCommand command = new SQLiteCommand(YwOrgListSQL);
                string localcode = string.Empty;
                bool defaultgrp = false;
                // Every OrgList row is visited. A row marks the default group when its defaultgrp
                // is true, and if several rows do, the last one read sets defaultgrpid.
                command.CommandText = "select localcode, defaultgrp from OrgList;";
                SQLiteDataReader sqlr = command.ExecuteReader();
                while (sqlr.Read())
                {
                    YwContactOrgListDetail orglist = new YwContactOrgListDetail();
                    // A second command on the same store runs the three child queries while the
                    // outer reader is still open.
                    SQLiteCommand command1 = new SQLiteCommand(YwOrgListSQL);
                    if (!sqlr.IsDBNull(0))
                    {
                        localcode = sqlr.GetString(0);
                    }
                    if (!sqlr.IsDBNull(1))
                    {
                        defaultgrp = sqlr.GetBoolean(1);
                    }

                    if (!string.IsNullOrEmpty(localcode))
                    {
                        if (defaultgrp)
                        {
                            list.defaultgrpid = localcode;
                        }
                        orglist.local_group = localcode;
                        command1.CommandText = "select phone  from experts where localcode=@localcode;";
                        command1.Parameters.Add(new SQLiteParameter("@localcode", localcode));
                        // Each child reader is closed before command1 runs its next query. NULL
                        // values are skipped rather than added as empty entries.
                        SQLiteDataReader sqlr1 = command1.ExecuteReader();
                        while (sqlr1.Read())
                        {
                            if (!sqlr1.IsDBNull(0))
                            {
                                Expert record = new Expert();
                                record.PHONE_NO = sqlr1.GetString(0);
                                orglist.experts.Add(record);
                            }
                        }
                        sqlr1.Close();
                        command1.CommandText = "select deptid  from depts where localcode=@localcode;";
                        command1.Parameters.Add(new SQLiteParameter("@localcode", localcode));
                        SQLiteDataReader sqlr2 = command1.ExecuteReader();
                        while (sqlr2.Read())
                        {
                            if (!sqlr2.IsDBNull(0))
                            {
                                Deptement record = new Deptement();
                                record.GROUP_ID = sqlr2.GetString(0);
                                orglist.depts.Add(record);
                            }
                        }
                        sqlr2.Close();

                        command1.CommandText = "select subject  from subjects where localcode=@localcode;";
                        command1.Parameters.Add(new SQLiteParameter("@localcode", localcode));
                        SQLiteDataReader sqlr3 = command1.ExecuteReader();
                        while (sqlr3.Read())
                        {
                            if (!sqlr3.IsDBNull(0))
                            {
                                Subject record = new Subject();
                                record.GROUP_ID = sqlr3.GetString(0);
                                orglist.subjects.Add(record);
                            }
                        }
                        sqlr3.Close();
                        list.org_list.Add(orglist);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Global.Log.Error("YwGetOrgList failed,the reason is:" + ex.Message.ToString());
                return null;
            }

            return list;
        }

        /// <summary>
        /// Stores one month's satisfaction counts for statisfaction.account and its type, and
        /// returns false after a logged failure. The insert seeds a row of zeros when the table
        /// accepts one, and the update then overwrites the five counts. Values replace rather than
        /// add: saving very_satisfied 3 and then 5 for the same month leaves 5.
        /// </summary>
        public async Task<bool> YwSatisfactionAdd(YwSatisfaction statisfaction,string month)
        {
            try
            {
                if (YwSatisfactionSQL == null)
                {
                    YwSatisfactionSQL = YwInitSQL(YwQuestionDetailPath, "YwSatisfaction", SQLType.YwSatisfaction);
                }

                SQLiteCommand command = new SQLiteCommand(YwSatisfactionSQL);
                command.CommandText = "INSERT OR IGNORE INTO satisfaction (month,account,type,very_satisfied,satisfied,general,dissatisfied,very_dissatisfied)" +
                    "  VALUES(@month,@account,@type,0,0,0,0,0);" +
                    " update  satisfaction set  very_satisfied=@very_satisfied,satisfied=@satisfied,general=@general,dissatisfied=@dissatisfied,very_dissatisfied=@very_dissatisfied where month=@month and account=@account and type=@type;";

                command.Parameters.Add(new SQLiteParameter("@month", month));
                command.Parameters.Add(new SQLiteParameter("@account", statisfaction.account));
                command.Parameters.Add(new SQLiteParameter("@type", statisfaction.type));

                command.Parameters.Add(new SQLiteParameter("@very_satisfied", statisfaction.very_satisfied));
                command.Parameters.Add(new SQLiteParameter("@satisfied", statisfaction.satisfied));
                command.Parameters.Add(new SQLiteParameter("@general", statisfaction.general));
                command.Parameters.Add(new SQLiteParameter("@dissatisfied", statisfaction.dissatisfied));
                command.Parameters.Add(new SQLiteParameter("@very_dissatisfied", statisfaction.very_dissatisfied));


                // One call runs both statements, so the update finds the row for month, account
                // and type whether it was just seeded or already there.
                int ret = command.ExecuteNonQuery();
                ret++;
            }
            catch (System.Exception ex)
            {
                Global.Log.Error("Yw Satisfaction faild,the reason is:" + ex.Message.ToString());
                return false;
            }

            return true;

        }

        /// <summary>
        /// Returns the five counts stored for one month, account and type. It returns null when
        /// month or account is null or empty, checked before the store is touched, when no row
        /// matches, or when the query fails. account and type on the result come from the
        /// arguments.
        /// </summary>
        public YwSatisfaction YwSatisfactionGetByMonth(string account, string month,YwSatisfaction_type type)
        {
            if (string.IsNullOrEmpty(month))
            {
                return null;
            }
            if (string.IsNullOrEmpty(account))
            {
                return null;
            }

            try
            {
                if (YwSatisfactionSQL == null)
                {
                    YwSatisfactionSQL = YwInitSQL(YwQuestionDetailPath, "YwSatisfaction", SQLType.YwSatisfaction);
                }
                SQLiteCommand command1 = new SQLiteCommand(YwSatisfactionSQL);
                command1.CommandText = "select very_satisfied,satisfied,general,dissatisfied, very_dissatisfied  from satisfaction  where month=@month and account=@account and type=@type ;";

                command1.Parameters.Add(new SQLiteParameter("@month", month));
                command1.Parameters.Add(new SQLiteParameter("@account", account));
                // The enum is bound as its int value.
                command1.Parameters.Add(new SQLiteParameter("@type", (int)type));
                

                SQLiteDataReader sqlr = command1.ExecuteReader();
                // Only the first matching row is used, and a NULL count keeps the record's
                // default.
                if (sqlr.Read())
                {
                    YwSatisfaction record = new YwSatisfaction();
                    record.account = account;
                    record.type = type;
                    if (!sqlr.IsDBNull(0))
                    {
                        record.very_satisfied = sqlr.GetInt32(0);
                    }
                    if (!sqlr.IsDBNull(1))
                    {
                        record.satisfied =sqlr.GetInt32(1);
                    }
                    if (!sqlr.IsDBNull(2))
                    {
                        record.general = sqlr.GetInt32(2);
                    }
                    if (!sqlr.IsDBNull(3))
                    {
                        record.dissatisfied = sqlr.GetInt32(3);
                    }

                    if (!sqlr.IsDBNull(4))
                    {
                        record.very_dissatisfied = sqlr.GetInt32(4);
                    }

                    return record;
                }
            }
            catch (System.Exception ex)
            {
                Global.Log.Error("Yw Satisfaction get failed,the reason is:" + ex.Message.ToString());
                return null;
            }
            return null;
        }
        /// <summary>
        /// Adds up the counts of every row for one account and type whose month text starts with
        /// year. The same null and empty checks as the monthly lookup apply.
        /// </summary>
        public YwSatisfaction YwSatisfactionGetByYear(string account, string year, YwSatisfaction_type type)
        {
            if (string.IsNullOrEmpty(year))
            {
                return null;
            }
            if (string.IsNullOrEmpty(account))
            {
                return null;
            }
            try
            {
                if (YwSatisfactionSQL == null)
                {
                    YwSatisfactionSQL = YwInitSQL(YwQuestionDetailPath, "YwSatisfaction", SQLType.YwSatisfaction);
                }

                SQLiteCommand command1 = new SQLiteCommand(YwSatisfactionSQL);
                command1.CommandText = "select sum(very_satisfied),sum(satisfied),sum(general),sum(dissatisfied), sum(very_dissatisfied) from satisfaction  where " +
                     " month like @year and account=@account and type=@type ;";
                // Appending % makes a prefix pattern, so year "2024" matches any month value
                // beginning with "2024". A % or _ inside year would also act as a wildcard.
                command1.Parameters.Add(new SQLiteParameter("@year", year + "%"));
                command1.Parameters.Add(new SQLiteParameter("@account", account));
                command1.Parameters.Add(new SQLiteParameter("@type", (int)type));
                SQLiteDataReader sqlr = command1.ExecuteReader();
                // An aggregate without GROUP BY always yields one row. A year with no matching
                // months therefore gives a record whose NULL sums leave every count at its
                // default, rather than null.
                if (sqlr.Read())
                {
                    YwSatisfaction record = new YwSatisfaction();
                    record.account = account;
                    record.type = type;
                    if (!sqlr.IsDBNull(0))
                    {
                        record.very_satisfied = sqlr.GetInt32(0);
                    }
                    if (!sqlr.IsDBNull(1))
                    {
                        record.satisfied = sqlr.GetInt32(1);
                    }
                    if (!sqlr.IsDBNull(2))
                    {
                        record.general = sqlr.GetInt32(2);
                    }
                    if (!sqlr.IsDBNull(3))
                    {
                        record.dissatisfied = sqlr.GetInt32(3);
                    }

                    if (!sqlr.IsDBNull(4))
                    {
                        record.very_dissatisfied = sqlr.GetInt32(4);
                    }

                    return record;
                }
            }
            catch (System.Exception ex)
            {
                Global.Log.Error("Yw Satisfaction get failed,the reason is:" + ex.Message.ToString());
                return null;
            }
            return null;
        }



        /// <summary>
        /// Makes sure the org-list store is open. A failure there is logged and gives null instead
        /// of a name.
        /// </summary>
        public async Task<string> YwGetContactName(string mobile, string enter_code = null)
        {
            string name = string.Empty;

            try
            {
                if (YwOrgListSQL == null)
                {
                    YwOrgListSQL = YwInitSQL(YwQuestionDetailPath, "YwOrgList", SQLType.YwOrgList);
                }

            }
            catch (System.Exception ex)
            {
                Global.Log.Error("YwGetOrgList failed,the reason is:" + ex.Message.ToString());
                return null;
            }

            return name;
        }


        /// <summary>
        /// Returns the newest last_modify_time in ShortProcess as text. It returns an empty string
        /// when the table is empty or the query fails, and a failure is logged, not rethrown.
        /// </summary>
        public async Task<string> YwShortProcessGetLastTime()
        {
            string time=string.Empty;
            try
            {
                if (YwShortProcessSQL == null)
                {
                    YwShortProcessSQL = YwInitSQL(HistoryPath, "shortprocess_records", SQLType.YwShortProcess);
                }

                SQLiteCommand command = new SQLiteCommand(YwShortProcessSQL);
                // Rows are sorted by the stored value itself, so values kept as text are compared
                // as text.
                command.CommandText = "select last_modify_time from ShortProcess order by last_modify_time desc limit 1;";

                SQLiteDataReader sqlr = command.ExecuteReader();
                if (sqlr.Read())
                {
                    // The indexer gives DBNull rather than null for a NULL value, and DBNull's
                    // ToString yields an empty string, so a NULL time also comes back empty.
                    if (sqlr[0] != null)
                    {
                        time = sqlr[0].ToString();
                    }
                }
            }
            catch (System.Exception ex)
            {
                Global.Log.Error("YwShortProcessGetLastTime failed,the reason is:" + ex.Message.ToString());
            }
            return time;
        }
        /// <summary>
        /// Lists the short-process rows still open as message-center records. An empty result gives
        /// an empty list, and a failure gives null after logging.
        /// </summary>
        public async Task <List<MessageCenterRecord>> YwShortProcessGetUndeal()
        {
           
            try
            {
                if (YwShortProcessSQL == null)
                {
                    YwShortProcessSQL = YwInitSQL(HistoryPath, "shortprocess_records", SQLType.YwShortProcess);
                }

                SQLiteCommand command = new SQLiteCommand(YwShortProcessSQL);
                // Only rows still to be handled (sp_status 1, 待处理) are returned.
                command.CommandText = "select * from ShortProcess where sp_status='1';";

                SQLiteDataReader sqlr = command.ExecuteReader();
                List<MessageCenterRecord> list = new List<MessageCenterRecord>();
                while (sqlr.Read())
                {
                    MessageCenterRecord message = new MessageCenterRecord();
                    // Columns are taken by position from select *, so these indexes follow the
                    // table's column order and shift if a column is added or moved. As
                    // YwShortProcessAdd stores them, QuestionId comes from sid, Account from
                    // im_group_id, Name from creator_name, QuestionNo from serial_no,
                    // QuestionCname from creator_id and QuestionOptime from create_time.
                    message.QuestionId = sqlr[1].ToString();

                    message.Account = sqlr[2].ToString();
                    message.Name= sqlr[7].ToString();

                    message.QuestionNo = sqlr[4].ToString();
                    message.QuestionCname = sqlr[6].ToString();
                    message.QuestionOptime = sqlr[13].ToString();
                    // Every row built here carries AccountType 3, whatever the stored data says.
                    message.AccountType = 3;
                    list.Add(message);
                }
                // Nothing is filtered or sorted beyond the status check, so rows come back in the
                // order SQLite returns them.
                return list;
            }
            catch (System.Exception ex)
            {
                Global.Log.Error("YwShortProcessGetUndeal failed,the reason is:" + ex.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// Loads the full short-process row for sid, or returns null when none matches or the query
        /// fails. Column 0 is not read. Columns 1 to 14 map, in the same order, onto fields named
        /// like the column list in YwShortProcessAddDetail's insert, so select * relies on the
        /// table keeping that order.
        /// </summary>
        public YWShortProcess YwShortProcessGet(string sid)
        {
            YWShortProcess attr = null;
            try
            {
                if (YwShortProcessSQL == null)
                {
                    YwShortProcessSQL = YwInitSQL(HistoryPath, "shortprocess_records", SQLType.YwShortProcess);
                }

                SQLiteCommand command = new SQLiteCommand(YwShortProcessSQL);
                command.CommandText = "select * from  ShortProcess where sid =@sid;";
                command.Parameters.Add(new SQLiteParameter("@sid", sid));

                SQLiteDataReader sqlr = command.ExecuteReader();
                {
                    if (sqlr.Read())
                    {
                        attr = new YWShortProcess();
                        // A NULL column comes back as DBNull, which passes this check and is
                        // stored as an empty string.
                        if (sqlr[1] != null)
                        {
                            attr.sid = sqlr[1].ToString();
                        }
                        if (sqlr[2] != null)
                        {
                            attr.im_group_id = sqlr[2].ToString();
                        }
                        if (sqlr[3] != null)
                        {
                            attr.sp_name = sqlr[3].ToString();
                        }
                        if (sqlr[4] != null)
                        {
                            attr.serial_no = sqlr[4].ToString();
                        }
                        if (sqlr[5] != null)
                        {
                            attr.state = sqlr[5].ToString();
                        }
                        if (sqlr[6] != null)
                        {
                            attr.creator_id = sqlr[6].ToString();
                        }
                        if (sqlr[7] != null)
                        {
                            attr.creator_name = sqlr[7].ToString();
                        }


                        if (sqlr[8] != null)
                        {
                            attr.current_handler_id = sqlr[8].ToString();
                        }
                        if (sqlr[9] != null)
                        {
                            attr.current_handler_name = sqlr[9].ToString();
                        }
                        if (sqlr[10] != null)
                        {
                            attr.turn_flag = sqlr[10].ToString();
                        }
                        if (sqlr[11] != null)
                        {
                            attr.turn_from_id = sqlr[11].ToString();
                        }
                        if (sqlr[12] != null)
                        {
                            attr.turn_from_name = sqlr[12].ToString();
                        }

                        if (sqlr[13] != null)
                        {
                            attr.last_modify_time = sqlr[13].ToString();
                        }
                        if (sqlr[14] != null)
                        {
                            attr.create_time = sqlr[14].ToString();
                        }

                        // The first matching row is returned, and any others with the same sid are
                        // not read.
                        return attr;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Failures are logged and fall through to the null return below.
                Global.Log.Error("update yw message center failed,the reason is:" + ex.Message.ToString());
            }

            return null;
        }


        /// <summary>
        /// Saves one short-process record keyed by sid. It returns true once the statements ran and
        /// false after a logged failure. Nothing is awaited, so the work finishes before the task
        /// is returned.
        /// </summary>
        public async Task<bool> YwShortProcessAddDetail(YWShortProcess question)
        {
            try
            {
                if (YwShortProcessSQL == null)
                {
                    // Like the other short-process methods, this opens the file under HistoryPath,
                    // so whichever of them runs first, they all share one file.
                    YwShortProcessSQL = YwInitSQL(HistoryPath, "shortprocess_records", SQLType.YwShortProcess);
                }

                SQLiteCommand command = new SQLiteCommand(YwShortProcessSQL);
                // The insert adds the row when the table accepts it. The update then writes every
                // field except sid onto all rows with this sid, so calling again with the same sid
                // refreshes the stored record, create_time included.
                command.CommandText = "INSERT OR IGNORE INTO ShortProcess (sid ,im_group_id  , sp_name ,  serial_no , state ,creator_id ,"
                    + "creator_name , current_handler_id , current_handler_name,turn_flag ,turn_from_id ,turn_from_name, last_modify_time , create_time ) VALUES(@sid , @im_group_id  ,  @sp_name , @serial_no  , @state , @creator_id,"
                + "@creator_name , @current_handler_id , @current_handler_name , @turn_flag , @turn_from_id , @turn_from_name , @last_modify_time , @create_time ); " +
                 " update  ShortProcess set im_group_id=@im_group_id,sp_name=@sp_name, serial_no=@serial_no,state=@state,creator_id=@creator_id,creator_name= @creator_name , current_handler_id =@current_handler_id ,current_handler_name=@current_handler_name ,turn_flag=@turn_flag,turn_from_id=@turn_from_id,"
                + "turn_from_name=@turn_from_name , last_modify_time=@last_modify_time ,create_time=@create_time where sid = @sid;";

                command.Parameters.Add(new SQLiteParameter("@sid", question.sid));
                command.Parameters.Add(new SQLiteParameter("@im_group_id", question.im_group_id));
                command.Parameters.Add(new SQLiteParameter("@sp_name", question.sp_name));
                command.Parameters.Add(new SQLiteParameter("@serial_no", question.serial_no));
                command.Parameters.Add(new SQLiteParameter("@state", question.state));
                command.Parameters.Add(new SQLiteParameter("@creator_id", question.creator_id));
                command.Parameters.Add(new SQLiteParameter("@creator_name", question.creator_name));
                command.Parameters.Add(new SQLiteParameter("@current_handler_id", question.current_handler_id));
                command.Parameters.Add(new SQLiteParameter("@current_handler_name", question.current_handler_name));
                

                command.Parameters.Add(new SQLiteParameter("@turn_flag", question.turn_flag));
                command.Parameters.Add(new SQLiteParameter("@turn_from_id", question.turn_from_id));
                command.Parameters.Add(new SQLiteParameter("@turn_from_name", question.turn_from_name));
                command.Parameters.Add(new SQLiteParameter("@last_modify_time", question.last_modify_time));
                command.Parameters.Add(new SQLiteParameter("@create_time", question.create_time));

                int ret = command.ExecuteNonQuery();
                ret++;
            }
            catch (System.Exception ex)
            {
                Global.Log.Error("YwShortProcessAddDetail failed,the reason is:" + ex.Message.ToString());
                return false;
            }

            return true;
        }

    }
}
