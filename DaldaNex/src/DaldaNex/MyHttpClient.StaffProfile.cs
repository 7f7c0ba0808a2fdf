using System;
using System.Collections.ObjectModel;
using System.Reflection;
using DaldaNex.BaseClass;
using DaldaNex.Helper;
using Newtonsoft.Json.Linq;

namespace DaldaNex
{
    public partial class MyHttpClient
    {
        /// <summary>
        /// 上传头像（Base64 内容）
        /// </summary>
        public bool RequestUploadAvater(string account, string photoType, string photoContent)
        {
            // Any exception, including a reply that is not JSON, is logged and turned into false,
            // so a caller cannot tell a network failure from a refused upload.
            try
            {
                string url = ECUrl.Invoke.UrlM1ContactPhoto;
                // M1Request builds the base body for this url. JObject.Add throws if it already
                // holds a key added below, and that ends in the catch with false.
                JObject request = M1Request(url);
                request.Add("username", account);
                request.Add("photo_type", photoType);
                request.Add("photo_content", photoContent);
                JObject json = JObject.Parse(YwGetHttpResponse(url, request.ToString()));
                // Only a status of exactly "0" counts as success. Any other value, or no status at
                // all, gives false.
                return JsonParser.Object2Value(json, "status") == "0";
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        public bool RequestModifyPassword(string account, string oldPassword, string newPassword)
        {
            try
            {
                string url = ECUrl.Invoke.UrlPasswordModify;
                // Same shape as the avatar upload: these keys go onto the M1Request body, and only
                // status "0" returns true. Both passwords are sent exactly as passed in.
                JObject request = M1Request(url);
                request.Add("username", account);
                request.Add("appid", Global.APPID);
                request.Add("old_password", oldPassword);
                request.Add("password", newPassword);
                JObject json = JObject.Parse(YwGetHttpResponse(url, request.ToString()));
                return JsonParser.Object2Value(json, "status") == "0";
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// 勋章候选人：index 0 暖心勋章，其余黑带勋章（与 YwPubMedalOp 的 type 相同）；total 为可颁发数量
        /// </summary>
        public ObservableCollection<ContactData> YwGetMedalMembers(string account, int index, out int total)
        {
            // The collection is created before the try, so every exit, the catch included, returns
            // a non-null collection. After a failure part way through, it holds the contacts added
            // before the failure.
            ObservableCollection<ContactData> contacts = new ObservableCollection<ContactData>();
            total = 0;
            try
            {
                JObject request = new JObject();
                request.Add("token", Global.Ywtoken);
                request.Add("phone_no", account);
                // Index 0 sends type "2"; every other index, negative ones included, sends "1".
                request.Add("type", index == 0 ? "2" : "1");
                string response = YwGetHttpResponse(ECUrl.Invoke.UrlGetMedal, request.ToString());
                if (string.IsNullOrEmpty(response))
                {
                    return contacts;
                }
                JObject json = JObject.Parse(response);
                if (JsonParser.Object2Value(json, "status") != "0")
                {
                    return contacts;
                }
                // total stays 0 when the reply is empty, has a non-zero status or has no "total".
                // A non-integer total throws, which leaves the list empty and total 0.
                if (json["total"] != null)
                {
                    total = int.Parse(json["total"].ToString());
                }
                foreach (JToken item in JsonParser.Object2Array(json, "data"))
                {
                    ContactData contact = new ContactData();
                    // A missing field becomes an empty string, so an item is added even when all
                    // three fields are absent.
                    contact.Mobile = item["PHONE_NO"] != null ? item["PHONE_NO"].ToString() : string.Empty;
                    contact.Name = item["NAME"] != null ? item["NAME"].ToString() : string.Empty;
                    contact.Dept_name = item["DEPT_NAME"] != null ? item["DEPT_NAME"].ToString() : string.Empty;
                    contacts.Add(contact);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return contacts;
        }

        /// <summary>
        /// 人员信息（部门、职位、专家描述、短流程）；失败时返回 null
        /// </summary>
        public Ywstaffroles YwGetStaffInfo(string account)
        {
            try
            {
                // A null reply returns null without logging. An exception returns null after
                // logging.
                JObject json = HttpWebRequestStaffRoles.Call.QueryStaffInfo(account);
                if (json == null)
                {
                    return null;
                }
                Ywstaffroles staff = new Ywstaffroles();
                staff.department = JsonParser.Object2Value(json, "department");
                staff.parentDept = JsonParser.Object2Value(json, "parent_dept");
                staff.subject = JsonParser.Object2Value(json, "subject");
                staff.is_expert = JsonParser.Object2Value(json, "is_expert");
                staff.staff_desc = JsonParser.Object2Value(json, "staff_desc");
                // Entries are appended to shortFlow in array order.
                foreach (JToken flow in JsonParser.Object2Array(json, "short_flow"))
                {
                    staff.shortFlow.Add(flow.ToString());
                }
                return staff;
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// 积分和勋章数量填入 staff；失败时 staff 不变
        /// </summary>
        public void YwGetStaffMedalScoreStar(Ywstaffroles staff, string account)
        {
            try
            {
                JObject request = new JObject();
                request.Add("token", Global.Ywtoken);
                request.Add("phone_no", account);
                string response = YwGetHttpResponse(ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/staffservice/msErMedalScore", request.ToString());
                if (string.IsNullOrEmpty(response))
                {
                    return;
                }
                JObject json = JObject.Parse(response);
                if (JsonParser.Object2Value(json, "status") != "0")
                {
                    return;
                }
                // Fields are written one by one. If a Count call throws part way, the fields set
                // before it keep their new values and the rest keep their old ones.
                staff.JF_Cur_Month = Count(json, "JF_CUR_MONTH");
                staff.JF_Total = Count(json, "JF_TOTAL");
                staff.VictoryNum = Count(json, "VICTORY_NUM");
                staff.Victory_DESC = JsonParser.Object2Value(json, "VICTORY_DESC");
                staff.SMNum = Count(json, "SM_NUM");
                staff.SM_DESC = JsonParser.Object2Value(json, "SM_DESC");
                staff.FeNum = Count(json, "FE_NUM");
                staff.Fe_DESC = JsonParser.Object2Value(json, "FE_DESC");
                // From here on some reply keys differ from the property names: GS_NUM fills
                // LightSpeedNum, NX_NUM WarmHeartNum, HD_NUM BlackNum, YY_NUM FriendshipNum and
                // WRM_NUM MacdaddyNum.
                staff.LightSpeedNum = Count(json, "GS_NUM");
                staff.GS_DESC = JsonParser.Object2Value(json, "GS_DESC");
                staff.WarmHeartNum = Count(json, "NX_NUM");
                staff.NX_DESC = JsonParser.Object2Value(json, "NX_DESC");
                staff.BlackNum = Count(json, "HD_NUM");
                staff.HD_DESC = JsonParser.Object2Value(json, "HD_DESC");
                staff.FriendshipNum = Count(json, "YY_NUM");
                staff.YY_DESC = JsonParser.Object2Value(json, "YY_DESC");
                staff.MacdaddyNum = Count(json, "WRM_NUM");
                staff.WRM_DESC = JsonParser.Object2Value(json, "WRM_DESC");
                staff.ZGnum = Count(json, "ZG_NUM");
                staff.ZG_DESC = JsonParser.Object2Value(json, "ZG_DESC");
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// 某月满意度评价统计；失败时返回 null
        /// </summary>
        public YwSatisfaction YwGetSatisfactionByMonth(string account, string month, YwSatisfaction_type type)
        {
            try
            {
                JObject request = new JObject();
                request.Add("token", Global.Ywtoken);
                request.Add("phone_no", account);
                request.Add("month", month);
                // The enum is sent as its integer value in text, so a member with value 1 goes out
                // as "1".
                request.Add("type", ((int)type).ToString());
                string response = YwGetHttpResponse(ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/staffservice/msErSatisfaction", request.ToString());
                if (string.IsNullOrEmpty(response))
                {
                    return null;
                }
                JObject json = JObject.Parse(response);
                if (JsonParser.Object2Value(json, "status") != "0")
                {
                    return null;
                }
                // A successful reply always gives a record, even when every count is missing. In
                // that case all five counts are 0.
                YwSatisfaction record = new YwSatisfaction();
                record.account = account;
                record.type = type;
                record.very_satisfied = Count(json, "very_satisfied");
                record.satisfied = Count(json, "satisfied");
                record.general = Count(json, "general");
                record.dissatisfied = Count(json, "dissatisfied");
                record.very_dissatisfied = Count(json, "very_dissatisfied");
                return record;
            }
            catch (Exception ex)
            {
                Global.Log.Error(" functon [" + MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// 数量字段，缺少时为 0
        /// </summary>
        private static int Count(JObject json, string key)
        {
            // {"SM_NUM": 3} gives 3 and a missing key gives 0. A JSON null reads as "", which
            // makes int.Parse throw, and so does "3.5". The caller's catch then decides the
            // result.
            return json[key] != null ? int.Parse(json[key].ToString()) : 0;
        }
    }
}
