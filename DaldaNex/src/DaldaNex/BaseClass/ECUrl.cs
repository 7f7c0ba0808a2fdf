/*
 * Every address is assembled from ConfigManager's host and port on each property read, so nothing
 * is cached and a settings change or a flip of the static switches shows up on the next access.
 * Properties built on BaseUrlIm are the instant-messaging endpoints, and those built on BaseUrl
 * are the business endpoints. Many IM paths also go through ReplaceIMHttpServerUrl, which shortens
 * them only in dynamic mode. The static fields are plain public fields and can be changed by any
 * caller at any time.
 */
using System;
using DaldaNex.Helper;

namespace DaldaNex.BaseClass
{
    /// <summary>
    /// Builds every server endpoint from one origin (the server host and port settings), switched
    /// between two path layouts by IsDynamicUrl.
    /// </summary>
    public class ECUrl
    {
        public const string Http = "http://";
        /// <summary>
        /// Host and port come from the settings (ConfigManager.HttpServerHost/HttpServerPort), so
        /// every URL below follows a change at once.
        /// </summary>
        public static string Host
        {
            // Read from the settings on every access, not copied when the class loads.
            get { return ConfigManager.HttpServerHost; }
        }
        public static string Port
        {
            // The colon is added here, so a port setting of 8080 yields ":8080", and the settings
            // hold the bare number.
            get { return ":" + ConfigManager.HttpServerPort; }
        }
        public static string BaseUrl_Fix
        {
            get { return Http + Host + Port; }
        }
        /// <summary>
        /// The single shared object through which the instance URL properties are reached; it has
        /// no fields of its own and reads only the static settings.
        /// </summary>
        public static ECUrl Invoke
        {
            get { return instance; }
        }
        /// <summary>
        /// When true, BaseUrl gains the DynamicName segment, BaseUrlIm gains "/jt", and
        /// ReplaceIMHttpServerUrl rewrites the paths it is given.
        /// </summary>
        public static bool IsDynamicUrl = false;
        /// <summary>
        /// Read only by BaseUrl, never by BaseUrlIm or the IM paths.
        /// </summary>
        public static string DynamicName = ""; // 默认动态名称
        /// <summary>
        /// Built from BaseUrl_Fix only, so IsDynamicUrl and DynamicName never affect it.
        /// </summary>
        public static string FourAAccountUrl
        {
            get { return BaseUrl_Fix + "/throwbill/CXF/rest/"; }
        }

        private static ECUrl instance = new ECUrl();
        public string BaseUrl
        {
            get
            {
                if (!IsDynamicUrl)
                {
                    return BaseUrl_Fix;
                }
                else
                {
                    return BaseUrl_Fix + "/" + DynamicName; 
                }
            }
        }

