/*
 * A window owned by the main window that shows a web page in a Windows Forms browser control named
 * PagesContainer. Callers set TitleText and Icon, then call InitDialogSize and InitContainer
 * before showing it. A waiting element stays visible until a navigation completes. On unload the
 * window detaches its own handlers and disposes the browser control.
 */
using DaldaNex.BaseClass;
using static DaldaNex.BaseClass.Ywstaffroles;
using DaldaNex.Helper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Forms = System.Windows.Forms;


namespace DaldaNex.Dialogs
{
    public partial class WebBrowserDialog : Window
    {
        /// <summary>
        /// Registered without metadata, so the value is null until a caller sets it.
        /// </summary>
        public static readonly DependencyProperty TitleTextProperty = DependencyProperty.Register("TitleText", typeof(string), typeof(WebBrowserDialog));

        /// <summary>
        /// A string path kept separate from Window.Icon, which the new Icon property below hides.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(string), typeof(WebBrowserDialog));

        public WebBrowserDialog()
        {
            InitializeComponent();

            // Setting the owner here keeps every instance above the main window and ties it to
            // that window's lifetime.
            this.Owner = Global.MainWindow;
            this.Unloaded += SearchInfoDialog_Unloaded;
            this.Loaded += SearchInfoDialog_Loaded;
        }

        /// <summary>
        /// A non-positive argument means use the default. With a 1920x1040 work area and all zeros,
        /// the size becomes 1720x960, left is (1920-1720)/2=100 and top is (1040-960)/2=40. Because
        /// the cast comes before the division, the halves are integer divisions.
        /// </summary>
        public void InitDialogSize(int left, int top, int width, int height)
        {
            double maxWidth, maxHeight;
            Rect workArea = SystemParameters.WorkArea;
            maxWidth = workArea.Width;
            maxHeight = SystemParameters.WorkArea.Height;
            // If either dimension is non-positive, both are replaced, so a partial size is never
            // kept.
            if (width <= 0 || height <= 0)
            {
                width = (int)(maxWidth - 200);
                height = (int)(maxHeight - 80);
            }
            if (left <= 0)
            {
                left = (int)(maxWidth - width) / 2;
            }
            if (top <= 0)
            {
                top = (int)(maxHeight - height) / 2;
            }
            this.Left = left;
            this.Top = top;
            this.Width = width;
            this.Height = height;

        }

        public void InitContainer(string url)
        {
            try
            {
                PagesContainer.AllowWebBrowserDrop = false;
                PagesContainer.ScriptErrorsSuppressed = true;
                PagesContainer.WebBrowserShortcutsEnabled = true;
                PagesContainer.IsWebBrowserContextMenuEnabled = true;

                // The handler is attached before Navigate, so the first completed navigation is
                // not missed.
                PagesContainer.Navigated += PagesContainer_Navigated;
                PagesContainer.Navigate(new Uri(url));
            }
            catch (Exception e)
            {
                // A malformed URL makes the Uri constructor throw, and nothing is navigated. The
                // error is only logged, and the waiting element then stays visible.
                Global.Log.Info("Open Search Web failed: " + e.Message);
            }
        }

        private void SearchInfoDialog_Loaded(object sender, RoutedEventArgs e)
        {
         
        }
        private void PagesContainer_Navigated(object sender, Forms.WebBrowserNavigatedEventArgs e)
        {
            // Collapsing again on a later Navigated has no further effect; the first navigation
            // removes the indicator.
            waiting.Visibility = Visibility.Collapsed;
        }


        private void SearchInfoDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= SearchInfoDialog_Loaded;
            this.Unloaded -= SearchInfoDialog_Unloaded;
            // Setting the field to null after Dispose makes a repeated unload skip the disposal.
            if (PagesContainer != null)
            {
                PagesContainer.Navigated -= PagesContainer_Navigated;
                PagesContainer.Dispose();
                PagesContainer = null;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so the state is checked first.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }

        public new string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Recolours the border and header with one fixed colour; the search entry point calls this
        /// when askQuestion is true.
        /// </summary>
        public void SetAskQustionBackground()
        {
            this.dialogBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#16be84"));
            this.headerBar.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#16be84"));
        }
    }
}
