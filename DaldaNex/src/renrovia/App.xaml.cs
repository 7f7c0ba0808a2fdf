/*
 * Starts the WPF application by configuring log4net and showing one reused MainWindow, and catches
 * exceptions nothing else handled. Exceptions on the UI dispatcher are logged, shown in a message
 * box and marked handled so the app keeps running. Exceptions that reach the AppDomain are only
 * logged and shown. NextStartup passes an argument to the window that is already open.
 */
using System;
using System.Windows;
using System.Security.Principal;
using log4net;
using log4net.Config;
using System.Windows.Threading;

namespace DaldaNex
{
    public class App : Application
    {        
        private MainWindow  window;       
      
        public App()
        {          
            // Registered in the constructor so both handlers are in place before OnStartup creates
            // any window.
            System.Windows.Application.Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(Current_DispatcherUnhandledException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException); 
        }

        #region 全局未捕获异常处理
        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Global.Log.Error("系统未处理意外异常1：" + e.Exception.Message);
            System.Windows.MessageBox.Show(@"我们很抱歉，当前应用程序遇到一些问题，该操作已经终止，请进行重试，如果问题继续存在，请联系管理员.", "意外的操作",
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            // Marking it handled stops WPF from ending the process after the message box closes.
            e.Handled = true;
        }
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Global.Log.Error("系统未处理意外异常2：" + e.ExceptionObject.ToString());
            System.Windows.MessageBox.Show(@"我们很抱歉，当前应用程序遇到一些问题，该操作已经终止，请进行重试，如果问题继续存在，请联系管理员.", "意外的操作",
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
        }
        #endregion
      
        public void NextStartup(string arg)
        {
            // Does nothing before OnStartup has created the window, so an argument passed that
            // early is dropped.
            if (window != null)
            {
                window.Activate();
                window.WebProcess(arg);
            }          
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            XmlConfigurator.Configure();
           
            if (window == null)
            {
                window = new MainWindow();
            }
            window.Show();
            window.Activate();
        }
    }
}
