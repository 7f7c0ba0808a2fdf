/*
 * Lets the user choose who receives a bulletin, working through the FirstPageViewModel in
 * DataContext. On load it asks the view model to query the possible recipients. OK closes the
 * window only when the view model reports a selection, and otherwise prompts the user. Like the
 * publish dialog, it closes when the login page raises its close event.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using DaldaNex.ViewModels;

namespace DaldaNex.Dialogs
{
    /// <summary>
    /// BulletinPublishObjectDialog.xaml 的交互逻辑
    /// </summary>
    public partial class BulletinPublishObjectDialog : Window
    {
        public BulletinPublishObjectDialog()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Self_Loaded);
            //LOGIN页面关闭事件
            Global.LoginPage.CloseEvent += new CloseEventHandler(LoginPage_CloseEvent);
            // A new delegate for the same method compares equal to the subscribed one, so this
            // removes the handler.
            this.Closed += (s, args) => Global.LoginPage.CloseEvent -= new CloseEventHandler(LoginPage_CloseEvent);
        }

        void LoginPage_CloseEvent()
        {
            this.Close();
        }

        private FirstPageViewModel ViewModel
        {
            get
            {
                return this.DataContext as FirstPageViewModel;
            }
        }

        private void Self_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.QueryBulletinObjects();
            }
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                // A false result keeps the window open with a prompt; with no view model, OK does
                // nothing.
                var result = ViewModel.GetSelectedPublishObject();
                if (!result)
                {
                    MyMessageBox.Show("请选择您要发布的对象", "", "");
                }
                else
                {
                    Close();
                }
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CloseBtn_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
