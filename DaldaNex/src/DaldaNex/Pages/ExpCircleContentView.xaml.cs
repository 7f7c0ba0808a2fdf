/*
 * Only builds its XAML. The circle it shows is set from ExpCircleItemsView through PagesHelper.
 */
using System.Windows.Controls;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 专家智库详情：ExpCircleItemsView 中选中的需求圈或项目圈
    /// </summary>
    public partial class ExpCircleContentView : Page
    {
        public ExpCircleContentView()
        {
            InitializeComponent();
        }
    }
}