        /// <summary>
        /// The dynamic suffix is the fixed "/jt" whatever DynamicName holds, so the IM endpoints
        /// and the BaseUrl endpoints can sit under different prefixes.
        /// </summary>
        public string BaseUrlIm
        {
            get 
            {
                if (!IsDynamicUrl)
                {
                    return BaseUrl_Fix;
                }
                else
                {
                    return BaseUrl_Fix +  "/jt"; 
                }
            }
        }
        /// <summary>
        /// 获取表情链接请求地址
        /// </summary>
        public string UrlExpressionHttpsServer
        {
            get { return BaseUrlIm + ReplaceIMHttpServerUrl( "/httpserver/contact/apis/get_expression_url/v1.0");}
        }
        public string UrlUploadFileLocation
        {
            // The address ends at "fileNameOrId=", so the caller must append the file name or id
            // itself.
            get { return BaseUrlIm + "/dfs/upload/plugins/fileproxy/fileproxy?type=upload&fileNameOrId="; }
        }
        public string UrlFileServer
        {
            get { return BaseUrlIm + "/dfs/download/M00/"; }
        }
        public string UrlDownloadFileLocation
        {
            // Produces the same string as UrlFileServer in both modes.
            get { return BaseUrlIm +  "/dfs/download/M00/"; }
        }
        public string UrlChatroomServer
        {
            // Same address as UrlChatroomlist and UrlChatroomServlet; these paths skip
            // ReplaceIMHttpServerUrl and keep their full form in both modes.
            get { return BaseUrlIm + "/plugins/controlchatroom/chatroomservlet"; }
        }
        public string UrlPasswordModify
        {
            // Identical to UrlM1ContactFindPwd.
            get { return BaseUrlIm + ReplaceIMHttpServerUrl( "/httpserver/auth/apis/m1_contact_findPwd/v2.0"); }
        }
        public string UrlAvaster
        {
            get { return BaseUrlIm  + ReplaceIMHttpServerUrl( "/httpserver/auth/apis/m1_contact_photo_query/v1.0"); }
        }
        /// <summary>
        /// 上传头像成功后，更新服务器状态
        /// </summary>
        public string UrlAvasterUpdate
        {
            get { return BaseUrlIm  + ReplaceIMHttpServerUrl( "/httpserver/auth/apis/m1_contact_photo_isUpload/v1.0"); }
        }
        public string UrlPostMessage
        {
            // Differs from UrlM1SendVerifyCode only in the version segment, v2.0 here and v1.0
            // there.
            get { return BaseUrlIm  + ReplaceIMHttpServerUrl( "/httpserver/auth/apis/m1_send_verify_code/v2.0"); }
        }
        public string UrlQueryEnter
        {
            get { return BaseUrlIm  + ReplaceIMHttpServerUrl( "/httpserver/contact/apis/get_primaryenterinfo/v1.0"); }
        }
        public string UrlRequestLogin
        {
            get { return BaseUrlIm  + ReplaceIMHttpServerUrl( "/httpserver/auth/apis/m1_contact_easklogin/v1.0"); }
        }
        /// <summary>
        ///  新接口， 群组列表查询
        /// </summary>
        public string UrlChatroomlist
        {
            get { return BaseUrlIm +  "/plugins/controlchatroom/chatroomservlet"; }
        }
        public string UrlNickNameQuery
        {
            get { return BaseUrlIm  + ReplaceIMHttpServerUrl("/httpserver/auth/apis/m1_contact_nickname_query/v1.0"); }
        }
        /// <summary>
        /// 请求上报Op动作
        /// </summary>
        public string UrlReportOpAction
        {
            get { return BaseUrlIm + ReplaceIMHttpServerUrl("/httpserver/contact/apis/report_op_action/v2.0"); }
        }
        /// <summary>
        /// 请求公共号详细信息
        /// </summary>
        public string UrlPublicAccountGetDetail
        {
            // Not passed through ReplaceIMHttpServerUrl, so only the base changes between modes.
            get { return BaseUrlIm + "/jk/public_account_getdetail/v1.0"; }
        }
        public string UrlM1ContactPhoto
        {
            get { return BaseUrlIm + ReplaceIMHttpServerUrl("/httpserver/common/apis/m1_contact_photo_upload/v1.0"); }
        }
        public string UrlM1SendVerifyCode
        {
            get { return BaseUrlIm + ReplaceIMHttpServerUrl("/httpserver/auth/apis/m1_send_verify_code/v1.0"); }
        }
        public string UrlM1ContactFindPwd
        {
            get { return BaseUrlIm + ReplaceIMHttpServerUrl("/httpserver/auth/apis/m1_contact_findPwd/v2.0"); }
        }
        public string UrlGetTerMinalCstm
        {
            get { return BaseUrlIm + ReplaceIMHttpServerUrl("/httpserver/contact/apis/get_terminal_cstm/v1.0"); }
        }
        public string UrlDownLoadGroupMsg
        {
            get { return BaseUrlIm + ReplaceIMHttpServerUrl("/httpserver/contact/apis/download_group_msg/v1.0"); }
        }
        public string UrlDownLoadGroupMsgV2
        {
            // Already written in the shortened "/httpserver/apis/" form, so it is the same path in
            // both modes.
            get { return BaseUrlIm+ "/httpserver/apis/download_group_msg/v2.0"; }
        }
        public string UrlCheckChatRoomRole
        {
            get { return BaseUrlIm + ReplaceIMHttpServerUrl("/httpserver/contact/apis/check_chatroom_role/v1.0"); }
        }
        public string UrlQueryGroupMsg
        {
            get { return BaseUrlIm + ReplaceIMHttpServerUrl("/httpserver/contact/apis/query_groupmsg_state/v1.0"); }
        }
        public string UrlSendShortMessage//短信
        {
            get { return BaseUrlIm + "/jk/oncon-service/sys_credential/send_short_message/V1.0?access_token=YOUR_ACCESS_TOKEN"; }
        }
        public string UrlChatroomServlet
        {
            get { return BaseUrlIm + "/plugins/controlchatroom/chatroomservlet"; }
        }
        public string UrlAddressbook
        {
            // Ends with "?", so the caller appends the query string directly.
            get { return BaseUrl + "/addressbook/fileurl/contactsyn/contact!fileurl?"; }
        }
        /// <summary>
        /// 请求指定组织机构 (本地无组织机构匹配查询成员时调用此接口服务)
        /// </summary>
        public string UrlQueryLocalOrigization
        {
            // Built on BaseUrl, so in dynamic mode DynamicName sits between the origin and
            // "/throwbill".
            get { return BaseUrl + "/throwbill/CXF/rest/addrbookservice/qrySpecifiedOrgByLocalgroup"; }
        }
        /// <summary>
        /// 请求指定组织机构 (本地有组织机构匹配查询成员时调用此接口服务)
        /// </summary>
        public string UrlQueryGlobalOrigization
        {
            get { return BaseUrl + "/throwbill/CXF/rest/addrbookservice/qryspecifiedorg"; }
        }
        public string UrlSearchForPc
        {
            get { return BaseUrl + "/easkSpring/SearchMainPC.do"; }
        }

