/*
 * Holds one resource-library category's fields, all as strings, so even level, region code and
 * sort priority are stored as text.
 */
namespace DaldaNex
{
    public class AppClassInfo
    {
        #region "属性"

        /// <summary>
        /// 资源库分类ID
        /// </summary>
        public string ClassId { get; set; }

        /// <summary>
        /// 资源库分类名称
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 资源库分类Logo
        /// </summary>
        public string LogoUrl { get; set; }

        /// <summary>
        ///  资源库分类用于层级列表
        /// </summary>
        public string Level { get; set; }

        /// <summary>
        ///  资源库分类用于地区标识编号
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        ///  资源库分类用于排序
        /// </summary>
        public string Priority { get; set; }

        public string Image { get; set; }

        #endregion

        #region "构造方法"

        /// <summary>
        /// Sets every property to an empty string, so readers of a freshly built object never meet
        /// null.
        /// </summary>
        public AppClassInfo()
        {
            ClassId = "";
            ClassName = "";
            LogoUrl = "";
            Level = "";
            Code = "";
            Priority = "";
            Image = "";
        }

        #endregion

        /// <summary>
        /// Returns this same instance rather than a copy, so changes made through it affect this
        /// object.
        /// </summary>
        public AppClassInfo AppClassInfoPtr
        {
            get { return this; }
        }
    }
}
