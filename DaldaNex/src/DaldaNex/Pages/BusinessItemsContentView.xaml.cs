/*
 * Shows the business item selected in the list, bound to the shared BusinessContentViewModel.Call.
 * Most buttons forward straight to that view model. The constructor subscribes to the view model's
 * PropertyChanged and reacts to four notification names. They scroll the chat, clear the input,
 * rebuild the detail for the selected item, or clear the page. On selection the detail is also
 * copied into AskBusinessViewModel.Call, which is the context the edit window fills its form from.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DaldaNex.Controls;
using DaldaNex.Dialogs;
using DaldaNex.ViewModels;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 商机单内容：详情、群组聊天、成员，以及转派、申请办结、退单、编辑、结案
    /// </summary>
    public partial class BusinessItemsContentView : Page
    {
        public BusinessItemsContentView()
        {
            this.InitializeComponent();
            // Every instance of this page binds to the same singleton, so all state shown here
            // lives in the view model.
            this.DataContext = BusinessContentViewModel.Call;
            BusinessContentViewModel.Call.PropertyChanged += ViewModel_PropertyChanged;
            // WPF can raise Loaded again when the page is shown again, and each time the view
            // model is told the content view loaded.
            this.Loaded += (s, e) => BusinessContentViewModel.Call.OnContentViewLoaded();
        }

        /// <summary>
        /// 视图模型在后台线程上通知，界面的改动放到界面线程
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The names below are plain strings that must match what the view model raises; any
            // other property name is ignored. BeginInvoke queues the work and returns without
            // waiting.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (e.PropertyName)
                {
                    case "ScrollToEnd":
                        // An empty list has no last item, so the scroll is skipped rather than
                        // indexing Items[-1].
                        if (this.contentList.Items.Count > 0)
                            this.contentList.ScrollIntoView(this.contentList.Items[this.contentList.Items.Count - 1]);
                        break;
                    case "CleanMessageRichTextBox":
                        this.input.Clear();
                        break;
                    case "SelectedItem":
                        // 详情控件在 Loaded 时按详情决定显示哪些字段，所以每个商机单重新创建
                        var detail = BusinessContentViewModel.Call.SelectedItem;
                        // Kept in step with the content view model, including null when the
                        // selection is cleared.
                        AskBusinessViewModel.Call.BusinessDetail = detail;
                        this.detailHost.Content = detail == null ? null : new BusDetailControl() { DataContext = detail };
                        break;
                    // Clears the input and the detail; the chat list is left to the view model's
                    // bindings.
                    case "ClearPageInfo":
                        this.input.Clear();
                        this.detailHost.Content = null;
                        break;
                }
            }));
        }

        private void dispatheBtn_Click(object sender, RoutedEventArgs e)
        {
            BusinessContentViewModel.Call.BusinessDispathe();
        }

        private void handleOverBtn_Click(object sender, RoutedEventArgs e)
        {
            BusinessContentViewModel.Call.BusinessBanjie();
        }

        private void returnBtn_Click(object sender, RoutedEventArgs e)
        {
            BusinessContentViewModel.Call.BusinessReturn();
        }

        private void finishBtn_Click(object sender, RoutedEventArgs e)
        {
            BusinessContentViewModel.Call.BusinessFinish();
        }

        /// <summary>
        /// 编辑窗口按 AskBusinessViewModel.Call.SelectedItem 填表并由它提交
        /// </summary>
        private void editBtn_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, no edit window opens.
            if (BusinessContentViewModel.Call.SelectedItem == null)
                return;
            AskBusinessViewModel.Call.SelectedItem = BusinessContentViewModel.Call.SelectedItem;
            (new SimpleMentionBusinessWindow() { CurrentOpType = "1", DataContext = AskBusinessViewModel.Call }).ShowDialog();
        }

        private void loadMoreBtn_Click(object sender, RoutedEventArgs e)
        {
            BusinessContentViewModel.Call.LoadMoreChatMsg();
        }

        private void send_Click(object sender, RoutedEventArgs e)
        {
            // Whitespace-only input is not sent and the box is not cleared.
            if (string.IsNullOrWhiteSpace(this.input.Text))
                return;
            BusinessContentViewModel.Call.SendRichText(this.input.Text);
            // Cleared after the view model has taken the text.
            this.input.Clear();
        }

        private void expression_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var box = (ComboBox)sender;
            var expression = box.SelectedItem as ExpressionDetail;
            if (expression == null)
                return;
            // Resetting the selection lets the same expression be picked twice in a row. Setting
            // it to null raises this handler again, which then returns at the null check above.
            box.SelectedItem = null;
            BusinessContentViewModel.Call.InsertExpression(expression.Name, expression.Desc);
        }

        private void picBtn_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "图片|*.jpg;*.jpeg;*.png;*.bmp;*.gif";
            if (dialog.ShowDialog() == true)
                BusinessContentViewModel.Call.SendImg(dialog.FileName);
        }

        private void fileBtn_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            if (dialog.ShowDialog() == true)
                BusinessContentViewModel.Call.SendFile(dialog.FileName);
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
            box.SelectedItem = null;
            // Appended to whatever is already typed, not replacing it.
            this.input.Text += standard.AfficheContent;
        }

        /// <summary>
        /// 输入框的内容作为通知留在群聊里，并发给成员列表中选中的人员
        /// </summary>
        private async void smsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.input.Text))
                return;
            // Collects the Mobile of each checked member. For example, three members with two
            // checked gives a two-item list.
            var sendee = BusinessContentViewModel.Call.QuestionMemberList.Where(it => it.QuestionChecked).Select(it => it.Mobile).ToList();
            if (sendee.Count == 0)
            {
                MyMessageBox.Show("请先选择成员");
                return;
            }
            // The input text is used for both message arguments. The box is cleared only after the
            // send has completed.
            await BusinessContentViewModel.Call.SendSystemMessage(this.input.Text, this.input.Text, sendee);
            this.input.Clear();
        }
    }
}
