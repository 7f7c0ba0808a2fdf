/*
 * Code-behind for a WPF page that shows the signed-in user's profile and lets them change their
 * password. On load it starts two separate fills. One reads the avatar path and company contact
 * from the local SQLite client into the name and phone fields. The other fetches the staff record
 * over HTTP and marshals department, expert details, star image, scores and nine medal badges onto
 * the UI thread. The password button checks the two PasswordBox entries, sends the change with the
 * stored current password, and on success writes the new one back to ConfigManager so later
 * changes start from it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DaldaNex.BaseClass;

namespace DaldaNex.ConfigControl
{
    /// <summary>
    /// Interaction logic for PersonalInfoPage.xaml
    /// </summary>
    public partial class PersonalInfoPage : Page
    {
        public PersonalInfoPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// LoadDetailInfo runs only to its first await before loadYwExpertInfo starts.
        /// loadYwExpertInfo has no await, so its HTTP calls finish on this thread before the
        /// handler returns. Neither Task is awaited, so the handler does not wait for the SQLite
        /// results.
        /// </summary>
        private void Page_Loaded_1(object sender, RoutedEventArgs e)
        {
            LoadDetailInfo(Global.YwEnterCode, Helper.ConfigManager.CurrentUserName);
            loadYwExpertInfo(Helper.ConfigManager.CurrentUserName);
        }

        /// <summary>
        /// Fetches the staff record for the account and, when one exists, queues every
        /// staff-related control update through the Dispatcher; it runs synchronously up to that
        /// BeginInvoke call.
        /// </summary>
        private async Task loadYwExpertInfo(string account)
        {
            // Assigning the lambda to this ThreadDelegate variable gives it a concrete delegate
            // type, which Dispatcher.BeginInvoke needs because it accepts a Delegate rather than a
            // bare lambda.
            ThreadDelegate dilegate = null;
            Ywstaffroles ywstaff = Global.HttpClient.YwGetStaffInfo(account);
            // A null record ends the method with all staff-related controls left as declared in
            // XAML.
            if (ywstaff == null)
            {
                return;
            }
            else
            {
                // Runs with the record before the UI update is queued; the score, star and medal
                // fields are read only inside the queued lambda, after this call has returned.
                Global.HttpClient.YwGetStaffMedalScoreStar(ywstaff, account);
                // BeginInvoke queues the update on the page's UI thread and returns without
                // waiting, so this method ends before the controls change.
                this.Dispatcher.BeginInvoke((dilegate = () =>
                {
                    depart.Text = ywstaff.department;
                    parent_depart.Text = ywstaff.parentDept;
                    position.Text = ywstaff.subject;

                    #region 隐藏显示专家描述和咨询流程
                    // Case-insensitive, so "y" also marks an expert. For non-experts neither grid
                    // is touched and both keep their XAML visibility.
                    if (ywstaff.is_expert.Equals("Y", StringComparison.OrdinalIgnoreCase))
                    {
                        expert_desc_grid.Visibility = System.Windows.Visibility.Visible;
                        // An empty description leaves any earlier text and tooltip in place.
                        if (!string.IsNullOrEmpty(ywstaff.staff_desc))
                        {
                            expert_desc.Text = ywstaff.staff_desc;
                            expert_desc.ToolTip = ywstaff.staff_desc;
                        }

                        if (ywstaff.shortFlow.Count > 0)
                        {
                            shortprocess_grid.Visibility = System.Windows.Visibility.Visible;
                            // Steps are joined with commas, e.g. a flow of A, B, C shows as
                            // "A,B,C"; the same string is used for the tooltip.
                            shortprocess.Text = string.Join(",", ywstaff.shortFlow.ToArray());
                            shortprocess.ToolTip = string.Join(",", ywstaff.shortFlow.ToArray());
                        }
                        else
                        {
                            shortprocess_grid.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                    #endregion

                    // The star image is looked up by account through Global, not taken from the
                    // staff record.
                    starImage.ImageSource = Global.GetStarLevelImgUir(account);

                    // Reused for each medal below; each badge is given its own new BitmapImage.
                    BitmapImage imageSource = null;
                    CurrentMonthScore.Text = ywstaff.JF_Cur_Month.ToString();
                    TotalScore.Text = ywstaff.JF_Total.ToString();

                    #region 勋章展示
                    // Each of the nine medals follows this pattern: a count above zero shows the
                    // _1 image, sets the border tooltip to that medal's description and shows the
                    // count; zero or less shows the _2 image and collapses the count, leaving the
                    // tooltip unchanged. Site-of-origin pack URIs resolve against the
                    // application's launch location, so Photo/Medal must sit there.
                    if (ywstaff.VictoryNum > 0)
                    {
                        imageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/v_1.png"));
                        vIB.ImageSource = imageSource;
                        border_vIB.ToolTip = ywstaff.Victory_DESC;
                        this.vNum.Visibility = System.Windows.Visibility.Visible;
                        this.vNum.Text = ywstaff.VictoryNum.ToString();
                    }
                    else
                    {
                        imageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/v_2.png"));
                        vIB.ImageSource = imageSource;
                        this.vNum.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    if (ywstaff.SMNum > 0)
                    {
                        imageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/sm_1.png"));
                        smIB.ImageSource = imageSource;
                        border_smIB.ToolTip = ywstaff.SM_DESC;
                        this.smNum.Visibility = System.Windows.Visibility.Visible;
                        this.smNum.Text = ywstaff.SMNum.ToString();
                    }
                    else
                    {
                        imageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/sm_2.png"));
                        smIB.ImageSource = imageSource;
                        this.smNum.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    if (ywstaff.FeNum > 0)
                    {
                        imageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/tr_1.png"));
                        trIB.ImageSource = imageSource;
                        border_trIB.ToolTip = ywstaff.Fe_DESC;
                        this.trNum.Visibility = System.Windows.Visibility.Visible;
                        this.trNum.Text = ywstaff.FeNum.ToString();
                    }
                    else
                    {
                        imageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/tr_2.png"));
                        trIB.ImageSource = imageSource;
                        this.trNum.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    if (ywstaff.LightSpeedNum > 0)
                    {
                        imageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/gs_1.png"));
                        gsIB.ImageSource = imageSource;
                        border_gsIB.ToolTip = ywstaff.GS_DESC;
                        this.gsNum.Visibility = System.Windows.Visibility.Visible;
                        this.gsNum.Text = ywstaff.LightSpeedNum.ToString();
                    }
                    else
                    {
                        imageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/gs_2.png"));
                        gsIB.ImageSource = imageSource;
                        this.gsNum.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    if (ywstaff.WarmHeartNum > 0)
                    {
                        imageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/lx_1.png"));
                        lxIB.ImageSource = imageSource;
                        border_lxIB.ToolTip = ywstaff.NX_DESC;
                        this.lxNum.Visibility = System.Windows.Visibility.Visible;
                        this.lxNum.Text = ywstaff.WarmHeartNum.ToString();
                    }
                    else
                    {
                        imageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/lx_2.png"));
                        lxIB.ImageSource = imageSource;
                        this.lxNum.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    if (ywstaff.BlackNum > 0)
                    {
                        imageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/hd_1.png"));
                        hdIB.ImageSource = imageSource;
                        border_hdIB.ToolTip = ywstaff.HD_DESC;
                        this.hdNum.Visibility = System.Windows.Visibility.Visible;
                        this.hdNum.Text = ywstaff.BlackNum.ToString();
                    }
                    else
                    {
                        imageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/hd_2.png"));
                        hdIB.ImageSource = imageSource;
                        this.hdNum.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    if (ywstaff.FriendshipNum > 0)
                    {
                        imageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/yy_1.png"));
                        yyIB.ImageSource = imageSource;
                        border_yyIB.ToolTip = ywstaff.YY_DESC;
                        this.yyNum.Visibility = System.Windows.Visibility.Visible;
                        this.yyNum.Text = ywstaff.FriendshipNum.ToString();
                    }
                    else
                    {
                        imageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/yy_2.png"));
                        yyIB.ImageSource = imageSource;
                        this.yyNum.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    if (ywstaff.MacdaddyNum > 0)
                    {
                        imageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/wrm_1.png"));
                        wrmIB.ImageSource = imageSource;
                        border_wrmIB.ToolTip = ywstaff.WRM_DESC;
                        this.wrmNum.Visibility = System.Windows.Visibility.Visible;
                        this.wrmNum.Text = ywstaff.MacdaddyNum.ToString();
                    }
                    else
                    {
                        imageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/wrm_2.png"));
                        wrmIB.ImageSource = imageSource;
                        this.wrmNum.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    // Last medal, same rules: a ZGnum of 3 shows zg_1.png with "3" visible, while
                    // 0 shows zg_2.png with the count hidden.
                    if (ywstaff.ZGnum > 0)
                    {
                        imageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/zg_1.png"));
                        zgIB.ImageSource = imageSource;
                        border_zgIB.ToolTip = ywstaff.ZG_DESC;
                        this.zgNum.Visibility = System.Windows.Visibility.Visible;
                        this.zgNum.Text = ywstaff.ZGnum.ToString();
                    }
                    else
                    {
                        imageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/zg_2.png"));
                        zgIB.ImageSource = imageSource;
                        this.zgNum.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    #endregion
                }));
            }
        }


        /// <summary>
        /// 加载个人详细信息
        /// </summary>
        /// <returns></returns>
        private async Task LoadDetailInfo(string entercode, string account)
        {
            try
            {
                // The avatar lookup is awaited first; the contact query starts only after it
                // completes.
                string url = await Global.SQLiteClient.GetAvaterAsync(account);
                // A null or empty result falls back to the default avatar under the site-of-origin
                // Photo folder.
                if (string.IsNullOrEmpty(url))
                {
                    url = @"pack://siteoforigin:,,,./Photo/avater/default.jpg";
                }
                // The contact is keyed by both the enter code and the account.
                CompanyContact contact = await Global.SQLiteClient.QueryCompanyContact(entercode, account);
                // No matching contact leaves the name and phone fields unchanged.
                if (contact != null)
                {
                    name.Text = contact.Name;
                    mobile.Text = contact.Mobile;
                    // Both the mobile and phone fields show the contact's Mobile value.
                    phoneNumber.Text = contact.Mobile;
                }
            }
            catch (Exception ex)
            {
                // A failure in either query is logged with the account and not shown to the user;
                // fields set before the failure stay set.
                Global.Log.Error("load detail info of " + account + " failed,the reason is:" + ex.Message.ToString());
            }
        }


        /// <summary>
        /// Uses the current password held in ConfigManager, not one typed on the page, as the old
        /// password.
        /// </summary>
        private void Password_Clicked_1(object sender, RoutedEventArgs routedEventArgs)
        {
            string cpassword = Helper.ConfigManager.CurrentPassword;
            string npassword = string.Empty;
            string confirmpassowrd = string.Empty;
            try
            {
                // Emptiness is checked before the match test, so two empty boxes get the
                // empty-password message rather than passing as equal.
                if (string.IsNullOrEmpty(Qnewpwd .Password )|| string.IsNullOrEmpty(Qconfirmpwd .Password ))
                {
                    MyMessageBox.Show ("密码不能为空，请重新输入！", "", "");
                    return;
                }
                npassword = Qnewpwd.Password;
                confirmpassowrd = Qconfirmpwd.Password;
                // Ordinal comparison: any difference in case or whitespace counts as a mismatch.
                if (npassword != confirmpassowrd)
                {
                    MyMessageBox.Show ("新密码与确认密码不匹配，请重新输入！","","");
                    return;
                }
                // The request is not awaited, so the UI thread waits here until the call returns
                // or throws.
                bool status = Global.HttpClient.RequestModifyPassword(Helper.ConfigManager.CurrentUserName, cpassword, npassword);
                if (status == true)
                {
                    // Stored only after the server reports success, so a refused or thrown request
                    // keeps the old password as current for the next attempt.
                    Helper.ConfigManager.CurrentPassword = npassword;                    
                    MyMessageBox.Show ("修改密码成功。", "", "");
                }
                else
                {
                    MyMessageBox.Show ("修改密码失败，请联系系统管理员解决。", "", "");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the user name and reported with the same message as a
                // refused request.
                Global.Log.Error("modify password of " + Helper.ConfigManager.CurrentUserName + " failed,the reason is:" + ex.Message.ToString());
                MyMessageBox.Show ("修改密码失败，请联系系统管理员解决。", "", "");
            }
        }
    }
}
