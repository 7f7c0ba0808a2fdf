/*
 * When the window loads, builds a rating list from the view model's question members, leaving out
 * the current user, each starting at level "5" with an empty score. OK passes the edited list, "1"
 * or "0" for success, and the trimmed reason to ApplyFinished for the selected project.
 * DataContext must be set before Loaded, or the list stays empty.
 */
using System.Linq;
using System.Windows;
using DaldaNex.DataModel;
using DaldaNex.Helper;
using DaldaNex.ViewModels;

namespace DaldaNex.Dialogs
{
    /// <summary>
    /// 项目经理申请办结：给项目圈成员评等级和得分，选择项目成功或失败并说明；DataContext 为 CircleProjectsViewModel
    /// </summary>
    public partial class ProjectEvaluation : Window
    {
        public ProjectEvaluation()
        {
            InitializeComponent();
            this.Loaded += Self_Loaded;
        }

        private CircleProjectsViewModel ViewModel
        {
            get { return DataContext as CircleProjectsViewModel; }
        }

        private void Self_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            members.ItemsSource = ViewModel.QuestionMemberList
                .Where(it => it.Mobile != ConfigManager.CurrentUserName)
                .Select(it => new TaskEvaluate() { Name = it.Name, Mobile = it.Mobile, EvaluateLevel = "5", Score = "" })
                .ToList();
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null && ViewModel.SelectedItem != null)
            {
                var list = members.ItemsSource as System.Collections.Generic.List<TaskEvaluate>;
                ViewModel.ApplyFinished(ViewModel.SelectedItem, list, success.IsChecked == true ? "1" : "0", reason.Text.Trim());
            }
            // The window closes even when nothing was submitted, so a missing view model or
            // selection closes without any message.
            Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
