/*
 * Builds JSON requests for chatroom creation, member invitation, member removal, room destruction
 * and a device customization query, and sends each to a configured server URL through
 * GetHttpResponse. Each reply is parsed as a JSON object, and its status, desc and related fields
 * are copied into the returned result. Every call takes a fresh request id from the shared id
 * counter under the mutex lock, so concurrent calls are numbered apart. Exceptions are not thrown
 * to the caller: each method logs them and reports status 1. The two create methods build their
 * JSON by string concatenation with escaped values, and the other methods use JsonTextWriter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Management;


using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DaldaNex
{
    using BaseClass;

    public partial class MyHttpClient : HttpWebRequestBase
    {
        /// <summary>
        /// Turns a value into a quoted, escaped JSON string literal for splicing into hand-built
        /// JSON, so quotes or backslashes in user text cannot break the message. For example, a"b
        /// becomes "a\"b" with the surrounding quotes included. A null becomes two quote
        /// characters, an empty JSON string.
        /// </summary>
        private static string ToJsonString(string value)
        {
            return JsonConvert.ToString(value ?? "");
        }
        /// <summary>
        /// Sends a version 2.0 group-creation request that includes the app id and a sys_target
        /// picked by category. It returns the server's status, desc and groupId, or status 1 with
        /// the exception message if anything fails.
        /// </summary>
        public async Task<RequestCreateChatroomEventArgs> RequestCreateChatroomAsync(
            string account, string subject, string size, string type, string location)
        {
            RequestCreateChatroomEventArgs e = new RequestCreateChatroomEventArgs();

            try
            {
                string id = "";

                // Post-increment inside the lock hands each caller a distinct id. If the counter
                // is 5, this request is sent with "5" and the next caller gets "6".
                lock (mutex)
                {
                    id = (this.id++).ToString();
                }

                string msg = "{";
                msg += "\"version\":\"2.0\",";
                msg += ("\"id\":\"" + id + "\",");
                msg += "\"type\":\"m1_group_add\",";
                msg += "\"action\":\"request\",";
                // Every user-supplied field passes through ToJsonString, while the fixed fields
                // are written as literal JSON text.
                msg += ("\"subject\":" + ToJsonString(subject) + ",");
                msg += ("\"size\":" + ToJsonString(size) + ",");
                msg += ("\"category\":" + ToJsonString(type) + ",");
                msg += ("\"place\":" + ToJsonString(location) + ",");
                msg += ("\"geo\":\"\",");
                msg += ("\"introduct\":\"\",");
                msg += ("\"creator\":" + ToJsonString(account) + ",");
                msg += ("\"appid\":" + ToJsonString(Global.APPID) + ",");
                // The category text selects one of two fixed sys_target values. Any other
                // category, including null, sends an empty sys_target.
                if (type == "内部交流")
                {
                    msg += ("\"sys_target\":\"yx_e8d9b0a1a9379d68\",");
                }
                else if (type == "客户服务")
                {
                    msg += ("\"sys_target\":\"yx_27177aee5da0081c\",");
                }
                else
                {
                    msg += ("\"sys_target\":\"\",");
                }
                msg += ("\"sys_flag\":\"true\",");
                msg += "}";

                // The reply text is parsed directly, with no empty check. An empty or non-JSON
                // reply makes JObject.Parse throw, which reaches the catch block and becomes
                // status 1.
                string content = await GetHttpResponse(ECUrl.Invoke.UrlChatroomServer, msg);

                string postStatus = content;
                JObject result = JObject.Parse(postStatus);
                // Each field is copied only when present. A missing field leaves the
                // RequestCreateChatroomEventArgs default in place. A non-integer status makes
                // int.Parse throw, which also ends in the catch block.
                if (result["status"] != null)
                    e.Status = int.Parse(result["status"].ToString());
                if (result["desc"] != null)
                    e.Desc = result["desc"].ToString();
                if (result["groupId"] != null)
                    e.RoomJid = result["groupId"].ToString();
            }
            catch (Exception ex)
            {
                // Status 1 is the failure code used throughout this file. Desc carries the
                // exception text so callers can show why the call failed.
                e.Status = 1;
                e.Desc = ex.Message.ToString();
                Global.Log.Error("create chatroom failed,the reason is:" + ex.Message.ToString());
            }

            return e;
        }

        /// <summary>
        /// Sends the same group-creation message type as RequestCreateChatroomAsync, but with
        /// version 1.0, no appid and no sys_target. It adds group_prefix only when that value is
        /// non-empty. Reply handling and failure reporting match the other create method.
        /// </summary>
        public async Task<RequestCreateChatroomEventArgs> InviteCreateChatroomAsync(
            string account, string subject, string size, string type, string location, string group_prefix)
        {
            RequestCreateChatroomEventArgs e = new RequestCreateChatroomEventArgs();

            try
            {
                string id = "";

                lock (mutex)
                {
                    id = (this.id++).ToString();
                }

                string msg = "{";
                msg += "\"version\":\"1.0\",";
                msg += ("\"id\":\"" + id + "\",");
                msg += "\"type\":\"m1_group_add\",";
                msg += "\"action\":\"request\",";
                msg += ("\"subject\":" + ToJsonString(subject) + ",");
                msg += ("\"size\":" + ToJsonString(size) + ",");
                msg += ("\"category\":" + ToJsonString(type) + ",");
                msg += ("\"place\":" + ToJsonString(location) + ",");
                msg += ("\"geo\":\"\",");
                msg += ("\"introduct\":\"\",");
                msg += ("\"creator\":" + ToJsonString(account) + ",");
                // A null or empty prefix leaves the group_prefix key out of the message entirely
                // rather than sending an empty value.
                if (!string.IsNullOrEmpty(group_prefix))
                {
                    msg += ("\"group_prefix\":" + ToJsonString(group_prefix) + ",");
                }
                msg += ("\"sys_flag\":\"true\",");
                msg += "}";

                string content = await GetHttpResponse(ECUrl.Invoke.UrlChatroomServer, msg);

                string postStatus = content;
                JObject result = JObject.Parse(postStatus);
                if (result["status"] != null)
                    e.Status = int.Parse(result["status"].ToString());
                if (result["desc"] != null)
                    e.Desc = result["desc"].ToString();
                if (result["groupId"] != null)
                    e.RoomJid = result["groupId"].ToString();
            }
            catch (Exception ex)
            {
                e.Status = 1;
                e.Desc = ex.Message.ToString();
                Global.Log.Error("create chatroom failed,the reason is:" + ex.Message.ToString());
            }

            return e;
        }

        /// <summary>
        /// Asks the chatroom server to add members to a room and returns the server's integer
        /// status. The status starts at 1, so an exception or an empty reply both come back as 1.
        /// </summary>
        public async Task<int> InvitationPersonInChatroom(string roomjid, string account, List<string> members)
        {
            int status = 1;

            try
            {
                string id = "";

                lock (mutex)
                {
                    id = (this.id++).ToString();
                }

                StringBuilder sb = new StringBuilder();
                StringWriter sw = new StringWriter(sb);
                // Disposing the writer at the end of this block completes the JSON, and the text
                // stays readable from sb afterwards.
                using (JsonWriter writer = new JsonTextWriter(sw))
                {
                    writer.Formatting = Newtonsoft.Json.Formatting.Indented;

                    writer.WriteStartObject();
                    writer.WritePropertyName("version");
                    writer.WriteValue("1.0");
                    writer.WritePropertyName("id");
                    writer.WriteValue(id);
                    writer.WritePropertyName("type");
                    writer.WriteValue("m1_chatroom_member_add");
                    writer.WritePropertyName("action");
                    writer.WriteValue("request");
                    writer.WritePropertyName("roomJID");
                    writer.WriteValue(roomjid);

                    writer.WritePropertyName("userJID");
                    // Plain account names become JIDs by appending "@" and the XMPP client's IM
                    // server. For example, account u1 on server srv becomes u1@srv. The same rule
                    // applies to each member below.
                    writer.WriteValue(account + "@" + Global.XMPPClient.IM_Server);
                    writer.WritePropertyName("sysflag");
                    writer.WriteValue("true");

                    writer.WritePropertyName("memberlist");
                    writer.WriteStartArray();
                    // Every member is added with role "member". An empty list sends an empty
                    // memberlist array, and a null list throws and returns 1.
                    foreach (string mem in members)
                    {
                        writer.WriteStartObject();
                        writer.WritePropertyName("memberJID");
                        writer.WriteValue(mem + "@" + Global.XMPPClient.IM_Server);
                        writer.WritePropertyName("role");
                        writer.WriteValue("member");
                        writer.WriteEndObject();
                    }
                    writer.WriteEndArray();

                    writer.WriteEndObject();
                }

                string msg = sb.ToString();
                sw.Close();

                string content = await GetHttpResponse(ECUrl.Invoke.UrlChatroomServer, msg);

                string postStatus = content;
                // An empty reply returns 1 before parsing, so the parse exception and its log
                // entry are avoided.
                if (string.IsNullOrEmpty(postStatus)) return 1;

                JObject result = JObject.Parse(postStatus);
                if (result["status"] != null)
                    status = int.Parse(result["status"].ToString());
            }
            catch (Exception ex)
            {
                Global.Log.Error("request to add chatroom member failed,the reason is:" + ex.Message.ToString());
            }

            return status;
        }

        /// <summary>
        /// Sends a leave request for one member of a room on behalf of opAccount and returns the
        /// server status, which defaults to 1 on failure or on an empty reply.
        /// </summary>
        public async Task<int> RemoveMemberFromChatroom(string roomjid, string opAccount, string removeAccount)
        {
            int status = 1;

            try
            {
                string id = "";

                lock (mutex)
                {
                    id = (this.id++).ToString();
                }

                StringBuilder sb = new StringBuilder();
                StringWriter sw = new StringWriter(sb);
                using (JsonWriter writer = new JsonTextWriter(sw))
                {
                    writer.Formatting = Newtonsoft.Json.Formatting.Indented;

                    writer.WriteStartObject();
                    writer.WritePropertyName("version");
                    writer.WriteValue("1.0");
                    writer.WritePropertyName("id");
                    writer.WriteValue(id);
                    writer.WritePropertyName("type");
                    writer.WriteValue("m1_chatroom_leave");
                    writer.WritePropertyName("action");
                    writer.WriteValue("request");
                    writer.WritePropertyName("roomJID");
                    writer.WriteValue(roomjid);

                    writer.WritePropertyName("userJID");
                    // Only the operator is given the "@" plus server suffix here. removeAccount is
                    // sent exactly as passed, so callers must supply it in whatever form the
                    // server expects for memberJID.
                    writer.WriteValue(opAccount + "@" + Global.XMPPClient.IM_Server);
                    writer.WritePropertyName("memberJID");
                    writer.WriteValue(removeAccount);

                    writer.WriteEndObject();
                }

                string msg = sb.ToString();
                sw.Close();

                string content = await GetHttpResponse(ECUrl.Invoke.UrlChatroomServer, msg);

                string postStatus = content;
                if (string.IsNullOrEmpty(postStatus)) return 1;

                JObject result = JObject.Parse(postStatus);
                if (result["status"] != null)
                    status = int.Parse(result["status"].ToString());
            }
            catch (Exception ex)
            {
                // The log line names the member being removed, which helps tell apart failures
                // when several removals run at once.
                Global.Log.Error("request to kick chatroom member " + removeAccount + " off failed,the reason is:" + ex.Message.ToString());
            }

            return status;

        }

        /// <summary>
        /// Sends a destroy request for a room and returns a MyEventArgs holding the server's status
        /// and desc. The account is sent under "user" without a server suffix.
        /// </summary>
        public async Task<MyEventArgs> DestroyChatroom(string roomJid, string account)
        {
            MyEventArgs e = new MyEventArgs();

            try
            {
                string id = "";

                lock (mutex)
                {
                    id = (this.id++).ToString();
                }

                StringBuilder sb = new StringBuilder();
                StringWriter sw = new StringWriter(sb);
                using (JsonWriter writer = new JsonTextWriter(sw))
                {
                    writer.Formatting = Newtonsoft.Json.Formatting.Indented;

                    writer.WriteStartObject();
                    writer.WritePropertyName("version");
                    writer.WriteValue("1.0");
                    writer.WritePropertyName("id");
                    writer.WriteValue(id);
                    writer.WritePropertyName("type");
                    writer.WriteValue("m1_group_destroy");
                    writer.WritePropertyName("action");
                    writer.WriteValue("request");
                    writer.WritePropertyName("roomJID");
                    writer.WriteValue(roomJid);
                    writer.WritePropertyName("user");
                    writer.WriteValue(account);
                    writer.WritePropertyName("sysflag");
                    writer.WriteValue("true");
                    writer.WriteEndObject();
                }

                string msg = sb.ToString();
                sw.Close();

                string content = await GetHttpResponse(ECUrl.Invoke.UrlChatroomServer, msg);

                string postStatus = content;
                // On an empty reply, e is returned untouched, so its Status and ErrorMsg keep
                // whatever defaults MyEventArgs gives them rather than the 1 set in the catch
                // block.
                if (string.IsNullOrEmpty(postStatus)) return e;

                JObject result = JObject.Parse(postStatus);
                if (result["status"] != null)
                {
                    e.Status = int.Parse(result["status"].ToString());
                }
                if (result["desc"] != null)
                {
                    e.ErrorMsg = result["desc"].ToString();
                }

            }
            catch (Exception ex)
            {
                Global.Log.Error("destroy chatroom failed,the reason is:" + ex.Message.ToString());
                e.Status = 1;
                e.ErrorMsg = ex.Message.ToString();
            }
            return e;

        }

        /// <summary>
        /// Queries the customization info for the PC device type of the given user, posting to the
        /// terminal customization URL instead of the chatroom server. The caller's time value is
        /// sent as currVersion, and the reply's currVersion is returned in optime.
        /// </summary>
        public async Task<DeviceCustomInfoArgs> QueryDeviceCustomInfo(string username, string time)
        {

            DeviceCustomInfoArgs e = new DeviceCustomInfoArgs();
            // Status is preset to 1, so an empty reply returned early below is still reported as a
            // failure.
            e.status = 1;

            try
            {
                string id = "";

                lock (mutex)
                {
                    id = (this.id++).ToString();
                }

                StringBuilder sb = new StringBuilder();
                StringWriter sw = new StringWriter(sb);
                using (JsonWriter writer = new JsonTextWriter(sw))
                {
                    writer.Formatting = Newtonsoft.Json.Formatting.Indented;

                    writer.WriteStartObject();
                    writer.WritePropertyName("version");
                    writer.WriteValue("1.0");
                    writer.WritePropertyName("id");
                    writer.WriteValue(id);
                    writer.WritePropertyName("type");
                    writer.WriteValue("get_terminal_cstm");
                    writer.WritePropertyName("action");
                    writer.WriteValue("request");
                    writer.WritePropertyName("appid");
                    writer.WriteValue(Global.APPID);
                    writer.WritePropertyName("deviceType");
                    writer.WriteValue("pc");
                    writer.WritePropertyName("username");
                    writer.WriteValue(username);
                    writer.WritePropertyName("currVersion");
                    writer.WriteValue(time);
                    writer.WriteEndObject();
                }

                string msg = sb.ToString();
                sw.Close();

                string content = await GetHttpResponse(ECUrl.Invoke.UrlGetTerMinalCstm, msg);

                string postStatus = content;
                if (string.IsNullOrEmpty(postStatus)) return e;

                JObject result = JObject.Parse(postStatus);
                if (result["status"] != null)
                    e.status = int.Parse(result["status"].ToString());
                if (result["desc"] != null)
                    e.desc = result["desc"].ToString();
                // The url and currVersion fields are only filled when the server includes them.
                // Callers should check status before relying on url or optime.
                if (result["url"] != null)
                    e.url = result["url"].ToString();
                if (result["currVersion"] != null)
                    e.optime = result["currVersion"].ToString();

            }
            catch (Exception ex)
            {
                // Status is forced back to 1 even if the reply's status was already parsed before
                // a later field failed.
                e.status = 1;
                Global.Log.Error("query device custom info failed,the reason is:" + ex.Message.ToString());
            }

            return e;

        }

    }
}
