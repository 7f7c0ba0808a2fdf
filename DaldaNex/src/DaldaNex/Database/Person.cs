namespace DaldaNex.Database
{
    /// <summary>
    /// 通讯录人员
    /// </summary>
    public class Person
    {
        public int PrimaryKey { get; set; }
        public string EnterCode { get; set; }
        public string EmpId { get; set; }
        public string Name { get; set; }
        public int Sex { get; set; }
        public string Mobile { get; set; }
        public string Sequence { get; set; }
        /// <summary>
        /// "Y" 为专家
        /// </summary>
        public string IsExpert { get; set; }
        /// <summary>
        /// 按部门查询时所在部门
        /// </summary>
        public string DepID { get; set; }
        public string DepartName { get; set; }
        /// <summary>
        /// 专家星级
        /// </summary>
        public string StarLevel { get; set; }
        /// <summary>
        /// 是否部门接口人
        /// </summary>
        public string IsInterface { get; set; }
    }
}
