/*
 * Sends JSON requests to the chatroom server, built with a JsonTextWriter. One call lists a room's
 * members and resolves each member's display name. The other registers the user as a room member
 * and, once the server accepts, hands the join to the XMPP client. Both take a request id from a
 * shared counter under a lock and report the server's status, which defaults to 1 when none is
 * obtained.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using DaldaNex.Helper;

namespace DaldaNex
{
    namespace BaseClass
    {
        /// <summary>
        /// Result of the member query; status starts at 1 so any path that never reads a server
        /// status reports failure, and MemberList starts as an empty list rather than null.
        /// </summary>
        public class QueryChatroomMembersEventArgs
        {
            private List<ChatroomMemberInfo> _memberlist = new List<ChatroomMemberInfo>();

            public int status { set; get; }

            public string desc { set; get; }

            public string RoomJid { set; get; }

            public List<ChatroomMemberInfo> MemberList { get { return _memberlist; } set { _memberlist = value; } }

            public QueryChatroomMembersEventArgs()
            {
                status = 1;
            }
        }

        public class HttpRequestMemberInfo : HttpWebRequestBase
        {
            public static HttpRequestMemberInfo instance = new HttpRequestMemberInfo();

            public static HttpRequestMemberInfo Call
            {
                get
                {
                    return instance;
                }
            }

            /// <summary>
            /// Always returns an args object carrying the room JID. Members are added in the
            /// server's order, and an entry that fails to parse or resolve is logged and skipped,
            /// so the list can be shorter than the server's memberlist.
            /// </summary>
            public async Task<QueryChatroomMembersEventArgs> RequestQueryChatroomMembers(string roomjid)
            {
                QueryChatroomMembersEventArgs memberquery_args = new QueryChatroomMembersEventArgs();
                memberquery_args.RoomJid = roomjid;

                try
                {
                    string strID = "";
                    // The id is read and incremented under the mutex, so requests that go through
                    // this lock never share a value; a counter at 7 gives "7" here and leaves 8
                    // for the next request.
                    lock (mutex) { strID = id++.ToString(); }

                    StringBuilder sb = new StringBuilder();
                    StringWriter sw = new StringWriter(sb);

                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                        writer.Formatting = Formatting.Indented;
                        writer.WriteStartObject();
                        writer.WritePropertyName("version");
                        writer.WriteValue("1.0");
                        writer.WritePropertyName("id");
                        writer.WriteValue(strID);
                        writer.WritePropertyName("type");
                        writer.WriteValue("m1_chatroom_members_query");
                        writer.WritePropertyName("action");
                        writer.WriteValue("request");
                        writer.WritePropertyName("roomJID");
                        writer.WriteValue(roomjid);
                        writer.WriteEndObject();
                    }
                    // The using block has already ended the writer, so the JSON text in sb is
                    // complete before it is sent.
                    string strPara = sb.ToString();
                    sw.Close();
                    string strResult = await GetHttpResponse(ECUrl.Invoke.UrlChatroomServer, strPara);

                    if (string.IsNullOrEmpty(strResult))
                    {
                        return memberquery_args;
                    }

                    JObject jobj = JObject.Parse(strResult);
                    // Without a status field the args keep status 1; a non-integer status throws
                    // into the outer catch, which also leaves status 1 and an empty member list.
                    if (jobj["status"] != null)
                    {
                        memberquery_args.status = int.Parse(jobj["status"].ToString());
                    }

                    if (jobj["memberlist"] != null)
                    {
                        // memberlist is reparsed as an array, so a value that is not a JSON array
                        // throws to the outer catch and no members are returned.
                        JArray array = JArray.Parse(jobj["memberlist"].ToString());

                        for (int i = 0; i < array.Count; i++)
                        {
                            // The per-entry catch keeps one bad member from dropping the ones
                            // after it.
                            try
                            {
                                JObject jobchatroom = JObject.Parse(array[i].ToString());

                                ChatroomMemberInfo memberinfo = new ChatroomMemberInfo();

                                if (jobchatroom["userJID"] != null)
                                {
                                    memberinfo.UserJID = jobchatroom["userJID"].ToString();
                                }
                                if (jobchatroom["role"] != null)
                                {
                                    memberinfo.UserRole = jobchatroom["role"].ToString();
                                }
                                // The name lookup uses only the text before the first @; for
                                // example "abc@server" becomes "abc", and a JID with no @ is used
                                // whole.
                                string name = memberinfo.UserJID;
                                if (name.IndexOf("@") >= 0)
                                {
                                    name = name.Substring(0, name.IndexOf("@"));
                                }

                                // Each lookup is awaited in turn, so members are resolved one
                                // after another rather than in parallel.
                                memberinfo.Nick = await AddressbookManager.Call.QueryPersonsName(name);

                                memberquery_args.MemberList.Add(memberinfo);
                            }catch(Exception ex)
                            {
                                Global.Log.Error(ex.Message.ToString());
                            }
                           
                        }
                    }
                }
                catch (Exception ex)
                {
                    Global.Log.Error("query chatroom members failed,the reason is:"+ex.Message.ToString());
                }
                return memberquery_args;
            }

            /// <summary>
            /// 自己加入聊天室：服务器上登记为成员，再以 MUC presence 进入房间
            /// </summary>
            public async Task<int> RequestJoinChatRoom(string roomjid, string account, MemberInfo info)
            {
                // 1 is returned when there is no reply, no status field or an exception before
                // parsing; otherwise the server's value replaces it.
                int status = 1;
                try
                {
                    string strID = "";
                    lock (mutex) { strID = id++.ToString(); }

                    StringBuilder sb = new StringBuilder();
                    StringWriter sw = new StringWriter(sb);
                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                        writer.Formatting = Formatting.Indented;
                        writer.WriteStartObject();
                        writer.WritePropertyName("version");
                        writer.WriteValue("1.0");
                        writer.WritePropertyName("id");
                        writer.WriteValue(strID);
                        writer.WritePropertyName("type");
                        writer.WriteValue("m1_chatroom_member_add");
                        writer.WritePropertyName("action");
                        writer.WriteValue("request");
                        writer.WritePropertyName("roomJID");
                        writer.WriteValue(roomjid);
                        writer.WritePropertyName("userJID");
                        // userJID is built from the joining account and memberJID from
                        // info.UserName, both with the XMPP client's IM_Server as the domain;
                        // sysflag is sent as the string "true", not a boolean.
                        writer.WriteValue(account + "@" + Global.XMPPClient.IM_Server);
                        writer.WritePropertyName("sysflag");
                        writer.WriteValue("true");
                        writer.WritePropertyName("memberlist");
                        writer.WriteStartArray();
                        writer.WriteStartObject();
                        writer.WritePropertyName("memberJID");
                        writer.WriteValue(info.UserName + "@" + Global.XMPPClient.IM_Server);
                        writer.WritePropertyName("nick");
                        writer.WriteValue(info.MyNickName);
                        writer.WritePropertyName("role");
                        writer.WriteValue("member");
                        writer.WriteEndObject();
                        writer.WriteEndArray();
                        writer.WriteEndObject();
                    }
                    string strPara = sb.ToString();
                    sw.Close();
                    string strResult = await GetHttpResponse(ECUrl.Invoke.UrlChatroomServer, strPara);
                    if (string.IsNullOrEmpty(strResult))
                    {
                        return status;
                    }
                    JObject jobj = JObject.Parse(strResult);
                    if (jobj["status"] != null)
                    {
                        status = int.Parse(jobj["status"].ToString());
                    }
                    // A non-zero status skips the XMPP step, and the server's status is returned
                    // either way.
                    if (status == 0)
                    {
                        Global.XMPPClient.RequestJoinChatroom(roomjid, account + "@" + Global.XMPPClient.IM_Server);
                    }
                }
                catch (Exception ex)
                {
                    // If the XMPP call throws, status already holds 0 and that value is returned
                    // after logging.
                    Global.Log.Error("join chatroom failed,the reason is:" + ex.Message.ToString());
                }
                return status;
            }
        }
    }
}
