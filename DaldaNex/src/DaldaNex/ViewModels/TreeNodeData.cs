/*
 * Holds one node of a tree shown in the view: its identity, display fields, parent and child
 * links, and flags that a binding can follow through PropertyChanged. The node is created with an
 * owning OriganizationViewModel. Changing IsExpanded hands control back to that owner, which is
 * asked to expand or collapse this node's children. Only some properties raise change
 * notifications: bindings see updates to the flag and text properties, but not to Depth, Type,
 * Parent, Children or the plain auto-properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DaldaNex.ViewModels
{
    /// <summary>
    /// tree result 的数据结构体
    /// </summary>
    public class TreeNodeData : INotifyPropertyChanged
    {
        public enum DataType { Department, profession, profPerson, Person, Unknown };

        /// <summary>
        /// The owner is kept for the IsExpanded setter, which calls into it without a null check,
        /// so it must be non-null before IsExpanded changes.
        /// </summary>
        public TreeNodeData(OriganizationViewModel owner)
        {
            this.Owner = owner;
        }

        private bool isShowbox = true;
        public bool IsRoot { get; set; }
        public bool IsExpert { get; set; }
        public bool IsIgnoredSelection { get; set; }
        public int Sequence { get; set; }
        public bool IsShowbox
        {
            get { return isShowbox; }
            set
            {
                isShowbox = value;
                ReportPropertyChanged("IsShowbox");
            }
        }

        private bool isShowExpander = true;
        public bool IsShowExpander
        {
            get { return isShowExpander; }
            set
            {
                isShowExpander = value;
                ReportPropertyChanged("IsShowExpander");
            }
        }

        private bool isExpandable = true;
        public bool IsExpandable
        {
            get { return isExpandable; }
            set
            {
                isExpandable = value;
                ReportPropertyChanged("IsExpandable");
            }
        }

        private bool isExpanded=false;
        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                // The setter acts only on a real change. A node that starts collapsed and is set
                // to false again neither notifies nor calls the owner, while setting it to true
                // once calls ExpandChildren exactly once.
                if (isExpanded != value)
                {
                    this.isExpanded = value;
                    ReportPropertyChanged("IsExpanded");

                    // The notification is raised before the owner is called, so listeners already
                    // see the new state while the children are being expanded or collapsed.
                    if (isExpanded)
                    {
                        Owner.ExpandChildren(this);
                    }
                    else
                    {
                        Owner.CollapseChildren(this);
                    }
                }
            }
        }
        /// <summary>
        /// Assigned only in the constructor; every expand and collapse request goes through it.
        /// </summary>
        private OriganizationViewModel Owner;

        public bool IsSearch { get; set; }

        private bool _isSelected = false;
        public bool IsSelected
        {
            get 
            {
                return _isSelected; 
            }
            set
            {
                // Unlike ID, Name and Mobile, selection notifies only when the value actually
                // changes, so selecting an already selected node raises nothing.
                if (_isSelected != value)
                {
                    this._isSelected = value;
                    ReportPropertyChanged("IsSelected");
                }
            }
        }

        public string ParentId { get; set; }

        private string _id = "";
        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                // Notifies on every assignment, even when the same value is written again.
                this._id = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ID"));
                }
            }
        }


        private string _name = "";
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                this._name = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Name"));
                }
            }
        }

        private string _mobile = "";
        public string Mobile
        {
            get
            {
                return _mobile;
            }
            set
            {
                this._mobile = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Mobile"));
                }
            }
        }

        /// <summary>
        /// Depth, Type and Parent raise no notification, so a bound view does not refresh when they
        /// change after binding.
        /// </summary>
        private int _depth = 0;
        public int Depth
        {
            get
            {
                return _depth;
            }
            set
            {
                this._depth = value;
            }
        }

        /// <summary>
        /// Nodes start as Unknown until a caller assigns a type.
        /// </summary>
        private DataType _type = DataType.Unknown;
        public DataType Type
        {
            get
            {
                return _type;
            }
            set
            {
                this._type = value;
            }
        }

        private TreeNodeData _parent = null;
        public TreeNodeData Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                this._parent = value;
            }
        }

        /// <summary>
        /// Starts as an empty list so a new node's children can be walked without a null check;
        /// assigning a different list raises no notification.
        /// </summary>
        private IList<TreeNodeData> _children = new List<TreeNodeData>();
        public IList<TreeNodeData> Children
        {
            get
            {
                return _children;
            }
            set
            {
                this._children = value;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Skips raising the event when no handler is attached.
        /// </summary>
        private void ReportPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }

}
