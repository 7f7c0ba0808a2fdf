/*
 * Shows a confirmation window with caller-set text and records whether the user accepted. The
 * caller must set ContentText before the window loads, because Self_Loaded copies it into
 * msgContent only once. IsReturnOK becomes true only through OK; cancel, the close button and the
 * login page close event leave it as it was. Clicking the content panel runs OwnerCallback when
 * CanClicked is true, and the window stays open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DaldaNex.Dialogs
{
    public partial class QuoteCheckConfirmDialog : Window
    {
        public Action OwnerCallback { get; set; }
        public string ContentText { get; set; }
        public bool CanClicked { get; set; }
        public bool IsReturnOK { get; set; }

        public QuoteCheckConfirmDialog()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Self_Loaded);
            Global.LoginPage.CloseEvent += LoginPage_CloseEvent;
            // Removing the handler on Closed stops the login page event from keeping a reference
            // to this closed window.
            this.Closed += (s, args) => Global.LoginPage.CloseEvent -= LoginPage_CloseEvent;
        }

        void LoginPage_CloseEvent()
        {
            this.CloseWindow();
        }

        private void Self_Loaded(object sender, RoutedEventArgs e)
        {
            this.msgContent.Text = this.ContentText;
        }

        private void CloseWindow()
        {
            this.Close();
        }

        private void CloseBtn_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.CloseWindow();
        }

        private void HeaderBar_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ContentPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Does nothing unless CanClicked is true and a callback is set; the window is not
            // closed here.
            if (this.CanClicked && OwnerCallback != null)
                OwnerCallback.Invoke();
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // Set before closing, so a caller reading it after ShowDialog returns sees the
            // acceptance.
            this.IsReturnOK = true;
            this.CloseWindow();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.CloseWindow();
        }
    }

}
