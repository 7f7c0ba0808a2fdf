/*
 * Keeps the signed-in staff member's role, flags, profile, and score and medal counts as public
 * fields on one shared instance. The fields are read and written directly, with no locking and no
 * change notice. Most string fields start empty, so comparisons work before they are filled, but
 * department, parentDept, subject, staff_desc and the *_DESC fields start null.
 */
using System.Collections.Generic;

namespace DaldaNex.BaseClass
{
    /// <summary>
    /// 人员角色及权限；Call 为当前登录人员，由 HttpWebRequestStaffRoles.GetStaffRole 填写
    /// </summary>
    public class Ywstaffroles
    {
        private static Ywstaffroles instance = new Ywstaffroles();
        public static Ywstaffroles Call
        {
            get { return instance; }
        }

        /// <summary>
        /// 角色：1 分派，2 专家，3、4 需发心跳，6 提问端
        /// </summary>
        public string Roleid = string.Empty;
        public string CityID = string.Empty;
        /// <summary>
        /// 登录时间（yyyy-MM-dd HH:mm:ss），早于它的工单消息不处理
        /// </summary>
        public string LoginTime = string.Empty;
        public bool IsProvince;
        public string HasISTM = string.Empty;
        public string HasGift = string.Empty;
        public bool HasReviewStaffRight;
        public string TenantAccount = string.Empty;
        /// <summary>
        /// "1"：专家登录后自动开始接单
        /// </summary>
        public string IsStartService = string.Empty;
        public string HasAuthority = string.Empty;

        #region 人员信息
        public string department;
        public string parentDept;
        public string subject;
        public string is_expert = string.Empty;
        public string staff_desc;
        /// <summary>
        /// Starts as an empty list, so it can be enumerated before anything fills it.
        /// </summary>
        public List<string> shortFlow = new List<string>();
        #endregion

        #region 积分及勋章
        public int JF_Cur_Month;
        public int JF_Total;
        public int VictoryNum;
        public string Victory_DESC;
        public int SMNum;
        public string SM_DESC;
        public int FeNum;
        public string Fe_DESC;
        public int LightSpeedNum;
        public string GS_DESC;
        public int WarmHeartNum;
        public string NX_DESC;
        public int BlackNum;
        public string HD_DESC;
        public int FriendshipNum;
        public string YY_DESC;
        public int MacdaddyNum;
        public string WRM_DESC;
        public int ZGnum;
        public string ZG_DESC;
        #endregion

        /// <summary>
        /// 是否分派员
        /// </summary>
        public bool is_dispatcher()
        {
            // This is an exact string comparison: "1" matches, while " 1" or an empty Roleid does
            // not.
            return Roleid == "1";
        }
    }
}
