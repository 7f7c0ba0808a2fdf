/*
 * Describes one public account: its ID, name and description, three int flags that all default to
 * 0, and the list of its top-level PublicMenuInfo menu nodes.
 */
using System.Collections.Generic;

namespace DaldaNex
{
    public class PulicAccountInfo
    {
        /// <summary>
        /// Starts empty, so MenuInfo is never null unless a caller assigns null.
        /// </summary>
        private List<PublicMenuInfo> _menuInfo = new List<PublicMenuInfo>();
        public PulicAccountInfo()
        {
            AccountID = "";
            Name = "";
            Desc = "";
            // The flags are ints set to 0 here; no other values are defined in this code.
            IsAuth = 0;            
            IsAttend = 0;
            IsReceive = 0;
        }
        /// <summary>
        /// 账户ID
        /// </summary>
        public string AccountID { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string Desc { get; set; }
        /// <summary>
        /// 是否认证账户
        /// </summary>
        public int IsAuth { get; set; }
        /// <summary>
        /// 是否接收消息
        /// </summary>
        public int IsReceive { get; set; }        
        /// <summary>
        /// 是否关注
        /// </summary>
        public int IsAttend { get; set; }
        /// <summary>
        /// 菜单
        /// </summary>
        public  List<PublicMenuInfo> MenuInfo
        {
            get { return _menuInfo; }
            set { _menuInfo = value; }
        }
    }
}
