/*
 * Client for leadership review of invitations. Each method posts a JSON body with the global
 * token, plus ConfigManager.CurrentUserName as phone_no, through YwGetHttpResponse and checks the
 * JSON reply. Unlike the bulletin client, this service reports its result under the uppercase key
 * "STATUS"; a missing STATUS counts as success and a nonzero one as failure. GetInviteAuditList
 * returns the rows, GetInviteAuditDetail fills further fields for one audit id, and
 * LeaderShipAudit submits a decision for an audit id together with a project circle id. None of
 * these methods catches exceptions, so a non-JSON reply or non-integer STATUS reaches the caller.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;

using DaldaNex.DataModel;
using DaldaNex.Helper;
using System.Net.Security;
using System.Web.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace DaldaNex.BaseClass
{
    public class HttpRequestInviteAudit : HttpWebRequestBase
    {
        public HttpRequestInviteAudit()
        {

        }
        /// <summary>
        /// Shared instance returned by Call. Its URL fields are joined from ECUrl.Invoke.BaseUrl
        /// when this instance is constructed.
        /// </summary>
        public static HttpRequestInviteAudit instance = new HttpRequestInviteAudit();
        public static HttpRequestInviteAudit Call
        {
            get
            {
                return instance;
            }
        }

        private string UrlGetInviteAuditList = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/HdBusinessService/leadershipAuditList";
        private string UrlGetInviteAuditDetails = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/HdBusinessService/leadershipAuditDetails";
        private string UrlLeaderShipAudit = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/HdBusinessService/leadershipAudit";
        /// <summary>
        /// Requests every row in one call by asking for page 1 with 100000 rows per page. Returns
        /// null on an empty reply or nonzero STATUS, and an empty list when AUDITLIST is absent.
        /// </summary>
        public List<InviteAuditInfo> GetInviteAuditList(string phone)
        {
            List<InviteAuditInfo> list = new List<InviteAuditInfo>();
            JObject postDataobj = new JObject();
            postDataobj.Add("token", Global.Ywtoken);
            postDataobj.Add("phone_no", ConfigManager.CurrentUserName);
            postDataobj.Add("row_no", "100000");
            postDataobj.Add("page_no", "1");

            string postData = postDataobj.ToString();

            string response = YwGetHttpResponse(UrlGetInviteAuditList, postData);
            if (string.IsNullOrEmpty(response))
            {
                return null;
            }

            JObject accountinfo = JObject.Parse(response);

            if (accountinfo["STATUS"] != null)
            {
                int status = int.Parse(accountinfo["STATUS"].ToString());
                if (status != 0)
                {
                    return null;
                }
            }
            if (accountinfo["AUDITLIST"] != null)
            {
                string result = accountinfo["AUDITLIST"].ToString();
                JArray jarray = JArray.Parse(result);
                // Each array element is copied key by key into a new InviteAuditInfo. A missing
                // key leaves that property unset rather than failing the row.
                for (int i = 0; i < jarray.Count; i++)
                {
                    InviteAuditInfo info = new InviteAuditInfo();

                    string uinfo = jarray[i].ToString();
                    JObject uinfoDic = JObject.Parse(uinfo);
                    if (uinfoDic["AUDIT_ID"] != null)
                        info.InviteAuditId = uinfoDic["AUDIT_ID"].ToString();
                    if (uinfoDic["PRO_ID"] != null)
                        info.ProjectId = uinfoDic["PRO_ID"].ToString();
                    if (uinfoDic["GROUP_ID"] != null)
                        info.ProjectCircleMangerId = uinfoDic["GROUP_ID"].ToString(); 
                    if (uinfoDic["CIRCLE_LOGO"] != null)
                        info.CircleLogo = uinfoDic["CIRCLE_LOGO"].ToString();  
                    if (uinfoDic["PRO_NAME"] != null)
                        info.ProjectName = uinfoDic["PRO_NAME"].ToString();   
                    if (uinfoDic["INVITEE_NAME"] != null)
                        info.InvitorName = uinfoDic["INVITEE_NAME"].ToString();   
                    if (uinfoDic["PRO_MANAGER_NAME"] != null)
                        info.ProjectManagerName = uinfoDic["PRO_MANAGER_NAME"].ToString();   
                    if (uinfoDic["MANAGER_PHONE"] != null)
                        info.ProjectManager = uinfoDic["MANAGER_PHONE"].ToString();  
                    if (uinfoDic["AUDIT_STATUS"] != null)
                        info.AuditStatus = uinfoDic["AUDIT_STATUS"].ToString();  
                    if (uinfoDic["INVITE_TIME"] != null)
                        info.InviteTime = uinfoDic["INVITE_TIME"].ToString(); 
                    if (uinfoDic["INVITOR_DEPT"] != null)
                        info.InvitorDepatement = uinfoDic["INVITOR_DEPT"].ToString(); 

                    list.Add(info);
                }
            }
            return list;
        }

        /// <summary>
        /// Loads one audit. InviteAuditId is taken from the argument, not the reply, and the other
        /// fields are read from the reply's top level. Returns null on an empty reply or nonzero
        /// STATUS.
        /// </summary>
        public InviteAuditInfo GetInviteAuditDetail(string inviteAuditId)
        {
            InviteAuditInfo info = new InviteAuditInfo();
            JObject postDataobj = new JObject();
            postDataobj.Add("token", Global.Ywtoken);
            postDataobj.Add("phone_no", ConfigManager.CurrentUserName);
            postDataobj.Add("audit_id", inviteAuditId);
            string postData = postDataobj.ToString();

            string response = YwGetHttpResponse(UrlGetInviteAuditDetails, postData);
            if (string.IsNullOrEmpty(response))
            {
                return null;
            }

            info.InviteAuditId = inviteAuditId;
            JObject accountinfo = JObject.Parse(response);
            if (accountinfo["STATUS"] != null)
            {
                int status = int.Parse(accountinfo["STATUS"].ToString());
                if (status != 0)
                {
                    return null;
                }
            }
            JObject uinfoDic = accountinfo;
            // Here ProjectId comes from PRO_CIRCLE_ID, whereas GetInviteAuditList fills it from
            // PRO_ID, so the same property holds a different id depending on which call filled it.
            if (uinfoDic["PRO_CIRCLE_ID"] != null)
                info.ProjectId = uinfoDic["PRO_CIRCLE_ID"].ToString();
            if (uinfoDic["BUSINESS_DETAILS"] != null)
                info.BusinessDetails = uinfoDic["BUSINESS_DETAILS"].ToString();
            if (uinfoDic["PRO_NAME"] != null)
                info.ProjectName = uinfoDic["PRO_NAME"].ToString();   
            if (uinfoDic["PRO_DESC"] != null)
                info.ProjectDesc = uinfoDic["PRO_DESC"].ToString();
            if (uinfoDic["PRO_MANAGER_NAME"] != null)
                info.ProjectManagerName = uinfoDic["PRO_MANAGER_NAME"].ToString();   
            if (uinfoDic["MANAGER_PHONE"] != null)
                info.ProjectManager = uinfoDic["MANAGER_PHONE"].ToString();
            if (uinfoDic["AUDIT_STATUS"] != null)
                info.AuditStatus = uinfoDic["AUDIT_STATUS"].ToString(); 
            return info;
        }

        /// <summary>
        /// Sends the decision in audit_type, passing the type string through unchanged. Returns
        /// true only for a non-empty reply whose STATUS is 0 or absent.
        /// </summary>
        public bool LeaderShipAudit(string inviteAuditId, string projectCircleId, string type)
        {
            JObject postDataobj = new JObject();
            postDataobj.Add("token", Global.Ywtoken);
            postDataobj.Add("phone_no", ConfigManager.CurrentUserName);
            postDataobj.Add("audit_id", inviteAuditId);
            postDataobj.Add("pro_circle_id", projectCircleId);
            postDataobj.Add("audit_type", type); 
            string postData = postDataobj.ToString();

            string response = YwGetHttpResponse(UrlLeaderShipAudit, postData);
            if (string.IsNullOrEmpty(response))
            {
                return false;
            }

            JObject accountinfo = JObject.Parse(response);
            if (accountinfo["STATUS"] != null)
            {
                int status = int.Parse(accountinfo["STATUS"].ToString());
                if (status != 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
