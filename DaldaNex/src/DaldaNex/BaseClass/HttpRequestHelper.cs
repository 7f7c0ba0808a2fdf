/*
 * Talks to the project-circle API in three stages. CreateRequest joins a path to
 * ConfigManager.PnRoot and adds the token and JSON content-type headers. SendRequestAsync sends
 * the request on a thread-pool thread through HttpWebRequestBase.CreateRequest, so it uses the
 * same proxy and timeout as the other clients, and copies status and body into an HTTPResponse.
 * The typed GET and POST helpers then turn that response into objects. Errors never escape as
 * exceptions: they are logged and show up as status 0, an HTTP error status, or a null result from
 * the helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DaldaNex.BaseClass;
using DaldaNex.DataModel;
using DaldaNex.Helper;
using Newtonsoft.Json;

namespace DaldaNex
{
    /// <summary>
    /// 项目圈接口（ConfigManager.PnRoot）的一个请求
    /// </summary>
    public class HTTPRequest
    {
        public HTTPRequest(Uri uri)
        {
            this.Uri = uri;
            // The method is GET unless changed; CreateRequest always sets Method from its
            // argument.
            this.Method = "GET";
        }

        public Uri Uri { get; private set; }
        public string Method { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// 调用方附带的信息，原样留在请求上
        /// </summary>
        public object UserInfo { get; set; }

        /// <summary>
        /// Keys compare case-sensitively, so setting both content-type and Content-Type keeps two
        /// entries.
        /// </summary>
        private Dictionary<string, string> headers = new Dictionary<string, string>();
        public Dictionary<string, string> Headers
        {
            get { return headers; }
        }

        public void SetHeader(string name, string value)
        {
            headers[name] = value;
        }
    }

    public class HTTPResponse
    {
        public HttpStatusCode HttpStatusCode { get; set; }
        public string Content { get; set; }
    }

    /// <summary>
    /// 项目圈接口的通用应答，status 为 "1" 表示成功
    /// </summary>
    public class RequestResult
    {
        public string status { get; set; }
        public string message { get; set; }
    }

    /// <summary>
    /// 项目圈任务列表的一页
    /// </summary>
    public class ProjectCirclePages
    {
        public List<ProjectCircleRecord> Items { get; set; }
    }

    /// <summary>
    /// 项目圈接口（ConfigManager.PnRoot 下的 api/…，请求头 X-API-TOKEN 带 ConfigManager.AppToken）
    /// </summary>
    public class HttpRequestHelper
    {
        private static HttpRequestHelper instance = new HttpRequestHelper();
        public static HttpRequestHelper Call
        {
            get { return instance; }
        }

        /// <summary>
        /// 发送请求；网络失败时应答的状态为 0、内容为空。callback 在应答到达后调用
        /// </summary>
        public Task<HTTPResponse> SendRequestAsync(HTTPRequest request, Action<HTTPRequest, HTTPResponse> callback)
        {
            return Task.Run(() =>
            {
                HTTPResponse response = new HTTPResponse();
                try
                {
                    HttpWebRequest web = HttpWebRequestBase.CreateRequest(request.Uri.ToString(), request.Method);
                    foreach (var header in request.Headers)
                    {
                        // Content-Type is a restricted header of HttpWebRequest and must go through its property.
                        if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                            web.ContentType = header.Value;
                        else
                            web.Headers[header.Key] = header.Value;
                    }
                    // Only requests with a Body get a request stream. ContentLength counts UTF-8
                    // bytes, so a body of 中 sends length 3, not 1.
                    if (request.Body != null)
                    {
                        byte[] data = Encoding.UTF8.GetBytes(request.Body);
                        web.ContentLength = data.Length;
                        using (Stream stream = web.GetRequestStream())
                        {
                            stream.Write(data, 0, data.Length);
                        }
                    }
                    using (HttpWebResponse webResponse = (HttpWebResponse)web.GetResponse())
                    {
                        ReadResponse(webResponse, response);
                    }
                }
                catch (WebException ex)
                {
                    // An HTTP error status arrives as a WebException that carries the response,
                    // and reading it keeps the real code and body, e.g. 404. Timeouts and DNS
                    // failures have no response, so they leave status 0 and Content null.
                    if (ex.Response is HttpWebResponse)
                    {
                        using (HttpWebResponse webResponse = (HttpWebResponse)ex.Response)
                        {
                            ReadResponse(webResponse, response);
                        }
                    }
                    Global.Log.Error("request " + request.Uri + " failed,the reason is:" + ex.Message);
                }
                catch (Exception ex)
                {
                    Global.Log.Error("request " + request.Uri + " failed,the reason is:" + ex.Message);
                }
                // The callback runs on the worker thread after any logging, for failures as well
                // as successes.
                if (callback != null)
                    callback(request, response);
                return response;
            });
        }

        private static void ReadResponse(HttpWebResponse webResponse, HTTPResponse response)
        {
            response.HttpStatusCode = webResponse.StatusCode;
            // The body is always decoded as UTF-8, whatever charset the server declares.
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
            {
                response.Content = reader.ReadToEnd();
            }
        }

        /// <summary>
        /// 建一个带令牌的请求；path 接在 PnRoot 后面，地址无效时返回 null
        /// </summary>
        public HTTPRequest CreateRequest(string path, string method)
        {
            string url = ConfigManager.PnRoot.TrimEnd('/') + "/" + path.TrimStart('/');
            Uri uri;
            // Without a configured PnRoot the address is not absolute and nothing can be sent.
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                Global.Log.Error("项目圈接口地址无效: " + url);
                return null;
            }
            HTTPRequest request = new HTTPRequest(uri);
            request.Method = method;
            request.SetHeader("X-API-TOKEN", ConfigManager.AppToken);
            request.SetHeader("Content-Type", "application/json");
            request.UserInfo = url;
            return request;
        }

        /// <summary>
        /// GET path，应答成功时把内容按 T 解析，否则返回默认值（null）
        /// </summary>
        public async Task<T> LifeCircleGetRequest<T>(string path)
        {
            HTTPRequest request = CreateRequest(path, "GET");
            if (request == null)
                return default(T);
            // ConfigureAwait(false) lets the rest of this method, including parsing, run off the
            // caller's thread.
            var response = await SendRequestAsync(request, null).ConfigureAwait(false);
            // Only 200 counts as success. Any other status, including 201 or 204, or an empty
            // body, gives the default, which is null for a class type.
            if (response.HttpStatusCode != HttpStatusCode.OK || string.IsNullOrEmpty(response.Content))
                return default(T);
            try
            {
                // GET replies are parsed through SerializeServices, while POST replies use
                // JsonConvert directly.
                var serilize = new SerializeServices();
                serilize.Value = response.Content;
                return serilize.Deserialize<T>();
            }
            catch (Exception ex)
            {
                Global.Log.Error("LifeCircleGetRequest " + path + " reply is not json: " + ex.Message);
                return default(T);
            }
        }

        /// <summary>
        /// 以 JSON POST args 到 path，返回接口的 status/message；失败时返回 null
        /// </summary>
        public async Task<RequestResult> LifeCirclePostRequest(string path, object args)
        {
            HTTPRequest request = CreateRequest(path, "POST");
            if (request == null)
                return null;
            // Serialized with Json.NET default settings; a null args sends the text null.
            request.Body = JsonConvert.SerializeObject(args);
            var response = await SendRequestAsync(request, null).ConfigureAwait(false);
            if (response.HttpStatusCode != HttpStatusCode.OK || string.IsNullOrEmpty(response.Content))
                return null;
            try
            {
                // A non-null result only means the reply parsed, so callers still have to check
                // status for "1".
                return JsonConvert.DeserializeObject<RequestResult>(response.Content);
            }
            catch (Exception ex)
            {
                Global.Log.Error("LifeCirclePostRequest " + path + " reply is not json: " + ex.Message);
                return null;
            }
        }
    }
}
