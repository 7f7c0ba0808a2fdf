/*
 * Starts the WPF application, configures log4net, and creates and shows one main window. Unhandled
 * exceptions are logged and answered with a generic apology message box. UI-thread exceptions are
 * marked handled so the app keeps running; AppDomain ones can only be reported. NextStartup passes
 * an argument from a later launch to the existing window.
 */
using System;
using System.Windows;

using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace DaldaNex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        public App()
            : base()
        {
            this.InitializeComponent();

            // The dispatcher handler sees UI-thread exceptions. The AppDomain handler catches
            // those from other threads, which cannot be marked handled.
            Application.Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(Current_DispatcherUnhandledException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }

        void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Global.Log.Error("系统未处理意外异常 Exception：" + e.Exception.Message);
            if (e.Exception.InnerException != null)
            {
                Global.Log.Error("系统未处理意外异常 InnerException：" + e.Exception.InnerException.Message);
            }
            Global.Log.Error("系统未处理意外异常 StackTrace：" + e.Exception.StackTrace);

            System.Windows.MessageBox.Show("我们很抱歉，当前应用程序遇到一些问题，该操作已经终止，请进行重试，如果问题继续存在，请联系管理员.", "意外的操作", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            // Marking the exception handled keeps the application running after the message box
            // instead of ending it.
            e.Handled = true;
        }
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // This event has no Handled flag, so the runtime still ends the process after this
            // handler returns.
            Global.Log.Error("系统未处理意外异常2：" + e.ExceptionObject.ToString());
            System.Windows.MessageBox.Show("我们很抱歉，当前应用程序遇到一些问题，该操作已经终止，请进行重试，如果问题继续存在，请联系管理员.", "意外的操作", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
        
        public void NextStartup(string arg)
        {

            // The window stays null until OnStartup runs, so an argument that arrives earlier is
            // dropped.
            if (this.window != null)
            {
                window.Activate();
                window.WebProcess(arg);
            }
        }
        protected override void OnStartup(StartupEventArgs e)
        {
            // With no arguments this reads the log4net section of the application config file. It
            // runs before the window exists, so logging works from window creation onward.
            log4net.Config.XmlConfigurator.Configure();

            if (this.window == null)
            {
                this.window = new MainWindow();
            }
            this.window.Show();
            this.window.Activate();
        }

        private MainWindow window;
    }

}
