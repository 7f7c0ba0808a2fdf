/*
 * Fetches three kinds of history track from the ticket web service through one shared singleton: a
 * question's flow, a short-process flow and an expert-finding track. Each method builds a JSON
 * body from the current token, the configured user name and one id, then posts it through
 * YwGetHttpResponse. It maps each FLOWLOCUS entry of the reply to a typed record. All three follow
 * the same result rules: null for an empty reply, a non-zero or missing status, an absent
 * FLOWLOCUS or any exception, and a list, possibly empty, when the status is 0.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;
using DaldaNex.Helper;

namespace DaldaNex
{
    namespace BaseClass
    {
        public class HttpRequestHistoryLocus : HttpWebRequestBase
        {
            /// <summary>
            /// The single shared instance that Call hands out; the field is public and writable, so
            /// assigning it changes what every later Call returns.
            /// </summary>
            public static HttpRequestHistoryLocus instance = new HttpRequestHistoryLocus();

            public static HttpRequestHistoryLocus Call
            {
                get
                {
                    return instance;
                }
            }

            /// <summary>
            /// Queries the flow track of one question. An empty list (FLOWLOCUS present with no
            /// entries) and null (any failure or an absent FLOWLOCUS) mean different things, so
            /// callers must check for both.
            /// </summary>
            public List<QuestionFlowLocus> QuestionFlowLocus(string questionId)
            {
                string myTokenId = Global.Ywtoken;

                // Starts empty so that a reply without a status field makes int.Parse below throw;
                // the catch then logs it and the method returns null, the same as a failing
                // status.
                string strStatus = string.Empty;

                try
                {
                    // The endpoint is a fixed path appended to ECUrl.Invoke.BaseUrl, so changing
                    // the base URL moves all three queries together.
                    string strurl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/queryFlowLocus";

                    JObject jobj = new JObject();
                    JArray jr = new JArray();
                    jobj.Add("token", myTokenId);
                    jobj.Add("phone_no", ConfigManager.CurrentUserName);
                    jobj.Add("question_id", questionId);
                    string strPara = jobj.ToString();

                    string strResult = YwGetHttpResponse(strurl, strPara, false);

                    if (string.IsNullOrEmpty(strResult))
                    {
                        return null;
                    }

                    // JObject.Parse throws for a reply that is not a JSON object, for example a
                    // bare array, and that also ends in the catch with a null result.
                    JObject jobjRoot = JObject.Parse(strResult);
                   
                    if (jobjRoot["status"] != null)
                    {
                        strStatus = jobjRoot["status"].ToString();
                    }
                  
                    // Only a status of exactly 0 continues: "0" goes on to the mapping, while "1"
                    // or "-3" returns null; a status text that is not an integer, such as "ok",
                    // throws into the catch.
                    if (int.Parse(strStatus) != 0)
                    {
                        return null;
                    }
                    
                    List<QuestionFlowLocus> qfl = null;
                    
                    // Without this key the method returns null even on status 0, not an empty
                    // list.
                    if (jobjRoot["FLOWLOCUS"] != null)
                    {
                        qfl = new List<QuestionFlowLocus>();

                        foreach (var item in jobjRoot["FLOWLOCUS"])
                        {
                            // Each property is copied only when its key exists, so an absent key
                            // leaves the record's default; a key present with JSON null yields an
                            // empty string through ToString.
                            QuestionFlowLocus tmp = new QuestionFlowLocus();
                            if (item["CUR_STATUS"] != null)
                            {
                                tmp.CUR_STATUS = item["CUR_STATUS"].ToString();
                            }

                            if (item["QUESTION_TO_NAME"] != null)
                            {
                                tmp.QUESTION_TO_NAME = item["QUESTION_TO_NAME"].ToString();
                            }

                            if (item["QUESTION_TO_DEPT"] != null)
                            {
                                tmp.QUESTION_TO_DEPT = item["QUESTION_TO_DEPT"].ToString();
                            }

                            if (item["QUESTION_TO_DEPT_NAME"] != null)
                            {
                                tmp.QUESTION_TO_DEPT_NAME = item["QUESTION_TO_DEPT_NAME"].ToString();
                            }

                            if (item["QUESTION_TO_GROUP_NAME"] != null)
                            {
                                tmp.QUESTION_TO_GROUP_NAME = item["QUESTION_TO_GROUP_NAME"].ToString();
                            }

                            if (item["QUESTION_DISPATHER_NAME"] != null)
                            {
                                tmp.QUESTION_DISPATHER_NAME = item["QUESTION_DISPATHER_NAME"].ToString();
                            }

                            if (item["QUESTION_DISPATHER_DEPT"] != null)
                            {
                                tmp.QUESTION_DISPATHER_DEPT = item["QUESTION_DISPATHER_DEPT"].ToString();
                            }

                            if (item["OPR_TYPE"] != null)
                            {
                                tmp.OPR_TYPE = item["OPR_TYPE"].ToString();
                            }

                            if (item["QUESTION_ID"] != null)
                            {
                                tmp.QUESTION_ID = item["QUESTION_ID"].ToString();
                            }

                            if (item["QUESTION_OWNER_DEPT"] != null)
                            {
                                tmp.QUESTION_OWNER_DEPT = item["QUESTION_OWNER_DEPT"].ToString();
                            }

                            if (item["QUESTION_OWNER_NAME"] != null)
                            {
                                tmp.QUESTION_OWNER_NAME = item["QUESTION_OWNER_NAME"].ToString();
                            }

                            if (item["QUESTION_BUSI_ID"] != null)
                            {
                                tmp.QUESTION_BUSI_ID = item["QUESTION_BUSI_ID"].ToString();
                            }

                            if (item["REASON"] != null)
                            {
                                tmp.REASON = item["REASON"].ToString();
                            }

                            if (item["IS_DEFAULT"] != null)
                            {
                                tmp.IS_DEFAULT = item["IS_DEFAULT"].ToString();
                            }

                            if (item["PRE_STATUS"] != null)
                            {
                                tmp.PRE_STATUS = item["PRE_STATUS"].ToString();
                            }

                            // DateTime.Parse reads the text with the current culture. An
                            // unreadable value, including the empty string produced from JSON
                            // null, throws. There is no per-entry catch, so the whole list is
                            // dropped and the method returns null.
                            if (item["SWITCH_DATA"] != null)
                            {
                                tmp.SWITCH_DATA = DateTime.Parse(item["SWITCH_DATA"].ToString());
                            }

                            qfl.Add(tmp);
                        }
                    }

                    // Still null here when FLOWLOCUS was absent.
                    return qfl;
                }
                catch (Exception ex)
                {
                    // Only the method name and the exception message are logged; the caller sees
                    // nothing but the null result below.
                    Global.Log.Error(" functon [" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                }
                return null;
            }

            /// <summary>
            /// Follows the same request and result rules as QuestionFlowLocus against the
            /// short-flow endpoint, but sends the id under the key sid instead of question_id.
            /// </summary>
            public List<ShortProcessFlowLocus> ShortProcessFlowLocus(string questionId)
            {
                string myTokenId = Global.Ywtoken;

                string strStatus = string.Empty;

                try
                {
                    // The path goes to a different service under the same base URL, while the
                    // reply still uses the FLOWLOCUS key.
                    string strurl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/spservice/queryShortFlowTrack";

                    JObject jobj = new JObject();
                    JArray jr = new JArray();
                    jobj.Add("token", myTokenId);
                    jobj.Add("phone_no", ConfigManager.CurrentUserName);
                    jobj.Add("sid", questionId);
                    string strPara = jobj.ToString();

                    string strResult = YwGetHttpResponse(strurl, strPara, false);

                    if (string.IsNullOrEmpty(strResult))
                    {
                        return null;
                    }

                    JObject jobjRoot = JObject.Parse(strResult);

                    if (jobjRoot["status"] != null)
                    {
                        strStatus = jobjRoot["status"].ToString();
                    }

                    if (int.Parse(strStatus) != 0)
                    {
                        return null;
                    }

                    List<ShortProcessFlowLocus> qfl = null;

                    if (jobjRoot["FLOWLOCUS"] != null)
                    {
                        qfl = new List<ShortProcessFlowLocus>();

                        foreach (var item in jobjRoot["FLOWLOCUS"])
                        {
                            ShortProcessFlowLocus tmp = new ShortProcessFlowLocus();
                            
                            if (item["SID"] != null)
                            {
                                tmp.SID = item["SID"].ToString();
                            }

                            if (item["SP_NAME"] != null)
                            {
                                tmp.SP_NAME = item["SP_NAME"].ToString();
                            }

                            if (item["SERIAL_NO"] != null)
                            {
                                tmp.SERIAL_NO = item["SERIAL_NO"].ToString();
                            }

                            if (item["PRE_STATUS"] != null)
                            {
                                tmp.PRE_STATUS = item["PRE_STATUS"].ToString();
                            }

                            if (item["CREATOR_NAME"] != null)
                            {
                                tmp.CREATOR_NAME = item["CREATOR_NAME"].ToString();
                            }

                            if (item["CUR_STATUS"] != null)
                            {
                                tmp.CUR_STATUS = item["CUR_STATUS"].ToString();
                            }

                            // FLOW_TIME is the only date in this record, and a value that cannot
                            // be parsed discards the whole list as described above.
                            if (item["FLOW_TIME"] != null)
                            {
                                tmp.FLOW_TIME = DateTime.Parse(item["FLOW_TIME"].ToString());
                            }

                            if (item["OPR_TYPE"] != null)
                            {
                                tmp.OPR_TYPE = item["OPR_TYPE"].ToString();
                            }

                            if (item["PRE_HANDLER"] != null)
                            {
                                tmp.PRE_HANDLER = item["PRE_HANDLER"].ToString();
                            }

                            if (item["PRE_HANDLER_NAME"] != null)
                            {
                                tmp.PRE_HANDLER_NAME = item["PRE_HANDLER_NAME"].ToString();
                            }

                            if (item["CUR_HANDLER"] != null)
                            {
                                tmp.CUR_HANDLER = item["CUR_HANDLER"].ToString();
                            }

                            if (item["CUR_HANDLER_NAME"] != null)
                            {
                                tmp.CUR_HANDLER_NAME = item["CUR_HANDLER_NAME"].ToString();
                            }

                            if (item["REASON"] != null)
                            {
                                tmp.REASON = item["REASON"].ToString();
                            }

                            qfl.Add(tmp);
                        }
                    }
                    return qfl;
                }
                catch (Exception ex)
                {
                    Global.Log.Error(" functon [" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                }
                return null;
            }

            /// <summary>
            /// Queries the expert-finding track for a group id with the same status and FLOWLOCUS
            /// rules; each entry carries only NAME, ACCESS_TIME and TYPE.
            /// </summary>
            public List<FindExpertFlowLocus> FindExpertFlowLocus(string group_id)
            {
                string myTokenId = Global.Ywtoken;

                string strStatus = string.Empty;

                try
                {
                    string strurl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/expertService/queryFindExpertTrack";

                    JObject jobj = new JObject();
                    JArray jr = new JArray();
                    jobj.Add("token", myTokenId);
                    jobj.Add("phone_no", ConfigManager.CurrentUserName);
                    jobj.Add("group_id", group_id);
                    string strPara = jobj.ToString();

                    string strResult = YwGetHttpResponse(strurl, strPara, false);

                    if (string.IsNullOrEmpty(strResult))
                    {
                        return null;
                    }

                    JObject jobjRoot = JObject.Parse(strResult);

                    if (jobjRoot["status"] != null)
                    {
                        strStatus = jobjRoot["status"].ToString();
                    }

                    if (int.Parse(strStatus) != 0)
                    {
                        return null;
                    }

                    List<FindExpertFlowLocus> qfl = null;

                    if (jobjRoot["FLOWLOCUS"] != null)
                    {
                        qfl = new List<FindExpertFlowLocus>();

                        foreach (var item in jobjRoot["FLOWLOCUS"])
                        {
                            FindExpertFlowLocus tmp = new FindExpertFlowLocus();

                            // An entry with none of the three keys still adds a record holding
                            // only default values.
                            if (item["NAME"] != null)
                            {
                                tmp.NAME = item["NAME"].ToString();
                            }

                            if (item["ACCESS_TIME"] != null)
                            {
                                // An unparsable ACCESS_TIME throws, drops every entry and returns
                                // null.
                                tmp.ACCESS_TIME = DateTime.Parse(item["ACCESS_TIME"].ToString());
                            }

                            if (item["TYPE"] != null)
                            {
                                tmp.TYPE = item["TYPE"].ToString();
                            }

                            qfl.Add(tmp);
                        }
                    }
                    return qfl;
                }
                catch (Exception ex)
                {
                    Global.Log.Error(" functon [" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                }
                return null;
            }
        }
    }
}
