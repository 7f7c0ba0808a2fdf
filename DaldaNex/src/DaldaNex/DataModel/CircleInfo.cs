/*
 * Plain data holders for a circle and its members. Only CircleName raises a change notification,
 * through the base class's ReportPropertyChanged, so bound views follow a rename but do not
 * refresh when the other fields change after binding.
 */
using DaldaNex.DataModel;

namespace DaldaNex
{
    /// <summary>
    /// 圈子信息：圈子列表接口的一项；GroupAccount 是圈子的群聊账号（含群聊域名）
    /// </summary>
    public class CircleInfo : PropertyChangedImp
    {
        public string CircleId { get; set; }

        private string circleName;
        /// <summary>
        /// The notification fires on every set, even when the new name equals the old one.
        /// </summary>
        public string CircleName
        {
            get { return circleName; }
            set { circleName = value; ReportPropertyChanged("CircleName"); }
        }

        public string CircleLogo { get; set; }
        public string CircleNum { get; set; }
        public string CircleManager { get; set; }
        public string CircleCreator { get; set; }
        public string CircleDesc { get; set; }
        public string CircleTags { get; set; }
        public string GroupAccount { get; set; }
    }

    /// <summary>
    /// 圈子成员
    /// </summary>
    public class CircleMember
    {
        public string Mobile { get; set; }
        public string Name { get; set; }
        public string PersonArea { get; set; }
    }
}
