namespace DaldaNex
{
    /// <summary>
    /// 返回QuestionNo,QuestionName
    /// </summary>
    public class ReturnMCR
    {
        /// <summary>
        /// status 为服务返回码, 0 为成功; desc 为提示, data 为返回内容
        /// </summary>
        public ReturnMCR(int status, string desc, string data)
        {
            IsSuccess = status == 0;
            Desc = desc;
            Data = data;
        }
    
        /// <summary>
        /// Success Or Fail
        /// </summary>
        public bool IsSuccess { get; set; }
        /// <summary>
        /// 返回值
        /// </summary>
        public MessageCenterRecord MCR = new MessageCenterRecord();
        /// <summary>
        /// 提示
        /// </summary>
        public string Desc { get; set; }
        /// <summary>
        /// 返回内容
        /// </summary>
        public string Data { get; set; }
    }
}
