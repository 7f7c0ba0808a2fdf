namespace DaldaNex.ViewModels
{
    public class BusinessProgress
    {
        public BusinessProgress()
        {
            // Progress starts at 1 rather than 0, so a new object is already at the first step.
            this.CurrentProgress = 1;
        }

        /// <summary>
        /// 当前进度
        /// </summary>
        public int CurrentProgress { get; set; }
        /// <summary>
        /// 办件名称
        /// </summary>
        public string CircleName { get; set; }
        /// <summary>
        /// 办件描述
        /// </summary>
        public string CircleDesc { get; set; }
        /// <summary>
        /// 办件负责人姓名
        /// </summary>
        public string CircleManagerName { get; set; }
        /// <summary>
        /// 办件负责人手机
        /// </summary>
        public string CircleManagerMobile { get; set; }
    }
}
