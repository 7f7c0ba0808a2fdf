/*
 * Bindable requirement record, built on MessageCenterRecord. Its commands are enabled by
 * ItemStatus together with whether ConfigManager.CurrentUserName equals CircleManager or
 * ProjectManager. Executing a command only forwards the record to a callback delegate that the
 * owner assigns. StatusString turns the status code into a display label, and IsJXBusiness mirrors
 * a static flag on BusinessViewModelBase.
 */
using DaldaNex.Controls;
using DaldaNex.Helper;
using DaldaNex.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace DaldaNex.DataModel
{
    public class RequirmentCircleRecord : MessageCenterRecord
    {
        public string statusString;

        private bool isJXBusiness;

        public string CircleId { get; set; }

        public string CircleName { get; set; }

        private string circleManager = string.Empty;
        /// <summary>
        /// CircleManager and ProjectManager start empty, and the command predicates compare them
        /// with the current user name.
        /// </summary>
        public string CircleManager
        {
            get { return circleManager; }
            set { circleManager = value; ReportPropertyChanged("CircleManager"); }
        }

        public string CircleManagerName { get; set; }

        private string projectManager = string.Empty;
        public string ProjectManager
        {
            get { return projectManager; }
            set { projectManager = value; ReportPropertyChanged("ProjectManager"); }
        }

        public string BusinessNo { get; set; }
        public string BusinessDeptId { get; set; }

        public string OperateStatus { get; set; }

        private string itemStatus = string.Empty;
        public string ItemStatus
        {
            get { return itemStatus; }
            set { itemStatus = value; ReportPropertyChanged("ItemStatus"); }
        }

        /// <summary>
        /// Computed on each read. Codes "0" to "4" map to the five labels, and any other value,
        /// including the empty default, gives the fallback label. Assigning ItemStatus notifies
        /// only "ItemStatus", not this property.
        /// </summary>
        public string StatusString
        {
            get
            {
                switch (this.ItemStatus)
                {
                    case "0":
                        return "未分派";
                    case "1":
                        return "已分派";
                    case "2":
                        return "已接收";
                    case "3":
                        return "已办结";
                    case "4":
                        return "已结案";
                    default:
                        return "未知";
                }
            }
        }

        /// <summary>
        /// Public backing field: assigning it directly skips the change notification that
        /// LevelString raises. The creatorPosition field below is exposed the same way.
        /// </summary>
        public string levelString;
        public string LevelString
        {
            get { return levelString; }
            set
            {
                if (levelString != value)
                {
                    levelString = value;
                    ReportPropertyChanged("LevelString");
                }
            }
        }

        public string creatorPosition;
        public string CreatorPosition
        {
            get { return creatorPosition; }
            set
            {
                if (creatorPosition != value)
                {
                    creatorPosition = value;
                    ReportPropertyChanged("CreatorPosition");
                }
            }
        }

        public bool IsJXBusiness
        {
            // Re-read on every access, and true exactly when
            // BusinessViewModelBase.IsJXAreaSupported is false; the field only stores the last
            // result.
            get { return isJXBusiness = !BusinessViewModelBase.IsJXAreaSupported; }
        }

        public string BusinessBaseType { get; set; }

        public List<AttachmentData> Attachments { get; set; }

        // Created on first use.
        private ObservableCollection<AttacheFileControl> attachmentCollection;

        /// <summary>
        /// Kept once created, so bindings share one instance; nothing here fills it from
        /// Attachments.
        /// </summary>
        public ObservableCollection<AttacheFileControl> AttachmentCollection
        {
            get { return attachmentCollection ?? (attachmentCollection = new ObservableCollection<AttacheFileControl>()); }
        }

        public bool IsProjectCreated { get; set; }

        /// <summary>
        /// Handles only "ItemStatus", by building a fresh TakeCommand and writing its CanExecute
        /// result to trace output. Other names are ignored, and nothing is notified.
        /// </summary>
        public void ReportItemPropertChanged(string propertyName)
        {
            if (propertyName == "ItemStatus")
            {
                System.Diagnostics.Trace.TraceInformation(TakeCommand.CanExecute(null).ToString());
            }
        }


        /// <summary>
        /// Each read builds a new command. Its predicate reads ItemStatus and CircleManager when it
        /// is evaluated, and the callback field is read when it executes, so later assignments
        /// still take effect; a null callback does nothing.
        /// </summary>
        public ICommand AssignCommand
        {
            get
            {
                return new GenericCommand()
                {
                    CanExecuteCallback = param => { return this.ItemStatus == "0" && this.CircleManager == ConfigManager.CurrentUserName; },
                    ExecuteCallback = param =>
                    {
                        if (AssignCallback != null)
                            AssignCallback(this);
                    }
                };
            }
        }

        /// <summary>
        /// Example: at ItemStatus "1", a user who is CircleManager gets Take, a user who is
        /// ProjectManager gets Accept, and a user who is both gets both. Assign applies only at
        /// status "0".
        /// </summary>
        public ICommand TakeCommand
        {
            get
            {
                return new GenericCommand()
                {
                    CanExecuteCallback = param => { return this.ItemStatus == "1" && this.CircleManager == ConfigManager.CurrentUserName; },
                    ExecuteCallback = param =>
                    {
                        if (TakeCallback != null)
                            TakeCallback(this);
                    }
                };
            }
        }

        public ICommand AcceptCommand
        {
            get
            {
                return new GenericCommand()
                {
                    CanExecuteCallback = param => { return this.ItemStatus == "1" && this.ProjectManager == ConfigManager.CurrentUserName; },
                    ExecuteCallback = param =>
                    {
                        if (AcceptCallback != null)
                            AcceptCallback(this);
                    }
                };
            }
        }

        /// <summary>
        /// CanExecute returns false in every case, unlike the other commands.
        /// </summary>
        public ICommand RejectCommand
        {
            get
            {
                return new GenericCommand()
                {
                    CanExecuteCallback = param => { return false; },
                    ExecuteCallback = param =>
                    {
                        if (RejectCallback != null)
                            RejectCallback(this);
                    }
                };
            }
        }

        /// <summary>
        /// History and BusDetail are executable in every status and for every user.
        /// </summary>
        public ICommand HistoryCommand
        {
            get
            {
                return new GenericCommand()
                {
                    CanExecuteCallback = param => { return true; },
                    ExecuteCallback = param =>
                    {
                        if (HistoryCallback != null)
                            HistoryCallback(this);
                    }
                };
            }
        }

        public ICommand BusDetailCommand
        {
            get
            {
                return new GenericCommand()
                {
                    CanExecuteCallback = param => { return true; },
                    ExecuteCallback = param =>
                    {
                        if (BusDetailCallback != null)
                            BusDetailCallback(this);
                    }
                };
            }
        }

        /// <summary>
        /// This record type's own callback signature; each callback receives the record whose
        /// command fired.
        /// </summary>
        public delegate void OperateCallback(RequirmentCircleRecord item);
        public OperateCallback AssignCallback;
        public OperateCallback TakeCallback;
        public OperateCallback AcceptCallback;
        public OperateCallback RejectCallback;
        public OperateCallback HistoryCallback;

        public OperateCallback BusDetailCallback;
    }
}
