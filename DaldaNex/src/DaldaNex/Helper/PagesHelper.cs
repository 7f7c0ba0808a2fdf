using System;
using System.Windows;



using DaldaNex;
using DaldaNex.Pages;
using DaldaNex.Controls;


namespace DaldaNex.Helper
{
    public class PagesHelper
    {
        private static PagesHelper instance = null;

        // 专家首页
        public static ExpFirstPageItemstView ExpFirstPageItemstView = new ExpFirstPageItemstView();
        public static ExpFirstPageContentView ExpFirstPageContentView = new ExpFirstPageContentView();

        //待取带单
        public static ExpAwaitTakenItemsView ExpAwaitTakenItemsView = new ExpAwaitTakenItemsView();
        public static ExpAwaitTakenContentView ExpAwaitTakenContentView = new ExpAwaitTakenContentView();

        //待分配带单
        public static ExpAwaitAssignItemsView ExpAwaitAssignItemsView = new ExpAwaitAssignItemsView();
        public static ExpAwaitAssignContentView ExpAwaitAssignContentView = new ExpAwaitAssignContentView();
        
        //待处理带单
        public static ExpAwaitHandleItemsView ExpAwaitHandleItemsView = new ExpAwaitHandleItemsView();
        public static ExpAwaitHandleContentView ExpAwaitHandleContentView = new ExpAwaitHandleContentView();

        //待结案带单
        public static ExpAwaitFinishItemsView ExpAwaitFinishItemsView = new ExpAwaitFinishItemsView();
        public static ExpAwaitFinishContentView ExpAwaitFinishContentView = new ExpAwaitFinishContentView();

        //短流程：列表是 YwDuanlcPage
        public static YwDuanlcPage ExpShortWorkflowItemsView = new YwDuanlcPage();
        public static ExpShortWorkflowContentView ExpShortWorkflowContentView = new ExpShortWorkflowContentView();

        //聊聊找专家
        public static ExpFindExpertItemsView ExpFindExpertItemsView = new ExpFindExpertItemsView();
        public static ExpFindExpertContentView ExpFindExpertContentView = new ExpFindExpertContentView();


        //已结束列表
        public static ExpHistoryItemsView ExpHistoryItemsView = new ExpHistoryItemsView();
        public static ExpHistoryContentView ExpHistoryContentView = new ExpHistoryContentView();

        // 专家智库
        public static ExpCircleItemsView ExpCircleItemsView = new ExpCircleItemsView();
        public static ExpCircleContentView ExpCircleContentView = new ExpCircleContentView();

        
        //客户首页
        public static AskFirstPageItemsView AskFirstPageItemsView = new AskFirstPageItemsView();
        public static AskFirstPageContentView AskFirstPageContentView = new AskFirstPageContentView();
        
        //待处理
        public static AskUnFinishItemsView AskUnFinishItemsView = new AskUnFinishItemsView();
        public static AskUnFinishContentView AskUnFinishContentView = new AskUnFinishContentView();

        //已完成
        public static AskFinishedItemsView AskFinishedItemsView = new AskFinishedItemsView();
        public static AskFinishedContentView AskFinishedContentView = new AskFinishedContentView();

        //客户智库
        public static AskCircleItemsView AskCircleItemsView = new AskCircleItemsView();
        public static AskCircleContentView AskCircleContentView = new AskCircleContentView();


        public static AskBusinessItemsView AskBusinessItemsView = new AskBusinessItemsView();
        public static ExpBusinessItemsView ExpBusinessItemsView = new ExpBusinessItemsView();
        public static BusinessItemsContentView BusinessItemsContentView = new BusinessItemsContentView();

        public static PagesHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PagesHelper();
                }

