/*
 * Extends the partial MyHttpClient with calls that each build a JSON request body, post it to a
 * server endpoint and map the JSON reply onto a bool, an args object or a list of
 * MessageCenterRecord. The chat-room role, read-status and short-message calls go through
 * GetHttpResponse with a version, id, type and action envelope. The first two of these draw their
 * id from a counter kept on the client and guarded by mutex. The consult-list, group-notice and
 * history calls go through YwGetHttpResponse with Global.Ywtoken and the current user name from
 * ConfigManager. Every method catches its own exceptions, so callers get false, null, an empty
 * list or a partly filled result instead of a throw.
 */
using System; 
using System.Collections.Generic; 
using System.Text;
using System.IO; 
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

using log4net; 
using Newtonsoft.Json; 
using Newtonsoft.Json.Linq; 
using DaldaNex.BaseClass;
using DaldaNex.Helper;


namespace DaldaNex{
    public partial class MyHttpClient:HttpWebRequestBase{ 
        /// <summary>
        /// 判断chatroom是否是专家,返回值:是专家返回true,否则false 
        /// </summary>
        public async Task<bool> CheckChatRoomExpertRole(string roomjid, string account){

            // result stays false unless the reply carries status 0 and role 1. A missing role, any
            // other role value or an empty reply all give false.
            var result = false;
            
            try
            {
                
                 string id = "";
                // The id counter is shared by every envelope request on this client, so it is
                // bumped under mutex to give concurrent calls distinct ids. The post-increment
                // sends the old value: with the counter at 7, id "7" is sent and the counter
                // becomes 8.
                lock(mutex)
                {
                    id = (this.id++).ToString();
                }
                var sb = new StringBuilder();
                var sw = new System.IO.StringWriter(sb);
     
                    // The brace block after WriteStartObject is only visual grouping.
                    // WriteEndObject must still come after the last property so the object is
                    // closed before the writer is disposed.
                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                    writer.Formatting = Formatting.Indented;                    
                    writer.WriteStartObject();{                   
                        writer.WritePropertyName("version");
                        writer.WriteValue("1.0");
                        writer.WritePropertyName("id");
                        writer.WriteValue(id.ToString());
                        writer.WritePropertyName("type");
                        writer.WriteValue("check_chatroom_role");
                        writer.WritePropertyName("action");
                        writer.WriteValue("request");
                        writer.WritePropertyName("username");
                        writer.WriteValue(account);
                        writer.WritePropertyName("roomId");
                        writer.WriteValue(roomjid); 
                    }
                    writer.WriteEndObject();    
                    }
                                
                // The body is read from sb after the using block has disposed the JsonTextWriter,
                // so everything it wrote has reached the StringWriter and its builder.
                var body = sb.ToString();
                sw.Close();                    

                 var  readtask = GetHttpResponse(ECUrl.Invoke.UrlCheckChatRoomRole, body);

                var readstring = await readtask;

                string response = readstring;

                if(!string.IsNullOrEmpty(response))
                {                           
                    // retState starts at 1 so a reply with no status counts as failure. A
                    // non-numeric status makes int.Parse throw, and the catch returns false.
                    var retState = 1;
                    var oJson = JObject.Parse(response);
                    if(oJson["status"]!= null)                       
                        retState = int.Parse(oJson["status"].ToString());

                    if(retState == 0)
                    {
                        if(oJson["role"] != null)
                        {
                            var roleState =  int.Parse(oJson["role"].ToString());
                            if(roleState == 1)
                            {
                                result = true;
                            }
                        }
                    }                      
                 } 
            }
            catch (Exception)
            {               
                return false;
            }

            return result;
        }
          

