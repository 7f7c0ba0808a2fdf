/*
 * Shows a draggable dialog that lists project members as person controls and returns the ones the
 * user picked. The caller sets MembersList, IsSingleSelection and IsDoubleClickClosed before the
 * dialog loads, because Loaded builds the controls from them and wires the matching events. OK, or
 * a double click on a member when enabled, copies each selected control's member into
 * SelectedMembers before closing. In single selection mode, selecting one control clears the
 * others.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DaldaNex.BaseClass;
using DaldaNex.Controls;

namespace DaldaNex.Dialogs
{
    /// <summary>
    /// PersonSelectionDialog.xaml 的交互逻辑
    /// </summary>
    public partial class PersonSelectionDialog : Window
    {
        /// <summary>
        /// This is OK only after the OK button or a double click. The close and cancel buttons both
        /// set Cancel.
        /// </summary>
        public DialogReturn ReturnResult { get; set; }

        public PersonSelectionDialog()
        {
            InitializeComponent();

            Loaded += Self_Loaded;
            Unloaded += Self_Unloaded;

            Global.LoginPage.CloseEvent += LoginPage_CloseEvent;
            this.Closed += (s, args) => Global.LoginPage.CloseEvent -= LoginPage_CloseEvent;
        }

        void LoginPage_CloseEvent()
        {
            this.Close();
        }

        /// <summary>
        /// Detaches both lifetime handlers, so if the dialog is loaded again the member list is not
        /// rebuilt.
        /// </summary>
        private void Self_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= Self_Loaded;
            this.Unloaded -= Self_Unloaded;
        }

        private void Self_Loaded(object sender, RoutedEventArgs e)
        {
            InitProjectMemberList();
        }

        /// <summary>
        /// Lets the user move the window by dragging the grid with the left button held.
        /// </summary>
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            ReturnResult = DialogReturn.Cancel;
            Close();
        }

        private void cancel_btn_Click(object sender, RoutedEventArgs e)
        {
            ReturnResult = DialogReturn.Cancel;
            Close();
        }

        private void ok_btn_Click(object sender, RoutedEventArgs e)
        {
            // Members are collected before Close, while the controls are still in the container.
            GetSelectedMember();

            ReturnResult = DialogReturn.OK;
            Close();
        }

        public bool IsSingleSelection { get; set; }

        /// <summary>
        /// When true, double clicking a member acts like the OK button.
        /// </summary>
        public bool IsDoubleClickClosed { get; set; }

        public IList<QuestionMember> MembersList { get; set; }

        /// <summary>
        /// 选择的人员
        /// </summary>
        public IList<QuestionMember> SelectedMembers = new List<QuestionMember>();

        //初始化项目成员列表(设置成员列表布局)
        void InitProjectMemberList()
        {
            // Clearing first keeps a repeated build from stacking duplicate controls; a null list
            // leaves the container empty.
            membersContainer.Children.Clear();

            if (MembersList == null)
                return;

            for (var i = 0; i < MembersList.Count; i++)
            {
                CreateMemberControl(i, MembersList[i]);
            }
        }

        //创建成员控件
        void CreateMemberControl(int i, QuestionMember qm)
        {
            PersonControl control = new PersonControl();
            control.Member = qm;
            control.Width = 50;
            control.Height = 80;
            control.HorizontalAlignment = HorizontalAlignment.Center;
            control.VerticalContentAlignment = VerticalAlignment.Center;
            control.Margin = new Thickness(5, 0, 0, 0);
            control.Unloaded += control_Unloaded;

            if (IsDoubleClickClosed) control.DoubleClickClosed += control_DoubleClickClosed;
            if (IsSingleSelection) control.SelectionChanged += control_SelectionChanged;
            // After the Clear, index i equals the current child count, so this appends in list
            // order.
            membersContainer.Children.Insert(i, control);
        }


        //选择成员双击关闭窗口
        void control_DoubleClickClosed(PersonControl control)
        {
            // Passing null event args works because the OK handler never reads them.
            ok_btn_Click(this, null);
        }

        //成员控件卸载时取消事件订阅
        void control_Unloaded(object sender, RoutedEventArgs e)
        {
            var control = sender as PersonControl;
            if (control != null)
            {
                // Removing a handler that was never added does nothing, so all three are removed
                // whatever flags were set.
                control.Unloaded -= control_Unloaded;
                control.DoubleClickClosed -= control_DoubleClickClosed;
                control.SelectionChanged -= control_SelectionChanged;
            }
        }

        //成员控制选择操作事件
        void control_SelectionChanged(PersonControl control)
        {
            // Deselects every other selected control, leaving at most the one passed in selected.
            foreach (var c in membersContainer.Children.OfType<PersonControl>())
            {
                if (c.IsSelected && c != control)
                    c.SetSelected(false);
            }
        }    
   

        //选择成员
        void GetSelectedMember()
        {
            // Appends to SelectedMembers without clearing it, in container order.
            foreach (var c in membersContainer.Children.OfType<PersonControl>())
            {
                if (c.IsSelected)
                    SelectedMembers.Add(c.Member);
            }
        }

    }
}
