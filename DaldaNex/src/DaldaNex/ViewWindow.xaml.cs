/*
 * Shows a set of pages (user controls or question attachments) side by side in a horizontal panel
 * and slides between them one window-width at a time. Every page shares one TranslateTransform, so
 * animating its X moves the whole row, and X decides which page is in view. An Init overload must
 * be called first. It fills the panel and jumps to the starting page, after which the arrow
 * buttons and mouse position drive paging. The window also closes itself whenever the login page
 * raises its close event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DaldaNex.BaseClass;

namespace DaldaNex
{
    /// <summary>
    /// ViewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ViewWindow : Window
    {
        public bool IsFile { set; get; }
        /// <summary>
        /// currentIndex is 1-based, running from 1 to allCount, which is how GotoIndex and
        /// Window_MouseMove read it.
        /// </summary>
        private int currentIndex=0, allCount;
        /// <summary>
        /// Static, so every ViewWindow instance shares it, and the last Init call sets it;
        /// DeterminButtonStates reads it to find the last page's offset.
        /// </summary>
        private static double COUNT_PAGE;
        /// <summary>
        /// One transform instance is assigned to every page in the panel, so a single animation of
        /// its X shifts all pages together.
        /// </summary>
        TranslateTransform NavigationPanelTranslateTransform;
        public ViewWindow()
        {
            InitializeComponent();
            NavigationPanelTranslateTransform = new TranslateTransform();
            // The owner is the application's main window, so this window is tied to it.
            this.Owner = Application.Current.MainWindow;
            this.Loaded += new RoutedEventHandler(ViewWindow_Loaded);
            this.Unloaded += new RoutedEventHandler(ViewWindow_Unloaded);
        }

        void ViewWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // A new delegate wrapping the same target and method compares equal, so these removals
            // detach the handlers added in the constructor.
            this.Loaded -= new RoutedEventHandler(ViewWindow_Loaded);
            this.Unloaded -= new RoutedEventHandler(ViewWindow_Unloaded);
            Global.LoginPage.CloseEvent -= LoginPage_CloseEvent;
        }
        void ViewWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribing on Loaded and removing on Unloaded limits the login-page hook to the
            // time the window is loaded.
            Global.LoginPage.CloseEvent += new CloseEventHandler(LoginPage_CloseEvent);
        }
        void LoginPage_CloseEvent()
        {            
            this.Close();
        }

        /// <summary>
        /// The pages are wrapped in ViewControl and appended in list order, so curIndex 1 is the
        /// first item of uiList.
        /// </summary>
        public void Init(int curIndex, List<UserControl> uiList)
        {
            currentIndex = curIndex;
            allCount = uiList.Count;
            COUNT_PAGE = uiList.Count;
            foreach (UserControl ui in uiList)
            {
                NavigationPanel.Children.Add(new ViewControl(ui));
            }

            // The shared transform is attached only after all pages are added, because it must
            // reach every child.
            foreach (FrameworkElement fe in NavigationPanel.Children)
            {
                fe.RenderTransform = NavigationPanelTranslateTransform;
            }
            //默认选中
            this.GotoIndex(curIndex);
            
        }

        /// <summary>
        /// A null list returns before anything is added, leaving an empty panel and allCount
        /// unchanged.
        /// </summary>
        public void Init(int curIndex, List<YwQuestionAttachment> all_attachement)
        {
            currentIndex = curIndex;
            if (all_attachement == null) return;
            allCount = all_attachement.Count;
            COUNT_PAGE = all_attachement.Count;
            // With a single attachment there is nowhere to page to, so both arrows are hidden.
            if (COUNT_PAGE == 1)
            {
                this.ButtonNextPage.Visibility = Visibility.Hidden;
                this.ButtonPreviousPage.Visibility = Visibility.Hidden;
            }
            foreach (YwQuestionAttachment attachment in all_attachement)
            {
                if (attachment.type == "image")
                {
                    DaldaNex.Controls.AddFJUserControl imageUIControl = new DaldaNex.Controls.AddFJUserControl();
                    imageUIControl.Uri = attachment.value;
                    imageUIControl.IsMySelf = false;
                    imageUIControl.IsFile = IsFile;
                    NavigationPanel.Children.Add(new ViewControl(imageUIControl));
                }else if (attachment.type == "text")
                {
                    DaldaNex.Controls.YwTextUIControl textUIControl = new DaldaNex.Controls.YwTextUIControl();
                    textUIControl.msg_content = attachment.value;
                    textUIControl.nheight = 480;
                    textUIControl.nwidth = 640;
                    textUIControl.Margin = new Thickness(0, 0, 100, 0);
                    NavigationPanel.Children.Add(new ViewControl(textUIControl));
                }
                else if (attachment.type == "voice")
                {
                    DaldaNex.Controls.NormalVoiceUIControl voiceUIControl = new DaldaNex.Controls.NormalVoiceUIControl(3);
                    voiceUIControl.grid1.Visibility = Visibility.Visible;
                    voiceUIControl.Width = 480 + 1;
                    voiceUIControl.Height = 480 + 1;
                    voiceUIControl.HorizontalAlignment = HorizontalAlignment.Center;
                    voiceUIControl.VerticalContentAlignment = VerticalAlignment.Center;
                    
                    string file_url = attachment.value;
                    //是本地文件
                    if (attachment.IsLocalFile)
                    {
                        voiceUIControl.Filename = file_url;
                    }
                    else    //网络文件
                    {
                        // Takes the text after the last '/', for example "x/y/a.amr" gives
                        // "a.amr"; if there is no '/', LastIndexOf returns -1 and the whole string
                        // is kept.
                        string file_name_only = file_url.Substring(file_url.LastIndexOf("/") + 1, file_url.Length - file_url.LastIndexOf("/") - 1);
                        voiceUIControl.Filename = Global.ResourceDir + "ywmsg\\voices\\" + file_name_only;
                        // The download URL is built by replacing Global.File_Server_Key in the
                        // stored value with the file server address.
                        voiceUIControl.file_url = file_url.Replace(Global.File_Server_Key, 
                            BaseClass.ECUrl.Invoke.UrlFileServer);
                    }
                    voiceUIControl.Margin = new Thickness(0, 0, 100, 0);
                    NavigationPanel.Children.Add(new ViewControl(voiceUIControl));
                }
                
                else if(attachment.type=="video")
                {
                    DaldaNex.Controls.MediaControl mediaPlayUctrl = new DaldaNex.Controls.MediaControl(attachment.value);
                    NavigationPanel.Children.Add(new ViewControl(mediaPlayUctrl));
                }
            }

            foreach (FrameworkElement fe in NavigationPanel.Children)
            {
                fe.RenderTransform = NavigationPanelTranslateTransform;
            }
            //默认选中
            this.GotoIndex(curIndex);
        }

        /// <summary>
        /// Jumps almost at once (1 ms) to page index by setting X to -(index-1)*Width, for example
        /// index 3 with Width 800 gives X = -1600. Button states are then set from the final X.
        /// </summary>
        private void GotoIndex(int index)
        {
            DoubleAnimation doubleAnimation = new DoubleAnimation(0, -(index - 1) * (this.Width), TimeSpan.FromMilliseconds(1));
            doubleAnimation.Completed += (o1, e1) =>
            {
                this.DeterminButtonStates();
            };
            NavigationPanelTranslateTransform.BeginAnimation(TranslateTransform.XProperty, doubleAnimation);
        }

        /// <summary>
        /// Reads the page from X alone. X at 0 or more means the first page. X at or below
        /// -(COUNT_PAGE-1)*Width means the last page, for example 4 pages at Width 800 gives -2400.
        /// Anything between is a middle page with both arrows enabled.
        /// </summary>
        private void DeterminButtonStates()
        {
            double currentTranslation = NavigationPanelTranslateTransform.X;

            if (currentTranslation >= 0)
            {
                ButtonPreviousPage.IsEnabled = false;
                if (COUNT_PAGE > 1)
                {
                    this.ButtonNextPage.IsEnabled = true;
                }
            }

            else if (currentTranslation <= -((COUNT_PAGE - 1) * this.Width))
            {
                ButtonNextPage.IsEnabled = false;
                if (COUNT_PAGE > 1)
                {
                    ButtonPreviousPage.IsEnabled = true;
                }
            }

            else
            {
                ButtonPreviousPage.IsEnabled = true;
                ButtonNextPage.IsEnabled = true;
            }
        }

        /// <summary>
        /// currentIndex stops at 1, but the slide of +Width runs on every click, so the disabled
        /// state of the button is what keeps X in range.
        /// </summary>
        private void ButtonPreviousPage_Click(object sender, RoutedEventArgs e)
        {
            if (currentIndex > 1)
            {
                currentIndex -= 1;
            }
            this.ButtonNextPage.IsEnabled = true;
            // Disabling Previous until the animation's Completed handler recomputes the states
            // keeps a second click from starting from a mid-slide X.
            ButtonPreviousPage.IsEnabled = false;
            double nowtransform = NavigationPanelTranslateTransform.X;
            //向右
            DoubleAnimation doubleAnimation = new DoubleAnimation(nowtransform, nowtransform + this.Width, TimeSpan.FromMilliseconds(250));
            doubleAnimation.Completed += (o1, e1) =>
            {
                this.DeterminButtonStates();
            };
            NavigationPanelTranslateTransform.BeginAnimation(TranslateTransform.XProperty, doubleAnimation);
            
        }

        /// <summary>
        /// Mirror of the previous-page handler: currentIndex stops at allCount and the row slides
        /// left by one window width.
        /// </summary>
        private void ButtonNextPage_Click(object sender, RoutedEventArgs e)
        {
            if (currentIndex < allCount)
            {
                currentIndex += 1;
            }
            this.ButtonPreviousPage.IsEnabled = true;
            // Next stays disabled until DeterminButtonStates runs on completion, so clicks cannot
            // pile up during the 250 ms slide.
            ButtonNextPage.IsEnabled = false;
            double nowtransform = NavigationPanelTranslateTransform.X;
            //向左
            DoubleAnimation doubleAnimation = new DoubleAnimation(nowtransform, nowtransform - this.Width, TimeSpan.FromMilliseconds(250));
            doubleAnimation.Completed += (o1, e1) =>
            {
                this.DeterminButtonStates();
            };
            NavigationPanelTranslateTransform.BeginAnimation(TranslateTransform.XProperty, doubleAnimation);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Every child is cast to ViewControl, which holds because both Init overloads add only
            // ViewControl wrappers; each is freed before the panel is cleared.
            foreach (ViewControl v in NavigationPanel.Children)
            {
                v.Free();
            }
            NavigationPanel.Children.Clear();
            this.Close();
        }

        /// <summary>
        /// Shows at most one arrow, on the half of the window the pointer is over, and hides both
        /// on the first or last page for that direction. A pointer exactly at the centre matches no
        /// branch and leaves visibility unchanged.
        /// </summary>
        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Point current = e.GetPosition(sender as IInputElement);
            double width = current.X;
            double centerX = this.ActualWidth / 2;
            if (width < centerX && currentIndex > 1)
            {
                ButtonPreviousPage.Visibility = Visibility.Visible;
                ButtonNextPage.Visibility = Visibility.Hidden;
            }
            else if (width < centerX && currentIndex == 1)
            {
                ButtonPreviousPage.Visibility = Visibility.Hidden;
                ButtonNextPage.Visibility = Visibility.Hidden;
            }
            else if (width > centerX && currentIndex < allCount)
            {
                ButtonPreviousPage.Visibility = Visibility.Hidden;
                ButtonNextPage.Visibility = Visibility.Visible;
            }
            else if (width > centerX && currentIndex == allCount)
            {
                ButtonPreviousPage.Visibility = Visibility.Hidden;
                ButtonNextPage.Visibility = Visibility.Hidden;
            }
        }
    }
}
