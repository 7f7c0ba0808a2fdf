/*
 * Keeps process-wide lookup lists of value/display-text pairs for the business-opportunity
 * screens, along with one cached unit-data object fetched per business number.
 * LoadBusinessCommonType fills each static list once with fixed entries whose Value codes are the
 * strings "1", "2", … in display order. The project-type list gets one of two sets, depending on
 * whether the current staff city equals Global.XCCityID. BusinessUnitSource reads the business
 * number from AskBusinessViewModel.Call and fetches through HttpRequestBusiness only when that
 * number changes, keeping the last result and its number in two static fields. The lists are
 * static and shared, so a change to any of them is seen by every reader, while the Instance
 * singleton carries no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DaldaNex.BaseClass;
using DaldaNex.DataModel;
using DaldaNex.ViewModels;

namespace DaldaNex.Helper
{
    /// <summary>
    /// All data lives in static members; the singleton instance exposes only Init.
    /// </summary>
    public class DictionaryHelper
    {
        #region 单例管理
        /// <summary>
        /// Backing field for Instance, created on the first read and reused after that.
        /// </summary>
        private static DictionaryHelper instance = null;
        public static DictionaryHelper Instance
        {
            get
            {
                // The first read builds the object and later reads return the same reference.
                if (instance == null)
                {
                    instance = new DictionaryHelper();
                }
                return instance;
            }
        }
        #endregion
        /// <summary>
        /// Has an empty body, so a call changes no state apart from Instance creating the singleton
        /// when it is read to make the call.
        /// </summary>
        public void Init()
        { 
        }
        #region 企业客户通用类型
        /// <summary>
        /// 客户所在行业
        /// </summary>
        public static List<BusinessCommonType> CustomerIndustryTypeList = new List<BusinessCommonType>();
        /// <summary>
        /// 工作范围（本分局/本地网/跨本地网/跨省）
        /// </summary>
        public static List<BusinessCommonType> BusinessCoverAreaTypeList = new List<BusinessCommonType>();
        /// <summary>
        /// 联络人类型
        /// </summary>
        public static List<BusinessCommonType> ContactorTypeList = new List<BusinessCommonType>();
        /// <summary>
        /// 商机项目类型
        /// </summary>
        public static List<BusinessCommonType> BusinessProjectTypeList = new List<BusinessCommonType>();
        /// <summary>
        /// 重要程度
        /// </summary>
        public static List<BusinessCommonType> ImportanceTypeList = new List<BusinessCommonType>();
        /// <summary>
        /// 业务类型
        /// </summary>
        public static List<BusinessCommonType> BusinessTypeList = new List<BusinessCommonType>(); 
        /// <summary>
        /// 项目模式
        /// </summary>
        public static List<BusinessCommonType> ProjectModleTypeList = new List<BusinessCommonType>();
        /// <summary>
        /// 项目类型
        /// </summary>
        public static List<BusinessCommonType> ProjectTypeList = new List<BusinessCommonType>();
        /// <summary>
        /// 项目属性
        /// </summary>
        public static List<BusinessCommonType> ProjectPropertyList = new List<BusinessCommonType>();
        /// <summary>
        /// 业务阶段
        /// </summary>
        public static List<BusinessCommonType> BusinessStatueTypeList = new List<BusinessCommonType>();
        /// <summary>
        /// 商机单元类型
        /// </summary>
        public static List<BusinessCommonType> BusinessUnitTypeList = new List<BusinessCommonType>();

        /// <summary>
        /// Business number for which businessUnitSource was last fetched. It starts empty, so the
        /// first non-empty number always differs from it and triggers a fetch.
        /// </summary>
        private static string businessNo = string.Empty;

        /// <summary>
        /// 商机单元数据组装需要使用的资料
        /// </summary>
        public static BusinessUnitData businessUnitSource = null;

        /// <summary>
        /// Resolves the current business number and returns the unit data cached for it, making a
        /// request only when the number differs from the cached one. For example, with "A" cached,
        /// reading while "A" is current returns the stored object without a request; once "B" is
        /// current, one request is made and "B" becomes the cached number.
        /// </summary>
        public static BusinessUnitData BusinessUnitSource
        {
            get
            {

                // SelectedItem takes precedence. BusinessDetail is consulted only when
                // SelectedItem is null, so a non-null selected item with an empty BusinessNo
                // leaves the cache untouched instead of falling back to the detail.
                BusinessInfo b = AskBusinessViewModel.Call.SelectedItem;
                if (b == null)
                {
                    BusinessInfo c = AskBusinessViewModel.Call.BusinessDetail;
                    // An empty or null number never triggers a request, and neither does a number
                    // equal to the cached one, so the previously fetched data is returned in both
                    // cases.
                    if (c != null && !string.IsNullOrEmpty(c.BusinessNo) && DictionaryHelper.businessNo != c.BusinessNo)
                    {
                        // The data is assigned before the number. If GetBusinessUnitType throws,
                        // businessNo keeps its old value and the next read tries again, but if it
                        // returns null, that null is cached under the new number until the number
                        // changes.
                        DictionaryHelper.businessUnitSource = HttpRequestBusiness.Call.GetBusinessUnitType(c.BusinessNo);
                        DictionaryHelper.businessNo =  c.BusinessNo;
                    }
                }
                else
                {
                    // Same rule as the detail branch: only a non-empty number that differs from
                    // the cached one leads to a fetch.
                    if (!string.IsNullOrEmpty(b.BusinessNo) && DictionaryHelper.businessNo != b.BusinessNo)
                    {
                        // Again the result is stored before the number, so a throwing request
                        // leaves the old number in place for a retry on the next read.
                        DictionaryHelper.businessUnitSource = HttpRequestBusiness.Call.GetBusinessUnitType(b.BusinessNo);
                        DictionaryHelper.businessNo =  b.BusinessNo;
                    }
                }
                // This is logged on every read while no data is cached, including reads made
                // before any business is selected. The null is still returned, so callers have to
                // handle it.
                if (businessUnitSource == null)
                {
                    Global.Log.Error("businessUnitSource is NULL. ");
                }
                return businessUnitSource;
            }
        }

        #endregion

        #region 商机常用数据加载
        /// <summary>
        /// Set before any list is filled, so the body runs at most once per process unless a run
        /// throws partway, in which case it is cleared and the next call tries again.
        /// </summary>
        private static bool isTypeLoaded = false;
        /// <summary>
        /// Fills the shared lookup lists. It is declared async but awaits nothing, so the whole
        /// body runs on the caller's thread before the returned task completes.
        /// </summary>
        public static async Task LoadBusinessCommonType()
        {
            try
            {
                if (isTypeLoaded) { return; }
                isTypeLoaded = true;
                // Every list is guarded by Count == 0. A retry after a partial failure therefore
                // fills only the lists that are still empty and never appends a second copy to a
                // list that already has items.
                if (DictionaryHelper.CustomerIndustryTypeList.Count == 0)
                {
                    DictionaryHelper.CustomerIndustryTypeList.Add(new BusinessCommonType() { Value = "1", DisplayText = "党政军行业" });
                    DictionaryHelper.CustomerIndustryTypeList.Add(new BusinessCommonType() { Value = "2", DisplayText = "金融行业" });
                    DictionaryHelper.CustomerIndustryTypeList.Add(new BusinessCommonType() { Value = "3", DisplayText = "销售型企业" });
                    DictionaryHelper.CustomerIndustryTypeList.Add(new BusinessCommonType() { Value = "4", DisplayText = "制造业" });
                    DictionaryHelper.CustomerIndustryTypeList.Add(new BusinessCommonType() { Value = "5", DisplayText = "能源矿业" });
                    DictionaryHelper.CustomerIndustryTypeList.Add(new BusinessCommonType() { Value = "6", DisplayText = "交通物流" });
                    DictionaryHelper.CustomerIndustryTypeList.Add(new BusinessCommonType() { Value = "7", DisplayText = "IT互联网传媒" });
                    DictionaryHelper.CustomerIndustryTypeList.Add(new BusinessCommonType() { Value = "8", DisplayText = "医疗卫生行业" });
                    DictionaryHelper.CustomerIndustryTypeList.Add(new BusinessCommonType() { Value = "9", DisplayText = "校园" });
                }

                if (DictionaryHelper.BusinessProjectTypeList.Count == 0)
                {
                    // The set is picked when this list is first filled and is not rebuilt later,
                    // even if CityID changes, because the list is no longer empty and the flag is
                    // set. Both sets reuse the codes "1" to "8" for different entries, so a stored
                    // code only means something together with the set that was active.
                    if (Ywstaffroles.Call.CityID.Equals(Global.XCCityID))
                    {
                        // City-specific set of 18 entries, coded "1" to "18".
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "1", DisplayText = "平安城市" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "2", DisplayText = "社会公共视频资源联网业务" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "3", DisplayText = "视频监控行业应用" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "4", DisplayText = "政府农业云" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "5", DisplayText = "畜牧云平台" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "6", DisplayText = "旅游大数据云" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "7", DisplayText = "旅游综合管控平台" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "8", DisplayText = "智慧旅游ICT项目" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "9", DisplayText = "录课云" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "10", DisplayText = "教育云平台" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "11", DisplayText = "云和大数据类业务" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "12", DisplayText = "维护维保类业务" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "13", DisplayText = "网络/安全类集成业务" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "14", DisplayText = "智能呼叫中心类业务" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "15", DisplayText = "弱电智能化" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "16", DisplayText = "系统集成业务" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "17", DisplayText = "食品快检" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "18", DisplayText = "特色小镇" });
                    }
                    else
                    { 
                        // Set for every other city, 8 entries coded "1" to "8".
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "1", DisplayText = "手机行业应用项目" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "2", DisplayText = "物联网项目" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "3", DisplayText = "ICT项目" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "4", DisplayText = "全球眼项目" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "5", DisplayText = "驻地网项目" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "6", DisplayText = "呼叫中心项目" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "7", DisplayText = "传统组网型项目" });
                        DictionaryHelper.BusinessProjectTypeList.Add(new BusinessCommonType() { Value = "8", DisplayText = "其他综合项目" });
                    } 
                }
                // Work coverage, from the local branch up to cross-province, coded "1" to "4" in
                // widening order.
                if (DictionaryHelper.BusinessCoverAreaTypeList.Count == 0)
                {
                    DictionaryHelper.BusinessCoverAreaTypeList.Add(new BusinessCommonType() { Value = "1", DisplayText = "本分局(县市)" });
                    DictionaryHelper.BusinessCoverAreaTypeList.Add(new BusinessCommonType() { Value = "2", DisplayText = "本地网" });
                    DictionaryHelper.BusinessCoverAreaTypeList.Add(new BusinessCommonType() { Value = "3", DisplayText = "跨本地网" });
                    DictionaryHelper.BusinessCoverAreaTypeList.Add(new BusinessCommonType() { Value = "4", DisplayText = "跨省" });
                }
                // Contact roles coded "1" to "3", with "3" as the catch-all.
                if (DictionaryHelper.ContactorTypeList.Count == 0)
                {
                    DictionaryHelper.ContactorTypeList.Add(new BusinessCommonType() { Value = "1", DisplayText = "决策人" });
                    DictionaryHelper.ContactorTypeList.Add(new BusinessCommonType() { Value = "2", DisplayText = "执行人" });
                    DictionaryHelper.ContactorTypeList.Add(new BusinessCommonType() { Value = "3", DisplayText = "其它" });
                }
                // The display texts carry the revenue and subscriber thresholds themselves, and
                // code "1" is the highest tier. Any ranking by importance therefore depends on the
                // codes ascending from major to ordinary.
                if (DictionaryHelper.ImportanceTypeList.Count == 0)
                {
                    DictionaryHelper.ImportanceTypeList.Add(new BusinessCommonType() { Value = "1", DisplayText = "重大：为综合年收入预测（包括一次性收入）达到100万元以上（含100万元），或者移动用户签约入网数在500人以上（含500人）" });
                    DictionaryHelper.ImportanceTypeList.Add(new BusinessCommonType() { Value = "2", DisplayText = "重要：为年综合收入预测在50-100万元（含50万元）之间，或者移动用户签约入网数在100-500人之间（含100人）" });
                    DictionaryHelper.ImportanceTypeList.Add(new BusinessCommonType() { Value = "3", DisplayText = "普通：为年综合收入预测在3-50万元，或者移动用户签约入网数在10-100人之间（含10人）" });
                }
                // Business categories coded "1" to "5", where "5" is the catch-all.
                if (DictionaryHelper.BusinessTypeList.Count == 0)
                {
                    DictionaryHelper.BusinessTypeList.Add(new BusinessCommonType() { Value = "1", DisplayText = "4G及行业应用" });
                    DictionaryHelper.BusinessTypeList.Add(new BusinessCommonType() { Value = "2", DisplayText = "固网及ICT业务" });
                    DictionaryHelper.BusinessTypeList.Add(new BusinessCommonType() { Value = "3", DisplayText = "增值业务及其他" });
                    DictionaryHelper.BusinessTypeList.Add(new BusinessCommonType() { Value = "4", DisplayText = "O2O拓展" });
                    DictionaryHelper.BusinessTypeList.Add(new BusinessCommonType() { Value = "5", DisplayText = "其他" });
                }
                // Project delivery modes coded "1" to "3", the last being the combined mode.
                if (DictionaryHelper.ProjectModleTypeList.Count == 0)
                {
                    DictionaryHelper.ProjectModleTypeList.Add(new BusinessCommonType() { Value = "1", DisplayText = "纯服务类（ICT成本）" });
                    DictionaryHelper.ProjectModleTypeList.Add(new BusinessCommonType() { Value = "2", DisplayText = "纯购销类" });
                    DictionaryHelper.ProjectModleTypeList.Add(new BusinessCommonType() { Value = "3", DisplayText = "综合类" });
                }
                // 19 project types coded "1" to "19", with "19" as the catch-all, so a new entry
                // placed before it would shift the meaning of stored codes.
                if (DictionaryHelper.ProjectTypeList.Count == 0)
                {
                    DictionaryHelper.ProjectTypeList.Add(new BusinessCommonType() { Value = "1", DisplayText = "综合布线" });
                    DictionaryHelper.ProjectTypeList.Add(new BusinessCommonType() { Value = "2", DisplayText = "机房整改" });
                    DictionaryHelper.ProjectTypeList.Add(new BusinessCommonType() { Value = "3", DisplayText = "线路整改" });
                    DictionaryHelper.ProjectTypeList.Add(new BusinessCommonType() { Value = "4", DisplayText = "WLAN(无线覆盖)" });
                    DictionaryHelper.ProjectTypeList.Add(new BusinessCommonType() { Value = "5", DisplayText = "道闸识别" });
                    DictionaryHelper.ProjectTypeList.Add(new BusinessCommonType() { Value = "6", DisplayText = "会议通" });
                    DictionaryHelper.ProjectTypeList.Add(new BusinessCommonType() { Value = "7", DisplayText = "监控" });
                    DictionaryHelper.ProjectTypeList.Add(new BusinessCommonType() { Value = "8", DisplayText = "软件开发" });
                    DictionaryHelper.ProjectTypeList.Add(new BusinessCommonType() { Value = "9", DisplayText = "弱电工程" });
                    DictionaryHelper.ProjectTypeList.Add(new BusinessCommonType() { Value = "10", DisplayText = "设备维护" });
                    DictionaryHelper.ProjectTypeList.Add(new BusinessCommonType() { Value = "11", DisplayText = "视联网" });
                    DictionaryHelper.ProjectTypeList.Add(new BusinessCommonType() { Value = "12", DisplayText = "网络集成" });
                    DictionaryHelper.ProjectTypeList.Add(new BusinessCommonType() { Value = "13", DisplayText = "系统集成" });
                    DictionaryHelper.ProjectTypeList.Add(new BusinessCommonType() { Value = "14", DisplayText = "云主机" });
                    DictionaryHelper.ProjectTypeList.Add(new BusinessCommonType() { Value = "15", DisplayText = "IWIFI" });
                    DictionaryHelper.ProjectTypeList.Add(new BusinessCommonType() { Value = "16", DisplayText = "电子围栏" });
                    DictionaryHelper.ProjectTypeList.Add(new BusinessCommonType() { Value = "17", DisplayText = "网络工程" });
                    DictionaryHelper.ProjectTypeList.Add(new BusinessCommonType() { Value = "18", DisplayText = "网络整改" });
                    DictionaryHelper.ProjectTypeList.Add(new BusinessCommonType() { Value = "19", DisplayText = "其他" });
                }
                // Project attributes coded "1" to "3". "2" marks a suspected case of the "1" entry
                // and "3" covers everything else.
                if (DictionaryHelper.ProjectPropertyList.Count == 0)
                {
                    DictionaryHelper.ProjectPropertyList.Add(new BusinessCommonType() { Value = "1", DisplayText = "IWIFI" });
                    DictionaryHelper.ProjectPropertyList.Add(new BusinessCommonType() { Value = "2", DisplayText = "疑似IWIFI" });
                    DictionaryHelper.ProjectPropertyList.Add(new BusinessCommonType() { Value = "3", DisplayText = "其他" });
                }
                // Stages run in lifecycle order, from pre-sale "1" to completion "4", so a
                // comparison of codes follows progress through the stages.
                if (DictionaryHelper.BusinessStatueTypeList.Count == 0)
                {
                    DictionaryHelper.BusinessStatueTypeList.Add(new BusinessCommonType() { Value = "1", DisplayText = "售前" });
                    DictionaryHelper.BusinessStatueTypeList.Add(new BusinessCommonType() { Value = "2", DisplayText = "售中" });
                    DictionaryHelper.BusinessStatueTypeList.Add(new BusinessCommonType() { Value = "3", DisplayText = "合同签署" });
                    DictionaryHelper.BusinessStatueTypeList.Add(new BusinessCommonType() { Value = "4", DisplayText = "竣工" }); 
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged. The caller gets no error, and lists filled before the
                // failure keep their items while the rest stay empty until the next call fills them.
                isTypeLoaded = false;
                // Only the exception message is written to the log, without the stack trace or the
                // name of the list that was being filled.
                Global.Log.Error(ex.Message.ToString());
            }
        }
        #endregion
    }
}
