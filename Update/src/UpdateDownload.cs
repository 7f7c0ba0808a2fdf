/*
 * Streams an HTTP response into FileName in 2048-byte chunks, raising a progress fraction after
 * each chunk and a finish event with a status code. DownloadData blocks the calling thread and
 * raises both events on it. Abort works on the same stream, response and file fields, deletes the
 * partial file and reports status 2. Status 0 means the file was fully written and closed; status
 * 1 carries an exception message.
 */
using System;
using System.IO;
using System.Net;

namespace Update
{
    using System.Diagnostics;

    internal class UpdateDownload
    {
        #region Fields
        private Stream myStream;
        private FileStream filestream;
        private HttpWebResponse response;
        #endregion

        #region UpDateClass 构造函数
        /// <summary>
        /// status is 0 for success, 1 for a failure described in errMsg, and 2 for an abort
        /// carrying the collected close errors.
        /// </summary>
        public delegate void DownloadFinishedEventHandler(object sender, int status, string errMsg);
        public event DownloadFinishedEventHandler DownLoadFinishEvent;

        public delegate void DownloadProgressEventHandler(object sender, double value);
        public event DownloadProgressEventHandler DownLoadProgressEvent;

        public string FileName
        {
            get;
            set;
        }

        public string URL
        {
            get;
            set;
        }

        private long _totalSize;
        public long TotalSize
        {
            get
            {
                return _totalSize;
            }
            set
            {
                _totalSize = value;
            }
        }
        #endregion

        #region UpdateFunction
        protected virtual void OnProgressed(long value)
        {
            try
            {
                // Fraction of bytes read over ContentLength, e.g. 4096 of 8192 gives 0.5; handler
                // exceptions are logged, so the read loop keeps going.
                double num = (double)value / (double)this.TotalSize;
                if (this.DownLoadProgressEvent != null)
                {
                    this.DownLoadProgressEvent(this, num);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
            }
        }

        protected virtual void OnDownloadFinished(int status, string err = "")
        {
            try
            {
                if (this.DownLoadFinishEvent != null)
                {
                    this.DownLoadFinishEvent(this, status, err);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
            }
        }

        public void Abort()
        {
            // Each resource is released in its own try, so one failure does not stop the rest;
            // messages are joined with "|||" into the abort message.
            var msg = string.Empty;
            try
            {
                if (myStream != null)
                {
                    myStream.Close();
                    myStream.Dispose();
                }
            }
            catch (Exception ex)
            {
                msg += "|||" + ex.Message;
            }
            try
            {
                if (response != null)
                {
                    response.Close();
                }
            }
            catch (Exception ex)
            {
                msg += "|||" + ex.Message;
            }
            try
            {
                if (filestream != null)
                {
                    filestream.Close();
                    filestream.Dispose();
                }
                // Removes the partial download named by FileName.
                File.Delete(this.FileName);
            }
            catch (Exception ex)
            {
                msg += "|||" + ex.Message;
            }
            this.OnDownloadFinished(2, msg);
        }

        public void DownloadData()
        {
            try
            {
                // FileMode.Create truncates an earlier file of the same name; FileShare.Read lets
                // others read the file while it is written.
                filestream = new FileStream(this.FileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(this.URL);
                req.AllowAutoRedirect = true;
                // An empty WebProxy has no address, so the request goes direct instead of through
                // the system proxy.
                req.Proxy = new WebProxy();
                string referer = this.URL.Substring(0, this.URL.LastIndexOf("/") + 1);
                req.Referer = referer;
                response = (HttpWebResponse)req.GetResponse();
                int num = 0;
                byte[] array = new byte[2048];
                long num2 = 0L;
                try
                {
                    // ContentLength is the server's declared size and is the denominator for every
                    // progress report.
                    this.TotalSize = this.response.ContentLength;
                    this.myStream = this.response.GetResponseStream();
                    num = this.myStream.Read(array, 0, 2048);
                    while (num > 0)
                    {
                        num2 += (long)num;
                        // Progress is raised with the running total before the chunk is written to
                        // the file.
                        this.OnProgressed(num2);
                        this.filestream.Write(array, 0, num);
                        num = this.myStream.Read(array, 0, 2048);
                    }
                }
                catch (Exception ex)
                {
                    this.OnDownloadFinished(1, ex.Message.ToString());
                    return;
                }
                finally
                {
                    // Runs after both the loop and its failure, so the file is flushed and closed
                    // before either status is raised.
                    if (this.myStream != null)
                    {
                        this.myStream.Close();
                    }
                    if (this.filestream != null)
                    {
                        this.filestream.Flush();
                        this.filestream.Close();
                    }
                }
                // Status 0 is raised only after the finally block, so the handler can open the
                // closed file.
                this.OnDownloadFinished(0, "");
            }
            catch (Exception ex)
            {
                // Handles failures before the body is read, such as creating the file, creating
                // the request or errors from GetResponse.
                if (this.filestream != null)
                {
                    this.filestream.Close();
                }
                this.OnDownloadFinished(1, ex.Message.ToString());
            }
        }
        #endregion
    }
}
