using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using DaldaNex.BaseClass;
using DaldaNex.Database;
using DaldaNex.DataModel;
using DaldaNex.Helper;
using static DaldaNex.XMPPClinet;

namespace DaldaNex.ViewModels
{
    /// <summary>
    /// 项目圈列表、选中项和界面状态；InitMessage 在登录后加载列表并接收项目圈消息
    /// </summary>
    public partial class CircleProjectsViewModel : CircleViewModelBase, ICircleViewModel
    {
        /// <summary>
        /// Returns the shared instance field, which other view models and handlers use to reach
        /// this view model.
        /// </summary>
        public static CircleProjectsViewModel Call
        {
            get { return instance; }
        }

        /// <summary>
        /// 请求不需要回调
        /// </summary>
        private static readonly Action<HTTPRequest, HTTPResponse> CallBackNone = null;

        /// <summary>
        /// Number of newest group messages fetched on each chat load. It is also the threshold for
        /// CanLoadMoreMessages.
        /// </summary>
        private int chatMessageCount = 50;
        private TabType currentSelectedTab = TabType.Chat;
        private bool isProjectCircleSelected;
        private List<TaskSubtype> subtypes = new List<TaskSubtype>();
        private List<TaskSubtype> subtypesExt = new List<TaskSubtype>();

        /// <summary>
        /// 列表刷新后要选中的圈子，用过一次即清空
        /// </summary>
        public string LocateToCircleId { get; set; }

        private ObservableCollection<ProjectCircleInfo> genericItems = new ObservableCollection<ProjectCircleInfo>();
        public ObservableCollection<ProjectCircleInfo> GenericItems
        {
            get { return genericItems; }
        }

        public ICollectionView CurrentCollectionView
        {
            get { return (ICollectionView)this.GetValue(CircleProjectsViewModel.CurrentCollectionViewProperty); }
            private set { SetValue(CircleProjectsViewModel.CurrentCollectionViewProperty, value); }
        }

        private ProjectCircleInfo selectedItem;
        public ProjectCircleInfo SelectedItem
        {
            get { return selectedItem; }
            set { selectedItem = value; ReportPropertyChanged("SelectedItem"); }
        }

        public ObservableCollection<ProjectCircleRecord> ProjectItemCollection { get; set; }

        private ProjectExtendInfo projectExtendInfo;
        public ProjectExtendInfo ProjectExtendInfo
        {
            get { return projectExtendInfo; }
            set { projectExtendInfo = value; ReportPropertyChanged("ProjectExtendInfo"); }
        }

        private string currentProjectLifeState;
        public string CurrentProjectLifeState
        {
            get { return currentProjectLifeState; }
            set { currentProjectLifeState = value; ReportPropertyChanged("CurrentProjectLifeState"); }
        }

        private bool isBanJieVisibility;
        public bool IsBanJieVisibility
        {
            get { return isBanJieVisibility; }
            set { isBanJieVisibility = value; ReportPropertyChanged("IsBanJieVisibility"); }
        }

        private bool isFenPaiVisibility;
        public bool IsFenPaiVisibility
        {
            get { return isFenPaiVisibility; }
            set { isFenPaiVisibility = value; ReportPropertyChanged("IsFenPaiVisibility"); }
        }

        private bool isLifeCircleVisiable;
        public bool IsLifeCircleVisiable
        {
            get { return isLifeCircleVisiable; }
            set { isLifeCircleVisiable = value; ReportPropertyChanged("IsLifeCircleVisiable"); }
        }

        private bool isProjectCompleted;
        public bool IsProjectCompleted
        {
            get { return isProjectCompleted; }
            set { isProjectCompleted = value; ReportPropertyChanged("IsProjectCompleted"); }
        }

        private bool isProjectContactNoEdit;
        public bool IsProjectContactNoEdit
        {
            get { return isProjectContactNoEdit; }
            set { isProjectContactNoEdit = value; ReportPropertyChanged("IsProjectContactNoEdit"); }
        }

