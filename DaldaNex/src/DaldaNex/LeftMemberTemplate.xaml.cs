/*
 * A list entry control that carries one ContactData in a dependency property and reports a
 * double-click to whoever owns it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DaldaNex
{
    /// <summary>
    /// 选人控件左侧列表的人员（部门）项；双击选中
    /// </summary>
    public partial class LeftMemberTemplate : UserControl
    {
        /// <summary>
        /// Registered with null metadata, so Contact defaults to null and has no change callback.
        /// </summary>
        public static readonly DependencyProperty ContactProperty =
            DependencyProperty.Register("Contact", typeof(ContactData), typeof(LeftMemberTemplate), null);

        public ContactData Contact
        {
            get { return (ContactData)GetValue(ContactProperty); }
            set { SetValue(ContactProperty, value); }
        }

        public delegate void DoubleChangedEventHandler(object obj);
        public event DoubleChangedEventHandler DoubleChangedEvent;

        public LeftMemberTemplate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes the control itself rather than Contact, so subscribers read Contact from the
        /// sender; with no subscriber the double-click is ignored.
        /// </summary>
        private void Self_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (DoubleChangedEvent != null)
            {
                DoubleChangedEvent(this);
            }
        }
    }
}
