/*
 * Defines the result containers that MyHttpClient's request methods return or pass to callers,
 * plus several request methods that call the server. Each async request method takes the next
 * value of the shared id counter under the mutex lock and builds a JSON request string by
 * concatenation. It then awaits GetHttpResponse against a URL from ECUrl.Invoke and reads a status
 * and payload fields from the reply. GetSupportedRobAreas instead builds a JObject with
 * Global.Ywtoken and calls YwGetHttpResponse synchronously. Most failures are caught and logged
 * through Global.Log, and the method returns a failure value such as status 1, false, an empty
 * list or an empty string. RequestNickname differs: its network call is outside its try block, so
 * an error from GetHttpResponse reaches its caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;



using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using DaldaNex.BaseClass;

using System.Threading.Tasks;
using System.Runtime.CompilerServices;//引入继续任务使用
namespace DaldaNex
{
    /// <summary>
    /// 网络请求处理
    /// </summary>
    public partial class MyHttpClient : HttpWebRequestBase
    {
        #region ----------------------------------------- [事件回调定义] -----------------------------------------

        /// <summary>
        /// 调用YW通用事件{status int, desc string}
        /// </summary>
        public class MyEventArgs
        {
            /// <summary>
            /// Status starts at 1, so a result that no code fills in reads as unknown rather than
            /// as success (0).
            /// </summary>
            public MyEventArgs()
            {
                Status = 1;
            }

            /// <summary>
            /// 状态：0成功，1未知
            /// </summary>
            public int Status { get; set; }

            /// <summary>
            /// 错误描述
            /// </summary>
            public string ErrorMsg { get; set; }
        }

        /// <summary>
        /// 调用request_userInfo事件
        /// </summary>
        public class RequestNicknameEventArgs
        {
            /// <summary>
            /// The parameterless constructor leaves status at 0 and nickname null. RequestNickname
            /// uses the two-argument form with status 1, so its result reports failure unless the
            /// reply supplies a status.
            /// </summary>
            public RequestNicknameEventArgs()
            {
            }

            public RequestNicknameEventArgs(string nick, int status)
            {
                this.nickname = nick;
                this.status = status;
            }

            public string nickname
            {
                get;
                set;
            }

            public int status
            {
                get;
                set;

            }
        }


        /// <summary>
        /// 房间信息+成员
        /// </summary>
        public class ChatroomStruct
        {
            /// <summary>
            /// 房间信息   
            /// </summary>
            public ChatroomInfo ChatroomInfo { get; set; } 

            /// <summary>
            /// The list is created up front, so MemberList is an empty list rather than null until
            /// a caller assigns another one through the setter.
            /// </summary>
            private List<ChatroomMemberInfo> _memberList = new List<ChatroomMemberInfo>();
            /// <summary>
            /// 房间成员
            /// </summary>
            public List<ChatroomMemberInfo> MemberList 
            {
                get { return _memberList; }
                set { _memberList = value; } 
            }
        }

       

        /// <summary>
        /// 查询头像回调{status int, desc string}
        /// </summary>
        public class DownloadPhotoEventArgs
        {
            /// <summary>
            /// Status is not preset here, so a new instance reads 0 until a value is assigned.
            /// </summary>
            public int Status { get; set; }

            public string Desc { get; set; }

            public string PhotoType { get; set; }

            public string PhotoContent { get; set; }
            public string TimeStamp { get; set; }
        }

        /// <summary>
        /// 获取公众帐号信息{status int, desc string,PulicAccountInfo info}
        /// </summary>
        public class PublicAccountInfoEventArg
        {
            public int status { get; set; }

            public string desc { get; set; }

            /// <summary>
            /// info starts as a fresh PulicAccountInfo, so a reader gets an object rather than null
            /// even when no account data was filled in.
            /// </summary>
            private PulicAccountInfo _info = new PulicAccountInfo();
            public PulicAccountInfo info
            {
                get { return _info; }
                set { _info = value; }

            }
        }

        /// <summary>
        /// 获取公众帐号列表{status int, desc string,List<PulicAccountInfo> InfoList}
        /// </summary>
        public class PublicAccountListEventArg
        {
            public int status { get; set; }

            public string desc { get; set; }

            /// <summary>
            /// Starts as an empty list, so callers can enumerate InfoList without a null check
            /// unless the setter is given null.
            /// </summary>
            private List<PulicAccountInfo> _infoList = new List<PulicAccountInfo>();
            public List<PulicAccountInfo> InfoList
            {
                get { return _infoList; }
                set { _infoList = value; }

            }
        }

        /// <summary>
        /// 初始化入口{enter_code string,enter_name string,isAdmin bool,status int, desc string}
        /// </summary>
        public class MainEnterEventArgs
        {
            /// <summary>
            /// Every string starts as empty and status starts as 1, so unfilled fields read as
            /// empty text and the result reads as not successful.
            /// </summary>
            public MainEnterEventArgs()
            {
                enter_code = "";
                enter_name = "";
                isAdmin = false;
                status = 1;
                desc = "";
            }

            public string enter_code { get; set; }
            public string enter_name { get; set; }
            public bool isAdmin { get; set; }
            public int status { get; set; }
            public string desc { get; set; }
        }


        /// <summary>
        /// 公众帐号菜单列表
        /// </summary>
        public class QueryPublicAccountMenuEventArgs
        {
            /// <summary>
            /// status is preset to 1 and MenuList starts empty, so a result that was never filled
            /// reports failure with no menus.
            /// </summary>
            public QueryPublicAccountMenuEventArgs()
            {
                status = 1;
            }

            /// <summary>
            /// 0成功，1失败
            /// </summary>
            public int status { get; set; }

            /// <summary>
            /// 描述
            /// </summary>
            public string desc { get; set; }

            private List<PublicMenuInfo> list = new List<PublicMenuInfo>();

            /// <summary>
            /// 菜单列表
            /// </summary>
            public List<PublicMenuInfo> MenuList
            {
                get { return list; }
                set { list = value; }
            }
        }

        /// <summary>
        /// 设置群状态{status int, desc string,RoomJid string}
        /// </summary>
        public class RequestCreateChatroomEventArgs
        {
            /// <summary>
            /// Status starts at 1, and RoomJid and Desc stay null until assigned.
            /// </summary>
            public RequestCreateChatroomEventArgs()
            {
                Status = 1;
            }

            public string RoomJid { get; set; }

            public string Desc { get; set; }

            public int Status { get; set; }
        }



        /// <summary>
        /// No constructor sets defaults, so status and installStatus both start at 0 and
        /// transact_key at null.
        /// </summary>
        public class OperatorAppArgs
        {
            public int status
            {
                get;
                set;
            }
            public int installStatus
            {
                get;
                set;
            }
            public string transact_key { get; set; }            
        }

        /// <summary>
        /// 请求应用Skey
        /// </summary>
        public class QueryAppKeyArgs
        {
            /// <summary>
            /// status has no preset, so it starts at 0, the value other classes here use for
            /// success.
            /// </summary>
            public int status
            {
                get;
                set;
            }
            public string key { get; set; }
            public string vaild { get; set; }            
        }


        public class QueryVersionArgs
        {
            /// <summary>
            /// status starts at 1, so an unfilled result does not read as success (0).
            /// </summary>
            public QueryVersionArgs()
            {
                status = 1;
            }

            /// <summary>
            /// “0成功，1未知
            /// </summary>
            public int status
            {
                get;
                set;
            }
            public string appid { get; set; }

            /// <summary>
            /// One entry of VersionList, with all fields kept as strings exactly as received.
            /// </summary>
            public class VersionInfo
            {
                public string appid { get; set; }
                public string version { get; set; }
                public string remark { get; set; }
                public string datetime { get; set; }
            }

            /// <summary>
            /// VersionList starts as an empty list and is replaced only through its setter.
            /// </summary>
            private List<VersionInfo> _versionList = new List<VersionInfo>();
            public List<VersionInfo> VersionList
            {
                set { _versionList = value; }
                get { return _versionList; }
            }
            

        }

        /// <summary>
        /// Unlike QueryVersionArgs, status is not preset, so a new instance reads 0.
        /// </summary>
        public class QueryAppGradeArgs
        {
            public int status { get; set; }
            public string appid { get; set; }

            /// <summary>
            /// Pairs a grade label with a count. The constructor sets number to 0, which is also
            /// its default.
            /// </summary>
            public class GradeInfo
            {
                public GradeInfo()
                {
                    number = 0;
                }
                public string grade { get; set; }
                public int number { get; set; }                
            }

            /// <summary>
            /// GradeList starts empty and is replaced only through its setter.
            /// </summary>
            private List<GradeInfo> _gradeList = new List<GradeInfo>();
            public List<GradeInfo> GradeList
            {
                set { _gradeList = value; }
                get { return _gradeList; }
            }            
        }

        /// <summary>
        /// status has no preset, so it starts at 0.
        /// </summary>
        public class QueryReviewArgs
        {
            public int status { get; set; }

            /// <summary>
            /// One entry of ReviewList, with every field held as a string.
            /// </summary>
            public class ReviewInfo
            {
                public string mobile { get; set; }
                public string username { get; set; }
                
                public string content { get; set; }    
                public string datetime { get; set; }     
                public string title { get; set; }           
            }

            /// <summary>
            /// ReviewList starts empty and is replaced only through its setter.
            /// </summary>
            private List<ReviewInfo> _reviewList = new List<ReviewInfo>();
            public List<ReviewInfo> ReviewList
            {
                set { _reviewList = value; }
                get { return _reviewList; }
            }            
        }

        /// <summary>
        /// status has no constructor default here, so a new instance reads 0, not 1.
        /// </summary>
        public class QueryAdverArgs
        {
            /// <summary>
            /// 0成功，1失败
            /// </summary>
            public int status { get; set; }
            public string desc { get; set; }        

            /// <summary>
            /// One entry of AdverList: an image address, its id and a message address, all strings.
            /// </summary>
            public class AdverInfo
            {
                public string imageUrl { get; set; }
                public string imageid { get; set; }
                public string messageurl { get; set; }                
            }

            /// <summary>
            /// AdverList starts empty and is replaced only through its setter.
            /// </summary>
            private List<AdverInfo> _adverList = new List<AdverInfo>();
            public List<AdverInfo> AdverList
            {
                set { _adverList = value; }
                get { return _adverList; }
            }   
        }

        /// <summary>
        /// No defaults are set, so status starts at 0 and every string at null.
        /// </summary>
        public class DeviceCustomInfoArgs
        {
           

            public int status { get; set; }
            public string desc { get; set; }
            public string url { get; set; }
            public string optime{ get; set; }

        }

        /// <summary>
        /// status starts at 1, and the room and display fields stay null until assigned.
        /// </summary>
        public class VideoConfInviteArgs
        {
            public VideoConfInviteArgs()
            {
                status = 1;
            }
            /// <summary>
            /// 0成功，1失败
            /// </summary>
            public int status { get; set; }
            public string desc { get; set; }   

            public string roomjid { get; set; }

            public string imageUrl { get; set; }
            public string title { get; set; }

            public string content { get; set; }          
        }


        /// <summary>
        /// status starts at 1. Both lists below start empty, so a caller can count read and unread
        /// entries without null checks.
        /// </summary>
        public class QueryChatroomReadStatusArgs
        {
            public QueryChatroomReadStatusArgs()
            {
                status = 1;

            }

            /// <summary>
            /// 0成功，1失败
            /// </summary>
            public int status { get; set; }
            public string desc { get; set; }

            /// <summary>
            /// Backing list for readList. It is separate from _unreadlist, so an entry added to one
            /// never shows up in the other.
            /// </summary>
            private List<string> _readlist = new List<string>();

            public List<string> readList
            {
                get { return _readlist; }
                set { _readlist = value; }
            }

            /// <summary>
            /// Backing list for unReadList. It starts empty and is replaced only through the
            /// setter.
            /// </summary>
            private List<string> _unreadlist = new List<string>();

            public List<string> unReadList
            {
                get { return _unreadlist; }
                set { _unreadlist = value; }
            }
        
        }

        /// <summary>
        /// A name and value pair, both strings, with no defaults.
        /// </summary>
        public class ShortMessageSettings
        {
            
          
            public string Name { get; set; }
            public string Value { get; set; }
        }

        /// <summary>
        /// Type, Status and TypeDesc are all strings, so any status value is kept exactly as text.
        /// </summary>
        public class PopWinMessageSettings
        {
            public string Type { get; set; }
            public string Status { get; set; }
            public string TypeDesc
            {
                get;
                set;
            }
        }

        /// <summary>
        /// An id and content pair, both held as strings.
        /// </summary>
        public class CommonWords
        {
            public string ID { get; set; }
            public string Content { get; set; }
        }

        /// <summary>
        /// ModelId uses Global.ModelType, while Status stays a string.
        /// </summary>
        public class SwitchSettings
        {
            /// <summary>
            /// 模块标识
            /// </summary>
            public Global.ModelType ModelId { get; set; }
            /// <summary>
            /// 模块名称
            /// </summary>
            public string ModelName { get; set; }
            /// <summary>
            /// 模块状态
            /// </summary>
            public string Status { get; set; }
        }

        #endregion

        #region ----------------------------------------- [数据请求] -----------------------------------------

        /// <summary>
        /// 请求应用报表
        /// </summary>
        //  <returns>0成功 1:失败</returns>
        public async Task<int> ReportOpAction(string account, string opAccount)
        {
            // responseText holds the id from the counter here, not the server reply. status starts
            // at 1, so an empty reply or a reply without "status" returns 1.
            string responseText = "";
            int status = 1;
            try
            {
                int talkId;
                // The counter is read and advanced inside the lock, so two concurrent calls here
                // cannot take the same id.
                lock (mutex)
                {
                    talkId = id;
                    id++;
                    // Id设置到当前的请求里面去
                    responseText = talkId.ToString();

                }

                // Field values are inserted without escaping, so account and opAccount go into the
                // JSON text exactly as passed. Example: id 7, account "a", opAccount "b" gives
                // ...,"id":"7",...,"username":"a","op_type":"1","relation_id":"b",....
                string linecmd = "{";
                linecmd += "\"version\":\"2.0\",";
                linecmd += "\"id\":\"" + responseText + "\",";
                linecmd += "\"type\":\"report_op_action\",";
                linecmd += "\"action\":\"request\",";
                linecmd += "\"username\":\"" + account + "\",";
                linecmd += "\"op_type\":\"1\",";
                linecmd += "\"relation_id\":\"" + opAccount + "\",";
                linecmd += "\"resource\":\"" + DaldaNex.Helper.ConfigManager.ResourceKey + "\"";
                linecmd += "}";


                // The reply must be a JSON object. A parse error, or a "status" value that
                // int.Parse rejects, lands in the catch block below.
                string result = await GetHttpResponse(ECUrl.Invoke.UrlReportOpAction, linecmd);
                string responseJson = result;
                //ok
                if (!string.IsNullOrEmpty(responseJson))
                {
                    // Only "status" is read. Any other fields in the reply are ignored.
                    JObject jb = JObject.Parse(responseJson);
                    if (jb["status"] != null)
                        status = int.Parse(jb["status"].ToString()); 
                }
            }
            catch (Exception ex)
            {
                // Any exception during the request or parsing makes the method return 1.
                status = 1;

                Global.Log.Error("query app adver failed,the reason is:" + ex.Message.ToString());
            }

            return status;
        }

        /// <summary>
        /// 获取支持备选人群的数据
        /// </summary>
        /// <param name="phone_no"></param>
        /// <returns></returns>
        public List<CommonReturnParas> GetSupportedRobAreas(string phone_no )
        {
            // data is returned in every path, so the caller always gets a list, possibly empty.
            List<CommonReturnParas> data = new List<CommonReturnParas>();
            try
            {
                // The request body is a JObject with the token and the phone number. Its ToString
                // output is the parameter string passed to YwGetHttpResponse.
                JObject reqParas = new JObject();
                reqParas.Add("token", Global.Ywtoken);
                reqParas.Add("phone_no", phone_no);
                string strParas = reqParas.ToString();

                // This call is synchronous, unlike the awaited GetHttpResponse calls in the other
                // methods here.
                string responseJson = YwGetHttpResponse(ECUrl.Invoke.UrlQuestionRob, strParas, false);

                if (string.IsNullOrEmpty(responseJson))
                {
                    Global.Log.Error("调用 getQuestionRobWarning 返回内容为空！");
                    return data;
                }

                JObject jb = JObject.Parse(responseJson);
                string status="";
                // A reply without "status" is not treated as an error and goes on to read "list".
                // Only a present status other than the text "0" returns early with an empty list.
                if (jb["status"] != null)
                {
                    status = jb["status"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error("调用 getQuestionRobWarning 接口状态错误！");
                        return data ;
                    }
                }
                
                

                // A missing "list" gives an empty result, the same as a failed status.
                if (jb["list"]!=null )
                {
                    string listValue = jb["list"].ToString();

                    JArray ja = JArray.Parse(listValue);
                    

                    // Entries are added one at a time. If a later element fails to parse, the
                    // catch block runs and the entries already added are still returned.
                    for (int i = 0; i < ja.Count; i++)
                    {
                        CommonReturnParas ct = new CommonReturnParas();
                        string strRetParas = ja[i].ToString();
                        JObject jbRet = JObject.Parse(strRetParas);
                        // Each element is turned into text and parsed again as a JObject. A
                        // missing GROUP_NAME or GROUP_ID leaves that field at the new object's
                        // default, and the entry is still added.
                        if (jbRet["GROUP_NAME"] != null)
                        {
                            ct.Name = jbRet["GROUP_NAME"].ToString(); 
                        }

                        if (jbRet["GROUP_ID"] != null)
                        {
                            ct.Value= jbRet["GROUP_ID"].ToString();
                        }

                        // Every element that parses is added, even one with neither field, so the
                        // list length matches the number of elements that parsed.
                        data.Add(ct);
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Only the message is logged. The partial or empty list is returned.
                Global.Log.Error("调用 getQuestionRobWarning 接口异常：" + ex.Message.ToString());
            }

            return data;
        }

        #endregion

        #region ----------------------------------------- [私有] -----------------------------------------

        /// <summary>
        /// 请求昵称
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async Task<RequestNicknameEventArgs> RequestNickname(string account)
        {
            // responseText is the request id as text, not the server reply.
            string responseText = "";
            int talkId;
            // Same id counter as the other methods, taken and advanced under mutex.
            lock (mutex)
            {
                talkId = id;
                id++;
                // Id设置到当前的请求里面去
                responseText = talkId.ToString();
            }

            // Version "1.0" and type "m1_contact_nickname_query". account is inserted unescaped.
            string linecmd = "{";
            linecmd += "\"version\":\"1.0\",";
            linecmd += "\"id\":\"" + responseText + "\",";
            linecmd += "\"type\":\"m1_contact_nickname_query\",";
            linecmd += "\"action\":\"request\",";
            linecmd += "\"username\":\"" + account + "\"";
            linecmd += "}";

            // This await is outside the try block, so an exception from GetHttpResponse goes to
            // the caller instead of producing status 1.
            string responseJson = await GetHttpResponse(ECUrl.Invoke.UrlNickNameQuery, linecmd);

            // Starts as nickname null and status 1. If the reply has no "status" property, the
            // result still reports failure.
            RequestNicknameEventArgs e = new RequestNicknameEventArgs(null, 1);
            try
            {
                // A null responseJson makes the StringReader constructor throw
                // ArgumentNullException, which the catch turns into status 1.
                JsonReader reader = new JsonTextReader(new StringReader(responseJson));
                while (reader.Read())
                {
                    // The reader sees property names at every nesting depth, so a "nickname" or
                    // "status" inside a nested object also matches. When a name appears more than
                    // once, the last value read wins.
                    if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "nickname")
                    {
                        // Moves to the value token after the name. If that value is JSON null,
                        // reader.Value is null, ToString throws, and the catch sets status 1.
                        reader.Read();
                        e.nickname = reader.Value.ToString();
                    }
                    else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "status")
                    {
                        reader.Read();
                        // Works for both a numeric 0 and a string "0" in the reply. A non-integer
                        // value throws and ends with status 1.
                        e.status = int.Parse(reader.Value.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Any nickname read before the failure is kept, and only status is forced to 1.
                e.status = 1;
                Global.Log.Error(ex.Message.ToString());
            }

            return e;
        }

        /// <summary>
        /// 请求头像
        /// </summary>
        /// <param name="account"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public async Task<DownloadPhotoEventArgs> RequestPhoto(string account, int flag)
        {
            // Status is not preset in this class, so it stays 0 when the reply has no "status"
            // property. The caller then sees the same Status value a reply reporting 0 would
            // give. A request or parse that throws sets it to 1.
            DownloadPhotoEventArgs e = new DownloadPhotoEventArgs();
            try
            {
                // Same id counter as the other methods, taken and advanced under mutex.
                int talkId;
                lock (mutex)
                {
                    talkId = id;
                    id++;
                     // Id设置到当前的请求里面去
                }

                string responseText = talkId.ToString();
                string linecmd = "{";
                linecmd += "\"version\":\"1.0\",";
                linecmd += "\"id\":\"" + responseText + "\",";
                linecmd += "\"type\":\"m1_contact_photo_query\",";
                linecmd += "\"action\":\"request\",";
                linecmd += "\"flag\":\"" + flag + "\",";                
                linecmd += "\"username\":\"" + account + "\"";
                linecmd += "}";


                string response = await GetHttpResponse(ECUrl.Invoke.UrlAvaster, linecmd);
                string responseJson = response;

                // The reply is scanned token by token, like RequestNickname. Here the request and
                // the scan are both inside the try block, so a network error also ends with Status
                // 1.
                JsonReader reader = new JsonTextReader(new StringReader(responseJson));
                while (reader.Read())
                {

                    // Five property names are matched at any depth. Each match reads the next
                    // token's value as text, and a later occurrence of the same name overwrites an
                    // earlier one.
                    if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "photo_type")
                        {
                            reader.Read();
                            e.PhotoType = reader.Value.ToString();
                        }                  
                    else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "photo_content") 
                        {
                            reader.Read();
                            e.PhotoContent = reader.Value.ToString();
                        }
                    else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "status")
                        {
                            reader.Read();
                            // A status value that int.Parse rejects throws, and the catch sets
                            // Status to 1 while keeping the fields already filled.
                            e.Status = int.Parse(reader.Value.ToString());
                        }
                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "desc")
                        {
                            reader.Read();
                            e.Desc = reader.Value.ToString();
                        }
                        else if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName && reader.Value.ToString() == "timestamp")
                        {
                            reader.Read();
                            e.TimeStamp = reader.Value.ToString();
                        }
                        
                   }                
                 
                             
            }
            catch (Exception ex)
            {
                // Fields set before the exception, such as PhotoType or PhotoContent, stay in the
                // returned object.
                e.Status = 1;
                Global.Log.Error(ex.Message.ToString());
            }
           
            return e;
        }
        /// <summary>
        /// 是否需要上传MyPhoto
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async Task<bool> IsUpLoadMyPhoto(string account,int flag,string timestamp)
        {
            // bupdate is never changed. It is the return value only for an empty reply or an
            // exception, and in both cases the method returns false.
            bool bupdate = false;
            try
            {
                int talkId;
                lock (mutex)
                {
                    talkId = id;
                    id++;
                    // Id设置到当前的请求里面去
                }

                string responseText = talkId.ToString();

           

               

                string linecmd = "{";
                linecmd += "\"version\":\"1.0\",";
                linecmd += "\"id\":\"" + responseText + "\",";
                linecmd += "\"type\":\"m1_contact_photo_isUpload\",";
                linecmd += "\"action\":\"request\",";
                linecmd += "\"flag\":\"" + flag + "\",";
                linecmd += "\"timestamp\":\"" + timestamp + "\",";
                linecmd += "\"username\":\"" + account + "\"";
                linecmd += "}";

                // The request carries flag and timestamp, and the reply's own "flag" decides the
                // result.
                string result = await GetHttpResponse(ECUrl.Invoke.UrlAvasterUpdate, linecmd);
                string responseJson = result;
               

                // An empty or null reply skips parsing and returns false.
                if (!string.IsNullOrEmpty(responseJson))
                {
                    JObject jb = JObject.Parse(responseJson);
                    // Both default to 0, so a reply with neither "status" nor "flag" returns true.
                    // Example: {} gives status 0 and iflag 0, so the result is true.
                    int status=0; //0更新
                    int iflag=0; //1
                    if (jb["status"] != null)
                    {
                        status = int.Parse(jb["status"].ToString());
                    }

                    // Any nonzero status returns false without looking at "flag".
                    if (status != 0)
                        return false;

                    if (jb["flag"] != null)
                    {
                        iflag= int.Parse(jb["flag"].ToString());
                    }

                    // Only flag 0 returns true. Example: {"status":"0","flag":"1"} returns false.
                    if (iflag == 0)
                        return true;
                    else
                        return false;
               
                }

                
            }
            catch (Exception ex)
            {
                // A parse failure is logged and the method falls through to return false.
                Global.Log.Error(ex.Message.ToString());
                
            }
            return bupdate;
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task<string> UploadFile(string filename, byte[] data)
        {
            // result is returned as an empty string whenever the upload or the extraction throws.
            string result = string.Empty;
            try
            {
                // filename is appended directly to the base upload URL.
                string url = ECUrl.Invoke.UrlUploadFileLocation + filename;

                // This overload sends the raw bytes as the request body.
                string response = await GetHttpResponse(url, data);
                result = response;

                // Only the text between the first "<result>" and the first "</result>" is kept.
                // Example: "<result>abc</result>" gives start 0 and end 11, so Substring(8, 3)
                // returns "abc".
                int start = result.IndexOf("<result>");
                int end = result.IndexOf("</result>");
                // The 8 is the length of "<result>". If "</result>" is missing while "<result>" is
                // present, the length is negative and Substring throws, so the method returns an
                // empty string.
                result = result.Substring(start + 8, end - start - 8);

                // Only this exact text is logged, and it is still returned to the caller as the
                // result.
                if (result.Contains("error!dfs文件操作出错:getStoreStorage fail, errno code: 28"))
                {
                    Global.Log.Error(result);
                }

                return result;
            }
            catch (Exception ex)
            {
                // The caller cannot tell an empty extracted result from a failed upload, because
                // both come back as an empty string.
                result = string.Empty;
                Global.Log.Error("upload file failed,the reason is:" + ex.Message.ToString());
            }

            return result;
        }

        #endregion

    }
}
