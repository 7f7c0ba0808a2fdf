/*
 * Represents one expert or committee member as a bindable item, with contact and display fields
 * plus selection and label flags, each raising PropertyChanged from its setter. Code that creates
 * an item wires two delegate fields to react to it: setting QuestionChecked to true calls
 * SingleSelectionCallback with the item, and executing RemoveMemberCommand calls
 * RemoveMemberCallback. EmpId and CanRemove are plain auto-properties and raise no notification.
 * Setters never compare with the old value, so assigning the same value still notifies.
 */
using System;
using DaldaNex.Helper;
using System.Windows.Input;
using System.ComponentModel;

namespace DaldaNex.BaseClass
{
    /// <summary>
    /// 问题成员基类
    /// </summary>
    public class QuestionMember : INotifyPropertyChanged
    {
        //属性订阅
        public event PropertyChangedEventHandler PropertyChanged;
        //属性改变通知
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscriber nothing is raised, so values set before a view binds, such as
            // those in the constructor, notify no one.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public QuestionMember()
        {
            // Mobile and Name start empty and the flags false, while EmpId, DeptName and
            // AvatorPath stay null. QuestionChecked is set false here, which never reaches the
            // selection callback.
            Mobile = "";
            Type = 0;
            Name = "";
            QuestionChecked = false;
            IsChiefExpert = false;
            CanRemove = false;
        }

        /// <summary>
        /// 工号
        /// </summary>
        public string EmpId { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        private string _mobile;
        public string Mobile
        {
            get { return _mobile; }
            set
            {
                _mobile = value;
                this.OnPropertyChanged("Mobile");
            }
        }

        /// <summary>
        /// 类型：1外专，2内专
        /// </summary>
        private int _type;
        /// <summary>
        /// The setter accepts any int, and the constructor leaves it at 0, which is neither of the
        /// two documented kinds.
        /// </summary>
        public int Type
        {
            get { return _type; }
            set
            {
                _type = value;
                this.OnPropertyChanged("Type");
            }
        }


        /// <summary>
        /// 姓名
        /// </summary>
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.OnPropertyChanged("Name");
            }
        }

        //部门名称
        private string deptName;
        public string DeptName
        {
            get { return deptName; }
            set
            {
                deptName = value;
                this.OnPropertyChanged("DeptName");
            }
        }

        //是否显示部门标签
        private bool isShowDept;
        public bool IsShowDept
        {
            get { return isShowDept; }
            set
            {
                isShowDept = value;
                this.OnPropertyChanged("IsShowDept");
            }
        }

        //专家是否被选中-修改后的
        private bool _questionChecked;
        public bool QuestionChecked
        {
            get { return _questionChecked; }
            set
            {
                _questionChecked = value;
                this.OnPropertyChanged("QuestionChecked");
                // The callback runs only on a true assignment and after the change notification,
                // so handlers see the new value. Setting false, for instance when a callback
                // unchecks other items, calls nothing, while setting true on an already checked
                // item calls it again.
                if (value == true && SingleSelectionCallback != null)
                    SingleSelectionCallback(this);
            }
        }

        //组长标签
        private bool _isChiefExpert;
        public bool IsChiefExpert
        {
            get { return _isChiefExpert; }
            set
            {
                _isChiefExpert = value;
                this.OnPropertyChanged("IsChiefExpert");
            }
        }

        //头像路径
        private string _avatorpath;
        public string AvatorPath
        {
            get { return _avatorpath; }
            set
            {
                _avatorpath = value;
                this.OnPropertyChanged("AvatorPath");
            }
        }

        //创建者标签
        private bool isCreator;
        public bool IsCreator
        {
            get { return isCreator; }
            set
            {
                isCreator = value;
                this.OnPropertyChanged("IsCreator");
            }
        }

        //管理员标签
        private bool isManager;
        public bool IsManager
        {
            get { return isManager; }
            set
            {
                isManager = value;
                this.OnPropertyChanged("IsManager");
            }
        }

        /// <summary>
        /// 委员是否可以移除
        /// </summary>
        public bool CanRemove { get; set; }
        /// <summary>
        /// 移除专家回调函数
        /// </summary>
        public OperateCallback RemoveMemberCallback;
        /// <summary>
        /// 单选回调函数
        /// </summary>
        public OperateCallback SingleSelectionCallback;
        /// <summary>
        /// Both callbacks receive the item they belong to, so one handler can serve every member in
        /// a list.
        /// </summary>
        public delegate void OperateCallback(QuestionMember item);

        //移除委员按钮
        public ICommand RemoveMemberCommand
        {
            get
            {
                // A new command is built on each read, and its lambdas capture this, so CanExecute
                // reads CanRemove at the moment it is asked.
                return new GenericCommand
                {
                    CanExecuteCallback = param => { return CanRemove; },
                    ExecuteCallback = param =>
                    {
                        // With no callback wired, executing the command does nothing.
                        if (RemoveMemberCallback != null)
                            RemoveMemberCallback(this);
                    }
                };
            }
        }

    }
}
