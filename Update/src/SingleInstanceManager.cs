/*
 * Main hands the command line to a Visual Basic WindowsFormsApplicationBase, whose OnStartup
 * creates and runs the WPF App on this STA thread; App reads its own startup arguments. OnStartup
 * returns false, so the base class does not start its own run loop after App exits. A forwarded
 * later launch activates the existing window through App.NextStartup.
 */
using System;
using System.Windows;
using Microsoft.VisualBasic.ApplicationServices;

namespace Update
{
    public class EntryPoint
    {
        [STAThread]
        public static void Main(string[] args)
        {
            SingleInstanceManager manager = new SingleInstanceManager();
            manager.Run(args);
        }
    }

    /// <remarks>
    /// Here we use the VB SingleInstanceManager.
    /// </remarks>
    public class SingleInstanceManager : WindowsFormsApplicationBase
    {
        App app = null;

        public SingleInstanceManager()
        {
        }

        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
        {
            try
            {
                app = new App();
                app.Run();
            }
            catch (Exception)
            {
                // Any exception escaping App.Run ends here with the generic failure message.
                MessageBox.Show("系统自动升级失败。请联系系统管理员，或右键点击托盘图标（右下角易问图标），在“关于”菜单中打开安装网址，重新下载并安装易问系统。");
            }
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
            if (app != null)
            {
                app.NextStartup();
            }
        }
    }
}
