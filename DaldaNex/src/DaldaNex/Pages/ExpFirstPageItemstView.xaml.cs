/*
 * Bulletin list whose DataContext is expected to be a FirstPageViewModel. Bulletins are queried
 * when the page loads. A single click hands the item to the view model and clears the list
 * selection. A double click opens the item's detail. Two more handlers open the publish dialog or
 * move an item to the top.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DaldaNex.ViewModels;
using DaldaNex.Dialogs;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 专家端首页：公告列表（与客户端首页 AskFirstPageItemsView 相同）
    /// </summary>
    public partial class ExpFirstPageItemstView : Page
    {
        public ExpFirstPageItemstView()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Self_Loaded);
        }

        /// <summary>
        /// Null when the DataContext is of any other type.
        /// </summary>
        private FirstPageViewModel ViewModel => DataContext as FirstPageViewModel;

        private void Self_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the load handler checks for a missing view model; the other handlers call it
            // directly.
            if (ViewModel != null)
            {
                ViewModel.QueryBulletins();
            }
        }

        private void bulletinListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void bulletinListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var data = bulletinListBox.SelectedItem as BulletinData;
            if (data != null)
            {
                // 清掉选中，再次单击同一条仍能选中
                this.bulletinListBox.SelectedIndex = -1;
                ViewModel.SetSelectedItem(data);
            }
        }

        private void bulletinListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var data = bulletinListBox.SelectedItem as BulletinData;
            if (data != null)
            {
                ViewModel.GotoDetail(data);
            }
        }

        private void publishButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Modal; the list is not refreshed here after it closes.
            var dlg = new BulletinPublishDialog();
            dlg.ShowDialog();
        }

        private void MoveToTop_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ViewModel.MoveItemToTop();
        }
    }
}
