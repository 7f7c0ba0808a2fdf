/*
 * Code-behind for a modal rating dialog where the user picks one of five star levels, one cause
 * option and a resolved or unresolved state, and may type a reason. Choosing a star level fetches
 * that level's cause options from Global.HttpClient, rebuilds the option buttons in dppj and
 * presets the resolved state from the level. The chosen option value and solve type are kept in
 * the causeoption and solvetype fields. On OK they are handed with the reason text to OnOpDone
 * subscribers before the window closes. Many handlers only swap radio button icons between
 * selected, unselected and hover images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DaldaNex.Helper;
using H.NotifyIcon;
using System.Windows.Threading;
using System.Timers;
using DaldaNex.Helper;
using DaldaNex.Controls;

namespace DaldaNex
{
    /// <summary>
    /// EvaluationWindows.xaml 的交互逻辑
    /// </summary>
    public partial class EvaluationWindows : Window
    {
        /// <summary>
        /// Shown in tbTile at once by the constructor and set as the window Title on Loaded.
        /// </summary>
        public string WindowTitle { get; set; }
        /// <summary>
        /// Placeholder text put into the input box on Loaded; input_GotFocus compares against it to
        /// decide whether to clear the box.
        /// </summary>
        public string Reason { get; set; }
        /// <summary>
        /// Must be set before the window loads, because Loaded reads it once to hide the reason
        /// text and type areas.
        /// </summary>
        public bool IsProjectEvaluation { get; set; }

        /// <summary>
        /// Backing delegate for OnOpDone, kept private so that only this window raises it, from the
        /// OK and cancel paths.
        /// </summary>
        private OnTWInputBoxDoneHandle OnOpDoneHandle;
        public event OnTWInputBoxDoneHandle OnOpDone
        {
            remove
            {
                OnOpDoneHandle -= value;
            }
            add
            {
                OnOpDoneHandle += value;
            }
        }
        /// <summary>
        /// Makes the application's main window the owner. It also subscribes to
        /// Global.LoginPage.CloseEvent, so the dialog closes whenever the login page raises that
        /// event; the Unloaded handler undoes this subscription.
        /// </summary>
        public EvaluationWindows(string title, string reason)
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.WindowTitle = title;
            this.tbTile.Text = title;
            this.Reason = reason;
            Global.LoginPage.CloseEvent += new CloseEventHandler(LoginPage_CloseEvent);
            Loaded += new RoutedEventHandler(EvaluationWindows_Loaded);
            Unloaded += new RoutedEventHandler(EvaluationWindows_Unloaded);
        }

        /// <summary>
        /// Removes the handlers added in the constructor. Removing a new delegate instance works
        /// because delegates compare by target and method. Without this, Global.LoginPage would
        /// keep a reference to the closed window and call Close on it later.
        /// </summary>
        void EvaluationWindows_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LoginPage.CloseEvent -= new CloseEventHandler(LoginPage_CloseEvent);
            Loaded -= new RoutedEventHandler(EvaluationWindows_Loaded);
            Unloaded -= new RoutedEventHandler(EvaluationWindows_Unloaded);
        }

        /// <summary>
        /// Runs after the XAML is built, so named controls are available. It loads the five star
        /// options first, matching the default level used elsewhere; a failure there is only logged
        /// and leaves the option panel empty.
        /// </summary>
        void EvaluationWindows_Loaded(object sender, RoutedEventArgs e)
        {
            this.Title = WindowTitle;
            this.input.Text = Reason;
            ok_btn.IsEnabled = true;
            if (IsProjectEvaluation)
            {
                this.evaluationResonText.Visibility = System.Windows.Visibility.Collapsed;
                this.evaluationResonType.Visibility = System.Windows.Visibility.Collapsed;
            }
            try
            {
                LoadSecondEvaluation(ConfigManager.FiveOStarValue);
            }
            catch (Exception exp)
            {
                Global.Log.Info("EvaluationWindows load failed: " + exp.Message);
            }
        }

        /// <summary>
        /// Closing here ends ShowDialog without raising OnOpDone, so the caller's result keeps its
        /// defaults.
        /// </summary>
        private void LoginPage_CloseEvent()
        {
            this.Close();
        }

        /// <summary>
        /// Reports OK with the current input text and the causeoption and solvetype chosen so far.
        /// If the box never got focus, the text passed is Reason itself.
        /// </summary>
        private void OK_Clicked_1(object sender)
        {
            string content = this.input.Text;
            if (OnOpDoneHandle != null)
            {
                OnOpDoneHandle(MessageBoxResult.OK, this.input.Text, causeoption, solvetype);
            }
            this.Close();
        }

        /// <summary>
        /// Uses the same mapping as chk_Checked: the first checked star button wins, and none
        /// checked gives FiveOStarValue.
        /// </summary>
        private string GetEstimateLevel()
        {
            string level = ConfigManager.FiveOStarValue;
            if (this.chk_1.IsChecked == true)
            {
                level = ConfigManager.FiveOStarValue;
            }
            else if (this.chk_2.IsChecked == true)
            {
                level = ConfigManager.FourOStarValue;
            }
            else if (this.chk_3.IsChecked == true)
            {
                level = ConfigManager.ThreOStarValue;
            }
            else if (this.chk_4.IsChecked == true)
            {
                level = ConfigManager.TwoOStarValue;
            }
            else if (this.chk_5.IsChecked == true)
            {
                level = ConfigManager.OneOStarValue;
            }
            return level;
        }

        /// <summary>
        /// Reports Cancel with empty strings for reason, cause option and solve type, then closes.
        /// </summary>
        private void cancel_Clicked_1(object sender)
        {
            if (OnOpDoneHandle != null)
            {
                OnOpDoneHandle(MessageBoxResult.Cancel, "", "", "");
            }
            this.Close();
        }

        /// <summary>
        /// Closes without raising OnOpDone, the same as a close from the login page.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Lets the user drag the window by holding the left button on the background; DragMove is
        /// called only while that button is down.
        /// </summary>
        private void BackGround_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Expects e.Source to be a TextBlock, since any other source makes the cast throw. Sets
        /// the hover background image and text color.
        /// </summary>
        private void cancel_btn_MouseEnter(object sender, MouseEventArgs e)
        {
            Uri pressIcon = new Uri("pack://siteoforigin:,,,./Photo/pic/btn-on.png");

            ImageBrush imgPress = new ImageBrush();
            imgPress.ImageSource = new BitmapImage(pressIcon);
            ((TextBlock)e.Source).Background = imgPress;
            ((TextBlock)e.Source).Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1456a2"));
        }

        /// <summary>
        /// Restores the normal background image and text color on the same TextBlock.
        /// </summary>
        private void cancel_btn_MouseLeave(object sender, MouseEventArgs e)
        {
            Uri pressIcon = new Uri("pack://siteoforigin:,,,./Photo/pic/btn-0.png");

            ImageBrush imgPress = new ImageBrush();
            imgPress.ImageSource = new BitmapImage(pressIcon);
            ((TextBlock)e.Source).Background = imgPress;
            ((TextBlock)e.Source).Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#555555"));
        }
        /// <summary>
        /// The mouse and routed click paths both end in cancel_Clicked_1.
        /// </summary>
        private void cancel_btn_Click_1(object sender, MouseButtonEventArgs e)
        {
            cancel_Clicked_1(null);
        }

        private void cancel_btn_Click(object sender, RoutedEventArgs e)
        {
            cancel_Clicked_1(null);
        }

        private void ok_btn_Click(object sender, RoutedEventArgs e)
        {
            OK_Clicked_1(null);
        }

        /// <summary>
        /// Handles a star button being checked. It first works out the level from the first checked
        /// of chk_1..chk_5. It then gives the sender its selected image and every other button in
        /// dpchk its unselected image. Finally it reloads the cause options for that level and
        /// presets the resolved state.
        /// </summary>
        private void chk_Checked(object sender, RoutedEventArgs e)
        {
            string level = ConfigManager.FiveOStarValue;
            //改变满意度评分
            if (this.chk_1.IsChecked == true)
            {
                level = ConfigManager.FiveOStarValue;
            }
            else if (this.chk_2.IsChecked == true)
            {
                level = ConfigManager.FourOStarValue;
            }
            else if (this.chk_3.IsChecked == true)
            {
                level = ConfigManager.ThreOStarValue;
            }
            else if (this.chk_4.IsChecked == true)
            {
                level = ConfigManager.TwoOStarValue;
            }
            else if (this.chk_5.IsChecked == true)
            {
                level = ConfigManager.OneOStarValue;
            }
            //改变RadioButton的ImgIcon
            YwRadioButton YRB = sender as YwRadioButton;
            // A sender that is not a YwRadioButton skips the icon update but still reloads the
            // options; a sender named other than chk_1..chk_5 leaves path empty, and new Uri
            // throws.
            if (YRB != null)
            {
                string path = string.Empty;
                string pathOther = string.Empty;
                if (YRB.Name == "chk_1")
                {
                    path = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel4_1.jpg";
                    pathOther = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel4_2.jpg";
                }
                if (YRB.Name == "chk_2")
                {
                    path = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel5_1.jpg";
                    pathOther = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel5_2.jpg";
                }
                if (YRB.Name == "chk_3")
                {
                    path = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel6_1.jpg";
                    pathOther = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel6_2.jpg";
                }
                if (YRB.Name == "chk_4")
                {
                    path = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel7_1.jpg";
                    pathOther = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel7_2.jpg";
                }
                if (YRB.Name == "chk_5")
                {
                    path = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel8_1.jpg";
                    pathOther = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel8_2.jpg";
                }
                Uri checkIcon = new Uri(path);
                YRB.IconSource = new BitmapImage(checkIcon);

                // The foreach casts every child of dpchk to YwRadioButton, so that panel must hold
                // only those.
                foreach (YwRadioButton YR in this.dpchk.Children)
                {
                    if (YR.Name != YRB.Name)
                    {
                        if (YR.Name == "chk_1")
                        {
                            pathOther = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel4_2.jpg";
                        }
                        if (YR.Name == "chk_2")
                        {
                            pathOther = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel5_2.jpg";
                        }
                        if (YR.Name == "chk_3")
                        {
                            pathOther = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel6_2.jpg";
                        }
                        if (YR.Name == "chk_4")
                        {
                            pathOther = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel7_2.jpg";
                        }
                        if (YR.Name == "chk_5")
                        {
                            pathOther = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel8_2.jpg";
                        }
                        Uri checkIconOther = new Uri(pathOther);
                        YR.IconSource = new BitmapImage(checkIconOther);
                    }
                }
            }
            //加载评价选项集
            this.dppj.Children.Clear();
            // dppj is cleared just above because LoadSecondEvaluation only appends buttons;
            // without the clear, the previous level's options would stay on screen.
            LoadSecondEvaluation(level);
            //设置解决状态默认值
            SetDefaultResolev(level);
        }

        /// <summary>
        /// 设置解决状态默认值
        /// </summary>
        /// <param name="level"></param>
        private void SetDefaultResolev(string level)
        {
            // level must be an integer string or int.Parse throws. A level parsing to 3 or more,
            // such as 4, selects chkResolved and sets solvetype to "1". A level parsing to 2
            // selects chkUnResolved and sets it to "0". The click handlers are called directly
            // with null arguments, which they ignore.
            if (int.Parse(level) >= 3){
                chkResolved_Click(null, null);
            }
            else {
                chkUnResolved_Click(null, null);
            }
        }

        /// <summary>
        /// Cause options of the level currently shown. LoadSecondEvaluation replaces it, and
        /// chkPJ_Click and CB_PJXX_SelectionChanged look up option values in it by OPTION_NAME.
        /// </summary>
        List<CauseOption> currentCOlist = new List<CauseOption>();
        /// <summary>
        /// 加载二次评价评分
        /// </summary>
        /// <param name="level"></param>
        private void LoadSecondEvaluation(string level) {
            // Fetches the options for the current user and level synchronously on the UI thread. A
            // non-zero status only shows a message; the returned COlist, empty by default, is
            // still used.
            EvaluationResult er = Global.HttpClient.GetSecondEvaluation(ConfigManager.CurrentUserName, level);
            if (er.status != 0)
            {
                MyMessageBox.Show("获取二次评价评分选项失败，请联系系统管理员！", "", "");
            }
            // Clear empties the list object from the previous call before the reference is
            // replaced with the new er.COlist.
            currentCOlist.Clear();
            currentCOlist = er.COlist;
            // Builds one radio button per option, named chkPJ_0, chkPJ_1 and so on. The first gets
            // a 30 unit left margin and the rest get 20; each shows the option name as content and
            // starts with the unselected image.
            for (int i = 0; i < currentCOlist.Count; i++)
            {
                YwRadioButton RadioBtn = new YwRadioButton();
                RadioBtn.Name = "chkPJ_" + i.ToString();
                if (i == 0)
                {
                    RadioBtn.Margin = new Thickness(30, 0, 0, 0);
                }
                else {
                    RadioBtn.Margin = new Thickness(20, 0, 0, 0);
                }
                RadioBtn.Content = currentCOlist[i].OPTION_NAME;

                Uri icon = new Uri("pack://siteoforigin:,,,./Photo/QuestionPic/pjxx2.jpg");
                RadioBtn.IconSource = new BitmapImage(icon);//默认图标

                RadioBtn.Style = Application.Current.Resources["RadioButtonStyle0"] as Style;
                RadioBtn.Height = 37;
                RadioBtn.Width = 90;
                RadioBtn.VerticalContentAlignment = VerticalAlignment.Center;
                RadioBtn.HorizontalAlignment = HorizontalAlignment.Left;
                RadioBtn.HorizontalContentAlignment = HorizontalAlignment.Center;
                // Click records the option value; enter and leave swap hover images only while the
                // button is unchecked.
                RadioBtn.Click += new RoutedEventHandler(chkPJ_Click);
                RadioBtn.MouseEnter += new MouseEventHandler(chkPJ_MouseEnter);
                RadioBtn.MouseLeave += new MouseEventHandler(chkPJ_MouseLeave);
                this.dppj.Children.Add(RadioBtn);
            }
        }

        /// <summary>
        /// 评价评分选项事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkPJ_Click(object sender, RoutedEventArgs e) {
            // Finds the option whose OPTION_NAME equals the button content. With duplicate names
            // the first match wins, and no match sets causeoption to empty. It then marks this
            // button selected and every other button in dppj unselected.
            YwRadioButton YRB = sender as YwRadioButton;
            if (YRB != null)
            {
                if (currentCOlist.FirstOrDefault(p => p.OPTION_NAME == (string)YRB.Content) != null)
                {
                    causeoption = currentCOlist.FirstOrDefault(p => p.OPTION_NAME == (string)YRB.Content).OPTION_VALUE;
                }
                else {
                    causeoption = string.Empty;
                }
                Uri path = new Uri("pack://siteoforigin:,,,./Photo/QuestionPic/pjxx1.jpg");
                YRB.IconSource = new BitmapImage(path);
                foreach (YwRadioButton YRBOther in this.dppj.Children)
                {
                    if (YRBOther.Name != YRB.Name)
                    {
                        Uri pathOther = new Uri("pack://siteoforigin:,,,./Photo/QuestionPic/pjxx2.jpg");
                        YRBOther.IconSource = new BitmapImage(pathOther);
                    }
                }
            }
        }

        /// <summary>
        /// 解决状态单选事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkResolved_Click(object sender, RoutedEventArgs e)
        {
            SetResoleveRadio(this.chkResolved);
        }
        private void chkUnResolved_Click(object sender, RoutedEventArgs e)
        {
            SetResoleveRadio(this.chkUnResolved);
        }
        /// <summary>
        /// Sets solvetype to "1" for chkResolved and "0" for chkUnResolved, and leaves it unchanged
        /// for any other name. It then gives the chosen button the selected image and every other
        /// dpresolve child the unselected one. Each child must be a YwRadioButton, because the
        /// foreach casts it.
        /// </summary>
        private void SetResoleveRadio(YwRadioButton YRB)
        {
            if (YRB != null)
            {
                if (YRB.Name == "chkResolved")
                {
                    solvetype = "1";
                }
                else if (YRB.Name == "chkUnResolved")
                {
                    solvetype = "0";
                }
                Uri path = new Uri("pack://siteoforigin:,,,./Photo/QuestionPic/pjxx1.jpg");
                YRB.IconSource = new BitmapImage(path);
                foreach (YwRadioButton YRBOther in this.dpresolve.Children)
                {
                    if (YRBOther.Name != YRB.Name)
                    {
                        Uri pathOther = new Uri("pack://siteoforigin:,,,./Photo/QuestionPic/pjxx2.jpg");
                        YRBOther.IconSource = new BitmapImage(pathOther);
                    }
                }
            }
        }

        /// <summary>
        /// 鼠标移动到评价评分选项事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkPJ_MouseEnter(object sender, MouseEventArgs e)
        {
            YwRadioButton YRB = sender as YwRadioButton;
            if (YRB != null)
            {
                // Hover images apply only to unchecked buttons, so a selected option keeps its
                // selected image.
                if (YRB.IsChecked == false)
                {
                    Uri path = new Uri("pack://siteoforigin:,,,./Photo/QuestionPic/pjxx3.jpg");
                    YRB.IconSource = new BitmapImage(path);
                }
            }
        }
        /// <summary>
        /// 鼠标从评价评分选项离开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkPJ_MouseLeave(object sender, MouseEventArgs e)
        {
            YwRadioButton YRB = sender as YwRadioButton;
            if (YRB != null)
            {
                if (YRB.IsChecked == false)
                {
                    Uri path = new Uri("pack://siteoforigin:,,,./Photo/QuestionPic/pjxx2.jpg");
                    YRB.IconSource = new BitmapImage(path);
                }
            }
        }

        /// <summary>
        /// 鼠标移动到评分选项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chk_MouseEnter(object sender, MouseEventArgs e)
        {
            YwRadioButton YRB = sender as YwRadioButton;
            if (YRB != null)
            {
                // Unchecked star buttons get their _0 image on hover; a name other than
                // chk_1..chk_5 leaves path empty, and new Uri throws.
                if (YRB.IsChecked == false)
                {
                    string path = string.Empty; ;
                    if (YRB.Name == "chk_1")
                    {
                        path = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel4_0.jpg";
                    }
                    if (YRB.Name == "chk_2")
                    {
                        path = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel5_0.jpg";
                    }
                    if (YRB.Name == "chk_3")
                    {
                        path = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel6_0.jpg";
                    }
                    if (YRB.Name == "chk_4")
                    {
                        path = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel7_0.jpg";
                    }
                    if (YRB.Name == "chk_5")
                    {
                        path = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel8_0.jpg";
                    }
                    Uri checkIcon = new Uri(path);
                    YRB.IconSource = new BitmapImage(checkIcon);
                }
            }
        }

        /// <summary>
        /// 鼠标从评分选项离开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chk_MouseLeave(object sender, MouseEventArgs e)
        {
            YwRadioButton YRB = sender as YwRadioButton;
            if (YRB != null) {
                // Restores the _2 image, the same one chk_Checked gives to unselected star
                // buttons.
                if (YRB.IsChecked == false)
                {
                    string path = string.Empty; ;
                    if (YRB.Name == "chk_1")
                    {
                        path = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel4_2.jpg";
                    }
                    if (YRB.Name == "chk_2")
                    {
                        path = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel5_2.jpg";
                    }
                    if (YRB.Name == "chk_3")
                    {
                        path = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel6_2.jpg";
                    }
                    if (YRB.Name == "chk_4")
                    {
                        path = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel7_2.jpg";
                    }
                    if (YRB.Name == "chk_5")
                    {
                        path = "pack://siteoforigin:,,,./Photo/QuestionPic/Elevel8_2.jpg";
                    }
                    Uri checkIcon = new Uri(path);
                    YRB.IconSource = new BitmapImage(checkIcon);
                }
            }
        }

        /// <summary>
        /// Value of the chosen cause option, or empty; passed to OnOpDone on OK.
        /// </summary>
        string causeoption = string.Empty;
        /// <summary>
        /// Starts as "1", the same value SetResoleveRadio uses for resolved and that
        /// EvaluationWindowsResult uses as its default.
        /// </summary>
        string solvetype = "1";

        private void CB_PJXX_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 is treated like no selection (-1) and clears causeoption. Otherwise the
            // selected value is matched against currentCOlist by OPTION_NAME, and a miss keeps the
            // previous causeoption.
            if (CB_PJXX.SelectedIndex == 0 || CB_PJXX.SelectedIndex == -1)
            {
                causeoption = string.Empty;
            }
            else
            {
                CauseOption SecondLevel = currentCOlist.FirstOrDefault(it => it.OPTION_NAME == CB_PJXX.SelectedValue as string);
                if (SecondLevel != null)
                {
                    causeoption = SecondLevel.OPTION_VALUE;
                }
            }
            input_TextChanged(null, null);

        }

        private void input_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void input_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears the box only while it still shows the Reason placeholder, so typed text
            // survives later focus; typed text identical to Reason is cleared too.
            if (input.Text == Reason)
            {
                input.Text = "";
                Color fontColor = (Color)ColorConverter.ConvertFromString("Black");
                input.Foreground = new SolidColorBrush(fontColor);
            }
        }
    }
}
