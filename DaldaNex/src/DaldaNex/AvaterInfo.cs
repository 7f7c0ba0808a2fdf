using Newtonsoft.Json.Linq;


namespace DaldaNex
{
    /// <summary>
    /// 头像信息
    /// </summary>
    public class AvaterInfo
    {
        /// <summary>
        /// Strings start empty rather than null, so they can be compared or displayed without null
        /// checks.
        /// </summary>
        public AvaterInfo()
        {
            Account = "";
            Path = "";           
        }
        /// <summary>
        /// ID信息
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 账户
        /// </summary>
        public string Account { get; set; }
        /// <summary>
        /// 文件路径
        /// </summary>
        public string Path { get; set; }
        
    }
}
