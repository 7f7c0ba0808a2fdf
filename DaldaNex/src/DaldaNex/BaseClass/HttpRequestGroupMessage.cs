/*
 * Builds JSON requests asking the server for the current user's messages in one group, posts them,
 * and turns the JSON replies into GroupMsgInfoArgs objects. Both download methods follow the same
 * path: take the next request id under a lock, write the request with JsonTextWriter, await
 * GetHttpResponse with an endpoint URL, then copy known fields from the reply.
 * DownLoadGroupMessageList sends version "1.0" and keeps only header fields such as file_url.
 * DownLoadGroupMessages sends version "2.0" to a second URL and also builds the message list.
 * Errors are caught and logged rather than thrown, so callers must check status on the returned
 * object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using DaldaNex.Helper;

namespace DaldaNex.BaseClass
{
    /// <summary>
    /// 下载群组消息HTTP请求处理
    /// </summary>
    public class HttpRequestGroupMessage : HttpWebRequestBase
    {
        #region 内部类详细定义
        /// <summary>
        /// 消息处理结果参数
        /// </summary>
        public class GroupMsgInfoArgs
        {
            /// <summary>
            /// 请求时传过去的id
            /// </summary>
            public string id { get; set; }
            /// <summary>
            /// "response"
            /// </summary>
            public string action { get; set; }
            /// <summary>
            /// "download_group_msg"
            /// </summary>
            public string type { get; set; }
            /// <summary>
            /// 状态  0成功； -1失败
            /// </summary>
            public int status { get; set; }
            /// <summary>
            /// 描述
            /// </summary>
            public string desc { get; set; }        
            /// <summary>
            /// 消息附件的实际地址
            /// </summary>
            public string file_url { get; set; }
            /// <summary>
            /// 群组消息列表
            /// </summary>
            public List<MsgInfo> messages { get; set; }
        }

        /// <summary>
        /// 消息列表详细定义
        /// </summary>
        public class MsgInfo
        {
            /// <summary>
            /// 消息唯一ID
            /// </summary>
            public string messageId { get; set; }
            /// <summary>
            /// 消息发送时间: yyyyMMddHHmiss
            /// </summary>
            public string sendTime { get; set; }
            /// <summary>
            /// 消息发送者,格式为:姓名(手机号.组织)
            /// </summary>
            public string sender { get; set; }
            /// <summary>
            /// 群组id
            /// </summary>
            public string groupId { get; set; }
            /// <summary>
            /// 消息体:此字段为xml文本
            /// </summary>
            public string body { get; set; }
        }
        #endregion

        /// <summary>
        /// 单例模式
        /// </summary>
        public static HttpRequestGroupMessage instance = new HttpRequestGroupMessage();

        /// <summary>
        /// Call returns whatever the public static field instance holds at that moment; since the
        /// field is assignable, Call is only as fixed as that field.
        /// </summary>
        public static HttpRequestGroupMessage Call { get { return instance; } }

        /// <summary>
        /// 下载群组消息列表
        /// </summary>
        /// <returns></returns>
        public async Task<GroupMsgInfoArgs> DownLoadGroupMessageList(string GroupID)
        {
            // Returned even on failure; callers see status -1 if the response is
            // empty or parsing throws.
            GroupMsgInfoArgs tmpGMI = new GroupMsgInfoArgs();
            try
            {
                // The counter is read and incremented inside the lock on mutex, so two concurrent
                // calls of these methods never take the same value; for example a counter at 7
                // gives the request id "7" and leaves 8 for the next call.
                string useId = "";
                lock (mutex)
                {
                    useId = (id++).ToString();
                }

                // sb collects the JSON text; it is read only after both using blocks end, once the
                // writer has written the closing brace.
                StringBuilder sb = new StringBuilder();
                using (StringWriter sw = new StringWriter(sb))
                    using (JsonWriter writer = new JsonTextWriter(sw)) 
                    {
                        // Indentation only adds whitespace between tokens; the fields the server
                        // receives are the same either way.
                        writer.Formatting = Formatting.Indented;
                        writer.WriteStartObject();
                        writer.WritePropertyName("version");
                        writer.WriteValue("1.0");
                        writer.WritePropertyName("id");
                        writer.WriteValue(useId);
                        writer.WritePropertyName("type");
                        writer.WriteValue("download_group_msg");
                        writer.WritePropertyName("action");
                        writer.WriteValue("request");
                        writer.WritePropertyName("username");
                        writer.WriteValue(ConfigManager.CurrentUserName);
                        writer.WritePropertyName("groupId");
                        writer.WriteValue(GroupID);
                        writer.WritePropertyName("startTime");
                        // The window starts at the fixed literal and ends at the local clock time,
                        // written with a 24-hour HH as 14 digits, so each call asks for the whole
                        // history up to now.
                        writer.WriteValue("20150101000000");
                        writer.WritePropertyName("endTime");
                        writer.WriteValue(DateTime.Now.ToString("yyyyMMddHHmmss"));
                        writer.WriteEndObject();
                    }
                string sbConect = sb.ToString();



                string RequestMsg = sbConect;
                // The awaited string is the raw reply body; null and empty are both handled by the
                // else branch below.
                string ret = await GetHttpResponse(ECUrl.Invoke.UrlDownLoadGroupMsg, RequestMsg);
                if (!String.IsNullOrEmpty(ret))
                {
                    // JObject.Parse throws if the reply is not a JSON object, which lands in the
                    // catch with status -1.
                    JObject Jobj = JObject.Parse(ret);
                    if (Jobj["id"] != null)
                    {
                        tmpGMI.id = Jobj["id"].ToString();
                    }
                    if (Jobj["action"] != null)
                    {
                        tmpGMI.action = Jobj["action"].ToString();
                    }
                    if (Jobj["status"] != null)
                    {
                        // status is read as text and parsed; a non-numeric value throws into the
                        // catch. A reply with no status key leaves the default 0, which callers
                        // read as success.
                        tmpGMI.status = int.Parse(Jobj["status"].ToString());
                    }
                    if (Jobj["desc"] != null)
                    {
                        tmpGMI.desc = Jobj["desc"].ToString();
                    }
                    if (Jobj["file_url"] != null)
                    {
                        tmpGMI.file_url = Jobj["file_url"].ToString();
                    }
                }
                else
                {
                    tmpGMI.status = -1;
                    tmpGMI.desc = "下载群组消息接口返回空。";
                }

                
            }
            catch (Exception ex)
            {
                // desc is not set here, so it may still be null; the exception message goes only
                // to the log.
                tmpGMI.status = -1;
                Global.Log.Error("下载群组消息失败，原因:" + ex.Message.ToString());
            }
            return tmpGMI;           
        }



        /// <summary>
        /// 下载绑定业务的群组消息
        /// </summary>
        /// <param name="GroupID"></param>
        /// <returns></returns>
        public async Task<GroupMsgInfoArgs> DownLoadGroupMessages(string GroupID)
        {
            // Like the first download method, this one sets status -1 when the response is
            // empty; unlike it, it fills the message list.
            GroupMsgInfoArgs tmpGMI = new GroupMsgInfoArgs();
            try
            {
                string useId = "";
                lock (mutex)
                {
                    useId = (id++).ToString();
                }

                StringBuilder sb = new StringBuilder();
                using (StringWriter sw = new StringWriter(sb))
                using (JsonWriter writer = new JsonTextWriter(sw))
                {
                    writer.Formatting = Formatting.Indented;
                    writer.WriteStartObject();
                    writer.WritePropertyName("version");
                    // Version "2.0" together with UrlDownLoadGroupMsgV2 is what sets this request
                    // apart from the first method's; the other fields and the time window are
                    // built the same way.
                    writer.WriteValue("2.0");
                    writer.WritePropertyName("id");
                    writer.WriteValue(useId);
                    writer.WritePropertyName("type");
                    writer.WriteValue("download_group_msg");
                    writer.WritePropertyName("action");
                    writer.WriteValue("request");
                    writer.WritePropertyName("username");
                    writer.WriteValue(ConfigManager.CurrentUserName);
                    writer.WritePropertyName("groupId");
                    writer.WriteValue(GroupID);
                    writer.WritePropertyName("startTime");
                    writer.WriteValue("20150101000000");
                    writer.WritePropertyName("endTime");
                    writer.WriteValue(DateTime.Now.ToString("yyyyMMddHHmmss"));
                    writer.WriteEndObject();
                }
                string sbConect = sb.ToString();
                string RequestMsg = sbConect;
                string ret = await GetHttpResponse(ECUrl.Invoke.UrlDownLoadGroupMsgV2, RequestMsg);
                string strForLog = ret;
                // An empty reply is logged and returned at once, so no parsing is attempted.
                if (string.IsNullOrEmpty(strForLog))
                {
                    tmpGMI.status = -1;
                    tmpGMI.desc = "下载群组消息接口返回空。";
                    Global.Log.Error(tmpGMI.desc);
                    return tmpGMI;
                }
                JObject jobjLog = JObject.Parse(strForLog);
                if (jobjLog["id"] != null)
                {
                    tmpGMI.id = jobjLog["id"].ToString();
                }

                if (jobjLog["status"] != null)
                {
                    // As above, a non-numeric status throws into the catch; a missing one leaves 0
                    // and parsing continues to the message list.
                    tmpGMI.status = int.Parse(jobjLog["status"].ToString());
                }
                if (jobjLog["desc"] != null)
                {
                    tmpGMI.desc = jobjLog["desc"].ToString();
                }

                if (jobjLog["action"] != null)
                {
                    tmpGMI.action = jobjLog["action"].ToString();
                }

                if (jobjLog["type"] != null)
                {
                    tmpGMI.type = jobjLog["type"].ToString();
                }

                // A non-zero status, such as -1 from the server, returns before the list is read,
                // so messages stays null; callers must check status before using messages.
                if (tmpGMI.status != 0)
                {
                    Global.Log.Error("下载群组消息失败:" + tmpGMI.desc);
                    return tmpGMI;
                }

                // 解析消息列表
                if (jobjLog["msgs"] != null)
                {
                    // The list is created only when the reply has "msgs": a reply without it
                    // leaves messages null, while an empty array gives an empty list.
                    tmpGMI.messages = new List<MsgInfo>();

                    // Re-parsing the token's text throws if "msgs" is not an array; the catch then
                    // returns the object with its header fields set and messages as an empty list.
                    JArray jsonData = JArray.Parse(jobjLog["msgs"].ToString());
                    for (int i = 0; i < jsonData.Count; i = i + 1)
                    {
                        // Each row is parsed again as its own object; a row that is not a JSON
                        // object throws and ends the loop with only the rows added so far.
                        JObject jsonRow = JObject.Parse(jsonData[i].ToString());
                        MsgInfo tmpMI = new MsgInfo();
                        // The reply's key "msgId" fills messageId; any missing key leaves that
                        // MsgInfo field null rather than skipping the row.
                        if (jsonRow["msgId"] != null)
                        {
                            tmpMI.messageId = jsonRow["msgId"].ToString();
                        }
                        if (jsonRow["sendTime"] != null)
                        {
                            tmpMI.sendTime = jsonRow["sendTime"].ToString();
                        }
                        if (jsonRow["sender"] != null)
                        {
                            tmpMI.sender = jsonRow["sender"].ToString();
                        }
                        if (jsonRow["groupId"] != null)
                        {
                            tmpMI.groupId = jsonRow["groupId"].ToString();
                        }
                        if (jsonRow["body"] != null)
                        {
                            tmpMI.body = jsonRow["body"].ToString();
                        }
                        // Rows keep the reply's order; no sorting or de-duplication by messageId
                        // is done.
                        tmpGMI.messages.Add(tmpMI);
                    }
                }

            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the returned object carries whatever
                // fields were filled before the failure.
                Global.Log.Error("下载群组消息异常原因:" + ex.Message.ToString());
            }
            return tmpGMI;
        }
    }
}
