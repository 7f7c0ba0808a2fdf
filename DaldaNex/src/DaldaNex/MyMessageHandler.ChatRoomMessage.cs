/*
 * Turns incoming chat-room messages that carry the extension marker and "type=1006" into business
 * records and events. The message text is split on "|||" into "key=value" fields, and a "subtype="
 * value picks the branch. Some branches only raise an event. Subtypes 1 and 6 also build a
 * MessageData, resolve the sender, notify the requirement-circle or project-circle subscribers,
 * and store the message through Global.SQLiteClient. The method returns false for messages it does
 * not recognise so the result tells whether this handler consumed the message. Values come from
 * either Helper.MessageHelper.ParserParas or inline prefix stripping; both read the same
 * "|||"-separated fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using agsXMPP;
using agsXMPP.Xml.Dom;
using Newtonsoft.Json;
using static DaldaNex.XMPPClinet;

namespace DaldaNex
{
    public partial class MyMessageHandler
    {
        #region 处理聊天室消息
        /// <summary>
        /// Returns true when the message was a recognised 1006 extension message, including the
        /// early return for the user's own echoed message. Returns false otherwise. Subscribers and
        /// the SQLite store are reached through instance events and Global, so every effect happens
        /// before the method returns.
        /// </summary>
        private async Task<bool> ProcessChatRoomMessage(MessageEventArgs e)
        {
            // Any exception from parsing, lookups or subscribers is rethrown unchanged, so the
            // caller sees the original failure and stack.
            try
            {
              
               // Both the marker and "type=1006" must appear somewhere in the text, in any
               // position. Anything else falls to the else branch and returns false.
               if (e.message.IndexOf("m1_extend_msg@@@cymera-oncon@@@v1.0") >= 0 && e.message.IndexOf("type=1006") >= 0)
               {
                   // The separator is a three-character string, so string.Split needs the
                   // string-array overload rather than a char.
                   string[] messageArray = new string[1] { "|||" };
                    // Each element is expected to look like "key=value". Empty fields are kept
                    // because StringSplitOptions.None is used.
                    messageArray = e.message.Split(messageArray, StringSplitOptions.None);


                    // The order of these checks matters because they are substring tests.
                    // "subtype=12" and "subtype=11" are tested before the later "subtype=1" test,
                    // which would also match them. The > 0 test also ignores a match at position
                    // 0, which cannot occur here since the marker already precedes it.
                    if (e.message.IndexOf("subtype=12") > 0)
                    {
                        //告诉别人，谁谁谁申请资料了
                        string states = Helper.MessageHelper.ParserParas(messageArray, "states=");
                        // Only the text field is forwarded; it becomes the event description for
                        // the material-apply notice.
                        string text = Helper.MessageHelper.ParserParas(messageArray, "text=");
                        // ReportEventChanged carries the event to listeners with no record
                        // attached; only Type and Description are set.
                        ReportEventChanged(new QuestionEventArgs()
                        {
                            Type = EventType.MaterialApply,
                            Description = text,
                        });
                    }
                    else if (e.message.IndexOf("subtype=11") > 0)
                    {
                        //告诉别人，有人定价了，正在确认中，您可以修改价格
                        string states = Helper.MessageHelper.ParserParas(messageArray, "states=");
                        // Text is the description for the quote-check notice, the
                        // price-confirmation case described above.
                        string text = Helper.MessageHelper.ParserParas(messageArray, "text=");
                        ReportEventChanged(new QuestionEventArgs()
                        {
                            Type = EventType.QuoteCheck,
                            Description = text,
                        });
                    }
                    else if (e.message.IndexOf("subtype=9") > 0)
                    {
                        //有人办结了，扭转
                        string bizid = Helper.MessageHelper.ParserParas(messageArray, "bizid=");
                        // These fields are read from the same split array by key prefix, e.g.
                        // "circle_id=77" gives "77".
                        string circleId = Helper.MessageHelper.ParserParas(messageArray, "circle_id=");
                        string circleName = Helper.MessageHelper.ParserParas(messageArray, "cname=");
                        string taskCode = Helper.MessageHelper.ParserParas(messageArray, "task_code=");
                        string text = Helper.MessageHelper.ParserParas(messageArray, "text=");
                        string reason = Helper.MessageHelper.ParserParas(messageArray, "reason=");
                        string opator = Helper.MessageHelper.ParserParas(messageArray, "operator=");
                        // The completion notice is reported with OperateType "TaskBanjie" and a
                        // null MessageRecord, so listeners get only the type and the text.
                        ReportEventChanged(new QuestionEventArgs()
                        {
                            Type = EventType.TaskBanjie,
                            OperateType = "TaskBanjie",
                            MessageRecord = null,
                            Description = text,
                        });
                    }

                    else if (e.message.IndexOf("subtype=2") > 0)
                    {
                        //通知需求圈转项目圈
                        string circleId = Helper.MessageHelper.ParserParas(messageArray, "circle_id=");
                        // The group id is read from "groupid=", while circle_logo is read
                        // separately from "circle_logo=".
                        string circleLogo = Helper.MessageHelper.ParserParas(messageArray, "groupid=");

                        string circleName = Helper.MessageHelper.ParserParas(messageArray, "circle_name=");
                        string text = Helper.MessageHelper.ParserParas(messageArray, "text=");
                        string circle_logo = Helper.MessageHelper.ParserParas(messageArray, "circle_logo=");
                        string member_num = Helper.MessageHelper.ParserParas(messageArray, "member_num=");
                        string circle_desc = Helper.MessageHelper.ParserParas(messageArray, "circle_desc=");
                        string circle_admin_no = Helper.MessageHelper.ParserParas(messageArray, "circle_admin_no=");
                        // The event is raised only when something is subscribed. The record
                        // carries just the text as LastMessage and the admin number as
                        // CircleManager.
                        if (this.RequirmentMessageNotifyEvent != null)
                        {
                            // A fresh RequirmentCircleRecord is built per message; no state from
                            // earlier messages is reused.
                            RequirmentMessageNotifyEvent.Invoke(new DataModel.RequirmentCircleRecord()
                            {
                                LastMessage=text,
                                CircleManager=circle_admin_no,
                            });
                        }
                    }
                    else if (e.message.IndexOf("subtype=5") > 0)
                    {
                        //通知客服等人加入项目圈
                        string bizid = messageArray.FirstOrDefault(it => it.Contains("bizid=")) is string FirstbizId && !string.IsNullOrEmpty(FirstbizId) ? FirstbizId.Trim().Substring(6, FirstbizId.Trim().Length - 6) : "";
                        // Inline form of the prefix strip: take the first field containing the
                        // key, trim it, and drop as many leading characters as the key has.
                        // "circle_id=" has 10 characters, so " circle_id=42 " trims to
                        // "circle_id=42" and Substring(10) yields "42". If no field matches, the
                        // value is "". The same pattern with each key's length is used below.
                        string circleId = messageArray.FirstOrDefault(it => it.Contains("circle_id=")) is string FirstId && !string.IsNullOrEmpty(FirstId) ? FirstId.Trim().Substring(10, FirstId.Trim().Length - 10) : "";
                        string groupId = messageArray.FirstOrDefault(it => it.Contains("circle_name=")) is string Firstname && !string.IsNullOrEmpty(Firstname) ? Firstname.Trim().Substring(12, Firstname.Trim().Length - 12) : "";
                        string circlemanager = messageArray.FirstOrDefault(it => it.Contains("circle_leader=")) is string Firstleader && !string.IsNullOrEmpty(Firstleader) ? Firstleader.Trim().Substring(14, Firstleader.Trim().Length - 14) : "";
                        string QicircleName = messageArray.FirstOrDefault(it => it.Contains("im_group_id=")) is string FirstQicircleName && !string.IsNullOrEmpty(FirstQicircleName) ? FirstQicircleName.Trim().Substring(12, FirstQicircleName.Trim().Length - 12) : "";

                        string question_id = messageArray.FirstOrDefault(it => it.Contains("question_id=")) is string Firstquestion_id && !string.IsNullOrEmpty(Firstquestion_id) ? Firstquestion_id.Trim().Substring(12, Firstquestion_id.Trim().Length - 12) : "";
                        string arrive_date = messageArray.FirstOrDefault(it => it.Contains("arrive_date=")) is string Firstarrive_date && !string.IsNullOrEmpty(Firstarrive_date) ? Firstarrive_date.Trim().Substring(12, Firstarrive_date.Trim().Length - 12) : "";
                        string question_time = messageArray.FirstOrDefault(it => it.Contains("question_time=")) is string Firstquestion_time && !string.IsNullOrEmpty(Firstquestion_time) ? Firstquestion_time.Trim().Substring(14, Firstquestion_time.Trim().Length - 14) : "";
                        string question_times = messageArray.FirstOrDefault(it => it.Contains("question_times=")) is string Firstquestion_times && !string.IsNullOrEmpty(Firstquestion_times) ? Firstquestion_times.Trim().Substring(15, Firstquestion_times.Trim().Length - 15) : "";
                        string status = messageArray.FirstOrDefault(it => it.Contains("status=")) is string Firststatus && !string.IsNullOrEmpty(Firststatus) ? Firststatus.Trim().Substring(7, Firststatus.Trim().Length - 7) : "";
                        string ywname = messageArray.FirstOrDefault(it => it.Contains("task_code=")) is string Firstywname && !string.IsNullOrEmpty(Firstywname) ? Firstywname.Trim().Substring(10, Firstywname.Trim().Length - 10) : "";
                        string text = messageArray.FirstOrDefault(it => it.Contains("text=")) is string Firsttext && !string.IsNullOrEmpty(Firsttext) ? Firsttext.Trim().Substring(5, Firsttext.Trim().Length - 5) : "";
                        // The record becomes a business record with AccountType 1. Its Account is
                        // the im_group_id value joined with Global.ChatRoomDomain. The circle_name
                        // value fills both CircleName and QuestionSname.
                        DataModel.RequirmentCircleRecord rc = new DataModel.RequirmentCircleRecord()
                        {
                            LastMessage = text,
                            CircleManager = circlemanager,
                            CircleId = circleId,
                            CircleName = groupId,
                            Account = QicircleName + Global.ChatRoomDomain,
                            AccountType = 1,
                            QuestionId = question_id,
                            DisplayTime = question_time,
                            CreateTime = question_times,
                            ArriveTime = arrive_date,
                            YwQuestionName = ywname,
                            QuestionSname = groupId,
                            ItemStatus = status,
                            IsBusinessRecord = true,
                             
                        };
                        // When status is empty or not numeric, TryParse leaves bussStatus at 0.
                        // For example, "3" gives 3 and "" gives 0.
                        int bussStatus = 0;
                        int.TryParse(status, out bussStatus);
                        // The parsed number and the record go to the converter, which receives the
                        // record object itself before it is reported.
                        BussinessState2QuestionStateConverter.Convert(rc, bussStatus);

                        // Listeners receive the filled record under AskUnFinishedView with
                        // OperateType "AssignToCircle".
                        ReportEventChanged(new QuestionEventArgs()
                        {
                            Type = EventType.AskUnFinishedView,
                            OperateType = "AssignToCircle",
                            MessageRecord = rc,
                        });
                        

                    }
                    else if (e.message.IndexOf("subtype=3") > 0)
                    {
                        //需求圈转项目圈
                        string circle_id = messageArray.FirstOrDefault(it => it.Contains("circle_id=")) is string circleid && !string.IsNullOrEmpty(circleid) ? circleid.Trim().Substring(10, circleid.Trim().Length - 10) : "";
                        // "groupid=" has 8 characters, so "groupid=g5" yields "g5". No chat-room
                        // domain is appended in this branch.
                        string groupid = messageArray.FirstOrDefault(it => it.Contains("groupid=")) is string groupId && !string.IsNullOrEmpty(groupId) ? groupId.Trim().Substring(8, groupId.Trim().Length - 8) : "";

                        string circleName = messageArray.FirstOrDefault(it => it.Contains("circle_name=")) is string circlename && !string.IsNullOrEmpty(circlename) ? circlename.Trim().Substring(12, circlename.Trim().Length - 12) : "";
                        string text = messageArray.FirstOrDefault(it => it.Contains("text=")) is string Firsttext && !string.IsNullOrEmpty(Firsttext) ? Firsttext.Trim().Substring(5, Firsttext.Trim().Length - 5) : "";
                        string qid = messageArray.FirstOrDefault(it => it.Contains("qid=")) is string Firstqid && !string.IsNullOrEmpty(Firstqid) ? Firstqid.Trim().Substring(4, Firstqid.Trim().Length - 4) : "";
                        string sjd_id = messageArray.FirstOrDefault(it => it.Contains("sjd_id=")) is string Firstsjdid && !string.IsNullOrEmpty(Firstsjdid) ? Firstsjdid.Trim().Substring(7, Firstsjdid.Trim().Length - 7) : "";
                        string sjd_cr_user = messageArray.FirstOrDefault(it => it.Contains("sjd_cr_user=")) is string Firstuser && !string.IsNullOrEmpty(Firstuser) ? Firstuser.Trim().Substring(12, Firstuser.Trim().Length - 12) : "";
                        string sjd_status = messageArray.FirstOrDefault(it => it.Contains("sjd_curr_status=")) is string sjd_curr_status && !string.IsNullOrEmpty(sjd_curr_status) ? sjd_curr_status.Trim().Substring(16, sjd_curr_status.Trim().Length - 16) : "";
                        // The project record is built only when there is a subscriber to receive
                        // it.
                        if (this.ProjectMessageNotifyEvent != null)
                        {
                            // The property writes below go into pr.CircleInfo directly, so they
                            // rely on the ProjectCircleRecord constructor having created that
                            // object.
                            DataModel.ProjectCircleRecord pr = new DataModel.ProjectCircleRecord();
                            pr.Description = text;
                            pr.CircleInfo.Bus_Status = sjd_status;
                            pr.CircleInfo.QuestionId = qid;
                            pr.CircleInfo.BusinessCreator = sjd_cr_user;
                            pr.CircleInfo.CircleName = circleName;
                            pr.CircleInfo.CircleId = circle_id;
                            pr.CircleInfo.GroupAccount = groupid;
                            this.ProjectMessageNotifyEvent.Invoke(pr);
                        }
                    }
                    else if (e.message.IndexOf("subtype=1") > 0 || e.message.IndexOf("subtype=6") > 0)
                    {
                        // The account is split by ParserAccount into at least three parts: group
                        // account, sender phone number and server chat-room name. With fewer parts
                        // the indexing throws and the catch rethrows.
                        string[] accountArray = ParserAccount(e.account).ToArray();
                        string sendAccount = accountArray[0];
                        string fromPhoneno = accountArray[1];
                        string serverChatroomName = accountArray[2];

                        string groupName = string.Empty;

                        // The default display name is the part before '@'. For example,
                        // "room1@conf" gives "room1".
                        string orignialSendAccount = sendAccount;
                        // Accounts without '@' are kept whole.
                        if (sendAccount.IndexOf("@") >= 0)
                        {
                            orignialSendAccount = sendAccount.Substring(0, sendAccount.IndexOf("@"));
                        }
                        //系统业务消息，不需要到服务器去获取名称
                        if (this.msg900 != e.account && this.msg901 != e.account)
                        {
                            // For accounts other than the two system senders msg900 and msg901,
                            // the name is replaced by the stored chat-room name. The sender's
                            // department and name are then looked up by phone number.
                            orignialSendAccount = await Global.SQLiteClient.GetChatroomName(sendAccount);
                            // Only the first person matching the phone number is used.
                            var pList = await DaldaNex.BaseClass.AddressbookManager.Call.QueryPersonsByMobile(fromPhoneno);
                            var to = pList.FirstOrDefault();
                            // A group name is formed only when a person was found and has a
                            // department. For example, DepartName "DeptA" and Name "UserB" give
                            // "DeptA_UserB".
                            if (to != null && !string.IsNullOrEmpty(to.DepartName))
                            {
                                groupName = to.DepartName + "_" + to.Name;
                            }
                        }

                        // The message starts as an unread incoming record holding the raw text.
                        // Later branches replace the content, type and direction.
                        MessageData m = new MessageData();
                        m.SenderTime = e.sendtime;
                        m.MessageContent = e.message;
                        m.IsChatroom = e.isChatroom;
                        m.ID = e.id;
                        m.HasRead = 0;
                        m.Direction = MessageData.SendDirection.Incoming;
                        m.DeviceType = Helper.DeviceHelper.GetDeviceName(e.deviceType);
                        m.SendAccount = sendAccount; //群组ID

                        // The sender name falls back to the phone number when no department name
                        // was resolved.
                        m.SenderName = (string.IsNullOrEmpty(groupName) ? fromPhoneno : groupName);
                        m.MemberAccount = fromPhoneno;

                        // A message whose sender phone equals the logged-in user is the user's own
                        // message coming back. It is marked outgoing, with the device cleared and
                        // status "已发送".
                        if (fromPhoneno == Helper.ConfigManager.CurrentUserName)
                        {
                            //自己发的消息
                            m.DeviceType = string.Empty;
                            m.Direction = MessageData.SendDirection.Outing;
                            m.Status = MessageData.SendStatus.HasReceived;
                            m.StatusDescribe = "已发送";
                            // When it also came back on this client's own resource key, the stored
                            // record is updated and its send status is refreshed. The method then
                            // returns at once, so no events fire and no new record is added. From
                            // any other resource it continues as a normal but outgoing message.
                            if (serverChatroomName == Helper.ConfigManager.ResourceKey)
                            {
                                await Global.SQLiteClient.YwupdateMessageRecord(sendAccount, m, false, false);
                                //更改自己发送的消息状态
                                Helper.PagesHelper.UpdateSendStatus(sendAccount, e, m, e.sendtime);
                                Global.Log.Info("==更新自己发送的消息状态==" + Helper.ConfigManager.CurrentUserName);
                                // True here means handled, even though nothing is dispatched.
                                return true;
                            }
                        }


                        // Both subtype 1 and 6 reach this point; this test separates them again.
                        // Subtype 1 branches on state into a requirement-circle or project-circle
                        // record.
                        if (e.message.IndexOf("subtype=1") > 0)
                        {
                            //任务消息（下一个系统任务、当前任务、指定接收人的自由任务）
                            string bizid = Helper.MessageHelper.ParserParas(messageArray, "bizid=");
                            // All subtype-1 values are read with ParserParas by key prefix, before
                            // the state decides which of them are used.
                            string groupId = Helper.MessageHelper.ParserParas(messageArray, "groupid=");
                            string circleId = Helper.MessageHelper.ParserParas(messageArray, "cid=");
                            string circleName = Helper.MessageHelper.ParserParas(messageArray, "cname=");
                            string taskCreateTime = Helper.MessageHelper.ParserParas(messageArray, "task_cr_time=");
                            string state = Helper.MessageHelper.ParserParas(messageArray, "state=");
                            string message = Helper.MessageHelper.ParserParas(messageArray, "message=");
                            string text = Helper.MessageHelper.ParserParas(messageArray, "text=");
                            string taskcreator = Helper.MessageHelper.ParserParas(messageArray, "operator=");
                            string creatorName = Helper.MessageHelper.ParserParas(messageArray, "creatorname=");
                            string taskReceiver = Helper.MessageHelper.ParserParas(messageArray, "processor=");
                            string receiverName = Helper.MessageHelper.ParserParas(messageArray, "processorname=");
                            string senderTelnum = Helper.MessageHelper.ParserParas(messageArray, "from_phone_no=");
                            string taskcode = Helper.MessageHelper.ParserParas(messageArray, "task_code=");
                            string optime = Helper.MessageHelper.ParserParas(messageArray, "optime=");
                            string question_id = Helper.MessageHelper.ParserParas(messageArray, "questionid=");
                            string project_no = Helper.MessageHelper.ParserParas(messageArray, "projectno=");
                            string item_name = Helper.MessageHelper.ParserParas(messageArray, "item_name=");
                            string dead_line = Helper.MessageHelper.ParserParas(messageArray, "deadline=");

                            string task_receiver = Helper.MessageHelper.ParserParas(messageArray, "task_receiver=");
                            string business_id = Helper.MessageHelper.ParserParas(messageArray, "business_id=");
                            string dept_id = Helper.MessageHelper.ParserParas(messageArray, "dept_id=");
                            string sj_type = Helper.MessageHelper.ParserParas(messageArray, "sj_type=");
                            string from_phone_no = Helper.MessageHelper.ParserParas(messageArray, "from_phone_no=");
                            string reason = Helper.MessageHelper.ParserParas(messageArray, "reason=");
                            string classtask = Helper.MessageHelper.ParserParas(messageArray, "class_task=");
                            string subBusinessId = Helper.MessageHelper.ParserParas(messageArray, "businessid=");
                            string projectId = Helper.MessageHelper.ParserParas(messageArray, "project_id=");
                            // A missing bizid is only logged with the message id; processing
                            // continues with an empty QuestionId.
                            if (string.IsNullOrEmpty(bizid))
                            {
                                Global.Log.Error("bizid is null: " + e.id);
                            }
                            // A bare group id is made a full chat-room address. For example, "g1"
                            // becomes "g1" followed by Global.ChatRoomDomain, while an id already
                            // containing '@' is left as is.
                            if (groupId.IndexOf('@') < 0)
                            {
                                groupId = groupId + Global.ChatRoomDomain;
                            }
                            m.MessageType = MessageData.ClientMessageType.SystemNotify;
                            // The stored content prefers the text field and falls back to the
                            // message field when text is empty.
                            m.MessageContent = string.IsNullOrEmpty(text) ? message : text;
                            m.QuestionId = bizid;
                            // States 2, 3, 4, 15 and 16 produce a requirement-circle record; every
                            // other state, including empty, goes to the project-circle branch.
                            if (state == "2" || state == "3" || state == "4" || state == "15" || state == "16")
                            {
                                DataModel.RequirmentCircleRecord record = new DataModel.RequirmentCircleRecord
                                {
                                    ArriveTime = taskCreateTime,
                                    DisplayTime = taskCreateTime,
                                    CreateTime = taskCreateTime,
                                    RecordType = 1,
                                    AccountType = 2,
                                    UnReadCount = 0,
                                    Name = orignialSendAccount,
                                    CircleId = circleId,
                                    Account = groupId,
                                    CircleName = circleName.Trim(),
                                    QuestionId = bizid,
                                    LastMessage = message,
                                    YwQuestionName = taskcode,
                                    BusinessNo = business_id,
                                    BusinessDeptId = dept_id,
                                    BusinessBaseType = sj_type,
                                };
                                // When the account is the current user's own name, the record is
                                // keyed on the recipient e.to instead. Name stays the resolved
                                // sender name unless it is empty, in which case e.to is used.
                                if (e.account == Helper.ConfigManager.CurrentUserName)
                                {
                                    record.Account = e.to;
                                    record.Name = string.IsNullOrEmpty(record.Name) ? e.to : orignialSendAccount;
                                }
                                // Each requirement state sets the status and manager fields
                                // differently. The shared fields come from the initializer above.
                                if (state == "2")
                                {
                                    // State 2 takes its receiver from the "proccesor=" field, not
                                    // from "processor=", and makes that receiver the circle
                                    // manager with ItemStatus "0".
                                    taskReceiver = Helper.MessageHelper.ParserParas(messageArray, "proccesor=");
                                    record.ItemStatus = "0";
                                    record.CircleManager = taskReceiver;
                                }
                                else if (state == "3")
                                {
                                    // State 3 marks the item "1" and records the receiver as
                                    // project manager.
                                    record.ItemStatus = "1";
                                    record.ProjectManager = taskReceiver;
                                }
                                else if (state == "15" || state == "16")
                                {
                                    // States 15 and 16 swap the two texts. The record shows text
                                    // and uses item_name as its question name, while the stored
                                    // message content becomes the message field.
                                    record.ItemStatus = "0";
                                    record.CircleManager = taskReceiver;
                                    record.ProjectManager = "";
                                    record.BusinessNo = business_id;
                                    record.YwQuestionName = item_name;
                                    record.OperateStatus = state;
                                    record.LastMessage = text;
                                    m.MessageContent = message;
                                }
                                else if (state == "4")
                                {
                                    // State 4 flags the project as created and clears taskcreator,
                                    // so subscribers receive null as the third argument.
                                    record.QuestionId = bizid;
                                    record.IsProjectCreated = true;
                                    taskcreator = null;
                                }

                                // The record, the message and the creator go to subscribers in one
                                // call. The message is stored afterwards, near the end of the
                                // method.
                                if (RequirementCircleSystemMessageEvent != null)
                                {
                                    RequirementCircleSystemMessageEvent.Invoke(record, m, taskcreator);
                                }
                            }
                            else
                            {
                                // The nested CircleInfo initializer assigns into the CircleInfo
                                // object created by the constructor rather than replacing it.
                                // IsTaskCreator is "1" or "0" as a string, while IsMyTask is a
                                // bool; both compare against the current user name.
                                DataModel.ProjectCircleRecord project = new DataModel.ProjectCircleRecord
                                {
                                    ProjectNo = bizid,
                                    CircleInfo =
                                    {
                                        CircleId = circleId,
                                        GroupAccount = groupId,
                                        CircleName = circleName.Trim(),
                                        QuestionId = question_id
                                    },
                                    TaskCreateTime = taskCreateTime,
                                    DisplayTime = taskCreateTime,
                                    IsTaskCreator = taskcreator == Helper.ConfigManager.CurrentUserName ? "1" : "0",
                                    IsMyTask = taskReceiver == Helper.ConfigManager.CurrentUserName,
                                    ProjectStatus = "2",
                                    TaskCreatorName = creatorName,
                                    LimitedTime = dead_line,
                                    TaskBanjieReason = reason,
                                    SubTypeId = classtask,
                                    CurrentTaskHandler = taskReceiver,
                                    BusinessNo = business_id,
                                    Description = message,
                                    TaskId = taskcode
                                };




                                // For these states the task id comes from "task_id=" and replaces
                                // the task_code value set above.
                                if (state == "20" || state == "21" || state == "22" || state == "25" || state == "26")
                                {
                                    project.TaskId = Helper.MessageHelper.ParserParas(messageArray, "task_id=");
                                }

                                // For these states the project shows the text field, while the
                                // stored message keeps the message field. This reverses the
                                // preference applied earlier at the MessageContent assignment.
                                if (state == "7" || state == "8" || state == "10" || state == "12" || state == "13" || state == "14" || state == "20" || state == "21" || state == "22" || state == "25" || state == "26")
                                {
                                    project.Description = text;
                                    m.MessageContent = message;
                                }


                                // At most one receiver is added. A task_receiver value wins and is
                                // paired with taskcreator as the mobile; otherwise processorname
                                // is paired with the processor number.
                                if (!string.IsNullOrEmpty(task_receiver))
                                {
                                    // Add targets the TaskReceivers list supplied by the
                                    // constructor.
                                    project.TaskReceivers.Add(new DataModel.TaskReceiver() { Name = task_receiver, Mobile = taskcreator });
                                }
                                else if (!string.IsNullOrEmpty(receiverName))
                                {
                                    project.TaskReceivers.Add(new DataModel.TaskReceiver() { Name = receiverName, Mobile = taskReceiver });
                                }

                                // The state is mapped to project and task status codes. For
                                // example, state "13" gives TaskStatus "5" and, through the block
                                // above, Description = text.
                                switch (state)
                                {
                                    // States 7 and 8 change the project status (to "3" and "4")
                                    // and clear TaskStatus.
                                    case "7":
                                        project.ProjectStatus = "3";
                                        project.TaskStatus = null;
                                        break;
                                    case "8":
                                        project.TaskStatus = null;
                                        project.ProjectStatus = "4";
                                        break;
                                    // State 9 replaces BusinessNo with the "businessid=" value and
                                    // sets TaskCreator explicitly.
                                    case "9":
                                        project.BusinessNo = subBusinessId;
                                        project.TaskCreator = taskcreator;
                                        project.TaskStatus = "0";
                                        break;
                                    case "10":
                                        project.TaskStatus = "1";
                                        break;
                                    // State 11 describes a newly created project circle. Its
                                    // creator flag, managers and project number come from the
                                    // message, and its description is the fixed empty-project
                                    // text.
                                    case "11":
                                        project.CircleInfo.IsCreator = taskcreator == Helper.ConfigManager.CurrentUserName ? "1" : "0";
                                        project.CircleInfo.ProjectManager = taskReceiver;
                                        project.CircleInfo.CustomerManager = from_phone_no;
                                        project.ProjectNo = project_no;
                                        project.Description = "这是一个新建的项目圈，目前还没有任务。";
                                        project.TaskStatus = string.Empty;
                                        break;
                                    case "12":
                                        project.TaskStatus = "2";
                                        break;
                                    case "13":
                                        project.TaskStatus = "5";
                                        break;
                                    case "14":
                                        project.TaskStatus = "3";
                                        break;
                                    case "20":
                                        project.TaskStatus = "6";
                                        break;
                                    case "21":
                                        project.TaskStatus = "7";
                                        break;
                                    case "22":
                                        project.TaskStatus = "8";
                                        break;
                                    // States 25 and 26 keep the values already set, including the
                                    // task_id and text overrides.
                                    case "25":
                                    case "26":
                                        break;
                                    // Unknown states are still dispatched with ProjectStatus "2";
                                    // they are only logged.
                                    default:
                                        Global.Log.Info("无状态信息：" + e.id);
                                        break;

                                }

                                // The project record is passed on together with the message and
                                // the creator phone.
                                if (ProjectCircleSystemMessageEvent != null)
                                {
                                    ProjectCircleSystemMessageEvent.Invoke(project, m, taskcreator);
                                }
                            }
                        }

                        //任务完成-做管理用
                        else if (e.message.IndexOf("subtype=6") > 0)
                        {
                            // Subtype 6 uses inline prefix stripping. "cid=" has 4 characters, so
                            // "cid=9" yields "9".
                            string cid = messageArray.FirstOrDefault(it => it.Contains("cid=")) is string circleid && !string.IsNullOrEmpty(circleid) ? circleid.Trim().Substring(4, circleid.Trim().Length - 4) : "";
                            string task_id = messageArray.FirstOrDefault(it => it.Contains("task_id=")) is string taskid && !string.IsNullOrEmpty(taskid) ? taskid.Trim().Substring(8, taskid.Trim().Length - 8) : "";
                            string task_status = messageArray.FirstOrDefault(it => it.Contains("task_status=")) is string taskstatus && !string.IsNullOrEmpty(taskstatus) ? taskstatus.Trim().Substring(12, taskstatus.Trim().Length - 12) : "";
                            string groupid = messageArray.FirstOrDefault(it => it.Contains("groupid=")) is string groupId && !string.IsNullOrEmpty(groupId) ? groupId.Trim().Substring(8, groupId.Trim().Length - 8) : "";
                            string groupname = messageArray.FirstOrDefault(it => it.Contains("circle_name=")) is string groupNames && !string.IsNullOrEmpty(groupNames) ? groupNames.Trim().Substring(12, groupNames.Trim().Length - 12) : "";
                            string QicircleName = messageArray.FirstOrDefault(it => it.Contains("im_group_id=")) is string QicircleNames && !string.IsNullOrEmpty(QicircleNames) ? QicircleNames.Trim().Substring(12, QicircleNames.Trim().Length - 12) : "";
                            string manager_name = messageArray.FirstOrDefault(it => it.Contains("manager_name=")) is string managername && !string.IsNullOrEmpty(managername) ? managername.Trim().Substring(13, managername.Trim().Length - 13) : "";
                            string manager_phone = messageArray.FirstOrDefault(it => it.Contains("manager_phone=")) is string managerphone && !string.IsNullOrEmpty(managerphone) ? managerphone.Trim().Substring(14, managerphone.Trim().Length - 14) : "";
                            string finish_time = messageArray.FirstOrDefault(it => it.Contains("finish_time=")) is string finishtime && !string.IsNullOrEmpty(finishtime) ? finishtime.Trim().Substring(12, finishtime.Trim().Length - 12) : "";
                            string deal_names = messageArray.FirstOrDefault(it => it.Contains("deal_names=")) is string dealnames && !string.IsNullOrEmpty(dealnames) ? dealnames.Trim().Substring(11, dealnames.Trim().Length - 11) : "";
                            string appends = messageArray.FirstOrDefault(it => it.Contains("appends=")) is string appendss && !string.IsNullOrEmpty(appendss) ? appendss.Trim().Substring(8, appendss.Trim().Length - 8) : "";
                            string text = messageArray.FirstOrDefault(it => it.Contains("text=")) is string textss && !string.IsNullOrEmpty(textss) ? textss.Trim().Substring(5, textss.Trim().Length - 5) : "";
                            // "project_type_r=" is 15 characters, so Substring(15) keeps
                            // everything after it.
                            string type = messageArray.FirstOrDefault(it => it.Contains("project_type_r=")) is string types && !string.IsNullOrEmpty(types) ? types.Trim().Substring(15) : "";

                            // The stored content is the text field alone; when it is empty the
                            // message is logged and not stored at the end.
                            m.MessageType = MessageData.ClientMessageType.SystemNotify;
                            m.MessageContent = text;
                            // The same domain completion as for subtype 1 is applied, so "g2"
                            // becomes "g2" plus Global.ChatRoomDomain.
                            if (groupid.IndexOf('@') < 0)
                            {
                                groupid = groupid + Global.ChatRoomDomain;
                            }

                            // The record is flagged as a system task, with finish time, handler
                            // names and lifecycle status taken straight from the message.
                            DataModel.ProjectCircleRecord project = new DataModel.ProjectCircleRecord
                            {
                                TaskId = task_id,       //系统任务完成的任务ID
                                IsSystemTask = true,    //标记这是一个系统任务
                                CircleInfo =
                                {
                                    GroupAccount = groupid,
                                    CircleId = cid,
                                    CircleManager = manager_phone,
                                    ProjectType = type
                                },
                                SystemTaskFinishTime = finish_time,
                                SystemTaskDealNames = deal_names,
                                LifeCircleStatus = task_status,
                            };

                            // Attachments are set only when "appends=" had a value; the result may
                            // still be an empty list.
                            if (!string.IsNullOrEmpty(appends))
                            {
                                // Entries in appends are separated by commas.
                                var appendsList = appends.Split(char.Parse(","));
                                var list = new List<DataModel.AttachmentData>();
                                if (appendsList.Count() > 0)
                                {
                                    for (var i = 0; i < appendsList.Length; i++)
                                    {
                                        // Each entry is split again on "||" into exactly three
                                        // parts.
                                        string[] NameList = new string[1] { "||" };
                                        NameList = appendsList[i].Split(NameList, StringSplitOptions.None);
                                        // Entries without exactly three parts are skipped. For
                                        // example, "a||pdf||files/x" gives Type "pdf" and Url
                                        // "files/x", and the first part is not used.
                                        if (NameList.Length == 3)
                                        {
                                            DataModel.AttachmentData data = new DataModel.AttachmentData();
                                            data.Type = NameList[1];
                                            data.Url = NameList[2];
                                            list.Add(data);
                                        }
                                    }
                                }
                                // The list replaces whatever Attachments held before.
                                project.Attachments = list;
                            }

                            // An empty string, not null, is passed as the creator for system-task
                            // completion.
                            if (ProjectCircleSystemMessageEvent != null)
                            {
                                ProjectCircleSystemMessageEvent.Invoke(project, m, "");
                            }
                        }
                        // Both subtype 1 and 6 reach this store step, except when a self-sent
                        // message returned early. Content empty after the branches above is only
                        // logged.
                        if (!string.IsNullOrEmpty(m.MessageContent))
                        {
                            // The record is saved under the group account from ParserAccount, not
                            // under the domain-completed group id.
                            Global.SQLiteClient.AddMessageRecord(sendAccount, m);
                        }
                        else
                        {
                            Global.Log.Error("==圈子消息内容空== " + e.id);
                        }
                    }
                }
                else
                {
                    // Messages without the marker or type 1006 are left untouched and reported as
                    // not handled.
                    return false;
                }

                // Any recognised 1006 message returns true, including a subtype that matched none
                // of the branches above.
                return true;
            }
            catch (Exception ex)
            {
                // Rethrowing with a bare throw keeps the original exception and stack trace for
                // the caller.
                throw;
            }
        }
        #endregion
    }
}