        private bool isExistSatisfaction;
        public bool IsExistSatisfaction
        {
            get { return isExistSatisfaction; }
            set { isExistSatisfaction = value; ReportPropertyChanged("IsExistSatisfaction"); }
        }

        /// <summary>
        /// 项目没有预算审核（收入确认）项
        /// </summary>
        public bool IsNoBudgetAudit
        {
            // Computed on every read with no backing field, so a binding refreshes only when a
            // change is raised under this name.
            get { return InComeConfirmInfo == null || InComeConfirmInfo.Count == 0; }
        }

        /// <summary>
        /// 加载项目圈列表，并接收项目圈的聊天、任务、成员和新建项目圈消息
        /// </summary>
        public void InitMessage()
        {
            // Each handler is removed before it is added, so calling InitMessage more than once
            // never subscribes twice and never handles one message twice.
            Global.MessageHandler.ProjectCircleChatMessageEvent -= OnProjectCircleChatMessage;
            Global.MessageHandler.ProjectCircleChatMessageEvent += OnProjectCircleChatMessage;
            Global.MessageHandler.ProjectCircleSystemMessageEvent -= OnProjectCircleSystemMessage;
            Global.MessageHandler.ProjectCircleSystemMessageEvent += OnProjectCircleSystemMessage;
            Global.MessageHandler.ProjectCircleAddMemberEvent -= OnProjectCircleMemberChanged;
            Global.MessageHandler.ProjectCircleAddMemberEvent += OnProjectCircleMemberChanged;
            Global.MessageHandler.ProjectMessageNotifyEvent -= OnProjectCircleCreated;
            Global.MessageHandler.ProjectMessageNotifyEvent += OnProjectCircleCreated;
            QueryProjectCircles();
        }

        /// <summary>
        /// 查询项目圈（IsMyCheckedProjects 时为我审核的项目），未读数取本地记录
        /// </summary>
        public void QueryProjectCircles()
        {
            // Not awaited: callers return at once, and the list is replaced later on the
            // dispatcher.
            Task.Factory.StartNew(() =>
            {
                var items = this.IsMyCheckedProjects
                    ? HttpRequestProjectCircles.Call.GetMyCheckedProjects(ConfigManager.CurrentUserName)
                    : HttpRequestProjectCircles.Call.GetProjectCircles(ConfigManager.CurrentUserName);
                // A null list means the query failed. The current list and selection are left
                // untouched.
                if (items == null)
                {
                    Global.Log.Error("查询项目圈列表失败");
                    return;
                }
                // Unread counts come from the local SQLite store. If it fails, the error is logged
                // and the list is still shown with the counts the server returned.
                try
                {
                    var unreads = SQLiteCircle.Call.QueryAllProjectCircleUnreadCount(items.Select(it => it.CircleId).ToList());
                    if (unreads != null)
                    {
                        foreach (var unread in unreads)
                        {
                            var item = items.FirstOrDefault(it => it.CircleId == unread.CircleId);
                            if (item != null)
                                item.UnreadCount = unread.UnreadCount;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Global.Log.Error("查询项目圈未读数异常：" + ex.Message);
                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The selected id is captured before the list is cleared, because the new
                    // items are different objects.
                    var selectedId = this.SelectedItem != null ? this.SelectedItem.CircleId : null;
                    this.GenericItems.Clear();
                    foreach (var item in items)
                    {
                        this.GenericItems.Add(item);
                    }
                    // The view is created only once. Later refreshes refill the same collection,
                    // so the existing view keeps tracking it.
                    if (this.CurrentCollectionView == null)
                        this.CurrentCollectionView = CollectionViewSource.GetDefaultView(this.GenericItems);
                    // The list holds new objects, so the selection moves to the new copy of the
                    // selected circle.
                    var selected = this.GenericItems.FirstOrDefault(it => it.CircleId == selectedId);
                    // If the selected circle is no longer in the list, SelectedItem keeps pointing
                    // at the old object.
                    if (selected != null)
                        this.SetSelectedItem(selected, false);
                    this.ReportPropertyChanged("ProjectCirclesLoaded");
                }));
            });
        }

