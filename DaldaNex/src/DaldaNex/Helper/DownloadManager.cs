/*
 * Fetches one URL on a pool task, streams the body into a file under the resource folder, and
 * reports the outcome through an event. Each call starts its own task, and the event carries the
 * caller's tag together with the local path.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using DaldaNex.BaseClass;

namespace DaldaNex.Helper
{
    /// <summary>
    /// 下载一个文件到 DownloadFilePath（文件名取 url 最后一个 "/" 之后的部分），完成后触发 DownloadFinished：
    /// CommonInputParas 原样带回，CommonReturnParas 为本地路径，失败时为 null
    /// </summary>
    public class DownloadManager
    {
        public static string DownloadFilePath
        {
            get { return Global.ResourceDir + "Files\\"; }
        }

        public event EventHandler<DownEventArgs> DownloadFinished;

        public object CommonInputParas { get; set; }

        public void DownloadFile(string url)
        {
            // The work runs on a pool thread, so DownloadFile returns at once and DownloadFinished
            // is raised on that thread, not on the caller's thread.
            Task.Run(() =>
            {
                string filePath = null;
                string path = null;
                try
                {
                    Directory.CreateDirectory(DownloadFilePath);
                    path = DownloadFilePath + url.Substring(url.LastIndexOf("/") + 1);
                    HttpWebRequest request = HttpWebRequestBase.CreateRequest(url, "GET");
                    using (WebResponse response = request.GetResponse())
                    using (Stream stream = response.GetResponseStream())
                    using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                    {
                        stream.CopyTo(fs);
                    }
                    // Set only after the copy has finished, so any failure above leaves the
                    // reported path null.
                    filePath = path;
                }
                catch (Exception ex)
                {
                    Global.Log.Error("download " + url + " failed,the reason is:" + ex.Message);
                    // A partly written file would be taken as already downloaded next time.
                    if (path != null && File.Exists(path))
                        File.Delete(path);
                }
                var handler = DownloadFinished;
                if (handler != null)
                    handler(this, new DownEventArgs() { CommonInputParas = this.CommonInputParas, CommonReturnParas = filePath });
            });
        }
    }
}
