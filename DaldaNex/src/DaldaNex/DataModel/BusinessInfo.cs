/*
 * Holds one record of business-opportunity data for a WPF view: customer, handler, state, timing
 * and project details, most of them kept as strings. Most properties with a backing field compare
 * the new value with the old one and, only when it differs, call ReportPropertyChanged with their
 * own name, which raises PropertyChanged for any bound listener. Auto-properties and a few plain
 * setters raise nothing. The constructor gives many members non-null defaults, CreateDateTime is
 * parsed from the CreateTime text on every read, and Self hands out the object itself for
 * bindings.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace DaldaNex.DataModel
{
    /// <summary>
    /// Implements INotifyPropertyChanged itself rather than deriving from PropertyChangedImp, so it
    /// has its own event and its own protected raiser.
    /// </summary>
    public class BusinessInfo : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null until a view or other listener subscribes; ReportPropertyChanged checks for
        /// that before raising.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with this instance as sender and the given name. The name must
        /// match the property exactly, case included, because WPF bindings match on it; a
        /// misspelled name refreshes nothing. It is protected so derived types can raise for their
        /// own properties.
        /// </summary>
        protected void ReportPropertyChanged(string name)
        {
            // With no subscribers the call does nothing, which is what happens for every setter
            // run inside the constructor.
            if (this.PropertyChanged != null)
            {
                // A new event-args object is built on every call, carrying only the name;
                // listeners read the new value back from the property.
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Gives many string members empty text, so views show blanks rather than null. BusinessNo,
        /// ArriveTime, BusinessHandlerDept, DepartmentID and BusinessProjectId get no value here
        /// and stay null until set; ID stays 0.
        /// </summary>
        public BusinessInfo()
        {
            Account = "";
            AccountType = 1;
            // unreadCount is already 0, so this set finds no change and raises nothing. CreateTime
            // and BusinessDesc start as null, so those two sets do store empty text.
            UnReadCount = 0;
            BusinessName = "";
            BusinessDesc = "";
            CreateTime = "";
            // Assigns the public field, not DisplayTime, so the change check and notification are
            // skipped. During construction no listener could receive one anyway.
            displayTime = "";
            EnterCode = "";
            BusinessId = "";
            // Goes through the setter: businessState starts at 0, so -1 differs and is stored. -1
            // remains the state value until something assigns another.
            BusinessState = -1;
            BusinessHandler = "";
            BusinessCreator = "";
            BusinessHandlerName = "";
            BusinessOperator = "";
            BusinessOptime = "";
            // After construction StateDesc and IsProjectCreated read as empty text, not null.
            StateDesc = "";
            IsProjectCreated = "";
        }
       
        /// <summary>
        /// Auto-property like Account, AccountType, EnterCode and the other handler and operator
        /// members: changing it raises no PropertyChanged, so a bound view does not see the new
        /// value through this object.
        /// </summary>
        public int ID { get; set; }

        public string Account { get; set; }

        /// <summary>
        /// 1：普通客户 2：联盟商客户
        /// </summary>
        public int AccountType { get; set; }

        /// <summary>
        /// Public backing field: code that writes createTime directly skips both the change check
        /// and the CreateTime notification. CreateDateTime still picks up the new text on its next
        /// read.
        /// </summary>
        public string createTime;
        public string CreateTime
        {
            get { return createTime; }
            set
            {
                // String != compares ordinally. Example: if CreateTime holds "a" and "a" is
                // assigned again, nothing is raised; assigning "b" stores it and raises CreateTime
                // once.
                if (createTime != value)
                {
                    createTime = value;
                    ReportPropertyChanged("CreateTime");
                }
            }
        }

        /// <summary>
        /// Written by every CreateDateTime read with the latest parse result.
        /// </summary>
        private DateTime createDateTime;
        public DateTime CreateDateTime
        {
            // Re-parses CreateTime on each read with DateTime.TryParse under the current culture.
            // Null or unparseable text gives DateTime.MinValue, so such records come before all
            // others when sorted ascending by this property. No PropertyChanged is raised for
            // CreateDateTime, even when CreateTime changes.
            get
            {
                DateTime value;
                if (DateTime.TryParse(CreateTime, out value))
                {
                    createDateTime = value;
                }
                else
                {
                    createDateTime = DateTime.MinValue;
                }
                return createDateTime;
            }
            set {
                createDateTime = value;
            }
        }

        /// <summary>
        /// Public field like createTime. The constructor leaves it null, so ArriveTime reads null
        /// until it is set.
        /// </summary>
        public string arriveTime;
        public string ArriveTime
        {
            get { return arriveTime; }
            set
            {
                if (arriveTime != value)
                {
                    arriveTime = value;
                    ReportPropertyChanged("ArriveTime");
                }
            }
        }

        /// <summary>
        /// Emptied by the constructor through the field itself, not through DisplayTime.
        /// </summary>
        public string displayTime;
        public string DisplayTime
        {
            get { return displayTime; }
            set
            {
                if (displayTime != value)
                {
                    displayTime = value;
                    ReportPropertyChanged("DisplayTime");
                }
            }
        }

        public string EnterCode { get; set; }

        private int unreadCount; 
        /// <summary>
        /// 未读计数
        /// </summary>
        public int UnReadCount
        {
            get { return unreadCount; }
            set
            {
                // Only a different count raises UnReadCount, so resetting a counter that is
                // already 0 sends no update.
                if (unreadCount != value)
                {
                    unreadCount = value;
                    ReportPropertyChanged("UnReadCount");
                }
            }
        }

        public string BusinessId { get; set; }

        /// <summary>
        /// Unlike BusinessId, this gets no constructor default and stays null until assigned.
        /// </summary>
        public string BusinessNo { get; set; }
        
        /// <summary>
        /// Public field: writes to businessState bypass the BusinessState notification.
        /// </summary>
        public int businessState;
        /// <summary>
        /// Integer state with no range check; any int is stored. It holds -1 from the constructor
        /// until something sets it.
        /// </summary>
        public int BusinessState
        {
            get { return businessState; }
            set 
            {
                if (businessState != value)
                {
                    businessState = value;
                    ReportPropertyChanged("BusinessState");
                }
            }
        }
        
        public string BusinessCreator { get; set; }
        
        /// <summary>
        /// Starts as empty text, so the first comparison in the setter and any bound text begin
        /// from empty rather than null.
        /// </summary>
        private string businessCreatorDeptName = string.Empty;
        /// <summary>
        /// 商机创建人所属部门
        /// </summary>
        public string BusinessCreatorDeptName
        {
            get { return businessCreatorDeptName; }
            set
            {
                if (businessCreatorDeptName != value)
                {
                    businessCreatorDeptName = value;
                    ReportPropertyChanged("BusinessCreatorDeptName");
                }
            }
        }
        
        /// <summary>
        /// The handler, creator, operator and department members are auto-properties with no
        /// notification. BusinessHandlerDept and DepartmentID also stay null after construction.
        /// </summary>
        public string BusinessHandler { get; set; }
        
        public string BusinessHandlerDept { get; set; }
        
        public string DepartmentID { get; set; }

        public string BusinessHandlerName { get; set; }
        
        public string BusinessOperator { get; set; }
        
        public string BusinessOptime { get; set; }

        public string StateDesc { get; set; }

        private string businessDisplayTitle = string.Empty;

        //商机需求 DescTitle
        public string BusinessDisplayTitle
        {
            get { return businessDisplayTitle; }
            set
            {
                if (businessDisplayTitle != value)
                {
                    businessDisplayTitle = value;
                    ReportPropertyChanged("BusinessDisplayTitle");
                }
            }
        }
        
        private string isFinished = string.Empty;
        /// <summary>
        /// Y:完结 N:未完结
        /// </summary>
        public string IsFinished
        {
            get { return isFinished; }
            // Stores any string without comparing and without raising PropertyChanged, so a view
            // bound to IsFinished is not refreshed by this setter. Text other than Y or N is kept
            // as given.
            set { isFinished = value; }
        }

        private string isHandled = string.Empty;
        /// <summary>
        /// Y:已处理 N:未处理
        /// </summary>
        public string IsHandled
        {
            get { return isHandled; }
            // Same as IsFinished: no notification and no check of the value.
            set { isHandled = value; }
        }
        
        /// <summary>
        /// Y:已生成项目 N:未生成项目
        /// </summary>
        public string IsProjectCreated { get; set; }

        /// <summary>
        /// No constructor default, so it stays null until assigned. Nothing here ties it to
        /// IsProjectCreated.
        /// </summary>
        public string BusinessProjectId { get; set; }


        private BitmapImage creatorAvatorImage;
        public BitmapImage CreatorAvatorImage
        {
            get { return creatorAvatorImage; }
            // Raises on every assignment, even when the same image or null is assigned again,
            // unlike the string setters, which compare first.
            set
            {
                creatorAvatorImage = value;
                ReportPropertyChanged("CreatorAvatorImage");
            }
        }
        
        /// <summary>
        /// Starts as empty text; LifeCircle below starts as "0" instead.
        /// </summary>
        private string versionNo = "";
        public string VersionNo
        {
            get { return versionNo; }
            set
            {
                if (versionNo != value)
                {
                    versionNo = value;
                    ReportPropertyChanged("VersionNo");
                }
            }
        }
        
        /// <summary>
        /// Defaults to the text "0" rather than empty text; this class never interprets the value.
        /// </summary>
        private string lifeCircle = "0";
        public string LifeCircle 
        {
            get { return lifeCircle; }
            set
            {
                if (lifeCircle != value)
                {
                    lifeCircle = value;
                    ReportPropertyChanged("LifeCircle");
                }
            }
        }

        private string businessname = string.Empty;//商机名称
        public string BusinessName
        {
            get { return businessname; }
            set
            {
                if (businessname != value)
                {
                    businessname = value;
                    ReportPropertyChanged("BusinessName");
                }
            }
        }

        private string vipCardNo = string.Empty;//会员卡号
        public string VipCardNo
        {
            get { return vipCardNo; }
            set
            {
                if (vipCardNo != value)
                {
                    vipCardNo = value;
                    ReportPropertyChanged("VipCardNo");
                }
            }
        }

        private string customerName = string.Empty;//客户名称
        public string CustomerName
        {
            get { return customerName; }
            set
            {
                if (customerName != value)
                {
                    customerName = value;
                    ReportPropertyChanged("CustomerName");
                }
            }
        }

        private string expectContactValid = string.Empty;//联系有效性预估
        public string ExpectContactValid
        {
            get { return expectContactValid; }
            set
            {
                if (expectContactValid != value)
                {
                    expectContactValid = value;
                    ReportPropertyChanged("ExpectContactValid");
                }
            }
        }

        private string customerAddress = string.Empty;//客户地址
        public string CustomerAddress
        {
            get { return customerAddress; }
            set
            {
                if (customerAddress != value)
                {
                    customerAddress = value;
                    ReportPropertyChanged("CustomerAddress");
                }
            }
        }

        private string customerContactor = string.Empty;//客户联系人
        public string CustomerContactor
        {
            get { return customerContactor; }
            set
            {
                if (customerContactor != value)
                {
                    customerContactor = value;
                    ReportPropertyChanged("CustomerContactor");
                }
            }
        }

        /// <summary>
        /// Phone numbers are stored exactly as entered; nothing here checks their format or
        /// normalizes them.
        /// </summary>
        private string customerContactorPhone = string.Empty; //客户联系人电话
        public string CustomerContactorPhone
        {
            get { return customerContactorPhone; }
            set
            {
                if (customerContactorPhone != value)
                {
                    customerContactorPhone = value;
                    ReportPropertyChanged("CustomerContactorPhone");
                }
            }
        }

        /// <summary>
        /// Unlike most fields here, businessdesc has no initializer; only the constructor's
        /// BusinessDesc assignment moves it from null to empty text.
        /// </summary>
        private string businessdesc;//描述
        public string BusinessDesc
        {
            get { return businessdesc; }
            set
            {
                if (businessdesc != value)
                {
                    businessdesc = value;
                    ReportPropertyChanged("BusinessDesc");
                }
            }
        }

        /// <summary>
        /// Initialized with "" while its neighbours use string.Empty; the two are equal, so the
        /// setter treats them as the same value.
        /// </summary>
        private string businessBaseType = "";//商机机会类型_BaseType
        public string BusinessBaseType
        {
            get { return businessBaseType; }
            set
            {
                if (businessBaseType != value)
                {
                    businessBaseType = value;
                    ReportPropertyChanged("BusinessBaseType");
                }
            }
        }

        private string salesPersonNo = string.Empty;//分销人代码
        public string SalesPersonNo
        {
            get { return salesPersonNo; }
            set
            {
                if (salesPersonNo != value)
                {
                    salesPersonNo = value;
                    ReportPropertyChanged("SalesPersonNo");
                }
            }
        }

        private string promoterPhone = string.Empty;//推荐人电话
        public string PromoterPhone
        {
            get { return promoterPhone; }
            set
            {
                if (promoterPhone != value)
                {
                    promoterPhone = value;
                    ReportPropertyChanged("PromoterPhone");
                }
            }
        }

        private string accountManager = string.Empty;//客户经理
        public string AccountManager
        {
            get { return accountManager; }
            set
            {
                if (accountManager != value)
                {
                    accountManager = value;
                    ReportPropertyChanged("AccountManager");
                }
            }
        }

        private string customerIndustry = string.Empty;//客户所属行业
        public string CustomerIndustry
        {
            get { return customerIndustry; }
            set
            {
                if (customerIndustry != value)
                {
                    customerIndustry = value;
                    ReportPropertyChanged("CustomerIndustry");
                }
            }
        }

        /// <summary>
        /// Kept as text; nothing in this class parses it as a number, so any string is accepted.
        /// </summary>
        private string customerStaffNum = string.Empty;//客户人员数
        public string CustomerStaffNum
        {
            get { return customerStaffNum; }
            set
            {
                if (customerStaffNum != value)
                {
                    customerStaffNum = value;
                    ReportPropertyChanged("CustomerStaffNum");
                }
            }
        }

        private string competitionInformation = string.Empty;//竞争信息
        public string CompetitionInformation
        {
            get { return competitionInformation; }
            set
            {
                if (competitionInformation != value)
                {
                    competitionInformation = value;
                    ReportPropertyChanged("CompetitionInformation");
                }
            }
        }

        /// <summary>
        /// A time kept as text. Unlike CreateTime, it has no DateTime view derived from it.
        /// </summary>
        private string expectProjectStartTime = string.Empty;//预期项目启动时间dict
        public string ExpectProjectStartTime
        {
            get { return expectProjectStartTime; }
            set
            {
                if (expectProjectStartTime != value)
                {
                    expectProjectStartTime = value;
                    ReportPropertyChanged("ExpectProjectStartTime");
                }
            }
        }

        private string customerInvestmentExpect = string.Empty; //客户投资预算预估 
        public string CustomerInvestmentExpect
        {
            get { return customerInvestmentExpect; }
            set
            {
                if (customerInvestmentExpect != value)
                {
                    customerInvestmentExpect = value;
                    ReportPropertyChanged("CustomerInvestmentExpect");
                }
            }
        }

        private string isRecruitBid = string.Empty; //客户是否招标 
        public string IsRecruitBid
        {
            get { return isRecruitBid; }
            set
            {
                if (isRecruitBid != value)
                {
                    isRecruitBid = value;
                    ReportPropertyChanged("IsRecruitBid");
                }
            }
        }

        private string expectBusinessDevelopment = string.Empty;//预计商机发展程度
        public string ExpectBusinessDevelopment
        {
            get { return expectBusinessDevelopment; }
            set
            {
                if (expectBusinessDevelopment != value)
                {
                    expectBusinessDevelopment = value;
                    ReportPropertyChanged("ExpectBusinessDevelopment");
                }
            }
        }

        private string expectProjectInvestment = string.Empty;//预计项目投资额度
        public string ExpectProjectInvestment
        {
            get { return expectProjectInvestment; }
            set
            {
                if (expectProjectInvestment != value)
                {
                    expectProjectInvestment = value;
                    ReportPropertyChanged("ExpectProjectInvestment");
                }
            }
        }

        private string businessCoverArea = string.Empty;//商机覆盖区域
        public string BusinessCoverArea
        {
            get { return businessCoverArea; }
            set
            {
                if (businessCoverArea != value)
                {
                    businessCoverArea = value;
                    ReportPropertyChanged("BusinessCoverArea");
                }
            }
        }

        /// <summary>
        /// Holds the text as given; nothing here maps it to or checks it against a dictionary
        /// entry.
        /// </summary>
        private string contactorType = string.Empty;//客户联系人类型_DICT
        public string ContactorType
        {
            get { return contactorType; }
            set
            {
                if (contactorType != value)
                {
                    contactorType = value;
                    ReportPropertyChanged("ContactorType");
                }
            }
        }

        /// <summary>
        /// Independent of CustomerContactorPhone: setting one does not update the other.
        /// </summary>
        private string contactPhone = string.Empty;//客户联系人电话
        public string ContactPhone
        {
            get { return contactPhone; }
            set
            {
                if (contactPhone != value)
                {
                    contactPhone = value;
                    ReportPropertyChanged("ContactPhone");
                }
            }
        }

        private string businessProjectType = string.Empty;//商机设计类型
        public string BusinessProjectType
        {
            get { return businessProjectType; }
            set
            {
                if (businessProjectType != value)
                {
                    businessProjectType = value;
                    ReportPropertyChanged("BusinessProjectType");
                }
            }
        }

        private string importance = string.Empty;//重要性
        public string Importance
        {
            get { return importance; }
            set
            {
                if (importance != value)
                {
                    importance = value;
                    ReportPropertyChanged("Importance");
                }
            }
        }

        private string isBrace = string.Empty;//高端
        public string IsBrace
        {
            get { return isBrace; }
            set
            {
                if (isBrace != value)
                {
                    isBrace = value;
                    ReportPropertyChanged("IsBrace");
                }
            }
        }

        /// <summary>
        /// BusinessType, BusinessBaseType and BusinessProjectType are three separate fields;
        /// setting one leaves the others unchanged.
        /// </summary>
        private string businessType = string.Empty;//商机类型
        public string BusinessType
        {
            get { return businessType; }
            set
            {
                if (businessType != value)
                {
                    businessType = value;
                    ReportPropertyChanged("BusinessType");
                }
            }
        }

        private string businessAction = string.Empty;//商机动态
        public string BusinessAction
        {
            get { return businessAction; }
            set
            {
                if (businessAction != value)
                {
                    businessAction = value;
                    ReportPropertyChanged("BusinessAction");
                }
            }
        }

        private string supportDepartment = string.Empty;//配合部门
        public string SupportDepartment
        {
            get { return supportDepartment; }
            set
            {
                if (supportDepartment != value)
                {
                    supportDepartment = value;
                    ReportPropertyChanged("SupportDepartment");
                }
            }
        }

        private string remarks = string.Empty;//其他备注
        public string Remarks
        {
            get { return remarks; }
            set
            {
                if (remarks != value)
                {
                    remarks = value;
                    ReportPropertyChanged("Remarks");
                }
            }
        }

        private string ictNo = string.Empty;//ICT项目编号
        public string ICTNo
        {
            get { return ictNo; }
            set
            {
                if (ictNo != value)
                {
                    ictNo = value;
                    // The notification name must stay equal to the property name, including the
                    // upper-case ICT, or bindings to ICTNo will not update.
                    ReportPropertyChanged("ICTNo");
                }
            }
        }

        /// <summary>
        /// An order time held as text and compared ordinally, so two spellings of the same moment
        /// count as a change and raise SingleTime.
        /// </summary>
        private string singleTime = string.Empty;//下单时间
        public string SingleTime
        {
            get { return singleTime; }
            set
            {
                if (singleTime != value)
                {
                    singleTime = value;
                    ReportPropertyChanged("SingleTime");
                }
            }
        }

        private string rebellionTime = string.Empty;//策反时间
        public string RebellionTime
        {
            get { return rebellionTime; }
            set
            {
                if (rebellionTime != value)
                {
                    rebellionTime = value;
                    ReportPropertyChanged("RebellionTime");
                }
            }
        }

        private string rebellionPersonName = string.Empty;//策反人姓名
        public string RebellionPersonName
        {
            get { return rebellionPersonName; }
            set
            {
                if (rebellionPersonName != value)
                {
                    rebellionPersonName = value;
                    ReportPropertyChanged("RebellionPersonName");
                }
            }
        }


        private string rebellionPersonPhone = string.Empty;//策反人电话
        public string RebellionPersonPhone
        {
            get { return rebellionPersonPhone; }
            set
            {
                if (rebellionPersonPhone != value)
                {
                    rebellionPersonPhone = value;
                    // Each setter passes its own name. A copy of this block made for a new
                    // property needs that string changed too, or the wrong binding refreshes.
                    ReportPropertyChanged("RebellionPersonPhone");
                }
            }
        }

        private string businessUnit = string.Empty;//业务单元
        public string BusinessUnit
        {
            get { return businessUnit; }
            set
            {
                if (businessUnit != value)
                {
                    businessUnit = value;
                    ReportPropertyChanged("BusinessUnit");
                }
            }
        }

        /// <summary>
        /// These project fields start empty and notify only on a change. None of them is derived
        /// from IsProjectCreated or BusinessProjectId.
        /// </summary>
        private string projectClassification = string.Empty;//新建项目类型
        public string ProjectClassification
        {
            get { return projectClassification; }
            set
            {
                if (projectClassification != value)
                {
                    projectClassification = value;
                    ReportPropertyChanged("ProjectClassification");
                }
            }
        }

        private string projectProperty = string.Empty; //项目属性
        public string ProjectProperty
        {
            get { return projectProperty; }
            set
            {
                if (projectProperty != value)
                {
                    projectProperty = value;
                    ReportPropertyChanged("ProjectProperty");
                }
            }
        }

        private string projectPatternCategory = string.Empty; //项目模式类别
        public string ProjectPatternCategory
        {
            get { return projectPatternCategory; }
            set
            {
                if (projectPatternCategory != value)
                {
                    projectPatternCategory = value;
                    ReportPropertyChanged("ProjectPatternCategory");
                }
            }
        }

        /// <summary>
        /// A text field kept apart from the integer BusinessState; the class keeps no link between
        /// the two.
        /// </summary>
        private string businessStatusNB = string.Empty;//商机阶段
        public string BusinessStatusNB
        {
            get { return businessStatusNB; }
            set
            {
                if (businessStatusNB != value)
                {
                    businessStatusNB = value;
                    ReportPropertyChanged("BusinessStatusNB");
                }
            }
        }

        /// <summary>
        /// Like the other amount and count fields, kept as text and never parsed or range-checked
        /// here.
        /// </summary>
        private string expectMoney = string.Empty;//预计投资额
        public string ExpectMoney
        {
            get { return expectMoney; }
            set
            {
                if (expectMoney != value)
                {
                    expectMoney = value;
                    ReportPropertyChanged("ExpectMoney");
                }
            }
        }

        /// <summary>
        /// A flag held as text rather than bool. The setter accepts any value and notifies on any
        /// change.
        /// </summary>
        private string isRevitalizeOld = string.Empty;//是否振兴老街
        public string IsRevitalizeOld
        {
            get { return isRevitalizeOld; }
            set
            {
                if (isRevitalizeOld != value)
                {
                    isRevitalizeOld = value;
                    ReportPropertyChanged("IsRevitalizeOld");
                }
            }
        }

        private string isEmployeeConstruction = string.Empty;//是否员工建房
        public string IsEmployeeConstruction
        {
            get { return isEmployeeConstruction; }
            set
            {
                if (isEmployeeConstruction != value)
                {
                    isEmployeeConstruction = value;
                    ReportPropertyChanged("IsEmployeeConstruction");
                }
            }
        }

        private string isBusinessTrue = string.Empty;//是否真实有效
        public string IsBusinessTrue
        {
            get { return isBusinessTrue; }
            set
            {
                if (isBusinessTrue != value)
                {
                    isBusinessTrue = value;
                    ReportPropertyChanged("IsBusinessTrue");
                }
            }
        }

        /// <summary>
        /// Separate from Remarks; each has its own field and its own notification.
        /// </summary>
        private string projectRemarks = string.Empty;//备注
        public string ProjectRemarks
        {
            get { return projectRemarks; }
            set
            {
                if (projectRemarks != value)
                {
                    projectRemarks = value;
                    ReportPropertyChanged("ProjectRemarks");
                }
            }
        }

        /// <summary>
        /// Returns this same instance, so a binding path can name Self and pass the whole record to
        /// a converter or command parameter. No PropertyChanged is ever raised for Self, so such
        /// bindings are not re-evaluated when inner properties change.
        /// </summary>
        public BusinessInfo Self
        {
            get { return this; }
        }
    }
}
