/*
 * Models one node of a tree of departments, positions and persons used to pick who a bulletin is
 * published to. Each node links to its Parent and Children and reports property changes for
 * binding. Expanding, collapsing and selecting are not handled here. The IsExpanded and IsSelected
 * setters forward to the owning FirstPageViewModel, which comes from the constructor and must be
 * present before either property changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace DaldaNex.ViewModels
{
    public class BulletinObjectData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Owner receives the expand, collapse and selection notifications, and it is the only path
        /// by which this node affects the rest of the tree.
        /// </summary>
        private FirstPageViewModel Owner;
        private bool isExpanded = false;

        private bool _isSelected = false;

        private bool isShowbox = true;
        private bool isShowExpander = true;
        private bool isExpandable = true;

        public BulletinObjectData(FirstPageViewModel owner)
        {
            Owner = owner;
        }

        private void ReportPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public bool IsRoot { get; set; }
        public bool IsExpert { get; set; }
        public bool IsIgnoredSelection { get; set; }
        public int Sequence { get; set; }

        /// <summary>
        /// Unlike IsExpanded and IsSelected, the properties IsShowbox, IsShowExpander and
        /// IsExpandable raise PropertyChanged on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsShowbox
        {
            get { return isShowbox; }
            set
            {
                isShowbox = value;
                ReportPropertyChanged("IsShowbox");
            }
        }
        public bool IsShowExpander
        {
            get { return isShowExpander; }
            set
            {
                isShowExpander = value;
                ReportPropertyChanged("IsShowExpander");
            }
        }
        public bool IsExpandable
        {
            get { return isExpandable; }
            set
            {
                isExpandable = value;
                ReportPropertyChanged("IsExpandable");
            }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                // The equality check keeps Owner from being called again when a binding writes
                // back the same value. The event is raised before Owner.ExpandChildren or
                // CollapseChildren runs, so listeners see the new state first.
                if (isExpanded != value)
                {
                    isExpanded = value;
                    ReportPropertyChanged("IsExpanded");
                    if (isExpanded)
                        Owner.ExpandChildren(this);
                    else
                        Owner.CollapseChildren(this);
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Owner.OnPublishObjectSelectionChanged is called only on an actual change, after
                // the PropertyChanged event, and it receives both this node and the new value.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    ReportPropertyChanged("IsSelected");
                    Owner.OnPublishObjectSelectionChanged(this, _isSelected);
                }
            }
        }

        private string _id = "";
        public string ID
        {
            get { return _id; }
            set
            {
                _id = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("ID"));
            }
        }

        private string _name = "";
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Name"));
            }
        }

        private string _mobile = "";
        public string Mobile
        {
            get { return _mobile; }
            set
            {
                _mobile = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Mobile"));
            }
        }

        /// <summary>
        /// Depth, Type, Parent and Children are plain storage with no change notification, so views
        /// do not react when they are reassigned.
        /// </summary>
        private int _depth;
        public int Depth
        {
            get { return _depth; }
            set { _depth = value; }
        }

        public enum DataType
        {
            Department,
            Position,
            Person,
            Unknown
        }
        /// <summary>
        /// A node stays Unknown until a caller sets it to Department, Position or Person.
        /// </summary>
        private DataType _type = DataType.Unknown;
        public DataType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        private BulletinObjectData _parent;
        public BulletinObjectData Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        /// <summary>
        /// Children starts as an empty list, so HasChild is false for a new node.
        /// </summary>
        private IList<BulletinObjectData> _children = new List<BulletinObjectData>();
        public IList<BulletinObjectData> Children
        {
            get { return _children; }
            set { _children = value; }
        }

        private bool _hasChild;
        public bool HasChild
        {
            // HasChild is recomputed from the current Children count on each read. It raises no
            // change notification when children are added or removed.
            get
            {
                return (_children.Count > 0);
            }
        }
    }
}
