namespace DaldaNex
{
    /// <summary>
    /// 对话框的关闭方式
    /// </summary>
    public enum DialogReturn
    {
        Cancel = 0,
        OK = 1,
    }
}
