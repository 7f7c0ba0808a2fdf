/*
 * Holds two lists, requirement circles and project circles, bound to the collections of two view
 * model singletons. Selecting in one list clears the other list's selection. The item is then
 * shown in the circle content page through PagesHelper, so at most one circle is selected across
 * both lists.
 */
using System.Windows;
using System.Windows.Controls;
using DaldaNex.DataModel;
using DaldaNex.Helper;
using DaldaNex.ViewModels;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 专家智库列表：需求圈和项目圈；选中一项时 ExpCircleContentView 显示该圈子
    /// </summary>
    public partial class ExpCircleItemsView : Page
    {
        public ExpCircleItemsView()
        {
            InitializeComponent();
            requirementList.ItemsSource = CircleRequirementsViewModel.Call.GenericItems;
            projectList.ItemsSource = CircleProjectsViewModel.Call.GenericItems;
        }

        private void requirementList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = requirementList.SelectedItem as CircleInfo;
            // Clearing this list from the other handler raises this event with a null item, which
            // stops here instead of bouncing back.
            if (item == null)
                return;
            // Clears the other list's selection, which runs its handler; that handler stops at its
            // null check.
            projectList.SelectedIndex = -1;
            PagesHelper.ExpCircleContentView.content.ShowRequirementCircle(item);
        }

        private void projectList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = projectList.SelectedItem as ProjectCircleInfo;
            if (item == null)
                return;
            requirementList.SelectedIndex = -1;
            PagesHelper.ExpCircleContentView.content.ShowProjectCircle(item);
        }

        private void checkedProjects_Click(object sender, RoutedEventArgs e)
        {
            // Only a checked box passes true; unchecked or null passes false.
            CircleProjectsViewModel.Call.LoadMyCheckedProjects(checkedProjects.IsChecked == true);
        }
    }
}
