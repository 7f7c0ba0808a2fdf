/*
 * Wraps remote business-opportunity operations behind one shared object: create, edit, list,
 * detail, business-unit lookup, dispatch to a circle, finish or close, manager listing and
 * reassignment. Each public method builds a JSON object that starts with the session token from
 * Global.Ywtoken and a phone number. It posts that JSON as text through the inherited
 * YwGetHttpResponse to a fixed endpoint and reads the reply with Newtonsoft.Json. A reply counts
 * as failed when it is empty or has a nonzero STATUS; a reply with no STATUS key is read as
 * success. Edit and detail calls choose both their endpoint and their field set by a business base
 * type string, "0" or "1".
 */
using System;
using System.Collections.Generic;
using DaldaNex.Helper;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DaldaNex.DataModel;

namespace DaldaNex.BaseClass
{
    /// <summary>
    /// Gets YwGetHttpResponse from HttpWebRequestBase and adds no state of its own beyond the
    /// endpoint strings. Each method builds its request from its arguments and the global token
    /// alone. Result fields are copied only when the reply contains the matching key, so an absent
    /// key leaves that property at whatever the model type gives it.
    /// </summary>
    public class HttpRequestBusiness : HttpWebRequestBase
    {
        /// <summary>
        /// The shared object that callers reach through Call, which returns this same field. It is
        /// created by the static initializer, so its endpoint fields are built on first use of the
        /// class.
        /// </summary>
        public static HttpRequestBusiness instance = new HttpRequestBusiness();

        public static HttpRequestBusiness Call
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Each endpoint string is an instance field concatenated from ECUrl.Invoke.BaseUrl when
        /// the shared object is constructed. A later change to BaseUrl therefore does not reach
        /// these strings.
        /// </summary>
        private string UrlCreateBusiness = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/NbBusinessService/newBusiness";
        /// <summary>
        /// Creates a business record and returns the identifiers the server assigns. The body has
        /// no await, so the request runs on the caller's thread and the returned task is already
        /// complete. Results: null for an empty reply; Status and Desc only for a nonzero STATUS;
        /// otherwise the id, group, state, title, type and date fields. No exception is caught
        /// here.
        /// </summary>
        public async Task<BusinessReturnParas> OnCreateBusiness(BusinessInfo input)
        {
            // On success Status is never assigned here, so it keeps the default that
            // BusinessReturnParas gives it. Only a failing reply sets it.
            BusinessReturnParas ret = new BusinessReturnParas();
            JObject jParaObj = new JObject();
            // phone_no is always the logged-in user from ConfigManager.CurrentUserName, not a
            // value taken from input. The other request builders in this class do the same, except
            // the manager list.
            jParaObj.Add("token", Global.Ywtoken);
            jParaObj.Add("phone_no", ConfigManager.CurrentUserName);
            jParaObj.Add("customer_name", input.CustomerName);
            jParaObj.Add("vip_card_number", input.VipCardNo);
            jParaObj.Add("customer_address", input.CustomerAddress);
            jParaObj.Add("business_name", input.BusinessName);
            jParaObj.Add("expect_contract_validity", input.ExpectContactValid);
            jParaObj.Add("customer_contact", input.CustomerContactor);
            jParaObj.Add("customer_phone", input.CustomerContactorPhone);
            jParaObj.Add("business_desc", input.BusinessDesc);
            // JObject.ToString produces indented JSON text, and that text is the body handed to
            // the base class.
            string strPara = jParaObj.ToString();
            string strResElement = YwGetHttpResponse(UrlCreateBusiness, strPara, false);
            // An empty reply gives null here, while OnEditBusiness turns the same case into Status
            // -1 with a message. Callers of this method must check for null before they read
            // Status.
            if (string.IsNullOrEmpty(strResElement))
            {
                return null;
            }
            JObject jEleObj = JObject.Parse(strResElement);
            if (jEleObj["STATUS"] != null)
            {
                // int.Parse throws if STATUS is not integer text, and nothing here catches it. A
                // nonzero STATUS also relies on a DESC key being present, because its value is
                // read with no null check.
                int iStatus = int.Parse(jEleObj["STATUS"].ToString());
                if (iStatus != 0)
                {
                    ret.Status = iStatus;
                    ret.Desc = jEleObj["DESC"].ToString();
                    return ret;
                }
            }
            // The group id becomes a chat account by appending Global.ChatRoomDomain. For example,
            // "g42" becomes "g42" followed by that domain, while an empty id stays "" rather than
            // becoming the bare domain.
            if (jEleObj["IM_GROUPID"] != null)
            {
                string strTemp = jEleObj["IM_GROUPID"].ToString();
                ret.GroupAccount = string.IsNullOrEmpty(strTemp) ? "" : strTemp + Global.ChatRoomDomain;
            }
            // The reply's BUSINESS_ID fills BusinessNo and its BUSINESS_NO fills BusinessId. The
            // list and type "1" detail readers below keep this same pairing, so they must change
            // together.
            if (jEleObj["BUSINESS_ID"] != null)
            {
                ret.BusinessNo = jEleObj["BUSINESS_ID"].ToString();
            }
            if (jEleObj["BUSINESS_NO"] != null)
            {
                ret.BusinessId = jEleObj["BUSINESS_NO"].ToString();
            }
            if (jEleObj["STATE"] != null)
            {
                ret.BusinessState = jEleObj["STATE"].ToString();//0-拟定；1-进行中；2-完成
            }
            if (jEleObj["BUSINESS_TITLE"] != null)
            {
                ret.BusinessShowTitle = jEleObj["BUSINESS_TITLE"].ToString();
            }
            if (jEleObj["SJ_TYPE"] != null)
            {
                ret.BusinessBaseType = jEleObj["SJ_TYPE"].ToString();
            }
            if (jEleObj["CREATE_DATE"] != null)
            {
                ret.CreateDate = jEleObj["CREATE_DATE"].ToString();
            }

            return ret;
        }

