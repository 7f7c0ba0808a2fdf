/*
 * Ties the inner wait indicator to visibility: Active when the control becomes visible, and Stop
 * when it stops being visible, including through a hidden parent.
 */
using System.Windows;
using System.Windows.Controls;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 忙碌提示：显示时转动，隐藏时停止
    /// </summary>
    public partial class NewWaitControl : UserControl
    {
        public NewWaitControl()
        {
            InitializeComponent();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                wait.Active();
            }
            else
            {
                wait.Stop();
            }
        }
    }
}
