namespace DaldaNex
{
    /// <summary>
    /// 满意度统计(按月、按年)
    /// </summary>
    public class YwSatisfaction
    {
        /// <summary>
        /// 账号
        /// </summary>
        public string account { get; set; }
        /// <summary>
        /// 统计类型: 个人、部门、地区
        /// </summary>
        public YwSatisfaction_type type { get; set; }
        /// <summary>
        /// 非常满意
        /// </summary>
        public int very_satisfied { get; set; }
        /// <summary>
        /// 满意
        /// </summary>
        public int satisfied { get; set; }
        /// <summary>
        /// 一般
        /// </summary>
        public int general { get; set; }
        /// <summary>
        /// 不满意
        /// </summary>
        public int dissatisfied { get; set; }
        /// <summary>
        /// 非常不满意
        /// </summary>
        public int very_dissatisfied { get; set; }
    }
}
