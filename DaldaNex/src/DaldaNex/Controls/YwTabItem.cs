using System.Windows.Controls;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 服务统计页的标签项，内容由页面代码放入
    /// </summary>
    public class YwTabItem : TabItem
    {
    }
}
