/*
 * Only the constructor differs from TextBox, and its settings make the box look like plain text
 * while keeping TextBox selection and copy.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 看起来像 TextBlock、可以选中复制的只读文字
    /// </summary>
    public class SelectableTextBlock : TextBox
    {
        public SelectableTextBlock()
        {
            IsReadOnly = true;
            BorderThickness = new Thickness(0);
            Background = Brushes.Transparent;
            TextWrapping = TextWrapping.Wrap;
        }
    }
}
