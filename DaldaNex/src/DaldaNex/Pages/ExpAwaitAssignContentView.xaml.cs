/*
 * Expert view of a question awaiting assignment, with three actions. Assign opens member selection
 * through the base SelectMembers with QRelay and OnAssignDone as callback. Return asks for a
 * reason and commits QReturn, and take commits QGet. On success each action moves the record
 * between PagesHelper list views. Assigned and returned questions go to the await-finish list;
 * taken ones go to await-handle.
 */
using System.Collections.Generic;
using System.Windows;
using DaldaNex.BaseClass;
using DaldaNex.Helper;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 待分配问题：分派（选人）、退单、接单，可与提问人沟通
    /// </summary>
    public partial class ExpAwaitAssignContentView : QuestionContentView
    {
        public ExpAwaitAssignContentView()
        {
            InitializeComponent();
        }

        private void zpBtn_Click(object sender, RoutedEventArgs e)
        {
            SelectMembers(YwOperationType.QRelay, "分派", OnAssignDone);
        }

        /// <summary>
        /// 与列表页的批量分派相同：分派成功的问题从待分配移到待结案
        /// </summary>
        private void OnAssignDone(MessageCenterRecord question, YwQuestionOpResult result, List<string> des = null, bool is_depart = false, bool iscircle = false)
        {
            // A null result shows nothing, and a failed one shows the server's desc; either way
            // the lists are not changed.
            if (result == null || result.status != 0)
            {
                if (result != null)
                    Global.MainPage.ShowTips(result.desc);
                return;
            }
            PagesHelper.ExpAwaitAssignItemsView.RemoveMessageRecord(question.QuestionId);
            PagesHelper.ExpAwaitFinishItemsView.AddNewMessageRecord(question);
        }

        private void tdBtn_Click(object sender, RoutedEventArgs e)
        {
            // A null reason means the input was cancelled, so nothing is committed.
            string reason = InputReason("请输入退单理由");
            if (reason == null)
                return;
            // The list move uses the record captured here, before CommitOperation runs.
            MessageCenterRecord record = CurrentRecord;
            QuestionOperationArgs args = NewOperation(YwOperationType.QReturn);
            args.Reason = reason;
            if (CommitOperation(args))
            {
                PagesHelper.ExpAwaitAssignItemsView.RemoveMessageRecord(record.QuestionId);
                PagesHelper.ExpAwaitFinishItemsView.AddNewMessageRecord(record);
            }
        }

        private void jdBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageCenterRecord record = CurrentRecord;
            // Taking a question sends it to await-handle rather than await-finish.
            if (CommitOperation(NewOperation(YwOperationType.QGet)))
            {
                PagesHelper.ExpAwaitAssignItemsView.RemoveMessageRecord(record.QuestionId);
                PagesHelper.ExpAwaitHandleItemsView.AddNewMessageRecord(record);
            }
        }
    }
}
