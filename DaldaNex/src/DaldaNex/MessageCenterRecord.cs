/*
 * Models one entry of the message and question lists as a WPF-bindable object. Its notifying
 * setters store a value and, only when it differs, raise PropertyChanged and ask the
 * CommandManager to re-query commands. Some members are computed on read instead of stored:
 * CreateDateTime parses CreateTime, YwQuestionName builds a label from QuestionCname and
 * QuestionNo, ExtraObject parses Extra as JSON, and IsRobQuestion depends on the global system
 * version. A record is filled either by LoadFrom, which copies another record, or by Loadrecord,
 * which reads keys from a server JSON object. Before either of those runs, the constructor sets
 * many string members to empty text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace DaldaNex
{
    /// <summary>
    /// Implements INotifyPropertyChanged by hand. Each notifying setter compares the new value with
    /// its backing field first, so assigning an equal value raises nothing and re-evaluates no
    /// commands.
    /// </summary>
    public class MessageCenterRecord : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for PropertyChanged. The event accessors replace it atomically, and
        /// ReportPropertyChanged invokes it directly.
        /// </summary>
        private PropertyChangedEventHandler propertyChangedHandler;

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free subscribe: the handler is combined into the last seen delegate, which is
            // then published with CompareExchange. If another thread changed the field in between,
            // CompareExchange returns that newer delegate and the loop retries against it, so a
            // concurrent subscription is not lost.
            add{
                PropertyChangedEventHandler current = propertyChangedHandler;
				PropertyChangedEventHandler previous;
				do
				{
					previous = current;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)global::System.Delegate.Combine(previous, value);
					current = global::System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref propertyChangedHandler, value2, previous);
				}while (current != previous);
            }
            // Mirrors add. Delegate.Remove drops the last matching handler from the snapshot, and
            // the same compare-and-retry loop keeps a concurrent add or remove from being
            // overwritten. Removing a handler that is not subscribed leaves the list unchanged.
            remove{
                PropertyChangedEventHandler current = propertyChangedHandler;
				PropertyChangedEventHandler previous;
				do
				{
					previous = current;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)global::System.Delegate.Remove(previous, value);
					current = global::System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref propertyChangedHandler, value2, previous);
				}while (current != previous);
            }
        }

        /// <summary>
        /// Raises PropertyChanged with the given name, then invalidates WPF command requery so
        /// CanExecute is re-run. With no subscribers neither happens. The name must match the
        /// property name exactly for a binding to refresh.
        /// </summary>
        public void ReportPropertyChanged(string name)
        {
            if (this.propertyChangedHandler != null)
            {
                this.propertyChangedHandler(this, new PropertyChangedEventArgs(name));
                InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// NoInlining keeps the CommandManager call in its own method instead of letting the JIT
        /// inline it into ReportPropertyChanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void InvalidateRequerySuggested()
        {
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        public int ID { get; set; }

        #region 属性
        /// <summary>
        /// Account, AccountType and the other auto-properties store values without raising
        /// PropertyChanged, so a bound view does not refresh when they change.
        /// </summary>
        public string Account {
            get;
            set;
        }

        public int AccountType {
            get;
            set;
        }

        private string name = string.Empty;
        public string Name {
            get{
                return this.name;
            }
            set{
                if (this.name != value)
                {
                    this.name = value;
                    ReportPropertyChanged("Name");
                }
            }
        }

        private string lastmessage;	
        public string LastMessage {
            get{
                return this.lastmessage;
            }
            set{
                if (this.lastmessage != value)
                {
                    this.lastmessage = value;
                    ReportPropertyChanged("LastMessage");
                }
            }
        }

        /// <summary>
        /// This is a public field, so writing createTime directly bypasses the setter and raises no
        /// notification. The same holds for arriveTime, displayTime, questionstate and
        /// isBusinessRecord.
        /// </summary>
        public string createTime;
        public string CreateTime {
            get{
                return this.createTime;
            }
            set{
                if (this.createTime != value)
                {
                    this.createTime = value;
                    ReportPropertyChanged("CreateTime");
                }
            }
        }

        private DateTime createDateTime;
        /// <summary>
        /// Recomputed on every read by parsing CreateTime with the current culture and storing the
        /// result in createDateTime, so a value given to the setter is replaced by the next read.
        /// Empty, null or unparseable text yields DateTime.MinValue. No notification is raised, so
        /// bindings do not see it change when CreateTime changes.
        /// </summary>
        public DateTime CreateDateTime {
            get{
                DateTime dt;
                if (DateTime.TryParse(this.CreateTime, out dt))
                {
                    this.createDateTime = dt;
                }
                else
                {
                    this.createDateTime = DateTime.MinValue;
                }
                return this.createDateTime;
            }
            set{
                this.createDateTime = value;
            }
        }

        public string arriveTime;
        public string ArriveTime
        {
            get
            {
                return this.arriveTime;
            }
            set
            {
                if (this.arriveTime != value)
                {
                    this.arriveTime = value;
                    ReportPropertyChanged("ArriveTime");
                }
            }
        }

        public string displayTime;
        public string DisplayTime {
            get{
                return this.displayTime;
            }
            set{
                if (this.displayTime != value)
                {
                    this.displayTime = value;
                    ReportPropertyChanged("DisplayTime");
                }
            }
        }

        private int warnningLevel;
        public int WarnningLevel {
            get{
                return this.warnningLevel;
            }
            set{
                if (this.warnningLevel != value)
                {
                    this.warnningLevel = value;
                    ReportPropertyChanged("WarnningLevel");
                }
            }
        }
        public string EnterCode {
            get;
            set;
        }

        private int unreadCount;
        public int UnReadCount {
            get{
                return this.unreadCount;
            }
            set{
                if (this.unreadCount != value)
                {
                    this.unreadCount = value;
                    ReportPropertyChanged("UnReadCount");
                }
            }
        }
        public string QuestionId {
            get;
            set;
        }

        public string QuestionNo {
            get;
            set;
        }
        /// <summary>
        /// Starts at 0 here, but the constructor sets -1, so a new record reports -1 until a status
        /// is assigned.
        /// </summary>
        public int questionstate = 0;
        public int QuestionState
        {
            get
            {
                return this.questionstate;
            }
            set
            {
                if(this.questionstate != value)
                {
                    this.questionstate = value;
                    ReportPropertyChanged("QuestionState");
                }
            }
        }

        private bool questionChecked;
        public bool QuestionChecked {
            get{
                return this.questionChecked;
            }
            set{
                if (this.questionChecked != value)
                {
                    this.questionChecked = value;
                    this.ReportPropertyChanged("QuestionChecked");
                }
            }
        }

        private bool questionmark;
        public bool Questionmark {
            get{
                return this.questionmark;
            }
            set{
                if (this.questionmark != value)
                {
                    this.questionmark = value;
                    this.ReportPropertyChanged("Questionmark");
                }
            }
        }

        private bool questionread;
        public bool Questionread {
            get{
                return this.questionread;
            }
            set{
                if (this.questionread != value)
                {
                    this.questionread = value;
                    this.ReportPropertyChanged("Questionread");
                }
            }
        }

        private bool questionurgent;
        public bool Questionurgent {
            get{
                return this.questionurgent;
            }
            set{
                if (this.questionurgent != value)
                {
                    this.questionurgent = value;
                    this.ReportPropertyChanged("Questionurgent");
                }
            }
        }

        private bool questionaccept;
        public bool QuestionAccept {
            get
            {
                return this.questionaccept;
            }
            set
            {
                if (this.questionaccept != value)
                {
                    this.questionaccept = value;
                    this.ReportPropertyChanged("QuestionAccept");
                }
            }
        }

        private bool questionhurry;
        public bool QuestionHurry {
            get
            {
                return this.questionhurry;
            }
            set
            {
                if (this.questionhurry != value)
                {
                    this.questionhurry = value;
                    this.ReportPropertyChanged("QuestionHurry");
                }
            }
        }

        private string opertag = string.Empty;
        public string OperTag
        {
            get
            {
                return this.opertag;
            }
            set
            {
                if (this.opertag != value)
                {
                    this.opertag = value;
                    this.ReportPropertyChanged("OperTag");
                }
            }
        }

        private bool isRobQuestion;
        /// <summary>
        /// The getter returns the stored flag only when Global.SysVersion is ExpertVersion and
        /// returns false otherwise. The setter stores and notifies whatever the version. LoadFrom
        /// reads the field rather than this getter, so a copy keeps the stored flag.
        /// </summary>
        public bool IsRobQuestion {
            get
            {
                if(Global.SysVersion == Global.SystemVersion.ExpertVersion){// 专家用户端才能抢单问题
                    return this.isRobQuestion;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (this.isRobQuestion != value)
                {
                    this.isRobQuestion = value;
                    this.ReportPropertyChanged("IsRobQuestion");
                }
            }
        }

        /**
         * 咨询问题内容
         * */
        public string QuestionCname
        {
            get;
            set;
        }
        public string QuestionSid
        {
            get;
            set;
        }
        public string QuestionSname
        {
            get;
            set;
        }
        public string QuestionOperator
        {
            get;
            set;
        }
        public string QuestionOptime
        {
            get;
            set;
        }
        public string QuestionOwner
        {
            get;
            set;
        }
        public string QuestionCopyTo
        {
            get;
            set;
        }
        public string StateDesc
        {
            get;
            set;
        }
        public string IsValid
        {
            get;
            set;
        }

        public int RecordType
        {
            get;
            set;
        }

        private string ywQuestionName = "";
        /// <summary>
        /// Lazily built label. While the backing text is empty, the getter joins QuestionCname,
        /// four spaces and QuestionNo in brackets, then caches the result; for example, "Pump" and
        /// "Q7" give "Pump    [Q7]", and a null QuestionNo gives "Pump    []". Once cached, it no
        /// longer follows those two properties; assigning "" makes the next read rebuild it. The
        /// setter notifies even for an unchanged value.
        /// </summary>
        public string YwQuestionName {
            get
            {
                if ("" == this.ywQuestionName)
                {
                    this.ywQuestionName = QuestionCname + "    [" + QuestionNo+"]";
                }
                return ywQuestionName;
            }
            set
            {
                this.ywQuestionName = value;
                this.ReportPropertyChanged("YwQuestionName");
            }
        }

        public bool isBusinessRecord = false;
        /// <summary>
        /// Unlike most setters here, this one raises PropertyChanged on every assignment, equal or
        /// not.
        /// </summary>
        public bool IsBusinessRecord
        {
            get
            {
                return isBusinessRecord;
            }
            set
            {
                this.isBusinessRecord = value;
                this.ReportPropertyChanged("IsBusinessRecord");
            }
        }


        private bool isVideoConf = false;
        public bool IsVideoConf
        {
            get
            {
                return this.isVideoConf;
            }
            set
            {
                if (this.isVideoConf != value)
                {
                    this.isVideoConf = value;
                    this.ReportPropertyChanged("IsVideoConf");
                }
            }
        }

        /**
         * 传阅中心条目（专家传阅列表）
         * */
        public string QUESTION_ID { get; set; }
        /// <summary>
        /// These upper-case members raise no notification and are not touched by the constructor or
        /// LoadFrom. The strings start as null, and ASK_TIME starts as DateTime.MinValue.
        /// </summary>
        public string CONTENT_CODE { get; set; }
        public string QUESTION_CONTENT { get; set; }
        public string SPREADER_NAME { get; set; }
        public string SPREADER_MOBILE { get; set; }
        public string BEINSTRUCTER_NAMES { get; set; }
        public string BEINSTRUCTER_MOBILES { get; set; }
        public string QUESTION_STATUS { get; set; }
        public string QUESTION_STATUS_DESC { get; set; }
        public DateTime ASK_TIME { get; set; }
        public string QUESTION_TITLE { get; set; }

        /// <summary>
        /// Returns the record itself, so a binding path can reach the whole record through a
        /// property.
        /// </summary>
        public MessageCenterRecord YwQuestion
        {
            get
            {
                return this;
            }
        }
        #endregion
        
        /// <summary>
        /// record为空时会引发异常
        /// </summary>
        public static MessageCenterRecord LoadFrom(MessageCenterRecord record)
        {
            // The new instance has no subscribers yet, so none of these assignments notify.
            // Members not listed here keep their constructor values or defaults; these include
            // IsVideoConf, WarnningLevel, Extra, MessageType, CenterType, LastMessageTime and the
            // upper-case properties. YwQuestionName is read through its getter, so an empty source
            // label arrives already composed. CreateDateTime receives the source's stored field,
            // but the copy's getter recomputes it from CreateTime anyway.
            MessageCenterRecord newrecord = new MessageCenterRecord()
            {
                ID = record.ID,
                Account = record.Account,
                AccountType = record.AccountType,
                Name = record.Name,
                LastMessage = record.LastMessage,
                CreateTime = record.CreateTime,
                CreateDateTime = record.createDateTime,
                DisplayTime = record.DisplayTime,
                ArriveTime = record.ArriveTime,
                EnterCode = record.EnterCode,
                UnReadCount = record.UnReadCount,
                QuestionId = record.QuestionId,
                QuestionNo = record.QuestionNo,
                QuestionState = record.QuestionState,
                QuestionChecked = record.QuestionChecked,
                Questionmark = record.Questionmark,
                Questionread = record.Questionread,
                Questionurgent = record.Questionurgent,
                QuestionAccept = record.QuestionAccept,
                QuestionHurry = record.QuestionHurry,
                OperTag = record.OperTag,
                QuestionCname = record.QuestionCname,
                QuestionSid = record.QuestionSid,
                QuestionSname = record.QuestionSname,
                QuestionOperator = record.QuestionOperator,
                QuestionOptime = record.QuestionOptime,
                QuestionOwner = record.QuestionOwner,
                StateDesc = record.StateDesc,
                IsValid = record.IsValid,
                RecordType = record.RecordType,
                YwQuestionName = record.YwQuestionName,
                IsBusinessRecord = record.IsBusinessRecord,
                IsRobQuestion = record.isRobQuestion
            };
            return newrecord;
        }

        /// <summary>
        /// Runs before anyone can subscribe, so the setter calls here store values without
        /// notifying. QuestionState is set to -1 rather than left at 0, and displayTime is assigned
        /// through its field.
        /// </summary>
        public MessageCenterRecord()
        {
            Account = "";
            AccountType = 1;
            UnReadCount = 0;
            Name = "";
            LastMessage = "";
            CreateTime = "";
            displayTime = "";
            EnterCode = "";
            QuestionId = "";
            QuestionState = -1;
            QuestionChecked = false;
            Questionmark = false;
            Questionread = false;
            Questionurgent = false;
            QuestionHurry = false;
            OperTag = "";
            QuestionSid = "";
            QuestionCname = "";
            QuestionSname = "";
            QuestionOperator = "";
            QuestionOptime = "";
            YwQuestionName = "";
            StateDesc = "";
            // UpdateMessageCenterRecord finds the stored row by Account and MessageType (a null
            // type matches no row) and reads the stored CenterType and LastMessageTime back as text.
            MessageType = "";
            CenterType = "";
            LastMessageTime = "";
        }

        // 消息中心（会话列表）记录
        public string MessageType { get; set; }
        public string CenterType { get; set; }
        // The message-centre store reads the last message and the unread count under these names.
        public string LastMessageContent { get { return LastMessage; } set { LastMessage = value; } }
        /// <summary>
        /// Kept as plain text and never parsed by this class.
        /// </summary>
        public string LastMessageTime { get; set; }
        public int UnreadMessageCount { get { return UnReadCount; } set { UnReadCount = value; } }
        /// <summary>
        /// Raw JSON text, parsed on demand by ExtraObject.
        /// </summary>
        public string Extra { get; set; }

        /// <summary>
        /// Extra 的 JSON 对象；Extra 为空或不是 JSON 对象时为 null
        /// </summary>
        public Newtonsoft.Json.Linq.JObject ExtraObject
        {
            // Extra is parsed again on every read, so each call returns a fresh JObject and
            // changes made to it are not written back to Extra. Any parse failure, including
            // malformed text or a JSON array, is caught and turned into null.
            get
            {
                try
                {
                    return string.IsNullOrEmpty(Extra) ? null : Newtonsoft.Json.Linq.JObject.Parse(Extra);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public Newtonsoft.Json.Linq.JObject ExtraAsString
        {
            // Returns the same parsed JObject as ExtraObject, not a string.
            get { return ExtraObject; }
        }

        // 问题单记录
        public string displaytype { get; set; }
        /// <summary>
        /// These question-sheet fields start as null, are filled by Loadrecord, and raise no
        /// notification.
        /// </summary>
        public string Questionsum { get; set; }
        public string QuestionDate { get; set; }
        public string AskId { get; set; }
        public string AskQAccount { get; set; }

        /// <summary>
        /// 从服务器返回的问题单（qry）或短流程（querysp）记录填充
        /// </summary>
        public void Loadrecord(string type, string account, Newtonsoft.Json.Linq.JObject data)
        {
            // Order matters here. The account argument is applied first, so a group_id in data
            // later overrides it. A null or empty account leaves Account unchanged, and
            // displaytype is set even when data is null.
            displaytype = type;
            if (!string.IsNullOrEmpty(account))
                Account = account;
            if (data == null)
                return;
            // A key that is present with a JSON null value still passes these checks, and its
            // ToString() gives empty text.
            if (data["question_id"] != null)
                QuestionId = data["question_id"].ToString();
            // For group records, Account becomes the group id with Global.ChatRoomDomain appended.
            if (data["group_id"] != null)
                Account = data["group_id"].ToString() + Global.ChatRoomDomain;
            if (data["question_no"] != null)
                QuestionNo = data["question_no"].ToString();
            if (data["question_title"] != null)
                YwQuestionName = data["question_title"].ToString();
            if (data["question_status"] != null)
            {
                // int.TryParse writes 0 into state when the text is not a number. A status such as
                // "open" therefore sets QuestionState to 0, not to its previous value.
                int state = QuestionState;
                int.TryParse(data["question_status"].ToString(), out state);
                QuestionState = state;
            }
            if (data["question_time"] != null)
            {
                // One question_time value feeds QuestionDate, DisplayTime and CreateTime, so
                // CreateDateTime is parsed from it as well.
                QuestionDate = data["question_time"].ToString();
                DisplayTime = QuestionDate;
                CreateTime = QuestionDate;
            }
            if (data["question_sum"] != null)
                Questionsum = data["question_sum"].ToString();
            if (data["handler_phone"] != null)
                QuestionSid = data["handler_phone"].ToString();
            if (data["creator_id"] != null)
                QuestionCname = data["creator_id"].ToString();
            if (data["arrive_date"] != null)
                ArriveTime = data["arrive_date"].ToString();
            if (data["content"] != null)
                LastMessage = data["content"].ToString();
            // Only the exact text "Y" marks the question urgent; "y", "1" or empty text gives
            // false.
            if (data["is_urgent"] != null)
                Questionurgent = data["is_urgent"].ToString() == "Y";
        }
    }
}
