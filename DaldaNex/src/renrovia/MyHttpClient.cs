/*
 * Wraps requests to a remote work-order service's REST endpoints. Most methods build a JSON body
 * with Newtonsoft's JObject, usually carrying the shared Global.Ywtoken. They hand it with a URL
 * under ywurl to YwGetHttpResponse and read a top-level "status" field, where 0 means success.
 * List-returning methods then map each element of a response array onto a model object, copying
 * only the keys that are present. An empty reply, a non-zero or missing status, or a parse error
 * is turned into null, false or an empty list rather than thrown, and only some of these paths are
 * logged through Global.Log. The nested classes at the end are plain holders of values, with a few
 * defaults set in constructors or initializers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Security.Policy;
using System.Threading.Tasks;
using agsXMPP;
using agsXMPP.protocol.client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DaldaNex.BaseClass;
using DaldaNex.Helper;


namespace DaldaNex
{
    #region 事件消息定义
    public partial class MyHttpClient
    {
        /// <summary>
        /// 获取易网通工单处理过变动工单接口
        /// </summary>
        /// <returns>返回推送查询运维作业结果</returns>
        public List<ShortProcessFlowLocus> YwShortProcessFlowLocus(string questionId)
        {
           
            // The token is read once, when the call starts, and goes into the request body at that
            // moment.
            string token = Global.Ywtoken;        

            // status stays empty if the reply has no "status" key; then int.Parse("") below throws
            // FormatException, the catch logs it and the method returns null, so a missing status
            // counts as failure.
            string status = string.Empty;

            try
            {
                string url = ywurl + "/throwbill/CXF/rest/spservice/queryShortFlowTrack";

                JObject queryJson = new JObject();
                JArray items = new JArray();

                queryJson.Add("token", token);
                queryJson.Add("sid", questionId);

                string jsonstr = queryJson.ToString();

                // The URL and the JSON text go to YwGetHttpResponse, and its string result is
                // treated as the JSON reply; a null or empty result ends the method with null
                // before any parsing.
                string responsestr = YwGetHttpResponse(url, jsonstr);

               
                //返回结果处理
                if (string.IsNullOrEmpty(responsestr)) { return null; }
                JObject Jdata = JObject.Parse(responsestr);

                if (Jdata["status"] != null)
                {
                    status = Jdata["status"].ToString();
                }
                // Only a status that parses to 0 continues: "0" goes on, "1" returns null, and a
                // non-numeric value throws and is caught below.
                if (int.Parse(status) != 0)
                {
                    return null ;
                }
                // The result can be null or empty: null when the reply has no FLOWLOCUS key, an
                // empty list when FLOWLOCUS is an empty array.
                List<ShortProcessFlowLocus> lstSpFlowLocus = null ;
                if (Jdata["FLOWLOCUS"] != null)
                {
                    lstSpFlowLocus = new List<ShortProcessFlowLocus>();
                    // Each element of FLOWLOCUS becomes one ShortProcessFlowLocus, in array order;
                    // every key is checked before copying, so an absent key leaves that property
                    // at its default.
                    foreach (var item in Jdata["FLOWLOCUS"])
                    {
                        ShortProcessFlowLocus spFlowLocus = new ShortProcessFlowLocus();

                        if (item["SID"] != null)
                        {
                            spFlowLocus.SID = item["SID"].ToString();
                        }

                        if (item["SP_NAME"] != null)
                        {
                            spFlowLocus.SP_NAME = item["SP_NAME"].ToString();
                        }
                        if (item["SERIAL_NO"] != null)
                        {
                            spFlowLocus.SERIAL_NO = item["SERIAL_NO"].ToString();
                        }
                        if (item["PRE_STATUS"] != null)
                        {
                            spFlowLocus.PRE_STATUS = item["PRE_STATUS"].ToString();
                        }
                        if (item["CREATOR_NAME"] != null)
                        {
                            spFlowLocus.CREATOR_NAME = item["CREATOR_NAME"].ToString();
                        }
                        if (item["CUR_STATUS"] != null)
                        {
                            spFlowLocus.CUR_STATUS = item["CUR_STATUS"].ToString();
                        }
                        if (item["FLOW_TIME"] != null)
                        {
                            // DateTime.Parse uses the current culture; a FLOW_TIME it cannot read
                            // throws, the catch returns null, and items already built for earlier
                            // elements are lost with the rest of the list.
                            spFlowLocus.FLOW_TIME = DateTime.Parse(item["FLOW_TIME"].ToString());
                        }

                        if (item["OPR_TYPE"] != null)
                        {
                            spFlowLocus.OPR_TYPE = item["OPR_TYPE"].ToString();
                        }
                        if (item["PRE_HANDLER"] != null)
                        {
                            spFlowLocus.PRE_HANDLER = item["PRE_HANDLER"].ToString();
                        }
                        if (item["PRE_HANDLER_NAME"] != null)
                        {
                            spFlowLocus.PRE_HANDLER_NAME = item["PRE_HANDLER_NAME"].ToString();
                        }
                        if (item["CUR_HANDLER"] != null)
                        {
                            spFlowLocus.CUR_HANDLER = item["CUR_HANDLER"].ToString();
                        }
                        if (item["CUR_HANDLER_NAME"] != null)
                        {
                            spFlowLocus.CUR_HANDLER_NAME = item["CUR_HANDLER_NAME"].ToString();
                        }

                        if (item["REASON"] != null)
                        {
                            spFlowLocus.REASON = item["REASON"].ToString();
                        }

                        lstSpFlowLocus.Add(spFlowLocus);
                    }
                }

                return lstSpFlowLocus;
            }
            catch (Exception ex)
            {
                // Only the method name and exception message are logged; the caller gets the same
                // null as for an empty reply or a non-zero status.
                Global.Log.Error(" functon [" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                return null;
            }


        }

        /// <summary>
        /// Same request and parse pattern as YwShortProcessFlowLocus, against the expert-group
        /// track endpoint, keyed by a group id instead of a work-order id.
        /// </summary>
        public List<FindExpertFlowLocus> FindExpertFlowLocus (string group_id)
        {
            string token = Global.Ywtoken;

            string status = string.Empty;
            try
            {
                string url = ywurl + "/throwbill/CXF/rest/expertService/queryFindExpertTrack";

                JObject queryJson = new JObject();
                JArray items = new JArray();

                queryJson.Add("token", token);
                // group_id is sent exactly as given; unlike YwAddExperts and YwFindExpertOp, no
                // part after '@' is removed here.
                queryJson.Add("group_id", group_id);

                string jsonstr = queryJson.ToString();

                string responsestr = YwGetHttpResponse(url, jsonstr);


                //返回结果处理
                if (string.IsNullOrEmpty(responsestr)) { return null; }
                JObject Jdata = JObject.Parse(responsestr);

                if (Jdata["status"] != null)
                {
                    status = Jdata["status"].ToString();
                }
                if (int.Parse(status) != 0)
                {
                    return null;
                }
                // null when FLOWLOCUS is absent, an empty list when it is an empty array, in the
                // same way as the method above.
                List<FindExpertFlowLocus> lstFindExpFlowLocus = null;
                if (Jdata["FLOWLOCUS"] != null)
                {
                    lstFindExpFlowLocus = new List<FindExpertFlowLocus>();
                    foreach (var item in Jdata["FLOWLOCUS"])
                    {
                        FindExpertFlowLocus FindExpertFlowLocus = new FindExpertFlowLocus();

                        if (item["NAME"] != null)
                        {
                            FindExpertFlowLocus.NAME = item["NAME"].ToString();
                        }
                        if (item["ACCESS_TIME"] != null)
                        {
                            // A bad ACCESS_TIME value throws from DateTime.Parse and, through the
                            // catch, turns the whole result into null.
                            FindExpertFlowLocus.ACCESS_TIME = DateTime.Parse(item["ACCESS_TIME"].ToString());
                        }
                        if (item["TYPE"] != null)
                        {
                            FindExpertFlowLocus.TYPE = item["TYPE"].ToString();
                        }
                        lstFindExpFlowLocus.Add(FindExpertFlowLocus);
                    }
                }

                return lstFindExpFlowLocus;
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                return null;
            }

        }

        /// <summary>
        /// 上报登陆日志信息
        /// 2016-12-19
        /// </summary>
        public bool YwReportLoginInfo(string Account, string soft_version, string terminal_type, string machine_os, string machine_type,  string staff_role = "", string staff_prop = "")
        {
            // status stays empty when the reply lacks "status", so int.Parse below throws and the
            // catch returns false.
            string status = string.Empty;
            try
            {
                // Without an account nothing is sent and false is returned straight away.
                if(string.IsNullOrEmpty(Account))
                {
                    return false;
                }

                // Account is sent as phone_no, machine_type as phone_type and machine_os as
                // phone_os; these renamings must match the server's field names.
                string url = ywurl + "/throwbill/CXF/rest/staffservice/loginlog";

                JObject queryJson = new JObject();
                queryJson.Add("token", Global.Ywtoken);
                queryJson.Add("phone_no", Account);


                // Each optional value is added only when non-empty, so the server receives no key
                // at all rather than an empty string for it.
                if (!string.IsNullOrEmpty(machine_type))
                {
                    queryJson.Add("phone_type", machine_type);
                }
                if (!string.IsNullOrEmpty(soft_version))
                {
                    queryJson.Add("version", soft_version);
                }
                if (!string.IsNullOrEmpty(machine_os))
                {
                    queryJson.Add("phone_os", machine_os);
                }
                if (!string.IsNullOrEmpty(terminal_type))
                {
                    queryJson.Add("terminal_type", terminal_type);
                }

                // staff_role and staff_prop default to "", so they are left out of the body unless
                // a caller passes them.
                if (!String.IsNullOrEmpty(staff_role))
                {
                    queryJson.Add("staff_role", staff_role);
                }

                if (!String.IsNullOrEmpty(staff_prop))
                {
                    queryJson.Add("staff_prop", staff_prop);
                }

                string jsonstr = queryJson.ToString();
                string responsestr = YwGetHttpResponse(url, jsonstr);

                //返回结果处理
                if (string.IsNullOrEmpty(responsestr))
                {
                    return false;
                }

                JObject Jdata = JObject.Parse(responsestr);

                if (Jdata["status"] != null)
                {
                    status = Jdata["status"].ToString();
                }
                if (int.Parse(status) != 0)
                {
                    return false;
                }

                // true only when a reply arrived and its status parsed to 0.
                return true;
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                return false;
            }

        }

        /// <summary>
        /// 添加专家到专家群
        /// </summary>
        public bool YwAddExperts (string account,string room_gid, List<string> users)
        {
            string token = Global.Ywtoken;

            string status = string.Empty;

            string userlist = string.Empty;

            // A null or empty expert list returns false without any request.
            if(users == null || users.Count <=0)
            {
                return false ;
            }

            string strRoomGid = room_gid;
            // Keeps the part before the first '@': "g1@conf" becomes "g1". IndexOf must be greater
            // than 0, so an id with no '@', or one starting with '@', is sent whole. This runs
            // before the try, so a null room_gid throws to the caller instead of returning false.
            if(room_gid.IndexOf("@") > 0)
            {
                strRoomGid = room_gid.Substring(0, room_gid.IndexOf("@"));
            }  

            try
            {
                string url = ywurl + "/throwbill/CXF/rest/expertService/addExpertsToGroup";

                JObject queryJson = new JObject();

                // Users are joined with commas, ["a","b"] giving "a,b"; values are not quoted, so
                // a comma inside a user id would split it.
                string strUsers = string.Join(",",users.ToArray());
                queryJson.Add("token", token);
                queryJson.Add("group_id", strRoomGid);
                queryJson.Add("create_mobile", account);
                queryJson.Add("expertList", strUsers);
                

                string jsonstr = queryJson.ToString();

                string responsestr = YwGetHttpResponse(url, jsonstr);

                //返回结果处理
                if (string.IsNullOrEmpty(responsestr)) { return false; }
                JObject Jdata = JObject.Parse(responsestr);

                // Here a missing status returns false directly instead of going through a parse
                // exception.
                if (Jdata["status"] == null) { return false; }

                status = Jdata["status"].ToString();

                if ( int.Parse(status) != 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // The exception is not logged; the caller only sees false.
                return false;
            }

        }
        
        /// <summary>
        /// 找专家的操作，椐椐操作的类型判断
        /// </summary>
        public bool YwFindExpertOp(string account,string room_gid,string opt_type,List<string> users,MessageCenterRecord expert,string Reason)
        {
            string token = Global.Ywtoken;

            string status = string.Empty;

            string userlist = string.Empty;
            string im_group_id = string.Empty;

            // Same '@' stripping as YwAddExperts, done before the try, so a null room_gid throws
            // to the caller.
            if (room_gid.IndexOf('@') > 0)
            {
                im_group_id = room_gid.Substring(0, room_gid.IndexOf('@'));
            }else
            {
                im_group_id = room_gid ;
            }

            ExpertDetail detail ;

            //首先判断Global里边有没有专家详情 
            if (PagesHelper.ExpFindExpertContentView.detail == null)
            {
                detail = Global.HttpClient.GetExpertDetail(im_group_id);
            }else
            {
                detail = PagesHelper.ExpFindExpertContentView.detail;
            }

            // With no users, copyto is sent as an empty string instead of being left out.
            if (users != null && users.Count > 0)
            {
                userlist = string.Join(",", users.ToArray());
            }
            
            try
            {
                string url = ywurl + "/throwbill/CXF/rest/expertService/handleExpert";

                JObject queryJson = new JObject();

                // The body mixes three sources: umobile and uname come from detail, sname from
                // expert, operator from account; state is always "0". A null detail or expert
                // throws here inside the try and makes the method return false.
                queryJson.Add("token", token);
                queryJson.Add("group_id", im_group_id);
                queryJson.Add("opr_type", opt_type);
                queryJson.Add("umobile", detail.Createor);
                queryJson.Add("uname", detail.Login_Name);
                queryJson.Add("state","0");
                queryJson.Add("sname", expert.Name);
                queryJson.Add("operator", account);
                queryJson.Add("copyto", userlist);
                queryJson.Add("reason", Reason);

                string jsonstr = queryJson.ToString();

                string responsestr = YwGetHttpResponse(url, jsonstr);

                //返回结果处理

                if (string.IsNullOrEmpty(responsestr)) { return false; }
                JObject Jdata = JObject.Parse(responsestr);

                if (Jdata["status"] == null) { return false; }

                status = Jdata["status"].ToString();

                if (int.Parse(status) != 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Failures are not logged here; every path ends in true or false.
                return false;
            }
        }

        /// <summary>
        /// 找专家专家办结请求
        /// </summary>
        public bool ExpertBanjie(string room_gid)
        {
            string token = Global.Ywtoken;

            string status = string.Empty;

            string userlist = string.Empty;
            string im_group_id = string.Empty;

            // The group id must contain '@' after its first character, e.g. "g1@conf" gives "g1";
            // otherwise the error is logged and false is returned without a request.
            if (room_gid.IndexOf('@') > 0)
            {
                im_group_id = room_gid.Substring(0, room_gid.IndexOf('@'));
            }
            else
            {
                Global.Log.Error("找专家办结群组ID有错！");
                return false;
            }
     
            try
            {

                string url = ywurl + "/throwbill/CXF/rest/expertService/handleExpert";

                JObject queryJson = new JObject();

                queryJson.Add("token", token);
                queryJson.Add("group_id", im_group_id);
                // Uses the same handleExpert endpoint as YwFindExpertOp, but sends only token,
                // group_id and the fixed opr_type "17".
                queryJson.Add("opr_type", "17");

                string jsonstr = queryJson.ToString();

                string responsestr = YwGetHttpResponse(url, jsonstr);

                //返回结果处理

                if (string.IsNullOrEmpty(responsestr)) { return false; }
                JObject Jdata = JObject.Parse(responsestr);

                if (Jdata["status"] == null) { return false; }

                status = Jdata["status"].ToString();

                if (int.Parse(status) != 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 传阅中心待办数量查询
        /// </summary>
        /// <returns>返回传阅中心消息</returns>
        public async Task<List<MessageCenterRecord>> YwSyncExpertChuanYue(string account,string question_status,string page_no = "1",string page_size = "100")
        {

            // Task.Run moves the blocking request and parsing onto a thread-pool thread; awaiting
            // it hands back the list, or null on any failure.
            return await Task.Run(() =>
              {
                  //搜索专家到消息中专

                  List<MessageCenterRecord> lstMsgCenterRecord = new List<MessageCenterRecord>();

                  string token = Global.Ywtoken;

                  string status = string.Empty;

                  try
                  {

                      string url = ywurl + "/throwbill/CXF/rest/expertService/expertChuanyuelist";

                      JObject queryJson = new JObject();
                      queryJson.Add("token", token);
                      // account is sent as spreader_id; page_no and page_size are strings and by
                      // default ask for the first page of 100 records.
                      queryJson.Add("spreader_id", account);
                      queryJson.Add("question_status", question_status);
                      queryJson.Add("page_no", page_no);
                      queryJson.Add("page_size", page_size);

                      string jsonstr = queryJson.ToString();

                      string responsestr = YwGetHttpResponse(url, jsonstr);

                      //返回结果处理

                      if (string.IsNullOrEmpty(responsestr)) { return null; }
                      JObject Jdata = JObject.Parse(responsestr);

                      // A missing status returns null directly here, before any parse is tried.
                      if (Jdata["status"] == null) { return null; }

                      status = Jdata["status"].ToString();

                      if (int.Parse(status) != 0)
                      {
                          return null;
                      }



                      // Records are added in DATASOURCE order; keys absent from an element leave
                      // that record's properties at their defaults.
                      if (Jdata["DATASOURCE"] != null)
                      {
                          foreach (var item in Jdata["DATASOURCE"])
                          {
                              MessageCenterRecord mcRecord = new MessageCenterRecord();

                              if (item["QUESTION_ID"] != null)
                              {
                                  mcRecord.QUESTION_ID = item["QUESTION_ID"].ToString();
                              }

                              if (item["CONTENT_CODE"] != null)
                              {
                                  mcRecord.CONTENT_CODE = item["CONTENT_CODE"].ToString();
                              }

                              if (item["QUESTION_CONTENT"] != null)
                              {
                                  mcRecord.QUESTION_CONTENT = item["QUESTION_CONTENT"].ToString();
                              }

                              if (item["SPREADER_NAME"] != null)
                              {
                                  mcRecord.SPREADER_NAME = item["SPREADER_NAME"].ToString();
                              }

                              if (item["SPREADER_MOBILE"] != null)
                              {
                                  mcRecord.SPREADER_MOBILE = item["SPREADER_MOBILE"].ToString();
                              }

                              if (item["BEINSTRUCTER_NAMES"] != null)
                              {
                                  mcRecord.BEINSTRUCTER_NAMES = item["BEINSTRUCTER_NAMES"].ToString();
                              }

                              if (item["BEINSTRUCTER_MOBILES"] != null)
                              {
                                  mcRecord.BEINSTRUCTER_MOBILES = item["BEINSTRUCTER_MOBILES"].ToString();
                              }

                              if (item["QUESTION_STATUS"] != null)
                              {
                                  mcRecord.QUESTION_STATUS = item["QUESTION_STATUS"].ToString();
                              }

                              if (item["QUESTION_STATUS_DESC"] != null)
                              {
                                  mcRecord.QUESTION_STATUS_DESC = item["QUESTION_STATUS_DESC"].ToString();
                              }

                              if (item["ASK_TIME"] != null)
                              {
                                  // An ASK_TIME that DateTime.Parse cannot read throws; the catch
                                  // returns null and discards records already read.
                                  mcRecord.ASK_TIME = DateTime.Parse(item["ASK_TIME"].ToString());
                              }

                              if (item["QUESTION_TITLE"] != null)
                              {
                                  mcRecord.QUESTION_TITLE = item["QUESTION_TITLE"].ToString();
                              }

                              lstMsgCenterRecord.Add(mcRecord);
                          }


                      }

                  }
                  catch (Exception ex)
                  {
                      // Unlike most methods above, this log line has no leading space or brackets
                      // around the method name.
                      Global.Log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name + "failed,the reason is:" + ex.Message.ToString());
                      return null;
                  }

                  // Reached only on success; the list holds one record per DATASOURCE element.
                  return lstMsgCenterRecord;

              });
        }

        /// <summary>
        /// 根据用户的手机号获取IMS系统统计图查询链接
        /// </summary>
        /// <returns>返回统计图的查询链接</returns>
        public string GetStatisticalChartURL(string userPhone)
        {
            // Builds the link text only and sends no request; a null userPhone leaves the phone
            // parameter empty, and the value is appended without URL encoding.
            return ywurl + "/ms/er/static/html/satisfaction.html?phone=" + userPhone;
        }

        /// <summary>
        /// 根据问题单编号查询sso token
        /// </summary>
        /// <returns>返回易网通平台SSO token</returns>
        public String getSSOToken(String questionID)
        {
            // Returned as "" when status is 0 but the reply has no "token" key; null is returned
            // for an empty id, an empty reply, a non-zero or missing status, or any exception.
            string token = string.Empty;
            string status = string.Empty;
            if (string.IsNullOrEmpty(questionID))
            {
                return null;
            }
            // Built outside the try, so if reading ywurl throws here, the exception reaches the
            // caller.
            string url = ywurl + "/throwbill/CXF/rest/staffRelEipService/querytokenInfobyquesitonid";

          
            try
            {
                JObject queryJson = new JObject();
                // Only question_id is sent; unlike the other requests, Global.Ywtoken is not
                // included.
                queryJson.Add("question_id", questionID);

                string jsonstr = queryJson.ToString();

                string responsestr = YwGetHttpResponse(url, jsonstr);

                
                //返回结果处理
                if (string.IsNullOrEmpty(responsestr)) { return null; }
                JObject Jdata = JObject.Parse(responsestr);

                if (Jdata["status"] != null)
                {
                    status = Jdata["status"].ToString();
                }
                if (int.Parse(status) != 0)
                {
                    return null;
                }

                if (Jdata["token"] != null)
                {
                    token = Jdata["token"].ToString();
                  
                }
                
            }
            catch (Exception ex)
            {
                // The exception is swallowed without logging; the caller sees null.
                return null;
            }
            return token;
        }

        /// <summary>
        /// 调用易网通平台查询问题单类别的接口
        /// </summary>
        public List<QestionType> GetQuestionTypeList(string type)
        {
            // Allocated up front, so a reply whose status is missing or not "0" returns this empty
            // list, not null; only an empty reply or an exception returns null.
            List<QestionType> lstQuestionType = new List<QestionType>();
            string status = string.Empty;

            try
            {

                string url = ywurl + "/throwbill/CXF/rest/questionservice/questionclassify";
                string token = Global.Ywtoken;

                JObject queryJson = new JObject();
                queryJson.Add("token", token);
                queryJson.Add("type", type);
                
                string jsonstr = queryJson.ToString();

                string responsestr = YwGetHttpResponse(url, jsonstr);

                //返回结果处理
                if (string.IsNullOrEmpty(responsestr)) { return null; }
                JObject Jdata = JObject.Parse(responsestr);
                string tmp = "";
                if (Jdata["status"] != null)
                {
                    tmp = Jdata["status"].ToString();
                    // Status is compared as text instead of parsed, so a non-numeric value simply
                    // skips the loop; a numeric 0 and the string "0" both print as "0" and pass.
                    if (tmp == "0")
                    {
                        // When status is "0" but "result" is missing, foreach over the null token
                        // throws NullReferenceException, which the catch turns into null.
                        foreach (var item in Jdata["result"])
                        {
                            QestionType qestionType = new QestionType();

                            if (item["ID"] != null)
                            {
                                qestionType.ID = item["ID"].ToString();
                            }
                            if (item["NODE_NAME"] != null)
                            {
                                qestionType.NODE_NAME = item["NODE_NAME"].ToString();
                            }
                            if (item["NODE_LEVEL"] != null)
                            {
                                qestionType.NODE_LEVEL = item["NODE_LEVEL"].ToString();
                            }
                            if (item["ORDERS"] != null)
                            {
                                qestionType.ORDERS = item["ORDERS"].ToString();
                            }

                            if (item["PARENTID"] != null)
                            {
                                qestionType.PARENTID = item["PARENTID"].ToString();
                            }

                            // Items keep the server's order; ORDERS and PARENTID are copied as
                            // strings and not used to sort or nest here.
                            lstQuestionType.Add(qestionType);
                        }

                    }

                }

            }
            catch (Exception ex)
            {
                // Logged with a fixed message instead of the method name; the caller gets null.
                Global.Log.Error("调用问题类别接口异常：" + ex.Message.ToString());
               return null ;
            }

            return lstQuestionType;
        }

        #region 外呼通知、全网外呼发起相关功能
        /// <summary>
        /// Read again on every access, so each request uses ECUrl.Invoke.BaseUrl as it is at call
        /// time; every path here starts with '/', so a base URL ending in '/' yields a double
        /// slash.
        /// </summary>
        private string ywurl { get { return ECUrl.Invoke.BaseUrl; } }

        #endregion

        /// <summary>
        /// Sets no state; the base URL and the token are read from ECUrl and Global at each call.
        /// </summary>
        public MyHttpClient()
        {

        }

        
        /// <summary>
        /// Plain public fields with no constructor, so unset numbers are 0 and unset strings null.
        /// </summary>
        public class RequestLoginEventArgs
        {

            /// <summary>
            /// 返回的状态码
            /// </summary>
            public int Status;

            /// <summary>
            /// 返回的用户名
            /// </summary>
            public string username;

            /// <summary>
            /// 返回的昵称
            /// </summary>
            public string nickname;

            /// <summary>
            /// 返回的手机号码
            /// </summary>
            public string mobile;

            /// <summary>
            /// 返回的sessionId
            /// </summary>
            public string sessionId;

            /// <summary>
            /// 返回的用户角色，多个角色则以“,”符号分隔
            /// </summary>
            public string labels;


            /// <summary>
            /// 返回是否绑定密保
            /// </summary>
            public int isBinding;

            /// <summary>
            /// 返回是否上传头像
            /// </summary>
            public int isUploadImage;

            /// <summary>
            /// IM账号
            /// </summary>
            public string IMAccount;

            /// <summary>
            /// IM密码
            /// </summary>
            public string IMPassword;

            /// <summary>
            /// SIP账户
            /// </summary>
            public string SIPAccount;

            /// <summary>
            /// SIP密码
            /// </summary>
            public string SIPPassword;

            /// <summary>
            ///返回描述 
            /// </summary>
            public string desc;

            /// <summary>
            /// 省份（动态地址名称）
            /// </summary>
            public string Province;
        }

    

        /// <summary>
        /// 企业通讯录升级事件参数，返回从服务器下载的通讯录升级通知事件参数包括下载的情况。
        /// </summary>
        public class CompanyContactUpdatingEventArgs
        {

            /// <summary>
            /// 新版本号
            /// </summary>
            public string version;

            /// <summary>
            /// 返回的状态码
            /// RESPONSE_SUCCESS = 1;//已更新最新版
            /// RESPONSE_IS_UPDATING = 2;//正在升级中
            /// RESPONSE_UPDATING_OVER = 3;//通知升级已完成
            /// </summary>
            public int status;//返回的状态码

            /// <summary>
            /// 当前时间
            /// </summary>
            public string nowtime;

            /// <summary>
            /// 需要发送的总数
            /// </summary>
            public int sendnum;

            /// <summary>
            /// 分包下载的文件组合
            /// </summary>
            public string[] downloadList;

            /// <summary>
            /// 文件总的字节数
            /// </summary>
            public long totalSize;
        }

        /// <summary>
        /// The list starts empty, so a reader sees an empty list by default; the setter still
        /// accepts null.
        /// </summary>
        public class GetAllChatroomEventArgs : MyEventArgs
        {
            private List<ChatroomInfo> _chatroomList = new List<ChatroomInfo>();
            public List<ChatroomInfo> ChatroomList
            {
                get { return _chatroomList; }
                set { _chatroomList = value; }
            }
        }

        #region 升级检测相关

        /// <summary>
        /// isUpdate, IsForced and the three strings are set by whoever raises the event; only the
        /// two defaults below are set here.
        /// </summary>
        public class UpdateCheckedEventArgs
        {
            public int isUpdate;
            public string UpdateVersion;
            public string UpdateDesc;
            public bool IsForced;
            public string url;
            /// <summary>
            /// New instances start with isUpdate 0 and IsForced false; UpdateVersion, UpdateDesc
            /// and url stay null until assigned.
            /// </summary>
            public UpdateCheckedEventArgs()
            {
                IsForced = false;
                isUpdate = 0;
            }
        }

        #endregion

        #region APP平台功能

        public class QueryAppDetailInfoArgs
        {
            /// <summary>
            /// status starts at 1 rather than 0, and info is never null on a new instance, so
            /// readers can use its members without a null check until someone assigns null.
            /// </summary>
            public QueryAppDetailInfoArgs()
            {
                info = new AppDetailInfo();
                status = 1;
            }
            public int status
            {
                get;
                set;
            }
            public AppDetailInfo info
            {
                get;
                set;
            }
        }

        public class QueryAppClassInfoArgs
        {

            public int status
            {
                get;
                set;
            }

            /// <summary>
            /// Starts as an empty list, as in GetAllChatroomEventArgs; status has no initializer
            /// and so defaults to 0, unlike QueryAppDetailInfoArgs.
            /// </summary>
            private List<AppClassInfo> _classList = new List<AppClassInfo>();
            public List<AppClassInfo> ClassList
            {
                get
                {
                    return _classList;
                }
                set
                {
                    _classList = value;
                }
            }
        }

        #endregion

        #endregion
      
    }
}
