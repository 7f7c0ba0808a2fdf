/*
 * Drives the asker's main page. Each tab click stores the selected list type in Global.TwPageType
 * and navigates two frames to views held by PagesHelper: one frame for the list and one for the
 * detail. YwChatWithBody_Ask later reads that stored type to choose which detail view shows a
 * record, so a tab must have been selected first.
 */
using System.Windows;
using System.Windows.Controls;
using DaldaNex.Controls;
using DaldaNex.Helper;

namespace DaldaNex
{
    /// <summary>
    /// 提问端主页面：左侧列表、右侧详情，按 Global.TwPageType 显示 PagesHelper 中的 Ask 视图
    /// </summary>
    public partial class MainPageTW : Page
    {
        public MainPageTW()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every sign-in starts on the home page.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Tab1.IsChecked = true;
            // The handler is called directly with a null event argument, which ShowPage never
            // reads, so the home list and detail load on every page load.
            Tab1_Clicked(Tab1, null);
        }

        private void ShowPage(object sender, Global.AskPageType type, Page items, Page content)
        {
            // sender must be a MenuRadioButton; any other sender makes the cast yield null and
            // this line throws.
            welcomeTitle.Text = (sender as MenuRadioButton).Content.ToString();
            // Stored before navigating, so a record opened from the new list is routed by
            // YwChatWithBody_Ask to the matching detail view.
            Global.TwPageType = type;
            dataFrame.Navigate(items);
            ContentFrame.Navigate(content);
        }

        private void Tab1_Clicked(object sender, RoutedEventArgs e)
        {
            ShowPage(sender, Global.AskPageType.FirstPage, PagesHelper.AskFirstPageItemsView, PagesHelper.AskFirstPageContentView);
        }

        private void Tab2_Clicked(object sender, RoutedEventArgs e)
        {
            ShowPage(sender, Global.AskPageType.UnFinished, PagesHelper.AskUnFinishItemsView, PagesHelper.AskUnFinishContentView);
        }

        private void Tab3_Clicked(object sender, RoutedEventArgs e)
        {
            ShowPage(sender, Global.AskPageType.Finished, PagesHelper.AskFinishedItemsView, PagesHelper.AskFinishedContentView);
        }

        private void Tab4_Clicked(object sender, RoutedEventArgs e)
        {
            ShowPage(sender, Global.AskPageType.Circle, PagesHelper.AskCircleItemsView, PagesHelper.AskCircleContentView);
        }

        private void Tab5_Clicked(object sender, RoutedEventArgs e)
        {
            ShowPage(sender, Global.AskPageType.Business, PagesHelper.AskBusinessItemsView, PagesHelper.BusinessItemsContentView);
        }

        /// <summary>
        /// Shows record in the detail view of the current list.
        /// </summary>
        public async void YwChatWithBody_Ask(MessageCenterRecord record)
        {
            // Only the unfinished and finished lists have a chat detail here; on any other tab the
            // call does nothing.
            if (Global.TwPageType == Global.AskPageType.UnFinished)
            {
                ContentFrame.Navigate(PagesHelper.AskUnFinishContentView);
                // The method is async void, so the caller cannot await it, and an exception from
                // ChangeChatAccount is not returned to the caller.
                await PagesHelper.AskUnFinishContentView.ChangeChatAccount(record);
            }
            else if (Global.TwPageType == Global.AskPageType.Finished)
            {
                PagesHelper.AskFinishedContentViewEnable();
                ContentFrame.Navigate(PagesHelper.AskFinishedContentView);
                await PagesHelper.AskFinishedContentView.ChangeChatAccount(record);
            }
        }
    }
}
