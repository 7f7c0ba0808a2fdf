/*
 * Closes itself when the login page raises its close event, and drops that subscription once
 * closed so the login page no longer holds the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace DaldaNex.Dialogs
{
    /// <summary>
    /// OverlapShadowWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OverlapShadowWindow : Window
    {
        public OverlapShadowWindow()
        {
            InitializeComponent();

            Global.LoginPage.CloseEvent += LoginPage_CloseEvent;
            this.Closed += (s, args) => Global.LoginPage.CloseEvent -= LoginPage_CloseEvent;
        }

        void LoginPage_CloseEvent()
        {
            this.Close();
        }
    }
}
