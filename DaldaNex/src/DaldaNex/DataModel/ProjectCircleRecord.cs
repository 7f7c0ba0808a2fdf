/*
 * Holds one project-circle task for binding and works out which action buttons the current user
 * sees. Assigning TaskStatus compares ConfigManager.CurrentUserName with each receiver's Mobile
 * and with CircleInfo.ProjectManager, then sets the visibility flags. When SubTypeId is "2001" it
 * also sets the quote flags and calls ResetQuoteCheckButton. The commands do no work themselves:
 * each passes the record to a callback delegate that the owner assigns. TaskEvaluate carries a
 * score, a percentage and five star flags, and TaskReceiver is the receiver row whose Mobile
 * drives the user match.
 */
using DaldaNex.Controls;
using DaldaNex.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace DaldaNex.DataModel
{
    public class ProjectCircleRecord : PropertyChangedImp
    {
        /// <summary>
        /// CircleInfo and TaskReceivers must be non-null before TaskStatus is assigned, because its
        /// setter and the IsAcceptVisible and IsFinishVisible getters dereference both without
        /// checks.
        /// </summary>
        public ProjectCircleRecord()
        {
            this.UnReadCount = 0;
            this.Description = "";
            CircleInfo = new ProjectCircleInfo();

            TaskReceivers = new List<TaskReceiver>();
        }
        public ProjectCircleInfo CircleInfo { get; set; }

        public string ProjectNo { get; set; }
        public string ProjectStatus { get; set; }

        public string BusinessNo { get; set; }

        public string Description { get; set; }
        public string LimitedTime { get; set; }

        public bool IsMyTask { get; set; }
        public string IsTaskCreator { get; set; }
        public string TaskCreator { get; set; }
        public string TaskCreatorName { get; set; }
        public string TaskId { get; set; }
        private string taskstatus;
        /// <summary>
        /// Flags are derived only at assignment, so SubTypeId, TaskReceivers and
        /// CircleInfo.ProjectManager must already hold their final values; changing them later
        /// recomputes nothing. Every assignment raises notifications, even when the status is
        /// unchanged.
        /// </summary>
        public string TaskStatus
        {
            get { return taskstatus; }
            set
            {
                taskstatus = value;
                ReportPropertyChanged("TaskStatus");
                // Example: with a receiver whose Mobile equals the current user name and status
                // "1", IsAcceptVisible becomes false and IsFinishVisible true. A user who is not a
                // receiver gets false for both.
                var containsMe = TaskReceivers.Any(p => p.Mobile == ConfigManager.CurrentUserName);
                IsAcceptVisible = containsMe && taskstatus == "0";
                IsFinishVisible = containsMe && (taskstatus == "1" || taskstatus == "5");
                // Project-manager status comes from CircleInfo, not from the receivers, so one
                // user can be both a receiver and the project manager.
                var IsProjectManager = this.CircleInfo.ProjectManager == ConfigManager.CurrentUserName;
                // A project manager at status "2" gets both IsRejectVisible and
                // IsYanShouSelectVisible true; at "7" only the latter is true, and at "6" or "8"
                // only the former.
                IsRejectVisible = IsProjectManager && (taskstatus == "2" || taskstatus == "6" || taskstatus == "8");
                IsYanShouSelectVisible = IsProjectManager && (taskstatus == "2" || taskstatus == "7");

                // The subtype rules run after the general ones so that they can override
                // IsYanShouSelectVisible.
                if (this.SubTypeId == "2001")
                {
                    IsShowQuoteButton = containsMe && (taskstatus == "1" || taskstatus == "5");
                    IsSubmitQuoteCheckVisible = IsProjectManager && (taskstatus == "2" || taskstatus == "6" || taskstatus == "8");

                    // Submit-quote-check takes the place of IsYanShouSelectVisible. For subtype
                    // "2001" at status "2", the project manager ends with IsYanShouSelectVisible
                    // false and IsSubmitQuoteCheckVisible true, while at "7" the former stays
                    // true.
                    if (IsSubmitQuoteCheckVisible)
                        IsYanShouSelectVisible = false;

                    // Status "6" disables the reject and submit-quote-check buttons, and every
                    // other status under this subtype enables them again. Outside subtype "2001"
                    // the enabled flags are left as they are.
                    if (taskstatus == "6")
                    {
                        ResetQuoteCheckButton(false);
                    }
                    else
                    {
                        ResetQuoteCheckButton(true);
                    }
                }
            }
        }


        public List<TaskReceiver> TaskReceivers { get; set; }

        /// <summary>
        /// Joins receiver names with commas and trims the final comma, so "A" and "B" give "A,B",
        /// and an empty or null list gives "". Nothing here raises a notification for this
        /// property, including when TaskReceivers changes.
        /// </summary>
        public string TargetPersons
        {
            get
            {
                if (TaskReceivers == null) return "";
                string item = "";
                foreach (var rec in TaskReceivers)
                {
                    item = item + rec.Name + ",";
                }
                if (!String.IsNullOrEmpty(item))
                {
                    item = item.Remove(item.Length - 1);
                }
                return item;
            }
        }

        private string taskcreateTime;
        public string TaskCreateTime
        {
            get { return taskcreateTime; }
            set
            {
                // Notifies only when the value actually changes; DisplayTime, UnReadCount and
                // TaskBanjieReason follow the same pattern.
                if (taskcreateTime != value)
                {
                    taskcreateTime = value;
                    ReportPropertyChanged("TaskCreateTime");
                }
            }
        }

        private string displayTime;
        public string DisplayTime
        {
            get { return displayTime; }
            set
            {
                if (displayTime != value)
                {
                    displayTime = value;
                    ReportPropertyChanged("DisplayTime");
                }
            }
        }

        private int unReadCount;
        public int UnReadCount
        {
            get { return unReadCount; }
            set
            {
                if (unReadCount != value)
                {
                    unReadCount = value;
                    ReportPropertyChanged("UnReadCount");
                }
            }
        }

        public string CurrentTaskHandler { get; set; }

        private string taskBanjieReason;
        public string TaskBanjieReason
        {
            get { return taskBanjieReason; }
            set
            {
                if (taskBanjieReason != value)
                {
                    taskBanjieReason = value;
                    ReportPropertyChanged("TaskBanjieReason");
                }
            }
        }

        public string SubTypeId { get; set; }

        private bool isYanShouSelectVisible = false;
        /// <summary>
        /// The setter notifies on every assignment, so the override in the subtype "2001" branch
        /// raises a second notification after the first.
        /// </summary>
        public bool IsYanShouSelectVisible
        {
            get { return isYanShouSelectVisible; }
            set { isYanShouSelectVisible = value; ReportPropertyChanged("IsYanShouSelectVisible"); }
        }

        private bool isAcceptVisible = false;
        /// <summary>
        /// When the current user is among the receivers, the getter recomputes from TaskStatus and
        /// stores the result without notifying. For anyone else it returns the value last stored,
        /// whether by the TaskStatus setter or by a direct assignment.
        /// </summary>
        public bool IsAcceptVisible
        {
            get
            {
                if (TaskReceivers.Count > 0)
                {
                    var containsMe = TaskReceivers.Any(p => p.Mobile == ConfigManager.CurrentUserName);
                    if (containsMe)
                    {
                        isAcceptVisible = TaskStatus == "0";
                    }
                }
                return isAcceptVisible;
            }
            set { isAcceptVisible = value; ReportPropertyChanged("IsAcceptVisible"); }
        }

        private bool isFinishVisible = false;
        /// <summary>
        /// Works the same way as IsAcceptVisible, and is true for a matching receiver at status "1"
        /// or "5".
        /// </summary>
        public bool IsFinishVisible
        {
            get
            {
                if (TaskReceivers.Count > 0)
                {
                    var containsMe = TaskReceivers.Any(p => p.Mobile == ConfigManager.CurrentUserName);
                    if (containsMe)
                    {
                        isFinishVisible = TaskStatus == "1" || TaskStatus == "5";
                    }
                }
                return isFinishVisible;
            }
            set { isFinishVisible = value; ReportPropertyChanged("IsFinishVisible"); }
        }

        private bool isRejectisible = false;
        public bool IsRejectVisible
        {
            get { return isRejectisible; }
            set { isRejectisible = value; ReportPropertyChanged("IsRejectVisible"); }
        }

        /// <summary>
        /// Starts enabled; ResetQuoteCheckButton switches it together with
        /// IsSubmitQuoteCheckEnabled.
        /// </summary>
        private bool isRejectEnabled = true;
        public bool IsRejectEnabled
        {
            get { return isRejectEnabled; }
            set { isRejectEnabled = value; ReportPropertyChanged("IsRejectEnabled"); }
        }

        /// <summary>
        /// Set by RadioCommand and required by CheckCommand; it raises no notification.
        /// </summary>
        public string CheckEvaluateLevel { get; set; }

        private string isTaskChecked;
        /// <summary>
        /// "1" after the project manager has checked (验收) the task
        /// </summary>
        public string IsTaskChecked
        {
            get { return isTaskChecked; }
            set { isTaskChecked = value; ReportPropertyChanged("IsTaskChecked"); }
        }

        /// <summary>
        /// Within this class it is set only in the subtype "2001" branch of TaskStatus, where it is
        /// true for a matching receiver at status "1" or "5".
        /// </summary>
        private bool isShowQuoteButton = false;
        public bool IsShowQuoteButton
        {
            get { return isShowQuoteButton; }
            set { isShowQuoteButton = value; ReportPropertyChanged("IsShowQuoteButton"); }
        }

        private bool isSubmitQuoteCheckVisible = false;
        public bool IsSubmitQuoteCheckVisible
        {
            get { return isSubmitQuoteCheckVisible; }
            set { isSubmitQuoteCheckVisible = value; ReportPropertyChanged("IsSubmitQuoteCheckVisible"); }
        }

        private bool isSubmitQuoteCheckEnabled = true;
        public bool IsSubmitQuoteCheckEnabled
        {
            get { return isSubmitQuoteCheckEnabled; }
            set { isSubmitQuoteCheckEnabled = value; ReportPropertyChanged("IsSubmitQuoteCheckEnabled"); }
        }

        /// <summary>
        /// Each read builds a new command, and the lambda reads AcceptCallback when it executes, so
        /// a callback assigned after binding still takes effect; a null callback makes the command
        /// do nothing. The other commands below work the same way.
        /// </summary>
        public ICommand AcceptCommand
        {
            get
            {
                return new GenericCommand()
                {
                    ExecuteCallback = param =>
                    {
                        if (AcceptCallback != null)
                            AcceptCallback(this);
                    }
                };
            }
        }

        public ICommand FinishCommand
        {
            get
            {
                return new GenericCommand()
                {
                    ExecuteCallback = param =>
                    {
                        if (FinishCallback != null)
                            FinishCallback(this);
                    }
                };
            }
        }

        public ICommand RejectCommand
        {
            get
            {
                return new GenericCommand()
                {
                    ExecuteCallback = param =>
                    {
                        if (RejectCallback != null)
                        {
                            RejectCallback(this);
                        }
                    }
                };
            }
        }

        public ICommand CheckCommand
        {
            get
            {
                return new GenericCommand()
                {
                    ExecuteCallback = param =>
                    {
                        // If no evaluation level has been chosen through RadioCommand, the user
                        // gets a prompt and CheckCallback is not invoked.
                        if (string.IsNullOrEmpty(CheckEvaluateLevel))
                        {
                            MyMessageBox.Show("请选择评价等级！", "", "");
                            return;
                        }

                        if (CheckCallback != null)
                        {
                            CheckCallback(this);
                        }
                    }
                };
            }
        }

        public ICommand RadioCommand
        {
            get
            {
                return new GenericCommand()
                {
                    ExecuteCallback = obj =>
                    {
                        // The string form of the command parameter becomes the level; a null
                        // parameter keeps the previous choice.
                        if (obj != null)
                            CheckEvaluateLevel = obj.ToString();
                    }
                };
            }
        }

        public ICommand GotoQuotedPriceCommand
        {
            get
            {
                return new GenericCommand()
                {
                    ExecuteCallback = param =>
                    {
                        if (QuotedPriceCallback != null)
                        {
                            QuotedPriceCallback(this);
                        }
                    }
                };
            }
        }

        public ICommand SubmitQuoteCheckCommand
        {
            get
            {
                return new GenericCommand()
                {
                    ExecuteCallback = param =>
                    {
                        // Both buttons are disabled before the callback runs. They stay disabled
                        // until ResetQuoteCheckButton(true) runs, which the TaskStatus setter does
                        // for any status other than "6" when SubTypeId is "2001".
                        ResetQuoteCheckButton(false);
                        if (SubmitQuoteCheckCallback != null)
                        {
                            SubmitQuoteCheckCallback(this);
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Sets the reject and submit-quote-check enabled flags to the same value and leaves every
        /// visibility flag untouched.
        /// </summary>
        public void ResetQuoteCheckButton(bool isEnable)
        {
            this.IsRejectEnabled = isEnable;
            this.IsSubmitQuoteCheckEnabled = isEnable;
        }

        /// <summary>
        /// The shared signature of the six callbacks; each receives the record whose command fired.
        /// </summary>
        public delegate void OperateCallback(ProjectCircleRecord item);
        public OperateCallback FinishCallback;
        public OperateCallback AcceptCallback;
        public OperateCallback RejectCallback;
        public OperateCallback CheckCallback; public OperateCallback QuotedPriceCallback;
        public OperateCallback SubmitQuoteCheckCallback;

        private bool isSystemTask = false;
        public bool IsSystemTask
        {
            get { return isSystemTask; }
            set { isSystemTask = value; ReportPropertyChanged("IsSystemTask"); }
        }

        private string lifeCircleStatus = "";
        public string LifeCircleStatus
        {
            get { return lifeCircleStatus; }
            set { lifeCircleStatus = value; ReportPropertyChanged("LifeCircleStatus"); }
        }

        private string systemTaskDealNames = string.Empty;
        public string SystemTaskDealNames
        {
            get { return systemTaskDealNames; }
            set { systemTaskDealNames = value; ReportPropertyChanged("SystemTaskDealNames"); }
        }

        private string systemTaskFinishTime = string.Empty;
        public string SystemTaskFinishTime
        {
            get { return systemTaskFinishTime; }
            set { systemTaskFinishTime = value; ReportPropertyChanged("SystemTaskFinishTime"); }
        }

        /// <summary>
        /// Attachments and AttachmentCollection are independent here; nothing in this class copies
        /// one into the other.
        /// </summary>
        public List<AttachmentData> Attachments { get; set; }

        // Created on first use.
        private ObservableCollection<AttacheFileControl> attachmentCollection;

        /// <summary>
        /// Kept once created, so every binding sees the same collection instance.
        /// </summary>
        public ObservableCollection<AttacheFileControl> AttachmentCollection
        {
            get { return attachmentCollection ?? (attachmentCollection = new ObservableCollection<AttacheFileControl>()); }
        }
    }

    /// <summary>
    /// Holds five star flags for an evaluation, defaulting to three on and two off. Score and
    /// Percent are set independently, and nothing in this class ties them to the stars.
    /// </summary>
    public class TaskEvaluate : PropertyChangedImp
    {
        public string Name { get; set; }
        public string Mobile { get; set; }
        public string EvaluateLevel { get; set; }
        private string score;
        public string Score
        {
            get { return score; }
            set { score = value; ReportPropertyChanged("Score"); }
        }

        private decimal percent;
        public decimal Percent
        {
            get { return percent; }
            set { percent = value; ReportPropertyChanged("Percent"); }
        }

        private bool isStarOn1 = true;
        public bool IsStarOn1
        {
            get { return isStarOn1; }
            set { isStarOn1 = value; ReportPropertyChanged("IsStarOn1"); }
        }

        private bool isStarOn2 = true;
        public bool IsStarOn2
        {
            get { return isStarOn2; }
            set { isStarOn2 = value; ReportPropertyChanged("IsStarOn2"); }
        }

        private bool isStarOn3 = true;
        public bool IsStarOn3
        {
            get { return isStarOn3; }
            set { isStarOn3 = value; ReportPropertyChanged("IsStarOn3"); }
        }

        private bool isStarOn4 = false;
        public bool IsStarOn4
        {
            get { return isStarOn4; }
            set { isStarOn4 = value; ReportPropertyChanged("IsStarOn4"); }
        }

        private bool isStarOn5 = false;
        public bool IsStarOn5
        {
            get { return isStarOn5; }
            set { isStarOn5 = value; ReportPropertyChanged("IsStarOn5"); }
        }
    }

    /// <summary>
    /// Mobile is the field compared with ConfigManager.CurrentUserName to decide whether the
    /// current user is a receiver.
    /// </summary>
    public class TaskReceiver
    {
        public string Name { get; set; }
        public string Mobile { get; set; }
        public string EmpId { get; set; }
    }
}
