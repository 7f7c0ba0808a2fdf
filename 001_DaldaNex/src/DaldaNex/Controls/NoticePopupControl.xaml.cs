using System.Windows.Controls;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 主页面通知弹出框：问题更新、悬赏新消息标记
    /// </summary>
    public partial class NoticePopupControl : UserControl
    {
        public NoticePopupControl()
        {
            InitializeComponent();
        }
    }
}
