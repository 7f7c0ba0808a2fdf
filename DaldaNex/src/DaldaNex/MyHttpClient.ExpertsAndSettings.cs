/*
 * Wraps back-end REST calls as methods of the partial MyHttpClient: login reporting, expert
 * groups, service state, question categories, and notice, phrase and switch settings. Each method
 * builds a JObject holding Global.Ywtoken and a phone number, serializes it, and posts it through
 * YwGetHttpResponse with false as the third argument. It then parses the reply with JObject.Parse
 * and checks a status field, where "0" means success. Failures in the request and parsing come
 * back as false, null, or an empty or partial list rather than as exceptions. Shared state read
 * here is ECUrl.Invoke.BaseUrl, Global.Ywtoken and ConfigManager.CurrentUserName, and FindExpertOp
 * also reads a cached expert detail from PagesHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaNex.BaseClass;
using DaldaNex.Helper;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace DaldaNex
{
    public partial class MyHttpClient:HttpWebRequestBase
    {
        #region 工具信息记录
        /// <summary>
        /// 一账通终端工具信息
        /// </summary>
        /// <param name="soft_version">软件版本</param>
        /// <param name="terminal_type">系统用户类型:1 个人客户端，2企业客户端，0 系统管理员</param>
        /// <param name="machine_os">操作系统</param>
        /// <param name="machine_type">机器类型</param>
        /// <param name="mac">mac地址</param>
        public bool ReportLoginInfo(string Account, string soft_version, string terminal_type, string machine_os, string machine_type,string mac,string staff_role="" ,string staff_prop="")
        {
            // Stays empty when the reply has no status key; int.Parse("") then throws
            // FormatException, which the catch logs and turns into false, so a missing status
            // never counts as success.
            string status = string.Empty;
            try
            {
                // Checked inside the try, so an empty account returns false before any request is
                // built.
                if (string.IsNullOrEmpty(Account))
                    return false;
                string ReportLogininfoURL = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/staffservice/loginlog";

                #region  用户登录信息上传
                //用户登录信息上传
                JObject jValue = new JObject();
                // Token and phone_no are always sent; every other field is added only when
                // non-empty, so for example calling with mac = "" sends no mac key at all rather
                // than an empty value.
                jValue.Add("token", Global.Ywtoken);
                jValue.Add("phone_no", Account);
                if (!string.IsNullOrEmpty(machine_type))
                    jValue.Add("phone_type", machine_type);
                if (!string.IsNullOrEmpty(soft_version))
                    jValue.Add("version", soft_version);
                if (!string.IsNullOrEmpty(machine_os))
                    jValue.Add("phone_os", machine_os);
                if (!string.IsNullOrEmpty(terminal_type))
                    jValue.Add("terminal_type", terminal_type);
                if (!string.IsNullOrEmpty(staff_role))
                    jValue.Add("staff_role", staff_role);//员工角色1=抢单员2=专家
                if (!string.IsNullOrEmpty(staff_prop))
                    jValue.Add("staff_prop", staff_prop);//员工类型0=坐席员，1=合作伙伴员工
                if (!string.IsNullOrEmpty(mac))
                    jValue.Add("mac", mac);
                string parm = jValue.ToString();//parm转化为JSON格式的字符串

                // An empty or null reply means nothing usable came back and is reported as false
                // without parsing.
                string uploadResult = YwGetHttpResponse(ReportLogininfoURL, parm, false);
                if (string.IsNullOrEmpty(uploadResult))
                    return false;

                JObject jResult = JObject.Parse(uploadResult);
                if (jResult["status"] != null)
                    status = jResult["status"].ToString();
                // Any numeric status other than 0 is a rejection; a non-numeric status throws and
                // ends in the catch below, also returning false.
                if (int.Parse(status) != 0)
                    return false;
                else
                    return true;
                #endregion
            }
            catch (Exception e)
            {
                // GetCurrentMethod().Name resolves to ReportLoginInfo, so the log line names the
                // failing call without a hard-coded string.
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + e.Message.ToString());
                return false;
            }
        }


        #endregion


        #region 群专家增加
        /// <summary>
        /// 群专家增加
        /// </summary>
        /// <param name="account">创建者</param>
        /// <param name="users">添加人列表</param>
        public bool AddExperts(string account, string room_gid, List<string> users)
        {
            string Ywtoken = Global.Ywtoken;
            string status = string.Empty;
            string QueryExpertInfoResult = string.Empty;

            // A null or empty list returns false before any request, so expertList is never sent
            // empty.
            if (users == null || users.Count <= 0)
                return false;
            string im_group_id = room_gid;
            if (room_gid.IndexOf("@") > 0)
                im_group_id = im_group_id.Substring(0, room_gid.IndexOf("@"));
            try
            {
                string QueryExpertInfoUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/expertService/addExpertsToGroup";
                JObject jValue = new JObject();
                // Users are flattened to one comma-separated string, e.g. ["a","b"] becomes "a,b";
                // expertList is sent as a string, not a JSON array.
                string ListOfModel = String.Join(",", users.ToArray());
                jValue.Add("token", Ywtoken);
                // phone_no is the logged-in user from ConfigManager, while create_mobile is the
                // account argument; the two are set independently.
                jValue.Add("phone_no", ConfigManager.CurrentUserName);
                jValue.Add("group_id", im_group_id);
                jValue.Add("create_mobile", account);
                jValue.Add("expertList", ListOfModel);
                string json = jValue.ToString();//json转化为JSON格式的字符串
                string ReturnResult = YwGetHttpResponse(QueryExpertInfoUrl, json, false);
                if (string.IsNullOrEmpty(ReturnResult))
                    return false;
                JObject ober = JObject.Parse(ReturnResult);
                // Unlike ReportLoginInfo, a missing status is tested explicitly and returns false
                // without relying on int.Parse throwing.
                if (ober["status"] == null)
                    return false;
                status = ober["status"].ToString();
                if (int.Parse(status) != 0)
                    return false;
                else
                    return true;
            }

            catch (Exception e)
            {
                // Any exception, including malformed JSON or a non-numeric status, becomes false;
                // nothing is logged here.
                return false;
            }
        }
        #endregion

        #region 群课题操作

        /// <summary>
        /// 群课题操作
        /// </summary>
        /// <param name="account">发送者					
        /// </param>
        /// <param name="expert">专家的MessageCenterRecord对象</param>
        /// <param name="room_gid">群id</param>
        /// <param name="users">转发人列表</param>
        /// <param name="Reason">原因描述</param>
        /// <param name="opt_type">操作类型：1申请加入2转发课题3列表申请加入4邀请加入 9转让给他人</param>
        /// <returns>true 执行成功</returns>
        /// <returns>false 执行失败</returns>
        public bool FindExpertOp(string account, string room_gid, string opt_type, List<string> users, MessageCenterRecord expert, string Reason)
        {
            string Ywtoken = Global.Ywtoken;
            string status = string.Empty;
            string QueryExpertInfoResult = string.Empty;

            string copyto = string.Empty;
            string im_group_id = string.Empty;
            // Same '@' trimming as AddExperts, done before the try.
            if (room_gid.IndexOf('@') > 0)
                im_group_id = room_gid.Substring(0, room_gid.IndexOf('@'));
            else im_group_id = room_gid;
            // Prefers the detail cached on the find-expert page; a fresh GetExpertDetail request
            // is made only when that cache is null. If both are null, reading detail.Createor
            // below throws inside the try and the method returns false.
            var detail = PagesHelper.ExpFindExpertContentView.detail;
            if (detail == null)
                detail = Global.HttpClient.GetExpertDetail(im_group_id);
            // copyto stays empty when no users are given, so the key is still sent, with an empty
            // value.
            if (users != null && users.Count > 0)
                copyto = String.Join(",", users.ToArray());

            try
            {
                string QueryExpertInfoUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/expertService/handleExpert";
                JObject jValue = new JObject();
                jValue.Add("token", Ywtoken);
                jValue.Add("phone_no", ConfigManager.CurrentUserName);
                jValue.Add("group_id", im_group_id);
                jValue.Add("opr_type", opt_type);
                // umobile and uname are taken from the group detail (its Createor and Login_Name),
                // not from the arguments.
                jValue.Add("umobile", detail.Createor);
                jValue.Add("uname", detail.Login_Name);
                // state is always sent as "0". sname reads expert.Name, so a null expert throws
                // here and the method returns false.
                jValue.Add("state", "0");
                jValue.Add("sname", expert.Name);
                jValue.Add("operator", account);
                jValue.Add("copyto", copyto);
                jValue.Add("reason", Reason);
                string json = jValue.ToString();//json转化为JSON格式的字符串
                string ReturnResult = YwGetHttpResponse(QueryExpertInfoUrl, json, false);
                if (string.IsNullOrEmpty(ReturnResult))
                    return false;
                JObject ober = JObject.Parse(ReturnResult);
                if (ober["status"] == null)
                    return false;
                status = ober["status"].ToString();
                if (int.Parse(status) != 0)
                    return false;
                else
                    return true;
            }
            catch (Exception e)
            {
                // As in AddExperts, every failure inside the try collapses to false without
                // logging.
                return false;
            }
        }
        #endregion

        #region 获取群专家详情
        /// <summary>
        /// 获取群专家详情
        /// </summary>
        /// <param name="im_group_id">群id</param>
        /// <returns>constructed expert detail </returns>
        public ExpertDetail GetExpertDetail(string im_group_id)
        {
            string Ywtoken = Global.Ywtoken;
            string status = string.Empty;
            // An empty id returns null without a request; FindExpertOp then cannot fill umobile
            // and uname.
            if (string.IsNullOrEmpty(im_group_id))
                return null;
            string GetExpertDetailUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/expertService/detail";

            // Created before the request so that a successful reply lacking a result object still
            // returns a non-null model whose properties keep their defaults.
            var Model = new ExpertDetail();
            try
            {
                JObject jValue = new JObject();

                jValue.Add("token", Ywtoken);
                jValue.Add("phone_no", ConfigManager.CurrentUserName);
                jValue.Add("im_group_id", im_group_id);
                string json = jValue.ToString();//json转化为JSON格式的字符串
                string uploadResult = YwGetHttpResponse(GetExpertDetailUrl, json, false);
                if (string.IsNullOrEmpty(uploadResult))
                    return null;
                JObject jResult = JObject.Parse(uploadResult);
                // A missing status leaves status empty, int.Parse throws and the catch returns
                // null; only a status equal to 0 continues.
                if (jResult["status"] != null)
                    status = jResult["status"].ToString();
                //执行结果
                if (int.Parse(status) != 0)
                    return null;
                JObject detail;
                if (jResult["result"] != null)
                {
                    // result is re-serialized and parsed as its own JObject; if it is not an
                    // object, Parse throws and the method returns null.
                    detail = JObject.Parse(jResult["result"].ToString());
                    // Each upper-case key is copied only when present, so a reply holding only
                    // TITLE yields a model with just Title set. ONLINECOUNT is stored in the
                    // property named OnlieCount.
                    if (detail["CREATEOR"] != null)
                        Model.Createor = detail["CREATEOR"].ToString();
                    if (detail["ONLINECOUNT"] != null)
                        Model.OnlieCount = detail["ONLINECOUNT"].ToString();
                    if (detail["CREATE_TIME"] != null)
                        Model.Create_Time = detail["CREATE_TIME"].ToString();
                    if (detail["POSITION_NAME"] != null)
                        Model.Position_Name = detail["POSITION_NAME"].ToString();
                    if (detail["LOGIN_NAME"] != null)
                        Model.Login_Name = detail["LOGIN_NAME"].ToString();
                    if (detail["TITLE"] != null)
                        Model.Title = detail["TITLE"].ToString();
                }
            }
            catch (Exception e)
            {
                return null;
            }
            return Model;
        }
        #endregion

        /// <summary>
        /// 根据工单ID获取工单对应的ssotoken，用其跳转到项目地址详情页面地址
        /// </summary>
        public string GetSSOToken(string questionID)
        {
            string Ywtoken = Global.Ywtoken;
            string token_val = string.Empty;
            string status = string.Empty;

            // Returns null for an empty id and for every failure below, while a successful reply
            // without a token key yields an empty string, so the two outcomes differ for the
            // caller.
            if (string.IsNullOrEmpty(questionID))
                return null;
            string GetjConfigInfoUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/staffRelEipService/querytokenInfobyquesitonid";
            try
            {
                JObject jValue = new JObject();
                jValue.Add("token", Ywtoken);
                jValue.Add("phone_no", ConfigManager.CurrentUserName);


                // question_id is the only request-specific field; token and phone_no identify the
                // caller as in the other methods.
                jValue.Add("question_id", questionID);

                string json = jValue.ToString();//json转化为JSON格式的字符串
                string uploadResult = YwGetHttpResponse(GetjConfigInfoUrl, json, false);
                if (string.IsNullOrEmpty(uploadResult))
                    return null;
                JObject jResult = JObject.Parse(uploadResult);
                if (jResult["status"] != null)
                    status = jResult["status"].ToString();
                //执行结果
                if (int.Parse(status) != 0)
                    return null;

                // The token is read from the top level of the reply, not from a nested result
                // object.
                if (jResult["token"] != null)
                    token_val = jResult["token"].ToString();
            }
            catch (Exception e)
            {
                // Failures here are not logged.
                return null;
            }
            return token_val;
        }

        #region 设置工作服务状态
        /// <summary>
        /// 設置工作服務狀態
        /// </summary>
        /// <param name="phone_no">手機號</param>
        /// <param name="default_service">開關 1：开启2:关闭</param>
        public YwHttpRequestResult SetServiceState(string phone_no, string default_service)
        {
            string reason = string.Empty;
            try
            {

                string WorkServiceUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/workservice/modService";
                string Ywtoken = Global.Ywtoken;
                JObject jValue = new JObject();
                jValue.Add("token", Ywtoken);
                jValue.Add("phone_no", phone_no);
                jValue.Add("default_service", default_service);
                string json = jValue.ToString();//json转化为JSON格式的字符串
                string uploadResult = YwGetHttpResponse(WorkServiceUrl, json, false);
                // Null means no usable reply or an exception; otherwise a result object is
                // returned even for a non-zero status, so callers must inspect its status
                // themselves.
                if (string.IsNullOrEmpty(uploadResult))
                    return null;

                JObject jResult = JObject.Parse(uploadResult);
                YwHttpRequestResult var = new YwHttpRequestResult();
                string status = "";
                // status and desc are copied only when present; without a status key, var.status
                // keeps the value YwHttpRequestResult starts with, and a non-numeric status throws
                // into the catch.
                if (jResult["status"] != null)
                {
                    status = jResult["status"].ToString();
                    var.status = int.Parse(status);
                }
                if (jResult["desc"] != null)
                {
                    var.desc = jResult["desc"].ToString();
                }
                return var;
            }
            catch (Exception e)
            {
                // The log label depends on default_service: "0" selects the start-service label,
                // any other value the stop-service label.
                string stateMsg = "停止服务";
                if (default_service.Equals("0")) stateMsg = "开始服务";
                Global.Log.Error("调用" + stateMsg + "接口异常：" + e.Message.ToString());
                return null;
            }
        }
        #endregion

        #region 获取问题类别权限
        /// <summary>
        /// 获取问题类别权限
        /// </summary>
        /// <param name="type">问题类型</param>
        /// <param name="phone">手机号</param>
        public bool GetSupportedFunctionByType(string type, string phone)
        {
            try
            {

                string GetSupportedFunctionByTypeUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/queryCityAuthority";
                JObject jValue = new JObject();
                jValue.Add("token", Global.Ywtoken);
                jValue.Add("phone_no", phone);
                jValue.Add("function_name", type);
                string json = jValue.ToString();//json转化为JSON格式的字符串
                string uploadResult = YwGetHttpResponse(GetSupportedFunctionByTypeUrl, json, false);
                if (string.IsNullOrEmpty(uploadResult))
                    return false;

                JObject jResult = JObject.Parse(uploadResult);
                // Returns true only when status is exactly "0" and authority is exactly "1". A
                // missing authority, any other value, an empty reply or an exception all fall
                // through to false.
                if (jResult["status"] != null && jResult["status"].ToString() == "0")
                {
                    if (jResult["authority"] != null)
                        return jResult["authority"].ToString() == "1";
                }
            }
            catch (Exception e)
            {
                // The exception is logged before falling through to the final false.
                Global.Log.Error("调用问题类别接口异常：" + e.Message.ToString());
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Fetches category nodes for a question and also fills the caller's selectedType with the
        /// chosen category from classify_detail. Returns null on an empty reply, a status other
        /// than "0", or any exception; otherwise it returns a list, possibly empty.
        /// </summary>
        public List<QestionType> GetQuestionTypeList(string type, string questionId, QestionType selectedType)
        {
            List<QestionType> typeList = new List<QestionType>();
            try
            {
                string GetQuestionTypeListUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/questionclassify";
                JObject jValue = new JObject();
                jValue.Add("token", Global.Ywtoken);
                jValue.Add("phone_no", ConfigManager.CurrentUserName);
                jValue.Add("question_id", questionId);
                jValue.Add("type", type);
                string json = jValue.ToString();//json转化为JSON格式的字符串
                string uploadResult = YwGetHttpResponse(GetQuestionTypeListUrl, json, false);
                if (string.IsNullOrEmpty(uploadResult))
                    return null;

                JObject jResult = JObject.Parse(uploadResult);
                // Status is compared as a string here, so a missing or non-"0" status returns null
                // without any parse.
                if (jResult["status"] == null || jResult["status"].ToString() != "0")
                    return null;
                // If the result key is absent, enumerating null throws and the catch returns null,
                // so a reply must carry result to produce a list.
                foreach (JToken req in jResult["result"])
                {
                    // Each node gets a fresh QestionType; absent fields keep their defaults, and
                    // nodes are kept in reply order.
                    QestionType item = new QestionType();
                    if (req["ID"] != null)
                        item.ID = req["ID"].ToString();
                    if (req["NODE_NAME"] != null)
                        item.NODE_NAME = req["NODE_NAME"].ToString();
                    if (req["NODE_LEVEL"] != null)
                        item.NODE_LEVEL = req["NODE_LEVEL"].ToString();
                    if (req["ORDERS"] != null)
                        item.ORDERS = req["ORDERS"].ToString();
                    if (req["PARENTID"] != null)
                        item.PARENTID = req["PARENTID"].ToString();
                    typeList.Add(item);
                }
                // classify_detail is optional; when absent, selectedType is left exactly as the
                // caller passed it.
                if (jResult["classify_detail"] != null)
                {
                    // Every entry writes into the same selectedType, so the last entry present
                    // wins per field. For example, if entry 1 has ID "5" and entry 2 only
                    // NODE_NAME, the result keeps ID "5" with entry 2's name. A null selectedType
                    // throws here and the method returns null.
                    foreach (JToken req in jResult["classify_detail"])
                    {
                        if (req["ID"] != null)
                            selectedType.ID = req["ID"].ToString();
                        if (req["NODE_NAME"] != null)
                            selectedType.NODE_NAME = req["NODE_NAME"].ToString();
                        if (req["NODE_LEVEL"] != null)
                            selectedType.NODE_LEVEL = req["NODE_LEVEL"].ToString();
                        if (req["ORDERS"] != null)
                            selectedType.ORDERS = req["ORDERS"].ToString();
                        if (req["PARENTID"] != null)
                            selectedType.PARENTID = req["PARENTID"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("调用问题类别接口异常：" + e.Message.ToString());
                return null;
            }
            return typeList;
        }//GetQuestionTypeList end

        #region 正在人接单的短信通知设置
        /// <summary>
        /// 获取短信通知设置信息
        /// </summary>
        public List<ShortMessageSettings> GetShortMessageSettings(string phone_no)
        {
            // Created before the try so every exit, including the catch, returns a list and never
            // null; after a mid-loop exception it holds the entries parsed so far.
            List<ShortMessageSettings> list = new List<ShortMessageSettings>();
            try
            {
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/getMsgAcceptOptions";
                string Ywtoken = Global.Ywtoken;

                JObject jValue = new JObject();
                jValue.Add("token", Ywtoken);
                jValue.Add("phone_no", phone_no);

                string json = jValue.ToString();//json转化为JSON格式的字符串
                string uploadResult = YwGetHttpResponse(url, json, false);
                if (string.IsNullOrEmpty(uploadResult))
                {
                    Global.Log.Error("调用 getMsgAcceptOptions 返回内容为空！");
                    return list;
                }
                JObject jResult = JObject.Parse(uploadResult);
                string status = "";
                // Only a present status other than "0" is an error; a reply with no status key is
                // treated as success and parsing continues.
                if (jResult["status"] != null)
                {
                    status = jResult["status"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error("调用 getMsgAcceptOptions 接口状态错误！");
                        return list;
                    }
                }
                if (jResult["accept_state_option"] != null)
                {
                    // The array is re-serialized and parsed again, and each element is parsed as a
                    // JObject, so a non-object element throws and leaves the list partial.
                    string jarry = jResult["accept_state_option"].ToString();
                    JArray jo = JArray.Parse(jarry);
                    for (int i = 0; i < jo.Count; i++)
                    {
                        ShortMessageSettings obj = new ShortMessageSettings();
                        string ss = jo[i].ToString();
                        JObject jsonsub = JObject.Parse(ss);
                       
                        // OPTION_NAME and OPTION_VALUE fill Name and Value; an element missing
                        // both still adds an empty settings object.
                        if (jsonsub["OPTION_NAME"] != null)
                        {
                            obj.Name = jsonsub["OPTION_NAME"].ToString();
                        }
                        if (jsonsub["OPTION_VALUE"] != null)
                        {
                            obj.Value = jsonsub["OPTION_VALUE"].ToString();
                        }
                        list.Add(obj);
                    }

                }
                return list;
            }
            catch (Exception e)
            {
                // Logged, then execution falls through to return whatever was collected.
                Global.Log.Error("调用 getMsgAcceptOptions 接口异常：" + e.Message.ToString());
            }

            return list;

        }
        /// <summary>
        /// 设置短信通知设置
        /// </summary>
        public bool SetShortMessageSettings(string phone_no, string state)
        {
            // Returns true when the reply's status is "0" or absent, and false on an empty reply,
            // any other status, or an exception.
            try
            {
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/msgAcceptSet";
                string Ywtoken = Global.Ywtoken;

                JObject jValue = new JObject();
                jValue.Add("token", Ywtoken);
                jValue.Add("phone_no", phone_no);
                // state is forwarded unchanged as accept_state; its values are not checked here.
                jValue.Add("accept_state", state);

                string json = jValue.ToString();//json转化为JSON格式的字符串
                string uploadResult = YwGetHttpResponse(url, json, false);
                if (string.IsNullOrEmpty(uploadResult))
                {
                    Global.Log.Error("调用 getMsgAcceptOptions 返回内容为空！");
                    return false;
                }
                JObject jResult = JObject.Parse(uploadResult);
                string status = "";
                if (jResult["status"] != null)
                {
                    status = jResult["status"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error("调用 getMsgAcceptOptions 接口状态错误！");
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("调用 msgAcceptSet 接口异常：" + e.Message.ToString());
                return false;
            }
            // Reached only when no failure path returned, which includes a reply without a status
            // key.
            return true;

        }
        #endregion
        #region 正在人接单的弹框通知设置
        /// <summary>
        /// Follows the same pattern as GetShortMessageSettings for pop-up notice settings. It
        /// always returns a list, which is empty on an empty reply or a non-"0" status and partial
        /// if parsing stops midway.
        /// </summary>
        public List<PopWinMessageSettings> GetPopWinMessageSettings(string phone)
        {
            List<PopWinMessageSettings> list = new List<PopWinMessageSettings>();
            try
            {
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/getnotice";
                string Ywtoken = Global.Ywtoken;

                JObject jValue = new JObject();
                jValue.Add("token", Ywtoken);
                jValue.Add("phone_no", phone);

                string json = jValue.ToString();//json转化为JSON格式的字符串
                string uploadResult = YwGetHttpResponse(url, json, false);
                if (string.IsNullOrEmpty(uploadResult))
                {
                    Global.Log.Error("调用 getnotice 返回内容为空！");
                    return list;
                }
                JObject jResult = JObject.Parse(uploadResult);
                string status = "";
                if (jResult["status"] != null)
                {
                    status = jResult["status"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error("调用 getnotice 接口状态错误！");
                        return list;
                    }
                }
                // The array sits under the key getnotice; TYPE_DESC, IS_STATUS and TYPE fill
                // TypeDesc, Status and Type, each only when present.
                if (jResult["getnotice"] != null)
                {
                    string jarry = jResult["getnotice"].ToString();
                    JArray jo = JArray.Parse(jarry);
                    for (int i = 0; i < jo.Count; i++)
                    {
                        PopWinMessageSettings obj = new PopWinMessageSettings();
                        string s = jo[i].ToString();
                        JObject jsonsub = JObject.Parse(s);
                        if (jsonsub["TYPE_DESC"] != null)
                        {
                            obj.TypeDesc = jsonsub["TYPE_DESC"].ToString();
                        }
                        if (jsonsub["IS_STATUS"] != null)
                        {
                            obj.Status = jsonsub["IS_STATUS"].ToString();
                        }
                        if (jsonsub["TYPE"] != null)
                        {
                            obj.Type = jsonsub["TYPE"].ToString();
                        }
                        list.Add(obj);
                    }
                }
                return list;
            }
            catch (Exception e)
            {
                Global.Log.Error("调用 getMsgAcceptOptions 接口异常：" + e.Message.ToString());
            }

            return list;

        }

        /// <summary>
        /// Changes one notice at a time: type selects the notice and is_status its new value.
        /// Success follows the same rule as SetShortMessageSettings, with a missing status counted
        /// as success.
        /// </summary>
        public bool SetPopWinMessageSettings(string phone_no, string type, string is_status)
        {
            try
            {
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/setnotice";
                string Ywtoken = Global.Ywtoken;

                JObject jValue = new JObject();
                jValue.Add("token", Ywtoken);
                jValue.Add("phone_no", phone_no);
                jValue.Add("type", type);
                jValue.Add("is_status", is_status);
                string json = jValue.ToString();//json转化为JSON格式的字符串
                string uploadResult = YwGetHttpResponse(url, json, false);
                if (string.IsNullOrEmpty(uploadResult))
                {
                    Global.Log.Error("调用 setnotice 返回内容为空！");
                    return false;
                }
                JObject jResult = JObject.Parse(uploadResult);
                string status = "";
                if (jResult["status"] != null)
                {
                    status = jResult["status"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error("调用 setnotice 接口状态错误！");
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("调用 setnotice 接口异常：" + e.Message.ToString());
                return false;
            }
            return true;

        }
        #endregion
        #region 问题服务常用词
        /// <summary>
        /// 获取问题服务常用词
        /// </summary>
        public List<CommonWords> GetBanjieCommonWords(string phone)
        {
            // Always returns a list: empty on an empty reply or failing status, partial if an
            // element fails to parse.
            List<CommonWords> list = new List<CommonWords>();
            try
            {
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/workservice/qryPhrase";
                string Ywtoken = Global.Ywtoken;

                JObject jValue = new JObject();
                jValue.Add("token", Ywtoken);
                jValue.Add("phone_no", phone);

                string json = jValue.ToString();//json转化为JSON格式的字符串
                string uploadResult = YwGetHttpResponse(url, json, false);
                if (string.IsNullOrEmpty(uploadResult))
                {
                    Global.Log.Error("调用 GetBanjieCommonWords 返回内容为空！");
                    return list;
                }
                JObject jResult = JObject.Parse(uploadResult);
                // This endpoint's keys are upper-case (STATUS, PHRASELIST); as in the settings
                // methods, a reply without STATUS is treated as success.
                string STATUS = "";
                if (jResult["STATUS"] != null)
                {
                    STATUS = jResult["STATUS"].ToString();
                    if (STATUS != "0")
                    {
                        Global.Log.Error("调用 GetBanjieCommonWords 接口状态错误！");
                        return list;
                    }
                }
                if (jResult["PHRASELIST"] != null)
                {
                    string jarry = jResult["PHRASELIST"].ToString();
                    JArray jo = JArray.Parse(jarry);
                    for (int i = 0; i < jo.Count; i++)
                    {
                        CommonWords obj = new CommonWords();
                        string s = jo[i].ToString();
                        JObject jsonsub = JObject.Parse(s);

                        // PHRASE_ID and PHRASE_CONTEXT fill ID and Content, in reply order.
                        if (jsonsub["PHRASE_ID"] != null)
                        {
                            obj.ID = jsonsub["PHRASE_ID"].ToString();
                        }
                        if (jsonsub["PHRASE_CONTEXT"] != null)
                        {
                            obj.Content = jsonsub["PHRASE_CONTEXT"].ToString();
                        }
                        list.Add(obj);
                    }

                }
                return list;
            }
            catch (Exception e)
            {
                Global.Log.Error("调用 GetBanjieCommonWords 接口异常：" + e.Message.ToString());
            }

            return list;

        }
        /// <summary>
        /// 保存新加的常用词
        /// </summary>
        public YwHttpRequestResult SaveNewCommonWords(string phone, string optype, string phraseId, string phraseContext)
        {
            string extendId = string.Empty;
            try
            {

                // optype, phraseId and phraseContext are forwarded unchanged as ope_type,
                // phrase_id and phrase_context; this method does not interpret optype.
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/workservice/operatePhrase";
                string Ywtoken = Global.Ywtoken;
                JObject jValue = new JObject();
                jValue.Add("token", Ywtoken);
                jValue.Add("phone_no", phone);
                jValue.Add("ope_type", optype);
                jValue.Add("phrase_id", phraseId);
                jValue.Add("phrase_context", phraseContext);
                string json = jValue.ToString();//json转化为JSON格式的字符串 
                string uploadResult = YwGetHttpResponse(url, json, false);
                if (string.IsNullOrEmpty(uploadResult))
                    return null;

                JObject jResult = JObject.Parse(uploadResult);
                YwHttpRequestResult var = new YwHttpRequestResult();
                string status = "";
                // As in SetServiceState, the result object is returned for any status and checking
                // is left to the caller. The keys here are upper-case, and PHRASE_ID, when
                // present, is passed back in extendId.
                if (jResult["STATUS"] != null)
                {
                    status = jResult["STATUS"].ToString();
                    var.status = int.Parse(status);
                }
                if (jResult["DESC"] != null)
                {
                    var.desc = jResult["DESC"].ToString();
                }
                if (jResult["PHRASE_ID"] != null)
                {
                    var.extendId = jResult["PHRASE_ID"].ToString();
                }
                return var;
            }
            catch (Exception e)
            {
                Global.Log.Error("调用 SaveNewCommonWords 接口异常：" + e.Message.ToString());
                // Null covers both an empty reply and any exception, so a null result means no
                // status was obtained.
                return null;
            }
        }
        #endregion
        #region 获取一键设置
        /// <summary>
        /// 获取一键设置
        /// </summary>
        public List<SwitchSettings> GetSwitchSettings(string phone)
        {
            // Always returns a list: empty on an empty reply or failing status, partial if an
            // element fails to parse.
            List<SwitchSettings> list = new List<SwitchSettings>();
            try
            {
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/staffservice/ModelOpenOrClose";
                string Ywtoken = Global.Ywtoken;

                JObject jValue = new JObject();
                jValue.Add("token", Ywtoken);
                jValue.Add("phone_no", phone);

                string json = jValue.ToString();//json转化为JSON格式的字符串
                string uploadResult = YwGetHttpResponse(url, json, false);
                if (string.IsNullOrEmpty(uploadResult))
                {
                    Global.Log.Error("调用 getnotice 返回内容为空！");
                    return list;
                }
                JObject jResult = JObject.Parse(uploadResult);
                string status = "";
                if (jResult["status"] != null)
                {
                    status = jResult["status"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error("调用 getnotice 接口状态错误！");
                        Global.Log.Error(" 方法[" + MethodBase.GetCurrentMethod().Name + "] 中调用 getnotice 接口状态错误！");
                        return list;
                    }
                }
                if (jResult["modelList"] != null)
                {
                    string jarry = jResult["modelList"].ToString();
                    JArray jo = JArray.Parse(jarry);
                    for (int i = 0; i < jo.Count; i++)
                    {
                        SwitchSettings obj = new SwitchSettings();
                        string s = jo[i].ToString();
                        JObject jsonsub = JObject.Parse(s);
                        if (jsonsub["MODEL_ID"] != null)
                        {
                            // Enum.Parse accepts either a member name of Global.ModelType or a
                            // numeric string. An unrecognised name throws ArgumentException, which
                            // stops the loop and returns the entries parsed so far. A numeric
                            // string is accepted even when it matches no named member.
                            obj.ModelId = (Global.ModelType)Enum.Parse(typeof(Global.ModelType), jsonsub["MODEL_ID"].ToString());
                        }
                        if (jsonsub["MODEL_NAME"] != null)
                        {
                            obj.ModelName = jsonsub["MODEL_NAME"].ToString();
                        }
                        if (jsonsub["STATUS"] != null)
                        {
                            // STATUS is kept as a string; its values are not interpreted here.
                            obj.Status = jsonsub["STATUS"].ToString();
                        }
                        list.Add(obj);
                    }
                }
                return list;
            }
            catch (Exception e)
            {
                Global.Log.Error("方法[" + MethodBase.GetCurrentMethod().Name + "] 异常,原因:" + e.Message.ToString());
            }

            return list;

        }
        #endregion

    }
}
