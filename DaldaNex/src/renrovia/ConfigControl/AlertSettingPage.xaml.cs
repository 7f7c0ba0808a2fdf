/*
 * Backs a settings page of check boxes that read and write shared flags on the static Global and
 * YwGlobal classes. When the page loads, each box is filled from its flag, and its Checked or
 * Unchecked handler writes that flag back as soon as the user toggles it, with no separate save
 * step. The default-service box works differently: its Click handler sets a local flag and sends
 * the choice to the server through Global.HttpClient, then reports success or failure in a message
 * box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DaldaNex.ConfigControl
{
    /// <summary>
    /// AlertSettingPage.xaml 的交互逻辑
    /// </summary>
    public partial class AlertSettingPage : Page
    {
        public AlertSettingPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only stores the flag when a user is logged in; with a null or empty
        /// Global.CurrentUserName the tick stays on screen but Global.bvibration keeps its old
        /// value.
        /// </summary>
        private void check_Checked_1(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(Global.CurrentUserName))
            {
                return;
            }
            Global.bvibration = true;
        }

        /// <summary>
        /// Same guard as the Checked handler, so unticking without a logged-in user leaves
        /// Global.bvibration unchanged.
        /// </summary>
        private void check_Unchecked_1(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(Global.CurrentUserName))
            {
                return;
            }
            Global.bvibration = false;
        }

        /// <summary>
        /// WPF raises Loaded each time the page enters the visual tree, including when a frame
        /// navigates back to an already-built instance, so the boxes are refilled from the current
        /// globals on every visit. Assigning IsChecked here can raise the Checked and Unchecked
        /// handlers below, which only write the same values back.
        /// </summary>
        private void Page_Loaded_1(object sender, RoutedEventArgs e)
        {
            // This box is filled from the per-user auto-accept value for the current user, while
            // its handlers write Global.bvibration.
            check.IsChecked = Global.GetIsAutoAccept(Global.CurrentUserName);
            tabbar_check.IsChecked = Global.ShowInTaskBar;
            Chk_check.IsChecked = Global.WriteIMMessage;
            chk_Expert_ShutdownChatMessage.IsChecked = Global.IsExpert_ShutdownChatMessage;
            chk_Expert_ShutdownSystemMessage.IsChecked = Global.IsExpert_ShutdownSystemMessage;
            chk_Question_ShutdownChatMessage.IsChecked = Global.IsQuestion_ShutdownChatMessage;
            chk_Question_ShutdownSystemMessage.IsChecked = Global.IsQuestion_ShutdownSystemMessage;
            chk_Question_ShutdownNewOrderMessage.IsChecked = Global.IsQuestion_ShutdownNewOrderMessage;
            chk_ShortProcess_ShutdownChatMessage.IsChecked = Global.IsShortProcess_ShutdownChatMessage;
            chk_ShortProcess_ShutdownSystemMessage.IsChecked = Global.IsShortProcess_ShutdownSystemMessage;
            chk_ShortProcess_ShutdownNewOrderMessage.IsChecked = Global.IsShortProcess_ShutdownNewOrderMessage;
            // The service box is filled from the locally held YwGlobal.Temp_ServiceState, not from
            // a server query.
            StartService_check.IsChecked = YwGlobal.Temp_ServiceState;
        }

        /// <summary>
        /// Each of the following handler pairs mirrors one check box into one Global flag: Checked
        /// stores true and Unchecked stores false.
        /// </summary>
        private void tabbar_check_Checked_1(object sender, RoutedEventArgs e)
        {
            Global.ShowInTaskBar = true;
        }

        private void tabbar_check_Unchecked_1(object sender, RoutedEventArgs e)
        {
            Global.ShowInTaskBar = false;
        }

        private void Chk_check_Checked(object sender, RoutedEventArgs e)
        {
            Global.WriteIMMessage = true;
        }

        private void Chk_check_Unchecked(object sender, RoutedEventArgs e)
        {
            Global.WriteIMMessage = false;
        }

        private void chk_Expert_ShutdownChatMessage_Checked(object sender, RoutedEventArgs e)
        {
            Global.IsExpert_ShutdownChatMessage = true;
        }

        private void chk_Expert_ShutdownChatMessage_Unchecked(object sender, RoutedEventArgs e)
        {
            Global.IsExpert_ShutdownChatMessage = false;
        }

        private void chk_Expert_ShutdownSystemMessage_Checked(object sender, RoutedEventArgs e)
        {
            Global.IsExpert_ShutdownSystemMessage = true;
        }

        private void chk_Expert_ShutdownSystemMessage_Unchecked(object sender, RoutedEventArgs e)
        {
            Global.IsExpert_ShutdownSystemMessage = false;
        }

        private void chk_Question_ShutdownChatMessage_Checked(object sender, RoutedEventArgs e)
        {
            Global.IsQuestion_ShutdownChatMessage = true;
        }

        private void chk_Question_ShutdownChatMessage_Unchecked(object sender, RoutedEventArgs e)
        {
            Global.IsQuestion_ShutdownChatMessage = false;
        }

        private void chk_Question_ShutdownSystemMessage_Checked(object sender, RoutedEventArgs e)
        {
            Global.IsQuestion_ShutdownSystemMessage = true;
        }

        private void chk_Question_ShutdownSystemMessage_Unchecked(object sender, RoutedEventArgs e)
        {
            Global.IsQuestion_ShutdownSystemMessage = false;
        }

        private void chk_Question_ShutdownNewOrderMessage_Checked(object sender, RoutedEventArgs e)
        {
            Global.IsQuestion_ShutdownNewOrderMessage = true;
        }

        private void chk_Question_ShutdownNewOrderMessage_Unchecked(object sender, RoutedEventArgs e)
        {
            Global.IsQuestion_ShutdownNewOrderMessage = false;
        }

        private void chk_ShortProcess_ShutdownChatMessage_Checked(object sender, RoutedEventArgs e)
        {
            Global.IsShortProcess_ShutdownChatMessage = true;
        }

        private void chk_ShortProcess_ShutdownChatMessage_Unchecked(object sender, RoutedEventArgs e)
        {
            Global.IsShortProcess_ShutdownChatMessage = false;
        }

        private void chk_ShortProcess_ShutdownSystemMessage_Checked(object sender, RoutedEventArgs e)
        {
            Global.IsShortProcess_ShutdownSystemMessage = true;
        }

        private void chk_ShortProcess_ShutdownSystemMessage_Unchecked(object sender, RoutedEventArgs e)
        {
            Global.IsShortProcess_ShutdownSystemMessage = false;
        }

        private void chk_ShortProcess_ShutdownNewOrderMessage_Checked(object sender, RoutedEventArgs e)
        {
            Global.IsShortProcess_ShutdownNewOrderMessage = true;
        }

        private void chk_ShortProcess_ShutdownNewOrderMessage_Unchecked(object sender, RoutedEventArgs e)
        {
            Global.IsShortProcess_ShutdownNewOrderMessage = false;
        }

        /// <summary>
        /// Uses Click rather than Checked/Unchecked, so only a user click sends a server request;
        /// setting IsChecked during Page_Loaded does not.
        /// </summary>
        private void StartService_check_Click(object sender, RoutedEventArgs e)
        {
            string state = string.Empty;
            string setTrue = string.Empty;
            string setFalse = string.Empty;
            // Ticked maps to state "0" and the enable messages; unticked maps to "1" and the
            // cancel messages.
            if (StartService_check.IsChecked.Value)
            {
                // The local flag is updated before the request and is kept whatever the server
                // answers, so the page shows the new choice on its next load even after a failure.
                YwGlobal.Temp_ServiceState = true;
                state = "0";
                setTrue = "默认开启服务设置成功！将在您下次登录系统时生效。";
                setFalse = "默认开启服务设置失败，请联系系统管理员！";
            }
            else
            {
                YwGlobal.Temp_ServiceState = false;
                state = "1";
                setTrue = "取消默认开启服务设置成功！将在您下次登录系统时生效。";
                setFalse = "取消默认开启服务设置失败，请联系系统管理员！";
            }

            // The call returns its result directly, so the handler waits on the UI thread until
            // the server responds.
            YwHttpRequestResult result = Global.HttpClient.SetServiceState(Global.CurrentUserName, state);
            // Status 0 counts as success; any other value shows the failure text. The success text
            // says the change takes effect at the next login.
            if (result.status == 0)
            {
                MyMessageBox.Show(setTrue, "", "");
            }
            else
            {
                MyMessageBox.Show(setFalse, "", "");
            }
        }
        
    }
}
