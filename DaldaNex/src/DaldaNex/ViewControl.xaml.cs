/*
 * Wraps a caller-supplied UserControl by placing it in this control's grid, and detaches it again
 * through Free.
 */
using System.Windows;
using System.Windows.Controls;

namespace DaldaNex
{
    /// <summary>
    /// ViewControl.xaml 的交互逻辑
    /// </summary>
    public partial class ViewControl : UserControl
    {
        public ViewControl(UserControl uiControl)
        {
            InitializeComponent();
            // This runs after InitializeComponent, because the grid field is assigned only there.
            grid.Children.Add(uiControl);
        }

        /// <summary>
        /// 释放UI资源
        /// </summary>
        public void Free()
        {
            this.grid.Children.Clear();
        }
    }
}
