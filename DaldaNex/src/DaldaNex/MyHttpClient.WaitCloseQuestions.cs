/*
 * Part of MyHttpClient: fetches pages of questions from the question service and turns each entry
 * into a MessageCenterRecord marked as a chat-room question, or fetches a user list by role. The
 * three list methods share one flow: build a JObject of token, phone number, user id and paging,
 * post it through YwGetHttpResponse, require a "status" of 0, then copy the fields of each array
 * element onto a new record. An empty reply, a non-zero status or any exception gives null, while
 * a successful reply with no usable entries gives an empty list. None of the methods awaits
 * anything, so each runs to completion on the calling thread before its task is returned.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using DaldaNex.BaseClass;
using System.Reflection;
using DaldaNex.Helper;

namespace DaldaNex
{
    public partial class MyHttpClient : DaldaNex.BaseClass.HttpWebRequestBase
    {
        #region A轮询接口（弃用）
        /// <summary>
        /// 待关闭问题
        /// </summary>
        public async System.Threading.Tasks.Task<List<MessageCenterRecord>> GetHistoryQuestionsWaitColse(string account, string page_no, string page_size)
        {
            // The token is read once, before the request is built, so every field of this request
            // uses the same token.
            string ywtoken = Global.Ywtoken;
            // Keeps the reply's status text; it stays empty when the reply has no "status" field.
            string SP_ID = string.Empty;
            try
            {
                // Lists questions waiting to be closed for the given user, paged by page_no and
                // page_size.
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/qryWaitCloseList";
                JObject param = new JObject();

                param.Add("token", ywtoken);
                param.Add("phone_no", ConfigManager.CurrentUserName);
                param.Add("user_id", account);
                param.Add("page_no", page_no);
                param.Add("page_size", page_size);
                // The JSON body is sent as text; an empty or null reply is treated as failure
                // below.
                string content = YwGetHttpResponse(url, param.ToString(), false);
                if (string.IsNullOrEmpty(content))
                    return null;

                JObject jObject = JObject.Parse(content);
                if (jObject["status"] != null)
                    SP_ID = jObject["status"].ToString();
                // A missing "status" leaves SP_ID empty, so int.Parse throws, the catch logs it
                // and the method returns null; a missing status therefore counts as failure here.
                if (int.Parse(SP_ID) != 0)
                    return null;

                List<MessageCenterRecord> MCrecored = new List<MessageCenterRecord>();
                // Without a "questions" field the method returns an empty list rather than null.
                if (jObject["questions"] != null)
                {
                    foreach (var item in jObject["questions"])
                    {
                        MessageCenterRecord mcr = new MessageCenterRecord();
                        mcr.RecordType = (int)ConstHelper.MessageRecordType.MRT_Question;
                        // An entry becomes a record only when QUESTION_ID and IM_GROUP_ID are both
                        // present and non-empty; any other entry is skipped without a log line.
                        if (item["QUESTION_ID"] != null)
                        {
                            string accid = item["QUESTION_ID"].ToString();
                            if (!string.IsNullOrEmpty(accid))
                            {
                                mcr.QuestionId = accid;
                                if (item["IM_GROUP_ID"] != null)
                                {
                                    string SPid = item["IM_GROUP_ID"].ToString();
                                    if (!string.IsNullOrEmpty(SPid))
                                    {
                                        // The account is the group id with Global.ChatRoomDomain
                                        // appended, which ties the question to its chat room.
                                        mcr.Account = SPid + Global.ChatRoomDomain;
                                        if (item["CONTENT"] != null)
                                            mcr.LastMessage = item["CONTENT"].ToString();
                                        if (item["QUESTION_STATUS"] != null)
                                        {
                                            // int.Parse throws on a non-numeric status, and that
                                            // one bad entry makes the whole call return null.
                                            // Status 6 is stored as 2, so for example "6" becomes
                                            // QuestionState 2 while "3" stays 3.
                                            int state = int.Parse(item["QUESTION_STATUS"].ToString());
                                            if (state == 6) state = 2;
                                            mcr.QuestionState = state;
                                        }
                                        if (item["CURRENT_HANDLER_ID"] != null)
                                            mcr.QuestionSid = item["CURRENT_HANDLER_ID"].ToString();
                                        if (item["CREATOR_ID"] != null)
                                            mcr.QuestionCname = item["CREATOR_ID"].ToString();
                                        if (item["SP_NAME"] != null)
                                            mcr.YwQuestionName = item["SP_NAME"].ToString();
                                        if (item["CREATE_TIME"] != null)
                                            mcr.DisplayTime = item["CREATE_TIME"].ToString();
                                        if (item["ARRIVE_DATE"] != null)
                                            mcr.ArriveTime = item["ARRIVE_DATE"].ToString();
                                        if (item["CREATE_TIMES"] != null)
                                            mcr.CreateTime = item["CREATE_TIMES"].ToString();
                                        if (item["IS_URGENT"] != null)
                                        {
                                            string urgent = item["IS_URGENT"].ToString();
                                            // Only an exact, case-sensitive "Y" marks the question
                                            // urgent; "y" or "1" give false.
                                            if (urgent.Equals("Y")) mcr.Questionurgent = true;
                                            else mcr.Questionurgent = false;
                                        }
                                        if (item["ROB_STATE"] != null)
                                        {
                                            // ROB_STATE "0" sets IsRobQuestion; any other value,
                                            // such as "1", clears it.
                                            mcr.IsRobQuestion = item["ROB_STATE"].ToString() == "0" ? true : false;
                                        }
                                        if (item["SERIAL_NO"] != null)
                                            mcr.QuestionNo = item["SERIAL_NO"].ToString();
                                        if (item["CURRENT_HANDLER_NAME"] != null)
                                            mcr.QuestionSname = item["CURRENT_HANDLER_NAME"].ToString();
                                        if (item["IS_HOT"] != null)
                                            mcr.Questionmark = item["IS_HOT"].ToString() == "Y" ? true : false;
                                        mcr.AccountType = (int)ConstHelper.AccountType.AT_ChatRoom;
                                        MCrecored.Add(mcr);
                                    }
                                }
                            }
                        }
                    }
                }

                // Records keep the order of the "questions" array.
                return MCrecored;

            }
            catch (Exception ex)
            {
                // The exception is logged with only its message, not its stack trace.
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// 未结案问题专家
        /// </summary>
        public async System.Threading.Tasks.Task<List<MessageCenterRecord>> GetQuestionsWaitCloseExpert(string account, string question_status, string page_no, string page_size)
        {
            try
            {
                // A different endpoint from the other list methods: it filters by sp_tag and, with
                // type "1", asks for the expert's view, and reads lower-case field names.
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/qryquestionlistwithtag";
                JObject param = new JObject();

                param.Add("token", Global.Ywtoken);
                param.Add("phone_no", ConfigManager.CurrentUserName);
                param.Add("user_id", account);
                param.Add("page_no", page_no);
                param.Add("page_size", page_size);
                param.Add("sp_tag", question_status);
                //专家身份
                param.Add("type", "1");

                string content = YwGetHttpResponse(url, param.ToString(), false);
                // Unlike the other list methods, an empty reply is logged before null is returned.
                if (string.IsNullOrEmpty(content))
                {
                    Global.Log.Error("调用未结案已结案接口返回空！");
                    return null;
                }
                JObject jObject = JObject.Parse(content);
                // Here a reply without "status" is accepted and parsed further, whereas the other
                // list methods return null for it.
                if (jObject["status"] != null)
                {
                    string status = jObject["status"].ToString();
                    if (int.Parse(status) != 0)
                    {
                        // If "desc" is missing, ToString on null throws, and the catch logs that
                        // exception instead of the description.
                        Global.Log.Error("调用未结案已结案状态错误：" + jObject["desc"].ToString());
                        return null;
                    }
                }
                List<MessageCenterRecord> MCrecored = new List<MessageCenterRecord>();
                if (jObject["sp_info_list"] != null)
                {
                    foreach (var item in jObject["sp_info_list"])
                    {
                        MessageCenterRecord mcr = new MessageCenterRecord();
                        mcr.RecordType = (int)ConstHelper.MessageRecordType.MRT_Question;
                        // Both question_id and group_id must be present, but empty values are
                        // kept, giving an empty QuestionId or a bare domain as Account.
                        if (item["question_id"] != null && item["group_id"] != null)
                        {
                            mcr.Account = item["group_id"].ToString() + Global.ChatRoomDomain;

                            mcr.QuestionId = item["question_id"].ToString();
                            if (item["handler"] != null)
                                mcr.QuestionSname = item["handler"].ToString();
                            if (item["handler_phone"] != null)
                                mcr.QuestionSid = item["handler_phone"].ToString();
                            if (item["question_time"] != null)
                                mcr.DisplayTime = item["question_time"].ToString();
                            // IsBusinessRecord has to be set before the status is read, because it
                            // chooses how the status is converted.
                            if (item["is_busi_order"] != null)
                                mcr.IsBusinessRecord = (item["is_busi_order"].ToString()) == "1" ? true : false;
                            if (item["question_status"] != null)
                            {
                                int state = 0;
                                // TryParse leaves state at 0 for a non-numeric status, so one bad
                                // entry does not abort the list as int.Parse does in the other
                                // methods.
                                int.TryParse(item["question_status"].ToString(), out state);
                                if (mcr.IsBusinessRecord)
                                {
                                    // Business records leave the status mapping to
                                    // BussinessState2QuestionStateConverter, which receives the
                                    // record and sets its state fields itself.
                                    BussinessState2QuestionStateConverter.Convert(mcr, state);
                                }
                                else
                                {
                                    // Ordinary questions use the same mapping as the other
                                    // methods: 6 becomes 2, other values pass through.
                                    if (state == 6) state = 2;
                                    mcr.QuestionState = state;
                                }
                            }
                            if (item["content"] != null)
                                mcr.LastMessage = item["content"].ToString();

                            // When the reply names no creator, the current user is recorded as
                            // creator.
                            if (item["creator_id"] != null)
                                mcr.QuestionCname = item["creator_id"].ToString();
                            else
                                mcr.QuestionCname = ConfigManager.CurrentUserName;


                            if (item["arrive_date"] != null)
                                mcr.ArriveTime = item["arrive_date"].ToString();

                            if (item["question_times"] != null)
                                mcr.CreateTime = item["question_times"].ToString();

                            if (item["is_urgent"] != null)
                            {
                                string urgent = item["is_urgent"].ToString();
                                mcr.Questionurgent = (urgent.Equals("Y")) ? true : false;
                            }
                            if (item["serial_no"] != null)
                                mcr.QuestionNo = item["serial_no"].ToString();

                            // The name is the asker followed directly by the serial number, e.g.
                            // asker "A" and serial_no "0012" give "A0012"; if either field is
                            // missing the name stays unset.
                            if (item["asker"] != null)
                                if (item["serial_no"] != null)
                                    mcr.YwQuestionName = item["asker"].ToString() + item["serial_no"].ToString();
                            mcr.AccountType = (int)ConstHelper.AccountType.AT_ChatRoom;
                            MCrecored.Add(mcr);
                        }
                    }
                }
                // An empty list is returned when "sp_info_list" is missing or no entry has both
                // ids.
                return MCrecored;

            }
            catch (Exception ex)
            {
                Global.Log.Error("调用未结案已结案接口异常：" + ex.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// 未结案问题
        /// </summary>
        public async System.Threading.Tasks.Task<List<MessageCenterRecord>> GetQuestionsWaitClose(string account, string question_status, string page_no, string page_size)
        {

            string ywtoken = Global.Ywtoken;
            string SP_ID = string.Empty;
            try
            {
                // The endpoint differs from the expert method's in its "4pc" suffix and sends no
                // "type" field; the reply is read with the upper-case field names of the first
                // method.
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/qryquestionlistwithtag4pc";
                JObject param = new JObject();



                param.Add("token", ywtoken);
                param.Add("phone_no", ConfigManager.CurrentUserName);
                param.Add("user_id", account);
                param.Add("page_no", page_no);
                param.Add("page_size", page_size);
                param.Add("sp_tag", question_status);
                string content = YwGetHttpResponse(url, param.ToString(), false);
                if (string.IsNullOrEmpty(content))
                    return null;

                JObject jObject = JObject.Parse(content);

                if (jObject["status"] != null)
                    SP_ID = jObject["status"].ToString();
                // As in the first method, a missing "status" makes int.Parse throw and the method
                // return null.
                if (int.Parse(SP_ID) != 0)
                    return null;

                List<MessageCenterRecord> MCrecored = new List<MessageCenterRecord>();
                if (jObject["questions"] != null)
                {
                    foreach (var item in jObject["questions"])
                    {
                        MessageCenterRecord mcr = new MessageCenterRecord();
                        mcr.RecordType = (int)ConstHelper.MessageRecordType.MRT_Question;
                        // The same filter as the first method: QUESTION_ID and IM_GROUP_ID must
                        // both be non-empty or the entry is dropped.
                        if (item["QUESTION_ID"] != null)
                        {
                            string accid = item["QUESTION_ID"].ToString();
                            if (!string.IsNullOrEmpty(accid))
                            {
                                mcr.QuestionId = accid;
                                if (item["IM_GROUP_ID"] != null)
                                {
                                    string SPid = item["IM_GROUP_ID"].ToString();
                                    if (!string.IsNullOrEmpty(SPid))
                                    {
                                        mcr.Account = SPid + Global.ChatRoomDomain;
                                        if (item["CONTENT"] != null)
                                            mcr.LastMessage = item["CONTENT"].ToString();
                                        if (item["QUESTION_STATUS"] != null)
                                        {
                                            // Status 6 is stored as 2; a non-numeric status throws
                                            // and the whole call returns null.
                                            int state = int.Parse(item["QUESTION_STATUS"].ToString());
                                            if (state == 6) state = 2;
                                            mcr.QuestionState = state;
                                        }
                                        if (item["CURRENT_HANDLER_ID"] != null)
                                            mcr.QuestionSid = item["CURRENT_HANDLER_ID"].ToString();
                                        if (item["CREATOR_ID"] != null)
                                            mcr.QuestionCname = item["CREATOR_ID"].ToString();
                                        if (item["SP_NAME"] != null)
                                            mcr.YwQuestionName = item["SP_NAME"].ToString();
                                        if (item["ARRIVE_DATE"] != null)
                                            mcr.ArriveTime = item["ARRIVE_DATE"].ToString();
                                        if (item["CREATE_TIME"] != null)
                                            mcr.DisplayTime = item["CREATE_TIME"].ToString();
                                        if (item["CREATE_TIMES"] != null)
                                            mcr.CreateTime = item["CREATE_TIMES"].ToString();
                                        if (item["IS_URGENT"] != null)
                                        {
                                            string urgent = item["IS_URGENT"].ToString();
                                            if (urgent.Equals("Y")) mcr.Questionurgent = true;
                                            else mcr.Questionurgent = false;
                                        }
                                        // This is the only list method that reads IS_ACCEPT; an
                                        // exact "1" sets QuestionAccept and anything else clears
                                        // it.
                                        if (item["IS_ACCEPT"] != null)
                                        {
                                            string accept = item["IS_ACCEPT"].ToString();
                                            if (accept.Equals("1")) mcr.QuestionAccept = true;
                                            else mcr.QuestionAccept = false;
                                        }
                                        if (item["ROB_STATE"] != null)
                                        {
                                            mcr.IsRobQuestion = item["ROB_STATE"].ToString() == "0" ? true : false;
                                        }
                                        if (item["SERIAL_NO"] != null)
                                            mcr.QuestionNo = item["SERIAL_NO"].ToString();
                                        if (item["CURRENT_HANDLER_NAME"] != null)
                                            mcr.QuestionSname = item["CURRENT_HANDLER_NAME"].ToString();
                                        if (item["IS_HOT"] != null)
                                            mcr.Questionmark = item["IS_HOT"].ToString() == "Y" ? true : false;
                                        // AccountType is set last, right before the record is
                                        // added, so only kept entries get it.
                                        mcr.AccountType = (int)ConstHelper.AccountType.AT_ChatRoom;
                                        MCrecored.Add(mcr);
                                    }
                                }
                            }
                        }
                    }
                }

                return MCrecored;

            }
            catch (Exception ex)
            {
                // As in the first method, only the exception message is logged.
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                return null;
            }
        }

        
        /// <summary>
        /// Asks for the users who hold the XF_DEP_ASK role, on behalf of the current user.
        /// </summary>
        public async System.Threading.Tasks.Task<List<MessageCenterRecord>> GetExpertsListByTitle(string expertphone)
        {
            // The start tick is taken before the URL is chosen, so the logged time includes
            // building the request as well as the call.
            long startTime = TimeHelper.getTick();
            try
            {
                string url = string.Empty;
                // ConfigManager.OffDataBroadIp picks the older throwbill path; otherwise the
                // versioned eask path is used. Both end with the current user name.
                if (ConfigManager.OffDataBroadIp)
                {
                    url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/userservice/qryusersbyrole/" + ConfigManager.CurrentUserName;
                }
                else
                {
                    url = ECUrl.Invoke.BaseUrl + "/eask/userservice/qryusersbyrole/v1/" + ConfigManager.CurrentUserName;
                }

                JObject json = new JObject();
                // The role is sent as the numeric value of the enum, in text form.
                json.Add("user_roles", ((int)XF_DEP.XF_DEP_ASK).ToString());
                json.Add("account", ConfigManager.CurrentUserName);
                // serial_no and last_updatetime are fixed literals on every call.
                json.Add("serial_no", "10000001");
                json.Add("last_updatetime", "20150101101010");

                // The result of invokeRicherPost is returned as is; this method does no parsing or
                // status check of its own.
                var content = HttpWebResponseUtility.invokeRicherPost(url, json.ToString());
                long endTime = TimeHelper.getTick();
                // The elapsed time is logged only when the call returns, not when it throws.
                Utils.Log($"calling {MethodBase.GetCurrentMethod().Name} used {(endTime - startTime)}ms");
                return content;
            }
            catch (Exception ex)
            {
                // Unlike the other methods, the whole exception, stack trace included, goes to
                // Utils.Log rather than Global.Log.
                Utils.Log($"disaster happened when calling {MethodBase.GetCurrentMethod().Name},{ex}");
                return null;
            }
        }
        #endregion
    }
}
