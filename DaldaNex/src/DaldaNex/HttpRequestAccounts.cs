/*
 * Sends the login, verification-code and password-reset requests as JSON to the M1 endpoints and
 * turns each reply into a result. Every request starts from M1Request for its URL, adds its own
 * fields, and posts through YwGetHttpResponse. No exception leaves these methods: login reports
 * failure through its event with status 1, while the other two return a failure value.
 */
using System;
using DaldaNex.BaseClass;
using Newtonsoft.Json.Linq;

namespace DaldaNex
{
    /// <summary>
    /// 获取验证码的结果
    /// </summary>
    public class GetPasswordRet
    {
        public bool retbool { get; set; }
        public string Desc { get; set; }
    }

    /// <summary>
    /// 账号请求：登录、获取验证码、重置密码
    /// </summary>
    public class HttpRequestAccounts : HttpWebRequestBase
    {
        /// <summary>
        /// One shared instance; Call returns this same object, so handlers added to
        /// RequestLoginEvent through either stay attached.
        /// </summary>
        public static HttpRequestAccounts instance = new HttpRequestAccounts();
        public static HttpRequestAccounts Call
        {
            get { return instance; }
        }

        /// <summary>
        /// 登录结果
        /// </summary>
        public event EventHandler<MyHttpClient.RequestLoginEventArgs> RequestLoginEvent;

        /// <summary>
        /// Sends the m1 login and raises RequestLoginEvent with the reply. A reply without a status,
        /// or a failed request, gives status 1.
        /// </summary>
        public void RequestLogin(string username, string password)
        {
            MyHttpClient.RequestLoginEventArgs args = new MyHttpClient.RequestLoginEventArgs();
            // Preset to 1 so any path that fails before a status is read still reports failure.
            args.Status = 1;
            try
            {
                string url = ECUrl.Invoke.UrlRequestLogin;
                JObject request = M1Request(url);
                request.Add("username", username);
                request.Add("password", password);
                request.Add("appid", Global.APPID);
                // Local time as 14 digits, from year down to seconds, with no separators.
                request.Add("timestamp", DateTime.Now.ToString("yyyyMMddHHmmss"));
                // An empty or non-JSON reply throws here and ends in the catch, where desc becomes
                // the exception message.
                JObject json = JObject.Parse(YwGetHttpResponse(url, request.ToString()));
                // A status that is not an integer also throws into the catch, which sets status 1.
                args.Status = json["status"] != null ? int.Parse(json["status"].ToString()) : 1;
                args.desc = JsonParser.Object2Value(json, "desc");
                args.username = JsonParser.Object2Value(json, "username");
                args.mobile = JsonParser.Object2Value(json, "mobile");
                args.sessionId = JsonParser.Object2Value(json, "sessionId");
                args.labels = JsonParser.Object2Value(json, "labels");
                args.nickname = JsonParser.Object2Value(json, "nickname");
                args.IMAccount = JsonParser.Object2Value(json, "im_username");
                args.IMPassword = JsonParser.Object2Value(json, "im_pwd");
                args.SIPAccount = JsonParser.Object2Value(json, "sip_username");
                args.SIPPassword = JsonParser.Object2Value(json, "sip_pwd");
                if (json["isBinding"] != null)
                {
                    // A non-integer isBinding or isUploadImg reaches the catch after the fields
                    // above are filled, so Status becomes 1 while those fields keep the reply's
                    // values.
                    args.isBinding = int.Parse(json["isBinding"].ToString());
                }
                if (json["isUploadImg"] != null)
                {
                    args.isUploadImage = int.Parse(json["isUploadImg"].ToString());
                }
            }
            catch (Exception ex)
            {
                args.Status = 1;
                args.desc = ex.Message;
                Global.Log.Error("请求登录异常：" + ex.Message);
            }
            // Raised on the calling thread once per call, after success and failure alike; with no
            // subscriber the result is dropped.
            RequestLoginEvent?.Invoke(this, args);
        }

        /// <summary>
        /// 获取验证码
        /// </summary>
        public GetPasswordRet RequestPostPassword(string mobile)
        {
            GetPasswordRet ret = new GetPasswordRet();
            try
            {
                string url = ECUrl.Invoke.UrlM1SendVerifyCode;
                JObject request = M1Request(url);
                request.Add("mobile", mobile);
                JObject json = JObject.Parse(YwGetHttpResponse(url, request.ToString()));
                // Only the exact status "0" counts as sent; any other status gives false.
                ret.retbool = JsonParser.Object2Value(json, "status") == "0";
                ret.Desc = JsonParser.Object2Value(json, "desc");
            }
            catch (Exception ex)
            {
                ret.retbool = false;
                ret.Desc = ex.Message;
                Global.Log.Error("获取验证码异常：" + ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// 用验证码设置新密码
        /// </summary>
        public bool RequestResetPassword(string mobile, string code, string password)
        {
            try
            {
                string url = ECUrl.Invoke.UrlM1ContactFindPwd;
                JObject request = M1Request(url);
                // The mobile number goes in the username field.
                request.Add("username", mobile);
                request.Add("appid", Global.APPID);
                request.Add("vertfy_code", code);
                request.Add("password", password);
                JObject json = JObject.Parse(YwGetHttpResponse(url, request.ToString()));
                // True only for status "0"; a failed request or a bad reply gives false after
                // logging.
                return JsonParser.Object2Value(json, "status") == "0";
            }
            catch (Exception ex)
            {
                Global.Log.Error("重置密码异常：" + ex.Message);
                return false;
            }
        }
    }
}
