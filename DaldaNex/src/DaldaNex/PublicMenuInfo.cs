/*
 * Represents one node of a public-account menu tree. Name, Type, Key and Url describe the item,
 * SubMenuList holds the child nodes and Parent points back up the tree. Parent and SubMenuList are
 * set independently, so code that builds the tree must set both to keep them in step.
 */
using System;
using System.Collections.Generic;

namespace DaldaNex
{
    public class PublicMenuInfo
    {
        /// <summary>
        /// Stays null for a top-level item until a parent is assigned.
        /// </summary>
        private PublicMenuInfo _parent;
        /// <summary>
        /// 菜单名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 菜单类型
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 菜单key
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 菜单地址
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// 是否存在子菜单
        /// </summary>
        public bool HasChildren
        {
            get
            {
                // Derived from the child count each time it is read. If SubMenuList is replaced
                // with null, reading this throws.
                if (_subMenuList.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// 是否存在分割线
        /// </summary>
        public bool HasLine { get; set; }
        /// <summary>
        /// 子菜单列表
        /// </summary>
        private List<PublicMenuInfo> _subMenuList = new List<PublicMenuInfo>();
        public List<PublicMenuInfo> SubMenuList
        {
            get { return _subMenuList; }
            set { _subMenuList = value; }
        }
        /// <summary>
        /// 菜单
        /// </summary>
        public PublicMenuInfo MenuInfo
        {
            // Returns the node itself, not a copy.
            get { return this; }
        }
        /// <summary>
        /// 父级别菜单
        /// </summary>
        public PublicMenuInfo Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }
    }
}
