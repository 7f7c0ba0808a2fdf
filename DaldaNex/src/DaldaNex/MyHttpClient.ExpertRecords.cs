/*
 * Part of MyHttpClient covering two expert-service requests. One fetches the group records for an
 * expert phone number and converts them into message-center records. The other reports a
 * problem-bill id, expert-group id or short-process number to the dispatcher endpoint. Both post a
 * JSON body with the global token and the current user through YwGetHttpResponse and treat a
 * nonzero or missing "status" as failure. Both turn every exception into a log entry and a null or
 * false result. Neither awaits anything, so both run synchronously even though they return tasks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using DaldaNex.DataModel;
using DaldaNex.Helper;
using DaldaNex.BaseClass;
using agsXMPP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;



namespace DaldaNex
{
    public partial class MyHttpClient : HttpWebRequestBase
    {
        public delegate void CompanyContactUpdateFinishedEventHandler(object sender);
        /// <summary>
        /// 获取专家群组记录
        /// </summary>
        /// <param name="expertphone"></param>
        /// <returns></returns>
        public async Task<List<MessageCenterRecord>> GetExpertRecoardInfo(string expertphone)
        {
            // Returns null for an empty phone, an empty reply, a nonzero status, a missing
            // "result" array or any exception. Otherwise it returns the converted records.
            try
            {
                if (string.IsNullOrEmpty(expertphone))
                {
                    return null;
                }
                String strUrl = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/expertService/queryExpertGroupList";
                string token = Global.Ywtoken;
                JObject postDataobj = new JObject();
                postDataobj.Add("token", token);
                postDataobj.Add("phone_no", ConfigManager.CurrentUserName);
                postDataobj.Add("phone", expertphone);
                string postData = postDataobj.ToString();
                string response = YwGetHttpResponse(strUrl, postData);
                if (string.IsNullOrEmpty(response))
                {
                    return null;
                }

                JObject accountinfo = JObject.Parse(response);

                // When the reply has no "status", the empty string fails int.Parse and the outer
                // catch turns that into null. So, unlike the bulletin client, a missing status
                // counts as failure here.
                string status = "";
                if (accountinfo["status"] != null)
                    status = accountinfo["status"].ToString();
                if (int.Parse(status) != 0)
                {
                    return null;
                }
               

                if (accountinfo["result"] != null)
                {
                    List<MessageCenterRecord> infos = new List<MessageCenterRecord>();
                    // Each element is mapped into a FindExpert and converted with Convert. An
                    // element that fails inside the inner try is logged and skipped, so the list
                    // can be shorter than the array. An element that is not a JSON object fails
                    // the foreach cast outside that try, and the whole call returns null.
                    foreach (JObject o in accountinfo["result"])
                    {
                        try
                        {
                            FindExpert info = new FindExpert();
                            if (o["GROUP_ID"] != null)
                            {
                                info.ImGroupId = o["GROUP_ID"].ToString();
                            }

                            if (o["CREATE_TIME"] != null)
                            {
                                info.CreateTime = o["CREATE_TIME"].ToString();
                            }

                            // CREATE_TIMES is a separate key from CREATE_TIME and fills
                            // CreateTimeL.
                            if (o["CREATE_TIMES"] != null)
                            {
                                info.CreateTimeL = o["CREATE_TIMES"].ToString();
                            }

                            if (o["TITLE"] != null)
                            {
                                info.CreatorName = o["TITLE"].ToString();
                            }

                            if (o["STATUS"] != null)
                            {
                                info.State = o["STATUS"].ToString();
                            }

                            infos.Add(info.Convert());
                        }
                        catch (Exception ex)
                        {
                            Global.Log.Error("get FindExpert List failed,the reason is:" + ex.Message.ToString());
                        }
                    }

                    return infos;
                }

                return null;
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());
                return null;
            }
        }




        public delegate void DownloadPhotoEventHandler(object sender, DownloadPhotoEventArgs e);


        /// <summary>
        /// Posts the keyword as "qsg" together with the type code to dispatcherRT. Types "1", "2"
        /// and "3" only choose the label used in log lines; any other type is still sent, with an
        /// empty label. Returns false for an empty Phone, an empty reply, a nonzero status or any
        /// exception.
        /// </summary>
        public async Task<bool> ThrowBillClickResonReport(string Phone, string type, string keyword)
        {
            try
            {
                string statu = string.Empty;
                string typeName = string.Empty;
                if (type == "1")
                    typeName = "问题单ID为：" + keyword;
                else if (type == "2")
                    typeName = "找专家群组ID为：" + keyword;
                else if (type == "3")
                    typeName = "短流程编号为：" + keyword;

                 // Phone is checked after the label is built but before any request, so an empty
                 // Phone returns false without writing a log entry.
                 if (string.IsNullOrEmpty(Phone) ) 
                {
                              return false;
                }
                String uriStr = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/questionservice/dispatcherRT";

                JObject postDataobj = new JObject();
                postDataobj.Add("token", Global.Ywtoken);
                postDataobj.Add("phone_no",  ConfigManager.CurrentUserName);
                postDataobj.Add("phone", Phone);
                postDataobj.Add("qsg", keyword);
                postDataobj.Add("type", type);
                string postData = postDataobj.ToString();

                string response = YwGetHttpResponse(uriStr, postData);
                if (string.IsNullOrEmpty(response))
                {
                    return false;
                }
                JObject accountinfo = JObject.Parse(response);
                if (accountinfo["status"] != null)
                    statu = accountinfo["status"].ToString();
                // As in GetExpertRecoardInfo, a missing status leaves an empty string whose parse
                // throws. The catch logs that and returns false.
                if (int.Parse(statu) != 0)
                {
                    Global.Log.Info(typeName + " 上报失败！上报失败记录时间为：" + DateTime.Now);
                    return false;
                }

                Global.Log.Info(typeName + " 上报成功！上报成功记录时间为：" + DateTime.Now);
                return true;
            }
            catch (Exception ex)
            {
                // The catch repeats the type-specific label with the exception text at Info level,
                // then logs the method name at Error level.
                if (type == "1")
                    Global.Log.Info("问题单ID为：" + keyword + " 上报失败！原因：" + ex.Message + "上报失败记录时间为：" + DateTime.Now);
                else if (type == "2")
                    Global.Log.Info("找专家群组ID为：" + keyword + " 上报失败！原因：" + ex.Message + "上报失败记录时间为：" + DateTime.Now);
                else if (type == "3")
                    Global.Log.Info("短流程编号为：" + keyword + " 上报失败！原因：" + ex.Message + "上报失败记录时间为：" + DateTime.Now);

                Global.Log.Error(" functon [" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
                return false;
            }
        }
    }
}
