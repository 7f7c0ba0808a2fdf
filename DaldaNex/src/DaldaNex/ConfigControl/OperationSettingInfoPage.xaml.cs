using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using DaldaNex.Properties;
using Keys = System.Windows.Forms.Keys;

namespace DaldaNex.ConfigControl
{
    /// <summary>
    /// 操作设置：截图快捷键（Properties.Settings 的 HotKey，MainWindow.ReRegistMyHotKey 读取）
    /// </summary>
    public partial class OperationSettingInfoPage : Page
    {
        private Keys hotKey;

        public OperationSettingInfoPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded_1(object sender, RoutedEventArgs e)
        {
            hotKey = Settings.Default.HotKey;
            hotKeyText.Text = hotKey.ToString();
        }

        /// <summary>
        /// The pressed letter or digit becomes the key; other keys are ignored.
        /// </summary>
        private void hotKeyText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if ((key >= Key.A && key <= Key.Z) || (key >= Key.D0 && key <= Key.D9))
            {
                hotKey = (Keys)KeyInterop.VirtualKeyFromKey(key);
                hotKeyText.Text = hotKey.ToString();
            }
        }

        private void btnDefault_Click(object sender, RoutedEventArgs e)
        {
            hotKey = Settings.Default.DefaultHotKey;
            hotKeyText.Text = hotKey.ToString();
        }

        /// <summary>
        /// Saves the key in the user settings and registers it at once in place of the old one
        /// (ReRegistMyHotKey tells the user when that fails; the saved key then applies at next start).
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.HotKey = hotKey;
            Settings.Default.Save();
            Global.MainWindow.ReRegistMyHotKey(new WindowInteropHelper(Global.MainWindow).Handle);
        }
    }
}
