/*
 * Sends JSON requests to REST endpoints built on ECUrl.Invoke.BaseUrl and turns the replies into
 * records, flags or small result objects for the desktop client. Nearly every method follows one
 * path. It reads Global.Ywtoken, and usually ConfigManager.CurrentUserName, at call time and fills
 * a JObject. It posts that object's text through YwGetHttpResponse and parses the reply with
 * Newtonsoft.Json, treating a "status" of "0" as success. Failures are logged through Global.Log,
 * and many methods also show a dialog before returning null, false, "1" or a negative status. None
 * of the async methods awaits anything, so each runs to completion on the calling thread, dialogs
 * included.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using DaldaNex.BaseClass;
using DaldaNex.Helper;
using log4net.Appender;
using H.NotifyIcon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DaldaNex
{
    /// <summary>
    /// HTTP
    /// </summary>
    #region HTTP类
    public partial class MyHttpClient : HttpWebRequestBase
    {
        /// <summary>
        /// Fetches the standard terms for the logged-in user and appends one StandardMessageDetail
        /// per array item to the shared ExpressionsHelper.StandardMsgExpressions list. Nothing is
        /// returned, so callers read that list afterwards. The list is not cleared first, so two
        /// successful calls add every term twice. A non-"0" status or a missing "standardTerms" key
        /// leaves the list unchanged and shows no message.
        /// </summary>
        public void GetStandardMesageList()
        {
            string tempUrl = string.Empty;
            string tempToken = Global.Ywtoken;
            try
            {
                // The endpoint is the base URL plus a fixed path, so the base must already be set
                // on ECUrl.Invoke before this runs.
                tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/afficheService/qryStandardTerms";
                JObject obj = new JObject();
                obj.Add("token", tempToken);
                obj.Add("phone_no", ConfigManager.CurrentUserName);
                string requestData = obj.ToString();
                string responseData = YwGetHttpResponse(tempUrl, requestData);
                // An empty or null reply is logged and ends the call with the shared list
                // unchanged.
                if (string.IsNullOrEmpty(responseData))
                {
                    Global.Log.Error("获取标准规范用语接口返回内容为空！");
                    return;
                }

                JObject parsdJson = JObject.Parse(responseData);
                string status = string.Empty;
                // A reply without "status" leaves status as an empty string, which fails the "0"
                // test below, so it is handled like any other failure.
                if (parsdJson["status"] != null)
                {
                    status = parsdJson["status"].ToString();
                }
                if (status.Equals("0"))
                {
                    if (parsdJson["standardTerms"] != null)
                    {
                        // The array is serialised and parsed again, and each item is parsed again
                        // as a JObject. An item that is not an object makes JObject.Parse throw,
                        // and the catch is reached after the earlier items have already been
                        // appended.
                        JArray standardterms = JArray.Parse(parsdJson["standardTerms"].ToString());
                        for (int i = 0; i < standardterms.Count; i++)
                        {
                            JObject onestandardterms = JObject.Parse(standardterms[i].ToString());
                            StandardMessageDetail onestandardmsg = new StandardMessageDetail();
                            // Each field is copied only when its key exists, so an absent key
                            // leaves the property at StandardMessageDetail's own default. A key
                            // holding JSON null is not a C# null; ToString on it yields an empty
                            // string.
                            if (onestandardterms["AFFICHE_ID"] != null)
                            {
                                onestandardmsg.AfficheID = onestandardterms["AFFICHE_ID"].ToString();
                            }
                            if (onestandardterms["AFFICHE_TITLE"] != null)
                            {
                                onestandardmsg.AfficheTitle = onestandardterms["AFFICHE_TITLE"].ToString();
                            }
                            if (onestandardterms["AFFICHE_CONTENT"] != null)
                            {
                                onestandardmsg.AfficheContent = onestandardterms["AFFICHE_CONTENT"].ToString();
                            }
                            if (onestandardterms["PUBLISH_DATE"] != null)
                            {
                                onestandardmsg.PublishDate = onestandardterms["PUBLISH_DATE"].ToString();
                            }

                            // Items are added one at a time inside the loop, so a failure part-way
                            // through leaves a partial set of terms in the shared list.
                            ExpressionsHelper.StandardMsgExpressions.Add(onestandardmsg);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from the request or from parsing, is only logged with the
                // method name; the caller gets no signal beyond the state of the list.
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }

        }

        //上下班提醒
        public string YwSigninout(string mobile, string token, string inout)
        {
            // The result starts as "1" so that a reply without "status" counts as non-success. The
            // caller receives the raw status string, an empty string for an empty reply, or "1"
            // after an exception.
            string tempResult = "1";
            string tempDesc = string.Empty;
            try
            {
                string tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/workservice/signinorout";
                // The body is built by concatenation. For mobile "123" and inout "in" it reads
                // {"token":"…","phone_no":"123","user_id":"123","resource":"…","behavior":"in"}.
                // The same mobile fills both phone_no and user_id, and resource comes from
                // ConfigManager.ResourceKey.
                string tempJson = "{";
                tempJson += "\"token\":\"" + Global.Ywtoken + "\",";
                tempJson += "\"phone_no\":\"" + mobile + "\",";
                tempJson += "\"user_id\":\"" + mobile + "\",";
                tempJson += "\"resource\":\"" + ConfigManager.ResourceKey + "\",";
                tempJson += "\"behavior\":\"" + inout + "\"";
                tempJson += "}";
                string tempResponse = YwGetHttpResponse(tempUrl, tempJson);
                if (string.IsNullOrEmpty(tempResponse))
                {
                    // An empty reply returns an empty string rather than "1", so a caller
                    // comparing with "0" sees both as failure but can still tell them apart.
                    return string.Empty;
                }
                JObject jobj = JObject.Parse(tempResponse);
                if (jobj["status"] != null)
                {
                    // The status is returned as text exactly as the server sent it; no numeric
                    // parsing happens here, so "0" and "00" would be different results to a
                    // caller.
                    tempResult = jobj["status"].ToString();
                }
                if (jobj["desc"] != null)
                {
                    tempDesc = jobj["desc"].ToString();
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                return "1";
            }
            return tempResult;
        }

        //移除用户对应不一致的客户端
        public string KickCurrentAccountInOtherPC(string mobile, string token)
        {
            // Works like YwSigninout without a behavior field. It returns the server's status
            // string, an empty string for an empty reply, and "1" when the status is missing or an
            // exception occurs.
            string tempResult = "1";
            string tempDesc = string.Empty;
            try
            {
                string tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/workservice/signInReject";
                // The body carries the token, the same mobile as both user_id and phone_no, and
                // ConfigManager.ResourceKey. The key order differs from YwSigninout, which does
                // not matter to a JSON reader.
                string tempJson = "{";
                tempJson += "\"token\":\"" + Global.Ywtoken + "\",";
                tempJson += "\"user_id\":\"" + mobile + "\",";
                tempJson += "\"phone_no\":\"" + mobile + "\",";
                tempJson += "\"resource\":\"" + ConfigManager.ResourceKey + "\"";
                tempJson += "}";
                string tempResponse = YwGetHttpResponse(tempUrl, tempJson);
                if (string.IsNullOrEmpty(tempResponse))
                {
                    return string.Empty;
                }
                JObject jobj = JObject.Parse(tempResponse);
                if (jobj["status"] != null)
                {
                    tempResult = jobj["status"].ToString();
                }
                if (jobj["desc"] != null)
                {
                    tempDesc = jobj["desc"].ToString();
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                return "1";
            }
            return tempResult;
        }

        //咨询服务记录
        public async Task<List<MessageCenterRecord>> YwQuestionRecord(string qry_type, string token, string questionstatus, string bindex, string eindex)
        {
            // On status "0" the method returns a list built from "querydata", which is empty when
            // that key is absent. It returns null for an empty reply, a non-"0" status or an
            // exception, so callers must test for null before iterating.
            string tempUrl = string.Empty;
            string tempToken = Global.Ywtoken;
            string tempPssword = ConfigManager.CurrentPassword;
            try
            {
                tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/queryquestion";
                JObject obj = new JObject();
                obj.Add("token", tempToken);
                obj.Add("phone_no", ConfigManager.CurrentUserName);
                obj.Add("qry_type", qry_type);
                obj.Add("question_status", questionstatus);
                // bindex and eindex are sent as pageno and pagesize exactly as given, with no
                // conversion or range check.
                obj.Add("pageno", bindex);
                obj.Add("pagesize", eindex);

                string jsonstring = obj.ToString();
                string result = YwGetHttpResponse(tempUrl, jsonstring);
                if (string.IsNullOrEmpty(result))
                {
                    Global.Log.Error("返回内容为空！");
                    return null;
                }

                JObject parsdJson = JObject.Parse(result);
                string status = string.Empty;
                if (parsdJson["status"] != null)
                {
                    status = parsdJson["status"].ToString();
                }
                if (status.Equals("0"))
                {
                    List<MessageCenterRecord> tempRecords = new List<MessageCenterRecord>();
                    if (parsdJson["querydata"] != null)
                    {
                        JArray result_data = JArray.Parse(parsdJson["querydata"].ToString());
                        for (int i = 0; i < result_data.Count; i++)
                        {
                            // Each item goes through MessageCenterRecord.Loadrecord with mode
                            // "qry" and a null second argument. The history search and the
                            // question-list methods below use the same mode, so a change in how
                            // Loadrecord reads "qry" data affects all of them.
                            JObject data = JObject.Parse(result_data[i].ToString());

                            MessageCenterRecord record = new MessageCenterRecord();
                            record.Loadrecord("qry", null, data);

                            tempRecords.Add(record);
                        }
                    }

                    return tempRecords;
                }
                else
                {
                    // This failure handling recurs in several methods here. The reply is logged,
                    // then code "101" raises ErrorHintNewWindow and any other code shows a
                    // YWMessageBox with the combined status and desc. When "desc" is absent
                    // nothing is logged or shown, and null is still returned.
                    if (parsdJson["desc"] != null)
                    {
                        Global.Log.Error("请求服务:" + status + "-" + parsdJson["desc"].ToString() + "!");
                        string tempCode = status;
                        if (tempCode.Equals("101"))
                        {
                            string tempMsg = "系统繁忙，请求服务:" + status + "-" + parsdJson["desc"].ToString();
                            string tempHint = DaldaNex.YW.ErrorHintNewWindow.ShowHint("提示", "", "取消", tempMsg);
                        }
                        else
                        {
                            string tempMsg = "请求服务:" + status + "-" + parsdJson["desc"].ToString();
                            DaldaNex.YWMessageBox.Show(tempMsg, "温馨提示", DaldaNex.YW.YWMessageType.singleok);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return null;
        }

        //咨询处理
        public YwQuestionOpResult TWQuestionOp(string question_id, string question_operation, string question_owner_id, string questionsid, string question_operator, string estimate_level = "", string cause_content = "", string cause_option = "", string score = "", string solvetype = "")
        {
            // Synchronous. The returned object carries status and desc, and -1 marks every local
            // failure: a missing operation, an empty reply, an exception, or a status text that
            // int.Parse rejects, such as "ok".
            YwQuestionOpResult result = new YwQuestionOpResult();
            string tempToken = Global.Ywtoken;
            // The operation is required because it is both sent and compared with "7" below.
            // Without it the call is refused before any request is made.
            if (string.IsNullOrEmpty(question_operation))
            {
                result.status = -1;
                result.desc = "缺少问题操作类型.";
                return result;
            }

            try
            {
                string tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/handlequestion";
                JObject obj = new JObject();
                JArray ja = new JArray();
                obj.Add("token", tempToken);
                obj.Add("phone_no", ConfigManager.CurrentUserName);

                // Optional inputs are added only when non-empty, so the server sees an absent key
                // rather than an empty string for anything the caller left blank.
                if (!string.IsNullOrEmpty(question_id))
                {
                    obj.Add("question_id", question_id);
                }
                obj.Add("question_operation", question_operation);
                // question_operator is sent as question_dispather_id. For operation "7" it is also
                // sent as estimator, as the check a few steps below shows.
                if (!string.IsNullOrEmpty(question_operator))
                {
                    obj.Add("question_dispather_id", question_operator);
                }
                if (!string.IsNullOrEmpty(question_owner_id))
                {
                    obj.Add("question_owner_id", question_owner_id);
                }
                if (!string.IsNullOrEmpty(question_operator) && question_operation.Equals("7"))
                {
                    obj.Add("estimator", question_operator);
                }
                // expert falls back to "0" when no id is given, so the key is present on every
                // request.
                if (!string.IsNullOrEmpty(questionsid))
                {
                    obj.Add("expert", questionsid);
                }
                else
                {
                    obj.Add("expert", "0");
                }
                // type is fixed at "1" for every call made through this method.
                obj.Add("type", "1");
                if (!string.IsNullOrEmpty(estimate_level))
                {
                    obj.Add("estimate_level", estimate_level);
                }


                if (!string.IsNullOrEmpty(cause_content))
                {
                    obj.Add("cause_content", cause_content);
                }
                // Operation "7" always sends score "100", whatever score the caller passed; other
                // operations send no score key. For example, operation "7" with operator "u1"
                // produces question_dispather_id "u1", estimator "u1" and score "100".
                if (question_operation.Equals("7"))
                {
                    score = "100";
                    obj.Add("score", score);
                }

                if (!string.IsNullOrEmpty(cause_option))
                {
                    obj.Add("cause_option", cause_option);
                }
                if (!string.IsNullOrEmpty(solvetype))
                {
                    obj.Add("solve_type", solvetype);
                }

                // The JObject keeps keys in the order they were added, so the request text follows
                // the order of the steps above.
                string jsonstring = obj.ToString();
                string tempResponse = YwGetHttpResponse(tempUrl, jsonstring);

                if (string.IsNullOrEmpty(tempResponse))
                {
                    result.status = -1;
                    result.desc = "请求结果返回空";
                    return result;
                }
                else
                {
                    JObject jobj = JObject.Parse(tempResponse);
                    if (jobj["status"] != null)
                    {
                        // A status that is not an integer makes int.Parse throw. The catch then
                        // overwrites status with -1 and desc with the exception message.
                        result.status = int.Parse(jobj["status"].ToString());
                    }
                    if (jobj["desc"] != null)
                    {
                        result.desc = jobj["desc"].ToString();
                    }
                }

            }
            catch (Exception ex)
            {
                result.status = -1;
                result.desc = ex.Message.ToString();
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return result;
        }

        //再评价
        public EvaluationResult GetSecondEvaluation(string phone, string level)
        {
            // Requests the cause options for a given level. Unlike the methods that force -1, an
            // exception here is only logged, and result keeps whatever status and desc had been
            // set before the failure.
            EvaluationResult result = new EvaluationResult();
            string tempToken = Global.Ywtoken;

            try
            {
                string tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/restartGradeCauseOptions";
                JObject obj = new JObject();
                // Only the token is always sent. phone and level are added when non-empty, and
                // ConfigManager.CurrentUserName is not used, so the caller chooses the phone.
                obj.Add("token", tempToken);

                if (!string.IsNullOrEmpty(phone))
                {
                    obj.Add("phone_no", phone);
                }
                if (!string.IsNullOrEmpty(level))
                {
                    obj.Add("sel_level", level);
                }

                string jsonstring = obj.ToString();
                string tempResponse = YwGetHttpResponse(tempUrl, jsonstring);

                if (string.IsNullOrEmpty(tempResponse))
                {
                    // An empty reply is reported as -1 with a fixed desc and no options read.
                    result.status = -1;
                    result.desc = "请求结果返回空";
                    return result;
                }
                else
                {
                    JObject jobj = JObject.Parse(tempResponse);
                    if (jobj["status"] != null)
                    {
                        result.status = int.Parse(jobj["status"].ToString());
                    }
                    if (jobj["desc"] != null)
                    {
                        result.desc = jobj["desc"].ToString();
                    }
                    // Options are read only for status 0. Any other status returns at once with
                    // the server's desc and an untouched option list.
                    if (result.status != 0)
                    {
                        return result;
                    }

                    if (jobj["cause_option"] != null)
                    {
                        // Each element is indexed by key. An element lacking OPTION_VALUE or
                        // OPTION_NAME still yields a CauseOption, with that property left unset,
                        // and it is appended in reply order.
                        foreach (JToken oneopt in jobj["cause_option"])
                        {
                            CauseOption opt = new CauseOption();
                            if (oneopt["OPTION_VALUE"] != null)
                            {
                                opt.OPTION_VALUE = oneopt["OPTION_VALUE"].ToString();
                            }
                            if (oneopt["OPTION_NAME"] != null)
                            {
                                opt.OPTION_NAME = oneopt["OPTION_NAME"].ToString();
                            }
                            result.COlist.Add(opt);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return result;
        }

        //勋章颁发
        public YwQuestionOpResult YwPubMedalOp(List<string> phonelist, int type)
        {
            // Synchronous and mapped in two ways by type. Type 0 sends "type":"2" with the phones
            // in nx_phone. Type 1 sends "type":"1" with them in hd_phone. Any other value sends
            // "type":"1" and no phone key at all.
            YwQuestionOpResult result = new YwQuestionOpResult();
            string tempToken = Global.Ywtoken;
            string tempUrl = string.Empty;
            try
            {
                tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/staffservice/msErPubMedal";
                JObject obj = new JObject();
                obj.Add("token", tempToken);
                // pub_phone is always the logged-in user, while the recipients come from
                // phonelist.
                obj.Add("pub_phone", ConfigManager.CurrentUserName);
                obj.Add("type", type == 0 ? "2" : "1");

                string tempPhones = string.Empty;
                // The phones are joined with commas, so ["a","b","c"] gives "a,b,c" and an empty
                // list gives "". An empty first entry is dropped because the next one replaces it:
                // ["", "x"] gives "x". A null list throws here and the catch returns -1.
                for (int i = 0; i < phonelist.Count; i++)
                {
                    if (string.IsNullOrEmpty(tempPhones))
                    {
                        tempPhones = phonelist[i];
                    }
                    else
                    {
                        tempPhones += "," + phonelist[i];
                    }
                }
                if (type == 0)
                {
                    obj.Add("nx_phone", tempPhones);
                }
                else if (type == 1)
                {
                    obj.Add("hd_phone", tempPhones);
                }

                string jsonstring = obj.ToString();
                // The request goes out even when the phone string is empty; the method does not
                // check that any recipient was given.
                string tempResponse = YwGetHttpResponse(tempUrl, jsonstring);

                if (string.IsNullOrEmpty(tempResponse))
                {
                    result.status = -1;
                    result.desc = "请求结果返回空";
                    return result;
                }
                else
                {
                    JObject jobj = JObject.Parse(tempResponse);
                    if (jobj["status"] != null)
                    {
                        // A non-numeric status makes int.Parse throw, so the result becomes -1
                        // with the exception message as desc.
                        result.status = int.Parse(jobj["status"].ToString());
                    }
                    if (jobj["desc"] != null)
                    {
                        result.desc = jobj["desc"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                result.status = -1;
                result.desc = ex.Message.ToString();
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return result;
        }


        //切换专家组状态
        public async Task<bool> ExpertInOutGroup(string Account, string type)
        {
            // Returns true only when status equals "0". A failure that carries desc is logged and
            // shown in a message box; one without desc returns false silently. An empty reply or
            // an exception also yields false.
            string tempUrl = string.Empty;
            string tempToken = Global.Ywtoken;
            string tempPssword = ConfigManager.CurrentPassword;
            string expertInOut_status = "0";
            try
            {
                tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/dialservice/changeexpertstatus";
                JObject obj = new JObject();
                obj.Add("token", tempToken);
                // phone_no is always the logged-in user while Account goes as user_id, so the
                // account whose state changes need not be the caller's.
                obj.Add("phone_no", ConfigManager.CurrentUserName);
                obj.Add("user_id", Account);
                // type is forwarded unchanged as the "status" field; this method does not check
                // which values are allowed.
                obj.Add("status", type);

                string jsonstring = obj.ToString();
                string result = YwGetHttpResponse(tempUrl, jsonstring);
                if (string.IsNullOrEmpty(result))
                {
                    Global.Log.Error("返回内容为空！");
                    return false;
                }

                JObject parsdJson = JObject.Parse(result);
                string status = string.Empty;
                if (parsdJson["status"] != null)
                {
                    status = parsdJson["status"].ToString();
                }
                if (status.Equals(expertInOut_status))
                {
                    return true;
                }
                else
                {
                    if (parsdJson["desc"] != null)
                    {
                        Global.Log.Error("请求服务:" + status + "-" + parsdJson["desc"].ToString() + "!");
                        string tempMsg = "切换专家组失败，请求服务:" + status + "-" + parsdJson["desc"].ToString();
                        DaldaNex.YWMessageBox.Show(tempMsg, "温馨提示", DaldaNex.YW.YWMessageType.singleok);
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return false;
        }

        //im消息推送
        public async Task<bool> SendMessage(string sender, List<string> sendee, string mymessage)
        {
            // Failures here are only logged, never shown to the user. False comes back for an
            // empty reply, a non-"0" status or an exception.
            string tempUrl = string.Empty;
            string tempToken = Global.Ywtoken;
            string tempPssword = ConfigManager.CurrentPassword;
            string sendResult = "0";
            try
            {
                tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/imservice/send_msg";
                // time is DateTime.Now formatted with the current culture's default pattern, so
                // its text depends on the machine's regional settings.
                string tempTime = DateTime.Now.ToString();
                // msgtype is fixed at "1" for every message sent through this method.
                string tempMsgType = "1";

                JObject obj = new JObject();
                JArray ja = new JArray();
                obj.Add("token", tempToken);
                obj.Add("sender", sender);
                obj.Add("msgtype", tempMsgType);
                obj.Add("time", tempTime);
                obj.Add("msg", mymessage);

                // Each recipient becomes one string in a JSON array, unlike the methods here that
                // join ids with commas. A null sendee list throws and the catch returns false.
                foreach (string tel in sendee)
                {
                    ja.Add(tel);
                }
                obj.Add("sendee", ja);

                string jsonstring = obj.ToString();
                string result = YwGetHttpResponse(tempUrl, jsonstring);
                if (string.IsNullOrEmpty(result))
                {
                    Global.Log.Error("返回内容为空！");
                    return false;
                }

                JObject parsdJson = JObject.Parse(result);
                string status = string.Empty;
                if (parsdJson["status"] != null)
                {
                    status = parsdJson["status"].ToString();
                }
                if (status.Equals(sendResult))
                {
                    return true;
                }
                else
                {
                    if (parsdJson["desc"] != null)
                    {
                        Global.Log.Error("请求服务:" + status + "-" + parsdJson["desc"].ToString() + "!");
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                return false;
            }
        }


        //历史搜索接口
        public async Task<HistoryQueryResulet> YwHistorySearchQuestions(string keyWords, bool IsMine, string start_time, string end_time, string type, string subtype, string pageindex = "1", string row = "10")
        {
            // Returns null for an empty reply, a non-"0" status or an exception. On success it
            // returns a filled HistoryQueryResulet, even when the reply has no "data".
            string tempUrl = string.Empty;
            string tempToken = Global.Ywtoken;
            string tempPssword = ConfigManager.CurrentPassword;
            try
            {
                // IsMine selects the search scope sent as type: true sends "1" and false sends
                // "2". The same flag later decides whether "count" is read.
                string tempType = IsMine ? "1" : "2";

                tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/staffservice/msErselsearch";
                JObject obj = new JObject();
                obj.Add("token", tempToken);
                obj.Add("type", tempType);
                obj.Add("phone", ConfigManager.CurrentUserName);
                obj.Add("keyword", keyWords);
                obj.Add("begin_time", start_time);
                obj.Add("end_time", end_time);
                // The paging defaults "1" and "10" are sent as text, as are the time bounds,
                // without any format check.
                obj.Add("pageindex", pageindex);
                obj.Add("row", row);
                // msg_type and msg_sub_type are omitted when empty, so a blank filter is left for
                // the server to interpret.
                if (!string.IsNullOrEmpty(type))
                {
                    obj.Add("msg_type", type);
                }
                if (!string.IsNullOrEmpty(subtype))
                {
                    obj.Add("msg_sub_type", subtype);
                }

                string jsonstring = obj.ToString();
                string result = YwGetHttpResponse(tempUrl, jsonstring);
                if (string.IsNullOrEmpty(result))
                {
                    Global.Log.Error("返回内容为空！");
                    return null;
                }

                JObject parsdJson = JObject.Parse(result);
                string status = string.Empty;
                if (parsdJson["status"] != null)
                {
                    status = parsdJson["status"].ToString();
                }
                HistoryQueryResulet qyResult = new HistoryQueryResulet();
                if (status.Equals("0"))
                {
                    // count is read only for the non-own search. For IsMine, Count stays at
                    // HistoryQueryResulet's own default even if the reply carries a count.
                    if (!IsMine)
                    {
                        if (parsdJson["count"] != null)
                        {
                            // An empty count string is skipped.
                            if (!string.IsNullOrEmpty(parsdJson["count"].ToString()))
                            {
                                qyResult.Count = parsdJson["count"].ToString();
                            }
                        }
                    }

                    // Records are added to qyResult.MessageCenterList. A status "0" reply without
                    // "data" still returns qyResult, so an empty result and a failure (null) stay
                    // distinct for the caller.
                    if (parsdJson["data"] != null)
                    {
                        JArray result_data = JArray.Parse(parsdJson["data"].ToString());
                        for (int i = 0; i < result_data.Count; i++)
                        {
                            JObject data = JObject.Parse(result_data[i].ToString());

                            MessageCenterRecord record = new MessageCenterRecord();
                            record.Loadrecord("qry", null, data);

                            qyResult.MessageCenterList.Add(record);
                        }
                    }
                    return qyResult;
                }
                else
                {
                    if (parsdJson["desc"] != null)
                    {
                        Global.Log.Error("请求服务:" + status + "-" + parsdJson["desc"].ToString() + "!");
                        string tempCode = status;
                        if (tempCode.Equals("101"))
                        {
                            string tempMsg = "系统繁忙，请求服务:" + status + "-" + parsdJson["desc"].ToString();
                            string tempHint = DaldaNex.YW.ErrorHintNewWindow.ShowHint("提示", "", "取消", tempMsg);
                        }
                        else
                        {
                            string tempMsg = "请求服务:" + status + "-" + parsdJson["desc"].ToString();
                            DaldaNex.YWMessageBox.Show(tempMsg, "温馨提示", DaldaNex.YW.YWMessageType.singleok);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// 获取在线用户列表
        /// </summary>
        /// <returns></returns>
        public async Task<List<string>> GetYwOnlineUsers()
        {
            // On success the method returns the "onlineList" entries as strings, or an empty list
            // when the key is absent. It returns null for an empty reply, a non-"0" status or an
            // exception.
            string tempUrl = string.Empty;
            string tempToken = Global.Ywtoken;
            string tempPssword = ConfigManager.CurrentPassword;
            try
            {
                tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/workservice/traceOnline";
                JObject obj = new JObject();
                obj.Add("token", tempToken);
                obj.Add("phone_no", ConfigManager.CurrentUserName);

                string jsonstring = obj.ToString();
                string result = YwGetHttpResponse(tempUrl, jsonstring);
                if (string.IsNullOrEmpty(result))
                {
                    Global.Log.Error("返回内容为空！");
                    return null;
                }

                JObject parsdJson = JObject.Parse(result);
                string status = string.Empty;
                if (parsdJson["status"] != null)
                {
                    status = parsdJson["status"].ToString();
                }
                if (status.Equals("0"))
                {
                    List<string> tempresult = new List<string>();
                    if (parsdJson["onlineList"] != null)
                    {
                        // The as cast yields null when onlineList is not an array. Select then
                        // throws, and the catch logs it and returns null. Each string entry
                        // converts to its plain text, and numbers become their text form.
                        var arr = parsdJson["onlineList"] as JArray;
                        tempresult = arr.Select(x => x.ToString()).ToArray().ToList();
                    }

                    return tempresult;
                }
                else
                {
                    if (parsdJson["desc"] != null)
                    {
                        Global.Log.Error("请求服务:" + status + "-" + parsdJson["desc"].ToString() + "!");
                        string tempCode = status;
                        if (tempCode.Equals("101"))
                        {
                            string tempMsg = "系统繁忙，请求服务:" + status + "-" + parsdJson["desc"].ToString();
                            string tempHint = DaldaNex.YW.ErrorHintNewWindow.ShowHint("提示", "", "取消", tempMsg);
                        }
                        else
                        {
                            string tempMsg = "请求服务:" + status + "-" + parsdJson["desc"].ToString();
                            DaldaNex.YWMessageBox.Show(tempMsg, "温馨提示", DaldaNex.YW.YWMessageType.singleok);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return null;
        }

        //定时发送心跳消息
        public async Task<YwHttpRequestResult> YwOnlineHeartBeat(string account, string resource)
        {
            // Sends one online report for the given account and resource; account and resource
            // come from the caller, not from ConfigManager. Status -1 marks an empty reply, a
            // non-numeric status or an exception; otherwise the server's status and desc are
            // passed through.
            YwHttpRequestResult result = new YwHttpRequestResult();
            string tempToken = Global.Ywtoken;
            try
            {
                string tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/imservice/online";
                JObject obj = new JObject();
                obj.Add("token", tempToken);
                obj.Add("phone_no", account);
                obj.Add("resource", resource);

                string jsonstring = obj.ToString();
                string tempResponse = YwGetHttpResponse(tempUrl, jsonstring);

                if (string.IsNullOrEmpty(tempResponse))
                {
                    result.status = -1;
                    result.desc = "请求结果返回空";
                    return result;
                }
                else
                {
                    JObject jobj = JObject.Parse(tempResponse);
                    if (jobj["status"] != null)
                    {
                        // A reply lacking "status" leaves result.status at YwHttpRequestResult's
                        // own default, because only its presence is checked here.
                        result.status = int.Parse(jobj["status"].ToString());
                    }
                    if (jobj["desc"] != null)
                    {
                        result.desc = jobj["desc"].ToString();
                    }
                }

            }
            catch (Exception ex)
            {
                result.status = -1;
                result.desc = ex.Message.ToString();
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return result;
        }

        //抢到简易流程
        public async Task<bool> YwSpDone(string account, string sid, string done_content)
        {
            // Returns true only on status "0". The local flag mirrors the early return, so every
            // path that does not reach success ends with false.
            string tempUrl = string.Empty;
            string tempToken = Global.Ywtoken;
            string tempPssword = ConfigManager.CurrentPassword;
            bool result = false;
            try
            {
                tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/spservice/sp_alloc_done";
                JObject obj = new JObject();
                obj.Add("token", tempToken);
                obj.Add("phone_no", account);
                obj.Add("sid", sid);
                // sid and done_content are forwarded as given. The logged-in user is not used; the
                // account parameter fills phone_no.
                obj.Add("done_content", done_content);

                string jsonstring = obj.ToString();
                string response = YwGetHttpResponse(tempUrl, jsonstring);
                if (string.IsNullOrEmpty(response))
                {
                    Global.Log.Error("返回内容为空！");
                    return result;
                }

                JObject parsdJson = JObject.Parse(response);
                string status = string.Empty;
                if (parsdJson["status"] != null)
                {
                    status = parsdJson["status"].ToString();
                }
                if (status.Equals("0"))
                {
                    result = true;
                    return true;
                }
                else
                {
                    // Failure reporting follows the "101" pattern: "101" gets the busy hint
                    // window, other codes a message box, and nothing is shown without desc.
                    if (parsdJson["desc"] != null)
                    {
                        Global.Log.Error("请求服务:" + status + "-" + parsdJson["desc"].ToString() + "!");
                        string tempCode = status;
                        if (tempCode.Equals("101"))
                        {
                            string tempMsg = "系统繁忙，请求服务:" + status + "-" + parsdJson["desc"].ToString();
                            string tempHint = DaldaNex.YW.ErrorHintNewWindow.ShowHint("提示", "", "取消", tempMsg);
                        }
                        else
                        {
                            string tempMsg = "请求服务:" + status + "-" + parsdJson["desc"].ToString();
                            DaldaNex.YWMessageBox.Show(tempMsg, "温馨提示", DaldaNex.YW.YWMessageType.singleok);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return result;
        }

        //置忙置闲
        public async Task<bool> YwSpSetTurnStatus(string account, string turn_oper)
        {
            // Sends turn_oper unchanged for the given account. True means status "0"; an empty
            // reply, another status or an exception gives false.
            string tempUrl = string.Empty;
            string tempToken = Global.Ywtoken;
            string tempPssword = ConfigManager.CurrentPassword;
            bool result = false;
            try
            {
                tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/spservice/sp_alloc_opr";//簡易公開置忙置闲
                JObject obj = new JObject();
                obj.Add("token", tempToken);
                obj.Add("phone_no", account);
                obj.Add("turn_oper", turn_oper);

                string jsonstring = obj.ToString();
                string response = YwGetHttpResponse(tempUrl, jsonstring);
                if (string.IsNullOrEmpty(response))
                {
                    Global.Log.Error("返回内容为空！");
                    return result;
                }

                JObject parsdJson = JObject.Parse(response);
                string status = string.Empty;
                if (parsdJson["status"] != null)
                {
                    status = parsdJson["status"].ToString();
                }
                if (status.Equals("0"))
                {
                    result = true;
                    return true;
                }
                else
                {
                    if (parsdJson["desc"] != null)
                    {
                        Global.Log.Error("请求服务:" + status + "-" + parsdJson["desc"].ToString() + "!");
                        string tempCode = status;
                        if (tempCode.Equals("101"))
                        {
                            string tempMsg = "系统繁忙，请求服务:" + status + "-" + parsdJson["desc"].ToString();
                            string tempHint = DaldaNex.YW.ErrorHintNewWindow.ShowHint("提示", "", "取消", tempMsg);
                        }
                        else
                        {
                            string tempMsg = "请求服务:" + status + "-" + parsdJson["desc"].ToString();
                            DaldaNex.YWMessageBox.Show(tempMsg, "温馨提示", DaldaNex.YW.YWMessageType.singleok);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return result;
        }

        //获取置忙置闲状态
        public async Task<bool> YwSpGetTurnStatus(string account)
        {
            // True means the reply had status "0" and turn_opr "0". Any other turn_opr, a status
            // "0" reply without turn_opr, and every failure all return false, so false alone does
            // not tell a failure from the other state.
            string tempUrl = string.Empty;
            string tempToken = Global.Ywtoken;
            string tempPssword = ConfigManager.CurrentPassword;
            bool result = false;
            try
            {
                tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/spservice/sp_alloc_opr_grade";//簡易公開置忙置闲 查询状态接口
                JObject obj = new JObject();
                obj.Add("token", tempToken);
                obj.Add("phone_no", account);

                string jsonstring = obj.ToString();
                string response = YwGetHttpResponse(tempUrl, jsonstring);
                if (string.IsNullOrEmpty(response))
                {
                    Global.Log.Error("返回内容为空！");
                    return result;
                }

                JObject parsdJson = JObject.Parse(response);
                string status = string.Empty;
                if (parsdJson["status"] != null)
                {
                    status = parsdJson["status"].ToString();
                }
                if (status.Equals("0"))
                {
                    if (parsdJson["turn_opr"] != null)
                    {
                        string turn_opr = parsdJson["turn_opr"].ToString();
                        // turn_opr is compared as text, so a numeric 0 in the JSON also matches
                        // because its ToString is "0".
                        if (turn_opr.Equals("0"))
                        {
                            result = true;
                            return true;
                        }
                        else
                        {
                            result = false;
                            return false;
                        }
                    }
                }
                else
                {
                    if (parsdJson["desc"] != null)
                    {
                        Global.Log.Error("请求服务:" + status + "-" + parsdJson["desc"].ToString() + "!");
                        string tempCode = status;
                        if (tempCode.Equals("101"))
                        {
                            string tempMsg = "系统繁忙，请求服务:" + status + "-" + parsdJson["desc"].ToString();
                            string tempHint = DaldaNex.YW.ErrorHintNewWindow.ShowHint("提示", "", "取消", tempMsg);
                        }
                        else
                        {
                            string tempMsg = "请求服务:" + status + "-" + parsdJson["desc"].ToString();
                            DaldaNex.YWMessageBox.Show(tempMsg, "温馨提示", DaldaNex.YW.YWMessageType.singleok);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return result;
        }

        //转发
        public async Task<YwHttpRequestResult> YwSpRefer(string account, List<string> sp_ids)
        {
            // Asks the server to act on the given ids for the account. Status -1 marks an empty
            // reply, a non-numeric status or an exception, including a null sp_ids list.
            YwHttpRequestResult result = new YwHttpRequestResult();
            string tempToken = Global.Ywtoken;
            string tempPssword = ConfigManager.CurrentPassword;
            try
            {
                string tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/spservice/referShortProcess";
                JObject obj = new JObject();
                JArray ja = new JArray();
                obj.Add("token", tempToken);
                obj.Add("phone_no", account);

                string tempReferment = string.Empty;
                // The ids are joined with commas into the single sp_id field, e.g. ["7","9"] gives
                // "7,9". An empty list sends "".
                for (int i = 0; i < sp_ids.Count; i++)
                {
                    if (string.IsNullOrEmpty(tempReferment))
                    {
                        tempReferment = sp_ids[i];
                    }
                    else
                    {
                        tempReferment += "," + sp_ids[i];
                    }
                }
                obj.Add("sp_id", tempReferment);

                string jsonstring = obj.ToString();
                string response = YwGetHttpResponse(tempUrl, jsonstring);

                if (string.IsNullOrEmpty(response))
                {
                    result.status = -1;
                    result.desc = "请求结果返回空";
                    return result;
                }
                else
                {
                    JObject jobj = JObject.Parse(response);
                    if (jobj["status"] != null)
                    {
                        result.status = int.Parse(jobj["status"].ToString());
                    }
                    if (jobj["desc"] != null)
                    {
                        result.desc = jobj["desc"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                result.status = -1;
                result.desc = ex.Message.ToString();
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return result;
        }

        //获取一键归档快捷流程列表
        public async Task<List<MessageCenterRecord>> YwSpGetList(string account, string update_time)
        {
            // On status "0" the method returns records built from "queryData", or an empty list
            // when that key is absent. It returns null for an empty reply, a non-"0" status or an
            // exception.
            string tempUrl = string.Empty;
            string tempToken = Global.Ywtoken;
            string tempPssword = ConfigManager.CurrentPassword;
            try
            {
                tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/spservice/shortcut_flow_list";
                JObject obj = new JObject();
                obj.Add("token", tempToken);
                obj.Add("phone_no", account);
                // A null or empty update_time is sent as "", so the key is present on every
                // request.
                if (!string.IsNullOrEmpty(update_time))
                {
                    obj.Add("update_time", update_time);
                }
                else
                {
                    obj.Add("update_time", string.Empty);
                }

                string jsonstring = obj.ToString();
                string result = YwGetHttpResponse(tempUrl, jsonstring);
                if (string.IsNullOrEmpty(result))
                {
                    Global.Log.Error("返回内容为空！");
                    return null;
                }

                JObject parsdJson = JObject.Parse(result);
                string status = string.Empty;
                if (parsdJson["status"] != null)
                {
                    status = parsdJson["status"].ToString();
                }
                if (status.Equals("0"))
                {
                    List<MessageCenterRecord> tempRecords = new List<MessageCenterRecord>();
                    if (parsdJson["queryData"] != null)
                    {
                        JArray result_data = JArray.Parse(parsdJson["queryData"].ToString());
                        for (int i = 0; i < result_data.Count; i++)
                        {
                            JObject data = JObject.Parse(result_data[i].ToString());

                            MessageCenterRecord record = new MessageCenterRecord();
                            // These records load with mode "querysp" rather than "qry".
                            // displaytype is set to "fastdone" after loading, so it replaces any
                            // value Loadrecord assigned.
                            record.Loadrecord("querysp", null, data);
                            record.displaytype = "fastdone";
                            tempRecords.Add(record);
                        }
                    }
                    return tempRecords;
                }
                else
                {
                    if (parsdJson["desc"] != null)
                    {
                        Global.Log.Error("请求服务:" + status + "-" + parsdJson["desc"].ToString() + "!");
                        string tempCode = status;
                        // The check runs opposite to the "101" pattern. Every code except "1" gets
                        // the busy hint window, and only "1" gets the plain message box.
                        if (!tempCode.Equals("1"))
                        {
                            string tempMsg = "系统繁忙，请求服务:" + status + "-" + parsdJson["desc"].ToString();
                            string tempHint = DaldaNex.YW.ErrorHintNewWindow.ShowHint("提示", "", "取消", tempMsg);
                        }
                        else
                        {
                            string tempMsg = "请求服务:" + status + "-" + parsdJson["desc"].ToString();
                            DaldaNex.YWMessageBox.Show(tempMsg, "温馨提示", DaldaNex.YW.YWMessageType.singleok);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// 查询简易流程详情
        /// </summary>
        public async Task<ShortProcess> YwSpDetail(string account, string sid)
        {
            // Returns a ShortProcess built from the reply's "Row" object on status "0". Otherwise
            // it returns null, which also covers an empty reply, an exception and a status "0"
            // reply without "Row".
            string tempUrl = string.Empty;
            string tempToken = Global.Ywtoken;
            string tempPssword = ConfigManager.CurrentPassword;
            try
            {
                tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/spservice/shortcut_flow_detail";
                JObject obj = new JObject();
                obj.Add("token", tempToken);
                obj.Add("phone_no", account);
                obj.Add("sid", sid);

                string jsonstring = obj.ToString();
                string result = YwGetHttpResponse(tempUrl, jsonstring);
                if (string.IsNullOrEmpty(result))
                {
                    Global.Log.Error("返回内容为空！");
                    return null;
                }

                JObject parsdJson = JObject.Parse(result);
                string status = string.Empty;
                if (parsdJson["status"] != null)
                {
                    status = parsdJson["status"].ToString();
                }
                if (status.Equals("0"))
                {
                    ShortProcess resultSp = null;
                    if (parsdJson["Row"] != null)
                    {
                        // "Row" must be a JSON object; an array or plain value makes JObject.Parse
                        // throw, which is logged before null is returned.
                        JObject result_data = JObject.Parse(parsdJson["Row"].ToString());

                        resultSp = new ShortProcess(result_data);
                    }
                    return resultSp;
                }
                else
                {
                    // Failures that carry desc always use the message box here; there is no
                    // separate branch for code "101".
                    if (parsdJson["desc"] != null)
                    {
                        Global.Log.Error("请求服务:" + status + "-" + parsdJson["desc"].ToString() + "!");
                        string tempCode = status;
                        string tempMsg = "请求服务:" + status + "-" + parsdJson["desc"].ToString();
                        DaldaNex.YWMessageBox.Show(tempMsg, "温馨提示", DaldaNex.YW.YWMessageType.singleok);
                    }
                }

            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return null;
        }

        //操作简易流程
        public YwHttpRequestResult YwShortProcessOp(string shortprocess_id, string shortprocess_operation, string shortprocess_owner_id, string shortprocess_operator, List<string> shortprocess_to_ids, bool is_department = false, string reason = "", bool is_default = false)
        {
            // Synchronous. Status -1 marks a missing operation (refused before any request), an
            // empty reply, a non-numeric status or an exception.
            YwHttpRequestResult result = new YwHttpRequestResult();
            string tempToken = Global.Ywtoken;
            if (string.IsNullOrEmpty(shortprocess_operation))
            {
                result.status = -1;
                result.desc = "缺少问题操作类型.";
                return result;
            }

            try
            {
                string tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/spservice/handleShortFlow";
                JObject obj = new JObject();
                JArray ja = new JArray();
                obj.Add("token", tempToken);
                obj.Add("phone_no", ConfigManager.CurrentUserName);

                // sid and userId are added only when their inputs are non-empty, while opr_type is
                // always sent because it was checked above.
                if (!string.IsNullOrEmpty(shortprocess_id))
                {
                    obj.Add("sid", shortprocess_id);
                }
                obj.Add("opr_type", shortprocess_operation);
                if (!string.IsNullOrEmpty(shortprocess_operator))
                {
                    obj.Add("userId", shortprocess_operator);
                }
                // copyto is always present: a null or empty list sends "", and ["u1","u2"] sends
                // "u1,u2".
                string tempToens = string.Empty;
                if (shortprocess_to_ids != null && shortprocess_to_ids.Count > 0)
                {
                    for (int i = 0; i < shortprocess_to_ids.Count; i++)
                    {
                        if (string.IsNullOrEmpty(tempToens))
                        {
                            tempToens = shortprocess_to_ids[i];
                        }
                        else
                        {
                            tempToens += "," + shortprocess_to_ids[i];
                        }
                    }
                }
                obj.Add("copyto", tempToens);

                string jsonstring = obj.ToString();
                string tempResponse = YwGetHttpResponse(tempUrl, jsonstring);

                if (string.IsNullOrEmpty(tempResponse))
                {
                    result.status = -1;
                    result.desc = "请求结果返回空";
                    return result;
                }
                else
                {
                    JObject jobj = JObject.Parse(tempResponse);
                    if (jobj["status"] != null)
                    {
                        result.status = int.Parse(jobj["status"].ToString());
                    }
                    if (jobj["desc"] != null)
                    {
                        result.desc = jobj["desc"].ToString();
                    }
                }

            }
            catch (Exception ex)
            {
                result.status = -1;
                result.desc = ex.Message.ToString();
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return result;
        }

        /// <summary>
        /// Uploads any attachments, then creates a question sheet whose file_url holds the returned
        /// URLs joined by commas. The ReturnMCR code tells the outcome: 0 is success with queryData
        /// as data, -1 a rejected extension, -2 no upload reply, -3 an empty create reply, -4 a
        /// service error carrying desc. -5 covers everything else, including exceptions inside the
        /// try and a status "0" reply without queryData.
        /// </summary>
        public async Task<ReturnMCR> CreateQuestionSheet(string account, string title, string question_content, string is_urgent, List<string> filesUrl)
        {
            string tempUrl = string.Empty;
            string tempToken = Global.Ywtoken;
            string tempPssword = ConfigManager.CurrentPassword;

            string fileurlvalue = string.Empty;
            // The attachment block sits outside the try, so an exception thrown here reaches the
            // caller through the returned task instead of becoming -5.
            if (filesUrl != null && filesUrl.Count > 0)
            {
                JArray FILE_ATT = new JArray();
                if (filesUrl != null && filesUrl.Count > 0)
                {
                    for (int i = 0; i < filesUrl.Count; i++)
                    {
                        // The extension is the text after the last dot, e.g. "scan.v2.pdf" gives
                        // "pdf"; a name with no dot is passed whole. Any rejected file stops the
                        // whole submission with a modal dialog and -1, before any upload.
                        string tempfilename = FileHelper.GetFileName(filesUrl[i]);
                        if (!string.IsNullOrEmpty(tempfilename))
                        {
                            string[] tmDirection = tempfilename.Split('.');
                            if (tmDirection.Length > 0)
                            {
                                if (!CheckFormat(tmDirection[tmDirection.Length - 1]))
                                {
                                    var _yaoErrorHintWindow1 = new DaldaNex.YW.ErrorHintWindow("提示", "请检查附件的格式", "");
                                    _yaoErrorHintWindow1.DisHintOK = false;
                                    _yaoErrorHintWindow1.DisHintCancel = false;
                                    _yaoErrorHintWindow1.ShowDialog();
                                    return new ReturnMCR(-1, "请检查附件的格式", "");
                                }
                            }
                        }

                        // Each file contributes one {name, md5} entry. The name is the part after
                        // the last backslash, so "C:\docs\a.png" gives "a.png", while a path with
                        // only forward slashes is kept whole.
                        string md5 = MD5Helper.GetMD5HashFromFile(filesUrl[i]);
                        JObject one_att = new JObject();

                        string[] tm = filesUrl[i].Split('\\');
                        if (tm.Length > 0)
                        {
                            one_att.Add("name", tm[tm.Length - 1]);
                        }
                        
                        one_att.Add("md5", md5);
                        FILE_ATT.Add(one_att);
                    }
                }

                string returnPropose = string.Empty;
                // All entries go in one MultiFilePost call whose reply comes back through the out
                // string. An empty reply shows a tray tip and ends the call with -2 before the
                // sheet is created.
                YwEsbHelper.MultiFilePost(@"/dataservice/ask/queryFileMd5Exist", FILE_ATT, out returnPropose);

                if (!string.IsNullOrEmpty(returnPropose))
                {
                    JObject returnPro = JObject.Parse(returnPropose);

                    // The "url" of each FILE_ATT item is joined in reply order, so u1 then u2
                    // gives "u1,u2". When the reply has no FILE_ATT key, the success tip still
                    // appears and file_url is sent as "".
                    if (returnPro["FILE_ATT"] != null)
                    {
                        JArray result_data = JArray.Parse(returnPro["FILE_ATT"].ToString());
                        if (result_data != null)
                        {
                            for (int i = 0; i < result_data.Count; i++)
                            {
                                JObject tempFileUrl = JObject.Parse(result_data[i].ToString());

                                if (string.IsNullOrEmpty(fileurlvalue))
                                {
                                    fileurlvalue = tempFileUrl["url"].ToString();
                                }
                                else
                                {
                                    fileurlvalue = fileurlvalue + "," + tempFileUrl["url"].ToString();
                                }
                            }
                        }
                        else
                        {
                            UIHelper.ShowTrayTips("话单服务器错误:文件上传解析失败");
                            return new ReturnMCR(-3, "话单服务器错误:文件上传解析失败", "");
                        }
                    }

                    UIHelper.ShowTrayTips("上传文件成功");
                }
                else
                {
                    UIHelper.ShowTrayTips("话单服务器错误:上传文件服务器无应答");
                    return new ReturnMCR(-2, "话单服务器错误:上传文件服务器无应答", "");
                }
            }

            try
            {
                tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/askservice/createquestionsheet";
                JObject obj = new JObject();
                obj.Add("token", tempToken);
                obj.Add("phone_no", account);
                obj.Add("title", title);
                obj.Add("question_content", question_content);
                obj.Add("is_question_urgent", is_urgent);
                // file_url is always present, empty when there were no attachments, so the server
                // sees one shape of request in both cases.
                obj.Add("file_url", fileurlvalue);

                string jsonstring = obj.ToString();
                string result = YwGetHttpResponse(tempUrl, jsonstring);
                if (string.IsNullOrEmpty(result))
                {
                    Global.Log.Error("返回内容为空！");
                    return new ReturnMCR(-3, "返回内容为空", "");
                }

                JObject parsdJson = JObject.Parse(result);
                string status = string.Empty;
                if (parsdJson["status"] != null)
                {
                    status = parsdJson["status"].ToString();
                }
                // Success needs both status "0" and a "queryData" key. The queryData text, not a
                // parsed object, is handed back as the third ReturnMCR value.
                if (status.Equals("0"))
                {
                    if (parsdJson["queryData"] != null)
                    {
                        string data = parsdJson["queryData"].ToString();
                        return new ReturnMCR(0, "提交成功", data);
                    }
                }
                else 
                {
                    if (parsdJson["desc"] != null)
                    {
                        Global.Log.Error("请求服务:" + status + "-" + parsdJson["desc"].ToString() + "!");
                        // The server's desc becomes the message, and the fixed third argument
                        // marks the error source. A non-"0" reply without desc falls through to
                        // -5.
                        return new ReturnMCR(-4, parsdJson["desc"].ToString(), "请求服务异常");
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return new ReturnMCR(-5, "未知异常", "");
        }

        //同步工单待评价信息
        public async Task<List<MessageCenterRecord>> YwSyncWaitCloseQuestionList(string account, string page_no = "1", string page_size = "10000")
        {
            // The default page size of "10000" asks for the whole list in one page. Records load
            // in "qry" mode and are tagged with displaytype "wailCloseAsk" for display.
            string tempUrl = string.Empty;
            string tempToken = Global.Ywtoken;
            string tempPssword = ConfigManager.CurrentPassword;
            try
            {
                tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/waitJudgeQuestionList";
                JObject obj = new JObject();
                obj.Add("token", tempToken);
                obj.Add("phone_no", account);
                obj.Add("page_no", page_no);
                obj.Add("page_size", page_size);

                string jsonstring = obj.ToString();
                string result = YwGetHttpResponse(tempUrl, jsonstring);
                if (string.IsNullOrEmpty(result))
                {
                    Global.Log.Error("返回内容为空！");
                    return null;
                }

                JObject parsdJson = JObject.Parse(result);
                string status = string.Empty;
                if (parsdJson["status"] != null)
                {
                    status = parsdJson["status"].ToString();
                }
                // Returns the list on status "0", possibly empty when "queryData" is absent. It
                // returns null for an empty reply, a non-"0" status or an exception.
                if (status.Equals("0"))
                {
                    List<MessageCenterRecord> tempRecords = new List<MessageCenterRecord>();
                    if (parsdJson["queryData"] != null)
                    {
                        JArray result_data = JArray.Parse(parsdJson["queryData"].ToString());
                        for (int i = 0; i < result_data.Count; i++)
                        {
                            JObject data = JObject.Parse(result_data[i].ToString());

                            MessageCenterRecord record = new MessageCenterRecord();
                            record.Loadrecord("qry", null, data);
                            record.displaytype = "wailCloseAsk";
                            tempRecords.Add(record);
                        }
                    }
                    return tempRecords;
                }
                else
                {
                    if (parsdJson["desc"] != null)
                    {
                        Global.Log.Error("请求服务:" + status + "-" + parsdJson["desc"].ToString() + "!");
                        string tempCode = status;
                        // Within this branch status is never "0", so only code "1" reaches the
                        // message box and every other code gets the busy hint window.
                        if (!tempCode.Equals("0") && !tempCode.Equals("1"))
                        {
                            string tempMsg = "系统繁忙，请求服务:" + status + "-" + parsdJson["desc"].ToString();
                            string tempHint = DaldaNex.YW.ErrorHintNewWindow.ShowHint("提示", "", "取消", tempMsg);
                        }
                        else
                        {
                            string tempMsg = "请求服务:" + status + "-" + parsdJson["desc"].ToString();
                            DaldaNex.YWMessageBox.Show(tempMsg, "温馨提示", DaldaNex.YW.YWMessageType.singleok);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return null;
        }

        //获取3W或者桌面统计数量接口-replaceTWQuestionlist(getTWQuestionlist)
        public async Task<List<MessageCenterRecord>> YwSyncTWTQuestionList(string account, string question_status, string page_no = "1", string page_size = "60")
        {
            // Reads records from "answerdata", a different key from the other list calls. An empty
            // question_status is sent as "" so the key is always present. Null is returned on any
            // failure.
            string tempUrl = string.Empty;
            string tempToken = Global.Ywtoken;
            string tempPssword = ConfigManager.CurrentPassword;
            try
            {
                tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/replaceTWQuestionlist";
                JObject obj = new JObject();
                obj.Add("token", tempToken);
                obj.Add("phone_no", account);
                obj.Add("page_no", page_no);
                obj.Add("page_size", page_size);
                if (!string.IsNullOrEmpty(question_status))
                {
                    obj.Add("question_status", question_status);
                }
                else
                {
                    obj.Add("question_status", string.Empty);
                }

                string jsonstring = obj.ToString();
                string result = YwGetHttpResponse(tempUrl, jsonstring);
                if (string.IsNullOrEmpty(result))
                {
                    Global.Log.Error("返回内容为空！");
                    return null;
                }

                JObject parsdJson = JObject.Parse(result);
                string status = string.Empty;
                if (parsdJson["status"] != null)
                {
                    status = parsdJson["status"].ToString();
                }
                if (status.Equals("0"))
                {
                    List<MessageCenterRecord> tempRecords = new List<MessageCenterRecord>();
                    if (parsdJson["answerdata"] != null)
                    {
                        JArray result_data = JArray.Parse(parsdJson["answerdata"].ToString());
                        for (int i = 0; i < result_data.Count; i++)
                        {
                            JObject data = JObject.Parse(result_data[i].ToString());

                            MessageCenterRecord record = new MessageCenterRecord();
                            record.Loadrecord("qry", null, data);

                            tempRecords.Add(record);
                        }
                    }

                    return tempRecords;
                }
                else
                {
                    if (parsdJson["desc"] != null)
                    {
                        // In this branch status always differs from "0", so every failure that
                        // carries desc gets the busy hint window.
                        Global.Log.Error("请求服务:" + status + "-" + parsdJson["desc"].ToString() + "!");
                        string tempCode = status;
                        if (!tempCode.Equals("0"))
                        {
                            string tempMsg = "系统繁忙，请求服务:" + status + "-" + parsdJson["desc"].ToString();
                            string tempHint = DaldaNex.YW.ErrorHintNewWindow.ShowHint("提示", "", "取消", tempMsg);
                        }
                        else
                        {
                            string tempMsg = "请求服务:" + status + "-" + parsdJson["desc"].ToString();
                            DaldaNex.YWMessageBox.Show(tempMsg, "温馨提示", DaldaNex.YW.YWMessageType.singleok);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return null;
        }

        //同步工单信息
        public async Task<List<MessageCenterRecord>> YwSyncQuestionList(string account, string question_status, string page_no = "1", string page_size = "60")
        {
            // Returns records from "querydata" on status "0" and null on any failure, including a
            // bad question_status.
            string tempUrl = string.Empty;
            string tempToken = Global.Ywtoken;
            string tempPssword = ConfigManager.CurrentPassword;
            try
            {
                tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/askservice/queryquestion";
                JObject obj = new JObject();
                obj.Add("token", tempToken);
                // question_status must parse as an integer. An empty or non-numeric value throws
                // before any request, is logged, and leads to null. Values up to
                // DeskTopQueryStatusIndex.leave pick qry_type "1" and larger ones "2".
                int status = int.Parse(question_status);
                if (status <= (int)DeskTopQueryStatusIndex.leave)
                {
                    obj.Add("qry_type", "1");
                }
                else
                {
                    obj.Add("qry_type", "2");
                }
                obj.Add("phone_no", account);
                obj.Add("question_status", question_status);
                obj.Add("pageno", page_no);
                obj.Add("pagesize", page_size);

                string jsonstring = obj.ToString();
                string result = YwGetHttpResponse(tempUrl, jsonstring);
                if (string.IsNullOrEmpty(result))
                {
                    Global.Log.Error("返回内容为空！");
                    return null;
                }

                JObject parsdJson = JObject.Parse(result);
                // The reply status gets its own name because status already holds the parsed
                // request value used for qry_type.
                string status1 = string.Empty;
                if (parsdJson["status"] != null)
                {
                    status1 = parsdJson["status"].ToString();
                }
                if (status1.Equals("0"))
                {
                    List<MessageCenterRecord> tempRecords = new List<MessageCenterRecord>();
                    if (parsdJson["querydata"] != null)
                    {
                        JArray result_data = JArray.Parse(parsdJson["querydata"].ToString());
                        for (int i = 0; i < result_data.Count; i++)
                        {
                            JObject data = JObject.Parse(result_data[i].ToString());

                            MessageCenterRecord record = new MessageCenterRecord();
                            record.Loadrecord("qry", null, data);

                            tempRecords.Add(record);
                        }
                    }
                    return tempRecords;
                }
                else
                {
                    if (parsdJson["desc"] != null)
                    {
                        Global.Log.Error("请求服务:" + status1 + "-" + parsdJson["desc"].ToString() + "!");
                        string tempCode = status1;
                        // As in the wait-close sync, status is never "0" here, so "1" gets the
                        // message box and every other code the busy hint.
                        if (!tempCode.Equals("0") && !tempCode.Equals("1"))
                        {
                            string tempMsg = "系统繁忙，请求服务:" + status1 + "-" + parsdJson["desc"].ToString();
                            string tempHint = DaldaNex.YW.ErrorHintNewWindow.ShowHint("提示", "", "取消", tempMsg);
                        }
                        else
                        {
                            string tempMsg = "请求服务:" + status1 + "-" + parsdJson["desc"].ToString();
                            DaldaNex.YWMessageBox.Show(tempMsg, "温馨提示", DaldaNex.YW.YWMessageType.singleok);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// 移动端答疑平台，恢复种子信息查询
        /// </summary>
        /// <param name="expertphone"></param>
        /// <param name="update_time"></param>
        /// <returns></returns>
        public async Task<List<MessageCenterRecord>> FindExpertGetList(string expertphone, string update_time)
        {
            // The request carries only the token and the logged-in user. Records come from "data",
            // load in "qry" mode and are tagged "ExpertMyWorkerDesktop". Null is returned on any
            // failure.
            string tempUrl = string.Empty;
            string tempToken = Global.Ywtoken;
            string tempPssword = ConfigManager.CurrentPassword;
            try
            {
                tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/dialservice/untaken_msg";
                JObject obj = new JObject();
                obj.Add("token", tempToken);
                obj.Add("phone_no", ConfigManager.CurrentUserName);

                string jsonstring = obj.ToString();
                string result = YwGetHttpResponse(tempUrl, jsonstring);
                if (string.IsNullOrEmpty(result))
                {
                    Global.Log.Error("返回内容为空！");
                    return null;
                }

                JObject parsdJson = JObject.Parse(result);
                string status = string.Empty;
                if (parsdJson["status"] != null)
                {
                    status = parsdJson["status"].ToString();
                }
                if (status.Equals("0"))
                {
                    List<MessageCenterRecord> tempRecords = new List<MessageCenterRecord>();
                    if (parsdJson["data"] != null)
                    {
                        JArray result_data = JArray.Parse(parsdJson["data"].ToString());

                        for (int i = 0; i < result_data.Count; i++)
                        {
                            JObject data = JObject.Parse(result_data[i].ToString());

                            MessageCenterRecord record = new MessageCenterRecord();
                            record.Loadrecord("qry", null, data);

                            record.displaytype = "ExpertMyWorkerDesktop";
                            tempRecords.Add(record);
                        }
                    }

                    return tempRecords;
                }
                else
                {
                    if (parsdJson["desc"] != null)
                    {
                        Global.Log.Error("本机登录帐号:" + ConfigManager.CurrentUserName + ",请求服务:" + status + "-" + parsdJson["desc"].ToString() + "!");
                        string tempCode = status;
                        // Only two failures reach the user, both through ErrorHintNewWindow. One
                        // is code "101". The other is code "1" when the combined message contains
                        // "frozen", matched case-sensitively. Every other failure is only logged,
                        // with the logged-in account in the log line.
                        string tempMsg = "请求服务:" + status + "-" + parsdJson["desc"].ToString();
                        if (tempCode.Equals("101"))
                        {
                            string tempHint = DaldaNex.YW.ErrorHintNewWindow.ShowHint("提示", "", "取消", tempMsg);
                        }
                        else if (tempCode.Equals("1") && tempMsg.Contains("frozen"))
                        {
                            string tempHint = DaldaNex.YW.ErrorHintNewWindow.ShowHint("提示", "", "取消", tempMsg);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return null;
        }

        //临时所加资源验证
        public string QueryResource(string account)
        {
            // Synchronous and quiet, with no logging. Null comes back for an empty reply, a
            // missing or non-zero status, a non-numeric status or any exception. An empty string
            // comes back when the status is 0 but "resource" is absent, so callers can tell null
            // from "".
            string tempToken = Global.Ywtoken;
            string tempStatus = string.Empty;
            string tempResource = string.Empty;
            try
            {
                string tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/workservice/queryResource";
                JObject obj = new JObject();
                obj.Add("token", tempToken);
                obj.Add("phone_no", ConfigManager.CurrentUserName);
                obj.Add("user_id", account);

                string jsonstring = obj.ToString();
                string tempResponse = YwGetHttpResponse(tempUrl, jsonstring);

                if (string.IsNullOrEmpty(tempResponse))
                {
                    return null;
                }
                else
                {
                    JObject jobj = JObject.Parse(tempResponse);
                    if (jobj["status"] == null)
                    {
                        return null;
                    }

                    tempStatus = jobj["status"].ToString();
                    // The status is compared as a number here, unlike the text comparisons
                    // elsewhere, so "0" and "00" both count as success, while "x" throws and
                    // yields null.
                    if (int.Parse(tempStatus) != 0)
                    {
                        return null;
                    }

                    if (jobj["resource"] != null)
                    {
                        tempResource = jobj["resource"].ToString();
                    }
                    return tempResource;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 上报抢单操作
        /// </summary>
        public async Task<bool> ReportFirstClickEvent(string Phone, string type, string keyword)
        {
            // Reports one event for the given phone, type and keyword. It returns true only on
            // status "0". Nothing is shown to the user, and a failed status is not logged; only an
            // empty reply or an exception is.
            string tempUrl = string.Empty;
            string tempToken = Global.Ywtoken;
            string tempPssword = ConfigManager.CurrentPassword;
            bool result = false;
            try
            {
                tempUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/dialservice/linkUserCenter";
                JObject obj = new JObject();
                obj.Add("token", tempToken);
                obj.Add("phone_no", Phone);
                obj.Add("type", type);
                obj.Add("keyword", keyword);

                string jsonstring = obj.ToString();
                string response = YwGetHttpResponse(tempUrl, jsonstring);
                if (string.IsNullOrEmpty(response))
                {
                    Global.Log.Error("返回内容为空！");
                    return result;
                }

                JObject parsdJson = JObject.Parse(response);
                string status = string.Empty;
                if (parsdJson["status"] != null)
                {
                    status = parsdJson["status"].ToString();
                }
                // Any status other than "0", including a reply without "status", falls through to
                // the final return with the flag still false.
                if (status.Equals("0"))
                {
                    result = true;
                    return true;
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return result;
        }
    }
    #endregion
}
