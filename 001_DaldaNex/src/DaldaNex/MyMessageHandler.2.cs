using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

using static DaldaNex.XMPPClinet;

using DaldaNex.BaseClass;
using DaldaNex.DataModel;
using DaldaNex.Helper;
using System.Windows;
using System.Windows.Threading;
using DaldaNex;
using System.Threading.Tasks;

namespace DaldaNex
{
    public partial class MyMessageHandler
    {
        #region CS_Extends.Short_Workflow

        private bool CheckShortWorkflowByType(MessageEventArgs e, MessageCenterRecord record, int state, string op_type, string copyto, string backid, string fromuserid)
        {
            if (e.hasRead == true)
                return false;
            if (UtilityHelper.DateCompare(e.sendtime, Ywstaffroles.Call.LoginTime) == false)
                return false;
            switch (op_type)
            {
                case "1":       //接收问题
                    {
                        if (String.IsNullOrEmpty(record.QuestionSid) == true || record.QuestionSid != ConfigManager.CurrentUserName)
                            return false;
                        break;
                    }
                case "2":       //专业组回复
                    {
                        if (String.IsNullOrEmpty(record.QuestionOperator) == true || record.QuestionOperator.Equals(ConfigManager.CurrentUserName))
                            return false;
                        break;
                    }
                case "3":       //抢答
                    break;
                case "4":       //弹回
                    break;
                case "5":       //客户回复
                    {
                        if (String.IsNullOrEmpty(record.QuestionSid) == true || record.QuestionSid != ConfigManager.CurrentUserName)
                            return false;
                        break;
                    }
                case "6":       //转移
                    {
                        if (String.IsNullOrEmpty(backid) == false && backid == ConfigManager.CurrentUserName) 
                        {
                            break;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case "7":       //关闭
                    {
                        if (record.AccountType == (int)(AccountType.T_Company))
                        {
                            if (String.IsNullOrEmpty(record.QuestionSid) == true || record.QuestionSid == ConfigManager.CurrentUserName)
                                return false;
                            if (String.IsNullOrEmpty(record.QuestionOperator) == false && record.QuestionOperator == ConfigManager.CurrentUserName)
                                return false;
                        }
                        else if (record.AccountType == (int)AccountType.T_Staff)
                        {
                            if (String.IsNullOrEmpty(record.QuestionSid) == true || record.QuestionSid == ConfigManager.CurrentUserName)
                                return false;
                            if (String.IsNullOrEmpty(copyto) == true || copyto.IndexOf(ConfigManager.CurrentUserName) < 0)
                                return false;
                        }

                        record.Questionread = true;
                        record.QuestionState = 1;
                        break;
                    }
                case "9":       //判题
                    {
                        if (String.IsNullOrEmpty(fromuserid) == false && fromuserid == ConfigManager.CurrentUserName)
                        {
                            break;
                        }
                        else
                        {
                            return false;
                        }
                    }
                default:
                    break;
            }
            return true;
        }

        private async Task<bool> HandlerShortProcessMessage(MessageEventArgs e)
        {
            try
            {
                if (ConfigManager.ShortConfigName.Equals("0"))
                {
                    XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                    return true;
                }
                Tiny.Xml.Document document = new Tiny.Xml.Document(e.content);
                Tiny.Xml.Element root = document["body"];

                Tiny.Xml.Element content = root["type"];
                if (content == null)
                    return false;
                string type = content.InnerText;

                string msg = string.Empty;
                switch (type)
                {
                    //接收问题
                    case "Recieve_Question":
                        {
                            MessageCenterRecord record = MessageHelper.ParseRecieveQuestionRecord(root);
                            if (record == null)
                                return true;
                            // 检查是否需要记录至数据库
                            string saveAccount = e.to;
                            if (CheckShortWorkflowByType(e, record, 0, "1", string.Empty, string.Empty, string.Empty) == false)
                            {
                                //发送ack回执
                                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                if (e.msgsource.Equals("1"))
                                {
                                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                }
                                // 更新消息状态至已读（退出页面后，未显示的已派发任务）
                                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);

                            }
                            // 记录消息内容
                            MessageData data = MessageHelper.CreateMessageObject(e);
                            data.MessageContent = msg;
                            ShortWorflowProcess(e, record.Questionsum, saveAccount, record, data);

                            return true;
                        }
                    //专业组回复
                    case "Professional_Reply":
                        {
                            MessageCenterRecord record = MessageHelper.ParseProfessionalReplyRecord(root);
                            if (record == null)
                                return true;
                            // 检查是否需要记录至数据库
                            string saveAccount = e.from;
                            if (CheckShortWorkflowByType(e, record, 0, "2", string.Empty, string.Empty, String.Empty) == false)
                            {
                                //发送ack回执
                                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                if (e.msgsource.Equals("1"))
                                {
                                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                }
                                // 更新消息状态至已读（退出页面后，未显示的已派发任务）
                                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                            }
                            // 记录消息内容
                            MessageData data = MessageHelper.CreateMessageObject(e);
                            data.MessageContent = msg;
                            ShortWorflowProcess(e, record.Questionsum, saveAccount, record, data);

                            return true;
                        }
                    //抢答（目前移动端处理掉，不发专业组确认消息），不会接收抢答消息
                    case "Rush_Question":
                        {
                            MessageCenterRecord record = MessageHelper.ParseRushQuestionRecord(root);
                            if (record == null)
                                return true;
                            // 检查是否需要记录至数据库
                            string saveAccount = e.from;
                            if (CheckShortWorkflowByType(e, record, 0, "3", string.Empty, string.Empty, string.Empty) == false)
                            {
                                //发送ack回执
                                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                if (e.msgsource.Equals("1"))
                                {
                                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                }
                                // 更新消息状态至已读（退出页面后，未显示的已派发任务）
                                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                            }

                            record.Questionread = true;

                            // 记录消息内容
                            MessageData data = MessageHelper.CreateMessageObject(e);
                            data.MessageContent = msg;
                            ShortWorflowProcess(e, record.Questionsum, saveAccount, record, data);

                            return true;
                        }
                    //客服退回
                    case "Retreat_Question":
                        {
                            MessageCenterRecord record = MessageHelper.ParseRetreatQuestionRecord(root);
                            if (record == null)
                                return true;
                            // 检查是否需要记录至数据库
                            string saveAccount = e.from;
                            if (CheckShortWorkflowByType(e, record, 0, "4", string.Empty, string.Empty, string.Empty) == false)
                            {
                                //发送ack回执
                                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                if (e.msgsource.Equals("1"))
                                {
                                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                }
                                // 更新消息状态至已读（退出页面后，未显示的已派发任务）
                                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);

                            }
                            record.Questionread = true;

                            // 记录消息内容
                            MessageData data = MessageHelper.CreateMessageObject(e);
                            data.MessageContent = msg;
                            ShortWorflowProcess(e, record.Questionsum, saveAccount, record, data);

                            return true;
                        }
                    //客户回复
                    case "ApplyService_Reply":
                        {
                            MessageCenterRecord record = MessageHelper.ParseApplyServiceReplyRecord(root);
                            if (record == null)
                                return true;

                            // 检查是否需要记录至数据库
                            string saveAccount = e.from;
                            if (CheckShortWorkflowByType(e, record, 0, "5", string.Empty, string.Empty, string.Empty) == false)
                            {
                                //发送ack回执
                                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                if (e.msgsource.Equals("1"))
                                {
                                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                }
                                // 更新消息状态至已读（退出页面后，未显示的已派发任务）
                                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);

                            }
                            record.Questionread = false;
                            // 记录消息内容
                            MessageData data = MessageHelper.CreateMessageObject(e);
                            data.MessageContent = msg;
                            ShortWorflowProcess(e, record.Questionsum, saveAccount, record, data);

                            return true;
                        }
                    //转移专业组
                    case "Transfer_Profession_Group":
                        {
                            MessageCenterRecord record = MessageHelper.ParseTransferProfessionGroupRecord(root);
                            if (record == null)
                                return true;
                            string backid = MessageHelper.GetReplyMessageUserAccount(root);
                            // 检查是否需要记录至数据库
                            string saveAccount = e.from;
                            if (CheckShortWorkflowByType(e, record, 0, "6", string.Empty, backid, string.Empty) == false)
                            {
                                //发送ack回执
                                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                if (e.msgsource.Equals("1"))
                                {
                                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                }
                                // 更新消息状态至已读（退出页面后，未显示的已派发任务）
                                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);

                            }
                            record.Questionread = true;
                            record.QuestionState = 1;

                            // 记录消息内容
                            MessageData data = MessageHelper.CreateMessageObject(e);
                            data.MessageContent = msg;
                            ShortWorflowProcess(e, record.Questionsum, saveAccount, record, data);

                            return true;
                        }
                    //关闭工单
                    case "Close_Short_Workflow":
                        {
                            MessageCenterRecord record = MessageHelper.ParseReplyMessageRecord(root);
                            if (record == null)
                                return true;

                            //修复快捷工单会多收消息的问题
                            string copyto = MessageHelper.GetReplyMessageCopyToUserAccounts(root);


                            // 检查是否需要记录至数据库
                            string saveAccount = e.from;
                            if (CheckShortWorkflowByType(e, record, 0, "7", copyto, string.Empty, string.Empty) == false)
                            {
                                //发送ack回执
                                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                if (e.msgsource.Equals("1"))
                                {
                                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                }
                                // 更新消息状态至已读（退出页面后，未显示的已派发任务）
                                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);

                            }

                            // 置消息会话核查处理状态
                            record.Questionread = true;

                            // 设置记录状态为已完结
                            record.QuestionState = 1;
                            MessageData data = MessageHelper.CreateMessageObject(e);
                            ShortWorflowProcess(e, record.Questionsum, saveAccount, record, data);

                            return true;
                        }
                    //发布判断意见通知
                    case "Publish_Judment":
                        {
                            MessageCenterRecord record = MessageHelper.ParseReplyMessageRecord(root);
                            if (record == null)
                                return true;

                            // 检查是否需要记录至数据库
                            string saveAccount = e.from;
                            string fromuserid = MessageHelper.GetReplyMessageUserAccount(root);
                            if (CheckShortWorkflowByType(e, record, 0, "9", string.Empty, string.Empty, fromuserid) == false)
                            {
                                //发送ack回执
                                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                if (e.msgsource.Equals("1"))
                                {
                                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                }
                                // 更新消息状态至已读（退出页面后，未显示的已派发任务）
                                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);

                            }
                            record.Questionread = false;
                            record.QuestionState = -1;

