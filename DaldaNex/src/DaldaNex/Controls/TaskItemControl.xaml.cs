/*
 * Shows a task item whose TaskTile text is a dependency property, so XAML can bind or style it.
 */
using System.Windows;
using System.Windows.Controls;

namespace DaldaNex.Controls
{
    /// <summary>
    /// TaskItemcontrol.xaml 的交互逻辑
    /// </summary>
    public partial class TaskItemControl : UserControl
    {
        /// <summary>
        /// Registered with null metadata, so the default value is null and there is no change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty TaskTileProperty =
            DependencyProperty.Register("TaskTile", typeof(string), typeof(TaskItemControl), null);
        
        public TaskItemControl()
        {
            InitializeComponent();
        }
        public string TaskTile
        {
            get { return (string)GetValue(TaskTileProperty); }
            set { SetValue(TaskTileProperty, value); }
        }
    }
}
