/*
 * Code-behind of a modal hint window: the constructor fills the title, the message and an optional
 * extra line, two properties show or hide the OK and cancel buttons, and the button handlers set
 * DialogResult, which closes a window opened with ShowDialog.
 */
using System.Windows;

namespace DaldaNex.YW
{
    /// <summary>
    /// 提示窗口：标题、提示内容、补充说明（为空时不显示）
    /// </summary>
    public partial class ErrorHintWindow : Window
    {
        public ErrorHintWindow(string title, string msg, string extendMsg)
        {
            InitializeComponent();
            Title = title;
            message.Text = msg;
            // With an empty extendMsg the extend text keeps the visibility set in XAML.
            if (!string.IsNullOrEmpty(extendMsg))
            {
                extend.Text = extendMsg;
                extend.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 是否显示确定按钮
        /// </summary>
        public bool DisHintOK
        {
            get { return okButton.Visibility == Visibility.Visible; }
            // Collapsed rather than Hidden, so a hidden button takes no layout space.
            set { okButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// 是否显示取消按钮
        /// </summary>
        public bool DisHintCancel
        {
            get { return cancelButton.Visibility == Visibility.Visible; }
            set { cancelButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog and makes ShowDialog return true.
            DialogResult = true;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
