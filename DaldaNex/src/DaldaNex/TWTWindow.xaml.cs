using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DaldaNex.Helper;
using DaldaNex.ViewModels;

namespace DaldaNex
{
    /// <summary>
    /// 提问：标题、文字、图片附件、是否加急，提交后生成问题单
    /// </summary>
    public partial class TWTWindow : Window
    {
        public TWTWindow(string text, string tip)
        {
            InitializeComponent();
            contentText.Text = text;
            tipText.Text = tip;
        }

        private void AddPicture_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "图片|*.jpg;*.jpeg;*.png;*.bmp";
            dialog.Multiselect = true;
            if (dialog.ShowDialog() == true)
            {
                foreach (string file in dialog.FileNames)
                {
                    // Items hold plain path strings, which the Cast<string> in Submit_Click
                    // depends on. Picking the same file again adds it twice.
                    fileList.Items.Add(file);
                }
            }
        }

        private void fileList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (fileList.SelectedItem != null)
            {
                fileList.Items.Remove(fileList.SelectedItem);
            }
        }

        private async void Submit_Click(object sender, RoutedEventArgs e)
        {
            string title = titleText.Text.Trim();
            string content = contentText.Text.Trim();
            // Text made only of spaces is rejected too, because of the Trim above.
            if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(content))
            {
                MyMessageBox.Show("请填写问题的标题和内容！", "", "");
                return;
            }
            // Disabled while the request is awaited so a second click cannot submit twice. It is
            // re-enabled before the result is checked, so the user can retry after a failure.
            submitBtn.IsEnabled = false;
            List<string> files = fileList.Items.Cast<string>().ToList();
            ReturnMCR result = await Global.HttpClient.CreateQuestionSheet(ConfigManager.CurrentUserName, title, content,
                urgentCheck.IsChecked == true ? "Y" : "N", files);
            submitBtn.IsEnabled = true;
            if (!result.IsSuccess)
            {
                MyMessageBox.Show(result.Desc, "", "");
                return;
            }
            MyMessageBox.Show("问题已提交", "", "");
            // Refreshes the unfinished list so the new question appears there.
            AskQuestionUnFinishedViewModel.Call.RefreshItems();
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
