/*
 * Holds one bulletin for display in a list. Plain properties carry its text, publisher, times and
 * attachments, while IsSelected, IsUnread and DisplayReadCount raise PropertyChanged so that bound
 * views refresh. Removal goes through RemoveCommand, which checks CanRemove and then hands this
 * item to whatever RemoveCallback the owner assigned.
 */
using DaldaNex.Helper;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace DaldaNex.ViewModels
{
    public class BulletinData : INotifyPropertyChanged
    {
        private bool isSelected = false;
        private bool isUnread = false;
        private string displayReadCount;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given property name, and does nothing when no handler is
        /// attached.
        /// </summary>
        private void ReportPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// The owner assigns RemoveCallback with this signature, so an item can ask to be removed
        /// without knowing which container holds it.
        /// </summary>
        public delegate void OperateCallback(BulletinData item);
        public OperateCallback RemoveCallback;

        public string Id { get; set; }
        public string Title { get; set; }
        public string Outline { get; set; }
        public string Content { get; set; }
        public string PublishPerson { get; set; }
        public string PublishDepartment { get; set; }
        public string BulletinType { get; set; }
        public string PublishTime { get; set; }
        public string DisplayTime { get; set; }
        public string AttachedFiles { get; set; }
        public Dictionary<string, string> DownloadedFiles { get; set; }
        public bool IsPreview { get; set; }
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Only a real change raises the event, so assigning the same value again causes no
                // extra refresh.
                if (isSelected != value) 
                {
                    isSelected = value;
                    ReportPropertyChanged("IsSelected");
                }
            }
        }
        public bool IsUnread
        {
            get { return isUnread; }
            set
            {
                if (isUnread != value)
                {
                    isUnread = value;
                    ReportPropertyChanged("IsUnread");
                }
            }
        }
        public string DisplayReadCount
        {
            get { return displayReadCount; }
            set
            {
                if (displayReadCount != value)
                {
                    displayReadCount = value;
                    ReportPropertyChanged("DisplayReadCount");
                }
            }
        }
        /// <summary>
        /// ReadCount and TotalCount raise no change notification, so views bound to them won't
        /// update when they are reassigned later.
        /// </summary>
        public string ReadCount { get; set; }
        public string TotalCount { get; set; }

        public bool CanRemove { get; set; }

        public ICommand RemoveCommand
        {
            get
            {
                // Each read of RemoveCommand builds a new command object. Its lambdas capture
                // this, so CanRemove and RemoveCallback are read when the command is queried or
                // run, not when it is created.
                return new GenericCommand()
                {
                    CanExecuteCallback = (param) => this.CanRemove,
                    ExecuteCallback = (param) =>
                    {
                        // With no callback assigned, executing the command does nothing.
                        if (RemoveCallback != null)
                        {
                            RemoveCallback(this);
                        }
                    }
                };                
            }
        }
    }
}