        /// <summary>
        /// 选中圈子的消息已读：未读数清零并记到本地
        /// </summary>
        public void ShowChatMessageUnreadCount(string circleId)
        {
            var item = this.GenericItems.FirstOrDefault(it => it.CircleId == circleId);
            // An unknown circle or a count that is already zero returns early, which skips the
            // database write and the business-item update.
            if (item == null || item.UnreadCount == 0)
                return;
            item.UnreadCount = 0;
            SaveUnreadCount(item);
        }

        private void AddUnreadCount(ProjectCircleInfo item)
        {
            // Every increment is written to the store, so the badge survives a restart.
            item.UnreadCount++;
            SaveUnreadCount(item);
        }

        private void SaveUnreadCount(ProjectCircleInfo item)
        {
            try
            {
                // A failed write is only logged. The business item's unread count is still updated
                // after it.
                SQLiteCircle.Call.UpdateProjectCircleUnreadCount(item.CircleId, item.GroupAccount, item.UnreadCount);
            }
            catch (Exception ex)
            {
                Global.Log.Error("保存项目圈未读数异常：" + ex.Message);
            }
            this.UpdateAskQuestionBusinessItemUnread(item);
        }

        public void ClearTodoUnreadCount(ProjectCircleRecord record)
        {
            if (record != null)
                record.UnReadCount = 0;
        }

