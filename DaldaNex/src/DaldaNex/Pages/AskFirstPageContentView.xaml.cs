/*
 * Code-behind for a page that offers three entry points: a question window, a search dialog fed
 * with the search box text, and a modal business-mention window. On each load it shows or hides
 * the business entry from two static area flags. The business window shares the static
 * AskBusinessViewModel.Call instance, so that instance is reset before every opening.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DaldaNex.ViewModels;
using DaldaNex.Dialogs;

namespace DaldaNex.Pages
{
    /// <summary>
    /// Interaction logic for AskFirstPageContentView.xaml
    /// </summary>
    public partial class AskFirstPageContentView : Page
    {
        public AskFirstPageContentView()
        {
            InitializeComponent();
            // Loaded can fire again whenever the page re-enters the visual tree, so the visibility
            // check is repeated on every load.
            this.Loaded += new RoutedEventHandler(AskFirstPageContentView_Loaded);
        }

        private void AskFirstPageContentView_Loaded(object sender, RoutedEventArgs e)
        {
            // Only IsAreaSupported true with IsJXAreaSupported false shows the entry; true/true,
            // false/false and false/true all collapse it.
            if (!CircleRequirementsViewModel.IsAreaSupported || BusinessViewModelBase.IsJXAreaSupported)
            {
                this.AskBusiness.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.AskBusiness.Visibility = Visibility.Visible;
            }            
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void AskQuestion_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            var win = new TWTWindow("", "您可以通过文字、图片等方式提交问题。");
            win.Show();
        }

        private void SearchButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The search box text is passed exactly as typed, including when it is empty.
            WebBrowserHelper.ShowSearchDialog(true, searchText.Text);
        }

        private void AskBusiness_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // Clearing the shared instance first means the dialog opens with details hidden and a
            // new empty BusinessInfo, not whatever an earlier opening left behind; ShowDialog then
            // blocks until the window closes.
            AskBusinessViewModel.Call.IsShowDetails = false;
            AskBusinessViewModel.Call.SelectedItem = new DataModel.BusinessInfo();
            (new SimpleMentionBusinessWindow() { CurrentOpType = "0", DataContext = AskBusinessViewModel.Call }).ShowDialog();
        }
    }
}
