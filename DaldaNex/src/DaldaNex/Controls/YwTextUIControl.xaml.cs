/*
 * Shows a text attachment at a set integer size. When Bdouble is on and all_attachement is set, a
 * double-click opens a 1024×600 ViewWindow centred on screen, starting at Index within the full
 * attachment list. The viewer is shown modally.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DaldaNex.BaseClass;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 文字附件（如扫码内容）：问题详情中为小图标，双击（Bdouble）在 ViewWindow 中与其它附件一起查看
    /// </summary>
    public partial class YwTextUIControl : UserControl
    {
        public YwTextUIControl()
        {
            InitializeComponent();
        }

        public string msg_content
        {
            get { return content.Text; }
            set { content.Text = value; }
        }

        public int nwidth
        {
            get { return (int)Width; }
            set { Width = value; }
        }

        public int nheight
        {
            get { return (int)Height; }
            set { Height = value; }
        }

        /// <summary>
        /// 双击打开附件查看窗口
        /// </summary>
        public bool Bdouble { get; set; }

        /// <summary>
        /// 在 all_attachement 中的序号（从 1 起）
        /// </summary>
        public int Index { get; set; }

        public List<YwQuestionAttachment> all_attachement { get; set; }

        private void Self_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Both conditions must hold: with Bdouble false the control only displays, and without
            // the list there is nothing for the viewer to page through.
            if (!Bdouble || all_attachement == null)
                return;
            ViewWindow win = new ViewWindow();
            win.Width = 1024;
            win.Height = 600;
            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            win.Init(Index, all_attachement);
            // ShowDialog blocks this handler until the viewer window closes.
            win.ShowDialog();
        }
    }
}
