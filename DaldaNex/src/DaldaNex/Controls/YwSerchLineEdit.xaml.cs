/*
 * Wraps a text box that raises Clicked, with itself as the sender, when Return is pressed;
 * handlers read CurrentText to get the query.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 搜索输入框，按回车时发出 Clicked
    /// </summary>
    public partial class YwSerchLineEdit : UserControl
    {
        public event ImageButtonControlClickEventHandler Clicked;

        public YwSerchLineEdit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 当前输入的搜索内容
        /// </summary>
        public string CurrentText
        {
            get { return text.Text; }
        }

        private void text_KeyDown(object sender, KeyEventArgs e)
        {
            // The null check skips raising when no handler is attached; every key other than
            // Return is ignored here.
            if (e.Key == Key.Return && Clicked != null)
            {
                Clicked(this);
            }
        }
    }
}