                            // 记录消息内容
                            MessageData data = MessageHelper.CreateMessageObject(e);
                            data.MessageContent = msg;
                            ShortWorflowProcess(e, record.Questionsum, saveAccount, record, data);

                            return true;
                        }
                    //fail to recognize
                    default:
                        {
                            XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                            return true;
                        }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());
                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                return false;
            }
        }

        private void ShortWorflowProcess(MessageEventArgs e, string account, string saveAccount, MessageCenterRecord record, MessageData data)
        {
            //1. 插入（更新，忽略）快捷工单消息中心
            MessageHelper.MessageInsertToDB(account, record, data, e);

            //2. 消息会话核查窗口打开
            if (PagesHelper.ExpShortWorkflowContentView != null)    //session panel is existed
            {
                //2.1 当前会话记录窗口是打开的
                string currentAccount = PagesHelper.ExpShortWorkflowContentView.CurrentAccount;
                if (saveAccount == currentAccount || (e.to == currentAccount && saveAccount == ConfigManager.CurrentUserName))
                {
                    PagesHelper.ExpShortWorkflowContentView.InsertMessage(data, false, -1, true);

                }

                //2.3 更新建档记录表项状态
                if (PagesHelper.ExpShortWorkflowItemsView.IsRecordInListbyAccount(account) == true)
                {
                    Global.MainWindow.TaskBarFlash();
                }

                //2.2 消息未读（当前会话记录窗口下 && 不是当前会话记录）
                if (saveAccount != PagesHelper.ExpShortWorkflowContentView.CurrentAccount && e.hasRead == false)
                {
                    PagesHelper.ExpShortWorkflowItemsView.UpdateMessageRecordUnRead(saveAccount, 1);
                }


            }
        }

        #endregion

        #region RedBag

        private bool CheckRedbagMessage(string msg)
        {
            if (msg.IndexOf("m1_extend_msg@@@cymera-quadatec@@@v1.0") < 0 || msg.IndexOf("type=1001") < 0 || msg.IndexOf("subtype=10") < 0 || ConfigManager.RedBagConfigName.Equals("0"))
                return false;

            Global.Log.Info("CheckRedbagMessage: Redbag Message.");
            string[] messages = msg.Split(new string[] { "|||" }, StringSplitOptions.None);
            if (messages.Count() <= 1)
            {
                Global.Log.Info("CheckRedbagMessage: Error message, return.");
                return true;
            }

            string bizid = string.Empty;
            string groupId = string.Empty;
            string moneyType = string.Empty;
            string text = string.Empty;

            foreach (var str in messages)
            {
                if (str.IndexOf("bizid=") >= 0)
                {
                    bizid = str.Substring(6, str.Length - 6);
                    continue;
                }
                if (str.IndexOf("groupid=") >= 0)
                {
                    groupId = str.Substring(8, str.Length - 8);
                    continue;
                }
                if (str.IndexOf("moneytype=") >= 0)
                {
                    moneyType = str.Substring(10, str.Length - 10);
                    continue;
                }
                if (str.IndexOf("text=") >= 0)
                {
                    text = str.Substring(5, str.Length - 5);
                    continue;
                }
            }

            if (Ywstaffroles.Call.HasGift.Equals("1"))
            {
                Global.MainWindow.ShowRedBagWin(text, moneyType);
            }
            else
            {
                Global.Log.Info("CheckRedbagMessage: Current role don't support redbag.");
            }
            return true;
        }
        #endregion

        public bool CheckForceUpdateOrRollbackMessage(string msg)
        {
            if (msg.IndexOf("m1_extend_msg@@@cymera-quadatec@@@v1.0") < 0 || msg.IndexOf("type=1004") < 0 || msg.IndexOf("subtype=3") < 0)
                return false;

            if (msg.IndexOf("optype=rollback") >= 0)
            {
                Global.Log.Info("CheckForceUpdateOrRollbackMessage: Force rollback...");
                if (ForceUpdateEvent != null)
                    this.ForceUpdateEvent(this, null);
            }
            else
            {
                Global.Log.Info("CheckForceUpdateOrRollbackMessage: Force upgrade...");

                if (ForceUpdateEvent != null)
                    this.ForceUpdateEvent(this, new EventArgs());
            }

            return true;
        }

        private bool CheckInviteAuditMessage(string msg)
        {
            //商圈邀请入驻审核
            //m1_extend_msg@@@cymera-quadatec@@@v1.0|||type=1006|||subtype=4|||user_id={myId}|||tenant_id={companyAccount}|||userrole=admin|||audit_id={邀请id}|||pro_circle_id={项目Id}|||circle_name={项目名称}|||project_manager_name={项目经理姓名}|||project_manager_phone={项目经理手机号}|||invite_name={邀请人姓名}|||invite_phone={邀请人手机号}|||groupid={群Id}|||bizid=pc……
            if (msg.IndexOf("m1_extend_msg@@@cymera-quadatec@@@v1.0") < 0 || msg.IndexOf("type=1006") < 0 || msg.IndexOf("subtype=4") < 0)
                return false;

            Global.Log.Info("CheckInviteAuditMessage: Redbag Message.");
            string[] messages = msg.Split(new string[] { "|||" }, StringSplitOptions.None);
            if (messages.Count() <= 1)
            {
                Global.Log.Info("CheckInviteAuditMessage: Error message, return.");
                return true;
            }

            string inviteAuditId = string.Empty;
            string bizid = string.Empty;
            string groupId = string.Empty;
            string projectIid = string.Empty;
            string projectName = string.Empty;
            string projectManager = string.Empty;
            string projectManagerName = string.Empty;
            string inviterName = string.Empty;
            string inviterPhone = string.Empty;

            foreach (var str in messages)
            {
                //目前没用到的字段没赋值：
                //userid=(消息发送者（项目经理）的异网帐号)
                //tenant_id=(消息发送者（项目经理）的企业帐号)

                if (str.IndexOf("audit_id=") >= 0)
                {
                    inviteAuditId = str.Substring(9, str.Length - 9);
                    continue;
                }
                if (str.IndexOf("circle_name=") >= 0)
                {
                    projectName = str.Substring(12, str.Length - 12);
                    continue;
                }
                if (str.IndexOf("groupid=") >= 0)
                {
                    groupId = str.Substring(8, str.Length - 8);
                    continue;
                }
                if (str.IndexOf("pro_circle_id=") >= 0)
                {
                    projectIid = str.Substring(14, str.Length - 14);
                    continue;
                }
                if (str.IndexOf("manager_name=") >= 0)
                {
                    projectManagerName = str.Substring(13, str.Length - 13);
                    continue;
                }
                if (str.IndexOf("manager_phone=") >= 0)
                {
                    projectManager = str.Substring(14, str.Length - 14);
                    continue;
                }

                if (str.IndexOf("invite_name=") >= 0)
                {
                    inviterName = str.Substring(12, str.Length - 12);
                    continue;
                }
                if (str.IndexOf("invite_phone=") >= 0)
                {
                    inviterPhone = str.Substring(13, str.Length - 13);
                    continue;
                }
            }

            if (Ywstaffroles.Call.HasReviewStaffRight)
            {
                if (ConfigManager.InviteAuditTag == false)
                {
                    ConfigManager.InviteAuditTag = true;
                }

                InviteAuditInfo info = new InviteAuditInfo();
                info.InviteAuditId = inviteAuditId;
                info.ProjectId = projectIid;
                info.ProjectName = projectName;
                info.ProjectManagerName = projectManagerName;
                info.ProjectManager = projectManager;
                info.InvitorPhone = inviterPhone;
                info.InvitorName = inviterName;

                Global.MainWindow.ShowInviteAuditWin(info);
            }
            else
            {
                Global.Log.Info("CheckRedbagMessage: Current role don't support redbag.");
            }

            return true;
        }

        #region CS_Extends.Circle

        public async Task<bool> HandlerCircleMessage(MessageEventArgs e)
        {
            try
            {
                string msg = e.content;
                if (CheckRedbagMessage(msg))
                {
                 XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                 return true;
                }
                else if(CheckForceUpdateOrRollbackMessage(msg))
                {
                    XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                    return true;
                }
                else if (CheckInviteAuditMessage(msg))
                {
                    XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                    return true;
                }

                await Task.Run(() => { StartMonitor(); });
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());
                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
            }

            return false;
        }

        #endregion

        #region Business.Receive

        public async Task<bool> HandlerBusinessMessage(MessageEventArgs e)
        {
            try
            {
                //因为商圈模块的「入驻邀请审核」消息和CS尖端问答的消息类似，但以示区分，增加了bizid=pc|||circle_id=*……字段，兼容待升级版本，当收到入驻消息时需要增加判断为入驻消息，而不是问答的消息，单独处理。
                //您收到任务：${issue content}
                //入住邀请审核：...
                //讨论问题：...

                string msg = e.content;

                if (CheckRedbagMessage(msg))
                {
                    XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                    return true;
                }
                else if (CheckForceUpdateOrRollbackMessage(msg))
                {
                    XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                    return true;
                }
                else if (CheckInviteAuditMessage(msg))
                {
                    XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                    return true;
                }

                await Task.Run(() => { StartMonitor(); } );
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());
                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
            }

            return false;
        }


        #endregion

        #region CS_Extends.Notify

        /// <summary>
        /// 检查尖端问答更新，悬赏，专业组分派回复，问题公告(services: chat_question_update, chat_question_reward, chat_question_assign, chat_question_public)
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool CheckQuestionNotiyMessage(string msg)
        {
            if (msg.IndexOf("m1_extend_msg@@@cymera-quadatec@@@v1.0") < 0 || msg.IndexOf("type=1005") < 0 ||
                (msg.IndexOf("subtype=1") < 0 && msg.IndexOf("subtype=2") < 0 && msg.IndexOf("subtype=3") < 0 && msg.IndexOf("subtype=4") < 0))
                return false;

            string subType = string.Empty;
            string showMsg = string.Empty;

            string[] messages = msg.Split(new string[] { "|||" }, StringSplitOptions.None);

            foreach (var str in messages)
            {
                if (str.IndexOf("subtype=") >= 0)
                {
                    subType = str;
                    continue;
                }
                if (str.IndexOf("msg=") >= 0)
                {
                    showMsg = str.Substring(4);
                    continue;
                }
            }

            if (subType == "subtype=1")
            {
                //question update.
                Global.Log.Info("CheckQuestionUpdateAndRewardMessage: QuestionUpdate...");

                ReportEventChanged(new QuestionEventArgs() { Type = EventType.QuestionUpgrade, Description = showMsg });

            }
            else if (subType == "subtype=2")
            {
                //question reward
                Global.Log.Info("CheckQuestionUpdateAndRewardMessage: Reward...");

                ReportEventChanged(new QuestionEventArgs() { Type = EventType.QuestionReward, Description = showMsg });
            }
            else if (subType == "subtype=3")
            {
                //assign message to Profession Staff.
                Global.Log.Info("CheckQuestionUpdateAndRewardMessage: Assign to Profession...");

                if (ConfigManager.TSubjectConfigName.Equals("1"))
                    ReportEventChanged(new QuestionEventArgs() { Type = EventType.AssigntoProfession, Description = showMsg });
            }
            else if (subType == "subtype=4")
            {
                if (ConfigManager.BulletinConfigName.Equals("1"))
                {
                    //question bullet in
                    Global.Log.Info("BulletinPublishMessage: Publish bulletin...");

                    ReportEventChanged(new QuestionEventArgs() { Type = EventType.PublishBulletin, Description = showMsg });
                }

            }

            return true;
        }

        /// <summary>
        /// 强制退出当前登录的用户
        /// eg:m1_extend_msg@@@cymera-quadatec@@@v1.0|||type=1004|||subtype=1|||bizid=pc-S21M101|||userid=30000|||userrole=reserve|||optime=2015-07-08 08:53:33
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckAutoExitCurrentAccoutMessage(string msg)
        {
            if (msg.IndexOf("m1_extend_msg@@@cymera-quadatec@@@v1.0") < 0 || msg.IndexOf("type=1004") < 0 || msg.IndexOf("subtype=1") < 0)
                return false;

            // subtype=:1
            // bizid=:cymera-quadatec-pc-S21M101   userid=:30000   userrole=:reserve  optime=:2015-07-08 08:53:33 
            string subtype = string.Empty;
            string bizid = string.Empty;
            string userid = string.Empty;
            string userrole = string.Empty;
            string optime = string.Empty;
            string isAdminOff = string.Empty;

            string[] messages = msg.Split(new string[] { "|||" }, StringSplitOptions.None);

            foreach (var str in messages)
            {
                if (str.IndexOf("subtype=") >= 0)
                {
                    subtype = str.Substring(8, str.Length - 8);
                    continue;
                }
                if (str.IndexOf("bizid=") >= 0)
                {
                    bizid = str.Substring(6, str.Length - 6);
                    continue;
                }
                if (str.IndexOf("userid=") >= 0)
                {
                    userid = str.Substring(7, str.Length - 7);
                    continue;
                }
                if (str.IndexOf("userrole=") >= 0)
                {
                    userrole = str.Substring(9, str.Length - 9);
                    continue;
                }
                if (str.IndexOf("optime=") >= 0)
                {
                    optime = str.Substring(7, str.Length - 7);
                    continue;
                }
                if (str.IndexOf("isadminoff=") >= 0)
                {
                    isAdminOff = str.Substring(11, str.Length - 11);
                    continue;
                }
            }

            //during validation process.
            if (String.IsNullOrEmpty(bizid))
            {
                Global.Log.Error("CheckAutoExitCurrentAccoutMessage: no client type (bizid=)");
                return true;
            }

            if (bizid.IndexOf("ios") >= 0 || bizid.IndexOf("android") >= 0)
                return true;

            if (String.IsNullOrEmpty(userid))
            {
                Global.Log.Error("CheckAutoExitCurrentAccoutMessage: no user account (userid=)");
                return true;
            }

            if (userid != ConfigManager.CurrentUserName)
                return true;  

            if (String.IsNullOrEmpty(optime))
            {
                Global.Log.Error("CheckAutoExitCurrentAccoutMessage: no operate time (optime=)");
                return true;
            }

            if (UtilityHelper.DateCompare(optime, Ywstaffroles.Call.LoginTime) == false)
            {
                Global.Log.Error("CheckAutoExitCurrentAccoutMessage: login time before stamp time, optime= " + optime);
                return true;
            }

            Global.LoginPage.CloseSelfIfLoginAnother(bizid, isAdminOff);

            return true;
        }
        #endregion

        #region core handler

        private AutoResetEvent autoEventHandle = new AutoResetEvent(false);
        private int intervalClean = 30;
        private object msgSyncObj = new object();

        private string msg900 = "900";
        private string msg901 = "901";

        private static Queue<MessageEventArgs> messageQueue = new Queue<MessageEventArgs>();
        private static List<MSG> messageIdList = new List<MSG>();

        public MyMessageHandler()
        {
          
        }

        private async Task<bool> MessageQueueInit()
        {
            try
            {
                cleanTimer = new DispatcherTimer();

                cleanTimer.Interval = TimeSpan.FromSeconds(intervalClean);
                cleanTimer.Tick += CleanTimerTick;
                cleanTimer.Start();

                if (Global.XMPPClient != null)
                    Global.XMPPClient.OnReceiveMessageEvent += new OnReceiveMessageEventHandler(OnReceiveMessage);

                Task.Factory.StartNew(() => { StartMonitor(); });
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());
                return false;
            }
            return true;
        }

        private async Task<bool> MessageQueueUinit()
        {
            try
            {
                messageQueue.Clear();
            }
            catch (Exception ex)
            {
                Global.Log.Error("uninit message handle failed,the reason is:" + ex.Message.ToString());
                return false;
            }
            return true;
        }

        private async Task MessageQueueDealing()
        {
            try
            {
                while (true)
                {
                    MessageEventArgs e = null;
                    lock (msgSyncObj)
                    {
                        if (messageQueue.Count > 0)
                        {
                            messageQueue.OrderBy<MessageEventArgs, string>( p => p.sendtime);
                            e = messageQueue.Dequeue();
                        }
                    }
                    if (e != null)
                    {
                        await HandlerMessage(e);
                    }

                    if (messageQueue.Count > 0)
                        continue;

                    autoEventHandle.WaitOne();
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());
            }
        }

        private async Task<bool> HandlerMessage(MessageEventArgs e)
        {
            if (IsMessageHandledBefore(e.id) == true)
            {
                //发送ack回执
                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                if (e.msgsource.Equals("1"))
                {
                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                }
                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                Global.Log.Info("gdd !!!!! adf message mgs id: " + e.id + " is handled over 10 minutes ago");
                return true;
            }

            List<string> msgTypeList = new List<string> { "3", "6", "7", "8", "11", "12", "13", "14", 
                "15", "16", "17", "18", "19", "20", "21", "22", "23", "24", "25",
                "42", "43", "44", "45", "700", "701", "702", "703", "704", "705", "706", "707",
                "708", "709", "710", "711", "712", "713", "714", "715", "716", "717", "718",
                "719", "720", "721", "722", "723", "724", "725", "726", "727","728","729","730","731","732"};
            List<string> shortMsgTypeList = new List<string> { "128", "129", "130", "131", "132",
                "133", "134", "135", "136", "137", "138", "139", "140", "141", "142", "143", "144",
                "145", "146", "147", "148", "149", "150", "151", "152", "153"};



            if (msgTypeList.Contains(e.msgtype.ToString()))
            {
                await HandlerCircleMessage(e);
            }
            else if (e.msgtype == 110 && !string.IsNullOrEmpty(e.subject) && e.subject == msg900)//员工当前登录ID被挤号
            {
                Utility.CallFSClientException("System", "MyMessageHandler HandlerMessage", e.content);

                if (Global.LoginPage != null)
                    Global.LoginPage.CloseSelfIfLoginAnother(UtilityNormal.GetDeviceInfo(), msg901);

                PagesControlHelper.XmppClose();
                PagesControlHelper.CloseRedbagWin();

                MessageBox.Show(msg900);
                return true;
            }
            else if (e.msgtype == 110 && !string.IsNullOrEmpty(e.subject) && e.subject == "5")//平台消息
            {
                await HandlerBusinessMessage(e);
            }
            else if (e.msgtype == 110 && !string.IsNullOrEmpty(e.subject) && e.subject == "995")//自动请求显示当前窗体
            {
                approve(e);
            }
            else if (e.msgtype == 110 && !string.IsNullOrEmpty(e.subject) && e.subject == "996")//处理聊天通知
            {
                statu(e);
            }
            else if (e.msgtype == 110 && !string.IsNullOrEmpty(e.subject) && e.subject == "998")//处理监听
            {
                seq(e);
            }
            else if (e.msgtype == 110 && !string.IsNullOrEmpty(e.subject) && e.subject == "993")//回执
            {
                ack(e);
            }
            else if (e.msgtype == 110 && !string.IsNullOrEmpty(e.subject) && (e.subject == "10001" || e.subject == "10002"))//收到检查更新消息，触发检查更新功能
            {
                clientUpdate(e);
            }
            else if (e.msgtype == 0)
            {
                XMLNode _itembody;
                XMLNode _itemto;
                for (int index = 0; index <= 2; index += 1)
                {
                    XMLNode _itempacket;
                    switch (index)
                    {
                        case 0:
                            if ((e.chatsession.messagenode != null))
                            {
                                _itempacket = e.chatsession.messagenode;
                                if (((_itempacket.name == "message")
                                            && ((XMLNode)_itempacket.GetAttributeNode("type") != null)))
                                {
                                    if ((((XMLNode)_itempacket.GetAttributeNode("type")).value == "chat"))
                                    {
                                        _itembody = _itempacket.SelectSingleNode("content");
                                        if (NMsgHelper.CheckXmlMessageDataIsValid(_itembody.value))
                                        {

                                            await HandlerSingleMessage(_itembody.value);

                                            //发送ack回执
                                            XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                            if (e.msgsource.Equals("1"))
                                            {
                                                PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                            }
                                            XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                                        }
                                        else
                                        {
                                            await SingleShortWorkflowHandleByType(_itembody.value);
                                        }
                                        continue;
                                    }
                                }
                            }
                            break;
                        case 1:
                            if ((e.groupchat.offmessagenode != null))
                            {
                                for (int _itemindex = 0; (_itemindex < e.groupchat.offmessagenode.childnodes.Count); _itemindex += 1)
                                {
                                    _itempacket = ((XMLNode)e.groupchat.offmessagenode.childnodes[_itemindex]);
                                    if ((_itempacket.name != "#text"))
                                    {
                                        //获取to(type为0代理消息中to为email)
                                        _itemto = _itempacket.SelectSingleNode("to");
                                        string[] len = _itemto.value.Split('@');
                                        _itembody = _itempacket.SelectSingleNode("content");
                                        if (NMsgHelper.CheckXmlMessageDataIsValid(_itembody.value))
                                        {
                                            if (NMsgHelper.CheckIsSendToMe(len[0]))
                                            {
                                                await HandlerSingleMessage(_itembody.value);
                                                //发送ack回执
                                                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                                if (e.msgsource.Equals("1"))
                                                {
                                                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                                }
                                                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                                            }
                                        }
                                        else
                                        {
                                            await SingleShortWorkflowHandleByType(_itembody.value);
                                        }
                                    }
                                }
                                continue;
                            }
                            break;
                        case 2:
                            if ((e.chatsession.offmessagenode != null))
                            {
                                for (int _itemindex = 0; (_itemindex < e.chatsession.offmessagenode.childnodes.Count); _itemindex += 1)
                                {
                                    _itempacket = ((XMLNode)e.chatsession.offmessagenode.childnodes[_itemindex]);
                                    if ((_itempacket.name != "#text"))
                                    {
                                        //获取to(type为0代理消息中to为email)
                                        _itemto = _itempacket.SelectSingleNode("to");
                                        string[] len = _itemto.value.Split('@');
                                        _itembody = _itempacket.SelectSingleNode("content");
                                        if (NMsgHelper.CheckXmlMessageDataIsValid(_itembody.value))
                                        {
                                            if (NMsgHelper.CheckIsSendToMe(len[0]))
                                            {
                                                await HandlerSingleMessage(_itembody.value);
                                                //发送ack回执
                                                XmlMessageHelper.SendXmlMessageAckNotify(e.to, e.from, e.id);
                                                if (e.msgsource.Equals("1"))
                                                {
                                                    PushMessageSendHelper.SendMessageHasReadStateNotify(e.id);
                                                }
                                                XmlMessageHelper.SetMessgeReadState(e.sid, e.id);
                                            }
                                        }
                                        else
                                        {
                                            await SingleShortWorkflowHandleByType(_itembody.value);
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            else if (shortMsgTypeList.Contains(e.msgtype.ToString()))
            {
                await HandlerShortProcessMessage(e);
            }
            return true;
        }

        private async Task<bool> DealChatRoomMessage(string msg, string account)
        {
            //三种消息：message  creada   tenemp
            if (msg.IndexOf("message") == 0)
            {
                //1. 历史消息
                ChatRoom chatRoom = ChatRoom.ConverToChatRoom(account);
                if (PagesHelper.ExpGroupChatContentView != null && PagesHelper.ExpGroupChatContentView.CurrentChatRoom != null)
                {
                    if (PagesHelper.ExpGroupChatContentView.CurrentChatRoom.sid.Equals(chatRoom.sid))
                    {
                        PagesHelper.ExpGroupChatContentView.InsertGroupChatMessage(msg, chatRoom.sid);
                    }
                }
                if (PagesHelper.ExpGroupChatContentView != null && PagesHelper.ExpGroupChatContentView.IsVisible)
                {
                        await Task.Delay(2);
                        PagesHelper.ExpGroupChatListView.RefreshChatRoomByChatRoomTag(chatRoom.tag);
                }
                else
                {
                    //判断是不是空消息
                    string[] messages = msg.Split(new string[] { "}" }, StringSplitOptions.RemoveEmptyEntries); ;
                    if (!string.IsNullOrEmpty(messages[0]))
                    {
                        ChatRoomChatMessage chatRoomChatMessage = new ChatRoomChatMessage(messages[0], 0);
                        if (chatRoomChatMessage.CanDisplay())
                        {
                            Global.MainWindow.TaskBarFlash();
                            PagesHelper.ExpGroupChatListView.RefreshChatRoomOnUnRead(chatRoom.tag);
                        }
                    }
                }
                //2. 记录聊天消息
                Global.Log.Info(account + "----" + msg);
                ChatMessageHelper.WriteLevelDB(account, msg);
            }
            else if (msg.IndexOf("creada") == 0)//creada eyJjaGF0cm9vbV9pZCI6NDU1ODc1Nn0=
            {
                string chatroomid = msg.Substring(10, msg.Length - 10);
                string chatroomidstr = StringEncodeDecodeBase64.DecodeToString(chatroomid);
                string[] chatroomids = chatroomidstr.Split(new string[] { ":", "}" }, StringSplitOptions.RemoveEmptyEntries);

                ChatRoom chat = UtilityNormal.GetChatRoomById(chatroomids[1]);
                if (chat != null)
                {
                    await Task.Delay(2);
                        PagesHelper.ExpGroupChatListView.AddChatRoomAndRefresh(chat);
                }
            }
            else if (msg.IndexOf("tenemp") == 0)//tenemp eyJjaGF0cm9vbV9pZCI6NDU1ODUyMH0=
            {
                string chatroomid = msg.Substring(6, msg.Length - 6);
                string chatroomidstr = StringEncodeDecodeBase64.DecodeToString(chatroomid);
                string[] chatroomids = chatroomidstr.Split(new string[] { ":", "}" }, StringSplitOptions.RemoveEmptyEntries);

                ChatRoom chat = UtilityNormal.GetChatRoomById(chatroomids[1]);
                if (chat != null)
                {
                    await Task.Delay(2);
                        PagesHelper.ExpGroupChatListView.AddChatRoomAndRefresh(chat);
                }
            }
            else if (msg == "TeamDelete")
            {
                //parse
                Tiny.Xml.Document document = new Tiny.Xml.Document(msg);
                Tiny.Xml.Element root = document["body"];

                Tiny.Xml.Element content = root["tenantId"];
                if (content == null)
                    return false;

                string tenantId = content.InnerText;
                if (tenantId == Ywstaffroles.Call.TenantAccount)
                {
                    //delete all tables
                    SqlliteHelper.DeleteTableAll();

                    //clear all list
                    PagesHelper.ExpChatListView.ClearListView();
                    PagesHelper.ExpGroupChatListView.ClearListView();
                }
            }
            return true;
        }

        private void ReportEventChanged(QuestionEventArgs e)
        {
            if (MessageNotifyEvent != null)
                MessageNotifyEvent(this, e);
        }
       
        #endregion

    }

}
