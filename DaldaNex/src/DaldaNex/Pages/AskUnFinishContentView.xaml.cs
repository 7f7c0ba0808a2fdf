/*
 * Lets the person who asked a question either close it with an evaluation or withdraw it after
 * confirming, both through TWQuestionOp with different operation codes. Both handlers return early
 * when no record is shown. Each passes the server reply to Finish. Finish shows the reply's desc
 * when the status is nonzero; otherwise it asks the unfinished-questions view model to update its
 * list for this question.
 */
using System.Windows;
using DaldaNex.BaseClass;
using DaldaNex.Helper;
using DaldaNex.ViewModels;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 提问端未办结问题：与专家沟通；结案（带评价）或撤单
    /// </summary>
    public partial class AskUnFinishContentView : QuestionContentView
    {
        public AskUnFinishContentView()
        {
            InitializeComponent();
        }

        private void jaBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentRecord == null)
                return;
            EvaluationBox box = new EvaluationBox("结案评价", "请输入您的评价");
            EvaluationWindowsResult evaluation = box.GetEvaluationResult();
            // Cancelling the evaluation box sends nothing. The level is read from the box after it
            // has closed.
            if (evaluation.result != MessageBoxResult.OK)
                return;
            YwQuestionOpResult result = Global.HttpClient.TWQuestionOp(Questionid, "7", ConfigManager.CurrentUserName, CurrentRecord.QuestionSid,
                ConfigManager.CurrentUserName, box.GetLevel(), evaluation.Reason, evaluation.causeoption, "", evaluation.SolveType);
            Finish(result);
        }

        private void cdBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentRecord == null || MyMessageBox.ShowMessageBox("确定撤销该问题吗？", "提示", "取消", "确认") != MessageBoxResult.OK)
                return;
            Finish(Global.HttpClient.TWQuestionOp(Questionid, "9", ConfigManager.CurrentUserName, CurrentRecord.QuestionSid, ConfigManager.CurrentUserName));
        }

        /// <summary>
        /// 结案或撤单成功：问题从未办结移到已办结
        /// </summary>
        private void Finish(YwQuestionOpResult result)
        {
            // Any nonzero status counts as failure, and the list is left as it was, so the
            // question stays open here.
            if (result.status != 0)
            {
                MyMessageBox.Show(result.desc, "", "");
                return;
            }
            // Only a successful reply reaches this call.
            AskQuestionUnFinishedViewModel.Call.UpdateRecordList(Questionid);
        }
    }
}
