/*
 * Drives the project-circle page: selecting a circle stores it and resets chat state, and each tab
 * change calls the matching loader and then recomputes the action buttons. Task lists are fetched
 * over HTTP on a pool thread, deserialized, and pushed into ProjectItemCollection on the
 * dispatcher. They are then wrapped in a filtered collection view, and every record is wired to
 * this view model's action callbacks. Circle attachments come from the local download folder or
 * are downloaded, and their controls are added on the dispatcher. Monthly feedback is loaded per
 * month and submitted by command or per-item callback. The loaders and filters read the shared
 * SelectedItem and currentSelectedTab, so a circle must be selected before a tab loads.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using DaldaNex.BaseClass;
using DaldaNex.DataModel;
using DaldaNex.Helper;
using DaldaNex.Controls;
using DaldaNex.Dialogs;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace DaldaNex.ViewModels
{
    public partial class CircleProjectsViewModel : CircleViewModelBase, ICircleViewModel
    {
        /// <summary>
        /// Returns false for a null item or one without GroupAccount, because every send below
        /// addresses the circle by that account. Otherwise it switches to chatroom mode, stores the
        /// selection, refreshes the unread count, clears the previous circle's messages and resets
        /// circle state, then returns true. Any exception in those steps is logged and turns into
        /// false.
        /// </summary>
        public bool OnSelectionChanged(ProjectCircleInfo item)
        {
            if (item == null)
                return false;
            Global.Log.Info("圈子: " + item.CircleName);
            if (string.IsNullOrEmpty(item.GroupAccount))
            {
                Global.Log.Error("圈子账号空: " + item.CircleName);
                return false;
            }

            try
            {
                LoadingWindViewModel.Call.ShowLoading();
                IsChatroom = true;
                // With isReport false, SelectedItemIndex is stored without raising its change
                // notification.
                SetSelectedItem(item,false);
                //xmpp 圈子消息
                ShowChatMessageUnreadCount(item.CircleId);
                // The list is cleared before the circle state is reset, so messages of the
                // previously selected circle are not left on screen.
                ChatMessageList.Clear();
                ResetLifeCircleVariable(item);
                Task.Factory.StartNew(async () =>
                {
                    await Task.Delay(200);
                });
                return true;
            }
            catch (Exception ex)
            {
                Global.Log.Error("圈子加载工单异常：" + ex.Message);
                return false;
            }
        }

        private void SetButtonVisibility()
        {
            if (SelectedItem == null)
                return;
            if ((SelectedItem.ProjectManager == ConfigManager.CurrentUserName) && currentSelectedTab == TabType.Chat)
            {
                if (SelectedItem.Bus_Status == "3" || SelectedItem.Bus_Status == "4")
                {
                    IsBanJieVisibility = false;
                    IsFenPaiVisibility = false;
                }
                else
                {
                    IsBanJieVisibility = true;
                    IsFenPaiVisibility = true;
                }
            }
            else
            {
                IsFenPaiVisibility = false;
                IsBanJieVisibility = false;
            }
            IsProjectCompleted = (SelectedItem.BusinessCreator == ConfigManager.CurrentUserName
                                  && SelectedItem.Bus_Status == "3");
        }

        /// <summary>
        /// Matches by CircleId in a list copied from the view's source collection, so the index is
        /// in source order, not in the view's filtered or sorted order. With no view, no source or
        /// no match it returns 0, so the first row is used.
        /// </summary>
        private int GetSelectedItemIndex(ProjectCircleInfo item)
        {
            if (CurrentCollectionView != null && CurrentCollectionView.SourceCollection != null)
            {
                var sourceCollection = CurrentCollectionView.SourceCollection.OfType<ProjectCircleInfo>().ToList();
                var circleItem = sourceCollection.FirstOrDefault(it => it.CircleId == item.CircleId);
                if (circleItem != null)
                {
                    return sourceCollection.IndexOf(circleItem);
                }
            }
            return 0;
        }

        /// <summary>
        /// LocateToCircleId is a one-shot request. Once the view and its source exist it is cleared
        /// after the lookup, and its index wins if the circle is found. If the view is not ready,
        /// the request is kept for a later call. In both other cases the stored SelectedItemIndex
        /// is returned.
        /// </summary>
        public int GetSelectedItemIndex() {
			if (!string.IsNullOrEmpty(LocateToCircleId))
			{
                if (CurrentCollectionView != null && CurrentCollectionView.SourceCollection != null)
                {
                    var sourceCollection = CurrentCollectionView.SourceCollection.OfType<ProjectCircleInfo>().ToList();
                    var circleItem = sourceCollection.FirstOrDefault(it => it.CircleId == LocateToCircleId);
					LocateToCircleId = string.Empty;
                    if (circleItem != null)
                    {
                        return sourceCollection.IndexOf(circleItem);
                    }
                }
            }
            return SelectedItemIndex;
        }

        /// <summary>
        /// Keeps CircleName, CircleTags, SelectedItem, SelectedItemIndex and CanATOperate in step.
        /// A null item resets them to empty strings, index -1 and false.
        /// </summary>
        private void SetSelectedItem(ProjectCircleInfo item,bool isReport=true)
        {
            if (item != null)
            {
                CircleName = item.CircleName;
                CircleTags = item.CircleTags;
                SelectedItem = item;
                SelectedItemIndex = GetSelectedItemIndex(item);
                if(isReport)
                    ReportPropertyChanged("SelectedItemIndex");
                // Uses the same manager and Bus_Status rule as SetButtonVisibility, but without
                // the Chat-tab condition.
                CanATOperate=item.ProjectManager == ConfigManager.CurrentUserName && item.Bus_Status != "4" && item.Bus_Status != "3";
            }
            else
            {
                CircleName = "";
                CircleTags = "";
                SelectedItem = null;
                SelectedItemIndex = -1;
                if(isReport)
                    ReportPropertyChanged("SelectedItemIndex");
                CanATOperate = false;

            }

        }

        /// <summary>
        /// Outside chatroom mode it returns false without calling the group control.
        /// OnSelectionChanged turns that mode on.
        /// </summary>
        public async Task<bool> UpdateSendStatus(string account, MessageData msgdata, string sendTime = "")
        {
            if (!IsChatroom)
                return false;
            return await GroupChatControlBase.Instance.UpdateSendStatus(account, msgdata, sendTime);
        }

        /// <summary>
        /// This and the overloads below forward to the base-class overloads with the selected
        /// circle's GroupAccount appended. With no selection they return without doing anything.
        /// </summary>
        public void InsertExpression(string name, string desc)
        {
            if (SelectedItem == null)
            {
                return;
            }
            InsertExpression(name, desc, SelectedItem.GroupAccount);
        }

        public void SendImg(string fileName)
        {
            if (SelectedItem == null)
            {
                return;
            }
            SendImg(fileName, SelectedItem.GroupAccount);
        }

        public void SendFile(string fileName)
        {
            if (SelectedItem == null)
            {
                return;
            }
            SendFile(fileName, SelectedItem.GroupAccount);
        }

        public async Task SendRichText(string text)
        {
            if (SelectedItem == null)
            {
                return;
            }
            await SendRichText(text, SelectedItem.GroupAccount);
        }


        public async Task SendSystemMessage(string message, string text, List<string> sendee)
        {
            await SendSystemMessage(message, text, sendee, SelectedItem.GroupAccount);
        }


        #region 材料清单-任务模块属性和处理逻辑

        /// <summary>
        /// Backed by a dependency property, so bindings see each replacement. Only
        /// BuildProjectCollectionView assigns it here.
        /// </summary>
        public ICollectionView ProjectCollectionView
        {
            get { return (ICollectionView)this.GetValue(CircleProjectsViewModel.ProjectCollectionViewProperty); }
            private set { SetValue(CircleProjectsViewModel.ProjectCollectionViewProperty, value); }
        }

        public ProjectCircleRecord SelectedProjectItem { get; set; }


        public void OnTabSelectionChanged(TabType tab)
        {
            currentSelectedTab = tab;
            if (tab == TabType.Todo || tab == TabType.List)
            {
                LoadProjectItemsAsync();//加载材料清单或待办工作
            }
            else if (tab == TabType.Chat)
            {
                LoadChatMessagesAsync();//加载圈子会话
                ReportPropertyChanged("ScrollToEnd");
            }
            else if (tab == TabType.MonthFeedBack)
            {
                LoadMonthFeedBackByMonth(DisplayMonth);//加载月度反馈
            }
            else if (tab == TabType.Details)
            {
                LoadProjectDetails();//加载项目详情
                ReportPropertyChanged("LoadDetailControl");
            }
            SetButtonVisibility();
        }

        /// <summary>
        /// Returns at once: StartNew with an async lambda yields a task that is not awaited. Errors
        /// are therefore caught and logged inside LoadProjectItems, not here.
        /// </summary>
        private void LoadProjectItemsAsync()
        {
            if (SelectedItem == null || string.IsNullOrEmpty(SelectedItem.CircleId))
                return;

            LoadingWindViewModel.Call.ShowLoading();
            Task.Factory.StartNew(async () => { await LoadProjectItems(); });
        }

        private async Task LoadProjectItems()
        {
            try
            {
                var httpRequest = HttpRequestHelper.Call;
                // The path ends with "?" so the query can be appended. CircleId "c1" gives
                // "{PnRoot}api/Tasks/c1?pageIndex=1&pageSize=1000", so a single request returns at
                // most 1000 tasks.
                var urlString = $"{ConfigManager.PnRoot}api/Tasks/{SelectedItem.CircleId}?";
                var Parameter = "pageIndex=" + "1"
                     + "&pageSize=" + "1000";
                HTTPRequest request = new HTTPRequest(new Uri(urlString + Parameter));
                request.Method = "GET";
                request.SetHeader("X-API-TOKEN", ConfigManager.AppToken);
                request.SetHeader("Content-Type", "application/json");
                // UserInfo gets the URL without its query string.
                request.UserInfo = urlString;

                var httpResp = await httpRequest.SendRequestAsync(request, CallBackNone);
                // Any status other than 200 returns silently and leaves the previous list in
                // place.
                if (httpResp.HttpStatusCode != HttpStatusCode.OK)
                {
                    return;
                }
                //获取工单列表                
                var serilize = new DaldaNex.Helper.SerializeServices();
                serilize.Value = httpResp.Content;
                ProjectCirclePages pages = serilize.Deserialize<ProjectCirclePages>();
                // The list and its view are bound to the page, so they are changed on the
                // dispatcher thread.
                Dispatcher.Invoke(new Action(() =>
                {
                    if (ProjectItemCollection == null)
                        ProjectItemCollection = new ObservableCollection<ProjectCircleRecord>();
                    ProjectItemCollection.SetRange(pages.Items);
                    foreach (var item in ProjectItemCollection)
                    {
                        // The task's buttons follow its circle's manager, so TaskStatus is set
                        // again once the circle is known.
                        item.CircleInfo = SelectedItem;
                        item.TaskStatus = item.TaskStatus;
                        AttachOrDetachCallback(item, true);
                    }
                    // The view is built after the list is filled, so IsShowAwaitHandleTip reflects
                    // the new contents.
                    BuildProjectCollectionView(ProjectItemCollection);
                }));
                // Dispatcher.Invoke is synchronous, so when this runs every item already has
                // CircleInfo, which DownloadAttachmentFiles reads.
                DownloadAttachmentFiles();

            }
            catch (Exception ex)
            {
                Global.Log.Error("加载材料清单异常：" + ex.Message);
            }
        }

        //筛选后的材料清单
        private void BuildProjectCollectionView(ObservableCollection<ProjectCircleRecord> items)
        {
            // GetDefaultView returns the same shared view for the same collection. Clearing the
            // property first makes the later assignment a real change, so bindings are notified
            // even when the view object is unchanged.
            if (ProjectCollectionView != null)
                ProjectCollectionView = null;
            var view = CollectionViewSource.GetDefaultView(items);
            view.Filter = IsProjectItemVisible;
            // The tip shows when the filter lets no row through, which is when the filtered
            // enumerator has no first element.
            IsShowAwaitHandleTip = !(view.GetEnumerator().MoveNext());
            ProjectCollectionView = view;
        }

        /// <summary>
        /// The List tab shows every record. Other tabs apply the role filter, and non-records, or
        /// any record while no circle is selected, are hidden.
        /// </summary>
        private bool IsProjectItemVisible(object obj)
        {
            if (currentSelectedTab == TabType.List)
                return true;
            var item = obj as ProjectCircleRecord;
            if (item == null || SelectedItem == null)
                return false;

            return FilterRequirementItem(item);
        }

        /// <summary>
        /// Visibility depends on the user's role. A creator who is also a receiver sees any status
        /// but "3". A creator only sees status "2". A receiver or the current handler who did not
        /// create the task sees "0" and "1", plus "2" when they are the circle's ProjectManager.
        /// Everyone else sees nothing. For example, a user who created a task for someone else with
        /// status "1" does not see it.
        /// </summary>
        private bool FilterRequirementItem(ProjectCircleRecord item)
        {
            bool visiable = false;
            var curItem = SelectedItem;
            if (item.TaskCreator == ConfigManager.CurrentUserName)
            {
                if (item.TaskReceivers.Any(p => p.Mobile == ConfigManager.CurrentUserName))
                {
                    visiable = item.TaskStatus != "3"; //我的任务（包括须常态)
                }
                else
                {
                    visiable = item.TaskStatus == "2";
                }
            }
            else if (item.TaskReceivers.Any(p => p.Mobile == ConfigManager.CurrentUserName) || item.CurrentTaskHandler==ConfigManager.CurrentUserName)
            {
                visiable = item.TaskStatus == "0" || item.TaskStatus == "1" ||
                           (item.TaskStatus == "2" && curItem != null && curItem.ProjectManager == ConfigManager.CurrentUserName);
            }
            return visiable;
        }

        public bool OnProjectItemSelectionChanged(ProjectCircleRecord record)
        {
            SelectedProjectItem = record;
            ClearTodoUnreadCount(record);
            return true;
        }

        //更新待办事项的状态
        private void UpdateProjectItemCollection(ProjectCircleRecord record)
        {
            if (ProjectItemCollection == null)
                return;
            var oldItemIndex = -1;
            var oldItem = ProjectItemCollection.FirstOrDefault(it => it.TaskId == record.TaskId);
            if (oldItem != null)
            {
                oldItemIndex = ProjectItemCollection.IndexOf(oldItem);
                AttachOrDetachCallback(oldItem, false);
                ProjectItemCollection.Remove(oldItem);
            }

            AttachOrDetachCallback(record, true);
            var hasItemsOfOldView = ProjectItemCollection.Count > 0;
            oldItemIndex = (oldItemIndex >= 0) ? oldItemIndex : 0;
            ProjectItemCollection.Insert(oldItemIndex, record);
            if (!hasItemsOfOldView)
                BuildProjectCollectionView(ProjectItemCollection);

            IsShowAwaitHandleTip = !(ProjectCollectionView.GetEnumerator().MoveNext());
        }



        /// <summary>
        /// Every attach must be paired with a detach. A record attached twice would call each
        /// handler twice per action.
        /// </summary>
        private void AttachOrDetachCallback(ProjectCircleRecord item, bool attached)
        {
            if (attached)
            {
                item.CheckCallback += CheckCallback;
                item.FinishCallback += FinishCallback;
                item.AcceptCallback += AcceptCallback;
                item.RejectCallback += RejectCallback;
                item.QuotedPriceCallback += QuotedPriceCallback;
                item.SubmitQuoteCheckCallback += SubmitQuoteCheckCallback;
            }
            else
            {
                item.CheckCallback -= CheckCallback;
                item.FinishCallback -= FinishCallback;
                item.AcceptCallback -= AcceptCallback;
                item.RejectCallback -= RejectCallback;
                item.QuotedPriceCallback -= QuotedPriceCallback;
                item.SubmitQuoteCheckCallback -= SubmitQuoteCheckCallback;
            }
        }

        #region 任务：附件操作
        /// <summary>
        /// Fills a single record's own AttachmentCollection from its Attachments. The clear uses
        /// synchronous Invoke, so it finishes before the adds, which are queued with BeginInvoke.
        /// Files missing locally get their own DownloadManager, which carries the record in
        /// CommonInputParas for the finish handler.
        /// </summary>
        private void DownloadSystemTaskAttachmentFiles(ProjectCircleRecord record)
        {
            if (record == null || record.Attachments == null)
                return;
            // The bound collection is cleared through the dispatcher, as the cached files are
            // added back.
            Task.Factory.StartNew(() =>
            {
                Dispatcher.Invoke(new Action(() => record.AttachmentCollection.Clear()));
                foreach (var file in record.Attachments)
                {
                    // The cache name is the text after the last "/": "files/a/b.png" gives
                    // "b.png". A URL with no "/" keeps its full text because -1 + 1 is 0. Two URLs
                    // with the same last segment share one cached file.
                    var fileName = file.Url.Substring(file.Url.LastIndexOf("/") + 1);
                    string filePath = DownloadManager.DownloadFilePath + fileName;
                    if (File.Exists(filePath))
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            record.AttachmentCollection.Add(GenerateAttachedFileControl(filePath));
                        }));
                    }
                    else
                    {
                        var downloadManager = new DownloadManager();
                        downloadManager.DownloadFinished += DownloadManager_DownloadSystemTaskFilesFinished;
                        downloadManager.CommonInputParas = record;
                        downloadManager.DownloadFile(file.Url);
                    }
                }
            });
        }

        /// <summary>
        /// Unsubscribes so the finished manager no longer calls this handler. The record comes back
        /// from CommonInputParas and the path from CommonReturnParas.
        /// </summary>
        private void DownloadManager_DownloadSystemTaskFilesFinished(object sender, DownEventArgs e)
        {
            var downLoader = sender as DownloadManager;
            downLoader.DownloadFinished -= DownloadManager_DownloadSystemTaskFilesFinished;
            var record = e.CommonInputParas as ProjectCircleRecord;
            var filePath = e.CommonReturnParas as string;
            if (record == null)
                return;
            // An empty path means the download produced no file, so a failure image is shown and
            // the attachment still gets one entry.
            if (string.IsNullOrEmpty(filePath))
            {
                filePath = @"pack://siteoforigin:,,,./Photo/message/Loadfail.png";
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                record.AttachmentCollection.Add(GenerateAttachedFileControl(filePath));
                record.ReportPropertyChanged("AttachmentCollection");
            }));
        }

        /// <summary>
        /// Loads circle-level attachments, not task ones. It needs ProjectItemCollection filled and
        /// each CircleInfo set, which LoadProjectItems does first.
        /// </summary>
        private void DownloadAttachmentFiles() {
			//循环加载每个圈子的附件
			var attachedItems = ProjectItemCollection.Where(it => it.CircleInfo.Attachments != null && it.CircleInfo.Attachments.Any());
            // The tasks share their circle, so each circle is visited once.
            attachedItems = attachedItems.GroupBy(it => it.CircleInfo).Select(g => g.First()).ToList();
            if(!attachedItems.Any())
                return;
            Task.Factory.StartNew(() =>
            {
				foreach (var item in attachedItems) {
                    Dispatcher.Invoke(new Action(() => item.CircleInfo.AttachmentCollection.Clear()));
					foreach (var file in item.CircleInfo.Attachments) {
                        var fileName = file.Url.Substring(file.Url.LastIndexOf("/") + 1);
                        string filePath = DownloadManager.DownloadFilePath + fileName;
                        if (File.Exists(filePath))
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                item.CircleInfo.AttachmentCollection.Add(GenerateAttachedFileControl(filePath));
                            }));
                        }
                        else
                        {
                            var downloadManager = new DownloadManager();
                            downloadManager.DownloadFinished += DownloadManager_DownloadFinished_2;
                            downloadManager.CommonInputParas = item;
                            downloadManager.DownloadFile(file.Url);
                        }
                    }
                }
            });
        }

        
        /// <summary>
        /// Unlike the system-task handler, an empty path is dropped without a failure image. The
        /// control goes into the circle's collection, while the change is raised on the record.
        /// </summary>
        private void DownloadManager_DownloadFinished_2(object sender, DownEventArgs e)
        {
            var downLoader = sender as DownloadManager;
            downLoader.DownloadFinished -= DownloadManager_DownloadFinished_2;
            var record = e.CommonInputParas as ProjectCircleRecord;
            var filePath = e.CommonReturnParas as string;
            if (record == null || string.IsNullOrEmpty(filePath))
                return;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                record.CircleInfo.AttachmentCollection.Add(GenerateAttachedFileControl(filePath));
                record.ReportPropertyChanged("AttachmentCollection");
            }));
        }
        /// <summary>
        /// Wraps the path in a one-element attachment list, using it as both value and thumbnail,
        /// with the type from FilesHelper. It returns null for an empty path or when the control
        /// constructor throws, which is logged. Every call site runs on the dispatcher, because WPF
        /// controls must be created on the UI thread.
        /// </summary>
        private AttacheFileControl GenerateAttachedFileControl(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return null;
            string type = FilesHelper.GetFileType(filePath);
            List<YwQuestionAttachment> att = new List<YwQuestionAttachment>();
            att.Add(new YwQuestionAttachment() { type = type, value = filePath, ThumbnailPath = filePath });
			
            AttacheFileControl image = null;
            try
            {
                image = new AttacheFileControl(){ Attachments = att};
            }
            catch (Exception er)
            {
                Global.Log.Error(er.Message);
            }
            return image;
        }

        #endregion

        /// <summary>
        /// This and the next three callbacks hand the record straight to the base-class action of
        /// the same name.
        /// </summary>
        private void FinishCallback(ProjectCircleRecord item)
        {
            FinishItem(item);
        }

        private void RejectCallback(ProjectCircleRecord item)
        {
            RejectItem(item);
        }

        private void AcceptCallback(ProjectCircleRecord item)
        {
            AcceptItem(item);
        }

        private void CheckCallback(ProjectCircleRecord item)
        {
            CheckItem(item);
        }

        /// <summary>
        /// Only raises OpenLifeCircleTab; the record itself is not used.
        /// </summary>
        private void QuotedPriceCallback(ProjectCircleRecord item)
        {
            ReportPropertyChanged("OpenLifeCircleTab");
        }

        /// <summary>
        /// The confirmation text depends on CircleInfo.ProjectType: "1001" and "1002" each have
        /// their own. Any other type shows a message and restores the button, as does cancelling
        /// the dialog. After confirmation, the request posts SelectedItem.CircleId, which
        /// LoadProjectItems also stored as each task's CircleInfo.
        /// </summary>
        private void SubmitQuoteCheckCallback(ProjectCircleRecord item)
        {
            var task = item;
            if (task == null)
                return;
            string content = string.Empty;

            if (task.CircleInfo.ProjectType == "1001")
            {
                content = "该项目为【组网类】项目，是否确定提交至【市网运部门】进行【技术审核】？";
            }
            else if (task.CircleInfo.ProjectType == "1002")
            {
                content = "该项目为【非组网类】项目，是否确定提交至【ICT总监】进行【商务审核】？";
            }
            else
            {
                MyMessageBox.Show("此项目没有项目类型，无法提交审核！", "", "");
                task.ResetQuoteCheckButton(true);
                return;
            }
            QuoteCheckConfirmDialog dialog = new QuoteCheckConfirmDialog();
            dialog.ContentText = content;
            dialog.Owner = Global.MainWindow;
            // ShowDialog is modal, so IsReturnOK is read only after the dialog closes.
            dialog.ShowDialog();
            if (!dialog.IsReturnOK)
            {
                task.ResetQuoteCheckButton(true);
                return;
            }
            // The POST runs on a pool thread. Its outcomes are marshalled back with BeginInvoke:
            // status "1" raises ProjectInfoChanged, and any other status shows the server's
            // message.
            Task.Factory.StartNew(async () =>
            {
                //设置提交审核
                var regParam = new { ProjectId = SelectedItem.CircleId };
                RequestResult result = await HttpRequestHelper.Call.LifeCirclePostRequest("/api/Bussiness/ReadyApprove", regParam);
                if (result == null)
                    return;
                try
                {
                    if (result.status == "1")
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ReportPropertyChanged("ProjectInfoChanged");
                        }));
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(new Action(() => MyMessageBox.Show(result.message, "", "")));
                        return;
                    }
                }
                catch (Exception e)
                {
                    Global.Log.Error(e.Message);
                }

            });
        }
        #endregion

        #region 月度反馈视图相关

        /// <summary>
        /// Combines two static flags: true only when IsJXAreaSupported is off and the requirements
        /// view model's IsAreaSupported is on.
        /// </summary>
        public bool CanMonthFeedback
        {
            get { return !BusinessViewModelBase.IsJXAreaSupported && CircleRequirementsViewModel.IsAreaSupported; }
        }

        // The monthly feedback opens on the current month.
        private string displayMonth = DateTime.Now.ToString("yyyy-MM");
        /// <summary>
        /// Holds a four-digit year and two-digit month joined by "-", which is the form passed to
        /// the feedback list request.
        /// </summary>
        public string DisplayMonth
        {
            get { return displayMonth; }
            set
            {
                displayMonth = value;
                ReportPropertyChanged("DisplayMonth");
            }
        }

        /// <summary>
        /// These plain properties raise nothing themselves. The code calls ReportPropertyChanged by
        /// hand after setting CanWriteFeedback and HasFeedbacks.
        /// </summary>
        public string FeedbackContent { get; set; }
        public bool CanWriteFeedback { get; set; }
        public bool HasFeedbacks { get; set; }

        public MonthFeedbackItem SelectedFeedBackItem { get; set; }

        private ObservableCollection<MonthFeedbackItem> monthFeedBackItemCollection = new ObservableCollection<MonthFeedbackItem>();
        public ObservableCollection<MonthFeedbackItem> MonthFeedBackItemCollection
        {
            get { return monthFeedBackItemCollection; }
            set
            {
                monthFeedBackItemCollection = value;
                ReportPropertyChanged("MonthFeedBackItemCollection");
            }
        }

        public ICollectionView MonthFeedBackCollectionView
        {
            get { return (ICollectionView)this.GetValue(CircleProjectsViewModel.MonthFeedCollectionViewProperty); }
            private set { SetValue(CircleProjectsViewModel.MonthFeedCollectionViewProperty, value); }
        }

        public bool OnFeedBackItemSelectionChanged(MonthFeedbackItem record)
        {
            SelectedFeedBackItem = record;
            return true;
        }

        /// <summary>
        /// HasFeedbacks is reset and announced before the request, so an old list's state is not
        /// shown while loading. The request runs synchronously on the calling thread, asking for
        /// page 1 with size 10000. Results are applied later with BeginInvoke, so DisplayMonth
        /// changes only once a list arrives. A null result shows a message and leaves DisplayMonth
        /// as it was.
        /// </summary>
        public void LoadMonthFeedBackByMonth(string month)
        {
            if (!CanMonthFeedback)
                return;
            HasFeedbacks = false;
            ReportPropertyChanged("HasFeedbacks");
            ReportPropertyChanged("CanMonthFeedback");
            var monthFB = HttpRequestProjectCircles.Call.GetMonthFeedbackList(SelectedItem.CircleId, month, "1", "10000");
            if (monthFB == null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    MyMessageBox.Show("调用月度反馈列表返回为空。","","");
                }));
                return;
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                DisplayMonth = month;
                CanWriteFeedback = !monthFB.IsFeedback;
                ReportPropertyChanged("CanWriteFeedback");
                HasFeedbacks = monthFB.Items.Any();
                ReportPropertyChanged("HasFeedbacks");
                MonthFeedBackItemCollection.Clear();
                foreach (var item in monthFB.Items)
                {
                    // Editing is allowed on ungraded items of their owner, and grading when the
                    // viewer is account manager and the server allows grading. A score shows only
                    // on graded items, and only to the owner, the account manager or the circle's
                    // ProjectManager. A non-empty score gets a suffix, so "90" becomes "90 分".
                    item.CanEditFeedback = !item.IsGrade && item.IsOwner;
                    item.CanGrade = monthFB.IsAccountManager && monthFB.CanGrade;
                    if (item.IsGrade)
                    {
                        item.FeedbackScore = item.IsOwner || monthFB.IsAccountManager
                                             || (SelectedItem != null && SelectedItem.ProjectManager == ConfigManager.CurrentUserName) ? item.Score : "";
                    }
                    else
                    {
                        item.FeedbackScore = "";
                    }
                    if (!string.IsNullOrEmpty(item.FeedbackScore))
                        item.FeedbackScore += " 分";
                    item.SubmitFeedbackCallback += SubmitFeedbackCallback;
                    item.SubmitScoreCallback += SubmitScoreCommandCallback;
                    MonthFeedBackItemCollection.Add(item);
                }
            }));
        }

        #region 月度反馈命令
        //发表月度反馈命令
        public System.Windows.Input.ICommand SubmitFeedbackCommand
        {
            // A new command is returned on every read, and it is always executable. Empty content
            // does nothing. The commit passes an empty ID, whereas the per-item callback passes
            // FeedbackID. On success, writing is disabled and the displayed month is reloaded.
            get
            {
                return new GenericCommand
                {
                    CanExecuteCallback = param => true,
                    ExecuteCallback = param =>
                    {
                        if (!string.IsNullOrEmpty(FeedbackContent))
                        {
                            MonthFeedback monthFeedBack = HttpRequestProjectCircles.Call.CommitMonthFeedback(SelectedItem.CircleId, FeedbackContent, "");
                            if (monthFeedBack == null)
                            {
                                Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    MyMessageBox.Show("调用月度反馈返回为空。","","");
                                }));
                                return;
                            }
                            CanWriteFeedback = false;
                            ReportPropertyChanged("CanWriteFeedback");
                            LoadMonthFeedBackByMonth(DisplayMonth);
                        }
                    }
                };
            }
        }

        //发表月度反馈回调
        private void SubmitFeedbackCallback(MonthFeedbackItem item)
        {
            MonthFeedback monthFeedBack = HttpRequestProjectCircles.Call.CommitMonthFeedback(SelectedItem.CircleId, item.Content, item.FeedbackID);
            if (monthFeedBack == null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    MyMessageBox.Show("调用月度反馈返回为空。","","");
                }));
            }
        }
        #endregion

        #endregion
    }

}
