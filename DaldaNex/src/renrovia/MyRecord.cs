/*
 * Holds client-side records for question handling: a bindable member entry that raises a change
 * notice on every property assignment, two parallel question records (short process and find
 * expert) filled as plain string properties, and an app catalogue entry. The two question classes
 * share the same fields, state labels and attachment lists. Each flattens itself into a
 * MessageCenterRecord through convert, which reads get_question_name and state_desc, so state must
 * hold an integer string first. They differ only in the AccountType and RecordType codes written.
 * AppInfo raises a change notice only for InstallStatus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DaldaNex.BaseClass;

namespace DaldaNex
{
    /// <summary>
    /// Bindable entry for one person. Each setter stores the value and then raises PropertyChanged
    /// with the property's name, even when the new value equals the old one, so bound views refresh
    /// on every assignment.
    /// </summary>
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

        /// <summary>
        /// Defaults go through the setters, which raise PropertyChanged, but no handler can be
        /// attached during construction, so nothing is notified. A new member starts with empty
        /// strings, Type 0 and both flags off.
        /// </summary>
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
        /// Virtual, so a subclass can change or extend notification. All five setters route through
        /// here, so an override affects each of them. With no subscriber the event is null and the
        /// call does nothing.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }

    /// <summary>
    /// Record for a short-process question. The string properties are filled from outside, and the
    /// three attachment lists start empty rather than null.
    /// </summary>
    public class YWShortProcess
    {
        /// <summary>
        /// Backing lists for imgs, voices and scanCodes. The public setters replace these
        /// references outright, and get_all_attachment reads whichever list is current.
        /// </summary>
        private List<YwQuestionAttachment> img_list = new List<YwQuestionAttachment>();
        private List<YwQuestionAttachment> voice_list = new List<YwQuestionAttachment>();
        private List<YwQuestionAttachment> scanCodes_list = new List<YwQuestionAttachment>();


        /// <summary>
        /// In convert, sid, im_group_id, creator_id and current_handler_id feed QuestionId,
        /// Account, QuestionCname and QuestionSid. title, done_content, the retreat and turn fields
        /// and the time fields other than create_time are not copied there.
        /// </summary>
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
        /// Compares state to "1" through "4" with exact, case- and whitespace-sensitive string
        /// equality, so " 1" gives "". A null state throws NullReferenceException on the Equals
        /// call. For state "3" the third label is returned.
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
        /// Integer twin of state_desc with the same four labels, for callers that already hold a
        /// numeric state such as MessageCenterRecord.QuestionState. 0, negatives and values above 4
        /// yield "".
        /// </summary>
        public static string get_state_desc(int question_state)
        {
            if (question_state == (int)1) return "待处理";
            if (question_state == (int)2) return "已办结";
            if (question_state == (int)3) return "已结案";
            if(question_state == (int)4)return "已撤单";
            return "";
        }

        /// <summary>
        /// Only title and content are defaulted to "". Every other string property, state included,
        /// starts null, so state_desc and convert need state assigned first.
        /// </summary>
        public YWShortProcess()
        {
            title = "";
            content = "";
        }

        public string imgs_url { get; set; }
        public string voices_url { get; set; }
        public string scanCodes_url { get; set; }

        /// <summary>
        /// The setters accept null, but get_all_attachment then throws ArgumentNullException,
        /// because List.AddRange rejects a null collection.
        /// </summary>
        public List<YwQuestionAttachment> imgs { get { return img_list; } set { img_list = value; } }
        public List<YwQuestionAttachment> voices { get { return voice_list; } set { voice_list = value; } }
        public List<YwQuestionAttachment> scanCodes { get { return scanCodes_list; } set { scanCodes_list = value; } }

        public MessageCenterRecord convert()
        {
            // Initializer assignments run after the constructor, in the order written, so they
            // replace its defaults. YwQuestionName gets a non-empty value here, so the bracket
            // form is never built for these records. Int32.Parse needs state to hold a plain
            // integer. Null throws ArgumentNullException and text such as "" or "x" throws
            // FormatException, so no record is returned. AccountType 2 together with RecordType 2 marks
            // a short process.
            return new MessageCenterRecord()
            {
                QuestionId = this.sid,
                Account = this.im_group_id,
                QuestionCname = this.creator_id,
                QuestionSid = this.current_handler_id,
                AccountType = 2,
                LastMessage = this.content,
                CreateTime = this.create_time,
                YwQuestionName = this.get_question_name(),
                Name = this.creator_name,
                QuestionState = Int32.Parse(this.state),
                StateDesc = this.state_desc,
                QuestionNo = this.serial_no,
                RecordType = 2,
                OperTag = this.OperTag
            };
        }

        /// <summary>
        /// Builds a new list in fixed order: all images, then voices, then scan codes. With three
        /// empty lists the result is empty. The returned list is fresh, so adding to it leaves this
        /// record's lists unchanged, though the attachment objects themselves are shared.
        /// </summary>
        public List<YwQuestionAttachment> get_all_attachment() {
            List<YwQuestionAttachment> attachment_list = new List<YwQuestionAttachment>();
            attachment_list.AddRange(img_list);
            attachment_list.AddRange(voice_list);
            attachment_list.AddRange(scanCodes);
            return attachment_list;
        }

        /// <summary>
        /// Joins creator name and serial number in full-width brackets, so creator "A" and serial
        /// "17" give "A【17】". C# concatenation treats null as empty, so with both unset it returns
        /// "【】" rather than throwing.
        /// </summary>
        public string get_question_name()
        {
            return creator_name + "【" + serial_no + "】";
        }
    }

    /// <summary>
    /// Same fields and behavior as YWShortProcess; only convert differs, writing AccountType 1 and
    /// RecordType 0.
    /// </summary>
    public class YWFindExpert
    {
        /// <summary>
        /// Backing lists replaced by the imgs, voices and scanCodes setters. They start empty, and
        /// a null assigned through a setter makes get_all_attachment throw ArgumentNullException.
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
        /// Maps state "1" to "4" to the same labels as get_state_desc. Other text yields "", and a
        /// null state throws on Equals.
        /// </summary>
        public string state_desc
        {
            get
            {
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

        /// <summary>
        /// Leaves state null, so calling state_desc or convert before state is set throws.
        /// </summary>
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
            // This matches the short-process conversion except for AccountType 1 and RecordType 0, the
            // topic kind in the RecordType list. state must parse as an integer or this throws.
            return new MessageCenterRecord()
            {
                QuestionId = this.sid,
                Account = this.im_group_id,
                QuestionCname = this.creator_id,
                QuestionSid = this.current_handler_id,
                AccountType = 1,
                LastMessage = this.content,
                CreateTime = this.create_time,
                YwQuestionName = this.get_question_name(),
                Name = this.creator_name,
                QuestionState = Int32.Parse(this.state),
                StateDesc = this.state_desc,
                QuestionNo = this.serial_no,
                RecordType = 0,
                OperTag = this.OperTag
            };
        }

        /// <summary>
        /// Concatenates images, voices, then scan codes into a new list that the caller may change
        /// without touching this record's lists.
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
        /// Produces "B【9】" for creator "B" and serial "9"; null parts concatenate as empty.
        /// </summary>
        public string get_question_name()
        {
            return creator_name + "【" + serial_no + "】";
        }

    }

    /// <summary>
    /// Catalogue entry for one app. Only InstallStatus raises PropertyChanged. All other properties
    /// are plain auto-properties, so a bound view does not refresh when they change after binding.
    /// </summary>
    public class AppInfo : INotifyPropertyChanged
    {
        private int _InstallStatus;

        /// <summary>
        /// Every string property except AppID and AppName is set to ""; those two start null.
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
            // Copies the delegate to a local before testing it, so the null check and the
            // invocation use the same handler list even if a subscriber detaches in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(value));
            }
        }
        //该事件用于通知系统，即时绑定对象发生改变
        public event PropertyChangedEventHandler PropertyChanged; 

        /// <summary>
        /// Stored as an int with no range check. Every assignment, equal to the old value or not,
        /// raises PropertyChanged("InstallStatus").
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
            // Returns the instance itself, so a binding path through AppInfoPtr reaches the whole
            // AppInfo object rather than one of its fields.
            get
            {
                return this;
            }
        }


    }
    
}
