/*
 * Runs the WPF App inside the Visual Basic single-instance host, so a second launch does not start
 * a new App but brings the existing main window forward.
 */
using System;
using Microsoft.VisualBasic.ApplicationServices;
using System.Windows;

namespace DaldaNex
{
    public class EntryPoint
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var instanceManager = new SingleInstanceManager();
            instanceManager.Run(args);
        }
    }
    public class SingleInstanceManager : WindowsFormsApplicationBase
    {
        App app;
        public SingleInstanceManager()
        {
            this.IsSingleInstance = true;
        }

        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
        {
            try
            {
                app = new App();
                // Run blocks until the WPF app exits, and any exception escaping it is logged with
                // source, stack trace and message instead of crashing the process.
                app.Run();
            }
            catch (Exception ex)
            {

                string str = string.Format("Source:{0}---StackTrace:{1}---Message:{2}", ex.Source, ex.StackTrace.ToString(), ex.Message.ToString());
                Global.Log.Error(str);
            }

            Global.MainWindow.Close();
            // Returning false tells the host not to start its own Windows Forms run loop, because
            // the WPF app has already run and ended.
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
            if (app != null && Global.MainWindow != null)
            {
                Global.MainWindow.ShowWindow();
            }
        }
    }
}
