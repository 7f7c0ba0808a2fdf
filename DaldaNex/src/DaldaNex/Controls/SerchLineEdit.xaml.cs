/*
 * Placeholder search box. The hint sits in the box itself in gray, is cleared on focus, and comes
 * back when the box is left empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 搜索输入框。提示文字就写在输入框里，调用方把它当作空的搜索
    /// </summary>
    public partial class SerchLineEdit : UserControl
    {
        private string tipText;

        public SerchLineEdit()
        {
            InitializeComponent();
            // Both users of the box treat this text as its empty state.
            TipText = "姓名\\手机号";
        }

        /// <summary>
        /// 提示文字，设置时放回输入框
        /// </summary>
        public string TipText
        {
            get { return tipText; }
            set
            {
                tipText = value;
                text.Text = value;
                text.Foreground = Brushes.Gray;
            }
        }

        private void text_GotFocus(object sender, RoutedEventArgs e)
        {
            // The hint is compared by value, so if the user types exactly the hint text, it is
            // also cleared on the next focus.
            if (text.Text == tipText)
            {
                text.Text = string.Empty;
                text.Foreground = Brushes.Black;
            }
        }

        private void text_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(text.Text))
            {
                // Assigning the property writes the hint back into the box and turns it gray
                // again.
                TipText = tipText;
            }
        }
    }
}
