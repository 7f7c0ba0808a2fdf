/*
 * Voice message tile. A click plays the clip through a MediaPlayer, first downloading file_url to
 * Filename when that file is missing locally. A double-click on a question attachment opens the
 * attachment viewer at this clip's position. The label shows the state: downloading, then playing,
 * and back to idle when playback ends or fails. set_question_info must be called before a
 * double-click can do anything, because the viewer needs the index and the list.
 */
using DaldaNex.BaseClass;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 语音控件：单击播放（本地没有文件时先从 file_url 下载到 Filename）；
    /// VoiceType 1 为聊天消息，2 为问题附件（双击打开附件浏览），3 为附件浏览窗口中的大图
    /// </summary>
    public class NormalVoiceUIControl : UserControl
    {
        /// <summary>
        /// Public so callers can put content into the tile's lower layer. The label stays on top
        /// because it is added to the root after this grid.
        /// </summary>
        public Grid grid1 = new Grid();
        public string Filename { get; set; }
        public string file_url { get; set; }
        public int VoiceType { get; set; }

        /// <summary>
        /// Stays -1 until set_question_info supplies the clip's position in the attachment list.
        /// </summary>
        private int fileIndex = -1;
        private List<YwQuestionAttachment> attachements;
        private MediaPlayer player = new MediaPlayer();
        private TextBlock label = new TextBlock() { Text = "▶ 语音", VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };

        public NormalVoiceUIControl(int voiceType)
        {
            VoiceType = voiceType;
            grid1.Children.Add(new TextBlock() { Text = "语音", FontSize = 24, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center });
            Grid root = new Grid();
            root.Children.Add(grid1);
            root.Children.Add(label);
            this.Content = root;
            this.Cursor = Cursors.Hand;
            this.MouseLeftButtonUp += async (s, e) => await Play();
            this.MouseDoubleClick += NormalVoiceUIControl_MouseDoubleClick;
            player.MediaEnded += (s, e) => label.Text = "▶ 语音";
        }

        /// <summary>
        /// 设置问题附件信息
        /// </summary>
        public void set_question_info(int index, List<YwQuestionAttachment> items)
        {
            fileIndex = index;
            attachements = items;
        }

        private async Task Play()
        {
            try
            {
                // The download runs only when Filename does not exist and file_url is set.
                // Otherwise the local path is opened as it is.
                if (!File.Exists(Filename) && !string.IsNullOrEmpty(file_url))
                {
                    label.Text = "下载中...";
                    // The target folder is created first, because WebClient does not create
                    // missing folders for the download.
                    Directory.CreateDirectory(Path.GetDirectoryName(Filename));
                    using (WebClient client = new WebClient())
                    {
                        await client.DownloadFileTaskAsync(new Uri(file_url), Filename);
                    }
                }
                // Open and Play run after the awaited download, back on the calling context.
                player.Open(new Uri(Filename));
                player.Play();
                label.Text = "■ 播放中";
            }
            catch (Exception ex)
            {
                label.Text = "▶ 语音";
                Global.Log.Error("语音播放失败: " + ex.Message);
            }
        }

        private void NormalVoiceUIControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only type 2 opens the viewer, and only after set_question_info has supplied a list.
            if (VoiceType != 2 || attachements == null)
                return;
            ViewWindow win = new ViewWindow();
            win.Width = 1024;
            win.Height = 600;
            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            win.Init(fileIndex, attachements);
            win.ShowDialog();
        }
    }
}
