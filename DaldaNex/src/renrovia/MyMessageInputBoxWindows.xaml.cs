/*
 * Modal dialog that collects a text reason and, for the "bj" operation on the pending-handling
 * page, a two-level question type. The constructor picks which panels show, using opttype, the
 * page type and the staff role. The Loaded handler copies the title and reason into the controls.
 * The OK handlers validate the input, then invoke op with OK and the text and close the window;
 * the Cancel handlers invoke op with Cancel instead. The two combo boxes cascade: the first-level
 * choice fills the second-level list from qtlist, and the second-level choice sets QustionTypeID,
 * which ok_btn_Click requires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DaldaNex
{
    public partial class MyMessageInputBoxWindows : Window
    {
        /// <summary>
        /// Backing delegate for OnOpDone. It is called only from the OK and Cancel paths, not when
        /// the window is closed by the image or by the login page.
        /// </summary>
        private OnInputBoxDoneHandle op;

        public event OnInputBoxDoneHandle OnOpDone
        {
            add { op += value; }
            remove { op -= value; }
        }


        public String title { get; set; }
        public String reason { get; set; }
        public string QustionTypeID = string.Empty;
        private string OPType = string.Empty;
        private List<QestionType> qtlist;
        public MyMessageInputBoxWindows(string title, string reason, string opttype = "")
        {
            InitializeComponent();
            // Owning the main window keeps the modal dialog above it.
            this.Owner = Application.Current.MainWindow;
            this.OPType=opttype;
            this.title = title;
            this.reason = reason;
            // DP becomes visible only for "bj" when the staff member is at province level and has
            // role id "1", "2" or "3".
            if (opttype == "bj")
            {
                if (BaseClass.Ywstaffroles.Call.IsProvince)
                {
                    if (BaseClass.Ywstaffroles.Call.Roleid.Equals("1") || BaseClass.Ywstaffroles.Call.Roleid.Equals("2") || BaseClass.Ywstaffroles.Call.Roleid.Equals("3"))
                    {
                        DP.Visibility = Visibility.Visible;
                    }
                }
            }
            if (Global.YwPageType == Global.ExpPageType.AwaitHandle && opttype == "bj")
            {
                this.Questiontype.Visibility = Visibility.Visible;
                LoadQuestionType();
            }
            else
            {
                // The window is shrunk to 235 because the question-type panel stays hidden.
                this.Height = 235;
            }
            Global.LoginPage.CloseEvent += LoginPage_CloseEvent;
            // Unsubscribing on Closed stops the login page's event from calling Close on a window
            // that is already gone.
            this.Closed += (s, args) => Global.LoginPage.CloseEvent -= LoginPage_CloseEvent;
        }

        private void LoadQuestionType()
        {
            // The whole fetched list is kept in qtlist and reused by both selection handlers.
            // Levels are told apart by NODE_LEVEL and by PARENTID.
            qtlist = Global.HttpClient.GetQuestionTypeList("1");
            //一级
            List<QestionType> list = qtlist.FindAll(p => p.NODE_LEVEL == "1").OrderBy(p => p.ORDERS).ToList();
            // Index 0 is a placeholder, and the selection handlers treat it as no choice.
            Qtype_F.Items.Add("---请选择---");
            foreach (var item in list)
            {
                Qtype_F.Items.Add(item.NODE_NAME);
            }
            Qtype_F.SelectedIndex = 0;
            Qtype_S.Visibility = Visibility.Collapsed;
        }

        void LoginPage_CloseEvent()
        {
            this.Close();
        }

        //弹出窗体加载完毕时的事件
        private void  window_Loaded_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // The reason text is used to prefill the editable input box.
                this.input.Text = this.reason;
                this.tbTitle.Text = this.title;
                this.Title = this.title;
            }
            catch(Exception ex)
            {

            }
        }
        private void OK_Clicked_1(object sender)
        {
            String str = input.Text;

            // Empty text shows a message and leaves the window open. Text made only of spaces is
            // not empty and passes this check.
            if(String.IsNullOrEmpty(str) == true)
            {
                 MyMessageBox.Show(this.title, "", "");
                 return;
            }

            // op is null when nobody subscribed, and the window then just closes.
            if(this.op != null)
            {
                this.op(MessageBoxResult.OK,input.Text);
            }

            this.Close();
        }


        /// <summary>
        /// 点击取消时,以取消结果回传当前输入的内容
        /// </summary>
        /// <param name="sender"></param>
        private void cancel_Clicked_1(object sender)
        {
            if (this.op != null)
            {
                this.op(MessageBoxResult.Cancel, input.Text);
            }

            this.Close();
        }

        private void window_Closed_1(object sender, EventArgs e)
        {
            
        }

        private void Image_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BackGround_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                this.DragMove();
        }

        private void cancel_btn_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Uri uri = new Uri("pack://siteoforigin:,,,./Photo/pic/btn-on.png");
            ImageBrush ib = new ImageBrush();
            ib.ImageSource = new System.Windows.Media.Imaging.BitmapImage(uri);
            ((TextBlock)e.Source).Background = ib;
            ((TextBlock)e.Source).Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1456a2"));
        }

        private void cancel_btn_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Uri uri = new Uri("pack://siteoforigin:,,,./Photo/pic/btn-0.png");
            ImageBrush ib = new ImageBrush();
            ib.ImageSource = new System.Windows.Media.Imaging.BitmapImage(uri);
            ((TextBlock)e.Source).Background = ib;
            ((TextBlock)e.Source).Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#555555"));
        }

        private void ok_btn_Click_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            // The limit is checked on the trimmed text, but the untrimmed text is what gets sent.
            // For example, 505 characters with 10 trailing spaces trims to 495, so it passes.
            if (this.input.Text.Trim().Length > 500)
            {
                WongMes.Visibility = Visibility.Visible;
                return;
            }
            WongMes.Visibility = Visibility.Hidden;
            OK_Clicked_1(null);
        }

        private void cancel_btn_Click_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            cancel_Clicked_1(null);
        }

        private void ok_btn_Click(object sender, RoutedEventArgs e)
        {
            // A question type is required only on the pending-handling page for "bj". If none is
            // chosen, lbTitle_sm is shown and the window stays open.
            if (Global.ExpPageType.AwaitHandle == Global.YwPageType && OPType == "bj")
            {
                if (string.IsNullOrEmpty(this.QustionTypeID))
                {
                    this.lbTitle_sm.Visibility = Visibility.Visible;
                    return;
                }
                else
                {
                    this.lbTitle_sm.Visibility = Visibility.Hidden;
                }
            }
            if (this.input.Text.Trim().Length > 500)
            {
                WongMes.Visibility = Visibility.Visible;
                return;
            }
            WongMes.Visibility = Visibility.Hidden;
            OK_Clicked_1(null);

        }

        private void cancel_btn_Click(object sender, RoutedEventArgs e)
        {
            cancel_Clicked_1(null);
        }

        private void Qtype_F_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any first-level change clears the ID, so an earlier second-level pick cannot be
            // submitted.
            this.QustionTypeID = string.Empty;
            this.lbTitle_sm.Visibility = Visibility.Collapsed;
            if (this.Qtype_F.SelectedIndex == 0)
            {
                Qtype_S.Visibility = Visibility.Collapsed;
                return;
            }
            //查出一级ID
            string ParentID = qtlist.Where(p => p.NODE_NAME == (string)this.Qtype_F.SelectedValue).FirstOrDefault().ID;
            List<QestionType> list = qtlist.FindAll(p => p.PARENTID == ParentID).OrderBy(p => p.ORDERS).ToList();
            Qtype_S.Visibility = Visibility.Visible;
            // The list is cleared before refilling so children of the previous parent do not
            // remain. Resetting to the placeholder leaves the ID empty until a real pick is made.
            Qtype_S.Items.Clear();
            Qtype_S.Items.Add("---请选择---");
            foreach (var item in list)
            {
                Qtype_S.Items.Add(item.NODE_NAME);
            }
            Qtype_S.SelectedIndex = 0;

        }

        private void Qtype_S_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.QustionTypeID = string.Empty;
            this.lbTitle_sm.Visibility = Visibility.Collapsed;
            // The check covers both the placeholder (0) and the -1 index that can appear after
            // Items.Clear.
            if (this.Qtype_S.SelectedIndex <= 0)
            {
                return;
            }
            // The ID comes from the first entry with that name anywhere in qtlist, not only among
            // the current parent's children.
            this.QustionTypeID = qtlist.Where(p => p.NODE_NAME == (string)this.Qtype_S.SelectedValue).FirstOrDefault().ID;
        }
    }
}
