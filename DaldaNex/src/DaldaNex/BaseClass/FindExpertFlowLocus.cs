using System;

namespace DaldaNex.BaseClass
{
    /// <summary>
    /// 找专家单流转信息定义
    /// </summary>
    public class FindExpertFlowLocus
    {
        /// <summary>
        /// 访问时间
        /// </summary>
        public DateTime ACCESS_TIME;
        /// <summary>
        /// 类型（用户类型（会员-MEMBER、游客-GUEST））
        /// </summary>
        public string TYPE;
        /// <summary>
        /// 姓名
        /// </summary>
        public string NAME;
    }
}
