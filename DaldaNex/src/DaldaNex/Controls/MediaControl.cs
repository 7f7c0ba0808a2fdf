/*
 * Wraps a MediaElement in manual mode so playback starts only on click. Each left-button release
 * toggles between play and pause.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 视频播放控件：单击播放/暂停
    /// </summary>
    public class MediaControl : UserControl
    {
        private MediaElement media = new MediaElement() { LoadedBehavior = MediaState.Manual, UnloadedBehavior = MediaState.Stop };
        private bool playing = false;

        public MediaControl(string url)
        {
            try
            {
                // A bad url is logged and leaves the element without a source, so the control is
                // still built.
                media.Source = new Uri(url, UriKind.RelativeOrAbsolute);
            }
            catch (Exception ex)
            {
                Global.Log.Error("视频地址错误: " + ex.Message);
            }
            this.Content = media;
            this.Cursor = Cursors.Hand;
            // At the end the video is stopped, which rewinds it, and the flag is reset so the next
            // click plays it again.
            media.MediaEnded += (s, e) => { media.Stop(); playing = false; };
            this.MouseLeftButtonUp += (s, e) =>
            {
                if (playing) media.Pause(); else media.Play();
                playing = !playing;
            };
        }
    }
}
