/*
 * Plain data classes for an organization list: each local group carries its experts by phone
 * number and its departments and subjects by group ID, and defaultgrpid names the default group.
 */
using System.Collections.Generic;

namespace DaldaNex
{
    /// <summary>
    /// 组织列表：各本地组织及默认组织
    /// </summary>
    public class YwContactOrgList
    {
        /// <summary>
        /// Lists start empty rather than null, so code can iterate them before anything is
        /// assigned.
        /// </summary>
        public List<YwContactOrgListDetail> org_list { get; set; } = new List<YwContactOrgListDetail>();
        /// <summary>
        /// 默认组织的本地编号
        /// </summary>
        public string defaultgrpid { get; set; }
    }

    /// <summary>
    /// 一个本地组织的专家、部门和专业
    /// </summary>
    public class YwContactOrgListDetail
    {
        public string local_group { get; set; }
        public List<Expert> experts { get; set; } = new List<Expert>();
        public List<Deptement> depts { get; set; } = new List<Deptement>();
        public List<Subject> subjects { get; set; } = new List<Subject>();
    }

    public class Expert
    {
        public string PHONE_NO { get; set; }
    }

    public class Deptement
    {
        public string GROUP_ID { get; set; }
    }

    public class Subject
    {
        public string GROUP_ID { get; set; }
    }
}
