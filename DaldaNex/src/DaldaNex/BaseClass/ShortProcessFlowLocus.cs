using System;
using DaldaNex.Helper;

namespace DaldaNex.BaseClass
{
    /// <summary>
    /// Record of one hand-off step of a personal item; FLOW_TIME holds when it was passed on and
    /// PRE_STATUS the state before it.
    /// </summary>
    public class ShortProcessFlowLocus
    {
        /// <summary>
        /// 流转前处理人
        /// </summary>
        public string PRE_HANDLER_NAME;
        /// <summary>
        /// 当前状态
        /// </summary>
        public string CUR_STATUS;
        /// <summary>
        /// 当前处理人
        /// </summary>
        public string CUR_HANDLER;
        /// <summary>
        /// 当前处理人名称
        /// </summary>
        public string CUR_HANDLER_NAME;
        /// <summary>
        /// 创建者名称
        /// </summary>
        public string CREATOR_NAME;
        /// <summary>
        /// 个人事项名称
        /// </summary>
        public string SP_NAME;
        /// <summary>
        /// 个人事项序列
        /// </summary>
        public string SERIAL_NO;
        /// <summary>
        /// 操作类型
        /// </summary>
        public string OPR_TYPE;
        /// <summary>
        /// 流转前处理人
        /// </summary>
        public string PRE_HANDLER;
        /// <summary>
        /// 反馈原因
        /// </summary>
        public string REASON;
        /// <summary>
        /// 转交时间
        /// </summary>
        public DateTime FLOW_TIME;
        /// <summary>
        /// 上一个状态
        /// </summary>
        public string PRE_STATUS;
        /// <summary>
        /// 个人事项ID
        /// </summary>
        public string SID;
    }
}
