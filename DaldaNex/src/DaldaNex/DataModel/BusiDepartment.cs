/*
 * Holds a department's id and name for binding. Only DeptName calls ReportPropertyChanged, so a
 * bound view refreshes when the name changes but not when the id does.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using DaldaNex.Helper;

namespace DaldaNex.DataModel
{
    /// <summary>
    /// 营业部实体
    /// </summary>
    public class BusiDepartment : PropertyChangedImp
    {
        public string DeptId { get; set; }
        private string deptName;
        public string DeptName{
            get{return deptName;}
            set{
                deptName = value;
                ReportPropertyChanged("DeptName");
            }
        }

    }
}
