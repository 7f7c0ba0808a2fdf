/*
 * Shows a themed, borderless, topmost modal message window and reports which button closed it.
 * MyMessageBox builds a MyMessageBoxWindows, fills its Message and ButtonText dependency
 * properties, then calls ShowDialog. Each button handler stops the timer, sets DialogResult and
 * closes, and the helpers turn that result into OK or Cancel. On load the window passes its native
 * handle to NativeMethods, switches to a single-button layout if ButtonText2 is empty, and may
 * start a timer that closes it with a true result. The login page's CloseEvent or a call to
 * CloseByValue can also close it from outside.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using DaldaNex.Helper;
using System.Timers;

namespace DaldaNex {
    /// <summary>
    /// MyMessageBoxWindows.xaml 的交互逻辑
    /// </summary>
    public partial class MyMessageBoxWindows : Window {

        public BitmapImage OKButtonSource;
        /// <summary>
        /// Auto-close timer. Its Elapsed event runs on a thread-pool thread, so its handler must go
        /// through the Dispatcher to touch the window; every close path stops it so no later tick
        /// tries to close the window again.
        /// </summary>
        System.Timers.Timer timer = new System.Timers.Timer();

        public MyMessageBoxWindows() {
            InitializeComponent();

            // The Closed handler below detaches from the login page's event again, so that event
            // does not keep a closed window reachable or call Close on it later.
            Global.LoginPage.CloseEvent += LoginPage_CloseEvent;
            this.Closed += (s, args) => Global.LoginPage.CloseEvent -= LoginPage_CloseEvent;

            // Picks colours, tip icon and button styles from the running SysVersion; for any other
            // value the XAML defaults stay.
            if (Global.SystemVersion.AskVersion == Global.SysVersion) {

                borderBK.Background = UtilityHelper.GetSolidColorBrush("#16be84");
                borderTip.Background = UtilityHelper.GetSolidColorBrush("#16be84");
                Uri imgSource = new Uri(@"pack://siteoforigin:,,,./Photo/QuestionPic/tw_Tip.png",
                                                         UriKind.RelativeOrAbsolute);
                tipImag.Source = new BitmapImage(imgSource);
                button2.Style = this.Resources["btnOKButtonO"] as System.Windows.Style;
                buttoncancle.Style = this.Resources["btnCancleBtnO"] as System.Windows.Style;
                okBtn.Style = this.Resources["btnOKButtonO"] as System.Windows.Style;
                bottomborder.Background = UtilityHelper.GetSolidColorBrush("#f3fbf8");

            } else if (Global.SystemVersion.ExpertVersion == Global.SysVersion) {

                borderBK.Background = UtilityHelper.GetSolidColorBrush("#5d9cec");
                borderTip.Background = UtilityHelper.GetSolidColorBrush("#5d9cec");
                Uri imgSource = new Uri(@"pack://siteoforigin:,,,./Photo/pic/icon-notice.png",
                                                         UriKind.RelativeOrAbsolute);
                tipImag.Source = new BitmapImage(imgSource);
                button2.Style = this.Resources["btnOKButton1"] as System.Windows.Style;
                bottomborder.Background = UtilityHelper.GetSolidColorBrush("#dfebf7");
                buttoncancle.Style = this.Resources["btnCancleBtn1"] as System.Windows.Style;
                okBtn.Style = this.Resources["btnOKButton1"] as System.Windows.Style;


            }
        }

        /// <summary>
        /// Closes without setting DialogResult, so ShowDialog returns false, which ShowMessage and
        /// ShowMessageBox map to Cancel.
        /// </summary>
        private void LoginPage_CloseEvent() {
            timer.Stop();
            this.Close();
        }

        /// <summary>
        /// When true, window_Loaded_1 starts the auto-close timer with Interval; both are read only
        /// at load, so they must be set before ShowDialog.
        /// </summary>
        public bool UserTimer {
            get;
            set;
        }

        /// <summary>
        /// Auto-close delay in milliseconds, handed to System.Timers.Timer, which rejects zero or
        /// negative values.
        /// </summary>
        public double Interval {
            get;
            set;
        }

        public String Message {
            get { return (String)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// Registered as dependency properties so the XAML can bind text and buttons to them; null
        /// metadata gives no default and no change callback.
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message",
                                        typeof(String),
                                        typeof(MyMessageBoxWindows),
                                        null);

        public String ButtonText1 {
            get { return (String)GetValue(ButtonText1Property); }
            set { SetValue(ButtonText1Property, value); }
        }

        public static readonly DependencyProperty ButtonText1Property =
            DependencyProperty.Register("ButtonText1",
                                        typeof(String),
                                        typeof(MyMessageBoxWindows),
                                        null);

        public String ButtonText2 {
            get { return (String)GetValue(ButtonText2Property); }
            set { SetValue(ButtonText2Property, value); }
        }

        public static readonly DependencyProperty ButtonText2Property =
            DependencyProperty.Register("ButtonText2",
                                        typeof(String),
                                        typeof(MyMessageBoxWindows),
                                        null);

        /// <summary>
        /// Mouse-down handler for the first button, which counts as cancel: ShowDialog then returns
        /// false.
        /// </summary>
        private void button1_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            timer.Stop();
            this.DialogResult = false;
            this.Close();
        }

        #region 窗体拖动

        /// <summary>
        /// Lets the borderless window be dragged by its background; DragMove is only valid while
        /// the left button is held, hence the check.
        /// </summary>
        private void BackGround_MouseMove(object sender, MouseEventArgs e) {
            if (e.LeftButton == MouseButtonState.Pressed) {
                this.DragMove();
            }
        }

        #endregion

        /// <summary>
        /// Stops the timer first so the interval cannot fire again, then queues the close at Send
        /// priority on the UI thread, because DialogResult and Close may only be used from the
        /// thread that owns the window.
        /// </summary>
        private void TimerOut(Object sender, ElapsedEventArgs arg) {

            try {
                this.timer.Stop();
                this.Dispatcher.BeginInvoke(new ThreadDelegate(() => {
                    this.DialogResult = true;
                    this.Close();
                }), System.Windows.Threading.DispatcherPriority.Send);

            } catch (Exception ex) {
                Global.Log.Error("messagebox close exceptioned,the reason is:" + ex.Message.ToString());
            }

        }

        private void window_Loaded_1(object sender, RoutedEventArgs e) {

            try {
                // The native handle exists once the window has loaded; it is passed to
                // NativeMethods.SetWindowNoBorder.
                Int32 handle = new System.Windows.Interop.WindowInteropHelper(this).Handle.ToInt32();
                IntPtr handles = new IntPtr(handle);
                NativeMethods.SetWindowNoBorder(handles);

                // With no second button text the two-button grid is hidden and the single okBtn
                // shown; Hidden keeps the grid's layout space, unlike Collapsed.
                if (string.IsNullOrEmpty(this.ButtonText2)) {
                    this.grid.Visibility = System.Windows.Visibility.Hidden;
                    this.okBtn.Visibility = System.Windows.Visibility.Visible;
                }


                #region 自动关闭
                // Set up on load so values assigned after construction are used; with an Interval
                // of 3000 the window closes with true about three seconds after it loads.
                if (UserTimer) {

                    this.timer.Interval = Interval;
                    this.timer.Elapsed += TimerOut;
                    this.timer.Start();
                }
                #endregion

            } catch (Exception ex) {

            }
        }

        /// <summary>
        /// Closes the window from any thread with the given result. The IsLoaded check means a
        /// close requested before the window has loaded, or after it has unloaded, does nothing.
        /// </summary>
        public void CloseByValue(bool value) {

            try {
                this.Dispatcher.BeginInvoke(new ThreadDelegate(() => {
                    this.timer.Stop();
                    if (this.IsLoaded) {
                        this.DialogResult = value;
                        this.Close();
                    }
                }), System.Windows.Threading.DispatcherPriority.Send);

            } catch (Exception ex) {
                Global.Log.Error("messagebox close by value failed:" + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Close icon: closes without a DialogResult, so ShowDialog returns false.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, RoutedEventArgs e) {
            timer.Stop();
            this.Close();
        }

        /// <summary>
        /// Hover effect for TextBlock buttons; e.Source must be a TextBlock or the cast throws.
        /// MouseLeave restores the resting image and grey text.
        /// </summary>
        private void button1_MouseEnter(object sender, MouseEventArgs e) {

            Uri imgInitSource = new Uri(@"pack://siteoforigin:,,,./Photo/pic/btn-on.png", UriKind.RelativeOrAbsolute);
            ImageBrush brush = new ImageBrush();
            brush.ImageSource = new BitmapImage(imgInitSource);

            ((TextBlock)e.Source).Background = brush;
            ((TextBlock)e.Source).Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1456a2"));
        }

        private void button1_MouseLeave(object sender, MouseEventArgs e) {
            Uri imgInitSource = new Uri(@"pack://siteoforigin:,,,./Photo/pic/btn-0.png",
                                         UriKind.RelativeOrAbsolute);
            ImageBrush brush = new ImageBrush();
            brush.ImageSource = new BitmapImage(imgInitSource);

            ((TextBlock)e.Source).Background = brush;
            ((TextBlock)e.Source).Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#666666"));
        }

        /// <summary>
        /// Both confirm buttons end the dialog with true; buttoncancle ends it with false.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e) {
            timer.Stop();
            this.DialogResult = true;
            this.Close();
        }

        private void okBtn_Click(object sender, RoutedEventArgs e) {
            timer.Stop();
            this.DialogResult = true;
            this.Close();
        }

        private void buttoncancle_Click(object sender, RoutedEventArgs e) {
            timer.Stop();
            this.DialogResult = false;
            this.Close();
        }
    }


    /// <summary>
    /// Wraps one MyMessageBoxWindows per instance, so a caller can show it and later close it from
    /// elsewhere through Close.
    /// </summary>
    public class MyMessageBox {

        /// <summary>
        /// 每次创建一个实例
        /// </summary>
        private MyMessageBoxWindows boxWindow;

        /// <summary>
        /// Only stores settings on the window; nothing is shown until ShowMessage.
        /// </summary>
        public MyMessageBox(string message, string caption, bool useTimer = false, double intervals = 0) {

            boxWindow = new MyMessageBoxWindows();
            boxWindow.Topmost = true;
            boxWindow.Title = caption;
            boxWindow.Message = message;
            boxWindow.UserTimer = useTimer;
            boxWindow.Interval = intervals;
        }

        /// <summary>
        /// Asks the window to close with the given result and drops the reference, so a second call
        /// does nothing.
        /// </summary>
        public void Close(bool value) {

            try {
                if (boxWindow != null) {
                    boxWindow.CloseByValue(value);
                    boxWindow = null;
                }
            } catch (Exception ex) {

            }
        }

        /// <summary>
        /// Blocks until the window closes. ButtonText2 is set only when non-empty, so empty text
        /// keeps the single-button layout.
        /// </summary>
        public MessageBoxResult ShowMessage(string buttonText1, string buttonText2) {

            try {

                boxWindow.ButtonText1 = buttonText1;
                if (!string.IsNullOrEmpty(buttonText2)) {

                    boxWindow.ButtonText2 = buttonText2;
                }
                boxWindow.button2.Focus();
                // A true DialogResult, from a confirm button or the timer, gives OK; false from
                // cancel, the close icon or outside closes gives Cancel.
                return boxWindow.ShowDialog().Value ? MessageBoxResult.OK : MessageBoxResult.Cancel;

            } catch (Exception ex) {

                // On any failure the window is closed if it was created, the error logged, and
                // Cancel returned.
                if (boxWindow != null)
                    boxWindow.Close();

                Global.Log.Error("show my message box failed,the reason is:" + ex.Message.ToString());

                return MessageBoxResult.Cancel;

            }

        }

        /// <summary>
        /// Single-button notice: ButtonText2 is never set, so on load only okBtn shows, labelled
        /// with buttonText1 or the default text when that is empty.
        /// </summary>
        public static MessageBoxResult Show(string message, string caption = "", string buttonText1 = "") {

            MyMessageBoxWindows boxWindow = null;
            try {

                boxWindow = new MyMessageBoxWindows();
                boxWindow.Topmost = true;
                boxWindow.Title = caption;
                boxWindow.Message = message;

                // Messages longer than 28 characters get a 550-wide window and 400 text width so
                // they wrap: 30 characters take this path, 28 do not. A null message throws here
                // and is logged by the catch.
                if (message.Length > 28) {
                    boxWindow.Width = 550;
                    boxWindow.tb_Mes.MaxWidth = 400;
                }

                boxWindow.UserTimer = false;

                if (string.IsNullOrEmpty(buttonText1)) {
                    buttonText1 = "确定";
                }

                boxWindow.ButtonText1 = buttonText1;
               
                boxWindow.okBtn.Focus();

                bool result = boxWindow.ShowDialog().Value;
            } catch (Exception ex) {

                if (boxWindow != null)
                    boxWindow.Close();

                Global.Log.Error("show my message box failed,the reason is:" + ex.Message.ToString());

            }

            return MessageBoxResult.Cancel;
        }

        /// <summary>
        ///  show modal dialog
        /// </summary>
        /// <param name="message"></param>
        /// <param name="caption"></param>
        /// <param name="buttonText1"></param>
        /// <param name="buttonText2"></param>
        /// <returns></returns>
        public static MessageBoxResult ShowMessageBox(string message, string caption, string buttonText1, string buttonText2) {

            // Two-button variant. Both texts are set directly, so an empty buttonText2 still falls
            // back to okBtn at load.
            MyMessageBoxWindows boxWindow = null;
            try {

                boxWindow = new MyMessageBoxWindows();
                boxWindow.Topmost = true;
                boxWindow.Title = caption;
                boxWindow.Message = message;
                if (message.Length > 28) {
                    boxWindow.Width = 550;
                    boxWindow.tb_Mes.MaxWidth = 400;
                }
                boxWindow.UserTimer = false;
                boxWindow.ButtonText1 = buttonText1;
                boxWindow.ButtonText2 = buttonText2;
                boxWindow.button2.Focus();
                return boxWindow.ShowDialog().Value ? MessageBoxResult.OK : MessageBoxResult.Cancel;

            } catch (Exception ex) {

                if (boxWindow != null)
                    boxWindow.Close();

                Global.Log.Error("show my message box failed,the reason is:" + ex.Message.ToString());

                return MessageBoxResult.Cancel;

            }
        }
    }
}
