/*
 * Holds one node of a contact tree for WPF data binding, where a company contains departments and
 * a department contains people or further departments. Each node owns an ObservableCollection of
 * child nodes and keeps a Parent reference, so the tree can be walked in both directions. Most
 * display-facing setters store the value and then call ReportPropertyChanged so bound views
 * refresh. The statistics strings, Depth, Type, Parent and Children are plain storage and raise no
 * notification. Whether a node can expand is computed from Type, not from how many children it
 * has.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;
using System.ComponentModel;


namespace DaldaNex
{
    /// <summary>
    /// Data Structure for dataBinding
    /// 树 ： 企业->部门->员工; 企业->部门->部门->员工
    /// 
    /// </summary>
    public class ContactData : INotifyPropertyChanged
    {
        /// <summary>
        /// Indicate the Type of this item
        /// </summary>
        public enum ContactType
        {
            /// <summary>
            /// The node kind decides HasChild: Company, Department and Profession can hold
            /// children, while Person, MedalDispatcher and Unknown cannot.
            /// </summary>
            Company,
            Department,
            Person,
            MedalDispatcher,
            Profession,                     //知识顾问：  例如   资安专家    
            Unknown
        }


        /// <summary>
        /// Starts as Unknown, so a freshly built node reports HasChild false until Type is
        /// assigned.
        /// </summary>
        private ContactType _type = ContactType.Unknown;
        private bool _checkbox;
        /// <summary>
        /// Checkbox visibility defaults to on, unlike the other flags, which start false.
        /// </summary>
        private bool _showbox = true;
        private bool _hasChild;
        private bool _isCollapsed;
        private string _name = "";

       
        private string _mobile = "";
        private string _enterCode = "";          //satff 也用作 keyCode 对应企业填报     
        private string _id = "";
        private string _managerPower = "";
        private string _managerArea = "";
        private BitmapImage _contactImage;

        
        /// <summary>
        /// Created eagerly so Children is never null on a new node and items can be added straight
        /// away.
        /// </summary>
        private ObservableCollection<ContactData> _children = new ObservableCollection<ContactData>();

        public event PropertyChangedEventHandler PropertyChanged;
 

        public ContactData()
        {
            // Runs through the setter, but nothing can be subscribed yet during construction, so
            // no view is notified; the node simply starts collapsed.
            IsCollapsed = true;
        }


        public bool Checkbox
        {
            get { return _checkbox; }
            set
            {
                _checkbox = value;
                ReportPropertyChanged("Checkbox");
            }
        }



        public bool Showbox
        {
            get { return _showbox; }
            set
            {
                _showbox = value;
                ReportPropertyChanged("Showbox");
            }
        }


        public bool HasChild
        {
            get
            {
                // Derived only from Type, not from whether Children has entries: a Department with
                // zero children still returns true. Because the Type setter raises no
                // notification, a bound view does not re-read this value when Type changes after
                // binding.
                if (Type == ContactType.Unknown || Type == ContactType.Person || Type == ContactType.MedalDispatcher)
                {
                    return false;
                }
                return true;
            }
        }


        public bool IsCollapsed
        {
            get { return _isCollapsed; }
            set
            {
                _isCollapsed = value;
                ReportPropertyChanged("IsCollapsed");
            }
        }

        public BitmapImage ContactImage
        {
            get { return _contactImage; }
            set
            {
                _contactImage = value;
                ReportPropertyChanged("ContactImage");
            }
        }


        private string _icr;
        private string _jkr;

        public string ICR
        {
            set { _icr = value; ReportPropertyChanged("ICR"); }  //注意 string 为引用类型

            get { return this._icr; }
        }

        public string JKR
        {
            set { _jkr = value; ReportPropertyChanged("JKR"); }
            get { return this._jkr; }
        }

        private bool _isCloseBtn;
        public bool IsCloseBtn
        {
            set { _isCloseBtn = value; ReportPropertyChanged("IsCloseBtn"); }
            get { return this._isCloseBtn; }
        }

        private int _memberCount;
        public int MemberCount
        {
            set { _memberCount = value; ReportPropertyChanged("MemberCount"); }
            get { return this._memberCount; }
        }

        private string _avaterPath;
        public string AvaterPath
        {
            set { _avaterPath = value; ReportPropertyChanged("AvaterPath"); }
            get { return this._avaterPath; }
        }

        private bool _online;             //在线标识
        public bool Online
        {
            set
            {
                _online = value;
                ReportPropertyChanged("Online");
            }
            get { return this._online; }
        }

        private bool _isSelected;           //选中 未选中
        public bool IsSelected
        {
            set { _isSelected = value; ReportPropertyChanged("IsSelected"); }
            get { return this._isSelected; }
        }


        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                ReportPropertyChanged("Name");
            }
        }

       
       

        public string Mobile
        {
            get { return _mobile; }
            set
            {
                this._mobile = value;
                ReportPropertyChanged("Mobile");
            }
        }
        public string EnterCode
        {
            get { return _enterCode; }
            set
            {
                this._enterCode = value;
                ReportPropertyChanged("EnterCode");
            }
        }
        public string ID
        {
            get { return _id; }
            set
            {
                _id = value;
                ReportPropertyChanged("ID");
            }
        }

        /// <summary>
        /// Depth and the statistics strings below are stored without change notification, so a view
        /// that is already bound does not see later assignments.
        /// </summary>
        private int _depth;
        public int Depth
        {
            set { _depth= value; }
            get { return this._depth; }
        }

        public string _handle_num;
        public string HandleNum
        {
            set { _handle_num = value; }
            get { return this._handle_num; }
        }

        string _avg_resp_time;
        public string Avg_resp_time
        {
            set { _avg_resp_time = value; }
            get { return this._avg_resp_time; }
        }
        string solvetime;
        public string SolveTime
        {
            set { solvetime = value; }
            get { return this.solvetime; }
        }
        string _avg_sat_str;
        public string Avg_sat_str
        {
            set { _avg_sat_str = value; }
            get { return this._avg_sat_str; }
        }
        string _dept_name;
        public string Dept_name
        {
            set { _dept_name = value; }
            get { return this._dept_name; }
        }

        public string ManagerPower
        {
            get { return _managerPower; }
            set
            {
                _managerPower = value;
                ReportPropertyChanged("ManagerPower");
            }
        }

      


        public string ManagerArea
        {
            get { return _managerArea; }
            set
            {
                _managerArea = value;
                ReportPropertyChanged("ManagerArea");
            }
        }

        /// <summary>
        /// Setting Type neither notifies nor touches Children; it only changes what HasChild
        /// returns.
        /// </summary>
        public ContactType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Returns the node itself, letting a binding path or template reach the whole object
        /// through a property.
        /// </summary>
        public ContactData Contact
        {
            get { return this; }
        }

        /// <summary>
        /// Not set when a node is added to Children; whoever builds the tree assigns it.
        /// </summary>
        private ContactData _parent;//for delete itself;
        public ContactData Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        /// <summary>
        /// Replacing the collection raises no PropertyChanged, so views bound to the previous
        /// collection keep showing it.
        /// </summary>
        public ObservableCollection<ContactData> Children
        {
            get { return _children; }
            set { this._children = value; }
        }

        public BitmapImage GetContactImage()
        {
            // Without a stored image there is nothing to copy, so null is returned instead of an
            // empty bitmap.
            if (ContactImage == null)
            {
                return null;
            }

            // Builds a separate BitmapImage instead of handing out the stored instance. BeginInit
            // and EndInit must bracket the property assignments, and only the UriSource is carried
            // over from the stored image.
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.Default;

            image.UriSource = this.ContactImage.UriSource;
            image.EndInit();
            return image;
        }

        //---------------以下是事件处理函数   -----------------
        private void ReportPropertyChanged(string name)
        {
            // Checks for subscribers first, because invoking the event with no handlers attached
            // would throw.
            if (PropertyChanged != null)  //订阅者
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
