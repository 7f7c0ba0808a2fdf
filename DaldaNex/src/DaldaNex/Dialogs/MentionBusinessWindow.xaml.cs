/*
 * Code-behind for a draggable dialog that collects the fields of a business-opportunity sheet,
 * checks the required ones and passes them to AskBusinessViewModel.OnOperateBusinessSheet. Some
 * text boxes show gray hint text: TextBox_GotFocus clears it, TextBox_LostFocus puts it back, and
 * both look up the hint through GetDescByTextBox. OK_Click and GetPageValue treat that hint text
 * as if the box were empty. Radio buttons store their choices in three string fields, which
 * GetPageValue copies into the BusinessInfo. The type-select boxes ignore typing and open a modal
 * TypeSelectedWindow when they get focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DaldaNex.ViewModels;
using Newtonsoft.Json;
using DaldaNex.DataModel;

namespace DaldaNex.Dialogs
{
    /// <summary>
    /// MentionBusinessWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MentionBusinessWindow : Window
    {
        /// <summary>
        /// Passed unchanged as the first argument of OnOperateBusinessSheet, so the caller must set
        /// it before the user clicks OK.
        /// </summary>
        public string CurrentOpType { get; set; }

        /// <summary>
        /// Holds "1" or "0" once a RecruitBid radio is checked and stays empty until then; it is
        /// never reset to empty afterwards.
        /// </summary>
        private string isRecruitBid = string.Empty;

        /// <summary>
        /// Holds "1" or "0" from the Brace radio group and is copied into IsBrace by GetPageValue.
        /// </summary>
        private string isSupport = string.Empty;

        /// <summary>
        /// Holds "1" or "0" from the Action radio group ("Before" or "Center"); it stays empty if
        /// neither is checked.
        /// </summary>
        private string businessAction = string.Empty;   
        
        public MentionBusinessWindow()
        {
            InitializeComponent();

            // Makes the application's main window the owner, so this dialog stays in front of it
            // and closes along with it.
            this.Owner = Application.Current.MainWindow;

            this.Loaded += new RoutedEventHandler(MentionBusinessWindow_Loaded);
        }

        void MentionBusinessWindow_Loaded(object sender, RoutedEventArgs e)
        {
          
        }

        private bool isexpanded = false;

        /// <summary>
        /// Reads the DataContext as the view model; a null DataContext gives null without an
        /// exception, while a DataContext of another type makes the cast throw, and the shared
        /// AskBusinessViewModel.Call instance is returned instead.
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

        private void BackGround_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove may only be called while the left mouse button is down, so moves without a
            // pressed button are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Image_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Checks the required fields in a fixed order, shows a message for the first empty one and
        /// returns, leaving the window open; only after every check passes is the sheet built and
        /// handed to the view model.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(tbBusinessName.Text.Trim()))
                {
                    MyMessageBox.Show("请填写商机名称", "", "");
                    return;
                }

                if (string.IsNullOrEmpty(tbVIPCardNo.Text.Trim()))
                {
                    MyMessageBox.Show("请填写VIP卡号", "", "");
                    return;
                }

                if (string.IsNullOrEmpty(tbCustomerName.Text.Trim()))
                {
                    MyMessageBox.Show("请填写客户名称", "", "");
                    return;
                }


                if (string.IsNullOrEmpty(tbExpectContackValid.Text.Trim()))
                {
                    MyMessageBox.Show("请填写预期合同有效期", "", "");
                    return;
                }


                // The address box may still hold its hint text, which counts as empty, just as for
                // the description below.
                if (string.IsNullOrEmpty(tbCustomerAddress.Text.Trim()) || tbCustomerAddress.Text.Trim().Equals("请输入客户详细地址"))
                {
                    MyMessageBox.Show("请填写客户地址", "", "");
                    return;
                }


                if (string.IsNullOrEmpty(tbCustomerContactor.Text.Trim()))
                {
                    MyMessageBox.Show("请填写客户联系人", "", "");
                    return;
                }


                if (string.IsNullOrEmpty(tbCustomerContactorPhone.Text.Trim()))
                {
                    MyMessageBox.Show("请填写联系电话", "", "");
                    return;
                }


                if (string.IsNullOrEmpty(tbBusinessDesc.Text.Trim()) || tbBusinessDesc.Text.Trim().Equals("请描述商机详情，文字少于1000字"))
                {
                    MyMessageBox.Show("请填写商机描述", "", "");
                    return;
                }

                // Measured after trimming: 1000 characters pass, 1001 are rejected.
                if (tbBusinessDesc.Text.Trim().Length > 1000)
                {
                    MyMessageBox.Show("输入商机描述内容长度要小于1000字", "", "");
                    return;
                }

                // With a null view model nothing is sent and the window stays open without any
                // message.
                if (null != ViewModel)
                {
                    DaldaNex.DataModel.BusinessInfo businessInfoObj = GetPageValue();
                    ViewModel.OnOperateBusinessSheet(this.CurrentOpType, businessInfoObj);
                    this.Close();
                }
               
            }
            catch (Exception ex)
            {
                // Any exception during validation or submission is only logged, and the dialog
                // stays open for another try.
                Global.Log.Error("创建商机单异常：" + ex.Message);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        
        /// <summary>
        /// Builds a new BusinessInfo from the trimmed text of every input plus the three
        /// radio-choice fields; for the salesperson number and the investment estimate, hint text
        /// is turned into an empty string.
        /// </summary>
        private DaldaNex.DataModel.BusinessInfo GetPageValue()
        {
            DaldaNex.DataModel.BusinessInfo businessInfoObj = new DaldaNex.DataModel.BusinessInfo();

            businessInfoObj.BusinessName = this.tbBusinessName.Text.Trim();
            businessInfoObj.VipCardNo = this.tbVIPCardNo.Text.Trim();
            businessInfoObj.CustomerName = this.tbCustomerName.Text.Trim();
            businessInfoObj.ExpectContactValid = this.tbExpectContackValid.Text.Trim();
            businessInfoObj.CustomerContactor = this.tbCustomerContactor.Text.Trim();
            businessInfoObj.CustomerContactorPhone = this.tbCustomerContactorPhone.Text.Trim();
            businessInfoObj.CustomerAddress = this.tbCustomerAddress.Text.Trim();
            businessInfoObj.BusinessDesc = this.tbBusinessDesc.Text.Trim();
            businessInfoObj.SalesPersonNo = tbSalesPersonNo.Text.Trim().Equals("请输入营业员编号") ? "" : tbSalesPersonNo.Text.Trim();
            businessInfoObj.PromoterPhone = tbPromoterPhone.Text.Trim();
            businessInfoObj.AccountManager = tbAccountManager.Text.Trim();
            businessInfoObj.CustomerStaffNum = tbCustomerStaffNum.Text.Trim();
            businessInfoObj.CompetitionInformation = tbCompetitionInformation.Text.Trim();
            DateTime expectedProjectStartTime;
            // ExpectProjectStartTime is set only when the box has text; otherwise the property
            // keeps whatever default BusinessInfo gives it.
            if (!string.IsNullOrEmpty(tbExpectProjectStartTime.Text.Trim()))
            {
                // If parsing fails, expectedProjectStartTime holds default(DateTime), so the
                // stored value is year 0001, month 01, day 01; the "/" in the format becomes the
                // current culture's date separator.
                DateTime.TryParse(tbExpectProjectStartTime.Text.Trim(), out expectedProjectStartTime);
                businessInfoObj.ExpectProjectStartTime = expectedProjectStartTime.ToString("yyyy/MM/dd");
            }
           
            businessInfoObj.CustomerInvestmentExpect = tbCustomerInvestmentExpect.Text.Trim().Equals("单位元") ? "" : tbCustomerInvestmentExpect.Text.Trim();
            businessInfoObj.IsRecruitBid = isRecruitBid;
            businessInfoObj.ExpectBusinessDevelopment = tbExpectBusinessDevelopment.Text.Trim();
            businessInfoObj.ExpectProjectInvestment = tbExpectProjectInvestment.Text.Trim();
            businessInfoObj.ContactPhone = tbContactPhone.Text.Trim();
            // isSupport is never null, so this gives the same value as isSupport itself.
            businessInfoObj.IsBrace = isSupport != string.Empty ? isSupport : "";
            businessInfoObj.BusinessAction = businessAction;
            businessInfoObj.SupportDepartment = this.tbSupportDepartment.Text.Trim();
            businessInfoObj.Remarks = this.tbRemarks.Text.Trim();
            
            return businessInfoObj;

        }

        /// <summary>
        /// 设置文本控件文字内容
        /// </summary>
        /// <param name="tb">输入文本控件</param>
        /// <param name="desc">提示文字</param>
        /// <param name="isSetEmpty">是否设置为提示前字符（为true时表示获取焦点的时设置）</param>
        private void SetTextBox(TextBox tb, string desc, bool isSetEmpty)
        {
            // On focus (isSetEmpty true) the box is cleared only if it still shows its hint. On
            // losing focus, blank or whitespace-only text is replaced by the hint. Both paths set
            // a gray foreground. For a box without a hint, desc is empty, so losing focus sets its
            // text to "".
            if (isSetEmpty)
            {
                if (tb.Text == desc)
                {
                    tb.Text = "";
                    Color mycolor = (Color)ColorConverter.ConvertFromString("Gray");
                    tb.Foreground = new SolidColorBrush(mycolor);
                }
                return;
            }
            else
            {
                if (string.IsNullOrEmpty(tb.Text.Trim()))
                {
                    tb.Text = desc;
                    Color mycolor = (Color)ColorConverter.ConvertFromString("Gray");
                    tb.Foreground = new SolidColorBrush(mycolor);
                }
            }
        }

        /// <summary>
        /// Finds the hint by the control's Name, so these cases must match the names given in the
        /// XAML. Unknown names and a null box give an empty string.
        /// </summary>
        private string GetDescByTextBox(TextBox tb)
        {
            string desc = string.Empty;
            if (null != tb)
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
                    default:
                        break;
                }
            }
            return desc;
        }

        /// <summary>
        /// Shared GotFocus handler for the hinted text boxes; senders that are not TextBox controls
        /// are ignored.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tbObj = null;
            if (sender is System.Windows.Controls.TextBox)
            {
                tbObj = sender as System.Windows.Controls.TextBox;
                string desc = GetDescByTextBox(tbObj);
                SetTextBox(tbObj, desc, true);
            }
        }

        /// <summary>
        /// Shared LostFocus handler that puts the hint back when the box has been left empty.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tbObj = null;
            if (sender is System.Windows.Controls.TextBox)
            {
                tbObj = sender as System.Windows.Controls.TextBox;
                string desc = GetDescByTextBox(tbObj);
                SetTextBox(tbObj, desc, false);
            }
        }

        /// <summary>
        /// Marks every key press as handled, so typing is not processed further and the box is
        /// filled only through the selection dialog.
        /// </summary>
        private void SelectType_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }


        /// <summary>
        /// A new TypeSelectedWindow is created and subscribed each time the box gets focus;
        /// ShowDialog blocks here until that window closes.
        /// </summary>
        private void SelectType_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tbObj = null;
            if (sender is System.Windows.Controls.TextBox)
            {
                tbObj = sender as System.Windows.Controls.TextBox;
                // The target text box is passed to the selection window, which receives it as its
                // constructor argument.
                TypeSelectedWindow tsw = new TypeSelectedWindow(tbObj);
                tsw.Owner = this;
                tsw.OnSelectTypeOpDone += new TypeSelectedWindow.OnSelectTypeOpDoneHandle(tsw_OnSelectTypeOpDone);
                tsw.ShowDialog();
            }
        }

        void tsw_OnSelectTypeOpDone(string text, string typeValue, string currentType)
        {
            this.Dispatcher.BeginInvoke(new Action(() => {
               
            }));
        }

        /// <summary>
        /// Uses GroupName and then the button's Name to pick the field and its "1" or "0" value;
        /// unknown names leave the fields unchanged. Unchecking a button does not run this handler,
        /// so a field keeps its last value.
        /// </summary>
        private void Radio_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton)
            {
                RadioButton rb = sender as RadioButton;
                if (rb.GroupName.Equals("RecruitBid"))
                {
                    switch (rb.Name)
                    {
                        case "Yes":
                            isRecruitBid = "1";
                            break;
                        case "NO":
                            isRecruitBid = "0";
                            break;
                        default:
                            break;
                    }
                }
                else if (rb.GroupName.Equals("Brace"))
                { 
                    switch (rb.Name)
                    {
                        case "IsBrace":
                            isSupport = "1";
                            break;
                        case "NoBrace":
                            isSupport = "0";
                            break;
                        default:
                            break;
                    }
                }
                else if (rb.GroupName.Equals("Action"))
                { 
                     switch (rb.Name)
                     {
                         case "Before":
                             businessAction = "1";
                             break;
                         case "Center":
                             businessAction = "0";
                             break;
                         default:
                             break;
                     }
                }
            }
        }

    }
}
