namespace DaldaNex.BaseClass
{
    /// <summary>
    /// 接口返回结果参数结构定义
    /// </summary>
    public class BusinessReturnParas
    {
        /// <summary>
        /// 执行结果状态 ， 0：成功， -1：失败
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 操作描述
        /// </summary>
        public string Desc { get; set; }
        /// <summary>
        /// 业务ID
        /// </summary>
        public string BusinessId { get; set; }
        /// <summary>
        /// 业务号
        /// </summary>
        public string BusinessNo { get; set; }
        /// <summary>
        /// 当前所属组
        /// </summary>
        public string GroupAccount { get; set; }
        /// <summary>
        /// 业务所处状态
        /// </summary>
        public string BusinessState { get; set; }
        /// <summary>
        /// 业务标题
        /// </summary>
        public string BusinessShowTitle { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateDate { get; set; }
        /// <summary>
        /// 业务描述信息
        /// </summary>
        public string BusinessDesc { get; set; }
        /// <summary>
        /// 业务基类型
        /// </summary>
        public string BusinessBaseType { get; set; }
        /// <summary>
        /// 圈子版本号
        /// </summary>
        public string VersionNo { get; set; }
        /// <summary>
        /// 圈子唯一标识
        /// </summary>
        public string ICTNo { get; set; }
    }
}
