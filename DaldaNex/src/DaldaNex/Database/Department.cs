namespace DaldaNex.Database
{
    /// <summary>
    /// 通讯录部门
    /// </summary>
    public class Department
    {
        public int PrimaryKey { get; set; }
        public string EnterCode { get; set; }
        public string Name { get; set; }
        public string DepId { get; set; }
        public string Sequence { get; set; }
        public string ParentID { get; set; }
        /// <summary>
        /// 所有上级部门编号
        /// </summary>
        public string UpperDepIds { get; set; }
        /// <summary>
        /// 按人员查询时的人员
        /// </summary>
        public string EmpId { get; set; }
        public string EmpName { get; set; }
    }
}
