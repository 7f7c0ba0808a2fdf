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
            // 服务统计（满意度、明细报表、交接取单/转单、颁发勋章）
            fuwuFrame.Navigate(new YwFuwuPage());
        }
    }
}
