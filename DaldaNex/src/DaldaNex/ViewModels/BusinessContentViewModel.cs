/*
 * Loads and drives the detail pane for one selected business record: its group chat members and
 * messages, its details, and which action buttons and chat input are available. LoadContentData is
 * the entry point; it stores the group account and business number in fields that the loaders and
 * send wrappers read, then runs the loading steps in order on a background task, passing UI-bound
 * work through Dispatcher. The action methods show a dialog, call HttpRequestBusiness, and on
 * success edit SelectedItem in place and push it to ExpBusinessViewModel or AskBusinessViewModel.
 * ClearPage resets the pane, and one shared instance is exposed through instance and Call.
 */
using DaldaNex.BaseClass;
using DaldaNex.DataModel;
using DaldaNex.Helper;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DaldaNex.ViewModels
{
    public class BusinessContentViewModel : BusinessViewModelBase
    {
        /// <summary>
        /// Shared instance created when the class is first used; Call returns this same object, so
        /// every caller works on one pane state.
        /// </summary>
        public static BusinessContentViewModel instance = new BusinessContentViewModel();
        public static BusinessContentViewModel Call { get { return BusinessContentViewModel.instance; } }
        /// <summary>
        /// Page size passed to LoadChatMessages on the first load; it is also the threshold for
        /// CanLoadMoreMessages.
        /// </summary>
        int chatMessageCount = 50;
       /// <summary>
       /// Total message count reported by the server for the current group, overwritten on each
       /// message load.
       /// </summary>
       int totalChatMessageCount = 0;
        private bool isFinishButtonVisible = false;
        private bool isDispatheButtonVisible = false;
        private bool isHandleOverButtonVisible = false;
        private bool isReturnButtonVisible = false;
        private bool isEditButtonVisible = false;
        public bool IsFinishButtonVisible
        {
            get { return this.isFinishButtonVisible; }
            // Like the other flag setters, this raises a change notification only when the value
            // actually changes, so repeated assignments of the same value do not refresh the view.
            set { if (this.isFinishButtonVisible != value) { this.isFinishButtonVisible = value; this.ReportPropertyChanged("IsFinishButtonVisible"); } }
        }
        public bool IsDispatheButtonVisible
        {
            get { return this.isDispatheButtonVisible; }
            set { if (this.isDispatheButtonVisible != value) { this.isDispatheButtonVisible = value; this.ReportPropertyChanged("IsDispatheButtonVisible"); } }
        }
        public bool IsHandleOverButtonVisible
        {
            get { return this.isHandleOverButtonVisible; }
            set { if (this.isHandleOverButtonVisible != value) { this.isHandleOverButtonVisible = value; this.ReportPropertyChanged("IsHandleOverButtonVisible"); } }
        }

        public bool IsReturnButtonVisible
        {
            get { return this.isReturnButtonVisible; }
            set { if (this.isReturnButtonVisible != value) { this.isReturnButtonVisible = value; this.ReportPropertyChanged("IsReturnButtonVisible"); } }
        }
        public bool IsEditButtonVisible
        {
            get { return this.isEditButtonVisible; }
            set { if (this.isEditButtonVisible != value) { this.isEditButtonVisible = value; this.ReportPropertyChanged("IsEditButtonVisible"); } }
        }
        /// <summary>
        /// Group account and business number of the record being shown. LoadContentData sets both
        /// before loading, and the loaders read them rather than taking parameters.
        /// </summary>
        string currentSelectedAccount = string.Empty;
        string currentSelectedBusinessNo = string.Empty;
        bool isCreateProject = false;
        public bool IsCreateProject
        {
            get { return this.isCreateProject; }
            set { if (this.isCreateProject != value) { isCreateProject = value; this.ReportPropertyChanged("IsCreateProject"); } }
        }
        /// <summary>
        /// Auto-property with no notification of its own, so code that sets it raises
        /// IsBusinessCanChat by hand afterwards.
        /// </summary>
        public bool IsBusinessCanChat { get; set; }
        public void LoadContentData(BusinessInfo business)
        {
            // An empty group account stops the load with a message box, leaving the previous
            // selection, fields and chat list untouched.
            if (string.IsNullOrEmpty(business.Account))
            {
                MyMessageBox.Show("商机单群组帐号为空");
                return;
            }
            currentSelectedAccount = business.Account;
            this.currentSelectedBusinessNo = business.BusinessNo;
            // The old conversation is cleared on the calling thread before the background load
            // starts, so messages from the previous record do not mix with the new ones.
            this.ChatMessageList.Clear();
            // Steps run in this order on a thread pool task: members, then messages, then details,
            // then button visibility. The visibility check must follow LoadBusinessDetails because
            // it reads the SelectedItem that call replaces.
            Task.Factory.StartNew(async () =>
            {
                await LoadChatroomMembers();
                await LoadChatMessages(chatMessageCount);
                this.ReportPropertyChanged("CleanMessageRichTextBox");
                this.LoadBusinessDetails(business.BusinessBaseType);
                this.ReportPropertyChanged("LoadHistoryTack");
                // Button flags are computed on the UI thread through Dispatcher; the loading
                // indicator is closed on the background thread right after this is queued.
                Dispatcher.BeginInvoke(new Action(delegate
                {
                    this.SetSelectedItemButtonVisibility();
                }));
                LoadingWindViewModel.Call.CloseLoading();
            });
        }
        /// <summary>
        /// Contains no await, so the member load runs synchronously on the background task. Any
        /// exception is logged at Info level and swallowed, so message loading still goes ahead.
        /// </summary>
        async Task LoadChatroomMembers()
        {
            try
            {
                // The second argument "2" is passed through to LoadMembers unchanged.
                this.LoadMembers(this.currentSelectedAccount, "2");
            }
            catch (Exception ex)
            {
                Global.Log.Info("查询商机单人员异常=> " + ex.Message);
                return;
            }
        }
        async Task<bool> LoadChatMessages(int count)
        {
            try
            {
                // Requests the newest page starting at offset 0. For example, with count 50 and a
                // total of 120, CanLoadMoreMessages becomes true; with a total of 30 it becomes
                // false.
                var result= await Helper.MessageHelper.GetGroupchatMessages(this.currentSelectedAccount, 0, count);
                var list = result.Messages;
                totalChatMessageCount = (int)result.TotalCount;
                this.CanLoadMoreMessages = totalChatMessageCount > count;
                if (count > totalChatMessageCount) count = totalChatMessageCount;
                this.Dispatcher.BeginInvoke(new ThreadDelegate(() =>
                {
                    // Walks the page from its last item to its first, inserting each at index 0,
                    // so list[0] ends up at the top and the page keeps its original order ahead of
                    // any messages already shown. Messages whose ID is already present are
                    // skipped, so repeated loads add no duplicates.
                    for (int i = list.Count - 1; i >= 0; i--)
                    {
                        var msg = list[i];
                        if (!this.ChatMessageList.Any(it => it.ID == msg.ID))
                            this.ChatMessageList.Insert(0, msg);
                    }
                    this.ReportPropertyChanged("ScrollToEnd");
                }));

                // Returns true as soon as the insertion has been queued on the dispatcher, before
                // the messages actually appear; false means the request threw and the error was
                // logged with the group account.
                return true;
            }
            catch (Exception ex)
            {
                Global.Log.Error("商机单 聊天信息异常："+ex.Message+ "群组ID:" + this.currentSelectedAccount);
                return false;
            }
        }

        void LoadBusinessDetails(string businessBaseType)
        {
            // Blocking HTTP call made on the background task. A null reply keeps the old
            // SelectedItem and shows a message box through the dispatcher; otherwise the fetched
            // record replaces SelectedItem.
            BusinessInfo businessInfo = DaldaNex.BaseClass.HttpRequestBusiness.Call.GetBusinessDetailsInfo(businessBaseType, this.currentSelectedBusinessNo);
            if (businessInfo == null)
            {
                this.Dispatcher.BeginInvoke(new Action(delegate
                {
                    MyMessageBox.Show("查询商机单详情接口返回为空！");
                    return;
                }));

            }
            else
            {
                this.SelectedItem = businessInfo;
            }
        }
        /// <summary>
        /// Uses the selected record's group account as the target. Unlike the send wrappers below,
        /// there is no null check on SelectedItem here.
        /// </summary>
        public async Task<bool> UpdateSendStatus(string account, MessageData msgdata, string sendTime = "")
        {
            return await UpdateSendStatus(account, this.SelectedItem.Account, msgdata, sendTime);
        }
        /// <summary>
        /// These wrappers do nothing when no record is selected; otherwise they forward to the base
        /// overloads with the selected record's group account.
        /// </summary>
        public void InsertExpression(string name, string desc)
        {
            if (this.SelectedItem == null) return;
            this.InsertExpression(name, desc, this.SelectedItem.Account);
        }
        public void SendImg(string fileName)
        {
            if (this.SelectedItem == null) return;
            this.SendImg(fileName, this.SelectedItem.Account);
        }
        public void SendFile(string fileName)
        {
            if (this.SelectedItem == null) return;
            this.SendFile(fileName, this.SelectedItem.Account);
        }
        public async Task SendRichText(string text)
        {
            if (this.SelectedItem == null) return;
            string account = this.SelectedItem.Account;
            // The base SendRichText result is not awaited, so this task completes without waiting
            // for the send.
            SendRichText(text, account);
        }

        public async Task SendSystemMessage(string message, string text, List<string> sendee)
        {
            if (this.SelectedItem == null) return;
            string account = this.SelectedItem.Account;
            SendSystemMessage(message, text, sendee, account);
        }

        public void BusinessDispathe()
        {
            // Opens a modal member picker configured for transfer; ShowDialog blocks until it
            // closes, and OnBusinessDispatheDone is called through the OnBusinessOpDone event.
            YwSelectMemberWindow yw = new YwSelectMemberWindow();
            //转派商机单
            yw.Business = SelectedItem;
            yw.Operate_Type = YwOperationType.BusDispathe;
            yw.Title = "商机单转派";
            yw.OnBusinessOpDone += new OnBusinessOpDoneHandle(OnBusinessDispatheDone);
            yw.ShowDialog();
        }
        private void OnBusinessDispatheDone(BusinessInfo business, BusinessOpResult result)
        {
            if(business==null){
                return;
            }
            // A null result fails silently; a non-zero status shows the server's desc text. Only
            // status 0 counts as success.
            if(result==null || result.status!=0){
                if (result != null) Global.MainPage.ShowTips(result.desc);
                return;
            }
            // On success the record is marked unhandled, its DisplayTime is converted by TimeTrans
            // only when longer than 11 characters, and the expert list is refreshed on the UI
            // thread.
            business.IsHandled = "0";
            if (business.DisplayTime.Length > 11) {
                business.DisplayTime = UtilityHelper.TimeTrans(business.DisplayTime);
            }
            Dispatcher.BeginInvoke(new Action(delegate
            {
                ExpBusinessViewModel.Call.UpdateItemAfterOperation(business);
                return;
            }));
        }

        public void BusinessBanjie()
        {
            string firtstText =  string.Empty;
            string requestText =  "请输入申请办结理由";
            string inputText = "";
            // Asks for a reason; cancelling or closing the box with anything other than OK ends
            // the action without a request.
            MyInputMessageBox box = new MyInputMessageBox(requestText, firtstText, "busBJ");
            MyMessageInputBoxResult result = box.GetInputText();
            if (result.result != MessageBoxResult.OK)
            {
                return;
            }
            try
            {
                inputText = result.input_text;
                inputText.Equals(firtstText);
                //调用接口发送请求
                BusinessOpArgs opArgs = new BusinessOpArgs { BusinessNo = SelectedItem.BusinessNo, OperType = "17", Reason = inputText, BusinessBaseType = SelectedItem.BusinessBaseType };
                // Operation type "17" with the typed reason and the selected record's number and
                // base type. A non-zero status shows the server's desc and leaves SelectedItem
                // unchanged.
                BusinessOpResult opResult = HttpRequestBusiness.Call.BusinessBanJieOrFinish(opArgs);
                if (opResult.status != 0)
                {
                    Global.MainPage.ShowTips("申请办结失败:" + opResult.desc);
                    return;
                }
                // SelectedItemStu is the same object as SelectedItem, so these edits change the
                // selected record itself: it becomes unhandled, goes back to its creator as
                // handler, and moves to state 17.
                var SelectedItemStu = SelectedItem;
                SelectedItemStu.IsHandled = "0";
                SelectedItemStu.BusinessHandler = SelectedItemStu.BusinessCreator;
                SelectedItemStu.BusinessState = 17;
                if (SelectedItemStu.DisplayTime.Length > 11)
                {
                    SelectedItemStu.DisplayTime = UtilityHelper.TimeTrans(SelectedItemStu.DisplayTime);
                }
                //更新商机单申请办结状态到界面
                Dispatcher.BeginInvoke(new Action(delegate
                {
                    ExpBusinessViewModel.Call.UpdateItemAfterOperation(SelectedItemStu);
                }));
            }
            catch (Exception ex)
            {
                // Any exception, from the request or from reading SelectedItem, is logged and the
                // action ends without further UI feedback.
                Global.Log.Error("商机单办结异常：" + ex.Message);
            }
        }

        public void BusinessFinish()
        {
            EvaluationBox box = new EvaluationBox("结案评价", "其它意见和建议");
            box.EvalWindow.IsProjectEvaluation = true; 
            // Level, reason and the other fields are read from the dialog before the OK check; on
            // any other result the method returns without a request.
            EvaluationWindowsResult result = box.GetEvaluationResult();
            string level = box.GetLevel();
            string reason = result.Reason;
            string cause = result.causeoption;
            string datayes = result.SolveType;
            if (result.result != MessageBoxResult.OK)
            {
                return;
            }
            //调用接口发送请求
            BusinessOpArgs opArgs = new BusinessOpArgs { 
                BusinessNo = SelectedItem.BusinessNo, OperType = "18", 
                ComLevel=level,
                Reason = reason, BusinessBaseType = SelectedItem.BusinessBaseType };
            // Operation type "18" carries the chosen level in ComLevel. This method has no
            // try/catch, so exceptions from the request reach the caller.
            BusinessOpResult opResult = HttpRequestBusiness.Call.BusinessBanJieOrFinish(opArgs);
            if (opResult.status != 0)
            {
                Global.MainPage.ShowTips("申请结案失败:" + opResult.desc);
                return;
            }
            var SelectedItemStu = SelectedItem;
            // On success the selected record is marked finished, businessState is set to 18, and
            // the list in AskBusinessViewModel is refreshed rather than the expert list.
            SelectedItemStu.IsFinished = "1";
            SelectedItemStu.businessState = 18;
            if (SelectedItemStu.DisplayTime.Length > 11)
            {
                SelectedItemStu.DisplayTime = UtilityHelper.TimeTrans(SelectedItemStu.DisplayTime);
            }
            Dispatcher.BeginInvoke(new Action(delegate
            {
                AskBusinessViewModel.Call.UpdateItemAfterOperation(SelectedItemStu);
            }));
        }

        public void BusinessReturn()
        {
            string firtstText =  string.Empty;
            string requestText =  "请输入退单理由";
            string inputText = "";
            MyInputMessageBox box = new MyInputMessageBox(requestText, firtstText, "busBJ");
            MyMessageInputBoxResult result = box.GetInputText();
            if (result.result != MessageBoxResult.OK)
            {
                return;
            }
            try
            {
                inputText = result.input_text;
                inputText.Equals(firtstText);
                //调用接口发送请求
                BusinessOpArgs opArgs = new BusinessOpArgs { BusinessNo = SelectedItem.BusinessNo, OperType = "17", Reason = inputText, BusinessBaseType = SelectedItem.BusinessBaseType };
                BusinessOpResult opResult = HttpRequestBusiness.Call.BusinessBanJieOrFinish(opArgs);//办结or完结
                if (opResult.status != 0)
                {
                    Global.MainPage.ShowTips("退单失败:" + opResult.desc);
                    return;
                }
                var SelectedItemStu = SelectedItem;
                SelectedItemStu.IsHandled = "0";
                SelectedItemStu.BusinessHandler = SelectedItemStu.BusinessCreator;
                SelectedItemStu.BusinessState = 17;
                if (SelectedItemStu.DisplayTime.Length > 11)
                {
                    SelectedItemStu.DisplayTime = UtilityHelper.TimeTrans(SelectedItemStu.DisplayTime);
                }
                //更新商机单申请办结状态到界面
                Dispatcher.BeginInvoke(new Action(delegate
                {
                    ExpBusinessViewModel.Call.UpdateItemAfterOperation(SelectedItemStu);
                }));
            }
            catch (Exception ex)
            {
                Global.Log.Error("商机单办结异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 检查按钮的权限，并显示按钮
        /// </summary>
        private void SetSelectedItemButtonVisibility()
        {
            if (SelectedItem == null) return;
            // Finish button: shown only in the Ask version, on the Business page, in the
            // UnFinished list view, for a record in state 17. For example, a state 17 record in
            // that view shows it, while a state 18 record in the same view hides it.
            if (Global.SysVersion == Global.SystemVersion.AskVersion && Global.AskPageType.Business == Global.TwPageType &&
                AskBusinessViewModel.Call.CurrentBussiView == BusinessListType.UnFinished
                && this.SelectedItem.businessState == 17)
            {
                this.IsFinishButtonVisible = true;
            }
            else
            {
                this.IsFinishButtonVisible = false;
            }
            //专属坐席权限使用
            if (Global.SysVersion == Global.SystemVersion.ExpertVersion
                && Global.ExpPageType.Business == Global.YwPageType &&
                ExpBusinessViewModel.Call.CurrentBussiView == ExpBusinessListType.AwaitHandle)
            {
                this.IsDispatheButtonVisible = true;
                this.IsHandleOverButtonVisible = true;
                this.IsEditButtonVisible = true;
            }
            else
            {
                this.IsDispatheButtonVisible = false;
                this.IsHandleOverButtonVisible = false;
                this.IsEditButtonVisible = false;
            }
            // Create-project flag: set only when the record reports IsProjectCreated as "1" and
            // the app runs the Ask version.
            if (this.SelectedItem.IsProjectCreated.Equals("1") && Global.SysVersion == Global.SystemVersion.AskVersion)
            { //create_project_flag：项目是否已创建
                this.IsCreateProject = true;
            }
            else
            {
                this.IsCreateProject = false;
            }
            // Chat input is disabled for states 18, 4 and 2 and allowed for every other state, for
            // example state 17.
            if (this.SelectedItem.BusinessState == 18 || this.SelectedItem.BusinessState == 4 || this.SelectedItem.BusinessState == 2)
            {
                this.IsBusinessCanChat = false;
            }
            else
            {
                this.IsBusinessCanChat = true;
            }
            this.ReportPropertyChanged("IsBusinessCanChat");
        }
        public void ClearPage()
        {
            // Clearing SelectedItem makes the send wrappers and the visibility check return early
            // until another record is loaded.
            this.SelectedItem = null;
            this.IsFinishButtonVisible = false;
            this.IsHandleOverButtonVisible = false;
            this.IsEditButtonVisible = false;
            this.IsBusinessCanChat = false;
            this.ChatMessageList.Clear();
            this.QuestionMemberList.Clear();
            this.IsCreateProject = false;
            // Raises ClearPageInfo for the view, then IsBusinessCanChat by hand because that
            // auto-property does not raise its own notification.
            this.ReportPropertyChanged("ClearPageInfo");
            this.ReportPropertyChanged("IsBusinessCanChat");
        }

    }
}
