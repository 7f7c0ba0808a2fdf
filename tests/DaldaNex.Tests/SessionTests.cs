/*
 * Covers what happens around signing in. One test checks the per-user choices and server address
 * kept in Config.xml, and that they survive a reload. The others check the login request and how
 * its reply is read, and the token and staff-role requests that follow. Reload rebuilds the config
 * from the file as a fresh start would. Login subscribes to the login event, calls RequestLogin
 * and returns what that event carried. The HTTP tests answer from a LoopbackHttp server that
 * points the client's host and port at itself.
 */
using System;
using System.Linq;
using DaldaNex.BaseClass;
using DaldaNex.Helper;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DaldaNex.Tests
{
    public class SessionTests
    {
        // A new process reading the same Config.xml, as Global.Init loads it.
        static void Reload(string dir)
        {
            // Replaces the in-memory config so any value read afterwards must come from the file.
            ConfigManager.Config = new MyConfig();
            // Global.Config is kept pointing at the same object as ConfigManager.Config.
            Global.Config = ConfigManager.Config;
            // dir is joined to the file name without a separator, so it has to end with one.
            ConfigManager.Config.load_config(dir + "Config.xml");
        }

        static MyHttpClient.RequestLoginEventArgs Login(string user, string pwd)
        {
            // got is read right after RequestLogin returns, so this relies on the event being
            // raised during that call. It stays null if the event never fires.
            MyHttpClient.RequestLoginEventArgs got = null;
            EventHandler<MyHttpClient.RequestLoginEventArgs> h = (s, e) => got = e;
            HttpRequestAccounts.Call.RequestLoginEvent += h;
            HttpRequestAccounts.Call.RequestLogin(user, pwd);
            // Unsubscribed so later logins do not write into this call's local.
            HttpRequestAccounts.Call.RequestLoginEvent -= h;
            return got;
        }

        [Fact]
        public void Login_choices_are_kept_per_user_in_the_config_file()
        {
            string dir = TestEnv.NewResourceDir("13800000001");
            // What Login saves after a successful sign-in with both boxes ticked.
            ConfigManager.LastLoginUserName = "13800000001";
            ConfigManager.SetIsRemmemberPwd("13800000001", true);
            ConfigManager.SetIsAutoLogin("13800000001", true);
            ConfigManager.SetPassordOfUsername("13800000001", "pw-one");
            // A second user who turned auto login off again and saved no password.
            ConfigManager.SetIsAutoLogin("13800000002", true);
            // Setting true and then false checks that the later value replaces the earlier one.
            ConfigManager.SetIsAutoLogin("13800000002", false);

            // Everything below is read back after the reload, so it must have been saved to the
            // file.
            Reload(dir);

            string last = ConfigManager.LastLoginUserName;
            Assert.Equal("13800000001", last);
            Assert.True(ConfigManager.GetIsRemmemberPwd(last));
            Assert.True(ConfigManager.GetIsAutoLogin(last));
            Assert.Equal("pw-one", ConfigManager.GetPasswordByUsername(last));
            Assert.False(ConfigManager.GetIsAutoLogin("13800000002"));
            Assert.False(ConfigManager.GetIsRemmemberPwd("13800000002"));
            // A user with no saved password gets an empty string rather than null.
            Assert.Equal("", ConfigManager.GetPasswordByUsername("13800000002"));
        }

        [Fact]
        public void Server_address_defaults_and_a_change_reach_the_urls_for_every_user()
        {
            string dir = TestEnv.NewResourceDir("13800000001");
            // The default address is in use before any host or port is set.
            Assert.StartsWith("http://api.service.example:9060/", ECUrl.Invoke.UrlRequestLogin);

            ConfigManager.HttpServerHost = "srv.test";
            ConfigManager.HttpServerPort = "8123";
            Reload(dir);
            // Switching user after the reload shows that the host and port are not stored per
            // user.
            ConfigManager.CurrentUserName = "13800000002";

            Assert.StartsWith("http://srv.test:8123/httpserver/", ECUrl.Invoke.UrlRequestLogin);
            // The static FourAAccountUrl picks up the new host and port as well.
            Assert.StartsWith("http://srv.test:8123/throwbill/", ECUrl.FourAAccountUrl);
        }

        [Fact]
        public void Login_sends_user_and_password_and_a_success_reply_gives_the_im_account()
        {
            TestEnv.NewResourceDir();
            // Every request gets the same success reply, whatever its path.
            using var http = new LoopbackHttp((path, body) =>
                "{\"status\":0,\"desc\":\"ok\",\"username\":\"13800000001\",\"nickname\":\"张三\",\"mobile\":\"13800000001\"," +
                "\"im_username\":\"im13800000001\",\"im_pwd\":\"impw\",\"sip_username\":\"sip1\",\"sip_pwd\":\"sippw\",\"isBinding\":1,\"isUploadImg\":0}");

            var e = Login("13800000001", "secret");

            // One login makes exactly one request.
            var req = http.Requests.Single();
            Assert.Contains("/httpserver/auth/apis/", req.PathAndQuery);
            JObject sent = JObject.Parse(req.Body);
            Assert.Equal("13800000001", (string)sent["username"]);
            Assert.Equal("secret", (string)sent["password"]);
            Assert.Equal(Global.APPID, (string)sent["appid"]);
            Assert.Equal("request", (string)sent["action"]);

            // This reply gives status as a number, not a string, and it is read as 0.
            Assert.Equal(0, e.Status);
            Assert.Equal("im13800000001", e.IMAccount);
            Assert.Equal("impw", e.IMPassword);
            Assert.Equal("张三", e.nickname);
            Assert.Equal("sip1", e.SIPAccount);
            Assert.Equal(1, e.isBinding);
        }

        [Fact]
        public void Wrong_password_or_an_empty_reply_fails_with_a_desc()
        {
            TestEnv.NewResourceDir();
            // A local captured by the lambda, so changing it at the second call changes the
            // answer.
            string reply = "{\"status\":2,\"desc\":\"密码错误\"}";
            using var http = new LoopbackHttp((path, body) => reply);

            var e = Login("13800000001", "wrong");
            Assert.Equal(2, e.Status);
            Assert.Equal("密码错误", e.desc);

            reply = "";
            e = Login("13800000001", "wrong");
            // An empty body is reported as status 1 with a description filled in.
            Assert.Equal(1, e.Status);
            Assert.False(string.IsNullOrEmpty(e.desc));
        }

        [Fact]
        public void Token_then_staff_role_after_login()
        {
            TestEnv.NewResourceDir();
            // The two requests are told apart by path: a path ending in /getToken gets the token
            // reply, and every other path gets the role reply.
            using var http = new LoopbackHttp((path, body) => path.EndsWith("/getToken")
                ? "{\"status\":\"0\",\"token\":\"tk-1\"}"
                : "{\"status\":\"0\",\"role_id\":\"2\",\"city_id\":\"571\",\"is_province\":\"1\",\"start_service\":\"1\"}");

            var token = HttpWebRequestStaffRoles.Call.GetToken("13800000001");
            // The token from the first reply is passed to the role request, which is checked
            // below.
            string role = HttpWebRequestStaffRoles.Call.GetStaffRole("13800000001", token.Token);

            Assert.Equal("tk-1", token.Token);
            Assert.Equal("2", role);
            // The role request also fills the shared Ywstaffroles.Call with the city, province
            // flag and service flag. is_province "1" reads as true.
            Assert.Equal("571", Ywstaffroles.Call.CityID);
            Assert.True(Ywstaffroles.Call.IsProvince);
            Assert.Equal("1", Ywstaffroles.Call.IsStartService);
            // The role request is sent second, so it is the last one recorded.
            JObject roleReq = JObject.Parse(http.Requests.Last().Body);
            Assert.Equal("tk-1", (string)roleReq["token"]);
            Assert.Equal("13800000001", (string)roleReq["phone_no"]);
        }

        [Fact]
        public void No_token_or_a_failed_role_reply_stops_the_login()
        {
            TestEnv.NewResourceDir();
            using var http = new LoopbackHttp((path, body) => path.EndsWith("/getToken")
                ? "{\"status\":\"0\"}"
                : "{\"status\":\"1\",\"role_id\":\"2\"}");

            var token = HttpWebRequestStaffRoles.Call.GetToken("13800000001");
            // Login shows "no permission" for status "0" without a token, a network error otherwise.
            Assert.True(string.IsNullOrEmpty(token.Token));
            // Status "0" with no token is what Login treats as no permission.
            Assert.Equal("0", token.Status);
            // A role reply with status "1" gives an empty role, even though it contains role_id.
            Assert.Equal("", HttpWebRequestStaffRoles.Call.GetStaffRole("13800000001", "tk-1"));
        }
    }
}
