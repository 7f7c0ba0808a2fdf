namespace DaldaNex.DataModel
{
    /// <summary>
    /// One entry in a requirement's operation history; all values are kept as the strings received.
    /// </summary>
    public class RequirementItemTrack
    {
        /// <summary>
        /// 操作类型；关注OwnerAttention,取消关注OwnerCancelAttention,反馈Feedback,更改完成度SetFinished,指派SetEexcutor
        /// </summary>
        public string OperateType { get; set; }

        /// <summary>
        /// 操作者
        /// </summary>
        public string Operator { get; set; }

        /// <summary>
        /// 操作对象，指派时为环节处理人，其它时候忽略
        /// </summary>
        public string TargertName { get; set; }

        /// <summary>
        /// 环节名称
        /// </summary>
        public string CircleName { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public string OperateTime { get; set; }
    }

    /// <summary>
    /// AT数据
    /// </summary>
    public class ATItem
    {
        /// <summary>
        /// Key and value of one mention entry; the values are kept as received.
        /// </summary>
        public string ATKey { get; set; }

        public string ATValue { get; set; }

        /// <summary>
        /// 主要用于监控中心的小组这个属性
        /// </summary>
        public string ATValue2 { get; set; }
    }
}
