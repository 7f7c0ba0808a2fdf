using System.Windows;

namespace DaldaNex
{
    /// <summary>
    /// 红包提示窗口
    /// </summary>
    public partial class MyRedBagMessageBoxWindows : Window
    {
        public MyRedBagMessageBoxWindows()
        {
            InitializeComponent();
        }

        public string RegBagTitle
        {
            get { return (string)GetValue(RegBagTitleProperty); }
            set { SetValue(RegBagTitleProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so both texts default to null until set.
        /// </summary>
        public static readonly DependencyProperty RegBagTitleProperty =
            DependencyProperty.Register("RegBagTitle", typeof(string), typeof(MyRedBagMessageBoxWindows), null);

        public string RegBagMessage
        {
            get { return (string)GetValue(RegBagMessageProperty); }
            set { SetValue(RegBagMessageProperty, value); }
        }

        public static readonly DependencyProperty RegBagMessageProperty =
            DependencyProperty.Register("RegBagMessage", typeof(string), typeof(MyRedBagMessageBoxWindows), null);

        /// <summary>
        /// The OK button only closes the window and sets no DialogResult.
        /// </summary>
        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
