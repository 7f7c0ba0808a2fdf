/*
 * Hosts the settings dialog: a left-hand list of six entries and a frame that shows the page for
 * the selected entry. The page objects are static fields, so one instance of each is shared by
 * every ConfigWindow and keeps its state between openings. The list entries are per-window
 * controls that are added in a fixed order on load. The selection handler relies on that order,
 * mapping index 0 to 5 onto pages. On close the window releases the shared pages, stops audio,
 * clears its global reference and brings the main window back.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace DaldaNex
{
    /// <summary>
    /// ConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigWindow : Window
    {
        //定义界面内嵌套的Page
        private static ConfigControl.PersonalInfoPage personalInfoPage = new ConfigControl.PersonalInfoPage();
        private static ConfigControl.AlertSettingPage alertSettingPage = new ConfigControl.AlertSettingPage();
        private static ConfigControl.OperationSettingInfoPage operationSettingInfoPage = new ConfigControl.OperationSettingInfoPage();
        private static ConfigControl.NetworkAndServerPage networkAndServerPage = new ConfigControl.NetworkAndServerPage();
        private static ConfigControl.ServiceStatePage serviceStatePage = new ConfigControl.ServiceStatePage();
        private static ConfigControl.About aboutPage = new ConfigControl.About();
        private static ConfigControl.ShouldKnownPage skpage = new ConfigControl.ShouldKnownPage();
        //配置项目
        private MyUserControl.YwConfigControl personInfoYwConfigControl = new MyUserControl.YwConfigControl();
        private MyUserControl.YwConfigControl alertSettingYwConfigControl = new MyUserControl.YwConfigControl();
        private MyUserControl.YwConfigControl OperationSettingInfoYwConfigControl = new MyUserControl.YwConfigControl();
        private MyUserControl.YwConfigControl networkAndServerYwConfigControl = new MyUserControl.YwConfigControl();
        private MyUserControl.YwConfigControl aboutYwConfigControl = new MyUserControl.YwConfigControl();
        private MyUserControl.YwConfigControl shouldknownConfigControl = new MyUserControl.YwConfigControl();
        /// <summary>
        /// 创建窗口实例
        /// </summary>
        public ConfigWindow()
        {
            try
            {
                InitializeComponent();
                // Owner ties this window to the main window, so it stays above it and minimizes
                // with it. If InitializeComponent throws, the error is only logged and
                // construction continues.
                this.Owner = Application.Current.MainWindow;
            }
            catch (Exception ex)
            {
                Global.Log.Error("init configwindow component failed,the reason is:"+ex.Message.ToString());
            }
        }

        /// <summary>
        /// 加载窗口完毕初始化窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            // Stretches the root grid to the window's size as it is at load time.
            grid.Height = this.Height;//初始化高度
            grid.Width = this.Width;//初始化宽度
            personInfoYwConfigControl.Mycontent = "个人信息";
            alertSettingYwConfigControl.Mycontent = "提醒设置";
            OperationSettingInfoYwConfigControl.Mycontent = "操作设置";
            networkAndServerYwConfigControl.Mycontent = "网络及服务器";
            shouldknownConfigControl.Mycontent = "应知应会";
            aboutYwConfigControl.Mycontent = "关于";
            // The order of these Add calls defines the indexes tested in list_SelectionChanged_1.
            // Inserting or reordering an entry must be matched there.
            list.Items.Add(personInfoYwConfigControl);
            list.Items.Add(alertSettingYwConfigControl);
            list.Items.Add(OperationSettingInfoYwConfigControl);
            list.Items.Add(networkAndServerYwConfigControl);
            list.Items.Add(shouldknownConfigControl);
            list.Items.Add(aboutYwConfigControl);
            // Index 0 is selected and the first page shown directly here, so the dialog always
            // opens on the personal info page with its entry highlighted.
            list.SelectedIndex = 0;
            personInfoYwConfigControl.Background = Brushes.White;
            frame.Navigate(personalInfoPage);
        }

        /// <summary>
        /// 左侧配置按钮被按下查询相关信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void list_SelectionChanged_1(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Every entry is reset to the light grey background before the selected one is set to
            // white, so only one entry stays highlighted.
            foreach (MyUserControl.YwConfigControl item in this.list.Items)
            {
                item.Background = Global.GetSolidColorBrush("#f4f4f4");
            }
            // An index outside 0 to 5, such as -1 when Window_Closing_1 clears the items, matches
            // no branch, so only the reset above runs and the frame is left as it is.
            if (list.SelectedIndex == 0)//个人信息
            {
                personInfoYwConfigControl.Background = Brushes.White;
                frame.Navigate(personalInfoPage);
            }
            else if (list.SelectedIndex == 1)//提醒设置
            {
                alertSettingYwConfigControl.Background = Brushes.White;
                frame.Navigate(alertSettingPage);
            }
            else if (list.SelectedIndex == 2)//操作设置
            {
                OperationSettingInfoYwConfigControl.Background = Brushes.White;
                frame.Navigate(operationSettingInfoPage);
            }
             else if (list.SelectedIndex ==3)//网络及服务器
            {
                networkAndServerYwConfigControl.Background = Brushes.White;
                frame.Navigate(networkAndServerPage);
            }
            else if (list.SelectedIndex == 4)//应知应会
            {
                shouldknownConfigControl.Background = Brushes.White;
                frame.Navigate(skpage);
            }
            else if (list.SelectedIndex == 5)//关于
            {
                aboutYwConfigControl.Background = Brushes.White;
                frame.Navigate(aboutPage);
            }
        }

        /// <summary>
        /// 关闭窗口时执行的操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing_1(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Stops anything still playing from the media player and the call manager before the
            // window goes away.
            Global.MyMediaPlayer.Stop();
            Global.CallManager.StopPlayback();
            // Clearing the global reference lets the next request create a new ConfigWindow.
            Global.ConfigWindow = null;
            // Emptying the list and the frame detaches the shared static pages from this window,
            // so a later ConfigWindow's frame can host the same page instances.
            list.Items.Clear();
            frame.Content = null;
            Global.MainWindow.Show();
            Global.MainWindow.Activate();
        }

        /// <summary>
        /// 窗口按下左键拖动窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so it is called only while that
            // button is pressed.
            if(e.LeftButton == MouseButtonState.Pressed)
            DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes the window held in Global.ConfigWindow; Window_Closing_1 then sets that field
            // to null.
            Global.ConfigWindow.Close();
        }
    }
}
