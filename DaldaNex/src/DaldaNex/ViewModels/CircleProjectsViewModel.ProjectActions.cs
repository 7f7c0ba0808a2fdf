using DaldaNex.BaseClass;
using DaldaNex.Database;
using DaldaNex.DataModel;
using DaldaNex.Dialogs;
using DaldaNex.Helper;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace DaldaNex.ViewModels
{
    public partial class CircleProjectsViewModel : CircleViewModelBase, ICircleViewModel
    {
        private ObservableCollection<TaskSubtype> taskSubtypeCollection = new ObservableCollection<TaskSubtype>();
        public ObservableCollection<TaskSubtype> TaskSubtypeCollection
        {
            get { return taskSubtypeCollection; }
            set { this.taskSubtypeCollection = value; ReportPropertyChanged("TaskSubtypeCollection"); }
        }


        public bool CanATOperate { get; set; }

        private void SubmitScoreCommandCallback(MonthFeedbackItem item)
        {
            if (string.IsNullOrEmpty(item.FeedbackScore))
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MyMessageBox.Show("评分不能为空");
                }));
                return;
            }
           
            // Only the digits are kept, so input such as "85 分" yields "85"; input with no digits
            // fails to parse and is rejected with the out-of-range scores.
            string strScore = UtilityHelper.GetNumberFromStr(item.FeedbackScore);

            int scoreInt = 0;
            if (!int.TryParse(strScore, out scoreInt) || scoreInt < 0 || scoreInt > 100)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MyMessageBox.Show("评分超过范围(0-100)");
                    // After a rejected score the field shows the last accepted score again, for
                    // example "90 分".
                    item.FeedbackScore = item.Score + " 分";
                }));
                return;
            }
            // This call runs on the caller's thread; the item is marked graded only after a
            // non-null server result.
            var result = HttpRequestProjectCircles.Call.CommitFeedbackGrade(this.SelectedItem.CircleId, strScore, item.FeedbackID, "");

            if (result == null)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MyMessageBox.Show("调用评分接口返回为空。");
                }));
                return;
            }

            item.Score = strScore;
            item.FeedbackScore = strScore + " 分";
            item.IsGrade = true;
        }

        #region project management


        public void CreateProject(string name, string description, string time,string subTypeName)
        {
            if (this.SelectedItem == null)
            {
                return;
            }

            CreateProjectArgs input = new CreateProjectArgs();
            input.ProjectName = name;
            input.ProjectDescription = description;
            input.CircleId = this.SelectedItem.CircleId;
            input.DateTime = time;
            input.ProjectMembers = new System.Collections.Generic.List<QuestionMember>();
            input.SubType = "";

            foreach (var item in this.ProjectMemberList)
            {
                input.ProjectMembers.Add(item);
            }
            if (!string.IsNullOrEmpty(subTypeName))
            {
                // The subtype is chosen by display name; an unmatched name leaves SubType as the
                // empty string set above.
                var typesubype = subtypes.FirstOrDefault(it => it.TypeName == subTypeName);
                if (typesubype != null)
                {
                    input.SubType = typesubype.TypeId;
                }

            }
            this.CreateTask(input);
        }

        private void CreateTask(CreateProjectArgs input)
        {
            // StartNew with an async lambda returns as soon as the lambda reaches its first await,
            // so callers cannot wait for the server call or see its result.
            Task.Factory.StartNew(async () =>
            {

                // Quote projects are created only when the life-cycle view is shown, quote rights
                // are loaded, the user holds a quote task and the area supports quotes; otherwise
                // the plain project call is used.
                var flag = this.IsLifeCircleVisiable && this.QuoteRightInfo != null && this.QuoteRightInfo.HasQuoteTask && this.IsQuoteAreaSupported;
                List<TaskReturnParas> tasks;
                if (flag)
                {
                    tasks = await HttpRequestProjectCircles.Call.CreateQuoteProjectAsync(input);
                }
                else
                {
                    tasks = await HttpRequestProjectCircles.Call.CreateProjectAsync(input);
                }

                // Each task in the reply's TASK_LIST joins the list at once.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (var task in tasks)
                    {
                        this.UpdateProjectItemCollection(this.CreateNewTask(input, task));
                    }
                }));
            });
        }

        private ProjectCircleRecord CreateNewTask(CreateProjectArgs input, TaskReturnParas task)
        {

            var circle = this.SelectedItem;
            var record = new ProjectCircleRecord();

            var memberList = input.ProjectMembers;

            record.CircleInfo = this.SelectedItem;
            record.BusinessNo = this.SelectedItem.BusinessNo;
            record.Description = input.ProjectDescription;
            record.TaskId = task.TaskId;
            record.LimitedTime = input.DateTime;
            record.IsTaskCreator = "1";
            record.TaskCreator = ConfigManager.CurrentUserName;
            // The manager phone from the server result is stored as the creator's name field.
            record.TaskCreatorName = task.ManagerPhone;
            record.TaskStatus = "0";
            record.TaskCreateTime = input.DateTime;
            record.DisplayTime = input.DateTime;
            record.SubTypeId = input.SubType;

            if (memberList != null)
            {
                // The current user counts as a receiver when their mobile is among the task
                // members.
                record.IsMyTask = memberList.Any(it => it.Mobile == ConfigManager.CurrentUserName);
                record.TaskReceivers = new List<TaskReceiver>();

                var receiver = new TaskReceiver();
                // Only the member whose mobile equals the receiver phone returned by the server is
                // added, so the record holds at most one receiver.
                var member = memberList.Where(p => p.Mobile == task.ReciverPhone).FirstOrDefault();
                if (member != null)
                {
                    receiver.EmpId = "";
                    receiver.Name = member.Name;
                    receiver.Mobile = member.Mobile;
                    record.TaskReceivers.Add(receiver);
                }

            }

            return record;
        }

        public List<string> GetTaskSubType()
        {
            subtypes = HttpRequestProjectCircles.Call.GetTaskSubtype(ConfigManager.CurrentUserName);
            var types = new List<string>();
            var quoteInfo = QuoteRightInfo;

            if (IsLifeCircleVisiable)
            {
                // Subtypes are offered only when the user has no quote task yet; in every other
                // case the list returned is empty and TaskSubtypeCollection is left as it was.
                if (quoteInfo != null && !quoteInfo.HasQuoteTask && IsQuoteAreaSupported)
                {
                    // The placeholder takes index 0 of the returned list, so a caller's index n
                    // maps to subtype n-1.
                    types.Add("--请选择任务类型--");
                    foreach (var item in subtypes)
                    {
                        types.Add(item.TypeName);
                    }

                    // subtypesExt points to the same list as subtypes, so adding "其他任务" (TypeId
                    // "-1") also adds it to the list CreateProject searches by name.
                    subtypesExt = subtypes;
                    var item1 = new TaskSubtype();
                    item1.TypeName = "其他任务";
                    item1.TypeId = "-1";
                    subtypesExt.Add(item1);
                    TaskSubtypeCollection.Clear();
                    foreach (var item in subtypesExt)
                    {
                        // Copies are added so that edits to the bound collection's items do not
                        // change the cached subtype entries.
                        var ite = new TaskSubtype();
                        ite.TypeName = item.TypeName;
                        ite.TypeId = item.TypeId;
                        TaskSubtypeCollection.Add(ite);
                    }
                }
            }
            return types;
        }

        public bool MatchAtPersons(string searchKey)
        {
            // An empty key shows every member and always reports a match.
            if (string.IsNullOrEmpty(searchKey))
            {
                AtMemberList.Clear();
                foreach (var item in QuestionMemberList)
                {
                    AtMemberList.Add(item);
                }
                return true;
            }

            AtMemberList.Clear();
            // Members match on name, mobile or pinyin of the name; with no match AtMemberList
            // stays empty and false is returned.
            var list = QuestionMemberList.Where(it => it.Name.Contains(searchKey)
                || it.Mobile.Contains(searchKey) || UtilityHelper.IsPyContains(it.Name, searchKey));
            if (list.Count() > 0)
            {
                foreach (var item in list)
                {
                    AtMemberList.Add(item);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool MatchAtTypes(string searchKey)
        {
            // The bound collection is cleared before filtering; the return value tells the caller
            // whether any type matched, for example to close an empty popup.
            TaskSubtypeCollection.Clear();
            if (string.IsNullOrEmpty(searchKey))
            {
                foreach (var item in subtypesExt)
                {
                    TaskSubtypeCollection.Add(item);
                }
                return TaskSubtypeCollection.Any();
            }

            // A type matches when its name contains the key directly or by its pinyin, so Latin
            // input can find Chinese type names.
            var list = subtypesExt.Where(it => it.TypeName.Contains(searchKey)
                || UtilityHelper.IsPyContains(it.TypeName, searchKey));
            foreach (var item in list)
            {
                TaskSubtypeCollection.Add(item);
            }
            return TaskSubtypeCollection.Any();
        }

        public void CreateTaskByAT(List<ATItem> atlist)
        {
            if (this.SelectedItem == null)
            {
                return;
            }
            // One task is created per mention; each uses the mentioned name as both title and
            // description and is due one day from now, formatted "yyyy-MM-dd".
            foreach (var at in atlist)
            {
                var moblie = at.ATKey;
                var name = at.ATValue;

                CreateProjectArgs input = new CreateProjectArgs();
                input.ProjectName = name;
                input.ProjectDescription = name;
                input.CircleId = this.SelectedItem.CircleId;
                input.DateTime = DateTime.Now.Add(TimeSpan.FromDays(1)).ToString("yyyy-MM-dd");
                input.ProjectMembers = new System.Collections.Generic.List<QuestionMember>();
                // The mention key is looked up by mobile; an unknown key still creates the task,
                // only without a member.
                var item = QuestionMemberList.FirstOrDefault(it => it.Mobile == moblie);
                if (item != null)
                {
                    input.ProjectMembers.Add(item);
                }
                // The subtype from the mention is passed as is, so it is expected to be a type id,
                // not a type name.
                if (!string.IsNullOrEmpty(at.ATValue2))
                {
                    input.SubType = at.ATValue2;
                }
                this.CreateTask(input);

            }
        }

        public ICommand AssignTaskCommand => new GenericCommand()
        {
            CanExecuteCallback = (param) => this.IsFenPaiVisibility,
            ExecuteCallback = (param) => this.AssignItem()
        };

        public void AssignItem()
        {
            new CreateProject
            {
                DataContext = this,
                Owner = Global.MainWindow,
                IsCreateTask = true
            }.ShowDialog();
        }

        public void FinishItem(ProjectCircleRecord task)
        {
            if (task == null)
                return;
            var finishTaskDialog = new SimpleInputTextDialog();
            finishTaskDialog.PromptMessage = "请输入办结回执";
            finishTaskDialog.ShowDialog();
            if (finishTaskDialog.Result != MessageBoxResult.OK)
                return;

            var reason = finishTaskDialog.TextContent;

            Task.Factory.StartNew(() =>
            {
                var result = HttpRequestProjectCircles.Call.FinishTask(task.TaskId, reason, task);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (result)
                    {
                        task.TaskStatus = "2";
                    }
                    else
                    {
                        MyMessageBox.Show(HttpRequestProjectCircles.Call.ErrorMessage);
                        return;
                    }
                }));
            });
        }

        public void RejectItem(ProjectCircleRecord task)
        {
            if (task == null)
                return;

            Task.Factory.StartNew(() =>
            {
                var result = HttpRequestProjectCircles.Call.RejectTask(task.TaskId, ConfigManager.CurrentUserName, this.CurrentProject, task);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (result)
                    {
                        task.TaskStatus = "5";
                    }
                    else
                    {
                        MyMessageBox.Show(HttpRequestProjectCircles.Call.ErrorMessage);
                        return;
                    }
                }));
            });
        }

        public void AcceptItem(ProjectCircleRecord task)
        {
            if (task == null)
                return;

            Task.Factory.StartNew(() =>
            {
                var result = HttpRequestProjectCircles.Call.AcceptTask(task.TaskId, task);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (result)
                    {
                        task.TaskStatus = "1";
                    }
                    else
                    {
                        MyMessageBox.Show(HttpRequestProjectCircles.Call.ErrorMessage);
                        return;
                    }
                }));
            });
        }

        public void CheckItem(ProjectCircleRecord task)
        {
            if (task == null)
                return;

            Task.Factory.StartNew(() =>
            {
                var result = HttpRequestProjectCircles.Call.CheckTask(task.TaskId, task);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (result)
                    {
                        task.IsTaskChecked = "1";
                    }
                    else
                    {
                        MyMessageBox.Show(HttpRequestProjectCircles.Call.ErrorMessage);
                        return;
                    }
                }));
            });
        }

        #region project completed request

        public ICommand ProjectCompletedCommand => new GenericCommand()
        {
            CanExecuteCallback = (param) => this.IsBanJieVisibility,
            ExecuteCallback = (param) => this.ProjectCompleted()
        };

        public void ProjectCompleted()
        {
            if (this.SelectedItem == null)
                return;

            var circle = this.SelectedItem;
            // The server decides whether the project may be closed; on refusal its error message
            // is shown and then cleared so it is not shown again later.
            var hasMemberFile = HttpRequestProjectCircles.Call.CheckProjectFinished(circle.CircleId); //检查是否可结案
            if (!hasMemberFile)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MyMessageBox.Show(HttpRequestProjectCircles.Call.ErrorMessage);
                    HttpRequestProjectCircles.Call.ErrorMessage = string.Empty;
                }));
                return;
            }

            // The evaluation dialog is opened only once the close check passes.
            new ProjectEvaluation
            {
                DataContext = this,
                Owner = Global.MainWindow,
            }.ShowDialog();
        }

        public void ProjectEvaluate(List<TaskEvaluate> telist, string isSuccessed, string reason)
        {
            if (this.SelectedItem == null)
            {
                return;
            }
            var circle = this.SelectedItem;
            // The request runs on a worker thread, so every message box is marshalled back through
            // the dispatcher.
            Task.Factory.StartNew(async () =>
            {
                var result = await HttpRequestProjectCircles.Call.PreEvaluateBusinessProject(circle, telist);
                if (result.IsSuccess)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBox.Show("您的评价申请已发出，请通知项目客户经理于工作台-项目圈对成员进行评分");
                    }));
                    return;
                }
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBox.Show("操作失败");
                }));
            });
        }

        public void GetProjectScore()
        {
            if (this.SelectedItem == null)
            {
                return;
            }
            var pcInfo = HttpRequestProjectCircles.Call.GetProjectScore(DaldaNex.Helper.ConfigManager.CurrentUserName, this.SelectedItem.CircleId);
            this.SelectedItem.ProjectScore = pcInfo.ProjectScore;
            this.SelectedItem.BusinessNo = pcInfo.BusinessNo;
            this.SelectedItem.QuestionId = pcInfo.QuestionId;
        }
      
        #endregion

        #region project successed commnets

        public ICommand ProjectFinishedCommand => new GenericCommand()
        {
            CanExecuteCallback = (param) => this.IsProjectCompleted,
            ExecuteCallback = (param) => this.FinishedProject(this.SelectedItem, () =>
            {
                // Clearing the flag after the call disables the command until the state is set
                // again.
                this.IsProjectCompleted = false;
            })
        };

        public void FinishedProject(ProjectCircleInfo projectCircle, Action callback)
        {
            if (projectCircle == null)
            {
                return;
            }
            EvaluationBox box = new EvaluationBox("结案评价", "其它意见和建议");
            box.EvalWindow.IsProjectEvaluation = true;
            var result = box.GetEvaluationResult();

            // Level and comment are read before the result is checked; nothing is sent unless the
            // user confirmed with OK.
            var level = box.GetLevel();
            var comment = result.Reason;

            if (result.result != MessageBoxResult.OK)
                return;

            this.ProjectEvaluate(level, comment, projectCircle, callback);
        }

        private void ProjectEvaluate(string level, string commnet, ProjectCircleInfo projectCircle, Action callback)
        {
            var circle = projectCircle;
            Task.Factory.StartNew(async () =>
            {
                var result = await HttpRequestProjectCircles.Call.ProjectEvaluate(circle.QuestionId, level, commnet);
                if (!result)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        MyMessageBox.Show("操作失败");
                        // The callback runs on failure as well, so the command can reset
                        // IsProjectCompleted either way.
                        callback();
                    }));
                    return;
                }

                this.Dispatcher.Invoke(new Action(() =>
                {
                    MyMessageBox.Show("操作成功");
                    // Status "4" is written both to the project passed in and to the current
                    // selection so both views agree after evaluation.
                    circle.IsProjectCompleted = true;
                    circle.CircleStatus = "4";
                    if (this.SelectedItem != null)
                    {
                        this.IsProjectCompleted = true;
                        this.SelectedItem.IsProjectCompleted = true;
                        this.SelectedItem.CircleStatus = "4";
                    }
                    // The project file is uploaded again only after a successful evaluation.
                    ReUploadCircleProjectFile();
                    callback();
                }));
            });
        }
        #endregion
        #endregion

        #region project circle members

        public ICommand AddPersonsCommand => new GenericCommand()
        {
            CanExecuteCallback = (param) => this.SelectedItem != null ? this.SelectedItem.IsCreator == "1" : false,
            ExecuteCallback = (param) =>
            {
                YwSelectMemberWindow selectMemberDialog = new YwSelectMemberWindow();
                selectMemberDialog.Owner = Global.MainWindow;
                selectMemberDialog.Operate_Type = YwOperationType.InviteMember;
                selectMemberDialog.Title = "邀请成员";
                selectMemberDialog.OnInviteMembersOpDone += OnInviteMembersDone;
                selectMemberDialog.OnCancleDone += OnCancelDone;
                selectMemberDialog.ShowDialog();
            }
        };

        private void OnInviteMembersDone(List<QuestionMember> qmlist)
        {
            var memberMobiles = string.Empty;
            var mobileList = new List<string>();
            foreach (var item in qmlist)
            {
                // Mobiles are joined with commas and the trailing comma is removed below, for
                // example "a,b," becomes "a,b"; an empty selection sends nothing.
                memberMobiles += item.Mobile + ",";
                mobileList.Add(item.Mobile);
            }
            if (string.IsNullOrEmpty(memberMobiles))
                return;
            memberMobiles = memberMobiles.Substring(0, memberMobiles.Length - 1);
            if (this.SelectedItem != null)
            {
                // Areas outside the JX setting send invitations for audit with a list of mobiles;
                // the JX area adds members directly with the joined string.
                if (BusinessViewModelBase.IsJXAreaSupported == false)
                {
                    HttpRequestProjectCircles.Call.InviteCircleMembersAudit(this.SelectedItem, mobileList);
                }
                else
                {
                    HttpRequestProjectCircles.Call.AddCircleMembers(this.SelectedItem, memberMobiles, "2");
                }

            }
        }

        private void OnCancelDone()
        {
        }

        protected override void RemoveMembers(QuestionMember member)
        {
            if (this.SelectedItem != null)
            {
                HttpRequestProjectCircles.Call.RemoveCircleMembers(this.SelectedItem, member.Mobile, "2");
            }
        }

        protected override void SetMemberRight(QuestionMember member)
        {
            if (this.SelectedItem == null)
                return;
            // Only a circle creator gets removal rights, and never over the project manager; for
            // other users CanRemove keeps its previous value.
            if (this.SelectedItem.IsCreator == "1")
            {
                member.CanRemove = this.SelectedItem.ProjectManager != member.Mobile;
                
            }
            // Manager and creator flags are set for every member whatever the current user's role.
            member.IsManager = this.SelectedItem.ProjectManager == member.Mobile;
            member.IsCreator = this.SelectedItem.CircleCreator == member.Mobile;
        }
        #endregion

        #region ChatRoom

        public BusinessProgress BusinessProgress
        {
            get;
            set;
        }

        public string QuestionId
        {
            get;
            set;
        }

        public bool IsProjectCreated
        {
            get;
            set;
        }

        public bool IsProjectEvaluation
        {
            get;
            set;
        }

        public ProjectCircleInfo CurrentProject
        {
            get;
            set;
        }

        #region project information

        public void UpateBusinessInfoByRecord(MessageCenterRecord record)
        {
            if (record == null || string.IsNullOrEmpty(record.QuestionId))
                return;

            this.isProjectCircleSelected = true;

            this.QuestionId = record.QuestionId;
            var item = HttpRequestProjectCircles.Call.GetRequirementItemByQuestionId(record.QuestionId);
            if (item == null)
            {
                this.BusinessProgress = new BusinessProgress();
                this.ReportPropertyChanged("BusinessProgress");
            }
            else
            {
                this.BusinessProgress = new BusinessProgress();
                this.BusinessProgress.CircleManagerName = item.CircleManagerName;
                this.BusinessProgress.CircleManagerMobile = item.CircleManager;
                this.BusinessProgress.CircleName = item.CircleName;
                this.BusinessProgress.CircleDesc = item.LastMessage;
                if (item.ItemStatus == null)
                {
                    item.ItemStatus = "0";
                }
                // A null status was replaced with "0" just above so this parse sees a value; any
                // non-numeric status string throws here.
                this.BusinessProgress.CurrentProgress = int.Parse(item.ItemStatus);
                this.ReportPropertyChanged("BusinessProgress");
                this.IsProjectCreated = item.ItemStatus == "2" || item.ItemStatus == "3" || item.ItemStatus == "4";
                this.ReportPropertyChanged("IsProjectCreated");
                this.IsProjectCompleted = item.ItemStatus == "3";
                // Status "3" alone marks a completed project, so completion, creation ("2", "3" or
                // "4") and evaluation ("4") are mutually consistent flags derived from one value;
                // for example "4" gives created true, completed false, evaluated true.
                this.ReportPropertyChanged("IsProjectCompleted");
                this.IsProjectEvaluation = item.ItemStatus == "4";
                this.ReportPropertyChanged("IsProjectEvaluation");
            }
            this.ReportPropertyChanged("SelectionChanged");
            this.LoadProjectCircles();
        }

        private void LoadProjectCircles()
        {
            LoadingWindViewModel.Call.ShowLoading();
            Task.Factory.StartNew(() =>
            {
                // This runs on a worker thread, so UI-bound state is only touched inside the
                // dispatcher calls below; the lookup matches the project by QuestionId, which was
                // set before this method was called.
                this.CurrentProject = this.GenericItems.FirstOrDefault(it => it.QuestionId == this.QuestionId);
                if (CurrentProject == null)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.CircleName = this.BusinessProgress.CircleName;
                        this.QuestionMemberList.Clear();
                        this.MemberCount = QuestionMemberList.Count;
                        // An empty member list shows no count text at all rather than "(0)".
                        this.MemberCountString = this.MemberCount > 0 ? "(" + this.MemberCount + ")" : "";
                        this.ReportPropertyChanged("CurrentProject");
                    }));
                    // The loading indicator is closed on both paths; the early return skips the
                    // member and message loads when no project matches the question.
                    LoadingWindViewModel.Call.CloseLoading();
                    return;
                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.CircleName = this.CurrentProject.CircleName;
                    this.ReportPropertyChanged("CurrentProject");
                }));

                // Invoke, not BeginInvoke, so the selected item is set on the UI thread before the
                // member, message and item loads that follow run on this thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.SetSelectedItem(this.CurrentProject, true);
                    this.ShowChatMessageUnreadCount(this.CurrentProject.CircleId);
                }));

                //加载聊天室成员信息
                this.LoadMember();

                this.LoadChatMessages(this.chatMessageCount);

                this.LoadProjectItems();
             
                LoadingWindViewModel.Call.CloseLoading();

            });
        }

        #endregion

        public void QueryBusinessItemUnread(List<MessageCenterRecord> records)
        {
            try
            {
                var circlesByUser = HttpRequestProjectCircles.Call.GetProjectCircles(DaldaNex.Helper.ConfigManager.CurrentUserName);
                if (circlesByUser == null)
                {
                    return;
                }

                foreach (var record in records)
                {
                    var circle = circlesByUser.FirstOrDefault(it => it.QuestionId == record.QuestionId);
                    if (circle != null)
                    {
                        // Unread counts come from the local SQLite store, keyed by circle id,
                        // after matching the record to a circle by QuestionId.
                        var list = SQLiteCircle.Call.QueryAllProjectCircleUnreadCount(new List<string>() { circle.CircleId });
                        if (list != null)
                        {
                            // Any exception while reading unread counts is swallowed so the record
                            // list is left as far as it got.
                            record.UnReadCount = list.Select(it => it.UnreadCount).Sum();
                        }
                    }
                }

            }
            catch (Exception)
            {

            }
        }

        private void UpdateAskQuestionBusinessItemUnread(ProjectCircleInfo circle)
        {
            AskQuestionUnFinishedViewModel.Call.UpdateAskQuestionBusinessItemUnread(circle.QuestionId, circle.UnreadCount);
        }

        #region project circle members info

        private void ResetLifeCircleVariable(ProjectCircleInfo item)
        {
            // Business type "0" is the only one that shows the life-cycle area; an empty
            // life-cycle value is treated as "0".
            this.IsLifeCircleVisiable = item.BusinessType == "0" ? true : false;
            this.CurrentProjectLifeState = string.IsNullOrEmpty(item.ProjectLifeCircle) ? "0" : item.ProjectLifeCircle;
            this.ProjectExtendInfo = new ProjectExtendInfo() { ProjectId = item.CircleId };
            this.IsProjectContactNoEdit = false;
            this.IsFinancialAccount = false;
            this.IsContactNoNullOrEmpty = false;
            this.IsIncomeConfirm = false;
            // Equals is called on both fields, so a null project or customer manager throws here.
            this.IsCanEditContactNo = item.ProjectManager.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName) || item.CustomerManager.Equals(DaldaNex.Helper.ConfigManager.CurrentUserName);
            var quoteInfo = this.QuoteRightInfo;
            var has = quoteInfo != null && quoteInfo.CheckRight != null && quoteInfo.CheckRight.Any();
            // Only the first check-right entry decides whether the quote check area is visible.
            this.IsQuoteCheckVisible = has && (quoteInfo.CheckRight.First().CanWatchCheckTrack || quoteInfo.CheckRight.First().CanEditCheck);
        }

        #region 请款审核
        private bool isFinancialAccount;
        private bool isContactNoNullOrEmpty;
        private bool isIncomeConfirm;
        private MarketAudit marketAudit;
        private InComeConfim inComeConfim;

        public bool IsFinancialAccount
        {
            get { return this.isFinancialAccount; }
            set { this.isFinancialAccount = value; this.ReportPropertyChanged("IsFinancialAccount"); }
        }

        public bool IsContactNoNullOrEmpty
        {
            get { return this.isContactNoNullOrEmpty; }
            set { this.isContactNoNullOrEmpty = value; this.ReportPropertyChanged("IsContactNoNullOrEmpty"); }
        }

        public bool IsIncomeConfirm
        {
            get { return this.isIncomeConfirm; }
            set { this.isIncomeConfirm = value; this.ReportPropertyChanged("IsIncomeConfirm"); }
        }

        public MarketAudit MarketAudit
        {
            get { return this.marketAudit; }
            set { this.marketAudit = value; this.ReportPropertyChanged("MarketAudit"); }
        }

        public InComeConfim InComeConfim
        {
            get { return this.inComeConfim; }
            set { this.inComeConfim = value; this.ReportPropertyChanged("InComeConfim"); }
        }

        public void LoadMarketAuditInfo()
        {
            // A missing, blank or whitespace-only contact number counts as empty and no lookup is made.
            this.IsContactNoNullOrEmpty = string.IsNullOrWhiteSpace(this.SelectedItem.ProjectContactNo);
            if (this.IsContactNoNullOrEmpty)
                return;
            Task.Factory.StartNew(async () =>
            {
                var re = HttpRequestProjectCircles.Call.GetProjectPaymentResult(this.SelectedItem.ProjectContactNo);
                if (re == null)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MyMessageBox.Show(HttpRequestProjectCircles.Call.ErrorMessage);
                    }));
                    return;
                }
                //判断工作台缓存值是否有权限处理
                var rightinfo = await HttpRequestProjectCircles.Call.GetCircleRightInfo();
                // Financial accounts see the market audit, with an empty audit in place of null;
                // everyone else sees the income confirmation only when its status is not "0".
                if (rightinfo != null && rightinfo.CheckRight != null && rightinfo.CheckRight.First().IsFinancialAccount)
                {
                    this.IsFinancialAccount = true;
                    this.MarketAudit = re.MarketAudit;
                    if (this.MarketAudit == null)
                    {
                        this.MarketAudit = new MarketAudit();
                    }
                    this.ReportPropertyChanged("FinancialAudit");                    
                }
                else
                {
                    if (re.IncomeConfirm != null)
                    {
                        if ("0".Equals(re.IncomeConfirm.Status))
                            return;
                        this.IsIncomeConfirm = true;
                        this.InComeConfim = re.IncomeConfirm;
                        this.ReportPropertyChanged("IncomeConfirm");
                    }
                }
            });
        }
        #endregion
        #endregion
    }
}
#endregion
