namespace DaldaNex
{
    /// <summary>
    /// 消息中心记录的取值（MessageCenterRecord.RecordType / AccountType）
    /// </summary>
    public class ConstHelper
    {
        public enum MessageRecordType
        {
            /// <summary>
            /// 问题工单，同 RecordType.AskQuestion
            /// </summary>
            MRT_Question = 1,
        }

        public enum AccountType
        {
            /// <summary>
            /// 聊天室（单聊为 0）
            /// </summary>
            AT_ChatRoom = 1,
        }
    }
}
