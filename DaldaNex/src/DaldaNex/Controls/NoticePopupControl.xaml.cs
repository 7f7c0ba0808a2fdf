/*
 * Two clickable markers on the notice popup. Releasing the mouse on either one hides its marker
 * ellipse and opens the matching page through WebBrowserHelper.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DaldaNex.Dialogs;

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

        /// <summary>
        /// 打开问题升级（问题更新）页面
        /// </summary>
        private void QuestionUpdate_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Nothing in this control shows the marker again. That is left to whatever sets its
            // Visibility.
            Ell_QuestionUpdate.Visibility = Visibility.Collapsed;
            WebBrowserHelper.ShowQuestionUpgradeDialog();
        }

        /// <summary>
        /// 打开悬赏榜页面
        /// </summary>
        private void Reward_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Ell_Reward.Visibility = Visibility.Collapsed;
            WebBrowserHelper.ShowRewardDialog();
        }
    }
}
