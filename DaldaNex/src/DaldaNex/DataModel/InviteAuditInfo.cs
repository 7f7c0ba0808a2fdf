/*
 * Holds one invitation awaiting audit as a bindable item for a WPF view, and passes the view's
 * agree and reject actions back to whoever owns the item. Each string property stores a backing
 * field, and most of them raise PropertyChanged through ReportPropertyChanged so that bound
 * controls refresh. AgreeCommand and RejectCommand wrap GenericCommand. When run, they hand this
 * instance to the AgreeCallback or RejectCallback delegate, which the owner must assign beforehand
 * or the action does nothing.
 */
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using DaldaNex.Helper;

namespace DaldaNex.DataModel
{
    public class InviteAuditInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Raises PropertyChanged only when at least one handler is subscribed. With no listener,
        /// such as before any binding attaches, the call is a no-op.
        /// </summary>
        protected void ReportPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Every string field starts as string.Empty, so a property that was never set reads as ""
        /// rather than null.
        /// </summary>
        private string inviteAuditId = string.Empty;
        private string projectId = string.Empty;
        private string projectCircleMangerId = string.Empty;
        private string circleLogo = string.Empty;
        private string projectName = string.Empty;
        private string projectDesc = string.Empty;
        private string invitorName = string.Empty;
        private string invitorPhone = string.Empty;
        private string projectManager = string.Empty;
        private string projectManagerName = string.Empty;
        private string auditStatus = string.Empty;
        private string businessDetails = string.Empty;
        private string inviteTime = string.Empty;
        private string invitorDepatement= string.Empty;

       public event PropertyChangedEventHandler PropertyChanged;

       /// <summary>
       /// Does no work itself; all state comes from the field initializers and from later property
       /// assignments.
       /// </summary>
       public InviteAuditInfo()
            {

            }

            /// <summary>
            /// Setting this stores the value without raising PropertyChanged; ProjectId below
            /// behaves the same way.
            /// </summary>
            public string InviteAuditId
            {
                get
                {
                    return inviteAuditId;
                }
                set
                {
                    this.inviteAuditId = value;
                }
            }


            public string ProjectId
            {
                get
                {
                    return projectId;
                }
                set
                {
                    this.projectId = value;
                }
            }

            public string ProjectCircleMangerId
            {
                get
                {
                    return projectCircleMangerId;
                }
                set
                {
                    this.projectCircleMangerId = value;
                    // The string passed must match the property name exactly, because listeners
                    // match by name. If a property is renamed without changing this string, bound
                    // views stop receiving its updates.
                    ReportPropertyChanged("ProjectCircleMangerId");
                }
            }

            /// <summary>
            /// Holds the logo as text. Setting it does not change CircleLogoImage; the two are
            /// stored and notified separately.
            /// </summary>
            public string CircleLogo
            {
                get
                {
                    return circleLogo;
                }
                set
                {
                    this.circleLogo = value;
                    ReportPropertyChanged("CircleLogo");
                }
            }

            public string ProjectName
            {
                get
                {
                    return projectName;
                }
                set
                {
                    this.projectName = value;
                    ReportPropertyChanged("ProjectName");
                }
            }

            public string ProjectDesc
            {
                get
                {
                    return projectDesc;
                }
                set
                {
                    this.projectDesc = value;
                    ReportPropertyChanged("ProjectDesc");
                }
            }

            public string InvitorName
            {
                get
                {
                    return invitorName;
                }
                set
                {
                    this.invitorName = value;
                    ReportPropertyChanged("InvitorName");
                }
            }

            public string InvitorPhone
            {
                get
                {
                    return invitorPhone;
                }
                set
                {
                    this.invitorPhone = value;
                    ReportPropertyChanged("InvitorPhone");
                }
            }

            public string ProjectManager
            {
                get
                {
                    return projectManager;
                }
                set
                {
                    this.projectManager = value;
                    ReportPropertyChanged("ProjectManager");
                }
            }

            public string ProjectManagerName
            {
                get
                {
                    return projectManagerName;
                }
                set
                {
                    this.projectManagerName = value;
                    ReportPropertyChanged("ProjectManagerName");
                }
            }

            public string AuditStatus
            {
                get
                {
                    return auditStatus;
                }
                set
                {
                    this.auditStatus = value;
                    ReportPropertyChanged("AuditStatus");
                }
            }

            public string BusinessDetails
            {
                get
                {
                    return businessDetails;
                }
                set
                {
                    this.businessDetails = value;
                    ReportPropertyChanged("BusinessDetails");
                }
            }

            public string InviteTime
            {
                get
                {
                    return inviteTime;
                }
                set
                {
                    this.inviteTime = value;
                    ReportPropertyChanged("InviteTime");
                }
            }

            public string InvitorDepatement
            {
                get
                {
                    return invitorDepatement;
                }
                set
                {
                    this.invitorDepatement = value;
                    ReportPropertyChanged("InvitorDepatement");
                }
            }

            /// <summary>
            /// Stays null until something assigns an image, since it has no initializer.
            /// </summary>
            BitmapImage circleLogoImage;
            public BitmapImage CircleLogoImage
            {
                get
                {
                    return circleLogoImage;
                }
                set
                {
                    this.circleLogoImage = value;
                    ReportPropertyChanged("CircleLogoImage");
                }
            }

            public ICommand AgreeCommand
            {
                get
                {
                    // Every read of this property builds a new GenericCommand, so two reads return
                    // distinct objects. AgreeCallback is looked up only when the command executes,
                    // so a callback assigned after the view bound the command still takes effect.
                    return new GenericCommand
                    {
                        ExecuteCallback = param =>
                        {
                            // If no callback has been assigned, executing the command does
                            // nothing.
                            if (AgreeCallback != null)
                                AgreeCallback(this);
                        },

                        CanExecuteCallback = param =>
                        {
                            // Always reports the command as executable, so this command never
                            // disables its control on its own.
                            return true;
                        }
                    };
                }
            }

            public ICommand RejectCommand
            {
                get
                {
                    return new GenericCommand
                    {
                        ExecuteCallback = param =>
                        {
                            // Passes this item rather than the command parameter; the parameter is
                            // ignored.
                            if (RejectCallback != null)
                                RejectCallback(this);
                        },
                        CanExecuteCallback = param =>
                        {
                            return true;
                        }
                    };
                }
            }

            /// <summary>
            /// Exposes the instance as a property, so a binding path can reach the whole item.
            /// </summary>
            public InviteAuditInfo Self
            {
                get
                {
                    return this;
                }
            }

            /// <summary>
            /// Callbacks receive the item the action was taken on. This lets one handler serve
            /// every item in a list.
            /// </summary>
            public delegate void OperateCallback(InviteAuditInfo item);

            /// <summary>
            /// These are plain delegate fields, not events. Assigning with = replaces any earlier
            /// handler, while += combines them.
            /// </summary>
            public OperateCallback AgreeCallback;
            public OperateCallback RejectCallback;

    }
}
