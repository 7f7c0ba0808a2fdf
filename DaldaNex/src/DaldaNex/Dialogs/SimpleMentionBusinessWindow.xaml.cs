/*
 * Runs a dialog that creates or edits a business opportunity record, using
 * AskBusinessViewModel.Call.SelectedItem as the shared source and CurrentOpType as the mode. On
 * load it snapshots the record's yes/no codes, applies a theme, and lays out the number, base-type
 * and two type-specific sections. It then fills either placeholder prompts (mode "0") or the
 * record's values (mode "1"). Selector boxes open TypeSelectedWindow and keep the picked code in a
 * field while showing its display text, and radio buttons write codes into the shared record. OK
 * validates, builds a new BusinessInfo and passes it to the view model; closing restores the
 * snapshot.
 */
using DaldaNex.DataModel;
using DaldaNex.Helper;
using DaldaNex.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DaldaNex.Dialogs
{
    /// <summary>
    /// SimpleMentionBusinessWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SimpleMentionBusinessWindow : Window
    {
        /// <summary>
        /// Mode code compared against "0", "1" and "2". It must be set before the window loads,
        /// because LoadPageElementVisibility calls Equals on it and a null value throws there. Any
        /// other value leaves the sections as the XAML lays them out and fills no text. It also
        /// limits FieldValidation and GetPageInfo to the common fields.
        /// </summary>
        public String CurrentOpType { get; set; }

        #region 成员
        /// <summary>
        /// Radio-backed codes, each "1", "0" or empty. They are assigned only in Radio_Checked, so
        /// a group whose buttons were never checked stays empty, and GetPageInfo copies that empty
        /// string into the built record. businessBaseType decides which of the two type-specific
        /// sections GetPageInfo reads and FieldValidation checks.
        /// </summary>
        private String isRecruitBid = string.Empty;
        private String isSupport = string.Empty;
        private String businessAction = string.Empty;
        private String businessBaseType = string.Empty;

        /// <summary>
        /// Codes for the three radio groups of the section used when businessBaseType is "0". Like
        /// the fields above, they are written only by Radio_Checked.
        /// </summary>
        private String revitalizeOld = string.Empty;
        private String employeeConstruction = string.Empty;
        private String businessTrue = string.Empty;

        /// <summary>
        /// Codes behind the read-only selector boxes. Each box shows a dictionary DisplayText while
        /// its field keeps the matching Value, and GetPageInfo sends the field, never the box text.
        /// SetPageInfo fills a field when the stored code is found in its list, and
        /// tsw_OnSelectTypeOpDone fills it after a pick. Otherwise it stays empty, which
        /// FieldValidation treats as not chosen.
        /// </summary>
        private String currentCustomerIndustry = string.Empty;
        private String currentBusinessCoverArea = string.Empty;
        private String currentContactorType = string.Empty;
        private String currentBusinessProjectType = string.Empty;

        private String currentImportance = string.Empty;
        private String currentBusinessType = string.Empty;
        /// <summary>
        /// Besides a pick or a stored value, this can take the default branch office id from
        /// DictionaryHelper.BusinessUnitSource when the record has no unit. In that case the
        /// required-unit check in FieldValidation passes without the user choosing anything.
        /// </summary>
        private String currentBusinessUnit = string.Empty;
        private String currentProjectClassification = string.Empty;

        private String currentProjectProperty = string.Empty;
        private String currentProjectPatternCategory = string.Empty;
        private String currentBusinessStatusNB = string.Empty;
        #endregion

        /// <summary>
        /// The dialog is owned by the main window, so it stays in front of it and is minimized with
        /// it. Loaded and Closed are hooked here, and nothing is read from the view model until
        /// Loaded fires, so CurrentOpType can still be set after construction.
        /// </summary>
        public SimpleMentionBusinessWindow()
        {
            this.InitializeComponent();
            // Self_Closed removes this subscription again with a fresh delegate. That works
            // because delegates with the same target and method compare equal, so the login page
            // does not keep the closed dialog reachable through this handler.
            Global.LoginPage.CloseEvent += new CloseEventHandler(LoginPage_CloseEvent);
            this.Owner = Application.Current.MainWindow;
            this.Loaded += new RoutedEventHandler(Self_Loaded);
            this.Closed += new EventHandler(Self_Closed);
        }

        #region 事件处理
        /// <summary>
        /// Closing here goes through Self_Closed like any other close, so the snapshot is restored
        /// and this handler is removed before the dialog goes away.
        /// </summary>
        private void LoginPage_CloseEvent()
        {
            this.Close();
        }

        /// <summary>
        /// Holds the snapshotted record by reference, so Self_Closed restores that same object even
        /// if SelectedItem has moved on. savedChoices has six entries in a fixed order:
        /// recruit-bid, brace, action, revitalize-old, employee-construction, business-true.
        /// Self_Closed reads them back by index 0 to 5, so the two lists must change together.
        /// </summary>
        private BusinessInfo choiceItem;
        private String[] savedChoices;

        /// <summary>
        /// Keeps the radio-backed values of the selected record so they can be put back on close.
        /// </summary>
        private void KeepChoices()
        {
            // Runs first in Self_Loaded, before SetPageInfo checks any radio button. This way the
            // snapshot holds the values as stored rather than as the controls later set them. With
            // no selected record both fields stay null, and Self_Closed restores nothing.
            choiceItem = AskBusinessViewModel.Call.SelectedItem;
            if (choiceItem != null)
            {
                savedChoices = new String[] { choiceItem.IsRecruitBid, choiceItem.IsBrace, choiceItem.BusinessAction,
                    choiceItem.IsRevitalizeOld, choiceItem.IsEmployeeConstruction, choiceItem.IsBusinessTrue };
            }
        }

        /// <summary>
        /// Raised once the window has closed by any path: OK in modes other than "1", Cancel, the
        /// close image, or the login page's close event. The base-type radio is not part of the
        /// snapshot because Radio_Checked never writes it to the record.
        /// </summary>
        private void Self_Closed(object sender, EventArgs e)
        {
            Global.LoginPage.CloseEvent -= new CloseEventHandler(LoginPage_CloseEvent);
            // Both checks are needed: choiceItem alone could be set by a later KeepChoices call,
            // but savedChoices is only created together with a non-null choiceItem.
            if (choiceItem != null && savedChoices != null)
            {
                choiceItem.IsRecruitBid = savedChoices[0];
                choiceItem.IsBrace = savedChoices[1];
                choiceItem.BusinessAction = savedChoices[2];
                choiceItem.IsRevitalizeOld = savedChoices[3];
                choiceItem.IsEmployeeConstruction = savedChoices[4];
                choiceItem.IsBusinessTrue = savedChoices[5];
            }
        }

        /// <summary>
        /// Order matters. The snapshot comes first; theme and layout come next, so that mode "1"
        /// then fills a section that is already visible. In mode "2" this method only applies the
        /// layout and fills no text.
        /// </summary>
        private void Self_Loaded(object sender, RoutedEventArgs e)
        {
            KeepChoices();
            LoadPageStyle();
            LoadPageElementVisibility();
            if (CurrentOpType == "0")
            {
                LoadedDefaultText();
            }

            if (CurrentOpType == "1")
            {
                SetPageInfo();
            }
        }

        private void SetPageInfo()
        {
            // With no selected record the controls keep their XAML contents. For mode "1",
            // LoadPageElementVisibility has already collapsed the number, base-type and both type
            // sections in that case.
            if (AskBusinessViewModel.Call.SelectedItem != null)
            {
                BusinessInfo temp = AskBusinessViewModel.Call.SelectedItem;
                this.tbBusinessName.Text = temp.BusinessName;
                this.tbVIPCardNo.Text = temp.VipCardNo;
                this.tbCustomerName.Text = temp.CustomerName;
                this.tbExpectContackValid.Text = temp.ExpectContactValid;
                // An empty address or description becomes its placeholder prompt, so the focus
                // handlers can clear it and GetPageInfo turns it back into an empty string. A
                // stored value equal to the prompt text is handled the same way on save.
                if (String.IsNullOrEmpty(temp.CustomerAddress))
                {
                    this.tbCustomerAddress.Text = "请输入客户详细地址";
                }
                else
                {
                    this.tbCustomerAddress.Text = temp.CustomerAddress;
                }
                this.tbCustomerContactor.Text = temp.CustomerContactor;
                this.tbCustomerContactorPhone.Text = temp.CustomerContactorPhone;
                if (String.IsNullOrEmpty(temp.BusinessDesc))
                {
                    this.tbBusinessDesc.Text = "请描述商机详情，文字少于1000字";
                }
                else
                {
                    this.tbBusinessDesc.Text = temp.BusinessDesc;
                }
                // BusinessBaseType and every radio-backed field below are compared with Equals, so
                // they must be non-null on the record. "1" fills the HD section; any other value
                // fills the XW section. Only that one section is written here, and
                // LoadHDDefaultText or LoadXWDefaultText seed the other with prompts if the user
                // switches type.
                if (temp.BusinessBaseType.Equals("1"))
                {
                    // businessBaseType is assigned only in Radio_Checked, so in mode "1" it
                    // depends on this check reaching that handler. If it does not, the field stays
                    // empty and FieldValidation skips every type-specific rule.
                    this.HD.IsChecked = true;
                    if (String.IsNullOrEmpty(temp.SalesPersonNo))
                    {
                        this.tbSalesPersonNo.Text = "请输入营业员编号";
                    }
                    else
                    {
                        this.tbSalesPersonNo.Text = temp.SalesPersonNo;
                    }
                    this.tbPromoterPhone.Text = temp.PromoterPhone;
                    this.tbAccountManager.Text = temp.AccountManager;
                    if (String.IsNullOrEmpty(temp.CustomerIndustry))
                    {
                        this.tbCustomerIndustry.Text = "请选择行业类型";
                    }
                    else
                    {
                        List<BusinessCommonType> CustomerIndustryList = DictionaryHelper.CustomerIndustryTypeList;
                        // Every coded field below follows this pattern. The stored Value is looked
                        // up in its DictionaryHelper list, the box shows DisplayText and the code
                        // goes into the matching field. A code missing from the list leaves the
                        // box with its previous text and the field empty, so saving sends an empty
                        // code unless the user picks one.
                        BusinessCommonType CustomerIndustryType = CustomerIndustryList.Where(p => p.Value == temp.CustomerIndustry).FirstOrDefault();
                        if (CustomerIndustryType != null)
                        {
                            this.tbCustomerIndustry.Text = CustomerIndustryType.DisplayText;
                            this.currentCustomerIndustry = temp.CustomerIndustry;
                        }
                    }
                    this.tbCustomerStaffNum.Text = temp.CustomerStaffNum;
                    this.tbCompetitionInformation.Text = temp.CompetitionInformation;
                    this.tbExpectProjectStartTime.Text = temp.ExpectProjectStartTime;
                    if (String.IsNullOrEmpty(temp.CustomerInvestmentExpect))
                    {
                        this.tbCustomerInvestmentExpect.Text = "单位元";
                    }
                    else
                    {
                        this.tbCustomerInvestmentExpect.Text = temp.CustomerInvestmentExpect;
                    }
                    // A value that is neither "1" nor "0" leaves both buttons unchecked, and
                    // isRecruitBid stays empty. The same holds for every radio group set in this
                    // method.
                    if (temp.IsRecruitBid.Equals("1"))
                    {
                        this.Yes.IsChecked = true;
                    }
                    else if (temp.IsRecruitBid.Equals("0"))
                    {
                        this.NO.IsChecked = true;
                    }
                    /*预期项目调研完回审或投标时间*/
                    this.tbExpectBusinessDevelopment.Text = temp.ExpectBusinessDevelopment;
                    this.tbExpectProjectInvestment.Text = temp.ExpectProjectInvestment;
                    if (String.IsNullOrEmpty(temp.BusinessCoverArea))
                    {
                        this.tbBusinessCoverArea.Text = "请选择范围";
                    }
                    else
                    {
                        List<BusinessCommonType> CoverAreaTypeList = DictionaryHelper.BusinessCoverAreaTypeList;
                        BusinessCommonType CoverAreaType = CoverAreaTypeList.Where(p => p.Value == temp.BusinessCoverArea).FirstOrDefault();
                        if (CoverAreaType != null)
                        {
                            this.tbBusinessCoverArea.Text = CoverAreaType.DisplayText;
                            this.currentBusinessCoverArea = temp.BusinessCoverArea;
                        }
                    }
                    if (String.IsNullOrEmpty(temp.ContactorType))
                    {
                        this.tbContactorType.Text = "请选择联系人类型";
                    }
                    else
                    {
                        List<BusinessCommonType> ContactorTypeList = DictionaryHelper.ContactorTypeList;
                        BusinessCommonType ContactorType = ContactorTypeList.Where(p => p.Value == temp.ContactorType).FirstOrDefault();
                        if (ContactorType != null)
                        {
                            this.tbContactorType.Text = ContactorType.DisplayText;
                            this.currentContactorType = temp.ContactorType;
                        }
                    }

                    this.tbContactPhone.Text = temp.ContactPhone;
                    if (String.IsNullOrEmpty(temp.BusinessProjectType))
                    {
                        this.tbBusinessProjectType.Text = "请选择项目业务类型";
                    }
                    else
                    {
                        List<BusinessCommonType> BusinessProjectTypeList = DictionaryHelper.BusinessProjectTypeList;
                        BusinessCommonType BusinessProjectType = BusinessProjectTypeList.Where(p => p.Value == temp.BusinessProjectType).FirstOrDefault();
                        if (BusinessProjectType != null)
                        {
                            this.tbBusinessProjectType.Text = BusinessProjectType.DisplayText;
                            this.currentBusinessProjectType = temp.BusinessProjectType;
                        }
                    }

                    if (String.IsNullOrEmpty(temp.Importance))
                    {
                        this.tbImportance.Text = "请选择重要程度";
                    }
                    else
                    {
                        List<BusinessCommonType> ImportanceTypeList = DictionaryHelper.ImportanceTypeList;
                        BusinessCommonType ImportanceType = ImportanceTypeList.Where(p => p.Value == temp.Importance).FirstOrDefault();
                        if (ImportanceType != null)
                        {
                            this.tbImportance.Text = ImportanceType.DisplayText;
                            this.currentImportance = temp.Importance;
                        }
                    }

                    if (temp.IsBrace.Equals("1"))
                    {
                        this.IsBrace.IsChecked = true;
                    }
                    else if (temp.IsBrace.Equals("0"))
                    {
                        this.NoBrace.IsChecked = true;
                    }
                    if (String.IsNullOrEmpty(temp.BusinessType))
                    {
                        this.tbBusinessType.Text = "请选择业务种类";
                    }
                    else
                    {
                        List<BusinessCommonType> BusinessTypeList = DictionaryHelper.BusinessTypeList;
                        BusinessCommonType BusinessType = BusinessTypeList.Where(p => p.Value == temp.BusinessType).FirstOrDefault();
                        if (BusinessType != null)
                        {
                            this.tbBusinessType.Text = BusinessType.DisplayText;
                            this.currentBusinessType = temp.BusinessType;
                        }
                    }

                    if (temp.BusinessAction.Equals("1"))
                    {
                        this.Before.IsChecked = true;
                    }
                    else if (temp.BusinessAction.Equals("0"))
                    {
                        this.Center.IsChecked = true;
                    }
                    //支持部门
                    this.tbSupportDepartment.Text = temp.SupportDepartment;
                    if (String.IsNullOrEmpty(temp.Remarks))
                    {
                        this.tbRemarks.Text = "无";
                    }
                    else
                    {
                        this.tbRemarks.Text = temp.Remarks;
                    }
                }
                else
                {
                    // XW branch, taken for any BusinessBaseType other than "1", including
                    // unexpected values. The two time strings and the reporter fields are shown
                    // exactly as stored; GetPageInfo reformats the dates on save.
                    this.XW.IsChecked = true;
                    this.tbSheetCreateTime.Text = temp.SingleTime;
                    this.tbMentionTime.Text = temp.RebellionTime;
                    this.tbMentionorName.Text = temp.RebellionPersonName;
                    // With no business-unit source the unit box is disabled and
                    // currentBusinessUnit stays empty. Saving an XW record in mode "1" then always
                    // stops at the select-business-unit message.
                    if (DictionaryHelper.BusinessUnitSource == null)
                    {
                        this.tbJYDY.IsEnabled = false;
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(temp.BusinessUnit))
                        {
                            // An empty stored unit falls back to the source's default branch
                            // office, which is both shown and kept as the code. A stored unit
                            // missing from the list clears the code and shows the select prompt,
                            // so the user must pick again.
                            this.tbJYDYCompany.Text = DictionaryHelper.BusinessUnitSource.CompanyName;
                            this.tbJYDY.Text = DictionaryHelper.BusinessUnitSource.DefualtBranchOfficeName;
                            this.currentBusinessUnit = DictionaryHelper.BusinessUnitSource.DefualtBranchOfficeId;
                        }
                        else
                        {
                            this.tbJYDYCompany.Text = DictionaryHelper.BusinessUnitSource.CompanyName;
                            List<BusinessCommonType> BusinessUnitList = DictionaryHelper.BusinessUnitSource.BusinessUnitList;
                            BusinessCommonType BusinessUnitType = BusinessUnitList.Where(p => p.Value == temp.BusinessUnit).FirstOrDefault();
                            if (BusinessUnitType != null)
                            {
                                this.tbJYDY.Text = BusinessUnitType.DisplayText;
                                this.currentBusinessUnit = temp.BusinessUnit;
                            }
                            else
                            {
                                this.tbJYDY.Text = "请选择经营单元";
                                this.currentBusinessUnit = String.Empty;
                            }
                        }
                    }

                    this.tbMentionorPhone.Text = temp.RebellionPersonPhone;
                    //项目分类
                    if (String.IsNullOrEmpty(temp.ProjectClassification))
                    {
                        this.tbProjectType.Text = "请选择项目分类";
                    }
                    else
                    {
                        List<BusinessCommonType> ProjectTypeList = DictionaryHelper.ProjectTypeList;
                        BusinessCommonType ProjectType = ProjectTypeList.Where(p => p.Value == temp.ProjectClassification).FirstOrDefault();
                        if (ProjectType != null)
                        {
                            this.tbProjectType.Text = ProjectType.DisplayText;
                            this.currentProjectClassification = temp.ProjectClassification;
                        }
                    }

                    if (String.IsNullOrEmpty(temp.ProjectProperty))
                    {
                        this.tbProjectProperty.Text = "请选择项目属性";
                    }
                    else
                    {
                        List<BusinessCommonType> ProjectPropertyList = DictionaryHelper.ProjectPropertyList;
                        BusinessCommonType ProjectProperty = ProjectPropertyList.Where(p => p.Value == temp.ProjectProperty).FirstOrDefault();
                        if (ProjectProperty != null)
                        {
                            this.tbProjectProperty.Text = ProjectProperty.DisplayText;
                            this.currentProjectProperty = temp.ProjectProperty;
                        }
                    }

                    if (String.IsNullOrEmpty(temp.ProjectPatternCategory))
                    {
                        this.tbProjectModleType.Text = "请选择项目模式类别";
                    }
                    else
                    {
                        List<BusinessCommonType> ProjectModleTypeList = DictionaryHelper.ProjectModleTypeList;
                        BusinessCommonType ProjectModleType = ProjectModleTypeList.Where(p => p.Value == temp.ProjectPatternCategory).FirstOrDefault();
                        if (ProjectModleType != null)
                        {
                            this.tbProjectModleType.Text = ProjectModleType.DisplayText;
                            this.currentProjectPatternCategory = temp.ProjectPatternCategory;
                        }
                    }

                    if (String.IsNullOrEmpty(temp.BusinessStatusNB))
                    {
                        this.tbBusinessStatue.Text = "请选择商机状态";
                    }
                    else
                    {
                        List<BusinessCommonType> BusinessStatueTypeList = DictionaryHelper.BusinessStatueTypeList;
                        BusinessCommonType BusinessStatueType = BusinessStatueTypeList.Where(p => p.Value == temp.BusinessStatusNB).FirstOrDefault();
                        if (BusinessStatueType != null)
                        {
                            this.tbBusinessStatue.Text = BusinessStatueType.DisplayText;
                            this.currentBusinessStatusNB = temp.BusinessStatusNB;
                        }
                    }
                    this.tbExpectMoney.Text = temp.ExpectMoney;
                    // These three groups live only in the XW section. Of them, FieldValidation
                    // requires only the business-true group to be set.
                    if (temp.IsRevitalizeOld.Equals("1"))
                    {
                        this.RevitalizeOld.IsChecked = true;
                    }
                    else if (temp.IsRevitalizeOld.Equals("0"))
                    {
                        this.NoRevitalizeOld.IsChecked = true;
                    }
                    if (temp.IsEmployeeConstruction.Equals("1"))
                    {
                        this.EmployeeConstruction.IsChecked = true;
                    }
                    else if (temp.IsEmployeeConstruction.Equals("0"))
                    {
                        this.NoEmployeeConstruction.IsChecked = true;
                    }
                    if (temp.IsBusinessTrue.Equals("1"))
                    {
                        this.BusinessTrue.IsChecked = true;
                    }
                    else if (temp.IsBusinessTrue.Equals("0"))
                    {
                        this.NoBusinessTrue.IsChecked = true;
                    }
                    if (String.IsNullOrEmpty(temp.ProjectRemarks))
                    {
                        this.tbProjectRemarks.Text = "无";
                    }
                    else
                    {
                        this.tbProjectRemarks.Text = temp.ProjectRemarks;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new BusinessInfo instead of editing the selected one, so only the fields
        /// assigned here reach OnOperateBusinessSheet. Anything not assigned keeps whatever a new
        /// BusinessInfo holds. Text equal to a placeholder prompt is turned into an empty string
        /// before it is stored.
        /// </summary>
        private BusinessInfo GetPageInfo()
        {
            BusinessInfo temp = new BusinessInfo();
            // BusinessNo always comes from the selected record, so SelectedItem must be non-null
            // in every mode, including "0". A null throws here, and OK_Click catches and logs it
            // without saving.
            temp.BusinessNo = AskBusinessViewModel.Call.SelectedItem.BusinessNo;
            temp.BusinessName = this.tbBusinessName.Text.Trim();
            temp.VipCardNo = this.tbVIPCardNo.Text.Trim();
            temp.CustomerName = this.tbCustomerName.Text.Trim();
            temp.ExpectContactValid = this.tbExpectContackValid.Text.Trim();
            temp.CustomerContactor = this.tbCustomerContactor.Text.Trim();
            temp.CustomerContactorPhone = this.tbCustomerContactorPhone.Text.Trim();
            temp.CustomerAddress = this.tbCustomerAddress.Text.Equals("请输入客户详细地址") ? "" : this.tbCustomerAddress.Text.Trim();
            temp.BusinessDesc = this.tbBusinessDesc.Text.Equals("请描述商机详情，文字少于1000字") ? "" : this.tbBusinessDesc.Text.Trim();

            // Type-specific fields are read only in mode "1"; modes "0" and "2" send the common
            // fields alone. Within mode "1", businessBaseType "1" reads the HD section. Any other
            // value, including an empty one, reads the XW section.
            if (CurrentOpType.Equals("1"))
            {
                temp.BusinessBaseType = businessBaseType;
                if (businessBaseType.Equals("1"))
                {
                    temp.SalesPersonNo = this.tbSalesPersonNo.Text.Trim().Equals("请输入营业员编号") ? "" : this.tbSalesPersonNo.Text.Trim();
                    temp.PromoterPhone = this.tbPromoterPhone.Text.Trim();
                    temp.AccountManager = this.tbAccountManager.Text.Trim();
                    temp.CustomerIndustry = currentCustomerIndustry;
                    temp.CustomerStaffNum = this.tbCustomerStaffNum.Text.Trim();
                    temp.CompetitionInformation = this.tbCompetitionInformation.Text.Trim();
                    if (!String.IsNullOrEmpty(this.tbExpectProjectStartTime.Text.Trim()))
                    {
                        // DateTime.Parse uses the current culture and throws on text it cannot
                        // read. The exception reaches OK_Click's catch, which logs it and leaves
                        // the window open. A parsed value is written as yyyy-MM-dd with
                        // zero-padded month and day, and the time part is dropped. Empty text
                        // leaves the field unset.
                        DateTime dt = DateTime.Parse(this.tbExpectProjectStartTime.Text.Trim());
                        temp.ExpectProjectStartTime = dt.ToString("yyyy-MM-dd");
                    }
                    // The HD fields with prompts (sales person number, investment, remarks) are
                    // compared after trimming. A box showing only its prompt therefore saves as an
                    // empty string.
                    temp.CustomerInvestmentExpect = this.tbCustomerInvestmentExpect.Text.Trim().Equals("单位元") ? "" : this.tbCustomerInvestmentExpect.Text.Trim();
                    temp.IsRecruitBid = isRecruitBid;
                    temp.ExpectBusinessDevelopment = this.tbExpectBusinessDevelopment.Text.Trim();
                    temp.ExpectProjectInvestment = this.tbExpectProjectInvestment.Text.Trim();
                    temp.BusinessCoverArea = currentBusinessCoverArea;
                    temp.ContactorType = currentContactorType;
                    temp.ContactPhone = this.tbContactPhone.Text.Trim();
                    temp.IsBrace = isSupport;
                    temp.BusinessType = currentBusinessType;
                    temp.BusinessAction = businessAction;
                    temp.SupportDepartment = this.tbSupportDepartment.Text.Trim();
                    temp.Importance = currentImportance;
                    temp.BusinessProjectType = currentBusinessProjectType;
                    temp.Remarks = this.tbRemarks.Text.Trim().Equals("无") ? "" : this.tbRemarks.Text.Trim();
                }
                else
                {
                    // Same parsing rule as the HD start time. FieldValidation has already rejected
                    // an empty create time or mention time, so in practice these branches run
                    // whenever validation passed.
                    if (!String.IsNullOrEmpty(this.tbSheetCreateTime.Text.Trim()))
                    {
                        DateTime dt = DateTime.Parse(this.tbSheetCreateTime.Text.Trim());
                        temp.SingleTime = dt.ToString("yyyy-MM-dd");
                    }
                    if (!String.IsNullOrEmpty(this.tbMentionTime.Text.Trim()))
                    {
                        DateTime dt = DateTime.Parse(this.tbMentionTime.Text.Trim());
                        temp.RebellionTime = dt.ToString("yyyy-MM-dd");
                    }
                    temp.RebellionPersonName = this.tbMentionorName.Text.Trim();
                    temp.BusinessUnit = currentBusinessUnit;
                    temp.RebellionPersonPhone = this.tbMentionorPhone.Text;
                    temp.ProjectClassification = currentProjectClassification;
                    temp.ProjectProperty = currentProjectProperty;
                    temp.ProjectPatternCategory = currentProjectPatternCategory;
                    temp.BusinessStatusNB = currentBusinessStatusNB;
                    temp.ExpectMoney = this.tbExpectMoney.Text.Trim();
                    temp.IsRevitalizeOld = revitalizeOld;
                    temp.IsEmployeeConstruction = employeeConstruction;
                    temp.IsBusinessTrue = businessTrue;
                    temp.ProjectRemarks = this.tbProjectRemarks.Text.Trim().Equals("无") ? "" : this.tbProjectRemarks.Text.Trim();
                }
            }

            return temp;
        }

        /// <summary>
        /// Mode "0" starts blank, so only the two common boxes that have prompts are seeded. The HD
        /// and XW sections are collapsed in that mode, and GetPageInfo never reads them there.
        /// </summary>
        private void LoadedDefaultText()
        {
            this.tbCustomerAddress.Text = "请输入客户详细地址";
            this.tbBusinessDesc.Text = "请描述商机详情，文字少于1000字";
        }

        /// <summary>
        /// Runs when HD gets checked. Prompts are written only if the stored record is of type "0",
        /// because SetPageInfo filled the HD section only for type "1" records. For a type "1"
        /// record the stored values stay in place. The boxes are overwritten, but the current*
        /// codes are left as they are.
        /// </summary>
        private void LoadHDDefaultText()
        {
            BusinessInfo temp = AskBusinessViewModel.Call.SelectedItem;
            if (temp != null && temp.BusinessBaseType == "0")
            {
                this.tbSalesPersonNo.Text = "请输入营业员编号";
                this.tbCustomerIndustry.Text = "请选择行业类型";
                this.tbCustomerInvestmentExpect.Text = "单位元";
                this.tbBusinessCoverArea.Text = "请选择范围";
                this.tbContactorType.Text = "请选择联系人类型";
                this.tbBusinessProjectType.Text = "请选择项目业务类型";
                this.tbImportance.Text = "请选择重要程度";
                this.tbBusinessType.Text = "请选择业务种类";
                this.tbRemarks.Text = "无";
            }
        }

        /// <summary>
        /// Mirror of LoadHDDefaultText for the XW section. It seeds prompts only when the stored
        /// record is of type "1", whose XW boxes SetPageInfo never filled.
        /// </summary>
        private void LoadXWDefaultText()
        {
            BusinessInfo temp = AskBusinessViewModel.Call.SelectedItem;
            if (temp != null && temp.BusinessBaseType == "1")
            {
                this.tbJYDY.Text = "请选择经营单元";
                this.tbProjectType.Text = "请选择项目分类";
                this.tbProjectProperty.Text = "请选择项目属性";
                this.tbProjectModleType.Text = "请选择项目模式类别";
                this.tbBusinessStatue.Text = "请选择商机状态";
                this.tbProjectRemarks.Text = "无";
            }
        }

        /// <summary>
        /// Lays out four parts: the number row, the base-type row, the HD section and the NB
        /// section. Mode "0" hides all four. Mode "1" with a record shows the base-type row and the
        /// section for the stored type, and shows the number row only for type "1". A missing
        /// record in mode "1" or "2" hides all four.
        /// </summary>
        private void LoadPageElementVisibility()
        {
            if (CurrentOpType.Equals("0"))
            {
                this.bdBusinessNo.Visibility = this.gdBusinessNo.Visibility = Visibility.Collapsed;
                this.bdBusinessBaseType.Visibility = this.gdBusinessBaseType.Visibility = Visibility.Collapsed;
                this.gdHD.Visibility = this.gdNB.Visibility = Visibility.Collapsed;
            }
            else if (CurrentOpType.Equals("1"))
            {
                if (AskBusinessViewModel.Call.SelectedItem != null)
                {
                    // The expandable area is set to 500 only when a type section is shown;
                    // otherwise gdExpand keeps its XAML height.
                    this.gdExpand.Height = 500;
                    if (AskBusinessViewModel.Call.SelectedItem.BusinessBaseType.Equals("1"))
                    {
                        this.bdBusinessNo.Visibility = this.gdBusinessNo.Visibility = Visibility.Visible;
                        this.bdBusinessBaseType.Visibility = this.gdBusinessBaseType.Visibility = Visibility.Visible;
                        this.gdHD.Visibility = Visibility.Visible;
                        this.gdNB.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.bdBusinessNo.Visibility = this.gdBusinessNo.Visibility = Visibility.Collapsed;
                        this.bdBusinessBaseType.Visibility = this.gdBusinessBaseType.Visibility = Visibility.Visible;
                        this.gdHD.Visibility = Visibility.Collapsed;
                        this.gdNB.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    this.bdBusinessNo.Visibility = this.gdBusinessNo.Visibility = Visibility.Collapsed;
                    this.bdBusinessBaseType.Visibility = this.gdBusinessBaseType.Visibility = Visibility.Collapsed;
                    this.gdHD.Visibility = this.gdNB.Visibility = Visibility.Collapsed;
                }
            }
            else if (CurrentOpType.Equals("2"))
            {
                BusinessInfo temp = AskBusinessViewModel.Call.SelectedItem;
                if (temp != null)
                {
                    // In mode "2", VersionNo is checked before the base type and must be non-null.
                    // "0" shows only the number row. Otherwise type "1" shows the HD number box
                    // and section, and type "0" shows the ICT number box and NB section, with the
                    // number label changed to match. Any other type hides all four parts.
                    if (temp.VersionNo.Equals("0"))
                    {
                        this.bdBusinessNo.Visibility = this.gdBusinessNo.Visibility = Visibility.Visible;
                        this.bdBusinessBaseType.Visibility = this.gdBusinessBaseType.Visibility = Visibility.Collapsed;
                        this.gdHD.Visibility = this.gdNB.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        if (temp.BusinessBaseType.Equals("1"))
                        {
                            this.gdExpand.Height = 500;
                            this.bdBusinessNo.Visibility = this.gdBusinessNo.Visibility = Visibility.Visible;
                            this.tbHKNo.Visibility = Visibility.Visible;
                            this.tbICTNo.Visibility = Visibility.Collapsed;
                            this.tbNoText.Text = "商机编号";
                            this.bdBusinessBaseType.Visibility = this.gdBusinessBaseType.Visibility = Visibility.Visible;
                            this.gdHD.Visibility = Visibility.Visible;
                            this.gdNB.Visibility = Visibility.Collapsed;
                        }
                        else if (temp.BusinessBaseType.Equals("0"))
                        {
                            this.gdExpand.Height = 500;
                            this.bdBusinessNo.Visibility = this.gdBusinessNo.Visibility = Visibility.Visible;
                            this.tbHKNo.Visibility = Visibility.Collapsed;
                            this.tbICTNo.Visibility = Visibility.Visible;
                            this.tbNoText.Text = "ICT项目编号";
                            this.bdBusinessBaseType.Visibility = this.gdBusinessBaseType.Visibility = Visibility.Visible;
                            this.gdHD.Visibility = Visibility.Collapsed;
                            this.gdNB.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.bdBusinessNo.Visibility = this.gdBusinessNo.Visibility = Visibility.Collapsed;
                            this.bdBusinessBaseType.Visibility = this.gdBusinessBaseType.Visibility = Visibility.Collapsed;
                            this.gdHD.Visibility = this.gdNB.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                else
                {
                    this.bdBusinessNo.Visibility = this.gdBusinessNo.Visibility = Visibility.Collapsed;
                    this.bdBusinessBaseType.Visibility = this.gdBusinessBaseType.Visibility = Visibility.Collapsed;
                    this.gdHD.Visibility = this.gdNB.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Themes the header, outer border, logo and OK/Cancel styles by comparing
        /// Global.SysVersion with the two known system versions. Any other value keeps the XAML
        /// look.
        /// </summary>
        private void LoadPageStyle()
        {
            if (Global.SystemVersion.AskVersion == Global.SysVersion)
            {
                this.bdHeader.Background = UtilityHelper.GetSolidColorBrush("#16be84");
                this.bdOutside.BorderBrush = UtilityHelper.GetSolidColorBrush("#16be84");
                // A siteoforigin pack URI reads the logo from a file under the application's
                // launch folder rather than from an embedded resource. The image file must
                // therefore ship beside the program.
                Uri url = new Uri("pack://siteoforigin:,,,./Photo/QuestionPic/tw_logo.png");
                this.imagLogo.Source = new BitmapImage(url);
                // Styles are looked up by key in application resources. The "as" cast yields null
                // for a missing or non-Style entry, and a null Style puts the button back on its
                // default look.
                this.ok_btn.Style = Application.Current.Resources["TW_DefaultButtonStyle1Status"] as Style;
                this.cancel_btn.Style = Application.Current.Resources["TW_DefaultButtonStyle2Status"] as Style;
            }
            else if (Global.SystemVersion.ExpertVersion == Global.SysVersion)
            {
                this.bdHeader.Background = UtilityHelper.GetSolidColorBrush("#5d9cec");
                this.bdOutside.BorderBrush = UtilityHelper.GetSolidColorBrush("#5d9cec");
                Uri url = new Uri("pack://siteoforigin:,,,./Photo/Login/logo-.png");
                this.imagLogo.Source = new BitmapImage(url);
                this.ok_btn.Style = Application.Current.Resources["DefaultButtonStyle1Status"] as Style;
                this.cancel_btn.Style = Application.Current.Resources["DefaultButtonStyle2Status"] as Style;
            }
        }

        /// <summary>
        /// The AskBusinessViewModel used for saving. A DataContext of another type makes the cast
        /// throw, and the catch falls back to the shared AskBusinessViewModel.Call. A null
        /// DataContext casts to null without throwing, so ViewModel is null and OK_Click then skips
        /// saving with no message.
        /// </summary>
        private AskBusinessViewModel ViewModel
        {
            get
            {
                try
                {
                    return (AskBusinessViewModel)this.DataContext;
                }
                catch
                {
                    return AskBusinessViewModel.Call;
                }
            }
        }

        /// <summary>
        /// Window.DragMove throws unless the left button is down, hence the check. Holding the
        /// button while moving over the background drags the whole borderless window.
        /// </summary>
        private void BackGround_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Acts as a close button. Closing runs Self_Closed, so radio codes written to the shared
        /// record during this session are put back.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Steps run in order: validate, build the record, pass it with the mode to the view model,
        /// then close in every mode but "1". Any exception in these steps, such as a failed date
        /// parse or a null selected record in GetPageInfo, is only logged with its message. The
        /// user sees no dialog, and the window stays open.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!FieldValidation())
                {
                    return;
                }

                if (this.ViewModel != null)
                {
                    BusinessInfo temp = GetPageInfo();
                    this.ViewModel.OnOperateBusinessSheet(CurrentOpType, temp);
                    // Mode "1" keeps the dialog open after the hand-off. Its snapshot is still
                    // restored whenever the user finally closes it.
                    if (!CurrentOpType.Equals("1"))
                    {
                        Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("创建商机单异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Stops at the first failing rule, shows one message and returns false. The common rules
        /// need a non-blank business name and customer name. The description must be non-blank, not
        /// the prompt, and at most 1000 characters after trimming: a 1000-character text passes and
        /// 1001 fails, counting UTF-16 code units as String.Length does.
        /// </summary>
        private Boolean FieldValidation()
        {
            if (String.IsNullOrEmpty(this.tbBusinessName.Text.Trim()))
            {
                MyMessageBox.Show("请填写商机名称", "", "");
                return false;
            }

            if (String.IsNullOrEmpty(this.tbCustomerName.Text.Trim()))
            {
                MyMessageBox.Show("请填写客户名称", "", "");
                return false;
            }

            if ((String.IsNullOrEmpty(this.tbBusinessDesc.Text.Trim()) || this.tbBusinessDesc.Text.Trim().Equals("请描述商机详情，文字少于1000字")))
            {
                MyMessageBox.Show("请填写商机描述", "", "");
                return false;
            }

            if (this.tbBusinessDesc.Text.Trim().Length > 1000)
            {
                MyMessageBox.Show("输入商机描述内容长度要小于1000字", "", "");
                return false;
            }

            // Modes "0" and "2" stop after the common rules. The type checks read the code fields
            // rather than the boxes, so a selector counts as filled only when a code was kept, not
            // when its box merely shows text. An empty businessBaseType matches neither branch and
            // passes.
            if (CurrentOpType == "1")
            {
                if (businessBaseType.Equals("1"))
                {
                    // For the HD type this is the only extra rule. Industry, cover area, contactor
                    // type, importance and business type may all stay empty.
                    if (String.IsNullOrEmpty(currentBusinessProjectType))
                    {
                        MyMessageBox.Show("请填写项目业务类型", "", "");
                        return false;
                    }
                }
                else if (businessBaseType.Equals("0"))
                {
                    if (String.IsNullOrEmpty(currentBusinessUnit))
                    {
                        MyMessageBox.Show("请选择经营单元", "", "");
                        return false;
                    }

                    // Dates are checked only for emptiness here. Text that the current culture
                    // cannot parse passes and then fails inside GetPageInfo, where OK_Click just
                    // logs it.
                    if (String.IsNullOrEmpty(this.tbSheetCreateTime.Text.Trim()))
                    {
                        MyMessageBox.Show("请选择制单日期", "", "");
                        return false;
                    }

                    if (String.IsNullOrEmpty(this.tbMentionorName.Text.Trim()))
                    {
                        MyMessageBox.Show("请填写报料人姓名", "", "");
                        return false;
                    }

                    if (String.IsNullOrEmpty(this.tbMentionorPhone.Text.Trim()))
                    {
                        MyMessageBox.Show("请填写报料人电话", "", "");
                        return false;
                    }

                    if (String.IsNullOrEmpty(this.tbMentionTime.Text.Trim()))
                    {
                        MyMessageBox.Show("请填写报料日期", "", "");
                        return false;
                    }

                    if (String.IsNullOrEmpty(currentProjectClassification))
                    {
                        MyMessageBox.Show("请填写项目分类", "", "");
                        return false;
                    }

                    if (String.IsNullOrEmpty(currentProjectProperty))
                    {
                        MyMessageBox.Show("请填写项目属性", "", "");
                        return false;
                    }

                    if (String.IsNullOrEmpty(currentProjectPatternCategory))
                    {
                        MyMessageBox.Show("请填写项目模式类别", "", "");
                        return false;
                    }

                    if (String.IsNullOrEmpty(currentBusinessStatusNB))
                    {
                        MyMessageBox.Show("请选择商机状态", "", "");
                        return false;
                    }

                    if (String.IsNullOrEmpty(this.tbExpectMoney.Text.Trim()))
                    {
                        MyMessageBox.Show("请填写预期资金", "", "");
                        return false;
                    }

                    // The revitalize-old and employee-construction groups are not required. If
                    // left unset, they are saved as empty strings.
                    if (String.IsNullOrEmpty(businessTrue))
                    {
                        MyMessageBox.Show("请选择商机是否真实", "", "");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Closes without calling the view model. Self_Closed still runs and restores the snapshot.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Placeholder logic shared by the focus handlers. With isSetEmpty, on focus gain, a box
        /// holding exactly its prompt is cleared. Otherwise, on focus loss, a box that is empty or
        /// whitespace-only gets its prompt back.
        /// </summary>
        private void SetTextBox(TextBox tb, String desc, Boolean isSetEmpty)
        {
            if (isSetEmpty)
            {
                if (tb.Text == desc)
                {
                    tb.Text = "";
                    Color color = (Color)ColorConverter.ConvertFromString("Gray");
                    tb.Foreground = new SolidColorBrush(color);
                }
            }
            else
            {
                // For a box with no prompt, desc is empty. Losing focus then replaces
                // whitespace-only text with an empty string.
                if (String.IsNullOrEmpty(tb.Text.Trim()))
                {
                    tb.Text = desc;
                    Color color = (Color)ColorConverter.ConvertFromString("Gray");
                    tb.Foreground = new SolidColorBrush(color);
                }
            }
        }

        /// <summary>
        /// Maps a box, by its Name, to its prompt. These strings must match the ones used by
        /// SetPageInfo, the default-text methods, GetPageInfo and FieldValidation; otherwise a
        /// prompt would be saved as data or never cleared. A null box or an unlisted name gives an
        /// empty string.
        /// </summary>
        private String GetDescByTextBox(TextBox tb)
        {
            String desc = String.Empty;
            if (tb != null)
            {
                switch (tb.Name)
                {
                    case "tbCustomerAddress":
                        desc = "请输入客户详细地址";
                        break;
                    case "tbBusinessDesc":
                        desc = "请描述商机详情，文字少于1000字";
                        break;
                    case "tbSalesPersonNo":
                        desc = "请输入营业员编号";
                        break;
                    case "tbCustomerInvestmentExpect":
                        desc = "单位元";
                        break;
                    case "tbRemarks":
                        desc = "无";
                        break;
                }
            }
            return desc;
        }

        /// <summary>
        /// One handler serves every placeholder box, because the prompt is chosen by the sender's
        /// Name in GetDescByTextBox.
        /// </summary>
        private void TextBox_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.TextBox)
            {
                TextBox tb = sender as System.Windows.Controls.TextBox;
                string desc = GetDescByTextBox(tb);
                SetTextBox(tb, desc, true);
            }
        }

        /// <summary>
        /// A box left blank gets its prompt back here, and GetPageInfo later turns that prompt into
        /// an empty string.
        /// </summary>
        private void TextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.TextBox)
            {
                TextBox tb = sender as System.Windows.Controls.TextBox;
                string desc = GetDescByTextBox(tb);
                SetTextBox(tb, desc, false);
            }
        }
        /// <summary>
        /// Swallows every key press in selector boxes, so their text changes only through the
        /// picker. The shown text and its code field are then set by the same callback.
        /// </summary>
        private void SelectType_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Each focus creates a new TypeSelectedWindow, owned by this dialog and given the box
        /// itself, and shows it modally. tsw_OnSelectTypeOpDone switches on these box names to
        /// decide which field to update.
        /// </summary>
        private void SelectType_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.TextBox)
            {
                TextBox tb = sender as System.Windows.Controls.TextBox;
                TypeSelectedWindow tsw = new TypeSelectedWindow(tb);
                tsw.Owner = this;
                tsw.OnSelectTypeOpDone += tsw_OnSelectTypeOpDone;
                tsw.ShowDialog();
            }
        }

        private void tsw_OnSelectTypeOpDone(string text, string typeValue, string currentType)
        {
            // An empty typeValue changes neither the field nor the box, so the previous choice
            // stands.
            if (String.IsNullOrEmpty(typeValue))
            {
                return;
            }

            // The update is queued with Dispatcher.BeginInvoke and runs later on the UI thread,
            // not inside the picker's call.
            this.Dispatcher.BeginInvoke(new Action(delegate()
            {
                BusinessInfo tempInfo = AskBusinessViewModel.Call.SelectedItem;
                BusinessCommonType BusinessCoverAreaType = new BusinessCommonType();
                // Each case stores typeValue in its field first, then shows the matching
                // DisplayText. If the code is not in the list, the field still changes but the box
                // keeps its old text. A name with no case is ignored.
                switch (currentType)
                {
                    case "tbCustomerIndustry":
                        this.currentCustomerIndustry = typeValue;
                        List<BusinessCommonType> CustomerIndustryTypeList = DictionaryHelper.CustomerIndustryTypeList;
                        BusinessCommonType CustomerIndustryType = CustomerIndustryTypeList.Where(p => p.Value == typeValue).FirstOrDefault();
                        if (CustomerIndustryType != null)
                        {
                            this.tbCustomerIndustry.Text = CustomerIndustryType.DisplayText;
                        }
                        break;
                    case "tbBusinessCoverArea":
                        this.currentBusinessCoverArea = typeValue;
                        List<BusinessCommonType> BusinessCoverAreaTypeList = DictionaryHelper.BusinessCoverAreaTypeList;
                        BusinessCoverAreaType = BusinessCoverAreaTypeList.Where(p => p.Value == typeValue).FirstOrDefault();
                        if (BusinessCoverAreaType != null)
                        {
                            this.tbBusinessCoverArea.Text = BusinessCoverAreaType.DisplayText;
                        }
                        break;
                    case "tbContactorType":
                        this.currentContactorType = typeValue;
                        List<BusinessCommonType> ContactorTypeList = DictionaryHelper.ContactorTypeList;
                        BusinessCommonType ContactorType = ContactorTypeList.Where(p => p.Value == typeValue).FirstOrDefault();
                        if (ContactorType != null)
                        {
                            this.tbContactorType.Text = ContactorType.DisplayText;
                        }
                        break;
                    case "tbBusinessProjectType":
                        this.currentBusinessProjectType = typeValue;
                        List<BusinessCommonType> BusinessProjectTypeList = DictionaryHelper.BusinessProjectTypeList;
                        BusinessCommonType BusinessProjectType = BusinessProjectTypeList.Where(p => p.Value == typeValue).FirstOrDefault();
                        if (BusinessProjectType != null)
                        {
                            this.tbBusinessProjectType.Text = BusinessProjectType.DisplayText;
                        }
                        break;
                    case "tbImportance":
                        this.currentImportance = typeValue;
                        List<BusinessCommonType> ImportanceTypeList = DictionaryHelper.ImportanceTypeList;
                        BusinessCommonType ImportanceType = ImportanceTypeList.Where(p => p.Value == typeValue).FirstOrDefault();
                        if (ImportanceType != null)
                        {
                            this.tbImportance.Text = ImportanceType.DisplayText;
                        }
                        break;
                    case "tbBusinessType":
                        this.currentBusinessType = typeValue;
                        List<BusinessCommonType> BusinessTypeList = DictionaryHelper.BusinessTypeList;
                        BusinessCommonType BusinessType = BusinessTypeList.Where(p => p.Value == typeValue).FirstOrDefault();
                        if (BusinessType != null)
                        {
                            this.tbBusinessType.Text = BusinessType.DisplayText;
                        }
                        break;
                    case "tbProjectModleType":
                        this.currentProjectPatternCategory = typeValue;
                        List<BusinessCommonType> ProjectModleTypeList = DictionaryHelper.ProjectModleTypeList;
                        BusinessCommonType ProjectModleType = ProjectModleTypeList.Where(p => p.Value == typeValue).FirstOrDefault();
                        if (ProjectModleType != null)
                        {
                            this.tbProjectModleType.Text = ProjectModleType.DisplayText;
                        }
                        break;
                    case "tbProjectType":
                        this.currentProjectClassification = typeValue;
                        List<BusinessCommonType> ProjectTypeList = DictionaryHelper.ProjectTypeList;
                        BusinessCommonType ProjectType = ProjectTypeList.Where(p => p.Value == typeValue).FirstOrDefault();
                        if (ProjectType != null)
                        {
                            this.tbProjectType.Text = ProjectType.DisplayText;
                        }
                        break;
                    case "tbProjectProperty":
                        this.currentProjectProperty = typeValue;
                        List<BusinessCommonType> ProjectPropertyList = DictionaryHelper.ProjectPropertyList;
                        BusinessCommonType ProjectProperty = ProjectPropertyList.Where(p => p.Value == typeValue).FirstOrDefault();
                        if (ProjectProperty != null)
                        {
                            this.tbProjectProperty.Text = ProjectProperty.DisplayText;
                        }
                        break;
                    case "tbBusinessStatue":
                        this.currentBusinessStatusNB = typeValue;
                        List<BusinessCommonType> BusinessStatueTypeList = DictionaryHelper.BusinessStatueTypeList;
                        BusinessCommonType BusinessStatusNBType = BusinessStatueTypeList.Where(p => p.Value == typeValue).FirstOrDefault();
                        if (BusinessStatusNBType != null)
                        {
                            this.tbBusinessStatue.Text = BusinessStatusNBType.DisplayText;
                        }
                        break;
                    // The unit case also refreshes the company name. With no BusinessUnitSource
                    // only the code is stored, and both boxes keep their text.
                    case "tbJYDY":
                        this.currentBusinessUnit = typeValue;
                        if (DictionaryHelper.BusinessUnitSource != null)
                        {
                            tbJYDYCompany.Text = DictionaryHelper.BusinessUnitSource.CompanyName;
                            List<BusinessCommonType> BusinessUnitList = DictionaryHelper.BusinessUnitSource.BusinessUnitList;
                            BusinessCommonType BusinessUnit = BusinessUnitList.Where(p => p.Value == typeValue).FirstOrDefault();
                            if (BusinessUnit != null)
                            {
                                this.tbJYDY.Text = BusinessUnit.DisplayText;
                            }
                        }
                        break;
                }
            }), null);
        }

        /// <summary>
        /// Dispatches on GroupName, then on the button's Name; a name with no case in its group
        /// does nothing. Only the Checked direction is handled, which is enough because checking
        /// one button in a group unchecks the others.
        /// </summary>
        private void Radio_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton)
            {
                RadioButton rbTemp = sender as RadioButton;

                if (rbTemp.GroupName.Equals("RecruitBid"))
                {
                    switch (rbTemp.Name)
                    {
                        case "Yes":
                            // Each choice is written straight into
                            // AskBusinessViewModel.Call.SelectedItem as well as the local field.
                            // The shared record therefore changes as soon as a button is checked,
                            // before OK; Self_Closed puts back the values the record had when the
                            // window loaded (a saved edit is shown from the reload). This requires
                            // SelectedItem to be non-null for every group except BusinessBaseType.
                            // In mode "0" those groups sit in collapsed grids, and collapsed
                            // elements take no input.
                            AskBusinessViewModel.Call.SelectedItem.IsRecruitBid = "1";
                            isRecruitBid = "1";
                            break;
                        case "NO":
                            AskBusinessViewModel.Call.SelectedItem.IsRecruitBid = "0";
                            isRecruitBid = "0";
                            break;
                    }
                }
                else if (rbTemp.GroupName.Equals("Brace"))
                {
                    //1 支持 0 不支持
                    switch (rbTemp.Name)
                    {
                        case "IsBrace":
                            AskBusinessViewModel.Call.SelectedItem.IsBrace = "1";
                            isSupport = "1";
                            break;
                        case "NoBrace":
                            AskBusinessViewModel.Call.SelectedItem.IsBrace = "0";
                            isSupport = "0";
                            break;
                    }
                }
                else if (rbTemp.GroupName.Equals("Action"))
                {
                    //1 前期 0 中后期
                    switch (rbTemp.Name)
                    {
                        case "Before":
                            AskBusinessViewModel.Call.SelectedItem.BusinessAction = "1";
                            businessAction = "1";
                            break;
                        case "Center":
                            AskBusinessViewModel.Call.SelectedItem.BusinessAction = "0";
                            businessAction = "0";
                            break;
                    }
                }
                else if (rbTemp.GroupName.Equals("BusinessBaseType"))
                {
                    //0 新报 1 后续
                    switch (rbTemp.Name)
                    {
                        // XW hides the number row, shows the NB section and sets type "0".
                        // LoadXWDefaultText then seeds prompts only if the record was stored as
                        // type "1".
                        case "XW":
                            this.bdBusinessNo.Visibility = this.gdBusinessNo.Visibility = Visibility.Collapsed;
                            businessBaseType = "0";
                            if (this.gdNB != null)
                            {
                                this.gdNB.Visibility = Visibility.Visible;
                            }
                            if (this.gdHD != null)
                            {
                                this.gdHD.Visibility = Visibility.Collapsed;
                            }

                            LoadXWDefaultText();
                            break;
                        // HD shows the number row and the HD section and sets type "1".
                        // LoadHDDefaultText seeds prompts only if the record was stored as type
                        // "0". Neither branch touches the shared record.
                        case "HD":
                            this.bdBusinessNo.Visibility = this.gdBusinessNo.Visibility = Visibility.Visible;
                            businessBaseType = "1";
                            if (this.gdNB != null)
                            {
                                this.gdNB.Visibility = Visibility.Collapsed;
                            }
                            if (this.gdHD != null)
                            {
                                this.gdHD.Visibility = Visibility.Visible;
                            }
                            LoadHDDefaultText();
                            break;
                    }
                }
                else if (rbTemp.GroupName.Equals("RevitalizeOld"))
                {
                    //0 新建 1 复用
                    switch (rbTemp.Name)
                    {
                        case "RevitalizeOld":
                            AskBusinessViewModel.Call.SelectedItem.IsRevitalizeOld = "1";
                            revitalizeOld = "1";
                            break;
                        case "NoRevitalizeOld":
                            AskBusinessViewModel.Call.SelectedItem.IsRevitalizeOld = "0";
                            revitalizeOld = "0";
                            break;
                    }
                }
                else if (rbTemp.GroupName.Equals("EmployeeConstruction"))
                {
                    // Same pattern as the groups above. This and the business-true group belong to
                    // the XW section and feed employeeConstruction and businessTrue, which
                    // GetPageInfo copies into the built record.
                    switch (rbTemp.Name)
                    {
                        case "EmployeeConstruction":
                            AskBusinessViewModel.Call.SelectedItem.IsEmployeeConstruction = "1";
                            employeeConstruction = "1";
                            break;
                        case "NoEmployeeConstruction":
                            AskBusinessViewModel.Call.SelectedItem.IsEmployeeConstruction = "0";
                            employeeConstruction = "0";
                            break;
                    }
                }
                else if (rbTemp.GroupName.Equals("BusinessTrue"))
                {
                    switch (rbTemp.Name)
                    {
                        case "BusinessTrue":
                            AskBusinessViewModel.Call.SelectedItem.IsBusinessTrue = "1";
                            businessTrue = "1";
                            break;
                        case "NoBusinessTrue":
                            AskBusinessViewModel.Call.SelectedItem.IsBusinessTrue = "0";
                            businessTrue = "0";
                            break;
                    }
                }
            }
        }
        #endregion
    }
}
