/*
 * Business item list bound to ExpBusinessViewModel.Call. Loading fills it with InitMessage, and
 * the radio buttons switch between the handled and await-handle lists.
 */
using System.Windows;
using System.Windows.Controls;
using DaldaNex.DataModel;
using DaldaNex.ViewModels;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 处理方商机单列表：选中一项时右侧 BusinessItemsContentView 显示该商机单
    /// </summary>
    public partial class ExpBusinessItemsView : Page
    {
        public ExpBusinessItemsView()
        {
            this.InitializeComponent();
            this.DataContext = ExpBusinessViewModel.Call;
            this.Loaded += Self_Loaded;
        }

        private void Self_Loaded(object sender, RoutedEventArgs e)
        {
            ExpBusinessViewModel.Call.InitMessage();
        }

        private void ListType_Click(object sender, RoutedEventArgs e)
        {
            // Only a checked rbHandled picks Handled; unchecked or null picks AwaitHandle.
            var type = rbHandled.IsChecked == true ? ExpBusinessListType.Handled : ExpBusinessListType.AwaitHandle;
            // Clicking the type already shown does nothing, so the list is not reloaded.
            if (type == ExpBusinessViewModel.Call.CurrentBussiView)
                return;
            ExpBusinessViewModel.Call.CurrentBussiView = type;
            // The content page is cleared before reloading, so it cannot keep showing an item from
            // the other list.
            BusinessContentViewModel.Call.ClearPage();
            ExpBusinessViewModel.Call.InitMessage();
        }
    }
}
