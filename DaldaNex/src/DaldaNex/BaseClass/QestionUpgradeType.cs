/*
 * Holds a work-order type as a plain Name and Value pair.
 */
using Newtonsoft.Json.Linq;
using log4net;
using DaldaNex.Helper;

namespace DaldaNex.BaseClass
{
/// <summary>
    /// 工单类型
    /// </summary>
    public class QestionUpgradeType
    {
        public string Name;
        public string Value;
    }
}
