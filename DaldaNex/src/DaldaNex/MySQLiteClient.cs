/*
 * Keeps a local SQLite store for question and message-centre data, and shows how its connections
 * are opened and used. The public async methods run synchronous helpers on a thread-pool thread
 * and hand back their results. YwInitSQL is the one place that creates a database file, opens a
 * connection and builds the tables for a given SQLType. YwInitMessagePath builds the folder tree
 * and opens the question-detail database. The question-centre methods share the YwMessageCenterSQL
 * connection, which the first of them to run opens lazily, and they read or write
 * MessageCenterRecord rows keyed by QuestionId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Threading.Tasks;
using DaldaNex.BaseClass;
using System.Windows.Threading;

namespace DaldaNex
{
   public partial class MySQLiteClient
    {

        #region 应维通讯

        /// <summary>
        /// Runs AddRoomMembersAsync with the room JID and member list on a thread-pool thread and
        /// returns its result, so the caller is not held up by database work; the other async
        /// wrappers in this file follow the same pattern.
        /// </summary>
        public async Task<bool> AddChatroomMember(string roomjid, List<ChatroomMemberInfo> list)
        {
            return await Task<bool>.Run(() =>
            {
                return AddRoomMembersAsync(roomjid, list);
            });
        }

        /// <summary>
        /// Builds a storable MessageRecord from a MessageData by copying each field; the three enum
        /// fields (type, status, direction) are cast to int so they fit the INTEGER columns of the
        /// message tables.
        /// </summary>
        private MessageRecord ConvertToYwMessageRecord(MessageData data)
        {
            MessageRecord record = new MessageRecord()
            {
                UID = data.ID,
                Type = (int)data.MessageType,
                SendTime = data.SenderTime,
                SendStatus = (int)data.Status,
                SendStatusDesc = data.StatusDescribe,
                SendAccount = data.SendAccount,
                MemberAccount = data.MemberAccount,
                Message = data.MessageContent,
                Direction = (int)data.Direction,
                SendName = data.SenderName,
                DeviceType = data.DeviceType,
                EnterCode = data.EnterCode,
                HasRead = data.HasRead,
                QuestionId = data.QuestionId,
                ToAccount = data.ToAccount
            };
            // The record is a new object with no link back to data; editing one afterwards does
            // not change the other.
            return record;
        }

        /// <summary>
        /// Reverses ConvertToYwMessageRecord by casting the stored ints back to their enums; C#
        /// enum casts do not range-check, so an int with no matching member still comes back as
        /// that raw value.
        /// </summary>
        private MessageData ConvertToYwMessageData(MessageRecord record)
        {
            // IsChatroom is set to true for every converted record; the stored record holds no
            // such flag, so a round trip through these two converters always ends with it set.
            MessageData data = new MessageData()
            {
                Direction = (MessageData.SendDirection)record.Direction,
                ID = record.UID,
                MessageContent = record.Message,
                MessageType = (MessageData.ClientMessageType)record.Type,
                SenderName = record.SendName,
                SendAccount = record.SendAccount,
                MemberAccount = record.MemberAccount,
                SenderTime = record.SendTime,
                Status = (MessageData.SendStatus)record.SendStatus,
                StatusDescribe = record.SendStatusDesc,
                DeviceType = record.DeviceType,
                EnterCode = record.EnterCode,
                HasRead = record.HasRead,
                QuestionId = record.QuestionId,
                ToAccount = record.ToAccount,
                IsChatroom = true
            };

            // Apart from IsChatroom, the values here match those copied out in
            // ConvertToYwMessageRecord, so the two converters can be used as a pair.
            return data;
        }

        /// <summary>
        /// 初始化应维会话路径
        /// </summary>
        /// <returns></returns>
        private bool YwInitMessagePath()
        {
            // ResourceDir is joined with "ywmsg" with no separator, so it must already end in one;
            // for example "C:\res\" gives "C:\res\ywmsg", while "C:\res" would give a sibling
            // folder "C:\resywmsg".
            String dir = Global.ResourceDir;
            YwQuestionDetailPath = dir + "ywmsg";
            // The three sub-paths use a literal backslash and hang off YwQuestionDetailPath; they
            // are stored in fields so that other code can place media files under them.
            YwQuestionImagePath = YwQuestionDetailPath + @"\images";
            YwQuestionVoicePath = YwQuestionDetailPath + @"\voices";
            YwQuestionVideoPath = YwQuestionDetailPath + @"\scanCodes";


            // Each folder is created only if it is missing, parent before child. Any IO failure
            // stops the whole setup before a database is opened.
            try
            {
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                if (!Directory.Exists(YwQuestionDetailPath))
                {
                    Directory.CreateDirectory(YwQuestionDetailPath);
                }
                if (!Directory.Exists(YwQuestionImagePath))
                {
                    Directory.CreateDirectory(YwQuestionImagePath);
                }
                if (!Directory.Exists(YwQuestionVoicePath))
                {
                    Directory.CreateDirectory(YwQuestionVoicePath);
                }
                if (!Directory.Exists(YwQuestionVideoPath))
                {
                    Directory.CreateDirectory(YwQuestionVideoPath);
                }
            }
            catch (Exception dire)
            {
                // Failures are logged and turned into a false return, so callers must check the
                // result rather than expect an exception.
                Global.Log.Error("create oncon dir failed,the reason is:" + dire.Message.ToString());
                return false;
            }

            // The detail connection is opened only once and then reused. If YwInitSQL returns
            // null, the field stays null, the method still returns true, and the next call tries
            // again.
            if (YwQuestionDetailSQL == null)
            {
                // YwMessageDetail falls into the same case as YwQuestionDetail, so
                // YwQuestionDetail2.db3 gets the YwQuestionDetail, YwQuestionAttachments and
                // QuestionDetail tables.
                YwQuestionDetailSQL = YwInitSQL(YwQuestionDetailPath, "YwQuestionDetail2", SQLType.YwMessageDetail);
            }

            return true;

        }
        /// <summary>
        /// Returns an open connection to "&lt;path&gt;\&lt;name&gt;.db3" with the tables for the
        /// given type created, or null when the name is empty, the folder cannot be made, or any
        /// step of creating, opening or building the schema throws. The caller keeps the connection
        /// open and reuses it.
        /// </summary>
        private SQLiteConnection YwInitSQL(String path, String name, SQLType type)
        {
            // A null or empty name gives null at once, before any folder or file is touched.
            if (String.IsNullOrEmpty(name))
            {
                return null;
            }

            SQLiteConnection sql = null;

            try
            {
                // The folder is created here as well, so callers that skip YwInitMessagePath still
                // get a valid location for the file.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (Exception dire)
            {
                // A folder failure returns null before any file work is tried, and is logged apart
                // from schema errors.
                Global.Log.Error("create yw db dir failed,the reason is:" + dire.Message.ToString());
                return null;
            }

            try
            {
                // With path "C:\res\ywmsg" and name "YwQuestionDetail2", this yields
                // "C:\res\ywmsg\YwQuestionDetail2.db3".
                String database = path + @"\" + name + ".db3";
                if (!File.Exists(database))
                {
                    // A new, empty file is created only when none exists, so an existing database
                    // is left as it is and its data is kept.
                    SQLiteConnection.CreateFile(database);
                }

                sql = new SQLiteConnection();
                // The builder turns the file path into a well-formed connection string instead of
                // the path being pasted into one by hand.
                SQLiteConnectionStringBuilder conn = new SQLiteConnectionStringBuilder();
                conn.DataSource = database;
                sql.ConnectionString = conn.ToString();
                sql.Open();

                // One command object is reused for every CREATE statement in the chosen case by
                // changing its CommandText before each run.
                SQLiteCommand cmd = new SQLiteCommand(sql);

                // Every statement is CREATE TABLE IF NOT EXISTS, so opening an existing file does
                // not fail or wipe data. It also means a table that already exists keeps its old
                // columns. A type with no case below gets an open connection with no tables
                // created.
                switch (type)
                {
                    // Same table name and columns as the YwMessageCenter case, except that
                    // QuestionId here is neither NOT NULL nor UNIQUE, so one file may hold several
                    // rows per question.
                    case SQLType.HistoryMessageCenter:
                        cmd.CommandText = @"Create Table IF NOT EXISTS  MessageCenterRecord(ID INTEGER PRIMARY KEY AUTOINCREMENT," +
                                          "Account varchar(512) NOT NULL," +
                                          "Type INTEGER," +
                                          "Name Text," +
                                          "lastMessage Text," +
                                          "lastTime varchar(128)," +
                                          "EnterCode varchar(256)," +
                                          "UnReadCount INTEGER," +
                                          "QuestionId varchar(256)," +
                                          "QuestionState INTEGER," +
                                          "QuestionNo varchar(128)," +
                                          "QuestionCname varchar(128)," +
                                          "QuestionSid varchar(128)," +
                                          "QuestionSname varchar(128)," +
                                          "QuestionOperator varchar(128)," +
                                          "QuestionOptime varchar(128)," +
                                          "JiaJi BOOLEAN," +
                                          "CuiDan BOOLEAN," +
                                          "HongDan BOOLEAN," +
                                          "ChuanYue BOOLEAN," +
                                          "DisplayName Text," +
                                          "business_type Text);";
                        cmd.ExecuteNonQuery();

                        break;

                    //应维消息会话表
                    case SQLType.History:
                        // Each stored message must carry a UID, a sender, a member account and a
                        // QuestionId, as these are NOT NULL; the column names match the
                        // MessageRecord fields filled in by ConvertToYwMessageRecord.
                        cmd.CommandText = @"Create Table IF NOT EXISTS  MessageRecord(ID INTEGER PRIMARY KEY AUTOINCREMENT," +
                                          "UID varchar(256) NOT NULL," +
                                          "SendAccount varchar(512) Not NULL," +
                                          "MemberAccount varchar(50) Not NULL," +
                                          "SendName Text," +
                                          "Message Text," +
                                          "SendStatus INTEGER," +
                                          "SendStatusDesc varchar(128)," +
                                          "SendTime varchar(128)," +
                                          "DeviceType varchar(128)," +
                                          "Direction INTEGER," +
                                          "Type INTEGER," +
                                          "HasRead INTEGER," +
                                          "EnterCode varchar(256)," +
                                          "QuestionId varchar(256) NOT NULL );";
                        // Only the MessageRecord table is created for this type; there is no
                        // centre table in a History file.
                        cmd.ExecuteNonQuery();
                        

                        break;

                    case SQLType.YwMessageCenter:
                        // QuestionId is UNIQUE here, so there is at most one centre row per
                        // question. The update and read methods below rely on that when they
                        // filter on QuestionId alone. Column positions follow this order: ID 0,
                        // Account 1 … QuestionId 8, QuestionState 9, QuestionSid 12, CuiDan 17,
                        // HongDan 18, ChuanYue 19.
                        cmd.CommandText = @"Create Table IF NOT EXISTS  MessageCenterRecord(ID INTEGER PRIMARY KEY AUTOINCREMENT," +
                                          "Account varchar(512) NOT NULL," +
                                          "Type INTEGER," +
                                          "Name Text," +
                                          "lastMessage Text," +
                                          "lastTime varchar(128)," +
                                          "EnterCode varchar(256)," +
                                          "UnReadCount INTEGER," +
                                          "QuestionId varchar(256) NOT NULL UNIQUE," +
                                          "QuestionState INTEGER," +
                                          "QuestionNo varchar(128)," +
                                          "QuestionCname varchar(128)," +
                                          "QuestionSid varchar(128)," +
                                          "QuestionSname varchar(128)," +
                                          "QuestionOperator varchar(128)," +
                                          "QuestionOptime varchar(128)," +
                                          "JiaJi BOOLEAN," +
                                          "CuiDan BOOLEAN," +
                                          "HongDan BOOLEAN," +
                                          "ChuanYue BOOLEAN," +
                                          "DisplayName Text," +
                                          "business_type Text);";
                        cmd.ExecuteNonQuery();
                        // A second, wider table sits in the same file beside MessageCenterRecord.
                        // It has no unique key, so repeated inserts add rows instead of replacing
                        // them.
                        cmd.CommandText = "Create Table IF NOT EXISTS  yw_messageCenter(id INTEGER PRIMARY KEY AUTOINCREMENT," +
                                          "account varchar(512) NOT NULL,question_id varchar(256),content Text,message_id varchar(256),message_type INTEGER," +
                                          "question_sid varchar(128),user_id varchar(128),user_name Text,file_url Text,file_name Text,file_size Text," +
                                          "audio_duration INTEGER,message_status INTEGER,time varchar(128),read_time varchar(128),image_link Text," +
                                          "image_height Text,image_width Text,m_type Text,fku Text,group_id Text,group_ids Text,question_state Text," +
                                          "question_user_id Text,photos Text,locationX Text,locationY Text,locationName Text,app_version Text,type Text," +
                                          "device Text,sid varchar(128),message_desc Text);";
                        cmd.ExecuteNonQuery();

                        break;

                    // Both detail types share one schema, so either value can be used to open a
                    // question-detail file.
                    case SQLType.YwMessageDetail:
                    case SQLType.YwQuestionDetail:

                        // One row per question, enforced by UNIQUE on QuestionId. The images,
                        // voices and scanCodes columns sit beside the separate attachment table
                        // created next.
                        cmd.CommandText = @"Create Table IF NOT EXISTS  YwQuestionDetail(ID INTEGER PRIMARY KEY AUTOINCREMENT," +
                        "QuestionId varchar(256) NOT NULL UNIQUE," +
                        "Account varchar(64) ," +
                            "QuestionState INTEGER,"+
                            "is_urgent Text,"+
                            "title Text,"+
                            "content Text," +
                            "images Text," +
                            "voices Text," +
                            "scanCodes Text,"+
                            "question_busi_id Text,"+
                            "create_date Text,"+
                            "position Text);";
                        cmd.ExecuteNonQuery();
                        // Attachment rows have no unique key, so one QuestionId can own many rows,
                        // told apart by type and findex.
                        cmd.CommandText =
                               "Create Table IF NOT EXISTS  YwQuestionAttachments(ID INTEGER PRIMARY KEY AUTOINCREMENT," +
                            "QuestionId varchar(256) NOT NULL ," +
                            "type varchar(64) ," +
                                "findex  INTEGER , "+
                                "path Text, "+
                                "attach_type Text);" ;
                        cmd.ExecuteNonQuery();
                        // QuestionDetail is keyed by the pair (question_id, jgid), so the same
                        // question can appear once for each jgid value.
                        cmd.CommandText = "Create Table IF NOT EXISTS  QuestionDetail(ID INTEGER PRIMARY KEY AUTOINCREMENT," +
                            "question_id varchar(256) NOT NULL,jgid varchar(256),title Text,description Text,initial_enter_code Text," +
                            "category_1 Text,category_2 Text,category_3 Text,project_name Text,business_system Text,receipter Text," +
                            "satisfaction_survey_grant Text,mq BOOLEAN,source INTEGER,initial_enter_code_ext Text,attachment Text," +
                            "transfer_enter_codes Text,modify_time Text,transfer_time Text,state INTEGER,close_time Text,close_reason Text," +
                            "transfer_reason Text,expertsatisfaction INTEGER,processsatisfaction INTEGER,eval_time Text,eval_desc Text," +
                            "transfer_attachment Text,UNIQUE(question_id,jgid));";
                        cmd.ExecuteNonQuery();


                        break;
                    //工单满意度
                    case SQLType.YwSatisfaction:

                        // There is no ID column; the composite primary key (month, type, account)
                        // allows one counter row per combination. Every counter starts at 0, and
                        // "int" has the same integer affinity as INTEGER in SQLite.
                        cmd.CommandText = @"Create Table IF NOT EXISTS  Satisfaction(month Text NOT NULL ,account Text NOT NULL ,type Text NOT NULL," +
                            "very_satisfied int default 0," +
                            "satisfied INTEGER default 0," +
                            "general INTEGER default 0," +
                            "dissatisfied INTEGER default 0," +
                            "very_dissatisfied INTEGER default 0," +
                            "PRIMARY KEY(month,type,account));";
                        cmd.ExecuteNonQuery();
                        break;

                    case SQLType.YwShortProcess:

                        // The sid column is UNIQUE, so each process appears once in this list
                        // table; the flag and unread columns reuse the names from the
                        // message-centre tables.
                        cmd.CommandText = @"Create Table IF NOT EXISTS  ShortProcess(ID INTEGER PRIMARY KEY AUTOINCREMENT," +
                        "sid Text NOT NULL UNIQUE," +
                            "im_group_id Text," +
                            "sp_name Text," +
                            "serial_no Text," +
                            "sp_status Text," +
                            "creator_id Text," +
                            "creator_name Text,"+
                            "current_handler_id Text,"+
                            "current_handler_name Text," +
                            "turn_flag Text," +
                            "turn_from_id Text," +
                            "turn_from_name Text," +
                            "create_time Text," +
                            "CuiDan BOOLEAN," +
                            "HongDan BOOLEAN," +
                            "ChuanYue BOOLEAN," +
                            "UnReadCount INTEGER," +
                            "lastTime  Text);";
                        cmd.ExecuteNonQuery();
                        break;
                    case SQLType.YwShortProcessDetail:
                        // The detail table repeats the list columns and adds content, date and
                        // media columns, again with one row per sid.
                        cmd.CommandText = @"Create Table IF NOT EXISTS  YwShortProcessDetail(ID INTEGER PRIMARY KEY AUTOINCREMENT," +
                        "sid Text NOT NULL UNIQUE," +
                            "im_group_id Text," +
                            "sp_name Text," +
                            "serial_no Text," +
                            "sp_status Text," +
                            "creator_id Text," +
                            "creator_name Text," +
                            "current_handler_id Text," +
                            "current_handler_name Text," +
                            "turn_flag Text," +
                            "turn_from_id Text," +
                            "turn_from_name Text," +
                            "sp_content Text," +
                            "done_content Text," +
                            "retreat_content Text," +
                            "retreat_flag Text," +
                            "need_done_date Text," +
                            "done_time Text," +
                            "end_time Text," +
                            "create_time Text," +
                            "lastTime  Text," +
                            "images Text," +
                            "voices Text," +
                            "scanCodes Text);";
                        cmd.ExecuteNonQuery();
                        // As with question attachments, one sid can own many attachment rows, told
                        // apart by type and findex.
                        cmd.CommandText =
                               "Create Table IF NOT EXISTS  YwShortProcessAttachments(ID INTEGER PRIMARY KEY AUTOINCREMENT," +
                            "sid varchar(256) NOT NULL ," +
                            "type varchar(64) ," +
                                "findex  INTEGER , " +
                                "path Text, " +
                                "attach_type Text);";
                        cmd.ExecuteNonQuery();

                        break;
                    case SQLType.MessageCenter:
                        // This variant of MessageCenterRecord has group columns and no QuestionId
                        // column, so the QuestionId-based methods further down only work on files
                        // created as YwMessageCenter.
                        cmd.CommandText = @"Create Table IF NOT EXISTS MessageCenterRecord(ID INTEGER PRIMARY KEY AUTOINCREMENT," +
                                          "Account varchar(512) NOT NULL," +
                                          "Type INTEGER," +
                                          "Name Text," +
                                          "lastMessage Text," +
                                          "lastTime varchar(128)," +
                                          "EnterCode varchar(256)," +
                                          "UnReadCount INTEGER," +
                                          "HongDan BOOLEAN," +
                                          "ChuanYue BOOLEAN," +
                                          "GroupState INTEGER," +
                                          "ExpertSid VARCHAR(128)," +
                                          "SubjectSname VARCHAR(128)," +
                                          "PrompoterCname VARCHAR(128));";
                        cmd.ExecuteNonQuery();

                        break;
                    case SQLType.RequirementCircle:
                        // One row per circle unread counter; GroupAccount is required, and there
                        // is no unique key, so duplicates are not rejected.
                        cmd.CommandText = @"Create Table IF NOT EXISTS RequirementCircleUnRead(ID INTEGER PRIMARY KEY AUTOINCREMENT," +
                                          "GroupAccount varchar(512) NOT NULL," +
                                          "CircleId  varchar(50)," +
                                          "UnReadCount INTEGER )";
                        cmd.ExecuteNonQuery();
                        break;
                    case SQLType.ProjectCircle:
                        // Same shape as the requirement-circle table, kept in its own table name.
                        cmd.CommandText = @"Create Table IF NOT EXISTS ProjectCircleUnRead(ID INTEGER PRIMARY KEY AUTOINCREMENT," +
                                          "GroupAccount varchar(512) NOT NULL," +
                                          "CircleId  varchar(50)," +
                                          "UnReadCount INTEGER )";
                        cmd.ExecuteNonQuery();
                        break;
                    // Five tables are created for this type. defaultinfo and OrgList hold one row
                    // per localcode, enforced by UNIQUE, while experts, depts and subjects allow
                    // many rows per localcode.
                    case SQLType.YwOrgList:
                        cmd.CommandText = "Create Table IF NOT EXISTS  defaultinfo(ID INTEGER PRIMARY KEY AUTOINCREMENT,localcode text NOT NULL UNIQUE,isdefault BOOLEAN);";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "Create Table IF NOT EXISTS  experts(ID INTEGER PRIMARY KEY AUTOINCREMENT,localcode text NOT NUll,phone text NOT NULL);";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "Create Table IF NOT EXISTS  depts(ID INTEGER PRIMARY KEY AUTOINCREMENT,localcode text NOT NUll,deptid text NOT NULL);";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "Create Table IF NOT EXISTS  subjects(ID INTEGER PRIMARY KEY AUTOINCREMENT,localcode text NOT NUll,subject text NOT NULL);";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "Create Table IF NOT EXISTS  OrgList(ID INTEGER PRIMARY KEY AUTOINCREMENT,localcode text NOT NULL UNIQUE,defaultgrp BOOLEAN);";
                        cmd.ExecuteNonQuery();
                        break;
                    // The expert message centre read by UpdateMessageCenterRecord: AppName at 2,
                    // LastMessageContent 3, UnreadMessageCount 5, LastMessageTime 7, CenterType 9.
                    case SQLType.ExpertMessageCenter:
                        cmd.CommandText = "Create Table IF NOT EXISTS MessageCenterRecord(ID INTEGER PRIMARY KEY AUTOINCREMENT,Account varchar(512) NOT NULL,AppName Text,LastMessageContent Text,MessageType varchar(128),UnreadMessageCount INTEGER,InfoStatus Text,LastMessageTime varchar(128),Extra Text,CenterType varchar(128));";
                        cmd.ExecuteNonQuery();
                        break;
                    case SQLType.ChatroomClickedRecord:
                        // Two short flag strings per account are kept; Account is not unique, so a
                        // second insert adds another row instead of replacing the first.
                        cmd.CommandText = "Create Table IF NOT EXISTS ChatroomClickedRecord(ID INTEGER PRIMARY KEY AUTOINCREMENT,Account varchar(512) NOT NULL,CommenFlag varchar(8),Flag varchar(8));";
                        cmd.ExecuteNonQuery();
                        break;
                    case SQLType.ChatMessageLoadFlag:
                        // Keeps one flag string per account entry, again with no uniqueness on
                        // Account.
                        cmd.CommandText = "Create Table IF NOT EXISTS ChatMessageLoadFlag(ID INTEGER PRIMARY KEY AUTOINCREMENT,Account varchar(512) NOT NULL,Flag varchar(8));";
                        cmd.ExecuteNonQuery();
                        break;
                    case SQLType.ChatroomInfo:
                        // MemberCount defaults to 0 when an insert leaves it out.
                        cmd.CommandText = "Create Table IF NOT EXISTS ChatroomInfo(ID INTEGER PRIMARY KEY AUTOINCREMENT,RoomJID varchar(512) NOT NULL,RoomName text,MemberCount INTEGER default(0),ModifyTime text);";
                        cmd.ExecuteNonQuery();
                        break;
                    case SQLType.ChatroomAdmin:
                        // All admins of a room are kept in the single AccountList text column, not
                        // as one row per admin.
                        cmd.CommandText = "Create Table IF NOT EXISTS chatroomAdmin(ID INTEGER PRIMARY KEY AUTOINCREMENT,RoomJID varchar(512) NOT NULL,AccountList text);";
                        cmd.ExecuteNonQuery();
                        break;
                    case SQLType.ProjectSatisfaction:
                        // Two tables with the same shape, each holding only a required ProjectId.
                        cmd.CommandText = "Create Table IF NOT EXISTS ProjectSatisfaction(ID INTEGER PRIMARY KEY AUTOINCREMENT,ProjectId varchar(256) NOT NULL);";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "Create Table IF NOT EXISTS mydata_his(ID INTEGER PRIMARY KEY AUTOINCREMENT,ProjectId varchar(256) NOT NULL);";
                        cmd.ExecuteNonQuery();
                        break;
                }
            }
            catch (Exception ex)
            {
                // The SQLType name goes into the log so a schema failure can be traced to its
                // case; callers get null and must handle a missing connection.
                Global.Log.Error("create yw " + type.ToString() + " db fail,the reason is:" + ex.Message.ToString());
                return null;
            }
            return sql;
        }

        /// <summary>
        /// 更新应维消息会话
        /// </summary>
        /// <param name="account"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task<bool> YwupdateMessageRecord(string account, MessageData data, bool isupdatetime = false, bool isupdatecontent = false)
        {
            // Passes both flags through unchanged to YwUpdateMessageRecordAsync; they default to
            // false, so a plain call touches neither the time nor the content.
            return await Task<bool>.Run(() =>
            {
                return YwUpdateMessageRecordAsync(account, data, isupdatetime, isupdatecontent);
            });
        }

        public async Task<bool> YwAddMessageRecord(string account, MessageData data)
        {
            // Inserts through InserYwMessageRecordAsync on a thread-pool thread and returns its
            // success flag.
            return await Task<bool>.Run(() =>
            {
                return InserYwMessageRecordAsync(account, data);
            });
        }

        /// <summary>
        /// 获取应维消息条数
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async Task<long> YwGetMessageCount(string account)
        {
            // The row count for the account is worked out by QueryYwMessageRecordCountAsync off
            // the calling thread.
            return await Task<long>.Run(() =>
            {
                return QueryYwMessageRecordCountAsync(account);
            });
        }

        /// <summary>
        /// 判断应维消息是否已经存在
        /// </summary>
        /// <param name="account"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<bool> YwIsExsitMessage(String account, String id)
        {
            // Checks for an existing message with this id for the account, so callers can avoid
            // storing the same message twice.
            return await Task<bool>.Run(() =>
            {
                return ExistMessageRecordAsync(account, id);
            });
        }



        /// <summary>
        /// 清除应维消息会话
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async Task<bool> ClearYwMessageRecord(String account)
        {
            // Deletes the account's message records through DeleteMessageRecordAsync and returns
            // whether that helper reports success.
            return await Task<bool>.Run(() =>
            {
                return DeleteMessageRecordAsync(account);
            });
        }

        /// <summary>
        /// 获取应维消息记录
        /// </summary>
        /// <param name="start"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public async Task<List<MessageData>> YwGetMessageRecord(String account, int start, int offset)
        {
            // start and offset are passed unchanged to QueryMessageRecordAsync, which decides how
            // the page of records is chosen.
            return await Task<List<MessageData>>.Run(() =>
            {
                return QueryMessageRecordAsync(account, start, offset);
            });
        }




        /// <summary>
        /// 添加应维会话
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public async Task<bool> YwAddMessageCenterRecord(MessageCenterRecord record)
        {
            // Despite its name, this goes through YwUpdateMessageCenterRecordAsync, so whether a
            // row is added or changed is decided there.
            return await Task<bool>.Run(() =>
            {
                return YwUpdateMessageCenterRecordAsync(record);
            });
        }



        #endregion


        #region 历史消息中心

        /// <summary>
        /// 添加历史会话
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public async Task<bool> AddHistoryMessageCenterRecord(MessageCenterRecord record)
        {
            // Goes through UpdateMessageCenterRecordAsync, the non-Yw helper, rather than the Yw
            // one used by YwAddMessageCenterRecord.
            return await Task<bool>.Run(() =>
            {
                return UpdateMessageCenterRecordAsync(record);
            });
        }



        /// <summary>
        /// 加载指定用户的会话
        /// </summary>
        /// <returns></returns>
        public async Task<List<MessageCenterRecord>> QueryHistoryMessageCenterRecords(List<String> accounts)
        {
            return await Task<List<MessageCenterRecord>>.Run(() =>
            {
                // The whole list of accounts is handed over in one call, and the matching records
                // come back as one list.
                return QueryMessageCenterRecordAsync(accounts);
            });
        }

        /// <summary>
        /// 根据account重新更新历史会话
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public async Task<MessageCenterRecord> UpdateHistoryMessageCenterRecordByAccount(MessageCenterRecord record)
        {
            return await Task<MessageCenterRecord>.Run(() =>
            {
                // Unlike the other wrappers, this returns a MessageCenterRecord from
                // YwinsertMessageCenterRecord instead of a bool.
                return YwinsertMessageCenterRecord(record);
            });
        }

        /// <summary>
        /// 更新历史会话
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public async Task<bool> UpdateHistoryMessageCenterRecord(MessageCenterRecord record)
        {
            return await Task<bool>.Run(() =>
            {
                // Calls the YwUpdateMessageCenterRecordStatus overload that takes a whole record,
                // not the (questionid, state) one below.
                return YwUpdateMessageCenterRecordStatus(record);
            });
        }
        #endregion


        #region 应维消息中心
        /// <summary>
        /// Sets one column of the centre row for a question, chosen by a numeric state code.
        /// Returns false when the connection cannot be opened, when no row has this QuestionId, or
        /// when a step throws, and true once the update has run.
        /// </summary>
        public bool YwUpdateMessageCenterRecordStatus(string questionid, int state)
        {
            SQLiteConnection sql = null;
            try
            {
                // Opens "yw_messageCenter.db3" under HistoryPath with the YwMessageCenter schema
                // the first time any of these methods needs it. If opening fails, the field stays
                // null, this call returns false, and the next call tries again.
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", SQLType.YwMessageCenter);
                }
                sql = YwMessageCenterSQL;
                if (sql == null)
                {
                    return false;
                }

                // The row is looked up first so that a missing question gives false instead of an
                // update that silently changes nothing.
                SQLiteCommand cmdQuery = new SQLiteCommand(YwMessageCenterSQL);
                cmdQuery.CommandText = "select * from  MessageCenterRecord where QuestionId=@QuestionId ;";
                cmdQuery.Parameters.Add(new SQLiteParameter("@QuestionId", questionid));

                bool found;
                // The reader and query command are disposed before the update runs on the same
                // connection, so no open reader is left on it during the write.
                using (cmdQuery)
                using (SQLiteDataReader reader = cmdQuery.ExecuteReader())
                {
                    found = reader.Read();
                }
                if (found)
                {
                    SQLiteCommand cmd = new SQLiteCommand(sql);
                    String ss = "QuestionState";
                    int stt = 0;
                    // Codes below 6 (negatives included) and any code not handled below go into
                    // QuestionState unchanged. Codes 91, 92 and 93 set ChuanYue, CuiDan or HongDan
                    // to 1. For example, state 92 gives "set CuiDan=@state" with @state bound to
                    // 1. This method can only raise these flags, never clear them.
                    if (state < 6)
                    {
                        ss = "QuestionState";
                        stt = state;
                    }
                    else if (state == 91)
                    {
                        ss = "ChuanYue";
                        stt = 1;
                    }
                    else if (state == 92)
                    {
                        ss = "CuiDan";
                        stt = 1;
                    }
                    else if (state == 93)
                    {
                        ss = "HongDan";
                        stt = 1;
                    }
                    else
                    {
                        stt = state;
                    }

                    // Only the column name is built into the SQL text, and it always comes from
                    // the fixed names above; the values are bound as parameters.
                    String ss2 = ss + "=@state ";

                    cmd.CommandText = "update MessageCenterRecord set " + ss2 + " where  QuestionId=@QuestionId ;";
                    cmd.Parameters.Add(new SQLiteParameter("@state", stt));
                    cmd.Parameters.Add(new SQLiteParameter("@QuestionId", questionid));

                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("update message record failed,the reason is:" + ex.Message.ToString());
                return false;
            }
            return true;
        }

        //更新问题对应工单编号
        public bool YwUpdateMessageCenterRecordSid(string questionid, string sid)
        {
            // Stores a work-order number in the QuestionSid column of the question's centre row,
            // using the same look-up-then-update steps as YwUpdateMessageCenterRecordStatus.
            SQLiteConnection sql = null;
            // A null or empty sid gives false before the database is touched, so this method never
            // blanks an existing QuestionSid.
            if (String.IsNullOrEmpty(sid))
            {
                return false;
            }
            try
            {
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", SQLType.YwMessageCenter);
                }
                sql = YwMessageCenterSQL;
                if (sql == null)
                {
                    return false;
                }

                // As in the status method, a missing question row gives false instead of a silent
                // update of no rows.
                SQLiteCommand cmdQuery = new SQLiteCommand(YwMessageCenterSQL);
                cmdQuery.CommandText = "select * from  MessageCenterRecord where QuestionId=@QuestionId ;";
                cmdQuery.Parameters.Add(new SQLiteParameter("@QuestionId", questionid));

                bool found;
                using (cmdQuery)
                using (SQLiteDataReader reader = cmdQuery.ExecuteReader())
                {
                    found = reader.Read();
                }
                if (found)
                {
                    SQLiteCommand cmd = new SQLiteCommand(sql);
                    String ss = "QuestionSid";
                    String ss2 = ss + "=@value ";

                    // The column name is a fixed literal, and both sid and question id are bound
                    // as parameters.
                    cmd.CommandText = "update MessageCenterRecord set " + ss2 + " where  QuestionId=@QuestionId ;";
                    cmd.Parameters.Add(new SQLiteParameter("@value", sid));
                    cmd.Parameters.Add(new SQLiteParameter("@QuestionId", questionid));

                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
                else
                {
                    return false;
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
        /// Writes the given value into HongDan without first looking for the row. An unknown
        /// QuestionId updates no rows and still returns true. Unlike state 93 above, passing false
        /// clears the flag.
        /// </summary>
        public bool YwMarkQuestion(string QuestionId, bool ismarked)
        {
            try
            {
                SQLiteConnection sql = null;
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", SQLType.YwMessageCenter);
                }
                sql = YwMessageCenterSQL;
                if (sql == null)
                {
                    return false;
                }
                // The bool is bound directly as the parameter value, so the stored value comes
                // from System.Data.SQLite's own conversion of bool.
                SQLiteCommand cmd = new SQLiteCommand(sql);
                String ss = "HongDan";
                String ss2 = ss + "=@state ";

                cmd.CommandText = "update MessageCenterRecord set " + ss2 + " where  QuestionId=@QuestionId ;";
                cmd.Parameters.Add(new SQLiteParameter("@state", ismarked));
                cmd.Parameters.Add(new SQLiteParameter("@QuestionId", QuestionId));

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Global.Log.Error("YwMarkQuestion failed,the reason is:" + ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the HongDan flag for a question from the shared centre database and returns false
        /// when there is no connection, no matching row, or a failure.
        /// </summary>
        public bool GetYwQuestionMark(string questionid)
        {
            bool ismarked = false;
            try
            {
                SQLiteConnection sql = null;
                if (YwMessageCenterSQL == null)
                {
                    YwMessageCenterSQL = YwInitSQL(HistoryPath, "yw_messageCenter", SQLType.YwMessageCenter);
                }
                sql = YwMessageCenterSQL;
                if (sql == null)
                {
                    return false;
                }

                SQLiteCommand cmdQuery = new SQLiteCommand(sql);
                cmdQuery.CommandText = "select * from  MessageCenterRecord where  QuestionId=@QuestionId ;";
                cmdQuery.Parameters.Add(new SQLiteParameter("@QuestionId", questionid));

                // A question normally matches at most one row because of the UNIQUE QuestionId; if
                // several were present, the loop would leave the value from the last row read.
                SQLiteDataReader reader = cmdQuery.ExecuteReader();


                while (reader.Read())
                {


                    // Index 18 is HongDan in the YwMessageCenter column order: ID 0, Account 1,
                    // Type 2, Name 3, lastMessage 4, lastTime 5, EnterCode 6, UnReadCount 7,
                    // QuestionId 8, QuestionState 9, QuestionNo 10 to QuestionOptime 15, JiaJi 16,
                    // CuiDan 17, HongDan 18. Adding or moving columns before it would shift the
                    // value read.
                    ismarked = reader.GetBoolean(18);

                }
            }
            catch (Exception ex)
            {
                // The log line includes the question id; the value returned is whatever was read
                // before the failure, which is false if no row had been read.
                Global.Log.Error("取工单是否标记异常：原因:" + ex.Message.ToString() + "工单号：" + questionid);
                return ismarked;
            }
            return ismarked;
        }
        #endregion

    }

}
