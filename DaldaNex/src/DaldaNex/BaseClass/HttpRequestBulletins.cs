/*
 * Wraps the bulletin web service. Each instance method builds a JSON body with the global token
 * and the caller's phone number, posts it through YwGetHttpResponse to one of five endpoints, and
 * reads the JSON reply. A reply whose "status" is nonzero counts as failure: list and detail
 * lookups then return null, publishing returns false, and delete and pin return the server's
 * "desc" text. BulletinDataParas is the one record type used both for parsed replies and for
 * publish input. Its FileUrls dictionary holds images as thumbnail-to-original pairs and other
 * files under index keys, and GetBulletinDetail and OnPublishBulletin share that split.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;

using DaldaNex.DataModel;
using DaldaNex.Helper;
using System.Threading.Tasks;
using System.Net.Security;
using System.Web.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace DaldaNex.BaseClass
{
    /// <summary>
    /// Record for one bulletin. Every field is a string as read from the JSON, so counts, times and
    /// flags are never converted. FileUrls maps an image thumbnail to its original, or a decimal
    /// index to an attachment path.
    /// </summary>
    public class BulletinDataParas
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Outline { get; set; }
        public string Content { get; set; }
        public string PublishPerson { get; set; }
        public string PublishDepartment { get; set; }
        public string PublishTime { get; set; }
        public string Creator { get; set; }
        public string ReadCount { get; set; }
        public string Status { get; set; }
        public string Total { get; set; }
        public Dictionary<string, string> FileUrls { get; set; }
        public string PublishScopePerson { get; set; }
        public string PublishScopePosition { get; set; }
        public string PublishScopeDepartment { get; set; }
        public string BulletinType { get; set; }
    }
    public class HttpRequestBulletins : HttpWebRequestBase
    {
        public HttpRequestBulletins()
        {

        }
        /// <summary>
        /// Shared instance returned by Call. It is built when the class is first used, so its URL
        /// fields below are concatenated from ECUrl.Invoke.BaseUrl at that moment and do not follow
        /// later changes to it.
        /// </summary>
        public static HttpRequestBulletins instance = new HttpRequestBulletins();
        public static HttpRequestBulletins Call
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Endpoint addresses are joined once per instance from the base URL, and each method posts
        /// to exactly one of them.
        /// </summary>
        protected string UrlPublishBulletin = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/publishnotice";
        protected string UrlBulletinList = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/shownoticeandrole";
        protected string UrlBulletinDetail = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/shownoticemessage";
        protected string UrlDeleteBulletin = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/deleteNoticePublish";
        protected string UrlMoveBulletinTop = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/setNoticeToTop";

        /// <summary>
        /// Fetches the bulletin summaries for a phone number, filtered by read status. Returns null
        /// on an empty reply or a nonzero status, and an empty list when the reply has no "list"
        /// array. Only id, title, summary text, read status, time and creator are filled.
        /// </summary>
        public List<BulletinDataParas> GetBulletinList(string mobile, string read)
        {
            List<BulletinDataParas> list = new List<BulletinDataParas>();
            JObject postDataobj = new JObject();
            postDataobj.Add("token", Global.Ywtoken);
            postDataobj.Add("phone_no", mobile);
            postDataobj.Add("read_status", read);
            string postData = postDataobj.ToString();

            string response = YwGetHttpResponse(UrlBulletinList, postData);
            if (string.IsNullOrEmpty(response))
            {
                return null;
            }

            JObject accountinfo = JObject.Parse(response);

            // A reply without a "status" key is treated as success. There is no catch in this
            // method, so a non-integer status or a non-JSON reply throws to the caller.
            if (accountinfo["status"] != null)
            {
                int status = int.Parse(accountinfo["status"].ToString());
                if (status != 0)
                {
                    return null;
                }
            }
            if (accountinfo["list"] != null)
            {
                string result = accountinfo["list"].ToString();
                JArray jarray = JArray.Parse(result);
                for (int i = 0; i < jarray.Count; i++)
                {
                    BulletinDataParas info = new BulletinDataParas();

                    string uinfo = jarray[i].ToString();
                    JObject uinfoDic = JObject.Parse(uinfo);
                    if (uinfoDic["ID"] != null)
                        info.Id = uinfoDic["ID"].ToString();
                    if (uinfoDic["TITLE"] != null)
                        info.Title = uinfoDic["TITLE"].ToString();
                    // The list endpoint returns the body under NOTICE_CONTENT and it lands in
                    // Outline, while the detail call fills Content from CONTENT.
                    if (uinfoDic["NOTICE_CONTENT"] != null)
                        info.Outline = uinfoDic["NOTICE_CONTENT"].ToString();
                    if (uinfoDic["READ_STATUS"] != null)
                        info.Status = uinfoDic["READ_STATUS"].ToString();
                    if (uinfoDic["PUBLISH_TIME"] != null)
                        info.PublishTime = uinfoDic["PUBLISH_TIME"].ToString();
                    if (uinfoDic["PHONE_NO"] != null)
                        info.Creator = uinfoDic["PHONE_NO"].ToString();

                    list.Add(info);
                }
            }
            return list;
        }
        /// <summary>
        /// Loads one bulletin by id. The detail fields sit at the top level of the reply, not in a
        /// nested object, so the reply itself is read as the record. Returns null on an empty reply
        /// or nonzero status, and a missing key leaves its field null.
        /// </summary>
        public BulletinDataParas GetBulletinDetail(string mobile, string id)
        {
            JObject postDataobj = new JObject();
            postDataobj.Add("token", Global.Ywtoken);
            postDataobj.Add("phone_no", mobile);
            postDataobj.Add("id", id);
            string postData = postDataobj.ToString();

            string response = YwGetHttpResponse(UrlBulletinDetail, postData);
            if (string.IsNullOrEmpty(response))
            {
                return null;
            }

            JObject accountinfo = JObject.Parse(response);
            if (accountinfo["status"] != null)
            {
                int status = int.Parse(accountinfo["status"].ToString());
                if (status != 0)
                {
                    return null;
                }
            }
            BulletinDataParas info = new BulletinDataParas();
            JObject uinfoDic = accountinfo;
            if (uinfoDic["ID"] != null)
                info.Id = uinfoDic["ID"].ToString();
            if (uinfoDic["TITLE"] != null)
                info.Title = uinfoDic["TITLE"].ToString();
            if (uinfoDic["CONTENT"] != null)
                info.Content = uinfoDic["CONTENT"].ToString();
            if (uinfoDic["READ_STATUS"] != null)
                info.Status = uinfoDic["READ_STATUS"].ToString();
            if (uinfoDic["PUBLISH_TIME"] != null)
                info.PublishTime = uinfoDic["PUBLISH_TIME"].ToString();
            if (uinfoDic["P_NAME"] != null)
                info.PublishPerson = uinfoDic["P_NAME"].ToString();
            if (uinfoDic["READ_COUNT"] != null)
                info.ReadCount = uinfoDic["READ_COUNT"].ToString();
            // "total" is the only lowercase key read here. It fills Total next to READ_COUNT.
            if (uinfoDic["total"] != null)
                info.Total = uinfoDic["total"].ToString();
            if (uinfoDic["G_NAME"] != null)
                info.PublishDepartment = uinfoDic["G_NAME"].ToString();
            if (uinfoDic["IS_EMERGENT"] != null)
                info.BulletinType = uinfoDic["IS_EMERGENT"].ToString();

            // Each PIC_URL element becomes an entry keyed by its thumbnail URL. The value is the
            // original URL, or an empty string when there is none. For example,
            // [{"thumbnail":"a","original":"b"}] yields {"a":"b"}.
            if (uinfoDic["PIC_URL"] != null)
            {
                Dictionary<string, string> Files = new Dictionary<string, string>();
                JArray jarray = JArray.Parse(accountinfo["PIC_URL"].ToString());
                for (int i = 0; i < jarray.Count; i++)
                {
                    // Per-element try: a malformed element, or a repeated thumbnail key
                    // (Dictionary.Add throws), is logged and skipped while the remaining elements
                    // are still read.
                    try
                    {
                        JObject fj = JObject.Parse(jarray[i].ToString());
                        JToken fjobj = fj["thumbnail"];
                        if (fjobj != null)
                        {
                            Files.Add(fjobj.ToString(), "");
                        }
                        if (fj["original"] != null)
                        {
                            Files[fjobj.ToString()] = fj["original"].ToString();
                        }
                    }
                    catch (Exception err)
                    {
                        Global.Log.Error("GetBulletinDetail:" + err.Message);
                    }
                }

                info.FileUrls = Files;
            }

            // Attachments go into the same dictionary as images, created here if PIC_URL was
            // absent. Each is keyed by its array position as a string ("0", "1", ...).
            // OnPublishBulletin uses such numeric keys to send entries back as attachments rather
            // than images.
            if (uinfoDic["ATTACHES"] != null)
            {
                Dictionary<string, string> Files = new Dictionary<string, string>();
                if (info.FileUrls == null)
                    info.FileUrls = Files;
                JArray jarray = JArray.Parse(accountinfo["ATTACHES"].ToString());
                for (int i = 0; i < jarray.Count; i++)
                {
                    try
                    {
                        JObject fj = JObject.Parse(jarray[i].ToString());
                        JToken fjobj = fj["upfile"];
                        if (fjobj != null)
                        {
                            // Add throws if the key already exists, for instance an image
                            // thumbnail stored under "0". That element is then logged and skipped.
                            info.FileUrls.Add(i.ToString(), fjobj.ToString());
                        }
                    }
                    catch (Exception err)
                    {
                        Global.Log.Error("GetBulletinDetail:" + err.Message);
                    }
                }
            }

            return info;
        }
        /// <summary>
        /// Creates a bulletin, or updates the one named by input.Id when isModifed is true; in that
        /// case it sends oprtype "1" plus an "id". Returns true only for a non-empty reply whose
        /// status is 0 or absent. Any exception, including a non-JSON reply, is logged and gives
        /// false. There is no await inside, so all the work finishes synchronously before the task
        /// is returned.
        /// </summary>
        public async Task<bool> OnPublishBulletin(BulletinDataParas input, string mobile, bool isModifed)
        {
            try
            {
                JObject postDataobj = new JObject();
                postDataobj.Add("token", Global.Ywtoken);
                postDataobj.Add("phone_no", mobile);
                postDataobj.Add("title", input.Title);
                postDataobj.Add("content", input.Content);
                postDataobj.Add("publish_role", input.PublishScopePerson);
                postDataobj.Add("publish_position", input.PublishScopePosition);
                postDataobj.Add("publish_scope", input.PublishScopeDepartment);
                postDataobj.Add("oprtype", isModifed ? "1" : "0");
                postDataobj.Add("emergent", input.BulletinType);
                if (isModifed)
                {
                    postDataobj.Add("id", input.Id);
                }

                // FileUrls entries are split into the "image" and "attaches" arrays, each URL
                // prefixed with the download location. An array that stays empty is left out of
                // the request.
                if (input.FileUrls != null)
                {
                    JArray urlArray = new JArray();
                    JArray attachArray = new JArray();
                    foreach (string s in input.FileUrls.Keys)
                    {
                        // An entry keyed by an index is an attachment and is sent as "upfile";
                        // any other entry with an image value is sent as thumbnail and original.
                        int attachIndex;
                        // Example: {"t.png":"o.png"} is sent in image as thumbnail and original if
                        // IsImage accepts "o.png". {"0":"doc.pdf"} is sent in attaches with the
                        // value only. A non-numeric key with a non-image value is also an
                        // attachment, and its key is dropped.
                        if (FilesHelper.IsImage(input.FileUrls[s]) && !int.TryParse(s, out attachIndex))
                        {
                            JObject urlItem = new JObject();
                            urlItem.Add("thumbnail", ECUrl.Invoke.UrlDownloadFileLocation + s);
                            urlItem.Add("original", ECUrl.Invoke.UrlDownloadFileLocation + input.FileUrls[s]);
                            urlArray.Add(urlItem);
                        }
                        else
                        {
                            JObject attachItem = new JObject();
                            attachItem.Add("upfile", ECUrl.Invoke.UrlDownloadFileLocation + input.FileUrls[s]);
                            attachArray.Add(attachItem);
                        }
                    }

                    if (urlArray.Count > 0)
                    {
                        postDataobj.Add("image", urlArray);
                    }
                    if (attachArray.Count > 0)
                    {
                        postDataobj.Add("attaches", attachArray);
                    }
                }

                string postData = postDataobj.ToString();

                string response = YwGetHttpResponse(UrlPublishBulletin, postData);
                if (string.IsNullOrEmpty(response))
                {
                    return false;
                }


                JObject accountinfo = JObject.Parse(response);

                if (accountinfo["status"] != null)
                {
                    int status = int.Parse(accountinfo["status"].ToString());
                    if (status != 0)
                    {
                        return false;
                    }
                }
                return true;

            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                return false;
            }
        }
        /// <summary>
        /// Deletes a bulletin by id. Returns string.Empty on success. Otherwise it returns a fixed
        /// message when the reply is empty, or the server's "desc" text when status is nonzero, so
        /// callers test for an empty string rather than a bool.
        /// </summary>
        public string DeleteBulletin(string mobile, string bulletinId)
        {
            List<BulletinDataParas> list = new List<BulletinDataParas>();
            JObject postDataobj = new JObject();
            postDataobj.Add("token", Global.Ywtoken);
            postDataobj.Add("phone_no", mobile);
            postDataobj.Add("id", bulletinId);
            string postData = postDataobj.ToString();

            string response = YwGetHttpResponse(UrlDeleteBulletin, postData);
            if (string.IsNullOrEmpty(response))
            {
                return "删除公告接口返回空.";
            }

            JObject accountinfo = JObject.Parse(response);

            if (accountinfo["status"] != null)
            {
                int status = int.Parse(accountinfo["status"].ToString());
                if (status != 0)
                {
                    return accountinfo["desc"].ToString();
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Pins a bulletin to the top. Same request body and return convention as DeleteBulletin,
        /// with its own fixed message for an empty reply.
        /// </summary>
        public string MoveBulletinTop(string mobile, string bulletinId)
        {
            List<BulletinDataParas> list = new List<BulletinDataParas>();
            JObject postDataobj = new JObject();
            postDataobj.Add("token", Global.Ywtoken);
            postDataobj.Add("phone_no", mobile);
            postDataobj.Add("id", bulletinId);
            string postData = postDataobj.ToString();

            string response = YwGetHttpResponse(UrlMoveBulletinTop, postData);
            if (string.IsNullOrEmpty(response))
            {
                return "置顶公告接口返回空.";
            }

            JObject accountinfo = JObject.Parse(response);

            if (accountinfo["status"] != null)
            {
                int status = int.Parse(accountinfo["status"].ToString());
                if (status != 0)
                {
                    return accountinfo["desc"].ToString();
                }
            }
            return string.Empty;
        }
    }
}
