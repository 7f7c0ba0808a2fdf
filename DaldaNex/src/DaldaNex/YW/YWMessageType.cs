namespace DaldaNex.YW
{
    /// <summary>
    /// YWMessageBox 的按钮
    /// </summary>
    public enum YWMessageType
    {
        /// <summary>
        /// 只有确定按钮
        /// </summary>
        singleok,
    }
}
