using System.Windows.Controls;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 客户智库详情：AskCircleItemsView 中选中的项目圈
    /// </summary>
    public partial class AskCircleContentView : Page
    {
        public AskCircleContentView()
        {
            InitializeComponent();
        }
    }
}
