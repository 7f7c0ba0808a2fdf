/*
 * Recognises the application's extension notices and filters short-workflow updates for the
 * signed-in user, then hands each kind to the window, event or login page that acts on it.
 * Extension notices are single strings that start with a fixed marker and carry "|||"-separated
 * key=value segments. Each Check method returns false when the text is not its kind, so the caller
 * can try another check. It returns true once it has claimed the text, even if the text is
 * malformed or ignored for this user or role. Incoming messages wait in a static queue guarded by
 * msgSyncObj. A worker drains that queue and sleeps on autoEventHandle when it is empty, and
 * MessageQueueInit must run first to start the timer, subscribe to the XMPP client and launch the
 * monitor.
 */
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

        /// <summary>
        /// Returns true when a short-workflow notification should be processed for the current user
        /// and false when it should be dropped. Read messages and messages for which
        /// DateCompare(sendtime, LoginTime) is false are dropped first. Then op_type picks the
        /// rule: for example, "1" with QuestionSid equal to CurrentUserName passes, while "2" with
        /// QuestionOperator equal to CurrentUserName is dropped. Unknown op_type values pass.
        /// </summary>
        private bool CheckShortWorkflowByType(MessageEventArgs e, MessageCenterRecord record, int state, string op_type, string copyto, string backid, string fromuserid)
        {
            if (e.hasRead == true)
                return false;
            if (UtilityHelper.DateCompare(e.sendtime, Ywstaffroles.Call.LoginTime) == false)
                return false;
            // Each rule below either returns false or breaks to the final return true, so a case
            // only needs to spell out its reasons for rejecting.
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
                // Op types 3 and 4 have no owner check and pass whenever the read and time checks
                // above passed.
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
                // A transfer is accepted only when backid names the current user; an empty backid
                // is rejected.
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
                case "7":       //关闭（stype: 1 客户版, 2 专家版）
                    {
                        // For a private account, the close is ignored when the current user asked
                        // the question or is its operator. For a group account, the current user
                        // must also appear in copyto. Any other account type skips both checks.
                        if (record.AccountType == (int)AccountType.Private)
                        {
                            if (String.IsNullOrEmpty(record.QuestionSid) == true || record.QuestionSid == ConfigManager.CurrentUserName)
                                return false;
                            if (String.IsNullOrEmpty(record.QuestionOperator) == false && record.QuestionOperator == ConfigManager.CurrentUserName)
                                return false;
                        }
                        else if (record.AccountType == (int)AccountType.Group)
                        {
                            if (String.IsNullOrEmpty(record.QuestionSid) == true || record.QuestionSid == ConfigManager.CurrentUserName)
                                return false;
                            // IndexOf is a plain substring match, so a user name "ab" is found in
                            // a copyto of "xabc,y".
                            if (String.IsNullOrEmpty(copyto) == true || copyto.IndexOf(ConfigManager.CurrentUserName) < 0)
                                return false;
                        }

                        // Only a close that passes its checks changes the caller's record: it is
                        // marked read and QuestionState is set to 1 before true is returned.
                        record.Questionread = true;
                        record.QuestionState = 1;
                        break;
                    }
                case "9":       //判题
                    {
                        // The ruling notice is accepted only when the sender id equals the current
                        // user; an empty fromuserid is rejected.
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

        /// <summary>
        /// Records a short-workflow message and reflects it in the UI. It first marks the message
        /// as sent in the open conversation view and saves it through MessageHelper. The remaining
        /// UI steps run only while the conversation view exists.
        /// </summary>
        private void ShortWorflowProcess(MessageEventArgs e, string account, string saveAccount, MessageCenterRecord record, MessageData data)
        {
            if (PagesHelper.ExpShortWorkflowContentView != null)
            {
                PagesHelper.ExpShortWorkflowContentView.UpdateSendStatus(account, e.id, MessageData.SendStatus.HasSended, data.StatusDescribe, e.sendtime);
            }

            //1. 插入（更新，忽略）快捷工单消息中心
            MessageHelper.MessageInsertToDB(account, record, data, e);

            //2. 消息会话核查窗口打开
            if (PagesHelper.ExpShortWorkflowContentView != null)    //session panel is existed
            {
                //2.1 当前会话记录窗口是打开的
                string currentAccount = PagesHelper.ExpShortWorkflowContentView.CurrentAccount;
                // The message is shown live either when it belongs to the open conversation, or
                // when it was addressed to that conversation and saved under the current user's
                // own account.
                if (saveAccount == currentAccount || (e.to == currentAccount && saveAccount == ConfigManager.CurrentUserName))
                {
                    PagesHelper.ExpShortWorkflowContentView.InsertMessage(data, false, -1, true);

                }

                //2.3 更新建档记录表项状态
                if (PagesHelper.ExpShortWorkflowItemsView.IsRecordInListbyAccount(account) == true)
                {
                    // The taskbar flashes whenever the account has an entry in the record list,
                    // whether or not that conversation is open.
                    Global.MainWindow.TaskBarFlash();
                }

                //2.2 消息未读（当前会话记录窗口下 && 不是当前会话记录）
                if (saveAccount != PagesHelper.ExpShortWorkflowContentView.CurrentAccount && e.hasRead == false)
                {
                    // The unread count goes up by one only for conversations other than the open
                    // one, and only for unread messages.
                    PagesHelper.ExpShortWorkflowItemsView.UpdateMessageRecordUnRead(saveAccount, 1);
                }


            }
        }

        #endregion

        #region RedBag

        /// <summary>
        /// Handles red-packet notices, which need type=1001 and subtype=10 and a red-bag setting
        /// other than "0". After that first check the text counts as handled, so it returns true
        /// even when it has too few segments or the role cannot receive gifts.
        /// </summary>
        private bool CheckRedbagMessage(string msg)
        {
            if (msg.IndexOf("m1_extend_msg@@@cymera-quadatec@@@v1.0") < 0 || msg.IndexOf("type=1001") < 0 || msg.IndexOf("subtype=10") < 0 || ConfigManager.RedBagConfigName.Equals("0"))
                return false;

            Global.Log.Info("CheckRedbagMessage: Redbag Message.");
            // Splitting on "|||" must leave at least two segments; a text that is only the marker
            // stops here.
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
                    // The fixed offsets equal the key lengths, so the key is assumed to start its
                    // segment: "bizid=pc-S21M101".Substring(6) gives "pc-S21M101".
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

            // Only text and moneyType are passed to the window, and only when the role's HasGift
            // flag is "1".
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

        /// <summary>
        /// Handles forced update notices with type=1004 and subtype=3. An optype=rollback segment
        /// raises ForceUpdateEvent with null arguments, and any other optype raises it with an
        /// EventArgs instance. The argument is the only difference between the two paths, and the
        /// method returns true even when nobody has subscribed.
        /// </summary>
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

        /// <summary>
        /// Handles invitation-audit notices with type=1006 and subtype=4, whose segment layout is
        /// shown below. Once matched, the text counts as handled even if it is malformed or the
        /// role lacks the review right.
        /// </summary>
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

            if (Ywstaffroles.Call.HasReviewStaffRight)
            {
                // InviteAuditTag is set to true before the window opens and is never cleared here.
                if (ConfigManager.InviteAuditTag == false)
                {
                    ConfigManager.InviteAuditTag = true;
                }

                // The whole segment array is parsed into an InviteAuditInfo, which the main window
                // displays.
                Global.MainWindow.ShowInviteAuditWin(ReadInviteAuditInfo(messages));
            }
            else
            {
                Global.Log.Info("CheckRedbagMessage: Current role don't support redbag.");
            }

            return true;
        }

        /// <summary>
        /// 邀请入驻审核消息的各段（key=value）读入审核信息
        /// </summary>
        private static InviteAuditInfo ReadInviteAuditInfo(string[] messages)
        {
            // Every field starts as an empty string, so a missing key leaves an empty value in the
            // result instead of null.
            string inviteAuditId = string.Empty;
            string bizid = string.Empty;
            string groupId = string.Empty;
            string projectIid = string.Empty;
            string projectName = string.Empty;
            string projectManager = string.Empty;
            string projectManagerName = string.Empty;
            string inviterName = string.Empty;
            string inviterPhone = string.Empty;

            // The checks run in order and continue after the first key that matches, so each
            // segment fills at most one field.
            foreach (var str in messages)
            {
                //目前没用到的字段没赋值：
                //userid=(消息发送者（项目经理）的异网帐号)
                //tenant_id=(消息发送者（项目经理）的企业帐号)

                if (str.IndexOf("audit_id=") >= 0)
                {
                    // A fixed offset equal to the key length means "audit_id=77" gives "77".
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
                // A segment named project_manager_name also contains "manager_name=", so it lands
                // here; taking the text after the first "=" gives the value however long the
                // prefix is.
                if (str.IndexOf("manager_name=") >= 0)
                {
                    projectManagerName = str.Substring(str.IndexOf("=") + 1);
                    continue;
                }
                // The manager's phone goes into ProjectManager, while the name goes into
                // ProjectManagerName.
                if (str.IndexOf("manager_phone=") >= 0)
                {
                    projectManager = str.Substring(str.IndexOf("=") + 1);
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

            // Seven parsed values are copied into the result.
            InviteAuditInfo info = new InviteAuditInfo();
            info.InviteAuditId = inviteAuditId;
            info.ProjectId = projectIid;
            info.ProjectName = projectName;
            info.ProjectManagerName = projectManagerName;
            info.ProjectManager = projectManager;
            info.InvitorPhone = inviterPhone;
            info.InvitorName = inviterName;
            return info;
        }

        #region CS_Extends.Notify

        /// <summary>
        /// 检查尖端问答更新，悬赏，专业组分派回复，问题公告(services: chat_question_update, chat_question_reward, chat_question_assign, chat_question_public)
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool CheckQuestionNotiyMessage(string msg)
        {
            // The subtype test uses IndexOf, so a text with subtype=12 passes here because it
            // contains "subtype=1". It then matches none of the exact branches below and returns
            // true without raising an event.
            if (msg.IndexOf("m1_extend_msg@@@cymera-quadatec@@@v1.0") < 0 || msg.IndexOf("type=1005") < 0 ||
                (msg.IndexOf("subtype=1") < 0 && msg.IndexOf("subtype=2") < 0 && msg.IndexOf("subtype=3") < 0 && msg.IndexOf("subtype=4") < 0))
                return false;

            string subType = string.Empty;
            string showMsg = string.Empty;

            // Unlike the other handlers, there is no minimum segment count here; a text without a
            // msg= segment raises its event with an empty description.
            string[] messages = msg.Split(new string[] { "|||" }, StringSplitOptions.None);

            foreach (var str in messages)
            {
                if (str.IndexOf("subtype=") >= 0)
                {
                    // The whole segment, such as "subtype=3", is kept and later compared exactly,
                    // not just the digits.
                    subType = str;
                    continue;
                }
                if (str.IndexOf("msg=") >= 0)
                {
                    // "msg=hello".Substring(4) gives "hello", assuming the key starts the segment.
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

                // Assignment to the profession group is reported only when TSubjectConfigName is
                // "1", and the bulletin below only when BulletinConfigName is "1". Otherwise the
                // text is still reported as handled.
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
            // Logs out this client when another login forces it off. It requires type=1004 and
            // subtype=1. Every failed check after that still returns true, so the message is
            // consumed without logging out.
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

            // Notices whose bizid names an iOS or Android client are ignored on this client.
            if (bizid.IndexOf("ios") >= 0 || bizid.IndexOf("android") >= 0)
                return true;

            if (String.IsNullOrEmpty(userid))
            {
                Global.Log.Error("CheckAutoExitCurrentAccoutMessage: no user account (userid=)");
                return true;
            }

            // The notice applies only when userid equals the signed-in user name; notices for
            // other accounts are silently swallowed.
            if (userid != ConfigManager.CurrentUserName)
                return true;  

            if (String.IsNullOrEmpty(optime))
            {
                Global.Log.Error("CheckAutoExitCurrentAccoutMessage: no operate time (optime=)");
                return true;
            }

            // When DateCompare of optime against the login time is false, the notice is treated as
            // too old for this login and is not acted on.
            if (UtilityHelper.DateCompare(optime, Ywstaffroles.Call.LoginTime) == false)
            {
                Global.Log.Error("CheckAutoExitCurrentAccoutMessage: login time before stamp time, optime= " + optime);
                return true;
            }

            // bizid and the optional isadminoff value are both passed on, so the login page
            // receives the other client's type and the admin flag.
            Global.LoginPage.CloseSelfIfLoginAnother(bizid, isAdminOff);

            return true;
        }
        #endregion

        #region core handler

        /// <summary>
        /// Starts unsignalled. After releasing one waiting thread it resets itself, so each Set
        /// wakes the queue worker once.
        /// </summary>
        private AutoResetEvent autoEventHandle = new AutoResetEvent(false);
        /// <summary>
        /// Cleanup timer period in seconds, read when MessageQueueInit builds the timer.
        /// </summary>
        private int intervalClean = 30;
        /// <summary>
        /// The lock every dequeue of messageQueue takes.
        /// </summary>
        private object msgSyncObj = new object();

        private string msg900 = "900";
        private string msg901 = "901";

        /// <summary>
        /// Static, so the queue is shared by every MyMessageHandler instance.
        /// </summary>
        private static Queue<MessageEventArgs> messageQueue = new Queue<MessageEventArgs>();
        /// <summary>
        /// Also static and shared by all instances.
        /// </summary>
        private static List<MSG> messageIdList = new List<MSG>();

        /// <summary>
        /// Does no setup; the timer, the XMPP subscription and the monitor start only when
        /// MessageQueueInit runs.
        /// </summary>
        public MyMessageHandler()
        {
          
        }

        /// <summary>
        /// Starts the cleanup timer, subscribes OnReceiveMessage when an XMPP client exists, and
        /// starts StartMonitor on the thread pool without awaiting it. It returns false only if one
        /// of these setup calls throws. Exceptions raised later inside the started task are outside
        /// this try.
        /// </summary>
        private async Task<bool> MessageQueueInit()
        {
            try
            {
                // A DispatcherTimer raises Tick on the dispatcher of the thread that created it.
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

        /// <summary>
        /// Empties the shared queue and returns false only if Clear throws.
        /// </summary>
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

        /// <summary>
        /// The worker loop takes one message at a time under msgSyncObj and awaits
        /// ChatMessageCallback outside the lock, so slow handling does not block other queue users.
        /// It keeps going while messages remain. When the queue is empty it blocks on
        /// autoEventHandle until the event is signalled.
        /// </summary>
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
                        await ChatMessageCallback(e);
                    }

                    if (messageQueue.Count > 0)
                        continue;

                    // WaitOne blocks the thread running the loop, so this method should not run on
                    // the UI thread.
                    autoEventHandle.WaitOne();
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());
            }
        }



        /// <summary>
        /// Raises MessageNotifyEvent synchronously on the calling thread, and only when at least
        /// one handler is attached.
        /// </summary>
        private void ReportEventChanged(QuestionEventArgs e)
        {
            if (MessageNotifyEvent != null)
                MessageNotifyEvent(this, e);
        }
       
        #endregion

    }

}
