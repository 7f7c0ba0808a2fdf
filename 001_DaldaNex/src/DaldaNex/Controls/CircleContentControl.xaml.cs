using System;
using System.ComponentModel;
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
            CircleProjectsViewModel.Call.PropertyChanged += ViewModel_PropertyChanged;
            CircleRequirementsViewModel.Call.PropertyChanged += ViewModel_PropertyChanged;
        }

        private CircleProjectsViewModel ProjectViewModel
        {
            get { return DataContext as CircleProjectsViewModel; }
        }

        private CircleRequirementsViewModel RequirementViewModel
        {
            get { return DataContext as CircleRequirementsViewModel; }
        }

        /// <summary>
        /// 显示项目圈
        /// </summary>
        public void ShowProjectCircle(ProjectCircleInfo item)
        {
            var viewModel = CircleProjectsViewModel.Call;
            if (!viewModel.OnSelectionChanged(item))
            {
                LoadingWindViewModel.Call.CloseLoading();
                return;
            }
            SetMode(viewModel, true);
            projectDetail.InitControl(item.CircleId);
            Task.Factory.StartNew(() =>
            {
                viewModel.LoadMembers(item.CircleId, "2");
                LoadingWindViewModel.Call.CloseLoading();
            });
            viewModel.OnTabSelectionChanged(TabOf(tabs.SelectedItem as TabItem));
        }

        /// <summary>
        /// 显示需求圈
        /// </summary>
        public void ShowRequirementCircle(CircleInfo item)
        {
            var viewModel = CircleRequirementsViewModel.Call;
            SetMode(viewModel, false);
            viewModel.OnSelectionChanged(item);
        }

        private bool isSwitching;

        private void SetMode(CircleViewModelBase viewModel, bool isProject)
        {
            isSwitching = true;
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

        private static TabType TabOf(TabItem tab)
        {
            if (tab == null || !(tab.Tag is string))
                return TabType.Chat;
            return (TabType)Enum.Parse(typeof(TabType), (string)tab.Tag);
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender != DataContext || !IsVisible)
                return;
            if (e.PropertyName == "ScrollToEnd")
            {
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
                if (!string.IsNullOrEmpty(item.ProjectContactNo))
                {
                    ProjectViewModel.LoadMarketAuditInfo();
                    ProjectViewModel.LoadInComeConfirmInfo();
                }
                Task.Factory.StartNew(ProjectViewModel.GetProjectScore);
            }
            else if (e.PropertyName == "OpenLifeCircleTab")
            {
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
            var text = input.Text.Trim();
            if (string.IsNullOrEmpty(text))
                return;
            input.Text = string.Empty;
            if (ProjectViewModel != null)
                await ProjectViewModel.SendRichText(text);
            else if (RequirementViewModel != null)
                await RequirementViewModel.SendRichText(text);
        }

        private void taskList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var record = ((ListBox)sender).SelectedItem as ProjectCircleRecord;
            if (record == null || ProjectViewModel == null)
                return;
            ProjectViewModel.OnProjectItemSelectionChanged(record);
            taskDetail.InitControl(record.TaskId);
        }

        private void openTask_Click(object sender, RoutedEventArgs e)
        {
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
            if (viewModel.SelectedRecord == null)
            {
                MyMessageBox.Show("请先选择需求单");
                return;
            }
            new CreateProject
            {
                DataContext = viewModel,
                Owner = Global.MainWindow,
                IsCreateTask = false
            }.ShowDialog();
        }
    }
}
