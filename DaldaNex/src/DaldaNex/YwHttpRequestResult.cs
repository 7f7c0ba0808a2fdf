/*
 * Plain holder for a service reply: status code, description, data and an extra ID.
 */
namespace DaldaNex
{
    /// <summary>
    /// HTTP请求结果
    /// </summary>
    public class YwHttpRequestResult
    {
        public int status { get; set; }
        public string desc { get; set; }
        public string data { get; set; }
        public string extendId { get; set; }
    }
}
