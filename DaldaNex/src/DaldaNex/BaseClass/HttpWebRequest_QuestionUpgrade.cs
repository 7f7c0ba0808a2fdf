/*
 * Calls the two question-upgrade endpoints through the base class's synchronous POST, with a JSON
 * body that carries Global.Ywtoken and a phone number. GetQuestionUpgradeType turns the reply into
 * a list of types and returns an empty list on any failure. QuestionToUpgrade copies the server's
 * status and desc, and uses status -1 with a message for an empty reply or an exception. Neither
 * method throws to its caller.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using DaldaNex.Helper;

namespace DaldaNex.BaseClass
{
    /// <summary>
    /// 问题升级
    /// </summary>
    public class HttpWebQuestionUpgrade : HttpWebRequestBase
    {
        /// <summary>
        /// A public static field holding the same object that Call returns.
        /// </summary>
        public static HttpWebQuestionUpgrade instance = new HttpWebQuestionUpgrade();
        public static HttpWebQuestionUpgrade Call
        {
            get { return instance; }
        }

        /// <summary>
        /// 查询问题升级类型
        /// </summary>
        public List<QestionUpgradeType> GetQuestionUpgradeType()
        {
            List<QestionUpgradeType> rt = new List<QestionUpgradeType>();
            try
            {
                JObject request = new JObject();
                request.Add("token", Global.Ywtoken);
                request.Add("phone_no", ConfigManager.CurrentUserName);
                string response = YwGetHttpResponse(ECUrl.Invoke.UrlQuestionUpgradeType, request.ToString());
                if (string.IsNullOrEmpty(response))
                {
                    return rt;
                }
                JObject json = JObject.Parse(response);
                // Only status "0" fills the list; any other status yields an empty list, the same
                // as a failure.
                if (JsonParser.Object2Value(json, "status") == "0")
                {
                    foreach (JToken jt in JsonParser.Object2Array(json, "result"))
                    {
                        QestionUpgradeType info = new QestionUpgradeType();
                        // Each array entry adds one item even when ID or NAME is missing; ID goes
                        // to Value and NAME to Name.
                        if (jt["ID"] != null)
                        {
                            info.Value = jt["ID"].ToString();
                        }
                        if (jt["NAME"] != null)
                        {
                            info.Name = jt["NAME"].ToString();
                        }
                        rt.Add(info);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Global.Log.Error("获取问题升级类型接口异常：" + ex.Message.ToString());
            }
            return rt;
        }

        /// <summary>
        /// 问题升级
        /// </summary>
        public YwQuestionOpResult QuestionToUpgrade(string question_id, string phone_no, string type, string reason)
        {
            YwQuestionOpResult result = new YwQuestionOpResult();
            try
            {
                JObject request = new JObject();
                request.Add("token", Global.Ywtoken);
                request.Add("phone_no", phone_no);
                request.Add("question_id", question_id);
                request.Add("type", type);
                request.Add("reason", reason);
                string response = YwGetHttpResponse(ECUrl.Invoke.UrlQuestion2Upgrade, request.ToString());
                if (string.IsNullOrEmpty(response))
                {
                    // -1 is a code set here, not by the server.
                    result.status = -1;
                    result.desc = "请求结果返回空";
                    return result;
                }
                JObject json = JObject.Parse(response);
                if (json["status"] != null)
                {
                    // A non-numeric status such as "ok" makes int.Parse throw, which ends in the
                    // catch with status -1 and the exception text.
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
                Global.Log.Error("问题升级接口异常：" + ex.Message.ToString());
            }
            return result;
        }
    }
}
