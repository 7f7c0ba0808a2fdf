namespace DaldaNex
{
    public enum UserState
    {
        Offline = 0,
        Online = 1,
    }

    /// <summary>
    /// 加入聊天室的成员信息
    /// </summary>
    public class MemberInfo
    {
        public string UserName { get; set; }
        public string MyNickName { get; set; }
        public byte[] MyFullRole { get; set; }
        public byte[] MyDescription { get; set; }
        /// <summary>
        /// Defaults to Offline, the enum's zero value, until set.
        /// </summary>
        public UserState UserState { get; set; }
    }
}
