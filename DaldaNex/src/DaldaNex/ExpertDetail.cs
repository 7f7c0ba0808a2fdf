namespace DaldaNex
{
    /// <summary>
    /// 群组范围获取专家详情
    /// </summary>
    public class ExpertDetail
    {
        /// <summary>
        /// 创建讨论组账户
        /// </summary>
        public string Createor { get; set; }
        /// <summary>
        /// 在线人数
        /// </summary>
        public string OnlieCount { get; set; }
        /// <summary>
        /// 讨论组创建时间
        /// </summary>
        public string Create_Time { get; set; }
        /// <summary>
        /// 职位
        /// </summary>
        public string Position_Name { get; set; }
        /// <summary>
        /// 账户
        /// </summary>
        public string Login_Name { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public string Title { get; set; }
    }
}
