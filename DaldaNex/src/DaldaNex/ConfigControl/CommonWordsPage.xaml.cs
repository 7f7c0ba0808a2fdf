/*
 * Manages the user's closing phrases. The list is fetched on page load, selecting a phrase copies
 * its text into the edit box, and the add, modify and delete buttons check their input and pass an
 * operation code to Save. Save sends the change synchronously on the UI thread and, on success,
 * reloads the list from the server.
 */
using System.Windows;
using System.Windows.Controls;
using DaldaNex.Helper;
using static DaldaNex.MyHttpClient;

namespace DaldaNex.ConfigControl
{
    /// <summary>
    /// 常用语设置：列出、添加、修改、删除办结常用语
    /// </summary>
    public partial class CommonWordsPage : Page
    {
        // ope_type of SaveNewCommonWords
        private const string AddType = "1";
        private const string ModifyType = "2";
        private const string DeleteType = "3";

        public CommonWordsPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded_1(object sender, RoutedEventArgs e)
        {
            LoadCommonWords();
        }

        private void LoadCommonWords()
        {
            // Reloading replaces the items, which drops the selection, and then the edit box is
            // cleared.
            wordsList.ItemsSource = Global.HttpClient.GetBanjieCommonWords(ConfigManager.CurrentUserName);
            wordText.Text = string.Empty;
        }

        private void wordsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CommonWords word = wordsList.SelectedItem as CommonWords;
            if (word != null)
            {
                wordText.Text = word.Content;
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(wordText.Text.Trim()))
            {
                MyMessageBox.Show("常用语不能为空，请重新输入！", "", "");
                return;
            }
            // A new phrase has no id yet, so an empty one is sent.
            Save(AddType, string.Empty, wordText.Text.Trim());
        }

        private void btnModify_Click(object sender, RoutedEventArgs e)
        {
            CommonWords word = wordsList.SelectedItem as CommonWords;
            if (word == null)
            {
                MyMessageBox.Show("请选择要修改的常用语。", "", "");
                return;
            }
            if (string.IsNullOrEmpty(wordText.Text.Trim()))
            {
                MyMessageBox.Show("常用语不能为空，请重新输入！", "", "");
                return;
            }
            // Sends the selected phrase's id with the edited text.
            Save(ModifyType, word.ID, wordText.Text.Trim());
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            CommonWords word = wordsList.SelectedItem as CommonWords;
            if (word == null)
            {
                MyMessageBox.Show("请选择要删除的常用语。", "", "");
                return;
            }
            // Delete sends the stored text of the phrase, not what is in the edit box.
            Save(DeleteType, word.ID, word.Content);
        }

        /// <summary>
        /// Sends the change and reloads the list from the server when it succeeds.
        /// </summary>
        private void Save(string optype, string phraseId, string content)
        {
            YwHttpRequestResult result = Global.HttpClient.SaveNewCommonWords(ConfigManager.CurrentUserName, optype, phraseId, content);
            // Only status 0 counts as success. A null result or any other status shows the error
            // and leaves the list and the text as they were.
            if (result != null && result.status == 0)
            {
                LoadCommonWords();
            }
            else
            {
                MyMessageBox.Show("常用语保存失败，请联系系统管理员。", "", "");
            }
        }
    }
}
