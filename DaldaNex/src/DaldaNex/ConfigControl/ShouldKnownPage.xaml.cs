/*
 * Code-behind only loads the page's XAML markup; the page holds no state or handlers here.
 */
using System.Windows.Controls;

namespace DaldaNex.ConfigControl
{
    /// <summary>
    /// 应知应会页（设置窗口建有此页，但左侧列表未列出）
    /// </summary>
    public partial class ShouldKnownPage : Page
    {
        public ShouldKnownPage()
        {
            InitializeComponent();
        }
    }
}
