namespace DaldaNex
{
    /// <summary>
    /// 商机单选择项：Value 为提交给服务端的编码，DisplayText 为界面显示的文字
    /// </summary>
    public class BusinessCommonType
    {
        public string Value { get; set; }
        public string DisplayText { get; set; }
    }
}
