using System.Collections.Generic;

namespace DaldaNex
{
    /// <summary>
    /// Unlike AppClassInfo, the string fields here have no defaults and stay null until set.
    /// </summary>
    public class AppDetailInfo
    {
        #region "属性"

        /// <summary>
        /// 应用ID
        /// </summary>
        public string AppID { get; set; }

        /// <summary>
        /// 应用名称
        /// </summary>
        public string AppName { get; set; }

        /// <summary>
        /// 应用大小
        /// </summary>
        public string AppSize { get; set; }

        /// <summary>
        /// 是否必须应用
        /// </summary>
        public string Required { get; set; }

        /// <summary>
        /// 应用开发商/制作者
        /// </summary>
        public string CopyRight { get; set; }

        /// <summary>
        /// 应用描述
        /// </summary>
        public string AppDesc { get; set; }

        /// <summary>
        /// 应用等级
        /// </summary>
        public string AppLevel { get; set; }

        /// <summary>
        /// 应用介绍/推荐指数
        /// </summary>
        public string AppRecommand { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new record can be read or added to without a null check.
        /// </summary>
        private List<ScreenImage> _screenImagelist = new List<ScreenImage>();
        public List<ScreenImage> ScreenImageList
        {
            get { return _screenImagelist; }
            // Stores the given list itself, not a copy, and accepts null, after which the getter
            // returns null.
            set
            {
                _screenImagelist = value;
            }
        }

        /// <summary>
        /// 应用价格
        /// </summary>
        public string Price { get; set; }

        /// <summary>
        /// 应用价格类别
        /// </summary>
        public string PriceType { get; set; }

        /// <summary>
        /// 应用购买时间还有多久过期
        /// </summary>
        public string Duration { get; set; }

        #endregion

        #region "运用截图信息"

        /// <summary>
        /// Nested type, named from outside as AppDetailInfo.ScreenImage.
        /// </summary>
        public class ScreenImage
        {
            /// <summary>
            /// 运用截图ID
            /// </summary>
            public string id { get; set; }

            /// <summary>
            /// 运用截图的URL
            /// </summary>
            public string url { get; set; } 
        }

        #endregion
    }
}
