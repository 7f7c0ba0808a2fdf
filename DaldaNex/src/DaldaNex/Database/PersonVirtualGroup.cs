namespace DaldaNex.Database
{
    /// <summary>
    /// 人员所在虚拟群组
    /// </summary>
    public class PersonVirtualGroup
    {
        public int PrimaryKey { get; set; }
        public string EnterCode { get; set; }
        public string EmpId { get; set; }
        public string GroupId { get; set; }
        public string SubType { get; set; }
    }
}
