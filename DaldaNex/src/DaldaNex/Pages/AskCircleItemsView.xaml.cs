using System.Windows.Controls;
using DaldaNex.DataModel;
using DaldaNex.Helper;
using DaldaNex.ViewModels;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 客户智库列表：项目圈；选中一项时 AskCircleContentView 显示该项目圈
    /// </summary>
    public partial class AskCircleItemsView : Page
    {
        public AskCircleItemsView()
        {
            InitializeComponent();
            projectList.ItemsSource = CircleProjectsViewModel.Call.GenericItems;
        }

        private void projectList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = projectList.SelectedItem as ProjectCircleInfo;
            if (item == null)
                return;
            PagesHelper.AskCircleContentView.content.ShowProjectCircle(item);
        }
    }
}
