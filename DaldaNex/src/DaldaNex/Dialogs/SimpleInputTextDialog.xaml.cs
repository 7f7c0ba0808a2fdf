/*
 * Shows a prompt and a text box, owned by the main window. Result starts as Cancel and becomes OK
 * only through the OK button, so closing from the title bar also reads as Cancel. TextContent is
 * read live from the box, so callers check Result before using it.
 */
using System.Windows;

namespace DaldaNex.Dialogs
{
    /// <summary>
    /// 输入一段文字的对话框：PromptMessage 为提示，确定后 Result 为 OK，TextContent 为输入
    /// </summary>
    public partial class SimpleInputTextDialog : Window
    {
        public SimpleInputTextDialog()
        {
            InitializeComponent();
            this.Owner = Global.MainWindow;
            this.Result = MessageBoxResult.Cancel;
        }

        public string PromptMessage
        {
            get { return prompt.Text; }
            set { prompt.Text = value; }
        }

        public string TextContent
        {
            get { return input.Text; }
        }

        public MessageBoxResult Result { get; private set; }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.OK;
            Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Cancel;
            Close();
        }
    }
}