        public string UrlTips
        {
            get { return BaseUrl + "/downloadapp/AppStoreFrontier/tips.html"; }
        }
        public string UrlShopping
        {
            get { return BaseUrl + "/easkBusiness/npage/easyask/goodManager/goodlistManager.jsp"; }
        }
        public string UrlGetMyRedBag
        {
            get { return BaseUrl + "/throwbill/CXF/rest/staffservice/msErGiftMy"; }
        }
        public string UrlGetRedBag //领取
        {
            get { return BaseUrl + "/throwbill/CXF/rest/staffservice/msErGiftGet"; }
        }
        public string UrlGetMedal
        {
            get { return BaseUrl + "/throwbill/CXF/rest/questionservice/getGrantPersonList"; }
        }
        public string UrlGetWarmHeartPersonList
        {
            get { return BaseUrl + "/throwbill/CXF/rest/questionservice/warmHeartMedalList"; }
        }
        public string UrlGetBlackBeltPersonList
        {
            get { return BaseUrl + "/throwbill/CXF/rest/questionservice/blackMedalList"; }
        }
        //Two2Upgrade
        public string UrlQuestionUpgradeType
        {
            get { return BaseUrl + "/throwbill/CXF/rest/questionservice/questionupdateoptions"; }//请求问题升级类型列表
        }
        public string UrlQuestion2Upgrade
        {
            get { return BaseUrl + "/throwbill/CXF/rest/questionservice/questionupdate"; }//请求问题升级
        }
        public string UrlQuestionRob
        {
            get { return BaseUrl + "/throwbill/CXF/rest/questionservice/getQuestionRobWarning"; }//查询是否已抢单
        }

        //ITSM
        public string UrlQuestionISTMType
        {
            get { return BaseUrl + "/throwbill/CXF/rest/itsmService/classify"; }//查询ITSM问题类型
        }
        public string UrlQuestionToISTM
        {
            get { return BaseUrl + "/throwbill/CXF/rest/itsmService/sendQuestionToITSM"; }//提交工单
        }
        /// <summary>
        /// Strips the segment that directly follows "/httpserver/" in dynamic mode and returns the
        /// path unchanged otherwise.
        /// </summary>
        private string ReplaceIMHttpServerUrl(string relatedUrl )
        {
            string url = relatedUrl;
            if (IsDynamicUrl)
            {
                string name = "/httpserver/";

                // The search starts at index 12, the length of "/httpserver/", so it finds the
                // slash that ends the next segment. For "/httpserver/contact/apis/x", that slash
                // is at index 19.
                int index = relatedUrl.IndexOf("/", name.Length);
                // IndexOf returns -1 when no slash follows, and the path is then returned as
                // given.
                if (index > 0)
                {
                    // The prefix "/httpserver/contact/" (Substring 0..19 plus one) is replaced by
                    // "/httpserver/", giving "/httpserver/apis/x"; Replace swaps every occurrence
                    // of that prefix, not only the leading one.
                    url = relatedUrl.Replace(relatedUrl.Substring(0, index + 1), name);

                }
            }
            return url; 
        }
    }
}
