/*
 * Shows a location as text: when the control loads, it copies loc into the location text element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DaldaNex.Controls
{
    public partial class NormalLocationUIControl : UserControl
    {
        public NormalLocationUIControl()
        {
            this.InitializeComponent();
        }

        public string loc { get; set; }

        public string coor { get; set; }

        public string longitude { get; set; }
              
        public string lat { get; set; }

        private void UserControl_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
             
            try
            {                
                // loc is read only here, at load time, so setting it later does not change the
                // displayed text.
                this.location.Text = this.loc;              
            }
            catch (Exception)
            {
            }
        }

    }
}
