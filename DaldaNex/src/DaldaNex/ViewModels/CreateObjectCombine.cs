/*
 * Bundles the inputs for creating a project (name, description, type, a requirement record and
 * members) into one object that can signal property changes.
 */
using DaldaNex.BaseClass;
using DaldaNex.DataModel;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DaldaNex.ViewModels
{
   public class CreateObjectCombine: INotifyPropertyChanged
    {
        public string ProjectName { get; set; }
        public string ProjectDescription { get; set; }
        public RequirmentCircleRecord RequirmentCircleRecord { get; set; }
        /// <summary>
        /// Adding or removing members raises the collection's own change events, separate from
        /// PropertyChanged.
        /// </summary>
        public ObservableCollection<QuestionMember> ProjectMembers { get; set; }
        public string ProjectType { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        void ReportPropertyChanged(string name)
        {
            // The event is null while no handler is attached, so raising it without this check
            // would throw.
            if (this.PropertyChanged!=null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));

            }
        }
    }
}
