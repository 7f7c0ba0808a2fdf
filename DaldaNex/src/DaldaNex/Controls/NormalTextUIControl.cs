/*
 * Text box made borderless, without a background, wrapping and capped at 400 wide. MessageContent
 * is another name for Text.
 */
using System.Windows;
using System.Windows.Controls;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 文本消息气泡：只读、可选中复制
    /// </summary>
    public class NormalTextUIControl : TextBox
    {
        public NormalTextUIControl()
        {
            this.IsReadOnly = true;
            this.BorderThickness = new Thickness(0);
            this.Background = null;
            this.TextWrapping = TextWrapping.Wrap;
            this.MaxWidth = 400;
        }

        public string MessageContent
        {
            get { return this.Text; }
            set { this.Text = value; }
        }
    }
}
