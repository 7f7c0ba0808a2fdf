/*
 * Shared plumbing for the synchronous and Task-based request classes. CreateRequest applies the
 * configured proxy and a 10-second timeout, and Send writes an optional body and reads the reply
 * as UTF-8 text. The public wrappers catch every exception, log it and return an empty string, so
 * an empty string stands for failure; the Task forms run the same work on a thread-pool thread.
 * Derived classes also use M1Request to build the common JSON header, with ids drawn under a lock.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DaldaNex.Helper;
using Newtonsoft.Json.Linq;

namespace DaldaNex.BaseClass
{
    /// <summary>
    /// HTTP请求基类：MyHttpClient 和各 HttpRequest* / HttpWeb* 类的请求都经这里发出
    /// </summary>
    public class HttpWebRequestBase
    {
        /// <summary>
        /// 通用返回参数
        /// </summary>
        public class CommonReturnParas
        {
            public string Name { get; set; }
            public string Value { get; set; }
            public string ExtendPara_BusinesNo { get; set; }
        }

        /// <summary>
        /// 人员角色（按角色查询人员时使用）
        /// </summary>
        public enum XF_DEP
        {
            /// <summary>
            /// 提问端，与 Ywstaffroles.Roleid "6" 相同
            /// </summary>
            XF_DEP_ASK = 6,
        }

        /// <summary>
        /// 工单查询状态：不大于 leave（待结案）的状态按未结案查询
        /// </summary>
        public enum DeskTopQueryStatusIndex
        {
            leave = 2,
        }

        /// <summary>
        /// m1 请求的 id，每个请求取一个后加一
        /// </summary>
        protected int id = 100000;
        /// <summary>
        /// The counter and lock belong to each instance, so each derived singleton numbers its own
        /// requests from 100000. The lock keeps two threads from taking the same id.
        /// </summary>
        protected object mutex = new object();

        /// <summary>
        /// 服务器地址（含 http://），端口由调用者给出
        /// </summary>
        protected string HostName
        {
            // The address is read from ECUrl on every access, so a changed host applies to the
            // next request.
            get { return ECUrl.Http + ECUrl.Host; }
        }

        /// <summary>
        /// 附件格式检查（扩展名，不含点）: the image, text, office and archive types the client
        /// shows (FilesHelper).
        /// </summary>
        protected bool CheckFormat(string format)
        {
            // Lower-casing makes the check case-insensitive, so JPG passes. The argument must be a
            // bare extension, so .jpg returns false, and so does gif.
            switch (format.ToLower())
            {
                case "jpg":
                case "jpeg":
                case "png":
                case "bmp":
                case "txt":
                case "doc":
                case "docx":
                case "xls":
                case "xlsx":
                case "ppt":
                case "zip":
                case "rar":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The common fields of an m1 request. Its version and type are the last two parts of the
        /// url, ".../{type}/v{version}".
        /// </summary>
        protected JObject M1Request(string url)
        {
            string[] parts = url.Split('/');
            string requestId;
            lock (mutex)
            {
                // Post-increment means the first request gets 100000 and the next 100001.
                requestId = (id++).ToString();
            }
            JObject request = new JObject();
            request.Add("version", parts[parts.Length - 1].Substring(1));
            request.Add("id", requestId);
            request.Add("type", parts[parts.Length - 2]);
            request.Add("action", "request");
            return request;
        }

        /// <summary>
        /// 同步POST JSON，返回应答内容；失败时记日志并返回空串
        /// </summary>
        public string YwGetHttpResponse(string url, string json)
        {
            try
            {
                // The JSON text is sent as UTF-8 bytes, with a matching charset in the content
                // type.
                return Send(url, "POST", Encoding.UTF8.GetBytes(json), "application/json;charset=UTF-8");
            }
            catch (Exception ex)
            {
                Global.Log.Error("YwGetHttpResponse " + url + " failed,the reason is:" + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Every caller passes false and none shows another path for true, so this sends the same
        /// request as the two-argument form.
        /// </summary>
        public string YwGetHttpResponse(string url, string json, bool flag)
        {
            return YwGetHttpResponse(url, json);
        }

        /// <summary>
        /// 异步POST，返回应答内容；失败时记日志并返回空串
        /// </summary>
        public Task<string> GetHttpResponse(string url, string body)
        {
            return Task.Run(() => YwGetHttpResponse(url, body));
        }

        public Task<string> GetHttpResponse(string host, string port, string path, string body)
        {
            return GetHttpResponse(host + ":" + port + path, body);
        }

        /// <summary>
        /// 上传文件内容
        /// </summary>
        public Task<string> GetHttpResponse(string url, byte[] data)
        {
            return Task.Run(() =>
            {
                try
                {
                    return Send(url, "POST", data, "application/octet-stream");
                }
                catch (Exception ex)
                {
                    Global.Log.Error("upload to " + url + " failed,the reason is:" + ex.Message);
                    return string.Empty;
                }
            });
        }

        /// <summary>
        /// GET 请求
        /// </summary>
        public Task<string> GetHttpResponseByUrl(string url)
        {
            return Task.Run(() =>
            {
                try
                {
                    return Send(url, "GET", null, null);
                }
                catch (Exception ex)
                {
                    Global.Log.Error("GetHttpResponseByUrl " + url + " failed,the reason is:" + ex.Message);
                    return string.Empty;
                }
            });
        }

        /// <summary>
        /// 创建请求，代理设置与下载代码相同
        /// </summary>
        internal static HttpWebRequest CreateRequest(string url, string method)
        {
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            // An empty proxy setting gives a WebProxy with no address, which sends requests
            // directly rather than through the system proxy.
            request.Proxy = (!string.IsNullOrEmpty(ConfigManager.http_request_proxy_ip)) ? new WebProxy(ConfigManager.http_request_proxy_ip) : new WebProxy();
            request.Method = method;
            // Ten seconds, in milliseconds, for getting the request stream and the response.
            request.Timeout = 10000;
            return request;
        }

        internal static string Send(string url, string method, byte[] data, string contentType)
        {
            HttpWebRequest request = CreateRequest(url, method);
            // A null body sends no content and no content type, which is how the GET path works.
            if (data != null)
            {
                request.ContentType = contentType;
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            // A non-success status makes GetResponse throw, so the wrappers return an empty string
            // and the error body is never read, unlike in HttpRequestHelper.SendRequestAsync.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
