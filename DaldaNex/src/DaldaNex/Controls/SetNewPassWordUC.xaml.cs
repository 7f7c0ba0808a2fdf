/*
 * Runs a three-step password reset inside a user control. In the first step the user enters a
 * phone number and requests a verification code. In the second step the user enters the code and a
 * new password. The third step shows the result. The control is its own DataContext and raises
 * PropertyChanged for CurProgress, IsWaiting, WaitTime, IsSetting and IsSettingComplete, so the
 * XAML can switch panels and show the countdown. A one-second DispatcherTimer counts down while a
 * code request is pending; it is created in the Loaded handler, so the button handlers rely on
 * Loaded having run. Network calls run on a Task and return to the UI thread through
 * Dispatcher.BeginInvoke.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DaldaNex.BaseClass;
using DaldaNex.Helper;

namespace DaldaNex.Controls
{
    /// <summary>
    /// SetNewPassWordUC.xaml 的交互逻辑
    /// </summary>
    public partial class SetNewPassWordUC : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// 手机号码
        /// </summary>
        public string UserMobile { get; set; }
        /// <summary>
        /// The timer decrements this counter and mirrors it into WaitTime as text; it is reset to
        /// 60 when a countdown ends.
        /// </summary>
        int waitTimeValue = 60;//倒数的时间
        DispatcherTimer waitDipatherTimer;//倒计时定时器
        string curProgress = "1";//当前进度 1、获取手机验证码界面 2、输入验证码界面 3、修改密码成功界面
        /// <summary>
        /// 当前进度
        /// </summary>
        public string CurProgress
        {
            get { return curProgress; }
            // btnSet_Click sets this to "2" and a successful reset sets it to "3"; the setter
            // notifies even when the value is unchanged.
            set { curProgress = value; ReportPropertyChanged("CurProgress"); }
        }
        bool isWaiting=false;//是否是等待状态
        /// <summary>
        /// 是否是等待状态
        /// </summary>
        public bool IsWaiting
        {
            get { return isWaiting; }
            set { isWaiting = value; ReportPropertyChanged("IsWaiting"); }
        }

        /// <summary>
        /// Starts as "60" so the display matches waitTimeValue before the first tick.
        /// </summary>
        string waitTime = "60";//等待的时间
        /// <summary>
        /// 倒数的时间数量
        /// </summary>
        public string WaitTime
        {
            get { return waitTime; }
            set { waitTime = value; ReportPropertyChanged("WaitTime"); }
        }
        bool isSettingComplete = false;//设置是否完成
        /// <summary>
        /// 设置是否完成
        /// </summary>
        public bool IsSettingComplete
        {
            get { return isSettingComplete; }
            set { isSettingComplete = value; ReportPropertyChanged("IsSettingComplete"); }
        }
        bool isSetting = true;//设置的时候整个界面可用
        /// <summary>
        /// 设置的时候整个界面可用
        /// </summary>
        public bool IsSetting
        {
            get { return isSetting; }
            set { isSetting = value; ReportPropertyChanged("IsSetting"); }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void ReportPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        public SetNewPassWordUC()
        {
            InitializeComponent();
            // Binding to itself makes the properties above the binding source for this control's
            // XAML.
            DataContext = this;
            this.Loaded += new RoutedEventHandler(SetNewPassWordUC_Loaded);
        }
        /// <summary>
        /// 加载事件，主要是设置定时器参数，重置手机号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SetNewPassWordUC_Loaded(object sender, RoutedEventArgs e)
        {
            // A countdown from 60 takes 61 ticks: sixty ticks bring the counter to 0, and one more
            // stops the timer and restores "60".
            waitDipatherTimer = new DispatcherTimer();
            waitDipatherTimer.Tick += new EventHandler(waitDipatherTimer_Tick);
            waitDipatherTimer.Interval = TimeSpan.FromMilliseconds(1000);
            tbPhone.Text = UserMobile;
        }
        /// <summary>
        /// 倒计时定时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void waitDipatherTimer_Tick(object sender, EventArgs e)
        {
            // For example, a value of 1 becomes 0 and shows "0"; the next tick takes the else
            // branch.
            if (waitTimeValue > 0)
            {
                waitTimeValue--;
                WaitTime = waitTimeValue.ToString();
            }
            else
            {
                waitDipatherTimer.Stop();
                IsWaiting = false;
                waitTimeValue = 60;
                WaitTime = waitTimeValue.ToString();
            }
        }
        /// <summary>
        /// 获取验证码中textbox获得焦点事件
        /// </summary>
        private void tbVerifyNo_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Focusing clears the box, including any code already typed.
            tbVerifyNo.Text = string.Empty;
        }
        /// <summary>
        /// 获取验证码中textbox失去焦点事件
        /// </summary>
        private void tbVerifyNo_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbVerifyNo.Text.Trim()))
            {
                // This placeholder text is rejected by btnSet_Click in the same way as an empty
                // box.
                tbVerifyNo.Text = "请输入验证码";
            }
        }
        /// <summary>
        /// 获取验证码
        /// </summary>
        private void btnGetVerifyNo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Clicks during a countdown are ignored, so only one request is sent per countdown.
            if (IsWaiting)
                return;
            // TrimEnd removes only trailing spaces, and the only check is for emptiness.
            UserMobile = tbPhone.Text.TrimEnd(' ');
            if (string.IsNullOrEmpty(UserMobile))
            {
                MyMessageBox.Show("请输入正确的手机号", "", "");
                return;
            }
            // The countdown starts before the request result is known.
            waitDipatherTimer.Start();
            IsWaiting = true;
            // The request runs off the UI thread; only a failed result is acted on.
            System.Threading.Tasks.Task.Factory.StartNew(()=>
            {
                GetPasswordRet getpasswordResult = HttpRequestAccounts.Call.RequestPostPassword(this.UserMobile);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!getpasswordResult.retbool)
                    {
                        // Once the user has moved to step 2 (IsSettingComplete is true), a late
                        // failure is not shown.
                        if (IsSettingComplete)
                            return;
                        IsWaiting = false;
                        // Setting -1 makes the next tick take the else branch: the timer stops and
                        // the counter returns to 60.
                        waitTimeValue = -1;
                        MyMessageBox.Show(getpasswordResult.Desc, "", "");
                    }
                }));
            });
        }

        /// <summary>
        /// 获取验证码后设置新密码
        /// </summary>
        private void btnSet_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbPhone.Text.Trim()))
            {
                MyMessageBox.Show("请输入手机号", "", "");
                tbPhone.Focus();
                return;
            }
            // The exact placeholder string counts as no code entered.
            if (string.IsNullOrEmpty(tbVerifyNo.Text.Trim()) || tbVerifyNo.Text.Trim().Equals("请输入验证码"))
            {
                MyMessageBox.Show("请输入验证码", "", "");
                return;
            }
            waitDipatherTimer.Stop();
            UserMobile = tbPhone.Text.TrimEnd(' ');
            CurProgress = "2";
            IsSettingComplete = true;
            // Setting IsSettingComplete to true here is what the check in btnGetVerifyNo_Click
            // tests.
            IsSetting = false;
        }
        /// <summary>
        /// 输入验证码后设置密码
        /// </summary>
        private void btnSetComplete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(NewPD.Password) || string.IsNullOrEmpty(ConfirmPD.Password))
            {
                MyMessageBox.Show("密码不能为空，请重新输入！", "", "");
                return;
            }
            // The allowed length is 6 to 20 inclusive: 5 characters are rejected and 20 are
            // accepted.
            if (NewPD.Password.Length < 6 || NewPD.Password.Length > 20)
            {
                MyMessageBox.Show("新密码长度不对，请重新输入！(6－20位)", "", "");
                return;
            }
            if (ConfirmPD.Password.Length < 6 || ConfirmPD.Password.Length > 20)
            {
                MyMessageBox.Show("新密码长度不对，请重新输入！(6－20位)", "", "");
                return;
            }
            string snewpwd = NewPD.Password;
            string snewpwdconfirm = ConfirmPD.Password;
            // The string comparison is ordinal and case-sensitive.
            if (snewpwd != snewpwdconfirm)
            {
                MyMessageBox.Show("新密码与确认密码不匹配，请重新输入！", "", "");
                return;
            }
            // The code is sent as typed, without trimming.
            string randomCode = tbVerifyNo.Text;
            // The button stays disabled until the result arrives, to block repeat submissions;
            // both outcomes enable it again.
            btnSetComplete.IsEnabled = false;
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                bool isSuccess = HttpRequestAccounts.Call.RequestResetPassword(this.UserMobile, randomCode, snewpwd);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    btnSetComplete.IsEnabled = true;
                    if (isSuccess)
                    {
                        // The stored password is updated only after the server reports success.
                        ConfigManager.CurrentPassword = snewpwd;
                        MyMessageBox.Show("修改密码成功。", "", "");
                        this.CurProgress = "3";
                        IsSettingComplete = false;
                        IsSetting = false;
                    }
                    else
                    {
                        MyMessageBox.Show("修改密码失败，请联系系统管理员解决。", "", "");
                    }
                }));
            });
        }
    }
}
