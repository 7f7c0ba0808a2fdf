/*
 * Label styled as a blue, hand-cursor link. Releasing the left mouse button hands Url to the shell
 * through Process.Start.
 */
using System;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 链接消息气泡：Content 为显示文字，单击用浏览器打开 Url
    /// </summary>
    public class LinkTextUIControl : Label
    {
        public string Url { get; set; }

        public LinkTextUIControl()
        {
            this.Foreground = Brushes.Blue;
            this.Cursor = Cursors.Hand;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // An empty Url does nothing. A failure to start the target is logged instead of being
            // thrown out of the UI event.
            try
            {
                if (!string.IsNullOrEmpty(Url))
                    Process.Start(Url);
            }
            catch (Exception ex)
            {
                Global.Log.Error("打开链接失败: " + ex.Message);
            }
        }
    }
}
