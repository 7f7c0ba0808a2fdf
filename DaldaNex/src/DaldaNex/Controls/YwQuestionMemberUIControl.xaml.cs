/*
 * A row for one member of a consultation, keyed by the YwMobile account. The constructor chooses
 * the checkbox style from Global.SysVersion. Clicking the avatar opens a modal
 * PersonInfoViewWindow for that account, and checkbox clicks are passed to
 * Global.OnListCheckBoxClick. LoadPhoto finds an avatar in this order: a path stored in SQLite,
 * then UserPhotoHelper, then a default image. It then sets the image through the dispatcher.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using DaldaNex.Helper;
using DaldaNex;

namespace DaldaNex.Controls
{
    /// <summary>
    /// YwQuestionMemberUIControl.xaml 的交互逻辑
    /// </summary>
    public partial class YwQuestionMemberUIControl : UserControl
    {
        public YwQuestionMemberUIControl()
        {
            try
            {
                InitializeComponent();

               
                // If SysVersion matches neither branch, the checkbox keeps its XAML style. The
                // as-cast yields null if the resource is not a Style.
                if (Global.SysVersion == Global.SystemVersion.AskVersion)
                {
                    //咨询端
                    this.checkbox.Style = this.Resources["CheckBox1"] as Style;
                }
                else if (Global.SysVersion == Global.SystemVersion.ExpertVersion)
                {
                    //专家端
                    this.checkbox.Style = this.Resources["CheckBox0"] as Style;
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("init YwQuestionMemberUIControl component failed,the reason is:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// YwQuestionMemberUIControl.xaml 的Dependency对象
        /// </summary>
        public static readonly DependencyProperty YwMobileProperty =
            DependencyProperty.Register("YwMobile", typeof(string), typeof(YwQuestionMemberUIControl));
        public string YwMobile
        {
            get { return (string)this.GetValue(YwMobileProperty); }
            set { this.SetValue(YwMobileProperty, value); }
        }

        /// <summary>
        /// Looks up a stored avatar path first and falls back to a fetched image only when that
        /// path is empty or the file no longer exists.
        /// </summary>
        async Task<bool> LoadPhoto(string account)
        {
            try
            {

                Uri uri = null;

                BitmapImage bitmap = null;
                string path =  await Global.SQLiteClient.GetAvaterAsync(account);

                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {

                    bitmap = await UserPhotoHelper.GetHeadImage(account);
                    // When the helper returns a bitmap, only its UriSource is reused. When it
                    // returns null, the default avatar from the launch folder is used.
                    uri = bitmap == null ? new Uri("pack://siteoforigin:,,,./Photo/avater/default.jpg") : bitmap.UriSource;
                }
                else
                {

                    uri = new Uri(path);
                }

                // A fresh BitmapImage is built from the chosen URI. UriSource must be set between
                // BeginInit and EndInit.
                bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.Default;
                bitmap.UriSource = uri;
                bitmap.EndInit();

                // Queues the assignment on the control's dispatcher thread. Because the call is
                // queued, true can be returned before the image is shown.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    image.Source = bitmap;
                }), null);

                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                // Any failure, including a bad path or a failed lookup, returns false without
                // logging, and the image keeps its earlier source.
                return await Task.FromResult(false);
            }
            
          
        }
        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            try
            {
                string account = YwMobile;
            }
            catch (Exception ex)
            {
                Global.Log.Info(ex.Message.ToString());         
            }
        }

        #region 点击部分个性化设置按钮相关事件
        /// <summary>
        /// 点击头像
        /// </summary>
        private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            PersonInfoViewWindow pvw = new PersonInfoViewWindow();
            // The account is set before the window is shown, so the window has it when it opens.
            pvw.Account = this.YwMobile;
            pvw.Topmost = true;
            // ShowDialog blocks this handler until the profile window is closed.
            pvw.ShowDialog();
        }

        #endregion

        /// <summary>
        /// 勾选checkboxclick
        /// </summary>
        private void checkbox_Click(object sender, RoutedEventArgs e)
        {
            // Passing this control as the sender lets the shared handler tell which member row was
            // checked.
            Global.OnListCheckBoxClick(this, e);
        }
    }


}
