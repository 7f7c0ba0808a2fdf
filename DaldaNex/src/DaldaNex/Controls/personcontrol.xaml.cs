/*
 * Shows one member as an avatar tile with a name, photo, selection mark and optional delete
 * button. On Loaded it fills in the name from Member and loads the photo on a background task,
 * falling back to a default image when no cached file exists. A click toggles selection and raises
 * SelectionChanged, and the delete area raises FileDeleted. A double-click raises
 * DoubleClickClosed when it has subscribers, or else opens a modal PersonInfoViewWindow for the
 * member's mobile number. The three public events forward to private backing events, which the
 * handlers check for null before raising.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using DaldaNex.BaseClass;

namespace DaldaNex.Controls
{
    /// <summary>
    /// PersonControl.xaml 的交互逻辑
    /// </summary>
    public partial class PersonControl : UserControl
    {
        public PersonControl()
        {
            InitializeComponent();
            this.Loaded += Self_Loaded;
            this.Unloaded += Self_Unloaded;
            this.MouseDoubleClick += AvatorControl_MouseDoubleClick;
        }

        #region 事件
        private event SelectEventHandler _OnSelectionChanged;
        public event SelectEventHandler SelectionChanged
        {
            add { _OnSelectionChanged += value; }
            remove { _OnSelectionChanged -= value; }
        }

        private event EventHandler _OnFileDeleted;
        public event EventHandler FileDeleted
        {
            add { _OnFileDeleted += value; }
            remove { _OnFileDeleted -= value; }
        }

        private event SelectEventHandler _DoubleClickClosed;
        public event SelectEventHandler DoubleClickClosed
        {
            add { _DoubleClickClosed += value; }
            remove { _DoubleClickClosed -= value; }
        }
        #endregion

        #region 字段
        private double totalRead;
        private double totalSize;
        /// <summary>
        /// Read in Self_Loaded for the name and photo, so it must be filled before the control
        /// loads.
        /// </summary>
        public QuestionMember Member = new QuestionMember();
        public bool CanDelete { get; set; }
        public bool IsSelected { get; set; }
        public bool IsUnsupportSelection { get; set; }
        #endregion

        #region 方法
        private void Self_Loaded(object sender, RoutedEventArgs e)
        {
            // Hover handlers are attached only when CanDelete is true at load time; Self_Unloaded
            // uses the same flag to detach them.
            if (CanDelete)
            {
                this.MouseEnter += AvatorControl_MouseEnter;
                this.MouseLeave += AvatorControl_MouseLeave;
            }
            tbName.Text = Member.Name;
            // Runs LoadPhoto on a pool thread; its bool result is neither awaited nor read.
            Task.Factory.StartNew(() => LoadPhoto(Member.Mobile));
        }

        /// <summary>
        /// 加载头像
        /// </summary>
        private async Task<bool> LoadPhoto(string account)
        {
            try
            {
                Uri uri = null;
                string tmphoto = await Global.SQLiteClient.GetAvaterAsync(account);
                // An empty path, or a file that no longer exists, falls back to default.jpg
                // resolved from the application's site of origin.
                if (string.IsNullOrEmpty(tmphoto) || !File.Exists(tmphoto))
                    uri = new Uri(@"pack://siteoforigin:,,,./Photo/avater/default.jpg");
                else
                    uri = new Uri(tmphoto);
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad reads the whole file at EndInit so no file handle stays open, and Freeze
                // lets an image built off the UI thread be handed to the Dispatcher.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                bitmap.UriSource = uri;
                bitmap.EndInit();
                bitmap.Freeze();
                this.Dispatcher.BeginInvoke(new Action(() => this.IBSource.ImageSource = bitmap));
            }
            catch (Exception ex)
            {
                // Any failure is logged and the image is left as it was.
                Global.Log.Info("聊天框加载图片异常：" + ex.Message);
                return false;
            }
            return true;
        }
        #region 事件处理
        private void AvatorControl_MouseEnter(object sender, MouseEventArgs e)
        {
            this.deleteGird.Visibility = CanDelete ? Visibility.Visible : Visibility.Collapsed;
        }
        private void AvatorControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.deleteGird.Visibility = Visibility.Collapsed;
        }
        private void Self_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches every handler, including Loaded, so a control that is unloaded and later
            // reloaded does not rerun Self_Loaded and ignores double-clicks.
            this.Loaded -= Self_Loaded;
            this.Unloaded -= Self_Unloaded;
            this.MouseDoubleClick -= AvatorControl_MouseDoubleClick;
            if (CanDelete)
            {
                this.MouseEnter -= AvatorControl_MouseEnter;
                this.MouseLeave -= AvatorControl_MouseLeave;
            }
        }
        private void AvatorControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_DoubleClickClosed != null)
            {
                // IsSelected is set without updating selectedGird, then the control passes itself
                // to subscribers.
                this.IsSelected = true;
                _DoubleClickClosed(this);
            }
            else
            {
                var infoWindow = new PersonInfoViewWindow() { Owner = Global.MainWindow, Account = this.Member.Mobile, Topmost = true };
                infoWindow.ShowDialog();
            }
        }
        private void deleteGird_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_OnFileDeleted != null)
                _OnFileDeleted(this, EventArgs.Empty);
        }

        private void SelectPerson_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // IsUnsupportSelection blocks toggling and leaves the mark and events untouched.
            if (this.IsUnsupportSelection)
                return;
            this.IsSelected = !this.IsSelected;
            this.selectedGird.Visibility = this.IsSelected ? Visibility.Visible : Visibility.Collapsed;
            if (_OnSelectionChanged != null)
                _OnSelectionChanged(this);
        }
        /// <summary>
        /// Unlike a click, this updates state and mark without raising SelectionChanged.
        /// </summary>
        public void SetSelected(bool isSelect)
        {
            this.IsSelected = isSelect;
            this.selectedGird.Visibility = this.IsSelected ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion
        #endregion

        #region 委托
        public delegate void SelectEventHandler(PersonControl control);
        #endregion

    }
}
