namespace DaldaNex.Helper
{
    /// <summary>
    /// 文件大小
    /// </summary>
    public class FileSize
    {
        /// <summary>
        /// 实际大小
        /// </summary>
        public double Size;

        /// <summary>
        /// 单位
        /// </summary>
        public int Unit { get; set; }
    }
}
