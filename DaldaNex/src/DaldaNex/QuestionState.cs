namespace DaldaNex
{
    /// <summary>
    /// 工单记录的办结状态（MessageCenterRecord.QuestionState）
    /// </summary>
    public enum QuestionState
    {
        /// <summary>
        /// The values are set explicitly, so reordering the members does not change them.
        /// </summary>
        UNFINISHED = 0,
        FINISHED = 1
    }
}
