namespace DaldaNex
{
    /// <summary>
    /// 返回QuestionNo,QuestionName
    /// </summary>
    public class ReturnMCR
    {
    
        /// <summary>
        /// Success Or Fail
        /// </summary>
        public bool IsSuccess { get; set; }
        /// <summary>
        /// 返回值
        /// </summary>
        public MessageCenterRecord MCR = new MessageCenterRecord();
    }
}