        /// <summary>
        /// Asks the server which members have read a given room message. It fills status, desc and
        /// the read and unread lists from the reply. Fields absent from the reply keep their
        /// defaults, and a parse failure partway leaves whatever was already set, since the catch
        /// only logs and the same object is returned.
        /// </summary>
        public async Task<QueryChatroomReadStatusArgs> QueryChatRoomMsgReadStatus(string roomjid, string msgjid){

            // The result is created outside the try so that it is returned on every path,
            // including an empty reply or an exception.
            var qychatMsgReadArgs = new QueryChatroomReadStatusArgs();

            try
            {
                
                 string id = "";
                lock(mutex)
                {
                    id = (this.id++).ToString();
                }
                var sb = new StringBuilder();
                var sw = new System.IO.StringWriter(sb);
     
                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                    writer.Formatting = Formatting.Indented;                    
                    writer.WriteStartObject();{                   
                        writer.WritePropertyName("version");
                        writer.WriteValue("1.0");
                        writer.WritePropertyName("id");
                        writer.WriteValue(id.ToString());
                        writer.WritePropertyName("type");
                        writer.WriteValue("query_groupmsg_state");
                        writer.WritePropertyName("action");
                        writer.WriteValue("request");
                        writer.WritePropertyName("roomId");
                        writer.WriteValue(roomjid);
                        writer.WritePropertyName("msgId");
                        writer.WriteValue(msgjid); 
                    }
                    writer.WriteEndObject();    
                    }
                                
                var body = sb.ToString();
                sw.Close();                    

                 var  readtask = GetHttpResponse(ECUrl.Invoke.UrlQueryGroupMsg, body);

                var readstring = await readtask;

                string response = readstring;

                if(!string.IsNullOrEmpty(response))
                {                                              
                    var oJson = JObject.Parse(response);
                    if(oJson["status"]!= null)                       
                        qychatMsgReadArgs.status = int.Parse(oJson["status"].ToString());

                    if(oJson["desc"] != null)
                        qychatMsgReadArgs.desc = oJson["desc"].ToString();                    

                    if(oJson["readlist"] != null){
                        // Each array element is stored through ToString, so a JSON string element
                        // gives its plain text and an object element gives its JSON text. Entries
                        // are appended in reply order, and an empty array adds nothing.
                        var readlistjson = JArray.Parse(oJson["readlist"].ToString()); 
                        for(int i = 0;i < readlistjson.Count;i++)
                            qychatMsgReadArgs.readList.Add(readlistjson[i].ToString());                             
                    }

                    if(oJson["noreadlist"] != null){
                        // The noreadlist array is handled the same way as readlist, but feeds
                        // unReadList.
                        var readlistjson = JArray.Parse(oJson["noreadlist"].ToString()); 
                        for(int i = 0;i < readlistjson.Count;i++)
                            qychatMsgReadArgs.unReadList.Add(readlistjson[i].ToString());                             
                    }                 
                }
            }
            catch(Exception ex)
            {
                Global.Log.Error("query conf invite info failed,the reason is:"+ex.Message.ToString()); 
            }

