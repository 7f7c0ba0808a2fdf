using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace DaldaNex.ViewModels
{
    /// <summary>
    /// The chosen targets and text for publishing one bulletin.
    /// </summary>
    public class PublishObjectCombine : INotifyPropertyChanged
    {
        ObservableCollection<string> namesCollection = new ObservableCollection<string>();

        public event PropertyChangedEventHandler PropertyChanged;

        private void ReportPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// There is no setter. Change the items of this collection so bindings are notified.
        /// </summary>
        public ObservableCollection<string> NamesCollection
        {
            get { return namesCollection; }
        }

        /// <summary>
        /// Both lists are null until assigned.
        /// </summary>
        public List<BulletinObjectData> TargetDepartments { get; set; }
        public List<BulletinObjectData> TargetPositions { get; set; }
        public string PersonType { get; set; }

        public string Title { get; set; }
        public string Content { get; set; }
        public bool IsModifyed { get; set; }
        public string BulletinId { get; set; }
    }
}
