using System.Windows;
using System.Windows.Controls;
using DaldaNex.Helper;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 附件查看窗口（ViewWindow）中的一张图片：本地文件直接显示，网络图片由 YwImageUIControl
    /// 下载显示，单击打开大图窗口
    /// </summary>
    public partial class AddFJUserControl : UserControl
    {
        /// <summary>
        /// 图片地址：IsFile 或 IsMySelf 时为本地路径，否则为网络地址
        /// </summary>
        public string Uri { get; set; }
        public bool IsMySelf { get; set; }
        public bool IsFile { get; set; }

        public AddFJUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills one page of the viewer; Loaded comes again when the page re-enters the tree, so
        /// the picture is set only once.
        /// </summary>
        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            // Each page is as large as the viewer, so the viewer slides one page per width.
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                this.Width = window.Width;
                this.Height = window.Height;
            }
            if (img.Source != null || grid.Children.Count > 1 || string.IsNullOrEmpty(Uri))
            {
                return;
            }
            if (IsFile || IsMySelf)
            {
                img.Source = UtilityHelper.GetImageSource(Uri);
            }
            else
            {
                YwImageUIControl imageUIControl = new YwImageUIControl();
                imageUIControl.BigImageURL = Uri;
                imageUIControl.Filename = Uri.Substring(Uri.LastIndexOf("/") + 1);
                grid.Children.Add(imageUIControl);
            }
        }
    }
}
