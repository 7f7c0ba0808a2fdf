using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DaldaNex.BaseClass;

namespace DaldaNex
{
    /// <summary>
    /// 人员信息：通讯录中的姓名、手机、所属部门和群组
    /// </summary>
    public partial class PersonInfoViewWindow : Window
    {
        private MouseButtonEventArgs mouseEvent;

        public PersonInfoViewWindow()
        {
            InitializeComponent();
            // A closed window cannot be shown again, so the shared instance is dropped and the
            // next opener creates a new one.
            Closed += (sender, e) => { if (Global.PersonWin == this) Global.PersonWin = null; };
        }

        /// <summary>
        /// 人员账号(手机号)，在显示前设置
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// The click that opens the window; the window is placed at that point.
        /// </summary>
        public MouseButtonEventArgs mouse_event
        {
            get { return mouseEvent; }
            set
            {
                mouseEvent = value;
                Visual source = value == null ? null : value.Source as Visual;
                if (source != null)
                {
                    Point point = source.PointToScreen(value.GetPosition((IInputElement)source));
                    WindowStartupLocation = WindowStartupLocation.Manual;
                    Left = point.X;
                    Top = point.Y;
                }
            }
        }

        /// <summary>
        /// Loads each time the window is shown, so a reused window shows the account set last.
        /// </summary>
        private async void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!IsVisible)
                return;

            string account = Account;
            name.Text = AddressbookManager.Call.QueryPersonsNameSync(account);
            mobile.Text = account;
            departList.ItemsSource = AddressbookManager.Call.QueryDepartmentsInfoByMobileSync(Global.YwEnterCode, account);
            groupList.ItemsSource = AddressbookManager.Call.QueryPersonVirtualGroup(account);

            try
            {
                string url = await Global.SQLiteClient.GetAvaterAsync(account);
                if (string.IsNullOrEmpty(url) || !File.Exists(url))
                    url = @"pack://siteoforigin:,,,./Photo/avater/default.jpg";
                avater.ImageSource = new BitmapImage(new Uri(url));
            }
            catch (Exception ex)
            {
                Global.Log.Error("load avater of " + account + " failed,the reason is:" + ex.Message);
            }
        }
    }
}
