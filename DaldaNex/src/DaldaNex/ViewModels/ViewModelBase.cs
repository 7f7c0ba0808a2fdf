/*
 * Gives view models a PropertyChanged event, raised by name, so bindings refresh; it also derives
 * from DependencyObject.
 */
using System.ComponentModel;
using System.Windows;

namespace DaldaNex.ViewModels
{
    public class ViewModelBase : DependencyObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void ReportPropertyChanged(string name) {
            // With no subscribers the event is null, so nothing is raised.
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
