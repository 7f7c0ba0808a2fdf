using System.Collections.Generic;


namespace DaldaNex
{
    /// <summary>
    /// 历史会话查询结果
    /// </summary>
    public class HistoryQueryResulet
    {
        /// <summary>
        /// 会话列表
        /// </summary>
        public List<MessageCenterRecord> MessageCenterList = new List<MessageCenterRecord>();      
        /// <summary>
        ///  角色类型
        /// </summary>
        public string Role_code { get; set; }
        /// <summary>
        /// 报警记录数
        /// </summary>
        public string Sum { get; set; }
        /// <summary>
        /// 简报记录数
        /// </summary>
        public string Count { get; set; } 
        /// <summary>
        /// 总记录数
        /// </summary>
        public string TotalCount { get; set; }
    }
}
