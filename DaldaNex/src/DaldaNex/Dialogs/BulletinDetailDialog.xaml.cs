/*
 * A bulletin detail window that shows attachment icons in a container that always holds five
 * entries. The constructor fills the container with five placeholder frames, wires load and unload
 * handlers, and closes the window whenever the login page raises CloseEvent. Once loaded, it
 * listens for ViewModelChanged on a FirstPageViewModel DataContext and then redraws from
 * DownloadedFiles. In preview mode it instead shows the local paths in AttachedFiles. Both display
 * methods insert each attachment at the front and drop the last child, so real attachments push
 * the placeholders out from the end.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DaldaNex.Helper;
using DaldaNex.Controls;
using DaldaNex.BaseClass;

namespace DaldaNex.Dialogs
{
    /// <summary>
    /// Interaction logic for BulletinDetailDialog.xaml
    /// </summary>
    public partial class BulletinDetailDialog : Window
    {
        public BulletinDetailDialog()
        {
            this.InitializeComponent();

            // This must run after InitializeComponent, because attchedFilesContainer is created by
            // the XAML load.
            this.CreateDemoIcons();
            
            this.Loaded += Self_Loaded;
            this.Unloaded += Self_Unloaded;
            Global.LoginPage.CloseEvent += LoginPage_CloseEvent;
            // Removing the handler on Closed stops the long-lived login page from keeping this
            // closed window reachable and calling Close on it again.
            this.Closed += (s, args) => Global.LoginPage.CloseEvent -= LoginPage_CloseEvent;
        }

        void LoginPage_CloseEvent()
        {
            this.Close();
        }

        

        private void Self_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching here pairs with the subscription in Self_Loaded, so a reload does not
            // stack a second handler.
            if (this.ViewModel != null)
            {
                this.ViewModel.ViewModelChanged -= ViewModel_ViewModelChanged;
            }
        }

        /// <summary>
        /// 当前页面绑定的viewmodel
        /// </summary>
        private DaldaNex.ViewModels.FirstPageViewModel ViewModel
        {
            get
            {
                return this.DataContext as DaldaNex.ViewModels.FirstPageViewModel;
            }
        }

        private void Self_Loaded(object sender, RoutedEventArgs e)
        {
            //自身被加载后，注册viewmodel变化的事件
            if (this.ViewModel != null)
            {
                // If DataContext is not a FirstPageViewModel, nothing is wired and no attachments
                // are ever shown.
                this.ViewModel.ViewModelChanged += ViewModel_ViewModelChanged;

                //如果是预览模式，直接加载本地的附件文件
                if (this.ViewModel.BulletinDetailData.IsPreview)
                {
                    PreviewAttachedFiles(this.ViewModel.BulletinDetailData.AttachedFiles);
                }
            }
        }

        /// <summary>
        /// viewmodel改变后，显示附件
        /// </summary>
        void ViewModel_ViewModelChanged(object sender, EventArgs e)
        {
            ShowAttachedFiles(ViewModel.BulletinDetailData.DownloadedFiles);
        }


        /// <summary>
        /// 标题栏按下移动窗体
        /// </summary>
        void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove is only valid while the left button is down, so plain mouse movement is
            // ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }


        /// <summary>
        /// 点击关闭按钮
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CloseBtn_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// 显示附件列表文件
        /// </summary>
        /// <param name="filePaths">文件路径列表</param>
        private void ShowAttachedFiles(Dictionary<string, string> filePaths)
        {
            // A null dictionary leaves the container as it is. An empty one clears it and leaves
            // only the five placeholders.
            if (filePaths == null)
            {
                return;
            }
            this.attchedFilesContainer.Children.Clear();
            // Placeholders are rebuilt after clearing, so the remove-last and insert-first steps
            // below always have five children to work on.
            this.CreateDemoIcons();
            foreach (var type in filePaths.Keys)
            {
                //文件路径信息格式：原始文件路径|下载后存储的本地路径
                string localpath = filePaths[type];
                // Entries with an empty local path are skipped and do not replace a placeholder.
                if (!string.IsNullOrEmpty(localpath))
                {
                    string thumbnailfile = string.Empty;
                    string fileType = FilesHelper.GetFileType(localpath);
                    // The image test and the thumbnail both use the dictionary key. Only when that
                    // key is empty is a thumbnail generated from the local file.
                    if (FilesHelper.IsImage(type))
                    {
                        thumbnailfile = type;
                        if (string.IsNullOrEmpty(thumbnailfile))
                        {
                            thumbnailfile = FilesHelper.Instance.GetAttachedThumbnail(localpath, fileType);
                        }
                    }
                    else
                    {

                        thumbnailfile = localpath;
                    }
                    var ywQuestionAttachmen = new List<YwQuestionAttachment>();
                    ywQuestionAttachmen.Add(new YwQuestionAttachment { type = fileType, value = localpath, ThumbnailPath = thumbnailfile });
                    AttacheFileControl attacheFileControl = new AttacheFileControl();
                    attacheFileControl.Attachments = ywQuestionAttachmen;
                    // The count stays at five. After five attachments the children are A5 through
                    // A1, and a sixth attachment drops A1 and puts A6 first. As a result, only the
                    // last five are shown, newest first.
                    int count = this.attchedFilesContainer.Children.Count;
                    if (count > 0)
                    {
                        this.attchedFilesContainer.Children.RemoveAt(count - 1);
                    }
                    this.attchedFilesContainer.Children.Insert(0, attacheFileControl);
                }
            }
        }


        /// <summary>
        /// 预览模式下，显示附件内容
        /// </summary>
        private void PreviewAttachedFiles(string files)
        {
            if (string.IsNullOrEmpty(files))
            {
                return;
            }
            // Paths are joined with "|| " by the publish dialog, so each piece is trimmed; empty
            // pieces, such as from a trailing separator, are skipped.
            string[] words = files.Split(new string[] { "||" }, StringSplitOptions.None);

            foreach (string word in words)
            {
                // Trimming drops the spaces around each piece. For example, "a.jpg|| b.png||"
                // yields "a.jpg", "b.png" and an empty piece that is skipped.
                string s = word.Trim();
                if (string.IsNullOrEmpty(s))
                {
                    continue;
                }
                string fileType = FilesHelper.GetFileType(s);
                string thumbnail = FilesHelper.Instance.GetAttachedThumbnail(s, fileType);
                // A file with no thumbnail is left out and keeps its placeholder.
                if (!string.IsNullOrEmpty(thumbnail))
                {
                    var ywAttachments = new List<YwQuestionAttachment>();
                    ywAttachments.Add(new YwQuestionAttachment { type = fileType, value = s, ThumbnailPath = thumbnail });
                    AttacheFileControl attacheFileControl = new AttacheFileControl();
                    attacheFileControl.Attachments = ywAttachments;
                    // This uses the same keep-five rule as ShowAttachedFiles. There is no clear
                    // first, so the preview replaces the constructor's placeholders.
                    int count = this.attchedFilesContainer.Children.Count;
                    if (count > 0)
                    {
                        this.attchedFilesContainer.Children.RemoveAt(count - 1);
                    }
                    this.attchedFilesContainer.Children.Insert(0, attacheFileControl);
                }
            }
        }

        /// <summary>
        /// Adds five 40 by 40 picture-frame images at positions 0 to 4. Every caller invokes it on
        /// an empty container, so they appear in order.
        /// </summary>
        private void CreateDemoIcons()
        {
            for (int i = 0; i < 5; i++)
			{
                System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                image.Margin = new Thickness(10, 0, 0, 0);
                image.Stretch = Stretch.Fill;
                image.Width = 40;
                image.Height = 40;
                image.HorizontalAlignment = HorizontalAlignment.Center;
                image.VerticalAlignment = VerticalAlignment.Center;
                image.Source = new BitmapImage(new System.Uri("pack://application:,,,/DaldaNex;Component/Photo/NewPic/Picture-frame.png"));

                this.attchedFilesContainer.Children.Insert(i, image);
			}
        }
    }
}
