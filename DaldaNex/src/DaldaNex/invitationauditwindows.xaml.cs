/*
 * Shows a notification for an invitation awaiting review that slides in from the right edge of the
 * work area, then slides back out and closes. A five second timer starts the hide animation, but
 * only while the mouse is outside the window, so hovering keeps it open until a later tick. Agree
 * and refuse send the result through the invite audit view model after checking the IDs and the
 * locally cached status. The view link opens the audit list window in detail mode.
 */
using DaldaNex.BaseClass;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Input;
using DaldaNex.ViewModels;

namespace DaldaNex
{
    /// <summary>
    /// InvitationAuditWindows.xaml 的交互逻辑
    /// </summary>
    public partial class InvitationAuditWindows : Window
    {
        /// <summary>
        /// Filled by the caller: the name fields feed the text blocks, and both IDs are required
        /// before a review is sent.
        /// </summary>
        public string InviteAuditID = string.Empty;
        public string ProjectCircleId = string.Empty;
        public string InviteName = string.Empty;
        public string ProjectManagerName = string.Empty;
        public string ProjectName = string.Empty;
        public string InvitorPhone = string.Empty;
        public string ManagerPhone = string.Empty;

        readonly double screenWidth;
        readonly double screenHeight;
        readonly DispatcherTimer timerClose;
        readonly Storyboard storyboardShow;
        readonly Storyboard storyboardHide;

        public InvitationAuditWindows()
        {
            InitializeComponent();
            Loaded += InvitationAuditWindows_Loaded;

            screenWidth = SystemParameters.WorkArea.Width;
            screenHeight = SystemParameters.WorkArea.Height;

            double actualScreenWidth = SystemParameters.PrimaryScreenWidth;
            double actualScreenHeight = SystemParameters.PrimaryScreenHeight;

            // Starts with its left edge at the right edge of the work area and its bottom on the
            // work area's bottom.
            Left = screenWidth;
            Top = screenHeight - Height;

            storyboardShow = new Storyboard();
            DoubleAnimationUsingKeyFrames animation = new DoubleAnimationUsingKeyFrames();
            // Shown position: a 1920 wide work area and a 300 wide window slide in to 1620 over
            // one second.
            var easing = new EasingDoubleKeyFrame(screenWidth - Width, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)));
            animation.KeyFrames.Add(easing);
            storyboardShow.Children.Add(animation);
            Storyboard.SetTarget(animation, this);
            Storyboard.SetTargetProperty(animation, new PropertyPath("(Canvas.Left)"));

            storyboardHide = new Storyboard();
            animation = new DoubleAnimationUsingKeyFrames();
            easing = new EasingDoubleKeyFrame(screenWidth, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)));
            animation.KeyFrames.Add(easing);
            storyboardHide.Children.Add(animation);
            Storyboard.SetTarget(animation, this);
            Storyboard.SetTargetProperty(animation, new PropertyPath("(Canvas.Left)"));
            storyboardHide.Completed += _storyboardHide_Completed;

            timerClose = new DispatcherTimer();
            timerClose.Interval = TimeSpan.FromSeconds(5);    //弹出后5秒消失
            timerClose.Tick += timerClose_Tick;
            // The timer and the show animation both start in the constructor, so the five seconds
            // count from creation.
            timerClose.Start();

            storyboardShow.Begin();

            MouseEnter += InvitationAuditWindows_MouseEnter;
            MouseLeave += InvitationAuditWindows_MouseLeave;

            Global.LoginPage.CloseEvent += LoginPage_CloseEvent;
            this.Closed += (s, args) => Global.LoginPage.CloseEvent -= LoginPage_CloseEvent;
        }

        void InvitationAuditWindows_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribes to the login page close event again on load, with its own removal on
            // Closed.
            Global.LoginPage.CloseEvent += LoginPage_CloseEvent;
            this.Closed += (s, args) => Global.LoginPage.CloseEvent -= LoginPage_CloseEvent;
        }

        void LoginPage_CloseEvent()
        {
            this.Close();
        }

        /// <summary>
        /// Set by mouse enter and leave; the close timer reads it to postpone hiding.
        /// </summary>
        bool isMouseOver;
        void InvitationAuditWindows_MouseLeave(object sender, MouseEventArgs e)
        {
            isMouseOver = false;
        }

        void InvitationAuditWindows_MouseEnter(object sender, MouseEventArgs e)
        {
            isMouseOver = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Copies the caller's names into the text blocks, so those fields must be set before
            // this runs.
            InvitorName.Text = InviteName;
            RMangerName.Text = ProjectManagerName;
            CircleName.Text = ProjectName;
        }

        private void CloseWindow()
        {
            // Stopping the timer keeps a pending tick from starting the hide animation after the
            // window has closed.
            timerClose.Stop();//停止计时

            Close();
        }

        void _storyboardHide_Completed(object sender, EventArgs e)
        {
            // Detaches itself before closing, so this handler runs at most once.
            storyboardHide.Completed -= _storyboardHide_Completed;
            CloseWindow();
        }

        /// <summary>
        /// 关闭
        /// </summary>
        void timerClose_Tick(object sender, EventArgs e)
        {
            // While the window is hovered, the timer keeps running and this check repeats every
            // five seconds.
            if (isMouseOver)
                return;

            timerClose.Stop();
            storyboardHide.Begin();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        private void BtnRefuse_Click(object sender, RoutedEventArgs e)
        {
            // Refuse sends type "0"; agree sends "1".
            InviteAuditByType("0");
        }

        private void BtnAgree_Click(object sender, RoutedEventArgs e)
        {
            InviteAuditByType("1");
        }

        private void InviteAuditByType(string type)
        {
            if (string.IsNullOrEmpty(InviteAuditID))
            {
                MyMessageBox.Show("邀请审核ID为空！");
                return;
            }
            if (string.IsNullOrEmpty(ProjectCircleId))
            {
                MyMessageBox.Show("邀请审核项目圈ID为空！");
                return;
            }

            // A cached item whose AuditStatus is anything but "0" counts as already reviewed; when
            // no cached item exists, the review goes ahead.
            var model = InviteAuditeViewModel.Call.GetInviteAuditItem(InviteAuditID);//本地直接取审核项目数据
            if (model != null && model.AuditStatus != "0")
            {
                MyMessageBox.Show("该项邀请已被审核！");
                return;
            }

            // Closing first stops the timer and removes the notification before the view model
            // call runs.
            CloseWindow();
            InviteAuditeViewModel.Call.InviteAudit(InviteAuditID, ProjectCircleId, type);
        }

        private void BtnView_Click(object sender, MouseButtonEventArgs e)
        {
            if (string.IsNullOrEmpty(InviteAuditID))
            {
                MyMessageBox.Show("邀请审核ID为空！");
                return;
            }

            CloseWindow();

            // Loads this invitation's detail and the list before showing the list window modally
            // in detail mode.
            DaldaNex.ViewModels.InviteAuditeViewModel.Call.LoadInviteAuditeDetail(InviteAuditID);
            DaldaNex.ViewModels.InviteAuditeViewModel.Call.LoadInviteAuditeList();

            var window = new Dialogs.InvitationAuditListWindow();
            window.IsDetail = true;
            window.ShowDialog();
        }
    }
}
