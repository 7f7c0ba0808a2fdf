/*
 * Fetches one work order's detail and toggles its essence mark over HTTP, using the shared
 * HttpWebQuestionDetail instance. Each call builds a JObject body that carries the current user
 * name as phone_no and Global.Ywtoken as token, then posts it through the base class's
 * YwGetHttpResponse. YwGetQuestionDetail maps the reply into a YWQuestionDetail and returns null
 * for a non-zero status, a missing question block or any exception. SetGoodQuestionOrAnswer
 * reports through YwQuestionOpResult, setting status -1 for local failures. YwQuestionOpResult,
 * declared here, is also returned by the operation and ITSM calls.
 */
using System;
using Newtonsoft.Json.Linq;
using DaldaNex.Helper;
using System.Windows;
using DaldaNex.DataModel;
using Newtonsoft.Json;

namespace DaldaNex.BaseClass
{
    /// <summary>
    /// Call returns the single instance that is created when the type is first used.
    /// </summary>
    public class HttpWebQuestionDetail : HttpWebRequestBase
    {
        public static HttpWebQuestionDetail instance = new HttpWebQuestionDetail();
        public static HttpWebQuestionDetail Call
        {
            get { return instance; }
        }

        /// <summary>
        /// 获取工单详细
        /// </summary>
        public async System.Threading.Tasks.Task<YWQuestionDetail> YwGetQuestionDetail(string question_id)
        {
            // If the reply has no "status" key, this stays empty and int.Parse below throws; the
            // catch then returns null.
            string status = string.Empty;
            string ywToken = Global.Ywtoken;
            try
            {
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/qryquestion";
                JObject request = new JObject();
                request.Add("question_id", question_id);
                request.Add("phone_no", ConfigManager.CurrentUserName);
                request.Add("token", Global.Ywtoken);
                string re_request = request.ToString();
                string jsonString = YwGetHttpResponse(url, re_request, false);
                // An empty or non-JSON reply makes Parse throw, which ends in the catch and a null
                // result.
                JObject mc_json = JObject.Parse(jsonString);
             
                if (mc_json["status"] != null)
                    status = mc_json["status"].ToString();
                // Any non-zero status, for example "3", returns null before a record is built.
                if (int.Parse(status) != 0)
                    return null;

                YWQuestionDetail record = new YWQuestionDetail();
                // The id is taken from the argument, not from the reply.
                record.question_id = question_id;
                if (mc_json["question"] != null)
                {
                    JObject question_json = JObject.Parse(mc_json["question"].ToString());
                    // A detail is returned only when the question block has a question_id;
                    // otherwise control falls through to the final return null.
                    if (question_json["question_id"] != null)
                    {
                        // Each field is copied only when its key is present, so absent keys keep
                        // the constructor defaults: empty title and content, and is_urgent "N".
                        if (question_json["question_desc"] != null)
                            record.content = question_json["question_desc"].ToString();
                        if (question_json["position"] != null)
                            record.position = question_json["position"].ToString();
                        if (question_json["create_phone_no"] != null)
                            record.account = question_json["create_phone_no"].ToString();
                        if (question_json["is_urgent"] != null)
                            record.is_urgent = question_json["is_urgent"].ToString();
                        if (question_json["is_upgrade"] != null)
                            record.is_upgrade = question_json["is_upgrade"].ToString();
                        if (question_json["is_itsm"] != null)
                            record.is_itsm = question_json["is_itsm"].ToString();
                        if (question_json["knowledge_type"] != null)
                            record.KnowledgeType = question_json["knowledge_type"].ToString();
                        if (question_json["question_busi_id"] != null)
                            record.question_busi_id = question_json["question_busi_id"].ToString();
                        if (question_json["create_name"] != null)
                            record.question_busi_id = question_json["create_name"].ToString() + record.question_busi_id;

                        if (question_json["create_date"] != null)
                            record.create_date = question_json["create_date"].ToString();
                        if (question_json["status"] != null)
                            record.state = question_json["status"].ToString();
                        if (question_json["itsmid"] != null)
                            record.ItsmId = question_json["itsmid"].ToString();

                        //附件
                        if (mc_json["files"] != null)
                        {
                            // The attachment arrays are read from the top level of the reply, not
                            // from inside the question block; entries without VALUE are skipped.
                            foreach (JToken jt in mc_json["files"])
                            {
                                if (jt["VALUE"] != null)
                                {
                                    var attach = new YwQuestionAttachment();
                                    attach.value = jt["VALUE"].ToString();
                                    if (jt["TYPE"] != null)
                                        attach.type = jt["TYPE"].ToString();
                                    // Files has no setter, so entries are added to the list the
                                    // record already owns.
                                    record.Files.Add(attach);
                                }
                            }
                        }

                        //图片
                        if (mc_json["camera"] != null)
                        {
                            // imgs_url keeps the raw JSON text of the whole array, while imgs
                            // receives the parsed entries.
                            record.imgs_url = mc_json["camera"].ToString();
                            foreach (JToken jt in mc_json["camera"])
                            {
                                if (jt["VALUE"] != null)
                                {
                                    var attach = new YwQuestionAttachment();
                                    attach.value = jt["VALUE"].ToString();
                                    if (jt["TYPE"] != null)
                                        attach.type = jt["TYPE"].ToString();

                                    record.imgs.Add(attach);
                                }
                            }
                        }
                        //语音
                        if (mc_json["voices"] != null)
                        {
                            record.voices_url = mc_json["voices"].ToString();
                            foreach (JToken jt in mc_json["voices"])
                            {
                                // Voice entries use the ATTACHMENT_URL key instead of VALUE and
                                // always get the fixed type "voice".
                                if (jt["ATTACHMENT_URL"] != null)
                                {
                                    var attach = new YwQuestionAttachment();
                                    attach.value = jt["ATTACHMENT_URL"].ToString();
                                    attach.type = "voice";
                                    record.voices.Add(attach);
                                }
                            }
                        }

                        //二维码
                        if (mc_json["scanCodes"] != null)
                        {
                            record.scanCodes_url = mc_json["scanCodes"].ToString();
                            foreach (JToken jt in mc_json["scanCodes"])
                            {
                                if (jt["VALUE"] != null)
                                {
                                    var attach = new YwQuestionAttachment();
                                    attach.value = jt["VALUE"].ToString();
                                    if (jt["TYPE"] != null)
                                        attach.type = jt["TYPE"].ToString();

                                    record.scanCodes.Add(attach);
                                }
                            }
                        }

                        return record;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Global.Log.Error("query message center record failed,the reason is:" + ex.Message.ToString());
                return null;
            }

            // Reached when the reply has no question block or the block lacks question_id.
            return null;
        }

        /// <summary>
        /// 添加/取消精华问题 type M 表示添加精华,type C表示取消精华 
        /// </summary>
        public YwQuestionOpResult SetGoodQuestionOrAnswer(string question_id, string phone, string type)
        {

            YwQuestionOpResult result = new YwQuestionOpResult();
            try
            {
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/addQCollection";
                JObject request = new JObject();
                if (!string.IsNullOrEmpty(question_id))
                {
                    request.Add("question_id", question_id);
                }
                if (!string.IsNullOrEmpty(phone))
                {
                    request.Add("phoneNo", phone);
                }
                if (!string.IsNullOrEmpty(type))
                {
                    request.Add("type", type);
                }
                request.Add("phone_no", ConfigManager.CurrentUserName);
                request.Add("token", Global.Ywtoken);
                string re_request = request.ToString();
         
                string response = YwGetHttpResponse(url, re_request, false);

                // An empty reply is reported as status -1 without attempting to parse it.
                if (string.IsNullOrEmpty(response))
                {
                    result.status = -1;
                    result.desc = "请求结果返回空";
                    return result;
                }
                JObject json = JObject.Parse(response);
                if (json["status"] != null)
                {
                    // A non-numeric status makes int.Parse throw, and the catch turns that into
                    // status -1 with the exception message.
                    result.status = int.Parse(json["status"].ToString());
                }
                if (json["desc"] != null)
                {
                    result.desc = json["desc"].ToString();
                }
               
            }
            catch (System.Exception ex)
            {
                result.status = -1;
                result.desc = ex.Message.ToString();
                Global.Log.Error(" functon [" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }

            // If the reply has neither key, the constructor defaults of status 0 and an empty desc
            // are returned unchanged.
            return result;

        }
    }

    /// <summary>
    /// 问题运维通用结果
    /// </summary>
    public class YwQuestionOpResult
    {
        /// <summary>
        /// status starts at 0, so a reply without a status key is indistinguishable from success.
        /// </summary>
        public YwQuestionOpResult()
        {
            status = 0;
            desc = "";
        }
        public int status { get; set; }
        public string desc { get; set; }
        public bool IsRobQuestion { get; set; }
        /// <summary>
        /// Filled only by QuestionToITSM from the reply's itsmid; null otherwise.
        /// </summary>
        public string ItsmNo { get; set; }
    }
}