        /// <summary>
        /// Edit endpoints chosen by business base type: "1" posts to saveHkBusiness, "0" posts to
        /// saveBusiness.
        /// </summary>
        private string UrlEditCreateBusiness = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/NbBusinessService/saveBusiness";
        private string UrlHKEditCreateBusiness = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/NbBusinessService/saveHkBusiness";
        /// <summary>
        /// Saves an edited business. The base type decides the endpoint and which extra fields go
        /// with the common ones. Unlike create, it returns a result object instead of null when the
        /// reply is empty. No exception is caught, so a parse failure reaches the caller.
        /// </summary>
        public BusinessReturnParas OnEditBusiness(BusinessInfo input)
        {
            BusinessReturnParas ret = new BusinessReturnParas();
     
            // url stays empty unless BusinessBaseType is exactly "0" or "1". For any other value
            // only the common fields are sent, to an empty address.
            string url = string.Empty;
            JObject jParaObj = new JObject();
            jParaObj.Add("token", Global.Ywtoken);
            jParaObj.Add("phone_no", ConfigManager.CurrentUserName);
            // business_code and project_no both carry input.BusinessNo, the property that create
            // and list fill from the reply's BUSINESS_ID.
            jParaObj.Add("business_code", input.BusinessNo);
            jParaObj.Add("project_no", input.BusinessNo);
            jParaObj.Add("project_name", input.BusinessName);
            jParaObj.Add("customer_name", input.CustomerName);
            jParaObj.Add("vip_card_number", input.VipCardNo);
            jParaObj.Add("customer_address", input.CustomerAddress);
            jParaObj.Add("business_name", input.BusinessName);
            jParaObj.Add("customer_contact", input.CustomerContactor);
            jParaObj.Add("customer_phone", input.CustomerContactorPhone);
            jParaObj.Add("business_desc", input.BusinessDesc);
            jParaObj.Add("business_type", input.BusinessBaseType);
            jParaObj.Add("expect_contract_validity", input.ExpectContactValid);
            // BusinessBaseType must not be null, since calling Equals on null throws a
            // NullReferenceException before any request is sent.
            if (input.BusinessBaseType.Equals("1"))
            {
                url = UrlHKEditCreateBusiness;
                jParaObj.Add("salesman_code", input.SalesPersonNo); //注释：    销售员编码
                jParaObj.Add("create_phone", input.PromoterPhone);//注释：    提出人 电话号码
                jParaObj.Add("customer_manager", input.AccountManager);// 注释：    客户经理
                jParaObj.Add("customer_industry_types", input.CustomerIndustry);//注释：    客户行业
                jParaObj.Add("customer_employees", input.CustomerStaffNum);// 注释：    客户人数
                jParaObj.Add("competitive_info", input.CompetitionInformation);//注释：    竞争对手信息
                jParaObj.Add("expected_start_time", input.ExpectProjectStartTime);// 注释：    预计项目启动时间 yyyymmdd
                jParaObj.Add("customer_budget", input.CustomerInvestmentExpect);//注释：    客户投入预算
                jParaObj.Add("is_bid", input.IsRecruitBid);//注释：    ” 0 否”,”1 是”
                jParaObj.Add("expect_business_num", input.ExpectBusinessDevelopment);//注释：    期望拓展业务数量
                jParaObj.Add("pro_investment", input.ExpectProjectInvestment);//注释：    预计项目投入
                jParaObj.Add("coverage_area", input.BusinessCoverArea);//注释：    覆盖区域
                jParaObj.Add("contact_type", input.ContactorType);//注释：    联系人类型
                jParaObj.Add("contact_phone", input.ContactPhone);//注释：    联系人联系电话
                jParaObj.Add("pro_business_types", input.BusinessProjectType);//注释：    项目业务类型
                jParaObj.Add("how_important", input.Importance);//注释：    重要程度
                jParaObj.Add("is_support", input.IsBrace);//注释：    是否需要支持
                jParaObj.Add("business_types", input.BusinessType);//注释：    业务类型
                jParaObj.Add("business_action", input.BusinessAction);//注释：    1 为拜访，2 为电话
                jParaObj.Add("need_sup_dept", input.SupportDepartment);//注释：    需支持的部门
                jParaObj.Add("remark", input.Remarks);//注释：    备注
            }
            else if (input.BusinessBaseType.Equals("0"))
            {
                // The type "0" keys sent here are read back by GetBusinessDetailsInfo's non-"1"
                // branch, mostly under upper-case names with a 2 suffix for dates and state. A
                // field added on one side needs its counterpart on the other.
                url = UrlEditCreateBusiness;
                jParaObj.Add("sheet_date", input.SingleTime);//单号开立日期
                jParaObj.Add("sj_info_time", input.RebellionTime);
                jParaObj.Add("sj_info_person", input.RebellionPersonName);
                jParaObj.Add("sj_info_phone", input.RebellionPersonPhone);
                jParaObj.Add("zj", input.BusinessUnit);//经营单位
                jParaObj.Add("ys_type3", input.ProjectClassification);//项目分类——业务大类
                jParaObj.Add("ys_type2", input.ProjectProperty);//项目性质——属性
                jParaObj.Add("ys_type", input.ProjectPatternCategory);//项目模式分类——类别
                jParaObj.Add("state", input.BusinessStatusNB);//商机状态
                jParaObj.Add("sj_expect_price", input.ExpectMoney);//预计中标金额
                jParaObj.Add("sj_ispanhuo", input.IsRevitalizeOld);//是否盘活旧业务
                jParaObj.Add("sj_isstaff", input.IsEmployeeConstruction);//是否员工自建
                jParaObj.Add("sj_isreal", input.IsBusinessTrue);//商机是否有效
                jParaObj.Add("sj_beizhu", input.ProjectRemarks);//备注
            }
            string strpara = jParaObj.ToString();
            string strResElement = YwGetHttpResponse(url, strpara, false);
            // An empty reply becomes Status -1 with a fixed message telling the user to contact
            // the system administrator, so the caller always gets an object to show.
            if (string.IsNullOrEmpty(strResElement))
            {
                ret.Status = -1;
                ret.Desc = "编辑商机单接口返回为空，请联系系统管理员！";
                return ret;
            }
            JObject jEleObj = JObject.Parse(strResElement);

            // Status and Desc are copied even when STATUS is 0, so the caller sees the server's
            // message on success too. This relies on DESC being present whenever STATUS is.
            if (jEleObj["STATUS"] != null)
            {
                int iStatus = int.Parse(jEleObj["STATUS"].ToString());
                ret.Status = iStatus;
                ret.Desc = jEleObj["DESC"].ToString();
                if (iStatus != 0)
                {
                    return ret;
                }
            }

            // VERSION_NO is returned for both types so the caller can keep the version the server
            // now holds.
            if (jEleObj["VERSION_NO"] != null)
            {
                ret.VersionNo = jEleObj["VERSION_NO"].ToString();
            }

            // Only type "0" takes PROJECT_NO as ICTNo. A type "1" reply carrying that key is
            // ignored here.
            if (input.BusinessBaseType.Equals("0") && jEleObj["PROJECT_NO"] != null)
            {
                ret.ICTNo = jEleObj["PROJECT_NO"].ToString();//编辑成功返回单号
            }
            return ret;
        }

        /// <summary>
        /// List endpoint on the HdBusinessService path, used whatever the value of the type
        /// argument.
        /// </summary>
        private string UrlGetBusinessList = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/HdBusinessService/hdbusinesslist";

