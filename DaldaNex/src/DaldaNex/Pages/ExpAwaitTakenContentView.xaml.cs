/*
 * Await-taken question view with a single action. Taking the question commits QGet and, on
 * success, moves the record from the await-taken list to await-handle.
 */
using System.Windows;
using DaldaNex.Helper;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 待接单问题：查看问题和群里的讨论，抢单后进入待处理
    /// </summary>
    public partial class ExpAwaitTakenContentView : QuestionContentView
    {
        public ExpAwaitTakenContentView()
        {
            InitializeComponent();
        }

        private void jdBtn_Click(object sender, RoutedEventArgs e)
        {
            // Captured before the commit so the moved record is the one taken.
            MessageCenterRecord record = CurrentRecord;
            if (CommitOperation(NewOperation(YwOperationType.QGet)))
            {
                PagesHelper.ExpAwaitTakenItemsView.RemoveMessageRecord(record.QuestionId);
                PagesHelper.ExpAwaitHandleItemsView.AddNewMessageRecord(record);
            }
        }
    }
}
