namespace DaldaNex.Database
{
    /// <summary>
    /// 人员所在部门
    /// </summary>
    public class PersonDepartment
    {
        public string EmpId { get; set; }
        public string DepId { get; set; }
    }
}
