/*
 * Downloads one URL on a thread-pool thread into a named folder under the temp path, and raises a
 * progress event in whole steps. InitDownload must run first, because it stores the url and
 * computes FileName, which DownloadAsyn then reads. Both methods share one singleton's state with
 * Abort, which can cancel the stored request from any thread and drops every progress subscriber.
 * Failures of any kind are logged and end the task with false.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace DaldaNex.BaseClass
{
    /// <summary>
    /// 文件下载任务：下载到临时目录下的指定文件夹，并按进度上报
    /// </summary>
    public class DownloadTask
    {
        /// <summary>
        /// There is one shared instance, so a second InitDownload replaces the url and FileName of
        /// the first.
        /// </summary>
        private static DownloadTask instance = new DownloadTask();
        public static DownloadTask Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 下载进度，值为 1 至 DownloadAsyn 给出的总数
        /// </summary>
        public event EventHandler<int> DownLoadProgressEvent;

        private string url;
        private HttpWebRequest request;

        /// <summary>
        /// 下载后的本地文件
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// The file is saved as the last part of the url, in the given folder under the temp path.
        /// </summary>
        public void InitDownload(string url, string folderName)
        {
            this.url = url;
            string folder = Path.Combine(Path.GetTempPath(), folderName);
            Directory.CreateDirectory(folder);
            FileName = Path.Combine(folder, Path.GetFileName(new Uri(url).LocalPath));
        }

        public Task<bool> DownloadAsyn(int totalPercent)
        {
            return Task.Run(() =>
            {
                try
                {
                    request = HttpWebRequestBase.CreateRequest(url, "GET");
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    using (Stream stream = response.GetResponseStream())
                    using (FileStream fs = new FileStream(FileName, FileMode.Create, FileAccess.Write))
                    {
                        // This is bytes per progress step: 1000 bytes with totalPercent 100 gives
                        // step 10, so after 85 bytes the event reports 8. An unknown length (-1),
                        // or a body shorter than totalPercent bytes, gives step 0 and no events. A
                        // totalPercent of 0 throws, and the task returns false.
                        long step = response.ContentLength / totalPercent;
                        long read = 0;
                        long reported = 0;
                        byte[] buffer = new byte[81920];
                        int count;
                        while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            fs.Write(buffer, 0, count);
                            read += count;
                            // The event is raised only when the step count changes. One 81920-byte
                            // read can jump several steps, so the values in between are never
                            // reported.
                            if (step > 0 && read / step != reported)
                            {
                                reported = read / step;
                                DownLoadProgressEvent?.Invoke(this, (int)reported);
                            }
                        }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    Global.Log.Error("download " + url + " failed,the reason is:" + ex.Message);
                    return false;
                }
            });
        }

        /// <summary>
        /// 结束下载：中止未完成的请求，并解除进度订阅
        /// </summary>
        public void Abort()
        {
            if (request != null)
            {
                // Aborting makes a running download throw, and its catch turns that into false.
                request.Abort();
                request = null;
            }
            DownLoadProgressEvent = null;
        }
    }
}
