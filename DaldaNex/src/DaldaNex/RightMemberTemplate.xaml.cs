using System.Windows;
using System.Windows.Controls;

namespace DaldaNex
{
    /// <summary>
    /// 选人控件右侧已选人员项；点 × 通过 Global.OnRemoveClick 从已选列表移除
    /// </summary>
    public partial class RightMemberTemplate : UserControl
    {
        /// <summary>
        /// Registered without metadata, so Contact defaults to null and has no change callback.
        /// </summary>
        public static readonly DependencyProperty ContactProperty =
            DependencyProperty.Register("Contact", typeof(ContactData), typeof(RightMemberTemplate), null);

        public ContactData Contact
        {
            get { return (ContactData)GetValue(ContactProperty); }
            set { SetValue(ContactProperty, value); }
        }

        public RightMemberTemplate()
        {
            InitializeComponent();
        }

        private void RemoveBtn_Click(object sender, RoutedEventArgs e)
        {
            // The control itself is passed as sender, not the button, so the handler gets the item
            // that carries Contact.
            Global.OnRemoveClick(this, e);
        }
    }
}
