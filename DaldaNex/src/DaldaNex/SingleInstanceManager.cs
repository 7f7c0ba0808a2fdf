using System;
using Microsoft.VisualBasic.ApplicationServices;

namespace DaldaNex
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

    public class SingleInstanceManager : WindowsFormsApplicationBase
    {
        App app;

        /// <summary>
        /// A later launch is forwarded to OnStartupNextInstance of the first process.
        /// </summary>
        public SingleInstanceManager()
        {
            IsSingleInstance = true;
        }

        protected override bool OnStartup(StartupEventArgs e)
        {
            try
            {
                app = new App();
                app.Run();

            }
            catch (Exception ex)
            {

                string logStr = string.Format("Source:{0}---StackTrace:{1}---Message:{2}",
                    ex.Source,
                    ex.StackTrace.ToString(),
                    ex.Message.ToString());

                Global.Log.Error(logStr);
            }

            Global.MainWindow.Close();
            // false stops the base class from starting its own Windows Forms loop. app.Run() has
            // already returned by this point.
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);

            // app is null only until OnStartup has created it.
            if (app != null && Global.MainWindow != null)
            {
                Global.MainWindow.ShowWindow();
                // The second launch's arguments (such as a link) are handed to the App.
                foreach (string arg in eventArgs.CommandLine)
                {
                    app.NextStartup(arg);
                }
            }
        }
    }
}
