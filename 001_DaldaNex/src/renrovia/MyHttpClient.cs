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
           
            string token = Global.Ywtoken;        

            string status = string.Empty;

            try
            {
                string url = ywurl + "/throwbill/CXF/rest/spservice/queryShortFlowTrack";

                JObject queryJson = new JObject();
                JArray items = new JArray();

                queryJson.Add("token", token);
                queryJson.Add("sid", questionId);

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
                    return null ;
                }
                List<ShortProcessFlowLocus> lstSpFlowLocus = null ;
                if (Jdata["FLOWLOCUS"] != null)
                {
                    lstSpFlowLocus = new List<ShortProcessFlowLocus>();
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
                Global.Log.Error(" functon [" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                return null;
            }


        }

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
            string status = string.Empty;
            try
            {
                if(string.IsNullOrEmpty(Account))
                {
                    return false;
                }

                string url = ywurl + "/throwbill/CXF/rest/staffservice/loginlog";

                JObject queryJson = new JObject();
                queryJson.Add("token", Global.Ywtoken);
                queryJson.Add("phone_no", Account);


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

            if(users == null || users.Count <=0)
            {
                return false ;
            }

            string strRoomGid = room_gid;
            if(room_gid.IndexOf("@") > 0)
            {
                strRoomGid = room_gid.Substring(0, room_gid.IndexOf("@"));
            }  

            try
            {
                string url = ywurl + "/throwbill/CXF/rest/expertService/addExpertsToGroup";

                JObject queryJson = new JObject();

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

            if (room_gid.IndexOf('@') > 0)
            {
                im_group_id = room_gid.Substring(0, room_gid.IndexOf('@'));
            }else
            {
                im_group_id = room_gid ;
            }

            ExpertDetail detail ;

            //首先判断Global里边有没有专家详情 
            if (Global.ChatPage.detail == null)
            {
                detail = Global.HttpClient.GetExpertDetail(im_group_id);
            }else
            {
                detail = Global.ChatPage.detail;
            }

            if (users != null && users.Count > 0)
            {
                userlist = string.Join(",", users.ToArray());
            }
            
            try
            {
                string url = ywurl + "/throwbill/CXF/rest/expertService/handleExpert";

                JObject queryJson = new JObject();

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
        /// 通过找专家群组获取专家的详情
        /// </summary>
        public ExpertDetail GetExpertDetail( string im_group_id)
        {

            String status = string.Empty;
            if (string.IsNullOrEmpty(im_group_id))
            {
                return null;
            }

            String url = ywurl + "/throwbill/CXF/rest/expertService/detail";


            ExpertDetail expDetail = new ExpertDetail();
            try
            {
                JObject queryJson = new JObject();
                queryJson.Add("token", Global.Ywtoken);
                queryJson.Add("im_group_id", im_group_id); 

                String jsonstr = queryJson.ToString();

                String responsestr = YwGetHttpResponse(url, jsonstr);

                    //返回结果处理
                if (string.IsNullOrEmpty(responsestr)) {return null;}
                JObject Jdata = JObject.Parse(responsestr);

                if (Jdata["status"] != null)
                {
                    status = Jdata["status"].ToString();
                }
                if (int.Parse(status) != 0)
                {
                    return null;
                }

                JObject jResult; 
                if (Jdata["result"] != null)
                {
                    jResult = JObject.Parse(Jdata["result"].ToString());

                    if (jResult["CREATEOR"] != null)
                    {
                        expDetail.Createor = jResult["CREATEOR"].ToString();
                    }
                    if (jResult["ONLINECOUNT"] != null)
                    {
                        expDetail.OnlieCount = jResult["ONLINECOUNT"].ToString();
                    }
                    if (jResult["CREATE_TIME"] != null)
                    {
                        expDetail.Create_Time = jResult["CREATE_TIME"].ToString();
                    }
                    if (jResult["POSITION_NAME"] != null)
                    {
                        expDetail.Position_Name = jResult["POSITION_NAME"].ToString();
                    }
                    if (jResult["LOGIN_NAME"] != null)
                    {
                        expDetail.Login_Name = jResult["LOGIN_NAME"].ToString();
                    }

                }
                   
            }
            catch (Exception ex)
            {
                return null;
            }

            return expDetail;
        }

        /// <summary>
        /// 传阅中心待办数量查询
        /// </summary>
        /// <returns>返回传阅中心消息</returns>
        public async Task<List<MessageCenterRecord>> YwSyncExpertChuanYue(string account,string question_status,string page_no = "1",string page_size = "100")
        {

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
                      queryJson.Add("spreader_id", account);
                      queryJson.Add("question_status", question_status);
                      queryJson.Add("page_no", page_no);
                      queryJson.Add("page_size", page_size);

                      string jsonstr = queryJson.ToString();

                      string responsestr = YwGetHttpResponse(url, jsonstr);

                      //返回结果处理

                      if (string.IsNullOrEmpty(responsestr)) { return null; }
                      JObject Jdata = JObject.Parse(responsestr);

                      if (Jdata["status"] == null) { return null; }

                      status = Jdata["status"].ToString();

                      if (int.Parse(status) != 0)
                      {
                          return null;
                      }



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
                      Global.Log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name + "failed,the reason is:" + ex.Message.ToString());
                      return null;
                  }

                  return lstMsgCenterRecord;

              });
        }

        /// <summary>
        /// 根据用户的手机号获取IMS系统统计图查询链接
        /// </summary>
        /// <returns>返回统计图的查询链接</returns>
        public string GetStatisticalChartURL(string userPhone)
        {
            return "http://eask.example:9090/ms/er/static/html/satisfaction.html?phone=" + userPhone;
        }

        /// <summary>
        /// 根据问题单编号查询sso token
        /// </summary>
        /// <returns>返回易网通平台SSO token</returns>
        public String getSSOToken(String questionID)
        {
            string token = string.Empty;
            string status = string.Empty;
            if (string.IsNullOrEmpty(questionID))
            {
                return null;
            }
            string url = ywurl + "/throwbill/CXF/rest/staffRelEipService/querytokenInfobyquesitonid";

          
            try
            {
                JObject queryJson = new JObject();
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
                return null;
            }
            return token;
        }

        /// <summary>
        /// 设置易网通客户端服务状态
        /// </summary>
        /// <returns>返回易网通客户端服务器状态设置结果</returns>
        public YwHttpRequestResult SetServiceState(string phone_no,string default_service)
        {
            string str = string.Empty;
           
            try
            {
                string url = ywurl + "/throwbill/CXF/rest/workservice/modService";
                string token = Global.Ywtoken;

                JObject queryJson = new JObject();
                queryJson.Add("token", token);
                queryJson.Add("phone_no", phone_no);
                queryJson.Add("default_service", default_service);

                string jsonstr = queryJson.ToString();

                string responsestr = YwGetHttpResponse(url, jsonstr);

                if (string.IsNullOrEmpty(responsestr))
                {
                    return null;
                }

                JObject Jdata = JObject.Parse(responsestr);

                YwHttpRequestResult result = new YwHttpRequestResult();

                string status = "";
                if (Jdata["status"] != null)
                {
                    status = Jdata["status"].ToString();
                    result.status = int.Parse(status);
                }

                if (Jdata["desc"] != null)
                {
                    result.desc =  Jdata["desc"].ToString();
                 
                }

                return result ;
              }
            catch (Exception ex)
            {
                string strDesc = "停止服务";
                if (default_service.Equals("0"))
                {
                    strDesc = "开始服务";
                }
                Global.Log.Error("调用" + strDesc + "接口异常：" + ex.Message.ToString());
                return null;
            }
        }



        /// <summary>
        /// 调用易网通平台查询问题单类别的接口
        /// </summary>
        public List<QestionType> GetQuestionTypeList(string type)
        {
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
                    if (tmp == "0")
                    {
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

                            lstQuestionType.Add(qestionType);
                        }

                    }

                }

            }
            catch (Exception ex)
            {
                Global.Log.Error("调用问题类别接口异常：" + ex.Message.ToString());
               return null ;
            }

            return lstQuestionType;
        }

        private int id = 100000;
        private object mutex = new object();

        #region 外呼通知、全网外呼发起相关功能
        private string ywurl = "http://eask.example:9090";

        #endregion

        public MyHttpClient()
        {

        }

        
        public class MyEventArgs
        {
            public MyEventArgs()
            {
                Status = 1;
            }


            /// <summary>
            /// 返回的状态码
            /// RESPONSE_SUCCESS = 1;//操作成功
            /// RESPONSE_FAIL = -1;//操作失敗
            /// RESPONSE_REQUEST_TIMEROUT = -2;//超时
            /// RESPONSE_REQUEST_ERROR = -3;//错误
            /// RESPONSE_ACCOUNT_FREEZE = -4;//账号已冻结
            /// RESPONSE_ACCOUNT_OR_PWD_ERROR = -5;//账号密码错误
            /// RESPONSE_ACCOUNT_DOES_NOT_EXIT = -6;//指定的账号不存在
            /// RESPONSE_ONLY_MANAGER_HAS_POWER = -7;//当前用户不是管理员
            /// RESPONSE_OUT_OF_USER_MAX_SIZE = -8;//超出房间最大成员数
            /// RESPONSE_ACCOUNT_IS_EXIT = -9;//增加的用户已存在或botjid已经被注册
            /// RESPONSE_ROOMJID_IS_EXIT = -10;//增加的房间已经存在
            /// RESPONSE_NICKNAME_IS_EXIT = -11;//增加的昵称已经存在
            /// RESPONSE_ANONYMOUS_FORBID = -12;//匿名操作被禁止
            /// 
            /// 12-16 运维未设定的情况返回默认的失败信息
            /// </summary>
            public int Status { get; set; }
            /// <summary>
            /// 返回的错误描述信息
            /// </summary>
            public string ErrorMsg { get; set; }
        }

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
        /// 查询昵称事件参数，返回查询昵称通知事件参数包括查询的情况及修改后的昵称。
        /// </summary>
        public class RequestNicknameEventArgs
        {

            public RequestNicknameEventArgs()
            {

            }

            public RequestNicknameEventArgs(string nick, int status)
            {
                this.nickname = nick;
                this.status = status;
            }

            /// <summary>
            /// 昵称
            /// </summary>
            public string nickname
            {
                get;
                set;
            }

            /// <summary>
            /// 返回的状态码
            /// RESPONSE_SUCCESS = 1;//操作成功
            /// RESPONSE_FAIL = -1;//操作失敗
            /// RESPONSE_REQUEST_TIMEROUT = -2;//超时
            /// RESPONSE_REQUEST_ERROR = -3;//错误
            /// RESPONSE_ACCOUNT_FREEZE = -4;//账号已冻结
            /// RESPONSE_ACCOUNT_OR_PWD_ERROR = -5;//账号密码错误
            /// RESPONSE_ACCOUNT_DOES_NOT_EXIT = -6;//指定的账号不存在
            /// RESPONSE_ONLY_MANAGER_HAS_POWER = -7;//当前用户不是管理员
            /// RESPONSE_OUT_OF_USER_MAX_SIZE = -8;//超出房间最大成员数
            /// RESPONSE_ACCOUNT_IS_EXIT = -9;//增加的用户已存在或botjid已经被注册
            /// RESPONSE_ROOMJID_IS_EXIT = -10;//增加的房间已经存在
            /// RESPONSE_NICKNAME_IS_EXIT = -11;//增加的昵称已经存在
            /// RESPONSE_ANONYMOUS_FORBID = -12;//匿名操作被禁止
            /// 
            /// 12-16 运维未设定的情况返回默认的失败信息
            /// </summary>
            public int status { get; set; }

        }


        /// <summary>
        /// 群组通知参数
        /// </summary>
        public class ChatroomStruct
        {
            public ChatroomInfo ChatroomInfo { get; set; }
            private List<ChatroomMemberInfo> _memberList = new List<ChatroomMemberInfo>();
            public List<ChatroomMemberInfo> MemberList
            {
                get { return _memberList; }
                set { _memberList = value; }
            }
        }

        public class GetAllChatroomEventArgs : MyEventArgs
        {
            private List<ChatroomInfo> _chatroomList = new List<ChatroomInfo>();
            public List<ChatroomInfo> ChatroomList
            {
                get { return _chatroomList; }
                set { _chatroomList = value; }
            }
        }




       

        /// <summary>
        /// 下载头像请求的事件参数
        /// </summary>
        public class DownloadPhotoEventArgs
        {

            /// <summary>
            /// 返回的状态码
            /// RESPONSE_SUCCESS = 1;//操作成功
            /// RESPONSE_FAIL = -1;//操作失敗
            /// RESPONSE_REQUEST_TIMEROUT = -2;//超时
            /// RESPONSE_REQUEST_ERROR = -3;//错误
            /// RESPONSE_ACCOUNT_FREEZE = -4;//账号已冻结
            /// RESPONSE_ACCOUNT_OR_PWD_ERROR = -5;//账号密码错误
            /// RESPONSE_ACCOUNT_DOES_NOT_EXIT = -6;//指定的账号不存在
            /// RESPONSE_ONLY_MANAGER_HAS_POWER = -7;//当前用户不是管理员
            /// RESPONSE_OUT_OF_USER_MAX_SIZE = -8;//超出房间最大成员数
            /// RESPONSE_ACCOUNT_IS_EXIT = -9;//增加的用户已存在或botjid已经被注册
            /// RESPONSE_ROOMJID_IS_EXIT = -10;//增加的房间已经存在
            /// RESPONSE_NICKNAME_IS_EXIT = -11;//增加的昵称已经存在
            /// RESPONSE_ANONYMOUS_FORBID = -12;//匿名操作被禁止
            /// 
            /// 12-16 运维未设定的情况返回默认的失败信息
            /// </summary>
            public int Status { get; set; }
            /// <summary>
            /// 返回的错误描述信息
            /// </summary>
            public string Desc { get; set; }

            /// <summary>
            /// 图片类型(“USER”:单个用户头像,“PUBLIC”:公众帐号头像，“ENTRANCE”:企业大门头像，“CHATROOM:群组头像")
            /// </summary>
            public string PhotoType { set; get; }

            /// <summary>
            /// base64字符串
            /// </summary>
            public string PhotoContent { set; get; }

            public string TimeStamp { set; get; }
        }


        #region 升级检测相关

        public class UpdateCheckedEventArgs
        {
            public int isUpdate;
            public string UpdateVersion;
            public string UpdateDesc;
            public bool IsForced;
            public string url;
            public UpdateCheckedEventArgs()
            {
                IsForced = false;
                isUpdate = 0;
            }
        }

        #endregion

        #region 公众号管理部分
        /// <summary>
        /// 查询指定公众账号信息事件参数
        /// </summary>
        public class PublicAccountInfoEventArg
        {
            public int status { get; set; }

            public string desc { get; set; }

            private PulicAccountInfo _info = new PulicAccountInfo();
            public PulicAccountInfo info
            {
                get { return _info; }
                set { _info = value; }
            }

        }

        /// <summary>
        /// 查询指定公众账号信息事件参数
        /// </summary>
        public class PublicAccountListEventArg
        {
            public int status { get; set; }
            public string desc { get; set; }

            private List<PulicAccountInfo> _infoList = new List<PulicAccountInfo>();

            public List<PulicAccountInfo> InfoList
            {
                get { return _infoList; }
                set { _infoList = value; }
            }
        }
        #endregion

        #region 企业号广场功能

        /// <summary>
        /// 查询企业号广场事件参数
        /// </summary>
        public class MainEnterEventArgs
        {
            public MainEnterEventArgs()
            {
                enter_code = "";
                enter_name = "";
                isAdmin = false;
                status = 1;
                desc = "";
            }

            public string enter_code
            {
                get;
                set;

            }

            public string enter_name
            {
                get;
                set;
            }
            public bool isAdmin
            {
                get;
                set;

            }

            public int status
            {
                get;
                set;
            }

            public string desc
            {
                get;
                set;
            }
        }

        #endregion
        #region 公众平台功能

        public class QueryPublicAccountMenuEventArgs
        {

            private List<PublicMenuInfo> list = new List<PublicMenuInfo>();

            public QueryPublicAccountMenuEventArgs()
            {
                status = 1;
            }

            public int status
            {
                set;
                get;
            }
            public string desc
            {
                set;
                get;
            }
            public List<PublicMenuInfo> MenuList
            {
                set
                {
                    list = value;
                }
                get
                {
                    return list;
                }
            }
        }
        #endregion

        #region 会议功能
        /// <summary>
        /// 返回创建会议室的事件参数
        /// </summary>
        public class RequestCreateChatroomEventArgs
        {
            public RequestCreateChatroomEventArgs()
            {
                Status = 1;
            }
            /// <summary>
            /// 房间JID
            /// </summary>
            public string RoomJid
            {
                set;
                get;
            }

            /// <summary>
            /// 网关返回的描述
            /// </summary>
            public string Desc
            {
                set;
                get;
            }

            /// <summary>
            /// 返回的状态码
            /// RESPONSE_SUCCESS = 1;//操作成功
            /// RESPONSE_FAIL = -1;//操作失敗
            /// RESPONSE_REQUEST_TIMEROUT = -2;//超时
            /// RESPONSE_REQUEST_ERROR = -3;//错误
            /// RESPONSE_ACCOUNT_FREEZE = -4;//账号已冻结
            /// RESPONSE_ACCOUNT_OR_PWD_ERROR = -5;//账号密码错误
            /// RESPONSE_ACCOUNT_DOES_NOT_EXIT = -6;//指定的账号不存在
            /// RESPONSE_ONLY_MANAGER_HAS_POWER = -7;//当前用户不是管理员
            /// RESPONSE_OUT_OF_USER_MAX_SIZE = -8;//超出房间最大成员数
            /// RESPONSE_ACCOUNT_IS_EXIT = -9;//增加的用户已存在或botjid已经被注册
            /// RESPONSE_ROOMJID_IS_EXIT = -10;//增加的房间已经存在
            /// RESPONSE_NICKNAME_IS_EXIT = -11;//增加的昵称已经存在
            /// RESPONSE_ANONYMOUS_FORBID = -12;//匿名操作被禁止
            /// 
            /// 12-16 运维未设定的情况返回默认的失败信息
            /// </summary>
            public int Status { get; set; }
            
        }

        /// <summary>
        /// 返回的查询会议室成员的事件参数
        /// </summary>
        public class QueryChatroomMembersEventArgs
        {

            private List<ChatroomMemberInfo> _memberlist = new List<ChatroomMemberInfo>();

            public QueryChatroomMembersEventArgs()
            {
                status = 1;
            }
            public int status
            {
                set;
                get;
            }
            public string desc
            {
                set;
                get;
            }
            public string RoomJid
            {
                set;
                get;
            }

            public List<ChatroomMemberInfo> MemberList
            {
                set
                {
                    _memberlist = value;
                }
                get
                {
                    return _memberlist;
                }
            }
        }
        #endregion

        #region APP平台功能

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

            public string transact_key
            {
                set;
                get;
            }
        }


        public class QueryAppKeyArgs
        {
            public int status
            {
                get;
                set;
            }
            public string key
            {
                get;
                set;
            }

            public string vaild
            {
                get;
                set;
            }
        }

        public class QueryAppDetailInfoArgs
        {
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

        public class QueryVersionArgs
        {
            public class VersionInfo
            {
                /// <summary>
                /// 应用ID
                /// </summary>
                public string appid { get; set; }

                /// <summary>
                /// 版本号
                /// </summary>
                public string version { get; set; }

                /// <summary>
                /// 更新说明
                /// </summary>
                public string remark { get; set; }

                /// <summary>
                /// 时间
                /// </summary>
                public string datetime { get; set; }

            }
            public QueryVersionArgs()
            {
                status = 1;
            }
            public string appid
            {
                set;
                get;
            }
            public int status
            {
                set;
                get;
            }
            private List<VersionInfo> _versionList = new List<VersionInfo>();
            public List<VersionInfo> VersionList
            {
                get
                {
                    return _versionList;
                }
                set
                {
                    _versionList = value;
                }
            }
        }

        public class QueryAppGradeArgs
        {
            public class GradeInfo
            {

                public GradeInfo()
                {

                    number = 0;
                }
                public string grade
                {
                    set;
                    get;
                }

                public int number
                {
                    set;
                    get;
                }
            }
            public int status
            {
                get;
                set;
            }

            public string appid
            {
                set;
                get;
            }

            private List<GradeInfo> _gradeList = new List<GradeInfo>();

            public List<GradeInfo> GradeList
            {
                get
                {
                    return _gradeList;
                }
                set
                {
                    _gradeList = value;
                }
            }
        }

        public class QueryReviewArgs
        {
            public class ReviewInfo
            {
                public string mobile
                {
                    set;
                    get;
                }

                public string username
                {
                    set;
                    get;
                }

                public string content
                {
                    set;
                    get;
                }

                public string datetime
                {
                    set;
                    get;
                }

                public string title
                {
                    set;
                    get;
                }

            }
            public int status
            {
                get;
                set;
            }

            private List<ReviewInfo> _reviewList = new List<ReviewInfo>();

            public List<ReviewInfo> ReviewList
            {
                get
                {
                    return _reviewList;
                }
                set
                {
                    _reviewList = value;
                }
            }
        }

        public class QueryAppClassInfoArgs
        {

            public int status
            {
                get;
                set;
            }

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

        public class QueryAdverArgs
        {
            public class AdverInfo
            {
                /// <summary>
                /// 图片地址
                /// </summary>
                public string imageUrl
                {
                    set;
                    get;
                }

                /// <summary>
                /// 广告id
                /// </summary>
                public string imageid
                {
                    set;
                    get;
                }
                /// <summary>
                /// messageurl
                /// </summary>
                public string messageurl
                {
                    set;
                    get;
                }

            }
            public int status
            {
                get;
                set;
            }

            public string desc
            {
                get;
                set;
            }

            private List<AdverInfo> _adverList = new List<AdverInfo>();

            public List<AdverInfo> AdverList
            {
                get
                {
                    return _adverList;
                }
                set
                {
                    _adverList = value;
                }
            }
        }

        public class DeviceCustomInfoArgs
        {
            public int status
            {
                get;
                set;
            }

            public string desc
            {
                get;
                set;
            }

            public string url
            {
                set;
                get;
            }

            public string optime
            {
                set;
                get;
            }


        }
        #endregion

        #region 视频会议邀请
        public class VideoConfInviteArgs
        {
            public VideoConfInviteArgs()
            {
                status = 1;
            }
            public int status
            {
                set;
                get;
            }
            public string desc
            {
                set;
                get;
            }

            public string roomjid
            {
                set;
                get;
            }
            public string imageUrl
            {
                set;
                get;
            }
            public string title
            {
                set;
                get;
            }
            public string content
            { 
                set;
                get;
            }
        }
        #endregion
        #endregion
      
    }
}