        //获取锁定商机接口
        public List<BusinessInfo> GetBusinessListByType(string type, string phone)
        {
            // Fetches the business list for the current user, with the type argument sent as the
            // status filter. Returns null for an empty reply or a nonzero STATUS. Returns an empty
            // list when CIRCLE_LIST is missing or has no entries. Exceptions from parsing reach
            // the caller.
            List<BusinessInfo> list = new List<BusinessInfo>();
            JObject jParaObj = new JObject();
            jParaObj.Add("token", Global.Ywtoken);
            jParaObj.Add("phone_no", ConfigManager.CurrentUserName);
            jParaObj.Add("status", type);
            // Asks for page 1 with a page size of 100000, so a single call returns every row up to
            // that count. Rows beyond it are not requested by this method.
            jParaObj.Add("row_no", "100000");
            jParaObj.Add("page_no", "1");
                string strPara = jParaObj.ToString();
                string strResElement = YwGetHttpResponse(UrlGetBusinessList, strPara, false);
                if (string.IsNullOrEmpty(strResElement))
                {
                    return null;
                }
                JObject jEleObj = JObject.Parse(strResElement);
                if (jEleObj["STATUS"] != null)
                {
                    int iStatus = int.Parse(jEleObj["STATUS"].ToString());
                    if (iStatus != 0)
                    {
                        return null;
                    }
                }
                // CIRCLE_LIST must hold JSON array text; JArray.Parse throws on anything else.
                // Each element is turned back into text and parsed again as an object, so every
                // element must be a JSON object.
                if (jEleObj["CIRCLE_LIST"] != null)
                {
                    string strList = jEleObj["CIRCLE_LIST"].ToString();
                    JArray jBodyObj = JArray.Parse(strList);
                    for (int i = 0; i < jBodyObj.Count; i++)
                    {
                        BusinessInfo b = new BusinessInfo();
                        string infostr = jBodyObj[i].ToString();
                        JObject j = JObject.Parse(infostr);
                        // Same BUSINESS_NO/BUSINESS_ID pairing as OnCreateBusiness: BUSINESS_NO
                        // fills BusinessId.
                        if (j["BUSINESS_NO"] != null)
                        {
                            b.BusinessId = j["BUSINESS_NO"].ToString();
                        }
                        if (j["BUSINESS_ID"] != null)
                        {
                            b.BusinessNo = j["BUSINESS_ID"].ToString();
                        }
                        if (j["GROUP_ID"] != null)
                        {
                            string strTemp = j["GROUP_ID"].ToString();
                            // Same group-to-account rule as create: a non-empty GROUP_ID gets
                            // Global.ChatRoomDomain appended, and an empty one stays "".
                            b.Account = string.IsNullOrEmpty(strTemp) ? "" : strTemp + Global.ChatRoomDomain;
                        }
                        if (j["BUSINESS_NAME"] != null)
                        {
                            b.BusinessName = j["BUSINESS_NAME"].ToString();
                        }
                        if (j["BUSINESS_DESC"] != null)
                        {
                            b.BusinessDesc = j["BUSINESS_DESC"].ToString();
                        }
                        if (j["NAME_CODE"] != null)
                        {
                            b.BusinessDisplayTitle = j["NAME_CODE"].ToString();
                        }
                        if (j["CREATE_PHONE"] != null)
                        {
                            b.BusinessCreator = j["CREATE_PHONE"].ToString();
                        }
                        // CreateTime and DisplayTime both receive the same BUSINESS_CREATE_TIME
                        // text, so the list shows the creation time as its display time.
                        if (j["BUSINESS_CREATE_TIME"] != null)
                        {
                            b.CreateTime = j["BUSINESS_CREATE_TIME"].ToString();
                            b.DisplayTime = j["BUSINESS_CREATE_TIME"].ToString();
                        }
                        // IS_JA fills IsFinished and IS_FINISHED fills IsHandled. Keep this
                        // pairing in mind when reading either flag elsewhere.
                        if (j["IS_JA"] != null)
                        {
                            b.IsFinished = j["IS_JA"].ToString();
                        }
                        if (j["IS_FINISHED"] != null)
                        {
                            b.IsHandled = j["IS_FINISHED"].ToString();
                        }
                        if (j["SJ_TYPE"] != null)
                        {
                            b.BusinessBaseType = j["SJ_TYPE"].ToString();
                        }
                        if (j["VERSION_NO"] != null)
                        {
                            b.VersionNo = j["VERSION_NO"].ToString();
                        }
                        // Rows are added in reply order, and a row missing every key is still
                        // added as an empty BusinessInfo.
                        list.Add(b);
                    }
                }
            return list;
        }

        /// <summary>
        /// Two detail endpoints: the HdBusinessService one for type "1" and other non-"0" values,
        /// and the NbBusinessService one for type "0".
        /// </summary>
        private string UrlHDGetBusinessDetails = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/HdBusinessService/hdbusinessdetails";
        private string UrlXWGetBusinessDetails = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/NbBusinessService/qryNBBusinessDetail";

