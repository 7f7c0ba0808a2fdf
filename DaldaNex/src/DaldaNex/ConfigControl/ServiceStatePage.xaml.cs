/*
 * Page code-behind with no logic of its own; everything shown comes from its XAML.
 */
using System.Windows.Controls;

namespace DaldaNex.ConfigControl
{
    /// <summary>
    /// 服务状态页（设置窗口建有此页，但左侧列表未列出）
    /// </summary>
    public partial class ServiceStatePage : Page
    {
        public ServiceStatePage()
        {
            InitializeComponent();
        }
    }
}
