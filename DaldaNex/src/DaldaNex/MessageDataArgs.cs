using System.Collections.Generic;

namespace DaldaNex
{
    /// <summary>
    /// 一页聊天记录及该会话的消息总数
    /// </summary>
    public class MessageDataArgs
    {
        public List<MessageData> Messages { get; set; } = new List<MessageData>();
        /// <summary>
        /// TotalCount counts the whole conversation, so it can exceed Messages.Count for one page.
        /// </summary>
        public long TotalCount { get; set; }
    }
}
