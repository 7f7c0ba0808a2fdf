/*
 * Composes a new bulletin or edits an existing one, using the FirstPageViewModel found in
 * DataContext through the ViewModel property. On load, IsEditContent chooses the mode: edit mode
 * fills the inputs and attachment slots from BulletinDetailData, and publish mode resets the view
 * model's publish state. Attachments live as children of attchedFilesContainer. Five placeholder
 * images are inserted at the front; each becomes an AttacheFileControl thumbnail when a file is
 * picked and turns back into a placeholder when that thumbnail is deleted. GetAttachedFiles reads
 * those children to build the file string passed to PublishBulletin or PreviewBulletin. Hint
 * elements (inputTitleD, inputContentD) swap places with the real text boxes as they are clicked
 * or lose focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using DaldaNex.ViewModels;

namespace DaldaNex.Dialogs
{
    /// <summary>
    /// BulletinPublishDialog.xaml 的交互逻辑
    /// </summary>
    public partial class BulletinPublishDialog : Window
    {
        /// <summary>
        /// 是否是修改模式
        /// </summary>
        public bool IsEditContent { get; set; }
        /// <summary>
        /// Folder of the most recently accepted file. It stays empty until the first pick, so the
        /// file dialog first opens in the common pictures folder and afterwards reopens where the
        /// user last chose a file.
        /// </summary>
        private string lastOpenPath = string.Empty;

        public BulletinPublishDialog()
        {
            InitializeComponent();
            // Placeholders are created before the window loads, so that the edit-mode branch of
            // the Loaded handler can replace them with existing attachments.
            CreateDemoIcons();
            this.Unloaded += new RoutedEventHandler(BulletinPublishDialog_Unloaded);

            this.Loaded += new RoutedEventHandler(BulletinPublishDialog_Loaded);
            //LOGIN页面关闭事件
            Global.LoginPage.CloseEvent += new CloseEventHandler(LoginPage_CloseEvent);
            // A new delegate for the same instance method compares equal to the subscribed one, so
            // this really removes the handler. Without it, the login page's event would keep the
            // closed window reachable.
            this.Closed += (s, args) => Global.LoginPage.CloseEvent -= new CloseEventHandler(LoginPage_CloseEvent);
        }

        void BulletinPublishDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // IsEditContent has to be set before the window loads, because this check runs only
            // once, on load. Edit mode shows the real text boxes instead of the hint elements and
            // copies the title, content, importance and attachments.
            if (IsEditContent)// 修改模式
            {
                inputContentD.Visibility = System.Windows.Visibility.Collapsed;
                inputContent.Visibility = System.Windows.Visibility.Visible;
                inputTitleD.Visibility = System.Windows.Visibility.Collapsed;
                inputTitle.Visibility = System.Windows.Visibility.Visible;
                var data = ViewModel.BulletinDetailData;

                // A BulletinType of "1" sets the important flag; any other value clears it.
                if (data != null && data.BulletinType.Equals("1"))
                {
                    ViewModel.IsImportantBulletinSelected = true;
                }
                else
                {
                    ViewModel.IsImportantBulletinSelected = false;
                }

                inputTitle.Text = data.Title;
                inputContent.Text = data.Content;
                // The dictionary keys are used as the file paths for the thumbnails.
                ShowAttachedFiles(ViewModel.BulletinDetailData.DownloadedFiles);
            }
            else if (ViewModel != null)// 发布模式
            {
                // Publish mode starts from a cleared publish state in the view model.
                ViewModel.ResetPublishBulletin();
            }
        }

        void LoginPage_CloseEvent()
        {
            this.Close();
        }

        void BulletinPublishDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            // 释放资源
            if (ViewModel != null)
            {
                // Cleanup is handed to the view model on every unload, whether or not a publish
                // succeeded.
                ViewModel.CancelPublish();
            }
        }

        private FirstPageViewModel ViewModel
        {
            get
            {
                // Returns null when no DataContext is set or it is another type, which is why most
                // handlers check it first.
                return this.DataContext as FirstPageViewModel;
            }
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void PublishBtn_Click(object sender, RoutedEventArgs e)
        {
            // Validation runs before the attachment string is built, so an empty title or empty
            // content stops here with a prompt.
            if (ViewModel != null && CheckDataValid())
            {
                string attchedFiles = GetAttachedFiles();
                if (ViewModel.PublishBulletin(inputTitle.Text, inputContent.Text, attchedFiles, IsEditContent))
                {
                    // The window stays open when PublishBulletin returns false.
                    Close();
                }
            }
        }

        private void PreviewBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null && CheckDataValid())
            {
                string attchedFiles = GetAttachedFiles();
                ViewModel.PreviewBulletin(inputTitle.Text, inputContent.Text, attchedFiles);
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CloseBtn_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SelectRange_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var dialog = new BulletinPublishObjectDialog();
            // Blocks until the recipient dialog closes; no DataContext or Owner is assigned to it
            // here.
            dialog.ShowDialog();
        }

        #region "附件处理相关"

        private void CreateDemoIcons()
        {
            // Gives five attachment slots, at container positions 0 to 4.
            for (int i = 0; i < 5; ++i)
            {
                var image = CreateDefaultIcon();
                this.attchedFilesContainer.Children.Insert(i, image);
            }
        }

        private Image CreateDefaultIcon()
        {
            var image = new Image();
            image.Margin = new Thickness(10, 0, 0, 0);
            image.Stretch = Stretch.Fill;
            image.Width = 40;
            image.Height = 40;
            image.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            image.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            image.Source = new BitmapImage(new Uri("pack://application:,,,/DaldaNex;Component/Photo/NewPic/Picture-frame.png"));
            // Clicking a placeholder opens the file picker, and the clicked image arrives as
            // sender, so its position is reused for the thumbnail.
            image.MouseLeftButtonUp += new MouseButtonEventHandler(AttachFile_MouseLeftButtonUp);
            image.Cursor = System.Windows.Input.Cursors.Hand;
            return image;
        }

        private void AttachFile_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var dialog = new System.Windows.Forms.OpenFileDialog();
            if (string.IsNullOrEmpty(this.lastOpenPath))
            {
                dialog.InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonPictures);
            }
            else
            {
                dialog.InitialDirectory = this.lastOpenPath;
            }
            dialog.RestoreDirectory = false;
            dialog.Title = "选择文件";
            dialog.Filter = "所有文件|*.*";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var fileName = dialog.FileName;
                if (string.IsNullOrEmpty(fileName))
                {
                    MessageBox.Show("请选择要上传送的文件。");
                    return;
                }
                var fileSize = Helper.FilesHelper.GetFileSize(fileName);
                // The limit applies only when GetFileSize reports a Unit of 2 or more; then a Size
                // above 10 is rejected. For example, Unit 2 with Size 12 shows the message, Unit 2
                // with Size 8 passes, and a smaller Unit passes whatever its Size.
                if (fileSize.Unit >= 2)
                {
                    if (fileSize.Size > 10)
                    {
                        MessageBox.Show("上传送的文件不能超过10M。");
                        return;
                    }
                }
                // The folder is remembered only after the file passes the size check.
                this.lastOpenPath = System.IO.Path.GetDirectoryName(fileName);
                ShowFileThumbnail(fileName, sender);
            }
        }

        private void ShowAttachedFiles(Dictionary<string, string> filePaths)
        {
            if (filePaths == null)
            {
                return;
            }
            foreach (var filepath in filePaths.Keys)
            {
                // Thumbnails are AttacheFileControl rather than Image, so each pass of the loop
                // takes the next remaining placeholder.
                var emptySlot = this.attchedFilesContainer.Children.OfType<Image>().FirstOrDefault();
                // With no placeholder left, the window itself is passed. ShowFileThumbnail gets
                // index -1 for it and replaces whatever sits at position 0, so a sixth file takes
                // the first slot.
                ShowFileThumbnail(filepath, emptySlot != null ? (object)emptySlot : this);
            }
        }

        private void ShowFileThumbnail(string fileName, object sender)
        {
            var fileType = Helper.FilesHelper.GetFileType(fileName);
            string filethumbnailpath = Helper.FilesHelper.Instance.GetAttachedThumbnail(fileName, fileType);

            // The control takes a list but gets one attachment; GetAttachedFiles reads element 0
            // back.
            List<BaseClass.YwQuestionAttachment> attachments = new List<BaseClass.YwQuestionAttachment>();
            attachments.Add(new BaseClass.YwQuestionAttachment()
            {
                type = fileType,
                value = fileName,
                ThumbnailPath = filethumbnailpath
            });
            var thumbnailControl = new Controls.AttacheFileControl();
            thumbnailControl.Attachments = attachments;
            thumbnailControl.CanDelete = true;
            // IndexOf returns -1 when sender is not an Image in the container, because the cast
            // then yields null.
            int index = this.attchedFilesContainer.Children.IndexOf(sender as Image);
            thumbnailControl.FileDeleted += OnFileDeleted;

            // Removing and inserting at the same index swaps the placeholder for the thumbnail and
            // keeps the slot order.
            this.attchedFilesContainer.Children.RemoveAt(index > -1 ? index : 0);
            this.attchedFilesContainer.Children.Insert(index > -1 ? index : 0, thumbnailControl);
        }

        void OnFileDeleted(object sender, EventArgs e)
        {
            var attachments = sender as Controls.AttacheFileControl;
            if (attachments != null && this.attchedFilesContainer != null)
            {
                // Unsubscribing before the control is removed leaves the window holding no handler
                // on a detached control.
                attachments.FileDeleted -= OnFileDeleted;
                var index = this.attchedFilesContainer.Children.IndexOf(attachments);
                if (index >= 0)
                {
                    Image icon = CreateDefaultIcon();
                    // Tag records the slot position; nothing in this file reads it.
                    icon.Tag = index;
                    this.attchedFilesContainer.Children.RemoveAt(index);
                    this.attchedFilesContainer.Children.Insert(index, icon);
                }
            }
        }

        private string GetAttachedFiles()
        {
            if (attchedFilesContainer.Children == null)
            {
                return string.Empty;
            }

            string files = string.Empty;
            // Walks the slots in display order and joins the first attachment path of each
            // thumbnail with "|| ". For example, C:\a.png and C:\b.doc give "C:\a.png|| C:\b.doc".
            // Placeholders are skipped, and with no thumbnails the result is empty.
            foreach (var item in attchedFilesContainer.Children)
            {
                var attachItem = item as Controls.AttacheFileControl;
                if (attachItem != null && attachItem.Attachments != null)
                {
                    var attachmentInner = attachItem.Attachments[0];
                    if (!string.IsNullOrEmpty(attachmentInner.value))
                    {
                        var filePath = attachmentInner.value;
                        if (!string.IsNullOrEmpty(files))
                        {
                            files += "|| ";
                        }
                        files += filePath;
                    }
                }
            }
            return files;
        }

        #endregion

        /// <summary>
        /// 数据校验
        /// </summary>
        private bool CheckDataValid()
        {
            // Only emptiness is checked here; content length is warned about on focus loss but not
            // enforced.
            if (string.IsNullOrEmpty(this.inputTitle.Text))
            {
                MyMessageBox.Show("请输入公告标题", "", "");
                return false;
            }
            if (string.IsNullOrEmpty(this.inputContent.Text))
            {
                MyMessageBox.Show("请输入公告内容", "", "");
                return false;
            }
            return true;
        }

        #region 输入提示

        private void inputTitle_LostFocus(object sender, RoutedEventArgs e)
        {
            // An emptied title hands its place back to the hint element.
            if (string.IsNullOrEmpty(this.inputTitle.Text))
            {
                inputTitle.Visibility = Visibility.Collapsed;
                inputTitleD.Visibility = Visibility.Visible;
            }
        }

        private void inputTitleD_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            inputTitleD.Visibility = Visibility.Collapsed;
            // Focus is queued on the dispatcher, so it is applied after this input event finishes
            // and once the box has been made visible.
            this.inputTitle.Visibility = Visibility.Visible;
            // 光标获取焦点
            this.Dispatcher.BeginInvoke(new Action(() => { this.inputTitle.Focus(); }));
        }

        private void inputContent_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.inputContent.Text))
            {
                inputContent.Visibility = System.Windows.Visibility.Collapsed;
                inputContentD.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // Over 1000 characters only produces a warning; the text is kept and
                // CheckDataValid still passes it.
                if (this.inputContent.Text.Length > 1000)
                {
                    MyMessageBox.Show("公告字数只支持1000字以内，请重新编辑您的公告，谢谢！", "发布公告", "");
                }
            }
        }

        private void inputContentD_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            inputContentD.Visibility = System.Windows.Visibility.Collapsed;
            this.inputContent.Visibility = System.Windows.Visibility.Visible;
            // 光标获取焦点
            this.Dispatcher.BeginInvoke(new Action(() => { this.inputContent.Focus(); }));
        }

        private void inputTitleD_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            // The mouse handler ignores its arguments, so a key press on the hint element reveals
            // and focuses the real box the same way a click does.
            inputTitleD_PreviewMouseLeftButtonDown(null, null);
        }

        private void inputContentD_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            inputContentD_PreviewMouseLeftButtonDown(null, null);
        }
        #endregion
    }
}
