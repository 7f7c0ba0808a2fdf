/*
 * Expert view of a question the user is handling. The expert can mark, dispatch (QDispath),
 * circulate (QRead), return (QReturn), apply for completion (QApply) and invite experts into the
 * chat room. Dispatch, return and apply all move the question from await-handle to await-finish
 * through MoveToAwaitFinish. Circulate only shows a tip. Member-based operations use the base
 * SelectMembers with a callback. Invite opens its own YwSelectMemberWindow, whose
 * OnInviteMembersOpDone event calls the HTTP invite and then reloads the room's members.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DaldaNex.BaseClass;
using DaldaNex.Helper;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 待处理问题：与提问人沟通；标记、转派、传阅、退单、办结、邀约专家入群
    /// </summary>
    public partial class ExpAwaitHandleContentView : QuestionContentView
    {
        public ExpAwaitHandleContentView()
        {
            InitializeComponent();
        }

        private void markBtn_Click(object sender, RoutedEventArgs e)
        {
            ToggleMark();
        }

        private void zpBtn_Click(object sender, RoutedEventArgs e)
        {
            SelectMembers(YwOperationType.QDispath, "转派", OnDispatchDone);
        }

        /// <summary>
        /// 转派出去的问题从待处理移到待结案（转派人在待结案中跟踪）
        /// </summary>
        private void OnDispatchDone(MessageCenterRecord question, YwQuestionOpResult result, List<string> des = null, bool is_depart = false, bool iscircle = false)
        {
            // A null result shows nothing; a failed one shows the server's desc and the lists stay
            // unchanged.
            if (result == null || result.status != 0)
            {
                if (result != null)
                    Global.MainPage.ShowTips(result.desc);
                return;
            }
            MoveToAwaitFinish(question);
        }

        private void cyBtn_Click(object sender, RoutedEventArgs e)
        {
            SelectMembers(YwOperationType.QRead, "传阅", OnReadDone);
        }

        private void OnReadDone(MessageCenterRecord question, YwQuestionOpResult result, List<string> des = null, bool is_depart = false, bool iscircle = false)
        {
            // A null result shows nothing. Status 0 shows the success text, and any other status
            // shows the server's desc.
            if (result != null)
                Global.MainPage.ShowTips(result.status == 0 ? "传阅成功" : result.desc);
        }

        private void tdBtn_Click(object sender, RoutedEventArgs e)
        {
            string reason = InputReason("请输入退单理由");
            if (reason == null)
                return;
            MessageCenterRecord record = CurrentRecord;
            QuestionOperationArgs args = NewOperation(YwOperationType.QReturn);
            args.Reason = reason;
            if (CommitOperation(args))
                MoveToAwaitFinish(record);
        }

        private void bjBtn_Click(object sender, RoutedEventArgs e)
        {
            // Besides the text, this box also supplies the rationality flag and question type id,
            // read from it after it closes.
            MyInputMessageBox box = new MyInputMessageBox("请输入办结说明", "", "bj");
            MyMessageInputBoxResult input = box.GetInputText();
            if (input.result != MessageBoxResult.OK)
                return;
            // Captured before the commit, so the record moved is the one the operation was for.
            MessageCenterRecord record = CurrentRecord;
            QuestionOperationArgs args = NewOperation(YwOperationType.QApply);
            args.Reason = input.input_text;
            args.IsRational = box.IsRational();
            args.QustionTypeId = box.GetQuestionTypeID();
            if (CommitOperation(args))
                MoveToAwaitFinish(record);
        }

        /// <summary>
        /// 邀请专家进入问题群
        /// </summary>
        private void yyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Inviting needs an open chat room; with none, no window opens.
            if (string.IsNullOrEmpty(CurrentAccount))
                return;
            YwSelectMemberWindow window = new YwSelectMemberWindow();
            // Owned by the main window, so the dialog stays over it.
            window.Owner = Global.MainWindow;
            window.Operate_Type = YwOperationType.InviteMember;
            window.Title = "邀约";
            window.OnInviteMembersOpDone += OnInviteDone;
            window.ShowDialog();
        }

        private async void OnInviteDone(List<QuestionMember> members)
        {
            // The room is read before the first await, so the invite and the member reload use the
            // same room even if another question is opened meanwhile.
            string room = CurrentAccount;
            await Global.HttpClient.InvitationPersonInChatroom(room, ConfigManager.CurrentUserName, members.Select(m => m.Mobile).ToList());
            // Reloaded only after the invite call finishes, so new members can appear in the list.
            await LoadChatroomMembers(room);
        }

        /// <summary>
        /// 与消息驱动的列表处理相同：本人转出、退回或办结的问题进入待结案
        /// </summary>
        private void MoveToAwaitFinish(MessageCenterRecord record)
        {
            // Removed from await-handle before being added to await-finish.
            PagesHelper.ExpAwaitHandleItemsView.RemoveMessageRecord(record.QuestionId);
            PagesHelper.ExpAwaitFinishItemsView.AddNewMessageRecord(record);
        }
    }
}
