namespace DaldaNex.BaseClass
{
    /// <summary>
    /// 操作结果类
    /// </summary>
    public class BusinessOpResult
    {
        /// <summary>
        /// Defaults to status 0 with an empty desc, so an untouched result reads as success rather
        /// than carrying a null description.
        /// </summary>
        public BusinessOpResult()
        {
            this.status = 0;
            this.desc = "";
        }
        /// <summary>
        /// 执行结果状态 ， 0：成功， -1：失败
        /// </summary>
        public int status { get; set; }
        /// <summary>
        /// 操作描述
        /// </summary>
        public string desc { get; set; }
    }
}