                return instance;
            }
        }

        public void Init()
        {
                          
        }

        /// <summary>
        /// 客户端 已办结问题详情界面 - 禁用
        /// </summary>
        public static void AskFinishedContentViewDisable()
        {
            PagesHelper.AskFinishedContentView.MessageRichTextBox.Visibility = System.Windows.Visibility.Visible;
        }


        /// <summary>
        /// 客户端 已办结问题详情界面 - 启用
        /// </summary>
        public static void AskFinishedContentViewEnable()
        {
            PagesHelper.AskFinishedContentView.borderChat.IsEnabled = true;
            PagesHelper.AskFinishedContentView.sectionExpBtn.IsEnabled = true;
            PagesHelper.AskFinishedContentView.picBtn.IsEnabled = true;
            PagesHelper.AskFinishedContentView.voiceBtn.IsEnabled = true;
            PagesHelper.AskFinishedContentView.sectionPicBtn.IsEnabled = true;
            PagesHelper.AskFinishedContentView.messageBtn.IsEnabled = true;
            PagesHelper.AskFinishedContentView.send.IsEnabled = true;

            PagesHelper.AskFinishedContentView.MessageRichTextBox.Visibility = System.Windows.Visibility.Visible;
        }

        //-------------------------------------------------------------------------------------------------------------

        /// <summary>
        /// 专家端 聊聊找专家详情界面 - 禁用
        /// </summary>
        public static void ExpFindExpertContentViewDisable()
        {

            PagesHelper.ExpFindExpertContentView.GridChat.IsEnabled = false;
            PagesHelper.ExpFindExpertContentView.sectionExpBtn.IsEnabled = false;
            PagesHelper.ExpFindExpertContentView.picBtn.IsEnabled = false;
            PagesHelper.ExpFindExpertContentView.voiceBtn.IsEnabled = false;
            PagesHelper.ExpFindExpertContentView.sectionPicBtn.IsEnabled = false;
            PagesHelper.ExpFindExpertContentView.messageBtn.IsEnabled = false;
            PagesHelper.ExpFindExpertContentView.markBtn.IsEnabled = false;
            PagesHelper.ExpFindExpertContentView.cyBtn.IsEnabled = false;
            PagesHelper.ExpFindExpertContentView.bjBtn.IsEnabled = false;
            PagesHelper.ExpFindExpertContentView.send.IsEnabled = false;

            PagesHelper.ExpFindExpertContentView.MessageRichTextBox.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// 专家端 聊聊找专家详情界面 - 启用
        /// </summary>
        public static void ExpFindExpertContentViewEnable()
        {
            PagesHelper.ExpFindExpertContentView.GridChat.IsEnabled = true;
            PagesHelper.ExpFindExpertContentView.sectionExpBtn.IsEnabled = true;
            PagesHelper.ExpFindExpertContentView.picBtn.IsEnabled = true;
            PagesHelper.ExpFindExpertContentView.voiceBtn.IsEnabled = true;
            PagesHelper.ExpFindExpertContentView.sectionPicBtn.IsEnabled = true;
            PagesHelper.ExpFindExpertContentView.messageBtn.IsEnabled = true;
            PagesHelper.ExpFindExpertContentView.markBtn.IsEnabled = true;
            PagesHelper.ExpFindExpertContentView.cyBtn.IsEnabled = true;
            PagesHelper.ExpFindExpertContentView.bjBtn.IsEnabled = true;
            PagesHelper.ExpFindExpertContentView.send.IsEnabled = true;

            PagesHelper.ExpFindExpertContentView.MessageRichTextBox.Visibility = System.Windows.Visibility.Visible;
        }




        //-------------------------------------------------------------------------------------------------------------

        /// <summary>
        /// 配置专家端 带分配界面按钮禁用
        /// </summary>
        public static void ExpAwaitAssignContentViewDisable()
        {

            PagesHelper.ExpAwaitAssignContentView.GridChat.IsEnabled = false;
            PagesHelper.ExpAwaitAssignContentView.sectionExpBtn.IsEnabled = false;
            PagesHelper.ExpAwaitAssignContentView.picBtn.IsEnabled = false;
            PagesHelper.ExpAwaitAssignContentView.voiceBtn.IsEnabled = false;
            PagesHelper.ExpAwaitAssignContentView.sectionPicBtn.IsEnabled = false;
            PagesHelper.ExpAwaitAssignContentView.messageBtn.IsEnabled = false;
            PagesHelper.ExpAwaitAssignContentView.zpBtn.IsEnabled = false;
            PagesHelper.ExpAwaitAssignContentView.tdBtn.IsEnabled = false;
            PagesHelper.ExpAwaitAssignContentView.send.IsEnabled = false;
            PagesHelper.ExpAwaitAssignContentView.jdBtn.IsEnabled = false;

            PagesHelper.ExpAwaitAssignContentView.MessageRichTextBox.Visibility = System.Windows.Visibility.Collapsed;

            PagesHelper.ExpAwaitAssignContentView.question_detail.leftBtn.Visibility = System.Windows.Visibility.Hidden;
            PagesHelper.ExpAwaitAssignContentView.question_detail.rightBtn.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// 专家端 带分配问题详情界面 - 启用
        /// </summary>
        public static void ExpAwaitAssignContentViewEnable()
        {
            PagesHelper.ExpAwaitAssignContentView.GridChat.IsEnabled = true;
            PagesHelper.ExpAwaitAssignContentView.sectionExpBtn.IsEnabled = true;
            PagesHelper.ExpAwaitAssignContentView.picBtn.IsEnabled = true;
            PagesHelper.ExpAwaitAssignContentView.voiceBtn.IsEnabled = true;
            PagesHelper.ExpAwaitAssignContentView.sectionPicBtn.IsEnabled = true;
            PagesHelper.ExpAwaitAssignContentView.messageBtn.IsEnabled = true;
            PagesHelper.ExpAwaitAssignContentView.zpBtn.IsEnabled = true;
            PagesHelper.ExpAwaitAssignContentView.tdBtn.IsEnabled = true;
            PagesHelper.ExpAwaitAssignContentView.send.IsEnabled = true;
            PagesHelper.ExpAwaitAssignContentView.jdBtn.IsEnabled = true;

            PagesHelper.ExpAwaitAssignContentView.MessageRichTextBox.Visibility = System.Windows.Visibility.Visible;
        }

        //-------------------------------------------------------------------------------------------------------------

        /// <summary>
        /// 配置专家端 待处理界面按钮禁用
        /// </summary>
        public static void ExpAwaitHandleContentViewDisable()
        {
            PagesHelper.ExpAwaitHandleContentView.borderChat.IsEnabled = false;
            PagesHelper.ExpAwaitHandleContentView.sectionExpBtn.IsEnabled = false;
            PagesHelper.ExpAwaitHandleContentView.picBtn.IsEnabled = false;
            PagesHelper.ExpAwaitHandleContentView.voiceBtn.IsEnabled = false;
            PagesHelper.ExpAwaitHandleContentView.sectionPicBtn.IsEnabled = false;
            PagesHelper.ExpAwaitHandleContentView.messageBtn.IsEnabled = false;
            PagesHelper.ExpAwaitHandleContentView.markBtn.IsEnabled = false;
            PagesHelper.ExpAwaitHandleContentView.zpBtn.IsEnabled = false;
            PagesHelper.ExpAwaitHandleContentView.cyBtn.IsEnabled = false;
            PagesHelper.ExpAwaitHandleContentView.tdBtn.IsEnabled = false;
            PagesHelper.ExpAwaitHandleContentView.bjBtn.IsEnabled = false;
            PagesHelper.ExpAwaitHandleContentView.yyBtn.IsEnabled = false;
            PagesHelper.ExpAwaitHandleContentView.send.IsEnabled = false;

            PagesHelper.ExpAwaitHandleContentView.MessageRichTextBox.Visibility = System.Windows.Visibility.Collapsed;

            PagesHelper.ExpAwaitHandleContentView.question_detail.leftBtn.Visibility = System.Windows.Visibility.Hidden;
            PagesHelper.ExpAwaitHandleContentView.question_detail.rightBtn.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// 专家端 问题详情界面 - 启用
        /// </summary>
        public static void ExpAwaitHandleContentViewEable()
        {
            PagesHelper.ExpAwaitHandleContentView.borderChat.IsEnabled = true;
            PagesHelper.ExpAwaitHandleContentView.sectionExpBtn.IsEnabled = true;
            PagesHelper.ExpAwaitHandleContentView.picBtn.IsEnabled = true;
            PagesHelper.ExpAwaitHandleContentView.voiceBtn.IsEnabled = true;
            PagesHelper.ExpAwaitHandleContentView.sectionPicBtn.IsEnabled = true;
            PagesHelper.ExpAwaitHandleContentView.messageBtn.IsEnabled = true;
            PagesHelper.ExpAwaitHandleContentView.markBtn.IsEnabled = true;
            PagesHelper.ExpAwaitHandleContentView.zpBtn.IsEnabled = true;
            PagesHelper.ExpAwaitHandleContentView.cyBtn.IsEnabled = true;
            PagesHelper.ExpAwaitHandleContentView.tdBtn.IsEnabled = true;
            PagesHelper.ExpAwaitHandleContentView.bjBtn.IsEnabled = true;
            PagesHelper.ExpAwaitHandleContentView.yyBtn.IsEnabled = true;
            PagesHelper.ExpAwaitHandleContentView.send.IsEnabled = true;

            PagesHelper.ExpAwaitHandleContentView.MessageRichTextBox.Visibility = System.Windows.Visibility.Visible;
        }

        public static void ExpAwaitHandleOptButtonEnable(bool isenable)
        {
            PagesHelper.ExpAwaitHandleContentView.markBtn.IsEnabled = isenable;
            PagesHelper.ExpAwaitHandleContentView.zpBtn.IsEnabled = isenable;
            PagesHelper.ExpAwaitHandleContentView.cyBtn.IsEnabled = isenable;
            PagesHelper.ExpAwaitHandleContentView.tdBtn.IsEnabled = isenable;
            PagesHelper.ExpAwaitHandleContentView.bjBtn.IsEnabled = isenable;
            PagesHelper.ExpAwaitHandleContentView.yyBtn.IsEnabled = isenable;
        }

        //-------------------------------------------------------------------------------------------------------------

        /// <summary>
        /// 配置专家端 待结案界面按钮禁用
        /// </summary>
        public static void ExpAwaitFinishContentViewDisable()
        {
            PagesHelper.ExpAwaitFinishContentView.BorderChat.IsEnabled = false;
            PagesHelper.ExpAwaitFinishContentView.sectionExpBtn.IsEnabled = false;
            PagesHelper.ExpAwaitFinishContentView.picBtn.IsEnabled = false;
            PagesHelper.ExpAwaitFinishContentView.voiceBtn.IsEnabled = false;
            PagesHelper.ExpAwaitFinishContentView.sectionPicBtn.IsEnabled = false;
            PagesHelper.ExpAwaitFinishContentView.messageBtn.IsEnabled = false;
            PagesHelper.ExpAwaitFinishContentView.markBtn.IsEnabled = false;
            PagesHelper.ExpAwaitFinishContentView.ckBtn.IsEnabled = false;
            PagesHelper.ExpAwaitFinishContentView.cdBtn.IsEnabled = false;
            PagesHelper.ExpAwaitFinishContentView.send.IsEnabled = false;

            PagesHelper.ExpAwaitFinishContentView.MessageRichTextBox.Visibility = System.Windows.Visibility.Collapsed;

            PagesHelper.ExpAwaitFinishContentView.question_detail.leftBtn.Visibility = System.Windows.Visibility.Hidden;
            PagesHelper.ExpAwaitFinishContentView.question_detail.rightBtn.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// 专家端 问题详情界面 - 启用
        /// </summary>
        public static void ExpAwaitFinishContentViewEable()
        {
            PagesHelper.ExpAwaitFinishContentView.BorderChat.IsEnabled = true;
            PagesHelper.ExpAwaitFinishContentView.sectionExpBtn.IsEnabled = true;
            PagesHelper.ExpAwaitFinishContentView.picBtn.IsEnabled = true;
            PagesHelper.ExpAwaitFinishContentView.voiceBtn.IsEnabled = true;
            PagesHelper.ExpAwaitFinishContentView.sectionPicBtn.IsEnabled = true;
            PagesHelper.ExpAwaitFinishContentView.messageBtn.IsEnabled = true;
            PagesHelper.ExpAwaitFinishContentView.markBtn.IsEnabled = true;
            PagesHelper.ExpAwaitFinishContentView.ckBtn.IsEnabled = true;
            PagesHelper.ExpAwaitFinishContentView.cdBtn.IsEnabled = true;
            PagesHelper.ExpAwaitFinishContentView.send.IsEnabled = true;

            PagesHelper.ExpAwaitFinishContentView.MessageRichTextBox.Visibility = System.Windows.Visibility.Visible;
        }

        //-------------------------------------------------------------------------------------------------------------

        /// <summary>
        /// 专家端 待分配界面 - 启用
        /// </summary>
        public static void ExpAwaitAssignContentViewSetUI()
        {
            if (PagesHelper.ExpAwaitAssignItemsView.MessageCenterList.Count > 0)
            {
                PagesHelper.ExpAwaitAssignItemsView.set_selected_item(0);
                Global.MainPage.LoadContentViewDetailChat(PagesHelper.ExpAwaitAssignItemsView.MessageCenterList[0]);
            }
            else
            {
                PagesHelper.ExpAwaitAssignContentView = new ExpAwaitAssignContentView();
                PagesHelper.ExpAwaitAssignContentViewDisable();

                Global.MainPage.ContentFrame.Navigate(PagesHelper.ExpAwaitAssignContentView);
            }
        }

        /// <summary>
        /// 专家端 待接单详情界面 - 禁用
        /// </summary>
        public static void ExpAwaitTakenContentViewDisable()
        {
            PagesHelper.ExpAwaitTakenContentView.IsEnabled = false;
        }

        /// <summary>
        /// 专家端 待接单详情界面 - 启用
        /// </summary>
        public static void ExpAwaitTakenContentViewEnable()
        {
            PagesHelper.ExpAwaitTakenContentView.IsEnabled = true;
        }

        public static void ExpShortWorkflowContentViewDisable()
        {
            PagesHelper.ExpShortWorkflowContentView.borderChat.IsEnabled = false;
            PagesHelper.ExpShortWorkflowContentView.sectionExpBtn.IsEnabled = false;
            PagesHelper.ExpShortWorkflowContentView.picBtn.IsEnabled = false;
            PagesHelper.ExpShortWorkflowContentView.voiceBtn.IsEnabled = false;
            PagesHelper.ExpShortWorkflowContentView.sectionPicBtn.IsEnabled = false;
            PagesHelper.ExpShortWorkflowContentView.messageBtn.IsEnabled = false;
            PagesHelper.ExpShortWorkflowContentView.zpBtn.IsEnabled = false;
            PagesHelper.ExpShortWorkflowContentView.bjBtn.IsEnabled = false;
            PagesHelper.ExpShortWorkflowContentView.markBtn.IsEnabled = false;
            PagesHelper.ExpShortWorkflowContentView.cyBtn.IsEnabled = false;
            PagesHelper.ExpShortWorkflowContentView.tdBtn.IsEnabled = false;
            PagesHelper.ExpShortWorkflowContentView.qhBtn.IsEnabled = false;
            PagesHelper.ExpShortWorkflowContentView.send.IsEnabled = false;

            PagesHelper.ExpShortWorkflowContentView.MessageRichTextBox.Visibility = System.Windows.Visibility.Collapsed;

            PagesHelper.ExpShortWorkflowContentView.chedan_grid.Visibility = System.Windows.Visibility.Collapsed;
            PagesHelper.ExpShortWorkflowContentView.banjie_grid.Visibility = System.Windows.Visibility.Collapsed;

            PagesHelper.ExpShortWorkflowContentView.leftBtn.Visibility = System.Windows.Visibility.Hidden;
            PagesHelper.ExpShortWorkflowContentView.rightBtn.Visibility = System.Windows.Visibility.Hidden;
        }

        public static void ExpShortWorkflowContentViewEnable()
        {
            PagesHelper.ExpShortWorkflowContentView.borderChat.IsEnabled = true;
            PagesHelper.ExpShortWorkflowContentView.sectionExpBtn.IsEnabled = true;
            PagesHelper.ExpShortWorkflowContentView.picBtn.IsEnabled = true;
            PagesHelper.ExpShortWorkflowContentView.voiceBtn.IsEnabled = true;
            PagesHelper.ExpShortWorkflowContentView.sectionPicBtn.IsEnabled = true;
            PagesHelper.ExpShortWorkflowContentView.messageBtn.IsEnabled = true;
            PagesHelper.ExpShortWorkflowContentView.zpBtn.IsEnabled = true;
            PagesHelper.ExpShortWorkflowContentView.bjBtn.IsEnabled = true;
            PagesHelper.ExpShortWorkflowContentView.markBtn.IsEnabled = true;
            PagesHelper.ExpShortWorkflowContentView.cyBtn.IsEnabled = true;
            PagesHelper.ExpShortWorkflowContentView.tdBtn.IsEnabled = true;
            PagesHelper.ExpShortWorkflowContentView.qhBtn.IsEnabled = true;
            PagesHelper.ExpShortWorkflowContentView.send.IsEnabled = true;

            PagesHelper.ExpShortWorkflowContentView.MessageRichTextBox.Visibility = System.Windows.Visibility.Visible;
        }

        public static void UpdateHasReadStatus(string tmpAccount, string opTime)
        {

            if (PagesHelper.ExpAwaitHandleContentView != null)
            {
                PagesHelper.ExpAwaitHandleContentView.UpdateHasReadStatus(tmpAccount, opTime);
            }
            if (PagesHelper.ExpAwaitAssignContentView != null)
            {
                PagesHelper.ExpAwaitAssignContentView.UpdateHasReadStatus(tmpAccount, opTime);
            }

            if (PagesHelper.ExpAwaitFinishContentView != null)
            {
                PagesHelper.ExpAwaitFinishContentView.UpdateHasReadStatus(tmpAccount, opTime);
            }
        }

        public static void UpdateSendStatus(string account, XMPPClinet.MessageEventArgs e, MessageData data, string sendTime = "")
        {

            if (PagesHelper.ExpAwaitHandleContentView != null)
            {
                PagesHelper.ExpAwaitHandleContentView.UpdateSendStatus(account, e.id, data.Status, data.StatusDescribe, sendTime);
            }

            if (PagesHelper.ExpAwaitAssignContentView != null)
            {
                PagesHelper.ExpAwaitAssignContentView.UpdateSendStatus(account, e.id, data.Status, data.StatusDescribe, sendTime);
            }

            if (PagesHelper.ExpAwaitFinishContentView != null)
            {
                PagesHelper.ExpAwaitFinishContentView.UpdateSendStatus(account, e.id, data.Status, data.StatusDescribe, sendTime);
            }

            DaldaNex.ViewModels.AskQuestionUnFinishedViewModel.Call.UpdateSendStatus(account, e.id, data.Status, data.StatusDescribe, sendTime);

        }

        public static void UpdateRecordUnreadCount(string account_name, MessageData data, XMPPClinet.MessageEventArgs e)
        {

            string recordAccount = account_name;
            if (e.account == ConfigManager.CurrentUserName &&
                !e.isChatroom)
            {
                recordAccount = e.to;
            }

            if (e.hasRead)
                return;

            PagesHelper.ExpAwaitHandleItemsView.UpdateMessageRecordUnRead(recordAccount, 1);
            PagesHelper.ExpAwaitFinishItemsView.UpdateMessageRecordUnRead(recordAccount, 1);
            PagesHelper.AskFinishedItemsView.UpdateMessageRecordUnRead(recordAccount, 1);
            if (recordAccount != PagesHelper.ExpShortWorkflowContentView.CurrentAccount)
                PagesHelper.ExpShortWorkflowItemsView.UpdateMessageRecordUnRead(recordAccount, 1);


            DaldaNex.ViewModels.AskQuestionUnFinishedViewModel.Call.UpdateMessageRecordUnRead(recordAccount, 1);
        }

        public static void UpdateShortProcessRecordUnreadCount(string account_name, MessageData data, XMPPClinet.MessageEventArgs e)
        {
            string recordAccount = account_name;
            if (e.account == ConfigManager.CurrentUserName &&
                !e.isChatroom)
            {
                recordAccount = e.to;
            }

            if (e.hasRead)
                return;

            PagesHelper.ExpShortWorkflowItemsView.UpdateMessageRecordUnRead(recordAccount, 1);
        }

        public static void UpdateFindExpertRecordUnreadCount(string account_name, MessageData data, XMPPClinet.MessageEventArgs e)
        {
            string recordAccount = account_name;
            if (e.account == ConfigManager.CurrentUserName
                && !e.isChatroom)
            {
                recordAccount = e.to;
            }

            if (e.hasRead)
                return;

            PagesHelper.ExpFindExpertItemsView.UpdateMessageRecordUnRead(recordAccount, 1);
        }

        public static void InsertMessageToChatBox(string account_name, MessageData data, XMPPClinet.MessageEventArgs e)
        {
            string recordAccount = account_name;
            if (e.account == ConfigManager.CurrentUserName
                && !e.isChatroom)
            {
                recordAccount = e.to;
            }

            if (PagesHelper.ExpAwaitHandleContentView != null)
            {
                string viewAccount = PagesHelper.ExpAwaitHandleContentView.CurrentAccount;

                if (
                    viewAccount == recordAccount ||
                    (e.to == viewAccount && recordAccount == ConfigManager.CurrentUserName)
                   )
                {
                    if (PagesHelper.ExpAwaitHandleContentView != null &&
                        PagesHelper.ExpAwaitHandleContentView.Questionid == data.QuestionId)
                    {
                        PagesHelper.ExpAwaitHandleContentView.InsertMessage(data, false);
                    }
                }
            }


            if (PagesHelper.ExpAwaitAssignContentView != null)
            {
                string viewAccount = PagesHelper.ExpAwaitAssignContentView.CurrentAccount;
                if (
                    viewAccount == recordAccount ||
                    (e.to == viewAccount && recordAccount == ConfigManager.CurrentUserName)
                    )
                {
                    if (PagesHelper.ExpAwaitAssignContentView.Questionid == data.QuestionId)
                    {
                        PagesHelper.ExpAwaitAssignContentView.InsertMessage(data, false);
                    }
                }
            }

            if (PagesHelper.ExpAwaitFinishContentView != null)
            {
                string viewAccount = PagesHelper.ExpAwaitFinishContentView.CurrentAccount;
                if (
                    viewAccount == recordAccount ||
                    (e.to == viewAccount && recordAccount == ConfigManager.CurrentUserName)
                    )
                {
                    if (PagesHelper.ExpAwaitFinishContentView.Questionid == data.QuestionId)
                    {
                        PagesHelper.ExpAwaitFinishContentView.InsertMessage(data, false);
                    }
                }
            }


            DaldaNex.ViewModels.AskQuestionUnFinishedViewModel.Call.InsertChatMessage(recordAccount, e.to, data);


            if (PagesHelper.AskFinishedContentView != null)
            {
                string viewAccount = PagesHelper.AskFinishedContentView.CurrentAccount;
                if (
                     viewAccount == recordAccount ||
                    (e.to == viewAccount && recordAccount == ConfigManager.CurrentUserName)
                    )
                {
                    if (PagesHelper.AskFinishedContentView.Questionid == data.QuestionId)
                    {
                        PagesHelper.AskFinishedContentView.InsertMessage(data, false);
                    }
                }
            }

        }


        public static void InsertShortProcessMessageToChatBox(string account_name, MessageData data, string opertype, XMPPClinet.MessageEventArgs e)
        {
            if (opertype == "3")
            {
                return;
            }
            string recordAccount = account_name;
            if (e.account == ConfigManager.CurrentUserName &&
                !e.isChatroom)
            {
                recordAccount = e.to;
            }

            if (PagesHelper.ExpShortWorkflowContentView != null)
            {
                string viewAccount = PagesHelper.ExpShortWorkflowContentView.CurrentAccount;
                if (
                    viewAccount == recordAccount ||
                    (e.to == viewAccount && recordAccount == ConfigManager.CurrentUserName)
                    )
                {
                    if (PagesHelper.ExpShortWorkflowContentView.Questionid == data.QuestionId)
                    {
                        Global.MainWindow.TaskBarFlash();

                        PagesHelper.ExpShortWorkflowContentView.InsertMessage(data, false);
                    }
                }
            }
        }


        public static void InsertFindExpertMessageToChatBox(string account_name, MessageData data, XMPPClinet.MessageEventArgs e)
        {
            string recordAccount = account_name;
            if (e.account == ConfigManager.CurrentUserName
                && !e.isChatroom)
            {
                recordAccount = e.to;
            }

            if (PagesHelper.ExpFindExpertContentView != null)
            {
                string viewAccount = PagesHelper.ExpFindExpertContentView.CurrentAccount;

                if (
                    viewAccount == recordAccount ||
                    (e.to == viewAccount && recordAccount == ConfigManager.CurrentUserName)
                   )
                {
                    PagesHelper.ExpFindExpertContentView.InsertMessage(data, false);

                }
            }
        }

        public static bool QuestionMessageDrivenList(int state,
            string oprtype, MessageCenterRecord record, string fromid)
        {
            string username = record.Account;
            string questionid = record.QuestionId;
            string sa_userid = record.QuestionSid;

            Global.Log.Info("操作类型: " + oprtype + " 状态:" + state);

            if (state == 1 && string.IsNullOrEmpty(oprtype))
            {
                Global.Log.Info("MessageHandle: 添加待处理 操作类型( ) 状态(" + state + ")");
                PagesHelper.ExpAwaitHandleItemsView.AddNewMessageRecord(record);
            }
            else
            {
                //问题操作......
                if (oprtype.Equals("1"))  // zhuanpai
                {
                    if (record.QuestionOperator == ConfigManager.CurrentUserName &&
                        record.QuestionSid != record.QuestionOperator)
                    {
                        Global.Log.Info("MessageHandle: 移除待处理 操作类型 转派(1) 状态(" + state + ")");
                        PagesHelper.ExpAwaitHandleItemsView.RemoveMessageRecord(record.QuestionId);
                        PagesHelper.ExpAwaitFinishItemsView.AddNewMessageRecord(record);
                    }
                    else
                    {
                        Global.Log.Info("MessageHandle: 添加待处理 操作类型 转派(1) 状态(" + state + ")");
                        PagesHelper.ExpAwaitHandleItemsView.AddNewMessageRecord(record);
                        record.QuestionState = (int)QuestionState.UNFINISHED;
                        PagesHelper.ExpHistoryItemsView.AddNewMessageRecord(record);
                    }
                }
                else if (oprtype.Equals("2"))  // chongkai 
                {
                }
                else if (oprtype.Equals("3")) //qudan
                {
                    Global.Log.Info("取单 当前处理人: " + record.QuestionSname + " 手机: " + record.QuestionSid);
                    PagesHelper.ExpAwaitTakenItemsView.RemoveMessageRecord(record.QuestionId);
                    if (record.QuestionSid == ConfigManager.CurrentUserName)
                    {
                        Global.Log.Info("MessageHandle: 添加待处理 操作类型 取单(3) 状态(" + state + ")");
                        PagesHelper.ExpAwaitHandleItemsView.AddNewMessageRecord(record);
                    }
                }
                else if (oprtype.Equals("4")) // zhuandan
                {

                    Global.Log.Info("MessageHandle: 添加待处理 操作类型 转单(4) 状态(" + state + ")");
                    PagesHelper.ExpAwaitHandleItemsView.AddNewMessageRecord(record);
                }
                else if (oprtype.Equals("5")) // cuidan
                {
                    PagesHelper.ExpAwaitHandleItemsView.SetQuestionHurryState(record.QuestionId, true);
                }
                else if (oprtype.Equals("6")) // banjie
                {
                    Global.Log.Info("MessageHandle: 移除待处理 操作类型 办结(6) 状态(" + state + ")");
                    PagesHelper.ExpAwaitHandleItemsView.RemoveMessageRecord(record.QuestionId);
                    PagesHelper.ExpAwaitFinishItemsView.AddNewMessageRecord(record);
                }
                else if (oprtype.Equals("7")) // jiean
                {
                    record.QuestionState = (int)QuestionState.FINISHED;
                    PagesHelper.ExpAwaitAssignItemsView.RemoveMessageRecord(record.QuestionId);
                    PagesHelper.ExpAwaitTakenItemsView.RemoveMessageRecord(record.QuestionId);

                    Global.Log.Info("MessageHandle: 移除待处理 操作类型 结案(7) 状态(" + state + ")");
                    PagesHelper.ExpAwaitHandleItemsView.RemoveMessageRecord(record.QuestionId);
                    PagesHelper.ExpAwaitFinishItemsView.RemoveMessageRecord(record.QuestionId);

                    //移入已办结
                    record.QuestionState = (int)QuestionState.FINISHED;
                    PagesHelper.ExpHistoryItemsView.AddNewMessageRecord(record);

                }
                else if (oprtype.Equals("8")) // chongkai 
                {
                    Global.Log.Info("重开：问题处理人是当前用户");
                    if (ConfigManager.CurrentUserName == record.QuestionSid)
                    {
                        Global.Log.Info("MessageHandle: 添加待处理 操作类型 重开(8) 状态(" + state + ")");
                        PagesHelper.ExpAwaitHandleItemsView.AddNewMessageRecord(record);
                        PagesHelper.ExpAwaitFinishItemsView.RemoveMessageRecord(record.QuestionId);
                    }
                    else
                    {
                        PagesHelper.ExpAwaitFinishItemsView.AddNewMessageRecord(record);
                    }
                }

                else if (oprtype.Equals("9")) // cedan
                {
                    PagesHelper.ExpAwaitAssignItemsView.RemoveMessageRecord(record.QuestionId);
                    PagesHelper.ExpAwaitTakenItemsView.RemoveMessageRecord(record.QuestionId);

                    Global.Log.Info("MessageHandle: 移除待处理 操作类型 撤单(9) 状态(" + state + ")");
                    PagesHelper.ExpAwaitHandleItemsView.RemoveMessageRecord(record.QuestionId);
                    PagesHelper.ExpAwaitFinishItemsView.RemoveMessageRecord(record.QuestionId);
                    
                    //移入已办结
                    record.QuestionState = (int)QuestionState.FINISHED;
                    PagesHelper.ExpHistoryItemsView.AddNewMessageRecord(record);
                }

                else if (oprtype.Equals("10")) // tuidan
                {
                    if (record.QuestionOperator == ConfigManager.CurrentUserName)
                    {
                        Global.Log.Info("MessageHandle: 移除待处理，添加到待结案 操作类型 退单(10) 状态(" + state + ")");
                        PagesHelper.ExpAwaitHandleItemsView.RemoveMessageRecord(record.QuestionId);
                        PagesHelper.ExpAwaitFinishItemsView.AddNewMessageRecord(record);
                    }
                    else if (ConfigManager.CurrentUserName == record.QuestionSid)
                    {
                        Global.Log.Info("MessageHandle: 添加待处理 操作类型 退单(10) 状态(" + state + ")");
                        PagesHelper.ExpAwaitHandleItemsView.AddNewMessageRecord(record);
                        PagesHelper.ExpAwaitFinishItemsView.RemoveMessageRecord(record.QuestionId);
                        record.QuestionState = (int)QuestionState.UNFINISHED;
                        PagesHelper.ExpHistoryItemsView.RemoveMessageRecord(record.QuestionId);
                    }
                    else if (DaldaNex.BaseClass.Ywstaffroles.Call.is_dispatcher() &&
                        string.IsNullOrEmpty(record.QuestionSid))
                    {
                        PagesHelper.ExpAwaitFinishItemsView.RemoveMessageRecord(record.QuestionId);
                        record.QuestionState = (int)QuestionState.UNFINISHED;
                        PagesHelper.ExpHistoryItemsView.AddNewMessageRecord(record);
                    }
                }

                else if (oprtype.Equals("11")) // chuanyue
                {
                    Global.Log.Info("MessageHandle: 添加待处理 操作类型 传阅(11) 状态(" + state + ")");
                    PagesHelper.ExpAwaitHandleItemsView.AddNewMessageRecord(record);
                }

                else if (oprtype.Equals("12")) // jiaojieqidan
                {
                    if (!string.IsNullOrEmpty(record.QuestionOperator) &&
                        record.QuestionOperator == ConfigManager.CurrentUserName)
                    {
                        Global.Log.Info("MessageHandle: 添加待处理 操作类型 交接取单(12) 状态(" + state + ")");
                        record.QuestionState = (int)QuestionState.FINISHED;
                        PagesHelper.ExpAwaitHandleItemsView.AddNewMessageRecord(record);
                        if (state == 95)
                        {
                            PagesHelper.ExpAwaitTakenItemsView.RemoveMessageRecord(record.QuestionId);
                        }
                    }
                    else if (!string.IsNullOrEmpty(sa_userid) && (sa_userid != ConfigManager.CurrentUserName))
                    {
                        if (record.QuestionOperator == record.QuestionCname)
                        {
                            Global.Log.Info(record.QuestionCname + " can't take self record item :" + record.YwQuestionName);
                        }
                        else
                        {
                            Global.Log.Info("MessageHandle: 移除待处理 操作类型 交接取单(12) 状态(" + state + ")");
                            PagesHelper.ExpAwaitHandleItemsView.RemoveMessageRecord(record.QuestionId);
                            PagesHelper.ExpAwaitFinishItemsView.AddNewMessageRecord(record);
                        }

                    }
                    else
                    {
                        Global.Log.Info("MessageHandle: 无处理 操作类型 交接取单(12) 状态(" + state + ")");
                        return false;
                    }
                }

                else if (oprtype.Equals("13")) // jiaojiezhuandan
                {
                    if (!string.IsNullOrEmpty(record.QuestionOperator) &&
                        record.QuestionOperator == ConfigManager.CurrentUserName)
                    {
                        Global.Log.Info("MessageHandle: 移除待处理 操作类型 交接转单(13) 状态(" + state + ")");
                        PagesHelper.ExpAwaitHandleItemsView.RemoveMessageRecord(record.QuestionId);
                        PagesHelper.ExpAwaitFinishItemsView.AddNewMessageRecord(record);
                    }
                    else if (!string.IsNullOrEmpty(sa_userid) && (sa_userid == ConfigManager.CurrentUserName))
                    {
                        Global.Log.Info("MessageHandle: 添加待处理 操作类型 交接转单(13) 状态(" + state + ")");
                        record.QuestionState = (int)QuestionState.FINISHED;
                        PagesHelper.ExpAwaitHandleItemsView.AddNewMessageRecord(record);
                        PagesHelper.ExpAwaitFinishItemsView.RemoveMessageRecord(record.QuestionId);

                    }
                    else
                    {
                        Global.Log.Info("MessageHandle: 无处理 操作类型 交接转单(13) 状态(" + state + ")");
                        return false;
                    }
                }
                else if (oprtype.Equals("14")) // qushou
                {
                    if (string.IsNullOrEmpty(fromid.Trim()))
                    {
                        PagesHelper.ExpAwaitTakenItemsView.RemoveMessageRecord(record.QuestionId);
                    }

                    if (!string.IsNullOrEmpty(fromid.Trim()) &&
                        fromid.Trim() == ConfigManager.CurrentUserName)
                    {
                        Global.Log.Info("MessageHandle: 移除待处理 操作类型 取回(14) 状态(" + state + ")");
                        PagesHelper.ExpAwaitHandleItemsView.RemoveMessageRecord(record.QuestionId);
                        PagesHelper.ExpAwaitFinishItemsView.AddNewMessageRecord(record);
                    }
                    else
                    {
                        Global.Log.Info("MessageHandle: 无处理 操作类型 取回(14) 状态(" + state + ")");
                        return false;
                    }
                }
            }

            Global.Log.Info("工单列表处理结束");
            return true;
        }

        public static bool ShortProcessMessageDrivenList(int state,
            string op_type, string backid, string fromuserid, MessageCenterRecord record)
        {
            string username = record.Account;
            string questionid = record.QuestionId;
            string sa_userid = record.QuestionSid;
            if (record != null)
            {
                if (op_type.Equals("2")) //已指派
                {
                    record.QuestionState = 2;
                    PagesHelper.ExpShortWorkflowItemsView.AddNewMessageRecord(record);
                }

                if (op_type.Equals("3")) //已完成
                {
                    PagesHelper.ExpShortWorkflowItemsView.RemoveMessageRecord(record.QuestionId);
                    record.RecordType = 2;
                    PagesHelper.ExpHistoryItemsView.AddNewMessageRecord(record);
                }
                else if (op_type.Equals("4")) //已撤销
                {
                    PagesHelper.ExpShortWorkflowItemsView.RemoveMessageRecord(record.QuestionId);
                    record.RecordType = 2;
                    PagesHelper.ExpHistoryItemsView.AddNewMessageRecord(record);
                }
                else if (op_type.Equals("5")) //已催单
                {
                    record.QuestionHurry = true;
                    PagesHelper.ExpShortWorkflowItemsView.SetQuestionHurryState(
                                          record.QuestionId, record.QuestionHurry);
                }
                else if (op_type.Equals("6")) //进展
                {
                    if (!string.IsNullOrEmpty(backid) && backid == ConfigManager.CurrentUserName)
                    {
                        record.OperTag = string.Empty;
                        PagesHelper.ExpShortWorkflowItemsView.AddNewMessageRecord(record);
                    }
                }
                else if (op_type.Equals("7")) //问题超期
                {
                    PagesHelper.ExpShortWorkflowItemsView.AddNewMessageRecord(record);
                }
                else if (op_type.Equals("9")) //处理
                {
                    if (!string.IsNullOrEmpty(fromuserid) && fromuserid == ConfigManager.CurrentUserName)
                    {
                        record.OperTag = "9";
                        PagesHelper.ExpShortWorkflowItemsView.AddNewMessageRecord(record);
                    }
                }
                else if (state == 1)
                {
                    PagesHelper.ExpShortWorkflowItemsView.AddNewMessageRecord(record);
                }
                else if (state == 3) //已办结
                {
                    PagesHelper.ExpShortWorkflowItemsView.RemoveMessageRecord(record.QuestionId);
                    record.RecordType = 2;
                    PagesHelper.ExpHistoryItemsView.AddNewMessageRecord(record);
                }
                else if (state == 4)
                {
                    PagesHelper.ExpShortWorkflowItemsView.RemoveMessageRecord(record.QuestionId);
                    record.RecordType = 2;
                    PagesHelper.ExpHistoryItemsView.AddNewMessageRecord(record);
                }
            }

            return true;
        }

        public static void ClearCuidanFlag(MessageCenterRecord record)
        {
            if (record.QuestionHurry)
            {
                record.QuestionHurry = false;
                Global.SQLiteClient.YwUpdateQuestionStatus(record.QuestionId, YwQuestionStatusFlag.cuidan, false);
            }
        }
    }
}
