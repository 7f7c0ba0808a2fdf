/*
 * Wraps the project-circle web service behind one shared client object. Each posting method builds
 * a JSON body with Newtonsoft JObject, starting with the session token from Global.Ywtoken and a
 * phone_no, and sends it through YwGetHttpResponse, which it inherits from HttpWebRequestBase. It
 * then copies keys of the reply into DaldaNex.DataModel objects. Most replies are judged the same
 * way: an empty body fails, a STATUS other than "0" fails, and a reply with no STATUS key falls
 * through as success. Depending on the method, failure comes back as null, false, an empty or
 * unfilled object, or a negative code, and methods with a try block log exceptions to Global.Log
 * instead of rethrowing. Apart from GetProjectCircleTasks updating its argument, ErrorMessage is
 * the only state a call leaves behind, while the last two methods go through HttpRequestHelper
 * instead of the posted endpoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaNex.DataModel;
using System.Reflection;
using Newtonsoft.Json.Linq;
using DaldaNex.Helper;

using System.Threading.Tasks;
namespace DaldaNex.BaseClass
{
    /// <summary>
    /// One instance is built when the type is first used and is reached through Call or instance,
    /// so every caller shares the same ErrorMessage and the same endpoint strings.
    /// </summary>
    public class HttpRequestProjectCircles : HttpWebRequestBase
    {
        /// <summary>
        /// Building this field runs the constructor, and that is the moment every Url field below
        /// is concatenated. The field is public and writable, so assigning a new object to it
        /// changes what Call returns from then on.
        /// </summary>
        public static HttpRequestProjectCircles instance = new HttpRequestProjectCircles();
        /// <summary>
        /// All endpoint fields are instance fields joined once in the constructor, so they capture
        /// ECUrl.Invoke.BaseUrl as it was when the singleton was built. Changing BaseUrl later does
        /// not move these requests to a new host.
        /// </summary>
        private string UrlAsignToCircle = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/asignToCircle";
        private string UrlGetCircleList = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/qryCircleList";
        private string UrlGetRequirementCircles = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/qryResponsCircleList_App";
        private string UrlGetRequirementItems = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/qryBusinessOrderList_New";
        private string UrlGetRequirementItem = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/businessMessage";
        private string UrlGetProjectCircles = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/showPrjectList_PC";
        /// <summary>
        /// Read only by GetProjectCircleTasks, which also updates the circle it is given from this
        /// reply.
        /// </summary>
        private string UrlGetProjectTasks = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/getTaskList";
        private string UrlRequirementList = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/qryBusinessOrderList";
        private string UrlAsignToManager = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/asignToManager";
        private string UrlCreateProject = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/createProjectCircle";
        private string UrlCircleMembers = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/qryCircleMember";
        private string UrlAddCircleMembers = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/addMember";
        /// <summary>
        /// Sits under the HdBusinessService path rather than businessService, like the two
        /// month-feedback endpoints further down; only the path segment differs, the host is the
        /// same BaseUrl.
        /// </summary>
        private string UrlInviteCircleMembersAudit = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/HdBusinessService/proMangerInviteApprove";
        private string UrlRemoveCircleMembers = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/removeMember";
        private string UrlProjectList = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/getProjectList_Pc";
        private string UrlHistoryFlowLocus = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/qryBusinessTrack";
        private string UrlProjectDetail = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/getProjectDetails";
        private string UrlTaskDetail = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/getTaskDeatails";
        /// <summary>
        /// Task assignment posts here through OnCreateTask, not to the task operation endpoint
        /// below, so creating and operating on tasks use separate services.
        /// </summary>
        private string UrlAssignTask = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/asignTaskToMember";
        /// <summary>
        /// All four task helpers (accept, finish, check, reject) reach this one endpoint through
        /// OperateTask and differ only in the oper_type they send.
        /// </summary>
        private string UrlOperateTask = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/operateTask";
        private string UrlCheckProjectFinished = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/taskStatusList";
        /// <summary>
        /// Both the manager's close request and the final close evaluation post here through
        /// ApplyProjectFinished, told apart by the oper_type in the body.
        /// </summary>
        private string UrlProjectFinished = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/applyClosureAndClosure";
        private string UrlRejectProject = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/managerReturnBusiness";
        private string UrlGetProjectScore = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/projectScore";
        private string UrlGetMonthFeedbackList = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/HdBusinessService/monthlyFeedBackList";
        private string UrlCommitMonthFeedback = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/HdBusinessService/memberMonthlyFeedBack";
        private string UrlCommitFeedbackGrade = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/HdBusinessService/cusManagerScore";
        /// <summary>
        /// The NbBusinessService endpoints from here on back departments, contract number edits,
        /// market audit, income confirmation, quote rights and the review list.
        /// </summary>
        private string UrlGetBusinessDepat = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/NbBusinessService/qryDeptList";
        private string UrlSaveProjectContactNo = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/NbBusinessService/editProjectDetails";
        private string UrlGetMarketAuditInfo = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/NbBusinessService/checkMoneyDetailsPc";
        private string UrlGetInComeConfirmInfo = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/NbBusinessService/accountDetails";
        private string UrlAssignTaskSubtypes = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/businessService/taskType";
        private string UrlGetQuotePriceRight = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/NbBusinessService/quotationEntrance";
        /// <summary>
        /// MaterialService endpoints: project types for GetProjectType and quote check submission
        /// for SubmitQuoteCheck.
        /// </summary>
        private string UrlGetProjectTypes = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/MaterialService/projectType";
        private string UrlSubmitQuoteCheck = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/MaterialService/checkExecute"; 
        private string UrlGetMyCheckedProjects = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/NbBusinessService/myReviewList";
        /// <summary>
        /// Read only by MaterailApplyCheck, which is also one of the few methods that writes
        /// ErrorMessage.
        /// </summary>
        private string UrlMaterialApply = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/materialApplyService/authorityFilter";   

        /// <summary>
        /// Returns the same object as the instance field, so callers reaching the class through
        /// Call or through instance see one shared ErrorMessage.
        /// </summary>
        public static HttpRequestProjectCircles Call
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Set only by CheckProjectFinished, ApplyProjectFinished, MaterailApplyCheck and
        /// GetProjectPaymentResult, and never cleared. Read it right after the call whose failure
        /// it describes.
        /// </summary>
        public string ErrorMessage
        {
            get;
            set;
        }
        
        /// <summary>
        /// Dispatches one question to a circle and returns the service's own status and desc.
        /// Unlike the other calls here, it reads the lower-case keys status and desc. The optional
        /// ids are sent only when non-empty, so the service sees absent keys rather than empty
        /// strings, while reason is always sent. An empty body gives status -1 with a fixed
        /// message. A non-numeric status makes int.Parse throw, and the catch turns that into
        /// status -1 with the exception text.
        /// </summary>
        public YwQuestionOpResult AssignToCircle(CircleDispatheArgs args)
        {
            YwQuestionOpResult ret = new YwQuestionOpResult();
            var token = Global.Ywtoken;
            try
            {
                JObject jsonArgs = new JObject();
                JArray objArray = new JArray();
                jsonArgs.Add("token", token);
                // The acting user always comes from ConfigManager.CurrentUserName, not from the
                // args object.
                jsonArgs.Add("phone_no", DaldaNex.Helper.ConfigManager.CurrentUserName);
                if (!string.IsNullOrEmpty(args.CircleId))
                {
                    jsonArgs.Add("circle_id", args.CircleId);
                }
                if (!string.IsNullOrEmpty(args.QuestionId))
                {
                    jsonArgs.Add("question_id", args.QuestionId);
                }
                if (!string.IsNullOrEmpty(args.QuestionOwnerId))
                {
                    jsonArgs.Add("question_owner_id", args.QuestionOwnerId);
                }
                if (!string.IsNullOrEmpty(args.Classify))
                {
                    jsonArgs.Add("classify", args.Classify);
                }
                if (!string.IsNullOrEmpty(args.AssigeType))
                {
                    jsonArgs.Add("assign_type", args.AssigeType);
                }
                // Sent unconditionally, unlike the optional ids above, so the key is present in
                // every dispatch.
                jsonArgs.Add("reason", args.Reason);

                string postData = jsonArgs.ToString();
                // YwGetHttpResponse takes the URL and the serialized JSON text; an empty or null
                // string back is the only transport failure the method checks for.
                string back = YwGetHttpResponse(UrlAsignToCircle, postData);
                if (string.IsNullOrEmpty(back))
                {
                    ret.status = -1;
                    ret.desc = "请求结果返回空";
                    return ret;
                }
             
                // A body that is not JSON makes Parse throw, and the catch reports that as status
                // -1 with the parser's message.
                JObject jsonReturn = JObject.Parse(back);
                // When status or desc is missing from the reply, ret keeps whatever values the new
                // YwQuestionOpResult started with.
                if (jsonReturn["status"] != null)
                {
                    ret.status = int.Parse(jsonReturn["status"].ToString());
                }
                if (jsonReturn["desc"] != null)
                {
                    ret.desc = jsonReturn["desc"].ToString();
                }
            }
            catch (Exception ex)
            {
                ret.status = -1;
                ret.desc = ex.Message.ToString();
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Lists circles for the given phone, with type posted as model and defaulting to "0". It
        /// returns null when the body is empty, STATUS is not "0" or anything throws, but an empty
        /// list when the reply succeeds without CIRCLE_LIST. Callers must therefore treat null as
        /// failure and an empty list as no circles. Each entry copies id, name, logo and member
        /// count, and a key missing from an entry leaves that CircleInfo field at its default.
        /// </summary>
        public List<CircleInfo> GetCirclelist(string phone, string type = "0")
        {
            List<CircleInfo> retCircles = new List<CircleInfo>();
            try
            {
                var token = Global.Ywtoken;
                JObject jsonArgs = new JObject();
                jsonArgs.Add("token", token);
                jsonArgs.Add("phone_no", phone);
                jsonArgs.Add("model", type);

                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlGetCircleList, postData);
                if (string.IsNullOrEmpty(back))
                {
                    Global.Log.Error("调用 GetCirclelist 返回内容为空！");
                    return null;
                }
              
                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                // A reply without STATUS skips this check entirely and is parsed as if it had
                // succeeded.
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error(" 方法[" + MethodBase.GetCurrentMethod().Name + "] 中调用 GetCirclelist 接口状态错误！");
                        return null;
                    }
                }

                if (jsonReturn["CIRCLE_LIST"] != null)
                {
                    string circleStr = jsonReturn["CIRCLE_LIST"].ToString();
                    // CIRCLE_LIST must hold a JSON array; an object or scalar there makes
                    // JArray.Parse throw, and the whole call returns null from the catch.
                    JArray jArray = JArray.Parse(circleStr);
                    for (int i = 0; i < jArray.Count; i++)
                    {
                        CircleInfo item = new CircleInfo();
                        // Each element is written back to text and parsed again as an object; a
                        // non-object element makes JObject.Parse throw and fails the whole list,
                        // not just that entry.
                        string sonStr = jArray[i].ToString();
                        JObject items = JObject.Parse(sonStr);
                        if (items["CIRCLE_ID"] != null)
                        {
                            item.CircleId = items["CIRCLE_ID"].ToString();
                        }
                        if (items["CIRCLE_NAME"] != null)
                        {
                            item.CircleName = items["CIRCLE_NAME"].ToString();
                        }
                        if (items["CIRCLE_LOGO"] != null)
                        {
                            item.CircleLogo = items["CIRCLE_LOGO"].ToString();
                        }
                        if (items["MEMBER_NUM"] != null)
                        {
                            item.CircleNum = items["MEMBER_NUM"].ToString();
                        }
                        // An entry is added even when none of its keys were present, giving a
                        // CircleInfo with only default values.
                        retCircles.Add(item);
                    }
                }
                return retCircles;
            }
            catch (Exception ex)
            {
                Global.Log.Error("方法[" + MethodBase.GetCurrentMethod().Name + "] 异常,原因:" + ex.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// Same null-versus-empty contract as GetCirclelist, but against the responsible-circle
        /// endpoint and without a model field. Besides the basic fields it copies description,
        /// tags, creator, the QUANZHU_ID value into CircleManager, and the IM group. Its catch only
        /// logs and falls through to the final return null.
        /// </summary>
        public List<CircleInfo> GetRequirementCircles(string phone)
        {
            List<CircleInfo> retCircles = new List<CircleInfo>();
            try
            {
                JObject jsonArgs = new JObject();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no", phone);

                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlGetRequirementCircles, postData);
                if (string.IsNullOrEmpty(back))
                {
                    Global.Log.Error("调用 GetRequirementCircles 返回内容为空！");
                    return null;
                }

                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error(" 方法[" + MethodBase.GetCurrentMethod().Name + "] 中调用 GetRequirementCircles 接口状态错误！");
                        return null;
                    }
                }

                if (jsonReturn["CIRCLE_LIST"] != null)
                {
                    string circleStr = jsonReturn["CIRCLE_LIST"].ToString();
                    JArray jArray = JArray.Parse(circleStr);
                    for (int i = 0; i < jArray.Count; i++)
                    {
                        CircleInfo item = new CircleInfo();
                        string sonStr = jArray[i].ToString();
                        JObject items = JObject.Parse(sonStr);
                        if (items["CIRCLE_ID"] != null)
                        {
                            item.CircleId = items["CIRCLE_ID"].ToString();
                        }
                        if (items["CIRCLE_NAME"] != null)
                        {
                            item.CircleName = items["CIRCLE_NAME"].ToString();
                        }
                        if (items["CIRCLE_LOGO"] != null)
                        {
                            item.CircleLogo = items["CIRCLE_LOGO"].ToString();
                        }
                        if (items["CIRCLE_DESC"] != null)
                        {
                            item.CircleDesc = items["CIRCLE_DESC"].ToString();
                        }
                        if (items["TAGS"] != null)
                        {
                            item.CircleTags = items["TAGS"].ToString();
                        }
                        if (items["MEMBER_NUM"] != null)
                        {
                            item.CircleNum = items["MEMBER_NUM"].ToString();
                        }
                        if (items["CREATOR"] != null)
                        {
                            item.CircleCreator= items["CREATOR"].ToString();
                        }
                        if (items["QUANZHU_ID"] != null)
                        {
                            item.CircleManager = items["QUANZHU_ID"].ToString();
                        }
                        // The IM group id becomes a chat account by appending
                        // Global.ChatRoomDomain, and an empty id stays empty so no bare domain is
                        // produced. AddCircleMembers and RemoveCircleMembers later cut this
                        // account back at its first '@'.
                        if (items["IM_GROUP_ID"] != null)
                        {
                            var account=items["IM_GROUP_ID"].ToString();
                            item.GroupAccount = string.IsNullOrEmpty(account) ? "" : account + Global.ChatRoomDomain;
                        }
                        retCircles.Add(item);
                    }
                }
                return retCircles;
            }
            catch (Exception ex)
            {
                Global.Log.Error("方法[" + MethodBase.GetCurrentMethod().Name + "] 异常,原因:" + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Fetches one page of business orders in a circle. pageNum and pageCount go out unchanged
        /// as the strings page_no and row_no. circle is dereferenced inside the try, so a null
        /// circle ends in the catch and returns null. Failure is null, and a reply without
        /// BUS_ORDER_LIST is an empty list. Each order carries creator, status, times, urgency,
        /// department, SJ_TYPE and any attachments.
        /// </summary>
        public List<RequirmentCircleRecord> GetRequirementCircleItems(string mobile, CircleInfo circle, string pageNum,string pageCount,string dept="")
        {
            List<RequirmentCircleRecord> retItems = new List<RequirmentCircleRecord>();
            try
            {
                JObject jsonArgs = new JObject();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no", mobile);
                jsonArgs.Add("circle_id", circle.CircleId);
                jsonArgs.Add("page_no", pageNum);
                jsonArgs.Add("row_no", pageCount);
                // dept is omitted rather than sent as an empty string when the caller gives none.
                if (!string.IsNullOrEmpty(dept))
                {
                    jsonArgs.Add("dept",dept);
                }
                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlGetRequirementItems, postData);
                if (string.IsNullOrEmpty(back))
                {
                    Global.Log.Error("调用 GetRequirementCircleItems 返回内容为空！");
                    return null;
                }
              
                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error("调用 GetRequirementCircleItems 接口状态错误 :" + jsonReturn["DESC"].ToString());
                        return null;
                    }
                }

                if (jsonReturn["BUS_ORDER_LIST"] != null)
                {
                    string itemstr = jsonReturn["BUS_ORDER_LIST"].ToString();
                    JArray jArray = JArray.Parse(itemstr);
                    for (int i = 0; i < jArray.Count; i++)
                    {
                        RequirmentCircleRecord item = new RequirmentCircleRecord();
                        string sonStr = jArray[i].ToString();
                        JObject items = JObject.Parse(sonStr);
                        if (items["CREATE_NAME"] != null)
                        {
                            item.QuestionCname = items["CREATE_NAME"].ToString();
                        }
                        if (items["PRO_MANAGER_NO"] != null)
                        {
                            item.ProjectManager = items["PRO_MANAGER_NO"].ToString();
                        }
                        if (items["QUESTION_ID"] != null)
                        {
                            item.QuestionId = items["QUESTION_ID"].ToString();
                        }
                        if (items["BUSINESS_NO"] != null)
                        {
                            item.BusinessNo = items["BUSINESS_NO"].ToString();
                        }
                        if (items["IM_GROUP_ID"] != null)
                        {
                            var account=items["IM_GROUP_ID"].ToString();
                            item.Account = string.IsNullOrEmpty(account) ? "" : account + Global.ChatRoomDomain;
                        }
                        if (items["NAME_QUESTIONID"] != null)
                        {
                            item.YwQuestionName = items["NAME_QUESTIONID"].ToString();
                        }
                        if (items["BUSINESS_DESC"] != null)
                        {
                            item.LastMessage = items["BUSINESS_DESC"].ToString();
                        }
                        // Two keys that differ only by a trailing S feed different fields:
                        // ARRIVE_TIMES fills ArriveTime and ARRIVE_TIME fills DisplayTime, so the
                        // spelling of each key matters.
                        if (items["ARRIVE_TIMES"] != null)
                        {
                            item.ArriveTime = items["ARRIVE_TIMES"].ToString();
                        }
                        if (items["ARRIVE_TIME"] != null)
                        {
                            item.DisplayTime = items["ARRIVE_TIME"].ToString();
                        }
                        if (items["BUS_STATUS"] != null)
                        {
                            item.ItemStatus = items["BUS_STATUS"].ToString();
                        }
                        if (items["IS_URGENT"] != null)
                        {
                            item.LevelString = items["IS_URGENT"].ToString();
                        }
                        if (items["POSITION"] != null)
                        {
                            item.CreatorPosition= items["POSITION"].ToString();
                        }
                        if (items["CREATE_DATE"] != null)
                        {
                            item.CreateTime = items["CREATE_DATE"].ToString();
                        }
                        if (items["DEPT_ID"] != null)
                        {
                            item.BusinessDeptId = items["DEPT_ID"].ToString();
                        }
                        if (items["SJ_TYPE"] != null)
                        {
                            item.BusinessBaseType = items["SJ_TYPE"].ToString();
                        }

                        // The attachment list is assigned only when ATTACHMENT is present;
                        // otherwise the record keeps whatever Attachments value
                        // RequirmentCircleRecord starts with. Each attachment copies URL, type and
                        // id, and missing keys leave defaults.
                        if (items["ATTACHMENT"] != null)
                        {
                            List<AttachmentData> files = new List<AttachmentData>();
                            string attactmentsStr = items["ATTACHMENT"].ToString();
                            JArray jAttachments = JArray.Parse(attactmentsStr);
                            for (int j = 0; j < jAttachments.Count; j++)
                            {
                                string attacthStr1 = jAttachments[j].ToString();
                                JObject attach1 = JObject.Parse(attacthStr1);
                                AttachmentData attachement = new AttachmentData();
                                if (attach1["ATTACHMENT_URL"] != null)
                                {
                                    attachement.Url = attach1["ATTACHMENT_URL"].ToString();
                                }
                                if (attach1["ATTACHMENT_TYPE"] != null)
                                {
                                    attachement.Type = attach1["ATTACHMENT_TYPE"].ToString();
                                }
                                if (attach1["ATTACHMENT_ID"] != null)
                                {
                                    attachement.Id = attach1["ATTACHMENT_ID"].ToString();
                                }
                                files.Add(attachement);
                            }
                            item.Attachments = files;
                        }
                        // Circle id and manager come from the circle argument, not from the reply,
                        // so every record in the page carries exactly the values the caller passed
                        // in.
                        item.CircleId = circle.CircleId;
                        item.CircleManager = circle.CircleManager;

                        retItems.Add(item);
                    }
                }
                return retItems;
            }
            catch (Exception ex)
            {
                Global.Log.Error("调用 GetRequirementCircleItems异常,原因:" + ex.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// Loads one order's detail for the logged-in user. Unlike the list call, the fields sit at
        /// the top level of the reply rather than inside an array. It returns null on an empty
        /// body, a non-zero STATUS or an exception, and otherwise the filled record, including when
        /// the reply has no STATUS at all. Here the circle manager's phone and name come from
        /// QUANZHU_PHONE and QUANZHU_NAME, whereas the list call takes CircleManager from its
        /// argument.
        /// </summary>
        public RequirmentCircleRecord GetRequirementItemByQuestionId(string question_id)
        {
            RequirmentCircleRecord ret = new RequirmentCircleRecord();
            try
            {
                JObject jsonArgs = new JObject();
                jsonArgs.Add("token", Global.Ywtoken);
                // question_id is the only selector sent; there is no circle id, so the service
                // locates the order from the question alone.
                jsonArgs.Add("phone_no", ConfigManager.CurrentUserName);
                jsonArgs.Add("question_id", question_id);
                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlGetRequirementItem, postData);
                if (string.IsNullOrEmpty(back))
                {
                    Global.Log.Error("调用 GetRequirementItemByQuestionId 返回内容为空！");
                    return null;
                }

                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error("调用 GetRequirementItemByQuestionId 接口状态错误 :" + jsonReturn["DESC"].ToString());
                        return null;
                    }
                }

                if (jsonReturn["BUSINESS_NO"] != null)
                {
                    ret.BusinessNo = jsonReturn["BUSINESS_NO"].ToString();
                }
                if (jsonReturn["BUS_STATUS"] != null)
                {
                    ret.ItemStatus = jsonReturn["BUS_STATUS"].ToString();
                }
                if (jsonReturn["BUS_DESC"] != null)
                {
                    ret.LastMessage = jsonReturn["BUS_DESC"].ToString();
                }
                if (jsonReturn["CIRCLE_NAME"] != null)
                {
                    ret.CircleName =jsonReturn["CIRCLE_NAME"].ToString();
                }
                if (jsonReturn["QUANZHU_PHONE"] != null)
                {
                    ret.CircleManager = jsonReturn["QUANZHU_PHONE"].ToString();
                }
                if (jsonReturn["QUANZHU_NAME"] != null)
                {
                    ret.CircleManagerName = jsonReturn["QUANZHU_NAME"].ToString();
                   
                }
                if (jsonReturn["CREATE_NAME"] != null)
                {
                    ret.QuestionCname = jsonReturn["CREATE_NAME"].ToString();
                }
                if (jsonReturn["PRO_MANAGER_NO"] != null)
                {
                    ret.ProjectManager= jsonReturn["PRO_MANAGER_NO"].ToString();
                }
                if (jsonReturn["CREATE_DATE"] != null)
                {
                    ret.CreateTime = jsonReturn["CREATE_DATE"].ToString();
                }
                if (jsonReturn["QUESTION_ID"] != null)
                {
                    ret.QuestionId = jsonReturn["QUESTION_ID"].ToString();
                }
                if (jsonReturn["POSITION"] != null)
                {
                    ret.CreatorPosition = jsonReturn["POSITION"].ToString();
                }
                if (jsonReturn["IS_URGENT"] != null)
                {
                    ret.levelString = jsonReturn["IS_URGENT"].ToString();
                }

                // Same attachment mapping as the list call, applied to the top-level ATTACHMENT
                // array of this single order.
                if (jsonReturn["ATTACHMENT"] != null)
                {
                    List<AttachmentData> files = new List<AttachmentData>();
                    string attactmentsStr = jsonReturn["ATTACHMENT"].ToString();
                    JArray jAttachments = JArray.Parse(attactmentsStr);
                    for (int j = 0; j < jAttachments.Count; j++)
                    {
                        string attacthStr1 = jAttachments[j].ToString();
                        JObject attach1 = JObject.Parse(attacthStr1);
                        AttachmentData attachement = new AttachmentData();
                        if (attach1["ATTACHMENT_URL"] != null)
                        {
                            attachement.Url = attach1["ATTACHMENT_URL"].ToString();
                        }
                        if (attach1["ATTACHMENT_TYPE"] != null)
                        {
                            attachement.Type = attach1["ATTACHMENT_TYPE"].ToString();
                        }
                        if (attach1["ATTACHMENT_ID"] != null)
                        {
                            attachement.Id = attach1["ATTACHMENT_ID"].ToString();
                        }
                        files.Add(attachement);
                    }
                    ret.Attachments = files;
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("调用 GetRequirementCircleItems异常,原因:" + ex.Message.ToString());
                return null;
            }
            return ret;
        }

        /// <summary>
        /// Returns project types as CommonArgs pairs, with Para1 the name and Para2 the id.
        /// Failures give an empty list, never null. There is no try block, so a body that is not
        /// JSON or a non-numeric STATUS throws to the caller.
        /// </summary>
        public List<CommonArgs> GetProjectType(string mobile)
        {
            List<CommonArgs> items = new List<CommonArgs>();            
            JObject jsonArgs = new JObject();
            jsonArgs.Add("token", Global.Ywtoken);
            jsonArgs.Add("phone_no",mobile);
            string postData = jsonArgs.ToString();
            string back = YwGetHttpResponse(UrlGetProjectTypes, postData);
            if (string.IsNullOrEmpty(back))
            {
                Global.Log.Error("GetProjectType: interface return null !");
                return items;
            }

            JObject jsonReturn = JObject.Parse(back);
            if (jsonReturn["STATUS"] != null)
            {
                // STATUS is parsed as an integer here, so a reply of "00" passes, whereas the
                // string comparisons against "0" in other methods would reject it.
                int status = int.Parse(jsonReturn["STATUS"].ToString());
                if (status != 0)
                {
                    Global.Log.Error("GetProjectType: " + jsonReturn["DESC"].ToString());
                    return items;
                }
            }

            if (jsonReturn["PROJECTTYPELIST"] != null)
            {
                string orderStr = jsonReturn["PROJECTTYPELIST"].ToString();
                JArray jArrayOrders = JArray.Parse(orderStr);
                for (int i = 0; i < jArrayOrders.Count; i++)
                {
                    string entryStr = jArrayOrders[i].ToString();
                    JObject entry = JObject.Parse(entryStr);
                    CommonArgs request = new CommonArgs();
                    if (entry["TYPE_NAME"] != null)
                    {
                        request.Para1 = entry["TYPE_NAME"].ToString();
                    }
                    if (entry["TYPE_ID"] != null)
                    {
                        request.Para2 = entry["TYPE_ID"].ToString();
                    }
                    items.Add(request);
                }
            }
            return items;
        }

        /// <summary>
        /// Creates a project circle under input.CircleId for input.QuestionId, with SubType sent as
        /// project_type. It returns true on success. The method is marked async but contains no
        /// await, so the request runs synchronously on the caller's thread and the returned task is
        /// already complete. Any exception is stored in that task instead of being thrown at the
        /// call.
        /// </summary>
        public async Task<Boolean> OnCreateProject(CreateProjectArgs input,string mobile)
        {
            JObject jsonArgs = new JObject();
            jsonArgs.Add("token", Global.Ywtoken);
            jsonArgs.Add("phone_no", mobile);
            jsonArgs.Add("circle_name", input.ProjectName);
            jsonArgs.Add("circle_desc", input.ProjectDescription);
            jsonArgs.Add("circle_tags", input.ProjectTags);
            jsonArgs.Add("parent_id", input.CircleId);
            jsonArgs.Add("question_id", input.QuestionId);
            jsonArgs.Add("project_type", input.SubType);
            // Each member is sent as an object holding only phone_no. A null ProjectMembers omits
            // circle_members entirely, while an empty list sends an empty array.
            if (input.ProjectMembers != null)
            {
                JArray arrayMembers = new JArray();
                foreach (QuestionMember item in input.ProjectMembers)
                {
                    JObject obj = new JObject();
                    obj.Add("phone_no", item.Mobile);
                    arrayMembers.Add(obj);
                }
                jsonArgs.Add("circle_members", arrayMembers);
            }
            // Only one logo is sent. The loop takes the first key the LogoUrls enumeration yields,
            // prefixes it with the download location and breaks, which also keeps JObject.Add from
            // meeting a second circle_logo key.
            if (input.LogoUrls != null)
            {
                foreach (var id in input.LogoUrls.Keys)
                {
                    jsonArgs.Add("circle_logo", ECUrl.Invoke.UrlDownloadFileLocation+id);
                    break;
                }
            }
            string postData = jsonArgs.ToString();
            string back = YwGetHttpResponse(UrlCreateProject, postData);
            if (string.IsNullOrEmpty(back))
            {
                return false;
            }

            JObject jsonReturn = JObject.Parse(back);
            // A reply without STATUS counts as success; a non-numeric STATUS throws into the
            // returned task.
            if (jsonReturn["STATUS"] != null)
            {
                int status = int.Parse(jsonReturn["STATUS"].ToString());
                if (status != 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sends the manager's rejection of a question together with a reason. On an empty body or
        /// a non-zero STATUS, the result is the new CommonReturnParas with nothing filled in, so
        /// callers detect failure from unset Name and Value rather than from a flag. On success,
        /// Name holds BUSINESS_CODE and Value holds BUS_STATUS. Like OnCreateProject, it awaits
        /// nothing and finishes before the task is returned.
        /// </summary>
        public async Task<HttpWebRequestBase.CommonReturnParas> RejectProject(CreateProjectArgs input, string mobile)
        {
            HttpWebRequestBase.CommonReturnParas ret = new CommonReturnParas();
            JObject jsonArgs = new JObject();
            jsonArgs.Add("token", Global.Ywtoken);
            jsonArgs.Add("phone_no", mobile);
            jsonArgs.Add("reason", input.Reason);
            jsonArgs.Add("question_id", input.QuestionId);
            
            string postData = jsonArgs.ToString();
            string back = YwGetHttpResponse(UrlRejectProject, postData);
            if (string.IsNullOrEmpty(back))
            {
                return ret;
            }

            JObject jsonReturn = JObject.Parse(back);
            if (jsonReturn["STATUS"] != null)
            {
                int status = int.Parse(jsonReturn["STATUS"].ToString());
                if (status != 0)
                {
                    return ret;
                }
            }

            if (jsonReturn["BUSINESS_CODE"] != null)
            {
                ret.Name = jsonReturn["BUSINESS_CODE"].ToString();
            }
            if (jsonReturn["BUS_STATUS"] != null)
            {
                ret.Value = jsonReturn["BUS_STATUS"].ToString();
            }
            return ret;
        }

        /// <summary>
        /// Assigns a task within project circle input.CircleId by reusing CreateProjectArgs.
        /// ProjectName becomes task_title, ProjectDescription becomes task_desc, DateTime becomes
        /// limit_time and SubType becomes class_task. It returns one TaskReturnParas per TASK_LIST
        /// entry, or an empty list on an empty body or a non-zero STATUS. A reply without STATUS
        /// but with TASK_LIST is parsed as success.
        /// </summary>
        public async Task<List<TaskReturnParas>> OnCreateTask(CreateProjectArgs input, string mobile)
        {
            List<TaskReturnParas> returns = new List<TaskReturnParas>();
            JObject jsonArgs = new JObject();
            jsonArgs.Add("token", Global.Ywtoken);
            jsonArgs.Add("phone_no", mobile);
            jsonArgs.Add("pro_circle_id", input.CircleId);
            jsonArgs.Add("task_title", input.ProjectName);
            jsonArgs.Add("task_desc", input.ProjectDescription);
            jsonArgs.Add("limit_time", input.DateTime);
            jsonArgs.Add("class_task", input.SubType);
            // circle_members is added only for a non-empty list, unlike OnCreateProject, which
            // sends an empty array. Each receiver is sent under to_phone_no.
            if (input.ProjectMembers != null)
            {
                if (input.ProjectMembers.Any())
                {
                    JArray arrayMembers = new JArray();
                    foreach (QuestionMember item in input.ProjectMembers)
                    {
                        JObject obj = new JObject();
                        obj.Add("to_phone_no", item.Mobile);
                        arrayMembers.Add(obj);
                    }
                    jsonArgs.Add("circle_members", arrayMembers);
                }
            }
            
            string postData = jsonArgs.ToString();
            string back = YwGetHttpResponse(UrlAssignTask, postData);
            if (string.IsNullOrEmpty(back))
            {
                return returns;
            }

            JObject jsonReturn = JObject.Parse(back);
            if (jsonReturn["STATUS"] != null)
            {
                int status = int.Parse(jsonReturn["STATUS"].ToString());
                if (status != 0)
                {
                    return returns;
                }
            }

            if (jsonReturn["TASK_LIST"] != null)
            {
                string itemstr = jsonReturn["TASK_LIST"].ToString();
                JArray jArray = JArray.Parse(itemstr);
                for (int i = 0; i < jArray.Count; i++)
                {
                    ProjectCircleInfo item = new ProjectCircleInfo();
                    string sonStr = jArray[i].ToString();
                    JObject items = JObject.Parse(sonStr);
                    TaskReturnParas ret = new TaskReturnParas();
                    // This endpoint replies with lower-case keys, and JObject lookups are
                    // case-sensitive, so task_id and TASK_ID would be different keys. manager_name
                    // is stored in ManagerPhone exactly as it arrives.
                    if (items["task_id"] != null)
                    {
                        ret.TaskId = items["task_id"].ToString();
                    }
                    if (items["manager_name"] != null)
                    {
                        ret.ManagerPhone = items["manager_name"].ToString();
                    }
                    if (items["rec_phone"] != null)
                    {
                        ret.ReciverPhone = items["rec_phone"].ToString();
                    }
                    returns.Add(ret);
                }
            }
            return returns;
        }

        /// <summary>
        /// Lists the members of circleId, with type sent as circle_type and dept always sent, even
        /// when empty. Null marks failure, and an empty list marks a successful reply without
        /// MEMBER_LIST. The member's DEPT value is stored in PersonArea.
        /// </summary>
        public List<CircleMember> GetCircleMembers(string mobile, string circleId, string type,string dept)
        {
            List<CircleMember> retMembers = new List<CircleMember>();
            try
            {
                JObject jsonArgs = new JObject();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no", mobile);
                jsonArgs.Add("circle_id", circleId);
                jsonArgs.Add("circle_type",type);
                jsonArgs.Add("dept", dept);
                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlCircleMembers, postData);
                if (string.IsNullOrEmpty(back))
                {
                    Global.Log.Error("调用 GetCircleMembers 返回内容为空！");
                    return null;
                }

                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error("调用 GetCircleMembers 接口状态错误 :" + jsonReturn["DESC"].ToString());
                        return null;
                    }
                }

                if (jsonReturn["MEMBER_LIST"] != null)
                {
                    string membersStr = jsonReturn["MEMBER_LIST"].ToString();
                    JArray jArray = JArray.Parse(membersStr);
                    for (int i = 0; i < jArray.Count; i++)
                    {
                        CircleMember Member = new CircleMember();
                        string sonStr = jArray[i].ToString();
                        JObject items = JObject.Parse(sonStr);
                        if (items["MEMBER_NAME"] != null)
                        {
                            Member.Name = items["MEMBER_NAME"].ToString();
                        }
                        if (items["PHONE_NO"] != null)
                        {
                            Member.Mobile = items["PHONE_NO"].ToString();
                        }
                        if (items["DEPT"] != null)
                        {
                            Member.PersonArea = items["DEPT"].ToString();
                        }
                        retMembers.Add(Member);
                    }
                }
                return retMembers;
            }
            catch (Exception ex)
            {
                Global.Log.Error("调用 GetCircleMembers异常,原因:" + ex.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// Asks the service to add members to the circle's IM group. members is passed through as
        /// one string, and type is sent unchanged. The outcome is only logged, so callers get no
        /// signal of success or failure. A null GroupAccount throws on IndexOf inside the try and
        /// is only logged.
        /// </summary>
        public void AddCircleMembers(CircleInfo ci, string members, string type)
        {
            try
            {
                string group = ci.GroupAccount;
                if (group.IndexOf("@") >= 0)
                {
                    group = group.Substring(0,group.IndexOf("@"));
                }
                JObject jsonArgs = new JObject();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no", DaldaNex.Helper.ConfigManager.CurrentUserName);
                jsonArgs.Add("group_id", group);
                jsonArgs.Add("creator", ci.CircleCreator);
                jsonArgs.Add("member", members);
                jsonArgs.Add("type", type);
                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlAddCircleMembers, postData);
                if (string.IsNullOrEmpty(back))
                {
                    Global.Log.Error("调用 AddCircleMembers 返回内容为空！");
                    return;
                }

                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error("调用 AddCircleMembers 接口状态错误 :" + jsonReturn["DESC"].ToString());
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("调用 AddCircleMembers异常,原因:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Mirror of AddCircleMembers against the remove endpoint. It uses the same group id
        /// trimming, the same creator, member and type fields, and the same log-only failure
        /// reporting.
        /// </summary>
        public void RemoveCircleMembers(CircleInfo ci, string members, string type)
        {
            try
            {
                string group = ci.GroupAccount;
                if (group.IndexOf("@") >= 0)
                {
                    group = group.Substring(0,group.IndexOf("@"));
                }
                JObject jsonArgs = new JObject();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no",DaldaNex.Helper.ConfigManager.CurrentUserName);
                jsonArgs.Add("group_id", group);
                jsonArgs.Add("creator", ci.CircleCreator);
                jsonArgs.Add("member", members);
                jsonArgs.Add("type", type);
                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlRemoveCircleMembers, postData);
                if (string.IsNullOrEmpty(back))
                {
                    Global.Log.Error("调用 RemoveCircleMembers 返回内容为空！");
                    return;
                }

                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error("调用 RemoveCircleMembers 接口状态错误 :" + jsonReturn["DESC"].ToString());
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("调用 RemoveCircleMembers异常,原因:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Submits the listed phone numbers as invitations to project circle ci.CircleId for
        /// approval. Each number becomes its own object, so p1 and p2 go out as
        /// [{"invitee_phone":"p1"},{"invitee_phone":"p2"}]. On a non-zero STATUS the service's DESC
        /// is shown to the user in a MyMessageBox before being logged. An empty body or an
        /// exception is only logged.
        /// </summary>
        public void InviteCircleMembersAudit(ProjectCircleInfo ci, List<string> circleMembrs)
        {
            try
            {
                string group = ci.GroupAccount;
                if (group.IndexOf("@") >= 0)
                {
                    group = group.Substring(0,group.IndexOf("@"));
                }
                JObject jsonArgs = new JObject();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no",DaldaNex.Helper.ConfigManager.CurrentUserName);
                jsonArgs.Add("pro_circle_id", ci.CircleId);
                JArray jmemsArr = new JArray();
                foreach (var item in circleMembrs)
                {
                    JObject jsonItem = new JObject();
                    jsonItem.Add("invitee_phone",item.ToString());
                    jmemsArr.Add(jsonItem);
                }
                jsonArgs.Add("circle_members", jmemsArr);

                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlInviteCircleMembersAudit, postData);
                if (string.IsNullOrEmpty(back))
                {
                    Global.Log.Error("调用 InviteCircleMembersAudit 返回内容为空！");
                    return;
                }

                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    if (status != "0")
                    {
                        MyMessageBox.Show(jsonReturn["DESC"].ToString(), "", "");
                        Global.Log.Error("调用 InviteCircleMembersAudit 接口状态错误 :" + jsonReturn["DESC"].ToString());
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("调用 InviteCircleMembersAudit异常,原因:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Loads the user's project circles in one request for page 1 with up to 10000 rows; no
        /// further pages are fetched. Parsing goes through the JsonParser helpers rather than the
        /// JObject indexer. The result is null on an empty body, a STATUS other than "0" or an
        /// exception, and otherwise one ProjectCircleInfo per PROJECT_LIST entry.
        /// </summary>
        public List<ProjectCircleInfo> GetProjectCircles(string phone)
        {
            List<ProjectCircleInfo> items = new List<ProjectCircleInfo>();
            // Prefixes every log line with this method's name, found by reflection, so the message
            // follows a rename.
            string msg = "调用方法[" + MethodBase.GetCurrentMethod().Name + "]";
            try
            {
                JObject args = new JObject();
                args.Add("token", Global.Ywtoken);
                args.Add("phone_no", phone);
                args.Add("page_no", "1");
                args.Add("row_no", "10000");
                string postData = args.ToString();
                string outString = YwGetHttpResponse(UrlGetProjectCircles, postData);
                if (string.IsNullOrEmpty(outString))
                {
                    Global.Log.Error(msg + "返回内容为空！");
                    return null;
                }

                JObject jsonObj = JsonParser.String2Object(outString);
                // Unlike the indexer-based methods, this check is not skipped when STATUS is
                // absent: only a value of exactly "0" lets parsing continue.
                string status = JsonParser.Object2Value(jsonObj, "STATUS");
                if (status != "0")
                {
                    Global.Log.Error(msg + "接口状态错误！");
                    return null;
                }

                JArray array = JsonParser.Object2Array(jsonObj, "PROJECT_LIST");
                for (int i = 0; i < array.Count; i++)
                {
                    ProjectCircleInfo item = new ProjectCircleInfo();
                    string itemStr = array[i].ToString();
                    JObject jsonItem = JsonParser.String2Object(itemStr);

                    item.CircleId = JsonParser.Object2Value(jsonItem, "CIRCLE_ID");
                    item.CircleLogo = JsonParser.Object2Value(jsonItem, "CIRCLE_LOGO");
                    var account = JsonParser.Object2Value(jsonItem, "IM_GROUP_ID");
                    item.GroupAccount = string.IsNullOrEmpty(account) ? "" : account + Global.ChatRoomDomain;
                    item.CircleName = JsonParser.Object2Value(jsonItem, "CIRCLE_NAME");
                    item.CircleDesc = JsonParser.Object2Value(jsonItem, "CIRCLE_DESC");
                    item.CircleNum = JsonParser.Object2Value(jsonItem, "MEM_NUMBE");

                    item.BusinessCreator = JsonParser.Object2Value(jsonItem, "SJ_CREATEPHONE");
                    item.BusinessCreatorDept = JsonParser.Object2Value(jsonItem, "DEPT");
                    // The project manager's phone also stands in for circle manager and creator.
                    // IsCreator is "1" when that phone equals the logged-in user, so PRO_PHONE p1
                    // with current user p1 gives "1", and with current user p2 gives "0".
                    item.ProjectManager = JsonParser.Object2Value(jsonItem, "PRO_PHONE");
                    item.CircleManager = item.ProjectManager;
                    item.CircleCreator = item.ProjectManager;
                    item.IsCreator = item.CircleManager == DaldaNex.Helper.ConfigManager.CurrentUserName ? "1" : "0";
                    // CustomerManager and BusinessCreator are both filled from the same
                    // SJ_CREATEPHONE value.
                    item.CustomerManager = JsonParser.Object2Value(jsonItem, "SJ_CREATEPHONE");
                    item.QuestionId = JsonParser.Object2Value(jsonItem, "QUESTION_ID");
                    item.BusinessNo = JsonParser.Object2Value(jsonItem, "BUSINESS_NO");
                    item.Name_Business_No = JsonParser.Object2Value(jsonItem, "NAME_BUSINESS_NO");
                    item.Create_Date = JsonParser.Object2Value(jsonItem, "CREATE_DATE");
                    item.Create_Time = JsonParser.Object2Value(jsonItem, "CREATE_TIME");
                    item.Bus_Desc = JsonParser.Object2Value(jsonItem, "BUS_DESC");
                    item.Bus_Status = JsonParser.Object2Value(jsonItem, "BUS_STATUS");
                    item.ProjectScore = JsonParser.Object2Value(jsonItem, "PROJECT_SCORE");
                    // The names cross over: PROJECT_TYPE fills BusinessType, while PC_TYPE fills
                    // ProjectType.
                    item.BusinessType = JsonParser.Object2Value(jsonItem, "PROJECT_TYPE");
                    item.ProjectType = JsonParser.Object2Value(jsonItem, "PC_TYPE");
                    item.ProjectLifeCircle = JsonParser.Object2Value(jsonItem, "PRO_LIFECIRCLE");
                    item.ProjectContactNo = JsonParser.Object2Value(jsonItem, "PACT_CODE");

                    // The display title adds the business number in full-width brackets when there
                    // is one. Name Alpha with number B17 gives Alpha【B17】, and an empty number
                    // leaves just Alpha.
                    item.CircleTitle = item.CircleName;
                    if (!string.IsNullOrEmpty(item.BusinessNo))
                    {
                        item.CircleTitle += "【" + item.BusinessNo + "】";
                    }
                    // Attachments are appended to the Attachments list on the new record rather
                    // than assigned as a new list, so the record's own list receives them.
                    JArray attachements = JsonParser.Object2Array(jsonItem, "ATTACHMENT");
                    for (int j = 0; j < attachements.Count; j++)
                    {
                        AttachmentData attach = new AttachmentData();
                        string attachStr = attachements[j].ToString();
                        JObject jsonAttach = JsonParser.String2Object(attachStr);
                        attach.Id = JsonParser.Object2Value(jsonAttach, "ATTACHMENT_ID");
                        attach.Type = JsonParser.Object2Value(jsonAttach, "ATTACHMENT_TYPE");
                        attach.Url = JsonParser.Object2Value(jsonAttach, "ATTACHMENT_URL");
                        item.Attachments.Add(attach);
                    }
                    items.Add(item);
                }
                return items;
            }
            catch (Exception ex)
            {
                Global.Log.Error(msg + "异常:" + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Uses the same request and per-entry mapping as GetProjectCircles, posted to the
        /// review-list endpoint, and also stores each entry's REVIEW_STATUS in CheckedStatus. A
        /// change to the shared mapping has to be made in both methods to keep the two lists
        /// consistent.
        /// </summary>
        public List<ProjectCircleInfo> GetMyCheckedProjects(string phone)
        {
            List<ProjectCircleInfo> items = new List<ProjectCircleInfo>();
            string msg = "调用方法[" + MethodBase.GetCurrentMethod().Name + "]";
            try
            {
                JObject args = new JObject();
                args.Add("token", Global.Ywtoken);
                args.Add("phone_no", phone);
                args.Add("page_no", "1");
                args.Add("row_no", "10000");
                string postData = args.ToString();
                string outString = YwGetHttpResponse(UrlGetMyCheckedProjects, postData);
                if (string.IsNullOrEmpty(outString))
                {
                    Global.Log.Error(msg + "返回内容为空！");
                    return null;
                }

                JObject jsonObj = JsonParser.String2Object(outString);
                string status = JsonParser.Object2Value(jsonObj, "STATUS");
                if (status != "0")
                {
                    Global.Log.Error(msg + "接口状态错误！");
                    return null;
                }

                JArray array = JsonParser.Object2Array(jsonObj, "PROJECT_LIST");
                for (int i = 0; i < array.Count; i++)
                {
                    ProjectCircleInfo item = new ProjectCircleInfo();
                    string itemStr = array[i].ToString();
                    JObject jsonItem = JsonParser.String2Object(itemStr);

                    item.CircleId = JsonParser.Object2Value(jsonItem, "CIRCLE_ID");
                    item.CircleLogo = JsonParser.Object2Value(jsonItem, "CIRCLE_LOGO");
                    var account = JsonParser.Object2Value(jsonItem, "IM_GROUP_ID");
                    item.GroupAccount = string.IsNullOrEmpty(account) ? "" : account + Global.ChatRoomDomain;
                    item.CircleName = JsonParser.Object2Value(jsonItem, "CIRCLE_NAME");
                    item.CircleDesc = JsonParser.Object2Value(jsonItem, "CIRCLE_DESC");
                    item.CircleNum = JsonParser.Object2Value(jsonItem, "MEM_NUMBE");

                    item.BusinessCreator = JsonParser.Object2Value(jsonItem, "SJ_CREATEPHONE");
                    item.BusinessCreatorDept = JsonParser.Object2Value(jsonItem, "DEPT");
                    item.ProjectManager = JsonParser.Object2Value(jsonItem, "PRO_PHONE");
                    item.CircleManager = item.ProjectManager;
                    item.CircleCreator = item.ProjectManager;
                    item.IsCreator = item.CircleManager == DaldaNex.Helper.ConfigManager.CurrentUserName ? "1" : "0";
                    item.CustomerManager = JsonParser.Object2Value(jsonItem, "SJ_CREATEPHONE");
                    item.QuestionId = JsonParser.Object2Value(jsonItem, "QUESTION_ID");
                    item.BusinessNo = JsonParser.Object2Value(jsonItem, "BUSINESS_NO");
                    item.Name_Business_No = JsonParser.Object2Value(jsonItem, "NAME_BUSINESS_NO");
                    item.Create_Date = JsonParser.Object2Value(jsonItem, "CREATE_DATE");
                    item.Create_Time = JsonParser.Object2Value(jsonItem, "CREATE_TIME");
                    item.Bus_Desc = JsonParser.Object2Value(jsonItem, "BUS_DESC");
                    item.Bus_Status = JsonParser.Object2Value(jsonItem, "BUS_STATUS");
                    item.ProjectScore = JsonParser.Object2Value(jsonItem, "PROJECT_SCORE");
                    item.BusinessType = JsonParser.Object2Value(jsonItem, "PROJECT_TYPE");
                    item.ProjectType = JsonParser.Object2Value(jsonItem, "PC_TYPE");
                    item.ProjectLifeCircle = JsonParser.Object2Value(jsonItem, "PRO_LIFECIRCLE");
                    item.ProjectContactNo = JsonParser.Object2Value(jsonItem, "PACT_CODE");

                    item.CircleTitle = item.CircleName;
                    if (!string.IsNullOrEmpty(item.BusinessNo))
                    {
                        item.CircleTitle += "【" + item.BusinessNo + "】";
                    }
                    JArray attachements = JsonParser.Object2Array(jsonItem, "ATTACHMENT");
                    for (int j = 0; j < attachements.Count; j++)
                    {
                        AttachmentData attach = new AttachmentData();
                        string attachStr = attachements[j].ToString();
                        JObject jsonAttach = JsonParser.String2Object(attachStr);
                        attach.Id = JsonParser.Object2Value(jsonAttach, "ATTACHMENT_ID");
                        attach.Type = JsonParser.Object2Value(jsonAttach, "ATTACHMENT_TYPE");
                        attach.Url = JsonParser.Object2Value(jsonAttach, "ATTACHMENT_URL");
                        item.Attachments.Add(attach);
                    }
                    // The one field this method reads beyond the GetProjectCircles mapping.
                    item.CheckedStatus = JsonParser.Object2Value(jsonItem, "REVIEW_STATUS");
                    items.Add(item);
                }
                return items;
            }
            catch (Exception ex)
            {
                Global.Log.Error(msg + "异常:" + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Loads the tasks of one project circle, sending isAll as type with a default of "A".
        /// Besides returning the records, it writes IsAllTaskCompleted onto the projectcircle
        /// argument when IS_FINISH is present. Every record's CircleInfo points at that same
        /// object. Null marks failure, and an empty list marks a successful reply without TASKLIST.
        /// </summary>
        public List<ProjectCircleRecord> GetProjectCircleTasks(string mobile, ProjectCircleInfo projectcircle, string pageno, string pagecount,string isAll="A")
        {
            List<ProjectCircleRecord> retRecords = new List<ProjectCircleRecord>();
            try
            {
                JObject jsonArgs = new JObject();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no", mobile);
                jsonArgs.Add("circle_id",projectcircle.CircleId);
                jsonArgs.Add("type",isAll);
                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlGetProjectTasks, postData);
                if (string.IsNullOrEmpty(back))
                {
                    Global.Log.Error("调用 GetProjectCircles 返回内容为空！");
                    return null;
                }

                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error(" 方法[" + MethodBase.GetCurrentMethod().Name + "] 中调用 GetProjectCircleTasks 接口状态错误！");
                        return null;
                    }
                }
                if (jsonReturn["IS_FINISH"] != null)
                {
                    // Side effect on the caller's object: "1" sets true and any other value sets
                    // false, while an absent key leaves the previous value.
                    projectcircle.IsAllTaskCompleted = jsonReturn["IS_FINISH"].ToString().Equals("1") ? true : false;
                }

                if (jsonReturn["TASKLIST"] != null)
                {
                    string itemstr = jsonReturn["TASKLIST"].ToString();
                    JArray jArray = JArray.Parse(itemstr);
                    for (int i = 0; i < jArray.Count; i++)
                    {
                        ProjectCircleRecord item = new ProjectCircleRecord();
                        string sonStr = jArray[i].ToString();
                        JObject items = JObject.Parse(sonStr);
                        // All records share the caller's projectcircle instance, so a later change
                        // to it shows through every record.
                        item.CircleInfo = projectcircle;
                        if (items["TASK_CREATE_PHONE"] != null)
                        {
                            item.TaskCreator = items["TASK_CREATE_PHONE"].ToString();
                        }
                        if (items["CREATOR_NAME"] != null)
                        {
                            item.TaskCreatorName = items["CREATOR_NAME"].ToString();
                        }
                        if (items["TASK_ID"] != null)
                        {
                            item.TaskId = items["TASK_ID"].ToString();
                        }
                        if (items["TASK_DESC"] != null)
                        {
                            item.Description = items["TASK_DESC"].ToString();
                        }
                        if (items["CREATE_TIME"] != null)
                        {
                            item.TaskCreateTime = items["CREATE_TIME"].ToString();
                        }
                        if (items["IS_TASK_CREATOR"] != null)
                        {
                            item.IsTaskCreator = items["IS_TASK_CREATOR"].ToString();
                        }
                        if (items["LIMIT_TIME"] != null)
                        {
                            item.LimitedTime = items["LIMIT_TIME"].ToString();
                        }
                        if (items["SHOW_TIME"] != null)
                        {
                            item.DisplayTime = items["SHOW_TIME"].ToString();
                        }

                        // IS_OWNER "1" marks the task as the current user's. Any other value gives
                        // false, and an absent key leaves the default.
                        if (items["IS_OWNER"] != null)
                        {
                            item.IsMyTask = items["IS_OWNER"].ToString() == "1";
                        }

                        if (items["SJ_BUSINESS_ID"] != null)
                        {
                            item.BusinessNo = items["SJ_BUSINESS_ID"].ToString();
                        }

                        // TaskReceivers is always a fresh list, so callers can iterate it even
                        // when there are no receivers. Attachments below is replaced only when
                        // ATTACHES exists.
                        item.TaskReceivers = new List<TaskReceiver>();
                        // The key is mixed case and must match exactly, since JObject lookups are
                        // case-sensitive.
                        if (items["taskRECEIVER"] != null)
                        {
                            JArray jReceivers = JArray.Parse(items["taskRECEIVER"].ToString());
                            for (int j = 0; j < jReceivers.Count; j++)
                            {
                                TaskReceiver recv = new TaskReceiver();
                                string itemstr1 = jReceivers[j].ToString();
                                JObject items1 = JObject.Parse(itemstr1);
                                if (items1["RECEIVER_ID"] != null)
                                {
                                    recv.EmpId = items1["RECEIVER_ID"].ToString();
                                }
                                if (items1["PHONE_NO"] != null)
                                {
                                    recv.Mobile = items1["PHONE_NO"].ToString();
                                }
                                if (items1["RECEIVER_NAME"] != null)
                                {
                                    recv.Name = items1["RECEIVER_NAME"].ToString();
                                }
                                item.TaskReceivers.Add(recv);
                            }
                        }
                        if (items["REASON"] != null)
                        {
                            item.TaskBanjieReason = items["REASON"].ToString();
                        }
                        if (items["CLASS_TASK"] != null)
                        {
                            item.SubTypeId = items["CLASS_TASK"].ToString();
                        }

                        // TASK_TYPE "2" marks a system task, and any other value marks an ordinary
                        // one.
                        if (items["TASK_TYPE"] != null)
                        {
                            item.IsSystemTask = items["TASK_TYPE"].ToString().Equals("2") ? true : false;
                        }
                        if (items["LIFECIRCLE"] != null)
                        {
                            item.LifeCircleStatus = items["LIFECIRCLE"].ToString();
                        }

                        if (items["FINISH_TIME"] != null)
                        {
                            item.SystemTaskFinishTime = items["FINISH_TIME"].ToString();
                        }
                        if (items["ALLAUDITOR_NAME"] != null)
                        {
                            item.SystemTaskDealNames = items["ALLAUDITOR_NAME"].ToString();
                        }
                        // Task attachments use the lower-case attache_type and attache_address
                        // keys and carry no id, unlike the ATTACHMENT_* keys of business orders.
                        if (items["ATTACHES"] != null)
                        {
                            item.Attachments = new List<AttachmentData>();
                            JArray jAttachs = JArray.Parse(items["ATTACHES"].ToString());
                            for (int j = 0; j < jAttachs.Count; j++)
                            {
                                AttachmentData att = new AttachmentData();
                                string itemAttaStr = jAttachs[j].ToString();
                                JObject items2 = JObject.Parse(itemAttaStr);
                                if (items2["attache_type"] != null)
                                {
                                    att.Type = items2["attache_type"].ToString();
                                }
                                if (items2["attache_address"] != null)
                                {
                                    att.Url = items2["attache_address"].ToString();
                                }
                                item.Attachments.Add(att);
                            }
                        }
                        if (items["FINISH_TIME"] != null)
                        {
                            item.SystemTaskFinishTime = items["FINISH_TIME"].ToString();
                        }

                        if (items["TASK_STATUS"] != null)
                        {
                            item.TaskStatus = items["TASK_STATUS"].ToString();
                        }

                        retRecords.Add(item);
                    }
                }
                return retRecords;
            }
            catch (Exception ex)
            {
                Global.Log.Error("方法[" + MethodBase.GetCurrentMethod().Name + "] 异常,原因:" + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Hands a question from a circle to a manager with a reason, an operation type and
        /// optional files. It returns BUSINESS_CODE, BUS_STATUS and BUSINESS_NO. As in
        /// RejectProject, failure gives an unfilled CommonReturnParas. As in the other async
        /// methods here, there is no await, so the request finishes before the task is returned.
        /// </summary>
        public async Task<HttpWebRequestBase.CommonReturnParas> OnDispatheManager(DispatheManagerArgs input, string mobile)
        {
            HttpWebRequestBase.CommonReturnParas ret = new CommonReturnParas();
            JObject jsonArgs = new JObject();
            jsonArgs.Add("token", Global.Ywtoken);
            jsonArgs.Add("phone_no", mobile);
            jsonArgs.Add("circle_id", input.CircleId);
            jsonArgs.Add("question_id", input.QuestionId);
            jsonArgs.Add("manager_no", input.ManagerPhone);
            jsonArgs.Add("reason", input.Reson);
            jsonArgs.Add("oper_type", input.Type);
            // With DicFiles null, neither pic_url nor attaches is sent.
            if (input.DicFiles != null)
            {
                JArray jImgArrays = new JArray();
                JArray jFileArrays = new JArray();
                // DicFiles maps a thumbnail id to a file name, and IsImage is asked about the
                // value. An image produces a thumbnail URL from the key and an original URL from
                // the value; any other file produces one upfile URL from the value. With t1→a.png
                // and t2→doc.pdf, and IsImage accepting only the first, pic_url gets one entry and
                // attaches gets one.
                foreach (var item in input.DicFiles.Keys)
                {
                    if (DaldaNex.Helper.FilesHelper.IsImage(input.DicFiles[item].ToString()))
                    {
                        JObject img = new JObject();
                        img.Add("thumbnail", ECUrl.Invoke.UrlDownloadFileLocation + item);
                        img.Add("original", ECUrl.Invoke.UrlDownloadFileLocation +input.DicFiles[item].ToString());
                        jImgArrays.Add(img);
                    }
                    else
                    {
                        JObject jfile=new JObject();
                        jfile.Add("upfile",ECUrl.Invoke.UrlDownloadFileLocation+input.DicFiles[item].ToString());
                        jFileArrays.Add(jfile);
                    }
                }
            
                // Each array is added only when non-empty, so a request with only documents
                // carries no pic_url key at all.
                if(jImgArrays.Count>0)
                    jsonArgs.Add("pic_url", jImgArrays);
               
                if(jFileArrays.Count>0)
                jsonArgs.Add("attaches", jFileArrays);
                
            }

            string postData = jsonArgs.ToString();
            string back = YwGetHttpResponse(UrlAsignToManager, postData);
            if (string.IsNullOrEmpty(back))
            {
                return ret;
            }

            JObject jsonReturn = JObject.Parse(back);
            if (jsonReturn["STATUS"] != null)
            {
                int status = int.Parse(jsonReturn["STATUS"].ToString());
                if (status != 0)
                {
                    return ret;
                }
            }

            if (jsonReturn["BUSINESS_CODE"] != null)
            {
                ret.Name = jsonReturn["BUSINESS_CODE"].ToString();
            }
            if (jsonReturn["BUS_STATUS"] != null)
            {
                ret.Value = jsonReturn["BUS_STATUS"].ToString();
            }
            if (jsonReturn["BUSINESS_NO"] != null)
            {
                ret.ExtendPara_BusinesNo = jsonReturn["BUSINESS_NO"].ToString();
            }
            return ret;
        }

        /// <summary>
        /// Returns the trace of a business item as RequirementItemTrack records in reply order. msg
        /// holds the request JSON so that every failure path can pass URL, request and error to
        /// JsonParser.PrintParas. Null covers an empty body, a non-zero STATUS, a reply without
        /// TRACE_LIST and exceptions.
        /// </summary>
        public List<RequirementItemTrack> GetRequirementitemFlowLocus(string businessId)
        {
            string msg = "";
            JObject jsonArgs = new JObject();            
            try
            {                
                new JArray();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no", DaldaNex.Helper.ConfigManager.CurrentUserName);
                jsonArgs.Add("business_id", businessId);
                msg = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlHistoryFlowLocus, msg);
                if (string.IsNullOrEmpty(back))
                {
                    JsonParser.PrintParas(UrlHistoryFlowLocus, msg, "");
                    return null;
                }
              
                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    if (status != "0")
                    {
                        string error = "调用 QueryRequirementitemFlowLocus 接口状态错误 :" + jsonReturn["DESC"].ToString();
                        JsonParser.PrintParas(UrlHistoryFlowLocus, msg, error);                        
                        return null;
                    }
                }

                if (jsonReturn["TRACE_LIST"] != null)
                {
                    List<RequirementItemTrack> objs = new List<RequirementItemTrack>();
                    // Enumerating the TRACE_LIST token walks its children directly, so entries are
                    // read without being serialized and parsed again.
                    foreach (JToken recordItem in jsonReturn["TRACE_LIST"])
                    {
                        RequirementItemTrack track = new RequirementItemTrack();
                        if (recordItem["OPERATOR"] != null)
                        {
                            track.Operator = recordItem["OPERATOR"].ToString();
                        }
                        if (recordItem["OPR_TIME"] != null)
                        {
                            track.OperateTime = recordItem["OPR_TIME"].ToString();
                        }
                        if (recordItem["OPR_TYPE"] != null)
                        {
                            track.OperateType = recordItem["OPR_TYPE"].ToString();
                        }
                        if (recordItem["TO_NAME"] != null)
                        {
                            track.TargertName = recordItem["TO_NAME"].ToString();
                        }
                        if (recordItem["PROJECT_CIRCLE"] != null)
                        {
                            track.CircleName = recordItem["PROJECT_CIRCLE"].ToString();
                        }
                        objs.Add(track);
                    }
                    return objs;
                }
            }
            catch (Exception ex)
            {
                string error = "调用 QueryRequirementitemFlowLocus异常,原因:" + ex.Message.ToString();
                JsonParser.PrintParas(UrlHistoryFlowLocus, msg, error);                
            }
            return null;
        }

        /// <summary>
        /// 获取项目详情
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        public ProjectCircleInfo GetProjectDetailInfo(string projectId)
        {
            // Only the first element of PROJECT_DETAILS is read, because the loop returns as soon
            // as ret is filled from it. An empty array, a missing key, an empty body, a non-zero
            // STATUS or an exception all give null.
            try
            {
                JObject jsonArgs = new JObject();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no", DaldaNex.Helper.ConfigManager.CurrentUserName);
                jsonArgs.Add("circle_id", projectId);
                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlProjectDetail, postData);
                if (string.IsNullOrEmpty(back))
                {
                    return null;
                }
               
                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error("调用 GetProjectDetailInfo 接口状态错误 :" + jsonReturn["DESC"].ToString());
                        return null;
                    }
                }

                ProjectCircleInfo ret = new ProjectCircleInfo();
                if (jsonReturn["PROJECT_DETAILS"] != null)
                {
                    string itemssStr = jsonReturn["PROJECT_DETAILS"].ToString();
                    JArray jArrays = JArray.Parse(itemssStr);
                    for (int i = 0; i < jArrays.Count; i++)
                    {
                        string itemStr = jArrays[i].ToString();
                        JObject items = JObject.Parse(itemStr);

                        if (items["CIRCLE_ID"] != null)
                        {
                            ret.CircleId = items["CIRCLE_ID"].ToString();
                        }
                        if (items["CIRCLE_LOGO"] != null)
                        {
                            ret.CircleLogo = items["CIRCLE_LOGO"].ToString();
                        }
                        if (items["IM_GROUP_ID"] != null)
                        {
                            var account=items["IM_GROUP_ID"].ToString();
                            ret.GroupAccount = string.IsNullOrEmpty(account) ? "" : account + Global.ChatRoomDomain;
                        }

                        if (items["CIRCLE_NAME"] != null)
                        {
                            ret.CircleName = items["CIRCLE_NAME"].ToString();
                        }

                        if (items["CIRCLE_DESC"] != null)
                        {
                            ret.CircleDesc = items["CIRCLE_DESC"].ToString();
                        }

                        // Member count comes from STAFF_NUM here but from MEM_NUMBE in the list
                        // calls.
                        if (items["STAFF_NUM"] != null)
                        {
                            ret.CircleNum = items["STAFF_NUM"].ToString();
                        }

                        if (items["SJ_CREATEPHONE"] != null)
                        {
                            ret.BusinessCreator = items["SJ_CREATEPHONE"].ToString();
                        }

                        if (items["DEPT"] != null)
                        {
                            ret.BusinessCreatorDept = items["DEPT"].ToString();
                        }

                        // Project manager, circle manager, creator and IsCreator are set together
                        // only when PROJECT_CREATE_PHONE is present; otherwise all four keep their
                        // defaults.
                        if (items["PROJECT_CREATE_PHONE"] != null)
                        {
                            ret.ProjectManager = items["PROJECT_CREATE_PHONE"].ToString();
                            ret.CircleManager = ret.ProjectManager;
                            ret.CircleCreator = ret.ProjectManager;
                            ret.IsCreator = ret.CircleManager == DaldaNex.Helper.ConfigManager.CurrentUserName ? "1" : "0";
                        }

                        if (items["QUESTION_ID"] != null)
                        {
                            ret.QuestionId = items["QUESTION_ID"].ToString();
                        }
                        if (items["BUSINESS_ID"] != null)
                        {
                            ret.BusinessNo = items["BUSINESS_ID"].ToString();
                        }
                        if (items["NAME_BUSINESS_NO"] != null)
                        {
                            ret.Name_Business_No = items["NAME_BUSINESS_NO"].ToString();
                        }

                        if (items["CREATE_DATE"] != null)
                        {
                            ret.Create_Date = items["CREATE_DATE"].ToString();
                        }
                        if (items["CREATE_TIME"] != null)
                        {
                            ret.Create_Time = items["CREATE_TIME"].ToString();
                        }
                        if (items["BUS_DESC"] != null)
                        {
                            ret.Bus_Desc = items["BUS_DESC"].ToString();
                        }

                        // Bus_Status comes from PROJECT_STATUS here, not from BUS_STATUS as in the
                        // list calls.
                        if (items["PROJECT_STATUS"] != null)
                        {
                            ret.Bus_Status = items["PROJECT_STATUS"].ToString();
                        }
                        if (items["PROJECT_SCORE"] != null)
                        {
                            ret.ProjectScore = items["PROJECT_SCORE"].ToString();
                        }
                        if (items["PACT_CODE"] != null)
                        {
                            ret.ProjectContactNo = items["PACT_CODE"].ToString();
                        }
                        if (items["PC_TYPE"] != null)
                        {
                            ret.ProjectType = items["PC_TYPE"].ToString();
                        }
                        return ret;
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("调用 GetProjectDetailInfo异常,原因:" + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Stores a contract number, sent as pact_code, against a project and reports the outcome
        /// in CommonArgs. IsTure is false with a Desc on an empty body, a non-zero STATUS or an
        /// exception. When STATUS is present, Desc takes the service's DESC text. A reply without
        /// STATUS leaves IsTure and Desc as the new CommonArgs had them.
        /// </summary>
        public CommonArgs SaveProjectContactNo(string projectId, string contactNo)
        {
            CommonArgs ret = new CommonArgs();
            try
            {
                JObject jsonArgs = new JObject();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no", DaldaNex.Helper.ConfigManager.CurrentUserName);
                jsonArgs.Add("project_id", projectId);
                jsonArgs.Add("pact_code", contactNo);
                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlSaveProjectContactNo, postData);
                if (string.IsNullOrEmpty(back))
                {
                    ret.IsTure = false;
                    ret.Desc = "后台接口返回空，请联系系统管理员";
                    return ret;
                }

                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    // IsTure is set true and Desc copied first, then IsTure is flipped to false
                    // for a non-zero STATUS, so both outcomes carry the service's message.
                    ret.IsTure = true;
                    ret.Desc = jsonReturn["DESC"].ToString();
                    if (status != "0")
                    {
                        ret.IsTure = false;
                        Global.Log.Error("调用 SaveProjectContactNo 接口状态错误 :" + jsonReturn["DESC"].ToString());
                        return ret;
                    }
                }             
            }
            catch (Exception ex)
            {
                ret.IsTure = false;
                ret.Desc="调用 SaveProjectContactNo异常,原因:" + ex.Message.ToString();
                Global.Log.Error("调用 SaveProjectContactNo异常,原因:" + ex.Message.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Fetches details for one task id as a list of ProjectCircleRecord, one per TASKDETAILS
        /// child. Each record gets an empty ProjectCircleInfo, so CircleInfo is never null, and
        /// only deadline, status, description and creator name are filled in. Null means an empty
        /// body, a non-zero STATUS, a missing TASKDETAILS or an exception.
        /// </summary>
        public List<ProjectCircleRecord> GetTaskDetailInfo(string taskId)
        {
            try
            {
                JObject jsonArgs = new JObject();
                new JArray();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no", DaldaNex.Helper.ConfigManager.CurrentUserName);
                jsonArgs.Add("task_id", taskId);
                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlTaskDetail, postData);
                if (string.IsNullOrEmpty(back))
                {
                    return null;
                }
         
                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error("调用 GetTaskDetailInfo 接口状态错误 :" + jsonReturn["DESC"].ToString());
                        return null;
                    }
                }

                if (jsonReturn["TASKDETAILS"] != null)
                {
                    List<ProjectCircleRecord> outs = new List<ProjectCircleRecord>();
                    foreach (JToken jitem in jsonReturn["TASKDETAILS"])
                    {
                        ProjectCircleRecord task = new ProjectCircleRecord();
                        task.CircleInfo = new ProjectCircleInfo();
                        if (jitem["LIMIT_TIME"] != null)
                        {
                            task.LimitedTime= jitem["LIMIT_TIME"].ToString();
                        }
                        if (jitem["TASK_STATUS"] != null)
                        {
                            task.TaskStatus = jitem["TASK_STATUS"].ToString();
                        }
                        if (jitem["TASK_DESC"] != null)
                        {
                            task.Description = jitem["TASK_DESC"].ToString();
                        }
                        if (jitem["CREATOR_NAME"] != null)
                        {
                            task.TaskCreatorName = jitem["CREATOR_NAME"].ToString();
                        }

                        outs.Add(task);
                    }
                    return outs;
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("调用 GetTaskDetailInfo异常,原因:" + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Posts one task operation and reports success as a bool. The task id comes from
        /// task.TaskId and the project from task.CircleInfo.CircleId, so a record with null
        /// CircleInfo throws inside the try and returns false. CheckEvaluateLevel is sent as
        /// com_level for every operation type. The result is also true when the reply has no
        /// STATUS.
        /// </summary>
        public bool OperateTask(ProjectCircleRecord task, string type, string reason)
        {
            try
            {
                JObject jsonArgs = new JObject();
                new JArray();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no", DaldaNex.Helper.ConfigManager.CurrentUserName);
                jsonArgs.Add("task_id", task.TaskId);
                jsonArgs.Add("pro_circle_id", task.CircleInfo.CircleId);
                jsonArgs.Add("com_level",task.CheckEvaluateLevel);
                jsonArgs.Add("oper_type", type);
                jsonArgs.Add("reason", reason);
                
                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlOperateTask, postData);
                if (string.IsNullOrEmpty(back))
                {
                    Global.Log.Error("调用 OperateTask 返回内容为空");
                    return false;
                }
                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error("调用 OperateTask 接口状态错误 :" + jsonReturn["DESC"].ToString());
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("调用 OperateTask异常,原因:" + ex.Message.ToString());
                return false;
            }
            return true;
    }

        /// <summary>
        /// Asks whether a project may be closed, returning true only for STATUS "0" with IS_PUNISH
        /// "1". With STATUS "0", IS_PUNISH "0" and a PUNISH_DESC present, ErrorMessage takes that
        /// text and the result is false. Any other reply that has STATUS sets a generic
        /// ErrorMessage and logs DESC. A reply without STATUS returns false and leaves ErrorMessage
        /// as it was.
        /// </summary>
        public bool CheckProjectFinished(string circleId)
        {
            try
            {
                JObject jsonArgs = new JObject();
                new JArray();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no", DaldaNex.Helper.ConfigManager.CurrentUserName);
                jsonArgs.Add("circle_id", circleId);
                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlCheckProjectFinished, postData);
                if (string.IsNullOrEmpty(back))
                {
                    ErrorMessage = "调用 CheckProjectFinished 返回内容为空";
                    Global.Log.Error("调用 CheckProjectFinished 返回内容为空");
                    return false;
                }

                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    // IS_PUNISH is examined only when STATUS is "0". A STATUS "0" reply lacking
                    // IS_PUNISH, or lacking PUNISH_DESC when IS_PUNISH is not "1", drops to the
                    // generic error below.
                    if (status == "0" && jsonReturn["IS_PUNISH"] != null)
                    {
                        if(jsonReturn["IS_PUNISH"].ToString()=="1")
                            return true;
                        if(jsonReturn["PUNISH_DESC"]!=null)
                        {
                            ErrorMessage = jsonReturn["PUNISH_DESC"].ToString();
                            return false;
                        }
                    }
                        ErrorMessage = "调用 CheckProjectFinished 接口状态错误";
                    Global.Log.Error("调用 CheckProjectFinished 接口状态错误 :" + jsonReturn["DESC"].ToString());
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = "调用 CheckProjectFinished 异常";
                Global.Log.Error("调用 CheckProjectFinished异常,原因:" + ex.Message.ToString());
            }
            return false;
        }

        /// <summary>
        /// Sends a close request or a close evaluation and returns a code. It returns 0 for STATUS
        /// "0", 1 for any other STATUS with ErrorMessage set from DESC, -1 for an empty body, and
        /// -2 for a reply without STATUS or an exception. The wrappers below treat only 0 as
        /// success. EvaluateList is read for its Count, so a null list throws and yields -2.
        /// </summary>
        public int ApplyProjectFinished(FinishedProjectArgs args)
        {
            try
            {
                JObject jsonArgs = new JObject();
                new JArray();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no", DaldaNex.Helper.ConfigManager.CurrentUserName);
                jsonArgs.Add("business_id", args.BusinessNo);
                jsonArgs.Add("question_id", args.QuestionId);
                jsonArgs.Add("pro_circle_id", args.ProjectCircleId);
                jsonArgs.Add("oper_type", args.OperateType);
                jsonArgs.Add("com_level", args.Satisfication);                
                jsonArgs.Add("comment", args.Comment);
                jsonArgs.Add("is_success", args.IsSuccessed);
                jsonArgs.Add("reason", args.Reason);
                // Each evaluation is sent as an object with phone, score and estimate_elever,
                // taken from the TaskEvaluate in list order.
                if (args.EvaluateList.Count > 0)
                {
                    JArray items = new JArray();
                    JArray person= new JArray();
                    foreach (TaskEvaluate item in args.EvaluateList)
                    {
                        JObject entry = new JObject();
                        entry.Add("phone",item.Mobile);
                        entry.Add("score",item.Score);
                        entry.Add("estimate_elever",item.EvaluateLevel);
                        person.Add(entry);
                    }
                    if(person.Count>0) //人员参与评论不为空再带过去
                        jsonArgs.Add("task_list",person);
                }
            
                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlProjectFinished, postData);
                if (string.IsNullOrEmpty(back))
                {
                    Global.Log.Error("调用 ApplyProjectFinished 返回内容为空");
                    return -1;
                }
                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    // Only this branch writes ErrorMessage; the -1 and -2 paths leave it holding
                    // whatever an earlier call set.
                    if (status != "0")
                    {
                        ErrorMessage = jsonReturn["DESC"].ToString();
                        Global.Log.Error("调用 ApplyProjectFinished 接口状态错误 :" + ErrorMessage);
                        return 1;
                    }
                    else
                        return 0;
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("调用 ApplyProjectFinished异常,原因:" + ex.Message.ToString());
               
            }
            return -2;
        }

        /// <summary>
        /// Reads score, business id and question id for a circle. PROJECT is walked token by token,
        /// and only JProperty children are matched by name, which is what enumerating a JSON object
        /// yields. If PROJECT held an array, its children would be objects, the cast would give
        /// null and all three fields would stay unset. Null marks an empty body, a non-zero STATUS
        /// or an exception.
        /// </summary>
        public ProjectCircleInfo GetProjectScore(string mobile, string circleid)
        {
            ProjectCircleInfo item = new ProjectCircleInfo();
            try
            {
                JObject jsonArgs = new JObject();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no", mobile);
                jsonArgs.Add("circle_id", circleid);
                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlGetProjectScore, postData);
                if (string.IsNullOrEmpty(back))
                {
                    Global.Log.Error("调用 GetProjectScore 返回内容为空！");
                    return null;
                }
                
                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error(" 方法[" + MethodBase.GetCurrentMethod().Name + "] 中调用 GetProjectCircleTasks 接口状态错误！");
                        return null;
                    }
                }

                if (jsonReturn["PROJECT"] != null)
                {
                    foreach (JToken jitem in jsonReturn["PROJECT"])
                    {
                        JProperty p = jitem as JProperty;
                        if (p != null)
                        {
                            if (p.Name == "PROJECT_SCORE")
                            {
                                item.ProjectScore = p.Value.ToString();
                            }
                            if (p.Name == "BUSINESS_ID")
                            {
                                item.BusinessNo = p.Value.ToString();
                            }
                            if (p.Name == "QUESTION_ID")
                            {
                                item.QuestionId = p.Value.ToString();
                            }

                        }       
                    }
                }
                return item;
            }
            catch (Exception ex)
            {
                Global.Log.Error("方法[" + MethodBase.GetCurrentMethod().Name + "] 异常,原因:" + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Loads one page of monthly feedback for a project circle and month. Three top-level flags
        /// become booleans that are true only for the string "1": whether the user has given
        /// feedback, may grade, and is the account manager. Each FEEDBACKLIST entry is appended to
        /// ret.Items, with IS_USER and COM_STATUS converted the same way. Null on an empty body, a
        /// non-zero STATUS or an exception.
        /// </summary>
        public MonthFeedback GetMonthFeedbackList(string circleId,string month,string pageno,string pagecount)
        {
            MonthFeedback ret = new MonthFeedback();
            try
            {
                JObject jsonArgs = new JObject();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no", DaldaNex.Helper.ConfigManager.CurrentUserName);
                jsonArgs.Add("pro_circle_id", circleId);
                jsonArgs.Add("month", month);
                jsonArgs.Add("page_no", pageno);
                jsonArgs.Add("row_no", pagecount);
                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlGetMonthFeedbackList, postData);
                if (string.IsNullOrEmpty(back))
                {
                    Global.Log.Error(" 调用[" + MethodBase.GetCurrentMethod().Name + "] 接口返回内容为空！");
                    return null;
                }
            
                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error(" 调用[" + MethodBase.GetCurrentMethod().Name + "] 接口状态错误！");
                        return null;
                    }
                }

                // Keys are matched exactly as the service spells them, and JObject lookups are
                // case-sensitive.
                if (jsonReturn["IS_FEEDBAKC"] != null)
                {
                    ret.IsFeedback = jsonReturn["IS_FEEDBAKC"].ToString().Equals("1") ? true : false;
                }

                if (jsonReturn["SCORE_PERMISSI"] != null)
                {
                    ret.CanGrade = jsonReturn["SCORE_PERMISSI"].ToString().Equals("1") ? true : false;
                }

                if (jsonReturn["IS_CUSMANAGER"] != null)
                {
                    ret.IsAccountManager = jsonReturn["IS_CUSMANAGER"].ToString().Equals("1") ? true : false;
                }

                if (jsonReturn["FEEDBACKLIST"] != null)
                {
                    string itemsStr = jsonReturn["FEEDBACKLIST"].ToString();
                    JArray jArrays = JArray.Parse(itemsStr);
                    for (int i = 0; i < jArrays.Count; i++)
                    {
                        MonthFeedbackItem item = new MonthFeedbackItem();
                        string itemStr = jArrays[i].ToString();
                        JObject items = JObject.Parse(itemStr);
                        if (items["FEEDBACK_ID"] != null)
                        {
                            item.FeedbackID = items["FEEDBACK_ID"].ToString();
                        }
                        if (items["NAME"] != null)
                        {
                            item.StaffName = items["NAME"].ToString();
                        }
                        if (items["PHONE_NO"] != null)
                        {
                            item.StaffMobile = items["PHONE_NO"].ToString();
                        }
                        if (items["DEPT"] != null)
                        {
                            item.Department = items["DEPT"].ToString();
                        }
                        if (items["GRADE"] != null)
                        {
                            item.Score = items["GRADE"].ToString();
                        }
                        if (items["FEEDBACK_INFO"] != null)
                        {
                            item.Content = items["FEEDBACK_INFO"].ToString();
                        }
                        if (items["CREATE_TIME"] != null)
                        {
                            item.CreateTime = items["CREATE_TIME"].ToString();
                        }

                        if (items["IS_USER"] != null)
                        {
                            item.IsOwner = items["IS_USER"].ToString()=="1" ? true : false;
                        }

                        if (items["COM_STATUS"] != null)
                        {
                            item.IsGrade = items["COM_STATUS"].ToString() == "1" ? true : false;
                        }
                        ret.Items.Add(item);
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                Global.Log.Error("方法[" + MethodBase.GetCurrentMethod().Name + "] 异常,原因:" + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Submits the user's feedback text for a circle, adding feedback_id only when one is
        /// given. On success the returned MonthFeedback is a new, unfilled object, and on failure
        /// it is null, so callers can only test for null. A reply without STATUS counts as success.
        /// </summary>
        public MonthFeedback CommitMonthFeedback(string circleId, string feedbackContent, string feedbacId)
        {
            MonthFeedback ret = new MonthFeedback();
            try
            {
                JObject jsonArgs = new JObject();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no", DaldaNex.Helper.ConfigManager.CurrentUserName);
                jsonArgs.Add("pro_circle_id", circleId);
                jsonArgs.Add("context", feedbackContent);
                if (!string.IsNullOrEmpty(feedbacId))
                {
                    jsonArgs.Add("feedback_id", feedbacId);
                }
                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlCommitMonthFeedback, postData);
                if (string.IsNullOrEmpty(back))
                {
                    Global.Log.Error(" 调用[" + MethodBase.GetCurrentMethod().Name + "] 接口返回内容为空！");
                    return null;
                }

                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error(" 调用[" + MethodBase.GetCurrentMethod().Name + "] 接口状态错误！");
                        return null;
                    }
                }

            }
            catch (Exception ex)
            {
                Global.Log.Error("方法[" + MethodBase.GetCurrentMethod().Name + "] 异常,原因:" + ex.Message.ToString());
                return null;
            }
            return ret;
        }

        /// <summary>
        /// Grades one feedback entry by id with a score, adding com_context only when a reason is
        /// given. It has the same contract as CommitMonthFeedback: an unfilled object on success
        /// and null on an empty body, a non-zero STATUS or an exception.
        /// </summary>
        public MonthFeedback CommitFeedbackGrade(string circleId, string score, string feedbacId,string reason)
        {
            MonthFeedback ret = new MonthFeedback();
            try
            {
                JObject jsonArgs = new JObject();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no", DaldaNex.Helper.ConfigManager.CurrentUserName);
                jsonArgs.Add("score", score);
                jsonArgs.Add("feedback_id", feedbacId);
                if (!string.IsNullOrEmpty(reason))
                {
                    jsonArgs.Add("com_context",reason);
                }
                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlCommitFeedbackGrade, postData);
                if (string.IsNullOrEmpty(back))
                {
                    Global.Log.Error(" 调用[" + MethodBase.GetCurrentMethod().Name + "] 接口返回内容为空！");
                    return null;
                }
                
                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error(" 调用[" + MethodBase.GetCurrentMethod().Name + "] 接口状态错误！");
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("方法[" + MethodBase.GetCurrentMethod().Name + "] 异常,原因:" + ex.Message.ToString());
                return null;
            }
            return ret;
        }

        /// <summary>
        /// Lists departments for the city id currently held by Ywstaffroles.Call, sent as city.
        /// Null marks failure, and an empty list marks a successful reply without DEPT_LIST. Each
        /// entry keeps only id and name.
        /// </summary>
        public List<BusiDepartment> GetBussinessDepartments(string phone)
        {
            List<BusiDepartment> depts = new List<BusiDepartment>();
            try
            {
                var token = Global.Ywtoken;
                JObject jsonArgs = new JObject();
                jsonArgs.Add("token", token);
                jsonArgs.Add("phone_no", phone);
                jsonArgs.Add("city", Ywstaffroles.Call.CityID);

                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlGetBusinessDepat, postData);
                if (string.IsNullOrEmpty(back))
                {
                    Global.Log.Error("调用 [" + MethodBase.GetCurrentMethod().Name + "] 返回内容为空！");
                    return null;
                }
                
                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    if (status != "0")
                    {
                        Global.Log.Error(" 调用方法[" + MethodBase.GetCurrentMethod().Name + "] 接口状态错误！");
                        return null;
                    }
                }

                if (jsonReturn["DEPT_LIST"] != null)
                {
                    string itemsStr = jsonReturn["DEPT_LIST"].ToString();
                    JArray jArray = JArray.Parse(itemsStr);
                    for (int i = 0; i < jArray.Count; i++)
                    {
                        BusiDepartment request = new BusiDepartment();
                        string entryStr = jArray[i].ToString();
                        JObject entry = JObject.Parse(entryStr);
                        if (entry["DEPT_ID"] != null)
                        {
                            request.DeptId = entry["DEPT_ID"].ToString();
                        }
                        if (entry["DEPT_NAME"] != null)
                        {
                            request.DeptName = entry["DEPT_NAME"].ToString();
                        }
                        depts.Add(request);
                    }
                }
                return depts;
            }
            catch (Exception ex)
            {
                Global.Log.Error("方法[" + MethodBase.GetCurrentMethod().Name + "] 异常,原因:" + ex.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// Fetches the audit view of a contract by pact code and never returns null. Failure is
        /// reported in Status and Desc: "-1" for an empty body or an exception, and the service's
        /// own STATUS otherwise. On success the header fields are copied, and each CRMLIST order is
        /// expanded with its TRANSACTIONLIST into Transaction objects.
        /// </summary>
        public MarketAudit GetMarketAuditInfo(string pactCode)
        {
            MarketAudit ret = new MarketAudit();
            try
            {
                JObject jsonArgs = new JObject();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no", DaldaNex.Helper.ConfigManager.CurrentUserName);
                jsonArgs.Add("pact_code", pactCode);
                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlGetMarketAuditInfo, postData);
                if (string.IsNullOrEmpty(back))
                {
                    ret.Status = "-1";
                    ret.Desc = "取营销稽核信息接口方法 GetMarketAuditInfo 返回内容为空！";
                    Global.Log.Error("取营销稽核信息接口方法 GetMarketAuditInfo 返回内容为空！");
                    return ret;
                }

                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    // Status is copied before the check, so a failed reply exposes the service's
                    // own code, such as 2, rather than "-1".
                    ret.Status=status;
                    if (status != "0")
                    {
                        var msg="方法[" + MethodBase.GetCurrentMethod().Name + "] 中调用接口状态错误！";
                        ret.Desc = msg;
                        Global.Log.Error(msg);
                        return ret;
                    }
                }

                if (jsonReturn["MSS_ACCT_CODE"] != null)
                {
                    ret.MSSContactNo = jsonReturn["MSS_ACCT_CODE"].ToString();
                }
                if (jsonReturn["TRADE_SUM"] != null)
                {
                    ret.ContactTotal = jsonReturn["TRADE_SUM"].ToString();
                }
                if (jsonReturn["CUST_NAME"] != null)
                {
                    ret.CustomerName = jsonReturn["CUST_NAME"].ToString();
                }
                if (jsonReturn["CUST_CODE"] != null)
                {
                    ret.CustomerCode = jsonReturn["CUST_CODE"].ToString();
                }

                if (jsonReturn["CUSTOMER_MANAGER"] != null)
                {
                    ret.AccountManager = jsonReturn["CUSTOMER_MANAGER"].ToString();
                }

                // Each CRM order keeps its number and recovered total, and its TRANSACTIONLIST
                // entries are appended to that order's TransactionList in reply order.
                if (jsonReturn["CRMLIST"] != null)
                {
                    string crmStr = jsonReturn["CRMLIST"].ToString();
                    JArray jArray = JArray.Parse(crmStr);
                    for (int i = 0; i < jArray.Count; i++)
                    {
                        CRMOrder crmOrder = new CRMOrder();
                        string crmItemStr = jArray[i].ToString();
                        JObject item = JObject.Parse(crmItemStr);
                        if (item["ORDER_NUMBER"] != null)
                        {
                            crmOrder.CRMOrderNo = item["ORDER_NUMBER"].ToString();
                        }
                        if (item["RECOV_SUM"] != null)
                        {
                            crmOrder.RecoverTotal = item["RECOV_SUM"].ToString();
                        }

                        if (item["TRANSACTIONLIST"] != null)
                        {
                            string tStr = item["TRANSACTIONLIST"].ToString();
                            JArray jarrayT = JArray.Parse(tStr);
                            for (int j = 0; j < jarrayT.Count; j++)
                            {
                                Transaction t = new Transaction();
                                string tempStr = jarrayT[j].ToString();
                                JObject tobj = JObject.Parse(tempStr);
                                if (tobj["FEE_ITEM_NAME"] != null)
                                {
                                    t.FeeItemName = tobj["FEE_ITEM_NAME"].ToString();
                                }
                                // RECOV_DATE is copied into PeriodDate here and again into
                                // UpdateDate further down, so the two fields always match.
                                if (tobj["RECOV_DATE"] != null)
                                {
                                    t.PeriodDate = tobj["RECOV_DATE"].ToString();
                                }
                                if (tobj["RECOV_AMOUNT"] != null)
                                {
                                    t.PeriodRecover = tobj["RECOV_AMOUNT"].ToString();
                                }
                                if (tobj["OWED_STATE"] != null)
                                {
                                    t.OwedState = tobj["OWED_STATE"].ToString();
                                }
                                if (tobj["DETAIL_TRANSACTION_ID"] != null)
                                {
                                    t.WaterNumber = tobj["DETAIL_TRANSACTION_ID"].ToString();
                                }
                                if (tobj["DETAIL_BLANCE"] != null)
                                {
                                    t.ArrearBalance = tobj["DETAIL_BLANCE"].ToString();
                                }
                                // The business type code is not stored as it arrives; it is first
                                // turned into display text by
                                // UtilityHelper.GetOwedBusinessTextByType.
                                if (tobj["DETAIL_BUSSINESS_TYPE"] != null)
                                {
                                    string bsType = tobj["DETAIL_BUSSINESS_TYPE"].ToString();
                                    t.ArrearBusiness=UtilityHelper.GetOwedBusinessTextByType(bsType);
                                }
                                if (tobj["DETAIL_INIT_OWED_AMOUNT"] != null)
                                {
                                    t.FirstArrearAmount = tobj["DETAIL_INIT_OWED_AMOUNT"].ToString();
                                }
                                if (tobj["DETAIL_INIT_OWED_DATE"] != null)
                                {
                                    t.FirstArrearDate = tobj["DETAIL_INIT_OWED_DATE"].ToString();
                                }

                                if (tobj["DETAIL_REPAYMENT_PLAN_DATE"] != null)
                                {
                                    t.RepaymentPlanDate = tobj["DETAIL_REPAYMENT_PLAN_DATE"].ToString();
                                }

                                if (tobj["RECOV_DATE"] != null)
                                {
                                    t.UpdateDate = tobj["RECOV_DATE"].ToString();
                                }

                                if (tobj["DETAIL_RECOV_AMOUNT"] != null)
                                {
                                    t.RecoveredMoney = tobj["DETAIL_RECOV_AMOUNT"].ToString();
                                }

                                if (tobj["DETAIL_OWED_STATE"] != null)
                                {
                                    t.ArrearsStatus = tobj["DETAIL_OWED_STATE"].ToString();
                                }
                              
                                if (tobj["DETAIL_HXLS"] != null)
                                {
                                    t.BankTransaction = tobj["DETAIL_HXLS"].ToString();
                                }
                                
                                crmOrder.TransactionList.Add(t);
                            }
                        }
                        
                     ret.CRMOrderList.Add(crmOrder);
                    }
                 }
                return ret;
            }
            catch (Exception ex)
            {
                string back="方法[" + MethodBase.GetCurrentMethod().Name + "] 异常,原因:" + ex.Message.ToString();
                ret.Status = "-1";
                ret.Desc = back;
                Global.Log.Error(back);
                return ret;
            }
        }

        /// <summary>
        /// Fetches income confirmation for a contract, reading up to 10000 rows of page 1. It uses
        /// the same Status and Desc failure contract as GetMarketAuditInfo. On success, ContactNo
        /// echoes the pactCode argument, and each ACCOUNT_LIST entry becomes an IncomeItem with
        /// period, amount and the N value as Sno.
        /// </summary>
        public InComeConfim GetInComeConfirmInfo(string pactCode)
        {
            InComeConfim ret = new InComeConfim();
            try
            {
                JObject jsonArgs = new JObject();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no", DaldaNex.Helper.ConfigManager.CurrentUserName);
                jsonArgs.Add("pact_code", pactCode);
                jsonArgs.Add("page_no", "1");
                jsonArgs.Add("row_no", "10000");
                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlGetInComeConfirmInfo, postData);
                if (string.IsNullOrEmpty(back))
                {
                    ret.Status = "-1";
                    ret.Desc = "取收入确认信息接口方法 GetMarketAuditInfo 返回内容为空！";
                    Global.Log.Error("取收入确认信息接口方法 GetMarketAuditInfo 返回内容为空！");
                    return ret;
                }

                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    ret.Status = status;
                    if (status != "0")
                    {
                        var msg = "方法[" + MethodBase.GetCurrentMethod().Name + "] 中调用接口状态错误！";
                        ret.Desc = msg;
                        Global.Log.Error(msg);
                        return ret;
                    }
                }
                // Set from the argument rather than the reply, so it matches what the caller asked
                // for.
                ret.ContactNo = pactCode;
                if (jsonReturn["ACCOUNT_SUM"] != null)
                {
                    ret.ContactTotal = jsonReturn["ACCOUNT_SUM"].ToString();
                }
                if (jsonReturn["ACCOUNT_LIST"] != null)
                {
                    string acStr = jsonReturn["ACCOUNT_LIST"].ToString();
                    JArray jArray = JArray.Parse(acStr);
                    for (int i = 0; i < jArray.Count; i++)
                    {
                        IncomeItem item = new IncomeItem();
                        string itemStr = jArray[i].ToString();
                        JObject entry = JObject.Parse(itemStr);
                        if (entry["ACCOUNT_PERIOD"] != null)
                        {
                            item.AccountPeriod = entry["ACCOUNT_PERIOD"].ToString();
                        }
                        if (entry["MONEY"] != null)
                        {
                            item.IncomeMoney = entry["MONEY"].ToString();
                        }
                        if (entry["N"] != null)
                        {
                            item.Sno = entry["N"].ToString();
                        }
                        ret.IncomeList.Add(item);
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                string back = "方法[" + MethodBase.GetCurrentMethod().Name + "] 异常,原因:" + ex.Message.ToString();
                ret.Status = "-1";
                ret.Desc = back;
                Global.Log.Error(back);
                return ret;
            }
        }

        /// <summary>
        /// Returns task subtypes from LIST_TYPE. Like GetProjectType it has no try block, gives an
        /// empty list on an empty body or a non-zero STATUS, and lets parse errors reach the
        /// caller.
        /// </summary>
        public List<TaskSubtype> GetTaskSubtype(string mobile)
        {
            List<TaskSubtype> outs = new List<TaskSubtype>();            
            JObject jsonArgs = new JObject();
            jsonArgs.Add("token", Global.Ywtoken);
            jsonArgs.Add("phone_no", mobile);
            string postData = jsonArgs.ToString();
            string back = YwGetHttpResponse(UrlAssignTaskSubtypes, postData);
            if (string.IsNullOrEmpty(back))
            {
                Global.Log.Error("GetTaskSubtype: interface return null !");
                return outs;
            }

            JObject jsonReturn = JObject.Parse(back);
            if (jsonReturn["STATUS"] != null)
            {
                int status = int.Parse(jsonReturn["STATUS"].ToString());
                if (status != 0)
                {
                    Global.Log.Error("GetTaskSubtype: " + jsonReturn["DESC"].ToString());
                    return outs;
                }
            }

            if (jsonReturn["LIST_TYPE"] != null)
            {
                string orderStr = jsonReturn["LIST_TYPE"].ToString();
                JArray jArrayOrders = JArray.Parse(orderStr);
                for (int i = 0; i < jArrayOrders.Count; i++)
                {
                    string entryStr = jArrayOrders[i].ToString();
                    JObject entry = JObject.Parse(entryStr);
                    TaskSubtype request = new TaskSubtype();
                    if (entry["TYPE_NAME"] != null)
                    {
                        request.TypeName = entry["TYPE_NAME"].ToString();
                    }
                    if (entry["TYPE_ID"] != null)
                    {
                        request.TypeId = entry["TYPE_ID"].ToString();
                    }
                    outs.Add(request);
                }
            }
            return outs;
        }

        /// <summary>
        /// Reads the user's quote rights for a project and always returns a QuoteRightInfo. On any
        /// failure it is returned as constructed, so unset flags can mean either no right or a
        /// failed call. IS_HAVE and ISHAVEQUOTASK become booleans that are true only for "1".
        /// CheckRight is replaced only when TASKIDLIST is present.
        /// </summary>
        public QuoteRightInfo CheckWatchQuoteRight(string projectId)
        {
            QuoteRightInfo ret = new QuoteRightInfo();
            try
            {
                JObject jsonArgs = new JObject();
                jsonArgs.Add("token", Global.Ywtoken);
                jsonArgs.Add("phone_no", DaldaNex.Helper.ConfigManager.CurrentUserName);
                jsonArgs.Add("project_id", projectId);
                string postData = jsonArgs.ToString();
                string back = YwGetHttpResponse(UrlGetQuotePriceRight, postData);
                if (string.IsNullOrEmpty(back))
                {
                    Global.Log.Error("获取方案报价权限接口返回空！");
                    return ret;
                }

                JObject jsonReturn = JObject.Parse(back);
                string status = "";
                if (jsonReturn["STATUS"] != null)
                {
                    status = jsonReturn["STATUS"].ToString();
                    if (status != "0")
                    {
                        var msg = "获取方案报价权限接口状态错误: ";
                        Global.Log.Error(msg + jsonReturn["DESC"].ToString());
                        return ret;
                    }
                }

                if (jsonReturn["IS_HAVE"] != null)
                {
                    ret.CanWatch = jsonReturn["IS_HAVE"].ToString() == "1" ? true : false;
                }

                if (jsonReturn["ISHAVEQUOTASK"] != null)
                {
                    ret.HasQuoteTask= jsonReturn["ISHAVEQUOTASK"].ToString() == "1" ? true : false;
                }

                if (jsonReturn["TASKIDLIST"] != null)
                {
                    string rightStr = jsonReturn["TASKIDLIST"].ToString();
                    JArray jArray = JArray.Parse(rightStr);
                    List<QuoteCheckRight> rights = new List<QuoteCheckRight>();
                    for (int i = 0; i < jArray.Count; i++)
                    {
                        QuoteCheckRight item = new QuoteCheckRight();
                        string rigntItemStr = jArray[i].ToString();
                        JObject tobj = JObject.Parse(rigntItemStr);
                        if (tobj["TASK_ID"] != null)
                        {
                            var taskid = tobj["TASK_ID"].ToString();
                            item.TaskId = taskid;
                        }
                        if (tobj["TASK_STATUS"] != null)
                        {
                            var sta = tobj["TASK_STATUS"].ToString();
                            item.TaskStatus = sta;
                        }
                        if (tobj["OPERATOR_PHONE"] != null)
                        {
                            var mobile = tobj["OPERATOR_PHONE"].ToString();
                            item.TaskReciever = mobile;
                        }

                        // IS_LOOK and IS_EDIT give per-task rights to view the check track and to
                        // edit the check, each true only for "1".
                        if (tobj["IS_LOOK"] != null)
                        {
                            var canWatch = tobj["IS_LOOK"].ToString();
                            item.CanWatchCheckTrack = canWatch == "1";
                        }
                        if (tobj["IS_EDIT"] != null)
                        {
                           var canEdit= tobj["IS_EDIT"].ToString();
                            item.CanEditCheck = canEdit == "1";
                        }

                        rights.Add(item);
                    }
                    ret.CheckRight = rights;
                }
                return ret;
            }
            catch (Exception ex)
            {
                Global.Log.Error("获取方案报价权限接口异常: " + ex.Message.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Submits a quote check for a task, with reason sent in the remart field. There is no try
        /// block: an empty body or a non-zero STATUS gives false, a missing STATUS gives true, and
        /// malformed JSON or a non-numeric STATUS throws to the caller.
        /// </summary>
        public bool SubmitQuoteCheck(string mobile,string projType, string projId, string taskId, string reason)
        {
            JObject jsonArgs = new JObject();
            jsonArgs.Add("token", Global.Ywtoken);
            jsonArgs.Add("phone_no", mobile);
            jsonArgs.Add("project_type",projType);
            jsonArgs.Add("project_id",projId);
            jsonArgs.Add("task_id",taskId);
            jsonArgs.Add("remart", reason);
            string postData = jsonArgs.ToString();
            string back = YwGetHttpResponse(UrlSubmitQuoteCheck, postData);
            if (string.IsNullOrEmpty(back))
            {
                Global.Log.Error("SubmitQuoteCheck: interface return null !");
                return false;
            }

            JObject jsonReturn = JObject.Parse(back);
            if (jsonReturn["STATUS"] != null)
            {
                int status = int.Parse(jsonReturn["STATUS"].ToString());
                if (status != 0)
                {
                    Global.Log.Error("SubmitQuoteCheck: " + jsonReturn["DESC"].ToString());
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns whether a material application can be submitted for the project: true only when
        /// STATUS is "0" and IS_SUBMIT_APPLY is "1". A non-zero STATUS sets ErrorMessage from DESC.
        /// An empty body is only logged through PrintParas and leaves ErrorMessage as it was.
        /// </summary>
        public bool MaterailApplyCheck(string projectId)
        {
            JObject jsonArgs = new JObject();
            jsonArgs.Add("token", Global.Ywtoken);
            jsonArgs.Add("phone_no", DaldaNex.Helper.ConfigManager.CurrentUserName);
            jsonArgs.Add("circle_id",projectId);            
            string postData = jsonArgs.ToString();
            string back = YwGetHttpResponse(UrlMaterialApply, postData);
            if (string.IsNullOrEmpty(back))
            {
                JsonParser.PrintParas(UrlMaterialApply, postData, "Return content is null!");
                return false;
            }

            JObject jsonReturn = JObject.Parse(back);
            // Read through JsonParser, so only a STATUS of exactly "0" continues, rather than a
            // missing STATUS being treated as success.
            string status = JsonParser.Object2Value(jsonReturn, "STATUS");
            if (status != "0")
            {
                ErrorMessage = JsonParser.Object2Value(jsonReturn, "DESC");
                JsonParser.PrintParas(UrlMaterialApply, postData, ErrorMessage);
                return false;
            }

            var isShow = JsonParser.Object2Value(jsonReturn, "IS_SUBMIT_APPLY");
            bool ret= isShow == "1";
            return ret;
        }

        #region 任务操作：操作类型即操作后的任务状态（1 已接收，2 已完成，3 已验收，5 已驳回）
        /// <summary>
        /// The request is built from task alone: task.TaskId and task.CircleInfo.CircleId are sent
        /// with an empty reason.
        /// </summary>
        public bool AcceptTask(string taskId, ProjectCircleRecord task)
        {
            return OperateTask(task, "1", string.Empty);
        }

        /// <summary>
        /// reason 为办结回执
        /// </summary>
        public bool FinishTask(string taskId, string reason, ProjectCircleRecord task)
        {
            // reason is passed straight through as OperateTask's reason field; the accept, check
            // and reject helpers send string.Empty there instead.
            return OperateTask(task, "2", reason);
        }

        /// <summary>
        /// Whatever CheckEvaluateLevel the record holds is sent as com_level with this operation,
        /// so it is the record, not a parameter, that carries the rating.
        /// </summary>
        public bool CheckTask(string taskId, ProjectCircleRecord task)
        {
            return OperateTask(task, "3", string.Empty);
        }

        /// <summary>
        /// Only task feeds the request; the phone sent is the logged-in user, and the project id
        /// comes from task.CircleInfo.
        /// </summary>
        public bool RejectTask(string taskId, string mobile, ProjectCircleInfo project, ProjectCircleRecord task)
        {
            return OperateTask(task, "5", string.Empty);
        }
        #endregion

        /// <summary>
        /// 在项目圈中分派任务（任务类型随 SubType 发送）
        /// </summary>
        public async Task<List<TaskReturnParas>> CreateProjectAsync(CreateProjectArgs input)
        {
            // Supplies the logged-in user as the phone and awaits OnCreateTask. That method
            // finishes its request before returning, so the await completes immediately.
            return await OnCreateTask(input, DaldaNex.Helper.ConfigManager.CurrentUserName);
        }

        /// <summary>
        /// 有报价任务时分派任务，报价的任务类型在 SubType 中
        /// </summary>
        public async Task<List<TaskReturnParas>> CreateQuoteProjectAsync(CreateProjectArgs input)
        {
            // Same request and result as CreateProjectAsync; nothing is added or changed on the
            // way through.
            return await CreateProjectAsync(input);
        }

        /// <summary>
        /// 项目经理申请办结并评价成员（操作类型 3）
        /// </summary>
        public Task<ProjectRequestResult> PreEvaluateBusinessProject(ProjectCircleInfo circle, List<TaskEvaluate> telist)
        {
            // Runs the blocking ApplyProjectFinished on a thread-pool thread, sending empty
            // satisfaction and comment. IsSuccess is true only for return code 0. On code 1,
            // ErrorMessage holds the service's DESC once the task completes.
            return Task.Run(() =>
            {
                FinishedProjectArgs args = new FinishedProjectArgs();
                args.QuestionId = circle.QuestionId;
                args.BusinessNo = circle.BusinessNo;
                args.ProjectCircleId = circle.CircleId;
                args.Satisfication = "";
                args.Comment = "";
                args.OperateType = "3";
                args.EvaluateList = telist;
                return new ProjectRequestResult() { IsSuccess = ApplyProjectFinished(args) == 0 };
            });
        }

        /// <summary>
        /// 结案评价（操作类型 4）；level 为满意度
        /// </summary>
        public Task<bool> ProjectEvaluate(string questionId, string level, string comment)
        {
            // Only question id, satisfaction level, comment and operation type are set; business
            // number and circle id are left as the new FinishedProjectArgs holds them. The result
            // is true only when ApplyProjectFinished returns 0.
            return Task.Run(() =>
            {
                FinishedProjectArgs args = new FinishedProjectArgs();
                args.QuestionId = questionId;
                args.Satisfication = level;
                args.Comment = comment;
                args.OperateType = "4";
                return ApplyProjectFinished(args) == 0;
            });
        }

        /// <summary>
        /// 合同的请款审核和收入确认（项目圈接口）；失败时返回 null，原因在 ErrorMessage
        /// </summary>
        public ProjectPaymentResult GetProjectPaymentResult(string pactCode)
        {
            // Blocks on .Result until LifeCircleGetRequest completes. pactCode is percent-encoded
            // first, so A B/1 becomes A%20B%2F1. A null pactCode makes Uri.EscapeDataString throw
            // ArgumentNullException before any request is sent.
            var ret = HttpRequestHelper.Call.LifeCircleGetRequest<ProjectPaymentResult>("api/Projects/Payment?pactCode=" + Uri.EscapeDataString(pactCode)).Result;
            // A non-null result leaves ErrorMessage untouched, so it may still hold text from an
            // earlier call.
            if (ret == null)
                ErrorMessage = "调用 GetProjectPaymentResult 返回内容为空";
            return ret;
        }

        /// <summary>
        /// 当前用户在项目圈中的权限（项目圈接口）；失败时返回 null
        /// </summary>
        public async Task<QuoteRightInfo> GetCircleRightInfo()
        {
            // Unlike GetProjectPaymentResult, this awaits the request instead of blocking, and it
            // never touches ErrorMessage.
            return await HttpRequestHelper.Call.LifeCircleGetRequest<QuoteRightInfo>("api/Users/CircleRight");
        }
    }
}
