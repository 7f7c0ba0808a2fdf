namespace DaldaNex
{
    /// <summary>
    /// 本地记录的项目历史(mydata_his)
    /// </summary>
    public class ProjectHistoryInfo
    {
        /// <summary>
        /// This is a data holder only. ID is 0 and ProjectId is null until set.
        /// </summary>
        public int ID { get; set; }
        public string ProjectId { get; set; }
    }
}