        //获取商机详细信息
        public BusinessInfo GetBusinessDetailsInfo(string businessBaseType , string businessid)
        {
            // Fetches one business's full details. Any exception is caught, including a parse
            // failure, a null businessBaseType or a non-numeric state, and is logged; the method
            // then returns null. An empty reply and a nonzero STATUS are logged and also give
            // null, so null is the only failure signal.
            try
            {
                BusinessInfo businessInfo = new BusinessInfo();
                string url = string.Empty;
                JObject jParaObj = new JObject();
                jParaObj.Add("token", Global.Ywtoken);
                jParaObj.Add("phone_no", ConfigManager.CurrentUserName);
                // Request side: "0" sends the id as project_no to qryNBBusinessDetail. Every other
                // value, "1" included, sends it as business_id to hdbusinessdetails.
                if (businessBaseType.Equals("0"))
                {
                    jParaObj.Add("project_no", businessid);
                    url = UrlXWGetBusinessDetails;
                }
                else
                {
                    jParaObj.Add("business_id", businessid);
                    url = UrlHDGetBusinessDetails;
                }
                string strPara = jParaObj.ToString();
                string strResElement = YwGetHttpResponse(url, strPara, false);
                if (string.IsNullOrEmpty(strResElement))
                {
                    Global.Log.Error("调用 GetBusinessDetailsInfo 返回内容为空！");
                    return null;
                }
                JObject jEleObj = JObject.Parse(strResElement);

                if (jEleObj["STATUS"] != null)
                {
                    int iStatus = int.Parse(jEleObj["STATUS"].ToString());
                    if (iStatus != 0)
                    {
                        // A nonzero STATUS is logged with the reply's DESC. A missing DESC throws
                        // here, and the outer catch turns that into a logged null as well.
                        Global.Log.Error("调用 GetBusinessDetailsInfo 接口状态错误 :" + jEleObj["DESC"].ToString());
                        return null;
                    }
                }
                // BusinessBaseType is copied from the argument, not from the reply, so the result
                // always keeps the type the caller asked with.
                businessInfo.BusinessBaseType = businessBaseType;
                // Reply side: only "1" reads the HD key set, and everything else reads the NB key
                // set. A type that is neither "0" nor "1" is therefore requested from the HD
                // endpoint but read with the NB keys.
                if (businessBaseType.Equals("1"))
                {
                    // Same pairing as create and list: BUSINESS_NO fills BusinessId and
                    // BUSINESS_ID fills BusinessNo.
                    if (jEleObj["BUSINESS_NO"] != null)
                    {
                        businessInfo.BusinessId = jEleObj["BUSINESS_NO"].ToString();
                    }
                    if (jEleObj["BUSINESS_ID"] != null)
                    {
                        businessInfo.BusinessNo = jEleObj["BUSINESS_ID"].ToString();
                    }
                    if (jEleObj["CUSTOMER_NAME"] != null)
                    {
                        businessInfo.CustomerName = jEleObj["CUSTOMER_NAME"].ToString();
                    }
                    if (jEleObj["VIP_CARD_NUMBER"] != null)
                    {
                        businessInfo.VipCardNo = jEleObj["VIP_CARD_NUMBER"].ToString();
                    }
                    if (jEleObj["CUSTOMER_ADDRESS"] != null)
                    {
                        businessInfo.CustomerAddress = jEleObj["CUSTOMER_ADDRESS"].ToString();
                    }
                    if (jEleObj["BUSINESS_NAME"] != null)
                    {
                        businessInfo.BusinessName = jEleObj["BUSINESS_NAME"].ToString();
                    }
                    if (jEleObj["EXPECT_CONTRACT_VALIDITY"] != null)
                    {
                        businessInfo.ExpectContactValid = jEleObj["EXPECT_CONTRACT_VALIDITY"].ToString();
                    }
                    if (jEleObj["CUSTOMER_CONTACT"] != null)
                    {
                        businessInfo.CustomerContactor = jEleObj["CUSTOMER_CONTACT"].ToString();
                    }
                    if (jEleObj["CUSTOMER_PHONE"] != null)
                    {
                        businessInfo.CustomerContactorPhone = jEleObj["CUSTOMER_PHONE"].ToString();
                    }
                    if (jEleObj["BUSINESS_DESC"] != null)
                    {
                        businessInfo.BusinessDesc = jEleObj["BUSINESS_DESC"].ToString();
                    }
                    // The CURRENT_* keys describe the current handler: phone into BusinessHandler,
                    // name into BusinessHandlerName, department into BusinessHandlerDept. The NB
                    // branch reads the same three from CUR_* keys.
                    if (jEleObj["CURRENT_PHONE"] != null)
                    {
                        businessInfo.BusinessHandler = jEleObj["CURRENT_PHONE"].ToString();
                    }
                    if (jEleObj["CURRENT_NAME"] != null)
                    {
                        businessInfo.BusinessHandlerName = jEleObj["CURRENT_NAME"].ToString();
                    }
                    if (jEleObj["CURRENT_DEPT"] != null)
                    {
                        businessInfo.BusinessHandlerDept = jEleObj["CURRENT_DEPT"].ToString();
                    }
                    if (jEleObj["GROUP_ID"] != null)
                    {
                        string strTemp = jEleObj["GROUP_ID"].ToString();
                        businessInfo.Account = string.IsNullOrEmpty(strTemp) ? "" : strTemp + Global.ChatRoomDomain;
                    }
                    if (jEleObj["CREATE_TIME"] != null)
                    {
                        // CREATE_TIME fills both CreateTime and DisplayTime, matching how the list
                        // reader treats its creation time.
                        businessInfo.CreateTime = businessInfo.DisplayTime = jEleObj["CREATE_TIME"].ToString();
                    }
                    if (jEleObj["ARRIVE_TIME"] != null)
                    {
                        businessInfo.ArriveTime = jEleObj["ARRIVE_TIME"].ToString();
                    }
                    if (jEleObj["BUSINESS_STATUS"] != null)
                    {
                        // BusinessState is numeric here. Text such as "" or "abc" makes int.Parse
                        // throw, which lands in the catch, so the whole detail comes back null
                        // rather than partly filled.
                        businessInfo.BusinessState = int.Parse(jEleObj["BUSINESS_STATUS"].ToString());
                    }
                    if (jEleObj["SALESMAN_CODE"] != null)
                    {
                        businessInfo.SalesPersonNo = jEleObj["SALESMAN_CODE"].ToString();
                    }
                    // CREATE_STAFFID fills BusinessCreator, while CREATE_PHONE fills
                    // PromoterPhone. The list reader instead puts CREATE_PHONE into
                    // BusinessCreator.
                    if (jEleObj["CREATE_STAFFID"] != null)
                    {
                        businessInfo.BusinessCreator = jEleObj["CREATE_STAFFID"].ToString();
                    }
                    if (jEleObj["DEPT_ID"] != null)
                    {
                        businessInfo.DepartmentID = jEleObj["DEPT_ID"].ToString();
                    }
                    // The keys from here to REMARK mirror the lower-case type "1" fields that
                    // OnEditBusiness sends, one for one, so a form filled from this result can be
                    // saved back.
                    if (jEleObj["CREATE_PHONE"] != null)
                    {
                        businessInfo.PromoterPhone = jEleObj["CREATE_PHONE"].ToString();
                    }
                    if (jEleObj["CUSTOMER_MANAGER"] != null)
                    {
                        businessInfo.AccountManager = jEleObj["CUSTOMER_MANAGER"].ToString();
                    }
                    if (jEleObj["CUSTOMER_INDUSTRY_TYPES"] != null)
                    {
                        businessInfo.CustomerIndustry = jEleObj["CUSTOMER_INDUSTRY_TYPES"].ToString();
                    }
                    if (jEleObj["CUSTOMER_EMPLOYEES"] != null)
                    {
                        businessInfo.CustomerStaffNum = jEleObj["CUSTOMER_EMPLOYEES"].ToString();
                    }
                    if (jEleObj["COMPETITIVE_INFO"] != null)
                    {
                        businessInfo.CompetitionInformation = jEleObj["COMPETITIVE_INFO"].ToString();
                    }
                    if (jEleObj["EXPECTED_START_TIME"] != null)
                    {
                        businessInfo.ExpectProjectStartTime = jEleObj["EXPECTED_START_TIME"].ToString();
                    }
                    if (jEleObj["CUSTOMER_BUDGET"] != null)
                    {
                        businessInfo.CustomerInvestmentExpect = jEleObj["CUSTOMER_BUDGET"].ToString();
                    }
                    if (jEleObj["IS_BID"] != null)
                    {
                        businessInfo.IsRecruitBid = jEleObj["IS_BID"].ToString();
                    }
                    if (jEleObj["EXPECT_BUSINESS_NUM"] != null)
                    {
                        businessInfo.ExpectBusinessDevelopment = jEleObj["EXPECT_BUSINESS_NUM"].ToString();
                    }
                    if (jEleObj["PRO_INVESTMENT"] != null)
                    {
                        businessInfo.ExpectProjectInvestment = jEleObj["PRO_INVESTMENT"].ToString();
                    }
                    if (jEleObj["COVERAGE_AREA"] != null)
                    {
                        businessInfo.BusinessCoverArea = jEleObj["COVERAGE_AREA"].ToString();
                    }
                    if (jEleObj["CONTACT_TYPE"] != null)
                    {
                        businessInfo.ContactorType = jEleObj["CONTACT_TYPE"].ToString();
                    }
                    if (jEleObj["CONTACT_PHONE"] != null)
                    {
                        businessInfo.ContactPhone = jEleObj["CONTACT_PHONE"].ToString();
                    }
                    if (jEleObj["PRO_BUSINESS_TYPES"] != null)
                    {
                        businessInfo.BusinessProjectType = jEleObj["PRO_BUSINESS_TYPES"].ToString();
                    }
                    if (jEleObj["HOW_IMPORTANT"] != null)
                    {
                        businessInfo.Importance = jEleObj["HOW_IMPORTANT"].ToString();
                    }
                    if (jEleObj["IS_SUPPORT"] != null)
                    {
                        businessInfo.IsBrace = jEleObj["IS_SUPPORT"].ToString();
                    }
                    if (jEleObj["BUSINESS_TYPES"] != null)
                    {
                        businessInfo.BusinessType = jEleObj["BUSINESS_TYPES"].ToString();
                    }
                    if (jEleObj["BUSINESS_ACTION"] != null)
                    {
                        businessInfo.BusinessAction = jEleObj["BUSINESS_ACTION"].ToString();
                    }
                    if (jEleObj["NEED_SUP_DEPT"] != null)
                    {
                        businessInfo.SupportDepartment = jEleObj["NEED_SUP_DEPT"].ToString();
                    }
                    if (jEleObj["REMARK"] != null)
                    {
                        businessInfo.Remarks = jEleObj["REMARK"].ToString();
                    }
                    if (jEleObj["IS_CREATE_PROJECT"] != null)
                    {
                        businessInfo.IsProjectCreated = jEleObj["IS_CREATE_PROJECT"].ToString();
                    }
                    if (jEleObj["PROJECT_ID"] != null)
                    {
                        businessInfo.BusinessProjectId = jEleObj["PROJECT_ID"].ToString();
                    }
                    if (jEleObj["BUSINESS_TITILE"] != null)
                    {
                        businessInfo.BusinessDisplayTitle = jEleObj["BUSINESS_TITILE"].ToString();
                    }
                }
                else
                {
                    // NB branch: ids come from SHEET_ID into BusinessId and BUSINESS_CODE2 into
                    // BusinessNo. PROJECT_NO becomes ICTNo, the same key that OnEditBusiness reads
                    // after a type "0" save.
                    if (jEleObj["SHEET_ID"] != null)
                    {
                        businessInfo.BusinessId = jEleObj["SHEET_ID"].ToString();
                    }
                    if (jEleObj["BUSINESS_CODE2"] != null)
                    {
                        businessInfo.BusinessNo = jEleObj["BUSINESS_CODE2"].ToString();
                    }
                    if (jEleObj["PROJECT_NO"] != null)
                    {
                        businessInfo.ICTNo = jEleObj["PROJECT_NO"].ToString();
                    }
                    if (jEleObj["CUSTOMER_NAME"] != null)
                    {
                        businessInfo.CustomerName = jEleObj["CUSTOMER_NAME"].ToString();
                    }
                    if (jEleObj["VIP_CODE"] != null)
                    {
                        businessInfo.VipCardNo = jEleObj["VIP_CODE"].ToString();
                    }
                    if (jEleObj["CUSTOMER_ADDRESS"] != null)
                    {
                        businessInfo.CustomerAddress = jEleObj["CUSTOMER_ADDRESS"].ToString();
                    }
                    if (jEleObj["BUSINESS_NAME"] != null)
                    {
                        businessInfo.BusinessName = jEleObj["BUSINESS_NAME"].ToString();
                    }
                    if (jEleObj["EXPECT_CONTRACT_VAL"] != null)
                    {
                        businessInfo.ExpectContactValid = jEleObj["EXPECT_CONTRACT_VAL"].ToString();
                    }
                    if (jEleObj["CUSTOMER_CONTACT"] != null)
                    {
                        businessInfo.CustomerContactor = jEleObj["CUSTOMER_CONTACT"].ToString();
                    }
                    if (jEleObj["CUSTOMER_PHONE"] != null)
                    {
                        businessInfo.CustomerContactorPhone = jEleObj["CUSTOMER_PHONE"].ToString();
                    }
                    // The NB reply keeps the description under SJ_BAOLIAO_INFO, not BUSINESS_DESC.
                    if (jEleObj["SJ_BAOLIAO_INFO"] != null)
                    {
                        businessInfo.BusinessDesc = jEleObj["SJ_BAOLIAO_INFO"].ToString();
                    }
                    if (jEleObj["CUR_PHONE"] != null)
                    {
                        businessInfo.BusinessHandler = jEleObj["CUR_PHONE"].ToString();
                    }
                    if (jEleObj["CUR_NAME"] != null)
                    {
                        businessInfo.BusinessHandlerName = jEleObj["CUR_NAME"].ToString();
                    }
                    if (jEleObj["CURRENT_ID"] != null)
                    {
                        // DepartmentID is only set when the reply carries CURRENT_ID.
                        businessInfo.DepartmentID = jEleObj["CURRENT_ID"].ToString();
                    }
                    if (jEleObj["CUR_DEPT"] != null)
                    {
                        businessInfo.BusinessHandlerDept = jEleObj["CUR_DEPT"].ToString();
                    }
                    if (jEleObj["GROUP_ID"] != null)
                    {
                        string strTemp = jEleObj["GROUP_ID"].ToString();
                        businessInfo.Account = string.IsNullOrEmpty(strTemp) ? "" : strTemp + Global.ChatRoomDomain;
                    }
                    if (jEleObj["CREATE_TIME2"] != null)
                    {
                        businessInfo.CreateTime = businessInfo.DisplayTime = jEleObj["CREATE_TIME2"].ToString();
                    }
                    if (jEleObj["ARRIVE_TIME2"] != null)
                    {
                        businessInfo.ArriveTime = jEleObj["ARRIVE_TIME2"].ToString();
                    }
                    // SJ_STATE2 is parsed as an integer into BusinessState, and a non-numeric
                    // value sends the call into the catch. SJ_STATE is kept as text in
                    // BusinessStatusNB, the value OnEditBusiness sends back as "state".
                    if (jEleObj["SJ_STATE2"] != null)
                    {
                        businessInfo.BusinessState = int.Parse(jEleObj["SJ_STATE2"].ToString());
                    }
                    
                    // The keys from here to SJ_BEIZHU are the read side of the type "0" fields
                    // that OnEditBusiness sends, such as sheet_date, the sj_info_* fields, zj,
                    // ys_type, ys_type2, ys_type3 and the sj_* flags.
                    if (jEleObj["SHEET_DATE2"] != null)
                    {
                        businessInfo.SingleTime = jEleObj["SHEET_DATE2"].ToString();
                    }

                    if (jEleObj["SJ_INFO_TIME2"] != null)
                    {
                        businessInfo.RebellionTime = jEleObj["SJ_INFO_TIME2"].ToString();
                    }

                    if (jEleObj["SJ_INFO_PERSON"] != null)
                    {
                        businessInfo.RebellionPersonName = jEleObj["SJ_INFO_PERSON"].ToString();
                    }

                    if (jEleObj["SJ_INFO_PHONE"] != null)
                    {
                        businessInfo.RebellionPersonPhone = jEleObj["SJ_INFO_PHONE"].ToString();
                    }

                    if (jEleObj["ZJ"] != null)
                    {
                        businessInfo.BusinessUnit = jEleObj["ZJ"].ToString();
                    }

                    if (jEleObj["YS_TYPE3"] != null)
                    {
                        businessInfo.ProjectClassification = jEleObj["YS_TYPE3"].ToString();
                    }

                    if (jEleObj["YS_TYPE2"] != null)
                    {
                        businessInfo.ProjectProperty = jEleObj["YS_TYPE2"].ToString();
                    }
                    if (jEleObj["YS_TYPE"] != null)
                    {
                        businessInfo.ProjectPatternCategory = jEleObj["YS_TYPE"].ToString();
                    }

                    if (jEleObj["SJ_STATE"] != null)
                    {
                        businessInfo.BusinessStatusNB = jEleObj["SJ_STATE"].ToString();
                    }

                    if (jEleObj["SJ_EXPECT_PRICE"] != null)
                    {
                        businessInfo.ExpectMoney = jEleObj["SJ_EXPECT_PRICE"].ToString();
                    }
                    if (jEleObj["SJ_ISPANHUO"] != null)
                    {
                        businessInfo.IsRevitalizeOld = jEleObj["SJ_ISPANHUO"].ToString();
                    }
                    if (jEleObj["SJ_ISSTAFF"] != null)
                    {
                        businessInfo.IsEmployeeConstruction = jEleObj["SJ_ISSTAFF"].ToString();
                    }
                    if (jEleObj["SJ_ISREAL"] != null)
                    {
                        businessInfo.IsBusinessTrue = jEleObj["SJ_ISREAL"].ToString();
                    }
                    if (jEleObj["SJ_BEIZHU"] != null)
                    {
                        businessInfo.ProjectRemarks = jEleObj["SJ_BEIZHU"].ToString();
                    }
                    // LIFE_CYCLE is read only in this branch, so LifeCircle stays unset for type
                    // "1" details.
                    if (jEleObj["LIFE_CYCLE"] != null)
                    {
                        businessInfo.LifeCircle = jEleObj["LIFE_CYCLE"].ToString();
                    }
                    if (jEleObj["IS_CREATE"] != null)
                    {
                        businessInfo.IsProjectCreated = jEleObj["IS_CREATE"].ToString();
                    }
                    if (jEleObj["PROJECT_ID"] != null)
                    {
                        businessInfo.BusinessProjectId = jEleObj["PROJECT_ID"].ToString();
                    }
                    if (jEleObj["SHOW_TITLE"] != null)
                    {
                        businessInfo.BusinessDisplayTitle = jEleObj["SHOW_TITLE"].ToString();
                    }
                    
                }
                // CREATE_DEPT and VERSION_NO are read after the branch, so both types fill them.
                // VersionNo matches what OnEditBusiness returns after a save.
                if (jEleObj["CREATE_DEPT"] != null)
                {
                    businessInfo.BusinessCreatorDeptName = jEleObj["CREATE_DEPT"].ToString();
                }
                if (jEleObj["VERSION_NO"] != null)
                {
                    businessInfo.VersionNo = jEleObj["VERSION_NO"].ToString();
                }
                return businessInfo;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and callers get null with no detail. The
                // log is the only place the cause shows up.
                Global.Log.Error("调用 GetBusinessDetailsInfo异常,原因:" + ex.Message.ToString());
                return null;
            }
            
        }

