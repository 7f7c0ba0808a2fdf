/*
 * Reads the single launch argument, an installer URL optionally followed by -force, sets up the
 * main window from it and shows the window. A missing or empty argument shows the failure message
 * and exits with code -1. NextStartup brings the existing window forward when a later launch is
 * forwarded to it.
 */
namespace Update
{
    using System;
    using System.Windows;

    public partial class App : Application
    {
        private MainWindow window;

        public void NextStartup()
        {
            if (window != null)
            {
                window.Activate();
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            if (window == null)
                window = new MainWindow();

            if (e.Args.Length < 1)
            {
                MessageBox.Show("系统自动升级失败。请联系系统管理员，或右键点击托盘图标（右下角易问图标），在“关于”菜单中打开安装网址，重新下载并安装易问系统。");
                Application.Current.Shutdown(-1);
                return;
            }
            var param = e.Args[0];
            if (string.IsNullOrEmpty(param))
            {
                MessageBox.Show("系统自动升级失败。请联系系统管理员，或右键点击托盘图标（右下角易问图标），在“关于”菜单中打开安装网址，重新下载并安装易问系统。");
                Application.Current.Shutdown(-1);
                return;
            }

            int indexOfForce = param.IndexOf("-force");
            if (indexOfForce > 0)
            {
                window.CanCancel = false;
                window.URL = param.Substring(0, indexOfForce).TrimEnd(' ');
            }
            else
            {
                window.CanCancel = true;
                window.URL = param;
            }

            window.Show();
            window.Activate();
        }
    }
}
