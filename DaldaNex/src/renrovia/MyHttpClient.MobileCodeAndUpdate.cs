/*
 * Builds request messages for a set of server calls: verification code, password recovery, update
 * check, public account list, file upload and photo queries. Each is sent through GetHttpResponse,
 * and the reply becomes a status code, string, bool or event-args object. Every request except the
 * upload takes a fresh id from the shared counter this.id, incremented under the mutex lock so
 * overlapping calls get different ids. Requests are JSON text built by concatenation, except the
 * update check, which sends XML, and the upload, which sends raw bytes. Each method wraps its
 * request and parsing in try/catch and returns a default or partly filled result after a failure.
 */
using System;
using System.IO;
using System.Windows;
using Microsoft.VisualBasic.ApplicationServices;
using System.Xml.Linq;
using System.Threading.Tasks;
using DaldaNex.BaseClass;

using H.NotifyIcon;
using agsXMPP;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DaldaNex
{
    public partial class MyHttpClient
    {
        /// <summary>
        /// 发送手机验证码的消息
        /// </summary>
        /// <param name="Mobile">手机号</param>
        /// <returns>1为失败，0为成功</returns>
        public async Task<int> SendMobileCode(string Mobile)
        {
            // Starts at 1, the failure value, so any path that never reads a status returns 1: a
            // reply with no "status" property, an unparsable reply or an exception.
            int iRespone = 1;
            try
            {
                string id;
                // The counter this.id is shared by all request methods that send an id. Taking and
                // incrementing it under mutex gives each message its own id even when calls
                // overlap.
                lock (mutex)
                {
                    id = (this.id++).ToString();
                }
                string sendMsg = "{";
                sendMsg += "\"version\":\"2.0\",";
                sendMsg += "\"id\":\"" + id + "\",";
                sendMsg += "\"type\":\"m1_send_verify_code\",";
                sendMsg += "\"action\":\"request\",";
                // JsonConvert.ToString quotes and escapes the number, so a quote or backslash in
                // Mobile cannot break the JSON text. A null Mobile is sent as "".
                sendMsg += "\"mobile\":" + JsonConvert.ToString(Mobile ?? string.Empty);
                sendMsg += "}";
                string strResponse = await GetHttpResponse(ECUrl.Invoke.UrlPostMessage, sendMsg);
                try
                {
                    // Scans tokens in order and stops at the first property named "status" at any
                    // nesting depth; the token after it is its value, which must parse as an int.
                    // A null reply makes the StringReader throw, and a non-numeric or null status
                    // value throws in int.Parse; both land in the catch below and give 1.
                    JsonReader reader = new JsonTextReader(new StringReader(strResponse));
                    while (reader.Read())
                    {
                        if (reader.TokenType == JsonToken.PropertyName && reader.Value.ToString() == "status")
                        {
                            reader.Read();
                            iRespone = int.Parse(reader.Value.ToString());
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    iRespone = 1;
                    Global.Log.Error(ex.Message.ToString());
                }
            }
            catch (Exception ex)
            {
                // Reached when building the message or GetHttpResponse throws; iRespone is still 1
                // here.
                Global.Log.Error(ex.Message.ToString());
            }
            return iRespone;
        }

        /// <summary>
        /// 发送手机验证码获取登录密码的消息
        /// </summary>
        /// <param name="mobile">手机号</param>
        /// <param name="code">验证码</param>
        /// <returns>0为成功，其余为错误</returns>
        public async Task<int> SendPassWordMessage(string mobile, string code)
        {
            // Same convention as SendMobileCode: the result stays 1 until a "status" value is read
            // and parsed.
            int iRespone = 1;
            try
            {
                string id;
                lock (mutex)
                {
                    id = (this.id++).ToString();
                }
                string sendMsg = "{";
                sendMsg += "\"version\":\"2.0\",";
                sendMsg += "\"id\":\"" + id + "\",";
                sendMsg += "\"type\":\"m1_contact_findPwd\",";
                sendMsg += "\"action\":\"request\",";
                // The username and the verification code are escaped through JsonConvert.ToString;
                // Global.APPID is inserted between quotes without escaping.
                sendMsg += "\"username\":" + JsonConvert.ToString(mobile ?? string.Empty) + ",";
                sendMsg += "\"appid\":\"" + Global.APPID + "\",";
                sendMsg += "\"vertfy_code\":" + JsonConvert.ToString(code ?? string.Empty);
                sendMsg += "}";
                string strResponse = await GetHttpResponse(ECUrl.Invoke.UrlM1ContactFindPwd, sendMsg);
                try
                {
                    // Same first-"status" scan as in SendMobileCode, applied to the reply from
                    // UrlM1ContactFindPwd.
                    JsonReader reader = new JsonTextReader(new StringReader(strResponse));
                    while (reader.Read())
                    {
                        if (reader.TokenType == JsonToken.PropertyName && reader.Value.ToString() == "status")
                        {
                            reader.Read();
                            iRespone = int.Parse(reader.Value.ToString());
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    iRespone = 1;
                    Global.Log.Error(ex.Message.ToString());
                }
            }
            catch (Exception)
            {
            }
            // An exception from building the message or from GetHttpResponse is dropped without a
            // log entry, and the method returns 1.
            return iRespone;
        }

        /// <summary>
        /// 自动升级
        /// </summary>
        /// <returns>升级消息</returns>
        public async Task<MyHttpClient.UpdateCheckedEventArgs> CheckUpdate()
        {
            // isUpdate 0 means no newer version. It stays 0 when the request or the reply parsing
            // fails before the comparison.
            UpdateCheckedEventArgs e = new UpdateCheckedEventArgs();
            e.isUpdate = 0;
            try
            {
                string id;
                lock (mutex)
                {
                    id = (this.id++).ToString();
                }
                // Message shape: a message element with a version attribute, holding id, type,
                // action, userid and a device element that carries dtype and dversion.
                XElement message = new XElement("message");
                message.SetAttributeValue("version", "1.0.1");
                XElement element = new XElement("id");
                element.SetValue(id);
                message.Add(element);
                XElement element14 = new XElement("type");
                element14.SetValue("m2d_report_login_device");
                message.Add(element14);
                XElement element15 = new XElement("action");
                element15.SetValue("report");
                message.Add(element15);
                XElement element2 = new XElement("userid");
                element2.SetValue("winPCupdate");
                message.Add(element2);
                XElement element3 = new XElement("device");
                XElement element4 = new XElement("dtype");
                // dtype is chosen from Global.AppVersion. A value not listed in the switch leaves
                // dtype empty, but the element is still sent.
                switch (Global.AppVersion)
                {
                    case Global.CompanyVersion.CYMERA: element4.SetValue("windows_desktop"); break; //亿信掌中云
                    case Global.CompanyVersion.OBNORIO: element4.SetValue("windows_uyou"); break;
                    case Global.CompanyVersion.CallaZo: element4.SetValue("windows_unicomSD"); break;
                    case Global.CompanyVersion.WELLERA: element4.SetValue("zjsm_desktop"); break;
                    case Global.CompanyVersion.YIWEN: element4.SetValue("windows_eAsk"); break;
                }
                element3.Add(element4);
                XElement element5 = new XElement("dversion");
                // The running program's version (the entry assembly's, as ApplicationBase.Info gives it).
                Version current = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
                string str = current.ToString();
                element5.SetValue(str);
                element3.Add(element5);
                message.Add(element3);
                string xmldata = message.ToString();
                // Posts the XML to the conference service path under BaseUrlIm rather than to one
                // of the JSON endpoints used elsewhere in the class.
                string strResponse = await GetHttpResponse(ECUrl.Invoke.BaseUrlIm + "/plugins/conferenceService/conferenceservice", xmldata);
                try
                {
                    string XmlInfo = strResponse;
                    // The reply must be XML whose root holds a versioninfo element with version,
                    // content and url children. A reply without versioninfo leaves e unchanged,
                    // with isUpdate 0.
                    XDocument xDocument = XDocument.Parse(XmlInfo);
                    XElement root = xDocument.Root;
                    if (root != null)
                    {
                        XElement subInfo = root.Element("versioninfo");
                        if (subInfo != null)
                        {
                            string updateVersion = subInfo.Element("version").Value;
                            e.isUpdate = new Version(updateVersion).CompareTo(current);
                            e.UpdateVersion = updateVersion;
                            // Fields are set in order, so a missing content or url element throws
                            // after isUpdate and UpdateVersion are already filled. The caught
                            // exception leaves that partial result in e.
                            e.UpdateDesc = subInfo.Element("content").Value;
                            e.url = subInfo.Element("url").Value;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Global.Log.Error(ex.Message.ToString());
                }
            }
            catch (Exception)
            {
            }
            // Failures outside the inner try, such as GetHttpResponse throwing, are dropped
            // without logging and return e with isUpdate 0.
            return e;
        }

        /// <summary>
        /// 查询公众号列表
        /// </summary>
        /// <param name="account">账号</param>
        /// <returns></returns>
        public async Task<MyHttpClient.PublicAccountListEventArg> QueryPublicAccountList(string account)
        {

            // Returned even on failure, holding whatever status, desc and accounts were read
            // before the exception.
            PublicAccountListEventArg e = new PublicAccountListEventArg();
            try
            {
                string id;
                lock (mutex)
                {
                    id = (this.id++).ToString();
                }
                string sendMsg = "{";
                sendMsg += "\"version\":\"1.0\",";
                sendMsg += "\"id\":\"" + id + "\",";
                sendMsg += "\"type\":\"public_account_industryquery\",";
                sendMsg += "\"action\":\"request\",";
                // sessionid, industry_code and page_no are sent empty and page_size is 10000, so a
                // single request asks for up to 10000 accounts.
                sendMsg += "\"sessionid\":\"\",";
                sendMsg += "\"username\":" + JsonConvert.ToString(account ?? string.Empty) + ",";
                sendMsg += "\"industry_code\":\"\",";
                sendMsg += "\"page_no\":\"\",";
                sendMsg += "\"page_size\":\"10000\"";
                sendMsg += "}";
                string url = ECUrl.Invoke.BaseUrlIm + "/jk/public_account_industryquery/v1.0";
                string strResponse = await GetHttpResponse(url, sendMsg);

                // A reply that is not a JSON object, or a non-numeric status, throws to the outer
                // catch.
                JObject str = JObject.Parse(strResponse);
                if (str["status"] != null)
                {
                    e.status = int.Parse(str["status"].ToString());
                }
                if (str["desc"] != null)
                {
                    e.desc = str["desc"].ToString();
                }
                if (str["data"] != null)
                {
                    // data is reparsed from its text, so it must be a JSON array. Otherwise
                    // JArray.Parse throws to the outer catch and no accounts are added.
                    JArray dataArr = JArray.Parse(str["data"].ToString());
                    for (int index = 0; index < dataArr.Count; ++index)
                    {
                        // Each entry has its own try, so one bad entry (for example a non-numeric
                        // is_auth) is logged and skipped while the rest still load. Add runs last,
                        // so a failing entry is never half added.
                        try
                        {
                            JObject accountObj = JObject.Parse(dataArr[index].ToString());
                            PulicAccountInfo info = new PulicAccountInfo();
                            // Every field is optional; a missing one keeps the default that
                            // PulicAccountInfo gives it.
                            if (accountObj["pubaccount_id"] != null)
                            {
                                info.AccountID = accountObj["pubaccount_id"].ToString();
                            }
                            if (accountObj["pubaccount_name"] != null)
                            {
                                info.Name = accountObj["pubaccount_name"].ToString();
                            }
                            if (accountObj["pubaccount_desc"] != null)
                            {
                                info.Desc = accountObj["pubaccount_desc"].ToString();
                            }
                            if (accountObj["is_auth"] != null)
                            {
                                info.IsAuth = int.Parse(accountObj["is_auth"].ToString());
                            }
                            if (accountObj["is_attend"] != null)
                            {
                                info.IsAttend = int.Parse(accountObj["is_attend"].ToString());
                            }
                            e.InfoList.Add(info);
                        }
                        catch (Exception ex)
                        {
                            Global.Log.Error("parse public account list exceptioned,the reason is:" + ex.Message.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("query public account list failed,the reason is:" + ex.Message.ToString());
            }
            return e;
        }

        /// <summary>
        /// 通过HTTP请求上传文件，并返回文件的ID
        /// </summary>
        /// <param name="filename">文件名称</param>
        /// <param name="data">文件内容</param>
        /// <returns>文件ID</returns>
        public async Task<string> UploadFileToCloud(string filename, byte[] data)
        {
            // An empty string is the failure result returned to callers.
            string fileId = string.Empty;
            try
            {
                // The filename is percent-escaped and appended to the upload URL, so "a b.txt"
                // becomes "a%20b.txt". A null filename is sent as an empty name.
                string gfsUrl = ECUrl.Invoke.UrlUploadFileLocation + Uri.EscapeDataString(filename ?? string.Empty);
                string strResponse = await GetHttpResponse(gfsUrl, data);
                fileId = strResponse;
                // The id is the text between the first <result> and the first </result>; 8 is the
                // length of "<result>". For "<r><result>abc</result></r>", startIndex 3 and
                // endIndex 14 give Substring(11, 3) = "abc".
                int startIndex = fileId.IndexOf("<result>");
                int endIndex = fileId.IndexOf("</result>");
                // With no </result> the length goes negative and Substring throws. A null reply
                // throws at IndexOf. Both end in the catch and return an empty id.
                fileId = fileId.Substring(startIndex + 8, endIndex - startIndex - 8);
                return fileId;
            }
            catch (Exception e)
            {
                fileId = string.Empty;
                Global.Log.Error("upload file failed,the reason is:" + e.Message.ToString());
            }
            return fileId;
        }



        /// <summary>
        /// 下载群主或人员头像
        /// </summary>
        /// <param name="account">群ID</param>
        /// <param name="flag">标识群主还是人员，1群主，其余人员</param>
        /// <returns></returns>
        public async Task<DownloadPhotoEventArgs> DownloadPhoto(string account, int flag)
        {
            // Fields stay at their defaults unless the reply supplies them.
            var args = new DownloadPhotoEventArgs();
            try
            {
                string id;
                lock (mutex)
                {
                    id = (this.id++).ToString();
                }
                string sendMsg = "{";
                sendMsg += "\"version\":\"1.0\",";
                sendMsg += "\"id\":\"" + id + "\",";
                sendMsg += "\"type\":\"m1_contact_photo_query\",";
                sendMsg += "\"action\":\"request\",";
                // flag is sent as a JSON string, so 1 becomes "1".
                sendMsg += "\"flag\":\"" + flag.ToString() + "\",";
                sendMsg += "\"username\":" + JsonConvert.ToString(account ?? string.Empty);
                sendMsg += "}";
                string strResponse = await GetHttpResponse(ECUrl.Invoke.UrlAvaster, sendMsg);

                // There is no break, so every matching property name at any depth is read, and a
                // later occurrence overwrites an earlier one. There is no inner try: a non-numeric
                // status or a null value throws to the outer catch, and fields read before that
                // point are kept.
                JsonReader reader = new JsonTextReader(new StringReader(strResponse));
                while (reader.Read())
                {
                    if (reader.TokenType == JsonToken.PropertyName && reader.Value.ToString() == "photo_type")
                    {
                        reader.Read();
                        args.PhotoType = reader.Value.ToString();
                    }
                    else if (reader.TokenType == JsonToken.PropertyName && reader.Value.ToString() == "photo_content")
                    {
                        reader.Read();
                        args.PhotoContent = reader.Value.ToString();
                    }
                    else if (reader.TokenType == JsonToken.PropertyName && reader.Value.ToString() == "status")
                    {
                        reader.Read();
                        args.Status = int.Parse(reader.Value.ToString());
                    }
                    else if (reader.TokenType == JsonToken.PropertyName && reader.Value.ToString() == "desc")
                    {
                        reader.Read();
                        args.Desc = reader.Value.ToString();
                    }
                    else if (reader.TokenType == JsonToken.PropertyName && reader.Value.ToString() == "timestamp")
                    {
                        reader.Read();
                        args.TimeStamp = reader.Value.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and args is returned with whatever was set before the
                // exception.
                Global.Log.Error(ex.Message.ToString());
            }
            return args;
        }

        /// <summary>
        /// 查询群主是否有更新
        /// </summary>
        /// <param name="account">群ID</param>
        /// <param name="flag">标识群主还是人员，1群主，其余人员</param>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        public async Task<bool> QueryGroupAdminPhoto(string account, int flag, string timestamp)
        {
            // Returns true only when the reply's status and flag both count as 0; every other path
            // returns false.
            try
            {
                string id;
                lock (mutex)
                {
                    id = (this.id++).ToString();
                }
                string sendMsg = "{";
                sendMsg += "\"version\":\"1.0\",";
                sendMsg += "\"id\":\"" + id + "\",";
                sendMsg += "\"type\":\"m1_contact_photo_isUpload\",";
                sendMsg += "\"action\":\"request\",";
                sendMsg += "\"flag\":\"" + flag.ToString() + "\",";
                // timestamp and account are escaped through JsonConvert.ToString, and flag is sent
                // as a string, as in DownloadPhoto.
                sendMsg += "\"timestamp\":" + JsonConvert.ToString(timestamp ?? string.Empty) + ",";
                sendMsg += "\"username\":" + JsonConvert.ToString(account ?? string.Empty);
                sendMsg += "}";
                string strResponse = await GetHttpResponse(ECUrl.Invoke.UrlAvasterUpdate, sendMsg);
                string strInfo = strResponse;
                // An empty or null reply gives false without any parsing.
                if (string.IsNullOrEmpty(strInfo))
                {
                    return false;
                }
                JObject jsonResponse = JObject.Parse(strInfo);
                // Both default to 0, so a reply lacking status is treated as success and one
                // lacking flag as flag 0. For example, {"status":"0"} gives true,
                // {"status":"0","flag":"1"} gives false and {"status":"2"} gives false.
                int status = 0;
                int Newflag = 0;
                if (jsonResponse["status"] != null)
                {
                    status = int.Parse(jsonResponse["status"].ToString());
                }
                if (status != 0)
                {
                    return false;
                }

                if (jsonResponse["flag"] != null)
                {
                    Newflag = int.Parse(jsonResponse["flag"].ToString());
                }

                if (Newflag == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Invalid JSON, or a non-numeric status or flag, is logged and falls through to
                // return false.
                Global.Log.Error(ex.Message.ToString());
            }
            return false;
        }
    }
}
