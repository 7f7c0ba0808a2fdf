/*
 * Calls the staff service with JSON bodies to get a token, a staff role and staff details for a
 * phone number. GetStaffRole takes its token as an argument. QueryStaffInfo takes its token from
 * Global.Ywtoken and the asking user from ConfigManager.CurrentUserName, so both must be set
 * first. GetStaffRole writes its result into the shared Ywstaffroles.Call object, while the other
 * requests only return values. Failures are logged and surface as null, empty or unset results
 * rather than exceptions, except in QueryStaffInfo.
 */
using System;
using DaldaNex.BaseClass;
using DaldaNex.Helper;
using Newtonsoft.Json.Linq;

namespace DaldaNex
{
    /// <summary>
    /// 人员信息
    /// </summary>
    public class PersonInfo
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// 令牌、人员角色和人员信息请求
    /// </summary>
    public class HttpWebRequestStaffRoles : HttpWebRequestBase
    {
        public class TokenInfo
        {
            public string Token { get; set; }
            /// <summary>
            /// 应答的 status；请求失败时为空
            /// </summary>
            public string Status { get; set; }
        }

        /// <summary>
        /// Shared instance; Call returns this same object.
        /// </summary>
        public static HttpWebRequestStaffRoles instance = new HttpWebRequestStaffRoles();
        public static HttpWebRequestStaffRoles Call
        {
            get { return instance; }
        }

        /// <summary>
        /// A reply with status "0" but no token means the account may not log in.
        /// </summary>
        public TokenInfo GetToken(string mobile)
        {
            // Starts with Token and Status null, which is what the caller gets when the request
            // fails or the reply is empty.
            TokenInfo info = new TokenInfo();
            try
            {
                JObject request = new JObject();
                request.Add("phone_no", mobile);
                string response = YwGetHttpResponse(ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/staffservice/getToken", request.ToString());
                if (string.IsNullOrEmpty(response))
                {
                    return info;
                }
                JObject json = JObject.Parse(response);
                // Status and token are read independently: a reply may set one without the other,
                // and a missing key leaves its property null.
                if (json["status"] != null)
                {
                    info.Status = json["status"].ToString();
                }
                if (json["token"] != null)
                {
                    info.Token = json["token"].ToString();
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("获取令牌异常：" + ex.Message);
            }
            return info;
        }

        /// <summary>
        /// Fills Ywstaffroles.Call from the reply and returns its role id, or an empty string when
        /// the request fails.
        /// </summary>
        public string GetStaffRole(string mobile, string token)
        {
            try
            {
                JObject request = new JObject();
                request.Add("token", token);
                request.Add("phone_no", mobile);
                string response = YwGetHttpResponse(ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/staffservice/qryStaffRole", request.ToString());
                if (string.IsNullOrEmpty(response))
                {
                    return string.Empty;
                }
                JObject json = JObject.Parse(response);
                // A missing or non-"0" status returns before any field is touched, so Ywstaffroles
                // keeps its previous values.
                if (json["status"] == null || json["status"].ToString() != "0")
                {
                    return string.Empty;
                }
                // The fields are written on the one shared Ywstaffroles object, overwriting values
                // from any earlier call.
                Ywstaffroles role = Ywstaffroles.Call;
                role.Roleid = JsonParser.Object2Value(json, "role_id");
                role.CityID = JsonParser.Object2Value(json, "city_id");
                // Only "1" gives true here; has_itsm, has_gift, start_service and has_authority
                // stay as text.
                role.IsProvince = JsonParser.Object2Value(json, "is_province") == "1";
                role.HasISTM = JsonParser.Object2Value(json, "has_itsm");
                role.HasGift = JsonParser.Object2Value(json, "has_gift");
                role.HasReviewStaffRight = JsonParser.Object2Value(json, "review_staff_right") == "1";
                role.TenantAccount = JsonParser.Object2Value(json, "tenant_account");
                role.IsStartService = JsonParser.Object2Value(json, "start_service");
                role.HasAuthority = JsonParser.Object2Value(json, "has_authority");
                // Records the local time of this successful role query, not a time sent by the
                // server.
                role.LoginTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                return role.Roleid;
            }
            catch (Exception ex)
            {
                Global.Log.Error("获取人员角色异常：" + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// 查询人员信息；失败时返回 null
        /// </summary>
        public PersonInfo GetPersonInfo(string mobile)
        {
            try
            {
                // QueryStaffInfo does the request; any exception from it, such as one from a
                // malformed reply, is caught here.
                JObject json = QueryStaffInfo(mobile);
                if (json == null)
                {
                    return null;
                }
                PersonInfo info = new PersonInfo();
                info.Name = JsonParser.Object2Value(json, "name");
                // Only the name is taken from the reply.
                return info;
            }
            catch (Exception ex)
            {
                Global.Log.Error("查询人员信息异常：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The reply of the staff information request, or null when it fails or its status is not
        /// "0".
        /// </summary>
        internal JObject QueryStaffInfo(string mobile)
        {
            JObject request = new JObject();
            request.Add("token", Global.Ywtoken);
            request.Add("phone_no", ConfigManager.CurrentUserName);
            // mobile is sent as user_id, the person looked up, while phone_no carries the
            // signed-in user.
            request.Add("user_id", mobile);
            string response = YwGetHttpResponse(ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/staffservice/qryStaffInfo", request.ToString());
            if (string.IsNullOrEmpty(response))
            {
                return null;
            }
            // There is no catch in this method, so a non-JSON reply throws to the caller.
            JObject json = JObject.Parse(response);
            if (json["status"] == null || json["status"].ToString() != "0")
            {
                return null;
            }
            return json;
        }
    }
}