        /// <summary>
        /// Business-unit lookup on the NbBusinessService path.
        /// </summary>
        private string UrlGetBusinessUnitTypeList = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/NbBusinessService/getManageUtil";
        //获取经营单位列表
        public BusinessUnitData GetBusinessUnitType(string businessNo)
        {
            // Looks up the current user, their company and default branch, and the list of
            // business units they may pick. Returns null for an empty reply or a nonzero STATUS.
            // Parse errors are not caught here.
            BusinessUnitData ret = new BusinessUnitData();
            JObject jParaObj = new JObject();
            jParaObj.Add("token", Global.Ywtoken);
            jParaObj.Add("phone_no", ConfigManager.CurrentUserName);
            // opr_type is always "1" from this method. business_code becomes "" when businessNo is
            // null or empty, so the key is always present.
            jParaObj.Add("opr_type", "1");
            jParaObj.Add("business_code", string.IsNullOrEmpty(businessNo) ? "" : businessNo);
            string strPara = jParaObj.ToString();
            string strResElement = YwGetHttpResponse(UrlGetBusinessUnitTypeList, strPara, false);
            if (string.IsNullOrEmpty(strResElement))
            {
                Global.Log.Error("调用 GetBusinessUnitType 返回内容为空！");
                return null;
            }
            JObject jEleObj = JObject.Parse(strResElement);
            if (jEleObj["STATUS"] != null)
            {
                int iStatus = int.Parse(jEleObj["STATUS"].ToString());
                if (iStatus != 0)
                {
                    Global.Log.Error("调用 GetBusinessUnitType 接口状态错误 :" + jEleObj["DESC"].ToString());
                    return null;
                }
            }

            // The data is nested three levels deep: STAFFMANAGES holds RETURNVALUE, which holds
            // the user fields and the DEP array. Each level is turned back into text and parsed
            // again, so each must be object or array text, or JObject.Parse and JArray.Parse
            // throw.
            if (jEleObj["STAFFMANAGES"] != null)
            {
                string strList = jEleObj["STAFFMANAGES"].ToString();
                JObject jStaffObj = JObject.Parse(strList);
                if (jStaffObj["RETURNVALUE"] != null)
                {
                    string strSub1 = jStaffObj["RETURNVALUE"].ToString();
                    JObject jSub1Obj = JObject.Parse(strSub1);
                    if (jSub1Obj["USERID"] != null)
                    {
                        // USERID is stored as UserPhone. PARENTDEPMENTID and PARENTDEPMENTNAME
                        // become the company, and DEPMENTID and DEPMENTNAME become the default
                        // branch office.
                        ret.UserPhone = jSub1Obj["USERID"].ToString();
                    }
                    if (jSub1Obj["USERNAME"] != null)
                    {
                        ret.UserName = jSub1Obj["USERNAME"].ToString();
                    }
                    if (jSub1Obj["PARENTDEPMENTID"] != null)
                    {
                        ret.Companyid = jSub1Obj["PARENTDEPMENTID"].ToString();
                    }
                    if (jSub1Obj["PARENTDEPMENTNAME"] != null)
                    {
                        ret.CompanyName = jSub1Obj["PARENTDEPMENTNAME"].ToString();
                    }
                    if (jSub1Obj["DEPMENTID"] != null)
                    {
                        ret.DefualtBranchOfficeId = jSub1Obj["DEPMENTID"].ToString();
                    }
                    if (jSub1Obj["DEPMENTNAME"] != null)
                    {
                        ret.DefualtBranchOfficeName = jSub1Obj["DEPMENTNAME"].ToString();
                    }
                    if (jSub1Obj["DEP"] != null)
                    {
                        string strdepList = jSub1Obj["DEP"].ToString();
                        JArray jDepObj = JArray.Parse(strdepList);
                        // Each DEP entry becomes one option with Value from DEPMENTID_IN and
                        // DisplayText from DEPMENTNAME_IN. Options are appended in reply order,
                        // and an entry missing both keys is still added with neither set.
                        for (int i = 0; i < jDepObj.Count; i++)
                        {
                            BusinessCommonType b = new BusinessCommonType();
                            string infostr = jDepObj[i].ToString();
                            JObject j1 = JObject.Parse(infostr);
                            if (j1["DEPMENTID_IN"] != null)
                            {
                                b.Value = j1["DEPMENTID_IN"].ToString();
                            }
                            if (j1["DEPMENTNAME_IN"] != null)
                            {
                                b.DisplayText = j1["DEPMENTNAME_IN"].ToString();
                            }
                            ret.BusinessUnitList.Add(b);
                        } 
                    }
                }
            }
            // When STAFFMANAGES or RETURNVALUE is missing, the result is a BusinessUnitData with
            // no fields filled from the reply, not null.
            return ret;
        }

