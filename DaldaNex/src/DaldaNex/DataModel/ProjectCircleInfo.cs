/*
 * Extends circle data with project and business fields, and adds a separate record for a project's
 * owners and phases. In ProjectCircleInfo, status, score, life cycle, title, circle status,
 * completion flag and unread count notify bound views on every set. The other fields are plain
 * auto-properties, so bound views keep showing whatever value they read first. Attachments holds
 * the data items and AttachmentCollection holds the file controls built for display; neither has a
 * setter, so both are changed in place. In ProjectExtendInfo every property except ProjectId
 * notifies.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DaldaNex.Controls;

namespace DaldaNex.DataModel
{
    /// <summary>
    /// 项目圈：圈子信息加上所属商机、项目经理、状态等；Bus_Status 为 "3" 申请办结，"4" 已结案
    /// </summary>
    public class ProjectCircleInfo : CircleInfo
    {
        public string QuestionId { get; set; }
        public string ProjectManager { get; set; }
        public string CustomerManager { get; set; }
        public string IsCreator { get; set; }
        public string BusinessNo { get; set; }
        public string BusinessType { get; set; }
        public string BusinessCreator { get; set; }
        public string BusinessCreatorDept { get; set; }
        public string Name_Business_No { get; set; }
        public string Create_Date { get; set; }
        public string Create_Time { get; set; }
        public string Bus_Desc { get; set; }
        public string ProjectType { get; set; }
        public string ProjectContactNo { get; set; }
        public string ParentCircleName { get; set; }
        public string CheckedStatus { get; set; }
        /// <summary>
        /// This flag has no notification, so a value set after binding does not reach a bound view.
        /// </summary>
        public bool IsAllTaskCompleted { get; set; }

        private string busStatus;
        /// <summary>
        /// The event is raised even when the same status is set again, so listeners may run more
        /// than once for one value.
        /// </summary>
        public string Bus_Status
        {
            get { return busStatus; }
            set { busStatus = value; ReportPropertyChanged("Bus_Status"); }
        }

        private string projectScore;
        public string ProjectScore
        {
            get { return projectScore; }
            set { projectScore = value; ReportPropertyChanged("ProjectScore"); }
        }

        private string projectLifeCircle;
        public string ProjectLifeCircle
        {
            get { return projectLifeCircle; }
            set { projectLifeCircle = value; ReportPropertyChanged("ProjectLifeCircle"); }
        }

        private string circleTitle;
        public string CircleTitle
        {
            get { return circleTitle; }
            set { circleTitle = value; ReportPropertyChanged("CircleTitle"); }
        }

        private string circleStatus;
        public string CircleStatus
        {
            get { return circleStatus; }
            set { circleStatus = value; ReportPropertyChanged("CircleStatus"); }
        }

        private bool isProjectCompleted;
        public bool IsProjectCompleted
        {
            get { return isProjectCompleted; }
            set { isProjectCompleted = value; ReportPropertyChanged("IsProjectCompleted"); }
        }

        private int unreadCount;
        /// <summary>
        /// The count notifies on each set, so a view bound to it follows every increment and reset.
        /// </summary>
        public int UnreadCount
        {
            get { return unreadCount; }
            set { unreadCount = value; ReportPropertyChanged("UnreadCount"); }
        }

        /// <summary>
        /// The list is created together with the object and has no setter, so it is never null.
        /// Callers add and remove items rather than replace it.
        /// </summary>
        private List<AttachmentData> attachments = new List<AttachmentData>();
        public List<AttachmentData> Attachments
        {
            get { return attachments; }
        }

        // Created on first use.
        private ObservableCollection<AttacheFileControl> attachmentCollection;
        /// <summary>
        /// ?? creates the collection only while the field is still null, so every later read
        /// returns the same instance. As an ObservableCollection it lets a bound list see adds and
        /// removes.
        /// </summary>
        public ObservableCollection<AttacheFileControl> AttachmentCollection
        {
            get { return attachmentCollection ?? (attachmentCollection = new ObservableCollection<AttacheFileControl>()); }
        }
    }

    /// <summary>
    /// 项目详情页的项目负责人信息
    /// </summary>
    public class ProjectExtendInfo : PropertyChangedImp
    {
        /// <summary>
        /// ProjectId is the only property here without notification; a new id set after binding is
        /// not shown.
        /// </summary>
        public string ProjectId { get; set; }

        /// <summary>
        /// Each property below stores its value and then raises its own name. That string must
        /// match the property name exactly, or bindings never refresh.
        /// </summary>
        private string weekPlan;
        public string WeekPlan { get { return weekPlan; } set { weekPlan = value; ReportPropertyChanged("WeekPlan"); } }

        private string totalDesigner;
        public string TotalDesigner { get { return totalDesigner; } set { totalDesigner = value; ReportPropertyChanged("TotalDesigner"); } }

        private string chiefArchitect;
        public string ChiefArchitect { get { return chiefArchitect; } set { chiefArchitect = value; ReportPropertyChanged("ChiefArchitect"); } }

        private string propertyPharse;
        public string PropertyPharse { get { return propertyPharse; } set { propertyPharse = value; ReportPropertyChanged("PropertyPharse"); } }

        private string nuantongPharse;
        public string NuantongPharse { get { return nuantongPharse; } set { nuantongPharse = value; ReportPropertyChanged("NuantongPharse"); } }

        private string gpsPharse;
        public string GPSPharse { get { return gpsPharse; } set { gpsPharse = value; ReportPropertyChanged("GPSPharse"); } }

        private string lightingPharse;
        public string LightingPharse { get { return lightingPharse; } set { lightingPharse = value; ReportPropertyChanged("LightingPharse"); } }

        private string architectPharse;
        public string ArchitectPharse { get { return architectPharse; } set { architectPharse = value; ReportPropertyChanged("ArchitectPharse"); } }

        private string structurePharse;
        public string StructurePharse { get { return structurePharse; } set { structurePharse = value; ReportPropertyChanged("StructurePharse"); } }

        private string electricPharse;
        public string ElectricPharse { get { return electricPharse; } set { electricPharse = value; ReportPropertyChanged("ElectricPharse"); } }
    }
}
