/*
 * A WPF user control that keeps a link target and display text as two string dependency
 * properties. When its handler runs on a left mouse button press, it passes the stored target to
 * Process.Start.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;

namespace DaldaNex.Controls
{
    /// <summary>
    /// LinkTextBlock.xaml 的交互逻辑
    /// </summary>
    public partial class LinkTextBlock : UserControl
    {
        /// <summary>
        /// Registered with null metadata, so the default value is null until a binding or setter
        /// supplies one.
        /// </summary>
        public static readonly DependencyProperty NavigateUriProperty
    = DependencyProperty.Register("NavigateUri", typeof(string), typeof(LinkTextBlock), null);



        public static readonly DependencyProperty ShowTextProperty
            = DependencyProperty.Register("ShowText", typeof(string), typeof(LinkTextBlock), null);

        public LinkTextBlock()
        {
            InitializeComponent();
        }

        public string NavigateUri
        {
            get { return(string)this.GetValue(NavigateUriProperty); }
            set { this.SetValue(NavigateUriProperty, value); }
        }


        public string ShowText
        {
            get { return (string)this.GetValue(ShowTextProperty); }
            set { this.SetValue(ShowTextProperty, value); }
        }

        private void text_MouseLeftButtonDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A null or empty target does nothing, so Process.Start is never called without a
            // value.
            if (String.IsNullOrEmpty(NavigateUri))
            {
                return;
            }

            Process.Start(NavigateUri);
        }
    }
}
