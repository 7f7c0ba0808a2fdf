/*
 * Sends work-order handling actions and ITSM conversions to the server. A caller fills
 * QuestionOperationArgs, and HttpWebQuestionOperation.CommitQuestionOperation turns it into JSON
 * for the handlequestion endpoint. That method either assigns the order to a department or
 * sub-unit, or builds a list of individual receivers, and adds rationality flags that depend on
 * the operation type and the current staff role. HttpWebQuestionITSM lists the ITSM categories and
 * converts a work order to ITSM. Every call posts through the base class's YwGetHttpResponse with
 * the shared token and user, and reports failure as status -1 or as an empty list instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using log4net;
using System.Reflection;
using DaldaNex.Helper;

namespace DaldaNex.BaseClass
{
    /// <summary>
    /// 问题操作参数
    /// </summary>
    public class QuestionOperationArgs
    {
        /// <summary>
        /// The defaults decide what gets sent: with Reason "" no reason or is_default is added, and
        /// Isvalid "0" is sent unless the caller clears it.
        /// </summary>
        public QuestionOperationArgs()
        {
            IsDepartment = false;
            IsProfession = false;
            Reason = "";
            IsDefault = false;
            Isvalid = "0";
            IsRational = true;
            QustionTypeId = "";
        }
        /// <summary>
        /// 问题Id
        /// </summary>
        public string QuestionId { get; set; }

        /// <summary>
        /// 问题操作类型
        /// </summary>
        public string QuestionOperateType { get; set; }

        /// <summary>
        /// 问题指派人id
        /// </summary>
        public string QuestionDispather { get; set; }

        /// <summary>
        /// 问题转交人id
        /// </summary>
        public List<string> QuestionToIds { get; set; }

        /// <summary>
        /// 问题转交人id的父对象Id
        /// </summary>
        public string QuestionToIdParentIds { get; set; }

        /// <summary>
        /// 问题是指派给Department,YwDepartment
        /// </summary>
        public Boolean IsDepartment { get; set; }

        /// <summary>
        /// 工单是否指派给部门下面的角色
        /// </summary>
        public Boolean IsProfession { get; set; }
        /// <summary>
        /// 理由
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// 是否默认记录  如果处理类型为退回.1为被动,0为主动.
        /// 大小客服驳回:被动,客服驳回部门经理:0,客服驳回分管领导:1,
        /// 部门驳回部门经理:被动,部门驳回部门员工:主动
        /// 
        /// 如果处理类型为转派.暂官 设置为true 为主动出发转派.false为强制转派.
        /// </summary>
        public Boolean IsDefault { get; set; }

        /// <summary>
        /// 是否有效工单
        /// </summary>
        public string Isvalid { get; set; }

        /// <summary>
        /// Encoded in opposite directions depending on the operation. For QApply, true is sent as
        /// is_rational "0"; for QReturn, true is sent as back_is_rational "1".
        /// </summary>
        public bool IsRational { get; set; }

        /// <summary>
        /// 工单分类（来自个人提问的工单）
        /// </summary>
        public string QustionTypeId { get; set; }

        /// <summary>
        /// 是否拦截问题
        /// </summary>
        public string IsMark { get; set; }

        /// <summary>
        /// 工单创建者
        /// </summary>
        public string QuestionCreator { get; set; }
    }
}
namespace DaldaNex.BaseClass
{
    /// <summary>
    /// 关于问题进办操作的http请求
    /// </summary>
    public class HttpWebQuestionOperation : HttpWebRequestBase
    {
        /// <summary>
        /// Call returns the single instance that is created when the type is first used.
        /// </summary>
        public static HttpWebQuestionOperation instance = new HttpWebQuestionOperation();
        public static HttpWebQuestionOperation Call
        {
            get { return instance; }
        }

        /// <summary>
        /// 提交问题操作
        /// </summary>
        public YwQuestionOpResult CommitQuestionOperation(
            QuestionOperationArgs args)
        {
            YwQuestionOpResult result = new YwQuestionOpResult();
            string token = Global.Ywtoken;
            // Without an operation type, the method returns -1 before any request is made.
            if (string.IsNullOrEmpty(args.QuestionOperateType))
            {
                result.status = -1;
                result.desc = "缺少问题操作类型.";
                return result;
            }
            try
            {
                string url = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/handlequestion";
                JObject request = new JObject();
                // receivers is only filled in the user-assignment branch, but it is always sent as
                // question_to_ids, so department assignments send an empty array.
                JArray receivers = new JArray();
                request.Add("token", token);
                request.Add("phone_no", ConfigManager.CurrentUserName);
                if (!string.IsNullOrEmpty(args.QuestionId))
                {
                    request.Add("question_id", args.QuestionId);
                }
                request.Add("question_operation", args.QuestionOperateType);

                if (!string.IsNullOrEmpty(args.QuestionCreator))
                {
                    // The creator is sent under the key question_owner_id.
                    request.Add("question_owner_id", args.QuestionCreator);
                }
                if (!string.IsNullOrEmpty(args.QuestionDispather))
                {
                    request.Add("question_dispather_id", args.QuestionDispather);
                }
                if (!string.IsNullOrEmpty(args.Isvalid))
                {
                    request.Add("isvalid", args.Isvalid);
                }
                if (!string.IsNullOrEmpty(args.IsMark))
                {
                    request.Add("ismark", args.IsMark);
                }
                // Assignment rules: IsDepartment alone sends to_dept_type "1"; IsProfession alone
                // sends "2" plus to_sub_city; both send "2" plus to_sub_dept. All three also send
                // assign_type "1".
                if (args.IsDepartment || args.IsProfession)
                {
                    request.Add("assign_type", "1");
                    if (args.QuestionToIds != null)
                    {
                        // Only the first id is used here; an empty list makes the index throw, and
                        // the catch turns that into status -1.
                        request.Add("question_to_dept", args.QuestionToIds[0]);
                        if (args.IsDepartment && !args.IsProfession)
                        {
                            request.Add("to_dept_type", "1");
                        }
                        else
                        {
                            request.Add("to_dept_type", "2");
                            if (args.IsDepartment && args.IsProfession)
                            {
                                request.Add("to_sub_dept", args.QuestionToIdParentIds);
                            }
                            else
                            {
                                request.Add("to_sub_city", args.QuestionToIdParentIds);
                            }
                        }
                    }
                }
                else
                {
                    // Individual assignment: ids ["u1","u2"] become two objects
                    // {"to_user_id":"u1"} and {"to_user_id":"u2"}; a null list leaves the array
                    // empty.
                    request.Add("assign_type", "0");                  
                    if (args.QuestionToIds != null)
                    {
                        foreach (string id in args.QuestionToIds)
                        {
                            JObject obj = new JObject();
                            obj.Add("to_user_id", id);
                            receivers.Add(obj);
                        }
                    }
                }
                request.Add("question_to_ids", receivers);
                // is_default is sent only together with a reason, and its value is inverted:
                // IsDefault true sends "0" and false sends "1".
                if (!string.IsNullOrEmpty(args.Reason))
                {
                    request.Add("reason", args.Reason);
                    if (args.IsDefault)
                    {
                        request.Add("is_default", "0");
                    }
                    else
                    {
                        request.Add("is_default", "1");
                    }
                }

                // is_rational is added only for an apply operation by a province-level user whose
                // role id is "1", "2" or "3".
                if (args.QuestionOperateType == GlobalFunction.GetOperateType(YwOperationType.QApply)&&Ywstaffroles.Call.IsProvince)
                {
                    if (Ywstaffroles.Call.Roleid.Equals("1")||Ywstaffroles.Call.Roleid.Equals("2")||
                        Ywstaffroles.Call.Roleid.Equals("3"))
                    {
                        request.Add("is_rational",args.IsRational?"0":"1");
                    }
                    
                }
                if (args.QuestionOperateType == GlobalFunction.GetOperateType(YwOperationType.QReturn))
                {
                    request.Add("back_is_rational", args.IsRational ? "1" : "0");
                }

                if (!string.IsNullOrEmpty(args.QustionTypeId))
                {
                    request.Add("classify", args.QustionTypeId);
                }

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
                    // status -1.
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

            return result;

        }
    }
}
namespace DaldaNex.BaseClass
{
    /// <summary>
    /// Value is filled from the reply's ID and Name from CATEGORY.
    /// </summary>
    public class QestionITSMType
    {
        public string Name;
        public string Value;
    }
    /// <summary>
    /// Call returns the single instance that is created when the type is first used.
    /// </summary>
    public class HttpWebQuestionITSM : HttpWebRequestBase
    {
        public static HttpWebQuestionITSM instance = new HttpWebQuestionITSM();
        public static HttpWebQuestionITSM Call
        {
            get { return instance; }
        }

        /// <summary>
        /// 查询工单提升类型
        /// </summary>
        public List<QestionITSMType> GetQuestionITSMType()
        {
            // The returned list is never null. It is empty after an empty reply, a non-zero status
            // or an early exception, and keeps any items added before an exception thrown
            // mid-loop.
            List<QestionITSMType> rt = new List<QestionITSMType>();
            try
            {
                string token = Global.Ywtoken;
                JObject request = new JObject();
                request.Add("token", token);
                request.Add("phone_no", ConfigManager.CurrentUserName);
                string re_request = request.ToString();
                // The endpoint comes from an ECUrl property rather than from BaseUrl plus a path.
                string response = YwGetHttpResponse(ECUrl.Invoke.UrlQuestionISTMType, re_request, false);
                if (string.IsNullOrEmpty(response))
                {
                    return rt;
                }
                JObject json = JObject.Parse(response);
                string status = "";
                if (json["status"] != null)
                {
                    status = json["status"].ToString();
                    if (status == "0")
                    {
                        // A missing "result" makes the foreach throw on null; the catch logs it
                        // and the list stays empty.
                        foreach (JToken jt in json["result"])
                        {
                          QestionITSMType info = new QestionITSMType();
                           
                            if (jt["ID"] != null)
                            {
                                info.Value = jt["ID"].ToString();
                            }
                            if (jt["CATEGORY"] != null)
                            {
                                info.Name = jt["CATEGORY"].ToString();
                            }
     
                            // Entries are added even when both keys are missing, which leaves Name
                            // and Value null.
                            rt.Add(info);
                        }
                    }
                }


            }
            catch (System.Exception ex)
            {
              Global.Log.Error("获取问题ITSM类型接口异常："+ex.Message.ToString());
            }
            return rt;
        }

        /// <summary>
        /// 工单转ITSM
        /// </summary>
        public YwQuestionOpResult QuestionToITSM(string question_id, string category)
        {
            // Null or empty arguments are omitted, and category is sent exactly as given.
            YwQuestionOpResult result = new YwQuestionOpResult();
            try
            {
                JObject request = new JObject();
                request.Add("token", Global.Ywtoken);
                request.Add("phone_no", ConfigManager.CurrentUserName);
                if (!string.IsNullOrEmpty(question_id))
                {
                    request.Add("question_id", question_id);
                }
                if (!string.IsNullOrEmpty(category))
                {
                    request.Add("category", category);
                }
                string re_request = request.ToString();
                string response = YwGetHttpResponse(ECUrl.Invoke.UrlQuestionToISTM, re_request, false);
     
                if (string.IsNullOrEmpty(response))
                {
                    result.status = -1;
                    result.desc = "请求结果返回空";
                    return result;
                }
                JObject json = JObject.Parse(response);
                if (json["status"] != null)
                {
                    result.status = int.Parse(json["status"].ToString());
                }
                if (json["desc"] != null)
                {
                    result.desc = json["desc"].ToString();
                }
                if (json["itsmid"] != null)
                {
                    // ItsmNo stays null when the reply has no itsmid.
                    result.ItsmNo = json["itsmid"].ToString();
                }
            }
            catch (System.Exception ex)
            {
                result.status = -1;
                result.desc = ex.Message.ToString();
                Global.Log.Error(" functon [" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }

            return result;
        }

    }

}
