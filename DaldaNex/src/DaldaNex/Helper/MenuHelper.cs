using System.Windows;

namespace DaldaNex.Helper
{
    public class MenuHelper
    {
        /// <summary>
        /// Shows (after login) or hides (before login, after sign-out) the tray menu items that need
        /// a signed-in user: service, reminders and reconnect. Server address, about, settings,
        /// open and quit stay.
        /// </summary>
        public static void SetMenuItemVisible(bool visible)
        {
            Visibility visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            MainWindow window = Global.MainWindow;
            window.StartServer.Visibility = visibility;
            window.ServerState.Visibility = visibility;
            window.sp1.Visibility = visibility;
            window.MIClose.Visibility = visibility;
            window.MIStartTX.Visibility = visibility;
            window.MITX.Visibility = visibility;
            window.sp2.Visibility = visibility;
            window.MIReConnect.Visibility = visibility;
        }
    }
}