        private async Task<bool> LoadChatMessages(int count)
        {
            // The account is captured before the await, so the dispatcher callback can tell
            // whether the selection changed meanwhile.
            var account = this.SelectedItem != null ? this.SelectedItem.GroupAccount : null;
            if (string.IsNullOrEmpty(account))
                return false;
            try
            {
                var result = await MessageHelper.GetGroupchatMessages(account, 0, count);
                var list = result.Messages;
                // More messages exist when the server total exceeds the requested count. For
                // example, a total of 120 with a count of 50 gives true.
                this.CanLoadMoreMessages = result.TotalCount > count;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Another circle may have been selected while the messages were loading.
                    if (this.SelectedItem == null || this.SelectedItem.GroupAccount != account)
                        return;
                    // The loop walks backwards while inserting at 0, so the fetched messages keep
                    // their order ahead of existing ones. For example, a, b, c end up as a, b, c.
                    // A message whose ID is already present is skipped.
                    for (int i = list.Count - 1; i >= 0; i--)
                    {
                        var msg = list[i];
                        if (!this.ChatMessageList.Any(it => it.ID == msg.ID))
                            this.ChatMessageList.Insert(0, msg);
                    }
                    this.ReportPropertyChanged("ScrollToEnd");
                }));
                return true;
            }
            catch (Exception ex)
            {
                Global.Log.Error("项目圈 聊天信息异常：" + ex.Message + "群组ID:" + account);
                return false;
            }
        }

        private void LoadChatMessagesAsync()
        {
            // Started without awaiting, so a tab switch returns before the messages arrive.
            Task.Factory.StartNew(async () => { await LoadChatMessages(this.chatMessageCount); });
        }

        /// <summary>
        /// 重新查询项目圈列表（结案后项目状态已变）
        /// </summary>
        private void ReUploadCircleProjectFile()
        {
            QueryProjectCircles();
        }

        /// <summary>
        /// 重新取项目详情中的合同号
        /// </summary>
        public async Task LoadCircleDetailsContact(string circleId)
        {
            // The detail request runs on the thread pool. A null detail leaves both copies of the
            // contact number unchanged.
            var detail = await Task.Run(() => HttpRequestProjectCircles.Call.GetProjectDetailInfo(circleId));
            if (detail == null)
                return;
            var item = this.GenericItems.FirstOrDefault(it => it.CircleId == circleId);
            if (item != null)
                item.ProjectContactNo = detail.ProjectContactNo;
            // After a list refresh SelectedItem can be a different object from the list item, so
            // both are updated.
            if (this.SelectedItem != null && this.SelectedItem.CircleId == circleId)
                this.SelectedItem.ProjectContactNo = detail.ProjectContactNo;
            // Raised even when the refreshed circle is not the selected one.
            this.ReportPropertyChanged("SelectedItem");
        }

        #region 项目圈消息
        private void OnProjectCircleChatMessage(string account, string saveAccount, MessageData msgdata, MessageEventArgs e)
        {
            // Only messages with content are stored locally. The list update below runs either
            // way.
            if (!string.IsNullOrEmpty(msgdata.MessageContent))
            {
                Global.SQLiteClient.AddMessageRecord(account, msgdata);
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Chat messages are matched to circles by group account, not by circle id.
                var item = this.GenericItems.FirstOrDefault(it => it.GroupAccount == account);
                if (item == null)
                    return;
                // The open circle shows the message directly. Any other circle only gains an
                // unread count.
                if (this.SelectedItem != null && this.SelectedItem.CircleId == item.CircleId)
                    this.InsertMessage(msgdata);
                else
                    this.AddUnreadCount(item);
            }));
        }

        private void OnProjectCircleSystemMessage(ProjectCircleRecord record, MessageData msgdata, string op)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var item = this.GenericItems.FirstOrDefault(it => it.CircleId == record.CircleInfo.CircleId);
                if (item == null)
                {
                    // A circle not in the list is a newly created project circle.
                    QueryProjectCircles();
                    return;
                }
                // Only statuses "3" and "4" are copied onto the circle. Other task statuses leave
                // Bus_Status unchanged.
                if (record.ProjectStatus == "3" || record.ProjectStatus == "4")
                    item.Bus_Status = record.ProjectStatus;
                // For a circle that is not selected, only the unread count grows. Its task list
                // and life-cycle state are not touched.
                if (this.SelectedItem == null || this.SelectedItem.CircleId != item.CircleId)
                {
                    this.AddUnreadCount(item);
                    return;
                }
                if (!string.IsNullOrEmpty(msgdata.MessageContent))
                    this.InsertMessage(msgdata);
                // Visibility is recomputed because Bus_Status may have just changed to "3" or "4".
                this.SetButtonVisibility();
                // A record with no task id stops here. So does a non-system record with no task
                // status, after its message is shown.
                if (string.IsNullOrEmpty(record.TaskId) || (string.IsNullOrEmpty(record.TaskStatus) && !record.IsSystemTask))
                    return;
                // The record's action flags are computed from its circle when TaskStatus is set,
                // so the status is set again once the record points at the listed circle.
                var status = record.TaskStatus;
                record.CircleInfo = item;
                record.TaskStatus = status;
                this.UpdateProjectItemCollection(record);
                this.SetLifeCircleState(record);
                // Only system tasks carry attachments that are downloaded from here.
                if (record.IsSystemTask)
                    this.DownloadSystemTaskAttachmentFiles(record);
            }));
        }

        private void OnProjectCircleMemberChanged(string groupAccount, string operateType, List<string> changedMembers)
        {
            // Member lists are reloaded only for the selected circle. Changes in other circles are
            // ignored.
            if (this.SelectedItem != null && this.SelectedItem.GroupAccount == groupAccount)
                Task.Factory.StartNew(async () => { await this.LoadMember(); });
        }

        private void OnProjectCircleCreated(ProjectCircleRecord record)
        {
            // A new circle triggers a full re-query instead of an insert, so unread counts and
            // selection are rebuilt as in QueryProjectCircles.
            QueryProjectCircles();
        }
        #endregion
    }
}
