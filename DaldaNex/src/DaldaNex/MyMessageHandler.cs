/*
 * Takes incoming XMPP messages, drops any whose id has already been seen, queues the rest, and
 * lets a background loop hand each one to ChatMessageCallback. Init wires the client event,
 * creates the wake-up signal, loads the address books, runs an id cleanup at once and then hourly,
 * and starts the monitor loop; Uninit unsubscribes, stops the timer and empties the queue. The id
 * list and the queue are shared by the receive handler, the cleanup timer and the monitor loop,
 * and each touches them under msgSyncObj. Init must run before any message arrives, because the
 * receive handler signals the event that Init creates. The remaining helpers split account
 * strings, classify file messages and decide whether a work-order operation concerns the current
 * user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Runtime.Serialization.Formatters.Binary;
using DaldaNex.Helper;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using DaldaNex.BaseClass;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static DaldaNex.XMPPClinet;

namespace DaldaNex
{
    public partial class MyMessageHandler
    {
        //消息时间超时退出
        private System.Windows.Threading.DispatcherTimer cleanTimer;
        /// <summary>
        /// Guards Init so a second call returns true without subscribing a second time or starting
        /// a second monitor loop; only Uninit clears it.
        /// </summary>
        private bool isInited = false;
        public EventHandler ForceUpdateEvent;

        /// <summary>
        /// These are public delegate fields, not events, so any holder can replace or invoke them
        /// directly.
        /// </summary>
        public DataModel.OnReciveRequirtmentCircleSystemMessageHandle RequirementCircleSystemMessageEvent;
        public DataModel.OnReciveProjectCircleSystemMessageHandle ProjectCircleSystemMessageEvent;
        public DataModel.OnReciveCircleChatMsgHandle RequirmentCircleChatMsgEvent;
        public DataModel.OnReciveCircleChatMsgHandle ProjectCircleChatMessageEvent;
        public DataModel.OnCircleAddMemberMessageHandle RCircleAddMemberEvent;
        public DataModel.OnCircleAddMemberMessageHandle ProjectCircleAddMemberEvent;
        public DataModel.OnRequirtmentCircleSystemNotify RequirmentMessageNotifyEvent;
        public DataModel.OnProjectCircleSystemNotify ProjectMessageNotifyEvent;

        public DataModel.OnReciveBusinessSystemMessageHandle AskBusinessSystemMessageEvent;
        public DataModel.OnReciveBusinessChatMsgHandle AskBusinessChatMessageEvent;
        public DataModel.OnBusinessAddMemberMessageHandle AskBusinessAddMemberEvent;

        public DataModel.OnReciveBusinessSystemMessageHandle ExpBusinessSystemMessageEvent;
        public DataModel.OnReciveBusinessChatMsgHandle ExpBusinessChatMessageEvent;
        public DataModel.OnBusinessAddMemberMessageHandle ExpBusinessAddMemberEvent;

        public EventHandler<QuestionEventArgs> MessageNotifyEvent;
        
        /// <summary>
        /// The method has no await, so every step below runs synchronously on the caller's thread
        /// before the returned task completes with true.
        /// </summary>
        public async Task<bool> Init()
        {
            //窗口加载和登录时都会调用，Uninit 之后才再次启动
            if (isInited)
                return true;
            // Set before any setup work, so a call that re-enters during setup returns at once.
            isInited = true;
            //添加事件绑定
            Global.XMPPClient.OnReceiveMessageEvent += OnReceiveMessage;

            // Starts unsignaled. OnReceiveMessage sets it and StartMonitor waits on it. An
            // AutoResetEvent releases one waiter and then resets, so several Sets before a wait
            // count as one wake-up. That is why the monitor drains the whole queue on each wake.
            autoEventHandle = new AutoResetEvent(false);

            Global.Log.Info("***获取角色专家、热线、公司、用户等人员信息***");
            // The address books are loaded before the monitor starts, so names can be looked up
            // while messages are handled.
            AddressbookManager.Call.InitializeHotlineAddressBook();
            AddressbookManager.Call.InitializeExpertAddressBook();
            AddressbookManager.Call.InitializeYwstaffrolesAddressBook();
            AddressbookManager.Call.InitializeOrganizationsAddressBook();
            AddressbookManager.Call.InitializeUserAddressBook();

            //启动信令清理任务
            Global.Log.Info("***启动信令清理任务***");
            // Runs one cleanup pass at once instead of waiting an hour for the first tick.
            CleanTimerTick(null, null);
            // A DispatcherTimer raises Tick on the dispatcher of the thread that creates it, so
            // cleanup passes run on the thread that called Init.
            cleanTimer = new System.Windows.Threading.DispatcherTimer();
            cleanTimer.Tick += new EventHandler(CleanTimerTick);
            // Cleanup runs every 60 minutes. An id therefore stays in the list for at least
            // intervalClean seconds and, after that, up to one more interval.
            cleanTimer.Interval = TimeSpan.FromMinutes(60);
            cleanTimer.IsEnabled = true;

            Global.Log.Info("***启动处理消息任务***");
            //处理所有消息事件
            _ = Task.Run(() => StartMonitor());

            Global.Log.Info("***处理消息任务启动成功***");
            return true;
        }

        /// <summary>
        /// Undoes Init so a later Init can run its full setup again.
        /// </summary>
        public async Task<bool> Uninit()
        {
            // Unsubscribes first, so no new message is queued while the queue below is being
            // emptied.
            Global.XMPPClient.OnReceiveMessageEvent -= OnReceiveMessage;
            isInited = false;

            //停止清理
            cleanTimer?.Stop();

            //信令队列清理
            Global.Log.Info("***清理信令队列***");
            // Drops the queued messages without processing them. messageIdList is left as it is,
            // so those ids still count as duplicates until a cleanup pass removes them.
            if (messageQueue != null)
            {
                while (messageQueue.Count > 0)
                {
                    messageQueue.Dequeue();
                }
            }
            return true;
        }

        /// <summary>
        /// Removes entries from messageIdList whose receive time lies intervalClean seconds or more
        /// in the past. For example, an id stored at 10:00 and checked at 11:30 is 5400 seconds
        /// old, and it is removed when intervalClean is 5400 or less.
        /// </summary>
        private void CleanTimerTick(object sender, EventArgs e)
        {
            DateTime currentTime = DateTime.Now;
            // Both times are turned into TimeSpans made from their tick counts, so they can be
            // subtracted.
            TimeSpan tsCurrentTime = new TimeSpan(currentTime.Ticks);
            lock (msgSyncObj)
            {
                for (int i = 0; i < messageIdList.Count; i++)
                {
                    // Duration() makes the difference positive, so an entry stamped after the
                    // current time is aged by its distance rather than its sign.
                    TimeSpan ts = tsCurrentTime.Subtract(new TimeSpan(messageIdList[i].time.Ticks)).Duration();
                    if (ts.TotalSeconds >= intervalClean)
                    {
                        messageIdList.Remove(messageIdList[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Runs for each message the XMPP client raises. It records the id and queues the message,
        /// unless that id is already in the list.
        /// </summary>
        private void OnReceiveMessage(object sender, MessageEventArgs e)
        {
            lock (msgSyncObj)
            {
                MSG msg = new MSG(e.id, DateTime.Now);
                // Linear scan by id. Duplicates are only caught while the id is still in the list,
                // that is, until the cleanup timer ages it out.
                if (!messageIdList.Exists(p => p.id == e.id))
                {
                    messageIdList.Add(msg);
                    messageQueue.Enqueue(e);
                }
                else
                {
                    // A duplicate is logged and dropped, and the monitor is not woken.
                    Global.Log.Info("忽略重复消息： ID = " + e.id);
                    return;
                }
            }
            // Signals outside the lock, so the monitor can take the lock at once when it wakes.
            this.autoEventHandle.Set();
        }

        /// <summary>
        /// Consumer loop that never exits. It sleeps until signaled, then dequeues messages one at
        /// a time under the lock until the queue is empty.
        /// </summary>
        public async Task StartMonitor()
        {
            MessageEventArgs e;
            while (true)
            {
                autoEventHandle.WaitOne();
                // Drains everything queued, because one signal can stand for several messages.
                while (messageQueue.Count > 0)
                {
                    lock (msgSyncObj)
                    {
                        // Checks the count again under the lock, because the outer check was made
                        // without it.
                        if (messageQueue.Count > 0)
                        {
                            e = messageQueue.Dequeue();
                            // The result of ChatMessageCallback is discarded and not awaited, so
                            // the loop dequeues the next message at once without waiting.
                            _ = ChatMessageCallback(e);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 分析处理account
        /// </summary>
        /// <param name="orgAccount"></param>
        /// <returns></returns>
        private List<string> ParserAccount(string orgAccount)
        {
            // Returns three parts: the text before '/', then the part after '/' split once more on
            // '_'. If SplitString returns the pieces between separators, "room/alice_2" gives
            // ["room", "alice", "2"]. Input without '/' comes back as [org, org, ""].
            string at01 = orgAccount;  //这个也可能出现在项目群后半部分，不可用用来对比
            string at02 = orgAccount;  //用于对比拆分
            string at03 = string.Empty;//用于对比拆分
            if (at01.IndexOf("/") >=0)
            {
                IList<string> at = UtilityHelper.SplitString(at01, '/');
                // With fewer than two '/' pieces, at01 and at02 keep the whole original string,
                // and the '_' split below runs on that.
                if (at.Count >= 2)
                {
                    at01 = at[0];
                    at02 = at[1];
                }
                at = UtilityHelper.SplitString(at02, '_');
                at02 = at.Count() > 0 ? at[0] : "";
                at03 = at.Count() > 1 ? at[1] : "";
            }
            return new List<string>() { at01, at02, at03 };
        }





        /// <summary>
        /// 处理文件消息
        /// </summary>
        /// <param name="e"></param>
        /// <param name="account"></param>
        /// <param name="data"></param>
        /// <param name="record"></param>
        /// <returns></returns>
        private bool HandleFileReceiveMessage(MessageEventArgs e, string account, MessageData data, MessageCenterRecord record)
        {
            // Only messages that contain the file-message marker are classified. Every other
            // message returns true and leaves data and record untouched.
            if (e.message.IndexOf("m1_file_msg@@@cymera-oncon@@@v1.0") >= 0)
            {
                // Matching is by substring, and the filetype checks run in order pic, call, video.
                // The first match decides the type.
                if (e.message.IndexOf("filetype=pic") >= 0)
                {
                    data.MessageType = MessageData.ClientMessageType.Picture;
                    record.LastMessage = "您收到一张图片";
                }
                else if(e.message.IndexOf("filetype=call") >= 0)
                {
                    data.MessageType = MessageData.ClientMessageType.Voice;
                    record.LastMessage = "您收到一条语音";

                    string[] c = new string[] { "|||" };
                    // Splits on the literal "|||". A voice message needs at least five parts.
                    // "a|||b|||c|||d" has four, so it is rejected.
                    string[] temps = e.message.Split(c, StringSplitOptions.None);
                    if (temps.Count()<=4)
                    {
                        Global.Log.Info("HandleFileReceieveMessage: parameters less, return.  " + account);
                        // The type and LastMessage have already been set above, so they stay
                        // changed even when this returns false.
                        return false;
                    }
                }
                else  if (e.message.IndexOf("filetype=video") >= 0)
                {
                    data.MessageType = MessageData.ClientMessageType.Video;
                    record.LastMessage = "您收到一条视频";

                    string[] c = new string[] { "|||" };
                    string[] temps = e.message.Split(c, StringSplitOptions.None);
                    if (temps.Count() <= 4)
                    {
                        return false;
                    }
                }
                else
                {
                    // A marked message with no recognized filetype returns false.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 多转发的情况要检查
        /// </summary>
        /// <param name="record"></param>
        /// <param name="data"></param>
        /// <param name="copyto"></param>
        /// <returns></returns>
        private bool CheckFindExpertCirculated(MessageCenterRecord record, MessageData data, string copyto)
        {
            // Builds the invitation text from the space-separated accounts in copyto, joined with
            // "、". For example, "u1 u2" gives "NameA、NameB" when those are the looked-up names.
            string circlulatedNames = string.Empty;
            string[] groups = copyto.Split(' ');
            for (int i = 0; i < groups.Length; i++)
            {
                string sname = AddressbookManager.Call.QueryPersonsNameSync(groups[i]);
                circlulatedNames = string.IsNullOrEmpty(circlulatedNames) ? sname : circlulatedNames + "、" + sname;
            }
            string operatorName = AddressbookManager.Call.QueryPersonsNameSync(record.QuestionOperator);
            record.LastMessage = operatorName + "邀请" + circlulatedNames + "沟通讨论";
            // The message text is rewritten before the checks below, so data and record carry the
            // invitation text even when the method returns false.
            data.MessageContent = record.LastMessage;

            // Returns true only when the record has a handler other than the current user and the
            // current user's name appears in copyto. Only then is the record marked read.
            if (string.IsNullOrEmpty(record.QuestionSid) ||
                record.QuestionSid == DaldaNex.Helper.ConfigManager.CurrentUserName)
            {
                return false;
            }
            if (string.IsNullOrEmpty(copyto) || copyto.IndexOf(DaldaNex.Helper.ConfigManager.CurrentUserName) < 0)
            {
                return false;
            }
            record.Questionread = true;
            return true;
        }

        
        /// <summary>
        /// 工单状态管理
        /// </summary>
        private Boolean CheckHandlerYwMessageOpType(string sendTime, MessageCenterRecord record, int state, string operateType, string copyto, string fromid)
        {
            // A message that DateCompare does not place against the login time is dropped, except
            // for type "11" (circulate), which is handled whatever its send time.
            if (!DaldaNex.Helper.UtilityHelper.DateCompare(sendTime, Ywstaffroles.Call.LoginTime) && !operateType.Equals("11"))
            {
                Global.Log.Info("CheckOperateType: 工单过时不处理 login time: " + Ywstaffroles.Call.LoginTime + " record sendtime: " + sendTime);
                return false;
            }
            // Each operation code below is matched as an exact string. Codes "2", "8" and "9" only
            // log and adjust state. They have no return of their own, so they fall through to the
            // final return true, as do unknown codes.
            if (operateType.Equals("1"))//转派变更处理人
            {
                // Reassignment concerns the current user as its operator, or as its handler when
                // the handler differs from the operator.
                if (record.QuestionOperator == DaldaNex.Helper.ConfigManager.CurrentUserName)//我是操作人
                {
                    Global.Log.Info("CheckOperateType: 转派(1) 状态(" + state + ") 处理人:" + record.QuestionSid+" 操作人:"+ record.QuestionOperator);
                    return true;
                }
                else if (!string.IsNullOrEmpty(record.QuestionSid) && DaldaNex.Helper.ConfigManager.CurrentUserName == record.QuestionSid && record.QuestionOperator != record.QuestionSid) //我是处理人但不是操作人
                {
                    Global.Log.Info("CheckOperateType: 转派处理(1) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return true;
                }
                Global.Log.Info("CheckOperateType: 转派忽略(1) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                return false;
            }
            if (operateType.Equals("2"))//标记已处理
            {
                Global.Log.Info("CheckOperateType: 标记处理(2) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
            }
            if (operateType.Equals("3"))//取单
            {
                Global.Log.Info("CheckOperateType: 取单处理(3) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                return true;
            }
            // Transfer is accepted only when the current user is the record's handler.
            if (operateType.Equals("4"))//转单变更工单处理人
            {
                if (!string.IsNullOrEmpty(record.QuestionSid) && DaldaNex.Helper.ConfigManager.CurrentUserName == record.QuestionSid)//我是工单处理人
                {
                    Global.Log.Info("CheckOperateType: 转单处理(4) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return true;
                }
                Global.Log.Info("CheckOperateType: 转单忽略(4) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                return false;
            }
            if (operateType.Equals("5"))//催单
            {
                if (!string.IsNullOrEmpty(record.QuestionSid) && record.QuestionSid == DaldaNex.Helper.ConfigManager.CurrentUserName)//我是工单处理人
                {
                    Global.Log.Info("CheckOperateType: 催单处理(5) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    // The record is flagged as hurried only when the current user handles it.
                    // Other users drop the message.
                    record.QuestionHurry = true;
                    return true;
                }
                Global.Log.Info("CheckOperateType: 催单忽略(5) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                return false;
            }
            if (operateType.Equals("6"))//办结变更状态（为已处理）
            {
                // Completion is shown to everyone except the handler, who returns false.
                if (DaldaNex.Helper.ConfigManager.CurrentUserName == record.QuestionSid)//我是问题处理人
                {
                    Global.Log.Info("CheckOperateType: 办结忽略(6) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return false;
                }
                Global.Log.Info("CheckOperateType: 办结处理(6) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                return true;
            }
            if (operateType.Equals("7"))//结案变更状态(待评价)
            {
                Global.Log.Info("CheckOperateType: 结案处理(7) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                return true;
            }
            if (operateType.Equals("8"))//重开（只有提问者才有操作权限）
            {
                // When the current user is not the handler, or there is no handler, the incoming
                // state is kept. When the current user is the handler, the state is forced to 1.
                if (string.IsNullOrEmpty(record.QuestionSid) || record.QuestionSid != DaldaNex.Helper.ConfigManager.CurrentUserName)//工单处理人
                {
                    record.QuestionState = state;
                }
                else
                {
                    record.QuestionState = 1;
                }
                Global.Log.Info("CheckOperateType: 重开处理(8) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
            }
            if (operateType.Equals("9"))//撤单
            {
                Global.Log.Info("CheckOperateType: 撤单处理(9) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
            }
            // Return-of-order: the operator accepts it with state unchanged. The handler accepts
            // it with state forced to 1. With no handler, the incoming state is stored and the
            // message is dropped. Anyone else drops it.
            if (operateType.Equals("10"))//退单
            {
                if (record.QuestionOperator == DaldaNex.Helper.ConfigManager.CurrentUserName)//我是操作人
                {
                    Global.Log.Info("CheckOperateType: 退单处理(10) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return true;
                } else if (!string.IsNullOrEmpty(record.QuestionSid) && record.QuestionSid == DaldaNex.Helper.ConfigManager.CurrentUserName) //我是处理人,退单到提问者
                {
                    Global.Log.Info("CheckOperateType: 退单处理(10) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    record.QuestionState = 1;
                    return true;
                }
                else if (string.IsNullOrEmpty(record.QuestionSid))  //2的情况退单到提问者（处理人外网为空）
                {
                    record.QuestionState = state;
                    Global.Log.Info("CheckOperateType: 退单到提问者忽略(10) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return false;
                }
                else //我不是协助人和处理人，又没有移交信息（由于群组消息发送cc给用户）
                {
                    Global.Log.Info("CheckOperateType: 退单到其他专家忽略(10) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return false;
                }
            }
            if (operateType.Equals("11"))//传阅
            {
                // Circulation is dropped when there is no operator or when the current user is the
                // operator. Otherwise it needs the current user's name inside copyto, and then it
                // marks the record read with state 1.
                if (string.IsNullOrEmpty(record.QuestionOperator) || record.QuestionOperator == DaldaNex.Helper.ConfigManager.CurrentUserName)//我是共有人
                {
                    Global.Log.Info("CheckOperateType: 传阅忽略(11) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return false;
                }
                else if (string.IsNullOrEmpty(copyto) || copyto.IndexOf(DaldaNex.Helper.ConfigManager.CurrentUserName) < 0)//我不在传阅人中
                {
                    Global.Log.Info("CheckOperateType: 传阅忽略(11) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return false;
                }
                else
                {
                    record.Questionread = true;
                    record.QuestionState = 1;
                    Global.Log.Info("CheckOperateType: 传阅处理(11) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return true;
                }
            }
            // With a handler present, this always returns true. State becomes 1 if the current
            // user is the handler; otherwise the incoming state is kept. With no handler, it
            // returns false.
            if (operateType.Equals("12"))//取单交接
            {
                if (!string.IsNullOrEmpty(record.QuestionSid) && record.QuestionSid == DaldaNex.Helper.ConfigManager.CurrentUserName)//交接取单
                {
                    record.QuestionState = 1;
                    Global.Log.Info("CheckOperateType: 交接取单处理(12) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return true;
                }
                else if (!string.IsNullOrEmpty(record.QuestionSid) && record.QuestionSid != DaldaNex.Helper.ConfigManager.CurrentUserName)//非交接取单
                {
                    record.QuestionState = state;
                    Global.Log.Info("CheckOperateType: 交接取单处理(12) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return true;
                }
                else
                {
                    Global.Log.Info("CheckOperateType: 交接取单忽略(12) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return false;
                }
            }
            // Accepted for the handler, with state 1, or for the operator, with the incoming
            // state. Anyone else drops it.
            if (operateType.Equals("13"))//交接转单
            {
                if (!string.IsNullOrEmpty(record.QuestionSid) && record.QuestionSid == DaldaNex.Helper.ConfigManager.CurrentUserName)//交接转单
                {
                    record.QuestionState = 1;
                    Global.Log.Info("CheckOperateType: 交接转单处理(13) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return true;
                }
                else if (!string.IsNullOrEmpty(record.QuestionOperator) && record.QuestionOperator == DaldaNex.Helper.ConfigManager.CurrentUserName)//非交接转单
                {
                    record.QuestionState = state;
                    Global.Log.Info("CheckOperateType: 交接转单处理(13) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return true;
                }
                else
                {
                    Global.Log.Info("CheckOperateType: 交接转单忽略(13) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                    return false;
                }
            }
            if (operateType.Equals("14"))//取回
            {
                // State is reset to 1 before the sender check, so the record changes even when the
                // message is dropped below.
                record.QuestionState = 1;
                // A blank sender or one equal to the current user shows the message. Any other
                // sender stores the record's current handler in SQLite and drops the message.
                if (string.IsNullOrEmpty(fromid.Trim()) || fromid.Trim() == DaldaNex.Helper.ConfigManager.CurrentUserName)//回错单群或者个人的都显示， 这里需要考虑个人状态修改以后的BUG
                {
                    Global.Log.Info("CheckOperateType: 取回处理(14) 状态(" + state + ") 处理人:" + record.QuestionSid+" FromId:"+ fromid);
                    return true;
                }
                Global.SQLiteClient.YwUpdateMessageCenterRecordSid(record.QuestionId, record.QuestionSid);
                Global.Log.Info("CheckOperateType: 取回忽略(14) 状态(" + state + ") 处理人:" + record.QuestionSid + " 操作人:" + record.QuestionOperator);
                return false;
            }
            //工单状态在这个地方还是可以处理
            Global.Log.Info("CheckOperateType: 无操作类型  状态(" + state + ")");
            // Reached by codes "2", "8" and "9", which are not returned earlier, and by any
            // unknown code. All of them return true.
            return true;
        }

        /// <summary>
        /// 插入聊天消息
        /// </summary>
        private void InsertChatMessage(string account, MessageData data, MessageCenterRecord record, XMPPClinet.MessageEventArgs e)
        {
            // Nothing is shown or stored for empty content, so an empty message neither flashes
            // the taskbar nor changes unread counts.
            if (string.IsNullOrEmpty(data.MessageContent))
            {
                Global.Log.Info("HandlerYwMessage: Message content is empty, end.");
                return;
            }
            // The order is: flash the taskbar, add the message to the open chat box, update the
            // unread count, then save the message to the database.
            Global.MainWindow.TaskBarFlash();
            DaldaNex.Helper.PagesHelper.InsertMessageToChatBox(account, data, e);
            DaldaNex.Helper.PagesHelper.UpdateRecordUnreadCount(account, data, e);
            MessageHelper.QuestionMessageInsertToDB(account, data, record, e);
        }

        /// <summary>
        /// 热线咨询
        /// </summary>
        private bool CheckYiWenMessageByRole(string user_phone, bool is_expert, string owner)
        {
            // The result equals is_expert != (owner == user_phone). An expert gets true for
            // records owned by someone else, and a non-expert gets true only for records they own.
            bool r = false;
            if (is_expert)
            {
                if (owner == user_phone)
                {
                    r = false;
                }
                else
                {
                    r = true;
                }
            }
            else
            {
                if (owner == user_phone)
                {
                    r = true;
                }
                else
                {
                    r = false;
                }
            }
            return r;
        }

        /// <summary>
        /// 问题、问答
        /// </summary>
        private bool CheckShortWorkflowByRole(MessageEventArgs e, string user_phone, bool is_expert, string owner)
        {
            // Same rule as CheckYiWenMessageByRole; the message argument e is not consulted. For
            // example, is_expert true with owner "A" and user_phone "B" gives true, and is_expert
            // false with the same values gives false.
            bool r = false;
            if (is_expert)
            { 
                if (owner == user_phone)
                {
                    r = false;
                }
                else
                {
                    r = true;
                }
            }
            else
            {
                if (owner == user_phone)
                {
                    r = true;
                }
                else
                {
                    r = false;
                }
            }
            return r;
        }
    }
}
