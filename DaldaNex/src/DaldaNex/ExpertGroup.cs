namespace DaldaNex
{
    /// <summary>
    /// 专家组
    /// </summary>
    public class ExpertGroup
    {
        /// <summary>
        /// All fields start as empty strings, so a new group has no RoomJID until one is assigned.
        /// CreateTime stays text and is never parsed here.
        /// </summary>
        public ExpertGroup()
        {
            RoomJID = "";
            RoomName = "";
            Tag = "";
            Creator = "";
            CreateTime = "";
        }

        /// <summary>
        /// 讨论组JID
        /// </summary>
        public string RoomJID { get; set; }
        /// <summary>
        /// 讨论组名称
        /// </summary>
        public string RoomName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Tag { get; set; }
        /// <summary>
        /// 创建者
        /// </summary>
        public string Creator { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }
    }
}
