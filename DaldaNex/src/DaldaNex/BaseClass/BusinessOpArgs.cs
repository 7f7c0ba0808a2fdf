namespace DaldaNex.BaseClass
{
    /// <summary>
    /// 请求接口参数
    /// </summary>
    public class BusinessOpArgs
    {
        /// <summary>
        /// 圈子ID
        /// </summary>
        public string CircleId { get; set; }
        /// <summary>
        /// 业务ID
        /// </summary>
        public string BusinessId { get; set; }
        /// <summary>
        /// 业务编号
        /// </summary>
        public string BusinessNo { get; set; }
        /// <summary>
        /// 操作类型（0.处理/回复 1.结束 2.转交 3.会商）
        /// </summary>
        public string OperType { get; set; }
        /// <summary>
        /// 原因
        /// </summary>
        public string Reason { get; set; }
        /// <summary>
        /// 处理情况级别
        /// </summary>
        public string ComLevel { get; set; }
        /// <summary>
        /// 业务办理员手机
        /// </summary>
        public string BusinessManagerPhone { get; set; }
        /// <summary>
        /// 业务基类型
        /// </summary>
        public string BusinessBaseType { get; set; }
    }
}
