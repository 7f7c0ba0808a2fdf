/*
 * Shows which chatroom members have read a message and which have not, in two lists bound to
 * observable collections. LoadStatus sets the titles and panel sizes, then resolves each member's
 * display name in a background task. Each name is added to its list on the UI thread through the
 * dispatcher. The window closes along with the login page, and clears its global reference once
 * closed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using DaldaNex.BaseClass;
using System.Threading.Tasks;

namespace DaldaNex
{
    /// <summary>
    /// QueryStatusWindow.xaml 的交互逻辑
    /// </summary>
    public partial class QueryStatusWindow : Window
    {
        private ObservableCollection<ChatroomMemberInfo> UnReadList = new ObservableCollection<ChatroomMemberInfo>();
        private ObservableCollection<ChatroomMemberInfo> ReadList = new ObservableCollection<ChatroomMemberInfo>();
        public QueryStatusWindow()
        {
            InitializeComponent();
            // Unsubscribing on Closed keeps the login page's event from holding this window after
            // it is gone.
            Global.LoginPage.CloseEvent += LoginPage_CloseEvent;
            this.Closed += (s, args) => Global.LoginPage.CloseEvent -= LoginPage_CloseEvent;
        }

        void LoginPage_CloseEvent()
        {
            this.Close();
        }

        public async Task LoadStatus(List<string> readList, List<string> unReadList)
        {
            UnReadList.Clear();
            ReadList.Clear();
            // Height 0 hides the unread panel when nobody is unread, and NaN lets it size itself
            // to its content.
            if (unReadList.Count == 0)
            {
                this.unReadPanel.Height = 0;
            }
            else
            {
                this.unReadPanel.Height = Double.NaN;
            }
            this.unReadTitle.Text = "未读人数(" + unReadList.Count + ")";
            this.ReadTitle.Text = "已读人数(" + readList.Count + ")";
            // The task is not awaited, so LoadStatus returns before any names are resolved.
            // Entries appear as each lookup completes, all read members before any unread ones.
            Task.Factory.StartNew(async () =>
            {
                foreach (string item in readList)
                {
                    try
                    {
                        ChatroomMemberInfo info = new ChatroomMemberInfo();
                        info.UserJID = item;
                        string name = await AddressbookManager.Call.QueryPersonsName(item);
                        info.Nick = name;
                        // The collections are bound to list controls, so they are changed only on
                        // the dispatcher thread.
                        this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
                        {
                            ReadList.Add(info);
                        }));

                    }
                    catch (Exception)
                    {

                    }
                }
                foreach (string item in unReadList)
                {
                    try
                    {
                        ChatroomMemberInfo info = new ChatroomMemberInfo();
                        info.UserJID = item;
                        string name = await AddressbookManager.Call.QueryPersonsName(item);
                        info.Nick = name;
                        this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
                        {
                            UnReadList.Add(info);
                        }));
                    }
                    catch (Exception)
                    {

                    }
                }
            });
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            this.urList.ItemsSource = UnReadList;
            this.rList.ItemsSource = ReadList;
            // This centers the window over the main window. For example, a left edge of 100, a
            // main width of 800 and a window width of 400 give 100 + 400 - 200 = 300.
            this.Left = Global.MainWindow.Left + Global.MainWindow.Width / 2 - this.Width / 2;
            this.Top = Global.MainWindow.Top + Global.MainWindow.Height / 2 - this.Height / 2;
        }

        private void Window_Closed_1(object sender, EventArgs e)
        {
            Global.QueryStatusWindow = null;
        }
    }
}
