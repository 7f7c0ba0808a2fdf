/*
 * Plain data holder pairing a company code with its name.
 */
namespace DaldaNex
{
    /// <summary>
    /// 企业信息
    /// </summary>
    public class CompanyInfo
    {
        public string EnterCode { get; set; }
        public string EnterName { get; set; }
    }
}
