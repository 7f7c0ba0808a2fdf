using System;

namespace DaldaNex
{
    public class UIHelper
    {
        /// <summary>
        /// 托盘气泡提示
        /// </summary>
        public static void ShowTrayTips(string tips)
        {
            // BeginInvoke lets any thread call this. The tip appears later on the UI thread,
            // possibly after this returns.
            Global.MainWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                Global.MainWindow.trayIcon.ShowNotification(Global.APPTitle, tips);
            }));
        }
    }
}
