/*
 * Binds to the shared InviteAuditeViewModel.Call instance and passes IsDetail straight to its
 * IsAuditeDetail flag. The window holds no state of its own, so any other user of that instance
 * sees the same flag. The back button clears the flag.
 */
using System.Windows;
using DaldaNex.ViewModels;

namespace DaldaNex.Dialogs
{
    /// <summary>
    /// 邀请审核列表，可先显示某一邀请的详情
    /// </summary>
    public partial class InvitationAuditListWindow : Window
    {
        public InvitationAuditListWindow()
        {
            InitializeComponent();
            this.DataContext = InviteAuditeViewModel.Call;
        }

        /// <summary>
        /// true 时先显示邀请详情，返回后显示列表
        /// </summary>
        public bool IsDetail
        {
            get { return InviteAuditeViewModel.Call.IsAuditeDetail; }
            set { InviteAuditeViewModel.Call.IsAuditeDetail = value; }
        }

        private void BackBtn_Click(object sender, RoutedEventArgs e)
        {
            this.IsDetail = false;
        }
    }
}
