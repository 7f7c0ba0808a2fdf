/*
 * Expert view of a question waiting for the asker to close it. Mark toggles through the base
 * ToggleMark. Reopen and withdraw each ask for a reason and commit an operation carrying it.
 * Reopen only shows a tip on success and leaves the lists as they are. Withdraw moves the record
 * out of await-finish into history. UpdateCurrentMessageRecord lets the list page swap in a newer
 * record for the one shown.
 */
using System.Windows;
using DaldaNex.BaseClass;
using DaldaNex.Helper;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 待结案问题：等提问人结案；可标记、重开、撤单，可继续沟通
    /// </summary>
    public partial class ExpAwaitFinishContentView : QuestionContentView
    {
        public ExpAwaitFinishContentView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 列表页用同步来的新记录替换了正在显示的问题
        /// </summary>
        public void UpdateCurrentMessageRecord(MessageCenterRecord record)
        {
            CurrentRecord = record;
        }

        private void markBtn_Click(object sender, RoutedEventArgs e)
        {
            ToggleMark();
        }

        private void ckBtn_Click(object sender, RoutedEventArgs e)
        {
            string reason = InputReason("请输入重开理由");
            // A null reason means the input was cancelled, so no operation is sent.
            if (reason == null)
                return;
            QuestionOperationArgs args = NewOperation(YwOperationType.QReopen);
            args.Reason = reason;
            if (CommitOperation(args))
                Global.MainPage.ShowTips("问题已重开");
        }

        private void cdBtn_Click(object sender, RoutedEventArgs e)
        {
            string reason = InputReason("请输入撤单理由");
            if (reason == null)
                return;
            // Captured before the commit; this is the record that gets moved.
            MessageCenterRecord record = CurrentRecord;
            QuestionOperationArgs args = NewOperation(YwOperationType.QAbandon);
            args.Reason = reason;
            if (CommitOperation(args))
            {
                // As for a withdraw message: the question leaves the open lists for history.
                PagesHelper.ExpAwaitFinishItemsView.RemoveMessageRecord(record.QuestionId);
                // The state is set before the record is added, so the history list receives it
                // already finished.
                record.QuestionState = (int)QuestionState.FINISHED;
                PagesHelper.ExpHistoryItemsView.AddNewMessageRecord(record);
            }
        }
    }
}
