/*
 * Circle detail view that serves both project circles and requirement circles by swapping its
 * DataContext between two shared view model singletons. ShowProjectCircle and
 * ShowRequirementCircle pick the view model, SetMode toggles which buttons and tabs are visible,
 * and the handlers then forward user actions to whichever view model is current. The control
 * listens to property-change notices from both singletons, but acts only on those from the current
 * DataContext while it is visible. It uses them as signals to scroll the chat, load project
 * details or switch tabs. The isSwitching flag keeps tab changes made inside SetMode from reaching
 * the view model.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DaldaNex.DataModel;
using DaldaNex.Dialogs;
using DaldaNex.ViewModels;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 圈子详情：群聊、成员，项目圈的待办/材料清单/月度反馈/详情，需求圈的需求单；
    /// DataContext 为 CircleProjectsViewModel 或 CircleRequirementsViewModel
    /// </summary>
    public partial class CircleContentControl : UserControl
    {
        public CircleContentControl()
        {
            InitializeComponent();
            // Both singletons are subscribed here and never detached in this class.
            // ViewModel_PropertyChanged filters by sender, so notices from the inactive mode are
            // dropped.
            CircleProjectsViewModel.Call.PropertyChanged += ViewModel_PropertyChanged;
            CircleRequirementsViewModel.Call.PropertyChanged += ViewModel_PropertyChanged;
            Loaded += (s, e) =>
            {
                // Each load notifies both view models, whichever mode is active.
                CircleProjectsViewModel.Call.OnContentViewLoaded();
                CircleRequirementsViewModel.Call.OnContentViewLoaded();
            };
        }

        /// <summary>
        /// Each typed accessor returns null when the DataContext is of the other kind, and that is
        /// how the handlers tell the two modes apart.
        /// </summary>
        private CircleProjectsViewModel ProjectViewModel
        {
            get { return DataContext as CircleProjectsViewModel; }
        }

        private CircleRequirementsViewModel RequirementViewModel
        {
            get { return DataContext as CircleRequirementsViewModel; }
        }

        private CircleViewModelBase ViewModel
        {
            get { return DataContext as CircleViewModelBase; }
        }

        /// <summary>
        /// 选中圈子的群组账号，没有选中时为 null
        /// </summary>
        private string GroupAccount
        {
            get
            {
                // Project mode is checked first. In requirement mode ProjectViewModel is null, so
                // the second branch applies.
                if (ProjectViewModel != null && ProjectViewModel.SelectedItem != null)
                    return ProjectViewModel.SelectedItem.GroupAccount;
                if (RequirementViewModel != null && RequirementViewModel.SelectedItem != null)
                    return RequirementViewModel.SelectedItem.GroupAccount;
                return null;
            }
        }

        /// <summary>
        /// 显示项目圈
        /// </summary>
        public void ShowProjectCircle(ProjectCircleInfo item)
        {
            var viewModel = CircleProjectsViewModel.Call;
            // When the selection is rejected, the loading indicator is closed here, because the
            // background task below, which otherwise closes it, never starts.
            if (!viewModel.OnSelectionChanged(item))
            {
                LoadingWindViewModel.Call.CloseLoading();
                return;
            }
            // SetMode runs before the detail and tab calls, so DataContext is already set and the
            // project tabs are visible when they run.
            SetMode(viewModel, true);
            projectDetail.InitControl(item.CircleId);
            // Members load on a worker thread, and the loading indicator closes only after that
            // load returns.
            Task.Factory.StartNew(() =>
            {
                viewModel.LoadMembers(item.CircleId, "2");
                LoadingWindViewModel.Call.CloseLoading();
            });
            // The view model is told here which tab is open, because SetMode suppresses the tab
            // selection event that would otherwise report it.
            viewModel.OnTabSelectionChanged(TabOf(tabs.SelectedItem as TabItem));
        }

        /// <summary>
        /// 显示需求圈
        /// </summary>
        public void ShowRequirementCircle(CircleInfo item)
        {
            var viewModel = CircleRequirementsViewModel.Call;
            SetMode(viewModel, false);
            // Unlike the project path, the result of OnSelectionChanged is not checked, and no tab
            // notice is sent.
            viewModel.OnSelectionChanged(item);
        }

        /// <summary>
        /// True only while SetMode runs, so tabs_SelectionChanged ignores the selection changes
        /// that SetMode causes.
        /// </summary>
        private bool isSwitching;

        private void SetMode(CircleViewModelBase viewModel, bool isProject)
        {
            isSwitching = true;
            // DataContext is switched first, so the feedback binding below resolves
            // CanMonthFeedback against the new view model.
            DataContext = viewModel;
            var project = isProject ? Visibility.Visible : Visibility.Collapsed;
            var requirement = isProject ? Visibility.Collapsed : Visibility.Visible;
            projectButtons.Visibility = project;
            todoTab.Visibility = project;
            listTab.Visibility = project;
            detailsTab.Visibility = project;
            requirementButtons.Visibility = requirement;
            itemsTab.Visibility = requirement;
            // The monthly feedback tab follows CanMonthFeedback only for project circles.
            if (isProject)
                feedbackTab.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("CanMonthFeedback") { Converter = new BooleanToVisibilityConverter() });
            else
                feedbackTab.Visibility = Visibility.Collapsed;
            var tab = tabs.SelectedItem as TabItem;
            if (tab == null || tab.Visibility != Visibility.Visible)
                tabs.SelectedIndex = 0;
            isSwitching = false;
        }

        /// <summary>
        /// Tab tags hold TabType member names, and a missing or non-string tag counts as Chat. A
        /// tag that names no member makes Enum.Parse throw.
        /// </summary>
        private static TabType TabOf(TabItem tab)
        {
            if (tab == null || !(tab.Tag is string))
                return TabType.Chat;
            return (TabType)Enum.Parse(typeof(TabType), (string)tab.Tag);
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both singletons raise events into this handler. Notices from the view model that is
            // not the DataContext, and any notice while the control is hidden, are dropped.
            if (sender != DataContext || !IsVisible)
                return;
            if (e.PropertyName == "ScrollToEnd")
            {
                // The scroll is queued on the dispatcher so the list can take in the added item
                // before scrolling to the last entry.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (chatList.Items.Count > 0)
                        chatList.ScrollIntoView(chatList.Items[chatList.Items.Count - 1]);
                }));
            }
            else if (e.PropertyName == "LoadDetailControl")
            {
                var item = ProjectViewModel.SelectedItem;
                if (item == null)
                    return;
                projectDetail.InitControl(item.CircleId);
                // Market audit and income confirmation are loaded only when the project has a
                // contact number. The score is always fetched on a worker thread.
                if (!string.IsNullOrEmpty(item.ProjectContactNo))
                {
                    ProjectViewModel.LoadMarketAuditInfo();
                    ProjectViewModel.LoadInComeConfirmInfo();
                }
                Task.Factory.StartNew(ProjectViewModel.GetProjectScore);
            }
            else if (e.PropertyName == "OpenLifeCircleTab")
            {
                // Selecting this tab raises tabs_SelectionChanged, which forwards the change when
                // a project circle is selected.
                tabs.SelectedItem = lifeCircleTab;
            }
            else if (e.PropertyName == "ProjectInfoChanged")
            {
                // The submitted quote check changes the project's tasks, so the open tab is loaded again.
                ProjectViewModel.OnTabSelectionChanged(TabOf(tabs.SelectedItem as TabItem));
            }
        }

        private void tabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes of the lists inside the tabs bubble up to here as well.
            if (isSwitching || e.OriginalSource != tabs || ProjectViewModel == null || ProjectViewModel.SelectedItem == null)
                return;
            ProjectViewModel.OnTabSelectionChanged(TabOf(tabs.SelectedItem as TabItem));
        }

        private async void send_Click(object sender, RoutedEventArgs e)
        {
            // Input that is empty or only whitespace sends nothing and leaves the box unchanged.
            // Otherwise the box is cleared before the send is awaited.
            var text = input.Text.Trim();
            if (string.IsNullOrEmpty(text))
                return;
            input.Text = string.Empty;
            if (ProjectViewModel != null)
                await ProjectViewModel.SendRichText(text);
            else if (RequirementViewModel != null)
                await RequirementViewModel.SendRichText(text);
        }

        private void expression_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var box = (ComboBox)sender;
            var expression = box.SelectedItem as ExpressionDetail;
            if (expression == null || ViewModel == null)
                return;
            // The selection is cleared so that choosing the same expression again raises
            // SelectionChanged again. The clear re-enters this handler with a null item, which
            // returns early.
            box.SelectedItem = null;
            ViewModel.InsertExpression(expression.Name, expression.Desc, GroupAccount);
        }

        private void picBtn_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            // Only these image extensions are offered. When no view model is set, the dialog is
            // not shown at all, and GroupAccount is null when no circle is selected.
            dialog.Filter = "图片|*.jpg;*.jpeg;*.png;*.bmp;*.gif";
            if (ViewModel != null && dialog.ShowDialog() == true)
                ViewModel.SendImg(dialog.FileName, GroupAccount);
        }

        private void fileBtn_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            // No filter is set, so any file can be chosen.
            if (ViewModel != null && dialog.ShowDialog() == true)
                ViewModel.SendFile(dialog.FileName, GroupAccount);
        }

        /// <summary>
        /// 选中的规范用语放进输入框
        /// </summary>
        private void standardMessage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var box = (ComboBox)sender;
            var standard = box.SelectedItem as StandardMessageDetail;
            if (standard == null)
                return;
            // The selection is cleared as in expression_SelectionChanged. The phrase is appended
            // to the typed text rather than replacing it.
            box.SelectedItem = null;
            input.Text += standard.AfficheContent;
        }

        /// <summary>
        /// 输入框的内容作为通知留在群聊里，并发给成员列表中选中的人员
        /// </summary>
        private async void smsBtn_Click(object sender, RoutedEventArgs e)
        {
            var text = input.Text.Trim();
            if (ViewModel == null || string.IsNullOrEmpty(text))
                return;
            // Recipients are the mobile numbers of members whose QuestionChecked is set. The
            // trimmed text is passed as both of the first two arguments.
            var sendee = ViewModel.QuestionMemberList.Where(it => it.QuestionChecked).Select(it => it.Mobile).ToList();
            if (sendee.Count == 0)
            {
                MyMessageBox.Show("请先选择成员");
                return;
            }
            // The input is cleared only once recipients are confirmed, so a missing selection
            // keeps the typed text.
            input.Text = string.Empty;
            await ViewModel.SendSystemMessage(text, text, sendee, GroupAccount);
        }

        private void taskList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var record = ((ListBox)sender).SelectedItem as ProjectCircleRecord;
            if (record == null || ProjectViewModel == null)
                return;
            // The view model is updated before the task detail control loads the record's TaskId.
            ProjectViewModel.OnProjectItemSelectionChanged(record);
            taskDetail.InitControl(record.TaskId);
        }

        private void openTask_Click(object sender, RoutedEventArgs e)
        {
            // Task actions need a selected task, while the circle-level actions below need a
            // selected circle.
            if (ProjectViewModel != null && ProjectViewModel.SelectedProjectItem != null)
                ProjectViewModel.OpenProject();
        }

        private async void finishTask_Click(object sender, RoutedEventArgs e)
        {
            if (ProjectViewModel != null && ProjectViewModel.SelectedProjectItem != null)
                await ProjectViewModel.FinishProject();
        }

        private void queryFeedback_Click(object sender, RoutedEventArgs e)
        {
            // The month is read from the text box as typed, only trimmed.
            if (ProjectViewModel != null && ProjectViewModel.SelectedItem != null)
                ProjectViewModel.LoadMonthFeedBackByMonth(feedbackMonth.Text.Trim());
        }

        private void saveContactNo_Click(object sender, RoutedEventArgs e)
        {
            if (ProjectViewModel != null && ProjectViewModel.SelectedItem != null)
                ProjectViewModel.SaveProjectContactNo(contactNo.Text.Trim());
        }

        private void marketAudit_Click(object sender, RoutedEventArgs e)
        {
            if (ProjectViewModel != null && ProjectViewModel.SelectedItem != null)
                ProjectViewModel.GetMarketAudit();
        }

        private void incomeConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (ProjectViewModel != null && ProjectViewModel.SelectedItem != null)
                ProjectViewModel.GetIncomeConfim();
        }

        private void requirementList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null item clears the view model's record, and createProject_Click then asks the
            // user to pick one.
            if (RequirementViewModel != null)
                RequirementViewModel.SelectedRecord = requirementList.SelectedItem as RequirmentCircleRecord;
        }

        /// <summary>
        /// 由选中的需求单创建项目圈
        /// </summary>
        private void createProject_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = RequirementViewModel;
            if (viewModel == null || viewModel.SelectedItem == null)
                return;
            // With no circle selected the method returns silently, and with no requirement record
            // it shows a prompt.
            if (viewModel.SelectedRecord == null)
            {
                MyMessageBox.Show("请先选择需求单");
                return;
            }
            // The dialog shares this view model as its DataContext and is modal to the main
            // window.
            new CreateProject
            {
                DataContext = viewModel,
                Owner = Global.MainWindow,
                IsCreateTask = false
            }.ShowDialog();
        }
    }
}
