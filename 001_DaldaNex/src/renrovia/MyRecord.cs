using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DaldaNex
{
    public class RedBagRecord : INotifyPropertyChanged
    {
        private string _redAmount = string.Empty;
        private string _questionname = "";
        /// <summary>
        /// This field is public, so assigning it directly skips the notification that reciveTime
        /// raises.
        /// </summary>
        public string _reciveTime;
        /// <summary>
        /// Assigning this public field directly skips the State notification.
        /// </summary>
        public int _state;

        public RedBagRecord()
        {
            Account = "";
            reciveTime = "";
            // -1 is the no-state value. StateDesc is not derived from State and must be set on its
            // own.
            State = (int)-1;
            QuestionCname = "";
            YwQuestionName = "";
            StateDesc = "";
        }

        //实现INotifyPropertyChanged接口的PropertyChanged事件。
        public event PropertyChangedEventHandler PropertyChanged;

        public string Account { get; set; }
        public string RedAmout
        {
            get { return _redAmount; }
            set
            {                
                _redAmount = value;
                //引发属性修改通知
                if (PropertyChanged != null)
                {
                    // The event name must match the property's own spelling, "RedAmout", or
                    // bindings to it do not refresh. The event is raised after the field is set,
                    // so handlers read the new value. It fires even when the value is unchanged.
                    PropertyChanged(this, new PropertyChangedEventArgs("RedAmout"));
                }
            }
        }
        public string reciveTime
        {
            get { return _reciveTime; }
            set
            {                
                _reciveTime = value;
                //引发属性修改通知
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("reciveTime"));
                }
            }
        }
        public string QuestionId { get; set; }
        public int State
        {
            get { return _state; }
            set
            {               
                _state = value;
                //引发属性修改通知
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("State"));
                }
            }
        }
        public string QuestionCname { get; set; }
        public string StateDesc { get; set; }
        public string YwQuestionName
        {
            get
            {
                return _questionname;
            }
            set
            {
                _questionname = value;
            }
        }
        /// <summary>
        /// Returns the record itself, so a binding can reach the whole object through a property
        /// path.
        /// </summary>
        public RedBagRecord YwRedBag
        {
            get
            {
                return this;
            }
        }


    }

    public class MessageCenterRecord : INotifyPropertyChanged
    {
        public int ID { get; set;}
        public string Account { get; set; }
        public int Type { get; set; }
        private string _name = string.Empty;
        public string Name
        {
            get { return _name; }
            set
            {                
                _name = value;
                //引发属性修改通知
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Name"));
                }
            }
        }
        private string _lastmessage;
        public string lastMessage
        {
            get {
                return _lastmessage; 
            }
            set { 
                _lastmessage = value;
                //引发属性修改通知
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("lastMessage"));
                }
            }
        }
        /// <summary>
        /// Assigning this public field directly skips the lastTime notification.
        /// </summary>
        public string _lastTime;
        public string lastTime
        {
            get { return _lastTime; }
            set {
                _lastTime = value;
                //引发属性修改通知
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("lastTime"));
                }
            }
        }
        public string EnterCode { get; set; }
        private int _unreadCount;
        public int UnReadCount
        {
            get {
                return _unreadCount;
            }
            set
            {                
                _unreadCount = value;
                //引发属性修改通知
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("UnReadCount"));
                }
            }
        }
        private bool _isVideoConf = false;
        public bool IsVideoConf
        {
            get { return _isVideoConf; }
            set {
                _isVideoConf = value;
                //引发属性修改通知
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsVideoConf"));
                }
            }
        }

        /// <summary>
        /// 以下为业务问题条目的详细字段
        /// </summary>
        public string QuestionId { get; set; }
        public string QuestionNo { get; set; } 
        /// <summary>
        /// Assigning this public field directly skips the QuestionState notification.
        /// </summary>
        public int _questionstate;
        public int QuestionState
        {
            get { return _questionstate; }
            set
            {               
                _questionstate = value;
                //引发属性修改通知
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("QuestionState"));
                }
            }
        }
        private bool _questionChecked;
        public bool QuestionChecked 
        {
            get {
                return _questionChecked; 
            }
            set
            {                
                _questionChecked = value;
                //引发属性修改通知
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("QuestionChecked"));
                }
            }
        }
        private bool _questionmark;
        public bool Questionmark 
        {
            get {
                return _questionmark; 
            }
            set
            {                
                _questionmark = value;
                //引发属性修改通知
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Questionmark"));
                }
            }
        }
        private bool _questionread;
        public bool Questionread
        {
            get
            {
                return _questionread;
            }
            set
            {                
                _questionread = value;
                //引发属性修改通知
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Questionread"));
                }
            }
        }
        private bool _questionurgent;
        public bool Questionurgent
        {
            get {
                return _questionurgent; 
            }
            set
            {                
                _questionurgent = value;
                //引发属性修改通知
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Questionurgent"));
                }
            }
        }
        private bool _questionaccept;
        public bool QuestionAccept
        {
            get { 
                return _questionaccept; 
            }
            set
            {                
                _questionaccept = value;
                //引发属性修改通知
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("QuestionAccept"));
                }
            }
        }
        private bool _questionhurry;
        public bool QuestionHurry
        {
            get { 
                return _questionhurry; 
            }
            set
            {                
                _questionhurry = value;
                //引发属性修改通知
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("QuestionHurry"));
                }
            }
        }
        private string _opertag = string.Empty;
        public string OperTag
        {
            get
            {
                return _opertag;
            }
            set
            {               
                _opertag = value;
                //引发属性修改通知
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("OperTag"));
                }
            }
        }
        public string QuestionCname { get; set; }
        public string QuestionSid { get; set; }
        public string QuestionSname { get; set; }
        public string QuestionOperator { get; set; }
        public string QuestionOptime { get; set; }
        public string QuestionOwner { get; set; }
        public string QuestionCopyTo { get; set; }
        public string StateDesc { get; set; }        
        public string IsValid { get; set; }//用于标记该业务问题是否仍然有效
        public int record_type { get; set; }//0-专题 1-会话 2-短过程 3-红包

        //以下字段用于存贮问题名称 组合[“问题来源专家名称【问题码】”]        
        private string _questionname = "";
        /// <summary>
        /// The getter builds the name only while the stored value is an empty string, then keeps
        /// that result. Later changes to QuestionCname or QuestionNo are not picked up until the
        /// name is set back to "". For example, QuestionCname "abc" and QuestionNo "12" give "abc
        /// [12]", and a null QuestionNo gives "abc    []". A null stored value is returned as null
        /// and is never built. No change notification is raised for this name.
        /// </summary>
        public string YwQuestionName
        {
            get {
                if ("" == _questionname)
                {
                    _questionname = QuestionCname + "    [" + QuestionNo + "]";
                }
                return _questionname;
            }
            set {
                _questionname = value;
            }
        }
        //增加YwQuestion访问器
        public MessageCenterRecord YwQuestion
        {
            // Returns the record itself, so a binding can reach the whole object through a
            // property path.
            get
            {
                return this;
            }
        }

        //实现INotifyPropertyChanged接口的PropertyChanged事件。
        public event PropertyChangedEventHandler PropertyChanged;

        public MessageCenterRecord()
        {
            Account = "";
            // Type defaults to 1 here. record_type keeps its default 0, the topic kind, unless the
            // caller sets it.
            Type = (int)1;
            UnReadCount = (int)0;
            Name = "";
            lastMessage = "";
            lastTime = "";
            EnterCode = "";
            IsVideoConf = false;            
            QuestionId = "";
            // -1 is the no-state value, and get_state_desc turns it into an empty description.
            QuestionState = (int)-1;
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
            // This runs last, so the name starts empty and is built on first read from whatever
            // QuestionCname and QuestionNo hold at that time.
            YwQuestionName = "";
            StateDesc = "";
        }
    }

    public class HistoryQueryResulet
    {
        /// <summary>
        /// This stays null until it is assigned, because the constructor does not create a list.
        /// </summary>
        public List<MessageCenterRecord> MessageCenterList;

        public HistoryQueryResulet() { }
        public string Role_code { get; set; }
        /// <summary>
        /// Sum and Count are kept as text, so they must be parsed before any arithmetic.
        /// </summary>
        public string Sum { get; set; }
        public string Count { get; set; }
    }

    public class YWQuestionMember : INotifyPropertyChanged
    {
        private string _mobile;
        public string Mobile
        {
            get { return _mobile; }
            set
            {
                _mobile = value;
                OnPropertyChanged("Mobile");
            }
        }

        private int _type;
        public int Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        private bool _questionChecked;
        /// <summary>
        /// The setter notifies, so toggling the check is reflected at once in bound views.
        /// </summary>
        public bool QuestionChecked //用于标记“从服务器获取的业务专家”是否被选中
        {
            get { return _questionChecked; }
            set
            {
                _questionChecked = value;
                OnPropertyChanged("QuestionChecked");
            }
        }

        private bool _isChiefExpert;
        public bool IsChiefExpert //用于标记该类业务的首席专家
        {
            get { return _isChiefExpert; }
            set
            {
                _isChiefExpert = value;
                OnPropertyChanged("IsChiefExpert");
            }
        }

        public YWQuestionMember() {
            Mobile = "";
            Type = 0;
            Name = "";
            QuestionChecked = false;
            IsChiefExpert = false;
        }

        //实现INotifyPropertyChanged接口的PropertyChanged事件
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every setter in this class raises its notification through here. Being virtual, it lets
        /// a derived class change how notifications are raised.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }

    public class YwQuestionAttachment
    {
        public YwQuestionAttachment() { }

        public string type { get; set; } 
        public string value { get; set; }

    }

    public class YWQuestionDetail
    {
        /// <summary>
        /// Each list starts empty, so get_all_attachment works before anything is loaded, as long
        /// as no setter assigns null.
        /// </summary>
        private List<YwQuestionAttachment> img_list = new List<YwQuestionAttachment>();
        private List<YwQuestionAttachment> voice_list = new List<YwQuestionAttachment>();
        private List<YwQuestionAttachment> scanCodes_list = new List<YwQuestionAttachment>();

        public string account { get; set; }
        public string question_id { get; set; }      
        public string title { get; set; }
        public string content { get; set; }
        public string is_urgent { get; set; }
        public string question_no { get; set; }
        public string state { get; set; }
        public string create_date { get; set; }
        public string question_busi_id { get; set; }
        public string position { get; set; }

        public string imgs_url { get; set; }
        public string voices_url { get; set; }
        public string scanCodes_url { get; set; }

        public List<YwQuestionAttachment> imgs { get { return img_list; } set { img_list = value; } }
        public List<YwQuestionAttachment> voices { get { return voice_list; } set { voice_list = value; } }
        public List<YwQuestionAttachment> scanCodes { get { return scanCodes_list; } set { scanCodes_list = value; } }

        public YWQuestionDetail() {
            title = "";
            content = "";
            is_urgent = "N";
        }

        /// <summary>
        /// Only title, content and is_urgent get constructor defaults, so other fields may be null
        /// here. question_busi_id becomes the name. If it is "", the record builds "account    []"
        /// on first read, because QuestionNo is never set here. If it is null, the name stays null.
        /// </summary>
        public MessageCenterRecord convert()
        {
            MessageCenterRecord messageCenterRecord = new MessageCenterRecord();
            messageCenterRecord.QuestionId = this.question_id;
            messageCenterRecord.Account = this.account;
            messageCenterRecord.lastMessage = this.content;
            messageCenterRecord.lastTime = this.create_date;
            messageCenterRecord.YwQuestionName = this.question_busi_id;
            messageCenterRecord.Name = this.account;
            messageCenterRecord.QuestionCname = this.account;
            // The match is case-sensitive, so only exact "Y" marks the record urgent, and "y" or
            // "N" leave it false. is_urgent must not be null. The "N" default covers this unless
            // it is overwritten.
            if (this.is_urgent.Equals("Y")) messageCenterRecord.Questionurgent = true;
            else messageCenterRecord.Questionurgent = false;
            return messageCenterRecord;
        }

        /// <summary>
        /// Builds a new list in a fixed order: images, then voices, then scan codes. Adding to or
        /// removing from the result leaves this object's lists unchanged, but the attachment
        /// objects themselves are shared. Each list must be non-null, because AddRange throws
        /// ArgumentNullException on null and the setters accept null.
        /// </summary>
        public List<YwQuestionAttachment> get_all_attachment()
        {
            List<YwQuestionAttachment> attachment_list = new List<YwQuestionAttachment>();
            attachment_list.AddRange(img_list);
            attachment_list.AddRange(voice_list);
            attachment_list.AddRange(scanCodes);
            return attachment_list;
        }
    }
    

    public class YWShortProcess
    {
        /// <summary>
        /// Each list starts empty, so get_all_attachment works before anything is loaded, as long
        /// as no setter assigns null.
        /// </summary>
        private List<YwQuestionAttachment> img_list = new List<YwQuestionAttachment>();
        private List<YwQuestionAttachment> voice_list = new List<YwQuestionAttachment>();
        private List<YwQuestionAttachment> scanCodes_list = new List<YwQuestionAttachment>();


        public string sid { get; set; }
        public string title { get; set; }
        public string content { get; set; }
        public string done_content { get; set; }
        public string retreat_content { get; set; }
        public string retreat_flag { get; set; }
        public string sp_name { get; set; }
        public string sp_desc { get; set; }
        public string serial_no { get; set; }
        public string state { get; set; }
        public string create_time { get; set; }
        public string done_time { get; set; }
        public string end_time { get; set; }
        public string last_modify_time { get; set; }
        public string creator_id { get; set; }
        public string creator_name { get; set; }
        public string current_handler_id { get; set; }
        public string current_handler_name { get; set; }
        public string turn_flag { get; set; }
        public string turn_from_id { get; set; }
        public string turn_from_name { get; set; }
        public string need_done_date { get; set; }
        public string im_group_id { get; set; }

        public string OperTag { get; set; }
        public string position { get; set; }
        /// <summary>
        /// state is read with Equals, so it must be non-null here or this throws
        /// NullReferenceException. The constructor leaves it null. Matching is on exact text, so "
        /// 1" or "01" give an empty description. Keep these four texts in step with get_state_desc
        /// below.
        /// </summary>
        public string state_desc
        {
            get {
                if (this.state.Equals("1")) return "待处理";
                if (this.state.Equals("2")) return "已办结";
                if (this.state.Equals("3")) return "已结案";
                if (this.state.Equals("4")) return "已撤单";
                return "";
            }
        }

        /// <summary>
        /// This is the numeric form of state_desc. Anything outside 1 to 4 gives "", including the
        /// -1 default of a record's QuestionState.
        /// </summary>
        public static string get_state_desc(int question_state)
        {
            if (question_state == (int)1) return "待处理";
            if (question_state == (int)2) return "已办结";
            if (question_state == (int)3) return "已结案";
            if(question_state == (int)4)return "已撤单";
            return "";
        }

        public YWShortProcess()
        {
            title = "";
            content = "";
        }

        public string imgs_url { get; set; }
        public string voices_url { get; set; }
        public string scanCodes_url { get; set; }

        public List<YwQuestionAttachment> imgs { get { return img_list; } set { img_list = value; } }
        public List<YwQuestionAttachment> voices { get { return voice_list; } set { voice_list = value; } }
        public List<YwQuestionAttachment> scanCodes { get { return scanCodes_list; } set { scanCodes_list = value; } }

        public MessageCenterRecord convert()
        {
            // Initializer assignments run after the constructor, in the order written, so they
            // replace its defaults. YwQuestionName gets a non-empty value here, so the bracket
            // form is never built for these records. Int32.Parse needs state to hold a plain
            // integer. Null throws ArgumentNullException and text such as "" or "x" throws
            // FormatException, so no record is returned. Type 2 together with record_type 2 marks
            // a short process.
            return new MessageCenterRecord()
            {
                QuestionId = this.sid,
                Account = this.im_group_id,
                QuestionCname = this.creator_id,
                QuestionSid = this.current_handler_id,
                Type = 2,
                lastMessage = this.content,
                lastTime = this.create_time,
                YwQuestionName = this.get_question_name(),
                Name = this.creator_name,
                QuestionState = Int32.Parse(this.state),
                StateDesc = this.state_desc,
                QuestionNo = this.serial_no,
                record_type = 2,
                OperTag = this.OperTag
            };
        }

        /// <summary>
        /// Same order and rules as the question-detail version: images, voices, scan codes, with
        /// each list non-null.
        /// </summary>
        public List<YwQuestionAttachment> get_all_attachment() {
            List<YwQuestionAttachment> attachment_list = new List<YwQuestionAttachment>();
            attachment_list.AddRange(img_list);
            attachment_list.AddRange(voice_list);
            attachment_list.AddRange(scanCodes);
            return attachment_list;
        }

        /// <summary>
        /// For example, creator_name "abc" and serial_no "0042" give "abc【0042】". A null part
        /// becomes empty text.
        /// </summary>
        public string get_question_name()
        {
            return creator_name + "【" + serial_no + "】";
        }
    }

    public class YWFindExpert
    {
        private List<YwQuestionAttachment> img_list = new List<YwQuestionAttachment>();
        private List<YwQuestionAttachment> voice_list = new List<YwQuestionAttachment>();
        private List<YwQuestionAttachment> scanCodes_list = new List<YwQuestionAttachment>();


        public string sid { get; set; }
        public string title { get; set; }
        public string content { get; set; }
        public string done_content { get; set; }
        public string retreat_content { get; set; }
        public string retreat_flag { get; set; }
        public string sp_name { get; set; }
        public string sp_desc { get; set; }
        public string serial_no { get; set; }
        public string state { get; set; }
        public string create_time { get; set; }
        public string done_time { get; set; }
        public string end_time { get; set; }
        public string last_modify_time { get; set; }
        public string creator_id { get; set; }
        public string creator_name { get; set; }
        public string current_handler_id { get; set; }
        public string current_handler_name { get; set; }
        public string turn_flag { get; set; }
        public string turn_from_id { get; set; }
        public string turn_from_name { get; set; }
        public string need_done_date { get; set; }
        public string im_group_id { get; set; }

        public string OperTag { get; set; }
        public string position { get; set; }
        public string state_desc
        {
            get
            {
                // Same precondition and mapping as the short-process state_desc: state must be
                // non-null and match exactly.
                if (this.state.Equals("1")) return "待处理";
                if (this.state.Equals("2")) return "已办结";
                if (this.state.Equals("3")) return "已结案";
                if (this.state.Equals("4")) return "已撤单";
                return "";
            }
        }

        public static string get_state_desc(int question_state)
        {
            if (question_state == 1) return "待处理";
            if (question_state == 2) return "已办结";
            if (question_state == 3) return "已结案";
            if (question_state == 4) return "已撤单";
            return "";
        }

        public YWFindExpert()
        {
            title = "";
            content = "";
        }

        public string imgs_url { get; set; }
        public string voices_url { get; set; }
        public string scanCodes_url { get; set; }

        public List<YwQuestionAttachment> imgs { get { return img_list; } set { img_list = value; } }
        public List<YwQuestionAttachment> voices { get { return voice_list; } set { voice_list = value; } }
        public List<YwQuestionAttachment> scanCodes { get { return scanCodes_list; } set { scanCodes_list = value; } }

        public MessageCenterRecord convert()
        {
            // This matches the short-process conversion except for Type 1 and record_type 0, the
            // topic kind in the record_type list. state must parse as an integer or this throws.
            return new MessageCenterRecord()
            {
                QuestionId = this.sid,
                Account = this.im_group_id,
                QuestionCname = this.creator_id,
                QuestionSid = this.current_handler_id,
                Type = 1,
                lastMessage = this.content,
                lastTime = this.create_time,
                YwQuestionName = this.get_question_name(),
                Name = this.creator_name,
                QuestionState = Int32.Parse(this.state),
                StateDesc = this.state_desc,
                QuestionNo = this.serial_no,
                record_type = 0,
                OperTag = this.OperTag
            };
        }

        /// <summary>
        /// Same order and rules as the question-detail version: images, voices, scan codes, with
        /// each list non-null.
        /// </summary>
        public List<YwQuestionAttachment> get_all_attachment()
        {
            List<YwQuestionAttachment> attachment_list = new List<YwQuestionAttachment>();
            attachment_list.AddRange(img_list);
            attachment_list.AddRange(voice_list);
            attachment_list.AddRange(scanCodes);
            return attachment_list;
        }

        /// <summary>
        /// Same form as the short-process name: creator_name then serial_no in 【】.
        /// </summary>
        public string get_question_name()
        {
            return creator_name + "【" + serial_no + "】";
        }

    }

    //专家小组
    public class ExpertGroup
    {
        public ExpertGroup() 
        {
            RoomJID = "";
            RoomName = "";
            Tag = "";
            Creator = "";
            CreateTime = "";
        }
        public string RoomJID { get; set; }
        public string RoomName { get; set; }
        public string Tag { get; set; }
        public string Creator { get; set; }
        public string CreateTime { get; set; }
    }

    public class ChatroomInfo
    {
        public ChatroomInfo()
        {
            RoomJID = "";
            RoomName = "";
            MemberCount = 0;
            ModifyTime = "";
        }

        public int ID { get; set; }
        public string RoomJID { get; set; }
        public string RoomName { get; set; }
        public int MemberCount { get; set; }
        public string ModifyTime { get; set; }
    }

    public class ChatroomMemberInfo : INotifyPropertyChanged
    {    
        public ChatroomMemberInfo()
        {
            Nick = "";
            UserJID = "";
            UserRole = "";
            // False at creation, and the setter notifies so a bound view can follow removal
            // progress.
            IsReMoving = false;
        }  
        public int ID { get; set; }
        public string UserJID { get; set; }
        public string Nick { get; set; }
        public string UserRole { get; set; }
        /// <summary>
        /// Returns the member itself, so a binding can reach the whole object through a property
        /// path.
        /// </summary>
        public ChatroomMemberInfo Member
        {
            get {
                return this;
            }
        }
        private bool _isReMoving;
        public bool IsReMoving
        {
            get {
                return _isReMoving;
            }
            set {
                _isReMoving = value;
                OnPropertyChanged("IsReMoving");
            }
        }

	///<summary>   
        ///OnPropertyChanged   
        ///</summary>   
        ///<param name='name'>改变的属性名称</param>   
        protected void OnPropertyChanged(string name)   
        {   
            // The handler is copied before the null check, so an unsubscribe between the check and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;   
           	if (handler != null)   
            {   
                handler(this, new PropertyChangedEventArgs(name));   
            }    
        } 
        public event PropertyChangedEventHandler PropertyChanged;

    }

    public class PublicMenuInfo
    {
        public string name { get; set; }
        public string type { get; set; }
        public string key { get; set; }
        public string url { get; set; }
        public bool HasChildren
        {
            get {
                // Throws NullReferenceException if SubMenuList was set to null. This class raises
                // no change notification, so a bound view does not refresh when children are
                // added.
                if (this._subMenuList.Count > 0)
                {
                    return true;
                }
                else {
                    return false;
                }
            }
        }
        public bool HasLine { get; set; }
        private List<PublicMenuInfo> _subMenuList = new List<PublicMenuInfo>();
        public List<PublicMenuInfo> SubMenuList {
            get {
                return _subMenuList;
            }
            set {
                _subMenuList = value;
            }
        }
        /// <summary>
        /// Returns the menu itself, so a binding can reach the whole object through a property
        /// path.
        /// </summary>
        public PublicMenuInfo MenuInfo
        {
            get {
                return this;
            }
        }
        /// <summary>
        /// Parent is not filled in when a menu is added to SubMenuList, so the caller must link it.
        /// </summary>
        private PublicMenuInfo _parent;
        public PublicMenuInfo Parent { 
            get {
                return this._parent;
            }
            set {
                this._parent = value;
            }
        }
        public PublicMenuInfo() {}
    }

    public class PulicAccountInfo
    {
        public PulicAccountInfo()
        {
            AccountID = "";
            Name = "";
            Desc = "";
            // The three flags start at 0.
            IsAuth = 0;
            IsAttend = 0;
            IsReceive = 0;
        }
        public string AccountID { get; set; }
        public string Name { get; set; }
        public string Desc { get; set; }
        public int IsAuth { get; set; }
        public int IsReceive { get; set; }
        public int IsAttend { get; set; }

        private List<PublicMenuInfo> _menuInfo = new List<PublicMenuInfo>();
        public List<PublicMenuInfo> MenuInfo {
            get
            {
                return _menuInfo;
            }
            set {
                _menuInfo = value;
            }
         }

    }  
    
    public class AppInfo : INotifyPropertyChanged
    {
        private int _InstallStatus;

        /// <summary>
        /// AppID and AppName are not set here and start as null. Every other string property starts
        /// empty.
        /// </summary>
        public AppInfo()
        {
            AppType = "";
            AppVersion = "";
            AppLogo = "";
            AppPublishTime = "";
            AppAuthor = "";
            AppRemarks = "";
            AppDescUrl = "";
            AppInstallURL = "";
            AppLoadURL = "";
            AppPackge = "";
            Transact_Key = "";
            Enter_Code = "";
            Enter_Name = "";
            Param = "";
            CommParam = "";
            AppClass1Name = "";
            AppClass1Code = "";
            AppClass1Priority = "";
            AppClass2Code = "";
            AppClass2Name = "";
            AppClass2Priority = "";
            Priority = "";
            Image = "";
            AttrCode = "";
            AttrName = "";
            UpdateTime = "";
        }

        public string AppID { get; set; }
        public string AppName { get; set; }
        public string AppType { get; set; }
        public string AppVersion { get; set; }
        public string AppLogo { get; set; }
        public string AppPublishTime { get; set; }
        public string AppAuthor { get; set; }
        public string AppRemarks { get; set; }
        public string AppDescUrl { get; set; }
        public string AppInstallURL { get; set; }
        public string AppLoadURL { get; set; }
        public string AppPackge { get; set; }
        public string Transact_Key { get; set; }
        public string Enter_Code { get; set; }
        public string Enter_Name { get; set; }
        public string Param { get; set; }
        public string CommParam { get; set; }
        public string AppClass1Name { get; set; }
        public string AppClass1Priority { get; set; }
        public string AppClass1Code { get; set; }
        public string AppClass2Name { get; set; }
        public string AppClass2Priority { get; set; }
        public string AppClass2Code { get; set; }
        public string Priority { get; set; }
        public string Image { get; set; }
        public string AttrCode { get; set; }
        public string AttrName { get; set; }
        public string UpdateTime { get; set; }


        /// <summary>   
        ///OnPropertyChanged   
        ///</summary>   
        ///<param name="value">改变的属性名称</param>   
        protected void OnPropertyChanged(string value)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(value));
            }
        }
        //该事件用于通知系统，即时绑定对象发生改变
        public event PropertyChangedEventHandler PropertyChanged; 

        /// <summary>
        /// InstallStatus is the only property here that raises change notification. The other
        /// properties can change without a bound view updating.
        /// </summary>
        public int InstallStatus 
        {
            get {
                return _InstallStatus;
            }
            set
            {
                _InstallStatus = value;
                OnPropertyChanged("InstallStatus");
            }
        }

        //增加AppInfoPtr访问器
        public AppInfo AppInfoPtr
        {
            get
            {
                // Returns the app record itself, so a binding can reach the whole object through a
                // property path.
                return this;
            }
        }


    }
    
}
