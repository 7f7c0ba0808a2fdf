using System;
using Newtonsoft.Json.Linq;

namespace DaldaNex
{
    /// <summary>
    /// 消息记录
    /// </summary>
    public class MessageRecord
    {
        /// <summary>
        /// Every string except ToAccount and QuestionId starts empty. Those two stay null until
        /// assigned, and ID stays 0.
        /// </summary>
        public MessageRecord()
        {
            UID = "";
            SendAccount =  "";
            SendName = "";
            MemberAccount = "";
            SendName = "";
            // Status, direction, type and read flag are int codes that all default to 0.
            SendStatus = 0;
            SendStatusDesc = "";
            Message = "";
            // SendTime is kept as text. Nothing here parses it, so any sorting by it compares
            // strings.
            SendTime = "";
            DeviceType = "";
            EnterCode = "";
            Direction = 0;
            Type = 0;
            HasRead = 0;
        }
        public int ID { get; set; }
        /// <summary>
        /// SessionID
        /// </summary>
        public string UID { get; set; }
        /// <summary>
        /// 发送者账户
        /// </summary>
        public string SendAccount { get; set; }
        /// <summary>
        /// 会话对象（可能是个人或讨论组）
        /// </summary>
        public string ToAccount { get; set; }
        /// <summary>
        /// 讨论组成员账户
        /// </summary>
        public string MemberAccount { get; set; }
        /// <summary>
        /// 发送者姓名
        /// </summary>
        public string SendName { get; set; }
        /// <summary>
        /// 消息内容
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int SendStatus { get; set; }
        /// <summary>
        /// 状态描述
        /// </summary>
        public string SendStatusDesc { get; set; }
        /// <summary>
        /// 发送时
        /// </summary>
        public string SendTime { get; set; }
        /// <summary>
        /// 客户端类型 windows,web,android
        /// </summary>
        public string DeviceType { get; set; }
       
        /// <summary>
        /// 企业注册ID
        /// </summary>
        public string EnterCode { get; set; }
        /// <summary>
        /// 消息方向 收、发
        /// </summary>
        public int Direction { get; set; }
        /// <summary>
        /// 消息类型
        /// </summary>
        public int Type { get; set; }
        ///<summary>
        ///是否已经阅读
        /// </summary>
        public int HasRead { get; set; }
        /// <summary>
        /// 业务ID
        /// </summary>
        public string QuestionId { get; set; }
    }
}
