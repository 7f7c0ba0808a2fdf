/*
 * Drives the address-book sync end to end against a loopback HTTP server. The server answers the
 * file-URL request with a JSON reply that names a zip or a delta file, then serves that file.
 * Login runs the same reset, init and request steps that a login runs. The line builders make the
 * JSON lines that the zip and the delta carry, and Found reads a mobile back as department_name
 * pairs. Each test starts from a fresh resource directory.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DaldaNex.BaseClass;
using DaldaNex.Helper;
using Xunit;

namespace DaldaNex.Tests
{
    public class AddressBookTests
    {
        /// <summary>
        /// Each record is one JSON object ending in a newline. Type selects the record kind as the
        /// builders below use it (1 department, 2 person, 3 group, 4 person-department link), and
        /// op is a, m or d.
        /// </summary>
        static string Line(int type, string op, string fields) =>
            "{\"type\":" + type + ",\"op\":\"" + op + "\",\"enter_code\":\"" + Global.YwEnterCode + "\"," + fields + "}\n";
        static string Dept(string op, string id, string name) =>
            Line(1, op, $"\"deptid\":\"{id}\",\"deptname\":\"{name}\",\"deptseq\":\"1\",\"parentid\":\"0\",\"upperdeptids\":\"0\"");
        static string Person(string op, string emp, string name, string mobile) =>
            Line(2, op, $"\"empid\":\"{emp}\",\"name\":\"{name}\",\"sex\":1,\"mobile\":\"{mobile}\",\"empseq\":\"1\",\"isexpert\":\"N\"");
        static string Link(string op, string emp, string dept) => Line(4, op, $"\"empid\":\"{emp}\",\"deptid\":\"{dept}\"");
        static string Group(string op, string id, string name) =>
            Line(3, op, $"\"vgroudid\":\"{id}\",\"name\":\"{name}\",\"vgroudseq\":\"1\",\"parentid\":\"0\",\"sub_type\":\"1001\"");

        /// <summary>
        /// Two departments, two people each linked to one, and one group, so mobile 13900000001
        /// resolves to Sales_Li and 13900000002 to Support_Wang.
        /// </summary>
        static readonly string Full = Dept("a", "d1", "Sales") + Dept("a", "d2", "Support")
            + Person("a", "e1", "Li", "13900000001") + Person("a", "e2", "Wang", "13900000002")
            + Link("a", "e1", "d1") + Link("a", "e2", "d2") + Group("a", "g1", "Team");

        static string Reply(string nowtime, string filedir, string filezipdir) =>
            $"{{\"status\":0,\"version\":\"20\",\"nowtime\":\"{nowtime}\",\"sendnum\":6,\"filedir\":\"{filedir}\",\"filezipdir\":\"{filezipdir}\",\"filesize\":512}}";

        // The file-URL request is answered by fileUrl (given the server and the path asked); the zip holds
        // <name>.txt with the full lines, and the delta is plain text.
        static LoopbackHttp Serve(Func<LoopbackHttp, string, string> fileUrl, string delta = "")
        {
            LoopbackHttp http = null;
            // http is assigned before any request reaches the handler, so the lambda can pass the
            // live server to fileUrl for building absolute URLs from its Url.
            http = new LoopbackHttp((path, body) =>
            {
                // The order of checks matters: the file-URL request is matched first, any other
                // path not ending in .zip gets the delta text, and only .zip paths get an archive.
                if (path.StartsWith("/addressbook/")) return fileUrl(http, path);
                if (!path.EndsWith(".zip")) return delta;
                // The archive is disposed before ToArray so its directory is written. The entry is
                // named after the requested zip, so /f/abX.zip holds abX.txt.
                var ms = new MemoryStream();
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create))
                using (var w = new StreamWriter(zip.CreateEntry(Path.GetFileNameWithoutExtension(path) + ".txt").Open()))
                    w.Write(Full);
                return ms.ToArray();
            });
            return http;
        }

        // As Login brings the address book up after the login reply.
        static Task<bool> Login()
        {
            // Uninit comes before init so each call starts the address book again on the current
            // resource directory.
            AddressbookManager.Call.UnInitAddressbook();
            AddressbookManager.Call.InitAddressbook();
            return AddressbookManager.Call.RequestUpdateCompanyContact();
        }

        /// <summary>
        /// Joins every match as DepartName_Name with commas; no match gives an empty string.
        /// </summary>
        static string Found(string mobile) => string.Join(",",
            AddressbookManager.Call.QueryPersonsByMobileSync(mobile).Select(p => p.DepartName + "_" + p.Name));

        /// <summary>
        /// A new GUID on each call gives each test its own zip path.
        /// </summary>
        static string Zip() => "/f/ab" + Guid.NewGuid().ToString("N") + ".zip";

        [Fact]
        public async Task Zip_import_then_delta_are_read_back_by_name_and_department()
        {
            TestEnv.NewResourceDir();
            string zip = Zip();
            // The delta renames e1 and d2, adds Zhao in Sales, deletes Wang and his link, and adds
            // g1 a second time.
            string delta = Person("m", "e1", "Li Lei", "13900000001") + Dept("m", "d2", "Service")
                + Person("a", "e3", "Zhao", "13900000003") + Link("a", "e3", "d1")
                + Person("d", "e2", "", "") + Link("d", "e2", "d2") + Group("a", "g1", "Team B");
            // Only the first request carries lasttime=0, so it gets the full zip stamped t1. Later
            // requests get the delta file stamped t2.
            using (var http = Serve((h, path) => path.Contains("lasttime=0&")
                ? Reply("t1", "", h.Url + zip + "|") : Reply("t2", h.Url + "/f/delta.txt", ""), delta))
            {
                Assert.True(await Login());
                Assert.Equal("Sales_Li", Found("13900000001"));
                Assert.Equal("Support_Wang", Found("13900000002"));
                Assert.Equal("t1", ConfigManager.LastCompanyContactUpdateTime);
                Assert.False(ConfigManager.IsGlobalUpdate);

                // The second login must ask with the stored time t1 and the current user's phone.
                Assert.True(await Login());
                Assert.Contains(http.Requests, r => r.PathAndQuery.Contains("lasttime=t1&phone=" + ConfigManager.CurrentUserName));
            }
            // These reads run after the server is disposed, so the results come from the local
            // tables.
            Assert.Equal("Sales_Li Lei", Found("13900000001"));
            Assert.Equal("", Found("13900000002"));
            Assert.Equal("Sales_Zhao", Found("13900000003"));
            Assert.Equal("Li Lei", AddressbookManager.Call.QueryPersonsNameSync("13900000001"));
            Assert.Equal(new[] { "Sales", "Service" }, AddressbookManager.Call.QueryDepartmentsInfoByParentID("0").Select(d => d.Name).OrderBy(n => n));
            Assert.Equal(new[] { "Li Lei", "Zhao" }, (await AddressbookManager.Call.QueryPersonsInfoByParentID(Global.YwEnterCode, "0")).Select(p => p.Name).OrderBy(n => n));
            Assert.Equal("t2", ConfigManager.LastCompanyContactUpdateTime);
            // A second add of a group replaces its row.
            Assert.Equal(new[] { "Team B" }, AddressbookManager.Call.QueryAllVirtualGroups(true).Select(g => g.GroupName));
        }

        [Fact]
        public async Task Error_or_empty_reply_leaves_the_tables_as_they_were()
        {
            TestEnv.NewResourceDir();
            string zip = Zip();
            string reply = null;
            using (Serve((h, path) => reply ?? Reply("t1", "", h.Url + zip)))
            {
                Assert.True(await Login());
                // A non-zero status and then an empty body must each make Login return false
                // without changing the data or the stored time.
                reply = "{\"status\":1,\"desc\":\"failed\"}";
                Assert.False(await Login());
                reply = "";
                Assert.False(await Login());
            }
            Assert.Equal("Support_Wang", Found("13900000002"));
            Assert.Equal(2, AddressbookManager.Call.QueryAllPersons().Count);
            Assert.Equal("t1", ConfigManager.LastCompanyContactUpdateTime);
        }
    }
}
