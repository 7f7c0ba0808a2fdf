namespace DaldaNex.Database
{
    /// <summary>
    /// 通讯录虚拟群组(专业/科目)
    /// </summary>
    public class VirtualGroup
    {
        public int PrimaryKey { get; set; }
        public string EnterCode { get; set; }
        public string GroupId { get; set; }
        public string GroupName { get; set; }
        public string Sequence { get; set; }
        public string ParentID { get; set; }
        /// <summary>
        /// 1001 专业, 1002 其它
        /// </summary>
        public string SubType { get; set; }
    }
}
