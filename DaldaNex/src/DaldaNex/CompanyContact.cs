/*
 * Plain data holder for one contact entry with settable properties. Strings start null and numbers
 * start at 0, so a fresh object has Type 0, the value that marks the company itself rather than a
 * department or person.
 */
namespace DaldaNex
{
    /// <summary>
    /// 企业联系人(部门或人员)
    /// </summary>
    public class CompanyContact
    {
        public int ID { get; set; }
        /// <summary>
        /// 企业编号
        /// </summary>
        public string EnterCode { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// 部门或人员编号
        /// </summary>
        public string NodeID { get; set; }
        public string Mobile { get; set; }
        public string DepTab { get; set; }
        public string EnterID { get; set; }
        /// <summary>
        /// 0 企业本身, 其它为部门或人员
        /// </summary>
        public int Type { get; set; }
        public string ParentID { get; set; }
        public int Sex { get; set; }
        public string Sequence { get; set; }
        public string Email { get; set; }
        public string Position { get; set; }
        /// <summary>
        /// 工作电话
        /// </summary>
        public string WPhone { get; set; }
        /// <summary>
        /// 家庭电话
        /// </summary>
        public string FPhone { get; set; }
    }
}
