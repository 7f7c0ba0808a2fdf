using System.Windows.Controls;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 专家端首页右侧页面（与 ExpFirstPageItemstView 成对，由 PagesHelper 持有）
    /// </summary>
    public partial class ExpFirstPageContentView : Page
    {
        public ExpFirstPageContentView()
        {
            InitializeComponent();
        }
    }
}
