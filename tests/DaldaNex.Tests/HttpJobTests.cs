/*
 * Runs the HTTP jobs the screens use against the loopback server and checks both sides of each
 * call: the URL path and JSON fields of the POST, and how the reply is read into records or a
 * status. Each test calls Server() first. That creates the server, which points the client's host
 * and port at itself, and then remakes the shared request instances so they read those settings.
 * The server answers with whatever the reply field holds when the request arrives, so a test sets
 * reply before each call. Sent then reads the most recent recorded request.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DaldaNex.BaseClass;
using DaldaNex.DataModel;
using DaldaNex.Helper;
using DaldaNex.ViewModels;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DaldaNex.Tests
{
    /// <summary>
    /// The HTTP jobs the screens run, called the way their view models call them; each request is
    /// answered by the loopback server with the reply set in <see cref="reply"/>.
    /// </summary>
    public class HttpJobTests
    {
        /// <summary>
        /// The test user: Server() makes a resource directory for it, and Sent expects it in every
        /// body as phone_no.
        /// </summary>
        const string User = "13800000001";
        /// <summary>
        /// Read by the server's lambda on each request, not when the server is built, so changing
        /// it between two calls changes the second call's answer.
        /// </summary>
        string reply = "";

        LoopbackHttp Server()
        {
            // Runs before any request, giving each test a resource directory of its own for this
            // user.
            TestEnv.NewResourceDir(User);
            // Sent checks that every job copies this token into its body.
            Global.Ywtoken = "tk";
            // The LoopbackHttp constructor sets ConfigManager's host and port, so it must run
            // before the instances below are made.
            var http = new LoopbackHttp((path, body) => reply);
            // These request classes take their URLs when their shared instance is made.
            HttpRequestBusiness.instance = new HttpRequestBusiness();
            HttpRequestProjectCircles.instance = new HttpRequestProjectCircles();
            HttpRequestBulletins.instance = new HttpRequestBulletins();
            HttpRequestInviteAudit.instance = new HttpRequestInviteAudit();
            // Returned so each test disposes it with using, which closes the listener when the
            // test ends.
            return http;
        }

        // The last request: its path and JSON body, after checking the token and user sent.
        static (string Path, JObject Body) Sent(LoopbackHttp http)
        {
            // The calls are synchronous or awaited before Sent runs, so the last queued request is
            // the call just made.
            var r = http.Requests.Last();
            var body = JObject.Parse(r.Body);
            Assert.Equal("POST", r.Method);
            // Every job in this file is expected to carry the token and the phone number, whatever
            // its other fields.
            Assert.Equal("tk", (string)body["token"]);
            Assert.Equal(User, (string)body["phone_no"]);
            return (r.PathAndQuery, body);
        }

        [Fact]
        public async Task Question_list_sync_asks_by_status_group_and_fills_records()
        {
            // Disposing at the end of the test closes the listener.
            using var http = Server();
            reply = "{\"status\":\"0\",\"querydata\":[{\"question_id\":\"q1\",\"group_id\":\"g1\",\"question_no\":\"N1\","
                + "\"question_title\":\"No signal\",\"question_status\":\"2\",\"question_time\":\"2024-01-02 10:00:00\",\"handler_phone\":\"sid9\","
                + "\"creator_id\":\"13900000002\",\"arrive_date\":\"2024-01-02 10:05:00\",\"content\":\"Line down\",\"is_urgent\":\"Y\"}]}";

            // AskQuestionUnFinishedViewModel.RefreshItems
            var list = await Global.HttpClient.YwSyncQuestionList(ConfigManager.CurrentUserName, "0");

            var (path, body) = Sent(http);
            Assert.Equal("/throwbill/CXF/rest/askservice/queryquestion", path);
            // Status "0" is sent with qry_type 1. The second call below, with status "3", is
            // expected to send qry_type 2.
            Assert.Equal("1", (string)body["qry_type"]);
            Assert.Equal("0", (string)body["question_status"]);
            var r = Assert.Single(list);
            // group_id comes back joined to Global.ChatRoomDomain as the chat account, and
            // question_status "2" is read as the number 2.
            Assert.Equal(("q1", "g1" + Global.ChatRoomDomain, "N1", "No signal", 2), (r.QuestionId, r.Account, r.QuestionNo, r.YwQuestionName, r.QuestionState));
            // handler_phone lands in QuestionSid, creator_id in QuestionCname and content in
            // LastMessage. is_urgent "Y" becomes true.
            Assert.Equal(("2024-01-02 10:00:00", "2024-01-02 10:05:00", "sid9", "13900000002", "Line down", true),
                (r.CreateTime, r.ArriveTime, r.QuestionSid, r.QuestionCname, r.LastMessage, r.Questionurgent));

            // AskFinishedItemsView: finished questions (status above "leave") are the second group; an empty reply fails the sync
            reply = "";
            // The server sends an empty body, and the sync returns null rather than an empty list.
            Assert.Null(await Global.HttpClient.YwSyncQuestionList(ConfigManager.CurrentUserName, "3"));
            Assert.Equal("2", (string)Sent(http).Body["qry_type"]);
        }

        [Fact]
        public void Question_operations_send_their_fields_and_return_the_reply_status()
        {
            using var http = Server();
            reply = "{\"status\":\"0\",\"desc\":\"ok\"}";

            // QuestionContentView.NewOperation + ExpAwaitHandleContentView return (退单) with a reason
            var args = new QuestionOperationArgs
            {
                QuestionId = "q1",
                QuestionOperateType = GlobalFunction.GetOperateType(YwOperationType.QReturn),
                QuestionDispather = User,
                QuestionCreator = "13900000002",
                Reason = "wrong group",
            };
            // Synchronous, so Sent can read the request straight after it returns.
            var result = HttpWebQuestionOperation.Call.CommitQuestionOperation(args);

            Assert.Equal(0, result.status);
            var (path, body) = Sent(http);
            Assert.Equal("/throwbill/CXF/rest/questionservice/handlequestion", path);
            // GetOperateType turns YwOperationType.QReturn into operation code "10". The
            // dispatcher and creator go out as question_dispather_id and question_owner_id.
            Assert.Equal(("q1", "10", User, "13900000002"), ((string)body["question_id"], (string)body["question_operation"],
                (string)body["question_dispather_id"], (string)body["question_owner_id"]));
            // assign_type, is_default and back_is_rational are not set on the args, so these are
            // the values the request fills in itself.
            Assert.Equal(("0", "wrong group", "1", "1"), ((string)body["assign_type"], (string)body["reason"],
                (string)body["is_default"], (string)body["back_is_rational"]));
            // No target users were given, and the request still sends question_to_ids as an empty
            // array.
            Assert.Empty((JArray)body["question_to_ids"]);

            // AskUnFinishContentView close (结案) with an evaluation; the server refuses it
            reply = "{\"status\":\"3\",\"desc\":\"already closed\"}";
            // The reply's status "3" is parsed into the number 3, and desc is passed through
            // unchanged.
            result = Global.HttpClient.TWQuestionOp("q1", "7", User, "sid9", User, "5", "fast", "c2", "", "1");

            Assert.Equal((3, "already closed"), (result.status, result.desc));
            body = Sent(http).Body;
            // The sixth argument "5" goes out as estimate_level. score is sent as "100", a value
            // no argument carries.
            Assert.Equal(("7", User, "sid9", "100", "5", "1"), ((string)body["question_operation"], (string)body["estimator"],
                (string)body["expert"], (string)body["score"], (string)body["estimate_level"], (string)body["solve_type"]));
        }

        [Fact]
        public async Task Short_process_list_loads_fastdone_records()
        {
            using var http = Server();
            // This reply names its list queryData, unlike querydata in the question sync, and the
            // job reads it.
            reply = "{\"status\":\"0\",\"queryData\":[{\"question_id\":\"sp1\",\"group_id\":\"g2\",\"question_title\":\"Archive\"}]}";

            // ywDuanlcPage.LoadMessageCenterRecord before the first sync
            var list = await Global.HttpClient.YwSpGetList(ConfigManager.CurrentUserName, "");

            var (path, body) = Sent(http);
            Assert.Equal("/throwbill/CXF/rest/spservice/shortcut_flow_list", path);
            // An empty update time, as used before the first sync, is sent unchanged.
            Assert.Equal("", (string)body["update_time"]);
            var r = Assert.Single(list);
            // Records from this list are marked with displaytype "fastdone".
            Assert.Equal(("sp1", "g2" + Global.ChatRoomDomain, "Archive", "fastdone"), (r.QuestionId, r.Account, r.YwQuestionName, r.displaytype));

            reply = "";
            // The update time is passed through as given. An empty reply makes the job return
            // null.
            Assert.Null(await Global.HttpClient.YwSpGetList(ConfigManager.CurrentUserName, "1700000000"));
            Assert.Equal("1700000000", (string)Sent(http).Body["update_time"]);
        }

        [Fact]
        public void Business_list_and_apply_finish_read_upper_case_replies()
        {
            using var http = Server();
            // These replies use upper-case keys such as STATUS, DESC and CIRCLE_LIST, unlike the
            // question jobs.
            reply = "{\"STATUS\":\"0\",\"DESC\":\"ok\",\"CIRCLE_LIST\":[{\"BUSINESS_NO\":\"B-1\",\"BUSINESS_ID\":\"101\",\"GROUP_ID\":\"g101\","
                + "\"BUSINESS_NAME\":\"Plant\",\"BUSINESS_CREATE_TIME\":\"2024-01-02 10:00:00\",\"SJ_TYPE\":\"2\",\"IS_JA\":\"0\",\"IS_FINISHED\":\"1\"}]}";

            // BusinessListViewModelBase.InitMessage
            var list = HttpRequestBusiness.Call.GetBusinessListByType("1", ConfigManager.CurrentUserName);

            var (path, body) = Sent(http);
            Assert.Equal("/throwbill/CXF/rest/HdBusinessService/hdbusinesslist", path);
            // The list type argument "1" goes out in the body's status field.
            Assert.Equal("1", (string)body["status"]);
            var b = Assert.Single(list);
            // BUSINESS_NO comes back in BusinessId and BUSINESS_ID in BusinessNo. The apply-finish
            // call below therefore sends b.BusinessNo, 101, as business_id. SJ_TYPE becomes
            // BusinessBaseType.
            Assert.Equal(("B-1", "101", "g101" + Global.ChatRoomDomain, "Plant", "2"), (b.BusinessId, b.BusinessNo, b.Account, b.BusinessName, b.BusinessBaseType));
            // The reply's IS_JA "0" and IS_FINISHED "1" come back as IsFinished "0" and IsHandled
            // "1".
            Assert.Equal(("0", "1", "2024-01-02 10:00:00"), (b.IsFinished, b.IsHandled, b.CreateTime));

            // BusinessContentViewModel.LoadBusinessDetails: a detail with CURRENT_DEPT but no CURRENT_ID
            reply = "{\"STATUS\":\"0\",\"SHEET_ID\":\"s1\",\"CURRENT_DEPT\":\"Sales\"}";
            // Parsing must not fail when CURRENT_ID is missing. SHEET_ID becomes the detail's
            // BusinessId.
            Assert.Equal("s1", HttpRequestBusiness.Call.GetBusinessDetailsInfo("0", "s1").BusinessId);

            // BusinessContentViewModel.BusinessBanjie (申请办结)
            reply = "{\"STATUS\":\"0\",\"DESC\":\"ok\"}";
            var op = HttpRequestBusiness.Call.BusinessBanJieOrFinish(new BusinessOpArgs { BusinessNo = b.BusinessNo, OperType = "17", Reason = "done", BusinessBaseType = b.BusinessBaseType });

            Assert.Equal(0, op.status);
            (path, body) = Sent(http);
            Assert.Equal("/throwbill/CXF/rest/HdBusinessService/applyFinishOrFinsh", path);
            // sj_type is taken from BusinessBaseType and comment from Reason.
            Assert.Equal(("101", "17", "2", "done"), ((string)body["business_id"], (string)body["oper_type"], (string)body["sj_type"], (string)body["comment"]));

            reply = "{\"STATUS\":\"5\",\"DESC\":\"not yours\"}";
            op = HttpRequestBusiness.Call.BusinessBanJieOrFinish(new BusinessOpArgs { BusinessNo = "101", OperType = "17", Reason = "done", BusinessBaseType = "2" });
            // A refusal is not an exception: the numeric status and desc come back for the caller
            // to show.
            Assert.Equal((5, "not yours"), (op.status, op.desc));
            // reply still holds the STATUS 5 answer, which has no CIRCLE_LIST, and the list call
            // then returns null.
            Assert.Null(HttpRequestBusiness.Call.GetBusinessListByType("1", ConfigManager.CurrentUserName));
        }

        [Fact]
        public void Project_circle_list_and_task_accept_and_finish()
        {
            using var http = Server();
            // PRO_PHONE is set to the test user, so this circle counts as the user's own.
            reply = "{\"STATUS\":\"0\",\"PROJECT_LIST\":[{\"CIRCLE_ID\":\"c1\",\"CIRCLE_NAME\":\"Plant\",\"IM_GROUP_ID\":\"g7\","
                + "\"PRO_PHONE\":\"" + User + "\",\"BUSINESS_NO\":\"B-1\",\"MEM_NUMBE\":\"4\"}]}";

            // CircleProjectsViewModel.QueryProjectCircles2
            var circles = HttpRequestProjectCircles.Call.GetProjectCircles(ConfigManager.CurrentUserName);

            Assert.Equal("/throwbill/CXF/rest/businessService/showPrjectList_PC", Sent(http).Path);
            var c = Assert.Single(circles);
            // CircleTitle joins CIRCLE_NAME and BUSINESS_NO in 【】 brackets. MEM_NUMBE becomes
            // CircleNum. IsCreator is "1" because PRO_PHONE matches the user.
            Assert.Equal(("c1", "g7" + Global.ChatRoomDomain, "Plant【B-1】", "4", "1"), (c.CircleId, c.GroupAccount, c.CircleTitle, c.CircleNum, c.IsCreator));

            // CircleProjectsViewModel.AcceptItem / FinishItem on a task of that circle
            var task = new ProjectCircleRecord { TaskId = "t1" };
            // The task's circle supplies pro_circle_id in the operation body, here c1.
            task.CircleInfo = c;
            reply = "{\"STATUS\":\"0\",\"DESC\":\"ok\"}";
            // STATUS "0" makes AcceptTask return true. It sends oper_type "1".
            Assert.True(HttpRequestProjectCircles.Call.AcceptTask(task.TaskId, task));

            var (path, body) = Sent(http);
            Assert.Equal("/throwbill/CXF/rest/businessService/operateTask", path);
            Assert.Equal(("t1", "c1", "1"), ((string)body["task_id"], (string)body["pro_circle_id"], (string)body["oper_type"]));

            reply = "{\"STATUS\":\"3\",\"DESC\":\"not accepted\"}";
            // STATUS "3" makes FinishTask return false. The request still goes out with oper_type
            // "2" and the receipt text as reason.
            Assert.False(HttpRequestProjectCircles.Call.FinishTask(task.TaskId, "receipt", task));
            body = Sent(http).Body;
            Assert.Equal(("2", "receipt"), ((string)body["oper_type"], (string)body["reason"]));
        }

        // A chosen department or position; its constructor takes the first page's view model, a
        // WPF object, which the ID does not use.
        static BulletinObjectData Node(string id)
        {
            // GetUninitializedObject skips the constructor, so no view model is needed. Every
            // field stays at its default except ID, set next.
            var node = (BulletinObjectData)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(BulletinObjectData));
            node.ID = id;
            return node;
        }

        [Fact]
        public async Task Bulletin_list_and_publish_to_the_chosen_objects()
        {
            using var http = Server();
            reply = "{\"status\":\"0\",\"list\":[{\"ID\":\"n1\",\"TITLE\":\"Outage\",\"NOTICE_CONTENT\":\"tonight\",\"READ_STATUS\":\"0\","
                + "\"PUBLISH_TIME\":\"2024-01-02 10:00:00\",\"PHONE_NO\":\"13900000002\"}]}";

            // FirstPageViewModel.QueryBulletins
            var list = HttpRequestBulletins.Call.GetBulletinList(ConfigManager.CurrentUserName, string.Empty);

            var (path, body) = Sent(http);
            Assert.Equal("/throwbill/CXF/rest/questionservice/shownoticeandrole", path);
            // string.Empty goes out as an empty read_status.
            Assert.Equal("", (string)body["read_status"]);
            var n = Assert.Single(list);
            // NOTICE_CONTENT is read as Outline, READ_STATUS as Status and PHONE_NO as Creator.
            Assert.Equal(("n1", "Outage", "tonight", "0", "13900000002"), (n.Id, n.Title, n.Outline, n.Status, n.Creator));

            // FirstPageViewModel.GetSelectedPublishObject + PublishBulletin: an important bulletin with one image and one file
            var publish = new PublishObjectCombine
            {
                Title = "Outage",
                Content = "tonight",
                PersonType = "2",
                TargetDepartments = new List<BulletinObjectData> { Node("d1"), Node("d2") },
                TargetPositions = new List<BulletinObjectData> { Node("p1") },
            };
            // Each key maps to a value. The test expects the "M00/th.jpg" entry to go out as an
            // image, key as thumbnail and value as original, and the "0" entry to go out as an
            // attachment whose file is the value.
            var files = new Dictionary<string, string> { ["M00/th.jpg"] = "M00/big.jpg", ["0"] = "M00/plan.doc" };
            reply = "{\"status\":\"0\"}";
            // The test expects the first argument "1" to come back as emergent "1".
            Assert.True(await HttpRequestBulletins.Call.OnPublishBulletin(publish.ToBulletinDataParas("1", files), ConfigManager.CurrentUserName, false));

            (path, body) = Sent(http);
            Assert.Equal("/throwbill/CXF/rest/questionservice/publishnotice", path);
            // PersonType goes out as publish_role. Positions go out as publish_position, and
            // departments are joined with commas, "d1,d2", into publish_scope.
            Assert.Equal(("Outage", "tonight", "2", "p1", "d1,d2", "0", "1"), ((string)body["title"], (string)body["content"], (string)body["publish_role"],
                (string)body["publish_position"], (string)body["publish_scope"], (string)body["oprtype"], (string)body["emergent"]));
            // This publish sends oprtype "0" and no id field at all.
            Assert.Null(body["id"]);
            string dl = ECUrl.Invoke.UrlDownloadFileLocation;
            // Stored paths are sent as full URLs under ECUrl.Invoke.UrlDownloadFileLocation.
            Assert.Equal((dl + "M00/th.jpg", dl + "M00/big.jpg"), ((string)body["image"][0]["thumbnail"], (string)body["image"][0]["original"]));
            Assert.Equal(dl + "M00/plan.doc", (string)body["attaches"][0]["upfile"]);

            reply = "{\"status\":\"2\",\"desc\":\"no right\"}";
            // A null file map is accepted. Reply status "2" makes the publish return false.
            Assert.False(await HttpRequestBulletins.Call.OnPublishBulletin(publish.ToBulletinDataParas("0", null), ConfigManager.CurrentUserName, false));
        }

        [Fact]
        public void Invitation_audit_answer_is_sent_for_the_listed_invitation()
        {
            using var http = Server();
            reply = "{\"STATUS\":\"0\",\"AUDITLIST\":[{\"AUDIT_ID\":\"a1\",\"PRO_ID\":\"c1\",\"PRO_NAME\":\"Plant\",\"AUDIT_STATUS\":\"0\"}]}";

            // InviteAuditeViewModel.LoadInviteAuditeList, then AgreeCallback -> InviteAudit(id, project, "1")
            var item = Assert.Single(HttpRequestInviteAudit.Call.GetInviteAuditList(ConfigManager.CurrentUserName));
            Assert.Equal("/throwbill/CXF/rest/HdBusinessService/leadershipAuditList", Sent(http).Path);
            // AUDIT_ID, PRO_ID, PRO_NAME and AUDIT_STATUS fill the item's four fields, in that
            // order.
            Assert.Equal(("a1", "c1", "Plant", "0"), (item.InviteAuditId, item.ProjectId, item.ProjectName, item.AuditStatus));

            reply = "{\"STATUS\":\"0\",\"DESC\":\"ok\"}";
            // The agree answer "1" goes out as audit_type, with the audit and project IDs from the
            // listed item.
            Assert.True(HttpRequestInviteAudit.Call.LeaderShipAudit(item.InviteAuditId, item.ProjectId, "1"));

            var (path, body) = Sent(http);
            Assert.Equal("/throwbill/CXF/rest/HdBusinessService/leadershipAudit", path);
            Assert.Equal(("a1", "c1", "1"), ((string)body["audit_id"], (string)body["pro_circle_id"], (string)body["audit_type"]));

            // RejectCallback; the server refuses
            reply = "{\"STATUS\":\"4\",\"DESC\":\"expired\"}";
            // The reject answer "0" with STATUS "4" returns false.
            Assert.False(HttpRequestInviteAudit.Call.LeaderShipAudit(item.InviteAuditId, item.ProjectId, "0"));
        }
    }
}
