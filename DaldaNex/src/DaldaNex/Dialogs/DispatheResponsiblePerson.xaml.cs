/*
 * A modal window that dispatches an item to a responsible manager with a reason text and up to
 * five image-slot attachments. The constructor copies the circle, question, manager and reason
 * values from the incoming DispatheManagerArgs; on load the manager name and reason are shown and
 * OK starts disabled. OK builds a fresh DispatheManagerArgs from the copied ids, the edited reason
 * and the joined attachment paths, and exposes it through the DispatheManagerArgs property;
 * cancel, the close image and the login page close event all leave that property null. The
 * attachment strip keeps five slots by swapping placeholder images and attachment controls at the
 * same index.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DaldaNex.BaseClass;
using DaldaNex.Controls;
using DaldaNex.Helper;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using Application = System.Windows.Application;
using TextBox = System.Windows.Controls.TextBox;
using Image = System.Windows.Controls.Image;
using Color = System.Windows.Media.Color;

namespace DaldaNex.Dialogs
{
    /// <summary>
    /// Interaction logic for DispatheResponsiblePerson.xaml
    /// </summary>
    public partial class DispatheResponsiblePerson : Window
    {
        private string circleid;
        private string questionid;
        private string reason;
        private string managername;
        private string managerphone;

        /// <summary>
        /// Result read through the public property after the window closes; null means the dialog
        /// was cancelled or closed by the login page.
        /// </summary>
        private DispatheManagerArgs dispatheManagerArgs;


        string lastOpenPath = string.Empty;

        public DispatheResponsiblePerson(DispatheManagerArgs drp)
        {
            InitializeComponent();
            CreateDemoIcons();
            this.Owner = Application.Current.MainWindow;
            circleid = drp.CircleId;
            questionid = drp.QuestionId;
            managername = drp.ManagerName;
            managerphone = drp.ManagerPhone;
            // The reason is kept here and written to the text box on load, not in the constructor.
            reason = drp.Reson;
            input.TextChanged += input_TextChanged;

            // Detached again in Self_Unloaded, so the global login event stops referring to this
            // window after it unloads.
            Global.LoginPage.CloseEvent += new CloseEventHandler(LoginPage_CloseEvent);

            this.Loaded += new RoutedEventHandler(Self_Loaded);
            this.Unloaded += new RoutedEventHandler(Self_Unloaded);
        }

        void Self_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LoginPage.CloseEvent -= new CloseEventHandler(LoginPage_CloseEvent);
            this.Loaded -= new RoutedEventHandler(Self_Loaded);
            this.Unloaded -= new RoutedEventHandler(Self_Unloaded);
        }

        void Self_Loaded(object sender, RoutedEventArgs e)
        {
            tbReciver.Text = managername;
            input.Text = reason;
            // Setting input.Text on the line above raises TextChanged, which enables OK; disabling
            // it afterwards keeps OK off until the user edits the reason.
            ok_btn.IsEnabled = false;
        }

        void LoginPage_CloseEvent()
        {
            cancel_Clicked(null);
        }

        /// <summary>
        /// Builds a new result object rather than editing the one passed in; the reason comes from
        /// the text box as typed, untrimmed.
        /// </summary>
        private void OK_Clicked(object sender)
        {
            string files = GetAttachedFiles();
            dispatheManagerArgs = new DispatheManagerArgs();
            dispatheManagerArgs.CircleId = circleid;
            dispatheManagerArgs.QuestionId = questionid;
            dispatheManagerArgs.ManagerName = managername;
            dispatheManagerArgs.ManagerPhone = managerphone;
            dispatheManagerArgs.Reson = input.Text;
            dispatheManagerArgs.Files = files;
            this.Close();
        }

        private void cancel_Clicked(object sender)
        {
            dispatheManagerArgs = null;
            this.Close();
        }

        private void Image_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            cancel_Clicked(null);
        }

        private void BackGround_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }

        private void ok_btn_Click(object sender, RoutedEventArgs e)
        {
            // The 500-character limit is measured on trimmed text; over the limit the warning is
            // shown and the window stays open, otherwise the warning is hidden before closing.
            if (this.input.Text.Trim().Length > 500)
            {
                this.WongMes.Visibility = Visibility.Visible;
            }
            else
            {
                this.WongMes.Visibility = Visibility.Hidden;
                OK_Clicked(null);
            }
        }

        private void cancel_btn_Click(object sender, RoutedEventArgs e)
        {
            cancel_Clicked(null);
        }

        private void input_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Guards the case where text changes before the ok_btn field is set.
            if (ok_btn == null)
            {
                return;
            }
            // Any character, whitespace or the placeholder included, enables OK, so the default
            // reason text can be submitted unchanged.
            ok_btn.IsEnabled = input.Text.Length > 0 ? true : false;
        }       

        private void input_GotFocus(object sender, RoutedEventArgs e)
        {
            // Placeholder behaviour: focus clears the default reason text and turns the text
            // black, and leaving the box blank restores the default text in gray.
            if (input.Text == UtilityHelper.GetDefaultDispatheManagerResaon())
            {
                input.Text = "";
                Color color = (Color)ColorConverter.ConvertFromString("Black");
                input.Foreground = new SolidColorBrush(color);
            }
        }

        private void input_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(input.Text.Trim()))
            {
                input.Text = UtilityHelper.GetDefaultDispatheManagerResaon();
                Color color = (Color)ColorConverter.ConvertFromString("Gray");
                input.Foreground = new SolidColorBrush(color);
            }
        }

        #region 显示批注附件

        /// <summary>
        /// 创建缺省图标
        /// </summary>
        private void CreateDemoIcons()
        {
            // Fills the attachment strip with five clickable picture-frame placeholders, one per
            // slot; ShowFileThumbnail and OnFileDeleted swap items at a fixed index, so the strip
            // always keeps five children.
            for (int i = 0; i < 5; i++)
            {
                Image img = new Image();
                img.Margin = new Thickness(10, 0, 0, 0);
                img.Stretch = System.Windows.Media.Stretch.Fill;
                img.Width = 40;
                img.Height = 40;
                img.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                img.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                img.Source = new BitmapImage(new Uri("pack://application:,,,/DaldaNex;Component/Photo/NewPic/Picture-frame.png"));
                img.MouseLeftButtonUp += AttachFile_MouseLeftButtonUp;
                img.Cursor = Cursors.Hand;
                attchedFilesContainer.Children.Insert(i, img);
            }
        }

        private void AttachFile_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// 显示文件缩略图
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="sender"></param>
        private void ShowFileThumbnail(string fileName, object sender)
        {
            // Replaces the clicked placeholder, passed as sender, with an attachment control
            // holding one attachment at the same index. If sender is not a child of the strip,
            // nothing is inserted and the delete handler is not attached.
            string fileType = DaldaNex.Helper.FilesHelper.GetFileType(fileName);
            string uploadpath = DaldaNex.Helper.FilesHelper.Instance.GetAttachedThumbnail(fileName, fileType);

            var tempattachments = new List<YwQuestionAttachment>();
            tempattachments.Add(new YwQuestionAttachment() { type = fileType, value = fileName, ThumbnailPath = uploadpath });
            AttacheFileControl att = new AttacheFileControl();
            att.Attachments = tempattachments;
            att.CanDelete = true;
            var index = attchedFilesContainer.Children.IndexOf(sender as Image);
            if (index > -1)
            {
                att.FileDeleted += OnFileDeleted;
                attchedFilesContainer.Children.RemoveAt(index);
                attchedFilesContainer.Children.Insert(index, att);
            }
        }

        /// <summary>
        /// 删除附件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnFileDeleted(object sender, EventArgs e)
        {
            // Puts a fresh placeholder back at the deleted control's index so the slot can be
            // filled again; the handler is detached first so the control cannot trigger a second
            // swap.
            AttacheFileControl afc = sender as AttacheFileControl;
            if (afc != null && attchedFilesContainer != null)
            {
                afc.FileDeleted -= OnFileDeleted;
                var index = attchedFilesContainer.Children.IndexOf(afc);
                if (index >= 0)
                {
                    Image img = new Image();
                    img.Margin = new Thickness(10, 0, 0, 0);
                    img.Stretch = System.Windows.Media.Stretch.Fill;
                    img.Width = 40;
                    img.Height = 40;
                    img.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    img.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                    img.Source = new BitmapImage(new Uri("pack://application:,,,/DaldaNex;Component/Photo/NewPic/Picture-frame.png"));
                    img.MouseLeftButtonUp += AttachFile_MouseLeftButtonUp;
                    // Unlike the placeholders made in CreateDemoIcons, a restored placeholder
                    // records its slot index in Tag.
                    img.Tag = index;
                    img.Cursor = Cursors.Hand;

                    attchedFilesContainer.Children.RemoveAt(index);
                    attchedFilesContainer.Children.Insert(index, img);
                }
            }
        }
        #endregion

        /// <summary>
        /// 获取已添加的附件
        /// </summary>
        /// <returns></returns>
        private string GetAttachedFiles()
        {
            // Joins the value of the first attachment of each attachment control, in strip order,
            // with "|| ". For example, files a.png and b.jpg in slots one and three give "a.png||
            // b.jpg". Placeholder images and empty values are skipped, so no attachments yields an
            // empty string.
            if (attchedFilesContainer.Children == null)
                return string.Empty;

            var files = string.Empty;
            foreach (var ac in attchedFilesContainer.Children)
            {
                var afc = ac as AttacheFileControl;
                if (afc != null && afc.Attachments != null)
                {
                    {
                        var head = afc.Attachments[0];
                        if (!string.IsNullOrEmpty(head.value))
                        {
                            var themeAttachments = head.value;
                            if (!string.IsNullOrEmpty(files))
                            {
                                files += "|| ";
                            }
                            files += themeAttachments;
                        }
                    }
                }
            }
            return files;
        }
        public DispatheManagerArgs DispatheManagerArgs
        {
            get
            {
                return dispatheManagerArgs;
            }
        }
    }
}
