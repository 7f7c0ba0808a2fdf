/*
 * Shows a wait window whose bindings read progress from LoadingWindViewModel.Call, which is set as
 * its data context after InitializeComponent.
 */
using System.Windows;
using DaldaNex.ViewModels;

namespace DaldaNex
{
    /// <summary>
    /// 加载等待窗口，显示 LoadingWindViewModel 的进度
    /// </summary>
    public partial class LoadingWindow : Window
    {
        public LoadingWindow()
        {
            InitializeComponent();
            this.DataContext = LoadingWindViewModel.Call;
        }
    }
}
