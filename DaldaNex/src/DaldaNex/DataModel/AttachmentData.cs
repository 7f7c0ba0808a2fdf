using System;

namespace DaldaNex.DataModel
{
    /// <summary>
    /// Plain data holder; every property is a string and may be null.
    /// </summary>
    public class AttachmentData
    {
        /// <summary>
        /// 文件url
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// 文件类型
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 文件id
        /// </summary>
        public string Id { get; set; }
    }
}
