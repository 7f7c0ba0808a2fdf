/*
 * Code-behind for the alert settings page. Page_Loaded copies the current flags from ConfigManager
 * and Global into the static checkboxes, then builds two panels from lists fetched through
 * Global.HttpClient for the current user. Each static checkbox handler writes a single flag
 * straight back to ConfigManager or Global. The dynamic SMS radio buttons and pop-up checkboxes
 * update ConfigManager and also push the change to the server. All server calls are keyed by
 * ConfigManager.CurrentUserName, so that value must be set before the page loads.
 */
namespace DaldaNex.ConfigControl
{
    using DaldaNex.Helper;
    using static DaldaNex.MyHttpClient;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    public partial class AlertSettingPage : Page
    {
        private bool isload = false;

        public AlertSettingPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This handler and its Unchecked partner return without doing anything when no user name
        /// is set, leaving bvibration as it was.
        /// </summary>
        private void check_Checked_1(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(ConfigManager.CurrentUserName))
            {
                return;
            }
            ConfigManager.bvibration = true;
        }

        private void check_Unchecked_1(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(ConfigManager.CurrentUserName))
            {
                return;
            }
            ConfigManager.bvibration = false;
        }

        /// <summary>
        /// The order here is static checkboxes first, then the server-fed SMS radio list, then the
        /// pop-up settings list. Both lists are rebuilt from scratch on every load.
        /// </summary>
        private void Page_Loaded_1(object sender, RoutedEventArgs e)
        {
            this.check.IsChecked = new bool?(ConfigManager.GetIsAutoAccept(ConfigManager.CurrentUserName));
            this.tabbar_check.IsChecked = new bool?(Global.ShowInTaskBar);
            this.Chk_check.IsChecked = new bool?(ConfigManager.WriteIMMessage);
            this.chk_Expert_ShutdownChatMessage.IsChecked = new bool?(ConfigManager.IsExpert_ShutdownChatMessage);
            this.chk_Expert_ShutdownSystemMessage.IsChecked = new bool?(ConfigManager.IsExpert_ShutdownSystemMessage);
            this.chk_Question_ShutdownChatMessage.IsChecked = new bool?(ConfigManager.IsQuestion_ShutdownChatMessage);
            this.chk_Question_ShutdownSystemMessage.IsChecked = new bool?(ConfigManager.IsQuestion_ShutdownSystemMessage);
            this.chk_Question_ShutdownNewOrderMessage.IsChecked = new bool?(ConfigManager.IsQuestion_ShutdownNewOrderMessage);
            this.chk_ShortProcess_ShutdownChatMessage.IsChecked = new bool?(ConfigManager.IsShortProcess_ShutdownChatMessage);
            this.chk_ShortProcess_ShutdownSystemMessage.IsChecked = new bool?(ConfigManager.IsShortProcess_ShutdownSystemMessage);
            this.chk_ShortProcess_ShutdownNewOrderMessage.IsChecked = new bool?(ConfigManager.IsShortProcess_ShutdownNewOrderMessage);
            this.StartService_check.IsChecked = new bool?(Global.IsDefaultServiceStart);
            LoadShortMessageType();
            LoadPopWinMessageSettings();
        }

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
            ConfigManager.WriteIMMessage = true;
        }

        private void Chk_check_Unchecked(object sender, RoutedEventArgs e)
        {
            ConfigManager.WriteIMMessage = false;
        }

        private void chk_Expert_ShutdownChatMessage_Checked(object sender, RoutedEventArgs e)
        {
            ConfigManager.IsExpert_ShutdownChatMessage = true;
        }

        private void chk_Expert_ShutdownChatMessage_Unchecked(object sender, RoutedEventArgs e)
        {
            ConfigManager.IsExpert_ShutdownChatMessage = false;
        }

        private void chk_Expert_ShutdownSystemMessage_Checked(object sender, RoutedEventArgs e)
        {
            ConfigManager.IsExpert_ShutdownSystemMessage = true;
        }

        private void chk_Expert_ShutdownSystemMessage_Unchecked(object sender, RoutedEventArgs e)
        {
            ConfigManager.IsExpert_ShutdownSystemMessage = false;
        }

        private void chk_Question_ShutdownChatMessage_Checked(object sender, RoutedEventArgs e)
        {
            ConfigManager.IsQuestion_ShutdownChatMessage = true;
        }

        private void chk_Question_ShutdownChatMessage_Unchecked(object sender, RoutedEventArgs e)
        {
            ConfigManager.IsQuestion_ShutdownChatMessage = false;
        }

        private void chk_Question_ShutdownSystemMessage_Checked(object sender, RoutedEventArgs e)
        {
            ConfigManager.IsQuestion_ShutdownSystemMessage = true;
        }

        private void chk_Question_ShutdownSystemMessage_Unchecked(object sender, RoutedEventArgs e)
        {
            ConfigManager.IsQuestion_ShutdownSystemMessage = false;
        }

        private void chk_Question_ShutdownNewOrderMessage_Checked(object sender, RoutedEventArgs e)
        {
            ConfigManager.IsQuestion_ShutdownNewOrderMessage = true;
        }

        private void chk_Question_ShutdownNewOrderMessage_Unchecked(object sender, RoutedEventArgs e)
        {
            ConfigManager.IsQuestion_ShutdownNewOrderMessage = false;
        }
        private void chk_ShortProcess_ShutdownChatMessage_Checked(object sender, RoutedEventArgs e)
        {
            ConfigManager.IsShortProcess_ShutdownChatMessage = true;
        }

        private void chk_ShortProcess_ShutdownChatMessage_Unchecked(object sender, RoutedEventArgs e)
        {
            ConfigManager.IsShortProcess_ShutdownChatMessage = false;
        }

        private void chk_ShortProcess_ShutdownSystemMessage_Checked(object sender, RoutedEventArgs e)
        {
            ConfigManager.IsShortProcess_ShutdownSystemMessage = true;
        }

        private void chk_ShortProcess_ShutdownSystemMessage_Unchecked(object sender, RoutedEventArgs e)
        {
            ConfigManager.IsShortProcess_ShutdownSystemMessage = false;
        }

        private void chk_ShortProcess_ShutdownNewOrderMessage_Checked(object sender, RoutedEventArgs e)
        {
            ConfigManager.IsShortProcess_ShutdownNewOrderMessage = true;
        }

        private void chk_ShortProcess_ShutdownNewOrderMessage_Unchecked(object sender, RoutedEventArgs e)
        {
            ConfigManager.IsShortProcess_ShutdownNewOrderMessage = false;
        }

        /// <summary>
        /// Global.IsDefaultServiceStart is updated before the server call and is not reverted if
        /// the call fails. State "0" is sent when enabling and "1" when disabling. Only the message
        /// shown depends on the result.
        /// </summary>
        private void StartService_check_Click(object sender, RoutedEventArgs e)
        {
            string state = string.Empty;
            string titleMessage = string.Empty;
            string errMessage = string.Empty;
            if (StartService_check.IsChecked.Value)
            {
                Global.IsDefaultServiceStart = true;
                state = "0";
                // The success texts tell the user that the change takes effect at their next
                // login.
                titleMessage = "默认开启服务设置成功！将在您下次登录系统时生效。";
                errMessage = "默认开启服务设置失败，请联系系统管理员！";
            }
            else
            {
                Global.IsDefaultServiceStart = false;
                state = "1";
                titleMessage = "取消默认开启服务设置成功！将在您下次登录系统时生效。";
                errMessage = "取消默认开启服务设置失败，请联系系统管理员！";
            }
            YwHttpRequestResult result = Global.HttpClient.SetServiceState(ConfigManager.CurrentUserName, state);
            // A status of 0 counts as success; any other status shows the failure text.
            if (result.status == 0)
            {
                MyMessageBox.Show(titleMessage, "", "");
            }
            else
            {
                MyMessageBox.Show(errMessage, "", "");
            }
        }

        /// <summary>
        /// Builds one radio button per server-provided SMS setting and checks the one matching the
        /// saved ConfigManager.SMSConfigName.
        /// </summary>
        private void LoadShortMessageType()
        {
            int value;
            // A missing or non-numeric saved setting falls back to 0.
            if (!int.TryParse(ConfigManager.SMSConfigName, out value)) value = 0;
            // The saved value is turned into a zero-based index, so "3" selects the third button.
            // Both "1" and "0" select the first button, and so does a value that cannot be parsed.
            if (value > 0) value--;
            // Buttons without a GroupName that share this panel are mutually exclusive in WPF, so
            // only one SMS option can be checked at a time.
            shortMessagePanel.Children.Clear();
            List<ShortMessageSettings> shortMessageSettings = Global.HttpClient.GetShortMessageSettings(ConfigManager.CurrentUserName);
            for (int i = 0; i < shortMessageSettings.Count; i++)
            {
                RadioButton rb = new RadioButton();
                rb.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                rb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                rb.FontSize = 14;
                rb.Margin = new System.Windows.Thickness(10, 15, 0, 0);
                rb.Content = shortMessageSettings[i].Name;
                // The Checked handler is attached before IsChecked is set. Checking the saved
                // option therefore raises ShortMessage_Checked during loading, which re-saves that
                // option locally and sends it to the server again.
                rb.Checked += ShortMessage_Checked;
                // The Tag holds the setting value that is saved locally and sent to the server
                // when the button is chosen.
                rb.Tag = shortMessageSettings[i].Value;
                // If the saved index is beyond the list, no button is checked.
                rb.IsChecked = i == value;
                shortMessagePanel.Children.Add(rb);
            }
        }

        /// <summary>
        /// Saves the chosen SMS option locally first and then sends it to the server. A server
        /// failure only shows a message; the local value keeps the new choice.
        /// </summary>
        private void ShortMessage_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton r = sender as RadioButton;
            if (r == null)
                return;
            // Buttons whose Tag is not a non-empty string are ignored.
            string t = r.Tag as string;
            if (string.IsNullOrEmpty(t))
                return;
            ConfigManager.SMSConfigName = t;
            if (!Global.HttpClient.SetShortMessageSettings(ConfigManager.CurrentUserName, t))
            {
                System.Windows.MessageBox.Show("设置短信提醒功能失败.", "操作", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Builds one checkbox per pop-up message type from the server and mirrors each server
        /// status into the matching ConfigManager field.
        /// </summary>
        private void LoadPopWinMessageSettings()
        {
            MessagePopUpSettingsPanel.Children.Clear();
            List<PopWinMessageSettings> resultList = Global.HttpClient.GetPopWinMessageSettings(ConfigManager.CurrentUserName);
            if (resultList.Count == 0)
                return;
            for (int i = 0; i < resultList.Count; i++)
            {
                CheckBox cb = new CheckBox();
                // The control name and the Tag both carry the server's type code.
                cb.Name = "chk_" + resultList[i].Type;
                cb.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                cb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                cb.FontSize = 14;
                cb.Margin = new System.Windows.Thickness(10, 15, 0, 0);
                cb.Content = resultList[i].TypeDesc;
                cb.Tag = resultList[i].Type;
                // The handler is wired to Click rather than Checked. Setting IsChecked in code
                // below therefore does not send anything back to the server.
                cb.Click += PopWinMessageSettings_Checked;
                // A status of "1" means enabled; any other value leaves the box unchecked.
                cb.IsChecked = resultList[i].Status.Equals("1");
                MessagePopUpSettingsPanel.Children.Add(cb);
                // Local config is synced from the server for every listed type, whether or not the
                // user changes anything.
                SetConfigNameValue(resultList[i].Type, resultList[i].Status);
            }
        }

        /// <summary>
        /// Sends the toggled state ("1" checked, "0" unchecked) for this type to the server.
        /// </summary>
        private void PopWinMessageSettings_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox c = sender as CheckBox;
            if (c == null)
                return;
            string t = c.Tag as string;
            if (string.IsNullOrEmpty(t))
                return;
            string s = c.IsChecked.Value ? "1" : "0";
            string desc = c.Content as string;
            if (!Global.HttpClient.SetPopWinMessageSettings(ConfigManager.CurrentUserName, t, s))
            {
                // On failure the method returns before SetConfigNameValue, so the local
                // ConfigManager field keeps its previous value.
                System.Windows.MessageBox.Show("设置" + desc + "提醒功能失败.", "操作", MessageBoxButton.OK);
                return;
            }
            SetConfigNameValue(t, s);
        }

        /// <summary>
        /// Maps type codes "1", "2" and "3" to three ConfigManager fields; any other type code is
        /// ignored.
        /// </summary>
        private void SetConfigNameValue(string type, string status)
        {
            switch (type)
            {
                case "1":
                    ConfigManager.TSubjectConfigName = status;
                    break;
                case "2":
                    ConfigManager.BulletinConfigName = status;
                    break;
                case "3":
                    ConfigManager.RedBagConfigName = status;
                    break;

            }
        }
    }
}
