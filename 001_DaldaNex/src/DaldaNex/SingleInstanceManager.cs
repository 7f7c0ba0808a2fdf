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

        public SingleInstanceManager()
        {
            // IsSingleInstance is still false here, so App is created before the flag is turned
            // on. A later launch is forwarded to OnStartupNextInstance.
            if (!IsSingleInstance)
            {
                app = new App();
            }
            IsSingleInstance = true;
        }

        protected override bool OnStartup(StartupEventArgs e)
        {
            try
            {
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

            // app can be null only if the constructor skipped creating it.
            if (app != null && Global.MainWindow != null)
            {
                Global.MainWindow.ShowWindow();
            }
        }
    }
}