        /// <summary>
        /// Circle dispatch endpoint on the HdBusinessService path.
        /// </summary>
        private string UrlBusinessDispatheToCircle = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/HdBusinessService/asignToCircleHd";

        /// <summary>
        /// Asks the server to assign a business to a circle and passes back its status and message.
        /// Failures never throw out of this method. An empty reply or any exception gives status
        /// -1, and the message comes from the exception when there is one.
        /// </summary>
        public BusinessOpResult DispatheToCircle(BusinessOpArgs args)
        {
            BusinessOpResult ret = new BusinessOpResult();
            // The token is read once, before the try, and that value is the one sent.
            string yw_token = Global.Ywtoken;
            try
            {
                JObject jParaObj = new JObject();
                jParaObj.Add("token", yw_token);
                jParaObj.Add("phone_no", ConfigManager.CurrentUserName);
                // circle_id and business_no are left out when their values are null or empty,
                // while sj_type and reason are always added. The server therefore sees a missing
                // key rather than an empty string.
                if (!string.IsNullOrEmpty(args.CircleId))
                {
                    jParaObj.Add("circle_id", args.CircleId);
                }
                if (!string.IsNullOrEmpty(args.BusinessId))
                {
                    // This call sends args.BusinessId as business_no, while finish and reassign
                    // send args.BusinessNo as business_id.
                    jParaObj.Add("business_no", args.BusinessId);
                }
                jParaObj.Add("sj_type", args.BusinessBaseType);
                jParaObj.Add("reason", args.Reason);
                string strPara = jParaObj.ToString();
                string strResElement = YwGetHttpResponse(UrlBusinessDispatheToCircle, strPara, false);
                if (string.IsNullOrEmpty(strResElement))
                {
                    ret.status = -1;
                    ret.desc = "请求结果返回空";
                    return ret;
                }
                JObject jEleObj = JObject.Parse(strResElement);
                // A reply without STATUS or DESC leaves that field at BusinessOpResult's default.
                // A caller testing status == 0 then depends on that default.
                if (jEleObj["STATUS"] != null)
                {
                    ret.status = int.Parse(jEleObj["STATUS"].ToString());
                }
                if (jEleObj["DESC"] != null)
                {
                    ret.desc = jEleObj["DESC"].ToString();
                }
            }
            catch (Exception ex)
            {
                ret.status = -1;
                ret.desc = ex.Message.ToString();
                // The log line names the failing method through reflection, so this text stays
                // correct if the method is renamed.
                Global.Log.Error(" functon [" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Finish-or-close endpoint on the HdBusinessService path.
        /// </summary>
        private string UrlBusinessBanJieOrFinish = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/HdBusinessService/applyFinishOrFinsh";

        /// <summary>
        /// Marks a business as finished or closed, chosen by args.OperType. Result handling is the
        /// same as DispatheToCircle: status -1 for an empty reply or an exception, otherwise STATUS
        /// and DESC from the reply.
        /// </summary>
        public BusinessOpResult BusinessBanJieOrFinish(BusinessOpArgs args)
        {

            BusinessOpResult ret = new BusinessOpResult();
            string yw_token = Global.Ywtoken;
            try
            {
                JObject jParaObj = new JObject();
                jParaObj.Add("token", yw_token);
                jParaObj.Add("phone_no", ConfigManager.CurrentUserName);
                // business_id and oper_type are left out when null or empty. Without oper_type the
                // request carries no choice between finishing and closing.
                if (!string.IsNullOrEmpty(args.BusinessNo))
                {
                    jParaObj.Add("business_id", args.BusinessNo);
                }
                if (!string.IsNullOrEmpty(args.OperType))
                {
                    jParaObj.Add("oper_type", args.OperType); //0：完成，1：办结
                }
                jParaObj.Add("sj_type", args.BusinessBaseType);
                // The reason text goes under the key "comment" here, while the two dispatch calls
                // send it as "reason".
                jParaObj.Add("comment", args.Reason);
                string strPara = jParaObj.ToString();
                string strResElement = YwGetHttpResponse(UrlBusinessBanJieOrFinish, strPara, false);
                if (string.IsNullOrEmpty(strResElement))
                {
                    ret.status = -1;
                    ret.desc = "请求结果返回空";
                    return ret;
                }
                JObject jEleObj = JObject.Parse(strResElement);
                if (jEleObj["STATUS"] != null)
                {
                    ret.status = int.Parse(jEleObj["STATUS"].ToString());
                }
                if (jEleObj["DESC"] != null)
                {
                    ret.desc = jEleObj["DESC"].ToString();
                }
            }
            catch (Exception ex)
            {
                ret.status = -1;
                ret.desc = ex.Message.ToString();
                Global.Log.Error(" functon [" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Manager list endpoint on the HdBusinessService path.
        /// </summary>
        private string UrlGetBusinessManagerList = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/HdBusinessService/getBusinessManager";
        /// <summary>
        /// 获取商机经理列表
        /// </summary>
        /// <param name="mobile"></param>
        /// <returns></returns>
        public List<ContactData> GetBusinessManagerList(string mobile)
        {
            // Lists the business managers for the given phone number. Returns null for an empty
            // reply or a nonzero STATUS, and an empty list when MANAGER_LIST is missing or empty.
            // Parse errors are not caught here.
            List<ContactData> list = new List<ContactData>();
            JObject jParaObj = new JObject();
            jParaObj.Add("token", Global.Ywtoken);
            // Unlike the other calls, phone_no comes from the mobile argument, not from
            // ConfigManager.CurrentUserName.
            jParaObj.Add("phone_no", mobile);
            string strPara = jParaObj.ToString();
            string strResElement = YwGetHttpResponse(UrlGetBusinessManagerList, strPara, false);
            if (string.IsNullOrEmpty(strResElement))
            {
                return null;
            }
            JObject jEleObj = JObject.Parse(strResElement);
            if (jEleObj["STATUS"] != null)
            {
                int iStatus = int.Parse(jEleObj["STATUS"].ToString());
                if (iStatus != 0)
                {
                    return null;
                }
            }
            if (jEleObj["MANAGER_LIST"] != null)
            {
                string strList = jEleObj["MANAGER_LIST"].ToString();
                // MANAGER_LIST must be array text. Each entry is turned back into text and parsed
                // again as an object, becomes one ContactData, and is added in reply order.
                JArray jBodyObj = JArray.Parse(strList);
                for (int i = 0; i < jBodyObj.Count; i++)
                {
                    ContactData cData = new ContactData();
                    string infostr = jBodyObj[i].ToString();
                    JObject j = JObject.Parse(infostr);
                    if (j["MANAGER_ID"] != null)
                    {
                        cData.ID = j["MANAGER_ID"].ToString();
                    }
                    if (j["MANAGER_DEPT3"] != null)
                    {
                        // MANAGER_DEPT3 fills Dept_name, and the separate DEPT3 key fills
                        // ManagerArea.
                        cData.Dept_name = j["MANAGER_DEPT3"].ToString();
                    }

                    if (j["MANAGER_PHONE"] != null)
                    {
                        cData.Mobile = j["MANAGER_PHONE"].ToString();
                    }
                    if (j["MANAGER_NAME"] != null)
                    {
                        cData.Name = j["MANAGER_NAME"].ToString();
                    }
                    // MANAGER_POWER "0" becomes a bracketed district-level label and "1" a
                    // bracketed city-level label. Any other value, or a missing key, leaves
                    // ManagerPower unset.
                    if (j["MANAGER_POWER"] != null)
                    {
                        string strPower = j["MANAGER_POWER"].ToString();
                        if (strPower.Equals("0"))
                        {
                            cData.ManagerPower = "【区级】";
                        }
                        else if (strPower.Equals("1"))
                        {
                            cData.ManagerPower = "【市级】";
                        }
                    }
                    if (j["DEPT3"] != null)
                    {
                        cData.ManagerArea = j["DEPT3"].ToString();
                    }

                    list.Add(cData);
                }
            }
            return list;
        }
        /// <summary>
        /// Reassignment endpoint on the HdBusinessService path.
        /// </summary>
        private string UrlDispatheToBusinessManager = ECUrl.Invoke.BaseUrl + "/throwbill/CXF/rest/HdBusinessService/turnToAnother";
        /// <summary>
        /// 申请指派到另一个商机经理
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public BusinessOpResult DispatheToBusinessManager(BusinessOpArgs args)
        {
            // Asks the server to hand a business to another business manager, whose phone is
            // usually picked from GetBusinessManagerList. Results follow the same rules as
            // DispatheToCircle: status -1 with a message for an empty reply or any exception.
            BusinessOpResult ret = new BusinessOpResult();
            string yw_token = Global.Ywtoken;
            try
            {
                JObject jParaObj = new JObject();
                jParaObj.Add("token", yw_token);
                jParaObj.Add("phone_no", ConfigManager.CurrentUserName);
                if (!string.IsNullOrEmpty(args.BusinessNo))
                {
                    jParaObj.Add("business_id", args.BusinessNo);
                }
                // turn_to_phone is left out when the manager phone is null or empty. In that case
                // the request names no target manager.
                if (!string.IsNullOrEmpty(args.BusinessManagerPhone))
                {
                    jParaObj.Add("turn_to_phone", args.BusinessManagerPhone);
                }
                jParaObj.Add("sj_type", args.BusinessBaseType);
                jParaObj.Add("reason", args.Reason);
                string strPara = jParaObj.ToString();
                string strResElement = YwGetHttpResponse(UrlDispatheToBusinessManager, strPara, false);
                if (string.IsNullOrEmpty(strResElement))
                {
                    ret.status = -1;
                    ret.desc = "请求结果返回空";
                    return ret;
                }
                JObject jEleObj = JObject.Parse(strResElement);
                if (jEleObj["STATUS"] != null)
                {
                    ret.status = int.Parse(jEleObj["STATUS"].ToString());
                }
                if (jEleObj["DESC"] != null)
                {
                    ret.desc = jEleObj["DESC"].ToString();
                }
            }
            catch (Exception ex)
            {
                ret.status = -1;
                ret.desc = ex.Message.ToString();
                // Logged the same way as the other operation calls, with the method name found
                // through reflection and the exception message.
                Global.Log.Error(" functon [" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] failed,the reason is:" + ex.Message.ToString());
            }
            return ret;
        }
    }
}
