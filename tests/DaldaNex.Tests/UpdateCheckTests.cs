/*
 * Tests the client's update check by answering its request from a loopback HTTP responder whose
 * reply function receives the request path and body. Each check resets the resource folder and
 * config and then blocks on the check's result. So a test can assert on both what the client sent
 * and how it read the reply. The cases are a newer version, the same or an older version, and a
 * reply that is empty or not XML.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace DaldaNex.Tests
{
    public class UpdateCheckTests
    {
        // The version the client reports and compares with: the running program's (here the test host's).
        static readonly Version Current = Assembly.GetEntryAssembly().GetName().Version;

        /// <summary>
        /// Only the version varies between tests; the description and download URL stay fixed so
        /// the parsed fields can be compared exactly.
        /// </summary>
        static string VersionReply(string version) =>
            "<message><versioninfo><version>" + version + "</version><content>修复若干问题</content>" +
            "<url>http://127.0.0.1/pkg/setup.exe</url></versioninfo></message>";

        /// <summary>
        /// The responder lives only for this call, so it is disposed once `.Result` has returned
        /// the finished check.
        /// </summary>
        static MyHttpClient.UpdateCheckedEventArgs Check(Func<string, string, object> reply)
        {
            TestEnv.NewResourceDir();
            using var http = new LoopbackHttp(reply);
            return Global.HttpClient.CheckUpdate().Result;
        }

        [Fact]
        public void Check_reports_the_running_version_and_a_newer_one_is_an_update()
        {
            string newer = new Version(Current.Major + 1, 0, 0, 0).ToString();
            string path = null, body = null;
            var arg = Check((p, b) => { path = p; body = b; return VersionReply(newer); });

            // The path and body are captured inside the reply function, so they show the request
            // the client actually made.
            Assert.EndsWith("/plugins/conferenceService/conferenceservice", path);
            XElement sent = XElement.Parse(body);
            Assert.Equal("m2d_report_login_device", sent.Element("type").Value);
            Assert.Equal(Current.ToString(), sent.Element("device").Element("dversion").Value);

            // The sign of isUpdate carries the comparison: positive for newer, zero for equal,
            // negative for older.
            Assert.True(arg.isUpdate > 0);
            Assert.Equal(newer, arg.UpdateVersion);
            Assert.Equal("修复若干问题", arg.UpdateDesc);
            Assert.Equal("http://127.0.0.1/pkg/setup.exe", arg.url);
            Assert.False(arg.IsForced);
        }

        [Fact]
        public void Same_or_older_version_is_not_an_update()
        {
            Assert.Equal(0, Check((p, b) => VersionReply(Current.ToString())).isUpdate);
            // Numerically older, though as text it sorts after the running version (7.0.0.0 against 15.0.0.0).
            string older = new Version(Current.Major / 2, 0, 0, 0).ToString();
            Assert.True(Check((p, b) => VersionReply(older)).isUpdate < 0);
        }

        [Fact]
        public void Empty_or_invalid_reply_is_no_update()
        {
            // A blank body and truncated HTML must both leave isUpdate at zero and UpdateVersion
            // unset.
            foreach (string reply in new[] { "", "<html>busy" })
            {
                var arg = Check((p, b) => reply);
                Assert.Equal(0, arg.isUpdate);
                Assert.Null(arg.UpdateVersion);
            }
        }
    }
}
