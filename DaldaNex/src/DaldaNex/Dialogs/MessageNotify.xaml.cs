/*
 * Shows a notification window that slides in from the right edge of the work area, stays for at
 * least five seconds, then slides back out and closes. The constructor places the window
 * off-screen and builds the show and hide storyboards on Window.Left. It also starts the close
 * timer, whose tick runs the hide storyboard, and that storyboard's completion closes the window.
 * The close button or the login page's close event can end the window sooner. ContentText and
 * CanClicked are read only in the Loaded handler, so they must be set before the window loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace DaldaNex.Dialogs
{
    /// <summary>
    /// MessageNotify.xaml 的交互逻辑
    /// </summary>
    public partial class MessageNotify : Window
    {
        private readonly double screenWidth;
        private readonly double screenHeight;
        private readonly DispatcherTimer timerClose;
        private readonly Storyboard storyboardShow;
        private readonly Storyboard storyboardHide;
        public Action OwnerCallback { get; set; }
        public string ContentText { get; set; }
        public int SetHeight { get; set; }
        public int SetWidth { get; set; }
        private bool isMouseOver;
        public bool CanClicked { get; set; }
        public MessageNotify()
        {
            InitializeComponent();
            Loaded += MessageNotify_Loaded;

            //获取工作区宽、高度
            screenWidth = SystemParameters.WorkArea.Width;
            screenHeight = SystemParameters.WorkArea.Height;

            //设置win初始坐标，屏幕右下角
            Left = screenWidth;
            // Left at the work area's right edge starts the window just out of view, and Top lines
            // its bottom up with the work area's bottom, using the Height in effect after
            // InitializeComponent.
            Top = screenHeight - Height;

            //动画展示
            //设置显示动画
            storyboardShow = new Storyboard();
            // Over one second, the show animation moves Left to screenWidth minus Width; a
            // 1920-wide work area and a 300-wide window end at 1620.
            DoubleAnimationUsingKeyFrames highShow = new DoubleAnimationUsingKeyFrames();

            //缓动动画
            var doubleShow = new EasingDoubleKeyFrame(screenWidth - Width, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)));
            highShow.KeyFrames.Add(doubleShow);

            storyboardShow.Children.Add(highShow);
            Storyboard.SetTarget(highShow, this);
            Storyboard.SetTargetProperty(highShow, new PropertyPath("(Window.Left)"));

            //隐藏窗口动画
            storyboardHide = new Storyboard();
            highShow = new DoubleAnimationUsingKeyFrames();

            // Hiding animates Left back to screenWidth, the starting position, so the window
            // slides out the way it came.
            doubleShow = new EasingDoubleKeyFrame(screenWidth, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)));
            highShow.KeyFrames.Add(doubleShow);

            storyboardHide.Children.Add(highShow);
            Storyboard.SetTarget(highShow, this);
            Storyboard.SetTargetProperty(highShow, new PropertyPath("(Window.Left)"));
            storyboardHide.Completed += _storyboardHide_Completed;

            //显示5s后关闭
            timerClose = new DispatcherTimer();
            timerClose.Interval = TimeSpan.FromSeconds(5);
            timerClose.Tick += timerClose_Tick;
            // The five seconds count from construction, not from when the slide-in finishes.
            timerClose.Start();

            //开始弹出动画
            storyboardShow.Begin();
            this.MouseEnter += MessageNotify_MouseEnter;
            this.MouseLeave += MessageNotify_MouseLeave;

            Global.LoginPage.CloseEvent += LoginPage_CloseEvent;
            // Detaching on close stops the global login page from holding this window or calling
            // Close on it again.
            this.Closed += (s, args) => Global.LoginPage.CloseEvent -= LoginPage_CloseEvent;
        }

        private void LoginPage_CloseEvent()
        {
            Close();
        }

        private void MessageNotify_MouseLeave(object sender, MouseEventArgs e)
        {
            isMouseOver = false;
        }

        private void MessageNotify_MouseEnter(object sender, MouseEventArgs e)
        {
            isMouseOver = true;
        }

        void MessageNotify_Loaded(object sender, RoutedEventArgs e)
        {
            msgContent.Text = ContentText;
            if (CanClicked)//可点击
            {
                msgContent.Cursor = Cursors.Hand;
                msgContent.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5d9cec"));
            }
        }

        void CloseWindow()
        {
            timerClose.Stop();
            Close();
        }

        void _storyboardHide_Completed(object sender, EventArgs e)
        {
            // The handler removes itself before closing the window.
            this.storyboardHide.Completed -= _storyboardHide_Completed;
            CloseWindow();
        }

        private void timerClose_Tick(object sender, EventArgs e)
        {
            // While the pointer is over the window the timer keeps running, so hiding is tried
            // again on the next tick five seconds later.
            if (isMouseOver)
                return;
            timerClose.Stop();
            storyboardHide.Begin();
        }

        private void CloseBtn_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        //拖动窗口
        private void HeaderBar_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ContentPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The callback runs only when CanClicked is set and a callback exists, and the window
            // stays open afterwards.
            if (CanClicked && OwnerCallback != null)
            {
                OwnerCallback();
            }
        }
    }
}
