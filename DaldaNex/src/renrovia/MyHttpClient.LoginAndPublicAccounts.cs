/*
 * Builds JSON request messages by string concatenation for five server calls (primary enterprise
 * lookup, login, public account detail, op-action report and chatroom list), posts each through
 * GetHttpResponse, and parses the reply into a result object. Every method takes a fresh request
 * id from the shared counter under the mutex lock before building its message. Replies are read
 * either by JObject key lookups or by a streaming JsonTextReader scan. Parse failures are caught
 * and reported as status 1. Caller-supplied strings pass through JsonString for quoting and
 * escaping, while fixed values, Global.APPID and ConfigManager.ResourceKey are inserted as they
 * are.
 */
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using DaldaNex.BaseClass;
using DaldaNex.Helper;

namespace DaldaNex
{
    public partial class MyHttpClient
    {


        /// <summary>
        /// 查询当前治理员是否关联了企业
        /// </summary>
        /// <returns></returns>
        public async Task<MainEnterEventArgs> RequestMainEnterInfo(string mobile)
        {
            // Created before the try so the catch block can still return it, carrying status 1 and
            // the exception message.
            MainEnterEventArgs args = new MainEnterEventArgs();
            try
            {
                string id = "";
                // The shared counter is read and advanced under mutex so concurrent requests get
                // distinct ids; id takes the value before the increment, e.g. a counter of 7
                // yields "7" and leaves 8.
                lock (mutex)
                {
                    id = this.id++.ToString();
                }
                // Fixed fields are literal text, while mobile goes through JsonString so it
                // arrives quoted and escaped; accounttype is always "1" here.
                string jsonMsg = "{";
                jsonMsg += "\"version\":\"1.0\",";
                jsonMsg += "\"id\":\"" + id + "\",";
                jsonMsg += "\"type\":\"get_primaryenterinfo\",";
                jsonMsg += "\"action\":\"request\",";
                jsonMsg += "\"accountcode\":" + JsonString(mobile) + ",";
                jsonMsg += "\"accounttype\":\"1\"";
                jsonMsg += "}";
                // Unlike Login, the request itself is awaited inside the try, so a network failure
                // also comes back as status 1 with the exception text.
                string str = await this.GetHttpResponse(ECUrl.Invoke.UrlQueryEnter, jsonMsg);

                string jsonBody = str;
                JObject jobj = JObject.Parse(jsonBody);
                if (jobj["status"] != null)
                {
                    // JToken.ToString gives the same text for a JSON number 0 or a string "0", so
                    // int.Parse accepts both; any non-integer throws into the catch.
                    args.status = int.Parse(jobj["status"].ToString());
                }
                if (jobj["desc"] != null)
                {
                    args.desc = jobj["desc"].ToString();
                }
                if (jobj["enter_code"] != null)
                {
                    args.enter_code = jobj["enter_code"].ToString();
                }
                if (jobj["enter_name"] != null)
                {
                    args.enter_name = jobj["enter_name"].ToString();
                }
                if (jobj["isadmin"] != null)
                {
                    string val = jobj["isadmin"].ToString();
                    // A JSON boolean true prints as "True" through JToken.ToString, while a string
                    // prints as written, so the comparison ignores case; any other value leaves
                    // isAdmin as the constructor set it.
                    if (string.Equals(val, "true", StringComparison.OrdinalIgnoreCase))
                    {
                        args.isAdmin = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Fields parsed before the failure keep their values; only status and desc are
                // overwritten.
                args.status = 1;
                args.desc = ex.Message.ToString();
            }

            return args;
        }

        public async Task<RequestLoginEventArgs> Login(string account, string password, string timeSpan)
        {
            string id = "";
            lock (mutex)
            {
                id = this.id++.ToString();
            }
            // username, password and timestamp are escaped with JsonString, so timeSpan is always
            // sent as a JSON string, whereas Global.APPID is placed between quotes unescaped.
            string jsonMsg = "{";
            jsonMsg += "\"version\":\"1.0\",";
            jsonMsg += "\"id\":\"" + id + "\",";
            jsonMsg += "\"type\":\"m1_contact_easklogin\",";
            jsonMsg += "\"action\":\"request\",";
            jsonMsg += "\"username\":" + JsonString(account) + ",";
            jsonMsg += "\"password\":" + JsonString(password) + ",";
            jsonMsg += "\"appid\":\"" + Global.APPID + "\",";
            jsonMsg += "\"timestamp\":" + JsonString(timeSpan);
            jsonMsg += "}";
            // The request is awaited outside the try block, so an exception from GetHttpResponse
            // reaches the caller instead of becoming Status 1.
            string str = await this.GetHttpResponse(ECUrl.Invoke.UrlRequestLogin, jsonMsg);

            string jsonBody = str;

            RequestLoginEventArgs args = new RequestLoginEventArgs();
            try
            {
                // Streams tokens rather than building a tree: each property name at any nesting
                // depth that matches a listed key triggers one extra Read onto its value, so a
                // later property with the same name overwrites an earlier one.
                using (Newtonsoft.Json.JsonReader reader = new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(jsonBody)))
                {
                    while (reader.Read())
                    {
                        // If a matched value is JSON null, reader.Value is null and ToString
                        // throws, which the catch turns into Status 1.
                        if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "username")
                        {
                            reader.Read();
                            args.username = reader.Value.ToString();
                        }
                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "mobile")
                        {
                            reader.Read();
                            args.mobile = reader.Value.ToString();
                        }
                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "sessionId")
                        {
                            reader.Read();
                            args.sessionId = reader.Value.ToString();
                        }
                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "labels")
                        {
                            reader.Read();
                            args.labels = reader.Value.ToString();
                        }
                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "isBinding")
                        {
                            reader.Read();
                            // isBinding, isUploadImg and status must be integral numbers or
                            // numeric strings; for example 1 and "1" both parse to 1.
                            args.isBinding = int.Parse(reader.Value.ToString());
                        }
                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "isUploadImg")
                        {
                            reader.Read();
                            args.isUploadImage = int.Parse(reader.Value.ToString());
                        }

                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "status")
                        {
                            reader.Read();
                            args.Status = int.Parse(reader.Value.ToString());
                        }
                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "im_username")
                        {
                            reader.Read();
                            args.IMAccount = reader.Value.ToString();
                        }
                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "im_pwd")
                        {
                            reader.Read();
                            args.IMPassword = reader.Value.ToString();
                        }
                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "sip_username")
                        {
                            reader.Read();
                            args.SIPAccount = reader.Value.ToString();
                        }
                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "sip_pwd")
                        {
                            reader.Read();
                            args.SIPPassword = reader.Value.ToString();
                        }
                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "nickname")
                        {
                            reader.Read();
                            args.nickname = reader.Value.ToString();
                        }
                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "desc")
                        {
                            reader.Read();
                            args.desc = reader.Value.ToString();
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // Only the message is logged and Status is set to 1; desc and the other fields
                // keep whatever was read before the failure.
                Global.Log.Error(ex.Message.ToString());
                args.Status = 1;
            }

            return args;

        }

        /// <summary>
        /// 获取公众号详情
        /// </summary>
        /// <param name="account"></param>
        /// <param name="aid"></param>
        /// <returns></returns>
        public async Task<PublicAccountInfoEventArg> RequestPublicAccountInfo(string account, string aid)
        {
            string id = "";
            lock (mutex)
            {
                id = this.id++.ToString();
            }
            // sessionId is always sent empty here; account and aid are escaped through JsonString.
            string jsonMsg = "{";
            jsonMsg += "\"version\":\"1.0\",";
            jsonMsg += "\"id\":\"" + id + "\",";
            jsonMsg += "\"type\":\"public_account_getdetail\",";
            jsonMsg += "\"action\":\"request\",";
            jsonMsg += "\"username\":" + JsonString(account) + ",";
            jsonMsg += "\"pubaccount_id\":" + JsonString(aid) + ",";
            jsonMsg += "\"sessionId\":\"\"";
            jsonMsg += "}";
            string str = await this.GetHttpResponse(ECUrl.Invoke.UrlPublicAccountGetDetail, jsonMsg);

            string jsonBody = str;

            PublicAccountInfoEventArg args = new PublicAccountInfoEventArg();

            try
            {
                // Same streaming scan as Login: names are matched at any depth, the pubaccount_*
                // and is_* values land in args.info, and desc and status go on args itself.
                using (Newtonsoft.Json.JsonReader reader = new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(jsonBody)))
                {
                    while (reader.Read())
                    {
                        if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "desc")
                        {
                            reader.Read();
                            args.desc = reader.Value.ToString();
                        }
                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "pubaccount_id")
                        {
                            reader.Read();
                            args.info.AccountID = reader.Value.ToString();
                        }
                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "pubaccount_name")
                        {
                            reader.Read();
                            args.info.Name = reader.Value.ToString();
                        }
                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "pubaccount_desc")
                        {
                            reader.Read();
                            args.info.Desc = reader.Value.ToString();
                        }
                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "is_auth")
                        {
                            reader.Read();
                            // The is_* flags and status are parsed as integers, so "is_auth":"1"
                            // or "is_auth":1 both set IsAuth to 1, and a non-numeric value ends
                            // the scan through the catch.
                            args.info.IsAuth = int.Parse(reader.Value.ToString());
                        }
                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "is_receive")
                        {
                            reader.Read();
                            args.info.IsReceive = int.Parse(reader.Value.ToString());
                        }

                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "status")
                        {
                            reader.Read();
                            args.status = int.Parse(reader.Value.ToString());
                        }
                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "is_attend")
                        {
                            reader.Read();
                            args.info.IsAttend = int.Parse(reader.Value.ToString());
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // status becomes 1 whatever was parsed before the failure.
                Global.Log.Error(ex.Message.ToString());
                args.status = 1;
            }

            return args;
        }


        /// <summary>
        /// Question record whose constructor sets all six string properties to empty strings, so a
        /// new instance has no null fields until a caller assigns one.
        /// </summary>
        public class YwQuestioninfo
        {
            public YwQuestioninfo()
            {
                this.question_id = "";
                this.create_no = "";
                this.question_title = "";
                this.question_desc = "";
                this.question_date = "";
                this.question_busi = "";
            }
            public string question_id { get; set; }
            public string create_no { get; set; }
            public string question_title { get; set; }
            public string question_desc { get; set; }
            public string question_date { get; set; }

            public string question_busi { get; set; }

        }

        /// <summary>
        /// Result container whose status is a string rather than an int as in the other results;
        /// InfoList starts as an empty list, though its setter can replace it with any list or
        /// null.
        /// </summary>
        public class YwQuestionEventArg
        {
            public string status { get; set; }
            public string desc { get; set; }

            public List<YwQuestioninfo> InfoList { get { return _infoList; } set { this._infoList = value; } }
            private List<YwQuestioninfo> _infoList = new List<YwQuestioninfo>();
        }


        #region 查询应用广告
        /// <summary>
        /// 查询应用广告
        /// </summary>
        /// <param name="account"></param>
        /// <param name="opAccount"></param>
        /// <returns></returns>
        public async Task<int> QueryAppAdver(string account, string opAccount)
        {
            string id = "";
            lock (mutex)
            {
                id = this.id++.ToString();
            }
            // Uses message version 2.0 with op_type fixed to "1"; opAccount becomes relation_id,
            // and ConfigManager.ResourceKey is inserted between quotes without escaping.
            string jsonMsg = "{";
            jsonMsg += "\"version\":\"2.0\",";
            jsonMsg += "\"id\":\"" + id + "\",";
            jsonMsg += "\"type\":\"report_op_action\",";
            jsonMsg += "\"action\":\"request\",";
            jsonMsg += "\"username\":" + JsonString(account) + ",";
            jsonMsg += "\"op_type\":\"1\",";
            jsonMsg += "\"relation_id\":" + JsonString(opAccount) + ",";
            jsonMsg += "\"resource\":\"" + ConfigManager.ResourceKey + "\"";
            jsonMsg += "}";
            string str = await this.GetHttpResponse(ECUrl.Invoke.UrlReportOpAction, jsonMsg);

            string jsonBody = str;
            // Starts at 1, so a null or empty body, a body without status, or a parse error all
            // return 1; only a parsed status replaces it.
            int stAdver = 1;
            try
            {
                if (!string.IsNullOrEmpty(jsonBody))
                {
                    JObject jobj = JObject.Parse(jsonBody);
                    if (jobj["status"] != null)
                    {
                        stAdver = int.Parse(jobj["status"].ToString());
                    }

                }

            }
            catch (Exception ex)
            {
                stAdver = 1;
                Global.Log.Error("query app adver failed,the reason is:" + ex.Message.ToString());
            }

            return stAdver;
        }

        #endregion

        #region 下载图片
        /// <summary>
        /// 查询所有群列表
        /// </summary>
        /// <returns></returns>
        public async Task<GetAllChatroomEventArgs> GetAllChatroomList(string account)
        {
            string id = "";
            lock (mutex)
            {
                id = this.id++.ToString();
            }
            // userJID carries the account through JsonString.
            string jsonMsg = "{";
            jsonMsg += "\"version\":\"1.0\",";
            jsonMsg += "\"id\":\"" + id + "\",";
            jsonMsg += "\"type\":\"m1_chatroom_query\",";
            jsonMsg += "\"action\":\"request\",";
            jsonMsg += "\"userJID\":" + JsonString(account);
            jsonMsg += "}";
            string str = await this.GetHttpResponse(ECUrl.Invoke.UrlChatroomlist, jsonMsg);


            string jsonBody = str;

            GetAllChatroomEventArgs args = new GetAllChatroomEventArgs();

            // Preset to 1 so a reply lacking a status field reports failure even if rooms are
            // listed.
            args.Status = 1;
            try
            {
                JObject jobj = JObject.Parse(jsonBody);
                if (jobj["status"] != null)
                {
                    args.Status = int.Parse(jobj["status"].ToString());
                }
                if (jobj["roomlist"] != null)
                {
                    string roomlistVal = jobj["roomlist"].ToString();
                    // roomlist is printed back to text and reparsed; if it is not an array, or an
                    // entry is not an object, the parse throws, Status becomes 1 and rooms added
                    // before that stay in ChatroomList.
                    JArray jsonArr = JArray.Parse(roomlistVal);
                    for (int i = 0; i < jsonArr.Count; i++)
                    {
                        string val = jsonArr[i].ToString();
                        JObject jobj1 = JObject.Parse(val);
                        // Entries without roomJID are skipped and only the JID is kept, e.g. three
                        // objects with one missing roomJID yield two ChatroomInfo items.
                        if (jobj1["roomJID"] != null)
                        {
                            ChatroomInfo info = new ChatroomInfo();
                            info.RoomJID = jobj1["roomJID"].ToString();
                            args.ChatroomList.Add(info);
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                args.Status = 1;
                args.ErrorMsg = ex.Message.ToString();
            }

            return args;

        }

        #endregion


        #region 编辑，添加，删除地址本联系人

        /// <summary>
        /// Pairs an HttpWebRequest with the bytes meant to be written to its body.
        /// </summary>
        private class RequestArgs
        {
            public HttpWebRequest Request;
            public byte[] PostData;
        }

        /// <summary>
        /// Turns any string into a quoted, escaped JSON literal via JsonConvert.ToString, with null
        /// treated as empty; for example a"b becomes "a\"b" including the outer quotes, and null
        /// becomes "". Every caller places the result directly after a colon, so no quotes are
        /// added around it.
        /// </summary>
        private static string JsonString(string value)
        {
            return Newtonsoft.Json.JsonConvert.ToString(value ?? "");
        }
         #endregion

    }
}
