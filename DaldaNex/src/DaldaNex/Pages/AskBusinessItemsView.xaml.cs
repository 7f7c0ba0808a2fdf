using System.Windows;
using System.Windows.Controls;
using DaldaNex.DataModel;
using DaldaNex.ViewModels;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 提出方商机单列表：选中一项时右侧 BusinessItemsContentView 显示该商机单
    /// </summary>
    public partial class AskBusinessItemsView : Page
    {
        public AskBusinessItemsView()
        {
            this.InitializeComponent();
            this.DataContext = AskBusinessViewModel.Call;
            this.Loaded += Self_Loaded;
        }

        private void Self_Loaded(object sender, RoutedEventArgs e)
        {
            AskBusinessViewModel.Call.InitMessage();
        }

        private void ListType_Click(object sender, RoutedEventArgs e)
        {
            var type = rbFinished.IsChecked == true ? BusinessListType.Finished : BusinessListType.UnFinished;
            if (type == AskBusinessViewModel.Call.CurrentBussiView)
                return;
            AskBusinessViewModel.Call.CurrentBussiView = type;
            BusinessContentViewModel.Call.ClearPage();
            AskBusinessViewModel.Call.InitMessage();
        }
    }
}
