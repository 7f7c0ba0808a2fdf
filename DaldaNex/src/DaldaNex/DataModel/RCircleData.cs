/*
 * Bindable entry for one circle in a selectable list. IsSelected, IsCloseBtn and LogoImage notify
 * on every assignment, while the id, name, logo and number are plain values. RemoveCommand hands
 * the entry to RemoveCommandCallback.
 */
using DaldaNex.Helper;
using System.Windows.Input;

namespace DaldaNex.DataModel
{
    public class RCircleData : PropertyChangedImp
    {
        public delegate void OperateCallback(RCircleData item);

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { 
                _isSelected = value;
                ReportPropertyChanged("IsSelected");}
        }

        private bool isclosebtn;
        public bool IsCloseBtn
        {
            get { return isclosebtn; }
            set { isclosebtn = value; ReportPropertyChanged("IsCloseBtn"); }
        }

        private string circleid;
        /// <summary>
        /// CircleId, CircleName, CircleLogo and CircleNum raise no change notification, unlike
        /// IsSelected and LogoImage, so they are best set before the entry is bound.
        /// </summary>
        public string CircleId
        {
            get { return circleid; }
            set
            {
                circleid = value;
            }
        }
        private string circlename;
        public string CircleName
        {
            get { return circlename; }
            set
            {
                circlename = value;
            }
        }

        private string circlelogo;

        public string CircleLogo
        {
            get { return circlelogo; }
            set { circlelogo = value; }
        }
        private string circlenum;
        public string CircleNum
        {
            get { return circlenum; }
            set
            {
                circlenum = value;
            }
        }

        private System.Windows.Media.Imaging.BitmapImage logoimage;
        /// <summary>
        /// Kept separately from the CircleLogo string; nothing here derives one from the other.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage LogoImage
        {
            get { return logoimage; }
            set { logoimage = value; ReportPropertyChanged("LogoImage"); }
        }


        /// <summary>
        /// Always executable. A new command is built on each read, and it does nothing while
        /// RemoveCommandCallback is null.
        /// </summary>
        public ICommand RemoveCommand
        {
            get
            {
                return new GenericCommand()
                {
                    CanExecuteCallback = param => { return true; },
                    ExecuteCallback = param =>
                    {
                        if (RemoveCommandCallback != null)
                            RemoveCommandCallback(this);
                    }
                };
            }
        }

        /// <summary>
        /// Invoked with this entry when RemoveCommand executes; it is read at execution time, so it
        /// can be assigned after binding.
        /// </summary>
        public OperateCallback RemoveCommandCallback;
    }
}
