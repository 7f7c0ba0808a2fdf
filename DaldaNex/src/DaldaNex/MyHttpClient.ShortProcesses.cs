/*
 * Wraps calls to a back-end web service for short-process tasks: listing them, reading one in
 * detail, completing and reassigning them, setting and querying on-duty state, and sending a
 * heartbeat. Each method builds a JSON body carrying the token from Global.Ywtoken. The body is
 * posted to a path under ECUrl.Invoke.BaseUrl through YwGetHttpResponse, and the reply is parsed
 * with JObject, where a "status" of 0 means success. No state is kept between calls beyond the
 * global token, the current user name and the base URL, which are read fresh on every call. Errors
 * are logged through Global.Log and turned into false, null, an empty list or a result with status
 * -1, so callers never see an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DaldaNex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DaldaNex.Helper;
using DaldaNex.BaseClass;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace DaldaNex
{
    //专门用于获取后台webservice接口数据的类
    public partial class MyHttpClient : HttpWebRequestBase
    {
        #region 获取快处件列表
        /// <summary>
        /// 获取快处件列表
        /// </summary>
        public async Task<List<string>> GetShortProcessNos()
        {
            // The list is created before the try, so every path returns a list and never null. Any
            // failure yields an empty list.
            List<string> ids = new List<string>();
            try
            {
                //组织URL
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/staffservice/qryonlinestaff";

                // The token is read on each call, so a token refreshed elsewhere is picked up by
                // the next request.
                string token = Global.Ywtoken;

                JObject jobject = new JObject();
                jobject.Add("token", token);
                // The phone number is the logged-in user name from ConfigManager, not a parameter
                // of this method.
                jobject.Add("phone_no", ConfigManager.CurrentUserName);

                string strPostdata = jobject.ToString();
                // The reply is not checked for emptiness here. An empty reply makes JObject.Parse
                // throw, the catch logs it, and the empty list is returned.
                string strReData = YwGetHttpResponse(url, strPostdata);

                JObject jo = JObject.Parse(strReData);

                string status = "";
                if (jo["status"] != null)
                {
                    status = jo["status"].ToString();
                }

                // A reply without "status" leaves the empty string, which int.Parse rejects by
                // throwing, so control lands in the catch. Any non-zero status, for example 3,
                // returns the still-empty list.
                if (int.Parse(status) != 0)
                {
                    return ids;
                }

                if (jo["result"] != null)
                {
                    // Each element of "result" becomes one entry through ToString. A JSON string
                    // element gives its text without quotes, while an object element gives its
                    // JSON text.
                    foreach (JToken jt in jo["result"])
                    {
                        ids.Add(jt.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged.
                Global.Log.Error(ex.Message.ToString());
            }

            return ids;
        }
        #endregion

        #region 返回客户端心跳
        /// <summary>
        /// 返回客户端心跳
        /// </summary>
        public async Task<YwHttpRequestResult> GetHeartBeats(string account, string resource)
        {
            // The variable data starts as an empty string, but it is only copied into result.data
            // when STATUS is present.
            string data = string.Empty;
            try
            {
                //组织URL
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/staffservice/holdStaffBeat";

                string token = Global.Ywtoken;

                // result.data is taken from STATUS inside the "result" object. A response without
                // that object leaves data null while status and desc are still filled.
                JObject jobject = new JObject();
                jobject.Add("token", token);
                jobject.Add("phone_no", account);
                // Unlike most methods here, phone_no comes from the account argument rather than
                // the current user name, and a resource_no is also sent.
                jobject.Add("resource_no", resource);

                string strPostdata = jobject.ToString();
                string strReData = YwGetHttpResponse(url, strPostdata);

                // An empty or null reply returns null rather than a result object. Callers must
                // therefore tell apart null (no reply or an exception) from a result whose status
                // is non-zero.
                if (string.IsNullOrEmpty(strReData))
                {
                    return null;
                }

                JObject jo = JObject.Parse(strReData);

                YwHttpRequestResult result = new YwHttpRequestResult();
                string status = "";
                if (jo["status"] != null)
                {
                    status = jo["status"].ToString();
                    // A non-numeric status throws here, and the method then returns null through
                    // the catch. When "status" is absent, result.status keeps its default value.
                    result.status = int.Parse(status);
                }

                if (jo["desc"] != null)
                {
                    result.desc = jo["desc"].ToString();
                }

                if (jo["result"] != null)
                {
                    JToken resultJ = jo["result"];
                    if (resultJ["STATUS"] != null)
                    {
                        data = resultJ["STATUS"].ToString();
                        result.data = data;
                    }
                }
                // The result is returned whatever the status value is; callers must inspect
                // result.status themselves.
                return result;
            }
            catch (Exception ex)
            {
                Global.Log.Error("调用心跳接口异常：" + ex.Message.ToString());
            }

            // This line is reached only after an exception.
            return null;
        }
        #endregion

        #region 任务处理完成操作接口
        /// <summary>
        /// 任务处理完成操作接口
        /// </summary>
        public async Task<bool> DoAcceptances(string account, string sid, string done_content)
        {
            try
            {
                // Both account and sid are required. If either is empty, false is returned without
                // any request being made.
                if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(sid))
                {
                    return false;
                }

                //组织URL
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/spservice/doneSpInfo";

                string token = Global.Ywtoken;

                JObject jobject = new JObject();
                jobject.Add("token", token);
                jobject.Add("phone_no", ConfigManager.CurrentUserName);
                jobject.Add("user_id", account);
                jobject.Add("sid", sid);
                // done_content is sent as given, with no check.
                jobject.Add("done_content", done_content);

                string strPostdata = jobject.ToString();
                string strReData = YwGetHttpResponse(url, strPostdata);

                JObject jo = JObject.Parse(strReData);

                string status = "";
                if (jo["status"] != null)
                {
                    status = jo["status"].ToString();
                }

                // Success means status exactly 0. A missing status makes int.Parse throw, which
                // ends in the catch and returns false.
                if (int.Parse(status) != 0)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());
                // Any exception returns false, including an empty reply that cannot be parsed or a
                // missing status.
                return false;
            }

            // True is reached only by falling out of the try after a zero status.
            return true;
        }
        #endregion

        #region 员工值班状态调整
        /// <summary>
        /// 员工值班状态调整
        /// </summary>
        public async Task<bool> SetzhibanStatus(string account, string turn_oper)
        {
            try
            {
                // An empty account returns false before any request, which callers cannot tell
                // apart from a server refusal.
                if (string.IsNullOrEmpty(account))
                {
                    return false;
                }

                //组织URL
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/spservice/spTurnStatus";

                string token = Global.Ywtoken;

                JObject jobject = new JObject();
                jobject.Add("token", token);
                jobject.Add("phone_no", ConfigManager.CurrentUserName);
                jobject.Add("user_id", account);
                // turn_oper is passed through unchecked; its accepted values are decided by the
                // server.
                jobject.Add("turn_oper", turn_oper);

                string strPostdata = jobject.ToString();
                string strReData = YwGetHttpResponse(url, strPostdata);

                JObject jo = JObject.Parse(strReData);

                string status = "";
                if (jo["status"] != null)
                {
                    status = jo["status"].ToString();
                }

                // Any non-zero status reports failure; the reply body is not otherwise read.
                if (int.Parse(status) != 0)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());
                return false;
            }

            // True means the server accepted the change; the new state itself is not read back.
            return true;
        }
        #endregion

        #region 查询当前员工值班状态
        /// <summary>
        /// 查询当前员工值班状态
        /// </summary>
        public async Task<bool> GetzhibanStatus(string account)
        {
            try
            {
                // False here looks the same to callers as "not on duty".
                if (string.IsNullOrEmpty(account))
                {
                    return false;
                }

                //组织URL
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/spservice/queryTurnStatus";

                string token = Global.Ywtoken;

                JObject jobject = new JObject();
                jobject.Add("token", token);
                jobject.Add("phone_no", ConfigManager.CurrentUserName);
                jobject.Add("user_id", account);

                string strPostdata = jobject.ToString();
                string strReData = YwGetHttpResponse(url, strPostdata);

                JObject jo = JObject.Parse(strReData);

                string status = "";
                if (jo["status"] != null)
                {
                    status = jo["status"].ToString();
                }

                // A non-zero status also returns false, so false covers both "off duty" and "query
                // failed".
                if (int.Parse(status) != 0)
                {
                    return false;
                }

                // Only a turn_status exactly equal to "1" returns true. Values like "0", "2" or
                // any other text return false, and a missing turn_status falls through to the
                // false at the end.
                if (jo["turn_status"] != null)
                {
                    string turn_status = jo["turn_status"].ToString();
                    if (turn_status.Equals("1"))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());
                return false;
            }

            return false;
        }
        #endregion

        #region 任务转派接口
        /// <summary>
        /// 任务转派接口
        /// </summary>
        public async Task<YwHttpRequestResult> TurnSp(string account, List<string> sp_ids)
        {
            // The result is built up front so that every path, including the catch, returns a
            // non-null object.
            YwHttpRequestResult result = new YwHttpRequestResult();
            try
            {  
                // A status of -1 is set locally to mark bad input and does not come from the
                // server.
                if (string.IsNullOrEmpty(account))
                {
                    result.status = -1;
                    result.desc = "输入参数错误。";
                    return result;
                }

                // A null or empty id list is rejected the same way as a missing account, before
                // any request is sent.
                if(sp_ids == null || sp_ids.Count < 1)
                {
                    result.status = -1;
                    result.desc = "输入参数错误。";
                    return result;
                }

                //组织URL
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/spservice/spInfoTurnNext";

                string token = Global.Ywtoken;

                JObject jobject = new JObject();
                // The ids are sent as one comma-joined string, not a JSON array; for example,
                // ["101","102","103"] becomes "101,102,103". Commas inside an id are not escaped.
                string strIds = string.Join(",", sp_ids.ToArray());
                jobject.Add("token", token);
                jobject.Add("phone_no", ConfigManager.CurrentUserName);
                jobject.Add("user_id", account);
                jobject.Add("sp_ids", strIds);

                string strPostdata = jobject.ToString();
                string strReData = YwGetHttpResponse(url, strPostdata);

                // An empty reply is reported as status -1 with its own message instead of being
                // parsed.
                if (string.IsNullOrEmpty(strReData))
                {
                    result.status = -1;
                    result.desc = "返回值为空。";
                    return result;
                }

                JObject jo = JObject.Parse(strReData);

                if (jo["status"] != null)
                {
                    // The server status is copied verbatim and not acted on here, so a non-zero
                    // value still reaches the caller together with desc and data.
                    result.status = int.Parse(jo["status"].ToString());
                }

                if (jo["desc"] != null)
                {
                    result.desc = jo["desc"].ToString();
                }

                if (jo["failed_sp_ids"] != null)
                {
                    // failed_sp_ids is stored as the text form of whatever JSON token the server
                    // sends; callers must parse it if they need the individual ids.
                    result.data = jo["failed_sp_ids"].ToString();
                }

                return result;
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());
            }

            // After an exception, result holds whatever was set before the throw. For example,
            // status may already be filled while desc is not.
            return result;
        }
        #endregion

        #region 返回待我处理列表
        /// <summary>
        /// 返回待我处理列表
        /// </summary>
        public async Task<List<MessageCenterRecord>> GetShortProcesses(string account, string update_time = "0")
        {
            try
            {
                // An empty account returns null before any request.
                if (string.IsNullOrEmpty(account))
                {
                    return null;
                }

                //组织URL
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/spservice/spInfoListNew";

                string token = Global.Ywtoken;

                JObject jobject = new JObject();
                jobject.Add("token", token);
                jobject.Add("phone_no", ConfigManager.CurrentUserName);
                jobject.Add("user_id", account);
                // update_time defaults to "0" and is passed through as text.
                jobject.Add("update_time", update_time);

                string strPostdata = jobject.ToString();
                string strReData = YwGetHttpResponse(url, strPostdata);

                if (string.IsNullOrEmpty(strReData))
                {
                    return null;
                }

                JObject jo = JObject.Parse(strReData);
                //状态
                string status = "";
                if (jo["status"] != null)
                {
                    status = jo["status"].ToString();
                }

                // A non-zero status returns null. A missing status reaches int.Parse as an empty
                // string, throws, and also ends in null through the outer catch.
                if (int.Parse(status) != 0)
                {
                    return null;
                }

                // sppros stays null when sp_info_list is absent, so null also means "no list in
                // the reply". A list that is present but empty gives an empty, non-null list.
                List<MessageCenterRecord> sppros = null;
                if (jo["sp_info_list"] != null)
                {
                    sppros = new List<MessageCenterRecord>();
                    // foreach casts each element to JObject. An element that is not an object
                    // throws outside the inner try, reaching the outer catch, and the whole call
                    // returns null.
                    foreach (JObject item in jo["sp_info_list"])
                    {
                        // This per-item try means a failure while filling one record logs and
                        // skips only that record, and the rest are still added.
                        try
                        {
                            ShortProcess spPro = new ShortProcess();
                            if (item["sid"] != null)
                            {
                                spPro.Sid = item["sid"].ToString();
                            }
                            if (item["sp_name"] != null)
                            {
                                spPro.SpName = item["sp_name"].ToString();
                            }
                            if (item["serial_no"] != null)
                            {
                                spPro.SerialNo = item["serial_no"].ToString();
                            }
                            if (item["sp_status"] != null)
                            {
                                spPro.State = item["sp_status"].ToString();
                            }
                            if (item["sp_content"] != null)
                            {
                                spPro.Content = item["sp_content"].ToString();
                            }
                            if (item["create_time"] != null)
                            {
                                spPro.CreateTime = item["create_time"].ToString();
                            }
                            if (item["create_times"] != null)
                            {
                                // create_times goes to CreateTimeL, which is kept separate from
                                // CreateTime, which is filled from create_time.
                                spPro.CreateTimeL = item["create_times"].ToString();
                            }
                            if (item["creator_id"] != null)
                            {
                                spPro.CreatorId = item["creator_id"].ToString();
                            }
                            if (item["creator_name"] != null)
                            {
                                spPro.CreatorName = item["creator_name"].ToString();
                            }
                            if (item["current_handler_id"] != null)
                            {
                                spPro.CurrentHandlerId = item["current_handler_id"].ToString();
                            }
                            if (item["current_handler_name"] != null)
                            {
                                spPro.CurrentHandlerName = item["current_handler_name"].ToString();
                            }
                            if (item["turn_flag"] != null)
                            {
                                spPro.TurnFlag = item["turn_flag"].ToString();
                            }
                            if (item["turn_from_id"] != null)
                            {
                                spPro.TurnFromId = item["turn_from_id"].ToString();
                            }
                            if (item["turn_from_name"] != null)
                            {
                                spPro.TurnFromName = item["turn_from_name"].ToString();
                            }
                            if (item["im_group_id"] != null)
                            {
                                // Here ImGroupId gets Global.ChatRoomDomain appended to the id.
                                // The detail method below stores the id as received.
                                spPro.ImGroupId = item["im_group_id"].ToString() + Global.ChatRoomDomain;
                            }
                            if (item["last_modify_time"] != null)
                            {
                                spPro.LastModifyTime = item["last_modify_time"].ToString();
                            }
                            if (item["opr_type"] != null)
                            {
                                // opr_type from the reply is stored in OperTag.
                                spPro.OperTag = item["opr_type"].ToString();
                            }
                            // Each ShortProcess is converted with Convert, so the returned list
                            // holds MessageCenterRecord objects rather than ShortProcess.
                            sppros.Add(spPro.Convert());
                        }
                        catch (Exception ex)
                        {
                            Global.Log.Error("get ShortProcess item failed,the reason is:" + ex.Message.ToString());
                        }
                    }
                }

                // This may be null when sp_info_list was absent.
                return sppros;
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());
            }

            return null;
        }
        #endregion

        #region 快处件详情接口
        /// <summary>
        /// 快处件详情接口
        /// </summary>
        public async Task<ShortProcess> GetShortProcessDetial(string account, string sid)
        {
            try
            {
                // Only account is checked; sid is sent even when empty.
                if (string.IsNullOrEmpty(account))
                {
                    return null;
                }
                //组织URL
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/spservice/querySpInfo";

                string token = Global.Ywtoken;

                JObject jobject = new JObject();
                jobject.Add("token", token);
                jobject.Add("user_id", account);
                // Unlike the other task calls, this body carries no phone_no.
                jobject.Add("sid", sid);

                string strPostdata = jobject.ToString();
                string strReData = YwGetHttpResponse(url, strPostdata);

                if (string.IsNullOrEmpty(strReData))
                {
                    return null;
                }

                JObject jo = JObject.Parse(strReData);
                //状态
                string status = "";
                if (jo["status"] != null)
                {
                    status = jo["status"].ToString();
                }

                if (int.Parse(status) != 0)
                {
                    return null;
                }

                // The inner try makes a failure while filling the object log a detail-specific
                // message, after which the method returns null from its end.
                try
                {
                    ShortProcess spPro = new ShortProcess();
                    // Task fields are read from the top level of the reply, beside "status", not
                    // from a nested object.
                    if (jo["sid"] != null)
                    {
                        spPro.Sid = jo["sid"].ToString();
                    }
                    if (jo["sp_name"] != null)
                    {
                        spPro.SpName = jo["sp_name"].ToString();
                    }
                    if (jo["serial_no"] != null)
                    {
                        spPro.SerialNo = jo["serial_no"].ToString();
                    }
                    if (jo["sp_status"] != null)
                    {
                        spPro.State = jo["sp_status"].ToString();
                    }
                    if (jo["sp_desc"] != null)
                    {
                        spPro.SpDesc = jo["sp_desc"].ToString();
                    }
                    if (jo["sp_content"] != null)
                    {
                        spPro.Content = jo["sp_content"].ToString();
                    }
                    if (jo["done_content"] != null)
                    {
                        spPro.DoneContent = jo["done_content"].ToString();
                    }
                    if (jo["sp_content"] != null)
                    {
                        spPro.Content = jo["sp_content"].ToString();
                    }
                    if (jo["create_time"] != null)
                    {
                        spPro.CreateTime = jo["create_time"].ToString();
                    }
                    if (jo["creator_id"] != null)
                    {
                        spPro.CreatorId = jo["creator_id"].ToString();
                    }
                    if (jo["creator_name"] != null)
                    {
                        spPro.CreatorName = jo["creator_name"].ToString();
                    }
                    if (jo["current_handler_id"] != null)
                    {
                        spPro.CurrentHandlerId = jo["current_handler_id"].ToString();
                    }
                    if (jo["current_handler_name"] != null)
                    {
                        spPro.CurrentHandlerName = jo["current_handler_name"].ToString();
                    }
                    if (jo["turn_flag"] != null)
                    {
                        spPro.TurnFlag = jo["turn_flag"].ToString();
                    }
                    if (jo["turn_from_id"] != null)
                    {
                        spPro.TurnFromId = jo["turn_from_id"].ToString();
                    }
                    if (jo["turn_from_name"] != null)
                    {
                        spPro.TurnFromName = jo["turn_from_name"].ToString();
                    }
                    if (jo["im_group_id"] != null)
                    {
                        // The group id is stored as received, with no chat-room domain appended.
                        spPro.ImGroupId = jo["im_group_id"].ToString();
                    }
                    if (jo["last_modify_time"] != null)
                    {
                        spPro.LastModifyTime = jo["last_modify_time"].ToString();
                    }
                    if (jo["retreat_flag"] != null)
                    {
                        spPro.RetreatFlag = jo["retreat_flag"].ToString();
                    }
                    if (jo["retreat_content"] != null)
                    {
                        spPro.RetreatContent = jo["retreat_content"].ToString();
                    }
                    if (jo["position"] != null)
                    {
                        spPro.Position = jo["position"].ToString();
                    }
                    if (jo["need_done_date"] != null)
                    {
                        spPro.NeedDoneDate = jo["need_done_date"].ToString();
                    }

                    if (jo["camera_list"] != null)
                    {
                        // ImgsUrl keeps the whole camera_list as JSON text, while Imgs receives
                        // the parsed entries, so both forms are filled.
                        spPro.ImgsUrl = jo["camera_list"].ToString();
                        foreach (JToken item in jo["camera_list"])
                        {
                            // Entries without VALUE are skipped. TYPE is optional and, when
                            // absent, the attachment keeps its default type.
                            if (item["VALUE"] != null)
                            {
                                YwQuestionAttachment answerItem = new YwQuestionAttachment();
                                answerItem.value = item["VALUE"].ToString();
                                if (item["TYPE"] != null)
                                {
                                    answerItem.type = item["TYPE"].ToString();
                                }                                
                                spPro.Imgs.Add(answerItem);
                            }
                        }
                    }

                    if (jo["voice_list"] != null)
                    {
                        spPro.VoicesUrl = jo["voice_list"].ToString();
                        foreach (JToken item in jo["voice_list"])
                        {
                            if (item["ATTACHMENT_URL"] != null)
                            {
                                YwQuestionAttachment answerItem = new YwQuestionAttachment();
                                answerItem.value = item["ATTACHMENT_URL"].ToString();
                                // Voice entries take their URL from ATTACHMENT_URL and get the
                                // fixed type "voice", unlike camera and scan-code entries, which
                                // use VALUE and TYPE.
                                answerItem.type = "voice";
                                spPro.Voices.Add(answerItem);
                            }
                        }
                    }

                    if (jo["scancode_list"] != null)
                    {
                        spPro.ScanCodesUrl = jo["scancode_list"].ToString();
                        foreach (JToken item in jo["scancode_list"])
                        {
                            // Scan-code entries follow the same rule as camera entries: VALUE is
                            // required and TYPE is optional.
                            if (item["VALUE"] != null)
                            {
                                YwQuestionAttachment answerItem = new YwQuestionAttachment();
                                answerItem.value = item["VALUE"].ToString();
                                if(item["TYPE"] != null)
                                {
                                    answerItem.type = item["TYPE"].ToString();
                                }                                


                                spPro.ScanCodes.Add(answerItem);
                            }
                        }
                    }

                    

                    // The object is returned even when only some keys were present; missing keys
                    // leave their properties at default values.
                    return spPro;
                }
                catch (Exception ex)
                {
                    Global.Log.Error("get ShortProcess detail failed,the reason is:" + ex.Message.ToString());
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());
            }

            // This line is reached after a failure in either try block.
            return null;
        }
        #endregion
    }
}
