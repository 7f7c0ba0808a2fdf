/*
 * Shows one title as a list entry; Mycontent reads and writes the text element directly, so no
 * other copy of the value exists.
 */
using System.Windows.Controls;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 设置窗口左侧列表的一项，显示该项的标题
    /// </summary>
    public partial class YwConfigControl : UserControl
    {
        public YwConfigControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Mycontent
        {
            get { return text.Text; }
            set { text.Text = value; }
        }
    }
}
