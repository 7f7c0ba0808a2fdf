/*
 * Builds the settings window: a left-hand list of tab entries whose selection switches a frame
 * between settings pages. The pages are static, so every ConfigWindow instance shows the same page
 * objects and their state. Each window creates its own tab controls. The constructor ties the
 * window's lifetime to the login page's close event. Closing the window stops audio playback,
 * clears the global reference to it and brings the main window back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DaldaNex.ConfigControl;
using DaldaNex.Controls;
using DaldaNex.Helper;

namespace DaldaNex
{
    /// <summary>
    /// ConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigWindow : Window
    {
        //配置文件的各个标签页
        static PersonalInfoPage personalInfoPage = new PersonalInfoPage();         //个人信息
        YwConfigControl personInfoYwConfigControl = new YwConfigControl();
        static AlertSettingPage alertSettingPage = new AlertSettingPage();        //提醒设置
        YwConfigControl alertSettingYwConfigControl = new YwConfigControl();
        static OperationSettingInfoPage operationSettingInfoPage = new OperationSettingInfoPage();       //操作设置
        YwConfigControl OperationSettingInfoYwConfigControl = new YwConfigControl();
        static NetworkAndServerPage networkAndServerPage = new NetworkAndServerPage();    //网络及服务器
        YwConfigControl networkAndServerYwConfigControl = new YwConfigControl();
        static ServiceStatePage serviceStatePage = new ServiceStatePage();                //服务状态
        static About aboutPage = new About();                                    //关于
        YwConfigControl aboutYwConfigControl = new YwConfigControl();
        static ShouldKnownPage skpage = new ShouldKnownPage();
        YwConfigControl shouldknownConfigControl = new YwConfigControl();
        YwConfigControl newPasswordConfigControl = new YwConfigControl();
        static CommonWordsPage cwPage = new CommonWordsPage();
        YwConfigControl commonWordsControl = new YwConfigControl();

        /// <summary>
        /// 配置窗口的构造
        /// </summary>
        public ConfigWindow()
        {
            try
            {
                InitializeComponent();
                // Owner is set so the window stays tied to the application's main window.
                this.Owner = Application.Current.MainWindow;
                // Lets the login page close this window; the Closed handler below removes the
                // subscription so the long-lived login page stops referencing a closed window.
                Global.LoginPage.CloseEvent += LoginPage_CloseEvent;
                this.Closed += (s, args) => Global.LoginPage.CloseEvent -= LoginPage_CloseEvent;
            }
            catch (Exception ex)
            {
                // Only the message is logged and the window is still returned, possibly
                // half-initialized; if InitializeComponent throws, the close-event subscription is
                // never made.
                Global.Log.Error("init configwindow component failed,the reason is:" + ex.Message.ToString());
            }
        }

        void LoginPage_CloseEvent()
        {
            Close();
        }

        /// <summary>
        /// 配置窗口的载入
        /// </summary>
        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            // Sizes the root grid to the window's own dimensions.
            grid.Height = this.Height;
            grid.Width = this.Width;

            personInfoYwConfigControl.Mycontent = "个人信息";
            alertSettingYwConfigControl.Mycontent = "提醒设置";
            OperationSettingInfoYwConfigControl.Mycontent = "操作设置";
            commonWordsControl.Mycontent = "常用语设置";
            networkAndServerYwConfigControl.Mycontent = "网络及服务器";
            aboutYwConfigControl.Mycontent = "关于";
            newPasswordConfigControl.Mycontent = "修改密码";

            // The order of these Add calls fixes each tab's index, and list_SelectionChanged_1
            // maps indices to pages by that order, e.g. index 3 is commonWordsControl showing
            // cwPage; reordering here requires matching changes there.
            list.Items.Add(personInfoYwConfigControl);
            list.Items.Add(alertSettingYwConfigControl);
            list.Items.Add(OperationSettingInfoYwConfigControl);
            list.Items.Add(commonWordsControl);
            list.Items.Add(networkAndServerYwConfigControl);
            list.Items.Add(aboutYwConfigControl);

            list.SelectedIndex = 0;

            // Highlights the first tab and shows its page directly, matching the selection set
            // just above.
            personInfoYwConfigControl.Background = Brushes.White;
            frame.Navigate(personalInfoPage);
        }

        /// <summary>
        /// 配置窗口的选择改变
        /// </summary>
        private void list_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            //方便修改样式
            foreach (YwConfigControl item in list.Items)
            {
                // Every tab is reset to the grey background first, so only the selected tab ends
                // up white; the cast assumes every list item is a YwConfigControl.
                item.Background = UtilityHelper.GetSolidColorBrush("#f4f4f4");
            }

            // An index outside 0 to 5, such as -1 when nothing is selected, matches no branch, so
            // only the reset above takes effect.
            if (list.SelectedIndex == 0)  //个人设置
            {
                personInfoYwConfigControl.Background = Brushes.White;
                frame.Navigate(personalInfoPage);
            }
            else if (list.SelectedIndex == 1)  //提醒设置
            {
                alertSettingYwConfigControl.Background = Brushes.White;
                frame.Navigate(alertSettingPage);
            }
            else if (list.SelectedIndex == 2)//操作
            {
                OperationSettingInfoYwConfigControl.Background = Brushes.White;
                frame.Navigate(operationSettingInfoPage);
            }
            else if (list.SelectedIndex == 3)//常用语
            {
                commonWordsControl.Background = Brushes.White;
                frame.Navigate(cwPage);
            }
            else if (list.SelectedIndex == 4)//网络及服务器设置
            {
                networkAndServerYwConfigControl.Background = Brushes.White;
                frame.Navigate(networkAndServerPage);
            }
            else if (list.SelectedIndex == 5)//关于页
            {
                aboutYwConfigControl.Background = Brushes.White;
                frame.Navigate(aboutPage);
            }
        }

        /// <summary>
        /// 配置窗口的关闭
        /// </summary>
        private void Window_Closing_1(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Stops any sound a settings page may have started before the window goes away.
            Global.MyMediaPlayer.Stop();
            Global.CallManager.StopPlayback();
            // Clearing the global reference means later code will not find this closing window.
            Global.ConfigWindow = null;
            // Removes the tab controls so a new window instance can add its own entries.
            list.Items.Clear();
            Global.MainWindow.Show();
            Global.MainWindow.Activate();
        }

        /// <summary>
        /// 用鼠标拖动窗口
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes through Global.ConfigWindow rather than this, so the button depends on that
            // global still referring to this window.
            Global.ConfigWindow.Close();
        }
    }
}
