using System;
using DaldaNex.Helper;

namespace DaldaNex.BaseClass
{
    /// <summary>
    /// Record of one hand-off step of a question; the public field names match column-style
    /// upper-case keys.
    /// </summary>
    public class QuestionFlowLocus
    {
        /// <summary>
        /// 流转状态
        /// </summary>
        public string CUR_STATUS;
        /// <summary>
        /// 处理人名称
        /// </summary>
        public string QUESTION_TO_NAME;
        /// <summary>
        /// 处理部门
        /// </summary>
        public string QUESTION_TO_DEPT;
        /// <summary>
        ///处理部门名称 
        /// </summary>
        public string QUESTION_TO_DEPT_NAME;
        /// <summary>
        /// 处理群组名称
        /// </summary>
        public string QUESTION_TO_GROUP_NAME;
        /// <summary>
        ///流转发送人名称 
        /// </summary>
        public string QUESTION_DISPATHER_NAME;
        /// <summary>
        /// 流转发送人部门
        /// </summary>
        public string QUESTION_DISPATHER_DEPT;
        /// <summary>
        /// 拥有者部门
        /// </summary>
        public string QUESTION_OWNER_DEPT;
        /// <summary>
        /// 操作类型
        /// </summary>
        public string OPR_TYPE;
        /// <summary>
        /// 问题ID
        /// </summary>
        public string QUESTION_ID;
        /// <summary>
        /// 拥有者名称
        /// </summary>
        public string QUESTION_OWNER_NAME;
        /// <summary>
        /// 业务ID
        /// </summary>
        public string QUESTION_BUSI_ID;
        /// <summary>
        /// 流转原因
        /// </summary>
        public string REASON;
        /// <summary>
        /// 是否默认（0非默认，1默认）
        /// </summary>
        public string IS_DEFAULT;
        /// <summary>
        /// 上一个状态
        /// </summary>
        public string PRE_STATUS;
        /// <summary>
        /// 流转日期
        /// </summary>
        public DateTime SWITCH_DATA;
    }

}
