/*
 * Code-behind for a bulletin list page that expects a FirstPageViewModel as its DataContext. On
 * load it asks that view model to query bulletins. A single click hands the clicked bulletin to
 * the view model and clears the list selection, and a double click asks for its detail view. The
 * publish and move-to-top buttons open a modal dialog or delegate to the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DaldaNex.ViewModels;
using DaldaNex.Dialogs;

namespace DaldaNex.Pages
{
    /// <summary>
    /// Interaction logic for AskFirstPageItemsView.xaml
    /// </summary>
    public partial class AskFirstPageItemsView : Page
    {
        public AskFirstPageItemsView()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Self_Loaded);
        }

        /// <summary>
        /// The cast gives null when the DataContext is unset or of another type; Self_Loaded then
        /// skips the query.
        /// </summary>
        private FirstPageViewModel ViewModel => DataContext as FirstPageViewModel;

        private void Self_Loaded(object sender, RoutedEventArgs e)
        {
            if( ViewModel != null )
            {
                ViewModel.QueryBulletins();
            }
        }

        private void bulletinListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void bulletinListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.bulletinListBox.SelectedItem != null)
            {
                var data = bulletinListBox.SelectedItem as BulletinData;
                if (data != null)
                {
                    // The highlight is cleared before the item is handed over, so the list keeps
                    // no selection and a later click on the same bulletin selects it anew.
                    this.bulletinListBox.SelectedIndex = -1;
                    ViewModel.SetSelectedItem(data);
                }
            }
        }

        private void bulletinListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // If nothing is selected, or the selected item is not a BulletinData, the cast gives
            // null and nothing happens.
            var data = bulletinListBox.SelectedItem as BulletinData;
            if (data != null)
            {
                ViewModel.GotoDetail(data);
            }
        }

        private void publishButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var dlg = new BulletinPublishDialog();
            // ShowDialog blocks this handler until the publish dialog is closed.
            dlg.ShowDialog();
        }

        private void MoveToTop_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Which item moves is decided inside the view model; this page passes no item.
            ViewModel.MoveItemToTop();
        }
    }
}
