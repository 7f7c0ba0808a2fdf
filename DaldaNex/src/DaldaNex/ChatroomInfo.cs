using Newtonsoft.Json.Linq;

namespace DaldaNex
{
    /// <summary>
    /// 讨论组信息
    /// </summary>
    public class ChatroomInfo
    {
        /// <summary>
        /// Strings start empty and MemberCount at 0. ID remains 0 until assigned. ModifyTime is
        /// stored as text.
        /// </summary>
        public ChatroomInfo()
        {
            RoomJID = "";
            RoomName = "";
            MemberCount = 0;
            ModifyTime = "";
        }
        /// <summary>
        /// 自动编号ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 讨论组JID
        /// </summary>
        public string RoomJID { get; set; }
        /// <summary>
        /// 讨论组名称
        /// </summary>
        public string RoomName { get; set; }
        /// <summary>
        /// 人数
        /// </summary>
        public int MemberCount { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public string ModifyTime { get; set; }
    }
}