            return qychatMsgReadArgs; 
        }


        #region ------享问相关接口


        /// <summary>
        /// 问题呼出和问题列表接口
        /// </summary>     
        public async Task<List<MessageCenterRecord>> QueryStaffConsultList(string qry_type, string questionstatus, string bindex, string eindex)
        {
            // Returns null when the reply is empty or its status is not 0, and an empty list when
            // the reply has no questions array. After an outer exception it returns whatever
            // records were collected; a reply with no status leaves status empty, int.Parse
            // throws, and the still empty list comes back rather than null.
            var records = new List<MessageCenterRecord>();
            var status = string.Empty;
            try
            {
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/qryquestionlist";

                var Jdata = new JObject();

                Jdata.Add("token", Global.Ywtoken);
                // phone_no and user_id both carry the current user name.
                Jdata.Add("phone_no", ConfigManager.CurrentUserName);
                Jdata.Add("user_id", ConfigManager.CurrentUserName);
                Jdata.Add("qry_type", qry_type);
                Jdata.Add("question_status", questionstatus);
                // bindex and eindex are passed through unchanged as strings; no range check is
                // made here.
                Jdata.Add("start_record_index", bindex);
                Jdata.Add("end_record_index", eindex);
           

                var body = Jdata.ToString();
                var response = YwGetHttpResponse(url, body, false);
                  
                if (string.IsNullOrEmpty(response))
                    return null;

                var oJson = JObject.Parse(response);

                if (oJson["status"] != null)
                    status = oJson["status"].ToString();

                if (int.Parse(status) != 0)
                {
                    return null;
                }

                if (oJson["desc"] != null)
                {
                    var desc =  oJson["desc"].ToString();
                }

                if (oJson["questions"] != null)
                {
                    var record_arry = JArray.Parse(oJson["questions"].ToString());
                    for (int i = 0; i < record_arry.Count; i++)
                    {
                        // Each item has its own try, so one malformed entry is logged and skipped
                        // while the rest of the array is still read. A non-numeric STATUS is one
                        // such case.
                        try
                        {
                            var record_json = JObject.Parse(record_arry[i].ToString());

                            var record = new MessageCenterRecord();

                            // Every record built by this call is typed as a question record,
                            // whatever the reply says.
                            record.RecordType = (int)Global.RecordType.QuestionRecord;

                            if (record_json["QUESTION_ID"] != null)
                                record.QuestionId = record_json["QUESTION_ID"].ToString();

                            if (record_json["GROUP_ID"] != null)
                            {
                                var aacount = record_json["GROUP_ID"].ToString();
                                // An item whose GROUP_ID is present but empty is dropped before it
                                // is added. A non-empty id becomes the room account by appending
                                // Global.ChatRoomDomain, so "1001" becomes "1001" followed by that
                                // domain.
                                if (string.IsNullOrEmpty(aacount))
                                    continue;//服务端测试接口返回错误                              
                                record.Account = aacount + Global.ChatRoomDomain;
                            }

                            if (record_json["CREATE_PHONE_NO"] != null)
                                record.QuestionCname = record_json["CREATE_PHONE_NO"].ToString();
                            if (record_json["QUESTION_DESC"] != null)
                                record.LastMessage = record_json["QUESTION_DESC"].ToString();
                            if (record_json["ARRIVE_DATE"] != null)
                                record.ArriveTime = record_json["ARRIVE_DATE"].ToString();
                            if (record_json["CREATE_DATE"] != null)
                                record.DisplayTime = record_json["CREATE_DATE"].ToString();
                            if (record_json["CREATE_DATES"] != null)
                                record.CreateTime = record_json["CREATE_DATES"].ToString();
                            if (record_json["QUESTION_BUSI_ID"] != null)
                                record.YwQuestionName = record_json["QUESTION_BUSI_ID"].ToString();
                            if (record_json["IS_URGENT"] != null)
                            {
                                var urgent = record_json["IS_URGENT"].ToString();
                                // The urgent flag compares ignoring case, so "y" and "Y" both give
                                // true, and any other text gives false. When IS_URGENT is absent,
                                // the flag keeps the record's default.
                                if (urgent.Equals("Y", StringComparison.OrdinalIgnoreCase))
                                    record.Questionurgent = true;
                                else
                                    record.Questionurgent = false;
                            }
                            if (record_json["STATUS"] != null)
                                record.QuestionState = int.Parse(record_json["STATUS"].ToString());

                            record.AccountType = 2;

                            // IsRobQuestion is true only when ROB_STATE is exactly "0"; "00" or "
                            // 0" give false.
                            if (record_json["ROB_STATE"] != null)
                                record.IsRobQuestion = record_json["ROB_STATE"].ToString() == "0";

                            records.Add(record);
                        }
                        catch (Exception ex)
                        {
                            Global.Log.Error("get questionlist item failed,the reason is:" + ex.Message.ToString());
                            continue;
                        }
                    }
                }               
            }
            catch (Exception exp)
            {
                Global.Log.Error("qryquestionlist failed,the reason is:" + exp.Message.ToString());
            }

            return records;
        }

        /// <summary>
        /// expertgroupnotice 加群后同步通知接口
        /// </summary>
        public async Task<bool> ExpertGroupNotice(string Account, string type)
        {
            // Tells the server that the current user has joined or left a group, according to
            // type. Account is expected in the form groupid@domain.
            string retState = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(Account))
                    return false;

                // The group id is the text before the first "@". An Account with no "@" makes
                // IndexOf return -1, Substring throws, and the catch returns false.
                var sAccount = Account.Substring(0, Account.IndexOf("@"));
                var url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/expertService/expertgroupnotice";

                var Jdata = new JObject();

                Jdata.Add("token", Global.Ywtoken);
                Jdata.Add("phone_no", ConfigManager.CurrentUserName);
                // expert_num is filled with the same current user name as phone_no.
                Jdata.Add("expert_num", ConfigManager.CurrentUserName);
                Jdata.Add("group_id", sAccount);
                Jdata.Add("type", type);

                var body = Jdata.ToString();

                var response = YwGetHttpResponse(url, body, false);

                if (string.IsNullOrEmpty(response))
                    return false;

                var oJson = JObject.Parse(response);

                if (oJson["status"] != null)
                    retState = oJson["status"].ToString();

                // Only status 0 reaches the local chat-room click record update. A missing status
                // leaves retState empty, int.Parse throws, and the method returns false without
                // touching the local record.
                if (int.Parse(retState) != 0)
                {
                    return false;
                }

                // 加群成功后要更新记录
                Global.SQLiteClient.UpdateChatRoomClickRecord(Account, "1");

                return true;
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                return false;
            }
        }


        /// <summary>
        /// Sends one message text from sender to every number in sendee. It returns true only when
        /// the reply status is 0. A null or empty sender or a null sendee returns false before any
        /// request is built.
        /// </summary>
        public async Task<bool> SendShortMessage(string sender, List<string> sendee, string mymessage)
        {
            var retState = string.Empty;

            try
            { 
                var data = new JObject();
                JArray  jarray = new JArray();
                JObject mobile;

                if (string.IsNullOrEmpty(sender))
                    return false;
                if (sendee == null)
                    return false;

                // The envelope id is a fixed string here instead of the shared counter. appid and
                // biz_type are sent as the constants given.
                data.Add("id", "123456");
                data.Add("version", "1.0");
                data.Add("action", "request");
                data.Add("type", "send_short_message");
                data.Add("appid", "com.cymera.yiwenpc");
                data.Add("biz_type", "3706");

                data.Add("sender", sender);

                // Each recipient becomes its own object holding a to_mobile key, so two numbers
                // give an array of two objects. An empty sendee list still sends a request, with
                // an empty array.
                foreach (var item in sendee)
                {
                    mobile = new JObject();
                    mobile.Add("to_mobile", item);
                    jarray.Add(mobile);
                }
				

                // JObject keeps properties in the order they are added, so the body lists
                // to_mobile after the envelope fields and before message.
                data.Add("to_mobile", jarray);//jarray必须最后添加
                data.Add("message", mymessage);//必须添加

                var body = data.ToString();

                var readtask = this.GetHttpResponse(ECUrl.Invoke.UrlSendShortMessage, body);

                var readstring = await readtask;

                string response = readstring;

                // A null or empty reply makes JObject.Parse throw, and the catch turns that into
                // false, as it does a missing or non-numeric status.
                var oJson = JObject.Parse(response);
                if (oJson["status"] != null)
                    retState = oJson["status"].ToString();

                if (int.Parse(retState) != 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                return false;
            }
        }
		
		/// <summary>
        /// 历史搜索
        /// </summary>  
        public async Task<HistoryQueryResulet> QueryHistory(string keyWords, bool IsMine, string start_time,
                                                               string end_time,string type,string subtype,string pageindex,string row)
        {
            // Searches past records for keyWords within the given time range, type and subtype,
            // one page at a time. It returns the paging totals plus the records, or null after any
            // failure.
            var retState = string.Empty;
            // The token is read once at the start, so the whole request uses the value current
            // when the search began.
            var ywToken = Global.Ywtoken;

            var historyre = new HistoryQueryResulet();

            try
            {
                var url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/qryHistory";
              
                var Jdata = new JObject();
                JArray jarray = new JArray();

                Jdata.Add("token", ywToken);
                Jdata.Add("phone_no", ConfigManager.CurrentUserName);
                Jdata.Add("keyword", keyWords);
                Jdata.Add("startTime", start_time);
                Jdata.Add("endTime", end_time);
                Jdata.Add("phoneNumber", ConfigManager.CurrentUserName);

                Jdata.Add("type", type);
                Jdata.Add("subtype", subtype);

                // pageindex is sent as "start" and row as "row", both as given strings.
                Jdata.Add("start", pageindex);
                Jdata.Add("row", row);

                // onlyme is "y" to limit results to the current user, and an empty string for all
                // users.
                var isMine = IsMine ? "y" : string.Empty;
                Jdata.Add("onlyme", isMine);

                var body = Jdata.ToString();

                var response = YwGetHttpResponse(url, body, false);

                // On an empty reply or a non-zero status, MyMessageBox.Show is called with an
                // error text and the method returns null. Callers must handle null as well as a
                // result with an empty list.
                if (string.IsNullOrEmpty(response))
                {
                    MyMessageBox.Show("历史搜索接口有问题，请联系管理员!", "", "");
                    return null;
                }

                var oJson = JObject.Parse(response);

                if (oJson["status"] != null)
                    retState = oJson["status"].ToString();

                // A reply with no status leaves retState empty, and int.Parse then throws. That
                // case goes to the catch and returns null without the message box.
                if (int.Parse(retState) != 0)
                {
                    MyMessageBox.Show("历史搜索接口返回错误，请联系管理员!", "", "");
                    return null;
                }

                // count, role_code, sum and totalCount are copied as strings without parsing or
                // checking.
                if (oJson["count"] != null)
                    historyre.Count = oJson["count"].ToString();
                if (oJson["role_code"] != null)
                    historyre.Role_code = oJson["role_code"].ToString();
                if (oJson["sum"] != null)
                    historyre.Sum = oJson["sum"].ToString();
                if (oJson["totalCount"] != null)
                    historyre.TotalCount = oJson["totalCount"].ToString();

                var records = new List<MessageCenterRecord>();
            
                if (oJson["result"] != null)
                {
                    var questions = JArray.Parse(oJson["result"].ToString());
                    // There is no per-item try here, unlike the consult list. A non-numeric
                    // DATA_TYPE or STATUS in any one item aborts the whole search and returns null
                    // from the catch.
                    foreach (var question in questions)
                    {
                        var record = new MessageCenterRecord();            

                        // RecordType from DATA_TYPE decides below which fields supply QuestionId
                        // and LastMessage.
                        if (question["DATA_TYPE"] != null)
                            record.RecordType = int.Parse(question["DATA_TYPE"].ToString());

                        if (question["CRTIME"] != null)
                            record.DisplayTime = question["CRTIME"].ToString();
                        
                        if (question["CRTIMES"] != null)
                            record.CreateTime = question["CRTIMES"].ToString();

                        //应答专家昵称-整体回复中
                        if (question["SP_NAME"] != null)
                        {
                            var spname = question["SP_NAME"].ToString();
                        }

                        //创建者昵称
                        if (question["CREATE_NO"] != null)
                            record.QuestionCname = question["CREATE_NO"].ToString();



                        //当前专家-私聊中
                        if (question["CURRENT_HANDLER_NAME"] != null)
                        {
                            var csphoneno = question["CURRENT_HANDLER_NAME"].ToString();
                        }

                        //区分两种记录
                        if (record.RecordType == (int)Global.RecordType.PrivateRecord)
                        {
                            // Private records take their id from SID and their text from
                            // SP_CONTENT, while question records use QUESTION_ID and
                            // QUESTION_DESC. A record of any other type gets neither field set.
                            if (question["SID"] != null)
                                record.QuestionId = question["SID"].ToString(); //回复记录q-id
                            if (question["SP_CONTENT"] != null)
                                record.LastMessage = question["SP_CONTENT"].ToString();
                           
                        }
                        else if (record.RecordType == (int)Global.RecordType.QuestionRecord)
                        {
                             if (question["QUESTION_ID"] != null)
                                record.QuestionId = question["QUESTION_ID"].ToString();
                             if (question["QUESTION_DESC"] != null)
                                record.LastMessage = question["QUESTION_DESC"].ToString(); 
                        }

                        // An empty GROUP_ID is not skipped here, so it yields an account made of
                        // Global.ChatRoomDomain alone.
                        if (question["GROUP_ID"] != null)
                            record.Account = question["GROUP_ID"].ToString() + Global.ChatRoomDomain;

                        if (question["STATUS"] != null)
                            record.QuestionState = int.Parse(question["STATUS"].ToString());

                        if (question["ROB_STATE"] != null)
                            record.IsRobQuestion = question["ROB_STATE"].ToString() == "0";

                        // IS_URGENT compares case-sensitively here: "Y" gives true, "N" gives
                        // false, and any other value, such as "y", leaves the record's default.
                        if (question["IS_URGENT"] != null)
                            if (question["IS_URGENT"].ToString().Equals("Y"))
                                record.Questionurgent = true;
                            else if (question["IS_URGENT"].ToString().Equals("N"))
                                record.Questionurgent = false;

                        if (question["TITLE"] != null)
                            record.YwQuestionName = question["TITLE"].ToString();

                        // RN from the reply is kept as QuestionNo as a string.
                        if (question["RN"] != null)
                            record.QuestionNo = question["RN"].ToString();

                        // Questionmark is true only when IS_HOT is exactly "Y".
                        if (question["IS_HOT"] != null)
                            record.Questionmark = question["IS_HOT"].ToString() == "Y" ? true : false;


             

                        records.Add(record);
                    }
                }

                // The list is attached even when the reply had no result array, so a successful
                // search always carries a non-null, possibly empty list.
                historyre.MessageCenterList = records;

                return historyre;

            }
            catch (Exception ex)
            {
                // Any exception in the request or while parsing is logged with the method name and
                // yields null.
                Global.Log.Error(" functon [" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                return null;
            }
        }
        #endregion
      





     }
}
