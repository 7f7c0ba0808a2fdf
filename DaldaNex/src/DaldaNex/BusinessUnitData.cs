/*
 * Plain data holder with settable properties. BusinessUnitList starts as an empty list of value
 * and display-text pairs, so it can be enumerated before anything fills it.
 */
using System.Collections.Generic;

namespace DaldaNex
{
    /// <summary>
    /// 经营单位：当前用户所属公司、默认分局及可选的经营单元
    /// </summary>
    public class BusinessUnitData
    {
        public string UserPhone { get; set; }
        public string UserName { get; set; }
        public string Companyid { get; set; }
        public string CompanyName { get; set; }
        public string DefualtBranchOfficeId { get; set; }
        public string DefualtBranchOfficeName { get; set; }
        public List<BusinessCommonType> BusinessUnitList { get; set; } = new List<BusinessCommonType>();
    }
}
