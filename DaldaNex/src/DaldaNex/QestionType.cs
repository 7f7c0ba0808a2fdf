/*
 * Holds one event-type node as plain text: ID, name, level, order, and PARENTID, which points to
 * another node's ID so flat rows can be linked into a tree.
 */
namespace DaldaNex
{
    /// <summary>
    /// 事件类型
    /// </summary>
    public class QestionType
    {
        /// <summary>
        /// No defaults: the empty constructor leaves every field null until its property is set.
        /// </summary>
        private string _id;
        private string _nodename;
        private string _nodelevel;      
        private string _orders;
        private string _parentid;
        public QestionType()
        { }

        /// <summary>
        /// 事件类型ID
        /// </summary>
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// 事件类型名称
        /// </summary>
        public string NODE_NAME
        {
            get { return _nodename; }
            set { _nodename = value; }
        }
        /// <summary>
        /// 事件类型层级
        /// </summary>
        public string NODE_LEVEL
        {
            get { return _nodelevel; }
            set { _nodelevel = value; }
        }       
        /// <summary>
        /// 顺序
        /// </summary>
        public string ORDERS
        {
            // ORDERS and NODE_LEVEL are stored as strings, so a string sort puts "10" before "2".
            get { return _orders; }
            set { _orders = value; }
        }
        /// <summary>
        /// 父级ID
        /// </summary>
        public string PARENTID
        {
            get { return _parentid; }
            set { _parentid = value; }
        }
    }
}
