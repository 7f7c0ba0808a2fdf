/*
 * Shows a thumbnail for the first attachment of a list and lets the user open it or ask to remove
 * it. Setting Attachments redraws the thumbnail at once. Double-click opens the first attachment's
 * file. The delete overlay only reports the request through FileDeleted, so removing the item from
 * any list is left to the subscriber.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DaldaNex.BaseClass;
using DaldaNex.Helper;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 附件缩略图：显示第一个附件的缩略图（非图片显示文件图标），双击打开文件，可删除时鼠标移入显示删除按钮
    /// </summary>
    public partial class AttacheFileControl : UserControl
    {
        private List<YwQuestionAttachment> attachments;

        public AttacheFileControl()
        {
            InitializeComponent();
            // The overlay is shown on hover only if CanDelete is true at that moment, so a change
            // to CanDelete takes effect on the next mouse enter.
            this.MouseEnter += (s, e) => deleteGird.Visibility = CanDelete ? Visibility.Visible : Visibility.Collapsed;
            this.MouseLeave += (s, e) => deleteGird.Visibility = Visibility.Collapsed;
            this.MouseDoubleClick += AttacheFileControl_MouseDoubleClick;
        }

        /// <summary>
        /// 点击删除按钮后触发，sender 为本控件
        /// </summary>
        public event EventHandler FileDeleted;

        public bool CanDelete { get; set; }

        public List<YwQuestionAttachment> Attachments
        {
            get { return attachments; }
            set
            {
                attachments = value;
                ShowThumbnail();
            }
        }

        private void ShowThumbnail()
        {
            if (attachments == null || attachments.Count == 0)
            {
                img.Source = null;
                return;
            }
            var attachment = attachments[0];
            try
            {
                // ThumbnailPath is preferred. An empty thumbnail path falls back to the
                // attachment's own value, which is also the file that a double-click opens.
                string thumbnail = string.IsNullOrEmpty(attachment.ThumbnailPath) ? attachment.value : attachment.ThumbnailPath;
                if (FilesHelper.IsImage(thumbnail))
                {
                    img.Source = ImageProcess.GetImageSource(thumbnail, -1, -1);
                }
                else
                {
                    // The icon is chosen by the type of value, not of the thumbnail path.
                    img.Source = FilesHelper.GetFileIcon(FilesHelper.GetFileType(attachment.value));
                }
            }
            catch (Exception ex)
            {
                // A failure is only logged, and the image that was shown before stays in place.
                Global.Log.Error("AttacheFileControl show thumbnail failed: " + ex.Message);
            }
        }

        private void AttacheFileControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (attachments != null && attachments.Count > 0 && !string.IsNullOrEmpty(attachments[0].value))
            {
                FilesHelper.OpenFile(attachments[0].value);
            }
        }

        private void deleteGird_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press is marked handled so it stops bubbling to the ordinary handlers of the
            // parents.
            e.Handled = true;
            if (FileDeleted != null)
            {
                FileDeleted(this, EventArgs.Empty);
            }
        }
    }
}
