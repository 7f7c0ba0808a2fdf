/*
 * A reusable INotifyPropertyChanged base: its public ReportPropertyChanged raises PropertyChanged
 * for a given property name and does nothing when no handler is attached.
 */
using System.ComponentModel;

namespace DaldaNex.DataModel
{
    public class PropertyChangedImp  : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void ReportPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

    }
}
