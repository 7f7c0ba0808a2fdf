/*
 * Builds the About page, which shows the application title with its version and a download QR
 * code. When the service URL is not dynamic, the page shows a bundled QR image and a fixed
 * download address and stops there. Otherwise it switches to a grid that hosts an embedded
 * browser, which loads the QR page from the service's base URL, and it sets the matching download
 * link. The Loaded handler also subscribes to the main window's Closing event, where the browser
 * is disposed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Forms;

using DaldaNex;
using DaldaNex.Helper;
using Microsoft.Win32;
using Microsoft.VisualBasic;

using Newtonsoft.Json;
using agsXMPP;
using agsXMPP.protocol.client;

namespace DaldaNex.ConfigControl
{
    /// <summary>
    /// About.xaml 的交互逻辑
    /// </summary>
    public partial class About : Page
    {
        public About()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(About_Loaded);
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Loaded -= new RoutedEventHandler(About_Loaded);
            // The browser is disposed once and then set to null, so any later Closing call skips
            // disposal.
            if (PagesContainer != null)
            {
                PagesContainer.Dispose();
                PagesContainer = null;
            }
        }

        private void About_Loaded(object sender, RoutedEventArgs e)
        {
            Global.MainWindow.Closing += MainWindow_Closing;

            var appBase = new Microsoft.VisualBasic.ApplicationServices.ApplicationBase();
			String str = appBase.Info.Version.ToString();
            version.Text = Global.APPTitle + " v" + str;
            // Static case: the packaged image panel is shown, and the early return means the
            // browser is never configured or navigated.
            if (!DaldaNex.BaseClass.ECUrl.IsDynamicUrl)
            {
                qrPanel.Visibility = Visibility.Visible;
                qrGrid.Visibility = Visibility.Collapsed;
                qrImg.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/DaldaNex;Component/Photo/home/qrcode.png"));
                dowloadAddress.Text = "http://download.example:9090/install/AppStoreFrontier/index20.html";
                return;
            }
            //判断是否需要显示统一版本二维码
            try
            {
                // Any exception from reading the dynamic base URL is only logged, and the browser
                // grid is left empty.
                qrPanel.Visibility = Visibility.Collapsed;
                qrGrid.Visibility = Visibility.Visible;
                string url = DaldaNex.BaseClass.ECUrl.Invoke.BaseUrl + "/AppStoreFrontier/qrcode.html";
                InitContainer(url);
                dowloadAddress.Text = DaldaNex.BaseClass.ECUrl.Invoke.BaseUrl + "/AppStoreFrontier/index.html";
            }
            catch (Exception ee)
            {
                Global.Log.Error("加载统一版本二维码异常：" + ee.Message);
            }

        }
        private void InitContainer(string url)
        {
            try
            {
                // Script errors are suppressed so page faults raise no dialogs. A navigation
                // failure is logged at Info level instead of being raised.
                PagesContainer.AllowWebBrowserDrop = false;
                PagesContainer.ScriptErrorsSuppressed = true;
                PagesContainer.WebBrowserShortcutsEnabled = true;//启用快捷键Alt+左箭头、Alt+右箭头和BackSpace键返回上一页
                PagesContainer.IsWebBrowserContextMenuEnabled = true;
                PagesContainer.Navigate(new Uri(url));
            }
            catch (Exception ee)
            {
                Global.Log.Info("Open Web failed: " + ee.Message);
            }
        }
    }
}
